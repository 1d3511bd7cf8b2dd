using System;
using System.IO;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    /// <summary>Saves and restores a grid view's layout as Temp/v{name}.xml in the working folder.</summary>
    public class CLS_xtraGridControl
    {
        /// <summary>One layout name per form and per variant, e.g. "xANC110012_1_Clientes".</summary>
        public static string GetLayoutName(string FormName, string Variant) => $"{FormName}_{Variant}";

        static string LayoutPath(string LayoutName) => Path.Combine(Environment.CurrentDirectory, "Temp", $"v{LayoutName}.xml");

        public void SaveDevexpressLayout(string LayoutName, GridView View)
        {
            string path = LayoutPath(LayoutName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path)) View.SaveLayoutToStream(fs);
        }

        /// <summary>A layout never saved leaves the view as it is.</summary>
        public void RestoreDevexpressLayout(string LayoutName, GridView View)
        {
            string path = LayoutPath(LayoutName);
            if (!File.Exists(path)) return;
            using (FileStream fs = File.OpenRead(path)) View.RestoreLayoutFromStream(fs);
        }
    }
}
