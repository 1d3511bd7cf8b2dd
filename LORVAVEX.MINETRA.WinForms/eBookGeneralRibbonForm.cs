using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace LORVAVEX.MINETRA.WinForms
{
    /// <summary>
    /// Base window of the eBook screens: the ribbon the screens add their pages to, ClientPanel
    /// holding the screen's controls, and a status bar with the form name and the program message.
    /// </summary>
    public class eBookGeneralRibbonForm : RibbonForm
    {
        /// <summary>A text of the status bar.</summary>
        public class StatusItem
        {
            internal readonly ToolStripStatusLabel Label = new ToolStripStatusLabel();
            public string Caption { get => Label.Text; set => Label.Text = value; }
        }

        public RibbonControl RibbonControl;
        public PanelControl ClientPanel;
        public ImageCollection GeneralSmallImageCollection;
        public RepositoryItemProgressBar RepositoryItemProgressBar1;
        public StatusStrip StatusStrip;
        public StatusItem FormNameBarStaticItem = new StatusItem();
        public StatusItem MessageBarStaticItem = new StatusItem();
        /// <summary>Re-entry guard of the screens' handlers.</summary>
        public bool bEnableEvents = true;
        /// <summary>True until the screen's first Load or Activated has run.</summary>
        public bool bStart = true;

        public eBookGeneralRibbonForm()
        {
            GeneralSmallImageCollection = new ImageCollection();
            RepositoryItemProgressBar1 = new RepositoryItemProgressBar();
            RibbonControl = new RibbonControl();
            MessageBarStaticItem.Label.Spring = true;
            MessageBarStaticItem.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            StatusStrip = new StatusStrip();
            StatusStrip.Items.AddRange(new ToolStripItem[] { FormNameBarStaticItem.Label, new ToolStripSeparator(), MessageBarStaticItem.Label });
            ClientPanel = new PanelControl { Dock = DockStyle.Fill };
            Controls.Add(ClientPanel);
            Controls.Add(StatusStrip);
            Controls.Add(RibbonControl);
            Ribbon = RibbonControl;
        }

        /// <summary>Shows a message in the status bar; an empty text clears it.</summary>
        public void SetProgramMessage(string Message)
        {
            MessageBarStaticItem.Caption = Message;
            StatusStrip.Refresh();
        }
    }
}
