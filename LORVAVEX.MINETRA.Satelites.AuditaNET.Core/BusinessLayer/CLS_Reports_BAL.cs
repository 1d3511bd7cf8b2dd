/*
 * Registers a fixed set of reports in the shared report catalog and installs the stored procedures
 * that those reports and other features call. Each GetOrCreate method looks up its report by a
 * fixed name and overwrites its name, description, type and SQL text. It then builds the prompt
 * questions, and when the record's ActualizarPorChk flag is set it saves them, for some reports
 * also storing a bundled .rpt layout as an attachment keyed to the report id. The Verify methods
 * run embedded scripts through SqlHelper on ConnectionString, switching CREATE PROCEDURE to ALTER
 * PROCEDURE when a same-named object already exists, so they can be rerun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using System.Data.Common;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Holds no per-report state: every method creates its own CLS_ReportBAL, CLS_MAESTRA and
    /// CLS_FileAttach instances, so the methods can be called in any order. The exceptions are
    /// CreateProductsCube, which relies on getOrCreateReportProducts, and the two report methods
    /// that rely on GetOrCreateReportHelp.
    /// </summary>
    public class CLS_Reports_BAL
    {
        /// <summary>
        /// Name passed to verifyIfStoredExists by VerifyTruncateTableSP. It has to equal the
        /// procedure name written inside the usp_TruncateTable resource script; if the two
        /// differed, the existence check would look for the wrong object and the script would keep
        /// its CREATE form on every run.
        /// </summary>
        public const string TruncateTableSpName = "usp_TruncateTable";
        /// <summary>
        /// Catalog name under which GetOrCreateUpdatePaymentId saves its report. It is public so
        /// other code can fetch the same record through CLS_ReportBAL.GetReport using this exact
        /// string.
        /// </summary>
        public const string UpdatePaymentIdReportName = "AuditaNet_ActualizarIdPago";
        /// <summary>
        /// Catalog name for the monthly cancelled-documents summary saved by
        /// GetOrCreateResumenMensualCancelados. It is public so callers can look up that record
        /// without repeating the literal.
        /// </summary>
        public const string ResumenMensualCanceladosReportName = "AuditaNET_ResumenMensualCancelados";

        /// <summary>
        /// Used only by the direct SqlHelper calls in this class, namely the existence probe and
        /// the procedure scripts. The report, attachment and help classes created here are
        /// constructed without it, so changing it after construction does not redirect them.
        /// </summary>
        public string ConnectionString { get; set; }
        #region Methods

        /// <summary>
        /// Captures the global system connection string once, when the object is built. A later
        /// change to the global value is not seen by an existing instance unless ConnectionString
        /// is set again.
        /// </summary>
        public CLS_Reports_BAL()
        {
            ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
        }

        /// <summary>
        /// Reports whether any object with the given name exists in the database's sysobjects
        /// catalog. The query does not filter by object type, so a table or view with the same name
        /// also makes it return true, and the calling Verify method then switches the script to
        /// ALTER PROCEDURE.
        /// </summary>
        private bool verifyIfStoredExists(string StoredName)
        {
            try
            {
                // A null name becomes an empty string, and each single quote is doubled so the
                // name stays inside the T-SQL string literal; for example a'b becomes a''b. The
                // comparison is then done by SQL Server under the database's own collation.
                string safeName = (StoredName ?? string.Empty).Replace("'", "''");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The batch always returns exactly one scalar row: 1 when a match exists and 0
                // otherwise. Because of that, ExecuteScalar never has to deal with an empty result
                // set.
                sb.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + safeName + "') BEGIN");
                sb.AppendLine("SELECT 1");
                sb.AppendLine("END");
                sb.AppendLine("ELSE BEGIN");
                sb.AppendLine("SELECT 0");
                sb.AppendLine("END");


                // Convert.ToBoolean turns the integer scalar into a bool: 1 gives true and 0 gives
                // false. That is the only pair of values the batch above can produce.
                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sb.ToString(), ConnectionString));
            }
            catch (Exception ex)
            {
                // Any failure in building or running the probe, such as a connection error,
                // reaches the caller as a plain Exception carrying the same message text.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Installs or updates ten report-support procedures, one after another. Each step loads a
        /// script from resources, replaces placeholder table names with the physical names from
        /// CLS_MAESTRA, probes for an existing object, and then executes. Every step runs even if
        /// it has run before, so calling this again re-applies the current script bodies. An
        /// exception in one step stops the remaining steps.
        /// </summary>
        public void VerifyDefaultProcedures()
        {
            // CLS_MAESTRA maps logical structure names to the physical table names used in this
            // database. GetHeaderTableName and GetDetailTableName return the header and detail
            // table names of a structure, and these names are later substituted into the scripts.
            CLS_MAESTRA mtro = new CLS_MAESTRA();
            string eNCTable = mtro.GetHeaderTableName("gComprobanteSATENC");
            string dETTable = mtro.GetDetailTableName("gComprobanteSATENC");
            string DocRelTable = mtro.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string PagosPagoTable = mtro.GetHeaderTableName("ComplementosPagosPagoSAT");
            string SATMaestra = mtro.GetHeaderTableName("gMaestraSAT");
            string erpMaestra = mtro.GetHeaderTableName("MaestraSAP");
            string b2bMaestra = mtro.GetHeaderTableName("MaestraB2B");
            string qrcodeTable = mtro.GetHeaderTableName("eFact_QRCode");
            string ComercioExterior = mtro.GetHeaderTableName("ComercioExteriorSAT");
            string ComercioExteriorMerc = mtro.GetHeaderTableName("ComercioExteriorMercanciaSAT");
            string ImpRet = mtro.GetHeaderTableName("Aud_ImpuestosRetenciones");
            string gMaestra = mtro.GetHeaderTableName("gMaestra");
            //*************************************
            //usp_AUDITANET_GET_COMPANY_INFO
            string scr = "";

            // The company-info script needs no table-name substitution, so it is executed as
            // stored in resources apart from the CREATE-to-ALTER switch.
            scr = Properties.Resources.SP_get_Company_Info;

            // String.Replace is ordinal and case-sensitive and changes every occurrence. The
            // switch therefore happens only if the script spells CREATE PROCEDURE in exactly this
            // upper-case form, and any other occurrence of that phrase in the script would also be
            // changed.
            if (verifyIfStoredExists("usp_AUDITANET_GET_COMPANY_INFO"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            // Each script is run as a single non-query batch on ConnectionString. A CREATE for a
            // procedure that already exists would be rejected by SQL Server, which is why the
            // existence probe has to come first.
            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //SP_AUD_GETIMPUESTOSXCOMPROBANTE
            scr = "";

            scr = Properties.Resources.SP_AUD_GETIMPUESTOSXCOMPROBANTE;

            if (verifyIfStoredExists("SP_AUD_GETIMPUESTOSXCOMPROBANTE"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************

            //*************************************
            //RPT_USP_GetRecibo
            scr = "";

            // The resource name and the probed procedure name differ here. The existence check
            // uses RPT_USP_GetReciboAuditaNET, the name the script is expected to create, not the
            // resource key.
            scr = Properties.Resources.RPT_USP_GetReciboNomina;

            if (verifyIfStoredExists("RPT_USP_GetReciboAuditaNET"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //RPT_USP_GetPercepciones
            scr = "";

            scr = Properties.Resources.RPT_USP_GetPercepcionesAuditaNET;

            if (verifyIfStoredExists("RPT_USP_GetPercepcionesAuditaNET"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //RPT_USP_GetDeducciones
            scr = "";

            scr = Properties.Resources.RPT_USP_GetDeduccionesAuditaNET;

            if (verifyIfStoredExists("RPT_USP_GetDeduccionesAuditaNET"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //RPT_USP_GetQRCode
            scr = "";

            // Every occurrence of the placeholder dbQRCode is replaced with the physical QR-code
            // table before the procedure is created or altered.
            scr = Properties.Resources.SP_GetQRCode.Replace("dbQRCode", qrcodeTable);

            if (verifyIfStoredExists("RPT_USP_GetQRCode"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //usp_RPT_GET_PagosSAT
            scr = "";

            // Three placeholders are replaced in sequence: the related-document table, the payment
            // table, and then the SAT master table. Because Replace works on substrings, a
            // placeholder embedded in a longer identifier in the script would be rewritten too.
            scr = Properties.Resources.usp_RPT_GET_PAGOSSAT.Replace("PAGDOCRELSAT", DocRelTable);
            scr = scr.Replace("PAGPAGSAT", PagosPagoTable);
            // This script uses the mixed-case token gMaestraSAT, while the next script uses the
            // upper-case GMAESTRASAT. Since the replacement is case-sensitive, each call must use
            // exactly the casing found in its own resource.
            scr = scr.Replace("gMaestraSAT", SATMaestra);

            if (verifyIfStoredExists("usp_RPT_GET_PAGOSSAT"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //usp_RPT_GET_FACTURABYPagosSAT
            scr = "";

            scr = Properties.Resources.usp_RPT_GET_FACTURABYPAGOSSAT.Replace("PAGDOCRELSAT", DocRelTable);
            scr = scr.Replace("PAGPAGSAT", PagosPagoTable);
            // This is the upper-case variant of the SAT master placeholder that this particular
            // resource script expects. Writing gMaestraSAT here would leave the placeholder
            // unreplaced.
            scr = scr.Replace("GMAESTRASAT", SATMaestra);

            if (verifyIfStoredExists("usp_RPT_GET_FACTURABYPAGOSSAT"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //usp_RPT_GET_ComercioExteriorSAT
            scr = "";

            // Two placeholders are replaced, the foreign-trade header table (dbCOMEXT) and the
            // foreign-trade goods table (dbMERC), and both are resolved as header tables of their
            // own structures.
            scr = Properties.Resources.usp_RPT_GET_COMERCIOEXTERIORSAT.Replace("dbCOMEXT", ComercioExterior);
            scr = scr.Replace("dbMERC", ComercioExteriorMerc);

            if (verifyIfStoredExists("usp_RPT_GET_COMERCIOEXTERIORSAT"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //usp_RPT_AuditanetRetenciones
            scr = "";

            // Every occurrence of the placeholder Aud_IR is replaced with the physical
            // taxes-and-withholdings table. Any longer identifier in the script that contains
            // Aud_IR would also be rewritten.
            scr = Properties.Resources.usp_RPT_AuditanetRetenciones.Replace("Aud_IR", ImpRet);

            if (verifyIfStoredExists("usp_RPT_AuditanetRetenciones"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
            //*************************************
            //SP_BULKINSERTTOTABLES
            scr = "";

            // The bulk-insert procedure script has no placeholders, so it goes through only the
            // existence probe and the CREATE-to-ALTER switch.
            scr = Properties.Resources.SP_BulkInsertToTables;

            if (verifyIfStoredExists("SP_BULKINSERTTOTABLES"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
            //*************************************
        }

        /// <summary>
        /// Ensures the sales-by-customer report with a date range exists and returns its id. It
        /// shows the pattern most methods here follow: look up by name, overwrite the definition,
        /// build the questions, save only when ActualizarPorChk is set, prefer the existing id, and
        /// then, for reports with a layout, store the embedded .rpt file against that id.
        /// </summary>
        public int getOrCreateReportVentasCliente8020()
        {
            int id = 0;
            // The left side of each assignment is the procedure's parameter, and the right side is
            // a report token that the report engine fills from the question whose FilterName
            // matches it. Renaming a question's FilterName without changing its token here would
            // leave that token unfilled.
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_POR_CLIENTE] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetVentasCliente80-20";
            // Lookup is by exact report name, so this literal is the key that keeps repeated runs
            // updating one record instead of adding new ones.
            CLS_ReportInfo sr = bal.GetReport(name);
            // A missing record, or one with a non-positive Id, is treated as absent, and a fresh
            // CLS_ReportInfo is built in its place. Its ActualizarPorChk value is whatever a new
            // instance carries, and that value decides below whether anything is saved.
            if (sr == null || sr.Id <= 0)
            {
                sr = new CLS_ReportInfo();
            }
            // These fields are overwritten on every call, so edits made to this report's name,
            // description, type or SQL outside this method are replaced by these values whenever
            // the record is saved again.
            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            // This first instance is replaced before it is used; each question below gets its own
            // new object, so the list never holds two references to the same question.
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicio
            reportQuestion = new CLS_ReportQuestionInfo();
            // The FilterName must match a token in SQLStatement, here @FechaInicial. The >=
            // operator and the Obligatorio flag are stored with the question and used by the
            // report engine when it prompts the user.
            reportQuestion.FilterName = "@FechaInicial";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Fecha de Inicio";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaFinal";
            reportQuestion.FilterPrompt = "Fecha Final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            // Only records whose ActualizarPorChk flag is true are written. When the flag is
            // false, an existing record keeps its stored definition and questions, and the field
            // changes made above stay in memory only.
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            // An existing record's Id takes priority over Save's return value. For example, a
            // record found with Id 42 makes this method return 42 whether or not Save ran. With a
            // non-positive Id and the flag off, the method returns 0.
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            // The layout is refreshed under the same flag as the report. A report whose flag is
            // off therefore keeps both its saved definition and its saved .rpt file.
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Ventas_Cliente_80_20;
                CLS_FileAttach fa = new CLS_FileAttach();
                // Attachments are keyed by the pair of program section dbCONF_REPORTES and the
                // report id, so each report owns at most the one attachment found here. The third
                // argument is passed as false; its effect is defined by CLS_FileAttach.
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                // Setting the keys again makes both cases, an attachment that was found and a new
                // one, point at this report before saving. The date, file name and bytes then
                // replace whatever the attachment held.
                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "Ventas_Cliente_80_20.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            // The returned id is what callers use to open or link the report. When it is 0,
            // nothing has been saved or found under this name with a positive Id.
            return id;
        }

        /// <summary>
        /// Same get-or-create flow as the sales-by-customer report, but it registers the
        /// purchases-by-supplier procedure under its own name and attaches the
        /// Compras_Proveedores_80_20 layout.
        /// </summary>
        public int getOrCreateReportComprasProveedor8020()
        {
            int id = 0;
            // The tokens @FechaInicial and @FechaFinal must stay in step with the two FilterName
            // values below, which use the operators >= and <= to mark the lower and upper ends of
            // the range.
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_POR_PROVEEDOR] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetComprasProveedor80-20";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
            {
                sr = new CLS_ReportInfo();
            }
            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicio
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaInicial";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Fecha de Inicio";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaFinal";
            reportQuestion.FilterPrompt = "Fecha Final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Compras_Proveedores_80_20;
                CLS_FileAttach fa = new CLS_FileAttach();
                // If the report was never saved and id is still 0, the lookup and the new
                // attachment are keyed to id 0 rather than to a real report.
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "Compras_Proveedores_80_20.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the yearly sales-totals report with a single required numeric prompt for the
        /// year, and attaches the Ventas_Totales03 layout under the file name Ventas_Totales.rpt.
        /// </summary>
        public int getOrCreateReportVentasTotales()
        {
            int id = 0;
            // Only one token, @ANIO, needs filling, so the report has exactly one question and it
            // matches this token by name.
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_TOTALES] @ANIO = @ANIO";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetVentasAnual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                   sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            // An equality operator is used because the year is a single exact value passed to the
            // procedure, not one end of a range.
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Ventas_Totales03;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                // The stored file name differs from the resource name Ventas_Totales03. Code that
                // fetches the attachment by file name has to use this value.
                faInfo.FileName = "Ventas_Totales.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the yearly summary of SAT-downloaded documents. Its SQL comes unchanged from
        /// the scr_ResumenAnual resource, with no table-name substitution, and it has no layout
        /// attachment, so its return value depends only on the save and the lookup.
        /// </summary>
        public int GetOrCreateResumenAnual()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            // The resource SQL is stored as is, so any table names inside it must already be the
            // physical names used by this database.
            string sql = Properties.Resources.scr_ResumenAnual;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_ResumenAnual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte resumen anual de comprobantes descargados del SAT.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //INICIALES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@INICIALES";
            reportQuestion.FilterPrompt = "Iniciales";
            // The CLAVE field type differs from TEXTO; it is another type code understood by the
            // report engine for the initials prompt.
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            // Without an attachment step, the method ends right after resolving the id from the
            // saved or existing record.
            return id;
        }

        /// <summary>
        /// Registers the yearly payments summary. Before saving, it replaces the
        /// gGeneralConfigTableName token in the resource SQL with the physical general-config table
        /// name, when one is found.
        /// </summary>
        public int GetOrCreateResumenAnualPagos()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_ResumenAnualPagos;
            // GetHeaderTableName is queried with the logical structure name. The result is checked
            // for null or empty before it is used, because an empty lookup must not reach the
            // replacement.
            string gGeneralConfig = mtra.GetHeaderTableName("gGeneralConfig");

            // The guard keeps the placeholder intact when no table name is found. String.Replace
            // with a null replacement would instead delete every gGeneralConfigTableName token,
            // and an empty string cannot be used as a replacement source here.
            if (!string.IsNullOrEmpty(gGeneralConfig))
                sql = sql.Replace("gGeneralConfigTableName", gGeneralConfig);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_ResumenAnualPagos";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte resumen anual de Pagos descargados del SAT.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //INICIALES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@INICIALES";
            reportQuestion.FilterPrompt = "Iniciales";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //FECHAPAGO
            reportQuestion = new CLS_ReportQuestionInfo();
            // The payment date is prompted as free text rather than as a FECHA field, so its
            // format is whatever the user types, and the SQL script receives it as text.
            reportQuestion.FilterName = "@FECHAPAGO";
            reportQuestion.FilterPrompt = "FechaPago";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }
        
        /// <summary>
        /// Second variant of the yearly payments summary. It has the same four required prompts and
        /// the same general-config substitution, but uses the scr_ResumenAnualPagos2 script and its
        /// own catalog name, so the two reports are stored and updated independently.
        /// </summary>
        public int GetOrCreateResumenAnualPagos2()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_ResumenAnualPagos2;
            string gGeneralConfig = mtra.GetHeaderTableName("gGeneralConfig");

            if (!string.IsNullOrEmpty(gGeneralConfig))
                sql = sql.Replace("gGeneralConfigTableName", gGeneralConfig);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_ResumenAnualPagos2";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            // The description differs from the first variant only by a trailing 2. The name just
            // above is what keeps the two records apart in the catalog.
            sr.Description = "Reporte resumen anual de Pagos descargados del SAT. 2";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //INICIALES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@INICIALES";
            reportQuestion.FilterPrompt = "Iniciales";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //FECHAPAGO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FECHAPAGO";
            reportQuestion.FilterPrompt = "FechaPago";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the monthly summary with five required prompts: year, month, a numeric
        /// cancelled flag, origin, and initials. The SQL is the unmodified
        /// scr_AuditaNet_ResumenMensual resource.
        /// </summary>
        public int GetOrCreateResumenMensual()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_AuditaNet_ResumenMensual;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_ResumenMensual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte resumen mensual de comprobantes descargados del SAT.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //CANCELADOS
            reportQuestion = new CLS_ReportQuestionInfo();
            // Cancelados is a numeric prompt. The values it may take are defined by the resource
            // SQL that reads @CANCELADOS, not by this method.
            reportQuestion.FilterName = "@CANCELADOS";
            reportQuestion.FilterPrompt = "Cancelados";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //INICIALES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@INICIALES";
            reportQuestion.FilterPrompt = "Iniciales";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the monthly cancelled-documents summary under the public constant
        /// ResumenMensualCanceladosReportName, so callers can find it by the same value. It has no
        /// cancelled-flag prompt, only year, month, origin and initials.
        /// </summary>
        public int GetOrCreateResumenMensualCancelados()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_AuditaNET_ResumenMensualCancelados;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            // Using the constant instead of a literal keeps this save and any lookup through the
            // constant pointed at the same catalog record.
            string name = ResumenMensualCanceladosReportName;
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte resumen mensual de comprobantes cancelados descargados del SAT.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //INICIALES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@INICIALES";
            reportQuestion.FilterPrompt = "Iniciales";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the main audit report using the scr_Auditar4 resource as is. It asks for year,
        /// month, a numeric switch for filtering by stamping date, and origin, all required.
        /// </summary>
        public int GetOrCreateReporteAuditoria()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_Auditar4;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_Auditoria";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte principal de auditoria de comprobantes.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //PORFECHATIMBRADO
            reportQuestion = new CLS_ReportQuestionInfo();
            // This numeric prompt acts as a switch in the audit SQL. How 0 or 1 changes which date
            // is filtered is decided by the resource script, not here.
            reportQuestion.FilterName = "@PORFECHATIMBRADO";
            reportQuestion.FilterPrompt = "Por Fecha de Timbrado";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        public int GetOrCreateReporteAuditoria2()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = mtra.GetHeaderTableName("gMaestra");
            // The @ delimiters on both sides keep the tokens apart: @gMaestra@ cannot match inside
            // @gMaestraSAT@, because that text continues with SAT and not @, so the order of the
            // two Replace calls does not change the result.
            string sql = Properties.Resources.scr_Auditar2.Replace("@gMaestraSAT@", SATMaestra).Replace("@gMaestra@", gMaestra);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_Auditoria2";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte principal de auditoria de comprobantes 2.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //FechaInicio
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FINI";
            reportQuestion.FilterPrompt = "Fecha Inicio";
            reportQuestion.FieldType = "FECHA";
            // Both date prompts use the equality operator. The range logic lives in the SQL, which
            // receives @FINI and @FFIN as plain values.
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //FechaFin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FFIN";
            reportQuestion.FilterPrompt = "Fecha Fin";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //PORFECHATIMBRADO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@PORFECHATIMBRADO";
            reportQuestion.FilterPrompt = "Por Fecha de Timbrado";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the payroll audit report with only a start-date prompt and an end-date prompt.
        /// The SQL is scr_AuditarNomina with its document-header and receipts tokens replaced.
        /// </summary>
        public int GetOrCreateReporteAuditoriaNomina()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = mtra.GetHeaderTableName("gComprobanteSATENC");
            string gMaestra2 = mtra.GetHeaderTableName("gRecibosSAT");
            // Only @gComprobanteSATENC@ and @gRecibosSAT@ are filled here. Although the local
            // variable is called gMaestra, it holds the document-header table, and the resolved
            // SAT master name is not substituted into this script.
            string sql = Properties.Resources.scr_AuditarNomina.Replace("@gComprobanteSATENC@", gMaestra).Replace("@gRecibosSAT@", gMaestra2);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_AuditoriaNomina";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte de auditoria de comprobantes de nómina.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //FechaInicio
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FINI";
            reportQuestion.FilterPrompt = "Fecha Inicio";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //FechaFin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FFIN";
            reportQuestion.FilterPrompt = "Fecha Fin";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);

            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the audit report that includes taxes, using the unmodified
        /// scr_AuditarConImpuestos resource and the same four prompts as the main audit report.
        /// </summary>
        public int GetOrCreateReporteAuditoriaConImpuestos()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_AuditarConImpuestos;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_AuditoriaConImpuestos";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            // The description is word for word the same as the main audit report's, so in a list
            // only the name AuditaNet_AuditoriaConImpuestos tells the two apart.
            sr.Description = "Reporte principal de auditoria de comprobantes.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //PORFECHATIMBRADO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@PORFECHATIMBRADO";
            reportQuestion.FilterPrompt = "Por Fecha de Timbrado";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the yearly purchases-totals report, which takes one year prompt, and attaches
        /// the Compras_Totales02 layout as Compras_Totales.rpt.
        /// </summary>
        public int getOrCreateReportComprasTotales()
        {
            int id = 0;
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_TOTALES] @ANIO = @ANIO";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetComprasAnual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Compras_Totales02;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "Compras_Totales.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the income-versus-expenses report under its own name and with its own layout,
        /// ResumenIngresoVsEgreso01. Its SQL text and year prompt are identical to those of the
        /// purchases-totals report.
        /// </summary>
        public int getOrCreateReportIngresosVsEgresos()
        {
            int id = 0;
            // This is the same EXEC statement stored by getOrCreateReportComprasTotales, so both
            // catalog records call the same procedure with the same @ANIO token.
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_TOTALES] @ANIO = @ANIO";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "IngresoVsEgresoAnual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.ResumenIngresoVsEgreso01;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "ResumenIngresoVsEgreso.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the sales-by-product report with a date range, calling its own procedure, and
        /// attaches the Ventas_producto_80_20 layout as Ventas_Producto_80_20.rpt.
        /// </summary>
        public int getOrCreateReportVentasProducto8020()
        {
            int id = 0;
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_POR_PRODUCTO] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetVentasProducto80-20";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
            {
                sr = new CLS_ReportInfo();
            }
            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicio
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaInicial";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Fecha de Inicio";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaFinal";
            reportQuestion.FilterPrompt = "Fecha Final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Ventas_producto_80_20;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "Ventas_Producto_80_20.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the purchases-by-product report with a date range. Unlike most layouts here,
        /// the stored file name keeps the resource's numeric suffix, Compras_Producto_80_20_04.rpt.
        /// </summary>
        public int getOrCreateReportComprasProducto8020()
        {
            int id = 0;
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_POR_PRODUCTO] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetComprasProducto80-20";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                   sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicio
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaInicial";//llamar los nombres de los campos como vienen de la tabla
            reportQuestion.FilterPrompt = "Fecha de Inicio";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FechaFinal";
            reportQuestion.FilterPrompt = "Fecha Final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.Compras_Producto_80_20_04;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "Compras_Producto_80_20_04.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the customer comparison report across two periods. Each period takes its own
        /// required start and end date, four prompts in total, and the method attaches the
        /// ReportComparativoClientes layout.
        /// </summary>
        public int getOrCreateReportComparativoClient()
        {
            int id = 0;
            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string ComprobanteENC = mtra.GetHeaderTableName("gComprobanteSATENC");
            // Every occurrence of @ComprobanteENC is replaced. Because the token has no closing
            // delimiter, a longer token that starts with it would also be changed; for example
            // @ComprobanteENCX would become the table name followed by X.
            string sql = Properties.Resources.ReporteComparativo_Cliente_Proveedor.Replace("@ComprobanteENC",ComprobanteENC);
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "ReporteComparativoClientes";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte comparativo entre periodos de las ventas realizadas a clientes.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();

            //Fecha inicio1
            reportQuestion = new CLS_ReportQuestionInfo();
            // The four FilterName values pInit1, pFin1, pInit2 and pFin2 must match the tokens in
            // the comparison script. Each pair uses >= and <= to mark the two ends of one period.
            reportQuestion.FilterName = "@pInit1";
            reportQuestion.FilterPrompt = "Fecha de Inicio de Primer Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin 1
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pFin1";
            reportQuestion.FilterPrompt = "Fecha Final de Primer Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha inicio2
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pInit2";
            reportQuestion.FilterPrompt = "Fecha de Inicio de Segundo Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin 2
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pFin2";
            reportQuestion.FilterPrompt = "Fecha Final de Segundo Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.ReportComparativoClientes;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "ReporteComparativoClientes.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Builds the supplier comparison report from the same script as the customer version by
        /// rewriting it with text substitutions, and saves it under its own name with the
        /// ReportComparativoSuppliers layout.
        /// </summary>
        public int getOrCreateReportComparativoSupplier()
        {
            int id = 0;
            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string ComprobanteENC = mtra.GetHeaderTableName("gComprobanteSATENC");
            string sql = Properties.Resources.ReporteComparativo_Cliente_Proveedor.Replace("@ComprobanteENC", ComprobanteENC);
            // The order matters. Because clientes is replaced before eclient, any eclientes in the
            // script has already become eproveedores and is no longer matched by the later eclient
            // replacement. Only a standalone eclient is turned into the supplier table.
            sql = sql.Replace("clientes", "proveedores");
            // The receiver RFC column becomes the issuer RFC column, so the report groups purchase
            // documents by who issued them instead of who received them. The replacement is
            // case-sensitive and only affects the lower-case spelling.
            sql = sql.Replace("rfcreceptorsat", "rfcemisorsat");
            string proveedoresTable = mtra.GetHeaderTableName("eSupplier");
            // The supplier table comes from the eSupplier structure. If the lookup returned null,
            // String.Replace would remove every eclient occurrence instead of replacing it.
            sql = sql.Replace("eclient", proveedoresTable);
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "ReporteComparativoSupplier";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
            {
                sr = new CLS_ReportInfo();
            }
            sr.Name = name;
            sr.Description = "Reporte comparativo entre periodos de las compras realizadas a proveedores.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();

            //Fecha inicio1
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pInit1";
            reportQuestion.FilterPrompt = "Fecha de Inicio de Primer Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin 1
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pFin1";
            reportQuestion.FilterPrompt = "Fecha Final de Primer Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha inicio2
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pInit2";
            reportQuestion.FilterPrompt = "Fecha de Inicio de Segundo Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha fin 2
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@pFin2";
            reportQuestion.FilterPrompt = "Fecha Final de Segundo Periodo";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.ReportComparativoSuppliers;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                // The stored file name, ReporteComparativoProveedores.rpt, differs from the
                // resource key ReportComparativoSuppliers.
                faInfo.FileName = "ReporteComparativoProveedores.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Registers the yearly products query that CreateProductsCube uses as its data source. The
        /// origin prompt is linked to the help entry created or found by GetOrCreateReportHelp, and
        /// no layout file is attached.
        /// </summary>
        public int getOrCreateReportProducts()
        {
            int id = 0;
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetProductosAnual";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                   sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Formato de impresion";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            // The SQL comes straight from the aud_query_productosanual resource, without any
            // table-name substitution.
            sr.SQLStatement = Properties.Resources.aud_query_productosanual;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();

            //ANIO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "AÑO";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);

            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "ORIGEN";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            // The help lookup runs each time this method is called. Because GetOrCreateReportHelp
            // searches by description before inserting, repeated calls reuse one help entry
            // instead of creating duplicates.
            reportQuestion.HelpId = GetOrCreateReportHelp();
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);

            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }

            return id;
        }

        /// <summary>
        /// Third audit report. It resolves six physical tables (SAT master, general master,
        /// receipts, SAT receipts, document headers and SAT document headers) and fills their
        /// tokens in scr_Auditar3, then stores the SQL with the usual four audit prompts.
        /// </summary>
        public int GetOrCreateReporteAuditoria3()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = mtra.GetHeaderTableName("gMaestra");
            string gRecibos = mtra.GetHeaderTableName("gRecibos");
            string gRecibosSAT = mtra.GetHeaderTableName("gRecibosSAT");
            string gComprobanteENC = mtra.GetHeaderTableName("gComprobanteENC");
            string gComprobanteSATENC = mtra.GetHeaderTableName("gComprobanteSATENC");
            // Every token is closed with @, so @gRecibos@ does not match inside @gRecibosSAT@ and
            // @gComprobanteENC@ does not match inside @gComprobanteSATENC@. This makes the order
            // of this Replace chain irrelevant to the result.
            string sql = Properties.Resources.scr_Auditar3.Replace("@gMaestraSAT@",SATMaestra).Replace("@gMaestra@",gMaestra).Replace("@gComprobanteSATENC@",gComprobanteSATENC).Replace("@gRecibosSAT@",gRecibosSAT).Replace("@gComprobanteENC@",gComprobanteENC).Replace("@gRecibos@",gRecibos);
         
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_Auditoria3";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte principal de auditoria de comprobantes 3.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //PORFECHATIMBRADO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@PORFECHATIMBRADO";
            reportQuestion.FilterPrompt = "Por Fecha de Timbrado";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the change-log report for SAP records. Its SQL is produced at run time by
        /// CLS_Bitacora_UpdateAndExclude_PaperBAL instead of being read from a resource, and it
        /// defines six optional prompts.
        /// </summary>
        public int getOrCreateReportBitacoraModificaciones()
        {
            int id = 0;

            CLS_Bitacora_UpdateAndExclude_PaperBAL bitacoraMBAL = new CLS_Bitacora_UpdateAndExclude_PaperBAL();
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "BitacoradeModificacionesInterfaseSAP";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Bitacora de Modificaciones de registros SAP Paper";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            // ScriptsBitacoraModificaciones supplies the full SQL text, so this report's statement
            // changes whenever that method's output changes and the record is saved again.
            sr.SQLStatement = bitacoraMBAL.ScriptsBitacoraModificaciones();
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            // Declaring all six questions in one statement gives each one its own instance. None
            // of them sets Obligatorio, so each keeps the default value of a new
            // CLS_ReportQuestionInfo.
            CLS_ReportQuestionInfo reportQuestion_FHAINI = new CLS_ReportQuestionInfo(),
             reportQuestion_FHAFIN = new CLS_ReportQuestionInfo(),
             reportQuestion_CFDINUM = new CLS_ReportQuestionInfo(),
             reportQuestion_PAYMENTNUM = new CLS_ReportQuestionInfo(),
             reportQuestion_FXFECHAS = new CLS_ReportQuestionInfo(),
             reportQuestion_UUID = new CLS_ReportQuestionInfo();

            reportQuestion_FHAINI.FilterName = "@FHAINI";
            reportQuestion_FHAINI.FilterPrompt = "Fecha Inicial";
            reportQuestion_FHAINI.FieldType = "FECHA";
            // These questions use spelled-out operator labels, such as Mayor Igual a, instead of
            // symbols like >=. Both forms are stored as given in CompareOperator.
            reportQuestion_FHAINI.CompareOperator = "Mayor Igual a";
            questions.Add(reportQuestion_FHAINI);
            reportQuestion_FHAFIN.FilterName = "@FHAFIN";
            reportQuestion_FHAFIN.FilterPrompt = "Fecha Final";
            reportQuestion_FHAFIN.FieldType = "FECHA";
            reportQuestion_FHAFIN.CompareOperator = "Menor Igual a";
            questions.Add(reportQuestion_FHAFIN);
            reportQuestion_CFDINUM.FilterName = "@CFDINUM";
            reportQuestion_CFDINUM.FilterPrompt = "CfdiNumRegistroSAP";
            reportQuestion_CFDINUM.FieldType = "TEXTO";
            reportQuestion_CFDINUM.CompareOperator = "Igual a";
            questions.Add(reportQuestion_CFDINUM);
            reportQuestion_PAYMENTNUM.FilterName = "@PAYMENTNUM";
            reportQuestion_PAYMENTNUM.FilterPrompt = "PaymentNumRegistroSAP";
            reportQuestion_PAYMENTNUM.FieldType = "TEXTO";
            reportQuestion_PAYMENTNUM.CompareOperator = "Igual a";
            questions.Add(reportQuestion_PAYMENTNUM);
            reportQuestion_FXFECHAS.FilterName = "@FXFECHAS";
            reportQuestion_FXFECHAS.FilterPrompt = "Filtrar por Fechas (S ó N)";
            reportQuestion_FXFECHAS.FieldType = "TEXTO";
            reportQuestion_FXFECHAS.CompareOperator = "Igual a";
            // The date-filter switch defaults to S, so the report filters by the date range unless
            // the user enters N. The prompt text shows S and N as the expected answers.
            reportQuestion_FXFECHAS.DefaultValue = "S";
            questions.Add(reportQuestion_FXFECHAS);
            reportQuestion_UUID.FilterName = "@UUID";
            reportQuestion_UUID.FilterPrompt = "CfdiUUID";
            reportQuestion_UUID.FieldType = "TEXTO";
            reportQuestion_UUID.CompareOperator = "Igual a";
            questions.Add(reportQuestion_UUID);

            
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the exclusions log for paper payments with the same six prompts as the
        /// change-log report. Its SQL comes from ScriptsBitacoraExclusiones on the same helper
        /// class.
        /// </summary>
        public int getOrCreateReportBitacoraExclusiones()
        {
            int id = 0;

            CLS_Bitacora_UpdateAndExclude_PaperBAL bitacoraMBAL = new CLS_Bitacora_UpdateAndExclude_PaperBAL();
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "ReporteBitacoraExclusiones";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Bitacora de Exclusiones de Pagos Paper";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            // The statement is generated by the bitacora helper, which keeps this catalog record's
            // SQL tied to that method's current output.
            sr.SQLStatement = bitacoraMBAL.ScriptsBitacoraExclusiones();
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion_FHAINI = new CLS_ReportQuestionInfo(),
             reportQuestion_FHAFIN = new CLS_ReportQuestionInfo(),
             reportQuestion_CFDINUM = new CLS_ReportQuestionInfo(),
             reportQuestion_PAYMENTNUM = new CLS_ReportQuestionInfo(),
             reportQuestion_FXFECHAS = new CLS_ReportQuestionInfo(),
             reportQuestion_UUID = new CLS_ReportQuestionInfo();

            reportQuestion_FHAINI.FilterName = "@FHAINI";
            reportQuestion_FHAINI.FilterPrompt = "Fecha Inicial";
            reportQuestion_FHAINI.FieldType = "FECHA";
            reportQuestion_FHAINI.CompareOperator = "Mayor Igual a";
            questions.Add(reportQuestion_FHAINI);
            reportQuestion_FHAFIN.FilterName = "@FHAFIN";
            reportQuestion_FHAFIN.FilterPrompt = "Fecha Final";
            reportQuestion_FHAFIN.FieldType = "FECHA";
            reportQuestion_FHAFIN.CompareOperator = "Menor Igual a";
            questions.Add(reportQuestion_FHAFIN);
            reportQuestion_CFDINUM.FilterName = "@CFDINUM";
            reportQuestion_CFDINUM.FilterPrompt = "CfdiNumRegistroSAP";
            reportQuestion_CFDINUM.FieldType = "TEXTO";
            reportQuestion_CFDINUM.CompareOperator = "Igual a";
            questions.Add(reportQuestion_CFDINUM);
            reportQuestion_PAYMENTNUM.FilterName = "@PAYMENTNUM";
            reportQuestion_PAYMENTNUM.FilterPrompt = "PaymentNumRegistroSAP";
            reportQuestion_PAYMENTNUM.FieldType = "TEXTO";
            reportQuestion_PAYMENTNUM.CompareOperator = "Igual a";
            questions.Add(reportQuestion_PAYMENTNUM);
            reportQuestion_FXFECHAS.FilterName = "@FXFECHAS";
            reportQuestion_FXFECHAS.FilterPrompt = "Filtrar por Fechas (S ó N)";
            reportQuestion_FXFECHAS.FieldType = "TEXTO";
            reportQuestion_FXFECHAS.CompareOperator = "Igual a";
            reportQuestion_FXFECHAS.DefaultValue = "S";
            questions.Add(reportQuestion_FXFECHAS);
            reportQuestion_UUID.FilterName = "@UUID";
            reportQuestion_UUID.FilterPrompt = "CfdiUUID";
            reportQuestion_UUID.FieldType = "TEXTO";
            reportQuestion_UUID.CompareOperator = "Igual a";
            questions.Add(reportQuestion_UUID);


            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the FenreVik audit report. It fills the SAT master, general master and
        /// observations-table tokens in scr_Auditar_FenreVik, and also writes the observations
        /// structure's name itself into the script.
        /// </summary>
        public int GetOrCreateReporteAuditoriaFenreVik()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = mtra.GetHeaderTableName("gMaestra");
            // The observations structure name is the enum member's name, obtained through
            // ToString. This keeps the lookup key and the text written into the SQL identical.
            string gMaestraObserv = mtra.GetHeaderTableName(CLS_MAESTRA.eTESTRUCTURA.gMaestraObservaciones.ToString());
            // @Observ_gMaestra must be replaced before @Observ. If the shorter token went first,
            // @Observ_gMaestra would become gMaestraObservaciones_gMaestra, and the physical
            // observations table would never be substituted.
            string sql = Properties.Resources.scr_Auditar_FenreVik.Replace("@gMaestraSAT@", SATMaestra)
                                                                 .Replace("@gMaestra@", gMaestra)
                                                                 .Replace("@Observ_gMaestra", gMaestraObserv)
                                                                 .Replace("@Observ", CLS_MAESTRA.eTESTRUCTURA.gMaestraObservaciones.ToString());

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_Auditoria_FenreVik";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte principal de auditoria de comprobantes fenreVik.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Año
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //MES
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@MES";
            reportQuestion.FilterPrompt = "Mes";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //PORFECHATIMBRADO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@PORFECHATIMBRADO";
            reportQuestion.FilterPrompt = "Por Fecha de Timbrado";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// The only static method in the class, so it can be called without an instance. It uses no
        /// ConnectionString. It registers the VAT refund report after filling five table tokens in
        /// the rpt_aud_DevolucionIVASAT script.
        /// </summary>
        public static int GetOrCreateReportedevoluciónIVASAT()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string PagosERP = mtra.GetHeaderTableName("PagosERP");
            string PagosDoctoRelacionado = mtra.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string PolizasSAT = mtra.GetHeaderTableName("ContaNET_NewPolizasSAT");
            string CompPagosPago = mtra.GetHeaderTableName("ComplementosPagosPagoSAT");
            string GCOMPROBANTE = mtra.GetHeaderTableName("gComprobanteSATENC");
            // The tokens are closed with @, so each placeholder is replaced only where it appears
            // in full. For example @PagosERP@ is filled with the ERP payments table and
            // @GCOMPROBANTE@ with the SAT document-header table.
            string sql = Properties.Resources.rpt_aud_DevolucionIVASAT.Replace("@PagosERP@",PagosERP).Replace("@PagosDoctoRelacionado@",PagosDoctoRelacionado).Replace("@PolizasSAT@",PolizasSAT).Replace("@CompPagosPago@",CompPagosPago).Replace("@GCOMPROBANTE@",GCOMPROBANTE);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "AuditaNet_ReporteDevoluciónIVASAT";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte Devolución IVA SAT.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha Inicial
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHAINI";
            reportQuestion.FilterPrompt = "Fecha Inicial";
            reportQuestion.FieldType = "FECHA";
            // Both date prompts use equality. The script receives @FHAINI and @FHAFIN as two
            // separate values and applies its own range comparison.
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha Final
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHAFIN";
            reportQuestion.FilterPrompt = "Fecha final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);

            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Registers the detailed SAT documents report. The header, detail, SAT master and payment
        /// tables are substituted into the script, and the prompts include two lookup-backed codes
        /// and two optional RFC filters.
        /// </summary>
        public int GetOrCreateReporteComprobantesDetalladoSAT()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string GMaestraSat = mtra.GetHeaderTableName("gMaestraSAT");
            string gComprobanteSATHE = mtra.GetHeaderTableName("gComprobanteSATENC");
            // The detail table of the same structure is resolved with GetDetailTableName, while
            // the header table above uses GetHeaderTableName. GCOMPROBANTESATENC and
            // GCOMPROBANTESATDET are distinct tokens that receive these two names.
            string gComprobanteSATDet = mtra.GetDetailTableName("gComprobanteSATENC");
            string complementosPago = mtra.GetHeaderTableName("ComplementosPagosPagoSAT");
            string sql = Properties.Resources.scr_ComprobantesDetalladoSAT.Replace("GMAESTRASAT", GMaestraSat)
                                                                           .Replace("GCOMPROBANTESATENC", gComprobanteSATHE)
                                                                           .Replace("GCOMPROBANTESATDET", gComprobanteSATDet)
                                                                           .Replace("COMPLEMENTOSPAGOSPAGOSAT",complementosPago);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "Comprobantes_Con_Detalle_SAT";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Reporte con detalles SAT";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicial
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHAINI";
            reportQuestion.FilterPrompt = "FECHA INICIO";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = ">=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //Fecha final
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHAFIN";
            reportQuestion.FilterPrompt = "FECHA FINAL";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "<=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //ORIGEN
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "ORIGEN";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            // The origin prompt is tied to the help list returned by CLS_gOrigen, not to
            // GetOrCreateReportHelp, so this report and the products reports may point at
            // different help entries.
            reportQuestion.HelpId = new CLS_gOrigen().GetOrCreateHelp();
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //TIPO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@TIPO";
            reportQuestion.FilterPrompt = "TIPO";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            // The document-type prompt gets its lookup list from CLS_gTipoComprobante. The help is
            // created or found when the report is registered, before the record is saved.
            reportQuestion.HelpId = new CLS_gTipoComprobante().GetOrCreateHelp();
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //RFC_EMISOR
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@RFC_EMISOR";
            reportQuestion.FilterPrompt = "EMISOR";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            // The issuer and receiver RFC filters are the only questions in this file that set
            // Obligatorio to false explicitly, so the user may leave them blank.
            reportQuestion.Obligatorio = false;
            questions.Add(reportQuestion);
            //RFC_RECEPTOR
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@RFC_RECEPTOR";
            reportQuestion.FilterPrompt = "RECEPTOR";
            reportQuestion.FieldType = "CLAVE";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = false;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }

        /// <summary>
        /// Finds or creates the help entry used to look up document origins and returns its id. It
        /// returns 0 when the gOrigen structure has no physical table, and in that case callers set
        /// HelpId to 0.
        /// </summary>
        private int GetOrCreateReportHelp()
        {
            CLS_Book bal = new CLS_Book();
            int id = bal.GetBookId("gOrigen");
            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string table = mtra.GetHeaderTableName("gOrigen");
            int idHelp = 0;
            // The help entry is only searched for or created when the origin table name is known.
            // An empty name skips both steps, and idHelp stays 0.
            if (!string.IsNullOrEmpty(table))
            {
                CLS_HELP bhelp = new CLS_HELP();
                CLS_TabEstInfo info = new CLS_TabEstInfo() { Description = "AYUDA-OrigenComprobante" };
                // The search matches on Description alone. The first match is used, so if several
                // entries share the description AYUDA-OrigenComprobante, the one listed first
                // wins.
                List<CLS_TabEstInfo> obs_ = bhelp.FindBy(info);
                if (obs_ != null && obs_.Count > 0)
                    idHelp = obs_[0].Id;
                else
                {
                    info.Field1 = "Nombre";
                    info.Field2 = "Descripcion";
                    // The help code is AF4- followed by the book id found for the table. For
                    // example, a book id of 12 gives the code AF4-12.
                    info.Code = string.Format("AF4-{0}", mtra.GetBookIdbyTableName(table));
                    info.Header1 = "Nombre";
                    info.Header2 = "Descripcion";
                    info.TableName = table;
                    // Insert returns the new entry's id, which is written back into info.Id and
                    // then returned to the caller.
                    info.Id = bhelp.Insert(info);
                    idHelp = info.Id;
                }
            }
            return idHelp;
        }

        /// <summary>
        /// Creates the yearly products OLAP cube only if no cube with that name exists. It links
        /// the cube to the products report and stores the cube's layout as an attachment. An
        /// existing cube is left as it is, so its layout is not refreshed.
        /// </summary>
        public void CreateProductsCube()
        {
            try
            {
                CLS_OLAPCubeInfo info = new CLS_OLAPCubeInfo();
                info.Name = "ResumenAnualProductos";
                CLS_OLAPCube bal = new CLS_OLAPCube();
                List<CLS_OLAPCubeInfo> list = bal.FindBy(info);

                // A null or empty result means that no cube has this name. Any cube that is found,
                // even just one, stops the whole creation branch.
                if (list == null || list.Count <= 0)
                {
                    int id = 0;
                    info = new CLS_OLAPCubeInfo();
                    info.Name = "ResumenAnualProductos";
                    info.Description = info.Name;
                    // This call registers the products report, and through it the origin help
                    // entry, before the cube is saved, so the cube receives that report's id as
                    // its source.
                    info.ReportSourceId = getOrCreateReportProducts();
                    info.AllowExportExcel = true;
                    info.AllowPrintPreview = true;
                    // The id returned by Save keys the layout attachment below. Writing it back to
                    // info.Id keeps the object in step with the stored record.
                    id = bal.Save(info);
                    info.Id = id;

                    CLS_FileAttach fa = new CLS_FileAttach();
                    // The layout is stored under program section OlapCubeLayout with the fixed
                    // file name layout. The resource string is stored as UTF-8 bytes, so whoever
                    // reads it must decode it as UTF-8.
                    CLS_FileAttachInfo faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "OlapCubeLayout",
                        IdSec = id,
                        AttachDate = DateTime.Now,
                        FileName = "layout",
                        FileData = System.Text.Encoding.UTF8.GetBytes(Properties.Resources.CuboProductos)
                    };
                    fa.Save(faInfo);
                }
            }
            catch (Exception ex)
            {
                // Any failure in creating the cube is rethrown as a plain Exception whose message
                // is prefixed with the class and method name, which shows where it happened.
                string message = string.Format("CLS_ReportsBAl.CreateProductsCube: {0}", ex.Message);
                throw new Exception(message);
            }
        }

        public int getOrCreateReportProductsAnual()
        {
            int id = 0;
            // Calls SP_AUD_RESUMENPRODUCTOSANUAL with origin and year. The two tokens @ORIGEN and
            // @ANIO are matched by the two questions below.
            string sql = "EXEC [DBO].[SP_AUD_RESUMENPRODUCTOSANUAL] @ORIGEN=@ORIGEN, @ANIO = @ANIO";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "GetProductosAnual2";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "GetProductosAnual2";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();

            //Origen
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ORIGEN";
            reportQuestion.FilterPrompt = "Origen";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            // The origin prompt here uses the same help entry as getOrCreateReportProducts, both
            // coming from GetOrCreateReportHelp.
            reportQuestion.HelpId = GetOrCreateReportHelp();
            questions.Add(reportQuestion);

            //ANIO
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@ANIO";
            reportQuestion.FilterPrompt = "Año";
            reportQuestion.FieldType = "NUMERO";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);


            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            // The rpt_aud_products01_0_2 layout is stored under the report's id, as long as
            // ActualizarPorChk allowed the save.
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.rpt_aud_products01_0_2;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "rpt_aud_products01_0_2.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);
            }

            return id;
        }

        /// <summary>
        /// Registers the paper report, which passes ten tokens to SP_Audi_ReportesPaper. The stored
        /// procedure itself is installed separately by VerifyDefaultProceduresPaper, and this
        /// method attaches the RPT_Paper14 layout.
        /// </summary>
        public int getCreateReportPaper()
        {
            int id = 0;
            // Each token on the right must match one of the ten FilterName values below. Any token
            // without a matching question would be left unfilled when the report runs.
            string sql = "EXEC [DBO].[SP_Audi_ReportesPaper] @FHAINI=@FHAINI,@FHAFIN=@FHAFIN,@CampoFecha=@CampoFecha,@RFCBusqueda=@RFCBusqueda,@UUIDBusqueda=@UUIDBusqueda,@NumRegistroBusqueda=@NumRegistroBusqueda,@Tipo=@Tipo,@Usuario=@Usuario,@TIPOUUID=@TIPOUUID,@TIPOREGBUS=@TIPOREGBUS";
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = "ReportePaper";
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "ReportePaper";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Fecha inicial
            reportQuestion = new CLS_ReportQuestionInfo();
            // The dates are prompted as text, and none of these questions sets Obligatorio. Their
            // format and whether they can be left empty are therefore decided by the procedure,
            // not by the report definition.
            reportQuestion.FilterName = "@FHAINI";
            reportQuestion.FilterPrompt = "FechaInicio";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //Fecha final
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHAFIN";
            reportQuestion.FilterPrompt = "FechaFin";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //CampoFecha
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@CampoFecha";
            reportQuestion.FilterPrompt = "CampoFecha";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //RFCBusqueda
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@RFCBusqueda";
            reportQuestion.FilterPrompt = "RFC";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //UUIDBusqueda
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@UUIDBusqueda";
            reportQuestion.FilterPrompt = "UUID";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //NumRegistroBusqueda
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@NumRegistroBusqueda";
            reportQuestion.FilterPrompt = "NumRegistroBusqueda";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //Tipo
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@Tipo";
            reportQuestion.FilterPrompt = "TipoReporte";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //Usuario
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@Usuario";
            reportQuestion.FilterPrompt = "NombreUsuario";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //TIPOUUID
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@TIPOUUID";
            reportQuestion.FilterPrompt = "TipoUUID";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            //TIPOREGBUS
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@TIPOREGBUS";
            reportQuestion.FilterPrompt = "TipoNumeroReferencia";
            reportQuestion.FieldType = "TEXTO";
            reportQuestion.CompareOperator = "=";
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
            {
                id = sr.Id;
            }
            if (sr.ActualizarPorChk)
            {
                byte[] rpt = Properties.Resources.RPT_Paper14;
                CLS_FileAttach fa = new CLS_FileAttach();
                CLS_FileAttachInfo faInfo = fa.GetFileAttach("dbCONF_REPORTES", id, false);
                if (faInfo == null || faInfo.Id <= 0)
                    faInfo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = id
                    };

                faInfo.ProgramSec = "dbCONF_REPORTES";
                faInfo.IdSec = id;

                faInfo.AttachDate = DateTime.Now;
                faInfo.FileName = "RPT_Paper14.rpt";
                faInfo.FileData = rpt;
                fa.Save(faInfo);

            }
            return id;
        }

        /// <summary>
        /// Installs or updates SP_Audi_ReportesPaper from the Get_ReportePaper resource after
        /// replacing five table tokens. This has to run before the paper report can execute its
        /// EXEC statement.
        /// </summary>
        public void VerifyDefaultProceduresPaper()
        {
            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string DocRelTable = mtra.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string PagosPagoTable = mtra.GetHeaderTableName("ComplementosPagosPagoSAT");
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string erpMaestra = mtra.GetHeaderTableName("MaestraSAP");
            string b2bMaestra = mtra.GetHeaderTableName("MaestraB2B");

            string scr = "";

            // The replacements are plain substring swaps that run in sequence. A token that
            // appears inside another identifier in the script, such as DocRel or PagosPago, is
            // rewritten wherever it occurs.
            scr = Properties.Resources.Get_ReportePaper.Replace("gMaestraSAT",SATMaestra);
            scr = scr.Replace("DocRel",DocRelTable);
            scr = scr.Replace("PagosPago",PagosPagoTable);
            // The B2B and ERP master tables replace the TEMP_B2BPaper and TEMP_MaestraPaper
            // tokens. The resolved b2bMaestra and erpMaestra names reach the script only through
            // these two lines.
            scr = scr.Replace("TEMP_B2BPaper",b2bMaestra);
            scr = scr.Replace("TEMP_MaestraPaper", erpMaestra);

            if (verifyIfStoredExists("SP_Audi_ReportesPaper"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
        }

        /// <summary>
        /// Installs or updates SP_Aud_PaperComparativo02 from the Get_ReportePaper02 resource. It
        /// fills eleven table tokens, the exclusion-type value and the company RFC, so the stored
        /// procedure has these values fixed in its text.
        /// </summary>
        public void VerifyDefaultProcedurePaper02()
        {
            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string DocRelTable = mtra.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string PagosPagoTable = mtra.GetHeaderTableName("ComplementosPagosPagoSAT");
            string SATMaestra = mtra.GetHeaderTableName("gMaestraSAT");
            string erpMaestra = mtra.GetHeaderTableName("MaestraSAP");
            string dirCon = mtra.GetHeaderTableName("PContacto");
            string catProv = mtra.GetHeaderTableName("PProveedor");
            string configP = mtra.GetHeaderTableName("Config_Paper");
            string EmailP = mtra.GetHeaderTableName("OutBoxIPaper");
            string compSAT = mtra.GetHeaderTableName("gComprobanteSATENC");
            string errorsPaper = mtra.GetHeaderTableName("Errores_Paper");
            string exclBook = mtra.GetHeaderTableName("ExcluirComplementosPaper");
            string exclProvErr = mtra.GetHeaderTableName("ExcluirProveedoresAndErrores"); 
            // The company record is read at install time, so the RFC becomes a literal inside the
            // procedure. If the company's RFC changes later, this method has to run again.
            // GetCompaniaInfo must return an object, because its Rfc property is read directly.
            CLS_CompaniaBAL compaBal = new CLS_CompaniaBAL();
            CLS_CompaniaInfo compInf = new CLS_CompaniaInfo();
            compInf = compaBal.GetCompaniaInfo();
            string rfc = compInf.Rfc;
            
            string scr = "";

            scr = Properties.Resources.Get_ReportePaper02.Replace("gMaestraSAT", SATMaestra);
            scr = scr.Replace("DocRel", DocRelTable);
            scr = scr.Replace("PagosPP", PagosPagoTable);
            // MaestraSAP is both the logical structure name and the token being replaced, and the
            // physical ERP master name takes its place everywhere in the script.
            scr = scr.Replace("MaestraSAP", erpMaestra);
            scr = scr.Replace("ConfigP", configP);
            scr = scr.Replace("EmailPaper", EmailP);
            scr = scr.Replace("DirCon", dirCon);
            scr = scr.Replace("CatProv", catProv);
            scr = scr.Replace("CompSAT", compSAT);
            scr = scr.Replace("Errores_P", errorsPaper);
            scr = scr.Replace("BookExcluir", exclBook);
            scr = scr.Replace("ExcProvError", exclProvErr);
            // The exclusion value is the enum member's name, ExcluirProveedor, written as text in
            // place of @ValorExclusion, so the procedure compares it against stored names rather
            // than numbers.
            scr = scr.Replace("@ValorExclusion", CLS_ExcluirProveedoresAndErrores_Info.TipoExclusionPaper.ExcluirProveedor.ToString());
            // If Rfc were null, String.Replace would remove every Comp_RFC token instead of
            // replacing it.
            scr = scr.Replace("Comp_RFC", rfc);
            if (verifyIfStoredExists("SP_Aud_PaperComparativo02"))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
        }

        /// <summary>
        /// Installs or updates the table-truncation procedure, using the shared constant both for
        /// the existence probe and as the name other code uses to call it.
        /// </summary>
        public void VerifyTruncateTableSP()
        {
            string scr = Properties.Resources.usp_TruncateTable;

            if (verifyIfStoredExists(TruncateTableSpName))
                scr = scr.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scr, ConnectionString);
        }

        /// <summary>
        /// Registers the payment-id correction process under UpdatePaymentIdReportName. It is
        /// stored as a Query-type report with two required registration-date prompts, and its
        /// statement is the scr_CorreccionPagosId resource as is.
        /// </summary>
        public int GetOrCreateUpdatePaymentId()
        {
            int id = 0;

            CLS_MAESTRA mtra = new CLS_MAESTRA();
            string sql = Properties.Resources.scr_CorreccionPagosId;

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string name = UpdatePaymentIdReportName;
            CLS_ReportInfo sr = bal.GetReport(name);
            if (sr == null || sr.Id <= 0)
                sr = new CLS_ReportInfo();

            sr.Name = name;
            sr.Description = "Proceso para corregir los Ids de Pagos.";
            sr.ReportType = CLS_ReportInfo.eReportType.Query;
            sr.SQLStatement = sql;
            //Report Questions
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo reportQuestion = new CLS_ReportQuestionInfo();
            //Ff_Alta_Ini
            reportQuestion = new CLS_ReportQuestionInfo();
            // The parameter tokens end in PARAM. Because the equality operator is used, the script
            // receives the two dates as separate values and applies its own range logic.
            reportQuestion.FilterName = "@FHA_ALTA_INIPARAM";
            reportQuestion.FilterPrompt = "Fecha Inicial";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            //FfAltaFin
            reportQuestion = new CLS_ReportQuestionInfo();
            reportQuestion.FilterName = "@FHA_ALTA_FINPARAM";
            reportQuestion.FilterPrompt = "Fecha Final";
            reportQuestion.FieldType = "FECHA";
            reportQuestion.CompareOperator = "=";
            reportQuestion.Obligatorio = true;
            questions.Add(reportQuestion);
            if (sr.ActualizarPorChk)
                id = bal.Save(sr, questions);
            if (sr.Id > 0)
                id = sr.Id;

            return id;
        }
        #endregion Methods
    }
}
