/*
 * Queries received documents for a date range, an origin and a document type through a stored
 * procedure, shows them in a read-only grid with check-box row selection, and acts on the checked
 * rows. The search fills ResultGridControl. The ribbon buttons then read the ID, UUID and Fecha
 * columns of the checked rows, load each record through CLS_gMaestraSAT_BAL, and either show its
 * XML, run a menu option, write XML files, or produce PDFs from a stored attachment or a Crystal
 * Reports document. Every handler except the Excel export uses the inherited bEnableEvents flag as
 * a re-entry guard: it is cleared while the handler works and restored in finally. The Load
 * handler creates the row selector and the panel splash, so the ribbon handlers depend on it
 * having run first.
 */
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using VeldeTix.EntityObjects;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalraTor.Classes;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.WinForms.eBook;
using LORVAVEX.PROCNASA.Classes;
using LORVAVEX.PROCNASA.Controls;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using DevExpress.XtraGrid.Columns;
using LORVAVEX.PROCNASA.BusinessLayer;
using CrystalDecisions.CrystalReports.Engine;
using System.Data.SqlClient;
using CrystalDecisions.Shared;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace ZalraTor.Forms
{
    public class xARC000002 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        /// <summary>
        /// Splashscreen general
        /// </summary>
        private DevExpress.XtraSplashScreen.SplashScreenManager splash;

        /// <summary>
        /// Panel-style loading indicator created in the Load handler; only the PDF download uses
        /// it, while the search uses the SplashScreenManager in splash.
        /// </summary>
        private CTRL_LoadingSplash Splash;
        /// <summary>
        /// Check-box selector attached to gridView1 on Load; handlers read checked rows by index
        /// from 0 to SelectedCount - 1, as DataRowView objects over the DataTable bound by the
        /// search.
        /// </summary>
        private GridCheckBoxRowSelector TempGridCheckMarkSelection;

        /// <summary>
        /// Report name looked up through CLS_ReportBAL.GetReport in the PDF download, together with
        /// ReportNamegRecibos.
        /// </summary>
        private string ReportNamegComprobante = "GetComprobantesSAT";
        private string ReportNamegRecibos = "GetRecibosSAT";

        /// <summary>
        /// Resolves a help name to an id, then the id to a help record, and runs CLS_PERFORMHELP
        /// against the given control; throws with the help name in the message when the id is 0 or
        /// less or when no record comes back.
        /// </summary>
        private void CargaAyuda(object ControlTextBox, string HelpName)
        {
            CLS_HELP __Item = new CLS_HELP();

            int __HelpId = __Item.GetHelpId(HelpName);

            if ( __HelpId <= 0 )
                throw new Exception(string.Format("No existe la ayuda [{0}] en el proyecto.", HelpName));

            CLS_TabEstInfo __Help = __Item.GetHelp(__HelpId);

            if ( __Help == null )
                throw new Exception(string.Format("No fue posible encontrar la ayuda [{0}].", HelpName));

            CLS_PERFORMHELP __HelpProc = new CLS_PERFORMHELP(ControlTextBox, __Help, false, "", 0);

            __HelpProc.PerformHelp();
        }

        /// <summary>
        /// Never returns false: each failed check throws, and the caller's catch shows the message,
        /// so a true result means the dates are set, in order, and the origin is not empty.
        /// </summary>
        private bool FormIsValid()
        {
            if (string.IsNullOrWhiteSpace(this.FirstDate.Text) ||
                string.IsNullOrWhiteSpace(this.LastDate.Text))
            {
                throw new Exception("Debe establecer una Fecha inicial y Fecha final correcta.");
            }
            else
            {
                if (this.FirstDate.DateTime > this.LastDate.DateTime ||
                this.LastDate.DateTime < this.FirstDate.DateTime)
                {
                    throw new Exception("Fecha inicial y Fecha final incorrecta.");
                }
            }

            // OrigenbuttonEdit is a disabled TextEdit whose designer value is "Proveedores", so
            // this check passes unless that value is changed.
            if (OrigenbuttonEdit.EditValue == null ||
                string.IsNullOrEmpty(OrigenbuttonEdit.EditValue.ToString()))
            {
                throw new Exception("Debe establecer un Origen.");
            }

            return true;
        }

        /// <summary>
        /// Reads the current user's permissions over AuditaNet; any failure is rethrown with the
        /// "Cargar Items " prefix, which reaches the Load handler's rethrow.
        /// </summary>
        private void cargarItems()
        {
            try
            {
                CLS_PermissionBAL __itemBAL = new CLS_PermissionBAL();

                CLS_PERMISOS __itemPermisos = __itemBAL.GetUserPermissionsOverAuditaNet();

                if ( __itemPermisos != null )
                {
                }
            }
            catch ( Exception ex )
            {
                throw new Exception("Cargar Items " + ex.Message);
            }
        }


        /// <summary>
        /// Creates the wait-form manager only on first use, shows it only if it is hidden, and
        /// updates caption and description, so repeated calls reuse one visible wait form.
        /// </summary>
        private void MessageToSplash(string _caption, string _description)
        {
            if ( splash == null )
                splash = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(LORVAVEX.MINETRA.WinForms.WaitForm1), false, false);

            if ( !splash.IsSplashFormVisible )
                splash.ShowWaitForm();

            splash.SetWaitFormCaption(_caption);
            splash.SetWaitFormDescription(_description);
        }

        /// <summary>
        /// Nulling the field after Dispose lets the next MessageToSplash build a fresh manager and
        /// makes a second call here do nothing, as happens when the search fails and both catch and
        /// finally call it.
        /// </summary>
        private void CloseSplash()
        {
            if ( splash != null )
            {
                if ( splash.IsSplashFormVisible )
                    splash.CloseWaitForm();

                splash.Dispose();
                splash = null;
            }
        }


        /// <summary>
        /// Only builds the designer controls; dates, the row selector and the splash are set up in
        /// the Load handler.
        /// </summary>
        public xARC000002()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Búsqueda de registros
        /// </summary>
        private void BuscarSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormIsValid())
                {
                    // The DataTable filled here is bound directly to the grid, so its columns come
                    // from the procedure's result set; the ribbon handlers expect columns named
                    // ID, UUID and Fecha in it.
                    SqlConnection connection = new SqlConnection(CONFIG.CONN_STRING_BOOK);
                    SqlCommand command = new SqlCommand("SP_REPORTEQUANOLIA_RECIBIDOS", connection);

                    // The wait form is shown before the connection opens and is closed in finally
                    // whatever happens.
                    this.MessageToSplash("Espere un momento", "Cargando Reporte Recibidos...");

                    DataTable dt = new DataTable();
                    command.CommandType = CommandType.StoredProcedure;
                    // CommandTimeout is in seconds, so 99999 allows the procedure about 27.8 hours
                    // before ADO.NET aborts it.
                    command.CommandTimeout = 99999;
                    connection.Open();
                    command.Parameters.Clear();
                    command.CommandType = CommandType.StoredProcedure;
                    // Dates are sent as text without time, so a range of the 1st to the 17th is
                    // passed as two yyyy-MM-dd strings covering those two days.
                    command.Parameters.AddWithValue("@FECHA_I", FirstDate.DateTime.ToString("yyyy-MM-dd"));
                    command.Parameters.AddWithValue("@FECHA_F", LastDate.DateTime.ToString("yyyy-MM-dd"));
                    // Origin and document type are passed as the editors' display text; an empty
                    // document type is sent as an empty string.
                    command.Parameters.AddWithValue("@ORIGEN", OrigenbuttonEdit.Text);
                    command.Parameters.AddWithValue("@TDocumento", TipoDocumentobuttonEdit.Text);

                    SqlDataAdapter sda = new SqlDataAdapter(command);

                    sda.Fill(dt);

                    connection.Close();

                    ResultGridControl.DataSource = dt;
                }
            }
            catch (Exception ex)
            {
                this.CloseSplash();
                MessageBox.Show(ex.Message);
            }
            finally
            {
                this.CloseSplash();
                // This runs in finally, so "Proceso Finalizado" also shows after a validation
                // error or a failed query, after the error message is shown.
                MessageBox.Show("Proceso Finalizado");
            }
        }

        private void OrigenbuttonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if ( this.bEnableEvents )
            {
                if ( this.OrigenbuttonEdit.Enabled )
                {
                    this.bEnableEvents = false;

                    try
                    {
                    }
                    catch ( Exception ex )
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        this.bEnableEvents = true;
                    }
                }
            }
        }

        private void xARC000002_Load(object sender, EventArgs e)
        {
            try
            {
                // Must run before any ribbon handler, since those use Splash and
                // TempGridCheckMarkSelection without creating them.
                this.Splash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.ePanel, DevExpress.Utils.HorzAlignment.Default);

                // The default range runs from the first of the current month to today, e.g.
                // opening on the 17th gives the 1st to the 17th, with the time part at midnight.
                FirstDate.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                LastDate.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                this.TempGridCheckMarkSelection = new LORVAVEX.MINETRA.WinForms.Common.GridCheckBoxRowSelector(this.gridView1);

                // Shows the form's Name, set to "xARC000002" in the designer, in the status bar
                // item.
                this.FormNameBarStaticItem.Caption = this.Name;

                this.cargarItems();
            }
            catch ( Exception ex )
            {
                // Rethrows with the original stack trace, so a failure here surfaces to whatever
                // code opened the form.
                throw;
            }
        }

        private void TipoDocumentobuttonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if ( this.bEnableEvents )
            {
                this.bEnableEvents = false;

                try
                {
                    // The editor that raised the click is passed as the target control for the
                    // help named "AYUDA-TipoComprobante".
                    CargaAyuda(sender, "AYUDA-TipoComprobante");
                }
                catch ( Exception ex )
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    this.bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Ver el XML del CFDI seleccionado
        /// </summary>
        private void ViewXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Only the first checked row is shown, even when several rows are checked.
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    if (this.TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        CLS_gMaestraInfo __gMaestraInfo = null;
                        DataRowView __Row = (DataRowView)this.TempGridCheckMarkSelection.GetSelectedRow(0);

                        // The grid columns come from the search result; without an ID column
                        // nothing is shown and no message appears.
                        GridColumn __gMaestraIdGridColumn = gridView1.Columns["ID"];

                        if (__gMaestraIdGridColumn != null)
                        {
                            CLS_gMaestraSAT_BAL __Item = new CLS_gMaestraSAT_BAL();
                            // The record is loaded from the ID of the checked row read above.
                            __gMaestraInfo = __Item.GetEntityObjects(Convert.ToInt32(__Row["ID"]));

                            // When uuid is longer than 36 characters, the XML is fetched again by
                            // uuid and replaces the XML loaded with the record; otherwise the
                            // record's own XML is used.
                            if (__gMaestraInfo.uuid.Length > 36)
                            {
                                __gMaestraInfo.XML = __Item.GetGenericXML(__gMaestraInfo.uuid);
                            }

                            if (__gMaestraInfo != null)
                            {
                                // The viewer is modal and disposed when closed, so the handler
                                // stays in its busy state until the dialog returns.
                                using (AuditaNET.Forms.xANV100010 xANV100010Form = new AuditaNET.Forms.xANV100010())
                                {
                                    xANV100010Form.gMaestraInfo = __gMaestraInfo;
                                    xANV100010Form.ShowDialog();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    // The checks are cleared after every attempt, successful or not, so the next
                    // action starts from an empty selection.
                    this.TempGridCheckMarkSelection.ClearSelection();
                    this.bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }


        /// <summary>
        /// Ver el PDF del CFDI seleccionado
        /// </summary>
        private void ViewPDFbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    // Unlike the other handlers, this one also guards against the selector not
                    // existing yet.
                    if ((this.TempGridCheckMarkSelection != null) && (this.TempGridCheckMarkSelection.SelectedCount > 0))
                    {
                        DataRowView __Row = (DataRowView)this.TempGridCheckMarkSelection.GetSelectedRow(0);

                        // The return still runs the finally block, so the cursor, the guard flag
                        // and the selection are reset.
                        if (__Row == null)
                        {
                            MessageBox.Show("Debe seleccionar un xml para poder visualizarlo.", "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }

                        if (__Row["UUID"] == DBNull.Value || string.IsNullOrEmpty(__Row["UUID"].ToString()))
                            throw new Exception("No se encontró el UUID");

                        // The UUID of the first checked row is the only parameter given to the
                        // menu option named "VERPAGO", which PerformOption then runs.
                        CLS_MenuOptions item = new CLS_MenuOptions("VERPAGO");
                        item.ParameterList.Add(Convert.ToString(__Row["UUID"]));
                        item.PerformOption();

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    this.TempGridCheckMarkSelection.ClearSelection();
                    this.bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }


        /// <summary>
        /// Download XML
        /// </summary>
        private void XMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    if (this.TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        FolderBrowserDialog fbd = new FolderBrowserDialog();

                        // The dialog result is not checked; when no folder is chosen SelectedPath
                        // stays empty, no file is written, and the closing "Archivos descargados."
                        // message still appears.
                        fbd.ShowDialog();

                        if (!String.IsNullOrEmpty(fbd.SelectedPath))
                        {
                            // Each checked row is processed in turn; an exception on one row stops
                            // the loop, so files already written for earlier rows remain.
                            for (int i = 0; i < this.TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                CLS_gMaestraInfo __gMaestraInfo = null;

                                DataRowView __Row = (DataRowView)this.TempGridCheckMarkSelection.GetSelectedRow(i);
                                DateTime __Date = Convert.ToDateTime(__Row["Fecha"]);

                                CLS_gMaestraSAT_BAL __item = new CLS_gMaestraSAT_BAL
                                {
                                    ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString
                                };

                                __gMaestraInfo = __item.GetEntityObjects(Convert.ToInt32(__Row["ID"]));

                                if (__gMaestraInfo.uuid.Length > 36)
                                {
                                    __gMaestraInfo.XML = __item.GetGenericXML(__gMaestraInfo.uuid);
                                }
                                if (__gMaestraInfo != null)
                                {
                                    // Trimming plus the whitespace collapse turns "<a>\r\n  <b/>"
                                    // into "<a><b/>"; text inside elements is left as it is.
                                    string __XML = __gMaestraInfo.XML.Trim();
                                    __XML = Regex.Replace(__XML, @">\s+<", "><"); //elimina los espacios entre las XML.
  
                                    // The file is named after the record's uuid, e.g. "<uuid>.xml"
                                    // in the chosen folder; an existing file with that name is
                                    // overwritten.
                                    StreamWriter sw = new StreamWriter(Path.Combine(fbd.SelectedPath, String.Format("{0}.xml", __gMaestraInfo.uuid)));

                                    sw.Write(__XML);

                                    sw.Close();

                                    // The log entry names the file by Serie and Folio joined by a
                                    // hyphen, e.g. Serie "A" and Folio "15" give "A-15.xml", not
                                    // by the uuid used for the file on disk.
                                    CLS_Bitacora_BAL.pushBitacoraSAT(
                                            "Descargas de XML",
                                            String.Format("{0}-{1}.xml", __gMaestraInfo.Serie, __gMaestraInfo.Folio),
                                            "",
                                            0,
                                            "Descarga OK",
                                            __gMaestraInfo.Origen,
                                            "");
                                }
                            }
                        }

                        MessageBox.Show("Archivos descargados.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    this.TempGridCheckMarkSelection.ClearSelection();
                    this.bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }


        /// <summary>
        /// Download PDF
        /// </summary>
        private void DownloadPDFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    if (this.TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        FolderBrowserDialog fbd = new FolderBrowserDialog();

                        fbd.ShowDialog();

                        if (!String.IsNullOrEmpty(fbd.SelectedPath))
                        {
                            // Splash here is the CTRL_LoadingSplash panel created on Load, hidden
                            // both after the loop and in the catch.
                            Splash.Show("Espere un momento", "Exportando PDF");

                            CLS_ReportBAL __Report = new CLS_ReportBAL();
                            CLS_ReportInfo __ReportComprobantes = __Report.GetReport(this.ReportNamegComprobante);
                            CLS_ReportInfo __ReportRecibos = __Report.GetReport(this.ReportNamegRecibos);
                            string __RPTPthgComprobante = __Report.GetRPTFilePath(System.IO.Path.Combine(Application.StartupPath, "RPT"), __ReportRecibos.Id);
                            string __RPTPthgRecibos = __Report.GetRPTFilePath(System.IO.Path.Combine(Application.StartupPath, "RPT"), __ReportComprobantes.Id);

                            // These documents are replaced by the loads at the top of the first
                            // iteration; they also leave __RPTPthgComprobante and __RPTPthgRecibos
                            // holding the paths reused on every pass.
                            ReportDocument __RelPago = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(__RPTPthgComprobante, null);
                            ReportDocument __Comp = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(__RPTPthgRecibos, null);

                            for (int i = 0; i < this.TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                // Progress is shown as position and total, e.g. the third of five
                                // checked rows shows "3 de 5".
                                Splash.SetDescription(String.Format("{0} de {1}", i + 1, this.TempGridCheckMarkSelection.SelectedCount));

                                DataRowView __Row = (DataRowView)this.TempGridCheckMarkSelection.GetSelectedRow(i);
                                DateTime __Date = Convert.ToDateTime(__Row["Fecha"]);

                                __Report = new CLS_ReportBAL
                                {
                                    ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString
                                };

                                __ReportComprobantes = __Report.GetReport(this.ReportNamegComprobante);
                                __ReportRecibos = __Report.GetReport(this.ReportNamegRecibos);
                                // The reports are loaded again on each pass because the end of
                                // every iteration closes and disposes both documents.
                                __RelPago = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(__RPTPthgComprobante, null, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
                                __Comp = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(__RPTPthgRecibos, null, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);

                                CLS_gMaestraSAT_BAL gm = new CLS_gMaestraSAT_BAL();
                                Splash.SetDescription(String.Format("{0} de {1}", i + 1, this.TempGridCheckMarkSelection.SelectedCount));
                                CLS_gMaestraInfo __gMaestraInfo = gm.GetEntityObjects(Convert.ToInt32(__Row["ID"]));

                                String PDFName = String.Format("{0}.PDF", __gMaestraInfo.uuid);

                                String PDFPath = System.IO.Path.Combine(fbd.SelectedPath, PDFName);

                                CLS_QRCodeBAL __QRCodeBAL = new CLS_QRCodeBAL();

                                CLS_gComproanteSAT_BAL __gComproanteSAT_BAL = new CLS_gComproanteSAT_BAL();

                                CLS_gComprobanteInfo __Comprobante = __gComproanteSAT_BAL.GetEntityObject(__gMaestraInfo.ID);

                                // A QR code is built for the record, keyed by 99 and the record
                                // ID, only when a comprobante exists for that ID; it is deleted
                                // with the same pair after the PDF is written.
                                if (__Comprobante != null)
                                    __QRCodeBAL.BuildAndInsertQRCode(99, __gMaestraInfo.ID, __gMaestraInfo.Total, __gMaestraInfo.TipoDeCambio, __gMaestraInfo.VersionCFDI,
                                        __Comprobante.SelloCFD, __gMaestraInfo.RFCEmisor, __gMaestraInfo.RFCReceptor, __gMaestraInfo.uuid, 2);

                                // A stored attachment id greater than 0 means the saved PDF bytes
                                // are written as they are; otherwise the PDF is rendered from one
                                // of the two reports.
                                if (__gMaestraInfo.IdPDF > 0)
                                {
                                    CLS_FileAttachInfo __FileAttachInfo = new CLS_FileAttachInfo();

                                    CLS_FileAttach FileAttachBAL = new CLS_FileAttach();

                                    __FileAttachInfo = FileAttachBAL.GetFileAttach(__gMaestraInfo.IdPDF, true);

                                    if (__FileAttachInfo != null)
                                        if (__FileAttachInfo.Id > 0)
                                        {
                                            CLS_FileAccess.WriteFile(PDFPath, __FileAttachInfo.FileData);
                                            // The log entry joins Serie and Folio without a
                                            // separator and an .xml extension, and records
                                            // TipoComprobante instead of Origen.
                                            CLS_BitacoraBAL.PushBitacora("Descargas de PDF", String.Format("{0}{1}.xml", __gMaestraInfo.Serie, __gMaestraInfo.Folio), "", 0, "Descarga OK", __gMaestraInfo.TipoComprobante, "");
                                        }
                                }
                                else
                                {
                                    ReportDocument __rpt = null;

                                    // Only an origin equal, after trimming, to "Recibos de Nómina"
                                    // selects __RelPago; every other origin, including the default
                                    // "Proveedores", selects __Comp.
                                    if (__gMaestraInfo.Origen.Trim() == String.Format("Recibos de Nómina").Trim())
                                    {
                                        __rpt = __RelPago;
                                    }
                                    else
                                    {
                                        __rpt = __Comp;
                                    }

                                    // The report receives the single record ID as text through its
                                    // @gMaestraIds parameter and is exported straight to the
                                    // target path as PDF.
                                    __rpt.SetParameterValue("@gMaestraIds", __gMaestraInfo.ID.ToString());
                                    __rpt.ExportToDisk(ExportFormatType.PortableDocFormat, PDFPath);
                                }

                                // Runs whether or not the QR code was built above and whichever
                                // PDF path was taken.
                                __QRCodeBAL.DeleteQRCode(99, __gMaestraInfo.ID);

                                __RelPago.Close();
                                __RelPago.Dispose();
                                __RelPago = null;

                                __Comp.Close();
                                __Comp.Dispose();
                                __Comp = null;
                            }

                            Splash.Hide();

                            MessageBox.Show("Archivos descargados.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other handlers, the finally here does not clear the checked rows,
                    // so they stay checked after a failed or finished download.
                    Splash.Hide();
                    MessageBox.Show(String.Format("DownloadPDFbarButtonItem_ItemClick: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    this.bEnableEvents = true;
                }
            }
        }

        private void barButtonItem5_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Exports whatever the grid currently shows and opens the resulting file; this handler
            // does not check or change bEnableEvents.
            CLS_Excel.ExportAndOpenExcelFile(this.ResultGridControl);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base ribbon
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the ribbon groups and editors and wires each ribbon button, the search button and
        /// the Load event to the handlers above; OrigenbuttonEdit is created disabled with the
        /// value "Proveedores".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xARC000002));
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ViewXMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ViewPDFbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.XMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DownloadPDFBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.LastDate = new DevExpress.XtraEditors.DateEdit();
            this.FirstDate = new DevExpress.XtraEditors.DateEdit();
            this.BuscarSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.dataLayoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            this.ResultGridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.TipoDocumentobuttonEdit = new DevExpress.XtraEditors.ButtonEdit();
            this.OrigenbuttonEdit = new DevExpress.XtraEditors.TextEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.OrigenLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.FhaIniLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.FhaFinLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.ViewRPTbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LastDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LastDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataLayoutControl1)).BeginInit();
            this.dataLayoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ResultGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TipoDocumentobuttonEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrigenbuttonEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrigenLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FhaIniLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FhaFinLayoutControlItem)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ViewXMLbarButtonItem,
            this.ViewPDFbarButtonItem,
            this.XMLbarButtonItem,
            this.DownloadPDFBarButtonItem,
            this.barButtonItem5});
            this.RibbonControl.MaxItemId = 15;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.RibbonControl.SearchEditItem.EditWidth = 150;
            this.RibbonControl.SearchEditItem.Id = -5000;
            this.RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.RibbonControl.Size = new System.Drawing.Size(939, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.layoutControl1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Size = new System.Drawing.Size(939, 378);
            // 
            // GeneralSmallImageCollection
            // 
            this.GeneralSmallImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("GeneralSmallImageCollection.ImageStream")));
            this.GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1,
            this.ribbonPageGroup2,
            this.ribbonPageGroup3});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "General";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.ViewXMLbarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.ViewPDFbarButtonItem);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "Visores";
            // 
            // ViewXMLbarButtonItem
            // 
            this.ViewXMLbarButtonItem.Caption = "Ver XML";
            this.ViewXMLbarButtonItem.Id = 10;
            this.ViewXMLbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewXMLbarButtonItem.ImageOptions.SvgImage")));
            this.ViewXMLbarButtonItem.Name = "ViewXMLbarButtonItem";
            this.ViewXMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ViewXMLbarButtonItem_ItemClick);
            // 
            // ViewPDFbarButtonItem
            // 
            this.ViewPDFbarButtonItem.Caption = "Ver Formato";
            this.ViewPDFbarButtonItem.Id = 11;
            this.ViewPDFbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewPDFbarButtonItem.ImageOptions.SvgImage")));
            this.ViewPDFbarButtonItem.Name = "ViewPDFbarButtonItem";
            this.ViewPDFbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ViewPDFbarButtonItem_ItemClick);
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.XMLbarButtonItem);
            this.ribbonPageGroup2.ItemLinks.Add(this.DownloadPDFBarButtonItem);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            this.ribbonPageGroup2.Text = "Descargas";
            // 
            // XMLbarButtonItem
            // 
            this.XMLbarButtonItem.Caption = "Descarga XML";
            this.XMLbarButtonItem.Id = 12;
            this.XMLbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("XMLbarButtonItem.ImageOptions.Image")));
            this.XMLbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("XMLbarButtonItem.ImageOptions.LargeImage")));
            this.XMLbarButtonItem.Name = "XMLbarButtonItem";
            this.XMLbarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText;
            this.XMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.XMLbarButtonItem_ItemClick);
            // 
            // DownloadPDFBarButtonItem
            // 
            this.DownloadPDFBarButtonItem.Caption = "Descarga PDF";
            this.DownloadPDFBarButtonItem.Id = 13;
            this.DownloadPDFBarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("DownloadPDFBarButtonItem.ImageOptions.Image")));
            this.DownloadPDFBarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("DownloadPDFBarButtonItem.ImageOptions.LargeImage")));
            this.DownloadPDFBarButtonItem.Name = "DownloadPDFBarButtonItem";
            this.DownloadPDFBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText;
            this.DownloadPDFBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DownloadPDFBarButtonItem_ItemClick);
            // 
            // ribbonPageGroup3
            // 
            this.ribbonPageGroup3.ItemLinks.Add(this.barButtonItem5);
            this.ribbonPageGroup3.Name = "ribbonPageGroup3";
            this.ribbonPageGroup3.Text = "Herramientas";
            // 
            // barButtonItem5
            // 
            this.barButtonItem5.Caption = "Exportar a Excel";
            this.barButtonItem5.Id = 14;
            this.barButtonItem5.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem5.ImageOptions.SvgImage")));
            this.barButtonItem5.Name = "barButtonItem5";
            this.barButtonItem5.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem5_ItemClick);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.LastDate);
            this.layoutControl1.Controls.Add(this.FirstDate);
            this.layoutControl1.Controls.Add(this.BuscarSimpleButton);
            this.layoutControl1.Controls.Add(this.dataLayoutControl1);
            this.layoutControl1.Controls.Add(this.TipoDocumentobuttonEdit);
            this.layoutControl1.Controls.Add(this.OrigenbuttonEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(939, 378);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // LastDate
            // 
            this.LastDate.EditValue = null;
            this.LastDate.Location = new System.Drawing.Point(310, 12);
            this.LastDate.MenuManager = this.RibbonControl;
            this.LastDate.Name = "LastDate";
            this.LastDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.LastDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.LastDate.Size = new System.Drawing.Size(118, 20);
            this.LastDate.StyleController = this.layoutControl1;
            this.LastDate.TabIndex = 11;
            // 
            // FirstDate
            // 
            this.FirstDate.EditValue = null;
            this.FirstDate.Location = new System.Drawing.Point(96, 12);
            this.FirstDate.MenuManager = this.RibbonControl;
            this.FirstDate.Name = "FirstDate";
            this.FirstDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FirstDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.FirstDate.Size = new System.Drawing.Size(126, 20);
            this.FirstDate.StyleController = this.layoutControl1;
            this.FirstDate.TabIndex = 10;
            // 
            // BuscarSimpleButton
            // 
            this.BuscarSimpleButton.Location = new System.Drawing.Point(851, 12);
            this.BuscarSimpleButton.Name = "BuscarSimpleButton";
            this.BuscarSimpleButton.Size = new System.Drawing.Size(76, 22);
            this.BuscarSimpleButton.StyleController = this.layoutControl1;
            this.BuscarSimpleButton.TabIndex = 9;
            this.BuscarSimpleButton.Text = "Buscar";
            this.BuscarSimpleButton.Click += new System.EventHandler(this.BuscarSimpleButton_Click);
            // 
            // dataLayoutControl1
            // 
            this.dataLayoutControl1.Controls.Add(this.ResultGridControl);
            this.dataLayoutControl1.Location = new System.Drawing.Point(12, 38);
            this.dataLayoutControl1.Name = "dataLayoutControl1";
            this.dataLayoutControl1.Root = this.layoutControlGroup1;
            this.dataLayoutControl1.Size = new System.Drawing.Size(915, 328);
            this.dataLayoutControl1.TabIndex = 4;
            this.dataLayoutControl1.Text = "dataLayoutControl1";
            // 
            // ResultGridControl
            // 
            this.ResultGridControl.Location = new System.Drawing.Point(12, 12);
            this.ResultGridControl.MainView = this.gridView1;
            this.ResultGridControl.MenuManager = this.RibbonControl;
            this.ResultGridControl.Name = "ResultGridControl";
            this.ResultGridControl.Size = new System.Drawing.Size(891, 304);
            this.ResultGridControl.TabIndex = 4;
            this.ResultGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.ResultGridControl;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsBehavior.ReadOnly = true;
            this.gridView1.OptionsView.ColumnAutoWidth = false;
            this.gridView1.OptionsView.ShowFooter = true;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(915, 328);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.ResultGridControl;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(895, 308);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // TipoDocumentobuttonEdit
            // 
            this.TipoDocumentobuttonEdit.Location = new System.Drawing.Point(738, 12);
            this.TipoDocumentobuttonEdit.MenuManager = this.RibbonControl;
            this.TipoDocumentobuttonEdit.Name = "TipoDocumentobuttonEdit";
            this.TipoDocumentobuttonEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.TipoDocumentobuttonEdit.Size = new System.Drawing.Size(109, 20);
            this.TipoDocumentobuttonEdit.StyleController = this.layoutControl1;
            this.TipoDocumentobuttonEdit.TabIndex = 8;
            this.TipoDocumentobuttonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.TipoDocumentobuttonEdit_ButtonClick);
            // 
            // OrigenbuttonEdit
            // 
            this.OrigenbuttonEdit.EditValue = "Proveedores";
            this.OrigenbuttonEdit.Enabled = false;
            this.OrigenbuttonEdit.Location = new System.Drawing.Point(516, 12);
            this.OrigenbuttonEdit.MenuManager = this.RibbonControl;
            this.OrigenbuttonEdit.Name = "OrigenbuttonEdit";
            this.OrigenbuttonEdit.Size = new System.Drawing.Size(134, 20);
            this.OrigenbuttonEdit.StyleController = this.layoutControl1;
            this.OrigenbuttonEdit.TabIndex = 7;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.OrigenLayoutControlItem,
            this.layoutControlItem,
            this.layoutControlItem6,
            this.FhaIniLayoutControlItem,
            this.FhaFinLayoutControlItem});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(939, 378);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.dataLayoutControl1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 26);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(919, 332);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // OrigenLayoutControlItem
            // 
            this.OrigenLayoutControlItem.Control = this.OrigenbuttonEdit;
            this.OrigenLayoutControlItem.CustomizationFormText = "OrigenLayoutControlItem";
            this.OrigenLayoutControlItem.Location = new System.Drawing.Point(420, 0);
            this.OrigenLayoutControlItem.Name = "OrigenLayoutControlItem";
            this.OrigenLayoutControlItem.Size = new System.Drawing.Size(222, 26);
            this.OrigenLayoutControlItem.Text = "Origen:";
            this.OrigenLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // layoutControlItem
            // 
            this.layoutControlItem.Control = this.TipoDocumentobuttonEdit;
            this.layoutControlItem.Location = new System.Drawing.Point(642, 0);
            this.layoutControlItem.Name = "layoutControlItem";
            this.layoutControlItem.Size = new System.Drawing.Size(197, 26);
            this.layoutControlItem.Text = "Tipo Documento:";
            this.layoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.BuscarSimpleButton;
            this.layoutControlItem6.Location = new System.Drawing.Point(839, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(80, 26);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // FhaIniLayoutControlItem
            // 
            this.FhaIniLayoutControlItem.Control = this.FirstDate;
            this.FhaIniLayoutControlItem.Location = new System.Drawing.Point(0, 0);
            this.FhaIniLayoutControlItem.Name = "FhaIniLayoutControlItem";
            this.FhaIniLayoutControlItem.Size = new System.Drawing.Size(214, 26);
            this.FhaIniLayoutControlItem.Text = "Fecha Inicial:";
            this.FhaIniLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // FhaFinLayoutControlItem
            // 
            this.FhaFinLayoutControlItem.Control = this.LastDate;
            this.FhaFinLayoutControlItem.CustomizationFormText = "FhaFinLayoutControlItem";
            this.FhaFinLayoutControlItem.Location = new System.Drawing.Point(214, 0);
            this.FhaFinLayoutControlItem.Name = "FhaFinLayoutControlItem";
            this.FhaFinLayoutControlItem.Size = new System.Drawing.Size(206, 26);
            this.FhaFinLayoutControlItem.Text = "Fecha Fin:";
            this.FhaFinLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // ViewRPTbarButtonItem
            // 
            this.ViewRPTbarButtonItem.Caption = "Ver Formato";
            this.ViewRPTbarButtonItem.Id = 12;
            this.ViewRPTbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewRPTbarButtonItem.ImageOptions.SvgImage")));
            this.ViewRPTbarButtonItem.Name = "ViewRPTbarButtonItem";
            // 
            // xARC000002
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(939, 539);
            this.Name = "xARC000002";
            this.Text = "Reportes Recibidos";
            this.Load += new System.EventHandler(this.xARC000002_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LastDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LastDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FirstDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataLayoutControl1)).EndInit();
            this.dataLayoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ResultGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TipoDocumentobuttonEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrigenbuttonEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OrigenLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FhaIniLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FhaFinLayoutControlItem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.DateEdit LastDate;
        private DevExpress.XtraEditors.DateEdit FirstDate;
        private DevExpress.XtraEditors.SimpleButton BuscarSimpleButton;
        private DevExpress.XtraDataLayout.DataLayoutControl dataLayoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem OrigenLayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem FhaIniLayoutControlItem;
        private DevExpress.XtraLayout.LayoutControlItem FhaFinLayoutControlItem;
        private DevExpress.XtraGrid.GridControl ResultGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.ButtonEdit TipoDocumentobuttonEdit;
        private DevExpress.XtraBars.BarButtonItem ViewXMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ViewPDFbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem XMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DownloadPDFBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup3;
        private DevExpress.XtraBars.BarButtonItem ViewRPTbarButtonItem;
        /// <summary>
        /// Despite its name this is a plain TextEdit, which is why the Origen check and the search
        /// read its EditValue and Text.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit OrigenbuttonEdit;
    }
}
