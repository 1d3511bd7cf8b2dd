/*
 * Lists the report buttons stored for one grouping (AgrupacionId) in program section "Reportes",
 * and lets the user add, edit, delete and run them. A caller sets AgrupacionId, Anio, Mes,
 * GroupName and _ProgramName before the form loads. On Load, LoadData fills the grid through
 * CLS_Button.FindBy, and then LoadReportTable fills the lookup that turns each row's OptionTypeId
 * into a report name. That same DataTable is handed to the xANC330010 dialog when adding or
 * editing. Each ribbon handler blocks reentry through the inherited bEnableEvents flag, shows a
 * wait cursor, restores both in finally and reloads the grid after a change is saved.
 */
namespace AuditaNET.Forms.Clasificaciones
{
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;
    using LORVAVEX.MINETRA.WinForms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Ribbon form built on eBookGeneralRibbonForm, whose bStart, bEnableEvents, SetProgramMessage
    /// and FormNameBarStaticItem members the handlers below use.
    /// </summary>
    public class xANC320010 : eBookGeneralRibbonForm
    {
        private BarButtonItem AddReportBarButtonItem;
        private BarButtonItem EditBarButtonItem;
        private BarButtonItem DeleteBarButtonItem;
        private BarButtonItem ExecuteReportBarButtonItem;
        private BarButtonItem PlantillasBarButtonItem;
        private BarButtonItem barButtonItem6;
        /// <summary>
        /// Holds the 32x32 ribbon images; each button picks one by LargeImageIndex in
        /// InitializeComponent.
        /// </summary>
        internal DevExpress.Utils.ImageCollection LargeImageCollection;
        private DevExpress.XtraBars.Ribbon.RibbonPage PrincipalRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ReportesRibbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ExecuteRibbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup PlantilasRibbonPageGroup;
        /// <summary>
        /// Its DataSource is the result of CLS_Button.FindBy, so GetFocusedRow in the handlers
        /// returns a CLS_ButtonInfo or null when the grid is empty.
        /// </summary>
        internal DevExpress.XtraGrid.GridControl ReportesGridControl;
        internal DevExpress.XtraGrid.Views.Grid.GridView ReportesGridView;
        internal DevExpress.XtraGrid.Columns.GridColumn PromptGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn ReportNameGridColumn;
        /// <summary>
        /// Shared by the grid's "Reporte" column and, through its DataSource, by the add/edit
        /// dialog, so both read the same report table.
        /// </summary>
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit ReportNameRepositoryItemLookUpEdit;
        /// <summary>
        /// Key of the grouping whose buttons are shown; a value of zero or less makes LoadData show
        /// a message instead of loading, and makes the execute, edit and delete handlers do
        /// nothing.
        /// </summary>
        public int AgrupacionId { get; set; }
        /// <summary>
        /// Passed with Mes to the report run as REPORTE.FILTER_RESP02 and FILTER_RESP03
        /// (FILTER_RESP01 is AgrupacionId).
        /// </summary>
        public int Anio { get; set; }
        public int Mes { get; set; }
        /// <summary>
        /// Used only to build the grid caption on Load.
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// The getter reads only the ABC group, while the setter shows or hides both the ABC and
        /// Plantillas groups together; the Ejecutar group is never touched, so running reports
        /// stays available either way.
        /// </summary>
        public bool ShowConfigurationButtons
        {
            get
            {
                return this.ReportesRibbonPageGroup.Visible;
            }
            set
            {
                this.ReportesRibbonPageGroup.Visible = value;
                this.PlantilasRibbonPageGroup.Visible = value;
            }
        }
        /// <summary>
        /// Filters the buttons in LoadData, is stored on each new button, and the value "Guardata"
        /// changes the window title on Load.
        /// </summary>
        public string _ProgramName { get; set; }
        private IContainer components = null;

