/*
 * Data access for the SAT comprobante book, built on the general comprobante data layer. The
 * overridden book name and the SAT field-name objects decide every table and column this class
 * touches. Each database method first looks up the header or detail table for BookName through
 * CLS_MAESTRA, using the inherited ConnectionString, and does nothing (or returns 0 or an empty
 * string) when that lookup comes back empty. The methods then either build and run SQL text
 * directly (schema changes, a UUID lookup, a log entry) or hand lists of field values to Functions
 * for inserts and updates. GetStoredProcedureScript joins the detail, header and gMaestraSAT
 * tables into one dynamic report query.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using System.Text;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Specialises the comprobante DAL by swapping in SAT book names and SAT field-name objects, so
    /// the inherited and local SQL all target the SAT header and detail tables.
    /// </summary>
    public class CLS_gComprobanteSAT_DAL : CLS_gComprobanteDAL
    {
        public CLS_gComprobanteSAT_DAL() : base()
        {
        }

        /// <summary>
        /// Nombre del Entity Object asociado al libro.
        /// </summary>
        public override object BookDetailName
        {
            get { return "gComprobanteSATDET"; }
        }

        /// <summary>
        /// Primer libro relacionado al área de Comprobantes.
        /// </summary>
        public override object BookName
        {
            // Every table lookup and every Functions call in this class passes
            // BookName.ToString(), so changing this string moves all of them to a different book.
            get { return "gComprobanteSATENC"; }
        }

        /// <summary>
        /// Regresa un Entity Object que contiene los nombres de los campos del encabezado del libro.
        /// </summary>
        public override CLS_gComprobanteInfo.FieldNames FieldName
        {
            // Hands out the SAT field-name instance created with this object, typed as the base
            // FieldNames, so the column names placed into SQL come from the SAT subclass.
            get { return _FieldNames; }
        }

        /// <summary>
        /// Regresa un Entity Object que contiene los nombres de los campos del libro al detalle.
        /// </summary>
        public override CLS_gComprobanteDetalleInfo.FieldNames DetalleFieldName
        {
            // Same idea as FieldName, but for the detail columns used in the report query's SELECT
            // list.
            get { return _detalleFIeldNames; }
        }

        /// <summary>
        /// Devuelve el script del StoreProcedure necesario para la impresión de informes.
        /// </summary>
        /// <returns>Una cadena con la sintaxis necesaria para generar el Store Procedure, devolverá cadena vacía en 
        /// caso de que el libro no requiera de un Store Procedure.</returns>
        public override string GetStoredProcedureScript()
        {
            // Only gMaestraSAT.BookName is used, as the table name for the third join and as the
            // prefix for the gMaestra columns in the SELECT list.
            CLS_gMaestraSAT_DAL gMaestraSAT = new CLS_gMaestraSAT_DAL();
            CLS_MAESTRA MAESTRA = new CLS_MAESTRA();
            MAESTRA.ConnectionString = ConnectionString;
            String Headertablename = MAESTRA.GetHeaderTableName(BookName.ToString());
            String Detailtablename = MAESTRA.GetDetailTableName(BookName.ToString());
            // The query needs both tables, so a missing header or detail table yields an empty
            // script, which the summary above describes as "no stored procedure required".
            if(string.IsNullOrEmpty(Detailtablename) || string.IsNullOrEmpty(Headertablename)){
                return "";
            }
            else
            {
                StringBuilder Sp = new StringBuilder();

                // The whole SELECT is built as one N'...' literal stored in @nQuery and run with
                // exec at the end. This lets the id list in @gMaestraIds be spliced into the IN
                // clause as text. The script never declares @gMaestraIds, so it must already be in
                // scope, for example as a parameter, wherever this body is run.
                Sp.AppendLine("Declare @nQuery nvarchar(max)");
                // Each column is written as TABLE.COLUMN with the table name upper-cased, so
                // header, detail and gMaestra columns with the same name are not ambiguous. Every
                // fragment ends in a comma because the select list only closes at the last column
                // before FROM.
                Sp.Append("SET @nQuery = N'SELECT " +
                   Headertablename.ToUpper() + "."
                    + FieldName.IdgMaestra.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.Total.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.Subtotal.ToUpper() + "," + 
                    gMaestraSAT.BookName.ToUpper() + "."+ "TIPOCOMPROBANTESAT" + "," +
                   gMaestraSAT.BookName.ToUpper() + "." + "ORIGENSAT" + ", "
                    );
                Sp.Append(Headertablename.ToUpper() + "."
                    + FieldName.Iva.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.FechaTimbrado.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.UUID.ToUpper() + ", "
                    );
                // AppendLine and Append are mixed only for layout: any line breaks fall inside the
                // N'...' literal and are whitespace to SQL, while the trailing commas keep the
                // column list continuous.
                Sp.AppendLine(Headertablename.ToUpper() + "."
                    + FieldName.Serie.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.SelloSAT.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.SelloCFD.ToUpper() +", "
                    );
                Sp.Append(Headertablename.ToUpper() + "."
                    + FieldName.ReceptorRFC.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.ReceptorRazonSocial.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.ReceptorPais.ToUpper() + ", "
                    );
                Sp.AppendLine(Headertablename.ToUpper() + "."
                    + FieldName.ReceptorNoExterior.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.ReceptorMunicipio.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.ReceptorEstado.ToUpper() + ", "
                    );
                Sp.AppendLine(Headertablename.ToUpper() + "."
                    + FieldName.ReceptorColonia.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.ReceptorCodigoPostal.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.ReceptorCalle.ToUpper() + ", "
                    );
                Sp.Append(Headertablename.ToUpper() + "."
                    + FieldName.NoCertificadoSAT.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.FormaDePago.ToUpper() + ", "
                    + Headertablename.ToUpper() + "."
                    + FieldName.Folio.ToUpper() + ", "
                    );
                Sp.AppendLine(Headertablename.ToUpper() + "."
                    + FieldName.EmisorRFC.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.EmisorRazonSocial.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.EmisorPais.ToUpper() + ", "
                    );
                Sp.Append(Headertablename.ToUpper() + "."
                    + FieldName.EmisorNoExterior.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.EmisorMunicipio.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.EmisorEstado.ToUpper() + ", "
                    );
                Sp.AppendLine(Headertablename.ToUpper() + "."
                    + FieldName.EmisorColonia.ToUpper() + ", " +
                    Headertablename.ToUpper() + "." 
                    + FieldName.EmisorCodigoPostal.ToUpper() + ", " +
                    Headertablename.ToUpper() + "."
                    + FieldName.EmisorCalle.ToUpper() + "," +
                    Headertablename.ToUpper() + "."
                    + FieldName.ReceptorUsoCFDI + ", " + Headertablename.ToUpper()+"."+ FieldName.CfdiRelacionadoTipoRelacion+ ", " + 
                    Headertablename.ToUpper() + "."
                    + FieldName.CfdiRelacionadoUUID + ", "
                    );
                // These four gMaestra columns are written as literals rather than taken from a
                // field-name object, so renaming them in the database means editing this text.
                Sp.AppendLine(gMaestraSAT.BookName.ToUpper() + "." + "FechaFacturacionSAT".ToUpper() + ", " +
                    gMaestraSAT.BookName.ToUpper() + "." + "VersionSAT" + ", " +
                   gMaestraSAT.BookName.ToUpper() + "." + "MonedaSAT" + ", " +
                   gMaestraSAT.BookName.ToUpper() + "." + "LugarExpedicionSAT" + ",  "
                   );

                Sp.AppendLine(Headertablename.ToUpper() + "."
                      + FieldName.Descuento.ToUpper() + ", "
                      + Headertablename.ToUpper() + "."
                      + FieldName.CondicionesDePago.ToUpper() + ", "
                     );
                // From here the detail-table columns start, so each result row carries one detail
                // line together with its repeated header data.
                Sp.Append(Detailtablename.ToUpper() + "."
                    + DetalleFieldName.ValorUnitario.ToUpper() + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.Importe.ToUpper() + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.Cantidad.ToUpper() + ", "
                     );
                Sp.AppendLine(Detailtablename.ToUpper() + "."
                    + DetalleFieldName.Unidad.ToUpper() + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.NoIdentificacion.ToUpper() + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.Descripcion.ToUpper() + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.ClaveProdServ + ", " +
                    Detailtablename.ToUpper() + "."
                    + DetalleFieldName.ClaveUnidad + ", "
                    );
               Sp.AppendLine(Headertablename.ToUpper() + "." + FieldName.ReceptorResidenciafiscal.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.ReceptorNumRegIdTrib.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.PeriodicidadSAT.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.Meses.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.Exportacion.ToUpper() + ","
                );
                // The last column has no trailing comma, which closes the select list just before
                // the FROM clause on the next line.
                Sp.AppendLine(Headertablename.ToUpper() + "." + FieldName.EmisorFacAtrAdquerente.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.DomicilioFiscalReceptor.ToUpper() + "," +
                Headertablename.ToUpper() + "." + FieldName.RegimenFiscalReceptor.ToUpper() + "," +
                Detailtablename.ToUpper()+ "." + DetalleFieldName.ObjetoImp.ToUpper()
                );
                // The detail table drives the query, and headers are matched on NUM_DOC through a
                // left outer join. The inner JOIN that follows needs a gMaestraSAT row whose
                // NUM_DOC equals the header's IdgMaestra. A detail row without a header has a NULL
                // IdgMaestra there, so it is dropped from the results.
                Sp.AppendLine("FROM " + Detailtablename.ToUpper() + " LEFT OUTER JOIN "
                    + Headertablename.ToUpper() + " ON "
                    + Detailtablename.ToUpper() + ".NUM_DOC = "
                    + Headertablename.ToUpper() + ".NUM_DOC"
                    );
                Sp.AppendLine("JOIN " + gMaestraSAT.BookName.ToUpper() + " ON "
                   + gMaestraSAT.BookName.ToUpper() + "." +
                   "NUM_DOC" + " = "
                   + Headertablename.ToUpper() + "." + FieldName.IdgMaestra.ToUpper() 
               );
               // The quote right after "IN (" closes the literal, the parameter is concatenated
               // in, and ')' reopens and closes the parenthesis. For example, @gMaestraIds =
               // '12,15' produces "WHERE HEADER.IDGMAESTRA IN (12,15)" inside @nQuery.
               Sp.AppendLine(" WHERE  "
                        + Headertablename.ToUpper() + "." + FieldName.IdgMaestra.ToUpper()
                        + " IN ('+@gMaestraIds+')'"
                        );

                // Runs the assembled text; the caller receives the finished script as a string and
                // runs nothing here.
                Sp.AppendLine("exec (@nQuery)");
                return Sp.ToString();

            }
        }

        /// <summary>
        /// Método que altera la tabla gComprobanteSATENC, y le cambia el tamaño a el campo
        /// CfdiRelacionadoUUIDSAT, permitiendo guardar más de uno. 
        /// Esto solo en caso de que el campo haya sido creado en la base de 
        /// datos.
        /// </summary>
        public void AltergComprobanteENC()
        {
            // Any failure, including the table-name lookup, is caught and discarded, so the caller
            // gets no signal whether the column was widened.
            try
            {
                CLS_MAESTRA book = new CLS_MAESTRA();
                book.ConnectionString = ConnectionString;
                var tableName = book.GetHeaderTableName(BookName.ToString());
                // A book with no header table has nothing to alter, so the method ends here.
                if (string.IsNullOrEmpty(tableName))
                    // El libro existe pero no tiene tabla asociada
                    return;
                // The IF EXISTS guard makes the ALTER run only when CfdiRelacionadoUUIDSAT is
                // present. When it is, the column becomes nullable Nvarchar(4000) on every call,
                // so repeat calls change nothing further.
                string sql = string.Format(
                "IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME='{0}') AND (COLUMN_NAME='{1}')) " +
                        "BEGIN " +
                            "ALTER TABLE {0} ALTER COLUMN [{1}] Nvarchar(4000) null; " +
                        "END",
                tableName,
                "CfdiRelacionadoUUIDSAT");
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql, ConnectionString, 99);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Actualiza los valores de los campos de unestro Entity Object
        /// </summary>
        /// <param name="gComprobanteSAT">Entity Object</param>
        /// <returns>Número de registros afectados</returns>
        public Int32 UpdateMetadata(CLS_gComprobanteInfo gComprobanteSAT)
        {
            try
            {
                // A null entity skips all database work and reports 0 affected records.
                if (gComprobanteSAT != null)
                {
                    // Each entry pairs a column name from FieldName with the value as a string and
                    // a FieldType tag. Dates and numbers are turned into text with ToString, and
                    // Functions receives them in that form.
                    List<CLS_FieldValues> RowData = new List<CLS_FieldValues>();
                    
                    RowData.Add(new CLS_FieldValues(FieldName.UUID, gComprobanteSAT.UUID, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.EmisorRFC, gComprobanteSAT.EmisorRFC, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.EmisorRazonSocial, gComprobanteSAT.EmisorRazonSocial, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.ReceptorRFC, gComprobanteSAT.ReceptorRFC, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.ReceptorRazonSocial, gComprobanteSAT.ReceptorRazonSocial, ModEnums.FieldType.Text));
                    
                    RowData.Add(new CLS_FieldValues(FieldName.FechaTimbrado, gComprobanteSAT.FechaTimbrado.ToString(), ModEnums.FieldType.DateTime));

                    RowData.Add(new CLS_FieldValues(FieldName.Total, gComprobanteSAT.Total.ToString(), ModEnums.FieldType.Real));

                    // IdgMaestra is tagged as Real even though it links to the gMaestra record's
                    // NUM_DOC in the report query.
                    RowData.Add(new CLS_FieldValues(FieldName.IdgMaestra, gComprobanteSAT.IdgMaestra.ToString(), ModEnums.FieldType.Real));
                     
                    CLS_MAESTRA book = new CLS_MAESTRA();
                    book.ConnectionString = ConnectionString;
                    var tableName = book.GetHeaderTableName(BookName.ToString());
                    // When no header table exists the update is skipped with 0; otherwise the
                    // record with gComprobanteSAT.Id is updated and Functions' count is returned.
                    return !string.IsNullOrWhiteSpace(tableName)
                        ? Functions.UpdateinBook(BookName.ToString(), RowData, null, gComprobanteSAT.Id, ConnectionString)
                        : 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception carrying only the original message with the method
                // name in front, so the inner exception type and stack are not passed along.
                throw new Exception(String.Format("UpdateMetadata: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Mirrors UpdateMetadata but also writes InvoiceDate and passes no record Id, so a new
        /// record is created in the header book and Functions' result is returned. A null entity or
        /// a missing table gives 0.
        /// </summary>
        public Int32 InsertMetadata(CLS_gComprobanteInfo gComprobanteSAT)
        {
            try
            {
                if (gComprobanteSAT != null)
                {
                    List<CLS_FieldValues> RowData = new List<CLS_FieldValues>();

                    RowData.Add(new CLS_FieldValues(FieldName.UUID, gComprobanteSAT.UUID, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.EmisorRFC, gComprobanteSAT.EmisorRFC, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.EmisorRazonSocial, gComprobanteSAT.EmisorRazonSocial, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.ReceptorRFC, gComprobanteSAT.ReceptorRFC, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.ReceptorRazonSocial, gComprobanteSAT.ReceptorRazonSocial, ModEnums.FieldType.Text));

                    RowData.Add(new CLS_FieldValues(FieldName.FechaTimbrado, gComprobanteSAT.FechaTimbrado.ToString(), ModEnums.FieldType.DateTime));

                    RowData.Add(new CLS_FieldValues(FieldName.Total, gComprobanteSAT.Total.ToString(), ModEnums.FieldType.Real));

                    // InvoiceDate is sent only on insert; UpdateMetadata leaves it out of its
                    // field list.
                    RowData.Add(new CLS_FieldValues(FieldName.InvoiceDate, gComprobanteSAT.InvoiceDate.ToString(), ModEnums.FieldType.DateTime));

                    RowData.Add(new CLS_FieldValues(FieldName.IdgMaestra, gComprobanteSAT.IdgMaestra.ToString(), ModEnums.FieldType.Real));

                    CLS_MAESTRA book = new CLS_MAESTRA();
                    book.ConnectionString = ConnectionString;
                    var tableName = book.GetHeaderTableName(BookName.ToString());
                    return !string.IsNullOrWhiteSpace(tableName)
                        ? Functions.InsertinBook(BookName.ToString(), RowData, null, ConnectionString)
                        : 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Same wrapping as UpdateMetadata: the message is kept with the method name in
                // front.
                throw new Exception(String.Format("InsertMetadata: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Método que regresa el Id del registro asociado a la UUID enviada.
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>Id asociado</returns>
        public Int32 GetIDByUUID(String UUID)
        {
            try
            {
                CLS_MAESTRA book = new CLS_MAESTRA();
                book.ConnectionString = ConnectionString;
                var tableName = book.GetHeaderTableName(BookName.ToString());
                if (!string.IsNullOrEmpty(tableName))
                {
                    // A null UUID becomes an empty string, and single quotes are doubled so the
                    // value stays inside the SQL literal. For example, ab'c becomes 'ab''c'. The
                    // NUM_DOC > 0 filter leaves out rows numbered zero or below.
                    var sqlQuery = String.Format("SELECT {0} FROM {1} WHERE ({2} = '{3}') AND (NUM_DOC > 0)", "Num_Doc", tableName, "UUIDSAT", (UUID ?? string.Empty).Replace("'", "''"));
                    var adoreader = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sqlQuery, ConnectionString, 0);
                    if (adoreader != null && adoreader.Rows.Count > 0)
                    {
                        // If several rows share the UUID, the first row returned wins. A Num_Doc
                        // that does not parse as an int throws, and the catch below rewraps that
                        // error.
                        return int.Parse(adoreader.Rows[0]["Num_Doc"].ToString());
                    }
                }
                // Reached both when no header table exists and when no row matches, so 0 means
                // "not found" in either case.
                return 0;
            }
            catch (Exception ex)
            {
                // The prefix reads GetEntityObjectsByUUID rather than this method's name, so that
                // is the label that shows up in error messages.
                throw new Exception(String.Format("GetEntityObjectsByUUID: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Método que altera la tabla gComprobanteSATDET, y 
        /// le añade la columna IvaTraslado cuando no existe.
        /// </summary>
        public void AlterTableFieldIva()
        {
            try
            {
                CLS_MAESTRA book = new CLS_MAESTRA();
                book.ConnectionString = ConnectionString;
                // Works on the detail table, unlike AltergComprobanteENC, which targets the
                // header.
                var tableName = book.GetDetailTableName(BookName.ToString());
                if (String.IsNullOrEmpty(tableName))
                    // El libro existe pero no tiene tabla asociada
                    return;
                // Adds IvaTraslado as a Float only when INFORMATION_SCHEMA has no such column for
                // this table, so calling it again is a no-op.
                string sql = string.Format(
                    "IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME='{0}') AND (COLUMN_NAME='{1}')) " +
                            "ALTER TABLE {0} ADD [{1}] Float; ",
                    tableName,
                       "IvaTraslado"
);
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql, ConnectionString, 99);
            }
            catch (Exception ex)
            {
                // Errors go back to the caller, unlike AltergComprobanteENC, which hides them.
                throw ex;
            }
        }

        /// <summary>
        /// Metodo para modificar campo IEPS.
        /// </summary>
        public void AlterTableFieldIEPS()
        {
            try
            {
                CLS_MAESTRA book = new CLS_MAESTRA();
                book.ConnectionString = ConnectionString;
                // Uses the detail table, the same one AlterTableFieldIva changes.
                var tableName = book.GetDetailTableName(BookName.ToString());

                if (String.IsNullOrEmpty(tableName))
                    // El libro existe pero no tiene tabla asociada
                    return;
                // Same guarded add as AlterTableFieldIva, here for an IEPSTraslado Float column;
                // existing data is untouched.
                string sql = string.Format(
                  "IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME='{0}') AND (COLUMN_NAME='{1}') ) " +
                            "ALTER TABLE {0} ADD [{1}] Float; ",
                    tableName,
                  "IEPSTraslado"
);
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql, ConnectionString, 99);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Metodo que verifica el campo Descripcion de la tabla de detalle.
        /// </summary>
        public void VerifyDetailDescription()
        {
            try
            {
                CLS_MAESTRA book = new CLS_MAESTRA();
                book.ConnectionString = ConnectionString;
                // The result goes straight into the SQL text without an empty check, unlike the
                // other alter methods.
                var tableName = book.GetDetailTableName(BookName.ToString());
                StringBuilder sql = new StringBuilder();
                string columna = "Descripcion";
                // INFORMATION_SCHEMA reports MAX-length columns with CHARACTER_MAXIMUM_LENGTH =
                // -1. So the ALTER runs whenever Descripcion is not already a MAX type. It also
                // runs if Descripcion does not exist, in which case ALTER COLUMN raises an error.
                sql.AppendLine("IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + tableName + "'" +
                " AND COLUMN_NAME = '" + columna + "'" + " AND CHARACTER_MAXIMUM_LENGTH = -1)");
                sql.AppendLine("BEGIN");
                sql.AppendLine("    ALTER TABLE " + tableName + " ALTER COLUMN " + columna + " NVARCHAR(MAX)");
                sql.AppendLine("END");
                // Any SQL error is passed through unchanged by the bare throw below.
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql.ToString(), ConnectionString, 9999);
            }
            catch
            {
                throw;
            }

        }

        public void insertaBitacora()
        {
            try
            {
             // Values are given by position, so they must match the column order of dbBITACORA.
             // CONVERT style 108 gives hh:mi:ss, and char(5) keeps only hh:mi, so 14:37:09 is
             // stored as '14:37'. The full current date and time follow in the next column.
             string sql = "INSERT INTO dbBITACORA VALUES(1,  convert(char(5), GETDATE(), 108), getdate(), 31114323, 'Verificación de cancelados', null);";
                // Uses the global book connection string from PROCNASA.GLOBAL.CONFIG rather than
                // this instance's ConnectionString; any failure is ignored.
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql,PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Each DAL instance creates its own SAT field-name objects, which FieldName and
        /// DetalleFieldName return for building column lists.
        /// </summary>
        private CLS_gComprobanteSATFieldNames _FieldNames = new CLS_gComprobanteSATFieldNames();
        private CLS_gComprobanteDetalleSATFieldNames _detalleFIeldNames = new CLS_gComprobanteDetalleSATFieldNames();

    }
}
