/*
 * Wraps a remote request service whose operations each take an XML request envelope and answer
 * with an XML response string. CreateXML_Call builds the envelope, with every value passed through
 * EncryptContent. A wrapper such as UpdateRequestSAT converts it with GetXmlDocument, sends it and
 * parses the reply. GetValueAttrib then walks Response/Answer/Result to read and decrypt a single
 * attribute. The constructor loads proxy settings once per instance, and every wrapper applies
 * them to a fresh Service object. The higher-level helpers such as GetRequestIdOnServer chain
 * these steps for the Solicitud, Cliente and RespaldoPaquete tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net;
using System.Xml.Linq;
using System.Xml;
using System.ServiceModel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.RequestService;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess {
    using Service = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.RequestService.Service;
    public class CLS_RequestService {
        /// <summary>
        /// When null, the Service objects keep their own default proxy handling; set only by
        /// SetProxy or by a caller after construction.
        /// </summary>
        public WebProxy Proxy { get; set; }
        public CLS_RequestService() {
            // An auto-property with no initializer is always null here, so SetProxy runs for every
            // new instance and reads the client configuration each time.
            if (Proxy == null)
                SetProxy();
        }
        public XDocument ExistRequestSAT(XDocument xd) {
            string result = string.Empty;
            // Each call creates and disposes its own Service, so no connection state is shared
            // between calls or instances.
            using (Service service = new Service()) {
                // The same fixed User-Agent header is set in every wrapper below; changing it
                // means changing each copy.
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.ExistRequestSAT(GetXmlDocument(xd));
            }
            // XDocument.Parse throws if the service returns a null, empty or malformed string, so
            // callers see an exception rather than an empty document.
            return XDocument.Parse(result);
        }
        public XDocument GetRequestSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.GetRequestSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument GetDownloadSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.GetDownloadSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument GetClientSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.GetClientSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument GetPackageBackSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.GetPackageBackSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        /// <summary>
        /// Unlike the other wrappers, this returns the raw bytes without parsing, and the ref error
        /// message is handed straight through to the service call.
        /// </summary>
        public byte[] GetFilePackageBackSAT(XDocument xd, ref string ErrorMssg) {
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                return service.GetFilePackageBackSAT(GetXmlDocument(xd), ref ErrorMssg);
            }
        }
        public XDocument SaveRequestSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.SaveRequestSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument SaveDownloadSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.SaveDownloadSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument SaveRecordPackageSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.SaveRecordPackageSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        /// <summary>
        /// The file bytes travel as a separate argument beside the XML envelope, not inside it.
        /// </summary>
        public XDocument SavePackageBackSAT(XDocument xd, byte[] contentFile) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.SavePackageBackSAT(GetXmlDocument(xd), contentFile);
            }
            return XDocument.Parse(result);
        }
        public XDocument UpdateRequestSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.UpdateRequestSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        public XDocument FindDownloadsSAT(XDocument xd) {
            string result = string.Empty;
            using (Service service = new Service()) {
                service.UserAgent = "Apache-HttpClient/4.1.1 (java 1.5)";
                if (Proxy != null)
                    service.Proxy = Proxy;
                result = service.FindDownloadsSAT(GetXmlDocument(xd));
            }
            return XDocument.Parse(result);
        }
        /// <summary>
        /// The first name in tree selects the root element, the middle names select nested child
        /// elements, and the last name is read as an attribute of the element reached. For {
        /// "Response", "Answer", "Result", "Value" } it reads the Value attribute of
        /// /Response/Answer/Result.
        /// </summary>
        public string GetValueAttrib(XDocument XD, params string[] tree) {
            string Value = string.Empty; XElement subXelement = null; int level = 0;
            foreach (string str in tree) {
                if (level == 0) subXelement = XD.Element(str);
                else if (level == tree.Length - 1) {
                    // A missing attribute returns an empty string directly, without going through
                    // DecryptContent.
                    if (subXelement.Attributes(str).Count() == 0) return string.Empty;
                    Value = subXelement.Attribute(str).Value;
                }
                else subXelement = subXelement.Element(str);
                level++;
                // Checked after every step, so a missing element anywhere along the path ends the
                // walk with an empty string instead of a NullReferenceException on the next step.
                if (subXelement == null) return string.Empty;
            }
            // Response attributes are expected to be encrypted the same way CreateXML_Call
            // encrypts request values.
            return DecryptContent(Value);
        }
        /// <summary>
        /// Builds Operation &gt; Access (Login with User and Password, Sign with UserMinetra, Date,
        /// LicenseId and ProjectId), Configuration &gt; Table with Name, and Entities &gt; Entity
        /// with one attribute per DataEntity pair. Every attribute value is encrypted; attribute
        /// names stay in plain text.
        /// </summary>
        public XDocument CreateXML_Call(string TableName, Dictionary<string, string> DataEntity) {
            string User = EncryptContent(CLS_Encryption.AES256_Decrypt("<ENCRYPTED_SERVICE_USER>"));
            string Pass = EncryptContent(CLS_Encryption.AES256_Decrypt("<ENCRYPTED_SERVICE_PASSWORD>"));
            string UserMinetra = EncryptContent(CLS_Encryption.AES256_Decrypt(""));
            // H gives the hour without a leading zero in 24-hour form, so 9:05:03 in the morning
            // becomes "9:05:03" and 21:05:03 becomes "21:05:03".
            string Date = EncryptContent(DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"));
            string LicenseId = EncryptContent(LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseCode);
            string ProjectId = EncryptContent(LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);

            XDocument xdocument = new XDocument(
                new XDeclaration("1.0", "UTF-8", null));

            XElement Operation = new XElement("Operation");

            XElement AccessElement = new XElement("Access");
            XElement LoginElement = new XElement("Login"); XAttribute UserElement = new XAttribute("User", User); XAttribute PassElement = new XAttribute("Password", Pass);
            LoginElement.Add(UserElement, PassElement);

            XElement SignElement = new XElement("Sign");
            XAttribute UserMinetraElement = new XAttribute("UserMinetra", UserMinetra);
            XAttribute DateElement = new XAttribute("Date", Date);
            XAttribute LicenseIdElement = new XAttribute("LicenseId", LicenseId);
            XAttribute ProjectIdElement = new XAttribute("ProjectId", ProjectId);
            SignElement.Add(UserMinetraElement, DateElement, LicenseIdElement, ProjectIdElement);

            AccessElement.Add(LoginElement, SignElement);

            XElement ConfigurationElement = new XElement("Configuration");
            XElement TableElement = new XElement("Table");
            XAttribute NameTableElement = new XAttribute("Name", EncryptContent(TableName));

            TableElement.Add(NameTableElement);
            ConfigurationElement.Add(TableElement);

            XElement EntitiesElement = new XElement("Entities");
            XElement EntityElement = new XElement("Entity");
            // Sized from the dictionary's key count so the loop below fills each slot exactly
            // once.
            XAttribute[] DataAttribute = new XAttribute[DataEntity.Keys.Count];

            // Dictionary keys become XML attribute names, so each key must be a valid XML name or
            // the XAttribute constructor throws.
            int i = 0; foreach (KeyValuePair<string, string> item in DataEntity) DataAttribute[i++] = new XAttribute(item.Key, EncryptContent(item.Value));

            EntityElement.Add(DataAttribute);
            EntitiesElement.Add(EntityElement);

            Operation.Add(AccessElement, ConfigurationElement, EntitiesElement);

            xdocument.Add(Operation);

            return xdocument;
        }
        /// <summary>
        /// Converts an XDocument into the XmlDocument type that the Service methods accept.
        /// </summary>
        public static XmlDocument GetXmlDocument(XDocument document) {
            using (var xmlReader = document.CreateReader()) {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(xmlReader);

                // The declaration is copied across and inserted as the first node, so the
                // converted document keeps the same version, encoding and standalone values as the
                // source.
                if (document.Declaration != null) {
                    var xmlDeclaration = xmlDocument.CreateXmlDeclaration(document.Declaration.Version, document.Declaration.Encoding, document.Declaration.Standalone);
                    xmlDocument.InsertBefore(xmlDeclaration, xmlDocument.FirstChild);
                }

                return xmlDocument;
            }
        }
        public static string DecryptContent(string content) {
            return CLS_Encryption.Decrypt(content);
        }
        public static string EncryptContent(string content) {
            return CLS_Encryption.Encrypt(content);
        }
        public byte[] GetDataFile(string FileName) {
            return CLS_FileAccess.GetFileAsByteArray(FileName);
        }
        public void CreateFile(string FileName, byte[] Content) {
            CLS_FileAccess.WriteFile(FileName, Content);
        }
        /// <summary>
        /// Takes two round trips. GetRequestIdOnServer first maps the request's IdSolicitud to the
        /// server row Id, then UpdateRequestSAT writes StatusSAT for that Id.
        /// </summary>
        public bool UpdateStatusRequestOnServer(CLS_SolicitudInfo SATWSSolicitudInfo, string _Estatus) {
            try {
                Dictionary<string, string> DataEntity = new Dictionary<string, string>();
                DataEntity.Add("StatusSAT", _Estatus);
                // An exception from the Id lookup is caught below, so a failed lookup also ends in
                // false.
                DataEntity.Add("Id", GetRequestIdOnServer(SATWSSolicitudInfo).ToString());

                CLS_RequestService Servicio = new CLS_RequestService();
                XDocument xd = Servicio.CreateXML_Call("Solicitud", DataEntity);
                XDocument Entrada = Servicio.UpdateRequestSAT(xd);
                string ValueResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Value" });
                string MessageResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Message" });
                string CommentsResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Comments" });
                // A non-empty Comments attribute is the server's error report; throwing it lands
                // in the catch below and yields false.
                if(!string.IsNullOrEmpty(CommentsResult))
                    throw new Exception(CommentsResult);

                // A positive Value means the update succeeded. A Value that is not an integer
                // throws a FormatException, which the catch also turns into false.
                return Convert.ToInt32(ValueResult) > 0;
            }
            catch(Exception) {
                return false;
            }
        }
        /// <summary>
        /// Looks the request up by IdRequestSAT in the Solicitud table and returns the integer in
        /// Result/Value. Unlike UpdateStatusRequestOnServer, it lets every exception reach the
        /// caller, including a FormatException when Value is not numeric.
        /// </summary>
        public int GetRequestIdOnServer(CLS_SolicitudInfo SATWSSolicitudInfo) {
            try {
                Dictionary<string, string> DataEntity = new Dictionary<string, string>();
                DataEntity.Add("IdRequestSAT", SATWSSolicitudInfo.IdSolicitud);
                CLS_RequestService Servicio = new CLS_RequestService();
                XDocument xd = Servicio.CreateXML_Call("Solicitud", DataEntity);
                XDocument Entrada = Servicio.GetRequestSAT(xd);
                string ValueResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Value" });

                return Convert.ToInt32(ValueResult);
            }
            catch(Exception error) {
                throw error;
            }
        }
        /// <summary>
        /// Queries the Cliente table for the given RFC with AllowBackup set to "true" and treats a
        /// positive Value as permission.
        /// </summary>
        public static bool CanBackupOnServer(string RFC) {
            try {
                Dictionary<string, string> DataEntity = new Dictionary<string, string>();
                DataEntity.Add("RFC", RFC);
                DataEntity.Add("AllowBackup", "true");
                string Result = string.Empty;

                CLS_RequestService Servicio = new CLS_RequestService();
                XDocument xd = Servicio.CreateXML_Call("Cliente", DataEntity);
                XDocument Entrada = Servicio.GetClientSAT(xd);
                string ValueResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Value" });
                string CommentsResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Comments" });
                // A Comments attribute becomes an exception that propagates to the caller, unlike
                // UpdateStatusRequestOnServer, which returns false.
                if(!string.IsNullOrEmpty(CommentsResult))
                    throw new Exception(CommentsResult);

                return Convert.ToInt32(ValueResult) > 0;
            }
            catch(Exception error) {
                throw error;
            }
        }
        /// <summary>
        /// Queries the RespaldoPaquete table by IdPackageSAT through GetPackageBackSAT; a positive
        /// Value means the package is already stored.
        /// </summary>
        public static bool ExistPackageOnServer(string PackageId) {
            try {
                Dictionary<string, string> DataEntity = new Dictionary<string, string>();
                DataEntity.Add("IdPackageSAT", PackageId);
                string Result = string.Empty;

                CLS_RequestService Servicio = new CLS_RequestService();
                XDocument xd = Servicio.CreateXML_Call("RespaldoPaquete", DataEntity);
                XDocument Entrada = Servicio.GetPackageBackSAT(xd);
                string ValueResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Value" });
                string CommentsResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Comments" });
                // As in the other lookups, server-side errors arrive in Comments and are raised to
                // the caller.
                if(!string.IsNullOrEmpty(CommentsResult))
                    throw new Exception(CommentsResult);

                return Convert.ToInt32(ValueResult) > 0;
            }
            catch(Exception error) {
                throw error;
            }
        }
        /// <summary>
        /// Same Cliente query shape as CanBackupOnServer, but filters on AllowAnalysis instead of
        /// AllowBackup.
        /// </summary>
        public static bool CanUseAnalysisByWS(string RFC) {
            try {
                Dictionary<string, string> DataEntity = new Dictionary<string, string>();
                DataEntity.Add("RFC", RFC);
                DataEntity.Add("AllowAnalysis", "true");
                string Result = string.Empty;

                CLS_RequestService Servicio = new CLS_RequestService();
                XDocument xd = Servicio.CreateXML_Call("Cliente", DataEntity);
                XDocument Entrada = Servicio.GetClientSAT(xd);
                string ValueResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Value" });
                string CommentsResult = Servicio.GetValueAttrib(Entrada, new string[] { "Response", "Answer", "Result", "Comments" });
                if(!string.IsNullOrEmpty(CommentsResult))
                    throw new Exception(CommentsResult);

                return Convert.ToInt32(ValueResult) > 0;
            }
            catch(Exception error) {
                throw error;
            }
        }
        /// <summary>
        /// Configures a proxy only when a configuration exists and names a proxy server; otherwise
        /// Proxy stays null and the wrappers leave the Service proxy untouched.
        /// </summary>
        private void SetProxy() {
            CLS_EstuderConfigurationInfo configSettings = new CLS_ClientConfiguration().GetConfig();
            if(configSettings != null) {
                if(!string.IsNullOrEmpty(configSettings.ProxyServer)) {
                    // Login, password and domain are taken together from the same configuration
                    // record as the server and port.
                    var prxCredential = new NetworkCredential(configSettings.ProxyLogin, configSettings.ProxyPass, configSettings.ProxyDomain);
                    Proxy = new WebProxy(configSettings.ProxyServer, configSettings.ProxyPort);
                    Proxy.Credentials = prxCredential;
                }
            }
        }
    }
}
