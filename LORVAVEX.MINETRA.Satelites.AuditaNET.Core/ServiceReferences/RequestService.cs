/*
 * Each public method sends an XmlDocument to the server as a SOAP document call and returns the
 * first result as text. The call's action is the tempuri namespace followed by the method name.
 * Call does this for the one-argument methods; SavePackageBackSAT also sends the file bytes, and
 * GetFilePackageBackSAT returns bytes and carries ErrorMssg both ways.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.RequestService
{
    /// <summary>
    /// Client of the central AuditaNET server's request service (requests, downloads and package backups
    /// kept centrally). Each call sends an Operation document and answers a Response document as text.
    /// The address is the appSettings key "RequestService".
    /// </summary>
    [WebServiceBinding(Name = "ServiceSoap", Namespace = Ns)]
    public class Service : SoapHttpClientProtocol
    {
        private const string Ns = "http://tempuri.org/";

        /// <summary>
        /// The address is read once per instance; a missing key leaves Url null.
        /// </summary>
        public Service() { Url = ConfigurationManager.AppSettings["RequestService"]; }

        /// <summary>
        /// Invoke finds the method it describes by name, so method must match a method of this
        /// class carrying SoapDocumentMethod; element 0 of the result array is the return value.
        /// </summary>
        private string Call(string method, XmlDocument xd) { return (string)Invoke(method, new object[] { xd })[0]; }

        [SoapDocumentMethod(Ns + "ExistRequestSAT")] public string ExistRequestSAT(XmlDocument xd) { return Call("ExistRequestSAT", xd); }
        [SoapDocumentMethod(Ns + "GetRequestSAT")] public string GetRequestSAT(XmlDocument xd) { return Call("GetRequestSAT", xd); }
        [SoapDocumentMethod(Ns + "GetDownloadSAT")] public string GetDownloadSAT(XmlDocument xd) { return Call("GetDownloadSAT", xd); }
        [SoapDocumentMethod(Ns + "GetClientSAT")] public string GetClientSAT(XmlDocument xd) { return Call("GetClientSAT", xd); }
        [SoapDocumentMethod(Ns + "GetPackageBackSAT")] public string GetPackageBackSAT(XmlDocument xd) { return Call("GetPackageBackSAT", xd); }
        [SoapDocumentMethod(Ns + "SaveRequestSAT")] public string SaveRequestSAT(XmlDocument xd) { return Call("SaveRequestSAT", xd); }
        [SoapDocumentMethod(Ns + "SaveDownloadSAT")] public string SaveDownloadSAT(XmlDocument xd) { return Call("SaveDownloadSAT", xd); }
        [SoapDocumentMethod(Ns + "SaveRecordPackageSAT")] public string SaveRecordPackageSAT(XmlDocument xd) { return Call("SaveRecordPackageSAT", xd); }
        [SoapDocumentMethod(Ns + "UpdateRequestSAT")] public string UpdateRequestSAT(XmlDocument xd) { return Call("UpdateRequestSAT", xd); }
        [SoapDocumentMethod(Ns + "FindDownloadsSAT")] public string FindDownloadsSAT(XmlDocument xd) { return Call("FindDownloadsSAT", xd); }

        [SoapDocumentMethod(Ns + "SavePackageBackSAT")]
        public string SavePackageBackSAT(XmlDocument xd, byte[] contentFile) { return (string)Invoke("SavePackageBackSAT", new object[] { xd, contentFile })[0]; }

        /// <summary>The package file kept on the server; ErrorMssg comes back from the server.</summary>
        [SoapDocumentMethod(Ns + "GetFilePackageBackSAT")]
        public byte[] GetFilePackageBackSAT(XmlDocument xd, ref string ErrorMssg)
        {
            // Element 0 holds the return value and element 1 the new value of the ref parameter.
            object[] r = Invoke("GetFilePackageBackSAT", new object[] { xd, ErrorMssg });
            // Whatever the caller passed in is replaced by the server's message.
            ErrorMssg = (string)r[1];
            return (byte[])r[0];
        }
    }
}
