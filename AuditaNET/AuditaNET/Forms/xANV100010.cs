/*
 * Shows the XML text of one gMaestraInfo record in a WebBrowser. The XML is parsed, saved to a
 * file in the current directory, and the browser navigates to that file. The caller must set
 * gMaestraInfo before Load runs StartXMLView. The file is deleted once the document finishes
 * loading, or when the form closes.
 */
using System;
using VeldeTix.EntityObjects;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;

namespace AuditaNET.Forms
{
    public partial class xANV100010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        public xANV100010()
        {
            InitializeComponent();
        }
        public CLS_gMaestraInfo gMaestraInfo { get; set; }


        void StartXMLView()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null XmlResolver keeps LoadXml from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                String XmlPath = "";
                xmlDoc.LoadXml(gMaestraInfo.XML.Trim());
                // The file is named Serie-ID.xml: Serie "A" and ID 7 give "A-7.xml".
                XmlPath = String.Format("{0}-{1}.xml", gMaestraInfo.Serie, gMaestraInfo.ID);
                XmlPath = Path.Combine(Environment.CurrentDirectory, XmlPath);
                xmlDoc.Save(XmlPath);
                WebBrowserDocumentCompletedEventHandler onLoaded = null;
                onLoaded = (s, a) =>
                {
                    // The handler unsubscribes itself and can run twice, once on load and once on
                    // close. Delete errors are ignored, so the second run is harmless.
                    webBrowser1.DocumentCompleted -= onLoaded;
                    try
                    {
                        File.Delete(XmlPath);
                    }
                    catch (Exception) { }
                };
                webBrowser1.DocumentCompleted += onLoaded;
                // Without DocumentCompleted (no browser engine under Mono) the file is deleted when the viewer closes.
                FormClosed += (s, a) => onLoaded(s, null);
                webBrowser1.Navigate(XmlPath);
            }
            catch (Exception ef)
            {
                // Only the message is kept in the new exception; Load catches it.
                throw new Exception(ef.Message);
            }
        }

        private void xANV100010_Load(object sender, EventArgs e)
        {
            try
            {
                this.FormNameBarStaticItem.Caption = this.Name;
                StartXMLView();
            }
            catch (Exception eox)
            {
                MessageBox.Show(eox.Message + Environment.NewLine + eox.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