        public xANC320010()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// bStart limits this setup to the first Load event; clearing bEnableEvents while it runs
        /// keeps ribbon clicks from acting on a half-loaded grid.
        /// </summary>
        private void xANC320010_Load(object sender, EventArgs e)
        {
            if (this.bStart)
            {
                this.bStart = false;
                if (this.bEnableEvents)
                {
                    this.bEnableEvents = false;
                    try
                    {
                        // The designer title "Configuración de Reportes de las Agrupaciones SAT"
                        // becomes "Configuración de Reportes de las Agrupaciones " (the trailing
                        // space is kept).
                        if (this._ProgramName == "Guardata") this.Text = this.Text.Replace("SAT", string.Empty);
                        this.Cursor = Cursors.WaitCursor;
                        this.FormNameBarStaticItem.Caption = this.Name;
                        this.SetProgramMessage("Cargando los reportes de la agrupación...");
                        // LoadData catches and shows its own errors, so LoadReportTable still runs
                        // even if the grid could not be filled.
                        this.LoadData();
                        this.ReportesGridView.ViewCaption = string.Format("Reportes de la agrupación: {0}", this.GroupName);
                        this.LoadReportTable();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                        this.bEnableEvents = true;
                        SetProgramMessage("");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the focused report with the grouping, year and month as parameters; nothing happens
        /// without a grouping or a focused row.
        /// </summary>
        private void ExecuteReportBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (this.AgrupacionId > 0)
                    {
                        CLS_ButtonInfo oButtonInfo = (CLS_ButtonInfo)this.ReportesGridView.GetFocusedRow();
                        if (oButtonInfo != null)
                        {
                            // Keys are fixed names that CLS_Process.ExecuteProcess receives
                            // together with the button; for example, AgrupacionId 7, Anio 2020 and
                            // Mes 3 become FILTER_RESP01=7, FILTER_RESP02=2020, FILTER_RESP03=3.
                            Hashtable htParameters = new Hashtable();
                            htParameters.Add("REPORTE.FILTER_RESP01", this.AgrupacionId);
                            htParameters.Add("REPORTE.FILTER_RESP02", this.Anio);
                            htParameters.Add("REPORTE.FILTER_RESP03", this.Mes);
                            LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button clsButton = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button();
                            LORVAVEX.MINETRA.WinForms.eBOOK.CLS_Process oProcess = new LORVAVEX.MINETRA.WinForms.eBOOK.CLS_Process();
                            oProcess.ExecuteProcess(oButtonInfo, htParameters);
                        }
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(string.Format("ExecuteReportBarButtonItem_ItemClick: {0}", ex.Message));
                }
                finally
                {
                    this.SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    this.bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Creates a button after the dialog returns OK; the dialog gets the lookup's DataTable,
        /// which is null if LoadReportTable found no table.
        /// </summary>
        private void AddReportBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    xANC330010 _xANC330010 = new xANC330010();
                    _xANC330010.dtReports = (DataTable)this.ReportNameRepositoryItemLookUpEdit.DataSource;
                    if (_xANC330010.ShowDialog(this) == DialogResult.OK)
                    {
                        // ProgramName, ProgramSectionName "Reportes" and IdConfiguracion repeat
                        // the three values LoadData filters by, so the saved button shows up in
                        // the reload below.
                        LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ButtonInfo button = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ButtonInfo
                        {
                            ConsoftOptionType = LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_OptionTypeInfo.eConsoftElement.ReportType
                            ,
                            IdConfiguracion = this.AgrupacionId
                            ,
                            OptionTypeId = _xANC330010.ReportLookUpEdit.EditValue.ToString()
                            ,
                            ProcessType = LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ButtonInfo.eType.Report
                            ,
                            ProgramName = this._ProgramName
                            ,
                            ProgramSectionName = "Reportes"
                            ,
                            Prompt = _xANC330010.ButtonNameTextEdit.Text
                        };
                        LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button clsButton = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button();
                        clsButton.Save(button);
                        // Records the publication through CLS_Bitacora_BAL.pushBitacoraSAT only
                        // after Save returned; if Save throws, the catch skips both this call and
                        // the reload.
                        LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_Bitacora_BAL.pushBitacoraSAT("Publicacion de reporte", button.Description, "", 0, " OK", "", "");
                        MessageBox.Show("Reporte guardado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.LoadData();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("AddReportBarButtonItem_ItemClick: {0}", ex.Message));
                }
                finally
                {
                    this.SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    this.bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Opens the same dialog prefilled with the focused row's prompt and report, then writes
        /// the chosen values back onto that row object and saves it.
        /// </summary>
        private void EditBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (this.AgrupacionId > 0)
                    {
                        CLS_ButtonInfo oReport = (CLS_ButtonInfo)this.ReportesGridView.GetFocusedRow();
                        if (oReport != null)
                        {
                            xANC330010 _xANC330010 = new xANC330010();
                            _xANC330010.dtReports = (DataTable)this.ReportNameRepositoryItemLookUpEdit.DataSource;
                            _xANC330010.ButtonNameTextEdit.Text = oReport.Prompt;
                            // Convert.ToInt32 throws on a non-numeric OptionTypeId; the catch
                            // below then shows the message and the dialog never opens.
                            _xANC330010.ReportId = Convert.ToInt32(oReport.OptionTypeId);
                            if (_xANC330010.ShowDialog(this) == DialogResult.OK)
                            {
                                oReport.Prompt = _xANC330010.ButtonNameTextEdit.Text;
                                oReport.OptionTypeId = _xANC330010.ReportLookUpEdit.EditValue.ToString();
                                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button clsButton = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button();
                                clsButton.Save(oReport);
                                MessageBox.Show("Reporte guardado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                this.LoadData();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("AddReportBarButtonItem_ItemClick: {0}", ex.Message));
                }
                finally
                {
                    this.SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    this.bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Deletes the focused button by its Id after a Yes/No confirmation; the question is asked
        /// before the focused row is checked, so answering Yes on an empty grid does nothing.
        /// </summary>
        private void DeleteBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (this.AgrupacionId > 0)
                    {
                        if (MessageBox.Show("¿Confirma que desea eliminar el reporte seleccionado?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            CLS_ButtonInfo oReport = (CLS_ButtonInfo)this.ReportesGridView.GetFocusedRow();
                            if (oReport != null)
                            {
                                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button clsButton = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button();
                                clsButton.Delete(oReport.Id);
                                // The grid is reloaded before the success message, so the deleted
                                // row is already gone when the message appears.
                                this.LoadData();
                                MessageBox.Show("Reporte borrado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("DeleteBarButtonItem_ItemClick: {0}", ex.Message));
                }
                finally
                {
                    this.SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    this.bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Handler for "Instalar Plantillas polizas"; unlike the others it does not use
        /// bEnableEvents or the wait cursor.
        /// </summary>
        private void PlantillasBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Este proceso generará plantillas de polizas ¿Confirma que desea continuar?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Replaces the grid's DataSource with the buttons matching program name, section
        /// "Reportes" and grouping; every handler calls it after a save or delete to show the
        /// stored state.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (this.AgrupacionId > 0)
                {
                    LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button clsButton = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button();
                    this.ReportesGridControl.DataSource = clsButton.FindBy(new CLS_ButtonInfo
                    {
                        ProgramName = this._ProgramName
                        ,
                        ProgramSectionName = "Reportes"
                        ,
                        IdConfiguracion = this.AgrupacionId
                    });
                    // Makes the grid pick up the data again after the DataSource is set.
                    this.ReportesGridControl.RefreshDataSource();
                }
                else
                {
                    MessageBox.Show("Debe especificar el id de la agrupación.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("LoadData: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Loads the report help table for the lookup; column 0 is used as the stored value matched
        /// against OptionTypeId and column 1 as the displayed name, so the table must have at least
        /// two columns.
        /// </summary>
        private void LoadReportTable()
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL clsReport = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();
                DataTable dtReports = clsReport.GetSimpleHelpTable();
                // A null table leaves the lookup unchanged, and the add/edit dialogs then receive
                // a null dtReports.
                if (dtReports != null)
                {
                    this.ReportNameRepositoryItemLookUpEdit.DisplayMember = dtReports.Columns[1].ColumnName;
                    this.ReportNameRepositoryItemLookUpEdit.ValueMember = dtReports.Columns[0].ColumnName;
                    this.ReportNameRepositoryItemLookUpEdit.DataSource = dtReports;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("LoadReportTable: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns LargeImageCollection, before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid is read-only with no row add or delete, the "Reporte" column
        /// shows OptionTypeId through the lookup, and ribbon item Ids 9 to 14 stay below MaxItemId
        /// 15.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xANC320010));
            this.ReportesGridControl = new DevExpress.XtraGrid.GridControl();
            this.ReportesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.PromptGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ReportNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ReportNameRepositoryItemLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.PrincipalRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ReportesRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.AddReportBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.EditBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DeleteBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExecuteRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ExecuteReportBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.PlantilasRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.PlantillasBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            this.LargeImageCollection = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportNameRepositoryItemLookUpEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LargeImageCollection)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.AddReportBarButtonItem,
            this.EditBarButtonItem,
            this.DeleteBarButtonItem,
            this.ExecuteReportBarButtonItem,
            this.PlantillasBarButtonItem,
            this.barButtonItem6});
            this.RibbonControl.LargeImages = this.LargeImageCollection;
            this.RibbonControl.MaxItemId = 15;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.PrincipalRibbonPage});
            this.RibbonControl.Size = new System.Drawing.Size(636, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.ReportesGridControl);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Size = new System.Drawing.Size(636, 258);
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
            // ReportesGridControl
            // 
            this.ReportesGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReportesGridControl.Location = new System.Drawing.Point(0, 0);
            this.ReportesGridControl.MainView = this.ReportesGridView;
            this.ReportesGridControl.MenuManager = this.RibbonControl;
            this.ReportesGridControl.Name = "ReportesGridControl";
            this.ReportesGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ReportNameRepositoryItemLookUpEdit});
            this.ReportesGridControl.Size = new System.Drawing.Size(636, 258);
            this.ReportesGridControl.TabIndex = 1;
            this.ReportesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ReportesGridView});
            // 
            // ReportesGridView
            // 
            this.ReportesGridView.Appearance.ViewCaption.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ReportesGridView.Appearance.ViewCaption.Options.UseFont = true;
            this.ReportesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.PromptGridColumn,
            this.ReportNameGridColumn});
            this.ReportesGridView.GridControl = this.ReportesGridControl;
            this.ReportesGridView.Name = "ReportesGridView";
            this.ReportesGridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.ReportesGridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.ReportesGridView.OptionsBehavior.Editable = false;
            this.ReportesGridView.OptionsBehavior.ReadOnly = true;
            this.ReportesGridView.OptionsView.ShowFooter = true;
            this.ReportesGridView.OptionsView.ShowViewCaption = true;
            this.ReportesGridView.ViewCaption = "Reportes del Grupo: ";
            // 
            // PromptGridColumn
            // 
            this.PromptGridColumn.Caption = "Nombre";
            this.PromptGridColumn.FieldName = "Prompt";
            this.PromptGridColumn.Name = "PromptGridColumn";
            this.PromptGridColumn.Visible = true;
            this.PromptGridColumn.VisibleIndex = 0;
            // 
            // ReportNameGridColumn
            // 
            this.ReportNameGridColumn.Caption = "Reporte";
            this.ReportNameGridColumn.ColumnEdit = this.ReportNameRepositoryItemLookUpEdit;
            this.ReportNameGridColumn.FieldName = "OptionTypeId";
            this.ReportNameGridColumn.Name = "ReportNameGridColumn";
            this.ReportNameGridColumn.Visible = true;
            this.ReportNameGridColumn.VisibleIndex = 1;
            // 
            // ReportNameRepositoryItemLookUpEdit
            // 
            this.ReportNameRepositoryItemLookUpEdit.AutoHeight = false;
            this.ReportNameRepositoryItemLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ReportNameRepositoryItemLookUpEdit.Name = "ReportNameRepositoryItemLookUpEdit";
            // 
            // PrincipalRibbonPage
            // 
            this.PrincipalRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ReportesRibbonPageGroup,
            this.ExecuteRibbonPageGroup,
            this.PlantilasRibbonPageGroup});
            this.PrincipalRibbonPage.Name = "PrincipalRibbonPage";
            this.PrincipalRibbonPage.Text = "Principal";
            // 
            // ReportesRibbonPageGroup
            // 
            this.ReportesRibbonPageGroup.ItemLinks.Add(this.AddReportBarButtonItem);
            this.ReportesRibbonPageGroup.ItemLinks.Add(this.EditBarButtonItem);
            this.ReportesRibbonPageGroup.ItemLinks.Add(this.DeleteBarButtonItem);
            this.ReportesRibbonPageGroup.Name = "ReportesRibbonPageGroup";
            this.ReportesRibbonPageGroup.Text = "ABC";
            // 
            // AddReportBarButtonItem
            // 
            this.AddReportBarButtonItem.Caption = "Agregar";
            this.AddReportBarButtonItem.Id = 9;
            this.AddReportBarButtonItem.ImageOptions.LargeImageIndex = 0;
            this.AddReportBarButtonItem.Name = "AddReportBarButtonItem";
            this.AddReportBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.AddReportBarButtonItem_ItemClick);
            // 
            // EditBarButtonItem
            // 
            this.EditBarButtonItem.Caption = "Editar";
            this.EditBarButtonItem.Id = 10;
            this.EditBarButtonItem.ImageOptions.LargeImageIndex = 2;
            this.EditBarButtonItem.Name = "EditBarButtonItem";
            this.EditBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditBarButtonItem_ItemClick);
            // 
            // DeleteBarButtonItem
            // 
            this.DeleteBarButtonItem.Caption = "Borrar";
            this.DeleteBarButtonItem.Id = 11;
            this.DeleteBarButtonItem.ImageOptions.LargeImageIndex = 1;
            this.DeleteBarButtonItem.Name = "DeleteBarButtonItem";
            this.DeleteBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteBarButtonItem_ItemClick);
            // 
            // ExecuteRibbonPageGroup
            // 
            this.ExecuteRibbonPageGroup.ItemLinks.Add(this.ExecuteReportBarButtonItem);
            this.ExecuteRibbonPageGroup.Name = "ExecuteRibbonPageGroup";
            this.ExecuteRibbonPageGroup.Text = "Ejecutar";
            // 
            // ExecuteReportBarButtonItem
            // 
            this.ExecuteReportBarButtonItem.Caption = "Ejecutar";
            this.ExecuteReportBarButtonItem.Id = 12;
            this.ExecuteReportBarButtonItem.ImageOptions.LargeImageIndex = 3;
            this.ExecuteReportBarButtonItem.Name = "ExecuteReportBarButtonItem";
            this.ExecuteReportBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExecuteReportBarButtonItem_ItemClick);
            // 
            // PlantilasRibbonPageGroup
            // 
            this.PlantilasRibbonPageGroup.ItemLinks.Add(this.PlantillasBarButtonItem);
            this.PlantilasRibbonPageGroup.Name = "PlantilasRibbonPageGroup";
            this.PlantilasRibbonPageGroup.Text = "Plantillas";
            // 
            // PlantillasBarButtonItem
            // 
            this.PlantillasBarButtonItem.Caption = "Instalar Plantillas polizas";
            this.PlantillasBarButtonItem.Id = 13;
            this.PlantillasBarButtonItem.ImageOptions.LargeImageIndex = 4;
            this.PlantillasBarButtonItem.Name = "PlantillasBarButtonItem";
            this.PlantillasBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PlantillasBarButtonItem_ItemClick);
            // 
            // barButtonItem6
            // 
            this.barButtonItem6.Caption = "barButtonItem6";
            this.barButtonItem6.Id = 14;
            this.barButtonItem6.Name = "barButtonItem6";
            // 
            // LargeImageCollection
            // 
            this.LargeImageCollection.ImageSize = new System.Drawing.Size(32, 32);
            this.LargeImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("LargeImageCollection.ImageStream")));
            this.LargeImageCollection.Images.SetKeyName(0, "Report Add.png");
            this.LargeImageCollection.Images.SetKeyName(1, "Report Delete.png");
            this.LargeImageCollection.Images.SetKeyName(2, "Report Edit 2.png");
            this.LargeImageCollection.Images.SetKeyName(3, "Report.png");
            this.LargeImageCollection.Images.SetKeyName(4, "1422485593_x-office-spreadsheet-template.png");
            // 
            // xANC320010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 419);
            this.Name = "xANC320010";
            this.Text = "Configuración de Reportes de las Agrupaciones SAT";
            this.Load += new System.EventHandler(this.xANC320010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReportNameRepositoryItemLookUpEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LargeImageCollection)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
