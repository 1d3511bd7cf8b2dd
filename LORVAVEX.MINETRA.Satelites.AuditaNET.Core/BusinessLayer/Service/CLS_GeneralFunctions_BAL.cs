/*
 * Installs, removes, starts, stops and queries a Windows service through sc.exe and
 * ServiceController, and writes entries to the Windows event log. Every service method builds the
 * same name, ServiceName plus "$" plus the project code, and all but IsServiceInstalled first
 * check installation through IsServiceInstalled. Install and uninstall check again after sc.exe
 * exits, because success is judged only by whether the service then exists. Errors in the service
 * methods reach the caller as exceptions, while event log writing reports failure as a false
 * return.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.ServiceProcess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service
{
    public class CLS_GeneralFunctions_BAL
    {
        /// <summary>
        /// Base of the service name; a project code of "X1" gives the name "AuditaNetService$X1".
        /// </summary>
        public const String ServiceName = "AuditaNetService";

        public static Boolean EventLogWriteEntry(String msg, EventLogEntryType EntryType)
        {
            // Uses event id 0.
            return EventLogWriteEntry(msg, EntryType, 0);
        }
        public static Boolean EventLogWriteEntry(String msg, EventLogEntryType EntryType, int EventId)
        {
            try
            {
                // The event source is registered under the configured log the first time it is
                // missing, so later writes find it.
                if (!EventLog.SourceExists(Properties.Resources.EventSource))
                    EventLog.CreateEventSource(Properties.Resources.EventSource, Properties.Resources.EventRegisterName);
                EventLog Log = new EventLog(Properties.Resources.EventRegisterName);
                Log.Source = Properties.Resources.EventSource;
                Log.Log = Properties.Resources.EventRegisterName;
                // Any failure, including in registering the source, is printed to the console and
                // turns into a false return instead of an exception, so callers must check the
                // result.
                Log.WriteEntry(msg, EntryType, EventId);

                return true;
            }
            catch (Exception x)
            {
                Console.WriteLine("EventLogWriteEntry: " + x.Message);
                return false;
            }
        }
        public static void InstallService()
        {
            try
            {
                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                // Installation is refused if a service with this name already exists.
                if (IsServiceInstalled()) throw new Exception("El servicio de AuditaNet ya está instalado en su sistema.");

                // The service executable is expected in the base directory of the running
                // application.
                String ServicePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AuditaNetService.exe");
                if (!System.IO.File.Exists(ServicePath)) throw new Exception("No se encontró AuditaNetService.exe reinstale o actualice a una versión mas actual.");

                // Double quotes are removed from the display name and the paths so they cannot end
                // the quoted arguments early.
                String displayName = Convert.ToString(LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectName).Replace("\"", "");
                Process ps = new Process();
                ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                ps.StartInfo.FileName = "sc.exe";
                // sc.exe requires a space after each "option=" token; "start= auto" sets the
                // service to start automatically.
                ps.StartInfo.Arguments = "create \"" + servicio.Replace("\"", "") + "\" binpath= \"" + ServicePath.Replace("\"", "") + "\" start= auto displayname= \"AuditaNetService (" + displayName + ")\"";
                // Asks for the command to run elevated, since creating or changing services needs
                // administrative rights.
                ps.StartInfo.Verb = "runas";
                ps.Start();
                // Waiting is needed so the check below sees the result of sc.exe.
                ps.WaitForExit();

                // The exit code of sc.exe is not read, so this re-check is the only test of
                // success.
                if (!IsServiceInstalled()) throw new Exception("El servicio no se a instalado correctamente.\nFavor de reintentar.");
            }
            catch (Exception x) { throw x; }
        }
        public static void UninstallService()
        {
            try
            {
                // Removal needs the service to exist; otherwise this throws before sc.exe runs.
                if (!IsServiceInstalled()) throw new Exception("El servicio de AuditaNet no está instalado en su sistema.");

                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                Process ps = new Process();
                ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                ps.StartInfo.FileName = "sc.exe";
                ps.StartInfo.Arguments = "delete \"" + servicio.Replace("\"", "") + "\"";
                ps.StartInfo.Verb = "runas";
                ps.Start();
                ps.WaitForExit();

                // The service still being found after sc.exe exits is treated as a failed removal.
                if (IsServiceInstalled()) throw new Exception("Servicio no se ha desinstalado correctamente.\nFavor de reintentar.");
            }
            catch (Exception x) { throw x; }
        }
        public static void StartService()
        {
            try
            {
                // Nothing is checked after sc.exe exits, so a failed start goes unnoticed here;
                // IsServiceRunning can confirm it.
                if (!IsServiceInstalled()) throw new Exception("El servicio de AuditaNet no está instalado en su sistema.");

                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                Process ps = new Process();
                ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                ps.StartInfo.FileName = "sc.exe";
                ps.StartInfo.Arguments = "start \"" + servicio.Replace("\"", "") + "\"";
                ps.StartInfo.Verb = "runas";
                ps.Start();
                ps.WaitForExit();
            }
            catch (Exception x) { throw x; }
        }
        public static void StopService()
        {
            try
            {
                // As with StartService, the result of the stop request is not verified.
                if (!IsServiceInstalled()) throw new Exception("El servicio de AuditaNet no está instalado en su sistema.");

                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                Process ps = new Process();
                ps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                ps.StartInfo.FileName = "sc.exe";
                ps.StartInfo.Arguments = "stop \"" + servicio.Replace("\"", "") + "\"";
                ps.StartInfo.Verb = "runas";
                ps.Start();
                ps.WaitForExit();
            }
            catch (Exception x) { throw x; }
        }
        public static Boolean IsServiceRunning()
        {
            try
            {
                // A missing service raises an exception rather than returning false.
                if (!IsServiceInstalled()) throw new Exception("El servicio de AuditaNet no está instalado en su sistema.");

                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                ServiceController ctrl = new ServiceController(servicio);
                return (ctrl.Status == ServiceControllerStatus.Running);
            }
            catch (Exception x) { throw x; }
        }
        public static Boolean IsServiceStopped()
        {
            try
            {
                if (!IsServiceInstalled()) throw new Exception("El servicio de AuditaNet no está instalado en su sistema.");

                // Only the Stopped state counts; pending states such as StartPending give false
                // here and in IsServiceRunning.
                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                ServiceController ctrl = new ServiceController(servicio);
                return (ctrl.Status == ServiceControllerStatus.Stopped);
            }
            catch (Exception x) { throw x; }
        }
        public static Boolean IsServiceInstalled()
        {
            try
            {
                String servicio = String.Format("{0}${1}", ServiceName, LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);
                ServiceController ctrl = new ServiceController(servicio);
                // Reading Status forces the lookup of the service, which throws when it does not
                // exist; any exception, not only a missing service, is reported as not installed.
                ServiceControllerStatus value = ctrl.Status;
                return (true);
            }
            catch (Exception) { return (false); }
        }
    }
}
