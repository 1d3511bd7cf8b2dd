using System.Data.SqlClient;

namespace LORVAVEX.PROCNASA.DataLayer
{
    /// <summary>A connection with its open transaction, handed to data-layer calls that must run inside it.</summary>
    public class CLS_SqlCommandWithTransaction
    {
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
    }
}
