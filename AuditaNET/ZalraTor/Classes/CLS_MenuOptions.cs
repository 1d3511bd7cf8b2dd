/*
 * Runs the options of the general landing-page menu, chosen by the option key given to the
 * constructor. Each call to PerformOption first loads the project settings into the shared CONFIG
 * state from a "[ProjectId=...]" parameter, removes that parameter, and then dispatches to one
 * option handler. The handlers open forms, rebuild the book table structure with a progress window
 * or through a named pipe to a calling process, or print SAT voucher reports. When a project
 * cannot be found or reached, or an automatic run ends, the whole process exits.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using AuditaNET.Forms;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using System.Collections;
using System.Security.Principal;

namespace ZalraTor.Classes
{
    class CLS_MenuOptions : BaseMenuOptions
    {
        #region "Constructor"
        /// <summary>
        /// Pipe to the calling process, opened by ChkAuto. SendMessage writes through it, so it
        /// must be connected before any progress or error message is sent.
        /// </summary>
        System.IO.Pipes.NamedPipeClientStream ClientStream;
        /// <summary>
        /// Pipe name passed to NamedPipeClientStream. With no server name, the client connects to a
        /// pipe on the local machine.
        /// </summary>
        public const string Server = "ConnectionServer";
        public CLS_MenuOptions(string OptionKey) : base(OptionKey)
        {

        }
        #endregion
        #region "Métodos Públicos"
        /// <summary>
        /// Project selection must run before the switch because the handlers read connection
        /// strings from CONFIG. The ProjectId parameter is then removed so that positional reads
        /// such as m_ParameterList[0] see the first real argument. For example, ["[ProjectId=12]",
        /// "1"] becomes ["1"], and ANAB then opens the AuditaNET view.
        /// </summary>
        public override void PerformOption()
        {
            //Aquí estan todas las opciones que tiene el menú general del Landing Page
            VerifySelectProject(this.m_ParameterList);

            if (this.m_ParameterList != null && m_ParameterList.Count > 0)
            {
                // Find returns only the first matching entry, so only one ProjectId parameter is
                // removed.
                string ProjectParam = this.m_ParameterList.Find(x => x.Contains("[ProjectId="));
                if (ProjectParam != null && !string.IsNullOrEmpty(ProjectParam))
                {
                    m_ParameterList.Remove(ProjectParam);
                }
            }

            // An option key that matches no case does nothing beyond the project selection above.
            switch (this.OptionKeys)
            {
                // Runs without a window, reports to the caller over the pipe, and ends the process
                // when done.
                case "CHKAUTO":
                    ChkAuto();
                    break;
                case "CHK":
                    //Verificación de los asientos contables
                    PerformBookVerification(m_ParameterList);
                    break;
                case "EMI":
                    Forms.xARC000001 frm = new Forms.xARC000001();
                    performForm(frm);
                    break;
                case "REC":
                    Forms.xARC000002 frm_ = new Forms.xARC000002();
                    performForm(frm_);
                    break;
                case "ANAB":
                    performComprobantesImportados(this.m_ParameterList);
                    break;
                // Only the first remaining parameter is used, and it may hold several UUIDs
                // separated by commas.
                case "VERPAGO":
                    if (m_ParameterList != null)
                    {
                        if (m_ParameterList.Count > 0)
                        {
                            PerformVerPDFPago(m_ParameterList[0].ToString());
                        }
                    }
                    break;
            }
        }
        #endregion
        #region "Métodos Privados"
        /// <summary>
        /// A form that already has an MDI parent is shown modeless inside that parent. Any other
        /// form is shown as a modal dialog, which blocks until it closes.
        /// </summary>
        private void performForm(Form frm)
        {
            if (frm.MdiParent != null)
                frm.Show();
            else
                frm.ShowDialog();
        }
        /// <summary>
        /// Actualiza la información del proyecto basandose en lo que trae el parámetro
        /// </summary>
        /// <param name="paramList"></param>
        private void VerifySelectProject(List<String> paramList)
        {
            // A null or empty list, or one without a ProjectId entry, leaves CONFIG unchanged.
            if (paramList != null && paramList.Count > 0)
            {
                string ProjectParam = paramList.Find(x => x.Contains("[ProjectId="));
                if (!string.IsNullOrEmpty(ProjectParam))
                {
                    //Define el ProjectId
                    string ProjectId = Regex.Match(ProjectParam, @"\d+").Value;

                    CLS_Project BL = new CLS_Project();
                    LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo EO = BL.GetProjectFromSys(Convert.ToInt32(ProjectId));

                    // No local entry exists for this Id, so the licence web service is asked for
                    // the project instead.
                    if (EO == null)
                    {
                        using (LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.Service ServicioLicencias = new LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.Service())
                        {
                            ServicioLicencias.AuthSoapHdValue = new LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.AuthSoapHd();
                            ServicioLicencias.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt("usuario_licencias");
                            ServicioLicencias.AuthSoapHdValue.Password = CLS_Encryption.Encrypt("PASSWORD_PLACEHOLDER");

                            LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.CLS_ProjectInfo LicenseProject = ServicioLicencias.GetProject(Convert.ToInt32(ProjectId));

                            // The process cannot continue without a project, so it shows the Id
                            // and exits with code 0.
                            if (LicenseProject == null)
                            {
                                MessageBox.Show(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", ProjectId));
                                Environment.Exit(0);
                            }
                            else
                            {
                                // Copies the service's project into the local entity type so the
                                // CONFIG assignments below work the same for both sources. The
                                // serial number becomes 0 and the licence serial becomes empty.
                                EO = new LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo();
                                EO.EstuderDatabase = LicenseProject.EstuderDatabsase;
                                EO.PasswordDatabase = LicenseProject.PasswordDatabase;
                                EO.EbookDatabase = LicenseProject.EbookDatabase;
                                EO.PasswordPassword = LicenseProject.PasswordPassword;
                                EO.ConfigurationName = LicenseProject.ConfigurationName;
                                EO.PasswordServer = LicenseProject.PasswordServer;
                                EO.PasswordUser = LicenseProject.PasswordUser;
                                EO.IdSerial = 0;
                                EO.Id = LicenseProject.Id;
                                EO.LicenseObjectId = LicenseProject.LicenseObjectId;
                                EO.LicenseSerial = string.Empty;
                            }
                        }
                    }

                    // These settings live in the shared CONFIG state, so every later data access
                    // in the process uses the selected project.
                    CONFIG.DbEstuder = EO.EstuderDatabase;
                    CONFIG.DbPass = EO.PasswordDatabase;
                    CONFIG.DbSystem = EO.EbookDatabase;
                    CONFIG.Password = EO.PasswordPassword;
                    CONFIG.ProjectName = EO.ConfigurationName;
                    CONFIG.Server = EO.PasswordServer;
                    CONFIG.Username = EO.PasswordUser;
                    CONFIG.LicenseCode = EO.IdSerial.ToString();
                    CONFIG.ProjectCode = EO.Id.ToString();

                    //Variables de la licencia 
                    CONFIG.LicenseObjectId = EO.LicenseObjectId;
                    CONFIG.LicenseSerial = EO.LicenseSerial;

                    //Construye las cadenas de conexión
                    if (!string.IsNullOrEmpty(CONFIG.Username))
                    {
                        //Con contraseña
                        CONFIG.SystemConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbSystem.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbPass.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbEstuder.ToString().Trim());
                    }
                    else
                    {
                        //Sin contraseña
                        CONFIG.SystemConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.ToString().Trim(), CONFIG.Server.ToString().Trim());

                    }

                    // The legacy names cross over. CONN_STRING_SIST takes the Estuder string and
                    // CONN_STRING_BOOK takes the system string.
                    CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                    CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                    CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                    CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;

                    // Only the system (book) connection is tested. If it fails, the process exits.
                    if (!SqlHelper.VerifyDatabaseConnection(CONFIG.SystemConnectionString))
                    {
                        MessageBox.Show(string.Format("No fue posible contectarse al proyecto especificado: {0}", ProjectId));
                        Environment.Exit(0);
                    }
                }
            }
        }
        public void PerformBookVerification(List<string> m_ParameterList)
        {
            // This flag is set to true here, so errors are reported in a message box.
            bool ExecuteWUI = true;

            try
            {

                VeldeTix.BusinessLayer.CHK_DrareZo BL = new VeldeTix.BusinessLayer.CHK_DrareZo();

                if (MessageBox.Show("¿Confirma que desea ejecutar el proceso de verificación de tabla?"
                                , "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The progress form is shown modeless while the rebuild runs on the same
                    // thread. It is closed afterwards, or disposed by the using block if the
                    // rebuild throws.
                    using (xFrmProgress frmProgress = new xFrmProgress(BL.ProgressTable))
                    {
                        frmProgress.Show();
                        BL.ExecuteAssemblyBookStructure();
                        frmProgress.Close();
                    }

                    // This message appears only when the rebuild finishes without throwing. Any
                    // exception goes to the catch block.
                    MessageBox.Show("Proceso de verificación de tablas terminado correctamente."
                                    , "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

            }
            catch (Exception Ex)
            {
                if (ExecuteWUI)
                    MessageBox.Show(string.Format("PerformBookVerification: {0}", Ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    Console.WriteLine(string.Format("PerformBookVerification: {0}", Ex.Message));
            }
        }


        private void performComprobantesImportados(List<string> m_ParameterList)
        {
            try
            {

                xANC110012 frm = new xANC110012();

                // A null list, an empty list or "1" selects AuditaNET, and "0" selects Guardata.
                // Any other first value leaves CurrentSatellite at the form's own default.
                if (m_ParameterList == null)
                    frm.CurrentSatellite = xANC110012.SatelliteType.AuditaNET;
                else if (m_ParameterList.Count == 0)
                    frm.CurrentSatellite = xANC110012.SatelliteType.AuditaNET;
                else if (m_ParameterList[0] == "1")
                    frm.CurrentSatellite = xANC110012.SatelliteType.AuditaNET;
                else if (m_ParameterList[0] == "0")
                    frm.CurrentSatellite = xANC110012.SatelliteType.Guardata;

                performForm(frm);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(string.Format("performComprobantesImportados_AltoVolumen:{0}", Ex.Message));
            }
        }

        /// <summary>
        /// Looks up each comma-separated UUID and joins their row Ids. It then runs the matching
        /// SAT report with that list as its only parameter. Any failure is shown in a message box
        /// with its stack trace.
        /// </summary>
        private void PerformVerPDFPago(string UUID)
        {
            try
            {
                CLS_gMaestraSAT_BAL BL = new CLS_gMaestraSAT_BAL();
                string[] uuidsStr = null;
                CLS_gMaestraSATFieldNames FieldsUtilizar;
                CLS_gMaestraInfo EO;
                string rowsId;

                CLS_ReportBAL blReport;
                CLS_ReportInfo RepEO;
                ArrayList Parameters;

                // The parts are not trimmed, so "a, b" keeps the leading space on "b". A single
                // UUID becomes a one-element array.
                if (UUID.Contains(","))
                {
                    char[] delimiter = new char[] { ',' };
                    string[] arrayUUIDs = UUID.Split(delimiter);
                    uuidsStr = new string[arrayUUIDs.Length];
                    for (int i = 0; i < arrayUUIDs.Length; i++)
                    {
                        uuidsStr[i] = arrayUUIDs[i];
                    }
                }
                else
                {
                    uuidsStr = new string[1];
                    uuidsStr[0] = UUID;
                }

                FieldsUtilizar = new CLS_gMaestraSATFieldNames();

                // Only the first UUID is checked for import, and it alone decides which report is
                // used for the whole list.
                EO = BL.GetEntityObjectsByUUID(uuidsStr[0].ToString(), FieldsUtilizar);

                if (EO == null)
                    throw new Exception("El comprobante relacionado no está importado");

                blReport = new CLS_ReportBAL();

                // Payroll receipts use the GetRecibosSAT report. Every other origin uses
                // GetComprobantesSAT.
                if (string.Equals(EO.Origen.Trim(), "Recibos de Nómina".Trim()))
                {
                    RepEO = blReport.GetReport("GetRecibosSAT");
                }
                else {
                    RepEO = blReport.GetReport("GetComprobantesSAT");
                }

                if (RepEO == null)
                {
                    throw new Exception("No se ha encontrado el reporte.");
                }

                Parameters = new ArrayList();

                rowsId = string.Empty;
                // Each UUID is fetched again to get its row Id. For example, UUIDs with Ids 7 and
                // 9 give rowsId "7,9".
                for (int i = 0; i < uuidsStr.Length; i++)
                {
                    EO = BL.GetEntityObjectsByUUID(uuidsStr[i], FieldsUtilizar);

                    if (string.IsNullOrEmpty(rowsId))
                    {
                        rowsId = EO.ID.ToString();
                    }
                    else
                    {
                        rowsId = string.Format("{0},{1}", rowsId, EO.ID);
                    }
                }
                
                Parameters.Add(rowsId);

                // With no Estuder user name, the report uses its default connection. Otherwise it
                // is pointed at the system connection string built in VerifySelectProject.
                if (string.IsNullOrWhiteSpace(CONFIG.UsernameEstuder))
                {
                    LORVAVEX.MINETRA.WinForms.eBook.CLS_Report CLSReport = new LORVAVEX.MINETRA.WinForms.eBook.CLS_Report();
                    CLSReport.PerformReport(RepEO.Id, Parameters, 0);
                }
                else
                {
                    LORVAVEX.MINETRA.WinForms.eBook.CLS_Report CLSReport = new LORVAVEX.MINETRA.WinForms.eBook.CLS_Report()
                    {
                        connectionString = CONFIG.SystemConnectionString
                    };

                    CLSReport.PerformReport(RepEO.Id, Parameters, 0);
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message + Environment.NewLine + Ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {

            }
        }
        #endregion
        #region Métodos Chk Auto
        /// <summary>
        /// Connect has no timeout, so it blocks until the calling process serves the pipe. Progress
        /// events are then relayed to the caller while the book structure is rebuilt. The finally
        /// block ends the process with code 0 whether the rebuild succeeds or fails.
        /// </summary>
        public void ChkAuto()
        {
            try
            {
                ClientStream = new System.IO.Pipes.NamedPipeClientStream(Server);
                VeldeTix.BusinessLayer.CHK_DrareZo BL = new VeldeTix.BusinessLayer.CHK_DrareZo();

                ClientStream.Connect();

                BL.ProgressPercent += new CLS_AssemblyStructure.ProgressPercentEventHandler(ProgressPercent);
                BL.ExecuteAssemblyBookStructure();
            }
            catch (Exception Ex)
            {

                // The error text goes to the caller with an "[ERROR]:" prefix, for example
                // "[ERROR]:Timeout".
                SendMessage(string.Format("[ERROR]:{0}", Ex.Message));
            }
            finally
            {
                ///Cierra el proceso Chka
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Reporta el progreso de el Chaka al proceso que hizo la llamada
        /// </summary>
        private void ProgressPercent(int Percent)
        {
            // No separator follows the tag, so 42 percent is sent as "[PROGRESS]42".
            SendMessage("[PROGRESS]" + Percent.ToString());
        }
        /// <summary>
        /// Envía mensajes al proceso que hizo la llamada
        /// </summary>
        private void SendMessage(string Message)
        {
            // ASCII encoding turns characters outside ASCII, such as accented letters in error
            // text, into '?'. No length prefix or terminator is written, so the caller has to tell
            // messages apart by their tags.
            byte[] messageBytes = System.Text.Encoding.ASCII.GetBytes(Message);
            ClientStream.Write(messageBytes, 0, messageBytes.Length);
        }
        #endregion        
    }
}
