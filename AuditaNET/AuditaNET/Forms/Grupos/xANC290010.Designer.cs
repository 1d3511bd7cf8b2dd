namespace AuditaNET.Forms.Grupos
{
    partial class xANC290010
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xANC290010));
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.SearchSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.MonthComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.AnioSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.panel2 = new System.Windows.Forms.Panel();
            this.GridControl1 = new DevExpress.XtraGrid.GridControl();
            this.GridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.GridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IdGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gMaestraIDGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DeleteRepositoryItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.IdGrupoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GrupoNombreRepositoryItemLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.GruposRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.OpcionesRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.VerXMLBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerPDFBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerFormatoBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.GruposRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.BusquedaGrupoBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.EditaNombreBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExluirBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.HerramientasRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.VistaPreviaBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportarExcelBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeleteRepositoryItemButtonEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GrupoNombreRepositoryItemLookUpEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.VerXMLBarButtonItem,
            this.VerPDFBarButtonItem,
            this.VerFormatoBarButtonItem,
            this.BusquedaGrupoBarButtonItem,
            this.EditaNombreBarButtonItem,
            this.ExluirBarButtonItem,
            this.VistaPreviaBarButtonItem,
            this.ExportarExcelBarButtonItem});
            this.RibbonControl.MaxItemId = 18;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.GruposRibbonPage});
            this.RibbonControl.Size = new System.Drawing.Size(778, 130);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.panel2);
            this.ClientPanel.Controls.Add(this.panel1);
            this.ClientPanel.Location = new System.Drawing.Point(0, 130);
            this.ClientPanel.Size = new System.Drawing.Size(778, 421);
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
            // panel1
            // 
            this.panel1.Controls.Add(this.labelControl2);
            this.panel1.Controls.Add(this.labelControl1);
            this.panel1.Controls.Add(this.SearchSimpleButton);
            this.panel1.Controls.Add(this.MonthComboBoxEdit);
            this.panel1.Controls.Add(this.AnioSpinEdit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(778, 41);
            this.panel1.TabIndex = 0;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(175, 11);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(23, 13);
            this.labelControl2.TabIndex = 4;
            this.labelControl2.Text = "Mes:";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 11);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(23, 13);
            this.labelControl1.TabIndex = 3;
            this.labelControl1.Text = "Año:";
            // 
            // SearchSimpleButton
            // 
            this.SearchSimpleButton.Location = new System.Drawing.Point(325, 6);
            this.SearchSimpleButton.Name = "SearchSimpleButton";
            this.SearchSimpleButton.Size = new System.Drawing.Size(86, 23);
            this.SearchSimpleButton.TabIndex = 2;
            this.SearchSimpleButton.Text = "Buscar Período";
            this.SearchSimpleButton.Click += new System.EventHandler(this.SearchSimpleButton_Click);
            // 
            // MonthComboBoxEdit
            // 
            this.MonthComboBoxEdit.Location = new System.Drawing.Point(204, 8);
            this.MonthComboBoxEdit.MenuManager = this.RibbonControl;
            this.MonthComboBoxEdit.Name = "MonthComboBoxEdit";
            this.MonthComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.MonthComboBoxEdit.Properties.Items.AddRange(new object[] {
            "Enero",
            "Febrero",
            "Marzo",
            "Abril",
            "Mayo",
            "Junio",
            "Julio",
            "Agosto",
            "Septiembre",
            "Octubre",
            "Noviembre",
            "Diciembre"});
            this.MonthComboBoxEdit.Size = new System.Drawing.Size(100, 20);
            this.MonthComboBoxEdit.TabIndex = 1;
            // 
            // AnioSpinEdit
            // 
            this.AnioSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.AnioSpinEdit.Location = new System.Drawing.Point(41, 8);
            this.AnioSpinEdit.MenuManager = this.RibbonControl;
            this.AnioSpinEdit.Name = "AnioSpinEdit";
            this.AnioSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.AnioSpinEdit.Properties.IsFloatValue = false;
            this.AnioSpinEdit.Properties.Mask.EditMask = "N00";
            this.AnioSpinEdit.Size = new System.Drawing.Size(100, 20);
            this.AnioSpinEdit.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.GridControl1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 41);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(778, 380);
            this.panel2.TabIndex = 1;
            // 
            // GridControl1
            // 
            this.GridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridControl1.Location = new System.Drawing.Point(0, 0);
            this.GridControl1.MainView = this.GridView1;
            this.GridControl1.MenuManager = this.RibbonControl;
            this.GridControl1.Name = "GridControl1";
            this.GridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.GrupoNombreRepositoryItemLookUpEdit,
            this.DeleteRepositoryItemButtonEdit});
            this.GridControl1.Size = new System.Drawing.Size(778, 380);
            this.GridControl1.TabIndex = 1;
            this.GridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.GridView1});
            // 
            // GridView1
            // 
            this.GridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.GridColumn1,
            this.IdGridColumn,
            this.gMaestraIDGridColumn,
            this.GridColumn9,
            this.GridColumn3,
            this.GridColumn4,
            this.GridColumn5,
            this.GridColumn6,
            this.GridColumn7,
            this.GridColumn8,
            this.GridColumn10,
            this.IdGrupoGridColumn});
            this.GridView1.GridControl = this.GridControl1;
            this.GridView1.GroupCount = 3;
            this.GridView1.Name = "GridView1";
            this.GridView1.OptionsView.ShowFooter = true;
            this.GridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.GridColumn7, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.GridColumn8, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.GridColumn1, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // GridColumn1
            // 
            this.GridColumn1.Caption = "Grupo";
            this.GridColumn1.FieldName = "Nombre";
            this.GridColumn1.Name = "GridColumn1";
            this.GridColumn1.OptionsColumn.AllowEdit = false;
            this.GridColumn1.Visible = true;
            this.GridColumn1.VisibleIndex = 0;
            // 
            // IdGridColumn
            // 
            this.IdGridColumn.Caption = "Id";
            this.IdGridColumn.FieldName = "Num_Doc";
            this.IdGridColumn.Name = "IdGridColumn";
            this.IdGridColumn.OptionsColumn.AllowEdit = false;
            this.IdGridColumn.Width = 83;
            // 
            // gMaestraIDGridColumn
            // 
            this.gMaestraIDGridColumn.Caption = "IdGuardata";
            this.gMaestraIDGridColumn.FieldName = "gMaestraID";
            this.gMaestraIDGridColumn.Name = "gMaestraIDGridColumn";
            this.gMaestraIDGridColumn.OptionsColumn.AllowEdit = false;
            this.gMaestraIDGridColumn.Visible = true;
            this.gMaestraIDGridColumn.VisibleIndex = 0;
            this.gMaestraIDGridColumn.Width = 83;
            // 
            // GridColumn9
            // 
            this.GridColumn9.Caption = "Serie-Folio";
            this.GridColumn9.FieldName = "SerieFolio";
            this.GridColumn9.Name = "GridColumn9";
            this.GridColumn9.OptionsColumn.AllowEdit = false;
            this.GridColumn9.Visible = true;
            this.GridColumn9.VisibleIndex = 1;
            this.GridColumn9.Width = 83;
            // 
            // GridColumn3
            // 
            this.GridColumn3.Caption = "UUID";
            this.GridColumn3.FieldName = "UUID";
            this.GridColumn3.Name = "GridColumn3";
            this.GridColumn3.OptionsColumn.AllowEdit = false;
            this.GridColumn3.Visible = true;
            this.GridColumn3.VisibleIndex = 2;
            // 
            // GridColumn4
            // 
            this.GridColumn4.Caption = "Emisor";
            this.GridColumn4.FieldName = "RazonSocialEmisor";
            this.GridColumn4.Name = "GridColumn4";
            this.GridColumn4.OptionsColumn.AllowEdit = false;
            this.GridColumn4.Visible = true;
            this.GridColumn4.VisibleIndex = 3;
            // 
            // GridColumn5
            // 
            this.GridColumn5.Caption = "Receptor";
            this.GridColumn5.FieldName = "RazonSocialReceptor";
            this.GridColumn5.Name = "GridColumn5";
            this.GridColumn5.OptionsColumn.AllowEdit = false;
            this.GridColumn5.Visible = true;
            this.GridColumn5.VisibleIndex = 4;
            // 
            // GridColumn6
            // 
            this.GridColumn6.Caption = "Total";
            this.GridColumn6.DisplayFormat.FormatString = "C";
            this.GridColumn6.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.GridColumn6.FieldName = "Total";
            this.GridColumn6.Name = "GridColumn6";
            this.GridColumn6.OptionsColumn.AllowEdit = false;
            this.GridColumn6.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Total", "{0:C}")});
            this.GridColumn6.Visible = true;
            this.GridColumn6.VisibleIndex = 5;
            // 
            // GridColumn7
            // 
            this.GridColumn7.Caption = "Origen";
            this.GridColumn7.FieldName = "Origen";
            this.GridColumn7.Name = "GridColumn7";
            this.GridColumn7.OptionsColumn.AllowEdit = false;
            this.GridColumn7.Visible = true;
            this.GridColumn7.VisibleIndex = 5;
            // 
            // GridColumn8
            // 
            this.GridColumn8.Caption = "TipoComprobante";
            this.GridColumn8.FieldName = "TipoComprobante";
            this.GridColumn8.Name = "GridColumn8";
            this.GridColumn8.OptionsColumn.AllowEdit = false;
            this.GridColumn8.Visible = true;
            this.GridColumn8.VisibleIndex = 5;
            // 
            // GridColumn10
            // 
            this.GridColumn10.Caption = "Borrar";
            this.GridColumn10.ColumnEdit = this.DeleteRepositoryItemButtonEdit;
            this.GridColumn10.Name = "GridColumn10";
            this.GridColumn10.Visible = true;
            this.GridColumn10.VisibleIndex = 6;
            this.GridColumn10.Width = 118;
            // 
            // DeleteRepositoryItemButtonEdit
            // 
            this.DeleteRepositoryItemButtonEdit.AutoHeight = false;
            this.DeleteRepositoryItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph)});
            this.DeleteRepositoryItemButtonEdit.Name = "DeleteRepositoryItemButtonEdit";
            this.DeleteRepositoryItemButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // IdGrupoGridColumn
            // 
            this.IdGrupoGridColumn.Caption = "IdGrupo";
            this.IdGrupoGridColumn.FieldName = "idGrupo";
            this.IdGrupoGridColumn.Name = "IdGrupoGridColumn";
            // 
            // GrupoNombreRepositoryItemLookUpEdit
            // 
            this.GrupoNombreRepositoryItemLookUpEdit.AutoHeight = false;
            this.GrupoNombreRepositoryItemLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.GrupoNombreRepositoryItemLookUpEdit.DisplayMember = "Nombre";
            this.GrupoNombreRepositoryItemLookUpEdit.Name = "GrupoNombreRepositoryItemLookUpEdit";
            this.GrupoNombreRepositoryItemLookUpEdit.NullText = "Sin Grupo";
            this.GrupoNombreRepositoryItemLookUpEdit.ValueMember = "Id";
            // 
            // GruposRibbonPage
            // 
            this.GruposRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.OpcionesRibbonPageGroup,
            this.GruposRibbonPageGroup,
            this.HerramientasRibbonPageGroup});
            this.GruposRibbonPage.Name = "GruposRibbonPage";
            this.GruposRibbonPage.Text = "Grupos de Comprobantes";
            // 
            // OpcionesRibbonPageGroup
            // 
            this.OpcionesRibbonPageGroup.ItemLinks.Add(this.VerXMLBarButtonItem);
            this.OpcionesRibbonPageGroup.ItemLinks.Add(this.VerPDFBarButtonItem);
            this.OpcionesRibbonPageGroup.ItemLinks.Add(this.VerFormatoBarButtonItem);
            this.OpcionesRibbonPageGroup.Name = "OpcionesRibbonPageGroup";
            this.OpcionesRibbonPageGroup.Text = "Opciones";
            // 
            // VerXMLBarButtonItem
            // 
            this.VerXMLBarButtonItem.Caption = "Ver XML";
            this.VerXMLBarButtonItem.Id = 9;
            this.VerXMLBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._5;
            this.VerXMLBarButtonItem.Name = "VerXMLBarButtonItem";
            this.VerXMLBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.VerXMLBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerXMLBarButtonItem_ItemClick);
            // 
            // VerPDFBarButtonItem
            // 
            this.VerPDFBarButtonItem.Caption = "Ver PDF";
            this.VerPDFBarButtonItem.Id = 10;
            this.VerPDFBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._6;
            this.VerPDFBarButtonItem.Name = "VerPDFBarButtonItem";
            this.VerPDFBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.VerPDFBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerPDFBarButtonItem_ItemClick);
            // 
            // VerFormatoBarButtonItem
            // 
            this.VerFormatoBarButtonItem.Caption = "Ver Formato";
            this.VerFormatoBarButtonItem.Id = 11;
            this.VerFormatoBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._22;
            this.VerFormatoBarButtonItem.Name = "VerFormatoBarButtonItem";
            this.VerFormatoBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.VerFormatoBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerFormatoBarButtonItem_ItemClick);
            // 
            // GruposRibbonPageGroup
            // 
            this.GruposRibbonPageGroup.ItemLinks.Add(this.BusquedaGrupoBarButtonItem);
            this.GruposRibbonPageGroup.ItemLinks.Add(this.EditaNombreBarButtonItem);
            this.GruposRibbonPageGroup.ItemLinks.Add(this.ExluirBarButtonItem);
            this.GruposRibbonPageGroup.Name = "GruposRibbonPageGroup";
            this.GruposRibbonPageGroup.Text = "Grupos";
            // 
            // BusquedaGrupoBarButtonItem
            // 
            this.BusquedaGrupoBarButtonItem.Caption = "Búsqueda Grupo";
            this.BusquedaGrupoBarButtonItem.Id = 12;
            this.BusquedaGrupoBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._4;
            this.BusquedaGrupoBarButtonItem.Name = "BusquedaGrupoBarButtonItem";
            this.BusquedaGrupoBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.BusquedaGrupoBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BusquedaGrupoBarButtonItem_ItemClick);
            // 
            // EditaNombreBarButtonItem
            // 
            this.EditaNombreBarButtonItem.Caption = "Editar Nombre Grupo";
            this.EditaNombreBarButtonItem.Id = 13;
            this.EditaNombreBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources.Document_2_Edit_2;
            this.EditaNombreBarButtonItem.Name = "EditaNombreBarButtonItem";
            this.EditaNombreBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.EditaNombreBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditaNombreBarButtonItem_ItemClick);
            // 
            // ExluirBarButtonItem
            // 
            this.ExluirBarButtonItem.Caption = "Excluir del Grupo";
            this.ExluirBarButtonItem.Id = 14;
            this.ExluirBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources.Documents_Delete;
            this.ExluirBarButtonItem.Name = "ExluirBarButtonItem";
            this.ExluirBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.ExluirBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExluirBarButtonItem_ItemClick);
            // 
            // HerramientasRibbonPageGroup
            // 
            this.HerramientasRibbonPageGroup.ItemLinks.Add(this.VistaPreviaBarButtonItem);
            this.HerramientasRibbonPageGroup.ItemLinks.Add(this.ExportarExcelBarButtonItem);
            this.HerramientasRibbonPageGroup.Name = "HerramientasRibbonPageGroup";
            this.HerramientasRibbonPageGroup.Text = "Herramientas";
            // 
            // VistaPreviaBarButtonItem
            // 
            this.VistaPreviaBarButtonItem.Caption = "Vista Previa";
            this.VistaPreviaBarButtonItem.Id = 15;
            this.VistaPreviaBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._3;
            this.VistaPreviaBarButtonItem.Name = "VistaPreviaBarButtonItem";
            this.VistaPreviaBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.VistaPreviaBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VistaPreviaBarButtonItem_ItemClick);
            // 
            // ExportarExcelBarButtonItem
            // 
            this.ExportarExcelBarButtonItem.Caption = "Exportar a Excel";
            this.ExportarExcelBarButtonItem.Id = 17;
            this.ExportarExcelBarButtonItem.ImageOptions.Image = ZalraTor.Properties.Resources._2;
            this.ExportarExcelBarButtonItem.Name = "ExportarExcelBarButtonItem";
            this.ExportarExcelBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.ExportarExcelBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportarExcelBarButtonItem_ItemClick);
            // 
            // xANC290010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(778, 582);
            this.Name = "xANC290010";
            this.Text = "Grupo de Comprobantes";
            this.Load += new System.EventHandler(this.xANC290010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeleteRepositoryItemButtonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GrupoNombreRepositoryItemLookUpEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.ComboBoxEdit MonthComboBoxEdit;
        private DevExpress.XtraEditors.SpinEdit AnioSpinEdit;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton SearchSimpleButton;
        private DevExpress.XtraBars.BarButtonItem VerXMLBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerPDFBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerFormatoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem BusquedaGrupoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem EditaNombreBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExluirBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VistaPreviaBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPage GruposRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup OpcionesRibbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup GruposRibbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup HerramientasRibbonPageGroup;
        internal DevExpress.XtraGrid.GridControl GridControl1;
        internal DevExpress.XtraGrid.Views.Grid.GridView GridView1;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn1;
        internal DevExpress.XtraGrid.Columns.GridColumn IdGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn gMaestraIDGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn9;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn3;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn4;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn5;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn6;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn7;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn8;
        internal DevExpress.XtraGrid.Columns.GridColumn GridColumn10;
        internal DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit DeleteRepositoryItemButtonEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn IdGrupoGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit GrupoNombreRepositoryItemLookUpEdit;
        private DevExpress.XtraBars.BarButtonItem ExportarExcelBarButtonItem;
    }
}
