/*
 * Copies one voucher and its parts into caller-owned DataTables as new rows, ready for a later
 * bulk save, without touching the database. Save3 fills its rows in a fixed order: master row,
 * voucher header, detail lines, invoice-level taxes, then each payment followed by its related
 * documents, tax summaries, retentions and transfers. The caller passes fixed keys for the master
 * and header rows and ref counters for every other table. Each counter supplies the next NUM_DOC
 * and rises by one per row. Child rows find their parent through those numbers: idmaestra for
 * taxes and payments, and idpago - 1 or idpagoimp - 1 for rows under a payment. Because the tables
 * and counters are ref, rows and counter steps made before an exception stay visible to the
 * caller.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.PROCNASA;
using LORVAVEX.MINETRA;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : CLS_gMaestraDAL
    {

        /// <summary>
        /// Adds one master row, one voucher header row, and any detail, tax and payment rows to the
        /// given tables. Nothing here writes to the database. idmaestra and idcomprob are used as
        /// given and never advanced. Each ref counter is the NUM_DOC for the next row of its table
        /// and rises by one per row added. For example, idimptras = 10 with three transferred taxes
        /// gives rows 10, 11 and 12 and returns 13. ImpuestosTrasladados and ImpuestosRetenidos
        /// must not be null, because the loops over them throw on null.
        /// </summary>
        public string Save3(CLS_gMaestraInfo MaestraInfo, CLS_gComprobanteInfo ComprobanteInfo, List<CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados,
           List<CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos, ref DataTable dtGmaestrasat, ref DataTable dtComprobantesH, ref DataTable dtComprobantesD, ref DataTable dtImpuestosTras, ref DataTable dtImpuestosRet,
           ref DataTable dtPagos, ref DataTable dtPagosDocs, ref DataTable dtPagosImpuestos, ref DataTable dtPagosTraslados, ref DataTable dtPagosRetenciones,
           int idmaestra, int idcomprob, ref int idimptras, ref int idimpret,
           ref int idpago, ref int idpagodoc, ref int idpagoimp, ref int idpagoimpret, ref int idpagoimptras,
           List<CLS_PagoSATInfo> Pagos = null)
        {
            // The two company names and AcuseCancelado later get Replace calls that would throw on
            // null, so these defaults must run first. Serie, Folio and Informacion are also
            // defaulted here, so absent values go into their columns as empty text.
            MaestraInfo.RazonSocialEmisor = MaestraInfo.RazonSocialEmisor != null ? MaestraInfo.RazonSocialEmisor : "";
            MaestraInfo.RazonSocialReceptor = MaestraInfo.RazonSocialReceptor != null ? MaestraInfo.RazonSocialReceptor : "";
            MaestraInfo.Serie = MaestraInfo.Serie != null ? MaestraInfo.Serie : "";
            MaestraInfo.Folio = MaestraInfo.Folio != null ? MaestraInfo.Folio : "";
            MaestraInfo.Informacion = MaestraInfo.Informacion != null ? MaestraInfo.Informacion : "";
            // Null and empty both end up as an empty string. IsNullOrEmpty only decides which
            // empty value is kept.
            MaestraInfo.AcuseCancelado = !String.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : "";
            // The three payroll fields get the same default, so absent payroll data reaches
            // Convert.ToString, sqlEscape and Truncate as empty text.
            MaestraInfo.ClaveNomina = MaestraInfo.ClaveNomina != null ? MaestraInfo.ClaveNomina : "";
            MaestraInfo.TipoNomina = MaestraInfo.TipoNomina != null ? MaestraInfo.TipoNomina : "";
            MaestraInfo.PeriodicidadPago = MaestraInfo.PeriodicidadPago != null ? MaestraInfo.PeriodicidadPago : "";

            // H is the 24-hour hour without a leading zero. For example, 9:05 in the morning
            // formats as "2020-03-04 9:05:07".
            String fechaPago = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");
            // Year 1 means the date was never set, which is the DateTime default. A fixed
            // placeholder date string is stored instead of that default.
            if (MaestraInfo.FechaPago.Year == 1)
            {
                // This stored text carries a three-digit fraction of seconds, while the formatted
                // dates carry none. FechaPagoSAT can therefore hold text in either of two shapes.
                fechaPago = "1953-01-01 00:00:00.000";
            }

            // NewRow gives a row with the schema of dtGmaestrasat. Every column named below must
            // exist in that table, or the DataRow indexer throws ArgumentException.
            DataRow GMaestrasat = dtGmaestrasat.NewRow();
            // The master row takes idmaestra as its key. The voucher header, the invoice taxes and
            // the payments all point back to this number.
            GMaestrasat["NUM_DOC"] = idmaestra;
            // CVE_BLOQ, NUMDOCPADRE and BLQPADRE are always 0 and CONT_ENC is always 1. The
            // header, invoice tax and payment tables get the same four fixed values.
            GMaestrasat["CVE_BLOQ"] = 0;
            // Each row reads DateTime.Now on its own, so rows made by one call can differ by a
            // second or more in FHA_ALTA.
            GMaestrasat["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
            // Every row in every table takes USUARIO from this same global user object.
            GMaestrasat["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
            GMaestrasat["NUMDOCPADRE"] = 0;
            GMaestrasat["BLQPADRE"] = 0;
            GMaestrasat["CONT_ENC"] = 1;
            // FechaTimbrado has no year-1 check, so an unset date is stored as "0001-01-01
            // 0:00:00".
            GMaestrasat["FechaTimbradoSAT"] = MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss");
            GMaestrasat["FolioSAT"] = Truncate(MaestraInfo.Folio,100);
            // In the usual pattern, sqlEscape runs first and Truncate second. The limit applies to
            // the escaped text, so if escaping lengthens a value, fewer source characters fit.
            GMaestrasat["OrigenSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.Origen) ,100);
            GMaestrasat["IdPDFSAT"] = MaestraInfo.IdPDF;
            // Single quotes are doubled by Replace before sqlEscape sees the text, and the
            // 500-character cut comes last. This line only works because the name was defaulted
            // from null above.
            GMaestrasat["RazonSocialEmisorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")),500);
            GMaestrasat["RazonSocialReceptorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")),500);
            GMaestrasat["RFCEmisorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.RFCEmisor),300);
            GMaestrasat["RFCReceptorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.RFCReceptor),300);
            GMaestrasat["SerieSAT"] = Truncate(MaestraInfo.Serie,100);
            // Numeric values go in as they are. The column's DataType decides the conversion, and
            // a value it cannot convert throws ArgumentException.
            GMaestrasat["SubtotalSAT"] = MaestraInfo.Subtotal;
            GMaestrasat["TotalSAT"] = MaestraInfo.Total;
            // TipoComprobante is escaped but not cut, so its length is limited only by the column.
            GMaestrasat["TipoComprobanteSAT"] = PROCNASA.Funciones.sqlEscape(MaestraInfo.TipoComprobante);
            GMaestrasat["AgrupacionIdSAT"] = MaestraInfo.AgrupacionId;
            GMaestrasat["AnioSAT"] = MaestraInfo.Año;
            GMaestrasat["MesSAT"] = MaestraInfo.Mes;
            // Booleans are stored as the strings "1" and "0". Only a value equal to true gives
            // "1".
            GMaestrasat["CanceladoSAT"] = MaestraInfo.Cancelado == true ? "1" : "0";
            GMaestrasat["MonedaSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(MaestraInfo.Moneda),500);
            GMaestrasat["TipoCambioSAT"] = MaestraInfo.TipoDeCambio;
            // Informacion is escaped with no length cut, like TipoComprobante.
            GMaestrasat["InformacionSAT"] = PROCNASA.Funciones.sqlEscape(MaestraInfo.Informacion);
            GMaestrasat["IsValidSAT"] = MaestraInfo.IsValid == true ? "1" : "0";
            GMaestrasat["ClaveNominaSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)),300);
            GMaestrasat["TipoNominaSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)),300);
            GMaestrasat["PeriodicidadPagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)),300);
            GMaestrasat["FechaPagoSAT"] = fechaPago;
            // FechaFacturacion has no year-1 check, unlike FechaPago. An unset value is stored as
            // "0001-01-01 0:00:00".
            GMaestrasat["FechaFacturacionSAT"] = MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss");
            GMaestrasat["CanceladoContabilizadoSAT"] = MaestraInfo.CanceladoContabilizado == true ? "1" : "0";
            // AcuseCancelado was normalized to a non-null string above, so this Replace cannot
            // throw.
            GMaestrasat["AcuseCanceladoSAT"] = PROCNASA.Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''"));
            GMaestrasat["IvaSAT"] = MaestraInfo.Iva;
            // The uuid goes in as it is here, while the header row escapes its UUID.
            GMaestrasat["UUIDSAT"] = MaestraInfo.uuid;
            GMaestrasat["DescuentoSAT"] = MaestraInfo.Descuento;
            GMaestrasat["ISHPorcentajeSAT"] = MaestraInfo.ISHPorcentaje;
            GMaestrasat["ISHImporteSAT"] = MaestraInfo.ISHImporte;
            GMaestrasat["VersionSAT"] = MaestraInfo.VersionCFDI;
            GMaestrasat["FormaDePagoSAT"] = MaestraInfo.FormaDePago;
            GMaestrasat["MetodoDePagoSAT"] = MaestraInfo.MetodoDePago;
            GMaestrasat["LugarExpedicionSAT"] = MaestraInfo.LugarExpedicion;
            // The whole XML is escaped but not cut, so the column must take text of any length.
            GMaestrasat["XMLSAT"] = PROCNASA.Funciones.sqlEscape(MaestraInfo.XML);
            // The row joins the table only here. If the table has a unique key on NUM_DOC, a
            // repeated idmaestra throws at this call.
            dtGmaestrasat.Rows.Add(GMaestrasat);


            // The header row is filled from ComprobanteInfo, not MaestraInfo. Its values can
            // therefore differ from the master row's Serie, Folio, totals or dates.
            DataRow MaestraH = dtComprobantesH.NewRow();
            MaestraH["NUM_DOC"] = idcomprob;
            MaestraH["CVE_BLOQ"] = 0;
            MaestraH["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
            MaestraH["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
            MaestraH["NUMDOCPADRE"] = 0;
            MaestraH["BLQPADRE"] = 0;
            MaestraH["CONT_ENC"] = 1;
            MaestraH["CantidadConLetraSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra),500);
            MaestraH["CondicionesDePagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago),255);
            MaestraH["DescuentoSAT"] = ComprobanteInfo.Descuento;
            MaestraH["EmisorCalleSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorCalle),500);
            MaestraH["EmisorCodigoPostalSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorCodigoPostal),300);
            MaestraH["EmisorColoniaSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorColonia),500);
            MaestraH["EmisorEstadoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorEstado),500);
            MaestraH["EmisorMunicipioSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio),500);
            MaestraH["EmisorNoExteriorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior),500);
            MaestraH["EmisorPaisSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorPais),500);
            MaestraH["EmisorRazonSocialSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial),500);
            MaestraH["EmisorRFCSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.EmisorRFC),500);
            // This date is given as its value, not as text in the format the master row uses. The
            // column type decides how it is stored.
            MaestraH["FechaTimbradoSAT"] = ComprobanteInfo.FechaTimbrado;
            MaestraH["FolioSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.Folio),255);
            MaestraH["FormaDePagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.FormaDePago),500);
            // Links the voucher header to the master row. The header's own NUM_DOC is idcomprob.
            MaestraH["IdgMaestraSAT"] = idmaestra;
            MaestraH["IvaSAT"] = ComprobanteInfo.Iva;
            MaestraH["SATNoCertificadoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT),500);
            MaestraH["ReceptorCalleSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle),500);
            MaestraH["ReceptorCodigoPostalSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorCodigoPostal),500);
            MaestraH["ReceptorColoniaSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia),500);
            MaestraH["ReceptorEstadoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado),500);
            MaestraH["ReceptorMunicipioSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio),500);
            MaestraH["ReceptorNoExteriorSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior),500);
            MaestraH["ReceptorPaisSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorPais),500);
            MaestraH["ReceptorRazonSocialSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial),500);
            MaestraH["ReceptorRFCSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC),500);
            // Both seals are escaped but not cut, so their full length reaches the table.
            MaestraH["SelloCFDSAT"] = PROCNASA.Funciones.sqlEscape(ComprobanteInfo.SelloCFD);
            MaestraH["SATSelloSAT"] = PROCNASA.Funciones.sqlEscape(ComprobanteInfo.SelloSAT);
            MaestraH["SerieSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.Serie),255);
            MaestraH["SubtotalSAT"] = ComprobanteInfo.Subtotal;
            MaestraH["TotalSAT"] = ComprobanteInfo.Total;
            MaestraH["UUIDSAT"] = PROCNASA.Funciones.sqlEscape(ComprobanteInfo.UUID);
            MaestraH["ConfirmacionSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.Confirmacion),255);
            MaestraH["TipoRelacionSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion),255);
            MaestraH["CfdiRelacionadoUUIDSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID),255);
            MaestraH["ReceptorResidenciafiscalSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal),255);
            MaestraH["ReceptorNumRegIdTribSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib),255);
            MaestraH["ReceptorUsoCFDISAT"] = Truncate(PROCNASA.Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI),255);
            // This header row is added before any detail rows, and every detail row uses the same
            // idcomprob.
            dtComprobantesH.Rows.Add(MaestraH);

            // With a null or empty Detalle, no detail rows are added. Every detail row shares
            // idcomprob as NUM_DOC and has CONT_DET 1. No counter is advanced here.
            if (ComprobanteInfo.Detalle != null)
                if (ComprobanteInfo.Detalle.Count > 0)
                {
                    // Detail rows take no counter, so the number of lines does not move any ref
                    // value.
                    foreach (CLS_gComprobanteDetalleInfo Concepto in ComprobanteInfo.Detalle)
                    {
                        DataRow ConceptoD = dtComprobantesD.NewRow();
                        ConceptoD["NUM_DOC"] = idcomprob;
                        ConceptoD["CVE_BLOQ"] = 0;
                        ConceptoD["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        ConceptoD["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                        ConceptoD["CONT_DET"] = 1;
                        ConceptoD["Cantidad"] = Concepto.Cantidad;
                        ConceptoD["Descripcion"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Descripcion),500);
                        ConceptoD["Importe"] = Concepto.Importe;
                        ConceptoD["NoIdentificacion"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.NoIdentificacion),500);
                        ConceptoD["Unidad"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Unidad),500);
                        ConceptoD["ValorUnitario"] = Concepto.valorUnitario;
                        ConceptoD["ClaveProducto"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Clave),500);
                        ConceptoD["ClaveProdServ"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.ClaveProdServ),500);
                        ConceptoD["ClaveUnidad"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.ClaveUnidad),500);
                        ConceptoD["DescuentoConcepto"] = Concepto.DescuentoC;
                        // Each detail row has one set of transfer columns and one set of retention
                        // columns. A line therefore carries one transferred tax and one withheld
                        // tax at most.
                        ConceptoD["TrasladoBase"] = Concepto.Tras_Base;
                        ConceptoD["TrasladoImpuesto"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Tras_Impuesto),500);
                        ConceptoD["TrasladoTipoFactor"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Tras_TipoFactor),500);
                        ConceptoD["TrasladoTasaoCuota"] = Concepto.Tras_TasaoCuota;
                        ConceptoD["TrasladoImporte"] = Concepto.Tras_Importe;
                        ConceptoD["RetencionBase"] = Concepto.Ret_Base;
                        ConceptoD["RetencionImpuesto"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Ret_Impuesto),500);
                        ConceptoD["RetencionTipoFactor"] = Truncate(PROCNASA.Funciones.sqlEscape(Concepto.Ret_TipoFactor),500);
                        ConceptoD["RetencionTasaoCuota"] = Concepto.Ret_TasaoCuota;
                        ConceptoD["RetencionImporte"] = Concepto.Ret_Importe;
                        dtComprobantesD.Rows.Add(ConceptoD);
                    }
                }


            // One row per transferred tax, numbered from idimptras. An empty list adds nothing and
            // leaves the counter unchanged.
            foreach (CLS_ImpuestosTrasladosInfo ImpTras in ImpuestosTrasladados)
            {
                DataRow gImpTrasRow = dtImpuestosTras.NewRow();
                gImpTrasRow["NUM_DOC"] = idimptras;
                gImpTrasRow["CVE_BLOQ"] = 0;
                gImpTrasRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                gImpTrasRow["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                gImpTrasRow["NUMDOCPADRE"] = 0;
                gImpTrasRow["BLQPADRE"] = 0;
                gImpTrasRow["CONT_ENC"] = 1;
                // Invoice-level taxes point to the master row (idmaestra), not to the voucher
                // header (idcomprob).
                gImpTrasRow["IdComprobante"] = idmaestra;
                // Tax names are cut to 250 characters after escaping. Rate and amount go in as
                // numbers.
                gImpTrasRow["impuesto"] = Truncate(PROCNASA.Funciones.sqlEscape(ImpTras.impuesto),250);
                gImpTrasRow["tasa"] = ImpTras.tasa;
                gImpTrasRow["importe"] = ImpTras.importe;
                dtImpuestosTras.Rows.Add(gImpTrasRow);
                // The counter rises only after Add succeeds. If a row fails, the counter still
                // names the failed number, while rows already added stay in the table.
                idimptras++;

            }
            // Withheld-tax rows come from their own counter, idimpret, and have no rate column,
            // only tax name and amount.
            foreach (CLS_ImpuestosRetencionesInfo ImpRet in ImpuestosRetenidos)
            {
                DataRow gImpRetRow = dtImpuestosRet.NewRow();
                gImpRetRow["NUM_DOC"] = idimpret;
                gImpRetRow["CVE_BLOQ"] = 0;
                gImpRetRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                gImpRetRow["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                gImpRetRow["NUMDOCPADRE"] = 0;
                gImpRetRow["BLQPADRE"] = 0;
                gImpRetRow["CONT_ENC"] = 1;
                // Like transferred taxes, withheld taxes point to the master row through
                // idmaestra.
                gImpRetRow["IdComprobante"] = idmaestra;
                gImpRetRow["impuesto"] = Truncate(PROCNASA.Funciones.sqlEscape(ImpRet.impuesto),250);
                gImpRetRow["importe"] = ImpRet.importe;
                dtImpuestosRet.Rows.Add(gImpRetRow);
                idimpret++;

            }


            // With a null or empty Pagos, no payment rows are added and the payment counters come
            // back unchanged.
            if (Pagos != null && Pagos.Count > 0)
            {
                // Payments are processed one at a time, each with all of its children, so child
                // rows of one payment sit between that payment's row and the next payment's row in
                // their counters.
                foreach (CLS_PagoSATInfo Pago in Pagos)
                {
                    DataRow gPRow = dtPagos.NewRow();
                    gPRow["NUM_DOC"] = idpago;
                    gPRow["CVE_BLOQ"] = 0;
                    gPRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                    gPRow["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                    gPRow["NUMDOCPADRE"] = 0;
                    gPRow["BLQPADRE"] = 0;
                    gPRow["CONT_ENC"] = 1;
                    // The payment chain text is escaped but not cut. Most other payment text is
                    // cut to 50 to 500 characters.
                    gPRow["CadPagoSAT"] = PROCNASA.Funciones.sqlEscape(Pago.CadPago);
                    gPRow["CertPagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.CertPago),500);
                    gPRow["CtaBeneficiarioSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.CtaBeneficiario),50);
                    gPRow["CtaOrdenanteSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.CtaOrdenante),50);
                    // The payment date is stored as the escaped text taken from the payment, not
                    // as a formatted DateTime.
                    gPRow["FechaPagoSAT"] = PROCNASA.Funciones.sqlEscape(Pago.FechaPago);
                    gPRow["FormaDePagoPSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.FormaDePagoP),50);
                    gPRow["MonedaPSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.MonedaP),50);
                    // The payment amount is stored as escaped text cut to 50 characters, not as a
                    // number.
                    gPRow["MontoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.Monto),50);
                    gPRow["NomBancoOrdExtSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.NomBancoOrdExt),300);
                    gPRow["NumOperacionSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.NumOperacion),100);
                    // Each payment row points to the master row through idmaestra.
                    gPRow["OperacionIdSAT"] = idmaestra;
                    gPRow["RFCSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.RFC),50);
                    gPRow["RfcEmisorCtaBenSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.RfcEmisorCtaBen),50);
                    gPRow["RfcEmisorCtaOrdSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.RfcEmisorCtaOrd),50);
                    gPRow["SelloPagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.SelloPago),500);
                    gPRow["TipoCadPagoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.TipoCadPago),50);
                    gPRow["TipoCambioPSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Pago.TipoCambioP),50);
                    dtPagos.Rows.Add(gPRow);

                    // This increment must come before the child loops, because they find the
                    // current payment's number as idpago - 1.
                    idpago++;

                    // INSERTA PAGOS DOC
                    foreach (CLS_DoctoRelacionadoSATInfo Doc in Pago.Documentos)
                    {
                        // Each related document takes its own number from idpagodoc. The loop over
                        // Documentos sits outside the try below, so a null Documentos throws
                        // without the "Pago: " prefix.
                        DataRow gDocs = dtPagosDocs.NewRow();
                        gDocs["NUM_DOC"] = idpagodoc;
                        gDocs["CVE_BLOQ"] = 0;
                        gDocs["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        gDocs["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                        gDocs["NUMDOCPADRE"] = 0;
                        gDocs["BLQPADRE"] = 0;
                        gDocs["CONT_ENC"] = 1;
                        gDocs["FolioSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.Folio),50);
                        gDocs["IdDocumentoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.IdDocumento),50);
                        // The paid amounts, balances and instalment number are stored as escaped
                        // text cut to 50 characters, not as numbers.
                        gDocs["ImpPagadoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.ImpPagado),50);
                        gDocs["ImpSaldoAntSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.ImpSaldoAnt),50);
                        gDocs["ImpSaldoInsolutoSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.ImpSaldoInsoluto),50);
                        gDocs["MetodoDePagoDRSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.MetodoDePagoDR),50);
                        gDocs["MonedaDRSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.MonedaDR),50);
                        gDocs["NumParcialidadSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.NumParcialidad),50);
                        // idpago was already advanced for this payment, so idpago - 1 is the
                        // NUM_DOC of the payment this document belongs to.
                        gDocs["OperacionIdSAT"] = idpago-1;
                        gDocs["SerieSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.Serie),50);
                        gDocs["TipoCambioDRSAT"] = Truncate(PROCNASA.Funciones.sqlEscape(Doc.TipoCambioDR),50);
                        dtPagosDocs.Rows.Add(gDocs);
                        idpagodoc++;
                    }

                    // Any exception in this block, a null Impuestos, Retenciones or Traslados
                    // collection included, goes to the caller with the section's name, as in Save2.
                    try
                    {
                        // A payment can have several tax summary rows. Each one takes the next
                        // idpagoimp and may own its own retention and transfer rows.
                        foreach (CLS_ImpuestosSATInfo PagoI in Pago.Impuestos)
                        {
                            DataRow gPagoI = dtPagosImpuestos.NewRow();
                            gPagoI["NUM_DOC"] = idpagoimp;
                            gPagoI["CVE_BLOQ"] = 0;
                            gPagoI["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            gPagoI["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                            gPagoI["NUMDOCPADRE"] = 0;
                            gPagoI["BLQPADRE"] = 0;
                            gPagoI["CONT_ENC"] = 1;
                            // idpago - 1 is the number of the current payment row, so this tax
                            // summary row is tied to its payment. For example, if the payment took
                            // number 40, idpago is now 41 and this row gets 40.
                            gPagoI["OperacionIdSAT"] = idpago - 1;
                            // Both totals are stored as escaped text with no length cut.
                            gPagoI["TotalImpuestosRetenidosSAT"] = PROCNASA.Funciones.sqlEscape(PagoI.TotalImpuestosRetenidos);
                            gPagoI["TotalImpuestosTrasladadosSAT"] = PROCNASA.Funciones.sqlEscape(PagoI.TotalImpuestosTrasladados);
                            dtPagosImpuestos.Rows.Add(gPagoI);
                            // This increment must come before the inner loops, because their rows
                            // find the current summary's number as idpagoimp - 1.
                            idpagoimp++;

                            // Retention rows use idpagoimpret. A null Retenciones throws here and
                            // is rewrapped by the catch, but the summary row already added stays
                            // in the table.
                            foreach (CLS_RetencionSATInfo Ret in PagoI.Retenciones)
                            {
                                DataRow gRet = dtPagosRetenciones.NewRow();
                                gRet["NUM_DOC"] = idpagoimpret;
                                gRet["CVE_BLOQ"] = 0;
                                gRet["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                gRet["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                                gRet["NUMDOCPADRE"] = 0;
                                gRet["BLQPADRE"] = 0;
                                gRet["CONT_ENC"] = 1;
                                // idpagoimp - 1 ties this row to its tax summary, not to the
                                // payment. For example, if the summary took 7, idpagoimp is now 8
                                // and this row gets 7.
                                gRet["OperacionIdSAT"] = idpagoimp - 1;
                                gRet["ImporteSAT"] = PROCNASA.Funciones.sqlEscape(Ret.Importe);
                                gRet["ImpuestoSAT"] = PROCNASA.Funciones.sqlEscape(Ret.Impuesto);
                                dtPagosRetenciones.Rows.Add(gRet);
                                idpagoimpret++;
                            }


                            // Transfer rows use idpagoimptras and run after all retentions of the
                            // same summary.
                            foreach (CLS_TrasladoSATInfo Tr in PagoI.Traslados)
                            {


                                DataRow gTr = dtPagosTraslados.NewRow();
                                gTr["NUM_DOC"] = idpagoimptras;
                                gTr["CVE_BLOQ"] = 0;
                                gTr["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                gTr["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Iniciales;
                                gTr["NUMDOCPADRE"] = 0;
                                gTr["BLQPADRE"] = 0;
                                gTr["CONT_ENC"] = 1;
                                // This row points to the same summary number as the retentions
                                // above, so retentions and transfers of one summary share an
                                // OperacionIdSAT.
                                gTr["OperacionIdSAT"] = idpagoimp - 1;
                                gTr["ImporteSAT"] = PROCNASA.Funciones.sqlEscape(Tr.Importe);
                                gTr["ImpuestoSAT"] = PROCNASA.Funciones.sqlEscape(Tr.Impuesto);
                                // Rate and factor type are escaped text with no length cut, like
                                // amount and tax name.
                                gTr["TasaOCuotaSAT"] = PROCNASA.Funciones.sqlEscape(Tr.TasaOCuota);
                                gTr["TipoFactorSAT"] = PROCNASA.Funciones.sqlEscape(Tr.TipoFactor);
                                dtPagosTraslados.Rows.Add(gTr);
                                // On an exception, this counter already reflects every transfer
                                // row added before the failure, because the caller's variable is
                                // updated in place.
                                idpagoimptras++;
                            }


                        }
                    }
                    catch (Exception Ex)
                    {
                        // The new exception keeps only the message text. The original exception
                        // type and stack trace are not attached as an inner exception.
                        throw new Exception("Pago: " + Ex.Message);
                    }
                }
            }

            // An empty string means every row was added.
            return "";
        }

    }
}
