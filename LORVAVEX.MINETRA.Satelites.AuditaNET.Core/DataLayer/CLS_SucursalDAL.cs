/*
 * Loads branch records for the "Aud_Sucursales" book and turns each row into a CLS_SucursalInfo.
 * The constructor copies the global connection string. GetSucursales calls GetSucursalesTable,
 * which asks CLS_MAESTRA for the physical header table name using that same connection string,
 * selects rows with num_doc above zero and returns the DataTable for mapping. Errors from either
 * step reach the caller.
 */
using System;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Clase para tener acceso a las tablas relativas a las sucursales.
    /// </summary>
    internal class CLS_SucursalDAL
    {
        /// <summary>
        /// Constructor De la Clase
        /// </summary>
        public CLS_SucursalDAL()
        {
            // When the global string is null or empty, ConnectionString stays unset, and a caller
            // must assign it before calling GetSucursales, because both the table-name lookup and
            // the query use it.
            if (!string.IsNullOrEmpty(PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            }
        }
        /// <summary>
        /// String de conexion a la BD
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Nombre del Libro para consulta de las sucursales
        /// </summary>
        public const string m_BookNamePrefix = "Aud_Sucursales";
        /// <summary>
        /// Nombre de la tabla en donde se guardan las sucursales
        /// </summary>
        private string TableName = string.Empty;
        /// <summary>
        /// Función para obtener la sucursal desde sql
        /// </summary>
        /// <returns></returns>
        public List<EntityObjects.CLS_SucursalInfo> GetSucursales()
        {
            try
            {
                DataTable sucursales = GetSucursalesTable();
                List<EntityObjects.CLS_SucursalInfo> SucursalesInfo = new List<EntityObjects.CLS_SucursalInfo>();
                // A null or zero-row table yields an empty list rather than null, so callers can
                // enumerate the result directly.
                if (sucursales != null && sucursales.Rows.Count > 0)
                {
                    foreach (DataRow item in sucursales.Rows)
                    {
                        EntityObjects.CLS_SucursalInfo infonuevo = new EntityObjects.CLS_SucursalInfo();
                        // Columns are read by name, so each one must exist in the header table or
                        // the indexer throws. Convert.ToString turns a database NULL into an empty
                        // string, while Convert.ToInt32 on a NULL num_doc throws.
                        infonuevo.Id = (item["num_doc"] != null) ? Convert.ToInt32(item["num_doc"]) : 0;
                        infonuevo.Nombre = (item["Nombre"] != null) ? Convert.ToString(item["Nombre"]) : "";
                        infonuevo.RFC = (item["Rfc"] != null) ? Convert.ToString(item["Rfc"]) : "";
                        infonuevo.Calle = (item["Calle"] != null) ? Convert.ToString(item["Calle"]) : "";
                        infonuevo.NoExterior = (item["NoExterior"] != null) ? Convert.ToString(item["NoExterior"]) : "";
                        infonuevo.NoInterior = (item["NoInterior"] != null) ? Convert.ToString(item["NoInterior"]) : "";
                        infonuevo.Colonia = (item["Colonia"] != null) ? Convert.ToString(item["Colonia"]) : "";
                        infonuevo.Referencia = (item["Referencia"] != null) ? Convert.ToString(item["Referencia"]) : "";
                        infonuevo.Localidad = (item["Localidad"] != null) ? Convert.ToString(item["Localidad"]) : "";
                        infonuevo.Municipio = (item["Municipio"] != null) ? Convert.ToString(item["Municipio"]) : "";
                        infonuevo.Estado = (item["Estado"] != null) ? Convert.ToString(item["Estado"]) : "";
                        infonuevo.Pais = (item["Pais"] != null) ? Convert.ToString(item["Pais"]) : "";
                        infonuevo.CodigoPostal = (item["CodigoPostal"] != null) ? Convert.ToString(item["CodigoPostal"]) : "";
                        infonuevo.Telefono = (item["Telefono"] != null) ? Convert.ToString(item["Telefono"]) : "";
                        infonuevo.LugarExpedicion = (item["LugarExpedicion"] != null) ? Convert.ToString(item["LugarExpedicion"]) : "";
                        SucursalesInfo.Add(infonuevo);
                    }
                }
                return SucursalesInfo;

            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        public DataTable GetSucursalesTable()
        {
            try
            {
                // A new CLS_MAESTRA is built on each call with this instance's ConnectionString,
                // so a later change to that property takes effect on the next lookup.
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA MaestraDal = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                string NombreTablaLibro = MaestraDal.GetHeaderTableName(m_BookNamePrefix);
                // The resolved table name is spliced into the SQL text, and rows whose num_doc is
                // zero or negative, such as -12, are left out of the result.
                string strSQL = string.Format("select * from {0} where (num_doc>0)", NombreTablaLibro);
                DataTable dt = SqlHelper.ExecuteDatatable(strSQL, ConnectionString);
                return dt;

            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
    }
}
