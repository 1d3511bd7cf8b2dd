/*
 * Looks up UUIDs in one table and column chosen at construction. Each call opens its own SQL
 * Server connection through the private ExecuteScalar. Table and column names are put into the
 * query text, while the UUID is sent as a parameter. A null UUID is sent as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Data.SqlClient;

using System.ServiceModel;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public class CLS_LoaderQuerys
    {
        string TableName = string.Empty;
        string FieldName = string.Empty;
        string ConnectionString = string.Empty;

        public CLS_LoaderQuerys(string _connectionString, string _TableName, string _FieldName)
        {
            ConnectionString = _connectionString;
            TableName = _TableName;
            FieldName = _FieldName;
        }

        /// <summary>
        /// Returns true when at least one row with this UUID has num_doc above 0; rows with num_doc
        /// of 0 or less count as absent.
        /// </summary>
        public bool ExistByUUID(string _uuid)
        {
            try
            {
                string QueryScalar = string.Format(@"if exists(select num_doc from {0} where {1}=@uuid and num_doc>0) select cast(1 as bit) as [RESULTADO]; else 	select cast(0 as bit) AS [RESULTADO]; ", TableName, FieldName);
                bool rtn = (bool)ExecuteScalar(QueryScalar, ConnectionString, 30, new SqlParameter("@uuid", _uuid ?? string.Empty));
                return rtn;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the num_doc of a matching row with num_doc above 0, or 0 when none matches; if
        /// several rows match, the variable keeps the value of one of them.
        /// </summary>
        public int GetIdByUUID(string _uuid)
        {
            try
            {
                string QueryScalar = string.Format(@"declare @num_doc integer; select @num_doc = num_doc from {0} where {1}=@uuid and num_doc>0; if (isnull(@num_doc,0)>0) select @num_doc as [RESULTADO]; else 	select 0 AS [RESULTADO]; ", TableName, FieldName);
                int rtn = (int)ExecuteScalar(QueryScalar, ConnectionString, 30, new SqlParameter("@uuid", _uuid ?? string.Empty));
                return rtn;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Rejects an empty query or connection string, then runs the query with the given timeout
        /// and returns the first column of the first row. Every failure, that rejection included,
        /// is written to the console and rethrown with the query text and the original message.
        /// </summary>
        private object ExecuteScalar(string Query, string ConnectionString, int CommandTimeout, params SqlParameter[] Parameters)
        {
            try
            {
                if (!string.IsNullOrEmpty(Query) && !string.IsNullOrEmpty(ConnectionString))
                {
                    using (SqlConnection cn = new SqlConnection(ConnectionString))
                    {
                        cn.Open();
                        using (SqlCommand cm = new SqlCommand(Query))
                        {
                            cm.Connection = cn;
                            cm.CommandTimeout = CommandTimeout;
                            if (Parameters != null)
                                cm.Parameters.AddRange(Parameters);
                            object obj = cm.ExecuteScalar();
                            cn.Close();
                            return obj;
                        }
                    }
                }
                else throw new Exception("No recibí los parámetros completos.");
            }
            catch (Exception e)
            {
                string mensaje = string.Format("Error: {1}. Al intentar ejecutar el siguiente query: {0} - SQLConnectedSchema.ExecuteScalar", Query, e.Message);
                Console.WriteLine(mensaje);
                throw new Exception(mensaje);
            }
        }
    }
}
