/*
 * Tracks a SAT CFDI search, download and import run for one process id, turning counts into
 * percentages and status text held in private string fields. ctrlProgress_Load computes the search
 * total once, from either the RFC count or the seconds in the date range times the number of CFDI
 * types. Each Refresh overload then adds its share to the search percentage and calls
 * TimerUpdater_Tick directly. The tick also runs every ten seconds from a Windows Forms timer: it
 * reads download and import counts through GetCountProcessed and combines the three phases into
 * one overall figure. Every public and event method swallows exceptions, so a failure ends the
 * call quietly with whatever fields it had already set.
 */
using System;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    public class CLS_SATProgress
    {
        /// <summary>
        /// The constructor fills this from CONFIG.SystemConnectionString when it is empty;
        /// GetCountCFDITypes reads it, but GetCountProcessed does not.
        /// </summary>
        public string ConnectionString { get; set; }

        private DateTime GlobalStartDate;
        private DateTime GlobalEndDate;
        private int ProcessId = 0;

        /// <summary>
        /// Denominators: for search, the RFC count or the seconds to cover times the type
        /// multiplier; for download, the ReadyToDownload count; for import, downloaded plus
        /// cancelled received.
        /// </summary>
        private double TotalProgressSearch = 0;
        private double TotalProgressDownload = 0;
        private double TotalProgressImport = 0;

        /// <summary>
        /// Percentages from 0 to 100 derived from the totals above; the tick does nothing while
        /// CurrentProgressSearch is still 0.
        /// </summary>
        private double CurrentProgressSearch = 0;       
        private double CurrentProgressDownload = 0;
        private double CurrentProgressImport = 0;

        /// <summary>
        /// In normal mode these counts come from the database; in cancelled mode the cancelled
        /// counts are built up from FoundCancelled instead.
        /// </summary>
        private double FoundCFD = 0;
        private double CancelledInvoicesCFD = 0;
        private double CancelledReceivedCFD = 0;
        private double DownloadedCFD = 0;
        private double ImportedCFD = 0;

        /// <summary>
        /// Number of RFC Refresh calls so far, shown as the position out of the total.
        /// </summary>
        private int CounterRFC = 0;

        /// <summary>
        /// Copied from SATProcess; once all three are true, the tick stops the timer and no longer
        /// queries.
        /// </summary>
        private bool SearchFinished = false;
        private bool DownloadFinished = false;
        private bool ImportFinished = false;

        public bool SearchCancelled { get; set; }
        public bool SearchBothCFDIType { get; set; }
        public bool SearchCancelledInProcess { get; set; }

        /// <summary>
        /// Batch size set by the caller before each Refresh in cancelled mode: Refresh adds it to
        /// the per-type count, then the tick adds it to FoundCFD and clears it to 0.
        /// </summary>
        public int FoundCancelled { get; set; }
        public int SearchByRFC { get; set; }

        private string CFDITypeName = string.Empty;
        private string SearchProgressLabelText = "";
        private string DownloadProgressLabelText = "";
        private string ImportProgressLabelText = "";
        private string FoundLabelText = "";
        private string CancelledInvoicesLabelText = "";
        private string CancelledReceivedLabelText = "";
        private string SearchingLabelText = "";
        private string DownloadedLabelText = "";
        private string ImportedLabelText = "";
        private string TotalProgressLabelText = "";

        private System.Windows.Forms.Timer TimerUpdater;

        /// <summary>
        /// No initializer sets ConnectionString, so it is null here and takes the system connection
        /// string; a caller can still replace it afterwards.
        /// </summary>
        public CLS_SATProgress(int ProcessId, DateTime GlobalStartDate, DateTime GlobalEndDate)
        {
            if (string.IsNullOrEmpty(ConnectionString)) ConnectionString = CONFIG.SystemConnectionString;
            this.ProcessId = ProcessId;
            this.GlobalStartDate = GlobalStartDate;
            this.GlobalEndDate = GlobalEndDate;
        }

        private void ctrlProgress_Load(object sender, EventArgs e)
        {
            try
            {
                SearchProgressLabelText = "0.00%";
                DownloadProgressLabelText = "0.00%";
                ImportProgressLabelText = "0.00%";
                // In cancelled mode the multiplier is 2 for both CFDI types and 2 again for
                // in-process cancellations, so up to 4 passes over the range.
                if (SearchCancelled)
                {
                    int multipacant = (SearchBothCFDIType ? 2 : 1) * (SearchCancelledInProcess ? 2 : 1);
                    // Example: a range from one day to the next gives End.Date+1 − Start.Date = 2
                    // days = 172800 seconds, times 4 = 691200; AddDays(1) makes the whole last day
                    // count.
                    if (SearchByRFC > 0) TotalProgressSearch = SearchByRFC;
                    else TotalProgressSearch = (GlobalEndDate.Date.AddDays(1) - GlobalStartDate.Date).TotalSeconds * multipacant;
                }
                else
                {
                    // GetCountCFDITypes returns 0, 1 or 2 (1 on a query error); with 0 the total
                    // stays 0, so neither Refresh nor the tick changes anything.
                    if (SearchByRFC > 0) TotalProgressSearch = SearchByRFC;
                    else TotalProgressSearch = (GlobalEndDate.Date.AddDays(1) - GlobalStartDate.Date).TotalSeconds * GetCountCFDITypes(ProcessId);
                }

                TimerUpdater = new System.Windows.Forms.Timer();
                TimerUpdater.Tick += new EventHandler(TimerUpdater_Tick);
                // 10000 ms: the database is polled every ten seconds in addition to the direct
                // calls from Refresh.
                TimerUpdater.Interval = 10000;
                TimerUpdater.Start();
            }
            catch (Exception)
            {
            }
        }

        private void TimerUpdater_Tick(object sender, EventArgs e)
        {
            try
            {
                // Nothing updates until the search total exists and at least one Refresh has
                // advanced the search.
                if (TotalProgressSearch > 0 && CurrentProgressSearch > 0)
                {
                    if (!SearchCancelled)
                    {
                        if (!SearchFinished || !DownloadFinished || !ImportFinished)
                        {
                            // If the query fails this is null, dt.Rows throws, and the catch below
                            // ends the tick silently.
                            DataTable dt = GetCountProcessed(ProcessId);
                            if (dt.Rows.Count > 0)
                            {
                                
                                TotalProgressDownload = Convert.ToInt32(dt.Rows[0]["ReadyToDownload"]);
                                FoundCFD = Convert.ToInt32(dt.Rows[0]["Found"]);
                                CancelledInvoicesCFD = Convert.ToInt32(dt.Rows[0]["CancelledInvoices"]);
                                CancelledReceivedCFD = Convert.ToInt32(dt.Rows[0]["CancelledReceived"]);
                                // The counts above are kept even while a finished flag is still
                                // NULL, but the labels and percentages below wait for a tick where
                                // all three flags are set.
                                if (dt.Rows[0]["SearchFinished"].Equals(DBNull.Value)) return;
                                if (dt.Rows[0]["DownloadFinished"].Equals(DBNull.Value)) return;
                                if (dt.Rows[0]["ImportFinished"].Equals(DBNull.Value)) return;
                                SearchFinished = Convert.ToBoolean(dt.Rows[0]["SearchFinished"]);
                                DownloadFinished = Convert.ToBoolean(dt.Rows[0]["DownloadFinished"]);
                                ImportFinished = Convert.ToBoolean(dt.Rows[0]["ImportFinished"]);


                                FoundLabelText = string.Format("Encontrados: {0}", FoundCFD);
                                CancelledInvoicesLabelText = string.Format("Emitidos cancelados: {0}", CancelledInvoicesCFD);
                                CancelledReceivedLabelText = string.Format("Recibidos cancelados: {0}", CancelledReceivedCFD);

                                if (TotalProgressDownload > 0)
                                {
                                    // Once downloads reach the total, the count is frozen;
                                    // clamping keeps the percentage at or below 100.
                                    if (DownloadedCFD < TotalProgressDownload)
                                    {
                                        DownloadedCFD = Convert.ToInt32(dt.Rows[0]["Downloaded"]);
                                        if (DownloadedCFD > TotalProgressDownload) DownloadedCFD = TotalProgressDownload;
                                        // Cancelled received CFDI are left out of ReadyToDownload
                                        // yet still count toward the import total, which grows
                                        // with each download.
                                        TotalProgressImport = DownloadedCFD + CancelledReceivedCFD;
                                    }
                                    // Example: a total of 200 with 50 downloaded gives 0.5 × 50 =
                                    // 25.00%.
                                    CurrentProgressDownload = (100 / TotalProgressDownload) * DownloadedCFD;
                                    DownloadProgressLabelText = CurrentProgressDownload.ToString("N2") + "%";
                                    DownloadedLabelText = string.Format("Descargados: {0} de {1}", DownloadedCFD.ToString(), TotalProgressDownload.ToString());
                                }
                                if (TotalProgressImport > 0)
                                {
                                    if (ImportedCFD < TotalProgressImport)
                                    {
                                        ImportedCFD = Convert.ToInt32(dt.Rows[0]["Imported"]);
                                        if (ImportedCFD > TotalProgressImport) ImportedCFD = TotalProgressImport;
                                    }
                                    CurrentProgressImport = (100 / TotalProgressImport) * ImportedCFD;
                                    ImportProgressLabelText = CurrentProgressImport.ToString("N2") + "%";
                                    ImportedLabelText = string.Format("Importados: {0} de {1}", ImportedCFD.ToString(), TotalProgressImport.ToString());
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            // All phases are finished, so the timer stops, but the overall figure
                            // below is still recalculated from the last values.
                            TimerUpdater.Stop();
                        }
                        // Each later phase is scaled by the earlier ones: search 100, download 50
                        // and import 50 give 100, 50 and 25, averaged to 58.33%.
                        double TotalProgress1 = CurrentProgressSearch;
                        double TotalProgress2 = (TotalProgress1 * CurrentProgressDownload) / 100;
                        double TotalProgress3 = (TotalProgress2 * CurrentProgressImport) / 100;

                        TotalProgressLabelText = (((TotalProgress1 + TotalProgress2 + TotalProgress3) / 3)).ToString("N2") + "%";
                        if (SearchFinished)
                        {
                            SearchingLabelText = "Búsqueda completada";
                            SearchProgressLabelText = Math.Round(CurrentProgressSearch).ToString("N2") + "%";
                        }
                    }
                    else
                    {
                        // Moves the latest batch into the running total and clears it, so a later
                        // tick does not add it twice.
                        FoundCFD += FoundCancelled;
                        FoundCancelled = 0;

                        FoundLabelText = string.Format("Cancelados encontrados: {0}", FoundCFD);
                        CancelledInvoicesLabelText = string.Format("Emitidos cancelados: {0}", CancelledInvoicesCFD);
                        CancelledReceivedLabelText = string.Format("Recibidos cancelados: {0}", CancelledReceivedCFD);

                        TotalProgressLabelText = CurrentProgressSearch.ToString("N2") + "%";
                        // Rounding lets an accumulated value such as 99.9999 still count as
                        // complete.
                        if (Math.Round(CurrentProgressSearch) >= 100)
                        {
                            SearchingLabelText = "Búsqueda completada";
                            SearchProgressLabelText = Math.Round(CurrentProgressSearch).ToString("N2") + "%";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Refresh(DateTime StartDate, DateTime EndDate, int CFDIType)
        {
            try
            {
                if (TotalProgressSearch > 0)
                {
                    // Adds the share of the range this chunk covers, including its last second:
                    // with one type over one day (86400 s total), a chunk from 00:00:00 to
                    // 23:59:59 adds (100/86400) × 86400 = 100%.
                    CurrentProgressSearch += (100.0 / TotalProgressSearch) * ((EndDate - StartDate).TotalSeconds + 1);
                    SearchProgressLabelText = CurrentProgressSearch.ToString("N2") + "%";

                    switch (CFDIType)
                    {
                        case 0: CFDITypeName = "emitidos"; break;
                        case 1: CFDITypeName = "recibidos"; break;
                        // An unknown type still advances the search percentage but skips the label
                        // text and the immediate tick.
                        default: return;
                    }
                    if (SearchCancelled)
                    {
                        CFDITypeName += " cancelados";
                        // This must run before the tick below, which clears FoundCancelled after
                        // adding it to FoundCFD.
                        if (CFDIType == 0) CancelledInvoicesCFD += FoundCancelled;
                        else CancelledReceivedCFD += FoundCancelled;
                    }

                    // Compared as formatted dates, so chunks within a single day show one date
                    // instead of a range.
                    if (StartDate.ToShortDateString() != EndDate.ToShortDateString())
                    {
                        SearchingLabelText = string.Format("Buscando {0} del {1} al {2}", CFDITypeName, StartDate.ToShortDateString(), EndDate.ToShortDateString());
                    }
                    else
                    {
                        SearchingLabelText = string.Format("Buscando {0} en {1}", CFDITypeName, StartDate.ToShortDateString());
                    }
                    // Forces an immediate update instead of waiting up to ten seconds for the
                    // timer.
                    TimerUpdater_Tick(null, null);
                }
            }
            catch (Exception)
            {

            }
        }

        public void Refresh(string RFC, int CFDIType)
        {
            try
            {
                if (TotalProgressSearch > 0)
                {
                    // Stops counting once the search reaches 100, so extra calls cannot push it
                    // past the end.
                    if (CurrentProgressSearch < 100)
                    {
                        // Each RFC is one unit: with 4 RFCs, every call adds 25%.
                        CurrentProgressSearch += (100.0 / TotalProgressSearch);
                        SearchProgressLabelText = CurrentProgressSearch.ToString("N2") + "%";

                        switch (CFDIType)
                        {
                            case 0: CFDITypeName = "emitidos"; break;
                            case 1: CFDITypeName = "recibidos"; break;
                            default: return;
                        }
                        if (SearchCancelled)
                        {
                            CFDITypeName += " cancelados";
                            if (CFDIType == 0) CancelledInvoicesCFD += FoundCancelled;
                            else CancelledReceivedCFD += FoundCancelled;
                        }

                        CounterRFC++;
                        SearchingLabelText = string.Format("Buscando {0}, {1} de {2}: {3}", CFDITypeName, CounterRFC, TotalProgressSearch, RFC);

                        TimerUpdater_Tick(null, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void HideWaitPanel()
        {
            
        }

        /// <summary>
        /// Returns one row for the process with its three finished flags and six counts from
        /// SATProcessCFDI, or null on error; it runs against CONFIG.SystemConnectionString, not the
        /// ConnectionString property.
        /// </summary>
        public DataTable GetCountProcessed(int ProcessId)
        {
            try
            {
                string query = string.Empty;

                query += string.Format("select SearchFinished, DownloadFinished, ImportFinished, {0}", "\n");
                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId) as Found, {0}", "\n");

                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId and CFDIType =0 and Cancelled = 1) as CancelledInvoices, {0}", "\n");
                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId and CFDIType = 1 and Cancelled = 1) as CancelledReceived, {0}", "\n");

                // Counts every row except cancelled received CFDI (type 1 with Cancelled = 1);
                // this is the download denominator the tick uses.
                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId and (CFDIType = 0 or Cancelled = 0)) as ReadyToDownload, {0}", "\n");
                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId and Downloaded = 1) as Downloaded, {0}", "\n");
                query += string.Format("(select count(*) from SATProcessCFDI where SessionId = A.ProcessId and Imported = 1) as Imported  {0}", "\n");
                query += string.Format("from SATProcess as A where A.ProcessId = {1} {0}", "\n", ProcessId);

                return SqlHelper.ExecuteDatatable(query, CONFIG.SystemConnectionString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int GetCountCFDITypes(int ProcessId)
        {
            try
            {
                // SaveInvoice and SaveReceived each count as 1 when set and 0 when unset or NULL,
                // so the result is 0, 1 or 2.
                string query = string.Format("select isnull(cast(SaveInvoice as int),0) + isnull(cast(SaveReceived as int),0) as Value from {0} where ProcessId = {1}", "SATProcess", ProcessId);
                return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
            }
            catch (Exception)
            {
                // Falls back to one type, so the search total stays positive after an error.
                return 1;
            }
        }
   }
}
