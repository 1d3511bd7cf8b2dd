// Stand-in for the SAT's CFDI status query service (ConsultaCFDIService, action Consulta): a CFDI of the folder whose
// UUID, RFCs and total match the expresionImpresa (?re=..&rr=..&tt=..&id=..) is "Vigente", any other "No Encontrado".
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

static class ConsultaCFDI
{
    public const string Action = "http://tempuri.org/IConsultaCFDIService/Consulta";
    static readonly XNamespace Ns = "http://tempuri.org/", A = "http://schemas.datacontract.org/2004/07/Sat.Cfdi.Negocio.ConsultaCfdi.Servicio";

    public static XElement Consulta(XElement request, string folder)
    {
        string expresion = (string)request.Element(Ns + "expresionImpresa") ?? "";
        Match m = Regex.Match(expresion, @"re=(.*?)&rr=(.*?)&tt=([0-9.]+)&id=([0-9A-Fa-f-]+)");
        bool vigente = m.Success && Directory.EnumerateFiles(folder, "*.xml", SearchOption.AllDirectories).Any(f => Coincide(f, m));
        Console.WriteLine($"Consulta {expresion}: {(vigente ? "Vigente" : "No Encontrado")}");
        // EsCancelable and EstatusCancelacion are fixed here; the SAT answers them according to
        // each comprobante.
        return new XElement(Ns + "ConsultaResponse", new XElement(Ns + "ConsultaResult", new XAttribute(XNamespace.Xmlns + "a", A.NamespaceName),
            new XElement(A + "CodigoEstatus", vigente ? "S - Comprobante obtenido satisfactoriamente." : "N - 602: Comprobante no encontrado."),
            new XElement(A + "EsCancelable", vigente ? "Cancelable sin aceptación" : ""),
            new XElement(A + "Estado", vigente ? "Vigente" : "No Encontrado"), new XElement(A + "EstatusCancelacion", "")));
    }

    static bool Coincide(string file, Match m)
    {
        XElement c;
        try { c = XElement.Load(file); } catch (XmlException) { return false; }
        string Attr(string node, string name) => (string)c.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == node)?.Attribute(name);
        return c.Name.LocalName == "Comprobante"
            && string.Equals(Attr("TimbreFiscalDigital", "UUID"), m.Groups[4].Value, StringComparison.OrdinalIgnoreCase)
            && Attr("Emisor", "Rfc") == WebUtility.HtmlDecode(m.Groups[1].Value) && Attr("Receptor", "Rfc") == WebUtility.HtmlDecode(m.Groups[2].Value)
            && decimal.TryParse(Attr("Comprobante", "Total"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal total)
            && total == decimal.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
    }
}
