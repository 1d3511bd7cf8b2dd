/*
 * Imports CFDI invoice XML files of versions 3.2, 3.3 and 4.0 into one shared DataSet. Each file's
 * outcome is written to a log, and the file is then deleted or moved to an error folder. Before
 * loading, an instance needs its DataSet and UUID table (built by the CLS_SolicitudInfo
 * constructor or by SetConfig), its settings from SetConfigImport, a query helper from
 * SetLoaderQuery and, for the list overload of Load, an ImportMessage. Load(string) normalizes the
 * text in IsValid, detects the version, may reorder nodes in the file on disk, and hands off to a
 * per-version loader that checks the UUID for duplicates before filling tables. Rows from every
 * file accumulate in data, while XmlContent, UUIDActive and DataSetCounter describe only the file
 * being read.
 */
using System;
using System.Linq;
using System.Xml;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Collections.Generic;
using static LORVAVEX.PROCNASA.GLOBAL;
using CFDlibSerializer.Serializer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using Ionic.Zip;
using System.Threading;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        #region Propiedades
        /// <summary>
        /// Raw text of the file being loaded, read before any normalization. RestoreXmlSchema
        /// writes it back over the file after a schema repair, and it is cleared at the start of
        /// each attempt.
        /// </summary>
        public string XmlContent { get; set; }
        /// <summary>
        /// Target DataSet shared by every file loaded through this instance. Only the
        /// CLS_SolicitudInfo constructor and SetConfig create it, so after the parameterless
        /// constructor it is null until SetConfig runs.
        /// </summary>
        private DataSet data;
        /// <summary>
        /// Created only by the parameterless constructor and handed out by GetDsAditionals.
        /// </summary>
        private DataSet dataAditionals;
        /// <summary>
        /// Gets one row (NUM_DOC, UUID) from CanContinueByUUID for each document that already
        /// exists and is being overwritten.
        /// </summary>
        public DataTable dtUUIDsExistentes { get; set; }
        public CLS_LoaderSettings LoaderSettings { get; set; }
        public CLS_ImportMessage ImportMessage { get; internal set; }
        /// <summary>
        /// Incremented once per path in Load(List), whether that file succeeds or fails.
        /// </summary>
        public int Counter { get; set; }
        #endregion
        #region Propiedades Privadas
        /// <summary>
        /// Suffix counter shared by the two DataSet rename handlers. Each per-version loader resets
        /// it to 0 before parsing, so suffixes restart at 0 for every document.
        /// </summary>
        int DataSetCounter = 0;
        List<CLS_AgrupacionesInfo> _Agrupaciones;
        CLS_AgrupacionesSAT_BAL _AgrupacionesSAT_BAL;
        private LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ComConBAL _ComConBAL;
        private List<CLS_CompConInfo> _CompConInfos;
        /// <summary>
        /// UUID of the document being loaded, taken from its first TimbreFiscalDigital row before
        /// the duplicate check.
        /// </summary>
        private string UUIDActive;
        #endregion
        #region Constructor
        /// <summary>
        /// Builds the generic DataSet and the UUID table up front, so this instance needs no
        /// SetConfig call before SetConfigImport and SetLoaderQuery. It does not create
        /// dataAditionals.
        /// </summary>
        public CLS_LoaderDataSet(CLS_SolicitudInfo WSSolicitud)
        {
            data = CLS_SchemaTables.StructureGenericDataset();
            _AgrupacionesSAT_BAL = new CLS_AgrupacionesSAT_BAL();
            _Agrupaciones = _AgrupacionesSAT_BAL.GetAgreupacionesDefault();
            _ComConBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ComConBAL();
            _CompConInfos = _ComConBAL.GetEntityObjects();
            dtUUIDsExistentes = CLS_SchemaTables.UUIDExistentes();
        }
        /// <summary>
        /// Builds dataAditionals but not data or dtUUIDsExistentes. SetConfig must run before
        /// loading so that those two exist.
        /// </summary>
        public CLS_LoaderDataSet()
        {
            _AgrupacionesSAT_BAL = new CLS_AgrupacionesSAT_BAL();
            _Agrupaciones = _AgrupacionesSAT_BAL.GetAgreupacionesDefault();
            _ComConBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ComConBAL();
            _CompConInfos = _ComConBAL.GetEntityObjects();
            dataAditionals = CLS_SchemaTables.StructureAditionalsDataset();
        }
        #endregion
        
        #region SetConfig
        /// <summary>
        /// Replaces data and dtUUIDsExistentes with fresh empty structures, dropping any rows
        /// loaded before.
        /// </summary>
        public void SetConfig(CLS_SolicitudInfo WSSolicitud)
        {
            data = CLS_SchemaTables.StructureGenericDataset();
            dtUUIDsExistentes = CLS_SchemaTables.UUIDExistentes();
        }
        /// <summary>
        /// Builds the settings from the individual flags with an empty RFCCompany. It then does the
        /// same catalog registration and folder creation as the other overload.
        /// </summary>
        public void SetConfigImport(ImportType _iType, bool _overwrite, string _fErrors, string _idSolicitud, bool _importClients, bool _importSuppliers, bool _importEmployees, bool _importProducts, bool _importProductSuppliers, bool _importProductEmployees, int _solicitudId, bool _keepFiles)
        {
            LoaderSettings = new CLS_LoaderSettings() { Overwrite = _overwrite, Clients = _importClients, Suppliers = _importSuppliers, Employees = _importEmployees, Products = _importProducts, ProductSuppliers = _importProductSuppliers, ProductEmployees = _importProductEmployees, IdSolicitud = _idSolicitud, SolicitudId = _solicitudId, KeepFiles = _keepFiles,RFCCompany="" };
            BookAdditional();
            InitFolders();
        }
        public void SetConfigImport(CLS_LoaderSettings loaderSettings)
        {
            LoaderSettings = loaderSettings;
            BookAdditional();
            InitFolders();
        }
        /// <summary>
        /// Makes sure the error folder exists, so the finally block in Load has a target for
        /// File.Move.
        /// </summary>
        void InitFolders()
        {
            if (!Directory.Exists(LoaderSettings.FolderErrorsDefault))
            {
                Directory.CreateDirectory(LoaderSettings.FolderErrorsDefault);
            }
        }
        /// <summary>
        /// Registers each catalog whose flag is on, together with its key column or columns; for
        /// example, eProductSupplier is keyed by the pair Clave and RFCProveedor. It runs again on
        /// every SetConfigImport call.
        /// </summary>
        void BookAdditional()
        {
            if (LoaderSettings.Clients) AddBookAditionalToImport("eClient", new string[] { "RFC" }, false);
            if (LoaderSettings.Suppliers) AddBookAditionalToImport("eSupplier", new string[] { "RFC" }, false);
            if (LoaderSettings.Employees) AddBookAditionalToImport("eEmployee", new string[] { "NumEmpleado" }, false);
            if (LoaderSettings.Products) AddBookAditionalToImport("eProduct", new string[] { "Clave" }, false);
            if (LoaderSettings.ProductSuppliers) AddBookAditionalToImport("eProductSupplier", new string[] { "Clave", "RFCProveedor" }, false);
            if (LoaderSettings.ProductEmployees) AddBookAditionalToImport("eProductTrabajador", new string[] { "Clave", "CodigoProducto" }, false);
        }
        #endregion
        //querys
        CLS_LoaderQuerys LoaderQuerys;
        /// <summary>
        /// Must be called before loading, because CanContinueByUUID calls LoaderQuerys.GetIdByUUID
        /// with this connection, table and field to find documents already stored.
        /// </summary>
        public void SetLoaderQuery(string _connectionString, string _tableName, string _fieldName)
        {
            LoaderQuerys = new CLS_LoaderQuerys(_connectionString, _tableName, _fieldName);
        }

        #region Metodos Privados

        /// <summary>
        /// Returns null when the instance came from the CLS_SolicitudInfo constructor, which never
        /// creates dataAditionals.
        /// </summary>
        public DataSet GetDsAditionals()
        {
            return this.dataAditionals;
        }
        /// <summary>
        /// Loads each path in turn. A failure in one file is written to the console and the loop
        /// moves on, so one bad file does not stop the batch. ImportMessage must be set first,
        /// because its Title and counters are used here.
        /// </summary>
        public DataSet Load(List<string> xmlPaths)
        {
            try
            {
                ImportMessage.Title = "Cargando archivos...";
                // Half the list size, by integer division. With 10 paths the thread sleeps 1 ms
                // once, right after the fifth file; with one path breakPoint is 0, which
                // breakReboot never equals.
                int breakPoint = xmlPaths.Count / 2;
                int breakReboot = 0;
                foreach (string xmlPath in xmlPaths)
                {
                    try
                    {
                        string documentName = Path.GetFileNameWithoutExtension(xmlPath);
                        Counter++; breakReboot++;
                        // The progress text uses ImportMessage's own Counter, Total and Progress,
                        // not this class's Counter.
                        ImportMessage.Content = string.Format("[{0} de {1}] ({2}%) - {3}", ImportMessage.Counter, ImportMessage.Total, ImportMessage.Progress, documentName);
                        System.Diagnostics.Trace.WriteLine(ImportMessage.Content + " - " + DateTime.Now.ToString());
                        Load(xmlPath);
                        if (breakReboot == breakPoint) { Thread.Sleep(1); }
                    }
                    catch (Exception) { Console.WriteLine(xmlPath); }
                }
                // Returns the shared DataSet, which holds rows from every file this instance has
                // loaded so far, not only this batch.
                return data;
            }
            catch (Exception ex)
            {
                throw new Exception("LoadDataSet: " + ex.Message);
            }
        }
        /// <summary>
        /// Loads one file and returns the whole shared DataSet, which may also hold rows from
        /// earlier calls.
        /// </summary>
        public DataSet LoadFile(string xmlPath)
        {
            Load(xmlPath);
            return data;
        }
        /// <summary>
        /// Imports one file in up to three attempts, retrying only after out-of-memory failures;
        /// any other error ends the loop at once. On the final attempt the file is deleted on
        /// success or on a duplicate (unless KeepFiles), or moved to the error folder otherwise.
        /// The result is logged through Load_gBitacora, with an empty message on success.
        /// </summary>
        public void Load(string xmlPath)
        {
            string vErrorMessage = string.Empty;
            string nameFile = Path.GetFileName(xmlPath);
            string _UUID = string.Empty;

            // intento counts attempts. _controlImportacion set to true marks the current attempt
            // as final, so the file is moved or deleted and then logged.
            int intento = 1, Maxintentos = 3;
            bool _controlImportacion = true;
            bool xmlRepaired = false;
            while (intento <= Maxintentos)
            {
                try
                {
                    // Reset to true on every attempt, so only an out-of-memory catch can ask for
                    // another try.
                    _controlImportacion = true;
                    vErrorMessage = string.Empty;
                    XmlContent = string.Empty;
                    // Si el archivo no existe, lo retornamos
                    if (!File.Exists(xmlPath))
                        throw new Exception("Por error del SAT, el archivo no se descargó.");

                    // Leer el XML para saber la version
                    string xmlContent = File.ReadAllText(xmlPath, Encoding.UTF8);
                    // Keeps the untouched text, because IsValid rewrites the local xmlContent
                    // through ref. GetVersion and the DataSet parse in the version loaders both
                    // use that normalized copy.
                    XmlContent = xmlContent;
                    //Si el xml no es valido, no seguira procesandose y se guardara el error. 
                    if (!IsValid(ref xmlContent))
                        throw new Exception("Este documento no es valido.");

                    // Obtenemos la version de CFDI
                    string version = GetVersion(xmlContent);

                    // Si encontramos el archivo validate_schema
                    string validatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "validate_schema");
                    // A file named validate_schema in the application folder, if present, turns on
                    // on-disk schema repair for every file.
                    bool validateFileExist = File.Exists(validatePath);
                    // Reparar xml para poder importarlo
                    if (validateFileExist)
                    {
                        // Rewrites the file itself. The version loaders then deserialize their
                        // typed Comprobante from this repaired file, while their DataSet comes
                        // from the normalized string.
                        RepairXmlSchema(xmlPath, version);
                        xmlRepaired = true;
                    }

                    // GetVersion returns an empty string when no version attribute matches, which
                    // falls to the default case.
                    switch (version)
                    {
                        case "3.2":
                            LoadCFDI32(xmlPath, xmlContent);
                            break;
                        case "3.3":
                            LoadCFDI33(xmlPath, xmlContent);
                            break;
                        case "4.0":
                            LoadCFDI40(xmlPath, xmlContent);
                            break;
                        default:
                            throw new Exception("No se pudo identificar la version del xml");
                    }

                    // En este caso devolvemos el xml a su estado original
                    if (validateFileExist)
                        RestoreXmlSchema(xmlPath, XmlContent);
                }
                catch (System.OutOfMemoryException oomEx)
                {
                    // For a direct out-of-memory failure, the counter advances and the attempt
                    // becomes final once intento equals Maxintentos. The first failure makes
                    // intento 2 and retries; the second makes it 3 and stops, so this path allows
                    // two attempts.
                    vErrorMessage = oomEx.Message;
                    intento += 1;
                    if (intento == Maxintentos)
                        _controlImportacion = true;
                    else
                        _controlImportacion = false;
                }
                catch (Exception ex)
                {
                    // The version loaders and Load_gMaestra_32All each rethrow with the inner
                    // exception kept, so an out-of-memory failure during table loading sits two
                    // levels down. The check here comes before the increment: attempts 1 and 2
                    // retry, and attempt 3 is final.
                    if (ex.InnerException?.InnerException?.GetType() == typeof(System.OutOfMemoryException))
                    {
                        _controlImportacion = (intento == Maxintentos);
                        intento += 1;
                    }
                   
                    vErrorMessage = ex.Message;
                }
                finally
                {
                    // Puts the original text back even when loading failed, so a kept or moved
                    // file holds the downloaded content rather than the reordered one.
                    if (xmlRepaired)
                    {
                        RestoreXmlSchema(xmlPath, XmlContent);
                        xmlRepaired = false;
                    }
                    // When a retry is pending, the file stays where it is and nothing is logged,
                    // so the next attempt can read it again.
                    if (_controlImportacion)
                    {
                        // verificar y mover el archivo a la carpeta de erroress
                        if (File.Exists(xmlPath))
                        {
                            // An older file with the same name in the error folder is deleted
                            // first, because File.Move throws when the target exists.
                            string errorPath = Path.Combine(LoaderSettings.FolderErrorsDefault, nameFile);
                            if (File.Exists(errorPath))
                                File.Delete(errorPath);
                            //Sino tiene error tiene que borrar el archivo
                            if (string.IsNullOrEmpty(vErrorMessage) || vErrorMessage.Contains("El comprobante ya existe"))
                            {
                                //solo borramos los que estan en ok
                                if (!LoaderSettings.KeepFiles)
                                    if (File.Exists(xmlPath))
                                        File.Delete(xmlPath);
                            }
                            else
                            {
                                if (File.Exists(xmlPath))
                                    File.Move(xmlPath, errorPath);
                            }
                            // A message containing the duplicate phrase arrives with loader
                            // prefixes such as "LoadCFDI33: ". It is reduced to the bare phrase
                            // before logging.
                            if (!string.IsNullOrEmpty(vErrorMessage) && vErrorMessage.Contains("El comprobante ya existe"))
                            {
                                if (vErrorMessage.Contains("El comprobante ya existe"))
                                    vErrorMessage = string.Format("El comprobante ya existe");
                                else
                                    vErrorMessage = string.Format("{0} [{1}]", vErrorMessage, errorPath);
                            }
                        }
                        // guardar en la bitacora sea error o no sea error
                        Load_gBitacora(xmlPath, vErrorMessage);
                    }
                }
                // solo exite un caso es el marco el cual se finaliza;
                if (_controlImportacion)
                    break;
            }
        }
        
        /// <summary>
        /// For 3.3 documents, rebuilds the children of the first cfdi:Comprobante element in the
        /// order given by CfdiNodes.Schema33(), then saves over the file. Other versions are saved
        /// back with their content unchanged. Failures are rethrown to Load, whose finally block
        /// restores the file.
        /// </summary>
        private void RepairXmlSchema(string xmlPath, string version)
        {
            try
            {
                var xmlDocument = new System.Xml.XmlDocument();
                xmlDocument.Load(xmlPath);
                System.Xml.XmlNodeList xmlInvoice = xmlDocument.GetElementsByTagName("cfdi:Comprobante");
                System.Xml.XmlNode invoice = xmlInvoice[0];
                List<System.Xml.XmlNode> childNodesXML = new List<System.Xml.XmlNode>();

                foreach (System.Xml.XmlNode child in invoice.ChildNodes)
                {
                    childNodesXML.Add(child);
                }
                switch (version)
                {
                    case "3.2":
                        break;
                    case "3.3":
                        // All children are detached first. Only those whose name after the
                        // 5-character "cfdi:" prefix matches a schema entry are appended back, in
                        // schema order; children with no match are left out of the saved file.
                        childNodesXML.ForEach(x => invoice.RemoveChild(x));
                        List<CfdiNodes> starterSchema33 = CfdiNodes.Schema33();
                        foreach (CfdiNodes schemaNode in starterSchema33)
                        {
                            for (int i = 0; i < childNodesXML.Count; i++)
                            {
                                #region ciclo de reemplazo de nodos
                                if (childNodesXML[i].Name.Substring(5) == schemaNode.NodeName)
                                {
                                    if (schemaNode.NodeName.Equals("Conceptos"))
                                    {
                                        System.Xml.XmlNodeList conceptos = childNodesXML[i].ChildNodes;
                                        foreach(System.Xml.XmlNode concepto in conceptos)
                                        {
                                            System.Xml.XmlAttributeCollection xmlAtrs = concepto.Attributes;
                                            char[] cantidadComoCaracter = xmlAtrs.GetNamedItem("Cantidad").Value.ToArray();
                                            // An over-long Cantidad containing exactly one '1'
                                            // character is replaced with "1.0". For example, a
                                            // 34-character "1." followed by 32 zeros becomes
                                            // "1.0", while a long value with two '1' characters is
                                            // left alone.
                                            if (cantidadComoCaracter.Length > 30)
                                            {
                                                var countCharsOne = cantidadComoCaracter.Where(ocurrence => ocurrence.Equals('1'));
                                                if (countCharsOne.Count() == 1)
                                                    xmlAtrs.GetNamedItem("Cantidad").Value = "1.0";
                                            }
                                                
                                        }
                                    }
                                    invoice.AppendChild(childNodesXML[i]);
                                }
                                #endregion
                            }
                        }
                        Console.WriteLine();
                        
                        break;
                    case "4.0":
                        break;
                    default:
                        break;
                }
                xmlDocument.Save(xmlPath);
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Writes the original text back over the file. Write errors are swallowed, so a failed
        /// restore never surfaces as an exception.
        /// </summary>
        private void RestoreXmlSchema(string xmlPath, string xmlContent)
        {
            try
            {
                File.WriteAllText(xmlPath, xmlContent);
            }
            catch (Exception)
            {

            }
        }
        #region ParseXML
        /// <summary>
        /// Normalizes the text in place through ref, then checks that it parses into a DataSet. It
        /// either returns true or throws, with the message prefixed by "IsValid: ".
        /// </summary>
        private bool IsValid(ref string XmlContent)
        {
            try
            {
                // Replaces two multi-character sequences with ü and Ü.
                XmlContent = XmlContent.Replace("Ã¼", "ü").Replace("Ãœ", "Ü");
                // A single pass, not repeated until stable: four spaces become two, and three also
                // become two.
                XmlContent = XmlContent.Replace("  "," ");
                #region agregar espacios para NoPedimento
                // For every NumeroPedimento attribute, IndexPed points at the value's second
                // character, and spaces are inserted at value offsets 3, 7 and 13 of the growing
                // string, so "123456789012345" becomes "123 456 78901 2345". The next search
                // starts at IndexPed, past the match just handled, so the loop ends.
                int IndexPed = 0;
                while (true)
                {
                    if (XmlContent.IndexOf("NumeroPedimento=\"", IndexPed) == -1)
                    {
                        break;
                    }
                    else
                    {
                        IndexPed = XmlContent.IndexOf("NumeroPedimento=\"", IndexPed) + 18;
                        XmlContent = XmlContent.Insert(IndexPed + 2, " ");
                        XmlContent = XmlContent.Insert(IndexPed + 6, " ");
                        XmlContent = XmlContent.Insert(IndexPed + 12, " ");
                    }
                }
                #endregion

                // The text of a download-limit page counts as a failure and is reported instead of
                // parsed.
                if (XmlContent.Contains("Ya no puedes descargar más documentos. Por seguridad únicamente se permite descargar un máximo de 2,000 archivos por día."))
                    throw new Exception("Limite de 2000 xml's diaros alcanzado.");

                #region Eliminar nodos

                RemoveAddendaNode(ref XmlContent);

                RemoveComplementosNode(ref XmlContent);
                #endregion

                System.IO.StringReader readXML = new System.IO.StringReader(XmlContent);
                System.Data.DataSet dataSetXML = new System.Data.DataSet();
                // DataSetCounter is not reset here, so suffixes added during this check keep
                // counting until the version loader sets it back to 0.
                dataSetXML.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXML.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXML.ReadXml(readXML);
                    // A document with a Receptor table but no Emisor table is rejected; one
                    // lacking both still passes this check.
                    if (!dataSetXML.Tables.Contains("Emisor"))
                        if (dataSetXML.Tables.Contains("Receptor"))
                            throw new Exception("Este documento no es valido.");
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("IsValid: " + ex.Message);
            }
        }
        /// <summary>
        /// Removes the Addenda found by GetAddendaNode and writes the whole document back into
        /// xmlContent. Without an Addenda the string is left as it was, and blank input throws.
        /// </summary>
        private static void RemoveAddendaNode(ref string xmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(xmlContent))
                    throw new Exception("El comprobante no tiene Contenido.");

                System.Xml.XmlNode auxNode = GetAddendaNode(xmlContent);
                if (auxNode != null)
                {
                    System.Xml.XmlNode parentNode = auxNode.ParentNode;
                    System.Xml.XmlDocument document = parentNode.OwnerDocument;
                    parentNode.RemoveChild(auxNode);

                    StringWriter writer = new System.IO.StringWriter();
                    System.Xml.XmlWriter xWriter = new System.Xml.XmlTextWriter(writer);
                    document.WriteTo(xWriter);
                    xmlContent = writer.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveAddendaNode: " + ex.Message);
            }
        }
        /// <summary>
        /// Each direct child of the root element is checked. The first one whose name contains
        /// "Addenda" and that has children is returned; deeper Addenda elements are not searched.
        /// </summary>
        private static System.Xml.XmlNode GetAddendaNode(string XmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(XmlContent))
                    throw new Exception("No recibí los parámetros necesarios para ejecutar esta función.");

                System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                try
                {
                    xmlDocument.LoadXml(XmlContent);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error al cargar el XML: " + ex.Message);
                }
            

                if (xmlDocument != null && xmlDocument.DocumentElement != null)
                {
                    System.Xml.XmlNode xmlRoot = xmlDocument.DocumentElement;
                    if (xmlRoot != null && xmlRoot.ChildNodes != null && xmlRoot.ChildNodes.Count > 0)
                    {
                        foreach (System.Xml.XmlNode iNode in xmlRoot.ChildNodes)
                        {
                            if (iNode.Name.Contains("Addenda"))
                            {
                                if (iNode.HasChildNodes)
                                    return iNode;
                            }
                               
                        }
                    }
                    else
                    {
                        // Reached when the root element has no child nodes.
                        throw new Exception("El XML no es válido.");
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetAddendaNode: " + ex.Message);
            }
        }
        /// <summary>
        /// Strips cfdi:Complemento children other than the timbre, payment and local-tax ones, then
        /// writes the document back into xmlContent. Names are compared upper-cased with Contains,
        /// so any name containing "PAGOS" or "TIMBREFISCALDIGITAL" is kept whatever its prefix. It
        /// returns true or throws.
        /// </summary>
        private static bool RemoveComplementosNode(ref string xmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(xmlContent))
                    throw new Exception("No recibí todos los parámetros para ejecutar esta función.");

                System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                xmlDocument.LoadXml(xmlContent);
                System.Xml.XmlNode xmlRoot = xmlDocument.DocumentElement;

                if (xmlRoot == null)
                    throw new Exception("El XML no es válido.");
                
                foreach (System.Xml.XmlNode iNode in xmlRoot.ChildNodes)
                {
                    if (iNode.Name.ToString().Contains("cfdi:Complemento"))
                    {
                        if (iNode.HasChildNodes)
                        {
                            // remover nodos hijos de complemento
                            List<System.Xml.XmlNode> xComplementosNode = new List<System.Xml.XmlNode>();
                            // Children to drop are collected here and removed only after this
                            // loop, not while ChildNodes is being enumerated.
                            foreach (System.Xml.XmlNode iComplemento in iNode.ChildNodes)
                            {
                                // Once a nomina or nomina12 complement is found, the method
                                // returns at once. Nothing is removed and xmlContent is not
                                // rewritten, so payroll documents keep all their complements.
                                if (iComplemento.Name.ToString().ToUpper().Contains("nomina:Nomina".ToUpper()) || iComplemento.Name.ToString().ToUpper().Contains("nomina12:Nomina".ToUpper()))
                                {
                                    //Existe Nomina
                                    return true;
                                }
                                else if (iComplemento.Name.ToString().ToUpper().Contains("tfd:TimbreFiscalDigital".ToUpper()) || iComplemento.Name.ToString().ToUpper().Contains("TimbreFiscalDigital".ToUpper()) || iComplemento.Name.ToString().ToUpper().Contains("pagos10:Pagos".ToUpper()) || iComplemento.Name.ToString().ToUpper().Contains("Pagos".ToUpper()))
                                {
                                    //No se elimina nodo
                                }
                                else if (iComplemento.Name.ToString().ToUpper().Contains("implocal:ImpuestosLocales".ToUpper()) || iComplemento.Name.ToString().ToUpper().Contains("ImpuestosLocales".ToUpper()))
                                {
                                    //Este nodo se importará.
                                }
                                else
                                    xComplementosNode.Add(iComplemento);
                            }
                            //Se eliminan nodos mencionados
                            xComplementosNode.ForEach(x => iNode.RemoveChild(x));
                        }
                    }

                    if (iNode.Name.ToString().Contains("cfdi:Conceptos"))
                    {
                        if (iNode.HasChildNodes)
                        {
                            foreach (System.Xml.XmlNode iConceptos in iNode.ChildNodes)
                            {
                                if (iConceptos.Name.ToString().ToUpper().Contains("cfdi: Concepto".ToUpper()))
                                {
                                    foreach (System.Xml.XmlNode iComplementoConcepto in iConceptos.ChildNodes)
                                    {
                                        if (iComplementoConcepto.Name.ToString().ToUpper().Contains("cfdi:ComplementoConcepto".ToUpper()) || iComplementoConcepto.Name.ToString().ToUpper().Contains("ComplementoConcepto".ToUpper()))
                                        {
                                            iConceptos.RemoveChild(iComplementoConcepto);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                StringWriter writer = new System.IO.StringWriter();
                System.Xml.XmlWriter xWriter = new System.Xml.XmlTextWriter(writer);
                xmlDocument.WriteTo(xWriter);
                xmlContent = writer.ToString();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveComplementosNode: " + ex.Message);
            }
        }
        #endregion

        // This is a DataSet's Collection Method Implementation for the DataSet
        private void Tables_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            // Runs before each table is added. A table whose prefix is "terceros" gets the counter
            // appended, so the first becomes Name0 and the next Name1.
            DataTable tableX = (DataTable)e.Element;
            if (tableX.Prefix.Equals("terceros"))
            {
                tableX.TableName = tableX.TableName + this.DataSetCounter.ToString();
                this.DataSetCounter++;
            }
        }

        /// <summary>
        /// Runs after each relation is added. When its child table is PorCuentadeTerceros, the
        /// table and the relation both get the current counter as a suffix, e.g.
        /// PorCuentadeTerceros0, and the counter moves on; it is shared with the table handler.
        /// </summary>
        private void Relations_CollectionChanged(object sender, EventArgs e)
        {
            CollectionChangeEventArgs args = (CollectionChangeEventArgs)e;
            DataRelation row = (DataRelation)args.Element;
            if (row.ChildTable.TableName.Equals("PorCuentadeTerceros"))
            {
                row.ChildTable.TableName = row.ChildTable.TableName + this.DataSetCounter.ToString();
                row.RelationName = row.RelationName + this.DataSetCounter.ToString();
                this.DataSetCounter++;
            }
        }

        // This is a Type validation for documents
        private string GetVersion(string XmlContent)
        {
            // A plain substring search over the whole text in three fixed spellings. 3.2 is tested
            // first, then 3.3, then 4.0, so the first version found in that order wins wherever
            // the attribute sits.
            string result = string.Empty;

            if (XmlContent.Contains("VERSION=\"3.2\"")) return "3.2";
            if (XmlContent.Contains("Version=\"3.2\"")) return "3.2";
            if (XmlContent.Contains("version=\"3.2\"")) return "3.2";

            if (XmlContent.Contains("VERSION=\"3.3\"")) return "3.3";
            if (XmlContent.Contains("Version=\"3.3\"")) return "3.3";
            if (XmlContent.Contains("version=\"3.3\"")) return "3.3";

            if (XmlContent.Contains("VERSION=\"4.0\"")) return "4.0";
            if (XmlContent.Contains("Version=\"4.0\"")) return "4.0";
            if (XmlContent.Contains("version=\"4.0\"")) return "4.0";

            return result;
        }

        // Maneja el error al momento de la importación
        private void Load_FailImport(string UUID, string Path, string Content, string Message)
        {
            try
            {
                // NUM_DOC is numbered from 1 within FailImportXml: with 2 rows already present,
                // the new row gets 3.
                int indexDataRow = data.Tables["FailImportXml"].Rows.Count + 1;
                DataRow drowFailImport = data.Tables["FailImportXml"].NewRow();
                drowFailImport["CVE_ENC"] = 0;
                drowFailImport["CVE_BLOQ"] = DBNull.Value;
                drowFailImport["FHA_ALTA"] = DateTime.Now;
                drowFailImport["FHA_CAMBIO"] = DBNull.Value;
                drowFailImport["USUARIO"] = gUsuario.Login;
                drowFailImport["ULTIMOUSR"] = DBNull.Value;
                drowFailImport["ACTUALIZADO"] = DBNull.Value;

                drowFailImport["NUMDOCPADRE"] = 0;
                drowFailImport["BLQPADRE"] = 0;
                drowFailImport["CONT_ENC"] = 1;

                drowFailImport["NUM_DOC"] = indexDataRow;
                drowFailImport["UUID"] = UUID;
                drowFailImport["Path"] = Path;
                drowFailImport["Content"] = Content;
                drowFailImport["ErrorMessage"] = Message;

                drowFailImport.Table.Rows.Add(drowFailImport);
            }
            catch (Exception ex)
            {
                throw new Exception("Load_FailImport: " + ex.Message);
            }
        }
        #region CFDI 3.2
        /// <summary>
        /// Parses the normalized string into a fresh DataSet after resetting the rename counter,
        /// and reads the UUID from the first TimbreFiscalDigital row. If CanContinueByUUID refuses,
        /// it stops with the duplicate message; otherwise it deserializes the typed 3.2 Comprobante
        /// from the file on disk and fills the tables.
        /// </summary>
        private void LoadCFDI32(string xmlPath, string xmlContent)
        {
            try
            {
                System.Data.DataSet dataSetXml = new System.Data.DataSet();
                DataSetCounter = 0;
                dataSetXml.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                System.IO.StringReader readXML = new System.IO.StringReader(xmlContent);
                dataSetXml.ReadXml(readXML);
                UUIDActive = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                if (!CanContinueByUUID(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString()))
                    throw new Exception(string.Format("El comprobante ya existe"));

                CFDlibSerializer.Entities.Cfd32.Comprobante cfdi32Xml = CFDlibSerializer.Entities.Cfd32.Comprobante.LoadFromFile(xmlPath);

                Load_gMaestra_32All(dataSetXml, cfdi32Xml, xmlContent, xmlPath);
            }
            catch (Exception ex)
            {

                // The caught exception stays as InnerException, and Load relies on this nesting to
                // detect an out-of-memory failure.
                throw new Exception("LoadCFDI32: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Looks up the UUID through LoaderQuerys; an id above 0 means the document is already
        /// stored. With Overwrite on, the pair (id, UUID) is added to dtUUIDsExistentes and loading
        /// continues. Otherwise it returns false, and the caller raises the duplicate message,
        /// which Load handles like a success when deciding the file's fate.
        /// </summary>
        private bool CanContinueByUUID(string UUID)
        {
            try
            {
                bool _continue = false;

                int IdComprobante = LoaderQuerys.GetIdByUUID(UUID);
                if (IdComprobante > 0)
                {
                    // El comprobante existe.
                    if (LoaderSettings.Overwrite)
                    {
                        //si se sobreescribira
                        _continue = true;
                        DataRow row = this.dtUUIDsExistentes.NewRow();
                        row["NUM_DOC"] = IdComprobante;
                        row["UUID"] = UUID;
                        this.dtUUIDsExistentes.Rows.Add(row);
                    }
                    else
                    {
                        //no se sobreescribira
                        _continue = false;
                    }
                }
                else
                {
                    // El comprobante no existe -> Continuamos.
                    _continue = true;
                }
                return _continue;
            }
            catch (Exception ex)
            {
                // Rethrows with the message only, so the caught exception is not kept as inner.
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }
        #endregion

        #region CFDI 3.3
        /// <summary>
        /// Same flow as LoadCFDI32 for 3.3. The typed object comes from
        /// Cfd33.Comprobante.LoadFromFile on the file, which may be the reordered one.
        /// </summary>
        private void LoadCFDI33(string xmlPath, string xmlContent)
        {
            try
            {
                System.Data.DataSet dataSetXml33 = new System.Data.DataSet();
                DataSetCounter = 0;
                dataSetXml33.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml33.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXml33.ReadXml(new System.IO.StringReader(xmlContent));
                string uuid33 = dataSetXml33.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                UUIDActive = uuid33;

                if (!CanContinueByUUID(dataSetXml33.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString()))
                    throw new Exception("El comprobante ya existe");

                CFDlibSerializer.Entities.Cfd33.Comprobante cfdi33Xml = CFDlibSerializer.Entities.Cfd33.Comprobante.LoadFromFile(xmlPath);

                Load_gMaestra_33All(dataSetXml33, cfdi33Xml, xmlContent, xmlPath);
            }
            catch (Exception ex)
            {
                throw new Exception("LoadCFDI33: " + ex.Message, ex);
            }
        }
        #endregion

        #region CFDI 4.0
        /// <summary>
        /// Same flow for 4.0. The typed object comes from V40.DeserializeFromFile and replaces the
        /// empty instance created just before it.
        /// </summary>
        private void LoadCFDI40(string xmlPath, string xmlContent)
        {
            try
            {
                System.Data.DataSet dataSetXml40 = new System.Data.DataSet();
                DataSetCounter = 0;
                dataSetXml40.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml40.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXml40.ReadXml(new System.IO.StringReader(xmlContent));
                string uuid40 = dataSetXml40.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                UUIDActive = uuid40;

                if (!CanContinueByUUID(dataSetXml40.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString()))
                    throw new Exception("El comprobante ya existe");

                CFDlibSerializer.Entities.Cfd40.Comprobante cfdi40Xml = new CFDlibSerializer.Entities.Cfd40.Comprobante();
                cfdi40Xml = V40.DeserializeFromFile(xmlPath);

                Load_gMaestra_40All(dataSetXml40, cfdi40Xml, xmlContent, xmlPath);
            }
            catch (Exception ex)
            {
                throw new Exception("LoadCFDI40: " + ex.Message, ex);
            }
        }
        #endregion

        
        /// <summary>
        /// Fills the tables for one 3.2 document in a fixed order. countData, returned by
        /// Load_gMaestra_32, is the key passed to later steps, and countTBLEnc from the header step
        /// feeds the detail and receipt steps. countHead rises after each step to record how far
        /// loading got.
        /// </summary>
        private void Load_gMaestra_32All(DataSet dataSetXml, CFDlibSerializer.Entities.Cfd32.Comprobante cfdi32, string xmlcadena, string xmlPath)
        {
            int countData = 0;
            int countTBLEnc = 0;
            int countHead = 0;
            try
            {
                countData = 0;
                countTBLEnc = 0;
                countHead = 0;
                
                countData = Load_gMaestra_32(cfdi32, dataSetXml, xmlcadena);
                countHead = 1;

                countTBLEnc = Load_gComprobanteEnc_32(cfdi32, dataSetXml, countData);
                countHead = 3;

                Load_gComprobanteDet_32(cfdi32, countTBLEnc);
                countHead = 4;

                LoadImpuestos32(cfdi32, countData);
                countHead = 5;
                
                Load_Addenda_32_33_40(xmlPath, countData);
                countHead = 6;
                
                Load_ValesDeDespensa_32_33_40(xmlPath, countData);
                countHead = 7;
                
                Load_ComplementosComercioExterior_32(cfdi32, countData);
                countHead = 8;
                
                Load_gRecibos_32_33_40(xmlPath, cfdi32, null, null, countData, countTBLEnc, dataSetXml);
                countHead = 11;

                LoadImpuestoLocales(cfdi32.Complemento.Any.ToList(), countData);
                countHead = 13;

                // Origen of the last gMaestra row goes to each enabled catalog loader. These flags
                // are the same ones BookAdditional used to register the catalogs.
                string _origenVF = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();
                if (LoaderSettings.Clients)
                    Load_eClient_32(cfdi32, _origenVF);
                if (LoaderSettings.Suppliers)
                    Load_eSupplier_32(cfdi32, _origenVF);
                if (LoaderSettings.Employees)
                    Load_eEmployee_32(dataSetXml, cfdi32, _origenVF);
                if (LoaderSettings.Products)
                    Load_eProduct_32(cfdi32, _origenVF);
                if (LoaderSettings.ProductSuppliers)
                    Load_eProductSupplier_32(cfdi32, _origenVF);
                if (LoaderSettings.ProductEmployees)
                    Load_eEmployeeConcept_32(dataSetXml, cfdi32, _origenVF);
            }
            catch (Exception ex)
            {
                // On failure, the counts and the stage marker go to RemoveRowTablesBulk before the
                // rethrow. The inner exception is kept, which the out-of-memory check in Load
                // needs.
                RemoveRowTablesBulk(countData, countTBLEnc, countHead, false);
                throw new Exception("Load_gMaestra_32All: " + ex.Message, ex);
            }
        }
        #endregion
    }
}
