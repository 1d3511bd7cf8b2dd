/*
 * Reads and writes invoice metadata rows in a book whose physical header table name is looked up
 * at run time through CLS_MAESTRA. Insert and update build a fixed list of CLS_FieldValues and
 * hand it to Functions.InsertinBook or UpdateinBook, while the lookups and reports compose T-SQL
 * text and run it through SqlHelper. Several methods store the resolved name in the shared
 * HeaderTableName field before using it, so each call overwrites whatever an earlier call left
 * there. Most methods rethrow failures as a new Exception that carries only the message text.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;

using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{

    public partial class CLS_gMaestraSAT_DAL : LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer.CLS_gMaestraDAL
    {

        /// <summary>
        /// Sends the same fourteen fields as InsertMetadata, in the same order, and also passes
        /// gMaestraInfo.ID as the key of the row to update. It returns what UpdateinBook returns,
        /// or 0 when the argument is null or no header table name is found for BookName.
        /// </summary>
        public int UpdataMetadata(CLS_gMaestraInfo gMaestraInfo)
        {
            try
            {
                if (gMaestraInfo != null)
                {
                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();
                    fields.Add(new CLS_FieldValues(FieldName.uuid , gMaestraInfo.uuid, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RFCEmisor, gMaestraInfo.RFCEmisor, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RazonSocialEmisor, gMaestraInfo.RazonSocialEmisor , FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RFCReceptor, gMaestraInfo.RFCReceptor , FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RazonSocialReceptor, gMaestraInfo.RazonSocialReceptor , FieldType.String));
                    // Numeric and date values become text through their parameterless ToString(),
                    // and the FieldType tag tells the book layer how to read the text back.
                    fields.Add(new CLS_FieldValues(FieldName.Año, gMaestraInfo.Año.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.Mes, gMaestraInfo.Mes , FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.FechaTimbrado, gMaestraInfo.FechaTimbrado.ToString(), FieldType.DateTime));
                    fields.Add(new CLS_FieldValues(FieldName.Total, gMaestraInfo.Total.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.AgrupacionId, gMaestraInfo.AgrupacionId.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.FechaFacturacion, gMaestraInfo.FechaFacturacion.ToString(), FieldType.DateTime));
                    fields.Add(new CLS_FieldValues(FieldName.TipoComprobante, gMaestraInfo.TipoComprobante.ToString(), FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.Origen,gMaestraInfo.Origen.ToString(), FieldType.String));
                    // The boolean is stored as the text "1" or "0" and tagged Float, so true
                    // reaches the book as 1 and false as 0.
                    fields.Add(new CLS_FieldValues(FieldName.Cancelado, (gMaestraInfo.Cancelado ? 1 : 0).ToString(), FieldType.Float));

                    CLS_MAESTRA maestra = new CLS_MAESTRA();
                    maestra.ConnectionString = ConnectionString;
                    // The header table name only gates the write: UpdateinBook receives BookName,
                    // not this name, and a blank result makes the method return 0 without writing.
                    this.HeaderTableName = maestra.GetHeaderTableName(this.BookName);
                    if (!string.IsNullOrWhiteSpace(this.HeaderTableName))
                        return Functions.UpdateinBook(this.BookName, fields, null, gMaestraInfo.ID, ConnectionString);
                 }
                return 0;
            }
            catch (Exception ex)
            {
              
                // The new exception keeps the original message behind a method prefix, but not the
                // original exception type or its stack trace.
                throw new Exception(string.Format("UpdateMetadata: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the same field list as UpdataMetadata but passes no row ID, so InsertinBook
        /// chooses where the row goes. It returns 0 for a null argument or a blank header table
        /// name.
        /// </summary>
        public int InsertMetadata(CLS_gMaestraInfo gMaestraInfo)
        {
            try
            {
                if (gMaestraInfo != null)
                {
                    List<CLS_FieldValues> fields = new List<CLS_FieldValues>();
                    fields.Add(new CLS_FieldValues(FieldName.uuid, gMaestraInfo.uuid, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RFCEmisor, gMaestraInfo.RFCEmisor, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RazonSocialEmisor, gMaestraInfo.RazonSocialEmisor, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RFCReceptor, gMaestraInfo.RFCReceptor, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.RazonSocialReceptor, gMaestraInfo.RazonSocialReceptor, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.Año, gMaestraInfo.Año.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.Mes, gMaestraInfo.Mes, FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.FechaTimbrado, gMaestraInfo.FechaTimbrado.ToString(), FieldType.DateTime));
                    fields.Add(new CLS_FieldValues(FieldName.Total, gMaestraInfo.Total.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.AgrupacionId, gMaestraInfo.AgrupacionId.ToString(), FieldType.Float));
                    fields.Add(new CLS_FieldValues(FieldName.FechaFacturacion, gMaestraInfo.FechaFacturacion.ToString(), FieldType.DateTime));
                    fields.Add(new CLS_FieldValues(FieldName.TipoComprobante, gMaestraInfo.TipoComprobante.ToString(), FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.Origen, gMaestraInfo.Origen.ToString(), FieldType.String));
                    fields.Add(new CLS_FieldValues(FieldName.Cancelado, (gMaestraInfo.Cancelado ? 1 : 0).ToString(), FieldType.Float));

                    CLS_MAESTRA maestra = new CLS_MAESTRA();
                    maestra.ConnectionString = ConnectionString;
                    this.HeaderTableName = maestra.GetHeaderTableName(this.BookName);
                    if (!string.IsNullOrWhiteSpace(this.HeaderTableName))
                        return Functions.InsertinBook(this.BookName, fields, null, ConnectionString);
                }
                return 0;
            }
            catch (Exception ex)
            {
               
                throw new Exception(string.Format("InsertMetadata: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Finds the Num_doc of the row whose UUIDSAT equals the given text. It returns 0 when the
        /// header table name is empty or no row matches. The table name is kept in a local
        /// variable, so HeaderTableName is left unchanged.
        /// </summary>
        public int GetIDByUUID(string UUID)
        {
            try
            {
                CLS_MAESTRA oMaestra = new CLS_MAESTRA();
                oMaestra.ConnectionString = ConnectionString;

                string nombreTabla = oMaestra.GetHeaderTableName(BookName.ToString());

                if (!string.IsNullOrEmpty(nombreTabla))
                {
                    // A null UUID becomes an empty string, and each single quote is doubled so the
                    // value stays inside the SQL literal; for example O'X becomes O''X. NUM_DOC >
                    // 0 leaves out rows whose number is zero or negative.
                    string qry = string.Format("SELECT {0} FROM {1} WHERE ({2} = '{3}') AND (NUM_DOC > 0)", "Num_doc", nombreTabla, "UUIDSAT", (UUID ?? string.Empty).Replace("'", "''"));
                    DataTable dt = SqlHelper.ExecuteDatatable(qry, this.ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // When several rows share the UUID, only the first returned row is used. A
                        // value that is not an integer makes int.Parse throw, and the catch below
                        // rewraps that error.
                        return int.Parse(dt.Rows[0]["Num_Doc"].ToString());
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectsByUUID: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Hands the lookup to the base class together with the CLS_gMaestraSATFieldNames column
        /// mapping and the caller's connection string instead of ConnectionString. Both branches
        /// return the base result unchanged, null included.
        /// </summary>
        public CLS_gMaestraInfo GetEntityObjectsByUUID_Estatus(string UUID , string conn )
        {
            try
            {
                CLS_gMaestraInfo gMaestraInfo = base.GetEntityObjectsByUUID_Estatus(UUID, new CLS_gMaestraSATFieldNames(), conn );
                if (gMaestraInfo != null)
                {
                    return gMaestraInfo;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectsByUUID_Estatus: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sets FechaCambioEstatusSAT to the server's getDate() only while it is still null, so the
        /// time of the first status change is kept. FechaCancelacionSAT is overwritten on every
        /// call. Nothing runs when no header table name is found, and a null argument fails only
        /// when one is found.
        /// </summary>
        public void ActualizarFechaEstatusSAT(CLS_gMaestraInfo gMaestraInfo)
        {
            try
            {
               
                CLS_MAESTRA oMaestra = new CLS_MAESTRA();
                oMaestra.ConnectionString = this.ConnectionString;
                this.HeaderTableName = oMaestra.GetHeaderTableName(this.BookName);

                // Actualiza fechacancelacion y fechacambioestatus

                if (!string.IsNullOrWhiteSpace(this.HeaderTableName))
                {
                    // A FechaCancelacion whose Year is 1, which is what an unset DateTime holds,
                    // is written as SQL null. Any other value is quoted in yyyy-MM-dd H:mm:ss
                    // form, with an unpadded hour. ID is inserted as a bare number in the WHERE
                    // clause.
                    string qry = string.Format("update {0} set {1} = case when {1} is null then {2} else {1} end, {3} = {4} where num_doc = {5}", 
                        this.HeaderTableName, 
                        "FechaCambioEstatusSAT", 
                        "getDate()" , 
                        "FechaCancelacionSAT" , 
                        gMaestraInfo.FechaCancelacion.Year == 1 ? "null" : string.Format("'{0}'", gMaestraInfo.FechaCancelacion.ToString("yyyy-MM-dd H:mm:ss")), 
                        gMaestraInfo.ID);
                    // The affected-row count is ignored, so an ID that matches no row passes
                    // without any error.
                    SqlHelper.ExecuteNonQuery(qry, this.ConnectionString);
                }                
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ActualizarFechaEstatus: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns every column of the single header row whose NUM_DOC equals Id. The table is
        /// empty when there is no such row, which is always the case for Id of zero or less because
        /// of the NUM_DOC &gt; 0 filter. It returns null only when no header table name is found.
        /// </summary>
        public DataTable GetEntityObject(int Id)
        {
            try
            {
                CLS_MAESTRA oMaestra = new CLS_MAESTRA();
                oMaestra.ConnectionString = this.ConnectionString;
                this.HeaderTableName = oMaestra.GetHeaderTableName(this.BookName);

                if (!string.IsNullOrEmpty(this.HeaderTableName))
                {
                    string qry = string.Format("SELECT * FROM {0} WHERE (NUM_DOC > 0) AND (NUM_DOC = {1}) ", this.HeaderTableName, Id);
                    DataTable datos = SqlHelper.ExecuteDatatable(qry, this.ConnectionString);
                    return datos;
                }
            }
            catch (Exception ex)
            {              
                // Only the message is kept, with no method prefix.
                throw new Exception(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// tipo "1" reads the book's header table and "2" its detail table. "3" and any other value
        /// use Book itself as a table name.
        /// </summary>
        public DataTable GetTableSchema(string Book , string tipo)
        {
            try
            {
                CLS_MAESTRA oMaestra = new CLS_MAESTRA();
                oMaestra.ConnectionString = this.ConnectionString;
                string HeaderTableName = "";
                 switch(tipo)                 
                 {
                     case "1" :
                             HeaderTableName = oMaestra.GetHeaderTableName(Book);
                             break ;

                     case "2":
                             HeaderTableName = oMaestra.GetDetailTableName(Book);
                             break ;

                     case "3":
                             HeaderTableName = Book;
                             break;

                     default:
                            HeaderTableName = Book;
                             break;

                 }

                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // WHERE 1=0 matches no row, so the DataTable comes back with the table's
                    // columns but no data, which is all a caller needs for the column layout.
                    string qry = string.Format("SELECT * FROM {0} WHERE 1=0 ", HeaderTableName);
                    DataTable datos = SqlHelper.ExecuteDatatable(qry, this.ConnectionString);
                    return datos;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        public List<String> getuuids(String fecha)
        {
            // Style 126 turns the date into ISO 8601 text, so a prefix such as yyyy-MM matches a
            // whole month and yyyy-MM-dd a single day. The table name gMaestraSat is fixed here
            // and not looked up through the book.
            string qry = "SELECT UPPER(UUIDSAT) as UUIDSAT FROM gMaestraSat WHERE CONVERT(VARCHAR(40), fechafacturacionsat, 126) like '" + (fecha ?? string.Empty).Replace("'", "''") + "%'";
            DataTable dt = SqlHelper.ExecuteDatatable(qry, this.ConnectionString);
            // UUIDs come back upper-cased, and a NULL UUIDSAT shows up as a null entry in the
            // list.
            return dt.AsEnumerable().Select(x => x.Field<string>("UUIDSAT")).ToList();
        }

        public DataTable GetComprobantesRechazados(int ANIO, int MES, int FILTROFECHA , String ORIGEN)
        {
            StringBuilder query = new StringBuilder();
            DataTable result;

            CLS_MAESTRA oMaestra = new CLS_MAESTRA();
            oMaestra.ConnectionString = this.ConnectionString;
            // The header table of the "gMaestra" book is looked up outside the try, so a failure
            // here reaches the caller without being wrapped.
            string gMaestraTName = oMaestra.GetHeaderTableName("gMaestra");

            try
            {

                query.AppendLine("DECLARE @QUERY NVARCHAR(MAX)");
                query.AppendLine("DECLARE @ANIO float");
                query.AppendLine("DECLARE @MES float");
                query.AppendLine("DECLARE @PORFECHATIMBRADO float");
                query.AppendLine("DECLARE @ORIGEN nvarchar(MAX)");
                 query.AppendLine(String.Format("SET @ANIO ={0}", ANIO));
                 query.AppendLine(String.Format("SET @MES ={0}", MES));
                 // FILTROFECHA equal to 1 filters on FECHATIMBRADO, and any other value filters on
                 // FECHAFACTURACION.
                 query.AppendLine(String.Format("SET @PORFECHATIMBRADO ={0}", FILTROFECHA));
                 // Doubled quotes are first reduced to single ones and then every quote is
                 // doubled, so input that is already escaped is not escaped twice. For example,
                 // 'PROVEEDORES','CLIENTES' arrives in SQL as that same list, and a row passes
                 // when its own ORIGEN, wrapped in single quotes, appears in it.
                 query.AppendLine(String.Format("SET @ORIGEN ='{0}'", (ORIGEN ?? string.Empty).Replace("''", "'").Replace("'", "''")));
                
                // UUID is NOT NULL UNIQUE, so if the source query returns two rows with the same
                // UUID, the INSERT below fails and the whole batch errors.
                query.AppendLine("CREATE TABLE #RESULT(IDGMAESTRA INT, UUID NVARCHAR(50) NOT NULL UNIQUE, ORIGEN NVARCHAR(50), TIPOCOMPROBANTE NVARCHAR(50), SERIE NVARCHAR(50), FOLIO NVARCHAR(50), RFC NVARCHAR(30), RAZONSOCIAL NVARCHAR(300), FECHATIMBRADO DATETIME, FECHAFACTURACION DATETIME, SUBTOTAL FLOAT, IVA FLOAT, TOTAL FLOAT, MONEDA NVARCHAR(50), TIPOCAMBIO FLOAT, ESTATUSSAT NVARCHAR(50), ESTATUSEMPRESA NVARCHAR(50), ESTATUSINTERNO NVARCHAR(100))");
               
                // The row query is built as dynamic SQL, so the quotes inside it are doubled. The
                // gMaestra table name is pasted into the text from C#.
                query.AppendLine("SET @QUERY = N'");
                query.AppendLine("SELECT NUM_DOC, UUID, ORIGEN, TIPOCOMPROBANTE, SERIE, FOLIO, ");
                // For PROVEEDORES rows the issuer's RFC and name are used, and for every other
                // origin the receiver's. SUBTOTAL and IVA are fixed at 0, ESTATUSEMPRESA comes
                // from CANCELADO, and ESTATUSINTERNO is always RECHAZADA.
                query.AppendLine("CASE WHEN ORIGEN = ''PROVEEDORES'' THEN RFCEMISOR ELSE RFCRECEPTOR END, CASE WHEN ORIGEN = ''PROVEEDORES'' THEN RAZONSOCIALEMISOR ELSE RAZONSOCIALRECEPTOR END, FECHATIMBRADO, FECHAFACTURACION, 0,0,TOTAL,");
                query.AppendLine("MONEDA, TIPOCAMBIO, CASE WHEN CANCELADO = 0 THEN ''VIGENTE'' ELSE ''CANCELADO'' END,''RECHAZADA''");
                query.AppendLine(String.Format("FROM {0} '", gMaestraTName));
                query.AppendLine("+ ");
                query.AppendLine("CASE WHEN @PORFECHATIMBRADO = 1 THEN ' WHERE MONTH(FECHATIMBRADO) = ' + CONVERT(NVARCHAR, @MES) + ' AND YEAR(FECHATIMBRADO) = ' + CONVERT(NVARCHAR, @ANIO) + ' AND NUM_DOC > 0 AND CHARINDEX('''''''' + ORIGEN + '''''''', @ORIGEN) > 0'  ");
                query.AppendLine("ELSE ' WHERE MONTH(FECHAFACTURACION) = ' + CONVERT(NVARCHAR, @MES) + ' AND YEAR(FECHAFACTURACION) = ' + CONVERT(NVARCHAR, @ANIO) + ' AND NUM_DOC > 0 AND CHARINDEX('''''''' + ORIGEN + '''''''', @ORIGEN) > 0' END");
                // Only 36-character UUIDs pass, and only when the voucher type is none of INGRESO,
                // EGRESO, PAGO or TRASLADO. A NULL type counts as an empty string and is therefore
                // kept.
                query.AppendLine("+ ' AND LEN(UUID)=36  AND (ISNULL(TIPOCOMPROBANTE,'''')<>''INGRESO'' and ISNULL(TIPOCOMPROBANTE,'''')<>''EGRESO'' and ISNULL(TIPOCOMPROBANTE,'''')<>''PAGO'' and ISNULL(TIPOCOMPROBANTE,'''')<>''TRASLADO'')'");
                query.AppendLine("");
                query.AppendLine("INSERT INTO #RESULT(IDGMAESTRA, UUID, ORIGEN, TIPOCOMPROBANTE, SERIE, FOLIO, RFC, RAZONSOCIAL, FECHATIMBRADO, FECHAFACTURACION, SUBTOTAL, IVA, TOTAL, MONEDA, TIPOCAMBIO, ESTATUSEMPRESA, ESTATUSINTERNO)");
                // @ORIGEN goes to sp_executesql as a real parameter, while month and year are
                // already written into the dynamic text. ESTATUSSAT is left out of the column list
                // and filled in by the next step.
                query.AppendLine("EXEC SP_EXECUTESQL @QUERY, N'@ORIGEN NVARCHAR(MAX)', @ORIGEN = @ORIGEN");
                query.AppendLine("");

                query.AppendLine("UPDATE #RESULT");
                // Rows that have no matching UUIDSAT in gMaestraSAT keep ESTATUSSAT as NULL. The
                // COLLATE clause sets which collation the UUID comparison uses.
                query.AppendLine("SET #RESULT.ESTATUSSAT = CASE WHEN ISNULL(MAESTRA.CanceladoSAT,0) = 0 THEN 'VIGENTE' ELSE 'CANCELADO' END ");
                query.AppendLine("FROM gMaestraSAT  MAESTRA WHERE #RESULT.UUID = MAESTRA.UUIDSAT COLLATE MODERN_SPANISH_CI_AS");
                query.AppendLine("");

                query.AppendLine("SELECT * FROM #RESULT");
                query.AppendLine("");
                // The temp table is dropped in the same batch after it is selected, so each call
                // starts with a fresh #RESULT.
                query.AppendLine("DROP TABLE #RESULT");
                query.AppendLine("");

                result = SqlHelper.ExecuteDatatable(query.ToString(), this.ConnectionString);

                return result;
               

            }
            catch (Exception ex)
            {                
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Lists invoices from gMaestraSAT within a date range for one origin. Both the
        /// configuration read and the query use ConexionExporacion instead of
        /// this.ConnectionString.
        /// </summary>
        public DataTable GetFacturasCanceladasFenreVik(string FHAINI,string FHAFIN,bool Verificar , string TipoComprobante , string RFCEmpresa, string ConexionExporacion ,int IdConf)
        {
            StringBuilder query = new StringBuilder();
            DataTable result;
            string Filtro = string.Empty;
            string TipoFecha = string.Empty;

            CLS_GeneralConfig_Info generalConfig = new CLS_GeneralConfig_Info();
            CLS_GeneralConfig_BAL generalconfig_bal = new CLS_GeneralConfig_BAL();
            generalconfig_bal.ConnectionString = ConexionExporacion;
            // The configuration is read before the try block, so its failures are not wrapped. A
            // null result fails at the TipoFecha check inside the try.
            generalConfig = generalconfig_bal.GetGeneralConfigInfo();

            string fechaIni = (FHAINI ?? string.Empty).Replace("'", "''");
            string fechaFin = (FHAFIN ?? string.Empty).Replace("'", "''");
            string tipoComprobante = (TipoComprobante ?? string.Empty).Replace("'", "''");
            string rfcEmpresa = (RFCEmpresa ?? string.Empty).Replace("'", "''");

            try
            {
                // Only the exact text "Fecha de Timbrado" selects FechaTimbradoSAT. Every other
                // value, null included, selects FechaFacturacionSAT.
                if (generalConfig.TipoFecha == "Fecha de Timbrado")
                    TipoFecha = "FechaTimbradoSAT";
                else
                    TipoFecha = "FechaFacturacionSAT";

                // With Verificar true, every row in the range for the origin is returned. With
                // false, only rows with CanceladoSAT = 1 and a 36-character UUID are returned.
                // DATEADD(dd, DATEDIFF(dd, 0, x), 0) cuts each date to midnight, so BETWEEN
                // compares whole days and includes the end day. The TipoComprobante argument is
                // compared against OrigenSAT.
                if (Verificar)
                    Filtro = string.Format("  WHERE DATEADD(dd, DATEDIFF(dd, 0, {0}), 0) BETWEEN DATEADD(dd, DATEDIFF(dd, 0, '{1}'), 0) and DATEADD(dd, DATEDIFF(dd, 0, '{2}'), 0) and OrigenSAT='{3}'", TipoFecha,fechaIni,fechaFin,tipoComprobante );
                else
                    Filtro = string.Format("  WHERE CanceladoSAT =1 AND DATEADD(dd, DATEDIFF(dd, 0, {0}), 0) BETWEEN DATEADD(dd, DATEDIFF(dd, 0, '{1}'), 0) and DATEADD(dd, DATEDIFF(dd, 0, '{2}'), 0) and LEN(UUIDSAT)=36 and OrigenSAT='{3}'", TipoFecha,fechaIni,fechaFin,tipoComprobante );

                query.AppendLine("SELECT UUIDSAT,TipoComprobanteSAT,OrigenSAT ,FolioSAT ,SerieSAT , RFCEmisorSAT  ,RazonSocialEmisorSAT, RFCReceptorSAT , RazonSocialReceptorSAT,ISNULL(IvaSAT,0) as IvaSAT ,ISNULL(SubtotalSAT,0) as SubtotalSAT,ISNULL(TotalSAT,0) as TotalSAT,FechaCancelacionSAT,");
                query.AppendLine("case ");
                   // FechaNum is the cancellation date as yyyymmdd text, where STR(n, 2) with
                   // spaces replaced by zeros pads month and day (3 becomes "03"). It is
                   // "00000000" when there is no cancellation date.
                   query.AppendLine("when isnull(FechaCancelacionSAT,'')<>'' then ");
                   	query.AppendLine("CAST(YEAR (FechaCancelacionSAT) AS nvarchar(10)) + CAST(REPLACE(STR(MONTH (FechaCancelacionSAT), 2), SPACE(1), '0') AS nvarchar (5)) +CAST(REPLACE(STR(DAY (FechaCancelacionSAT), 2), SPACE(1), '0') AS nvarchar (5))");
                query.AppendLine("\telse ");
                query.AppendLine("\t\t'00000000'");
                // Exportado is always an empty string, and RFCEmpresa and IdConf repeat the
                // caller's values on every row.
                query.AppendLine("\tend AS FechaNum,'' as Exportado," + string.Format("'{0}' as RFCEmpresa", rfcEmpresa));
                query.AppendLine(string.Format(",{0} as IdConf", IdConf));
                query.AppendLine(string.Format("FROM gMaestraSAT"));
                query.AppendLine(string.Format("{0}", Filtro));

                result = SqlHelper.ExecuteDatatable(query.ToString(), ConexionExporacion);

                return result;
               

            }
            catch (Exception ex)
            {                
                throw new Exception(ex.Message);
            }
        }
    }
}
