/*
 * Every call that takes a connection string goes through Run. Run borrows the connection and
 * transaction of CHKConnections when its connection string matches exactly; otherwise it opens a
 * fresh connection for that one command and disposes it afterwards. Command builds the SqlCommand,
 * opening a closed connection it is given and mapping Hashtable parameters. Fill reads the first
 * result set into a DataTable. Overloads that take a SqlConnection or SqlTransaction skip Run and
 * use the caller's objects as given.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using LORVAVEX.PROCNASA.Clases;

namespace LORVAVEX.PROCNASA.DataAccess
{
    /// <summary>SQL Server access over System.Data.SqlClient. While CHKConnections is set, commands on its connection string join its transaction.</summary>
    public static class SqlHelper
    {
        /// <summary>
        /// One static value for the whole process, so while it is set it applies to every caller,
        /// not only the one that set it.
        /// </summary>
        public static CLS_CHKConnections CHKConnections { get; set; }

        public static DataTable ExecuteDatatable(string query, string connectionString) => ExecuteDatatable(query, null, connectionString, -1);
        public static DataTable ExecuteDatatable(string query, string connectionString, int timeout) => ExecuteDatatable(query, null, connectionString, timeout);
        /// <summary>
        /// A negative timeout such as -1 leaves SqlCommand's default of 30 seconds.
        /// </summary>
        public static DataTable ExecuteDatatable(string query, Hashtable parameters, string connectionString, int timeout) =>
            Run(connectionString, query, CommandType.Text, parameters, timeout, Fill);
        /// <summary>
        /// Command opens the connection if it is closed, but it is not closed here. The caller owns
        /// it.
        /// </summary>
        public static DataTable ExecuteDatatable(string query, SqlConnection connection) => Fill(Command(query, connection, null, CommandType.Text, null, -1));
        public static DataTable ExecuteDatatable(string query, SqlTransaction transaction) => Fill(Command(query, transaction.Connection, transaction, CommandType.Text, null, -1));

        public static int ExecuteNonQuery(string query, string connectionString) => ExecuteNonQuery(query, connectionString, -1);
        /// <summary>
        /// The connection-string overloads of ExecuteNonQuery and ExecuteScalar take no parameters,
        /// so any values must already be in the query text.
        /// </summary>
        public static int ExecuteNonQuery(string query, string connectionString, int timeout) =>
            Run(connectionString, query, CommandType.Text, null, timeout, c => c.ExecuteNonQuery());
        public static int ExecuteNonQuery(string query, SqlConnection connection, SqlTransaction transaction, int timeout = -1) =>
            Command(query, connection, transaction, CommandType.Text, null, timeout).ExecuteNonQuery();

        public static object ExecuteScalar(string query, string connectionString) => ExecuteScalar(query, connectionString, -1);
        public static object ExecuteScalar(string query, string connectionString, int timeout) =>
            Run(connectionString, query, CommandType.Text, null, timeout, c => c.ExecuteScalar());
        public static object ExecuteScalar(string query, SqlConnection connection, SqlTransaction transaction) =>
            Command(query, connection, transaction, CommandType.Text, null, -1).ExecuteScalar();

        /// <summary>Runs a stored procedure; the keys of parameters are its parameter names ("@" is added when missing).</summary>
        public static DataTable GetTableFromStoredProcedure(string procedure, Hashtable parameters, string connectionString, int timeout = -1) =>
            Run(connectionString, procedure, CommandType.StoredProcedure, parameters, timeout, Fill);

        /// <summary>
        /// Any failure to open gives false, including a malformed connection string. A successful
        /// connection is closed again at once.
        /// </summary>
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try { using (var cn = new SqlConnection(connectionString)) { cn.Open(); return true; } }
            catch { return false; }
        }

        /// <summary>
        /// Matches on the table name alone, in any schema. INFORMATION_SCHEMA.TABLES also lists
        /// views, so a view with that name gives true as well.
        /// </summary>
        public static bool TableExists(string tableName, string connectionString) =>
            Convert.ToInt32(Run(connectionString, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @Name", CommandType.Text,
                new Hashtable { { "@Name", tableName } }, -1, c => c.ExecuteScalar())) > 0;

        /// <summary>
        /// A null connection string falls back to the system database. Besides procedures ('P'),
        /// the type list includes scalar, inline and table-valued functions, so a function with
        /// that name also gives true.
        /// </summary>
        public static bool StoreProcedureExists(string name, string connectionString = null) =>
            Convert.ToInt32(Run(connectionString ?? GLOBAL.CONFIG.SystemConnectionString, "SELECT COUNT(*) FROM sysobjects WHERE name = @Name AND type IN ('P','FN','IF','TF')", CommandType.Text,
                new Hashtable { { "@Name", name } }, -1, c => c.ExecuteScalar())) > 0;

        /// <summary>
        /// A borrowed connection stays open and belongs to the CLS_CHKConnections. Only a
        /// connection opened here is disposed, after action returns, so action must finish reading
        /// its results before returning, as Fill and the scalar calls do.
        /// </summary>
        static T Run<T>(string connectionString, string text, CommandType type, Hashtable parameters, int timeout, Func<SqlCommand, T> action)
        {
            var chk = CHKConnections;
            // The comparison is plain string equality. The same database written with other
            // spacing or key order opens its own connection outside the transaction.
            if (chk != null && chk.Connection != null && chk.ConnectionString == connectionString)
                return action(Command(text, chk.Connection, chk.Transaction, type, parameters, timeout));
            using (var cn = new SqlConnection(connectionString))
            {
                cn.Open();
                return action(Command(text, cn, null, type, parameters, timeout));
            }
        }

        static SqlCommand Command(string text, SqlConnection cn, SqlTransaction tr, CommandType type, Hashtable parameters, int timeout)
        {
            // Lets callers pass a closed SqlConnection. When Run has already opened it, this step
            // does nothing.
            if (cn.State != ConnectionState.Open) cn.Open();
            var cmd = new SqlCommand(text, cn, tr) { CommandType = type };
            // 0 means no time limit in SqlCommand, while negative values keep the default.
            if (timeout >= 0) cmd.CommandTimeout = timeout;
            if (parameters != null)
                foreach (DictionaryEntry p in parameters)
                {
                    string name = p.Key.ToString();
                    // Key "Id" becomes "@Id", and a null value is sent as DBNull, so SQL receives
                    // NULL. AddWithValue infers the SQL type from the .NET value.
                    cmd.Parameters.AddWithValue(name.StartsWith("@") ? name : "@" + name, p.Value ?? DBNull.Value);
                }
            return cmd;
        }

        static DataTable Fill(SqlCommand cmd)
        {
            var dt = new DataTable();
            // The adapter opens and closes the connection only when it found it closed. Command
            // has already opened it, so it stays open.
            using (var da = new SqlDataAdapter(cmd)) da.Fill(dt);
            return dt;
        }
    }
}
