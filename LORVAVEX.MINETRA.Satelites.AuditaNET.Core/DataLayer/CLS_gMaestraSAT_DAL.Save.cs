/*
 * Builds one T-SQL batch as text and runs it in a single call to create or update a CFDI record
 * keyed by its uuid. The batch covers the gMaestraSat row, the comprobante header with its detail
 * lines, the transferred and withheld tax rows and, when payments are supplied, the
 * payment-complement tree. Each new row takes its document number from FOL_ACT in dbconf_bloq for
 * its block, and the counter is then incremented. Batch variables such as @IdMaestra,
 * @IdComprobante and @BookId carry keys from one statement to later ones, so the order of the
 * appended text matters. Everything runs in one transaction that rolls back and rethrows on error,
 * and the final select of @IdMaestra is what Save returns.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using VeldeTix.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Collections.Generic;
using System.Text;
using GDCore = LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using GLOBAL = LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Clase de objetos de acceso a datos de CFD - CFDI. Creado 14/01/2011
    /// </summary>
    public partial class CLS_gMaestraSAT_DAL : Guardata.Core.DataLayer.CLS_gMaestraDAL
    {
        #region Métodos Públicos

        /// <summary>
        /// Almacena la maestra y el comprobante, además de los impuestos en caso de traer
        /// </summary>
        /// <param name="MaestraInfo">Informacion de la maestraSAT</param>
        /// <param name="ComprobanteInfo">Información del comprobante</param>
        /// <param name="ImpuestosTrasladados">Impuestos trasladados</param>
        /// <param name="ImpuestosRetenidos">Impuestos retenidos</param>
        public int Save(CLS_gMaestraInfo MaestraInfo, GDCore.CLS_gComprobanteInfo ComprobanteInfo
            , List<GDCore.CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados, List<GDCore.CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos
            , List<CLS_PagoSATInfo> Pagos = null
            )
        {
            // The whole script is built in this builder and sent once at the end. Later statements
            // read variables that earlier text declares and fills, so no fragment can run on its
            // own, and a new section must be appended in dependency order.
            StringBuilder sb = new StringBuilder();

            // myClass is used only to resolve physical table names. The two tax table names are
            // resolved up front because both the DELETE statements and the per-row INSERTs for
            // those tables use them.
            CLS_MAESTRA myClass = new CLS_MAESTRA();
            string TableNameImpuestosTraslados = myClass.GetHeaderTableName("Aud_ImpuestosTraslados");
            string TableNameImpuestosRetenidos = myClass.GetHeaderTableName("Aud_ImpuestosRetenciones");

            // Agregado 2012-05-02 para controlar los nulos que vienen del query.
            MaestraInfo.RazonSocialEmisor = MaestraInfo.RazonSocialEmisor != null ? MaestraInfo.RazonSocialEmisor : "";
            // The defaults also guard later calls: Replace is called on RazonSocialEmisor,
            // RazonSocialReceptor and AcuseCancelado while the SQL is built, and a null there
            // would throw before anything reaches the server.
            MaestraInfo.RazonSocialReceptor = MaestraInfo.RazonSocialReceptor != null ? MaestraInfo.RazonSocialReceptor : "";
            MaestraInfo.Serie = MaestraInfo.Serie != null ? MaestraInfo.Serie : "";
            MaestraInfo.Folio = MaestraInfo.Folio != null ? MaestraInfo.Folio : "";
            MaestraInfo.Informacion = MaestraInfo.Informacion != null ? MaestraInfo.Informacion : "";
            // This line tests with IsNullOrEmpty rather than a null check, but the result is the
            // same: null and "" both end up as "".
            MaestraInfo.AcuseCancelado = !string.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : "";
            MaestraInfo.ClaveNomina = MaestraInfo.ClaveNomina != null ? MaestraInfo.ClaveNomina : "";
            MaestraInfo.TipoNomina = MaestraInfo.TipoNomina != null ? MaestraInfo.TipoNomina : "";
            MaestraInfo.PeriodicidadPago = MaestraInfo.PeriodicidadPago != null ? MaestraInfo.PeriodicidadPago : "";
            MaestraInfo.FormaDePago = MaestraInfo.FormaDePago != null ? MaestraInfo.FormaDePago : "";
            MaestraInfo.MetodoDePago = MaestraInfo.MetodoDePago != null ? MaestraInfo.MetodoDePago : "";
            // In the "yyyy-MM-dd H:mm:ss" format, H is the 24-hour hour without padding. A payment
            // at 09:05:00 is written with "9:05:00", and one at 21:05:00 with "21:05:00".
            string sFechaPago = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");
            // A FechaPago whose Year is 1 is the unset DateTime default. A fixed literal replaces
            // it, so the column never gets year 0001, which lies outside the SQL Server datetime
            // range.
            sFechaPago = MaestraInfo.FechaPago.Year == 1 ? "1953-01-01 00:00:000" : sFechaPago;


            // --------- MAESTRA SAT -------------------------------------
            CLS_gMaestraSATFieldNames tblGMaestraSAT = new CLS_gMaestraSATFieldNames();
            // @IdMaestra ends up holding the gMaestraSat document number, either found or newly
            // allocated. It links every child section and is the value returned. @BookId is reused
            // by whichever section is writing, and @Id holds the folio for each tax row.
            sb.AppendLine("declare @IdMaestra numeric(9,0);");
            sb.AppendLine("declare @Id numeric(9,0);");
            sb.AppendLine("declare @BookId numeric(9,0);");
            // The transaction opens before the TRY block, so the CATCH block's rollback covers
            // every statement appended after this point.
            sb.AppendLine("begin tran");
            sb.AppendLine("begin try");

            // When no row matches the uuid, the SELECT assigns nothing and @IdMaestra stays NULL.
            // The test "@IdMaestra > 0" is then not true, and the ELSE branch inserts a new row.
            // The num_doc > 0 filter ignores rows that have no real number.
            sb.AppendLine(string.Format("select @IdMaestra = isnull(num_doc, 0) from gmaestraSAT where uuidSAT = '{0}' and num_doc > 0", Literal(MaestraInfo.uuid)));
            // This is the update branch: the uuid already exists. @IdMaestra keeps the stored
            // number, so the comprobante, tax and payment sections below attach to the existing
            // record.
            sb.AppendLine("if (@IdMaestra > 0)");
            sb.AppendLine("begin");
            sb.AppendLine(" UPDATE gMaestraSat SET ");
            // Every assignment ends with a comma. The list is closed by the FHA_CAMBIO/ULTIMOUSR
            // pair further down, which has none, so any new column must be added before that pair
            // or the SET list breaks.
            sb.Append(tblGMaestraSAT.FechaTimbrado.ToString() + " = '" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "',");
            sb.Append(tblGMaestraSAT.Folio.ToString() + " = '" + Literal(MaestraInfo.Folio) + "',");
            sb.Append(tblGMaestraSAT.Origen.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.Origen) + "',");
            // Numeric values go into the text unquoted, through ToString() under the current
            // culture. The batch parses only while that culture writes a period as the decimal
            // separator; a comma would make, for example, 1234,56 read as two values.
            sb.Append(tblGMaestraSAT.IdPDF.ToString() + " = " + MaestraInfo.IdPDF.ToString() + ",");
            sb.Append(tblGMaestraSAT.RazonSocialEmisor.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
            sb.Append(tblGMaestraSAT.RazonSocialReceptor.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "',");
            sb.Append(tblGMaestraSAT.RFCEmisor.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "',");
            sb.Append(tblGMaestraSAT.RFCReceptor.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "',");
            sb.Append(tblGMaestraSAT.Serie.ToString() + " = '" + Literal(MaestraInfo.Serie) + "',");
            sb.Append(tblGMaestraSAT.Subtotal.ToString() + " = " + MaestraInfo.Subtotal.ToString() + ",");
            sb.Append(tblGMaestraSAT.Total.ToString() + " = " + MaestraInfo.Total.ToString() + ",");
            sb.Append(tblGMaestraSAT.TipoComprobante.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "',");
            sb.Append(tblGMaestraSAT.AgrupacionId.ToString() + " = " + MaestraInfo.AgrupacionId.ToString() + ",");
            sb.Append(tblGMaestraSAT.Año.ToString() + " = " + MaestraInfo.Año.ToString() + ",");
            sb.Append(tblGMaestraSAT.Mes.ToString() + " = '" + Literal(MaestraInfo.Mes) + "',");
            // Booleans are written as the literals 1 or 0, matching bit-style columns. The same
            // pattern is used for IsValid and CanceladoContabilizado.
            sb.Append(tblGMaestraSAT.Cancelado.ToString() + String.Format(" = {0},", MaestraInfo.Cancelado ? "1" : "0"));
            sb.Append(tblGMaestraSAT.Moneda.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.Moneda) + "',");
            sb.Append(tblGMaestraSAT.TipoDeCambio.ToString() + " = " + MaestraInfo.TipoDeCambio.ToString() + ",");
            sb.Append(tblGMaestraSAT.Informacion.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.Informacion) + "',");
            sb.Append(tblGMaestraSAT.IsValid.ToString() + String.Format(" = {0},", MaestraInfo.IsValid ? "1" : "0"));
            sb.Append(tblGMaestraSAT.ClaveNomina.ToString() + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "',");
            sb.Append(tblGMaestraSAT.TipoNomina.ToString() + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "',");
            sb.Append(tblGMaestraSAT.PeriodicidadPago.ToString() + " = '" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
            sb.Append(tblGMaestraSAT.FechaPago.ToString() + " = '" + sFechaPago + "',");
            sb.Append(tblGMaestraSAT.FechaFacturacion.ToString() + " = '" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "',");
            sb.Append(tblGMaestraSAT.CanceladoContabilizado.ToString() + String.Format(" = {0},", MaestraInfo.CanceladoContabilizado ? "1" : "0"));
            sb.Append(tblGMaestraSAT.AcuseCancelado.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "',");
            sb.Append(tblGMaestraSAT.Iva.ToString() + " = " + MaestraInfo.Iva.ToString() + ",");
            sb.Append(tblGMaestraSAT.uuid.ToString() + " = '" + Literal(MaestraInfo.uuid) + "',");
            sb.Append(tblGMaestraSAT.Descuento.ToString() + " = " + MaestraInfo.Descuento.ToString() + ",");
            sb.Append(tblGMaestraSAT.ISHPorcentaje.ToString() + " = " + MaestraInfo.ISHPorcentaje.ToString() + ",");
            sb.Append(tblGMaestraSAT.ISHImporte.ToString() + " = " + MaestraInfo.ISHImporte.ToString() + ",");
            sb.Append(tblGMaestraSAT.VersionCFDI.ToString() + " = '" + Literal(MaestraInfo.VersionCFDI) + "',");
            sb.Append(tblGMaestraSAT.XML.ToString() + " = '" + Funciones.sqlEscape(MaestraInfo.XML) + "',");
            sb.Append(tblGMaestraSAT.FormaDePago.ToString() + " = '" + Literal(MaestraInfo.FormaDePago) + "',");
            sb.Append(tblGMaestraSAT.MetodoDePago.ToString() + " = '" + Literal(MaestraInfo.MetodoDePago) + "',");
            // Append is used here, not AppendLine, so the WHERE on the next line follows the
            // closing quote of the initials directly, as in 'ABC'WHERE. T-SQL accepts a keyword
            // right after a string literal.
            sb.Append("FHA_CAMBIO='" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "', ULTIMOUSR='" + GLOBAL.gUsuario.Iniciales + "'");
            // The row is matched by the same uuid used in the lookup, so the update changes
            // exactly the record that made @IdMaestra greater than 0.
            sb.AppendLine("WHERE " + tblGMaestraSAT.uuid.ToString() + "='" + Literal(MaestraInfo.uuid) + "'");
            sb.AppendLine("end");
            sb.AppendLine("else");
            sb.AppendLine("begin");
            // This is the insert branch. It reads the active block named by BookName and takes its
            // current FOL_ACT as the new document number. The updlock/holdlock hints keep that
            // dbconf_bloq row locked until commit, so two concurrent Saves cannot take the same
            // number.
            sb.AppendLine(string.Format("select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{0}' and estatus = 'A'", BookName));
            sb.AppendLine("INSERT INTO gMaestraSat ( ");
            // The column list must stay in exactly the same order as the VALUES list below. For
            // example, uuid and XML follow Total here, unlike their place in the UPDATE, and one
            // missing or swapped name shifts every later value.
            sb.Append(tblGMaestraSAT.FechaTimbrado.ToString() + "," + tblGMaestraSAT.Folio.ToString() + "," + tblGMaestraSAT.Origen.ToString() + "," + tblGMaestraSAT.IdPDF.ToString() + "," + tblGMaestraSAT.RazonSocialEmisor.ToString() + ",");
            sb.Append(tblGMaestraSAT.RazonSocialReceptor.ToString() + "," + tblGMaestraSAT.RFCEmisor.ToString() + "," + tblGMaestraSAT.RFCReceptor.ToString() + "," + tblGMaestraSAT.Serie.ToString() + "," + tblGMaestraSAT.Subtotal.ToString() + ",");
            sb.Append(tblGMaestraSAT.Total.ToString() + "," + tblGMaestraSAT.uuid.ToString() + "," + tblGMaestraSAT.XML.ToString() + "," + tblGMaestraSAT.TipoComprobante.ToString() + "," + tblGMaestraSAT.AgrupacionId.ToString() + ",");
            sb.Append(tblGMaestraSAT.Año.ToString() + "," + tblGMaestraSAT.Mes.ToString() + "," + tblGMaestraSAT.Cancelado.ToString() + "," + tblGMaestraSAT.Moneda.ToString() + "," + tblGMaestraSAT.TipoDeCambio.ToString() + ",");
            sb.Append(tblGMaestraSAT.Informacion.ToString() + "," + tblGMaestraSAT.IsValid.ToString() + "," + tblGMaestraSAT.ClaveNomina.ToString() + "," + tblGMaestraSAT.TipoNomina.ToString() + "," + tblGMaestraSAT.PeriodicidadPago.ToString() + ",");
            sb.Append(tblGMaestraSAT.FechaPago.ToString() + "," + tblGMaestraSAT.FechaFacturacion.ToString() + "," + tblGMaestraSAT.CanceladoContabilizado.ToString() + "," + tblGMaestraSAT.AcuseCancelado.ToString() + "," + tblGMaestraSAT.Descuento.ToString() + "," + tblGMaestraSAT.ISHPorcentaje.ToString() + "," + tblGMaestraSAT.ISHImporte.ToString() + "," + tblGMaestraSAT.Iva.ToString() + "," + tblGMaestraSAT.VersionCFDI.ToString() + "," + tblGMaestraSAT.FormaDePago.ToString() + "," + tblGMaestraSAT.MetodoDePago.ToString() + ",");
            // Fixed bookkeeping columns close the list: the block key, creation time, user
            // initials, parent number and parent block (always 0 here), and NUM_DOC taken from the
            // counter.
            sb.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");
            sb.AppendLine(")VALUES(");
            // Values are listed in the same order as the columns above. Text values are wrapped in
            // quotes added here, because neither Literal nor sqlEscape adds surrounding quotes.
            sb.Append("'" + MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss") + "','" + Literal(MaestraInfo.Folio) + "','" + Funciones.sqlEscape(MaestraInfo.Origen) + "'," + MaestraInfo.IdPDF.ToString() + ",'" + Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")) + "',");
            sb.Append("'" + Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")) + "','" + Funciones.sqlEscape(MaestraInfo.RFCEmisor) + "','" + Funciones.sqlEscape(MaestraInfo.RFCReceptor) + "','" + Literal(MaestraInfo.Serie) + "'," + MaestraInfo.Subtotal.ToString() + ",");
            sb.Append(MaestraInfo.Total.ToString() + ",'" + Literal(MaestraInfo.uuid) + "','" + Funciones.sqlEscape(MaestraInfo.XML) + "','" + Funciones.sqlEscape(MaestraInfo.TipoComprobante) + "'," + MaestraInfo.AgrupacionId.ToString() + ",");
            sb.Append(MaestraInfo.Año.ToString() + ",'" + Literal(MaestraInfo.Mes) + "'," + (MaestraInfo.Cancelado ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.Moneda) + "'," + MaestraInfo.TipoDeCambio.ToString() + ",");
            sb.Append("'" + Funciones.sqlEscape(MaestraInfo.Informacion) + "'," + (MaestraInfo.IsValid ? "1" : "0") + ",'" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)) + "','" + Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)) + "',");
            sb.Append("'" + sFechaPago + "','" + MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss") + "'," + (MaestraInfo.CanceladoContabilizado ? "1" : "0") + ",'" + Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''")) + "'," + MaestraInfo.Descuento.ToString() + "," + MaestraInfo.ISHPorcentaje.ToString() + "," + MaestraInfo.ISHImporte.ToString() + "," + MaestraInfo.Iva.ToString() + ",'" + Literal(MaestraInfo.VersionCFDI) + "','" + Funciones.sqlEscape(MaestraInfo.FormaDePago) + "','" + Funciones.sqlEscape(MaestraInfo.MetodoDePago) + "',");
            // NUM_DOC receives @IdMaestra, the FOL_ACT just read, and creation time and user come
            // from the client clock and the global user.
            sb.Append("@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + GLOBAL.gUsuario.Iniciales + "',0,0,@IdMaestra");
            sb.AppendLine(")");
            // The counter advances only after the insert and while the lock is still held. If
            // FOL_ACT was 41, the new row gets NUM_DOC 41 and the block moves on to 42 for the
            // next Save.
            sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            sb.AppendLine("end");

            // --------- COMPROBANTE SAT ---------------------------------
            string HeaderTable = myClass.GetHeaderTableName("gComprobanteSATENC");
            // The header and detail tables of the comprobante are resolved from the same logical
            // name: one through the header lookup, one through the detail lookup.
            string DetailTable = myClass.GetDetailTableName("gComprobanteSATENC");
            // @cve_enc carries the header row's key so that every detail row inserted below can
            // point at its header.
            sb.AppendLine("declare @IdComprobante numeric(9,0)");
            sb.AppendLine("declare @cve_enc numeric(9,0)");
            // This uses the same not-found pattern as the master lookup. If no header has this
            // uuidSAT, @IdComprobante stays NULL and the ELSE branch inserts; if one exists,
            // @BookId is overwritten with that header's block.
            sb.AppendLine(string.Format("select @IdComprobante = num_doc, @cve_enc = cve_enc, @BookId = cve_bloq from {0} where uuidSAT = '{1}' and num_doc > 0", HeaderTable, Literal(MaestraInfo.uuid)));
            sb.AppendLine("if (@IdComprobante > 0)");
            sb.AppendLine("begin");
            // The update stamps server time and user initials first. The SAT fields follow, each
            // ending in a comma except the last.
            sb.AppendLine(string.Format("update {0} set fha_cambio = getdate(), ultimousr = '{1}',", HeaderTable, GLOBAL.gUsuario.Iniciales));

            sb.Append(string.Format("{0} = '{1}', ", "CantidadConLetraSAT", Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra)));
            sb.Append(string.Format("{0} = '{1}', ", "CondicionesDePagoSAT", Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago)));
            // Descuento is written as a quoted value here, while the insert below writes it
            // unquoted; the quoting only differs in the text.
            sb.Append(string.Format("{0} = '{1}', ", "DescuentoSAT", Literal(ComprobanteInfo.Descuento)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorCalleSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorCalle)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorCodigoPostalSAT", Literal(ComprobanteInfo.EmisorCodigoPostal)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorColoniaSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorEstadoSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorEstado)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorMunicipioSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorNoExteriorSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorPaisSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorPais)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorRazonSocialSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial)));
            sb.Append(string.Format("{0} = '{1}', ", "EmisorRFCSAT", Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)));
            // This date is formatted month first ("MM/dd/yyyy HH:mm:ss"), unlike the year-first
            // strings used for gMaestraSat. SQL Server therefore reads it according to the
            // session's date format setting.
            sb.Append(string.Format("{0} = '{1}', ", "FechaTimbradoSAT", ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss")));
            sb.Append(string.Format("{0} = '{1}', ", "FolioSAT", Literal(ComprobanteInfo.Folio)));
            sb.Append(string.Format("{0} = '{1}', ", "FormaDePagoSAT", Funciones.sqlEscape(ComprobanteInfo.FormaDePago)));
            // This links the header to the gMaestraSat row. @IdMaestra is already set by this
            // point whether the master row was found or inserted.
            sb.Append(string.Format("{0} = @IdMaestra, ", "IdgMaestraSAT"));
            // Iva, Subtotal and Total are inserted unquoted through string.Format, so they depend
            // on the same current-culture decimal separator as the master's numbers.
            sb.Append(string.Format("{0} = {1}, ", "IvaSAT", ComprobanteInfo.Iva));
            sb.Append(string.Format("{0} = '{1}', ", "SATNoCertificadoSAT", Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorCalleSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorCodigoPostalSAT", Literal(ComprobanteInfo.ReceptorCodigoPostal)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorColoniaSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorEstadoSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorMunicipioSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorNoExteriorSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorPaisSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorPais)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorRazonSocialSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorRFCSAT", Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)));
            sb.Append(string.Format("{0} = '{1}', ", "SelloCFDSAT", Funciones.sqlEscape(ComprobanteInfo.SelloCFD)));
            sb.Append(string.Format("{0} = '{1}', ", "SATSelloSAT", Funciones.sqlEscape(ComprobanteInfo.SelloSAT)));
            sb.Append(string.Format("{0} = '{1}', ", "SerieSAT", Literal(ComprobanteInfo.Serie)));
            sb.Append(string.Format("{0} = {1}, ", "SubtotalSAT", ComprobanteInfo.Subtotal));
            sb.Append(string.Format("{0} = {1}, ", "TotalSAT", ComprobanteInfo.Total));
            sb.Append(string.Format("{0} = '{1}', ", "ConfirmacionSAT", Literal(ComprobanteInfo.Confirmacion)));
            sb.Append(string.Format("{0} = '{1}', ", "TipoRelacionSAT", Literal(ComprobanteInfo.CfdiRelacionadoTipoRelacion)));
            sb.Append(string.Format("{0} = '{1}', ", "CfdiRelacionadoUUIDSAT", Literal(ComprobanteInfo.CfdiRelacionadoUUID)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorResidenciafiscalSAT", Literal(ComprobanteInfo.ReceptorResidenciafiscal)));
            sb.Append(string.Format("{0} = '{1}', ", "ReceptorNumRegIdTribSAT", Literal(ComprobanteInfo.ReceptorNumregidtrib)));
            // The last assignment has no trailing comma, which lets the WHERE clause follow
            // directly.
            sb.Append(string.Format("{0} = '{1}' ", "ReceptorUsoCFDISAT", Literal(ComprobanteInfo.ReceptorUsoCFDI)));
            // The update targets the header found by uuid through its Num_Doc, so @IdComprobante
            // and @cve_enc keep their stored values for the detail section.
            sb.AppendLine(string.Format("where {0} = @IdComprobante; ", "Num_Doc"));
            sb.AppendLine("end");
            sb.AppendLine("else");
            sb.AppendLine("begin");
            // A new header takes its number from the block fixed by name as gComprobanteSATENC,
            // not from BookName. This read carries no lock hints.
            sb.AppendLine(string.Format("select @BookId = cve_bloq, @IdComprobante = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "gComprobanteSATENC"));
            // CONT_ENC is always 1 for a new header. The remaining column names follow in groups
            // that must line up one to one with the VALUES groups below.
            sb.AppendLine(string.Format("insert into {0} (CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", HeaderTable));

            sb.Append(string.Format("{0},{1},{2},", "CantidadConLetraSAT", "CondicionesDePagoSAT", "DescuentoSAT"));
            sb.Append(string.Format("{0},{1},{2},", "EmisorCalleSAT", "EmisorCodigoPostalSAT", "EmisorColoniaSAT"));
            sb.Append(string.Format("{0},{1},{2},", "EmisorEstadoSAT", "EmisorMunicipioSAT", "EmisorNoExteriorSAT"));
            sb.Append(string.Format("{0},{1},{2},", "EmisorPaisSAT", "EmisorRazonSocialSAT", "EmisorRFCSAT"));
            sb.Append(string.Format("{0},{1},{2},", "FechaTimbradoSAT", "FolioSAT", "FormaDePagoSAT"));
            sb.Append(string.Format("{0},{1},{2},", "IdgMaestraSAT", "IvaSAT", "SATNoCertificadoSAT"));
            sb.Append(string.Format("{0},{1},{2},", "ReceptorCalleSAT", "ReceptorCodigoPostalSAT", "ReceptorColoniaSAT"));
            sb.Append(string.Format("{0},{1},{2},", "ReceptorEstadoSAT", "ReceptorMunicipioSAT", "ReceptorNoExteriorSAT"));
            sb.Append(string.Format("{0},{1},{2},", "ReceptorPaisSAT", "ReceptorRazonSocialSAT", "ReceptorRFCSAT"));
            sb.Append(string.Format("{0},{1},{2},", "SelloCFDSAT", "SATSelloSAT", "SerieSAT"));
            // UUIDSAT appears only in the insert. Updates never rewrite it, because rows are
            // matched by it.
            sb.Append(string.Format("{0},{1},{2},", "SubtotalSAT", "TotalSAT", "UUIDSAT"));
            sb.Append(string.Format("{0},{1},{2},", "ConfirmacionSAT", "TipoRelacionSAT", "CfdiRelacionadoUUIDSAT"));
            sb.Append(string.Format("{0},{1},{2})", "ReceptorResidenciafiscalSAT", "ReceptorNumRegIdTribSAT", "ReceptorUsoCFDISAT"));

            // The fixed values come first in the same order as the fixed columns: block, number,
            // server time, user initials and CONT_ENC 1.
            sb.AppendLine(string.Format("values(@BookId,@IdComprobante,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));

            sb.Append(string.Format("'{0}','{1}',{2},", Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra), Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago), ComprobanteInfo.Descuento));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorCalle), Literal(ComprobanteInfo.EmisorCodigoPostal), Funciones.sqlEscape(ComprobanteInfo.EmisorColonia)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorEstado), Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio), Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.EmisorPais), Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial), Funciones.sqlEscape(ComprobanteInfo.EmisorRFC)));
            sb.Append(string.Format("'{0}','{1}','{2}',", ComprobanteInfo.FechaTimbrado.ToString("MM/dd/yyyy HH:mm:ss"), Literal(ComprobanteInfo.Folio), Funciones.sqlEscape(ComprobanteInfo.FormaDePago)));
            sb.Append(string.Format("@IdMaestra,{0},'{1}',", ComprobanteInfo.Iva, Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle), Literal(ComprobanteInfo.ReceptorCodigoPostal), Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado), Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio), Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.ReceptorPais), Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial), Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.SelloCFD), Funciones.sqlEscape(ComprobanteInfo.SelloSAT), Literal(ComprobanteInfo.Serie)));
            // UUIDSAT is taken from ComprobanteInfo.UUID, while the lookup above matched
            // MaestraInfo.uuid. The two must be equal, or the next Save of the same document will
            // not find this header and will insert another.
            sb.Append(string.Format("{0},{1},'{2}',", ComprobanteInfo.Subtotal, ComprobanteInfo.Total, Literal(ComprobanteInfo.UUID)));
            sb.Append(string.Format("'{0}','{1}','{2}',", Funciones.sqlEscape(ComprobanteInfo.Confirmacion), Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion), Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID)));
            sb.Append(string.Format("'{0}','{1}','{2}');", Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal), Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib), Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI)));

            // scope_identity returns the identity value generated by the insert just above in this
            // batch scope. That value becomes the header key the detail rows reference.
            sb.AppendLine("select @cve_enc = scope_identity();");
            sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            sb.AppendLine("end");
            // Details are replaced rather than merged: every existing detail of the document is
            // deleted in both branches. If Detalle is null or empty, the delete still runs and the
            // document is left with no detail lines.
            sb.AppendLine(string.Format("delete {0} where {1} = @IdComprobante", DetailTable, "Num_Doc"));
            if (ComprobanteInfo.Detalle != null)
            {
                if (ComprobanteInfo.Detalle.Count > 0)
                    foreach (var v in ComprobanteInfo.Detalle)
                    {
                        // Each concept becomes one detail row sharing the header's block, key and
                        // document number, with CONT_DET fixed at 1. No counter is read or
                        // advanced for details.
                        sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ,CVE_ENC,NUM_DOC,FHA_ALTA,USUARIO,CONT_DET,", DetailTable));

                        sb.Append(string.Format("{0},{1},", "Cantidad", "Descripcion"));
                        sb.Append(string.Format("{0},{1},{2},", "Importe", "noIdentificacion", "unidad"));
                        sb.Append(string.Format("{0},","valorUnitario"));
                        sb.Append(string.Format("{0},{1},{2},", "ClaveProducto", "ClaveProdServ", "ClaveUnidad"));
                        sb.Append(string.Format("{0},{1},{2},", "DescuentoConcepto", "TrasladoBase", "TrasladoImpuesto"));
                        sb.Append(string.Format("{0},{1},{2},", "TrasladoTipoFactor", "TrasladoTasaoCuota", "TrasladoImporte"));
                        sb.Append(string.Format("{0},{1},{2},", "RetencionBase", "RetencionImpuesto", "RetencionTipoFactor"));
                        sb.Append(string.Format("{0},{1})", "RetencionTasaoCuota", "RetencionImporte"));
                        
                        sb.AppendLine(string.Format("values(@BookId,@cve_enc,@IdComprobante,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));

                        // Cantidad, Importe, valorUnitario and the tax amounts go in unquoted.
                        // Codes and descriptions are quoted after escaping.
                        sb.Append(string.Format("{0},'{1}',", v.Cantidad, Funciones.sqlEscape(v.Descripcion)));
                        // An empty or null NoIdentificacion is stored as "Sin clasificar", so that
                        // column never receives an empty string from this path.
                        sb.Append(string.Format("{0},'{1}','{2}',", v.Importe, Literal(!string.IsNullOrEmpty(v.NoIdentificacion) ? v.NoIdentificacion : "Sin clasificar"), Literal(v.Unidad)));
                        sb.Append(string.Format("{0},", v.valorUnitario));
                        sb.Append(string.Format("'{0}','{1}','{2}',", Literal(v.Clave), Literal(v.ClaveProdServ), Literal(v.ClaveUnidad)));
                        // The Tras_ fields describe the concept's transferred tax and the Ret_
                        // fields its withheld tax, each written as base, tax code, factor type,
                        // rate and amount.
                        sb.Append(string.Format("{0},{1},'{2}',", v.DescuentoC, v.Tras_Base, Literal(v.Tras_Impuesto)));
                        sb.Append(string.Format("'{0}',{1},{2},", Literal(v.Tras_TipoFactor), v.Tras_TasaoCuota, v.Tras_Importe));
                        sb.Append(string.Format("{0},'{1}','{2}',", v.Ret_Base, Literal(v.Ret_Impuesto), Literal(v.Ret_TipoFactor)));
                        sb.Append(string.Format("{0},{1});", v.Ret_TasaoCuota, v.Ret_Importe));
                    }
            }

            // The tax rows are cleared and rebuilt each time. They key on IDCOMPROBANTE =
            // @IdMaestra, the gMaestraSat number, not on the comprobante header number.
            sb.AppendLine("DELETE FROM " + TableNameImpuestosTraslados + " WHERE IDCOMPROBANTE=@IdMaestra");
            sb.AppendLine("DELETE FROM " + TableNameImpuestosRetenidos + " WHERE IDCOMPROBANTE=@IdMaestra");

            // ImpuestosTrasladados and ImpuestosRetenidos are iterated without a null check, so
            // both lists must be non-null. An empty list just leaves the table cleared for this
            // document.
            foreach (GDCore.CLS_ImpuestosTrasladosInfo it in ImpuestosTrasladados)
            {
                // Each tax row does its own read, insert and increment on its block. With FOL_ACT
                // at 10 and three rows, the rows get 10, 11 and 12 and the counter ends at 13.
                sb.AppendLine(string.Format("select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "Aud_ImpuestosTraslados"));
                sb.AppendLine("INSERT INTO " + TableNameImpuestosTraslados + "(");
                sb.Append("IdComprobante,");
                sb.Append("impuesto,");
                sb.Append("tasa,");
                sb.Append("importe,");
                // Tax rows point at the master through IdComprobante only. NUMDOCPADRE and
                // BLQPADRE are fixed at 0 and CONT_ENC at 1.
                sb.Append("NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                sb.AppendLine(") VALUES (");
                sb.Append("@IdMaestra,'" + Literal(it.impuesto) + "'," + it.tasa.ToString() + "," + it.importe.ToString() + ",");
                sb.Append("@Id,@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + GLOBAL.gUsuario.Iniciales + "',0,0,1");
                // Append leaves no line break before the following UPDATE. T-SQL needs no
                // separator between the two statements, so the text still parses.
                sb.Append(")");
                sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            }
            foreach (GDCore.CLS_ImpuestosRetencionesInfo ir in ImpuestosRetenidos)
            {
                sb.AppendLine(string.Format("select @BookId = cve_bloq, @Id = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "Aud_ImpuestosRetenciones"));
                sb.AppendLine("INSERT INTO " + TableNameImpuestosRetenidos + "(");
                // The column names are written one per line here but inline for transferred taxes.
                // Line breaks carry no meaning in T-SQL, so both forms build the same kind of
                // statement.
                sb.AppendLine("IdComprobante,");
                sb.AppendLine("impuesto,");
                sb.AppendLine("importe,");
                sb.AppendLine("NUM_DOC,CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,CONT_ENC");
                sb.AppendLine(") VALUES (");
                // Withheld taxes have no rate column: only the tax code and amount are stored,
                // with the same master link, folio and bookkeeping values as transferred taxes.
                sb.AppendLine("@IdMaestra,'" + Literal(ir.impuesto) + "'," + ir.importe.ToString() + ",");
                sb.AppendLine("@Id,@BookId,'" + DateTime.Now.ToString("yyyy-MM-dd H:mm:ss") + "','" + GLOBAL.gUsuario.Iniciales + "',0,0,1");
                sb.AppendLine(")");
                sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
            }

            #region Complementos de Pagos
            // BORRAMOS EN LOS UPDATE
            if (Pagos != null && Pagos.Count > 0){
                //-- 1. Definimos las el nombre de la tabnla
                string TableNamePagos = myClass.GetHeaderTableName("ComplementosPagosPagoSAT");
                // The payment complement is a three-level tree. Payments hang from the master;
                // related documents and payment taxes hang from each payment; withholdings and
                // transfers hang from each payment tax. Every level links to its parent through
                // OperacionIdSAT.
                string TableNameDocsrelacionados = myClass.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
                string TableNamePagosImpuestos = myClass.GetHeaderTableName("ComplementosPagosImpuestosSAT");
                string TableNameRetenciones = myClass.GetHeaderTableName("ComplementosPagosRetencionSAT");
                string TableNameTraslados = myClass.GetHeaderTableName("ComplementosPagosTrasladoSAT");

                //-- 2. Declaración de variables
                //======================================================================================
                sb.AppendLine("declare @IdPago numeric(9,0)");
                // Each level has its own book and id variables, so allocating a child number never
                // overwrites a parent key still in use. For example, @IdPago must survive while
                // that payment's documents and taxes are inserted.
                sb.AppendLine("declare @BookId_pago numeric(9,0)");
                sb.AppendLine("declare @IdDocto numeric(9,0)");
                sb.AppendLine("declare @BookId_docto numeric(9,0)");
                sb.AppendLine("declare @IdImpuestoPago numeric(9,0)");
                sb.AppendLine("declare @BookId_impuesto numeric(9,0)");
                sb.AppendLine("declare @BookId_retencion numeric(9,0)");
                sb.AppendLine("declare @IdRetencionPago numeric(9,0)");
                sb.AppendLine("declare @BookId_traslado numeric(9,0)");
                sb.AppendLine("declare @IdTrasladoPago numeric(9,0)");

                //-- 3. Eliminamos los cascadas "Relacionados" que tengan los pagos guardados
                sb.AppendLine("DECLARE #CURSOR_PAGOS CURSOR LOCAL FOR ");
                // Old payments are found through OperacionIdSAT = @IdMaestra, and the deletion
                // walks the tree bottom-up: grandchildren, then children, then the payments
                // themselves. No row is left pointing at a parent that is already gone.
                sb.AppendLine(string.Format("select num_doc from {0} where OperacionIdSAT= @IdMaestra and num_doc > 0", TableNamePagos));
                sb.AppendLine("OPEN #CURSOR_PAGOS ");
                sb.AppendLine("FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                //--Ciclo de pagos (Los pagos se eliminan solo 1 vez, al finalizar el ciclo)
                sb.AppendLine("WHILE @@FETCH_STATUS = 0 BEGIN");
                //----Ciclo de impuestos   
                sb.AppendLine("     DECLARE #CURSOR_IMPUESTOS CURSOR LOCAL FOR ");
                // For each stored payment, an inner cursor lists its tax rows, so the withholdings
                // and transfers under each tax can be removed first.
                sb.AppendLine(string.Format("select num_doc from {0} where OperacionIdSAT= @IdPago and num_doc > 0", TableNamePagosImpuestos));
                sb.AppendLine("     OPEN #CURSOR_IMPUESTOS ");
                sb.AppendLine("     FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                sb.AppendLine("     WHILE @@FETCH_STATUS = 0 BEGIN  ");
                //------Eliminamos (campos relacionados al detalle)
                sb.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdImpuestoPago", TableNameRetenciones));
                sb.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdImpuestoPago", TableNameTraslados));

                sb.AppendLine("         FETCH NEXT FROM #CURSOR_IMPUESTOS INTO @IdImpuestoPago ");
                sb.AppendLine("     END");
                sb.AppendLine("     CLOSE #CURSOR_IMPUESTOS ");
                // Both cursors are LOCAL, and the inner one is closed and deallocated at the end
                // of every outer pass. That allows the same name to be declared again on the next
                // iteration without an error.
                sb.AppendLine("     DEALLOCATE #CURSOR_IMPUESTOS ");

                //----Eliminamos los relacionados al cuerpo de pago (Los resultados del cursor)
                sb.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdPago", TableNameDocsrelacionados));
                sb.AppendLine(string.Format("delete from {0} where OperacionIdSAT=@IdPago", TableNamePagosImpuestos));
                sb.AppendLine("     FETCH NEXT FROM #CURSOR_PAGOS INTO @IdPago");
                //--Fin del ciclo de pagos
                sb.AppendLine("END");
                sb.AppendLine("CLOSE #CURSOR_PAGOS ");
                sb.AppendLine("DEALLOCATE #CURSOR_PAGOS ");

                //--Eliminamos solo los docstos de pago, despues de haber eliminado sus relaciones
                sb.AppendLine("DELETE FROM " + TableNamePagos + " WHERE OperacionIdSAT=@IdMaestra");

                //-- 4. Agregamos campos y valores
                foreach (CLS_PagoSATInfo tr in Pagos){
                    //$$################ PAGOS
                    sb.AppendLine(string.Format("select @BookId_pago = cve_bloq, @IdPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosPagoSAT"));
                    //Iniciamos el query
                    sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TableNamePagos));
                    //Los campos 
                    sb.Append(string.Format("{0},{1},{2},", "CadPagoSAT", "CertPagoSAT", "CtaBeneficiarioSAT"));
                    // The payment column names continue in groups of three, and their order must
                    // match the quoted values that follow the fixed VALUES prefix.
                    sb.Append(string.Format("{0},{1},{2},", "CtaOrdenanteSAT", "FechaPagoSAT", "FormaDePagoPSAT"));
                    sb.Append(string.Format("{0},{1},{2},", "MonedaPSAT", "MontoSAT", "NomBancoOrdExtSAT"));
                    sb.Append(string.Format("{0},{1},{2},", "NumOperacionSAT", "OperacionIdSAT", "RFCSAT"));
                    sb.Append(string.Format("{0},{1},{2},", "RfcEmisorCtaBenSAT", "RfcEmisorCtaOrdSAT", "SelloPagoSAT"));
                    sb.Append(string.Format("{0},{1})", "TipoCadPagoSAT", "TipoCambioPSAT"));
                    // @IdPago is reused here: after the cleanup cursor it now holds the FOL_ACT
                    // just read, which becomes both this payment's NUM_DOC and the parent key of
                    // its children.
                    sb.AppendLine(string.Format("values(@BookId_pago,@IdPago,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));

                    // Every payment field is written as a quoted, escaped string, including the
                    // amount and exchange rate. Empty or null values become "" except Monto, which
                    // becomes "0", and TipoCambioP, which becomes "1".
                    sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(tr.CadPago) ? tr.CadPago : ""), Literal(!string.IsNullOrEmpty(tr.CertPago) ? tr.CertPago : ""), Literal(!string.IsNullOrEmpty(tr.CtaBeneficiario) ? tr.CtaBeneficiario : "")));
                    sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(tr.CtaOrdenante) ? tr.CtaOrdenante : ""), Literal(!string.IsNullOrEmpty(tr.FechaPago) ? tr.FechaPago : ""), Literal(!string.IsNullOrEmpty(tr.FormaDePagoP) ? tr.FormaDePagoP : "")));
                    sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(tr.MonedaP) ? tr.MonedaP : ""), Literal(!string.IsNullOrEmpty(tr.Monto) ? tr.Monto : "0"), Literal(!string.IsNullOrEmpty(tr.NomBancoOrdExt) ? tr.NomBancoOrdExt : "")));
                    // OperacionIdSAT is set to the variable @IdMaestra, not to a literal, which
                    // ties the payment to the master number found or allocated earlier in the same
                    // batch.
                    sb.Append(string.Format("'{0}', {1} ,'{2}',", Literal(!string.IsNullOrEmpty(tr.NumOperacion) ? tr.NumOperacion : ""), "@IdMaestra", Literal(!string.IsNullOrEmpty(tr.RFC) ? tr.RFC : "")));
                    sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(tr.RfcEmisorCtaBen) ? tr.RfcEmisorCtaBen : ""), Literal(!string.IsNullOrEmpty(tr.RfcEmisorCtaOrd) ? tr.RfcEmisorCtaOrd : ""), Literal(!string.IsNullOrEmpty(tr.SelloPago) ? tr.SelloPago : "")));
                    sb.Append(string.Format("'{0}','{1}');", Literal(!string.IsNullOrEmpty(tr.TipoCadPago) ? tr.TipoCadPago : ""), Literal(!string.IsNullOrEmpty(tr.TipoCambioP) ? tr.TipoCambioP : "1")));

                    // The payment counter advances once per payment, so several payments in one
                    // Save get consecutive numbers.
                    sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_pago");


                    //Docs relacionados
                    foreach (CLS_DoctoRelacionadoSATInfo dr in tr.Documentos){
                        //$$################ DOCTOS RELACIONADOS
                        sb.AppendLine(string.Format("select @BookId_docto = cve_bloq, @IdDocto = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosDoctoRelacionadoSAT"));
                        // Related documents link to @IdPago, so they must be written inside this
                        // payment's loop, before the next payment's allocation replaces that
                        // value. Documents, like Impuestos, Retenciones and Traslados, are
                        // iterated without null checks.
                        sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TableNameDocsrelacionados));
                        sb.Append(string.Format("{0},{1},{2},", "FolioSAT", "IdDocumentoSAT", "ImpPagadoSAT"));
                        sb.Append(string.Format("{0},{1},{2},", "ImpSaldoAntSAT", "ImpSaldoInsolutoSAT", "MetodoDePagoDRSAT"));
                        sb.Append(string.Format("{0},{1},{2},", "MonedaDRSAT", "NumParcialidadSAT", "OperacionIdSAT"));
                        sb.Append(string.Format("{0},{1})", "SerieSAT", "TipoCambioDRSAT"));
                        sb.AppendLine(string.Format("values(@BookId_docto, @IdDocto,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));

                        // Empty amounts (ImpPagado, ImpSaldoAnt, ImpSaldoInsoluto) default to "0"
                        // and an empty TipoCambioDR to "1". Other empty fields are stored as "".
                        sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(dr.Folio) ? dr.Folio : ""), Literal(!string.IsNullOrEmpty(dr.IdDocumento) ? dr.IdDocumento : ""), Literal(!string.IsNullOrEmpty(dr.ImpPagado) ? dr.ImpPagado : "0")));
                        sb.Append(string.Format("'{0}','{1}','{2}',", Literal(!string.IsNullOrEmpty(dr.ImpSaldoAnt) ? dr.ImpSaldoAnt : "0"), Literal(!string.IsNullOrEmpty(dr.ImpSaldoInsoluto) ? dr.ImpSaldoInsoluto : "0"), Literal(!string.IsNullOrEmpty(dr.MetodoDePagoDR) ? dr.MetodoDePagoDR : "")));
                        sb.Append(string.Format("'{0}','{1}', {2} ,", Literal(!string.IsNullOrEmpty(dr.MonedaDR) ? dr.MonedaDR : ""), Literal(!string.IsNullOrEmpty(dr.NumParcialidad) ? dr.NumParcialidad : ""), "@IdPago"));
                        sb.Append(string.Format("'{0}','{1}');", Literal(!string.IsNullOrEmpty(dr.Serie) ? dr.Serie : ""), Literal(!string.IsNullOrEmpty(dr.TipoCambioDR) ? dr.TipoCambioDR : "1")));

                        sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_docto");
                    }

                    //Impuestos y retenciones
                    foreach (CLS_ImpuestosSATInfo imp in tr.Impuestos){
                        //$$$################ IMPUESTOS
                        sb.AppendLine(string.Format("select @BookId_impuesto = cve_bloq, @IdImpuestoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosImpuestosSAT"));
                        sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TableNamePagosImpuestos));
                        sb.Append(string.Format("{0},{1},{2})", "OperacionIdSAT", "TotalImpuestosRetenidosSAT", "TotalImpuestosTrasladadosSAT"));
                        sb.AppendLine(string.Format("values(@BookId_impuesto, @IdImpuestoPago,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));
                        // The tax row links to @IdPago, and both totals are stored as quoted text,
                        // with "0" when empty.
                        sb.Append(string.Format("{0},'{1}','{2}');", "@IdPago", Literal(!string.IsNullOrEmpty(imp.TotalImpuestosRetenidos) ? imp.TotalImpuestosRetenidos : "0"), Literal(!string.IsNullOrEmpty(imp.TotalImpuestosTrasladados) ? imp.TotalImpuestosTrasladados : "0")));

                        sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_impuesto");

                        //Retenciones
                        foreach (CLS_RetencionSATInfo re in imp.Retenciones){
                            //$$$$################# RETENCIONES
                            sb.AppendLine(string.Format("select @BookId_retencion = cve_bloq, @IdRetencionPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosRetencionSAT"));
                            // Withholdings link to @IdImpuestoPago, so they belong to the tax row
                            // inserted just before them in this loop.
                            sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TableNameRetenciones));
                            sb.Append(string.Format("{0},{1},{2})", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                            sb.AppendLine(string.Format("values(@BookId_retencion, @IdRetencionPago,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));
                            // An empty amount is stored as "0" and an empty tax code as "". Each
                            // withholding advances its own block counter once.
                            sb.Append(string.Format("{0},'{1}','{2}');", "@IdImpuestoPago", Literal(!string.IsNullOrEmpty(re.Importe) ? re.Importe : "0"), Literal(!string.IsNullOrEmpty(re.Impuesto) ? re.Impuesto : "")));

                            sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_retencion");
                        }

                        //traslados
                        foreach (CLS_TrasladoSATInfo tra in imp.Traslados){
                            //$$$$################ TRASLADOS
                            sb.AppendLine(string.Format("select @BookId_traslado = cve_bloq, @IdTrasladoPago = FOL_ACT from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", "ComplementosPagosTrasladoSAT"));
                            // Transfers follow the same pattern under the same tax row, adding the
                            // rate and factor type to the amount and tax code.
                            sb.AppendLine(string.Format("insert into {0}(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,", TableNameTraslados));
                            sb.Append(string.Format("{0},{1},{2},", "OperacionIdSAT", "ImporteSAT", "ImpuestoSAT"));
                            sb.Append(string.Format("{0},{1})", "TasaOCuotaSAT", "TipoFactorSAT"));
                            sb.AppendLine(string.Format("values(@BookId_traslado, @IdTrasladoPago,getdate(),'{0}',1,", GLOBAL.gUsuario.Iniciales));
                            sb.Append(string.Format(" {0} ,'{1}','{2}',", "@IdImpuestoPago", Literal(!string.IsNullOrEmpty(tra.Importe) ? tra.Importe : "0"), Literal(!string.IsNullOrEmpty(tra.Impuesto) ? tra.Impuesto : "")));
                            // An empty TasaOCuota and an empty TipoFactor both default to "0".
                            sb.Append(string.Format("'{0}','{1}');", Literal(!string.IsNullOrEmpty(tra.TasaOCuota) ? tra.TasaOCuota : "0"), Literal(!string.IsNullOrEmpty(tra.TipoFactor) ? tra.TipoFactor : "0")));

                            sb.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_traslado");
                        }
                    }
                }
            }
            #endregion


            // The commit is the last statement inside TRY, so any failure earlier in the batch
            // jumps to CATCH without committing.
            sb.AppendLine("commit tran");
            sb.AppendLine("end try");
            sb.AppendLine("begin catch");
            // On error, the rollback undoes every insert, update, delete and counter increment of
            // this Save. THROW then re-raises the original error, so ExecuteScalar raises an
            // exception instead of returning a value.
            sb.AppendLine("rollback tran;");
            sb.AppendLine("throw;");
            sb.AppendLine("end catch");
            // This select sits after the TRY/CATCH and is reached only when the batch succeeds,
            // because THROW ends it otherwise. It returns the existing or newly allocated master
            // number.
            sb.AppendLine("select @IdMaestra;");

            // ExecuteScalar yields the single value selected last, and Convert.ToInt32 turns it
            // into an int. A numeric(9,0) holds at most 999,999,999, which fits in the int range.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(sb.ToString(), ConnectionString, 999));
        }

        /// <summary>
        /// Texto de un valor para colocarse dentro de una literal de SQL Server entre comillas simples
        /// </summary>
        private static string Literal(object valor)
        {
            // Convert.ToString gives an empty string for a null object. Numbers and dates are
            // turned into text under the current culture.
            string texto = Convert.ToString(valor);
            // Doubling each single quote keeps the value inside one SQL literal: it's becomes
            // it''s. Callers must add the surrounding quotes themselves.
            return texto == null ? "" : texto.Replace("'", "''");
        }

        #endregion
    }
}
