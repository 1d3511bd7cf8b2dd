/*
 * Builds and returns a new, empty DataTable named "gRecibos" with a fixed set of typed columns and
 * no rows, keys or constraints, as one piece of the partial class CLS_SchemaTables. Each call
 * creates an independent instance, so callers can fill or change their copy without affecting
 * other callers. Any exception thrown while building the schema is caught and rethrown as a plain
 * Exception whose message is prefixed with the class and method name.
 */
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion {

	public partial class CLS_SchemaTables {
		

			
	

		/// <summary>
		/// Takes no input and shares no state, so it can be called any number of times in any
		/// order. The column order is the order of the Add calls, which sets the positions used by
		/// ItemArray and by integer column indexes.
		/// </summary>
		public static DataTable gRecibos() {
      try {
        // The name passed here becomes TableName, which identifies the table when it is added to a
        // DataSet or written out as XML.
        DataTable t = new DataTable("gRecibos");
        // Crea Columnas...
        t.Columns.Add(new DataColumn("CVE_ENC", typeof(decimal)));
        // The CVE_ and document-number columns are decimal, not double, so whole values of any
        // length that decimal can hold are kept exactly, without binary rounding.
        t.Columns.Add(new DataColumn("CVE_BLOQ", typeof(decimal)));
        t.Columns.Add(new DataColumn("NUM_DOC", typeof(decimal)));
        // Every column accepts DBNull by default, so a row may leave these dates and any other
        // field unset.
        t.Columns.Add(new DataColumn("FHA_ALTA", typeof(DateTime)));
        t.Columns.Add(new DataColumn("FHA_CAMBIO", typeof(DateTime)));
        t.Columns.Add(new DataColumn("USUARIO", typeof(string)));
        t.Columns.Add(new DataColumn("ULTIMOUSR", typeof(string)));
        // Boolean column: assigning a value that cannot be converted to bool makes DataRow throw
        // ArgumentException.
        t.Columns.Add(new DataColumn("ACTUALIZADO", typeof(bool)));
        t.Columns.Add(new DataColumn("NUMDOCPADRE", typeof(decimal)));
        t.Columns.Add(new DataColumn("BLQPADRE", typeof(decimal)));
        // CONT_ENC is the only int column. A value outside the Int32 range fails conversion when
        // it is stored.
        t.Columns.Add(new DataColumn("CONT_ENC", typeof(int)));
        // The text columns have no MaxLength set, so strings of any length are accepted.
        t.Columns.Add(new DataColumn("TipoNomina", typeof(string)));
        t.Columns.Add(new DataColumn("EmisorCurp", typeof(string)));
        t.Columns.Add(new DataColumn("Sindicalizado", typeof(string)));
        t.Columns.Add(new DataColumn("ClaveEntFed", typeof(string)));
        t.Columns.Add(new DataColumn("SubRFCLabora", typeof(string)));
        t.Columns.Add(new DataColumn("TipoOtroPago", typeof(string)));
        t.Columns.Add(new DataColumn("OtroPagoClave", typeof(string)));
        t.Columns.Add(new DataColumn("Version", typeof(string)));
        t.Columns.Add(new DataColumn("Series_Folios", typeof(string)));
        t.Columns.Add(new DataColumn("ConceptoPago", typeof(string)));
        t.Columns.Add(new DataColumn("ClaveNomina", typeof(string)));
        t.Columns.Add(new DataColumn("FormaPago", typeof(string)));
        t.Columns.Add(new DataColumn("CondicionesDePago", typeof(string)));
        t.Columns.Add(new DataColumn("MetodoPago", typeof(string)));
        // ErrorMessage and IdOperation are plain string columns like the rest; the schema adds no
        // rule about when they are filled.
        t.Columns.Add(new DataColumn("ErrorMessage", typeof(string)));
        t.Columns.Add(new DataColumn("NoInterior", typeof(string)));
        t.Columns.Add(new DataColumn("IdOperation", typeof(string)));
        t.Columns.Add(new DataColumn("Folio", typeof(string)));
        t.Columns.Add(new DataColumn("TipoRegimen", typeof(string)));
        t.Columns.Add(new DataColumn("TipoPercepcion_Deduccion", typeof(string)));
        t.Columns.Add(new DataColumn("TipoMovimiento", typeof(string)));
        t.Columns.Add(new DataColumn("TipoJornada", typeof(string)));
        t.Columns.Add(new DataColumn("TipoHorasExtra", typeof(string)));
        t.Columns.Add(new DataColumn("TipoContrato", typeof(string)));
        t.Columns.Add(new DataColumn("Sucursal", typeof(string)));
        t.Columns.Add(new DataColumn("Serie", typeof(string)));
        t.Columns.Add(new DataColumn("RiesgoPuesto", typeof(string)));
        t.Columns.Add(new DataColumn("RFC", typeof(string)));
        t.Columns.Add(new DataColumn("RegistroPatronal", typeof(string)));
        t.Columns.Add(new DataColumn("RfcPatronOrigen", typeof(string)));
        t.Columns.Add(new DataColumn("Referencia", typeof(string)));
        t.Columns.Add(new DataColumn("RazonSocial", typeof(string)));
        t.Columns.Add(new DataColumn("Puesto", typeof(string)));
        t.Columns.Add(new DataColumn("PeriodicidadPago", typeof(string)));
        t.Columns.Add(new DataColumn("Pais", typeof(string)));
        t.Columns.Add(new DataColumn("NumSeguridadSocial", typeof(string)));
        t.Columns.Add(new DataColumn("NumEmpleado", typeof(string)));
        t.Columns.Add(new DataColumn("NoExterior", typeof(string)));
        t.Columns.Add(new DataColumn("NoControl", typeof(string)));
        t.Columns.Add(new DataColumn("Municipio", typeof(string)));
        t.Columns.Add(new DataColumn("Moneda", typeof(string)));
        t.Columns.Add(new DataColumn("Localidad", typeof(string)));
        t.Columns.Add(new DataColumn("Estado", typeof(string)));
        t.Columns.Add(new DataColumn("Email", typeof(string)));
        t.Columns.Add(new DataColumn("Departamento", typeof(string)));
        t.Columns.Add(new DataColumn("CURP", typeof(string)));
        t.Columns.Add(new DataColumn("Concepto", typeof(string)));
        t.Columns.Add(new DataColumn("Colonia", typeof(string)));
        t.Columns.Add(new DataColumn("CodigoPostal", typeof(string)));
        t.Columns.Add(new DataColumn("Clave", typeof(string)));
        t.Columns.Add(new DataColumn("CLABE", typeof(string)));
        t.Columns.Add(new DataColumn("Calle", typeof(string)));
        t.Columns.Add(new DataColumn("Banco", typeof(string)));
        t.Columns.Add(new DataColumn("CuentaBancaria", typeof(string)));
        t.Columns.Add(new DataColumn("Antiguedad", typeof(string)));
        t.Columns.Add(new DataColumn("OrigenRecurso", typeof(string)));
        t.Columns.Add(new DataColumn("OtroPagoConcepto", typeof(string)));
        // These four dates are DateTime, so text read from a source must parse as a date before it
        // is stored, or the assignment throws.
        t.Columns.Add(new DataColumn("FechaPago", typeof(DateTime)));
        t.Columns.Add(new DataColumn("FechaInicioRelLaboral", typeof(DateTime)));
        t.Columns.Add(new DataColumn("FechaInicialPago", typeof(DateTime)));
        t.Columns.Add(new DataColumn("FechaFinalPago", typeof(DateTime)));
        // From here to the end, every column is double, including the ones named as flags or ids
        // such as IsInGuardata, IsCanceled, ComprobanteId and Procesado. Storing 1 gives 1.0, and
        // storing true converts to 1 through IConvertible.
        t.Columns.Add(new DataColumn("IsInGuardata", typeof(double)));
        t.Columns.Add(new DataColumn("IsCanceled", typeof(double)));
        t.Columns.Add(new DataColumn("ComprobanteBookId", typeof(double)));
        t.Columns.Add(new DataColumn("ComprobanteId", typeof(double)));
        t.Columns.Add(new DataColumn("IdBitacora", typeof(double)));
        t.Columns.Add(new DataColumn("Procesado", typeof(double)));
        // Amounts are double, so sums can pick up binary rounding. For example, 0.1 + 0.2 is
        // stored as 0.30000000000000004, so exact equality checks on these columns can fail.
        t.Columns.Add(new DataColumn("Total", typeof(double)));
        t.Columns.Add(new DataColumn("TipoIncapacidad", typeof(double)));
        t.Columns.Add(new DataColumn("TipodeCambio", typeof(double)));
        t.Columns.Add(new DataColumn("Subtotal", typeof(double)));
        t.Columns.Add(new DataColumn("SalarioDiarioIntegrado", typeof(double)));
        t.Columns.Add(new DataColumn("SalarioBaseCotApor", typeof(double)));
        t.Columns.Add(new DataColumn("NumDiasPagados", typeof(double)));
        t.Columns.Add(new DataColumn("IVAImporte", typeof(double)));
        t.Columns.Add(new DataColumn("ImportePagadoHorasExtra", typeof(double)));
        t.Columns.Add(new DataColumn("ImporteGravado", typeof(double)));
        t.Columns.Add(new DataColumn("ImporteExento", typeof(double)));
        t.Columns.Add(new DataColumn("HorasExtra", typeof(double)));
        t.Columns.Add(new DataColumn("DiasIncapacidad", typeof(double)));
        t.Columns.Add(new DataColumn("DiasHorasExtra", typeof(double)));
        t.Columns.Add(new DataColumn("DescuentoIncapacidad", typeof(double)));
        t.Columns.Add(new DataColumn("MontoRecursoPropio", typeof(double)));
        t.Columns.Add(new DataColumn("SubPorcentajeTiempo", typeof(double)));
        t.Columns.Add(new DataColumn("AccionValorMercado", typeof(double)));
        t.Columns.Add(new DataColumn("AccionPrecioAlOtorgarse", typeof(double)));
        t.Columns.Add(new DataColumn("JubTotalPagado", typeof(double)));
        t.Columns.Add(new DataColumn("JubTotalParcialidad", typeof(double)));
        t.Columns.Add(new DataColumn("JubMontoDiario", typeof(double)));
        t.Columns.Add(new DataColumn("JubIngresoAcumulable", typeof(double)));
        t.Columns.Add(new DataColumn("JubIngresoNoAcumulable", typeof(double)));
        t.Columns.Add(new DataColumn("SepTotalPagado", typeof(double)));
        t.Columns.Add(new DataColumn("SepNumAniosServicio", typeof(double)));
        t.Columns.Add(new DataColumn("SepUltimoSueldoMensOrd", typeof(double)));
        t.Columns.Add(new DataColumn("SepIngresoAcumulable", typeof(double)));
        t.Columns.Add(new DataColumn("SepIngresoNoAcumulable", typeof(double)));
        t.Columns.Add(new DataColumn("OtroPagoImporte", typeof(double)));
        t.Columns.Add(new DataColumn("OtroPagoSubsidioCausado", typeof(double)));
        t.Columns.Add(new DataColumn("CompensacionSaldoAFavor", typeof(double)));
        t.Columns.Add(new DataColumn("CompensacionAnio", typeof(double)));
        t.Columns.Add(new DataColumn("CompensacionRemanenteSalFav", typeof(double)));
        // Adding a second column with a name already in the collection throws
        // DuplicateNameException, which the catch below wraps. Any new column needs a name that is
        // not already used here.
        t.Columns.Add(new DataColumn("DeduccionImporte", typeof(double))); 
        t.Columns.Add(new DataColumn("ImporteMonetario", typeof(double))); 
        // The table is returned with no rows and no primary key, so duplicate or empty rows are
        // not rejected by the schema itself.
        return t;
      } catch (Exception ex) { throw new Exception("CLS_SchemaTables.gRecibos: " + ex.Message); } 
    }
    
	}
}
