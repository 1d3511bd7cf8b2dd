/*
 * Saves payroll receipts as audit records by building one T-SQL batch per payroll entity and
 * running it in its own transaction. For each entity the batch updates or inserts the gMaestraSat
 * row matched by uuid, updates or inserts the voucher header in the caller-named table, then
 * deletes and rewrites its detail rows and both tax tables. It ends with whatever text
 * BuildNomina12String returns. New rows take their numbers from the FOL_ACT counter in
 * dbconf_bloq, which the batch raises after each insert. MaestraInfo and ComprobanteInfo are
 * shared by every pass and changed along the way, so later passes and the caller see the changes.
 * The first SQL error message stops the loop and is returned.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using System.Xml.Serialization;
using CFDLib.Entities.Complementos.Nomina12;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_2;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : Guardata.Core.DataLayer.CLS_gMaestraDAL
    {
        /// <summary>
        /// Returns an empty string when every batch succeeds or when VersionNomina is not "1.2".
        /// Otherwise it returns the SQL error message of the first batch that rolled back. Batches
        /// that ran before the failing one stay committed, because each one commits on its own.
        /// When VersionNomina is "1.2", Nomina12 must not be null or the foreach throws.
        /// ComprobanteNomina must not be null for entities that reach the payroll branch.
        /// </summary>
        public String Save5(CLS_gMaestraInfo MaestraInfo, CLS_gComprobanteInfo ComprobanteInfo, List<CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados, List<CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos, String ImpuestosTrasladadosTableName, String ImpuestosRetenidosTableName, String ComprobanteHeaderTableName, String ComprobanteDetailTableName, List<NominaEntity> Nomina12 = null, String gReciboSATTablename = "", Comprobante ComprobanteNomina = null, String VersionNomina = null)
        {
            // Counts entities saved so far; it is used as the uuid suffix for every entity after
            // the first.
            int i = 0;
            // Keeps the caller's uuid before the loop starts rewriting MaestraInfo.uuid, so
            // suffixes are always added to the base value and never stack.
            String uuidNomina = string.Empty;

            // Any other version value skips the loop entirely and the method falls through to
            // return an empty string.
            if (VersionNomina == "1.2")
            {
                uuidNomina = MaestraInfo.uuid;
                foreach (var Nomina12Entity in Nomina12)
                {
                    // A fresh builder per entity makes each entity its own batch and transaction,
                    // so a failure rolls back only that entity.
                    System.Text.StringBuilder cmdText = new System.Text.StringBuilder();

                    cmdText.AppendLine("declare @BookId_gRecibo numeric(9,0)");
                    cmdText.AppendLine("declare @IdgRecibo numeric(9,0)");
                    cmdText.AppendLine("declare @BookComprobante numeric(9,0)");
                    // T-SQL variables shared by the steps below; @IdMaestra links the header and
                    // tax rows to the gMaestraSat row, and @IdComprobante with @cve_enc link
                    // detail rows to the header.
                    cmdText.AppendLine("declare @IdMaestra numeric(9,0); declare @Id numeric(9,0); declare @BookId numeric(9,0); declare @IdComprobante numeric(9,0); declare @cve_enc numeric(9,0); ");

                    cmdText.AppendLine("begin tran");
                    cmdText.AppendLine("begin try");

                    if (i > 0)
                    {
                        MaestraInfo.uuid = $"{uuidNomina}-{i}";
                        ComprobanteInfo.UUID = MaestraInfo.uuid;
                    }

                    // These strings are forced to non-null because the SET and VALUES text below
                    // calls Replace on some of them, which throws on null.
                    MaestraInfo.RazonSocialEmisor = MaestraInfo.RazonSocialEmisor != null ? MaestraInfo.RazonSocialEmisor : "";
                    MaestraInfo.RazonSocialReceptor = MaestraInfo.RazonSocialReceptor != null ? MaestraInfo.RazonSocialReceptor : "";
                    MaestraInfo.Serie = MaestraInfo.Serie != null ? MaestraInfo.Serie : "";
                    MaestraInfo.Folio = MaestraInfo.Folio != null ? MaestraInfo.Folio : "";
                    MaestraInfo.Informacion = MaestraInfo.Informacion != null ? MaestraInfo.Informacion : "";
                    // Null and empty both end as an empty string, the same result the other lines
                    // give for null.
                    MaestraInfo.AcuseCancelado = !String.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : "";
                    MaestraInfo.ClaveNomina = MaestraInfo.ClaveNomina != null ? MaestraInfo.ClaveNomina : "";
                    MaestraInfo.TipoNomina = MaestraInfo.TipoNomina != null ? MaestraInfo.TipoNomina : "";
                    MaestraInfo.PeriodicidadPago = MaestraInfo.PeriodicidadPago != null ? MaestraInfo.PeriodicidadPago : "";
                    // Amounts come from the payroll entity, not from ComprobanteInfo. With
                    // percepciones 1000, otros pagos 50 and deducciones 200, Subtotal is 1050,
                    // Descuento is 200 and Total is 850.
                    MaestraInfo.Subtotal = Convert.ToDouble(Nomina12Entity.TotalPercepciones + Nomina12Entity.TotalOtrosPagos);
                    MaestraInfo.Descuento = Convert.ToDouble(Nomina12Entity.TotalDeducciones);
                    MaestraInfo.Total = Convert.ToDouble((Nomina12Entity.TotalPercepciones + Nomina12Entity.TotalOtrosPagos) - Nomina12Entity.TotalDeducciones);
                    // Without a receptor or with another entity version, the payroll fields keep
                    // whatever MaestraInfo already holds, which after the first pass can be the
                    // previous entity's values.
                    if (Nomina12Entity.Receptor != null && Nomina12Entity.Version == "1.2")
                    {
                        MaestraInfo.FechaPago = Nomina12Entity.FechaPago;
                        MaestraInfo.PeriodicidadPago = Nomina12Entity.Receptor.PeriodicidadPago;
                        // Reads the first detail line, so this branch needs
                        // ComprobanteInfo.Detalle to hold at least one item.
                        MaestraInfo.TipoNomina = ComprobanteInfo.Detalle[0].Descripcion;
                        // Joins the receptor RFC, employee number, 8-digit start and end dates,
                        // uuid without hyphens and TipoNomina without spaces. For example, uuid
                        // "ab-cd" adds "abcd" and TipoNomina "Pago Quincenal" adds
                        // "PagoQuincenal". Because the uuid is suffixed for later entities, each
                        // entity gets a different key.
                        MaestraInfo.ClaveNomina = $"{MaestraInfo.RFCReceptor}{Nomina12Entity.Receptor.NumEmpleado}{Nomina12Entity.FechaInicialPago.ToString("yyyyMMdd")}{Nomina12Entity.FechaFinalPago.ToString("yyyyMMdd")}{MaestraInfo.uuid.Replace("-", "")}{MaestraInfo.TipoNomina.Replace(" ", "")}";
                    }
                    String FechaPago = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");
                    // Year 1 is the default DateTime, so an unset payment date is written as an
                    // unquoted SQL NULL; any other date is quoted. The hour uses "H", so it has no
                    // leading zero.
                    FechaPago = MaestraInfo.FechaPago.Year == 1 ? "NULL" : $"'{FechaPago}'";

                    // Column names for gMaestraSat come from this object; the UPDATE and INSERT
                    // below both use it, so a new column must be added to both lists.
                    var fields = new CLS_gMaestraSATFieldNames();

                    // When no row matches, the select assigns nothing and @IdMaestra stays NULL.
                    // The test below is then not true and the else branch inserts a new row.
                    cmdText.AppendLine($"select @IdMaestra = isnull(num_doc, 0) from gmaestraSAT where OrigenSAT = '{Funciones.sqlEscape(MaestraInfo.Origen)}' and TipoComprobanteSAT = '{Funciones.sqlEscape(MaestraInfo.TipoComprobante)}' and uuidSAT = '{Funciones.sqlEscape(MaestraInfo.uuid)}' and num_doc > 0");
                    cmdText.AppendLine("if (@IdMaestra > 0)");
                    cmdText.AppendLine("begin");
                    cmdText.AppendLine(" UPDATE gMaestraSat SET ");
                    cmdText.Append(fields.FechaTimbrado + " = '" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "',");
                    cmdText.Append(fields.Folio + " = '" + Funciones.sqlEscape(MaestraInfo.Folio) + "',");
                    cmdText.Append(fields.Origen + " = '" + Funciones.sqlEscape(MaestraInfo.Origen) + "',");
                    cmdText.Append(fields.IdPDF + " = " + MaestraInfo.IdPDF.ToString() + ",");
                    // Names and the cancellation acknowledgement get Replace("'", "''") applied
                    // before being passed to Funciones.sqlEscape.
                    cmdText.Append(fields.RazonSocialEmisor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
                    cmdText.Append(fields.RazonSocialReceptor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "',");
                    cmdText.Append(fields.RFCEmisor + " = '" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "',");
                    cmdText.Append(fields.RFCReceptor + " = '" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "',");
                    cmdText.Append(fields.Serie + " = '" + Funciones.sqlEscape(MaestraInfo.Serie) + "',");
                    cmdText.Append(fields.Subtotal + " = " + MaestraInfo.Subtotal.ToString() + ",");
                    cmdText.Append(fields.Total + " = " + MaestraInfo.Total.ToString() + ",");
                    cmdText.Append(fields.TipoComprobante + " = '" + Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "',");
                    cmdText.Append(fields.AgrupacionId + " = " + MaestraInfo.AgrupacionId.ToString() + ",");
                    cmdText.Append(fields.Año + " = " + MaestraInfo.Año.ToString() + ",");
                    cmdText.Append(fields.Mes + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.Mes)) + "',");
                    cmdText.Append(fields.Cancelado + " = " + ((MaestraInfo.Cancelado) ? "1" : "0") + ",");
                    cmdText.Append(fields.Moneda + " = '" + Funciones.sqlEscape(MaestraInfo.Moneda) + "',");
                    cmdText.Append(fields.TipoDeCambio + " = " + MaestraInfo.TipoDeCambio.ToString() + ",");
                    cmdText.Append(fields.Informacion + " = '" + Funciones.sqlEscape(MaestraInfo.Informacion) + "',");
                    cmdText.Append(fields.IsValid + " = " + ((MaestraInfo.IsValid) ? "1" : "0") + ",");
                    cmdText.Append(fields.ClaveNomina + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "',");
                    cmdText.Append(fields.TipoNomina + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "',");
                    cmdText.Append(fields.PeriodicidadPago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
                    cmdText.Append(fields.FechaPago + " = " + FechaPago + ",");
                    cmdText.Append(fields.FechaFacturacion + " = '" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "',");
                    cmdText.Append(fields.CanceladoContabilizado + " = " + ((MaestraInfo.CanceladoContabilizado) ? "1" : "0") + ",");
                    cmdText.Append(fields.AcuseCancelado + " = '" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "',");
                    cmdText.Append(fields.Iva + " = " + MaestraInfo.Iva.ToString() + ",");
                    cmdText.Append(fields.uuid + " = '" + Funciones.sqlEscape(MaestraInfo.uuid) + "',");
                    cmdText.Append(fields.Descuento + " = " + MaestraInfo.Descuento.ToString() + ",");
                    cmdText.Append(fields.ISHPorcentaje + " = " + MaestraInfo.ISHPorcentaje.ToString() + ",");
                    cmdText.Append(fields.ISHImporte + " = " + MaestraInfo.ISHImporte.ToString() + ",");
                    cmdText.Append(fields.VersionCFDI + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.VersionCFDI)) + "',");
                    cmdText.Append(fields.FormaDePago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.FormaDePago)) + "',");
                    cmdText.Append(fields.MetodoDePago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.MetodoDePago)) + "',");
                    cmdText.Append(fields.LugarExpedicion + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.LugarExpedicion)) + "',");
                    cmdText.Append(fields.XML + " = '" + Funciones.sqlEscape(MaestraInfo.XML) + "',");
                    // Audit columns record the local time and the initials of GLOBAL.gUsuario,
                    // which must be set before this method runs.
                    cmdText.Append("FHA_CAMBIO='" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "', ULTIMOUSR='" + GLOBAL.gUsuario.Iniciales + "'");
                    cmdText.AppendLine("WHERE " + fields.uuid + "='" + Funciones.sqlEscape(MaestraInfo.uuid) + "'");
                    cmdText.AppendLine("end");
                    cmdText.AppendLine("else");
                    cmdText.AppendLine("begin");
                    cmdText.AppendLine($"select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{this.BookName}' and estatus = 'A'");
                    cmdText.AppendLine("INSERT INTO gMaestraSat ( ");
                    cmdText.Append(fields.FechaTimbrado + "," + fields.Folio + "," + fields.Origen + "," + fields.IdPDF + "," + fields.RazonSocialEmisor + ",");
                    cmdText.Append(fields.RazonSocialReceptor + "," + fields.RFCEmisor + "," + fields.RFCReceptor + "," + fields.Serie + "," + fields.Subtotal + ",");
                    cmdText.Append(fields.Total + "," + fields.uuid + "," + fields.XML + "," + fields.TipoComprobante + "," + fields.AgrupacionId + ",");
                    cmdText.Append(fields.Año + "," + fields.Mes + "," + fields.Cancelado + "," + fields.Moneda + "," + fields.TipoDeCambio + ",");
                    cmdText.Append(fields.Informacion + "," + fields.IsValid + "," + fields.ClaveNomina + "," + fields.TipoNomina + "," + fields.PeriodicidadPago + ",");
                    cmdText.Append(fields.FechaPago + "," + fields.FechaFacturacion + "," + fields.CanceladoContabilizado + "," + fields.AcuseCancelado + "," + fields.Descuento + "," + fields.ISHPorcentaje + "," + fields.ISHImporte + "," + fields.Iva + "," + fields.VersionCFDI + "," + fields.FormaDePago + "," + fields.MetodoDePago + "," + fields.LugarExpedicion + ",");
                    cmdText.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");
                    cmdText.AppendLine(")VALUES(");
                    cmdText.Append("'" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "','" + Funciones.sqlEscape(MaestraInfo.Folio) + "','" + Funciones.sqlEscape(MaestraInfo.Origen) + "'," + MaestraInfo.IdPDF.ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
                    cmdText.Append("'" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "','" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "','" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "','" + Funciones.sqlEscape(MaestraInfo.Serie) + "'," + MaestraInfo.Subtotal.ToString() + ",");
                    cmdText.Append(MaestraInfo.Total.ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.uuid) + "','" + Funciones.sqlEscape(MaestraInfo.XML) + "','" + Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "'," + MaestraInfo.AgrupacionId.ToString() + ",");
                    cmdText.Append(MaestraInfo.Año.ToString() + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.Mes)) + "'," + ((MaestraInfo.Cancelado) ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.Moneda) + "'," + MaestraInfo.TipoDeCambio.ToString() + ",");
                    cmdText.Append("'" + Funciones.sqlEscape(MaestraInfo.Informacion) + "'," + ((MaestraInfo.IsValid) ? "1" : "0") + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
                    cmdText.Append(FechaPago + ",'" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "'," + ((MaestraInfo.CanceladoContabilizado) ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "'," + MaestraInfo.Descuento.ToString() + "," + MaestraInfo.ISHPorcentaje.ToString() + "," + MaestraInfo.ISHImporte.ToString() + "," + MaestraInfo.Iva.ToString() + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.VersionCFDI)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.FormaDePago)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.MetodoDePago)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.LugarExpedicion)) + "',");
                    // The new row takes the counter value as NUM_DOC and zero for NUMDOCPADRE and
                    // BLQPADRE.
                    cmdText.Append("@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + GLOBAL.gUsuario.Iniciales + "',0,0,@IdMaestra");
                    cmdText.AppendLine(")");
                    // Advances the counter only after the insert, so the next insert reads the
                    // following number.
                    cmdText.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                    cmdText.AppendLine("end");

                    // Looks up the header by UUID in the caller-named table. When found, @BookId
                    // and @cve_enc come from the existing row and are reused for the detail rows.
                    cmdText.AppendLine($"select @IdComprobante = num_doc, @cve_enc = cve_enc, @BookId = cve_bloq from {ComprobanteHeaderTableName} where uuidSAT = '{Funciones.sqlEscape(ComprobanteInfo.UUID)}' and num_doc > 0");
                    cmdText.AppendLine("if (@IdComprobante > 0)");
                    cmdText.AppendLine("begin");
                    cmdText.AppendLine($"update {ComprobanteHeaderTableName} set fha_cambio = getdate(), ultimousr = '{GLOBAL.gUsuario.Iniciales}',");
                    cmdText.Append($"CantidadConLetraSAT = '{Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra)}', ");
                    cmdText.Append($"CondicionesDePagoSAT = '{Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago)}', ");
                    cmdText.Append($"DescuentoSAT = '{ComprobanteInfo.Descuento}', ");
                    cmdText.Append($"EmisorCalleSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorCalle)}', ");
                    cmdText.Append($"EmisorCodigoPostalSAT = '{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.EmisorCodigoPostal))}', ");
                    cmdText.Append($"EmisorColoniaSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)}', ");
                    cmdText.Append($"EmisorEstadoSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorEstado)}', ");
                    cmdText.Append($"EmisorMunicipioSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio)}', ");
                    cmdText.Append($"EmisorNoExteriorSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)}', ");
                    cmdText.Append($"EmisorPaisSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorPais)}', ");
                    cmdText.Append($"EmisorRazonSocialSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial)}', ");
                    cmdText.Append($"EmisorRFCSAT = '{Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)}', ");
                    // The header table gets a month-first date with a 24-hour clock, unlike the
                    // year-first text used for gMaestraSat.
                    cmdText.Append($"FechaTimbradoSAT = '{ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss")}', ");
                    cmdText.Append($"FolioSAT = '{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Folio))}', ");
                    cmdText.Append($"FormaDePagoSAT = '{Funciones.sqlEscape(ComprobanteInfo.FormaDePago)}', ");
                    cmdText.Append($"IdgMaestraSAT = @IdMaestra, ");
                    cmdText.Append($"IvaSAT = {ComprobanteInfo.Iva}, ");
                    cmdText.Append($"SATNoCertificadoSAT = '{Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)}', ");
                    cmdText.Append($"ReceptorCalleSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle)}', ");
                    cmdText.Append($"ReceptorCodigoPostalSAT = '{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.ReceptorCodigoPostal))}', ");
                    cmdText.Append($"ReceptorColoniaSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)}', ");
                    cmdText.Append($"ReceptorEstadoSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado)}', ");
                    cmdText.Append($"ReceptorMunicipioSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio)}', ");
                    cmdText.Append($"ReceptorNoExteriorSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)}', ");
                    cmdText.Append($"ReceptorPaisSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorPais)}', ");
                    cmdText.Append($"ReceptorRazonSocialSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial)}', ");
                    cmdText.Append($"ReceptorRFCSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)}', ");
                    cmdText.Append($"SelloCFDSAT = '{Funciones.sqlEscape(ComprobanteInfo.SelloCFD)}', ");
                    cmdText.Append($"SATSelloSAT = '{Funciones.sqlEscape(ComprobanteInfo.SelloSAT)}', ");
                    cmdText.Append($"SerieSAT = '{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Serie))}', ");
                    cmdText.Append($"SubtotalSAT = {ComprobanteInfo.Subtotal}, ");
                    cmdText.Append($"TotalSAT = {ComprobanteInfo.Total}, ");
                    cmdText.Append($"ConfirmacionSAT = '{Funciones.sqlEscape(ComprobanteInfo.Confirmacion)}', ");
                    cmdText.Append($"TipoRelacionSAT = '{Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion)}', ");
                    cmdText.Append($"CfdiRelacionadoUUIDSAT = '{Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID)}', ");
                    cmdText.Append($"ReceptorResidenciafiscalSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal)}', ");
                    cmdText.Append($"ReceptorNumRegIdTribSAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib)}', ");
                    cmdText.Append($"ReceptorUsoCFDISAT = '{Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI)}' ");
                    cmdText.AppendLine($"where Num_Doc = @IdComprobante; ");
                    cmdText.AppendLine("end");
                    cmdText.AppendLine("else");
                    cmdText.AppendLine("begin");
                    // A new header takes its number and block from the counter row registered for
                    // the header table. That number becomes @IdComprobante for the detail rows.
                    cmdText.AppendLine($"select @BookId = cve_bloq, @IdComprobante = FOL_ACT from dbconf_bloq where des_bloq = 'gComprobanteSATENC' and estatus = 'A'");
                    cmdText.AppendLine($"insert into {ComprobanteHeaderTableName} (CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,");
                    cmdText.Append($"CantidadConLetraSAT,CondicionesDePagoSAT,DescuentoSAT,");
                    cmdText.Append($"EmisorCalleSAT,EmisorCodigoPostalSAT,EmisorColoniaSAT,");
                    cmdText.Append($"EmisorEstadoSAT,EmisorMunicipioSAT,EmisorNoExteriorSAT,");
                    cmdText.Append($"EmisorPaisSAT,EmisorRazonSocialSAT,EmisorRFCSAT,");
                    cmdText.Append($"FechaTimbradoSAT,FolioSAT,FormaDePagoSAT,");
                    cmdText.Append($"IdgMaestraSAT,IvaSAT,SATNoCertificadoSAT,");
                    cmdText.Append($"ReceptorCalleSAT,ReceptorCodigoPostalSAT,ReceptorColoniaSAT,");
                    cmdText.Append($"ReceptorEstadoSAT,ReceptorMunicipioSAT,ReceptorNoExteriorSAT,");
                    cmdText.Append($"ReceptorPaisSAT,ReceptorRazonSocialSAT,ReceptorRFCSAT,");
                    cmdText.Append($"SelloCFDSAT,SATSelloSAT,SerieSAT,");
                    cmdText.Append($"SubtotalSAT,TotalSAT,UUIDSAT,");
                    cmdText.Append($"ConfirmacionSAT,TipoRelacionSAT,CfdiRelacionadoUUIDSAT,");
                    cmdText.Append($"ReceptorResidenciafiscalSAT,ReceptorNumRegIdTribSAT,ReceptorUsoCFDISAT)");
                    // CONT_ENC is always 1 for a new header; block, number and creation time come
                    // from the batch variables and getdate().
                    cmdText.AppendLine($"values(@BookId,@IdComprobante,getdate(),'{GLOBAL.gUsuario.Iniciales}',1,");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra)}','{Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago)}',{ComprobanteInfo.Descuento},");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.EmisorCalle)}','{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.EmisorCodigoPostal))}','{Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.EmisorEstado)}','{Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio)}','{Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.EmisorPais)}','{Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial)}','{Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)}',");
                    cmdText.Append($"'{ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss")}','{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Folio))}','{Funciones.sqlEscape(ComprobanteInfo.FormaDePago)}',");
                    cmdText.Append($"@IdMaestra,{ComprobanteInfo.Iva},'{Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle)}','{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.ReceptorCodigoPostal))}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.ReceptorPais)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.SelloCFD)}','{Funciones.sqlEscape(ComprobanteInfo.SelloSAT)}','{Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Serie))}',");
                    cmdText.Append($"{ComprobanteInfo.Subtotal},{ComprobanteInfo.Total},'{Funciones.sqlEscape(ComprobanteInfo.UUID)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.Confirmacion)}','{Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion)}','{Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID)}',");
                    cmdText.Append($"'{Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib)}','{Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI)}');");
                    // scope_identity() returns the identity created by the header insert above,
                    // and detail rows store it as CVE_ENC.
                    cmdText.AppendLine("select @cve_enc = scope_identity();");
                    cmdText.AppendLine($"update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                    cmdText.AppendLine("end");

                    // Detail rows are replaced rather than merged: all rows for the header are
                    // removed, then rewritten from ComprobanteInfo.Detalle. An empty or null
                    // Detalle leaves the header with no details.
                    cmdText.AppendLine($"delete {ComprobanteDetailTableName} where Num_Doc = @IdComprobante");

                    if (ComprobanteInfo.Detalle != null && ComprobanteInfo.Detalle.Count > 0)
                        foreach (CLS_gComprobanteDetalleInfo comprobanteDetalleInfo in ComprobanteInfo.Detalle)
                        {
                            // One insert per detail line; each row carries the header's block,
                            // identity and number, and CONT_DET is always 1.
                            cmdText.AppendLine($"insert into {ComprobanteDetailTableName}(CVE_BLOQ,CVE_ENC,NUM_DOC,FHA_ALTA,USUARIO,CONT_DET,");
                            cmdText.Append($"Cantidad,Descripcion,");
                            cmdText.Append($"Importe,noIdentificacion,unidad,");
                            cmdText.Append($"valorUnitario,");
                            cmdText.Append($"ClaveProducto,ClaveProdServ,ClaveUnidad,");
                            cmdText.Append($"DescuentoConcepto,TrasladoBase,TrasladoImpuesto,");
                            cmdText.Append($"TrasladoTipoFactor,TrasladoTasaoCuota,TrasladoImporte,");
                            cmdText.Append($"RetencionBase,RetencionImpuesto,RetencionTipoFactor,");
                            cmdText.Append($"RetencionTasaoCuota,RetencionImporte)");
                            cmdText.AppendLine($"values(@BookId,@cve_enc,@IdComprobante,getdate(),'{GLOBAL.gUsuario.Iniciales}',1,");
                            cmdText.Append($"{comprobanteDetalleInfo.Cantidad},'{Funciones.sqlEscape(comprobanteDetalleInfo.Descripcion)}',");
                            // An empty or missing identification number is stored as the fixed
                            // placeholder text instead of an empty string.
                            cmdText.Append($"{comprobanteDetalleInfo.Importe},'{(!String.IsNullOrEmpty(comprobanteDetalleInfo.NoIdentificacion) ? Funciones.sqlEscape(comprobanteDetalleInfo.NoIdentificacion) : "Sin clasificar")}','{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Unidad))}',");
                            cmdText.Append($"{comprobanteDetalleInfo.valorUnitario},");
                            cmdText.Append($"'{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Clave))}','{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.ClaveProdServ))}','{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.ClaveUnidad))}',");
                            cmdText.Append($"{comprobanteDetalleInfo.DescuentoC},{comprobanteDetalleInfo.Tras_Base},'{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Tras_Impuesto))}',");
                            cmdText.Append($"'{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Tras_TipoFactor))}',{comprobanteDetalleInfo.Tras_TasaoCuota},{comprobanteDetalleInfo.Tras_Importe},");
                            cmdText.Append($"{comprobanteDetalleInfo.Ret_Base},'{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Ret_Impuesto))}','{Funciones.sqlEscape(Convert.ToString(comprobanteDetalleInfo.Ret_TipoFactor))}',");
                            cmdText.Append($"{comprobanteDetalleInfo.Ret_TasaoCuota},{comprobanteDetalleInfo.Ret_Importe});");
                        }

                    // Both tax tables are keyed by the gMaestraSat id and rebuilt from the lists
                    // on each save, so saving again replaces earlier tax rows rather than adding
                    // to them.
                    cmdText.AppendLine("DELETE FROM " + ImpuestosTrasladadosTableName + " WHERE IDCOMPROBANTE=@IdMaestra");
                    cmdText.AppendLine("DELETE FROM " + ImpuestosRetenidosTableName + " WHERE IDCOMPROBANTE=@IdMaestra");

                    foreach (CLS_ImpuestosTrasladosInfo info in ImpuestosTrasladados)
                    {
                        // Each tax row reads its own number from its counter row and raises that
                        // counter after the insert. Two rows in one batch therefore get
                        // consecutive numbers, e.g. 7 then 8.
                        cmdText.AppendLine($"select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = 'Aud_ImpuestosTraslados' and estatus = 'A'");
                        cmdText.AppendLine($"INSERT INTO " + ImpuestosTrasladadosTableName + "(");
                        cmdText.Append($"IdComprobante,");
                        cmdText.Append($"impuesto,");
                        cmdText.Append($"tasa,");
                        cmdText.Append($"importe,");
                        cmdText.Append($"NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                        cmdText.AppendLine($") VALUES (");
                        cmdText.Append($"@IdMaestra,'{Funciones.sqlEscape(Convert.ToString(info.impuesto))}',{info.tasa.ToString()},{info.importe.ToString()},");
                        cmdText.Append($"@Id,@BookId,'{DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")}','{GLOBAL.gUsuario.Iniciales}',0,0,1");
                        cmdText.Append($")");
                        cmdText.AppendLine($"update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                    }
                    // Withheld taxes use the same numbering pattern, with their own counter row
                    // and no rate column. Both lists are read for every entity, so neither may be
                    // null.
                    foreach (CLS_ImpuestosRetencionesInfo info2 in ImpuestosRetenidos)
                    {
                        cmdText.AppendLine($"select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = 'Aud_ImpuestosRetenciones' and estatus = 'A'");
                        cmdText.AppendLine($"INSERT INTO " + ImpuestosRetenidosTableName + "(");
                        cmdText.AppendLine($"IdComprobante,");
                        cmdText.AppendLine($"impuesto,");
                        cmdText.AppendLine($"importe,");
                        cmdText.AppendLine($"NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                        cmdText.AppendLine($") VALUES (");
                        cmdText.AppendLine($"@IdMaestra,'{Funciones.sqlEscape(Convert.ToString(info2.impuesto))}',{info2.importe.ToString()},");
                        cmdText.AppendLine($"@Id,@BookId,'{DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")}','{GLOBAL.gUsuario.Iniciales}',0,0,1");
                        cmdText.AppendLine($")");
                        cmdText.AppendLine($"update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                    }

                    try
                    {
                        if (Nomina12Entity.Receptor != null && Nomina12Entity.Version == "1.2")
                        {
                            // Writes this entity's totals into the shared ComprobanteNomina before
                            // it is passed on, so BuildNomina12String sees 850 and 1050 in the
                            // example above.
                            ComprobanteNomina.total = (Nomina12Entity.TotalPercepciones + Nomina12Entity.TotalOtrosPagos) - Nomina12Entity.TotalDeducciones;
                            ComprobanteNomina.subTotal = Nomina12Entity.TotalPercepciones + Nomina12Entity.TotalOtrosPagos;

                            String txt = BuildNomina12String(MaestraInfo, ComprobanteHeaderTableName, Nomina12Entity, gReciboSATTablename, ComprobanteNomina);

                            cmdText.AppendLine(txt);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors while building the payroll text are thrown with a "Nómina:"
                        // prefix instead of being returned. Nothing from this entity has run yet,
                        // but earlier entities are already committed.
                        throw new Exception("Nómina:" + e.Message);
                    }

                    // Outside a catch block ERROR_MESSAGE() is NULL, so on success the batch
                    // returns one row holding an empty string.
                    cmdText.AppendLine("SELECT ISNULL(ERROR_MESSAGE(),'') AS ErrorMessage");
                    cmdText.AppendLine("commit tran");
                    cmdText.AppendLine("end try");
                    cmdText.AppendLine("begin catch");
                    // On any error inside the try block the batch returns the message and rolls
                    // back everything this entity wrote.
                    cmdText.AppendLine("SELECT ERROR_MESSAGE() AS ErrorMessage");
                    cmdText.AppendLine("rollback tran");
                    cmdText.AppendLine("end catch ");

                    // The whole entity batch is sent in a single call.
                    DataTable dt = SqlHelper.ExecuteDatatable(cmdText.ToString(), this.ConnectionString, 999);
                    // The result's first row must hold ErrorMessage. A non-empty value stops the
                    // loop at once, so later entities are never attempted.
                    if (dt.Rows[0]["ErrorMessage"].ToString() != "") return dt.Rows[0]["ErrorMessage"].ToString();
                    // Incremented only after a successful batch, so the counter always equals the
                    // index of the next entity.
                    i++;
                }
            }
            // Reached when every entity succeeded or when no entity was processed.
            return string.Empty;
        }
    }
}
