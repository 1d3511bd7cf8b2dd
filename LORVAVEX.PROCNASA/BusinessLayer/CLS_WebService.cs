/*
 * Invoke writes a caller-built SOAP envelope as UTF-8 to a POST request and reads the whole reply.
 * It returns both the sent envelope and the reply parsed as XDocument. When the caller supplies
 * its own HttpWebRequest, that request's method, content type and headers are used as they are,
 * and no SOAPAction header is added.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService
{
    /// <summary>Posts a prepared SOAP envelope over HTTP and returns the request and response documents.</summary>
    public class SOAP
    {
        public string Url { get; }
        public SOAP(string url) { Url = url; }

        public class WsRequestInfo
        {
            public string SoapAction { get; set; }
            public string MethodName { get; set; }
            public HttpWebRequest CustomHttpRequest { get; set; }
            public string CustomSoapRequestString { get; set; }
        }

        public class WsResponseInfo
        {
            public XDocument RequestXml { get; set; }
            public XDocument ResponseXml { get; set; }
        }

        /// <summary>Sends request.CustomSoapRequestString with request.CustomHttpRequest (a request to Url when none is set). A SOAP fault is returned like any answer.</summary>
        public WsResponseInfo Invoke(ref WsRequestInfo request)
        {
            HttpWebRequest http = request.CustomHttpRequest;
            if (http == null)
            {
                http = (HttpWebRequest)WebRequest.Create(Url);
                http.Method = "POST";
                http.ContentType = "text/xml;charset=\"utf-8\"";
                http.Headers.Add("SOAPAction", request.SoapAction);
            }
            byte[] body = Encoding.UTF8.GetBytes(request.CustomSoapRequestString);
            // The request stream is closed before GetResponse, which completes the upload. An
            // HttpWebRequest can be sent only once, so a CustomHttpRequest cannot be reused for a
            // second Invoke.
            using (Stream s = http.GetRequestStream()) s.Write(body, 0, body.Length);
            // Parsing happens after sending, so an envelope that is not well-formed XML throws
            // here even though the server has already received it.
            var info = new WsResponseInfo { RequestXml = XDocument.Parse(request.CustomSoapRequestString) };
            WebResponse response;
            // An error status such as 500, which SOAP faults use, throws WebException with the
            // reply attached, and the filter takes that reply. Failures with no reply, such as a
            // timeout or unknown host, still throw.
            try { response = http.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = ex.Response; }
            // A reply body that is not XML, such as an HTML error page, makes XDocument.Parse
            // throw.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                info.ResponseXml = XDocument.Parse(reader.ReadToEnd());
            return info;
        }
    }
}
