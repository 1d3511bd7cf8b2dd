/*
 * Autentica builds a WS-Security header by hand. The header holds a Timestamp valid from now to
 * five minutes later and a BinarySecurityToken carrying the client certificate. The Timestamp is
 * then signed with the certificate's key, and the signature is appended to the same header.
 * WsuSignedXml lets the signer find the Timestamp by its u:Id. The header is wrapped in
 * CLS_XmlHeader and sent through the shared Call, and the token is read from the body of the
 * reply.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences;

namespace AuditaNET.Authenticator
{
    /// <summary>
    /// Client of the SAT's Autenticacion service: Autentica answers the token (valid 5 minutes) for a
    /// WS-Security header with the FIEL certificate and a Timestamp signed with its key.
    /// </summary>
    public class AutenticacionClient : CLS_SATClient
    {
        private const string NsAut = "http://DescargaMasivaTerceros.gob.mx";
        private const string NsWsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string NsWsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        public AutenticacionClient() : base("Autenticacion") { }

        public string Autentica()
        {
            // The certificate must be set on ClientCredentials before calling and must carry its
            // private key, which signs the Timestamp below.
            X509Certificate2 cert = ClientCredentials.ClientCertificate.Certificate;
            // UTC is needed because the format ends in a literal Z; for a call at 10:00:00.000
            // UTC, Created is 10:00:00.000Z and Expires 10:05:00.000Z.
            DateTime now = DateTime.UtcNow;
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            // The Id values are the anchors the signature uses: _0 is named by the Reference below
            // and X509 by the SecurityTokenReference.
            doc.LoadXml(string.Format("<o:Security xmlns:o=\"{0}\" xmlns:u=\"{1}\"><u:Timestamp u:Id=\"_0\"><u:Created>{2:yyyy-MM-ddTHH:mm:ss.fffZ}</u:Created><u:Expires>{3:yyyy-MM-ddTHH:mm:ss.fffZ}</u:Expires></u:Timestamp>" +
                "<o:BinarySecurityToken u:Id=\"X509\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">{4}</o:BinarySecurityToken></o:Security>",
                NsWsse, NsWsu, now, now.AddMinutes(5), Convert.ToBase64String(cert.RawData)));
            SignedXml signed = new WsuSignedXml(doc) { SigningKey = cert.PrivateKey };
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            Reference reference = new Reference("#_0") { DigestMethod = SignedXml.XmlDsigSHA1Url };
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            XmlElement str = doc.CreateElement("o", "SecurityTokenReference", NsWsse);
            XmlElement r = (XmlElement)str.AppendChild(doc.CreateElement("o", "Reference", NsWsse));
            r.SetAttribute("URI", "#X509");
            r.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
            // KeyInfo points to the BinarySecurityToken by URI instead of repeating the
            // certificate.
            signed.KeyInfo.AddClause(new KeyInfoNode(str));
            signed.ComputeSignature();
            // The Signature is appended after signing, as the last child of Security; it lies
            // outside the signed Timestamp, so the digest stays valid.
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));

            XElement header;
            XElement body = Call(NsAut + "/IAutenticacion/Autentica", new XElement(XName.Get("Autentica", NsAut)), new CLS_XmlHeader(doc.DocumentElement), null, out header);
            return (string)body.Element(XName.Get("AutenticaResult", NsAut));
        }

        /// <summary>Finds the element a Reference names by its wsu:Id.</summary>
        private class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument doc) : base(doc) { }
            /// <summary>
            /// When the base lookup finds nothing, any element having an attribute whose local name
            /// is Id with the matching value is taken, which covers the namespaced u:Id.
            /// </summary>
            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return base.GetIdElement(document, idValue) ?? (XmlElement)document.SelectSingleNode("//*[@*[local-name()='Id']='" + idValue + "']");
            }
        }
    }
}
