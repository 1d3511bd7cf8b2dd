/*
 * Ribbon button handlers that act on the vouchers checked in the grid of this form. They can
 * create a group, open a classification report for one group, or pass one voucher to a session
 * through session variables. They can also view a voucher's XML or its cancellation
 * acknowledgment, print a report, view or attach a PDF, and save XML or PDF files to a chosen
 * folder. Every handler checks bEnableEvents, sets it to false so nested events are ignored while
 * it runs, and restores the flag and cursor in a finally block. Selected rows are read from
 * TempGridCheckMarkSelection and cast to CLS_gMaestraInfo. Printing and PDF export insert QR code
 * rows under an application id chosen by CurrentSatellite before building the report and delete
 * them afterwards. Errors thrown inside a handler are shown in a message box instead of
 * propagating.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using System.Collections;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using VeldeTix.EntityObjects;
using System.Diagnostics;
using DevExpress.XtraBars;
using System.Text.RegularExpressions;

namespace AuditaNET.Forms
{
    public partial class xANC110012 : LORVAVEX.MINETRA.WinForms.eBookGeneralRibbonForm
    {
        /// <summary>
        /// Opens the group creation dialog with the checked vouchers and the period chosen in the
        /// month and year editors.
        /// </summary>
        private void CrearGrupoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // The guard check sits inside the try, so the finally block resets the flag and
                // cursor even when the click is ignored.
                if (bEnableEvents)
                {
                    bEnableEvents = false;
                    this.Cursor = Cursors.WaitCursor;
                    // An empty selection throws, and the catch block shows the message as an
                    // information box.
                    if (TempGridCheckMarkSelection == null) throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");
                    if (TempGridCheckMarkSelection.SelectedCount <= 0) throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");
                    List<CLS_gMaestraInfo> list = new List<CLS_gMaestraInfo>();
                    // Rows are read in check-mark order, from index 0 to SelectedCount - 1. A row
                    // that is not a CLS_gMaestraInfo is added as a null entry because of the as
                    // cast.
                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                    {
                        list.Add((TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo));
                    }

                    if (list.Count > 0)
                    {
                        Grupos.xANC300010 frm = new Grupos.xANC300010();
                        frm.CurrentSatellite = this.CurrentSatellite;
                        frm.CurrentSettings = this.CurrentSettings;
                        frm.gMaestraList = list;
                        // The month combo is zero-based, so index 0 becomes month 1 and index 11
                        // becomes month 12.
                        frm.MesProceso = this.MonthComboBoxEdit.SelectedIndex + 1;
                        frm.AnioProceso = Convert.ToInt32(this.AnioSpinEdit.EditValue);
                        // ShowDialog blocks, so the selection is cleared only after the group form
                        // closes. If the dialog throws, the selection stays.
                        frm.ShowDialog();
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the classification report form for a single group chosen in the grouping control,
        /// using the selected year and month.
        /// </summary>
        private void ReportesBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // Runs only when exactly one group is selected. With zero or several groups
                    // the click does nothing, shows no message, and only the finally block runs.
                    if ((ctrL_GeneralAgrupacion1.AgrupacionIdList != null) &&
                        (ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 1))
                    {
                        Int32 agrupacionId = ctrL_GeneralAgrupacion1.AgrupacionIdList[0];
                        // If the lookup returns null, reading Id or Nombre below throws, and the
                        // catch block shows the message with its stack trace.
                        var agrupacionInfo =
                            CurrentSettings.AgrupacionesBAL.GetEntityObjects(agrupacionId);

                        Clasificaciones.xANC320010 frm = new Clasificaciones.xANC320010()
                        {
                            AgrupacionId = agrupacionInfo.Id,
                            GroupName = agrupacionInfo.Nombre,
                            ShowConfigurationButtons = false,
                            Anio = Convert.ToInt32(this.AnioSpinEdit.EditValue),
                            Mes = this.MonthComboBoxEdit.SelectedIndex + 1
                        };

                        // The program name passed to the report form follows the current satellite
                        // type.
                        frm._ProgramName = CurrentSatellite == SatelliteType.AuditaNET ? "AuditaNET" : "Guardata";
                        // The using block disposes the form after its modal run. The owner is this
                        // form.
                        using (var f = frm)
                        {
                            f.ShowDialog(this);
                            TempGridCheckMarkSelection.ClearSelection();

                            // Runs only after the classification dialog has closed and the
                            // check-mark selection has been cleared.
                            loadActualDate();
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + exc.StackTrace, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // Clearing the program message in the finally block covers every exit,
                    // including the no-op case and errors.
                    SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    bEnableEvents = true;
                }
            }
        }

        /// <summary>
        /// Writes the single checked voucher's ID, issuer RFC, UUID and total into session
        /// variables for the current session, closes the form, then triggers a search.
        /// </summary>
        private void SelectSINFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                // Because the flag was just checked as true, toggling it here sets it to false.
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    if ((this.TempGridCheckMarkSelection != null) &&
                        (this.TempGridCheckMarkSelection.SelectedCount > 0))
                    {
                        // Selecting more than one voucher warns and returns. The return is inside
                        // the try, so the finally block still restores the flag and cursor.
                        if (this.TempGridCheckMarkSelection.SelectedCount > 1)
                        {
                            MessageBox.Show("Solo se puede seleccionar un XML, favor de verificar.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        // Without a positive SesionId no session variables are written, and
                        // control goes straight to the search below.
                        if (this.SesionId > 0)
                        {
                            var selectedRow = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                            if (selectedRow != null)
                            {
                                // The variables are stored under the session id as text through
                                // stringConexionSINF. ID and Total are converted with ToString
                                // before storing.
                                var sessionVar = new LORVAVEX.MINETRA.CoreFoundation.eBook.CLS_SESS_VARS(this.SesionId.ToString())
                                {
                                    ConnectionString = stringConexionSINF
                                };
                                sessionVar.putVar("ID_FIELD", selectedRow.ID.ToString());
                                sessionVar.putVar("RFCEmisor_FIELD", selectedRow.RFCEmisor);
                                sessionVar.putVar("UUID_FIELD", selectedRow.uuid);
                                sessionVar.putVar("TOTAL_FIELD", selectedRow.Total.ToString());
                                // Close does not end this method: execution continues to the
                                // search below after the form has been asked to close.
                                this.Close();
                            }
                        }

                        // The flag is lifted only for the duration of PerformClick, so a click
                        // handler gated on the same flag is not skipped. It is then set back to
                        // false, and the finally block restores it.
                        bEnableEvents = true;
                        SearchSimpleButton.PerformClick();
                        bEnableEvents = false;
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + exc.StackTrace, "Infromación", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Shows the stored XML of exactly one checked voucher in the viewer form.
        /// </summary>
        private void VerXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    if ((this.TempGridCheckMarkSelection != null) &&
                        (this.TempGridCheckMarkSelection.SelectedCount == 1))
                    {
                        // The XML is fetched by UUID through the AuditaNET business layer instead
                        // of being taken from the grid row. The viewer receives a new object
                        // holding only XML, Serie and ID.
                        var ctrltmp = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_gMaestraSAT_BAL();
                        using (var frm = new xANV100010())
                        {
                            // If the row is not a CLS_gMaestraInfo, tmp is null and reading
                            // tmp.uuid throws. That exception is reported by the catch block.
                            var tmp = this.TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;

                            var tmpGmaestra = new CLS_gMaestraInfo()
                            {
                                XML = ctrltmp.GetXML(tmp.uuid),
                                Serie = tmp.Serie,
                                ID = tmp.ID
                            };

                            // A string of only spaces counts as missing: "   " trims to "" and
                            // compares equal to string.Empty.
                            if (string.IsNullOrEmpty(tmpGmaestra.XML) || (string.Compare(tmpGmaestra.XML.Trim(), string.Empty, true) == 0))
                                throw new Exception("El registro seleccionado no contiene el XML. Algunas ocaciones el SAT no regresa el XML verifique el UUID seleccionado en el portal de contribuyente del SAT.");

                            frm.gMaestraInfo = tmpGmaestra;
                            frm.ShowDialog();
                        }
                    }
                    else
                    {
                        // Zero selections and several selections both end here.
                        throw new Exception("Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + exc.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                    // The selection is cleared on every exit path, including errors and the
                    // rejected-selection case.
                    this.TempGridCheckMarkSelection.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Shows the cancellation acknowledgment of exactly one checked voucher in the same XML
        /// viewer.
        /// </summary>
        private void VerACBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    if ((this.TempGridCheckMarkSelection != null) &&
                        (this.TempGridCheckMarkSelection.SelectedCount == 1))
                    {
                        using (var frm = new xANV100010())
                        {
                            // This handler reads the row as the Guardata voucher type, while the
                            // XML, print and PDF handlers read it as CLS_gMaestraInfo.
                            // The grid's row type decides which of them get a non-null row.
                            var gMaestraInfoRow = (this.TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo);
                            // Only cancelled vouchers pass this check. Any other voucher throws
                            // before the viewer opens.
                            if (gMaestraInfoRow.Cancelado == false)
                                throw new Exception("Este comprobante no está cancelado");
                            string acuse = gMaestraInfoRow.AcuseCancelado;
                            if (string.IsNullOrEmpty(acuse)) throw new Exception("Este comprobante no tiene Acuse de Cancelación");
                            // The acknowledgment is written into the XML property of the object
                            // returned by GetSelectedRow itself, not a copy. That object therefore
                            // keeps the acknowledgment as its XML after the viewer closes.
                            gMaestraInfoRow.XML = acuse;
                            frm.gMaestraInfo = gMaestraInfoRow;
                            frm.ShowDialog();
                        }
                    }
                    else
                    {
                        throw new Exception("Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + exc.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                    this.TempGridCheckMarkSelection.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Prints all checked vouchers in one report run, creating QR code rows for them first and
        /// removing those rows afterwards.
        /// </summary>
        private void VerPrintFormatBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if ((this.TempGridCheckMarkSelection != null) &&
                        (this.TempGridCheckMarkSelection.SelectedCount > 0))
                    {
                        // Only the first checked row decides which report is used for the whole
                        // batch. For example, if the first row is a payroll receipt, every
                        // selected voucher is printed with the receipts report.
                        var aux = this.TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;

                        var reportBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();
                        // The comparison is ordinal and case-sensitive after trimming Origen. A
                        // null Origen throws here.
                        if (string.Equals(aux.Origen.Trim(), "Recibos de Nómina".Trim()))
                            ReportInfo = reportBAL.GetReport(CurrentSettings.ReportNamegRecibos);
                        else
                            ReportInfo = reportBAL.GetReport(CurrentSettings.ReportNamegComprobante);

                        // ReportInfo is a form-level field and is overwritten on each print.
                        if (this.ReportInfo == null)
                            throw new Exception("No se ha encontrado el reporte.");

                        var param = new ArrayList();
                        var sb = string.Empty;

                        var qrCodeBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL();

                        CLS_gComprobanteInfo tmp;
                        // The same application id is passed to both insert and delete, which ties
                        // the QR rows to this run.
                        int aplicacionId = CurrentSatellite == SatelliteType.AuditaNET ? 99 : 98;

                        for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                        {
                            aux = this.TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                            // Builds a comma-separated ID list: IDs 15, 27 and 40 give "15", then
                            // "15,27", then "15,27,40".
                            if (string.IsNullOrEmpty(sb)) sb = aux.ID.ToString();
                            else sb = string.Format("{0},{1}", sb, aux.ID);

                            tmp = CurrentSettings.ComprobanteBAL.GetEntityObject(aux.ID);

                            // A QR row is created only when the voucher record is found. The ID is
                            // still part of the list either way.
                            if (tmp != null)
                                qrCodeBAL.BuildAndInsertQRCode(aplicacionId,
                                                               aux.ID,
                                                               aux.Total,
                                                               aux.TipoDeCambio,
                                                               aux.VersionCFDI,
                                                               tmp.SelloCFD,
                                                               aux.RFCEmisor,
                                                               aux.RFCReceptor, aux.uuid, 2);
                        }

                        // The report receives a single parameter, which is the whole ID list as
                        // one string.
                        param.Add(sb);

                        var username = LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username;
                        var password = LORVAVEX.PROCNASA.GLOBAL.CONFIG.Password;
                        var connectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;

                        // The connection string is cleared only when both username and password
                        // are empty. If either one is set, the system connection string is kept.
                        if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                            connectionString = string.Empty;

                        var report = new LORVAVEX.MINETRA.WinForms.eBook.CLS_Report()
                        {
                            connectionString = connectionString
                        };

                        report.PerformReport(ReportInfo.Id, param, 0);

                        // The QR rows are removed using the same ID list string. This line is
                        // reached only if PerformReport did not throw.
                        qrCodeBAL.DeleteQRCode(aplicacionId, sb);

                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + exc.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Opens the attached PDF of one checked voucher. If the voucher has no PDF, it offers to
        /// attach one from disk.
        /// </summary>
        private void VerPDFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Exactly one selection is required. The three checks give separate messages
                    // for none, several, and a row of the wrong type.
                    if (this.TempGridCheckMarkSelection == null)
                        throw new Exception("Debe seleccionar al menos un comprobante");
                    if (this.TempGridCheckMarkSelection.SelectedCount == 0)
                        throw new Exception("Debe seleccionar al menos un comprobante");
                    if (this.TempGridCheckMarkSelection.SelectedCount != 1)
                        throw new Exception("Solamente se puede seleccionar un comprobante");

                    var aux = this.TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                    if (aux == null)
                        throw new Exception("El comprobante no existe");


                    LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo fInfo;

                    // A positive IdPDF marks an existing attachment. Zero or a negative value
                    // leads to the attach prompt.
                    if (aux.IdPDF > 0)
                    {

                        // This new instance is replaced right away by the result of GetFileAttach.
                        fInfo = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo();
                        LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach fileAttachBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();

                        fInfo = fileAttachBAL.GetFileAttach(aux.IdPDF, true);

                        if (fInfo == null)
                            throw new Exception("No se puede obtener el archivo adjunto");

                        // The file is written to a Temp folder under the current working
                        // directory, which is created on demand. It is named with the stored file
                        // name, so an earlier copy with that name is overwritten.
                        string tmpPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "Temp");
                        if (!System.IO.Directory.Exists(tmpPath))
                            System.IO.Directory.CreateDirectory(tmpPath);

                        string pdfPath = System.IO.Path.Combine(tmpPath, fInfo.FileName);

                        LORVAVEX.PROCNASA.BusinessLayer.CLS_FileAccess.WriteFile(pdfPath, fInfo.FileData);

                        // A process is started on the PDF path, so the file must already be
                        // written before this point.
                        using (System.Diagnostics.Process myProcess = new System.Diagnostics.Process())
                        {
                            myProcess.StartInfo.FileName = pdfPath;
                            myProcess.Start();

                            try
                            {
                                // WaitForExit throws InvalidOperationException when the Process
                                // object has no associated process. The empty catch lets the
                                // method carry on in that case.
                                myProcess.WaitForExit();
                            }
                            catch { }

                            // After the wait, there is a fixed 3000 ms pause before the temporary
                            // file is deleted.
                            System.Threading.Thread.Sleep(3000);
                        }

                        try
                        {
                            // Delete failures are swallowed, so a file that is still locked stays
                            // in the Temp folder.
                            System.IO.File.Delete(pdfPath);
                        }
                        catch { }
                    }
                    else
                    {
                        if (MessageBox.Show("Este documento no tiene un PDF adjunto, ¿desea agregar uno?",
                                            "Información",
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
                        {
                            OpenFileDialog openFileDialog1 = new OpenFileDialog();
                            openFileDialog1.Filter = "Pdf files (*.pdf)|*.pdf";

                            openFileDialog1.RestoreDirectory = true;

                            if (openFileDialog1.ShowDialog() == DialogResult.OK)
                            {
                                var attachFile = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo();
                                // The save uses the system connection string set explicitly,
                                // whereas the lookup above relies on the instance's default.
                                var fileAttachBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach()
                                {
                                    ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString
                                };

                                attachFile.AttachDate = DateTime.Today;
                                attachFile.IdSec = aux.ID;
                                attachFile.ProgramSec = "GuardataPDF";

                                // The stored name is built from Serie and Folio instead of the
                                // chosen file's name. For example, Serie "A" and Folio 123 give
                                // "A123.pdf".
                                attachFile.FileName = string.Format("{0}{1}.pdf", aux.Serie, aux.Folio);

                                attachFile.FileData = System.IO.File.ReadAllBytes(openFileDialog1.FileName);
                                attachFile.ContentType = "PDF";

                                var id = fileAttachBAL.Save(attachFile);

                                // Only the in-memory row gets the new attachment id, so a second
                                // click on the same row opens the PDF just saved.
                                aux.IdPDF = id;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + exc.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // The selection is cleared on every exit, including when the user declines to
                    // attach a file.
                    TempGridCheckMarkSelection.ClearSelection();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Saves the XML of each checked voucher to a user-chosen folder, with a wait form showing
        /// progress.
        /// </summary>
        private void DownloadXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Per-row failures are written here, and each new one overwrites the previous
                    // one. Only the last failing row is reported once the loop ends.
                    var errorMessage = "";
                    if ((this.TempGridCheckMarkSelection != null) && (this.TempGridCheckMarkSelection.SelectedCount > 0))
                    {
                        // The wait form appears before the folder dialog opens.
                        if (!splashScreenManager1.IsSplashFormVisible)
                            splashScreenManager1.ShowWaitForm();
                        splashScreenManager1.SetWaitFormDescription("Iniciando la exportacion...");

                        string myFolder = "";
                        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                        // When the license serial equals this fixed value, the dialog starts at
                        // the user profile folder. Otherwise it keeps its default root.
                        if (LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseSerial == "XXXX-XXXX-XXXX-0000")
                        {
                            folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.UserProfile;
                        }

                        folderBrowserDialog1.ShowDialog();
                        myFolder = folderBrowserDialog1.SelectedPath;

                        // Cancelling the dialog leaves SelectedPath empty, so nothing is exported
                        // and the finally block closes the wait form.
                        if (!string.IsNullOrEmpty(myFolder))
                        {
                            var ctrltmp = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_gMaestraSAT_BAL();
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                var tmp = this.TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;

                                // GetXML runs for each row, but its result is not what gets
                                // written. This object only supplies Serie, ID and uuid for the
                                // output file name.
                                var tmpGmaestra = new CLS_gMaestraInfo()
                                {
                                    XML = ctrltmp.GetXML(tmp.uuid),
                                    Serie = tmp.Serie,
                                    ID = tmp.ID,
                                    uuid = tmp.uuid
                                };
                                if (tmpGmaestra != null)
                                {
                                    try
                                    {
                                        // The caption uses the zero-based index, so the first of
                                        // three rows shows "[0 de 3]".
                                        splashScreenManager1.SetWaitFormCaption(string.Format("Exportando [{0} de {1}]", i, TempGridCheckMarkSelection.SelectedCount));
                                        splashScreenManager1.SetWaitFormDescription(string.Format("Exportando [{0}] ...", tmpGmaestra.uuid));

                                        // The content written to disk comes from GetGenericXML for
                                        // the row's UUID.
                                        var xml = CurrentSettings.m_gMaestraBAL.GetGenericXML(tmpGmaestra.uuid);
                                        // Whitespace between tags is removed, for example ">\n
                                        // <" becomes "><". This also drops whitespace-only text
                                        // between elements.
                                        xml = Regex.Replace(xml, @">\s+<", "><");

                                        // The file name comes from the configured output name
                                        // format plus ".xml". StreamWriter overwrites an existing
                                        // file with that name.
                                        using (var sw = new System.IO.StreamWriter(System.IO.Path.Combine(
                                                    myFolder,
                                                    $"{CurrentSettings.m_gMaestraBAL.GetMaestraOutputFileName(tmpGmaestra, CurrentSettings.OutputNameFormat)}.xml")))
                                        {
                                            sw.Write(xml);
                                            sw.Close();
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // The per-row catch records the failure and lets the loop
                                        // go on to the next voucher.
                                        errorMessage = string.Format("La factura con UUID [{0}] no contiene XML. Algunas veces el SAT no devuelve el XML de las facturas. Favor de revisar en el portal de contribuyente del SAT. {1} {2}", tmpGmaestra.uuid, exc.Message, exc.StackTrace);
                                    }
                                }
                            }

                            // One failure anywhere skips the success message. The outer catch then
                            // shows the last error.
                            if (!string.IsNullOrEmpty(errorMessage)) throw new Exception(errorMessage);

                            if (splashScreenManager1.IsSplashFormVisible)
                                splashScreenManager1.CloseWaitForm();

                            MessageBox.Show("Archivos descargados correctamente.",
                                    "Información",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    TempGridCheckMarkSelection.ClearSelection();

                    if (splashScreenManager1.IsSplashFormVisible)
                        splashScreenManager1.CloseWaitForm();

                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Saves a PDF for each checked voucher to a chosen folder. It copies the attached PDF when
        /// there is one; otherwise it renders the voucher through a report.
        /// </summary>
        private void DownLoadPDFbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                // This sets the static Cursor.Current, while the finally block sets the form's own
                // Cursor property.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    string errorMessage = "";
                    if ((this.TempGridCheckMarkSelection != null) && (this.TempGridCheckMarkSelection.SelectedCount > 0))
                    {
                        var myFolder = "";
                        var folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();

                        // Unlike the XML export, the folder is chosen before the wait form
                        // appears.
                        folderBrowserDialog1.ShowDialog();
                        myFolder = folderBrowserDialog1.SelectedPath;
                        if (!string.IsNullOrEmpty(myFolder))
                        {
                            if (!splashScreenManager1.IsSplashFormVisible)
                            {
                                splashScreenManager1.ShowWaitForm();
                                splashScreenManager1.SetWaitFormCaption("Exportando PDF");
                                splashScreenManager1.SetWaitFormDescription("...");
                            }

                            var reportBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

                            // Both report definitions are looked up and loaded once, then reused
                            // for every row. If either lookup returns null, reading Id throws
                            // before any file is written.
                            var rInfoGeneral = reportBAL.GetReport(CurrentSettings.ReportNamegComprobante);
                            var rInfoRecibo = reportBAL.GetReport(CurrentSettings.ReportNamegRecibos);

                            var pathRelacionDePagos = reportBAL.GetRPTFilePath(System.IO.Path.Combine(System.Environment.CurrentDirectory, "RPT"), rInfoRecibo.Id);
                            var path = reportBAL.GetRPTFilePath(System.IO.Path.Combine(System.Environment.CurrentDirectory, "RPT"), rInfoGeneral.Id);

                            var rDocRecibos = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(pathRelacionDePagos, (Hashtable)null);
                            var rDocGeneral = LORVAVEX.MINETRA.WinForms.eBook.CLS_Report.LoadRPT(path, (Hashtable)null);

                            var qrCodeBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL();

                            int aplicacionId = CurrentSatellite == SatelliteType.AuditaNET ? 99 : 98;
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                splashScreenManager1.SetWaitFormDescription($"{i + 1} de {TempGridCheckMarkSelection.SelectedCount}");

                                var tmp = this.TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;

                                // The name comes from the form's own GetMaestraOutputFileName,
                                // with ".PDF" appended.
                                var outPath = System.IO.Path.Combine(myFolder, $"{GetMaestraOutputFileName(tmp, CurrentSettings.OutputNameFormat)}.PDF");

                                // This new instance is replaced by the lookup result on the next
                                // line.
                                var gComprobanteInfo = new LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_gComprobanteInfo();

                                gComprobanteInfo = this.CurrentSettings.ComprobanteBAL.GetEntityObject(tmp.ID);

                                // The QR row is inserted before the branch below runs, so it is
                                // created even when an attached PDF is copied and no report is
                                // rendered.
                                if (gComprobanteInfo != null)
                                    qrCodeBAL.BuildAndInsertQRCode(aplicacionId,
                                                                    tmp.ID,
                                                                    tmp.Total,
                                                                    tmp.TipoDeCambio,
                                                                    tmp.VersionCFDI,
                                                                    gComprobanteInfo.SelloCFD,
                                                                    tmp.RFCEmisor,
                                                                    tmp.RFCReceptor, tmp.uuid, 2);

                                if (tmp.IdPDF > 0)
                                {
                                    var fInfo = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo();
                                    var fileAttachBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();

                                    fInfo = fileAttachBAL.GetFileAttach(tmp.IdPDF, true);
                                    // An attachment that is missing or has no positive Id writes
                                    // nothing for this row and raises no error.
                                    if ((fInfo != null) && (fInfo.Id > 0))
                                    {
                                        LORVAVEX.PROCNASA.BusinessLayer.CLS_FileAccess.WriteFile(outPath, fInfo.FileData);
                                        // The log entry names the file with Serie, Folio and
                                        // ".xml", for example "A123.xml", even though a PDF is
                                        // being saved.
                                        LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL.PushBitacora(
                                                        "Descargas de PDF",
                                                        string.Format("{0}{1}.xml", tmp.Serie, tmp.Folio),
                                                        "",
                                                        0,
                                                        "Descarga OK",
                                                        tmp.TipoComprobante,
                                                        "");
                                    }
                                }
                                else
                                {
                                    // The report is chosen per row here, whereas printing lets the
                                    // first row decide for the whole batch.
                                    CrystalDecisions.CrystalReports.Engine.ReportDocument rDoc = null;

                                    if (string.Equals(tmp.Origen.Trim(), "Recibos de Nómina".Trim()))
                                        rDoc = rDocRecibos;
                                    else
                                        rDoc = rDocGeneral;

                                    // The same report document is reused, and @gMaestraIds is
                                    // overwritten with this row's single ID each time.
                                    rDoc.SetParameterValue("@gMaestraIds", tmp.ID.ToString());

                                    // Export to disk - Se exporta a disco
                                    rDoc.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat,
                                                    outPath);
                                }

                                // QR rows are deleted one ID at a time here, instead of by ID list
                                // as in printing.
                                qrCodeBAL.DeleteQRCode(aplicacionId, tmp.ID);
                            }

                            // Both report documents are closed and disposed only after the loop
                            // finishes without throwing.
                            rDocGeneral.Close();
                            rDocGeneral.Dispose();
                            rDocGeneral = null;

                            rDocRecibos.Close();
                            rDocRecibos.Dispose();
                            rDocRecibos = null;

                            if (splashScreenManager1.IsSplashFormVisible)
                            {
                                splashScreenManager1.CloseWaitForm();
                            }

                            if (!string.IsNullOrEmpty(errorMessage)) throw new Exception(errorMessage);
                            MessageBox.Show("Archivos descargados correctamente.",
                                    "Información",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The catch block shows both the message and the stack trace as an information
                    // box.
                    MessageBox.Show(exc.Message + "\n" + exc.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // The finally block clears the selection, restores the flag and cursor, and
                    // closes any wait form still showing.
                    TempGridCheckMarkSelection.ClearSelection();

                    bEnableEvents = true;
                    Cursor = Cursors.Default;

                    if (splashScreenManager1.IsSplashFormVisible)
                    {
                        splashScreenManager1.CloseWaitForm();
                    }
                }
            }
        }
    }
}
