using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Reads and writes grocery-voucher headers with their detail lines through the book tables
    /// resolved from the master catalog.
    /// </summary>
    public class CLS_ValesDeDespensa_DAL
    {
        #region Propiedades
        private CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA MaestraDal;
        /// <summary>
        /// Valor  que especifica la cadena de conexion que se va a utilizar
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Valor que contiene el nombre de la tabla cabecero de los Vales de despensa.
        /// </summary>
        public const string BookName = "ValesDeDespensaSAT";
        /// <summary>
        /// Valor que contiene el nombre de la tabla cabecero del libro de los Vales de despensa
        /// </summary>
        public string HeaderTableName = string.Empty;
        /// <summary>
        /// Valor que contiene el nombre de la tabla detalle del libro de los Vales de despensa
        /// </summary>
        public string DetailTableName = string.Empty;
        #endregion
        #region Constructores
        /// <summary>
        /// Constructor de la clase, contiene los nombres de las tablas donde se almacenan los datos de Vales de despensa.
        /// </summary>
        public CLS_ValesDeDespensa_DAL()
        {
            // The table names are resolved only when a global connection string exists; otherwise
            // they stay empty, and the read and write methods return null or 0.
            if (!string.IsNullOrEmpty(PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                MaestraDal = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                HeaderTableName = MaestraDal.GetHeaderTableName(BookName);
                DetailTableName = MaestraDal.GetDetailTableName(BookName);
            }
        }
        #endregion
        #region  Metdodos

        /// <summary>
        /// Método que busca un registro la tabla de Vales de despensa y regresa un objeto de tipo CLS_ValesDeDespensa_Info
        /// </summary>
        /// <param name="Id">Valor de tipo entero que específica el identificador del registro que se desea buscar.</param>
        /// <returns>Retorna un objeto de tipo CLS_ValesDeDespensa_Info</returns>
        public EntityObjects.CLS_ValesDeDespensa_Info GetEntityObject(int Id)
        {
            if (!string.IsNullOrEmpty(HeaderTableName))
            {

                // Id is formatted straight into the SQL text, so it is always an integer literal.
                string strSQL = string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", HeaderTableName, Id);
                DataTable dt = SqlHelper.ExecuteDatatable(strSQL, ConnectionString);
                // Only the first row is mapped, even if several share the same NUM_DOC.
                if (dt != null && dt.Rows.Count > 0) return GetEntityObject(dt.Rows[0]);
            }
            return null;

        }
        /// <summary>
        /// Método que regresa un objeto de tipo de Vales de despensa para poder usarlo en la aplicación.
        /// </summary>
        /// <param name="row">Fila que contiene los datos de los Vales de despensa.</param>
        /// <returns>Retorna un objeto de tipo CLS_ValesDeDespensa_Info</returns>
        private EntityObjects.CLS_ValesDeDespensa_Info GetEntityObject(DataRow row)
        {
            if (row != null)
            {
                EntityObjects.CLS_ValesDeDespensa_Info info = new EntityObjects.CLS_ValesDeDespensa_Info();
                // DBNull columns are skipped and leave the entity defaults in place.
                if (row["NUM_DOC"] != DBNull.Value) info.Id = Convert.ToInt32(row["NUM_DOC"]);
                if (row["versionSAT"] != DBNull.Value) info.version = Convert.ToDouble(row["versionSAT"]);
                if (row["tipoOperacionSAT"] != DBNull.Value) info.tipoOperacion = row["tipoOperacionSAT"].ToString();
                if (row["registroPatronalSAT"] != DBNull.Value) info.registroPatronal = row["registroPatronalSAT"].ToString();
                if (row["numeroDeCuentaSAT"] != DBNull.Value) info.numeroDeCuenta = row["numeroDeCuentaSAT"].ToString();
                if (row["totalSAT"] != DBNull.Value) info.total = Convert.ToDouble(row["totalSAT"]);
                if (row["UUIDSAT"] != DBNull.Value) info.UUID = row["UUIDSAT"].ToString();
                // Details are loaded only for positive ids; deleted rows have negative ids, so
                // they come back without details.
                if (info.Id > 0)
                {
                    info.Detalles = GetDetalle(info.Id);
                }
                return info;
            }
            else
            {
                // The text passed here becomes the parameter name of the exception, not its
                // message.
                throw new ArgumentNullException("El Valor del registro especificado está vacio.");
            }

        }
        /// <summary>
        /// Método que inserta un registro en los vales de despensa.
        /// </summary>
        /// <param name="ValesDeDespensa">Objeto de tipo CLS_ValesDeDespensa_Info que se usa para guardar el registro en la BD.</param>
        /// <returns>Retorna un valor de tipo entero que representa el id insertado con respecto al registro en la base de datos</returns>
        public int Insert(EntityObjects.CLS_ValesDeDespensa_Info ValesDeDespensa)
        {
            try
            {
                // A null argument, or a missing header table, returns 0 instead of throwing.
                if (ValesDeDespensa != null)
                {
                    List<CLS_FieldValues> lstFieldValues = new List<CLS_FieldValues>();
                    // ToString uses the current culture, so with a comma decimal separator 1.5
                    // becomes "1,5" in the text given to the book layer.
                    lstFieldValues.Add(new CLS_FieldValues("versionSAT", ValesDeDespensa.version.ToString().Trim(), FieldType.typeNUMERIC));
                    lstFieldValues.Add(new CLS_FieldValues("tipoOperacionSAT", ValesDeDespensa.tipoOperacion, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("registroPatronalSAT", ValesDeDespensa.registroPatronal, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("numeroDeCuentaSAT", ValesDeDespensa.numeroDeCuenta, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("totalSAT", ValesDeDespensa.total.ToString().Trim(), FieldType.typeNUMERIC));
                    lstFieldValues.Add(new CLS_FieldValues("UUIDSAT", ValesDeDespensa.UUID, FieldType.typeTEXT));
                    List<List<CLS_FieldValues>> lstDetalle = new List<List<CLS_FieldValues>>();
                    // A null Detalles list throws here, and the exception is rewrapped below.
                    foreach (EntityObjects.CLS_ValesDeDespensaDET_Info item in ValesDeDespensa.Detalles)
                    {
                        List<CLS_FieldValues> subItem = new List<CLS_FieldValues>();
                        subItem.Add(new CLS_FieldValues("identificadorSAT", item.identificador, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("fechaSAT", item.fecha.ToString().Trim(), FieldType.typeFecha));
                        subItem.Add(new CLS_FieldValues("rfcSAT", item.rfc, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("curpSAT", item.curp, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("nombreSAT", item.nombre, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("numSeguridadSocialSAT", item.numSeguridadSocial, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("importeSAT", item.importe.ToString().Trim(), FieldType.typeNUMERIC));
                        lstDetalle.Add(subItem);
                    }
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        // The header and all of its detail rows go to the book layer together; its
                        // return value is taken as the new id.
                        return CoreFoundation.eBOOK.DataLayer.Functions.InsertinBook(CLS_ValesDeDespensa_DAL.BookName, lstFieldValues, lstDetalle, ConnectionString);
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
            return 0;
        }
        /// <summary>
        /// Método que actualiza un registro de Vales de despensa.
        /// </summary>
        /// <param name="ValesDeDespensa">Objeto de tipo CLS_ValesDeDespensa_Info que se pasa para actualizar un registro en la tabla de Vales de despensa.</param>
        /// <returns></returns>
        public int Update(EntityObjects.CLS_ValesDeDespensa_Info ValesDeDespensa)
        {
            // Builds the same field lists as Insert; both must change together if a column is
            // added.
            try
            {
                if (ValesDeDespensa != null)
                {
                    List<CLS_FieldValues> lstFieldValues = new List<CLS_FieldValues>();
                    lstFieldValues.Add(new CLS_FieldValues("versionSAT", ValesDeDespensa.version.ToString().Trim(), FieldType.typeNUMERIC));
                    lstFieldValues.Add(new CLS_FieldValues("tipoOperacionSAT", ValesDeDespensa.tipoOperacion, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("registroPatronalSAT", ValesDeDespensa.registroPatronal, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("numeroDeCuentaSAT", ValesDeDespensa.numeroDeCuenta, FieldType.typeTEXT));
                    lstFieldValues.Add(new CLS_FieldValues("totalSAT", ValesDeDespensa.total.ToString().Trim(), FieldType.typeNUMERIC));
                    lstFieldValues.Add(new CLS_FieldValues("UUIDSAT", ValesDeDespensa.UUID, FieldType.typeTEXT));
                    List<List<CLS_FieldValues>> lstDetalle = new List<List<CLS_FieldValues>>();
                    foreach (EntityObjects.CLS_ValesDeDespensaDET_Info item in ValesDeDespensa.Detalles ?? new List<EntityObjects.CLS_ValesDeDespensaDET_Info>())
                    {
                        List<CLS_FieldValues> subItem = new List<CLS_FieldValues>();
                        subItem.Add(new CLS_FieldValues("identificadorSAT", item.identificador, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("fechaSAT", item.fecha.ToString().Trim(), FieldType.typeFecha));
                        subItem.Add(new CLS_FieldValues("rfcSAT", item.rfc, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("curpSAT", item.curp, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("nombreSAT", item.nombre, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("numSeguridadSocialSAT", item.numSeguridadSocial, FieldType.typeTEXT));
                        subItem.Add(new CLS_FieldValues("importeSAT", item.importe.ToString().Trim(), FieldType.typeNUMERIC));
                        lstDetalle.Add(subItem);
                    }
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        // The target row is chosen by ValesDeDespensa.Id, and the detail rows sent
                        // here are the ones stored for it.
                        return CoreFoundation.eBOOK.DataLayer.Functions.UpdateinBook(CLS_ValesDeDespensa_DAL.BookName, lstFieldValues, lstDetalle, ValesDeDespensa.Id, ConnectionString);
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
            return 0;
        }
        /// <summary>
        /// Método que elimina un registro de la tabla de Vales de despensa.
        /// </summary>
        /// <param name="Id">Valor que especifica el registro que se desea eliminar en la tabla de Vales de despensa.</param>
        /// <returns>Retorna un valor de tipo entero que especifica si se ha eliminado correctamente el registro en la tabla o no.</returns>
        public int Delete(int Id)
        {
            // This is a soft delete: NUM_DOC is negated, so id 42 becomes -42 and drops out of the
            // positive-id filters used elsewhere. Deleting the same id a second time matches no
            // row.
            string strSQL = string.Format("UPDATE {0} SET NUM_DOC = NUM_DOC * -1 WHERE NUM_DOC = {1}; SELECT @@RowCount ", HeaderTableName, Id);
            // The result is the value ExecuteNonQuery returns, not the value produced by the
            // trailing SELECT.
            return Convert.ToInt32(SqlHelper.ExecuteNonQuery(strSQL, ConnectionString));
        }
        /// <summary>
        /// Método que ontiene los detalles de los vales de despensa de un registro en la BD.
        /// </summary>
        /// <param name="Id">Valor que especifica el registro al que se van a buscar los detalles de los vales de despensa.</param>
        /// <returns>Retorna una lista de objetos de tipo CLS_ValesDeDespensaDET_Info</returns>
        public List<EntityObjects.CLS_ValesDeDespensaDET_Info> GetDetalle(int Id)
        {
            DataTable detalles;
            string strSQL = string.Empty;
            try
            {
                // With no detail table name, an empty SQL string is sent, and the error it raises
                // is turned into null by the catch.
                if (!string.IsNullOrEmpty(DetailTableName)) { strSQL = string.Format("SELECT * FROM {0} WHERE NUM_DOC={1}", DetailTableName, Id); }
                detalles = SqlHelper.ExecuteDatatable(strSQL, ConnectionString);
                // Both "no rows" and "error" return null, never an empty list, so callers must
                // check for null.
                if (detalles != null && detalles.Rows.Count > 0)
                {
                    List<EntityObjects.CLS_ValesDeDespensaDET_Info> detalleResult = new List<EntityObjects.CLS_ValesDeDespensaDET_Info>();
                    foreach (DataRow item in detalles.Rows)
                    {
                        detalleResult.Add(GetDetailEntityObject(item));
                    }
                    return detalleResult;
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Método que obtiene el objeto de los detalles de los vales de despensa.
        /// </summary>
        /// <param name="row">Valor de tipo DataRow que contiene los datos de los detalles de los vales de despensa.</param>
        /// <returns>Retorna un objeto CLS_ValesDeDespensaDET_Info</returns>
        public EntityObjects.CLS_ValesDeDespensaDET_Info GetDetailEntityObject(DataRow row)
        {
            try
            {
                EntityObjects.CLS_ValesDeDespensaDET_Info info = new EntityObjects.CLS_ValesDeDespensaDET_Info();
                if (row["Num_Doc"] != DBNull.Value) info.Id = Convert.ToInt32(row["Num_Doc"]);
                if (row["identificadorSAT"] != DBNull.Value) info.identificador = row["identificadorSAT"].ToString();
                // Convert.ToDateTime depends on the type the provider returns for this column.
                if (row["fechaSAT"] != DBNull.Value) info.fecha = Convert.ToDateTime(row["fechaSAT"]);
                if (row["rfcSAT"] != DBNull.Value) info.rfc = row["rfcSAT"].ToString();
                if (row["curpSAT"] != DBNull.Value) info.curp = row["curpSAT"].ToString();
                if (row["nombreSAT"] != DBNull.Value) info.nombre = row["nombreSAT"].ToString();
                if (row["numSeguridadSocialSAT"] != DBNull.Value) info.numSeguridadSocial = row["numSeguridadSocialSAT"].ToString();
                if (row["importeSAT"] != DBNull.Value) info.importe = Convert.ToDouble(row["importeSAT"]);
                return info;
            }
            catch
            {
                // A row that fails to map becomes a null entry in the detail list rather than an
                // error.
                return null;
            }
        }
        #endregion
    }
}
