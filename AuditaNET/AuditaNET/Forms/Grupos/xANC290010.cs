/*
 * Loads the comprobante groups of one month and year for the current satellite into a grid, then
 * runs actions on the rows the user checks. SearchSimpleButton_Click is the single load path: it
 * validates the period, queries CurrentSettings.GruposBAL and creates the check-mark selection on
 * the first load that returns data. Every ribbon action except preview, export and find reads that
 * shared selection and returns early or reports a message while it is null or empty.
 * CurrentSatellite and CurrentSettings are set from outside the form and are needed by Load, the
 * search and each action.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.MINETRA.Satelites.Guardata;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using LORVAVEX.MINETRA.WinForms.eBook;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace AuditaNET.Forms.Grupos
{
    public partial class xANC290010 : eBookGeneralRibbonForm
    {
        /// <summary>
        /// Stays null until a search returns a non-null data source, then stays bound to GridView1
        /// for the life of the form. A null value therefore means no data has been loaded yet.
        /// </summary>
        GridCheckMarksSelection TempGridCheckMarkSelection;
        public xANC290010()
        {
            InitializeComponent();
        }
        #region Utilerias

        /// <summary>
        /// Decides the window title and PDF button visibility on Load, the satellite id sent to the
        /// query, and whether the Guardata report template and QR code path are used in VerFormato.
        /// </summary>
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        /// <summary>
        /// Provides the business objects used here (GruposBAL, m_gMaestraBAL, ComprobanteBAL) and
        /// the report names. It is dereferenced without a null check, so it must be assigned before
        /// the form searches.
        /// </summary>
        public xANC110012.GeneralSettings CurrentSettings { get; set; }

        #endregion
        #region Menus

        private void VistaPreviaBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Previews the grid as currently shown, with its grouping, sorting and the footer
            // Total sum.
            this.GridControl1.ShowPrintPreview();
        }

        private void ExportarExcelBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CLS_Excel.ExportAndOpenExcelFile(this.GridControl1);
        }

        private void BusquedaGrupoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The same button both opens and closes the grid's find panel.
            if (this.GridView1.IsFindPanelVisible)
                this.GridView1.HideFindPanel();
            else
                this.GridView1.ShowFindPanel();
        }

        private void EditaNombreBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

            try
            {

                // Only the first checked row is used. Its idGrupo becomes the document number
                // opened in the "gGruposNombre" book, and the editor is limited to that one
                // document with deletion disabled.
                if (this.TempGridCheckMarkSelection != null && this.TempGridCheckMarkSelection.SelectedCount > 0)
                {
                    DataRowView currentRow = this.TempGridCheckMarkSelection.GetSelectedRow(0) as DataRowView;
                    int documentNumber = Convert.ToInt32(currentRow["idGrupo"]);

                    CLS_Book bookBAL = new CLS_Book();
                    CLS_BookInfo bookInfo = bookBAL.GetBook("gGruposNombre");
                    using (xEBC110014 formDocs = new xEBC110014())
                    {
                        formDocs.BookId = bookInfo.Id;
                        formDocs.DocumentNumber = documentNumber;
                        formDocs.OnlyOneDocument = true;
                        formDocs.DeleteDocumentBarButtonItem.Enabled = false;
                        formDocs.ShowDialog(this);
                    }
                    // Re-runs the current period's query after the dialog closes so a renamed
                    // group appears. Unlike the search button, this path does not check for a null
                    // result or create the selection.
                    this.GridControl1.DataSource = CurrentSettings.GruposBAL.GetGruposInfoBySatellite(this.MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(this.AnioSpinEdit.EditValue), (Int32)CurrentSatellite);
                    this.GridView1.ExpandAllGroups();
                }
                else
                {
                    MessageBox.Show("Debe seleccionar un Grupo para poder editar su nombre.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("EditarNombreGrupoBarButtonItem_ItemClick: " + exc.Message, "", MessageBoxButtons.OK);
            }

        }

        private void ExluirBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // The return inside try still runs the finally block, so the grid is reloaded even
                // when nothing was checked.
                if (this.TempGridCheckMarkSelection == null || this.TempGridCheckMarkSelection.SelectedCount == 0)
                {
                    MessageBox.Show("Ninguna factura seleccionada", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Removes each checked row's link between its gMaestraID and idGrupo, one call per
                // row. If a call throws, links removed earlier stay removed and the remaining rows
                // are skipped.
                for (int i = 0; i < this.TempGridCheckMarkSelection.SelectedCount; i++)
                {
                    DataRowView currentRow = this.TempGridCheckMarkSelection.GetSelectedRow(i) as DataRowView;
                    int gMaestraID = Convert.ToInt32(currentRow["gMaestraID"]);
                    int idGrupo = Convert.ToInt32(currentRow["idGrupo"]);

                    this.CurrentSettings.GruposBAL.Delete(gMaestraID, idGrupo);
                }
                MessageBox.Show("Los comprobantes seleccionados han sido excluidos del grupo correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception exc)
            {
                MessageBox.Show("QuitarBarButtonItem_ItemClick: " + exc.Message);
            }
            finally
            {
                // Reloads the period through the search handler so excluded rows disappear and the
                // check marks reflect the new data.
                this.SearchSimpleButton.PerformClick();
            }
        }
        #endregion
        #region Eventos

        private void xANC290010_Load(object sender, EventArgs e)
        {
            try
            {
                // For the AuditaNET satellite the title gains " SAT" and the PDF button is hidden.
                // Other satellites keep both.
                if (CurrentSatellite == xANC110012.SatelliteType.AuditaNET)
                {
                    this.Text = string.Format("{0} {1}", this.Text, "SAT");
                    this.VerPDFBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
                this.FormNameBarStaticItem.Caption = this.Name;
                this.AnioSpinEdit.EditValue = DateTime.Today.Year;
                // The combo items are in calendar order, so the index is month minus one; in
                // March, 3 - 1 = 2 selects "Marzo".
                this.MonthComboBoxEdit.SelectedIndex = DateTime.Today.Month - 1;
                //1=Enero    2=Febrero   3=Marzo  4=Abril    5=Mayo  6=Junio   7=Julio   8=Agosto  9=Septiembre 10=Octubre   11=Noviembre   12=Diciembre

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void SearchSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Each failed check throws, so the catch below shows the message after focus has
                // moved to the field at fault.
                if (String.IsNullOrEmpty(this.AnioSpinEdit.EditValue.ToString()))
                {
                    this.AnioSpinEdit.Focus();
                    throw new Exception("Debe establecer un año");
                }

                if (String.IsNullOrEmpty(this.MonthComboBoxEdit.SelectedItem.ToString()))
                {
                    this.MonthComboBoxEdit.Focus();
                    throw new Exception("Debe estblecer un mes");
                }

                // The month goes to the query as its displayed name, for example "Marzo", not as a
                // number. The satellite enum goes as its integer value.
                this.GridControl1.DataSource = CurrentSettings.GruposBAL.GetGruposInfoBySatellite(this.MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(this.AnioSpinEdit.EditValue), (Int32)CurrentSatellite);
                this.GridView1.ExpandAllGroups();

                if (this.GridControl1.DataSource == null)
                {
                    MessageBox.Show("No hay Grupos almacenados en este periodo.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // The selection is created only once. Later searches reuse it on the same
                    // GridView1.
                    if (TempGridCheckMarkSelection == null)
                        TempGridCheckMarkSelection = new GridCheckMarksSelection(this.GridView1);
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }

        }

        private void VerXMLBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Nothing happens when no row is checked. Otherwise only the first checked row is
                // shown.
                if (this.TempGridCheckMarkSelection != null && this.TempGridCheckMarkSelection.SelectedCount > 0)
                {
                    DataRowView currentRow = this.TempGridCheckMarkSelection.GetSelectedRow(0) as DataRowView;

                    int idGrupo = Convert.ToInt32(currentRow["idGrupo"]);
                    int idGmaestra = Convert.ToInt32(currentRow["gMaestraId"]);

                    using (xANV100010 formDetalles = new xANV100010())
                    {
                        CLS_gMaestraInfo CurrentgMaestraInfo = new CLS_gMaestraInfo();
                        CurrentgMaestraInfo.XML = CurrentSettings.m_gMaestraBAL.GetXML(idGmaestra);

                        // The Trim comparison also rejects XML that holds only whitespace, which
                        // gets the same message as a missing XML.
                        if (String.IsNullOrEmpty(CurrentgMaestraInfo.XML) || String.Compare(CurrentgMaestraInfo.XML.Trim(), String.Empty, true) == 0)
                            throw new Exception("El registro seleccionado no contiene el XML. Algunas ocaciones el SAT no regresa el XML verique el UUID seleccionado en el portal de contribuyente del SAT.");

                        formDetalles.gMaestraInfo = CurrentgMaestraInfo;
                        formDetalles.ShowDialog();
                    }


                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // Runs after every outcome and leaves event handling enabled with the default
                // cursor.
                base.bEnableEvents = true;
                base.Cursor = Cursors.Default;
            }
        }

        private void VerPDFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (TempGridCheckMarkSelection == null)
                    throw new Exception("Debe seleccionar un Comprobante para poder ver su PDF.");

                if (TempGridCheckMarkSelection.SelectedCount <= 0)
                    throw new Exception("Debe seleccionar un Comprobante para poder ver su PDF.");

                DataRowView currentRow = this.TempGridCheckMarkSelection.GetSelectedRow(0) as DataRowView;
                int idGrupo = Convert.ToInt32(currentRow["idGrupo"]);
                int idgMaestra = Convert.ToInt32(currentRow["gMaestraId"]);


                CLS_gMaestraInfo gMaestraInfo = CurrentSettings.m_gMaestraBAL.GetEntityObjects(idgMaestra);
                // A missing gMaestra record or attachment ends the action silently. Only a
                // non-positive IdPDF is reported to the user.
                if (gMaestraInfo == null) return;
                if (gMaestraInfo.IdPDF <= 0) throw new Exception("No tiene un pdf adjunto");

                CLS_FileAttachInfo fileInfo = new CLS_FileAttachInfo();
                CLS_FileAttach fileAtachBAL = new CLS_FileAttach();

                fileInfo = fileAtachBAL.GetFileAttach(gMaestraInfo.IdPDF, true);
                if (fileInfo == null || fileInfo.Id <= 0) return;

                // The PDF is written to a "Temp" folder under the process's current directory,
                // using the stored file name, so a file of the same name there is replaced.
                string tempDir = Path.Combine(Environment.CurrentDirectory, "Temp");

                if (!Directory.Exists(tempDir))
                    Directory.CreateDirectory(tempDir);

                string tempFile = string.Empty;

                tempFile = Path.Combine(tempDir, fileInfo.FileName);

                CLS_FileAccess.WriteFile(tempFile, fileInfo.FileData);
                

                // Starts a process for the written file and waits for it to exit, which blocks the
                // form until then. The temporary file is deleted afterwards, and any failure to
                // delete it is ignored.
                Process p = new Process();
                p.StartInfo.FileName = tempFile;
                p.Start();
                p.WaitForExit();

                try { File.Delete(tempFile); }
                catch { }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                base.bEnableEvents = true;
                base.Cursor = Cursors.Default;
            }
        }

        private void VerFormatoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (TempGridCheckMarkSelection == null)
                    throw new Exception("Debe seleccionar un Comprobante para poder ver su Formato.");

                if (TempGridCheckMarkSelection.SelectedCount <= 0)
                    throw new Exception("Debe seleccionar un Comprobante para poder ver su Formato.");

                CLS_FileAttach fileAttachBAL = new CLS_FileAttach();
                CLS_FileAttachInfo fileAttachInfo = new CLS_FileAttachInfo();
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = new CLS_ReportInfo();
                ArrayList ParamentersList = new ArrayList();
                string documentNumberString = string.Empty;


                DataRowView currentRow = this.TempGridCheckMarkSelection.GetSelectedRow(0) as DataRowView;
                int idGrupo = Convert.ToInt32(currentRow["idGrupo"]);
                int idGmaestra = Convert.ToInt32(currentRow["gMaestraId"]);

                // A stored report template is looked up only for the Guardata satellite, keyed by
                // the first checked row's idGrupo. For other satellites fileAttachInfo stays empty
                // and the QR code branch below runs.
                if (this.CurrentSatellite == xANC110012.SatelliteType.Guardata)
                    fileAttachInfo = fileAttachBAL.GetFileAttach("GuardataRPT", idGrupo, false);


                CLS_gMaestraInfo gMaestraInfo = CurrentSettings.m_gMaestraBAL.GetEntityObjects(idGmaestra);
                // The report is chosen from the first checked row's Origen: "Recibos de Nómina"
                // uses ReportNamegRecibos and any other value uses ReportNamegComprobante, even
                // when other checked rows have a different Origen.
                reportInfo = reportBAL.GetReport((string.Compare(gMaestraInfo.Origen, "Recibos de Nómina") == 0) ? CurrentSettings.ReportNamegRecibos : CurrentSettings.ReportNamegComprobante);

                // Builds one comma-separated parameter from every checked row's gMaestraId. For
                // checked rows 15, 22 and 40 the string is "15,22,40".
                for (int i = 0; i < this.TempGridCheckMarkSelection.SelectedCount; i++)
                {
                    DataRowView nextRow = TempGridCheckMarkSelection.GetSelectedRow(i) as DataRowView;

                    int documentNumber = Convert.ToInt32(nextRow["gMaestraId"]);

                    if (string.IsNullOrEmpty(documentNumberString))
                        documentNumberString = documentNumber.ToString();
                    else
                        documentNumberString += string.Format(",{0}", documentNumber.ToString());
                }

                ParamentersList.Add(documentNumberString);

                CLS_Report showReport = new CLS_Report();
                // With a stored template the report is run with that attachment id and no QR code
                // is built.
                if (fileAttachInfo != null && fileAttachInfo.Id > 0)
                    showReport.PerformReport(reportInfo.Id, ParamentersList, 0, fileAttachInfo.Id);
                else
                {

                    int Satelite = this.CurrentSatellite == xANC110012.SatelliteType.AuditaNET ? 99 : 98; //99=SAT, 98=Guardata

                    CLS_QRCodeBAL CurrentQRCodeBAL = new CLS_QRCodeBAL();
                    // The QR code is built only for the first checked row's record, and only when
                    // its comprobante record exists.
                    CLS_gComprobanteInfo gComprobanteInfo = CurrentSettings.ComprobanteBAL.GetEntityObject(gMaestraInfo.ID);
                    if (gComprobanteInfo != null)
                        CurrentQRCodeBAL.BuildAndInsertQRCode(Satelite, gMaestraInfo.ID, gMaestraInfo.Total, gMaestraInfo.TipoDeCambio, gMaestraInfo.VersionCFDI, gComprobanteInfo.SelloCFD, gMaestraInfo.RFCEmisor, gMaestraInfo.RFCReceptor, gMaestraInfo.uuid, 2);

                    CLS_Report report = new CLS_Report() { connectionString = CONFIG.SystemConnectionString };
                    showReport.PerformReport(reportInfo.Id, ParamentersList, 0);
                    // Removes the QR code inserted above for the same satellite code and record id
                    // once the report call returns.
                    CurrentQRCodeBAL.DeleteQRCode(Satelite, gMaestraInfo.ID);
                }


            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                base.bEnableEvents = true;
                base.Cursor = Cursors.Default;
            }
        }

        #endregion
    }
}
