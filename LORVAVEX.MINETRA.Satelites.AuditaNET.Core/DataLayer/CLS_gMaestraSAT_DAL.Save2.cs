#region Using

using System;
using VeldeTix.EntityObjects;
using System.Text;
using System.Data;
using System.Collections.Generic;

using LORVAVEX.PROCNASA.DataAccess;

using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_2;

using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior;
using System.Linq;
using LORVAVEX.PROCNASA;
using CFDLib.Entities.Complementos.Nomina12;

#endregion // Using

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{

    /// <summary>
    /// Capa de datos que modela a MINETRA.AUDITANET.CORE.DataLayer.CLS_gMaestraSAT_DAL.<br/> 
    /// </summary>
    public partial class CLS_gMaestraSAT_DAL : CLS_gMaestraDAL
    {
        /// <summary>
        /// Returns an empty string when the batch commits and the SQL Server error text when it
        /// rolls back. IdMaestra is only written, never read, and receives the gMaestraSat number
        /// of the existing or newly inserted row. ComprobanteInfo, ImpuestosTrasladados and
        /// ImpuestosRetenidos are dereferenced or enumerated without null checks, so they must be
        /// supplied. The later optional arguments only add their sections when they are present. An
        /// exception thrown while composing one of the guarded sections is rethrown with a section
        /// prefix, and in that case nothing is executed.
        /// </summary>
        public String Save2(CLS_gMaestraInfo MaestraInfo, CLS_gComprobanteInfo ComprobanteInfo, List<CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados, List<CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos, String ImpuestosTrasladadosTableName, String ImpuestosRetenidosTableName, String ComprobanteHeaderTableName, String ComprobanteDetailTableName, string ImpuestosProductoTableName, String PagosHeaderTableName, String DoctosPagosHeaderTableName, String ImpuestosPagosHeaderTableName, String RetencionesPagosHeaderTableName, String TrasladosPagosHeaderTableName, ref Int32 IdMaestra, List<CLS_PagoSATInfo> Pagos = null, List<NominaEntity> Nomina12 = null, String gReciboSATTablename = "", Comprobante ComprobanteNomina = null, CFDLib.Entities.NominaEntity Nomina11 = null, List<CLS_ComercioExteriorSATInfo> ComplementoComercioExteriorList = null, String htnComercioExt = "", String htnComercioExtMercancia = "", String htnMercanciaDescEspecificas = "", CLS_AddendaNumOrden_Info AddendanumOrden = null, String TablaNameAddendanumOrden = "", CLS_ValesDeDespensa_Info ValesDeDespensa = null, String htnValesDeDespensa = "", String dtnValesDeDespensa = "", CLS_EstadoDeCuentaCombustibleInfo EstadoDeCuentaCombustible = null, String htnEstadoDeCuentaCombustible = "")
        {
            // Receives the whole batch, from the variable declarations through COMMIT/ROLLBACK,
            // and is executed once at the end.
            System.Text.StringBuilder QueryB = new StringBuilder();
            System.Text.StringBuilder FieldsB = new StringBuilder();

            // Nulls become empty strings before any text is built. Later lines call Replace on
            // RazonSocialEmisor, RazonSocialReceptor and AcuseCancelado, which would throw
            // NullReferenceException on null, and the other fields here are written between
            // quotes.
            MaestraInfo.RazonSocialEmisor = (MaestraInfo.RazonSocialEmisor != null) ? MaestraInfo.RazonSocialEmisor : "";
            MaestraInfo.RazonSocialReceptor = (MaestraInfo.RazonSocialReceptor != null) ? MaestraInfo.RazonSocialReceptor : "";
            MaestraInfo.Serie = (MaestraInfo.Serie != null) ? MaestraInfo.Serie : "";
            MaestraInfo.Folio = (MaestraInfo.Folio != null) ? MaestraInfo.Folio : "";
            MaestraInfo.Informacion = (MaestraInfo.Informacion != null) ? MaestraInfo.Informacion : "";
            // IsNullOrEmpty gives the same outcome as the null checks around it: null becomes
            // empty and an empty value stays empty.
            MaestraInfo.AcuseCancelado = !String.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : "";
            MaestraInfo.ClaveNomina = (MaestraInfo.ClaveNomina != null) ? MaestraInfo.ClaveNomina : "";
            MaestraInfo.TipoNomina = (MaestraInfo.TipoNomina != null) ? MaestraInfo.TipoNomina : "";
            MaestraInfo.PeriodicidadPago = (MaestraInfo.PeriodicidadPago != null) ? MaestraInfo.PeriodicidadPago : "";
            
            // These payroll figures stay zero unless Nomina12 has entries. Wherever they are
            // written, a value of zero means that MaestraInfo's own Subtotal, Total or Descuento
            // is used instead.
            Double DescuentoComprobante= 0;
            Double SumaPercepciones = 0;
            Double SumaOtrosPagos = 0;
            Double TotalComprobanteNomina = 0;
            Double SubtotalComprobanteNomina = 0;
            // Totals come from the first receipt only, whatever its Version. Example:
            // TotalPercepciones 10000, TotalOtrosPagos 500 and TotalDeducciones 1500 give
            // SubtotalComprobanteNomina 10500, TotalComprobanteNomina 9000 and
            // DescuentoComprobante 1500. A net of exactly zero, such as deductions equal to
            // income, falls back to MaestraInfo.Total, because zero also serves as the marker for
            // not set.
            if (Nomina12 != null && Nomina12.Count >= 1)
            {
                DescuentoComprobante = Convert.ToDouble(Nomina12[0].TotalDeducciones);
                SumaPercepciones = Convert.ToDouble(Nomina12[0].TotalPercepciones);
                SumaOtrosPagos = Convert.ToDouble(Nomina12[0].TotalOtrosPagos);
                TotalComprobanteNomina = ((SumaPercepciones + SumaOtrosPagos) - DescuentoComprobante);
                SubtotalComprobanteNomina = (SumaPercepciones + SumaOtrosPagos);
            }

            // Version 1.2 takes priority over 1.1, so when both are passed only Nomina12 feeds the
            // MaestraInfo payroll fields. Both branches read ComprobanteInfo.Detalle[0], so a
            // payroll save needs at least one concept, or indexing throws.
            if (Nomina12 != null && Nomina12.Count >= 1 && Nomina12[0].Version == "1.2")
            {
                MaestraInfo.FechaPago = Nomina12[0].FechaPago;
                MaestraInfo.PeriodicidadPago = Nomina12[0].Receptor.PeriodicidadPago;
                MaestraInfo.TipoNomina = ComprobanteInfo.Detalle[0].Descripcion;
                // ClaveNomina concatenates, without separators: RFCReceptor, the employee number,
                // the start and end dates as eight-digit yyyyMMdd, the uuid without hyphens, and
                // TipoNomina without spaces. For example, employee 12 with a 36-character uuid
                // adds "12", then 16 date digits, then 32 characters of uuid after the RFC.
                MaestraInfo.ClaveNomina = string.Format("{0}{1}{2}{3}{4}{5}",
                    MaestraInfo.RFCReceptor,
                    Nomina12[0].Receptor.NumEmpleado,
                    Nomina12[0].FechaInicialPago.ToString("yyyyMMdd"),
                    Nomina12[0].FechaFinalPago.ToString("yyyyMMdd"),
                    MaestraInfo.uuid.Replace("-", ""),
                    MaestraInfo.TipoNomina.Replace(" ", ""));
            }
            else if (Nomina11 != null && Nomina11.Version == "1.1")
            {
                MaestraInfo.FechaPago = Nomina11.FechaPago;
                MaestraInfo.PeriodicidadPago = Nomina11.PeriodicidadPago;
                MaestraInfo.TipoNomina = ComprobanteInfo.Detalle[0].Descripcion;
                MaestraInfo.ClaveNomina = string.Format("{0}{1}{2}{3}{4}{5}",
                    MaestraInfo.RFCReceptor, Nomina11.NumEmpleado, Nomina11.FechaInicialPago.ToString("yyyyMMdd"), Nomina11.FechaFinalPago.ToString("yyyyMMdd"), MaestraInfo.uuid.Replace("-", ""), MaestraInfo.TipoNomina.Replace(" ", ""));
            }

            // Runs after the payroll branches, so a payment complement overrides any FechaPago
            // taken from nómina. FechaPago and Monto are strings here. Convert.ToDateTime and
            // Convert.ToDecimal throw FormatException on text they cannot parse, and this happens
            // before any SQL is built. An empty Monto gives MontoPago 0.
            if (Pagos != null && Pagos.Count > 0)
            {
                MaestraInfo.FechaPago = Convert.ToDateTime(Pagos[0].FechaPago);
                MaestraInfo.MontoPago = !string.IsNullOrEmpty(Pagos[0].Monto) ? Convert.ToDecimal(Pagos[0].Monto) : 0;
            }


            // A FechaPago still at DateTime's default (year 1) becomes the unquoted literal NULL,
            // so the column is stored empty. Any other value is quoted in the pattern yyyy-MM-dd
            // H:mm:ss, which writes a single-digit hour such as 9:05:00.
            String fechapago = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");
            fechapago = ((MaestraInfo.FechaPago.Year == 1) ? "NULL" : string.Format("'{0}'", fechapago));

            // Supplies the gMaestraSat column names for both the UPDATE and the INSERT below, so
            // both statements refer to the same columns.
            CLS_gMaestraSATFieldNames gMaestraSATFieldNames = new CLS_gMaestraSATFieldNames();

            // T-SQL variables live for the whole batch, so any later statement appended to QueryB,
            // including helper fragments, can read or assign them. A second DECLARE of the same
            // name anywhere in the batch would fail when the batch is compiled.
            QueryB.AppendLine("declare @BookId_gRecibo numeric(9,0)");
            QueryB.AppendLine("declare @IdgRecibo numeric(9,0)");

            // @IdMaestra, @IdComprobante, @cve_enc and @IdDetalle hold parent keys that later
            // inserts store in their link columns. @BookId and @Id are reused by every counter
            // lookup and overwritten each time.
            QueryB.AppendLine("declare @IdMaestra numeric(9,0); declare @Id numeric(9,0); declare @BookId numeric(9,0); declare @IdComprobante numeric(9,0); declare @cve_enc numeric(9,0); declare @IdDetalle numeric(9,0); declare @IdImpuestoDetalle numeric(9,0); ");

            // The transaction and TRY open before the first read or write. The matching COMMIT,
            // CATCH and ROLLBACK are appended at the very end, so every statement in between,
            // including helper fragments, succeeds or is undone as one unit.
            QueryB.AppendLine("begin tran");
            QueryB.AppendLine("begin try");

            // Finds an existing master row by uuidSAT. When none matches, @IdMaestra stays NULL;
            // in T-SQL, NULL > 0 is not true, so control falls to the INSERT branch.
            QueryB.AppendLine(String.Format("select @IdMaestra = isnull(num_doc, 0) from gmaestraSAT where uuidSAT = '{0}' and num_doc > 0", Funciones.sqlEscape(MaestraInfo.uuid)));

            QueryB.AppendLine("if (@IdMaestra > 0)");
            QueryB.AppendLine("begin");
            // Existing record: every data column is rewritten from MaestraInfo, so the stored row
            // ends up matching the latest input. NUM_DOC and CVE_BLOQ are not touched, which keeps
            // @IdMaestra valid as the link for the child rows below.
            QueryB.AppendLine(" UPDATE gMaestraSat SET ");
            // Dates for gMaestraSat use yyyy-MM-dd H:mm:ss. Text values pass through
            // Funciones.sqlEscape and are wrapped in single quotes, while numbers and the 1/0
            // flags are appended without quotes.
            QueryB.Append(gMaestraSATFieldNames.FechaTimbrado + " = '" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "',");
            QueryB.Append(gMaestraSATFieldNames.Folio + " = '" + Funciones.sqlEscape(MaestraInfo.Folio) + "',");
            QueryB.Append(gMaestraSATFieldNames.Origen + " = '" + Funciones.sqlEscape(MaestraInfo.Origen) + "',");
            QueryB.Append(gMaestraSATFieldNames.IdPDF + " = " + MaestraInfo.IdPDF.ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.RazonSocialEmisor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
            QueryB.Append(gMaestraSATFieldNames.RazonSocialReceptor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "',");
            QueryB.Append(gMaestraSATFieldNames.RFCEmisor + " = '" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "',");
            QueryB.Append(gMaestraSATFieldNames.RFCReceptor + " = '" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "',");
            QueryB.Append(gMaestraSATFieldNames.Serie + " = '" + Funciones.sqlEscape(MaestraInfo.Serie) + "',");
            // The payroll figures replace MaestraInfo.Subtotal and Total when they are nonzero.
            // The same choice is repeated in the INSERT and in both comprobante header branches,
            // so all of these places store equal amounts.
            QueryB.Append(gMaestraSATFieldNames.Subtotal + " = " + (SubtotalComprobanteNomina != 0 ? SubtotalComprobanteNomina : MaestraInfo.Subtotal).ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.Total + " = " + ((TotalComprobanteNomina != 0) ? TotalComprobanteNomina : MaestraInfo.Total).ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.TipoComprobante + " = '" + Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "',");
            QueryB.Append(gMaestraSATFieldNames.AgrupacionId + " = " + MaestraInfo.AgrupacionId.ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.Año + " = " + MaestraInfo.Año.ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.Mes + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.Mes)) + "',");
            // Boolean properties are written as the literals 1 or 0.
            QueryB.Append(String.Format("{0} = {1},", gMaestraSATFieldNames.Cancelado, MaestraInfo.Cancelado ? "1" : "0"));
            QueryB.Append(gMaestraSATFieldNames.Moneda + " = '" + Funciones.sqlEscape(MaestraInfo.Moneda) + "',");
            QueryB.Append(gMaestraSATFieldNames.TipoDeCambio + " = " + MaestraInfo.TipoDeCambio.ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.Informacion + " = '" + Funciones.sqlEscape(MaestraInfo.Informacion) + "',");
            QueryB.Append(String.Format("{0} = {1},", gMaestraSATFieldNames.IsValid, MaestraInfo.IsValid ? "1" : "0"));
            QueryB.Append(gMaestraSATFieldNames.ClaveNomina + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "',");
            QueryB.Append(gMaestraSATFieldNames.TipoNomina + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "',");
            QueryB.Append(gMaestraSATFieldNames.PeriodicidadPago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
            QueryB.Append(gMaestraSATFieldNames.FechaPago + " = " + fechapago + ",");
            QueryB.Append(gMaestraSATFieldNames.FechaFacturacion + " = '" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "',");
            QueryB.Append(String.Format("{0} = {1},", gMaestraSATFieldNames.CanceladoContabilizado, MaestraInfo.CanceladoContabilizado ? "1" : "0"));
            QueryB.Append(gMaestraSATFieldNames.AcuseCancelado + " = '" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "',");
            QueryB.Append(gMaestraSATFieldNames.Iva + " = " + MaestraInfo.Iva.ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.uuid + " = '" + Funciones.sqlEscape(MaestraInfo.uuid) + "',");
            QueryB.Append(gMaestraSATFieldNames.Descuento + " = " + (DescuentoComprobante != 0 ? DescuentoComprobante : MaestraInfo.Descuento).ToString() + ",");
            QueryB.Append(gMaestraSATFieldNames.ISHPorcentaje + " = " + MaestraInfo.ISHPorcentaje + ",");
            QueryB.Append(gMaestraSATFieldNames.ISHImporte + " = " + MaestraInfo.ISHImporte + ",");
            QueryB.Append(gMaestraSATFieldNames.VersionCFDI + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.VersionCFDI)) + "',");
            QueryB.Append(gMaestraSATFieldNames.FormaDePago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.FormaDePago)) + "',");
            QueryB.Append(gMaestraSATFieldNames.MetodoDePago + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.MetodoDePago)) + "',");
            QueryB.Append(gMaestraSATFieldNames.MontoPago + " = " + MaestraInfo.MontoPago + ",");
            QueryB.Append(gMaestraSATFieldNames.LugarExpedicion + " = '" + Funciones.sqlEscape(MaestraInfo.LugarExpedicion) + "',");

            // The XML column is written only when uuid is exactly 36 characters long, the length
            // of a hyphenated GUID. Otherwise, the stored XML is left unchanged on update and
            // omitted on insert.
            if (MaestraInfo.uuid.Length == 36)
            {
                QueryB.Append(gMaestraSATFieldNames.XML + " = '" + Funciones.sqlEscape(MaestraInfo.XML) + "',");
            }

            // This final assignment has no trailing comma, because every column before it ends
            // with one. The audit columns record the current local time and the initials of
            // GLOBAL.gUsuario.
            QueryB.Append("FHA_CAMBIO='" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "', ULTIMOUSR='" + LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales + "'");
            QueryB.AppendLine("WHERE " + gMaestraSATFieldNames.uuid + "='" + Funciones.sqlEscape(MaestraInfo.uuid) + "'");

            QueryB.AppendLine("end");
            QueryB.AppendLine("else");
            QueryB.AppendLine("begin");
            // New record: the counter row for this.BookName is read WITH (UPDLOCK, HOLDLOCK).
            // These hints keep the lock until the transaction ends, so a concurrent save waits
            // instead of reading the same FOL_ACT. The value read becomes NUM_DOC, and the counter
            // is incremented afterwards. For example, FOL_ACT 57 gives the new row NUM_DOC 57 and
            // leaves FOL_ACT at 58.
            QueryB.AppendLine(String.Format("select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{0}' and estatus = 'A'", this.BookName));
            QueryB.AppendLine("INSERT INTO gMaestraSat ( ");
            // The column list and the VALUES list are matched by position. Any column added,
            // removed or reordered here must be mirrored in the values built below, including the
            // XML slot guarded by the same uuid length check.
            QueryB.Append(gMaestraSATFieldNames.FechaTimbrado + "," + gMaestraSATFieldNames.Folio + "," + gMaestraSATFieldNames.Origen + "," + gMaestraSATFieldNames.IdPDF + "," + gMaestraSATFieldNames.RazonSocialEmisor + ",");
            QueryB.Append(gMaestraSATFieldNames.RazonSocialReceptor + "," + gMaestraSATFieldNames.RFCEmisor + "," + gMaestraSATFieldNames.RFCReceptor + "," + gMaestraSATFieldNames.Serie + "," + gMaestraSATFieldNames.Subtotal + ",");
            QueryB.Append(gMaestraSATFieldNames.Total + "," + gMaestraSATFieldNames.uuid + ",");
            if (MaestraInfo.uuid.Length == 36)
            {
                QueryB.Append(gMaestraSATFieldNames.XML + ",");
            }
            QueryB.Append(gMaestraSATFieldNames.TipoComprobante + "," + gMaestraSATFieldNames.AgrupacionId + ",");
            QueryB.Append(gMaestraSATFieldNames.Año + "," + gMaestraSATFieldNames.Mes + "," + gMaestraSATFieldNames.Cancelado + "," + gMaestraSATFieldNames.Moneda + "," + gMaestraSATFieldNames.TipoDeCambio + ",");
            QueryB.Append(gMaestraSATFieldNames.Informacion + "," + gMaestraSATFieldNames.IsValid + "," + gMaestraSATFieldNames.ClaveNomina + "," + gMaestraSATFieldNames.TipoNomina + "," + gMaestraSATFieldNames.PeriodicidadPago + ",");
            QueryB.Append(gMaestraSATFieldNames.FechaPago + "," + gMaestraSATFieldNames.FechaFacturacion + "," + gMaestraSATFieldNames.CanceladoContabilizado + "," + gMaestraSATFieldNames.AcuseCancelado + "," + gMaestraSATFieldNames.Descuento + "," + gMaestraSATFieldNames.ISHPorcentaje + "," + gMaestraSATFieldNames.ISHImporte + "," + gMaestraSATFieldNames.Iva + "," + gMaestraSATFieldNames.VersionCFDI + "," + gMaestraSATFieldNames.FormaDePago + "," + gMaestraSATFieldNames.MetodoDePago + "," + gMaestraSATFieldNames.MontoPago + "," + gMaestraSATFieldNames.LugarExpedicion + ",");
            QueryB.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");
            QueryB.AppendLine(")VALUES(");
            QueryB.Append("'" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "','" + Funciones.sqlEscape(MaestraInfo.Folio) + "','" + Funciones.sqlEscape(MaestraInfo.Origen) + "'," + MaestraInfo.IdPDF.ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
            QueryB.Append("'" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "','" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "','" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "','" + Funciones.sqlEscape(MaestraInfo.Serie) + "'," + ((SubtotalComprobanteNomina != 0) ? SubtotalComprobanteNomina : MaestraInfo.Subtotal).ToString() + ",");
            // This append ends with an opening quote. The next append either supplies the XML text
            // followed by a new opening quote, or supplies TipoComprobante directly, so the
            // quoting balances in both cases.
            QueryB.Append((TotalComprobanteNomina != 0 ? TotalComprobanteNomina : MaestraInfo.Total).ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.uuid) + "','");
            if (MaestraInfo.uuid.Length == 36)
            {
                QueryB.Append(Funciones.sqlEscape(MaestraInfo.XML) + "','");
            }
            QueryB.Append(Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "'," + MaestraInfo.AgrupacionId.ToString() + ",");
            QueryB.Append(MaestraInfo.Año.ToString() + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.Mes)) + "'," + (MaestraInfo.Cancelado ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.Moneda) + "'," + MaestraInfo.TipoDeCambio.ToString() + ",");
            QueryB.Append("'" + Funciones.sqlEscape(MaestraInfo.Informacion) + "'," + (MaestraInfo.IsValid ? "1" : "0") + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
            QueryB.Append(fechapago + ",'" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "'," + (MaestraInfo.CanceladoContabilizado ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "'," + (DescuentoComprobante != 0 ? DescuentoComprobante : MaestraInfo.Descuento).ToString() + "," + MaestraInfo.ISHPorcentaje.ToString() + "," + MaestraInfo.ISHImporte.ToString() + "," + MaestraInfo.Iva.ToString() + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.VersionCFDI)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.FormaDePago)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.MetodoDePago)) + "'," + MaestraInfo.MontoPago + ",'" + Funciones.sqlEscape(MaestraInfo.LugarExpedicion) + "',");

            // NUM_DOC takes the folio held in @IdMaestra and CVE_BLOQ takes the counter row's key.
            // NUMDOCPADRE and BLQPADRE are written as 0.
            QueryB.Append("@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales + "',0,0,@IdMaestra");
            QueryB.AppendLine(")");
            // Advances the counter inside the same transaction, so a rollback also restores it.
            QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            QueryB.AppendLine("end");

            // Finds the comprobante header by the same uuid. Besides @IdComprobante, this select
            // sets @cve_enc from the existing row, and the detail inserts below store that value
            // when no new header is inserted.
            QueryB.AppendLine(String.Format("select @IdComprobante = num_doc, @cve_enc = cve_enc, @BookId = cve_bloq from {0} where uuidSAT = '{1}' and num_doc > 0", ComprobanteHeaderTableName, Funciones.sqlEscape(MaestraInfo.uuid)));
            QueryB.AppendLine("if (@IdComprobante > 0)");
            QueryB.AppendLine("begin");
            // Update branch: rewrites every SAT column and relinks the header to the master row
            // through IdgMaestraSAT = @IdMaestra. Num_Doc and cve_enc keep their values.
            QueryB.AppendLine(String.Format("update {0} set fha_cambio = getdate(), ultimousr = '{1}',", ComprobanteHeaderTableName, LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
            QueryB.Append(String.Format("{0} = '{1}', ", "CantidadConLetraSAT", Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra)));
            QueryB.Append(String.Format("{0} = '{1}', ", "CondicionesDePagoSAT", Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago)));
            QueryB.Append(String.Format("{0} = '{1}', ", "DescuentoSAT", ComprobanteInfo.Descuento));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorCalleSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorCalle)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorCodigoPostalSAT", Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.EmisorCodigoPostal))));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorColoniaSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorEstadoSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorEstado)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorMunicipioSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorNoExteriorSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorPaisSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorPais)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorRazonSocialSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial)));
            QueryB.Append(String.Format("{0} = '{1}', ", "EmisorRFCSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)));
            // FechaTimbradoSAT is written month-first as MM/dd/yyyy with a 24-hour HH. This
            // differs from the gMaestraSat pattern, and both header branches use the same pattern
            // for it.
            QueryB.Append(String.Format("{0} = '{1}', ", "FechaTimbradoSAT", ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss")));
            QueryB.Append(String.Format("{0} = '{1}', ", "FolioSAT", Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Folio))));
            QueryB.Append(String.Format("{0} = '{1}', ", "FormaDePagoSAT", Funciones.sqlEscape(ComprobanteInfo.FormaDePago)));
            QueryB.Append(String.Format("{0} = @IdMaestra, ", "IdgMaestraSAT"));
            QueryB.Append(String.Format("{0} = {1}, ", "IvaSAT", ComprobanteInfo.Iva));
            QueryB.Append(String.Format("{0} = '{1}', ", "SATNoCertificadoSAT", Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorCalleSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorCodigoPostalSAT", Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.ReceptorCodigoPostal))));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorColoniaSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorEstadoSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorMunicipioSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorNoExteriorSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorPaisSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorPais)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorRazonSocialSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorRFCSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)));
            QueryB.Append(String.Format("{0} = '{1}', ", "SelloCFDSAT", Funciones.sqlEscape(ComprobanteInfo.SelloCFD)));
            QueryB.Append(String.Format("{0} = '{1}', ", "SATSelloSAT", Funciones.sqlEscape(ComprobanteInfo.SelloSAT)));
            QueryB.Append(String.Format("{0} = '{1}', ", "SerieSAT", Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Serie))));
            QueryB.Append(String.Format("{0} = {1}, ", "SubtotalSAT", (SubtotalComprobanteNomina != 0 ? SubtotalComprobanteNomina : MaestraInfo.Subtotal)));
            QueryB.Append(String.Format("{0} = {1}, ", "TotalSAT", ((TotalComprobanteNomina != 0) ? TotalComprobanteNomina : MaestraInfo.Total)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ConfirmacionSAT", Funciones.sqlEscape(ComprobanteInfo.Confirmacion)));
            QueryB.Append(String.Format("{0} = '{1}', ", "TipoRelacionSAT", Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion)));
            QueryB.Append(String.Format("{0} = '{1}', ", "CfdiRelacionadoUUIDSAT", Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorResidenciafiscalSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal)));
            QueryB.Append(String.Format("{0} = '{1}', ", "ReceptorNumRegIdTribSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib)));
            // This is the last assignment, so it has no trailing comma before the WHERE that
            // follows.
            QueryB.Append(String.Format("{0} = '{1}' ", "ReceptorUsoCFDISAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI)));
            QueryB.AppendLine(String.Format("where {0} = @IdComprobante; ", "Num_Doc"));
            QueryB.AppendLine("end");

            QueryB.AppendLine("else");
            QueryB.AppendLine("begin");
            // Insert branch: the header number comes from the gComprobanteSATENC counter, and this
            // lookup does not carry the UPDLOCK/HOLDLOCK hints used for gMaestraSat.
            QueryB.AppendLine(String.Format("select @BookId = cve_bloq, @IdComprobante = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "gComprobanteSATENC"));
            // As with gMaestraSat, columns and values are paired by position across the appends
            // that follow. CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO and CONT_ENC come first, with
            // CONT_ENC fixed at 1.
            QueryB.AppendLine(String.Format("insert into {0} (CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", ComprobanteHeaderTableName));
            QueryB.Append(String.Format("{0},{1},{2},", "CantidadConLetraSAT", "CondicionesDePagoSAT", "DescuentoSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "EmisorCalleSAT", "EmisorCodigoPostalSAT", "EmisorColoniaSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "EmisorEstadoSAT", "EmisorMunicipioSAT", "EmisorNoExteriorSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "EmisorPaisSAT", "EmisorRazonSocialSAT", "EmisorRFCSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "FechaTimbradoSAT", "FolioSAT", "FormaDePagoSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "IdgMaestraSAT", "IvaSAT", "SATNoCertificadoSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "ReceptorCalleSAT", "ReceptorCodigoPostalSAT", "ReceptorColoniaSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "ReceptorEstadoSAT", "ReceptorMunicipioSAT", "ReceptorNoExteriorSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "ReceptorPaisSAT", "ReceptorRazonSocialSAT", "ReceptorRFCSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "SelloCFDSAT", "SATSelloSAT", "SerieSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "SubtotalSAT", "TotalSAT", "UUIDSAT"));
            QueryB.Append(String.Format("{0},{1},{2},", "ConfirmacionSAT", "TipoRelacionSAT", "CfdiRelacionadoUUIDSAT"));
            QueryB.Append(String.Format("{0},{1},{2})", "ReceptorResidenciafiscalSAT", "ReceptorNumRegIdTribSAT", "ReceptorUsoCFDISAT"));
            QueryB.AppendLine(String.Format("values(@BookId,@IdComprobante,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
            QueryB.Append(String.Format("'{0}','{1}',{2},", Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra), Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago), ComprobanteInfo.Descuento));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorCalle), Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.EmisorCodigoPostal)), Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorEstado), Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio), Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorPais), Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial), Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss"), Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Folio)), Funciones.sqlEscape(ComprobanteInfo.FormaDePago)));
            QueryB.Append(String.Format("@IdMaestra,{0},'{1}',", ComprobanteInfo.Iva, Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle), Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.ReceptorCodigoPostal)), Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado), Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio), Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorPais), Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial), Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.SelloCFD), Funciones.sqlEscape(ComprobanteInfo.SelloSAT), Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.Serie))));
            // UUIDSAT is stored from ComprobanteInfo.UUID, while the lookup above matches on
            // MaestraInfo.uuid. The two must hold the same value for a later save to find this
            // header and take the update branch.
            QueryB.Append(String.Format("{0},{1},'{2}',", (SubtotalComprobanteNomina != 0 ? SubtotalComprobanteNomina : MaestraInfo.Subtotal), ((TotalComprobanteNomina != 0) ? TotalComprobanteNomina : MaestraInfo.Total), Funciones.sqlEscape(Convert.ToString(ComprobanteInfo.UUID))));
            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.Confirmacion), Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion), Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID)));
            QueryB.Append(String.Format("'{0}','{1}','{2}');", Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal), Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib), Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI)));
            // @cve_enc takes the identity generated by the header insert. SCOPE_IDENTITY returns
            // the last identity inserted in the scope, so this read must stay directly after the
            // header insert.
            QueryB.AppendLine("select @cve_enc = scope_identity();");
            // The header counter is incremented only in this branch; an updated header keeps its
            // number.
            QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            QueryB.AppendLine("end");

            // Details are replaced wholesale: all rows for the header number are deleted, then the
            // current concept list is inserted again. A null or empty Detalle therefore leaves the
            // comprobante with no detail rows.
            QueryB.AppendLine(String.Format("delete {0} where {1} = @IdComprobante", ComprobanteDetailTableName, "Num_Doc"));
            if (ComprobanteInfo.Detalle != null && ComprobanteInfo.Detalle.Count > 0)
            {
                foreach (CLS_gComprobanteDetalleInfo conceptoInfo in ComprobanteInfo.Detalle)
                {
                    // Each detail row stores the gComprobanteSATENC block in CVE_BLOQ but takes no
                    // folio of its own. NUM_DOC is the header's @IdComprobante, CVE_ENC is
                    // @cve_enc, and no counter is incremented here.
                    QueryB.AppendLine(String.Format("select @BookId = cve_bloq from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "gComprobanteSATENC"));
                    QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ,CVE_ENC,NUM_DOC,FHA_ALTA,USUARIO,CONT_DET,", ComprobanteDetailTableName));
                    QueryB.Append(String.Format("{0},{1},", "Cantidad", "Descripcion"));
                    QueryB.Append(String.Format("{0},{1},{2},", "Importe", "noIdentificacion", "unidad"));
                    QueryB.Append(String.Format("{0},", "valorUnitario"));
                    QueryB.Append(String.Format("{0},{1},{2},", "ClaveProducto", "ClaveProdServ", "ClaveUnidad"));
                    QueryB.Append(String.Format("{0},{1},{2},", "DescuentoConcepto", "TrasladoBase", "TrasladoImpuesto"));
                    QueryB.Append(String.Format("{0},{1},{2},", "TrasladoTipoFactor", "TrasladoTasaoCuota", "TrasladoImporte"));
                    QueryB.Append(String.Format("{0},{1},", "IvaTraslado", "IEPSTraslado"));
                    QueryB.Append(String.Format("{0},{1},{2},", "RetencionBase", "RetencionImpuesto", "RetencionTipoFactor"));
                    QueryB.Append(String.Format("{0},{1})", "RetencionTasaoCuota", "RetencionImporte"));
                    QueryB.AppendLine(String.Format("values(@BookId,@cve_enc,@IdComprobante,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                    QueryB.Append(String.Format("{0},'{1}',", conceptoInfo.Cantidad, Funciones.sqlEscape(conceptoInfo.Descripcion)));
                    // An empty NoIdentificacion is stored as the text Sin clasificar instead of an
                    // empty string.
                    QueryB.Append(String.Format("{0},'{1}','{2}',", conceptoInfo.Importe, (!String.IsNullOrEmpty(conceptoInfo.NoIdentificacion) ? Funciones.sqlEscape(conceptoInfo.NoIdentificacion) : "Sin clasificar"), Funciones.sqlEscape(Convert.ToString(conceptoInfo.Unidad))));
                    QueryB.Append(String.Format("{0},", conceptoInfo.valorUnitario));
                    QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(Convert.ToString(conceptoInfo.Clave)), Funciones.sqlEscape(Convert.ToString(conceptoInfo.ClaveProdServ)), Funciones.sqlEscape(Convert.ToString(conceptoInfo.ClaveUnidad))));
                    QueryB.Append(String.Format("{0},{1},'{2}',", conceptoInfo.DescuentoC, conceptoInfo.Tras_Base, Funciones.sqlEscape(Convert.ToString(conceptoInfo.Tras_Impuesto))));
                    QueryB.Append(String.Format("'{0}',{1},{2},", Funciones.sqlEscape(Convert.ToString(conceptoInfo.Tras_TipoFactor)), conceptoInfo.Tras_TasaoCuota, conceptoInfo.Tras_Importe));
                    QueryB.Append(String.Format("{0},{1},", conceptoInfo.Tras_Iva, conceptoInfo.Tras_IEPS));
                    QueryB.Append(String.Format("{0},'{1}','{2}',", conceptoInfo.Ret_Base, Funciones.sqlEscape(Convert.ToString(conceptoInfo.Ret_Impuesto)), Funciones.sqlEscape(Convert.ToString(conceptoInfo.Ret_TipoFactor))));
                    QueryB.Append(String.Format("{0},{1});", conceptoInfo.Ret_TasaoCuota, conceptoInfo.Ret_Importe));

                    // @IdDetalle is the identity of the detail row just inserted. The product tax
                    // rows that follow store it as their IdDetalle.
                    QueryB.AppendLine("select @IdDetalle = scope_identity();");
                    // Removes any product tax rows tied to this detail id before the current ones
                    // are added.
                    QueryB.AppendLine(string.Format(@"DELETE FROM {1} WHERE {0} = @IdDetalle", "IdDetalle", ImpuestosProductoTableName));
                    if (conceptoInfo.Impuesto != null && conceptoInfo.Impuesto.Count > 0)
                    {
                        foreach (CLS_ImpuestoProducto_Info item in conceptoInfo.Impuesto)
                        {
                            // Only taxes whose in-memory IdDetalle equals this concept's Id are
                            // written; other entries in the list are skipped. The stored IdDetalle
                            // is @IdDetalle, the new detail identity, not the in-memory value.
                            if (item.IdDetalle == conceptoInfo.Id)
                            {
                                // Each product tax row draws its NUM_DOC from the
                                // Aud_ImpuestoProducto counter and advances it afterwards.
                                QueryB.AppendLine(String.Format("select @BookId = cve_bloq, @IdImpuestoDetalle = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "Aud_ImpuestoProducto"));
                                QueryB.Append(String.Format("insert into {0} (CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", ImpuestosProductoTableName));
                                QueryB.Append(String.Format("{0}, {1}, {2}, {3},", "Base", "Importe", "Impuesto", "TasaOCuota"));
                                QueryB.Append(String.Format("{0}, {1}, {2})", "Tipo", "TipoFactor", "IdDetalle"));
                                QueryB.Append(String.Format("values(@BookId,@IdImpuestoDetalle,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                                QueryB.Append(String.Format("{0}, {1}, '{2}', {3}, '{4}','{5}', @IdDetalle)", item.Base, item.Importe, Funciones.sqlEscape(Convert.ToString(item.Impuesto)), item.TasaOCuota, Funciones.sqlEscape(Convert.ToString(item.Tipo)), Funciones.sqlEscape(Convert.ToString(item.TipoFactor))));
                                QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                            }
                        }
                    }
                }
            }

            // Document-level taxes are keyed by IDCOMPROBANTE = @IdMaestra, the gMaestraSat
            // number, not the header number. They are deleted and rebuilt from the lists, so an
            // empty list clears them.
            QueryB.AppendLine("DELETE FROM " + ImpuestosTrasladadosTableName + " WHERE IDCOMPROBANTE=@IdMaestra");
            QueryB.AppendLine("DELETE FROM " + ImpuestosRetenidosTableName + " WHERE IDCOMPROBANTE=@IdMaestra");

            // A foreach over a null list throws NullReferenceException before anything runs, and
            // this section has no wrapping try, so the exception reaches the caller unprefixed.
            foreach (CLS_ImpuestosTrasladosInfo impuesto in ImpuestosTrasladados)
            {
                // Each transferred tax row draws one Aud_ImpuestosTraslados folio into @Id and
                // then bumps the counter.
                QueryB.AppendLine(String.Format("select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "Aud_ImpuestosTraslados"));
                QueryB.AppendLine("INSERT INTO " + ImpuestosTrasladadosTableName + "(");
                QueryB.Append("IdComprobante,");
                QueryB.Append("impuesto,");
                QueryB.Append("tasa,");
                QueryB.Append("importe,");
                QueryB.Append("NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                QueryB.AppendLine(") VALUES (");
                QueryB.Append("@IdMaestra,'" + Funciones.sqlEscape(Convert.ToString(impuesto.impuesto)) + "'," + impuesto.tasa.ToString() + "," + impuesto.importe.ToString() + ",");
                QueryB.Append("@Id,@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales + "',0,0,1");
                QueryB.Append(")");
                QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            }

            // Withheld taxes follow the same pattern with the Aud_ImpuestosRetenciones counter,
            // but with no tasa column. AppendLine here only adds line breaks; the resulting SQL is
            // the same.
            foreach (CLS_ImpuestosRetencionesInfo impuesto in ImpuestosRetenidos)
            {
                QueryB.AppendLine(String.Format("select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "Aud_ImpuestosRetenciones"));
                QueryB.AppendLine("INSERT INTO " + ImpuestosRetenidosTableName + "(");
                QueryB.AppendLine("IdComprobante,");
                QueryB.AppendLine("impuesto,");
                QueryB.AppendLine("importe,");
                QueryB.AppendLine("NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                QueryB.AppendLine(") VALUES (");
                QueryB.AppendLine("@IdMaestra,'" + Funciones.sqlEscape(Convert.ToString(impuesto.impuesto)) + "'," + impuesto.importe.ToString() + ",");
                QueryB.AppendLine("@Id,@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales + "',0,0,1");
                QueryB.AppendLine(")");
                QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            }

            #region Insert Pagos
            // This C# try only catches errors raised while composing text, such as a null
            // Documentos, Impuestos, Retenciones or Traslados list. SQL errors come back later
            // through the returned message. The new exception carries the original message after
            // the prefix Pago:.
            try
            {
                if (Pagos != null && Pagos.Count > 0)
                {
                    // These variables are declared only when payments exist and, like the others,
                    // hold for the rest of the batch.
                    QueryB.AppendLine("declare @IdPago numeric(9,0)");
                    QueryB.AppendLine("declare @BookId_pago numeric(9,0)");
                    QueryB.AppendLine("declare @IdDocto numeric(9,0)");
                    QueryB.AppendLine("declare @BookId_docto numeric(9,0)");
                    QueryB.AppendLine("declare @IdImpuestoPago numeric(9,0)");
                    QueryB.AppendLine("declare @BookId_impuesto numeric(9,0)");
                    QueryB.AppendLine("declare @BookId_retencion numeric(9,0)");
                    QueryB.AppendLine("declare @IdRetencionPago numeric(9,0)");
                    QueryB.AppendLine("declare @BookId_traslado numeric(9,0)");
                    QueryB.AppendLine("declare @IdTrasladoPago numeric(9,0)");

                    // The existing payment tree is removed bottom-up before reinserting. For each
                    // payment of this master row, the retention and transfer rows under each of
                    // its tax rows are deleted, then its related documents and tax rows, and
                    // finally the payment rows themselves. Children are removed before their
                    // parents, so no row is left pointing to a deleted parent.
                    QueryB.AppendLine("DECLARE #CURSOR_PAGOS CURSOR LOCAL FOR ");
                    QueryB.AppendLine(String.Format("select num_doc from {0} where OperacionIdSAT= @IdMaestra and num_doc > 0", @PagosHeaderTableName));
                    QueryB.AppendLine("OPEN #CURSOR_PAGOS ");
                    // Standard fetch loop: @@FETCH_STATUS stays 0 while rows remain, and the last
                    // FETCH inside the loop ends it.
                    QueryB.AppendLine("FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                    QueryB.AppendLine("WHILE @@FETCH_STATUS = 0 BEGIN");
                    // The inner cursor is declared LOCAL inside the outer loop and deallocated at
                    // the end of each pass, which allows it to be declared again for the next
                    // payment.
                    QueryB.AppendLine("     DECLARE #CURSOR_IMPUESTOS CURSOR LOCAL FOR ");
                    QueryB.AppendLine(String.Format("select num_doc from {0} where OperacionIdSAT= @IdPago and num_doc > 0", @ImpuestosPagosHeaderTableName));
                    QueryB.AppendLine("     OPEN #CURSOR_IMPUESTOS ");
                    QueryB.AppendLine("     FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                    QueryB.AppendLine("     WHILE @@FETCH_STATUS = 0 BEGIN  ");
                    QueryB.AppendLine(string.Format(@"delete from {0} where OperacionIdSAT=@IdImpuestoPago", @RetencionesPagosHeaderTableName));
                    QueryB.AppendLine(string.Format(@"delete from {0} where OperacionIdSAT=@IdImpuestoPago", @TrasladosPagosHeaderTableName));
                    QueryB.AppendLine("         FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                    QueryB.AppendLine("     END");
                    QueryB.AppendLine("     CLOSE #CURSOR_IMPUESTOS ");
                    QueryB.AppendLine("     DEALLOCATE #CURSOR_IMPUESTOS ");
                    QueryB.AppendLine(string.Format(@"delete from {0} where OperacionIdSAT=@IdPago", @DoctosPagosHeaderTableName));
                    QueryB.AppendLine(string.Format(@"delete from {0} where OperacionIdSAT=@IdPago", @ImpuestosPagosHeaderTableName));
                    QueryB.AppendLine("     FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                    QueryB.AppendLine("END");
                    QueryB.AppendLine("CLOSE #CURSOR_PAGOS ");
                    QueryB.AppendLine("DEALLOCATE #CURSOR_PAGOS ");
                    // The payment rows are deleted only after the cursor has cleared everything
                    // beneath them.
                    QueryB.AppendLine(@"DELETE FROM " + @PagosHeaderTableName + @" WHERE OperacionIdSAT=@IdMaestra");


                    // Each level reuses one variable for its parent key. @IdPago is reassigned for
                    // every payment, and that payment's documents and tax rows are appended right
                    // after it, so they link to it. @IdImpuestoPago works the same way for
                    // retentions and transfers. Moving a child loop outside its parent loop would
                    // link children to whichever parent was assigned last.
                    foreach (CLS_PagoSATInfo pagoInfo in Pagos)
                    {
                        // The payment number comes from the ComplementosPagosPagoSAT counter,
                        // which is advanced after the insert.
                        QueryB.AppendLine(String.Format("select @BookId_pago = cve_bloq, @IdPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosPagoSAT"));
                        QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", PagosHeaderTableName));
                        QueryB.Append(String.Format("{0},{1},{2},", "CadPagoSAT", "CertPagoSAT", "CtaBeneficiarioSAT"));
                        QueryB.Append(String.Format("{0},{1},{2},", "CtaOrdenanteSAT", "FechaPagoSAT", "FormaDePagoPSAT"));
                        QueryB.Append(String.Format("{0},{1},{2},", "MonedaPSAT", "MontoSAT", "NomBancoOrdExtSAT"));
                        QueryB.Append(String.Format("{0},{1},{2},", "NumOperacionSAT", "OperacionIdSAT", "RFCSAT"));
                        QueryB.Append(String.Format("{0},{1},{2},", "RfcEmisorCtaBenSAT", "RfcEmisorCtaOrdSAT", "SelloPagoSAT"));
                        QueryB.Append(String.Format("{0},{1})", "TipoCadPagoSAT", "TipoCambioPSAT"));
                        QueryB.AppendLine(String.Format("values(@BookId_pago,@IdPago,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                        // Null or empty text fields are written as empty strings, except Monto,
                        // which defaults to 0, and TipoCambioP, which defaults to 1. All of these
                        // values are placed inside quotes.
                        QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.CadPago) ? pagoInfo.CadPago : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.CertPago) ? pagoInfo.CertPago : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.CtaBeneficiario) ? pagoInfo.CtaBeneficiario : "")));
                        QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.CtaOrdenante) ? pagoInfo.CtaOrdenante : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.FechaPago) ? pagoInfo.FechaPago : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.FormaDePagoP) ? pagoInfo.FormaDePagoP : "")));
                        QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.MonedaP) ? pagoInfo.MonedaP : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.Monto) ? pagoInfo.Monto : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.NomBancoOrdExt) ? pagoInfo.NomBancoOrdExt : "")));
                        // OperacionIdSAT receives the unquoted variable @IdMaestra, which links
                        // the payment to the master row.
                        QueryB.Append(String.Format("'{0}', {1} ,'{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.NumOperacion) ? pagoInfo.NumOperacion : ""), "@IdMaestra", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.RFC) ? pagoInfo.RFC : "")));
                        QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.RfcEmisorCtaBen) ? pagoInfo.RfcEmisorCtaBen : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.RfcEmisorCtaOrd) ? pagoInfo.RfcEmisorCtaOrd : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.SelloPago) ? pagoInfo.SelloPago : "")));
                        QueryB.Append(String.Format("'{0}','{1}');", Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.TipoCadPago) ? pagoInfo.TipoCadPago : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(pagoInfo.TipoCambioP) ? pagoInfo.TipoCambioP : "1")));
                        QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_pago");

                        // Related documents link to the current payment through @IdPago.
                        // ImpPagado, ImpSaldoAnt and ImpSaldoInsoluto default to 0, and
                        // TipoCambioDR defaults to 1.
                        foreach (CLS_DoctoRelacionadoSATInfo item in pagoInfo.Documentos)
                        {
                            QueryB.AppendLine(String.Format("select @BookId_docto = cve_bloq, @IdDocto = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosDoctoRelacionadoSAT"));
                            QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", DoctosPagosHeaderTableName));
                            QueryB.Append(String.Format("{0},{1},{2},", "FolioSAT", "IdDocumentoSAT", "ImpPagadoSAT"));
                            QueryB.Append(String.Format("{0},{1},{2},", "ImpSaldoAntSAT", "ImpSaldoInsolutoSAT", "MetodoDePagoDRSAT"));
                            QueryB.Append(String.Format("{0},{1},{2},", "MonedaDRSAT", "NumParcialidadSAT", "OperacionIdSAT"));
                            QueryB.Append(String.Format("{0},{1})", "SerieSAT", "TipoCambioDRSAT"));
                            QueryB.AppendLine(String.Format("values(@BookId_docto, @IdDocto,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(item.Folio) ? item.Folio : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(item.IdDocumento) ? item.IdDocumento : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(item.ImpPagado) ? item.ImpPagado : "0")));
                            QueryB.Append(String.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(!String.IsNullOrEmpty(item.ImpSaldoAnt) ? item.ImpSaldoAnt : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(item.ImpSaldoInsoluto) ? item.ImpSaldoInsoluto : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(item.MetodoDePagoDR) ? item.MetodoDePagoDR : "")));
                            QueryB.Append(String.Format("'{0}','{1}', {2} ,", Funciones.sqlEscape(!String.IsNullOrEmpty(item.MonedaDR) ? item.MonedaDR : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(item.NumParcialidad) ? item.NumParcialidad : ""), "@IdPago"));
                            QueryB.Append(String.Format("'{0}','{1}');", Funciones.sqlEscape(!String.IsNullOrEmpty(item.Serie) ? item.Serie : ""), Funciones.sqlEscape(!String.IsNullOrEmpty(item.TipoCambioDR) ? item.TipoCambioDR : "1")));
                            QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_docto");
                        }

                        // Each tax block of the payment gets its own row, and its number is left
                        // in @IdImpuestoPago for the retentions and transfers written under it.
                        foreach (CLS_ImpuestosSATInfo item in pagoInfo.Impuestos)
                        {
                            QueryB.AppendLine(String.Format("select @BookId_impuesto = cve_bloq, @IdImpuestoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosImpuestosSAT"));
                            QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", ImpuestosPagosHeaderTableName));
                            QueryB.Append(String.Format("{0},{1},{2})", "OperacionIdSAT", "TotalImpuestosRetenidosSAT", "TotalImpuestosTrasladadosSAT"));
                            QueryB.AppendLine(String.Format("values(@BookId_impuesto, @IdImpuestoPago,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                            QueryB.Append(String.Format("{0},'{1}','{2}');", "@IdPago", Funciones.sqlEscape(!String.IsNullOrEmpty(item.TotalImpuestosRetenidos) ? item.TotalImpuestosRetenidos : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(item.TotalImpuestosTrasladados) ? item.TotalImpuestosTrasladados : "0")));
                            QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_impuesto");

                            // Retentions link to the current tax block through @IdImpuestoPago. An
                            // empty Importe is written as 0.
                            foreach (CLS_RetencionSATInfo itemR in item.Retenciones)
                            {
                                QueryB.AppendLine(String.Format("select @BookId_retencion = cve_bloq, @IdRetencionPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosRetencionSAT"));
                                QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", RetencionesPagosHeaderTableName));
                                QueryB.Append(String.Format("{0},{1},{2})", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                                QueryB.AppendLine(String.Format("values(@BookId_retencion, @IdRetencionPago,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                                QueryB.Append(String.Format("{0},'{1}','{2}');", "@IdImpuestoPago", Funciones.sqlEscape(!String.IsNullOrEmpty(itemR.Importe) ? itemR.Importe : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(itemR.Impuesto) ? itemR.Impuesto : "")));
                                QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_retencion");
                            }

                            // Transfers also link through @IdImpuestoPago. An empty Importe,
                            // TasaOCuota or TipoFactor is written as 0, and an empty Impuesto as
                            // an empty string.
                            foreach (CLS_TrasladoSATInfo itemT in item.Traslados)
                            {
                                QueryB.AppendLine(String.Format("select @BookId_traslado = cve_bloq, @IdTrasladoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosTrasladoSAT"));
                                QueryB.AppendLine(String.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TrasladosPagosHeaderTableName));
                                QueryB.Append(String.Format("{0},{1},{2},", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                                QueryB.Append(String.Format("{0},{1})", "TasaOCuotaSAT", "TipoFactorSAT"));
                                QueryB.AppendLine(String.Format("values(@BookId_traslado, @IdTrasladoPago,getdate(),'{0}',1,", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                                QueryB.Append(String.Format(" {0} ,'{1}','{2}',", "@IdImpuestoPago", Funciones.sqlEscape(!String.IsNullOrEmpty(itemT.Importe) ? itemT.Importe : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(itemT.Impuesto) ? itemT.Impuesto : "")));
                                QueryB.Append(String.Format("'{0}','{1}');", Funciones.sqlEscape(!String.IsNullOrEmpty(itemT.TasaOCuota) ? itemT.TasaOCuota : "0"), Funciones.sqlEscape(!String.IsNullOrEmpty(itemT.TipoFactor) ? itemT.TipoFactor : "0")));
                                QueryB.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_traslado");
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Pago: " + Ex.Message);
            }
            #endregion // Insert Pagos

            #region Insert Nomina
            try
            {
                // Unlike the MaestraInfo fields above, where 1.2 takes priority, these two checks
                // are independent: when both Nomina11 and Nomina12 qualify, both fragments are
                // appended.
                if (Nomina11 != null && Nomina11.Version == "1.1")
                {
                    var queryBR = BuildNomina11String(MaestraInfo, ComprobanteHeaderTableName, Nomina11, gReciboSATTablename, ComprobanteNomina);
                    QueryB.AppendLine(string.Format("{0}", queryBR));
                }

                // One fragment is appended per receipt in the list, although only the first
                // receipt supplied the master totals.
                if (Nomina12 != null && Nomina12.Count >= 1 && Nomina12[0].Version == "1.2")
                {
                    foreach (var nomina in Nomina12)
                    {
                        // ComprobanteNomina is shared and changed on each pass, so each fragment
                        // is built with its own receipt's totals, and after the loop it holds the
                        // last receipt's values. It must not be null here; otherwise, the
                        // NullReferenceException is rethrown with the Nómina: prefix. Example:
                        // percepciones 8000, deducciones 1200 and otros pagos 300 give total 7100
                        // and subTotal 8300.
                        ComprobanteNomina.total = nomina.TotalPercepciones - nomina.TotalDeducciones + nomina.TotalOtrosPagos;
                        ComprobanteNomina.subTotal = nomina.TotalPercepciones + nomina.TotalOtrosPagos;

                        var queryBR = BuildNomina12String(MaestraInfo, ComprobanteHeaderTableName, nomina, gReciboSATTablename, ComprobanteNomina);
                        QueryB.AppendLine(queryBR);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Nómina:" + Ex.Message);
            }
            #endregion // Insert Nomina

            #region ComercioExterior
            try
            {
                // The comercio exterior fragment is added only for a non-empty list; its three
                // table names are passed through unchanged.
                if (ComplementoComercioExteriorList != null && ComplementoComercioExteriorList.Count > 0)
                {
                    var queryComercioExt = BuildComplementoComercioExterior(
                        ComplementoComercioExteriorList,
                        htnComercioExt,
                        htnComercioExtMercancia,
                        htnMercanciaDescEspecificas);
                    QueryB.AppendLine(string.Format("{0}", queryComercioExt));
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Comercio Exterior:" + Ex.Message);
            }
            #endregion

            #region AddendaMISATIX
            // The addenda fragment is added only when IsMISATIX is true, an addenda object is
            // given and its table name is not blank.
            if (IsMISATIX)
            {
                try
                {
                    if (AddendanumOrden != null && !String.IsNullOrWhiteSpace(TablaNameAddendanumOrden))
                    {
                        var queryAddendaNumOrden = BuildAddendanumOrden(AddendanumOrden, TablaNameAddendanumOrden);
                        QueryB.AppendLine(queryAddendaNumOrden);
                    }
                }
                catch (Exception Ex)
                {
                    throw new Exception("AddendanumOrdenSAT: " + Ex.Message);
                }
            }
            #endregion

            try
            {
                // The vales fragment needs the object and both table names to be non-blank;
                // otherwise, the section is silently skipped.
                if (ValesDeDespensa != null && !String.IsNullOrWhiteSpace(htnValesDeDespensa) && !String.IsNullOrWhiteSpace(dtnValesDeDespensa))
                {
                    var queryComplementoValesDeDespensa = BuildComplementoValesDeDespensa(
                        ValesDeDespensa,
                        htnValesDeDespensa,
                        dtnValesDeDespensa);
                    QueryB.AppendLine(string.Format("{0}", queryComplementoValesDeDespensa));
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("ValesDeDespensa: " + Ex.Message);
            }

            // The configuration is reloaded into the generalConfig member on every call, just
            // before its EstadoDeCuentaCombustible flag decides whether the fuel statement section
            // is added.
            generalConfig = generalConfigBAL.GetGeneralConfigInfo();

            if (generalConfig.EstadoDeCuentaCombustible)
            {
                try
                {
                    if (EstadoDeCuentaCombustible != null && !String.IsNullOrWhiteSpace(htnEstadoDeCuentaCombustible))
                    {
                        var queryEstadoDeCuentaCombustible = BuildEstadoDeCuentaCombustible(
                            EstadoDeCuentaCombustible,
                            htnEstadoDeCuentaCombustible);
                        QueryB.AppendLine(queryEstadoDeCuentaCombustible);  
                    }
                }
                catch (Exception Ex)
                {
                    throw new Exception("EstadoDeCuentaCombustible: " + Ex.Message);
                }
            }

            // Inside TRY, ERROR_MESSAGE() returns NULL, so ISNULL gives the success row an empty
            // message. This is the row the caller reads when the batch commits.
            QueryB.AppendLine(@"SELECT ISNULL(ERROR_MESSAGE(),'') AS ErrorMessage, ISNULL(@IdMaestra,0) AS IdMaestra");
            QueryB.AppendLine("commit tran");
            QueryB.AppendLine("end try");
            QueryB.AppendLine("begin catch");
            // On error, the same two columns are returned with the error text. @IdMaestra may
            // already hold a number assigned before the failure, even though the rollback discards
            // the rows; ISNULL turns a never-assigned variable into 0.
            QueryB.AppendLine(@"SELECT ERROR_MESSAGE() AS ErrorMessage, ISNULL(@IdMaestra,0) AS IdMaestra");
            QueryB.AppendLine("rollback tran");
            QueryB.AppendLine("end catch ");

            // The whole batch, with every section appended above, is sent to the server as a
            // single command.
            DataTable dt = SqlHelper.ExecuteDatatable(QueryB.ToString(), base.ConnectionString, 999);

            // Reads the first row of the returned table. IdMaestra arrives as a numeric(9,0)
            // rendered as text, which Convert.ToInt32 parses; for example, "57" becomes 57.
            IdMaestra = Convert.ToInt32(dt.Rows[0]["IdMaestra"].ToString());

            // An empty string means the transaction committed; any other text is the SQL Server
            // error captured in the CATCH block.
            return dt.Rows[0]["ErrorMessage"].ToString();
        }


    }

}
