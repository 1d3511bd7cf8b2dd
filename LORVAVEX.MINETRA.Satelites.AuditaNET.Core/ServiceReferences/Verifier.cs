/*
 * Both namespaces wrap the same verification. Each client passes the request to
 * CLS_VerificaClient.Verifica with its own response type, so the two versions share the endpoint
 * name, the request elements and the parsing of the result. The request, response and signature
 * classes here add no members to their bases.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences;
using XmlDsig = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.ServiceReferences.XmlDsig;

namespace AuditaNET.Verifier
{
    // The SAT's VerificaSolicitudDescargaService before 2022.
    public class VerificaSolicitudDescargaMasivaTercero : CLS_VerificaSolicitud { }
    public class RespuestaVerificaSolicitudDescMasTercero : CLS_RespuestaVerifica { }

    public class VerificaSolicitudDescargaServiceClient : CLS_VerificaClient
    {
        /// <summary>
        /// Returns null when the reply has no VerificaSolicitudDescargaResult; otherwise
        /// IdsPaquetes is never null and is empty when no package is listed.
        /// </summary>
        public RespuestaVerificaSolicitudDescMasTercero VerificaSolicitudDescarga(VerificaSolicitudDescargaMasivaTercero solicitud) { return Verifica<RespuestaVerificaSolicitudDescMasTercero>(solicitud); }
    }

    /// <summary>
    /// Empty subclasses, so a value of these types can go wherever the shared XmlDsig types are
    /// expected, for example as the request's Signature.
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

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.VerificaSolicitudDescargaService
{
    // The SAT's VerificaSolicitudDescargaService since 2022.
    public class VerificaSolicitudDescargaMasivaTercero : CLS_VerificaSolicitud { }
    public class RespuestaVerificaSolicitudDescMasTercero : CLS_RespuestaVerifica { }

    public class VerificaSolicitudDescargaServiceClient : CLS_VerificaClient
    {
        /// <summary>
        /// Same call and parsing as the older client, since only the response type differs.
        /// </summary>
        public RespuestaVerificaSolicitudDescMasTercero VerificaSolicitudDescarga(VerificaSolicitudDescargaMasivaTercero solicitud) { return Verifica<RespuestaVerificaSolicitudDescMasTercero>(solicitud); }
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
