/*
 * Provides the program's logging, whole-file reading and writing, and SMTP mail. Log entries are
 * formatted with local time, entry type, log name and source. Each entry goes to standard error
 * first and is then appended to EventLog.txt in the program's base directory. File writes create
 * any missing target folder before writing. Mail is built as one MailMessage and sent through
 * SmtpClient, and the short overload fills in defaults for the full one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    /// <summary>Event log of the program: there is no Windows event log under Mono, so entries go to stderr and to EventLog.txt beside the program.</summary>
    public static class CLS_EventLog
    {
        public static void WriteToEventLog(string message, string source, EventLogEntryType type, string logName) =>
            AppendToLogFile(string.Format("{0} [{1}] {2}/{3}: {4}", DateTime.Now.ToString("s"), type, logName, source, message));

        public static void AppendToLogFile(string message)
        {
            Console.Error.WriteLine(message);
            // Only IOException and UnauthorizedAccessException are swallowed, after the stderr
            // line is already out. Any other failure still propagates to the caller.
            try { File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EventLog.txt"), message + Environment.NewLine); }
            catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    public static class CLS_FileAccess
    {
        public static byte[] GetFileAsByteArray(string fileName) => File.ReadAllBytes(fileName);

        public static void WriteFile(string fileName, byte[] content) { CreateFolder(fileName); File.WriteAllBytes(fileName, content); }

        public static void WriteTextFile(string fileName, string text) { CreateFolder(fileName); File.WriteAllText(fileName, text); }

        static void CreateFolder(string fileName)
        {
            // GetFullPath comes first so that a bare file name still yields a real folder, the
            // current directory, to check.
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        }
    }

    public static class CLS_Email
    {
        /// <summary>Sends body (htmlBody when given) as an HTML message through the SMTP server given.</summary>
        public static void SendEmailMessage(string server, int port, string login, string password, string from, string subject, List<string> to, string body, string htmlBody) =>
            SendEmailMessage(server, port, login, password, from, null, to, subject, string.IsNullOrEmpty(htmlBody) ? body : htmlBody, false, true, null, false);

        /// <summary>
        /// from must be non-null because it is trimmed, while fromName may be null for a bare
        /// address. The using blocks dispose the message, its attachments and the SmtpClient even
        /// when Send throws.
        /// </summary>
        public static void SendEmailMessage(string server, int port, string login, string password, string from, string fromName, List<string> to,
            string subject, string body, bool highPriority, bool isHtml, List<string> attachments, bool enableSsl)
        {
            using (var msg = new MailMessage { From = new MailAddress(from.Trim(), fromName), Subject = subject, Body = body, IsBodyHtml = isHtml })
            using (var smtp = new SmtpClient(server, port) { EnableSsl = enableSsl })
            {
                // Blank entries are dropped and the rest are trimmed. If none remain, the message
                // has no recipient and Send throws InvalidOperationException.
                foreach (string address in to) if (!string.IsNullOrWhiteSpace(address)) msg.To.Add(address.Trim());
                if (highPriority) msg.Priority = MailPriority.High;
                // Each Attachment opens its file here, so a missing file throws before anything is
                // sent.
                if (attachments != null) foreach (string file in attachments) msg.Attachments.Add(new Attachment(file));
                // Without a login no credentials are set, and the message is sent without
                // authentication.
                if (!string.IsNullOrEmpty(login)) smtp.Credentials = new NetworkCredential(login, password);
                smtp.Send(msg);
            }
        }
    }
}
