/*
 * Runs a background service's lifecycle. Start registers with a ServerZero endpoint when a host
 * and port are configured, then starts the request monitor. Stop disconnects, cancels and releases
 * the cancellation source, and stops the monitor. Connection settings are static properties, so
 * every instance shares them and they must be set before Start. Errors while connecting,
 * disconnecting or answering a request are written to the console instead of being thrown.
 */
using System;
using System.Threading;

using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service
{
    public class CLS_Service_BAL
    {
        private CLS_MonitorSolicitudesCFDI_BAL MonitorSolicitudesBal = new CLS_MonitorSolicitudesCFDI_BAL();
        private CancellationTokenSource MonitoringTokenSource;

        /// <summary>
        /// Stays null when the host or port setting is missing, which ServerZeroDisconnect checks
        /// for.
        /// </summary>
        private CLS_ServerZeroClient SZClient;

        public static string UserLogin { get; set; }

        public static string UserPassword { get; set; }

        public static string ServiceAlias { get; set; }

        public static string ServerZeroHostName { get; set; }

        /// <summary>
        /// A value of zero or below makes ServerZeroConnect skip registration.
        /// </summary>
        public static int ServerZeroPort { get; set; }

        #region Methods

        private void SZClient_OnResquest(CLS_ServerZeroClient sender, CLS_ServerZeroClient.Request e) { 
            try
            {
                CLS_ServerZeroClient.Response Response = new CLS_ServerZeroClient.Response(e.Id);

                // Only IsAlive fills in OK and a description; any other request type gets a
                // response with just its id set here.
                switch (e.ResquestType)
                {
                    case CLS_ServerZeroClient.eRequestType.IsAlive:

                        Response.OK = true;
                        Response.Description = "Servicio en ejecución";
                        break;
                }

                // A reply goes out for every request type and carries the id taken from the
                // request.
                sender.SendResponse(Response);
            }
            catch (Exception ex)
            {
                Console.WriteLine("SZClient_OnResquest: " + ex.Message);
            }
        }

        public void Start()
        {
            ServerZeroConnect();

            // Disposing the previous source lets Start be called again without leaving the old one
            // undisposed.
            if (MonitoringTokenSource != null)
                MonitoringTokenSource.Dispose();

            MonitoringTokenSource = new CancellationTokenSource();

            MonitorSolicitudesBal.StartMonitor();
        }

        public void Stop()
        {
            ServerZeroDisconnect();

            if (MonitoringTokenSource != null)
            {
                MonitoringTokenSource.Cancel();

                MonitoringTokenSource.Dispose();

                // Clearing the field lets a later Stop skip cancelling an already disposed source.
                MonitoringTokenSource = null;
            }

            if (MonitorSolicitudesBal != null)
            {
                MonitorSolicitudesBal.StopMonitor();
            }
        }

        private void ServerZeroConnect()
        {
            try
            {
                // With either setting missing, the service still starts its monitor but creates no
                // client.
                if (ServerZeroPort > 0 && !String.IsNullOrWhiteSpace(ServerZeroHostName))
                {
                    CLS_ServerZeroClient.Client_Info Info = new CLS_ServerZeroClient.Client_Info()
                    {
                        Id = "7797260f-a237-42dd-af45-9715005f1a11",
                        Module = "AuditaNet",
                        Name = "AuditaNetService",
                        Alias = ServiceAlias,
                        Description = "Servicio de AuditaNet para el monitoreo de solicitudes.",
                        Monitorable = true
                    };

                    this.SZClient = new CLS_ServerZeroClient(Info);

                    // The handler is attached before Connect so that requests arriving right after
                    // connecting are answered.
                    this.SZClient.OnResquest += SZClient_OnResquest;

                    this.SZClient.Connect(ServerZeroHostName, ServerZeroPort, 1000);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ServerZeroConnect: " + ex.Message);
            }
        }

        private void ServerZeroDisconnect()
        {
            try
            {
                // Guards the case where Start created no client because the settings were missing.
                if (this.SZClient != null)
                    this.SZClient.Disconnect();
            }
            catch (Exception ex)
            {
                Console.WriteLine("ServerZeroDisconnect: " + ex.Message);
            }
        }

        #endregion
    }
}
