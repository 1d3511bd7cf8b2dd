/*
 * Holds the entity types and data access for the books every program has: the company, years and
 * months, plus clients and suppliers. It also covers buttons, session variables, client settings,
 * mail templates and project permits. CLS_DefaultBooks describes the company, years and months
 * books as CLS_BookStructure templates, and Seed fills the years and months books through
 * Functions.InsertinBook. Reading goes the other way: Rows finds the book's header table through
 * CLS_MAESTRA and returns its rows in NUM_DOC order. The client, supplier and company readers map
 * those rows into Info objects, and Text turns a missing column into "". Most other classes hand
 * their entities to a CLS_Store bound to one EBOOK_ or ESTUDER_ table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_DatabaseConnectionInfo
    {
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    /// <summary>A button of a program section that runs an option (for instance a report).</summary>
    public class CLS_ButtonInfo
    {
        public enum eType { Report, Process, Program }
        public int Id { get; set; }
        public string ProgramName { get; set; }
        public string ProgramSectionName { get; set; }
        public int IdConfiguracion { get; set; }
        public string Prompt { get; set; }
        /// <summary>
        /// Read-only alias of Prompt; it is not stored separately.
        /// </summary>
        public string Description { get { return Prompt; } }
        public eType ProcessType { get; set; }
        /// <summary>
        /// Holds the option kind in the Estuder enum, alongside the local eType of ProcessType.
        /// </summary>
        public Estuder.EntityObjects.CLS_OptionTypeInfo.eConsoftElement ConsoftOptionType { get; set; }
        public string OptionTypeId { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks
{
    public class CLS_CompaniaInfo
    {
        public int Id { get; set; }
        public string Rfc { get; set; }
        public string RazonSocial { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.DefaultBooks
{
    public class CLS_ClientInfo
    {
        public int Id { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
    }

    public class CLS_SupplierInfo
    {
        public int Id { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.DefaultBooks
{
    /// <summary>Clients: the "eClient" book.</summary>
    public class CLS_ClientDAL
    {
        public List<CLS_ClientInfo> GetClients()
        {
            // Rows is called without a connection, so the system connection is used. Only rows
            // with NUM_DOC above 0 become clients, and a missing RFC or RazonSocial column gives
            // "".
            return CLS_DefaultBooks.Rows("eClient").Select(r => new CLS_ClientInfo { Id = Convert.ToInt32(r["NUM_DOC"]), RFC = CLS_DefaultBooks.Text(r, "RFC"), RazonSocial = CLS_DefaultBooks.Text(r, "RazonSocial") }).ToList();
        }
    }

    /// <summary>Suppliers: the "eSupplier" book.</summary>
    public class CLS_SupplierDAO
    {
        public List<CLS_SupplierInfo> GetEntityObjects()
        {
            // Reads the eSupplier book the same way as GetClients, on the system connection.
            return CLS_DefaultBooks.Rows("eSupplier").Select(r => new CLS_SupplierInfo { Id = Convert.ToInt32(r["NUM_DOC"]), RFC = CLS_DefaultBooks.Text(r, "RFC"), RazonSocial = CLS_DefaultBooks.Text(r, "RazonSocial") }).ToList();
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    /// <summary>The books every program has: the company, years and months (created by the table check).</summary>
    internal static class CLS_DefaultBooks
    {
        internal static List<CLS_BookStructure> Structures(string AssemblyName)
        {
            // Each book's Name comes from the constant of its BAL class, so the structure and the
            // readers use the same book name.
            return new List<CLS_BookStructure>
            {
                Book(AssemblyName, eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL.BookName, "Datos de la compañía", F("Rfc", "TEXTO", 13), F("RazonSocial", "TEXTO", 255)),
                Book(AssemblyName, eBook.BusinessLayer.InternalBooks.CLS_AniosBAL.Name, "Años", F("NumeroAnio", "NUMERO", 0)),
                Book(AssemblyName, eBook.BusinessLayer.InternalBooks.CLS_MesesBAL.Name, "Meses", F("NumeroMes", "NUMERO", 0), F("NombreMes", "TEXTO", 20))
            };
        }

        private static CLS_Template_Fields F(string Name, string Type, int Length)
        {
            // Every default field is placed in section 'E', and its description repeats its name.
            // Number fields are given length 0.
            return new CLS_Template_Fields { FieldName = Name, Description = Name, FieldType = Type, Length = Length, SectionType = 'E' };
        }

        private static CLS_BookStructure Book(string AssemblyName, string Name, string Description, params CLS_Template_Fields[] Fields)
        {
            CLS_Template t = new CLS_Template { Description = Name, Version = "1.0.0.0" };
            t.Fields.AddRange(Fields);
            return new CLS_BookStructure(AssemblyName, new CLS_BookInfo { Name = Name, Description = Description, Status = CLS_BookInfo.eStatus.Normal }, "Book", t);
        }

        /// <summary>Fills the years and months books when they are empty.</summary>
        internal static void Seed(string Conn)
        {
            // MonthNames has 13 entries, the last one empty, so only indexes 0 to 11 are read
            // below.
            string[] meses = System.Globalization.CultureInfo.GetCultureInfo("es-MX").DateTimeFormat.MonthNames;
            // Seeding runs only on an empty book, so a book that already has any row is left as it
            // is and never topped up.
            if (Rows(eBook.BusinessLayer.InternalBooks.CLS_MesesBAL.Name, Conn).Count == 0)
                for (int m = 1; m <= 12; m++)
                    Functions.InsertinBook(eBook.BusinessLayer.InternalBooks.CLS_MesesBAL.Name, new List<CLS_FieldValues> { new CLS_FieldValues("NumeroMes", m, ModEnums.FieldType.Number), new CLS_FieldValues("NombreMes", meses[m - 1]) }, null, Conn);
            // Eleven years are inserted, from ten years back through the current year, each taking
            // the next NUM_DOC of the Anios book.
            if (Rows(eBook.BusinessLayer.InternalBooks.CLS_AniosBAL.Name, Conn).Count == 0)
                for (int y = DateTime.Today.Year - 10; y <= DateTime.Today.Year; y++)
                    Functions.InsertinBook(eBook.BusinessLayer.InternalBooks.CLS_AniosBAL.Name, new List<CLS_FieldValues> { new CLS_FieldValues("NumeroAnio", y, ModEnums.FieldType.Number) }, null, Conn);
        }

        /// <summary>
        /// Conn null or empty falls back to the system connection through CLS_MAESTRA.
        /// </summary>
        internal static List<DataRow> Rows(string BookName, string Conn = null)
        {
            CLS_MAESTRA m = new CLS_MAESTRA { ConnectionString = Conn };
            string t = m.GetHeaderTableName(BookName);
            // An unregistered book gives an empty list instead of an error, so callers such as
            // GetCompaniaInfo just see no rows.
            if (string.IsNullOrEmpty(t)) return new List<DataRow>();
            // NUM_DOC > 0 drops rows numbered 0 or less, and the ordering makes the first element
            // the lowest-numbered row.
            return SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM [{0}] WHERE NUM_DOC > 0 ORDER BY NUM_DOC", t), m.ConnectionString).Rows.Cast<DataRow>().ToList();
        }

        internal static string Text(DataRow r, string Column)
        {
            // A missing column gives "", and so does a NULL value, because DBNull's text is empty.
            return r.Table.Columns.Contains(Column) ? r[Column].ToString() : string.Empty;
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_CompaniaBAL
    {
        public const string BookName = "Compania";
        public string ConnectionString { get; set; }
        /// <summary>The company of the project (first row of the "Compania" book), or null.</summary>
        public CLS_CompaniaInfo GetCompaniaInfo()
        {
            // The company is the row with the lowest positive NUM_DOC; later rows are ignored.
            DataRow r = CLS_DefaultBooks.Rows(BookName, ConnectionString).FirstOrDefault();
            return r == null ? null : new CLS_CompaniaInfo { Id = Convert.ToInt32(r["NUM_DOC"]), Rfc = CLS_DefaultBooks.Text(r, "Rfc"), RazonSocial = CLS_DefaultBooks.Text(r, "RazonSocial") };
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_AniosBAL
    {
        public const string Name = "Anios";
        /// <summary>
        /// Instance access to the same constant that CLS_DefaultBooks uses to create and seed the
        /// book.
        /// </summary>
        public string BookName { get { return Name; } }
    }

    public class CLS_MesesBAL
    {
        public const string Name = "Meses";
        public string BookName { get { return Name; } }
    }

    public class CLS_DatabaseConnection
    {
        public string GetConnectionString(CLS_DatabaseConnectionInfo Info)
        {
            // The argument order is server, user, password, database, which is not the order of
            // the Info properties.
            return LORVAVEX.PROCNASA.BusinessLayer.CLS_Config99.BuildConnectionString(Info.Server, Info.UserName, Info.Password, Info.Database);
        }
    }

    /// <summary>Buttons of the program sections (EBOOK_BUTTONS).</summary>
    public class CLS_Button
    {
        public string ConnectionString { get; set; }
        /// <summary>
        /// Every access builds a new store on the current ConnectionString, so a change to it
        /// applies to the next call.
        /// </summary>
        private CLS_Store<CLS_ButtonInfo> Store { get { return new CLS_Store<CLS_ButtonInfo>("EBOOK_BUTTONS", ConnectionString); } }
        public int Save(CLS_ButtonInfo Info) { return Store.Save(Info); }
        public void Delete(int Id) { Store.Delete(Id); }
        public List<CLS_ButtonInfo> FindBy(CLS_ButtonInfo Filter) { return Store.FindBy(Filter); }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook
{
    /// <summary>Variables of a calling session (EBOOK_SESS_VARS), read back by the caller.</summary>
    public class CLS_SESS_VARS
    {
        private readonly string m_SessionId;
        public string ConnectionString { get; set; }
        public CLS_SESS_VARS(string SessionId) { m_SessionId = SessionId; }

        public void putVar(string Name, string Value)
        {
            string conn = string.IsNullOrEmpty(ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
            // The table is created on first use, so putVar needs no install step.
            if (!SqlHelper.TableExists("EBOOK_SESS_VARS", conn))
                SqlHelper.ExecuteNonQuery("CREATE TABLE EBOOK_SESS_VARS (SessionId NVARCHAR(50) NOT NULL, Name NVARCHAR(100) NOT NULL, Value NVARCHAR(MAX) NULL)", conn);
            // Delete then insert keeps one row per session and name, and the last value written
            // wins. A null Value is stored as NULL.
            SqlHelper.ExecuteDatatable("DELETE FROM EBOOK_SESS_VARS WHERE SessionId = @S AND Name = @N; INSERT INTO EBOOK_SESS_VARS (SessionId, Name, Value) VALUES (@S, @N, @V); SELECT @@ROWCOUNT",
                new Hashtable { { "@S", m_SessionId }, { "@N", Name }, { "@V", (object)Value ?? DBNull.Value } }, conn, 0);
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_OptionTypeInfo
    {
        public enum eConsoftElement { ReportType, ProcessType, ProgramType }
    }

    /// <summary>Settings of the client installation: mail and proxy.</summary>
    public class CLS_EstuderConfigurationInfo
    {
        public int Id { get; set; }
        public string ClientName { get; set; }
        public string AdministratorEmail { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpLogin { get; set; }
        public string SmtpPass { get; set; }
        public bool SmtpSSL { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyLogin { get; set; }
        public string ProxyPass { get; set; }
        public string ProxyDomain { get; set; }
    }

    public class CLS_EmailTemplateInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string EmailSender { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>Recipients, kept as one ';'-separated column.</summary>
        public string Recipients { get { return Destinatarios == null ? null : string.Join(";", Destinatarios); } set { Destinatarios = string.IsNullOrEmpty(value) ? new List<string>() : value.Split(';').ToList(); } }
        /// <summary>
        /// The list behind Recipients: setting Recipients to "a;b" gives ["a", "b"], and empty text
        /// gives an empty list. When this list is null, Recipients reads as null.
        /// </summary>
        public List<string> Destinatarios { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

    /// <summary>The client settings, kept in the Estuder database (ESTUDER_CONFIGURATION).</summary>
    public class CLS_ClientConfiguration
    {
        /// <summary>The settings row, or null when none was entered.</summary>
        public CLS_EstuderConfigurationInfo GetConfig()
        {
            // Reads from the Estuder connection, not the system one, using an Info with nothing
            // set as the filter, and takes the first result.
            return new CLS_Store<CLS_EstuderConfigurationInfo>("ESTUDER_CONFIGURATION", LORVAVEX.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString).FindBy(new CLS_EstuderConfigurationInfo()).FirstOrDefault();
        }
    }

    /// <summary>Mail templates (EBOOK_EMAIL_TEMPLATES).</summary>
    public class CLS_EmailTemplate
    {
        private CLS_Store<CLS_EmailTemplateInfo> Store { get { return new CLS_Store<CLS_EmailTemplateInfo>("EBOOK_EMAIL_TEMPLATES", null); } }
        /// <summary>The template with that name, or null.</summary>
        public CLS_EmailTemplateInfo GetEmailTemplate(string Name) { return Store.FindBy(new CLS_EmailTemplateInfo { Name = Name }).FirstOrDefault(); }
        public int Save(CLS_EmailTemplateInfo Info) { return Store.Save(Info); }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.ABCP.BusinessLayer
{
    /// <summary>
    /// Project permits (ABCP_PROJECT_PERMITS in the Password database): a user with rows there may
    /// enter only the projects listed; a user without rows is not restricted.
    /// </summary>
    public class CLS_ProjectPermit
    {
        public bool UserHasPermitionToProject(string User, int ProjectId)
        {
            string conn = LORVAVEX.PROCNASA.GLOBAL.CONFIG.PassConnectionString;
            // Without the permits table nobody is restricted.
            if (!SqlHelper.TableExists("ABCP_PROJECT_PERMITS", conn)) return true;
            DataTable dt = SqlHelper.ExecuteDatatable("SELECT ProjectId FROM ABCP_PROJECT_PERMITS WHERE UserName = @User", new Hashtable { { "@User", User ?? "" } }, conn, 0);
            // A user with no rows passes. For a user whose rows list projects 3 and 5, project 5
            // passes and project 4 does not.
            return dt.Rows.Count == 0 || dt.Rows.Cast<DataRow>().Any(r => Convert.ToInt32(r[0]) == ProjectId);
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer.DataAccess.SQL
{
    public static class SQLDisconectedSchema
    {
        /// <summary>
        /// Passes the query straight to SqlHelper and returns its result unchanged.
        /// </summary>
        public static int ExecuteNonQuery(string Query, string ConnectionString) { return SqlHelper.ExecuteNonQuery(Query, ConnectionString); }
    }
}
