/*
 * Sends one download request for CFDI documents to the SAT web service for the company loaded from
 * configuration, issued or received depending on Tipo, over a date range. EnviarSolicitud loads
 * the company and general configuration into fields that IsFormValid and IsRankValid then read, so
 * those checks depend on it running first. It refuses duplicates by asking the local database and
 * then the central server, sends the request, and on status code 5000 saves it locally and then
 * centrally. Every step is written through Log to a daily text file, and the last feedback message
 * is what a ServerZero monitor request receives through SZCliente_OnResquest.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA.BusinessLayer;
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using System.Windows.Forms;
using System.IO;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    public class CLS_EnvioSolicitud
    {
        #region Atributos
        /// <summary>
        /// Loaded by EnviarSolicitud and read by IsFormValid and IsRankValid, so both validations
        /// assume it is already non-null.
        /// </summary>
        CLS_CompaniaBAL CompanyBAL = new CLS_CompaniaBAL();
        CLS_CompaniaInfo CompanyInfo;
        /// <summary>
        /// Holds the import flags copied into the request and the ForceAnalysis switch that decides
        /// whether IsRankValid checks anything at all.
        /// </summary>
        CLS_GeneralConfig_Info GeneralConfigInfo;
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public CLS_SatCfdiDiarioInfo.Tipo Tipo { get; set; }
        public bool Sobreescribir { get; set; }
        public bool MantenerXML { get; set; }
        /// <summary>
        /// When greater than zero, EnviarSolicitud overwrites FechaInicial and FechaFinal from
        /// today's date, ignoring any dates set by the caller.
        /// </summary>
        public int DiasAnterioresAyer { get; set; }
        public bool SoloUltimoDia { get; set; }
        public bool dontOpenMonitor { get; set; }
        /// <summary>
        /// Base folder for the log; Log writes under its AuditaNetTMP subfolder.
        /// </summary>
        public string ExecutionPath { get; set; }

        private CLS_ServerZeroClient SZCliente;
        /// <summary>
        /// Last message logged with IsFeedBack true, trimmed; returned as the Description of
        /// Monitor responses.
        /// </summary>
        private string ServerZeroFeedBack;
        /// <summary>
        /// Only one of RFCEmisor and RFCReceptor is assigned per call, from Tipo, and both go
        /// unchanged into the request and the central server arguments.
        /// </summary>
        private string RFCEmisor;
        private string RFCReceptor;

        private string m_ServerZeroResult;

        public string ServerZeroResult
        {
            get { return m_ServerZeroResult; }
            // Assigning a non-blank value also logs it as feedback, so every error or warning
            // stored here reaches the log file and the monitor description at once.
            set
            {
                m_ServerZeroResult = value;

                if (!String.IsNullOrWhiteSpace(m_ServerZeroResult))
                    Log(m_ServerZeroResult.Trim());
             }
        }
        
        
        #endregion

        /// <summary>
        /// Handles requests pushed by the ServerZero client after ServerZeroConnect subscribes it;
        /// any exception is logged without feedback and not rethrown.
        /// </summary>
        void SZCliente_OnResquest(CLS_ServerZeroClient sender, CLS_ServerZeroClient.Request e)
        {
            try
            {
                CLS_ServerZeroClient.Response response = new CLS_ServerZeroClient.Response(e.Id);

                // Only Monitor requests get OK and the latest feedback text; any other request
                // type is answered with the response as built from the request Id, without setting
                // OK or Description.
                switch (e.ResquestType)
                {
                    case CLS_ServerZeroClient.eRequestType.Monitor:
                        response.OK = true;
                        response.Description = ServerZeroFeedBack;
                        break;
                };

                sender.SendResponse(response);
            }
            catch (Exception ex)
            {
                this.Log("SZCliente_OnResquest: " + ex.Message, false);
            }
        }


        /// <summary>
        /// Failures to build or connect the client are logged and swallowed, so the request process
        /// can still run without a monitor connection.
        /// </summary>
        public void ServerZeroConnect(string Id)
        {
            try
            {
                CLS_ServerZeroClient.Client_Info cliente = new CLS_ServerZeroClient.Client_Info();
                cliente.Name = "Aálisis de metadatos";
                cliente.Description = "Proceso para descargar metadatos de facturas.";
                cliente.Module = "AuditaNet";
                // A blank Id falls back to this fixed identifier.
                cliente.Id = String.IsNullOrWhiteSpace(Id) ? "b9f2ea22-3cac-44ec-915d-421b6c28981c" : Id;
                cliente.Monitorable = false;

                SZCliente = new CLS_ServerZeroClient(cliente);
                SZCliente.OnResquest += SZCliente_OnResquest;
                // Host and port come from application settings; connection errors go to the catch
                // below.
                SZCliente.Connect(Properties.Settings.Default.ServerZeroHostName, Properties.Settings.Default.ServerZeroPort, 1000);
            }
            catch (Exception ex)
            {
                this.Log("ServerZeroConnect: " + ex.Message, false);
            }
        }

        /// <summary>
        /// Safe to call when ServerZeroConnect never ran or failed before creating the client; any
        /// error from Disconnect is ignored.
        /// </summary>
        public void ServerZeroDisconnect()
        {
            try
            {
                if (this.SZCliente != null)
                    this.SZCliente.Disconnect();
            }
            catch { }
        }

        /// <summary>
        /// Errors from loading, validation and sending are logged and rethrown as a new Exception
        /// carrying only the message, while duplicate and post-send problems are stored in
        /// ServerZeroResult and end the method normally.
        /// </summary>
        public void EnviarSolicitud()
        {
            try
            {
                Log("===|INICIA ENVIO DE SOLICITUD DE DESCARGA DE CFDI'S|==================================================================================================", false);

                //Carga Datos de Empresa
                Log("Cargando datos de la empresa...");
                CompanyInfo = CompanyBAL.GetCompaniaInfo();
                if (CompanyInfo == null)
                    throw new Exception("Falta configurar los datos de la empresa");

                // Carga configuración
                Log("Cargando configuración general...");
                CLS_GeneralConfig_BAL ConfingBAL = new CLS_GeneralConfig_BAL();
                GeneralConfigInfo = ConfingBAL.GetGeneralConfigInfo();
                if (GeneralConfigInfo == null || GeneralConfigInfo.Id <= 0)
                    throw new Exception("Falta guardar la configuración general");

                // Any other Tipo leaves both RFC fields unset, and IsFormValid then rejects the
                // request.
                if (Tipo == CLS_SatCfdiDiarioInfo.Tipo.Emitidos)
                    RFCEmisor = CompanyInfo.Rfc;
                else if (Tipo == CLS_SatCfdiDiarioInfo.Tipo.Recibidos)
                    RFCReceptor = CompanyInfo.Rfc;

                // Example: with DiasAnterioresAyer = 3 on day D, FechaInicial becomes D-3 and
                // FechaFinal becomes D-1, or D-3 when SoloUltimoDia is set; both are at midnight
                // because DateTime.Today is used.
                if (DiasAnterioresAyer > 0)
                {
                    FechaInicial = DateTime.Today.AddDays(-DiasAnterioresAyer);
                    if (SoloUltimoDia)
                        FechaFinal = FechaInicial;
                    else
                        FechaFinal = DateTime.Today.AddDays(-1);
                }

                Log("Validando datos ingresados...");
                // Both validations throw instead of returning false, so a failure skips straight
                // to the outer catch.
                if (this.IsFormValid() && this.IsRankValid())
                {
                    CLS_Solicitud_BAL Solicitud_BAL = new CLS_Solicitud_BAL();
                    CLS_SolicitudInfo SATWSSolicitudInfo = new CLS_SolicitudInfo
                    {
                        FechaSolicitud = DateTime.Now,
                        FechaInicial = FechaInicial,
                        FechaFinal = FechaFinal.AddDays(1).AddSeconds(-1),
                        RFCSolicitante = CompanyInfo.Rfc,
                        RFCEmisor = RFCEmisor,
                        RFCReceptor = RFCReceptor,
                        TipoSolicitud = "CFDI",
                        EstatusAuditaNET = CLS_SolicitudInfo.Estatus.Nueva,
                        ImportClients = GeneralConfigInfo.AutoImmportClient,
                        ImportEmployes = GeneralConfigInfo.AutoImmportTrabajador,
                        ImportProducts = GeneralConfigInfo.AutoImmportProduct,
                        ImportSuppliers = GeneralConfigInfo.AutoImmportSupplier,
                        ImportEmployesProduct = GeneralConfigInfo.AutoImportTrabajadorProduct,
                        ImportSuplierProduct = GeneralConfigInfo.AutoImportSupplierProduct,
                        Overwrite = this.Sobreescribir,
                        KeepFiles = this.MantenerXML,
                        VerReporte = GeneralConfigInfo.VisualizarInmediatamente
                    };

                    Log(string.Format("Solicitud: {{FechaInicial: {0}, FechaFinal: {1}, RFCSolicitante: {2}, TipoComprobante: {3}}}",
                        SATWSSolicitudInfo.FechaInicial.ToString("yyyy-MM-dd HH:mm:ss"),
                        SATWSSolicitudInfo.FechaFinal.ToString("yyyy-MM-dd HH:mm:ss"),
                        SATWSSolicitudInfo.RFCSolicitante, this.Tipo.ToString()));

                    CLS_SatCfdiDiario_BAL SatCfdiDiario_BAL = new CLS_SatCfdiDiario_BAL();
                    // The list is only used to log a notice; overlap with earlier requests does
                    // not stop the process.
                    var ListCfdiDiarios = SatCfdiDiario_BAL.GetEntityObjectByRankStatus(SATWSSolicitudInfo.FechaInicial, SATWSSolicitudInfo.FechaFinal, (int)this.Tipo);
                    if (ListCfdiDiarios.Count > 0)
                    {
                        Log("Algunas fechas se encuentran inmersas en solicitudes previas...");
                    }

                    int Id = 0;
                    string Estatus = string.Empty;
                    string IdSolicitudSAT = string.Empty;
                    bool IsValidRequest = true;

                    //Verificamos que no exista la solicitud
                    Log("Verificando existencia de solicitud en base de datos local...");
                    // A non-zero Id means the same parameters are already stored locally, and the
                    // central server is then not queried.
                    Id = Solicitud_BAL.SolicitudExist(SATWSSolicitudInfo);
                    Log("Verificando existencia de solicitud en base de datos central...");
                    if (Id == 0)
                        IsValidRequest = !(this.ExistRequestOnServer(SATWSSolicitudInfo, ref Id, ref Estatus, ref IdSolicitudSAT));
                    else
                    {
                        IsValidRequest = false;
                        var info = Solicitud_BAL.GetEntityObject(Id);
                        IdSolicitudSAT = info.IdSolicitud;
                        // Converts the local status to the same text the central server returns,
                        // so the "Aceptada" comparison below works for both sources.
                        Estatus = CLS_Solicitud_BAL.GetEstatusEquivalent(info.EstatusAuditaNET);
                    }

                    if (!IsValidRequest)
                    {
                        // The throw and catch only route the chosen message into ServerZeroResult
                        // and return; the finally block still writes the closing banner, but the
                        // success or conflict line at the end is not logged.
                        try
                        {
                            if (Estatus == "Aceptada")
                                throw new Exception("Debe esperar a que la solicitud termine de procesarse, y se descarguen los paquetes.");
                            else
                                throw new Exception("Ya se ha solicitado previamente esta descarga [IdSolicitud = " + IdSolicitudSAT + "], no se pueden enviar nuevamente los mismos parámetros.");
                        }
                        catch (Exception ex)
                        {
                            ServerZeroResult = ex.Message;
                            return;
                        }
                    }

                    //Mandamos Consulta (Request) al SAT
                    Log("Enviando solicitud al SAT...");
                    // Passed by ref so the service call can fill IdSolicitud, CodEstatus and
                    // Mensaje in the same object; a non-empty return string is an error and
                    // reaches the outer catch.
                    var msg = CLS_SATWSProcess.SendRequestWSSAT(ref SATWSSolicitudInfo, global::AuditaNET.Requester.TipoDescargaMasivaTerceros.CFDI);
                    if (!String.IsNullOrEmpty(msg))
                        throw new Exception(msg);

                    try
                    {
                        Log(string.Format("Respuesta: {{Id: {0}, CodEstatus: {1}, Mensaje: {2}}}",
                            SATWSSolicitudInfo.IdSolicitud, SATWSSolicitudInfo.CodEstatus, SATWSSolicitudInfo.Mensaje));

                        //SOLICITUD ACEPTADA
                        if (SATWSSolicitudInfo.CodEstatus == "5000")
                        {
                            SATWSSolicitudInfo.EstatusAuditaNET = CLS_SolicitudInfo.Estatus.Aceptada;

                            Log("Guardando solicitud localmente...");
                            // The local save comes first and supplies the Id; if the central save
                            // below fails, the local record and the daily update stay in place.
                            SATWSSolicitudInfo.Id = Solicitud_BAL.Save(SATWSSolicitudInfo);

                            // Runs after the save so the daily records are updated with a request
                            // that already has its local Id.
                            new CLS_SatCfdiDiario_BAL().ActualizarPorSolicitud(SATWSSolicitudInfo);

                            Log("Guardando solicitud centralizadamente...");
                            // Guardamos la solicitud en central
                            var result_id = SaveRequestOnServer(SATWSSolicitudInfo);
                            // SaveRequestOnServer returns -1 on any exception, and a zero or
                            // negative server value is treated the same way.
                            if (result_id <= 0)
                            {
                                throw new Exception("La información de la solicitud no se pudo guardar en el Servidor. Contacte soporte técnico para más información.");
                            }
                        }
                        //SOLICITUD NO VALIDA
                        else
                        {
                            throw new Exception("Al no ser una solicitud aceptada, no se guardará el registro, ni continuará el proceso. Contacte soporte técnico para más información.");
                        }
                    }
                    catch (Exception ex)
                    {
                        ServerZeroResult = ex.Message;
                        return;
                    }
                }

                // A warning stored earlier by IsRankValid, such as the more-than-500 notice, makes
                // this log the conflict message even though the request was accepted and saved.
                if (String.IsNullOrWhiteSpace(ServerZeroResult))
                    Log("Solicitud enviada correctamente");
                else
                    Log("La solicitud fué enviada pero ocurrió el siguiente conflicto: " + this.ServerZeroResult);
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                throw new Exception(ex.Message);
            }
            finally
            {
                // Logged without feedback, so the monitor keeps showing the last real status
                // message rather than the banner.
                Log("===|FINALIZA ENVIO DE SOLICITUD DE DESCARGA DE CFDI'S|================================================================================================" + Environment.NewLine, false);
            }
        }

        #region Conexión con el servidor Central

        //Verifica la existencia de la Solicitud en el Servidor Central AuditaNET_Server
        private bool ExistRequestOnServer(CLS_SolicitudInfo SATWSSolicitudInfo, ref int Id, ref string Estatus, ref string IdSolicitudSAT)
        {
            // Rethrows any error, including a server Comments message, so EnviarSolicitud aborts
            // instead of treating the request as new.
            try
            {
                //Parametros requeridos para la consulta en el Servidor Central
                Dictionary<string, string> args = new Dictionary<string, string>();
                // Dates use the H:mm:ss pattern with an unpadded hour, unlike the HH pattern used
                // in the log lines.
                args.Add("InitialDate", SATWSSolicitudInfo.FechaInicial.ToString("yyyy-MM-dd H:mm:ss"));
                args.Add("FinalDate", SATWSSolicitudInfo.FechaFinal.ToString("yyyy-MM-dd H:mm:ss"));
                args.Add("RFCRequest", SATWSSolicitudInfo.RFCSolicitante);
                args.Add("RFCSender", SATWSSolicitudInfo.RFCEmisor);
                args.Add("RFCReceiver", SATWSSolicitudInfo.RFCReceptor);
                args.Add("RequestType", SATWSSolicitudInfo.TipoSolicitud);

                //Hacemos la consulta para verificar si existe la Solicitud en el Servidor Central
                CLS_RequestService _requestService = new CLS_RequestService();
                var xml = _requestService.CreateXML_Call("Solicitud", args);
                var xmlDoc = _requestService.GetRequestSAT(xml);

                //Revisamos los valores de regreso del Servidor Central
                string _response = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Value" });
                string _message = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Message" });
                string _comments = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Comments" });

                // A non-empty Comments element is treated as a server-side error regardless of
                // Value.
                if (!string.IsNullOrEmpty(_comments)) throw new Exception(_comments);

                // Convert.ToInt32 turns a missing Value into 0, which means "not found"; a
                // non-numeric Value throws FormatException and goes up to the caller.
                if (Convert.ToInt32(_response) > 0)
                {
                    Id = Convert.ToInt32(_response);
                    Estatus = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Entities", "Entity", "StatusSAT" });
                    IdSolicitudSAT = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Entities", "Entity", "IdRequestSAT" });
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //Guarda la Solicitud en el Servidor Central AuditaNET_Server
        private int SaveRequestOnServer(CLS_SolicitudInfo SATWSSolicitudInfo)
        {
            try
            {
                //Parametros requeridos para la consulta en el Servidor Central
                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("InitialDate", SATWSSolicitudInfo.FechaInicial.ToString("yyyy-MM-dd H:mm:ss"));
                args.Add("FinalDate", SATWSSolicitudInfo.FechaFinal.ToString("yyyy-MM-dd H:mm:ss"));
                args.Add("RFCRequest", SATWSSolicitudInfo.RFCSolicitante);
                args.Add("RFCSender", SATWSSolicitudInfo.RFCEmisor);
                args.Add("RFCReceiver", SATWSSolicitudInfo.RFCReceptor);
                args.Add("RequestType", SATWSSolicitudInfo.TipoSolicitud);
                args.Add("IdRequestSAT", SATWSSolicitudInfo.IdSolicitud);
                args.Add("StatusSAT", "Aceptada");
                // Id "0" and StatusSAT "Aceptada" are fixed because this is only called for newly
                // accepted requests.
                args.Add("Id", "0");

                //Guardamos la Solicitud en el Servidor Central
                CLS_RequestService _requestService = new CLS_RequestService();
                var xml = _requestService.CreateXML_Call("Solicitud", args);
                var xmlDoc = _requestService.SaveRequestSAT(xml);

                //Revisamos los valores de regreso del Servidor Central
                string _response = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Value" });
                string _message = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Message" });
                string _comments = _requestService.GetValueAttrib(xmlDoc, new string[] { "Response", "Answer", "Result", "Comments" });
                if (!String.IsNullOrEmpty(_comments))
                    throw new Exception(_comments);

                // The caller treats any result of zero or less as a failed central save.
                return Convert.ToInt32(_response);
            }
            catch (Exception)
            {
                // Comments errors, parse failures and communication errors all collapse into -1
                // here, so the caller only sees that saving failed.
                return -1;
            }
        }

        #endregion


        #region Validaciones
        /// <summary>
        /// Checks run in sequence and each failing one overwrites Message, so only the last failing
        /// rule is reported; e.g. reversed dates plus two empty RFCs report only the missing RFC
        /// message.
        /// </summary>
        private bool IsFormValid()
        {
            string Message = String.Empty;
            if (string.IsNullOrEmpty(FechaInicial.ToString()))
                Message = "Falta capturar la fecha inicial.";
            if (string.IsNullOrEmpty(FechaFinal.ToString()))
                Message = "Falta capturar la fecha final.";
            if (DateTime.Compare(FechaInicial, FechaFinal) > 0)
                Message = "La fecha inicial debe ser menor a la final.";
            // When Tipo is Emitidos or Recibidos, EnviarSolicitud already assigned the company RFC
            // to one side, so this passes in those cases.
            if (RFCEmisor != CompanyInfo.Rfc && RFCReceptor != CompanyInfo.Rfc)
                Message = "Al menos un RFC especificado debe corresponder a la empresa.";
            if (string.IsNullOrEmpty(RFCEmisor) && string.IsNullOrEmpty(RFCReceptor))
                Message = "Falta capturar el RFC de Emisor o RFC Receptor (al menos debe especificar uno).";
            // Tipo values outside the range from zero to Recibidos are rejected here, after both
            // RFC checks.
            if (Tipo < 0 || Tipo > CLS_SatCfdiDiarioInfo.Tipo.Recibidos)
                Message = "El tipo de comprobante no es válido: 0-Emisor, 1-Receptor.";

            if (!String.IsNullOrEmpty(Message))
            {
                Log(Message);
                throw new Exception(Message);
            }

            return true;
        }

        /// <summary>
        /// Only enforces anything when ForceAnalysis is on; otherwise every range is accepted. It
        /// throws on failure rather than returning false.
        /// </summary>
        private bool IsRankValid()
        {
            bool IsInvoice;

            if (GeneralConfigInfo.ForceAnalysis)
            {
                var cfdiDiarioBAL = new CLS_SatCfdiDiario_BAL();

                var days = CLS_SatCfdiDiario_BAL.GetDaysFromRank(FechaInicial, FechaFinal);
                var cfdiDias = cfdiDiarioBAL.GetEntityObjectByRank(FechaInicial, FechaFinal);

                string diasNoAnalisados = String.Empty;
                string diasMasQuinientos = String.Empty;
                int totalCFDIPosibles = 0;

                // Matches days of the issued type when the company is the emitter, otherwise days
                // of the received type.
                IsInvoice = this.CompanyInfo.Rfc == this.RFCEmisor;

                foreach (var iDay in days)
                {
                    // Busca si el día esta en la lista de días analizados
                    var resDay = cfdiDias.Find(x => (int)x.TipoComprobante == (IsInvoice ? (int)CLS_SatCfdiDiarioInfo.Tipo.Emitidos : (int)CLS_SatCfdiDiarioInfo.Tipo.Recibidos) && x.Fecha.ToString("yyyy-MM-dd") == iDay.Fecha.ToString("yyyy-MM-dd"));
                    if (resDay != null)
                    {
                        // Sums the analysed counts over every day in the range; e.g. daily counts
                        // of 80000, 70000 and 60000 give 210000, which exceeds the 200000 limit
                        // below.
                        totalCFDIPosibles += resDay.Cantidad;
                        if (resDay.MasQuinientos)
                        {
                            diasMasQuinientos += String.IsNullOrEmpty(diasMasQuinientos) ? iDay.Fecha.ToString("yyyy-MM-dd") : String.Format(",{0}", iDay.Fecha.ToString("yyyy-MM-dd"));
                        }
                    }
                    else
                    {
                        // Builds a comma-separated list with no leading comma, using the empty
                        // string as the marker for the first entry.
                        diasNoAnalisados += String.IsNullOrEmpty(diasNoAnalisados) ? iDay.Fecha.ToString("yyyy-MM-dd") : String.Format(",{0}", iDay.Fecha.ToString("yyyy-MM-dd"));
                    }
                }

                if (!String.IsNullOrWhiteSpace(diasNoAnalisados))
                {
                    // Any single unanalysed day stops the whole request, before the count limit is
                    // checked.
                    throw new Exception("No puede continuar. Los siguientes días no han sido analizados previamente: " + diasNoAnalisados + ". Se requiere ejecutar el proceso de análisis.");
                }

                if (!String.IsNullOrEmpty(diasMasQuinientos))
                {
                    // Only a warning: it is logged immediately through the setter and the request
                    // continues.
                    ServerZeroResult = String.Format("ADVERTENCIA. Fechas encontradas con más de 500 en un segundo: {0}. No se pudo determinar con exactidud la cantidad de comprobantes.", diasMasQuinientos);
                }

                if (totalCFDIPosibles > 200000)
                {
                    // Reuses diasNoAnalisados as the error text; it is still empty at this point
                    // because any unanalysed day already threw above.
                    diasNoAnalisados = "No puede continuar.\nNo se puede realizar esta solicitud con este rango, porque regresará más de 200,000 comprobantes. \nIntente buscar por rangos menores.";
                }

                if (!String.IsNullOrWhiteSpace(diasNoAnalisados))
                    throw new Exception(diasNoAnalisados);
                
            }

            return true;
        }
        #endregion

        private void Log(String msg)
        {
            Log(msg, true);
        }
        /// <summary>
        /// Feedback is stored before the file write, so the monitor still sees the message even
        /// when writing the file fails.
        /// </summary>
        private void Log(String msg, bool IsFeedBack)
        {
            try
            {
                if (IsFeedBack)
                    this.ServerZeroFeedBack = msg.Trim();

                // Path.Combine throws when ExecutionPath is null, and the catch below then sends
                // that error only to the console.
                string logPath = Path.Combine(ExecutionPath, "AuditaNetTMP");
                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);

                // One file per calendar day; each call appends a line stamped to the millisecond.
                string fileName = Path.Combine(logPath, String.Format("LOG_ANCM_{0}.txt", DateTime.Now.ToString("yyyyMMdd")));
                string logLine = String.Format("{0} - {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), msg, Environment.NewLine);
                File.AppendAllText(fileName, logLine);
            }
            catch (Exception ex)
            {
                Console.WriteLine("LOG: " + ex.Message);
            }
        }
    }
}
