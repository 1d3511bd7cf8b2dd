/*
 * Reads and writes investigation status records in a table whose physical name is looked up on
 * each call through CLS_MAESTRA.GetHeaderTableName with BookName. Reads keep only rows with a
 * positive NUM_DOC and map each one to CLS_EstatusInvestigacionInfo through the DataRow overload
 * of GetEntityObject. Inserts and updates build an Estatus/Descripcion field list and pass it to
 * Functions.InsertinBook or UpdateinBook. Delete negates NUM_DOC instead of removing the row,
 * which is why every read filters on a positive NUM_DOC. InstallDefaultValues seeds or reshapes
 * the status catalogue by combining the read, update and insert methods.
 */
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Articulo69
{
    /// <summary>
    /// The instance holds only its connection string and the last looked-up table name, so
    /// ConnectionString must be usable before any data method is called.
    /// </summary>
    public class CLS_EstatusInvestigacionDAL
    {
        /// <summary>
        /// Key passed to GetHeaderTableName to find the table, and to InsertinBook/UpdateinBook to
        /// name the target.
        /// </summary>
        public const string BookName = "EstatusInvestigacion";

        /// <summary>
        /// Used for every table-name lookup and query; the constructor fills it from CONFIG, and
        /// callers may replace it afterwards.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Overwritten by Insert, Update, Delete and ListaEstatusInvestigacion just before use, so
        /// calls sharing one instance also share this value; the GetEntityObject overloads use a
        /// local instead.
        /// </summary>
        private string HeaderTableName = String.Empty;

        public CLS_EstatusInvestigacionDAL()
        {
            // When the system connection string is null or empty, ConnectionString stays null
            // until a caller sets it.
            if (!String.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                this.ConnectionString = CONFIG.SystemConnectionString;
            }
        }

        /// <summary>
        /// Returns every active record, or an empty list when the table-name lookup yields an empty
        /// name.
        /// </summary>
        public List<CLS_EstatusInvestigacionInfo> GetEntityObject()
        {
            try
            {
                CLS_EstatusInvestigacionInfo retObj = new CLS_EstatusInvestigacionInfo();

                CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                string tabla = clsMaestra.GetHeaderTableName(CLS_EstatusInvestigacionDAL.BookName);

                List<CLS_EstatusInvestigacionInfo> query = new List<CLS_EstatusInvestigacionInfo>();

                if (!String.IsNullOrEmpty(tabla))
                {
                    // The looked-up table name is formatted straight into the SQL, and rows with
                    // NUM_DOC of zero or below (for example, ones negated by Delete) are skipped.
                    string sSql = string.Format("Select * from {0} where num_doc > 0;", tabla);

                    DataTable dtquery = SqlHelper.ExecuteDatatable(sSql, this.ConnectionString);

                    foreach (DataRow row in dtquery.Rows)
                    {
                        query.Add(this.GetEntityObject(row));
                    }
                }

                return query;
            }
            catch (Exception vError)
            {
                // The rethrown exception carries only the original message, so callers see a plain
                // Exception rather than the original type and stack.
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Requires the row to have NUM_DOC, Estatus and Descripcion columns, because the DataRow
        /// indexer throws for a missing column; a DBNull value leaves that property at its default.
        /// </summary>
        public CLS_EstatusInvestigacionInfo GetEntityObject(DataRow row)
        {
            CLS_EstatusInvestigacionInfo retObj = new CLS_EstatusInvestigacionInfo();
            try
            {
                if (row["NUM_DOC"] != DBNull.Value) retObj.Id = Convert.ToInt32(row["NUM_DOC"]);
                if (row["Estatus"] != DBNull.Value) retObj.Estatus = row["Estatus"].ToString();
                if (row["Descripcion"] != DBNull.Value) retObj.Descripcion = row["Descripcion"].ToString();
                
                return retObj;
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Returns null when the table name is empty or no active row matches. For example, after
        /// Delete(5) the row holds NUM_DOC -5, so GetEntityObject(5) finds nothing, and a negative
        /// id never matches because of the num_doc &gt; 0 clause.
        /// </summary>
        public CLS_EstatusInvestigacionInfo GetEntityObject(Int32 id)
        {
            try
            {
                CLS_EstatusInvestigacionInfo retObj = new CLS_EstatusInvestigacionInfo();

                CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                string tabla = clsMaestra.GetHeaderTableName(BookName);

                if (!String.IsNullOrEmpty(tabla))
                {
                    string sSql = string.Format("select * from {0} where (num_doc >0) and (num_doc ={1})", tabla, id);

                    DataTable dtquery = SqlHelper.ExecuteDatatable(sSql, this.ConnectionString);
                    // Only the first matching row is mapped; the null check covers a helper that
                    // returns no table.
                    if (dtquery != null && dtquery.Rows.Count > 0)
                    {
                        return this.GetEntityObject(dtquery.Rows[0]);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Id is not sent, so the book assigns the key. Returns InsertinBook's result, or 0 when
        /// the argument is null or the table name is empty. Descripcion must not be null, because
        /// ToString is called on it.
        /// </summary>
        public Int32 Insert(CLS_EstatusInvestigacionInfo Articulo69Info)
        {
            try
            {
                if (Articulo69Info != null)
                {
                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();

                    fields.Add(new CLS_FieldValues("Estatus", Articulo69Info.Estatus, ModEnums.FieldType.UNICODE));
                    fields.Add(new CLS_FieldValues("Descripcion", Articulo69Info.Descripcion.ToString(), ModEnums.FieldType.UNICODE));

                    CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                    HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(HeaderTableName))
                    {
                        return Functions.InsertinBook(BookName, fields, null, ConnectionString);
                    }

                }
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }

            return 0;
        }

        /// <summary>
        /// The row must contain Estatus and Descripcion columns; a DBNull value becomes an empty
        /// string through ToString. Returns 0 on a null row or an empty table name.
        /// </summary>
        public Int32 Insert(DataRow nRow)
        {
            try
            {
                if (nRow != null)
                {
                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();

                    fields.Add(new CLS_FieldValues("Estatus", nRow["Estatus"].ToString(), ModEnums.FieldType.UNICODE));
                    fields.Add(new CLS_FieldValues("Descripcion", nRow["Descripcion"].ToString(), ModEnums.FieldType.UNICODE));

                    CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                    HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(HeaderTableName))
                    {
                        return Functions.InsertinBook(BookName, fields, null, ConnectionString);
                    }

                }
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }

            return 0;
        }


        /// <summary>
        /// Id chooses the record to change. Unlike Insert, a null argument or an empty table name
        /// returns Int32.MinValue, so callers must tell this apart from Insert's 0. Descripcion
        /// must not be null here either.
        /// </summary>
        public Int32 Update(CLS_EstatusInvestigacionInfo Articulo69Info)
        {
            try
            {
                if (Articulo69Info != null)
                {
                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();

                    fields.Add(new CLS_FieldValues("Estatus", Articulo69Info.Estatus, ModEnums.FieldType.UNICODE));
                    fields.Add(new CLS_FieldValues("Descripcion", Articulo69Info.Descripcion.ToString(), ModEnums.FieldType.UNICODE));

                    CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                    HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(HeaderTableName))
                    {
                        return Functions.UpdateinBook(BookName, fields, null, Articulo69Info.Id, ConnectionString);
                    }
                }
                return Int32.MinValue;
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// The key is read from an "ID" column, not NUM_DOC as the read mapping uses, so rows taken
        /// from ListaEstatusInvestigacion need that column added. A DBNull ID makes Convert.ToInt32
        /// throw.
        /// </summary>
        public Int32 Update(DataRow nRow)
        {
            try
            {
                if (nRow != null)
                {

                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();

                    fields.Add(new CLS_FieldValues("Estatus", nRow["Estatus"].ToString(), ModEnums.FieldType.UNICODE));
                    fields.Add(new CLS_FieldValues("Descripcion", nRow["Descripcion"].ToString(), ModEnums.FieldType.UNICODE));

                    CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                    HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(HeaderTableName))
                    {
                        return Functions.UpdateinBook(BookName, fields, null, Convert.ToInt32(nRow["ID"]), ConnectionString);
                    }
                }
                return Int32.MinValue;
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Soft delete: NUM_DOC 7 becomes -7, which hides the row from every read. Calling it again
        /// with 7 matches nothing, while Delete(-7) turns -7 back into 7. Returns Int32.MinValue
        /// when the table name is empty.
        /// </summary>
        public Int32 Delete(Int32 id)
        {
            try
            {

                CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                if (!String.IsNullOrEmpty(HeaderTableName))
                {
                    string sSql = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1};", HeaderTableName,id);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sSql, ConnectionString));
                }

                return Int32.MinValue;
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Returns NUM_DOC, Estatus and descripcion for active rows; when the table name is empty
        /// the result is a DataTable with no columns.
        /// </summary>
        public DataTable ListaEstatusInvestigacion()
        {
            DataTable dtRetorno = new DataTable();

            try
            {
                CLS_MAESTRA clsMaestra = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                HeaderTableName = clsMaestra.GetHeaderTableName(BookName);

                if (!String.IsNullOrEmpty(HeaderTableName))
                {
                    string sSql = string.Format("SELECT NUM_DOC,Estatus,descripcion FROM {0} where NUM_DOC>0;", HeaderTableName);
                    return (dtRetorno = SqlHelper.ExecuteDatatable(sSql, ConnectionString));
                }

                return dtRetorno;
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

        /// <summary>
        /// Returns true only when the catalogue was empty and the full seed ran. It returns false
        /// on the other paths, even when records were updated or inserted. If the table-name lookup
        /// is empty, GetEntityObject gives an empty list, so the seed path runs, each Insert
        /// returns 0 without writing, and the method still returns true.
        /// </summary>
        public bool InstallDefaultValues()
        {
            try
            {

                // GetEntityObject returns a list or throws, so the null checks below never change
                // the outcome; only Count selects the path.
                List<CLS_EstatusInvestigacionInfo> clEstatus = GetEntityObject();
                // Revisamos si existe el Registro de "Remover Estatus"
                CLS_EstatusInvestigacionInfo orRemoverEstatus = clEstatus.FirstOrDefault(x => x.Estatus == "Remover Estatus");
                // Matching uses exact, case-sensitive text including accents, so a record spelled
                // differently counts as missing.
                CLS_EstatusInvestigacionInfo orEnPlazo = clEstatus.FirstOrDefault(x => x.Estatus == "En Plazo");

                // A non-empty catalogue without "En Plazo" is rewritten in place: records 1 to 4
                // get the first four statuses and four new statuses are appended. A later run
                // finds "En Plazo" and skips this block, which keeps the appends from repeating.
                if (clEstatus != null && clEstatus.Count > 0 && orEnPlazo == null)
                {
                    CLS_EstatusInvestigacionInfo orEnPlazoInfo = new CLS_EstatusInvestigacionInfo();
                    // Update targets the fixed ids 1 to 4 whatever text those records held before,
                    // so their old statuses are replaced.
                    orEnPlazoInfo.Id = 1;
                    orEnPlazoInfo.Estatus = "En Plazo";
                    orEnPlazoInfo.Descripcion = "Está dentro del plazo de 30 días hábiles para acreditar las operaciones contando a partir del día en que se publicó el proveedor como Definitivo en el Diario Oficial de la Federación.";
                    Update(orEnPlazoInfo);
                    
                    CLS_EstatusInvestigacionInfo orPresenatadoInfo = new CLS_EstatusInvestigacionInfo();
                    orPresenatadoInfo.Id = 2;
                    orPresenatadoInfo.Estatus = "Presentado";
                    orPresenatadoInfo.Descripcion = "Se presentó documentación al SAT dentro del plazo de 30 días y se encuentra en espera de la resolución.";
                    Update(orPresenatadoInfo);

                    CLS_EstatusInvestigacionInfo orResolPosInfo = new CLS_EstatusInvestigacionInfo();
                    orResolPosInfo.Id = 3;
                    orResolPosInfo.Estatus = "Resolución positiva";
                    orResolPosInfo.Descripcion = "El SAT reconoce la existencia de las operaciones.";
                    Update(orResolPosInfo);

                    CLS_EstatusInvestigacionInfo orResolNegInfo = new CLS_EstatusInvestigacionInfo();
                    orResolNegInfo.Id = 4;
                    orResolNegInfo.Estatus = "Resolución negativa";
                    orResolNegInfo.Descripcion = "El SAT no reconoce la existencia de las operaciones.";
                    Update(orResolNegInfo);

                    CLS_EstatusInvestigacionInfo orNoPresentadoInfo = new CLS_EstatusInvestigacionInfo();
                    // No Id is set, so this and the next three records are added as new rows
                    // rather than overwriting existing ones.
                    orNoPresentadoInfo.Estatus = "No presentado";
                    orNoPresentadoInfo.Descripcion = "No se entregó documentación al SAT dentro del plazo de 30 días, está en proceso de recabar información y/o ya se cuenta con la documentación en espera de que se ejerzan facultades de comprobación.";
                    Insert(orNoPresentadoInfo);
                    
                    CLS_EstatusInvestigacionInfo orAutocorreccionInfo = new CLS_EstatusInvestigacionInfo();
                    orAutocorreccionInfo.Estatus = "Autocorrección";
                    orAutocorreccionInfo.Descripcion = "La compañía reconoce el riesgo de las operaciones y optó por autocorregir los cálculos fiscales.";
                    Insert(orAutocorreccionInfo);

                    CLS_EstatusInvestigacionInfo orMedDefensaInfo = new CLS_EstatusInvestigacionInfo();
                    orMedDefensaInfo.Estatus = "Medio de defensa";
                    orMedDefensaInfo.Descripcion = "El SAT determinó un crédito fiscal y la compañía interpuso un medio de defensa.";
                    Insert(orMedDefensaInfo);

                    CLS_EstatusInvestigacionInfo orNoAplicaInfo = new CLS_EstatusInvestigacionInfo();
                    orNoAplicaInfo.Estatus = "No aplica";
                    orNoAplicaInfo.Descripcion = "Es cliente, No se le dio efecto fiscal a los comprobantes, No se tuvieron operaciones.";
                    Insert(orNoAplicaInfo);

                    // A "Remover Estatus" found at ids 1 to 4 has just been overwritten by one of
                    // the updates above, so it is cleared here to make the next block insert it
                    // again.
                    if (orRemoverEstatus != null && orRemoverEstatus.Id >= 1 && orRemoverEstatus.Id <= 4)
                    {
                        orRemoverEstatus = null;
                    }

                }

                // Adds "Remover Estatus" when it was missing, or when the rewrite above overwrote
                // it. It does not run when the catalogue was empty, because the seed below already
                // includes it.
                if (clEstatus != null && clEstatus.Count > 0 && orRemoverEstatus == null)
                {
                    CLS_EstatusInvestigacionInfo orRemoverEstatusInfo = new CLS_EstatusInvestigacionInfo();
                    orRemoverEstatusInfo.Estatus = "Remover Estatus";
                    orRemoverEstatusInfo.Descripcion = "Estatus Sin Definir.";
                    Insert(orRemoverEstatusInfo);
                }

                // An empty catalogue gets all nine statuses, inserted in list order, with "Remover
                // Estatus" last.
                if (clEstatus != null && clEstatus.Count <= 0)
                {
                    // A new list replaces the empty result so that only the seed entries are
                    // inserted.
                    clEstatus = new List<CLS_EstatusInvestigacionInfo>();

                    CLS_EstatusInvestigacionInfo orEnPlazoNuevo = new CLS_EstatusInvestigacionInfo();
                    orEnPlazoNuevo.Estatus = "En Plazo";
                    orEnPlazoNuevo.Descripcion = "Está dentro del plazo de 30 días hábiles para acreditar las operaciones contando a partir del día en que se publicó el proveedor como Definitivo en el Diario Oficial de la Federación.";
                    clEstatus.Add(orEnPlazoNuevo);

                    CLS_EstatusInvestigacionInfo orEnProceso = new CLS_EstatusInvestigacionInfo();
                    orEnProceso.Estatus = "Presentado";
                    orEnProceso.Descripcion = "Se presentó documentación al SAT dentro del plazo de 30 días y se encuentra en espera de la resolución.";
                    clEstatus.Add(orEnProceso);

                    CLS_EstatusInvestigacionInfo orFinalizado = new CLS_EstatusInvestigacionInfo();
                    orFinalizado.Estatus = "Resolución positiva";
                    orFinalizado.Descripcion = "El SAT reconoce la existencia de las operaciones.";
                    clEstatus.Add(orFinalizado);

                    CLS_EstatusInvestigacionInfo orResolNegNuevo = new CLS_EstatusInvestigacionInfo();
                    orResolNegNuevo.Estatus = "Resolución negativa";
                    orResolNegNuevo.Descripcion = "El SAT no reconoce la existencia de las operaciones.";
                    clEstatus.Add(orResolNegNuevo);

                    CLS_EstatusInvestigacionInfo orNoPresentadoNuevo = new CLS_EstatusInvestigacionInfo();
                    orNoPresentadoNuevo.Estatus = "No presentado";
                    orNoPresentadoNuevo.Descripcion = "No se entregó documentación al SAT dentro del plazo de 30 días, está en proceso de recabar información y/o ya se cuenta con la documentación en espera de que se ejerzan facultades de comprobación.";
                    clEstatus.Add(orNoPresentadoNuevo);

                    CLS_EstatusInvestigacionInfo orAutocorreccionNuevo = new CLS_EstatusInvestigacionInfo();
                    orAutocorreccionNuevo.Estatus = "Autocorrección";
                    orAutocorreccionNuevo.Descripcion = "La compañía reconoce el riesgo de las operaciones y optó por autocorregir los cálculos fiscales.";
                    clEstatus.Add(orAutocorreccionNuevo);

                    CLS_EstatusInvestigacionInfo orMedDefensaNuevo = new CLS_EstatusInvestigacionInfo();
                    orMedDefensaNuevo.Estatus = "Medio de defensa";
                    orMedDefensaNuevo.Descripcion = "El SAT determinó un crédito fiscal y la compañía interpuso un medio de defensa.";
                    clEstatus.Add(orMedDefensaNuevo);

                    CLS_EstatusInvestigacionInfo orNoAplicaNuevo = new CLS_EstatusInvestigacionInfo();
                    orNoAplicaNuevo.Estatus = "No aplica";
                    orNoAplicaNuevo.Descripcion = "Es cliente, No se le dio efecto fiscal a los comprobantes, No se tuvieron operaciones.";
                    clEstatus.Add(orNoAplicaNuevo);
                    
                    CLS_EstatusInvestigacionInfo orRemoverEstatusNuevo = new CLS_EstatusInvestigacionInfo();
                    orRemoverEstatusNuevo.Estatus = "Remover Estatus";
                    orRemoverEstatusNuevo.Descripcion = "Estatus Sin Definir.";
                    clEstatus.Add(orRemoverEstatusNuevo);

                    foreach (CLS_EstatusInvestigacionInfo clEstatusInfo in clEstatus)
                    {
                        // Each entry has no Id, so each Insert lets the book assign the key. The
                        // results are ignored, so a 0 from an empty table name goes unnoticed.
                        Insert(clEstatusInfo);
                    }

                    return true;
                }else
                {
                    return false;
                }
            }
            catch (Exception vError)
            {
                throw new Exception(vError.Message);
            }
        }

    }
}
