/*
 * The older SolicitaDescarga client builds a solicitud element from the request's dates, RFCs,
 * download type and signature. It sends the element through Call and reads IdSolicitud, CodEstatus
 * and Mensaje from SolicitaDescargaResult. The newer namespace holds the request shape with a list
 * of receivers and a client that carries only the endpoint. Both namespaces repeat the signature
 * types as empty subclasses of the shared ones.
 */
using System;
using System.Xml.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences;
using XmlDsig = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences.XmlDsig;

namespace AuditaNET.Requester
{
    // The SAT's SolicitaDescargaService before 2022 (one RfcReceptor attribute).
    public enum TipoDescargaMasivaTerceros { CFDI, Metadata }

    public class SolicitudDescargaMasivaTercero
    {
        public string RfcSolicitante { get; set; }
        public string RfcEmisor { get; set; }
        public string RfcReceptor { get; set; }
        /// <summary>
        /// Dates are written in the sortable s pattern yyyy-MM-ddTHH:mm:ss, with no offset and no
        /// conversion by DateTime.Kind.
        /// </summary>
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public TipoDescargaMasivaTerceros TipoSolicitud { get; set; }
        public XmlDsig.SignatureType Signature { get; set; }
    }

    public class RespuestaSolicitudDescMasTercero
    {
        public string IdSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
    }

    public class SolicitaDescargaServiceClient : CLS_SATClient
    {
        /// <summary>
        /// Both SolicitaDescargaServiceClient classes read the same SolicitaDescarga endpoint from
        /// configuration.
        /// </summary>
        public SolicitaDescargaServiceClient() : base("SolicitaDescarga") { }

        public RespuestaSolicitudDescMasTercero SolicitaDescarga(SolicitudDescargaMasivaTercero solicitud)
        {
            // A null RFC leaves its attribute out, so a request naming only the emitter sends no
            // RfcReceptor.
            XElement body = Call(NsSat + "/ISolicitaDescargaService/SolicitaDescarga", new XElement(Sat("SolicitaDescarga"), new XElement(Sat("solicitud"),
                Attr("FechaInicial", solicitud.FechaInicial.ToString("s")), Attr("FechaFinal", solicitud.FechaFinal.ToString("s")),
                Attr("RfcEmisor", solicitud.RfcEmisor), Attr("RfcReceptor", solicitud.RfcReceptor), Attr("RfcSolicitante", solicitud.RfcSolicitante),
                Attr("TipoSolicitud", solicitud.TipoSolicitud), ToXml(solicitud.Signature))));
            XElement r = body.Element(Sat("SolicitaDescargaResult"));
            // Null when the body has no SolicitaDescargaResult; missing attributes stay null.
            return r == null ? null : new RespuestaSolicitudDescMasTercero { IdSolicitud = (string)r.Attribute("IdSolicitud"), CodEstatus = (string)r.Attribute("CodEstatus"), Mensaje = (string)r.Attribute("Mensaje") };
        }
    }

    /// <summary>
    /// These add no members; they let the namespace's signature names stand for the shared types.
    /// </summary>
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

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService
{
    // The SAT's SolicitaDescargaService since 2022; CLS_SATWSProcess posts the request itself to this client's address.
    public enum TipoDescargaMasivaTerceros { Metadata, CFDI }

    public class SolicitudDescargaMasivaTercero
    {
        public string RfcSolicitante { get; set; }
        public string RfcEmisor { get; set; }
        public string[] RfcReceptores { get; set; }
        public DateTime FechaInicial { get; set; }
        public bool FechaInicialSpecified { get; set; }
        public DateTime FechaFinal { get; set; }
        public bool FechaFinalSpecified { get; set; }
        public TipoDescargaMasivaTerceros TipoSolicitud { get; set; }
        public XmlDsig.SignatureType Signature { get; set; }
    }

    public class RespuestaSolicitudDescMasTercero
    {
        public string IdSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
    }

    public class SolicitaDescargaServiceClient : CLS_SATClient
    {
        /// <summary>
        /// Has no operation of its own, only the endpoint and the inherited transport.
        /// </summary>
        public SolicitaDescargaServiceClient() : base("SolicitaDescarga") { }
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
