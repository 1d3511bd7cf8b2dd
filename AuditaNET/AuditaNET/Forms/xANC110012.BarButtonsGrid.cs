/*
 * Handles the ribbon buttons and grid events of a form that lists CLS_gMaestraInfo records in
 * ImportGrid1View, and supplies the data helpers those handlers need. The download handler takes
 * the checked rows and writes each row's cancellation acknowledgment to an .xml file, using the
 * output-name format from CurrentSettings. The grid handlers format money columns, fill unbound
 * tax columns from dtFacturasImpuestos, colour cancelled rows and save the layout after it
 * changes. The Generic helpers find the header table of the book "gMaestraSAT" and then read it or
 * update it through SqlHelper with CONFIG.SystemConnectionString.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

#region Librerias

#region CORE

using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

#endregion CORE

#region SATELITES
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
#endregion SATELITES

#region PROCNASA

using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;

#endregion PROCNASA

#region WINFORMS
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.WinForms.Common.Classes;

using VeldeTix.EntityObjects;
using VeldeTix.BusinessLayer;

#endregion WINFORMS

#endregion Librerias

namespace AuditaNET.Forms
{
    public partial class xANC110012 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        #region Events

        #region BarButtons

        /// <summary>
        /// Writes one .xml file per checked row into a folder the user picks, then shows one
        /// success box or one error box. A row that throws is skipped and the loop goes on. Errores
        /// is assigned rather than appended, so after the loop it holds only the message of the
        /// last row that failed.
        /// </summary>
        private void DescargarACBarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // bEnableEvents is cleared while the download runs and restored in finally, so a
            // second click before it finishes is ignored.
            if (bEnableEvents == true)
            {
                bEnableEvents = false;

                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                try
                {
                    string Errores = "";
                    // With no checked rows the handler does nothing and shows no message.
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {

                        string carpeta = "";
                        FolderBrowserDialog folder = new FolderBrowserDialog();

                        folder.ShowDialog();

                        carpeta = folder.SelectedPath;

                        // An empty SelectedPath, as when the dialog is closed without a choice,
                        // skips the export with no message.
                        if (!String.IsNullOrEmpty(carpeta))
                        {
                            // The index counts positions in the check-mark selection and is passed
                            // to GetSelectedRow; it is not a grid row handle.
                            for (int iGridRowHandle = 0; iGridRowHandle < TempGridCheckMarkSelection.SelectedCount; iGridRowHandle++)
                            {
                                // The "as" cast yields null for anything that is not a
                                // CLS_gMaestraInfo, and such entries are skipped.
                                CLS_gMaestraInfo cancelado = TempGridCheckMarkSelection.GetSelectedRow(iGridRowHandle) as CLS_gMaestraInfo;
                                if (cancelado != null)
                                {
                                    try
                                    {
                                        // Overwrites the in-memory XML property with the
                                        // acknowledgment. If AcuseCancelado is null, the Trim
                                        // below throws and the row gets the "no contiene Acuse de
                                        // Cancelación" message.
                                        cancelado.XML = cancelado.AcuseCancelado;

                                        // XML
                                        XmlDocument xmlDoc = new XmlDocument();
                                        string compress = cancelado.XML.Trim();
                                        // Removes only the whitespace between a closing and an
                                        // opening angle bracket, so "<a>\n  <b/>\n</a>" becomes
                                        // "<a><b/></a>". Whitespace inside text content is kept.
                                        compress = System.Text.RegularExpressions.Regex.Replace(compress, @">\s+<", "><", System.Text.RegularExpressions.RegexOptions.None);

                                        // StreamWriter(path) creates the file or truncates an
                                        // existing one, so a second row that maps to the same name
                                        // replaces the earlier file.
                                        StreamWriter sw = new StreamWriter(Path.Combine(carpeta, $"{CurrentSettings.m_gMaestraBAL.GetMaestraOutputFileName(cancelado, CurrentSettings.OutputNameFormat)}.xml"));

                                        sw.Write(compress);
                                        sw.Close();

                                        // The log entry is named Serie-Folio.xml, which need not
                                        // match the file name built from OutputNameFormat.
                                        CLS_Bitacora_BAL.pushBitacoraSAT("Descargas de XML", $"{cancelado.Serie}-{cancelado.Folio}.xml", "", 0, $"Descarga OK", cancelado.Origen, "");
                                    }
                                    catch (Exception) { Errores = $"La factura con UUID [{cancelado.uuid}] no contiene Acuse de Cancelación"; }
                                }
                            }
                            // Throwing here sends the message to the outer catch and skips the
                            // success box. Files already written stay on disk.
                            if (!String.IsNullOrEmpty(Errores))
                            {
                                throw new Exception(Errores);
                            }
                            MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    bEnableEvents = true;

                    this.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
        }

        private void ExpandbarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ImportGrid1View.ExpandAllGroups();
        }

        private void ColapsebarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ImportGrid1View.CollapseAllGroups();
        }

        private void FilterbarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Each click flips the auto-filter row between shown and hidden.
            ImportGrid1View.OptionsView.ShowAutoFilterRow = !ImportGrid1View.OptionsView.ShowAutoFilterRow;
        }

        private void SearchbarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (ImportGrid1View.IsFindPanelVisible)
            {
                ImportGrid1View.HideFindPanel();
            }
            else
            {
                ImportGrid1View.ShowFindPanel();
            }
        }

        /// <summary>
        /// Saves the view layout to a memory stream, shows the Cancelado column for the export if
        /// it was hidden, and exports ImportGrid2Control1. It then restores the saved layout in
        /// finally, so the view returns to its earlier state even when the export throws.
        /// </summary>
        private void ExportExcelbarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            System.IO.Stream stream = new System.IO.MemoryStream();

            try
            {
                ImportGrid1View.SaveLayoutToStream(stream);
                // The stream is rewound so that RestoreLayoutFromStream in finally reads the
                // layout from its start.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                // Visibility is read from the view's "Cancelado" column, while the toggle below
                // uses IsCancelledGridColumn.
                bool isCancelledVisble = ImportGrid1View.Columns["Cancelado"].Visible;
                if (!isCancelledVisble)
                    IsCancelledGridColumn.Visible = true;

                CLS_Excel.ExportAndOpenExcelFile(ImportGrid2Control1);

                if (!isCancelledVisble)
                    IsCancelledGridColumn.Visible = false;
            }
            catch (Exception fff) { throw new Exception(fff.Message); }
            finally
            {
                // Restoring here also undoes the temporary visibility change on the error path,
                // where the explicit reset above is never reached.
                ImportGrid1View.RestoreLayoutFromStream(stream);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                stream.Dispose();
            }
        }

        private void PrintPreviewbarButtonItem_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ImportGrid1View.ShowPrintPreview();
        }

        #endregion BarButtons

        #region GRID

        /// <summary>
        /// Shows Total, Subtotal, Iva and Descuento as en-US currency with two decimals.
        /// CurrencyNegativePattern 9 gives the "-$ n" form, so -1234.5 displays as "-$ 1,234.50"
        /// and 1234.5 as "$1,234.50". The string is built for every column, but other columns keep
        /// their default text.
        /// </summary>
        private void ImportGrid1View_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            CultureInfo CurrentCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            NumberFormatInfo nfo = (NumberFormatInfo)CurrentCultureInfo.NumberFormat.Clone();
            nfo.CurrencyNegativePattern = 9;
            string sTEMPE = string.Format(nfo, "{0:c2}", e.Value);
            if (e.Column.FieldName == "Total" || e.Column.FieldName == "Subtotal" || e.Column.FieldName == "Iva" || e.Column.FieldName == "Descuento")
                e.DisplayText = sTEMPE;
        }
        /// <summary>
        /// Supplies values only for the unbound columns listed in columnasNuevas. Set requests
        /// (IsGetData false) are ignored, and a row with no matching tax record shows no value.
        /// </summary>
        private void ImportGrid1View_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            if (columnasNuevas.Contains(e.Column.FieldName))
            {
                if (e.IsGetData)
                {
                    CLS_gMaestraInfo cRow = (CLS_gMaestraInfo)e.Row;
                    if (cRow != null)
                    {
                        if (dtFacturasImpuestos != null && dtFacturasImpuestos.Rows.Count > 0)
                        {
                            // Filters on the row's ID and the trimmed column field name; for ID 15
                            // and column "T1" the filter is "ID=15 AND IMP='T1'". Only the first
                            // match is used.
                            DataRow[] rowImpuestos = dtFacturasImpuestos.Select(string.Format("ID={0} AND IMP='{1}'", cRow.ID, e.Column.FieldName.Trim()));

                            if (rowImpuestos.Length != 0)
                            {
                                double impVal = Convert.ToDouble(rowImpuestos[0]["IMPORTE"].ToString());
                                e.Value = ToCurrency(impVal, cRow);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Negative handles, such as those of group rows, are skipped. Data rows whose Cancelado
        /// value converts to true get a salmon-to-seashell background, and a null value converts to
        /// false.
        /// </summary>
        private void ImportGrid1View_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                Boolean isCancelado = Convert.ToBoolean(ImportGrid1View.GetRowCellValue(e.RowHandle, ImportGrid1View.Columns["Cancelado"]));

                if (isCancelado)
                {
                    e.Appearance.BackColor = Color.Salmon;
                    e.Appearance.BackColor2 = Color.SeaShell;

                }

            }
        }

        /// <summary>
        /// Saves the layout after every layout change, under a name built from OrigenSeleccionado.
        /// Any failure is swallowed so that saving never interrupts grid use.
        /// </summary>
        private void ImportGrid1View_Layout(object sender, EventArgs e)
        {
            try
            {
                CLS_xtraGridControl xtraGridControl = new CLS_xtraGridControl();
                xtraGridControl.SaveDevexpressLayout(GetNameLayout(OrigenSeleccionado), ImportGrid1View);
            }
            catch { }
        }

        #endregion GRID

        #endregion Events

        private void ExportarEspiritbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Activates the license service, fetches the project by id and returns the system
        /// connection string from its connection settings. It returns "" when the project is not
        /// found, and any exception is rethrown as a plain Exception with the same message.
        /// </summary>
        private string BuscaConexionEspirit(int IDproy)
        {
            try
            {
                CLS_Project Project = new CLS_Project();
                CLS_LicenseServiceProxy licenseServiceProxy = new CLS_LicenseServiceProxy();
                licenseServiceProxy.LicenseServiceActive();

                CLS_ProjectInfo selectedProject = new CLS_ProjectInfo();
                selectedProject = licenseServiceProxy.GetProject(IDproy);

                if (selectedProject != null)
                {
                    CLS_Config99 Config = new CLS_Config99(); //PROCNASA.BusinessLayer
                    Config = Project.GetConnectionStringsObject(selectedProject);

                    return Config.SystemConnectionString;
                }
                else
                {
                    return "";
                }

            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// Follows the same lookup as BuscaConexionEspirit but returns the DbSystem value, and it
        /// also returns "" for an unknown project.
        /// </summary>
        private string BuscaBaseDatosEspirit(int IDproy)
        {
            try
            {
                CLS_Project Project = new CLS_Project();
                CLS_LicenseServiceProxy licenseServiceProxy = new CLS_LicenseServiceProxy();
                licenseServiceProxy.LicenseServiceActive();

                CLS_ProjectInfo selectedProject = new CLS_ProjectInfo();
                selectedProject = licenseServiceProxy.GetProject(IDproy);

                if (selectedProject != null)
                {
                    CLS_Config99 Config = new CLS_Config99(); //PROCNASA.BusinessLayer
                    Config = Project.GetConnectionStringsObject(selectedProject);

                    return Config.DbSystem;
                }
                else
                {
                    return "";
                }

            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }
        }


        /// <summary>
        /// Delegates to a new CLS_ExportarEspirit_BAL on each call, as CompruebaBaseVaciaEspirit
        /// below does.
        /// </summary>
        private bool VerificaConexionEspirit(string StringConexionEspirit)
        {
            CLS_ExportarEspirit_BAL oExportarEspiritx = new CLS_ExportarEspirit_BAL();
            return oExportarEspiritx.VerificaConexionEspirit(StringConexionEspirit);
        }

        private bool CompruebaBaseVaciaEspirit(string StringConexionEspirit)
        {
            CLS_ExportarEspirit_BAL oExportarEspiritx = new CLS_ExportarEspirit_BAL();
            return oExportarEspiritx.CompruebaBaseVaciaEspirit(StringConexionEspirit);
        }

        private void TrabajadoresEspiritbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }


        #region Generic
        /// <summary>
        /// Updates the header table of book "gMaestraSAT" for the given record. FechaCambioEstatus
        /// is set to getdate() only when it is still null, so the first change date is kept.
        /// Cancelado is set to 1 or 0 and Informacion to the record's text. The method returns true
        /// whenever the table is found and throws when it is not.
        /// </summary>
        public virtual bool CancelOnSatellite(CLS_gMaestraInfo MaestraInfo, CLS_gMaestraInfo.FieldNames FieldName)
        {
            CLS_MAESTRA mMaestra = new CLS_MAESTRA();
            string sBookName = "gMaestraSAT";
            string idTable = mMaestra.GetHeaderTableName(sBookName);

            if (!string.IsNullOrEmpty(idTable))
            {
                string sQuery = string.Empty;
                sQuery += string.Format("update {0} set ", idTable);
                sQuery += string.Format("{0} = case when {0} is null then getdate() else {0} end,", FieldName.FechaCambioEstatus);
                sQuery += string.Format("{0} = {1} ,", FieldName.Cancelado, MaestraInfo.Cancelado ? 1 : 0);
                // Single quotes are doubled, so it's becomes it''s. A null Informacion formats as
                // an empty literal ''.
                sQuery += string.Format("{0} = '{1}' ", FieldName.Informacion, EscapeSqlLiteral(MaestraInfo.Informacion));
                // LIKE with a trailing % matches by prefix, so uuid "ABC" updates every row whose
                // uuid begins with "ABC".
                sQuery += string.Format("where {0} like '{1}%' ", FieldName.uuid, EscapeSqlLiteral(MaestraInfo.uuid));

                SqlHelper.ExecuteNonQuery(sQuery, CONFIG.SystemConnectionString);

                return true;
            }
            else
                throw new Exception(string.Format("No fue posible encontrar la tabla de encabezado del book {0}.", sBookName));
        }

        /// <summary>
        /// Returns null for null input; otherwise it doubles each single quote.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the uuid when OutputFormat is empty. Otherwise it replaces each "[COLUMN]"
        /// token, using the upper-case column name, with that column's trimmed value from the
        /// record's header row. With format "[SERIE]-[FOLIO]", SERIE "A" and FOLIO "12", the result
        /// is "A-12". Tokens must be upper case in the format because the replacement is
        /// case-sensitive. Any exception, including a null table or a table with no rows, falls
        /// back to the uuid.
        /// </summary>
        public string GetMaestraOutputFileName(CLS_gMaestraInfo gMaestraInfo, string OutputFormat)
        {
            if (string.IsNullOrEmpty(OutputFormat))
                return gMaestraInfo.uuid;
            else
            {
                string Format = gMaestraInfo.uuid;
                try
                {
                    DateTime tempDateTime;
                    DataTable TempTable = GetDtMaestraById(gMaestraInfo.ID);
                    Format = OutputFormat;
                    foreach (DataColumn c in TempTable.Columns)
                    {
                        string sColumnName = string.Format("[{0}]", c.ColumnName);
                        string sColumnValue = TempTable.Rows[0][c.ColumnName].ToString();

                        if (DateTime.TryParse(sColumnValue, out tempDateTime)) // SI DETECTE UN FORMATO DE FECHA EN CUALQUIERA DE LAS PROPIEDADES LE QUITO EL FORMATO (INNECESARIO PARA EL NOM DE ARCHIVO)
                        {
                            // Date-like values become yyyyMMdd digits, and any time part is
                            // dropped.
                            sColumnValue = tempDateTime.ToString("yyyy/MM/dd");
                            sColumnValue = sColumnValue.Replace("/", "");
                        }

                        Format = Format.Replace(sColumnName.ToString().Trim().ToUpper(), sColumnValue.ToString().Trim());
                    }
                    return Format;
                }
                catch (Exception)
                {
                    return gMaestraInfo.uuid;
                }
            }
        }

        /// <summary>
        /// Returns all columns of the header row whose NUM_DOC equals Id. An Id of 0 or less gives
        /// an empty table because of the NUM_DOC &gt; 0 condition, and the method returns null when
        /// the header table name is not found.
        /// </summary>
        public DataTable GetDtMaestraById(int Id)
        {
            string sBookName = "gMaestraSAT";
            CLS_MAESTRA mMaestra = new CLS_MAESTRA();
            string sTempTableName = mMaestra.GetHeaderTableName(sBookName);
            if (!String.IsNullOrEmpty(sTempTableName))
            {
                string sQuery = string.Format("SELECT * FROM {0} WHERE (NUM_DOC > 0) AND (NUM_DOC = {1}) ", sTempTableName, Id);
                return SqlHelper.ExecuteDatatable(sQuery, CONFIG.SystemConnectionString, 0);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-owned components are disposed only when disposing is true; the base form is
            // disposed in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

    }

}
