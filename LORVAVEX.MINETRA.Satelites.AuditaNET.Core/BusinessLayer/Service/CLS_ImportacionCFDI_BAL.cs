/*
 * Imports the CFDI packages downloaded for one SAT request. StartProcess checks the company and
 * general configuration, loads the request, builds the step list and calls ImportProcessStart,
 * which runs Execute_Respaldo, Execute_Extraccion and Execute_Importacion in that order.
 * StepProgressList only holds the backup steps that are enabled, so every stage works out its list
 * index by subtracting the disabled backup steps. Each status change is saved to the request
 * record, which is then reloaded. While the import runs, a System.Timers.Timer copies the
 * importer's progress into the step list every 100 ms, and all stages write to a daily log file.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA.BusinessLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

using Z = Ionic.Zip;
using System.Timers;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service
{
    /// <summary>
    /// Keeps the state of one import run. StartProcess sets the request, the configuration and the
    /// backup flags, and the private stages read them, so the stages only work after StartProcess
    /// has filled them.
    /// </summary>
    public class CLS_ImportacionCFDI_BAL
    {
        #region Private Attributes
        /// <summary>
        /// Result message of the import. Empty means success, and any other text is shown as the
        /// error on the import step.
        /// </summary>
        private string MssgImport = string.Empty;
        private CLS_Solicitud_BAL SATSolicitudBAL = new CLS_Solicitud_BAL();
        private CLS_GeneralConfig_Info GeneralInfo;
        private CLS_GeneralConfig_BAL GenerealBAL = new CLS_GeneralConfig_BAL();
        private CLS_CompaniaInfo CompanyInfo;
        /// <summary>
        /// Created in Execute_Importacion. Until then it is null, so a timer tick that fires
        /// earlier fails, and that exception is swallowed.
        /// </summary>
        private CLS_ImportarCFDISATv2 ImportBAL;
        private Timer ImportTimer = new Timer();
        private bool RLocal = false;
        private bool RCentral = false;
        private bool Respaldar = false;
        private bool Processing = false;
        /// <summary>
        /// Count of zip packages, set by Execute_Extraccion. Each package gets an equal share of
        /// the extraction progress.
        /// </summary>
        private int NumeroPaquetes = 0;
        /// <summary>
        /// Chooses RecuperacionCompleta instead of ImportacionCompleta as the final status when the
        /// import succeeds.
        /// </summary>
        private bool isRecovering = false;
        private CLS_SolicitudInfo SolicitudInfo;
        /// <summary>
        /// Database id of the request. LoadData reads it, and it is also part of the log file name.
        /// </summary>
        private int NumDoc_Solicitud;
        #endregion

        #region Public Attributes
        /// <summary>
        /// Base folder for the log directory, and for zip paths that FixPath finds to be relative.
        /// </summary>
        public string ExecutionPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        #endregion

        /// <summary>
        /// Holds one entry for each enabled step, in order. A step's index in this list differs
        /// from its Paso number whenever a backup step is disabled.
        /// </summary>
        private List<StepProcess> StepProgressList;
        public string LogIdentifier { get; set; }

        #region Progress Handling
        /// <summary>
        /// The import step index is 3 minus the number of disabled backup steps. With only the
        /// local backup enabled, the list is [local, extract, import] and the index is 2. The timer
        /// stops once the importer's message reports 100.
        /// </summary>
        private void ImportTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                int currentStep = 3;
                if (!RLocal) currentStep--;
                if (!RCentral) currentStep--;
                ChangeStatusProgress(currentStep, ImportBAL.ProgressImport, null, ImportBAL.Message.Content);
                if (ImportBAL.Message.Progress == 100) ImportTimer.Stop();
            }
            catch { }
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Throws for an id of zero or less, for missing company data or RFC, for a central backup
        /// the server does not allow, and for an empty zip path. Every error is logged and
        /// rethrown, and the closing banner is logged in all cases.
        /// </summary>
        public void StartProcess(int SolicitudId)
        {
            try
            {
                NumDoc_Solicitud = SolicitudId;
                /* Inicio de importación */
                Log("===|INICIA IMPORTACIÓN CFDI|============================================================================================");
                if (NumDoc_Solicitud <= 0) throw new Exception("No se recibió el Id de la solicitud.");
                Log("Cargando datos de la empresa...");
                CLS_CompaniaBAL CmpBAL = new CLS_CompaniaBAL();
                CompanyInfo = CmpBAL.GetCompaniaInfo();
                if (CompanyInfo is null) throw new Exception("Debe configurar los datos de la empresa.");
                if (string.IsNullOrEmpty(CompanyInfo.Rfc)) throw new Exception("Debe configurar el RFC de la empresa.");
                Log("Cargando configuración general...");
                GeneralInfo = GenerealBAL.GetGeneralConfigInfo();
                Log("Verificando si es necesario hacer respaldos...");
                // Local and Ambas turn on the local backup. Centralizada and Ambas turn on the
                // central backup, so Ambas enables both.
                RLocal = GeneralInfo.TypeBackupZip == CLS_GeneralConfig_Info.TipoRespaldo.Local || GeneralInfo.TypeBackupZip == CLS_GeneralConfig_Info.TipoRespaldo.Ambas;
                RCentral = GeneralInfo.TypeBackupZip == CLS_GeneralConfig_Info.TipoRespaldo.Centralizada || GeneralInfo.TypeBackupZip == CLS_GeneralConfig_Info.TipoRespaldo.Ambas;
                Respaldar = RLocal || RCentral;
                // A central backup is refused before any work starts if the server does not allow
                // it for this RFC.
                if (RCentral && !CLS_RequestService.CanBackupOnServer(CompanyInfo.Rfc)) throw new Exception("No puede usar el tipo de respaldo Centralizada o Ambas.\nContacte soporte técnico.");
                Log(String.Format("Respaldar localmente: {0}, Respaldar centralizadamente: {1}", (RLocal ? "Si" : "No"), (RCentral ? "Si" : "No")));
                if (string.IsNullOrWhiteSpace(GeneralInfo.DownloadZipPath)) throw new Exception("Falta configurar la ruta de descargas .zip");
                Log("Cargando solicitud...");
                // ImportProcessStart throws when this leaves no request loaded.
                LoadData();
                // Must run after RLocal and RCentral are set, because they decide which backup
                // steps go into the list.
                LoadStepDefault();

                /* Iniciar Timer de importación predeterminado */
                ImportTimer = new System.Timers.Timer();
                // The timer is only configured here. Execute_Importacion starts it once the
                // importer exists.
                ImportTimer.Interval = 100;
                // Elapsed is raised on a thread-pool thread, not on the thread running the import.
                ImportTimer.Elapsed += ImportTimer_Tick;
                ImportProcessStart();
                Log("Proceso finalizado correctamente.");
            }
            catch (Exception ex)
            {
                Log("Ocurrió el siguiente conflicto: " + ex.Message);
                throw ex;
            }
            finally
            {
                Log("===|FINALIZA IMPORTACIÓN CFDI|==========================================================================================" + Environment.NewLine);
            }
        }
        #endregion

        #region Import Methods
        /// <summary>
        /// Runs the three stages on a local reference to the loaded request. If any stage throws,
        /// the running status is mapped to its failed status, saved, and the exception is rethrown.
        /// </summary>
        private void ImportProcessStart()
        {
            Processing = true;
            // Processing is already true at this point, even when this check throws.
            if (SolicitudInfo == null || SolicitudInfo.Id <= 0) throw new Exception("No se ha cargado la solicitud.");
            CLS_SolicitudInfo _SolicitudInfo = SolicitudInfo;
            try
            {
                // Resets every step to "En espera" with zero progress before the stages begin.
                LoadStepDefault();
                List<string> PathZipList = new List<string>();
                string PathFinalZip = string.Empty;
                CLS_Descarga_BAL descargaBAL = new CLS_Descarga_BAL();
                List<CLS_DescargaInfo> _SolicitudDescargas = new List<CLS_DescargaInfo>();
                // Builds the filter IdSolicitud='value' with single quotes doubled, so O'X becomes
                // 'O''X'. A null IdSolicitud becomes an empty value.
                string _FilterDes = String.Format("{0}='{1}'", "IdSolicitud", (_SolicitudInfo.IdSolicitud ?? string.Empty).Replace("'", "''"));
                _SolicitudDescargas = descargaBAL.GetEntityObjectByFilter(_FilterDes);
                if (_SolicitudDescargas != null && _SolicitudDescargas.Count > 0)
                {
                    // Makes relative zip paths absolute under ExecutionPath before they are
                    // uploaded or extracted.
                    foreach (CLS_DescargaInfo dcInfo in _SolicitudDescargas) dcInfo.RutaZip = FixPath(dcInfo.RutaZip);
                }
                PathZipList = Execute_Respaldo(ref _SolicitudInfo, _SolicitudDescargas);
                PathFinalZip = Execute_Extraccion(ref _SolicitudInfo, PathZipList);
                Execute_Importacion(ref _SolicitudInfo, PathFinalZip);
            }
            catch (Exception ex)
            {
                // Only these four running statuses are mapped. Any other status is saved again
                // unchanged. Only a failure during Descargando also marks step 0 as "Error" with
                // the message.
                switch (_SolicitudInfo.EstatusAuditaNET)
                {
                    case CLS_SolicitudInfo.Estatus.Descargando: _SolicitudInfo.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.DescargaFallida; ChangeStatusProgress(0, 0, "Error", ex.Message); break;
                    case CLS_SolicitudInfo.Estatus.Extrayendo: _SolicitudInfo.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.ExtraccionFallida; break;
                    case CLS_SolicitudInfo.Estatus.Importando: _SolicitudInfo.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.ImportacionFallida; break;
                    case CLS_SolicitudInfo.Estatus.Recuperando: _SolicitudInfo.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.RecuperacionFallida; break;
                }
                ChangeEstatus(ref _SolicitudInfo, _SolicitudInfo.EstatusAuditaNET);
                Processing = false;
                // A bare throw rethrows the exception with its original stack trace after the
                // failed status is saved.
                throw;
            }
        }
        /// <summary>
        /// Takes its argument in the shape used by BackgroundWorker. The only call shown passes
        /// Cancelled false and a null Error, so only the last branch runs there.
        /// </summary>
        private void ImportProcessCompleted(RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Log("La operación fué cancelada");
                Processing = false;
            }
            else if (e.Error != null)
            {
                Log(String.Format("Ha ocurrido un error: {0}", e.Error.Message));
                Processing = false;
            }
            else
            {
                Log("Guardando resultado de importación...");
                MssgImport = e.Result.ToString();
                int currentStep = 3;
                if (!RLocal) currentStep--;
                if (!RCentral) currentStep--;
                // An empty message sets the import step to 100, "Completo" and "OK". Otherwise
                // progress -1 leaves the current value and the step shows "Error" with the
                // message.
                ChangeStatusProgress(currentStep, (string.IsNullOrWhiteSpace(MssgImport) ? 100 : -1), (string.IsNullOrWhiteSpace(MssgImport) ? "Completo" : "Error"), (string.IsNullOrWhiteSpace(MssgImport) ? "OK" : MssgImport));

                // Eliminamos timer
                ImportTimer.Stop();

                CLS_SolicitudInfo SolInfo = SolicitudInfo;
                // Reports the request as "Importada" to the server before the local status is
                // saved.
                new CLS_RequestService().UpdateStatusRequestOnServer(SolInfo, "Importada");
                ChangeEstatus(ref SolInfo, (isRecovering ? CLS_SolicitudInfo.Estatus.RecuperacionCompleta : CLS_SolicitudInfo.Estatus.ImportacionCompleta));
                LoadData();

                // Send Email to user
                string urlErrorReport = "";
                // Sends the mail with an empty report URL, the request and the importer's table of
                // imported documents.
                CLS_ResultSATProcess_BAL.sendEmail(urlErrorReport, SolInfo, ImportBAL.dtImported, false);

                Processing = false;
            }
        }
        #endregion

        #region Direct Handling
        /// <summary>
        /// Replaces SolicitudInfo with a fresh copy from the book database. An id of zero or less
        /// leaves the current value in place.
        /// </summary>
        void LoadData()
        {
            if (NumDoc_Solicitud > 0)
                SolicitudInfo = SATSolicitudBAL.GetEntityObject(NumDoc_Solicitud, LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK);
        }
        #endregion

        #region Steps

        #region Defaults
        /// <summary>
        /// One row of the progress list. Paso keeps its fixed number from 1 to 4 whether or not
        /// earlier steps are present.
        /// </summary>
        public class StepProcess
        {
            public int Paso { get; set; }
            public Step Descripcion { get; set; }
            public int Progreso { get; set; }
            public string Estatus { get; set; }
            public string Mensaje { get; set; }
        }
        /// <summary>
        /// The values match the Paso numbers used in LoadStepDefault.
        /// </summary>
        public enum Step
        {
            RespaldandoLocal = 1,
            RespaldandoCentral = 2,
            Extrayendo = 3,
            Importando = 4
        }

        /// <summary>
        /// With only the central backup enabled, the list is [central (Paso 2), extract, import] at
        /// indices 0 to 2. Extraction and import are always added.
        /// </summary>
        private void LoadStepDefault()
        {
            List<StepProcess> _StepProgressList = new List<StepProcess>();
            if (RLocal) _StepProgressList.Add(new StepProcess { Paso = 1, Descripcion = Step.RespaldandoLocal, Progreso = 0, Estatus = "En espera", Mensaje = string.Empty });
            if (RCentral) _StepProgressList.Add(new StepProcess { Paso = 2, Descripcion = Step.RespaldandoCentral, Progreso = 0, Estatus = "En espera", Mensaje = string.Empty });
            _StepProgressList.Add(new StepProcess { Paso = 3, Descripcion = Step.Extrayendo, Progreso = 0, Estatus = "En espera", Mensaje = string.Empty });
            _StepProgressList.Add(new StepProcess { Paso = 4, Descripcion = Step.Importando, Progreso = 0, Estatus = "En espera", Mensaje = string.Empty });
            StepProgressList = _StepProgressList;
        }
        #endregion

        #region Respaldo
        /// <summary>
        /// The local backup uses index 0. The central backup uses index 1, or 0 when the local
        /// backup is off. Before each upload the step shows how much is done. With 4 packages it
        /// shows 0, 25, 50 and 75, and then 100 after the loop.
        /// </summary>
        private List<string> Execute_Respaldo(ref CLS_SolicitudInfo _SolicitudInfo, List<CLS_DescargaInfo> Descargas)
        {
            int currentStep = 0;
            List<string> PathZipList = new List<string>();
            if (RLocal)
            {
                Log("Respaldando localmente...");
                double percent = 0;
                foreach (CLS_DescargaInfo DescargaInfo in Descargas)
                {
                    currentStep = 0;
                    // A package is only counted into percent after its upload, so the value shown
                    // is the share already finished.
                    ChangeStatusProgress(currentStep, (int)percent, "En Proceso", String.Format("Subiendo localmente paquete [{0}]... ", DescargaInfo.IdPaquete));
                    UploadZip(DescargaInfo.RutaZip, DescargaInfo.IdPaquete, _SolicitudInfo.Id, _SolicitudInfo.IdSolicitud);
                    // With an empty list the loop does not run, and the step goes straight to 100.
                    percent += 100d / Descargas.Count;
                }
                ChangeStatusProgress(currentStep, 100, "Completo", "Correcto!");
            }
            if (RCentral)
            {
                Log("Respaldando centralizadamente...");
                double percent = 0;
                foreach (CLS_DescargaInfo DescargaInfo in Descargas)
                {
                    currentStep = 1;
                    if (!RLocal) currentStep--;
                    ChangeStatusProgress(currentStep, (int)percent, "En Proceso", String.Format("Subiendo centralizadamente paquete [{0}]... ", DescargaInfo.IdPaquete));
                    int r = 0;
                    bool success = false;
                    // Tries each package up to three times. After three failed attempts the loop
                    // goes on to the next package without throwing.
                    while (r < 3 && !success)
                    {
                        string err = UploadWSZip(DescargaInfo);
                        success = string.IsNullOrEmpty(err);
                        r++;
                    }
                    percent += 100d / Descargas.Count;
                }
                ChangeStatusProgress(currentStep, 100, "Completo", "Correcto!");
            }
            // Marks the request as "Descargada" on the server whether or not any backup ran.
            new CLS_RequestService().UpdateStatusRequestOnServer(_SolicitudInfo, "Descargada");
            // The zip paths are returned in the same order as the download records.
            foreach (CLS_DescargaInfo DescargaInfo in Descargas) PathZipList.Add(DescargaInfo.RutaZip);

            return PathZipList;
        }
        #endregion

        #region Extracción
        /// <summary>
        /// Extracts every package into one folder, DownloadZipPath\IdSolicitud. A file with the
        /// same name in a later package overwrites the earlier one. Returns that folder path for
        /// the import.
        /// </summary>
        private string Execute_Extraccion(ref CLS_SolicitudInfo _WSSolicitud, List<string> FileNameZip)
        {
            string DownloadZipFolderPath = GeneralInfo.DownloadZipPath;
            string ExtractedPath = FixPath(Path.Combine(DownloadZipFolderPath, _WSSolicitud.IdSolicitud));
            int currentStep = 2;
            if (!RLocal) currentStep--;
            if (!RCentral) currentStep--;
            NumeroPaquetes = FileNameZip.Count;
            Log("Extrayendo archivo .zip...");
            // Validamos si se hara extraction
            if (CanExecuteStep(_WSSolicitud.EstatusAuditaNET, CLS_SolicitudInfo.Estatus.Extrayendo))
            {
                // Saving the status also reloads SolicitudInfo from the database.
                ChangeEstatus(ref _WSSolicitud, CLS_SolicitudInfo.Estatus.Extrayendo);
                // Progress already reached by the finished packages. Zip_ExtractProgress adds the
                // current package's share to it.
                ProcesoExtraccion = 0;
                foreach (string FileName in FileNameZip)
                {
                    Log("Archivo: " + FileName);
                    // Cambiamos el Status del Progress
                    ChangeStatusProgress(currentStep, -1, "Procesando...", null);
                    // Creamos carpeta final y extraemos
                    if (!Directory.Exists(ExtractedPath)) Directory.CreateDirectory(ExtractedPath);
                    Log("Ruta de extracción: " + ExtractedPath);
                    using (Z.ZipFile zip = Z.ZipFile.Read(FileName))
                    {
                        zip.ExtractProgress += Zip_ExtractProgress;
                        zip.ExtractAll(ExtractedPath, Z.ExtractExistingFileAction.OverwriteSilently);
                        zip.Dispose();
                    }
                    // Uses integer division. With 3 packages each adds 33, so the bases are 0, 33
                    // and 66, and the step is then set to 100 after the loop.
                    ProcesoExtraccion += 100 / NumeroPaquetes;
                }
            }
            else ChangeStatusProgress(currentStep, 100, null, null);
            // Termina la extracción
            ChangeStatusProgress(currentStep, 100, "Completo", Path.Combine(DownloadZipFolderPath, _WSSolicitud.IdSolicitud));
            // This folder is passed to Execute_Importacion as the path of the XML files.
            return ExtractedPath;
        }
        #endregion

        #region Importación

        /// <summary>
        /// Sets the status to Importando without checking CanExecuteStep. StartImport runs on this
        /// thread while the timer copies its progress. A non-empty result message becomes an
        /// exception, the timer is stopped, and the exception goes back up to ImportProcessStart,
        /// which records ImportacionFallida.
        /// </summary>
        private void Execute_Importacion(ref CLS_SolicitudInfo _WSSolicitud, string FinalPathZip)
        {
            Log("Importando...");
            ChangeEstatus(ref _WSSolicitud, CLS_SolicitudInfo.Estatus.Importando);
            int currentStep = 3;
            if (!RLocal) currentStep--;
            if (!RCentral) currentStep--;
            ChangeStatusProgress(currentStep, 0, "En Proceso", "Importando...");
            // ImportBAL is the instance the timer polls for progress, and the import itself runs
            // on it as well.
            ImportBAL = new CLS_ImportarCFDISATv2("");
            // The importer gets the extraction folder both here and as an argument of StartImport.
            ImportBAL.PathXMLs = FinalPathZip;
            ImportBAL.ProgressImport = 0;
            ImportBAL.WSSolicitudInfo = _WSSolicitud;
            // Enabled must be true for the timer to raise Elapsed. The timer is stopped again in
            // ImportProcessCompleted or on failure.
            ImportTimer.Enabled = true;
            ImportTimer.Start();
            string Mssg = string.Empty;
            try
            {
                Mssg = ImportBAL.StartImport(_WSSolicitud, FinalPathZip);
                if (!string.IsNullOrWhiteSpace(Mssg)) throw new Exception(Mssg);
            }
            catch (Exception ex) { Mssg = ex.Message; ImportTimer.Stop(); throw; }
            // Mssg is always empty when this line is reached, so the import step is marked
            // complete.
            ImportProcessCompleted(new RunWorkerCompletedEventArgs(Mssg, null, false));
        }
        #endregion

        #endregion

        #region Status
        /// <summary>
        /// A failed status only allows its own stage to run again, so ExtraccionFallida with
        /// Extrayendo gives true. ImportacionFallida with Extrayendo gives false, and extraction is
        /// then skipped and reported as 100. Every other current status allows any stage.
        /// </summary>
        private bool CanExecuteStep(CLS_SolicitudInfo.Estatus Current, CLS_SolicitudInfo.Estatus Next)
        {
            switch (Current)
            {
                case CLS_SolicitudInfo.Estatus.DescargaFallida: return Next == CLS_SolicitudInfo.Estatus.Descargando;
                case CLS_SolicitudInfo.Estatus.ExtraccionFallida: return Next == CLS_SolicitudInfo.Estatus.Extrayendo;
                case CLS_SolicitudInfo.Estatus.ImportacionFallida: return Next == CLS_SolicitudInfo.Estatus.Importando;
                case CLS_SolicitudInfo.Estatus.RecuperacionFallida: return Next == CLS_SolicitudInfo.Estatus.Recuperando;
                default: return true;
            }
        }
        /// <summary>
        /// Reads the old status before overwriting it. If the request was waiting for download or
        /// recovery, its priority is removed after the save. LoadData then replaces SolicitudInfo,
        /// while the object passed in keeps the values it already had.
        /// </summary>
        private void ChangeEstatus(ref CLS_SolicitudInfo _WSSolicitud, CLS_SolicitudInfo.Estatus WsEstatus)
        {
            bool resetFirewall = (_WSSolicitud.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.EsperaDescarga || _WSSolicitud.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.EsperaRecuperacion);
            _WSSolicitud.EstatusAuditaNET = WsEstatus;
            SATSolicitudBAL.Save(_WSSolicitud);
            if (resetFirewall) SATSolicitudBAL.RemovePriority(_WSSolicitud.Id);
            LoadData();
        }
        /// <summary>
        /// A negative progress, a null state or a null message leaves that field as it is. An index
        /// outside the list raises an exception that is written to the console and not rethrown.
        /// </summary>
        private void ChangeStatusProgress(int StepIndex, int Progreso, string Estado, string Mensaje)
        {
            try
            {
                if (Progreso >= 0) StepProgressList[StepIndex].Progreso = Progreso;
                if (!(Estado is null)) StepProgressList[StepIndex].Estatus = Estado;
                if (!(Mensaje is null)) StepProgressList[StepIndex].Mensaje = Mensaje;
            }
            catch (Exception ex) { Console.WriteLine("ChangeStatusProgress: " + ex.Message); }
        }
        #endregion
        #region Logging
        /// <summary>
        /// Writes one file per request per day under ExecutionPath\AuditaNetTMP. With LogIdentifier
        /// X and request 12 the name is LOG_X_ANDB_12_ followed by the date as yyyyMMdd and .txt.
        /// Errors are written to the console and never thrown.
        /// </summary>
        private void Log(string msg)
        {
            try
            {
                string LogDirectoryPath = Path.Combine(ExecutionPath, "AuditaNetTMP");
                if (!Directory.Exists(LogDirectoryPath)) Directory.CreateDirectory(LogDirectoryPath);
                string FilePath;
                if (string.IsNullOrWhiteSpace(LogIdentifier)) FilePath = Path.Combine(LogDirectoryPath, String.Format("LOG_ANDB_{0}_{1}.txt", NumDoc_Solicitud, DateTime.Now.ToString("yyyyMMdd")));
                else  FilePath = Path.Combine(LogDirectoryPath, String.Format("LOG_{0}_ANDB_{1}_{2}.txt", LogIdentifier, NumDoc_Solicitud, DateTime.Now.ToString("yyyyMMdd")));
                string content = String.Format("{0} - {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), msg, Environment.NewLine);
                File.AppendAllText(FilePath, content);
            }
            catch (Exception ex) { Console.WriteLine("LOG: " + ex.Message); }
        }
        #endregion

        /// <summary>
        /// A path with a root is returned unchanged. A relative path is combined with
        /// ExecutionPath.
        /// </summary>
        private string FixPath(string path) 
            => string.IsNullOrWhiteSpace(Path.GetPathRoot(path)) ? Path.Combine(ExecutionPath, path) : path;
        private int ProcesoExtraccion = 0;
        /// <summary>
        /// Runs after each entry is extracted. The current package's percentage is divided by the
        /// package count and added to ProcesoExtraccion. With 2 packages, a base of 50 and 30 of 60
        /// entries done, the step shows 50/2 + 50 = 75.
        /// </summary>
        private void Zip_ExtractProgress(object sender, Z.ExtractProgressEventArgs e)
        {
            try
            {
                if (e.EventType == Z.ZipProgressEventType.Extracting_AfterExtractEntry)
                {
                    // The division is done on integers before the cast, so 1 of 3 entries gives
                    // 33.
                    double percentLocal = (double)((e.EntriesExtracted * 100) / e.EntriesTotal);
                    int currentStep = 2;
                    if (!RLocal) currentStep--;
                    if (!RCentral) currentStep--;
                    ChangeStatusProgress(currentStep, (int)Math.Round(percentLocal / NumeroPaquetes) + ProcesoExtraccion, null, null);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
        /// <summary>
        /// A file that does not exist is skipped without an error. Otherwise the whole zip is read
        /// into memory and saved as an attachment linked to the request. Its name is the package id
        /// plus the extension, and the extension is also stored as the content type. Errors are
        /// rethrown with the prefix "UploadZip:".
        /// </summary>
        private void UploadZip(string FileZipURL, string NombrePaquete, int Id, string IdSolicitud)
        {
            try
            {
                if (File.Exists(FileZipURL))
                {
                    FileInfo fInfo = new FileInfo(FileZipURL);
                    CLS_FileAttachInfo fileAttachInfo = new CLS_FileAttachInfo();
                    fileAttachInfo.FileName = NombrePaquete + fInfo.Extension;
                    fileAttachInfo.FileSize = (int)fInfo.Length;
                    fileAttachInfo.FileData = File.ReadAllBytes(FileZipURL);
                    fileAttachInfo.ContentType = fInfo.Extension;
                    fileAttachInfo.ProgramSec = IdSolicitud;
                    fileAttachInfo.IdSec = Id;
                    LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach fileAttachBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();
                    fileAttachBAL.Save(fileAttachInfo);
                }
            }
            catch (Exception ex) { throw new Exception(String.Format("UploadZip: {0}", ex.Message)); }
        }
        /// <summary>
        /// Returns an empty string on success and an error message otherwise, and never throws. A
        /// non-empty Comments attribute, or a Value of zero or less, counts as failure. A Value
        /// that is not a number makes Convert.ToInt32 throw, and that exception's message is
        /// returned.
        /// </summary>
        private string UploadWSZip(CLS_DescargaInfo DescargaInfo)
        {
            try
            {
                CLS_RequestService PackageService = new CLS_RequestService();
                string PackageError = string.Empty;
                Dictionary<string, string> Parameters = new Dictionary<string, string>();
                Parameters.Add("IdPackageSAT", DescargaInfo.IdPaquete);

                // The whole package is sent in a single call, together with the XML request that
                // carries IdPackageSAT.
                byte[] PackageBytes = CLS_FileAccess.GetFileAsByteArray(DescargaInfo.RutaZip);

                XDocument SAT = PackageService.CreateXML_Call("RespaldoPaquete", Parameters);
                XDocument res = PackageService.SavePackageBackSAT(SAT, PackageBytes);
                string iStat = PackageService.GetValueAttrib(res, "Response", "Answer", "Result", "Value");
                string sMssg = PackageService.GetValueAttrib(res, "Response", "Answer", "Result", "Message");
                string sStack = PackageService.GetValueAttrib(res, "Response", "Answer", "Result", "Comments");
                if (!string.IsNullOrEmpty(sStack)) throw new Exception(sStack);
                if (Convert.ToInt32(iStat) <= 0) throw new Exception(sMssg);
                return string.Empty;
            }
            catch (Exception exPack) { return exPack.Message; }
        }
    }
}
