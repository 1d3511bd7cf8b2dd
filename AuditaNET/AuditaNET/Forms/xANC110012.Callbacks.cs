/*
 * Handles events for the form: the background load's completion callback, and ribbon button
 * handlers that act on the grid's checked rows. The callback merges tax tables into the form's
 * tables and adds one currency column per tax name. It then rebuilds the record list from the
 * accumulated current and cancelled lists and binds it to the grid, ordered by the grouping
 * control's selection. The button handlers read the checked rows from TempGridCheckMarkSelection,
 * then open dialogs, cancel records, clear policy marks or check each record's status with the
 * SAT, and most of them refresh afterwards. The shared flag bEnableEvents stops a handler from
 * running while another is still working.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraSplashScreen;
using VeldeTix.BusinessLayer;
using VeldeTix.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BackgroundTask;
using AuditaNET.Controls;
using AuditaNET.Forms.Grupos;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using LORVAVEX.PROCNASA.Controls;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;

namespace AuditaNET.Forms
{
    public partial class xANC110012 : eBookGeneralRibbonForm
    {
        #region CALLBACKS

        /// <summary>
        /// Receives progress reports from the background task and picks the action from
        /// Response.StepCustom. ERROR and MESSAGE only update the UI. FINISHED carries a dictionary
        /// of results that it loads into the grid. Any other step value falls through the switch
        /// and does nothing.
        /// </summary>
        void Callback_GralCallBack2(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                // Only ERROR and FINISHED restore bEnableEvents. MESSAGE leaves the flag as the
                // caller set it, so events stay blocked until the task ends.
                switch (e.Response.StepCustom)
                {
                    case "ERROR":
                        SetProgramMessage(String.Empty);
                        LoadingSplash.Hide();
                        MessageBox.Show(string.Format("El proceso terminó con error: {0}", e.Response.MssgError), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bEnableEvents = true;
                        break;
                    case "MESSAGE":
                        SetProgramMessage(e.Response.StrValue);
                        break;
                    case "FINISHED":
                        try
                        {
                            // Unbinds the grid first. When the condition below finds no records or
                            // no groupings, the grid stays empty and keeps no stale rows.
                            ImportGrid2Control1.DataSource = null;
                            if (ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 0)
                                TrabajadoresEspiritbarButtonItem.Enabled = false;

                            // The dictionary is expected to hold the keys NOMBRES_IMPUESTOS,
                            // FACTURAS_IMPUESTOS, VIGENTES_LIST and CANCELADOS_LIST. If Obj is not
                            // a dictionary, the indexer below throws, and the outer catch reports
                            // the error.
                            var resultado = e.Response.Obj as Dictionary<string, object>;
                            // Merge adds the new rows to the tables the form already holds, so tax
                            // names and invoice taxes build up across loads rather than being
                            // replaced.
                            dtNombresImpuestos.Merge(resultado["NOMBRES_IMPUESTOS"] as DataTable);
                            dtFacturasImpuestos.Merge(resultado["FACTURAS_IMPUESTOS"] as DataTable);


                            //CREA COLUMNAS DE IMPUESTOS
                            if (dtNombresImpuestos != null && dtNombresImpuestos.Rows.Count > 0)
                            {
                                foreach (DataRow item in dtNombresImpuestos.Rows)
                                {

                                    // Each row's IMP value is both the caption and the field name
                                    // of an unbound decimal column. The grid reads its values
                                    // through ImportGrid1View_CustomUnboundColumnData.
                                    string impName = item["IMP"].ToString();
                                    // VERIFICA SI YA EXISTE
                                    int l = 0;
                                    // Walks the columns from last to first and keeps the
                                    // AbsoluteIndex of the first match. When a column with this
                                    // field name already exists, it is removed before being
                                    // created again.
                                    foreach (GridColumn col in ImportGrid1View.Columns.Reverse())
                                    {
                                        if (impName == col.FieldName)
                                        {
                                            l = col.AbsoluteIndex;
                                            break;
                                        }
                                    }
                                    // An index of 0 is treated as "no match", so a column at
                                    // absolute index 0 is not removed here.
                                    if (l != 0)
                                    {
                                        ImportGrid1View.Columns.RemoveAt(l);
                                    }

                                    //CREA COLUMNA
                                    GridColumn gc = ImportGrid1View.Columns.AddField(impName);
                                    gc.Name = impName;
                                    gc.Caption = impName;
                                    gc.Visible = true;
                                    gc.FieldName = impName;
                                    gc.UnboundType = UnboundColumnType.Decimal;
                                    gc.DisplayFormat.FormatType = FormatType.Numeric;
                                    // "c2" shows the value as currency with two decimals in the
                                    // current culture. The footer sums the column with the "{0:C}"
                                    // format.
                                    gc.DisplayFormat.FormatString = "c2";
                                    gc.SummaryItem.FieldName = gc.FieldName;
                                    gc.SummaryItem.DisplayFormat = "{0:C}";
                                    gc.SummaryItem.SummaryType = SummaryItemType.Sum;
                                    ImportGrid1View.CustomUnboundColumnData += ImportGrid1View_CustomUnboundColumnData;
                                    // Records each added field name in columnasNuevas, so other
                                    // code on the form can find the columns created at run time.
                                    columnasNuevas.Add(gc.FieldName);
                                }
                            }


                            // Both lists are cast with as, so a missing or wrong-typed entry
                            // becomes null and is skipped by the checks below.
                            List<CLS_gMaestraInfo> gMaestraVigeList = resultado["VIGENTES_LIST"] as List<CLS_gMaestraInfo>;
                            List<CLS_gMaestraInfo> gMaestraCancList = resultado["CANCELADOS_LIST"] as List<CLS_gMaestraInfo>;

                            // The new records are appended to the form-level lists, which keep the
                            // records from earlier callbacks.
                            if (gMaestraVigeList != null && gMaestraVigeList.Count > 0)
                                m_gMaestraVigeList.AddRange(gMaestraVigeList);

                            if (gMaestraCancList != null && gMaestraCancList.Count > 0)
                                m_gMaestraCancList.AddRange(gMaestraCancList);

                            // Rebuilds the displayed list from scratch each time. It takes the
                            // current records with ID greater than 0, then adds the cancelled ones
                            // only when m_IsCancelledVisible is set.
                            m_gMaestraList = new List<CLS_gMaestraInfo>();
                            if (m_gMaestraVigeList != null && m_gMaestraVigeList.Count > 0)
                                m_gMaestraList = m_gMaestraVigeList.FindAll(x => x.ID > 0);

                            if (m_gMaestraCancList != null && m_gMaestraCancList.Count > 0)
                                if (m_IsCancelledVisible)
                                    m_gMaestraList.AddRange(m_gMaestraCancList);

                            // Aqui se ordena por la columna deseada
                            m_gMaestraList.Sort((x, y) => x.ID.CompareTo(y.ID));

                            // Binds rows only when there is at least one record and at least one
                            // grouping id. Otherwise the grid keeps the null source set above.
                            if (m_gMaestraList != null && m_gMaestraList.Count > 0 && ctrL_GeneralAgrupacion1.AgrupacionIdList != null && ctrL_GeneralAgrupacion1.AgrupacionIdList.Count > 0)
                            {
                                Cursor = Cursors.WaitCursor;
                                string oriComprobante = string.Empty;
                                string tipoComprobante = string.Empty;
                                // Clears the checked rows, because the row objects are about to be
                                // replaced.
                                TempGridCheckMarkSelection.ClearSelection();
                                List<CLS_gMaestraInfo> temporalList = new List<CLS_gMaestraInfo>();

                                // Reversed before the loop, so the groups of temporalList come out
                                // in the opposite order from the one the control's list held.
                                ctrL_GeneralAgrupacion1.AgrupacionIdList.Reverse();
                                foreach (int Agrupacion in ctrL_GeneralAgrupacion1.AgrupacionIdList)
                                {
                                    // Each record is placed under the grouping whose id equals its
                                    // AgrupacionId. Records whose grouping id is not in the list
                                    // are not shown.
                                    var tempMaestraInfoList = m_gMaestraList.FindAll(x => x.AgrupacionId == Agrupacion);

                                    if (tempMaestraInfoList != null && tempMaestraInfoList.Count > 0)
                                    {
                                        foreach (CLS_gMaestraInfo current in tempMaestraInfoList)
                                        {
                                            // This is set on every record, so the button's enabled
                                            // state ends up matching the last record processed. It
                                            // is enabled when that record's origin is "Recibos de
                                            // Nómina" and its type is exactly "egreso".
                                            if (current.Origen.Trim() == "Recibos de Nómina" && string.Equals(current.TipoComprobante, "egreso"))
                                                TrabajadoresEspiritbarButtonItem.Enabled = true;
                                            else
                                                TrabajadoresEspiritbarButtonItem.Enabled = false;

                                            // The same record objects stay in the accumulated
                                            // lists across callbacks. Setting SeConvirtioMXN makes
                                            // sure ToCurrency runs on Total, Subtotal, Iva and
                                            // Descuento at most once per object.
                                            if (!current.SeConvirtioMXN) // Solo la primera vez se convierte a MXN
                                            {
                                                current.Total = ToCurrency(current.Total, current);
                                                current.Subtotal = ToCurrency(current.Subtotal, current);
                                                current.Iva = ToCurrency(current.Iva, current);
                                                current.Descuento = ToCurrency(current.Descuento, current);
                                                current.SeConvirtioMXN = true;
                                            }

                                            temporalList.Add(current);
                                            // Both variables end up holding the last record's
                                            // origin and type. Only the origin is then passed on
                                            // to verifyGridLayout.
                                            oriComprobante = current.Origen;
                                            tipoComprobante = current.TipoComprobante.Trim().ToUpper();
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(oriComprobante))
                                {
                                    verifyGridLayout(oriComprobante);
                                }
                                ImportGrid2Control1.DataSource = temporalList;
                                ImportGrid1View.ExpandAllGroups();
                            }

                            // When CurrentSettings.ImportEspirit is off, both related ribbon
                            // buttons are hidden. When it is on, only the workers button is forced
                            // visible.
                            if (CurrentSettings.ImportEspirit)
                                TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Always;
                            else
                            {
                                ExportarEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                                TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The inner finally runs before this rethrow reaches the outer catch.
                            // Events, the status message, the pivot and the splash are restored on
                            // success and on failure alike.
                            throw ex;
                        }
                        finally
                        {
                            bEnableEvents = true;
                            SetProgramMessage(String.Empty);
                            // Turns the grouping control's pivot back on, so the user can pick
                            // groups again once loading is done.
                            ctrL_GeneralAgrupacion1.pivot.Enabled = true;
                            LoadingSplash.Hide();
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the switch, including one rethrown from FINISHED, is shown as a
                // message with the method name in front. bEnableEvents is then reset, so the form
                // does not stay locked.
                SetProgramMessage(String.Empty);
                LoadingSplash.Hide();
                MessageBox.Show(string.Format("Callback_GralCallBack2: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                bEnableEvents = true;
            }
            finally
            {
                // Resets the cursor on every path, because FINISHED sets the wait cursor only when
                // it has rows to bind.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Collects the checked rows and opens the xANC140010 dialog with them and the current
        /// settings. The grid is not reloaded afterwards.
        /// </summary>
        private void AgrupacionBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            // The guard has just made sure the flag is true, so this sets it to false. Other
            // guarded handlers return early until the finally block here sets it back.
            bEnableEvents = !bEnableEvents;
            Cursor = Cursors.WaitCursor;

            try
            {
                // Validar que se hayan seleccionado algún registro
                if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                {
                    List<CLS_gMaestraInfo> infoList = new List<CLS_gMaestraInfo>();

                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                        infoList.Add(TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo);

                    if (infoList.Count > 0)
                    {
                        using (xANC140010 asw = new xANC140010())
                        {
                            asw.gMaestraInfoList = infoList;
                            asw.CurrentSettings = CurrentSettings;
                            asw.ShowDialog();
                        }
                        // Clears the checks only after the modal dialog has closed.
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks for confirmation before moving the checked records to another fiscal year. It hands
        /// them to xANC150010 together with the data-access object and the current satellite, then
        /// reloads the data.
        /// </summary>
        private void CambiarañoBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            bEnableEvents = !bEnableEvents;
            Cursor = Cursors.WaitCursor;

            try
            {
                // Validar que se hayan seleccionado algún registro
                if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                {
                    if (MessageBox.Show("Confirma que desea mover los registros seleccionados a otro ejercicio?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
                    {
                        List<CLS_gMaestraInfo> infoList = new List<CLS_gMaestraInfo>();

                        for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            infoList.Add(TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo);

                        if (infoList.Count > 0)
                        {
                            using (xANC150010 asw = new xANC150010())
                            {
                                asw.gMaestraInfoList = infoList;
                                asw.gMaestraBal = CurrentSettings.m_gMaestraBAL;
                                asw.CurrentSatellite = CurrentSatellite;
                                asw.ShowDialog();
                            }
                            // reloadData runs after the dialog closes whatever the dialog's
                            // result, so the grid is refreshed even if the user cancels inside the
                            // dialog.
                            reloadData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Toggles the preview row that the grid view shows under each record.
        /// </summary>
        private void ShowInfobarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ImportGrid1View.OptionsView.ShowPreview)
            {
                ImportGrid1View.OptionsView.ShowPreview = false;
                return;
            }

            ImportGrid1View.OptionsView.ShowPreview = true;
        }

        /// <summary>
        /// Marks the checked records as cancelled, then refreshes the search. It does nothing when
        /// every row is checked, so a select-all selection is never cancelled in one step.
        /// </summary>
        private void CancelarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            bEnableEvents = !bEnableEvents;
            Cursor = Cursors.WaitCursor;

            try
            {
                if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0 && !TempGridCheckMarkSelection.IsSelectedAll)
                {
                    if (MessageBox.Show("Confirma que desea cancelar los documentos seleccionados?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {

                        for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                        {
                            CLS_gMaestraInfo info = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;

                            if (info != null)
                            {
                                // Status, text and change date are set on the row object before
                                // CancelOnSatellite is called. They stay changed in memory even
                                // when that call returns false.
                                info.Cancelado = true;
                                info.Informacion = "Cancelado";
                                info.FechaCambioEstatus = DateTime.Now;
                                // Actualiza en los satelites
                                if (CancelOnSatellite(info, CurrentSettings.FieldsMaestra))
                                {
                                    // A log entry is pushed only when CancelOnSatellite reports
                                    // success. The entry is named from the series and folio, e.g.
                                    // series "A" and folio "15" give "A15.xml".
                                    if (CurrentSatellite == SatelliteType.AuditaNET)
                                        CLS_BitacoraBAL.PushBitacora("Canceladas", string.Format("{0}{1}.xml", info.Serie, info.Folio), "", 0, "Cancelada OK", info.Origen, "");
                                    else
                                        CLS_BitacoraBAL.PushBitacora("Canceladas", string.Format("{0}{1}.xml", info.Serie, info.Folio), "", 0, "Cancelada OK", info.Origen, "");
                                }
                            }
                        }
                        // bEnableEvents is raised only for the PerformClick, so a search handler
                        // guarded by the same flag is not skipped. The finally block sets it to
                        // true again at the end.
                        bEnableEvents = true;
                        SearchSimpleButton.PerformClick();
                        bEnableEvents = false;

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Infromación", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Switches cancelled records between shown and hidden, then reloads the grouping control's
        /// monthly pivot directly from the year and month editors. The month index is 0-based, so
        /// SelectedIndex 0 is sent as month 1.
        /// </summary>
        private void ShowCancelledbarButtonItem_ItemClick_OLD(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (m_IsCancelledVisible)
                {
                    m_IsCancelledVisible = false;
                    ShowCancelledbarButtonItem.Caption = "Mostrar canceladas";
                }
                else
                {
                    m_IsCancelledVisible = true;
                    ShowCancelledbarButtonItem.Caption = "Ocultar canceladas";
                }

                Cursor = Cursors.WaitCursor;
                // The wait form is shown only if it is not already visible. The finally block
                // closes it only if it is, so a failure in between still leaves no wait form open.
                if (!splashScreenManager1.IsSplashFormVisible) splashScreenManager1.ShowWaitForm();
                splashScreenManager1.SetWaitFormDescription("Obteniendo el resumen mensual...");
                ctrL_GeneralAgrupacion1.m_anio = Convert.ToInt32(AnioSpinEdit.EditValue);
                ctrL_GeneralAgrupacion1.m_Mes = MonthComboBoxEdit.SelectedItem.ToString();
                ctrL_GeneralAgrupacion1.IsCancelledVisible = m_IsCancelledVisible;
                ctrL_GeneralAgrupacion1.LoadPivotGridData(CurrentSettings.m_gMaestraBAL.GetResumenMensual(Convert.ToInt32(AnioSpinEdit.EditValue), (MonthComboBoxEdit.SelectedIndex + 1),
                                                          m_IsCancelledVisible, OrigenlabelControl.Text));
                ctrL_GeneralAgrupacion1.FocusedCellChanged();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Switches cancelled records between shown and hidden and updates the button caption to
        /// the next action. It then runs the search, which rebuilds the list that
        /// m_IsCancelledVisible filters.
        /// </summary>
        private void ShowCancelledbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            bEnableEvents = false;

            try
            {
                m_IsCancelledVisible = !m_IsCancelledVisible;
                ShowCancelledbarButtonItem.Caption = (m_IsCancelledVisible ? "Ocultar " : "Mostrar ") + "canceladas";
                // Set back to true before PerformClick, so a search handler checking this flag can
                // run. After this point the flag stays true.
                bEnableEvents = true;
                SearchSimpleButton.PerformClick();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                Cursor = Cursors.Default;
            }
        }
        #endregion

        #region OPCIONES GRID DATOS

        /// <summary>
        /// Attached to the DataSet's relation collection during SAT validation. For every relation
        /// that ReadXml creates, it adds the current DataSetCounter to both the child table name
        /// and the relation name.
        /// </summary>
        private void Relations_CollectionChanged(object sender, EventArgs e)
        {
            var args = (CollectionChangeEventArgs)e;
            var relation = (DataRelation)args.Element;

            // Uniquify the DataTable and relation names
            relation.ChildTable.TableName = relation.ChildTable.TableName + DataSetCounter.ToString();
            relation.RelationName = relation.RelationName + DataSetCounter.ToString();
            // Example: with the counter at 3, a child table "X" becomes "X3" and the counter moves
            // to 4. The counter is reset to 0 before each document is read.
            DataSetCounter += 1;
        }

        /// <summary>
        /// Runs on the UI thread. For each checked record it loads the stored XML, reads the total
        /// from it and asks the SAT for the status by issuer RFC, receiver RFC, total and UUID.
        /// Where the SAT disagrees with the stored cancelled flag, it updates the record. It ends
        /// with a summary of the counts and a new search.
        /// </summary>
        private void ValidarVsSATBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                int canceladosSAT = 0;
                int canceladosSistema = 0;
                int noEncontrados = 0;

                // An empty selection throws straight into the catch, which shows the message. The
                // finally block still clears the selection and runs the search.
                if (TempGridCheckMarkSelection.SelectedCount == 0)
                    throw new Exception("No se ha seleccionado ningún comprobante para validar.");
                CLS_ComprobanteBAL comprobanteBAL = new CLS_ComprobanteBAL();
                for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                {
                    if (!splashScreenManager1.IsSplashFormVisible) splashScreenManager1.ShowWaitForm();
                    splashScreenManager1.SetWaitFormDescription(string.Format("Validando {0} de {1}", (i + 1).ToString(), TempGridCheckMarkSelection.SelectedCount.ToString()));
                    // DoEvents lets the wait form repaint between the blocking SAT calls.
                    Application.DoEvents();

                    CLS_gMaestraInfo gInfo = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;

                    if (gInfo != null)
                    {
                        // Counted before the XML check, so a record already cancelled in the
                        // system is counted even if its XML is empty and it is skipped below.
                        if (gInfo.Cancelado)
                            canceladosSistema++;

                        gInfo.XML = this.CurrentSettings.m_gMaestraBAL.GetXML(gInfo.ID);

                        if (string.IsNullOrEmpty(gInfo.XML))
                            continue;

                        bool EstatusSatVigente = true;

                        #region "QUERY ESTATUS ANTE SAT"

                        // Convierte la cadena en Xml
                        XmlDocument xmlDoc = new XmlDocument();
                        DataSet ds = new DataSet();
                        xmlDoc.LoadXml(gInfo.XML);

                        // When an addenda node is found, it is removed from its parent, and the
                        // reader is built over that parent. The addenda's content is then not read
                        // into the DataSet.
                        XmlNode xmlAddendaSEACNode = new CLS_IoXMLBAL().GetAddendaNode(xmlDoc.InnerXml);
                        XmlReader xmlReaderTimbre;
                        if (xmlAddendaSEACNode != null)
                        {
                            var xmlAddendaSEACNodeParent = xmlAddendaSEACNode.ParentNode;

                            XmlDocument xmlDoc1 = xmlAddendaSEACNodeParent.OwnerDocument;
                            xmlAddendaSEACNodeParent.RemoveChild(xmlAddendaSEACNode);

                            System.IO.StringWriter temp = new System.IO.StringWriter();
                            XmlTextWriter tw = new XmlTextWriter(temp);

                            xmlDoc1.WriteTo(tw);
                            xmlReaderTimbre = new XmlNodeReader(xmlAddendaSEACNodeParent);
                        }
                        else
                        {
                            xmlReaderTimbre = new XmlNodeReader(xmlDoc);
                        }

                        DataSetCounter = 0;
                        ds.Relations.CollectionChanged += Relations_CollectionChanged;
                        // ReadXml builds the tables from the XML's structure. The total is then
                        // taken from the "total" column of the first row of the first table.
                        ds.ReadXml(xmlReaderTimbre);
                        DataTable dt = ds.Tables[0];

                        double dTotal = Convert.ToDouble(dt.Rows[0]["total"].ToString());

                        // UUIDs longer than the standard 36 characters lose a trailing dash and 1
                        // to 5 digits. For example, a 36-character UUID followed by "-2" is sent
                        // without the "-2".
                        string strUUD = gInfo.uuid.Length > 36 ? Regex.Replace(gInfo.uuid, "-[0-9]{1,5}$", "") : gInfo.uuid;

                        string strEstatusSat = comprobanteBAL.EstatusAnteSAT(gInfo.RFCEmisor, gInfo.RFCReceptor, dTotal, strUUD);

                        // Any answer other than VIGENTE or CANCELADO, including an empty one,
                        // counts as not found and leaves the record unchanged.
                        if ((strEstatusSat != "VIGENTE") && (strEstatusSat != "CANCELADO"))
                            noEncontrados++;

                        if ((strEstatusSat == "VIGENTE") || (strEstatusSat == "CANCELADO"))
                        {
                            EstatusSatVigente = (strEstatusSat == "VIGENTE");

                            if (!EstatusSatVigente)
                                canceladosSAT++;

                            // Se actualiza en base a los estatus ante SAT
                            // Si el estatus ante SAT es diferente al que se tiene almacenado
                            if (gInfo.Cancelado == EstatusSatVigente)
                            {
                                // Se cambia el estatus correspondiente
                                gInfo.Cancelado = !EstatusSatVigente;
                                gInfo.Informacion = EstatusSatVigente ? "Documento Válido" : "Cancelado";

                                // Actualiza en los satelites
                                if (CancelOnSatellite(gInfo, CurrentSettings.FieldsMaestra))
                                {
                                    // Only the wait-form text depends on CancelOnSatellite's
                                    // result. The record's in-memory status has already been
                                    // changed either way.
                                    splashScreenManager1.SetWaitFormDescription(string.Format("Guardando Estatus de Factura {0} de {1}", (i + 1), TempGridCheckMarkSelection.SelectedCount));
                                    Application.DoEvents();
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached when a checked row is not a CLS_gMaestraInfo. Such a row is
                        // reported on the wait form and added to no count.
                        splashScreenManager1.SetWaitFormDescription(string.Format("No se encontró Factura {0} de {1}", (i + 1).ToString(), TempGridCheckMarkSelection.SelectedCount.ToString()));
                        Application.DoEvents();
                    }
                }

                if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                // Builds the summary one line at a time from the three counters, separating the
                // sections with a blank line.
                string mensajeInformativo = string.Format("El proceso de validación ha finalizado, se encontraron: {0}", Environment.NewLine);
                mensajeInformativo = string.Format("{0}{1} comprobantes cancelados en SAT.{2}", mensajeInformativo, canceladosSAT, Environment.NewLine);
                mensajeInformativo = string.Format("{0}{1} comprobantes cancelados en el Sistema.{2}", mensajeInformativo, canceladosSistema, Environment.NewLine);
                mensajeInformativo = string.Format("{0}{1} comprobantes NO encontrados en el SAT.{2}{2}", mensajeInformativo, noEncontrados, Environment.NewLine);
                mensajeInformativo = string.Format("{0}Los comprobantes han sido actualizados en base a la información del SAT, de la siguiente manera: {1}", mensajeInformativo, Environment.NewLine);
                mensajeInformativo = string.Format("{0}{1} comprobantes cancelados en SAT.{2}", mensajeInformativo, canceladosSAT, Environment.NewLine);
                mensajeInformativo = string.Format("{0}{1} comprobantes cancelados en el Sistema.{2}", mensajeInformativo, canceladosSAT, Environment.NewLine);

                MessageBox.Show(mensajeInformativo, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Informacion ", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Always clears the checks, restores the UI and runs SearchbarButtonItem, so the
                // grid shows any updated status even after an error.
                TempGridCheckMarkSelection.ClearSelection();
                SetProgramMessage(String.Empty);
                bEnableEvents = true;
                Cursor = Cursors.Default;
                if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                SearchbarButtonItem.PerformClick();
            }
        }
        #endregion



        /// <summary>
        /// Sends the IDs of the checked records to DesmarcarPoliza on the data-access object to
        /// clear their policy mark.
        /// </summary>
        private void DesmarcarPolizaBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            bEnableEvents = false;

            try
            {
                Cursor = Cursors.WaitCursor;

                if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                {
                    List<string> ids = new List<string>();
                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                    {
                        CLS_gMaestraInfo info = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;

                        if (info != null)
                            ids.Add(info.ID.ToString());
                    }

                    // IDs are sent as strings. Rows that are not CLS_gMaestraInfo are
                    // skipped, so the list can be empty and still be passed on.
                    this.CurrentSettings.m_gMaestraBAL.DesmarcarPoliza(ids);
                    // Reached only if DesmarcarPoliza returns normally. When it throws, the checks
                    // stay, so the user can retry with the same rows.
                    TempGridCheckMarkSelection.ClearSelection();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("DesmarcarPolizaBarButtonItem_ItemClick: {0}", ex.Message));
            }
            finally
            {
                SetProgramMessage("");
                Cursor = Cursors.Default;
                bEnableEvents = true;
            }
        }

        /// <summary>
        /// Opens the groups dialog xANC290010 modally, with the current satellite and settings.
        /// bEnableEvents blocks other guarded handlers until it closes.
        /// </summary>
        private void VerGruposBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEnableEvents) return;
            bEnableEvents = false;
            try
            {
                xANC290010 asw = new xANC290010();
                asw.CurrentSatellite = this.CurrentSatellite;
                asw.CurrentSettings = this.CurrentSettings;
                asw.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("VerGruposBarButtonItem_ItemClick: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            finally
            {
                bEnableEvents = true;
            }
        }


    }
}
