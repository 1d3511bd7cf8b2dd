/*
 * Runs a background monitor that checks download requests against the SAT web service and drives a
 * queue of download and import jobs across several projects. StartMonitor logs in, loads the
 * monitor file and the pending requests, and starts two timers: VerifyTimer verifies each request
 * at the configured frequency and puts finished ones in the download queue, while ContinuosTimer
 * every five seconds moves entries between the four queue lists kept in the monitor file and
 * launches AuditaNET.exe child processes. Both handlers take QueueLock and share the monitor file,
 * the SATWSMonitor field and GLOBAL.CONFIG, which VerifySelectProject points at one project at a
 * time, so every per-project database call must follow that selection.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Timers;
using System.Xml.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.MonitorSAT;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;

#endregion

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service
{
    /// <summary>
    /// Holds the timers and in-memory state of one monitor; StartMonitor must run first, since it
    /// attaches the timer handlers, makes MonitorConfigPath absolute and loads the SATWSMonitor
    /// that the handlers read.
    /// </summary>
    public class CLS_MonitorSolicitudesCFDI_BAL
    {
        #region Private Members

        /// <summary>
        /// Fires the verification pass: first after 100 ms, then every SecondsToWait seconds once
        /// VerifyTimer_Tick has set its interval.
        /// </summary>
        private readonly Timer VerifyTimer = new Timer();
        /// <summary>
        /// Fires the queue pass every 5 seconds; ContinuosTimer_Tick stops it on entry and starts
        /// it again at the end, so queue passes do not pile up while one is running.
        /// </summary>
        private readonly Timer ContinuosTimer = new Timer();
        /// <summary>
        /// Ticks every second to work out the time left until ToProcessDate; it is started only
        /// after a verification pass has set that date.
        /// </summary>
        private readonly Timer WaitTimer = new Timer();
        /// <summary>
        /// Starts as the file name from the resources and is made absolute against the base
        /// directory by FixPath in StartMonitor; every load and save of the monitor file goes
        /// through it.
        /// </summary>
        private string MonitorConfigPath = Resources.MonitorConfigFileName;
        private bool Processing = false;
        /// <summary>
        /// Taken by both timer handlers so that a verification pass and a queue pass cannot read
        /// and rewrite the monitor file or GLOBAL.CONFIG at the same time.
        /// </summary>
        private readonly object QueueLock = new object();

        #endregion

        #region Public Members

        /// <summary>
        /// In-memory copy of the monitor file with its configuration, projects and queue lists; it
        /// is replaced by a fresh load on each queue pass and in SendRequestToWait, so any change
        /// that was not saved to the file is lost at the next load.
        /// </summary>
        private MonitorSAT SATWSMonitor;
        /// <summary>
        /// Verification period in seconds, derived as Math.Max(1, Frecuencia) * 60, so a Frecuencia
        /// of 0 or less still gives 60 seconds.
        /// </summary>
        private int SecondsToWait;
        /// <summary>
        /// Moment the next verification pass is due, set in ExecuteVerifyRequests as now plus
        /// SecondsToWait.
        /// </summary>
        private DateTime ToProcessDate;
        /// <summary>
        /// Requests gathered by LoadData from every configured project, each tagged with its
        /// ProjectId; VerifyRequests walks it by index and SetEstatusToRow writes status text back
        /// into it.
        /// </summary>
        private List<CLS_SolicitudInfo> SolicitudesListInfo;

        /// <summary>
        /// The order matters: log in, check Projects.sys, resolve the monitor file path, load the
        /// configuration, then load the requests, which reads the project list LoadConfig just
        /// loaded, and only then attach the handlers and start the timers. An exception before the
        /// last step is logged and the method returns with no timer running.
        /// </summary>
        public void StartMonitor()
        {
            try
            {
                Log("Monitor de solicitudes iniciado.");

                string[] ISO = new string[] {
                    CLS_Service_BAL.UserLogin,
                    CLS_Service_BAL.UserPassword,
                    ".",
                };

                CLS_Execute _Login = new CLS_Execute();
                string Mssg = _Login.Login(ISO, AppDomain.CurrentDomain.BaseDirectory);

                // A non-blank return from Login counts as an error, and its text is carried into
                // the exception that the catch below logs.
                if (!string.IsNullOrWhiteSpace(Mssg))
                    throw new Exception("Error al tratar de cargar la configuración de proyecto. Corrija y reinicie el servicio: " + Mssg);


                var fileProjectPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");

                // Checked up front because every project lookup through GetProjectFromSys reads
                // this file.
                if (!File.Exists(fileProjectPath))
                    throw new Exception("No se encontró el archivo [Projects.sys]. Corrija y reinicie el servicio.");

                // Anchoring a relative path to the base directory makes the monitor file's
                // location independent of the process's current directory.
                MonitorConfigPath = FixPath(MonitorConfigPath);

                // LoadConfig creates the monitor file when it is missing and fills SATWSMonitor;
                // LoadData iterates SATWSMonitor.Proyectos, so it has to come second.
                LoadConfig();
                LoadData();

                WaitTimer.Elapsed += WaitTimer_Tick;
                WaitTimer.Interval = 1000;

                ContinuosTimer.Elapsed += ContinuosTimer_Tick;
                ContinuosTimer.Interval = 5000;

                // No interval is set here: StartBarButtonItem_ItemClick gives the first one, 100
                // ms, and VerifyTimer_Tick then replaces it with the configured period.
                VerifyTimer.Elapsed += VerifyTimer_Tick;

                //Start
                StartBarButtonItem_ItemClick();
            }
            catch (Exception ex)
            {
                Log("StartMonitor: " + ex.Message);
            }
        }

        /// <summary>
        /// Logs, then stops all three timers; a handler that is already running when this is called
        /// is not interrupted.
        /// </summary>
        public void StopMonitor()
        {
            try
            {
                Log("Monitor de solicitudes detenido.");

                //Stop
                StopBarButtonItem_ItemClick();
            }
            catch (Exception ex)
            {
                Log("StopMonitor: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts a verification pass almost at once along with the five-second queue passes;
        /// WaitTimer is left for ExecuteVerifyRequests to start.
        /// </summary>
        private void StartBarButtonItem_ItemClick()
        {
            Processing = true;
            // The 100 ms lasts only until the first tick; VerifyTimer_Tick then switches the
            // interval to SecondsToWait * 1000.
            VerifyTimer.Interval = 100; //Para ir de arranque
            VerifyTimer.Start();
            ContinuosTimer.Start();
        }

        private void StopBarButtonItem_ItemClick()
        {
            WaitTimer.Stop();
            Processing = false;
            VerifyTimer.Stop();
            ContinuosTimer.Stop();
        }

        /// <summary>
        /// Runs one verification pass under QueueLock, recomputing the period from the current
        /// configuration first so that a changed Frecuencia takes effect from this tick on, then
        /// handing off to ExecuteVerifyRequests.
        /// </summary>
        private void VerifyTimer_Tick(object sender, EventArgs e)
        {
            lock (QueueLock)
            try
            {
                //Carga la cantidad de segundos para ejecutar el proceso
                SecondsToWait = Math.Max(1, SATWSMonitor.Configuracion.Frecuencia) * 60;

                // Resets the interval whenever it differs from the configured period, which covers
                // the 100 ms start value. Example: Frecuencia 10 gives SecondsToWait 600 and an
                // interval of 600000 ms.
                if ((VerifyTimer.Interval == 100 && SecondsToWait > 0) || VerifyTimer.Interval != SecondsToWait * 1000)
                    VerifyTimer.Interval = SecondsToWait * 1000;

                ExecuteVerifyRequests();
            }
            catch (Exception ex)
            {
                Log("VerifyTimer_Tick: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the countdown text to the next verification pass once a period is known.
        /// </summary>
        private void WaitTimer_Tick(object sender, EventArgs e)
        {
            //Si se cargaron los segundos de configuración y el proceso no inicia
            if (SecondsToWait > 0)
            {
                // ToProcessDate comes from ExecuteVerifyRequests, so this is the time until the
                // next pass; with 3725 seconds left the text reads 01 hrs 02 min 05 s.
                TimeSpan timeLeft = ToProcessDate - DateTime.Now;

                string timeLeftStr = String.Format("La verificación iniciará en {0} hrs {1} min {2} s"
                    , String.Format("{0:00}", timeLeft.Hours)
                    , String.Format("{0:00}", timeLeft.Minutes)
                    , String.Format("{0:00}", timeLeft.Seconds)
                );
            }
        }

        /// <summary>
        /// Runs one queue pass: it reloads the monitor file and walks downloads in progress,
        /// downloads waiting, imports in progress and imports waiting, in that order. Each step
        /// builds a new list of what stays, and an entry not added to one of the temporary lists
        /// leaves the queue. The download steps run first so that downloads finishing in this pass
        /// can start importing in the same pass. Finally the new lists replace the old ones, the
        /// file is saved and reloaded, and the timer is restarted.
        /// </summary>
        private void ContinuosTimer_Tick(object sender, EventArgs e)
        {
            // Shares the lock with VerifyTimer_Tick, whose SendRequestToWait also writes the
            // monitor file.
            lock (QueueLock)
            try
            {
                // Stopping first keeps further ticks from queueing on the lock while this pass
                // runs; if the pass throws before its last step, the timer stays stopped until
                // ExecuteVerifyRequests starts it again.
                ContinuosTimer.Stop();

                //Carga los datos del XML guardado
                SATWSMonitor = MonitorSAT.LoadFromFile(MonitorConfigPath);

                // Holds downloads that remain in progress; the next step adds newly launched
                // downloads here, so its count is the number running.
                var descargandoTMP = new List<MonitorSATDescargando>();

                #region DESCARGANDO

                //Recorre las solicitudes en descarga
                foreach (var item in SATWSMonitor.Descargando)
                {
                    try
                    {
                        var _Project = new CLS_Project();

                        // Each entry is resolved against its own project because the queue mixes
                        // requests from several projects.
                        var projectToLoad = GetProjectFromSys(item.IdProyecto);
                        var connStr = _Project.GetConnectionStringsObject(projectToLoad).SystemConnectionString;

                        // Besides pointing GLOBAL.CONFIG at the project, this throws when the id
                        // is not positive, the project is missing or its database cannot be
                        // reached, which sends the entry to the catch below.
                        VerifySelectProject(item.IdProyecto);

                        var requestInfo = new CLS_Solicitud_BAL()
                            .GetEntityObject(item.NumDocSolicitud, connStr);

                        //Verifica que todavía esté descargando
                        if (
                            requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Descargando
                            || requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Terminada
                        )
                        {
                            // Descargando and Terminada keep the entry in progress, Descargada
                            // moves it to the import queue, and any other status drops it from the
                            // monitor.
                            descargandoTMP.Add(item);
                        }
                        else if (requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Descargada)
                        {
                            if (SATWSMonitor.EnEsperaImportacion == null)
                                SATWSMonitor.EnEsperaImportacion = new List<MonitorSATEnEsperaDeImportacion>();

                            // The new entry goes to the end of the import queue: with three
                            // entries waiting it gets Prioridad 4.
                            SATWSMonitor.EnEsperaImportacion.Add(new MonitorSATEnEsperaDeImportacion
                            {
                                NumDocSolicitud = requestInfo.Id
                                ,
                                IdSolicitudSAT = requestInfo.IdSolicitud
                                ,
                                IdProyecto = item.IdProyecto
                                ,
                                Prioridad = SATWSMonitor.EnEsperaImportacion.Count + 1
                            });
                        }
                    }
                    catch (Exception exx)
                    {
                        // A failed lookup keeps the entry so that it is checked again on the next
                        // pass.
                        descargandoTMP.Add(item);
                        Log(string.Format("Error al encolar descarga (Proyecto: {0}, NumDocSolicitud: {1}). {2}"
                        , item.IdProyecto, item.IdSolicitudSAT, exx.Message));
                    }
                }

                #endregion

                #region DESCARGAS NUEVAS

                // Receives the downloads that cannot start yet, renumbered from 1 in their sorted
                // order.
                var enEsperaTMP = new List<MonitorSATEnEsperaDeDescarga>();

                //Ordena los elementos por prioridad en la lista 
                SATWSMonitor.EnEsperaDescarga.Sort(
                    (x, y) => x.Prioridad.CompareTo(y.Prioridad));

                //Recorre lista de descargas nuevas y las coloca en la lista 'Descargando'
                foreach (var item in SATWSMonitor.EnEsperaDescarga)
                {
                    try
                    {
                        // A DescargasSimultaneas of 0 means no limit, so every waiting download is
                        // launched.
                        if (SATWSMonitor.Configuracion.DescargasSimultaneas == 0)
                        {
                            LaunchDownload(new CLS_SolicitudInfo
                            {
                                Id = item.NumDocSolicitud
                                ,
                                ProjectId = item.IdProyecto
                            });

                            //Mueve el elemento a descargando
                            descargandoTMP.Add(new MonitorSATDescargando
                            {
                                NumDocSolicitud = item.NumDocSolicitud
                                ,
                                IdSolicitudSAT = item.IdSolicitudSAT
                                ,
                                IdProyecto = item.IdProyecto
                            });
                        }
                        else if (SATWSMonitor.Configuracion.DescargasSimultaneas > descargandoTMP.Count)
                        {
                            // The limit counts descargandoTMP, which holds downloads still running
                            // from the first step plus those launched in this loop. Example: limit
                            // 2, one still running and three waiting: the first is launched and
                            // the other two stay waiting with Prioridad 1 and 2.
                            LaunchDownload(new CLS_SolicitudInfo
                            {
                                Id = item.NumDocSolicitud
                                ,
                                ProjectId = item.IdProyecto
                            });

                            //Mueve el elemento a descargando
                            descargandoTMP.Add(new MonitorSATDescargando
                            {
                                NumDocSolicitud = item.NumDocSolicitud
                                ,
                                IdSolicitudSAT = item.IdSolicitudSAT
                                ,
                                IdProyecto = item.IdProyecto
                            });
                        }
                        else
                        {
                            //Actualiza su prioridad
                            item.Prioridad = enEsperaTMP.Count + 1;

                            //Mueve el elemento a descargas en espera
                            enEsperaTMP.Add(item);
                        }
                    }
                    catch (Exception exx)
                    {
                        Log(string.Format("Error al ejecutar descarga (Proyecto: {0}, NumDocSolicitud: {1}). {2}"
                        , item.IdProyecto, item.IdSolicitudSAT, exx.Message));
                    }
                }

                #endregion

                #region IMPORTANDO

                // Holds imports still in progress; the import-waiting step adds new ones here, so
                // the import limits count them.
                var importandoTMP = new List<MonitorSATImportando>();

                //Recorre las solicitudes en importación
                foreach (var item in SATWSMonitor.Importando)
                {
                    try
                    {
                        var _Project = new CLS_Project();

                        var projectToLoad = GetProjectFromSys(item.IdProyecto);
                        var connStr = _Project.GetConnectionStringsObject(projectToLoad).SystemConnectionString;

                        VerifySelectProject(item.IdProyecto);

                        var requestInfo = new CLS_Solicitud_BAL().GetEntityObject(
                            item.NumDocSolicitud
                            , connStr);

                        //Verifica que todavía esté importando
                        if (requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Extrayendo
                            || requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Importando
                            || requestInfo.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Descargada)
                        {
                            // Extrayendo, Importando and Descargada keep the entry; any other
                            // status removes it from the monitor.
                            importandoTMP.Add(item);
                        }
                    }
                    catch (Exception exx)
                    {
                        Log(string.Format("Error al encolar importación (Proyecto: {0}, NumDocSolicitud: {1}). {2}"
                        , item.IdProyecto, item.IdSolicitudSAT, exx.Message));
                    }
                }

                #endregion

                #region IMPORTACIÓN NUEVA

                // Receives the imports that cannot start yet, renumbered from 1 in sorted order.
                var enEsperaImportacionTMP = new List<MonitorSATEnEsperaDeImportacion>();

                //Ordena los elementos por prioridad en la lista 
                SATWSMonitor.EnEsperaImportacion.Sort((x, y) => x.Prioridad.CompareTo(y.Prioridad));

                //Recorre lista de importación nueva y las coloca en la lista 'Importando'
                foreach (var iEsperando in SATWSMonitor.EnEsperaImportacion)
                {
                    try
                    {
                        // Two limits apply, each with 0 meaning no limit: ImportacionesSimultaneas
                        // caps the total in importandoTMP, and ImportacionesPorEmpresa caps the
                        // entries of one IdProyecto in it. An entry starts only when both allow
                        // it; otherwise it is renumbered and kept waiting.
                        if (SATWSMonitor.Configuracion.ImportacionesSimultaneas == 0)
                        {
                            if (SATWSMonitor.Configuracion.ImportacionesPorEmpresa == 0)
                            {
                                LaunchImport(new CLS_SolicitudInfo
                                {
                                    Id = iEsperando.NumDocSolicitud
                                    ,
                                    ProjectId = iEsperando.IdProyecto
                                });

                                //Mueve el elemento a Importando
                                importandoTMP.Add(new MonitorSATImportando
                                {
                                    NumDocSolicitud = iEsperando.NumDocSolicitud
                                    ,
                                    IdSolicitudSAT = iEsperando.IdSolicitudSAT
                                    ,
                                    IdProyecto = iEsperando.IdProyecto
                                });
                            }
                            else if (
                                SATWSMonitor.Configuracion.ImportacionesPorEmpresa > importandoTMP.FindAll(x => x.IdProyecto == iEsperando.IdProyecto).Count)
                            {
                                // Counts this project's imports in progress, including those
                                // launched earlier in this loop. Example: a per-company limit of 1
                                // and two waiting entries of one project with none running: the
                                // first launches and the second waits.
                                LaunchImport(new CLS_SolicitudInfo
                                {
                                    Id = iEsperando.NumDocSolicitud
                                    ,
                                    ProjectId = iEsperando.IdProyecto
                                });

                                //Mueve el elemento a Importando
                                importandoTMP.Add(new MonitorSATImportando
                                {
                                    NumDocSolicitud = iEsperando.NumDocSolicitud
                                    ,
                                    IdSolicitudSAT = iEsperando.IdSolicitudSAT
                                    ,
                                    IdProyecto = iEsperando.IdProyecto
                                });
                            }
                            else
                            {
                                //Actualiza su prioridad
                                iEsperando.Prioridad = enEsperaImportacionTMP.Count + 1;

                                //Mueve el elemento a importaciones en espera
                                enEsperaImportacionTMP.Add(iEsperando);
                            }
                        }
                        else if (SATWSMonitor.Configuracion.ImportacionesSimultaneas > importandoTMP.Count)
                        {
                            // Same per-project check as above, reached only while the total is
                            // under its limit.
                            if (SATWSMonitor.Configuracion.ImportacionesPorEmpresa == 0)
                            {
                                LaunchImport(new CLS_SolicitudInfo
                                {
                                    Id = iEsperando.NumDocSolicitud
                                    ,
                                    ProjectId = iEsperando.IdProyecto
                                });

                                //Mueve el elemento a Importando
                                importandoTMP.Add(new MonitorSATImportando
                                {
                                    NumDocSolicitud = iEsperando.NumDocSolicitud
                                    ,
                                    IdSolicitudSAT = iEsperando.IdSolicitudSAT
                                    ,
                                    IdProyecto = iEsperando.IdProyecto
                                });
                            }
                            else if (
                                SATWSMonitor.Configuracion.ImportacionesPorEmpresa > importandoTMP.FindAll(x => x.IdProyecto == iEsperando.IdProyecto).Count)
                            {
                                LaunchImport(new CLS_SolicitudInfo
                                {
                                    Id = iEsperando.NumDocSolicitud
                                    ,
                                    ProjectId = iEsperando.IdProyecto
                                });

                                //Mueve el elemento a Importando
                                importandoTMP.Add(new MonitorSATImportando
                                {
                                    NumDocSolicitud = iEsperando.NumDocSolicitud
                                    ,
                                    IdSolicitudSAT = iEsperando.IdSolicitudSAT
                                    ,
                                    IdProyecto = iEsperando.IdProyecto
                                });
                            }
                            else
                            {
                                //Actualiza su prioridad
                                iEsperando.Prioridad = enEsperaImportacionTMP.Count + 1;

                                //Mueve el elemento a importaciones en espera
                                enEsperaImportacionTMP.Add(iEsperando);
                            }
                        }
                        else
                        {
                            //Actualiza su prioridad
                            iEsperando.Prioridad = enEsperaImportacionTMP.Count + 1;

                            //Mueve el elemento a importaciones en espera
                            enEsperaImportacionTMP.Add(iEsperando);
                        }
                    }
                    catch (Exception exx)
                    {
                        // Logs the entry that failed; the loop goes on with the next one.
                        Log(string.Format("Error al encolar importación (Proyecto: {0}, NumDocSolicitud: {1}). {2}"
                        , iEsperando.IdProyecto, iEsperando.IdSolicitudSAT, exx.Message));
                    }
                }

                #endregion

                //Almacena las listas con las descargas procesadas
                SATWSMonitor.EnEsperaDescarga = enEsperaTMP;
                // The lists are replaced only after all four steps, so an exception in the outer
                // try before this point leaves the file as it was.
                SATWSMonitor.Descargando = descargandoTMP;

                //Almacena las listas con las importaciones procesadas
                SATWSMonitor.EnEsperaImportacion = enEsperaImportacionTMP;
                // Saving and then loading again leaves SATWSMonitor matching exactly what the file
                // holds.
                SATWSMonitor.Importando = importandoTMP;

                //Guarda el archivo
                SATWSMonitor.SaveToFile(MonitorConfigPath);

                //Recarga el archivo guardado (para que coincidan los elementos)
                SATWSMonitor = MonitorSAT.LoadFromFile(MonitorConfigPath);

                //Activa proceso
                ContinuosTimer.Start();
            }
            catch (Exception ex)
            {
                Log("ContinuosTimer_Tick: " + ex.Message);
            }
        }

        #endregion

        #region Proceso de Verificación

        /// <summary>
        /// Creates a default monitor file the first time, then loads it, computes SecondsToWait and
        /// deletes old log files.
        /// </summary>
        private void LoadConfig()
        {
            //Crea el archivo la primera vez que se ejecuta el programa
            if (!File.Exists(MonitorConfigPath))
            {
                SATWSMonitor = new MonitorSAT();
                SATWSMonitor.SaveToFile(MonitorConfigPath);
            }

            //Carga los datos del XML guardado
            SATWSMonitor = MonitorSAT.LoadFromFile(MonitorConfigPath);

            //Carga la cantidad de segundos para ejecutar el proceso
            SecondsToWait = Math.Max(1, SATWSMonitor.Configuracion.Frecuencia) * 60;

            //Limpia logs anteriores
            ClearOldFileLogs();
        }

        private void LoadData()
        {
            // The same set of numeric status codes is passed to GetEntityObjectByEstatus for every
            // project.
            int[] Stts = new int[] { 0, 2, 1, 3 };
            var tmpList = new List<CLS_SolicitudInfo>();

            foreach (var item in SATWSMonitor.Proyectos)
            {
                try
                {
                    // Has to come before the query, which takes no connection string of its own,
                    // so that GLOBAL.CONFIG holds this project's connection strings when it runs.
                    VerifySelectProject(item.IdProyecto);

                    //Carga las solicitudes con estatus 0, 2, 1, 3
                    var lst = new CLS_Solicitud_BAL().GetEntityObjectByEstatus(Stts);
                    foreach (var solReq in lst)
                    {
                        // Tagging each request with ProjectId lets VerifyRequests select the right
                        // project for it later.
                        solReq.ProjectId = item.IdProyecto;
                        tmpList.Add(solReq);
                    }
                }
                catch (Exception ex)
                {
                    // A failing project is logged and skipped; the other projects still load.
                    Log($"Error al tratar de cargar las solicitudes del proyecto [{item.IdProyecto}] [{item.RFCEmpresa}]: {ex.Message}");
                }
            }

            if (SATWSMonitor.Proyectos.Count <= 0)
                Log("No hay proyectos configurados.");

            // The field is replaced only at the end, so VerifyRequests reads a fully built list.
            SolicitudesListInfo = tmpList;
        }

        /// <summary>
        /// Makes the given project current for the whole process by setting GLOBAL.CONFIG, then
        /// checks that its database can be reached. It throws for an id of 0 or less, for a project
        /// not found in Projects.sys or for a failed connection, and callers catch these per item.
        /// </summary>
        private void VerifySelectProject(int ProjectId)
        {
            if (!(ProjectId > 0))
                throw new Exception("No se recibió el Id del proyecto");

            var _Project = new CLS_Project();

            var projectToLoad = GetProjectFromSys(Convert.ToInt32(ProjectId));
            if (projectToLoad == null)
                throw new Exception($"No fue posible encontrar al proyecto especificado: {ProjectId}");

            //Carga las cadenas de conexión del proyecto
            GLOBAL.CONFIG = _Project.GetConnectionStringsObject(projectToLoad);

            // The three CONN_STRING fields are filled from this project's own connection strings,
            // so code reading them works on the selected project.
            GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
            GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
            GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
            GLOBAL.CONFIG.CLAVE_SISTEMA = Resources.ProgramName;

            // The check uses SystemConnectionString, the same string the queue pass reads for its
            // request lookups.
            if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
            {
                throw new Exception($"No fue posible contectarse al proyecto especificado: {ProjectId}");
            }
        }

        /// <summary>
        /// Stops every timer for the duration of the pass, reloads requests from all projects,
        /// verifies them and starts the timers again. Since a System.Timers.Timer restarts its full
        /// interval on Start, the next verification falls SecondsToWait after this pass ends, not
        /// after it began.
        /// </summary>
        private void ExecuteVerifyRequests()
        {
            WaitTimer.Stop();
            VerifyTimer.Stop();
            ContinuosTimer.Stop();

            // Reloading here picks up requests created or changed since the previous pass.
            LoadData();
            VerifyRequests();

            ContinuosTimer.Start();

            if (SecondsToWait > 0)
            {
                VerifyTimer.Start();
                // Recorded for WaitTimer's countdown and matches the VerifyTimer restarted just
                // above.
                ToProcessDate = DateTime.Now.AddSeconds(SecondsToWait);
                WaitTimer.Start();
            }
            else
            {
                Processing = false;
            }
        }

        /// <summary>
        /// Verifies the loaded requests one at a time. A request already Terminada is reset to
        /// Aceptada unless it is already waiting for download; any other request is sent to the SAT
        /// web service, a newly finished one is recorded and queued for download, and an Aceptada
        /// one older than HorasDeVida becomes NoRespondida. Apart from the reset case, each request
        /// ends in an exception whose message the catch writes into its status text.
        /// </summary>
        private void VerifyRequests()
        {
            // The local copy keeps the loop on one list for the whole pass.
            var SolicitudesListInfo = this.SolicitudesListInfo;

            Log($"Verificando solicitudes ({(SolicitudesListInfo == null ? 0 : SolicitudesListInfo.Count)})...");

            if (SolicitudesListInfo == null) return;

            for (int k = 0; k < SolicitudesListInfo.Count; k++)
            {
                try
                {
                    // A request the server does not know is not verified; the exception text
                    // becomes its status.
                    if (!ExistRequestOnServer(SolicitudesListInfo[k]))
                        throw new Exception("La solicitud aún no está guardada en el servidor, no se podrá verificar. Contacte soporte técnico para más información");

                    var iSolicitud = SolicitudesListInfo[k];
                    // Selected before any database save so that the request is stored in its own
                    // project.
                    VerifySelectProject(iSolicitud.ProjectId);

                    if (iSolicitud.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Terminada)
                    {
                        //El motivo de aplicar este comportamiento es porque a veces el SAT no actualiza el estado de las solicitudes, por ejemplo:
                        //pasan 3 días en como 'No resultados' y después indican que está lista.

                        //Esta forma de verificar aseguramos que el CFDI quedará listo para descargar.
                        MonitorSAT SATWSMonitor = MonitorSAT.LoadFromFile(MonitorConfigPath);

                        if (SATWSMonitor.EnEsperaDescarga == null)
                            SATWSMonitor.EnEsperaDescarga = new List<MonitorSATEnEsperaDeDescarga>();

                        // The match is on IdSolicitudSAT, so a request that is already waiting for
                        // download is left untouched.
                        if (!SATWSMonitor.EnEsperaDescarga.Exists(x => x.IdSolicitudSAT == iSolicitud.IdSolicitud))
                        {
                            //Si no existe lo manda a descargar
                            iSolicitud.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.Aceptada;
                            iSolicitud.DescEstatusAuditaNET = Enum.GetName(
                                typeof(CLS_SolicitudInfo.Estatus),
                                iSolicitud.EstatusAuditaNET);

                            // Once saved as Aceptada, the request is verified through the web
                            // service, instead of taking this branch, when a later pass loads it;
                            // the continue below skips the counter and the status text update.
                            new CLS_Solicitud_BAL().Save(iSolicitud);
                        }

                        continue;
                    }

                    // Marks the row while the web service call is running.
                    SetEstatusToRow(k, "Verificando...");

                    // The request is passed by ref and the call may update it, including the
                    // status that the checks below read.
                    var verificacionInfo = CLS_SATWSProcess.VerifyRequestWSSAT(ref iSolicitud);
                    if (verificacionInfo == null)
                        throw new Exception("No se pudo obtener respuesta");

                    if (iSolicitud.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Terminada)
                    {
                        CLS_Verificacion_BAL VerificacionController = new CLS_Verificacion_BAL();
                        VerificacionController.Save(verificacionInfo);

                        // Reports the finished state through CLS_RequestService, the client that
                        // ExistRequestOnServer also uses.
                        new CLS_RequestService().UpdateStatusRequestOnServer(iSolicitud, "Terminada");

                        //Verifica si hay algún otro proceso ejecutándose
                        int[] Stts = new int[] { 7, 9, 8, 16 };
                        CLS_Solicitud_BAL SolicitudController = new CLS_Solicitud_BAL();
                        // Requests in these status codes are taken as a sign that another process
                        // is running; the result only picks which switch below runs.
                        var SolicitudInfoDescargando = SolicitudController.GetEntityObjectByEstatus(Stts);

                        //Carga configuración de descarga automática
                        CLS_GeneralConfig_BAL GeneralConfigController = new CLS_GeneralConfig_BAL();
                        CLS_GeneralConfig_Info GeneralConfigInfo = GeneralConfigController.GetGeneralConfigInfo();

                        //Verifica si hay algún proceso ejecutándose
                        if (SolicitudInfoDescargando != null && SolicitudInfoDescargando.Count > 0)
                        {
                            // In both switches, Preguntar and Automatica each call
                            // SendRequestToWait, so for these two values it makes no difference
                            // whether another process is running; any other value leaves the
                            // request out of the queue.
                            switch(GeneralConfigInfo.descargaAutomatica)
                            {
                                case CLS_GeneralConfig_Info.TipoDescarga.Preguntar:
                                    string Mssg1 = $"Solicitud aprobada por el SAT, sin embargo ya hay un proceso de descarga e importación ejecutándose.{Environment.NewLine}";
                                    Mssg1 += $"¿Desea colocar esta solicitud seleccionada en la cola de espera?.{Environment.NewLine}";
                                    Mssg1 += $"Presione Si para iniciar el proceso después finalizar la descarga actual (En orden de espera).{Environment.NewLine}";

                                    SendRequestToWait(iSolicitud);
                                    break;
                                case CLS_GeneralConfig_Info.TipoDescarga.Automatica:
                                    SendRequestToWait(iSolicitud);
                                    break;
                            }
                        }
                        else
                        {
                            switch (GeneralConfigInfo.descargaAutomatica)
                            {
                                case CLS_GeneralConfig_Info.TipoDescarga.Preguntar:
                                    string Mssg2 = $"Solicitud aprobada por el SAT.{Environment.NewLine}";
                                    Mssg2 += $"¿Desea iniciar la descarga e importación en este momento?{Environment.NewLine}";

                                    SendRequestToWait(iSolicitud);
                                    break;
                                case CLS_GeneralConfig_Info.TipoDescarga.Automatica:
                                    SendRequestToWait(iSolicitud);
                                    break;
                            }
                        }
                    }
                    else if (iSolicitud.EstatusAuditaNET == CLS_SolicitudInfo.Estatus.Aceptada)
                    {
                        // Reads the SATWSMonitor field, last loaded by a queue pass or by
                        // SendRequestToWait; the local of the same name exists only inside the
                        // Terminada branch above.
                        int HorasDeVidaSolicitudVencida = SATWSMonitor.Configuracion.HorasDeVida;
                        // A HorasDeVida of 0 or less turns the expiry off. Example: with
                        // HorasDeVida 72, a request made 80 hours ago becomes NoRespondida, while
                        // one made 60 hours ago stays Aceptada.
                        if (HorasDeVidaSolicitudVencida > 0 && (DateTime.Now - iSolicitud.FechaSolicitud).TotalHours > HorasDeVidaSolicitudVencida)
                        {
                            iSolicitud.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.NoRespondida;
                        }
                    }

                    // The description is the enum member's name, such as NoRespondida.
                    iSolicitud.DescEstatusAuditaNET = Enum.GetName(
                        typeof(CLS_SolicitudInfo.Estatus), iSolicitud.EstatusAuditaNET);

                    // Counts each verification sent to the web service; the reset path above does
                    // not reach this line.
                    iSolicitud.NumVerificaciones++;
                    new CLS_Solicitud_BAL().Save(iSolicitud);

                    // Throwing the status name hands it to the catch, which writes it into the
                    // list entry by the same path error messages take.
                    throw new Exception(iSolicitud.DescEstatusAuditaNET);
                }
                catch (Exception ex)
                {
                    // An error ends only the current request; the loop goes on with the next
                    // index.
                    SetEstatusToRow(k, ex.Message);
                }
            }
        }

        /// <summary>
        /// Appends a request to the download queue in the monitor file: it loads the file fresh
        /// into SATWSMonitor, adds the entry and saves at once, so the queue pass, which reloads
        /// under the same lock, sees it on its next run. Any failure is swallowed, leaving the
        /// request out of the queue.
        /// </summary>
        private void SendRequestToWait(CLS_SolicitudInfo _Solicitud)
        {
            try
            {
                SATWSMonitor = MonitorSAT.LoadFromFile(MonitorConfigPath);

                if (SATWSMonitor.EnEsperaDescarga == null)
                    SATWSMonitor.EnEsperaDescarga = new List<MonitorSATEnEsperaDeDescarga>();

                // Prioridad is one past the current count, so it is 4 when three downloads are
                // waiting; the queue pass sorts by it and renumbers whatever is left.
                SATWSMonitor.EnEsperaDescarga.Add(new MonitorSATEnEsperaDeDescarga
                {
                    NumDocSolicitud = _Solicitud.Id
                    ,
                    IdSolicitudSAT = _Solicitud.IdSolicitud
                    ,
                    IdProyecto = _Solicitud.ProjectId
                    ,
                    Prioridad = SATWSMonitor.EnEsperaDescarga.Count + 1
                });

                SATWSMonitor.SaveToFile(MonitorConfigPath);
            }
            catch { }
        }

        /// <summary>
        /// idx is the position in SolicitudesListInfo, the same list VerifyRequests walks.
        /// </summary>
        private void SetEstatusToRow(int idx, string Mssg)
        {
            SolicitudesListInfo[idx].DescEstatusAuditaNET = Mssg;
        }
        #endregion

        #region Procesos de Descarga e Importación

        /// <summary>
        /// Starts AuditaNET.exe as a separate hidden process to run one download and returns
        /// without waiting for it; the queue pass follows its progress through the request's status
        /// in the project database.
        /// </summary>
        private void LaunchDownload(CLS_SolicitudInfo _solicitudInfo)
        {
            Log($"Descarga ejecutada: {{Proyecto: {_solicitudInfo.ProjectId}, NumDocSolicitud: {_solicitudInfo.Id}}}");

            System.Diagnostics.Process process = new System.Diagnostics.Process();

            process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditaNET.exe");
            // The arguments are login, an empty password (the password goes in the child's
            // environment), a mode token, the request number, [ProjectId=n] and [EXEC]. The mode
            // token is the only thing that differs between LaunchDownload and LaunchImport.
            var args = string.Format("{0} {1} {2} {3} [ProjectId={4}] [EXEC]"
                , GLOBAL.gUsuario.Login
                , "\"\""
                , "ANDA"
                , _solicitudInfo.Id
                , _solicitudInfo.ProjectId
            );

            process.StartInfo.Arguments = args;
            // The executable path is built from the base directory, while the working directory is
            // whatever this process's current directory is.
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            // Set in this process's environment right before Start so that the child, which
            // inherits the environment, can read the password; the variable stays set in this
            // process afterwards.
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, GLOBAL.gUsuario.Password);
            process.Start();
        }

        /// <summary>
        /// Same launch as LaunchDownload but for an import; the queue pass calls it when an entry
        /// leaves the import wait list.
        /// </summary>
        public void LaunchImport(CLS_SolicitudInfo _solicitudInfo)
        {
            Log($"Importación ejecutada: {{Proyecto: {_solicitudInfo.ProjectId}, NumDocSolicitud: {_solicitudInfo.Id}}}");

            System.Diagnostics.Process process = new System.Diagnostics.Process();

            process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditaNET.exe");
            var args = string.Format("{0} {1} {2} {3} [ProjectId={4}] [EXEC]"
                , GLOBAL.gUsuario.Login
                , "\"\""
                , "ANDB"
                , _solicitudInfo.Id
                , _solicitudInfo.ProjectId
            );

            process.StartInfo.Arguments = args;
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            // As in LaunchDownload, the variable must be set before Start for the child to inherit
            // it.
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, GLOBAL.gUsuario.Password);
            process.Start();
        }

        #endregion

        #region Herramientas

        /// <summary>
        /// Deletes text files whose names start with LOG from the AuditaNetTMP folder once they are
        /// a week old; subfolders are not searched and each failure is ignored.
        /// </summary>
        private void ClearOldFileLogs()
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditaNetTMP"));

                if (directory.Exists)
                {
                    FileInfo[] Files = directory.GetFiles("*.txt", SearchOption.TopDirectoryOnly);

                    // The cutoff is midnight seven days back. Example: on the 15th, files created
                    // up to the 8th at 00:00:00 are deleted, while one created on the 8th at 09:00
                    // stays.
                    Files = Files.Where(x =>
                        x.CreationTime <= DateTime.Now.Date.AddDays(-7)

                    ).ToArray();

                    foreach (var file in Files)
                    {
                        try
                        {
                            // The LOG prefix limits deletion to log files; other .txt files in the
                            // folder stay.
                            if (file.Exists && file.Name.StartsWith("LOG")) file.Delete();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Appends one timestamped line to the day's log file, creating the folder if needed; a
        /// write failure goes to the console, so logging does not throw.
        /// </summary>
        private void Log(string msg)
        {
            try
            {
                var tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditaNetTMP");
                if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);

                // The name carries the date as yyyyMMdd, so a new file starts each day.
                string Path1 = Path.Combine(tempPath, $"LOG_MONITOR_{DateTime.Now.ToString("yyyyMMdd")}.txt");
                string TextToWrite = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")} - {msg}{Environment.NewLine}";

                File.AppendAllText(Path1, TextToWrite);
            }
            catch (Exception ex)
            {
                Console.WriteLine("LOG: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes only when the day's debug file already exists, so creating that file in
        /// AuditaNetTMP turns debug logging on for that day.
        /// </summary>
        private void LogDebug(string msg)
        {
            try
            {
                var tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditaNetTMP");
                string Path1 = Path.Combine(tempPath, $"LOG_MONITOR_DEBUG_{DateTime.Now.ToString("yyyyMMdd")}.txt");

                if (File.Exists(Path1))
                {
                    string TextToWrite = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")} - {msg}{Environment.NewLine}";
                    File.AppendAllText(Path1, TextToWrite);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("LOG: " + ex.Message);
            }
        }

        /// <summary>
        /// Anchors a path with no root to the base directory. Example: a bare file name becomes the
        /// base directory combined with it, while a path starting with a drive letter comes back
        /// unchanged.
        /// </summary>
        private string FixPath(string path)
        {
            if (String.IsNullOrWhiteSpace(Path.GetPathRoot(path)))
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            else
                return path;
        }

        /// <summary>
        /// Reads and decodes Projects.sys on every call and returns the project with the given Id,
        /// or null when the file is missing, has no rows or holds no match.
        /// </summary>
        public CLS_ProjectInfo GetProjectFromSys(int ProjectId)
        {
            List<CLS_ProjectInfo> tmpListInfo = DeserializeProjects();

            if (tmpListInfo != null && tmpListInfo.Count > 0)
                return tmpListInfo.Find(x => x.Id == ProjectId);
            else
                return null;
        }

        /// <summary>
        /// Reads Projects.sys, decodes it when it looks like Base64, loads it as a DataSet's XML
        /// and builds one project per row of the first table, decrypting each listed column.
        /// Returns null when the file is missing or the first table has no rows; any error is
        /// rethrown with a DeserializeProjects prefix.
        /// </summary>
        public List<CLS_ProjectInfo> DeserializeProjects()
        {
            try
            {
                var p = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");

                if (File.Exists(p))
                {
                    var _serialized = File.ReadAllText(p);

                    // Either form of the file is accepted: Base64 text is decoded with
                    // Funciones.Decodifica_ first, and any other text is read as it is.
                    if (Funciones.IsBase64String(_serialized))
                    {
                        _serialized = Funciones.Decodifica_(_serialized);
                    }

                    using (var dataset = new System.Data.DataSet("ProjectConfiguration"))
                    {
                        dataset.ReadXml(new StringReader(_serialized));

                        // Only the first table is read.
                        if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
                        {
                            var result = new List<CLS_ProjectInfo>();

                            foreach (System.Data.DataRow row in dataset.Tables[0].Rows)
                            {
                                CLS_ProjectInfo projectInfoSys = new CLS_ProjectInfo();

                                // ProjectId is the only column checked for DBNull before
                                // decrypting.
                                if (row["ProjectId"] != DBNull.Value) projectInfoSys.Id =
                                        Convert.ToInt32(CLS_Encryption.Decrypt(row["ProjectId"].ToString()));

                                // Values are trimmed before decrypting, so whitespace around the
                                // stored text is ignored.
                                projectInfoSys.ProjectKey = CLS_Encryption.Decrypt(row["ProjectKey"].ToString().Trim());
                                projectInfoSys.ConfigurationName = CLS_Encryption.Decrypt(row["ProjectName"].ToString().Trim());

                                projectInfoSys.EbookDatabase = CLS_Encryption.Decrypt(row["EbookDatabase"].ToString().Trim());
                                projectInfoSys.EbookPassword = CLS_Encryption.Decrypt(row["EbookPassword"].ToString().Trim());
                                projectInfoSys.EbookServer = CLS_Encryption.Decrypt(row["EbookServer"].ToString().Trim());
                                projectInfoSys.EbookUser = CLS_Encryption.Decrypt(row["EbookUser"].ToString().Trim());

                                projectInfoSys.EstuderDatabase = CLS_Encryption.Decrypt(row["EstuderDatabase"].ToString().Trim());
                                projectInfoSys.EstuderPassword = CLS_Encryption.Decrypt(row["EstuderPassword"].ToString().Trim());
                                projectInfoSys.EstuderServer = CLS_Encryption.Decrypt(row["EstuderServer"].ToString().Trim());
                                projectInfoSys.EstuderUser = CLS_Encryption.Decrypt(row["EstuderUser"].ToString().Trim());

                                projectInfoSys.PasswordDatabase = CLS_Encryption.Decrypt(row["PasswordDatabase"].ToString().Trim());
                                projectInfoSys.PasswordPassword = CLS_Encryption.Decrypt(row["PasswordPassword"].ToString().Trim());
                                projectInfoSys.PasswordServer = CLS_Encryption.Decrypt(row["PasswordServer"].ToString().Trim());
                                projectInfoSys.PasswordUser = CLS_Encryption.Decrypt(row["PasswordUser"].ToString().Trim());

                                projectInfoSys.LicenseObjectId = CLS_Encryption.Decrypt(row["LicenseObjectId"].ToString().Trim());
                                projectInfoSys.LicenseSerial = CLS_Encryption.Decrypt(row["LicenseSerial"].ToString().Trim());

                                result.Add(projectInfoSys);
                            }

                            return result;
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // The message is printed and rethrown with the method name in front, so callers'
                // logs show where it came from.
                var MssgBase = string.Format(@"DeserializeProjects: {0}", ex.Message);

                System.Console.WriteLine(MssgBase);
                throw new Exception(MssgBase);
            }
        }

        /// <summary>
        /// Asks the request server whether it knows the SAT request id: it sends a Solicitud call
        /// with IdRequestSAT, reads Value and Comments from Response/Answer/Result, throws with the
        /// Comments text when there is any, and otherwise returns whether Value converts to a
        /// number above 0.
        /// </summary>
        private bool ExistRequestOnServer(CLS_SolicitudInfo SATWSSolicitudInfo)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("IdRequestSAT", SATWSSolicitudInfo.IdSolicitud);

                CLS_RequestService RequestSATClient = new CLS_RequestService();
                XDocument requestEncrypt = RequestSATClient.CreateXML_Call("Solicitud", parameters);
                XDocument respuestaXML = RequestSATClient.GetRequestSAT(requestEncrypt);

                String Value = RequestSATClient.GetValueAttrib(respuestaXML, "Response", "Answer", "Result", "Value");
                String Message = RequestSATClient.GetValueAttrib(respuestaXML, "Response", "Answer", "Result", "Message");
                String Comments = RequestSATClient.GetValueAttrib(respuestaXML, "Response", "Answer", "Result", "Comments");

                // Any Comments text is raised as an error, and VerifyRequests then shows it as the
                // request's status.
                if (!String.IsNullOrEmpty(Comments))
                    throw new Exception(Comments);

                // Example: Value "1" gives true, while "0" or a null Value, which converts to 0,
                // gives false; text that is not a number makes Convert.ToInt32 throw, and that
                // reaches VerifyRequests' catch.
                return Convert.ToInt32(Value) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        private System.Timers.Timer TimerTest = new System.Timers.Timer();
    }
}
