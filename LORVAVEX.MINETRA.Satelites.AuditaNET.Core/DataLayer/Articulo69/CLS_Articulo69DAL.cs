/*
 * Reads and maintains the RFCArticulo69 book, and loads the downloadable 69 and 69B lists into
 * staging tables. Query methods look up each physical table through
 * CLS_MAESTRA.GetHeaderTableName, build multi-statement T-SQL batches that fill temporary tables,
 * and run them through SqlHelper. Deletes negate NUM_DOC instead of removing rows, so queries that
 * filter num_doc>0 skip them. The list load runs in a fixed order on one instance:
 * LoadBlacklistIndividual creates tables, shapes Dt_Totales and Dt_Pruebas, downloads, archives
 * and stages every CSV, and then merges them with a resource script. EnviarResultadosDescargas
 * later reads those tables and ConfigLN to mail a summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.PROCNASA.BusinessLayer;   
using System.Collections;
using DevExpress.XtraSplashScreen;
using System.Net;
using Ionic.Zip;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Articulo69
{
    #region CLS_Articulo69DAL

    /// <summary>
    /// Most methods store the table they look up in the shared HeaderTableName field before using
    /// it, so after any call that field holds the last table looked up, not a fixed value. The
    /// list-loading methods also keep running totals in Dt_Totales, Dt_Pruebas and Totales69 across
    /// calls on the same instance.
    /// </summary>
    public class CLS_Articulo69DAL
    {
        #region CONST'RVRS

        /// <summary>
        /// Book key passed to CLS_MAESTRA.GetHeaderTableName by almost every method.
        /// ActualizacionNuevosEstatus uses it directly as a table name. Several list queries also
        /// read the table RFCArticulo69 by that literal name.
        /// </summary>
        public const string BookName = "RFCArticulo69";
        /// <summary>
        /// Used only by GetRelatedInvoicesCallBack, which looks up this book whenever
        /// CurrentArticle is anything other than OriginType.All.
        /// </summary>
        public const string BookName2 = "RFCArticulo69B";
        public const string BookNamegMaestra = "gMaestra";
        private DataTable Dt_TMP;
        /// <summary>
        /// Filled by LoadConfigLN, which runs on every DeleteAndDownloadFiles call.
        /// VerificarFechaActualizaionSAT and EnviarResultadosDescargas read it and do not load it
        /// themselves, so it is null until a download has run on this instance.
        /// </summary>
        private CLS_ConfigListasNegrasInfo ConfigLN;
        private SplashScreenManager splash;
        /// <summary>
        /// Connection used by nearly every query. GetRelatedInvoicesByRFC and the three
        /// Sucursales/ListaNegra readers take their connection from elsewhere.
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion
        #region FIELDS
        /// <summary>
        /// Overwritten by most public methods with the table they looked up. Callers must not rely
        /// on its value between calls.
        /// </summary>
        private string HeaderTableName = string.Empty;
        /// <summary>
        /// Set by GetRelatedinvoicesScript and GetRelatedInvoicesCallBack with the table of the
        /// gMaestra book, just before that table name is put into their SQL.
        /// </summary>
        private string HeaderTableNamegMaestra = string.Empty;
        DataTable dt_lista69b = new DataTable();
        /// <summary>
        /// Running sum of the rows staged by each ProcessFiles call on this instance. Nothing here
        /// resets it, so a second load adds to the first.
        /// </summary>
        int Totales69 = 0;
        /// <summary>
        /// Gets its columns from EstructuraResult69B. ProcessFiles adds one summary row per file,
        /// and EnviarResultadosDescargas renders those rows as the 69 and 69B tables.
        /// </summary>
        DataTable Dt_Totales = new DataTable();
        /// <summary>
        /// Gets its columns from EstructuraTablaPruebas. ProcessFiles adds one randomly sampled RFC
        /// per non-empty file, for the verification table in the summary mail.
        /// </summary>
        DataTable Dt_Pruebas = new DataTable();
        /// <summary>
        /// Text read from the 69B catalogue page by VerificarFechaActualizaionSAT. ProcessFiles
        /// copies it into FHA_CAMBIO_SAT of every staged 69B row, so it must be set before the
        /// files are processed.
        /// </summary>
        string FechaPublicacionSAT_69B = string.Empty;
        /// <summary>
        /// Same as FechaPublicacionSAT_69B, but for the 69 catalogue page and the 69 staging rows.
        /// </summary>
        string FechaPublicacionSAT_69 = string.Empty;
        string BookNameLista69B = "";
        /// <summary>
        /// Taken from the first line of each 69B file in ProcessFiles and written to
        /// FHA_CAMBIO_DOC. Each new 69B file overwrites it, so it holds the value from the file
        /// processed last.
        /// </summary>
        string FechaPublicacionDOC_69B = string.Empty;
        #region METHODS
        #region CONSTRUCTORS
        /// <summary>
        /// Copies the global system connection string only when it is non-empty. Otherwise
        /// ConnectionString stays null until a caller sets it.
        /// </summary>
        public CLS_Articulo69DAL()
        {
            if (!string.IsNullOrEmpty(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            }

        }
        /// <summary>
        /// Delegates to CLS_SupplierDAO. Any failure comes back as a plain Exception whose message
        /// carries this method's name.
        /// </summary>
        public List<CLS_SupplierInfo> GetSuppliers()
        {
            try
            {
                CLS_SupplierDAO oSupplierDAO = new CLS_SupplierDAO();
                return oSupplierDAO.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Articulo69DAL.GetSuppliers: {0}", ex.Message));
            }
        }
        #endregion


        #region Functions

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal; for example
        /// O'Neil becomes O''Neil. Null stays null, and string.Format puts an empty string in its
        /// place, which gives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a column name supplied by the caller in brackets so it can be placed in SQL as an
        /// identifier. For example, FechaInicial becomes [FechaInicial], and a]b becomes [a]]b].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            string value = (name ?? string.Empty).Trim();
            // A name that is already bracketed is unwrapped first, and its doubled ]] are turned
            // back into ]. This way [x] becomes [x] again and is not bracketed twice.
            if (value.Length > 1 && value.StartsWith("[") && value.EndsWith("]")) value = value.Substring(1, value.Length - 2).Replace("]]", "]");
            return "[" + value.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Rebuilds a comma-separated list from the caller as a SQL value list. Unquoted integers
        /// are written bare. Every other token is re-quoted with its inner quotes escaped, and an N
        /// prefix is kept. Example: 12, 'AB''C', N'x', foo gives 12,'AB''C',N'x','foo'. Null or
        /// empty input gives an empty string, and the callers then produce in ().
        /// </summary>
        private static string SqlValueList(string list)
        {
            if (list == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < list.Length)
            {
                char c = list[i];
                // Whitespace and commas between tokens are skipped, so a run of commas like a,,b
                // adds no empty values.
                if (char.IsWhiteSpace(c) || c == ',') { i++; continue; }
                bool unicode = false;
                // An N or n directly before a quote marks a Unicode literal. The cursor moves onto
                // the quote, so the quoted branch below reads the value.
                if ((c == 'N' || c == 'n') && i + 1 < list.Length && list[i + 1] == '\'') { unicode = true; i++; c = list[i]; }
                bool quoted = c == '\'';
                string value;
                if (quoted)
                {
                    StringBuilder v = new StringBuilder();
                    i++;
                    while (i < list.Length)
                    {
                        if (list[i] == '\'')
                        {
                            // Inside quotes, two quotes in a row stand for one literal quote. The
                            // scan jumps over both and keeps reading the same value.
                            if (i + 1 < list.Length && list[i + 1] == '\'') { v.Append('\''); i += 2; continue; }
                            // A single quote closes the value. Any characters after it and before
                            // the next comma are read as a separate, unquoted token on the next
                            // pass of the loop.
                            i++;
                            break;
                        }
                        v.Append(list[i]);
                        i++;
                    }
                    value = v.ToString();
                }
                else
                {
                    int start = i;
                    while (i < list.Length && list[i] != ',') i++;
                    // An unquoted token runs up to the next comma and is trimmed. Spaces inside it
                    // stay, so a b is one token.
                    value = list.Substring(start, i - start).Trim();
                }
                if (sb.Length > 0) sb.Append(',');
                long number;
                // Only unquoted tokens that parse as integers are written bare, in invariant
                // culture. So 007 becomes 7, while '007' stays quoted as '007'.
                if (!quoted && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    sb.Append(number.ToString(CultureInfo.InvariantCulture));
                else
                    sb.Append(unicode ? "N'" : "'").Append(EscapeSql(value)).Append('\'');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs the invoice script for every RFC in the book. Before running it, the script goes to
        /// the user log and, through CLS_FileAccess.WriteTextFile, to Consulta2.txt.
        /// </summary>
        public DataTable GetRelatedInvoices()
        {
            try
            {
                string sqlCommand = GetRelatedinvoicesScript("");
                WriteToBitacora(sqlCommand);
                CLS_FileAccess.WriteTextFile("Consulta2.txt", sqlCommand);
                return SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);  
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Articulo69DAL.GetRelatedInvoices: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same script, limited to one RFC. It runs on the global system connection, while the book
        /// tables were looked up with ConnectionString. The two match when the constructor copied
        /// the global value and nobody changed the property.
        /// </summary>
        public DataTable GetRelatedInvoicesByRFC(string RFC)
        {
            try
            {
                string sqlCommand = GetRelatedinvoicesScript(RFC);
                return SqlHelper.ExecuteDatatable(sqlCommand.ToString(), LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 999);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Articulo69DAL.GetRelatedInvoicesByRFC: {0}", ex.Message));
            }

        }
        /// <summary>
        /// Builds, but does not run, a batch that lists every invoice related to the RFCs in the
        /// book. Invoices come from gMaestraSAT and from the table of the gMaestra book, and
        /// invoices found in both are merged by UUID. With a non-empty RFC, only that RFC is
        /// included. As a side effect, the method updates HeaderTableName and
        /// HeaderTableNamegMaestra.
        /// </summary>
        public string GetRelatedinvoicesScript(string RFC)
        {
            CLS_MAESTRA oMAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
            HeaderTableName = oMAESTRA.GetHeaderTableName(BookName);
            HeaderTableNamegMaestra = oMAESTRA.GetHeaderTableName(BookNamegMaestra);

            // Only the gMaestra table is checked here. If it is missing, the method throws before
            // any SQL is built.
            if (string.IsNullOrEmpty(HeaderTableNamegMaestra)) throw new Exception(string.Format("No encontré la tabla del book [{0}]", BookNamegMaestra));

            // The RFC goes into a quoted literal after its quotes are escaped. An empty or null
            // RFC adds no filter at all.
            string SQLConditionRFC = !string.IsNullOrEmpty(RFC) ? string.Format("and rfc = '{0}'", EscapeSql(RFC)) : "";

            StringBuilder sqlCommand = new StringBuilder();
            sqlCommand.AppendLine("--Paso 1.Poner en tablas temporales a todos los rfcs encotrados en el artículo 69");
            // Suppliers and clients are kept apart because they join to different sides of the
            // invoice: the issuer RFC for Proveedores and the receiver RFC for Clientes.
            sqlCommand.AppendLine(string.Format("select distinct rfc into #rfcsproveedores from {0} where num_doc>0 and Origen = 'Proveedores' {1}", HeaderTableName, SQLConditionRFC));
            sqlCommand.AppendLine(string.Format("select distinct rfc into #rfcsclientes from {0} where num_doc>0 and Origen = 'Clientes' {1}", HeaderTableName, SQLConditionRFC));
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 2.Poner en una tabla temporal los num_docs de las facturas de auditanet relacionadas a los rfcs encontrados");
            // Step 2 collects NUM_DOC values, not whole rows. Step 4 joins back to gMaestraSAT by
            // NUM_DOC to fetch the full columns.
            sqlCommand.AppendLine("select r.RFC, GMS.NUM_DOC into #fact_auditanet from #rfcsproveedores r inner join gMaestraSAT GMS on r.RFC = GMS.RFCEmisorSAT where GMS.NUM_DOC>0 and GMS.OrigenSAT='Proveedores'");
            sqlCommand.AppendLine("insert into #fact_auditanet select r.RFC, GMS.NUM_DOC from #rfcsclientes r inner join gMaestraSAT GMS on r.RFC = GMS.RFCReceptorSAT where GMS.NUM_DOC>0 and GMS.OrigenSAT='Clientes'");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 3.Poner en una tabla temporal los num_docs de las facturas de guardata relacionadas a los rfcs encontrados");
            // @gMaestra is a text token and not a SQL variable. The final Replace swaps it for the
            // gMaestra table name before the batch is returned.
            sqlCommand.AppendLine("select r.RFC, GM.NUM_DOC into #fact_guardata from #rfcsproveedores r inner join @gMaestra GM on r.RFC = GM.RFCEmisor where GM.NUM_DOC>0 and GM.Origen='Proveedores'");
            sqlCommand.AppendLine("insert into #fact_guardata select r.RFC, GM.NUM_DOC from #rfcsclientes r inner join @gMaestra GM on r.RFC = GM.RFCReceptor where GM.NUM_DOC>0 and GM.Origen='Clientes'");
            sqlCommand.AppendLine("");
            sqlCommand.AppendLine("--Paso 4.Guardar en una tabla temporal todos los datos de las facturas encontradas en auditanet");
            sqlCommand.AppendLine("select cast((1) as bit) as IsAuditaNet, cast((0) as bit) as IsGuardata, GMS.NUM_DOC, SerieSAT, FolioSAT, FechaFacturacionSAT, FechaTimbradoSAT, case OrigenSAT when 'Proveedores' then RFCEmisorSAT else RFCReceptorSAT end as RFC, case OrigenSAT when 'Proveedores' then RazonSocialEmisorSAT else RazonSocialReceptorSAT end as RazonSocialEmisorSAT,UUIDSAT,DescuentoSAT,");
            // TotalSAT is in MXN and signed. Ingreso stays positive and every other type is
            // negated. A rate is applied unless the currency is MXN or the rate is null or 0.
            // Example: ingreso of 100 USD at 17.5 gives 1750, and a non-ingreso of 100 MXN gives
            // -100.
            sqlCommand.AppendLine("case when TipoComprobanteSAT = 'ingreso' then case when MonedaSAT = 'MXN' or isnull(TipoCambioSAT,0)= 0 then TotalSAT else TotalSAT* TipoCambioSAT end  else case when MonedaSAT = 'MXN'or isnull(TipoCambioSAT,0)= 0 then TotalSAT *-1 else TotalSAT* TipoCambioSAT *-1 end end as TotalSAT,");
            // Ingreso, pago and traslado get their own labels. Any other type, including
            // unexpected values, is labelled Nota de Crédito.
            sqlCommand.AppendLine("MonedaSAT,VersionSAT,FormaDePagoSAT,MetodoDePagoSAT, cast((0) as bit) as Marcar,OrigenSAT AS Origen, convert(bit, CanceladoSAT) as Cancelado, case when TipoComprobanteSAT='ingreso' then 'Factura' when TipoComprobanteSAT = 'pago' then 'Pago' when TipoComprobanteSAT = 'traslado' then 'Traslado' else  'Nota de Crédito' end as TipoComprobante");
            sqlCommand.AppendLine("into #auditanet");
            sqlCommand.AppendLine("from #fact_auditanet fa inner join gMaestraSAT GMS on fa.NUM_DOC = GMS.NUM_DOC");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 5.Guardar en una tabla temporal todos los datos de las facturas encontradas en guardata");
            // This select must keep the same number and order of columns as the one in step 4.
            // Step 6 copies g.* into #auditanet by position, so a column added or moved in only
            // one select shifts the data.
            sqlCommand.AppendLine("select cast((0) as bit) as IsAuditaNet, cast((1) as bit) as IsGuardata, GM.NUM_DOC, Serie as SerieSAT, Folio as FolioSAT, FechaFacturacion as FechaFacturacionSAT, FechaTimbrado as FechaTimbradoSAT, case Origen when 'Proveedores' then RFCEmisor else RFCReceptor end as RFC, case Origen when 'Proveedores' then RazonSocialEmisor else RazonSocialReceptor end as RazonSocialReceptorSAT,UUID as UUIDSAT, Descuento as DescuentoSAT,");
            sqlCommand.AppendLine("case when TipoComprobante = 'ingreso' then case when Moneda = 'MXN' or isnull(TipoCambio,0)= 0 then Total else Total* TipoCambio end  else case when Moneda = 'MXN'or isnull(TipoCambio,0)= 0 then Total *-1 else Total* TipoCambio *-1 end end as TotalSAT,");
            sqlCommand.AppendLine("Moneda, Version, FormaDePago, MetodoDePago, cast((0) as bit) as Marcar, GM.Origen AS Origen, Convert(bit, Cancelado) as Cancelado, case when TipoComprobante='ingreso' then 'Factura' when TipoComprobante = 'pago' then 'Pago' when TipoComprobante = 'traslado' then 'Traslado' else  'Nota de Crédito' end as TipoComprobante");
            sqlCommand.AppendLine("into #guardata");
            sqlCommand.AppendLine("from #fact_guardata fg inner join @gMaestra GM on fg.num_doc = GM.num_doc");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 5.5 Actualiza los registros que si están en auditanet  también en guardata...");
            // Invoices present in both sources stay as the AuditaNet row, with IsGuardata turned
            // on. The guardata copy is then kept out by step 6.
            sqlCommand.AppendLine("update #auditanet set IsGuardata = 1 from #guardata where #auditanet.UUIDSAT = #guardata.UUIDSAT;");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 6.Agregar a la tabla temporal de auditanet, los datos de las facturas que se encuentran solo en guardata");
            // Adds only the guardata rows whose UUID has no match in #auditanet. An invoice found
            // in both sources therefore appears once.
            sqlCommand.AppendLine("insert into #auditanet select g.* from #guardata g left outer join #auditanet a  on g.UUIDSAT = a.UUIDSAT where a.UUIDSAT is null");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 7.Obtener todos los datos de la tabla temporal #auditanet");
            // The result keeps the column names of #auditanet. So guardata-only rows show their
            // business name under RazonSocialEmisorSAT.
            sqlCommand.AppendLine("select *from #auditanet\t--2057835");
            sqlCommand.AppendLine("");

            sqlCommand.AppendLine("--Paso 8.Eliminar las tablas temporales");
            // The temporary tables are dropped at the end of the batch, after the final select has
            // already produced the result set.
            sqlCommand.AppendLine("drop table #rfcsproveedores");
            sqlCommand.AppendLine("drop table #rfcsclientes");
            sqlCommand.AppendLine("drop table #fact_auditanet");
            sqlCommand.AppendLine("drop table #fact_guardata");
            sqlCommand.AppendLine("drop table #auditanet");
            sqlCommand.AppendLine("drop table #guardata");
            // Every @gMaestra token is replaced in a single step. The batch therefore holds
            // literal table names only when it is returned.
            return sqlCommand.ToString().Replace("@gMaestra", HeaderTableNamegMaestra);
        }

        /// <summary>
        /// Runs a variant of the invoice batch. CurrentArticle chooses the book: OriginType.All (0)
        /// uses BookName and any other value uses BookName2. Origin chooses which kind of RFC to
        /// include. Compared with GetRelatedinvoicesScript, this batch has no TipoComprobante
        /// column and no step 5.5.
        /// </summary>
        public DataTable GetRelatedInvoicesCallBack(int CurrentArticle, int Origin, bool JustNew = false)
        {
            string sqlCommand = string.Empty;
            string OriginCondition = string.Empty;
            string RFCs = string.Empty;
            string SQLCondition = string.Empty;
            string HeaderTable = string.Empty;
            DataTable Dt_ = null;
            try
            {
                StringBuilder sqlCommandRfCs = new StringBuilder();
                CLS_MAESTRA oMAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableNamegMaestra = oMAESTRA.GetHeaderTableName(BookNamegMaestra);
                // A header table that cannot be found leaves HeaderTable empty. The SQL then reads
                // from nothing, and SQL Server rejects the batch.
                HeaderTable = CurrentArticle == (int)OriginType.All ? oMAESTRA.GetHeaderTableName(BookName) : oMAESTRA.GetHeaderTableName(BookName2);
                string sqlConditionJustnew = string.Empty;
                sqlCommandRfCs.AppendLine("");
                sqlCommandRfCs.AppendLine("--Paso 1.Poner en tablas temporales a todos los rfcs encotrados en el artículo 69");

                // Only the three OriginType values create #tmpRFC. With any other Origin, the
                // first join below refers to a table that does not exist, and the batch fails.
                switch (Origin)
                {
                    case (int)OriginType.All:
                        sqlCommandRfCs.AppendLine(string.Format("select distinct rfc into #tmpRFC from {0} where num_doc>0 and Origen in('Proveedores','Clientes')", HeaderTable));
                        break;
                    case (int)OriginType.Suppliers:
                        sqlCommandRfCs.AppendLine(string.Format("select distinct rfc into #tmpRFC from {0} where num_doc>0 and Origen = 'Proveedores'", HeaderTable));
                        break;
                    case (int)OriginType.Clients:
                        sqlCommandRfCs.AppendLine(string.Format("select distinct rfc into #tmpRFC from {0} where num_doc>0 and Origen = 'Clientes'", HeaderTable));
                        break;
                }
                // This text continues the where clause of the select just above, because SQL
                // ignores the line break. It limits the RFCs to rows whose FHA_ALTA date is today.
                if (JustNew) sqlCommandRfCs.AppendLine(" AND CAST(FHA_ALTA AS DATE)= CAST(GETDATE() AS DATE);");


                sqlCommandRfCs.AppendLine("--Paso 2.Poner en una tabla temporal los num_docs de las facturas de auditanet relacionadas a los rfcs encontrados");
                sqlCommandRfCs.AppendLine("select r.RFC, GMS.NUM_DOC into #fact_auditanet from #tmpRFC r inner join gMaestraSAT GMS on r.RFC = GMS.RFCEmisorSAT where GMS.NUM_DOC>0 and GMS.OrigenSAT='Proveedores'");
                sqlCommandRfCs.AppendLine("insert into #fact_auditanet select r.RFC, GMS.NUM_DOC from #tmpRFC r inner join gMaestraSAT GMS on r.RFC = GMS.RFCReceptorSAT where GMS.NUM_DOC>0 and GMS.OrigenSAT='Clientes'");

                sqlCommandRfCs.AppendLine("--Paso 3.Poner en una tabla temporal los num_docs de las facturas de guardata relacionadas a los rfcs encontrados");
                sqlCommandRfCs.AppendLine("select r.RFC, GM.NUM_DOC into #fact_guardata from #tmpRFC r inner join " + HeaderTableNamegMaestra + " GM on r.RFC = GM.RFCEmisor where GM.NUM_DOC>0 and GM.Origen='Proveedores'");
                sqlCommandRfCs.AppendLine("insert into #fact_guardata select r.RFC, GM.NUM_DOC from #tmpRFC r inner join " + HeaderTableNamegMaestra + " GM on r.RFC = GM.RFCReceptor where GM.NUM_DOC>0 and GM.Origen='Clientes'");
                sqlCommandRfCs.AppendLine("--Paso 4.Guardar en una tabla temporal todos los datos de las facturas encontradas en auditanet");
                // Suppliers and clients share one #tmpRFC, so the RFC is taken from the matched
                // temp row (fa.RFC) and not picked by origin.
                sqlCommandRfCs.AppendLine("select cast((1) as bit) as IsAuditaNet, cast((0) as bit) as IsGuardata, GMS.NUM_DOC, SerieSAT, FolioSAT, FechaFacturacionSAT, FechaTimbradoSAT, fa.RFC, case OrigenSAT when 'Proveedores' then RazonSocialEmisorSAT else RazonSocialReceptorSAT end as RazonSocialEmisorSAT,UUIDSAT,DescuentoSAT,");
                sqlCommandRfCs.AppendLine("case when TipoComprobanteSAT = 'ingreso' then case when MonedaSAT = 'MXN' or isnull(TipoCambioSAT,0)= 0 then TotalSAT else TotalSAT* TipoCambioSAT end  else case when MonedaSAT = 'MXN'or isnull(TipoCambioSAT,0)= 0 then TotalSAT *-1 else TotalSAT* TipoCambioSAT *-1 end end as TotalSAT,");
                // Cancelado is cast from the column itself. The row has no TipoComprobante column,
                // so its shape differs from GetRelatedinvoicesScript.
                sqlCommandRfCs.AppendLine("MonedaSAT,VersionSAT,FormaDePagoSAT,MetodoDePagoSAT, cast((0) as bit) as Marcar,OrigenSAT AS Origen,cast(GMS.CanceladoSAT as bit) Cancelado");
                sqlCommandRfCs.AppendLine("into #auditanet");
                sqlCommandRfCs.AppendLine("from #fact_auditanet fa inner join gMaestraSAT GMS on fa.NUM_DOC = GMS.NUM_DOC");

                sqlCommandRfCs.AppendLine("--Paso 5.Guardar en una tabla temporal todos los datos de las facturas encontradas en guardata");
                sqlCommandRfCs.AppendLine("select cast((0) as bit) as IsAuditaNet, cast((1) as bit) as IsGuardata, GM.NUM_DOC, Serie as SerieSAT, Folio as FolioSAT, FechaFacturacion as FechaFacturacionSAT, FechaTimbrado as FechaTimbradoSAT, fg.RFC, case GM.Origen when 'Proveedores' then RazonSocialEmisor else RazonSocialReceptor end as RazonSocialReceptorSAT,UUID as UUIDSAT, Descuento as DescuentoSAT,");
                sqlCommandRfCs.AppendLine("case when TipoComprobante = 'ingreso' then case when Moneda = 'MXN' or isnull(TipoCambio,0)= 0 then Total else Total* TipoCambio end  else case when Moneda = 'MXN'or isnull(TipoCambio,0)= 0 then Total *-1 else Total* TipoCambio *-1 end end as TotalSAT,");
                sqlCommandRfCs.AppendLine("Moneda, Version, FormaDePago, MetodoDePago, cast((0) as bit) as Marcar, GM.Origen AS Origen,cast(GM.Cancelado as bit) Cancelado");
                sqlCommandRfCs.AppendLine("into #guardata");
                sqlCommandRfCs.AppendLine("from #fact_guardata fg inner join " + HeaderTableNamegMaestra + " GM on fg.num_doc = GM.num_doc");

                sqlCommandRfCs.AppendLine("--Paso 6.Agregar a la tabla temporal de auditanet, los datos de las facturas que se encuentran solo en guardata");
                // With no step 5.5 in this batch, rows found in both sources keep IsGuardata = 0.
                sqlCommandRfCs.AppendLine("insert into #auditanet select g.* from #guardata g left outer join #auditanet a  on g.UUIDSAT = a.UUIDSAT where a.UUIDSAT is null");

                sqlCommandRfCs.AppendLine("--Paso 7.Obtener todos los datos de la tabla temporal #auditanet");
                sqlCommandRfCs.AppendLine("select *from #auditanet\t--2057835");

                sqlCommandRfCs.AppendLine("--Paso 8.Eliminar las tablas temporales");
                sqlCommandRfCs.AppendLine("drop table #tmpRFC");
                sqlCommandRfCs.AppendLine("drop table #fact_auditanet");
                sqlCommandRfCs.AppendLine("drop table #fact_guardata");
                sqlCommandRfCs.AppendLine("drop table #auditanet");
                sqlCommandRfCs.AppendLine("drop table #guardata");
                WriteToBitacora(sqlCommandRfCs.ToString());
                // The script is logged first and then run with 999 as the third SqlHelper
                // argument. The same statement text is used for both.
                Dt_ = SqlHelper.ExecuteDatatable(sqlCommandRfCs.ToString(), ConnectionString, 999);
                return Dt_;

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Articulo69DAL.GetRelatedInvoices: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Puts the login of the current user in front of the text and appends it to the event log
        /// file. Every exception is swallowed, so a logging failure never stops the query that
        /// follows.
        /// </summary>
        private void WriteToBitacora(string _msj)
        {
            try
            {
                //Escribe en un archivo el query
                _msj = string.Format("{0} {1}", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Login, _msj);
                CLS_EventLog.AppendToLogFile(_msj);

            }
            catch { }
        }
        #endregion

        #region Info Object Functions
        /// <summary>
        /// Copies the known columns of a book row into a CLS_Articulo69Info. Every column read here
        /// must exist in the row, because the DataRow indexer throws for a missing column. DBNull
        /// leaves the property at its default value.
        /// </summary>
        public CLS_Articulo69Info GetEntityObject(DataRow row)
        {
            CLS_Articulo69Info Articulo69Info = new CLS_Articulo69Info();
            try
            {
                if (row["NUM_DOC"] != System.DBNull.Value) Articulo69Info.Id = Convert.ToInt32(row["NUM_DOC"]);
                if (row["RFC"] != System.DBNull.Value) Articulo69Info.RFC = row["RFC"].ToString();
                if (row["RazonSocial"] != System.DBNull.Value) Articulo69Info.RazonSocial = row["RazonSocial"].ToString();
                if (row["IsArticulo69"] != System.DBNull.Value) Articulo69Info.IsArticulo69 = (bool)row["IsArticulo69"];
                if (row["Tipo"] != System.DBNull.Value) Articulo69Info.Tipo = row["Tipo"].ToString();
                if (row["EstatusInvestigacion"] != System.DBNull.Value) Articulo69Info.EstatusInvestigacion = row["EstatusInvestigacion"].ToString();
                if (row["Message"] != System.DBNull.Value) Articulo69Info.Message = row["Message"].ToString();
                if (row["Persona"] != System.DBNull.Value) Articulo69Info.Persona = row["Persona"].ToString();
                // The else belongs to the inner if. A non-null date whose text is empty becomes
                // DateTime.MinValue, while a DBNull date is left untouched.
                if (row["FechaInicial"] != System.DBNull.Value)
                    if (!string.IsNullOrEmpty(row["FechaInicial"].ToString()))
                    {
                        Articulo69Info.FechaInicial = Convert.ToDateTime(row["FechaInicial"]);
                    }
                    else
                    {
                        Articulo69Info.FechaInicial = DateTime.MinValue;
                    }
                if (row["FechaPublicacion"] != System.DBNull.Value)
                    if (!string.IsNullOrEmpty(row["FechaPublicacion"].ToString()))
                    {
                        Articulo69Info.FechaPublicacion = Convert.ToDateTime(row["FechaPublicacion"]);
                    }
                    else
                    {
                        Articulo69Info.FechaPublicacion = DateTime.MinValue;
                    }
                if (row["Origen"] != System.DBNull.Value) Articulo69Info.Origen = row["Origen"].ToString();

                return Articulo69Info;
            }
            catch (Exception ex)
            {
                // The exception is rethrown with its message only, so the original type and stack
                // trace are not kept.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Loads one active row by NUM_DOC. It returns null when the book table cannot be found or
        /// when no row with num_doc &gt; 0 matches. A negated (deleted) id therefore also returns
        /// null.
        /// </summary>
        public CLS_Articulo69Info GetEntityObject(int id)
        {

            try
            {
                CLS_Articulo69Info Articulo69Info = new CLS_Articulo69Info();
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                string HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // The id is an int and goes into the SQL as a number. The num_doc>0 test makes
                    // the lookup miss rows that were soft-deleted.
                    string sqlCommand = string.Format("select * from {0} where (num_doc >0) and (num_doc ={1})", HeaderTableName, id);
                    DataTable dataTable = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        return GetEntityObject(dataTable.Rows[0]);
                    }
                    return null;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the field list for a new book row and hands it to Functions.InsertinBook,
        /// returning that result. It returns 0 when the object is null or the book table cannot be
        /// found.
        /// </summary>
        public int Insert(CLS_Articulo69Info Articulo69Info)
        {
            try
            {
                if (Articulo69Info != null)
                {
                    List<CLS_FieldValues> sFieldValues = new List<CLS_FieldValues>();
                    sFieldValues.Add(new CLS_FieldValues("RFC", Articulo69Info.RFC, FieldType.cteCHAR));
                    // RazonSocial must not be null, because ToString is called on it. A null
                    // RazonSocial surfaces as a rethrown exception.
                    sFieldValues.Add(new CLS_FieldValues("RazonSocial", Articulo69Info.RazonSocial.ToString(), FieldType.cteCHAR));
                    // The flag is passed as the text 1 or 0, tagged cteBOOLEAN.
                    sFieldValues.Add(new CLS_FieldValues("IsArticulo69", (Convert.ToBoolean(Articulo69Info.IsArticulo69) ? 1 : 0).ToString(), FieldType.cteBOOLEAN));
                    sFieldValues.Add(new CLS_FieldValues("Tipo", Articulo69Info.Tipo, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("EstatusInvestigacion", Articulo69Info.EstatusInvestigacion, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Message", Articulo69Info.Message, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Persona", Articulo69Info.Persona, FieldType.cteCHAR));
                    // Dates are turned into text with DateTime.ToString under the current culture.
                    // A default date becomes DateTime.MinValue text, not an empty value.
                    sFieldValues.Add(new CLS_FieldValues("FechaInicial", Articulo69Info.FechaInicial.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaPublicacion", Articulo69Info.FechaPublicacion.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaListaSAT", Articulo69Info.FechaListaSAT.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaActualizacionLista", Articulo69Info.FechaActualizacionLista.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaValidacionRFC", Articulo69Info.FechaValidacionRFC.ToString(), FieldType.cteDATE));
                    
                    sFieldValues.Add(new CLS_FieldValues("Origen", Articulo69Info.Origen, FieldType.cteCHAR));
                    CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                    HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                    // The table looked up here only decides whether to insert. InsertinBook itself
                    // receives the book name.
                    if (!string.IsNullOrEmpty(HeaderTableName))
                        return Functions.InsertinBook(BookName, sFieldValues, null, ConnectionString);
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same as the object overload, but reads each field from a DataRow. The row must contain
        /// every column listed here, and Convert.ToBoolean on IsArticulo69 throws if that value is
        /// DBNull.
        /// </summary>
        public int Insert(DataRow nRow)
        {
            try
            {
                if (nRow != null)
                {
                    List<CLS_FieldValues> sFieldValues = new List<CLS_FieldValues>();
                    sFieldValues.Add(new CLS_FieldValues("RFC", nRow["RFC"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("RazonSocial", nRow["RazonSocial"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("IsArticulo69", (Convert.ToBoolean(nRow["IsArticulo69"]) ? 1 : 0).ToString(), FieldType.cteBOOLEAN));
                    sFieldValues.Add(new CLS_FieldValues("Tipo", nRow["Tipo"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("EstatusInvestigacion", nRow["EstatusInvestigacion"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Message", nRow["Message"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Persona", nRow["Persona"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("FechaInicial", nRow["FechaInicial"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaPublicacion", nRow["FechaPublicacion"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaListaSAT", nRow["FechaListaSAT"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaActualizacionLista", nRow["FechaActualizacionLista"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaValidacionRFC", nRow["FechaValidacionRFC"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("Origen", nRow["Origen"].ToString(), FieldType.cteCHAR));
                    CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                    HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                    if (!string.IsNullOrEmpty(HeaderTableName))
                        return Functions.InsertinBook(BookName, sFieldValues, null, ConnectionString);
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Updates the book row whose id is Articulo69Info.Id. Only these ten fields are passed, so
        /// FechaListaSAT, FechaActualizacionLista and FechaValidacionRFC are not sent by this
        /// overload. It returns int.MinValue when nothing was attempted.
        /// </summary>
        public int Update(CLS_Articulo69Info Articulo69Info)
        {
            try
            {
                if (Articulo69Info != null)
                {
                    List<CLS_FieldValues> sFieldValues = new List<CLS_FieldValues>();
                    sFieldValues.Add(new CLS_FieldValues("RFC", Articulo69Info.RFC, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("RazonSocial", Articulo69Info.RazonSocial.ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("IsArticulo69", (Convert.ToBoolean(Articulo69Info.IsArticulo69) ? 1 : 0).ToString(), FieldType.cteBOOLEAN));
                    sFieldValues.Add(new CLS_FieldValues("Tipo", Articulo69Info.Tipo, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("EstatusInvestigacion", Articulo69Info.EstatusInvestigacion, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Message", Articulo69Info.Message, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Persona", Articulo69Info.Persona, FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("FechaInicial", Articulo69Info.FechaInicial.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaPublicacion", Articulo69Info.FechaPublicacion.ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("Origen", Articulo69Info.Origen, FieldType.cteCHAR));
                    CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                    HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        // The row is identified by the id in the object, not by the RFC. Two rows
                        // with the same RFC are therefore updated separately.
                        return Functions.UpdateinBook(BookName, sFieldValues, null, Articulo69Info.Id, ConnectionString);
                    }
                }
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Like Update(CLS_Articulo69Info), but passes all thirteen fields and takes the row id
        /// from the ID column of the DataRow. Callers must supply that ID column.
        /// </summary>
        public int Update(DataRow nRow)
        {
            try
            {
                if (nRow != null)
                {
                    List<CLS_FieldValues> sFieldValues = new List<CLS_FieldValues>();
                    sFieldValues.Add(new CLS_FieldValues("RFC", nRow["RFC"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("RazonSocial", nRow["RazonSocial"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("IsArticulo69", (Convert.ToBoolean(nRow["IsArticulo69"]) ? 1 : 0).ToString(), FieldType.cteBOOLEAN));
                    sFieldValues.Add(new CLS_FieldValues("Tipo", nRow["Tipo"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("EstatusInvestigacion", nRow["EstatusInvestigacion"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Message", nRow["Message"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("Persona", nRow["Persona"].ToString(), FieldType.cteCHAR));
                    sFieldValues.Add(new CLS_FieldValues("FechaInicial", nRow["FechaInicial"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaPublicacion", nRow["FechaPublicacion"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaListaSAT", nRow["FechaListaSAT"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaActualizacionLista", nRow["FechaActualizacionLista"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("FechaValidacionRFC", nRow["FechaValidacionRFC"].ToString(), FieldType.cteDATE));
                    sFieldValues.Add(new CLS_FieldValues("Origen", nRow["Origen"].ToString(), FieldType.cteCHAR));
                    CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                    HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        return Functions.UpdateinBook(BookName, sFieldValues, null, Convert.ToInt32(nRow["ID"]), ConnectionString);
                    }
                }
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Soft-deletes one row by negating its NUM_DOC. For example, 42 becomes -42. Queries here
        /// that filter num_doc&gt;0 then skip it, and GetEntityObject(int) no longer finds it. It
        /// returns int.MinValue when the book table cannot be found.
        /// </summary>
        public int Delete(int id)
        {
            try
            {
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // The id is an int and goes into the SQL as a number. If it is already
                    // negative, it matches a deleted row and turns it back to positive.
                    string sqlCommand = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1};", HeaderTableName, id);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCommand, ConnectionString));
                }
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Returns one row per RFC and origin from the book, with an Adjuntos flag for RFCs that
        /// have documents in Digitalizador_Articulo69. Among repeated RFCs, it keeps one row per
        /// RFC and origin, chosen by the largest FechaInicial. It returns an empty table when the
        /// book cannot be found.
        /// </summary>
        public DataTable GetListaRFC()
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (!string.IsNullOrEmpty(HeaderTableName))
                {

                    // #DocDi lists each RFC that has at least one active document with
                    // TipoArticulo 0. Its distinct keeps the left join below from multiplying
                    // rows.
                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    sqlCommand.AppendLine("insert into #DocDi(RFC, Adjunto) ");
                    sqlCommand.AppendLine(string.Format("select distinct RFC,CAST(1 as bit) from {0} where NUM_DOC > 0 and TipoArticulo = 0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT)");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.Origen,0,Dc.Adjunto");
                    // The data is read from RFCArticulo69 by its literal name. HeaderTableName
                    // only decides whether the batch runs.
                    sqlCommand.AppendLine("from RFCArticulo69 A69");
                    // The explicit collation lets the book's RFC be compared with the temp table's
                    // RFC even when the book's collation differs from the collation of tempdb.
                    sqlCommand.AppendLine("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC ");
                    sqlCommand.AppendLine("where num_doc > 0");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- RFCs duplicados");
                    // Takes the largest FechaInicial per RFC and origin, but only for RFCs that
                    // appear more than once in total. An RFC listed once as a client and once as a
                    // supplier is included here.
                    sqlCommand.AppendLine("select rfc, origen, max(fechainicial) as FechaInicial into #Duplicados from #Articulo69 ");
                    sqlCommand.AppendLine("where rfc in (SELECT RFC FROM #Articulo69 GROUP BY RFC HAVING COUNT(RFC)>1) group by rfc, origen");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine(" -- Registros que salvaremos, la fecha de inicio mas reciente de la publicacion");
                    // Picks one Id per duplicated RFC and origin with the top 1 subquery: the
                    // first row that has that RFC, that origin and the largest FechaInicial.
                    sqlCommand.AppendLine("select d.rfc, d.origen, d.fechainicial, a.Id");
                    sqlCommand.AppendLine("into #Salvados");
                    sqlCommand.AppendLine("from #Duplicados d left outer join #Articulo69 a on (a.rfc = d.rfc and a.Origen = d.Origen and a.FechaInicial = a.FechaInicial and a.Id in (select top 1 x.id from #Articulo69 x where x.rfc = d.RFC and x.Origen = d.Origen and x.FechaInicial = d.FechaInicial))");
                    sqlCommand.AppendLine("order by d.RFC, d.Origen, d.FechaInicial");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Boramos los registros duplicados");
                    // Among RFCs that appear more than once, deletes every row whose Id was not
                    // saved. An RFC listed under both origins keeps one row per origin.
                    sqlCommand.AppendLine("delete #Articulo69");
                    sqlCommand.AppendLine("where RFC in (SELECT a.RFC FROM #Articulo69 a GROUP BY a.RFC HAVING COUNT(a.RFC)>1)");
                    sqlCommand.AppendLine("and ID not in (select s.Id from #Salvados s)");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Resultado Final...");
                    // The two dates are held as text in the temp table and cast to date only in
                    // the final select. Text that does not convert makes the whole batch fail.
                    sqlCommand.AppendLine("select ID, RFC, RazonSocial, Tipo, IsArticulo69, EstatusInvestigacion,[Message], Persona, cast((FechaInicial) as date) as FechaInicial, cast((FechaPublicacion) as date) as FechaPublicacion, Origen, Marcar, Adjuntos  from #Articulo69 ");
                    sqlCommand.AppendLine("order by RFC");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    sqlCommand.AppendLine("drop table #Duplicados ");
                    sqlCommand.AppendLine("drop table #Salvados");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString, 999);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same batch as GetListaRFC(), with three more columns: FechaListaSAT,
        /// FechaActualizacionLista and FechaValidacionRFC. These are carried through unchanged and
        /// returned as text.
        /// </summary>
        public DataTable GetLista_RFC()
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (!string.IsNullOrEmpty(HeaderTableName))
                {

                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    sqlCommand.AppendLine("insert into #DocDi(RFC, Adjunto) ");
                    sqlCommand.AppendLine(string.Format("select distinct RFC,CAST(1 as bit) from {0} where NUM_DOC > 0 and TipoArticulo = 0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT, FechaListaSAT nvarchar(100), FechaActualizacionLista nvarchar(100), FechaValidacionRFC nvarchar(100))");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.Origen,0,Dc.Adjunto, A69.FechaListaSAT, A69.FechaActualizacionLista, A69.FechaValidacionRFC ");
                    sqlCommand.AppendLine("from RFCArticulo69 A69");
                    sqlCommand.AppendLine("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC ");
                    sqlCommand.AppendLine("where num_doc > 0");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- RFCs duplicados");
                    sqlCommand.AppendLine("select rfc, origen, max(fechainicial) as FechaInicial into #Duplicados from #Articulo69 ");
                    sqlCommand.AppendLine("where rfc in (SELECT RFC FROM #Articulo69 GROUP BY RFC HAVING COUNT(RFC)>1) group by rfc, origen");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine(" -- Registros que salvaremos, la fecha de inicio mas reciente de la publicacion");
                    sqlCommand.AppendLine("select d.rfc, d.origen, d.fechainicial, a.Id");
                    sqlCommand.AppendLine("into #Salvados");
                    sqlCommand.AppendLine("from #Duplicados d left outer join #Articulo69 a on (a.rfc = d.rfc and a.Origen = d.Origen and a.FechaInicial = a.FechaInicial and a.Id in (select top 1 x.id from #Articulo69 x where x.rfc = d.RFC and x.Origen = d.Origen and x.FechaInicial = d.FechaInicial))");
                    sqlCommand.AppendLine("order by d.RFC, d.Origen, d.FechaInicial");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Boramos los registros duplicados");
                    sqlCommand.AppendLine("delete #Articulo69");
                    sqlCommand.AppendLine("where RFC in (SELECT a.RFC FROM #Articulo69 a GROUP BY a.RFC HAVING COUNT(a.RFC)>1)");
                    sqlCommand.AppendLine("and ID not in (select s.Id from #Salvados s)");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Resultado Final...");
                    sqlCommand.AppendLine("select ID, RFC, RazonSocial, Tipo, IsArticulo69, EstatusInvestigacion,[Message], Persona, cast((FechaInicial) as date) as FechaInicial, cast((FechaPublicacion) as date) as FechaPublicacion, Origen, Marcar, Adjuntos, FechaListaSAT, FechaActualizacionLista, FechaValidacionRFC  from #Articulo69 ");
                    sqlCommand.AppendLine("order by RFC");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    sqlCommand.AppendLine("drop table #Duplicados ");
                    sqlCommand.AppendLine("drop table #Salvados");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString, 999);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns one row per RFC from the book table that was looked up: the row with the largest
        /// ID. Each row carries the Adjuntos flag. With JustNew, only rows whose FHA_ALTA is today
        /// are considered.
        /// </summary>
        public DataTable GetListaRFC2(bool JustNew = false)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    // Unlike GetListaRFC(), this #DocDi has no distinct. An RFC with several
                    // documents joins several times, and the group by in the final select folds
                    // those copies back into one.
                    sqlCommand.AppendLine(string.Format("insert into #DocDi select RFC,CAST (1 as bit) from {0} where NUM_DOC >0 and TipoArticulo =0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT)");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.Origen,0,Dc.Adjunto");
                    sqlCommand.AppendLine("from " + HeaderTableName + " A69");
                    sqlCommand.AppendLine("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC ");
                    sqlCommand.AppendLine("where num_doc > 0");
                    // Continues the where clause above and keeps only rows created today. The
                    // comparison is made after casting both sides to date.
                    if (JustNew) sqlCommand.AppendLine(" AND CAST(A69. FHA_ALTA AS DATE)= CAST(GETDATE() AS DATE) ");
                    sqlCommand.AppendLine("order by A69.FHA_ALTA desc");
                    sqlCommand.AppendLine("select rfc, origen, count(rfc) as total into #rfcdup  from #Articulo69");
                    sqlCommand.AppendLine("group by rfc, origen");
                    sqlCommand.AppendLine("having count(rfc) > 1");
                    // For each RFC, records its largest ID. The left join to #rfcdup does not
                    // change which ID is largest.
                    sqlCommand.AppendLine("select A69.rfc, max(A69.FechaInicial) as fecha,MAX(A69.ID) as ID into #RFCUNIQ from #Articulo69 A69");
                    sqlCommand.AppendLine("left outer join  #rfcdup rd on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =rd.RFC");
                    sqlCommand.AppendLine("group by  A69.rfc");
                    sqlCommand.AppendLine("order by A69.rfc");
                    // Keeps only the row whose ID equals its RFC's largest ID. Rows of the same
                    // RFC under another origin are dropped.
                    sqlCommand.AppendLine("select max(A69.ID) as ID, A69.RFC, A69.RazonSocial, A69.Tipo, A69.IsArticulo69, A69.EstatusInvestigacion, A69.Message, A69.Persona, A69.FechaInicial,");
                    sqlCommand.AppendLine("A69.FechaPublicacion, A69.Origen, A69.Marcar, A69.Adjuntos");
                    sqlCommand.AppendLine("from #Articulo69  A69");
                    sqlCommand.AppendLine("left outer join  #RFCUNIQ RU on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =RU.RFC ");
                    sqlCommand.AppendLine("WHERE a69.ID = RU.ID--cast ((A69.FechaInicial) as date) = RU.FECHA");
                    sqlCommand.AppendLine("GROUP BY A69.RFC, A69.RazonSocial, A69.Tipo, A69.IsArticulo69, A69.EstatusInvestigacion, A69.Message, A69.Persona, A69.FechaInicial,A69.FechaPublicacion, A69.Origen, A69.Marcar, A69.Adjuntos");
                    sqlCommand.AppendLine("order by  max(A69.ID), rfc, tipo, fechainicial--ID, Origen");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    sqlCommand.AppendLine("drop table #rfcdup");
                    sqlCommand.AppendLine("DROP TABLE #RFCUNIQ");
                    // The batch text is written to RFCUnicos.txt through
                    // CLS_FileAccess.WriteTextFile before it runs.
                    CLS_FileAccess.WriteTextFile("RFCUnicos.txt", sqlCommand.ToString());
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString, 999);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public DataTable GetListaRFC(string FHAINI, string FHAFIN, string Campo, string Origen)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();
            string FHACamp = string.Empty;
            string Campo69 = string.Empty;
            try
            {
                if (Campo == "Todos")
                {
                    FHACamp = " ";
                    if (Origen == "Todos")
                    {
                        Campo69 = " ";
                    }
                    else
                    {
                        Campo69 = string.Format(" and origen ='{0}' ", EscapeSql(Origen));
                    }
                }
                else
                {
                    // Campo is bracketed with QuoteIdentifier, and both bounds are quoted
                    // literals. The dateadd/datediff pattern cuts each value to midnight, so
                    // BETWEEN includes whole days: a value at 18:30 on the end day still matches.
                    FHACamp = string.Format(" and dateadd(dd, datediff(dd, 0, {0}), 0) BETWEEN dateadd(dd, datediff(dd, 0, '{1}'), 0) and dateadd(dd, datediff(dd, 0, '{2}'), 0)", QuoteIdentifier(Campo), EscapeSql(FHAINI), EscapeSql(FHAFIN));
                    if (Origen == "Todos")
                    {
                        Campo69 = " ";
                    }
                    else
                    {
                        Campo69 = string.Format(" and origen ='{0}'", EscapeSql(Origen));
                    }
                }
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    sqlCommand.AppendLine(string.Format("insert into #DocDi select RFC,CAST (1 as bit) from {0} where NUM_DOC >0 and TipoArticulo =0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT)");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    // The cursor walks the distinct RFCs that pass the date and origin filters.
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0 {1} {2}", HeaderTableName, FHACamp, Campo69));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    // The per-RFC insert filters only by num_doc and RFC. The row kept is the
                    // newest for that RFC, even if the date or origin filter was satisfied by an
                    // older row.
                    sqlCommand.AppendLine("select top 1 A69.num_doc,A69.rfc,A69.RazonSocial, A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.Origen,0,Dc.Adjunto");
                    sqlCommand.AppendLine(string.Format("from {0} A69", HeaderTableName));
                    sqlCommand.AppendLine(string.Format("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC "));
                    sqlCommand.AppendLine(string.Format("where num_doc >0 and A69.RFC =@RFC order by A69.FHA_ALTA desc"));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    // Final rows are ordered by ID and then origin, with the two text dates cast
                    // to date.
                    sqlCommand.AppendLine("select ID,RFC,RazonSocial,Tipo,IsArticulo69,EstatusInvestigacion,[Message],Persona,cast ((FechaInicial) as date )as FechaInicial,cast((FechaPublicacion) as date) as FechaPublicacion,Origen,Marcar,Adjuntos  from #Articulo69 ");
                    sqlCommand.AppendLine("order by ID,Origen");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString, 999);
                }
                return Dt_ListaFac;
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Reads all active rows for the RFC, newest first. It returns the num_doc of the first row
        /// whose Tipo equals the given Tipo, ignoring case. It returns 0 when no row matches and -1
        /// when the book table cannot be found.
        /// </summary>
        public int ValidarRFC(string RFC, string Tipo)
        {
            DataTable Dt_Documentos = new DataTable();
            try
            {
                string[] ListaTipos = new string[] { "CANCELADOS", "CONDONADOS", "EXIGIBLES", "FIRMES", "NO LOCALIZADOS", "RETORNO INVERSIONES", "SENTENCIAS" };
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string sqlCommand = string.Format("select num_doc,RFC,RazonSocial,Tipo,Message,Persona,FechaInicial,FechaPublicacion,EstatusInvestigacion,Origen from {0} where num_doc>0 and  rfc='{1}' order by FHA_ALTA desc;", HeaderTableName, EscapeSql(RFC));
                    Dt_Documentos = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
                    if (Dt_Documentos != null && Dt_Documentos.Rows.Count > 0)
                    {
                        foreach (DataRow Row in Dt_Documentos.Rows)
                        {
                            // string.Compare with ignoreCase true, so for example Firmes matches
                            // FIRMES.
                            if (string.Compare(Row["Tipo"].ToString(), Tipo, true) == 0)
                                return Convert.ToInt32(Row["num_doc"].ToString());
                        }
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }
                }
                // -1 means the book is not configured, so callers can tell that case apart from 0,
                // which means no match.
                return -1;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Looks only at the single newest row for the RFC. It returns that row's num_doc when
        /// FechaInicial is on or after the stored FechaInicial and the Tipo matches exactly,
        /// including case. In every other case it returns 0, and it returns -1 when there is no
        /// book table.
        /// </summary>
        public int ValidarRFC(string RFC, string Tipo, DateTime FechaInicial)
        {
            DataTable Dt_Documentos = new DataTable();
            try
            {
                string[] ListaTipos = new string[] { "CANCELADOS", "CONDONADOS", "EXIGIBLES", "FIRMES", "NO LOCALIZADOS", "RETORNO INVERSIONES", "SENTENCIAS" };
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string sqlCommand = string.Format("select top 1 num_doc,RFC,RazonSocial,Tipo,Message,Persona,FechaInicial,FechaPublicacion,EstatusInvestigacion,Origen from {0} where num_doc>0 and  rfc='{1}' order by FHA_ALTA desc;", HeaderTableName, EscapeSql(RFC));
                    Dt_Documentos = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
                    if (Dt_Documentos != null && Dt_Documentos.Rows.Count > 0)
                    {
                        foreach (DataRow Row in Dt_Documentos.Rows)
                        {
                            // A DBNull stored date counts as DateTime.MinValue, so any
                            // FechaInicial passes this test. The stored text is parsed with the
                            // current culture.
                            if (FechaInicial >= (Row["FechaInicial"] == System.DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(Row["FechaInicial"].ToString())))
                            {
                                // The comparison here is ordinal and case-sensitive, unlike the
                                // two-argument overload. FIRMES does not match Firmes.
                                if (Row["Tipo"].ToString() == Tipo)
                                    return Convert.ToInt32(Row["num_doc"].ToString());
                                return 0;
                            }
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Sets EstatusInvestigacion for every NUM_DOC in ListaID. For example, 3,5,8 gives WHERE
        /// NUM_DOC in (3,5,8). An empty ListaID gives in (), which SQL Server rejects, so the call
        /// throws. It returns -1 when there is no book table.
        /// </summary>
        public int CambiarEstatusInvestigacion(string ListaID, string Estatus)
        {
            try
            {
               
                CLS_EstatusInvestigacionInfo oEstatusInvestigacionInfo = new CLS_EstatusInvestigacionInfo();
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                string HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // The status is escaped into a literal, and the ids are rebuilt by
                    // SqlValueList. Unquoted integers go in bare, and everything else is quoted.
                    string sqlCommand = string.Format("UPDATE {0} SET EstatusInvestigacion = '{1}' WHERE NUM_DOC in ({2});", HeaderTableName, EscapeSql(Estatus), SqlValueList(ListaID));
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCommand, ConnectionString));
                }
                return -1;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the newest active row for the RFC, ordered by FHA_ALTA. The table is empty when
        /// none exists, and the result is null when there is no book table.
        /// </summary>
        public DataTable ValidarEstatusRFC(string RFC)
        {
            DataTable Dt_Documentos = new DataTable();
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string sqlCommand = string.Format("select top 1 * from {0} where num_doc>0 and rfc='{1}' order by FHA_ALTA desc;", HeaderTableName, EscapeSql(RFC));
                    return Dt_Documentos = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);

                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public DataTable ValidarEstatusRFC(string RFC, int Origen)
        {
            try
            {
                Hashtable STparameters = new Hashtable();
                STparameters.Add("@ARTICULO", "69");
                STparameters.Add("@RFC", RFC);
                STparameters.Add("@ORIGEN", Origen);

                return SqlHelper.GetTableFromStoredProcedure("usp_rpt_Articulo69_EstatusRFC", STparameters, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ValidarEstatusRFC: {0}", ex.Message));

            }
        }

        /// <summary>
        /// For each listed RFC that has active rows, returns its newest row, including
        /// FechaListaSAT and FechaActualizacionLista. It uses the same cursor pattern as the
        /// four-argument overload.
        /// </summary>
        public DataTable GetListaRFC(string ListaRFC)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                // An empty list is replaced by '', which SqlValueList keeps as a single empty
                // literal. The filter becomes rfc in (''), and the result is an empty table with
                // the full schema, not an error.
                if (string.IsNullOrEmpty(ListaRFC)) ListaRFC = "''";
                if (!string.IsNullOrEmpty(HeaderTableName))
                {


                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    sqlCommand.AppendLine(string.Format("insert into #DocDi select RFC,CAST (1 as bit) from {0} where NUM_DOC >0 and TipoArticulo =0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),FechaListaSAT nvarchar(100), FechaActualizacionLista nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT)");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    // Only RFCs that are both in the list and active in the book enter the cursor.
                    // Listed RFCs that are not in the book are left out without any error.
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0 and rfc in ({1})", HeaderTableName, SqlValueList(ListaRFC)));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select top 1 A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.FechaListaSAT,A69.FechaActualizacionLista,A69.Origen,0,Dc.Adjunto");
                    sqlCommand.AppendLine(string.Format("from {0} A69", HeaderTableName));
                    sqlCommand.AppendLine(string.Format("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC "));
                    sqlCommand.AppendLine(string.Format("where num_doc >0 and A69.RFC =@RFC order by A69.FHA_ALTA desc"));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    sqlCommand.AppendLine("select ID,RFC,RazonSocial,Tipo,IsArticulo69,EstatusInvestigacion,[Message],Persona,cast ((FechaInicial) as date )as FechaInicial,cast((FechaPublicacion)as date) as FechaPublicacion,cast(FechaActualizacionLista as date) as FechaActualizacionLista, cast(FechaListaSAT as date) as FechaListaSAT,Origen,Marcar,Adjuntos from #Articulo69 ");
                    sqlCommand.AppendLine("order by ID,Origen");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lists each distinct active RFC of the book reached through ConexionSucursales, with its
        /// newest row. Every row is tagged with the given Empresa and Division. Both the table
        /// lookup and the execution use ConexionSucursales, not ConnectionString.
        /// </summary>
        public DataTable GetListaRFCSucursales(string ConexionSucursales, string Empresa, string Division)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();
            try
            {
                // The book is looked up on the branch connection, so its table name may differ
                // from the one on the main database.
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConexionSucursales };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),Origen nvarchar(50),Empresa nvarchar(2000),EstatusInvestigacion nvarchar(150),Usuario nvarchar(100),FechaCambio datetime,Division nvarchar(500))");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0", HeaderTableName));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    // Empresa is escaped and placed as a constant, so every row carries the same
                    // company text.
                    sqlCommand.AppendLine(string.Format("select top 1 num_doc,rfc,RazonSocial,Tipo,Origen,'{0}',", EscapeSql(Empresa)));
                    // Division is inserted as a single quoted string literal.
                    sqlCommand.AppendLine(string.Format("EstatusInvestigacion,case when isnull(ULTIMOUSR ,'' )='' then USUARIO else ULTIMOUSR end , case when isnull(FHA_CAMBIO,'' )='' then FHA_ALTA else FHA_CAMBIO end, '{0}' ", EscapeSql(Division)));
                    sqlCommand.AppendLine(string.Format("from {0} where num_doc>0 and RFC=@RFC order by FHA_ALTA desc", HeaderTableName));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    sqlCommand.AppendLine("select *  from #Articulo69 order by ID");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConexionSucursales);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same per-RFC newest-row listing as GetListaRFCSucursales, with more detail columns. Here
        /// FechaCambio is held as text.
        /// </summary>
        public DataTable GetRFCSListaNegra(string ConexionSucursales, string Empresa, string Division)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConexionSucursales };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #Articulo69 (ID int, RFC nvarchar(30), RazonSocial nvarchar(2000), Tipo nvarchar(50),Origen nvarchar(50), Empresa nvarchar(2000), EstatusInvestigacion nvarchar(150), Usuario nvarchar(100), FechaCambio nvarchar(1000), Division nvarchar(500), [Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100), FechaListaSAT nvarchar(100), FechaActualizacionLista nvarchar(100))");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0", HeaderTableName));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine(string.Format("select top 1 num_doc,rfc,RazonSocial,Tipo,Origen,'{0}',", EscapeSql(Empresa)));
                    sqlCommand.AppendLine(string.Format("EstatusInvestigacion,case when isnull(ULTIMOUSR ,'' )='' then USUARIO else ULTIMOUSR end , case when isnull(FHA_CAMBIO,'' )='' then FHA_ALTA else FHA_CAMBIO end, '{0}', Message, Persona, FechaInicial, FechaPublicacion, FechaListaSAT, FechaActualizacionLista ", EscapeSql(Division)));
                    sqlCommand.AppendLine(string.Format("from {0} where num_doc>0 and RFC=@RFC order by FHA_ALTA desc", HeaderTableName));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    sqlCommand.AppendLine("select *  from #Articulo69 order by ID");

                    // The file is written before the drop statement is appended, so RFCS.txt holds
                    // the batch without its final drop.
                    CLS_FileAccess.WriteTextFile("RFCS.txt", sqlCommand.ToString());
                    sqlCommand.AppendLine("drop table #Articulo69");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConexionSucursales);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same listing as GetRFCSListaNegra, plus TotalFacturas: the signed sum, in MXN, of the
        /// gMaestraSAT invoices where the RFC is issuer or receiver. RFCs with no invoices get a
        /// null total through the left join.
        /// </summary>
        public DataTable GetRFCSListaNegraDetallado(string ConexionSucursales, string Empresa, string Division)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConexionSucursales };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #Articulo69 (ID int, RFC nvarchar(30), RazonSocial nvarchar(2000), Tipo nvarchar(50),Origen nvarchar(50), Empresa nvarchar(2000), EstatusInvestigacion nvarchar(150), Usuario nvarchar(100), FechaCambio nvarchar(500), Division nvarchar(500), [Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100), FechaListaSAT nvarchar(100), FechaActualizacionLista nvarchar(100))");
                    // #TempCant gets one or more partial sums per RFC inside the cursor.
                    // #TotalesFacturaje then collapses them into one row per RFC after the cursor
                    // ends.
                    sqlCommand.AppendLine("create table #TotalesFacturaje (TotalFacturas float,RFC nvarchar(30))");
                    sqlCommand.AppendLine("create table #TempCant (TotalFacturas float,RFC nvarchar(30))");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0", HeaderTableName));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #TempCant ");
                    // INGRESO adds and EGRESO and TRASLADO subtract, while any other type adds 0.
                    // A null exchange rate counts as 1. Example: ingreso of 100 at rate 20 plus
                    // egreso of 500 with a null rate gives 2000 - 500 = 1500.
                    sqlCommand.AppendLine("SELECT SUM(CASE WHEN UPPER(TipoComprobanteSAT)='INGRESO' then totalsat*iif(TipoCambioSAT is null,isnull(TipoCambioSAT,1),iif(TipoCambioSAT=0,replace(TipoCambioSAT,0,1),tipoCambioSAT)) WHEN UPPER(TipoComprobanteSAT)='EGRESO' then (totalsat*iif(TipoCambioSAT is null,isnull(TipoCambioSAT,1),iif(TipoCambioSAT=0,replace(TipoCambioSAT,0,1),tipoCambioSAT)))*-1 WHEN UPPER(TipoComprobanteSAT)='TRASLADO' then (totalsat*iif(TipoCambioSAT is null,isnull(TipoCambioSAT,1),iif(TipoCambioSAT=0,replace(TipoCambioSAT,0,1),tipoCambioSAT)))*-1 else 0 END) AS TotalFacturas,IIF(OrigenSAT='Clientes',RFCReceptorSAT, RFCEmisorSAT) as RFC ");
                    // Rows are grouped by both RFCs and the origin, and the total is credited to
                    // the receiver for Clientes and to the issuer otherwise. So one RFC can
                    // produce several partial rows.
                    sqlCommand.AppendLine("from gMaestraSAT where (RFCEmisorSAT= @RFC OR RFCReceptorSAT=@RFC) Group by RFCReceptorSAT, RFCEmisorSAT, OrigenSAT ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine(string.Format("select top 1 num_doc,rfc,RazonSocial,Tipo,Origen,'{0}',", EscapeSql(Empresa)));
                    sqlCommand.AppendLine(string.Format("EstatusInvestigacion,case when isnull(ULTIMOUSR ,'' )='' then USUARIO else ULTIMOUSR end , case when isnull(FHA_CAMBIO,'' )='' then FHA_ALTA else FHA_CAMBIO end, '{0}', Message, Persona, FechaInicial, FechaPublicacion, FechaListaSAT, FechaActualizacionLista ", EscapeSql(Division)));
                    sqlCommand.AppendLine(string.Format("from {0} where num_doc>0 and RFC=@RFC order by FHA_ALTA desc", HeaderTableName));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    sqlCommand.AppendLine("insert into #TotalesFacturaje");
                    // Partial sums are added per RFC and rounded to two decimals as numeric(36,2).
                    // For example, 1000.004 and 499.999 give 1500.00.
                    sqlCommand.AppendLine("select CAST(SUM(TotalFacturas) as numeric(36,2)), RFC from #TempCant group by RFC");

                    // The select is added before the file write and the drops after it, so
                    // RFCS.txt holds the batch up to this result but not the cleanup.
                    sqlCommand.AppendLine("select A69.*,TF.TotalFacturas  from #Articulo69 A69 left join #TotalesFacturaje TF on A69.RFC=TF.RFC order by ID");
                    CLS_FileAccess.WriteTextFile("RFCS.txt", sqlCommand.ToString());
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #TotalesFacturaje");
                    sqlCommand.AppendLine("drop table #TempCant");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConexionSucursales);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #region Sujetos_En_Linea
        /// <summary>
        /// Delegates to CLS_ClientDAL.GetClients. Failures are rethrown with this method's name in
        /// the message.
        /// </summary>
        public List<CLS_ClientInfo> GetClients()
        {
            try
            {
               
                CLS_ClientDAL oClientDAL = new CLS_ClientDAL();
                return oClientDAL.GetClients();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Articulo69DAL.GetClients: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns Proveedores when the RFC is active in the eSupplier table, otherwise Clientes
        /// when it is active in eClient, otherwise an empty string. Suppliers are checked first, so
        /// an RFC in both tables is reported as Proveedores.
        /// </summary>
        public string ValidarOrigenRFC(string RFC)
        {
            string Origen = string.Empty;
            DataTable Dt_Registros = new DataTable();
            string HeaderTableEClient = string.Empty;
            string HeaderTableESupplier = string.Empty;
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableESupplier = CLS_MAESTRA.GetHeaderTableName("eSupplier");
                HeaderTableEClient = CLS_MAESTRA.GetHeaderTableName("eClient");

                if (!string.IsNullOrEmpty(HeaderTableESupplier))
                {
                    string sqlCommand = string.Format("select * from {0} where num_doc>0 and  rfc='{1}'", HeaderTableESupplier, EscapeSql(RFC));
                    Dt_Registros = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
                    if (Dt_Registros != null && Dt_Registros.Rows.Count > 0)
                    {
                        // Returns on the first match, so the client table is not queried for known
                        // suppliers.
                        return Origen = "Proveedores";
                    }
                }

                if (!string.IsNullOrEmpty(HeaderTableEClient))
                {
                    string sqlCommand = string.Format("select * from {0} where num_doc>0 and rfc='{1}';", HeaderTableEClient, EscapeSql(RFC));
                    Dt_Registros = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
                    if (Dt_Registros != null && Dt_Registros.Rows.Count > 0)
                    {
                        return Origen = "Clientes";
                    }
                }
                return string.Empty;
            }
            catch (Exception)
            {
                // Every exception, including a failed query, returns the same empty string as "not
                // found". Callers cannot tell the two cases apart.
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Same per-RFC newest-row listing as the four-argument overload, with the cursor further
        /// limited to the RFCs in ListaRFC. An empty list becomes '' and matches nothing.
        /// </summary>
        public DataTable GetListaRFC(string FHAINI, string FHAFIN, string Campo, string Origen,string ListaRFC)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();
            string FHACamp = string.Empty;
            string Where69 = string.Empty;
            string Origen69 = string.Empty;
            try
            {
                if (Campo == "Todos")
                {
                    FHACamp = " ";
                    if (Origen == "Todos")
                    {
                        Where69 = " ";
                    }
                    else
                    {
                        Where69 = string.Format(" and origen ='{0}'", EscapeSql(Origen));
                    }

                }
                else
                {
                    FHACamp = string.Format(" and dateadd(dd, datediff(dd, 0, {0}), 0) BETWEEN dateadd(dd, datediff(dd, 0, '{1}'), 0) and dateadd(dd, datediff(dd, 0, '{2}'), 0)", QuoteIdentifier(Campo), EscapeSql(FHAINI), EscapeSql(FHAFIN));
                    if (Origen == "Todos")
                    {
                        Where69 = " ";
                    }
                    else
                    {
                        Where69 = string.Format(" and origen ='{0}'", EscapeSql(Origen));
                    }
                }
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (string.IsNullOrEmpty(ListaRFC)) ListaRFC = "''";
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.AppendLine("create table #DocDi (RFC Nvarchar(30),Adjunto BIT)");
                    sqlCommand.AppendLine(string.Format("insert into #DocDi select RFC,CAST (1 as bit) from {0} where NUM_DOC >0 and TipoArticulo =0", HeaderTableNameDocs));
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),[Message] nvarchar(max),Persona nvarchar(1000),FechaInicial nvarchar(100),FechaPublicacion nvarchar(100),Origen nvarchar(50),Marcar Bit, Adjuntos BIT)");
                    sqlCommand.AppendLine("declare @ID int");
                    sqlCommand.AppendLine("declare @RFC nvarchar(30)");
                    sqlCommand.AppendLine("set @ID =0");
                    sqlCommand.AppendLine("set @RFC =''");
                    sqlCommand.AppendLine("DECLARE #ListaNegra CURSOR FOR ");
                    // The RFC list, date range and origin filters apply only to which RFCs enter
                    // the cursor. The row inserted for each is still that RFC's newest active row.
                    sqlCommand.AppendLine(string.Format("SELECT distinct rfc from {0} where num_doc>0 and rfc in({1}) {2} {3}", HeaderTableName, SqlValueList(ListaRFC), FHACamp, Where69));
                    sqlCommand.AppendLine("OPEN #ListaNegra  ");
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra   ");
                    sqlCommand.AppendLine("INTO @RFC");
                    sqlCommand.AppendLine("WHILE @@FETCH_STATUS = 0  ");
                    sqlCommand.AppendLine("BEGIN  ");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select top 1 A69.num_doc,A69.rfc,A69.RazonSocial, A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.[Message],A69.Persona,A69.FechaInicial,A69.FechaPublicacion,A69.Origen,0,Dc.Adjunto");
                    sqlCommand.AppendLine(string.Format("from {0} A69", HeaderTableName));
                    sqlCommand.AppendLine(string.Format("left outer join  #DocDi Dc on A69.RFC collate SQL_Latin1_General_CP1_CI_AS =Dc.RFC "));
                    sqlCommand.AppendLine(string.Format("where num_doc >0 and A69.RFC =@RFC order by A69.FHA_ALTA desc"));
                    sqlCommand.AppendLine("FETCH NEXT FROM #ListaNegra INTO @RFC");
                    sqlCommand.AppendLine("END");
                    sqlCommand.AppendLine("CLOSE #ListaNegra");
                    sqlCommand.AppendLine("DEALLOCATE #ListaNegra ");
                    sqlCommand.AppendLine("select ID,RFC,RazonSocial,Tipo,IsArticulo69,EstatusInvestigacion,[Message],Persona,cast ((FechaInicial) as date )as FechaInicial,cast((FechaPublicacion) as date) as FechaPublicacion,Origen,Marcar,Adjuntos  from #Articulo69 ");
                    sqlCommand.AppendLine("order by ID,Origen");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #DocDi");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Soft-deletes every active row of the RFC by negating NUM_DOC, so an RFC with three rows
        /// has all three negated. It returns int.MinValue when there is no book table.
        /// </summary>
        public int DeleteByRFC(string RFC)
        {
            try
            {
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string sqlCommand = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC >0 and RFC='{1}';", HeaderTableName, EscapeSql(RFC));
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCommand, ConnectionString));
                }
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Negates every active row whose RFC is NOT in the list, so only the listed RFCs stay. For
        /// example, 'A','B' keeps A and B and soft-deletes the rest. An empty list gives in (),
        /// which SQL Server rejects.
        /// </summary>
        public int DeleteByListRFC(string RFCs)
        {
            try
            {
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // The not in logic means an empty or wrong list would affect every other row.
                    // The list must contain every RFC that should stay.
                    string sqlCommand = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC >0 and not RFC in ({1});", HeaderTableName, SqlValueList(RFCs));
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCommand, ConnectionString, 999));
                }
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Installs fn_Articulo69_EstatusRFC from the embedded script. If the function already
        /// exists, the script is switched to ALTER so a second run does not fail.
        /// </summary>
        public int CreateSqlFunctionArticulo69_EstatusRFC()
        {
            try
            {
                string sqlCommand = Resources.fn_Articulo69_EstatusRFC;
                // The existence check takes no connection string, while the script runs on
                // ConnectionString. Every CREATE FUNCTION text in the script is replaced, not only
                // the first.
                if (SqlHelper.StoreProcedureExists("fn_Articulo69_EstatusRFC")) sqlCommand = sqlCommand.Replace("CREATE FUNCTION", "ALTER FUNCTION");
                return SqlHelper.ExecuteNonQuery(sqlCommand, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CreateSqlFunctionArticulo69_EstatusRFC: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Renames four old status values to new ones in one batch. No new value equals any old
        /// value, so the order of the updates does not matter. Running it again changes nothing,
        /// because the old values are gone after the first run.
        /// </summary>
        public void ActualizacionNuevosEstatus()
        {
            string sqlCommand = string.Format("UPDATE {0} SET EstatusInvestigacion = {1} WHERE EstatusInvestigacion = {2} and NUM_DOC>0;", BookName, "'En Plazo'", "'Pendiente'");
            sqlCommand += string.Format("UPDATE {0} SET EstatusInvestigacion = {1} WHERE EstatusInvestigacion = {2} and NUM_DOC>0;", BookName, "'Presentado'", "'En Proceso'");
            sqlCommand += string.Format("UPDATE {0} SET EstatusInvestigacion = {1} WHERE EstatusInvestigacion = {2} and NUM_DOC>0;", BookName, "'Resolución positiva'", "'Finalizado'");
            sqlCommand += string.Format("UPDATE {0} SET EstatusInvestigacion = {1} WHERE EstatusInvestigacion = {2} and NUM_DOC>0;", BookName, "'Resolución negativa'", "'Remover Estatus'");
            SqlHelper.ExecuteScalar(sqlCommand, ConnectionString, 999);
        }

        /// <summary>
        /// Returns the listed NUM_DOC rows that have a non-empty status. FechaActualizacion is
        /// FHA_CAMBIO, or FHA_ALTA when FHA_CAMBIO is null. Repeated RFCs are reduced the same way
        /// as in GetListaRFC().
        /// </summary>
        public DataTable GetListaRFCById(string ListaRFC)
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (string.IsNullOrEmpty(ListaRFC)) ListaRFC = "''";
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.Clear();
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),FechaInicial nvarchar(100),Origen nvarchar(50),FechaActualizacion Nvarchar(50))");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    // IIF falls back to FHA_ALTA only when FHA_CAMBIO is null. A row never changed
                    // reports its creation date.
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.FechaInicial,A69.Origen, IIF(A69.FHA_CAMBIO is null,A69.FHA_ALTA,A69.FHA_CAMBIO)");
                    sqlCommand.AppendLine("from RFCArticulo69 A69");
                    sqlCommand.AppendLine(string.Format("where num_doc > 0 and NUM_DOC in ({0})", SqlValueList(ListaRFC)));
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- RFCs duplicados");
                    sqlCommand.AppendLine("select rfc, origen, max(fechainicial) as FechaInicial into #Duplicados from #Articulo69 ");
                    sqlCommand.AppendLine("where rfc in (SELECT RFC FROM #Articulo69 GROUP BY RFC HAVING COUNT(RFC)>1) group by rfc, origen");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine(" -- Registros que salvaremos, la fecha de inicio mas reciente de la publicacion");
                    sqlCommand.AppendLine("select d.rfc, d.origen, d.fechainicial, a.Id");
                    sqlCommand.AppendLine("into #Salvados");
                    sqlCommand.AppendLine("from #Duplicados d left outer join #Articulo69 a on (a.rfc = d.rfc and a.Origen = d.Origen and a.FechaInicial = a.FechaInicial and a.Id in (select top 1 x.id from #Articulo69 x where x.rfc = d.RFC and x.Origen = d.Origen and x.FechaInicial = d.FechaInicial))");
                    sqlCommand.AppendLine("order by d.RFC, d.Origen, d.FechaInicial");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Boramos los registros duplicados");
                    sqlCommand.AppendLine("delete #Articulo69");
                    sqlCommand.AppendLine("where RFC in (SELECT a.RFC FROM #Articulo69 a GROUP BY a.RFC HAVING COUNT(a.RFC)>1)");
                    sqlCommand.AppendLine("and ID not in (select s.Id from #Salvados s)");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Resultado Final...");
                    sqlCommand.AppendLine("select ID, RFC, RazonSocial, Tipo, IsArticulo69, EstatusInvestigacion, cast((FechaInicial) as date) as FechaInicial, Origen,cast((FechaActualizacion) as date) as FechaActualizacion from #Articulo69 ");
                    // The comparison with '' also drops rows whose status is NULL, because NULL <>
                    // '' is not true in SQL.
                    sqlCommand.AppendLine("where EstatusInvestigacion <> ''");
                    sqlCommand.AppendLine("order by RFC");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #Duplicados ");
                    sqlCommand.AppendLine("drop table #Salvados");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same reduction as GetListaRFCById, but over every active row that has a status. It
        /// serves as a status history with one row per RFC and origin.
        /// </summary>
        public DataTable GetLista_RFCHistorialEstatus()
        {
            DataTable Dt_ListaFac = new DataTable();
            StringBuilder sqlCommand = new StringBuilder();

            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableNameDocs = CLS_MAESTRA.GetHeaderTableName("Digitalizador_Articulo69");
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    sqlCommand.Clear();
                    sqlCommand.AppendLine("create table #Articulo69 (ID int,RFC nvarchar(30),RazonSocial nvarchar(2000),Tipo nvarchar(50),IsArticulo69 bit,EstatusInvestigacion nvarchar(150),FechaInicial nvarchar(100),Origen nvarchar(50),FechaActualizacion Nvarchar(50))");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("insert into #Articulo69 ");
                    sqlCommand.AppendLine("select A69.num_doc,A69.rfc,A69.RazonSocial,A69.Tipo,A69.IsArticulo69,");
                    sqlCommand.AppendLine("A69.EstatusInvestigacion,A69.FechaInicial,A69.Origen, CASE WHEN A69.FHA_CAMBIO is null THEN A69.FHA_ALTA ELSE A69.FHA_CAMBIO END");
                    sqlCommand.AppendLine("from RFCArticulo69 A69");
                    // Rows with no status are filtered out before the duplicate reduction. An
                    // RFC's latest row without a status therefore does not hide an older row that
                    // has one.
                    sqlCommand.AppendLine("where num_doc > 0 and ISNULL(A69.EstatusInvestigacion,'')<>''");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- RFCs duplicados");
                    sqlCommand.AppendLine("select rfc, origen, max(fechainicial) as FechaInicial into #Duplicados from #Articulo69 ");
                    sqlCommand.AppendLine("where rfc in (SELECT RFC FROM #Articulo69 GROUP BY RFC HAVING COUNT(RFC)>1) group by rfc, origen");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine(" -- Registros que salvaremos, la fecha de inicio mas reciente de la publicacion");
                    sqlCommand.AppendLine("select d.rfc, d.origen, d.fechainicial, a.Id");
                    sqlCommand.AppendLine("into #Salvados");
                    sqlCommand.AppendLine("from #Duplicados d left outer join #Articulo69 a on (a.rfc = d.rfc and a.Origen = d.Origen and a.FechaInicial = a.FechaInicial and a.Id in (select top 1 x.id from #Articulo69 x where x.rfc = d.RFC and x.Origen = d.Origen and x.FechaInicial = d.FechaInicial))");
                    sqlCommand.AppendLine("order by d.RFC, d.Origen, d.FechaInicial");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Boramos los registros duplicados");
                    sqlCommand.AppendLine("delete #Articulo69");
                    sqlCommand.AppendLine("where RFC in (SELECT a.RFC FROM #Articulo69 a GROUP BY a.RFC HAVING COUNT(a.RFC)>1)");
                    sqlCommand.AppendLine("and ID not in (select s.Id from #Salvados s)");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("-- Resultado Final...");
                    sqlCommand.AppendLine("select ID, RFC, RazonSocial, Tipo, IsArticulo69, EstatusInvestigacion, cast((FechaInicial) as date) as FechaInicial, Origen,cast((FechaActualizacion) as date) as FechaActualizacion from #Articulo69 ");
                    sqlCommand.AppendLine("where EstatusInvestigacion <> ''");
                    sqlCommand.AppendLine("order by RFC");
                    sqlCommand.AppendLine("");
                    sqlCommand.AppendLine("drop table #Articulo69");
                    sqlCommand.AppendLine("drop table #Duplicados ");
                    sqlCommand.AppendLine("drop table #Salvados");
                    return Dt_ListaFac = SqlHelper.ExecuteDatatable(sqlCommand.ToString(), ConnectionString, 999);
                }
                return Dt_ListaFac;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        //Carga de listas negras
        public void LoadBlacklistIndividual(LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack CallBack)
        {
            // Runs the full list refresh and reports progress through CallBack. It creates the
            // tables, downloads every CSV, reads both catalogue dates, zips the files, stages each
            // file, and merges them. Any exception is reported as an ErrorEnProceso event and not
            // rethrown. Because the structure methods add columns, a second call on the same
            // instance fails with duplicate columns.
            string ConfigFile = "";
            try
            {
                //revisamos si existe la tabla de LN69
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Revisamos si existe las tablas"});
                // The tables must exist before ProcessFiles truncates and bulk-loads them, so this
                // step comes first.
                CreateTablesln();
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Cargamos la configuracion" });

                List<string> Listado = new List<string>();
                // Each entry holds four fields joined by |: file name, staging table, article (69
                // or 69B), and the ConfigLN property that holds the URL. ProcessFiles and
                // DeleteAndDownloadFiles both split on this format.
                Listado.Add("cancelados.csv|fileCancelados|69|Cancelados");
                Listado.Add("condonadosMultas.csv|fileCondonadosMultas|69|CondonadosMultas");
                Listado.Add("condonadosMercantil.csv|fileCondonadosMercantil|69|CondonadosConcursoMercantil");
                Listado.Add("condonadosRecargos.csv|fileCondonadosRecargos|69|CondonadosRecargos");
                Listado.Add("condonadosDecreto.csv|fileCondonadosDecreto|69|CondonadosDecreto");
                Listado.Add("retornoInversiones.csv|fileRetornoInversiones|69|RetornoInversiones");
                Listado.Add("exigibles.csv|fileExigibles|69|Exigibles");
                Listado.Add("firmes.csv|fileFirmes|69|Firmes");
                Listado.Add("noLocalizados.csv|fileNoLocalizados|69|NoLocalizados");
                Listado.Add("sentencias.csv|fileSentencias|69|Sentencias");
                Listado.Add("eliminados.csv|fileEliminados|69|Eliminados");
                Listado.Add("Definitivos.csv|fileDefinitivos|69B|Definitivos");
                Listado.Add("Desvirtuados.csv|fileDesvirtuados|69B|Desvirtuados");
                Listado.Add("Presuntos.csv|filePresuntos|69B|Presuntos");
                Listado.Add("SentenciasFavorables.csv|fileSentenciasFavorables|69B|SentenciasFavorables");

                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Estructura de las tablas" });
                // These add columns to Dt_Totales and Dt_Pruebas. ProcessFiles writes rows into
                // both, so these calls must come first.
                EstructuraResult69B();
                EstructuraTablaPruebas();

                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Descargamos los archivos" });
                // Paths are relative to the current directory, not to the executable. Both folders
                // are created if they are missing.
                string TempPathFiles = string.Format("{0}\\TEMP\\Articulo69\\Files\\", Environment.CurrentDirectory);
                string TempPathHistorial = string.Format("{0}\\TEMP\\Articulo69\\Historial\\", Environment.CurrentDirectory);

                System.IO.Directory.CreateDirectory(TempPathFiles);
                System.IO.Directory.CreateDirectory(TempPathHistorial);

                // Every file is downloaded before any is processed. A failed download stops the
                // whole refresh before staging starts.
                foreach (string file in Listado)
                {
                    //Se descarga cada uno de los archivos csv.
                    DeleteAndDownloadFiles(TempPathFiles, file);
                }
                // Both dates come after the downloads, because those fill ConfigLN, and before
                // ProcessFiles, which writes them into every staged row.
                FechaPublicacionSAT_69B = VerificarFechaActualizaionSAT(ConfigLN.URLCatalogo69B, "Listado69B");
                FechaPublicacionSAT_69 = VerificarFechaActualizaionSAT(ConfigLN.URLCatalogo69, "Listado69");
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Comprimir Archivos" });
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(TempPathFiles);
                    // The archive name is LN- followed by year, two-digit month and day, a dash,
                    // and two-digit hour, minute and second. A second refresh in the same second
                    // overwrites the earlier zip.
                    zip.Save(string.Format("{0}LN-{1}{2}{3}-{4}{5}{6}.zip",TempPathHistorial, DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"), DateTime.Now.Hour.ToString("D02"), DateTime.Now.Minute.ToString("D2"), DateTime.Now.Second.ToString("D2")));
                }
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Procesando archivos" });
                foreach (string file in Listado)
                {
                    ProcessFiles(TempPathFiles, file);
                }
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "MensajeAlSplash", MssgGral = "Importando a BD..." });
                // The merge script reports failure as text, not as an exception. A non-empty text
                // is turned into an exception so the catch reports it.
                string Error = InsertOrUpdateLN();
                if (!string.IsNullOrEmpty(Error)) throw new Exception(Error);

                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "TerminoProceso", MssgGral = "Proceso de actualización terminado correctamente." });
            }
            catch (Exception ex)
            {
                // ConfigFile is never assigned, so the text after the semicolon is always empty.
                string Msg = string.Format("CLS_ListanegraBAL.SaveIndividual: {0}; {1}", ex.Message, ConfigFile);
                Console.WriteLine(Msg);
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo() { StepCustom = "ErrorEnProceso", MssgError = Msg });
            }
        }

        //Eliminar el archivo descargado anteriormente y volver a descargarlo
        private void DeleteAndDownloadFiles(string path, string file)
        {
            // Resolves the URL of one entry by reflection on ConfigLN and replaces the local copy.
            // For example, firmes.csv|fileFirmes|69|Firmes reads the Firmes property and saves to
            // path + firmes.csv. An unknown property name makes GetProperty return null, which
            // throws.
            try
            {
                string file2222 = Settings.Default.ToString();
                // The configuration is reloaded from Settings on every call and stored in
                // ConfigLN. Later steps rely on this field being set.
                ConfigLN = LoadConfigLN();
                string[] properties = file.Split('|');
                string fileName = properties[0];

                System.Reflection.PropertyInfo prop = ConfigLN.GetType().GetProperty(properties[3]);
                object propName = prop.GetValue(ConfigLN, null);

                string url = prop.GetValue(ConfigLN, null).ToString();
                // The old copy is deleted first, so a failed download does not leave an earlier
                // file to be processed by mistake.
                string ArchivoeEliminar = String.Format("{0}{1}", path, fileName);                
                if (File.Exists(ArchivoeEliminar))
                {
                    File.Delete(ArchivoeEliminar);                                                                             
                }

                WebClient Web = new WebClient();
                // A single attempt without retries. Any network error propagates as a plain
                // Exception carrying the message.
                Web.DownloadFile(url, String.Format("{0}{1}", path, fileName));
            }
            catch (Exception ex)
            {
                throw new Exception (ex.Message);
            }
        }
        //Crear Tablas dentro de Archivo sql
        private void CreateTablesln()
        {
            // Runs the embedded table-creation script. Its result count is ignored, and any
            // failure is rethrown with the method name.
            try
            {
                string sqlCommand = Resources.script_CreateTablesLN.ToString();

                int Resultado = SqlHelper.ExecuteNonQuery(sqlCommand, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateTablesln: {0}", ex.Message));
            }
        }
        //Guardar archivos del SAT
        private void ExecDownload(string url, string path)
        {
            // Tries the download up to three times. Each failure is caught and uses up one
            // attempt. After the third failure it returns without error and without a file.
            try
            {
                bool Complete = false;
                int Intento = 3;
                WebClient Web = new WebClient();
                // The loop ends on the first success or once Intento reaches 0. For example, two
                // failures and then a success downloads on the third pass.
                while (!Complete && Intento > 0)
                {
                    try

                    {
                        Web.DownloadFile(url, path);
                        Complete = true;

                    }
                    catch (Exception)
                    {
                        Intento--;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("ExecDownload: {0}", ex.Message));
            }
        }
        //Obtengo todos los datos de configuracion
        private CLS_ConfigListasNegrasInfo LoadConfigLN()
        {
            // Copies every list URL, the two catalogue URLs, the temp path and the mail recipients
            // from Settings into a new object. It sets the ConfigLN field and also returns it. Any
            // failure becomes a generic configuration error.
            try
            {
                ConfigLN = new CLS_ConfigListasNegrasInfo();
                ConfigLN.Listado69B = Settings.Default.Listado69B;
                ConfigLN.Listado69 = Settings.Default.Listado69;
                ConfigLN.Cancelados = Settings.Default.Cancelados;
                ConfigLN.CondonadosMultas = Settings.Default.CondonadosMultas;
                ConfigLN.CondonadosConcursoMercantil = Settings.Default.CondonadosConcursoMercantil;
                ConfigLN.CondonadosRecargos = Settings.Default.CondonadosRecargos;
                ConfigLN.CondonadosDecreto = Settings.Default.CondonadosDecreto;
                ConfigLN.RetornoInversiones = Settings.Default.RetornoInversiones;
                ConfigLN.Exigibles = Settings.Default.Exigibles;
                ConfigLN.Firmes = Settings.Default.Firmes;
                ConfigLN.NoLocalizados = Settings.Default.NoLocalizados;
                ConfigLN.Sentencias = Settings.Default.Sentencias;
                ConfigLN.Eliminados = Settings.Default.Eliminados;
                ConfigLN.URLCatalogo69 = Settings.Default.URLCatalogo69;
                ConfigLN.Definitivos = Settings.Default.Definitivos;
                ConfigLN.Desvirtuados = Settings.Default.Desvirtuados;
                ConfigLN.Presuntos = Settings.Default.Presuntos;
                ConfigLN.SentenciasFavorables = Settings.Default.SentenciasFavorables;
                ConfigLN.URLCatalogo69B = Settings.Default.URLCatalogo69B;

                ConfigLN.TemporalPath = Settings.Default.TempPath;

                ConfigLN.EmailArticulo69 = Settings.Default.EmailArticulo69;

                return ConfigLN;
            }
            catch (Exception)
            {
                throw new Exception("Error al cargar la configuracion");
            }
        }
        //Estructura y finalizacion del resultado de descargas e importacion del procesamieto de cargas de roles y lista negras.
        public void EstructuraResult69B()
        {
            // Defines the per-file summary columns filled by ProcessFiles. Calling this twice on
            // the same table throws, because column names must be unique.
            Dt_Totales.Columns.Add("Estatus", typeof(System.String));
            Dt_Totales.Columns.Add("Articulo", typeof(System.String));
            Dt_Totales.Columns.Add("Total", typeof(System.Int32));
            Dt_Totales.Columns.Add("TotalIndividual", typeof(System.Int32));
            Dt_Totales.Columns.Add("Dif_Descargados", typeof(System.Int32));
            Dt_Totales.Columns.Add("ColumnasBD", typeof(System.Int32));
            Dt_Totales.Columns.Add("ColumnasDoc", typeof(System.Int32));
            Dt_Totales.Columns.Add("Dif_Columnas", typeof(System.Int32));
            Dt_Totales.Columns.Add("ColumExtras", typeof(System.String));
        }
        //Estructura de las tablas de pruebas que se seleccionan de manera aleatoria.
        public void EstructuraTablaPruebas()
        {
            // Defines the columns of the sampled RFC checks. Respuesta and Resultado are created
            // empty and filled only in the mail text.
            Dt_Pruebas.Columns.Add("Archivo", typeof(System.String));
            Dt_Pruebas.Columns.Add("Estatus", typeof(System.String));
            Dt_Pruebas.Columns.Add("Articulo", typeof(System.String));
            Dt_Pruebas.Columns.Add("RFC", typeof(System.String));
            Dt_Pruebas.Columns.Add("Respuesta", typeof(System.String));
            Dt_Pruebas.Columns.Add("Resultado", typeof(System.String));
        }
        //Eliminar Archivos Descargados
        private void DeleteFiles(string path, string file)
        {
            // Deletes the local copy named in the first field of a list entry, if it exists.
            try
            {
                string[] properties = file.Split('|');
                string fileName = properties[0];
                string Archivo = string.Format("{0}{1}", path, fileName);
                if (File.Exists(Archivo))
                {
                    File.Delete(Archivo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        //Procesa cada uno de los archivos y se hace una pequeña verificacion de estructura para hacer la importacion a las tablas en BD, En este Parte se resumen los resultados.
        private void ProcessFiles(string path, string file)
        {
            // Stages one CSV. It empties the staging table, maps each data row of the file onto
            // the table's own schema, bulk-loads the result, samples one RFC, and records row and
            // column counts. It reads the catalogue dates from fields, so they must be set
            // beforehand.
            string[] properties = file.Split('|');
            string fileName = properties[0];
            string BookNameP = properties[1];
            string Type = properties[2];
            string recordsAux = "";
            CultureInfo culture = new CultureInfo("es-MX");
            try
            {
                
                // Get FechaAlta
                string FHA_ALTA = DateTime.Now.ToShortDateString();
                // Truncate comes before the load, so each refresh replaces the staging table
                // instead of adding to it.
                TruncateTable(BookNameP);

                //Con este codigo obtengo la estructura de la tabla que se utilizara para poner los datos.
                DataTable Result = new DataTable();

                string Archivo = string.Format("{0}{1}", path, fileName);
                //Se carga en un dt el archivo donde se va a obtener la informacion.
                DataTable records = CLS_Excel.GetCSVFileData(Archivo);

                // top(0) returns no rows but gives the exact column layout of the staging table.
                // New rows built from it line up with the table for SqlBulkCopy.
                string query = string.Format("select top(0) * from {0}", BookNameP);

                Result = SqlHelper.ExecuteDatatable(query, ConnectionString);


                // Pads the parsed file to at least seven columns, so the fixed reads up to index 6
                // do not throw on short rows.
                while(records.Columns.Count < 7)
                {
                    records.Columns.Add();
                }

                DataRow Row;

                // 69B files hold their data starting from column 1, with a publication text on the
                // first line. 69 files start at column 0. The two branches map different
                // positions.
                if(Type=="69B")
                {                    
                    BookNameLista69B = BookNameP;
                    string[] Lines = System.IO.File.ReadAllLines(Archivo);
                    string[] Fecha = Lines[0].Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                    // Takes the first comma-separated piece of the first line and keeps the text
                    // from character 27 onward. A shorter piece makes Substring throw.
                    FechaPublicacionDOC_69B = Fecha[0].Substring(27);
                    foreach (DataRow record in records.Rows)
                    {
                        // Rows with an empty column 1 are skipped, and so are header rows whose
                        // column 1 contains RFC.
                        if (!string.IsNullOrEmpty(record[1].ToString()))
                            if (!record[1].ToString().Contains("RFC"))
                            {
                                // A row whose RFC cell equals this literal string is skipped and
                                // not staged.
                                if (record[1].ToString().Trim() == "XXXXXXXXXXXX")
                                {
                                    continue;
                                }

                                Row = Result.NewRow();
                                recordsAux = record[0].ToString();
                                string FechaPublicado = record[5].ToString();

                                // FHA_ALTA is today's date read back from its short-date text, so
                                // it carries no time. FHA_CAMBIO is given the same value.
                                Row["FHA_ALTA"] = Convert.ToDateTime(FHA_ALTA);
                                Row["FHA_CAMBIO"] = Convert.ToDateTime(FHA_ALTA);
                                Row["USUARIO"] = "LORVAVEX";
                                Row["RFC"] = record[1].ToString();
                                // Apostrophes are stripped from the name, so later SQL built from
                                // this column needs no escaping for them.
                                Row["Nombre"] = record[2].ToString().Replace("'", "");
                                Row["Tipo"] = record[3].ToString();
                                Row["Infosatpresunto"] = record[4].ToString();
                                Row["fhasatpresunto"] = FechaPublicado;
                                Row["Infodofpresunto"] = record[6].ToString();
                                
                                // The three 69B tables with later stages read columns 7 to 16 (15
                                // for SentenciasFavorables). Padding covers only seven, so these
                                // files must really have those columns. Presuntos has no case and
                                // stops at column 6.
                                switch (BookNameP)
                                {
                                    case "fileDefinitivos":
                                        Row["fhasatdesvirtuaron"] = record[7].ToString();
                                        Row["Infodesvirtuaron"] = record[8].ToString();
                                        Row["fhadofdesvirtuaron"] = record[9].ToString();
                                        Row["Infodefinitivo"] = record[10].ToString();
                                        Row["fhasatdefinitivos"] = record[11].ToString();
                                        Row["fhadofdefinitivos"] = record[12].ToString();
                                        Row["Infosentenciafavorable"] = record[13].ToString();
                                        Row["fhasatsentenciafavorable"] = record[14].ToString();
                                        Row["Infosentenciafavorable2"] = record[15].ToString();
                                        Row["fhadofsentenciafavorable"] = record[16].ToString();
                                        break;
                                    case "fileDesvirtuados":
                                        Row["fhasatdesvirtuaron"] = record[7].ToString();
                                        Row["Infodesvirtuaron"] = record[8].ToString();
                                        Row["fhadofdesvirtuaron"] = record[9].ToString();
                                        Row["Infodefinitivo"] = record[10].ToString();
                                        Row["fhasatdefinitivos"] = record[11].ToString();
                                        Row["fhadofdefinitivos"] = record[12].ToString();
                                        Row["Infosentenciafavorable"] = record[13].ToString();
                                        Row["fhasatsentenciafavorable"] = record[14].ToString();
                                        Row["Infosentenciafavorable2"] = record[15].ToString();
                                        Row["fhadofsentenciafavorable"] = record[16].ToString();
                                        break;
                                    case "fileSentenciasFavorables":
                                        Row["fhasatdesvirtuaron"] = record[7].ToString();
                                        Row["Infodesvirtuaron"] = record[8].ToString();
                                        Row["fhadofdesvirtuaron"] = record[9].ToString();
                                        Row["Infodefinitivo"] = record[10].ToString();
                                        Row["fhasatdefinitivos"] = record[11].ToString();
                                        Row["fhadofdefinitivos"] = record[12].ToString();
                                        Row["Infosentenciafavorable"] = record[13].ToString();
                                        Row["fhasatsentenciafavorable"] = record[14].ToString();
                                        Row["fhadofsentenciafavorable"] = record[15].ToString();
                                        break;
                                }

                                Row["Descargado"] =false;
                                Row["Eliminado"] = false;
                                // Every 69B row gets the same catalogue date and document date,
                                // read before processing.
                                Row["FHA_CAMBIO_SAT"] = FechaPublicacionSAT_69B;
                                Row["FHA_CAMBIO_DOC"] = FechaPublicacionDOC_69B;
                                Result.Rows.Add(Row);
                            }
                    }
                    // Keeps a reference to the last 69B staging table. That table is disposed at
                    // the end of this method.
                    dt_lista69b = Result;
                    if (Result != null && Result.Rows.Count > 0)
                    {
                        // SqlBulkCopy without column mappings maps by position. This works only
                        // because Result was built from the table's own schema.
                        BulkIns(Result, BookNameP);
                    }
                }
                else
                {
                    if (Type == "69")
                    {
                        // 69 files carry the RFC in column 0 and the type in column 3.
                        foreach (DataRow record in records.Rows)
                        {
                            // Rows with an empty type are skipped, and so are header rows whose
                            // type contains SUPUESTO.
                            if (!string.IsNullOrEmpty(record[3].ToString()))                            
                            if (!record[3].ToString().Contains("SUPUESTO"))
                            {
                                    if (record[0].ToString().Trim() == "XXXXXXXXXXXX")
                                    {
                                        continue;
                                    }
                                Row = Result.NewRow();
                                    string FechaPublicado = record[4].ToString();

                                Row["FHA_ALTA"] = Convert.ToDateTime(FHA_ALTA);
                                Row["FHA_CAMBIO"] = Convert.ToDateTime(FHA_ALTA);
                                Row["USUARIO"] = "LORVAVEX";
                                Row["RFC"] = record[0].ToString();
                                Row["Nombre"] = record[1].ToString().Replace("'", "");
                                Row["Tipo"] = record[3].ToString();
                                Row["Persona"] = record[2].ToString();
                                Row["FechaIni"] = FechaPublicado;
                                Row["Monto"] = record[5].ToString();
                                    // A failing FechaPub assignment is ignored, so that column
                                    // stays null for those rows.
                                    try
                                    {
                                        Row["FechaPub"] = record[6].ToString();
                                    }
                                    catch { }
                                
                                Row["Eliminado"] = false;
                                Row["Descargado"] = false;
                                    Row["FHA_CAMBIO_SAT"] = FechaPublicacionSAT_69;
                                    Row["FHA_CAMBIO_DOC"] = "";
                                    Result.Rows.Add(Row);
                                }
                            }
                        if (Result != null && Result.Rows.Count > 0)
                        {
                            BulkIns(Result, BookNameP); }
                    }                        
                }
                // A summary row is created for every file, including files with no rows and types
                // other than 69 or 69B.
                Row = Dt_Totales.NewRow();

                // Adds this file's staged rows to the running total, which keeps growing across
                // files and across calls.
                Totales69 += Result.Rows.Count;
                if (Result.Rows.Count > 0)
                {


                    Random r = new Random();
                    // The upper bound of Random.Next is exclusive, so the index ranges from 0 to
                    // Count-2. With one row, Next(0,0) returns 0.
                    int rInt = r.Next(0, Result.Rows.Count - 1);


                    string Estatus = Result.Rows[rInt]["Tipo"].ToString();



                    DataRow lector = Dt_Pruebas.NewRow();
                    lector["Archivo"] = fileName;
                    lector["Estatus"] = Estatus;
                    lector["Articulo"] = Type;
                    lector["RFC"] = Result.Rows[rInt]["RFC"].ToString();
                    lector["Respuesta"] = "";
                    lector["Resultado"] = "";
                    Dt_Pruebas.Rows.Add(lector);
                }
                //revisar el total de columnas de archivo y de base de datos
                List<string> ListColumnsFileAndBD = new List<string>();
                if (Type == "69") ListColumnsFileAndBD = VerificarColumnasDocAndBD(Archivo, 0, BookNameP);
                else ListColumnsFileAndBD = VerificarColumnasDocAndBD(Archivo, 3, BookNameP);

                Row["Estatus"] = BookNameP;
                Row["Articulo"] = Type;
                Row["Total"] = Result.Rows.Count;
                Row["TotalIndividual"] = Result.Rows.Count;
                Row["Dif_Descargados"] = 0;
                // The four entries are, in order, the database column count, the file column
                // count, their difference, and the extra header names.
                Row["ColumnasBD"] = ListColumnsFileAndBD[0];
                Row["ColumnasDoc"] = ListColumnsFileAndBD[1];
                Row["Dif_Columnas"] = ListColumnsFileAndBD[2];
                Row["ColumExtras"] = ListColumnsFileAndBD[3];

                
                Dt_Totales.Rows.Add(Row);
                Result.Dispose();
            }
            catch (Exception ex)
            {
                // recordsAux holds column 0 of the last 69B row reached, to help locate the
                // failing record. It stays empty for 69 files.
                throw new Exception("Process File " + fileName + ": regitro: " + recordsAux + ex.Message);
                
            }
        }
        //Envio de correo notificando sobre los resultados de las descarhas e importacion de Lista Negras.
        public void EnviarResultadosDescargas(string Msg, List<string> ListArchivos)
        {
            // Builds an HTML summary from Dt_Totales and Dt_Pruebas and mails it to every address
            // in ConfigLN.EmailArticulo69. It needs a prior load on the same instance, because
            // ConfigLN and the table columns come from LoadBlacklistIndividual. Alerta turns on
            // when any row shows a difference or a failed check, or when Msg is non-empty.
            try
            {
                // Select needs the Articulo column, which exists only after EstructuraResult69B
                // has run.
                var rows69 = Dt_Totales.Select("Articulo='69'");
                var rows69B = Dt_Totales.Select("Articulo='69B'");
                StringBuilder strTable = new StringBuilder();
                string strTableResultados69 = string.Empty;
                string strTableResultados69B = string.Empty;
                string strTableVerificacion = string.Empty;
                bool Alerta = false;
                string Columnasbd, Columnasdoc;
                foreach (DataRow row in rows69)
                {
                    strTable.AppendFormat("<TR>{0}", Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", row["Estatus"].ToString().Replace("file",""), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", row["Total"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", row["TotalIndividual"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=95>{0}</TD>{1}", row["Dif_Descargados"].ToString(), Environment.NewLine);

                    strTable.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", row["ColumnasBD"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", row["ColumnasDoc"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=82>{0}</TD>{1}", row["Dif_Columnas"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=200>{0}</TD>{1}", row["ColumExtras"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("</TR>{0}", Environment.NewLine);
                    // Any non-zero download difference or column difference marks the mail as an
                    // alert. Once set, Alerta stays true.
                    if ((row["Dif_Descargados"].ToString() != "0" || row["Dif_Columnas"].ToString() != "0") && !Alerta)
                    {
                        Alerta = true;
                    }
                }
                strTableResultados69 = strTable.ToString();

                strTable = new StringBuilder();
                foreach (DataRow row in rows69B)
                {
                    strTable.AppendFormat("<TR>{0}", Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=114>{0}</TD>{1}", row["Estatus"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=100>{0}</TD>{1}", row["Total"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=130>{0}</TD>{1}", row["TotalIndividual"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=95>{0}</TD>{1}", row["Dif_Descargados"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", row["ColumnasBD"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", row["ColumnasDoc"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=82>{0}</TD>{1}", row["Dif_Columnas"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("<TD WIDTH=200>{0}</TD>{1}", row["ColumExtras"].ToString(), Environment.NewLine);
                    strTable.AppendFormat("</TR>{0}", Environment.NewLine);
                    if ((row["Dif_Descargados"].ToString() != "0" || row["Dif_Columnas"].ToString() != "0") && !Alerta)
                    {
                        Alerta = true;
                    }
                }
                strTableResultados69B = strTable.ToString();
                strTable = new StringBuilder();
                Columnasbd = string.Empty;
                Columnasdoc = string.Empty;
                if (Dt_Pruebas.Rows.Count > 0)
                {
                    foreach (DataRow row in Dt_Pruebas.Rows)
                    {
                        strTable.AppendFormat("<TR>{0}", Environment.NewLine);
                        strTable.AppendFormat("<TD WIDTH=146>{0}</TD>{1}", row["Archivo"].ToString(), Environment.NewLine);
                        strTable.AppendFormat("<TD WIDTH=144>{0}</TD>{1}", row["Estatus"].ToString(), Environment.NewLine);
                        strTable.AppendFormat("<TD WIDTH=85>{0}</TD>{1}", row["Articulo"].ToString(), Environment.NewLine);
                        strTable.AppendFormat("<TD WIDTH=129>{0}</TD>{1}", row["RFC"].ToString(), Environment.NewLine);
                        // The sampled RFC is looked up in the table for its article, and the value
                        // returned is shown as the stored status.
                        if (row["Articulo"].ToString() == "69")
                            Columnasbd = GetAriculo69(row["RFC"].ToString());
                        else
                            Columnasbd = GetArticulo69B(row["RFC"].ToString());
                        // For the eliminados file, an empty lookup is the expected result. For
                        // every other file, the lookup must equal the sampled Tipo once both are
                        // trimmed.
                        if (row["Archivo"].ToString() == "eliminados.csv")
                            Columnasdoc = Columnasbd.Trim() == string.Empty ? "Correcto" : "Incorrecto";
                        else
                            Columnasdoc = Columnasbd.Trim() == row["Estatus"].ToString().Trim() ? "Correcto" : "Incorrecto";
                        strTable.AppendFormat("<TD WIDTH=124>{0}</TD>{1}", Columnasbd, Environment.NewLine);
                        strTable.AppendFormat("<TD WIDTH=92>{0}</TD>{1}", Columnasdoc, Environment.NewLine);
                        strTable.AppendFormat("</TR>{0}", Environment.NewLine);
                        if (Columnasdoc== "Incorrecto" && !Alerta)
                        {
                            Alerta = true;
                        }
                    }
                }
                strTableVerificacion = strTable.ToString();

                string ResultImportacion = "";
                // An empty Msg means the import succeeded. Any text is shown in red and also
                // forces the alert.
                if (string.IsNullOrEmpty(Msg))
                {
                    ResultImportacion = "<b>Resultados de Importacion: </b> <font color='#000099'><b>Importacion Satisfactoria.</b></font>";
                }
                else
                {
                    ResultImportacion = string.Format("<b>Resultados de Importacion: </b> <font color='#FF0000'> <b>Error ({0})</b></font>", Msg);
                    Alerta = true;
                }
                // The template placeholders are replaced one by one. A placeholder missing from
                // the template is simply left alone without error.
                string FinalEmail = Resources.BodyListasNegrasResumen.Replace("@TituloEncabezado", "Tabla de diferencias en resultados de descargas e importacion de las lista negras 69 y 69B.");
                FinalEmail = FinalEmail.Replace("@ResImp", ResultImportacion);

                //Titulos de ambos Articulo 69 y 69b
                FinalEmail = FinalEmail.Replace("@TituloB", "Resumen Listado de contribuyentes (Artículo 69-B del Código Fiscal de la Federación)");
                FinalEmail = FinalEmail.Replace("@Titulo69", "Resumen Listado de contribuyentes (Artículo 69 del Código Fiscal de la Federación)");

                //Tabla de los 2 Resumenes(69. 69B)
                FinalEmail = FinalEmail.Replace("@Row69", strTableResultados69);
                FinalEmail = FinalEmail.Replace("@RowB", strTableResultados69B);
                FinalEmail = FinalEmail.Replace("@RowVer",strTableVerificacion);

                // Split always returns at least one element, so the count check passes even for an
                // empty setting. The first address is then an empty string.
                List<string> To = ConfigLN.EmailArticulo69.Split(';').ToList();
                if (To != null && To.Count > 0)
                {
                    CLS_ClientConfiguration Config = new CLS_ClientConfiguration();
                    var DatSql = Config.GetConfig();                    
                    if (!((DatSql) == null))
                    {
                        var strSubject = "Resumen de Diferencias en lista Negras";
                        var strBody = "Resumen de Diferencia de descargas de listas negras del articulo 69 y 69-B";

                        // The first address is passed separately and the full list as well, and
                        // the subject and body both get Alerta in front when an alert was raised.
                        LORVAVEX.PROCNASA.BusinessLayer.CLS_Email.SendEmailMessage(DatSql.SmtpServer,
                            DatSql.SmtpPort, DatSql.SmtpLogin, DatSql.SmtpPass, To[0],
                            Alerta ? "Alerta " + strSubject : strSubject, To, Alerta ? "Alerta " + strBody : strBody, FinalEmail);
                           
                    }
                }
            }

            catch (Exception ex)
            {
                string MsgError = string.Format("CLS_ListanegraBAL.EnviarResultadosDescargas: {0}", ex.Message);
                Console.WriteLine(MsgError);
                throw new Exception(string.Format("EnviarResultadosDescargas: {0}", MsgError));
            }
        }
        #region "Metodos"
        //Metodo para obtener la fecha de actualizacion publicada en el catalogo del SAT.
        public string VerificarFechaActualizaionSAT(string URL,string Articulo)
        {            
            // Downloads the catalogue page and returns the text after the line holding Información
            // actualizada. It writes the page to a temporary file under ConfigLN.DescargasPath,
            // reads it line by line, and deletes it again. ConfigLN must already be loaded.
            WebClient Web = new WebClient();
            string Result = string.Empty;
            // The URL is the configured catalogue link with its vinculo.html?page= part removed,
            // which leaves the base page that is downloaded.
            string UrlBase = URL.Replace("vinculo.html?page=", "");
            string DocCatalogo = Web.DownloadString(UrlBase);

            // The temporary file is named after Articulo, for example Listado69B.txt. Any existing
            // copy is deleted first.
            string rgex_pattern = string.Format("{0}{1}.txt", ConfigLN.DescargasPath, Articulo);
            if (File.Exists(rgex_pattern))
            {
                File.Delete(rgex_pattern);
            }
            using (StreamWriter outputFile = File.CreateText(rgex_pattern))
            {
                outputFile.WriteLine(DocCatalogo);
            }

            StreamReader reader = new StreamReader(rgex_pattern);
            string Linea;
            bool FlagFecha = false;
            // The loop stops only when the marker line is found. If the page lacks it, ReadLine
            // returns null at the end and Contains throws.
            while (!FlagFecha)
            {
                Linea = reader.ReadLine();
                if (Linea.Contains("<td class=\"auto-style2\" ") && Linea.Contains("Información actualizada"))
                {
                    
                    FlagFecha = true;
                    // Splitting on > with empty entries removed leaves the opening td tag in
                    // Parts[0] and the cell text plus </td in Parts[1].
                    string[] Parts = Linea.Split(new char[] { '>' }, StringSplitOptions.RemoveEmptyEntries);
                    // Removes the leading phrase, every period, and the closing tag fragment, so
                    // only the date text from the page remains.
                    Result = Parts[1].ToString().Replace("Información actualizada al ", "").Replace(".", "").Replace("</td", "");

                }
            }
            reader.Close();
            if (File.Exists(rgex_pattern))
            {
                File.Delete(rgex_pattern);
            }
            return Result;
        }
        //Metodo para verificar total de columnas del archivo y de la BD cuando se hace la importacion d eun modo mas personalizado
        public List<string> VerificarColumnasDocAndBD(string FilePath, int Fila, string BookNameP)
        {

            // Counts the non-empty header cells of the file and compares them with
            // TotalColumnasBD. It returns the database count, the file count, the difference, and
            // the cleaned names of extra header cells joined by ;. Cells are split on plain
            // commas, so quoted commas count as separate cells.
            int DifColumna = 0;
            int totalcolumnasArchivo = 0;
            int totalcolumnasBD = 0;
            CLS_Articulo69DAL CLS_Articulo69DAL = new CLS_Articulo69DAL();
            List<string> Resultado = new List<string>();
            StreamReader reader = new StreamReader(FilePath, Encoding.GetEncoding(1252));

            string[] Lines = new string[] { "" };
            string ColumnasExtras = "";
            // With Fila 0 the first line is the header, and all its non-empty cells count.
            if (Fila == 0)
            {
                Lines = reader.ReadLine().Split(',');
                foreach (var item in Lines) if (!string.IsNullOrEmpty(item)) totalcolumnasArchivo++;
            }
            else
                for (int i = 1; i <= Fila; i++)
                {
                    Lines = reader.ReadLine().Split(',');
                    if (Fila == i)
                    {
                        foreach (var item in Lines) if (!string.IsNullOrEmpty(item)) totalcolumnasArchivo++;
                        totalcolumnasArchivo = totalcolumnasArchivo - 1;
                    }
                }

            // A new instance is used, so this count runs on the global system connection and not
            // on this instance's ConnectionString.
            totalcolumnasBD = CLS_Articulo69DAL.TotalColumnasBD(BookNameP);

            DifColumna = totalcolumnasArchivo - totalcolumnasBD;
            Resultado.Add(totalcolumnasBD.ToString());
            Resultado.Add(totalcolumnasArchivo.ToString());
            Resultado.Add(DifColumna.ToString());

            if (DifColumna > 0)
            {
                // Walks from the database count up to the file count inclusive. For example, 7 and
                // 9 read Lines[7] to Lines[9]. Out-of-range indexes are swallowed by the catch.
                for (int i = totalcolumnasBD; i <= totalcolumnasArchivo; i++)
                {
                    try {
                    ColumnasExtras = ColumnasExtras + RemoveSpecialCharacters(Lines[i].ToString()) + ";";
                    }
                    catch { }
                }
                if (!string.IsNullOrWhiteSpace(ColumnasExtras))
                {
                    // Removes the trailing separator, so A;B; becomes A;B.
                    ColumnasExtras = ColumnasExtras.Substring(0, ColumnasExtras.Length - 1);
                }
            }
            Resultado.Add(ColumnasExtras);
            return Resultado;
        }
        //Metodo para remover caracteres especiales.
        public string RemoveSpecialCharacters(string Str)
        {
            // Removes everything but ASCII letters, digits and underscore after a re-encoding
            // pass. For example, Fecha Pub. becomes FechaPub. Null or blank input returns an empty
            // string.
            try
            {
                if (!string.IsNullOrWhiteSpace(Str))
                {
                    Byte[] tempBytes;
                    tempBytes = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(Str);
                    string strNew = System.Text.Encoding.UTF8.GetString(tempBytes);
                    System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9_]");
                    return rgx.Replace(strNew, string.Empty);
                }
                return "";

            }
            catch (Exception ex)
            {                
                throw new Exception(String.Format("RemoveSpecialCharacters: {0}",ex.Message));
            }

        }
        public string GetArticulo69B(string RFC)
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        public string GetAriculo69(string RFC)
        {
            try
            {
                
                return "";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        //Ejecucion del script que hace la operacion de Delete and Insert.
        public string InsertOrUpdateLN()
        {
            // Runs the embedded merge script and returns the ErrMessage of its first row. An empty
            // value means success. A result without rows throws and comes back wrapped with the
            // method name.
            try
            {
                string sqlCommand = Resources.UpdateOrInsertLN.ToString();
                DataTable result = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);

                return result.Rows[0]["ErrMessage"].ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("InsertOrUpdateLN: " + ex.Message);
            }
        }
        //Bulk Insert
        public void BulkIns(DataTable dt, string TableName)
        {


            // Streams the table into TableName. SqlBulkCopy maps columns by position when no
            // mappings are given.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConnectionString))
            {
                bulkCopy.DestinationTableName = TableName;
                bulkCopy.WriteToServer(dt);
                bulkCopy.Close();


            }
        }
        //Truncate de la tabla temporal de la lista negra
        public void TruncateTable(string TableName)
        {
            // The table name goes into the SQL without quoting. Only the fixed staging names from
            // the LoadBlacklistIndividual list reach it.
            try
            {
                string query = string.Format("truncate table {0}", TableName);
                int Resultado = SqlHelper.ExecuteNonQuery(query, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("TruncateTable: " + ex.Message);
            }
        }
        //Obtener las columnas que forman la tabla de la lista negra
        public int TotalColumnasBD(string BookNameP)
        {
            // Counts the staging table's columns, leaving out the bookkeeping columns, and for the
            // named tables also Monto and FechaPub. For example, a fileFirmes table with sixteen
            // columns, among them all eleven excluded names, gives 5. This count is compared with
            // the file header.
            string OtrasColumnas = "";
            string ConnString = ConnectionString;

            if (BookNameP == "fileExigibles" || BookNameP == "fileFirmes" || BookNameP == "fileNoLocalizados" || BookNameP == "fileSentencias" )
            {
                OtrasColumnas = ",'Monto','FechaPub'";
            }
            if(BookNameP== "fileEliminados")
            {
                OtrasColumnas = ",'FechaPub'";
            }
            string query = $"SELECT count(*) FROM Information_Schema.Columns WHERE TABLE_NAME = '{BookNameP}' and COLUMN_NAME not in ('CVE_ENC','FHA_ALTA','Usuario','FHA_CAMBIO','Descargado','FHA_CAMBIO_SAT','FHA_CAMBIO_DOC','Eliminado','FechaEliminacion' {OtrasColumnas})";
            object Resultado = SqlHelper.ExecuteScalar(query, ConnString);
            return Convert.ToInt32(Resultado);
        }
        //Metodo para obtener los Boletinados
        public DataTable GetBoletinados(int tipo)
        {
            // Rebuilds the book from LN69. It truncates the table, inserts the active client
            // and/or supplier RFCs found in the list, numbers the new rows from the DBCONF_BLOQ
            // folio, and returns the rows for the chosen origin. It returns null when nothing was
            // found or there is no book table.
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);
                string HeaderTableEClient = CLS_MAESTRA.GetHeaderTableName("eSupplier");
                StringBuilder strCommand = new StringBuilder();
                strCommand.AppendLine(string.Format ("TRUNCATE TABLE {0}", HeaderTableName));
                string Where = string.Empty;
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Clients and All both insert client RFCs. Where is set to Clientes so that a
                    // clients-only call returns only those rows.
                    if (tipo == ((int)OriginType.Clients) || tipo == ((int)OriginType.All))
                    {
                        Where = "WHERE ORIGEN='Clientes'";
                        strCommand.AppendFormat ("INSERT INTO {0}(RFC,RAZONSOCIAL,TIPO,PERSONA,FECHAINICIAL,FECHAPUBLICACION,ISARTICULO69,ESTATUSINVESTIGACION,ORIGEN)",HeaderTableName);
                        strCommand.AppendLine("SELECT RFC, NOMBRE,TIPO, PERSONA,");
                        // SUBSTRING starting at 0 with length 11 returns the first 10 characters,
                        // and style 103 reads them as dd/mm/yyyy. Empty text becomes NULL.
                        strCommand.AppendLine("CASE WHEN LEN(ISNULL(FECHAINI,''))<1 THEN NULL ELSE CONVERT(DATE,SUBSTRING(FECHAINI,0,11),103)END, ");
                        strCommand.AppendLine("CASE WHEN LEN(ISNULL(FECHAPUB,''))<1 THEN NULL ELSE CONVERT(DATE,SUBSTRING(FECHAPUB,0,11),103)END,");
                        strCommand.AppendLine("1,'', 'Clientes' ");
                        strCommand.AppendLine("FROM LN69 AS LN WHERE RFC IN (SELECT RFC FROM ECLIENT WHERE NUM_DOC > 0) and isnull(ELIMINADO, 0) = 0;");
                    }
                    if (tipo == ((int)OriginType.Suppliers) || tipo == ((int)OriginType.All))
                    {
                        // If Where is still empty, only suppliers were requested. If clients were
                        // also inserted (All), Where is cleared so both origins come back.
                        if (string.IsNullOrEmpty(Where))
                        {
                            Where = "WHERE ORIGEN='Proveedores'";
                        }
                        else
                        {
                            Where = "";
                        }
                        strCommand.AppendFormat("INSERT INTO {0}(RFC,RAZONSOCIAL,TIPO,PERSONA,FECHAINICIAL,FECHAPUBLICACION,ISARTICULO69,ESTATUSINVESTIGACION,ORIGEN)", HeaderTableName);
                        strCommand.AppendLine("SELECT RFC, NOMBRE,TIPO, PERSONA, ");
                        strCommand.AppendLine("CASE WHEN LEN(ISNULL(FECHAINI,''))<1 THEN NULL ELSE CONVERT(DATE,SUBSTRING(FECHAINI,0,11),103)END, ");
                        strCommand.AppendLine("CASE WHEN LEN(ISNULL(FECHAPUB,''))<1 THEN NULL ELSE CONVERT(DATE,SUBSTRING(FECHAPUB,0,11),103)END,");
                        strCommand.AppendLine("1,'', 'Proveedores' ");
                        // The supplier filter uses the eSupplier table that was looked up.
                        // AppendFormat adds no line break, so each fragment ends with ) or ; to
                        // keep the joined SQL valid.
                        strCommand.AppendFormat("FROM LN69 AS LN WHERE RFC IN (SELECT RFC FROM {0} WHERE NUM_DOC > 0) and isnull(ELIMINADO, 0) = 0;",HeaderTableEClient);
                    }
                    strCommand.AppendLine("DECLARE @NUM_DOC NUMERIC;");
                    // Starts one below the current folio, so the first new row gets FOL_ACT
                    // itself.
                    strCommand.AppendLine("SET @NUM_DOC = ((SELECT TOP 1 FOL_ACT FROM DBCONF_BLOQ WHERE DES_BLOQ='RFCARTICULO69' AND ESTATUS='A' )-1);");
                    // SET @NUM_DOC = NUM_DOC = @NUM_DOC + 1 fills unnumbered rows one after
                    // another, and MAXDOP 1 keeps the update serial. With FOL_ACT 100, three rows
                    // get 100, 101 and 102, and the folio is then set to 103.
                    strCommand.AppendFormat("UPDATE {0} SET @NUM_DOC = NUM_DOC= @NUM_DOC + 1 WHERE NUM_DOC IS NULL  OPTION(MAXDOP 1);", HeaderTableName);
                   
                    strCommand.AppendFormat("UPDATE DBCONF_BLOQ SET FOL_ACT=@NUM_DOC+1 WHERE DES_BLOQ='{0}';", HeaderTableName);
                    strCommand.AppendFormat("SELECT * FROM {0} {1}",HeaderTableName,Where);
                    DataTable Dt_Lista = SqlHelper.ExecuteDatatable(strCommand.ToString(), ConnectionString);
                    if (Dt_Lista != null && Dt_Lista.Rows.Count > 0)
                        return Dt_Lista;
                    return null;

                }
                else return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBoletinados: {0}", ex.Message));
            }
        }
        //Metodo para obtener los resultados de los boletinados por RFC
        public DataTable GetBoletinadosRFC(string RFCs)
        {
            // Returns the LN69 rows for the listed RFCs. ID is the book's NUM_DOC, or 0 when the
            // RFC is not in the book. Every row is labelled Clientes. It returns null when nothing
            // matches or there is no book table.
            try
            {
                CLS_MAESTRA CLS_MAESTRA = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRA.GetHeaderTableName(BookName);

                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string strCommand = string.Format("select isnull({0}.NUM_DOC,0) as ID, ln.RFC,ln.Nombre as RazonSocial, ln.Tipo,'' as [Message], ln.Persona, ln.FechaIni as FechaInicial, ln.FechaPub as FechaPublicacion, 1 as IsArticulo69, '' as EstatusInvestigacion, 'Clientes' as Origen from ln69 as ln left join {0} on {0}.rfc = ln.rfc where ln.rfc in ({1})", HeaderTableName, SqlValueList(RFCs));
                    DataTable Dt_Lista = SqlHelper.ExecuteDatatable(strCommand, ConnectionString);
                    if (Dt_Lista != null && Dt_Lista.Rows.Count > 0) return Dt_Lista;

                    return null;
                }
                else return null;
            }

            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBoletinadosRFC: {0}", ex.Message));
            }
        }
        //Si el dia en curso es hoy se obtiene un true, de lo contrario un false
        public bool isVerifiedToday()
        {
            // True when the last LN69 update falls on today. A stored value at midnight today
            // gives 0 days and true, and midnight yesterday gives 1 and false. With no table, the
            // default DateTime gives a large count and false.
            DateTime fecha = FechaActualizacion();
            int dias = (DateTime.Today - fecha).Days;
            if (dias == 0) return true;
            else return false;
        }
        //Fecha actual de actualizacion
        public DateTime FechaActualizacion()
        {
            // Returns one non-null FHA_CAMBIO from ln69, or the default DateTime when the table is
            // missing or holds no value. The existence test keeps the query from failing before
            // the first load.
            try
            {
                string query = string.Format("IF (EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES  WHERE TABLE_NAME = 'ln69'))" +
                    " SELECT top 1 FHA_CAMBIO from ln69 where FHA_CAMBIO is not null" +
                    " ELSE SELECT ''");
                object FechaAct = SqlHelper.ExecuteScalar(query, ConnectionString);
                DateTime Value = new DateTime();
                if (FechaAct != null && !string.IsNullOrEmpty(FechaAct.ToString())) Value = Convert.ToDateTime(FechaAct);
                return Value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("FechaActualizacion: {0}", ex.Message));
            }
        }
        //Eliminar RFC
        public int DeleteRFC()
        {
            // Soft-deletes every active book row whose RFC is no longer active in either the
            // client or the supplier table. It returns 1 once the update has run, and 0 when
            // neither table can be found.
            try
            {
                CLS_MAESTRA CLS_MAESTRBL = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                HeaderTableName = CLS_MAESTRBL.GetHeaderTableName(BookName);
                string HeaderTableEClient = CLS_MAESTRBL.GetHeaderTableName("eClient");
                string HeaderTableESupplier = CLS_MAESTRBL.GetHeaderTableName("eSupplier");
                if (!string.IsNullOrEmpty(HeaderTableEClient) || !string.IsNullOrEmpty(HeaderTableESupplier))
                {
                    // Both left joins match only active partner rows. A row is negated only when
                    // both joins find nothing, so an RFC still listed on either side keeps its
                    // row.
                    string sqlCommand = string.Format("UPDATE A SET " +
                        "A.NUM_DOC = A.NUM_DOC * -1 from {0} A left join " +
                        "{1} c on A.rfc = c.rfc AND (C.NUM_DOC > 0) LEFT JOIN {2} P ON A.RFC = P.RFC AND (P.NUM_DOC > 0) " +
                        "where(c.rfc is null) AND(P.RFC IS NULL) AND(A.NUM_DOC > 0) ", HeaderTableName,HeaderTableEClient, HeaderTableESupplier);
                    DataTable dt = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString, 999);
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteRFC: {0}", ex.Message));
            }
        }

        #region Enums
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order. The methods compare them as ints, and
        /// GetRelatedInvoicesCallBack uses All both as an origin and as the article switch.
        /// </summary>
        public enum OriginType
        {
            All,
            Suppliers,
            Clients
        }
        #endregion
        #endregion
        #endregion
        #endregion
    }

    #endregion
}
