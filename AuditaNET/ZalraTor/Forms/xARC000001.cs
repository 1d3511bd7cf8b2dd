/*
 * Windows form that runs a stored-procedure query of issued documents for a date range, origin and
 * document type, and shows the rows in a read-only grid. The user ticks rows through a checkbox
 * selector and then, from the ribbon, views one XML, opens a format through a menu option, saves
 * XML or PDF files for every ticked row into a chosen folder, or exports the grid to Excel. The
 * ribbon handlers cast ticked rows to DataRowView, which holds because the search binds a
 * DataTable as the grid's data source. The Load handler creates the selector, so it must run
 * before any ribbon handler. The inherited bEnableEvents flag is cleared while a handler runs, so
 * clicks that arrive before it is restored are ignored.
 */
using System;
using VeldeTix.EntityObjects;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.WinForms.Common;
using ZalraTor.Classes;
using DevExpress.XtraSplashScreen;
using System.Data.SqlClient;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Classes;
using LORVAVEX.PROCNASA.Controls;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using LORVAVEX.MINETRA.WinForms.eBook;
using AuditaNET.Forms;
using System.Text.RegularExpressions;
using System.IO;

namespace ZalraTor.Forms
{
    public class xARC000001 : eBookGeneralRibbonForm
    {
        // PRIVATE VARIABLES
        private DevExpress.XtraSplashScreen.SplashScreenManager splash = null;
        /// <summary>
        /// Report name passed to CLS_ReportBAL.GetReport when the PDF download resolves its Crystal
        /// Reports templates.
        /// </summary>
        private string ReportNamegComprobante = "GetComprobantesSAT";
        /// <summary>
        /// Second report name resolved the same way; the PDF download picks between the two
        /// templates by each row's Origen.
        /// </summary>
        private string ReportNamegRecibos = "GetRecibosSAT";
        // GLOBAL VARIABLES
        private CTRL_LoadingSplash Splash;
        /// <summary>
        /// Checkbox selector over gridView1, built in Load; handlers read ticked rows by index from
        /// 0 to SelectedCount - 1 and clear the ticks in their finally blocks.
        /// </summary>
        private GridCheckBoxRowSelector TempGridCheckMarkSelection;

        private System.ComponentModel.IContainer components = null;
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
        private DevExpress.XtraEditors.TextEdit OrigenbuttonEdit;


        // CONTRUCTOR
        public xARC000001()
        {
            // Builds the controls and wires every event handler, including Load.
            InitializeComponent();
        }
        
