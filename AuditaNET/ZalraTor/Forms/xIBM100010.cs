/*
 * Shows a ribbon whose four buttons share one click handler. Each button's Tag (CHK, EMI, REC,
 * ANAB) is passed as text to CLS_MenuOptions, which runs the chosen option.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using ZalraTor.Classes;

namespace ZalraTor.Forms
{
    /// <summary>
    /// Main window: opens the menu options of CLS_MenuOptions (CHK, EMI, REC, ANAB).
    /// </summary>
    public partial class xIBM100010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        public xIBM100010()
        {
            InitializeComponent();
        }

        private void OptionBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Any exception from building or running the option is shown in the error box
                // below, and the window stays open.
                new CLS_MenuOptions(Convert.ToString(e.Item.Tag)).PerformOption();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void xIBM100010_Load(object sender, EventArgs e)
        {
            this.FormNameBarStaticItem.Caption = this.Name;
            this.Text = LORVAVEX.PROCNASA.GLOBAL.SateliteProductName;
        }
    }
}
