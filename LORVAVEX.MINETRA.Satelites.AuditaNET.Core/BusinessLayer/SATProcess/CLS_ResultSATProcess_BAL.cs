using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>Result of a download-and-import run, sent by e-mail to the administrators.</summary>
    public static class CLS_ResultSATProcess_BAL
    {
        /// <summary>
        /// Mails how many CFDI of the request were imported, with the error report's address when
        /// there is one. Nothing is sent when the client has no SMTP account configured.
        /// </summary>
        public static void sendEmail(string urlErrorReport, CLS_SolicitudInfo Solicitud, DataTable dtImported, bool ConError)
        {
            var config = new CLS_ClientConfiguration().GetConfig();
            if (config == null || string.IsNullOrWhiteSpace(config.SmtpLogin)) return;
            var to = (config.AdministratorEmail ?? string.Empty).Split(';').Select(x => x.Trim()).Where(x => x != "").ToList();
            if (to.Count == 0) to.Add(config.SmtpLogin.Trim());
            string body = string.Format("<p>Solicitud <strong>{0}</strong> del {1:yyyy-MM-dd} al {2:yyyy-MM-dd} (RFC {3}).</p><p>{4}: {5} CFDI importados.</p>{6}",
                Solicitud?.IdSolicitud, Solicitud?.FechaInicial, Solicitud?.FechaFinal, Solicitud?.RFCSolicitante,
                ConError ? "Importación con errores" : "Importación terminada", dtImported == null ? 0 : dtImported.Rows.Count,
                string.IsNullOrEmpty(urlErrorReport) ? "" : string.Format("<p>Reporte de errores: {0}</p>", urlErrorReport));
            CLS_Email.SendEmailMessage(config.SmtpServer, config.SmtpPort, config.SmtpLogin, config.SmtpPass, config.SmtpLogin.Trim(), "AUDITANET", to,
                string.Format("AUDITANET: Resultado de la importación {0} - {1}", Solicitud?.IdSolicitud, config.ClientName), body, false, true, null, config.SmtpSSL);
        }
    }
}
