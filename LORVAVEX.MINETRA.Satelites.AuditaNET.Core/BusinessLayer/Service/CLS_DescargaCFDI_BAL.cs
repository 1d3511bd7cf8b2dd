/*
 * Downloads the SAT packages of one request (solicitud) and keeps its AuditaNET status up to date.
 * StartProcess stores the request id, checks the company RFC and the configured zip path, loads
 * the request and hands off to DownloadProcess, which calls Execute_Descarga to fetch each package
 * listed in the verification record, save it and report it to a server. State is shared through
 * fields: SolicitudInfo is reloaded after each status change, StepProgressList holds the progress
 * of the single step, and NumDoc_Solicitud also names the log file. DownloadProcess turns download
 * failures into a stored status and does not rethrow them, so only failures in StartProcess's own
 * checks reach its caller.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using System;
using System.Collections.Generic;
using System.IO;
using static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess.CLS_SolicitudInfo;
using SystemIO = System.IO;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service
{
    public class CLS_DescargaCFDI_BAL
    {
        #region Clases

        /// <summary>
        /// One progress row: Paso is the step number, Progreso a percentage set through
        /// ChangeStatusProgress, and Estatus and Mensaje hold texts such as "En espera", "En
        /// Proceso", "Completo" or "Error".
        /// </summary>
        public class StepProcess
        {
            public int Paso { get; set; }
            public Step Descripcion { get; set; }
            public int Progreso { get; set; }
            public string Estatus { get; set; }
            public string Mensaje { get; set; }
        }

        #endregion

        #region Enum

        public enum Step
        {
            Descargando = 1,
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Defaults to the application base directory; it is the root of the log folder and of any
        /// relative download path resolved by FixPath.
        /// </summary>
        public string ExecutionPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// When not blank, it is inserted into the log file name, giving
        /// LOG_{LogIdentifier}_ANDA_... instead of LOG_ANDA_....
        /// </summary>
        public string LogIdentifier { get; set; }

        #endregion

        #region Metodos Públicos

        public void StartProcess(int SolicitudId)
        {
            try
            {
                // Assigned before the first Log call because the log file name includes
                // NumDoc_Solicitud; an id of 0 or below is still logged under that number before
                // the check below throws.
                NumDoc_Solicitud = SolicitudId;
                Log("===|INICIA DESCARGA CFDI|=============================================================================================");

                if (NumDoc_Solicitud <= 0) throw new Exception("No se recibió el Id de la solicitud.");

                Log("Cargando datos de la empresa...");
                var cbal = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL();
                CompanyInfo = cbal.GetCompaniaInfo();
                if (CompanyInfo == null) throw new Exception("Debe configurar los datos de la empresa.");
                if (string.IsNullOrEmpty(CompanyInfo.Rfc)) throw new Exception("Debe configurar el RFC de la empresa.");

                Log("Cargando configuración general...");
                GeneralInfo = GeneralConfigBAL.GetGeneralConfigInfo();

                Log("Verificando ruta de descarga...");
                if (string.IsNullOrEmpty(GeneralInfo.DownloadZipPath)) throw new Exception("Falta configurar la ruta de descargas .zip");
                // Overwrites the configured path in GeneralInfo with an absolute one, which
                // Execute_Descarga later reads.
                GeneralInfo.DownloadZipPath = FixPath(GeneralInfo.DownloadZipPath);

                Log("Cargando solicitud...");
                LoadData();

                LoadStepDefault();
                DownloadProcess();
                Log("Proceso finalizado correctamente.");
            }
            catch (Exception ex)
            {
                Log("Ocurrió el siguiente conflicto: " + ex.Message);
                throw ex;
            }
            finally { Log("===|FINALIZA DESCARGA CFDI|==========================================================================================="); }
        }

        #endregion

        #region Metodos Privados

        private void DownloadProcess()
        {
            Processing = true;

            if (SolicitudInfo == null || SolicitudInfo.Id <= 0) throw new Exception("No se ha cargado la solicitud.");
            var estatus = SolicitudInfo;
            try
            {
                Log("Descargando...");
                LoadStepDefault();

                var rutasZipDescargados = new List<string>();
                // Taken before Execute_Descarga, which switches the status to Descargando, so it
                // reflects the status on entry: a request that arrives as ExtraccionFallida gives
                // false, downloads nothing and keeps its status. isRecovering is reset to false
                // inside Execute_Descarga before the check below reads it.
                var puedeDescargar = CanExecuteStep(estatus.EstatusAuditaNET, Estatus.Descargando);
                rutasZipDescargados = Execute_Descarga(ref estatus);

                if (puedeDescargar)
                ChangeEstatus(ref estatus, isRecovering ? Estatus.Recuperado : Estatus.Descargado);               

                LoadData();
                Processing = false;
            }
            catch (Exception ex)
            {
                Log("Ocurrió el siguiente conflicto al intentar la descarga: " + ex.Message);
                // Only the in-progress statuses become their failed counterparts; any other status
                // is left as it was. Because Execute_Descarga sets Descargando before fetching, a
                // failure during the package loop lands in the first case, which also marks step 0
                // as Error with 0 progress.
                switch (estatus.EstatusAuditaNET)
                {
                    case Estatus.Descargando:
                        estatus.EstatusAuditaNET = Estatus.DescargaFallida;
                        ChangeStatusProgress(0, 0, "Error", ex.Message);
                        break;
                    case Estatus.Extrayendo:
                        estatus.EstatusAuditaNET = Estatus.ExtraccionFallida;
                        break;
                    case Estatus.Importando:
                        estatus.EstatusAuditaNET = Estatus.ImportacionFallida;
                        break;
                    case Estatus.Recuperando:
                        estatus.EstatusAuditaNET = Estatus.RecuperacionFallida;
                        break;
                }
                if (estatus.EstatusAuditaNET == Estatus.DescargaFallida)
                {
                    // For download failures the request is checked again with the SAT web service;
                    // unless that check sets Vencida, the status goes back to DescargaFallida.
                    CLS_SATWSProcess.VerifyRequestWSSAT(ref estatus);
                    if (estatus.EstatusAuditaNET != Estatus.Vencida) estatus.EstatusAuditaNET = Estatus.DescargaFallida;
                    // When the error text contains "72hrs.", the verification record's FHA_ALTA
                    // plus 259200 seconds (72 × 3600) is compared with the current time cut to
                    // whole seconds. If that moment has not passed yet, the request goes back to
                    // Aceptada instead of failed: FHA_ALTA at 10:00 on day one gives a limit of
                    // 10:00 on day four.
                    if (ex.Message.Contains("72hrs."))
                    {
                        var SATWSVerificacionInfo = new CLS_BookDataset("SATWSVerificacion", $"{SATWSVerificacionBookFields.IdSolicitud}='{estatus.IdSolicitud}'");
                        if (SATWSVerificacionInfo != null)
                        {
                            if (SATWSVerificacionInfo.HeaderTable != null)
                            {
                                if (SATWSVerificacionInfo.HeaderTable.Rows.Count > 0)
                                {
                                    var FechaAlta = Convert.ToDateTime(SATWSVerificacionInfo.HeaderTable.Rows[0]["FHA_ALTA"]).AddSeconds(259200);
                                    var Ahora = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                                    if (FechaAlta >= Ahora)
                                    {
                                        estatus.EstatusAuditaNET = Estatus.Aceptada;
                                    }
                                }
                            }
                        }
                    }
                }
                // Saves the status chosen above, which also reloads SolicitudInfo; the exception
                // is not rethrown, so StartProcess goes on to log a normal finish.
                ChangeEstatus(ref estatus, estatus.EstatusAuditaNET);
                Processing = false;
            }
        }

        private void LoadData()
        {
            // Does nothing until a positive id is stored; otherwise replaces SolicitudInfo with a
            // fresh read using the book connection string from PROCNASA.GLOBAL.CONFIG.
            if(NumDoc_Solicitud > 0) SolicitudInfo = SATSolicitudBAL.GetEntityObject(NumDoc_Solicitud, PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK);
        }

        private void LoadStepDefault()
        {
            // Replaces the progress list with one pending entry at index 0; both StartProcess and
            // DownloadProcess call it, so any earlier progress is discarded.
            List<StepProcess> Steps = new List<StepProcess>();

            Steps.Add(new StepProcess() { Paso = 1, Descripcion = Step.Descargando, Progreso = 0, Estatus = "En espera", Mensaje = string.Empty });

            StepProgressList = Steps;
        }

        #region Descarga Analisis

        private List<string> Execute_Descarga(ref CLS_SolicitudInfo _SolicitudInfo)
        {
            isRecovering = false;

            var rutasZipSalida = new List<string>();
            var ErrorMsg = string.Empty;
            var PathDownload = GeneralInfo.DownloadZipPath;
            // The per-request folder is created here and reported as the message of the final
            // progress update; the download call itself receives the base DownloadZipPath.
            var _path = SystemIO.Path.Combine(PathDownload, _SolicitudInfo.IdSolicitud);
            if (!SystemIO.Directory.Exists(_path)) SystemIO.Directory.CreateDirectory(_path);

            int Idx = 0; //1er Step

            // Skipped when the status is a failure of another step, in which case an empty list is
            // returned.
            if (CanExecuteStep(_SolicitudInfo.EstatusAuditaNET, Estatus.Descargando))
            {
                ChangeStatusProgress(Idx, 0, "En Proceso", "Descargando...");
                ChangeEstatus(ref _SolicitudInfo, Estatus.Descargando);
                var ListaDescarga = new List<CLS_DescargaInfo>();
                var CLSVerificacionBAL = new CLS_Verificacion_BAL();
                // Looks the verification record up by SAT request id; a missing record, a null
                // package list or an empty one each stop with an exception before anything is
                // fetched.
                var VerificacionInfo = CLSVerificacionBAL.GetEntityObjectByFilter($"{SATWSVerificacionBookFields.IdSolicitud}='{_SolicitudInfo.IdSolicitud}'");
                if (VerificacionInfo == null) throw new Exception("No se encontró la información de la verificación de la solicitud");
                if (VerificacionInfo.Paquetes == null) throw new Exception("No se encontraron los paquetes de la solicitud");
                if (VerificacionInfo.Paquetes.Count == 0) throw new Exception("No se encontraron los paquetes de la solicitud");
                var CLSDescargaBAL = new CLS_Descarga_BAL();
                int PaquetesDescargados = 0;
                foreach (var Paquete in VerificacionInfo.Paquetes)
                {
                    // Packages are handled one at a time: an error message from the service stops
                    // the loop at once, and the packages already fetched stay saved and reported.
                    var Descargado = CLS_SATWSProcess.DownloadFromSWSATOneByOne(ref _SolicitudInfo, PathDownload, ref ErrorMsg, Paquete);
                    if (!string.IsNullOrEmpty(ErrorMsg)) throw new Exception(ErrorMsg);
                    ListaDescarga.Add(Descargado);
                    Log("Zip descargado: " + Descargado.RutaZip);
                    rutasZipSalida.Add(Descargado.RutaZip);
                    CLSDescargaBAL.Save(Descargado);
                    SaveDownloadOnServer(Descargado, _SolicitudInfo);
                    ++PaquetesDescargados;
                    // Integer percentage of packages done: with 3 packages progress goes 33, 66,
                    // 100, and the call after the loop sets 100 again with the Completo state.
                    ChangeStatusProgress(Idx, (PaquetesDescargados * 100) / VerificacionInfo.Paquetes.Count, "En Proceso", "Descargando...");
                }
                ChangeStatusProgress(Idx, 100, "Completo", _path);
            }

            return rutasZipSalida;
        }

        #endregion

        /// <summary>
        /// A failed status allows only a retry of its own step, so DescargaFallida allows
        /// Descargando and nothing else. Any status not listed, including success and waiting
        /// states, allows every step.
        /// </summary>
        private bool CanExecuteStep(Estatus Current, Estatus Next)
        {
            switch (Current)
            {
                case Estatus.DescargaFallida:
                    return Next == Estatus.Descargando;
                case Estatus.ExtraccionFallida:
                    return Next == Estatus.Extrayendo;
                case Estatus.ImportacionFallida:
                    return Next == Estatus.Importando;
                case Estatus.RecuperacionFallida:
                    return Next == Estatus.Recuperando;
                default:
                    return true;
            }
        }

        private void ChangeEstatus(ref CLS_SolicitudInfo _WSSolicitud, Estatus WsEstatus)
        {
            // Read before the overwrite because it depends on the previous status: leaving
            // EsperaDescarga or EsperaRecuperacion also removes the request's priority once the
            // save is done.
            var Priority = (_WSSolicitud.EstatusAuditaNET == Estatus.EsperaDescarga || _WSSolicitud.EstatusAuditaNET == Estatus.EsperaRecuperacion);
            _WSSolicitud.EstatusAuditaNET = WsEstatus;
            SATSolicitudBAL.Save(_WSSolicitud);
            if(Priority) SATSolicitudBAL.RemovePriority(_WSSolicitud.Id);
            LoadData();
        }

        private void ChangeStatusProgress(int StepIndex, int Progreso, string Estado, string Mensaje)
        {
            try
            {
                // A negative progress or null text leaves the current value; a bad index or
                // missing list is caught and written to the console instead of being thrown.
                if (Progreso >= 0) StepProgressList[StepIndex].Progreso = Progreso;
                if (Estado != null) StepProgressList[StepIndex].Estatus = Estado;
                if (Mensaje != null) StepProgressList[StepIndex].Mensaje = Mensaje;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ChangeStatusProgress: " + ex.Message);
            }
        }

        private void Log(string msg)
        {
            try
            {
                // The path is rebuilt on every call, so the day in the name follows the clock:
                // request 15 with no identifier writes to LOG_ANDA_15_ followed by the yyyyMMdd
                // day, and a run that crosses midnight continues in a new file. Write failures
                // only go to the console, so logging never stops the process.
                string Folder = SystemIO.Path.Combine(ExecutionPath, $"AuditaNetTMP");
                if (!SystemIO.Directory.Exists(Folder)) SystemIO.Directory.CreateDirectory(Folder);
                string FilePath;
                if (string.IsNullOrWhiteSpace(LogIdentifier))
                    FilePath = SystemIO.Path.Combine(Folder, $"LOG_ANDA_{NumDoc_Solicitud}_{DateTime.Now.ToString("yyyyMMdd")}.txt");
                else
                    FilePath = SystemIO.Path.Combine(Folder, $"LOG_{LogIdentifier}_ANDA_{NumDoc_Solicitud}_{DateTime.Now.ToString("yyyyMMdd")}.txt");
                var _msg = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")} - {msg}{Environment.NewLine}";
                File.AppendAllText(FilePath, _msg);
            }
            catch (Exception ex)
            {
                Console.WriteLine("LOG: "+ex.Message);
            }
        }

        private string FixPath(string path)
        {
            // A path without a root is combined with ExecutionPath, so "Descargas" becomes the
            // base directory plus Descargas, while "C:\Zip" is returned as given.
            if (string.IsNullOrWhiteSpace(SystemIO.Path.GetPathRoot(path)))
            {
                return SystemIO.Path.Combine(ExecutionPath, path);
            }
            return path;
        }

        /// <summary>
        /// Sends a "Descarga" XML call with the server's request id, the SAT package id and the zip
        /// name and path, then returns the reply's Response/Answer/Result Value as an int. A
        /// non-empty Comments, a non-numeric Value or any other exception makes it return -1.
        /// </summary>
        private int SaveDownloadOnServer(CLS_DescargaInfo SATWSDescargaInfo, CLS_SolicitudInfo SATWSSolicitudInfo)
        {
            try
            {
                var CLSRequest = new CLS_RequestService();
                var XmlValues = new Dictionary<string, string>();
                XmlValues.Add("RequestId", CLSRequest.GetRequestIdOnServer(SATWSSolicitudInfo).ToString());
                XmlValues.Add("IdPackageSAT", SATWSDescargaInfo.IdPaquete);
                XmlValues.Add("NameZip", SATWSDescargaInfo.NombreZip);
                XmlValues.Add("PathZip", SATWSDescargaInfo.RutaZip);

                var doc = CLSRequest.CreateXML_Call("Descarga", XmlValues);
                var ret = CLSRequest.SaveDownloadSAT(doc);

                var valResp = CLSRequest.GetValueAttrib(ret, new string[]
                {
                    "Response",
                    "Answer",
                    "Result",
                    "Value"
                });
                var valResp2 = CLSRequest.GetValueAttrib(ret, new string[]
                {
                    "Response",
                    "Answer",
                    "Result",
                    "Message"
                });
                var valResp3 = CLSRequest.GetValueAttrib(ret, new string[]
                {
                    "Response",
                    "Answer",
                    "Result",
                    "Comments"
                });
                if (!string.IsNullOrEmpty(valResp3)) throw new Exception(valResp3);
                return Convert.ToInt32(valResp);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        #endregion

        #region Instancias

        private CLS_Solicitud_BAL SATSolicitudBAL = new CLS_Solicitud_BAL();
        private CLS_GeneralConfig_BAL GeneralConfigBAL = new CLS_GeneralConfig_BAL();

        #endregion

        #region Campos

        private CLS_GeneralConfig_Info GeneralInfo;
        private CLS_CompaniaInfo CompanyInfo;
        private CLS_SolicitudInfo SolicitudInfo;

        private List<StepProcess> StepProgressList;
        private int NumDoc_Solicitud;
        private bool Processing = false;
        private bool isRecovering = false;

        #endregion
    }
}
