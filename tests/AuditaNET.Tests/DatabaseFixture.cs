using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>
    /// One database of the test run on the SQL Server stand-in (test.sh starts it): the program's Lorvavex.sys with
    /// database names of this run, the schema made by the program's own Sql/CreateDatabase.cs, and GLOBAL.CONFIG
    /// and the user set as Program.LoadMainConfiguration sets them.
    /// </summary>
    public class DatabaseFixture
    {
        public static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../AuditaNET/bin/Debug"));
        public static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public DatabaseFixture()
        {
            string run = "T" + DateTime.Now.ToString("MMddHHmmss") + Process.GetCurrentProcess().Id;
            string sys = File.ReadAllText(Path.Combine(ProgramFolder, "Lorvavex.sys")).Replace("=AuditaNET_", "=" + run + "_");
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lorvavex.sys"), sys);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sql"));
            foreach (string f in Directory.GetFiles(Path.Combine(ProgramFolder, "Sql")))
                File.Copy(f, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sql", Path.GetFileName(f)), true);
            var create = Process.Start(new ProcessStartInfo("csharp", "-r:LORVAVEX.PROCNASA.dll Sql/CreateDatabase.cs")
            { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = create.StandardOutput.ReadToEnd() + create.StandardError.ReadToEnd();
            create.WaitForExit();
            if (create.ExitCode != 0 || output.Contains("Exception")) throw new Exception("CreateDatabase: " + output);

            Configure();
            // Project 1 of Projects.sys on this run's databases, for the runs the program starts with [ProjectId=1].
            var projects = System.Xml.Linq.XDocument.Load(Path.Combine(ProgramFolder, "Projects.sys"));
            foreach (var e in projects.Descendants().Where(e => e.Name.LocalName.EndsWith("Database")))
                e.Value = CLS_Encryption.Encrypt(CLS_Encryption.Decrypt(e.Value).Replace("AuditaNET_", run + "_"));
            // Project 2, on a server that is gone.
            var gone = new System.Xml.Linq.XElement(projects.Root.Element("Project"));
            gone.Element("ProjectId").Value = CLS_Encryption.Encrypt("2");
            gone.Element("PasswordServer").Value = CLS_Encryption.Encrypt("127.0.0.1,9");
            projects.Root.Add(gone);
            projects.Save(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys"));
        }

        public static void Configure()
        {
            GLOBAL.CONFIG = new CLS_Config99("Lorvavex", AppDomain.CurrentDomain.BaseDirectory);
            GLOBAL.CONFIG.Read();
            GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
            GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
            GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
            GLOBAL.CONFIG.CLAVE_SISTEMA = "ZalraTor";
            GLOBAL.gUsuario = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByLogin_("admin");
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
