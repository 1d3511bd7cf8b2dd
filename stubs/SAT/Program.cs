// Stand-in for the SAT's mass download web services (Autenticacion, SolicitaDescarga, VerificaSolicitudDescarga,
// DescargaMasiva): a SOAP 1.1 server on 127.0.0.1 whose packages are zips of the CFDI XML files of a folder.
// It also answers the CFDI status query (ConsultaCFDI.cs), the licence services (License.cs) and the central request service (RequestServer.cs).
// Usage: SAT [port] [cfdi folder] [Lorvavex.sys holding the EncryptionKey]
using System.Net;
using System.Text;
using System.Xml.Linq;

int port = args.Length > 0 ? int.Parse(args[0]) : 14380;
var sat = new SatService(args.Length > 1 ? args[1] : ".");
var central = new RequestServer(args.Length > 2 ? args[2] : "Lorvavex.sys");
var http = new HttpListener();
// Only loopback is bound, over plain HTTP, unlike the SAT's public HTTPS endpoints.
http.Prefixes.Add($"http://127.0.0.1:{port}/");
http.Start();
Console.WriteLine($"SAT stand-in on 127.0.0.1:{port}, CFDI from {Path.GetFullPath(sat.Folder)}");
while (true)
{
    HttpListenerContext ctx = http.GetContext();
    _ = Task.Run(() => Handle(ctx));
}

void Handle(HttpListenerContext ctx)
{
    XElement header = null, body;
    int status = 200;
    try
    {
        XElement env = XElement.Load(ctx.Request.InputStream);
        string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
        string token = ctx.Request.Headers["Authorization"];
        XElement request = env.Element(Soap.Ns + "Body")?.Elements().FirstOrDefault() ?? throw new SoapFault("Sin cuerpo");
        body = action switch
        {
            SatService.NsAut + "/IAutenticacion/Autentica" => sat.Autentica(env, out header),
            SatService.NsSat + "/ISolicitaDescargaService/SolicitaDescarga" => sat.SolicitaDescarga(request, token),
            SatService.NsSat + "/IVerificaSolicitudDescargaService/VerificaSolicitudDescarga" => sat.VerificaSolicitudDescarga(request, token),
            SatService.NsSat + "/IDescargaMasivaTercerosService/Descargar" => sat.Descargar(request, token, out header),
            ConsultaCFDI.Action => ConsultaCFDI.Consulta(request, sat.Folder),
            License.Ns + "GetProject" => License.GetProject(request),
            _ when action.StartsWith(License.Ns) => central.Handle(action[License.Ns.Length..], request),
            _ => throw new SoapFault("Acción desconocida: " + action)
        };
    }
    catch (Exception ex)
    {
        status = 500;
        body = new XElement(Soap.Ns + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message));
        if (ex is not SoapFault) Console.Error.WriteLine(ex);
    }
    byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap.Ns + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.Ns.NamespaceName),
        header == null ? null : new XElement(Soap.Ns + "Header", header), new XElement(Soap.Ns + "Body", body)).ToString(SaveOptions.DisableFormatting));
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "text/xml; charset=utf-8";
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}

static class Soap { public static readonly XNamespace Ns = "http://schemas.xmlsoap.org/soap/envelope/"; }

class SoapFault(string message) : Exception(message) { }
