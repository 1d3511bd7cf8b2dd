/*
 * Lets the user choose a month and year and writes them onto every record in gMaestraInfoList. The
 * caller must set gMaestraInfoList and gMaestraBal before showing the form. On load, the editors
 * are prefilled from the first record. On accept, FormIsValid runs first; then each record gets
 * the month name and year, is saved through gMaestraBal, and gets a log entry if the save reports
 * changed rows. Any exception, from validation or saving, is shown in a message box and leaves the
 * form open.
 */
using System;
using VeldeTix.EntityObjects;
using System.Windows.Forms;
using System.Collections.Generic;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
namespace AuditaNET.Forms
{
    public partial class xANC150010 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        public xANC150010()
        {
            InitializeComponent();
        }
        public List<CLS_gMaestraInfo> gMaestraInfoList { get; set; }
        public CLS_gMaestraBAL gMaestraBal { get; set; }
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        /// <summary>
        /// Returns true or throws, never false. The exception message is what
        /// AceptSimpleButton_Click shows to the user.
        /// </summary>
        bool FormIsValid()
        {
            if (String.IsNullOrEmpty((MonthComboBoxEdit.EditValue).ToString())) { MonthComboBoxEdit.Focus(); throw new Exception("Debe establecer un mes."); };
            if (String.IsNullOrEmpty((AnioSpinEdit.EditValue).ToString())) { AnioSpinEdit.Focus(); throw new Exception("Debe establecer un año"); };
            // The year must be 2011 or later: 2010 throws, 2011 passes.
            if (Convert.ToInt32(AnioSpinEdit.EditValue) < 2011) { throw new Exception("Debeestablecer un año igual o superior al 2011"); };
            return true;
        }
        private void xANC150010_Load(object sender, EventArgs e)
        {
            // bStart and bEnableEvents gate the one-time setup; the finally resets them so events
            // are enabled and the accept button can run.
            if (bStart)
            {
                bStart = !bStart;
                if (bEnableEvents)
                {
                    bEnableEvents = !bEnableEvents;
                    try
                    {
                        this.FormNameBarStaticItem.Caption = this.Name;
                        if (gMaestraInfoList != null && gMaestraInfoList.Count > 0)
                        {
                            // Only the first record prefills the editors. On accept, every record
                            // in the list is overwritten with the chosen values.
                            MonthComboBoxEdit.SelectedItem = gMaestraInfoList[0].Mes;
                            AnioSpinEdit.EditValue = gMaestraInfoList[0].Año;
                        }
                    }
                    catch (Exception eox)
                    {
                        MessageBox.Show(eox.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    finally
                    {
                        bStart = true;
                        bEnableEvents = true;
                    }
                }
            }
        }

        private void CancelSimpleButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AceptSimpleButton_Click(object sender, EventArgs e)
        {
            // Clearing bEnableEvents blocks a second click from starting another save while this
            // one runs. The finally block restores it.
            if (bEnableEvents)
            {
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    if (FormIsValid())
                    {   
                        // With a null or empty list, nothing is saved and the form stays open,
                        // because Close is inside this branch.
                        if(gMaestraInfoList != null && gMaestraInfoList.Count > 0 )
                        {
                            foreach(CLS_gMaestraInfo tx in gMaestraInfoList)
                            {
                                tx.Mes = (MonthComboBoxEdit.SelectedItem).ToString();
                                tx.Año = Convert.ToInt32(AnioSpinEdit.EditValue);
                                // The return value is treated as a count of changed rows; only a
                                // positive count is logged. The log key is Serie followed by Folio
                                // plus ".xml": Serie "A" and Folio 15 give "A15.xml".
                                int iRowMod = gMaestraBal.Save(tx, null, null);
                                if (iRowMod > 0)
                                {
                                    CLS_BitacoraBAL.PushBitacora("Cambiar de mes o año", String.Format("{0}{1}.xml", tx.Serie, tx.Folio), String.Format("ID: {0},  Archivo {1} ", tx.ID, String.Format("{0}{1}.xml", tx.Serie, tx.Folio)), 0, "Actualizado OK", tx.Origen, "");
                                }
                            }

                            // Close runs only after every record is saved. An exception partway
                            // through leaves the earlier records saved and the form open.
                            this.Close();
                        }
                    }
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
}
