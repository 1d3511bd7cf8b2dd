/*
 * Accepts only report buttons; any other process type throws with the button's prompt. It finds
 * the RPT file for OptionTypeId in the RPT folder beside the program, loads it with the named
 * parameters and the system connection, and shows it as a PDF named after the prompt.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;
using Report = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report;

namespace LORVAVEX.MINETRA.WinForms.eBOOK
{
    /// <summary>Runs the process behind an eBook button.</summary>
    public class CLS_Process
    {
        /// <summary>A report button runs report OptionTypeId with the named parameters.</summary>
        public void ExecuteProcess(CLS_ButtonInfo Button, Hashtable Parameters)
        {
            if (Button.ProcessType != CLS_ButtonInfo.eType.Report)
                throw new Exception(string.Format("El proceso {0} no es un reporte.", Button.Prompt));
            string path = new CLS_ReportBAL().GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), Convert.ToInt32(Button.OptionTypeId));
            // The report document is disposed after Show has exported the PDF.
            using (var doc = Report.LoadRPT(path, Parameters, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                Report.Show(doc, Button.Prompt);
        }
    }
}
