/*
 * Lets the user pick one classification from a lookup and writes its Id into every document of
 * gMaestraInfoList, saving each through CurrentSettings.m_gMaestraBAL. The caller sets both
 * properties before the form loads. Load fills the lookup from CurrentSettings.AgrupacionesBAL and
 * preselects the first document's AgrupacionId. Accept then saves and sets DialogResult.OK, while
 * Cancel closes without saving.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AuditaNET.Forms
{
    /// <summary>Assigns the documents of gMaestraInfoList to the classification (Agrupación) the user picks.</summary>
    public partial class xANC140010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        public xANC140010()
        {
            InitializeComponent();
        }
        public List<CLS_gMaestraInfo> gMaestraInfoList { get; set; }
        public xANC110012.GeneralSettings CurrentSettings { get; set; }

        private void xANC140010_Load(object sender, EventArgs e)
        {
            try
            {
                this.FormNameBarStaticItem.Caption = this.Name;
                this.AgrupacionLookUpEdit.Properties.DisplayMember = "Nombre";
                this.AgrupacionLookUpEdit.Properties.ValueMember = "Id";
                // Any exception here, including one raised when CurrentSettings is not set, goes
                // to the catch below, which shows its message and leaves the lookup without data.
                this.AgrupacionLookUpEdit.Properties.DataSource = CurrentSettings.AgrupacionesBAL.GetEntityObjects();
                // The first document's classification is shown selected.
                if (gMaestraInfoList != null && gMaestraInfoList.Count > 0 && gMaestraInfoList[0].AgrupacionId > 0)
                    this.AgrupacionLookUpEdit.EditValue = gMaestraInfoList[0].AgrupacionId;
            }
            catch (Exception eox)
            {
                MessageBox.Show(eox.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void CancelSimpleButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AceptSimpleButton_Click(object sender, EventArgs e)
        {
            // bEnableEvents turns away a second click while a save is running, and the finally
            // block restores it however the save ends.
            if (!bEnableEvents) return;
            bEnableEvents = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The thrown exception only makes the catch show the message, so the form stays
                // open with the lookup focused.
                if (this.AgrupacionLookUpEdit.EditValue == null) { this.AgrupacionLookUpEdit.Focus(); throw new Exception("Debe seleccionar una agrupación."); }
                int agrupacionId = Convert.ToInt32(this.AgrupacionLookUpEdit.EditValue);
                if (gMaestraInfoList != null)
                    foreach (CLS_gMaestraInfo tx in gMaestraInfoList)
                    {
                        tx.AgrupacionId = agrupacionId;
                        // Documents are saved one at a time. If a Save throws, the earlier ones
                        // are already stored with the new Id, the rest keep their old value, and
                        // DialogResult stays unset.
                        CurrentSettings.m_gMaestraBAL.Save(tx, null, null);
                    }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception eox)
            {
                MessageBox.Show(eox.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }
    }
}
