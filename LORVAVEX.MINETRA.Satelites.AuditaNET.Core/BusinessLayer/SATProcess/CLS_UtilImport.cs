/*
 * Imports electronic invoices (CFDI XML, versions 3.3 and 3.2) stored in the gmaestrasat table
 * into the application's books. GetData loads the invoices of a date range or of a UUID list into
 * dtCFDIs. ProcessCFDIs runs each XML through ReadXML, which decides whether the invoice is from a
 * client, a supplier or payroll and adds rows to an in-memory table for each enabled import flag,
 * registering that book in dtBooks. ImportData then works through each registered book: it creates
 * a session temp table, inserts the deduplicated rows and runs SP_BulkInsertToTables, and
 * afterwards clears all of this state. Progress, messages and grid contents reach the caller as
 * events fired on CallBack, which must be set before any of this runs.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BackgroundTask;
using DataAccess = LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    /// <summary>
    /// One instance holds the state of one import cycle: dtCFDIs from GetData, the per-book tables
    /// that ReadXML fills, and dtBooks. ImportData resets all of them, so the same instance can run
    /// the next cycle, as ExecuteAuto does when it alternates its two steps.
    /// </summary>
    public class CLS_UtilImport
    {
        #region PROPIEDADES
        /// <summary>
        /// Receives every UI event this class raises: CHANGEENABLED, LOADGRID, WAITGRID,
        /// NOWAITGRID, PROGRAMMESSAGE, SHOWMSSG and NEXTSTEP. It is used without a null check, so
        /// it must be assigned before calling GetData, ProcessCFDIs or ExecuteAuto.
        /// </summary>
        public CLS_BackgroundCallBack CallBack { get; set; }
        /// <summary>
        /// Turns on the two tax books. Transferred and withheld taxes are collected from every
        /// comprobante whatever its origin, tagged with its Num_Doc as IdComprobante, and imported
        /// with overwrite on.
        /// </summary>
        public Boolean ImportTaxes { get; set; }
        /// <summary>
        /// Turns on the eClient book. Rows come only from comprobantes whose origin is Clientes,
        /// meaning the company RFC is the issuer, and they are deduplicated on RFC.
        /// </summary>
        public Boolean ImportClient { get; set; }
        /// <summary>
        /// Turns on the eSupplier book. Rows come only from comprobantes whose origin is
        /// Proveedores, meaning the company RFC is the receiver, and they are deduplicated on RFC.
        /// </summary>
        public Boolean ImportSupplier { get; set; }
        /// <summary>
        /// Turns on the eEmployee book. Each payroll comprobante gives one row, and rows are
        /// deduplicated on NumEmpleado.
        /// </summary>
        public Boolean ImportEmployee { get; set; }
        /// <summary>
        /// Turns on the eProduct book, filled from the concepts of Clientes comprobantes and
        /// deduplicated on Clave.
        /// </summary>
        public Boolean ImportProduct { get; set; }
        /// <summary>
        /// Turns on the eProductSupplier book, filled from the concepts of Proveedores comprobantes
        /// and deduplicated on Clave plus RFCProveedor.
        /// </summary>
        public Boolean ImportSupplierProduct { get; set; }
        /// <summary>
        /// Turns on the eProductTrabajador book, filled from the perceptions, overtime, deductions
        /// and incapacities of payroll comprobantes.
        /// </summary>
        public Boolean ImportEmployeeConcept { get; set; }
        /// <summary>
        /// Unlike the other flags, this one writes detail rows straight into
        /// DBDET{Concept_CVE_BLOQ} while ReadXML runs. These writes do not go through dtBooks or
        /// ImportData.
        /// </summary>
        public Boolean ImportConcept { get; set; }
        /// <summary>
        /// ExecuteAuto acts only on "LOADDATA" and "PROCESSCFDIS"; any other value makes it do
        /// nothing.
        /// </summary>
        public String AUTOStep { get; set; }
        /// <summary>
        /// Its Rfc is what GetOrigen compares against the issuer and receiver of each comprobante.
        /// </summary>
        public CoreFoundation.eBook.EntityObjects.DefaultBooks.CLS_CompaniaInfo CompanyInfo { get; set; }
        /// <summary>
        /// Holds the columns Id, UUID, Fecha, XML and Resultado. A null value means GetData has not
        /// run yet or ImportData has already cleared it, and in that case ProcessCFDIs refuses to
        /// run.
        /// </summary>
        public DataTable dtCFDIs { get; set; }
        /// <summary>
        /// Used as the suffix of the DBENC and DBDET table names, and also as the CVE_BLOQ value
        /// written into each inserted detail row.
        /// </summary>
        public int Concept_CVE_BLOQ { get; set; }
        #endregion

        #region PRIVADAS
        /// <summary>
        /// The per-book tables are created on first use by ReadXML and set to null by ImportData.
        /// dtBooks holds one row per book registered in the current cycle.
        /// </summary>
        private DataTable dtClient, dtSupplier, dtEmployee, dtProduct, dtSupplierProduct, dtEmployeeConcept, dtTaxesTras, dtTaxesRet, dtBooks;
        /// <summary>
        /// Stored by GetData and used there for the query range; ProcessCFDIs uses them again to
        /// build its progress text.
        /// </summary>
        private DateTime InitialDate, FinalDate;
        private string RFCCompany = string.Empty;
        /// <summary>
        /// Eleven columns that are removed from every book header table, so they are neither filled
        /// from the XML nor created in the temp tables. Columns.Remove throws if a header table
        /// lacks one of them, and that exception aborts ReadXML for the current comprobante.
        /// </summary>
        private string[] colsDefault = new string[] { "CVE_ENC", "CVE_BLOQ", "NUM_DOC", "FHA_ALTA", "FHA_CAMBIO", "USUARIO", "ULTIMOUSR", "ACTUALIZADO", "NUMDOCPADRE", "BLQPADRE", "CONT_ENC" };
        /// <summary>
        /// Used only to read the version attribute of each comprobante.
        /// </summary>
        private CLS_gMaestraSAT_BAL gMaestraBAL = new CLS_gMaestraSAT_BAL();
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// CompanyInfo has no initializer, so at this point the check is true and company info is
        /// always loaded here. Object-initializer assignments run after the constructor, so a
        /// CompanyInfo supplied that way replaces the loaded one.
        /// </summary>
        public CLS_UtilImport()
        {
            if (this.CompanyInfo == null) this.CompanyInfo = new CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL().GetCompaniaInfo();
            // dtBooks exists from the start, so ImportData enters its loop and resets state even
            // when no book was registered in the first cycle.
            InicializeDtBooks();
        }
        #endregion

        #region METODOS PRIVADOS  

        #region PROCESO
        /// <summary>
        /// Loads the comprobantes to process into dtCFDIs. When UUIDs, a comma-separated list, is
        /// not empty, it replaces the date filter completely.
        /// </summary>
        public void GetData(DateTime _InitialDate, DateTime _FinalDate, string UUIDs)
        {
            // Disables the caller's controls while the query runs. The matching enable event is
            // fired after the grid is loaded.
            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "CHANGEENABLED", BoolValue = false });

            this.InitialDate = _InitialDate;
            this.FinalDate = _FinalDate;
            // Clears the grid and shows the waiting state before the query runs.
            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADGRID", TableValue = null });
            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "WAITGRID" });
            // Widens the range to whole days: the start goes to 00:00:00 of its day and the end to
            // 23:59:59 of its day, and BETWEEN is inclusive. A final date passed with a time of
            // 10:30 therefore still includes invoices billed at 23:59:59 that day.
            DateTime dtInitialDate = new DateTime(this.InitialDate.Year, this.InitialDate.Month, this.InitialDate.Day, 0, 0, 0);
            DateTime dtFinalDate = new DateTime(this.FinalDate.Year, this.FinalDate.Month, this.FinalDate.Day, 23, 59, 59);
            // Resultado is returned as an empty column so that ProcessCFDIs can fill it. The
            // num_doc>0 condition excludes rows with a zero or negative id. The "H" format writes
            // the hour without a leading zero.
            String strSQL = String.Format(@"select num_doc as [Id], uuidsat as [UUID], fechafacturacionsat as [Fecha], xmlsat as [XML], '' as [Resultado] from gmaestrasat where num_doc>0 and fechafacturacionsat between '{0}' and '{1}'", dtInitialDate.ToString("yyyy-MM-dd H:mm:ss"), dtFinalDate.ToString("yyyy-MM-dd H:mm:ss"));
            // Each UUID is trimmed of spaces and then of single quotes, its quotes are doubled by
            // SqlText, and it is wrapped in quotes again. For example, "abc, 'def'" becomes
            // 'abc','def'.
            if (!String.IsNullOrEmpty(UUIDs)) strSQL = String.Format(@"select num_doc as [Id], uuidsat as [UUID], fechafacturacionsat as [Fecha], xmlsat as [XML], '' as [Resultado] from gmaestrasat where num_doc>0 and uuidsat in ({0})", String.Join(",", UUIDs.Split(',').Select(uuid => String.Format("'{0}'", SqlText(uuid.Trim().Trim('\''))))));
            // The loaded table becomes dtCFDIs, which ProcessCFDIs requires.
            this.dtCFDIs = DataAccess.SqlHelper.ExecuteDatatable(strSQL, GLOBAL.CONFIG.CONN_STRING_BOOK, 1800);
            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADGRID", TableValue = dtCFDIs });
            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "NOWAITGRID" });

            this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "CHANGEENABLED", BoolValue = true });
        }
        /// <summary>
        /// Reads every loaded comprobante, records one result per row, and then imports everything
        /// collected in a single ImportData call. The grid ends up showing the per-row results.
        /// </summary>
        public void ProcessCFDIs()
        {
            if (this.dtCFDIs != null)
            {
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "CHANGEENABLED", BoolValue = false });

                string strXML = string.Empty, strResult = string.Empty;
                StreamReader streamReader;
                // Clone copies only the schema. dtProcess gets the same five columns and one
                // result row per source row, and it replaces dtCFDIs on the grid at the end.
                DataTable dtProcess = this.dtCFDIs.Clone();
                int iIndex = 0;
                foreach (DataRow rw in this.dtCFDIs.Rows)
                {
                    // iIndex += 1 is evaluated inside the argument list, so the first row shows 1.
                    // For example, the third of 10 rows shows "<initial> a <final> - 3 de 10
                    // [uuid]".
                    this.CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "PROGRAMMESSAGE",
                        MssgGral = string.Format("{3} - {1} de {2} [{0}]", rw["UUID"].ToString(), iIndex += 1, this.dtCFDIs.Rows.Count, string.Format("{0} a {1}", this.InitialDate.ToShortDateString(), this.FinalDate.ToShortDateString())),
                    });

                    // The XML column is not copied, so the result grid shows only Id, UUID, Fecha
                    // and Resultado values.
                    DataRow rwResult = dtProcess.NewRow();
                    rwResult["Id"] = rw["Id"];
                    rwResult["UUID"] = rw["UUID"];
                    rwResult["Fecha"] = rw["Fecha"];
                    try
                    {
                        // When the XML is null or blank, the row gets the result "No tiene XML"
                        // and ReadXML is not called.
                        if (rw["XML"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(rw["XML"].ToString()))
                        {
                            strXML = rw["XML"].ToString();
                            // Collapses whitespace between tags. For example, "<a>\n  <b/>"
                            // becomes "<a><b/>".
                            strXML = Regex.Replace(strXML, @">\s+<", "><");
                            // This is a UTF-8 round trip. The reader detects byte order marks, so
                            // a leading U+FEFF character in the text is consumed as a mark and
                            // does not reach ReadXML.
                            using (streamReader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strXML ?? "")), System.Text.Encoding.UTF8))
                            {
                                strXML = streamReader.ReadToEnd();
                                streamReader.Close();
                            }
                            // The Id goes in as Num_Doc, which links the tax rows and the DBENC
                            // lookup to this comprobante. If the Id is not numeric, ToInt32
                            // throws, and the catch below writes the error into Resultado.
                            strResult = ReadXML(strXML, Convert.ToInt32(rwResult["Id"].ToString()));
                            // ReadXML returns empty text on success. Any other text is thrown, so
                            // the catch stores it as the result with its "ReadXML: " prefix.
                            if (String.IsNullOrEmpty(strResult)) strResult = "OK"; else throw new Exception(strResult);
                        }
                        else
                        {
                            strResult = "No tiene XML";
                        }

                    }
                    catch (Exception e) { strResult = e.Message; }
                    finally
                    {
                        // Runs on every path, so each source row gets exactly one result row. It
                        // also clears strXML and strResult before the next iteration.
                        rwResult["Resultado"] = strResult;
                        dtProcess.Rows.Add(rwResult);
                        strXML = string.Empty; strResult = string.Empty;
                    }
                }
                // The import runs once, after all rows. An "OK" on a row means only that reading
                // succeeded; import failures appear in the final message, not in the rows.
                String strResultImportData = ImportData();
                // With failures the message reads, for example, "Proceso finalizado: msg1|msg2|",
                // using the pipe-terminated list that ImportData returns.
                String strMessage = String.IsNullOrEmpty(strResultImportData) ? "Proceso finalizado correctamente" : string.Format("Proceso finalizado: {0}", strResultImportData);
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWMSSG", MssgGral = strMessage });
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADGRID", TableValue = dtProcess });
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "CHANGEENABLED", BoolValue = true });
            }
            else
            {
                // Reached whenever dtCFDIs is null. ImportData clears dtCFDIs, so running
                // ProcessCFDIs again requires a new GetData first.
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWMSSG", MssgGral = "Primero debe consultar los comprobantes, clic el botón Buscar." });
                this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADGRID", TableValue = null });
            }
        }
        /// <summary>
        /// For each registered book, creates a temp table, fills it and runs the bulk procedure.
        /// Returns one "message|" for each failed book, or an empty string when all succeed or
        /// nothing was registered.
        /// </summary>
        public string ImportData()
        {
            string exceptions = string.Empty;
            // dtBooks is null when ImportData has already reset this cycle and ReadXML has not
            // registered a book since. In that case nothing is cleared and empty text is returned.
            if (this.dtBooks != null)
            {
                SqlConnection con;
                foreach (DataRow rw in this.dtBooks.Rows)
                {
                    // Each book gets its own connection. The '#' temp table is visible only to the
                    // session that created it, so the create, the insert and the EXEC must all use
                    // this same con.
                    con = new SqlConnection(GLOBAL.CONFIG.CONN_STRING_BOOK);
                    try
                    {
                        con.Open();
                        this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "PROGRAMMESSAGE", MssgGral = string.Format("Procesando Book [{0}]", rw["Book"].ToString()) });
                        // Besides creating the table, CreateBookTemp writes the list of created
                        // fields into this row's Fields column, which the EXEC below reads. That
                        // is why it must run first.
                        CreateBookTemp(rw["Book"].ToString(), rw["TableTemp"].ToString(), ref con);
                        // GetDataTempByBookName deduplicates the member table and replaces it. An
                        // empty message means the insert succeeded; any other text is treated as
                        // the error.
                        string strMsgInsert = CLS_SATProcess_DAL.InsertTable(GetDataTempByBookName(rw["Book"].ToString()), rw["TableTemp"].ToString(), ref con);
                        if (String.IsNullOrEmpty(strMsgInsert))
                        {
                            // Passes the escaped user initials, the temp table, the book, the
                            // created fields, the key fields and Overwrite. Overwrite is inserted
                            // unquoted as the Boolean's text, True or False.
                            DataTable dtResultBulk = DataAccess.SqlHelper.ExecuteDatatable(string.Format("EXEC [dbo].[{0}] '{1}', '{2}', '{3}', '{4}', '{5}', {6}", "SP_BulkInsertToTables", SqlText(GLOBAL.gUsuario.Iniciales), rw["TableTemp"].ToString(), rw["Book"].ToString(), rw["Fields"].ToString(), rw["FieldsKey"].ToString(), rw["Overwrite"]), con);
                            // A non-empty first cell in the first result row is how the procedure
                            // reports an error.
                            if (dtResultBulk != null && dtResultBulk.Rows.Count > 0 && dtResultBulk.Rows[0][0] != System.DBNull.Value && !String.IsNullOrEmpty(dtResultBulk.Rows[0][0].ToString()))
                                throw new Exception(dtResultBulk.Rows[0][0].ToString());
                        }
                        else
                        {
                            throw new Exception(strMsgInsert);
                        }
                    }
                    catch (Exception ex) { exceptions += string.Format("{0}|", ex.Message); }
                    finally
                    {
                        // Each book's connection is closed at the end of its iteration, which also
                        // ends that session's temp table.
                        con.Close(); con.Dispose();
                    }
                }
                // Resets the whole cycle. The next ReadXML creates fresh tables and registers the
                // books again, with new temp table names.
                this.dtCFDIs = null;
                this.dtBooks = null;
                this.dtClient = null;
                this.dtSupplier = null;
                this.dtEmployee = null;
                this.dtProduct = null;
                this.dtSupplierProduct = null;
                this.dtEmployeeConcept = null;
                this.dtTaxesTras = null;
                this.dtTaxesRet = null;
            }
            return exceptions;
        }
        /// <summary>
        /// Runs one step and then names the next one through NEXTSTEP, which the caller is expected
        /// to store in AUTOStep. The order is LOADDATA (GetData without UUIDs), then PROCESSCFDIS,
        /// then LOADDATA again. The dates matter only in the LOADDATA step.
        /// </summary>
        public void ExecuteAuto(DateTime _InitialDate, DateTime _FinalDate)
        {
            switch (this.AUTOStep)
            {
                case "LOADDATA":
                    GetData(_InitialDate, _FinalDate, string.Empty);
                    this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "NEXTSTEP", StrValue = "PROCESSCFDIS" });
                    break;
                case "PROCESSCFDIS":
                    ProcessCFDIs();
                    this.CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "NEXTSTEP", StrValue = "LOADDATA" });
                    break;
            }
        }
        #endregion

        #region APLICACION A CAJAS Y LECTURA
        /// <summary>
        /// Classifies a comprobante, checking in this order: payroll complement, then company as
        /// issuer (Clientes), then company as receiver (Proveedores). An invoice whose issuer and
        /// receiver are both the company is therefore classed as Clientes.
        /// </summary>
        private string GetOrigen(List<XmlElement> Any, string rfcEmisor, string rfcReceptor)
        {
            string origen = string.Empty;
            // Element names are compared upper-cased, so only an element named "nomina12:Nomina"
            // with exactly that prefix, in any letter case, marks payroll.
            if (Any.ToList().Exists(x => x.Name.ToUpper() == "NOMINA12:NOMINA")) origen = "Recibos de Nómina";
            if (string.IsNullOrEmpty(origen))
            {
                // RFCs are compared as exact, case-sensitive strings.
                if (rfcEmisor == this.CompanyInfo.Rfc) origen = "Clientes";
            }
            if (string.IsNullOrEmpty(origen))
            {
                if (rfcReceptor == this.CompanyInfo.Rfc) origen = "Proveedores";
            }

            // If the company is neither issuer nor receiver, this throws. ReadXML catches the
            // exception and returns its message.
            if (string.IsNullOrEmpty(origen)) throw new Exception("El comprobante no a esta empresa");
            // A payroll receipt counts only when the company issued it. If the company is merely
            // the receiver, it is rejected here.
            if (origen == "Recibos de Nómina" && this.CompanyInfo.Rfc != rfcEmisor) throw new Exception("El comprobante no pertenece a esta empresa");
            return origen;
        }
        /// <summary>
        /// Returns empty text on success or "ReadXML: &lt;message&gt;" on failure. As side effects,
        /// it adds rows to the member tables, registers books in dtBooks and, with ImportConcept
        /// on, writes DBDET rows directly.
        /// </summary>
        public string ReadXML(string XMLString, int Num_Doc)
        {
            try
            {
                Guardata.Core.EntityObjects.cfdv3_3.Comprobante Comp33 = new Guardata.Core.EntityObjects.cfdv3_3.Comprobante();
                Guardata.Core.EntityObjects.cfdv3_2.Comprobante Comp32 = new Guardata.Core.EntityObjects.cfdv3_2.Comprobante();
                // Any version string other than "3.3" goes to the 3.2 deserializer.
                bool bIs33 = this.gMaestraBAL.GetVersionComprobante(XMLString) == "3.3";

                if (bIs33) Comp33 = Guardata.Core.EntityObjects.cfdv3_3.Comprobante.Deserialize(XMLString);
                else Comp32 = Guardata.Core.EntityObjects.cfdv3_2.Comprobante.Deserialize(XMLString);


                // The origin is computed once and then tested by every import block below.
                string strOrigen = GetOrigen(bIs33 ? Comp33.Complemento.Any : Comp32.Complemento.Any, bIs33 ? Comp33.Emisor.Rfc : Comp32.Emisor.rfc, bIs33 ? Comp33.Receptor.Rfc : Comp32.Receptor.rfc);

                if (this.ImportClient)
                {
                    // The table is built and the book registered the first time this flag is
                    // reached in a cycle, even when this comprobante's origin does not match. The
                    // book is then imported even if it ends up with no rows.
                    if (dtClient == null)
                    {
                        // Only the HeaderTable schema of the book is used here, minus the
                        // colsDefault columns.
                        this.dtClient = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eClient", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtClient.Columns.Remove(col);
                        // The key fields given here must match the ones GetDataTempByBookName uses
                        // for deduplication, since both describe the same uniqueness rule.
                        AddBookToImport("eClient", new string[] { "RFC" }, false);
                    }
                    if (strOrigen == "Clientes")
                    {
                        if (bIs33) this.dtClient.Rows.Add(FillRowClientFrom33(this.dtClient.NewRow(), Comp33));
                        else this.dtClient.Rows.Add(FillRowClientFrom32(this.dtClient.NewRow(), Comp32));
                    }
                }
                if (this.ImportSupplier)
                {
                    if (dtSupplier == null)
                    {

                        this.dtSupplier = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eSupplier", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtSupplier.Columns.Remove(col);
                        AddBookToImport("eSupplier", new string[] { "RFC" }, false);
                    }
                    if (strOrigen == "Proveedores")
                    {
                        if (bIs33) this.dtSupplier.Rows.Add(FillRowSupplierFrom33(this.dtSupplier.NewRow(), Comp33));
                        else this.dtSupplier.Rows.Add(FillRowSupplierFrom32(this.dtSupplier.NewRow(), Comp32));
                    }
                }
                if (this.ImportEmployee)
                {
                    if (dtEmployee == null)
                    {
                        this.dtEmployee = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eEmployee", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtEmployee.Columns.Remove(col);
                        AddBookToImport("eEmployee", new string[] { "NumEmpleado" }, false);
                    }
                    if (strOrigen == "Recibos de Nómina")
                    {
                        if (bIs33) this.dtEmployee.Rows.Add(FillRowEmployeeFrom33(this.dtEmployee.NewRow(), Comp33));
                        else this.dtEmployee.Rows.Add(FillRowEmployeeFrom32(this.dtEmployee.NewRow(), Comp32));
                    }
                }
                if (this.ImportProduct)
                {
                    if (dtProduct == null)
                    {
                        this.dtProduct = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eProduct", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtProduct.Columns.Remove(col);
                        AddBookToImport("eProduct", new string[] { "Clave" }, false);
                    }
                    if (strOrigen == "Clientes")
                    {
                        if (bIs33)
                        {
                            // Concepts whose ClaveProdServ is "01010101" are skipped. 3.2 concepts
                            // have no ClaveProdServ, so all of them are added.
                            foreach (Guardata.Core.EntityObjects.cfdv3_3.ComprobanteConcepto concepto in Comp33.Conceptos)
                                if (concepto.ClaveProdServ != "01010101") this.dtProduct.Rows.Add(FillRowProductFrom33(this.dtProduct.NewRow(), concepto));
                        }
                        else
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_2.ComprobanteConcepto concepto in Comp32.Conceptos)
                                this.dtProduct.Rows.Add(FillRowProductFrom32(this.dtProduct.NewRow(), concepto));
                        }
                    }
                }
                if (this.ImportSupplierProduct)
                {
                    if (dtSupplierProduct == null)
                    {
                        this.dtSupplierProduct = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eProductSupplier", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtSupplierProduct.Columns.Remove(col);
                        // With a composite key, the same product bought from two suppliers is kept
                        // as two rows.
                        AddBookToImport("eProductSupplier", new string[] { "Clave", "RFCProveedor" }, false);
                    }
                    if (strOrigen == "Proveedores")
                    {
                        if (bIs33)
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_3.ComprobanteConcepto concepto in Comp33.Conceptos)
                                if (concepto.ClaveProdServ != "01010101") this.dtSupplierProduct.Rows.Add(FillRowProductSupplierFrom33(this.dtSupplierProduct.NewRow(), concepto, Comp33));
                        }
                        else
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_2.ComprobanteConcepto concepto in Comp32.Conceptos)
                                this.dtSupplierProduct.Rows.Add(FillRowProductSupplierFrom32(this.dtSupplierProduct.NewRow(), concepto, Comp32));
                        }
                    }
                }
                if (this.ImportEmployeeConcept)
                {
                    if (dtEmployeeConcept == null)
                    {
                        this.dtEmployeeConcept = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("eProductTrabajador", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtEmployeeConcept.Columns.Remove(col);
                        AddBookToImport("eProductTrabajador", new string[] { "Clave", "CodigoProducto" }, false);
                    }
                    if (strOrigen == "Recibos de Nómina")
                    {
                        // The full XML is also passed because the payroll list is rebuilt from a
                        // DataSet read from that XML.
                        if (bIs33) FillDtEmployeeConceptFrom12(Comp33, null, XMLString);
                        else FillDtEmployeeConceptFrom12(null, Comp32, XMLString);
                    }
                }
                if (this.ImportTaxes)
                {
                    // Both tax tables are created together and filled with no origin filter.
                    if (dtTaxesTras == null)
                    {
                        this.dtTaxesTras = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("Aud_ImpuestosTraslados", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtTaxesTras.Columns.Remove(col);
                        // Overwrite is true only for the two tax books.
                        AddBookToImport("Aud_ImpuestosTraslados", new string[] { "IdComprobante" }, true);
                    }
                    if (dtTaxesRet == null)
                    {
                        this.dtTaxesRet = new CoreFoundation.eBook.BusinessLayer.CLS_BookDataset("Aud_ImpuestosRetenciones", "1>2").HeaderTable;
                        foreach (string col in this.colsDefault) this.dtTaxesRet.Columns.Remove(col);
                        AddBookToImport("Aud_ImpuestosRetenciones", new string[] { "IdComprobante" }, true);
                    }

                    if (bIs33)
                    {
                        // Skipped when there is no Impuestos node or no transfer list.
                        if (Comp33.Impuestos != null && Comp33.Impuestos.Traslados != null)
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_3.ComprobanteImpuestosTraslado traslado in Comp33.Impuestos.Traslados)
                            {
                                dtTaxesTras.Rows.Add(FillRowTrasladoFrom33(dtTaxesTras.NewRow(), traslado, Num_Doc));
                            }
                        }
                        if (Comp33.Impuestos != null && Comp33.Impuestos.Retenciones != null)
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_3.ComprobanteImpuestosRetencion retencion in Comp33.Impuestos.Retenciones)
                            {
                                dtTaxesRet.Rows.Add(FillRowRetencionFrom33(dtTaxesRet.NewRow(), retencion, Num_Doc));
                            }
                        }
                    }
                    else
                    {
                        if (Comp32.Impuestos != null && Comp32.Impuestos.Traslados != null)
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_2.ComprobanteImpuestosTraslado traslado in Comp32.Impuestos.Traslados)
                            {
                                this.dtTaxesTras.Rows.Add(FillRowTrasladoFrom32(this.dtTaxesTras.NewRow(), traslado, Num_Doc));
                            }
                        }
                        if (Comp32.Impuestos != null && Comp32.Impuestos.Retenciones != null)
                        {
                            foreach (Guardata.Core.EntityObjects.cfdv3_2.ComprobanteImpuestosRetencion retencion in Comp32.Impuestos.Retenciones)
                            {
                                this.dtTaxesRet.Rows.Add(FillRowRetencionFrom32(this.dtTaxesRet.NewRow(), retencion, Num_Doc));
                            }
                        }
                    }
                }
                if (this.ImportConcept)
                {
                    // Looks for the header row in DBENC{Concept_CVE_BLOQ} that is linked to this
                    // comprobante through IDGMAESTRASAT.
                    String strSQL = String.Format(@"SELECT C.NUM_DOC FROM DBENC{0} C WHERE C.NUM_DOC>0 AND C.IDGMAESTRASAT={1};", this.Concept_CVE_BLOQ, Num_Doc); ;
                    DataTable dtDocExists = DataAccess.SqlHelper.ExecuteDatatable(strSQL, GLOBAL.CONFIG.CONN_STRING_BOOK, 900);
                    if (dtDocExists != null && dtDocExists.Rows.Count > 0)
                    {
                        // Only the first matching header is used.
                        if (dtDocExists.Rows[0][0] != System.DBNull.Value && !string.IsNullOrWhiteSpace(dtDocExists.Rows[0][0].ToString()))
                        {

                            int iNumDoc = Convert.ToInt32(dtDocExists.Rows[0][0].ToString());
                            // Existing details are deleted first, so reprocessing a comprobante
                            // replaces its detail rows instead of adding to them.
                            strSQL = string.Format("DELETE FROM DBDET{0} WHERE NUM_DOC={1};", Concept_CVE_BLOQ, iNumDoc);
                            DataAccess.SqlHelper.ExecuteNonQuery(strSQL, GLOBAL.CONFIG.CONN_STRING_BOOK, 900);

                            string InitialInsert = string.Empty;
                            // This is the shared prefix of every INSERT. CVE_ENC and NUM_DOC both
                            // get iNumDoc, the dates use getdate(), ACTUALIZADO is null, and
                            // CONT_DET is 1 for every row.
                            InitialInsert += string.Format("INSERT INTO DBDET{0} (CVE_BLOQ,CVE_ENC,NUM_DOC,FHA_ALTA,FHA_CAMBIO,ACTUALIZADO,USUARIO,CONT_DET,", Concept_CVE_BLOQ);
                            // These format calls have no placeholders, so the text comes back
                            // unchanged.
                            InitialInsert += string.Format("Descripcion,noIdentificacion,unidad,ClaveProducto,ClaveProdServ,ClaveUnidad,Cantidad,valorUnitario,Importe,DescuentoConcepto,", new object());
                            InitialInsert += string.Format("TrasladoImpuesto,TrasladoTipoFactor,RetencionImpuesto,RetencionTipoFactor,TrasladoBase,TrasladoTasaoCuota,TrasladoImporte,RetencionBase,RetencionTasaoCuota,RetencionImporte)", new object());
                            InitialInsert += " VALUES (";
                            InitialInsert += string.Format("{0},{1},{2},{3},{4},{5},'{6}',{7},", new object[] { Concept_CVE_BLOQ, iNumDoc, iNumDoc, "getdate()", "getdate()", "null", SqlText(GLOBAL.gUsuario.Iniciales), 1 });

                            // Declared outside the loops. The 3.3 loop resets the tax values for
                            // each concept, but the 3.2 loop never assigns the tax fields,
                            // ClaveProdServ, ClaveUnidad or Descuento, so those keep their empty
                            // or zero values. ClaveProducto stays empty in both loops.
                            string Descripcion = "";
                            string NoIdentificacion = "";
                            string Unidad = "";
                            string ClaveProducto = "";
                            string ClaveProdServ = "";
                            string ClaveUnidad = "";
                            decimal Cantidad = 0;
                            decimal ValorUnitario = 0;
                            decimal Importe = 0;
                            decimal Descuento = 0;

                            string TrasladoImpuesto = "";
                            string TrasladoTipoFactor = "";
                            string RetencionImpuesto = "";
                            string RetencionTipoFactor = "";
                            decimal TrasladoBase = 0;
                            decimal TrasladoTasaoCuota = 0;
                            decimal TrasladoImporte = 0;
                            decimal RetencionBase = 0;
                            decimal RetencionTasaoCuota = 0;
                            decimal RetencionImporte = 0;


                            //LECTURA DE CONCEPTOS
                            if (bIs33)
                            {
                                foreach (Guardata.Core.EntityObjects.cfdv3_3.ComprobanteConcepto concepto in Comp33.Conceptos)
                                {
                                    Descripcion = concepto.Descripcion;
                                    NoIdentificacion = concepto.NoIdentificacion;
                                    Unidad = concepto.Unidad;
                                    ClaveProdServ = concepto.ClaveProdServ;
                                    ClaveUnidad = concepto.ClaveUnidad;
                                    Cantidad = concepto.Cantidad;
                                    ValorUnitario = concepto.ValorUnitario;
                                    Importe = concepto.Importe;
                                    Descuento = concepto.Descuento;
                                    TrasladoImpuesto = ""; TrasladoTipoFactor = ""; RetencionImpuesto = ""; RetencionTipoFactor = "";
                                    TrasladoBase = 0; TrasladoTasaoCuota = 0; TrasladoImporte = 0; RetencionBase = 0; RetencionTasaoCuota = 0; RetencionImporte = 0;
                                    // Only the first transferred tax of each concept is recorded.
                                    if (concepto.Impuestos != null && concepto.Impuestos.Traslados != null && concepto.Impuestos.Traslados.Count > 0)
                                    {
                                        TrasladoImpuesto = concepto.Impuestos.Traslados[0].Impuesto.ToString();
                                        // A single-character code is padded with two zeros. For
                                        // example, "2" becomes "002".
                                        if (TrasladoImpuesto.Length == 1) TrasladoImpuesto = String.Format("00{0}", concepto.Impuestos.Traslados[0].Impuesto);
                                        TrasladoTipoFactor = concepto.Impuestos.Traslados[0].TipoFactor.ToString();
                                        TrasladoBase = concepto.Impuestos.Traslados[0].Base;
                                        TrasladoTasaoCuota = concepto.Impuestos.Traslados[0].TasaOCuota;
                                        TrasladoImporte = concepto.Impuestos.Traslados[0].Importe;

                                    }
                                    // Only the first withheld tax of each concept is recorded.
                                    if (concepto.Impuestos != null && concepto.Impuestos.Retenciones != null && concepto.Impuestos.Retenciones.Count > 0)
                                    {
                                        RetencionImpuesto = concepto.Impuestos.Retenciones[0].Impuesto;
                                        RetencionTipoFactor = concepto.Impuestos.Retenciones[0].TipoFactor.ToString();
                                        RetencionBase = concepto.Impuestos.Retenciones[0].Base;
                                        RetencionTasaoCuota = concepto.Impuestos.Retenciones[0].TasaOCuota;
                                        RetencionImporte = concepto.Impuestos.Retenciones[0].Importe;
                                    }

                                    // Each concept copies the prefix and becomes one INSERT,
                                    // executed at once on its own connection.
                                    string strInsert = InitialInsert;
                                    strInsert += string.Format("'{0}','{1}','{2}','{3}','{4}','{5}',", SqlText(Descripcion), SqlText(NoIdentificacion), SqlText(Unidad), SqlText(ClaveProducto), SqlText(ClaveProdServ), SqlText(ClaveUnidad));
                                    strInsert += string.Format("{0},{1},{2},{3},", Cantidad, ValorUnitario, Importe, Descuento);
                                    strInsert += string.Format("'{0}','{1}','{2}','{3}',", SqlText(TrasladoImpuesto), SqlText(TrasladoTipoFactor), SqlText(RetencionImpuesto), SqlText(RetencionTipoFactor));
                                    strInsert += string.Format("{0},{1},{2},{3},{4},{5}", TrasladoBase, TrasladoTasaoCuota, TrasladoImporte, RetencionBase, RetencionTasaoCuota, RetencionImporte);
                                    strInsert += ");";
                                    DataAccess.SqlHelper.ExecuteNonQuery(strInsert, GLOBAL.CONFIG.CONN_STRING_BOOK, 900);
                                }
                            }
                            else
                            {
                                foreach (Guardata.Core.EntityObjects.cfdv3_2.ComprobanteConcepto concepto in Comp32.Conceptos)
                                {
                                    Descripcion = concepto.descripcion;
                                    NoIdentificacion = concepto.noIdentificacion;
                                    Unidad = concepto.unidad;
                                    Cantidad = concepto.cantidad;
                                    ValorUnitario = concepto.valorUnitario;
                                    Importe = concepto.importe;
                                    string strInsert = InitialInsert;
                                    strInsert += string.Format("'{0}','{1}','{2}','{3}','{4}','{5}',", SqlText(Descripcion), SqlText(NoIdentificacion), SqlText(Unidad), SqlText(ClaveProducto), SqlText(ClaveProdServ), SqlText(ClaveUnidad));
                                    strInsert += string.Format("{0},{1},{2},{3},", Cantidad, ValorUnitario, Importe, Descuento);
                                    strInsert += string.Format("'{0}','{1}','{2}','{3}',", SqlText(TrasladoImpuesto), SqlText(TrasladoTipoFactor), SqlText(RetencionImpuesto), SqlText(RetencionTipoFactor));
                                    strInsert += string.Format("{0},{1},{2},{3},{4},{5}", TrasladoBase, TrasladoTasaoCuota, TrasladoImporte, RetencionBase, RetencionTasaoCuota, RetencionImporte);
                                    strInsert += ");";
                                    DataAccess.SqlHelper.ExecuteNonQuery(strInsert, GLOBAL.CONFIG.CONN_STRING_BOOK, 900);
                                }
                            }
                        }
                    }
                }
                // Empty text is the success signal that ProcessCFDIs turns into "OK".
                return String.Empty;
            }
            catch (Exception e)
            {
                // Errors from deserializing, classifying, filling rows or writing DBDET all end up
                // here. Rows added to member tables before the error stay in those tables.
                return string.Format("ReadXML: {0}", e.Message);
            }
        }
        #region 3.3
        /// <summary>
        /// A client invoice is issued by the company, so the client data comes from the Receptor.
        /// NombreComercial repeats the registered name.
        /// </summary>
        public DataRow FillRowClientFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.Comprobante comprobante)
        {
            rw["RFC"] = comprobante.Receptor.Rfc;
            rw["RazonSocial"] = comprobante.Receptor.Nombre;
            rw["NombreComercial"] = comprobante.Receptor.Nombre;
            rw["UsoCFDI"] = comprobante.Receptor.UsoCFDI;
            rw["NumRegIdTrib"] = comprobante.Receptor.NumRegIdTrib;
            rw["ResidenciaFiscal"] = comprobante.Receptor.ResidenciaFiscal;
            return rw;
        }
        /// <summary>
        /// A supplier invoice is received by the company, so the supplier data comes from the
        /// Emisor. The 3.3 model gives no address here, unlike the 3.2 filler.
        /// </summary>
        public DataRow FillRowSupplierFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.Comprobante comprobante)
        {
            rw["RFC"] = comprobante.Emisor.Rfc;
            rw["RazonSocial"] = comprobante.Emisor.Nombre;
            rw["NombreComercial"] = comprobante.Emisor.Nombre;
            return rw;
        }
        /// <summary>
        /// Employee fields come from the payroll complement's receptor. The employer fields
        /// RFCEmpresa and RazonSocial come from the Emisor.
        /// </summary>
        public DataRow FillRowEmployeeFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.Comprobante comprobante)
        {
            CFDLib.Entities.Complementos.Nomina12.NominaEntity nomina = new CLS_ReciboBAL().CreateReceptorNominaObject(comprobante.Complemento.Any);
            rw["RFC"] = comprobante.Receptor.Rfc;
            rw["Nombre"] = comprobante.Receptor.Nombre;
            rw["NumEmpleado"] = nomina.Receptor.NumEmpleado;
            rw["Curp"] = nomina.Receptor.Curp;
            rw["Departamento"] = nomina.Receptor.Departamento;
            rw["Puesto"] = nomina.Receptor.Puesto;
            rw["Antiguedad"] = nomina.Receptor.Antigüedad;
            rw["NumSeguridadSocial"] = nomina.Receptor.NumSeguridadSocial;
            rw["RiesgoPuesto"] = nomina.Receptor.RiesgoPuesto;
            rw["TipoRegimen"] = nomina.Receptor.TipoRegimen;
            rw["TipoJornada"] = nomina.Receptor.TipoJornada;
            rw["TipoContrato"] = nomina.Receptor.TipoContrato;
            rw["Sindicalizado"] = nomina.Receptor.Sindicalizado;
            // A missing start date (DateTime.MinValue) is stored as the current time.
            rw["FechaInicioRelLaboral"] = ValidDate(nomina.Receptor.FechaInicioRelLaboral);
            rw["PeriodicidadPago"] = nomina.Receptor.PeriodicidadPago;
            rw["SalarioBaseCotApor"] = nomina.Receptor.SalarioBaseCotApor;
            rw["SalarioDiarioIntegrado"] = nomina.Receptor.SalarioDiarioIntegrado;
            rw["CuentaBancaria"] = nomina.Receptor.CuentaBancaria;
            rw["Banco"] = nomina.Receptor.Banco;
            rw["ClaveEntFed"] = nomina.Receptor.ClaveEntFed;
            rw["RFCEmpresa"] = comprobante.Emisor.Rfc;
            rw["RazonSocial"] = comprobante.Emisor.Nombre;
            rw["MetodoDePago"] = comprobante.MetodoPago;
            rw["EstatusMigracionEspirit"] = 0;
            return rw;
        }
        public DataRow FillRowProductFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.ComprobanteConcepto concepto)
        {
            // The key is trimmed and lower-cased, with "Sin clasificar" used when it is blank. For
            // example, " AB-1 " becomes "ab-1".
            rw["Clave"] = !String.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion.Trim().ToLower() : "Sin clasificar";
            rw["Descripcion"] = concepto.Descripcion;
            rw["Medida"] = concepto.Unidad;
            rw["ValorUnitario"] = concepto.ValorUnitario;
            return rw;
        }
        public DataRow FillRowProductSupplierFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.ComprobanteConcepto concepto, Guardata.Core.EntityObjects.cfdv3_3.Comprobante comprobante)
        {
            // The key is kept exactly as written, without trimming or lower-casing, so " AB-1 "
            // and "ab-1" are different keys here.
            rw["Clave"] = !String.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion : "Sin clasificar";
            rw["Descripcion"] = concepto.Descripcion;
            rw["Medida"] = concepto.Unidad;
            rw["ValorUnitario"] = concepto.ValorUnitario;
            rw["RFCProveedor"] = comprobante.Emisor.Rfc;
            rw["RazonSocialProveedor"] = comprobante.Emisor.Nombre;
            return rw;
        }
        /// <summary>
        /// Adds one row per perception (P), overtime entry (H), deduction (D) and incapacity (I) to
        /// dtEmployeeConcept. The table must already exist, because ReadXML creates it before
        /// calling this.
        /// </summary>
        public void FillDtEmployeeConceptFrom12(Guardata.Core.EntityObjects.cfdv3_3.Comprobante comprobante33, Guardata.Core.EntityObjects.cfdv3_2.Comprobante comprobante32, string strXML)
        {
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(new StringReader(strXML));
            List<CFDLib.Entities.Complementos.Nomina12.NominaEntity> nominaLst = new List<CFDLib.Entities.Complementos.Nomina12.NominaEntity>();
            // The same builder name serves both versions; which one runs depends on which
            // comprobante is not null.
            if (comprobante33 != null) nominaLst = new CLS_ReciboBAL().CreateNomina12Object3_3_List(dataSet, comprobante33);
            else if (comprobante32 != null) nominaLst = new CLS_ReciboBAL().CreateNomina12Object3_3_List(dataSet, comprobante32);
            // The DataSet is released as soon as the payroll list has been built from it.
            dataSet.Dispose();

            foreach (CFDLib.Entities.Complementos.Nomina12.NominaEntity nomina in nominaLst)
            {
                // Each perception becomes a "P" row with Medida "Servicio" and ValorUnitario 0.
                if (nomina.Percepciones != null && nomina.Percepciones.Percepciones != null && nomina.Percepciones.Percepciones.Count > 0)
                {
                    foreach (CFDLib.Entities.Complementos.Nomina12.PercepcionEntity perc1 in nomina.Percepciones.Percepciones)
                    {
                        DataRow rw1 = dtEmployeeConcept.NewRow();
                        rw1["Clave"] = perc1.Clave;
                        rw1["Descripcion"] = perc1.Concepto;
                        rw1["Medida"] = "Servicio";
                        rw1["CodigoProducto"] = "P";
                        rw1["ValorUnitario"] = 0;

                        dtEmployeeConcept.Rows.Add(rw1);

                        // Overtime entries nested in a perception become "H" rows, keyed and
                        // described by TipoHoras.
                        if (perc1.HorasExtra != null && perc1.HorasExtra.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity horasExtra in perc1.HorasExtra)
                            {
                                DataRow rw2 = dtEmployeeConcept.NewRow();
                                rw2["Clave"] = horasExtra.TipoHoras;
                                rw2["Descripcion"] = horasExtra.TipoHoras;
                                rw2["Medida"] = "Servicio";
                                rw2["CodigoProducto"] = "H";
                                rw2["ValorUnitario"] = 0;

                                dtEmployeeConcept.Rows.Add(rw2);
                            }
                        }
                    }

                }
                // Deductions become "D" rows. Since deduplication uses Clave plus CodigoProducto,
                // a perception and a deduction that share a Clave stay as two rows.
                if (nomina.Deducciones != null && nomina.Deducciones.Deducciones != null && nomina.Deducciones.Deducciones.Count > 0)
                {
                    foreach (CFDLib.Entities.Complementos.Nomina12.DeduccionEntity dedu in nomina.Deducciones.Deducciones)
                    {
                        DataRow rw = dtEmployeeConcept.NewRow();
                        rw["Clave"] = dedu.Clave;
                        rw["Descripcion"] = dedu.Concepto;
                        rw["Medida"] = "Servicio";
                        rw["CodigoProducto"] = "D";
                        rw["ValorUnitario"] = 0;

                        dtEmployeeConcept.Rows.Add(rw);
                    }
                }

                // Incapacities become "I" rows, keyed and described by TipoIncapacidad.
                if (nomina.Incapacidades != null && nomina.Incapacidades.Count > 0)
                {
                    foreach (CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity inca in nomina.Incapacidades)
                    {
                        DataRow rw = dtEmployeeConcept.NewRow();
                        rw["Clave"] = inca.TipoIncapacidad;
                        rw["Descripcion"] = inca.TipoIncapacidad;
                        rw["Medida"] = "Servicio";
                        rw["CodigoProducto"] = "I";
                        rw["ValorUnitario"] = 0;

                        dtEmployeeConcept.Rows.Add(rw);
                    }
                }
            }
        }
        public DataRow FillRowTrasladoFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.ComprobanteImpuestosTraslado traslado, int Num_doc)
        {
            // Maps the codes 001, 002 and 003 to ISR, IVA and IEPS. Any other code leaves impuesto
            // unset.
            switch (traslado.Impuesto)
            {
                case "001": rw["impuesto"] = "ISR"; break;
                case "002": rw["impuesto"] = "IVA"; break;
                case "003": rw["impuesto"] = "IEPS"; break;
            }
            rw["IdComprobante"] = Num_doc;
            rw["tipoFactor"] = traslado.TipoFactor.ToString();
            // Exempt transfers get a rate of 0. The other values go through their text form into
            // float.
            rw["tasa"] = traslado.TipoFactor.ToString() == "EXENTO" ? 0 : float.Parse(traslado.TasaOCuota.ToString());
            // The decimal is turned into text and parsed back as float, both with the current
            // culture.
            rw["importe"] = float.Parse(traslado.Importe.ToString());
            return rw;
        }
        public DataRow FillRowRetencionFrom33(DataRow rw, Guardata.Core.EntityObjects.cfdv3_3.ComprobanteImpuestosRetencion retencion, int Num_doc)
        {
            // Same code mapping as for transfers. A withholding row records no rate, only the tax
            // and the amount.
            switch (retencion.Impuesto)
            {
                case "001": rw["impuesto"] = "ISR"; break;
                case "002": rw["impuesto"] = "IVA"; break;
                case "003": rw["impuesto"] = "IEPS"; break;
            }
            rw["IdComprobante"] = Num_doc;
            rw["importe"] = float.Parse(retencion.Importe.ToString());
            return rw;
        }
        #endregion
        #region 3.2
        /// <summary>
        /// The address uses null-conditional access, so a receiver without Domicilio leaves all the
        /// address fields null.
        /// </summary>
        public DataRow FillRowClientFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.Comprobante comprobante)
        {
            rw["RFC"] = comprobante.Receptor.rfc;
            rw["RazonSocial"] = comprobante.Receptor.nombre;
            rw["NombreComercial"] = comprobante.Receptor.nombre;
            rw["Calle"] = comprobante.Receptor.Domicilio?.calle;
            rw["CodigoPostal"] = comprobante.Receptor.Domicilio?.codigoPostal;
            rw["Colonia"] = comprobante.Receptor.Domicilio?.colonia;
            rw["Estado"] = comprobante.Receptor.Domicilio?.estado;
            rw["Localidad"] = comprobante.Receptor.Domicilio?.localidad;
            rw["Municipio"] = comprobante.Receptor.Domicilio?.municipio;
            rw["NoExterior"] = comprobante.Receptor.Domicilio?.noExterior;
            rw["NoInterior"] = comprobante.Receptor.Domicilio?.noInterior;
            rw["Pais"] = comprobante.Receptor.Domicilio?.pais;
            rw["Referencia"] = comprobante.Receptor.Domicilio?.referencia;
            return rw;
        }
        /// <summary>
        /// Same as the client filler but built from the Emisor and its DomicilioFiscal.
        /// </summary>
        public DataRow FillRowSupplierFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.Comprobante comprobante)
        {
            rw["RFC"] = comprobante.Emisor.rfc;
            rw["RazonSocial"] = comprobante.Emisor.nombre;
            rw["NombreComercial"] = comprobante.Emisor.nombre;
            rw["Calle"] = comprobante.Emisor.DomicilioFiscal?.calle;
            rw["CodigoPostal"] = comprobante.Emisor.DomicilioFiscal?.codigoPostal;
            rw["Colonia"] = comprobante.Emisor.DomicilioFiscal?.colonia;
            rw["Estado"] = comprobante.Emisor.DomicilioFiscal?.estado;
            rw["Localidad"] = comprobante.Emisor.DomicilioFiscal?.localidad;
            rw["Municipio"] = comprobante.Emisor.DomicilioFiscal?.municipio;
            rw["NoExterior"] = comprobante.Emisor.DomicilioFiscal?.noExterior;
            rw["NoInterior"] = comprobante.Emisor.DomicilioFiscal?.noInterior;
            rw["Pais"] = comprobante.Emisor.DomicilioFiscal?.pais;
            rw["Referencia"] = comprobante.Emisor.DomicilioFiscal?.referencia;
            return rw;
        }
        /// <summary>
        /// Mirrors the 3.3 employee filler, using the 3.2 lowercase property names and
        /// metodoDePago.
        /// </summary>
        public DataRow FillRowEmployeeFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.Comprobante comprobante)
        {
            CFDLib.Entities.Complementos.Nomina12.NominaEntity nomina = new CLS_ReciboBAL().CreateReceptorNominaObject(comprobante.Complemento.Any);
            rw["RFC"] = comprobante.Receptor.rfc;
            rw["Nombre"] = comprobante.Receptor.nombre;
            rw["NumEmpleado"] = nomina.Receptor.NumEmpleado;
            rw["Curp"] = nomina.Receptor.Curp;
            rw["Departamento"] = nomina.Receptor.Departamento;
            rw["Puesto"] = nomina.Receptor.Puesto;
            rw["Antiguedad"] = nomina.Receptor.Antigüedad;
            rw["NumSeguridadSocial"] = nomina.Receptor.NumSeguridadSocial;
            rw["RiesgoPuesto"] = nomina.Receptor.RiesgoPuesto;
            rw["TipoRegimen"] = nomina.Receptor.TipoRegimen;
            rw["TipoJornada"] = nomina.Receptor.TipoJornada;
            rw["TipoContrato"] = nomina.Receptor.TipoContrato;
            rw["Sindicalizado"] = nomina.Receptor.Sindicalizado;
            rw["FechaInicioRelLaboral"] = ValidDate(nomina.Receptor.FechaInicioRelLaboral);
            rw["PeriodicidadPago"] = nomina.Receptor.PeriodicidadPago;
            rw["SalarioBaseCotApor"] = nomina.Receptor.SalarioBaseCotApor;
            rw["SalarioDiarioIntegrado"] = nomina.Receptor.SalarioDiarioIntegrado;
            rw["CuentaBancaria"] = nomina.Receptor.CuentaBancaria;
            rw["Banco"] = nomina.Receptor.Banco;
            rw["ClaveEntFed"] = nomina.Receptor.ClaveEntFed;
            rw["RFCEmpresa"] = comprobante.Emisor.rfc;
            rw["RazonSocial"] = comprobante.Emisor.nombre;
            rw["MetodoDePago"] = comprobante.metodoDePago;
            rw["EstatusMigracionEspirit"] = 0;
            return rw;
        }
        public DataRow FillRowProductFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.ComprobanteConcepto concepto)
        {
            // The key falls back to "Sin clasificar" when blank. Unlike the 3.3 product filler, it
            // is not trimmed or lower-cased.
            rw["Clave"] = !String.IsNullOrWhiteSpace(concepto.noIdentificacion) ? concepto.noIdentificacion : "Sin clasificar";
            rw["Descripcion"] = concepto.descripcion;
            rw["Medida"] = concepto.unidad;
            rw["ValorUnitario"] = concepto.valorUnitario;
            return rw;
        }
        public DataRow FillRowProductSupplierFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.ComprobanteConcepto concepto, Guardata.Core.EntityObjects.cfdv3_2.Comprobante comprobante)
        {
            rw["Clave"] = !String.IsNullOrWhiteSpace(concepto.noIdentificacion) ? concepto.noIdentificacion : "Sin clasificar";
            rw["Descripcion"] = concepto.descripcion;
            rw["Medida"] = concepto.unidad;
            rw["ValorUnitario"] = concepto.valorUnitario;
            rw["RFCProveedor"] = comprobante.Emisor.rfc;
            rw["RazonSocialProveedor"] = comprobante.Emisor.nombre;
            return rw;
        }
        public DataRow FillRowTrasladoFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.ComprobanteImpuestosTraslado traslado, int Num_doc)
        {
            rw["IdComprobante"] = Num_doc;
            // The 3.2 tax value is copied as it is, without the code-to-name mapping used for 3.3.
            rw["impuesto"] = traslado.impuesto;
            rw["tasa"] = float.Parse(traslado.tasa.ToString());
            rw["importe"] = float.Parse(traslado.importe.ToString());
            return rw;
        }
        public DataRow FillRowRetencionFrom32(DataRow rw, Guardata.Core.EntityObjects.cfdv3_2.ComprobanteImpuestosRetencion retencion, int Num_doc)
        {
            rw["IdComprobante"] = Num_doc;
            // The tax text is copied unmapped, and only the amount is stored besides it.
            rw["impuesto"] = retencion.impuesto;
            rw["importe"] = float.Parse(retencion.importe.ToString());
            return rw;
        }
        #endregion


        /// <summary>
        /// Registers a book for ImportData. The temp name is "#" followed by the book name, the
        /// year, month, day, hour, minute and second, with no zero padding. Fields stays empty
        /// until CreateBookTemp fills it.
        /// </summary>
        private void AddBookToImport(string BookName, string[] fieldsKey, bool overwrite)
        {
            // dtBooks may be null after an ImportData reset, so it is recreated here.
            InicializeDtBooks();
            string TempTableName = string.Format("#{0}{1}{2}{3}{4}{5}{6}", BookName, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            DataRow newRow = this.dtBooks.NewRow();
            newRow["Book"] = BookName;
            newRow["TableTemp"] = TempTableName;
            newRow["FieldsKey"] = string.Join(",", fieldsKey);
            newRow["Overwrite"] = overwrite;
            // The primary key on Book rejects a second registration of the same book. ReadXML
            // registers a book only when its table is null, so each book is registered once per
            // cycle.
            this.dtBooks.Rows.Add(newRow);
        }
        /// <summary>
        /// Builds the temp table from the fields that appear both in the in-memory table and in the
        /// book's template, and records those field names in dtBooks.
        /// </summary>
        private void CreateBookTemp(string BookName, string TableNameTemp, ref SqlConnection connection)
        {
            List<string> colCreate = new List<string>();
            List<string> fieldsBook = new List<string>();
            CoreFoundation.eBook.BusinessLayer.CLS_Template template = new CoreFoundation.eBook.BusinessLayer.CLS_Template(new CoreFoundation.eBOOK.BusinessLayer.CLS_Book().GetBook(BookName).TemplateId);
            if (template == null) return;

            DataColumnCollection Columns = GetColsTableTempByBookName(BookName);
            foreach (DataColumn col in Columns)
            {
                if (template.Fields.Contains(col.ColumnName))
                {
                    CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields field = template.Fields.GetField(col.ColumnName, 'E');
                    if (field == null)
                    {
                        continue;
                    }
                    fieldsBook.Add(field.FieldName);
                    switch (field.FieldType.ToUpper())
                    {
                        case "CLAVE":
                        case "TEXTO":
                        case "ARCHIVO":
                            // Text-like fields keep their template length up to 4000; anything
                            // longer becomes MAX. For example, 250 gives nvarchar(250) and 5000
                            // gives nvarchar(MAX).
                            colCreate.Add(string.Format("{0} nvarchar({1})", field.FieldName, field.Length <= 4000 ? field.Length.ToString() : "MAX"));
                            break;
                        case "NUMERO":
                            colCreate.Add(string.Format("{0} float", field.FieldName));
                            break;
                        case "FECHA":
                            colCreate.Add(string.Format("{0} datetime", field.FieldName));
                            break;
                        case "SINO":
                            colCreate.Add(string.Format("{0} bit", field.FieldName));
                            break;
                    }
                }
            }

            // Runs on the caller's connection so that the '#' table stays visible to the insert
            // and to the EXEC that follow.
            string strCreate = string.Format("CREATE TABLE [dbo].[{0}] ({1});", TableNameTemp, string.Join(",", colCreate));
            DataAccess.SqlHelper.ExecuteNonQuery(strCreate, connection, null, 0);
            // Find depends on Book being the primary key of dtBooks. This row is the same one
            // ImportData reads Fields from.
            this.dtBooks.Rows.Find(BookName).BeginEdit();
            this.dtBooks.Rows.Find(BookName)["Fields"] = string.Join(",", fieldsBook);
            this.dtBooks.Rows.Find(BookName).EndEdit();
        }
        /// <summary>
        /// Returns the table to import for a book. The tax tables are returned as they are, without
        /// deduplication.
        /// </summary>
        private DataTable GetDataTempByBookName(string BookName)
        {
            switch (BookName)
            {
                case "eClient": return GetReadyData(ref dtClient, new string[] { "RFC" });
                case "eSupplier": return GetReadyData(ref dtSupplier, new string[] { "RFC" });
                case "eEmployee": return GetReadyData(ref dtEmployee, new string[] { "NumEmpleado" });
                case "eProduct": return GetReadyData(ref dtProduct, new string[] { "Clave" });
                case "eProductSupplier": return GetReadyData(ref dtSupplierProduct, new string[] { "Clave", "RFCProveedor" });
                case "eProductTrabajador": return GetReadyData(ref dtEmployeeConcept, new string[] { "Clave", "CodigoProducto" });
                case "Aud_ImpuestosTraslados": return dtTaxesTras;
                case "Aud_ImpuestosRetenciones": return dtTaxesRet;
            }
            return null;
        }
        /// <summary>
        /// Keeps the first row for each distinct combination of key values and replaces the
        /// caller's table with the result. For example, three rows with RFC "AAA" and one with
        /// "BBB" become two rows.
        /// </summary>
        private DataTable GetReadyData(ref DataTable dt, string[] colsName)
        {
            DataTable dtDistincts = dt.DefaultView.ToTable(true, colsName);
            DataTable dtCopy = new DataTable();
            // Only column names and types are copied, so keys and constraints of the source table
            // are not carried over.
            foreach (DataColumn col in dt.Columns) dtCopy.Columns.Add(new DataColumn(col.ColumnName, col.DataType));
            foreach (DataRow rw in dtDistincts.Rows)
            {
                List<string> filter = new List<string>();
                // Builds a filter such as "RFC='AAA' AND ..." with quotes doubled. ToTable put the
                // key columns in colsName order, so rw[i] matches colsName[i].
                for (int i = 0; i < colsName.Length; i++) filter.Add(string.Format("{0}='{1}'", colsName[i], rw[i].ToString().Replace("'", "''")));
                dtCopy.ImportRow(dt.Select(string.Join(" AND ", filter))[0]);
            }
            // Through ref, the member table now holds the deduplicated rows.
            dt = dtCopy;
            return dt;
        }
        /// <summary>
        /// These are the columns offered to CreateBookTemp. A book whose table is still null would
        /// fail here, but a registered book always has its table built by ReadXML.
        /// </summary>
        private DataColumnCollection GetColsTableTempByBookName(string BookName)
        {
            switch (BookName)
            {
                case "eClient": return dtClient.Columns;
                case "eSupplier": return dtSupplier.Columns;
                case "eEmployee": return dtEmployee.Columns;
                case "eProduct": return dtProduct.Columns;
                case "eProductSupplier": return dtSupplierProduct.Columns;
                case "eProductTrabajador": return dtEmployeeConcept.Columns;
                case "Aud_ImpuestosTraslados": return dtTaxesTras.Columns;
                case "Aud_ImpuestosRetenciones": return dtTaxesRet.Columns;
            }
            return null;
        }
        /// <summary>
        /// One row per book: its temp table, the fields actually created, the key fields and the
        /// overwrite flag. Book is the primary key.
        /// </summary>
        private void InicializeDtBooks()
        {
            if (this.dtBooks == null)
            {
                this.dtBooks = new DataTable();
                this.dtBooks.Columns.Add(new DataColumn() { ColumnName = "Book", DataType = typeof(string) });
                this.dtBooks.Columns.Add(new DataColumn() { ColumnName = "TableTemp", DataType = typeof(string) });
                this.dtBooks.Columns.Add(new DataColumn() { ColumnName = "Fields", DataType = typeof(string) });
                this.dtBooks.Columns.Add(new DataColumn() { ColumnName = "FieldsKey", DataType = typeof(string) });
                this.dtBooks.Columns.Add(new DataColumn() { ColumnName = "Overwrite", DataType = typeof(bool) });
                this.dtBooks.PrimaryKey = new DataColumn[] { this.dtBooks.Columns[0] };
            }
        }
        /// <summary>
        /// Doubles single quotes so the text can sit inside a quoted SQL literal. For example, a'b
        /// becomes a''b. A null value is returned as null.
        /// </summary>
        private string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        #endregion

        #region CREAR TABLA TEMPORAL E INSERTAR CON BULK
        /// <summary>
        /// Creates a table from ready-made column definitions on the given connection. Any error is
        /// rethrown with the prefix "CreateTableTemp: ".
        /// </summary>
        public void CreateTableTemp(string tableName, string[] columns, ref SqlConnection ConnectionString)
        {
            try
            {
                string strCreate = string.Format("CREATE TABLE [dbo].[{0}] ({1});", tableName, String.Join(",", columns));
                DataAccess.SqlHelper.ExecuteNonQuery(strCreate, ConnectionString, null, 0);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("CreateTableTemp: {0}", e.Message));
            }
        }
        /// <summary>
        /// Inserts the table into the table named by its TableName on the given connection.
        /// Exceptions are rethrown with the prefix "InsertDataTable: ".
        /// </summary>
        public void InsertDataTable(DataTable dt, ref SqlConnection Connection)
        {
            try
            {
                string strMsgInsert = CLS_SATProcess_DAL.InsertTable(dt, dt.TableName, ref Connection);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("InsertDataTable: {0}", e.Message));
            }
        }
        #endregion

        #region MEtodos extra
        /// <summary>
        /// Returns the date unless it equals DateTime.MinValue or MaxValue, in which case the
        /// current time is returned. For example, default(DateTime) becomes DateTime.Now.
        /// </summary>
        public DateTime ValidDate(DateTime date)
        {
            return (date > DateTime.MinValue && date < DateTime.MaxValue) ? date : DateTime.Now;
        }
        #endregion
        #endregion
    }
}
