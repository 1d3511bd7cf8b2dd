// Stand-in for the SAT's mass download web services: a token for a request signed with a FIEL certificate, each
// download request recorded, and each package a zip of the CFDI XML files (of the folder given) that match the
// request's RFC (emisor or receptor) and dates (Fecha of the comprobante); for a Metadata request, one text file of their metadata lines.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

class SatService(string folder)
{
    public const string NsAut = "http://DescargaMasivaTerceros.gob.mx";
    public const string NsSat = "http://DescargaMasivaTerceros.sat.gob.mx";
    const string NsWsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    const string NsWsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
    static readonly XNamespace Sat = NsSat, Aut = NsAut, Wsse = NsWsse, Wsu = NsWsu, Dsig = SignedXml.XmlDsigNamespaceUrl;
    const int CfdiPorPaquete = 1000;

    readonly byte[] m_Key = RandomNumberGenerator.GetBytes(32);
    readonly ConcurrentDictionary<string, Solicitud> m_Solicitudes = new();

    public string Folder => folder;

    class Solicitud
    {
        public string Id, RfcSolicitante, RfcEmisor, RfcReceptor, Tipo;
        public DateTime FechaInicial, FechaFinal;
        public List<string[]> Paquetes; // files of each package, once verified
    }

    /// <summary>Autentica: the WS-Security header must hold the certificate and a Timestamp signed with its key.</summary>
    public XElement Autentica(XElement env, out XElement header)
    {
        XElement security = env.Element(Soap.Ns + "Header")?.Element(Wsse + "Security") ?? throw new SoapFault("Falta el encabezado de seguridad");
        string b64 = (string)security.Element(Wsse + "BinarySecurityToken") ?? throw new SoapFault("Falta el certificado");
        X509Certificate2 cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(b64));
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(env.ToString(SaveOptions.DisableFormatting));
        var signed = new WsuSignedXml(doc);
        signed.LoadXml((XmlElement)(doc.GetElementsByTagName("Signature", Dsig.NamespaceName)[0] ?? throw new SoapFault("Falta la firma")));
        if (!signed.CheckSignature(cert, true) || signed.SignedInfo.References.Count != 1 || ((Reference)signed.SignedInfo.References[0]).Uri != "#" + (string)security.Element(Wsu + "Timestamp")?.Attribute(Wsu + "Id"))
            throw new SoapFault("La firma no es válida");
        if ((DateTime?)security.Element(Wsu + "Timestamp")?.Element(Wsu + "Expires") < DateTime.UtcNow) throw new SoapFault("La solicitud expiró");
        if (cert.NotAfter < DateTime.Now || cert.NotBefore > DateTime.Now) throw new SoapFault("Certificado caduco");
        DateTime created = DateTime.UtcNow, expires = created.AddMinutes(5);
        string payload = $"{cert.SerialNumber}|{Rfc(cert)}|{expires.Ticks}";
        string token = B64(Encoding.UTF8.GetBytes(payload)) + "." + B64(HMACSHA256.HashData(m_Key, Encoding.UTF8.GetBytes(payload)));
        header = new XElement(Wsse + "Security", new XElement(Wsu + "Timestamp", new XAttribute(Wsu + "Id", "_0"),
            new XElement(Wsu + "Created", created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")), new XElement(Wsu + "Expires", expires.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"))));
        return new XElement(Aut + "AutenticaResponse", new XElement(Aut + "AutenticaResult", token));
    }

    public XElement SolicitaDescarga(XElement request, string authorization)
    {
        XElement s = request.Element(Sat + "solicitud");
        string rfcReceptor = (string)s?.Attribute("RfcReceptor") ?? s?.Element(Sat + "RfcReceptores")?.Element(Sat + "RfcReceptor")?.Value;
        var sol = new Solicitud
        {
            Id = Guid.NewGuid().ToString().ToUpperInvariant(),
            RfcSolicitante = (string)s?.Attribute("RfcSolicitante"),
            RfcEmisor = Blank((string)s?.Attribute("RfcEmisor")),
            RfcReceptor = Blank(rfcReceptor),
            Tipo = (string)s?.Attribute("TipoSolicitud")
        };
        (string cod, string msg) = Check(s, sol.RfcSolicitante, authorization);
        if (cod == null && (!DateTime.TryParse((string)s.Attribute("FechaInicial"), out sol.FechaInicial) || !DateTime.TryParse((string)s.Attribute("FechaFinal"), out sol.FechaFinal) || sol.FechaInicial > sol.FechaFinal))
            (cod, msg) = ("301", "XML Mal Formado: fechas no válidas");
        else if (cod == null && sol.RfcSolicitante != sol.RfcEmisor && sol.RfcSolicitante != sol.RfcReceptor)
            (cod, msg) = ("5001", "Tercero no autorizado");
        else if (cod == null && sol.Tipo != "CFDI" && sol.Tipo != "Metadata")
            (cod, msg) = ("301", "XML Mal Formado: TipoSolicitud solo puede ser CFDI o Metadata");
        // Requests are stored with no check for duplicates, unlike the SAT service, which answers
        // CodEstatus 5005 to a request that repeats one still in force.
        if (cod == null) m_Solicitudes[sol.Id] = sol;
        Console.WriteLine($"SolicitaDescarga {sol.RfcSolicitante} {sol.RfcEmisor}->{sol.RfcReceptor} {sol.FechaInicial:s}..{sol.FechaFinal:s}: {cod ?? "5000"} {sol.Id}");
        return new XElement(Sat + "SolicitaDescargaResponse", new XElement(Sat + "SolicitaDescargaResult",
            cod == null ? new XAttribute("IdSolicitud", sol.Id) : null, new XAttribute("CodEstatus", cod ?? "5000"), new XAttribute("Mensaje", msg ?? "Solicitud Aceptada")));
    }

    /// <summary>The request is ready at its first verification: its packages are the matching files then.</summary>
    public XElement VerificaSolicitudDescarga(XElement request, string authorization)
    {
        XElement s = request.Element(Sat + "solicitud");
        string rfc = (string)s?.Attribute("RfcSolicitante");
        (string cod, string msg) = Check(s, rfc, authorization);
        var result = new XElement(Sat + "VerificaSolicitudDescargaResult");
        Solicitud sol = cod == null ? m_Solicitudes.GetValueOrDefault((string)s.Attribute("IdSolicitud") ?? "") : null;
        if (cod == null && (sol == null || sol.RfcSolicitante != rfc))
            (cod, msg) = ("5004", "No se encontró la solicitud");
        else if (cod == null)
        {
            // The package list is built at the first verification, so the request is finished
            // right away; the SAT service works asynchronously and can first report
            // EstadoSolicitud 1 (accepted) or 2 (in process) before 3.
            lock (sol) sol.Paquetes ??= Cfdis(sol).Chunk(CfdiPorPaquete).ToList();
            bool hay = sol.Paquetes.Count > 0;
            result.Add(new XAttribute("EstadoSolicitud", hay ? 3 : 5), new XAttribute("CodigoEstadoSolicitud", hay ? "5000" : "5004"),
                new XAttribute("NumeroCFDIs", sol.Paquetes.Sum(p => p.Length)),
                sol.Paquetes.Select((p, i) => new XElement(Sat + "IdsPaquetes", $"{sol.Id}_{i + 1:00}")));
            msg = hay ? "Solicitud Aceptada" : "No se encontró la información";
        }
        result.SetAttributeValue("CodEstatus", cod ?? "5000");
        result.SetAttributeValue("Mensaje", msg);
        return new XElement(Sat + "VerificaSolicitudDescargaResponse", result);
    }

    public XElement Descargar(XElement request, string authorization, out XElement header)
    {
        XElement p = request.Element(Sat + "peticionDescarga");
        string rfc = (string)p?.Attribute("RfcSolicitante"), id = (string)p?.Attribute("IdPaquete") ?? "";
        (string cod, string msg) = Check(p, rfc, authorization);
        string paquete = null;
        int sep = id.LastIndexOf('_'), n = 0;
        Solicitud sol = sep < 0 ? null : m_Solicitudes.GetValueOrDefault(id[..sep]);
        if (cod == null && (sol == null || sol.RfcSolicitante != rfc || sol.Paquetes == null || !int.TryParse(id[(sep + 1)..], out n) || n < 1 || n > sol.Paquetes.Count))
            (cod, msg) = ("5004", "No se encontró el paquete");
        else if (cod == null)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                if (sol.Tipo == "Metadata")
                    using (var w = new StreamWriter(zip.CreateEntry(id + ".txt").Open()))
                    {
                        w.WriteLine("Uuid~RfcEmisor~NombreEmisor~RfcReceptor~NombreReceptor~RfcPac~FechaEmision~FechaCertificacionSat~Monto~EfectoComprobante~Estatus~FechaCancelacion");
                        foreach (string file in sol.Paquetes[n - 1]) w.WriteLine(Metadata(file));
                    }
                else
                    foreach (string file in sol.Paquetes[n - 1])
                        zip.CreateEntryFromFile(file, (Uuid(file) ?? Path.GetFileNameWithoutExtension(file)) + ".xml");
            paquete = Convert.ToBase64String(ms.ToArray());
        }
        Console.WriteLine($"Descargar {id}: {cod ?? "5000"}");
        header = new XElement(Sat + "respuesta", new XAttribute("CodEstatus", cod ?? "5000"), new XAttribute("Mensaje", msg ?? "Solicitud Aceptada"));
        return new XElement(Sat + "RespuestaDescargaMasivaTercerosSalida", new XElement(Sat + "Paquete", paquete));
    }

    /// <summary>
    /// The token of the Authorization header (WRAP access_token="...") must be one this service gave and unexpired,
    /// and the request's signature must carry the same certificate (DigestValue its hash) of the RFC solicitante.
    /// </summary>
    (string, string) Check(XElement request, string rfcSolicitante, string authorization)
    {
        if (request == null) return ("301", "XML Mal Formado");
        string[] t = (authorization ?? "").Split('"') is var a && a.Length > 1 ? Uri.UnescapeDataString(a[1]).Split('.') : [];
        string payload;
        try
        {
            payload = t.Length == 2 && CryptographicOperations.FixedTimeEquals(UnB64(t[1]), HMACSHA256.HashData(m_Key, UnB64(t[0]))) ? Encoding.UTF8.GetString(UnB64(t[0])) : null;
        }
        catch (FormatException) { payload = null; }
        string[] tk = payload?.Split('|');
        if (tk == null || new DateTime(long.Parse(tk[2])) < DateTime.UtcNow) return ("300", "Usuario No Válido: token no válido o expirado");
        XElement sig = request.Element(Dsig + "Signature");
        string b64 = sig?.Descendants(Dsig + "X509Certificate").FirstOrDefault()?.Value;
        if (string.IsNullOrWhiteSpace(b64)) return ("302", "Sello Mal Formado: falta el certificado");
        X509Certificate2 cert;
        try { cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(b64)); }
        catch (Exception) { return ("305", "Certificado Inválido"); }
        string digest = sig.Descendants(Dsig + "DigestValue").FirstOrDefault()?.Value;
        if (cert.SerialNumber != tk[0] || digest != Convert.ToBase64String(SHA1.HashData(cert.RawData))) return ("305", "Certificado Inválido");
        if (Rfc(cert) != rfcSolicitante) return ("303", "Sello no corresponde con RfcSolicitante");
        return (null, null);
    }

    /// <summary>The CFDI XML files of the folder whose comprobante matches the request's RFCs and dates.</summary>
    IEnumerable<string> Cfdis(Solicitud s)
    {
        foreach (string file in Directory.EnumerateFiles(folder, "*.xml", SearchOption.AllDirectories).Order())
        {
            XElement c;
            try { c = XElement.Load(file); } catch (XmlException) { continue; }
            if (c.Name.LocalName != "Comprobante" || !DateTime.TryParse((string)c.Attribute("Fecha"), out DateTime fecha)) continue;
            string emisor = (string)c.Elements().FirstOrDefault(e => e.Name.LocalName == "Emisor")?.Attribute("Rfc");
            string receptor = (string)c.Elements().FirstOrDefault(e => e.Name.LocalName == "Receptor")?.Attribute("Rfc");
            if ((s.RfcEmisor == null || s.RfcEmisor == emisor) && (s.RfcReceptor == null || s.RfcReceptor == receptor) && fecha >= s.FechaInicial && fecha <= s.FechaFinal)
                yield return file;
        }
    }

    /// <summary>The metadata line of a CFDI: its stamp, parties, dates, total and type (active, not cancelled).</summary>
    static string Metadata(string file)
    {
        XElement c = XElement.Load(file);
        XElement E(string name) => c.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
        XElement em = E("Emisor"), re = E("Receptor"), t = E("TimbreFiscalDigital");
        // The Estatus column is fixed at "1" and FechaCancelacion is left empty for every file,
        // unlike the SAT metadata, which gives 0 and the cancellation date for a cancelled
        // comprobante.
        return string.Join("~", (string)t?.Attribute("UUID"), (string)em?.Attribute("Rfc"), (string)em?.Attribute("Nombre"), (string)re?.Attribute("Rfc"),
            (string)re?.Attribute("Nombre"), (string)t?.Attribute("RfcProvCertif"), ((string)c.Attribute("Fecha"))?.Replace('T', ' '),
            ((string)t?.Attribute("FechaTimbrado"))?.Replace('T', ' '), (string)c.Attribute("Total"), (string)c.Attribute("TipoDeComprobante"), "1", "");
    }

    static string Uuid(string file) =>
        (string)XElement.Load(file).Descendants().FirstOrDefault(e => e.Name.LocalName == "TimbreFiscalDigital")?.Attribute("UUID");

    /// <summary>The RFC of a FIEL certificate: x500UniqueIdentifier (2.5.4.45) of the subject, "RFC / RFC del representante".</summary>
    static string Rfc(X509Certificate2 cert) =>
        cert.SubjectName.EnumerateRelativeDistinguishedNames().FirstOrDefault(r => r.GetSingleElementType().Value == "2.5.4.45")?.GetSingleElementValue()?.Split('/')[0].Trim();

    static string Blank(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static byte[] UnB64(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));

    /// <summary>Finds the element a Reference names by its wsu:Id.</summary>
    class WsuSignedXml(XmlDocument doc) : SignedXml(doc)
    {
        public override XmlElement GetIdElement(XmlDocument document, string idValue) =>
            base.GetIdElement(document, idValue) ?? (XmlElement)document.SelectSingleNode($"//*[@*[local-name()='Id' and namespace-uri()='{NsWsu}']='{idValue}']");
    }
}
