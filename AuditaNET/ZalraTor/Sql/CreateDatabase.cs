// Creates the database objects of AuditaNET on the server and system database that Lorvavex.sys names:
// every Sql/*.sql file beside the program, in name order, split at its GO lines (those named *Estuder* in the
// Estuder database). The scripts can run again.
// From the program's folder:  csharp -r:LORVAVEX.PROCNASA.dll Sql/CreateDatabase.cs
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;

var config = new CLS_Config99("Lorvavex");
config.Read();
foreach (string file in Directory.GetFiles("Sql", "*.sql").OrderBy(f => f))
{
    bool estuder = Path.GetFileName(file).Contains("Estuder");
    foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0))
        SqlHelper.ExecuteNonQuery(batch, estuder ? config.EstuderConnectionString : config.SystemConnectionString);
    System.Console.WriteLine("{0}: {1}", estuder ? config.DbEstuder : config.DbSystem, Path.GetFileName(file));
}
