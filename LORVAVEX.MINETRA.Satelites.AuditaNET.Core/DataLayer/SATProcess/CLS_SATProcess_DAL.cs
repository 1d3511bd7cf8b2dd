using System;
using VeldeTix.EntityObjects;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using System.Reflection;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess
{
    /// <summary>
    /// Data access for download and import runs. It reads and writes the process, CFDI and
    /// cancellation working tables, and builds the in-memory "books" that are bulk-copied into the
    /// invoice tables.
    /// </summary>
    public class CLS_SATProcess_DAL
    {
        public const string ProcessTableName = "SATProcess";    //Related class--> CLS_SATProcess_DAL.cs
        public const string CANCTableName = "SATProcessCANC";   //Related class--> CLS_SATProcess_DAL.cs
        public const string CFDITableName = "SATProcessCFDI";   //Related class--> CLS_SATProcess_DAL.cs

        public string ConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// Loads a single process row by id. Returns null when no row matches, so callers that
        /// dereference the result must handle that case.
        /// </summary>
        public static CLS_SATProcess_Info GetEntiyObject(int Id)
        {
            string sql = string.Format("select top 1 * from {0} where ProcessId={1}", ProcessTableName, Id);
            DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
            if (dt != null && dt.Rows.Count > 0)
                return GetEntiyObject(dt.Rows[0]);
            return null;
        }

        /// <summary>
        /// Maps one process row to an entity. Null columns become 0, false, an empty string or
        /// today's date, so a missing date cannot be told apart from today.
        /// </summary>
        public static CLS_SATProcess_Info GetEntiyObject(DataRow rw)
        {
            CLS_SATProcess_Info SATProcess = new CLS_SATProcess_Info();
            SATProcess.Id = rw["ProcessId"] != DBNull.Value ? Convert.ToInt32(rw["ProcessId"].ToString()) : 0;
            SATProcess.ProcessUser = rw["ProcessUser"] != DBNull.Value ? rw["ProcessUser"].ToString() : string.Empty;
            SATProcess.InitialDate = rw["InitialDate"] != DBNull.Value ? Convert.ToDateTime(rw["InitialDate"].ToString()) : DateTime.Today;
            SATProcess.FinalDate = rw["FinalDate"] != DBNull.Value ? Convert.ToDateTime(rw["FinalDate"].ToString()) : DateTime.Today;
            SATProcess.StartOn = rw["StartOn"] != DBNull.Value ? Convert.ToDateTime(rw["StartOn"].ToString()) : DateTime.Today;
            SATProcess.EndOn = rw["EndOn"] != DBNull.Value ? Convert.ToDateTime(rw["EndOn"].ToString()) : DateTime.Today;
            SATProcess.SaveInvoice = rw["SaveInvoice"] != DBNull.Value ? Convert.ToBoolean(rw["SaveInvoice"]) : false;
            SATProcess.SaveReceived = rw["SaveReceived"] != DBNull.Value ? Convert.ToBoolean(rw["SaveReceived"]) : false;
            SATProcess.Complement = rw["Complement"] != DBNull.Value ? rw["Complement"].ToString() : string.Empty;
            SATProcess.SearchFinished = rw["SearchFinished"] != DBNull.Value ? Convert.ToBoolean(rw["SearchFinished"]) : false;
            SATProcess.DownloadFinished = rw["DownloadFinished"] != DBNull.Value ? Convert.ToBoolean(rw["DownloadFinished"]) : false;
            SATProcess.ImportFinished = rw["ImportFinished"] != DBNull.Value ? Convert.ToBoolean(rw["ImportFinished"]) : false;
            SATProcess.ImportFinished2 = rw["ImportFinished2"] != DBNull.Value ? Convert.ToBoolean(rw["ImportFinished2"]) : false;
            SATProcess.AmountFind = rw["AmountFind"] != DBNull.Value ? Convert.ToInt32(rw["AmountFind"].ToString()) : 0;
            SATProcess.AmountDownload = rw["AmountDownload"] != DBNull.Value ? Convert.ToInt32(rw["AmountDownload"].ToString()) : 0;
            SATProcess.AmountImport = rw["AmountImport"] != DBNull.Value ? Convert.ToInt32(rw["AmountImport"].ToString()) : 0;
            SATProcess.Overwrite = rw["Overwrite"] != DBNull.Value ? Convert.ToBoolean(rw["Overwrite"]) : false;
            SATProcess.ImportClients = rw["ImportClients"] != DBNull.Value ? Convert.ToBoolean(rw["ImportClients"]) : false;
            SATProcess.ImportSuppliers = rw["ImportSuppliers"] != DBNull.Value ? Convert.ToBoolean(rw["ImportSuppliers"]) : false;
            SATProcess.ImportEmployes = rw["ImportEmployes"] != DBNull.Value ? Convert.ToBoolean(rw["ImportEmployes"]) : false;
            SATProcess.ImportProducts = rw["ImportProducts"] != DBNull.Value ? Convert.ToBoolean(rw["ImportProducts"]) : false;
            SATProcess.ImportSuplierProduct = rw["ImportSuplierProduct"] != DBNull.Value ? Convert.ToBoolean(rw["ImportSuplierProduct"]) : false;
            SATProcess.ImportEmployesProduct = rw["ImportEmployesProduct"] != DBNull.Value ? Convert.ToBoolean(rw["ImportEmployesProduct"]) : false;
            SATProcess.Cookie = rw["Cookie"] != DBNull.Value ? rw["Cookie"].ToString() : string.Empty;
            SATProcess.KeepFiles = rw["KeepFiles"] != DBNull.Value ? Convert.ToBoolean(rw["KeepFiles"]) : false;
            SATProcess.RetryImport = rw["RetryImport"] != DBNull.Value ? Convert.ToInt32(rw["RetryImport"].ToString()) : 0;
            SATProcess.RetryImportReceived = rw["RetryImportReceived"] != DBNull.Value ? Convert.ToInt32(rw["RetryImportReceived"].ToString()) : 0;
            return SATProcess;
        }

        /// <summary>
        /// A run can be retried when its issued-invoice side has retries left, or failing that its
        /// received-invoice side. SaveInvoice is checked first, so the received counter matters
        /// only when the issued branch does not already return true.
        /// </summary>
        public static bool CanRetryProcess(int id)
        {
            CLS_SATProcess_Info proc = GetEntiyObject(id);
            if (proc.SaveInvoice && proc.RetryImport > 0)
                return true;
            else if (proc.SaveReceived && proc.RetryImportReceived > 0)
                return true;
            else
                return false;
        }
        #region Manejo de Working Tables
        /// <summary>
        /// Bulk-copies downloaded CFDI entries into the working table on the book connection. Any
        /// failure is passed on to the caller.
        /// </summary>
        public static void InsertCFDI(System.Data.DataTable dt)
        {
            using (SqlBulkCopy bulk = new SqlBulkCopy(GLOBAL.CONFIG.CONN_STRING_BOOK))
            {
                try
                {
                    bulk.DestinationTableName = CFDITableName;
                    bulk.WriteToServer(dt);
                    bulk.Close();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Bulk-copies cancellation entries into the cancellation working table. Every exception,
        /// SqlException included, reaches the caller.
        /// </summary>
        public static void InsertCANC(System.Data.DataTable dt)
        {
            using (SqlBulkCopy bulk = new SqlBulkCopy(GLOBAL.CONFIG.CONN_STRING_BOOK))
            {
                try
                {
                    bulk.DestinationTableName = CANCTableName;
                    bulk.WriteToServer(dt);
                    bulk.Close();
                }
                catch (SqlException ex)
                {
                    throw;
                }
            }
        }
        #endregion

        #region Manejo de Procesos
        /// <summary>
        /// Builds the insert by reflecting over the entity's public properties in the order the
        /// type reports them. Returns the new ProcessId, or 0 when anything fails.
        /// </summary>
        public static int InsertProcess(CLS_SATProcess_Info SATProcess)
        {
            try
            {
                PropertyInfo[] properties = GetProperties(SATProcess);
                if (properties == null)
                    return 0;
                string columns = string.Empty;
                string values = string.Empty;
                foreach (PropertyInfo property in properties)
                {
                    // Id is the identity column and gets its value from the server, so it must not
                    // appear in the column list.
                    if (property.Name == "Id") { continue; }
                    columns += string.Format("{0},", property.Name);
                    // Dates are written with a 24-hour pattern and no zero padding on the hour,
                    // for example 2021-03-05 7:04:09.
                    if (property.PropertyType == typeof(System.DateTime))
                        values += string.Format("'{0}',", ((DateTime)property.GetValue(SATProcess, null)).ToString("yyyy-MM-dd H:mm:ss"));
                    if (property.PropertyType == typeof(System.String))
                        values += string.Format("'{0}',", EscapeSqlText((string)property.GetValue(SATProcess, null)));
                    // Booleans go in as bit literals, 1 or 0, so the text does not depend on the
                    // server's handling of the words TRUE and FALSE.
                    if (property.PropertyType == typeof(System.Boolean))
                        values += string.Format("{0},", property.GetValue(SATProcess, null).ToString().ToUpper() == "TRUE" ? "1" : "0");
                    if (property.PropertyType == typeof(System.Int32))
                        values += string.Format("{0},", property.GetValue(SATProcess, null));
                }
                // Both lists end with a trailing comma from the loop, which is cut here. For
                // example "A,B," becomes "A,B".
                columns = columns.Substring(0, columns.Length - 1);
                values = values.Substring(0, values.Length - 1);
                string sql = string.Format("insert into {0} ({1}) values ({2});", ProcessTableName, columns, values);
                // @@identity runs in the same batch, so the id comes back in the first cell of the
                // result table.
                sql += string.Format("select @@identity;", ProcessTableName, columns, values);
                DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                return Convert.ToInt32(dt.Rows[0][0].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes a table through a connection the caller supplies and does not close it. Returns
        /// an empty string on success or when there is nothing to do, and the error text otherwise.
        /// </summary>
        public static string InsertTable(DataTable dt, string DestinationTable, ref SqlConnection connection)
        {
            if (dt == null)
                return string.Empty;
            if (string.IsNullOrEmpty(DestinationTable))
                return string.Empty;
            using (SqlBulkCopy bulk = new SqlBulkCopy(connection))
            {
                try
                {
                    bulk.DestinationTableName = DestinationTable;
                    bulk.WriteToServer(dt);
                    bulk.Close();
                }
                catch (Exception exc)
                {
                    return exc.Message;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores the session cookie on the process and returns that process's current Comments in
        /// the same batch. The empty string covers both a null value and any failure.
        /// </summary>
        public static string SetCookieToProcces(int ProccesId, string cookie)
        {
            try
            {
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {1} set Cookie = '{3}' where ProcessId = {2}; {0}",
                            "\n", ProcessTableName, ProccesId, EscapeSqlText(cookie));
                // This select runs inside the transaction, so the Comments read here are from the
                // same state the cookie update saw.
                sql += string.Format("    select Comments from {0} where ProcessId = {1};", ProcessTableName, ProccesId);
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                // On error the batch returns a row with only a Value column. That row has no
                // Comments column, so indexing it throws and the outer catch returns an empty
                // string.
                sql += string.Format("  select 0 as Value {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                if (dt != null && dt.Rows.Count > 0)
                    return dt.Rows[0]["Comments"] == DBNull.Value ? string.Empty : dt.Rows[0]["Comments"].ToString();
                return string.Empty;
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetCookieToProcces: {0}", exc.Message);
                Console.WriteLine(Mssg);
                return string.Empty;
            }
        }

        /// <summary>
        /// Marks the search phase as done and stores a comment cut to 100 characters with a
        /// trailing "...". Returns true only when the batch reaches "select 1".
        /// </summary>
        public static bool SetFinishSearchToProcces(int ProccesId, string comments)
        {
            try
            {
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {1} set SearchFinished = 1, Comments='{3}' where ProcessId = {2} {0}",
                            "\n", ProcessTableName, ProccesId, EscapeSqlText(Funciones.StringLimit(comments, 100, "...")));
                sql += string.Format("    select 1 as Value {0}", "\n");
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("  select 0 as Value {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetProccesAsDownloadFinished: {0}", exc.Message);
                Console.WriteLine(Mssg);
                return false;
            }
        }

        /// <summary>
        /// Stamps the end time and recounts found, downloaded and imported entries from the CFDI
        /// table for this session. The counters therefore reflect the table at the moment this
        /// runs, not running totals.
        /// </summary>
        public static bool SetEndTimeToProcces(int ProccesId, DateTime EndTime)
        {
            try
            {
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {0} set {0}.EndOn = '{2}', {1}", ProcessTableName, "\n", EndTime.ToString("yyyy-MM-dd HH:mm:ss"));
                // SessionId in the CFDI table holds the ProcessId. An entry with Downloaded=0
                // still counts as found.
                sql += string.Format("    {0}.AmountFind=(select count(p.SessionId) from {3} p where p.SessionId={1}),{2}", ProcessTableName, ProccesId, "\n", CFDITableName);
                sql += string.Format("    {0}.AmountDownload=(select count(p.SessionId) from {3} p where p.SessionId={1} and p.Downloaded=1),{2}", ProcessTableName, ProccesId, "\n", CFDITableName);
                sql += string.Format("    {0}.AmountImport=(select count(p.SessionId) from {3} p where p.SessionId={1} and p.Imported=1){2}", ProcessTableName, ProccesId, "\n", CFDITableName);
                sql += string.Format("    where {0}.ProcessId = {1}; {2}", ProcessTableName, ProccesId, "\n");
                sql += string.Format("    select 1 as Value {0}", "\n");
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("  select 0 as Value {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetProccesAsDownloadFinished: {0}", exc.Message);
                Console.WriteLine(Mssg);
                return false;
            }
        }

        /// <summary>
        /// Replaces Comments with the given message cut to 400 characters. It does not append.
        /// </summary>
        public static bool AddMssgToProcess(int ProccesId, string Mssg)
        {
            try
            {
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {1} set Comments='{3}' where ProcessId = {2} {0}",
                            "\n", ProcessTableName, ProccesId, EscapeSqlText(Funciones.StringLimit(Mssg, 400, "...")));
                sql += string.Format("    select 1 as Value {0}", "\n");
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("  select 0 as Value {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string function = string.Format("AddMssgToProcess: {0}", exc.Message);
                Console.WriteLine(function);
                return false;
            }
        }

        /// <summary>
        /// True only when the search, download and issued-import flags are all set. The
        /// received-import flag, ImportFinished2, is not part of this check.
        /// </summary>
        public static bool CanLaunchResult(int ProccesId)
        {
            try
            {
                string sql = string.Format("select count(ProcessId) AS [id] from {0} where ProcessId={1} AND SearchFinished=1 AND DownloadFinished=1 AND ImportFinished=1", ProcessTableName, ProccesId);
                // count() returns an int, so the direct cast holds. Any error, including a missing
                // row, yields false.
                int cuantos = (int)SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                return cuantos > 0;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        public static bool IsDownloadFinished(int ProccesId)
        {
            try
            {
                string sql = string.Format("select count(ProcessId) AS [id] from {0} where ProcessId={1} AND DownloadFinished=1;", ProcessTableName, ProccesId);
                int cuantos = (int)SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                return cuantos > 0;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        public static bool IsImportFinished(int ProccesId)
        {
            try
            {
                string sql = string.Format("select count(ProcessId) AS [id] from {0} where ProcessId={1} AND ImportFinished=1;", ProcessTableName, ProccesId);
                int cuantos = (int)SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                return cuantos > 0;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// ImportFinished2 tracks the received-invoice import. ImportFinished tracks the issued
        /// one.
        /// </summary>
        public static bool IsImportReceivedFinished(int ProccesId)
        {
            try
            {
                string sql = string.Format("select count(ProcessId) AS [id] from {0} where ProcessId={1} AND ImportFinished2=1;", ProcessTableName, ProccesId);
                int cuantos = (int)SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                return cuantos > 0;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        public static string GetCommentsProcess(int ProcessId)
        {
            string Mssg = string.Empty;
            try
            {
                string sql = string.Format("select comments from {0} where ProcessId={1};", ProcessTableName, ProcessId);
                var dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                if (dt != null && dt.Rows.Count > 0)
                    Mssg = dt.Rows[0]["comments"] != DBNull.Value ? dt.Rows[0]["comments"].ToString() : string.Empty;
                return Mssg;
            }
            catch (Exception exc)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the three completion flags as one row, an empty table when the id is unknown, or
        /// null on error.
        /// </summary>
        public static DataTable GetFinishStatus(int ProccesId)
        {
            try
            {
                string sql = string.Format("select DownloadFinished, ImportFinished, ImportFinished2 from {0} where ProcessId={1};", ProcessTableName, ProccesId);
                return SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes "Descargado:" plus the status into URL for entries not yet flagged Downloaded. An
        /// empty UUID applies the write to every such entry in the session.
        /// </summary>
        public static bool SetCFDIStatus(int SessionId, string UUID, string Status)
        {
            try
            {
                string filtrarUUID = string.Empty;
                if (!string.IsNullOrEmpty(UUID))
                    filtrarUUID = string.Format("and UUID = '{0}'", EscapeSqlText(UUID));
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {1} set URL = 'Descargado:{4}' where SessionId = {2} and Downloaded <> 1 {3} {0}",
                            "\n", CFDITableName, SessionId, filtrarUUID, EscapeSqlText(Status));
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                // ExecuteNonQuery reports affected rows, so zero matches give false even though
                // nothing failed.
                return Convert.ToBoolean(SqlHelper.ExecuteNonQuery(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetCFDIAsDownloaded: {0}", exc.Message);
                Console.WriteLine(Mssg);
                return false;
            }
        }

        private static PropertyInfo[] GetProperties(CLS_SATProcess_Info SATProcess)
        {
            try
            {
                Type myObjectType = null;
                PropertyInfo[] myPropertyInfo = null;
                myObjectType = SATProcess.GetType();
                myPropertyInfo = myObjectType.GetProperties();
                return myPropertyInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a T-SQL string literal. Null passes
        /// through as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into a quoted IN list. Values may come quoted or bare. For
        /// example " 'A', B " becomes 'A','B', and a value O'X becomes 'O''X'.
        /// </summary>
        private static string QuoteUUIDList(string UUIDs)
        {
            List<string> items = new List<string>();
            foreach (string item in UUIDs.Split(','))
            {
                string value = item.Trim();
                // Only one pair of surrounding quotes is removed. The length check keeps a lone
                // "'" from being treated as both the opening and closing quote.
                if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                    value = value.Substring(1, value.Length - 2);
                items.Add(string.Format("'{0}'", EscapeSqlText(value)));
            }
            return string.Join(",", items);
        }
        #endregion

        #region Metodos para SAT
        /// <summary>
        /// One staging table per destination. BookName is the lookup key that BuildDataSATBooks and
        /// InsertBooksSAT use.
        /// </summary>
        public struct SATBooks
        {
            public string BookName;
            public DataTable DataContent;
            public int GenericNumDoc;
            public int CurrentNumDoc;
            public int NextNumDoc;
        }

        public List<SATBooks> BooksList { get; set; }

        /// <summary>
        /// Until InsertBooksSAT runs, these Id counters are offsets relative to the batch.
        /// InsertBooksSAT then adds the folio base to every stored offset.
        /// </summary>
        public int IdMaestra { get; set; }
        public int IdComprobante { get; set; }
        public int IdImpuestoTras { get; set; }
        public int IdImpuestoRet { get; set; }
        public int IdPago { get; set; }
        public int IdPagoDocto { get; set; }
        public int IdPagoImpuesto { get; set; }
        public int IdPagoTras { get; set; }
        public int IdPagoRet { get; set; }
        public int IdRecibo { get; set; }
        public int IdBitacora { get; set; }
        public int IdComercioExteriorSAT { get; set; }
        public int IdComercioExteriorMercanciaSAT { get; set; }
        public int IdMercanciaDescripcionEspecificaSAT { get; set; }
        public int IdImpuestoProducto { get; set; }
        public int IdDetalleComprobante { get; set; }
        public int IdnumOrden { get; set; }
        public int IdValesDeDespensa { get; set; }
        public int IdValesDeDespensaDET { get; set; }

        /// <summary>
        /// Block keys written into CVE_BLOQ for each destination table.
        /// </summary>
        public int Cve_Maestra { get; set; }
        public int Cve_Comprobante { get; set; }
        public int Cve_ImpuestoTras { get; set; }
        public int Cve_ImpuestoRet { get; set; }
        public int Cve_Pago { get; set; }
        public int Cve_PagoDocto { get; set; }
        public int Cve_PagoImpuesto { get; set; }
        public int Cve_PagoTras { get; set; }
        public int Cve_PagoRet { get; set; }
        public int Cve_Recibo { get; set; }
        public int Cve_Bitacora { get; set; }
        public int Cve_ComercioExteriorSAT { get; set; }
        public int Cve_ComercioExteriorMercanciaSAT { get; set; }
        public int Cve_MercanciaDescripcionEspecificaSAT { get; set; }
        public int Cve_ImpuestoProducto { get; set; }
        public int Cve_numOrden { get; set; }
        public int Cve_ValesDeDespensa { get; set; }
        public int Cve_ValesDeDespensaDET { get; set; }

        public string MaestraTableName { get; set; }
        public string ComprobanteTableName { get; set; }
        public string ComprobanteDETTableName { get; set; }
        public string ImpuestoTrasTableName { get; set; }
        public string ImpuestoRetTableName { get; set; }
        public string PagoTableName { get; set; }
        public string PagoDoctoTableName { get; set; }
        public string PagoImpuestoTableName { get; set; }
        public string PagoTrasTableName { get; set; }
        public string PagoRetTableName { get; set; }
        public string ReciboTableName { get; set; }
        public string BitacoraTableName { get; set; }
        public string ComercioExteriorSATTableName { get; set; }
        public string ComercioExteriorMercanciaSATTableName { get; set; }
        public string MercanciaDescripcionEspecificaSATTableName { get; set; }
        public string ImpuestoProductoTableName { get; set; }
        public string numOrdenTableName { get; set; }
        public string ValesDeDespensaTableName { get; set; }
        public string ValesDeDespensaTableNameDET { get; set; }

        /// <summary>
        /// When set, the order-number addenda are staged, given folios and inserted. Otherwise they
        /// are skipped at every step.
        /// </summary>
        public bool IsMISATIX { get; set; }

        public int Cve_EstadoDeCuentaCombustible { get; set; }
        public string EstadoDeCuentaCombustibleTableName { get; set; }
        public int IdEstadoDeCuentaCombustible { get; set; }
        /// <summary>
        /// When set, no folio is taken for the fuel-statement table.
        /// </summary>
        public bool IsNullEstadoDeCuentaCombustible { get; set; }

        // Cuando se le pasa valor retorna la Desc del error
        public string BuildDataSATBooks(CLS_gMaestraInfo MaestraInfo, CLS_gComprobanteInfo ComprobanteInfo,
            List<CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados, List<CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos,
            List<CLS_PagoSATInfo> Pagos, List<CLS_ComercioExteriorSATInfo> ComercioExterior, CLS_AddendaNumOrden_Info AddendanumOrden, CLS_ValesDeDespensa_Info ValesDeDespensa, CLS_EstadoDeCuentaCombustibleInfo EstadoDeCuentaCombustible)
        {
            // Stages one invoice into every book. On success it advances the master and header
            // offsets by one, and any exception is returned as its message. Rows added before a
            // failure stay in the books.
            try
            {
                //VALIDA QUE LOS CAMPOS STRING DE LA TABLA NO VENGAN COMO NULL A LA HORA DE IMPORTAR EL XML.
                MaestraInfo.RazonSocialEmisor = MaestraInfo.RazonSocialEmisor != null ? MaestraInfo.RazonSocialEmisor : string.Empty;
                MaestraInfo.RazonSocialReceptor = MaestraInfo.RazonSocialReceptor != null ? MaestraInfo.RazonSocialReceptor : string.Empty;
                MaestraInfo.Serie = MaestraInfo.Serie != null ? MaestraInfo.Serie : string.Empty;
                MaestraInfo.Folio = MaestraInfo.Folio != null ? MaestraInfo.Folio : string.Empty;
                MaestraInfo.Informacion = MaestraInfo.Informacion != null ? MaestraInfo.Informacion : string.Empty;
                MaestraInfo.AcuseCancelado = !string.IsNullOrEmpty(MaestraInfo.AcuseCancelado) ? MaestraInfo.AcuseCancelado : string.Empty;
                MaestraInfo.ClaveNomina = MaestraInfo.ClaveNomina != null ? MaestraInfo.ClaveNomina : string.Empty;
                MaestraInfo.TipoNomina = MaestraInfo.TipoNomina != null ? MaestraInfo.TipoNomina : string.Empty;
                MaestraInfo.PeriodicidadPago = MaestraInfo.PeriodicidadPago != null ? MaestraInfo.PeriodicidadPago : string.Empty;

                //ASIGNANDO FechaPago y MontoPago
                if (Pagos.Count > 0)
                {
                    // Convert.ToDateTime on an empty or badly formed date throws, and the whole
                    // invoice is then reported as an error.
                    MaestraInfo.FechaPago = Convert.ToDateTime(Pagos[0].FechaPago);
                    MaestraInfo.MontoPago = !string.IsNullOrEmpty(Pagos[0].Monto) ? Convert.ToDecimal(Pagos[0].Monto) : 0;
                }

                //IMPORTANTE SI MANDAS AGREGAR ALGUN CAMPO A LA TABLA gMaestraSAT QUE SEA DE TIPO STRING Y PUEDA CONTENER CARACTERES ESPECIALES, NO OLVIDES AGREGAR EL sqlEscape
                //PARA CONCATENAR SU CORRESPONDIENTE VALOR

                string datefinal = MaestraInfo.FechaPago.ToString("yyyy-MM-dd H:mm:ss");

                SATBooks book;
                DataRow rw;
                #region gMaestraSAT
                // Find returns a default struct when the name is missing, so its DataContent is
                // null and NewRow throws. Every book used below must therefore be registered in
                // BooksList.
                book = BooksList.Find(x => x.BookName == "gMaestraSat");
                rw = BooksList.Find(x => x.BookName == "gMaestraSat").DataContent.NewRow();
                rw["CVE_BLOQ"] = Cve_Maestra;
                rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                rw["NUMDOCPADRE"] = 0;
                rw["BLQPADRE"] = 0;
                rw["CONT_ENC"] = 1;
                rw["Num_doc"] = IdMaestra;
                rw["UUIDSAT"] = MaestraInfo.uuid;
                rw["FechaTimbradoSAT"] = MaestraInfo.FechaTimbrado.ToString("yyyy-MM-dd H:mm:ss");
                rw["FechaFacturacionSAT"] = MaestraInfo.FechaFacturacion.ToString("yyyy-MM-dd H:mm:ss");
                rw["SerieSAT"] = Funciones.StringLimit(MaestraInfo.Serie, 100, string.Empty); ;
                rw["FolioSAT"] = Funciones.StringLimit(MaestraInfo.Folio, 100, string.Empty);
                rw["OrigenSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.Origen), 100, string.Empty);
                rw["TipoComprobanteSAT"] = Funciones.sqlEscape(MaestraInfo.TipoComprobante);
                rw["AgrupacionIdSAT"] = MaestraInfo.AgrupacionId;
                rw["RFCEmisorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.RFCEmisor), 300, string.Empty);
                // The quotes are doubled before sqlEscape runs, so the two may double a quote
                // again depending on what sqlEscape does.
                rw["RazonSocialEmisorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.RazonSocialEmisor.Replace("'", "''")), 500, string.Empty);
                rw["RFCReceptorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.RFCReceptor), 300, string.Empty);
                rw["RazonSocialReceptorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.RazonSocialReceptor.Replace("'", "''")), 500, string.Empty);
                rw["SubtotalSAT"] = MaestraInfo.Subtotal;
                rw["DescuentoSAT"] = MaestraInfo.Descuento;
                rw["IvaSAT"] = MaestraInfo.Iva;
                rw["ISHPorcentajeSAT"] = MaestraInfo.ISHPorcentaje;
                rw["ISHImporteSAT"] = MaestraInfo.ISHImporte;
                rw["TotalSAT"] = MaestraInfo.Total;
                rw["MonedaSAT"] = Funciones.StringLimit(Funciones.sqlEscape(MaestraInfo.Moneda), 500, string.Empty);
                rw["TipoCambioSAT"] = MaestraInfo.TipoDeCambio;
                rw["AnioSAT"] = MaestraInfo.Año;
                rw["MesSAT"] = MaestraInfo.Mes;
                //AÑADIDOS
                rw["ClaveNominaSAT"] = Funciones.StringLimit(Funciones.sqlEscape(Convert.ToString(MaestraInfo.ClaveNomina)), 300, string.Empty);
                rw["TipoNominaSAT"] = Funciones.StringLimit(Funciones.sqlEscape(Convert.ToString(MaestraInfo.TipoNomina)), 300, string.Empty);
                rw["PeriodicidadPagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(Convert.ToString(MaestraInfo.PeriodicidadPago)), 300, string.Empty);
                // Year 1 means DateTime.MinValue, that is, no payment was found. The column is
                // then left unset instead of holding that date.
                if (MaestraInfo.FechaPago.Year > 1)
                    rw["FechaPagoSAT"] = datefinal;
                rw["CanceladoSAT"] = MaestraInfo.Cancelado ? "1" : "0";
                rw["InformacionSAT"] = Funciones.sqlEscape(MaestraInfo.Informacion);
                rw["IsValidSAT"] = MaestraInfo.IsValid ? "1" : "0";
                //Se agrega este filtro para que no se importe XML's con contenido mayor a 36 (xml de conciliacion)
                if (MaestraInfo.uuid.Length == 36)
                {
                    rw["XmlSAT"] = Funciones.sqlEscape(MaestraInfo.XML.Replace("'", "''"));
                }
                rw["IdPDFSAT"] = MaestraInfo.IdPDF;
                rw["CanceladoContabilizadoSAT"] = MaestraInfo.CanceladoContabilizado ? "1" : "0";
                // AcuseCancelado was normalised to non-null above, so Replace cannot hit null
                // here.
                rw["AcuseCanceladoSAT"] = Funciones.sqlEscape(MaestraInfo.AcuseCancelado.Replace("'", "''"));
                rw["VersionSAT"] = MaestraInfo.VersionCFDI;
                rw["FormaDePagoSAT"] = MaestraInfo.FormaDePago;
                rw["MetodoDePagoSAT"] = MaestraInfo.MetodoDePago;
                rw["MontoPagoSAT"] = MaestraInfo.MontoPago;
                rw["LugarExpedicionSAT"] = MaestraInfo.LugarExpedicion;
                BooksList.Find(x => x.BookName == "gMaestraSat").DataContent.Rows.Add(rw);
                book = BooksList.Find(x => x.BookName == "gMaestraSat");
                #endregion gMaestraSAT

                #region gComprobanteSATENC
                rw = BooksList.Find(x => x.BookName == "gComprobanteSATENC").DataContent.NewRow();
                rw["CVE_BLOQ"] = Cve_Comprobante;
                rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                rw["NUMDOCPADRE"] = 0;
                rw["BLQPADRE"] = 0;
                rw["CONT_ENC"] = 1;
                rw["Num_Doc"] = IdComprobante;
                // Holds the master offset. InsertBooksSAT later turns it into the real master
                // NUM_DOC.
                rw["IdgMaestraSAT"] = IdMaestra;
                rw["UUIDSAT"] = Funciones.sqlEscape(ComprobanteInfo.UUID);
                rw["SerieSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.Serie), 255, string.Empty);
                rw["FolioSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.Folio), 255, string.Empty);
                rw["FechaTimbradoSAT"] = ComprobanteInfo.FechaTimbrado;
                rw["EmisorRFCSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorRFC), 500, string.Empty);
                rw["EmisorRazonSocialSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorRazonSocial), 500, string.Empty);
                rw["EmisorCalleSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorCalle), 500, string.Empty);
                rw["EmisorCodigoPostalSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorCodigoPostal), 300, string.Empty);
                rw["EmisorColoniaSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorColonia), 500, string.Empty);
                rw["EmisorEstadoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorEstado), 500, string.Empty);
                rw["EmisorMunicipioSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorMunicipio), 500, string.Empty);
                rw["EmisorNoExteriorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorNoExterior), 500, string.Empty);
                rw["EmisorPaisSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.EmisorPais), 500, string.Empty);
                rw["ReceptorRFCSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorRFC), 500, string.Empty);
                rw["ReceptorRazonSocialSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorRazonSocial), 500, string.Empty);
                rw["ReceptorCalleSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorCalle), 500, string.Empty);
                rw["ReceptorCodigoPostalSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorCodigoPostal), 500, string.Empty);
                rw["ReceptorColoniaSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorColonia), 500, string.Empty);
                rw["ReceptorEstadoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorEstado), 500, string.Empty);
                rw["ReceptorMunicipioSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorMunicipio), 500, string.Empty);
                rw["ReceptorNoExteriorSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorNoExterior), 500, string.Empty);
                rw["ReceptorPaisSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorPais), 500, string.Empty);
                rw["SubtotalSAT"] = ComprobanteInfo.Subtotal;
                rw["DescuentoSAT"] = ComprobanteInfo.Descuento;
                rw["IvaSAT"] = ComprobanteInfo.Iva;
                rw["TotalSAT"] = ComprobanteInfo.Total;
                rw["FormaDePagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.FormaDePago), 500, string.Empty);
                rw["ConfirmacionSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.Confirmacion), 255, string.Empty);
                rw["TipoRelacionSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoTipoRelacion), 255, string.Empty);
                // A related-UUID list can join many 36-character keys, hence the much larger limit
                // of 4000.
                rw["CfdiRelacionadoUUIDSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.CfdiRelacionadoUUID), 4000, string.Empty);

                rw["ReceptorResidenciafiscalSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorResidenciafiscal), 255, string.Empty);
                rw["ReceptorNumRegIdTribSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorNumregidtrib), 255, string.Empty);
                rw["ReceptorUsoCFDISAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.ReceptorUsoCFDI), 255, string.Empty);
                rw["SelloCFDSAT"] = Funciones.sqlEscape(ComprobanteInfo.SelloCFD);
                rw["SATSelloSAT"] = Funciones.sqlEscape(ComprobanteInfo.SelloSAT);
                rw["SATNoCertificadoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.NoCertificadoSAT), 500, string.Empty);
                rw["CantidadConLetraSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.CantidadConLetra), 500, string.Empty);

                rw["CondicionesDePagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(ComprobanteInfo.CondicionesDePago), 255, string.Empty);
                BooksList.Find(x => x.BookName == "gComprobanteSATENC").DataContent.Rows.Add(rw);
                #endregion gComprobanteSATENC

                #region gComprobanteSATDET
                if (ComprobanteInfo.Detalle != null)
                {
                    if (ComprobanteInfo.Detalle.Count > 0)
                    {
                        foreach (CLS_gComprobanteDetalleInfo l in ComprobanteInfo.Detalle)
                        {
                            rw = BooksList.Find(x => x.BookName == "gComprobanteSATDET").DataContent.NewRow();
                            rw["NUM_DOC"] = IdComprobante;
                            rw["CVE_BLOQ"] = Cve_Comprobante;
                            rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                            rw["CONT_DET"] = 1;
                            // IdDet comes from the detail counter, which is already absolute
                            // because InsertBooksSAT sets it from GetNextId. It is not rebased
                            // later.
                            rw["IdDet"] = IdDetalleComprobante;
                            rw["Cantidad"] = l.Cantidad;
                            rw["Descripcion"] = Funciones.StringLimit(Funciones.sqlEscape(l.Descripcion), 500, string.Empty);
                            rw["Importe"] = l.Importe;
                            rw["noIdentificacion"] = Funciones.StringLimit(Funciones.sqlEscape(l.NoIdentificacion), 500, string.Empty);
                            rw["unidad"] = Funciones.StringLimit(Funciones.sqlEscape(l.Unidad), 500, string.Empty);
                            rw["valorUnitario"] = l.valorUnitario;
                            rw["ClaveProducto"] = Funciones.StringLimit(Funciones.sqlEscape(l.Clave), 500, string.Empty);
                            rw["ClaveProdServ"] = Funciones.StringLimit(Funciones.sqlEscape(l.ClaveProdServ), 500, string.Empty);
                            rw["ClaveUnidad"] = Funciones.StringLimit(Funciones.sqlEscape(l.ClaveUnidad), 500, string.Empty);
                            rw["DescuentoConcepto"] = l.DescuentoC;
                            rw["TrasladoBase"] = l.Tras_Base;
                            rw["TrasladoImpuesto"] = Funciones.StringLimit(Funciones.sqlEscape(l.Tras_Impuesto), 500, string.Empty);
                            rw["TrasladoTipoFactor"] = Funciones.StringLimit(Funciones.sqlEscape(l.Tras_TipoFactor), 500, string.Empty);
                            rw["TrasladoTasaoCuota"] = l.Tras_TasaoCuota;
                            rw["TrasladoImporte"] = l.Tras_Importe;
                            rw["IvaTraslado"] = l.Tras_Iva;
                            rw["IEPSTraslado"] = l.Tras_IEPS;
                            rw["RetencionBase"] = l.Ret_Base;
                            rw["RetencionImpuesto"] = Funciones.StringLimit(Funciones.sqlEscape(l.Ret_Impuesto), 500, string.Empty);
                            rw["RetencionTipoFactor"] = Funciones.StringLimit(Funciones.sqlEscape(l.Ret_TipoFactor), 500, string.Empty);
                            rw["RetencionTasaoCuota"] = l.Ret_TasaoCuota;
                            rw["RetencionImporte"] = l.Ret_Importe;
                            if (l.Impuesto != null)
                            {
                                if (l.Impuesto.Count > 0)
                                {
                                    foreach (CLS_ImpuestoProducto_Info im in l.Impuesto)
                                    {
                                        // Each product tax points to its line through IdDetalle,
                                        // so it is staged before IdDetalleComprobante advances for
                                        // the next line.
                                        DataRow rw2 = BooksList.Find(x => x.BookName == "Aud_ImpuestoProducto").DataContent.NewRow();
                                        rw2["CVE_BLOQ"] = Cve_ImpuestoProducto;
                                        rw2["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                        rw2["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                        rw2["CONT_ENC"] = 1;
                                        rw2["NUMDOCPADRE"] = 0;
                                        rw2["BLQPADRE"] = 0;
                                        rw2["Num_Doc"] = IdImpuestoProducto;
                                        // Stored as IdDetalleComprobante at staging time.
                                        // InsertBooksSAT then adds IdDetalleComprobante again.
                                        rw2["IdDetalle"] = IdDetalleComprobante;
                                        rw2["Base"] = im.Base;
                                        rw2["Importe"] = im.Importe;
                                        rw2["Impuesto"] = im.Impuesto;
                                        rw2["TasaOCuota"] = im.TasaOCuota;
                                        rw2["Tipo"] = im.Tipo;
                                        rw2["TipoFactor"] = im.TipoFactor;
                                        BooksList.Find(x => x.BookName == "Aud_ImpuestoProducto").DataContent.Rows.Add(rw2);
                                        #region Aud_ImpuestoProducto
                                        IdImpuestoProducto++;
                                        #endregion Aud_ImpuestoProducto
                                    }
                                }
                            }
                            BooksList.Find(x => x.BookName == "gComprobanteSATDET").DataContent.Rows.Add(rw);
                            IdDetalleComprobante++;
                        }
                    }
                }
                #endregion gComprobanteSATDET

                #region ImpuestosTrasladados
                foreach (CLS_ImpuestosTrasladosInfo drImp in ImpuestosTrasladados)
                {
                    rw = BooksList.Find(x => x.BookName == "Aud_ImpuestosTraslados").DataContent.NewRow();
                    rw["NUM_DOC"] = IdImpuestoTras;
                    // Header taxes link to the master offset, not to the comprobante header.
                    rw["IdComprobante"] = IdMaestra;
                    rw["CVE_BLOQ"] = Cve_ImpuestoTras;
                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                    rw["NUMDOCPADRE"] = 0;
                    rw["BLQPADRE"] = 0;
                    rw["CONT_ENC"] = 1;
                    rw["impuesto"] = Funciones.StringLimit(Funciones.sqlEscape(drImp.impuesto), 250, string.Empty);
                    rw["tasa"] = drImp.tasa;
                    rw["importe"] = drImp.importe;
                    BooksList.Find(x => x.BookName == "Aud_ImpuestosTraslados").DataContent.Rows.Add(rw);
                    IdImpuestoTras++;
                }
                #endregion ImpuestosTrasladados

                #region ImpuestosRetenidos
                foreach (CLS_ImpuestosRetencionesInfo drRet in ImpuestosRetenidos)
                {
                    rw = BooksList.Find(x => x.BookName == "Aud_ImpuestosRetenciones").DataContent.NewRow();
                    rw["NUM_DOC"] = IdImpuestoRet;
                    rw["IdComprobante"] = IdMaestra;
                    rw["CVE_BLOQ"] = Cve_ImpuestoRet;
                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                    rw["NUMDOCPADRE"] = 0;
                    rw["BLQPADRE"] = 0;
                    rw["CONT_ENC"] = 1;
                    rw["impuesto"] = Funciones.StringLimit(Funciones.sqlEscape(drRet.impuesto), 250, string.Empty);
                    rw["importe"] = drRet.importe;
                    BooksList.Find(x => x.BookName == "Aud_ImpuestosRetenciones").DataContent.Rows.Add(rw);
                    IdImpuestoRet++;
                }
                #endregion ImpuestosRetenidos

                #region Pagos
                // The count check is redundant with foreach, but it documents that an empty list
                // stages nothing.
                if (Pagos.Count > 0)
                {
                    foreach (CLS_PagoSATInfo pago in Pagos)
                    {
                        #region ComplementosPagosPago
                        rw = BooksList.Find(x => x.BookName == "ComplementosPagosPago").DataContent.NewRow();
                        rw["NUM_DOC"] = IdPago;
                        rw["OperacionIdSAT"] = IdMaestra;
                        rw["CVE_BLOQ"] = Cve_Pago;
                        rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                        rw["NUMDOCPADRE"] = 0;
                        rw["BLQPADRE"] = 0;
                        rw["CONT_ENC"] = 1;
                        rw["CadPagoSAT"] = Funciones.sqlEscape(pago.CadPago);
                        rw["CertPagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.CertPago), 500, string.Empty);
                        rw["CtaBeneficiarioSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.CtaBeneficiario), 50, string.Empty);
                        rw["CtaOrdenanteSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.CtaOrdenante), 50, string.Empty);
                        rw["FechaPagoSAT"] = Funciones.sqlEscape(pago.FechaPago);
                        rw["FormaDePagoPSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.FormaDePagoP), 50, string.Empty);
                        rw["MonedaPSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.MonedaP), 50, string.Empty);
                        rw["MontoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.Monto), 50, string.Empty);
                        rw["NomBancoOrdExtSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.NomBancoOrdExt), 300, string.Empty);
                        rw["NumOperacionSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.NumOperacion), 100, string.Empty);
                        rw["RFCSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.RFC), 50, string.Empty);
                        rw["RfcEmisorCtaBenSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.RfcEmisorCtaBen), 50, string.Empty);
                        rw["RfcEmisorCtaOrdSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.RfcEmisorCtaOrd), 50, string.Empty);
                        rw["SelloPagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.SelloPago), 500, string.Empty);
                        rw["TipoCadPagoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.TipoCadPago), 50, string.Empty);
                        rw["TipoCambioPSAT"] = Funciones.StringLimit(Funciones.sqlEscape(pago.TipoCambioP), 50, string.Empty);
                        BooksList.Find(x => x.BookName == "ComplementosPagosPago").DataContent.Rows.Add(rw);
                        // The counter advances right after the row is added, so the children below
                        // use IdPago - 1 to point at this payment.
                        IdPago++;
                        #endregion ComplementosPagosPago

                        #region ComplementosPagosDoctoRelacionado
                        // Documentos must not be null. Impuestos may be null, while Retenciones
                        // and Traslados under it must not be.
                        foreach (CLS_DoctoRelacionadoSATInfo doc in pago.Documentos)
                        {
                            rw = BooksList.Find(x => x.BookName == "ComplementosPagosDoctoRelacionado").DataContent.NewRow();
                            rw["NUM_DOC"] = IdPagoDocto;
                            // IdPago - 1 is the payment row just staged. For example, with the
                            // counter at 3 after adding payment 2, its documents get 2.
                            rw["OperacionIdSAT"] = IdPago - 1;
                            rw["CVE_BLOQ"] = Cve_PagoDocto;
                            rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                            rw["NUMDOCPADRE"] = 0;
                            rw["BLQPADRE"] = 0;
                            rw["CONT_ENC"] = 1;
                            rw["FolioSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.Folio), 50, string.Empty);
                            rw["IdDocumentoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.IdDocumento), 50, string.Empty);
                            rw["ImpPagadoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.ImpPagado), 50, string.Empty);
                            rw["ImpSaldoAntSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.ImpSaldoAnt), 50, string.Empty);
                            rw["ImpSaldoInsolutoSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.ImpSaldoInsoluto), 50, string.Empty);
                            rw["MetodoDePagoDRSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.MetodoDePagoDR), 50, string.Empty);
                            rw["MonedaDRSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.MonedaDR), 50, string.Empty);
                            rw["NumParcialidadSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.NumParcialidad), 50, string.Empty);
                            rw["SerieSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.Serie), 50, string.Empty);
                            rw["TipoCambioDRSAT"] = Funciones.StringLimit(Funciones.sqlEscape(doc.TipoCambioDR), 50, string.Empty);
                            BooksList.Find(x => x.BookName == "ComplementosPagosDoctoRelacionado").DataContent.Rows.Add(rw);
                            IdPagoDocto++;
                        }
                        #endregion ComplementosPagosDoctoRelacionado

                        #region ComplementosPagosImpuestos
                        if (pago.Impuestos != null)
                        {
                            foreach (CLS_ImpuestosSATInfo imp in pago.Impuestos)
                            {
                                rw = BooksList.Find(x => x.BookName == "ComplementosPagosImpuestos").DataContent.NewRow();
                                rw["NUM_DOC"] = IdPagoImpuesto;
                                rw["OperacionIdSAT"] = IdPago - 1;
                                rw["CVE_BLOQ"] = Cve_PagoImpuesto;
                                rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                rw["NUMDOCPADRE"] = 0;
                                rw["BLQPADRE"] = 0;
                                rw["CONT_ENC"] = 1;
                                rw["TotalImpuestosRetenidosSAT"] = Funciones.sqlEscape(imp.TotalImpuestosRetenidos);
                                rw["TotalImpuestosTrasladadosSAT"] = Funciones.sqlEscape(imp.TotalImpuestosTrasladados);
                                BooksList.Find(x => x.BookName == "ComplementosPagosImpuestos").DataContent.Rows.Add(rw);
                                IdPagoImpuesto++;

                                #region ComplementosPagosRetencion
                                foreach (CLS_RetencionSATInfo ret in imp.Retenciones)
                                {
                                    rw = BooksList.Find(x => x.BookName == "ComplementosPagosRetencion").DataContent.NewRow();
                                    rw["NUM_DOC"] = IdPagoRet;
                                    // IdPagoImpuesto - 1 ties each withholding to the tax-summary
                                    // row just staged above.
                                    rw["OperacionIdSAT"] = IdPagoImpuesto - 1;
                                    rw["CVE_BLOQ"] = Cve_PagoRet;
                                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                    rw["NUMDOCPADRE"] = 0;
                                    rw["BLQPADRE"] = 0;
                                    rw["CONT_ENC"] = 1;
                                    rw["ImporteSAT"] = Funciones.sqlEscape(ret.Importe);
                                    rw["ImpuestoSAT"] = Funciones.sqlEscape(ret.Impuesto);
                                    BooksList.Find(x => x.BookName == "ComplementosPagosRetencion").DataContent.Rows.Add(rw);
                                    IdPagoRet++;
                                }
                                #endregion ComplementosPagosRetencion

                                #region ComplementosPagosTraslado
                                foreach (CLS_TrasladoSATInfo tras in imp.Traslados)
                                {
                                    rw = BooksList.Find(x => x.BookName == "ComplementosPagosTraslado").DataContent.NewRow();
                                    rw["NUM_DOC"] = IdPagoTras;
                                    rw["OperacionIdSAT"] = IdPagoImpuesto - 1;
                                    rw["CVE_BLOQ"] = Cve_PagoTras;
                                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                    rw["NUMDOCPADRE"] = 0;
                                    rw["BLQPADRE"] = 0;
                                    rw["CONT_ENC"] = 1;
                                    rw["ImporteSAT"] = Funciones.sqlEscape(tras.Importe);
                                    rw["ImpuestoSAT"] = Funciones.sqlEscape(tras.Impuesto);
                                    rw["TasaOCuotaSAT"] = Funciones.sqlEscape(tras.TasaOCuota);
                                    rw["TipoFactorSAT"] = Funciones.sqlEscape(tras.TipoFactor);
                                    BooksList.Find(x => x.BookName == "ComplementosPagosTraslado").DataContent.Rows.Add(rw);
                                    IdPagoTras++;
                                }
                                #endregion ComplementosPagosTraslado
                            }
                        }
                        #endregion ComplementosPagosImpuestos
                    }
                }
                #endregion Pagos

                if (ComercioExterior != null)
                {
                    if (ComercioExterior.Count > 0)
                    {
                        #region ComercioExteriorSAT
                        foreach (CLS_ComercioExteriorSATInfo ComerExt in ComercioExterior)
                        {
                            rw = BooksList.Find(x => x.BookName == "ComercioExteriorSAT").DataContent.NewRow();
                            rw["NUM_DOC"] = IdComercioExteriorSAT;
                            rw["OperacionIdSAT"] = IdMaestra;
                            rw["CVE_BLOQ"] = Cve_ComercioExteriorSAT;
                            rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                            rw["NUMDOCPADRE"] = 0;
                            rw["BLQPADRE"] = 0;
                            rw["CONT_ENC"] = 1;

                            rw["VersionSAT"] = Funciones.sqlEscape(ComerExt.Version);
                            rw["TipoOperacionSAT"] = Funciones.sqlEscape(ComerExt.TipoOperacion);
                            rw["ClaveDePedimentoSAT"] = Funciones.sqlEscape(ComerExt.ClaveDePedimento);
                            rw["NumCertificadoOrigenSAT"] = Funciones.sqlEscape(ComerExt.NumCertificadoOrigen);
                            rw["NumeroExportadorConfiableSAT"] = Funciones.sqlEscape(ComerExt.NumeroExportadorConfiable);
                            rw["IncotermSAT"] = Funciones.sqlEscape(ComerExt.Incoterm);
                            rw["MotivoTrasladoSAT"] = Funciones.sqlEscape(ComerExt.MotivoTraslado);
                            // Absent optional values become 0 so that the typed column never
                            // receives a null nullable.
                            rw["CertificadoOrigenSAT"] = ComerExt.CertificadoOrigen.HasValue ? ComerExt.CertificadoOrigen : 0;
                            rw["SubdivisionSAT"] = ComerExt.Subdivision.HasValue ? ComerExt.Subdivision : 0;
                            // A zero USD exchange rate is stored as 1. A zero total stays 0.
                            rw["TipoCambioUSDSAT"] = ComerExt.TipoCambioUSD != 0 ? ComerExt.TipoCambioUSD : 1;
                            rw["TotalUSDSAT"] = ComerExt.TotalUSD != 0 ? ComerExt.TotalUSD : 0;
                            rw["ObservacionesSAT"] = Funciones.sqlEscape(ComerExt.Observaciones);

                            // Propietario, Emisor, Receptor, Destinatario and their Domicilio are
                            // read directly, so each must be non-null for every foreign-trade
                            // entry.
                            rw["PropietarioNumRegIdTribSAT"] = Funciones.sqlEscape(ComerExt.Propietario.NumRegIdTrib);
                            rw["PropietarioResidenciaFiscalSAT"] = Funciones.sqlEscape(ComerExt.Propietario.ResidenciaFiscal);

                            rw["EmisorCurpSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Curp);
                            rw["EmisorCalleSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Calle);
                            rw["EmisorNumeroExteriorSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.NumeroExterior);
                            rw["EmisorNumeroInteriorSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.NumeroInterior);
                            rw["EmisorColoniaSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Colonia);
                            rw["EmisorLocalidadSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Localidad);
                            rw["EmisorReferenciaSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Referencia);
                            rw["EmisorMunicipioSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Municipio);
                            rw["EmisorEstadoSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Estado);
                            rw["EmisorPaisSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.Pais);
                            rw["EmisorCodigoPostalSAT"] = Funciones.sqlEscape(ComerExt.Emisor.Domicilio.CodigoPostal);

                            rw["ReceptorCurpSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Curp);
                            rw["ReceptorNumRegIdTribSAT"] = Funciones.sqlEscape(ComerExt.Receptor.NumRegIdTrib);
                            rw["ReceptorCalleSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Calle);
                            rw["ReceptorNumeroExteriorSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.NumeroExterior);
                            rw["ReceptorNumeroInteriorSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.NumeroInterior);
                            rw["ReceptorColoniaSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Colonia);
                            rw["ReceptorLocalidadSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Localidad);
                            rw["ReceptorReferenciaSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Referencia);
                            rw["ReceptorMunicipioSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Municipio);
                            rw["ReceptorEstadoSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Estado);
                            rw["ReceptorPaisSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.Pais);
                            rw["ReceptorCodigoPostalSAT"] = Funciones.sqlEscape(ComerExt.Receptor.Domicilio.CodigoPostal);

                            rw["DestinatarioCurpSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Curp);
                            rw["DestinatarioNumRegIdTribSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.NumRegIdTrib);
                            rw["DestinatarioRfcSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Rfc);
                            rw["DestinatarioNombreSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Nombre);
                            rw["DestinatarioCalleSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Calle);
                            rw["DestinatarioNumeroExteriorSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.NumeroExterior);
                            rw["DestinatarioNumeroInteriorSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.NumeroInterior);
                            rw["DestinatarioColoniaSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Colonia);
                            rw["DestinatarioLocalidadSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Localidad);
                            rw["DestinatarioReferenciaSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Referencia);
                            rw["DestinatarioMunicipioSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Municipio);
                            rw["DestinatarioEstadoSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Estado);
                            rw["DestinatarioPaisSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.Pais);
                            rw["DestinatarioCodigoPostalSAT"] = Funciones.sqlEscape(ComerExt.Destinatario.Domicilio.CodigoPostal);

                            BooksList.Find(x => x.BookName == "ComercioExteriorSAT").DataContent.Rows.Add(rw);
                            IdComercioExteriorSAT++;

                            #region ComercioExteriorMercanciaSAT

                            foreach (CLS_MercanciaSATInfo Merca in ComerExt.Mercancias)
                            {
                                rw = BooksList.Find(x => x.BookName == "ComercioExteriorMercanciaSAT").DataContent.NewRow();
                                rw["Num_Doc"] = IdComercioExteriorMercanciaSAT;
                                // IdComercioExteriorSAT - 1 is the foreign-trade row just staged.
                                rw["OperacionIdSAT"] = IdComercioExteriorSAT - 1;
                                rw["CVE_BLOQ"] = Cve_ComercioExteriorMercanciaSAT;
                                rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                rw["NUMDOCPADRE"] = 0;
                                rw["BLQPADRE"] = 0;
                                rw["CONT_ENC"] = 1;

                                rw["NoIdentificacionSAT"] = Funciones.sqlEscape(Merca.NoIdentificacion);
                                rw["FraccionArancelariaSAT"] = Funciones.sqlEscape(Merca.FraccionArancelaria);
                                rw["UnidadAduanaSAT"] = Funciones.sqlEscape(Merca.UnidadAduana);
                                rw["CantidadAduanaSAT"] = Merca.CantidadAduana;
                                rw["ValorUnitarioAduanaSAT"] = Merca.ValorUnitarioAduana;
                                rw["ValorDolaresSAT"] = Merca.ValorDolares;

                                BooksList.Find(x => x.BookName == "ComercioExteriorMercanciaSAT").DataContent.Rows.Add(rw);

                                IdComercioExteriorMercanciaSAT++;

                                #region MercanciaDescripcionEspecificaSAT
                                foreach (CLS_DescipcionEspecificaSATInfo descEsp in Merca.DescripcionesEspecificas)
                                {
                                    rw = BooksList.Find(x => x.BookName == "MercanciaDescripcionEspecificaSAT").DataContent.NewRow();
                                    rw["NUM_DOC"] = IdMercanciaDescripcionEspecificaSAT;
                                    // IdComercioExteriorMercanciaSAT - 1 is the goods row just
                                    // staged.
                                    rw["OperacionIdSAT"] = IdComercioExteriorMercanciaSAT - 1;
                                    rw["CVE_BLOQ"] = Cve_MercanciaDescripcionEspecificaSAT;
                                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                    rw["NUMDOCPADRE"] = 0;
                                    rw["BLQPADRE"] = 0;
                                    rw["CONT_ENC"] = 1;

                                    rw["MarcaSAT"] = Funciones.sqlEscape(descEsp.Marca);
                                    rw["ModeloSAT"] = Funciones.sqlEscape(descEsp.Modelo);
                                    rw["SubModeloSAT"] = Funciones.sqlEscape(descEsp.SubModelo);
                                    rw["NumeroSerieSAT"] = Funciones.sqlEscape(descEsp.NumeroSerie);

                                    BooksList.Find(x => x.BookName == "MercanciaDescripcionEspecificaSAT").DataContent.Rows.Add(rw);

                                    IdMercanciaDescripcionEspecificaSAT++;
                                }
                                #endregion MercanciaDescripcionEspecificaSAT
                            }
                            #endregion ComercioExteriorMercanciaSAT
                        }
                        #endregion ComercioExteriorSAT
                    }
                }

                if (IsMISATIX)
                {
                    #region AddendaNumOrdenSAT
                    if (AddendanumOrden != null)
                    {
                        // An addenda with an empty order number stages nothing, and its counter
                        // does not move.
                        if (!string.IsNullOrEmpty(AddendanumOrden.numOrden))
                        {
                            rw = BooksList.Find(x => x.BookName == "AddendaNumOrdenSAT").DataContent.NewRow();
                            rw["NUM_DOC"] = IdnumOrden;
                            rw["CVE_BLOQ"] = Cve_numOrden;
                            rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                            rw["NUMDOCPADRE"] = 0;
                            rw["BLQPADRE"] = 0;
                            rw["CONT_ENC"] = 1;
                            rw["numOrdenSAT"] = AddendanumOrden.numOrden;
                            rw["UUIDSAT"] = AddendanumOrden.UUID;
                            BooksList.Find(x => x.BookName == "AddendaNumOrdenSAT").DataContent.Rows.Add(rw);
                            IdnumOrden++;
                        }
                    }
                    #endregion AddendaNumOrdenSAT
                }

                #region ValesDeDespensaSAT
                // A voucher header is staged only when it has at least one detail line, so a
                // header never exists without details.
                if (ValesDeDespensa != null && ValesDeDespensa.Detalles != null)
                {
                    if (ValesDeDespensa.Detalles.Count > 0)
                    {
                        rw = BooksList.Find(x => x.BookName == "ValesDeDespensaSAT").DataContent.NewRow();
                        rw["NUM_DOC"] = IdValesDeDespensa;
                        rw["CVE_BLOQ"] = Cve_ValesDeDespensa;
                        rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                        rw["NUMDOCPADRE"] = 0;
                        rw["BLQPADRE"] = 0;
                        rw["CONT_ENC"] = 1;

                        rw["versionSAT"] = ValesDeDespensa.version;
                        rw["tipoOperacionSAT"] = ValesDeDespensa.tipoOperacion;
                        rw["registroPatronalSAT"] = ValesDeDespensa.registroPatronal;
                        rw["numeroDeCuentaSAT"] = ValesDeDespensa.numeroDeCuenta;
                        rw["totalSAT"] = ValesDeDespensa.total;
                        rw["UUIDSAT"] = ValesDeDespensa.UUID;

                        BooksList.Find(x => x.BookName == "ValesDeDespensaSAT").DataContent.Rows.Add(rw);
                        IdValesDeDespensa++;

                        foreach (CLS_ValesDeDespensaDET_Info vDet in ValesDeDespensa.Detalles)
                        {
                            rw = BooksList.Find(x => x.BookName == "ValesDeDespensaSATDET").DataContent.NewRow();
                            rw["NUM_DOC"] = IdValesDeDespensaDET;
                            // Num_Doc here is meant to hold the header offset just staged,
                            // IdValesDeDespensa - 1, for the detail's link.
                            rw["Num_Doc"] = IdValesDeDespensa - 1;
                            rw["CVE_BLOQ"] = Cve_ValesDeDespensaDET;
                            rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                            rw["CONT_DET"] = 1;
                            rw["identificadorSAT"] = Funciones.sqlEscape(vDet.identificador);
                            rw["fechaSAT"] = vDet.fecha;
                            rw["rfcSAT"] = Funciones.sqlEscape(vDet.rfc);
                            rw["curpSAT"] = Funciones.sqlEscape(vDet.curp);
                            rw["nombreSAT"] = Funciones.sqlEscape(vDet.nombre);
                            rw["numSeguridadSocialSAT"] = Funciones.sqlEscape(vDet.numSeguridadSocial);
                            rw["importeSAT"] = vDet.importe;


                            BooksList.Find(x => x.BookName == "ValesDeDespensaSATDET").DataContent.Rows.Add(rw);

                            IdValesDeDespensaDET++;
                        }
                    }
                }
                #endregion ValesDeDespensaSAT

                #region EstadoDeCuentaCombustibleSAT
                // A fuel statement is staged whenever one is passed. Whether it is inserted is
                // decided later by configuration and IsNullEstadoDeCuentaCombustible.
                if (EstadoDeCuentaCombustible != null)
                {
                    rw = BooksList.Find(x => x.BookName == "EstadoDeCuentaCombustibleSAT").DataContent.NewRow();
                    rw["NUM_DOC"] = IdEstadoDeCuentaCombustible;
                    rw["CVE_BLOQ"] = Cve_EstadoDeCuentaCombustible;
                    rw["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                    rw["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                    rw["NUMDOCPADRE"] = 0;
                    rw["BLQPADRE"] = 0;
                    rw["CONT_ENC"] = 1;
                    rw["TipoOperacion"] = EstadoDeCuentaCombustible.TipoOperacion;
                    rw["NumeroDeCuenta"] = EstadoDeCuentaCombustible.NumeroDeCuenta;
                    rw["SubTotal"] = EstadoDeCuentaCombustible.SubTotal;
                    rw["Total"] = EstadoDeCuentaCombustible.Total;
                    rw["UUID"] = EstadoDeCuentaCombustible.UUID;
                    BooksList.Find(x => x.BookName == "EstadoDeCuentaCombustibleSAT").DataContent.Rows.Add(rw);
                    IdEstadoDeCuentaCombustible++;

                }
                #endregion EstadoDeCuentaCombustibleSAT

                // Only the master and header counters advance once per invoice. The others advance
                // once per child row they stage.
                IdMaestra++;
                IdComprobante++;
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_GeneralConfig_Info generalConfig;
        private LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_GeneralConfig_BAL generalConfigBAL = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_GeneralConfig_BAL();
        /// <summary>
        /// Writes the staged log rows. Each row's NUM_DOC offset gets the reserved log folio added,
        /// and "OK" rows are linked to masters counted back from the current master folio.
        /// </summary>
        public void InsertBitacoraSAT(string Mssg)
        {
            try
            {
                CLS_gMaestraSAT_DAL dalMaestra = new CLS_gMaestraSAT_DAL();
                // GetFolio is given the count of rows to reserve and returns the base that each
                // row's offset is added to.
                IdBitacora = dalMaestra.GetFolio("gBitacoraSAT", IdBitacora);
                int numdoc = dalMaestra.GetFolioOnly("gMaestraSat");
                // Counts down once per row. With numdoc 120 and 3 rows, the "OK" rows get 117, 116
                // and 115 in row order.
                int ImpCantSync = BooksList.Find(x => x.BookName == "gBitacoraSAT").DataContent.Rows.Count;
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "gBitacoraSAT").DataContent.Rows)
                {
                    //Num_doc viene en negativo ya que es el Descripador de la serie, se utiliza abs() en la sentencia del SP
                    int NumDoc = rw["IdgMaestraSAT"] != DBNull.Value ? Convert.ToInt32(rw["IdgMaestraSAT"].ToString()) : 0;
                    rw["NUM_DOC"] = IdBitacora + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["MessageSAT"] = rw["MessageSAT"] == DBNull.Value || string.IsNullOrEmpty(rw["MessageSAT"].ToString()) ? Mssg : rw["MessageSAT"];
                    rw["IdgMaestraSAT"] = Mssg == "OK" ? (numdoc - ImpCantSync) : 0;
                    // A negative IdgMaestraSAT carries a known master number with its sign
                    // flipped. The sign is removed here, and this value wins over the countdown
                    // value set above.
                    if (NumDoc < 0)
                        rw["IdgMaestraSAT"] = NumDoc * -1;
                    ImpCantSync--;
                }
                BulkIns(BitacoraTableName, BooksList.Find(x => x.BookName == "gBitacoraSAT").DataContent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reserves folio ranges for every book, rebases the staged offsets to real numbers, then
        /// bulk-inserts parents before children. Returns an empty string or the error message.
        /// </summary>
        public string InsertBooksSAT()
        {
            try
            {
                CLS_gMaestraSAT_DAL dalMaestra = new CLS_gMaestraSAT_DAL();
                // Reservation has to happen before the rebasing below. Each GetFolio receives the
                // staged count and returns the base.
                IdMaestra = dalMaestra.GetFolio("gMaestraSat", IdMaestra);
                IdComprobante = dalMaestra.GetFolio("gComprobanteSATENC", IdComprobante);
                // The detail counter is taken from the table's next id, not reserved by count.
                // IdDet values were staged from this same counter.
                IdDetalleComprobante = dalMaestra.GetNextId((new CLS_MAESTRA()).GetDetailTableName("gComprobanteSATENC"));
                IdImpuestoProducto = dalMaestra.GetFolio("Aud_ImpuestoProducto", IdImpuestoProducto);

                IdImpuestoTras = dalMaestra.GetFolio("Aud_ImpuestosTraslados", IdImpuestoTras);
                IdImpuestoRet = dalMaestra.GetFolio("Aud_ImpuestosRetenciones", IdImpuestoRet);

                IdPago = dalMaestra.GetFolio("ComplementosPagosPagoSAT", IdPago);
                IdPagoDocto = dalMaestra.GetFolio("ComplementosPagosDoctoRelacionadoSAT", IdPagoDocto);
                IdPagoImpuesto = dalMaestra.GetFolio("ComplementosPagosImpuestosSAT", IdPagoImpuesto);
                IdPagoTras = dalMaestra.GetFolio("ComplementosPagosTrasladoSAT", IdPagoTras);
                IdPagoRet = dalMaestra.GetFolio("ComplementosPagosRetencionSAT", IdPagoRet);

                IdRecibo = dalMaestra.GetFolio("gRecibosSAT", IdRecibo);

                IdComercioExteriorSAT = dalMaestra.GetFolio("ComercioExteriorSAT", IdComercioExteriorSAT);
                IdComercioExteriorMercanciaSAT = dalMaestra.GetFolio("ComercioExteriorMercanciaSAT", IdComercioExteriorMercanciaSAT);
                IdMercanciaDescripcionEspecificaSAT = dalMaestra.GetFolio("MercanciaDescripcionEspecificaSAT", IdMercanciaDescripcionEspecificaSAT);
                if (IsMISATIX)
                    IdnumOrden = dalMaestra.GetFolio("AddendaNumOrdenSAT", IdnumOrden);
                IdValesDeDespensa = dalMaestra.GetFolio("ValesDeDespensaSAT", IdValesDeDespensa);
                // Voucher details share the header's base rather than reserving their own range.
                IdValesDeDespensaDET = IdValesDeDespensa;

                if (!IsNullEstadoDeCuentaCombustible)
                {
                    IdEstadoDeCuentaCombustible = dalMaestra.GetFolio("EstadoDeCuentaCombustibleSAT", IdEstadoDeCuentaCombustible);
                }
                #region Asignando Num_Docs a DataRows
                //gMaestraSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "gMaestraSat").DataContent.Rows)
                    rw["Num_doc"] = IdMaestra + Convert.ToInt32(rw["Num_doc"].ToString());
                //gComprobanteSATENC
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "gComprobanteSATENC").DataContent.Rows)
                {
                    rw["Num_Doc"] = IdComprobante + Convert.ToInt32(rw["Num_Doc"].ToString());
                    // The header's master link is rebased with the same master base, so it matches
                    // the master NUM_DOC.
                    rw["IdgMaestraSAT"] = IdMaestra + Convert.ToInt32(rw["IdgMaestraSAT"].ToString());
                }
                //gComprobanteDETSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "gComprobanteSATDET").DataContent.Rows)
                {
                    // The detail's NUM_DOC held the header offset, so adding the header base links
                    // it to its header.
                    rw["NUM_DOC"] = IdComprobante + Convert.ToInt32(rw["NUM_DOC"].ToString());
                }
                //Aud_ImpuestoProducto
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "Aud_ImpuestoProducto").DataContent.Rows)
                {
                    rw["Num_Doc"] = IdImpuestoProducto + Convert.ToInt32(rw["Num_Doc"].ToString());
                    // IdDetalle was staged from IdDetalleComprobante, and the same counter is
                    // added here.
                    rw["IdDetalle"] = IdDetalleComprobante + Convert.ToInt32(rw["IdDetalle"].ToString());
                }
                //Aud_ImpuestosTraslados
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "Aud_ImpuestosTraslados").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdImpuestoTras + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["IdComprobante"] = IdMaestra + Convert.ToInt32(rw["IdComprobante"].ToString());
                }
                //Aud_ImpuestosRetenciones
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "Aud_ImpuestosRetenciones").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdImpuestoRet + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["IdComprobante"] = IdMaestra + Convert.ToInt32(rw["IdComprobante"].ToString());
                }
                //ComplementosPagosPago
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComplementosPagosPago").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdPago + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["OperacionIdSAT"] = IdMaestra + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //ComplementosPagosDoctoRelacionado
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComplementosPagosDoctoRelacionado").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdPagoDocto + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    // Document and tax-summary links point at payments, so they use the payment
                    // base.
                    rw["OperacionIdSAT"] = IdPago + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //ComplementosPagosImpuestos
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComplementosPagosImpuestos").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdPagoImpuesto + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["OperacionIdSAT"] = IdPago + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //ComplementosPagosTraslado
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComplementosPagosTraslado").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdPagoTras + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    // Transfers and withholdings point at tax summaries, so they use the
                    // tax-summary base.
                    rw["OperacionIdSAT"] = IdPagoImpuesto + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //ComplementosPagosRetencion
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComplementosPagosRetencion").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdPagoRet + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["OperacionIdSAT"] = IdPagoImpuesto + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //gRecibosSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "gRecibosSAT").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdRecibo + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["ComprobanteIdSAT"] = IdComprobante + Convert.ToInt32(rw["ComprobanteIdSAT"].ToString());
                }
                //ComercioExteriorSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComercioExteriorSAT").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdComercioExteriorSAT + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["OperacionIdSAT"] = IdMaestra + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //ComercioExteriorMercanciaSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ComercioExteriorMercanciaSAT").DataContent.Rows)
                {
                    rw["Num_Doc"] = IdComercioExteriorMercanciaSAT + Convert.ToInt32(rw["Num_Doc"].ToString());
                    rw["OperacionIdSAT"] = IdComercioExteriorSAT + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                //MercanciaDescripcionEspecificaSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "MercanciaDescripcionEspecificaSAT").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdMercanciaDescripcionEspecificaSAT + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    rw["OperacionIdSAT"] = IdComercioExteriorMercanciaSAT + Convert.ToInt32(rw["OperacionIdSAT"].ToString());
                }
                if (IsMISATIX)
                {
                    //AddendaNumOrdenSAT
                    foreach (DataRow rw in BooksList.Find(x => x.BookName == "AddendaNumOrdenSAT").DataContent.Rows)
                    {
                        // A null offset is treated as 0, so such a row takes the base folio
                        // itself.
                        rw["NUM_DOC"] = IdnumOrden + (rw["NUM_DOC"] != DBNull.Value ? Convert.ToInt32(rw["NUM_DOC"].ToString()) : 0);
                    }
                }
                //ValesDeDespensaSAT
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ValesDeDespensaSAT").DataContent.Rows)
                {
                    rw["NUM_DOC"] = IdValesDeDespensa + Convert.ToInt32(rw["NUM_DOC"].ToString());
                }
                //ValesDeDespensaSATDET
                foreach (DataRow rw in BooksList.Find(x => x.BookName == "ValesDeDespensaSATDET").DataContent.Rows)
                {
                    rw["Num_Doc"] = IdValesDeDespensaDET + Convert.ToInt32(rw["Num_Doc"].ToString());
                }
                // Configuration is read here and reused for the insert step, so both steps make
                // the same decision about fuel statements.
                generalConfig = generalConfigBAL.GetGeneralConfigInfo();
                //EstadoDeCuentaCombustibleSAT
                if (generalConfig.EstadoDeCuentaCombustible && !IsNullEstadoDeCuentaCombustible)
                {
                    foreach (DataRow rw in BooksList.Find(x => x.BookName == "EstadoDeCuentaCombustibleSAT").DataContent.Rows)
                    {
                        rw["NUM_DOC"] = IdEstadoDeCuentaCombustible + Convert.ToInt32(rw["NUM_DOC"].ToString());
                    }
                }

                #endregion Asignando Num_Docs a DataRows

                #region Inserciones en DB
                // Parents are inserted before children. Each BulkIns uses its own connection with
                // no transaction around the set, so rows already copied remain if a later copy
                // throws.
                BulkIns(MaestraTableName, BooksList.Find(x => x.BookName == "gMaestraSat").DataContent);
                BulkIns(ComprobanteTableName, BooksList.Find(x => x.BookName == "gComprobanteSATENC").DataContent);
                BulkIns(ComprobanteDETTableName, BooksList.Find(x => x.BookName == "gComprobanteSATDET").DataContent);
                BulkIns(ImpuestoProductoTableName, BooksList.Find(x => x.BookName == "Aud_ImpuestoProducto").DataContent);
                BulkIns(ImpuestoTrasTableName, BooksList.Find(x => x.BookName == "Aud_ImpuestosTraslados").DataContent);
                BulkIns(ImpuestoRetTableName, BooksList.Find(x => x.BookName == "Aud_ImpuestosRetenciones").DataContent);
                BulkIns(PagoTableName, BooksList.Find(x => x.BookName == "ComplementosPagosPago").DataContent);
                BulkIns(PagoDoctoTableName, BooksList.Find(x => x.BookName == "ComplementosPagosDoctoRelacionado").DataContent);
                BulkIns(PagoImpuestoTableName, BooksList.Find(x => x.BookName == "ComplementosPagosImpuestos").DataContent);
                BulkIns(PagoTrasTableName, BooksList.Find(x => x.BookName == "ComplementosPagosTraslado").DataContent);
                BulkIns(PagoRetTableName, BooksList.Find(x => x.BookName == "ComplementosPagosRetencion").DataContent);
                BulkIns(ReciboTableName, BooksList.Find(x => x.BookName == "gRecibosSAT").DataContent);
                BulkIns(ComercioExteriorSATTableName, BooksList.Find(x => x.BookName == "ComercioExteriorSAT").DataContent);
                BulkIns(ComercioExteriorMercanciaSATTableName, BooksList.Find(x => x.BookName == "ComercioExteriorMercanciaSAT").DataContent);
                BulkIns(MercanciaDescripcionEspecificaSATTableName, BooksList.Find(x => x.BookName == "MercanciaDescripcionEspecificaSAT").DataContent);
                if (IsMISATIX)
                    BulkIns(numOrdenTableName, BooksList.Find(x => x.BookName == "AddendaNumOrdenSAT").DataContent);
                BulkIns(ValesDeDespensaTableName, BooksList.Find(x => x.BookName == "ValesDeDespensaSAT").DataContent);
                BulkIns(ValesDeDespensaTableNameDET, BooksList.Find(x => x.BookName == "ValesDeDespensaSATDET").DataContent);
                if (generalConfig.EstadoDeCuentaCombustible && !IsNullEstadoDeCuentaCombustible)
                {
                    BulkIns(EstadoDeCuentaCombustibleTableName, BooksList.Find(x => x.BookName == "EstadoDeCuentaCombustibleSAT").DataContent);
                }

                #endregion Inserciones en DB
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Copies the whole table in a single batch. The long timeout allows large runs, and errors
        /// propagate to the caller.
        /// </summary>
        public void BulkIns(string tableName, DataTable dt)
        {
            using (SqlBulkCopy bulk = new SqlBulkCopy(GLOBAL.CONFIG.CONN_STRING_BOOK))
            {
                bulk.DestinationTableName = tableName;
                bulk.BatchSize = dt.Rows.Count;
                bulk.BulkCopyTimeout = 9999;
                bulk.WriteToServer(dt);
                bulk.Close();
            }
        }

        /// <summary>
        /// Sets the Imported flag and appends an "|Importado:" marker to URL for the listed UUIDs.
        /// That marker is what GetDownloadedCFDIs filters on. An empty list counts as success
        /// without any database call.
        /// </summary>
        public bool SetCFDIStatusByUUIDs(int SessionId, string UUIDs, bool Status, string Mssg)
        {
            try
            {
                if (string.IsNullOrEmpty(UUIDs))
                    return true;
                string filtrarUUID = string.Format(" and UUID in ({0})", QuoteUUIDList(UUIDs));
                if (string.IsNullOrEmpty(Mssg))
                    Mssg = "|Importado:OK";
                else
                    Mssg = Funciones.StringLimit("|Importado:" + Mssg, 100, "...");
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {1} set Imported={5}, URL = URL + '{4}' where SessionId = {2} {3} {0}",
                            "\n", CFDITableName, SessionId, filtrarUUID, EscapeSqlText(Mssg), Status ? 1 : 0);
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteNonQuery(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string Mssg2 = string.Format("SetCFDIStatusByUUIDs: {0}", exc.Message);
                Console.WriteLine(Mssg2);
                return false;
            }
        }

        public DataTable GetDownloadedCFDIs(int SessionId, int CFDIType, int Top)
        {
            try
            {
                string orderby = string.Empty;
                // Lists entries downloaded but not imported. The URL check also leaves out entries
                // that were already marked even when Imported was set to 0.
                string sql = string.Format("select top {3} UUID, Cancelled, DateCancellation from {0} where SessionId = {1} and CFDIType = {2} and Downloaded = 1 and Imported=0 and URL not like '%Importado:%';", CFDITableName, SessionId, CFDIType, Top);
                return SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        public DataTable GetDownloadedCFDIsByUUID(int SessionId, int CFDIType, string UUID)
        {
            try
            {
                string orderby = string.Empty;
                string sql = string.Format("select UUID from {0} where SessionId = {1} and CFDIType = {2} and Downloaded = 1 and UUID='{3}';", CFDITableName, SessionId, CFDIType, EscapeSqlText(UUID));
                return SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetFoundedCFDIs: {0}", exc.Message));
            }
        }

        public DataTable GetCFDIsInserted(DateTime fhaini, DateTime fhafin, bool IsReceived)
        {
            try
            {
                CLS_MAESTRA clsGeneral = new CLS_MAESTRA();
                string isPay = string.Empty;
                string table = clsGeneral.GetHeaderTableName("gMaestraSAT");
                // dateadd(dd, datediff(dd, 0, x), 0) cuts a value to midnight, so the range
                // includes both whole end days whatever their times. NUM_DOC > 0 leaves out rows
                // without an assigned folio.
                string query = string.Format("select UUIDSAT from {0} where dateadd(dd, datediff(dd, 0, FechaFacturacionSAT), 0) >= dateadd(dd, datediff(dd, 0, '{1}'), 0) " +
                    "AND dateadd(dd, datediff(dd, 0, FechaFacturacionSAT), 0) <= dateadd(dd, datediff(dd, 0, '{2}'), 0) AND NUM_DOC > 0 AND OrigenSAT {3} 'Proveedores' ;", table, fhaini.ToString("yyyy-MM-dd H:mm:ss"), fhafin.ToString("yyyy-MM-dd H:mm:ss"), IsReceived ? "=" : "<>");
                return SqlHelper.ExecuteDatatable(query, GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetCFDIsInserted: {0}", exc.Message));
            }

        }

        /// <summary>
        /// Throws when the query gives no table. Otherwise it is true when at least one master row
        /// has this UUID.
        /// </summary>
        public bool ExistgMaestra(string UUID)
        {
            try
            {
                string sql = string.Format("select UUIDSAT from gMaestraSAT where UUIDSAT='{0}';", EscapeSqlText(UUID));
                DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                if (dt == null)
                    throw new Exception("Error en la consulta");
                if (dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetCFDIsInserted: {0}", exc.Message));
            }

        }

        /// <summary>
        /// Returns the first matching master number, or 0 when there is none or it is null.
        /// </summary>
        public int GetIdMaestra(string UUID)
        {
            try
            {
                string sql = string.Format("select NUM_DOC from gMaestraSAT where UUIDSAT='{0}';", EscapeSqlText(UUID));
                DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                if (dt == null)
                    return 0;
                if (dt.Rows.Count == 0)
                    return 0;
                if (dt.Rows[0]["NUM_DOC"] == DBNull.Value)
                    return 0;
                return Convert.ToInt32(dt.Rows[0]["NUM_DOC"].ToString());
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetIdMaestra: {0}", exc.Message));
            }

        }

        /// <summary>
        /// True only when the stored XML is present and not empty.
        /// </summary>
        public static bool ExistXMLgMaestraSAT(string UUID)
        {
            try
            {
                string sql = string.Format("select XMLSAT from gMaestraSAT where UUIDSAT='{0}';", EscapeSqlText(UUID));
                DataTable dt = SqlHelper.ExecuteDatatable(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
                if (dt == null)
                    return false;
                if (dt.Rows.Count == 0)
                    return false;
                if (dt.Rows[0]["XMLSAT"] == DBNull.Value)
                    return false;
                if (string.IsNullOrEmpty(dt.Rows[0]["XMLSAT"].ToString()))
                    return false;
                return true;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("ExistXMLgMaestraSAT: {0}", exc.Message));
            }

        }

        /// <summary>
        /// Marks masters as cancelled in a single batch. FechaCambioEstatusSAT keeps its first
        /// value, and the cancellation date is written only when one is given.
        /// </summary>
        public static bool SetStatusByUUIDs(List<string[]> UUIDs, string Mssg)
        {
            try
            {
                if (UUIDs.Count == 0) return true;
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                foreach (var UUID in UUIDs)
                {
                    string dateCancel = string.IsNullOrEmpty(UUID[1].ToString().Trim()) ? "" : string.Format(", FechaCancelacionSAT = '{0}'", Convert.ToDateTime(UUID[1].ToString().Trim()).ToString("yyyy-MM-dd H:mm:ss"));
                    // LIKE with a trailing % matches every UUID that starts with the value,
                    // including longer keys that share the prefix.
                    sql += string.Format("    UPDATE GMAESTRASAT SET CANCELADOSAT=1, INFORMACIONSAT='{2}', FECHACAMBIOESTATUSSAT=CASE WHEN FECHACAMBIOESTATUSSAT IS NULL THEN '{1}' ELSE FECHACAMBIOESTATUSSAT END{3} WHERE UUIDSAT LIKE '{0}%';\n", EscapeSqlText(UUID[0]), DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), EscapeSqlText(Mssg), dateCancel);
                }
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteNonQuery(sql, GLOBAL.CONFIG.CONN_STRING_BOOK, 900));
            }
            catch (Exception exc)
            {
                string Mssg2 = string.Format("SetCFDIStatusByUUIDs: {0}", exc.Message);
                Console.WriteLine(Mssg2);
                return false;
            }
        }

        /// <summary>
        /// Same as the list version but takes rows. A cancellation date with Year 1 (unset) clears
        /// the stored date instead of leaving it unchanged.
        /// </summary>
        public static bool SetStatusByUUID(DataTable dt)
        {
            try
            {
                if (dt.Rows.Count == 0) return true;
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                foreach (DataRow dtr in dt.Rows)
                {
                    string FechaCancelacion = string.Empty;
                    if (Convert.ToDateTime(dtr["FechaCancelacion"]).Year > 1)
                        FechaCancelacion = string.Format(" FechaCancelacionSAT='{0}' ", Convert.ToDateTime(dtr["FechaCancelacion"]).ToString("yyyy-MM-dd H:mm:ss"));
                    else
                        FechaCancelacion = " FechaCancelacionSAT=null ";
                    sql += string.Format("    update {0} set CanceladoSAT=1, InformacionSAT='Cancelado', {2}, FechaCambioEstatusSAT = case when FechaCambioEstatusSAT is null then '{3}' else FechaCambioEstatusSAT end where UUIDSAT like '{1}%'; \n"
                        , "gMaestraSAT", EscapeSqlText(dtr["UUID"].ToString()), FechaCancelacion, DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"));
                }
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                return Convert.ToBoolean(SqlHelper.ExecuteNonQuery(sql, GLOBAL.CONFIG.CONN_STRING_BOOK));
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetStatusByUUID: {0}", exc.Message);
                Console.WriteLine(Mssg);
                return false;
            }
        }

        /// <summary>
        /// Builds a quoted list with no escaping. For example [A, B] becomes 'A','B'. Substring
        /// removes the leading comma.
        /// </summary>
        private static string GetUUIDsAsString(List<string> ls)
        {
            string UUIDs = string.Empty;
            if (ls.Count == 0)
                return string.Empty;
            foreach (string item in ls)
                UUIDs = string.Format("{0},'{1}'", UUIDs, item);
            return UUIDs.Substring(1, UUIDs.Length - 1);
        }

        /// <summary>
        /// Type 0 is the issued import and any other value the received import. Comments are
        /// cleared at the same time.
        /// </summary>
        public static void SetStatusImport(int CFDIType, int ProcessId, bool estatus)
        {
            try
            {
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                sql += string.Format("    update {0} set {1} = {2}, Comments=''", ProcessTableName,
                    CFDIType == 0 ? "ImportFinished" : "ImportFinished2", estatus ? 1 : 0);
                sql += string.Format("    where ProcessId = {0};", ProcessId);
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                SqlHelper.ExecuteScalar(sql, GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception exc)
            {
                string Mssg = string.Format("SetStatusImport: {0}", exc.Message);
                Console.WriteLine(Mssg);
            }
        }

        /// <summary>
        /// A month of 0 means the whole year. Cancelled rows and keys longer than 36 characters are
        /// left out.
        /// </summary>
        public DataTable getDataXML(int anio, int mes)
        {
            string query = string.Empty;
            query += string.Format("BEGIN TRY {0}", "\n");
            query += string.Format("  BEGIN TRANSACTION {0}", "\n");
            query += string.Format("   Select NUM_DOC,RFCEMISORSAT,RFCRECEPTORSAT,TOTALSAT,UUIDSAT,XMLSAT FROM GMAESTRASAT");
            if (mes == 0)
            {
                query += string.Format("    where year(FECHATIMBRADOSAT) = {0} and ISNULL(CANCELADOSAT,0)=0 AND LEN(UUIDSAT)<=36;", anio);
            }
            else
            {
                query += string.Format("    where year(FECHATIMBRADOSAT) = {0} and  month(FECHATIMBRADOSAT) = {1} and ISNULL(CANCELADOSAT,0)=0 AND LEN(UUIDSAT)<=36;", anio, mes);
            }
            query += string.Format("  COMMIT TRANSACTION {0}", "\n");
            query += string.Format("END TRY {0}", "\n");
            query += string.Format("BEGIN CATCH {0}", "\n");
            query += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
            query += string.Format("END CATCH {0}", "\n");
            return SqlHelper.ExecuteDatatable(query, GLOBAL.CONFIG.CONN_STRING_BOOK);
        }

        /// <summary>
        /// Uses the instance ConnectionString, not the global book connection. An error gives an
        /// empty table, not null.
        /// </summary>
        public DataTable CargarStatusProcesos(int SesionId)
        {
            try
            {
                string sql = string.Format("SELECT SearchFinished,DownloadFinished,ImportClients,ImportSuppliers,ImportProducts,ImportEmployes,ImportSuplierProduct,ImportEmployesProduct,Overwrite,InitialDate,FinalDate,KeepFiles FROM {0} WHERE ProcessId={1}", ProcessTableName, SesionId);
                return SqlHelper.ExecuteDatatable(sql, ConnectionString);
            }
            catch (Exception)
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// Marks each UUID as cancelled by exact match on the instance connection. A null or empty
        /// list does nothing, and errors are swallowed.
        /// </summary>
        public void UpdatagMaestraCancelado(int SesionId, List<string[]> UUIDs, string TipoFecha = "Fecha de Facturación")
        {
            try
            {
                if (UUIDs == null) return;
                if (UUIDs.Count < 1) return;
                string Campofecha = string.Empty;
                Campofecha = TipoFecha.Equals("Fecha de Facturación") ? "FechaFacturacionSAT" : "FechaTimbradoSAT";
                string query = string.Empty;
                query += string.Format("BEGIN TRY {0}", "\n");
                query += string.Format("  BEGIN TRANSACTION {0}", "\n");
                foreach (var UUID in UUIDs)
                {
                    string dateCancel = string.IsNullOrEmpty(UUID[1]) ? "" : string.Format(", FechaCancelacionSAT = '{0}'", Convert.ToDateTime(UUID[1].ToString().Trim()).ToString("yyyy-MM-dd H:mm:ss"));
                    query += string.Format("      UPDATE {0} SET CanceladoSAT=1,InformacionSAT='Cancelado', FechaCambioEstatusSAT = case when FechaCambioEstatusSAT is null then '{4}' else FechaCambioEstatusSAT end {6}  WHERE UUIDSAT='{5}' {3}",
                        "gMaestraSat", Campofecha, SesionId, "\n", DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), EscapeSqlText(UUID[0]), dateCancel);

                }
                query += string.Format("  COMMIT TRANSACTION {0}", "\n");
                query += string.Format("END TRY {0}", "\n");
                query += string.Format("BEGIN CATCH {0}", "\n");
                query += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                query += string.Format("END CATCH {0}", "\n");
                SqlHelper.ExecuteNonQuery(query, ConnectionString);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// ProcessId comes from EstatusImportacion, and the finish flag is set to 1. T selects issued
        /// (0) or received for both the finish flag and its retry counter.
        /// </summary>
        public void UpdateImportSATProcess(int EstatusImportacion, int T, string ErrorMessage)
        {
            try
            {
                int ProcessId = EstatusImportacion;
                string ImportFinished = T == 0 ? "ImportFinished" : "ImportFinished2";
                string RetryImport = T == 0 ? "RetryImport" : "RetryImportReceived";
                string sql = string.Empty;
                sql += string.Format("BEGIN TRY {0}", "\n");
                sql += string.Format("  BEGIN TRANSACTION {0}", "\n");
                // A successful import clears the retry counter.
                if (string.IsNullOrEmpty(ErrorMessage))
                    sql += string.Format("    UPDATE {0} SET {4}={1}, {5}=0 where ProcessId={2} {3}",
                            ProcessTableName, 1, ProcessId, "\n", ImportFinished, RetryImport);
                else
                {
                    //SE DEBE PREGUNTAR SI SEARCH Y DOWNLOAD SON 1 Y EL COMENTARIO QUE SI EXISTA LUEGO QUE NO SE ACTUALICE
                    sql += string.Format("  DECLARE @SEARCH AS BIT {0}", "\n");
                    sql += string.Format("  DECLARE @DOWNLOAD AS BIT {0}", "\n");
                    sql += string.Format("  DECLARE @COMMENTS AS NVARCHAR(4000) {0}", "\n");
                    sql += string.Format("  SELECT TOP 1 @SEARCH = SearchFinished, @DOWNLOAD=DownloadFinished, @COMMENTS=Comments FROM {0} WHERE ProcessId = {1} {2} ", ProcessTableName, ProcessId, "\n");
                    // With search and download complete and no comments, an error only sets the
                    // flag and keeps the retry counter. Otherwise the counter is cleared.
                    sql += string.Format("  IF @SEARCH=1 AND @DOWNLOAD=1 AND ISNULL(@COMMENTS,'')='' BEGIN {0}", "\n");
                    sql += string.Format("      UPDATE {0} SET {4}={1} where ProcessId={2} {3}",
                            ProcessTableName, 1, ProcessId, "\n", ImportFinished);
                    sql += string.Format("  END ELSE BEGIN {0}", "\n");
                    sql += string.Format("      UPDATE {0} SET {4}={1}, {5}=0 where ProcessId={2} {3}",
                            ProcessTableName, 1, ProcessId, "\n", ImportFinished, RetryImport);
                    sql += string.Format("  END {0}", "\n");
                }
                sql += string.Format("  COMMIT TRANSACTION {0}", "\n");
                sql += string.Format("END TRY {0}", "\n");
                sql += string.Format("BEGIN CATCH {0}", "\n");
                sql += string.Format("  IF @@TRANCOUNT>0 ROLLBACK {0}", "\n");
                sql += string.Format("END CATCH {0}", "\n");
                SqlHelper.ExecuteNonQuery(sql, ConnectionString);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("UpdateSATProcess: {0}", exc.Message));
            }
        }
        #endregion
    }
}
