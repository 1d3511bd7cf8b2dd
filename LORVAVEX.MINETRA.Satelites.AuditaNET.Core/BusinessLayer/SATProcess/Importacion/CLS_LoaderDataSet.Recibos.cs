/*
 * Loads payroll receipt data for one imported CFDI into the shared data tables gMaestra,
 * gComprobanteENC and gRecibos. Load_gRecibos_32_33_40 acts only when the master row's Origen is
 * payroll receipts. It first brings a 3.3 or 4.0 voucher into the 3.2 shape through the two
 * converters below, then asks a payroll builder for a list of tables, one per payroll block. The
 * first table's totals overwrite the existing master and header rows, each later table becomes a
 * new document through InsertGenericDOC, and every row of every table becomes one gRecibos row.
 * IdMaestra and IdComprobante are 1-based positions into gMaestra and gComprobanteENC.
 */
using LORVAVEX.PROCNASA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// XMLFile is handed only to the 1.2 builder, and Ds is only inspected to decide whether
        /// and how to build the payroll tables; its rows are not copied. Only the comprobante that
        /// matches the master row's Version is used, and the other two are not touched. Passing 0
        /// for IdMaestra or IdComprobante reads row index -1 and throws.
        /// </summary>
        private void Load_gRecibos_32_33_40(string XMLFile, CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante33, CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdMaestra, int IdComprobante, DataSet Ds)
        {
            try
            {
                // Starts as an empty 3.2 voucher, so a master Version other than 3.2, 3.3 or 4.0
                // reaches the payroll builders with this blank object instead of failing here.
                CFDlibSerializer.Entities.Cfd32.Comprobante ComprobanteNomina = new CFDlibSerializer.Entities.Cfd32.Comprobante();

                string VerNomina = "";

                // Any other Origen leaves all three tables untouched. The == comparisons are exact
                // ordinal string matches, so a different casing or accent form counts as another
                // origin.
                if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Origen"].ToString() == "Recibos de Nómina")
                {
                    // 3.2 vouchers are used as they are; 3.3 and 4.0 are converted because
                    // ComprobanteNomina, the value passed to the payroll builders, is of the 3.2
                    // type.
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "3.2")
                    { ComprobanteNomina = Comprobante32; }
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "3.3")
                    { ComprobanteNomina = LoadComprobanteNomina33to32(Comprobante33); }
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "4.0")
                    { ComprobanteNomina = LoadComprobanteNomina40to32(Comprobante40); }
                }
                else
                {
                    return;
                }

                // Working copies passed by ref to InsertGenericDOC. Whatever values that call
                // leaves in them are what later gRecibos rows store as IdOperation and
                // ComprobanteId. For the first table they still equal the parameters.
                int NUM_DOC = IdMaestra;
                int IdComp = IdComprobante;
                List<DataTable> NominaTables = new List<DataTable>();

                // NominaTables stays empty unless Ds has a non-empty Nomina table with a Version column.
                // An empty list ends the method at the final return without touching gMaestra or
                // gRecibos.
                if (Ds != null)
                {
                    if (Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                    {
                        if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                        {
                            // Only the first row's Version picks the builder. Exactly "1.2" uses
                            // the 1.2 builder, which also receives the XML path. Any other value,
                            // including an empty one, is treated as 1.1.
                            if (Ds.Tables["Nomina"].Rows[0]["Version"].ToString() == "1.2")
                            {
                                VerNomina = "1.2";
                                NominaTables = GetNomina12BookDataSet_List(XMLFile, ComprobanteNomina, data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString());
                            }
                            else
                            {
                                VerNomina = "1.1";
                                NominaTables = GetNominaBookDataSet_List(ComprobanteNomina, data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString());
                            }
                        }
                    }
                }

                if (NominaTables.Count > 0)
                {
                    // num counts tables from 0 and drives the ClaveNomina suffix, while
                    // TableNumber counts from 1 and drives the first-table branch and the title
                    // suffix. Both advance together at the end of each pass, so TableNumber is
                    // always num + 1.
                    int num = 0;
                    int TableNumber = 1;

                    foreach (DataTable dtNomina in NominaTables)
                    {
                        // Both rows are fetched from the original parameters on every pass, not
                        // from NUM_DOC or IdComp, so later tables always read the UUID of the
                        // first master row.
                        DataRow mrMaestra = data.Tables["gMaestra"].Rows[IdMaestra - 1];
                        DataRow cEncabezado = data.Tables["gComprobanteENC"].Rows[IdComprobante - 1];

                        string VersionNomina = VerNomina;

                        // These header values come only from each table's first row. The columns
                        // ClaveNomina, TipoNomina, FechaPago, PeriodicidadPago, Total and Subtotal
                        // must exist, because unlike the per-row copy below these reads do not
                        // check Columns.Contains. An empty table throws at Rows[0].
                        string _ClaveNomina = dtNomina.Rows[0]["ClaveNomina"] != DBNull.Value ? dtNomina.Rows[0]["ClaveNomina"].ToString() : string.Empty;
                        string _TipoNomina = dtNomina.Rows[0]["TipoNomina"] != DBNull.Value ? dtNomina.Rows[0]["TipoNomina"].ToString() : string.Empty;

                        // From the second table on, the hyphen-free UUID inside the key gets the
                        // table counter appended, so each block has its own key. Example: for a
                        // UUID "AB-CD", a key containing "ABCD" becomes "ABCD1" for the second
                        // table and "ABCD2" for the third. A key that does not contain that text
                        // is left unchanged.
                        if(num > 0)
                            _ClaveNomina = _ClaveNomina.Replace(data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString().Replace("-", ""), string.Format("{0}{1}", data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString().Replace("-", ""), num.ToString()));

                        // The payment date is stored as text in year-month-day order with an
                        // unpadded 24-hour hour. A value that Convert.ToDateTime cannot parse
                        // throws and ends the whole load.
                        string _FechaPago = dtNomina.Rows[0]["FechaPago"] != DBNull.Value ? Convert.ToDateTime(dtNomina.Rows[0]["FechaPago"]).ToString("yyyy-MM-dd H:mm:ss") : string.Empty;
                        string _PeriodicidadPago = dtNomina.Rows[0]["PeriodicidadPago"] != DBNull.Value ? dtNomina.Rows[0]["PeriodicidadPago"].ToString() : string.Empty;

                        double _TotalNomina = dtNomina.Rows[0]["Total"] != DBNull.Value ? Convert.ToDouble(dtNomina.Rows[0]["Total"].ToString()) : 0;
                        double _SubTotalNomina = dtNomina.Rows[0]["Subtotal"] != DBNull.Value ? Convert.ToDouble(dtNomina.Rows[0]["Subtotal"].ToString()) : 0;
                        // Descuento is derived rather than read: Subtotal 1000 and Total 850 give
                        // 150. It is negative when Total exceeds Subtotal, and 0 when both are
                        // DBNull.
                        double _DescuentoNomina = _SubTotalNomina - _TotalNomina;

                        // The first table describes the document already created for this CFDI, so
                        // its values overwrite the existing master and header rows instead of
                        // creating a new document.
                        if (TableNumber == 1)
                        {
                            mrMaestra["Subtotal"] = _SubTotalNomina;
                            mrMaestra["Total"] = _TotalNomina;
                            mrMaestra["Descuento"] = _DescuentoNomina;
                            mrMaestra["ClaveNomina"] = _ClaveNomina;
                            mrMaestra["TipoNomina"] = _TipoNomina;
                            mrMaestra["PeriodicidadPago"] = _PeriodicidadPago;
                            mrMaestra["FechaPago"] = _FechaPago;

                            // AcceptChanges commits every pending edit in the whole table, not
                            // just this row. Afterwards no gMaestra row shows as modified to code
                            // that checks RowState or GetChanges.
                            data.Tables["gMaestra"].AcceptChanges();

                            cEncabezado["Subtotal"] = _SubTotalNomina;
                            cEncabezado["Total"] = _TotalNomina;

                            // The same applies to gComprobanteENC. Only Subtotal and Total are
                            // written to the header; the discount and payroll fields stay in
                            // gMaestra alone.
                            data.Tables["gComprobanteENC"].AcceptChanges();
                        }
                        else
                        {
                            // TableNumber is 2 for the second table, so its title is the UUID with "-1"
                            // appended. The third table gets "-2", and so on.
                            string TitleCFDI = string.Format("{0}-{1}", mrMaestra["UUID"].ToString(), (TableNumber - 1));
                            // Each further table becomes its own document, tied to the first
                            // master row's UUID and titled with the numbered suffix. The call runs
                            // before this table's gRecibos rows are written, so those rows take
                            // the NUM_DOC and IdComp it leaves behind.
                            InsertGenericDOC(ref NUM_DOC, ref IdComp, mrMaestra["UUID"].ToString(), TitleCFDI, true, _SubTotalNomina, _TotalNomina, _DescuentoNomina, _ClaveNomina, _TipoNomina, false, DateTime.MinValue, 0, "", _PeriodicidadPago, _FechaPago);
                        }

                        // Every row of the table, not just the first, becomes one gRecibos row.
                        // All rows of one table share the same ClaveNomina, ComprobanteId and
                        // IdOperation.
                        foreach (DataRow dRtSecond in dtNomina.Rows)
                        {
                            int NumRows = data.Tables["gRecibos"].Rows.Count;
                            DataRow gRow = data.Tables["gRecibos"].NewRow();

                            // The gRecibos column NUM_DOC is a 1-based running number taken from
                            // the current row count: with 4 existing rows the new one is 5. It
                            // stays unique only while rows are appended and never removed.
                            gRow["NUM_DOC"] = NumRows + 1;
                            // FHA_ALTA is the load time as text, in the same format as the payroll
                            // dates. USUARIO is the initials held in the global gUsuario.
                            gRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            gRow["USUARIO"] = LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales;

                            gRow["NUMDOCPADRE"] = 0;
                            gRow["BLQPADRE"] = 0;
                            gRow["CONT_ENC"] = 1;

                            // The key computed from the table's first row, including any numeric
                            // suffix, is used; a ClaveNomina value in the row itself is not read.
                            gRow["ClaveNomina"] = _ClaveNomina;
                            gRow["ComprobanteId"] = IdComp;
                            // Each remaining field copies the source column when the builder's
                            // table has it and stores DBNull otherwise, so tables from the 1.1 and
                            // 1.2 builders can carry different column sets without failing here.
                            // gRecibos itself must have every one of these columns, or the
                            // assignment throws.
                            gRow["TipoNomina"] = dRtSecond.Table.Columns.Contains("TipoNomina") ? dRtSecond["TipoNomina"] : DBNull.Value;
                            gRow["EmisorCurp"] = dRtSecond.Table.Columns.Contains("EmisorCurp") ? dRtSecond["EmisorCurp"] : DBNull.Value;
                            gRow["Sindicalizado"] = dRtSecond.Table.Columns.Contains("Sindicalizado") ? dRtSecond["Sindicalizado"] : DBNull.Value;
                            gRow["ClaveEntFed"] = dRtSecond.Table.Columns.Contains("ClaveEntFed") ? dRtSecond["ClaveEntFed"] : DBNull.Value;
                            gRow["SubRFCLabora"] = dRtSecond.Table.Columns.Contains("SubRFCLabora") ? dRtSecond["SubRFCLabora"] : DBNull.Value;
                            gRow["TipoOtroPago"] = dRtSecond.Table.Columns.Contains("TipoOtroPago") ? dRtSecond["TipoOtroPago"] : DBNull.Value;
                            gRow["OtroPagoClave"] = dRtSecond.Table.Columns.Contains("OtroPagoClave") ? dRtSecond["OtroPagoClave"] : DBNull.Value;
                            gRow["Version"] = dRtSecond.Table.Columns.Contains("Version") ? dRtSecond["Version"] : DBNull.Value;
                            gRow["Series_Folios"] = dRtSecond.Table.Columns.Contains("Series_Folios") ? dRtSecond["Series_Folios"] : DBNull.Value;
                            gRow["ConceptoPago"] = dRtSecond.Table.Columns.Contains("ConceptoPago") ? dRtSecond["ConceptoPago"] : DBNull.Value;
                            gRow["FormaPago"] = dRtSecond.Table.Columns.Contains("FormaPago") ? dRtSecond["FormaPago"] : DBNull.Value;
                            gRow["CondicionesDePago"] = dRtSecond.Table.Columns.Contains("CondicionesDePago") ? dRtSecond["CondicionesDePago"] : DBNull.Value;
                            gRow["MetodoPago"] = dRtSecond.Table.Columns.Contains("MetodoPago") ? dRtSecond["MetodoPago"] : DBNull.Value;
                            gRow["ErrorMessage"] = dRtSecond.Table.Columns.Contains("ErrorMessage") ? dRtSecond["ErrorMessage"] : DBNull.Value;
                            gRow["NoInterior"] = dRtSecond.Table.Columns.Contains("NoInterior") ? dRtSecond["NoInterior"] : DBNull.Value;
                            // This is the local NUM_DOC, possibly changed by InsertGenericDOC, not
                            // the running number written to this row's NUM_DOC column.
                            gRow["IdOperation"] = NUM_DOC;
                            gRow["Folio"] = dRtSecond.Table.Columns.Contains("Folio") ? dRtSecond["Folio"] : DBNull.Value;
                            gRow["TipoRegimen"] = dRtSecond.Table.Columns.Contains("TipoRegimen") ? dRtSecond["TipoRegimen"] : DBNull.Value;
                            gRow["TipoPercepcion_Deduccion"] = dRtSecond.Table.Columns.Contains("TipoPercepcion_Deduccion") ? dRtSecond["TipoPercepcion_Deduccion"] : DBNull.Value;
                            gRow["TipoMovimiento"] = dRtSecond.Table.Columns.Contains("TipoMovimiento") ? dRtSecond["TipoMovimiento"] : DBNull.Value;
                            gRow["TipoJornada"] = dRtSecond.Table.Columns.Contains("TipoJornada") ? dRtSecond["TipoJornada"] : DBNull.Value;
                            gRow["TipoHorasExtra"] = dRtSecond.Table.Columns.Contains("TipoHorasExtra") ? dRtSecond["TipoHorasExtra"] : DBNull.Value;
                            gRow["TipoContrato"] = dRtSecond.Table.Columns.Contains("TipoContrato") ? dRtSecond["TipoContrato"] : DBNull.Value;
                            gRow["Sucursal"] = dRtSecond.Table.Columns.Contains("Sucursal") ? dRtSecond["Sucursal"] : DBNull.Value;
                            gRow["Serie"] = dRtSecond.Table.Columns.Contains("Serie") ? dRtSecond["Serie"] : DBNull.Value;
                            gRow["RiesgoPuesto"] = dRtSecond.Table.Columns.Contains("RiesgoPuesto") ? dRtSecond["RiesgoPuesto"] : DBNull.Value;
                            gRow["RFC"] = dRtSecond.Table.Columns.Contains("RFC") ? dRtSecond["RFC"] : DBNull.Value;
                            gRow["RegistroPatronal"] = dRtSecond.Table.Columns.Contains("RegistroPatronal") ? dRtSecond["RegistroPatronal"] : DBNull.Value;
                            gRow["RfcPatronOrigen"] = dRtSecond.Table.Columns.Contains("RfcPatronOrigen") ? dRtSecond["RfcPatronOrigen"] : DBNull.Value;
                            gRow["Referencia"] = dRtSecond.Table.Columns.Contains("Referencia") ? dRtSecond["Referencia"] : DBNull.Value;
                            gRow["RazonSocial"] = dRtSecond.Table.Columns.Contains("RazonSocial") ? dRtSecond["RazonSocial"] : DBNull.Value;
                            gRow["Puesto"] = dRtSecond.Table.Columns.Contains("Puesto") ? dRtSecond["Puesto"] : DBNull.Value;
                            gRow["PeriodicidadPago"] = dRtSecond.Table.Columns.Contains("PeriodicidadPago") ? dRtSecond["PeriodicidadPago"] : DBNull.Value;
                            gRow["Pais"] = dRtSecond.Table.Columns.Contains("Pais") ? dRtSecond["Pais"] : DBNull.Value;
                            gRow["NumSeguridadSocial"] = dRtSecond.Table.Columns.Contains("NumSeguridadSocial") ? dRtSecond["NumSeguridadSocial"] : DBNull.Value;
                            gRow["NumEmpleado"] = dRtSecond.Table.Columns.Contains("NumEmpleado") ? dRtSecond["NumEmpleado"] : DBNull.Value;
                            gRow["NoExterior"] = dRtSecond.Table.Columns.Contains("NoExterior") ? dRtSecond["NoExterior"] : DBNull.Value;
                            gRow["NoControl"] = dRtSecond.Table.Columns.Contains("NoControl") ? dRtSecond["NoControl"] : DBNull.Value;
                            gRow["Municipio"] = dRtSecond.Table.Columns.Contains("Municipio") ? dRtSecond["Municipio"] : DBNull.Value;
                            gRow["Moneda"] = dRtSecond.Table.Columns.Contains("Moneda") ? dRtSecond["Moneda"] : DBNull.Value;
                            gRow["Localidad"] = dRtSecond.Table.Columns.Contains("Localidad") ? dRtSecond["Localidad"] : DBNull.Value;
                            gRow["Estado"] = dRtSecond.Table.Columns.Contains("Estado") ? dRtSecond["Estado"] : DBNull.Value;
                            gRow["Email"] = dRtSecond.Table.Columns.Contains("Email") ? dRtSecond["Email"] : DBNull.Value;
                            gRow["Departamento"] = dRtSecond.Table.Columns.Contains("Departamento") ? dRtSecond["Departamento"] : DBNull.Value;
                            gRow["CURP"] = dRtSecond.Table.Columns.Contains("CURP") ? dRtSecond["CURP"] : DBNull.Value;
                            gRow["Concepto"] = dRtSecond.Table.Columns.Contains("Concepto") ? dRtSecond["Concepto"] : DBNull.Value;
                            gRow["Colonia"] = dRtSecond.Table.Columns.Contains("Colonia") ? dRtSecond["Colonia"] : DBNull.Value;
                            gRow["CodigoPostal"] = dRtSecond.Table.Columns.Contains("CodigoPostal") ? dRtSecond["CodigoPostal"] : DBNull.Value;
                            gRow["Clave"] = dRtSecond.Table.Columns.Contains("Clave") ? dRtSecond["Clave"] : DBNull.Value;
                            gRow["CLABE"] = dRtSecond.Table.Columns.Contains("CLABE") ? dRtSecond["CLABE"] : DBNull.Value;
                            gRow["Calle"] = dRtSecond.Table.Columns.Contains("Calle") ? dRtSecond["Calle"] : DBNull.Value;
                            gRow["Banco"] = dRtSecond.Table.Columns.Contains("Banco") ? dRtSecond["Banco"] : DBNull.Value;
                            gRow["CuentaBancaria"] = dRtSecond.Table.Columns.Contains("CuentaBancaria") ? dRtSecond["CuentaBancaria"] : DBNull.Value;
                            gRow["Antiguedad"] = dRtSecond.Table.Columns.Contains("Antiguedad") ? dRtSecond["Antiguedad"] : DBNull.Value;
                            gRow["OrigenRecurso"] = dRtSecond.Table.Columns.Contains("OrigenRecurso") ? dRtSecond["OrigenRecurso"] : DBNull.Value;
                            gRow["OtroPagoConcepto"] = dRtSecond.Table.Columns.Contains("OtroPagoConcepto") ? dRtSecond["OtroPagoConcepto"] : DBNull.Value;
                            // FechaPago here is the row's raw value, not the formatted text
                            // written to gMaestra.
                            gRow["FechaPago"] = dRtSecond.Table.Columns.Contains("FechaPago") ? dRtSecond["FechaPago"] : DBNull.Value;
                            gRow["FechaInicioRelLaboral"] = dRtSecond.Table.Columns.Contains("FechaInicioRelLaboral") ? dRtSecond["FechaInicioRelLaboral"] : DBNull.Value;
                            // Only FechaInicioRelLaboral is reformatted to text; FechaInicialPago
                            // and FechaFinalPago below are copied raw. A non-null value that
                            // Convert.ToDateTime cannot parse aborts the whole load.
                            if (gRow["FechaInicioRelLaboral"] != DBNull.Value)
                                gRow["FechaInicioRelLaboral"] = Convert.ToDateTime(dRtSecond["FechaInicioRelLaboral"]).ToString("yyyy-MM-dd H:mm:ss");

                            gRow["FechaInicialPago"] = dRtSecond.Table.Columns.Contains("FechaInicialPago") ? dRtSecond["FechaInicialPago"] : DBNull.Value;
                            gRow["FechaFinalPago"] = dRtSecond.Table.Columns.Contains("FechaFinalPago") ? dRtSecond["FechaFinalPago"] : DBNull.Value;
                            gRow["IsInGuardata"] = dRtSecond.Table.Columns.Contains("IsInGuardata") ? dRtSecond["IsInGuardata"] : DBNull.Value;
                            gRow["IsCanceled"] = dRtSecond.Table.Columns.Contains("IsCanceled") ? dRtSecond["IsCanceled"] : DBNull.Value;
                            gRow["IdBitacora"] = dRtSecond.Table.Columns.Contains("IdBitacora") ? dRtSecond["IdBitacora"] : DBNull.Value;
                            gRow["Procesado"] = dRtSecond.Table.Columns.Contains("Procesado") ? dRtSecond["Procesado"] : DBNull.Value;
                            gRow["Total"] = dRtSecond.Table.Columns.Contains("Total") ? dRtSecond["Total"] : DBNull.Value;
                            gRow["TipoIncapacidad"] = dRtSecond.Table.Columns.Contains("TipoIncapacidad") ? dRtSecond["TipoIncapacidad"] : DBNull.Value;
                            gRow["TipodeCambio"] = dRtSecond.Table.Columns.Contains("TipodeCambio") ? dRtSecond["TipodeCambio"] : DBNull.Value;
                            gRow["Subtotal"] = dRtSecond.Table.Columns.Contains("Subtotal") ? dRtSecond["Subtotal"] : DBNull.Value;
                            gRow["SalarioDiarioIntegrado"] = dRtSecond.Table.Columns.Contains("SalarioDiarioIntegrado") ? dRtSecond["SalarioDiarioIntegrado"] : DBNull.Value;
                            gRow["SalarioBaseCotApor"] = dRtSecond.Table.Columns.Contains("SalarioBaseCotApor") ? dRtSecond["SalarioBaseCotApor"] : DBNull.Value;
                            gRow["NumDiasPagados"] = dRtSecond.Table.Columns.Contains("NumDiasPagados") ? dRtSecond["NumDiasPagados"] : DBNull.Value;
                            gRow["IVAImporte"] = dRtSecond.Table.Columns.Contains("IVAImporte") ? dRtSecond["IVAImporte"] : DBNull.Value;
                            gRow["ImportePagadoHorasExtra"] = dRtSecond.Table.Columns.Contains("ImportePagadoHorasExtra") ? dRtSecond["ImportePagadoHorasExtra"] : DBNull.Value;
                            gRow["ImporteGravado"] = dRtSecond.Table.Columns.Contains("ImporteGravado") ? dRtSecond["ImporteGravado"] : DBNull.Value;
                            gRow["ImporteExento"] = dRtSecond.Table.Columns.Contains("ImporteExento") ? dRtSecond["ImporteExento"] : DBNull.Value;
                            gRow["HorasExtra"] = dRtSecond.Table.Columns.Contains("HorasExtra") ? dRtSecond["HorasExtra"] : DBNull.Value;
                            gRow["DiasIncapacidad"] = dRtSecond.Table.Columns.Contains("DiasIncapacidad") ? dRtSecond["DiasIncapacidad"] : DBNull.Value;
                            gRow["DiasHorasExtra"] = dRtSecond.Table.Columns.Contains("DiasHorasExtra") ? dRtSecond["DiasHorasExtra"] : DBNull.Value;
                            gRow["DescuentoIncapacidad"] = dRtSecond.Table.Columns.Contains("DescuentoIncapacidad") ? dRtSecond["DescuentoIncapacidad"] : DBNull.Value;
                            gRow["MontoRecursoPropio"] = dRtSecond.Table.Columns.Contains("MontoRecursoPropio") ? dRtSecond["MontoRecursoPropio"] : DBNull.Value;
                            gRow["SubPorcentajeTiempo"] = dRtSecond.Table.Columns.Contains("SubPorcentajeTiempo") ? dRtSecond["SubPorcentajeTiempo"] : DBNull.Value;
                            gRow["AccionValorMercado"] = dRtSecond.Table.Columns.Contains("AccionValorMercado") ? dRtSecond["AccionValorMercado"] : DBNull.Value;
                            gRow["AccionPrecioAlOtorgarse"] = dRtSecond.Table.Columns.Contains("AccionPrecioAlOtorgarse") ? dRtSecond["AccionPrecioAlOtorgarse"] : DBNull.Value;
                            gRow["JubTotalPagado"] = dRtSecond.Table.Columns.Contains("JubTotalPagado") ? dRtSecond["JubTotalPagado"] : DBNull.Value;
                            gRow["JubTotalParcialidad"] = dRtSecond.Table.Columns.Contains("JubTotalParcialidad") ? dRtSecond["JubTotalParcialidad"] : DBNull.Value;
                            gRow["JubMontoDiario"] = dRtSecond.Table.Columns.Contains("JubMontoDiario") ? dRtSecond["JubMontoDiario"] : DBNull.Value;
                            gRow["JubIngresoAcumulable"] = dRtSecond.Table.Columns.Contains("JubIngresoAcumulable") ? dRtSecond["JubIngresoAcumulable"] : DBNull.Value;
                            gRow["JubIngresoNoAcumulable"] = dRtSecond.Table.Columns.Contains("JubIngresoNoAcumulable") ? dRtSecond["JubIngresoNoAcumulable"] : DBNull.Value;
                            gRow["SepTotalPagado"] = dRtSecond.Table.Columns.Contains("SepTotalPagado") ? dRtSecond["SepTotalPagado"] : DBNull.Value;
                            gRow["SepNumAniosServicio"] = dRtSecond.Table.Columns.Contains("SepNumAniosServicio") ? dRtSecond["SepNumAniosServicio"] : DBNull.Value;
                            gRow["SepUltimoSueldoMensOrd"] = dRtSecond.Table.Columns.Contains("SepUltimoSueldoMensOrd") ? dRtSecond["SepUltimoSueldoMensOrd"] : DBNull.Value;
                            gRow["SepIngresoAcumulable"] = dRtSecond.Table.Columns.Contains("SepIngresoAcumulable") ? dRtSecond["SepIngresoAcumulable"] : DBNull.Value;
                            gRow["SepIngresoNoAcumulable"] = dRtSecond.Table.Columns.Contains("SepIngresoNoAcumulable") ? dRtSecond["SepIngresoNoAcumulable"] : DBNull.Value;
                            gRow["OtroPagoImporte"] = dRtSecond.Table.Columns.Contains("OtroPagoImporte") ? dRtSecond["OtroPagoImporte"] : DBNull.Value;
                            gRow["OtroPagoSubsidioCausado"] = dRtSecond.Table.Columns.Contains("OtroPagoSubsidioCausado") ? dRtSecond["OtroPagoSubsidioCausado"] : DBNull.Value;
                            gRow["CompensacionSaldoAFavor"] = dRtSecond.Table.Columns.Contains("CompensacionSaldoAFavor") ? dRtSecond["CompensacionSaldoAFavor"] : DBNull.Value;
                            gRow["CompensacionAnio"] = dRtSecond.Table.Columns.Contains("CompensacionAnio") ? dRtSecond["CompensacionAnio"] : DBNull.Value;
                            gRow["CompensacionRemanenteSalFav"] = dRtSecond.Table.Columns.Contains("CompensacionRemanenteSalFav") ? dRtSecond["CompensacionRemanenteSalFav"] : DBNull.Value;
                            gRow["DeduccionImporte"] = dRtSecond.Table.Columns.Contains("DeduccionImporte") ? dRtSecond["DeduccionImporte"] : DBNull.Value;
                            gRow["ImporteMonetario"] = dRtSecond.Table.Columns.Contains("ImporteMonetario") ? dRtSecond["ImporteMonetario"] : DBNull.Value;

                            // NewRow only creates a detached row with the table's schema. Adding
                            // it here is what lets the next pass count it, so the running number
                            // advances.
                            gRow.Table.Rows.Add(gRow);
                        }

                        TableNumber += 1;
                        num += 1;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the converters or builders, is rethrown as a
                // plain Exception carrying only the message, so the caller sees neither the
                // original type nor its stack trace. Rows already added to gRecibos and edits
                // already accepted stay in place.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds a new 3.2 voucher holding what the payroll loader reads from a 3.3 one:
        /// complement content, issuer and receiver identity, series, folio, currency, payment
        /// fields, totals and concepts. A null Complemento, Emisor, Receptor or Conceptos in the
        /// source throws and is reported with the prefix below.
        /// </summary>
        public CFDlibSerializer.Entities.Cfd32.Comprobante LoadComprobanteNomina33to32(CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante33)
        {
            try
            {
                CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32 = new CFDlibSerializer.Entities.Cfd32.Comprobante();
                Comprobante32.Complemento = new CFDlibSerializer.Entities.Cfd32.ComprobanteComplemento();
                Comprobante32.Complemento.Any = Comprobante33.Complemento.Any;
                Comprobante32.Emisor = new CFDlibSerializer.Entities.Cfd32.ComprobanteEmisor();
                Comprobante32.Emisor.rfc = Comprobante33.Emisor.Rfc;
                Comprobante32.Emisor.nombre = Comprobante33.Emisor.Nombre;
                Comprobante32.Receptor = new CFDlibSerializer.Entities.Cfd32.ComprobanteReceptor();
                Comprobante32.Receptor.rfc = Comprobante33.Receptor.Rfc;
                Comprobante32.Receptor.nombre = Comprobante33.Receptor.Nombre;
                // The receiver address is created with every field set to an empty string rather
                // than left null.
                Comprobante32.Receptor.Domicilio = new CFDlibSerializer.Entities.Cfd32.t_Ubicacion();
                Comprobante32.Receptor.Domicilio.calle = "";
                Comprobante32.Receptor.Domicilio.noExterior = "";
                Comprobante32.Receptor.Domicilio.noInterior = "";
                Comprobante32.Receptor.Domicilio.referencia = "";
                Comprobante32.Receptor.Domicilio.colonia = "";
                Comprobante32.Receptor.Domicilio.localidad = "";
                Comprobante32.Receptor.Domicilio.municipio = "";
                Comprobante32.Receptor.Domicilio.estado = "";
                Comprobante32.Receptor.Domicilio.pais = "";
                Comprobante32.Receptor.Domicilio.codigoPostal = "";

                Comprobante32.serie = Comprobante33.Serie;
                Comprobante32.folio = Comprobante33.Folio;
                Comprobante32.Moneda = Comprobante33.Moneda;
                // The exchange rate is stored as its ToString text.
                Comprobante32.TipoCambio = Comprobante33.TipoCambio.ToString();
                Comprobante32.metodoDePago = Comprobante33.MetodoPago;
                Comprobante32.condicionesDePago = Comprobante33.CondicionesDePago;
                Comprobante32.formaDePago = Comprobante33.FormaPago;
                Comprobante32.subTotal = Comprobante33.SubTotal;
                Comprobante32.total = Comprobante33.Total;

                Comprobante32.Conceptos = new List<CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto>();

                // Each concept is mapped field by field, with the unit code ClaveUnidad filling
                // the 3.2 unidad field. Other concept fields are not carried over.
                foreach (CFDlibSerializer.Entities.Cfd33.ComprobanteConcepto item in Comprobante33.Conceptos)
                {
                    CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto Concepto = new CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto();
                    Concepto.cantidad = item.Cantidad;
                    Concepto.descripcion = item.Descripcion;
                    Concepto.importe = item.Importe;
                    Concepto.noIdentificacion = item.NoIdentificacion;
                    Concepto.unidad = item.ClaveUnidad;
                    Concepto.valorUnitario = item.ValorUnitario;

                    Comprobante32.Conceptos.Add(Concepto);
                }

                // Reads index 0 of both lists, so a voucher with no concepts fails here with the
                // prefixed message.
                Comprobante32.Conceptos[0].descripcion = Comprobante33.Conceptos[0].Descripcion;

                return Comprobante32;
            }
            catch (Exception ex)
            {
                // The 4.0 converter uses the same prefix, so the message alone does not tell which
                // converter failed.
                throw new Exception("LoadComprobanteNomina: " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same mapping as the 3.3 converter. It differs only in how it takes over the
        /// complement list, the payment method and the payment form.
        /// </summary>
        public CFDlibSerializer.Entities.Cfd32.Comprobante LoadComprobanteNomina40to32(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40)
        {
            try
            {
                CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32 = new CFDlibSerializer.Entities.Cfd32.Comprobante();
                Comprobante32.Complemento = new CFDlibSerializer.Entities.Cfd32.ComprobanteComplemento();
                // ToList builds a new list from the 4.0 complement items, so adding to or removing
                // from this list does not change the 4.0 object's collection.
                Comprobante32.Complemento.Any = Comprobante40.Complemento.Any.ToList();
                Comprobante32.Emisor = new CFDlibSerializer.Entities.Cfd32.ComprobanteEmisor();
                Comprobante32.Emisor.rfc = Comprobante40.Emisor.Rfc;
                Comprobante32.Emisor.nombre = Comprobante40.Emisor.Nombre;
                Comprobante32.Receptor = new CFDlibSerializer.Entities.Cfd32.ComprobanteReceptor();
                Comprobante32.Receptor.rfc = Comprobante40.Receptor.Rfc;
                Comprobante32.Receptor.nombre = Comprobante40.Receptor.Nombre;
                Comprobante32.Receptor.Domicilio = new CFDlibSerializer.Entities.Cfd32.t_Ubicacion();
                Comprobante32.Receptor.Domicilio.calle = "";
                Comprobante32.Receptor.Domicilio.noExterior = "";
                Comprobante32.Receptor.Domicilio.noInterior = "";
                Comprobante32.Receptor.Domicilio.referencia = "";
                Comprobante32.Receptor.Domicilio.colonia = "";
                Comprobante32.Receptor.Domicilio.localidad = "";
                Comprobante32.Receptor.Domicilio.municipio = "";
                Comprobante32.Receptor.Domicilio.estado = "";
                Comprobante32.Receptor.Domicilio.pais = "";
                Comprobante32.Receptor.Domicilio.codigoPostal = "";

                Comprobante32.serie = Comprobante40.Serie;
                Comprobante32.folio = Comprobante40.Folio;
                Comprobante32.Moneda = Comprobante40.Moneda;
                Comprobante32.TipoCambio = Comprobante40.TipoCambio.ToString();
                // MetodoPago is turned into text with ToString before it is stored in the 3.2
                // field.
                Comprobante32.metodoDePago = Comprobante40.MetodoPago.ToString();
                Comprobante32.condicionesDePago = Comprobante40.CondicionesDePago;
                // A null, empty or whitespace-only payment form is stored as an empty string, so
                // this field is never null after the converter runs.
                Comprobante32.formaDePago = string.IsNullOrWhiteSpace(Comprobante40.FormaPago) ? string.Empty : Comprobante40.FormaPago;

                Comprobante32.subTotal = Comprobante40.SubTotal;
                Comprobante32.total = Comprobante40.Total;

                Comprobante32.Conceptos = new List<CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto>();

                foreach (CFDlibSerializer.Entities.Cfd40.ComprobanteConcepto item in Comprobante40.Conceptos)
                {
                    CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto Concepto = new CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto();
                    Concepto.cantidad = item.Cantidad;
                    Concepto.descripcion = item.Descripcion;
                    Concepto.importe = item.Importe;
                    Concepto.noIdentificacion = item.NoIdentificacion;
                    Concepto.unidad = item.ClaveUnidad;
                    Concepto.valorUnitario = item.ValorUnitario;

                    Comprobante32.Conceptos.Add(Concepto);
                }

                // As in the 3.3 converter, a voucher with no concepts fails here.
                Comprobante32.Conceptos[0].descripcion = Comprobante40.Conceptos[0].Descripcion;

                return Comprobante32;
            }
            catch (Exception ex)
            {
                // Failures carry the same prefix as the 3.3 converter. Load_gRecibos_32_33_40
                // wraps them again and keeps only the message.
                throw new Exception("LoadComprobanteNomina: " + ex.Message);
            }
        }
    }
}
