/*
 * Every SAT client here shares one untyped operation that sends and returns raw SOAP messages, so
 * each subclass builds its request body as an XElement and leaves the transport to Call. Call
 * wraps the body in a SOAP 1.1 message with the given action, adds an optional header and copies
 * the outgoing properties of the current OperationContext. It throws on a fault and hands back the
 * first body element and, if asked, one reply header. ToXml turns the SignatureType object graph
 * into xmldsig elements, CLS_XmlHeader writes a prebuilt XmlElement as a header, and
 * CLS_VerificaClient holds the verification parsing shared by both versions of that service.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences
{
    /// <summary>
    /// One contract for the SAT's mass download web services (Autenticacion, SolicitaDescargaService,
    /// VerificaSolicitudDescargaService, DescargaMasivaTercerosService): the clients build each SOAP 1.1 message.
    /// </summary>
    [ServiceContract(ConfigurationName = "DescargaMasivaTerceros")]
    public interface IDescargaMasivaTerceros
    {
        /// <summary>
        /// The wildcard action and reply action let this one method carry any request; the action
        /// that reaches the wire is the one Call puts on the message.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Invoke(Message request);
    }

    /// <summary>
    /// Client of one SAT service; the address is the configuration's client endpoint of that name.
    /// </summary>
    public abstract class CLS_SATClient : ClientBase<IDescargaMasivaTerceros>
    {
        public const string NsSat = "http://DescargaMasivaTerceros.sat.gob.mx";
        public const string NsDsig = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>
        /// The name selects the client endpoint in configuration, so each subclass passes its own.
        /// </summary>
        protected CLS_SATClient(string endpointConfigurationName) : base(endpointConfigurationName) { }

        /// <summary>
        /// Sends body with action, with the HTTP headers set in the current OperationContext
        /// (the WRAP access_token); returns the reply's body element and, in header, the reply header named headerName.
        /// </summary>
        protected XElement Call(string action, XElement body, MessageHeader security, string headerName, out XElement header)
        {
            // The out value stays null when no header name is given or the reply lacks that
            // header.
            header = null;
            Message request = Message.CreateMessage(MessageVersion.Soap11, action, body.CreateReader());
            if (security != null) request.Headers.Add(security);
            // Outgoing properties such as HTTP request headers are taken from the context only
            // when the caller runs inside an OperationContextScope; without one the request goes
            // with none.
            if (OperationContext.Current != null) request.Properties.CopyProperties(OperationContext.Current.OutgoingMessageProperties);
            using (Message reply = Channel.Invoke(request))
            {
                // The fault is read with a buffer capped at 65536 bytes and rethrown with the
                // action, so a fault reply is never returned as a body.
                if (reply.IsFault) throw new FaultException(MessageFault.CreateFault(reply, 65536), action);
                // FindHeader answers -1 when the header is absent, and a null name skips the
                // search.
                int i = headerName == null ? -1 : reply.Headers.FindHeader(headerName, NsSat);
                // Header and body are read inside the using block because the reply's readers
                // cannot be used once the reply is disposed.
                if (i >= 0) header = (XElement)XNode.ReadFrom(reply.Headers.GetReaderAtHeader(i));
                XmlDictionaryReader reader = reply.GetReaderAtBodyContents();
                // MoveToContent skips leading whitespace so ReadFrom starts at the first body
                // element; any sibling elements after it are not returned.
                reader.MoveToContent();
                return (XElement)XNode.ReadFrom(reader);
            }
        }

        protected XElement Call(string action, XElement body) { XElement h; return Call(action, body, null, null, out h); }

        protected static XName Sat(string name) { return XName.Get(name, NsSat); }

        /// <summary>An attribute whose value is null is left out.</summary>
        protected static XAttribute Attr(string name, object value) { return value == null ? null : new XAttribute(name, value); }

        /// <summary>The XML signature (xmldsig) that the caller filled in, as the SAT's schema has it.</summary>
        public static XElement ToXml(XmlDsig.SignatureType s)
        {
            // A null signature gives null, which LINQ to XML drops from the parent element, so the
            // request goes without Signature.
            if (s == null) return null;
            Func<string, object[], XElement> d = (n, c) => new XElement(XName.Get(n, NsDsig), c);
            // The Reference URI and the enveloped-signature transform are fixed values; only the
            // algorithms, digest, signature value and certificate data come from s. Every nested
            // object must be set, and the three byte arrays must be non-null because
            // Convert.ToBase64String throws on null.
            return d("Signature", new object[] {
                d("SignedInfo", new object[] {
                    d("CanonicalizationMethod", new object[] { Attr("Algorithm", s.SignedInfo.CanonicalizationMethod.Algorithm) }),
                    d("SignatureMethod", new object[] { Attr("Algorithm", s.SignedInfo.SignatureMethod.Algorithm) }),
                    d("Reference", new object[] { new XAttribute("URI", ""),
                        d("Transforms", new object[] { d("Transform", new object[] { new XAttribute("Algorithm", NsDsig + "enveloped-signature") }) }),
                        d("DigestMethod", new object[] { Attr("Algorithm", s.SignedInfo.Reference.DigestMethod.Algorithm) }),
                        d("DigestValue", new object[] { Convert.ToBase64String(s.SignedInfo.Reference.DigestValue) }) }) }),
                d("SignatureValue", new object[] { Convert.ToBase64String(s.SignatureValue) }),
                d("KeyInfo", new object[] { d("X509Data", new object[] {
                    d("X509IssuerSerial", new object[] { d("X509IssuerName", new object[] { s.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName }),
                        d("X509SerialNumber", new object[] { s.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber }) }),
                    d("X509Certificate", new object[] { Convert.ToBase64String(s.KeyInfo.X509Data.X509Certificate) }) }) }) });
        }
    }

    /// <summary>A SOAP header written from an XML element (the WS-Security header of Autentica).</summary>
    public class CLS_XmlHeader : MessageHeader
    {
        private readonly XmlElement m_Element;
        public CLS_XmlHeader(XmlElement element) { m_Element = element; }
        public override string Name { get { return m_Element.LocalName; } }
        public override string Namespace { get { return m_Element.NamespaceURI; } }
        protected override void OnWriteStartHeader(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            // The element's own prefix is kept, so the Security header goes out as o:Security, as
            // Autentica built it.
            writer.WriteStartElement(m_Element.Prefix, m_Element.LocalName, m_Element.NamespaceURI);
            // XmlElement.Attributes includes the xmlns declarations, so the prefixes used by the
            // children are declared on the header element itself.
            foreach (XmlAttribute a in m_Element.Attributes) a.WriteTo(writer);
        }
        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            foreach (XmlNode n in m_Element.ChildNodes) n.WriteTo(writer);
        }
    }

    /// <summary>The request of VerificaSolicitudDescarga, in both versions of the service.</summary>
    public class CLS_VerificaSolicitud
    {
        public string IdSolicitud { get; set; }
        public string RfcSolicitante { get; set; }
        public XmlDsig.SignatureType Signature { get; set; }
    }

    /// <summary>The answer of VerificaSolicitudDescarga, in both versions of the service.</summary>
    public class CLS_RespuestaVerifica
    {
        public string CodEstatus { get; set; }
        public int EstadoSolicitud { get; set; }
        public string CodigoEstadoSolicitud { get; set; }
        public int NumeroCFDIs { get; set; }
        public string Mensaje { get; set; }
        public string[] IdsPaquetes { get; set; }
    }

    public abstract class CLS_VerificaClient : CLS_SATClient
    {
        protected CLS_VerificaClient() : base("VerificaSolicitudDescarga") { }

        /// <summary>
        /// The type parameter lets the two service versions return their own response types from
        /// the same parsing.
        /// </summary>
        protected T Verifica<T>(CLS_VerificaSolicitud s) where T : CLS_RespuestaVerifica, new()
        {
            XElement body = Call(NsSat + "/IVerificaSolicitudDescargaService/VerificaSolicitudDescarga",
                new XElement(Sat("VerificaSolicitudDescarga"), new XElement(Sat("solicitud"),
                    Attr("IdSolicitud", s.IdSolicitud), Attr("RfcSolicitante", s.RfcSolicitante), ToXml(s.Signature))));
            XElement r = body.Element(Sat("VerificaSolicitudDescargaResult"));
            // Null when the reply body has no VerificaSolicitudDescargaResult element.
            if (r == null) return null;
            // Missing numeric attributes become 0 through the nullable casts and missing text
            // attributes stay null. IdsPaquetes collects each child of that name, so a result with
            // two IdsPaquetes gives a two-item array and one with none gives an empty array.
            return new T
            {
                CodEstatus = (string)r.Attribute("CodEstatus"),
                EstadoSolicitud = (int?)r.Attribute("EstadoSolicitud") ?? 0,
                CodigoEstadoSolicitud = (string)r.Attribute("CodigoEstadoSolicitud"),
                NumeroCFDIs = (int?)r.Attribute("NumeroCFDIs") ?? 0,
                Mensaje = (string)r.Attribute("Mensaje"),
                IdsPaquetes = r.Elements(Sat("IdsPaquetes")).Select(x => x.Value).ToArray()
            };
        }
    }
}

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences.XmlDsig
{
    // The XML signature types of the services' schemas; each service namespace derives its own.
    public class SignatureType { public SignedInfoType SignedInfo { get; set; } public byte[] SignatureValue { get; set; } public KeyInfoType KeyInfo { get; set; } }
    public class SignedInfoType { public CanonicalizationMethodType CanonicalizationMethod { get; set; } public SignatureMethodType SignatureMethod { get; set; } public ReferenceType Reference { get; set; } }
    public class CanonicalizationMethodType { public string Algorithm { get; set; } }
    public class SignatureMethodType { public string Algorithm { get; set; } }
    public class ReferenceType { public DigestMethodType DigestMethod { get; set; } public byte[] DigestValue { get; set; } }
    public class DigestMethodType { public string Algorithm { get; set; } }
    public class KeyInfoType { public X509DataType X509Data { get; set; } }
    public class X509DataType { public X509IssuerSerialType X509IssuerSerial { get; set; } public byte[] X509Certificate { get; set; } }
    public class X509IssuerSerialType { public string X509IssuerName { get; set; } public string X509SerialNumber { get; set; } }
}
