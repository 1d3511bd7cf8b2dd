/*
 * Builds empty, typed DataTable schemas for five ComplementosPagos tables and for a gBitacora
 * table. Each static method creates a fresh table with a fixed name and an ordered list of
 * columns, then returns it with no rows, keys or constraints, so every caller owns and fills its
 * own copy. No state is shared between calls, and the methods can be called in any order. All six
 * tables open with the same eleven bookkeeping columns, followed by columns specific to that
 * table. Each method rethrows any construction failure as an Exception whose message is prefixed
 * with the class and method name.
 */
using System;
using System.Data;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_SchemaTables
    {
        /// <summary>
        /// Returns a new 32-column table on every call, so two callers never share rows. The column
        /// order fixes the ordinal positions, so code that fills rows through ItemArray or by index
        /// must follow this exact sequence, with OperacionId last at ordinal 31.
        /// </summary>
        public static DataTable ComplementosPagosPago()
        {
            try
            {
                // The table name identifies this table inside a DataSet and in DataSet XML output,
                // so renaming it changes how the table is looked up there.
                DataTable Tabla = new DataTable("ComplementosPagosPago");
                // The eleven columns from CVE_ENC through CONT_ENC repeat with identical names,
                // types and order in every method here, so ordinals 0 to 10 mean the same column
                // in all six tables. No AllowDBNull, default value or primary key is set, so each
                // column accepts DBNull and duplicate rows are not rejected.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                // NUMDOCPADRE and BLQPADRE use Decimal, the same type as NUM_DOC and CVE_BLOQ, so
                // a value read from one of those columns can be stored here without conversion.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                // CONT_ENC is the only Int32 column in each table, so assigning a value outside
                // the Int32 range makes the row assignment fail.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Version", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FormaDePagoP", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "MonedaP", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TipoCambioP", DataType = typeof(System.String) });
                // Monto and TipoCambioP, like most of the value fields after CONT_ENC, are String
                // columns. The text is stored exactly as given, and any arithmetic on it needs an
                // explicit parse by the reader.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Monto", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NumOperacion", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "RfcEmisorCtaOrd", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NomBancoOrdExt", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CtaOrdenante", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "RfcEmisorCtaBen", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CtaBeneficiario", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TipoCadPago", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CertPago", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CadPago", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "SelloPago", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "RFC", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "IsGenerated", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ComprobanteId", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ComprobanteBookId", DataType = typeof(System.String) });
                // FechaPago is typed DateTime, so text written here must convert to a date when it
                // is assigned, unlike the String fields around it.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FechaPago", DataType = typeof(System.DateTime) });
                // OperacionId is Double in all five ComplementosPagos tables, so rows from
                // different tables can be matched on it without converting types.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(System.Double) });
                return Tabla;
            }
            catch (Exception ex)
            {
                // Only the inner message is kept, prefixed with the class and method name; the
                // original exception is not attached as InnerException, so its type and stack
                // trace are lost. Columns.Add raises DuplicateNameException if a column name
                // repeats, and that error would surface through this line.
                throw new Exception("CLS_SchemaTables.ComplementosPagosPago: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 23-column table whose own fields begin with IdDocumento at ordinal 11.
        /// Unlike the payment table, OperacionId is not last: it sits at ordinal 21, before
        /// ObjetoImpDR at 22, which matters to any positional fill.
        /// </summary>
        public static DataTable ComplementosPagosDoctoRelacionado()
        {
            try
            {
                DataTable Tabla = new DataTable("ComplementosPagosDoctoRelacionado");
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "IdDocumento", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Serie", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Folio", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "MonedaDR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TipoCambioDR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "MetodoDePagoDR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NumParcialidad", DataType = typeof(System.String) });
                // ImpSaldoAnt, ImpPagado and ImpSaldoInsoluto are String columns, so no numeric
                // check happens on assignment. For example, the text 100.50 is stored as that text
                // rather than as a number.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ImpSaldoAnt", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ImpPagado", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ImpSaldoInsoluto", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(System.Double) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ObjetoImpDR", DataType = typeof(System.String) });
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_SchemaTables.ComplementosPagosDoctoRelacionado: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 14-column table with two totals and OperacionId after the shared columns.
        /// No key is set, so nothing limits the table to one totals row per OperacionId.
        /// </summary>
        public static DataTable ComplementosPagosImpuestos()
        {
            try
            {
                DataTable Tabla = new DataTable("ComplementosPagosImpuestos");
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                // Both totals are stored as text, so an empty value and a missing value stay
                // distinct: the first is an empty String, the second is DBNull.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TotalImpuestosRetenidos", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TotalImpuestosTrasladados", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(System.Double) });
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_SchemaTables.ComplementosPagosImpuestos: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 18-column table in which OperacionId is the last column at ordinal 17,
        /// after Traslado at 16.
        /// </summary>
        public static DataTable ComplementosPagosTraslado()
        {
            try
            {
                DataTable Tabla = new DataTable("ComplementosPagosTraslado");
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Impuesto", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TipoFactor", DataType = typeof(System.String) });
                // TasaOCuota and Importe are String here, while the TasaOCuota column in
                // ComplementosPagosRetencion is Decimal, so code that copies rates between the two
                // tables must convert the value.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TasaOCuota", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Importe", DataType = typeof(System.String) });
                // Base is the only Decimal among the tax fields, so text assigned to it must
                // convert to a number or the assignment throws. For example, the text 1000.00 is
                // stored as 1000.00m.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Base", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Traslado", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(System.Double) });
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_SchemaTables.ComplementosPagosTraslado: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 18-column table with the same column count as ComplementosPagosTraslado
        /// but a different order. Here OperacionId sits at ordinal 13, between Importe at 12 and
        /// Base at 14, so a positional fill written for the transfer table would put values into
        /// the wrong columns here.
        /// </summary>
        public static DataTable ComplementosPagosRetencion()
        {
            try
            {
                DataTable Tabla = new DataTable("ComplementosPagosRetencion");
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Impuesto", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Importe", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(System.Double) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Base", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TipoFactor", DataType = typeof(System.String) });
                // TasaOCuota is Decimal in this table, so a rate supplied as text such as 0.100000
                // is converted on assignment, and its trailing zeros are kept as the Decimal
                // scale.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "TasaOCuota", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Retencion", DataType = typeof(System.String) });
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_SchemaTables.ComplementosPagosRetencion: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns a new 22-column table whose fields after the shared eleven hold a user, two file
        /// names, an origin, a message, the XML text, an event, two timestamps and two Double
        /// identifiers.
        /// </summary>
        public static DataTable gBitacora()
        {
            try
            {
                DataTable Tabla = new DataTable("gBitacora");
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(System.Boolean) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(System.Decimal) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(System.Int32) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "gUsuario", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FileName", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FullFileName", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Origen", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Message", DataType = typeof(System.String) });
                // XML is a String column with no MaxLength set, and DataColumn applies no length
                // limit by default, so the whole text can go into one cell.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "XML", DataType = typeof(System.String) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "Evento", DataType = typeof(System.String) });
                // FechaImportacion and FechaDeEvento are separate DateTime columns, so each row
                // can carry both times independently, and either one can stay DBNull when that
                // time is unknown.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FechaImportacion", DataType = typeof(System.DateTime) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "FechaDeEvento", DataType = typeof(System.DateTime) });
                // IdgMaestra and SolicitudId use Double, matching the OperacionId type of the
                // payment tables rather than the Decimal type of the shared key columns.
                Tabla.Columns.Add(new DataColumn() { ColumnName = "IdgMaestra", DataType = typeof(System.Double) });
                Tabla.Columns.Add(new DataColumn() { ColumnName = "SolicitudId", DataType = typeof(System.Double) });
                return Tabla;
            }
            catch (Exception ex)
            {
                // The message gains the gBitacora prefix, as in the other methods, so a caller
                // catching a specific exception type sees only System.Exception here.
                throw new Exception("CLS_SchemaTables.gBitacora: " + ex.Message);
            }
        }
    }
}
