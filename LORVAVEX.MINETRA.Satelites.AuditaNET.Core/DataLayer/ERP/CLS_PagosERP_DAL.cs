/*
 * Stores, loads, deletes and reports on ERP payment records in the PagosERP book's header table,
 * which is resolved once per instance. Insert and Update send field lists. The bulk importers
 * first delete the records they replace, then write batches of up to 1000 rows with SqlBulkCopy,
 * numbered from a folio counter that is advanced per batch. CargarReporte runs a stored procedure,
 * procesarResultado compares each ERP row with SAT data and picks a notification template by age
 * in days, and GetTableWithDetails splits the result into header and detail tables. Other methods
 * create or alter report procedures from embedded scripts and rebuild the global connection
 * strings that instances and reports read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data.SqlClient;
using System.Net.Mail;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;


namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    /// <summary>
    /// An instance captures the header table name, the book info and the connection string once,
    /// when it is constructed. If the global system connection string was empty at that moment,
    /// they all stay null, and the query methods then return 0, null or int.MinValue, or throw,
    /// depending on the method.
    /// </summary>
    public class CLS_PagosERP_DAL
    {
        /// <summary>
        /// Book key passed to the master-table lookup, the book service, the folio calls and the
        /// Functions insert/update helpers, so every record this class touches belongs to this
        /// book.
        /// </summary>
        public const string BookName = "PagosERP";
        /// <summary>
        /// First folio of the batch the bulk importers are building. AddRow adds the row's index
        /// within the batch to it to form NUM_DOC, and the importers reload it from the folio
        /// counter after each batch is written.
        /// </summary>
        private int IdPagosERP = 0;
        /// <summary>
        /// Set by the constructor from the global system connection string and used by the
        /// single-record methods, deletes, lookups and procedure scripts. The report procedure
        /// calls and InsertBulk read the global value directly on every call instead.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Master-table helper; within this class the constructor uses it only to resolve
        /// HeaderTableName.
        /// </summary>
        public MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA MaestraDAL;
        /// <summary>
        /// Physical table that holds the book's records. Every hand-built query puts it in the FROM
        /// clause, and most of them do nothing when it is empty.
        /// </summary>
        string HeaderTableName;
        /// <summary>
        /// Starts as an empty instance in the constructor and is replaced by the stored
        /// configuration each time CargarRangos runs, so the amount tolerance and effective date
        /// used by procesarResultado come from the database.
        /// </summary>
        CLS_ConfigERPInfo Config;
        /// <summary>
        /// One [minimum days, maximum days] pair per configured template, indexed from zero, so
        /// template N reads entry N-1. A maximum of 0 means the range has no upper limit.
        /// </summary>
        int[][] rangosPlantillas;

        MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book BookBAL;
        CLS_BookInfo BookInfo;
        /// <summary>
        /// The bulk importers and their delete steps call FireEvent on this without a null check,
        /// so it must be assigned before ImportBulkERP or ImportBulkERPOfSQL runs.
        /// </summary>
        public CLS_BackgroundCallBack CallBack { get; set; }

        public CLS_PagosERP_DAL()
        {
            if (!string.IsNullOrEmpty(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))//No pasar la cadena manualmente ya que debe ser tomada del proyecto seleccionado.
            {
                ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
                MaestraDAL = new MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                // Resolved once here. Later changes to the global connection string, such as those
                // made by CargarReporteEjecutivo or VerifySelectProject, do not refresh it or
                // ConnectionString in an instance that already exists.
                HeaderTableName = MaestraDAL.GetHeaderTableName(BookName);
                Config = new CLS_ConfigERPInfo();
                BookBAL = new MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book();
                // BookInfo.Id becomes CVE_BLOQ in every row AddRow builds, so bulk imports need an
                // instance created while a connection string was set.
                BookInfo = BookBAL.GetBook(BookName);
            }
        }



        #region Operations

        #region Insert

        /// <summary>
        /// Método para realizar un Insert en la gMaestra.
        /// </summary>
        /// <param name="PagosERPInfo">Objecto de entidad Pagos ERP.</param>
        /// <returns>Regresa 0 en caso de error o el # del folio en caso de haber insertado correctamente</returns>
        public int Insert(CLS_PagosERPInfo PagosERPInfo)
        {
            try
            {
                if (PagosERPInfo != null)
                {
                    // Builds one name/value/type entry per book column, and the names must match
                    // the book's columns exactly. Dates and numbers are sent as ToString() text in
                    // the current culture, and a nullable date without a value turns into an empty
                    // string.
                    List<CLS_FieldValues> lstFieldsValues = new List<CLS_FieldValues>();
                    lstFieldsValues.Add(new CLS_FieldValues("Version", PagosERPInfo.Version, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RFCEmisor", PagosERPInfo.RFCEmisor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("OrigenComprobante", PagosERPInfo.OrigenComprobante, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoComprobante", PagosERPInfo.TipoComprobante, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("NoDocumentoPago", PagosERPInfo.NoDocumentoPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("SeriePago", PagosERPInfo.SeriePago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FolioPago", PagosERPInfo.FolioPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("UUIDPago", PagosERPInfo.UUIDPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ClaveProveedor", PagosERPInfo.ClaveProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RFCProveedor", PagosERPInfo.RFCProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RazonSocialProveedor", PagosERPInfo.RazonSocialProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaPago", PagosERPInfo.FechaPago.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("FormaPago", PagosERPInfo.FormaPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("Moneda", PagosERPInfo.Moneda, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoCambio", PagosERPInfo.TipoCambio.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("MontoPago", PagosERPInfo.MontoPago.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaRegistro", PagosERPInfo.FechaRegistro.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("SerieFactura", PagosERPInfo.SerieFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FolioFactura", PagosERPInfo.FolioFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("UUIDFactura", PagosERPInfo.UUIDFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaFacturacion", PagosERPInfo.FechaFacturacion.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("MonedaDR", PagosERPInfo.MonedaDR, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoCambioDR", PagosERPInfo.TipoCambioDR.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("Parcialidad", PagosERPInfo.Parcialidad, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ImporteFactura", PagosERPInfo.ImporteFactura.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("ImportePagado", PagosERPInfo.ImportePagado.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("SaldoFactura", PagosERPInfo.SaldoFactura.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("Departamento", PagosERPInfo.Departamento, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ReferenciaERP", PagosERPInfo.ReferenciaERP, ModEnums.FieldType.Text));
                    // A boolean's ToString() gives "True" or "False", the only text forms
                    // Convert.ToBoolean accepts when GetEntityObject reads the column back.
                    lstFieldsValues.Add(new CLS_FieldValues("HasError", PagosERPInfo.HasError.ToString(), ModEnums.FieldType.Logic));
                    lstFieldsValues.Add(new CLS_FieldValues("MetodoPago", PagosERPInfo.MetodoPago.ToString(), ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("Comentarios", PagosERPInfo.Comentarios.ToString(), ModEnums.FieldType.Text));

                    // The result of Functions.InsertinBook is returned unchanged. The instance's
                    // ConnectionString is passed, so the row goes to the project that was current
                    // when this object was built.
                    return Functions.InsertinBook(BookName, lstFieldsValues, null, ConnectionString);
                }
                else
                {
                    // Thrown inside the try, so the catch below wraps it and callers see the
                    // message prefixed with "Insert: ".
                    throw new Exception("No se recibio parametro para agregar.");
                }
            }
            catch (Exception ex)
            {
                // Only the message is carried over. The new exception has no inner exception, so
                // the first exception's type and stack trace do not reach callers.
                throw new Exception(string.Format("Insert: {0}", ex.Message));
            }
        }

        #endregion

        #region Update
        /// <summary>
        /// Método para realizar un Update en la gMaestra
        /// </summary>
        /// <param name="PagosERPInfo">Objeto de entidad PagosERP</param>
        /// <returns></returns>
        public int Update( CLS_PagosERPInfo PagosERPInfo)
        {
            try
            {
                if (PagosERPInfo != null)
                {
                    // Same field list and conversions as Insert. Every column is sent, not only
                    // the ones that changed.
                    List<CLS_FieldValues> lstFieldsValues = new List<CLS_FieldValues>();
                    lstFieldsValues.Add(new CLS_FieldValues("Version", PagosERPInfo.Version, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RFCEmisor", PagosERPInfo.RFCEmisor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("OrigenComprobante", PagosERPInfo.OrigenComprobante, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoComprobante", PagosERPInfo.TipoComprobante, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("NoDocumentoPago", PagosERPInfo.NoDocumentoPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("SeriePago", PagosERPInfo.SeriePago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FolioPago", PagosERPInfo.FolioPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("UUIDPago", PagosERPInfo.UUIDPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ClaveProveedor", PagosERPInfo.ClaveProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RFCProveedor", PagosERPInfo.RFCProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("RazonSocialProveedor", PagosERPInfo.RazonSocialProveedor, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaPago", PagosERPInfo.FechaPago.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("FormaPago", PagosERPInfo.FormaPago, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("Moneda", PagosERPInfo.Moneda, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoCambio", PagosERPInfo.TipoCambio.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("MontoPago", PagosERPInfo.MontoPago.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaRegistro", PagosERPInfo.FechaRegistro.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("SerieFactura", PagosERPInfo.SerieFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FolioFactura", PagosERPInfo.FolioFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("UUIDFactura", PagosERPInfo.UUIDFactura, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("FechaFacturacion", PagosERPInfo.FechaFacturacion.ToString(), ModEnums.FieldType.Date));
                    lstFieldsValues.Add(new CLS_FieldValues("MonedaDR", PagosERPInfo.MonedaDR, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("TipoCambioDR", PagosERPInfo.TipoCambioDR.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("Parcialidad", PagosERPInfo.Parcialidad, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ImporteFactura", PagosERPInfo.ImporteFactura.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("ImportePagado", PagosERPInfo.ImportePagado.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("SaldoFactura", PagosERPInfo.SaldoFactura.ToString(), ModEnums.FieldType.Numeric));
                    lstFieldsValues.Add(new CLS_FieldValues("Departamento", PagosERPInfo.Departamento, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("ReferenciaERP", PagosERPInfo.ReferenciaERP, ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("HasError", PagosERPInfo.HasError.ToString(), ModEnums.FieldType.Logic));
                    lstFieldsValues.Add(new CLS_FieldValues("MetodoPago", PagosERPInfo.MetodoPago.ToString(), ModEnums.FieldType.Text));
                    lstFieldsValues.Add(new CLS_FieldValues("Comentarios", PagosERPInfo.Comentarios.ToString(), ModEnums.FieldType.Text));

                    // PagosERPInfo.Id, which GetEntityObject fills from NUM_DOC, selects the
                    // record UpdateinBook changes. Its return value is passed back unchanged.
                    return Functions.UpdateinBook(BookName, lstFieldsValues, null, PagosERPInfo.Id, ConnectionString);
                }
                else
                {
                    throw new Exception("No se recibio parametro para agregar.");
                }
            }
            catch (Exception ex)
            {
                // A null argument and any failure from UpdateinBook both reach callers as one
                // exception whose message starts with "Update: ".
                throw new Exception(string.Format("Update: {0}", ex.Message));
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Elimina los registros de PagosERP por NoDocumentoPago
        /// </summary>
        /// <param name="DoctoPago">DoctoPago</param>
        /// <returns>Numero de filas afectadas</returns>
        public int DeletePagoByDoctoPago(string DoctoPago)
        {
            try
            {
                // With no header table resolved, the method returns 0 without touching the
                // database.
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Removes every row of the payment document, not a single record. One document
                    // can have several rows, one per related invoice, as the Find methods show by
                    // adding an invoice key to the same filter. EscapeSql doubles apostrophes, so
                    // a value such as A'1 stays inside the quoted literal.
                    string query = string.Format("DELETE FROM {0} WHERE {1}='{2}';", HeaderTableName, "NoDocumentoPago", EscapeSql(DoctoPago));
                    // The scalar is converted with Convert.ToInt32, which turns a null result into
                    // 0.
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Errors from this method are reported with the prefix "GetEntityObject: ", so
                // that is the text to search for in logs.
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Método para borrar un grupo de registros de PagosERP por Orígen
        /// </summary>
        /// <param name="DoctosPago">DoctosPago</param>
        /// <param name="Origen">Origen</param>
        public void DeletePagoByOrigen(string DoctosPago, string Origen)
        {
            try
            {
                string campoFiltro = "";
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Origen chooses the filter column: NDP filters NoDocumentoPago, Clave filters
                    // ClaveProveedor and RFC filters RFCProveedor. Any other value leaves
                    // campoFiltro empty, the statement reads WHERE ='x', the server rejects it,
                    // and the error comes back wrapped.
                    switch (Origen)
                    {
                        case "NDP": campoFiltro = "NoDocumentoPago"; break;
                        case "Clave": campoFiltro = "ClaveProveedor"; break;
                        case "RFC": campoFiltro = "RFCProveedor"; break;
                    }

                    // DoctosPago is a comma-separated list, and a null list throws here and is
                    // wrapped by the catch. Splitting "A,,B," gives A, empty, B, empty; the empty
                    // entries are skipped, so two DELETE statements run.
                    string[] idPagos = DoctosPago.Split(',');

                    foreach (string pago in idPagos)
                    {
                        if (!string.IsNullOrEmpty(pago))
                        {
                            // One statement runs per value, so a failure stops the loop and later
                            // values are not attempted.
                            string query = string.Format("DELETE FROM {0} WHERE {1}='{2}';", HeaderTableName, campoFiltro, EscapeSql(pago));
                            SqlHelper.ExecuteScalar(query, ConnectionString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        #endregion

        #region Find
        /// <summary>
        /// Returns the NUM_DOC of a row that matches both the payment document and the invoice
        /// UUID, or 0 when none matches or the header table is unknown. Because of the NUM_DOC&gt;0
        /// condition, a real match never returns 0, so 0 means not found. With several matches
        /// there is no ORDER BY, so the server decides which row comes first.
        /// </summary>
        public int FindIdByDoctoPagoUUID(string DoctoPago, string UUIDFactura)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string query = string.Format("SELECT NUM_DOC FROM {0} WHERE {1}='{2}' AND {3}='{4}' AND NUM_DOC>0",
                                              HeaderTableName, "NoDocumentoPago", EscapeSql(DoctoPago), "UUIDFactura", EscapeSql(UUIDFactura));
                    DataTable dt = SqlHelper.ExecuteDatatable(query, ConnectionString);

                    // Each guard falls through to the final return 0: no table, no rows, or an
                    // empty NUM_DOC text.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0] != null)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[0]["NUM_DOC"].ToString()))
                            {
                                // Trim drops surrounding spaces before the conversion. A value
                                // that is not an integer throws FormatException, which is wrapped
                                // with the "FindIdByDoctoPago: " prefix.
                                return Convert.ToInt32(dt.Rows[0]["NUM_DOC"].ToString().Trim());
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("FindIdByDoctoPago: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same lookup as FindIdByDoctoPagoUUID, but keyed by the invoice series and folio instead
        /// of its UUID. The 0 convention, the first-row choice and the error prefix are the same.
        /// </summary>
        public int FindIdByDoctoPagoSerieFolio(string DoctoPago, string Serie, string Folio)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    string query = string.Format("SELECT NUM_DOC FROM {0} WHERE {1}='{2}' AND {3}='{4}' AND {5}='{6}' AND NUM_DOC>0",
                                              HeaderTableName, "NoDocumentoPago", EscapeSql(DoctoPago), "SerieFactura", EscapeSql(Serie), "FolioFactura", EscapeSql(Folio));
                    DataTable dt = SqlHelper.ExecuteDatatable(query, ConnectionString);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        if (dt.Rows[0] != null)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[0]["NUM_DOC"].ToString()))
                            {
                                return Convert.ToInt32(dt.Rows[0]["NUM_DOC"].ToString().Trim());
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("FindIdByDoctoPago: {0}", ex.Message));
            }
        }

        #endregion

        #region GetEntityObject
        public CLS_PagosERPInfo GetEntityObject(long Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Id is numeric, so it is placed in the statement without quotes or escaping.
                    string query = string.Format("SELECT * FROM {0} WHERE NUM_DOC={1}", HeaderTableName, Id);
                    DataTable dtPagosERP = SqlHelper.ExecuteDatatable(query, ConnectionString);

                    if (dtPagosERP != null && dtPagosERP.Rows.Count > 0)
                    {
                        return GetEntityObject(dtPagosERP.Rows[0]);
                    }
                    // A missing row returns null, but a missing header table throws. That throw is
                    // caught below and reaches the caller prefixed with "GetEntityObjects: ".
                    return null;
                }
                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps one row, using the book's column names, onto a CLS_PagosERPInfo. Every column named
        /// here must exist in the row's table, or the indexer throws ArgumentException, which is
        /// wrapped with the "GetEntityObject: " prefix.
        /// </summary>
        public CLS_PagosERPInfo GetEntityObject(DataRow Row)
        {
            try
            {
                if (Row != null)
                {
                    CLS_PagosERPInfo Info = new CLS_PagosERPInfo();

                    // The DataRow indexer returns DBNull.Value for SQL NULL rather than null, so
                    // these null checks pass for every existing column. DBNull.ToString() gives an
                    // empty string, so NULL text columns become "" and a NULL NUM_DOC makes
                    // int.Parse throw.
                    if (Row["NUM_DOC"] != null)
                        Info.Id = int.Parse(Row["NUM_DOC"].ToString());

                    if (Row["Version"] != null)
                        Info.Version = Row["Version"].ToString();

                    if (Row["RFCEmisor"] != null)
                        Info.RFCEmisor = Row["RFCEmisor"].ToString();

                    if (Row["OrigenComprobante"] != null)
                        Info.OrigenComprobante = Row["OrigenComprobante"].ToString();

                    if (Row["TipoComprobante"] != null)
                        Info.TipoComprobante = Row["TipoComprobante"].ToString();

                    if (Row["NoDocumentoPago"] != null)
                        Info.NoDocumentoPago = Row["NoDocumentoPago"].ToString();

                    if (Row["SeriePago"] != null)
                        Info.SeriePago = Row["SeriePago"].ToString();

                    if (Row["FolioPago"] != null)
                        Info.FolioPago = Row["FolioPago"].ToString();

                    // Both UUIDs are upper-cased on the way in, here and in AddRow, so stored and
                    // loaded values compare equal whatever case the source used.
                    if (Row["UUIDPago"] != null)
                        Info.UUIDPago = Row["UUIDPago"].ToString().ToUpper();

                    if (Row["ClaveProveedor"] != null)
                        Info.ClaveProveedor = Row["ClaveProveedor"].ToString();

                    if (Row["RFCProveedor"] != null)
                        Info.RFCProveedor = Row["RFCProveedor"].ToString();

                    if (Row["RazonSocialProveedor"] != null)
                        Info.RazonSocialProveedor = Row["RazonSocialProveedor"].ToString();

                    // FechaPago and FechaRegistro keep the property's default when the column is
                    // empty. They become null when the text does not parse as a date in the
                    // current culture.
                    DateTime fecha;
                    if (Row["FechaPago"] != null && !string.IsNullOrEmpty(Row["FechaPago"].ToString()))
                    {
                        if (DateTime.TryParse(Row["FechaPago"].ToString(), out fecha))
                            Info.FechaPago = fecha;
                        else
                            Info.FechaPago = null;
                    }
                        

                    if (Row["FormaPago"] != null)
                        Info.FormaPago = Row["FormaPago"].ToString();

                    if (Row["Moneda"] != null)
                        Info.Moneda = Row["Moneda"].ToString();

                    // Numeric columns go through getNumeric, so text that does not parse becomes 0
                    // instead of throwing. An empty value leaves the property's default.
                    if (Row["TipoCambio"] != null && !string.IsNullOrEmpty(Row["TipoCambio"].ToString()))
                        Info.TipoCambio = getNumeric(Row["TipoCambio"].ToString());

                    if (Row["MontoPago"] != null && !string.IsNullOrEmpty(Row["MontoPago"].ToString()))
                        Info.MontoPago = getNumeric(Row["MontoPago"].ToString());

                    if (Row["FechaRegistro"] != null && !string.IsNullOrEmpty(Row["FechaRegistro"].ToString()))
                    {
                        if (DateTime.TryParse(Row["FechaRegistro"].ToString(), out fecha))
                            Info.FechaRegistro = fecha;
                        else
                            Info.FechaRegistro = null;
                    }
                        

                    if (Row["SerieFactura"] != null)
                        Info.SerieFactura = Row["SerieFactura"].ToString();

                    if (Row["FolioFactura"] != null)
                        Info.FolioFactura = Row["FolioFactura"].ToString();

                    if (Row["UUIDFactura"] != null)
                        Info.UUIDFactura = Row["UUIDFactura"].ToString().ToUpper();

                    // Unlike the two dates above, there is no empty-text check here, but the
                    // result for NULL is the same: TryParse fails on "" and the property becomes
                    // null.
                    if (Row["FechaFacturacion"] != null)
                    {
                        if (DateTime.TryParse(Row["FechaFacturacion"].ToString(), out fecha))
                            Info.FechaFacturacion = fecha;
                        else
                            Info.FechaFacturacion = null;
                    }

                    if (Row["MonedaDR"] != null)
                        Info.MonedaDR = Row["MonedaDR"].ToString();

                    if (Row["TipoCambioDR"] != null && !string.IsNullOrEmpty(Row["TipoCambioDR"].ToString()))
                        Info.TipoCambioDR = getNumeric(Row["TipoCambioDR"].ToString());

                    if (Row["Parcialidad"] != null)
                        Info.Parcialidad = Row["Parcialidad"].ToString();

                    if (Row["ImporteFactura"] != null && !string.IsNullOrEmpty(Row["ImporteFactura"].ToString()))
                        Info.ImporteFactura = getNumeric(Row["ImporteFactura"].ToString());

                    if (Row["ImportePagado"] != null && !string.IsNullOrEmpty(Row["ImportePagado"].ToString()))
                        Info.ImportePagado = getNumeric(Row["ImportePagado"].ToString());

                    if (Row["SaldoFactura"] != null && !string.IsNullOrEmpty(Row["SaldoFactura"].ToString()))
                        Info.SaldoFactura = getNumeric(Row["SaldoFactura"].ToString());

                    if (Row["Departamento"] != null)
                        Info.Departamento = Row["Departamento"].ToString();

                    if (Row["ReferenciaERP"] != null)
                        Info.ReferenciaERP = Row["ReferenciaERP"].ToString();

                    // Convert.ToBoolean on a string accepts only "True" or "False", in any case
                    // and with surrounding spaces allowed. A NULL column gives "", and values like
                    // "1" also throw FormatException, which aborts the whole mapping.
                    if (Row["HasError"] != null)
                        Info.HasError = Convert.ToBoolean(Row["HasError"].ToString());
                    else
                        Info.HasError = false;

                    if (Row["MetodoPago"] != null)
                        Info.MetodoPago = Row["MetodoPago"].ToString();

                    if (Row["Comentarios"] != null)
                        Info.Comentarios = Row["Comentarios"].ToString();

                    return Info;
                }

                // A null row is rejected by this throw, which the catch rewraps with the
                // "GetEntityObject: " prefix.
                throw new Exception("No se recibio renglon para iniciar objecto");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Converts loosely: null, blank or unparseable text all give 0, so afterwards a column
        /// holding "abc" cannot be told apart from one holding "0". Parsing uses the current
        /// culture, so " 1234.5 " parses to 1234.5 only where '.' is the decimal separator.
        /// </summary>
        private double getNumeric(object valoraConvertir)
        {
            try
            {
                if (valoraConvertir != null && !string.IsNullOrEmpty(valoraConvertir.ToString().Trim()))
                {
                    double valor;
                    if (double.TryParse(valoraConvertir.ToString().Trim(), out valor))
                        return valor;
                }
                return 0;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Prepara un valor para usarse dentro de una cadena literal de SQL.
        /// </summary>
        private static string EscapeSql(object valor)
        {
            // Doubles each apostrophe so the value stays within a single-quoted SQL literal: A'B
            // becomes A''B. A null value gives an empty string, and so does DBNull because its
            // ToString is empty, so the filter then compares against ''.
            return valor == null ? string.Empty : valor.ToString().Replace("'", "''");
        }

        #endregion

        #endregion

        public int VaciarTemp()
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Empties the whole header table, every origin and every record, with no
                    // filter.
                    string query = string.Format("DELETE FROM {0};", HeaderTableName);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                }
                // int.MinValue signals that no header table was resolved, which sets it apart from
                // the result of a delete that ran.
                return int.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("VaciarTemp: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Runs the comparison report procedure, annotates its rows with procesarResultado and
        /// returns the three-table DataSet from GetTableWithDetails. The procedure's result must
        /// carry every column those methods read.
        /// </summary>
        public System.Data.DataSet CargarReporte(string inicio, string final, string Tipo, string RFC)
        {
            try
            {
                Hashtable ht = new Hashtable();

                DataTable datos;
                // The date range is optional only as a pair. If either bound is empty, both
                // parameters are sent as empty strings.
                if(!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    // Convert.ToDateTime parses with the current culture and throws
                    // FormatException on text it cannot read. The catch wraps that as
                    // "CargarDatos: ...".
                    DateTime fechaIni = Convert.ToDateTime(inicio);
                    DateTime fechaFin = Convert.ToDateTime(final);
                    // The start is sent as one second past midnight and the end as 23:59:59 of the
                    // final day. The range therefore covers both whole days, except a record
                    // stamped exactly at midnight on the first day.
                    ht.Add("@FHAINI", fechaIni.ToString("yyyy-MM-dd 00:00:01"));
                    ht.Add("@FHAFIN", fechaFin.ToString("yyyy-MM-dd 23:59:59"));
                }
                else
                {
                    ht.Add("@FHAINI", "");
                    ht.Add("@FHAFIN", "");
                }
                ht.Add("@TIPO", Tipo);
                ht.Add("@RFC", RFC);
                // Runs against the global SystemConnectionString rather than this instance's
                // ConnectionString, so a project switch after construction changes where the
                // report comes from. The last argument is the helper's timeout value.
                datos = SqlHelper.GetTableFromStoredProcedure("usp_RPT_PAGOS_ERP", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString,3600);
                if (datos != null && datos.Rows.Count >0)
                {
                    // The procedure reports its own failures as a result set with an ERRORMESSAGE
                    // column. The first row's text is raised here as an exception, and no rows are
                    // annotated.
                    if(datos.Columns.Contains("ERRORMESSAGE"))
                    {
                        string err = datos.Rows[0]["ERRORMESSAGE"].ToString();
                        throw new Exception(string.Format("usp_RPT_PAGOS_ERP: {0}", err));
                    }
                }
                // Order matters: procesarResultado adds the msg, Errores, template and validation
                // columns that GetTableWithDetails and DeleteRepeat read. A null result fails
                // inside procesarResultado when it tries to add those columns.
                procesarResultado(ref datos,Tipo);
                return GetTableWithDetails(datos);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarDatos: {0}", ex.Message));
            }
        }

        public DataTable CargarReporteEjecutivo(string inicio, string final, string Conexion, string OrigenSAT)
        {
            try
            {
                Hashtable ht = new Hashtable();
                // Unlike CargarReporte, both dates are required. Convert.ToDateTime throws
                // FormatException on an empty string, while a null string yields
                // DateTime.MinValue, which is then sent as is.
                DateTime fechaIni = Convert.ToDateTime(inicio);
                DateTime fechaFin = Convert.ToDateTime(final);
                // Overwrites the process-wide connection string with Conexion before the call.
                // Every later reader of that static then uses the new database, including report
                // methods on other instances and new instances of this class.
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = Conexion;
                
                // Dates go to this procedure as month-day-year text with no time part, unlike the
                // time-bounded strings CargarReporte sends.
                ht.Add("@FHAINI", fechaIni.ToString("MM-dd-yyyy"));
                ht.Add("@FHAFIN", fechaFin.ToString("MM-dd-yyyy"));
                ht.Add("@ORIGEN", OrigenSAT);
                DataTable dt = SqlHelper.GetTableFromStoredProcedure("usp_RPT_ERPPAGOSEJECUTIVO", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString,90000);


                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReporteEjecutivo: {0}", ex.Message));
            }

        }

        public DataTable CargarReporteAnualResumido(string Conexion, string anio, string Origen)
        {
            try
            {
                Hashtable ht = new Hashtable();
                // anio must be an integer string: non-numeric text throws FormatException, and a
                // null string becomes 0.
                int fechaIni = Convert.ToInt32(anio);              
                // Same process-wide connection string change as in CargarReporteEjecutivo.
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = Conexion;


                ht.Add("@ANIO", fechaIni);
                
                ht.Add("@ORIGEN", Origen);

                DataTable dt = SqlHelper.GetTableFromStoredProcedure("usp_RPT_REPORTERESUMIDOANUALPAGOS", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString,90000);


                return dt;
            }
            catch (Exception ex)
            {
                // Failures here also carry the "CargarReporteEjecutivo: " prefix.
                throw new Exception(string.Format("CargarReporteEjecutivo: {0}", ex.Message));
            }

        }

        public DataTable CargarReportePagos(string inicio, string final)
        {
            try
            {
                Hashtable ht = new Hashtable();
                // Returns null instead of a table when either bound is empty, and no procedure
                // call is made in that case.
                if (!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    DateTime fechaIni = Convert.ToDateTime(inicio);
                    DateTime fechaFin = Convert.ToDateTime(final);
                    ht.Add("@FHAINI", fechaIni.ToString("yyyy-MM-dd 00:00:01"));
                    ht.Add("@FHAFIN", fechaFin.ToString("yyyy-MM-dd 23:59:59"));
                    // No timeout argument is passed, so the helper's default applies, unlike the
                    // report calls that pass 3600 or 90000.
                    DataTable dt = SqlHelper.GetTableFromStoredProcedure("usp_RPT_PAGOSERP_AUDITANET", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
                    

                    return dt;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReportePagos:{0}", ex.Message));
            }
        }


        public DataTable CargarPagosSAT(string inicio, string final)
        {
            try
            {
                Hashtable ht = new Hashtable();
                if (!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    DateTime fechaIni = Convert.ToDateTime(inicio);
                    DateTime fechaFin = Convert.ToDateTime(final);
                    ht.Add("@FHAINI", fechaIni.ToString("yyyy-MM-dd 00:00:01"));
                    ht.Add("@FHAFIN", fechaFin.ToString("yyyy-MM-dd 23:59:59"));
                    // Same shape as CargarReportePagos, against a different procedure. Its
                    // failures also use the "CargarReportePagos:" prefix.
                    DataTable dt = SqlHelper.GetTableFromStoredProcedure("usp_RPT_PAGOS_AUDITANET", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
                    

                    return dt;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReportePagos:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Procesa los datos obtenidos para devolver el dataset que conforma el reporte
        /// </summary>
        /// <param name="datos">Tabla que se enviará al reporte</param>
        private void procesarResultado(ref DataTable datos,string tipo)
        {
            try
            {
                // Reloads the configuration and template ranges from the database on every report,
                // so changes take effect without a new instance. Any failure there aborts the
                // report with a generic message.
                CargarRangos();
                // Fallbacks in case Config is null: a zero tolerance reports any non-zero
                // difference, and DateTime.MinValue turns off the effective-date cutoff applied to
                // rows without a complement.
                decimal DiferenciaCantidades = 0.0m;
                DateTime FechaEntradaVigor = DateTime.MinValue;

                if (Config != null)
                {
                    DiferenciaCantidades = Config.DiferenciaCantidades;
                    FechaEntradaVigor = Config.FechaEntradaVigor;
                }

                //Agregar columnas para texto de datos
                datos.Columns.Add("msg");
                // These columns, and msg just above, are added to the caller's own table, so
                // running this twice on one table throws DuplicateNameException. New columns start
                // as DBNull, whose ToString() is empty, which lets Errores be extended with
                // ToString() plus text.
                datos.Columns.Add("No", typeof(int));
                datos.Columns.Add("ValidarExistencia", typeof(int));
                datos.Columns.Add("ValidarDatos", typeof(int));
                datos.Columns.Add("Notificar", typeof(bool));
                datos.Columns.Add("Plantilla1", typeof(bool));
                datos.Columns.Add("Plantilla2", typeof(bool));
                datos.Columns.Add("Plantilla3", typeof(bool));
                datos.Columns.Add("Plantilla4", typeof(bool));
                datos.Columns.Add("Plantilla5", typeof(bool));
                datos.Columns.Add("Plantilla6", typeof(bool));
                datos.Columns.Add("CorreoEnviado", typeof(bool));
                datos.Columns.Add("Errores", typeof(string));
                string msg;
                int No =0;

                foreach (DataRow row in datos.Rows)
                {
                    // Row numbers start at 1 and follow the procedure's row order.
                    row["No"] = ++No;
                    msg = string.Empty;

                    // The procedure's exist column picks the branch. True compares the ERP values
                    // with the SAT values on the same row; false handles a missing complement.
                    // Convert.ToBoolean throws on DBNull, so the column must always be filled.
                    if (Convert.ToBoolean(row["exist"]))
                    {
                        DateTime fecha;
                        // Unreadable dates are replaced with a fixed early date so that later
                        // Convert.ToDateTime calls and DeleteRepeat's Field<DateTime> reads
                        // succeed. Such a row then counts as very old when its age in days is
                        // computed.
                        if (!DateTime.TryParse(row["FechaFacturacion"].ToString(), out fecha))
                                row["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");

                        if (!DateTime.TryParse(row["FechaPago"].ToString(), out fecha))
                            row["FechaPago"] = Convert.ToDateTime("2000-01-01");

                        if (!DateTime.TryParse(row["FechaRegistro"].ToString(), out fecha))
                            row["FechaRegistro"] = Convert.ToDateTime("2000-01-01");

                        Decimal pagado1;
                        Decimal pagado2;

                        //Diferencias en pagos
                        if(row["ImportePagado"] != DBNull.Value && row["ImportePagadoSAT"] != DBNull.Value)
                        {
                            pagado1 = Convert.ToDecimal(row["ImportePagado"].ToString());
                            pagado2 = Convert.ToDecimal(row["ImportePagadoSAT"].ToString());
                            row["Dif_Pago"] = Math.Abs(pagado1 - pagado2);
                        }

                        //Diferencias en factura
                        if (row["ImporteFactura"] != DBNull.Value && row["ImporteFacturaSAT"] != DBNull.Value)
                        {
                            pagado1 = Convert.ToDecimal(row["ImporteFactura"].ToString());
                            pagado2 = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString());
                            row["Dif_Factura"] = Math.Abs(pagado1 - pagado2);
                        }
                        //Validación de RFC's
                        if (tipo == "P")
                        {
                            // For tipo P, the company is checked against the SAT receptor and the
                            // counterpart RFC against the SAT emitter; any other tipo swaps the
                            // two roles. Both sides are trimmed and upper-cased, and each mismatch
                            // adds a message and the pair of column names to Errores.
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper()) { msg = msg + "RFC Receptor no coinciden| ";row["Errores"] = row["Errores"].ToString() + "RFCEmpresa,RFCReceptorSAT"; }
                            if (row["RFC"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper()) { msg = msg + "RFC Proveedor no coinciden| "; row["Errores"] = row["Errores"].ToString() + "RFC,RFCEmisorSAT"; }
                        }
                        else
                        {
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper()) { msg = msg + "RFC Emisor no coinciden| "; row["Errores"] = row["Errores"].ToString() + "RFCEmpresa,RFCEmisorSAT"; }
                            if(row["RFC"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper()) { msg = msg + "RFC Cliente no coinciden| "; row["Errores"] = row["Errores"].ToString() + "RFC,RFCReceptorSAT"; }

                        }

                        // A currency mismatch is held in these two strings instead of being
                        // written at once. This lets the payment-amount check drop it when the
                        // converted amounts agree within the tolerance.
                        string strMoneda = string.Empty;
                        string strEMoneda = string.Empty;
                        if (row["MonedaDR"].ToString().Trim().ToUpper() != row["MonedaDRSAT"].ToString().Trim().ToUpper()) 
                            { 
                                strMoneda = "Monedas no coinciden |"; 
                                strEMoneda = "MonedaDR,MonedaDRSAT";
                            }

                        // The first test is textual, so "100" and "100.00" still go on to the
                        // numeric comparison, which then finds them equal.
                        if (row["ImportePagado"].ToString().Trim() != row["ImportePagadoSAT"].ToString().Trim())
                            {
                                if(string.IsNullOrEmpty(row["ImportePagado"].ToString())) msg = msg + "No se cargo el importe pagado ";
                                if (string.IsNullOrEmpty(row["ImportePagadoSAT"].ToString())) msg = msg + "No se pudo recuperar el importe pagado ";
                                // When one side is empty, a message for the missing side is added
                                // and no numeric comparison is made. Only when both sides have
                                // text are they compared as decimals.
                                if ( !string.IsNullOrEmpty(row["ImportePagado"].ToString()) && !string.IsNullOrEmpty(row["ImportePagadoSAT"].ToString()))
                                {
                                    decimal iPago1 = Convert.ToDecimal(row["ImportePagado"].ToString().Trim());
                                    decimal iPago2 = Convert.ToDecimal(row["ImportePagadoSAT"].ToString().Trim());
                                    if (!row["MonedaDR"].ToString().Equals(row["MonedaDRSAT"].ToString()))
                                    {
                                        // TipoCambioDR must hold a number here, because empty text
                                        // makes Convert.ToDecimal throw and aborts the whole
                                        // report. The SAT rate falls back to 1 when it is missing.
                                        decimal dTipoCambioP= Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                        decimal dTipoCambioEP= string.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? decimal.One : Convert.ToDecimal(row["TipoCambioDRSAT"].ToString().Trim());

                                        // Each amount is multiplied by its own rate, and a rate of
                                        // 0 or less leaves the amount unchanged. Example: ERP 100
                                        // at rate 20 gives 2000, and SAT 2000 with no rate gives
                                        // 2000, so Dif_Pago is 0 and the held currency message is
                                        // cleared.
                                        decimal dPago = dTipoCambioP > 0 ? (dTipoCambioP * iPago1) : iPago1;
                                        decimal dCPago = dTipoCambioEP > 0 ? (dTipoCambioEP*iPago2) : iPago2;

                                        row["Dif_Pago"] = Math.Abs(dPago - dCPago);
                                        // A difference is reported only when it exceeds
                                        // DiferenciaCantidades. With a tolerance of 0.50, a
                                        // difference of 0.50 passes and 0.51 is reported.
                                        if (dPago != dCPago && DiferenciaCantidades < Math.Abs(dPago-dCPago))
                                        {
                                            msg = msg + "Importes Pagado no coinciden| ";row["Errores"] = row["Errores"].ToString()+string.Format("{0},{1}", "ImportePagado", "ImportePagadoSAT");
                                        }
                                        else
                                        {
                                            strMoneda = string.Empty;
                                            strEMoneda = string.Empty;
                                        }
                                    }
                                    else if (iPago1 != iPago2 && DiferenciaCantidades < Math.Abs(iPago1 - iPago2))
                                    {
                                        msg = msg + "Importes Pagado no coinciden| "; row["Errores"] = row["Errores"].ToString()+string.Format("{0},{1}", "ImportePagado", "ImportePagadoSAT");
                                    }
                                }
                            }
                            // The held currency message is appended whether or not the amount
                            // check ran. It is dropped only on the converted-amount path, when the
                            // amounts agree.
                            msg = msg + strMoneda;
                            row["Errores"] = row["Errores"].ToString() + strEMoneda;

                        // Invoice amounts are compared the same way, but only when the ERP amount
                        // is above 0. This path never touches the held currency message or
                        // Dif_Factura.
                        if (row["ImporteFactura"].ToString().Trim() != row["ImporteFacturaSAT"].ToString().Trim())
                        {
                            if (!string.IsNullOrEmpty(row["ImporteFactura"].ToString()) && !string.IsNullOrEmpty(row["ImporteFacturaSAT"].ToString()))
                            {
                                if (Convert.ToDecimal(row["ImporteFactura"].ToString()) > 0)
                                {
                                    decimal iFactura1 = Convert.ToDecimal(row["ImporteFactura"].ToString().Trim());
                                    decimal iFactura2 = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString().Trim());
                                    if (!row["MonedaDR"].ToString().Equals(row["MonedaDRSAT"].ToString()))
                                    {
                                        decimal dTipoCambioFac = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                        decimal dTipoCambioEFac = string.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? decimal.One : Convert.ToDecimal(row["TipoCambioDRSAT"].ToString().Trim());


                                        decimal dFactura = dTipoCambioFac > 0 ? (dTipoCambioFac * iFactura1) : iFactura1;
                                        decimal dCFactura = dTipoCambioEFac > 0 ? (dTipoCambioEFac * iFactura2) : iFactura2;

                                        if (dFactura != dCFactura && DiferenciaCantidades < Math.Abs(dFactura - dCFactura))
                                        {
                                            msg = msg + "Importes de Facturas no coinciden| "; row["Errores"] = row["Errores"].ToString() + string.Format("{0},{1}", "ImporteFactura", "ImporteFacturaSAT");
                                        }
                                    }
                                    else if (iFactura1 != iFactura2 && DiferenciaCantidades < Math.Abs(iFactura1 - iFactura2))
                                    {
                                        msg = msg + "Importes de Facturas no coinciden| "; row["Errores"] = row["Errores"].ToString() + string.Format("{0},{1}", "ImporteFactura", "ImporteFacturaSAT");
                                    }
                                }
                            }
                        }

                        // The payment method is checked only when SAT supplied both an invoice
                        // UUID and a method. An empty ERP method is treated as PPD, so blank ERP
                        // values match SAT rows with PPD.
                        if (row["UUIDFacturaSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["UUIDFacturaSAT"].ToString()))
                        {
                            if (row["MetodoPagoSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["MetodoPagoSAT"].ToString()))
                            {
                                string metodoPagoFac = "PPD";
                                if (row["MetodoPago"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["MetodoPago"].ToString()))
                                    metodoPagoFac = Convert.ToString(row["MetodoPago"]).Trim();

                                if (metodoPagoFac != Convert.ToString(row["MetodoPagoSAT"]).Trim())
                                {
                                    msg = msg + "Métodos de pago no coinciden| "; row["Errores"] = row["Errores"].ToString() + string.Format("{0},{1}", "MetodoPago", "MetodoPagoSAT");
                                }
                            }
                        }
                        // Any mismatch so far chooses template 5 when the payment's age in days
                        // falls in the range at index 4, and template 2 otherwise. With a range of
                        // [30, 0], an age of 45 days gives template 5 and 10 days gives template
                        // 2, because a maximum of 0 is open-ended.
                        if (!string.IsNullOrEmpty(msg))
                        {
                            // Age is counted in whole days from the payment date to today, so it
                            // depends on the day the report runs. The indexes used in this method
                            // require at least six configured ranges.
                            int dias = ((DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days);
                            if (dias >= rangosPlantillas[4][0] && (dias <= rangosPlantillas[4][1] || rangosPlantillas[4][1] == 0))
                            {
                                marcarPlantilla(row, 5);
                            }
                            else
                            {
                                marcarPlantilla(row, 2);
                            }
                        }
                        else
                        {
                            // The invoice UUID is compared only when no other check failed,
                            // ignoring case and surrounding spaces.
                            if (!row["UUIDFactura"].ToString().Trim().ToUpper().Equals(row["UUIDFacturaSAT"].ToString().Trim().ToUpper()))
                            {
                                msg = msg + "UUID de facturas no coinciden| ";
                                row["Errores"] = row["Errores"].ToString() + string.Format("{0},{1}", "UUIDFactura", "UUIDFacturaSAT");
                            }
                            if (string.IsNullOrEmpty(msg))
                            {
                                // OK rows go through marcarPlantilla with 0, which matches no
                                // case, so every template flag and Notificar are cleared and both
                                // validation flags end at 1.
                                msg = "OK";
                                marcarPlantilla(row, 0);
                            }
                            else
                            {
                                // A UUID-only mismatch uses the range at index 5: template 6
                                // inside it, template 3 outside it.
                                int dias = ((DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days);
                                if (dias >= rangosPlantillas[5][0] && (dias <= rangosPlantillas[5][1] || rangosPlantillas[5][1] == 0))
                                {
                                    marcarPlantilla(row, 6);
                                }
                                else
                                {
                                    marcarPlantilla(row, 3);
                                }
                            }
                        }
                    }
                    else
                    {
                        //no existe pago final
                        DateTime fecha = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                        // Rows without a complement read FechaFacturacion with Convert.ToDateTime,
                        // which throws on unreadable text because this branch does not replace it.
                        // Invoices dated before FechaEntradaVigor need no complement. Later
                        // invoices, or all of them when the date is unset, are aged from the
                        // invoice date.
                        if (FechaEntradaVigor == DateTime.MinValue || fecha >= FechaEntradaVigor)
                        {
                            msg = "No se encontro complemento de pago";
                            // Age picks template 4 within the range at index 3 and template 1
                            // outside it. Both set Notificar and clear the validation flags.
                            int dias = ((DateTime.Today - fecha).Days);
                            if (dias >= rangosPlantillas[3][0] && (dias <= rangosPlantillas[3][1] || rangosPlantillas[3][1] == 0))
                            {
                                marcarPlantilla(row, 4);
                            }
                            else
                            {
                                marcarPlantilla(row, 1);
                            }
                        }
                        else 
                        {
                            msg = "Complemento no obligatorio para esta fecha.";
                            // Code 999 sets no template and sets both validation flags to 0.
                            marcarPlantilla(row, 999);
                        }

                        // When SAT has a complement UUID even though exist is false,
                        // ValidarExistencia is forced back to 1 after marcarPlantilla set it. A
                        // pending note is also added if the ERP row lacks its payment or invoice
                        // UUID.
                        if (row["UUIDComplementoSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["UUIDComplementoSAT"].ToString()))
                        {
                            row["ValidarExistencia"] = 1;
                            if (row["UUIDPago"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDPago"].ToString()))
                                msg += "| UUID de Pago/Factura Pendiente.";
                            else if (row["UUIDFactura"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDFactura"].ToString()))
                                msg += "| UUID de Pago/Factura Pendiente.";
                        }
                    }
                    // Every path assigns a non-empty msg: "OK", mismatch text, or a complement
                    // note.
                    row["msg"] = msg;
                }

            }
            catch (Exception ex)
            {
                
                throw new Exception(string.Format("procesarResultado: {0}", ex.Message)) ;
            }
        }


        /// <summary>
        /// Returns three tables: ALL with every column, Encabezado with one row per payment
        /// document, and Detalles with the invoice-level columns. Encabezado and Detalles are
        /// linked by a relation named Facturas.
        /// </summary>
        private DataSet GetTableWithDetails(DataTable dt)
        {
            DataSet dts = new DataSet();
            try
            {
                // ALL is copied before any columns are removed, so it keeps every column the
                // procedure returned plus the ones procesarResultado added.
                dts.Tables.Add(dt.Copy());
                dts.Tables[0].TableName = "ALL";


                DataTable dtEn = dt.Copy();

                // Invoice-level columns. They leave the header copy, except msg and Errores, which
                // both copies keep. Apart from NoDocumentoPago and Comentarios, they are the only
                // columns that stay in the detail copy.
                var removeCols = new System.Collections.Generic.List<string> {
                    "SerieFactura",
                    "FolioFactura",
                    "UUIDFactura",
                    "MonedaDR",
                    "TipoCambioDR",
                    "Parcialidad",
                    "Departamento",
                    "ReferenciaERP",
                    "FechaRegistro",
                    "FechaFacturacion",
                    "ImporteFactura",
                    "ImportePagado",
                    "SaldoFactura",
                    "UUIDFacturaSAT",
                    "MonedaDRSAT",
                    "ImportePagadoSAT",
                    "ImporteFacturaSAT",
                    "Dif_Factura",
                    "Dif_Pago",
                    "msg","Errores","MetodoPago","MetodoPagoSAT"
                     };
                // Columns are copied to an array first, because removing from dt.Columns while
                // enumerating it would throw InvalidOperationException.
                DataColumn[] columnas = new DataColumn[dt.Columns.Count];
                dt.Columns.CopyTo(columnas, 0);
                foreach (DataColumn col in columnas) {
                    if (removeCols.Contains(col.ColumnName))
                    {
                        // msg and Errores stay in the header table because DeleteRepeat joins
                        // their distinct values for each document.
                        if(col.ColumnName != "msg" && col.ColumnName != "Errores")
                        {
                            dt.Columns.Remove(col.ColumnName);
                        }
                    }
                    else
                    {
                        // NoDocumentoPago stays in the detail table as the relation key.
                        // Comentarios also stays, so each detail row carries its comment.
                        if (col.ColumnName != "NoDocumentoPago" && col.ColumnName != "Comentarios")
                        {
                            dtEn.Columns.Remove(col.ColumnName);
                        }
                    }
                }
                // DeleteRepeat collapses the header rows to one per document. ALL is index 0, the
                // collapsed header is index 1 and the details are index 2, and the names and the
                // relation below rely on these positions.
                dts.Tables.Add(DeleteRepeat(dt));
                dts.Tables.Add(dtEn);
                dts.Tables[1].TableName = "Encabezado";
                dts.Tables[2].TableName = "Detalles";

                // The last argument disables constraints, so the parent key need not be unique and
                // detail rows without a parent are allowed. Uniqueness comes from DeleteRepeat's
                // grouping.
                dts.Relations.Add(new DataRelation("Facturas", 
                                                    dts.Tables[1].Columns["NoDocumentoPago"], 
                                                    dts.Tables[2].Columns["NoDocumentoPago"], false));
                return dts;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetDetails: {0}", ex.Message));
            }

        }


        private DataTable DeleteRepeat(DataTable dt)
        {
            DataTable res;
            try
            {
                int No = 1;
                // Groups the header rows by NoDocumentoPago, in order of first appearance, and
                // keeps one row per group. Most values come from the group's first row. msg and
                // Errores join their distinct values with '|', so rows "OK" and "Importes Pagado
                // no coinciden| " give "OK|Importes Pagado no coinciden| ".
                var list =
                from o in dt.AsEnumerable()
                group o by new { NoDocumentoPago = o.Field<string>("NoDocumentoPago") } into g
                select new
                {
                    // Field<T> requires each column to exist with exactly that type, and a DBNull
                    // read this way from a DateTime, double or bool column throws and aborts the
                    // report. The validation flags take the group's minimum, so a single 0 makes
                    // the header 0. Notificar and the template flags come from the first row only.
                    // No numbers groups 1, 2, 3 as they are enumerated.
                    RFCEmpresa = g.First().Field<string>("RFCEmpresa"),
                    OrigenComprobante= g.First().Field<string>("OrigenComprobante"),
                    TipoComprobante= g.First().Field<string>("TipoComprobante"),
                    NoDocumentoPago = g.First().Field<string>("NoDocumentoPago"),
                    SeriePago = g.First().Field<string>("SeriePago"),
                    UUIDPago = g.First().Field<string>("UUIDPago"),
                    Clave = g.First().Field<string>("Clave"),
                    RFC = g.First().Field<string>("RFC"),
                    RazonSocial = g.First().Field<string>("RazonSocial"),
                    FormaPago = g.First().Field<string>("FormaPago"),
                    Moneda = g.First().Field<string>("Moneda"),
                    FechaPago = Convert.ToDateTime(g.First().Field<DateTime>("FechaPago").ToString()),
                    FechaTimbradoSAT = g.First()["FechaTimbradoSAT"].ToString(),
                    FechaFacturacionSAT = g.First()["FechaFacturacionSAT"].ToString(),
                    TipoCambio = Convert.ToDouble(g.First().Field<double>("TipoCambio")),
                    MontoPago = Convert.ToDouble(g.First().Field<double>("MontoPago")),
                    exist = Convert.ToBoolean( g.First().Field<bool>("exist")),
                    IdMaestra = g.First()["IdMaestra"].ToString(),
                    Satellite = g.First()["Satellite"].ToString(),
                    UUIDComplementoSAT= g.First()["UUIDComplementoSAT"].ToString(),
                    FechaPagoSAT = g.First()["FechaPagoSAT"].ToString(),
                    RFCEmisorSAT = g.First().Field<string>("RFCEmisorSAT"),
                    NombreEmisorSAT = g.First().Field<string>("NombreEmisorSAT"),
                    RFCReceptorSAT = g.First().Field<string>("RFCReceptorSAT"),
                    MonedaSAT = g.First().Field<string>("MonedaSAT"),
                    TelefonoProveedor = g.First().Field<string>("TelefonoProveedor"),
                    TelefonoProveedor2 = g.First().Field<string>("TelefonoProveedor2"),
                    MontoPagoSAT = g.First().Field<double>("MontoPagoSAT"),
                    CorreoProveedor = g.First().Field<string>("CorreoProveedor"),
                    msg = string.Join("|", g.Select(i => i.Field<string>("msg")).Distinct()),
                    No = No++,
                    ValidarExistencia = g.Select(i => i.Field<int>("ValidarExistencia")).Min(),
                    ValidarDatos = g.Select(i => i.Field<int>("ValidarDatos")).Min(),
                    Notificar = g.First().Field<bool>("Notificar"),
                    Plantilla1 = g.First().Field<bool>("Plantilla1"),
                    Plantilla2 = g.First().Field<bool>("Plantilla2"),
                    Plantilla3 = g.First().Field<bool>("Plantilla3"),
                    Plantilla4 = g.First().Field<bool>("Plantilla4"),
                    Plantilla5 = g.First().Field<bool>("Plantilla5"),
                    Plantilla6 = g.First().Field<bool>("Plantilla6"),
                    Errores = string.Join("|", g.Select(i => i.Field<string>("Errores")).Distinct())
                };

                // The query is deferred: grouping and numbering run when ConvertToDataTable
                // enumerates it, still inside this try.
                res = ConvertToDataTable(list);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteRepeat: {0}",ex.Message));
            }

            return res;
        }

        private DataTable ConvertToDataTable<TSource>(IEnumerable<TSource> source) 
        {
            var props = typeof(TSource).GetProperties();
            var dt = new DataTable();
            // Columns take the anonymous type's property names and types. The same props array
            // supplies both the columns and each row's values, so every value lands in its own
            // column whatever order reflection returns.
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            // ToList materializes the source once, and each item then becomes one row of its
            // property values.
            source.ToList().ForEach(i => dt.Rows.Add(props.Select(p => p.GetValue(i,null)).ToArray()));
            return dt;
        }

        /// <summary>
        /// Replaces Config with the top stored configuration and rebuilds rangosPlantillas from its
        /// Plantillas list, one [DiasMinimo, DiasMaximo] pair per entry.
        /// </summary>
        void CargarRangos()
        {
            try
            {
                Config = new CLS_ConfigERP_DAL().GetEntityObjectTopOne();
                rangosPlantillas = new int[Config.Plantillas.Count][];
                for (int i = 0; i < Config.Plantillas.Count; i++)
                {
                    rangosPlantillas[i] = new int[] { Config.Plantillas[i].DiasMinimo, Config.Plantillas[i].DiasMaximo };
                }
            }
            catch (Exception )
            {
                // Any failure, including a null configuration or Plantillas list, is replaced by
                // this fixed message, and the cause is not attached.
                throw new Exception("Fallo al cargar las configuraciones");
            }
        }

        /// <summary>
        /// Resets every template flag and Notificar, and sets both validation flags to 1. Then 1
        /// and 4 notify with both flags at 0; 2, 3, 5 and 6 notify with existence 1 and data 0; 999
        /// leaves all templates off with both flags at 0. Any other number, such as the 0 used for
        /// OK rows, keeps the reset values.
        /// </summary>
        void marcarPlantilla(DataRow row ,int numero)
        {
            row["Plantilla1"] = false;
            row["Plantilla2"] = false; 
            row["Plantilla3"] = false; 
            row["Plantilla4"] = false; 
            row["Plantilla5"] = false; 
            row["Plantilla6"] = false;
            row["Notificar"] = false;
            row["ValidarExistencia"] = 1;
            row["ValidarDatos"] = 1;
            switch (numero)
            {
                case 1:
                    row["Plantilla1"] = true;
                    row["Notificar"] = true;
                    row["ValidarExistencia"] = 0;
                    row["ValidarDatos"] = 0;
                    break;
                case 2:
                    row["Plantilla2"] = true;
                    row["Notificar"] = true;
                    row["ValidarExistencia"] = 1;
                    row["ValidarDatos"] = 0;
                    break;
                case 3:
                    row["Plantilla3"] = true;
                    row["Notificar"] = true; 
                    row["ValidarExistencia"] = 1;
                    row["ValidarDatos"] = 0;
                    break;
                case 4:
                    row["Plantilla4"] = true;
                    row["Notificar"] = true;
                    row["ValidarExistencia"] = 0;
                    row["ValidarDatos"] = 0;
                    break;
                case 5:
                    row["Plantilla5"] = true;
                    row["Notificar"] = true;
                    row["ValidarExistencia"] = 1;
                    row["ValidarDatos"] = 0;
                    break;
                case 6:
                    row["Plantilla6"] = true;
                    row["Notificar"] = true;
                    row["ValidarExistencia"] = 1;
                    row["ValidarDatos"] = 0;
                    break;
                case 999:
                    row["ValidarExistencia"] = 0;
                    row["ValidarDatos"] = 0;
                    break;
            }
        }


        /// <summary>
        /// Creates the procedure from the embedded script when it is absent. Otherwise it runs the
        /// same script with CREATE PROCEDURE replaced by ALTER PROCEDURE; the replacement is
        /// case-sensitive and changes every occurrence. Both run on this instance's
        /// ConnectionString.
        /// </summary>
        public void VerifyDefaultStored()
        {
            if (!verifyIfStoredExists("usp_RPT_PAGOS_ERP"))
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOS_ERP.ToString(), ConnectionString);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOS_ERP.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);

            }
        }

        /// <summary>
        /// Same create-or-alter pattern for the procedure CargarReportePagos calls.
        /// </summary>
        public void VerifyStoredProcedureComparativa()
        {
            if (!verifyIfStoredExists("usp_RPT_PAGOSERP_AUDITANET"))
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOSERP_AUDITANET.ToString(), ConnectionString);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOSERP_AUDITANET.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);

            }
        }
        /// <summary>
        /// Same create-or-alter pattern for the procedure CargarPagosSAT calls.
        /// </summary>
        public void VerifyStoredProcedurePagosSAT()
        {
            if (!verifyIfStoredExists("usp_RPT_PAGOS_AUDITANET"))
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOS_AUDITANET.ToString(), ConnectionString);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOS_AUDITANET.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);

            }
        }
        /// <summary>
        /// Verifica si el stored especificado existe.
        /// </summary>
        /// <param name="StoredName">Nombre del stored a buscar.</param>
        /// <returns></returns>
        private bool verifyIfStoredExists(string StoredName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // sysobjects is matched by name alone, whatever the object's type. The script
                // yields 1 or 0, which Convert.ToBoolean turns into true or false.
                sb.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + StoredName + "') BEGIN");
                sb.AppendLine("SELECT 1");
                sb.AppendLine("END");
                sb.AppendLine("ELSE BEGIN");
                sb.AppendLine("SELECT 0");
                sb.AppendLine("END");
                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sb.ToString(), ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Verifica si el procedimiento existe, si no lo crea
        /// </summary>
        public void VerifyStoredProcedurePagosERPNoEmitidos()
        {
            // Reads the script first, switches it to ALTER only when the procedure already exists,
            // and then runs it once. The methods below follow the same pattern.
            string strBody= MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_PAGOSERP_NOEMITIDOS_AUDITANET.ToString(); 
            if(verifyIfStoredExists("usp_RPT_PAGOSERP_NOEMITIDOS_AUDITANET")) 
                strBody = strBody.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(strBody,ConnectionString);
        }

        /// <summary>
        /// Verifica si el procedimiento existe, si no lo crea
        /// </summary>
        public void VerifyStoredProcedureResumidoAnualPagos()
        {
            // The resource is already a string here. It defines the procedure
            // CargarReporteAnualResumido calls.
            string strBody = MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_REPORTERESUMIDOANUALPAGOS;
            if (verifyIfStoredExists("usp_RPT_REPORTERESUMIDOANUALPAGOS"))
                strBody = strBody.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(strBody, ConnectionString);
        }

        /// <summary>
        /// Verifica si el procedimiento existe, si no lo crea
        /// </summary>
        public void VerifyStoredProcedureFacturasERPNoEmitidosComplementarios()
        {
            string strBody = MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS.ToString();
            if (verifyIfStoredExists("usp_RPT_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS"))
                strBody = strBody.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(strBody, ConnectionString);
        }

        /// <summary>
        /// Verifica si el procedimiento existe, si no lo crea
        /// </summary>
        public void VerifyStoredProcedureERPPagosEjecutivo()
        {
            // Defines the procedure CargarReporteEjecutivo calls.
            string strBody = MINETRA.Satelites.AuditaNET.Core.Properties.Resources.usp_RPT_ERPPAGOSEJECUTIVO;
            if (verifyIfStoredExists("usp_RPT_ERPPAGOSEJECUTIVO"))
                strBody = strBody.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(strBody, ConnectionString);
        }



        public DataTable CargarReportePagosNoTimbrados(string FechaInicio,string FechaFin,string Tipo)
        {
            try
            {
                Hashtable ht = new Hashtable();                
                // Dates are passed through as the caller's text, with no parsing or time bounds,
                // so their format must already suit the procedure.
                ht.Add("@FHAINI", FechaInicio);
                ht.Add("@FHAFIN", FechaFin);
                ht.Add("@TIPO", Tipo);
                DataTable dt = SqlHelper.GetTableFromStoredProcedure("usp_RPT_PAGOSERP_NOEMITIDOS_AUDITANET", ht,LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString,3600);               
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReportePagosNoTimbrados:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Replaces stored records for the incoming documents. It deletes the existing rows for
        /// every NoDocumentoPago in TablaTemporal, then copies the rows in batches of up to 1000
        /// with SqlBulkCopy, firing BEGIN, SHOWSPLASH progress and FINISHED events on CallBack.
        /// </summary>
        public int ImportBulkERP(DataTable TablaTemporal,string tipo)
        {
            try
            {
                int No = 0; // Numero de Registros leidos, congruente con indices de tablas temporales.
                int maxItems = 1000;//Numero máximo de registros a precargar en memoria
                int errores = 0;//Número de registros no agregados a la encabezado.

                // BEGIN and the first SHOWSPLASH fire before any work starts, so the caller's
                // window can show progress during the deletion step.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere..." });


                // Deletion, including the reconciled payments for tipo, finishes before any folio
                // is read or any row is written.
                DeleteBeforeUpload(CallBack, TablaTemporal,tipo);


                CLS_gMaestraSAT_DAL MAEDal = new CLS_gMaestraSAT_DAL();
                // The current folio becomes the first NUM_DOC of the first batch, and AddRow
                // numbers the rows IdPagosERP + 0, + 1, and so on.
                IdPagosERP = MAEDal.GetFolioOnly(BookName);
                CLS_gMaestraSAT_BAL MAEBAL = new CLS_gMaestraSAT_BAL();

                // An empty table with the header table's schema, so SqlBulkCopy can map its
                // columns by ordinal position.
                DataTable pagosERPdt = MAEBAL.GetTableSchema(BookName, "1");
                int count = 0;

                foreach (DataRow draPagos in TablaTemporal.Rows)
                {

                    // Count is reset after each flush, so this test holds for every row that
                    // reaches it and every non-skipped row is added.
                    if (count < maxItems)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = string.Format("Importando: {0} de {1}", No, TablaTemporal.Rows.Count) });

                        // Flagged rows are skipped only when Observaciones contains one of the two
                        // phrases; other flagged rows are imported with HasError set. A skipped
                        // row also bypasses the batch check and No++ below.
                        if (Convert.ToBoolean(draPagos["HasError"]))
                        {
                            ++errores;
                            if (draPagos["Observaciones"].ToString().Contains("Valores incompletos"))
                                continue;
                            if (draPagos["Observaciones"].ToString().Contains("RFC no pertenece a la empresa"))
                                continue;
                        }

                        System.Threading.Thread.Sleep(1);

                        AddRow(ref pagosERPdt, draPagos, count);
                        count++;
                    }
                    string cString = ConnectionString;
                    // Flushes when the batch is full or when the row just added is the table's
                    // last. Example: 2500 rows with none skipped flush 1000 at No 999, 1000 at No
                    // 1999 and 500 at No 2499.
                    if (count == maxItems || TablaTemporal.Rows.Count == No + 1)
                    {
                        // After a batch is built, GetFolio advances the folio counter by the batch
                        // size and IdPagosERP is re-read, so the next batch numbers its rows from
                        // the new folio.
                        IdPagosERP = count;
                        MAEDal.GetFolio(BookName, IdPagosERP);
                        IdPagosERP = MAEDal.GetFolioOnly(BookName);
                        InsertBulk(pagosERPdt);
                        pagosERPdt.Clear();
                        count = 0;
                    }
                    No++;
                }
                // When rows were skipped, No never reaches Rows.Count - 1, so the last partial
                // batch is written here instead of inside the loop.
                if (count > 0)
                {
                    IdPagosERP = count;
                    MAEDal.GetFolio(BookName, IdPagosERP);
                    IdPagosERP = MAEDal.GetFolioOnly(BookName);
                    InsertBulk(pagosERPdt);
                    pagosERPdt.Clear();
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" });


                // No grows only for rows that were not skipped, so the return value is the number
                // of rows imported, not the number read.
                return No;
            }
            catch (Exception ex)
            {
                // The message is written to iImportBulkERP.txt before being rethrown.
                CLS_FileAccess.WriteTextFile("iImportBulkERP.txt", ex.Message);
                throw new Exception(string.Format("ImportBulkERP: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same batching, folio and progress flow as ImportBulkERP. Only the deletion step differs:
        /// it matches existing records row by row using key fields instead of whole documents.
        /// </summary>
        public int ImportBulkERPOfSQL(DataTable TablaTemporal, string tipo)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere..." });


                // This deletion step runs one lookup query per incoming row before its single
                // delete.
                DeleteBeforeUploadOfSQL(CallBack, TablaTemporal, tipo);

                int No = 0; // Numero de Registros leidos, congruente con indices de tablas temporales.
                int errores = 0;//Número de registros no agregados a la encabezado.

                CLS_gMaestraSAT_DAL MAEDal = new CLS_gMaestraSAT_DAL();
                IdPagosERP = MAEDal.GetFolioOnly(BookName);
                CLS_gMaestraSAT_BAL MAEBAL = new CLS_gMaestraSAT_BAL();

                DataTable pagosERPdt = MAEBAL.GetTableSchema(BookName, "1");
                int count = 0;
                int maxItems = 1000;//Numero máximo de registros a precargar en memoria

                foreach (DataRow draPagos in TablaTemporal.Rows)
                {
                    if (count < maxItems)
                    {
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = string.Format("Importando: {0} de {1}", No, TablaTemporal.Rows.Count) });

                        if (Convert.ToBoolean(draPagos["HasError"]))
                        {
                            ++errores;
                            if (draPagos["Observaciones"].ToString().Contains("Valores incompletos"))
                                continue;
                            if (draPagos["Observaciones"].ToString().Contains("RFC no pertenece a la empresa"))
                                continue;
                        }

                        System.Threading.Thread.Sleep(1);

                        AddRow(ref pagosERPdt, draPagos, count);
                        count++;
                    }
                    string cString = ConnectionString;
                    if (count == maxItems || TablaTemporal.Rows.Count == No + 1)
                    {
                        IdPagosERP = count;
                        MAEDal.GetFolio(BookName, IdPagosERP);
                        IdPagosERP = MAEDal.GetFolioOnly(BookName);
                        InsertBulk(pagosERPdt);
                        pagosERPdt.Clear();
                        count = 0;
                    }
                    No++;
                }
                // Flushes the final partial batch, exactly as in ImportBulkERP.
                if (count > 0)
                {
                    IdPagosERP = count;
                    MAEDal.GetFolio(BookName, IdPagosERP);
                    IdPagosERP = MAEDal.GetFolioOnly(BookName);
                    InsertBulk(pagosERPdt);
                    pagosERPdt.Clear();
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" });


                return No;
            }
            catch (Exception ex)
            {
                CLS_FileAccess.WriteTextFile("iImportBulkERP.txt", ex.Message);
                throw new Exception(string.Format("ImportBulkERP: {0}", ex.Message));
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="CallBack">Hilo que a través de eventos puede modificar la ventana con los datos.</param>
        /// <param name="TablaTemporal"></param>
        private void DeleteBeforeUpload(CLS_BackgroundCallBack CallBack, DataTable TablaTemporal,string tipo)
        {
            try
            {
                // When the incoming table is null or empty, nothing happens, not even the
                // reconciled-payment cleanup.
                if (TablaTemporal != null && TablaTemporal.Rows.Count > 0)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet ="Buscando registros a actualizar..."});

                        // Distinct NoDocumentoPago values. The query is deferred, so every ToArray
                        // below re-runs it over the unchanged table and gets the same array.
                        var allDocs = TablaTemporal.AsEnumerable()
                                                     .Select(row => row.Field<string>("NoDocumentoPago"))
                                                     .Distinct();
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet ="Eliminando registros que serán actuaizados..."});

                        CLS_PagosERP_BAL BAL = new CLS_PagosERP_BAL();                        
                        int subset = 500;//la clausula IN de SQL tiene un límite de 1000 items.
                        int minimo = 0;
                       
                        // All reconciled payments for tipo are removed first, whatever documents
                        // the incoming table holds.
                        CLS_PagoConciliado_DAL dal = new CLS_PagoConciliado_DAL();
                        dal.DeleteALL(tipo);

                        if (allDocs != null && allDocs.ToArray().Length > 0)
                        {
                            try { 
                                while (minimo < allDocs.ToArray().Length)
                                {
                                    int cuds = allDocs.ToArray().Length;
                                    // maximo is the size of the current chunk: 500, or the
                                    // remainder for the last chunk. With 1200 documents the chunks
                                    // are 500 from 0, 500 from 500, and (1200 - 1000) % 500 = 200
                                    // from 1000. With exactly 1000, the second chunk is still 500
                                    // because the test uses >.
                                    int maximo = (minimo + subset) > allDocs.ToArray().Length ? (allDocs.ToArray().Length - minimo) % subset : subset;
                                    string[] tmp = new string[maximo];
                                    Array.Copy(allDocs.ToArray(), minimo, tmp, 0, maximo);
                                    // Builds the IN list as 'a','b',... with each value escaped; a
                                    // null document number becomes ''.
                                    string valores = "'" + string.Join("','", tmp.Select(d => EscapeSql(d))) + "'";
                                    // DeleteByListNoDocto inserts the list verbatim, so the
                                    // quoting done here is required.
                                    DeleteByListNoDocto(valores);
                                    minimo += subset;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                                throw;
                            }
                        }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteBeforeUpload: {0}", ex.Message));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CallBack">Hilo que a través de eventos puede modificar la ventana con los datos.</param>
        /// <param name="TablaTemporal"></param>
        private void DeleteBeforeUploadOfSQL(CLS_BackgroundCallBack CallBack, DataTable TablaTemporal, string tipo)
        {
            try
            {
                if (TablaTemporal != null && TablaTemporal.Rows.Count > 0)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Buscando registros a actualizar..." });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Eliminando registros que serán actuaizados..." });

                    MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP.CLS_PagosERP_BAL BAL = new CLS_PagosERP_BAL();
                    string documents = string.Empty;
                    // For each incoming row, builds a WHERE body that identifies the existing
                    // record. It uses NoDocumentoPago plus UUIDFactura when the row has one, and
                    // otherwise NoDocumentoPago plus whichever of FormaPago, MontoPago,
                    // SerieFactura and FolioFactura are non-empty. Column lookup falls back to a
                    // case-insensitive match, so noDocumentoPago finds NoDocumentoPago.
                    foreach (DataRow row in TablaTemporal.Rows)
                    {
                        string filter = string.Format("noDocumentoPago = '{0}' ",
                                                      EscapeSql(row["noDocumentoPago"]));
                        if (!string.IsNullOrEmpty(row["UUIDFactura"].ToString()))
                        {
                            filter += string.Format("And UUIDFactura ='{0}' ", EscapeSql(row["UUIDFactura"]));
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(row["FormaPago"].ToString()))
                                filter += string.Format("And FormaPago ='{0}' ", EscapeSql(row["FormaPago"]));

                            if (!string.IsNullOrEmpty(row["MontoPago"].ToString()))
                                filter += string.Format("And MontoPago ='{0}' ", EscapeSql(row["MontoPago"]));

                            if (!string.IsNullOrEmpty(row["SerieFactura"].ToString()))
                                filter += string.Format("And SerieFactura ='{0}' ", EscapeSql(row["SerieFactura"]));

                            if (!string.IsNullOrEmpty(row["FolioFactura"].ToString()))
                                filter += string.Format("And FolioFactura ='{0}' ", EscapeSql(row["FolioFactura"]));
                        }
                        
                        // FindNum_docOfPago returns only the first matching NUM_DOC, so at most
                        // one existing record per incoming row is marked for deletion. Results of
                        // 0 or less are ignored.
                        int Nom_Doc = FindNum_docOfPago(filter);
                        if (Nom_Doc > 0)
                        {
                            if (string.IsNullOrEmpty(documents.ToString()))
                            {
                                documents = Nom_Doc.ToString();
                            }
                            else
                            {
                                documents = documents + "," + Nom_Doc.ToString();
                            }
                        }
                    }
                    CLS_PagoConciliado_DAL dal = new CLS_PagoConciliado_DAL();
                    // Reconciled payments for tipo are cleared after the lookups and before the
                    // deletion.
                    dal.DeleteALL(tipo);
                    try
                    {
                        // All collected NUM_DOC values go into one IN list in a single statement.
                        // Nothing is deleted when no row matched.
                        if (!string.IsNullOrEmpty(documents))
                            DeleteByListNoDoctoOfNomDoc(documents);

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        throw;
                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteBeforeUpload: {0}", ex.Message));
            }
        }

        /// <summary>
        /// DoctoPago must be a ready-made list of quoted, escaped values, as DeleteBeforeUpload
        /// builds it, because it is inserted into IN (...) without further quoting. Returns 0
        /// without querying when the table or the list is empty.
        /// </summary>
        public int DeleteByListNoDocto(string DoctoPago)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(DoctoPago))
                {
                    string query = string.Format("DELETE FROM {0} WHERE {1} in ({2});", HeaderTableName, "NoDocumentoPago", DoctoPago);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Nom_doc is a comma-separated list of integers, such as 12,15,40, inserted into IN (...)
        /// as is.
        /// </summary>
        public int DeleteByListNoDoctoOfNomDoc(string Nom_doc)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(Nom_doc))
                {
                    string query = string.Format("DELETE FROM {0} WHERE {1} in ({2});", HeaderTableName,"NUM_DOC", Nom_doc);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Filter is a complete WHERE body written by the caller, who must escape any values in it.
        /// The first column of the first matching row is returned, and callers treat values of 0 or
        /// less as no match.
        /// </summary>
        public int FindNum_docOfPago(string Filter)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(Filter))
                {
                    string query = string.Format("select Num_doc FROM {0} WHERE {1} ;", HeaderTableName,Filter);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(query, ConnectionString));
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Método para añadir un registro
        /// </summary>
        /// <param name="dtPagos">tabla</param>
        /// <param name="Row">Fila con datos</param>
        /// <param name="index">Indice para complementar folio.</param>
        private void AddRow(ref DataTable dtPagos, DataRow Row, int index)
        {
            try
            {
                // New row built from the bulk schema. The source row's table must have every
                // column named below, or the indexer throws and the import stops with an "AddRow:
                // " message.
                DataRow draPagos = dtPagos.NewRow();

                // Fixed values for every imported row: the book id, the current time as text, the
                // global user's initials, 0 for both parent fields and 1 for CONT_ENC.
                draPagos["CVE_BLOQ"] = BookInfo.Id;
                draPagos["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                draPagos["USUARIO"] = LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales;
                draPagos["NUMDOCPADRE"] = 0;
                draPagos["BLQPADRE"] = 0;
                draPagos["CONT_ENC"] = 1;
                // Example: with IdPagosERP at 5000, the batch's rows get NUM_DOC 5000 through 5999
                // as index runs from 0 to 999.
                draPagos["NUM_DOC"] = IdPagosERP + index;

                if (Row["Version"] != null)
                    draPagos["Version"] = Row["Version"].ToString();

                if (Row["RFCEmisor"] != null)
                    draPagos["RFCEmisor"] = Row["RFCEmisor"].ToString();

                if (Row["OrigenComprobante"] != null)
                    draPagos["OrigenComprobante"] = Row["OrigenComprobante"].ToString();

                if (Row["TipoComprobante"] != null)
                    draPagos["TipoComprobante"] = Row["TipoComprobante"].ToString();

                if (Row["NoDocumentoPago"] != null)
                    draPagos["NoDocumentoPago"] = Row["NoDocumentoPago"].ToString();

                if (Row["SeriePago"] != null)
                    draPagos["SeriePago"] = Row["SeriePago"].ToString();

                if (Row["FolioPago"] != null)
                    draPagos["FolioPago"] = Row["FolioPago"].ToString();

                if (Row["UUIDPago"] != null)
                    draPagos["UUIDPago"] = Row["UUIDPago"].ToString().ToUpper();

                if (Row["ClaveProveedor"] != null)
                    draPagos["ClaveProveedor"] = Row["ClaveProveedor"].ToString();

                if (Row["RFCProveedor"] != null)
                    draPagos["RFCProveedor"] = Row["RFCProveedor"].ToString();

                if (Row["RazonSocialProveedor"] != null)
                    draPagos["RazonSocialProveedor"] = Row["RazonSocialProveedor"].ToString();

                DateTime fecha;
                // Unlike GetEntityObject, unreadable dates are stored as a fixed fallback date
                // instead of null. An empty FechaPago or FechaRegistro leaves the column DBNull.
                if (Row["FechaPago"] != null && !string.IsNullOrEmpty(Row["FechaPago"].ToString()))
                {
                    if (DateTime.TryParse(Row["FechaPago"].ToString(), out fecha))
                        draPagos["FechaPago"] = fecha;
                    else
                        draPagos["FechaPago"] = Convert.ToDateTime("2000-01-01");
                }

                if (Row["FormaPago"] != null)
                    draPagos["FormaPago"] = Row["FormaPago"].ToString();

                if (Row["Moneda"] != null)
                    draPagos["Moneda"] = Row["Moneda"].ToString();

                if (Row["TipoCambio"] != null && !string.IsNullOrEmpty(Row["TipoCambio"].ToString()))
                    draPagos["TipoCambio"] = getNumeric(Row["TipoCambio"].ToString());

                if (Row["MontoPago"] != null && !string.IsNullOrEmpty(Row["MontoPago"].ToString()))
                    draPagos["MontoPago"] = getNumeric(Row["MontoPago"].ToString());

                if (Row["FechaRegistro"] != null && !string.IsNullOrEmpty(Row["FechaRegistro"].ToString()))
                {
                    if (DateTime.TryParse(Row["FechaRegistro"].ToString(), out fecha))
                        draPagos["FechaRegistro"] = fecha;
                    else
                        draPagos["FechaRegistro"] = Convert.ToDateTime("2000-01-01");
                }


                if (Row["SerieFactura"] != null)
                    draPagos["SerieFactura"] = Row["SerieFactura"].ToString();

                if (Row["FolioFactura"] != null)
                    draPagos["FolioFactura"] = Row["FolioFactura"].ToString();

                if (Row["UUIDFactura"] != null)
                    draPagos["UUIDFactura"] = Row["UUIDFactura"].ToString().ToUpper();

                // FechaFacturacion has no empty check, so an empty or NULL value is stored as the
                // fallback date.
                if (Row["FechaFacturacion"] != null)
                {
                    if (DateTime.TryParse(Row["FechaFacturacion"].ToString(), out fecha))
                        draPagos["FechaFacturacion"] = fecha;
                    else
                        draPagos["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");
                }

                if (Row["MonedaDR"] != null)
                    draPagos["MonedaDR"] = Row["MonedaDR"].ToString();

                if (Row["TipoCambioDR"] != null && !string.IsNullOrEmpty(Row["TipoCambioDR"].ToString()))
                    draPagos["TipoCambioDR"] = getNumeric(Row["TipoCambioDR"].ToString());

                if (Row["Parcialidad"] != null)
                    draPagos["Parcialidad"] = Row["Parcialidad"].ToString();

                if (Row["ImporteFactura"] != null && !string.IsNullOrEmpty(Row["ImporteFactura"].ToString()))
                    draPagos["ImporteFactura"] = getNumeric(Row["ImporteFactura"].ToString());

                if (Row["ImportePagado"] != null && !string.IsNullOrEmpty(Row["ImportePagado"].ToString()))
                    draPagos["ImportePagado"] = getNumeric(Row["ImportePagado"].ToString());

                if (Row["SaldoFactura"] != null && !string.IsNullOrEmpty(Row["SaldoFactura"].ToString()))
                    draPagos["SaldoFactura"]= getNumeric(Row["SaldoFactura"].ToString());

                if (Row["Departamento"] != null)
                    draPagos["Departamento"] = Row["Departamento"].ToString();

                if (Row["ReferenciaERP"] != null)
                    draPagos["ReferenciaERP"] = Row["ReferenciaERP"].ToString();

                // Convert.ToBoolean accepts only True/False text, so a source HasError holding
                // NULL, or 1/0 text, stops the import with an "AddRow: " message.
                if (Row["HasError"] != null)
                    draPagos["HasError"] = Convert.ToBoolean(Row["HasError"].ToString());
                else
                    draPagos["HasError"] = false;

                if (Row["MetodoPago"] != null)
                    draPagos["MetodoPago"] = Row["MetodoPago"].ToString();

                if (Row["Comentarios"] != null)
                    draPagos["Comentarios"] = Row["Comentarios"].ToString();
                
                dtPagos.Rows.Add(draPagos);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("AddRow: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Writes dt to nameTable through another connection string. With no column mappings,
        /// SqlBulkCopy pairs columns by ordinal position, so dt's column order must match the
        /// destination table.
        /// </summary>
        public void insertBulkExterna(string nameTable, DataTable dt,string ConnectionStringExterna)
        {
            try
            {
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConnectionStringExterna))
                {
                    bulkCopy.DestinationTableName = nameTable;
                    // BatchSize equals the row count, so all rows go in one batch. BulkCopyTimeout
                    // is in seconds.
                    bulkCopy.BatchSize = dt.Rows.Count;
                    bulkCopy.BulkCopyTimeout = 9999;
                    bulkCopy.WriteToServer(dt);
                    bulkCopy.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("insertBulkExterna: {0}", ex.Message));
            }
        }

        private void InsertBulk(DataTable dt)
        {
            try
            {
                // Writes a batch built by AddRow into the header table using the global
                // SystemConnectionString. The table came from GetTableSchema, so ordinal mapping
                // lines up with the destination.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                {
                    bulkCopy.DestinationTableName = HeaderTableName;
                    bulkCopy.BatchSize = dt.Rows.Count;
                    bulkCopy.BulkCopyTimeout = 9999;
                    bulkCopy.WriteToServer(dt);
                    bulkCopy.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertBulk: {0}", ex.Message));
            }
        }


        public void ConciliarPagos()
        {
            try
            {
                string query = string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ConciliarPagos: {0}", ex.Message));
            }
        }

        public bool ExistsRegister(string tipo)
        {
            string query = string.Empty;
            bool flag = false;
            // True when at least one record has OrigenComprobante equal to tipo. Convert.ToBoolean
            // maps the scalar 1 to true and a null scalar to false.
            query = string.Format("SELECT TOP 1 1 FROM {0} WHERE ORIGENCOMPROBANTE = '{1}';", HeaderTableName, EscapeSql(tipo));
            flag = Convert.ToBoolean(SqlHelper.ExecuteScalar(query, ConnectionString));
            return flag;
        }


        public DataTable getPagosERPPorTablaExterna(string tableName,string ConnectionStringExternal)
        {
            try
            {
                // The external table must have exactly these column names, including id,
                // Observaciones and Procesado. tableName is placed into FROM as given.
                string query = "Select id, [Version],RFCEmisor,OrigenComprobante,TipoComprobante,IdDocumentoPago,SeriePago,FolioPago,UUIDPago,ClaveProveedor,RFCProveedor,RazonSocialProveedor,FechaPago,";
                query += "FormaPago,Moneda,TipoCambio,MontoPago,FechaRegistro,SerieFactura,FolioFactura,UUIDFactura,FechaFacturacion,MonedaDR,TipoCambioDR,Parcialidad," +
                    "ImporteFactura,ImportePagado,SaldoFactura";
                query += string.Format(",Departamento,ReferenciaERP,MetodoPago,Observaciones,Procesado from {0}", tableName);
                DataTable dt = new DataTable();
                return dt = SqlHelper.ExecuteDatatable(query, ConnectionStringExternal);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("getPagosERPPorTablaExterna: {0}", ex.Message));
            }
        }




        /// <summary>
        /// Trae los registros de la tabla indicada en la conexión externa que tengan el RFC emisor especificado
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="RFC"></param>
        /// <param name="ConnectionStringExternal"></param>
        /// <returns></returns>
        public DataTable getPagosERPSATYNoEnTablaExterna(string tableName, string RFC, string ConnectionStringExternal)
        {
            try
            {
                // Returns every column of the external table for the given RFCEmisor. The value is
                // escaped; the table name is used as given.
                string query = string.Format("SELECT * FROM {0} where RFCEmisor = '{1}'", tableName, EscapeSql(RFC));
                return SqlHelper.ExecuteDatatable(query, ConnectionStringExternal);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("getPagosERPSoloEnAuditaNETEnTablaExterna: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Builds rows from the SAT payment complements in gMaestraSAT and two book tables, in the
        /// same column layout as getPagosERPPorTablaExterna but without id.
        /// </summary>
        public DataTable getPagosERPSoloAuditaNET()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("DECLARE @TablaComplemento VARCHAR(50);");
                sb.AppendLine("DECLARE @TablaDoctoRelacionado varchar(50);");
                sb.AppendLine("DECLARE @QUERY NVARCHAR(MAX);");
                // The physical names of the complement and related-document book tables are looked
                // up at run time from dbMAESTRA, using the active book for each description. That
                // is why the SELECT is built as dynamic SQL.
                sb.AppendLine("SET @TablaComplemento = (SELECT TAB_ENC from dbMAESTRA where CVE_BLOQ =( SELECT top 1 CVE_BLOQ from dbCONF_BLOQ WHERE DES_BLOQ='ComplementosPagosPagoSAT' and estatus='A' ));");
                sb.AppendLine("SET @TablaDoctoRelacionado = (SELECT TAB_ENC from dbMAESTRA where CVE_BLOQ =( SELECT top 1 CVE_BLOQ from dbCONF_BLOQ WHERE DES_BLOQ='ComplementosPagosDoctoRelacionadoSAT' and estatus='A' ));");
                // Inside the N'...' literal every quote is doubled, so ''2.0'' reaches the
                // executed query as '2.0'.
                sb.AppendLine(" SET @QUERY = N'SELECT    ''2.0'' AS [Version],");
                sb.AppendLine(" case");

                // For origin Proveedores the company is the receiver: RFCEmisor takes the receiver
                // RFC, the supplier fields take the emitter's data and OrigenComprobante is P. For
                // any other origin the roles swap and the origin is C.
                sb.AppendLine(" when GM.OrigenSat = ''Proveedores''");
                sb.AppendLine(" then GM.RFCReceptorSAT");
                sb.AppendLine(" else GM.RFCEmisorSAT");
                sb.AppendLine(" end");
                sb.AppendLine("  AS RFCEmisor,");
                sb.AppendLine(" case");
                sb.AppendLine(" when GM.OrigenSat = ''Proveedores''");
                sb.AppendLine(" then ''P''");
                sb.AppendLine(" else  ''C''");
                sb.AppendLine(" end AS OrigenComprobante,");
                sb.AppendLine(" ''PY'' AS TipoComprobante,");
                sb.AppendLine(" null As IdDocumentoPago,");
                sb.AppendLine(" GM.SerieSAT AS SeriePago,");
                sb.AppendLine(" GM.FolioSAT AS FolioPago,");
                sb.AppendLine(" GM.UUIDSAT AS UUIDPago, ");
                sb.AppendLine(" null AS ClaveProveedor,");
                sb.AppendLine(" case");
                sb.AppendLine(" when GM.OrigenSat = ''Proveedores''");
                sb.AppendLine(" then GM.RFCEmisorSAT ");
                sb.AppendLine(" else GM.RFCReceptorSAT");
                sb.AppendLine(" end AS RFCProveedor, ");
                sb.AppendLine(" case");
                sb.AppendLine(" when GM.OrigenSat = ''Proveedores''");
                sb.AppendLine(" then GM.RazonSocialEmisorSAT");
                sb.AppendLine(" else  GM.RazonSocialReceptorSAT");
                 sb.AppendLine(" end  AS RazonSocialProveedor, ");
                sb.AppendLine(" GM.FechaPagoSAT AS FechaPago,");
                sb.AppendLine(" GM.FormaDePagoSAT As FormaPago,");
                sb.AppendLine(" GM.MonedaSAT AS Moneda,");
                sb.AppendLine(" GM.TipoCambioSAT As TipoCambio ,");
                sb.AppendLine(" GM.MontoPagoSAT AS MontoPago ,");
                sb.AppendLine(" null As FechaRegistro ,");
                sb.AppendLine(" Doc.SerieSAT AS SerieFactura,");
                sb.AppendLine(" Doc.foliosat AS FolioFactura,");
                sb.AppendLine(" Doc.IdDocumentoSAT AS UUIDFactura, ");
                // FechaFacturacion is filled with the complement's payment date.
                sb.AppendLine(" Com.FechaPagoSAT AS FechaFacturacion,");
                sb.AppendLine(" Doc.MonedaDRSAT AS MonedaDR,");
                sb.AppendLine(" Doc.TipoCambioDRSAT AS TipoCambioDR,");
                sb.AppendLine(" Doc.NumParcialidadSAT AS Parcialidad,");
                sb.AppendLine(" null AS ImporteFactura,");
                sb.AppendLine(" Doc.ImpPagadoSAT AS ImportePagado,");
                sb.AppendLine(" Doc.ImpSaldoInsolutoSAT As SaldoFactura,");
                sb.AppendLine(" null As Departamento,");
                sb.AppendLine(" null as ReferenciaERP,");
                sb.AppendLine(" Doc.MetodoDePagoDRSAT As MetodoPago,");
                sb.AppendLine(" null AS Observaciones,");
                sb.AppendLine(" 0 AS Procesado ");
                // If either lookup found no active book, its variable is NULL. Under the default
                // NULL concatenation setting @QUERY then becomes NULL, EXEC runs nothing, and no
                // result set comes back.
                sb.AppendLine(" FROM gMaestraSAT GM INNER JOIN ' + @TablaComplemento +' Com ON Com.OperacionIdSAT = GM.NUM_DOC ");
                sb.AppendLine(" INNER JOIN ' + @TablaDoctoRelacionado + ' Doc ON Doc.OperacionIdSAT = Com.NUM_DOC ");
                // Only documents with NUM_DOC above 0, not cancelled, and of type Pago are
                // included.
                sb.AppendLine(" WHERE GM.NUM_DOC > 0 AND GM.CanceladoSAT = 0 AND GM.TipoComprobanteSAT = ''Pago'' ' ");
                sb.AppendLine("EXEC (@QUERY)");

                return SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("getPagosERPSoloAuditaNET: {0}", ex.Message));
            }

         
        }

        /// <summary>
        /// Loads the project's connection data from the local project store, or failing that from
        /// the license web service. It copies the data into the global configuration, rebuilds the
        /// global connection strings and checks that the system database answers. Instances built
        /// earlier keep their old ConnectionString and header table.
        /// </summary>
        public void VerifySelectProject(string ProjectId)
        {
            CLS_Project BALProject = new CLS_Project();
            //Verificar primero que exista el proyecto en base de datos local.
            MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo info = BALProject.GetProjectFromSys(Convert.ToInt32(ProjectId));

            //Buscaré en license si existe.
            if (info == null)
            {
                using (LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.Service Service = new MINETRA.CoreFoundation.MinetraLicenseService.Service())
                {
                    Service.AuthSoapHdValue = new MINETRA.CoreFoundation.MinetraLicenseService.AuthSoapHd();
                    // The SOAP header credentials are AES256_Decrypt results passed through
                    // Encrypt before sending.
                    Service.AuthSoapHdValue.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.AES256_Decrypt("ENCRYPTED_USERNAME_PLACEHOLDER"));
                    Service.AuthSoapHdValue.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.AES256_Decrypt("ENCRYPTED_PASSWORD_PLACEHOLDER"));

                    MINETRA.CoreFoundation.MinetraLicenseService.CLS_ProjectInfo oInfo = Service.GetProject(Convert.ToInt32(ProjectId));
                    // A project unknown to both sources stops here with an exception naming
                    // ProjectId. A non-numeric ProjectId throws earlier from Convert.ToInt32,
                    // without a wrapper.
                    if (oInfo == null)
                    {
                        throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", ProjectId));
                    }

                    // Project data from the service carries no serial, so IdSerial is 0,
                    // LicenseSerial is empty, and LicenseCode becomes "0" below.
                    info = new MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo();
                    info.EstuderDatabase = oInfo.EstuderDatabsase;
                    info.PasswordDatabase = oInfo.PasswordDatabase;
                    info.EbookDatabase = oInfo.EbookDatabase;
                    info.PasswordPassword = oInfo.PasswordPassword;
                    info.ConfigurationName = oInfo.ConfigurationName;
                    info.PasswordServer = oInfo.PasswordServer;
                    info.PasswordUser = oInfo.PasswordUser;
                    info.IdSerial = 0;
                    info.Id = oInfo.Id;
                    info.LicenseObjectId = oInfo.LicenseObjectId;
                    info.LicenseSerial = string.Empty;
                }
            }

            //Aqui guardaré información de todas las licencias, lo siguiente solo guarda en memoria.
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbEstuder = info.EstuderDatabase;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbPass = info.PasswordDatabase;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbSystem = info.EbookDatabase;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.Password = info.PasswordPassword;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectName = info.ConfigurationName;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server = info.PasswordServer;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username = info.PasswordUser;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseCode = info.IdSerial.ToString();
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode = info.Id.ToString();
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseObjectId = info.LicenseObjectId;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseSerial = info.LicenseSerial;
            //Modificar en la cadena de conexión del proyecto, ya que con en esta parte toma del project.sys
            
            if (!string.IsNullOrEmpty(LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username))
            {

                // A stored user name selects SQL authentication for all three strings, which share
                // server, user and password and differ only in database. Without one, the else
                // branch uses Integrated Security instead.
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Password.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbSystem.ToString().Trim());

                LORVAVEX.PROCNASA.GLOBAL.CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim(),
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username.ToString().Trim(),
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.Password.ToString().Trim(),
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbPass.ToString().Trim());

                LORVAVEX.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Username.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Password.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbEstuder.ToString().Trim());
            }
            else
            {
                /*para entrar a nivel de web, no usuario */
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                   LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbSystem.ToString().Trim(),
                   LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim());

                // Integrated Security connects as the process's Windows identity, to the same
                // three databases.
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbPass.ToString().Trim(),
                    LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim());

                LORVAVEX.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.DbEstuder.ToString().Trim(),
                LORVAVEX.PROCNASA.GLOBAL.CONFIG.Server.ToString().Trim());

            }

            // The CONN_STRING_* settings are filled from the new strings: CONN_STRING_SIST gets
            // the Estuder string and CONN_STRING_BOOK gets the system one.
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_SIST = LORVAVEX.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_PASS = LORVAVEX.PROCNASA.GLOBAL.CONFIG.PassConnectionString;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            LORVAVEX.PROCNASA.GLOBAL.CONFIG.CLAVE_SISTEMA = MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramName;
            // Only the system database connection is tested, and a failure throws after all the
            // globals have already been changed.
            if (!LORVAVEX.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", ProjectId));
            }
        }

    }
}
