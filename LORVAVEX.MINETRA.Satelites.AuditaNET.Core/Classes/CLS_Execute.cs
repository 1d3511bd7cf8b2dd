/*
 * Runs one AuditaNET command-line option. ExecuteOption splits the argument string on spaces, and
 * Login loads the shared GLOBAL.CONFIG and checks the user. A switch on the option key then picks
 * one of the Perform methods. The ANCT, ANCM, ANDA, ANDB and ANRI options first pass their
 * parameters to VerifySelectProject, which finds a [ProjectId=n] token, looks that project up
 * locally or through the licence web service, and rewrites every connection string in
 * GLOBAL.CONFIG for it. Each Perform method parses its positional parameters, drives one
 * business-layer process and stores a success Response in ResponseSZ. ExecuteOption catches any
 * exception and returns it as a failed Response, built by GetResponseFromString from the same
 * bar-separated format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Procesos.Importacion;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Classes;
using LORVAVEX.PROCNASA.DataAccess;

using CLS_Encryption = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption;
using CLS_ProjectInfo = LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo;
using CLS_RemoteProjectInfo = LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.CLS_ProjectInfo;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes
{
    /// <summary>
    /// Holds the state of one command run: the option and parameters parsed by Login, the execution
    /// path, and the Response that ExecuteOption returns. GLOBAL.CONFIG and GLOBAL.gUsuario are
    /// static and shared, so whatever Login and VerifySelectProject write there outlives the
    /// instance.
    /// </summary>
    public class CLS_Execute
    {
        #region Private variables

        private string ErrorMessage = string.Empty;
        /// <summary>
        /// Result returned by ExecuteOption. It starts as an empty Response and is replaced by each
        /// successful Perform method, or by the catch in ExecuteOption on failure.
        /// </summary>
        private CLS_ServerZeroClient.Response ResponseSZ = new CLS_ServerZeroClient.Response();

        //Identificador bitácora
        private string IDbitacora = "1";

        private string PathCorp = string.Empty;
        private int IdProject = 0;

        #endregion

        #region Constructors

        public CLS_Execute()
        {
            
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The environment variable that carries the user's password to the programs AuditaNET
        /// starts, which leave the password empty on their command line.
        /// </summary>
        public const string PasswordVariable = "AUDITANET_PASSWORD";

        /// <summary>
        /// The password given on a command line, or PasswordVariable's value when it is empty.
        /// </summary>
        public static string PasswordOf(string argument)
        {
            // Example: with args "user  ANCT", Split(' ') yields an empty second token, so the
            // password is read from the environment. If the variable is unset, the result is null.
            return argument != string.Empty ? argument : Environment.GetEnvironmentVariable(PasswordVariable);
        }

        /// <summary>
        /// Third space-separated token of the argument string. Login sets it and ExecuteOption
        /// switches on it.
        /// </summary>
        public string OptionKey { get; set; }
        /// <summary>
        /// Tokens from the fourth onward. Login only assigns it when at least one such token
        /// exists, so a call with exactly three tokens keeps the previous value, which is null on a
        /// new instance.
        /// </summary>
        public List<string> ParameterList { get; set; }

        /// <summary>
        /// Directory passed to ExecuteOption. It is handed to the metadata and request processes
        /// and used as the base for a relative import error path.
        /// </summary>
        private string ExecutionPath { get; set; }

        #endregion

        /// <returns>This function validate the User's information is correct with Rescribe Database</returns>
        public string Login(string[] Parameters, string Path)
        {
            // Returns an empty string on success and a Spanish message otherwise. Exceptions are
            // turned into their message rather than thrown, and ExecuteOption treats any non-empty
            // result as a failure.
            try
            {
                // PathCorp keeps the configuration directory that was given to Login.
                this.PathCorp = Path;
                // The configuration is loaded from the "Lorvavex" settings under Path and mapped
                // onto the legacy CONN_STRING_* fields, using the same SIST/Estuder, BOOK/System
                // pairing as VerifySelectProject. A configuration already set with a system
                // connection string is kept.
                if (GLOBAL.CONFIG == null || string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))
                {
                    // Read runs before the copies below, so they take the loaded values rather
                    // than whatever the new object starts with.
                    GLOBAL.CONFIG = new CLS_Config99("Lorvavex",Path);
                    GLOBAL.CONFIG.Read();
                    GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                    // The system key set here is BlackListsNET. VerifySelectProject replaces it
                    // with its own key when a project is selected.
                    GLOBAL.CONFIG.CLAVE_SISTEMA = "BlackListsNET";
                }
                

                // The connection is tested before the user lookup, so a wrong database gives a
                // connection message naming the configured project rather than a user error.
                if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                    return string.Format("No fue posible conectarse con los datos de conexion: {0}", GLOBAL.CONFIG.ProjectName);

                // Parameters comes from a split on single spaces, so it always has at least one
                // element. The user name and password are the first two tokens.
                if (Parameters.Length > 1)
                {
                    // The full user is loaded into the shared GLOBAL.gUsuario only when
                    // ExistUsuario_ accepts the pair.
                    if (CLS_USUARIO.ExistUsuario_(Parameters[0], PasswordOf(Parameters[1])))
                        GLOBAL.gUsuario = CLS_USUARIO.GetUsuaurioByLogin_(Parameters[0]);
                    else
                        return "El usuario especificado no existe, favor de verificar los datos.";
                }
                else
                {
                    // Fewer than two tokens leaves no password position, so the login stops before
                    // any user lookup.
                    return "No se establecieron los datos de usuario";
                }
                // Get Option to process
                if (Parameters.Length > 2)
                {
                    // Example: "user pass ANDB 7 [ProjectId=7]" sets OptionKey to ANDB and
                    // ParameterList to the two tokens "7" and "[ProjectId=7]".
                    OptionKey = Parameters[2];

                    // Create Parameter list to process if exist
                    if (Parameters.Length > 3)
                    {
                        // A new list is built on each call, so tokens from an earlier call are
                        // replaced rather than appended to.
                        ParameterList = new List<string>();
                        for (int x = 3; x < Parameters.Length; x ++)
                            ParameterList.Add(Parameters[x]);
                    }
                }
                else
                {
                    // An option is required even when it takes no parameters.
                    return "No se ha especificado la opción a ejecutar";
                }

                // The empty string is the success signal that ExecuteOption checks.
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Ejecuta la opción especificada y regresa el resultado de la misma
        /// </summary>
        /// <param name="args">
        /// Arreglo de parámetros a evaluar y procesar. 
        /// </param>
        /// <returns></returns>
        public object ExecuteOption(string Id, string args, string path)
        {
            // Returns a CLS_ServerZeroClient.Response boxed as object. Failures from Login, an
            // unknown option or any Perform method are caught below and returned as a failed
            // Response rather than thrown.
            try
            {
                // A split on single spaces keeps empty tokens, which is how an empty password
                // reaches PasswordOf. A path containing spaces survives only in the quoted form
                // that PerformIportarXMLManual reads back from args.
                string[] parameters = args.Split(' ');

                ExecutionPath = path;

                // Login must run first. It sets OptionKey, ParameterList, GLOBAL.CONFIG and
                // GLOBAL.gUsuario, and the switch below depends on all of them.
                string result = Login(parameters, path);
                if (!string.IsNullOrEmpty(result))
                    throw new Exception(result);

                // Keys are compared exactly, so case matters: "anct" falls to the default branch.
                switch (OptionKey)
                {
                    case "CHK":
                        {
                            // CHK always fails with this message, which the catch returns as a
                            // failed Response.
                            throw new Exception("Proceso no implementado. (En desarrollo...)");
                        }
                    case "ANCT":
                        {
                            // Each of these options selects the project before its process runs,
                            // so the process sees that project's connection strings. Without a
                            // [ProjectId=] token, the configuration from Login is left as it is.
                            VerifySelectProject(ParameterList);
                            PerformAnalisisMetadatos(Id);
                            break;
                        }
                    case "ANCM":
                        {
                            VerifySelectProject(ParameterList);                            
                            PerformEnvioSolicitud(Id);
                            break;
                        }
                    case "ANDA":
                        {
                            VerifySelectProject(ParameterList);
                            PerformDescargaCFDI();
                            break;
                        }
                    case "ANDB":
                        {
                            VerifySelectProject(ParameterList);
                            PerformImportacionCFDI();
                            break;
                        }
                    case "ANRI":
                    {
                        VerifySelectProject(ParameterList);
                        // ANRI also receives the raw args, so a quoted path containing spaces can
                        // be recovered.
                        PerformIportarXMLManual(Id, ParameterList, args);
                        break;
                    }
                    default:
                        {
                            // The message echoes the unknown key back to the caller inside a
                            // failed Response.
                            throw new Exception(string.Format("La opción especificada [{0}] no existe",OptionKey));
                        }
                }


                // ResponseSZ now holds the success Response built by the chosen Perform method.
                return ResponseSZ;
            }
            catch (Exception ex)
            {
                // Example: a failed step with message M gives "1|False|M|||||||", which has ten
                // bar-separated fields. The Response therefore has OK false and Description M.
                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, false, ex.Message));

                return ResponseSZ;
            }
        }

        /// <summary>
        /// Analiza resultado y lo transforma a Objeto tipo Responde
        /// </summary>
        /// <param name="_result"></param>
        /// <returns></returns>
        private CLS_ServerZeroClient.Response GetResponseFromString(string _result)
        {
            // Fields are bar-separated. The second becomes OK, which is true only for the text
            // true, ignoring case and surrounding spaces. The third becomes the Description.
            CLS_ServerZeroClient.Response _response = new CLS_ServerZeroClient.Response();

            try
            {
                // Nos aseguramos que el resultado tenga los campos correctos
                string[] spliRes = _result.Split('|');
                // With fewer than ten fields the Response is returned as newly created, with no
                // Data. Fields past the tenth are ignored. A bar inside the message splits it, so
                // Description keeps only the text before the first bar.
                if (spliRes.Length >= 10)
                {
                    _response.OK = (spliRes[1].Trim().ToLower() == "true");
                    _response.Description = spliRes[2];

                    // The whole record, including the log identifier in the first field, is also
                    // stored as a one-row table. Its string columns are Campo1 to Campo10, and
                    // DataSet.GetXml serialises it into Data.
                    DataTable Dt = new DataTable("Response");

                    for (int i = 1; i <= 10; i++)
                        Dt.Columns.Add(string.Format("Campo{0}", i.ToString()), typeof(System.String));

                    DataRow row = Dt.NewRow();

                    for (int i = 0; i <= 9; i++)
                        row[i] = spliRes[i];

                    Dt.Rows.Add(row);

                    DataSet _data = new DataSet("Result");
                    _data.Tables.Add(Dt);

                    _response.Data = _data.GetXml();
                }

                return _response;
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception type and stack trace are not
                // passed on.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same project selection as the list overload, but taking the project number directly.
        /// Zero or a negative number leaves GLOBAL.CONFIG untouched.
        /// </summary>
        private void VerifySelectProject(int idProject)
        {
            if (Convert.ToInt32(idProject) > 0)
            {
                CLS_Project Project = new CLS_Project();

                // The local lookup is tried first. The web service is asked only when it returns
                // null.
                CLS_ProjectInfo _projectInfo = Project.GetProjectFromSys(Convert.ToInt32(idProject));
                if (_projectInfo == null)
                {
                    // The Service is disposed when the block ends, after the remote record has
                    // been copied.
                    using (Service objService = new Service())
                    {
                        // The SOAP header credentials are produced by decrypting stored values
                        // with AES256_Decrypt and encrypting them again with Encrypt.
                        objService.AuthSoapHdValue = new AuthSoapHd();
                        objService.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_USER_PLACEHOLDER"));
                        objService.AuthSoapHdValue.Password = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_PASSWORD_PLACEHOLDER"));

                        CLS_RemoteProjectInfo _projectInfoRemote = objService.GetProject(Convert.ToInt32(idProject));
                        if (_projectInfoRemote == null)
                        {
                            throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", idProject));
                        }
                        else
                        {
                            // The remote record is mapped onto the local type. IdSerial is forced
                            // to 0 and LicenseSerial to empty, so LicenseCode below becomes "0".
                            _projectInfo = new CLS_ProjectInfo();
                            _projectInfo.EstuderDatabase = _projectInfoRemote.EstuderDatabsase;
                            _projectInfo.PasswordDatabase = _projectInfoRemote.PasswordDatabase;
                            _projectInfo.EbookDatabase = _projectInfoRemote.EbookDatabase;

                            _projectInfo.PasswordPassword = _projectInfoRemote.PasswordPassword;

                            _projectInfo.ConfigurationName = _projectInfoRemote.ConfigurationName;
                            _projectInfo.PasswordServer = _projectInfoRemote.PasswordServer;
                            _projectInfo.PasswordUser = _projectInfoRemote.PasswordUser;

                            _projectInfo.IdSerial = 0;
                            _projectInfo.Id = _projectInfoRemote.Id;
                            _projectInfo.LicenseObjectId = _projectInfoRemote.LicenseObjectId;
                            _projectInfo.LicenseSerial = string.Empty;

                        }
                    }
                }

                // The project's database names, server and credentials replace those in the shared
                // configuration, which every later database call in the process reads.
                GLOBAL.CONFIG.DbEstuder = _projectInfo.EstuderDatabase;
                GLOBAL.CONFIG.DbPass = _projectInfo.PasswordDatabase;
                GLOBAL.CONFIG.DbSystem = _projectInfo.EbookDatabase;

                GLOBAL.CONFIG.Password = _projectInfo.PasswordPassword;

                GLOBAL.CONFIG.ProjectName = _projectInfo.ConfigurationName;
                GLOBAL.CONFIG.Server = _projectInfo.PasswordServer;
                GLOBAL.CONFIG.Username = _projectInfo.PasswordUser;

                GLOBAL.CONFIG.LicenseCode = _projectInfo.IdSerial.ToString();
                GLOBAL.CONFIG.ProjectCode = _projectInfo.Id.ToString();

                GLOBAL.CONFIG.LicenseObjectId = _projectInfo.LicenseObjectId;
                GLOBAL.CONFIG.LicenseSerial = _projectInfo.LicenseSerial;

                // A non-empty user name selects SQL Server authentication. An empty one selects
                // integrated Windows security, with no user or password in the strings.
                if (!string.IsNullOrEmpty(GLOBAL.CONFIG.Username))
                {
                    // Example: server S, user U, password P and system database D give
                    // "server=S;uid=U;pwd=P;database=D", with each part trimmed.
                    GLOBAL.CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Username.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Password.ToString().Trim()
                                                                        , GLOBAL.CONFIG.DbSystem.ToString().Trim()
                                                                        );

                    GLOBAL.CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                        , GLOBAL.CONFIG.Username.ToString().Trim()
                                                        , GLOBAL.CONFIG.Password.ToString().Trim()
                                                        , GLOBAL.CONFIG.DbPass.ToString().Trim()
                                                        );


                    GLOBAL.CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Username.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Password.ToString().Trim()
                                                                        , GLOBAL.CONFIG.DbEstuder.ToString().Trim()
                                                                        );
                }
                else
                {
                    // Example: system database D on server S gives "Persist Security Info=False;
                    // Integrated Security=True; Initial Catalog=D; Server=S".
                    GLOBAL.CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                        , GLOBAL.CONFIG.DbSystem.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                        );


                    GLOBAL.CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                        , GLOBAL.CONFIG.DbPass.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                        );


                    GLOBAL.CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                        , GLOBAL.CONFIG.DbEstuder.ToString().Trim()
                                                                        , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                        );
                }

                // The legacy fields are refreshed from the new strings, with Estuder going to
                // SIST, Pass to PASS and System to BOOK.
                GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                GLOBAL.CONFIG.CLAVE_SISTEMA = "AuditaNET";

                // Only the system database is tested. A failure throws, and ExecuteOption reports
                // it as a failed Response.
                if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                {
                    throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", idProject));
                }
            }
        }

        /// <summary>
        /// Uses the first parameter containing "[ProjectId=". With no such parameter, or a null or
        /// empty list, nothing changes and the configuration from Login stays in force.
        /// </summary>
        private void VerifySelectProject(List<string> paramList)
        {
            if (paramList != null && paramList.Count > 0)
            {
                string idProject = paramList.Find(x => x.Contains("[ProjectId="));
                if (!string.IsNullOrEmpty(idProject))
                {
                    // Obtener la Información completa del Proyecto
                    string projectCode = Regex.Match(idProject, @"\d+").Value;

                    CLS_Project Project = new CLS_Project();

                    // projectCode holds the first run of digits in the token, so "[ProjectId=42]"
                    // gives "42". With no digits it is empty, and Convert.ToInt32 throws a
                    // FormatException.
                    CLS_ProjectInfo _projectInfo = Project.GetProjectFromSys(Convert.ToInt32(projectCode));
                    if (_projectInfo == null)
                    {
                        using (Service objService = new Service())
                        {
                            // The header credentials are prepared as in the int overload before
                            // GetProject is called.
                            objService.AuthSoapHdValue = new AuthSoapHd();
                            

                            objService.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_USER_PLACEHOLDER"));
                            objService.AuthSoapHdValue.Password = CLS_Encryption.Encrypt(CLS_Encryption.AES256_Decrypt("ENCRYPTED_SERVICE_PASSWORD_PLACEHOLDER"));

                            CLS_RemoteProjectInfo _projectInfoRemote = objService.GetProject(Convert.ToInt32(projectCode));
                            if (_projectInfoRemote == null)
                            {
                                // As in the int overload, the failure goes back to ExecuteOption,
                                // which answers it as a failed Response.
                                throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", projectCode));
                            }
                            else
                            {
                                _projectInfo = new CLS_ProjectInfo();
                                _projectInfo.EstuderDatabase = _projectInfoRemote.EstuderDatabsase;
                                _projectInfo.PasswordDatabase = _projectInfoRemote.PasswordDatabase;
                                _projectInfo.EbookDatabase = _projectInfoRemote.EbookDatabase;

                                _projectInfo.PasswordPassword = _projectInfoRemote.PasswordPassword;

                                _projectInfo.ConfigurationName = _projectInfoRemote.ConfigurationName;
                                _projectInfo.PasswordServer = _projectInfoRemote.PasswordServer;
                                _projectInfo.PasswordUser = _projectInfoRemote.PasswordUser;

                                _projectInfo.IdSerial = 0;
                                _projectInfo.Id = _projectInfoRemote.Id;
                                _projectInfo.LicenseObjectId = _projectInfoRemote.LicenseObjectId;
                                _projectInfo.LicenseSerial = string.Empty;

                            }
                        }
                    }

                    // From here the steps match the int overload: copy the project settings, build
                    // the three connection strings, refresh the legacy fields, then test the
                    // system connection.
                    GLOBAL.CONFIG.DbEstuder = _projectInfo.EstuderDatabase;
                    GLOBAL.CONFIG.DbPass = _projectInfo.PasswordDatabase;
                    GLOBAL.CONFIG.DbSystem = _projectInfo.EbookDatabase;

                    GLOBAL.CONFIG.Password = _projectInfo.PasswordPassword;

                    GLOBAL.CONFIG.ProjectName = _projectInfo.ConfigurationName;
                    GLOBAL.CONFIG.Server = _projectInfo.PasswordServer;
                    GLOBAL.CONFIG.Username = _projectInfo.PasswordUser;

                    GLOBAL.CONFIG.LicenseCode = _projectInfo.IdSerial.ToString();
                    GLOBAL.CONFIG.ProjectCode = _projectInfo.Id.ToString();

                    GLOBAL.CONFIG.LicenseObjectId = _projectInfo.LicenseObjectId;
                    GLOBAL.CONFIG.LicenseSerial = _projectInfo.LicenseSerial;
                    
                    if (!string.IsNullOrEmpty(GLOBAL.CONFIG.Username))
                    {
                        GLOBAL.CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Username.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Password.ToString().Trim()
                                                                            , GLOBAL.CONFIG.DbSystem.ToString().Trim()
                                                                            );

                        GLOBAL.CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                            , GLOBAL.CONFIG.Username.ToString().Trim()
                                                            , GLOBAL.CONFIG.Password.ToString().Trim()
                                                            , GLOBAL.CONFIG.DbPass.ToString().Trim()
                                                            );


                        GLOBAL.CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}"
                                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Username.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Password.ToString().Trim()
                                                                            , GLOBAL.CONFIG.DbEstuder.ToString().Trim()
                                                                            );
                    }
                    else
                    {
                        GLOBAL.CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                            , GLOBAL.CONFIG.DbSystem.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                            );


                        GLOBAL.CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                            , GLOBAL.CONFIG.DbPass.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                            );


                        GLOBAL.CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}"
                                                                            , GLOBAL.CONFIG.DbEstuder.ToString().Trim()
                                                                            , GLOBAL.CONFIG.Server.ToString().Trim()
                                                                            );
                    }

                    GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                    GLOBAL.CONFIG.CLAVE_SISTEMA = "AuditaNet";

                    if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                    {
                        // The message names the digits parsed from the token, not the full
                        // parameter.
                        throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", projectCode));
                    }
                }
            }
        }

        

        #region Funciones especificas de llamadas StartProcess

        /// <summary>
        /// Ejecuta el Análisis de Metadatos
        /// </summary>
        private void PerformAnalisisMetadatos(string Id)
        {
            // Needs four parameters: initial date, final date, type 0 (issued) or 1 (received),
            // and a day count. An optional fifth parameter "1" narrows the range to a single day.
            try
            {
                // The count is checked before the process object exists, so a short list fails
                // without connecting.
                if (ParameterList == null || ParameterList.Count < 4)
                    throw new Exception("No se recibieron los parámetros necesarios: ANCT [FechaInicial] [FechaFinal] [Emitidos/Recibidos] [Días]");

                CLS_AnalisisMetadatos _objProceso = new CLS_AnalisisMetadatos();
                try
                {
                    // The finally block always closes the connection opened here, whether the
                    // process succeeds or throws.
                    _objProceso.ServerZeroConnect(Id);
                    _objProceso.ExecutionPath = ExecutionPath;
                    // Convert.ToDateTime parses with the current culture, so the date text must
                    // match that culture's format.
                    _objProceso.InitialDate = Convert.ToDateTime(ParameterList[0]);
                    _objProceso.FinalDate = Convert.ToDateTime(ParameterList[1]);

                    if (ParameterList[2] == "0")
                        _objProceso.Tipo = CLS_SatCfdiDiarioInfo.Tipo.Emitidos;
                    else if (ParameterList[2] == "1")
                        _objProceso.Tipo = CLS_SatCfdiDiarioInfo.Tipo.Recibidos;
                    else
                        throw new Exception("El parámetro correspondiente al tipo de comprobante no es correcto, debe ser 0 para emitidos y 1 para recibidos.");

                    // A positive day count overrides both dates: with 3, the range runs from three
                    // days before today to yesterday. Zero or a negative count keeps the dates
                    // given, and non-numeric text throws.
                    if ((Convert.ToInt32(ParameterList[3])) > 0)
                    {
                        _objProceso.FinalDate = DateTime.Today.AddDays(-1);
                        _objProceso.InitialDate = DateTime.Today.AddDays(Convert.ToInt32(ParameterList[3]) * (-1));
                    }

                    // if de los ayers
                    if (ParameterList.Count >= 5 && ParameterList[4] == "1")
                    {
                        // A fifth parameter "1" sets the final date to the initial one. In the
                        // 3-day example the range then covers only the day three days back.
                        _objProceso.FinalDate = _objProceso.InitialDate;
                    }

                    _objProceso.StartProcess();

                    // The success Response is built only after StartProcess returns. If it throws,
                    // the catch below wraps the error instead.
                    ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Proceso finalizado correctamente."));
                    ResponseSZ.OK = true;
                }
                finally
                {
                    _objProceso.ServerZeroDisconnect();
                }
            }
            catch (Exception ex)
            {
                // The prefix names the step that failed. ExecuteOption puts this text into the
                // Description of a failed Response.
                throw new Exception("PerformAnalisisMetadatos: " + ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta el Envío de Solicitud
        /// </summary>
        private void PerformEnvioSolicitud(string Id)
        {
            // Needs six parameters: initial and final dates, type 0 or 1, an overwrite flag, a
            // keep-XML flag, and the number of days before yesterday. An optional seventh
            // parameter "1" sets SoloUltimoDia.
            try
            {
                if (ParameterList == null || ParameterList.Count < 6)
                    throw new Exception("No se recibieron los parámetros necesarios: ANCM [FechaInicial] [FechaFinal] [Emitidos/Recibidos] [Sobreescribir] [MantenerXML] [Días]");

                CLS_EnvioSolicitud _objProceso = new CLS_EnvioSolicitud();
                try
                {
                    // As in the metadata analysis, the finally block closes this connection on
                    // both success and failure.
                    _objProceso.ServerZeroConnect(Id);
                    _objProceso.ExecutionPath = ExecutionPath;
                    _objProceso.FechaInicial = Convert.ToDateTime(ParameterList[0]);
                    _objProceso.FechaFinal = Convert.ToDateTime(ParameterList[1]);

                    if (ParameterList[2] == "0")
                        _objProceso.Tipo = CLS_SatCfdiDiarioInfo.Tipo.Emitidos;
                    else if (ParameterList[2] == "1")
                        _objProceso.Tipo = CLS_SatCfdiDiarioInfo.Tipo.Recibidos;
                    else
                        throw new Exception("El parámetro correspondiente al tipo de comprobante no es correcto, debe ser 0 para emitidos y 1 para recibidos.");

                    // Only the exact text "1" turns a flag on. Any other value, including "true",
                    // leaves it off.
                    _objProceso.Sobreescribir = (ParameterList[3] == "1");
                    _objProceso.MantenerXML = (ParameterList[4] == "1");
                    // Unlike the metadata analysis, the day count goes to the process as
                    // DiasAnterioresAyer instead of being turned into dates here.
                    _objProceso.DiasAnterioresAyer = Convert.ToInt32(ParameterList[5]);

                    _objProceso.SoloUltimoDia = ParameterList.Count >= 7 && ParameterList[6] == "1";

                    _objProceso.EnviarSolicitud();

                    string _message = "Solicitud enviada correctamente";
                    // A non-blank ServerZeroResult from the process replaces the default success
                    // message.
                    if (!string.IsNullOrWhiteSpace(_objProceso.ServerZeroResult))
                        _message = _objProceso.ServerZeroResult;

                    ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, _message));
                    ResponseSZ.OK = true;
                }
                finally
                {
                    _objProceso.ServerZeroDisconnect();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("PerformEnvioSolicitud: " + ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta la Descarga de CFDI
        /// </summary>
        private void PerformDescargaCFDI()
        {
            try
            {
                // Needs at least one parameter, the project number, parsed as an integer. A null
                // or empty list throws at the index below, and the error is wrapped with this
                // method's name.
                CLS_DescargaCFDI_BAL _objProceso = new CLS_DescargaCFDI_BAL();
                
                int proyecto = Convert.ToInt32(ParameterList[0]);

                //Agregar el ID Proyecto al bitacora
                _objProceso.LogIdentifier = GLOBAL.CONFIG.ProjectCode;

                // The log identifier comes from GLOBAL.CONFIG.ProjectCode, which
                // VerifySelectProject sets when a [ProjectId=] token is present. Without one, it
                // is whatever value the configuration already held.
                _objProceso.StartProcess(proyecto);

                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Descarga realizada correctamente."));
                ResponseSZ.OK = true;
            }
            catch (Exception ex)
            {
                throw new Exception("PerformDescargaCFDI: " + ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta la Importación de CFDI
        /// </summary>
        private void PerformImportacionCFDI()
        {
            try
            {
                // Same shape as the download step: the first parameter is parsed as the project
                // number and the project code becomes the log identifier.
                CLS_ImportacionCFDI_BAL _objProceso = new CLS_ImportacionCFDI_BAL();

                int proyecto = Convert.ToInt32(ParameterList[0]);

                //Agregar el ID Proyecto al bitacora
                _objProceso.LogIdentifier = GLOBAL.CONFIG.ProjectCode;

                _objProceso.StartProcess(proyecto);

                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Importación realizada correctamente."));
                ResponseSZ.OK = true;
            }
            catch (Exception ex)
            {
                throw new Exception("PerformImportacionCFDI: " + ex.Message);
            }
        }
        /// <summary>
        /// Parameters by position: import path (or "-1"), overwrite, keep files, then six
        /// auto-import choices for clients, suppliers, supplier products, products, workers and
        /// worker products.
        /// </summary>
        public void PerformIportarXMLManual(string Id, List<string> paramList, string args)
        {
            try
            {
                string ImportPath = string.Empty;
                // Defaults when a position is absent: overwrite and keep files are on, and every
                // auto-import choice is off.
                bool autoImmportClient = false, autoImmportSupplier = false, autoImmportSupplierProduct = false, autoImmportProduct = false,
                    autoImmportTrabajador = false, autoImmportTrabajadorProduct = false, overWrite = true, keepFiles = true;

                
                CLS_SolicitudInfo solicitudInfo = new CLS_SolicitudInfo();
                CLS_GeneralConfig_BAL balConfig = new CLS_GeneralConfig_BAL();
                // The general configuration supplies the import error path and the values used
                // when an auto-import choice is "-1" or empty.
                CLS_GeneralConfig_Info generalConfigInfo = balConfig.GetGeneralConfigInfo();

                // A parameter containing a double quote means the path was quoted and the space
                // split in ExecuteOption has broken it apart, so the list is rebuilt from args.
                string elem = paramList.Find(x => x.Contains('"'));

                if (!string.IsNullOrEmpty(elem))
                {
                    // - trabajo con el string cuando si vienen parámetros anidados
                    string[] listaPathYparams = args.Split('\"');
                    // Example: args ending ANRI "in dir" 1 0 -1 split on quotes gives the path "in
                    // dir" at index 1 and " 1 0 -1" at index 2. Splitting that on spaces yields an
                    // empty first element, which the loop skips by starting at 1, so paramList
                    // becomes in dir, 1, 0, -1.
                    string[] listparamsprincipales = listaPathYparams[2].Split(' ');
                    paramList = new List<string>();
                    paramList.Add(listaPathYparams[1]);
                    // Up to nine values follow the path; trailing ones may be left out.
                    for (int x = 1; x < listparamsprincipales.Length && x <= 9; x++)
                        paramList.Add(listparamsprincipales[x]);
                }

                // A path of "-1" asks for the configured import error path. When that path has no
                // root it is combined with ExecutionPath, so a relative "errors" becomes a folder
                // under the execution directory.
                if (paramList[0].ToString() != "-1")
                {
                    ImportPath = paramList[0].ToString();
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(Path.GetPathRoot(generalConfigInfo.ImportErrorPath)))
                        ImportPath = System.IO.Path.Combine(ExecutionPath, generalConfigInfo.ImportErrorPath);
                }

                // For overwrite and keep files, only "0" and "1" are read. Any other text keeps
                // the default true.
                if (paramList.Count > 1)
                {
                    if (paramList[1].ToString() == "0")
                    {
                        overWrite = false;
                    }
                    if (paramList[1].ToString() == "1")
                    {
                        overWrite = true;
                    }
                }
                if (paramList.Count > 2)
                {
                    if (paramList[2].ToString() == "0")
                    {
                        keepFiles = false;
                    }
                    if (paramList[2].ToString() == "1")
                    {
                        keepFiles = true;
                    }
                }
                if (paramList.Count > 3)
                {
                    // Each auto-import position follows three rules: "-1" or empty takes the
                    // general configuration value, "0" and "1" force it off or on, and other text
                    // leaves it false. Empty values come from doubled spaces in the split. A
                    // position past the end of the list stays false rather than taking the
                    // configured value.
                    if (paramList[3].ToString() == "-1" || paramList[3].ToString() == "")
                    {
                        autoImmportClient = generalConfigInfo.AutoImmportClient;
                    }
                    if (paramList[3].ToString() == "0")
                    {
                        autoImmportClient = false;
                    }
                    if (paramList[3].ToString() == "1")
                    {
                        autoImmportClient = true;
                    }
                }
                if (paramList.Count > 4)
                {
                    if (paramList[4].ToString() == "-1" || paramList[4].ToString() == "")
                    {
                        autoImmportSupplier = generalConfigInfo.AutoImmportSupplier;
                    }
                    if (paramList[4].ToString() == "0")
                    {
                        autoImmportSupplier = false;
                    }
                    if (paramList[4].ToString() == "1")
                    {
                        autoImmportSupplier = true;
                    }
                }
                if (paramList.Count > 5)
                {
                    if (paramList[5].ToString() == "-1" || paramList[5].ToString() == "")
                    {
                        autoImmportSupplierProduct = generalConfigInfo.AutoImportSupplierProduct;
                    }
                    if (paramList[5].ToString() == "0")
                    {
                        autoImmportSupplierProduct = false;
                    }
                    if (paramList[5].ToString() == "1")
                    {
                        autoImmportSupplierProduct = true;
                    }
                }
                if (paramList.Count > 6)
                {
                    if (paramList[6].ToString() == "-1" || paramList[6].ToString() == "")
                    {
                        autoImmportProduct = generalConfigInfo.AutoImmportProduct;
                    }
                    if (paramList[6].ToString() == "0")
                    {
                        autoImmportProduct = false;
                    }
                    if (paramList[6].ToString() == "1")
                    {
                        autoImmportProduct = true;
                    }
                }
                if (paramList.Count > 7)
                {
                    if (paramList[7].ToString() == "-1" || paramList[7].ToString() == "")
                    {
                        autoImmportTrabajador = generalConfigInfo.AutoImmportTrabajador;
                    }
                    if (paramList[7].ToString() == "0")
                    {
                        autoImmportTrabajador = false;
                    }
                    if (paramList[7].ToString() == "1")
                    {
                        autoImmportTrabajador = true;
                    }
                }
                if (paramList.Count > 8)
                {
                    if (paramList[8].ToString() == "-1" || paramList[8].ToString() == "")
                    {
                        autoImmportTrabajadorProduct = generalConfigInfo.AutoImportTrabajadorProduct;
                    }
                    if (paramList[8].ToString() == "0")
                    {
                        autoImmportTrabajadorProduct = false;
                    }
                    if (paramList[8].ToString() == "1")
                    {
                        autoImmportTrabajadorProduct = true;
                    }
                }

                // The collected choices go into the request that the importer receives together
                // with the import path.
                solicitudInfo.ImportClients = autoImmportClient;
                solicitudInfo.ImportEmployes = autoImmportTrabajador;
                solicitudInfo.ImportEmployesProduct = autoImmportTrabajadorProduct;
                solicitudInfo.ImportProducts = autoImmportProduct;
                solicitudInfo.ImportSuplierProduct = autoImmportSupplierProduct;
                solicitudInfo.ImportSuppliers = autoImmportSupplier;
                solicitudInfo.Overwrite = overWrite;
                solicitudInfo.KeepFiles = keepFiles;

                // The importer is built with the Id given to ExecuteOption. The success Response
                // is built only after Start returns.
                var actualv32 = new CLS_ImportCFDI2(Id);
                actualv32.Start(solicitudInfo, ImportPath);

                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", IDbitacora, true, "Importación realizada correctamente."));
                ResponseSZ.OK = true;
            }
            catch (Exception ex)
            {
                // The prefix marks the manual import step in the Description of the failed
                // Response.
                throw new Exception("Importarción_Manual: " + ex.Message);
            }
        }
        #endregion
    }
}
