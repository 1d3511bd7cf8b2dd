/*
 * Runs the bulk-download workflow against the SAT web services: it files a download request,
 * checks its status, and downloads the resulting packages as zip files. Each public operation
 * first calls GetOrCreatePFX, which writes the certificate file and sets the static PasswordPfx.
 * It then calls GetToken to authenticate with that certificate and sends a signed request.
 * SendRequestWSSAT writes its SOAP envelope by hand and posts it through the SOAP helper, while
 * verification and download use generated WCF clients and pass the token as an Authorization
 * header inside an OperationContextScope. The IdSolicitud written back into the caller's
 * CLS_SolicitudInfo is what the verify and download steps use, so calls go request, then verify,
 * then download. The static FileNamePfX and PasswordPfx are shared by every caller in the process.
 */
using AuditaNET.Authenticator;
using AuditaNET.Downloader;
using AuditaNET.Requester;
using AuditaNET.Verifier;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService;
using System.Diagnostics;
using System.IO;
using LORVAVEX.PROCNASA.BusinessLayer;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService;
using System.IO.Compression;
using System.ServiceModel.Security;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Everything is static except MssgGral and CreateTagForm, so no instance is needed for any web
    /// service call.
    /// </summary>
    public class CLS_SATWSProcess
    {
        #region Win32 Dll imports
        /// <summary>
        /// Win32 entry points used only by CreateTagForm to find a top-level window by title and
        /// bring it to the front.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("User32.dll")]
        private static extern int FindWindow(String ClassName, String WindowName);
        #endregion
        #region Propiedades
        public string MssgGral { get; set; }
        /// <summary>
        /// Set by GetOrCreatePFX and read by GetToken and every Signature* builder; because it is
        /// static, a later GetOrCreatePFX call replaces the value for every caller in the process.
        /// </summary>
        public static string PasswordPfx { get; set; } // PAssword del pfx
        /// <summary>
        /// Reassigned from GetOrCreatePFX at the start of each public operation, so it always
        /// points at the file written by the most recent call.
        /// </summary>
        public static string FileNamePfX { get; set; }
        #endregion
        /// <summary>
        /// Request path built on the Requester WCF proxy: a single RfcReceptor field, the token
        /// URL-decoded into the header, and the call made through the generated client. Returns an
        /// empty string on success or a message prefixed "SendRequestWSSAT:" on any failure, and
        /// never throws.
        /// </summary>
        [Obsolete("Este método quedó en desuso, ya que en 2022 el SAT cambió internamente sus WebServices y agregó nuevos parámetros a la solicitud, y cambiamos el código, pero con la misma url. (A este le pusimos OLD para marcarlo)")]
        public static string SendRequestWSSAT_OLD(ref CLS_SolicitudInfo SolicitudInfo, global::AuditaNET.Requester.TipoDescargaMasivaTerceros Tipo = global::AuditaNET.Requester.TipoDescargaMasivaTerceros.CFDI)
        {
            try
            {

                // Must run before GetToken because it is what sets PasswordPfx, which GetToken and
                // SignatureRequester read to open the PFX.
                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();

                string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);

                global::AuditaNET.Requester.SolicitudDescargaMasivaTercero soapObjectSOAP = new global::AuditaNET.Requester.SolicitudDescargaMasivaTercero()
                {
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    RfcEmisor = SolicitudInfo.RFCEmisor,
                    RfcReceptor = SolicitudInfo.RFCReceptor,
                    FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                    FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                    TipoSolicitud = Tipo,
                    Signature = SignatureRequester(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                };

                global::AuditaNET.Requester.RespuestaSolicitudDescMasTercero soapObjectResponse = null;
                global::AuditaNET.Requester.SolicitaDescargaServiceClient objSOAP = new global::AuditaNET.Requester.SolicitaDescargaServiceClient();
                // The scope makes OperationContext.Current refer to this client's channel, so the
                // header property set inside it applies only to the call made in the same block.
                using (System.ServiceModel.OperationContextScope scope = new System.ServiceModel.OperationContextScope(objSOAP.InnerChannel))
                {
                    HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                    // Only this path URL-decodes the token before wrapping it as WRAP
                    // access_token="..."; the other callers insert it as returned by GetToken.
                    requestMessage.Headers["Authorization"] = @"WRAP access_token=""" + System.Web.HttpUtility.UrlDecode(SImssgToken) + @"""";
                    System.ServiceModel.OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                    soapObjectResponse = objSOAP.SolicitaDescarga(soapObjectSOAP);
                }

                // A null reply is turned into an exception so the catch below reports it the same
                // way as transport or certificate errors.
                if (soapObjectResponse == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");

                // Results go back through the ref parameter; the string return carries only the
                // error text.
                SolicitudInfo.IdSolicitud = soapObjectResponse.IdSolicitud;
                SolicitudInfo.CodEstatus = soapObjectResponse.CodEstatus;
                SolicitudInfo.Mensaje = soapObjectResponse.Mensaje;

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Every failure, including PFX creation and authentication, comes back as text
                // rather than an exception, so callers must test for a non-empty result.
                return string.Format("SendRequestWSSAT:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Current request path: fills the SolicitaDescargaService request type, serializes it by
        /// hand in BuildRequestPOST, posts it through the SOAP helper, and parses the reply
        /// attributes in ConvertToResponseSAT. Returns an empty string on success and
        /// "SendRequestWSSAT:" plus the message on any failure, with the results written into
        /// SolicitudInfo.
        /// </summary>
        public static string SendRequestWSSAT(ref CLS_SolicitudInfo SolicitudInfo, global::AuditaNET.Requester.TipoDescargaMasivaTerceros Tipo = global::AuditaNET.Requester.TipoDescargaMasivaTerceros.CFDI)
        {
            try
            {

                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();

                string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);

                // An empty RFCReceptor still produces a one-element array holding "", which
                // AppendSolicitudToBody writes as <RfcReceptor/>. TipoSolicitud casts 1 for CFDI
                // and 0 for any other value to the new service's enum. The dates always appear in
                // the hand-built body whatever the Specified flags hold.
                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitudDescargaMasivaTercero soapObjectSOAP = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitudDescargaMasivaTercero()
                {
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    RfcEmisor = SolicitudInfo.RFCEmisor,
                    RfcReceptores = string.IsNullOrEmpty(SolicitudInfo.RFCReceptor)?new string[]{ ""}:new string[]  { SolicitudInfo.RFCReceptor},
                    FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                    FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                    TipoSolicitud = (LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.TipoDescargaMasivaTerceros)(Tipo == global::AuditaNET.Requester.TipoDescargaMasivaTerceros.CFDI? 1:0),
                    FechaFinalSpecified = true,
                    FechaInicialSpecified = true,
                    Signature = SignatureSolicitaDescargaService(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                };

                // The helper receives the WSDL address, while BuildRequestPOST creates its own
                // HttpWebRequest from the generated client's endpoint address.
                SOAP objSOAP = new SOAP("https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/SolicitaDescargaService.svc?wsdl");

                {
                    // Here the token goes into the header unchanged, without the URL decoding the
                    // older path applies.
                    LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsRequestInfo Request = BuildRequestPOST(soapObjectSOAP, SImssgToken);
                    var RecivedResponseLORVAVEX = new LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsResponseInfo();
                    // Invoke takes the request by ref and returns the raw response wrapper whose
                    // XML is read next.
                    RecivedResponseLORVAVEX = objSOAP.Invoke(ref Request);
                    // A null result is possible only when the wrapper or its RequestXml is
                    // missing; missing reply attributes give empty strings instead of null.
                    LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.RespuestaSolicitudDescMasTercero RecivedResponseSAT = ConvertToResponseSAT(RecivedResponseLORVAVEX);
                    if (RecivedResponseSAT == null)
                        throw new Exception("No se obtuvo la respuesta de la solicitud");
                    // Copies the three reply values into the caller's object; IdSolicitud is the
                    // key later used by VerifyRequestWSSAT and DownloadFromSWSAT.
                    SolicitudInfo.IdSolicitud = RecivedResponseSAT.IdSolicitud;
                    SolicitudInfo.CodEstatus = RecivedResponseSAT.CodEstatus;
                    SolicitudInfo.Mensaje = RecivedResponseSAT.Mensaje;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                return string.Format("SendRequestWSSAT:{0}", ex.Message);
            }
        }
        

        /// <summary>
        /// Turns the raw reply into the generated response type by reading three attributes of the
        /// SolicitaDescargaResult element under Envelope/Body/SolicitaDescargaResponse. Each lookup
        /// walks the same element path, and only the final attribute name differs.
        /// </summary>
        private static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.RespuestaSolicitudDescMasTercero ConvertToResponseSAT(LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsResponseInfo responseLorvavex)
        {
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.RespuestaSolicitudDescMasTercero ret = null;
            // Proceeds only when the wrapper and its RequestXml are present; the values themselves
            // are read from ResponseXml.
            if (responseLorvavex != null && responseLorvavex.RequestXml != null)
            {
                // The last entry of each path is an attribute name with no namespace, because
                // GetValueFromResponse reads the final entry as an attribute.
                string Id = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] {"{http://schemas.xmlsoap.org/soap/envelope/}Envelope"
                , "{http://schemas.xmlsoap.org/soap/envelope/}Body"
                , "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse",
                "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult",
                "IdSolicitud"});
                string Cod = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] {"{http://schemas.xmlsoap.org/soap/envelope/}Envelope"
                , "{http://schemas.xmlsoap.org/soap/envelope/}Body"
                , "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse",
                "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult",
                "CodEstatus"});
                string mssg = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] {"{http://schemas.xmlsoap.org/soap/envelope/}Envelope"
                , "{http://schemas.xmlsoap.org/soap/envelope/}Body"
                , "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse",
                "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult",
                "Mensaje"});
                ret = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.RespuestaSolicitudDescMasTercero { IdSolicitud = Id, CodEstatus = Cod, Mensaje = mssg };
            }
            return ret;
        }
        /// <summary>
        /// Walks a path where the first entry is the root element, the middle entries are child
        /// elements, and the last is an attribute name. For a 5-entry path, step 0 reads
        /// XD.Element, steps 1 to 3 descend, and step 4 reads the attribute. Returns an empty
        /// string when any element or the attribute is absent. A one-entry path never reads an
        /// attribute and so also returns an empty string.
        /// </summary>
        private static string GetValueFromResponse(XDocument XD, string[] tree)
        {
            string ret = string.Empty;
            XElement xE = null;
            int index = 0; //avoid changes on cycle
            foreach (string element in tree)
            {
                if (index == 0)
                {
                    xE = XD.Element(element);
                }
                else if (index == tree.Length - 1)
                {
                    // The count test avoids dereferencing a null from Attribute(...) when the
                    // reply lacks the attribute.
                    if (xE.Attributes(element).Count() == 0) return string.Empty;
                    ret = xE.Attribute(element).Value;
                }
                else
                {
                    xE = xE.Element(element);
                }
                index++;
                // Checked after every step so a missing element ends the walk before the next
                // iteration calls Element on null; on the last step xE is unchanged and already
                // non-null.
                if (xE == null) return string.Empty;
            }

            return ret;
        }
        /// <summary>
        /// Construye una peticion POST para la solicitud inicial el cual es muy diferente
        /// al resto de peticiones de descarga.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsRequestInfo BuildRequestPOST(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitudDescargaMasivaTercero request, string token)
        {
            // Creating a generated client here serves only to read the endpoint URL from
            // configuration, so the POST target follows the configured address.
            var WsRequest = new LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsRequestInfo();
            var Url = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitaDescargaServiceClient().Endpoint.Address.Uri.AbsoluteUri;
            WsRequest.SoapAction = @"http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga";
            WsRequest.MethodName = @"SolicitaDescarga";
            WsRequest.CustomHttpRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(Url);
            WsRequest.CustomHttpRequest.UserAgent = @"RalleNia";
            WsRequest.CustomHttpRequest.Method = @"POST";
            WsRequest.CustomHttpRequest.Headers.Add(@"SOAPAction", @"http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga");
            // The token is placed between quotes exactly as received from GetToken.
            WsRequest.CustomHttpRequest.Headers.Add(@"Authorization", String.Format(@"WRAP access_token=""{0}""", token));
            WsRequest.CustomHttpRequest.ContentType = @"text/xml;charset=""utf-8""";
            WsRequest.CustomHttpRequest.Accept = @"text/xml";
            // 3,600,000 milliseconds.
            WsRequest.CustomHttpRequest.Timeout = 3600000;//60 minutos
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>"));
            spWs.AppendLine(string.Format(@"<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">"));
            spWs.AppendLine(string.Format(@"<soap:Body>"));
            spWs.AppendLine(string.Format(@"<SolicitaDescarga xmlns=""http://DescargaMasivaTerceros.sat.gob.mx"">"));
            // The solicitud start tag is left open on purpose: AppendSolicitudToBody adds its
            // attributes and writes the closing '>' itself.
            spWs.AppendLine(string.Format(@"<solicitud "));

            // Order matters: the attributes must be written before any child content, so the
            // receptor list and then the Signature element follow the open start tag.
            AppendSolicitudToBody(ref spWs, request);
            AppendSignatureToBody(ref spWs, request);

            spWs.AppendLine(string.Format(@"</solicitud>"));
            spWs.AppendLine(string.Format(@"</SolicitaDescarga>"));
            spWs.AppendLine(string.Format(@"</soap:Body>"));
            spWs.AppendLine(string.Format(@"</soap:Envelope>"));
            string ThisRequest = spWs.ToString();
            WsRequest.CustomSoapRequestString = ThisRequest;

            return WsRequest;
        }

        /// <summary>
        /// Writes the attributes of the open solicitud tag, one per line, which is valid XML
        /// whitespace between attributes. It then closes the tag and adds the RfcReceptores list.
        /// Only '&amp;' is escaped to &amp;amp;, and other characters in the RFC values are copied
        /// as given.
        /// </summary>
        private static void AppendSolicitudToBody(ref StringBuilder spWs, LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitudDescargaMasivaTercero request)
        {
            spWs.AppendLine(string.Format(@"FechaInicial=""{0}""", request.FechaInicial.ToString("s")));
            spWs.AppendLine(string.Format(@"FechaFinal=""{0}""", request.FechaFinal.ToString("s")));
            // RfcEmisor uses ?. so a null issuer gives an empty attribute, but a null
            // RfcSolicitante on the next line throws, and SendRequestWSSAT reports that as its
            // error text.
            spWs.AppendLine(string.Format(@"RfcEmisor=""{0}""", request.RfcEmisor?.Replace("&", "&amp;")));
            spWs.AppendLine(string.Format(@"RfcSolicitante=""{0}""", request.RfcSolicitante.Replace("&", "&amp;")));
            // The enum is formatted with its default ToString, so the member name rather than its
            // number goes into the attribute.
            spWs.AppendLine(string.Format(@"TipoSolicitud=""{0}""", request.TipoSolicitud));
            // RfcACuentaTerceros is always written empty, and the trailing '>' on this line closes
            // the solicitud start tag.
            spWs.AppendLine(string.Format(@"RfcACuentaTerceros=""{0}"">", string.Empty));
            spWs.AppendLine(string.Format(@"<RfcReceptores>"));
            // Only the first receptor is ever written. A null array, an empty array, or a blank
            // first entry all produce <RfcReceptor/>; for example, RFCReceptor "" becomes array
            // {""}, which is blank, so the empty element is written.
            if (request.RfcReceptores != null && request.RfcReceptores.Length > 0 && !string.IsNullOrWhiteSpace(request.RfcReceptores[0]?.ToString()))
            {
                spWs.AppendLine(string.Format(@"<RfcReceptor>{0}</RfcReceptor>", request.RfcReceptores[0]?.ToString().Replace("&", "&amp;")));
            }
            else
            {
                spWs.AppendLine(string.Format(@"<RfcReceptor/>"));
            }

            spWs.AppendLine(string.Format(@"</RfcReceptores>"));
        }
        /// <summary>
        /// Writes an XML-DSig Signature element with literal algorithm URIs (C14N, RSA-SHA1,
        /// enveloped-signature transform, SHA-1 digest). The data comes from request.Signature:
        /// binary fields are Base64-encoded, and the issuer and serial are copied as strings. The
        /// Algorithm properties on the signature object are not read, and any null part of
        /// Signature throws.
        /// </summary>
        private static void AppendSignatureToBody(ref StringBuilder spWs, LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SolicitudDescargaMasivaTercero request)
        {
            string digestValue = Convert.ToBase64String(request.Signature.SignedInfo.Reference.DigestValue);
            string signatureValue = Convert.ToBase64String(request.Signature.SignatureValue, 0, request.Signature.SignatureValue.Length);
            string X509IssuerName = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
            string X509SerialNumber = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
            string X509Certificate = Convert.ToBase64String(request.Signature.KeyInfo.X509Data.X509Certificate, 0, request.Signature.KeyInfo.X509Data.X509Certificate.Length); ;
            spWs.AppendLine(string.Format(@"<Signature xmlns=""http://www.w3.org/2000/09/xmldsig#"">"));
            spWs.AppendLine(string.Format(@"<SignedInfo>"));
            spWs.AppendLine(string.Format(@"<CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315""/>"));
            spWs.AppendLine(string.Format(@"<SignatureMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#rsa-sha1""/>"));
            // An empty Reference URI refers to the whole containing document, as the
            // enveloped-signature transform expects.
            spWs.AppendLine(string.Format(@"<Reference URI="""">"));
            spWs.AppendLine(string.Format(@"<Transforms>"));
            spWs.AppendLine(string.Format(@"<Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#enveloped-signature""/>"));
            spWs.AppendLine(string.Format(@"</Transforms>"));
            spWs.AppendLine(string.Format(@"<DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/>"));
            spWs.AppendLine(string.Format(@"<DigestValue>{0}</DigestValue>", digestValue));
            spWs.AppendLine(string.Format(@"</Reference>"));
            spWs.AppendLine(string.Format(@"</SignedInfo>"));
            spWs.AppendLine(string.Format(@"<SignatureValue>{0}</SignatureValue>", signatureValue));
            spWs.AppendLine(string.Format(@"<KeyInfo>"));
            spWs.AppendLine(string.Format(@"<X509Data>"));
            spWs.AppendLine(string.Format(@"<X509IssuerSerial>"));
            spWs.AppendLine(string.Format(@"<X509IssuerName>{0}</X509IssuerName>", X509IssuerName));
            spWs.AppendLine(string.Format(@"<X509SerialNumber>{0}</X509SerialNumber>", X509SerialNumber));
            spWs.AppendLine(string.Format(@"</X509IssuerSerial>"));
            spWs.AppendLine(string.Format(@"<X509Certificate>{0}</X509Certificate>", X509Certificate));
            spWs.AppendLine(string.Format(@"</X509Data>"));
            spWs.AppendLine(string.Format(@"</KeyInfo>"));
            spWs.AppendLine(string.Format(@"</Signature>"));


        }
        /// <summary>
        /// Fills the Requester proxy's SignatureType from the PFX: DigestValue is the certificate's
        /// SHA-1 hash from GetCertHash, SignatureValue holds the public key bytes, and KeyInfo
        /// holds the issuer name, serial number and DER certificate. Each Algorithm property gets
        /// the literal text "Algorithm". The other Signature* builders repeat the same steps for
        /// their own proxy types.
        /// </summary>
        public static global::AuditaNET.Requester.SignatureType SignatureRequester(string path, string password)
        {
            // Opening the PFX needs the matching password; a wrong password or missing file
            // throws, and each caller's catch reports that.
            X509Certificate2 certificado = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            global::AuditaNET.Requester.SignatureType Soapenvelope = new global::AuditaNET.Requester.SignatureType();
            Soapenvelope.SignedInfo = new global::AuditaNET.Requester.SignedInfoType();
            Soapenvelope.SignedInfo.CanonicalizationMethod = new global::AuditaNET.Requester.CanonicalizationMethodType();
            Soapenvelope.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.SignatureMethod = new global::AuditaNET.Requester.SignatureMethodType();
            Soapenvelope.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.Reference = new global::AuditaNET.Requester.ReferenceType()
            {
                DigestMethod = new global::AuditaNET.Requester.DigestMethodType()
                {
                    Algorithm = "Algorithm"
                },
                DigestValue = certificado.GetCertHash()
            };
            Soapenvelope.SignatureValue = certificado.GetPublicKey();
            Soapenvelope.KeyInfo = new global::AuditaNET.Requester.KeyInfoType()
            {
                X509Data = new global::AuditaNET.Requester.X509DataType()
                {
                    X509IssuerSerial = new global::AuditaNET.Requester.X509IssuerSerialType()
                    {
                        X509IssuerName = certificado.IssuerName.Name,
                        X509SerialNumber = certificado.GetSerialNumberString()
                    },
                    X509Certificate = certificado.RawData
                }
            };
            return Soapenvelope;
        }

        /// <summary>
        /// Same construction as SignatureRequester but for the SolicitaDescargaService types. Its
        /// result feeds AppendSignatureToBody, which reads only the digest, signature value,
        /// issuer, serial and certificate.
        /// </summary>
        public static MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignatureType SignatureSolicitaDescargaService(string path, string password)
        {
            X509Certificate2 certificado = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignatureType Soapenvelope = new MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignatureType();
            Soapenvelope.SignedInfo = new MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignedInfoType();
            Soapenvelope.SignedInfo.CanonicalizationMethod = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.CanonicalizationMethodType();
            Soapenvelope.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.SignatureMethod = new MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignatureMethodType();
            Soapenvelope.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.Reference = new MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.ReferenceType()
            {
                DigestMethod = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.DigestMethodType()
                {
                    Algorithm = "Algorithm"
                },
                DigestValue = certificado.GetCertHash()
            };
            Soapenvelope.SignatureValue = certificado.GetPublicKey();
            Soapenvelope.KeyInfo = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.KeyInfoType()
            {
                X509Data = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.X509DataType()
                {
                    X509IssuerSerial = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.X509IssuerSerialType()
                    {
                        X509IssuerName = certificado.IssuerName.Name,
                        X509SerialNumber = certificado.GetSerialNumberString()
                    },
                    X509Certificate = certificado.RawData
                }
            };
            return Soapenvelope;
        }

        /// <summary>
        /// Verification path on the Verifier WCF proxy; apart from the proxy types it follows the
        /// same steps as VerifyRequestWSSAT, including returning null on any failure.
        /// </summary>
        [Obsolete("Este método quedó en desuso, ya que en 2022 el SAT cambió internamente sus WebServices, y cambiamos el código, pero con la misma url. (A este le pusimos OLD para marcarlo)")]
        public static CLS_VerificacionInfo VerifyRequestWSSAT_OLD(ref CLS_SolicitudInfo SolicitudInfo)
        {
            try
            {
                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();
                string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);

                global::AuditaNET.Verifier.VerificaSolicitudDescargaMasivaTercero soapObjectSOAP = new global::AuditaNET.Verifier.VerificaSolicitudDescargaMasivaTercero()
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = SignatureVerifier(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                };
                global::AuditaNET.Verifier.VerificaSolicitudDescargaServiceClient objSOAP = new global::AuditaNET.Verifier.VerificaSolicitudDescargaServiceClient();
                global::AuditaNET.Verifier.RespuestaVerificaSolicitudDescMasTercero soapObjectResponse = null;
                using (System.ServiceModel.OperationContextScope scope = new System.ServiceModel.OperationContextScope(objSOAP.InnerChannel))
                {
                    HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                    requestMessage.Headers["Authorization"] = @"WRAP access_token=""" + SImssgToken + @"""";
                    System.ServiceModel.OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                    soapObjectResponse = objSOAP.VerificaSolicitudDescarga(soapObjectSOAP);
                }
                if (soapObjectResponse == null)
                    throw new Exception("No se obtuvo la respuesta de la verificación");
                List<CLS_PaqueteInfo> PaquetesLst = new List<CLS_PaqueteInfo>();
                if (soapObjectResponse.IdsPaquetes != null)
                {
                    foreach (string p in soapObjectResponse.IdsPaquetes)
                        PaquetesLst.Add(new CLS_PaqueteInfo { IdPaquete = p });
                }
                var VerificacionInfo = new CLS_VerificacionInfo
                {
                    EstadoSolicitud = soapObjectResponse.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = soapObjectResponse.CodigoEstadoSolicitud,
                    CodEstatus = soapObjectResponse.CodEstatus,
                    Mensaje = soapObjectResponse.Mensaje,
                    NumeroCFDIs = soapObjectResponse.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = (soapObjectResponse.IdsPaquetes != null ? string.Join("|", soapObjectResponse.IdsPaquetes) : string.Empty),
                    Paquetes = PaquetesLst,
                    EstatusAuditaNET = soapObjectResponse.EstadoSolicitud
                };

                SolicitudInfo.EstatusAuditaNET = (CLS_SolicitudInfo.Estatus)VerificacionInfo.EstatusAuditaNET;
                SolicitudInfo.DescEstatusAuditaNET = Enum.GetName(typeof(CLS_SolicitudInfo.Estatus), SolicitudInfo.EstatusAuditaNET);

                return VerificacionInfo;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Asks the verification service for the status of SolicitudInfo.IdSolicitud and returns it
        /// as a CLS_VerificacionInfo with one CLS_PaqueteInfo per package id. The status is also
        /// mirrored into SolicitudInfo. Any failure returns null and its message is not passed
        /// back.
        /// </summary>
        public static CLS_VerificacionInfo VerifyRequestWSSAT(ref CLS_SolicitudInfo SolicitudInfo)
        {
            try
            {
                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();
                string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);

                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero soapObjectSOAP = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero()
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = SignatureVerifierService(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                };
                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient objSOAP = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient();
                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero soapObjectResponse = null;

                
                // The header is attached through the scope so it applies to this single
                // VerificaSolicitudDescarga call on this client.
                using (System.ServiceModel.OperationContextScope scope = new System.ServiceModel.OperationContextScope(objSOAP.InnerChannel))
                {
                    HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                    requestMessage.Headers["Authorization"] = @"WRAP access_token=""" + SImssgToken + @"""";
                    System.ServiceModel.OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                    soapObjectResponse = objSOAP.VerificaSolicitudDescarga(soapObjectSOAP);
                }
                if (soapObjectResponse == null)
                    throw new Exception("No se obtuvo la respuesta de la verificación");
                // With no package ids the list stays empty rather than null, which
                // DownloadFromSWSAT later rejects as having no packages.
                List<CLS_PaqueteInfo> PaquetesLst = new List<CLS_PaqueteInfo>();
                if (soapObjectResponse.IdsPaquetes != null)
                {
                    foreach (string p in soapObjectResponse.IdsPaquetes)
                        PaquetesLst.Add(new CLS_PaqueteInfo { IdPaquete = p });
                }
                var VerificacionInfo = new CLS_VerificacionInfo
                {
                    EstadoSolicitud = soapObjectResponse.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = soapObjectResponse.CodigoEstadoSolicitud,
                    CodEstatus = soapObjectResponse.CodEstatus,
                    Mensaje = soapObjectResponse.Mensaje,
                    NumeroCFDIs = soapObjectResponse.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = (soapObjectResponse.IdsPaquetes != null ? string.Join("|", soapObjectResponse.IdsPaquetes) : string.Empty),
                    Paquetes = PaquetesLst,
                    EstatusAuditaNET = soapObjectResponse.EstadoSolicitud
                };

                // The cast converts by underlying numeric value, and Enum.GetName returns null
                // when no Estatus member has that value.
                SolicitudInfo.EstatusAuditaNET = (CLS_SolicitudInfo.Estatus)VerificacionInfo.EstatusAuditaNET;
                SolicitudInfo.DescEstatusAuditaNET = Enum.GetName(typeof(CLS_SolicitudInfo.Estatus), SolicitudInfo.EstatusAuditaNET);

                return VerificacionInfo;
            }
            catch (Exception ex)
            {
                // The exception is discarded, so a null return is the only sign of failure and
                // carries no detail.
                return null;
            }
        }

        /// <summary>
        /// Same construction as SignatureRequester for the Verifier proxy types, used only by
        /// VerifyRequestWSSAT_OLD.
        /// </summary>
        public static global::AuditaNET.Verifier.SignatureType SignatureVerifier(string path, string password)
        {
            X509Certificate2 certificado = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            global::AuditaNET.Verifier.SignatureType Soapenvelope = new global::AuditaNET.Verifier.SignatureType();
            Soapenvelope.SignedInfo = new global::AuditaNET.Verifier.SignedInfoType();
            Soapenvelope.SignedInfo.CanonicalizationMethod = new global::AuditaNET.Verifier.CanonicalizationMethodType();
            Soapenvelope.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.SignatureMethod = new global::AuditaNET.Verifier.SignatureMethodType();
            Soapenvelope.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.Reference = new global::AuditaNET.Verifier.ReferenceType()
            {
                DigestMethod = new global::AuditaNET.Verifier.DigestMethodType()
                {
                    Algorithm = "Algorithm"
                },
                DigestValue = certificado.GetCertHash()
            };
            Soapenvelope.SignatureValue = certificado.GetPublicKey();
            Soapenvelope.KeyInfo = new global::AuditaNET.Verifier.KeyInfoType()
            {
                X509Data = new global::AuditaNET.Verifier.X509DataType()
                {
                    X509IssuerSerial = new global::AuditaNET.Verifier.X509IssuerSerialType()
                    {
                        X509IssuerName = certificado.IssuerName.Name,
                        X509SerialNumber = certificado.GetSerialNumberString()
                    },
                    X509Certificate = certificado.RawData
                }
            };
            return Soapenvelope;
        }

        /// <summary>
        /// Same construction for the VerificaSolicitudDescargaService types, used by
        /// VerifyRequestWSSAT.
        /// </summary>
        public static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.SignatureType SignatureVerifierService(string path, string password)
        {
            X509Certificate2 certificado = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.SignatureType Soapenvelope = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.SignatureType();
            Soapenvelope.SignedInfo = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.SignedInfoType();
            Soapenvelope.SignedInfo.CanonicalizationMethod = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.CanonicalizationMethodType();
            Soapenvelope.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.SignatureMethod = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.SignatureMethodType();
            Soapenvelope.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.Reference = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.ReferenceType()
            {
                DigestMethod = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.DigestMethodType()
                {
                    Algorithm = "Algorithm"
                },
                DigestValue = certificado.GetCertHash()
            };
            Soapenvelope.SignatureValue = certificado.GetPublicKey();
            Soapenvelope.KeyInfo = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.KeyInfoType()
            {
                X509Data = new MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.X509DataType()
                {
                    X509IssuerSerial = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService.X509IssuerSerialType()
                    {
                        X509IssuerName = certificado.IssuerName.Name,
                        X509SerialNumber = certificado.GetSerialNumberString()
                    },
                    X509Certificate = certificado.RawData
                }
            };
            return Soapenvelope;
        }

        /// <summary>
        /// Downloads every package of a request that was verified earlier. It loads the stored
        /// verification for the request id and creates the folder PathDownload\IdSolicitud. It then
        /// requests each package with a fresh token and writes the stream to &lt;IdPaquete&gt;.zip.
        /// A failed package only adds its message to ErrorMssgOutput and the loop continues, so the
        /// returned list holds only the packages that were saved.
        /// </summary>
        public static List<CLS_DescargaInfo> DownloadFromSWSAT(ref CLS_SolicitudInfo SolicitudInfo, string PathDownload, ref string ErrorMssgOutput)
        {
            List<CLS_DescargaInfo> DiList = new List<CLS_DescargaInfo>();
            try
            {
                CLS_Verificacion_BAL _Vbal = new CLS_Verificacion_BAL();

                // Builds the filter IdSolicitud='...' with single quotes doubled, so ab'c becomes
                // IdSolicitud='ab''c'.
                CLS_VerificacionInfo Verificacion = _Vbal.GetEntityObjectByFilter(string.Format("{0}='{1}'", "IdSolicitud", SolicitudInfo.IdSolicitud?.Replace("'", "''")));

                // Null, missing or empty package data stops the whole method before any file work;
                // the message goes to ErrorMssgOutput and an empty list is returned.
                if (Verificacion == null) throw new Exception("No se encontró la información de la verificación de la solicitud");

                if (Verificacion.Paquetes == null) throw new Exception("No se encontraron los paquetes de la solicitud");

                if (Verificacion.Paquetes.Count == 0) throw new Exception("No se encontraron los paquetes de la solicitud");

                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();
                // A null IdSolicitud makes Path.Combine throw, which the outer catch records.
                string pathCompleto = Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);

                if (!Directory.Exists(pathCompleto))
                    Directory.CreateDirectory(pathCompleto);


                PeticionDescargaMasivaTerceros Enviar;
                // One client serves all packages; each iteration opens its own
                // OperationContextScope so every call carries that iteration's token.
                DescargaMasivaTercerosServiceClient ClienteDescarga = new DescargaMasivaTercerosServiceClient();
                RespuestaDescargaMasivaTercerosSalida Recibir = null;
                foreach (var iPaquete in Verificacion.Paquetes)
                {
                    try
                    {
                        // The token is fetched again for each package rather than reused across
                        // the loop.
                        string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);
                        Enviar = new PeticionDescargaMasivaTerceros()
                        {
                            IdPaquete = iPaquete.IdPaquete,
                            RfcSolicitante = SolicitudInfo.RFCSolicitante,
                            Signature = SignatureDownloader(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                        };


                        using (System.ServiceModel.OperationContextScope scope = new System.ServiceModel.OperationContextScope(ClienteDescarga.InnerChannel))
                        {
                            HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                            requestMessage.Headers["Authorization"] = @"WRAP access_token=""" + SImssgToken + @"""";
                            System.ServiceModel.OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                            Stream fileResult;
                            // Descargar returns the status object and hands the zip content back
                            // through the out stream.
                            RespuestaDescargaMasivaTerceros RecibirRespuesta = ClienteDescarga.Descargar(Enviar, out fileResult);
                            if (RecibirRespuesta == null)
                                throw new Exception($"No se pudo obtener respuesta del IdPaquete {iPaquete.IdPaquete}|{Environment.NewLine}");
                            else
                            {
                                if (fileResult == null)
                                    throw new Exception($"No se pudo obtener el archivo zip del IdPaquete {iPaquete.IdPaquete}|{Environment.NewLine}");
                                else
                                {
                                    // Any status other than "5000" is treated as failure before a
                                    // file is written, so no zip exists for rejected packages.
                                    if (RecibirRespuesta.CodEstatus != "5000")
                                        throw new Exception($"No se pudo obtener el IdPaquete {iPaquete.IdPaquete}." +
                                            $"{Environment.NewLine} CodEstatus:{RecibirRespuesta.CodEstatus} {Environment.NewLine} Mensaje:{RecibirRespuesta.Mensaje}| {Environment.NewLine}");

                                    string sNombreZip = string.Format("{0}.zip", iPaquete.IdPaquete);
                                    // The path uses a literal backslash separator, which ties it
                                    // to Windows paths.
                                    string sPathZip = string.Format("{0}\\{1}", pathCompleto, sNombreZip);
                                    // File.Create replaces an existing zip of the same name, so
                                    // downloading a package again overwrites the earlier file.
                                    FileStream fileOutput = File.Create(sPathZip);
                                    fileResult.CopyTo(fileOutput);
                                    fileOutput.Close();

                                    DiList.Add(new CLS_DescargaInfo
                                    {
                                        CodEstatus = RecibirRespuesta.CodEstatus,
                                        Mensaje = RecibirRespuesta.Mensaje,
                                        IdPaquete = iPaquete.IdPaquete,
                                        IdSolicitud = SolicitudInfo.IdSolicitud,
                                        RFCSolicitante = SolicitudInfo.RFCSolicitante,
                                        NombreZip = sNombreZip,
                                        RutaZip = sPathZip
                                    });
                                }
                            }
                        }
                        // Pumps pending Windows Forms messages between packages on the calling
                        // thread, so a UI that calls this keeps repainting during long loops.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    catch (Exception ex)
                    {
                        // Each message ends with "|" and a newline, so several package failures
                        // accumulate into one readable text.
                        ErrorMssgOutput += ex.Message;
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorMssgOutput += ex.Message;
            }

            return DiList;
        }

        /// <summary>
        /// Downloads one package supplied by the caller, without the verification lookup, using the
        /// same token, signature, status check and file naming as DownloadFromSWSAT. On failure it
        /// returns the default CLS_DescargaInfo created first, with the message appended to
        /// ErrorMssgOutput, so callers must check that text rather than test for null.
        /// </summary>
        public static CLS_DescargaInfo DownloadFromSWSATOneByOne(ref CLS_SolicitudInfo SolicitudInfo, string PathDownload, ref string ErrorMssgOutput, CLS_PaqueteInfo iPaquete)
        {
            CLS_DescargaInfo _DescargaInfo= new CLS_DescargaInfo();
            try
            {
                FileNamePfX = CLS_SATWSProcess.GetOrCreatePFX();
                string pathCompleto = Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);

                if (!Directory.Exists(pathCompleto))
                    Directory.CreateDirectory(pathCompleto);

                PeticionDescargaMasivaTerceros Enviar;
                DescargaMasivaTercerosServiceClient ClienteDescarga = new DescargaMasivaTercerosServiceClient();
                RespuestaDescargaMasivaTercerosSalida Recibir = null;

                try
                {
                    string SImssgToken = GetToken(FileNamePfX, CLS_SATWSProcess.PasswordPfx);
                    Enviar = new PeticionDescargaMasivaTerceros()
                    {
                        IdPaquete = iPaquete.IdPaquete,
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        Signature = SignatureDownloader(FileNamePfX, CLS_SATWSProcess.PasswordPfx)
                    };


                    using (System.ServiceModel.OperationContextScope scope = new System.ServiceModel.OperationContextScope(ClienteDescarga.InnerChannel))
                    {
                        HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                        requestMessage.Headers["Authorization"] = @"WRAP access_token=""" + SImssgToken + @"""";
                        System.ServiceModel.OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                        Stream fileResult;
                        RespuestaDescargaMasivaTerceros RecibirRespuesta = ClienteDescarga.Descargar(Enviar, out fileResult);
                        if (RecibirRespuesta == null)
                            throw new Exception($"No se pudo obtener respuesta del IdPaquete {iPaquete.IdPaquete}|{Environment.NewLine}");
                        else
                        {
                            if (fileResult == null)
                                throw new Exception($"No se pudo obtener el archivo zip del IdPaquete {iPaquete.IdPaquete}|{Environment.NewLine}");
                            else
                            {
                                // The same "5000" test as the batch method decides whether the zip
                                // is written.
                                if (RecibirRespuesta.CodEstatus != "5000")
                                    throw new Exception($"No se pudo obtener el IdPaquete {iPaquete.IdPaquete}." +
                                        $"{Environment.NewLine} CodEstatus:{RecibirRespuesta.CodEstatus} {Environment.NewLine} Mensaje:{RecibirRespuesta.Mensaje}| {Environment.NewLine}");

                                string sNombreZip = string.Format("{0}.zip", iPaquete.IdPaquete);
                                string sPathZip = string.Format("{0}\\{1}", pathCompleto, sNombreZip);
                                FileStream fileOutput = File.Create(sPathZip);
                                fileResult.CopyTo(fileOutput);
                                fileOutput.Close();
                                // Replaces the default instance only after the file has been
                                // written, so a populated result means the zip exists at RutaZip.
                                _DescargaInfo= new CLS_DescargaInfo
                                {
                                    CodEstatus = RecibirRespuesta.CodEstatus,
                                    Mensaje = RecibirRespuesta.Mensaje,
                                    IdPaquete = iPaquete.IdPaquete,
                                    IdSolicitud = SolicitudInfo.IdSolicitud,
                                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                                    NombreZip = sNombreZip,
                                    RutaZip = sPathZip
                                };
                            }
                        }
                    }
                    System.Windows.Forms.Application.DoEvents();
                }
                catch (Exception ex)
                {
                    ErrorMssgOutput += ex.Message;
                }
                
            }
            catch (Exception ex)
            {
                ErrorMssgOutput += ex.Message;
            }

            return _DescargaInfo;
        }

        #region <<SIGNATURE>>

        /// <summary>
        /// Same construction as SignatureRequester for the Downloader proxy types, used by both
        /// download methods.
        /// </summary>
        public static global::AuditaNET.Downloader.SignatureType SignatureDownloader(string path, string password)
        {
            X509Certificate2 certificado = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            global::AuditaNET.Downloader.SignatureType Soapenvelope = new global::AuditaNET.Downloader.SignatureType();
            Soapenvelope.SignedInfo = new global::AuditaNET.Downloader.SignedInfoType();
            Soapenvelope.SignedInfo.CanonicalizationMethod = new global::AuditaNET.Downloader.CanonicalizationMethodType();
            Soapenvelope.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.SignatureMethod = new global::AuditaNET.Downloader.SignatureMethodType();
            Soapenvelope.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            Soapenvelope.SignedInfo.Reference = new global::AuditaNET.Downloader.ReferenceType()
            {
                DigestMethod = new global::AuditaNET.Downloader.DigestMethodType()
                {
                    Algorithm = "Algorithm"
                },
                DigestValue = certificado.GetCertHash()
            };
            Soapenvelope.SignatureValue = certificado.GetPublicKey();
            Soapenvelope.KeyInfo = new global::AuditaNET.Downloader.KeyInfoType()
            {
                X509Data = new global::AuditaNET.Downloader.X509DataType()
                {
                    X509IssuerSerial = new global::AuditaNET.Downloader.X509IssuerSerialType()
                    {
                        X509IssuerName = certificado.IssuerName.Name,
                        X509SerialNumber = certificado.GetSerialNumberString()
                    },
                    X509Certificate = certificado.RawData
                }
            };
            return Soapenvelope;
        }
        #endregion

        #region <<TOKEN>>        
        /// <summary>
        /// Obtiene el token para acceder al Web services
        /// </summary>
        /// <returns></returns>
        public static string GetToken(string FileName, string Pass)
        {
            // Authenticates with the certificate as the client credential and returns the token
            // string from Autentica. Exceptions are not caught here; each caller's catch handles
            // them.
            AutenticacionClient objSOAP = new AutenticacionClient();
            // Sets a process-wide callback that accepts a server certificate only when there are
            // no SSL policy errors; it affects every HttpWebRequest-based connection in the
            // process and is reassigned on each call.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            X509Certificate2 certificado = new X509Certificate2(FileName, Pass, X509KeyStorageFlags.DefaultKeySet);

            // The certificate must be attached before Autentica is called, because the
            // authentication service identifies the caller by this client certificate.
            objSOAP.ClientCredentials.ClientCertificate.Certificate = certificado;

            string SImssgToken = objSOAP.Autentica();

            return SImssgToken;
        }
        #endregion

        #region <<PFX>>

        /// <summary>
        /// Genera el archivo PFX o lo obtiene en caso de existir en la BD
        /// </summary>
        /// <returns></returns>
        public static string GetOrCreatePFX()
        {
            // Loads the PFX record through CLS_FIEL_BAL, writes it to disk, and sets the static
            // PasswordPfx, then returns the file path that the token and signature methods open.
            // Every failure, including a null record, is rethrown as an exception whose message
            // starts with "GetOrCreatePFX: ".
            try
            {
                CLS_FIEL_BAL bal = new CLS_FIEL_BAL();
                CLS_FIEL_Info.PFX Pfx = bal.GetPfx();
                if (Pfx == null) throw new Exception("No fue posible generar el PFX. Favor de revisar sus archivos de fiel, y que la contraseña sea correcta.");
                // The file is saved before the path is returned because callers load it from disk
                // right away.
                Pfx.SaveToDisk();
                PasswordPfx = Pfx.Password;
                return Pfx.PfxFilePath;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetOrCreatePFX: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a PKCS#12 file from a DER certificate and an encrypted private key, using
        /// BouncyCastle. The key is decrypted with keyPass, and the output is protected with the
        /// same password. Returns null on any failure, such as a wrong password or malformed input.
        /// </summary>
        public static byte[] CerKey2Pfx(byte[] DataCer, byte[] DataKey, string keyPass)
        {
            try
            {
                byte[] DataPfx = null;

                X509Certificate2 x509Cer = new X509Certificate2(DataCer);

                // DecryptKey reads the encrypted private-key structure from the stream and needs
                // the key's password to return the usable key.
                AsymmetricKeyParameter privateKey = Org.BouncyCastle.Security.PrivateKeyFactory.DecryptKey(keyPass.ToCharArray(), new MemoryStream(DataKey));

                // Converts the .NET certificate to a BouncyCastle certificate so it can be stored
                // alongside the BouncyCastle key.
                var certBC = new Org.BouncyCastle.X509.X509Certificate(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(x509Cer).CertificateStructure);
                var certEntry = new X509CertificateEntry[1];
                certEntry[0] = new X509CertificateEntry(certBC);
                var store = new Pkcs12Store();
                // Stores one key entry under an empty alias, with a certificate chain of exactly
                // one element.
                store.SetKeyEntry("", new AsymmetricKeyEntry(privateKey), certEntry);
                using (MemoryStream StreamPfx = new MemoryStream())
                {
                    // The store is saved with the same password as the key file; SecureRandom
                    // supplies the salts for the encryption and the MAC.
                    store.Save(StreamPfx, keyPass.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
                    DataPfx = StreamPfx.ToArray();
                }

                // Re-encodes the saved store with definite-length encoding, passing the password
                // again, and the returned bytes are this re-encoded form.
                byte[] DataPfxDefinite = Pkcs12Utilities.ConvertToDefiniteLength(DataPfx, keyPass.ToCharArray());

                return DataPfxDefinite;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Builds a window title "text|[code]", so ("Descargas", "42") gives "Descargas|[42]". It
        /// then looks for an open top-level window with exactly that title. If one is found it is
        /// brought forward and shown, and an empty string is returned to say it already exists;
        /// otherwise the title is returned for the caller to use.
        /// </summary>
        public string CreateTagForm(string _TextForm, string code)
        {
            String TextForm = String.Format("{0}|[{1}]", _TextForm, code);

            // FindWindow searches all top-level windows, not only those of p, so the loop only
            // repeats the same search once per matching process; with no matching process the
            // title is always returned.
            foreach (Process p in Process.GetProcessesByName("Auditanet"))
            {
                int winHandle = FindWindow(null, TextForm);

                if (winHandle != 0)
                {
                    try
                    {
                        SetForegroundWindow(winHandle);
                        ShowWindow((IntPtr)winHandle, 9);
                    }
                    catch { }
                    return string.Empty;
                }
            }

            return TextForm;
        }
    }
}
