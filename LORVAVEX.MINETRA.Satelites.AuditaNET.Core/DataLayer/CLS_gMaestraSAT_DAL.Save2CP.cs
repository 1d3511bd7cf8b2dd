/*
 * Builds one T-SQL batch as text and runs it in a single call, so that a SAT master record and its
 * payment complement hierarchy are saved together or not at all. The master row in gMaestraSat is
 * matched by uuid: an existing row is updated in place, and a missing one is inserted with a
 * number taken from a dbconf_bloq counter. When payments are given, every existing payment,
 * related document, tax, retention and transfer row under that master is deleted, and the rows are
 * inserted again from the supplied objects. The batch-level variables @IdMaestra, @IdPago and
 * @IdImpuestoPago carry each parent's number to the children inserted after it. The batch ends by
 * selecting an error message and the master number, which are handed back to the caller.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.PROCNASA;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Capa de datos para gMaestraSAT
    /// </summary>
    public partial class CLS_gMaestraSAT_DAL:CLS_gMaestraDAL
    {
        #region Properties


        #endregion Properties

        #region Methods

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' literal, as in O'Neil
        /// becoming O''Neil. Convert.ToString turns a null object into an empty string, so null
        /// values are written as ''.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Inserta/Actualiza en gMaestra
        /// </summary>
        public string Save2CP(CLS_gMaestraInfo MaestraInfo,CLS_gComprobanteInfo ComprobanteInfo,
            string PagosHeaderTableName, string DoctosPagosHeaderTableName, string ImpuestosPagosHeaderTableName, 
            string RetencionesPagosHeaderTableName,string TrasladosPagosHeaderTableName, ref int IdMaestra, List<CLS_PagoSATInfo> Pagos = null)
        {
            // The whole batch accumulates here, and no SQL runs until it is executed near the end
            // of the method.
            StringBuilder Query = new StringBuilder();
            // Replaces null text with "" on the caller's own object, because later lines call
            // Replace directly on some of these properties and would throw on null.
            MaestraInfo.RazonSocialEmisor = MaestraInfo.RazonSocialEmisor != null ? MaestraInfo.RazonSocialEmisor : "";
            MaestraInfo.RazonSocialReceptor = MaestraInfo.RazonSocialReceptor != null ? MaestraInfo.RazonSocialReceptor : "";
            MaestraInfo.Serie = MaestraInfo.Serie != null ? MaestraInfo.Serie : "";
            MaestraInfo.Folio = MaestraInfo.Folio != null ? MaestraInfo.Folio : "";
            MaestraInfo.Informacion = MaestraInfo.Informacion != null ? MaestraInfo.Informacion : "";
            MaestraInfo.AcuseCancelado = !string.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : "";
            MaestraInfo.ClaveNomina = MaestraInfo.ClaveNomina != null ? MaestraInfo.ClaveNomina : "";
            MaestraInfo.TipoNomina = MaestraInfo.TipoNomina != null ? MaestraInfo.TipoNomina : "";
            MaestraInfo.PeriodicidadPago = MaestraInfo.PeriodicidadPago != null ? MaestraInfo.PeriodicidadPago : "";

            // When payments are present, the first payment's date and amount overwrite the
            // master's FechaPago and MontoPago, and any later payments do not affect the header.
            // Text that is not a valid date or number throws here, before any SQL is built. An
            // empty Monto gives zero.
            if (Pagos != null && Pagos.Count > 0)
            {
                MaestraInfo.FechaPago = Convert.ToDateTime(Pagos[0].FechaPago);
                MaestraInfo.MontoPago = !string.IsNullOrEmpty(Pagos[0].Monto) ? Convert.ToDecimal(Pagos[0].Monto) : Decimal.Zero;
            }

            // A DateTime whose year is 1 is the type's default value and is written as an unquoted
            // SQL NULL. Any other date is wrapped in quotes here, so FechaPago is later appended
            // without quotes of its own.
            string FechaPago = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");
            FechaPago = MaestraInfo.FechaPago.Year == 1 ? "NULL" : string.Format("'{0}'",FechaPago);

            // Supplies the column names used in both the UPDATE and the INSERT branches.
            CLS_gMaestraSATFieldNames FilaMaestraSAT = new CLS_gMaestraSATFieldNames();

            // These variables live for the whole batch. @IdMaestra in particular is shared by the
            // upsert, the payment section and the final result select.
            Query.AppendLine("declare @IdMaestra numeric(9,0); declare @Id numeric(9,0); declare @BookId numeric(9,0); declare @IdComprobante numeric(9,0); declare @cve_enc numeric(9,0); declare @IdDetalle numeric(9,0); declare @IdImpuestoDetalle numeric(9,0); ");
            // The transaction is opened before the TRY block so that either the success path
            // commits it or the CATCH block rolls it back.
            Query.AppendLine("begin tran");
            Query.AppendLine("begin try");
            // Only rows with num_doc above zero count as existing. When nothing matches, the
            // SELECT assigns nothing and @IdMaestra stays NULL, so the IF below is not true and
            // control falls to the insert branch.
            Query.AppendLine(string.Format("select @IdMaestra = isnull(num_doc, 0) from gmaestraSAT where uuidSAT = '{0}' and num_doc > 0", EscapeSqlText(MaestraInfo.uuid)));

            Query.AppendLine("if (@IdMaestra > 0)");
            Query.AppendLine("begin");

            // Every column is rewritten with the current values. @IdMaestra keeps the existing
            // num_doc, so the payment rows rebuilt below stay attached to the same master number.
            Query.AppendLine(" UPDATE gMaestraSat SET ");
            Query.Append(FilaMaestraSAT.FechaTimbrado + " = '" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "',");
            Query.Append(FilaMaestraSAT.Folio + " = '" + EscapeSqlText(MaestraInfo.Folio) + "',");
            Query.Append(FilaMaestraSAT.Origen + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Origen)) + "',");
            // Numeric fields are written unquoted, using the text that ToString() produces.
            // Boolean fields are written as 1 or 0.
            Query.Append(FilaMaestraSAT.IdPDF + " = " + MaestraInfo.IdPDF.ToString() + ",");
            Query.Append(FilaMaestraSAT.RazonSocialEmisor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
            Query.Append(FilaMaestraSAT.RazonSocialReceptor + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "',");
            Query.Append(FilaMaestraSAT.RFCEmisor + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.RFCEmisor)) + "',");
            Query.Append(FilaMaestraSAT.RFCReceptor + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.RFCReceptor)) + "',");
            Query.Append(FilaMaestraSAT.Serie + " = '" + EscapeSqlText(MaestraInfo.Serie) + "',");
            Query.Append(FilaMaestraSAT.Subtotal + " = " + MaestraInfo.Subtotal.ToString() + ",");
            Query.Append(FilaMaestraSAT.Total + " = " + MaestraInfo.Total.ToString() + ",");
            Query.Append(FilaMaestraSAT.TipoComprobante + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.TipoComprobante)) + "',");
            Query.Append(FilaMaestraSAT.AgrupacionId + " = " + MaestraInfo.AgrupacionId.ToString() + ",");
            Query.Append(FilaMaestraSAT.Año + " = " + MaestraInfo.Año.ToString() + ",");
            Query.Append(FilaMaestraSAT.Mes + " = '" + EscapeSqlText(MaestraInfo.Mes) + "',");
            Query.Append(FilaMaestraSAT.Cancelado + " = " + (MaestraInfo.Cancelado ? "1" : "0") + ",");
            Query.Append(FilaMaestraSAT.Moneda + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Moneda)) + "',");
            Query.Append(FilaMaestraSAT.TipoDeCambio + " = " + MaestraInfo.TipoDeCambio.ToString() + ",");
            Query.Append(FilaMaestraSAT.Informacion + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Informacion)) + "',");
            Query.Append(FilaMaestraSAT.IsValid + " = " + (MaestraInfo.IsValid ? "1" : "0") + ",");
            Query.Append(FilaMaestraSAT.ClaveNomina + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.ClaveNomina)) + "',");
            Query.Append(FilaMaestraSAT.TipoNomina + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.TipoNomina)) + "',");
            Query.Append(FilaMaestraSAT.PeriodicidadPago + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.PeriodicidadPago)) + "',");
            // FechaPago already holds either NULL or a quoted literal, so no quotes are added
            // here.
            Query.Append(FilaMaestraSAT.FechaPago + " = " + FechaPago + ",");
            Query.Append(FilaMaestraSAT.FechaFacturacion + " = '" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "',");
            Query.Append(FilaMaestraSAT.CanceladoContabilizado + " = " + (MaestraInfo.CanceladoContabilizado ? "1" : "0") + ",");
            Query.Append(FilaMaestraSAT.AcuseCancelado + " = '" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'","''")) + "',");
            Query.Append(FilaMaestraSAT.Iva + " = " + MaestraInfo.Iva.ToString() + ",");
            Query.Append(FilaMaestraSAT.uuid + " = '" + EscapeSqlText(MaestraInfo.uuid) + "',");
            Query.Append(FilaMaestraSAT.Descuento + " = " + MaestraInfo.Descuento.ToString() + ",");
            Query.Append(FilaMaestraSAT.ISHPorcentaje + " = " + MaestraInfo.ISHPorcentaje.ToString() + ",");
            Query.Append(FilaMaestraSAT.ISHImporte + " = " + MaestraInfo.ISHImporte.ToString() + ",");

            Query.Append(FilaMaestraSAT.VersionCFDI + " = '" + EscapeSqlText(MaestraInfo.VersionCFDI) + "',");
            Query.Append(FilaMaestraSAT.FormaDePago + " = '" + EscapeSqlText(MaestraInfo.FormaDePago) + "',");
            Query.Append(FilaMaestraSAT.MetodoDePago + " = '" + EscapeSqlText(MaestraInfo.MetodoDePago) + "',");
            Query.Append(FilaMaestraSAT.MontoPago + " = " + MaestraInfo.MontoPago.ToString() + ",");
            Query.Append(FilaMaestraSAT.LugarExpedicion + " = '" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.LugarExpedicion)) + "',");

            //Siempre y cuando el XML este como texto
            if (MaestraInfo.uuid.Length == 36)
            {//Sucede cuando es tipo BASE64 no se puede concatenar en sql server
                Query.Append(FilaMaestraSAT.XML + " = '" + Funciones.sqlEscape(MaestraInfo.XML) + "',");
            }
            // These are the audit columns for the change time and the user's initials. They come
            // last in the SET list, so they take no trailing comma.
            Query.Append("FHA_CAMBIO='" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "', ULTIMOUSR='" + gUsuario.Iniciales + "'");
            // The UPDATE is filtered by uuid alone, so it touches every row with that uuid,
            // including any row whose num_doc is not above zero.
            Query.AppendLine("WHERE " + FilaMaestraSAT.uuid + "='" + EscapeSqlText(MaestraInfo.uuid) + "'");

            Query.AppendLine("end");
            Query.AppendLine("else");
            Query.AppendLine("begin");

            // The master number is read from the active counter row named by BookName. UPDLOCK and
            // HOLDLOCK keep that row locked until the transaction ends, so a concurrent save waits
            // instead of reading the same FOL_ACT. For example, if FOL_ACT is 500, the new row
            // gets NUM_DOC 500 and the counter becomes 501.
            Query.AppendLine(string.Format("select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{0}' and estatus = 'A'", this.BookName));
            Query.AppendLine("INSERT INTO gMaestraSat ( ");

            // The order of this column list must match the order of the VALUES entries exactly. A
            // new column has to be added in the same position in both places.
            Query.Append(FilaMaestraSAT.FechaTimbrado + "," + FilaMaestraSAT.Folio + "," + FilaMaestraSAT.Origen + "," + FilaMaestraSAT.IdPDF + "," + FilaMaestraSAT.RazonSocialEmisor + ",");
            Query.Append(FilaMaestraSAT.RazonSocialReceptor + "," + FilaMaestraSAT.RFCEmisor + "," + FilaMaestraSAT.RFCReceptor + "," + FilaMaestraSAT.Serie + "," + FilaMaestraSAT.Subtotal + ",");
            Query.Append(FilaMaestraSAT.Total + "," + FilaMaestraSAT.uuid + ",");
            if (MaestraInfo.uuid.Length == 36)//Puede ser un base64
            {
                Query.Append(FilaMaestraSAT.XML + ",");
            }
            Query.Append(FilaMaestraSAT.TipoComprobante + "," + FilaMaestraSAT.AgrupacionId + ",");
            Query.Append(FilaMaestraSAT.Año + "," + FilaMaestraSAT.Mes + "," + FilaMaestraSAT.Cancelado + "," + FilaMaestraSAT.Moneda + "," + FilaMaestraSAT.TipoDeCambio + ",");
            Query.Append(FilaMaestraSAT.Informacion + "," + FilaMaestraSAT.IsValid + "," + FilaMaestraSAT.ClaveNomina + "," + FilaMaestraSAT.TipoNomina + "," + FilaMaestraSAT.PeriodicidadPago + ",");
            Query.Append(FilaMaestraSAT.FechaPago + "," + FilaMaestraSAT.FechaFacturacion + "," + FilaMaestraSAT.CanceladoContabilizado + "," + FilaMaestraSAT.AcuseCancelado + "," + FilaMaestraSAT.Descuento + "," + FilaMaestraSAT.ISHPorcentaje + "," + FilaMaestraSAT.ISHImporte + "," + FilaMaestraSAT.Iva + "," + FilaMaestraSAT.VersionCFDI + "," + FilaMaestraSAT.FormaDePago + "," + FilaMaestraSAT.MetodoDePago + "," + FilaMaestraSAT.MontoPago + "," + FilaMaestraSAT.LugarExpedicion + ",");
            // CVE_BLOQ and NUM_DOC take @BookId and @IdMaestra from the counter read. FHA_ALTA and
            // USUARIO record the creation time and user, and both parent columns are filled with
            // 0.
            Query.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");

            Query.AppendLine(")VALUES(");
            Query.Append("'" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "','" + EscapeSqlText(MaestraInfo.Folio) + "','" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Origen)) + "'," + MaestraInfo.IdPDF.ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'","''")) + "',");
            Query.Append("'" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'","''")) + "','" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.RFCEmisor)) + "','" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.RFCReceptor)) + "','" + EscapeSqlText(MaestraInfo.Serie) + "'," + MaestraInfo.Subtotal.ToString() + ",");
            // The trailing quote opens the literal for the next value, which is the XML when the
            // length test passes and TipoComprobante otherwise.
            Query.Append(MaestraInfo.Total.ToString() + ",'" + EscapeSqlText(MaestraInfo.uuid) + "','");
            if (MaestraInfo.uuid.Length == 36)//Puede ser un base64
            {
                Query.Append(Funciones.sqlEscape(MaestraInfo.XML) + "','");
            }
            Query.Append(Funciones.sqlEscape(EscapeSqlText(MaestraInfo.TipoComprobante)) + "'," + MaestraInfo.AgrupacionId.ToString() + ",");
            Query.Append(MaestraInfo.Año.ToString() + ",'" + EscapeSqlText(MaestraInfo.Mes) + "'," + (MaestraInfo.Cancelado ? "1" : "0") + ",'" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Moneda)) + "'," + MaestraInfo.TipoDeCambio.ToString()+ ",");
            Query.Append("'" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.Informacion)) + "'," + (MaestraInfo.IsValid ? "1" : "0") + ",'" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.ClaveNomina)) + "','" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.TipoNomina)) + "','" + Funciones.sqlEscape(EscapeSqlText(MaestraInfo.PeriodicidadPago)) + "',");
            Query.Append(FechaPago + ",'" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "'," + (MaestraInfo.CanceladoContabilizado ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'","''")) + "'," + MaestraInfo.Descuento.ToString() + "," + MaestraInfo.ISHPorcentaje.ToString() + "," + MaestraInfo.ISHImporte.ToString() + "," + MaestraInfo.Iva.ToString() + ",'" + EscapeSqlText(MaestraInfo.VersionCFDI) + "','" + EscapeSqlText(MaestraInfo.FormaDePago) + "','" + EscapeSqlText(MaestraInfo.MetodoDePago) + "'," + MaestraInfo.MontoPago.ToString() + ",'" + EscapeSqlText(MaestraInfo.LugarExpedicion) + "',");
            // Values are written in the same order as the trailing columns of the list above.
            // @IdMaestra becomes NUM_DOC here and is later reused by the payment rows.
            Query.Append("@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + gUsuario.Iniciales + "',0,0,@IdMaestra");

            Query.AppendLine(")");
            // The counter advances inside the same transaction. A rollback therefore also undoes
            // the increment, and the number can be issued again.
            Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            Query.AppendLine("end");

            #region Pagos
            // This try covers only the building of the query text, for example a null Documentos
            // list. Any exception raised there is rethrown as a plain Exception carrying the
            // original message with a "Pago: " prefix.
            try
            {
                // Without payments, the existing payment rows are left untouched. With payments,
                // those rows are replaced as a whole.
                if (Pagos != null && Pagos.Count > 0)
                {
                    //Declaramos los Identificadores(en este caso not null autonumericos) de cada tabla:
                    Query.AppendLine("declare @IdPago numeric(9,0)");
                    Query.AppendLine("declare @BookId_pago numeric(9,0)");
                    Query.AppendLine("declare @IdDocto numeric(9,0)");
                    Query.AppendLine("declare @BookId_docto numeric(9,0)");
                    Query.AppendLine("declare @IdImpuestoPago numeric(9,0)");
                    Query.AppendLine("declare @BookId_impuesto numeric(9,0)");
                    Query.AppendLine("declare @BookId_retencion numeric(9,0)");
                    Query.AppendLine("declare @IdRetencionPago numeric(9,0)");
                    Query.AppendLine("declare @BookId_traslado numeric(9,0)");
                    Query.AppendLine("declare @IdTrasladoPago numeric(9,0)");

                    // Deletion runs from the leaves upward: first the retentions and transfers of
                    // each tax row, then the documents and taxes of each payment, and finally the
                    // payments themselves. Child rows are found through their parents' numbers, so
                    // deleting a parent first would leave its children unreachable.
                    Query.AppendLine("DECLARE #CURSOR_PAGOS CURSOR LOCAL FOR ");
                    Query.AppendLine(string.Format("select num_doc from {0} where OperacionIdSAT= @IdMaestra and num_doc > 0",PagosHeaderTableName));
                    Query.AppendLine("OPEN #CURSOR_PAGOS ");
                    Query.AppendLine("FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                    Query.AppendLine("WHILE @@FETCH_STATUS = 0 BEGIN");
                    Query.AppendLine("     DECLARE #CURSOR_IMPUESTOS CURSOR LOCAL FOR ");
                    // Only tax rows with num_doc above zero are visited, so only their retentions
                    // and transfers are deleted.
                    Query.AppendLine(string.Format("select num_doc from {0} where OperacionIdSAT= @IdPago and num_doc > 0",ImpuestosPagosHeaderTableName));
                    Query.AppendLine("     OPEN #CURSOR_IMPUESTOS ");
                    Query.AppendLine("     FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                    Query.AppendLine("     WHILE @@FETCH_STATUS = 0 BEGIN  ");
                    Query.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdImpuestoPago",RetencionesPagosHeaderTableName));
                    Query.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdImpuestoPago", TrasladosPagosHeaderTableName));
                    Query.AppendLine("         FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                    Query.AppendLine("     END");
                    Query.AppendLine("     CLOSE #CURSOR_IMPUESTOS ");
                    Query.AppendLine("     DEALLOCATE #CURSOR_IMPUESTOS ");
                    Query.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdPago", DoctosPagosHeaderTableName));
                    Query.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdPago", ImpuestosPagosHeaderTableName));
                    Query.AppendLine("     FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                    Query.AppendLine("END");
                    Query.AppendLine("CLOSE #CURSOR_PAGOS ");
                    Query.AppendLine("DEALLOCATE #CURSOR_PAGOS ");
                    // This delete removes every payment row of the master, including rows that the
                    // cursor skipped because their num_doc was not above zero.
                    Query.AppendLine("DELETE FROM " + PagosHeaderTableName + " WHERE OperacionIdSAT=@IdMaestra");

                    // For each payment, a number is read from the 'ComplementosPagosPagoSAT'
                    // counter into @IdPago, the row is inserted, and the counter is incremented.
                    // Its documents and taxes are written immediately afterwards while @IdPago
                    // still holds that number. For example, with FOL_ACT at 10, two payments get
                    // 10 and 11, and the counter ends at 12.
                    foreach (CLS_PagoSATInfo item in Pagos)
                    {
                        Query.AppendLine(string.Format("select @BookId_pago = cve_bloq, @IdPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosPagoSAT"));
                        Query.AppendLine(string.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", PagosHeaderTableName));
                        Query.Append(string.Format("{0},{1},{2},", "CadPagoSAT", "CertPagoSAT", "CtaBeneficiarioSAT"));
                        Query.Append(string.Format("{0},{1},{2},", "CtaOrdenanteSAT", "FechaPagoSAT", "FormaDePagoPSAT"));
                        Query.Append(string.Format("{0},{1},{2},", "MonedaPSAT", "MontoSAT", "NomBancoOrdExtSAT"));
                        Query.Append(string.Format("{0},{1},{2},", "NumOperacionSAT", "OperacionIdSAT", "RFCSAT"));
                        Query.Append(string.Format("{0},{1},{2},", "RfcEmisorCtaBenSAT", "RfcEmisorCtaOrdSAT", "SelloPagoSAT"));
                        Query.Append(string.Format("{0},{1})", "TipoCadPagoSAT", "TipoCambioPSAT"));

                        // CONT_ENC is always 1. Every payment field, including MontoSAT and
                        // TipoCambioPSAT, is written as a quoted string. An empty amount defaults
                        // to '0', an empty exchange rate to '1', and any other empty field to ''.
                        Query.AppendLine(string.Format("values(@BookId_pago,@IdPago,getdate(),'{0}',1,", gUsuario.Iniciales));
                        Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item.CadPago) ? item.CadPago : ""), EscapeSqlText(!string.IsNullOrEmpty(item.CertPago) ?item.CertPago: ""), EscapeSqlText(!string.IsNullOrEmpty(item.CtaBeneficiario) ?item.CtaBeneficiario: "")));
                        Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item.CtaOrdenante) ? item.CtaOrdenante : ""), EscapeSqlText(!string.IsNullOrEmpty(item.FechaPago) ? item.FechaPago : ""), EscapeSqlText(!string.IsNullOrEmpty(item.FormaDePagoP) ?item.FormaDePagoP: "")));
                        Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item.MonedaP) ? item.MonedaP : ""), EscapeSqlText(!string.IsNullOrEmpty(item.Monto) ? item.Monto : "0"), EscapeSqlText(!string.IsNullOrEmpty(item.NomBancoOrdExt) ? item.NomBancoOrdExt : "")));
                        // OperacionIdSAT receives @IdMaestra, which links the payment to the
                        // master row. That number is either the existing num_doc or the one just
                        // allocated.
                        Query.Append(string.Format("'{0}', {1} ,'{2}',", EscapeSqlText(!string.IsNullOrEmpty(item.NumOperacion) ? item.NumOperacion : ""), "@IdMaestra", EscapeSqlText(!string.IsNullOrEmpty(item.RFC) ? item.RFC : "")));
                        Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item.RfcEmisorCtaBen) ? item.RfcEmisorCtaBen : ""), EscapeSqlText(!string.IsNullOrEmpty(item.RfcEmisorCtaOrd) ? item.RfcEmisorCtaOrd : ""), EscapeSqlText(!string.IsNullOrEmpty(item.SelloPago) ? item.SelloPago : "")));
                        Query.Append(string.Format("'{0}','{1}');", EscapeSqlText(!string.IsNullOrEmpty(item.TipoCadPago) ? item.TipoCadPago : ""), EscapeSqlText(!string.IsNullOrEmpty(item.TipoCambioP) ? item.TipoCambioP : "1")));
                        
                        Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_pago");

                        // Each related document takes its number from the
                        // 'ComplementosPagosDoctoRelacionadoSAT' counter. Its OperacionIdSAT is
                        // @IdPago, which ties it to the payment just inserted.
                        foreach (CLS_DoctoRelacionadoSATInfo item1 in item.Documentos)
                        {
                            Query.AppendLine(string.Format("select @BookId_docto = cve_bloq, @IdDocto = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosDoctoRelacionadoSAT"));
                            Query.AppendLine(string.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", DoctosPagosHeaderTableName));
                            Query.Append(string.Format("{0},{1},{2},", "FolioSAT", "IdDocumentoSAT", "ImpPagadoSAT"));
                            Query.Append(string.Format("{0},{1},{2},", "ImpSaldoAntSAT", "ImpSaldoInsolutoSAT", "MetodoDePagoDRSAT"));
                            Query.Append(string.Format("{0},{1},{2},", "MonedaDRSAT", "NumParcialidadSAT", "OperacionIdSAT"));
                            Query.Append(string.Format("{0},{1})", "SerieSAT", "TipoCambioDRSAT"));
                            
                            Query.AppendLine(string.Format("values(@BookId_docto, @IdDocto,getdate(),'{0}',1,", gUsuario.Iniciales));
                            // Empty amounts default to '0' and an empty TipoCambioDR defaults to
                            // '1'. The other text fields default to ''.
                            Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item1.Folio) ? item1.Folio : ""), EscapeSqlText(!string.IsNullOrEmpty(item1.IdDocumento) ? item1.IdDocumento : ""), EscapeSqlText(!string.IsNullOrEmpty(item1.ImpPagado) ? item1.ImpPagado : "0")));
                            Query.Append(string.Format("'{0}','{1}','{2}',", EscapeSqlText(!string.IsNullOrEmpty(item1.ImpSaldoAnt) ? item1.ImpSaldoAnt : "0"), EscapeSqlText(!string.IsNullOrEmpty(item1.ImpSaldoInsoluto) ? item1.ImpSaldoInsoluto :"0"), EscapeSqlText(!string.IsNullOrEmpty(item1.MetodoDePagoDR) ? item1.MetodoDePagoDR : "")));
                            Query.Append(string.Format("'{0}','{1}', {2} ,", EscapeSqlText(!string.IsNullOrEmpty(item1.MonedaDR) ? item1.MonedaDR : ""), EscapeSqlText(!string.IsNullOrEmpty(item1.NumParcialidad) ? item1.NumParcialidad : ""), "@IdPago"));
                            Query.Append(string.Format("'{0}','{1}');", EscapeSqlText(!string.IsNullOrEmpty(item1.Serie) ? item1.Serie : ""), EscapeSqlText(!string.IsNullOrEmpty(item1.TipoCambioDR) ? item1.TipoCambioDR :"1")));
                            
                            Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_docto");
                        }

                        // @IdImpuestoPago is reassigned for each tax row. Its retentions and
                        // transfers must therefore be written inside this loop, before the next
                        // tax row takes a new number.
                        foreach (CLS_ImpuestosSATInfo item2 in item.Impuestos)
                        {
                            Query.AppendLine(string.Format("select @BookId_impuesto = cve_bloq, @IdImpuestoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosImpuestosSAT"));
                            Query.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", ImpuestosPagosHeaderTableName));
                            Query.Append(string.Format("{0},{1},{2})", "OperacionIdSAT", "TotalImpuestosRetenidosSAT", "TotalImpuestosTrasladadosSAT"));
                            
                            Query.AppendLine(string.Format("values(@BookId_impuesto, @IdImpuestoPago,getdate(),'{0}',1,", gUsuario.Iniciales));
                            // The tax row is linked to its payment through @IdPago. Empty totals
                            // are stored as '0'.
                            Query.Append(string.Format("{0},'{1}','{2}');", "@IdPago", EscapeSqlText(!string.IsNullOrEmpty(item2.TotalImpuestosRetenidos) ? item2.TotalImpuestosRetenidos : "0"), EscapeSqlText(!string.IsNullOrEmpty(item2.TotalImpuestosTrasladados) ? item2.TotalImpuestosTrasladados : "0")));
                            
                            Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_impuesto");

                            // Each retention takes its number from the
                            // 'ComplementosPagosRetencionSAT' counter and is linked to the current
                            // tax row through @IdImpuestoPago.
                            foreach (CLS_RetencionSATInfo item3 in item2.Retenciones)
                            {
                                Query.AppendLine(string.Format("select @BookId_retencion = cve_bloq, @IdRetencionPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosRetencionSAT"));
                                Query.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", RetencionesPagosHeaderTableName));
                                Query.Append(string.Format("{0},{1},{2})", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                                
                                Query.AppendLine(string.Format("values(@BookId_retencion, @IdRetencionPago,getdate(),'{0}',1,", gUsuario.Iniciales));
                                Query.Append(string.Format("{0},'{1}','{2}');", "@IdImpuestoPago", EscapeSqlText(!string.IsNullOrEmpty(item3.Importe) ? item3.Importe : "0"), EscapeSqlText(!string.IsNullOrEmpty(item3.Impuesto) ? item3.Impuesto : "")));

                                Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_retencion");
                            }

                            // Each transfer takes its number from the
                            // 'ComplementosPagosTrasladoSAT' counter and is linked to the current
                            // tax row through @IdImpuestoPago. An empty Importe, TasaOCuota or
                            // TipoFactor defaults to '0'.
                            foreach (CLS_TrasladoSATInfo item4 in item2.Traslados)
                            {
                                Query.AppendLine(string.Format("select @BookId_traslado = cve_bloq, @IdTrasladoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosTrasladoSAT"));
                                Query.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TrasladosPagosHeaderTableName));
                                Query.Append(string.Format("{0},{1},{2},", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                                Query.Append(string.Format("{0},{1})", "TasaOCuotaSAT", "TipoFactorSAT"));
                                
                                Query.AppendLine(string.Format("values(@BookId_traslado, @IdTrasladoPago,getdate(),'{0}',1,", gUsuario.Iniciales));
                                Query.Append(string.Format(" {0} ,'{1}','{2}',", "@IdImpuestoPago", EscapeSqlText(!string.IsNullOrEmpty(item4.Importe) ? item4.Importe : "0"), EscapeSqlText(!string.IsNullOrEmpty(item4.Impuesto) ? item4.Impuesto : "")));
                                Query.Append(string.Format("'{0}','{1}');", EscapeSqlText(!string.IsNullOrEmpty(item4.TasaOCuota) ? item4.TasaOCuota : "0"), EscapeSqlText(!string.IsNullOrEmpty(item4.TipoFactor) ? item4.TipoFactor : "0")));
                                
                                Query.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_traslado");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Pago: " + ex.Message);
            }
            #endregion

            // Outside a CATCH block, ERROR_MESSAGE() returns NULL, so on success ISNULL produces
            // an empty message. That empty message is what tells the caller the save worked.
            Query.AppendLine("SELECT ISNULL(ERROR_MESSAGE(),'') AS ErrorMessage, ISNULL(@IdMaestra,0) AS IdMaestra");
            Query.AppendLine("commit tran");
            Query.AppendLine("end try");
            Query.AppendLine("begin catch");
            // On failure, this returns the error text and whatever @IdMaestra held when the error
            // occurred. The rollback then undoes the master row, the payment rows and every
            // counter increment, so a nonzero IdMaestra can come back for a number that was never
            // kept.
            Query.AppendLine("SELECT ERROR_MESSAGE() AS ErrorMessage, ISNULL(@IdMaestra,0) AS IdMaestra");
            Query.AppendLine("rollback tran");
            Query.AppendLine("end catch ");

            // The whole batch is sent in one execution. Its result is the single row selected on
            // either the success or the failure path.
            DataTable dtResult = SqlHelper.ExecuteDatatable(Query.ToString(), this.ConnectionString, 999);
            // Writes the master number back to the caller's variable. It is 0 when @IdMaestra was
            // never assigned.
            IdMaestra = Convert.ToInt32(dtResult.Rows[0]["IdMaestra"].ToString());

            // An empty string means the transaction committed. Any other text is the SQL Server
            // error message from the rolled-back batch.
            return dtResult.Rows[0]["ErrorMessage"].ToString();
        }

        #endregion Methods
    }
}
