using System;
using System.Collections;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;

namespace LORVAVEX.MINETRA.WinForms.eBook
{
    /// <summary>Runs the eBook's Crystal reports (RPT folder beside the program).</summary>
    public class CLS_Report
    {
        /// <summary>Connection the report reads with; empty keeps the report's own.</summary>
        public string connectionString { get; set; }

        public static ReportDocument LoadRPT(string RPTPath, Hashtable Parameters) => LoadRPT(RPTPath, Parameters, null);

        /// <summary>Loads the report file and sets its named parameters and, when given, its connection.</summary>
        public static ReportDocument LoadRPT(string RPTPath, Hashtable Parameters, string ConnectionString)
        {
            var doc = new ReportDocument();
            doc.Load(RPTPath);
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                var cs = new SqlConnectionStringBuilder(ConnectionString);
                doc.SetDatabaseLogon(cs.UserID, cs.Password, cs.DataSource, cs.InitialCatalog);
            }
            if (Parameters != null)
                foreach (DictionaryEntry p in Parameters) doc.SetParameterValue(p.Key.ToString(), p.Value);
            return doc;
        }

        public void PerformReport(int ReportId, ArrayList Parameters, int Destination) => PerformReport(ReportId, Parameters, Destination, 0);

        /// <summary>
        /// Runs report ReportId with its parameters in order and shows it (Destination 0, the
        /// screen). With FileAttachId the report file is that attachment instead of the RPT folder's.
        /// </summary>
        public void PerformReport(int ReportId, ArrayList Parameters, int Destination, int FileAttachId)
        {
            string path;
            if (FileAttachId > 0)
            {
                var file = new CLS_FileAttach().GetFileAttach(FileAttachId, true);
                if (file == null || file.FileData == null) throw new Exception("No se encontró el archivo del reporte.");
                path = Path.Combine(Path.GetTempPath(), Path.GetFileName(file.FileName));
                File.WriteAllBytes(path, file.FileData);
            }
            else
                path = new CLS_ReportBAL().GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), ReportId);
            using (ReportDocument doc = LoadRPT(path, null, connectionString))
            {
                if (Parameters != null)
                    for (int i = 0; i < Parameters.Count; i++) doc.SetParameterValue(i, Parameters[i]);
                Show(doc, Path.GetFileNameWithoutExtension(path));
            }
        }

        /// <summary>Renders the report to a PDF in the temporary folder and opens it.</summary>
        internal static void Show(ReportDocument Doc, string Name)
        {
            string pdf = Path.Combine(Path.GetTempPath(), $"{Name}_{DateTime.Now:yyyyMMddHHmmss}.pdf");
            Doc.ExportToDisk(ExportFormatType.PortableDocFormat, pdf);
            try { Process.Start(pdf); }
            catch (Exception) { MessageBox.Show(string.Format("El reporte se generó en {0}", pdf), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }
    }
}
