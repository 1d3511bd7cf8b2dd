using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Articulo69
{
    /// <summary>Reading of the CSV lists the SAT publishes (article 69 and 69-B).</summary>
    public static class CLS_Excel
    {
        /// <summary>
        /// Every line of the file as a row, titles and header included, split at commas outside
        /// double quotes; the table has as many columns as the widest line.
        /// </summary>
        public static DataTable GetCSVFileData(string path)
        {
            var dt = new DataTable(Path.GetFileNameWithoutExtension(path));
            foreach (string line in File.ReadAllLines(path, Encoding.GetEncoding("ISO-8859-1")))
            {
                var fields = new List<string>();
                var sb = new StringBuilder();
                bool quoted = false;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else if (c == '"') quoted = !quoted;
                    else if (c == ',' && !quoted) { fields.Add(sb.ToString()); sb.Clear(); }
                    else sb.Append(c);
                }
                fields.Add(sb.ToString());
                while (dt.Columns.Count < fields.Count) dt.Columns.Add();
                dt.Rows.Add(fields.ToArray());
            }
            return dt;
        }
    }
}
