/*
 * Chooses between an unattended run and the interactive Windows Forms interface at startup. When
 * any command-line argument equals "[EXEC]", the remaining arguments are joined and passed to
 * CLS_Execute.ExecuteOption, and any exception is only written to the event log. Otherwise
 * LoadMainConfiguration fills the shared GLOBAL state first: product name and version, a copied
 * connection file, the configuration and the logged-in user. It can also run a menu option and
 * exit the process before the main form is shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using ZalraTor.Properties;

namespace ZalraTor
{
    static class Program
    {

        /// <summary>
        /// Point of entry for the program
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Element 0 of GetCommandLineArgs is the program path, unlike the args parameter of
            // Main.
            string[] Arguments = Environment.GetCommandLineArgs();
            if (Arguments.Contains("[EXEC]"))
            {
                ExecuteAutomaticProcess(Arguments);
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                LoadMainConfiguration();
                Application.Run(new ZalraTor.Forms.xIBM100010());
            }
        }

        static void ExecuteAutomaticProcess(string[] Args)
        {
            try
            {
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

                string WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (Args.Length >= 1)
                {
                    // Element 0 is the executable path, so its folder becomes the working
                    // directory handed to ExecuteOption.
                    WorkingDirectory = Path.GetDirectoryName(Args[0]);

                    // Arguments after the path are joined with spaces, and the "[EXEC]" marker is
                    // skipped wherever it appears; for example {path, "[EXEC]", "A", "B"} becomes
                    // "A B " and then "A B" after Trim.
                    for (int i = 1; i < Args.Length; i++)
                    {
                        if (Args[i] == "[EXEC]")
                            continue;

                        strBuilder.Append(Args[i] + " ");
                    }

                }
                CLS_Execute ex = new CLS_Execute();

                ex.ExecuteOption(string.Empty, strBuilder.ToString().Trim(), WorkingDirectory);
            }
            catch (Exception exGral)
            {

                // Failures are only logged, and Main then returns without showing any window.
                CLS_GeneralFunctions_BAL.EventLogWriteEntry(exGral.Message, EventLogEntryType.Error);
            }
        }

        static void LoadMainConfiguration()
        {
            try
            {
                GLOBAL.SateliteProductName = Resources.ProgramName;
                GLOBAL.SateliteProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                //Copiar archivo de Conexiones
                DirectoryInfo di = Directory.GetParent(Directory.GetCurrentDirectory());
                // Lorvavex.sys is copied from the parent of the current directory into the current
                // directory, overwriting any existing copy; both paths depend on the current
                // directory, not the executable folder.
                string fileDest = Path.Combine(Directory.GetCurrentDirectory(), "Lorvavex.sys");
                string fileSource = Path.Combine(di.FullName, "Lorvavex.sys");

                if (File.Exists(fileSource))
                {
                    File.Copy(fileSource, fileDest, true);
                }

                // The configuration is read only when none is loaded yet or its system connection
                // string is empty.
                if (GLOBAL.CONFIG == null || string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))
                {
                    GLOBAL.CONFIG = new CLS_Config99("Lorvavex");
                    GLOBAL.CONFIG.Read();
                    GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                    //poner clave del sistema consola
                    GLOBAL.CONFIG.CLAVE_SISTEMA = Resources.ProgramName;
                }

                string[] Parameters = Environment.GetCommandLineArgs();

                // This is computed before the connection test so a failed connection for an
                // unattended option is reported to the event log instead of a message box.
                bool UnaOpcionDesatentida = EsUnaOpcionDesatentida(Parameters);
                if (SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                {
                    // Expected layout: [1] login, [2] password, [3] option code, [4] onward option
                    // parameters; with only login and password, the user is set and startup
                    // continues to the main form.
                    if (Parameters.Length > 2)
                    {
                        if (LORVAVEX.PROCNASA.Classes.CLS_USUARIO.ExistUsuario_(Parameters[1], CLS_Execute.PasswordOf(Parameters[2])))
                            GLOBAL.gUsuario = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByLogin_(Parameters[1]);
                        else
                        {
                            MessageBox.Show("El usuario especificado no existe, favor de verificar los datos.");
                            // An unknown login or wrong password ends the process before any form
                            // opens.
                            Environment.Exit(0);
                        }


                        if (Parameters.Length > 3)
                        {
                            string strOpcion = Parameters[3];
                            Classes.CLS_MenuOptions MyOption = new Classes.CLS_MenuOptions(strOpcion);
                            if (Parameters.Length > 4)
                            {
                                for (int i = 4; i < Parameters.Length; i++)
                                    MyOption.ParameterList.Add(Parameters[i]);
                            }

                            // The option runs with its parameters, and the process then exits, so
                            // the main form is never shown for it.
                            MyOption.PerformOption();

                            //Cerramos la aplicacion
                            Environment.Exit(0);
                        }
                    }

                }
                else
                {
                    if (!UnaOpcionDesatentida)
                        MessageBox.Show(string.Format("No fue posible conectarse con los datos de conexion: {0}", GLOBAL.CONFIG.ProjectName));
                    else
                        CLS_EventLog.WriteToEventLog(string.Format("No fue posible conectarse con los datos de conexion: {0}[{1}]", GLOBAL.CONFIG.ProjectName, Parameters[3]), "AuditaNet", EventLogEntryType.Error, "Application");

                    Environment.Exit(0);
                }
            }
            catch (Exception exGral)
            {
                // After this message Main still goes on to run the main form.
                MessageBox.Show(string.Format("{0} ::: {1}", exGral.TargetSite.Name, exGral.Message));
            }

        }


        /// <summary>
        /// Returns true only for the listed option codes, compared after trimming and upper-casing,
        /// so " ancj" matches; with fewer than four arguments the answer is false.
        /// </summary>
        static bool EsUnaOpcionDesatentida(string[] Parameters)
        {
            if (Parameters != null && Parameters.Length > 3)
            {
                string strOpcion = Parameters[3];
                //Opciones de formas que se consideran desatentidas y por tanto no deben preguntar al usuario
                // que quiere realizar
                switch (strOpcion.Trim().ToUpper())
                {
                    case "ANCJ":
                        return true;
                    case "ANCM":
                        return true;
                    case "ANBL":
                        return true;
                    case "ANCT":
                        return true;
                    case "ANBQ":
                        return true;
                    case "ANDF":
                        return true;
                    default:
                        return false;
                }
            }

            return false;
        }
    }
}
