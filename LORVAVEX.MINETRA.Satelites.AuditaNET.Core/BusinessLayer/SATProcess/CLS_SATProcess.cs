/*
 * Drives a WinForms WebBrowser through the tax portal's CFDI query pages to find documents and
 * record them for download, import or status updates. A caller fills GeneralConfig and
 * CurrentSettings and creates the static DataTables with the Verify* methods. It then seeds date
 * ranges with SetInitialsRanksInvoice or SetInitialsRanksReceived. NextRankInvoice and
 * NextRankReceived take the newest pending range, fill the search form, click search and busy-wait
 * under a WinForms timer while pumping messages with DoEvents. An empty result closes the range, a
 * result showing the limit panel splits it in two, and any other result is scraped into DataTables
 * and saved through CLS_SATProcess_DAL or kept as metadata. All progress lives in static
 * properties that every instance shares.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using LORVAVEX.PROCNASA;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes;
using DevExpress.XtraEditors;
using System.Threading;
using CFDlib;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    /// <summary>
    /// Static state and helpers sit beside instance methods that drive the browser. The instance
    /// methods read and write the same static properties, so any instance sees the state left by
    /// the last search.
    /// </summary>
    public class CLS_SATProcess
    {
        #region Constants

        /// <summary>
        /// Absolute addresses of the portal pages the browser is sent to. LogoutLink is a relative
        /// path rather than a full address.
        /// </summary>
        public class SATLinks
        {
            public const string MainPage = "https://portalcfdi.facturaelectronica.sat.gob.mx/";
            public const string FIELPage = "https://cfdiau.sat.gob.mx/nidp/app/login?id=SATx509Custom";
            /// <summary>
            /// NextRankInvoice and NextUUIDInvoice navigate here when the click counter reaches
            /// LimitAttempts or a wait times out.
            /// </summary>
            public const string InvoicePage = "https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaEmisor.aspx/";
            /// <summary>
            /// NextRankReceived and NextUUIDReceived navigate here on the click limit or a timeout.
            /// </summary>
            public const string ReceivedPage = "https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaReceptor.aspx/";
            public const string LogoutPartPage = "https://cfdiau.sat.gob.mx/nidp/lofc.jsp";
            public const string LoginPartPage = "https://cfdiau.sat.gob.mx/nidp/wsfed/ep?id=SATUPCFDiCon";
            public const string LogoutLink = "/logout.aspx?salir=y";
        }

        /// <summary>
        /// Names of the in-memory DataTable columns. Each constant is used both to create a column
        /// and inside DataTable.Select filter strings, so renaming one changes the schema and every
        /// filter that names it.
        /// </summary>
        public class ColumnNames
        {
            /// <summary>
            /// Schema for CFDITypeSelected: one row per CFDIType queued for searching, keyed by Id,
            /// with Finished marking the types already done.
            /// </summary>
            public class CFDITypeSelected
            {
                public const string Id = "Id";
                public const string Finished = "Finished";
            }

            /// <summary>
            /// Schema for AllRanks, where each row is one date range to search.
            /// </summary>
            public class Ranks
            {
                public const string Id = "Id";
                public const string InitialDate = "InitialDate";
                public const string FinalDate = "FinalDate";
                public const string CFDIType = "CFDIType";
                /// <summary>
                /// ParentId holds the Id of the range that was split to produce this row, and 0 for
                /// ranks seeded directly or queued as a whole month.
                /// </summary>
                public const string ParentId = "ParentId";
                public const string Processed = "Processed";
                /// <summary>
                /// CanDownload is DBNull until the rank is searched. After that it is true only
                /// when the rank's results were scraped.
                /// </summary>
                public const string CanDownload = "CanDownload";
            }

            /// <summary>
            /// Rows scraped from one result page and passed to CLS_SATProcess_DAL.InsertCFDI.
            /// </summary>
            public class SATProcessCFDI
            {
                public const string SessionId = "SessionId";
                public const string UUID = "UUID";
                public const string CFDIType = "CFDIType";
                public const string URL = "URL";
                /// <summary>
                /// Downloaded and Imported start at 0 when scraped. Cancelled holds 1 or 0.
                /// </summary>
                public const string Downloaded = "Downloaded";
                public const string Imported = "Imported";
                public const string Cancelled = "Cancelled";
                public const string DateCancellation = "DateCancellation";
            }

            /// <summary>
            /// Cancelled documents scraped from the result table, passed to InsertCANC or
            /// SetStatusByUUID depending on the search mode.
            /// </summary>
            public class SATProcessCANC
            {
                public const string SessionId = "SessionId";
                public const string UUID = "UUID";
                public const string EmisorRFC = "EmisorRFC";
                public const string EmisorRS = "EmisorRS";
                public const string ReceptorRFC = "ReceptorRFC";
                public const string ReceptorRS = "ReceptorRS";
                public const string FechaEmision = "FechaEmision";
                public const string FechaTimbrado = "FechaTimbrado";
                public const string Total = "Total";
                public const string TipoComprobante = "TipoComprobante";
                public const string FechaCancelacion = "FechaCancelacion";
            }

            /// <summary>
            /// Whole months of the received range that may be searched in a single request. Checked
            /// marks a month that has already been tried.
            /// </summary>
            public class MonthsReceived
            {
                public const string StartMonth = "StartMonth";
                public const string EndMonth = "EndMonth";
                public const string Checked = "Checked";
            }

            /// <summary>
            /// Value and display-text pairs behind the complement combo.
            /// </summary>
            public class Complements
            {
                public const string Value = "Value";
                public const string Text = "Text";
            }

            /// <summary>
            /// Queue of RFCs to search, one row per RFC and CFDIType. IsProcessed flags the ones
            /// already searched.
            /// </summary>
            public class RFCs
            {
                public const string Id = "Id";
                public const string RFC = "RFC";
                public const string RFCType = "RFCType";
                public const string IsProcessed = "IsProcessed";
            }

            /// <summary>
            /// Queue of single UUIDs to search, with the same shape as the RFC queue.
            /// </summary>
            public class UUIDs
            {
                public const string Id = "Id";
                public const string UUID = "UUID";
                public const string UUIDType = "UUIDType";
                public const string IsProcessed = "IsProcessed";
            }

            /// <summary>
            /// Result-table fields kept instead of downloaded files when IsMetadata is set.
            /// GetMaestraFromMetadata reads them back.
            /// </summary>
            public class Metadata
            {
                public const string UUID = "UUID";
                public const string RFCEmisor = "RFCEmisor";
                public const string RazonSocialEmisor = "RazonSocialEmisor";
                public const string RFCReceptor = "RFCReceptor";
                public const string RazonSocialReceptor = "RazonSocialReceptor";
                public const string FechaEmision = "FechaEmision";
                public const string FechaCertificacion = "FechaCertificacion";
                public const string TipoComprobante = "TipoComprobante";
                public const string Total = "Total";
                public const string Vigente = "Vigente";
                public const string FechaCancelacion = "FechaCancelacion";
            }

            /// <summary>
            /// Rows that LoadCANCEnProceso keeps from the result table.
            /// </summary>
            public class CANCEnProceso
            {
                public const string UUID = "UUID";
                public const string EmisorRFC = "EmisorRFC";
                public const string ReceptorRFC = "ReceptorRFC";
                public const string Total = "Total";
                public const string TipoComprobante = "TipoComprobante";
            }
        }

        /// <summary>
        /// Element ids on the portal's query pages, looked up with GetElementById. When a page
        /// lacks an id, the lookup returns null and the chained SetAttribute, InvokeMember or
        /// InnerText call throws NullReferenceException.
        /// </summary>
        public class ControlNamesSAT
        {
            /// <summary>
            /// Ids on the issued-documents query page. Its start and end dates are typed as text
            /// into two calendar boxes, and hours, minutes and seconds go into separate dropdown
            /// values.
            /// </summary>
            public class Invoice
            {
                public const string UUIDCtrl = "ctl00_MainContent_TxtUUID";
                public const string FolioCtrl = "ctl00_MainContent_RdoFolioFiscal";
                public const string DateCtrl = "ctl00_MainContent_RdoFechas";
                public const string RFCCtrl = "ctl00_MainContent_TxtRfcReceptor";
                /// <summary>
                /// The calendar text boxes receive dates formatted dd/MM/yyyy from NextRankInvoice.
                /// </summary>
                public const string InitialDateCtrl = "ctl00_MainContent_CldFechaInicial2_Calendario_text";
                public const string FinalDateCtrl = "ctl00_MainContent_CldFechaFinal2_Calendario_text";
                public const string SearchCtrl = "ctl00_MainContent_BtnBusqueda";
                public const string ProgressCtrl = "ctl00_MainContent_UpdateProgress1";
                /// <summary>
                /// These dropdowns receive unpadded numbers, for example "8" for 08 hours.
                /// </summary>
                public const string InitialHourCtrl = "ctl00_MainContent_CldFechaInicial2_DdlHora";
                public const string InitialMinuteCtrl = "ctl00_MainContent_CldFechaInicial2_DdlMinuto";
                public const string InitialSecondCtrl = "ctl00_MainContent_CldFechaInicial2_DdlSegundo";
                public const string FinalHourCtrl = "ctl00_MainContent_CldFechaFinal2_DdlHora";
                public const string FinalMinuteCtrl = "ctl00_MainContent_CldFechaFinal2_DdlMinuto";
                public const string FinalSecondCtrl = "ctl00_MainContent_CldFechaFinal2_DdlSegundo";
                public const string NoResultsCtrl = "ctl00_MainContent_PnlNoResultados";
                public const string SiResultCtrl = "ctl00_MainContent_PnlResultados";
                public const string ComplementCtrl = "ddlComplementos";
                public const string LimitPanelCtrl = "ctl00_MainContent_PnlLimiteRegistros";
                public const string ResultTableCtrl = "ctl00_MainContent_tblResult";
                public const string StatusCtrl = "ctl00_MainContent_DdlEstadoComprobante";
                public const string StatusCurrentCtrl = "ddlVigente";
            }

            /// <summary>
            /// Ids on the received-documents query page. It picks one year, month and optional day
            /// from dropdowns, plus separate start and end time dropdowns for that day.
            /// </summary>
            public class Received
            {
                public const string UUIDCtrl = "ctl00_MainContent_TxtUUID";
                public const string FolioCtrl = "ctl00_MainContent_RdoFolioFiscal";
                public const string DateCtrl = "ctl00_MainContent_RdoFechas";
                public const string RFCCtrl = "ctl00_MainContent_TxtRfcReceptor";
                /// <summary>
                /// Unlike the other ids, the year dropdown id has no ctl00 prefix.
                /// </summary>
                public const string YearCtrl = "DdlAnio";
                public const string MonthCtrl = "ctl00_MainContent_CldFecha_DdlMes";
                /// <summary>
                /// An empty value here turns the search into a whole-month query, which
                /// NextRankReceived uses for month attempts.
                /// </summary>
                public const string DayCtrl = "ctl00_MainContent_CldFecha_DdlDia";
                public const string InitialHourCtrl = "ctl00_MainContent_CldFecha_DdlHora";
                public const string InitialMinuteCtrl = "ctl00_MainContent_CldFecha_DdlMinuto";
                public const string InitialSecondCtrl = "ctl00_MainContent_CldFecha_DdlSegundo";
                /// <summary>
                /// The end-time dropdowns apply to the same day chosen by the year, month and day
                /// controls.
                /// </summary>
                public const string FinalHourCtrl = "ctl00_MainContent_CldFecha_DdlHoraFin";
                public const string FinalMinuteCtrl = "ctl00_MainContent_CldFecha_DdlMinutoFin";
                public const string FinalSecondCtrl = "ctl00_MainContent_CldFecha_DdlSegundofin";
                public const string SearchCtrl = "ctl00_MainContent_BtnBusqueda";
                public const string ProgressCtrl = "ctl00_MainContent_UpdateProgress1";
                public const string NoResultsCtrl = "ctl00_MainContent_PnlNoResultados";
                public const string SiResultCtrl = "ctl00_MainContent_PnlResultados";
                public const string ComplementCtrl = "ddlComplementos";
                public const string LimitPanelCtrl = "ctl00_MainContent_PnlLimiteRegistros";
                public const string StatusCtrl = "ctl00_MainContent_DdlEstadoComprobante";
                public const string StatusCurrentCtrl = "ddlVigente";
            }
        }

        #endregion Constants

        #region Nested Types

        /// <summary>
        /// Position in the browser workflow, held in CurrentStep. Within this class, only
        /// GoToSelectByDate and IntoSelectCFDIType are assigned.
        /// </summary>
        public enum SATStep
        {
            Login,
            GoToSelectCFDIType,
            IntoSelectCFDIType,
            GoToSelectByDate,
            IntoSelectByDate,
            SearchFinished,
            SearchFailed,
            Quiet,
            OnlyRefresh,
            None,
            Logout
        }

        /// <summary>
        /// Two members share the value 4, so casting 4 back to this enum cannot tell them apart.
        /// </summary>
        public enum ProcessScreen
        {
            xANC210015 = 1,
            xANC210016 = 2,
            xANC390010 = 3,
            xANC400010 = 4,
            xANC400011 = 4,
        }

        /// <summary>
        /// Invoice (0) and Received (1) are stored as their numbers in every table's type column
        /// and in filter strings, so the member order must not change.
        /// </summary>
        public enum CFDIType
        {
            Invoice,
            Received
        }

        /// <summary>
        /// Bounds and type of the range being searched. A default Rank, whose Final is in year 1,
        /// is what GetLastRankToProcess returns when nothing is pending.
        /// </summary>
        public struct Rank
        {
            public DateTime Initial;
            public DateTime Final;
            public CFDIType CFDI;
            public int Amount;
        }

        #endregion Nested Types

        #region Fields

        /// <summary>
        /// Must be assigned before ranks are built or months checked. TryMonth, IntervalDays,
        /// PartDay1, PartDay2 and TipoFecha are read from it.
        /// </summary>
        public static EntityObjects.CLS_GeneralConfig_Info GeneralConfig;
        /// <summary>
        /// Number of search clicks after which the Next* methods stop searching, reset their
        /// counter and reload the query page instead.
        /// </summary>
        private const int LimitAttempts = 200;

        #endregion

        #region Public Static Properties

        /// <summary>
        /// All run state is static. It survives across instances and searches until a caller resets
        /// it, and the browser methods below read these values instead of taking them as arguments.
        /// </summary>
        public static string CurrentLink { get; set; }
        public static SATStep CurrentStep { get; set; }
        /// <summary>
        /// Decides which page's controls are filled and which tables scraped rows go to. The rank
        /// methods take the type as a parameter, but the scraping methods and the RFC and UUID
        /// queues read this property.
        /// </summary>
        public static CFDIType CurrentCFDIType { get; set; }
        public static string CurrentComplement { get; set; }
        /// <summary>
        /// CurrentInitialDate and CurrentFinalDate copy CurrentRank's bounds. They are used to fill
        /// the form, to split a range and to report progress.
        /// </summary>
        public static DateTime CurrentInitialDate { get; set; }
        public static DateTime CurrentFinalDate { get; set; }
        /// <summary>
        /// Set from GetLastRankToProcess at the start of each rank search.
        /// </summary>
        public static Rank CurrentRank { get; set; }
        /// <summary>
        /// The three running flags are set by the Launch* methods. BuildAndSaveCFDIs checks them,
        /// so each helper process is started only while its flag is still false.
        /// </summary>
        public static bool DownloadRunning { get; set; }
        public static bool ImportRunning { get; set; }
        public static bool ImportReceivedRunning { get; set; }
        /// <summary>
        /// Queue of CFDITypes to process; see AddCFDIType and GetNextType.
        /// </summary>
        public static DataTable CFDITypeSelected { get; set; }
        /// <summary>
        /// Every pending and processed date range of both types, keyed by Id.
        /// </summary>
        public static DataTable AllRanks { get; set; }
        public static DataTable MonthsOfReceived { get; set; }
        /// <summary>
        /// SATProcessCFDI and SATProcessCANC are emptied and refilled for each result page in
        /// normal mode.
        /// </summary>
        public static DataTable SATProcessCFDI { get; set; }
        public static DataTable SATProcessCANC { get; set; }
        public static DataTable AllComplements { get; set; }
        public static DataTable RFCs { get; set; }
        public static DataTable UUIDs { get; set; }
        public static DataTable CANCEnProceso { get; set; }
        public static CLS_SATProcess_Info CurrentSettings { get; set; }
        /// <summary>
        /// Cleared at the start of every NextRankInvoice call and set when a range's results are
        /// scraped.
        /// </summary>
        public static bool HasResultRanks { get; set; }
        /// <summary>
        /// TriedSearchMonth is set once the form has been sent with an empty day for a queued
        /// month. The next outcome then applies to that whole month.
        /// </summary>
        public static bool TriedSearchMonth { get; set; }
        public static bool TrySearchMonth { get; set; }
        /// <summary>
        /// Comma-terminated list of start times, formatted yyyy-MM-dd H:mm:ss, of invoice ranges
        /// that showed the limit panel while already one instant long. Times500Received holds the
        /// same for received ranges.
        /// </summary>
        public static string Times500Invoices { get; set; }
        public static string Times500Received { get; set; }
        /// <summary>
        /// Switches the search to the cancelled mode: the status dropdown gets "0", and
        /// BuildAndSaveCFDIs updates statuses instead of inserting new rows.
        /// </summary>
        public static bool SearchCancelled { get; set; }
        /// <summary>
        /// Sets both status dropdowns to "1". When SearchCancelled is also true, BuildAndSaveCFDIs
        /// collects rows into CANCEnProceso.
        /// </summary>
        public static bool SearchCancelledInProcess { get; set; }
        /// <summary>
        /// Pairs of UUID and raw cancellation-date text from the current invoice page, rebuilt for
        /// each page in cancelled mode.
        /// </summary>
        public static List<string[]> UUIDsCancelled { get; set; }
        /// <summary>
        /// Running totals over all ranges, added to in BuildAndSaveCFDIs. No method in this class
        /// resets them.
        /// </summary>
        public static int AmountUUIDsCancelled { get; set; }
        public static int AmountUUIDsInvoicesCancelled { get; set; }
        public static int AmountUUIDsReceivedCancelled { get; set; }
        /// <summary>
        /// Passed to the report process as 1 or 0 by LaunchReport.
        /// </summary>
        public static bool IsAutoImport { get; set; }
        /// <summary>
        /// Counts search clicks since the last reload, compared against LimitAttempts.
        /// NextRankInvoice and both UUID methods share NumClickSearch, and NextRankReceived uses
        /// NumClickSearchReceived.
        /// </summary>
        public static int NumClickSearch { get; set; }
        public static int NumClickSearchReceived { get; set; }
        /// <summary>
        /// Set to true when a Next* call reloaded the page because of the click limit or a timeout,
        /// and to false at the start of every call. Callers can use it to tell a reload from a
        /// finished pass.
        /// </summary>
        public static bool ExpiredNumClickSearch { get; set; }
        public static bool ExpiredNumClickSearchReceived { get; set; }
        /// <summary>
        /// When not empty, it is typed into the RFC box and progress refreshes are skipped. The
        /// UUID methods overwrite it with the UUID before scraping.
        /// </summary>
        public static string CurrentRFC { get; set; }
        public static string CurrentUUID { get; set; }
        /// <summary>
        /// Every UUID scraped so far in this process. LoadSATProcessCFDI skips rows already listed,
        /// so a document found by overlapping ranges or repeated searches is inserted once.
        /// </summary>
        public static List<string> AllUUIDs { get; set; }
        /// <summary>
        /// Source of AllRanks Ids. It is only ever incremented, so Ids stay unique even after
        /// ClearRanksProcessed removes rows.
        /// </summary>
        public static int RankCount { get; set; }
        //Metadata
        public static bool IsMetadata { get; set; }
        /// <summary>
        /// Filled by BuildMetadata when IsMetadata is true. Rows are appended across ranges and
        /// never cleared here.
        /// </summary>
        public static DataTable dtMetadata { get; set; }
        /// <summary>
        /// Its Rfc decides whether a metadata row is filed under clients or suppliers in
        /// GetMaestraFromMetadata.
        /// </summary>
        public static CLS_CompaniaInfo CompanyInfo { get; set; }
        /// <summary>
        /// Its Tag must already hold "total|done" in seconds before metadata progress is refreshed.
        /// RefreshProgressMetadata rewrites it as "total|done|label".
        /// </summary>
        public static ProgressBarControl ProgressMetadata { get; set; }
        /// <summary>
        /// While true, StartWait uses the one-minute timeout instead of three minutes. SelectByDate
        /// sets it around its wait.
        /// </summary>
        public static bool IsSelectingByDate { get; set; }

        /// <summary>
        /// Looks up a complement's value by its display text in AllComplements; the combo argument
        /// is not read. Texts are not unique: "Terceros" appears twice, and since the table has no
        /// key, Select returns rows in insertion order, so "32768" comes back.
        /// </summary>
        public static string GetValueFromCombo(ComboBoxEdit cmb, string Txt)
        {
            var rows = AllComplements.Select(string.Format("{0}='{1}'",
                ColumnNames.Complements.Text, Txt));

            // Returns "-1" when no row has that text, including when the text contains a quote
            // that breaks the filter match.
            if (rows != null && rows.Count() > 0)
                return rows[0][ColumnNames.Complements.Value].ToString();
            else
                return "-1";
        }

        /// <summary>
        /// Reverse lookup from a stored value to its display text, returning "-1" when the value is
        /// absent. Both "32768" and "65536" map back to "Terceros".
        /// </summary>
        public static string GetTextFromCombo(ComboBoxEdit cmb, string Value)
        {
            var rows = AllComplements.Select(string.Format("{0}='{1}'",
                ColumnNames.Complements.Value, Value));

            if (rows != null && rows.Count() > 0)
                return rows[0][ColumnNames.Complements.Text].ToString();
            else
                return "-1";
        }

        /// <summary>
        /// Builds the complement list and copies each display text into the combo's items. Rows are
        /// appended on every call, so a second call lists each complement twice in both the table
        /// and the combo.
        /// </summary>
        public static void VerifyComplementsTable(ComboBoxEdit cmb)
        {
            if (AllComplements == null)
                AllComplements = new DataTable("AllComplements");

            // Columns are created only on a table that has none, so an existing table keeps its
            // schema.
            if (AllComplements.Columns.Count == 0)
            {
                AllComplements.Columns.Add(new DataColumn(ColumnNames.Complements.Value, typeof(string)));
                AllComplements.Columns.Add(new DataColumn(ColumnNames.Complements.Text, typeof(string)));
            }

            // Values are stored as strings, and the filters above compare them as quoted text.
            AllComplements.Rows.Add("0", "No Aplica");
            AllComplements.Rows.Add("8", "Estándar");
            AllComplements.Rows.Add("4294967296", "Acreditamiento de IEPS");
            AllComplements.Rows.Add("8388608", "Aerolíneas");
            AllComplements.Rows.Add("1073741824", "Certificado de Destrucción");
            AllComplements.Rows.Add("17179869184", "Comercio Exterior");
            AllComplements.Rows.Add("274877906944", "Comercio Exterior 1.1");
            AllComplements.Rows.Add("4", "Compra Venta de Divisas");
            AllComplements.Rows.Add("16777216", "Consumo de Combustibles");
            AllComplements.Rows.Add("64", "Donatarias");
            AllComplements.Rows.Add("256", "Estado De Cuenta Bancario");
            AllComplements.Rows.Add("8589934592", "Estado de cuenta de combustibles de monederos electrónicos.");
            AllComplements.Rows.Add("68719476736", "INE 1.1");
            AllComplements.Rows.Add("1024", "Instituciones Educativas Privadas (Pago de colegiatura)");
            AllComplements.Rows.Add("4096", "Leyendas Fiscales");
            AllComplements.Rows.Add("524288", "Mis Cuentas");
            AllComplements.Rows.Add("67108864", "Notarios Públicos");
            AllComplements.Rows.Add("536870912", "Obras de artes y antigÜedades");
            AllComplements.Rows.Add("2048", "Otros Derechos e Impuestos");
            AllComplements.Rows.Add("4194304", "Pago en Especie");
            AllComplements.Rows.Add("8192", "Persona Física Integrante de Coordinado");
            AllComplements.Rows.Add("549755813888", "Recepción de Pagos");
            AllComplements.Rows.Add("128", "Recibo de donativo");
            AllComplements.Rows.Add("1048576", "Recibo de Pago de Salarios");
            AllComplements.Rows.Add("137438953472", "Recibo de Pago de Salarios 1.2");
            AllComplements.Rows.Add("32", "Sector de Ventas al Detalle (Detallista)");
            AllComplements.Rows.Add("268435456", "Servicios de construcción");
            AllComplements.Rows.Add("16384", "SPEI de Tercero a Tercero");
            AllComplements.Rows.Add("2147483648", "Sustitución y renovación vehicular");
            AllComplements.Rows.Add("32768", "Terceros");
            AllComplements.Rows.Add("65536", "Terceros");
            AllComplements.Rows.Add("16", "Turista o Pasajero Extranjero");
            AllComplements.Rows.Add("33554432", "Vales de Despensa");
            AllComplements.Rows.Add("134217728", "Vehículo Usado");
            AllComplements.Rows.Add("2097152", "Venta de Vehiculos");

            // Items hold only the display text. The matching value is recovered later through
            // GetValueFromCombo.
            foreach (DataRow cmbRow in AllComplements.Rows)
            {
                cmb.Properties.Items.Add(cmbRow[ColumnNames.Complements.Text]);
            }
        }

        /// <summary>
        /// Id is the primary key. Rows.Find in SetCFDITypeAsFinished needs it, and it makes
        /// Rows.Add throw ConstraintException when the same CFDIType is queued twice.
        /// </summary>
        private static void VerifyFindTypeColumns()
        {
            if (CFDITypeSelected == null)
                CFDITypeSelected = new DataTable("CFDITypeSelected");

            if (CFDITypeSelected.Columns.Count == 0)
            {
                CFDITypeSelected.Columns.Add(new DataColumn(ColumnNames.CFDITypeSelected.Id, typeof(int)));
                CFDITypeSelected.Columns.Add(new DataColumn(ColumnNames.CFDITypeSelected.Finished, typeof(bool)));
                CFDITypeSelected.PrimaryKey = new DataColumn[] { CFDITypeSelected.Columns[ColumnNames.CFDITypeSelected.Id] };
            }
        }

        /// <summary>
        /// Queues a type with Finished false, creating the table on first use. The enum is written
        /// into an int column as its numeric value.
        /// </summary>
        public static void AddCFDIType(CFDIType Id)
        {
            VerifyFindTypeColumns();

            DataRow row = CFDITypeSelected.NewRow();
            row[ColumnNames.CFDITypeSelected.Id] = Id;
            row[ColumnNames.CFDITypeSelected.Finished] = false;
            CFDITypeSelected.Rows.Add(row);
        }

        /// <summary>
        /// The type must already be queued: Find returns null otherwise and the following call
        /// throws. Find runs three times but resolves the same row each time.
        /// </summary>
        public static void SetCFDITypeAsFinished(CFDIType Id)
        {
            CFDITypeSelected.Rows.Find((int)Id).BeginEdit();
            CFDITypeSelected.Rows.Find((int)Id)[ColumnNames.CFDITypeSelected.Finished] = true;
            CFDITypeSelected.Rows.Find((int)Id).EndEdit();
        }

        /// <summary>
        /// True while any queued type is unfinished. Call it before GetNextType, which indexes the
        /// first match directly.
        /// </summary>
        public static bool CanFindCFDIType()
        {
            return CFDITypeSelected.Select(string.Format("{0}=false",
                ColumnNames.CFDITypeSelected.Finished)).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Returns the first unfinished type; with none left, [0] throws IndexOutOfRangeException.
        /// The table is keyed by Id, so Select returns rows in key order and Invoice (0) comes
        /// before Received (1) when both are pending.
        /// </summary>
        public static CFDIType GetNextType()
        {
            return (CFDIType)CFDITypeSelected.Select(string.Format("{0}=false",
                ColumnNames.CFDITypeSelected.Finished))[0][ColumnNames.CFDITypeSelected.Id];
        }

        /// <summary>
        /// Marks every queued type finished, which makes CanFindCFDIType return false.
        /// </summary>
        public static void SetAllCFDITypeAsFinished()
        {
            for (int i = 0; i < CFDITypeSelected.Rows.Count; i++)
            {
                CFDITypeSelected.Rows[i].BeginEdit();
                CFDITypeSelected.Rows[i][ColumnNames.CFDITypeSelected.Finished] = true;
                CFDITypeSelected.Rows[i].EndEdit();
            }
        }

        #endregion Public Static Methods

        #region VerifyTableColumns

        /// <summary>
        /// Creates AllRanks with Id as primary key. UpdateRank's Rows.Find and the newest-first
        /// order of GetLastRankToProcess both depend on that key.
        /// </summary>
        public static void VerifyRankColumns()
        {
            if (AllRanks == null)
                AllRanks = new DataTable("AllRanks");

            if (AllRanks.Columns.Count == 0)
            {
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.Id, typeof(int)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.InitialDate, typeof(DateTime)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.FinalDate, typeof(DateTime)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.CFDIType, typeof(int)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.ParentId, typeof(int)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.Processed, typeof(bool)));
                AllRanks.Columns.Add(new DataColumn(ColumnNames.Ranks.CanDownload, typeof(bool)));
                AllRanks.PrimaryKey = new DataColumn[] { AllRanks.Columns[ColumnNames.Ranks.Id] };
            }
        }

        /// <summary>
        /// Appends a pending range with Processed false and CanDownload DBNull, creating the table
        /// on first use.
        /// </summary>
        public static void AddRank(DateTime Initial, DateTime Final, CFDIType T, int ParentId)
        {
            VerifyRankColumns();

            DataRow row = AllRanks.NewRow();
            row[ColumnNames.Ranks.InitialDate] = Initial;
            row[ColumnNames.Ranks.FinalDate] = Final;
            row[ColumnNames.Ranks.CFDIType] = T;
            row[ColumnNames.Ranks.ParentId] = ParentId;
            row[ColumnNames.Ranks.Processed] = false;
            row[ColumnNames.Ranks.CanDownload] = DBNull.Value;
            // Ids come from RankCount+1, so each new rank has a higher Id than any before it,
            // including removed ones.
            row[ColumnNames.Ranks.Id] = RankCount + 1;

            AllRanks.Rows.Add(row);
            // Incremented only after Rows.Add succeeds, so a rejected row does not use up an Id.
            RankCount++;
        }

        /// <summary>
        /// Marks one rank processed and records whether it produced scraped results. The Id must
        /// exist: GetIdRank returns 0 when nothing matches, Find(0) returns null, and the indexer
        /// call then throws.
        /// </summary>
        public static void UpdateRank(int Id, bool CanDownload)
        {
            AllRanks.Rows.Find(Id).BeginEdit();
            AllRanks.Rows.Find(Id)[ColumnNames.Ranks.Processed] = true;
            AllRanks.Rows.Find(Id)[ColumnNames.Ranks.CanDownload] = CanDownload;
            AllRanks.Rows.Find(Id).EndEdit();
        }

        /// <summary>
        /// Marks processed every rank whose InitialDate falls in the given month, whichever
        /// CFDIType it has, so one month-wide search closes the month rank and every daily rank
        /// inside it.
        /// </summary>
        public static void UpdateRankByMonth(int yy, int mm, bool CanDownload)
        {
            DateTime InitialMonth = new DateTime(yy, mm, 1);
            // Last second of the month: for yy=2020 and mm=2 the window is 2020-02-01 00:00:00 to
            // 2020-02-29 23:59:59.
            DateTime EndMonth = InitialMonth.AddMonths(1).AddSeconds(-1);

            for (int i = 0; i < AllRanks.Rows.Count; i++)
            {
                DateTime InitialRank = Convert.ToDateTime(AllRanks.Rows[i][ColumnNames.Ranks.InitialDate]);

                // Only the start is compared, so a rank starting on the month's last day and
                // ending later is still closed.
                if (InitialRank >= InitialMonth && InitialRank <= EndMonth)
                {
                    AllRanks.Rows[i].BeginEdit();
                    AllRanks.Rows[i][ColumnNames.Ranks.Processed] = true;
                    AllRanks.Rows[i][ColumnNames.Ranks.CanDownload] = CanDownload;
                    AllRanks.Rows[i].EndEdit();
                }
            }
        }

        /// <summary>
        /// Finds a rank's Id from its exact bounds and type, returning 0 when no row matches. If
        /// two ranks share the same bounds, the one with the lowest Id is returned, because rows
        /// come back in key order.
        /// </summary>
        public static int GetIdRank(DateTime Initial, DateTime Final, CFDIType T)
        {
            int Id = 0;

            var String = string.Format("{0}='{1}' AND {2}='{3}' AND {4}={5}",
                ColumnNames.Ranks.InitialDate, Initial,
                ColumnNames.Ranks.FinalDate, Final,
                ColumnNames.Ranks.CFDIType, (int)T);

            var rows = AllRanks.Select(String);

            // Select returns an empty array rather than null when nothing matches, so the count
            // check is what yields 0.
            if (rows != null)
                if (rows.Count() > 0)
                    Id = (int)rows[0][ColumnNames.Ranks.Id];

            return Id;
        }

        /// <summary>
        /// Returns the pending rank of the given type with the highest Id, which is the one added
        /// most recently. After a split, the earlier half is added last, so the search goes
        /// depth-first into the earlier half. With nothing pending, the default Rank is returned,
        /// and callers treat its Final.Year of 1 as the stop signal.
        /// </summary>
        public static Rank GetLastRankToProcess(CFDIType T)
        {
            Rank rank = new Rank();

            // false is formatted as False, which the filter syntax accepts as a boolean literal.
            var String = string.Format("{0}={1} AND {2}={3}",
                    ColumnNames.Ranks.Processed, false,
                    ColumnNames.Ranks.CFDIType, (int)T);

            var rows = AllRanks.Select(String);

            if (rows != null && rows.Count() > 0)
            {
                // The last element is used because Select returns rows in ascending Id order.
                rank.Initial = (DateTime)rows[rows.Count() - 1][ColumnNames.Ranks.InitialDate];
                rank.Final = (DateTime)rows[rows.Count() - 1][ColumnNames.Ranks.FinalDate];
                rank.CFDI = (CFDIType)rows[rows.Count() - 1][ColumnNames.Ranks.CFDIType];
            }

            return rank;
        }

        /// <summary>
        /// Marks every pending rank of both types processed. GetLastRankToProcess then returns the
        /// empty Rank, which ends the Next* recursion.
        /// </summary>
        public static void SetAllRanksAsProcessed()
        {
            string sc = string.Format("{0}={1}",
                                    ColumnNames.Ranks.Processed, false);

            var dr = AllRanks.Select(sc);

            foreach (var row in dr)
            {
                row.BeginEdit();
                row[ColumnNames.Ranks.Processed] = true;
                row.EndEdit();
            }
        }

        /// <summary>
        /// Removes the processed ranks of one type and keeps the pending ones, so after a reload
        /// AllRanks holds only the work still to do. RankCount is not touched, so new Ids keep
        /// rising.
        /// </summary>
        public static void ClearRanksProcessed(CFDIType T)
        {
            List<DataRow> DeletedRows = new List<DataRow>();

            foreach (DataRow dr in AllRanks.Rows)
                if ((int)dr[ColumnNames.Ranks.CFDIType] == (int)T && (bool)dr[ColumnNames.Ranks.Processed])
                    DeletedRows.Add(dr);

            // Rows are removed in a second loop because removing them while enumerating
            // AllRanks.Rows would throw InvalidOperationException.
            foreach (DataRow dr in DeletedRows)
                AllRanks.Rows.Remove(dr);
        }

        #endregion VerifyTableColumns

        #region VerifyMonthColumns

        /// <summary>
        /// MonthsOfReceived has no key. Rows are found only by their exact start and end times.
        /// </summary>
        public static void VerifyMonthColumns()
        {
            if (MonthsOfReceived == null)
                MonthsOfReceived = new DataTable("MonthsOfReceived");

            if (MonthsOfReceived.Columns.Count == 0)
            {
                MonthsOfReceived.Columns.Add(new DataColumn(ColumnNames.MonthsReceived.StartMonth, typeof(DateTime)));
                MonthsOfReceived.Columns.Add(new DataColumn(ColumnNames.MonthsReceived.EndMonth, typeof(DateTime)));
                MonthsOfReceived.Columns.Add(new DataColumn(ColumnNames.MonthsReceived.Checked, typeof(bool)));
            }
        }

        /// <summary>
        /// Registers a whole month that NextRankReceived may try in one search, with Checked false,
        /// creating the table on first use.
        /// </summary>
        public static void AddMonthReceived(DateTime i, DateTime f)
        {
            VerifyMonthColumns();

            DataRow row = MonthsOfReceived.NewRow();
            row[ColumnNames.MonthsReceived.StartMonth] = i;
            row[ColumnNames.MonthsReceived.EndMonth] = f;
            row[ColumnNames.MonthsReceived.Checked] = false;
            MonthsOfReceived.Rows.Add(row);
        }

        /// <summary>
        /// Marks the month starting at i as tried, so CanSearchMonth stops returning true for it. A
        /// row is found only if its start equals i exactly, time of day included.
        /// </summary>
        public static void CheckMonth(DateTime i)
        {
            int Days = DateTime.DaysInMonth(i.Year, i.Month);
            DateTime e = new DateTime(i.Year, i.Month, Days);
            e = e.AddDays(1).AddSeconds(-1);

            // For i = 2020-02-01 00:00:00 the end is 2020-02-29 23:59:59, matching the end stored
            // by SetInitialsRanksReceived for February.
            var rows = MonthsOfReceived.Select(string.Format("{0}='{1}' AND {2}='{3}'",
                   ColumnNames.MonthsReceived.StartMonth, i,
                   ColumnNames.MonthsReceived.EndMonth, e));

            if (rows != null && rows.Count() > 0)
            {
                rows[0].BeginEdit();
                rows[0][ColumnNames.MonthsReceived.Checked] = true;
                rows[0].EndEdit();
            }
        }

        /// <summary>
        /// True only when month searching is enabled, the table exists and has rows, and an
        /// unchecked row starts exactly at initial and ends at the last second of that month. Ranks
        /// are searched earliest first, so this fires when the first day of a registered month
        /// comes up.
        /// </summary>
        public static bool CanSearchMonth(DateTime initial)
        {
            // GeneralConfig must be set before this point, or the property read throws.
            if (!GeneralConfig.TryMonth)
                return false;

            if (MonthsOfReceived == null)
                return false;

            if (MonthsOfReceived.Rows.Count == 0)
                return false;

            int Days = DateTime.DaysInMonth(initial.Year, initial.Month);
            DateTime e = new DateTime(initial.Year, initial.Month, Days);
            // Adding a day to midnight of the last day and stepping back one second gives 23:59:59
            // on that day.
            e = e.AddDays(1).AddSeconds(-1);

            var String = string.Format("{0}='{1}' AND {2}='{3}' AND {4}={5}",
                ColumnNames.MonthsReceived.StartMonth, initial,
                ColumnNames.MonthsReceived.EndMonth, e,
                ColumnNames.MonthsReceived.Checked, false);

            var rows = MonthsOfReceived.Select(String);

            if (rows != null && rows.Count() > 0)
                return true;
            else
                return false;
        }

        #endregion VerifyMonthColumns

        #region VerifyProcessColumns

        /// <summary>
        /// Must exist before the first normal-mode scrape. BuildAndSaveCFDIs clears its rows
        /// without creating the table.
        /// </summary>
        public static void VerifySATProcessCFDIColumns()
        {
            if (SATProcessCFDI == null)
                SATProcessCFDI = new DataTable("SATProcessCFDI");

            if (SATProcessCFDI.Columns.Count == 0)
            {
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.SessionId, typeof(int)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.UUID, typeof(string)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.URL, typeof(string)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.CFDIType, typeof(int)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.Downloaded, typeof(int)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.Imported, typeof(int)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.Cancelled, typeof(int)));
                SATProcessCFDI.Columns.Add(new DataColumn(ColumnNames.SATProcessCFDI.DateCancellation, typeof(DateTime)));
            }
        }

        /// <summary>
        /// Like SATProcessCFDI, this table must be created before BuildAndSaveCFDIs clears it.
        /// </summary>
        public static void VerifySATProcessCANCColumns()
        {
            if (SATProcessCANC == null)
                SATProcessCANC = new DataTable("SATProcessCANC");

            if (SATProcessCANC.Columns.Count == 0)
            {
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.SessionId, typeof(int)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.UUID, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.EmisorRFC, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.EmisorRS, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.ReceptorRFC, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.ReceptorRS, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.FechaEmision, typeof(DateTime)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.FechaTimbrado, typeof(DateTime)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.Total, typeof(decimal)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.TipoComprobante, typeof(string)));
                SATProcessCANC.Columns.Add(new DataColumn(ColumnNames.SATProcessCANC.FechaCancelacion, typeof(DateTime)));
            }
        }

        /// <summary>
        /// Vigente is typed bool. BuildMetadata writes 1 or 0, and the typed column stores them as
        /// true or false. The date and Total columns likewise convert the cell text assigned to
        /// them.
        /// </summary>
        public static void VerifyMetadataColumns()
        {
            if (dtMetadata == null)
                dtMetadata = new DataTable("Metadata");

            if (dtMetadata.Columns.Count == 0)
            {
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.UUID, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.RFCEmisor, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.RazonSocialEmisor, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.RFCReceptor, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.RazonSocialReceptor, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.FechaEmision, typeof(DateTime)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.FechaCertificacion, typeof(DateTime)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.TipoComprobante, typeof(string)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.Total, typeof(decimal)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.Vigente, typeof(bool)));
                dtMetadata.Columns.Add(new DataColumn(ColumnNames.Metadata.FechaCancelacion, typeof(DateTime)));
            }
        }

        /// <summary>
        /// Collects rows from LoadCANCEnProceso across every range searched in that mode.
        /// </summary>
        public static void VerifyCANCEnProcesoColumns()
        {
            if (CANCEnProceso == null)
                CANCEnProceso = new DataTable("CANCEnProceso");

            if (CANCEnProceso.Columns.Count == 0)
            {
                CANCEnProceso.Columns.Add(new DataColumn(ColumnNames.CANCEnProceso.UUID, typeof(string)));
                CANCEnProceso.Columns.Add(new DataColumn(ColumnNames.CANCEnProceso.EmisorRFC, typeof(string)));
                CANCEnProceso.Columns.Add(new DataColumn(ColumnNames.CANCEnProceso.ReceptorRFC, typeof(string)));
                CANCEnProceso.Columns.Add(new DataColumn(ColumnNames.CANCEnProceso.Total, typeof(decimal)));
                // TipoComprobante holds the CFDIType number here, not the text shown on the page.
                CANCEnProceso.Columns.Add(new DataColumn(ColumnNames.CANCEnProceso.TipoComprobante, typeof(int)));
            }
        }

        #endregion VerifyProcessColumns

        #region BrowserProcessInvoices

        /// <summary>
        /// The static methods take the browser as a parameter with the same name and do not read
        /// this property.
        /// </summary>
        public WebBrowser SATWebBrowser { get; set; }

        /// <summary>
        /// Switches the query page to search-by-date mode. It waits, with the one-minute timeout,
        /// until the RFC box is present and its disabled attribute is not "disabled". It returns a
        /// message on timeout and an empty string on success.
        /// </summary>
        public static string SelectByDate(WebBrowser SATWebBrowser)
        {
            CurrentStep = SATStep.GoToSelectByDate;

            if (CurrentCFDIType == CFDIType.Invoice)
            {
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.DateCtrl).InvokeMember("Click");

                // Espera la Carga de la Pagina           
                IsSelectingByDate = true;
                // IsSelectingByDate must be true before StartWait, because StartWait picks the
                // interval from it.
                StartWait();
                // The loop spins on DoEvents so the page and the WinForms timer can run on this
                // thread. TimeOutExpired is set only by the timer's Tick, and the Tick needs that
                // message pumping.
                while (true)
                {
                    if (TimeOutExpired)
                        return "Tiempo de Espera Expirado.";

                    Application.DoEvents();
                    HtmlElement El = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.RFCCtrl);

                    // GetAttribute returns the attribute's text, so the loop ends once the element
                    // exists and its disabled value differs from "disabled".
                    if (El != null && !string.Equals(El.GetAttribute("disabled"), "disabled"))                    
                        break;
                    
                }
                EndWait();
                IsSelectingByDate = false;
            }
            else if (CurrentCFDIType == CFDIType.Received)
            {
                // The received branch polls the same RFC box id, which both pages declare.
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.DateCtrl).InvokeMember("Click");

                // Espera la Carga de la Pagina           
                IsSelectingByDate = true;
                StartWait();
                while (true)
                {
                    if (TimeOutExpired)
                        return "Tiempo de Espera Expirado.";

                    Application.DoEvents();
                    HtmlElement El = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.RFCCtrl);

                    if (El != null && !string.Equals(El.GetAttribute("disabled"), "disabled"))
                        break;

                }
                EndWait();
                IsSelectingByDate = false;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches the newest pending invoice range and recurses until none is left or the page
        /// has to be reloaded. An empty result closes the range. A limit result closes it and
        /// queues its two halves. Any other result is scraped. A reload returns without recursing
        /// and leaves the pending ranks for a later call.
        /// </summary>
        public void NextRankInvoice(WebBrowser SATWebBrowser, CLS_SATProgress SATProgress)
        {
            // Reset at the start of every call, including the final call that finds no pending
            // rank.
            HasResultRanks = false;
            CurrentRank = GetLastRankToProcess(CFDIType.Invoice);

            // A default Rank means no invoice range is pending.
            if (CurrentRank.Final.Year == 1)
                return;

            CurrentInitialDate = CurrentRank.Initial;
            CurrentFinalDate = CurrentRank.Final;
            // Rank does not carry its Id, so the Id is looked up again from the bounds.
            int Id = GetIdRank(CurrentInitialDate, CurrentFinalDate, CFDIType.Invoice);

            // Ejecuta Busqueda
            ExpiredNumClickSearch = false;
            // At the click limit, no search is sent. Processed ranks are dropped, the counter
            // restarts and the page is reloaded, leaving the pending ranks for the next pass.
            if (NumClickSearch == LimitAttempts)
            {
                ClearRanksProcessed(CFDIType.Invoice);
                NumClickSearch = 0;
                ExpiredNumClickSearch = true;
                CurrentStep = SATStep.IntoSelectCFDIType;
                SATWebBrowser.Navigate(SATLinks.InvoicePage);
            }
            else
            {
                // Counted before the click, so the limit applies to searches actually sent.
                NumClickSearch++;

                // Seleccionando Fecha Inicial
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.InitialDateCtrl)
                    .InnerText = CurrentInitialDate.ToString("dd/MM/yyyy");
                // Time parts are written unpadded from CurrentInitialDate: for 08:05:00 the
                // dropdowns get "8", "5" and "0". The end time is written the same way from
                // CurrentFinalDate.
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.InitialHourCtrl)
                    .SetAttribute("value", CurrentInitialDate.Hour.ToString());
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.InitialMinuteCtrl)
                    .SetAttribute("value", CurrentInitialDate.Minute.ToString());
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.InitialSecondCtrl)
                    .SetAttribute("value", CurrentInitialDate.Second.ToString());

                // Seleccionando Fecha Final
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.FinalDateCtrl)
                    .InnerText = CurrentFinalDate.ToString("dd/MM/yyyy");
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.FinalHourCtrl)
                    .SetAttribute("value", CurrentFinalDate.Hour.ToString());
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.FinalMinuteCtrl)
                    .SetAttribute("value", CurrentFinalDate.Minute.ToString());
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.FinalSecondCtrl)
                    .SetAttribute("value", CurrentFinalDate.Second.ToString());

                // Seleccionando Complemento
                if (!String.IsNullOrEmpty(CurrentSettings.Complement))
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.ComplementCtrl)
                                 .SetAttribute("value", CurrentSettings.Complement);

                // Seleccionando RFC
                if (!String.IsNullOrEmpty(CurrentRFC) && CurrentCFDIType == CFDIType.Invoice)
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.RFCCtrl)
                                 .SetAttribute("value", CurrentRFC);


                //Se busca solo Cancelados
                if (SearchCancelled)
                     SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.StatusCtrl).SetAttribute("value", "0");

                //Se busca solo Cancelados
                if (SearchCancelledInProcess)
                {
                    // This runs after the SearchCancelled assignment, so when both flags are true
                    // the status dropdown ends at "1".
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.StatusCtrl).SetAttribute("value", "1");
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.StatusCurrentCtrl).SetAttribute("value", "1");
                }

                // Se realiza la busqueda        
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.SearchCtrl).InvokeMember("Click");

                // SiResult is set when the no-results panel is shown, or when the loop cap is
                // reached, and that case is handled as an empty range. RecordLimit is set when
                // results are shown and the limit panel exists.
                int loops = 0;
                bool SiResult = false;
                bool RecordLimit = false;
                // Blocks the UI thread for one second before polling. No messages are pumped
                // during the sleep.
                Thread.Sleep(1000);
                // Espera Respuesta de la Busqueda
                StartWait();
                while (true)
                {
                    if (TimeOutExpired)
                    {
                        break;
                    }

                    Application.DoEvents();
                    // Results are examined only once the progress element's inline style reads
                    // exactly "display: none;". Any other spelling keeps the loop waiting until
                    // the timeout.
                    HtmlElement elProgress = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.ProgressCtrl);

                    if (elProgress != null)
                        if (string.Equals(elProgress.Style, "display: none;"))
                        {
                            HtmlElement ElInvoice = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.NoResultsCtrl);

                            if (ElInvoice != null)
                            {
                                if (ElInvoice != null)
                                    if (string.Equals(ElInvoice.Style, "text-align: center; display: inline;"))
                                    {
                                        // The no-results panel is recognised only by the exact
                                        // style text "text-align: center; display: inline;".
                                        SiResult = true;
                                        ElInvoice = null;
                                        break;
                                    }


                                HtmlElement ElInvoiceRes = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.SiResultCtrl);
                                if (ElInvoiceRes != null)
                                    if (string.Equals(ElInvoiceRes.Style, "display: inline;"))
                                    {
                                        HtmlElement el = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.LimitPanelCtrl);
                                        // The limit panel's mere presence in the page counts as
                                        // reaching the limit.
                                        RecordLimit = el != null;

                                        ElInvoiceRes = null;
                                        break;
                                    }

                                // loops counts polls in which the no-results panel exists but
                                // neither panel matches its visible style. After more than 100000
                                // such polls, the range is treated as empty.
                                if (loops > 100000)
                                {
                                    ElInvoice = null;
                                    SiResult = true;
                                    break;
                                }
                                else
                                    ElInvoiceRes = null;

                                loops++;
                            }
                        }
                }
                EndWait();

                // A timeout leaves the rank unprocessed and reloads the page, so the same range is
                // searched again on the next pass. The click counter is not reset here.
                if (TimeOutExpired)
                {
                    ExpiredNumClickSearch = true;
                    CurrentStep = SATStep.IntoSelectCFDIType;
                    SATWebBrowser.Navigate(SATLinks.InvoicePage);
                }
                else if (SiResult)
                {
                    // In metadata mode no cookie is stored. Otherwise the page's cookie is saved
                    // against the session after each empty search.
                    if (!IsMetadata)
                    {
                        string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                        CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                    }

                    // Progress is reported only for range searches without an RFC filter, to the
                    // metadata bar or to SATProgress.
                    if (string.IsNullOrEmpty(CurrentRFC))
                        if (IsMetadata)
                            RefreshProgressMetadata();
                        else
                            SATProgress.Refresh(CurrentInitialDate, CurrentFinalDate, (int)CurrentCFDIType);

                    // An empty range is closed with CanDownload false before the next pending
                    // range is taken.
                    UpdateRank(Id, false);
                    NextRankInvoice(SATWebBrowser, SATProgress);
                }
                else if (RecordLimit)
                {
                    if (!IsMetadata)
                    {
                        string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                        CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                    }

                    // The range itself is closed without results; only its halves stay pending.
                    UpdateRank(Id, false);

                    // The range is halved at the largest time unit that is non-zero. For
                    // 2020-01-01 00:00:00 to 2020-01-05 23:59:59, the span is 4 days 23:59:59, so
                    // days=2. The halves are 01-01 00:00:00 to 01-02 23:59:59 and 01-03 00:00:00
                    // to 01-05 23:59:59.
                    TimeSpan RankTime = CurrentFinalDate - CurrentInitialDate;

                    // A range that is a single instant cannot be split. Its start is recorded in
                    // Times500Invoices and the search moves on.
                    if (RankTime.TotalSeconds < 1)
                    {
                        Times500Invoices += string.Format("{0},", CurrentInitialDate.ToString("yyyy-MM-dd H:mm:ss"));
                        NextRankInvoice(SATWebBrowser, SATProgress);
                    }
                    else
                    {
                        // A span of 1 day cuts after one day, and larger spans cut after half
                        // their days rounded down. A span under one day falls through to hours.
                        int days = RankTime.Days == 1 ? 1 : RankTime.Days > 1 ? RankTime.Days / 2 : 0;
                        DateTime i = new DateTime();
                        DateTime f = new DateTime();
                        bool b = true;

                        // i is the last second of the earlier half and f the first second of the
                        // later half, so the halves meet without overlapping.
                        if (days > 0)
                        {
                            i = CurrentInitialDate.AddDays(days).AddSeconds(-1);
                            f = CurrentInitialDate.AddDays(days);
                        }
                        else
                        {
                            int hours = RankTime.Hours == 1 ? 1 : RankTime.Hours > 1 ? RankTime.Hours / 2 : 0;
                            if (hours > 0)
                            {
                                // With no whole day, the hour count is halved, and one hour is
                                // added when the half is above one. For 00:00:00 to 05:59:59, the
                                // span is 5:59:59 and hours=2, so the cut falls at 03:00:00:
                                // 00:00:00-02:59:59 and 03:00:00-05:59:59.
                                i = CurrentInitialDate.AddHours(hours + (hours > 1 ? 1 : 0)).AddSeconds(-1);
                                f = CurrentInitialDate.AddHours(hours + (hours > 1 ? 1 : 0));
                            }
                            else
                            {
                                int minutes = RankTime.Minutes == 1 ? 1 : RankTime.Minutes > 1 ? RankTime.Minutes / 2 : 0;
                                if (minutes > 0)
                                {
                                    // For 01:00:00 to 01:59:59, the span is 59:59 and minutes=29,
                                    // plus one, so the cut falls at 01:30:00.
                                    i = CurrentInitialDate.AddMinutes(minutes + (minutes > 1 ? 1 : 0)).AddSeconds(-1);
                                    f = CurrentInitialDate.AddMinutes(minutes + (minutes > 1 ? 1 : 0));
                                }
                                else
                                {
                                    int seconds = RankTime.Seconds == 1 ? 1 : RankTime.Seconds > 1 ? RankTime.Seconds / 2 : 0;
                                    if (seconds > 0)
                                    {
                                        // For a two-second range 10:00:00 to 10:00:01, seconds=1,
                                        // so the halves are 10:00:00-10:00:00 and
                                        // 10:00:01-10:00:01. The next limit on either one takes
                                        // the single-instant path.
                                        i = CurrentInitialDate.AddSeconds(seconds + (seconds > 1 ? 1 : 0)).AddSeconds(-1);
                                        f = CurrentInitialDate.AddSeconds(seconds + (seconds > 1 ? 1 : 0));
                                    }
                                    else
                                    {
                                        // With no whole unit left, only a sub-second remainder, no
                                        // halves are queued and the range stays closed without
                                        // results.
                                        b = false;
                                    }
                                }
                            }
                        }

                        if (b)
                        {
                            // The later half is added first and the earlier half last. The earlier
                            // half therefore gets the higher Id, and GetLastRankToProcess picks it
                            // next. Both halves take the split range's Id as ParentId.
                            AddRank(f, CurrentFinalDate, CFDIType.Invoice, Id);
                            AddRank(CurrentInitialDate, i, CFDIType.Invoice, Id);
                        }

                        NextRankInvoice(SATWebBrowser, SATProgress);
                    }
                }
                else
                {
                    // Results under the limit mark the range as downloadable. The table is then
                    // scraped before the search moves on.
                    HasResultRanks = true;
                    UpdateRank(Id, true);

                    if (IsMetadata)
                        BuildMetadata(SATWebBrowser);
                    else
                        BuildAndSaveCFDIs(SATWebBrowser, SATProgress);

                    NextRankInvoice(SATWebBrowser, SATProgress);
                }
            }
        }

        /// <summary>
        /// Searches a single UUID on the invoice page, one search per call and without recursion.
        /// An empty result only stores the cookie. Otherwise, CurrentRFC is replaced with the UUID,
        /// which also stops the progress refresh in BuildAndSaveCFDIs, and the rows are scraped and
        /// saved.
        /// </summary>
        public void NextUUIDInvoice(WebBrowser SATWebBrowser, CLS_SATProgress SATProgress)
        {
            ExpiredNumClickSearch = false;
            // This method shares NumClickSearch with NextRankInvoice. At the limit only the
            // counter and the page are reset, because UUID searches keep no ranks.
            if (NumClickSearch == LimitAttempts)
            {
                NumClickSearch = 0;
                ExpiredNumClickSearch = true;
                CurrentStep = SATStep.IntoSelectCFDIType;
                SATWebBrowser.Navigate(SATLinks.InvoicePage);
            }
            else
            {
                NumClickSearch++;

                // The UUID is typed only when the current type is Invoice. Otherwise the search is
                // sent with whatever the box already holds.
                if (!String.IsNullOrEmpty(CurrentUUID))
                    if (CurrentCFDIType == CFDIType.Invoice)
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.UUIDCtrl)
                            .SetAttribute("value", CurrentUUID);

                // Dates, complement and status are not set here. The search uses whatever values
                // the form already holds besides the UUID.
                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.SearchCtrl).InvokeMember("Click");

                int i = 0;
                bool SiResult = false;
                Thread.Sleep(1000);
                StartWait();
                while (true)
                {
                    if (TimeOutExpired)
                    {
                        break;
                    }

                    Application.DoEvents();
                    HtmlElement elProgress = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.ProgressCtrl);

                    if (elProgress != null)
                        if (string.Equals(elProgress.Style, "display: none;"))
                        {
                            HtmlElement ElInvoice = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.NoResultsCtrl);
                            if (ElInvoice != null)
                            {
                                if (ElInvoice != null)
                                    if (string.Equals(ElInvoice.Style, "text-align: center; display: inline;"))
                                    {
                                        SiResult = true;
                                        ElInvoice = null;
                                        break;
                                    }

                                // Here visible results end the loop without checking the limit
                                // panel.
                                HtmlElement ElReceived = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Invoice.SiResultCtrl);
                                if (ElReceived != null)
                                    if (string.Equals(ElReceived.Style, "display: inline;"))
                                    {
                                        ElReceived = null;
                                        break;
                                    }

                                if (i > 100000)
                                {
                                    ElInvoice = null;
                                    SiResult = true;
                                    break;
                                }
                                else
                                    ElReceived = null;

                                i++;
                            }
                        }
                }

                EndWait();

                // A timeout reloads the invoice page. The UUIDs queue is not touched here;
                // SetUUIDAsProcessed updates it.
                if (TimeOutExpired)
                {
                    ExpiredNumClickSearch = true;
                    CurrentStep = SATStep.IntoSelectCFDIType;
                    SATWebBrowser.Navigate(SATLinks.InvoicePage);
                }
                else if (SiResult)
                {
                    // Even when a UUID finds nothing, the cookie is saved against the session.
                    string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                    CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                }
                else
                {
                    // From here on CurrentRFC holds the UUID, and later range searches will type
                    // it into the RFC box unless a caller clears it.
                    CurrentRFC = CurrentUUID;
                    BuildAndSaveCFDIs(SATWebBrowser, SATProgress);
                }
            }
        }

        /// <summary>
        /// Same flow as NextUUIDInvoice, using the received page's controls and reloading the
        /// received page on the click limit or a timeout.
        /// </summary>
        public void NextUUIDReceived(WebBrowser SATWebBrowser, CLS_SATProgress SATProgress)
        {

            ExpiredNumClickSearch = false;
            // Uses NumClickSearch, not NumClickSearchReceived, so it shares the count with invoice
            // searches.
            if (NumClickSearch == LimitAttempts)
            {
                NumClickSearch = 0;
                ExpiredNumClickSearch = true;
                CurrentStep = SATStep.IntoSelectCFDIType;
                SATWebBrowser.Navigate(SATLinks.ReceivedPage);

            }
            else
            {
                NumClickSearch++;

                if (!String.IsNullOrEmpty(CurrentUUID))
                    if (CurrentCFDIType == CFDIType.Received)
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.UUIDCtrl)
                            .SetAttribute("value", CurrentUUID);

                SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.SearchCtrl).InvokeMember("Click");

                int i = 0;
                bool SiResult = false;
                Thread.Sleep(1000);
                StartWait();
                while (true)
                {
                    if (TimeOutExpired)
                    {
                        break;
                    }

                    Application.DoEvents();
                    HtmlElement elProgress = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.ProgressCtrl);

                    if (elProgress != null)
                        if (string.Equals(elProgress.Style, "display: none;"))
                        {
                            HtmlElement ElInvoice = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.NoResultsCtrl);
                            if (ElInvoice != null)
                            {
                                if (ElInvoice != null)
                                    if (string.Equals(ElInvoice.Style, "text-align: center; display: inline;"))
                                    {
                                        SiResult = true;
                                        ElInvoice = null;
                                        break;
                                    }

                                HtmlElement ElReceived = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.SiResultCtrl);
                                if (ElReceived != null)
                                    if (string.Equals(ElReceived.Style, "display: inline;"))
                                    {
                                        ElReceived = null;
                                        break;
                                    }

                                if (i > 100000)
                                {
                                    ElInvoice = null;
                                    SiResult = true;
                                    break;
                                }
                                else
                                    ElReceived = null;

                                i++;
                            }
                        }
                }

                EndWait();

                if (TimeOutExpired)
                {
                    ExpiredNumClickSearch = true;
                    CurrentStep = SATStep.IntoSelectCFDIType;
                    SATWebBrowser.Navigate(SATLinks.ReceivedPage);
                }
                else if (SiResult)
                {
                    string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                    CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                }
                else
                {
                    CurrentRFC = CurrentUUID;
                    BuildAndSaveCFDIs(SATWebBrowser, SATProgress);
                }
            }
        }

        /// <summary>
        /// Received counterpart of NextRankInvoice, with two differences. A range that starts a
        /// registered month first triggers one whole-month search. Limit splits start at hours,
        /// since the form takes one day from the start date plus start and end times. It recurses
        /// until no received rank is pending or a reload is needed.
        /// </summary>
        public void NextRankReceived(WebBrowser SATWebBrowser, CLS_SATProgress SATProgress)
        {
            // HasResultRanks is not reset in this method.
            CurrentRank = GetLastRankToProcess(CFDIType.Received);

            if (CurrentRank.Final.Year == 1)
                return;

            CurrentInitialDate = CurrentRank.Initial;
            CurrentFinalDate = CurrentRank.Final;

            int Id = GetIdRank(CurrentInitialDate, CurrentFinalDate, CFDIType.Received);

            // Ejecuta Busqueda
            ExpiredNumClickSearchReceived = false;
            // At the limit, processed received ranks are dropped and the received page is
            // reloaded. Pending ranks stay for the next pass.
            if (NumClickSearchReceived == LimitAttempts)
            {
                ClearRanksProcessed(CFDIType.Received);
                NumClickSearchReceived = 0;
                ExpiredNumClickSearchReceived = true;
                CurrentStep = SATStep.IntoSelectCFDIType;
                SATWebBrowser.Navigate(SATLinks.ReceivedPage);
            }
            else
            {
                NumClickSearchReceived++;

                // The month rank is added with ParentId 0 and becomes the newest pending rank.
                // CheckMonth stops this branch from repeating, and the recursive call sends the
                // month search. That call increments NumClickSearchReceived again, so one month
                // attempt counts twice toward LimitAttempts.
                if (CanSearchMonth(CurrentInitialDate))
                {
                    AddRank(CurrentInitialDate, CurrentInitialDate.AddMonths(1).AddSeconds(-1), CFDIType.Received, 0);
                    TrySearchMonth = true;
                    TriedSearchMonth = false;
                    CheckMonth(CurrentInitialDate);
                    NextRankReceived(SATWebBrowser, SATProgress);
                }
                else
                {

                    // Seleccionando Año

                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.YearCtrl)
                        .SetAttribute("value", CurrentInitialDate.Year.ToString());

                    // Seleccionando Mes
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.MonthCtrl)
                        .SetAttribute("value", CurrentInitialDate.Month.ToString());

                    // Seleccionando Día
                    if (TrySearchMonth && !TriedSearchMonth)
                    {
                        // The first send after a month is queued leaves the day empty, which makes
                        // it a month-wide search.
                        TriedSearchMonth = true;
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.DayCtrl)
                            .SetAttribute("value", String.Empty);
                    }
                    else
                    {
                        // Every other send types the start day as two digits: day 5 becomes "05".
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.DayCtrl)
                            .SetAttribute("value", CurrentInitialDate.Day.ToString("D2"));
                    }

                    // Seleccionando Fecha Inicial
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.InitialHourCtrl)
                        .SetAttribute("value", CurrentInitialDate.Hour.ToString());
                    // Only the start's year, month and day are sent. From the end, only its time
                    // is used.
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.InitialMinuteCtrl)
                        .SetAttribute("value", CurrentInitialDate.Minute.ToString());
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.InitialSecondCtrl)
                        .SetAttribute("value", CurrentInitialDate.Second.ToString());

                    // Seleccionando Fecha Final
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.FinalHourCtrl)
                        .SetAttribute("value", CurrentFinalDate.Hour.ToString());
                    // Like the invoice page, time dropdowns take unpadded numbers.
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.FinalMinuteCtrl)
                        .SetAttribute("value", CurrentFinalDate.Minute.ToString());
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.FinalSecondCtrl)
                        .SetAttribute("value", CurrentFinalDate.Second.ToString());


                    // Seleccionando Complemento
                    if (!String.IsNullOrEmpty(CurrentSettings.Complement))
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.ComplementCtrl)
                                     .SetAttribute("value", CurrentSettings.Complement);

                    // Seleccionando RFC
                    if (!String.IsNullOrEmpty(CurrentRFC) && CurrentCFDIType == CFDIType.Received)
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.RFCCtrl)
                                     .SetAttribute("value", CurrentRFC);

                    //Se busca solo Cancelados
                    if (SearchCancelled)
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.StatusCtrl).SetAttribute("value", "0");

                    //Se busca solo Cancelados
                    if (SearchCancelledInProcess)
                    {
                        // As on the invoice page, the "1" assignments run last, so they win when
                        // both cancelled flags are true.
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.StatusCtrl).SetAttribute("value", "1");
                        SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.StatusCurrentCtrl).SetAttribute("value", "1");
                    }


                    // Se realiza la busqueda        
                    SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.SearchCtrl).InvokeMember("Click");

                    int loops = 0;
                    bool SiResult = false;
                    bool RecordLimit = false;
                    Thread.Sleep(1000);
                    // Espera Respuesta de la Busqueda
                    StartWait();
                    while (true)
                    {
                        if (TimeOutExpired)
                        {
                            break;
                        }

                        Application.DoEvents();
                        HtmlElement elProgress = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.ProgressCtrl);

                        if (elProgress != null)
                            if (string.Equals(elProgress.Style, "display: none;"))
                            {
                                HtmlElement ElInvoice = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.NoResultsCtrl);
                                if (ElInvoice != null)
                                {
                                    if (ElInvoice != null)
                                        if (string.Equals(ElInvoice.Style, "text-align: center; display: inline;"))
                                        {
                                            SiResult = true;
                                            ElInvoice = null;
                                            break;
                                        }

                                    HtmlElement ElReceived = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.SiResultCtrl);
                                    if (ElReceived != null)
                                        if (string.Equals(ElReceived.Style, "display: inline;"))
                                        {
                                            HtmlElement el = SATWebBrowser.Document.GetElementById(ControlNamesSAT.Received.LimitPanelCtrl);
                                            RecordLimit = el != null;

                                            ElReceived = null;
                                            break;
                                        }

                                    if (loops > 100000)
                                    {
                                        ElInvoice = null;
                                        SiResult = true;
                                        break;
                                    }
                                    else
                                        ElReceived = null;

                                    loops++;
                                }
                            }
                    }

                    EndWait();

                    // A timeout leaves the rank, or the queued month rank, unprocessed. The month
                    // flags stay as they are.
                    if (TimeOutExpired)
                    {
                        ExpiredNumClickSearchReceived = true;
                        CurrentStep = SATStep.IntoSelectCFDIType;
                        SATWebBrowser.Navigate(SATLinks.ReceivedPage);
                    }
                    else if (SiResult)
                    {
                        if (!IsMetadata)
                        {
                            string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                            CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                        }

                        if (string.IsNullOrEmpty(CurrentRFC))
                            if (IsMetadata)
                                RefreshProgressMetadata();
                            else
                                SATProgress.Refresh(CurrentInitialDate, CurrentFinalDate, (int)CurrentCFDIType);

                        // After a month-wide search with no results, every rank starting in that
                        // month is closed at once with CanDownload false. Otherwise only this
                        // range is closed.
                        if (TriedSearchMonth)
                        {
                            UpdateRankByMonth(CurrentInitialDate.Year, CurrentInitialDate.Month, false);
                            TrySearchMonth = false;
                            TriedSearchMonth = false;
                        }
                        else
                        {
                            UpdateRank(Id, false);
                        }

                        NextRankReceived(SATWebBrowser, SATProgress);
                    }
                    else if (RecordLimit)
                    {
                        // The cookie is stored here too, unless in metadata mode.
                        if (!IsMetadata)
                        {
                            string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                            CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);
                        }

                        // For a month search, Id belongs to the month rank, so only that rank is
                        // closed.
                        UpdateRank(Id, false);

                        // A month-wide search over the limit clears the month flags and goes on
                        // with the daily ranks already queued, without splitting anything.
                        if (TriedSearchMonth)
                        {
                            TrySearchMonth = false;
                            TriedSearchMonth = false;
                        }
                        else
                        {
                            // A daily rank from 00:00:00 to 23:59:59 spans 23:59:59, so hours=11
                            // plus one, and it is cut at 12:00:00.
                            TimeSpan RankTime = CurrentFinalDate - CurrentInitialDate;

                            // A single-instant received range is recorded in Times500Received and
                            // skipped.
                            if (RankTime.TotalSeconds < 1)
                            {
                                Times500Received += string.Format("{0},", CurrentInitialDate.ToString("yyyy-MM-dd H:mm:ss"));
                                NextRankReceived(SATWebBrowser, SATProgress);
                                // Returns right after recursing, so the split code and the
                                // trailing recursive call do not run for this range.
                                return;
                            }

                            DateTime i = new DateTime();
                            DateTime f = new DateTime();
                            bool b = true;

                            // There is no day step here. Hours is read from the TimeSpan's hour
                            // component, ignoring any whole days.
                            int hours = RankTime.Hours == 1 ? 1 : RankTime.Hours > 1 ? RankTime.Hours / 2 : 0;
                            if (hours > 0)
                            {
                                i = CurrentInitialDate.AddHours(hours + (hours > 1 ? 1 : 0)).AddSeconds(-1);
                                f = CurrentInitialDate.AddHours(hours + (hours > 1 ? 1 : 0));
                            }
                            else
                            {
                                int minutes = RankTime.Minutes == 1 ? 1 : RankTime.Minutes > 1 ? RankTime.Minutes / 2 : 0;
                                if (minutes > 0)
                                {
                                    i = CurrentInitialDate.AddMinutes(minutes + (minutes > 1 ? 1 : 0)).AddSeconds(-1);
                                    f = CurrentInitialDate.AddMinutes(minutes + (minutes > 1 ? 1 : 0));
                                }
                                else
                                {
                                    int seconds = RankTime.Seconds == 1 ? 1 : RankTime.Seconds > 1 ? RankTime.Seconds / 2 : 0;
                                    if (seconds > 0)
                                    {
                                        i = CurrentInitialDate.AddSeconds(seconds + (seconds > 1 ? 1 : 0)).AddSeconds(-1);
                                        f = CurrentInitialDate.AddSeconds(seconds + (seconds > 1 ? 1 : 0));
                                    }
                                    else
                                    {
                                        // When hours, minutes and seconds are all 0, no halves are
                                        // queued and the range stays closed.
                                        b = false;
                                    }
                                }
                            }

                            // The later half is added first, so the earlier half is searched next.
                            if (b)
                            {
                                AddRank(f, CurrentFinalDate, CFDIType.Received, Id);
                                AddRank(CurrentInitialDate, i, CFDIType.Received, Id);
                            }
                        }

                        NextRankReceived(SATWebBrowser, SATProgress);
                    }
                    else
                    {
                        // A month-wide search with results closes every rank of that month as
                        // downloadable and scrapes the month's table once.
                        if (TriedSearchMonth)
                        {
                            UpdateRankByMonth(CurrentInitialDate.Year, CurrentInitialDate.Month, true);
                            TrySearchMonth = false;
                            TriedSearchMonth = false;
                        }
                        else
                        {
                            UpdateRank(Id, true);
                        }

                        if (IsMetadata)
                            BuildMetadata(SATWebBrowser);
                        else
                            BuildAndSaveCFDIs(SATWebBrowser, SATProgress);

                        NextRankReceived(SATWebBrowser, SATProgress);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one result page according to the search mode. Normal mode scrapes into freshly
        /// cleared tables, saves the cookie, inserts both tables and starts any helper process not
        /// yet running. Cancelled mode either collects in-process rows or updates the stored status
        /// of the scraped UUIDs and adds to the cancellation counters.
        /// </summary>
        private void BuildAndSaveCFDIs(WebBrowser SATWebBrowser, CLS_SATProgress SATProgress)
        {
            // SATProcessCFDI and SATProcessCANC must have been created by their Verify* methods
            // before this runs.
            if (!SearchCancelled)// Normales
            {
                // Both tables are emptied first, so only this page's rows are inserted. Duplicates
                // across pages are filtered through AllUUIDs instead.
                SATProcessCFDI.Rows.Clear();
                SATProcessCANC.Rows.Clear();

                if (AllUUIDs == null)
                    AllUUIDs = new List<string>();

                LoadSATProcessCFDI(SATWebBrowser);

                string cookie = XMLSATHandler.getCookie(SATWebBrowser.Document.Url.ToString());
                // A non-empty string from the cookie save is treated as an error message and
                // thrown before anything is inserted.
                string result = CLS_SATProcess_DAL.SetCookieToProcces(CurrentSettings.Id, cookie);

                if (!String.IsNullOrEmpty(result))
                    throw new Exception(result);

                // If every row on the page was already in AllUUIDs, an empty table is inserted.
                CLS_SATProcess_DAL.InsertCFDI(SATProcessCFDI);
                CLS_SATProcess_DAL.InsertCANC(SATProcessCANC);

                // The download process is started for both types. Import is started per type, each
                // with its own flag.
                if (!DownloadRunning)
                    LaunchDownload();

                if (CurrentCFDIType == CFDIType.Invoice)
                    if (!ImportRunning)
                        LaunchImport();

                if (CurrentCFDIType == CFDIType.Received)
                    if (!ImportReceivedRunning)
                        LaunchImportReceived();

                if (string.IsNullOrEmpty(CurrentRFC))
                    SATProgress.Refresh(CurrentInitialDate, CurrentFinalDate, (int)CurrentCFDIType);
            }
            else
            {
                // The in-process branch neither clears tables nor updates statuses or counters.
                if (SearchCancelledInProcess)
                {
                    // CANCEnProceso is not cleared, so rows accumulate over all the ranges
                    // searched in this mode.
                    LoadCANCEnProceso(SATWebBrowser);
                }
                else
                {
                    // UUIDsCancelled is replaced for each page, while the counters below keep
                    // adding across pages.
                    UUIDsCancelled = new List<string[]>();
                    SATProcessCANC.Rows.Clear();

                    LoadSATCFDICancelled(SATWebBrowser);

                    // Invoice cancellations go to SetStatusByUUIDs with the status text. Received
                    // ones go through the SATProcessCANC rows.
                    if (CurrentCFDIType == CFDIType.Invoice)
                    {
                        //Ejecutar Estatus en Cancelado
                        CLS_SATProcess_DAL.SetStatusByUUIDs(UUIDsCancelled, "Cancelado");
                        AmountUUIDsCancelled += UUIDsCancelled.Count;
                        AmountUUIDsInvoicesCancelled += UUIDsCancelled.Count;
                        // FoundCancelled gets this page's count only, while the Amount totals
                        // accumulate.
                        SATProgress.FoundCancelled = UUIDsCancelled.Count;
                    }

                    if (CurrentCFDIType == CFDIType.Received)
                    {
                        CLS_SATProcess_DAL.SetStatusByUUID(SATProcessCANC);
                        AmountUUIDsCancelled += SATProcessCANC.Rows.Count;
                        AmountUUIDsReceivedCancelled += SATProcessCANC.Rows.Count;
                        SATProgress.FoundCancelled = SATProcessCANC.Rows.Count;
                    }
                }

                if (string.IsNullOrEmpty(CurrentRFC))
                    SATProgress.Refresh(CurrentInitialDate, CurrentFinalDate, (int)CurrentCFDIType);
            }
        }

        #region LoadHTML

        /// <summary>
        /// Walks every tr inside each child of the result table. It skips the first tr of each
        /// child as a header and any row without exactly 22 td cells. Cells are read by position: 0
        /// holds the download span, 8 the UUID, 19 the status, 21 the cancellation date, and 9 to
        /// 17 the received cancellation details. A page without the result table id throws
        /// NullReferenceException on Children.
        /// </summary>
        public void LoadSATProcessCFDI(WebBrowser m_Browser)
        {
            HtmlElementCollection ieElements = m_Browser.Document.GetElementById(ControlNamesSAT.Invoice.ResultTableCtrl).Children;

            foreach (HtmlElement body in ieElements)
            {
                HtmlElementCollection rowElements = body.GetElementsByTagName("tr");
                int i = 0;
                foreach (HtmlElement tr in rowElements)
                {
                    // i only flags the header. It is never incremented after the first row.
                    if (i == 0)
                    {
                        i++;
                        continue;
                    }

                    HtmlElementCollection tdElements = tr.GetElementsByTagName("td");
                    // Rows with any other cell count, such as message rows, are ignored.
                    if (tdElements != null && tdElements.Count == 22)
                    {
                        // UUIDs seen earlier in this process are skipped entirely. A new UUID is
                        // recorded before its row is built, so the UUID stays listed even if
                        // building the row later throws.
                        if (AllUUIDs.Contains(tdElements[8].InnerText))
                        {
                            continue;
                        }
                        else
                        {
                            AllUUIDs.Add(tdElements[8].InnerText);
                            DataRow drSAT = SATProcessCFDI.NewRow();

                            // The download URL is cut from the span's HTML, starting at
                            // "RecuperaCfdi" and ending before "','". For HTML containing
                            // ('RecuperaCfdiX','..., the part is RecuperaCfdiX, which is appended
                            // to the portal's base address. Rows without the span leave URL as
                            // DBNull.
                            if (tdElements[0].GetElementsByTagName("span")["BtnDescarga"] != null)
                            {
                                int indexInit = tdElements[0].GetElementsByTagName("span")["BtnDescarga"].OuterHtml.IndexOf("RecuperaCfdi");
                                int indexEnd = tdElements[0].GetElementsByTagName("span")["BtnDescarga"].OuterHtml.IndexOf("','");
                                drSAT[ColumnNames.SATProcessCFDI.URL] = "https://portalcfdi.facturaelectronica.sat.gob.mx/" + tdElements[0].GetElementsByTagName("span")["BtnDescarga"].OuterHtml.Substring(indexInit, indexEnd - indexInit);
                            }

                            drSAT[ColumnNames.SATProcessCFDI.UUID] = !String.IsNullOrEmpty(tdElements[8].InnerText) ? tdElements[8].InnerText : string.Empty;
                            // Cancelled is 1 when the upper-cased status cell contains CANCELADO.
                            drSAT[ColumnNames.SATProcessCFDI.Cancelled] = tdElements[19].InnerText.ToUpper().Contains("CANCELADO") ? 1 : 0;
                            drSAT[ColumnNames.SATProcessCFDI.SessionId] = CurrentSettings.Id;
                            drSAT[ColumnNames.SATProcessCFDI.CFDIType] = CurrentCFDIType;
                            drSAT[ColumnNames.SATProcessCFDI.Downloaded] = 0;
                            drSAT[ColumnNames.SATProcessCFDI.Imported] = 0;

                            // The cancellation date is parsed only for cancelled rows, using the
                            // current culture's date format.
                            if (drSAT[ColumnNames.SATProcessCFDI.Cancelled].ToString().Equals("1"))
                                drSAT[ColumnNames.SATProcessCFDI.DateCancellation] = Convert.ToDateTime(tdElements[21].InnerText);

                            SATProcessCFDI.Rows.Add(drSAT);

                            // Cancelled rows of received documents also get a SATProcessCANC row,
                            // with dates parsed from cells 13, 14 and 21.
                            if (Convert.ToBoolean(drSAT[ColumnNames.SATProcessCFDI.Cancelled]) && CurrentCFDIType == CFDIType.Received)
                            {
                                DataRow drCancelled = SATProcessCANC.NewRow();
                                drCancelled[ColumnNames.SATProcessCANC.SessionId] = CurrentSettings.Id;
                                drCancelled[ColumnNames.SATProcessCANC.UUID] = !String.IsNullOrEmpty(tdElements[8].InnerText) ? tdElements[8].InnerText : string.Empty;
                                drCancelled[ColumnNames.SATProcessCANC.EmisorRFC] = tdElements[9].InnerText;
                                drCancelled[ColumnNames.SATProcessCANC.EmisorRS] = tdElements[10].InnerText;
                                drCancelled[ColumnNames.SATProcessCANC.ReceptorRFC] = tdElements[11].InnerText;
                                drCancelled[ColumnNames.SATProcessCANC.ReceptorRS] = tdElements[12].InnerText;
                                drCancelled[ColumnNames.SATProcessCANC.FechaEmision] = Convert.ToDateTime(tdElements[13].InnerText);
                                drCancelled[ColumnNames.SATProcessCANC.FechaTimbrado] = Convert.ToDateTime(tdElements[14].InnerText);
                                drCancelled[ColumnNames.SATProcessCANC.TipoComprobante] = tdElements[17].InnerText;
                                drCancelled[ColumnNames.SATProcessCANC.FechaCancelacion] = Convert.ToDateTime(tdElements[21].InnerText);

                                try
                                {
                                    // $ and thousands commas are stripped first, so "$1,234.50"
                                    // becomes 1234.50 under a culture whose decimal separator is a
                                    // dot.
                                    drCancelled[ColumnNames.SATProcessCANC.Total] = Convert.ToDecimal(tdElements[16].InnerText.Replace("$", "").Replace(",", ""));
                                }
                                catch
                                {
                                    drCancelled[ColumnNames.SATProcessCANC.Total] = tdElements[16].InnerText;
                                }

                                SATProcessCANC.Rows.Add(drCancelled);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects cancelled documents from the same 22-cell rows. For invoices, the UUID and the
        /// raw cancellation-date text go into UUIDsCancelled. For received documents, a
        /// SATProcessCANC row gets the UUID and the parsed date, with its other columns left null.
        /// </summary>
        public void LoadSATCFDICancelled(WebBrowser m_Browser)
        {
            HtmlElementCollection ieElements = m_Browser.Document.GetElementById(ControlNamesSAT.Invoice.ResultTableCtrl).Children;

            foreach (HtmlElement body in ieElements)
            {
                HtmlElementCollection rowElements = body.GetElementsByTagName("tr");
                int i = 0;
                foreach (HtmlElement tr in rowElements)
                {
                    if (i == 0)
                    {
                        i++;
                        continue;
                    }

                    HtmlElementCollection tdElements = tr.GetElementsByTagName("td");

                    // Every qualifying row is taken without reading the status cell. The status
                    // dropdown set for the search decides which rows appear.
                    if (tdElements != null && tdElements.Count == 22)
                    {
                        if (CurrentCFDIType == CFDIType.Invoice)
                        {
                            // UUIDsCancelled must already exist; BuildAndSaveCFDIs creates it just
                            // before calling this.
                            UUIDsCancelled.Add(new string[] { tdElements[8].InnerText, tdElements[21].InnerText });
                        }
                        if (CurrentCFDIType == CFDIType.Received)
                        {
                            DataRow dr = SATProcessCANC.NewRow();
                            dr[ColumnNames.SATProcessCANC.UUID] = tdElements[8].InnerText;
                            dr[ColumnNames.SATProcessCANC.FechaCancelacion] = Convert.ToDateTime(tdElements[21].InnerText);
                            SATProcessCANC.Rows.Add(dr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only rows whose cell 18 text equals "Cancelable sin aceptación" exactly, with no
        /// trimming or case folding.
        /// </summary>
        public void LoadCANCEnProceso(WebBrowser m_Browser)
        {
            HtmlElementCollection ieElements = m_Browser.Document.GetElementById(ControlNamesSAT.Invoice.ResultTableCtrl).Children;

            foreach (HtmlElement body in ieElements)
            {
                HtmlElementCollection rowElements = body.GetElementsByTagName("tr");
                int i = 0;
                foreach (HtmlElement tr in rowElements)
                {
                    if (i == 0)
                    {
                        i++;
                        continue;
                    }

                    HtmlElementCollection tdElements = tr.GetElementsByTagName("td");

                    if (tdElements != null && tdElements.Count == 22)
                    {
                        if (tdElements[18].InnerText == "Cancelable sin aceptación")
                        {
                            DataRow dr = CANCEnProceso.NewRow();
                            dr[ColumnNames.CANCEnProceso.UUID] = tdElements[8].InnerText;
                            dr[ColumnNames.CANCEnProceso.EmisorRFC] = tdElements[9].InnerText;
                            dr[ColumnNames.CANCEnProceso.ReceptorRFC] = tdElements[11].InnerText;
                            // The type comes from CurrentCFDIType, not from the row's own type
                            // cell.
                            dr[ColumnNames.CANCEnProceso.TipoComprobante] = (int)CurrentCFDIType;

                            try
                            {
                                dr[ColumnNames.CANCEnProceso.Total] = Convert.ToDecimal(tdElements[16].InnerText.Replace("$", "").Replace(",", ""));
                            }
                            catch
                            {
                                dr[ColumnNames.CANCEnProceso.Total] = tdElements[16].InnerText;
                            }

                            CANCEnProceso.Rows.Add(dr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns result rows into dtMetadata rows instead of saving documents. Text cells are
        /// assigned as they are and converted by the typed columns. The method ends by advancing
        /// the metadata progress bar for this range.
        /// </summary>
        private void BuildMetadata(WebBrowser m_Browser)
        {
            HtmlElementCollection ieElements = m_Browser.Document.GetElementById(ControlNamesSAT.Invoice.ResultTableCtrl).Children;

            foreach (HtmlElement body in ieElements)
            {
                HtmlElementCollection rowElements = body.GetElementsByTagName("tr");
                int i = 0;
                foreach (HtmlElement tr in rowElements)
                {
                    if (i == 0)
                    {
                        i++;
                        continue;
                    }

                    HtmlElementCollection tdElements = tr.GetElementsByTagName("td");
                    if (tdElements != null && tdElements.Count == 22)
                    {
                        // All invoice rows are kept. Received rows are kept only when the emitter
                        // RFC in cell 9 differs from the receiver RFC in cell 11.
                        if (CurrentCFDIType == CFDIType.Invoice || (CurrentCFDIType == CFDIType.Received && tdElements[9].InnerText != tdElements[11].InnerText))
                        {
                            DataRow drXML = dtMetadata.NewRow();
                            drXML[ColumnNames.Metadata.UUID] = tdElements[8].InnerText;
                            drXML[ColumnNames.Metadata.RFCEmisor] = tdElements[9].InnerText;
                            drXML[ColumnNames.Metadata.RazonSocialEmisor] = tdElements[10].InnerText;
                            drXML[ColumnNames.Metadata.RFCReceptor] = tdElements[11].InnerText;
                            drXML[ColumnNames.Metadata.RazonSocialReceptor] = tdElements[12].InnerText;
                            drXML[ColumnNames.Metadata.FechaEmision] = tdElements[13].InnerText;
                            drXML[ColumnNames.Metadata.FechaCertificacion] = tdElements[14].InnerText;
                            drXML[ColumnNames.Metadata.TipoComprobante] = tdElements[17].InnerText;
                            // Vigente is 1 when the upper-cased status cell contains VIGENTE,
                            // otherwise 0.
                            drXML[ColumnNames.Metadata.Vigente] = tdElements[19].InnerText.ToUpper().Contains("VIGENTE") ? 1 : 0;

                            // The cancellation date is filled only for non-current received rows.
                            // Invoice rows leave it DBNull even when cancelled.
                            if (!Convert.ToBoolean(drXML[ColumnNames.Metadata.Vigente]) && CurrentCFDIType == CFDIType.Received)
                                drXML[ColumnNames.Metadata.FechaCancelacion] = tdElements[21].InnerText;

                            try
                            {
                                drXML[ColumnNames.Metadata.Total] = Convert.ToDecimal(tdElements[16].InnerText.Replace("$", "").Replace(",", ""));
                            }
                            catch
                            {
                                drXML[ColumnNames.Metadata.Total] = tdElements[16].InnerText;
                            }

                            dtMetadata.Rows.Add(drXML);
                        }
                    }
                }
            }

            // Called after the rows are added, so the bar moves once per scraped range. Empty
            // ranges call the same refresh from the Next* methods.
            RefreshProgressMetadata();
        }

        /// <summary>
        /// Advances the metadata progress bar by the length of the range just searched. With Tag
        /// "864000|86400" and a range of 86399 seconds, done becomes 172799 and the bar shows about
        /// 20 percent. The Tag must be set beforehand, and a zero total yields an infinite or NaN
        /// percent.
        /// </summary>
        private void RefreshProgressMetadata()
        {
            string[] values = ProgressMetadata.Tag.ToString().Split('|');
            double totalSeconds = Convert.ToDouble(values[0]);
            double doneSeconds = Convert.ToDouble(values[1]);
            double currentSeconds = (CurrentFinalDate - CurrentInitialDate).TotalSeconds + doneSeconds;
            // Each range adds its own length, rounded down by a second per range, so the sum stays
            // slightly under the total when all ranges are done.
            double percent = 100d * currentSeconds / totalSeconds;

            // The label reflects CurrentCFDIType, and the new done figure is carried into the next
            // call.
            ProgressMetadata.Tag = string.Format("{0}|{1}|{2}", totalSeconds, currentSeconds,
                CurrentCFDIType == CFDIType.Invoice ? "Emitidos" : "Recibidos");
            ProgressMetadata.EditValue = percent;
            Application.DoEvents();
        }

        /// <summary>
        /// Maps one dtMetadata row to a master record, returning null for a null row.
        /// </summary>
        public CLS_gMaestraInfo GetMaestraFromMetadata(DataRow rw)
        {
            if (rw == null)
                return null;

            CLS_IoXML_BAL iOXML_BAL = new CLS_IoXML_BAL();
            // The filing date is FechaEmision when GeneralConfig.TipoFecha equals "Fecha de
            // Facturación", and FechaCertificacion otherwise. Its year and month name are stored
            // as Año and Mes.
            DateTime Fecha = GeneralConfig.TipoFecha == "Fecha de Facturación" ? Convert.ToDateTime(rw[ColumnNames.Metadata.FechaEmision].ToString()) : Convert.ToDateTime(rw[ColumnNames.Metadata.FechaCertificacion].ToString());
            int anio = Fecha.Year;
            string mes = iOXML_BAL.GetMonthName(Fecha);
            string tipoComprobante = iOXML_BAL.getTipoComprobante(rw[ColumnNames.Metadata.TipoComprobante].ToString());
            // The record goes under "Clientes" when the emitter RFC equals the company's RFC, and
            // under "Proveedores" otherwise. CompanyInfo must be set before this runs.
            string origen = rw[ColumnNames.Metadata.RFCEmisor].ToString() == CompanyInfo.Rfc ? "Clientes" : "Proveedores";

            Guardata.Core.EntityObjects.CLS_AgrupacionesInfo agrupacionSATinfo = new CLS_AgrupacionesSAT_BAL().GetAgrupacionSinClasificar(origen, tipoComprobante);
            // When no unclassified grouping exists for that origin and type, AgrupacionId is 0.
            int agrupacionId = agrupacionSATinfo != null ? agrupacionSATinfo.Id : 0;

            CLS_gMaestraInfo gInfo = new CLS_gMaestraInfo()
            {
                uuid = rw[ColumnNames.Metadata.UUID].ToString(),
                RFCEmisor = rw[ColumnNames.Metadata.RFCEmisor].ToString(),
                RazonSocialEmisor = rw[ColumnNames.Metadata.RazonSocialEmisor].ToString(),
                RFCReceptor = rw[ColumnNames.Metadata.RFCReceptor].ToString(),
                RazonSocialReceptor = rw[ColumnNames.Metadata.RazonSocialReceptor].ToString(),
                FechaFacturacion = Convert.ToDateTime(rw[ColumnNames.Metadata.FechaEmision].ToString()),
                FechaTimbrado = Convert.ToDateTime(rw[ColumnNames.Metadata.FechaCertificacion].ToString())
            };
            // A DBNull Total becomes 0.
            gInfo.Total = rw[ColumnNames.Metadata.Total] != DBNull.Value ? Convert.ToDouble(rw[ColumnNames.Metadata.Total]) : 0;
            gInfo.TipoComprobante = tipoComprobante;
            // Cancelado is the inverse of Vigente.
            gInfo.Cancelado = !Convert.ToBoolean(rw[ColumnNames.Metadata.Vigente].ToString());
            gInfo.Origen = origen;
            gInfo.Mes = mes;
            gInfo.Año = anio;
            gInfo.AgrupacionId = agrupacionId;
            // A missing cancellation date becomes DateTime.MinValue.
            gInfo.FechaCancelacion = rw[ColumnNames.Metadata.FechaCancelacion] != DBNull.Value ? Convert.ToDateTime(rw[ColumnNames.Metadata.FechaCancelacion]) : new DateTime();

            return gInfo;
        }

        /// <summary>
        /// Copies the master's UUID, total, dates and both parties into a comprobante. IdgMaestra
        /// takes gInfo.ID as it stands at call time.
        /// </summary>
        public Guardata.Core.EntityObjects.CLS_gComprobanteInfo GetComprobanteFromMaestra(CLS_gMaestraInfo gInfo)
        {
            Guardata.Core.EntityObjects.CLS_gComprobanteInfo cInfo = new Guardata.Core.EntityObjects.CLS_gComprobanteInfo()
            {
                IdgMaestra = gInfo.ID,
                UUID = gInfo.uuid,
                Total = gInfo.Total,
                InvoiceDate = gInfo.FechaFacturacion,
                FechaTimbrado=gInfo.FechaTimbrado,
                EmisorRFC = gInfo.RFCEmisor,
                EmisorRazonSocial = gInfo.RazonSocialEmisor,
                ReceptorRFC = gInfo.RFCReceptor,
                ReceptorRazonSocial = gInfo.RazonSocialReceptor
            };

            return cInfo;
        }

        #endregion LoadHTML

        #endregion BrowserProcessInvoices

        #region GetNextInvoice

        /// <summary>
        /// Queue helpers filter by CurrentCFDIType, so switching the type changes which RFCs they
        /// see. This one is true while any RFC of the current type is pending.
        /// </summary>
        public static bool CanGetNextRFC()
        {
            string str = string.Format("{0}=false and {1}={2}", ColumnNames.RFCs.IsProcessed, ColumnNames.RFCs.RFCType, (int)CurrentCFDIType);
            return RFCs.Select(str).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Returns the first pending RFC of the current type. Call CanGetNextRFC first, because an
        /// empty match makes [0] throw.
        /// </summary>
        public static string GetNextRFC()
        {
            string str = string.Format("{0}=false and {1}={2}", ColumnNames.RFCs.IsProcessed, ColumnNames.RFCs.RFCType, (int)CurrentCFDIType);
            return RFCs.Select(str)[0][ColumnNames.RFCs.RFC].ToString();
        }

        /// <summary>
        /// Needs VerifyRFCsColumns to have created RFCs. No check stops the same RFC being queued
        /// twice.
        /// </summary>
        public static void AddRFC(string _rfc, CFDIType T)
        {
            DataRow row = RFCs.NewRow();
            row[ColumnNames.RFCs.RFC] = _rfc;
            row[ColumnNames.RFCs.RFCType] = (int)T;
            row[ColumnNames.RFCs.IsProcessed] = false;
            // Ids come from Rows.Count+1, which stays unique only while no rows are removed.
            row[ColumnNames.RFCs.Id] = RFCs.Rows.Count + 1;
            RFCs.Rows.Add(row);
        }

        /// <summary>
        /// Marks the first row matching the RFC and the current type. Select runs three times and
        /// returns that same row each time. An RFC not queued for this type makes [0] throw.
        /// </summary>
        public static void SetRFCAsProcessed(string _rfc)
        {
            string str = string.Format("{0}='{1}' and {2}={3}", ColumnNames.RFCs.RFC, _rfc, ColumnNames.RFCs.RFCType, (int)CurrentCFDIType);
            RFCs.Select(str)[0].BeginEdit();
            RFCs.Select(str)[0][ColumnNames.RFCs.IsProcessed] = true;
            RFCs.Select(str)[0].EndEdit();
        }

        /// <summary>
        /// True when any RFC, processed or not, is queued for the current type.
        /// </summary>
        public static bool HasRFC()
        {
            string str = string.Format("{0}={1}", ColumnNames.RFCs.RFCType, (int)CurrentCFDIType);
            return RFCs.Select(str).Count() > 0 ? true : false;
        }

        /// <summary>
        /// True until some RFC of the current type has been marked processed.
        /// </summary>
        public static bool IsFirstRFC()
        {
            string str = string.Format("{0}={1} and {2}=true",
                ColumnNames.RFCs.RFCType, (int)CurrentCFDIType, ColumnNames.RFCs.IsProcessed);
            return RFCs.Select(str).Count() <= 0 ? true : false;
        }

        /// <summary>
        /// Marks pending RFCs of both types processed, so CanGetNextRFC then returns false for
        /// either type.
        /// </summary>
        public static void SetAllRFCsAsProcessed()
        {
            string str = string.Format("{0}={1}",
                                    ColumnNames.RFCs.IsProcessed, false);

            var dr = RFCs.Select(str);

            foreach (var row in dr)
            {
                row.BeginEdit();
                row[ColumnNames.RFCs.IsProcessed] = true;
                row.EndEdit();
            }
        }

        #endregion GetNextInvoice

        #region VerifyUUIDsColumns

        /// <summary>
        /// Id is the primary key. UUIDType is a string column, so the stored (int)T is kept as its
        /// digits, for example "1" for Received.
        /// </summary>
        public static void VerifyUUIDsColumns()
        {
            if (UUIDs == null)
                UUIDs = new DataTable("UUIDs");

            if (UUIDs.Columns.Count == 0)
            {
                UUIDs.Columns.Add(new DataColumn(ColumnNames.UUIDs.Id, typeof(int)));
                UUIDs.Columns.Add(new DataColumn(ColumnNames.UUIDs.UUID, typeof(string)));
                UUIDs.Columns.Add(new DataColumn(ColumnNames.UUIDs.UUIDType, typeof(string)));
                UUIDs.Columns.Add(new DataColumn(ColumnNames.UUIDs.IsProcessed, typeof(bool)));
                UUIDs.PrimaryKey = new DataColumn[] { UUIDs.Columns[ColumnNames.UUIDs.Id] };
            }
        }

        #endregion VerifyUUIDsColumns

        #region GetNextUUID

        /// <summary>
        /// True while any UUID of the current type is pending.
        /// </summary>
        public static bool CanGetNextUUID()
        {
            string str = string.Format("{0}=false and {1}={2}",
                ColumnNames.UUIDs.IsProcessed, ColumnNames.UUIDs.UUIDType, (int)CurrentCFDIType);
            return UUIDs.Select(str).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Returns the first pending UUID of the current type. Call CanGetNextUUID first, because
        /// an empty match makes [0] throw.
        /// </summary>
        public static string GetNextUUID()
        {
            string str = string.Format("{0}=false and {1}={2}",
                ColumnNames.UUIDs.IsProcessed, ColumnNames.UUIDs.UUIDType, (int)CurrentCFDIType);
            return UUIDs.Select(str)[0][ColumnNames.UUIDs.UUID].ToString();
        }

        /// <summary>
        /// Needs VerifyUUIDsColumns to have created UUIDs. Ids are Rows.Count+1, and duplicate
        /// UUIDs are accepted.
        /// </summary>
        public static void AddUUID(string _uuid, CFDIType T)
        {
            DataRow row = UUIDs.NewRow();
            row[ColumnNames.UUIDs.UUID] = _uuid;
            row[ColumnNames.UUIDs.UUIDType] = (int)T;
            row[ColumnNames.UUIDs.IsProcessed] = false;
            row[ColumnNames.UUIDs.Id] = UUIDs.Rows.Count + 1;
            UUIDs.Rows.Add(row);
        }

        /// <summary>
        /// Marks the first row matching the UUID and the current type. An unqueued UUID makes [0]
        /// throw.
        /// </summary>
        public static void SetUUIDAsProcessed(string _uuid)
        {
            string str = string.Format("{0}='{1}' and {2}={3}",
                ColumnNames.UUIDs.UUID, _uuid, ColumnNames.UUIDs.UUIDType, (int)CurrentCFDIType);
            UUIDs.Select(str)[0].BeginEdit();
            UUIDs.Select(str)[0][ColumnNames.UUIDs.IsProcessed] = true;
            UUIDs.Select(str)[0].EndEdit();
        }

        /// <summary>
        /// True when any UUID is queued for the current type.
        /// </summary>
        public static bool HasUUID()
        {
            string str = string.Format("{0}={1}",
                ColumnNames.UUIDs.UUIDType, (int)CurrentCFDIType);
            return UUIDs.Select(str).Count() > 0 ? true : false;
        }

        /// <summary>
        /// True until some UUID of the current type has been marked processed.
        /// </summary>
        public static bool IsFirstUUID()
        {
            string str = string.Format("{0}={1} and {2}=true",
                ColumnNames.UUIDs.UUIDType, (int)CurrentCFDIType, ColumnNames.UUIDs.IsProcessed);
            return UUIDs.Select(str).Count() <= 0 ? true : false;
        }

        /// <summary>
        /// Marks pending UUIDs of both types processed.
        /// </summary>
        public static void SetAllUUIDsAsProcessed()
        {
            string str = string.Format("{0}={1}",
                                    ColumnNames.UUIDs.IsProcessed, false);

            var dr = UUIDs.Select(str);

            foreach (var row in dr)
            {
                row.BeginEdit();
                row[ColumnNames.UUIDs.IsProcessed] = true;
                row.EndEdit();
            }
        }


        #endregion GetNextUUID

        #region Wait

        /// <summary>
        /// A WinForms timer, so its Tick runs on the UI thread only while messages are pumped. That
        /// is why each wait loop calls DoEvents.
        /// </summary>
        private static System.Windows.Forms.Timer WaitTimer { get; set; }
        private static bool TimeOutExpired { get; set; }

        /// <summary>
        /// Tick stops the timer before flagging the timeout, so each StartWait produces at most one
        /// expiry.
        /// </summary>
        private static void WaitTimer_Tick(object sender, EventArgs e)
        {
            EndWait();
            TimeOutExpired = true;
        }

        /// <summary>
        /// Creates and wires the timer on the first call only, so the Tick handler is attached
        /// once.
        /// </summary>
        private static void StartWait()
        {
            if (WaitTimer == null)
            {
                WaitTimer = new System.Windows.Forms.Timer();
                WaitTimer.Tick += new EventHandler(WaitTimer_Tick);
            }
            // 60000 ms while SelectByDate waits and 180000 ms otherwise. TimeOutExpired is cleared
            // after Start, and no Tick can run in between because ticks need the message loop.
            WaitTimer.Interval = IsSelectingByDate ? 60000 : 180000;//1 o 3 min
            WaitTimer.Start();
            TimeOutExpired = false;
        }

        /// <summary>
        /// Needs a prior StartWait, which creates the timer; before that, WaitTimer is null.
        /// </summary>
        private static void EndWait()
        {
            WaitTimer.Stop();
        }

        #endregion Wait

        #region Grupos

        /// <summary>
        /// Cuts each day into Parts slots starting at midnight. For Parts=4, a day gives
        /// 00:00:00-05:59:59, 06:00:00-11:59:59, 12:00:00-17:59:59 and 18:00:00-23:59:59.
        /// </summary>
        public static DataTable SplitDates(List<DateTime> DateList, int Parts)
        {
            try
            {
                // Up to 24 parts, slots are 24/Parts hours, rounded down by integer division.
                // Parts=48 gives 30-minute slots, and any other larger value gives 15-minute
                // slots. Parts=0 throws DivideByZeroException here.
                int DivBy = Parts <= 24 ? 24 / Parts : (Parts == 48 ? 30 : 15);
                DataTable Result = new DataTable();
                Result.Columns.Add("StartDate", Type.GetType("System.DateTime"));
                Result.Columns.Add("EndDate", Type.GetType("System.DateTime"));

                foreach (DateTime Day in DateList)
                {
                    for (int HH = 0; HH < Parts; HH++)
                    {
                        DataRow Row = Result.NewRow();

                        if (Parts <= 24)
                        {
                            Row["StartDate"] = Day.Date.AddHours(DivBy * HH);
                            Row["EndDate"] = Day.Date.AddHours(DivBy * (HH + 1)).AddSeconds(-1);
                        }
                        else
                        {
                            Row["StartDate"] = Day.Date.AddMinutes(DivBy * HH);
                            Row["EndDate"] = Day.Date.AddMinutes(DivBy * (HH + 1)).AddSeconds(-1);
                        }

                        // Each row is inserted at the top, so the table lists the last day's last
                        // slot first. Ranks added in that order leave the earliest slot with the
                        // highest Id, and it is searched first.
                        Result.Rows.InsertAt(Row, 0);
                    }
                }
                return Result;
            }
            catch (Exception Ex)
            {
                // The failure is rethrown with a prefix and only the inner message; the original
                // exception is not attached.
                throw new Exception(string.Format("SplitDays: {0}", Ex.Message));
            }
        }

        /// <summary>
        /// Seeds invoice ranks from ini to fin as ParentId 0 ranks. With PartDay1 equal to 1, the
        /// period is cut into blocks of IntervalDays from the end backwards. Otherwise each day is
        /// split with SplitDates.
        /// </summary>
        public static void SetInitialsRanksInvoice(DateTime ini, DateTime fin, CFDIType T)
        {
            int IntervalDays = GeneralConfig.IntervalDays;
            int PartDays = GeneralConfig.PartDay1;
            TimeSpan TI = fin - ini;

            // IntervalDays must be above 0, or the division below throws when the period exceeds
            // it.
            if (PartDays == 1)
            {
                if (TI.TotalDays <= IntervalDays)
                {
                    AddRank(ini, fin, T, 0);
                }
                else
                {
                    // Integer division happens before the conversion to double. For 2020-01-01
                    // 00:00:00 to 01-10 23:59:59 with IntervalDays=3, TI.Days=9 and Operate=3.
                    double Operate = TI.Days / IntervalDays;
                    DateTime TempFin = ini;

                    for (int i = 0; i < Operate; i++)
                    {
                        // Blocks are cut from the end: 01-08 00:00:00-01-10 23:59:59, then
                        // 01-05-01-07, then 01-02-01-04. Each time, fin moves to one second before
                        // the block just added.
                        TempFin = fin.AddDays(IntervalDays * -1).AddSeconds(1);
                        AddRank(TempFin, fin, T, 0);
                        fin = TempFin.AddSeconds(-1);
                    }

                    // In the example the leftover 01-01 00:00:00-23:59:59 becomes the last rank
                    // added. It has the highest Id, so it is searched first.
                    if ((TempFin - ini).TotalSeconds > 0)
                    {
                        AddRank(ini, fin, T, 0);
                    }
                }
            }
            else
            {
                // Every calendar day from ini for TI.Days+1 days is passed to SplitDates. Slots
                // start at each day's midnight, so the times of ini and fin are not applied.
                List<DateTime> AllDays = new List<DateTime>();

                for (int i = 0; i <= TI.Days; i++)
                    AllDays.Add(ini.AddDays(i));

                DataTable Ranges = SplitDates(AllDays, PartDays);

                foreach (DataRow Range in Ranges.Rows)
                    AddRank(Convert.ToDateTime(Range[0]), Convert.ToDateTime(Range[1]), T, 0);
            }
        }

        /// <summary>
        /// Seeds received ranks as one-day blocks per calendar-month segment, or as SplitDates
        /// slots when PartDay2 is not 1. Every complete month that starts at midnight on day 1 is
        /// also registered for a month-wide attempt.
        /// </summary>
        public static void SetInitialsRanksReceived(DateTime ini, DateTime fin, CFDIType T)
        {
            // Received ranks are always cut into single days in the block mode, whatever
            // GeneralConfig.IntervalDays holds.
            int IntervalDays = 1;
            int PartDays = GeneralConfig.PartDay2;
            DataTable MonthRanks = new DataTable();
            MonthRanks.Columns.Add("IniMonth", typeof(DateTime));
            MonthRanks.Columns.Add("EndMonth", typeof(DateTime));

            TimeSpan TS = fin.Subtract(ini);

            if (PartDays == 1)
            {
                DateTime Date = ini;
                DateTime CDate = ini;

                // Walks each day from ini. j counts the days since the current segment began, and
                // a segment closes on the last day of each month. For 2020-01-15 to 03-10
                // 23:59:59, the segments are 01-15 to 01-31 23:59:59, 02-01 to 02-29 23:59:59, and
                // 03-01 to 03-10 23:59:59.
                for (int j = 0, i = 0; i <= TS.Days; i++)
                {
                    bool Checked = false;

                    // On a month's last day, the segment starts j days earlier and ends at that
                    // day's last second, given an ini at midnight.
                    if (Date.Day == (DateTime.DaysInMonth(Date.Year, Date.Month)))
                    {
                        MonthRanks.Rows.Add(Date.AddDays(j * -1), Date.AddDays(1).AddSeconds(-1));

                        // Only a segment that starts exactly at midnight on day 1 matches. In the
                        // example, February is registered and the partial January is not.
                        var rows = MonthRanks.Select(string.Format("IniMonth='{0}'", new DateTime(Date.Year, Date.Month, 1, 0, 0, 0)));
                        if (rows != null && rows.Length != 0)
                            AddMonthReceived(Date.AddDays(j * -1), Date.AddDays(1).AddSeconds(-1));

                        // CDate keeps the end of the last closed month. The trailing partial
                        // segment starts one second after it, or at ini itself when the period is
                        // a single day.
                        CDate = Date.AddDays(1).AddSeconds(-1);
                        Date = Date.AddDays(1);
                        j = 0;
                        Checked = true;
                    }
                    else
                        if (i == TS.Days)
                            if (CDate < fin)
                                MonthRanks.Rows.Add(TS.Days == 0 ? CDate : CDate.AddSeconds(1), fin);

                    // Date and j advance by one day unless a month was just closed, where they
                    // were already moved and reset.
                    if (!Checked)
                    {
                        Date = Date.AddDays(1);
                        j++;
                    }
                }

                // Segments are processed from the last month back to the first, and each segment
                // is cut from its end. The earliest day of the earliest segment is therefore added
                // last and searched first.
                for (int d = MonthRanks.Rows.Count - 1; d >= 0; d--)
                {
                    DateTime iM = Convert.ToDateTime(MonthRanks.Rows[d]["IniMonth"]);
                    DateTime fM = Convert.ToDateTime(MonthRanks.Rows[d]["EndMonth"]);

                    TimeSpan TM = fM - iM;

                    // A segment of one day or less becomes a single rank.
                    if (TM.TotalDays <= IntervalDays)
                    {
                        AddRank(iM, fM, T, 0);
                    }
                    else
                    {
                        // February 2020 spans 28 days 23:59:59, so Operate=28: ranks 02-29 back to
                        // 02-02 are cut, and the leftover 02-01 00:00:00-23:59:59 is added after
                        // them.
                        double Operate = TM.Days / IntervalDays;
                        DateTime TempFin = iM;

                        for (int i = 0; i < Operate; i++)
                        {
                            TempFin = fM.AddDays(IntervalDays * -1).AddSeconds(1);
                            AddRank(TempFin, fM, T, 0);
                            fM = TempFin.AddSeconds(-1);
                        }

                        if ((TempFin - iM).TotalSeconds > 0)
                        {
                            AddRank(iM, fM, T, 0);
                        }
                    }
                }
            }
            else
            {
                // Same day-by-day slotting as the invoice seeding, using PartDay2. No months are
                // registered in this mode.
                List<DateTime> AllDays = new List<DateTime>();

                for (int i = 0; i <= TS.Days; i++)
                    AllDays.Add(ini.AddDays(i));

                DataTable Ranges = SplitDates(AllDays, PartDays);

                foreach (DataRow Range in Ranges.Rows)
                    AddRank(Convert.ToDateTime(Range[0]), Convert.ToDateTime(Range[1]), T, 0);
            }
        }

        #endregion Grupos

        #region Launch

        /// <summary>
        /// Starts the executable in the application's startup folder, hidden. Its arguments are the
        /// user's login, an empty quoted argument, a mode code, the session Id and the project
        /// code.
        /// </summary>
        public static void LaunchDownload()
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Application.StartupPath, "AuditaNET.exe");
            string arguments = string.Format(@"{0} {1} {2} {3} [ProjectId={4}]",
                            PROCNASA.GLOBAL.gUsuario.Login, "\"\"",
                            "ANBM",
                            CurrentSettings.Id.ToString(),
                            PROCNASA.GLOBAL.CONFIG.ProjectCode);
            p.StartInfo.Arguments = arguments;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            // The password is placed in this process's environment before Start, so the child
            // process inherits it.
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, PROCNASA.GLOBAL.gUsuario.Password);
            p.Start();
            // Set after Start so BuildAndSaveCFDIs does not launch a second download for later
            // pages.
            DownloadRunning = true;

        }

        /// <summary>
        /// Same launch as LaunchDownload with another mode code. The extra argument 0 marks the
        /// invoice import.
        /// </summary>
        public static void LaunchImport()
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Application.StartupPath, "AuditaNET.exe");
            // The trailing 0 separates this from LaunchImportReceived, which passes 1 in the same
            // position.
            string arguments = String.Format(@"{0} {1} {2} {3} 0 [ProjectId={4}]",
                            PROCNASA.GLOBAL.gUsuario.Login, "\"\"",
                            "ANBN",
                            CurrentSettings.Id.ToString(),
                            PROCNASA.GLOBAL.CONFIG.ProjectCode);
            p.StartInfo.Arguments = arguments;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, PROCNASA.GLOBAL.gUsuario.Password);
            p.Start();
            ImportRunning = true;
        }

        /// <summary>
        /// Received counterpart of LaunchImport, with its own running flag so both imports can be
        /// started.
        /// </summary>
        public static void LaunchImportReceived()
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Application.StartupPath, "AuditaNET.exe");
            // Identical to the invoice import arguments except for the 1.
            string arguments = string.Format(@"{0} {1} {2} {3} 1 [ProjectId={4}]",
                            PROCNASA.GLOBAL.gUsuario.Login, "\"\"",
                            "ANBN",
                            CurrentSettings.Id.ToString(),
                            PROCNASA.GLOBAL.CONFIG.ProjectCode);
            p.StartInfo.Arguments = arguments;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, PROCNASA.GLOBAL.gUsuario.Password);
            p.Start();
            ImportReceivedRunning = true;
        }

        /// <summary>
        /// Starts the report mode with the session Id and IsAutoImport as 1 or 0. No running flag
        /// is kept, so each call starts a new process.
        /// </summary>
        public static void LaunchReport()
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Application.StartupPath, "AuditaNET.exe");
            // The sixth placeholder carries the project code after the IsAutoImport flag.
            string arguments = String.Format(@"{0} {1} {2} {3} {4} [ProjectId={5}]",
                            PROCNASA.GLOBAL.gUsuario.Login, "\"\"",
                            "ANBO",
                            CurrentSettings.Id.ToString(),
                            IsAutoImport ? 1 : 0,
                            PROCNASA.GLOBAL.CONFIG.ProjectCode);
            p.StartInfo.Arguments = arguments;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, PROCNASA.GLOBAL.gUsuario.Password);
            p.Start();
        }

        /// <summary>
        /// Starts the cancelled-report mode. Result takes the position where the other launches
        /// pass the session Id.
        /// </summary>
        public static void LaunchReportCancelled(string Result)
        {
            Process p = new Process();
            p.StartInfo.FileName = Path.Combine(Application.StartupPath, "AuditaNET.exe");
            // Result is inserted as it is, so a value containing spaces splits into several
            // arguments.
            string arguments = string.Format(@"{0} {1} {2} {3} [ProjectId={4}]",
                            PROCNASA.GLOBAL.gUsuario.Login, "\"\"",
                            "ANBP",
                            Result,
                            PROCNASA.GLOBAL.CONFIG.ProjectCode);
            p.StartInfo.Arguments = arguments;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable(CLS_Execute.PasswordVariable, PROCNASA.GLOBAL.gUsuario.Password);
            p.Start();
        }

        #endregion Launch

        #region Save Process

        public static int SaveProcessENC()
        {
            return 0;
        }

        public static int SaveProcessDET()
        {
            return 0;
        }

        #endregion Save Process

        #region VerifyRFCColumns

        /// <summary>
        /// Creates RFCs with Id as primary key. AddRFC needs the table to exist.
        /// </summary>
        public static void VerifyRFCsColumns()
        {
            if (RFCs == null)
                RFCs = new DataTable("RFCs");

            if (RFCs.Columns.Count == 0)
            {
                RFCs.Columns.Add(new DataColumn(ColumnNames.RFCs.Id, typeof(int)));
                RFCs.Columns.Add(new DataColumn(ColumnNames.RFCs.RFC, typeof(string)));
                // RFCType is a string column, so the stored (int)T is kept as its digits, for
                // example "0" for Invoice.
                RFCs.Columns.Add(new DataColumn(ColumnNames.RFCs.RFCType, typeof(string)));
                RFCs.Columns.Add(new DataColumn(ColumnNames.RFCs.IsProcessed, typeof(bool)));
                RFCs.PrimaryKey = new DataColumn[] { RFCs.Columns[ColumnNames.RFCs.Id] };
            }
        }

        #endregion VerifyRFCColumns
    }
}
