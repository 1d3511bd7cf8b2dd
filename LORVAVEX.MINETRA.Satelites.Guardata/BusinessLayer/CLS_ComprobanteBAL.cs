/*
 * Queries the SAT CFDI status service with a hand-built SOAP request and reduces the reply to the
 * upper-cased text of its Estado element.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Status of a CFDI before the SAT (its public CFDI query service).</summary>
    public class CLS_ComprobanteBAL
    {
        /// <summary>SAT's public CFDI status service; the setting "ConsultaCFDIService" replaces it.</summary>
        public const string ConsultaCFDIServiceUrl = "https://consultaqr.facturaelectronica.sat.gob.mx/ConsultaCFDIService.svc";

        /// <summary>Asks the SAT the status of the CFDI: "VIGENTE", "CANCELADO", "NO ENCONTRADO", or the error text.</summary>
        public virtual string EstatusAnteSAT(string RFCEmisor, string RFCReceptor, double Total, string UUID)
        {
            // Any failure, from the network to XML parsing, is returned as its exception message,
            // in the same string that otherwise carries a status.
            try
            {
                // Total is fixed at ten integer and six decimal digits in the invariant culture,
                // so 1234.5 is sent as tt=0000001234.500000. The RFCs are XML-escaped first.
                string expresion = string.Format(CultureInfo.InvariantCulture, "?re={0}&rr={1}&tt={2:0000000000.000000}&id={3}",
                    SecurityElement(RFCEmisor), SecurityElement(RFCReceptor), Total, UUID);
                string body = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><Consulta xmlns=\"http://tempuri.org/\"><expresionImpresa><![CDATA["
                    + expresion + "]]></expresionImpresa></Consulta></s:Body></s:Envelope>";
                var request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["ConsultaCFDIService"] ?? ConsultaCFDIServiceUrl);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers.Add("SOAPAction", "http://tempuri.org/IConsultaCFDIService/Consulta");
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
                var doc = new XmlDocument();
                using (WebResponse response = request.GetResponse()) doc.Load(response.GetResponseStream());
                // Estado is matched in any namespace. A reply without it yields an empty string,
                // not an error.
                XmlNode estado = doc.GetElementsByTagName("Estado", "*").Count > 0 ? doc.GetElementsByTagName("Estado", "*")[0] : null;
                return estado == null ? string.Empty : estado.InnerText.Trim().ToUpper();
            }
            catch (Exception ex) { return ex.Message; }
        }

        private static string SecurityElement(string value) { return System.Security.SecurityElement.Escape(value ?? string.Empty); }
    }
}
