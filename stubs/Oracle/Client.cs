// Stand-in for Oracle.ManagedDataAccess (Oracle.ManagedDataAccess.Client): no Oracle client or server is
// available here, so opening a connection (and anything that needs one) throws an OracleException saying so.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleException : DbException
    {
        public OracleException(string message) : base(message) { }
    }

    public class OracleConnection : IDisposable
    {
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; set; }
        public void Open() => throw NotAvailable();
        public void Close() { }
        public void Dispose() { }
        public OracleTransaction BeginTransaction(IsolationLevel isolationLevel) => throw NotAvailable();
        internal static OracleException NotAvailable() =>
            new OracleException("Oracle.ManagedDataAccess stand-in: no Oracle server can be reached from this build, so the connection cannot be opened.");
    }

    public class OracleTransaction
    {
        public void Commit() => throw OracleConnection.NotAvailable();
        public void Rollback() { }
    }

    public class OracleCommand
    {
        public OracleConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public OracleTransaction Transaction { get; set; }
    }

    public class OracleDataAdapter
    {
        public OracleCommand SelectCommand { get; set; }
        public OracleCommand InsertCommand { get; set; }
        public int Fill(DataSet dataSet, string srcTable) => throw OracleConnection.NotAvailable();
        public int Update(DataSet dataSet, string srcTable) => throw OracleConnection.NotAvailable();
    }

    public class OracleCommandBuilder
    {
        /// <summary>
        /// The adapter is ignored here, whereas the Oracle builder attaches itself to the adapter
        /// it is given.
        /// </summary>
        public OracleCommandBuilder(OracleDataAdapter adapter) { }
        public OracleCommand GetInsertCommand() => throw OracleConnection.NotAvailable();
    }
}
