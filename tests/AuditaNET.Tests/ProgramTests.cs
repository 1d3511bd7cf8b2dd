/*
 * Drives the program's menu jobs and screens end to end on the test thread. Each test seeds rows
 * into gMaestraSAT and AgrupacionesSAT through the eBook insert, opens a real WinForms screen, and
 * reaches its private controls and handlers by reflection. Run is the hub: a timer answers every
 * message box and hands chosen dialogs to a callback while the job runs synchronously, then
 * returns what it saw in order so tests can compare texts. Pump and Idle keep the message loop
 * turning so background searches and queued closes can finish. The static counter s_Uuid and the
 * flag s_Checked are shared by all tests in the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AuditaNET.Forms;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using Xunit;
using ZalraTor.Classes;

namespace AuditaNET.Tests
{
    /// <summary>The program's jobs (AuditaNET.exe): main window, CHK, CHKAUTO, EMI/REC, ANAB and VERPAGO.</summary>
    [Collection("Database")]
    public class ProgramTests : IDisposable
    {
        /// <summary>Lets the messages left for the closed windows run, so that the runner can end.</summary>
        public void Dispose() => Pump(() => false, 1000);

        /// <summary>
        /// Read once per process; every insert and direct query below uses this connection.
        /// </summary>
        static readonly string Conn = GLOBAL.CONFIG.SystemConnectionString;
        /// <summary>
        /// Most tests date their CFDI in this year and open the screen on it; a few tests pass
        /// their own year instead.
        /// </summary>
        static readonly int Year = 2019;
        /// <summary>
        /// Grows by one on each Cfdi call and feeds the generated UUID and folio; tests also append
        /// its current value to the names they create.
        /// </summary>
        static int s_Uuid;

        /// <summary>Runs a job on this thread and answers each message box it shows with answer; a form of the type given
        /// to close is handed to use, then closed. Returns the texts of the message boxes and the names of those forms.</summary>
        static List<string> Run(Action job, DialogResult answer = DialogResult.OK, Type close = null, Action<Form> use = null)
        {
            // Collects message box texts and "Name:Text" of handled forms in the order the timer
            // finds them.
            var seen = new List<string>();
            // A closed dialog can still be visible at the next tick because its close is only
            // queued; HashSet.Add returns false on the repeat, so use and Close run once per form.
            var handled = new HashSet<Form>();
            // A WinForms timer ticks on this thread's message loop, so it fires while a modal
            // dialog pumps messages inside the job; this is how a job blocked in ShowDialog still
            // gets answered.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Snapshot with ToList, since answering or closing a form changes OpenForms during
                // the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        // The box is found by its type name and its text is read from the private
                        // field msgbox_text.
                        seen.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                        // Setting DialogResult ends the box's modal loop, so every box in one Run
                        // gets the same answer.
                        f.DialogResult = answer;
                    }
                    else if (close != null && close.IsInstanceOfType(f) && f.Visible && handled.Add(f))
                    {
                        // Recorded as name and caption, e.g. "xANC110012:Comprobantes Importados
                        // SAT".
                        seen.Add(f.Name + ":" + f.Text);
                        // Posted to the form's queue, so use and Close run after this tick returns
                        // and on the form's own thread; closing ends the dialog's ShowDialog.
                        f.BeginInvoke((Action)(() => { use?.Invoke(f); f.Close(); }));
                    }
            };
            timer.Start();
            // Done never returns true, so after the job this pumps the full 300 ms and catches
            // forms or boxes shown late.
            try { job(); Pump(() => false, 300); }
            finally { timer.Dispose(); }
            return seen;
        }

        /// <summary>
        /// Calls DoEvents every 20 ms until done returns true or ms elapse; a timeout is silent, so
        /// the caller's next assert is what fails.
        /// </summary>
        static void Pump(Func<bool> done, int ms = 20000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        /// <summary>
        /// Reads a public or private instance field of the runtime type by name; a wrong name gives
        /// null from GetField and then a NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        /// <summary>
        /// Invokes a private handler as its control would, with the form itself as sender and empty
        /// event args; errors arrive wrapped in TargetInvocationException.
        /// </summary>
        static void Call(object o, string name) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { o, EventArgs.Empty });

        /// <summary>A CFDI row of the book gMaestraSAT, written by the eBook's own insert; returns its UUID.</summary>
        static string Cfdi(string origen, int agrupacion, DateTime fecha, bool cancelado = false, string tipo = "ingreso", string xml = null,
            string uuid = null, string emisor = "AAA010101AAA", string receptor = "XAXX010101000")
        {
            // Process id in eight hex digits plus the counter in twelve digits, e.g. process 4660
            // on the third call gives "00001234-0000-4000-8000-000000000003"; ids differ across
            // calls and across processes sharing the database.
            uuid = uuid ?? string.Format("{0:X8}-0000-4000-8000-{1:D12}", Process.GetCurrentProcess().Id, ++s_Uuid);
            // The month is stored by its Spanish name, picked by fecha.Month - 1 (March gives
            // "Marzo"); amounts are fixed at 100 + 16 = 116 MXN, and a null xml stores no XML.
            var f = new Dictionary<string, object> { { "UUIDSAT", uuid }, { "OrigenSAT", origen }, { "AgrupacionIdSAT", agrupacion }, { "AnioSAT", fecha.Year },
                { "MesSAT", new[] { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" }[fecha.Month - 1] },
                { "FechaFacturacionSAT", fecha }, { "FechaTimbradoSAT", fecha }, { "CanceladoSAT", cancelado }, { "TipoComprobanteSAT", tipo }, { "SerieSAT", "A" },
                { "FolioSAT", s_Uuid.ToString() }, { "RFCEmisorSAT", emisor }, { "RFCReceptorSAT", receptor }, { "RazonSocialEmisorSAT", "Emisor" },
                { "RazonSocialReceptorSAT", "Receptor" }, { "MonedaSAT", "MXN" }, { "TipoCambioSAT", 1.0 }, { "SubtotalSAT", 100.0 }, { "IvaSAT", 16.0 }, { "TotalSAT", 116.0 }, { "XmlSAT", xml } };
            // InsertinBook's result is ignored here; the caller gets the UUID and looks the row up
            // by it.
            Functions.InsertinBook("gMaestraSAT", f.Select(p => new CLS_FieldValues(p.Key, p.Value)).ToList(), null, Conn);
            return uuid;
        }

        /// <summary>The classification of the stored CFDI of that UUID.</summary>
        static int AgrupacionOf(string uuid) => Convert.ToInt32(BatchTests.Sql("SELECT AgrupacionIdSAT FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", uuid));

        /// <summary>
        /// Adds a default ingreso classification of that origin; the value InsertinBook returns is
        /// used by the tests as the new AgrupacionId.
        /// </summary>
        static int Clasificacion(string nombre, string origen) =>
            Functions.InsertinBook("AgrupacionesSAT", new List<CLS_FieldValues> { new CLS_FieldValues("NombreSAT", nombre), new CLS_FieldValues("OrigenSAT", origen),
                new CLS_FieldValues("TipoComprobanteSAT", "ingreso"), new CLS_FieldValues("IsDefaultSAT", true) }, null, Conn);

        /// <summary>
        /// NUM_DOC of the stored row, with the UUID placed straight into the SQL text; tests use it
        /// to build expected report parameters and the XML viewer's file name.
        /// </summary>
        internal static int IdOf(string uuid) => Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT NUM_DOC FROM gMaestraSAT WHERE UUIDSAT = '" + uuid + "'", Conn));

        /// <summary>
        /// Set only after the table check returns, so a check that throws is tried again on the
        /// next call.
        /// </summary>
        static bool s_Checked;
        /// <summary>The table check of the program (VeldeTix CHK_DrareZo), which installs the EMI/REC procedures.</summary>
        static void Checked()
        {
            // Runs the program's table check once per process before the EMI and REC screens are
            // searched.
            if (!s_Checked) new VeldeTix.BusinessLayer.CHK_DrareZo().ExecuteAssemblyBookStructure();
            s_Checked = true;
        }

        /// <summary>
        /// The ANAB bar button of the main window must open only the imported receipts screen,
        /// which Run closes at once.
        /// </summary>
        [Fact]
        public void TheMainWindowOpensTheImportedReceiptsScreen()
        {
            using (var main = new ZalraTor.Forms.xIBM100010())
            {
                main.Show();
                // The only thing Run records is the opened screen, which proves no message box
                // appeared.
                var seen = Run(() => Field<DevExpress.XtraBars.BarButtonItem>(main, "ANABBarButtonItem").PerformClick(), close: typeof(xANC110012));
                Assert.Equal(new[] { "xANC110012:Comprobantes Importados SAT" }, seen);
            }
        }

        [Fact]
        public void ChkVerifiesTheBooksAndInstallsTheReportProcedures()
        {
            // CHK first asks for confirmation, answered Yes, then reports completion; both texts
            // are checked in that order.
            var seen = Run(() => new CLS_MenuOptions("CHK").PerformOption(), DialogResult.Yes);
            Assert.Equal(new[] { "¿Confirma que desea ejecutar el proceso de verificación de tabla?", "Proceso de verificación de tablas terminado correctamente." }, seen);
            // After the check exactly one blocking row for 'Meses' exists, even when CHK has
            // already run before.
            Assert.Equal(1, SqlHelper.ExecuteDatatable("SELECT * FROM dbCONF_BLOQ WHERE DES_BLOQ = 'Meses'", Conn).Rows.Count);
            // Both report procedures the check installs must exist.
            Assert.Equal(2, SqlHelper.ExecuteDatatable("SELECT name FROM sysobjects WHERE name IN ('SP_REPORTEQUANOLIA_EMITIDOS', 'SP_REPORTEQUANOLIA_RECIBIDOS')", Conn).Rows.Count);
        }

        [Fact]
        public void ChkAutoReportsItsProgressOverTheNamedPipe()
        {
            // The server end is created before the child starts so the child finds the pipe when
            // it connects.
            using (var server = new NamedPipeServerStream(CLS_MenuOptions.Server, PipeDirection.InOut))
            {
                // Runs the program as a separate process under mono with the arguments admin admin
                // CHKAUTO, from the test output folder.
                var p = Process.Start(new ProcessStartInfo("mono", "AuditaNET.exe admin admin CHKAUTO") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false });
                server.WaitForConnection();
                var text = new StringBuilder();
                var buffer = new byte[1024];
                // Reads until Read returns 0, which happens once the child closes its end; each
                // chunk is decoded as ASCII.
                for (int n; (n = server.Read(buffer, 0, buffer.Length)) > 0;) text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                // The process must then exit within 60 seconds.
                Assert.True(p.WaitForExit(60000));
                // The stream must start at progress 0, end at 100 and carry no error marker.
                Assert.StartsWith("[PROGRESS]0[PROGRESS]", text.ToString());
                Assert.EndsWith("[PROGRESS]100", text.ToString());
                Assert.DoesNotContain("[ERROR]", text.ToString());
            }
        }

        /// <summary>
        /// Runs once for the EMI screen with Clientes and once for the REC screen with Proveedores.
        /// </summary>
        [Theory]
        [InlineData(typeof(ZalraTor.Forms.xARC000001), "Clientes")]
        [InlineData(typeof(ZalraTor.Forms.xARC000002), "Proveedores")]
        public void EmiAndRecListTheCfdiOfTheirOriginInTheDateRange(Type screen, string origen)
        {
            // These screens search through procedures the table check installs.
            Checked();
            var day = new DateTime(Year, 3, 10);
            string xml = File.ReadAllText(Path.Combine(DatabaseFixture.DataFolder, "cfdi40.xml"));
            // Two CFDI of the screen's origin on the searched day, both with XML: one will be
            // ticked, the other focused.
            string mine = Cfdi(origen, 0, day, xml: xml), focused = Cfdi(origen, 0, day, xml: xml);
            // One CFDI of the other origin on the same day and one of this origin five days later,
            // outside the range March 10 to 11; neither may be listed.
            string other = Cfdi(origen == "Clientes" ? "Proveedores" : "Clientes", 0, day), later = Cfdi(origen, 0, day.AddDays(5));
            using (var frm = (Form)Activator.CreateInstance(screen))
            {
                frm.Show();
                Field<DevExpress.XtraEditors.DateEdit>(frm, "FirstDate").DateTime = day;
                Field<DevExpress.XtraEditors.DateEdit>(frm, "LastDate").DateTime = day.AddDays(1);
                // A valid search shows only the "Proceso Finalizado" box.
                Assert.Equal(new[] { "Proceso Finalizado" }, Run(() => Call(frm, "BuscarSimpleButton_Click")));
                // Row order of the result table is kept, so an index in this list is used below as
                // the grid's row handle.
                var rows = ((DataTable)Field<DevExpress.XtraGrid.GridControl>(frm, "ResultGridControl").DataSource).Rows.Cast<DataRow>().Select(r => r["UUID"].ToString()).ToList();
                Assert.Contains(mine, rows);
                Assert.DoesNotContain(other, rows);
                Assert.DoesNotContain(later, rows);

                // The XML viewer shows the ticked CFDI, not the one of the focused row.
                var grid = Field<DevExpress.XtraGrid.Views.Grid.GridView>(frm, "gridView1");
                int ticked = rows.IndexOf(mine);
                // Ticks the row by adding its object straight into the selector's private
                // m_Selection list.
                Field<ArrayList>(Field<object>(frm, "TempGridCheckMarkSelection"), "m_Selection").Add(grid.GetRow(ticked));
                // Focuses a different row, so the viewer must follow the tick and not the focus.
                grid.FocusedRowHandle = rows.IndexOf(focused);
                string shown = null;
                // The viewer's UUID is read inside use, before Run closes the dialog.
                Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "ViewXMLbarButtonItem").PerformClick, close: typeof(xANV100010), use: f => shown = ((xANV100010)f).gMaestraInfo.uuid);
                Assert.Equal(mine, shown);

                // With the start at March 12 after the end at March 11, the search warns first and
                // still reports completion.
                Field<DevExpress.XtraEditors.DateEdit>(frm, "FirstDate").DateTime = day.AddDays(2);
                Assert.Equal(new[] { "Fecha inicial y Fecha final incorrecta.", "Proceso Finalizado" }, Run(() => Call(frm, "BuscarSimpleButton_Click")));
            }
        }

        /// <summary>Waits for the screen's background searches (summary and rows) to end.</summary>
        static void Idle(xANC110012 frm)
        {
            // Waits up to 30 s until neither background callback has a live thread; a callback
            // whose thread is null counts as idle.
            Pump(() => new[] { "callback", "callback2" }.All(c => Field<LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack>(frm, c).ThreadToRun?.IsAlive != true), 30000);
            // Extra pumping lets results posted back to the UI thread reach the controls.
            Pump(() => false, 300);
        }

        /// <summary>
        /// Opens the imported receipts screen as AuditaNET, searches one month (1 to 12, index
        /// month - 1) of year or of Year when year is 0, and waits; the caller disposes it.
        /// </summary>
        static xANC110012 Anab(int month, int year = 0)
        {
            var frm = new xANC110012 { CurrentSatellite = xANC110012.SatelliteType.AuditaNET };
            frm.Show();
            frm.AnioSpinEdit.EditValue = year > 0 ? year : Year;
            frm.MonthComboBoxEdit.SelectedIndex = month - 1;
            frm.SearchSimpleButton.PerformClick();
            Idle(frm);
            return frm;
        }

        /// <summary>
        /// The pivot is a DataGridView bound to a table with one row per classification, with
        /// columns such as AgrupacionId, Agrupacion, Cantidad and Origen.
        /// </summary>
        static DataTable Summary(xANC110012 frm) => (DataTable)Field<AuditaNET.Controls.CTRL_GeneralAgrupacion>(frm, "ctrL_GeneralAgrupacion1").pivot.DataSource;

        /// <summary>Selects the summary row of a classification, as a click does (the old selection cleared, the new one set at once), and returns the UUIDs the grid then lists.</summary>
        static List<string> Rows(xANC110012 frm, int agrupacion)
        {
            // Clearing first and then setting each row matches a click: the old selection goes,
            // and only rows with that AgrupacionId are selected.
            var pivot = Field<AuditaNET.Controls.CTRL_GeneralAgrupacion>(frm, "ctrL_GeneralAgrupacion1").pivot;
            pivot.ClearSelection();
            foreach (DataGridViewRow r in pivot.Rows) r.Selected = Convert.ToInt32(((DataRowView)r.DataBoundItem)["AgrupacionId"]) == agrupacion;
            Idle(frm);
            // The row grid's data source is a list of CLS_gMaestraInfo; only their UUIDs are
            // returned.
            return ((IEnumerable<VeldeTix.EntityObjects.CLS_gMaestraInfo>)frm.ImportGrid2Control1.DataSource).Select(m => m.uuid).ToList();
        }

        [Fact]
        public void AnabListsTheImportedReceiptsUnderSinClasificarAndTheCancelledOnRequest()
        {
            // Imports cfdi40.xml through the batch path; its classification is read back instead
            // of assumed.
            BatchTests.Import("cfdi40.xml");
            string a = BatchTests.Uuid40;
            int mine = AgrupacionOf(a), other = Clasificacion("Otras " + s_Uuid, "Clientes");
            var day = new DateTime(2023, 3, 20);
            // c is cancelled in the same class and month, d sits in another class, e falls in
            // April; only c may ever join a in March.
            string c = Cfdi("Clientes", mine, day, cancelado: true), d = Cfdi("Clientes", other, day), e = Cfdi("Clientes", mine, day.AddMonths(1));
            // Turns the tax columns on before the search builds the grid.
            BatchTests.Sql("UPDATE gGeneralConfig SET MostrarImpuestos = 1, MostrarImpuestosSum = 1");
            using (var frm = Anab(3, 2023))
            {
                // Switched back once the search has run, so later tests see the settings off while
                // this grid keeps its tax columns.
                BatchTests.Sql("UPDATE gGeneralConfig SET MostrarImpuestos = 0, MostrarImpuestosSum = 0");
                DataRow row = Summary(frm).Select("AgrupacionId = " + mine).Single();
                // Cancelled c is left out by default, so the count is 1.
                Assert.Equal("Sin clasificar 1", row["Agrupacion"] + " " + row["Cantidad"]);
                Assert.Equal(new[] { a }, Rows(frm, mine));
                // The taxes of the imported CFDI (IVA 400) as a column of their own, when the settings ask for them.
                var view = Field<DevExpress.XtraGrid.Views.Grid.GridView>(frm, "ImportGrid1View");
                // IVA 400 comes from the imported XML, not from the fixed 16 that Cfdi stores.
                Assert.Equal(400m, Convert.ToDecimal(view.GetRowCellValue(0, view.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().Single(x => x.FieldName == "IVA"))));
                Assert.Equal("4.0", view.GetRowCellValue(0, view.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().Single(x => x.Caption == "Versión")));
                // Showing cancelled receipts reruns the search, so Idle is needed before reading
                // the new count of 2.
                Field<DevExpress.XtraBars.BarButtonItem>(frm, "ShowCancelledbarButtonItem").PerformClick();
                Idle(frm);
                Assert.Equal("2", Summary(frm).Select("AgrupacionId = " + mine).Single()["Cantidad"].ToString());
                // Compared sorted, since the grid's order is not part of the check.
                Assert.Equal(new[] { a, c }.OrderBy(x => x), Rows(frm, mine).OrderBy(x => x));
            }
        }

        /// <summary>Another row clicked lists its own CFDI, a supplier row with the issuer's columns.</summary>
        [Fact]
        public void AnabListsTheCfdiOfEachSummaryRowClickedInTurnASupplierRowToo()
        {
            // Both complement files are imported and searched in May 2025.
            BatchTests.Import("complementos/cce33.xml", "complementos/pago40.xml");
            using (var frm = Anab(5, 2025))
            {
                // Each selection replaces the last, so the first row lists only its own CFDI.
                Assert.Equal(new[] { LibraryTests.Cce }, Rows(frm, AgrupacionOf(LibraryTests.Cce)));
                Assert.Contains(LibraryTests.Pago20, Rows(frm, AgrupacionOf(LibraryTests.Pago20)));
                // After the second selection a visible "RFC Emisor" column must be shown.
                Assert.Contains(Field<DevExpress.XtraGrid.Views.Grid.GridView>(frm, "ImportGrid1View").Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>(), c => c.Visible && c.Caption == "RFC Emisor");
            }
        }

        [Fact]
        public void AnabSearchesOnlyTheOriginsTheUserMayAccessAndYearsFrom2011()
        {
            // One classification per origin, each with one CFDI in June.
            int clientes = Clasificacion("C " + s_Uuid, "Clientes"), proveedores = Clasificacion("P " + s_Uuid, "Proveedores");
            Cfdi("Clientes", clientes, new DateTime(Year, 6, 1));
            Cfdi("Proveedores", proveedores, new DateTime(Year, 6, 1));
            // A permission row denies admin position 1 of AUDITANET, which narrows the origins the
            // search may use.
            SqlHelper.ExecuteNonQuery("INSERT INTO dbo.UsuariosPermisos (Login, Satelite, Posicion, Permitido) VALUES ('admin', 'AUDITANET', 1, 0)", Conn);
            try
            {
                using (var frm = Anab(6))
                {
                    // The label then names only Clientes and Recibos de Nómina.
                    Assert.Equal("'Clientes','Recibos de Nómina'", Field<Control>(frm, "OrigenlabelControl").Text);
                    // Only Clientes rows reach the summary, though a Proveedores CFDI exists in
                    // that month.
                    Assert.Equal(new[] { "Clientes" }, Summary(frm).Rows.Cast<DataRow>().Select(r => r["Origen"].ToString()).Distinct());
                    frm.AnioSpinEdit.EditValue = 2010;
                    // Years up to 2010 are rejected with one box before any search.
                    Assert.Equal(new[] { "Debe establecer un año superior al 2010." }, Run(frm.SearchSimpleButton.PerformClick));
                }
            }
            finally { SqlHelper.ExecuteNonQuery("DELETE FROM dbo.UsuariosPermisos WHERE Login = 'admin'", Conn); }
        }

        /// <summary>
        /// Clears the ticks and adds the grid's own row objects whose UUID is listed; UUIDs not in
        /// the current grid are ignored.
        /// </summary>
        static void Check(xANC110012 frm, params string[] uuids)
        {
            var selection = Field<LORVAVEX.MINETRA.WinForms.Common.GridCheckBoxRowSelector>(frm, "TempGridCheckMarkSelection");
            selection.ClearSelection();
            foreach (var m in (IEnumerable<VeldeTix.EntityObjects.CLS_gMaestraInfo>)frm.ImportGrid2Control1.DataSource)
                if (uuids.Contains(m.uuid)) Field<ArrayList>(selection, "m_Selection").Add(m);
        }

        [Fact]
        public void AnabViewsTheXmlOfOneCheckedReceiptPrintsTheirFormatAndExportsTheGrid()
        {
            int agrupacion = Clasificacion("Xml " + s_Uuid, "Clientes");
            var day = new DateTime(Year, 7, 1);
            // withXml carries the file's XML, while without stores none.
            string withXml = Cfdi("Clientes", agrupacion, day, xml: File.ReadAllText(Path.Combine(DatabaseFixture.DataFolder, "cfdi40.xml"))), without = Cfdi("Clientes", agrupacion, day);
            using (var frm = Anab(7))
            {
                Rows(frm, agrupacion);
                var view = Field<DevExpress.XtraBars.BarButtonItem>(frm, "VerXMLbarButtonItem");
                Check(frm, withXml);
                // The viewer's file is there for the browser while it is open, and gone once it closes.
                string file = Path.Combine(Environment.CurrentDirectory, "A-" + IdOf(withXml) + ".xml");
                bool open = false;
                // use checks for the file while the viewer is open; after Run has closed it, the
                // file must be gone.
                Assert.Equal(new[] { "xANV100010:xANV100010" }, Run(view.PerformClick, close: typeof(xANV100010), use: f => open = File.Exists(file)));
                Assert.True(open);
                Assert.False(File.Exists(file));
                Check(frm, without);
                // A single checked receipt without XML is refused with one box.
                Assert.StartsWith("El registro seleccionado no contiene el XML.", Assert.Single(Run(view.PerformClick)));
                Check(frm, withXml, without);
                // Two checked receipts are refused for viewing.
                Assert.StartsWith("Solo debe seleccionar un xml para poder visualizarlo.", Assert.Single(Run(view.PerformClick)));

                Check(frm, withXml, without);
                // One second back, so a PDF stamped within the current second still counts as new.
                var start = DateTime.Now.AddSeconds(-1);
                Assert.StartsWith("El reporte se generó en ", Assert.Single(Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "VerPrintFormatBarButtonItem").PerformClick)));
                // The print format report gets both NUM_DOC values, comma-separated, as its first
                // parameter.
                Assert.Contains(string.Format("Parameter #0 = {0},{1}", IdOf(withXml), IdOf(without)), File.ReadAllText(NewPdf(start)));

                string exported = Assert.Single(Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "ExportExcelbarButtonItem").PerformClick));
                Assert.StartsWith("Se exportó el archivo ", exported);
                // The path follows the message prefix; "PK" is the zip signature that starts an
                // xlsx file.
                Assert.Equal("PK", Encoding.ASCII.GetString(File.ReadAllBytes(exported.Substring("Se exportó el archivo ".Length).Trim()), 0, 2));
            }
        }

        [Fact]
        public void AnabGroupsTheCheckedReceiptsAndShowsTheGroup()
        {
            int agrupacion = Clasificacion("Grupo " + s_Uuid, "Clientes");
            var day = new DateTime(Year, 8, 1);
            // Three CFDI in one class, of which only a and b are checked.
            string a = Cfdi("Clientes", agrupacion, day), b = Cfdi("Clientes", agrupacion, day), c = Cfdi("Clientes", agrupacion, day);
            using (var frm = Anab(8))
            {
                Rows(frm, agrupacion);
                Check(frm, a, b);
                var seen = Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "CrearGrupoBarButtonItem").PerformClick, close: typeof(Forms.Grupos.xANC300010), use: f =>
                {
                    ((Forms.Grupos.xANC300010)f).NombreTextEdit.Text = "Auditoría " + a;
                    Call(f, "AceptSimpleButton_Click");
                });
                // The dialog caption carries month and year, e.g. "8/2019", and a success box
                // follows the accept.
                Assert.Equal(new[] { "xANC300010:Crear Grupo SAT (8/" + Year + ")", "El Grupo ha sido creado correctamente." }, seen);

                DataTable grupo = null;
                Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "VerGruposBarButtonItem").PerformClick, close: typeof(Forms.Grupos.xANC290010), use: f =>
                {
                    Field<DevExpress.XtraEditors.SpinEdit>(f, "AnioSpinEdit").EditValue = Year;
                    // Index 7 is August, the month the group was created in.
                    Field<DevExpress.XtraEditors.ComboBoxEdit>(f, "MonthComboBoxEdit").SelectedIndex = 7;
                    Call(f, "SearchSimpleButton_Click");
                    // CopyToDataTable throws when no row has the name, so a missing group fails
                    // inside use.
                    grupo = ((DataTable)Field<DevExpress.XtraGrid.GridControl>(f, "GridControl1").DataSource).Select("Nombre = 'Auditoría " + a + "'").CopyToDataTable();
                });
                // a sorts before b because both share the process prefix and a's zero-padded
                // counter is smaller.
                Assert.Equal(new[] { a, b }, grupo.Rows.Cast<DataRow>().Select(r => r["UUID"].ToString()).OrderBy(x => x));
            }
        }

        [Fact]
        public void AnabMovesTheCheckedReceiptsToTheChosenClassification()
        {
            int from = Clasificacion("Origen " + s_Uuid, "Clientes"), to = Clasificacion("Destino " + s_Uuid, "Clientes");
            var day = new DateTime(Year, 9, 1);
            string moved = Cfdi("Clientes", from, day), kept = Cfdi("Clientes", from, day);
            using (var frm = Anab(9))
            {
                Rows(frm, from);
                Check(frm, moved);
                // The dialog gets the target id in its lookup and is accepted; Run records only
                // the dialog.
                Assert.Equal(new[] { "xANC140010:Asignar Agrupación" }, Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "AgrupacionBarButtonItem").PerformClick,
                    close: typeof(xANC140010), use: f => { Field<DevExpress.XtraEditors.LookUpEdit>(f, "AgrupacionLookUpEdit").EditValue = to; Call(f, "AceptSimpleButton_Click"); }));
                // Only the checked receipt moves; its sibling keeps its original classification.
                Assert.Equal(to, AgrupacionOf(moved));
                Assert.Equal(from, AgrupacionOf(kept));
            }
        }

        [Fact]
        public void AnabMovesTheCheckedReceiptsToTheChosenMonthAndYear()
        {
            int agrupacion = Clasificacion("Mes " + s_Uuid, "Clientes");
            var day = new DateTime(Year, 12, 1);
            string moved = Cfdi("Clientes", agrupacion, day), kept = Cfdi("Clientes", agrupacion, day);
            using (var frm = Anab(12))
            {
                Rows(frm, agrupacion);
                Check(frm, moved);
                // The move first asks for confirmation, answered Yes, then opens the month and
                // year dialog.
                Assert.Equal(new[] { "Confirma que desea mover los registros seleccionados a otro ejercicio?", "xANC150010:Seleccionar Mes y Año" },
                    Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "CambiarañoBarButtonItem").PerformClick, DialogResult.Yes, typeof(xANC150010), f =>
                    {
                        // Index 0 is January and the year is Year + 1, so the target is January
                        // 2020.
                        Field<DevExpress.XtraEditors.ComboBoxEdit>(f, "MonthComboBoxEdit").SelectedIndex = 0;
                        Field<DevExpress.XtraEditors.SpinEdit>(f, "AnioSpinEdit").EditValue = Year + 1;
                        Call(f, "AceptSimpleButton_Click");
                    }));
                // Waits for the refresh the move starts before the form is disposed.
                Idle(frm);
            }
            // Gives month name and year, e.g. "Enero 2020".
            string Period(string uuid) => BatchTests.Sql("SELECT MesSAT + ' ' + CAST(AnioSAT AS VARCHAR(4)) FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", uuid).ToString();
            Assert.Equal("Enero " + (Year + 1), Period(moved));
            Assert.Equal("Diciembre " + Year, Period(kept));
        }

        [Fact]
        public void AnabValidatesTheCheckedReceiptsAgainstTheSat()
        {
            int agrupacion = Clasificacion("SAT " + s_Uuid, "Clientes");
            var day = new DateTime(Year, 11, 1);
            string xml = File.ReadAllText(Path.Combine(DatabaseFixture.DataFolder, "cfdi40.xml"));
            // The SAT knows cfdi40.xml by its bare UUID: the suffix "-1" of the stored one is dropped for the query.
            string known = Cfdi("Clientes", agrupacion, day, true, xml: xml, uuid: "9B8A7C6D-5E4F-4A3B-8C2D-1F0E9D8C7B6A-1", emisor: "EKU9003173C9", receptor: "XOJI740919U48");
            string unknown = Cfdi("Clientes", agrupacion, day, true, xml: xml);
            using (var frm = Anab(11))
            {
                // Both receipts are cancelled, so they stay hidden until cancelled ones are shown.
                Field<DevExpress.XtraBars.BarButtonItem>(frm, "ShowCancelledbarButtonItem").PerformClick();
                Idle(frm);
                Rows(frm, agrupacion);
                Check(frm, known, unknown);
                string seen = Assert.Single(Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "ValidarVsSATBarButtonItem").PerformClick));
                // Both count as cancelled in the system, none as cancelled in the SAT, and one is
                // not found there.
                Assert.StartsWith(string.Format("El proceso de validación ha finalizado, se encontraron: {0}0 comprobantes cancelados en SAT.{0}2 comprobantes cancelados en el Sistema.{0}1 comprobantes NO encontrados", Environment.NewLine), seen);
                Idle(frm);
            }
            var rows = SqlHelper.ExecuteDatatable("SELECT UUIDSAT, CanceladoSAT, InformacionSAT FROM gMaestraSAT WHERE UUIDSAT IN ('" + known + "', '" + unknown + "')", Conn).Rows.Cast<DataRow>()
                .ToDictionary(r => r[0].ToString(), r => Convert.ToBoolean(r[1]) + " " + r[2]);
            // The known receipt is marked as not cancelled and gets the SAT's answer.
            Assert.Equal("False Documento Válido", rows[known]);
            // The unknown one keeps its cancel flag and gets no information.
            Assert.Equal("True ", rows[unknown]);
        }

        [Fact]
        public void AnabPublishesAReportOnTheSelectedClassification()
        {
            int agrupacion = Clasificacion("Reportes " + s_Uuid, "Clientes");
            Cfdi("Clientes", agrupacion, new DateTime(Year, 10, 1));
            // Save returns the new report's id, used below as the lookup value.
            int report = new CLS_ReportBAL().Save(new CLS_ReportInfo { Name = "Resumen " + s_Uuid }, null);
            using (var frm = Anab(10))
            {
                Rows(frm, agrupacion);
                // The Reportes button must open the configuration screen, which Run closes
                // untouched.
                Assert.Equal(new[] { "xANC320010:Configuración de Reportes de las Agrupaciones SAT" }, Run(Field<DevExpress.XtraBars.BarButtonItem>(frm, "ReportesBarButtonItem").PerformClick, close: typeof(Forms.Clasificaciones.xANC320010)));
            }
            // A second instance is opened directly on the test's classification to add a button to
            // it.
            using (var cls = new Forms.Clasificaciones.xANC320010 { AgrupacionId = agrupacion, GroupName = "Reportes", _ProgramName = "AuditaNET" })
            {
                cls.Show();
                var seen = Run(Field<DevExpress.XtraBars.BarButtonItem>(cls, "AddReportBarButtonItem").PerformClick, close: typeof(Forms.Clasificaciones.xANC330010), use: f =>
                {
                    var dialog = (Forms.Clasificaciones.xANC330010)f;
                    dialog.ReportLookUpEdit.EditValue = report;
                    dialog.ButtonNameTextEdit.Text = "Resumen del mes";
                    Call(f, "AceptSimpleButton_Click");
                });
                // Other boxes may come first; only the last text is checked.
                Assert.Equal("Reporte guardado correctamente.", seen.Last());
                var button = Assert.Single((IEnumerable<LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ButtonInfo>)cls.ReportesGridControl.DataSource);
                Assert.Equal("Resumen del mes", button.Prompt);
                // The button keeps the report id as text in OptionTypeId.
                Assert.Equal(report.ToString(), button.OptionTypeId);
            }
        }

        /// <summary>
        /// Single throws on no match and on several, so each caller needs exactly one report PDF
        /// written since the given time.
        /// </summary>
        static string NewPdf(DateTime since, string report = "GetComprobantesSAT") =>
            new DirectoryInfo(Path.GetTempPath()).GetFiles(report + "_*.pdf").Where(f => f.LastWriteTime >= since).Select(f => f.FullName).Single();

        [Fact]
        public void VerPagoPrintsTheReceiptsOfTheUuidsInOneReport()
        {
            BatchTests.Import("cfdi40.xml", "cfdi33.xml");
            string a = BatchTests.Uuid40, b = BatchTests.Uuid33;
            var option = new CLS_MenuOptions("VERPAGO");
            // Both UUIDs go in one parameter, comma-separated, so they are printed in one report.
            option.ParameterList.Add(a + "," + b);
            var start = DateTime.Now.AddSeconds(-1);
            Run(() => option.PerformOption());
            // The report's first parameter lists both NUM_DOC values in the order the UUIDs were
            // given.
            Assert.Contains(string.Format("Parameter #0 = {0},{1}", IdOf(a), IdOf(b)), File.ReadAllText(NewPdf(start)));
        }

        [Fact]
        public void VerPagoStopsAtAnUnknownUuidAndPrintsPayrollReceiptsWithTheirReport()
        {
            var option = new CLS_MenuOptions("VERPAGO");
            // A UUID that is not imported makes the job stop with one box.
            option.ParameterList.Add("00000000-0000-0000-0000-000000000000");
            Assert.StartsWith("El comprobante relacionado no está importado", Assert.Single(Run(() => option.PerformOption())));

            // A new option, so the earlier parameter is not sent again.
            option = new CLS_MenuOptions("VERPAGO");
            // An egreso receipt of the payroll origin, printed below with the GetRecibosSAT
            // report.
            string recibo = Cfdi("Recibos de Nómina", 0, new DateTime(Year, 4, 3), tipo: "egreso");
            option.ParameterList.Add(recibo);
            var start = DateTime.Now.AddSeconds(-1);
            Run(() => option.PerformOption());
            Assert.Contains("Parameter #0 = " + IdOf(recibo), File.ReadAllText(NewPdf(start, "GetRecibosSAT")));
        }
    }
}
