/*
 * Lists the projects the current user may open and, for a chosen project, builds its connection
 * strings and loads its settings into shared global configuration. GetProjectsCorpByUser picks its
 * source by whether a ConsoftCorp.sys file sits beside the executing assembly: if it does, it
 * queries a corporate database with a SQL script resource; otherwise it reads a local project
 * list. Either way, each candidate must pass a per-project permission check for gUsuario.Iniciales
 * before it goes into the Id/Proyecto table. GetConnectionStringOfProject then rewrites many
 * CONFIG members, so any code that reads CONFIG afterwards sees the chosen project's databases.
 */
using LORVAVEX.MINETRA.CoreFoundation.ABCP.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes
{
    public class CLS_Proyectos
    {
        #region Atributos
        /// <summary>
        /// Copied from CONFIG.SystemConnectionString only once, at construction.
        /// GetConnectionStringOfProject changes the global but not this property, so only instances
        /// created after that call see the new value.
        /// </summary>
        public string ConnectionString { get; set; }
        #endregion

        #region Constructores
        /// <summary>
        /// Leaves ConnectionString null when the global is null or empty.
        /// </summary>
        public CLS_Proyectos()
        {
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
                ConnectionString = CONFIG.SystemConnectionString;
        }
        #endregion

        #region Métodos
        public DataTable GetProjectsCorpByUser()
        {
            try
            {
                CLS_ProjectPermit projPermitManager = new CLS_ProjectPermit();
                string directorio = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace(@"file:\", "");
                DataTable tabla = new DataTable();
                // The result always has an int Id column and a string Proyecto column, whether or
                // not any project is found, so callers can bind it even when it has no rows.
                tabla.Columns.Add("Id", typeof(int));
                tabla.Columns.Add("Proyecto", typeof(string));
                DataTable tablaDatos = null;
                string sqlScript = null;
                // Only the presence of this file decides the branch; its contents are not read
                // here.
                string filePath = directorio + @"\ConsoftCorp.sys";
                //* Si es Corp, se usa la sigiente línea, sino la segunda del else
                if (File.Exists(filePath))
                {
                    // Replaces the shared CONFIG_CORP global, so every later reader of it sees
                    // this freshly read corporate configuration.
                    CONFIG_CORP = new CLS_ConfigCorp("MinetraCorp", directorio);
                    CONFIG_CORP.Read();
                    string connectionString = CONFIG_CORP.DbMinetraConnectionString;
                    // The script comes from an embedded resource and must contain the literal
                    // @USUARIO token for the user filter to apply. The substitution is plain text
                    // replacement, not a SQL parameter.
                    sqlScript = Properties.Resources.scr_PermisosProyectos;
                    // Puts the user's initials into the script as a quoted SQL literal and doubles
                    // any embedded single quote. For initials O'R the script receives 'O''R', and
                    // null initials become ''.
                    sqlScript = sqlScript.Replace("@USUARIO", "'" + (gUsuario.Iniciales ?? string.Empty).Replace("'", "''") + "'");
                    #region Get projects
                    tablaDatos = SqlHelper.ExecuteDatatable(sqlScript, connectionString, 999);
                    if (null != tablaDatos && tablaDatos.Rows.Count > 0)
                    {
                        foreach (DataRow rw in tablaDatos.Rows)
                        {
                            // A DBNull or non-numeric PROJECTID makes Convert.ToInt32 throw. The
                            // catch below turns that into a failure of the whole call rather than
                            // a skipped row.
                            int projectId = Convert.ToInt32(rw["PROJECTID"]);
                            // Rows with an id of zero or less are dropped before the permission
                            // check. A project is listed only if the query returned it and
                            // UserHasPermitionToProject also allows it.
                            if (projectId > 0)
                                if (projPermitManager.UserHasPermitionToProject(gUsuario.Iniciales, projectId))
                                    tabla.Rows.Add(rw["PROJECTID"].ToString(),     //1 ---- 
                                                    rw["PROJECTNAME"].ToString()); //2 ----
                        }
                    }

                    #endregion
                }
                else
                {
                    #region Standar project list
                    CLS_Project projectBusiness = new CLS_Project();
                    // Without the corporate marker file, candidates come from DeserializeProjects.
                    // A null or empty list simply yields an empty table.
                    List<CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo> list = projectBusiness.DeserializeProjects();
                    if (null != list && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            if(item.Id > 0)
                                if(projPermitManager.UserHasPermitionToProject(gUsuario.Iniciales, item.Id))
                                    tabla.Rows.Add(item.Id,
                                                    item.ConfigurationName);
                        }
                    }
                    #endregion
                }
                return tabla;
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with a method label; the original exception
                // is not attached as InnerException.
                throw new Exception("GetProjectsCorpByUser: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns a connection string built from the project's Ebook server, database, user and
        /// password, and as a side effect points the CONFIG globals at that project. The returned
        /// string and CONFIG.SystemConnectionString come from different fields: the return value
        /// uses the Ebook credentials, while the CONFIG strings use PasswordServer, PasswordUser
        /// and PasswordPassword, with EbookDatabase as the system database.
        /// </summary>
        public string GetConnectionStringOfProject(int projectId)
        {
            try
            {
                string rpta = string.Empty;
                CLS_Project projectManager = new CLS_Project();
                // If GetProjectFromSys gives back null, the first member access below throws, and
                // the call fails through the catch.
                CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo proyecto = projectManager.GetProjectFromSys(projectId);
                CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_DatabaseConnectionInfo connInfo = new CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_DatabaseConnectionInfo();
                connInfo.Server = proyecto.EbookServer;
                connInfo.Database = proyecto.EbookDatabase;
                connInfo.UserName = proyecto.EbookUser;
                connInfo.Password = proyecto.EbookPassword;
                CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DatabaseConnection dbConnManager = new CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_DatabaseConnection();
                rpta = dbConnManager.GetConnectionString(connInfo);
                //* Config globlals by project       
                CONFIG.DbEstuder = proyecto.EstuderDatabase;
                CONFIG.DbPass = proyecto.PasswordDatabase;
                CONFIG.DbSystem = proyecto.EbookDatabase;
                CONFIG.Password = proyecto.PasswordPassword;
                CONFIG.ProjectName = proyecto.ConfigurationName;
                
                CONFIG.Server = proyecto.PasswordServer;
                CONFIG.Username = proyecto.PasswordUser;
                // Ids are stored in CONFIG as strings.
                CONFIG.LicenseCode = proyecto.IdSerial.ToString();
                CONFIG.ProjectCode = proyecto.Id.ToString();
                CONFIG.LicenseObjectId = proyecto.LicenseObjectId;
                CONFIG.LicenseSerial = proyecto.LicenseSerial;
                #region ConnectionStrings
                // A non-empty Username selects SQL Server logins. An empty one switches all three
                // strings to integrated Windows security, which ignores Password. For Server SRV,
                // Username u, Password p and DbSystem BOOK, the first branch gives
                // server=SRV;uid=u;pwd=p;database=BOOK. Each part is trimmed, and a null part
                // throws here, failing the call.
                if (!string.IsNullOrEmpty(CONFIG.Username)) // Validate login and password
                {
                    //* Build DB proj connection
                    CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                        CONFIG.Server.ToString().Trim(), //1 ----
                        CONFIG.Username.ToString().Trim(), //2 ----
                        CONFIG.Password.ToString().Trim(), //3 ----
                        CONFIG.DbSystem.ToString().Trim()); //4 ----
                    // Same server and login as the system string, differing only in the database:
                    // DbPass here, DbEstuder in the next one.
                    CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                        CONFIG.Server.ToString().Trim(), //1 ----
                        CONFIG.Username.ToString().Trim(), //2 ----
                        CONFIG.Password.ToString().Trim(), //3 ----
                        CONFIG.DbPass.ToString().Trim()); //4 ----
                    CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                        CONFIG.Server.ToString().Trim(), //1 ----
                        CONFIG.Username.ToString().Trim(), //2 ----
                        CONFIG.Password.ToString().Trim(), //3 ----
                        CONFIG.DbEstuder.ToString().Trim()); //4 ----
                }
                else
                {
                    //* Build DB proj connection
                    CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                        CONFIG.DbSystem.ToString().Trim(),
                        CONFIG.Server.ToString().Trim());
                    CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                        CONFIG.DbPass.ToString().Trim(),
                        CONFIG.Server.ToString().Trim());
                    CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                        CONFIG.DbEstuder.ToString().Trim(),
                        CONFIG.Server.ToString().Trim());
                }
                // These names are filled crosswise: CONN_STRING_SIST takes the Estuder string and
                // CONN_STRING_BOOK takes the system string. Code reading either name must expect
                // that mapping.
                CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                #endregion
                CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;
                // rpta was fixed before the CONFIG writes above and is unaffected by them.
                return rpta;
            }
            catch (Exception ex)
            {
                throw new Exception("GetConnectionStringProject: " + ex.Message);
            }
        }
        #endregion
    }
}
