// Stand-in for the central AuditaNET server's request service (SOAP actions http://tempuri.org/<Operation>:
// Exist/Get/Save/Update/Find + RequestSAT, DownloadSAT, ClientSAT, PackageBackSAT, RecordPackageSAT, GetFilePackageBackSAT).
// Each call sends an Operation document naming a table (Solicitud, Descarga, Cliente, RespaldoPaquete...) and one entity,
// its values encrypted as CLS_Encryption does (AES-256 CBC, IV first, Base64, key SHA-256 of the EncryptionKey setting of
// Lorvavex.sys). The records are kept in memory; nothing saves clients, so no client has central backup or analysis.
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

class RequestServer(string settingsFile)
{
    readonly byte[] m_Key = File.Exists(settingsFile) ? File.ReadLines(settingsFile).Where(l => !l.TrimStart().StartsWith('#')).Select(l => l.Split('=', 2))
        .Where(p => p.Length == 2 && p[0].Trim().Equals("EncryptionKey", StringComparison.OrdinalIgnoreCase)).Select(p => SHA256.HashData(Encoding.UTF8.GetBytes(p[1].Trim()))).FirstOrDefault() : null;
    readonly Dictionary<string, List<Dictionary<string, string>>> m_Tables = [];
    readonly Dictionary<string, byte[]> m_Files = []; // package backups by Id

    public XElement Handle(string op, XElement request)
    {
        XNamespace ns = License.Ns;
        string verb = new[] { "GetFile", "Exist", "Get", "Save", "Update", "Find" }.FirstOrDefault(op.StartsWith);
        if (verb == null || !op.EndsWith("SAT")) throw new SoapFault("Operación desconocida: " + op);
        if (m_Key == null) throw new SoapFault("Sin EncryptionKey en " + settingsFile);
        string value = "0", message = "", comments = "", table = "";
        var found = new List<Dictionary<string, string>>();
        byte[] file = null;
        try
        {
            XElement o = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "Operation") ?? throw new Exception("Falta el documento Operation");
            foreach (XAttribute a in o.Element("Access")?.Elements().Attributes() ?? throw new Exception("Falta el acceso")) Decrypt(a.Value);
            table = Decrypt((string)o.Element("Configuration")?.Element("Table")?.Attribute("Name"));
            Dictionary<string, string> entity = o.Element("Entities")?.Element("Entity")?.Attributes().ToDictionary(a => a.Name.LocalName, a => Decrypt(a.Value));
            if (string.IsNullOrEmpty(table) || entity == null) throw new Exception("Falta la tabla o la entidad");
            entity.TryGetValue("Id", out string id);
            lock (m_Tables)
            {
                if (!m_Tables.TryGetValue(table, out var rows)) m_Tables[table] = rows = [];
                Dictionary<string, string> row = rows.Find(r => r["Id"] == id);
                if (verb == "Save" && row == null)
                    rows.Add(row = new Dictionary<string, string> { ["Id"] = (rows.Count + 1).ToString() });
                if (verb is "Save" or "Update" && row != null)
                {
                    foreach (var p in entity.Where(p => p.Key != "Id")) row[p.Key] = p.Value;
                    if (request.Elements().FirstOrDefault(e => e.Name.LocalName == "contentFile") is XElement c) m_Files[row["Id"]] = Convert.FromBase64String(c.Value);
                    found.Add(row);
                }
                else if (verb is not "Save" and not "Update")
                    found = rows.Where(r => entity.All(p => r.GetValueOrDefault(p.Key) == p.Value)).Reverse().ToList();
                value = verb switch { "Get" => found.FirstOrDefault()?["Id"] ?? "0", "Save" => row["Id"], _ => found.Count.ToString() };
                message = found.Count > 0 ? "Correcto" : "No se encontró el registro";
                if (verb == "GetFile" && found.Count > 0 && !m_Files.TryGetValue(found[0]["Id"], out file)) message = "El paquete no tiene archivo respaldado";
            }
        }
        catch (Exception ex) { comments = ex.Message; found.Clear(); }
        Console.WriteLine($"{op} {table}: {value} {message}{comments}");
        if (verb == "GetFile")
            return new XElement(ns + (op + "Response"), new XElement(ns + (op + "Result"), file == null ? null : Convert.ToBase64String(file)),
                new XElement(ns + "ErrorMssg", file == null ? message + comments : ""));
        var response = new XElement("Response", new XElement("Answer", new XElement("Result", new XAttribute("Value", Encrypt(value)),
            new XAttribute("Message", Encrypt(message)), new XAttribute("Comments", Encrypt(comments)))),
            new XElement("Entities", found.Select(r => new XElement("Entity", r.Select(p => new XAttribute(p.Key, Encrypt(p.Value)))))));
        return new XElement(ns + (op + "Response"), new XElement(ns + (op + "Result"), response.ToString(SaveOptions.DisableFormatting)));
    }

    string Encrypt(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        using var aes = Aes.Create();
        aes.Key = m_Key;
        return Convert.ToBase64String([.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)]);
    }

    string Decrypt(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        byte[] data = Convert.FromBase64String(text);
        using var aes = Aes.Create();
        aes.Key = m_Key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
    }
}
