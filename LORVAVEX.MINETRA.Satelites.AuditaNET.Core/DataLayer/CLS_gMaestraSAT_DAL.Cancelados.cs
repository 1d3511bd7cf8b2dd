/*
 * Writes canceled rows into gMaestraSat and records each row's import outcome. It also supplies
 * folio, bulk-load and reporting helpers for related tables. SaveCancelados and Save4 take rows
 * such as those returned by GetComprobanteCancelado. For each row they build one T-SQL batch that
 * either updates the gMaestraSat record matched by UUID or inserts a new one numbered from the
 * active dbconf_bloq folio. They then call UpdateProcessCFDI, so SATProcessCFDI.Imported shows
 * success or failure, and a later GetComprobanteCancelado call returns only the rows that have not
 * yet succeeded. The folio methods read or advance dbconf_bloq.fol_act for a named book, and
 * BulkIns and Updbloq load rows into, or fill zero CVE_BLOQ values in, a table chosen by book and
 * tipo.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using VeldeTix.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : Guardata.Core.DataLayer.CLS_gMaestraDAL
    {
        #region Canceled

        /// <summary>
        /// Handles each row on its own, and each row's batch runs in its own server transaction.
        /// Any error, whether thrown while building the SQL on the client or raised by the batch,
        /// is caught so the loop moves on, and the row is recorded with Imported=0 and the error
        /// text. The table must carry the columns read here and in GetCanceladoParams. A missing
        /// column other than UUID throws inside the try and is recorded the same way. An empty
        /// table does nothing.
        /// </summary>
        public void SaveCancelados(DataTable dtCancelados)
        {
            StringBuilder SbSQLCmd = new StringBuilder();
            CLS_gMaestraInfo MaestraInfo = new CLS_gMaestraInfo() ;
            CLS_LoaderDataSet oLoaderDataSet = new CLS_LoaderDataSet();
            CLS_gMaestraSATFieldNames oFieldNames = new CLS_gMaestraSATFieldNames();

            foreach (DataRow drCancelado in dtCancelados.Rows)
            {
                try
                {
                    // The command text begins afresh for every row. It is cleared before each
                    // row is built.
                    SbSQLCmd.Clear();
                    SbSQLCmd.AppendLine(@"declare @IdMaestra numeric(9,0); declare @Id numeric(9,0); declare @BookId numeric(9,0); declare @IdComprobante numeric(9,0); declare @cve_enc numeric(9,0); ");

                    // The transaction opens before begin try, so the catch block at the end can
                    // roll back everything the batch did for this row.
                    SbSQLCmd.AppendLine(@"begin tran");
                    SbSQLCmd.AppendLine(@"begin try");

                    // When no record matches, the select assigns nothing and @IdMaestra stays
                    // NULL. NULL > 0 is not true, so the else branch inserts. Records with num_doc
                    // of 0 or less are ignored by the filter, so they also lead to an insert.
                    SbSQLCmd.AppendLine(@"select @IdMaestra = isnull(num_doc, 0) from gMaestraSAT where uuidSAT = @UUID and num_doc > 0");
                    SbSQLCmd.AppendLine(@"if (@IdMaestra > 0)");
                    SbSQLCmd.AppendLine(@"begin");

                    // The month comes from FechaEmision, so month 3 gives "Marzo". The same text
                    // is written to Mes in both the update and the insert branch.
                    string MesTexto = GetMonthName(Convert.ToDateTime(drCancelado["FechaEmision"]).Month);

                    SbSQLCmd.AppendLine(@" UPDATE gMaestraSat SET ");
                    // Dates are placed in the SQL text as quoted strings in the format yyyy-MM-dd
                    // H:mm:ss. The hour uses the 24-hour clock without a leading zero, so nine
                    // o'clock is written as 9:00:00.
                    SbSQLCmd.AppendLine(string.Format("{0} = '{1}',", oFieldNames.FechaTimbrado, Convert.ToDateTime(drCancelado["FechaTimbrado"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.FechaFacturacion, Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0} = @EmisorRS,", oFieldNames.RazonSocialEmisor));
                    SbSQLCmd.Append(string.Format("{0} = @ReceptorRS,", oFieldNames.RazonSocialReceptor));
                    SbSQLCmd.Append(string.Format("{0} = @EmisorRFC,", oFieldNames.RFCEmisor));
                    SbSQLCmd.Append(string.Format("{0} = @ReceptorRFC,", oFieldNames.RFCReceptor));
                    SbSQLCmd.Append(string.Format("{0} = @Total,", oFieldNames.Total));
                    SbSQLCmd.Append(string.Format("{0} = @TipoComprobante,", oFieldNames.TipoComprobante));
                    // The grouping id comes from CLS_LoaderDataSet for origin "Proveedores" and
                    // the lowercased TipoComprobante. Its value is written into the SQL text
                    // unquoted.
                    SbSQLCmd.Append(string.Format("{0} = {1},", oFieldNames.AgrupacionId, oLoaderDataSet.GetAgrupacionId("Proveedores", drCancelado["TipoComprobante"].ToString().ToLower())));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.Mes, MesTexto));
                    SbSQLCmd.Append(string.Format("{0} = {1},", oFieldNames.Cancelado, 1));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.Origen, "Proveedores"));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.FechaCancelacion, Convert.ToDateTime(drCancelado["FechaCancelacion"]).ToString("yyyy-MM-dd H:mm:ss")));
                    // FechaCambioEstatus is set only while it is still null, so a record keeps the
                    // time of its first status change across repeated imports.
                    SbSQLCmd.Append(string.Format("{0} = case when {0} is null then '{1}' else {0} end,", oFieldNames.FechaCambioEstatus, DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")));
                    // FHA_CAMBIO and ULTIMOUSR take the client time at build and the initials of
                    // the current user held in gUsuario.
                    SbSQLCmd.Append(string.Format(@"FHA_CAMBIO='{0}', ULTIMOUSR='{1}' ", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), gUsuario.Iniciales));
                    SbSQLCmd.AppendLine(string.Format("WHERE {0} = @IdMaestra", oFieldNames.ID));

                    SbSQLCmd.AppendLine(@"end");
                    SbSQLCmd.AppendLine(@"else");
                    SbSQLCmd.AppendLine(@"begin");

                    // The updlock and holdlock hints keep the active book row of dbconf_bloq
                    // locked until the transaction ends. Two batches running at once therefore
                    // cannot read the same FOL_ACT and give two records the same NUM_DOC. The
                    // folio read here becomes NUM_DOC of the new record, and fol_act is advanced
                    // after the insert. For example, FOL_ACT 120 gives NUM_DOC 120 and leaves
                    // fol_act at 121.
                    SbSQLCmd.AppendLine(string.Format("select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{0}' and estatus = 'A'", BookName));
                    SbSQLCmd.AppendLine("INSERT INTO gMaestraSat ( ");
                    SbSQLCmd.Append(oFieldNames.FechaTimbrado + "," + oFieldNames.RazonSocialEmisor + ",");
                    SbSQLCmd.Append(oFieldNames.RazonSocialReceptor + "," + oFieldNames.RFCEmisor + "," + oFieldNames.RFCReceptor + ",");
                    SbSQLCmd.Append(oFieldNames.Total + "," + oFieldNames.uuid + "," + oFieldNames.TipoComprobante + ",");
                    SbSQLCmd.Append(oFieldNames.Año + "," + oFieldNames.Mes + "," + oFieldNames.Cancelado + ",");
                    SbSQLCmd.Append(oFieldNames.FechaFacturacion + ",");
                    SbSQLCmd.Append(oFieldNames.AgrupacionId + ",");
                    SbSQLCmd.Append(oFieldNames.Origen + ",");
                    SbSQLCmd.Append(oFieldNames.FechaCancelacion + ",");
                    SbSQLCmd.Append(oFieldNames.FechaCambioEstatus + ",");
                    SbSQLCmd.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");
                    SbSQLCmd.AppendLine(")VALUES(");
                    SbSQLCmd.Append(string.Format("'{0}',@EmisorRS,", Convert.ToDateTime(drCancelado["FechaTimbrado"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append("@ReceptorRS,@EmisorRFC,@ReceptorRFC,");
                    SbSQLCmd.Append("@Total, @UUID,@TipoComprobanteMin,");
                    // Año receives the four-digit year of FechaEmision unquoted, and Cancelado
                    // receives the string '1'.
                    SbSQLCmd.Append(string.Format("{0},'{1}','1',", Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy"), MesTexto));
                    SbSQLCmd.Append(string.Format("'{0}',", Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0},", oLoaderDataSet.GetAgrupacionId("Proveedores", drCancelado["TipoComprobante"].ToString())));
                    SbSQLCmd.Append(string.Format("'{0}',", "Proveedores"));
                    SbSQLCmd.Append(string.Format("'{0}',", Convert.ToDateTime(drCancelado["FechaCancelacion"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("'{0}',", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")));
                    // NUMDOCPADRE and BLQPADRE are written as 0, CVE_BLOQ as the book key read
                    // above, and NUM_DOC as the folio held in @IdMaestra.
                    SbSQLCmd.Append(string.Format(@"@BookId,'{0}','{1}',0,0,@IdMaestra", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), gUsuario.Iniciales));
                    SbSQLCmd.AppendLine(")");
                    // The increment runs in the same transaction as the insert, so a rollback
                    // undoes both and the folio is not consumed.
                    SbSQLCmd.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");

                    SbSQLCmd.AppendLine("End");

                    // A failure raised inside the batch is returned as an ErrorMessage row, not as
                    // an exception. Only errors thrown on the client reach the catch below, so
                    // the returned row is checked before the row is marked as imported.
                    SbSQLCmd.AppendLine("SELECT ISNULL(ERROR_MESSAGE(),'') AS ErrorMessage");

                    // A failure at any earlier statement jumps to the catch block, which returns
                    // the error text and rolls back. Otherwise the status row has already been
                    // selected when the commit runs.
                    SbSQLCmd.AppendLine("commit tran");
                    SbSQLCmd.AppendLine("end try");
                    SbSQLCmd.AppendLine("begin catch");
                    SbSQLCmd.AppendLine("SELECT ERROR_MESSAGE() AS ErrorMessage");
                    SbSQLCmd.AppendLine("rollback tran");
                    SbSQLCmd.AppendLine("end catch");
                    // Each @ name used in the batch, other than the variables it declares, must
                    // come from GetCanceladoParams. A new parameter in the SQL therefore needs a
                    // matching entry there.
                    DataTable result = SqlHelper.ExecuteDatatable(SbSQLCmd.ToString(), GetCanceladoParams(drCancelado), ConnectionString, 0);
                    SbSQLCmd.Clear();

                    // A blank ErrorMessage means the batch committed. Any text is rethrown so the
                    // catch below records it against the row.
                    if (result != null && result.Rows.Count > 0 && !string.IsNullOrEmpty(result.Rows[0]["ErrorMessage"].ToString()))
                        throw new Exception(result.Rows[0]["ErrorMessage"].ToString());

                    // The row is marked Imported=1 with "OK" only after its batch has committed.
                    UpdateProcessCFDI(true, "OK".StringLimit(100), drCancelado["UUID"].ToString());
                }
                catch (Exception ex)
                {
                    // If UpdateProcessCFDI throws here, the exception leaves the method and the
                    // remaining rows are not processed.
                    UpdateProcessCFDI(false, ex.Message.StringLimit(100), drCancelado["UUID"].ToString());
                }
            }
        }
        public void Save4(DataTable dtCancelados)
        {
            StringBuilder SbSQLCmd = new StringBuilder();
            CLS_gMaestraInfo MaestraInfo = new CLS_gMaestraInfo();
            CLS_gMaestraSATFieldNames oFieldNames = new CLS_gMaestraSATFieldNames();

            foreach (DataRow drCancelado in dtCancelados.Rows)
            {
                try
                {
                    SbSQLCmd.Clear();
                    SbSQLCmd.AppendLine(@"declare @IdMaestra numeric(9,0); declare @Id numeric(9,0); declare @BookId numeric(9,0); declare @IdComprobante numeric(9,0); declare @cve_enc numeric(9,0); ");

                    SbSQLCmd.AppendLine(@"begin tran");
                    SbSQLCmd.AppendLine(@"begin try");

                    SbSQLCmd.AppendLine(@"select @IdMaestra = isnull(num_doc, 0) from gMaestraSAT where uuidSAT = @UUID and num_doc > 0");
                    SbSQLCmd.AppendLine(@"if (@IdMaestra > 0)");
                    SbSQLCmd.AppendLine(@"begin");

                    string MesTexto = GetMonthName(Convert.ToDateTime(drCancelado["FechaEmision"]).Month);

                    SbSQLCmd.AppendLine(@" UPDATE gMaestraSat SET ");
                    SbSQLCmd.AppendLine(string.Format("{0} = '{1}',", oFieldNames.FechaTimbrado, Convert.ToDateTime(drCancelado["FechaTimbrado"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.FechaFacturacion, Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0} = @EmisorRS,", oFieldNames.RazonSocialEmisor));
                    SbSQLCmd.Append(string.Format("{0} = @ReceptorRS,", oFieldNames.RazonSocialReceptor));
                    SbSQLCmd.Append(string.Format("{0} = @EmisorRFC,", oFieldNames.RFCEmisor));
                    SbSQLCmd.Append(string.Format("{0} = @ReceptorRFC,", oFieldNames.RFCReceptor));
                    SbSQLCmd.Append(string.Format("{0} = @Total,", oFieldNames.Total));
                    SbSQLCmd.Append(string.Format("{0} = @TipoComprobanteMin,", oFieldNames.TipoComprobante));
                    SbSQLCmd.Append(string.Format("{0} = {1},", oFieldNames.AgrupacionId, drCancelado["TipoComprobante"].ToString().ToLower() == "ingreso"?10:12));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.Mes, MesTexto));
                    SbSQLCmd.Append(string.Format("{0} = {1},", oFieldNames.Cancelado, 1));
                    SbSQLCmd.Append(string.Format("{0} = '{1}',", oFieldNames.FechaCancelacion, Convert.ToDateTime(drCancelado["FechaCancelacion"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0} = case when {0} is null then '{1}' else {0} end,", oFieldNames.FechaCambioEstatus, DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format(@"FHA_CAMBIO='{0}', ULTIMOUSR='{1}' ", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), gUsuario.Iniciales));
                    SbSQLCmd.AppendLine(string.Format("WHERE {0} = @IdMaestra", oFieldNames.ID));

                    SbSQLCmd.AppendLine(@"end");
                    SbSQLCmd.AppendLine(@"else");
                    SbSQLCmd.AppendLine(@"begin");

                    SbSQLCmd.AppendLine(string.Format("select @BookId = cve_bloq, @IdMaestra = FOL_ACT from dbconf_bloq with (updlock, holdlock) where des_bloq = '{0}' and estatus = 'A'", BookName));
                    SbSQLCmd.AppendLine("INSERT INTO gMaestraSat ( ");
                    SbSQLCmd.Append(oFieldNames.FechaTimbrado + "," + oFieldNames.RazonSocialEmisor + ",");
                    SbSQLCmd.Append(oFieldNames.RazonSocialReceptor + "," + oFieldNames.RFCEmisor + "," + oFieldNames.RFCReceptor + ",");
                    SbSQLCmd.Append(oFieldNames.Total + "," + oFieldNames.uuid + "," + oFieldNames.TipoComprobante + ",");
                    SbSQLCmd.Append(oFieldNames.Año + "," + oFieldNames.Mes + "," + oFieldNames.Cancelado + ",");
                    SbSQLCmd.Append(oFieldNames.FechaFacturacion + ",");
                    SbSQLCmd.Append(oFieldNames.AgrupacionId + ",");
                    SbSQLCmd.Append(oFieldNames.Origen + ",");
                    SbSQLCmd.Append(oFieldNames.FechaCancelacion + ",");
                    SbSQLCmd.Append(oFieldNames.FechaCambioEstatus + ",");
                    SbSQLCmd.Append("CVE_BLOQ,FHA_ALTA,USUARIO,NUMDOCPADRE,BLQPADRE,NUM_DOC");
                    SbSQLCmd.AppendLine(")VALUES(");
                    SbSQLCmd.Append(string.Format("'{0}',@EmisorRS,", Convert.ToDateTime(drCancelado["FechaTimbrado"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append("@ReceptorRS,@EmisorRFC,@ReceptorRFC,");
                    SbSQLCmd.Append("@Total, @UUID,@TipoComprobanteMin,");
                    SbSQLCmd.Append(string.Format("{0},'{1}','1',", Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy"), MesTexto));
                    SbSQLCmd.Append(string.Format("'{0}',", Convert.ToDateTime(drCancelado["FechaEmision"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("{0},", drCancelado["TipoComprobante"].ToString().ToLower() == "ingreso" ? 10 : 12));

                    SbSQLCmd.Append(string.Format("'{0}',", "Proveedores"));
                    SbSQLCmd.Append(string.Format("'{0}',", Convert.ToDateTime(drCancelado["FechaCancelacion"]).ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format("'{0}',", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss")));
                    SbSQLCmd.Append(string.Format(@"@BookId,'{0}','{1}',0,0,@IdMaestra", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), gUsuario.Iniciales));
                    SbSQLCmd.AppendLine(")");
                    SbSQLCmd.AppendLine("update dbconf_bloq set fol_act = fol_act + 1 where cve_bloq = @BookId");
                    
                    SbSQLCmd.AppendLine("End");

                    SbSQLCmd.AppendLine("SELECT ISNULL(ERROR_MESSAGE(),'') AS ErrorMessage");

                    SbSQLCmd.AppendLine("commit tran");
                    SbSQLCmd.AppendLine("end try");
                    SbSQLCmd.AppendLine("begin catch");
                    SbSQLCmd.AppendLine("SELECT ERROR_MESSAGE() AS ErrorMessage");
                    SbSQLCmd.AppendLine("rollback tran");
                    SbSQLCmd.AppendLine("end catch");
                    DataTable result = SqlHelper.ExecuteDatatable(SbSQLCmd.ToString(), GetCanceladoParams(drCancelado), ConnectionString, 0);
                    SbSQLCmd.Clear();

                    if (result != null && result.Rows.Count > 0 && !string.IsNullOrEmpty(result.Rows[0]["ErrorMessage"].ToString()))
                        throw new Exception(result.Rows[0]["ErrorMessage"].ToString());

                    UpdateProcessCFDI(true, "OK".StringLimit(100), drCancelado["UUID"].ToString());
                }
                catch (Exception ex)
                {
                    UpdateProcessCFDI(false, ex.Message.StringLimit(100), drCancelado["UUID"].ToString());
                }
            }
        }
        /// <summary>
        /// Builds the named parameters used by both batch builders. UUID, names and RFCs go as
        /// strings, and Total goes as the raw column value. TipoComprobante is supplied twice, as
        /// given and lowercased, because the batches refer to both names. A DBNull in a string
        /// column becomes an empty string through ToString.
        /// </summary>
        private Hashtable GetCanceladoParams(DataRow drCancelado)
        {
            Hashtable oparams = new Hashtable();
            oparams.Add("@UUID", drCancelado["UUID"].ToString());
            oparams.Add("@EmisorRS", drCancelado["EmisorRS"].ToString());
            oparams.Add("@ReceptorRS", drCancelado["ReceptorRS"].ToString());
            oparams.Add("@EmisorRFC", drCancelado["EmisorRFC"].ToString());
            oparams.Add("@ReceptorRFC", drCancelado["ReceptorRFC"].ToString());
            oparams.Add("@Total", drCancelado["Total"]);
            oparams.Add("@TipoComprobante", drCancelado["TipoComprobante"].ToString());
            oparams.Add("@TipoComprobanteMin", drCancelado["TipoComprobante"].ToString().ToLower());
            return oparams;
        }
        /// <summary>
        /// Maps 1 to 12 to the Spanish month name written into Mes, so 10 gives "Octubre". Any
        /// other number, such as 0 or 13, gives an empty string.
        /// </summary>
        private string GetMonthName(int MM)
        {
            switch (MM)
            {
                case 1: return "Enero";
                case 2: return "Febrero";
                case 3: return "Marzo";
                case 4: return "Abril";
                case 5: return "Mayo";
                case 6: return "Junio";
                case 7: return "Julio";
                case 8: return "Agosto";
                case 9: return "Septiembre";
                case 10: return "Octubre";
                case 11: return "Noviembre";
                case 12: return "Diciembre";
                default: return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Returns one more than the largest iddet in the table named by the parameter, which hides
        /// the class member of the same name. For iddet values 3, 7 and 41 it returns 42. An empty
        /// table yields no row and returns 1, and a table whose iddet values are all null gives 0 +
        /// 1 = 1. Any error is rethrown as a plain Exception whose message starts with "GetNextId:
        /// ".
        /// </summary>
        public int GetNextId(string BookName)
        {
            try
            {
                string strSelect = string.Format("select top 1 isnull(iddet,0) from {0} order by iddet desc ", BookName);
                object o = SqlHelper.ExecuteScalar(strSelect, ConnectionString, 999);

                if (o == null || o == DBNull.Value)
                {
                    return 1;
                }

                return Convert.ToInt32(o) + 1;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetNextId: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reserves numdoc consecutive folios for the active book and returns the first one. It
        /// reads fol_act, then raises it by numdoc. With fol_act 500 and numdoc 3 it returns 500,
        /// covering folios 500 to 502, and leaves fol_act at 503. A numdoc of 0 reads without
        /// reserving.
        /// </summary>
        public int GetFolio(string BookName, int numdoc)
        {
            string strSQL = "";
            strSQL = "begin tran declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + BookName + "' and estatus = 'A' \r\n" +
            "                   update dbconf_bloq set fol_act = (fol_act + " + numdoc.ToString() + ") where des_bloq = '" + BookName + "' and estatus = 'A' select @fol commit tran";
            return (int)SqlHelper.ExecuteScalar(strSQL, ConnectionString, 999);
        }
        /// <summary>
        /// Makes the same reservation as the overload above, but on the caller's connection and
        /// transaction. The batch's own begin tran and commit nest inside the caller's transaction.
        /// The new fol_act therefore becomes permanent only when the caller commits, and a rollback
        /// by the caller returns the folios.
        /// </summary>
        public int GetFolio(string BookName, int numdoc, ref SqlConnection connection, ref SqlTransaction transaction)
        {
            string strSQL = "";
            strSQL = "begin tran declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + BookName + "' and estatus = 'A' \r\n" +
            "                   update dbconf_bloq set fol_act = (fol_act + " + numdoc.ToString() + ") where des_bloq = '" + BookName + "' and estatus = 'A' select @fol commit tran";
            return (int)SqlHelper.ExecuteScalar(strSQL, connection, transaction);
        }
        /// <summary>
        /// Returns the current fol_act of the active book without changing it. Unlike GetFolio it
        /// reserves nothing, so the same value can still be handed out by a later reservation.
        /// </summary>
        public int GetFolioOnly(string BookName)
        {
            string strSQL = "";
            strSQL = "begin tran declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + BookName + "' and estatus = 'A' \r\n" +
            "                   select @fol commit tran";
            return (int)SqlHelper.ExecuteScalar(strSQL, ConnectionString, 999);
        }
        /// <summary>
        /// Performs the same read as the overload above, on the caller's connection and
        /// transaction, so it sees folio changes the caller has not yet committed.
        /// </summary>
        public int GetFolioOnly(string BookName, ref SqlConnection connection, ref SqlTransaction transaction)
        {
            string strSQL = "";
            strSQL = "begin tran declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + BookName + "' and estatus = 'A' \r\n" +
            "                   select @fol commit tran";
            return (int)SqlHelper.ExecuteScalar(strSQL, connection, transaction);
        }

        /// <summary>
        /// Loads every row of dt into one table. Tipo "1" resolves the book's header table, "2" its
        /// detail table, and any other value uses BookName itself as the table name. No column
        /// mappings are set, so SqlBulkCopy matches columns by position and dt's columns must
        /// follow the destination table's order. Rows go in batches of 300 with a timeout of 9999
        /// seconds.
        /// </summary>
        public void BulkIns(string BookName, string tipo, DataTable dt)
        {
            CLS_MAESTRA oCLS_MAESTRA = new CLS_MAESTRA();
            string DBTableName = "";
            switch (tipo)
            {
                case "1":
                    DBTableName = oCLS_MAESTRA.GetHeaderTableName(BookName);
                    break;

                case "2":
                    DBTableName = oCLS_MAESTRA.GetDetailTableName(BookName);
                    break;

                case "3":
                    DBTableName = BookName;
                    break;

                default:
                    DBTableName = BookName;
                    break;
            }
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConnectionString))
            {
                bulkCopy.DestinationTableName = DBTableName;
                bulkCopy.BatchSize = 300;
                bulkCopy.BulkCopyTimeout = 9999;
                bulkCopy.WriteToServer(dt);
                bulkCopy.Close();
            }
        }
        /// <summary>
        /// Resolves the table the same way as BulkIns. It then sets CVE_BLOQ to the active book key
        /// of BookName on each row where CVE_BLOQ is still 0, so rows that already carry a key are
        /// left alone and a second run changes nothing. For gRecibosSAT the same batch also fills
        /// ComprobanteBookIdSAT, where it is 0, with the active key of the gComprobanteSATENC book.
        /// </summary>
        public void Updbloq(string BookName, string tipo)
        {
            CLS_MAESTRA oCLS_MAESTRA = new CLS_MAESTRA();
            string DBTableName = "";
            switch (tipo)
            {
                case "1":
                    DBTableName = oCLS_MAESTRA.GetHeaderTableName(BookName);
                    break;

                case "2":
                    DBTableName = oCLS_MAESTRA.GetDetailTableName(BookName);
                    break;

                case "3":
                    DBTableName = BookName;
                    break;

                default:
                    DBTableName = BookName;
                    break;
            }
            string strUpdate = "";
            strUpdate = "update " + DBTableName + " set CVE_BLOQ = (SELECT TOP 1 CVE_BLOQ FROM dbconf_bloq where des_bloq = '" + BookName + "' and estatus = 'A') where CVE_BLOQ = 0";

            if (BookName == "gRecibosSAT")
            {
                strUpdate += " update " + DBTableName + " set ComprobanteBookIdSAT = (SELECT TOP 1 CVE_BLOQ FROM dbconf_bloq where des_bloq = 'gComprobanteSATENC' and estatus = 'A') where ComprobanteBookIdSAT = 0";
            }
            SqlHelper.ExecuteScalar(strUpdate, ConnectionString, 999);
        }

        /// <summary>
        /// Cuts value to at most maxLength characters, so ("abcdef", 4) gives "abcd". Null and
        /// empty strings are returned unchanged. A negative maxLength makes Substring throw for any
        /// non-empty value.
        /// </summary>
        public string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// An error from the statement goes to the caller.
        /// </summary>
        public void ExecImport(string sql)
        {
            // The statement's scalar result is discarded. An error is rethrown as a plain
            // Exception whose message starts with "ExecImport: ".
            try
            {
                SqlHelper.ExecuteScalar(sql, ConnectionString, 999);
            }
            catch (System.Exception ex)
            {
                throw new Exception(string.Format("ExecImport: {0}", ex.Message));
            }
        }

        #region Importaciones
        /// <summary>
        /// Returns the session's rows from SATProcessCanc whose SATProcessCFDI row with the same
        /// UUID is not marked Imported=1. A CFDI row whose Imported is NULL also drops out, since
        /// NULL&lt;&gt;1 is not true. Rows are marked 1 only after a successful save, so a repeat
        /// call for the session returns only rows still pending or failed.
        /// </summary>
        public DataTable GetComprobanteCancelado(int SessionId)
        {
            string strL = string.Empty;
            DataTable dt = new DataTable();
            strL = string.Format("Select Canc.* from SATProcessCanc Canc inner join SATProcessCFDI Cfdi on Canc.UUID = Cfdi.UUID Where Canc.SessionId = {0} and Cfdi.Imported<>1"
                , SessionId);

            dt = SqlHelper.ExecuteDatatable(strL, ConnectionString);

            if (dt != null && dt.Rows.Count > 0)
                return dt;

            return dt;
        }

        /// <summary>
        /// Sets Imported to 1 or 0 on the SATProcessCFDI rows with the given UUID. It also appends
        /// "|Importado:" plus the message to URL, so repeated calls build up a trail such as
        /// "|Importado:OK". A null message or UUID is sent as an empty string. An error inside the
        /// batch is rolled back in the CATCH block and is not raised to the caller.
        /// </summary>
        public void UpdateProcessCFDI(bool EstatusImportacion, string Mensaje, string UUIDACT)
        {
            string strL = string.Empty;

            strL += string.Format(@"BEGIN TRY {0}", "\n");
            strL += string.Format(@"  BEGIN TRANSACTION {0}", "\n");
            strL += string.Format("    UPDATE {0} SET Imported={1}, URL=(URL + '|Importado:' + @Mensaje) where UUID=@UUID {2}", "SATProcessCFDI",
                EstatusImportacion ? 1 : 0, "\n");
            strL += string.Format("  COMMIT TRANSACTION {0}", "\n");
            strL += string.Format("END TRY {0}", "\n");
            strL += string.Format("BEGIN CATCH {0}", "\n");
            strL += string.Format(@"  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
            strL += string.Format("END CATCH {0}", "\n");

            Hashtable oparams = new Hashtable();
            oparams.Add("@Mensaje", Mensaje ?? string.Empty);
            oparams.Add("@UUID", UUIDACT ?? string.Empty);

            SqlHelper.ExecuteDatatable(strL, oparams, ConnectionString, 0);
        }

        #endregion

        /// <summary>
        /// Runs the scr_CorreccionPagosId script from the project resources. The start and end
        /// dates are passed as text in MM/dd/yyyy form. It returns true when the script runs
        /// without an exception, and false on any exception, which is not rethrown.
        /// </summary>
        public bool UpdatePaymentId(DateTime FhaIni, DateTime FhaFin)
        {
            try
            {
                string strSQL;
                Hashtable oparams;
                bool Resul = false;
                bool ResultCal = false;
                

                strSQL = Properties.Resources.scr_CorreccionPagosId;
                oparams = new Hashtable();

                oparams.Add("@FHA_ALTA_INIPARAM", FhaIni.ToString("MM/dd/yyyy"));
                oparams.Add("@FHA_ALTA_FINPARAM", FhaFin.ToString("MM/dd/yyyy"));
                SqlHelper.ExecuteDatatable(strSQL, oparams, ConnectionString, 0);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Calls the stored procedure usp_RPT_Guardata_ResumenAnualPagos with the year, origin,
        /// payment date text and the current user's initials. It runs on
        /// CONFIG.SystemConnectionString, not on the ConnectionString used by the other methods.
        /// </summary>
        public DataTable GetResumenAnualPagosG(int Anio, string Origen, string FechaPago)
        {
            Hashtable oparams = new Hashtable();
            oparams.Add("@Anio", Anio);
            oparams.Add("@Origen", Origen);
            oparams.Add("@Iniciales", gUsuario.Iniciales);
            oparams.Add("@FechaPago", FechaPago);

            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_Guardata_ResumenAnualPagos", oparams, CONFIG.SystemConnectionString);
        }
        /// <summary>
        /// Returns Folio, Serie and IdDocumento of the related documents linked, through the
        /// payment table, to the record with the given UUID, plus an empty Mensaje column. Both
        /// joins are left outer. A record with no payments or no related documents therefore still
        /// gives one row with nulls, while an unknown UUID gives no rows.
        /// </summary>
        public DataTable GetFacturasPagosGeneric(int satellite, string UUID, CLS_Pago.FieldNames FieldsPagosPago, CLS_DoctoRelacionado.FieldNames FieldsDocRel, CLS_gMaestraInfo.FieldNames FieldsMaestra)
        {
            DataTable dt;

            CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };

            string TablaPrincipal = string.Empty;
            string TablaPagos = string.Empty;
            string TablaDoctosRelacionados = string.Empty;

            //Satelite es 0 si es gMaestra normal, > 0 quiere decir que es Pagos de una Satelite
            if (satellite == 0)
            {
                TablaPrincipal =  CLS_MAESTRA.GetHeaderTableName("gMaestra");
                TablaPagos = CLS_MAESTRA.GetHeaderTableName("ComplementosPagosPago");
                TablaDoctosRelacionados = CLS_MAESTRA.GetHeaderTableName("ComplementosPagosDoctoRelacionado");
            }
            else
            {
                // In the satellite case the main table comes from the class's BookName. The
                // payment tables come from the names with "SAT" appended, for example
                // "ComplementosPagosPagoSAT".
                TablaPrincipal = CLS_MAESTRA.GetHeaderTableName(BookName);
                TablaPagos = CLS_MAESTRA.GetHeaderTableName($"{"ComplementosPagosPago"}SAT");
                TablaDoctosRelacionados = CLS_MAESTRA.GetHeaderTableName($"{"ComplementosPagosDoctoRelacionado"}SAT");
            }

            StringBuilder sbComm = new StringBuilder();
            sbComm.AppendLine($"select DR.{FieldsDocRel.Folio} as Folio , dr.{FieldsDocRel.Serie} as Serie , dr.{FieldsDocRel.IdDocumento} as IdDocumento,'' as Mensaje  from {TablaPrincipal} MG");
            sbComm.AppendLine($"left outer join {TablaPagos} PP on PP.{FieldsPagosPago.OperacionId} = MG.NUM_DOC ");
            sbComm.AppendLine($"left outer join {TablaDoctosRelacionados} DR on DR.{FieldsDocRel.OperacionId} = PP.NUM_DOC ");
            // Single quotes in the UUID are doubled before it goes into the text, so ab'c becomes
            // ab''c. A null UUID is written as an empty string and matches only an empty uuid.
            sbComm.AppendLine($"where MG.{FieldsMaestra.uuid} ='{UUID?.Replace("'", "''")}'");

            dt = SqlHelper.ExecuteDatatable(sbComm.ToString(), ConnectionString);

            return dt;
        }
        /// <summary>
        /// Gives each product still keyed 'Sin clasificar' the key "SC_" plus the NUM_DOC of a
        /// product with the same DESCRIPCION and NUM_DOC above 0. For example, NUM_DOC 57 gives
        /// "SC_57". It then copies the product key by description onto detail lines of
        /// gComprobanteSATENC that still hold 'Sin clasificar'. It returns false on any exception.
        /// </summary>
        public bool SetCodeToProduct()
        {
            try
            {
                CLS_MAESTRA oCLS_MAESTRA = new CLS_MAESTRA();
                string eProduct = oCLS_MAESTRA.GetHeaderTableName("eProduct");
                string gComprobanteSATDET = oCLS_MAESTRA.GetDetailTableName("gComprobanteSATENC");

                StringBuilder sbComm = new StringBuilder();
                sbComm.AppendLine($"UPDATE {eProduct}");
                sbComm.AppendLine($"SET CLAVE = 'SC_' + CAST( NUEVASCLAVES.NUEVACLAVE AS NVARCHAR(100))");
                sbComm.AppendLine($"FROM {eProduct} P, (SELECT NC.DESCRIPCION, NC.NUM_DOC AS NUEVACLAVE FROM {eProduct} NC WHERE NC.NUM_DOC>0 ) NUEVASCLAVES"); 
                sbComm.AppendLine($"WHERE P.DESCRIPCION = NUEVASCLAVES.DESCRIPCION AND P.CLAVE='Sin clasificar';");

                //AFECTA TODOS LOS CLaves modificadas
                sbComm.AppendLine($"UPDATE {gComprobanteSATDET}");
                // This statement runs after the product update in the same batch, so detail lines
                // pick up the keys just assigned. Lines whose product is still 'Sin clasificar'
                // receive that same value again.
                sbComm.AppendLine($"SET {gComprobanteSATDET}.NOIDENTIFICACION = P.CLAVE ");
                sbComm.AppendLine($"FROM {gComprobanteSATDET} CD, {eProduct} P WHERE CD.DESCRIPCION=P.DESCRIPCION AND CD.NOIDENTIFICACION='Sin clasificar';");

                SqlHelper.ExecuteNonQuery(sbComm.ToString(), ConnectionString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
