using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
   public class CLS_ExportarEspirit_DAL
    {
        /// <summary>
        /// Valor  que especifica la cadena de conexion que se va a utilizar    
        /// </summary>
        public string ConnectionString { get; set; }
        public CLS_ExportarEspirit_DAL()
        {
            if (!string.IsNullOrEmpty(PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            }
        }

        #region Metdodos
        /// <summary>
        /// Este metodo verifica la conexion a la base de datos de Espirit
        /// </summary>
        /// <param name="StringConexionEspirit"></param>
        /// <returns></returns>
        public bool VerificaConexionEspirit(string StringConexionEspirit)
        {
            try
            {
                // Any row count counts as success; only an exception, such as a missing table or
                // no connection, returns false.
                string strSQL = string.Format($"SELECT * FROM dbCAT_GRUPOS;");
                DataTable dt = SqlHelper.ExecuteDatatable(strSQL, StringConexionEspirit);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Este metodo comprueba que la base de datos esta vacia
        /// </summary>
        /// <param name="StringConexionEspirit"></param>
        /// <returns></returns>
        public bool CompruebaBaseVaciaEspirit(string StringConexionEspirit)
        {
            try
            {
                // A database counts as empty when dbCAT_GRUPOS has no rows, or when its rows
                // include the group with key XML001.
                string strSQL = string.Format($"SELECT * FROM dbCAT_GRUPOS;");
                DataTable dt = SqlHelper.ExecuteDatatable(strSQL, StringConexionEspirit);
                if (dt !=  null && dt.Rows.Count > 0)
                {
                    string Consulta2 = string.Format($"SELECT * FROM dbCAT_GRUPOS WHERE (CLAVE = 'XML001');");
                    DataTable dt2 = SqlHelper.ExecuteDatatable(Consulta2, StringConexionEspirit);
                    if (dt2 != null && dt2.Rows.Count > 0)
                        EsVacia = true;
                    else
                        EsVacia = false;
                }
                else
                    EsVacia = true;
            }
            catch (Exception)
            {
                // On any error the result is "not empty", and it is also stored in EsVacia.
                EsVacia = false;
            }

            return EsVacia;
        }
        #endregion
        /// <summary>
        /// This field holds the result of the last call to CompruebaBaseVaciaEspirit.
        /// </summary>
        public bool EsVacia;
    }
}
