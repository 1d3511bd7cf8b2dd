/*
 * Sets up a ribbon form that lists voucher records in a DevExpress grid by origin (Clientes,
 * Proveedores, Recibos de Nómina), for either the Guardata or the AuditaNET satellite. On Load it
 * builds the checkbox row selector and sets the filter to today's month and year. It then writes
 * the origins the user may see into a label, makes sure a saved grid layout exists for each
 * origin, and restores the Clientes one. Last, it picks the business-layer objects and ribbon
 * buttons for the current satellite and creates the background callbacks and loading splash. The
 * handlers are guarded by bEnableEvents, which each clears on entry and sets back in finally, so a
 * nested event does nothing. CurrentSatellite, and SesionId if used, must be set before the form
 * loads, since Load reads them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using VeldeTix.EntityObjects;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using ProcnasaBackgroundTask = LORVAVEX.PROCNASA.BackgroundTask;
using ProcnasaControls = LORVAVEX.PROCNASA.Controls;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using System.Linq.Expressions;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using LORVAVEX.MINETRA.WinForms;
using static AuditaNET.Forms.xANC110012;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;

namespace AuditaNET.Forms
{
    public partial class xANC110012 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        List<CLS_gMaestraInfo> m_gMaestraList, m_gMaestraVigeList, m_gMaestraCancList;

        /// <summary>
        /// Load resets this to false every time it runs.
        /// </summary>
        public bool m_IsCancelledVisible { get; set; }

        /// <summary>
        /// Holds each origin and whether it has been queried. It must be non-null before AddOrigen
        /// or UpdateOrigen run, since neither creates it.
        /// </summary>
        public List<OrigenStruct> OrigenesConsultados { get; set; }
        /// <summary>
        /// Decides which business layers, report names and ribbon buttons LoadSettingsSatellite
        /// sets up. GetNameLayout also puts its integer value into layout names, so each satellite
        /// keeps its own layouts.
        /// </summary>
        public SatelliteType CurrentSatellite { get; set; }
        /// <summary>
        /// Built by LoadSettingsSatellite, and left unchanged if CurrentSatellite is neither
        /// Guardata nor AuditaNET.
        /// </summary>
        public GeneralSettings CurrentSettings { get; set; }

        //AgrupacionesList
        private List<LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo> AgrupacionesList;

        /// <summary>
        /// When greater than zero, Load shows the SelectSINF ribbon button.
        /// </summary>
        public int SesionId { get; set; }
        public string stringConexionSINF { get; set; }

        /// <summary>
        /// Created anew over ImportGrid1View each time Load's body runs.
        /// </summary>
        GridCheckBoxRowSelector TempGridCheckMarkSelection;
        List<string> columnasNuevas = new List<string>();
        DataTable dtFacturasImpuestos;
        DataTable dtNombresImpuestos;

        public bool ExisteConexion = false;
        public bool BaseVacia = false;

        CLS_ReportInfo ReportInfo;
        CLS_ReportBAL ReportBAL = new CLS_ReportBAL();

        /// <summary>
        /// Both are created in Load: callback is wired to Callback_GralCallBack and callback2 to
        /// Callback_GralCallBack2.
        /// </summary>
        private ProcnasaBackgroundTask.CLS_BackgroundCallBack callback;
        private ProcnasaBackgroundTask.CLS_BackgroundCallBack callback2;
        private string MesSeleccionado;
        private int AnioSeleccionado;
        /// <summary>
        /// Created in Load, with this form passed in.
        /// </summary>
        private ProcnasaControls.CTRL_LoadingSplash LoadingSplash;
        private LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_GeneralConfig_Info generalConfig;

        /// <summary>
        /// Starts as Clientes, which matches the layout Load restores first. verifyGridLayout
        /// updates it when given a known origin. Trim on a literal with no surrounding spaces
        /// leaves it unchanged.
        /// </summary>
        public string OrigenSeleccionado = "Clientes".Trim();
        /// <summary>
        /// Currency codes that ToCurrency treats as local: any voucher whose trimmed, upper-cased
        /// Moneda matches one of them gets a rate of 1.
        /// </summary>
        private string[] MonedasList = new string[] { "MXN", "PESOS" };
        private LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_GeneralConfig_BAL generalConfigBAL = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_GeneralConfig_BAL();
        private int DataSetCounter = 0;

        #region Controls

        private System.ComponentModel.IContainer components = null;
        internal DevExpress.XtraBars.Ribbon.RibbonPage RibbonPage1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        internal DevExpress.XtraGrid.GridControl ImportGrid2Control1;
        internal DevExpress.XtraGrid.Views.Grid.GridView ImportGrid1View;
        internal DevExpress.XtraGrid.Columns.GridColumn IdGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn OrigenGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn SerieGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FolioGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FechaTimbradoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RFCEmisorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RFCReceptorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn TotalGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn AgrupacionGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit AgrupacionRepositoryItemLookUpEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn TipoComprobanteGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RazonSocialEmisorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RazonSocialReceptorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn UUIDGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn SubTotalGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn IvaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn MonedaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn IsCancelledGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsCancelledRepositoryItemCheckEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn MessageGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit RepositoryItemMemoEdit1;
        internal DevExpress.XtraGrid.Columns.GridColumn IsValidGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsValidRepositoryItemCheckEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn TipoNominaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn PeriodicidadGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FechaPagoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn PolizaGeneradaGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit PolizaGeneradaRepositoryItemCheckEdit;
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit RPTRepositoryItemLookUpEdit;
        internal DevExpress.XtraEditors.ComboBoxEdit MonthComboBoxEdit;
        internal DevExpress.XtraEditors.LabelControl LabelControl2;
        internal DevExpress.XtraEditors.LabelControl LabelControl1;
        internal DevExpress.XtraEditors.SpinEdit AnioSpinEdit;
        private DevExpress.XtraBars.Ribbon.RibbonPage OpcionesribbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup VisoresribbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem SeleccionarSINFbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerXMLbarButtonItem;
        private DevExpress.Utils.ImageCollection Largeimage;
        private AuditaNET.Controls.CTRL_GeneralAgrupacion ctrL_GeneralAgrupacion1;
        private DevExpress.XtraBars.BarButtonItem VerPrintFormatBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DownloadXMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem AgrupacionBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem CambiarañoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem CancelarbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ShowCancelledbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ShowInfobarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExpandbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ColapsebarButtonItem;
        private DevExpress.XtraBars.BarButtonItem FilterbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SearchbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExportExcelbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem PrintPreviewbarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup DownloadsribbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ToolsribbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup OptionsribbonPageGroup;
        private DevExpress.XtraGrid.Columns.GridColumn FechaEmisiongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn DescuentoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PorcentajeISHGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn ImporteISHGridColumn;
        private DevExpress.XtraEditors.LabelControl OrigenlabelControl;
        private DevExpress.XtraBars.BarButtonItem DownLoadPDFbarButtonItem;
        internal DevExpress.XtraGrid.Columns.GridColumn VersionGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FormaDePagoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn MetodoDePagoGridColumn;
        private DevExpress.XtraBars.BarButtonItem ExportarEspiritbarButtonItem;
        internal DevExpress.XtraEditors.SimpleButton SearchSimpleButton;
        private DevExpress.XtraGrid.Columns.GridColumn AddendagridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagoGridColumn;
        private DevExpress.XtraBars.BarButtonItem TrabajadoresEspiritbarButtonItem;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioGridColumn;
        private DevExpress.XtraBars.BarButtonItem ValidarVsSATBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ValidacionesRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem DesmarcarPolizaBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerGruposBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup GruposRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem CrearGrupoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ReportesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SelectSINFBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerACBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DescargarACBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerPDFBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn UUID_ECCOMBUSTIBLEgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoOperacion_ECCOMBUSTIBLEgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NumeroDeCuenta_ECCOMBUSTIBLEgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SubTotal_ECCOMBUSTIBLEgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn Total_ECCOMBUSTIBLEgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoOperacion_DivisasgridColumn;

        #endregion Controls

        #region Constructor

        public xANC110012()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Load configurations

        /// <summary>
        /// Configures the form for CurrentSatellite by setting the ribbon button states, building a
        /// GeneralSettings with that satellite's business-layer objects, and loading the
        /// AgrupacionesList lookup. Any other satellite value leaves all of these as they were.
        /// </summary>
        private void LoadSettingsSatellite()
        {
            if (CurrentSatellite == SatelliteType.Guardata)
            {
                //Quita los botones que no usa G+
                CancelarbarButtonItem.Visibility = BarItemVisibility.Always;
                ValidarVsSATBarButtonItem.Visibility = BarItemVisibility.Always;
                DesmarcarPolizaBarButtonItem.Visibility = BarItemVisibility.Always;
                ValidacionesRibbonPageGroup.Visible = true;

                VerACBarButtonItem.Visibility = BarItemVisibility.Never;
                DescargarACBarButtonItem.Visibility = BarItemVisibility.Never;
                VerPDFBarButtonItem.Visibility = BarItemVisibility.Always;


                // This local hides the generalConfig field, which stays unset here. Each branch
                // reads a fresh config on every call.
                CLS_GeneralConfig_Info generalConfig = new CLS_GeneralConfig_BAL().GetGeneralConfigInfo();
                // Guardata settings take ExportNameFormat and set TipoMigracion. The AuditaNET
                // branch takes FormatOutputName instead and leaves TipoMigracion at its default.
                CurrentSettings = new GeneralSettings
                {
                    SatelliteName = "GUARDATA",
                    IdEspirit = string.IsNullOrEmpty(generalConfig.IDProyEspirit) ? "0" : generalConfig.IDProyEspirit,
                    OutputNameFormat = generalConfig.ExportNameFormat,
                    ImportEspirit = generalConfig.ImportarEspirit,
                    ReportNamegComprobante = "GetComprobantes",//no se usa
                    ReportNamegRecibos = "GetRecibos",
                    ShowTaxes = generalConfig.MostrarImpuestos,
                    ShowTaxesDetail = generalConfig.MostrarImpuestosDet,
                    ShowTaxesSum = generalConfig.MostrarImpuestosSum,
                    FieldsMaestra = new CLS_gMaestraInfo.FieldNames(),
                    GruposBAL = new CLS_GruposComprobantesBAL(),
                    GruposNombresBAL = new CLS_GruposNombresBAL(),
                    m_gMaestraBAL = new CLS_gMaestraBAL(),
                    AgrupacionesBAL = new CLS_AgrupacionesBAL(),
                    ComprobanteBAL = new CLS_gComprobanteBAL(),
                    ReciboBAL = new CLS_ReciboBAL(),
                    TipoMigracion = generalConfig.TipoMigracion
                };

                AgrupacionesList = CurrentSettings.AgrupacionesBAL.GetEntityObjects();
                // A null result becomes an empty list, so later lookups can enumerate it without a
                // null check.
                if (AgrupacionesList == null) AgrupacionesList = new List<LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo>();
            }

            if (CurrentSatellite == SatelliteType.AuditaNET)
            {
                // Appends " SAT" to the caption, so a title X becomes X SAT.
                this.Text = $"{this.Text} {"SAT"}";
                CancelarbarButtonItem.Visibility = BarItemVisibility.Never;
                ValidarVsSATBarButtonItem.Visibility = BarItemVisibility.Always;
                DesmarcarPolizaBarButtonItem.Visibility = BarItemVisibility.Never;
                ValidacionesRibbonPageGroup.Visible = true;

                VerACBarButtonItem.Visibility = BarItemVisibility.Never;
                DescargarACBarButtonItem.Visibility = BarItemVisibility.Never;
                VerPDFBarButtonItem.Visibility = BarItemVisibility.Never;

                CLS_GeneralConfig_Info generalConfig = new CLS_GeneralConfig_BAL().GetGeneralConfigInfo();

                // Same shape as the Guardata settings, but with the SAT variant of each business
                // layer and report name.
                CurrentSettings = new GeneralSettings
                {
                    SatelliteName = "AUDITANET",
                    IdEspirit = string.IsNullOrEmpty(generalConfig.IDProyEspirit) ? "0" : generalConfig.IDProyEspirit,
                    OutputNameFormat = generalConfig.FormatOutputName,
                    ImportEspirit = generalConfig.ImportarEspirit,
                    ReportNamegComprobante = "GetComprobantesSAT",//no se usa
                    ReportNamegRecibos = "GetRecibosSAT",
                    ShowTaxes = generalConfig.MostrarImpuestos,
                    ShowTaxesDetail = generalConfig.MostrarImpuestosDet,
                    ShowTaxesSum = generalConfig.MostrarImpuestosSum,
                    FieldsMaestra = new CLS_gMaestraInfo.FieldNames(),
                    GruposBAL = new CLS_GruposComprobantesSAT_BAL(),
                    GruposNombresBAL = new CLS_GruposNombresSAT_BAL(),
                    m_gMaestraBAL = new CLS_gMaestraSAT_BAL(),
                    AgrupacionesBAL = new CLS_AgrupacionesSAT_BAL(),
                    ComprobanteBAL = new CLS_gComproanteSAT_BAL(),
                    ReciboBAL = new CLS_ReciboSAT_BAL()
                };

                AgrupacionesList = CurrentSettings.AgrupacionesBAL.GetEntityObjects();
                if (AgrupacionesList == null) AgrupacionesList = new List<LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo>();
            }
        }

        /// <summary>
        /// Sets the filter to today. The month index is zero-based, so March gives index 2 and
        /// December gives 11.
        /// </summary>
        private void loadActualDate()
        {
            AnioSpinEdit.EditValue = DateTime.Now.Year;
            MonthComboBoxEdit.SelectedIndex = DateTime.Now.Month - 1;
        }

        /// <summary>
        /// Re-runs the Load setup while keeping the user's month and year. Load resets both to
        /// today through loadActualDate, so they are read first and written back afterwards. The
        /// search button is then clicked to refresh the grid.
        /// </summary>
        private void reloadData()
        {
            // Load's body only runs while bEnableEvents is true, so the flag is set before the
            // call.
            bEnableEvents = true;
            string strMesSeleccionado = MonthComboBoxEdit.SelectedItem.ToString();
            int nAnioSeleccionado = Convert.ToInt32(AnioSpinEdit.EditValue);

            xANC110012_Load(this, new EventArgs());

            AnioSpinEdit.EditValue = (object)nAnioSeleccionado;
            MonthComboBoxEdit.SelectedItem = (object)strMesSeleccionado;
            SearchSimpleButton.PerformClick();

            // Ends with bEnableEvents false, replacing the true that Load's finally block set.
            bEnableEvents = false;
        }

        /// <summary>
        /// Switches the grid to the saved layout for an origin and records that origin in
        /// OrigenSeleccionado. For Clientes only the receptor RFC and name columns show, and for
        /// Proveedores only the emisor ones. Recibos de Nómina keeps whatever the layout holds. An
        /// unknown origin changes nothing but column widths, and any error is swallowed so the grid
        /// keeps its last state.
        /// </summary>
        private void verifyGridLayout(string origen)
        {
            try
            {
                LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_xtraGridControl gridControl = new LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_xtraGridControl();
                if (string.Equals(origen, "Recibos de Nómina".Trim()))
                {
                    OrigenSeleccionado = "Recibos de Nómina".Trim();
                    gridControl.RestoreDevexpressLayout(GetNameLayout("Recibos de Nómina"), ImportGrid1View);
                }

                else if (string.Equals(origen, "Clientes".Trim()))
                {
                    OrigenSeleccionado = "Clientes".Trim();
                    gridControl.RestoreDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                    RFCEmisorGridColumn.Visible = false;
                    RazonSocialEmisorGridColumn.Visible = false;
                    RFCReceptorGridColumn.Visible = true;
                    RazonSocialReceptorGridColumn.Visible = true;
                }

                else if (string.Equals(origen, "Proveedores".Trim()))
                {
                    OrigenSeleccionado = "Proveedores".Trim();
                    gridControl.RestoreDevexpressLayout(GetNameLayout("Proveedores"), ImportGrid1View);
                    RFCEmisorGridColumn.Visible = true;
                    RazonSocialEmisorGridColumn.Visible = true;
                    RFCReceptorGridColumn.Visible = false;
                    RazonSocialReceptorGridColumn.Visible = false;
                }
                // Runs for every origin, refitting widths after the visibility changes.
                ImportGrid1View.BestFitColumns();
            }

            catch
            {

            }

        }

        /// <summary>
        /// Appends the origins the user may see to OrigenlabelControl as a quoted, comma-separated
        /// list. For Guardata it also enables the cancel and SAT-validation buttons. Permission
        /// indexes differ by satellite: AuditaNET uses 0 to 2 for the three origins, while Guardata
        /// uses 0 and 1 for the buttons and 2 to 4 for the origins.
        /// </summary>
        private void LoadUserPermissions()
        {
            try
            {
                LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL permissionBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL();
                if (CurrentSatellite == SatelliteType.AuditaNET)
                {
                    LORVAVEX.PROCNASA.Classes.CLS_PERMISOS permisos = permissionBAL.GetUserPermissionsOverAuditaNet();

                    if (permisos != null)
                    {
                        // A comma goes in only when the label already has text. With Clientes and
                        // Recibos granted, the label reads 'Clientes','Recibos de Nómina'. Text is
                        // appended, not replaced.
                        if (permisos[0]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Clientes'" : "'Clientes'";
                        if (permisos[1]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Proveedores'" : "'Proveedores'";
                        if (permisos[2]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Recibos de Nómina'" : "'Recibos de Nómina'";
                    }
                }

                if (CurrentSatellite == SatelliteType.Guardata)
                {
                    LORVAVEX.PROCNASA.Classes.CLS_PERMISOS permisos = permissionBAL.GetUserPermissionsOverGuardata();

                    if (permisos != null)
                    {
                        // Enabled is set here from permissions, while LoadSettingsSatellite, which
                        // runs later in Load, only sets Visibility, so the two settings combine.
                        CancelarbarButtonItem.Enabled = permisos[0];
                        ValidarVsSATBarButtonItem.Enabled = permisos[1];

                        if (permisos[2]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Clientes'" : "'Clientes'";
                        if (permisos[3]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Proveedores'" : "'Proveedores'";
                        if (permisos[4]) OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Recibos de Nómina'" : "'Recibos de Nómina'";
                    }
                }
            }

            catch (Exception ex)
            {
                // The error is shown but not rethrown, so Load carries on without the origin list.
                MessageBox.Show($"LoadUserPermissions: {ex.Message}");
            }
        }

        /// <summary>
        /// Regresa la cadena sin el origen proporcionado
        /// </summary>
        /// <param name="origenes">Cadena general</param>
        /// <param name="origen">origen que se desea quitar de la cadena general</param>
        /// <returns></returns>

        private string RemoveOrigen(string origenes, string origen)
        {
            // The patterns are tried in order so that the separating comma is removed with the
            // name. From 'Clientes','Proveedores', removing Clientes matches 'Clientes', and
            // leaves 'Proveedores'. Removing Proveedores misses the first pattern, matches
            // ,'Proveedores' and leaves 'Clientes'. Replace drops every match, and an absent
            // origin returns the input unchanged.
            if (origenes.Contains($"'{origen}',"))
                return origenes.Replace($"'{origen}',", string.Empty);
            else if (origenes.Contains($",'{origen}'"))
                return origenes.Replace($",'{origen}'", string.Empty);
            else if (origenes.Contains($"'{origen}'"))
                return origenes.Replace($"'{origen}'", string.Empty);
            else return origenes;
        }

        /// <summary>
        /// Agrega el origene de la lista de orígenes consultados
        /// </summary>
        /// <param name="origen"></param>

        private void AddOrigen(string origen)
        {
            // Names are compared exactly. A name already present is skipped, and a new origin
            // starts as not queried.
            if (!OrigenesConsultados.Exists(x => x.Nombre == origen))
                OrigenesConsultados.Add(new OrigenStruct { Nombre = origen, Consultado = false });
        }

        /// <summary>
        /// Actualiza el estatus del origen (consultado &lt; == &gt; No consultado)
        /// </summary>
        /// <param name="origen"></param>

        private void UpdateOrigen(string origen)
        {
            // The found entry is changed, every entry with that name is removed, and the changed
            // one is appended. The origin therefore appears once, marked as queried, at the end of
            // the list.
            OrigenStruct dataTemp = OrigenesConsultados.Find(x => x.Nombre == origen);
            dataTemp.Nombre = origen;
            dataTemp.Consultado = true;
            OrigenesConsultados.RemoveAll(x => x.Nombre == origen);
            OrigenesConsultados.Add(dataTemp);
        }

        #endregion

        #region guardar y cagar disposicion del grid
        private string GetNameLayout(string Origen)
        {
            string sPathFile = string.Empty;
            // The layout key joins the form name with the satellite's integer value and the
            // origin. For example, an enum value of 2 with Clientes gives 2_Clientes, so each
            // satellite and origin pair keeps its own layout.
            sPathFile = LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_xtraGridControl.GetLayoutName(this.Name, $"{(int)CurrentSatellite}_{Origen}");

            return sPathFile;
        }

        private string GetPathFileLayout(string Origen)
        {
            string sPathFilel = string.Empty;
            // Builds a path under Temp in the current working directory, with a v prefix. Load
            // checks this path to decide whether a default layout must be saved, so a different
            // working directory changes where that check looks.
            sPathFilel = Path.Combine(Environment.CurrentDirectory, "Temp", $"v{GetNameLayout(Origen)}.xml");

            return sPathFilel;
        }
        #endregion

        /// <summary>
        /// Converts an amount by the voucher's exchange rate and sets its sign. The normalized rate
        /// is written back into _gInfo, so the caller's record changes too.
        /// </summary>
        private double ToCurrency(double _value, CLS_gMaestraInfo _gInfo)
        {
            // The rate becomes 1 when it is 0, 1, 10, 100 or 1000, or when Moneda is MXN or PESOS
            // after trimming and upper-casing. A null Moneda keeps the rate. For example, USD at
            // 17.5 keeps 17.5, while 'mxn ' at 17.5 gives 1.
            _gInfo.TipoDeCambio = (_gInfo.TipoDeCambio != 0 && _gInfo.TipoDeCambio != 1 && _gInfo.TipoDeCambio != 10 && _gInfo.TipoDeCambio != 100 && _gInfo.TipoDeCambio != 1000 &&
                (_gInfo.Moneda == null || !MonedasList.Contains(_gInfo.Moneda.Trim().ToUpper()))) ? _gInfo.TipoDeCambio : 1;

            // Clientes ingreso and Proveedores egreso keep their sign, so 100 at 17.5 gives 1750.
            // TipoComprobante is compared case-sensitively here, so Ingreso falls through to the
            // last branch. A null Origen throws on Trim.
            if (string.Equals(_gInfo.Origen.Trim(), "Clientes".Trim()) && string.Equals(_gInfo.TipoComprobante, "ingreso")
              || string.Equals(_gInfo.Origen.Trim(), "Proveedores".Trim()) && string.Equals(_gInfo.TipoComprobante, "egreso"))
                _value *= _gInfo.TipoDeCambio;

            //Logica para las devoluciones (egresos)
            else
            if (string.Compare(_gInfo.Origen.Trim(), "Recibos de Nómina".Trim(), true) == 0
                && string.Compare(_gInfo.TipoComprobante, "egreso", true) == 0)
                _value = _value * _gInfo.TipoDeCambio * -1;

            else
                _value = _value < 0 ? _value * _gInfo.TipoDeCambio : (_value * _gInfo.TipoDeCambio * -1);

            return _value;
        }

        #region Main form Events

        /// <summary>
        /// Clears bStart before doing anything else, so the guarded block runs at most once. The
        /// block then only resets bStart and bEnableEvents.
        /// </summary>
        private void xANC110010_Activated(object sender, EventArgs e)
        {
            if (bStart)
            {
                bStart = false;
                if (bEnableEvents)
                {
                    bEnableEvents = false;
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        bStart = false;
                        bEnableEvents = true;
                    }
                }
            }
        }

        /// <summary>
        /// Guarded by bEnableEvents, so a nested call does nothing. reloadData sets the flag before
        /// calling this method directly.
        /// </summary>
        private void xANC110012_Load(object sender, EventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    m_IsCancelledVisible = false;
                    ExportarEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                    TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                    // Only shows the button; nothing here hides it again.
                    if (SesionId > 0) SelectSINFBarButtonItem.Visibility = BarItemVisibility.Always;

                    SetProgramMessage("Cargando información");
                    TempGridCheckMarkSelection = new GridCheckBoxRowSelector(ImportGrid1View);
                    FormNameBarStaticItem.Caption = this.Name;

                    loadActualDate();
                    // Runs before LoadSettingsSatellite, so the origin label is filled before the
                    // satellite's buttons are configured.
                    LoadUserPermissions();

                    // Layout failures are ignored so that the rest of the setup still runs.
                    try
                    {
                        CLS_xtraGridControl grid = new CLS_xtraGridControl();

                        //Guardar layouts por default para cada origen
                        if (!File.Exists($"{GetPathFileLayout("Clientes")}")) grid.SaveDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                        if (!File.Exists($"{GetPathFileLayout("Proveedores")}")) grid.SaveDevexpressLayout(GetNameLayout("Proveedores"), ImportGrid1View);
                        // The payroll default comes from an embedded resource: it is loaded into
                        // the view and then saved under the payroll name. The Clientes and
                        // Proveedores defaults copy the grid as it stands at this point, which is
                        // before the payroll resource is applied.
                        if (!File.Exists($"{GetPathFileLayout("Recibos de Nómina")}"))
                        {
                            MemoryStream MyMemoryStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(global::ZalraTor.Properties.Resources.Recibo));

                            MyMemoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                            ImportGrid1View.RestoreLayoutFromStream(MyMemoryStream);
                            grid.SaveDevexpressLayout(GetNameLayout("Recibos de Nómina"), ImportGrid1View);
                        }

                        //Cargar layout de comprobantes por default
                        grid.RestoreDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                        // Fits widths after the Clientes layout restored above, which is the
                        // starting origin and matches OrigenSeleccionado's initial value.
                        ImportGrid1View.BestFitColumns();
                    }
                    catch
                    {
                    }

                    // Needs CurrentSatellite, and sets CurrentSettings and AgrupacionesList for
                    // later use.
                    LoadSettingsSatellite();

                    // Two callback objects, each with its own handler, so background results can
                    // be routed separately.
                    callback = new ProcnasaBackgroundTask.CLS_BackgroundCallBack();
                    callback.GralCallBack += Callback_GralCallBack;
                    callback2 = new ProcnasaBackgroundTask.CLS_BackgroundCallBack();
                    callback2.GralCallBack += Callback_GralCallBack2;

                    LoadingSplash = new ProcnasaControls.CTRL_LoadingSplash(this);
                }
                catch (Exception ex)
                {
                    // Shows the stack trace as well. The finally block still re-enables events and
                    // clears the status text.
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    // Clears the status text set at the start of Load.
                    SetProgramMessage("");
                }
            }
        }


        /// <summary>
        /// Shows a wait cursor while the form closes and restores the default cursor in finally;
        /// nothing else is done here.
        /// </summary>
        private void xANC110012_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                    SetProgramMessage("");
                }
            }
        }

        #endregion
    }
}
