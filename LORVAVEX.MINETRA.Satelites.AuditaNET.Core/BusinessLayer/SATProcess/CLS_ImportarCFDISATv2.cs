/*
 * Imports downloaded CFDI XML files into the database in batches and keeps the SQL keys of related
 * rows consistent. StartImport either takes a prepared file list or splits a folder into batches
 * by total size. ImportWeb polls a download session and feeds it 300 files at a time.
 * ProcessImportXML holds a cross-process lock file for the whole run and loads each batch into a
 * DataSet through the loader. It then runs ImportBulk, which renumbers the rows with SetIds and
 * bulk-copies them in one transaction, and ImportBooksAdicionales, which loads client, supplier,
 * employee and product books through temporary tables. If ActiveResume is set before a run, each
 * batch's ResumeImport rows are merged into a summary table that GetResumenImport returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess;
using System.Data.SqlClient;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_SATProcess;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    /// <summary>
    /// Holds per-run state shared between the public entry points and the private import steps, so
    /// one instance should run one import at a time: dtUUIDsExistentes, the lock stream and the
    /// resume table are all instance fields.
    /// </summary>
    public class CLS_ImportarCFDISATv2
    {
        #region  ''/CONSTRUCTOR DE LA CLASE

        /// <summary>
        /// Progress object handed to the loader; Title and Total are set here and the loader
        /// reports into the same instance during each batch.
        /// </summary>
        public CLS_ImportMessage Message { get; set; } = new CLS_ImportMessage();

        private CLS_MAESTRA _MaestraDAL;
        private CLS_GeneralConfig_BAL ConfGeneralBAL;
        private EntityObjects.CLS_GeneralConfig_Info _ConfGeneralInfo;
        /// <summary>
        /// Folder under the user's roaming application data that holds the lock file; ImportLock
        /// creates it on first use.
        /// </summary>
        private readonly string PATH_FILE_CONTROL = System.IO.Path.Combine(
           Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
           "Minetra", "AuditaNET", "Importaciones");
        /// <summary>
        /// When true, rows of the EstadoDeCuentaCombustible table keep their local NUM_DOC values
        /// in SetIds even if the general configuration enables that book.
        /// </summary>
        public bool IsNullEstadoDeCuentaCombustible { get; set; }


        private readonly CLS_CompaniaBAL _CompaniaBAL;
        private readonly CLS_CompaniaInfo _CompaniaInfo;
        CLS_gMaestraSAT_BAL gMaestraBAL = new CLS_gMaestraSAT_BAL();
        CLS_ImpuestoProductoBAL ImpProductosBAL = new CLS_ImpuestoProductoBAL();
        private CLS_BookDataset ClientsDataset;
        private CLS_BookDataset SuppliersDataset;
        private CLS_BookDataset TrabajadorDataset;
        private CLS_BookDataset ProductDataset;
        private CLS_BookDataset SupplierProductDataset;
        private CLS_BookDataset TrabajadorProductDataset;

        private string UUIDActivo = string.Empty;
        private string UUIDFile = string.Empty;

        Boolean AutoImmportClient = false;
        Boolean AutoImmportSupplier = false;
        Boolean AutoImmportTrabajador = false;
        Boolean AutoImmportProduct = false;
        Boolean AutoImportSupplierProduct = false;
        Boolean AutoImportTrabajadorProduct = false;
        private int ContFilesProcessed = 0;
        /// <summary>
        /// Marker text: an error message containing it skips the final status update and message
        /// logging in ImportWeb.
        /// </summary>
        private string MssgProcessNew = "ProcesoImportacionNuevo";
        private List<string> UUIDList = new List<string>();
        private List<string> UUIDListWithError = new List<string>();
        private List<string> UUIDNoExists = new List<string>();
        private List<string> UUIDCancelledList = new List<string>();
        private double ProgressAmount = 0;
        private double ProgressCounter = 0;
        private double ProgressCounterBack = 0;
        public int ProgressImport { get; set; }
        public string MssgByXML { get; set; }
        public string MssgGeneral { get; set; }
        /// <summary>
        /// Only the folder overload of StartImport changes this value: it is lowered to the number
        /// of files left when fewer remain.
        /// </summary>
        private long LIMIT_XML = 1000;
        /// <summary>
        /// Batch size threshold in bytes, 10 × 1024 × 1024. A batch is closed once its accumulated
        /// file sizes reach this value.
        /// </summary>
        private long LIMIT_XML_MB = 10485760;
        private Boolean IsMISATIX = GLOBAL.CONFIG.LicenseSerial.Contains("XXXX-XX00-0000-000");

        private CLS_UtilImport UtilImport;
        private CLS_FieldsImport_BAL _ConfigFields_BAL;
        private List<EntityObjects.SATProcess.CLS_FieldsImport_Info> _ConfigFields;
        private CLS_Book _BookBAL;
        private string ConnectionString;
        private CLS_gMaestraSAT_DAL _gMaestraDAL;

        /// <summary>
        /// Maximum number of downloaded CFDIs that ImportWeb requests from the session in each
        /// polling round.
        /// </summary>
        private const int MaxFilesByBulk = 300;
        private const int MaxFilesForProcess = 1000;

        /// <summary>
        /// UUIDs the loader found already stored; the batch task replaces it and ImportBulk reads
        /// it to delete those records before writing when Overwrite is set.
        /// </summary>
        DataTable dtUUIDsExistentes = new DataTable();

        /// <summary>
        /// Resolves the connection string once and loads the general configuration, the field map
        /// for "AuditaNet" and company info, which every later import step reads instead of
        /// querying again.
        /// </summary>
        public CLS_ImportarCFDISATv2(string ConnectionString = "")
        {
            // An empty or blank argument falls back to the global system connection string, so the
            // default constructor targets the main database.
            this.ConnectionString = string.IsNullOrWhiteSpace(ConnectionString) ? GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
            _MaestraDAL = new CLS_MAESTRA() { ConnectionString = this.ConnectionString };
            _gMaestraDAL = new CLS_gMaestraSAT_DAL() { ConnectionString = this.ConnectionString };
            ConfGeneralBAL = new CLS_GeneralConfig_BAL() { ConnectionString = this.ConnectionString };
            _ConfGeneralInfo = ConfGeneralBAL.GetGeneralConfigInfo();
            _ConfigFields_BAL = new CLS_FieldsImport_BAL() { ConnectionString = this.ConnectionString };
            // The field map drives everything downstream: which DataSet tables are renumbered,
            // which destination table and column mappings each bulk copy uses, and the
            // CVE_BLOQ/FHA_ALTA columns.
            _ConfigFields = _ConfigFields_BAL.GetFieldsByProduct("AuditaNet");
            _BookBAL = new CLS_Book() { ConnectionString = this.ConnectionString };
            _CompaniaBAL = new CLS_CompaniaBAL();
            _CompaniaInfo = _CompaniaBAL.GetCompaniaInfo();
            // The lock file name carries the project code, so imports of the same project on this
            // machine serialize while other projects use their own file.
            LockFile = System.IO.Path.Combine(PATH_FILE_CONTROL, "ImportLock_" + LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
        }


        /// <summary>
        /// Uses the WSSolicitudInfo and PathXMLs properties, so both must be set first; otherwise
        /// the folder overload returns its "missing parameters" error string instead of throwing.
        /// </summary>
        public string StartImport()
        {
            return StartImport(WSSolicitudInfo, PathXMLs);
        }

        /// <summary>
        /// Polls a download session and imports its CFDIs until the session reports searching and
        /// downloading finished and a final fetch returns no rows. The result goes to the process
        /// status table, not to the caller.
        /// </summary>
        public void ImportWeb(int SesionId, int tipo)
        {
            // 0 selects issued invoices; any other value selects received ones, which also decides
            // the folder and the cancellation step below.
            CFDIType _tipo = (tipo == 0 ? CFDIType.Invoice : CFDIType.Received);
            string sError = string.Empty;
            // Status updates and the final error record go through this DAL, so it is created
            // outside the try and stays usable in finally.
            CLS_SATProcess_DAL _SATProcessDAL = new CLS_SATProcess_DAL() { ConnectionString = ConnectionString };

            try
            {
                CLS_gMaestraSAT_BAL _gMaestraBAL = new CLS_gMaestraSAT_BAL();
                CLS_gMaestraSAT_DAL _gMaestraDAL = new CLS_gMaestraSAT_DAL() { ConnectionString = ConnectionString };

                var ConfGeneralInfo = ConfGeneralBAL.GetGeneralConfigInfo();
                // The stock relative folder names are resolved under the current directory; any
                // other configured value is used as given. Either way the session id becomes a
                // subfolder ending in a backslash, so the file name can be appended directly.
                string pathEmitidos = ConfGeneralInfo.FolderFacturasEmitidas == "Importacion xml\\FacturasEmitidas" ? System.Environment.CurrentDirectory + "\\" + ConfGeneralInfo.FolderFacturasEmitidas + "\\" + SesionId + "\\" : ConfGeneralInfo.FolderFacturasEmitidas + "\\" + SesionId + "\\";
                string pathRecibidos = ConfGeneralInfo.FolderFacturasRecibidas == "Importacion xml\\FacturasRecibidas" ? System.Environment.CurrentDirectory + "\\" + ConfGeneralInfo.FolderFacturasRecibidas + "\\" + SesionId + "\\" : ConfGeneralInfo.FolderFacturasRecibidas + "\\" + SesionId + "\\";
                string pathRetenidos = ConfGeneralInfo.FolderRetencionesEmitidas == "Importacion xml\\RetencionesEmitidas" ? System.Environment.CurrentDirectory + "\\" + ConfGeneralInfo.FolderRetencionesEmitidas + "\\" + SesionId + "\\" : ConfGeneralInfo.FolderRetencionesEmitidas + "\\" + SesionId;
                string pathRetenidosRecibidos = ConfGeneralInfo.FolderRetencionesRecibidas == "Importacion xml\\RetencionesRecibidas" ? System.Environment.CurrentDirectory + "\\" + ConfGeneralInfo.FolderRetencionesRecibidas + "\\" + SesionId + "\\" : ConfGeneralInfo.FolderRetencionesRecibidas + "\\" + SesionId + "\\";

                DirectoryInfo di_Issued = new DirectoryInfo(pathEmitidos);
                DirectoryInfo di_Received = new DirectoryInfo(pathRecibidos);
                // Only the issued and received invoice folders are used here; the type picks which
                // one the XML file paths are built from.
                DirectoryInfo di = _tipo == CFDIType.Invoice ? di_Issued : di_Received;

                // Row 0 of the session status supplies the finish flags and the import options;
                // the session must already have a status row.
                DataTable dtStatus = _SATProcessDAL.CargarStatusProcesos(SesionId);
                DataRow drStatus = dtStatus.Rows[0];
                var DownloadFinished = Convert.ToBoolean(drStatus["DownloadFinished"]);
                var SearchFinished = Convert.ToBoolean(drStatus["SearchFinished"]);
                var KeepFiles = Convert.ToBoolean(drStatus["KeepFiles"]);

                EntityObjects.SATWSProcess.CLS_SolicitudInfo _solicitudInfo = new EntityObjects.SATWSProcess.CLS_SolicitudInfo()
                {
                    IdSolicitud = SesionId.ToString(),
                    ImportClients = Convert.ToBoolean(drStatus["ImportClients"]),
                    ImportProducts = Convert.ToBoolean(drStatus["ImportProducts"]),
                    ImportSuppliers = Convert.ToBoolean(drStatus["ImportSuppliers"]),
                    ImportSuplierProduct = Convert.ToBoolean(drStatus["ImportSuplierProduct"]),
                    ImportEmployes = Convert.ToBoolean(drStatus["ImportEmployes"]),
                    ImportEmployesProduct = Convert.ToBoolean(drStatus["ImportEmployesProduct"]),
                    KeepFiles = Convert.ToBoolean(drStatus["KeepFiles"]),
                    Overwrite = Convert.ToBoolean(drStatus["Overwrite"])
                };

                string UUIDsToImport = string.Empty;
                List<string> files = new List<string>();
                List<string[]> cancelados = new List<string[]>();

                // Starts at 1 so the loop body runs at least once even when both flags are already
                // true, allowing files downloaded before the call to be imported.
                int loadFiles = 1;
                // Example: with both flags true, a round that fetched 300 rows sets loadFiles to
                // 300 and the loop repeats; the next round fetching 0 rows ends it. While either
                // flag is false, the loop keeps polling even if no rows are available.
                while (!(SearchFinished && DownloadFinished) || loadFiles > 0) //primera bandera - todos lo archivos descargados esten descargados directomente el servicio
                {
                    UUIDsToImport = string.Empty;
                    files = new List<string>();
                    cancelados = new List<string[]>();

                    // Requests at most MaxFilesByBulk pending CFDIs of this type for the session;
                    // each round rebuilds the UUID list, file list and cancellation list from
                    // scratch.
                    DataTable dtFiles = _SATProcessDAL.GetDownloadedCFDIs(SesionId, (int)_tipo, MaxFilesByBulk);
                    if (dtFiles != null)
                        loadFiles = dtFiles.Rows.Count;
                    else
                        loadFiles = 0;

                    if (dtFiles.Rows.Count > 0)
                    {
                        foreach (DataRow drFile in dtFiles.Rows)
                        {
                            // Builds a quoted, comma-separated list, e.g. two rows give 'A','B',
                            // which is the format SetCFDIStatusByUUIDs receives.
                            UUIDsToImport += UUIDsToImport.Length > 0 ? string.Format(",'{0}'", drFile["UUID"].ToString()) : string.Format("'{0}'", drFile["UUID"].ToString());

                            // Each downloaded CFDI is expected as <UUID>.xml directly in the
                            // session folder; FullName keeps the trailing separator from the built
                            // path.
                            files.Add(string.Format("{0}{1}.xml", di.FullName, drFile["UUID"].ToString()));
                            // Cancelled CFDIs are still imported and are also queued with their
                            // cancellation date, or an empty string when the date is null, for the
                            // gMaestra update below.
                            if ((Boolean)drFile["Cancelled"]) //verificar cancelada
                            {
                                cancelados.Add(new string[] { drFile["UUID"].ToString(), drFile["DateCancellation"] == DBNull.Value ? "" : drFile["DateCancellation"].ToString() });
                            }
                        }
                    }

                    if (files.Count > 0)
                    {
                        // The whole round goes in as one batch without size splitting; a non-empty
                        // answer means at least one batch step failed and is rethrown so the
                        // finally block records it.
                        string ans = StartImport(_solicitudInfo, files);
                        if (!string.IsNullOrWhiteSpace(ans))
                        {
                            throw new Exception(ans);
                        }
                        // Marks the round's UUIDs as imported only after StartImport returned no
                        // error.
                        if (UUIDsToImport.Length > 0)
                        {
                            _SATProcessDAL.SetCFDIStatusByUUIDs(SesionId, UUIDsToImport, true, string.Empty);
                        }
                        else
                        {
                            _SATProcessDAL.SetCFDIStatusByUUIDs(SesionId, UUIDsToImport, false, ans);
                        }
                    }

                    // Cancellation dates are written after the import so the gMaestra rows being
                    // updated already exist.
                    if (cancelados.Count > 0)
                        _SATProcessDAL.UpdatagMaestraCancelado(SesionId, cancelados, ConfGeneralInfo.TipoFecha);

                    // For received CFDIs the cancelled vouchers found for the session are also
                    // saved through the gMaestra DAL in every round.
                    if (_tipo == CFDIType.Received)
                    {
                        _gMaestraDAL.SaveCancelados(_gMaestraDAL.GetComprobanteCancelado(SesionId));
                    }

                    // Flags are re-read each round because the download process updates them while
                    // this loop runs.
                    DataTable dtStatus2 = _SATProcessDAL.CargarStatusProcesos(SesionId);
                    DownloadFinished = Convert.ToBoolean(dtStatus2.Rows[0]["DownloadFinished"]);
                    SearchFinished = Convert.ToBoolean(dtStatus2.Rows[0]["SearchFinished"]);


                    // An empty round waits 10 seconds before polling again, so an unfinished
                    // download is not queried in a tight loop.
                    if (loadFiles == 0)
                    {
                        //Esperar para intentar importar las facturas siguientes
                        System.Threading.Thread.Sleep(10000);
                    }

                }

            }
            catch (Exception ex) { sError = Funciones.sqlEscape(string.Format("ImportXMLSAT_Bulk:{0}", ex.Message)); }
            finally
            {
                // On success sError is empty and the status is still updated, which marks the
                // import step for this type as finished; a non-empty sError is also added to the
                // process messages.
                if (!sError.Contains(MssgProcessNew))
                {
                    _SATProcessDAL.UpdateImportSATProcess(SesionId, (int)_tipo, sError);
                    if (!string.IsNullOrEmpty(sError)) CLS_SATProcess_DAL.AddMssgToProcess(SesionId, sError);
                }
                    
            }
        }

        public DataTable dtImported { get; set; }

        /// -------------------------------------------------------------------
        /// <summary>
        /// INICIA IMPORTACION
        /// </summary>
        /// <param name="solicitud">Descripción de Solicitud de importacion</param>
        /// <param name="files">Lista de archivos para importar</param>
        /// <returns>Respuesta System.String de Exito o Error</returns>
        public string StartImport(EntityObjects.SATWSProcess.CLS_SolicitudInfo solicitud, List<string> files)
        {
            // The whole list becomes a single batch, unlike the folder overload, which splits by
            // LIMIT_XML_MB.
            var allFiles = new List<List<string>>();
            allFiles.Add(files);
            return ProcessImportXML(solicitud, allFiles);
        }

        /// <summary>
        /// Summary of ResumeImport rows across batches; it stays null unless ActiveResume was true
        /// when ProcessImportXML started.
        /// </summary>
        private DataTable dtResume { get; set; }

        /// <summary>
        /// Imports one XML file or every *.xml file in a folder, split into batches by cumulative
        /// file size. Any exception, including missing parameters, is returned as text prefixed
        /// with "StartImport:" rather than thrown.
        /// </summary>
        public string StartImport(EntityObjects.SATWSProcess.CLS_SolicitudInfo solicitud, string pathXmls)
        {
            try
            {
                if (solicitud == null || string.IsNullOrWhiteSpace(pathXmls))
                {
                    throw new Exception("Hacen falta parametros para iniciar el proceso");
                }

                DirectoryInfo dir = new DirectoryInfo(pathXmls);

                FileInfo[] files;

                // A path with an extension is treated as a single file; otherwise it is treated as
                // a folder and only its top-level *.xml files are taken.
                if (System.IO.Path.HasExtension(pathXmls))
                {
                    files = new FileInfo[] { new FileInfo(pathXmls) };
                }
                else
                {
                    files = dir.GetFiles("*.xml");
                }


                int counterFile = 0;
                int i = 0;

                // countAvailable and i detect the last file so the open batch is added exactly
                // once at the end; an empty folder adds no batch, and ProcessImportXML then only
                // locks and unlocks.
                int countAvailable = files.Length;
                var allFiles = new List<List<string>>();
                var Files = new List<string>();

                Message.Title = "Leyendo información del directorio...";
                Message.Total = (int)countAvailable;

                int lastCountFilesAvailable = 0;

                // Running byte total of the open batch, reset each time a batch is closed.
                long accumulatedSize = 0;

                foreach (var file in files)
                {
                    // The size check runs before adding the next file, so a batch may exceed the
                    // limit by one file. Example with 4 MB files: sizes reach 4, 8, then 12 MB
                    // after the third file, so the fourth file starts a new batch and the first
                    // batch holds three files.
                    if (accumulatedSize >= LIMIT_XML_MB)
                    {
                        allFiles.Add(Files);
                        Files = new List<string>();
                        counterFile = 0;
                        accumulatedSize = 0;

                        // i files are already placed, so countAvailable - i is the number still to
                        // batch.
                        lastCountFilesAvailable = countAvailable - i;
                        if (lastCountFilesAvailable < LIMIT_XML)
                            LIMIT_XML = lastCountFilesAvailable;
                    }

                    Files.Add(file.FullName.Trim());
                    counterFile++;
                    i++;

                    accumulatedSize += file.Length;

                    // Closes the last batch after its final file is added; without this the
                    // trailing files would never be imported.
                    if (countAvailable == i)
                        allFiles.Add(Files);

                }

                return ProcessImportXML(solicitud, allFiles);
            }

            catch (Exception ex)
            {
                return string.Format("StartImport: {0}",ex.Message);
            }
        }

        /// <summary>
        /// Runs every batch in turn under the lock file and returns the concatenated error
        /// messages; an empty string means every batch succeeded. A failing batch does not stop the
        /// remaining ones.
        /// </summary>
        private string ProcessImportXML(EntityObjects.SATWSProcess.CLS_SolicitudInfo solicitud, List<List<string>> listFilesToImport)
        {
            // Resets the summary at the start of each call, so GetResumenImport reflects only the
            // latest import.
            InitResume();
            string retunrAnswer = string.Empty;
            try
            {
                // Blocks until this process holds the lock file, so concurrent imports of the same
                // project on the machine run one after another.
                ImportLock();
                foreach (List<string> listFiles in listFilesToImport) //cargar 300 archivos por bucle
                {
                    try
                    {
                        Stopwatch sw1 = new Stopwatch();
                        sw1.Start();

                        Trace.WriteLine(string.Format("ARCHIVOS A PROCESAR : {0}", listFiles.Count));

                        // The work runs on a task but is waited on right after, so batches still
                        // run strictly one at a time and share the instance fields safely.
                        var tskGetLoadFiles = Task<DataTable>.Factory.StartNew(() =>
                        {
                            Importacion.CLS_LoaderDataSet ldDataSet = new Importacion.CLS_LoaderDataSet();
                            // Loader options come from the request, plus the date type, the error
                            // folder under the issued-invoices folder and the company RFC from the
                            // configuration loaded in the constructor.
                            ldDataSet.SetConfigImport(
                                new Importacion.CLS_LoaderSettings()
                                {
                                    ImportType = Importacion.CLS_LoaderDataSet.ImportType.WebService,
                                    Overwrite = solicitud.Overwrite,
                                    IdSolicitud = solicitud.IdSolicitud,
                                    Clients = solicitud.ImportClients,
                                    Suppliers = solicitud.ImportSuppliers,
                                    Employees = solicitud.ImportEmployes,
                                    Products = solicitud.ImportProducts,
                                    ProductSuppliers = solicitud.ImportSuplierProduct,
                                    ProductEmployees = solicitud.ImportEmployesProduct,
                                    SolicitudId = solicitud.Id,
                                    KeepFiles = solicitud.KeepFiles,
                                    TipoFecha = _ConfGeneralInfo.TipoFecha,
                                    FolderErrorsDefault = string.Format("{0}\\ERRORES_IMPORTAR\\", _ConfGeneralInfo.FolderFacturasEmitidas),
                                    RFCCompany = _CompaniaInfo.Rfc
                                });
                            // Points the loader at gMaestraSAT and its UUIDSAT column, which the
                            // loader uses to look up UUIDs that already exist.
                            ldDataSet.SetLoaderQuery(ConnectionString, "gMaestraSAT", "UUIDSAT");
                            int queryFiles = 0;
                            ldDataSet.ImportMessage = Message;
                            ldDataSet.SetConfig(solicitud);
                            if (queryFiles > 0)
                                ldDataSet.Counter = listFilesToImport[queryFiles - 1].Count;

                            // Parses the batch into one DataTable per book with local NUM_DOC
                            // numbering; the renumbering in SetIds depends on those local values.
                            System.Data.DataSet dsToImport = ldDataSet.Load(listFiles);
                            // Reset per batch so a previous batch's existing UUIDs are never
                            // deleted again by this batch's overwrite step.
                            dtUUIDsExistentes = new DataTable();
                            if (ldDataSet.dtUUIDsExistentes != null)
                                dtUUIDsExistentes = ldDataSet.dtUUIDsExistentes;
                            // Adds CVE_BLOQ and FHA_ALTA before the bulk copy so every configured
                            // table carries them.
                            SetCamposHomologados(dsToImport);

                            // Main tables are written in one transaction; the additional books
                            // below are written afterwards on their own connections and are not
                            // rolled back with it.
                            ImportBulk(dsToImport, solicitud.Overwrite, ConnectionString);
                            ImportBooksAdicionales(ldDataSet.GetDsAditionals(), ConnectionString);
                            // The ResumeImport table is the batch's summary; ImportBulk skips it
                            // when writing.
                            return dsToImport.Tables["ResumeImport"];
                        });

                        // An exception inside the task surfaces here wrapped in an
                        // AggregateException, and its message is what the catch below appends.
                        tskGetLoadFiles.Wait();
                        System.Threading.Thread.Sleep(1);
                        sw1.Stop();

                        Trace.WriteLine(string.Format("Tiempo parcial: {0} | ARCHIVOS PROCESADOS : {1}", sw1.Elapsed, listFiles.Count));

                        // Merging without preserving changes appends each batch's summary rows to
                        // dtResume.
                        if (_ActiveResumen)
                        {
                            if (tskGetLoadFiles.Result != null && tskGetLoadFiles.Result.Rows.Count > 0)
                                dtResume.Merge(tskGetLoadFiles.Result, false);
                        }

                        //clear memory
                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        retunrAnswer += ex.Message;
                    }
                }


                // Releases the lock after the batch loop; per-batch failures are caught inside the
                // loop, so they do not skip this call.
                ImportUnlock();
            }
            catch (Exception ex)
            {
                retunrAnswer += ex.Message;
            }
            return retunrAnswer;
        }

        /// <summary>
        /// Replaces each table's local NUM_DOC and link columns with database numbers inside the
        /// caller's transaction. For each configured book it reads the next folio, subtracts one
        /// and adds that start to the local values.
        /// </summary>
        private void SetIds(DataSet dataToImport, ref SqlConnection connection, ref SqlTransaction transacConnection)
        {
            // Without the field map there is no book list to renumber, so the import stops here
            // and the transaction is rolled back.
            if (_ConfigFields == null) throw new Exception("No se a configurado el book de equivalencia de campo [FieldsImport]");

            // Each start is kept after its own case because later cases use their parents' starts
            // to shift foreign keys; a parent not yet processed leaves its start at 0.
            int FolioNewGMaterStart = 0, FolioNewgComprobanteENCStart = 0, FolioNewgComprobanteDETStart = 0, FolioNewImpuestoProductoStart = 0, FolioNewImpuestosTradStart = 0, FolioNewImpuestosRetencStart = 0
                            , FolioNewComplementosPagosPagoStart = 0, FolioNewComplementosPagosDoctoRelacionadoStart = 0, FolioNewComplementosPagosImpuestosStart = 0, FolioNewComplementosPagosTraslado = 0
                            , FolioNewComplementosPagosRetencStart = 0, FolioNewComplementosPagosTotalesStart = 0, FolioNewgRecibosStart = 0, FolioNewAddendaNumOrden = 0, FolioNewComercioExterior = 0
                            , FolioNewComercioExteriorMercancia = 0, FolioMercanciaDescripcionEspecifica = 0, FolioValesDeDespensaENC = 0, FolioValesDeDespensaDET = 0, FolioEstadoDeCuentaCombustible = 0
                            , FolioACuentaTerceros = 0, FolioTipoRelacionCFDI = 0, FolioNewImplocal = 0;

            // Cases run in the order of _ConfigFields, so parent books such as gMaestra must be
            // listed before the tables that reference them.
            foreach (var book in _ConfigFields)
            {
                var dtBook = dataToImport.Tables[book.BookOrigen];
                // Tables that are absent or empty are skipped and keep their start at 0.
                if (dtBook != null && dtBook.Rows.Count > 0)
                {
                    switch (book.BookOrigen)
                    {
                        // Example: GetFolioOnly returns 501, so the start is 500; local NUM_DOC
                        // values 1, 2 and 3 become 501, 502 and 503.
                        case "gMaestra":
                            FolioNewGMaterStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewGMaterStart--;
                            foreach (DataRow drTable in dataToImport.Tables["gMaestra"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewGMaterStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                            }
                            break;

                        case "gComprobanteENC":
                            FolioNewgComprobanteENCStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewgComprobanteENCStart--;

                            foreach (DataRow drTable in dataToImport.Tables["gComprobanteENC"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewgComprobanteENCStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // IdgMaestra holds the header's local gMaestra number, so adding
                                // the same gMaestra start keeps it pointing at the renumbered
                                // header, e.g. local 3 becomes 503.
                                drTable["IdgMaestra"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdgMaestra"].ToString());
                            }

                            break;

                        case "gComprobanteDET":
                            // Detail rows read the detail table's next id, but their NUM_DOC is
                            // shifted by the comprobante header start, so each detail keeps its
                            // header's number.
                            FolioNewgComprobanteDETStart = _gMaestraDAL.GetNextId(new CLS_MAESTRA().GetDetailTableName(book.BookDestino), ref connection, ref transacConnection);
                            FolioNewgComprobanteDETStart--;

                            foreach (DataRow drTable in dataToImport.Tables["gComprobanteDET"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewgComprobanteENCStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                            }
                            break;

                        case "ImpuestoProducto":
                            FolioNewImpuestoProductoStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewImpuestoProductoStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ImpuestoProducto"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewImpuestoProductoStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                            }
                            break;

                        case "ImpuestosTraslados":
                            FolioNewImpuestosTradStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewImpuestosTradStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ImpuestosTraslados"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewImpuestosTradStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // IdComprobante links transferred taxes to gMaestra, so it is
                                // shifted by the gMaestra start.
                                drTable["IdComprobante"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdComprobante"].ToString());
                            }
                            break;

                        case "ImpuestosRetenciones":
                            FolioNewImpuestosRetencStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewImpuestosRetencStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ImpuestosRetenciones"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewImpuestosRetencStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["IdComprobante"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdComprobante"].ToString());
                            }
                            break;

                        case "ComplementosPagosPago":
                            FolioNewComplementosPagosPagoStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosPagoStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosPago"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosPagoStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // Payment rows link to gMaestra through OperacionId.
                                drTable["OperacionId"] = FolioNewGMaterStart + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComplementosPagosDoctoRelacionado":
                            FolioNewComplementosPagosDoctoRelacionadoStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosDoctoRelacionadoStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosDoctoRelacionado"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosDoctoRelacionadoStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // Related documents link to their payment row, so OperacionId uses
                                // the payment start rather than gMaestra.
                                drTable["OperacionId"] = FolioNewComplementosPagosPagoStart + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComplementosPagosImpuestos":
                            FolioNewComplementosPagosImpuestosStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosImpuestosStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosImpuestos"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosImpuestosStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["OperacionId"] = FolioNewComplementosPagosPagoStart + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComplementosPagosTraslado":
                            FolioNewComplementosPagosTraslado = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosTraslado--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosTraslado"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosTraslado + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // When payment taxes received a positive start, transferred taxes
                                // link to them; otherwise OperacionId is shifted by the payment
                                // start.
                                drTable["OperacionId"] = (FolioNewComplementosPagosImpuestosStart > 0 ? FolioNewComplementosPagosImpuestosStart : FolioNewComplementosPagosPagoStart) + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComplementosPagosRetencion":
                            FolioNewComplementosPagosRetencStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosRetencStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosRetencion"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosRetencStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["OperacionId"] = (FolioNewComplementosPagosImpuestosStart > 0 ? FolioNewComplementosPagosImpuestosStart : FolioNewComplementosPagosPagoStart) + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComplementosPagosTotales":
                            // Totals take their own folio from their destination book and link to
                            // gMaestra through OperacionId.
                            FolioNewComplementosPagosRetencStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComplementosPagosRetencStart--;

                            foreach (DataRow drTable in dataToImport.Tables["ComplementosPagosTotales"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComplementosPagosRetencStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["OperacionId"] = FolioNewGMaterStart + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "gRecibos":
                            FolioNewgRecibosStart = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewgRecibosStart--;

                            foreach (DataRow drTable in dataToImport.Tables["gRecibos"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewgRecibosStart + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // Receipts carry two links: ComprobanteId to the comprobante
                                // header and IdOperation to gMaestra.
                                drTable["ComprobanteId"] = FolioNewgComprobanteENCStart + Convert.ToInt32(drTable["ComprobanteId"].ToString());
                                drTable["IdOperation"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdOperation"].ToString());
                            }
                            break;

                        case "AddendaNumOrden":
                            FolioNewAddendaNumOrden = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewAddendaNumOrden--;

                            foreach (DataRow drTable in dataToImport.Tables["AddendaNumOrden"].Rows)
                            {
                                // A null local NUM_DOC counts as 0, so such a row receives the
                                // start value itself.
                                drTable["NUM_DOC"] = FolioNewAddendaNumOrden + (drTable["NUM_DOC"] != DBNull.Value ? Convert.ToInt32(drTable["NUM_DOC"].ToString()) : 0);
                            }
                            break;

                        case "ComercioExterior":
                            FolioNewComercioExterior = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComercioExterior--;

                            foreach (DataRow drTable in dataToImport.Tables["ComercioExterior"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComercioExterior + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["OperacionId"] = FolioNewGMaterStart + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ComercioExteriorMercancia":
                            FolioNewComercioExteriorMercancia = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewComercioExteriorMercancia--;

                            foreach (DataRow drTable in dataToImport.Tables["ComercioExteriorMercancia"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewComercioExteriorMercancia + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // Goods rows link to their foreign trade header, and
                                // MercanciaDescripcionEspecifica rows below link to the goods
                                // rows, a three-level chain that requires this order in
                                // _ConfigFields.
                                drTable["OperacionId"] = FolioNewComercioExterior + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "MercanciaDescripcionEspecifica":
                            FolioMercanciaDescripcionEspecifica = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioMercanciaDescripcionEspecifica--;

                            foreach (DataRow drTable in dataToImport.Tables["MercanciaDescripcionEspecifica"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioMercanciaDescripcionEspecifica + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["OperacionId"] = FolioNewComercioExteriorMercancia + Convert.ToInt32(drTable["OperacionId"].ToString());
                            }
                            break;

                        case "ValesDeDespensaENC":
                            FolioValesDeDespensaENC = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioValesDeDespensaENC--;

                            foreach (DataRow drTable in dataToImport.Tables["ValesDeDespensaENC"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioValesDeDespensaENC + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                            }
                            break;

                        case "ValesDeDespensaDET":
                            // Voucher detail rows take no folio of their own; their NUM_DOC is
                            // shifted by the voucher header start like comprobante details.
                            FolioValesDeDespensaDET = FolioValesDeDespensaENC;
                            FolioValesDeDespensaDET--;
                            foreach (DataRow drTable in dataToImport.Tables["ValesDeDespensaDET"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioValesDeDespensaENC + Convert.ToInt32(drTable["Num_Doc"].ToString());
                            }
                            break;

                        case "EstadoDeCuentaCombustible":
                            // Renumbered only when the configuration enables this book and
                            // IsNullEstadoDeCuentaCombustible is false; otherwise the rows keep
                            // their local numbers.
                            if (_ConfGeneralInfo.EstadoDeCuentaCombustible && !IsNullEstadoDeCuentaCombustible)
                            {
                                FolioEstadoDeCuentaCombustible = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                                FolioEstadoDeCuentaCombustible--;
                                foreach (DataRow drTable in dataToImport.Tables["EstadoDeCuentaCombustible"].Rows)
                                {
                                    drTable["NUM_DOC"] = FolioEstadoDeCuentaCombustible + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                }
                            }
                            break;

                        case "ACuentaTerceros":
                            FolioACuentaTerceros = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioACuentaTerceros--;

                            foreach (DataRow drTable in dataToImport.Tables["ACuentaTerceros"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioACuentaTerceros + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["gMaestraID"] = FolioNewGMaterStart + Convert.ToInt32(drTable["gMaestraID"].ToString());
                            }
                            break;

                        case "TipoRelacionCFDI":
                            FolioTipoRelacionCFDI = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioTipoRelacionCFDI--;

                            foreach (DataRow drTable in dataToImport.Tables["TipoRelacionCFDI"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioTipoRelacionCFDI + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["IdOperacion"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdOperacion"].ToString());
                            }
                            break;

                        case "UUIDRelacionadoCFDI":
                            int FolioUUIDRelacionadoCFDI = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioUUIDRelacionadoCFDI--;
                            foreach (DataRow drTable in dataToImport.Tables["UUIDRelacionadoCFDI"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioUUIDRelacionadoCFDI + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                // Each related UUID points to its relation type row through IdTipo
                                // and to gMaestra through IdOperacion, so TipoRelacionCFDI must be
                                // processed first.
                                drTable["IdTipo"] = FolioTipoRelacionCFDI + Convert.ToInt32(drTable["IdTipo"].ToString());
                                drTable["IdOperacion"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdOperacion"].ToString());
                            }
                            break;
                        case "gBitacora":
                            int _GBitacoraFolio = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            _GBitacoraFolio--;

                            foreach (System.Data.DataRow drTable in dataToImport.Tables["gBitacora"].Rows)
                            {
                                // NUM_DOC is converted as 64-bit here, and IdgMaestra is shifted
                                // only when present, so log rows without a gMaestra link keep it
                                // blank.
                                drTable["NUM_DOC"] = _GBitacoraFolio + Convert.ToInt64(drTable["NUM_DOC"].ToString());
                                if (!string.IsNullOrWhiteSpace(drTable["IdgMaestra"].ToString()))
                                {
                                    drTable["IdgMaestra"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdgMaestra"].ToString());
                                }
                            }
                            break;
                        case "FailImportXml":
                            int _FailImportXmlFolio = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            _FailImportXmlFolio--;

                            foreach (System.Data.DataRow drTable in dataToImport.Tables["FailImportXml"].Rows)
                            {
                                drTable["NUM_DOC"] = _FailImportXmlFolio + Convert.ToInt64(drTable["NUM_DOC"].ToString());
                            }
                            break;
                        case "ImpuestosLocales":
                            FolioNewImplocal = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewImplocal--;

                            foreach (System.Data.DataRow drTable in dataToImport.Tables["ImpuestosLocales"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewImplocal + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["IdgMaestra"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdgMaestra"].ToString());
                            }
                            break;
                        case "ImpuestosTrasladosLocales":
                            int FolioNewITL = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewITL--;

                            foreach (System.Data.DataRow drTable in dataToImport.Tables["ImpuestosTrasladosLocales"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewITL + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["IdgMaestra"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdgMaestra"].ToString());
                                // Local transferred and withheld taxes link both to gMaestra and
                                // to their ImpuestosLocales row, so that book must be processed
                                // first.
                                drTable["IdImpuestoLocal"] = FolioNewImplocal + Convert.ToInt32(drTable["IdImpuestoLocal"].ToString());
                            }
                            break;
                        case "ImpuestosRetencionesLocales":
                            int FolioNewIRL = _gMaestraDAL.GetFolioOnly(book.BookDestino, ref connection, ref transacConnection);
                            FolioNewIRL--;

                            foreach (System.Data.DataRow drTable in dataToImport.Tables["ImpuestosRetencionesLocales"].Rows)
                            {
                                drTable["NUM_DOC"] = FolioNewIRL + Convert.ToInt32(drTable["NUM_DOC"].ToString());
                                drTable["IdgMaestra"] = FolioNewGMaterStart + Convert.ToInt32(drTable["IdgMaestra"].ToString());
                                drTable["IdImpuestoLocal"] = FolioNewImplocal + Convert.ToInt32(drTable["IdImpuestoLocal"].ToString());
                            }
                            break;
                    }
                }
            }




        }

        /// <summary>
        /// For every configured table in the batch, replaces CVE_BLOQ with the destination book's
        /// id and FHA_ALTA with the current time, both set as column defaults.
        /// </summary>
        private void SetCamposHomologados(DataSet dataSet)
        {
            try
            {
                foreach (var book in _ConfigFields)
                {
                    var dtBook = dataSet.Tables[book.BookOrigen];
                    if (dtBook != null)
                    {
                        // Removing any loader-supplied columns first lets the Add calls below
                        // succeed without a duplicate-name error.
                        if (dtBook.Columns.Contains("CVE_BLOQ"))
                            dtBook.Columns.Remove("CVE_BLOQ");
                        if (dtBook.Columns.Contains("FHA_ALTA"))
                            dtBook.Columns.Remove("FHA_ALTA");

                        // Existing rows receive the column's default, so every row of the table
                        // gets the destination book id; a book that is not found leaves no id as
                        // the default.
                        dtBook.Columns.Add(new DataColumn()
                        {
                            ColumnName = "CVE_BLOQ",
                            DataType = typeof(int),
                            DefaultValue = _BookBAL.GetBook(book.BookDestino)?.Id
                        });
                        // DateTime.Now is read once per table, so all rows of a table share the
                        // same creation timestamp.
                        dtBook.Columns.Add(new DataColumn()
                        {
                            ColumnName = "FHA_ALTA",
                            DataType = typeof(DateTime),
                            DefaultValue = DateTime.Now
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes a batch in a single ReadCommitted transaction: optional deletion of overwritten
        /// UUIDs, renumbering, then one bulk copy per configured table. Any failure rolls back
        /// everything and rethrows.
        /// </summary>
        private void ImportBulk(DataSet dataSet, Boolean OverWrite, string ConnectionString)
        {
            SqlConnection connection = null;
            // The appended timeout value raises the connection timeout for large batches.
            connection = new SqlConnection(ConnectionString + ";timeout=9999");
            SqlTransaction _transacConnection = null;
            try
            {
                connection.Open();
                _transacConnection = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                Message.Title = "Importando Xmls...";
                string nameTableDet = string.Empty;
                // With Overwrite, records whose UUIDs the loader found already stored are deleted
                // in the same transaction before the new rows are written, so a rollback restores
                // them.
                if (OverWrite)
                {
                    // The temp table exists only on this connection's session, so creating,
                    // filling, deleting and dropping must all use this same transaction.
                    if (dtUUIDsExistentes != null && dtUUIDsExistentes.Rows.Count > 0)
                    {
                        //Si se sobreescriben por uuid, legacy cuando se usaba el uuid para relacionar relacionados
                        gMaestraBAL.CreateTableUUIDS_TMP(ref _transacConnection); //crear una tabla temporal para guardar los uuids existentes
                        ImportBulkUUID_TMP(dtUUIDsExistentes, connection, _transacConnection);
                        gMaestraBAL.ExecDeleteUUIDs(ref _transacConnection); //eliminar lo existente
                        gMaestraBAL.DROPTableUUIDS_TMP(ref _transacConnection); //borrar la tmp
                    }
                }

                // Renumbering runs inside the transaction, after the deletion and before any rows
                // are written.
                SetIds(dataSet, ref connection, ref _transacConnection);

                foreach (DataTable dataTable in dataSet.Tables)
                {
                    // The summary table is for the caller only and is never written to the
                    // database.
                    if (dataTable.TableName == "ResumeImport")
                        continue;

                    using (SqlBulkCopy sqlBulk = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, _transacConnection))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            // Tables without an entry in the field map are skipped, as are empty
                            // tables.
                            var colFI = _ConfigFields.Find(x => x.BookOrigen == dataTable.TableName);
                            if (colFI != null)
                            {
                                sqlBulk.DestinationTableName = colFI.BookDestinoInterno;

                                // Columns are copied only through the configured
                                // source-to-destination pairs; when Detalle is null no mappings
                                // are added and SqlBulkCopy maps by position.
                                colFI.Detalle?.ForEach(config => sqlBulk.ColumnMappings.Add(config.CampoOrigen, config.CampoDestino));

                                sqlBulk.BulkCopyTimeout = 9999;

                                sqlBulk.WriteToServer(dataTable);

                                // For header books the written row count is passed to GetFolio so
                                // the book's folio reflects the numbers just used; DET tables
                                // reuse their header numbers, and only the comprobante detail
                                // table name is recorded.
                                if (!colFI.BookOrigen.Contains("DET"))
                                {
                                    int folio = _gMaestraDAL.GetFolio(colFI.BookDestino, dataTable.Rows.Count, ref connection, ref _transacConnection);
                                }
                                else
                                {
                                    if (colFI.BookOrigen == "gComprobanteDET")
                                        nameTableDet = colFI.BookDestinoInterno;
                                }
                            }
                        }
                    }


                }

                // Committed only after every table is written, so a batch is stored completely or
                // not at all.
                _transacConnection.Commit();
            }
            catch (Exception ex)
            {
                if (_transacConnection != null)
                    _transacConnection.Rollback();
                throw ex;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
                if (_transacConnection != null)
                    _transacConnection.Dispose();
            }
        }

        /// <summary>
        /// Bulk-copies every configured, non-empty table of the DataSet inside a transaction owned
        /// by the caller; it neither commits nor rolls back.
        /// </summary>
        private void ImportBulk(DataSet dataSet, ref SqlConnection Connection, ref SqlTransaction transacConnection)
        {
            try
            {
                var option = SqlBulkCopyOptions.Default;

                var ieTable = dataSet.Tables.GetEnumerator();
                while (ieTable.MoveNext())
                {
                    DataTable dataTable = (DataTable)ieTable.Current;
                    using (SqlBulkCopy sqlBulk = new SqlBulkCopy(Connection, option, transacConnection))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            var colFI = _ConfigFields.Find(x => x.BookOrigen == dataTable.TableName);
                            if (colFI != null)
                            {
                                sqlBulk.DestinationTableName = colFI.BookDestinoInterno;
                                colFI.Detalle?.ForEach(config =>
                                {
                                    sqlBulk.ColumnMappings.Add(config.CampoOrigen, config.CampoDestino);
                                });
                                sqlBulk.BulkCopyTimeout = 9999;

                                sqlBulk.WriteToServer(dataTable);


                                // Here the value passed to GetFolio is the row count plus one.
                                if (!colFI.BookOrigen.Contains("DET"))
                                {
                                    int folio = _gMaestraDAL.GetFolio(
                                        colFI.BookDestino,
                                        dataTable.Rows.Count + 1,
                                        ref Connection,
                                        ref transacConnection
                                        );
                                }
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies the existing UUIDs into the session temp table #UUIDExistentes, which the caller
        /// creates beforehand on the same connection and transaction; the columns are mapped by
        /// position.
        /// </summary>
        private void ImportBulkUUID_TMP(DataTable dtUUIDs, SqlConnection Connection, SqlTransaction transacConnection)
        {
            try
            {
                using (SqlBulkCopy sqlBulk = new SqlBulkCopy(Connection, SqlBulkCopyOptions.Default, transacConnection))
                {
                    sqlBulk.DestinationTableName = "#UUIDExistentes";
                    sqlBulk.BulkCopyTimeout = 9999;

                    sqlBulk.WriteToServer(dtUUIDs);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Loads the additional books each through its own connection: creates a table named by the
        /// master row, inserts the deduplicated rows and runs SP_BulkInsertToTables. Each book's
        /// error is appended as "message|", and an error outside the per-book handling returns an
        /// empty string.
        /// </summary>
        public string ImportBooksAdicionales(DataSet _dsAditionals, string ConnectionString)
        {
            try
            {
                string ResultSQL = string.Empty;

                // AditionalBooksMaster lists one row per book with its table name, field lists and
                // overwrite flag; without it nothing is imported.
                if (_dsAditionals != null && _dsAditionals.Tables != null && _dsAditionals.Tables.Count > 0 && _dsAditionals.Tables["AditionalBooksMaster"] != null)
                {
                    foreach (DataRow dr in _dsAditionals.Tables["AditionalBooksMaster"].Rows)
                    {
                        if (_dsAditionals.Tables[dr["Book"].ToString()].Rows?.Count > 0)
                        {
                            // Each book uses a separate connection without a transaction, so a
                            // failed book does not undo books already loaded.
                            SqlConnection connection = new SqlConnection(ConnectionString);
                            try
                            {
                                connection.Open();
                                // Creating the table also writes the chosen field list back into
                                // the master row's Fields, which the stored procedure receives
                                // below.
                                CreateBookTemp(dr["Book"].ToString(), dr["TableTemp"].ToString(), ref _dsAditionals, ref connection);
                                // An empty result from InsertTable means the insert succeeded; any
                                // text is treated as an error.
                                string rqAsyncBulk = CLS_SATProcess_DAL.InsertTable(GetDataTempByBookName(dr["Book"].ToString(), ref _dsAditionals), dr["TableTemp"].ToString(), ref connection);

                                if (string.IsNullOrEmpty(rqAsyncBulk))
                                {
                                    DataTable drUpdate = new DataTable();
                                    // The current user's initials are passed, or an empty string
                                    // when none are set.
                                    using (SqlCommand cmdBulkInsert = new SqlCommand("EXEC [dbo].[SP_BulkInsertToTables] @Iniciales, @TableTemp, @Book, @Fields, @FieldsKey, @Overwrite", connection))
                                    {
                                        cmdBulkInsert.Parameters.AddWithValue("@Iniciales", (object)LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales ?? string.Empty);
                                        cmdBulkInsert.Parameters.AddWithValue("@TableTemp", dr["TableTemp"].ToString());
                                        cmdBulkInsert.Parameters.AddWithValue("@Book", dr["Book"].ToString());
                                        cmdBulkInsert.Parameters.AddWithValue("@Fields", dr["Fields"].ToString());
                                        cmdBulkInsert.Parameters.AddWithValue("@FieldsKey", dr["FieldsKey"].ToString());
                                        cmdBulkInsert.Parameters.AddWithValue("@Overwrite", dr["Overwrite"].ToString());
                                        using (SqlDataAdapter daBulkInsert = new SqlDataAdapter(cmdBulkInsert))
                                        {
                                            daBulkInsert.Fill(drUpdate);
                                        }
                                    }

                                    // The procedure reports failure as text in the first cell of
                                    // its result; a null or empty cell means success.
                                    if (drUpdate != null && drUpdate.Rows.Count > 0 && drUpdate.Rows[0][0] != DBNull.Value && !string.IsNullOrEmpty(drUpdate.Rows[0][0].ToString()))
                                        throw new Exception(drUpdate.Rows[0][0].ToString());
                                }
                                else
                                {
                                    throw new Exception(rqAsyncBulk);
                                }
                            }
                            catch (Exception ex)
                            {
                                ResultSQL += string.Format("{0}|", ex.Message);
                            }
                            finally
                            {
                                connection.Close();
                                connection.Dispose();
                            }

                        }

                    }
                    // The additional DataSet is disposed once all its books are processed.
                    _dsAditionals.Dispose();
                }

                return ResultSQL;
            }
            catch
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// Crear Tabla Temporal con insert
        /// </summary>
        /// <param name="BookName"></param>
        /// <param name="TableNameTemp"></param>
        /// <param name="_dsAditionals"></param>
        /// <param name="connection"></param>
        private void CreateBookTemp(string BookName, string TableNameTemp, ref DataSet _dsAditionals, ref SqlConnection connection)
        {
            // colsName collects the SQL column definitions and fieldsName the matching template
            // field names for the Fields value.
            List<string> colsName = new List<string>();
            List<string> fieldsName = new List<string>();

            CLS_Book _bookBAL = new CLS_Book();
            // The column types come from the template of the named book.
            CLS_Template _templateBAL = new CLS_Template(_bookBAL.GetBook(BookName).TemplateId);

            if (_templateBAL == null) return;

            // Only columns present in the DataSet table and found in the template become table
            // columns.
            DataColumnCollection colsTableTemp = GetColsTableTempByBookName(BookName, ref _dsAditionals);


            foreach (DataColumn dc in colsTableTemp)
            {
                if (_templateBAL.Fields.Contains(dc.ColumnName))
                {
                    // Lookup uses the template field kind 'E'; a column without such a field is
                    // skipped.
                    CLS_Template_Fields tpField = _templateBAL.Fields.GetField(dc.ColumnName, 'E');

                    if (tpField == null)
                    {
                        continue;
                    }

                    fieldsName.Add(tpField.FieldName);

                    switch (tpField.FieldType.ToUpper())
                    {
                        case "CLAVE":
                        case "TEXTO":
                        case "ARCHIVO":
                            // Example: a TEXTO field of length 250 becomes "Name nvarchar(250)",
                            // and one of length 8000 becomes nvarchar(MAX).
                            colsName.Add(string.Format("{0} nvarchar({1})", tpField.FieldName, tpField.Length <= 4000 ? tpField.Length.ToString() : "MAX"));
                            break;
                        case "NUMERO":
                            colsName.Add(string.Format("{0} float", tpField.FieldName));

                            break;
                        case "FECHA":
                            colsName.Add(string.Format("{0} datetime", tpField.FieldName));

                            break;
                        case "SINO":
                            colsName.Add(string.Format("{0} bit", tpField.FieldName));
                            break;
                        // Field types other than these five add no column definition.
                        default:
                            continue;
                    }
                }
            }

            // The table is created in dbo under the name taken from the master row, on the
            // connection that will insert into it.
            string sqlQuery = string.Format("CREATE TABLE [dbo].[{0}] ({1});", TableNameTemp, string.Join(",", colsName));

            LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sqlQuery, connection, null);

            // Rows.Find needs AditionalBooksMaster to have its primary key on the book name.
            _dsAditionals.Tables["AditionalBooksMaster"].Rows.Find(BookName).BeginEdit();
            _dsAditionals.Tables["AditionalBooksMaster"].Rows.Find(BookName)["Fields"] = string.Join(",", fieldsName);
            _dsAditionals.Tables["AditionalBooksMaster"].Rows.Find(BookName).EndEdit();
        }

        /// <summary>
        /// Returns the book's rows deduplicated by its key columns; books not listed yield null.
        /// The DataSet keeps its original table, since only the local reference is replaced.
        /// </summary>
        private DataTable GetDataTempByBookName(string BookName, ref DataSet _dsAditionals)
        {
            var dtSource = _dsAditionals.Tables[BookName];
            switch (BookName)
            {
                case "eClient":
                    dtSource = GetReadyData(ref dtSource, new string[] { "RFC" });
                    break;
                case "eSupplier":
                    dtSource = GetReadyData(ref dtSource, new string[] { "RFC" });
                    break;
                case "eEmployee":
                    dtSource = GetReadyData(ref dtSource, new string[] { "NumEmpleado" });
                    break;
                case "eProduct":
                    dtSource = GetReadyData(ref dtSource, new string[] { "Clave" });
                    break;
                case "eProductSupplier":
                    dtSource = GetReadyData(ref dtSource, new string[] { "Clave", "RFCProveedor" });
                    break;
                case "eProductTrabajador":
                    dtSource = GetReadyData(ref dtSource, new string[] { "Clave", "CodigoProducto" });
                    break;
                default:
                    dtSource = null;
                    break;
            }
            return dtSource;
        }

        /// <summary>
        /// Keeps the first row for each distinct combination of key columns and returns it as a new
        /// table with the same column names and types. Example: rows with RFC A, A and B give two
        /// rows, the first A row and the B row.
        /// </summary>
        private DataTable GetReadyData(ref DataTable dt, string[] colsName)
        {

            // The distinct view holds only the key columns, in the order given, so dr[i] below
            // matches colsName[i].
            DataTable dtUnique = dt.DefaultView.ToTable(true, colsName);//tabla unica por RFC
            DataTable dtReady = new DataTable();

            foreach (DataColumn dctColumn in dt.Columns)
            {
                dtReady.Columns.Add(new DataColumn(dctColumn.ColumnName, dctColumn.DataType));
            }

            foreach (DataRow dr in dtUnique.Rows)
            {
                List<string> whereQuery = new List<string>();
                // Single quotes in key values are doubled so the filter expression stays valid,
                // e.g. O'Neil becomes 'O''Neil'.
                for (int i = 0; i < colsName.Length; i++)
                    whereQuery.Add(string.Format("{0}='{1}'", colsName[i], dr[i].ToString().Replace("'", "''")));

                // Select returns every row matching the key; taking index 0 keeps the first one in
                // table order.
                dtReady.ImportRow(dt.Select(string.Join(" AND ", whereQuery))[0]);
            }

            // Because dt is passed by ref, the caller's variable now refers to the deduplicated
            // table.
            dt = dtReady;

            return dt;
        }

        /// <summary>
        /// Returns the columns of the DataSet table of the same name for the six known books and
        /// null for any other.
        /// </summary>
        private DataColumnCollection GetColsTableTempByBookName(string BookName, ref DataSet _dsAditionals)
        {
            switch (BookName)
            {
                case "eClient":
                    return _dsAditionals.Tables["eClient"].Columns;
                case "eSupplier":
                    return _dsAditionals.Tables["eSupplier"].Columns;
                case "eEmployee":
                    return _dsAditionals.Tables["eEmployee"].Columns;
                case "eProduct":
                    return _dsAditionals.Tables["eProduct"].Columns;
                case "eProductSupplier":
                    return _dsAditionals.Tables["eProductSupplier"].Columns;
                case "eProductTrabajador":
                    return _dsAditionals.Tables["eProductTrabajador"].Columns;
                default:
                    return null;
            }

        }
        #endregion

        /// <summary>
        /// Request used by the parameterless StartImport; it must be set before that call.
        /// </summary>
        public EntityObjects.SATWSProcess.CLS_SolicitudInfo WSSolicitudInfo { get; set; }
        /// <summary>
        /// File or folder path used by the parameterless StartImport.
        /// </summary>
        public string PathXMLs { get; set; }

        #region PROCESO COLA
        /// <summary>
        /// Full path of the lock file, fixed in the constructor from the project code.
        /// </summary>
        private readonly string LockFile;
        /// <summary>
        /// Stays open while an import runs; holding it is what blocks other processes, and
        /// ImportUnlock disposes it.
        /// </summary>
        private FileStream reader;

        /// <summary>
        /// Acquires the cross-process lock by opening the lock file for read while allowing only
        /// writers. A second process requesting the same read access fails to open it, waits 10
        /// seconds and retries until the holder releases it.
        /// </summary>
        private void ImportLock()
        {
            try
            {
                // A random delay of up to 5 seconds spreads out processes that start at the same
                // moment.
                Thread.Sleep(new Random().Next(5000));
                string dirLog = System.IO.Path.GetDirectoryName(LockFile);
                if (!Directory.Exists(dirLog)) Directory.CreateDirectory(dirLog);
                // The created file is disposed immediately so only the File.Open below holds it.
                if (!File.Exists(LockFile)) File.Create(LockFile).Dispose();
                reader = File.Open(LockFile, FileMode.Open, FileAccess.Read, FileShare.Write);
            }
            catch (Exception ex)
            {
                // Any failure, including the file being held, retries recursively after 10 seconds
                // with no limit on attempts.
                Thread.Sleep(10000);
                ImportLock();
            }
        }
        /// <summary>
        /// Releases the lock by closing the held stream and deleting the file; a waiting process
        /// then recreates the file and acquires it.
        /// </summary>
        private void ImportUnlock()
        {
            try
            {
                if (File.Exists(LockFile))
                {
                    if (reader != null) reader.Dispose();
                    File.Delete(LockFile);
                }
            }
            catch (Exception ex) { throw; }
        }

        #endregion

        /// <summary>
        /// Must be set before an import starts, because InitResume checks it only at the start of
        /// ProcessImportXML.
        /// </summary>
        public bool ActiveResume { get => _ActiveResumen; set => _ActiveResumen = value; }

        #region RESUMEN DE IMPORTACION
        private bool _ActiveResumen = false;

        /// <summary>
        /// Creates an empty summary table when the summary is active; otherwise dtResume keeps its
        /// previous value.
        /// </summary>
        private void InitResume()
        {
            if (_ActiveResumen)
            {
                dtResume = new DataTable();
            }
        }
        /// <summary>
        /// Returns the summary of the latest import, or null if the summary was never active.
        /// </summary>
        public DataTable GetResumenImport()
        {
            return dtResume;
        }
        #endregion
    }
}
