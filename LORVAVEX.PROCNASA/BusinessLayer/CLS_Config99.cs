/*
 * Reads a settings file of key=value lines into an object's string properties, matching keys to
 * property names without regard to case. CLS_Config99 reads name.sys ("Lorvavex" by default) from
 * the given folder or the current one. It then builds each of its three connection strings the
 * file left empty from Server, Username, Password and the matching database name. CLS_ConfigCorp
 * does the same for its one corporate connection string. Read must run before the properties are
 * used, and a missing file makes File.ReadAllLines throw.
 */
using System;
using System.IO;
using System.Reflection;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    /// <summary>
    /// Connection settings read from "name.sys" (key=value lines, # comments) in the working folder or the folder given.
    /// Connection strings not written in the file are built from Server (host,port), the user and the database names.
    /// </summary>
    public class CLS_Config99
    {
        readonly string m_Name, m_Path;

        public CLS_Config99() : this("Lorvavex") { }
        public CLS_Config99(string name, string path = null) { m_Name = name; m_Path = path; }

        public string ProjectName { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string UsernameEstuder { get; set; }
        public string DbSystem { get; set; }
        public string DbPass { get; set; }
        public string DbEstuder { get; set; }
        public string LicenseCode { get; set; }
        public string ProjectCode { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
        public string EncryptionKey { get; set; }
        public string SystemConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
        public string CONN_STRING_SIST { get; set; }
        public string CONN_STRING_PASS { get; set; }
        public string CONN_STRING_BOOK { get; set; }
        public string CLAVE_SISTEMA { get; set; }

        /// <summary>
        /// For example, name "Lorvavex" and no path give Lorvavex.sys in the current directory.
        /// </summary>
        string FileName => Path.Combine(string.IsNullOrEmpty(m_Path) ? Directory.GetCurrentDirectory() : m_Path, m_Name + ".sys");

        public void Read()
        {
            ReadSettings(this, FileName);
            // A connection string written in the file is kept as it is; one is built only when the
            // file left it empty.
            if (string.IsNullOrEmpty(SystemConnectionString)) SystemConnectionString = BuildConnectionString(Server, Username, Password, DbSystem);
            if (string.IsNullOrEmpty(PassConnectionString)) PassConnectionString = BuildConnectionString(Server, Username, Password, DbPass);
            if (string.IsNullOrEmpty(EstuderConnectionString)) EstuderConnectionString = BuildConnectionString(Server, Username, Password, DbEstuder);
        }

        /// <summary>
        /// An empty user selects integrated security and ignores the password. For example, server
        /// "srv,1433", user "app", password "p" and database "DB" give
        /// "server=srv,1433;uid=app;pwd=p;database=DB".
        /// </summary>
        public static string BuildConnectionString(string server, string user, string password, string database) =>
            string.IsNullOrEmpty(user)
                ? string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", database, server)
                : string.Format("server={0};uid={1};pwd={2};database={3}", server, user, password, database);

        /// <summary>Sets each string property of target named by a key of the file.</summary>
        internal static void ReadSettings(object target, string fileName)
        {
            foreach (string line in File.ReadAllLines(fileName))
            {
                int i = line.IndexOf('=');
                // Skips lines with no '=' or with '=' first, and lines whose first non-blank
                // character is '#'.
                if (i <= 0 || line.TrimStart().StartsWith("#")) continue;
                // The key is the text before the first '=', so values such as connection strings
                // may themselves contain '='.
                PropertyInfo p = target.GetType().GetProperty(line.Substring(0, i).Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Unknown keys, non-string properties and read-only ones are ignored; when a key
                // repeats, the last line wins.
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite) p.SetValue(target, line.Substring(i + 1).Trim());
            }
        }
    }

    /// <summary>Corporate settings ("name.sys" in the folder given): the server and database holding the corporate project list.</summary>
    public class CLS_ConfigCorp
    {
        readonly string m_Name, m_Path;
        public CLS_ConfigCorp(string name, string path) { m_Name = name; m_Path = path; }

        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DbMinetra { get; set; }
        public string DbMinetraConnectionString { get; set; }

        public void Read()
        {
            CLS_Config99.ReadSettings(this, Path.Combine(m_Path ?? Directory.GetCurrentDirectory(), m_Name + ".sys"));
            // Built the same way as in CLS_Config99, and only when the file gave no value.
            if (string.IsNullOrEmpty(DbMinetraConnectionString)) DbMinetraConnectionString = CLS_Config99.BuildConnectionString(Server, Username, Password, DbMinetra);
        }
    }
}
