using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid;

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    public static class CLS_Excel
    {
        /// <summary>Writes what the grid shows to an .xlsx file in the temporary folder and opens it.</summary>
        public static void ExportAndOpenExcelFile(GridControl Grid)
        {
            string file = Path.Combine(Path.GetTempPath(), $"{Grid.FindForm()?.Name ?? "Exportacion"}_{DateTime.Now:yyyyMMddHHmmss}.xlsx");
            Grid.ExportToXlsx(file);
            try { Process.Start(file); }
            catch (Exception) { MessageBox.Show(string.Format("Se exportó el archivo {0}", file), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }
    }
}
