/*
 * Opens one connection and transaction on the system connection string. While
 * SqlHelper.CHKConnections points at this object, SqlHelper runs calls with that exact string
 * inside this transaction. Closing commits or rolls back, then disposes the connection. It clears
 * that pointer first, so later calls open their own connections.
 */
using System.Data.SqlClient;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.PROCNASA.Clases
{
    /// <summary>One connection and transaction on the system database for a structure check; SqlHelper joins it while it is set.</summary>
    public class CLS_CHKConnections
    {
        public string ConnectionString { get; private set; }
        public SqlConnection Connection { get; private set; }
        public SqlTransaction Transaction { get; private set; }

        public void StartConnectionsAndTransactions()
        {
            // The string is kept so SqlHelper.Run can compare it with each call's connection
            // string. Only an exact match joins the transaction.
            ConnectionString = GLOBAL.CONFIG.SystemConnectionString;
            Connection = new SqlConnection(ConnectionString);
            Connection.Open();
            Transaction = Connection.BeginTransaction();
        }

        public void CloseWithCommit() => Close(true);
        public void CloseWithRollBack() => Close(false);

        void Close(bool commit)
        {
            // Detaching before commit or dispose means no SqlHelper call can pick up a finished
            // connection. A different instance set there is left alone.
            if (SqlHelper.CHKConnections == this) SqlHelper.CHKConnections = null;
            if (Transaction != null) { if (commit) Transaction.Commit(); else Transaction.Rollback(); }
            Connection?.Dispose();
            // Clearing both fields makes a second Close do nothing to the database.
            Transaction = null; Connection = null;
        }
    }
}
