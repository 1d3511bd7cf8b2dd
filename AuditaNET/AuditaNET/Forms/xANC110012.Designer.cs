namespace AuditaNET.Forms
{
    partial class xANC110012
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RibbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.OptionsribbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.VisoresribbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.DownloadsribbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ValidacionesRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.GruposRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.OpcionesribbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ToolsribbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.VerXMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerPrintFormatBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerPDFBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerACBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DownloadXMLbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DownLoadPDFbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DescargarACBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportarEspiritbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.TrabajadoresEspiritbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.AgrupacionBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.CambiarañoBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.CancelarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ShowCancelledbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ShowInfobarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ReportesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.SelectSINFBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ValidarVsSATBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.DesmarcarPolizaBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.VerGruposBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.CrearGrupoBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExpandbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ColapsebarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.FilterbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.SearchbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportExcelbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.PrintPreviewbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.SeleccionarSINFbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.Largeimage = new DevExpress.Utils.ImageCollection(this.components);
            this.splashScreenManager1 = new DevExpress.XtraSplashScreen.SplashScreenManager(this.components);
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.LabelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.AnioSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.LabelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.MonthComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.SearchSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.OrigenlabelControl = new DevExpress.XtraEditors.LabelControl();
            this.ctrL_GeneralAgrupacion1 = new AuditaNET.Controls.CTRL_GeneralAgrupacion();
            this.ImportGrid2Control1 = new DevExpress.XtraGrid.GridControl();
            this.ImportGrid1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.IdGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.OrigenGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SerieGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FolioGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaEmisiongridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaTimbradoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RFCEmisorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RazonSocialEmisorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RFCReceptorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RazonSocialReceptorGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UUIDGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoComprobanteGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.VersionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FormaDePagoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MetodoDePagoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MonedaGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoCambioGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SubTotalGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DescuentoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IvaGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TotalGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AgrupacionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IsValidGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PolizaGeneradaGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.IsCancelledGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MessageGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoNominaGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PeriodicidadGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FechaPagoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.MontoPagoGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PorcentajeISHGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ImporteISHGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AddendagridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UUID_ECCOMBUSTIBLEgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoOperacion_ECCOMBUSTIBLEgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NumeroDeCuenta_ECCOMBUSTIBLEgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SubTotal_ECCOMBUSTIBLEgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.Total_ECCOMBUSTIBLEgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TipoOperacion_DivisasgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.AgrupacionRepositoryItemLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.RPTRepositoryItemLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.IsCancelledRepositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.IsValidRepositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.PolizaGeneradaRepositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.RepositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Largeimage)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImportGrid2Control1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImportGrid1View)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.VerXMLbarButtonItem,
            this.VerPrintFormatBarButtonItem,
            this.VerPDFBarButtonItem,
            this.VerACBarButtonItem,
            this.DownloadXMLbarButtonItem,
            this.DownLoadPDFbarButtonItem,
            this.DescargarACBarButtonItem,
            this.ExportarEspiritbarButtonItem,
            this.TrabajadoresEspiritbarButtonItem,
            this.AgrupacionBarButtonItem,
            this.CambiarañoBarButtonItem,
            this.CancelarbarButtonItem,
            this.ShowCancelledbarButtonItem,
            this.ShowInfobarButtonItem,
            this.ReportesBarButtonItem,
            this.SelectSINFBarButtonItem,
            this.ValidarVsSATBarButtonItem,
            this.DesmarcarPolizaBarButtonItem,
            this.VerGruposBarButtonItem,
            this.CrearGrupoBarButtonItem,
            this.ExpandbarButtonItem,
            this.ColapsebarButtonItem,
            this.FilterbarButtonItem,
            this.SearchbarButtonItem,
            this.ExportExcelbarButtonItem,
            this.PrintPreviewbarButtonItem,
            this.SeleccionarSINFbarButtonItem});
            this.RibbonControl.LargeImages = this.Largeimage;
            this.RibbonControl.MaxItemId = 28;
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.RibbonPage1,
            this.OpcionesribbonPage});
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // RibbonPage1
            // 
            this.RibbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.OptionsribbonPageGroup,
            this.VisoresribbonPageGroup,
            this.DownloadsribbonPageGroup,
            this.ValidacionesRibbonPageGroup,
            this.GruposRibbonPageGroup});
            this.RibbonPage1.Name = "RibbonPage1";
            this.RibbonPage1.Text = "Comprobantes";
            this.OptionsribbonPageGroup.ItemLinks.Add(this.AgrupacionBarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.CambiarañoBarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.CancelarbarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.ShowCancelledbarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.ShowInfobarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.ReportesBarButtonItem);
            this.OptionsribbonPageGroup.ItemLinks.Add(this.SelectSINFBarButtonItem);
            this.OptionsribbonPageGroup.Name = "OptionsribbonPageGroup";
            this.OptionsribbonPageGroup.Text = "Opciones";
            this.VisoresribbonPageGroup.ItemLinks.Add(this.VerXMLbarButtonItem);
            this.VisoresribbonPageGroup.ItemLinks.Add(this.VerPrintFormatBarButtonItem);
            this.VisoresribbonPageGroup.ItemLinks.Add(this.VerPDFBarButtonItem);
            this.VisoresribbonPageGroup.ItemLinks.Add(this.VerACBarButtonItem);
            this.VisoresribbonPageGroup.Name = "VisoresribbonPageGroup";
            this.VisoresribbonPageGroup.Text = "Visores";
            this.DownloadsribbonPageGroup.ItemLinks.Add(this.DownloadXMLbarButtonItem);
            this.DownloadsribbonPageGroup.ItemLinks.Add(this.DownLoadPDFbarButtonItem);
            this.DownloadsribbonPageGroup.ItemLinks.Add(this.DescargarACBarButtonItem);
            this.DownloadsribbonPageGroup.ItemLinks.Add(this.ExportarEspiritbarButtonItem);
            this.DownloadsribbonPageGroup.ItemLinks.Add(this.TrabajadoresEspiritbarButtonItem);
            this.DownloadsribbonPageGroup.Name = "DownloadsribbonPageGroup";
            this.DownloadsribbonPageGroup.Text = "Descargas";
            this.ValidacionesRibbonPageGroup.ItemLinks.Add(this.ValidarVsSATBarButtonItem);
            this.ValidacionesRibbonPageGroup.ItemLinks.Add(this.DesmarcarPolizaBarButtonItem);
            this.ValidacionesRibbonPageGroup.Name = "ValidacionesRibbonPageGroup";
            this.ValidacionesRibbonPageGroup.Text = "Validaciones";
            this.GruposRibbonPageGroup.ItemLinks.Add(this.VerGruposBarButtonItem);
            this.GruposRibbonPageGroup.ItemLinks.Add(this.CrearGrupoBarButtonItem);
            this.GruposRibbonPageGroup.Name = "GruposRibbonPageGroup";
            this.GruposRibbonPageGroup.Text = "Grupos";
            // 
            // OpcionesribbonPage
            // 
            this.OpcionesribbonPage.Groups.Add(this.ToolsribbonPageGroup);
            this.OpcionesribbonPage.Name = "OpcionesribbonPage";
            this.OpcionesribbonPage.Text = "Herramientas";
            this.ToolsribbonPageGroup.ItemLinks.Add(this.ExpandbarButtonItem);
            this.ToolsribbonPageGroup.ItemLinks.Add(this.ColapsebarButtonItem);
            this.ToolsribbonPageGroup.ItemLinks.Add(this.FilterbarButtonItem);
            this.ToolsribbonPageGroup.ItemLinks.Add(this.SearchbarButtonItem);
            this.ToolsribbonPageGroup.ItemLinks.Add(this.ExportExcelbarButtonItem);
            this.ToolsribbonPageGroup.ItemLinks.Add(this.PrintPreviewbarButtonItem);
            this.ToolsribbonPageGroup.Name = "ToolsribbonPageGroup";
            this.ToolsribbonPageGroup.Text = "Herramientas";
            // 
            // bar items
            // 
            this.VerXMLbarButtonItem.Caption = "Ver XML";
            this.VerXMLbarButtonItem.Id = 1;
            this.VerXMLbarButtonItem.Name = "VerXMLbarButtonItem";
            this.VerXMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerXMLbarButtonItem_ItemClick);
            this.VerPrintFormatBarButtonItem.Caption = "Ver Formato";
            this.VerPrintFormatBarButtonItem.Id = 2;
            this.VerPrintFormatBarButtonItem.Name = "VerPrintFormatBarButtonItem";
            this.VerPrintFormatBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerPrintFormatBarButtonItem_ItemClick);
            this.VerPDFBarButtonItem.Caption = "Ver PDF";
            this.VerPDFBarButtonItem.Id = 3;
            this.VerPDFBarButtonItem.Name = "VerPDFBarButtonItem";
            this.VerPDFBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerPDFBarButtonItem_ItemClick);
            this.VerACBarButtonItem.Caption = "Ver Acuse";
            this.VerACBarButtonItem.Id = 4;
            this.VerACBarButtonItem.Name = "VerACBarButtonItem";
            this.VerACBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerACBarButtonItem_ItemClick);
            this.DownloadXMLbarButtonItem.Caption = "Descargar XML";
            this.DownloadXMLbarButtonItem.Id = 5;
            this.DownloadXMLbarButtonItem.Name = "DownloadXMLbarButtonItem";
            this.DownloadXMLbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DownloadXMLbarButtonItem_ItemClick);
            this.DownLoadPDFbarButtonItem.Caption = "Descargar PDF";
            this.DownLoadPDFbarButtonItem.Id = 6;
            this.DownLoadPDFbarButtonItem.Name = "DownLoadPDFbarButtonItem";
            this.DownLoadPDFbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DownLoadPDFbarButtonItem_ItemClick);
            this.DescargarACBarButtonItem.Caption = "Descargar Acuse";
            this.DescargarACBarButtonItem.Id = 7;
            this.DescargarACBarButtonItem.Name = "DescargarACBarButtonItem";
            this.DescargarACBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DescargarACBarButtonItem_ItemClick);
            this.ExportarEspiritbarButtonItem.Caption = "Exportar a Espirit";
            this.ExportarEspiritbarButtonItem.Id = 8;
            this.ExportarEspiritbarButtonItem.Name = "ExportarEspiritbarButtonItem";
            this.ExportarEspiritbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportarEspiritbarButtonItem_ItemClick);
            this.TrabajadoresEspiritbarButtonItem.Caption = "Trabajadores Espirit";
            this.TrabajadoresEspiritbarButtonItem.Id = 9;
            this.TrabajadoresEspiritbarButtonItem.Name = "TrabajadoresEspiritbarButtonItem";
            this.TrabajadoresEspiritbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.TrabajadoresEspiritbarButtonItem_ItemClick);
            this.AgrupacionBarButtonItem.Caption = "Clasificar";
            this.AgrupacionBarButtonItem.Id = 10;
            this.AgrupacionBarButtonItem.Name = "AgrupacionBarButtonItem";
            this.AgrupacionBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.AgrupacionBarButtonItem_ItemClick);
            this.CambiarañoBarButtonItem.Caption = "Cambiar Año";
            this.CambiarañoBarButtonItem.Id = 11;
            this.CambiarañoBarButtonItem.Name = "CambiarañoBarButtonItem";
            this.CambiarañoBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CambiarañoBarButtonItem_ItemClick);
            this.CancelarbarButtonItem.Caption = "Cancelar";
            this.CancelarbarButtonItem.Id = 12;
            this.CancelarbarButtonItem.Name = "CancelarbarButtonItem";
            this.CancelarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CancelarbarButtonItem_ItemClick);
            this.ShowCancelledbarButtonItem.Caption = "Mostrar canceladas";
            this.ShowCancelledbarButtonItem.Id = 13;
            this.ShowCancelledbarButtonItem.Name = "ShowCancelledbarButtonItem";
            this.ShowCancelledbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowCancelledbarButtonItem_ItemClick);
            this.ShowInfobarButtonItem.Caption = "Ver Información";
            this.ShowInfobarButtonItem.Id = 14;
            this.ShowInfobarButtonItem.Name = "ShowInfobarButtonItem";
            this.ShowInfobarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowInfobarButtonItem_ItemClick);
            this.ReportesBarButtonItem.Caption = "Reportes";
            this.ReportesBarButtonItem.Id = 15;
            this.ReportesBarButtonItem.Name = "ReportesBarButtonItem";
            this.ReportesBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ReportesBarButtonItem_ItemClick);
            this.SelectSINFBarButtonItem.Caption = "Seleccionar";
            this.SelectSINFBarButtonItem.Id = 16;
            this.SelectSINFBarButtonItem.Name = "SelectSINFBarButtonItem";
            this.SelectSINFBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SelectSINFBarButtonItem_ItemClick);
            this.ValidarVsSATBarButtonItem.Caption = "Validar vs SAT";
            this.ValidarVsSATBarButtonItem.Id = 17;
            this.ValidarVsSATBarButtonItem.Name = "ValidarVsSATBarButtonItem";
            this.ValidarVsSATBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ValidarVsSATBarButtonItem_ItemClick);
            this.DesmarcarPolizaBarButtonItem.Caption = "Desmarcar Póliza";
            this.DesmarcarPolizaBarButtonItem.Id = 18;
            this.DesmarcarPolizaBarButtonItem.Name = "DesmarcarPolizaBarButtonItem";
            this.DesmarcarPolizaBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DesmarcarPolizaBarButtonItem_ItemClick);
            this.VerGruposBarButtonItem.Caption = "Ver Grupos";
            this.VerGruposBarButtonItem.Id = 19;
            this.VerGruposBarButtonItem.Name = "VerGruposBarButtonItem";
            this.VerGruposBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.VerGruposBarButtonItem_ItemClick);
            this.CrearGrupoBarButtonItem.Caption = "Crear Grupo";
            this.CrearGrupoBarButtonItem.Id = 20;
            this.CrearGrupoBarButtonItem.Name = "CrearGrupoBarButtonItem";
            this.CrearGrupoBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CrearGrupoBarButtonItem_ItemClick);
            this.ExpandbarButtonItem.Caption = "Expandir";
            this.ExpandbarButtonItem.Id = 21;
            this.ExpandbarButtonItem.Name = "ExpandbarButtonItem";
            this.ExpandbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExpandbarButtonItem_ItemClick);
            this.ColapsebarButtonItem.Caption = "Contraer";
            this.ColapsebarButtonItem.Id = 22;
            this.ColapsebarButtonItem.Name = "ColapsebarButtonItem";
            this.ColapsebarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ColapsebarButtonItem_ItemClick);
            this.FilterbarButtonItem.Caption = "Filtro";
            this.FilterbarButtonItem.Id = 23;
            this.FilterbarButtonItem.Name = "FilterbarButtonItem";
            this.FilterbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.FilterbarButtonItem_ItemClick);
            this.SearchbarButtonItem.Caption = "Buscar";
            this.SearchbarButtonItem.Id = 24;
            this.SearchbarButtonItem.Name = "SearchbarButtonItem";
            this.SearchbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SearchbarButtonItem_ItemClick);
            this.ExportExcelbarButtonItem.Caption = "Exportar a Excel";
            this.ExportExcelbarButtonItem.Id = 25;
            this.ExportExcelbarButtonItem.Name = "ExportExcelbarButtonItem";
            this.ExportExcelbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportExcelbarButtonItem_ItemClick);
            this.PrintPreviewbarButtonItem.Caption = "Vista Previa";
            this.PrintPreviewbarButtonItem.Id = 26;
            this.PrintPreviewbarButtonItem.Name = "PrintPreviewbarButtonItem";
            this.PrintPreviewbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintPreviewbarButtonItem_ItemClick);
            this.SelectSINFBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.SeleccionarSINFbarButtonItem.Caption = "Seleccionar SINF";
            this.SeleccionarSINFbarButtonItem.Id = 27;
            this.SeleccionarSINFbarButtonItem.Name = "SeleccionarSINFbarButtonItem";
            this.SeleccionarSINFbarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.splitContainerControl1);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.LabelControl1);
            this.splitContainerControl1.Panel1.Controls.Add(this.AnioSpinEdit);
            this.splitContainerControl1.Panel1.Controls.Add(this.LabelControl2);
            this.splitContainerControl1.Panel1.Controls.Add(this.MonthComboBoxEdit);
            this.splitContainerControl1.Panel1.Controls.Add(this.SearchSimpleButton);
            this.splitContainerControl1.Panel1.Controls.Add(this.OrigenlabelControl);
            this.splitContainerControl1.Panel1.Controls.Add(this.ctrL_GeneralAgrupacion1);
            this.splitContainerControl1.Panel1.Padding = new System.Windows.Forms.Padding(0, 36, 0, 0);
            this.splitContainerControl1.Panel2.Controls.Add(this.ImportGrid2Control1);
            this.splitContainerControl1.Size = new System.Drawing.Size(1000, 480);
            this.splitContainerControl1.SplitterDistance = 340;
            this.splitContainerControl1.TabIndex = 0;
            // 
            // LabelControl1
            // 
            this.LabelControl1.Location = new System.Drawing.Point(8, 11);
            this.LabelControl1.Name = "LabelControl1";
            this.LabelControl1.Text = "Año:";
            // 
            // AnioSpinEdit
            // 
            this.AnioSpinEdit.Location = new System.Drawing.Point(40, 8);
            this.AnioSpinEdit.MenuManager = this.RibbonControl;
            this.AnioSpinEdit.Name = "AnioSpinEdit";
            this.AnioSpinEdit.Properties.IsFloatValue = false;
            this.AnioSpinEdit.Properties.Mask.EditMask = "N00";
            this.AnioSpinEdit.Size = new System.Drawing.Size(70, 20);
            this.AnioSpinEdit.TabIndex = 0;
            // 
            // LabelControl2
            // 
            this.LabelControl2.Location = new System.Drawing.Point(120, 11);
            this.LabelControl2.Name = "LabelControl2";
            this.LabelControl2.Text = "Mes:";
            // 
            // MonthComboBoxEdit
            // 
            this.MonthComboBoxEdit.Location = new System.Drawing.Point(152, 8);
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
            this.MonthComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.MonthComboBoxEdit.Size = new System.Drawing.Size(100, 20);
            this.MonthComboBoxEdit.TabIndex = 1;
            // 
            // SearchSimpleButton
            // 
            this.SearchSimpleButton.Location = new System.Drawing.Point(260, 6);
            this.SearchSimpleButton.Name = "SearchSimpleButton";
            this.SearchSimpleButton.Size = new System.Drawing.Size(72, 23);
            this.SearchSimpleButton.TabIndex = 2;
            this.SearchSimpleButton.Text = "Buscar";
            this.SearchSimpleButton.Click += new System.EventHandler(this.SearchSimpleButton_Click);
            // 
            // OrigenlabelControl
            // 
            this.OrigenlabelControl.Location = new System.Drawing.Point(8, 34);
            this.OrigenlabelControl.Name = "OrigenlabelControl";
            this.OrigenlabelControl.Visible = false;
            // 
            // ctrL_GeneralAgrupacion1
            // 
            this.ctrL_GeneralAgrupacion1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrL_GeneralAgrupacion1.Name = "ctrL_GeneralAgrupacion1";
            this.ctrL_GeneralAgrupacion1.TabIndex = 3;
            this.ctrL_GeneralAgrupacion1.FocuserRowChanged += new System.EventHandler(this.ctrL_GeneralAgrupacion1_FocuserRowChanged);
            // 
            // ImportGrid2Control1
            // 
            this.ImportGrid2Control1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImportGrid2Control1.MainView = this.ImportGrid1View;
            this.ImportGrid2Control1.MenuManager = this.RibbonControl;
            this.ImportGrid2Control1.Name = "ImportGrid2Control1";
            this.ImportGrid2Control1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.AgrupacionRepositoryItemLookUpEdit,
            this.RPTRepositoryItemLookUpEdit,
            this.IsCancelledRepositoryItemCheckEdit,
            this.IsValidRepositoryItemCheckEdit,
            this.PolizaGeneradaRepositoryItemCheckEdit,
            this.repositoryItemCheckEdit1,
            this.RepositoryItemMemoEdit1});
            this.ImportGrid2Control1.TabIndex = 0;
            this.ImportGrid2Control1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ImportGrid1View});
            // 
            // ImportGrid1View
            // 
            this.ImportGrid1View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.IdGridColumn,
            this.OrigenGridColumn,
            this.SerieGridColumn,
            this.FolioGridColumn,
            this.FechaEmisiongridColumn,
            this.FechaTimbradoGridColumn,
            this.RFCEmisorGridColumn,
            this.RazonSocialEmisorGridColumn,
            this.RFCReceptorGridColumn,
            this.RazonSocialReceptorGridColumn,
            this.UUIDGridColumn,
            this.TipoComprobanteGridColumn,
            this.VersionGridColumn,
            this.FormaDePagoGridColumn,
            this.MetodoDePagoGridColumn,
            this.MonedaGridColumn,
            this.TipoCambioGridColumn,
            this.SubTotalGridColumn,
            this.DescuentoGridColumn,
            this.IvaGridColumn,
            this.TotalGridColumn,
            this.AgrupacionGridColumn,
            this.IsValidGridColumn,
            this.PolizaGeneradaGridColumn,
            this.IsCancelledGridColumn,
            this.MessageGridColumn,
            this.TipoNominaGridColumn,
            this.PeriodicidadGridColumn,
            this.FechaPagoGridColumn,
            this.MontoPagoGridColumn,
            this.PorcentajeISHGridColumn,
            this.ImporteISHGridColumn,
            this.AddendagridColumn,
            this.UUID_ECCOMBUSTIBLEgridColumn,
            this.TipoOperacion_ECCOMBUSTIBLEgridColumn,
            this.NumeroDeCuenta_ECCOMBUSTIBLEgridColumn,
            this.SubTotal_ECCOMBUSTIBLEgridColumn,
            this.Total_ECCOMBUSTIBLEgridColumn,
            this.TipoOperacion_DivisasgridColumn});
            this.ImportGrid1View.GridControl = this.ImportGrid2Control1;
            this.ImportGrid1View.Name = "ImportGrid1View";
            this.ImportGrid1View.OptionsBehavior.Editable = false;
            this.ImportGrid1View.OptionsView.ColumnAutoWidth = false;
            this.ImportGrid1View.OptionsView.ShowFooter = true;
            this.ImportGrid1View.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.ImportGrid1View_CustomColumnDisplayText);
            this.ImportGrid1View.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.ImportGrid1View_CustomUnboundColumnData);
            this.ImportGrid1View.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.ImportGrid1View_RowStyle);
            this.ImportGrid1View.Layout += new System.EventHandler(this.ImportGrid1View_Layout);
            // 
            // grid columns
            // 
            this.IdGridColumn.Caption = "Id";
            this.IdGridColumn.FieldName = "ID";
            this.IdGridColumn.Name = "IdGridColumn";
            this.OrigenGridColumn.Caption = "Origen";
            this.OrigenGridColumn.FieldName = "Origen";
            this.OrigenGridColumn.Name = "OrigenGridColumn";
            this.OrigenGridColumn.VisibleIndex = 1;
            this.SerieGridColumn.Caption = "Serie";
            this.SerieGridColumn.FieldName = "Serie";
            this.SerieGridColumn.Name = "SerieGridColumn";
            this.SerieGridColumn.VisibleIndex = 2;
            this.FolioGridColumn.Caption = "Folio";
            this.FolioGridColumn.FieldName = "Folio";
            this.FolioGridColumn.Name = "FolioGridColumn";
            this.FolioGridColumn.VisibleIndex = 3;
            this.FechaEmisiongridColumn.Caption = "Fecha Emisión";
            this.FechaEmisiongridColumn.FieldName = "FechaFacturacion";
            this.FechaEmisiongridColumn.Name = "FechaEmisiongridColumn";
            this.FechaEmisiongridColumn.VisibleIndex = 4;
            this.FechaTimbradoGridColumn.Caption = "Fecha Timbrado";
            this.FechaTimbradoGridColumn.FieldName = "FechaTimbrado";
            this.FechaTimbradoGridColumn.Name = "FechaTimbradoGridColumn";
            this.FechaTimbradoGridColumn.VisibleIndex = 5;
            this.RFCEmisorGridColumn.Caption = "RFC Emisor";
            this.RFCEmisorGridColumn.FieldName = "RFCEmisor";
            this.RFCEmisorGridColumn.Name = "RFCEmisorGridColumn";
            this.RFCEmisorGridColumn.VisibleIndex = 6;
            this.RazonSocialEmisorGridColumn.Caption = "Razón Social Emisor";
            this.RazonSocialEmisorGridColumn.FieldName = "RazonSocialEmisor";
            this.RazonSocialEmisorGridColumn.Name = "RazonSocialEmisorGridColumn";
            this.RazonSocialEmisorGridColumn.VisibleIndex = 7;
            this.RFCReceptorGridColumn.Caption = "RFC Receptor";
            this.RFCReceptorGridColumn.FieldName = "RFCReceptor";
            this.RFCReceptorGridColumn.Name = "RFCReceptorGridColumn";
            this.RFCReceptorGridColumn.VisibleIndex = 8;
            this.RazonSocialReceptorGridColumn.Caption = "Razón Social Receptor";
            this.RazonSocialReceptorGridColumn.FieldName = "RazonSocialReceptor";
            this.RazonSocialReceptorGridColumn.Name = "RazonSocialReceptorGridColumn";
            this.RazonSocialReceptorGridColumn.VisibleIndex = 9;
            this.UUIDGridColumn.Caption = "UUID";
            this.UUIDGridColumn.FieldName = "uuid";
            this.UUIDGridColumn.Name = "UUIDGridColumn";
            this.UUIDGridColumn.VisibleIndex = 10;
            this.TipoComprobanteGridColumn.Caption = "Tipo Comprobante";
            this.TipoComprobanteGridColumn.FieldName = "TipoComprobante";
            this.TipoComprobanteGridColumn.Name = "TipoComprobanteGridColumn";
            this.TipoComprobanteGridColumn.VisibleIndex = 11;
            this.VersionGridColumn.Caption = "Versión";
            this.VersionGridColumn.FieldName = "VersionCFDI";
            this.VersionGridColumn.Name = "VersionGridColumn";
            this.VersionGridColumn.VisibleIndex = 12;
            this.FormaDePagoGridColumn.Caption = "Forma de Pago";
            this.FormaDePagoGridColumn.FieldName = "FormaDePago";
            this.FormaDePagoGridColumn.Name = "FormaDePagoGridColumn";
            this.FormaDePagoGridColumn.VisibleIndex = 13;
            this.MetodoDePagoGridColumn.Caption = "Método de Pago";
            this.MetodoDePagoGridColumn.FieldName = "MetodoDePago";
            this.MetodoDePagoGridColumn.Name = "MetodoDePagoGridColumn";
            this.MetodoDePagoGridColumn.VisibleIndex = 14;
            this.MonedaGridColumn.Caption = "Moneda";
            this.MonedaGridColumn.FieldName = "Moneda";
            this.MonedaGridColumn.Name = "MonedaGridColumn";
            this.MonedaGridColumn.VisibleIndex = 15;
            this.TipoCambioGridColumn.Caption = "Tipo de Cambio";
            this.TipoCambioGridColumn.FieldName = "TipoDeCambio";
            this.TipoCambioGridColumn.Name = "TipoCambioGridColumn";
            this.TipoCambioGridColumn.VisibleIndex = 16;
            this.SubTotalGridColumn.Caption = "Subtotal";
            this.SubTotalGridColumn.FieldName = "Subtotal";
            this.SubTotalGridColumn.Name = "SubTotalGridColumn";
            this.SubTotalGridColumn.VisibleIndex = 17;
            this.DescuentoGridColumn.Caption = "Descuento";
            this.DescuentoGridColumn.FieldName = "Descuento";
            this.DescuentoGridColumn.Name = "DescuentoGridColumn";
            this.DescuentoGridColumn.VisibleIndex = 18;
            this.IvaGridColumn.Caption = "IVA";
            this.IvaGridColumn.FieldName = "Iva";
            this.IvaGridColumn.Name = "IvaGridColumn";
            this.IvaGridColumn.VisibleIndex = 19;
            this.TotalGridColumn.Caption = "Total";
            this.TotalGridColumn.FieldName = "Total";
            this.TotalGridColumn.Name = "TotalGridColumn";
            this.TotalGridColumn.VisibleIndex = 20;
            this.AgrupacionGridColumn.Caption = "Clasificación";
            this.AgrupacionGridColumn.FieldName = "AgrupacionId";
            this.AgrupacionGridColumn.Name = "AgrupacionGridColumn";
            this.AgrupacionGridColumn.VisibleIndex = 21;
            this.IsValidGridColumn.Caption = "Válido";
            this.IsValidGridColumn.FieldName = "IsValid";
            this.IsValidGridColumn.Name = "IsValidGridColumn";
            this.IsValidGridColumn.VisibleIndex = 22;
            this.PolizaGeneradaGridColumn.Caption = "Póliza Generada";
            this.PolizaGeneradaGridColumn.FieldName = "PolizaGenerada";
            this.PolizaGeneradaGridColumn.Name = "PolizaGeneradaGridColumn";
            this.PolizaGeneradaGridColumn.VisibleIndex = 23;
            this.IsCancelledGridColumn.Caption = "Cancelado";
            this.IsCancelledGridColumn.FieldName = "Cancelado";
            this.IsCancelledGridColumn.Name = "IsCancelledGridColumn";
            this.MessageGridColumn.Caption = "Información";
            this.MessageGridColumn.FieldName = "Informacion";
            this.MessageGridColumn.Name = "MessageGridColumn";
            this.TipoNominaGridColumn.Caption = "Tipo Nómina";
            this.TipoNominaGridColumn.FieldName = "TipoNomina";
            this.TipoNominaGridColumn.Name = "TipoNominaGridColumn";
            this.PeriodicidadGridColumn.Caption = "Periodicidad";
            this.PeriodicidadGridColumn.FieldName = "PeriodicidadPago";
            this.PeriodicidadGridColumn.Name = "PeriodicidadGridColumn";
            this.FechaPagoGridColumn.Caption = "Fecha de Pago";
            this.FechaPagoGridColumn.FieldName = "FechaPago";
            this.FechaPagoGridColumn.Name = "FechaPagoGridColumn";
            this.MontoPagoGridColumn.Caption = "Monto Pago";
            this.MontoPagoGridColumn.FieldName = "MontoPago";
            this.MontoPagoGridColumn.Name = "MontoPagoGridColumn";
            this.PorcentajeISHGridColumn.Caption = "% ISH";
            this.PorcentajeISHGridColumn.FieldName = "ISHPorcentaje";
            this.PorcentajeISHGridColumn.Name = "PorcentajeISHGridColumn";
            this.ImporteISHGridColumn.Caption = "Importe ISH";
            this.ImporteISHGridColumn.FieldName = "ISHImporte";
            this.ImporteISHGridColumn.Name = "ImporteISHGridColumn";
            this.AddendagridColumn.Caption = "Addenda";
            this.AddendagridColumn.FieldName = "Addenda";
            this.AddendagridColumn.Name = "AddendagridColumn";
            this.UUID_ECCOMBUSTIBLEgridColumn.Caption = "UUID EC Combustible";
            this.UUID_ECCOMBUSTIBLEgridColumn.FieldName = "UUID_ECCombustible";
            this.UUID_ECCOMBUSTIBLEgridColumn.Name = "UUID_ECCOMBUSTIBLEgridColumn";
            this.TipoOperacion_ECCOMBUSTIBLEgridColumn.Caption = "Tipo Operación EC Combustible";
            this.TipoOperacion_ECCOMBUSTIBLEgridColumn.FieldName = "TipoOperacion_ECCombustible";
            this.TipoOperacion_ECCOMBUSTIBLEgridColumn.Name = "TipoOperacion_ECCOMBUSTIBLEgridColumn";
            this.NumeroDeCuenta_ECCOMBUSTIBLEgridColumn.Caption = "Número de Cuenta EC Combustible";
            this.NumeroDeCuenta_ECCOMBUSTIBLEgridColumn.FieldName = "NumeroDeCuenta_ECCombustible";
            this.NumeroDeCuenta_ECCOMBUSTIBLEgridColumn.Name = "NumeroDeCuenta_ECCOMBUSTIBLEgridColumn";
            this.SubTotal_ECCOMBUSTIBLEgridColumn.Caption = "Subtotal EC Combustible";
            this.SubTotal_ECCOMBUSTIBLEgridColumn.FieldName = "SubTotal_ECCombustible";
            this.SubTotal_ECCOMBUSTIBLEgridColumn.Name = "SubTotal_ECCOMBUSTIBLEgridColumn";
            this.Total_ECCOMBUSTIBLEgridColumn.Caption = "Total EC Combustible";
            this.Total_ECCOMBUSTIBLEgridColumn.FieldName = "Total_ECCombustible";
            this.Total_ECCOMBUSTIBLEgridColumn.Name = "Total_ECCOMBUSTIBLEgridColumn";
            this.TipoOperacion_DivisasgridColumn.Caption = "Tipo Operación Divisas";
            this.TipoOperacion_DivisasgridColumn.FieldName = "TipoOperacion_Divisas";
            this.TipoOperacion_DivisasgridColumn.Name = "TipoOperacion_DivisasgridColumn";
            this.FechaEmisiongridColumn.DisplayFormat.FormatString = "dd/MM/yyyy";
            this.FechaEmisiongridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FechaTimbradoGridColumn.DisplayFormat.FormatString = "dd/MM/yyyy HH:mm:ss";
            this.FechaTimbradoGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.FechaPagoGridColumn.DisplayFormat.FormatString = "dd/MM/yyyy";
            this.FechaPagoGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.SubTotalGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Subtotal", "{0:C}")});
            this.DescuentoGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Descuento", "{0:C}")});
            this.IvaGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Iva", "{0:C}")});
            this.TotalGridColumn.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "Total", "{0:C}")});
            this.AgrupacionGridColumn.ColumnEdit = this.AgrupacionRepositoryItemLookUpEdit;
            this.IsValidGridColumn.ColumnEdit = this.IsValidRepositoryItemCheckEdit;
            this.PolizaGeneradaGridColumn.ColumnEdit = this.PolizaGeneradaRepositoryItemCheckEdit;
            this.IsCancelledGridColumn.ColumnEdit = this.IsCancelledRepositoryItemCheckEdit;
            this.MessageGridColumn.ColumnEdit = this.RepositoryItemMemoEdit1;
            this.AddendagridColumn.ColumnEdit = this.repositoryItemCheckEdit1;
            // 
            // repository items
            // 
            this.AgrupacionRepositoryItemLookUpEdit.DisplayMember = "Nombre";
            this.AgrupacionRepositoryItemLookUpEdit.Name = "AgrupacionRepositoryItemLookUpEdit";
            this.AgrupacionRepositoryItemLookUpEdit.NullText = "Sin clasificar";
            this.AgrupacionRepositoryItemLookUpEdit.ValueMember = "Id";
            this.RPTRepositoryItemLookUpEdit.Name = "RPTRepositoryItemLookUpEdit";
            this.IsCancelledRepositoryItemCheckEdit.Name = "IsCancelledRepositoryItemCheckEdit";
            this.IsValidRepositoryItemCheckEdit.Name = "IsValidRepositoryItemCheckEdit";
            this.PolizaGeneradaRepositoryItemCheckEdit.Name = "PolizaGeneradaRepositoryItemCheckEdit";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.RepositoryItemMemoEdit1.Name = "RepositoryItemMemoEdit1";
            // 
            // xANC110012
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 650);
            this.Name = "xANC110012";
            this.Text = "Comprobantes Importados";
            this.Activated += new System.EventHandler(this.xANC110010_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.xANC110012_FormClosing);
            this.Load += new System.EventHandler(this.xANC110012_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Largeimage)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            this.splitContainerControl1.Panel1.PerformLayout();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImportGrid2Control1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImportGrid1View)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