        // VALIDACIONES.
        #region validaciones
        /// <summary>
        /// Cargar Ayuda
        /// </summary>
        /// <param name="ControlTextBox"></param>
        /// <param name="HelpName"></param>
        private void CargaAyuda(Object ControlTextBox, String HelpName)
        {
            // Looks up the help entry by name, fails if it has no id above zero or no stored
            // entry, then runs it against the given control. The exceptions go to the caller,
            // which shows their message.
            LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_HELP objHelp_BAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_HELP();
            int iHelpId = objHelp_BAL.GetHelpId(HelpName);
            if (iHelpId <= 0) throw (new Exception(String.Format("No existe la ayuda [{0}] en el proyecto.", HelpName)));
            LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_TabEstInfo objHelp = objHelp_BAL.GetHelp(iHelpId);
            if (objHelp == null) throw (new Exception(String.Format("No fue posible encontrar la ayuda [{0}].", HelpName)));
            LORVAVEX.MINETRA.WinForms.eBook.CLS_PERFORMHELP objPerformHelp = new LORVAVEX.MINETRA.WinForms.eBook.CLS_PERFORMHELP(ControlTextBox, objHelp);
            objPerformHelp.PerformHelp();

        }
        /// <summary>
        /// Este metodo valida que todo este correcto antes de la consulta.
        /// </summary>
        /// <returns></returns>
        private bool FormIsValid()
        {
            // Text is checked as well as DateTime because an empty DateEdit still reports a
            // default DateTime.
            if (string.IsNullOrWhiteSpace(FirstDate.Text) || string.IsNullOrWhiteSpace(LastDate.Text))
            {
                throw new Exception("Debe establecer una Fecha inicial y Fecha final correcta.");
            }


            // Equal dates pass, so a one-day range is allowed; only a start after the end is
            // rejected.
            if (FirstDate.DateTime > LastDate.DateTime || LastDate.DateTime < FirstDate.DateTime)
            {
                throw new Exception("Fecha inicial y Fecha final incorrecta.");
            }


            // The origin editor starts as "Clientes" and is disabled in InitializeComponent, so
            // this check normally passes. The document-type editor is not checked and may be sent
            // empty.
            if (OrigenbuttonEdit.EditValue == null || string.IsNullOrEmpty(OrigenbuttonEdit.EditValue.ToString()))
            {

                throw new Exception("Debe establecer un Origen.");
            }
            return true;


        }
        /// <summary>
        /// Cargar Items
        /// </summary>
        private void cargarItems()
        {
            try
            {
                // Reads the current user's permissions; any failure is rethrown with a "Cargar
                // Items " prefix and, through Load, stops form loading.
                LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL _CLS_PERMISSIONCONSOFT_BAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL();
                LORVAVEX.PROCNASA.Classes.CLS_PERMISOS permisos = _CLS_PERMISSIONCONSOFT_BAL.GetUserPermissionsOverAuditaNet();
                if (permisos != null)
                {
                   
                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Cargar Items " + ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Presentar el Splash de Inicio
        /// </summary>
        /// <param name="_caption"></param>
        /// <param name="_description"></param>
        void MessageToSplash(String _caption, String _description)
        {
            // The manager is created on first use, and the wait form is only shown when it is not
            // already visible. Repeated calls therefore update the caption and description of one
            // open wait form.
            if (splash == null) splash = new SplashScreenManager(this, typeof(LORVAVEX.MINETRA.WinForms.WaitForm1),false,false);
            if(!splash.IsSplashFormVisible) splash.ShowWaitForm();
            splash.SetWaitFormCaption(_caption);
            splash.SetWaitFormDescription(_description);
        }
        /// <summary>
        /// Cerrar Splash
        /// </summary>
        void CloseSplash()
        {
            // Disposing and clearing the field lets the next MessageToSplash build a new manager,
            // and makes a second call here do nothing.
            if (splash != null)
            {
                if (splash.IsSplashFormVisible) splash.CloseWaitForm();
                splash.Dispose();
                splash = null;
            }
        }

       
        /// <summary>
        /// Realizar la Consulta
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BuscarSimpleButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (FormIsValid())
                {
                    #region "SplashShow"

                    // Uses the eBook connection string from CONFIG, while the XML and PDF
                    // downloads set CONFIG.SystemConnectionString on their business objects.
                    var connection = new SqlConnection(CONFIG.CONN_STRING_BOOK);
                    var command = new SqlCommand("SP_REPORTEQUANOLIA_EMITIDOS", connection);
                    // The wait form opens before the connection is opened, so it stays up while
                    // connecting, running the procedure and filling the table.
                    MessageToSplash("Espere un momento", "Cargando Reporte Emitidos...");
                    var dataTable = new DataTable();
                    command.CommandType = CommandType.StoredProcedure;
                    // CommandTimeout is in seconds; 99999 seconds is about 27.7 hours.
                    command.CommandTimeout = 99999;

                    connection.Open();
                    command.Parameters.Clear();
                    command.CommandType = CommandType.StoredProcedure;
                    // Dates are sent as "yyyy-MM-dd" strings, so any time of day in the editors is
                    // dropped and the range covers whole days.
                    command.Parameters.AddWithValue("@FECHA_I", FirstDate.DateTime.ToString("yyyy-MM-dd"));
                    command.Parameters.AddWithValue("@FECHA_F", LastDate.DateTime.ToString("yyyy-MM-dd"));
                    // The parameters take the editors' display text, so an empty document type is
                    // passed as an empty string.
                    command.Parameters.AddWithValue("@ORIGEN", OrigenbuttonEdit.Text);
                    command.Parameters.AddWithValue("@TDocumento", TipoDocumentobuttonEdit.Text);

                    // Fill loads all result rows into the DataTable, which keeps them after the
                    // connection closes on the next line.
                    var adaptador = new SqlDataAdapter(command);
                    adaptador.Fill(dataTable);
                    connection.Close();

                    // Binding a new table replaces the previous results; ticks from the selector
                    // refer to the rows shown now.
                    ResultGridControl.DataSource = dataTable;
                    #endregion
                    // The UUID column stays in the underlying rows, where the format viewer reads
                    // it; only its grid column is hidden. If the procedure returns no UUID column,
                    // the lookup returns null and the resulting exception ends up in the catch
                    // below.
                    gridView1.Columns["UUID"].Visible = false;
                }
            }
            catch (Exception ex)
            {
                // On error the wait form is closed before the message is shown; the finally block
                // then calls CloseSplash again, which does nothing once splash is null.
                CloseSplash();
                MessageBox.Show(ex.Message);
            }
            finally
            {
                CloseSplash();
                // This message appears after every search, including one stopped by validation, so
                // the user may see an error message followed by this one.
                MessageBox.Show("Proceso Finalizado");
            }
        }
        /// <summary>
        /// Origen click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrigenbuttonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (bEnableEvents && OrigenbuttonEdit.Enabled)
            {
                bEnableEvents = false;
                try
                {
                }
                finally
                {
                    bEnableEvents = true;
                }
            }
        }
        /// <summary>
        /// Evento de la forma Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xARC000001_Load(object sender, EventArgs e)
        {
            try
            {
                // Shows the form's Name in the status item inherited from the base ribbon form.
                FormNameBarStaticItem.Caption = Name;
                Splash = new CTRL_LoadingSplash(this);
                //firstdates
                FirstDate.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                LastDate.DateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                // Must exist before any ribbon handler runs, since they all read ticks through it.
                TempGridCheckMarkSelection = new GridCheckBoxRowSelector(gridView1);
                cargarItems();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Tipo Comprobante click 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipoDocumentobuttonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    // The sender is the document-type editor, so the help runs against that
                    // editor; lookup errors are shown here rather than rethrown.
                    CargaAyuda(sender, "AYUDA-TipoComprobante");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    bEnableEvents = true;
                }
            }
        }
        /// <summary>
        /// viewXMLbutton item 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewXMLbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Only one document is opened. The ID is read from the first ticked row.
                    if (TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        CLS_gMaestraInfo gMaestrasInfo = null;
                        // The DataRowView of the first ticked row; its ID column selects the
                        // document to load.
                        DataRowView row = (DataRowView)TempGridCheckMarkSelection.GetSelectedRow(0);
                        GridColumn columna = gridView1.Columns["ID"];

                        if (columna != null)
                        {
                            CLS_gMaestraSAT_BAL _BAL = new CLS_gMaestraSAT_BAL();
                            // Loads the document entity by the row's integer ID; Convert.ToInt32
                            // throws on a non-numeric value, and that error is shown as
                            // information.
                            gMaestrasInfo = _BAL.GetEntityObjects(Convert.ToInt32(row["ID"]));
                            // A uuid longer than 36 characters, the length of a hyphenated GUID
                            // string, makes the XML be fetched separately by that uuid and stored
                            // on the entity.
                            if (gMaestrasInfo.uuid.Length > 36)
                            {
                                gMaestrasInfo.XML = _BAL.GetGenericXML(gMaestrasInfo.uuid);
                            }
                            if (gMaestrasInfo != null)
                            {
                                // The viewer is shown modally and disposed by the using block when
                                // it closes.
                                using (xANV100010 formPrint = new xANV100010())
                                {
                                    formPrint.gMaestraInfo = gMaestrasInfo;
                                    formPrint.ShowDialog();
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
                    // Ticks are cleared whether the viewer opened, failed or nothing was ticked,
                    // so the next action starts with an empty selection.
                    TempGridCheckMarkSelection.ClearSelection();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// viewPDFbarButton item 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewPDFbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        // Only the first ticked row is used, the same as in the XML viewer.
                        DataRowView row = (DataRowView)TempGridCheckMarkSelection.GetSelectedRow(0);
                        if (row == null)
                        {
                            MessageBox.Show("Debe seleccionar un xml para poder visualizarlo.", "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }

                        // A DBNull or empty UUID throws, and the catch shows the message as
                        // information rather than as an error.
                        if (row["UUID"] == DBNull.Value || string.IsNullOrEmpty(row["UUID"].ToString()))
                            throw new Exception("No se encontró el UUID");

                        // Runs the "VERPAGO" menu option with the row's UUID as its only
                        // parameter.
                        ZalraTor.Classes.CLS_MenuOptions options = new ZalraTor.Classes.CLS_MenuOptions("VERPAGO");

                        options.ParameterList.Add(Convert.ToString(row["UUID"]));
                        options.PerformOption();
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    TempGridCheckMarkSelection.ClearSelection();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// XMLbarButton item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XMLbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        // Each ticked row is written as one file in the chosen folder; a cancelled
                        // dialog leaves SelectedPath empty and skips the loop.
                        FolderBrowserDialog fbd = new FolderBrowserDialog();
                        fbd.ShowDialog();
                        if (!string.IsNullOrEmpty(fbd.SelectedPath))
                        {
                            for (int y = 0; y < TempGridCheckMarkSelection.SelectedCount; y++)
                            {
                                CLS_gMaestraInfo gMaestraInfo = null;
                                DataRowView row = (DataRowView)TempGridCheckMarkSelection.GetSelectedRow(y);
                                DateTime fechainicial = Convert.ToDateTime(row["Fecha"]);
                                // A new business object per row, set to the system connection
                                // string before it loads the entity.
                                CLS_gMaestraSAT_BAL _gMaestraBPO_BAL = new CLS_gMaestraSAT_BAL()
                                {
                                    ConnectionString = CONFIG.SystemConnectionString
                                };

                                gMaestraInfo = _gMaestraBPO_BAL.GetEntityObjects(Convert.ToInt32(row["ID"]));
                                // Same rule as in the viewer: a uuid over 36 characters gets its
                                // XML from the generic lookup.
                                if (gMaestraInfo.uuid.Length > 36)
                                {
                                    gMaestraInfo.XML = _gMaestraBPO_BAL.GetGenericXML(gMaestraInfo.uuid);
                                }
                                if (gMaestraInfo != null)
                                {
                                    var textoxml = gMaestraInfo.XML.Trim();
                                    // Whitespace between a closing ">" and the next "<" is
                                    // removed, so ">\n  <" becomes "><"; whitespace inside element
                                    // text is kept.
                                    textoxml = Regex.Replace(textoxml, @">\s+<", "><", RegexOptions.None);

                                    // The file is named "<uuid>.xml"; StreamWriter replaces an
                                    // existing file with that name, so two rows with the same uuid
                                    // leave only the later one.
                                    StreamWriter w = new StreamWriter(Path.Combine(fbd.SelectedPath, string.Format("{0}.xml", gMaestraInfo.uuid)));
                                    w.Write(textoxml);
                                    w.Close();

                                    // Logs each saved file under "Descargas de XML" with
                                    // "Serie-Folio.xml" as its key and the row's Origen.
                                    CLS_Bitacora_BAL.pushBitacoraSAT("Descargas de XML", string.Format("{0}-{1}.xml", gMaestraInfo.Serie, gMaestraInfo.Folio), "", 0, "Descarga OK", gMaestraInfo.Origen, "");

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
                    TempGridCheckMarkSelection.ClearSelection();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        private void DownloadPDFBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        FolderBrowserDialog fbd = new FolderBrowserDialog();
                        fbd.ShowDialog();
                        if (!string.IsNullOrEmpty(fbd.SelectedPath))
                        {
                            // Prepares the wait-form manager, while progress for this download
                            // goes through the Splash overlay instead.
                            if (splash == null)
                                splash = new SplashScreenManager(this, typeof(LORVAVEX.MINETRA.WinForms.WaitForm1), false, false);

                            Splash.Show("Espere un momento", "Exportando PDF");

                            // Resolves both report definitions by name and, from their Ids, the
                            // .rpt file paths under the RPT folder next to the executable.
                            CLS_ReportBAL objReport_BAL = new CLS_ReportBAL();
                            CLS_ReportInfo gComprobante = objReport_BAL.GetReport(ReportNamegComprobante);
                            CLS_ReportInfo gRecibos = objReport_BAL.GetReport(ReportNamegRecibos);
                            string gComprobanteFilePath = objReport_BAL.GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), gRecibos.Id);
                            string gRecibosFilePath = objReport_BAL.GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), gComprobante.Id);
                            ReportDocument RPTgComprobante = CLS_Report.LoadRPT(gComprobanteFilePath, null);
                            ReportDocument RPTgRecibos = CLS_Report.LoadRPT(gRecibosFilePath, null);
                            

                            // Rows are processed in selection order; for the 3rd of 10 ticked rows
                            // the overlay shows "3 de 10".
                            for (int y = 0; y < TempGridCheckMarkSelection.SelectedCount; y++)
                            {
                                Splash.SetDescription( String.Format("{0} de {1}", y + 1, TempGridCheckMarkSelection.SelectedCount));
                                DataRowView row = (DataRowView)TempGridCheckMarkSelection.GetSelectedRow(y);
                                DateTime fechainicial = Convert.ToDateTime(row["Fecha"]);
                                CLS_ReportBAL objReport = new CLS_ReportBAL()
                                {
                                    ConnectionString = CONFIG.SystemConnectionString
                                };
                                // Both templates are reloaded from the resolved paths with the
                                // system connection string for every row, then closed, disposed
                                // and cleared at the end of the iteration, so each row renders
                                // from a fresh pair.
                                gComprobante = objReport.GetReport(ReportNamegComprobante);
                                gRecibos = objReport.GetReport(ReportNamegRecibos);
                                RPTgComprobante = CLS_Report.LoadRPT(gComprobanteFilePath, null, CONFIG.SystemConnectionString);
                                RPTgRecibos = CLS_Report.LoadRPT(gRecibosFilePath, null, CONFIG.SystemConnectionString);
                                CLS_gMaestraSAT_BAL _gMaestraBPO_BAL = new CLS_gMaestraSAT_BAL();
                                Splash.SetDescription(String.Format("{0} de {1}", y + 1, TempGridCheckMarkSelection.SelectedCount));
                                var gMaestraInfo = _gMaestraBPO_BAL.GetEntityObjects(Convert.ToInt32(row["ID"]));
                                // The PDF is named "<uuid>.PDF" inside the chosen folder,
                                // replacing any earlier export of the same uuid.
                                string FilePDF = string.Format("{0}.PDF", gMaestraInfo.uuid);
                                string filepath = Path.Combine(fbd.SelectedPath, FilePDF);

                                // When the voucher record exists, a QR code row keyed 99 and the
                                // document ID is inserted before the PDF is produced; it is
                                // deleted with the same key after this row is handled.
                                CLS_QRCodeBAL objQRCode = new CLS_QRCodeBAL();
                                CLS_gComproanteSAT_BAL objComproanteBAL = new CLS_gComproanteSAT_BAL();
                                var comporobante = objComproanteBAL.GetEntityObject(gMaestraInfo.ID);
                                if (comporobante != null)
                                    objQRCode.BuildAndInsertQRCode(99, gMaestraInfo.ID, gMaestraInfo.Total, gMaestraInfo.TipoDeCambio, gMaestraInfo.VersionCFDI, comporobante.SelloCFD, gMaestraInfo.RFCEmisor, gMaestraInfo.RFCReceptor, gMaestraInfo.uuid, 2);

                                // A positive IdPDF means a stored PDF attachment exists; its bytes
                                // are written unchanged and the download is logged. Otherwise the
                                // PDF is generated with Crystal Reports.
                                if (gMaestraInfo.IdPDF > 0)
                                {
                                    CLS_FileAttachInfo objFileAttach_INFO = new CLS_FileAttachInfo();
                                    CLS_FileAttach objFileAttach = new CLS_FileAttach();
                                    objFileAttach_INFO = objFileAttach.GetFileAttach(gMaestraInfo.IdPDF, true);
                                    if (objFileAttach_INFO != null && objFileAttach_INFO.Id > 0)
                                    {
                                        CLS_FileAccess.WriteFile(filepath, objFileAttach_INFO.FileData);
                                        CLS_BitacoraBAL.PushBitacora("Descargas de PDF", String.Format("{0}{1}.xml", gMaestraInfo.Serie, gMaestraInfo.Folio), "", 0, "Descarga OK", gMaestraInfo.TipoComprobante, "");
                                    }
                                }
                                else
                                {
                                    ReportDocument CRreport = null;
                                    // Origen is trimmed and compared exactly to "Recibos de
                                    // Nómina" to choose the report document held in
                                    // RPTgComprobante; every other origin uses RPTgRecibos.
                                    if (string.Equals(gMaestraInfo.Origen.Trim(), "Recibos de Nómina".Trim()))
                                        CRreport = RPTgComprobante;
                                    else
                                        CRreport = RPTgRecibos;

                                    // The report receives the document ID as a string in
                                    // "@gMaestraIds" and is exported straight to the target path
                                    // as PDF.
                                    CRreport.SetParameterValue("@gMaestraIds", gMaestraInfo.ID.ToString());
                                    CRreport.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, filepath);
                                }

                                objQRCode.DeleteQRCode(99, gMaestraInfo.ID);
                                RPTgComprobante.Close();
                                RPTgComprobante.Dispose();
                                RPTgComprobante = null;
                                RPTgRecibos.Close();
                                RPTgRecibos.Dispose();
                                RPTgRecibos = null;
                            }
                            // The overlay is hidden only after all rows are processed; on an
                            // exception the catch hides it, and rows already written stay on disk.
                            Splash.Hide();
                            MessageBox.Show("Archivos descargados.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }

                    }
                }
                catch (Exception ex)
                {
                    Splash.Hide();
                    MessageBox.Show(String.Format("DownloadPDFbarButtonItem_ItemClick: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;
                    bEnableEvents = true;
                }
            }
        }

        private void barButtonItem5_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Exports the grid as currently shown in ResultGridControl and opens the resulting
            // Excel file.
            LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_Excel.ExportAndOpenExcelFile(ResultGridControl);
        }

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base ribbon form release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: builds the ribbon page with the Visores, Descargas and
        /// Herramientas groups, the filter row above the grid, and the event wiring. Each BeginInit
        /// and SuspendLayout is matched by an EndInit and ResumeLayout at the end of the method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xARC000001));
            ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ViewXMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ViewPDFbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            XMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            DownloadPDFBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            LastDate = new DevExpress.XtraEditors.DateEdit();
            FirstDate = new DevExpress.XtraEditors.DateEdit();
            BuscarSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            dataLayoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            ResultGridControl = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            TipoDocumentobuttonEdit = new DevExpress.XtraEditors.ButtonEdit();
            OrigenbuttonEdit = new DevExpress.XtraEditors.TextEdit();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            OrigenLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            FhaIniLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            FhaFinLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            ViewRPTbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ClientPanel)).BeginInit();
            ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(LastDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(LastDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FirstDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FirstDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dataLayoutControl1)).BeginInit();
            dataLayoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(ResultGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(TipoDocumentobuttonEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(OrigenbuttonEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(OrigenLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FhaIniLayoutControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FhaFinLayoutControlItem)).BeginInit();
            SuspendLayout();
            // 
            // RibbonControl
            // 
            RibbonControl.ApplicationButtonImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image")));
            RibbonControl.ExpandCollapseItem.Id = 0;
            RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            ViewXMLbarButtonItem,
            ViewPDFbarButtonItem,
            XMLbarButtonItem,
            DownloadPDFBarButtonItem,
            barButtonItem5});
            RibbonControl.MaxItemId = 15;
            RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            ribbonPage1});
            RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            RibbonControl.SearchEditItem.EditWidth = 150;
            RibbonControl.SearchEditItem.Id = -5000;
            RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            RibbonControl.Size = new System.Drawing.Size(939, 130);
            RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            ClientPanel.Controls.Add(layoutControl1);
            ClientPanel.Location = new System.Drawing.Point(0, 130);
            ClientPanel.Size = new System.Drawing.Size(939, 378);
            // 
            // GeneralSmallImageCollection
            // 
            GeneralSmallImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("GeneralSmallImageCollection.ImageStream")));
            GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // ribbonPage1
            // 
            ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            ribbonPageGroup1,
            ribbonPageGroup2,
            ribbonPageGroup3});
            ribbonPage1.Name = "ribbonPage1";
            ribbonPage1.Text = "General";
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.ItemLinks.Add(ViewXMLbarButtonItem);
            ribbonPageGroup1.ItemLinks.Add(ViewPDFbarButtonItem);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = "Visores";
            // 
            // ViewXMLbarButtonItem
            // 
            ViewXMLbarButtonItem.Caption = "Ver XML";
            ViewXMLbarButtonItem.Id = 10;
            ViewXMLbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewXMLbarButtonItem.ImageOptions.SvgImage")));
            ViewXMLbarButtonItem.Name = "ViewXMLbarButtonItem";
            ViewXMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(ViewXMLbarButtonItem_ItemClick);
            // 
            // ViewPDFbarButtonItem
            // 
            ViewPDFbarButtonItem.Caption = "Ver Formato";
            ViewPDFbarButtonItem.Id = 11;
            ViewPDFbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewPDFbarButtonItem.ImageOptions.SvgImage")));
            ViewPDFbarButtonItem.Name = "ViewPDFbarButtonItem";
            ViewPDFbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(ViewPDFbarButtonItem_ItemClick);
            // 
            // ribbonPageGroup2
            // 
            ribbonPageGroup2.ItemLinks.Add(XMLbarButtonItem);
            ribbonPageGroup2.ItemLinks.Add(DownloadPDFBarButtonItem);
            ribbonPageGroup2.Name = "ribbonPageGroup2";
            ribbonPageGroup2.Text = "Descargas";
            // 
            // XMLbarButtonItem
            // 
            XMLbarButtonItem.Caption = "Descarga XML";
            XMLbarButtonItem.Id = 12;
            XMLbarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("XMLbarButtonItem.ImageOptions.Image")));
            XMLbarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("XMLbarButtonItem.ImageOptions.LargeImage")));
            XMLbarButtonItem.Name = "XMLbarButtonItem";
            XMLbarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText;
            XMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(XMLbarButtonItem_ItemClick);
            // 
            // DownloadPDFBarButtonItem
            // 
            DownloadPDFBarButtonItem.Caption = "Descarga PDF";
            DownloadPDFBarButtonItem.Id = 13;
            DownloadPDFBarButtonItem.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("DownloadPDFBarButtonItem.ImageOptions.Image")));
            DownloadPDFBarButtonItem.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("DownloadPDFBarButtonItem.ImageOptions.LargeImage")));
            DownloadPDFBarButtonItem.Name = "DownloadPDFBarButtonItem";
            DownloadPDFBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText;
            DownloadPDFBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(DownloadPDFBarButtonItem_ItemClick);
            // 
            // ribbonPageGroup3
            // 
            ribbonPageGroup3.ItemLinks.Add(barButtonItem5);
            ribbonPageGroup3.Name = "ribbonPageGroup3";
            ribbonPageGroup3.Text = "Herramientas";
            // 
            // barButtonItem5
            // 
            barButtonItem5.Caption = "Exportar a Excel";
            barButtonItem5.Id = 14;
            barButtonItem5.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem5.ImageOptions.SvgImage")));
            barButtonItem5.Name = "barButtonItem5";
            barButtonItem5.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barButtonItem5_ItemClick);
            // 
            // layoutControl1
            // 
            layoutControl1.Controls.Add(LastDate);
            layoutControl1.Controls.Add(FirstDate);
            layoutControl1.Controls.Add(BuscarSimpleButton);
            layoutControl1.Controls.Add(dataLayoutControl1);
            layoutControl1.Controls.Add(TipoDocumentobuttonEdit);
            layoutControl1.Controls.Add(OrigenbuttonEdit);
            layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(939, 378);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            // 
            // LastDate
            // 
            LastDate.EditValue = null;
            LastDate.Location = new System.Drawing.Point(310, 12);
            LastDate.MenuManager = RibbonControl;
            LastDate.Name = "LastDate";
            LastDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            LastDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            LastDate.Size = new System.Drawing.Size(118, 20);
            LastDate.StyleController = layoutControl1;
            LastDate.TabIndex = 11;
            // 
            // FirstDate
            // 
            FirstDate.EditValue = null;
            FirstDate.Location = new System.Drawing.Point(96, 12);
            FirstDate.MenuManager = RibbonControl;
            FirstDate.Name = "FirstDate";
            FirstDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            FirstDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            FirstDate.Size = new System.Drawing.Size(126, 20);
            FirstDate.StyleController = layoutControl1;
            FirstDate.TabIndex = 10;
            // 
            // BuscarSimpleButton
            // 
            BuscarSimpleButton.Location = new System.Drawing.Point(851, 12);
            BuscarSimpleButton.Name = "BuscarSimpleButton";
            BuscarSimpleButton.Size = new System.Drawing.Size(76, 22);
            BuscarSimpleButton.StyleController = layoutControl1;
            BuscarSimpleButton.TabIndex = 9;
            BuscarSimpleButton.Text = "Buscar";
            BuscarSimpleButton.Click += new System.EventHandler(BuscarSimpleButton_Click);
            // 
            // dataLayoutControl1
            // 
            dataLayoutControl1.Controls.Add(ResultGridControl);
            dataLayoutControl1.Location = new System.Drawing.Point(12, 38);
            dataLayoutControl1.Name = "dataLayoutControl1";
            dataLayoutControl1.Root = layoutControlGroup1;
            dataLayoutControl1.Size = new System.Drawing.Size(915, 328);
            dataLayoutControl1.TabIndex = 4;
            dataLayoutControl1.Text = "dataLayoutControl1";
            // 
            // ResultGridControl
            // 
            ResultGridControl.Location = new System.Drawing.Point(12, 12);
            ResultGridControl.MainView = gridView1;
            ResultGridControl.MenuManager = RibbonControl;
            ResultGridControl.Name = "ResultGridControl";
            ResultGridControl.Size = new System.Drawing.Size(891, 304);
            ResultGridControl.TabIndex = 4;
            ResultGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            gridView1});
            // 
            // gridView1
            // 
            gridView1.GridControl = ResultGridControl;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.Editable = false;
            gridView1.OptionsBehavior.ReadOnly = true;
            gridView1.OptionsView.ColumnAutoWidth = false;
            gridView1.OptionsView.ShowFooter = true;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem2});
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Size = new System.Drawing.Size(915, 328);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = ResultGridControl;
            layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new System.Drawing.Size(895, 308);
            layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // TipoDocumentobuttonEdit
            // 
            TipoDocumentobuttonEdit.Location = new System.Drawing.Point(738, 12);
            TipoDocumentobuttonEdit.MenuManager = RibbonControl;
            TipoDocumentobuttonEdit.Name = "TipoDocumentobuttonEdit";
            TipoDocumentobuttonEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            TipoDocumentobuttonEdit.Size = new System.Drawing.Size(109, 20);
            TipoDocumentobuttonEdit.StyleController = layoutControl1;
            TipoDocumentobuttonEdit.TabIndex = 8;
            TipoDocumentobuttonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(TipoDocumentobuttonEdit_ButtonClick);
            // 
            // OrigenbuttonEdit
            // 
            OrigenbuttonEdit.EditValue = "Clientes";
            OrigenbuttonEdit.Enabled = false;
            OrigenbuttonEdit.Location = new System.Drawing.Point(516, 12);
            OrigenbuttonEdit.MenuManager = RibbonControl;
            OrigenbuttonEdit.Name = "OrigenbuttonEdit";
            OrigenbuttonEdit.Size = new System.Drawing.Size(134, 20);
            OrigenbuttonEdit.StyleController = layoutControl1;
            OrigenbuttonEdit.TabIndex = 7;
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItem1,
            OrigenLayoutControlItem,
            layoutControlItem,
            layoutControlItem6,
            FhaIniLayoutControlItem,
            FhaFinLayoutControlItem});
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(939, 378);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = dataLayoutControl1;
            layoutControlItem1.Location = new System.Drawing.Point(0, 26);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(919, 332);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // OrigenLayoutControlItem
            // 
            OrigenLayoutControlItem.Control = OrigenbuttonEdit;
            OrigenLayoutControlItem.CustomizationFormText = "OrigenLayoutControlItem";
            OrigenLayoutControlItem.Location = new System.Drawing.Point(420, 0);
            OrigenLayoutControlItem.Name = "OrigenLayoutControlItem";
            OrigenLayoutControlItem.Size = new System.Drawing.Size(222, 26);
            OrigenLayoutControlItem.Text = "Origen:";
            OrigenLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // layoutControlItem
            // 
            layoutControlItem.Control = TipoDocumentobuttonEdit;
            layoutControlItem.Location = new System.Drawing.Point(642, 0);
            layoutControlItem.Name = "layoutControlItem";
            layoutControlItem.Size = new System.Drawing.Size(197, 26);
            layoutControlItem.Text = "Tipo Documento:";
            layoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // layoutControlItem6
            // 
            layoutControlItem6.Control = BuscarSimpleButton;
            layoutControlItem6.Location = new System.Drawing.Point(839, 0);
            layoutControlItem6.Name = "layoutControlItem6";
            layoutControlItem6.Size = new System.Drawing.Size(80, 26);
            layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem6.TextVisible = false;
            // 
            // FhaIniLayoutControlItem
            // 
            FhaIniLayoutControlItem.Control = FirstDate;
            FhaIniLayoutControlItem.Location = new System.Drawing.Point(0, 0);
            FhaIniLayoutControlItem.Name = "FhaIniLayoutControlItem";
            FhaIniLayoutControlItem.Size = new System.Drawing.Size(214, 26);
            FhaIniLayoutControlItem.Text = "Fecha Inicial:";
            FhaIniLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // FhaFinLayoutControlItem
            // 
            FhaFinLayoutControlItem.Control = LastDate;
            FhaFinLayoutControlItem.CustomizationFormText = "FhaFinLayoutControlItem";
            FhaFinLayoutControlItem.Location = new System.Drawing.Point(214, 0);
            FhaFinLayoutControlItem.Name = "FhaFinLayoutControlItem";
            FhaFinLayoutControlItem.Size = new System.Drawing.Size(206, 26);
            FhaFinLayoutControlItem.Text = "Fecha Fin:";
            FhaFinLayoutControlItem.TextSize = new System.Drawing.Size(81, 13);
            // 
            // ViewRPTbarButtonItem
            // 
            ViewRPTbarButtonItem.Caption = "Ver Formato";
            ViewRPTbarButtonItem.Id = 12;
            ViewRPTbarButtonItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ViewRPTbarButtonItem.ImageOptions.SvgImage")));
            ViewRPTbarButtonItem.Name = "ViewRPTbarButtonItem";
            // 
            // xARC000001
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(939, 539);
            IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("xARC000001.IconOptions.Icon")));
            Name = "xARC000001";
            Text = "Reporte Emitidos";
            Load += new System.EventHandler(xARC000001_Load);
            ((System.ComponentModel.ISupportInitialize)(RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ClientPanel)).EndInit();
            ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControl1)).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(LastDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(LastDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FirstDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FirstDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dataLayoutControl1)).EndInit();
            dataLayoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(ResultGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(TipoDocumentobuttonEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(OrigenbuttonEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(OrigenLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FhaIniLayoutControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FhaFinLayoutControlItem)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
