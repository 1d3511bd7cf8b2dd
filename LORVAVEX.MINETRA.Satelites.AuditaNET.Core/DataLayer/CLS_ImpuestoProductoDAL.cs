/*
 * Reads invoice XML stored in gMaestraSAT by UUID and deserializes it into a Comprobante. It then
 * stores each concept's Traslado and Retencion taxes in this book's header table, linked through
 * IdDetalle to detail rows of the gComprobanteSATENC book. The query methods return tables with a
 * document number and a uuid column, which is the shape the save methods read. Saving takes one of
 * two routes: DataTable rows numbered from CLS_gMaestraSAT_DAL folios and written by InsertBulk,
 * or T-SQL text that EjecutaInserciones runs in one transaction numbered from dbconf_bloq.
 * Progress goes out as CLS_BackgroundCallBack events, so CallBack must be set before the methods
 * that use it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Linq;
using System.Xml;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Extends the base book with the Aud_ImpuestoProducto name and the methods that fill it from
    /// invoice XML. It declares its own ConnectionString, which hides the base property of the same
    /// name, so code holding a CLS_ImpuestoProducto_DAL reference reads the base value rather than
    /// this one.
    /// </summary>
    public class CLS_ImpuestoProductoDAL : Guardata.Core.DataLayer.CLS_ImpuestoProducto_DAL
    {
        /// <summary>
        /// Created in the constructor without a ConnectionString and used only there, to resolve
        /// HeaderTableName.
        /// </summary>
        private LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA MaestraDAL;
        /// <summary>
        /// Physical table name of this book, resolved once at construction. Only UpdateIdDetalle
        /// reads it; the other methods resolve the name again on every call through their own
        /// CLS_MAESTRA carrying ConnectionString.
        /// </summary>
        private string HeaderTableName;
        /// <summary>
        /// Serves as the book key for table names, schemas, folios and the dbconf_bloq lookup in
        /// EjecutaInserciones. GuardaImpuestosDeLosProductosMismoDetalle also uses it directly as a
        /// table name in a delete.
        /// </summary>
        public override string BookName => "Aud_ImpuestoProducto";
        /// <summary>
        /// Receives the loading, splash, row, progress, error and finish events of every method
        /// that reports through this field. It has no default, so it must be assigned first: a null
        /// here throws at the first event, and the catch and finally blocks that also use it throw
        /// again. The last method of the class takes its callback as a parameter instead.
        /// </summary>
        public CLS_BackgroundCallBack CallBack;

        /// <summary>
        /// Used by every query of this class except UpdateIdDetalle, which runs on the caller's
        /// transaction.
        /// </summary>
        public string ConnectionString { get; set; }
        public CLS_ImpuestoProductoDAL()
        {
            // The configured string is taken only when CONFIG exists and its
            // SystemConnectionString is non-empty. Otherwise the property stays null until the
            // caller assigns it, and it must be assigned before any query runs.
            if (LORVAVEX.PROCNASA.GLOBAL.CONFIG != null && !string.IsNullOrEmpty(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            MaestraDAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
            HeaderTableName = MaestraDAL.GetHeaderTableName(BookName);
        }

        /// <summary>
        /// Escapes a value for a T-SQL single-quoted literal by doubling each quote, so a'b becomes
        /// a''b. Convert.ToString turns a null object into an empty string. Callers add the
        /// surrounding quotes themselves.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into the body of a SQL IN list. Each item is trimmed of
        /// spaces, then of surrounding single quotes, then escaped with SqlText and quoted again,
        /// so "abc, 'def'" becomes 'abc','def'. A null string throws on Split.
        /// </summary>
        private static string SqlTextList(string values)
        {
            return string.Join(",", values.Split(',').Select(v => "'" + SqlText(v.Trim().Trim('\'')) + "'"));
        }

        /// <summary>
        /// Saves per-concept taxes by bulk copy and skips taxes already stored for the same detail.
        /// Each row of dt needs uuid and NUM_DOC columns. buffer is the number of processed
        /// invoices per bulk write. With a buffer of 0 or less the equality test never holds, so
        /// rows are written only at the last row of dt or by the closing block after the loop.
        /// </summary>
        public void GuardaImpuestosDeLosProductos(DataTable dt, int buffer)
        {
            try
            {
                // SHOWLOADING opens the progress display. The finally block sends HIDELOADING
                // whether the run ends, fails or is cancelled.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING" });
                var dalMaestra = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                // InsertBulk writes to this table name, not to BookName.
                var headerTableName = dalMaestra.GetHeaderTableName(BookName);
                // A null table, an empty one, or one without a uuid column goes straight to
                // FINISHED. DataColumnCollection.Contains ignores case, so the UUID alias returned
                // by GetXMLs passes this test.
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // Counts invoices since the last bulk write and starts at 1. With buffer 3,
                    // rows j = 0, 1 and 2 bring it to 3, so the third row triggers the write. It
                    // then restarts at 0 and the increment below raises it to 1 again, giving
                    // three invoices per later batch as well.
                    int count = 1;
                    // The header and detail tables of the gComprobanteSATENC book, joined below to
                    // find the detail row (iddet) that each taxed concept belongs to.
                    string tableName = dalMaestra.GetHeaderTableName("gComprobanteSATENC");
                    string detTable = dalMaestra.GetDetailTableName("gComprobanteSATENC");
                    var BAL = new CLS_gMaestraSAT_BAL();
                    CLS_gMaestraSAT_DAL DAL = new CLS_gMaestraSAT_DAL();
                    LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book BOOK_BAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                    // bookInfo.Id goes into CVE_BLOQ of every new row.
                    CLS_BookInfo bookInfo = BOOK_BAL.GetBook(BookName);
                    // An empty DataTable with the book's columns. New tax rows are added here and
                    // the whole table is passed to InsertBulk, which maps columns by position
                    // because it sets no mappings.
                    DataTable dtTable = BAL.GetTableSchema(BookName, "1");
                    // Base folio of the current batch. Each new row gets Num_Doc = nextFolio +
                    // tempFolioCount, so with a base of 100 the first three rows get 100, 101 and
                    // 102.
                    var nextFolio = DAL.GetFolioOnly(BookName);
                    // Rows added since the last write. It serves as the folio offset inside the
                    // batch and as the count handed to GetFolio.
                    int tempFolioCount = 0;
                    var totalBuffer = buffer;
                    for (var j = 0; j < dt.Rows.Count; j++)
                    {
                        var dr = dt.Rows[j];
                        // uuid selects the stored XML. NUM_DOC is used as the gMaestraSAT document
                        // number that the gComprobanteSATENC header points to through
                        // IdgMaestraSAT. A non-numeric or null NUM_DOC throws and ends the whole
                        // run through the outer catch.
                        string uid = dr["uuid"].ToString().Trim();
                        int IdgMaestraSAT = Convert.ToInt32(dr["NUM_DOC"]);
                        // Only rows with num_doc > 0 are considered. The uuid is escaped, so a
                        // quote inside it cannot end the literal.
                        string query = string.Format("select {0} from {1} where {2} = '{3}' and num_doc > 0", "XmlSAT", "gMaestraSAT", "UUIDSAT", SqlText(uid));
                        object XmlSAT = SqlHelper.ExecuteScalar(query, ConnectionString);
                        string xml = "";
                        if (XmlSAT != null)
                            xml = XmlSAT.ToString().Trim();
                        // A null result or blank XML skips the row. No UPDATEROW or PROGRESS event
                        // is sent for it, and count does not advance.
                        if (string.IsNullOrEmpty(xml))
                            continue;
                        // A null Comprobante skips the row in the same way as a missing XML.
                        Comprobante comprobante = Comprobante.Deserialize(xml);
                        if (comprobante == null)
                            continue;
                        // An invoice with no concepts still advances count below, but it skips the
                        // batch test, which sits inside this block.
                        if (comprobante.Conceptos != null && comprobante.Conceptos.Count > 0)
                        {
                            foreach (ComprobanteConcepto item in comprobante.Conceptos)
                            {
                                // A concept is processed only when it carries at least one
                                // Traslado or Retencion. Both the null checks and the count checks
                                // send empty tax lists on to the next concept.
                                if (item.Impuestos == null)
                                    continue;
                                else
                                {
                                    if (item.Impuestos.Traslados == null && item.Impuestos.Retenciones == null)
                                        continue;
                                    if ((item.Impuestos.Traslados?.Count ?? 0) <= 0 && (item.Impuestos.Retenciones?.Count ?? 0) <= 0)
                                        continue;
                                }
                                // Finds the concept's detail row by the invoice link plus an exact
                                // match on noIdentificacion, Descripcion, Cantidad and Importe. A
                                // concept whose stored detail differs in any of these gets no
                                // taxes saved.
                                query = string.Format("select Det.iddet " +
                                                     "from {0} Det " +
                                                     "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                     "where Enc.{2} = {3} and Det.{4} = '{5}' and Det.{6} = '{7}' and Det.{8} = {9} and Det.{10} = {11} " +
                                                     "and enc.num_doc > 0",
                                                    detTable, tableName,
                                                    "IdgMaestraSAT", IdgMaestraSAT,
                                                    "noIdentificacion", SqlText(item.NoIdentificacion), "Descripcion", SqlText(item.Descripcion),
                                                    "Cantidad", item.Cantidad, "Importe", item.Importe);

                                object IDDET = SqlHelper.ExecuteScalar(query, ConnectionString);
                                // A null result leaves IdDet at 0, and the concept is skipped.
                                int IdDet = 0;
                                if (IDDET != null)
                                    IdDet = Convert.ToInt32(IDDET);
                                if (IdDet <= 0)
                                    continue;
                                List<CLS_ImpuestoProductoInfo> impuestoProductoInfos = new List<CLS_ImpuestoProductoInfo>();
                                // Loads the taxes already stored for this detail, so running again
                                // over the same invoice does not add them a second time.
                                impuestoProductoInfos = getImpuestos(IdDet);
                                if (item.Impuestos.Traslados != null && item.Impuestos.Traslados.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosTraslado Traslado in item.Impuestos.Traslados)
                                    {
                                        // Matches on detail, tax code, TasaOCuota, Tipo and
                                        // TipoFactor. The text parts compare without regard to
                                        // case, and TasaOCuota must be equal.
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet &&
                                           String.Compare(x.Impuesto, Traslado.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Traslado.TasaOCuota &&
                                           String.Compare(x.Tipo, "Traslado", true) == 0 &&
                                           String.Compare(x.TipoFactor, Traslado.TipoFactor.ToString(), true) == 0);
                                        // A tax with no stored match becomes a new row for the
                                        // bulk write. Rows added in this pass are not in
                                        // impuestoProductoInfos, so a tax repeated within one
                                        // concept yields a second row.
                                        if (impuestoProduct == null)
                                        {
                                            DataRow newRow = dtTable.NewRow();
                                            // GLOBAL.gUsuario must be set, since its initials are
                                            // read for every new row. FHA_ALTA receives the local
                                            // time as text in the yyyy-MM-dd H:mm:ss pattern.
                                            newRow["CVE_BLOQ"] = bookInfo.Id;
                                            newRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                            newRow["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                            newRow["NUMDOCPADRE"] = 0;
                                            newRow["BLQPADRE"] = 0;
                                            newRow["CONT_ENC"] = 1;
                                            // tempFolioCount is raised right after the row is
                                            // added, so the folios within one batch are
                                            // consecutive with no gaps.
                                            newRow["Num_Doc"] = nextFolio + tempFolioCount;
                                            newRow["Base"] = Traslado.Base;
                                            newRow["IdDetalle"] = IdDet;
                                            newRow["Importe"] = Traslado.Importe;
                                            newRow["Impuesto"] = Traslado.Impuesto.ToString();
                                            newRow["TasaOCuota"] = Traslado.TasaOCuota;
                                            newRow["Tipo"] = "Traslado";
                                            newRow["TipoFactor"] = Traslado.TipoFactor.ToString();
                                            dtTable.Rows.Add(newRow);
                                            tempFolioCount += 1;
                                        }
                                        else
                                        {
                                            // The amount is added to the object loaded by
                                            // getImpuestos, and no row is added for this tax.
                                            impuestoProduct.Importe += Traslado.Importe;
                                        }
                                    }
                                }
                                // Retenciones follow the same match-or-add rule with Tipo set to
                                // Retencion. Both kinds share one folio sequence inside the batch.
                                if (item.Impuestos.Retenciones != null && item.Impuestos.Retenciones.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosRetencion Retencion in item.Impuestos.Retenciones)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet && String.Compare(x.Impuesto, Retencion.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Retencion.TasaOCuota && String.Compare(x.Tipo, "Retencion", true) == 0 && String.Compare(x.TipoFactor, Retencion.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                        {
                                            DataRow newRow = dtTable.NewRow();
                                            newRow["CVE_BLOQ"] = bookInfo.Id;
                                            newRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                            newRow["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                            newRow["NUMDOCPADRE"] = 0;
                                            newRow["BLQPADRE"] = 0;
                                            newRow["CONT_ENC"] = 1;
                                            newRow["Num_Doc"] = nextFolio + tempFolioCount;
                                            newRow["Base"] = Retencion.Base;
                                            newRow["IdDetalle"] = IdDet;
                                            newRow["Importe"] = Retencion.Importe;
                                            newRow["Impuesto"] = Retencion.Impuesto.ToString();
                                            newRow["TasaOCuota"] = Retencion.TasaOCuota;
                                            newRow["Tipo"] = "Retencion";
                                            newRow["TipoFactor"] = Retencion.TipoFactor.ToString();
                                            dtTable.Rows.Add(newRow);
                                            tempFolioCount += 1;
                                        }
                                        else
                                        {
                                            impuestoProduct.Importe += Retencion.Importe;
                                        }
                                    }
                                }
                            }
                            // Writes when count reaches totalBuffer or on the last row of dt. A
                            // last row skipped by a continue above never reaches this test, which
                            // is why the block after the loop writes any leftover rows.
                            if (count == totalBuffer || dt.Rows.Count == j + 1)
                            {
                                // Hands the number of folios used in this batch to GetFolio, then
                                // rereads GetFolioOnly as the base for the next batch. For
                                // example, a batch that added 7 rows from base 100 passes 7, and
                                // the next base is whatever GetFolioOnly then returns.
                                nextFolio = tempFolioCount;
                                DAL.GetFolio(BookName, nextFolio);
                                nextFolio = DAL.GetFolioOnly(BookName);

                                // SHOWSPLASH shows a wait message while the write runs.
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo
                                {
                                    StepCustom = "SHOWSPLASH",
                                    MssgGral = "Por favor espere...",
                                    MssgDet = string.Format("Guardando Pagos")
                                });
                                // InsertBulk commits the batch in its own transaction and clears
                                // dtTable's rows. If a batch fails it is rolled back there and the
                                // exception ends the run, while earlier batches stay committed.
                                InsertBulk(dtTable, headerTableName);
                                // A fresh schema table and zeroed counters start the next batch.
                                // count is 0 here and becomes 1 just below.
                                dtTable = BAL.GetTableSchema(BookName, "1");
                                tempFolioCount = 0;
                                count = 0;
                            }
                        }
                        // Rows skipped by a continue above never reach this line, so count holds
                        // processed invoices, not rows of dt.
                        count += 1;

                        // UPDATEROW hands the source row back to the listener, and PROGRESS
                        // reports its zero-based position j.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "UPDATEROW",
                            BoolValue = true,
                            Obj = dr,
                        });
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "PROGRESS",
                            IntValue = j
                        });
                    }
                    // Rows left from invoices after the last flush are saved here.
                    if (dtTable.Rows.Count > 0)
                    {
                        // Passes the leftover row count to GetFolio before writing, the same
                        // accounting as an in-loop batch. nextFolio is not reread because the loop
                        // has ended.
                        DAL.GetFolio(BookName, tempFolioCount);
                        InsertBulk(dtTable, headerTableName);
                    }
                }

                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });

            }
            catch (Exception e)
            {
                // The exception message is written to a text file through CLS_FileAccess before
                // the listener is told.
                CLS_FileAccess.WriteTextFile("Jalmeria.txt", e.Message);
                // A pending cancellation turns any exception into CANCELLED. Otherwise ERROR
                // carries the message in StrValue with a ProcessData prefix.
                if (CallBack.CancellationPending)
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CANCELLED" });
                else
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", StrValue = string.Format("ProcessData: {0}", e.Message) });
            }
            finally
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDELOADING" });
            }
        }
        /// <summary>
        /// Returns the stored taxes of one detail row as CLS_ImpuestoProductoInfo objects, with Id
        /// holding Num_Doc and Base left unread. The list is empty, never null, when nothing
        /// matches. Errors come back as a new exception that carries only the message prefixed with
        /// getImpuestos, without the inner exception.
        /// </summary>
        public List<CLS_ImpuestoProductoInfo> getImpuestos(int idDet)
        {
            try
            {
                var dalMaestra = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                string headerTableName = dalMaestra.GetHeaderTableName(BookName);
                // Rows with Num_Doc of 0 or less are ignored. idDet is an int, so it enters the
                // SQL text unquoted.
                string query = string.Format("SELECT * FROM {0} WHERE {1} > 0 AND  {2} = {3}", headerTableName, "Num_Doc", "IdDetalle", idDet);
                DataTable dt = SqlHelper.ExecuteDatatable(query, ConnectionString);
                List<CLS_ImpuestoProductoInfo> impuestoProductoInfos = new List<CLS_ImpuestoProductoInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A NULL in Num_Doc, IdDetalle, Importe or TasaOCuota makes its Convert
                        // call throw, which fails the whole lookup.
                        CLS_ImpuestoProductoInfo impuestoProducto = new CLS_ImpuestoProductoInfo
                        {
                            Id = Convert.ToInt32(row["Num_Doc"]),
                            IdDetalle = Convert.ToInt32(row["IdDetalle"]),
                            Importe = Convert.ToDecimal(row["Importe"]),
                            Impuesto = row["Impuesto"].ToString(),
                            TasaOCuota = Convert.ToDecimal(row["TasaOCuota"]),
                            Tipo = row["Tipo"].ToString(),
                            TipoFactor = row["TipoFactor"].ToString()
                        };
                        impuestoProductoInfos.Add(impuestoProducto);
                    }
                    return impuestoProductoInfos;
                }
                return impuestoProductoInfos;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("getImpuestos: {0}", e.Message));
            }
        }

        /// <summary>
        /// Rebuilds the taxes of each invoice's details by walking the concepts against the detail
        /// rows that CLS_Book_Document holds for the invoice header. Each matched detail's stored
        /// taxes are deleted and guarded inserts are queued. buffer is the number of invoices per
        /// EjecutaInserciones call, and the gMaestraSAT Actualizado update travels in the same
        /// script.
        /// </summary>
        public void GuardaImpuestosDeLosProductosMismoDetalle(DataTable dt, int buffer)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING" });
                var dalMaestra = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                var headerTableName = dalMaestra.GetHeaderTableName(BookName);
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // Starts at 0 and is compared with buffer - 1. With buffer 3, rows 0 and 1
                    // take the else branch and row 2 runs the script, so each batch holds three
                    // invoices. With buffer 1 every invoice runs its own script.
                    int count = 0;
                    // Collects insert and update statements across invoices until a batch is run.
                    StringBuilder script = new StringBuilder();
                    string tableName = dalMaestra.GetHeaderTableName("gComprobanteSATENC");
                    LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book BOOK_BAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                    // BookMaestra is bound to the gComprobanteSATENC book and repositioned for
                    // each invoice with SetNumDocto. The code then reads that invoice's details
                    // from its dtDet by index.
                    CLS_BookInfo bookInfo = BOOK_BAL.GetBook("gComprobanteSATENC");
                    CLS_Book_Document BookMaestra = new CLS_Book_Document(bookInfo);
                    for (var j = 0; j < dt.Rows.Count; j++)
                    {
                        var dr = dt.Rows[j];
                        string uid = dr["uuid"].ToString().Trim();
                        int IdgMaestraSAT = Convert.ToInt32(dr["NUM_DOC"]);
                        string query = string.Format("select {0} from {1} where {2} = '{3}' and num_doc > 0", "XmlSAT", "gMaestraSAT", "UUIDSAT", SqlText(uid));
                        object XmlSAT = SqlHelper.ExecuteScalar(query, ConnectionString);
                        string xml = "";
                        if (XmlSAT != null)
                            xml = XmlSAT.ToString().Trim();
                        if (string.IsNullOrEmpty(xml))
                            continue;
                        Comprobante comprobante = Comprobante.Deserialize(xml);
                        if (comprobante == null)
                            continue;
                        // Finds the gComprobanteSATENC header of this invoice. A null result
                        // converts to 0, and that 0 is still passed to SetNumDocto.
                        query = string.Format("select num_doc from {0} where idgMaestraSAT = {1}", tableName, IdgMaestraSAT);
                        int NumDocto = Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                        BookMaestra.SetNumDocto(NumDocto);
                        if (comprobante.Conceptos != null && comprobante.Conceptos.Count > 0)
                        {
                            // index walks BookMaestra.dtDet in step with the concepts. Mismatched
                            // and processed concepts advance it; concepts skipped for having no
                            // taxes do not.
                            int index = 0;
                            foreach (ComprobanteConcepto item in comprobante.Conceptos)
                            {
                                if (item.Impuestos == null)
                                    continue;
                                else
                                {
                                    if (item.Impuestos.Traslados == null && item.Impuestos.Retenciones == null)
                                        continue;
                                    if ((item.Impuestos.Traslados?.Count ?? 0) <= 0 && (item.Impuestos.Retenciones?.Count ?? 0) <= 0)
                                        continue;
                                }
                                // A concept whose NoIdentificacion differs, ignoring case, from
                                // the trimmed value of the detail at index is skipped, and index
                                // moves on. Once index passes the last detail row the indexer
                                // throws, and the outer catch ends the run.
                                if (String.Compare(item.NoIdentificacion, BookMaestra.dtDet.Rows[index]["noIdentificacion"].ToString().Trim(), true) != 0)
                                {
                                    index += 1;
                                    continue;
                                }
                                int IdDet = 0;
                                // The detail id is taken from the dtDet row at the current
                                // position, not looked up by concept values.
                                IdDet = Convert.ToInt32(BookMaestra.dtDet.Rows[index]["Iddet"]);
                                // The stored taxes of this detail are deleted at once, outside the
                                // batched script and its transaction. BookName itself is used as
                                // the table name rather than headerTableName.
                                query = string.Format("delete {0} where idDetalle = {1}", BookName, IdDet);
                                SqlHelper.ExecuteNonQuery(query, ConnectionString);
                                // Collects this concept's taxes. Entries with the same code, rate,
                                // Tipo and TipoFactor are merged by summing Importe and keep the
                                // Base of the first. Two Traslado entries for the same tax and
                                // rate with amounts 10 and 5 become one entry of 15.
                                List<CLS_ImpuestoProductoInfo> impuestoProductoInfos = new List<CLS_ImpuestoProductoInfo>();
                                if (item.Impuestos.Traslados != null && item.Impuestos.Traslados.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosTraslado Traslado in item.Impuestos.Traslados)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet &&
                                           String.Compare(x.Impuesto, Traslado.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Traslado.TasaOCuota &&
                                           String.Compare(x.Tipo, "Traslado", true) == 0 &&
                                           String.Compare(x.TipoFactor, Traslado.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(
                                                new CLS_ImpuestoProductoInfo
                                                {
                                                    Base = Traslado.Base,
                                                    IdDetalle = IdDet,
                                                    Importe = Traslado.Importe,
                                                    Impuesto = Traslado.Impuesto.ToString(),
                                                    TasaOCuota = Traslado.TasaOCuota,
                                                    Tipo = "Traslado",
                                                    TipoFactor = Traslado.TipoFactor.ToString()
                                                });
                                        else
                                            impuestoProduct.Importe += Traslado.Importe;
                                    }
                                }
                                if (item.Impuestos.Retenciones != null && item.Impuestos.Retenciones.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosRetencion Retencion in item.Impuestos.Retenciones)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet && String.Compare(x.Impuesto, Retencion.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Retencion.TasaOCuota && String.Compare(x.Tipo, "Retencion", true) == 0 && String.Compare(x.TipoFactor, Retencion.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(
                                                new CLS_ImpuestoProductoInfo
                                                {
                                                    Base = Retencion.Base,
                                                    IdDetalle = IdDet,
                                                    Importe = Retencion.Importe,
                                                    Impuesto = Retencion.Impuesto.ToString(),
                                                    TasaOCuota = Retencion.TasaOCuota,
                                                    Tipo = "Retencion",
                                                    TipoFactor = Retencion.TipoFactor.ToString()
                                                });
                                        else
                                            impuestoProduct.Importe += Retencion.Importe;
                                    }
                                }
                                if (impuestoProductoInfos.Count > 0)
                                {
                                    foreach (CLS_ImpuestoProductoInfo impuestoProducto in impuestoProductoInfos)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        // The guard skips the insert when the detail already has a
                                        // row with the same Tipo, Impuesto and TipoFactor.
                                        // TasaOCuota is not part of this guard, so of two merged
                                        // entries that differ only in rate, only the first is
                                        // inserted.
                                        sb.AppendLine(string.Format("if not exists(select num_doc from {0} where IdDetalle = {1} and Tipo = '{2}' and Impuesto = '{3}' and TipoFactor = '{4}')",
                                            headerTableName, impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor)));
                                        sb.AppendLine("begin");
                                        sb.AppendLine(string.Format("   insert into {0}({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
                                            headerTableName, "Num_Doc", "IdDetalle", "Tipo", "Impuesto", "TipoFactor", "TasaOCuota", "Base", "Importe"));
                                        // @NextFolio is declared and loaded by EjecutaInserciones.
                                        // Each insert that runs takes the current value.
                                        sb.AppendLine(string.Format("   values(@NextFolio, {0}, '{1}', '{2}', '{3}', {4}, {5}, {6});",
                                            impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor),
                                            impuestoProducto.TasaOCuota, impuestoProducto.Base, impuestoProducto.Importe));
                                        // The increment sits inside the guarded block, so skipped
                                        // inserts use no folio.
                                        sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                        sb.AppendLine("end");
                                        script.AppendLine(sb.ToString());
                                    }
                                }
                                // Advances to the next detail row after a processed concept,
                                // keeping the position in step with the concept list.
                                index += 1;
                            }
                        }
                        // Runs the script every buffer invoices and on the last row of dt.
                        // Invoices skipped by a continue above never reach this test or the row
                        // events.
                        if (count == buffer - 1 || j == dt.Rows.Count - 1)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "MESSAGE",
                                StrValue = "Ejecutando Insersiones..."
                            });
                            // Runs the batch in one transaction, which commits all its statements
                            // together with the folio update, or rolls them back and rethrows into
                            // the outer catch.
                            EjecutaInserciones(script);
                            script = new StringBuilder();
                            count = 0;
                        }
                        else
                        {
                            count += 1;
                            // Queues the gMaestraSAT Actualizado flag for this invoice behind its
                            // inserts, so the flag is set in the same transaction as the batch.
                            script.AppendLine(string.Format("update {0} set [Actualizado] = 1 where num_doc = {1};", "gMaestraSAT", IdgMaestraSAT));
                        }

                        // Row and progress events are sent only for invoices that got this far;
                        // rows with missing XML are not reported.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "UPDATEROW",
                            BoolValue = true,
                            Obj = dr,
                        });
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "PROGRESS",
                            IntValue = j
                        });
                    }
                    // Scripts left from invoices after the last flush are run here.
                    if (script.Length > 0)
                        EjecutaInserciones(script);
                }

                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                CLS_FileAccess.WriteTextFile("Log.txt", e.Message);
                if (CallBack.CancellationPending)
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CANCELLED" });
                else
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", StrValue = string.Format("ProcessData: {0}", e.Message) });
            }
            finally
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDELOADING" });
            }
        }

        /// <summary>
        /// Rebuilds per-concept taxes, plus invoice-level and local taxes, for each row of dt,
        /// replacing what is stored. It fixes its own batch size of 500 invoices. It writes
        /// everything through EjecutaInserciones, so all folios come from the dbconf_bloq row of
        /// this book.
        /// </summary>
        public void GuardaImpuestosDeLosProductos(DataTable dt)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING" });
                var headerTableName = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // cont starts at 0 and the test is cont == buffer - 1, so the first run holds
                    // rows 0 to 499, which is 500 invoices. cont is then reset to 0 and raised to
                    // 1, so later runs hold 499 invoices each, for example rows 500 to 998.
                    var buffer = 500;
                    var cont = 0;
                    // The six builders are kept apart so they can run in a fixed order.
                    // Per-concept deletes run before per-concept inserts, and invoice-level
                    // deletes run before invoice-level inserts.
                    StringBuilder scriptImp = new StringBuilder();
                    StringBuilder scriptTraslado = new StringBuilder();
                    StringBuilder scriptRetenidos = new StringBuilder();
                    StringBuilder deleteImp = new StringBuilder();
                    StringBuilder deleteTraslado = new StringBuilder();
                    StringBuilder deleteRetenidos = new StringBuilder();
                    for (var j = 0; j < dt.Rows.Count; j++)
                    {
                        var dr = dt.Rows[j];
                        string uid = dr["uuid"].ToString().Trim();
                        int IdgMaestraSAT = Convert.ToInt32(dr["NUM_DOC"]);
                        string query = string.Format("select {0} from {1} where {2} = '{3}' and num_doc > 0", "XmlSAT", "gMaestraSAT", "UUIDSAT", SqlText(uid));
                        object XmlSAT = SqlHelper.ExecuteScalar(query, ConnectionString);
                        string xml = "";
                        if (XmlSAT != null)
                            xml = XmlSAT.ToString().Trim();
                        // A missing or unreadable XML leaves comprobante null. Such rows add no
                        // statements but are still counted and reported below.
                        Comprobante comprobante = null;
                        if (!string.IsNullOrEmpty(xml))
                            comprobante = Comprobante.Deserialize(xml);
                        if (comprobante != null && comprobante.Conceptos != null && comprobante.Conceptos.Count > 0)
                        {
                            // Table names are resolved again for every invoice through new
                            // CLS_MAESTRA instances.
                            var headerTableName1 = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName("gComprobanteSATENC");
                            var detailTableName1 = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetDetailTableName("gComprobanteSATENC");
                            // Lists every detail id of the invoice header. dtIMPDET is indexed by
                            // concept position when the per-concept lookup below returns more than
                            // one row.
                            query = string.Format("select Det.iddet " +
                                                     "from {0} Det " +
                                                     "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                     "where enc.num_doc > 0 and {2} = {3}",
                                                    detailTableName1,
                                                    headerTableName1,
                                                    "IdgMaestraSAT",
                                                    IdgMaestraSAT);
                            DataTable dtIMPDET = SqlHelper.ExecuteDatatable(query, ConnectionString);

                            // index is the concept's position among the invoice's concepts. The
                            // three tax-less skips below advance it before continuing, so it stays
                            // aligned with the rows of dtIMPDET.
                            int index = 0;
                            foreach (ComprobanteConcepto item in comprobante.Conceptos)
                            {
                                if (item.Impuestos == null)
                                {
                                    index += 1;
                                    continue;
                                }

                                else
                                {
                                    if (item.Impuestos.Traslados == null && item.Impuestos.Retenciones == null)
                                    {
                                        index += 1;
                                        continue;
                                    }

                                    if ((item.Impuestos.Traslados?.Count ?? 0) <= 0 && (item.Impuestos.Retenciones?.Count ?? 0) <= 0)
                                    {
                                        index += 1;
                                        continue;
                                    }
                                }
                                // This query filters only on IdgMaestraSAT, so it returns the same
                                // detail ids as dtIMPDET. One row gives IdDet directly; several
                                // rows leave the choice to the concept's position.
                                query = string.Format("select Det.iddet " +
                                                     "from {0} Det " +
                                                     "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                     "where Enc.{2} = {3} " +
                                                    "and enc.num_doc > 0",
                                                    detailTableName1,
                                                      headerTableName1,
                                                    "IdgMaestraSAT", IdgMaestraSAT,
                                                    "noIdentificacion", item.NoIdentificacion, "Descripcion", item.Descripcion);

                                DataTable dtIMPDET1 = SqlHelper.ExecuteDatatable(query, ConnectionString);
                                int IdDet = 0;

                                // With several details the id comes from dtIMPDET at index, so the
                                // third concept takes the third detail row. An index past the last
                                // row throws and ends the run through the outer catch. With no
                                // detail rows IdDet stays 0 and the concept is skipped.
                                if (dtIMPDET1 != null && dtIMPDET1.Rows.Count > 0)
                                {
                                    if (dtIMPDET1.Rows.Count > 1)
                                    {
                                        if (dtIMPDET != null && dtIMPDET.Rows.Count > 0)
                                            IdDet = Convert.ToInt32(dtIMPDET.Rows[index][0]);
                                        else
                                            IdDet = Convert.ToInt32(dtIMPDET1.Rows[0][0]);
                                    }
                                    else
                                    {
                                        IdDet = Convert.ToInt32(dtIMPDET1.Rows[0][0]);
                                    }
                                }
                                if (IdDet <= 0)
                                    continue;

                                // Merges this concept's taxes by code, rate, Tipo and TipoFactor,
                                // summing Importe, before any SQL is written.
                                List<CLS_ImpuestoProductoInfo> impuestoProductoInfos = new List<CLS_ImpuestoProductoInfo>();
                                if (item.Impuestos.Traslados != null && item.Impuestos.Traslados.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosTraslado Traslado in item.Impuestos.Traslados)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet &&
                                           String.Compare(x.Impuesto, Traslado.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Traslado.TasaOCuota &&
                                           String.Compare(x.Tipo, "Traslado", true) == 0 &&
                                           String.Compare(x.TipoFactor, Traslado.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(new CLS_ImpuestoProductoInfo
                                            {
                                                Base = Traslado.Base,
                                                IdDetalle = IdDet,
                                                Importe = Traslado.Importe,
                                                Impuesto = Traslado.Impuesto.ToString(),
                                                TasaOCuota = Traslado.TasaOCuota,
                                                Tipo = "Traslado",
                                                TipoFactor = Traslado.TipoFactor.ToString()
                                            });
                                        else
                                            impuestoProduct.Importe += Traslado.Importe;
                                    }
                                }
                                if (item.Impuestos.Retenciones != null && item.Impuestos.Retenciones.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosRetencion Retencion in item.Impuestos.Retenciones)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet && String.Compare(x.Impuesto, Retencion.Impuesto.ToString(), true) == 0 &&
                                           x.TasaOCuota == Retencion.TasaOCuota && String.Compare(x.Tipo, "Retencion", true) == 0 && String.Compare(x.TipoFactor, Retencion.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(new CLS_ImpuestoProductoInfo
                                            {
                                                Base = Retencion.Base,
                                                IdDetalle = IdDet,
                                                Importe = Retencion.Importe,
                                                Impuesto = Retencion.Impuesto.ToString(),
                                                TasaOCuota = Retencion.TasaOCuota,
                                                Tipo = "Retencion",
                                                TipoFactor = Retencion.TipoFactor.ToString()
                                            });
                                        else
                                            impuestoProduct.Importe += Retencion.Importe;
                                    }
                                }
                                if (impuestoProductoInfos.Count > 0)
                                {
                                    // Queues one delete of the detail's stored taxes per merged
                                    // entry, so repeats delete nothing more. All of them run
                                    // before scriptImp, so the guards below see no old rows.
                                    foreach (CLS_ImpuestoProductoInfo impuestoProducto in impuestoProductoInfos)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine(string.Format(" delete {0} where IdDetalle = {1}", headerTableName, impuestoProducto.IdDetalle));
                                        deleteImp.AppendLine(sb.ToString());
                                    }
                                    foreach (CLS_ImpuestoProductoInfo impuestoProducto in impuestoProductoInfos)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        // This guard includes TasaOCuota, unlike the one in
                                        // GuardaImpuestosDeLosProductosMismoDetalle, so entries
                                        // that differ only in rate are both inserted.
                                        sb.AppendLine(string.Format("if not exists(select num_doc from {0} where IdDetalle = {1} and Tipo = '{2}' and Impuesto = '{3}' and TipoFactor = '{4}' and TasaOCuota = {5})",
                                            headerTableName, impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor), impuestoProducto.TasaOCuota));
                                        sb.AppendLine("begin");
                                        sb.AppendLine(string.Format("   insert into {0}({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
                                            headerTableName, "Num_Doc", "IdDetalle", "Tipo", "Impuesto", "TipoFactor", "TasaOCuota", "Base", "Importe"));
                                        sb.AppendLine(string.Format("   values(@NextFolio, {0}, '{1}', '{2}', '{3}', {4}, {5}, {6});",
                                            impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor),
                                            impuestoProducto.TasaOCuota, impuestoProducto.Base, impuestoProducto.Importe));
                                        // Only inserts that pass the guard advance @NextFolio, so
                                        // Num_Doc values stay consecutive within one
                                        // EjecutaInserciones call.
                                        sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                        sb.AppendLine("end");
                                        scriptImp.AppendLine(sb.ToString());
                                    }
                                }
                                index += 1;
                            }
                            // Queues deletes of the invoice's stored transferred and withheld
                            // invoice-level taxes, keyed by IdComprobante. This happens for every
                            // invoice whose XML has concepts.
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendLine(string.Format(" delete Aud_ImpuestosTraslados where IdComprobante = {0} ", Convert.ToInt32(IdgMaestraSAT)));
                            deleteTraslado.AppendLine(sb1.ToString());
                            StringBuilder sb2 = new StringBuilder();
                            sb2.AppendLine(string.Format(" delete Aud_ImpuestosRetenciones where IdComprobante = {0} ", Convert.ToInt32(IdgMaestraSAT)));
                            deleteRetenidos.AppendLine(sb2.ToString());
                            // Invoice-level transferred taxes. The switch below turns the tax code
                            // into a name, and any code outside it leaves the name empty.
                            if (comprobante.Impuestos != null && comprobante.Impuestos.Traslados != null)
                            foreach (var imp in comprobante.Impuestos.Traslados)
                            {
                                StringBuilder sb = new StringBuilder();
                                string nombre = "";
                                // Codes 1 and 2 are accepted with or without leading zeros; 003 is
                                // accepted only in its padded form.
                                switch (imp.Impuesto)
                                {
                                    case "1":
                                    case "001":
                                        nombre = "ISR";
                                        break;
                                    case "2":
                                    case "002":
                                        nombre = "IVA";
                                        break;
                                    case "003":
                                        nombre = "IEPS";
                                        break;
                                }

                                // Every value, numbers included, is written as a quoted literal
                                // and left to SQL Server to convert to the column types. NUM_DOC
                                // draws from @NextFolio, so this table is numbered from this
                                // book's fol_act too.
                                sb.AppendLine("insert into Aud_ImpuestosTraslados(NUM_DOC, USUARIO, impuesto, tipoFactor, IdComprobante, tasa, importe)");
                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}', '{4}','{5}')",
                                    GLOBAL.gUsuario.Login, nombre, SqlText(imp.TipoFactor.ToString()), IdgMaestraSAT, imp.TasaOCuota, imp.Importe
                                    ));
                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                scriptTraslado.AppendLine(sb.ToString());
                            }

                            // Withheld invoice-level taxes store only the name, invoice and
                            // amount; this insert has no rate or factor column.
                            if (comprobante.Impuestos != null && comprobante.Impuestos.Retenciones != null)
                            foreach (var imp in comprobante.Impuestos.Retenciones)
                            {
                                StringBuilder sb = new StringBuilder();
                                string nombre = "";
                                switch (imp.Impuesto)
                                {
                                    case "1":
                                    case "001":
                                        nombre = "ISR";
                                        break;
                                    case "2":
                                    case "002":
                                        nombre = "IVA";
                                        break;
                                    case "003":
                                        nombre = "IEPS";
                                        break;
                                }
                                // User login, tax name and amount are written in the same quoted
                                // form as the transferred taxes.
                                sb.AppendLine("insert into Aud_ImpuestosRetenciones(NUM_DOC, USUARIO, impuesto, IdComprobante,  importe)");
                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}')",
                                    GLOBAL.gUsuario.Login, nombre.ToString(), IdgMaestraSAT, imp.Importe
                                    ));
                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                scriptRetenidos.AppendLine(sb.ToString());
                            }
                            // Local taxes come from the Complemento's raw elements. The element
                            // name must be exactly implocal:ImpuestosLocales, prefix included. A
                            // null Complemento throws here and ends the run.
                            foreach (XmlElement elem in comprobante.Complemento.Any)
                            {
                                if (elem.Name == "implocal:ImpuestosLocales")
                                {
                                    // Each TrasladosLocales node is parsed on its own.
                                    // DataSet.ReadXml infers a table from the element and exposes
                                    // its attributes as columns, and the code reads
                                    // ImpLocTrasladado, TasadeTraslado and Importe from Tables[0].
                                    if (elem.GetElementsByTagName("implocal:TrasladosLocales").Count > 0)
                                    {
                                        for (int i = 0; i < elem.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                                        {
                                            XmlNode RetencionLocal = elem.GetElementsByTagName("implocal:TrasladosLocales").Item(i);
                                            XmlTextReader reader = new XmlTextReader(RetencionLocal.OuterXml,
                                                             XmlNodeType.Element, null);
                                            DataSet ds = new DataSet();
                                            ds.ReadXml(reader);
                                            var tablaTraslados = ds.Tables[0];
                                            foreach (DataRow drsall in tablaTraslados.Rows)
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("insert into Aud_ImpuestosTraslados(NUM_DOC, USUARIO, impuesto, tipoFactor, IdComprobante, tasa, importe)");
                                                // A local transferred tax uses its local name as
                                                // impuesto and an empty tipoFactor. Rate and amount
                                                // go through Convert.ToDecimal, which parses with
                                                // the current culture.
                                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}', '{4}','{5}')",
                                                    GLOBAL.gUsuario.Login, SqlText(drsall["ImpLocTrasladado"].ToString()), "", IdgMaestraSAT, Convert.ToDecimal(drsall["TasadeTraslado"].ToString()), Convert.ToDecimal(drsall["Importe"].ToString())
                                                    ));
                                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                                scriptTraslado.AppendLine(sb.ToString());
                                            }

                                        }
                                    }
                                    // Local withheld taxes follow the same parse. They read
                                    // ImpLocRetenido and Importe and add them to scriptRetenidos.
                                    if (elem.GetElementsByTagName("implocal:RetencionesLocales").Count > 0)
                                    {
                                        for (int i = 0; i < elem.GetElementsByTagName("implocal:RetencionesLocales").Count; i++)
                                        {
                                            XmlNode RetencionLocal = elem.GetElementsByTagName("implocal:RetencionesLocales").Item(i);
                                            XmlTextReader reader = new XmlTextReader(RetencionLocal.OuterXml,
                                                             XmlNodeType.Element, null);
                                            DataSet ds = new DataSet();
                                            ds.ReadXml(reader);
                                            var tablaRetenciones = ds.Tables[0];
                                            foreach (DataRow drsall1 in tablaRetenciones.Rows)
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("insert into Aud_ImpuestosRetenciones(NUM_DOC, USUARIO, impuesto, IdComprobante,  importe)");
                                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}','{3}')",
                                                    GLOBAL.gUsuario.Login, SqlText(drsall1["ImpLocRetenido"].ToString()), IdgMaestraSAT, Convert.ToDecimal(drsall1["Importe"].ToString())
                                                    ));
                                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                                scriptRetenidos.AppendLine(sb.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Uses the same batch test as above; a row with no usable XML can trigger
                        // the run as well, since every row reaches this point.
                        if (cont == buffer - 1 || j == dt.Rows.Count - 1)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "MESSAGE",
                                StrValue = "Ejecutando Insersiones..."
                            });
                            // Each call is its own transaction, run in this order: stale
                            // per-concept taxes are deleted and new ones inserted, then
                            // invoice-level and local taxes are deleted and inserted again. A
                            // failure in a later call leaves the earlier calls committed.
                            EjecutaInserciones(deleteImp);
                            EjecutaInserciones(scriptImp);
                            EjecutaInserciones(deleteTraslado);
                            EjecutaInserciones(deleteRetenidos);
                            EjecutaInserciones(scriptTraslado);
                            EjecutaInserciones(scriptRetenidos);
                            scriptImp = new StringBuilder();
                            deleteImp = new StringBuilder();
                            cont = 0;
                        }
                        // Every row of dt reaches this line, so cont counts rows, including those
                        // without usable XML.
                        cont += 1;

                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "UPDATEROW",
                            BoolValue = true,
                            Obj = dr,
                        });
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "PROGRESS",
                            IntValue = j
                        });
                    }
                }

                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                CLS_FileAccess.WriteTextFile("Jalmeria.txt", e.Message);
                if (CallBack.CancellationPending)
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CANCELLED" });
                else
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgDet = string.Format("ProcessData: {0}", e.Message) });
            }
            finally
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDELOADING" });
            }
        }
        private void EjecutaInserciones(StringBuilder InsertScript)
        {
            StringBuilder script = new StringBuilder();
            // Opening the transaction before begin try lets the catch block roll back whatever the
            // try part did.
            script.AppendLine("begin tran");
            script.AppendLine("begin try");
            // If no active row matches BookName, @NextFolio stays NULL, and so does every Num_Doc
            // inserted with it.
            script.AppendLine("declare @NextFolio int;");
            // des_bloq is matched to BookName, so every script run here, including the
            // Aud_ImpuestosTraslados and Aud_ImpuestosRetenciones inserts, numbers from this
            // book's folio.
            script.AppendLine(string.Format("select @NextFolio = fol_act from dbconf_bloq where des_bloq = '{0}' and estatus = 'A'", BookName));
            if (!string.IsNullOrEmpty(InsertScript.ToString()))
                script.AppendLine(InsertScript.ToString());
            // The folio is written back inside the transaction, so folios used by a failed batch
            // are restored by the rollback.
            script.AppendLine(string.Format("update dbconf_bloq set fol_act = @NextFolio where des_bloq = '{0}' and estatus = 'A';", BookName));
            script.AppendLine("commit tran;");
            script.AppendLine("end try");
            script.AppendLine("begin catch");
            script.AppendLine("rollback tran;");
            // THROW re-raises the original error after the rollback, so ExecuteNonQuery fails in
            // the C# caller instead of returning normally.
            script.AppendLine("throw;");
            script.AppendLine("end catch");
            if (!string.IsNullOrEmpty(script.ToString()))
                SqlHelper.ExecuteNonQuery(script.ToString(), ConnectionString, 999);
        }
        /// <summary>
        /// Lists the invoices of one year, month and origin, leaving out those whose
        /// TipoComprobanteSAT is PAGO. The result has Num_doc and UUID columns, the input the save
        /// methods read.
        /// </summary>
        public DataTable GetXMLs(int Year, int Month, string Origin)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.Append(string.Format("SELECT {0},{1} as UUID ", "Num_doc", "UUIDSAT"));
                query.Append(string.Format("FROM {0} ", new CLS_gMaestraSAT_DAL().BookName));
                // MesSAT is compared as text with the Spanish month name from GetMonth, so Month
                // must be 1 to 12. Origin is escaped, and Year goes in as a number.
                query.Append(string.Format("WHERE {0} = {1} AND {2} = '{3}' AND {4} = '{5}' AND {6} <> 'PAGO'",
                    "AnioSAT", Year, "MesSAT", GetMonth(Month), "OrigenSAT", SqlText(Origin), "TipoComprobanteSAT"));
                return SqlHelper.ExecuteDatatable(query.ToString(), ConnectionString, 999);
            }
            catch (Exception e)
            {
                // Errors come back as a new exception with only the message, prefixed GetXML.
                throw new Exception(string.Format("GetXML: {0}", e.Message));
            }
        }
        /// <summary>
        /// Same listing as GetXMLs, but filtered on FechaFacturacionSAT between FhaIni and FhaFin
        /// with both ends included. The dates go in as escaped quoted text, so their format must be
        /// one SQL Server can convert for that column.
        /// </summary>
        public DataTable GetXMLsRangoFecha(string FhaIni, string FhaFin, string Origin)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.Append(string.Format("SELECT {0},{1} as UUID ", "Num_doc", "UUIDSAT"));
                query.Append(string.Format("FROM {0} ", new CLS_gMaestraSAT_DAL().BookName));
                query.Append(string.Format("WHERE {0} BETWEEN '{1}' and '{2}' and {3} = '{4}' and {5} <> 'PAGO'",
                    "FechaFacturacionSAT", SqlText(FhaIni), SqlText(FhaFin), "OrigenSAT", SqlText(Origin), "TipoComprobanteSAT"
                    ));
                return SqlHelper.ExecuteDatatable(query.ToString(), ConnectionString, 999);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetXML: {0}", e.Message));
            }
        }
        /// <summary>
        /// Maps 1 to Enero through 12 to Diciembre, the text compared against MesSAT, so 3 gives
        /// Marzo. 0, a negative value or anything above 12 throws IndexOutOfRangeException, which
        /// is rethrown with a GetMonth prefix.
        /// </summary>
        public string GetMonth(int Month)
        {
            try
            {
                string[] MonthList = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };
                return MonthList[(Month - 1)];
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetMonth: {0}", e.Message));
            }
        }
        /// <summary>
        /// Writes all rows of dt to the table named by the BookName parameter, which hides the
        /// property of the same name; callers pass the header table name. Without column mappings
        /// SqlBulkCopy matches columns by position, so dt's column order must follow the table's.
        /// On success dt's rows are cleared.
        /// </summary>
        private string InsertBulk(DataTable dt, string BookName)
        {
            try
            {
                // Opens a dedicated connection, so the bulk write does not join any transaction
                // the caller may hold.
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    using (SqlTransaction tran = cn.BeginTransaction())
                    {
                        using (SqlBulkCopy bulk = new SqlBulkCopy(cn, SqlBulkCopyOptions.Default, tran))
                        {
                            bulk.DestinationTableName = BookName;
                            // A BatchSize equal to the row count sends everything as one batch.
                            // For an empty table it is 0, which SqlBulkCopy also treats as a
                            // single batch.
                            bulk.BatchSize = dt.Rows.Count;
                            // BulkCopyTimeout is given in seconds.
                            bulk.BulkCopyTimeout = 9999;
                            try
                            {
                                // Commit follows only a complete write, so a batch is saved whole
                                // or not at all.
                                bulk.WriteToServer(dt);
                                tran.Commit();
                            }
                            catch (Exception ex)
                            {
                                // The rollback undoes the whole write. The wrapped exception is
                                // caught again by the outer catch, so the final message starts
                                // with InsertBulk twice.
                                tran.Rollback();
                                throw new Exception(string.Format("InsertBulk: {0}", ex.Message));
                            }
                            bulk.Close();
                        }
                    }
                    cn.Close();
                }
                // Clear removes the rows but keeps the columns; callers still replace the table
                // with a fresh schema afterwards.
                dt.Clear();
                // The returned string is always empty; failures arrive only as exceptions.
                return string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertBulk: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Saves per-concept taxes by bulk copy like GuardaImpuestosDeLosProductos(dt, buffer), but
        /// it does not look up stored taxes, so every Traslado and Retencion of a matched concept
        /// becomes a new row. Each invoice runs in its own try block, so a failure is reported on
        /// that row and the loop moves on. maxImport is the number of processed invoices per bulk
        /// write.
        /// </summary>
        public void GuardaImpuestosPorConcepto(DataTable dt, int maxImport)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING" });
                var dalMaestra = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
                var headerTableName = dalMaestra.GetHeaderTableName(BookName);
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // Same counters and batch state as the buffered overload: count starts at 1,
                    // and nextFolio plus tempFolioCount give each row's Num_Doc.
                    int count = 1;
                    string tableName = dalMaestra.GetHeaderTableName("gComprobanteSATENC");
                    string detTable = dalMaestra.GetDetailTableName("gComprobanteSATENC");
                    var BAL = new CLS_gMaestraSAT_BAL();
                    CLS_gMaestraSAT_DAL DAL = new CLS_gMaestraSAT_DAL();
                    LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book BOOK_BAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                    CLS_BookInfo bookInfo = BOOK_BAL.GetBook(BookName);
                    DataTable dtTable = BAL.GetTableSchema(BookName, "1");
                    var nextFolio = DAL.GetFolioOnly(BookName);
                    int tempFolioCount = 0;
                    var totalBuffer = maxImport;
                    for (var j = 0; j < dt.Rows.Count; j++)
                    {
                        // Collects this invoice's status text. It becomes OK when nothing else was
                        // written to it, and the exception message is appended on failure.
                        string log = string.Empty;
                        try
                        {
                            var dr = dt.Rows[j];
                            string uid = dr["uuid"].ToString().Trim();
                            int IdgMaestraSAT = Convert.ToInt32(dr["NUM_DOC"]);
                            string query = string.Format("select {0} from {1} where {2} = '{3}' and num_doc > 0", "XmlSAT", "gMaestraSAT", "UUIDSAT", SqlText(uid));
                            object XmlSAT = SqlHelper.ExecuteScalar(query, ConnectionString);
                            string xml = "";
                            if (XmlSAT != null)
                                xml = XmlSAT.ToString().Trim();
                            // A missing XML is reported on the row as XML no encontrado and
                            // skipped. Such rows get no PROGRESS event and do not advance count.
                            if (string.IsNullOrEmpty(xml))
                            {
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo
                                {
                                    StepCustom = "UPDATEROW",
                                    BoolValue = true,
                                    Obj = dr,
                                    MssgGral = string.Format("XML no encontrado")
                                });
                                continue;
                            }

                            Comprobante comprobante = Comprobante.Deserialize(xml);
                            // An unreadable XML is reported the same way with its own message.
                            if (comprobante == null)
                            {
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo
                                {
                                    StepCustom = "UPDATEROW",
                                    BoolValue = true,
                                    Obj = dr,
                                    MssgGral = string.Format("No se logro leer el XML")
                                });
                                continue;
                            }

                            if (comprobante.Conceptos != null && comprobante.Conceptos.Count > 0)
                            {
                                foreach (ComprobanteConcepto item in comprobante.Conceptos)
                                {
                                    if (item.Impuestos == null)
                                        continue;
                                    else
                                    {
                                        if (item.Impuestos.Traslados == null && item.Impuestos.Retenciones == null)
                                            continue;
                                        if ((item.Impuestos.Traslados?.Count ?? 0) <= 0 && (item.Impuestos.Retenciones?.Count ?? 0) <= 0)
                                            continue;
                                    }
                                    // Same exact-match lookup of the detail row as in the buffered
                                    // overload: invoice link, noIdentificacion, Descripcion,
                                    // Cantidad and Importe.
                                    query = string.Format("select Det.iddet " +
                                                         "from {0} Det " +
                                                         "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                         "where Enc.{2} = {3} and Det.{4} = '{5}' and Det.{6} = '{7}' and Det.{8} = {9} and Det.{10} = {11} " +
                                                         "and enc.num_doc > 0",
                                                        detTable, tableName,
                                                        "IdgMaestraSAT", IdgMaestraSAT,
                                                        "noIdentificacion", SqlText(item.NoIdentificacion), "Descripcion", SqlText(item.Descripcion),
                                                        "Cantidad", item.Cantidad, "Importe", item.Importe);
                                    object IDDET = SqlHelper.ExecuteScalar(query, ConnectionString);

                                    int IdDet = 0;
                                    if (IDDET != null)
                                        IdDet = Convert.ToInt32(IDDET);
                                    // A concept with no matching detail is skipped silently; the
                                    // invoice can still end with OK.
                                    if (IdDet <= 0)
                                        continue;

                                    if (item.Impuestos.Traslados != null && item.Impuestos.Traslados.Count > 0)
                                    {
                                        int count1 = 0;
                                        if (count1 == item.Impuestos.Traslados.Count)
                                        {
                                            if (!log.Contains("Impuestos Traslado Importados"))
                                                log += ("Impuestos Traslado Importados" + ",");

                                        }
                                        else
                                        {
                                            // Each Traslado is added as its own row with the next
                                            // folio of the batch, even when an equal tax is
                                            // already stored for the detail.
                                            foreach (ComprobanteConceptoImpuestosTraslado Traslado in item.Impuestos.Traslados)
                                            {
                                                DataRow newRow = dtTable.NewRow();
                                                newRow["CVE_BLOQ"] = bookInfo.Id;
                                                newRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                                newRow["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                                newRow["NUMDOCPADRE"] = 0;
                                                newRow["BLQPADRE"] = 0;
                                                newRow["CONT_ENC"] = 1;
                                                newRow["Num_Doc"] = nextFolio + tempFolioCount;
                                                newRow["Base"] = Traslado.Base;
                                                newRow["IdDetalle"] = IdDet;
                                                newRow["Importe"] = Traslado.Importe;
                                                newRow["Impuesto"] = Traslado.Impuesto.ToString();
                                                newRow["TasaOCuota"] = Traslado.TasaOCuota;
                                                newRow["Tipo"] = "Traslado";
                                                newRow["TipoFactor"] = Traslado.TipoFactor.ToString();
                                                dtTable.Rows.Add(newRow);
                                                tempFolioCount += 1;
                                            }
                                        }

                                    }
                                    if (item.Impuestos.Retenciones != null && item.Impuestos.Retenciones.Count > 0)
                                    {
                                        int count2 = 0;
                                        if (count2 == item.Impuestos.Retenciones.Count)
                                        {
                                            if (!log.Contains("Impuestos Retenidos Importados"))
                                                log += ("Impuestos Retenidos Importados" + ",");
                                        }
                                        else
                                        {
                                            // Retenciones are added the same way with Tipo set to
                                            // Retencion, sharing the batch's folio sequence.
                                            foreach (ComprobanteConceptoImpuestosRetencion Retencion in item.Impuestos.Retenciones)
                                            {
                                                DataRow newRow = dtTable.NewRow();
                                                newRow["CVE_BLOQ"] = bookInfo.Id;
                                                newRow["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                                                newRow["USUARIO"] = GLOBAL.gUsuario.Iniciales;
                                                newRow["NUMDOCPADRE"] = 0;
                                                newRow["BLQPADRE"] = 0;
                                                newRow["CONT_ENC"] = 1;
                                                newRow["Num_Doc"] = nextFolio + tempFolioCount;
                                                newRow["Base"] = Retencion.Base;
                                                newRow["IdDetalle"] = IdDet;
                                                newRow["Importe"] = Retencion.Importe;
                                                newRow["Impuesto"] = Retencion.Impuesto.ToString();
                                                newRow["TasaOCuota"] = Retencion.TasaOCuota;
                                                newRow["Tipo"] = "Retencion";
                                                newRow["TipoFactor"] = Retencion.TipoFactor.ToString();
                                                dtTable.Rows.Add(newRow);
                                                tempFolioCount += 1;
                                            }
                                        }
                                    }
                                }
                                // Same batch test and folio accounting as the buffered overload,
                                // and likewise not reached by invoices without concepts.
                                if (count == totalBuffer || dt.Rows.Count == j + 1)
                                {
                                    nextFolio = tempFolioCount;
                                    DAL.GetFolio(BookName, nextFolio);
                                    nextFolio = DAL.GetFolioOnly(BookName);

                                    CallBack.FireEvent(new CLS_BackgroundResponseInfo
                                    {
                                        StepCustom = "SHOWSPLASH",
                                        MssgGral = "Por favor espere...",
                                        MssgDet = string.Format("Guardando Pagos")
                                    });
                                    InsertBulk(dtTable, headerTableName);
                                    dtTable = BAL.GetTableSchema(BookName, "1");
                                    tempFolioCount = 0;
                                    count = 0;
                                }

                            }
                            count += 1;
                            // An invoice that raised nothing reports OK in the MssgGral of its
                            // UPDATEROW.
                            if (string.IsNullOrWhiteSpace(log))
                                log = "OK";

                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "UPDATEROW",
                                BoolValue = true,
                                Obj = dr,
                                MssgGral = log
                            });
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "PROGRESS",
                                IntValue = j
                            });
                        }
                        catch (Exception ex1)
                        {
                            // The failing invoice is reported with Obj null, so the listener gets
                            // the message without the source row. Rows already added to dtTable
                            // for that invoice, with their folios, stay in the batch and are saved
                            // with it.
                            log += ex1.Message;
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "UPDATEROW",
                                BoolValue = true,
                                Obj = null,
                                MssgGral = log
                            });
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "PROGRESS",
                                IntValue = j
                            });
                        }
                    }
                    // Rows left from invoices after the last flush are saved here.
                    if (dtTable.Rows.Count > 0)
                    {
                        // Leftover folios are counted in with GetFolio before the final write, as
                        // in the buffered overload.
                        DAL.GetFolio(BookName, tempFolioCount);
                        InsertBulk(dtTable, headerTableName);
                    }
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                // Only failures outside the per-invoice try land here, such as the schema and
                // folio setup or the closing write.
                CLS_FileAccess.WriteTextFile("Jalmeria.txt", e.Message);
                if (CallBack.CancellationPending)
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CANCELLED" });
                else
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", StrValue = string.Format("ProcessData: {0}", e.Message) });
            }
            finally
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDELOADING" });
            }
        }
        /// <summary>
        /// Builds the invoice listing with optional filters. Origin is always applied; UUIDs only
        /// when not blank, Year only above 0, Month only above 0. PAGO invoices are not excluded
        /// here. With Year 0, Month 0 and UUIDs "a, b" the filter is OrigenSAT = origin AND UUIDSAT
        /// in ('a','b').
        /// </summary>
        public DataTable ObtenerXMLS(int Year, int Month, string Origin, string UUIDs)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                // Mensaje comes back as an all-NULL nvarchar(max) column, giving every row an
                // empty text column.
                query.Append(string.Format("SELECT {0},{1} as UUID, CAST(NULL AS NVARCHAR(MAX)) AS Mensaje ", "Num_doc", "UUIDSAT"));
                query.Append(string.Format("FROM {0} ", new CLS_gMaestraSAT_DAL().BookName));
                query.Append(string.Format("WHERE {0} = '{1}' ",
                    "OrigenSAT", SqlText(Origin)));
                // IsNullOrWhiteSpace lets null, empty and blank UUID lists skip the IN filter, so
                // SqlTextList never sees null here.
                if (!string.IsNullOrWhiteSpace(UUIDs))
                    query.Append(string.Format("AND {0} in ({1}) ", "UUIDSAT", SqlTextList(UUIDs)));
                if (Year > 0)
                    query.Append(string.Format("AND {0} = {1} ", "AnioSAT", Year));
                // A Month above 12 throws in GetMonth, and the error comes back with both the
                // GetXML and GetMonth prefixes.
                if (Month > 0)
                    query.Append(string.Format("AND {0} = '{1}' ", "MesSAT", GetMonth(Month)));
                return SqlHelper.ExecuteDatatable(query.ToString(), ConnectionString, 999);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetXML: {0}", e.Message));
            }
        }

        /// <summary>
        /// Fills IDDETALLE of this book's rows that still hold 0, taking IDDET from the detail row
        /// with the same CLAVEGUIDDET. It runs on the caller's transaction, so commit and rollback
        /// stay with the caller. The table name is the HeaderTableName resolved in the constructor.
        /// </summary>
        public void UpdateIdDetalle(string comprobanteDetTableName, ref SqlTransaction transacConnection)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("UPDATE P SET P.IDDETALLE = C.IDDET FROM " + HeaderTableName + " P");
                // COLLATE DATABASE_DEFAULT on both sides lets the two CLAVEGUIDDET columns be
                // compared even when their tables use different collations, which would otherwise
                // raise a collation conflict error.
                query.AppendLine("INNER JOIN " + comprobanteDetTableName + " C ON P.CLAVEGUIDDET COLLATE DATABASE_DEFAULT =  C.CLAVEGUIDDET COLLATE DATABASE_DEFAULT");
                // Rows already linked are left as they are, so the update can be run again without
                // changing them.
                query.AppendLine("WHERE  P.IDDETALLE = 0");
                query.AppendLine("");

                SqlHelper.ExecuteDatatable(query.ToString(), transacConnection);
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_ImpuestoProductoDAL.UpdateIdDetalle: " + ex.Message);
            }
        }

        /// <summary>
        /// Lists Num_doc and uuid for the given comma-separated UUIDs, with no origin, date or type
        /// filter.
        /// </summary>
        public DataTable GetXmlsUuid(string UUIDs)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.Append(string.Format("SELECT {0},{1} as uuid ", "Num_doc", "UUIDSAT"));
                query.Append(string.Format("FROM {0} ", new CLS_gMaestraSAT_DAL().BookName));
                // A null UUIDs string throws inside SqlTextList and comes back prefixed with
                // GetXML.
                query.Append(string.Format("where {0} in ({1}) ", "UUIDSAT", SqlTextList(UUIDs)));
                return SqlHelper.ExecuteDatatable(query.ToString(), ConnectionString, 999);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetXML: {0}", e.Message));
            }
        }

        /// <summary>
        /// Same rebuild as GuardaImpuestosDeLosProductos(dt), but in batches of 1000 invoices and
        /// reporting through the callback parameter instead of the CallBack field. It sends only
        /// SHOWLOADING and PROGRESS events. On error it writes the message to a text file and
        /// throws a new exception carrying message and stack trace, instead of firing ERROR or
        /// CANCELLED.
        /// </summary>
        public void ImpuestosDeLosProductosBradevik(int Total, DataTable dt, CLS_BackgroundCallBack callback)
        {
            try
            {
                var headerTableName = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // With 1000 the first run holds rows 0 to 999 and later runs hold 999 rows
                    // each, following the same reset-to-0-then-add-1 pattern as the 500-row
                    // overload.
                    var buffer = 1000;
                    var cont = 0;
                    StringBuilder scriptImp = new StringBuilder();
                    StringBuilder scriptTraslado = new StringBuilder();
                    StringBuilder scriptRetenidos = new StringBuilder();
                    StringBuilder deleteImp = new StringBuilder();
                    StringBuilder deleteTraslado = new StringBuilder();
                    StringBuilder deleteRetenidos = new StringBuilder();
                    // Each row of dt reaches the batch test below, with or without usable XML.
                    for (var j = 0; j < dt.Rows.Count; j++)
                    {
                        var dr = dt.Rows[j];
                        string uid = dr["uuid"].ToString().Trim();
                        int IdgMaestraSAT = Convert.ToInt32(dr["NUM_DOC"]);
                        string query = string.Format("select {0} from {1} where {2} = '{3}' and num_doc > 0", "XmlSAT", "gMaestraSAT", "UUIDSAT", SqlText(uid));
                        object XmlSAT = SqlHelper.ExecuteScalar(query, ConnectionString, 999);
                        string xml = "";
                        if (XmlSAT != null)
                            xml = XmlSAT.ToString().Trim();
                        Comprobante comprobante = null;
                        if (!string.IsNullOrEmpty(xml))
                            comprobante = Comprobante.Deserialize(xml);
                        // Only invoices with a readable XML and at least one concept add
                        // statements; the others still count toward the batch.
                        if (comprobante != null && comprobante.Conceptos != null && comprobante.Conceptos.Count > 0)
                        {
                            var headerTableName1 = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName("gComprobanteSATENC");
                            var detailTableName1 = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetDetailTableName("gComprobanteSATENC");
                            query = string.Format("select Det.iddet " +
                                                     "from {0} Det " +
                                                     "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                     "where enc.num_doc > 0 and {2} = {3}",
                                                    detailTableName1,
                                                    headerTableName1,
                                                    "IdgMaestraSAT",
                                                    IdgMaestraSAT);
                            DataTable dtIMPDET = SqlHelper.ExecuteDatatable(query, ConnectionString, 999);

                            // index stays aligned with dtIMPDET's rows through the three tax-less
                            // skips, which advance it before continuing.
                            int index = 0;
                            foreach (ComprobanteConcepto item in comprobante.Conceptos)
                            {
                                if (item.Impuestos == null)
                                {
                                    index += 1;
                                    continue;
                                }

                                else
                                {
                                    if (item.Impuestos.Traslados == null && item.Impuestos.Retenciones == null)
                                    {
                                        index += 1;
                                        continue;
                                    }

                                    if ((item.Impuestos.Traslados?.Count ?? 0) <= 0 && (item.Impuestos.Retenciones?.Count ?? 0) <= 0)
                                    {
                                        index += 1;
                                        continue;
                                    }
                                }
                                // Filters only on IdgMaestraSAT, so several rows make the
                                // concept's position in dtIMPDET choose the detail id, as in the
                                // 500-row overload.
                                query = string.Format("select Det.iddet " +
                                                     "from {0} Det " +
                                                     "left outer join {1} Enc on (Enc.Num_Doc = Det.Num_doc) " +
                                                     "where Enc.{2} = {3} " +
                                                    "and enc.num_doc > 0",
                                                    detailTableName1,
                                                      headerTableName1,
                                                    "IdgMaestraSAT", IdgMaestraSAT,
                                                    "noIdentificacion", item.NoIdentificacion, "Descripcion", item.Descripcion);

                                DataTable dtIMPDET1 = SqlHelper.ExecuteDatatable(query, ConnectionString, 999);
                                int IdDet = 0;

                                // One row gives IdDet directly; several rows take dtIMPDET at
                                // index, and an index past the last row throws into the catch
                                // below.
                                if (dtIMPDET1 != null && dtIMPDET1.Rows.Count > 0)
                                {
                                    if (dtIMPDET1.Rows.Count > 1)
                                    {
                                        if (dtIMPDET != null && dtIMPDET.Rows.Count > 0)
                                            IdDet = Convert.ToInt32(dtIMPDET.Rows[index][0]);
                                        else
                                            IdDet = Convert.ToInt32(dtIMPDET1.Rows[0][0]);
                                    }
                                    else
                                    {
                                        IdDet = Convert.ToInt32(dtIMPDET1.Rows[0][0]);
                                    }
                                }
                                if (IdDet <= 0)
                                    continue;

                                // Merges equal taxes of this concept by summing Importe before any
                                // SQL is written.
                                List<CLS_ImpuestoProductoInfo> impuestoProductoInfos = new List<CLS_ImpuestoProductoInfo>();
                                if (item.Impuestos.Traslados != null && item.Impuestos.Traslados.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosTraslado Traslado in item.Impuestos.Traslados)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet && String.Compare(x.Impuesto, Traslado.Impuesto.ToString(), true) == 0 && x.TasaOCuota == Traslado.TasaOCuota && String.Compare(x.Tipo, "Traslado", true) == 0 && String.Compare(x.TipoFactor, Traslado.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(new CLS_ImpuestoProductoInfo { Base = Traslado.Base, IdDetalle = IdDet, Importe = Traslado.Importe, Impuesto = Traslado.Impuesto.ToString(), TasaOCuota = Traslado.TasaOCuota, Tipo = "Traslado", TipoFactor = Traslado.TipoFactor.ToString() });
                                        else
                                            impuestoProduct.Importe += Traslado.Importe;
                                    }
                                }
                                if (item.Impuestos.Retenciones != null && item.Impuestos.Retenciones.Count > 0)
                                {
                                    foreach (ComprobanteConceptoImpuestosRetencion Retencion in item.Impuestos.Retenciones)
                                    {
                                        CLS_ImpuestoProductoInfo impuestoProduct = impuestoProductoInfos.Find(x => x.IdDetalle == IdDet && String.Compare(x.Impuesto, Retencion.Impuesto.ToString(), true) == 0 && x.TasaOCuota == Retencion.TasaOCuota && String.Compare(x.Tipo, "Retencion", true) == 0 && String.Compare(x.TipoFactor, Retencion.TipoFactor.ToString(), true) == 0);
                                        if (impuestoProduct == null)
                                            impuestoProductoInfos.Add(new CLS_ImpuestoProductoInfo { Base = Retencion.Base, IdDetalle = IdDet, Importe = Retencion.Importe, Impuesto = Retencion.Impuesto.ToString(), TasaOCuota = Retencion.TasaOCuota, Tipo = "Retencion", TipoFactor = Retencion.TipoFactor.ToString() });
                                        else
                                            impuestoProduct.Importe += Retencion.Importe;
                                    }
                                }
                                // Deletes of the detail's stored taxes are queued separately and
                                // run before these inserts.
                                if (impuestoProductoInfos.Count > 0)
                                {
                                    foreach (CLS_ImpuestoProductoInfo impuestoProducto in impuestoProductoInfos)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine(string.Format(" delete {0} where IdDetalle = {1}", headerTableName, impuestoProducto.IdDetalle));
                                        deleteImp.AppendLine(sb.ToString());
                                    }
                                    foreach (CLS_ImpuestoProductoInfo impuestoProducto in impuestoProductoInfos)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        // The guard includes TasaOCuota, so entries that differ
                                        // only in rate are both inserted.
                                        sb.AppendLine(string.Format("if not exists(select num_doc from {0} where IdDetalle = {1} and Tipo = '{2}' and Impuesto = '{3}' and TipoFactor = '{4}' and TasaOCuota = {5})",
                                            headerTableName, impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor), impuestoProducto.TasaOCuota));
                                        sb.AppendLine("begin");
                                        sb.AppendLine(string.Format("   insert into {0}({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
                                            headerTableName, "Num_Doc", "IdDetalle", "Tipo", "Impuesto", "TipoFactor", "TasaOCuota", "Base", "Importe"));

                                        sb.AppendLine(string.Format("   values(@NextFolio, {0}, '{1}', '{2}', '{3}', {4}, {5}, {6});",
                                            impuestoProducto.IdDetalle, SqlText(impuestoProducto.Tipo), SqlText(impuestoProducto.Impuesto), SqlText(impuestoProducto.TipoFactor),
                                            impuestoProducto.TasaOCuota, impuestoProducto.Base, impuestoProducto.Importe));
                                        sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                        sb.AppendLine("end");
                                        scriptImp.AppendLine(sb.ToString());
                                    }
                                }
                                index += 1;
                            }
                            // Invoice-level deletes for this invoice are queued ahead of its
                            // transferred and withheld inserts, in their own builders.
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendLine(string.Format(" delete Aud_ImpuestosTraslados where IdComprobante = {0} ", Convert.ToInt32(IdgMaestraSAT)));
                            deleteTraslado.AppendLine(sb1.ToString());
                            StringBuilder sb2 = new StringBuilder();
                            sb2.AppendLine(string.Format(" delete Aud_ImpuestosRetenciones where IdComprobante = {0} ", Convert.ToInt32(IdgMaestraSAT)));
                            deleteRetenidos.AppendLine(sb2.ToString());
                            // The switch maps tax codes to names as in the 500-row overload;
                            // unknown codes leave the name empty.
                            if (comprobante.Impuestos != null && comprobante.Impuestos.Traslados != null)
                            foreach (var imp in comprobante.Impuestos.Traslados)
                            {
                                StringBuilder sb = new StringBuilder();
                                string nombre = "";
                                switch (imp.Impuesto)
                                {
                                    case "1":
                                    case "001":
                                        nombre = "ISR";
                                        break;
                                    case "2":
                                    case "002":
                                        nombre = "IVA";
                                        break;
                                    case "003":
                                        nombre = "IEPS";
                                        break;
                                }

                                sb.AppendLine("insert into Aud_ImpuestosTraslados(NUM_DOC, USUARIO, impuesto, tipoFactor, IdComprobante, tasa, importe)");
                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}', '{4}','{5}')",
                                    GLOBAL.gUsuario.Login, nombre, SqlText(imp.TipoFactor.ToString()), IdgMaestraSAT, imp.TasaOCuota, imp.Importe
                                    ));
                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                scriptTraslado.AppendLine(sb.ToString());
                            }

                            if (comprobante.Impuestos != null && comprobante.Impuestos.Retenciones != null)
                            foreach (var imp in comprobante.Impuestos.Retenciones)
                            {
                                StringBuilder sb = new StringBuilder();
                                string nombre = "";
                                switch (imp.Impuesto)
                                {
                                    case "1":
                                    case "001":
                                        nombre = "ISR";
                                        break;
                                    case "2":
                                    case "002":
                                        nombre = "IVA";
                                        break;
                                    case "003":
                                        nombre = "IEPS";
                                        break;
                                }
                                sb.AppendLine("insert into Aud_ImpuestosRetenciones(NUM_DOC, USUARIO, impuesto, IdComprobante,  importe)");
                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}')",
                                    GLOBAL.gUsuario.Login, nombre.ToString(), IdgMaestraSAT, imp.Importe
                                    ));
                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                scriptRetenidos.AppendLine(sb.ToString());
                            }
                            // Local taxes are read from the implocal:ImpuestosLocales element
                            // exactly as in the 500-row overload; a null Complemento throws here.
                            foreach (XmlElement elem in comprobante.Complemento.Any)
                            {
                                if (elem.Name == "implocal:ImpuestosLocales")
                                {
                                    if (elem.GetElementsByTagName("implocal:TrasladosLocales").Count > 0)
                                    {
                                        for (int i = 0; i < elem.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                                        {
                                            XmlNode RetencionLocal = elem.GetElementsByTagName("implocal:TrasladosLocales").Item(i);
                                            XmlTextReader reader = new XmlTextReader(RetencionLocal.OuterXml,
                                                             XmlNodeType.Element, null);
                                            DataSet ds = new DataSet();
                                            ds.ReadXml(reader);
                                            var tablaTraslados = ds.Tables[0];
                                            foreach (DataRow drsall in tablaTraslados.Rows)
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("insert into Aud_ImpuestosTraslados(NUM_DOC, USUARIO, impuesto, tipoFactor, IdComprobante, tasa, importe)");
                                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}', '{3}', '{4}','{5}')",
                                                    GLOBAL.gUsuario.Login, SqlText(drsall["ImpLocTrasladado"].ToString()), "", IdgMaestraSAT, Convert.ToDecimal(drsall["TasadeTraslado"].ToString()), Convert.ToDecimal(drsall["Importe"].ToString())
                                                    ));
                                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                                scriptTraslado.AppendLine(sb.ToString());
                                            }

                                        }
                                    }
                                    if (elem.GetElementsByTagName("implocal:RetencionesLocales").Count > 0)
                                    {
                                        for (int i = 0; i < elem.GetElementsByTagName("implocal:RetencionesLocales").Count; i++)
                                        {
                                            XmlNode RetencionLocal = elem.GetElementsByTagName("implocal:RetencionesLocales").Item(i);
                                            XmlTextReader reader = new XmlTextReader(RetencionLocal.OuterXml,
                                                             XmlNodeType.Element, null);
                                            DataSet ds = new DataSet();
                                            ds.ReadXml(reader);
                                            var tablaRetenciones = ds.Tables[0];
                                            foreach (DataRow drsall1 in tablaRetenciones.Rows)
                                            {
                                                StringBuilder sb = new StringBuilder();
                                                sb.AppendLine("insert into Aud_ImpuestosRetenciones(NUM_DOC, USUARIO, impuesto, IdComprobante,  importe)");
                                                sb.AppendLine(string.Format(" values(@NextFolio,'{0}', '{1}', '{2}','{3}')",
                                                    GLOBAL.gUsuario.Login, SqlText(drsall1["ImpLocRetenido"].ToString()), IdgMaestraSAT, Convert.ToDecimal(drsall1["Importe"].ToString())
                                                    ));
                                                sb.AppendLine("   set @NextFolio = @NextFolio + 1;");
                                                scriptRetenidos.AppendLine(sb.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Each run is announced with SHOWLOADING and a message; this method sends
                        // no HIDELOADING afterwards.
                        if (cont == buffer - 1 || j == dt.Rows.Count - 1)
                        {
                            callback.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "SHOWLOADING",
                                MssgGral = "Espere un momento",
                                MssgDet = "Procesando actualización..."
                            });
                            // The same six calls in the same order, each in its own transaction,
                            // so later failures leave earlier calls committed.
                            EjecutaInserciones(deleteImp);
                            EjecutaInserciones(scriptImp);
                            EjecutaInserciones(deleteTraslado);
                            EjecutaInserciones(deleteRetenidos);
                            EjecutaInserciones(scriptTraslado);
                            EjecutaInserciones(scriptRetenidos);
                            scriptImp = new StringBuilder();
                            deleteImp = new StringBuilder();
                            cont = 0;
                        }
                        cont += 1;
                        // PROGRESS carries the zero-based row j plus Total as text, so the
                        // listener can show j against a total the caller supplies.
                        callback.FireEvent(new CLS_BackgroundResponseInfo
                        {
                            StepCustom = "PROGRESS",
                            IntValue = j,
                            StrValue = Total.ToString()
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The text file is written before the rethrow. The new exception joins the
                // original message and stack trace into its message and drops the inner exception.
                CLS_FileAccess.WriteTextFile("Jalmeria.txt", e.Message);
                throw new Exception(string.Format("ImpuestosDeLosProductosGalrero:{0}Detalle:{1}", e.Message, e.StackTrace));
            }
        }
    }


}
