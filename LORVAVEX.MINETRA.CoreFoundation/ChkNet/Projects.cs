using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    /// <summary>A project of Projects.sys: its eBook (System), Password and Estuder databases.</summary>
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int IdSerial { get; set; }
        public string ProjectKey { get; set; }
        public string ConfigurationName { get; set; }
        public string EbookDatabase { get; set; }
        public string EbookServer { get; set; }
        public string EbookUser { get; set; }
        public string EbookPassword { get; set; }
        public string PasswordDatabase { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EstuderDatabase { get; set; }
        public string EstuderServer { get; set; }
        public string EstuderUser { get; set; }
        public string EstuderPassword { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    /// <summary>
    /// Reads Projects.sys, beside the program: a DataSet XML file "ProjectConfiguration" (plain or
    /// Base64) with one Project row per project (ProjectId, ProjectName, EbookDatabase, ...), each
    /// value encrypted with CLS_Encryption.
    /// </summary>
    public class CLS_Project
    {
        public static string FileName { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys"); } }

        public CLS_ProjectInfo GetProjectFromSys(int ProjectId)
        {
            List<CLS_ProjectInfo> list = DeserializeProjects();
            return list == null ? null : list.Find(x => x.Id == ProjectId);
        }

        /// <summary>The settings of the project: its databases and their connection strings (System = eBook database).</summary>
        public CLS_Config99 GetConnectionStringsObject(CLS_ProjectInfo Project)
        {
            CLS_Config99 c = new CLS_Config99
            {
                ProjectName = Project.ConfigurationName, ProjectCode = Project.Id.ToString(), LicenseCode = Project.IdSerial.ToString(),
                LicenseObjectId = Project.LicenseObjectId, LicenseSerial = Project.LicenseSerial,
                Server = Project.PasswordServer, Username = Project.PasswordUser, Password = Project.PasswordPassword,
                DbSystem = Project.EbookDatabase, DbPass = Project.PasswordDatabase, DbEstuder = Project.EstuderDatabase
            };
            c.SystemConnectionString = CLS_Config99.BuildConnectionString(c.Server, c.Username, c.Password, c.DbSystem);
            c.PassConnectionString = CLS_Config99.BuildConnectionString(c.Server, c.Username, c.Password, c.DbPass);
            c.EstuderConnectionString = CLS_Config99.BuildConnectionString(c.Server, c.Username, c.Password, c.DbEstuder);
            return c;
        }

        /// <summary>The projects of Projects.sys, or null when the file is missing or empty.</summary>
        public List<CLS_ProjectInfo> DeserializeProjects()
        {
            if (!File.Exists(FileName)) return null;
            using (DataSet ds = new DataSet("ProjectConfiguration"))
            {
                string serialized = File.ReadAllText(FileName);
                if (LORVAVEX.PROCNASA.Funciones.IsBase64String(serialized)) serialized = LORVAVEX.PROCNASA.Funciones.Decodifica_(serialized);
                ds.ReadXml(new StringReader(serialized));
                if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return null;
                List<CLS_ProjectInfo> result = new List<CLS_ProjectInfo>();
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    Func<string, string> v = c => r.Table.Columns.Contains(c) ? CLS_Encryption.Decrypt(r[c].ToString().Trim()) : string.Empty;
                    int id, serial;
                    int.TryParse(v("ProjectId"), out id);
                    int.TryParse(v("IdSerial"), out serial);
                    result.Add(new CLS_ProjectInfo
                    {
                        Id = id, IdSerial = serial, ProjectKey = v("ProjectKey"), ConfigurationName = v("ProjectName"),
                        EbookDatabase = v("EbookDatabase"), EbookServer = v("EbookServer"), EbookUser = v("EbookUser"), EbookPassword = v("EbookPassword"),
                        PasswordDatabase = v("PasswordDatabase"), PasswordServer = v("PasswordServer"), PasswordUser = v("PasswordUser"), PasswordPassword = v("PasswordPassword"),
                        EstuderDatabase = v("EstuderDatabase"), EstuderServer = v("EstuderServer"), EstuderUser = v("EstuderUser"), EstuderPassword = v("EstuderPassword"),
                        LicenseObjectId = v("LicenseObjectId"), LicenseSerial = v("LicenseSerial")
                    });
                }
                return result;
            }
        }
    }

    /// <summary>Projects known to the licence service (ConsoftLicenseService), as local project infos.</summary>
    public class CLS_LicenseServiceProxy
    {
        /// <summary>Throws when no licence service endpoint is configured.</summary>
        public void LicenseServiceActive()
        {
            if (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ConsoftLicenseService"]))
                throw new Exception("No está configurado el servicio de licencias.");
        }

        /// <summary>The licensed project of that id, or null when the service has none.</summary>
        public CLS_ProjectInfo GetProject(int ProjectId)
        {
            using (ConsoftLicenseService.Service service = new ConsoftLicenseService.Service())
            {
                ConsoftLicenseService.CLS_ProjectInfo p = service.GetProject(ProjectId);
                if (p == null) return null;
                return new CLS_ProjectInfo
                {
                    Id = p.Id, ConfigurationName = p.ConfigurationName, EstuderDatabase = p.EstuderDatabsase, PasswordDatabase = p.PasswordDatabase, EbookDatabase = p.EbookDatabase,
                    PasswordServer = p.PasswordServer, PasswordUser = p.PasswordUser, PasswordPassword = p.PasswordPassword, LicenseObjectId = p.LicenseObjectId, LicenseSerial = string.Empty
                };
            }
        }
    }
}
