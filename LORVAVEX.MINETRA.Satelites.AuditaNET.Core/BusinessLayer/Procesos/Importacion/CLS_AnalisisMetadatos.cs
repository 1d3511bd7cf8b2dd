/*
 * Runs the metadata analysis as one ordered sequence in StartProcess. It checks the company and
 * the dates, sends a metadata request to the SAT and saves it once accepted. It then polls the
 * request until it leaves the accepted and in-process states, downloads the packages, counts CFDI
 * per day and writes the counts. InitialDate, FinalDate and Tipo must be set first.
 * ServerZeroConnect is optional, before the run, and ServerZeroDisconnect is called after it. Log
 * writes a daily text file and also keeps the last message in ServerZeroFeedBack, which is what a
 * monitor request gets back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Procesos.Importacion
{
    /// <summary>
    /// Metadata analysis (ANCT): asks the SAT for the metadata of the company's issued or received
    /// CFDI in a date range, waits for it, downloads it and stores how many CFDI each day has in the
    /// book SAT_CFDI_Diario, which the download request (ANCM) checks.
    /// </summary>
    public class CLS_AnalisisMetadatos
    {
        /// <summary>Minutes between verifications of the request, and how many are made before giving up.</summary>
        const int MinutosEspera = 1, Verificaciones = 180;

        /// <summary>
        /// Only the date part of both bounds is used, and FinalDate is inclusive.
        /// </summary>
        public DateTime InitialDate { get; set; }
        public DateTime FinalDate { get; set; }
        /// <summary>
        /// Decides whether the company's RFC goes into the request as issuer or as receiver.
        /// </summary>
        public CLS_SatCfdiDiarioInfo.Tipo Tipo { get; set; }
        /// <summary>
        /// Base folder under which AuditaNetTMP holds the logs and the downloaded packages.
        /// </summary>
        public string ExecutionPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Null until ServerZeroConnect succeeds; Disconnect uses ?. so a run without a monitor
        /// still ends cleanly.
        /// </summary>
        CLS_ServerZeroClient SZCliente;
        /// <summary>
        /// The last logged message, trimmed; it is returned to monitor requests as the process's
        /// current status.
        /// </summary>
        string ServerZeroFeedBack;

        /// <summary>
        /// A blank Id gets a new GUID. A connection failure is only logged, so the analysis can
        /// still run without a monitor.
        /// </summary>
        public void ServerZeroConnect(string Id)
        {
            try
            {
                var cliente = new CLS_ServerZeroClient.Client_Info
                {
                    Name = "Análisis de metadatos", Description = "Proceso para descargar metadatos de facturas.", Module = "AuditaNet",
                    Id = string.IsNullOrWhiteSpace(Id) ? Guid.NewGuid().ToString() : Id, Monitorable = false
                };
                SZCliente = new CLS_ServerZeroClient(cliente);
                // Every incoming request gets an answer. Only Monitor requests get OK set and the
                // last log message; any other kind gets a response with only its Id set.
                SZCliente.OnResquest += (sender, e) =>
                {
                    var response = new CLS_ServerZeroClient.Response(e.Id);
                    if (e.ResquestType == CLS_ServerZeroClient.eRequestType.Monitor) { response.OK = true; response.Description = ServerZeroFeedBack; }
                    sender.SendResponse(response);
                };
                SZCliente.Connect(Properties.Settings.Default.ServerZeroHostName, Properties.Settings.Default.ServerZeroPort, 1000);
            }
            catch (Exception ex) { Log("ServerZeroConnect: " + ex.Message); }
        }

        public void ServerZeroDisconnect()
        {
            // Errors on disconnect are swallowed, so it can be called whether or not the
            // connection was made.
            try { SZCliente?.Disconnect(); } catch { }
        }

        public void StartProcess()
        {
            Log("===|INICIA ANALISIS DE METADATOS|===");
            try
            {
                var company = new CLS_CompaniaBAL().GetCompaniaInfo();
                if (company == null || string.IsNullOrEmpty(company.Rfc)) throw new Exception("Falta configurar los datos de la empresa");
                // The date check compares days only, so equal dates with different times are
                // accepted.
                if (FinalDate.Date < InitialDate.Date) throw new Exception("La fecha final es menor a la inicial.");

                // FechaFinal is stretched to the last second of the final day: final day D becomes
                // D 23:59:59. Exactly one of RFCEmisor and RFCReceptor gets the company RFC.
                // CLS_SatCfdiDiario_BAL.ActualizarPorSolicitud reads the type back from RFCEmisor.
                var solicitud = new CLS_SolicitudInfo
                {
                    FechaSolicitud = DateTime.Now, FechaInicial = InitialDate.Date, FechaFinal = FinalDate.Date.AddDays(1).AddSeconds(-1),
                    RFCSolicitante = company.Rfc, TipoSolicitud = "Metadata", EstatusAuditaNET = CLS_SolicitudInfo.Estatus.Nueva,
                    RFCEmisor = Tipo == CLS_SatCfdiDiarioInfo.Tipo.Emitidos ? company.Rfc : null,
                    RFCReceptor = Tipo == CLS_SatCfdiDiarioInfo.Tipo.Recibidos ? company.Rfc : null
                };
                Log(string.Format("Enviando solicitud de metadatos al SAT del {0:yyyy-MM-dd} al {1:yyyy-MM-dd} ({2})...", InitialDate, FinalDate, Tipo));
                // A non-empty return is the error text of the send, not a status.
                string msg = CLS_SATWSProcess.SendRequestWSSAT(ref solicitud, global::AuditaNET.Requester.TipoDescargaMasivaTerceros.Metadata);
                if (!string.IsNullOrEmpty(msg)) throw new Exception(msg);
                // Any code other than "5000" is treated as a rejection, and the SAT's code and
                // message are reported.
                if (solicitud.CodEstatus != "5000") throw new Exception(string.Format("El SAT no aceptó la solicitud: {0} {1}", solicitud.CodEstatus, solicitud.Mensaje));
                solicitud.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.Aceptada;
                var solicitudBAL = new CLS_Solicitud_BAL();
                // The request is saved as accepted before polling, so it is recorded even if
                // verification later fails.
                solicitudBAL.Save(solicitud);

                CLS_VerificacionInfo verificacion = null;
                // Up to 180 checks, one minute apart, so about three hours at most. The loop stops
                // as soon as the status leaves Aceptada and EnProceso. If all checks run out, the
                // status is still one of those two and the Terminada check below throws.
                for (int i = 0; i < Verificaciones; i++)
                {
                    Log("Verificando solicitud " + solicitud.IdSolicitud + "...");
                    verificacion = CLS_SATWSProcess.VerifyRequestWSSAT(ref solicitud);
                    if (verificacion == null) throw new Exception("No se pudo obtener respuesta de la verificación.");
                    if (solicitud.EstatusAuditaNET != CLS_SolicitudInfo.Estatus.Aceptada && solicitud.EstatusAuditaNET != CLS_SolicitudInfo.Estatus.EnProceso) break;
                    Thread.Sleep(TimeSpan.FromMinutes(MinutosEspera));
                }
                // The verification and the request are saved whatever the outcome, so a rejected
                // or expired request keeps its final state.
                new CLS_Verificacion_BAL().Save(verificacion);
                solicitudBAL.Save(solicitud);
                if (solicitud.EstatusAuditaNET != CLS_SolicitudInfo.Estatus.Terminada)
                    throw new Exception(string.Format("La solicitud {0} quedó {1}: {2}", solicitud.IdSolicitud, solicitud.EstatusAuditaNET, verificacion.Mensaje));

                // One folder per request id, so the packages of different requests do not mix.
                string path = Path.Combine(ExecutionPath, "AuditaNetTMP", "Metadatos", solicitud.IdSolicitud);
                Directory.CreateDirectory(path);
                string error = string.Empty;
                var paquetes = CLS_SATWSProcess.DownloadFromSWSAT(ref solicitud, path, ref error);
                if (!string.IsNullOrEmpty(error)) throw new Exception(error);

                var porDia = new Dictionary<DateTime, int>();
                // The counts of all packages go into one dictionary, so a day split over several
                // packages is summed.
                foreach (var p in paquetes) Contar(p.RutaZip, porDia);
                Guardar(porDia, solicitud.Id);
                Log(string.Format("Análisis terminado: {0} CFDI en {1} paquetes.", porDia.Values.Sum(), paquetes.Count));
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                // The error is logged first, then passed to the caller as a plain Exception with
                // the same message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>Counts the CFDI of each metadata file of a package by the day of its FechaEmision.</summary>
        static void Contar(string rutaZip, Dictionary<DateTime, int> porDia)
        {
            // Every non-directory entry is read as '~'-separated text whose first line is the
            // header. The FechaEmision column is found by name, ignoring case and spaces. Entries
            // without it are skipped whole.
            using (var zip = ZipFile.Read(rutaZip))
                foreach (var entry in zip.Where(e => !e.IsDirectory))
                    using (var reader = new StreamReader(entry.OpenReader()))
                    {
                        string[] header = (reader.ReadLine() ?? string.Empty).Split('~');
                        int col = Array.FindIndex(header, h => h.Trim().Equals("FechaEmision", StringComparison.OrdinalIgnoreCase));
                        if (col < 0) continue;
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] f = line.Split('~');
                            DateTime fecha;
                            // Rows shorter than the column, or whose date does not parse with the
                            // invariant culture, are not counted. With header
                            // "Uuid~RfcEmisor~FechaEmision", col is 2, and a row "a~b~<date time>"
                            // adds 1 to that date's day. .Date drops the time, so all CFDI of a
                            // day share one key.
                            if (f.Length > col && DateTime.TryParse(f[col], CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                                porDia[fecha.Date] = (porDia.TryGetValue(fecha.Date, out int n) ? n : 0) + 1;
                        }
                    }
        }

        /// <summary>Writes the count of every day of the range, zero included; a day over 500 CFDI is marked.</summary>
        void Guardar(Dictionary<DateTime, int> porDia, int idSolicitud)
        {
            var dal = new CLS_SatCfdiDiario_DAL();
            // Every day of the range is written, including days with no CFDI (Cantidad 0). A day
            // with 501 gets MasQuinientos set; one with exactly 500 does not. An existing row for
            // that day and type is updated, otherwise inserted, so a rerun overwrites the earlier
            // counts.
            foreach (var day in CLS_SatCfdiDiario_BAL.GetDaysFromRank(InitialDate, FinalDate))
            {
                day.TipoComprobante = Tipo;
                day.Cantidad = porDia.TryGetValue(day.Fecha, out int n) ? n : 0;
                day.MasQuinientos = day.Cantidad > 500;
                day.Id = dal.GetIdCFDIDiario(day);
                if (day.Id > 0) dal.Update(day); else dal.Insert(day);
            }
        }

        /// <summary>
        /// Appends to one file per day, LOG_ANCT_yyyyMMdd.txt, with a millisecond timestamp. A
        /// failure to write goes to the console and never stops the process.
        /// </summary>
        void Log(string msg)
        {
            try
            {
                // Set before the file write, so a monitor still sees the message if the write
                // fails.
                ServerZeroFeedBack = msg.Trim();
                string logPath = Path.Combine(ExecutionPath, "AuditaNetTMP");
                Directory.CreateDirectory(logPath);
                File.AppendAllText(Path.Combine(logPath, string.Format("LOG_ANCT_{0:yyyyMMdd}.txt", DateTime.Now)),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss fff} - {1}{2}", DateTime.Now, msg, Environment.NewLine));
            }
            catch (Exception ex) { Console.WriteLine("LOG: " + ex.Message); }
        }
    }
}
