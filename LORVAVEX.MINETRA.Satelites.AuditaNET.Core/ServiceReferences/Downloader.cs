/*
 * Descargar sends the package id, the requesting RFC and the signature, and asks Call for the
 * reply header named respuesta. It splits the reply into that header's status and the package,
 * decoded from base64 into a stream. The signature types at the end derive from the shared ones
 * without adding members, so they can be used wherever the shared types are expected.
 */
using System;
using System.IO;
using System.Xml.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences;
using XmlDsig = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences.XmlDsig;

namespace AuditaNET.Downloader
{
    // The SAT's DescargaMasivaTercerosService: Descargar answers the package (a zip) of one IdPaquete.
    public class PeticionDescargaMasivaTerceros
    {
        public string IdPaquete { get; set; }
        public string RfcSolicitante { get; set; }
        public XmlDsig.SignatureType Signature { get; set; }
    }

    /// <summary>The "respuesta" header of the answer.</summary>
    public class RespuestaDescargaMasivaTerceros
    {
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
    }

    /// <summary>The answer: the respuesta header and the package (base64 in the body).</summary>
    public class RespuestaDescargaMasivaTercerosSalida
    {
        public RespuestaDescargaMasivaTerceros respuesta { get; set; }
        public string Paquete { get; set; }
    }

    public class DescargaMasivaTercerosServiceClient : CLS_SATClient
    {
        public DescargaMasivaTercerosServiceClient() : base("DescargaMasiva") { }

        /// <summary>Returns the respuesta header; Paquete is the zip (null when the answer has none).</summary>
        public RespuestaDescargaMasivaTerceros Descargar(PeticionDescargaMasivaTerceros peticionDescarga, out Stream Paquete)
        {
            XElement h;
            // Passing respuesta as the header name is what makes Call fill h.
            XElement body = Call(NsSat + "/IDescargaMasivaTercerosService/Descargar", new XElement(Sat("PeticionDescargaMasivaTercerosEntrada"), new XElement(Sat("peticionDescarga"),
                Attr("IdPaquete", peticionDescarga.IdPaquete), Attr("RfcSolicitante", peticionDescarga.RfcSolicitante), ToXml(peticionDescarga.Signature))), null, "respuesta", out h);
            string paquete = (string)body.Element(Sat("Paquete"));
            // A missing or empty Paquete gives a null stream; otherwise the decoded bytes are
            // wrapped in a MemoryStream at position 0 that the caller owns, and malformed base64
            // throws FormatException.
            Paquete = string.IsNullOrEmpty(paquete) ? null : new MemoryStream(Convert.FromBase64String(paquete));
            // The status depends on the header alone: a reply with a package but no respuesta
            // header returns null while Paquete is still set.
            return h == null ? null : new RespuestaDescargaMasivaTerceros { CodEstatus = (string)h.Attribute("CodEstatus"), Mensaje = (string)h.Attribute("Mensaje") };
        }
    }

    public class SignatureType : XmlDsig.SignatureType { }
    public class SignedInfoType : XmlDsig.SignedInfoType { }
    public class CanonicalizationMethodType : XmlDsig.CanonicalizationMethodType { }
    public class SignatureMethodType : XmlDsig.SignatureMethodType { }
    public class ReferenceType : XmlDsig.ReferenceType { }
    public class DigestMethodType : XmlDsig.DigestMethodType { }
    public class KeyInfoType : XmlDsig.KeyInfoType { }
    public class X509DataType : XmlDsig.X509DataType { }
    public class X509IssuerSerialType : XmlDsig.X509IssuerSerialType { }
}
