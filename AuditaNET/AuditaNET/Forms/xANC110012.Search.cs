/*
 * Loads a monthly summary for a chosen year and month into the grouping pivot control. When the
 * focused groupings change, it also loads the matching records and tax rows into the import grid.
 * The methods ending in _OLD do all database work on the UI thread behind a wait form. The newer
 * pair hands that work to worker threads through callback and callback2, which report back with
 * response objects whose StepCustom is "MESSAGE", "ERROR" or "FINISHED"; Callback_GralCallBack
 * dispatches on that value. Shared form state includes the bEnableEvents re-entry flag, the cached
 * current and cancelled lists, OrigenesConsultados and the tax tables. The search must run first,
 * because it resets those caches and stores MesSeleccionado and AnioSeleccionado for the
 * row-change path.
 */
using DevExpress.XtraEditors;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LORVAVEX.PROCNASA.BackgroundTask;
using System.Threading;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraBars;
using System.Timers;
using VeldeTix.BusinessLayer;
using VeldeTix.EntityObjects;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraGrid;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;

namespace AuditaNET.Forms
{
    public partial class xANC110012 : eBookGeneralRibbonForm
    {

        /// <summary>
        /// Synchronous search: it validates the year and month, empties the per-month caches,
        /// fetches the monthly summary on the UI thread, loads it into the pivot control, then sets
        /// the Espirit buttons from the settings.
        /// </summary>
        private void SearchSimpleButton_Click_OLD(object sender, EventArgs e)
        {
            // bEnableEvents works as a re-entry guard: while it is false a click does nothing, and
            // the finally block sets it back to true whether the search succeeded or threw.
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (!this.splashScreenManager1.IsSplashFormVisible)
                        this.splashScreenManager1.ShowWaitForm();
                    // DoEvents lets the wait form and the wait cursor paint before the blocking
                    // query starts.
                    Application.DoEvents();
                    // Years before 2011 are rejected by throwing; the catch below turns the
                    // exception into a message box, and the finally block still closes the wait
                    // form.
                    if (Convert.ToInt32(AnioSpinEdit.EditValue) < 2011)
                        throw new Exception("Debe establecer un año superior al 2010");
                    if (string.IsNullOrEmpty(MonthComboBoxEdit.SelectedItem.ToString()))
                        throw new Exception("Debe establecer un mes");

                    // Fresh lists and tables drop the records and tax data collected for the
                    // previous month, so the next focus change starts from empty caches.
                    this.m_gMaestraCancList = new List<CLS_gMaestraInfo>();
                    this.m_gMaestraVigeList = new List<CLS_gMaestraInfo>();

                    // Emptying OrigenesConsultados clears which origins were already queried, so
                    // origins from an earlier month are not skipped for the new one.
                    OrigenesConsultados = new List<OrigenStruct>();

                    dtNombresImpuestos = new DataTable();
                    dtFacturasImpuestos = new DataTable();

                    this.splashScreenManager1.SetWaitFormDescription("Obteniendo el resumen mensual...");

                    // The pivot control gets the month as its display text, but the summary query
                    // gets SelectedIndex + 1; the first item in the combo gives month 1.
                    ctrL_GeneralAgrupacion1.m_anio = Convert.ToInt32(AnioSpinEdit.EditValue);
                    ctrL_GeneralAgrupacion1.m_Mes = MonthComboBoxEdit.SelectedItem.ToString();
                    ctrL_GeneralAgrupacion1.IsCancelledVisible = m_IsCancelledVisible;
                    ctrL_GeneralAgrupacion1.LoadPivotGridData(CurrentSettings.m_gMaestraBAL.GetResumenMensual(
                        Convert.ToInt32(AnioSpinEdit.EditValue),
                        MonthComboBoxEdit.SelectedIndex + 1,
                        m_IsCancelledVisible,
                        OrigenlabelControl.Text
                    ));
                    ctrL_GeneralAgrupacion1.FocusedCellChanged();

                    // With ImportEspirit on, only the Trabajadores button is made visible and the
                    // Exportar button keeps whatever visibility it already had; with it off, both
                    // are hidden.
                    if (CurrentSettings.ImportEspirit)
                    {
                        TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Always;
                    }
                    else
                    {
                        ExportarEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                        TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, validation included, is shown with its stack trace appended to
                    // the message.
                    System.Windows.Forms.MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    if (this.splashScreenManager1.IsSplashFormVisible)
                        this.splashScreenManager1.CloseWaitForm();
                    this.bEnableEvents = true;
                    this.SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Synchronous load for a change of focused groupings. It narrows the comma-separated
        /// origin list to the origins the focused groupings belong to, queries each origin not yet
        /// queried, and appends the results to the cached lists. It can also add tax columns, then
        /// fills the grid with the records of the focused groupings.
        /// </summary>
        private void ctrL_GeneralAgrupacion1_FocuserRowChanged_OLD(object sender, EventArgs e)
        {
            try
            {
                // The grid is unbound first, so an empty selection or an exception leaves it empty
                // rather than showing the previous groupings.
                this.ImportGrid2Control1.DataSource = null;

                if (ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 0)
                    TrabajadoresEspiritbarButtonItem.Enabled = false;

                string Origen = string.Empty;
                string tipoComprobantes = string.Empty;
                string origenes = OrigenlabelControl.Text;

                bool ExistenGrupoClientes = false;
                bool ExistenGrupoProveedores = false;
                bool ExistenGrupoNomina = false;

                // Each focused grouping id is looked up in AgrupacionesList for each of the three
                // origins; for example, if the ids are {3, 7} and only 3 belongs to "Clientes",
                // then only ExistenGrupoClientes becomes true.
                foreach (int Agrupacion in ctrL_GeneralAgrupacion1.AgrupacionIdList)
                {
                    if (AgrupacionesList.Exists(x => x.Origen == "Clientes" && x.Id == Agrupacion))
                        ExistenGrupoClientes = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Proveedores" && x.Id == Agrupacion))
                        ExistenGrupoProveedores = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Recibos de Nómina" && x.Id == Agrupacion))
                        ExistenGrupoNomina = true;
                }

                // RemoveOrigen returns a new string that is assigned back, so origenes can only
                // lose entries here; origins with a focused grouping go to AddOrigen instead.
                if (!ExistenGrupoClientes)
                    origenes = RemoveOrigen(origenes, "Clientes");
                else
                    AddOrigen("Clientes");
                if (!ExistenGrupoProveedores)
                    origenes = RemoveOrigen(origenes, "Proveedores");
                else
                    AddOrigen("Proveedores");
                if (!ExistenGrupoNomina)
                    origenes = RemoveOrigen(origenes, "Recibos de Nómina");
                else
                    AddOrigen("Recibos de Nómina");

                // When no origin is left, nothing is queried and m_gMaestraList keeps its previous
                // contents for the check further down.
                if (!string.IsNullOrEmpty(origenes))
                {
                    if (!this.splashScreenManager1.IsSplashFormVisible)
                        this.splashScreenManager1.ShowWaitForm();
                    splashScreenManager1.SetWaitFormDescription("Obtener información del mes y año seleccionados...");


                    // Entries may carry single quotes; the quotes are stripped before comparing
                    // with OrigenStruct.Nombre, but the quoted entry is what the queries receive.
                    string[] origenArray = origenes.Split(',');
                    for (int j = 0; j < origenArray.Length; j++)
                    {
                        string origen = origenArray[j];

                        // An origin is queried only if OrigenesConsultados lists it with
                        // Consultado still false, which keeps the same origin from being fetched
                        // twice within one month.
                        if (OrigenesConsultados.Exists(x => x.Nombre == origen.Replace("'", string.Empty) && !x.Consultado))
                        {
                            CLS_gMaestra_BAL gMaestraBAL = new CLS_gMaestra_BAL();
                            UpdateOrigen(origen.Replace("'", string.Empty));

                            #region --NUEVO=
                            // Each result set is split on Cancelado into the current and cancelled
                            // caches. These caches keep growing across origins and focus changes
                            // until the next search resets them.
                            List<CLS_gMaestraInfo> listaMaestra = gMaestraBAL.GetEntityObjectsbyMesAño2(MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(AnioSpinEdit.EditValue), false, CurrentSettings.FieldsMaestra, origen);
                            m_gMaestraVigeList.AddRange(listaMaestra.FindAll(x => x.Cancelado == false));
                            m_gMaestraCancList.AddRange(listaMaestra.FindAll(x => x.Cancelado == true));

                            #endregion

                            //Carga de impuestos
                            if (CurrentSettings.ShowTaxes)
                            {
                                // Tax loading: ShowTaxesSum takes priority over ShowTaxesDetail,
                                // and if neither is set dtExtra stays empty and nothing is merged;
                                // the AuditaNET satellite uses one query, any other satellite uses
                                // the 3_3 variant.
                                base.SetProgramMessage(" Cargando" + " Impuestos...");
                                DataTable dtExtra = new DataTable();
                                if (CurrentSettings.ShowTaxesSum)
                                    dtExtra = CurrentSatellite == SatelliteType.AuditaNET ?
                                               CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum(MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(AnioSpinEdit.EditValue), origen) :
                                               CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum3_3(MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(AnioSpinEdit.EditValue), origen);
                                else if (CurrentSettings.ShowTaxesDetail)
                                    dtExtra = CurrentSatellite == SatelliteType.AuditaNET ?
                                                  CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño(MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(AnioSpinEdit.EditValue), origen) :
                                                  CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño3_3(MonthComboBoxEdit.SelectedItem.ToString(), Convert.ToInt32(AnioSpinEdit.EditValue), origen);
                                if (dtExtra != null && dtExtra.Rows.Count > 0)
                                {
                                    // Se Obtiene un registro de cada tipo de impuesto
                                    DataTable dtImpuestos = dtExtra.DefaultView.ToTable(true, "IMP");
                                    //*Importa los datos de un dataTable a otro
                                    if (dtImpuestos != null)
                                        dtNombresImpuestos.Merge(dtImpuestos);
                                    // Every tax row is kept in dtFacturasImpuestos, while
                                    // dtNombresImpuestos collects the names across origins, so the
                                    // loop below covers all names seen so far this month.
                                    dtFacturasImpuestos.Merge(dtExtra);
                                }
                                // A column is created only when no existing column has this field
                                // name: AuxColumns counts the columns whose FieldName differs, so
                                // with 12 columns and no match it reaches 12 and equals
                                // TotalGridColumns.
                                foreach (DataRow row in dtNombresImpuestos.Rows)
                                {
                                    string fieldName = row["IMP"].ToString();
                                    int TotalGridColumns = ImportGrid1View.Columns.Count;
                                    int AuxColumns = 0;

                                    foreach (GridColumn item in ImportGrid1View.Columns)
                                        if (fieldName != item.FieldName)
                                            AuxColumns++;

                                    if (AuxColumns == TotalGridColumns)
                                    {
                                        // Se crean las columnas no existentes
                                        GridColumn newColumn = ImportGrid1View.Columns.AddField(fieldName);
                                        newColumn.Name = fieldName;
                                        newColumn.Caption = fieldName;
                                        newColumn.Visible = true;
                                        newColumn.FieldName = fieldName;
                                        // The new column is unbound decimal, so its values come
                                        // from ImportGrid1View_CustomUnboundColumnData; cells are
                                        // shown as currency with two decimals and the footer sums
                                        // the column.
                                        newColumn.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
                                        newColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                                        newColumn.DisplayFormat.FormatString = "c2";
                                        newColumn.SummaryItem.FieldName = newColumn.FieldName;
                                        newColumn.SummaryItem.DisplayFormat = "{0:C}";
                                        newColumn.SummaryItem.SummaryType = SummaryItemType.Sum;
                                        ImportGrid1View.CustomUnboundColumnData += ImportGrid1View_CustomUnboundColumnData;
                                        // columnasNuevas records the names of the columns created
                                        // here.
                                        columnasNuevas.Add(newColumn.FieldName);
                                    }
                                }
                                base.SetProgramMessage("");
                            }
                        }
                    }
                    // m_gMaestraList is rebuilt from the caches: current records with ID greater
                    // than zero, plus every cancelled record only when m_IsCancelledVisible is
                    // set, then ordered by ascending ID.
                    this.m_gMaestraList = new List<CLS_gMaestraInfo>();
                    if (this.m_gMaestraVigeList != null && this.m_gMaestraVigeList.Count > 0)
                        this.m_gMaestraList = this.m_gMaestraVigeList.FindAll(x => x.ID > 0);
                    if (this.m_gMaestraCancList != null && this.m_gMaestraCancList.Count > 0)
                        if (this.m_IsCancelledVisible)
                            this.m_gMaestraList.AddRange(this.m_gMaestraCancList);

                    m_gMaestraList.Sort((x, y) => x.ID.CompareTo(y.ID));
                }

                // The grid is filled only when there are both records and focused groupings;
                // otherwise its DataSource stays null from the start of the method.
                if (this.m_gMaestraList != null && this.m_gMaestraList.Count > 0 && ctrL_GeneralAgrupacion1.AgrupacionIdList != null && ctrL_GeneralAgrupacion1.AgrupacionIdList.Count > 0)
                {
                    this.Cursor = Cursors.WaitCursor;
                    TempGridCheckMarkSelection.ClearSelection();
                    List<CLS_gMaestraInfo> selectedList = new List<CLS_gMaestraInfo>();
                    // Records are taken grouping by grouping in the order of AgrupacionIdList, so
                    // the grid list follows that order rather than the ID sort.
                    foreach (int Agrupacion in ctrL_GeneralAgrupacion1.AgrupacionIdList)
                    {
                        List<CLS_gMaestraInfo> finalList = this.m_gMaestraList.FindAll(x => x.AgrupacionId == Agrupacion);
                        if (finalList != null && finalList.Count > 0)
                        {
                            foreach (CLS_gMaestraInfo curItem in finalList)
                            {
                                //Active las opciones de: Trabajadores Espirit(btnTrabajadores)
                                if (curItem.Origen.Trim() == "Recibos de Nómina" && string.Equals(curItem.TipoComprobante, "egreso"))
                                    TrabajadoresEspiritbarButtonItem.Enabled = true;
                                else
                                    TrabajadoresEspiritbarButtonItem.Enabled = false;

                                // Total, Subtotal, Iva and Descuento are passed through ToCurrency
                                // with the record, and SeConvirtioMXN is set after the conversion.
                                curItem.Total = ToCurrency(curItem.Total, curItem);
                                curItem.Subtotal = ToCurrency(curItem.Subtotal, curItem);
                                curItem.Iva = ToCurrency(curItem.Iva, curItem);
                                curItem.Descuento = ToCurrency(curItem.Descuento, curItem);
                                curItem.SeConvirtioMXN = true;
                                selectedList.Add(curItem);
                                // Origen and tipoComprobantes keep the values of the last record
                                // added, and they alone decide the layout and column set below.
                                Origen = curItem.Origen;
                                tipoComprobantes = curItem.TipoComprobante.Trim().ToUpper();
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(Origen))
                    {
                        //GUARDA layout del grid, aislado por métodos por lo diferentes filtros que le aplica el usuario
                        verifyGridLayout(Origen);

                        // For "PAGO" vouchers the invoice-amount columns are hidden and the
                        // payment date and amount are shown; otherwise the reverse.
                        if (tipoComprobantes == "PAGO")
                        {
                            DescuentoGridColumn.Visible = false;
                            TotalGridColumn.Visible = false;
                            MonedaGridColumn.Visible = false;
                            VersionGridColumn.Visible = false;
                            FormaDePagoGridColumn.Visible = false;
                            MetodoDePagoGridColumn.Visible = false;
                            FechaPagoGridColumn.Visible = true;
                            MontoPagoGridColumn.Visible = true;
                        }
                        else
                        {
                            DescuentoGridColumn.Visible = true;
                            TotalGridColumn.Visible = true;
                            MonedaGridColumn.Visible = true;
                            VersionGridColumn.Visible = true;
                            FormaDePagoGridColumn.Visible = true;
                            MetodoDePagoGridColumn.Visible = true;
                            // The payment date column is hidden for every other origin, but for
                            // "Recibos de Nómina" it keeps its current visibility.
                            if (!string.Equals(Origen, "Recibos de Nómina".Trim()))
                                FechaPagoGridColumn.Visible = false;
                            MontoPagoGridColumn.Visible = false;
                        }
                    }

                    // Grouped rows are expanded and the data source refreshed, so the grid shows
                    // the new list with all groups open.
                    this.ImportGrid2Control1.DataSource = selectedList;
                    ImportGrid1View.ExpandAllGroups();
                    this.ImportGrid2Control1.RefreshDataSource();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // bEnableEvents is set to true here even though this handler never sets it to
                // false.
                Cursor = Cursors.Default;
                if (splashScreenManager1.IsSplashFormVisible)
                    splashScreenManager1.CloseWaitForm();
                this.bEnableEvents = true;
                this.SetProgramMessage("");
            }
        }

        #region --METODOS TEMPORALES v1.3.8

        /// <summary>
        /// Background search: it runs the same validation as the synchronous version, then passes
        /// the summary query to callback as a new thread. The pivot is filled later, when
        /// Callback_GralCallBack handles the "FINISHED" response.
        /// </summary>
        private void SearchSimpleButton_Click(object sender, EventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    //**Si el hilo sigue en ejecución, no puede ejecutar un nuevo proceso hasta que termine
                    if (callback.ThreadToRun == null || !callback.ThreadToRun.IsAlive)
                    {
                        // Each validation failure sets bEnableEvents back to true before
                        // returning, so the button works again after the message.
                        if (Convert.ToInt32(AnioSpinEdit.EditValue) < 2011)
                        {
                            System.Windows.Forms.MessageBox.Show("Debe establecer un año superior al 2010.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.bEnableEvents = true;
                            return;
                        }
                        if (string.IsNullOrEmpty(MonthComboBoxEdit.SelectedItem.ToString()))
                        {
                            System.Windows.Forms.MessageBox.Show("Debe establecer un mes.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.bEnableEvents = true;
                            return;
                        }

                        //Show SplashScreen
                        LoadingSplash.Show("Espere un momento", "Cargando resumen mensual...");

                        // The searched month and year are saved in fields, so a later focus change
                        // queries the month that was searched even if the editors have been
                        // changed since.
                        MesSeleccionado = MonthComboBoxEdit.SelectedItem.ToString();
                        AnioSeleccionado = Convert.ToInt32(AnioSpinEdit.EditValue);

                        int Anio = this.AnioSeleccionado;
                        // The month number is the position of the selected text in the combo items
                        // plus one; the third item gives 3.
                        int Mes = this.MonthComboBoxEdit.Properties.Items.IndexOf(this.MesSeleccionado) + 1;
                        string Origen = OrigenlabelControl.Text;
                        // The pivot is disabled while the summary loads, so focus changes cannot
                        // start a detail load on data that is about to be replaced.
                        this.ctrL_GeneralAgrupacion1.pivot.Enabled = false;
                        base.SetProgramMessage("Cargando resumen mensual...");
                        // The lambda captures the local year, month and origin values taken on the
                        // UI thread, while m_IsCancelledVisible is read from the field when the
                        // thread runs.
                        callback.RunMethod(new Thread(() => this.SearchMonthlySummary(this.CurrentSettings.m_gMaestraBAL, Anio, Mes, m_IsCancelledVisible, Origen)));
                    }
                }
                catch (Exception eX)
                {
                    // Exceptions raised while setting up the thread re-enable events and show the
                    // message with its stack trace.
                    this.bEnableEvents = true;
                    System.Windows.Forms.MessageBox.Show(eX.Message + Environment.NewLine + eX.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Background load for a change of focused groupings, guarded by callback2's thread instead
        /// of bEnableEvents. It copies form state into locals, then passes SearchData to callback2
        /// on a new thread.
        /// </summary>
        private void ctrL_GeneralAgrupacion1_FocuserRowChanged(object sender, EventArgs e)
        {
            try
            {
                //**Si el hilo sigue en ejecución, no puede ejecutar un nuevo proceso hasta que termine
                if (callback2.ThreadToRun == null || !callback2.ThreadToRun.IsAlive)
                {
                    this.bEnableEvents = false;

                    this.ctrL_GeneralAgrupacion1.pivot.Enabled = false;
                    //Show SplashScreen
                    LoadingSplash.Show("Espere un momento", "Cargando comprobantes del mes y año seleccionado...");

                    // These locals are references taken now; the lists are the same objects the
                    // form holds, not copies, so the worker thread and the form share them.
                    string origenes = OrigenlabelControl.Text;
                    List<int> AgrupacionIdList = ctrL_GeneralAgrupacion1.AgrupacionIdList;
                    int Anio = AnioSeleccionado;
                    string Mes = MesSeleccionado;
                    GeneralSettings CurrentSettings_ = CurrentSettings;
                    SatelliteType CurrentSatellite_ = CurrentSatellite;
                    List<OrigenStruct> OrigenesConsultados_ = OrigenesConsultados;
                    bool IsCancelledVisible = m_IsCancelledVisible;
                    List<CLS_AgrupacionesInfo> AgrupacionesList_ = AgrupacionesList;

                    base.SetProgramMessage("Cargando comprobantes del mes y año seleccionado...");
                    callback2.RunMethod(new Thread(() => this.SearchData(origenes, AgrupacionIdList, AgrupacionesList_, OrigenesConsultados_, CurrentSettings_, Anio, Mes, CurrentSatellite_, IsCancelledVisible)));
                }
            }
            catch (Exception eX)
            {
                this.bEnableEvents = true;
                System.Windows.Forms.MessageBox.Show(eX.Message + Environment.NewLine + eX.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Runs on the worker thread: it fetches the summary and posts it to callback as "FINISHED"
        /// with the DataTable in Obj. On failure it posts "ERROR" with the message prefixed by the
        /// method name, so nothing is thrown across the thread.
        /// </summary>
        private void SearchMonthlySummary(CLS_gMaestraBAL gMaestraBAL, int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            try
            {
                DataTable resumenMensual = gMaestraBAL.GetResumenMensual(Anio, Mes, MostrarCancelados, Origen);

                CLS_BackgroundResponseInfo result = new CLS_BackgroundResponseInfo();
                result.StepCustom = "FINISHED";
                result.Obj = resumenMensual;

                callback.FireEvent(result);
            }
            catch (Exception eX)
            {
                CLS_BackgroundResponseInfo msgError = new CLS_BackgroundResponseInfo();
                msgError.StepCustom = "ERROR";
                msgError.MssgError = string.Format("SearchMonthlySummary: {0}", eX.Message);
                callback.FireEvent(msgError);
            }
        }

        /// <summary>
        /// Worker-thread form of the focus-change load. It narrows the origins the same way and
        /// queries each unqueried origin and its taxes, sending progress as "MESSAGE" responses. It
        /// returns the data as a dictionary in a "FINISHED" response and does not touch the grid or
        /// create columns.
        /// </summary>
        private void SearchData(string origenes, List<int> AgrupacionIdList, List<CLS_AgrupacionesInfo> AgrupacionesList, List<OrigenStruct> OrigenesConsultados, GeneralSettings CurrentSettings, int Anio, string Mes,
                                SatelliteType CurrentSatellite, bool IsCancelledVisible)
        {
            try
            {
                bool ExistenGrupoClientes = false;
                bool ExistenGrupoProveedores = false;
                bool ExistenGrupoNomina = false;

                // Same origin narrowing as the synchronous handler: an origin stays in origenes
                // only if at least one focused grouping belongs to it.
                foreach (int Agrupacion in AgrupacionIdList)
                {
                    if (AgrupacionesList.Exists(x => x.Origen == "Clientes" && x.Id == Agrupacion))
                        ExistenGrupoClientes = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Proveedores" && x.Id == Agrupacion))
                        ExistenGrupoProveedores = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Recibos de Nómina" && x.Id == Agrupacion))
                        ExistenGrupoNomina = true;
                }

                if (!ExistenGrupoClientes)
                    origenes = RemoveOrigen(origenes, "Clientes");
                else
                    AddOrigen("Clientes");
                if (!ExistenGrupoProveedores)
                    origenes = RemoveOrigen(origenes, "Proveedores");
                else
                    AddOrigen("Proveedores");
                if (!ExistenGrupoNomina)
                    origenes = RemoveOrigen(origenes, "Recibos de Nómina");
                else
                    AddOrigen("Recibos de Nómina");

                // These locals hide the form fields of the same name, so each call starts from
                // empty lists and tables and leaves the form caches unchanged.
                List<CLS_gMaestraInfo> m_gMaestraVigeList = new List<CLS_gMaestraInfo>();
                List<CLS_gMaestraInfo> m_gMaestraCancList = new List<CLS_gMaestraInfo>();
                DataTable dtNombresImpuestos = new DataTable();
                DataTable dtFacturasImpuestos = new DataTable();

                if (!string.IsNullOrEmpty(origenes))
                {
                    CLS_BackgroundResponseInfo drb2 = new CLS_BackgroundResponseInfo();
                    drb2.StepCustom = "MESSAGE";
                    drb2.StrValue = "Obtener información del mes y año seleccionados...";
                    // A "MESSAGE" response carries status text in StrValue, which the handler
                    // shows as the program message.
                    callback2.FireEvent(drb2);

                    string[] origenArray = origenes.Split(',');
                    for (int j = 0; j < origenArray.Length; j++)
                    {
                        string origen = origenArray[j];

                        // The Consultado check uses the shared OrigenesConsultados list, so an
                        // origin already queried this month is skipped and contributes no records
                        // to this call's result.
                        if (OrigenesConsultados.Exists(x => x.Nombre == origen.Replace("'", string.Empty) && !x.Consultado))
                        {
                            UpdateOrigen(origen.Replace("'", string.Empty));

                            #region --NUEVO=
                            List<CLS_gMaestraInfo> listaMaestra;
                            CLS_gMaestra_BAL gMaestraBAL = new CLS_gMaestra_BAL();
                            // The general configuration is read again for each origin queried.
                            generalConfig = generalConfigBAL.GetGeneralConfigInfo();
                            if(generalConfig.EstadoDeCuentaCombustible == true)
                            {
                                listaMaestra = gMaestraBAL.GetEntityObjectsbyMesAño2(Mes, Anio, false, CurrentSettings.FieldsMaestra, origen);
                            }
                            else
                            {
                                listaMaestra = gMaestraBAL.GetEntityObjectsbyMesAño2(Mes, Anio, false, CurrentSettings.FieldsMaestra, origen);
                            }


                            // Records are split on Cancelado into current and cancelled lists, as
                            // in the synchronous version, but here they are only returned, not
                            // filtered by ID or visibility.
                            m_gMaestraVigeList.AddRange(listaMaestra.FindAll(x => x.Cancelado == false));
                            m_gMaestraCancList.AddRange(listaMaestra.FindAll(x => x.Cancelado == true));

                            #endregion

                            //Carga de impuestos
                            if (CurrentSettings.ShowTaxes)
                            {
                                CLS_BackgroundResponseInfo drb = new CLS_BackgroundResponseInfo();
                                drb.StepCustom = "MESSAGE";
                                drb.StrValue = "Cargando Impuestos...";
                                callback2.FireEvent(drb);
                                DataTable dtExtra = new DataTable();
                                // ShowTaxesSum takes priority over ShowTaxesDetail; the AuditaNET
                                // satellite uses the plain query and any other satellite the 3_3
                                // variant.
                                if (CurrentSettings.ShowTaxesSum)
                                    dtExtra = CurrentSatellite == SatelliteType.AuditaNET ?
                                               CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum(Mes, Anio, origen) :
                                               CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum3_3(Mes, Anio, origen);
                                else if (CurrentSettings.ShowTaxesDetail)
                                    dtExtra = CurrentSatellite == SatelliteType.AuditaNET ?
                                                  CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño(Mes, Anio, origen) :
                                                  CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño3_3(Mes, Anio, origen);
                                if (dtExtra != null && dtExtra.Rows.Count > 0)
                                {
                                    // Se Obtiene un registro de cada tipo de impuesto
                                    DataTable dtImpuestos = dtExtra.DefaultView.ToTable(true, "IMP");
                                    //*Importa los datos de un dataTable a otro
                                    if (dtImpuestos != null)
                                        dtNombresImpuestos.Merge(dtImpuestos);
                                    dtFacturasImpuestos.Merge(dtExtra);
                                }
                            }
                        }
                    }
                }

                // The result is returned under four fixed keys; whatever reads the "FINISHED"
                // payload has to use these exact strings to get the lists and tables back.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("VIGENTES_LIST", m_gMaestraVigeList);
                parameters.Add("CANCELADOS_LIST", m_gMaestraCancList);
                parameters.Add("NOMBRES_IMPUESTOS", dtNombresImpuestos);
                parameters.Add("FACTURAS_IMPUESTOS", dtFacturasImpuestos);

                CLS_BackgroundResponseInfo result = new CLS_BackgroundResponseInfo();
                result.StepCustom = "FINISHED";
                result.Obj = parameters;
                callback2.FireEvent(result);
            }
            catch (Exception eX)
            {
                CLS_BackgroundResponseInfo msgError = new CLS_BackgroundResponseInfo();
                msgError.StepCustom = "ERROR";
                msgError.MssgError = string.Format("SearchData: {0}", eX.Message);
                callback2.FireEvent(msgError);
            }
        }

        /// <summary>
        /// Dispatches a background response on StepCustom: "ERROR" shows the message, "MESSAGE"
        /// updates the program message, and "FINISHED" resets the month caches and loads the pivot
        /// from the payload. Any other value is ignored.
        /// </summary>
        private void Callback_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {

                switch (e.Response.StepCustom)
                {
                    case "ERROR":
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format("El proceso terminó con error: {0}", e.Response.MssgError), "Información", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            break;
                        }
                    case "MESSAGE":
                        {
                            base.SetProgramMessage(e.Response.StrValue);
                            break;
                        }
                    case "FINISHED":
                        {
                            // As in the synchronous search, the record caches, queried origins and
                            // tax tables are emptied, so later focus changes re-query every origin
                            // for the new month.
                            this.m_gMaestraCancList = new List<CLS_gMaestraInfo>();
                            this.m_gMaestraVigeList = new List<CLS_gMaestraInfo>();

                            this.OrigenesConsultados = new List<OrigenStruct>();
                            this.dtNombresImpuestos = new DataTable();
                            this.dtFacturasImpuestos = new DataTable();

                            // Year and month for the pivot control are read from the editors when
                            // the response is handled, not from AnioSeleccionado and
                            // MesSeleccionado.
                            this.ctrL_GeneralAgrupacion1.m_anio = Convert.ToInt32(this.AnioSpinEdit.EditValue);
                            this.ctrL_GeneralAgrupacion1.m_Mes = this.MonthComboBoxEdit.SelectedItem.ToString();
                            this.ctrL_GeneralAgrupacion1.IsCancelledVisible = m_IsCancelledVisible;
                            // Obj is cast with as, so a payload that is not a DataTable, such as
                            // the dictionary built by SearchData, reaches LoadPivotGridData as
                            // null.
                            this.ctrL_GeneralAgrupacion1.LoadPivotGridData(e.Response.Obj as DataTable);
                            this.ctrL_GeneralAgrupacion1.FocusedCellChanged();

                            break;
                        }
                }
            }
            catch (Exception eX)
            {
                // Exceptions in the handler are shown with the method name as a prefix, without a
                // stack trace.
                System.Windows.Forms.MessageBox.Show(string.Format("Callback_GralCallBack: {0}", eX.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion

    }
}
