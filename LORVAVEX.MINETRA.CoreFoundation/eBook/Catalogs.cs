using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    /// <summary>A help (lookup list): the columns Field1..3 of TableName, titled Header1..3.</summary>
    public class CLS_TabEstInfo
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string TableName { get; set; }
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
    }

    public class CLS_ReportInfo
    {
        public enum eReportType { Query, PorTodaLaEmpresa, PERU_ZINC }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public eReportType ReportType { get; set; }
        public string SQLStatement { get; set; }
        public string StoredProcedure { get; set; }
        /// <summary>Whether the table check may rewrite the report; true for a new report.</summary>
        public bool ActualizarPorChk { get; set; } = true;
    }

    public class CLS_ReportQuestionInfo
    {
        public int Id { get; set; }
        public int ReportId { get; set; }
        public string FilterName { get; set; }
        public string FilterPrompt { get; set; }
        public string FieldType { get; set; }
        public string CompareOperator { get; set; }
        public bool Obligatorio { get; set; }
        public int HelpId { get; set; }
        public string DefaultValue { get; set; }
        public bool SoloLectura { get; set; }
    }

    /// <summary>A file kept in the database, tied to a record (IdSec) of a program section (ProgramSec).</summary>
    public class CLS_FileAttachInfo
    {
        public int Id { get; set; }
        public string ProgramSec { get; set; }
        public int IdSec { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public int FileSize { get; set; }
        public DateTime AttachDate { get; set; }
        public byte[] FileData { get; set; }
    }

    public class CLS_OLAPCubeInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ReportSourceId { get; set; }
        public bool AllowExportExcel { get; set; }
        public bool AllowPrintPreview { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer
{
    /// <summary>The helps table (EBOOK_TAB_EST).</summary>
    public class CLS_TAB_EST
    {
        public string ConnectionString { get; set; }
        internal CLS_Store<CLS_TabEstInfo> Store { get { return new CLS_Store<CLS_TabEstInfo>("EBOOK_TAB_EST", ConnectionString); } }
        public int Insert(CLS_TabEstInfo Info) { Info.Id = 0; return Store.Save(Info); }
        public List<CLS_TabEstInfo> FindBy(CLS_TabEstInfo Filter) { return Store.FindBy(Filter); }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_HELP : CLS_TAB_EST
    {
        /// <summary>Id of the help with that description, 0 when there is none.</summary>
        public int GetHelpId(string Name)
        {
            CLS_TabEstInfo h = FindBy(new CLS_TabEstInfo { Description = Name }).FirstOrDefault();
            return h == null ? 0 : h.Id;
        }
        public CLS_TabEstInfo GetHelp(int Id) { return Store.Get(Id); }
    }

    /// <summary>Report definitions (EBOOK_REPORTS) and their questions (EBOOK_REPORT_QUESTIONS).</summary>
    public class CLS_ReportBAL
    {
        public string ConnectionString { get; set; }
        private CLS_Store<CLS_ReportInfo> Reports { get { return new CLS_Store<CLS_ReportInfo>("EBOOK_REPORTS", ConnectionString); } }
        private CLS_Store<CLS_ReportQuestionInfo> Questions { get { return new CLS_Store<CLS_ReportQuestionInfo>("EBOOK_REPORT_QUESTIONS", ConnectionString); } }

        /// <summary>The report with that name, or null.</summary>
        public CLS_ReportInfo GetReport(string Name) { return Reports.FindBy(new CLS_ReportInfo { Name = Name }).FirstOrDefault(); }
        public CLS_ReportInfo GetReport(int Id) { return Reports.Get(Id); }
        public List<CLS_ReportQuestionInfo> GetQuestions(int ReportId) { return Questions.FindBy(new CLS_ReportQuestionInfo { ReportId = ReportId }); }

        /// <summary>
        /// Saves the report and replaces its questions; returns its Id. A report with SQL runs as the procedure
        /// usp_RPT_NAME (its StoredProcedure), made from the SQL with one parameter for each question at each save; where a procedure of that
        /// name that the store did not make stands (one the Sql scripts ship or an install call made), it is kept and the report's is usp_RPT_NAME_EBOOK.
        /// </summary>
        public int Save(CLS_ReportInfo Info, List<CLS_ReportQuestionInfo> ReportQuestions)
        {
            ReportQuestions = ReportQuestions ?? new List<CLS_ReportQuestionInfo>();
            if (!string.IsNullOrWhiteSpace(Info.SQLStatement))
                Info.StoredProcedure = CreateProcedure("usp_RPT_" + Info.Name.ToUpperInvariant(), Info.SQLStatement, ReportQuestions, Info.StoredProcedure);
            int id = Reports.Save(Info);
            CLS_Store<CLS_ReportQuestionInfo> q = Questions;
            foreach (CLS_ReportQuestionInfo old in q.FindBy(new CLS_ReportQuestionInfo { ReportId = id })) q.Delete(old.Id);
            foreach (CLS_ReportQuestionInfo n in ReportQuestions)
            {
                n.Id = 0; n.ReportId = id;
                q.Save(n);
            }
            return id;
        }

        private string CreateProcedure(string Name, string Sql, List<CLS_ReportQuestionInfo> ReportQuestions, string Own)
        {
            string cn = string.IsNullOrEmpty(ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
            // The report's StoredProcedure names the procedure once the store has made it.
            if (!string.Equals(Own, Name, StringComparison.OrdinalIgnoreCase) && SqlHelper.StoreProcedureExists(Name, cn)) Name += "_EBOOK";
            // Dates are answered as text ('' for none), so the SQL reads them as it needs.
            string parameters = string.Join(", ", ReportQuestions.Select(q => string.Format("{0} {1} = NULL", q.FilterName,
                q.FieldType == "NUMERO" ? "DECIMAL(18,6)" : q.FieldType == "SINO" ? "BIT" : "NVARCHAR(MAX)")));
            SqlHelper.ExecuteNonQuery(string.Format("CREATE OR ALTER PROCEDURE [dbo].[{0}] {1}\r\nAS\r\nBEGIN\r\nSET NOCOUNT ON;\r\n{2}\r\nEND", Name, parameters, Sql), cn);
            return Name;
        }

        /// <summary>Writes the report's print template (its attachment) into Folder and returns the file's path, "" when it has none.</summary>
        public string GetRPTFilePath(string Folder, int ReportId)
        {
            CLS_FileAttachInfo f = new CLS_FileAttach { ConnectionString = ConnectionString }.GetFileAttach("dbCONF_REPORTES", ReportId, true);
            if (f == null || f.FileData == null) return string.Empty;
            System.IO.Directory.CreateDirectory(Folder);
            string path = System.IO.Path.Combine(Folder, string.IsNullOrEmpty(f.FileName) ? ReportId + ".rpt" : System.IO.Path.GetFileName(f.FileName));
            System.IO.File.WriteAllBytes(path, f.FileData);
            return path;
        }

        /// <summary>Id and Name of every report.</summary>
        public DataTable GetSimpleHelpTable() { return Reports.Table("Id, Name"); }
    }

    /// <summary>Files kept in the database (EBOOK_FILE_ATTACH).</summary>
    public class CLS_FileAttach
    {
        public string ConnectionString { get; set; }
        private CLS_Store<CLS_FileAttachInfo> Store { get { return new CLS_Store<CLS_FileAttachInfo>("EBOOK_FILE_ATTACH", ConnectionString); } }

        public CLS_FileAttachInfo GetFileAttach(int Id, bool IncludeData) { return Strip(Store.Get(Id), IncludeData); }
        public CLS_FileAttachInfo GetFileAttach(string ProgramSec, int IdSec, bool IncludeData)
        {
            return Strip(Store.FindBy(new CLS_FileAttachInfo { ProgramSec = ProgramSec, IdSec = IdSec }).FirstOrDefault(), IncludeData);
        }
        private static CLS_FileAttachInfo Strip(CLS_FileAttachInfo f, bool IncludeData)
        {
            if (f != null && !IncludeData) f.FileData = null;
            return f;
        }
        /// <summary>Saves the file and returns its Id.</summary>
        public int Save(CLS_FileAttachInfo Info)
        {
            if (Info.FileData != null) Info.FileSize = Info.FileData.Length;
            return Store.Save(Info);
        }
    }

    public class CLS_OLAPCube
    {
        public string ConnectionString { get; set; }
        private CLS_Store<CLS_OLAPCubeInfo> Store { get { return new CLS_Store<CLS_OLAPCubeInfo>("EBOOK_OLAP_CUBES", ConnectionString); } }
        public List<CLS_OLAPCubeInfo> FindBy(CLS_OLAPCubeInfo Filter) { return Store.FindBy(Filter); }
        public int Save(CLS_OLAPCubeInfo Info) { return Store.Save(Info); }
    }
}
