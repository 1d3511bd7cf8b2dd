// Stand-in for Crystal Reports (CrystalDecisions.CrystalReports.Engine, CrystalDecisions.Shared).
// It renders NOTHING: no report engine is rebuilt here. ReportDocument keeps the report file, logon and
// parameter values it is given so the calling code runs, and ExportToDisk writes a file that says the
// report was not rendered and lists those values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { NoFormat, CrystalReport, RichText, WordForWindows, Excel, PortableDocFormat, HTML32, HTML40, ExcelRecord, Text, CharacterSeparatedValues, TabSeperatedText, EditableRTF, Xml, RPTR, ExcelWorkbook }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        readonly List<KeyValuePair<string, object>> m_Parameters = new List<KeyValuePair<string, object>>();
        string m_Logon, m_FileName;

        public void Load(string filename)
        {
            if (!File.Exists(filename)) throw new FileNotFoundException("Load report failed.", filename);
            m_FileName = filename;
        }
        public void SetDatabaseLogon(string user, string password, string server, string database) { m_Logon = $"{server}/{database} ({user})"; }
        public void SetParameterValue(string name, object val) { m_Parameters.RemoveAll(p => p.Key == name); m_Parameters.Add(new KeyValuePair<string, object>(name, val)); }
        /// <summary>
        /// Stores the value under "#" plus the index, separate from any value set by that
        /// parameter's name. The real ReportDocument sets the parameter at that position.
        /// </summary>
        public void SetParameterValue(int index, object val) => SetParameterValue("#" + index, val);

        /// <summary>Writes a file stating that nothing was rendered (a one-page PDF for PortableDocFormat, text otherwise).</summary>
        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            var lines = new List<string> { "Crystal Reports stand-in: this report was NOT rendered.", "Report: " + Path.GetFileName(m_FileName ?? "(none)") };
            if (m_Logon != null) lines.Add("Database: " + m_Logon);
            lines.AddRange(m_Parameters.Select(p => $"Parameter {p.Key} = {p.Value}"));
            if (formatType != ExportFormatType.PortableDocFormat) { File.WriteAllLines(fileName, lines); return; }
            string text = string.Join(" ", lines.Select((l, i) => $"({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj{(i < lines.Count - 1 ? " T*" : "")}"));
            string content = "BT /F1 11 Tf 14 TL 50 780 Td " + text + " ET";
            var objs = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {Encoding.GetEncoding(1252).GetByteCount(content)} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n"); var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append($"{o:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllBytes(fileName, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }

        /// <summary>
        /// Only forgets the file name and keeps the logon and parameters, whereas the real Close
        /// unloads the report.
        /// </summary>
        public void Close() { m_FileName = null; }
        public void Dispose() => Close();
    }
}
