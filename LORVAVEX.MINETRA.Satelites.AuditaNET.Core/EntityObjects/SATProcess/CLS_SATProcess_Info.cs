/*
 * Carries the state of one download and import run as plain properties: the date range it covers,
 * start and end times, which documents and catalogues to import, finished flags and counters per
 * stage, and retry counts. No member sets a default of its own, so a new instance has every flag
 * false, every count zero and every date DateTime.MinValue until it is set.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess
{
    /// <summary>A run of the SAT download and import process: its range, options, progress and counters.</summary>
    public class CLS_SATProcess_Info
    {
        public int Id { get; set; }
        public string ProcessUser { get; set; }
        public DateTime InitialDate { get; set; }
        public DateTime FinalDate { get; set; }
        public DateTime StartOn { get; set; }
        public DateTime EndOn { get; set; }
        public bool SaveInvoice { get; set; }
        public bool SaveReceived { get; set; }
        public string Complement { get; set; }
        public bool SearchFinished { get; set; }
        public bool DownloadFinished { get; set; }
        public bool ImportFinished { get; set; }
        public bool ImportFinished2 { get; set; }
        /// <summary>
        /// The three counters are independent ints; nothing here ties one to another, for example
        /// that imports do not exceed downloads.
        /// </summary>
        public int AmountFind { get; set; }
        public int AmountDownload { get; set; }
        public int AmountImport { get; set; }
        public bool Overwrite { get; set; }
        public bool ImportClients { get; set; }
        public bool ImportSuppliers { get; set; }
        public bool ImportEmployes { get; set; }
        public bool ImportProducts { get; set; }
        public bool ImportSuplierProduct { get; set; }
        public bool ImportEmployesProduct { get; set; }
        public string Cookie { get; set; }
        public bool KeepFiles { get; set; }
        public int RetryImport { get; set; }
        public int RetryImportReceived { get; set; }
    }
}
