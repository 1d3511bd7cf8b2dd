/*
 * Manages the stored temporary FIEL record and checks certificate expiry. It loads and saves the
 * record through CLS_FielTemporal_DAL, builds the book and template layout used to hold it, and
 * reads validity dates from certificate and key files. CheckAndSendMail compares the FIEL or CSD
 * expiry date with DiasAvisos and calls SendMail, which builds the recipient list from the client
 * configuration and sends one of four HTML warnings. IsFiel, IsCSD and DiasAvisos must be set
 * before CheckAndSendMail, since all three default to false or zero.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.BusinessLayer;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;
using DevEx = DevExpress.XtraEditors;
using EO = LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Business layer for the temporary FIEL record. Every data call goes through one DAL instance
    /// created in the constructor.
    /// </summary>
    public class CLS_FielTemporal_BAL
    {
        /// <summary>
        /// Created once in the constructor and shared by GetFIELInfo, Save, GetData and the FIEL
        /// branch of CheckAndSendMail.
        /// </summary>
        private CLS_FielTemporal_DAL fielTemporalDAL;
        /// <summary>
        /// Defaults to "Aud_FielTemporal". GetBookStructure uses it as the book name, the header
        /// table name and the template description.
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// Version stamped on the template built by GetBookStructure.
        /// </summary>
        private string TemplateVersion = "4.4.0.7";

        public string ConnectionString { get; set; }

        /// <summary>
        /// When true, CheckAndSendMail checks the stored FIEL record.
        /// </summary>
        public bool IsFiel { get; set; }
        /// <summary>
        /// When true, CheckAndSendMail checks the active CSD certificate.
        /// </summary>
        public bool IsCSD { get; set; }
        
        /// <summary>
        /// Warning threshold in days. At its default of zero, only certificates already past their
        /// expiry date trigger a mail.
        /// </summary>
        public int DiasAvisos { get; set; }

        public CLS_FielTemporal_BAL()
        {
            fielTemporalDAL = new CLS_FielTemporal_DAL();
            BookName = "Aud_FielTemporal";
        }

        /// <summary>
        /// Returns the stored FIEL record. It returns null both when the DAL finds nothing and when
        /// the record has no positive Id, so callers need only a null check.
        /// </summary>
        public CLS_FielTemporalInfo GetFIELInfo()
        {
            try
            {
                CLS_FielTemporalInfo res = fielTemporalDAL.GetFIEL();
                if (res != null && res.Id > 0)
                    return res;
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception with only the message, so the original exception
                // type and stack trace are lost to callers.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Decides between update and insert from the Id. A positive Id means the row already
        /// exists. Zero or less means a new row.
        /// </summary>
        public int Save(CLS_FielTemporalInfo FielInfo)
        {
            try
            {
                // A null argument skips both DAL calls and falls through to return 0.
                if (FielInfo != null)
                {
                    if (FielInfo.Id > 0)
                        return fielTemporalDAL.Update(FielInfo);
                    else
                        return fielTemporalDAL.Insert(FielInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Reached only for null input. Otherwise the DAL's Update or Insert result is
            // returned.
            return 0;
        }

        /// <summary>
        /// Builds the seven-field form template for the book. Coord_Y grows by 20 from 45 and
        /// TabIndex by 4 from 12, so the fields stack in one column and tab in the order they are
        /// added.
        /// </summary>
        public CLS_Template_Field_Collection GetFieldCollectionStructure()
        {
            CLS_Template_Field_Collection collection = new CLS_Template_Field_Collection();
            CLS_Template_Fields fields = new CLS_Template_Fields();

            #region Attributes

            #region Archivo .cer:

            // Each field gets a new object before it is added, so every collection entry is a
            // separate instance and none are overwritten.
            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 45;
            fields.Description = "Archivo .cer";
            fields.Documentation = "";
            fields.FieldName = "RutaCertificado";
            fields.FieldType = "ARCHIVO";
            fields.isMandatory = true;
            fields.Length = 4000;
            // Only the two file-path fields set a Width.
            fields.Width = 400;
            fields.SectionType = 'E';
            fields.TabIndex = 12;
            collection.Add(fields);

            #endregion Archivo .cer:

            #region Archivo .Key:

            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 65;
            fields.Description = "Archivo .Key:";
            fields.Documentation = "";
            fields.FieldName = "RutaKey";
            fields.FieldType = "ARCHIVO";
            fields.isMandatory = true;
            fields.Length = 4000;
            fields.Width = 400;
            fields.SectionType = 'E';
            fields.TabIndex = 16;
            collection.Add(fields);

            #endregion Archivo. .Key:

            #region RFC

            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 85;
            fields.Description = "RFC: ";
            fields.Documentation = "";
            fields.FieldName = "RFC";
            fields.FieldType = "TEXTO";
            fields.isMandatory = true;
            fields.Length = 250;
            fields.SectionType = 'E';
            fields.TabIndex = 20;
            collection.Add(fields);

            #endregion RFC

            #region Clave Privada

            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 105;
            fields.Description = "Clave Privada:";
            fields.Documentation = "";
            fields.FieldName = "ClavePrivada";
            fields.FieldType = "CLAVE";
            fields.isMandatory = true;
            fields.Length = 250;
            fields.SectionType = 'E';
            fields.TabIndex = 24;
            // isPassword marks this field so its input is hidden.
            fields.isPassword = true;
            collection.Add(fields);

            #endregion Clave Privada

            #region Válido De:

            // The two date fields and Notificar do not set isMandatory, unlike the four fields
            // above them.
            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 125;
            fields.Description = "Valido De:";
            fields.Documentation = "";
            fields.FieldName = "ValidoDe";
            fields.FieldType = "FECHA";
            fields.Length = 250;
            fields.SectionType = 'E';
            fields.TabIndex = 28;
            collection.Add(fields);

            #endregion Válido De:

            #region Válido Hasta:

            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 145;
            fields.Description = "Valido Hasta:";
            fields.Documentation = "";
            fields.FieldName = "ValidoHasta";
            fields.FieldType = "FECHA";
            fields.Length = 250;
            fields.SectionType = 'E';
            fields.TabIndex = 32;
            collection.Add(fields);

            #endregion Válido Hasta:

            #region Notificar:

            fields = new CLS_Template_Fields();
            fields.Coord_X = 5;
            fields.Coord_Y = 165;
            fields.Description = "Notificar:";
            fields.Documentation = "";
            fields.FieldName = "Notificar";
            fields.FieldType = "SINO";
            // The yes/no field starts unchecked.
            fields.DefaultValue = "0";
            fields.Length = 250;
            fields.SectionType = 'E';
            fields.TabIndex = 36;
            collection.Add(fields);

            #endregion Notificar:

            #endregion Attributes

            return collection;
        }

        /// <summary>
        /// Combines a book header and a template carrying the field collection into a
        /// CLS_BookStructure for the given assembly. The book starts open, at folio 1, and records
        /// the current global user as LastUser.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {

            string BookDescription = "Book para almacenar la información de la FIEL.";

            CLS_BookInfo TempBook = new CLS_BookInfo();

            TempBook.ActualFolio = 1;
            TempBook.InitialFolio = 1;
            TempBook.LastUser = gUsuario.Login;
            TempBook.Name = BookName;
            TempBook.Description = "FIEL Temporal.";
            TempBook.HeaderTableName = BookName;
            TempBook.Status = CLS_BookInfo.eStatus.Open;

            CLS_Template TempTemplate = new CLS_Template();

            TempTemplate.Description = BookName;
            TempTemplate.Version = TemplateVersion;
            TempTemplate.Fields = GetFieldCollectionStructure();

            CLS_BookStructure bookStruct = new CLS_BookStructure(AssemblyName, 
                TempBook, BookDescription, TempTemplate);

            return bookStruct;
        }

        public DataTable GetData()
        {
            // Passes the DAL's table through unchanged.
            return fielTemporalDAL.GetData();
        }

        /// <summary>
        /// Reads the given certificate and key files and returns a new record holding only ValidoDe
        /// and ValidoHasta from the certificate. The id argument is not copied into the result.
        /// </summary>
        public CLS_FielTemporalInfo GetFIELInfoByTempFile(int id, string cer, string key, string pass)
        {
            try
            {
                CLS_CertificadoInfo FielTempInfo = new CLS_CertificadoInfo();

                FielTempInfo = this.ProcessCertificatePrivateFile(cer, key, pass);

                CLS_FielTemporalInfo FielInfo = new CLS_FielTemporalInfo();
                FielInfo.ValidoDe = FielTempInfo.ValidFrom;
                FielInfo.ValidoHasta = FielTempInfo.ValidTo;

                return FielInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Packs the key path, certificate path and password into a CLS_CertificadoInfo. A fresh
        /// DAL instance fills it in and returns it. GetFIELInfoByTempFile reads ValidFrom and
        /// ValidTo from the returned object.
        /// </summary>
        public CLS_CertificadoInfo ProcessCertificatePrivateFile(string cer, string key, string pass)
        {
            CLS_CertificadoInfo detailInfo = new CLS_CertificadoInfo();
            detailInfo.KeyFile = key;
            detailInfo.CetificateFile = cer;
            detailInfo.Password = pass;

            CLS_FielTemporal_DAL fielDAL = new CLS_FielTemporal_DAL();
            detailInfo = fielDAL.ProcessCertificatePrivateFile(detailInfo);

            return detailInfo;
        }

        /// <summary>
        /// Metodo temporal para el envio de correo para las Fiels y CSD
        /// </summary>
        public bool CheckAndSendMail()
        {
            // Days left until expiry as a fraction. It is negative once the expiry date has
            // passed.
            double diasLimite = 0;
            DateTime fecha = DateTime.Now;
            if (IsFiel)
            {
                // Reads the DAL directly, not through GetFIELInfo, so a record with a non-positive
                // Id is still checked.
                CLS_FielTemporalInfo FielInfo = fielTemporalDAL.GetFIEL();
                if (FielInfo != null)
                {
                    fecha = FielInfo.ValidoHasta;
                    diasLimite = (fecha - DateTime.Now).TotalDays;
                    // Example: an expiry 10.5 days away with DiasAvisos 15 gives 10.5 < 15. The
                    // mail is sent with (int)10.5 = 10. An expiry 2.3 days past gives -2.3, and
                    // the cast truncates it toward zero to -2.
                    if (diasLimite < DiasAvisos)
                    {
                        // The cast means anything from 0 up to just under 1 day left becomes 0.
                        // SendMail handles 0 as already expired.
                        SendMail(fecha, (int)diasLimite, "FIEL");
                    }
                }

            }
            if (IsCSD)
            {
                CLS_CertificadoInfo CertificadoInfo = new CLS_CertificadoInfo();
                CLS_CertificadoBAL CertificadoBAL = new CLS_CertificadoBAL();
                // Looks for the certificate that is active at the current moment. If none is
                // found, it falls back to the certificate with id 1.
                CertificadoInfo = CertificadoBAL.GetCertificadoActivo(DateTime.Now);
                if (CertificadoInfo == null)
                    CertificadoInfo = CertificadoBAL.GetCertificado(1);
                if (CertificadoInfo != null)
                {
                    fecha = CertificadoInfo.ValidTo;
                    diasLimite = (fecha - DateTime.Now).TotalDays;
                    if (diasLimite < DiasAvisos)
                    {
                        SendMail(fecha, (int)diasLimite, "CSD");
                    }
                }
            }
            // Returns true whether or not any mail was sent.
            return true;
        }

        /// <summary>
        /// Sends an expiry warning for tipo "FIEL" or "CSD". A positive diasrest selects the
        /// "expires in" text. Zero or less selects the "expired" text, which shows
        /// Math.Abs(diasrest). Any other tipo sends nothing.
        /// </summary>
        public void SendMail(DateTime fechaExp, int diasrest, string tipo)
        {
            CLS_ClientConfiguration ClientConfigBAL = new CLS_ClientConfiguration();
            EO.CLS_EstuderConfigurationInfo ConfigInfo = ClientConfigBAL.GetConfig();

            EO.CLS_EstuderConfigurationInfo Configuracion = new EO.CLS_EstuderConfigurationInfo();
            CLS_ClientConfiguration ClientConfiguracion = new CLS_ClientConfiguration();
            Configuracion = ClientConfiguracion.GetConfig();

            // Mail is sent only when the SMTP login is not empty and differs from one fixed login
            // value. Otherwise the method does nothing.
            if (Configuracion.SmtpLogin != "soporte@correo.example" && !string.IsNullOrEmpty(Configuracion.SmtpLogin))
            {
                List<string> Correos = new List<string>();
                Configuracion = ClientConfiguracion.GetConfig();

                // AdministratorEmail may hold several addresses separated by ';'. Each piece
                // becomes a recipient. If it is empty, the SMTP login itself is the only
                // recipient.
                if (!string.IsNullOrEmpty(Configuracion.AdministratorEmail.ToString()))
                {
                    string[] correoEnv = Configuracion.AdministratorEmail.ToString().Split(new char[] { ';' });
                    foreach (string cor in correoEnv) Correos.Add(cor);
                            }
                else{
                    Correos.Add(Configuracion.SmtpLogin.ToString());
                }
                       

                // Server, port, credentials, SSL flag and client name all come from the first
                // GetConfig result.
                EO.CLS_EstuderConfigurationInfo configInfo = ConfigInfo;

                // FIEL notices share one subject line. CSD notices use a different subject and a
                // different sender name.
                if (tipo == "FIEL"  &&  diasrest > 0)
                {
                    string htmlBody = string.Format("<p>A quien corresponda:</p>  <p>Buen día, La firma electrónica de la empresa <strong><u>{0}</u></strong> expira el dia <u><strong>{1} </strong></u>, por lo que le quedan <u><strong>{2} </strong></u> días, para su renovación </p>  <p>Por lo que es importante que se empiece a gestionar la renovación de este documento, para sus operaciones, así como las descargas que realiza INFOSAT </p> ", configInfo.ClientName, fechaExp, diasrest);

                    CLS_Email.SendEmailMessage(configInfo.SmtpServer, configInfo.SmtpPort, configInfo.SmtpLogin, configInfo.SmtpPass, configInfo.SmtpLogin.Trim(), "AUDITANET", Correos, string.Format("INFOSAT: Revisión de Firma Electrónica -{0}", configInfo.ClientName), htmlBody, false, true, null, configInfo.SmtpSSL);
                }
                else if (tipo == "FIEL" && diasrest <= 0)
                {

                    // Math.Abs turns the negative day count into the number of days since expiry.
                    // Example: -2 is shown as 2.
                    string htmlBody = string.Format("<p>A quien corresponda:</p>  <p>Buen día, La firma electrónica de la empresa <strong><u>{0}</u></strong> expiró el dia <u><strong>{1} </strong></u>, por lo que han pasado <u><strong>{2} </strong></u> días, sin realizar la renovación </p>  <p>Por lo que es importante que se empiece a gestionar la renovación de este documento, para sus operaciones, así como las descargas que realiza INFOSAT </p> ", configInfo.ClientName, fechaExp, Math.Abs(diasrest));

                    CLS_Email.SendEmailMessage(configInfo.SmtpServer, configInfo.SmtpPort, configInfo.SmtpLogin, configInfo.SmtpPass, configInfo.SmtpLogin.Trim(), "AUDITANET", Correos, string.Format("INFOSAT: Revisión de Firma Electrónica -{0}", configInfo.ClientName), htmlBody, false, true, null, configInfo.SmtpSSL);
                }
                else if (tipo == "CSD" && diasrest > 0)
                {
                    string htmlBody = string.Format("<p>A quien corresponda:</p>  <p>Buen día, El sello digital de la empresa <strong><u>{0}</u></strong> expira el dia <u><strong>{1} </strong></u>, por lo que le quedan <u><strong>{2} </strong></u> días, para su renovación </p>  <p>Por lo que es importante que se empiece a gestionar la renovación de este documento, para sus operaciones, así como las operaciones de Cancelaciones que se realiza dentro de INFOSAT </p> ", configInfo.ClientName, fechaExp, diasrest);

                    CLS_Email.SendEmailMessage(configInfo.SmtpServer, configInfo.SmtpPort, configInfo.SmtpLogin, configInfo.SmtpPass, configInfo.SmtpLogin.Trim(), "FACTURAK", Correos, string.Format("INFOSAT: Revisión de Sellos Digitales -{0}", configInfo.ClientName), htmlBody, false, true, null, configInfo.SmtpSSL);

                }
                else if (tipo == "CSD" && diasrest <= 0)
                {

                    string htmlBody = string.Format("<p>A quien corresponda:</p>  <p>Buen día, El sello digital de la empresa <strong><u>{0}</u></strong> expiró el dia <u><strong>{1} </strong></u>, por lo que han pasado <u><strong>{2} </strong></u> días, sin realizar la renovación </p>  <p>Por lo que es importante que se empiece a gestionar la renovación de este documento, para sus operaciones, así como las operaciones de Cancelaciones que se realiza dentro de INFOSAT </p> ", configInfo.ClientName, fechaExp, Math.Abs(diasrest));

                    CLS_Email.SendEmailMessage(configInfo.SmtpServer, configInfo.SmtpPort, configInfo.SmtpLogin, configInfo.SmtpPass, configInfo.SmtpLogin.Trim(), "FACTURAK", Correos, string.Format("INFOSAT: Revisión de Sellos Digitales -{0}", configInfo.ClientName), htmlBody, false, true, null, configInfo.SmtpSSL);
                }
            }

        }
    }
}
