/*
 * Reconciles payment documents from the ERP against SAT data and stores the outcome in the
 * PagosConciliados book's header and detail tables. A stored procedure returns one row per paid
 * invoice. ValidarResultadosConciliacion checks each row (RFCs, currencies, amounts within a
 * tolerance, payment method, UUIDs, cancellations, age ranges) and writes messages and template
 * flags; GetTableWithDetails and GetPagos then split the rows into one header per payment plus
 * detail rows. SaveResults assigns folios and bulk-inserts them in batches of 1000. The remaining
 * methods delete, query and manually adjust stored results, or install the procedures from
 * resources, using table names resolved in the constructor.
 */
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using FieldType = LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    /// <summary>
    /// Instances keep the resolved table names and configuration between calls. CallBack must be
    /// assigned before ConciliarPagos, ConciliarPagosByMonths, ConciliarParcialidades or Conciliar
    /// is called, because those methods and SaveResults call FireEvent on it directly to drive the
    /// progress splash.
    /// </summary>
    public class CLS_PagoConciliado_DAL
    {
        /// <summary>
        /// Book key passed to CLS_MAESTRA, to the folio source, to the schema lookup and to
        /// CLS_Book; the header and detail table names used by every query are resolved from this
        /// name.
        /// </summary>
        public const string BookName = "PagosConciliados";
        public CLS_BackgroundCallBack CallBack { get; set; }
        /// <summary>
        /// Used by most queries and by InsertBulk, while the procedures in Conciliar,
        /// ConciliarPagos and ConciliarParcialidades run on CONFIG.SystemConnectionString, so a
        /// ConnectionString pointing elsewhere would save results to a different database than the
        /// one the procedure read. Assigning it after construction changes where queries run but
        /// does not re-resolve the table names.
        /// </summary>
        public String ConnectionString { get; set; }
        /// <summary>
        /// The constructor creates it only when a connection string is available;
        /// DeleteNoDocumentoPago, VerificarPagosNoConciliados and GetAllMonthsPagosERP call it to
        /// look up the PagosERP table, so they depend on that.
        /// </summary>
        public CLS_MAESTRA MaestraDAL;

        /// <summary>
        /// Physical header and detail table names of the book; they stay null when no connection
        /// string exists at construction, and the delete methods and GetStatusProveedorByRFC test
        /// them before building SQL.
        /// </summary>
        private String HeaderTableName;
        private String DetailTableName;
        /// <summary>
        /// Starts as a new CLS_ConfigERPInfo in the constructor and is replaced by CargarRangos
        /// with the first stored configuration row, so the tolerance and start date read after
        /// CargarRangos come from that row.
        /// </summary>
        private CLS_ConfigERPInfo Config;

        private DataTable dtPagosERP = new DataTable();
        string errorpago = string.Empty;
        string errorfactura = string.Empty;

        /// <summary>
        /// Procedure names used to check existence in sysobjects and, for the reconciliation and
        /// instalment ones, to execute them; each must match the name declared in its resource
        /// script for the create-or-alter choice to pick the right path.
        /// </summary>
        private const string ProcedimientoConciliacion = "usp_PAGOSERP_CONCILIAR";
        private const string ProcedimientoConciliacionManualPagosPendientes = "usp_CONCILIACIONMANUAL_GETPENDIENTES";
        private const string ProcedimientoConciliacionManualObtenerSugerenciasSAT = "usp_CONCILIACIONMANUAL_GETSUGERENCIAS";
        private const string ProcedimientoConciliacionManualGuardar = "usp_CONCILIACIONMANUAL_MAKECONCILIACION";
        private const string ProcedimientoConciliacionParcialidades = "usp_REPORTEPARCIALIDADESPAGOS";

        public CLS_PagoConciliado_DAL()
        {
            // A fresh instance always has a null ConnectionString here, because values from an
            // object initializer are assigned only after the constructor finishes; this block
            // therefore copies CONFIG.SystemConnectionString whenever that is set.
            if (string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                ConnectionString = CONFIG.SystemConnectionString;
            }
            // Without a connection string nothing is resolved: the table names and MaestraDAL stay
            // null and Config keeps its default of null.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                MaestraDAL = new CLS_MAESTRA();
                // Header and detail names are fetched once here and reused by every query, so a
                // change in the book's tables is only seen by a new instance.
                HeaderTableName = MaestraDAL.GetHeaderTableName(BookName);
                DetailTableName = MaestraDAL.GetDetailTableName(BookName);
                Config = new CLS_ConfigERPInfo();
            }
        }

        /// <summary>
        /// Escapa las comillas simples de un valor que se inserta como literal en una consulta
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubling each single quote keeps the value inside a '...' literal: AB'C becomes
            // AB''C. Null comes back as null, which string.Format renders as nothing, so an
            // embedded null produces the empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reconstruye una lista de valores separados por comas (literales entre comillas o numéricos) para una cláusula IN
        /// </summary>
        private static string BuildInList(string list)
        {
            // Parses the caller's list and rebuilds it token by token so only quoted literals and
            // plain numbers reach the IN clause. Example: input  'A''B', N'C' ,12.5  yields
            // 'A''B',N'C',12.5 — the doubled quote is read as one quote, then escaped again on
            // output. Anything else throws FormatException.
            List<string> items = new List<string>();
            int pos = 0;
            while (pos < list.Length)
            {
                char c = list[pos];
                // Commas and whitespace between tokens are skipped, so empty entries such as ,,
                // disappear and a list made only of spaces and commas yields an empty string.
                if (char.IsWhiteSpace(c) || c == ',') { pos++; continue; }
                string prefix = string.Empty;
                // N counts as a Unicode prefix only when a quote follows immediately; a lone N
                // falls through to the numeric branch and fails to parse.
                if ((c == 'N' || c == 'n') && pos + 1 < list.Length && list[pos + 1] == '\'')
                {
                    prefix = "N";
                    pos++;
                    c = list[pos];
                }
                if (c == '\'')
                {
                    StringBuilder value = new StringBuilder();
                    pos++;
                    bool closed = false;
                    while (pos < list.Length)
                    {
                        if (list[pos] == '\'')
                        {
                            // Two quotes in a row inside a literal stand for one quote in the
                            // value; a single quote ends the literal.
                            if (pos + 1 < list.Length && list[pos + 1] == '\'') { value.Append('\''); pos += 2; continue; }
                            pos++;
                            closed = true;
                            break;
                        }
                        value.Append(list[pos]);
                        pos++;
                    }
                    // A literal with no closing quote, such as 'ABC, is rejected instead of being
                    // passed on.
                    if (!closed) throw new FormatException("Lista de documentos no válida.");
                    while (pos < list.Length && char.IsWhiteSpace(list[pos])) pos++;
                    // After the closing quote only whitespace and then a comma or the end may
                    // follow; 'A'B throws here.
                    if (pos < list.Length && list[pos] != ',') throw new FormatException("Lista de documentos no válida.");
                    items.Add(prefix + "'" + EscapeSql(value.ToString()) + "'");
                }
                else
                {
                    // Numeric tokens run up to the next comma, so 1,000 is read as two numbers, 1
                    // and 000.
                    int end = list.IndexOf(',', pos);
                    if (end < 0) end = list.Length;
                    string token = list.Substring(pos, end - pos).Trim();
                    decimal number;
                    // Invariant culture with only a leading sign and a decimal point allowed: -3.5
                    // passes, while 1e5, 12 34 or ABC fail.
                    if (!decimal.TryParse(token, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                        throw new FormatException("Lista de documentos no válida.");
                    // The trimmed token text is emitted, not the parsed decimal, so 000 stays 000.
                    items.Add(token);
                    pos = end;
                }
            }
            // Tokens are rejoined with bare commas; DeleteByNoDocumentoPago places the result
            // inside IN( ).
            return string.Join(",", items);
        }

        /// <summary>
        /// Inserta un nuevo registro en la Maestra
        /// </summary>
        public int Insert(CLS_PagoConciliado_Info PagoConciliadoInfo)
        {
            // Maps the entity onto field/value lists for Functions.InsertinBook: one list for the
            // header and, when there are invoices, one list per invoice for the detail table. A
            // null entity returns 0 without touching the database.
            try
            {
                if (PagoConciliadoInfo != null)
                {
                    List<CLS_FieldValues> facturaFieldValue = null;
                    List<List<CLS_FieldValues>> facturasListFieldValue = null;
                    List<CLS_FieldValues> listFieldValues = new List<CLS_FieldValues>();

                    listFieldValues.Add(new CLS_FieldValues("NoDocumentoPago", PagoConciliadoInfo.NoDocumentopago));
                    listFieldValues.Add(new CLS_FieldValues("RFCEmpresa", PagoConciliadoInfo.RFCEmpresa));
                    listFieldValues.Add(new CLS_FieldValues("Clave", PagoConciliadoInfo.Clave));
                    listFieldValues.Add(new CLS_FieldValues("RFC", PagoConciliadoInfo.RFC));
                    listFieldValues.Add(new CLS_FieldValues("RazonSocial", PagoConciliadoInfo.RazonSocial));
                    // Dates and numbers are turned into text with ToString() in the current
                    // culture and tagged with a FieldType; the SAT dates further down are passed
                    // without a type.
                    listFieldValues.Add(new CLS_FieldValues("FechaPago", PagoConciliadoInfo.FechaPago.ToString(), FieldType.DATETIME));
                    listFieldValues.Add(new CLS_FieldValues("FormaPago", PagoConciliadoInfo.FormaPago));
                    listFieldValues.Add(new CLS_FieldValues("Moneda", PagoConciliadoInfo.Moneda));
                    listFieldValues.Add(new CLS_FieldValues("TipoComprobante", PagoConciliadoInfo.TipoComprobante));
                    listFieldValues.Add(new CLS_FieldValues("TipoCambio", PagoConciliadoInfo.TipoCambio.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("MontoPago", PagoConciliadoInfo.MontoPago.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("SeriePago", PagoConciliadoInfo.SeriePago));
                    listFieldValues.Add(new CLS_FieldValues("FolioPago", PagoConciliadoInfo.FolioPago));
                    listFieldValues.Add(new CLS_FieldValues("UUIDPago", PagoConciliadoInfo.UUIDPago));
                    listFieldValues.Add(new CLS_FieldValues("RFCReceptorSAT", PagoConciliadoInfo.RFCReceptorSAT));
                    listFieldValues.Add(new CLS_FieldValues("RFCEmisorSAT", PagoConciliadoInfo.RFCEmisorSAT));
                    listFieldValues.Add(new CLS_FieldValues("NombreEmisorSAT", PagoConciliadoInfo.NombreEmisorSAT));
                    listFieldValues.Add(new CLS_FieldValues("UUIDPagoSAT", PagoConciliadoInfo.UUIDPagoSAT));
                    listFieldValues.Add(new CLS_FieldValues("FechaPagoSAT", PagoConciliadoInfo.FechaPagoSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("FechaFacturacionSAT", PagoConciliadoInfo.FechaFacturacionSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("FechaTimbradoSAT", PagoConciliadoInfo.FechaTimbradoSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("MonedaSAT", PagoConciliadoInfo.MonedaSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("MontoPagoSAT", PagoConciliadoInfo.MontoPagoSAT.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("ExisteSAT", PagoConciliadoInfo.ExisteSAT.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("DatosCorrectos", PagoConciliadoInfo.DatosCorrectos.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("ExisteEmpresa", PagoConciliadoInfo.ExisteEmpresa.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("Notificar", PagoConciliadoInfo.Notificar.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("CorreoProveedor", PagoConciliadoInfo.CorreoProveedor));
                    listFieldValues.Add(new CLS_FieldValues("Plantillas", PagoConciliadoInfo.Plantillas));
                    listFieldValues.Add(new CLS_FieldValues("Mensajes", PagoConciliadoInfo.Mensajes));
                    // With no invoices the child list stays null and InsertinBook receives only
                    // header values.
                    if (PagoConciliadoInfo.Facturas != null && PagoConciliadoInfo.Facturas.Count > 0)
                    {
                        facturasListFieldValue = new List<List<CLS_FieldValues>>();
                        foreach (CLS_PagoConciliado_Info.CLS_FacturaConcliada_Info factura in PagoConciliadoInfo.Facturas)
                        {
                            facturaFieldValue = new List<CLS_FieldValues>();
                            // IdPagoERP links each detail to its ERP payment and is the column
                            // DeleteNoDocumentoPago and VerificarPagosNoConciliados join on.
                            facturaFieldValue.Add(new CLS_FieldValues("IdPagoERP", factura.IdPagoERP.ToString(), FieldType.INT));
                            facturaFieldValue.Add(new CLS_FieldValues("SerieFactura", factura.SerieFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("FolioFactura", factura.FolioFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("UUIDFactura", factura.UUIDFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("MonedaDR", factura.MonedaDR));
                            facturaFieldValue.Add(new CLS_FieldValues("TipoCambioDR", factura.TipoCambioDR.ToString()));
                            facturaFieldValue.Add(new CLS_FieldValues("MetodoPago", factura.MetodoPago));
                            facturaFieldValue.Add(new CLS_FieldValues("Parcialidad", factura.Parcialidad));
                            facturaFieldValue.Add(new CLS_FieldValues("Departamento", factura.Departamento));
                            facturaFieldValue.Add(new CLS_FieldValues("ReferenciaERP", factura.ReferenciaERP));
                            facturaFieldValue.Add(new CLS_FieldValues("FechaRegistro", factura.FechaRegistro.ToString(), FieldType.DATETIME));
                            facturaFieldValue.Add(new CLS_FieldValues("FechaFacturacion", factura.FechaFacturacion.ToString(), FieldType.DATETIME));
                            facturaFieldValue.Add(new CLS_FieldValues("ImporteFactura", factura.ImporteFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ImportePagado", factura.ImportePagado.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("SaldoFactura", factura.SaldoFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("Comentarios", factura.Comentarios));
                            facturaFieldValue.Add(new CLS_FieldValues("UUIDFacturaSAT", factura.UUIDFacturaSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("MetodoPagoSAT", factura.MetodoPagoSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("MonedaDRSAT", factura.MonedaDRSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("ImportePagadoSAT", factura.ImportePagadoSAT.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ImporteFacturaSAT", factura.ImporteFacturaSAT.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("DiferenciaFactura", factura.DiferenciaFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("DiferenciaPago", factura.DiferenciaPago.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ExisteSAT", factura.ExisteSAT.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("DatosCorrectos", factura.DatosCorrectos.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("ExisteEmpresa", factura.ExisteEmpresa.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("Mensajes", factura.Mensajes));
                            facturaFieldValue.Add(new CLS_FieldValues("Errores", factura.Errores));
                            facturasListFieldValue.Add(facturaFieldValue);
                        }
                    }

                    // Returns the value from InsertinBook unchanged.
                    return Functions.InsertinBook(BookName, listFieldValues, facturasListFieldValue, ConnectionString);
                }
                return 0;
            }
            catch (Exception e)
            {
                // Failures are rethrown as a plain Exception carrying only the message, prefixed
                // with a method name.
                throw new Exception(string.Format("Insert: {0}", e.Message));
            }
        }

        /// <summary>
        /// Actualiza un nuevo registro de la Maestra
        /// </summary>
        public int Update(CLS_PagoConciliado_Info PagoConciliadoInfo)
        {
            // Builds the same header and detail lists as Insert, in the same order, and hands them
            // to Functions.UpdateinBook together with the entity's Id; a null entity returns 0.
            try
            {
                if (PagoConciliadoInfo != null)
                {
                    List<CLS_FieldValues> facturaFieldValue = null;
                    List<List<CLS_FieldValues>> facturasListFieldValue = null;
                    List<CLS_FieldValues> listFieldValues = new List<CLS_FieldValues>();

                    listFieldValues.Add(new CLS_FieldValues("NoDocumentoPago", PagoConciliadoInfo.NoDocumentopago));
                    listFieldValues.Add(new CLS_FieldValues("RFCEmpresa", PagoConciliadoInfo.RFCEmpresa));
                    listFieldValues.Add(new CLS_FieldValues("Clave", PagoConciliadoInfo.Clave));
                    listFieldValues.Add(new CLS_FieldValues("RFC", PagoConciliadoInfo.RFC));
                    listFieldValues.Add(new CLS_FieldValues("RazonSocial", PagoConciliadoInfo.RazonSocial));
                    listFieldValues.Add(new CLS_FieldValues("FechaPago", PagoConciliadoInfo.FechaPago.ToString(), FieldType.DATETIME));
                    listFieldValues.Add(new CLS_FieldValues("FormaPago", PagoConciliadoInfo.FormaPago));
                    listFieldValues.Add(new CLS_FieldValues("Moneda", PagoConciliadoInfo.Moneda));
                    listFieldValues.Add(new CLS_FieldValues("TipoComprobante", PagoConciliadoInfo.TipoComprobante));
                    listFieldValues.Add(new CLS_FieldValues("TipoCambio", PagoConciliadoInfo.TipoCambio.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("MontoPago", PagoConciliadoInfo.MontoPago.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("SeriePago", PagoConciliadoInfo.SeriePago));
                    listFieldValues.Add(new CLS_FieldValues("FolioPago", PagoConciliadoInfo.FolioPago));
                    listFieldValues.Add(new CLS_FieldValues("UUIDPago", PagoConciliadoInfo.UUIDPago));
                    listFieldValues.Add(new CLS_FieldValues("RFCReceptorSAT", PagoConciliadoInfo.RFCReceptorSAT));
                    listFieldValues.Add(new CLS_FieldValues("RFCEmisorSAT", PagoConciliadoInfo.RFCEmisorSAT));
                    listFieldValues.Add(new CLS_FieldValues("NombreEmisorSAT", PagoConciliadoInfo.NombreEmisorSAT));
                    listFieldValues.Add(new CLS_FieldValues("UUIDPagoSAT", PagoConciliadoInfo.UUIDPagoSAT));
                    listFieldValues.Add(new CLS_FieldValues("FechaPagoSAT", PagoConciliadoInfo.FechaPagoSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("FechaFacturacionSAT", PagoConciliadoInfo.FechaFacturacionSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("FechaTimbradoSAT", PagoConciliadoInfo.FechaTimbradoSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("MonedaSAT", PagoConciliadoInfo.MonedaSAT.ToString()));
                    listFieldValues.Add(new CLS_FieldValues("MontoPagoSAT", PagoConciliadoInfo.MontoPagoSAT.ToString(), FieldType.DECIMAL));
                    listFieldValues.Add(new CLS_FieldValues("ExisteSAT", PagoConciliadoInfo.ExisteSAT.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("DatosCorrectos", PagoConciliadoInfo.DatosCorrectos.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("ExisteEmpresa", PagoConciliadoInfo.ExisteEmpresa.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("Notificar", PagoConciliadoInfo.Notificar.ToString(), FieldType.BOOL));
                    listFieldValues.Add(new CLS_FieldValues("CorreoProveedor", PagoConciliadoInfo.CorreoProveedor));
                    listFieldValues.Add(new CLS_FieldValues("Plantillas", PagoConciliadoInfo.Plantillas));
                    listFieldValues.Add(new CLS_FieldValues("Mensajes", PagoConciliadoInfo.Mensajes));
                    if (PagoConciliadoInfo.Facturas != null && PagoConciliadoInfo.Facturas.Count > 0)
                    {
                        facturasListFieldValue = new List<List<CLS_FieldValues>>();
                        foreach (CLS_PagoConciliado_Info.CLS_FacturaConcliada_Info factura in PagoConciliadoInfo.Facturas)
                        {
                            facturaFieldValue = new List<CLS_FieldValues>();
                            facturaFieldValue.Add(new CLS_FieldValues("IdPagoERP", factura.IdPagoERP.ToString(), FieldType.INT));
                            facturaFieldValue.Add(new CLS_FieldValues("SerieFactura", factura.SerieFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("FolioFactura", factura.FolioFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("UUIDFactura", factura.UUIDFactura));
                            facturaFieldValue.Add(new CLS_FieldValues("MonedaDR", factura.MonedaDR));
                            facturaFieldValue.Add(new CLS_FieldValues("TipoCambioDR", factura.TipoCambioDR.ToString()));
                            facturaFieldValue.Add(new CLS_FieldValues("MetodoPago", factura.MetodoPago));
                            facturaFieldValue.Add(new CLS_FieldValues("Parcialidad", factura.Parcialidad));
                            facturaFieldValue.Add(new CLS_FieldValues("Departamento", factura.Departamento));
                            facturaFieldValue.Add(new CLS_FieldValues("ReferenciaERP", factura.ReferenciaERP));
                            facturaFieldValue.Add(new CLS_FieldValues("FechaRegistro", factura.FechaRegistro.ToString(), FieldType.DATETIME));
                            facturaFieldValue.Add(new CLS_FieldValues("FechaFacturacion", factura.FechaFacturacion.ToString(), FieldType.DATETIME));
                            facturaFieldValue.Add(new CLS_FieldValues("ImporteFactura", factura.ImporteFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ImportePagado", factura.ImportePagado.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("SaldoFactura", factura.SaldoFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("Comentarios", factura.Comentarios));
                            facturaFieldValue.Add(new CLS_FieldValues("UUIDFacturaSAT", factura.UUIDFacturaSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("MetodoPagoSAT", factura.MetodoPagoSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("MonedaDRSAT", factura.MonedaDRSAT));
                            facturaFieldValue.Add(new CLS_FieldValues("ImportePagadoSAT", factura.ImportePagadoSAT.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ImporteFacturaSAT", factura.ImporteFacturaSAT.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("DiferenciaFactura", factura.DiferenciaFactura.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("DiferenciaPago", factura.DiferenciaPago.ToString(), FieldType.DECIMAL));
                            facturaFieldValue.Add(new CLS_FieldValues("ExisteSAT", factura.ExisteSAT.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("DatosCorrectos", factura.DatosCorrectos.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("ExisteEmpresa", factura.ExisteEmpresa.ToString(), FieldType.BOOL));
                            facturaFieldValue.Add(new CLS_FieldValues("Mensajes", factura.Mensajes));
                            facturaFieldValue.Add(new CLS_FieldValues("Errores", factura.Errores));
                            facturasListFieldValue.Add(facturaFieldValue);
                        }
                    }

                    // Id selects the stored header record; the invoice lists travel with it for
                    // the detail rows.
                    return Functions.UpdateinBook(BookName, listFieldValues, facturasListFieldValue, PagoConciliadoInfo.Id, ConnectionString);
                }
                return 0;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Insert: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns true when any object named StoredName exists in sysobjects: the batch selects 1
        /// or 0 and Convert.ToBoolean turns the 1 into true. Used to choose between creating and
        /// altering a procedure.
        /// </summary>
        private bool verifyIfStoredExists(string StoredName)
        {
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                // sysobjects lists every object type, so a table or view with the same name also
                // counts as existing.
                sbQuery.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + StoredName + "') BEGIN");
                sbQuery.AppendLine("SELECT 1");
                sbQuery.AppendLine("END");
                sbQuery.AppendLine("ELSE BEGIN");
                sbQuery.AppendLine("SELECT 0");
                sbQuery.AppendLine("END");

                return Convert.ToBoolean(SqlHelper.ExecuteScalar(sbQuery.ToString(), ConnectionString));
            }
            catch (Exception x)
            {
                throw new Exception(x.Message);
            }
        }
        /// <summary>
        /// Installs or refreshes usp_PAGOSERP_CONCILIAR from the embedded resource script: when the
        /// procedure exists, the script's CREATE PROCEDURE text is swapped for ALTER PROCEDURE so
        /// the same script updates it in place.
        /// </summary>
        public void VerifyStoredProcedureConciliacionPagosSAT()
        {
            try
            {
                // String.Replace is case-sensitive, so the script must spell CREATE PROCEDURE
                // exactly in upper case for the ALTER path to take effect.
                if (verifyIfStoredExists(ProcedimientoConciliacion))
                    SqlHelper.ExecuteNonQuery(Resources.sp_PAGOSERP_CONCILIAR.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);
                else
                    SqlHelper.ExecuteNonQuery(Resources.sp_PAGOSERP_CONCILIAR.ToString(), ConnectionString);

            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", e.Message));
            }
        }
        /// <summary>
        /// Same create-or-alter pattern for the instalment report procedure that
        /// ConciliarParcialidades runs.
        /// </summary>
        public void VerifyStoredProcedureConciliacionPagosParcialidadSAT()
        {
            try
            {
                if (verifyIfStoredExists(ProcedimientoConciliacionParcialidades))
                    SqlHelper.ExecuteNonQuery(Resources.usp_REPORTEPARCIALIDADESPAGOS.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);
                else
                    SqlHelper.ExecuteNonQuery(Resources.usp_REPORTEPARCIALIDADESPAGOS.ToString(), ConnectionString);

            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", e.Message));
            }
        }
        /// <summary>
        /// Installs the three manual-reconciliation procedures one after another; a failure on any
        /// of them stops the ones that follow it.
        /// </summary>
        public void VerifyStoredProcedureConciliacionManual()
        {
            try
            {
                if (verifyIfStoredExists(ProcedimientoConciliacionManualPagosPendientes))
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_GETPENDIENTES.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);
                else
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_GETPENDIENTES.ToString(), ConnectionString);

                if (verifyIfStoredExists(ProcedimientoConciliacionManualObtenerSugerenciasSAT))
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_GETSUGERENCIAS.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);
                else
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_GETSUGERENCIAS.ToString(), ConnectionString);

                if (verifyIfStoredExists(ProcedimientoConciliacionManualGuardar))
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_MAKECONCILIACION.ToString().Replace("CREATE PROCEDURE", "ALTER PROCEDURE"), ConnectionString);
                else
                    SqlHelper.ExecuteNonQuery(Resources.usp_CONCILIACIONMANUAL_MAKECONCILIACION.ToString(), ConnectionString);

            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", e.Message));
            }
        }

        /// <summary>
        /// Elimina los registros del libro por número de documento de pago
        /// </summary>
        /// <param name="listNoDocumentos"></param>
        public void DeleteByNoDocumentoPago(String listNoDocumentos)
        {
            // Removes stored payments by payment document number. The list arrives as SQL-style
            // values, for example 'P1','P2', is validated by BuildInList, and is then used to
            // delete detail rows followed by their headers.
            try
            {
                // The raw list is written to DeletePagos.txt before any validation or deletion, so
                // the file holds the last request even when it later fails.
                LORVAVEX.PROCNASA.BusinessLayer.CLS_FileAccess.WriteTextFile("DeletePagos.txt", listNoDocumentos);
                // Nothing happens when the table names were not resolved or the list is empty.
                if (!String.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(DetailTableName) && !String.IsNullOrEmpty(listNoDocumentos))
                {
                    // A malformed list throws FormatException here, before any delete runs; the
                    // catch below wraps it.
                    String inList = BuildInList(listNoDocumentos);
                    // Details go first, found through their header's NUM_DOC; deleting the headers
                    // first would leave the join with nothing to match and the detail rows would
                    // remain.
                    String Query = String.Format("DELETE DET FROM {0} DET INNER JOIN {1} ENC ON ENC.NUM_DOC = DET.NUM_DOC WHERE ENC.{2} IN({3});", DetailTableName, HeaderTableName, "NoDocumentoPago", inList);
                    SqlHelper.ExecuteScalar(Query, ConnectionString);
                    // Then the header rows themselves, matched on the same validated list.
                    Query = String.Format("DELETE FROM {0} WHERE {1} IN({2});", HeaderTableName, "NoDocumentoPago", inList);
                    SqlHelper.ExecuteScalar(Query, ConnectionString);
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("DeleteByNoDocumentoPago: {0}", e.Message));
            }
        }
        /// <summary>
        /// Elimina todos los registros
        /// </summary>
        /// <param name="tipo"></param>
        public void DeleteALL(String tipo)
        {
            // Deletes every stored payment whose ORIGENCOMPROBANTE equals tipo, details before
            // headers so the subquery can still find the header NUM_DOC values.
            try
            {
                if (!String.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(DetailTableName))
                {
                    String Query = String.Format("DELETE FROM {0} WHERE NUM_DOC IN (SELECT NUM_DOC FROM {2} WHERE ORIGENCOMPROBANTE ='{1}');", DetailTableName, EscapeSql(tipo), HeaderTableName);
                    SqlHelper.ExecuteScalar(Query, ConnectionString);
                    Query = String.Format("DELETE FROM {0} WHERE ORIGENCOMPROBANTE = '{1}';", HeaderTableName, EscapeSql(tipo));
                    SqlHelper.ExecuteScalar(Query, ConnectionString);
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("DeleteByNoDocumentoPago: {0}", e.Message));
            }
        }
        /// <summary>
        /// Deletes stored headers, within a date range and origin, of payments still needing
        /// reconciliation: those with an invoice marked ExisteSAT = 0, and those in the PagosERP
        /// book that have no detail row here and whose method is not PUE. Only header rows are
        /// deleted by this batch.
        /// </summary>
        public void DeleteNoDocumentoPago(String inicio, String final, String Tipo)
        {
            try
            {
                // The PagosERP book's header table is looked up on each call through MaestraDAL.
                string tablepagosERP = MaestraDAL.GetHeaderTableName("PagosERP");
                if (!String.IsNullOrEmpty(HeaderTableName) && !string.IsNullOrEmpty(DetailTableName))
                {
                    StringBuilder sbQuery = new StringBuilder();
                    // SELECT … INTO creates #PAGOSERP from the first SELECT, so its single column
                    // is named PAGOSERP; the UNION ALL branch only adds rows and may repeat
                    // numbers, which the join delete tolerates.
                    sbQuery.AppendLine(string.Format("SELECT DISTINCT ERP.NoDocumentoPago PAGOSERP INTO #PAGOSERP from {0} DET", DetailTableName));
                    sbQuery.AppendLine(string.Format("INNER JOIN {0} ERP ON ERP.NUM_DOC = DET.NUM_DOC", HeaderTableName));
                    // Both ends are cast to DATE and BETWEEN is inclusive, so a payment at any
                    // time on the last day still matches; inicio and final must be strings SQL
                    // Server can cast to a date.
                    sbQuery.AppendLine(string.Format("WHERE DET.ExisteSAT = 0 AND ERP.OrigenComprobante = '{0}'  AND CAST(ERP.FechaPago AS DATE) BETWEEN CAST('{1}' AS DATE) AND CAST('{2}' AS DATE)", EscapeSql(Tipo), EscapeSql(inicio), EscapeSql(final)));
                    sbQuery.AppendLine("UNION ALL");
                    sbQuery.AppendLine(string.Format("SELECT DISTINCT ERP.NoDocumentoPago FROM {0} ERP", tablepagosERP));
                    sbQuery.AppendLine(string.Format("LEFT OUTER JOIN {0} FACTURA ON FACTURA.IdPagoERP = ERP.NUM_DOC", DetailTableName));
                    // The left join with IS NULL keeps ERP payments that no detail row references
                    // through IdPagoERP.
                    sbQuery.AppendLine("WHERE FACTURA.NUM_DOC IS NULL AND");
                    // ISNULL turns a missing method into '', which passes the <> 'PUE' test, so
                    // payments with no method are included.
                    sbQuery.AppendLine(string.Format("ERP.OrigenComprobante = '{0}' AND ISNULL(ERP.MetodoPago, '') <> 'PUE' AND CAST(ERP.FechaPago AS DATE) BETWEEN CAST('{1}' AS DATE) AND CAST('{2}' AS DATE)", EscapeSql(Tipo), EscapeSql(inicio), EscapeSql(final)));
                    sbQuery.AppendLine(string.Format("DELETE CONCILIADOS FROM {0} CONCILIADOS INNER JOIN #PAGOSERP P ON P.PAGOSERP = CONCILIADOS.NoDocumentoPago", HeaderTableName));
                    sbQuery.AppendLine("DROP TABLE #PAGOSERP");
                    SqlHelper.ExecuteScalar(sbQuery.ToString(), ConnectionString);
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("DeleteByNoDocumentoPago: {0}", e.Message));
            }
        }

        /// <summary>
        /// Consulta los registros guardados
        /// </summary>
        public DataSet GetConciliacionPagos(String inicio, String final, String Tipo)
        {
            // Loads every header and detail row of the book into a DataSet with tables Pagos and
            // Facturas related on NUM_DOC.
            try
            {
                DataSet result = new DataSet();
                string Query = string.Format("SELECT * FROM {0}", HeaderTableName);
                result.Tables.Add(SqlHelper.ExecuteDatatable(Query, ConnectionString));
                result.Tables[0].TableName = "Pagos";
                Query = string.Format("SELECT * FROM {0}", DetailTableName);
                result.Tables.Add(SqlHelper.ExecuteDatatable(Query, ConnectionString));
                result.Tables[1].TableName = "Facturas";
                // createConstraints is false, so no unique or foreign-key constraints are added:
                // duplicate header NUM_DOC values or details without a header load without error.
                DataRelation row = new DataRelation("Facturas", result.Tables["Pagos"].Columns["NUM_DOC"], result.Tables["Facturas"].Columns["NUM_DOC"], false);
                result.Relations.Add(row);
                return result;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("GetConciliacionPagos: {0}", e.Message));
            }
        }
        /// <summary>
        /// Returns, without deleting, the same two groups of payments that DeleteNoDocumentoPago
        /// removes, as NUM_DOC and payment-number pairs. Column names come from the first SELECT,
        /// so the payment number column is PAGOSERP; in the second branch NUM_DOC is the PagosERP
        /// record's own number, in the first it is the stored header's.
        /// </summary>
        public DataTable VerificarPagosNoConciliados(String Tipo, String fInicio, String fFin)
        {
            try
            {
                string tablepagosERP = MaestraDAL.GetHeaderTableName("PagosERP");
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("SELECT DISTINCT DET.NUM_DOC, ERP.NoDocumentoPago PAGOSERP from {0} DET", DetailTableName));
                sbQuery.AppendLine(string.Format("INNER JOIN {0} ERP ON ERP.NUM_DOC = DET.NUM_DOC", HeaderTableName));
                sbQuery.AppendLine(string.Format("WHERE DET.ExisteSAT = 0 AND ERP.OrigenComprobante = '{0}'  AND CAST(ERP.FechaPago AS DATE) BETWEEN CAST('{1}' AS DATE) AND CAST('{2}' AS DATE)", EscapeSql(Tipo), EscapeSql(fInicio), EscapeSql(fFin)));
                sbQuery.AppendLine("UNION ALL");
                sbQuery.AppendLine(string.Format("SELECT DISTINCT ERP.NUM_DOC, ERP.NoDocumentoPago FROM {0} ERP", tablepagosERP));
                sbQuery.AppendLine(string.Format("LEFT OUTER JOIN {0} FACTURA ON FACTURA.IdPagoERP = ERP.NUM_DOC", DetailTableName));
                sbQuery.AppendLine(string.Format("WHERE FACTURA.NUM_DOC IS NULL AND"));
                sbQuery.AppendLine(string.Format("ERP.OrigenComprobante = '{0}' AND ISNULL(ERP.MetodoPago, '') <> 'PUE' AND CAST(ERP.FechaPago AS DATE) BETWEEN CAST('{1}' AS DATE) AND CAST('{2}' AS DATE)", EscapeSql(Tipo), EscapeSql(fInicio), EscapeSql(fFin)));
                return SqlHelper.ExecuteDatatable(sbQuery.ToString(), ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("VerificarPagosNoConciliados: {0}", e.Message));
            }
        }
        /// <summary>
        /// Obtiene los meses que se han detectado de pagos
        /// </summary>
        public DataTable GetAllMonthsPagosERP(String Tipo)
        {
            // Lists the distinct year/month pairs of FechaPago in the PagosERP book for one
            // origin, oldest first, as ANIOPAGO and MESPAGO; ConciliarPagosByMonths reconciles one
            // month per row. Returns null when that book has no header table.
            try
            {
                string tablepagosERP = MaestraDAL.GetHeaderTableName("PagosERP");
                if (!string.IsNullOrEmpty(tablepagosERP))
                {
                    // Payments spread over two months of one year give two rows, ordered by year
                    // then month.
                    string Query = string.Format("SELECT YEAR({1})AS ANIOPAGO, MONTH({2}) AS MESPAGO FROM {0} WHERE {3} = '{4}' GROUP BY YEAR({1}), MONTH({2}) ORDER BY YEAR({1}), MONTH({2})",
                        tablepagosERP, "FechaPago", "FechaPago", "OrigenComprobante", EscapeSql(Tipo));
                    return SqlHelper.ExecuteDatatable(Query, ConnectionString);
                }
                return null;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("GetConciliacionPagos: {0}", e.Message));
            }
        }
        /// <summary>
        /// Returns the month-step dates ConciliarPagosByMonths uses to split a range. Each entry is
        /// to shifted back by i months, for i from the counted number of whole months down to 1, so
        /// the list runs oldest first and never contains to itself.
        /// </summary>
        private List<DateTime> GetMonthsBetween(DateTime from, DateTime to)
        {
            // Reversed arguments are swapped, so the order given does not matter.
            if (from > to) return GetMonthsBetween(to, from);

            // Months are counted as year*12 + month; the day of month is ignored at this step.
            var monthDiff = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));

            // One is subtracted when the last month is incomplete. Example: from day 15 of month 1
            // to day 10 of month 4 gives 3, reduced to 2 because 10 < 15; the list is day 10 of
            // month 2 and day 10 of month 3. A range inside one month gives 0 and an empty list.
            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                monthDiff -= 1;
            }

            List<DateTime> results = new List<DateTime>();
            for (int i = monthDiff; i >= 1; i--)
            {
                results.Add(to.AddMonths(-i));
            }
            return results;
        }

        public void Conciliar(Hashtable Parameters)
        {
            try
            {
                // Runs on CONFIG.SystemConnectionString with a 3600-second timeout.
                DataTable dtResults = SqlHelper.GetTableFromStoredProcedure(ProcedimientoConciliacion, Parameters, CONFIG.SystemConnectionString, 3600);
                // The procedure reports failure as a result set with an ERRORMESSAGE column; the
                // first row's message becomes the exception text and nothing is saved.
                if (dtResults != null && dtResults.Columns.Contains("ERRORMESSAGE") && dtResults.Rows.Count > 0) throw new Exception(string.Format("usp_RPT_CONCILIACION_PAGOSERP: {0}", dtResults.Rows[0]["ERRORMESSAGE"].ToString()));
                // A null or empty result ends the call without progress messages or saving.
                if (dtResults != null && dtResults.Rows.Count > 0)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Validando resultados" });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Procesando Pagos Conciliados..." });
                    // dtResults is passed by ref and receives new columns and rewritten values;
                    // the returned DataSet holds the split header and detail tables that
                    // SaveResults writes.
                    DataSet result = ValidarResultadosConciliacion(ref dtResults, Parameters["@TIPO"].ToString());
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Guardando conciliación" });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Guardando Pagos Conciliados" });
                    SaveResults(result);
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Conciliar: {0}", e.Message));
            }
        }
        /// <summary>
        /// Concilia los pagos mes por mes
        /// </summary>
        public void ConciliarPagosByMonths(String inicio, String final, String Tipo, String RFCs)
        {
            // Reconciles a period chunk by chunk, calling Conciliar for each, between BEGIN and
            // FINISHED progress events; FINISHED is sent only when every chunk succeeds. With both
            // dates the range is split through GetMonthsBetween, otherwise every month found in
            // PagosERP for Tipo is processed.
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Realizando conciliación" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Conciliando Pagos..." });

                if (!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    // inicio and final are parsed with Convert.ToDateTime in the current culture.
                    var months = GetMonthsBetween(Convert.ToDateTime(inicio), Convert.ToDateTime(final));
                    if (months != null && months.Count > 0)
                    {
                        for (int i = 0; i < months.Count; i++)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = String.Format("Realizando conciliación del Mes {0} año {1} ", months[i].Month, months[i].Year) });
                            Hashtable p = new Hashtable();
                            // The first chunk starts at inicio itself, not the first of its month.
                            // Example: inicio day 15 of month 1 and final day 10 of month 4 give
                            // entries for months 2 and 3; chunk one runs from day 15 of month 1 to
                            // the last day of month 2, chunk two from day 1 of month 3 to day 10
                            // of month 4.
                            if (i == 0)
                            {
                                p.Add("@FHAINI", Convert.ToDateTime(inicio).ToString("yyyy-MM-dd"));
                            }
                            else
                            {
                                p.Add("@FHAINI", new DateTime(months[i].Year, months[i].Month, 1).ToString("yyyy-MM-dd"));
                            }
                            // The last chunk ends at final; the others end on the last day of
                            // their month from DaysInMonth, so 28, 29, 30 and 31 are all handled.
                            if (i == (months.Count - 1))
                            {
                                p.Add("@FHAFIN", Convert.ToDateTime(final).ToString("yyyy-MM-dd"));
                            }
                            else
                            {
                                int days = DateTime.DaysInMonth(months[i].Year, months[i].Month);
                                p.Add("@FHAFIN", new DateTime(months[i].Year, months[i].Month, days).ToString("yyyy-MM-dd"));
                            }
                            p.Add("@TIPO", Tipo);
                            p.Add("@RFC", RFCs);
                            // @ISRFCorNDP is sent empty in every branch of this method.
                            p.Add("@ISRFCorNDP", "");
                            Conciliar(p);
                        }
                    }
                    else
                    {
                        // When the range has no whole month step, for example both dates in the
                        // same month, one call covers inicio to final.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Realizando conciliación" });
                        Hashtable p = new Hashtable();
                        p.Add("@FHAINI", Convert.ToDateTime(inicio).ToString("yyyy-MM-dd"));
                        p.Add("@FHAFIN", Convert.ToDateTime(final).ToString("yyyy-MM-dd"));
                        p.Add("@TIPO", Tipo);
                        p.Add("@RFC", RFCs);
                        p.Add("@ISRFCorNDP", "");
                        Conciliar(p);
                    }
                }
                else
                {
                    // Without dates, each month from GetAllMonthsPagosERP becomes a
                    // first-to-last-day chunk; a null or empty table means no reconciliation runs,
                    // yet FINISHED is still fired.
                    DataTable table = GetAllMonthsPagosERP(Tipo);
                    if (table != null && table.Rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = String.Format("Realizando conciliación del Mes {0} y Año {1} ", row["MESPAGO"].ToString(), row["ANIOPAGO"].ToString()) });
                            Hashtable p = new Hashtable();
                            // Year and month are converted through their text, so those cells must
                            // hold whole numbers.
                            p.Add("@FHAINI", new DateTime(Convert.ToInt32(row["ANIOPAGO"].ToString()), Convert.ToInt32(row["MESPAGO"].ToString()), 1).ToString("yyyy-MM-dd"));
                            int days = DateTime.DaysInMonth(Convert.ToInt32(row["ANIOPAGO"].ToString()), Convert.ToInt32(row["MESPAGO"].ToString()));
                            p.Add("@FHAFIN", new DateTime(Convert.ToInt32(row["ANIOPAGO"].ToString()), Convert.ToInt32(row["MESPAGO"].ToString()), days).ToString("yyyy-MM-dd"));
                            p.Add("@TIPO", Tipo);
                            p.Add("@RFC", RFCs);
                            p.Add("@ISRFCorNDP", "");
                            Conciliar(p);
                        }
                    }
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ConciliarPagosByMonths: {0}", e.Message));
            }
        }

        /// <summary>
        /// Concilia los pagos del periodo indicado
        /// </summary>
        public void ConciliarPagos(String inicio, String final, String Tipo, String RFC)
        {
            // Reconciles the whole period in a single procedure call, then validates, saves and
            // fires FINISHED. Unlike Conciliar there is no empty-result check; with zero rows the
            // save loop simply has nothing to write.
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Realizando conciliación" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Conciliando Pagos..." });

                Hashtable parameters = new Hashtable();
                if (!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    DateTime date1 = Convert.ToDateTime(inicio);
                    DateTime date2 = Convert.ToDateTime(final);
                    // The date strings get time-of-day suffixes so the end reaches the last second
                    // of the final day; a payment at 14:30 on that day is included.
                    parameters.Add("@FHAINI", date1.ToString("yyyy-MM-dd 00:00:01"));
                    parameters.Add("@FHAFIN", date2.ToString("yyyy-MM-dd 23:59:59"));
                }
                else
                {
                    // Missing dates are sent as empty strings and the procedure decides what range
                    // that means.
                    parameters.Add("@FHAINI", "");
                    parameters.Add("@FHAFIN", "");
                }
                parameters.Add("@TIPO", Tipo);
                parameters.Add("@RFC", RFC);
                parameters.Add("@ISRFCorNDP", "");

                DataTable dtResults = SqlHelper.GetTableFromStoredProcedure(ProcedimientoConciliacion, parameters, CONFIG.SystemConnectionString, 3600);
                if (dtResults != null && dtResults.Columns.Contains("ERRORMESSAGE") && dtResults.Rows.Count > 0) throw new Exception(string.Format("usp_RPT_CONCILIACION_PAGOSERP: {0}", dtResults.Rows[0]["ERRORMESSAGE"].ToString()));

                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Validando resultados" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Procesando Pagos Conciliados..." });
                DataSet result = ValidarResultadosConciliacion(ref dtResults, Tipo);
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Guardando conciliación" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Guardando Pagos Conciliados" });
                SaveResults(result);
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("CargarDatos: {0}", e.Message));
            }
        }
        public void ConciliarParcialidades()
        {
            // Runs the instalment report procedure with no parameters and a 24000-second timeout,
            // discarding any output, between BEGIN and FINISHED events.
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Conciliando Parcialidades" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Conciliando Pagos..." });
                SqlHelper.ExecuteNonQuery(ProcedimientoConciliacionParcialidades, CONFIG.SystemConnectionString, 24000);
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("CargarDatos: {0}", e.Message));
            }
        }
        /// <summary>
        /// Validates reconciliation rows with a different rule set from
        /// ValidarResultadosConciliacion: difference columns are filled before the UUID check, paid
        /// amounts are compared without exchange rates, the invoice UUID comparison and its
        /// templates run only once no other error exists, and DatosCorrectos is left entirely to
        /// marcarPlantilla. Rows are changed in place and split by GetTableWithDetails.
        /// </summary>
        private DataSet ValidarResultados(ref DataTable datos, string tipo)
        {
            try
            {
                // CargarRangos runs first because it reloads Config; the tolerance and start date
                // read next therefore come from the stored configuration row.
                int[][] rangos = CargarRangos();
                decimal tolerancia = 0.1M;
                DateTime fechaEntradaVigor = DateTime.MinValue;
                if (Config != null)
                {
                    tolerancia = Config.DiferenciaCantidades;
                    fechaEntradaVigor = Config.FechaEntradaVigor;
                }
                string Mensaje, Errores;
                // The output columns are added to the procedure's own table, so the same DataTable
                // cannot be validated twice: a second Add of NUM_DOC would throw a duplicate-name
                // error.
                datos.Columns.Add("NUM_DOC", typeof(int));
                datos.Columns.Add("Notificar", typeof(bool));
                datos.Columns.Add("Mensajes", typeof(string));
                datos.Columns.Add("DatosCorrectos", typeof(bool));
                datos.Columns.Add("Plantillas", typeof(string));
                datos.Columns.Add("Errores", typeof(string));
                datos.Columns.Add("TipoError", typeof(string));
                datos.Columns.Add("Obligatorio", typeof(bool));
                datos.Columns.Add("DocumentopagoUUIDMAESTRA", typeof(string));
                int contador = 0;
                foreach (DataRow row in datos.Rows)
                {
                    // A missing payment number is replaced by the placeholder Vacio so the
                    // grouping key is never just the SAT UUID; SaveResults turns it back into an
                    // empty string before storing.
                    if (!(row["NoDocumentoPago"] != System.DBNull.Value && row["NoDocumentoPago"] != null) || string.IsNullOrEmpty(row["NoDocumentoPago"].ToString())) row["NoDocumentoPago"] = "Vacio";
                    // NUM_DOC is a temporary 0-based row counter that SaveResults overwrites with
                    // a folio.
                    row["NUM_DOC"] = contador;
                    Errores = string.Empty;
                    Mensaje = string.Empty;
                    row["Obligatorio"] = true;
                    // ExisteSAT from the procedure chooses between comparing against SAT data and
                    // reporting a missing payment complement.
                    if (Convert.ToBoolean(row["ExisteSAT"]))
                    {
                        // Unparseable ERP dates get a fixed fallback so later date arithmetic and
                        // the DateTime reads in GetPagos have a value.
                        DateTime result;
                        if (!DateTime.TryParse(row["FechaFacturacion"].ToString(), out result))
                            row["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaPago"].ToString(), out result))
                            row["FechaPago"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaRegistro"].ToString(), out result))
                            row["FechaRegistro"] = Convert.ToDateTime("2000-01-01");
                        decimal importepagadoMaestra, importepagadoSAT;
                        // Absolute differences are stored whenever both sides have a value,
                        // whether or not a SAT invoice UUID was found: 100 against 97.5 gives 2.5.
                        if (row["ImportePagado"] != DBNull.Value && row["ImportePagadoSAT"] != DBNull.Value)
                        {
                            importepagadoMaestra = Convert.ToDecimal(row["ImportePagado"].ToString());
                            importepagadoSAT = Convert.ToDecimal(row["ImportePagadoSAT"].ToString());
                            row["DiferenciaPago"] = Math.Abs(importepagadoMaestra - importepagadoSAT);
                        }
                        decimal importefacturaMaestra, importefacturaSAT;
                        if (row["ImporteFactura"] != DBNull.Value && row["ImporteFacturaSAT"] != DBNull.Value)
                        {
                            importefacturaMaestra = Convert.ToDecimal(row["ImporteFactura"].ToString());
                            importefacturaSAT = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString());
                            row["DiferenciaFactura"] = Math.Abs(importefacturaMaestra - importefacturaSAT);
                        }

                        // For tipo P the company RFC is compared with the SAT receiver and RFC
                        // with the SAT issuer; for any other tipo the roles swap. Values are
                        // trimmed and upper-cased, so ' abc ' equals 'ABC'.
                        if (tipo == "P")
                        {
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "RFC Receptor no coinciden| ";
                                // TipoError starts as DBNull; object-plus-string concatenation
                                // renders DBNull as empty, so the first mismatch stores just its
                                // column pair.
                                row["TipoError"] = row["TipoError"] + "RFCEmpresa,RFCReceptorSAT";
                            }
                            if (row["RFC"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "RFC Proveedor no coinciden| ";
                                row["TipoError"] = row["TipoError"] + "RFC,RFCEmisorSAT";
                            }
                        }
                        else
                        {
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "RFC Emisor no coinciden| ";
                                row["TipoError"] = row["TipoError"] + "RFCEmpresa,RFCEmisorSAT";
                            }
                            if (row["RFC"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "RFC Cliente no coinciden| ";
                                row["TipoError"] = row["TipoError"] + "RFC,RFCReceptorSAT";
                            }
                        }
                        if (row["UUIDFacturaSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["UUIDFacturaSAT"].ToString()))
                        {
                            string MensajeMoneda = string.Empty;
                            string ErroresMoneda = string.Empty;
                            // An invoice-currency mismatch is held aside; a paid amount within
                            // tolerance clears it, while differing amounts, identical amount text
                            // or an empty amount keep it.
                            if (row["MonedaDR"].ToString().Trim().ToUpper() != row["MonedaDRSAT"].ToString().Trim().ToUpper())
                            {
                                MensajeMoneda = "Monedas no coinciden |";
                                ErroresMoneda = string.Format("{0},MonedaDRSAT", "MonedaDR");
                            }
                            // Texts are compared first, so identical text skips the numeric check;
                            // when one side is empty a message names that side instead of
                            // converting.
                            if (row["ImportePagado"].ToString().Trim() != row["ImportePagadoSAT"].ToString().Trim())
                            {
                                if (String.IsNullOrEmpty(row["ImportePagado"].ToString())) Errores += "No se cargo el importe pagado ";
                                if (String.IsNullOrEmpty(row["ImportePagadoSAT"].ToString())) Errores += "No se pudo recuperar el importe pagado ";
                                if (!String.IsNullOrEmpty(row["ImportePagado"].ToString()) && !String.IsNullOrEmpty(row["ImportePagadoSAT"].ToString()))
                                {
                                    decimal Tmaestra = Convert.ToDecimal(row["ImportePagado"].ToString().Trim());
                                    decimal Tsat = Convert.ToDecimal(row["ImportePagadoSAT"].ToString().Trim());
                                    decimal tipocambioMaestra = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                    decimal tipocambioSAT = String.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? 1.00m : Convert.ToDecimal(row["TipoCambioDRSAT"].ToString().Trim());
                                    DateTime fechaPago = Convert.ToDateTime(row["FechaPago"].ToString());
                                    // Example with tolerance 0.1: 100.00 against 100.08 differs by
                                    // 0.08, so no error is recorded and the held currency mismatch
                                    // is dropped; 100.00 against 100.50 adds the error.
                                    row["DiferenciaFactura"] = Math.Abs(Tmaestra - Tsat);
                                    if (Tmaestra != Tsat && Math.Abs(Tmaestra - Tsat) > tolerancia)
                                    {
                                        Errores += "Importes Pagado no coinciden| ";
                                        row["TipoError"] = row["TipoError"] + string.Format("{0},ImportePagadoSAT", "ImportePagado");
                                        Mensaje = "Complementos con diferencia";
                                    }
                                    else
                                    {
                                        MensajeMoneda = string.Empty;
                                        ErroresMoneda = string.Empty;
                                    }
                                }
                            }
                            Errores += MensajeMoneda;
                            row["TipoError"] = row["TipoError"] + ErroresMoneda;
                            // Invoice totals are compared after multiplying each by its exchange
                            // rate when positive; an empty SAT rate counts as 1. Example: 50 at
                            // rate 20 against SAT 1000 with no rate gives 1000 against 1000, so no
                            // error.
                            if (row["ImporteFactura"].ToString().Trim() != row["ImporteFacturaSAT"].ToString().Trim())
                            {
                                if (!String.IsNullOrEmpty(row["ImporteFactura"].ToString()) && !String.IsNullOrEmpty(row["ImporteFacturaSAT"].ToString()))
                                {
                                    // A zero or negative ERP invoice total skips the comparison.
                                    if (Convert.ToDecimal(row["ImporteFactura"].ToString()) > 0.00m)
                                    {
                                        decimal Tmaestra = Convert.ToDecimal(row["ImporteFactura"].ToString().Trim());
                                        decimal Tsat = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString().Trim());
                                        decimal tipocambioMaestra = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                        decimal tipocambioSAT = String.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? 1.00m : Convert.ToDecimal(row["TipoCambioDRSAT"].ToString().Trim());
                                        decimal TmaestraCalculo = tipocambioMaestra > 0.00m ? tipocambioMaestra * Tmaestra : Tmaestra;
                                        decimal TsatCalculo = tipocambioSAT > 0.00m ? tipocambioSAT * Tsat : Tsat;
                                        row["DiferenciaFactura"] = Math.Abs(TmaestraCalculo - TsatCalculo);
                                        if (TmaestraCalculo != TsatCalculo && Math.Abs(TmaestraCalculo - TsatCalculo) > tolerancia)
                                        {
                                            Mensaje = "Complementos con diferencia";
                                            Errores += "Importes de Facturas no coinciden| ";
                                            row["TipoError"] = row["TipoError"] + string.Format("{0},ImporteFacturaSAT", "ImporteFactura");
                                        }
                                    }
                                }
                            }
                            // Compared only when SAT reports a method; a blank ERP method is taken
                            // as PPD, so blank against PPD matches and blank against PUE does not.
                            if (row["MetodoPagoSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["MetodoPagoSAT"].ToString()))
                            {
                                string MetodoPago = "PPD";
                                if (row["MetodoPago"] != DBNull.Value && !String.IsNullOrWhiteSpace(row["MetodoPago"].ToString()))
                                    MetodoPago = Convert.ToString(row["MetodoPago"]).Trim();
                                if (MetodoPago != Convert.ToString(row["MetodoPagoSAT"]).Trim())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "Métodos de pago no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + string.Format("{0},MetodoPagoSAT", "MetodoPago");
                                }
                            }
                        }
                        else
                        {
                            // Without a SAT invoice UUID the row cannot be tied to an invoice,
                            // which counts as an error.
                            Mensaje = "Complementos con diferencia";
                            Errores += "UUID Factura no se encuentra relacionado|";
                        }
                        // With any error, the template depends on the payment's age in days
                        // against the fifth configured range, where a maximum of 0 means no upper
                        // limit: with 30 to 0, a payment 45 days old gets template 5 and one 10
                        // days old template 2.
                        if (!string.IsNullOrEmpty(Errores))
                        {
                            int diasDiferencia = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                            if (diasDiferencia >= rangos[4][0] && (diasDiferencia <= rangos[4][1] || rangos[4][1] == 0))
                            {
                                marcarPlantilla(row, 5);
                            }
                            else
                            {
                                marcarPlantilla(row, 2);
                            }
                            // A cancelled ERP invoice in SAT replaces the message but keeps the
                            // accumulated error text.
                            if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"]))
                            {
                                Mensaje = "Factura Cancelada";
                                Errores += " Factura Cancelada|";
                            }
                        }
                        else
                        {
                            // The invoice UUID comparison runs only when no other error was found.
                            if (!row["UUIDFactura"].ToString().Trim().ToUpper().Equals(row["UUIDFacturaSAT"].ToString().Trim().ToUpper()))
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "UUID de facturas no coinciden| ";
                                row["TipoError"] = row["TipoError"] + string.Format("{0},UUIDFacturaSAT", "UUIDFactura");
                            }
                            if (string.IsNullOrEmpty(Errores))
                            {
                                // With everything matching, a cancelled SAT payment takes template
                                // 4 and any other takes template 0; a substituted payment then
                                // appends a note to both texts.
                                if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                                {
                                    Mensaje = "Pago Cancelado";
                                    Errores = Mensaje;
                                    marcarPlantilla(row, 4);
                                }
                                else
                                {
                                    Mensaje = "OK";
                                    Errores = Mensaje;
                                    marcarPlantilla(row, 0);
                                }
                                if (Convert.ToBoolean(row["SustitucionPago"]))
                                {
                                    Errores += " El pago fue sustituido|";
                                    Mensaje = Errores;
                                }
                            }
                            else
                            {
                                // A UUID mismatch uses the sixth range instead: template 6 inside
                                // it, 3 outside.
                                int diasDiferencia = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                                if (diasDiferencia >= rangos[5][0] && (diasDiferencia <= rangos[5][1] || rangos[5][1] == 0))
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
                        // On this path FechaFacturacion is converted without the fallback used
                        // above, so it must hold a parseable date.
                        DateTime datefactura = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                        // A missing complement is required only when no start date is configured
                        // or the invoice is on or after it; age from the invoice date against the
                        // fourth range then picks template 4 inside or 1 outside.
                        if (fechaEntradaVigor == DateTime.MinValue || datefactura >= fechaEntradaVigor)
                        {
                            Mensaje = "No se encontro Complemento de Pago";
                            Errores = Mensaje;
                            int diasDiferencia = (DateTime.Today - datefactura).Days;
                            if (diasDiferencia >= rangos[3][0] && (diasDiferencia <= rangos[3][1] || rangos[3][1] == 0))
                            {
                                marcarPlantilla(row, 4);
                            }
                            else
                            {
                                marcarPlantilla(row, 1);
                            }
                            if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                            {
                                Mensaje = "Pago Cancelado";
                                Errores += "| Pago Cancelado";
                                row["ExisteSAT"] = 0;
                            }
                        }
                        else
                        {
                            // Invoices dated before the start date are not mandatory: template 999
                            // clears the flags without adding a template number or notification.
                            row["Obligatorio"] = false;
                            Errores = "Complemento no Obligatorio para esta fecha.";
                            Mensaje = Errores;
                            marcarPlantilla(row, 999);
                            if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                            {
                                Errores += "| Pago Cancelado";
                                Mensaje = "Pago Cancelado";
                            }
                        }
                        // When SAT has a payment UUID but the ERP side lacks the payment or
                        // invoice UUID, a pending note is appended.
                        if (row["UUIDPagoSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["UUIDPagoSAT"].ToString()))
                        {
                            if (row["UUIDPago"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDPago"].ToString())) Errores += "| UUID de Pago/Factura Pendiente.";
                            else
                            if (row["UUIDFactura"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDFactura"].ToString())) Errores += "| UUID de Pago/Factura Pendiente.";
                        }
                        if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"])) Errores += "| Factura Cancelada";
                    }
                    // Grouping key built from payment number and SAT payment UUID with no
                    // separator: P10 with U1 gives P10U1, P10 with no UUID gives P10.
                    row["DocumentopagoUUIDMAESTRA"] = string.Format("{0}{1}", row["NoDocumentoPago"].ToString(), row["UUIDPagoSAT"].ToString());
                    //Si esta Conciliado manualmente, sobreponemos mensajes y quitamos el error.
                    if (!Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        // DatosCorrectos itself stays false here; FacturaConciliadoManual is the
                        // column ActualizarMensajesFacturaREPConciliado sets to 1.
                        Mensaje = "OK - Conciliado Manualmente por diferencias";
                        Errores = "OK";
                        row["TipoError"] = "";
                    }
                    else if (Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        // A row that now validates on its own clears a FORZADO manual record: the
                        // one found for this payment number and SAT UUID is deleted and its data
                        // inserted again with Id reset to 0 and Accion ELIMINADO AUTOMATICO.
                        CLS_ConciliacionManualREP_DAL DAL = new CLS_ConciliacionManualREP_DAL();
                        CLS_ConciliacionManualREP_Info info = DAL.GetEntityObjectByNoDocumentoPago(Convert.ToString(row["NoDocumentoPago"]), Convert.ToString(row["UUIDPagoSAT"]), "FORZADO");
                        if (info != null && info.Id > 0)
                        {
                            DAL.Delete(info.Id);
                            info.Id = 0;
                            info.Accion = "ELIMINADO AUTOMATICO";
                            DAL.Insert(info);
                        }
                    }
                    // Texts are written only after every branch, so the last assignment along the
                    // path decides them.
                    row["Mensajes"] = Mensaje;
                    row["Errores"] = Errores;
                    contador++;
                }
                // The changed table is split into header and detail tables.
                return GetTableWithDetails(datos);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("ValidarResultados: {0}", e.Message));
            }
        }
        /// <summary>
        /// Validates each reconciliation row and decides its messages, error columns and template.
        /// Unlike ValidarResultados, each row starts with DatosCorrectos true, the paid amount goes
        /// through exchange rates and currencies before it is flagged, an invoice difference must
        /// exceed both the tolerance and 10, and cancellations and pending UUIDs are applied after
        /// the OK decision.
        /// </summary>
        private DataSet ValidarResultadosConciliacion(ref DataTable datos, string tipo)
        {
            try
            {
                // rangos must have at least six entries because positions 3, 4 and 5 are read;
                // CargarRangos also reloads Config before the tolerance and start date are taken
                // from it.
                int[][] rangos = CargarRangos();
                decimal tolerancia = 0.1M;
                DateTime fechaEntradaVigor = DateTime.MinValue;
                bool mostrarInfoNoObligatorias = true;
                if (Config != null)
                {
                    tolerancia = Config.DiferenciaCantidades;
                    fechaEntradaVigor = Config.FechaEntradaVigor;
                }
                string Mensaje, Errores;
                // These columns are appended to the procedure's table, so running this twice on
                // one table throws on the first duplicate name.
                datos.Columns.Add("NUM_DOC", typeof(int));
                datos.Columns.Add("Notificar", typeof(bool));
                datos.Columns.Add("Mensajes", typeof(string));
                datos.Columns.Add("DatosCorrectos", typeof(bool));
                datos.Columns.Add("Plantillas", typeof(string));
                datos.Columns.Add("Errores", typeof(string));
                datos.Columns.Add("TipoError", typeof(string));
                datos.Columns.Add("Obligatorio", typeof(bool));
                datos.Columns.Add("DocumentopagoUUIDMAESTRA", typeof(string));
                int contador = 0;
                foreach (DataRow row in datos.Rows)
                {
                    // Vacio stands in for an empty payment number while rows are grouped;
                    // SaveResults replaces it with an empty string just before import.
                    if (!(row["NoDocumentoPago"] != System.DBNull.Value && row["NoDocumentoPago"] != null) || string.IsNullOrEmpty(row["NoDocumentoPago"].ToString())) row["NoDocumentoPago"] = "Vacio";
                    row["NUM_DOC"] = contador;
                    Errores = string.Empty;
                    Mensaje = string.Empty;
                    // Each row starts as correct; the marcarPlantilla calls decide the final
                    // value, and every numbered template as well as 999 set it false.
                    row["DatosCorrectos"] = true;
                    row["Obligatorio"] = true;

                    if (Convert.ToBoolean(row["ExisteSAT"]))
                    {
                        DateTime result;
                        // ERP dates that do not parse get a fixed fallback so FechaPago can be
                        // subtracted from today further down.
                        if (!DateTime.TryParse(row["FechaFacturacion"].ToString(), out result))
                            row["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaPago"].ToString(), out result))
                            row["FechaPago"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaRegistro"].ToString(), out result))
                            row["FechaRegistro"] = Convert.ToDateTime("2000-01-01");
                        // SAT dates are rewritten as yyyy-MM-dd text, or an empty string when
                        // missing, so the header carries date-only text.
                        row["FechaTimbradoSAT"] = (row["FechaTimbradoSAT"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(row["FechaTimbradoSAT"].ToString()))) ? Convert.ToDateTime(Convert.ToString(row["FechaTimbradoSAT"])).ToString("yyyy-MM-dd") : "";
                        row["FechaFacturacionSAT"] = (row["FechaFacturacionSAT"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(row["FechaFacturacionSAT"].ToString()))) ? Convert.ToDateTime(Convert.ToString(row["FechaFacturacionSAT"])).ToString("yyyy-MM-dd") : "";
                        row["FechaPagoSAT"] = (row["FechaPagoSAT"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(row["FechaPagoSAT"].ToString()))) ? Convert.ToDateTime(Convert.ToString(row["FechaPagoSAT"])).ToString("yyyy-MM-dd") : "";

                        // The detailed comparisons run only when SAT matched an invoice UUID.
                        if (row["UUIDFacturaSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["UUIDFacturaSAT"].ToString()))
                        {
                            decimal importepagadoMaestra, importepagadoSAT;
                            // Initial raw differences; the paid difference is refined below once
                            // exchange rates and currencies are applied.
                            if (row["ImportePagado"] != DBNull.Value && row["ImportePagadoSAT"] != DBNull.Value)
                            {
                                importepagadoMaestra = Convert.ToDecimal(row["ImportePagado"].ToString());
                                importepagadoSAT = Convert.ToDecimal(row["ImportePagadoSAT"].ToString());
                                row["DiferenciaPago"] = Math.Abs(importepagadoMaestra - importepagadoSAT);
                            }
                            decimal importefacturaMaestra, importefacturaSAT;
                            if (row["ImporteFactura"] != DBNull.Value && row["ImporteFacturaSAT"] != DBNull.Value)
                            {
                                importefacturaMaestra = Convert.ToDecimal(row["ImporteFactura"].ToString());
                                importefacturaSAT = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString());
                                row["DiferenciaFactura"] = Math.Abs(importefacturaMaestra - importefacturaSAT);
                            }

                            // For tipo P the company RFC must equal the SAT receiver and the
                            // counterparty RFC the SAT issuer; other tipos swap the roles. Both
                            // sides are trimmed and upper-cased first.
                            if (tipo == "P")
                            {
                                if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "RFC Receptor no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + "RFCEmpresa,RFCReceptorSAT";
                                }
                                if (row["RFC"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "RFC Proveedor no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + "RFC,RFCEmisorSAT";
                                }
                            }
                            else
                            {
                                if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "RFC Emisor no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + "RFCEmpresa,RFCEmisorSAT";
                                }
                                if (row["RFC"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "RFC Cliente no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + "RFC,RFCReceptorSAT";
                                }
                            }

                            // A payment-currency mismatch is held aside and dropped if the paid
                            // amounts agree within tolerance at any of the three stages below; it
                            // is kept when the amount texts are identical.
                            string MensajeMonedaPago = string.Empty;
                            string ErroresMonedaPago = string.Empty;
                            if (row["Moneda"].ToString().Trim().ToUpper() != row["MonedaSAT"].ToString().Trim().ToUpper())
                            {
                                MensajeMonedaPago = "Monedas del Pago no coinciden |";
                                ErroresMonedaPago += string.Format("{0},MonedaSAT", "Moneda");
                            }

                            // When either paid amount is empty the numeric stages are skipped and
                            // a message names the missing side.
                            if (!String.IsNullOrEmpty(row["ImportePagado"].ToString()) && !String.IsNullOrEmpty(row["ImportePagadoSAT"].ToString()))
                            {
                                //importe de documentos pagados a un pago
                                if (row["ImportePagado"].ToString().Trim() != row["ImportePagadoSAT"].ToString().Trim())
                                {
                                    decimal Tmaestra = Convert.ToDecimal(row["ImportePagado"].ToString().Trim());
                                    decimal Tsat = Convert.ToDecimal(row["ImportePagadoSAT"].ToString().Trim());
                                    decimal Difmontopago = Math.Abs(Tmaestra - Tsat);
                                    row["DiferenciaPago"] = Difmontopago;
                                    // Stage two multiplies each paid amount by its payment
                                    // exchange rate, with an empty SAT rate counting as 1. Example
                                    // with tolerance 0.1: 100 against 105 at rates 20 and 20 gives
                                    // 2000 against 2100, still 100 apart.
                                    if (Difmontopago > tolerancia)
                                    {
                                        decimal tcImportePagado = Convert.ToDecimal(row["TipoCambio"].ToString().Trim());
                                        decimal tcImportePagadoSAT = String.IsNullOrEmpty(row["TipoCambioSAT"].ToString()) ? 1.00m : Convert.ToDecimal(row["TipoCambioSAT"].ToString().Trim());
                                        decimal TmaestraCalculo = Tmaestra * tcImportePagado;
                                        decimal TsatCalculo = Tsat * tcImportePagadoSAT;
                                        Difmontopago = Math.Abs(TmaestraCalculo - TsatCalculo);
                                        row["DiferenciaPago"] = Difmontopago;
                                        if (Difmontopago > tolerancia)
                                        {
                                            string monedaImportePagado = Convert.ToString(row["Moneda"]).Trim().ToUpper();
                                            string monedaImportePagadoDR = Convert.ToString(row["MonedaDR"]).Trim().ToUpper();
                                            string monedaImportePagadoSAT = Convert.ToString(row["MonedaSAT"]).Trim().ToUpper();
                                            string monedaImportePagadoDRSAT = Convert.ToString(row["MonedaDRSAT"]).Trim().ToUpper();

                                            // Stage three replaces the rate when payment and
                                            // invoice currencies differ: with a non-MXN invoice
                                            // currency it becomes MontoPago divided by
                                            // ImportePagado, otherwise 1. Example: MontoPago 2000
                                            // in MXN paying 100 of a USD invoice gives rate 20, so
                                            // the ERP side becomes 2000.
                                            if (monedaImportePagado != monedaImportePagadoDR)
                                            {
                                                if (monedaImportePagadoDR != "MXN")
                                                {
                                                    decimal montoPago = Convert.ToDecimal(row["MontoPago"].ToString().Trim());
                                                    tcImportePagado = (montoPago / Tmaestra);
                                                }
                                                else
                                                {
                                                    tcImportePagado = 1M;
                                                }
                                            }
                                            TmaestraCalculo = Tmaestra * tcImportePagado;
                                            // The SAT side gets the same treatment with
                                            // MontoPagoSAT, so both amounts are in comparable
                                            // terms before the final check.
                                            if (monedaImportePagadoSAT != monedaImportePagadoDRSAT)
                                            {
                                                if (monedaImportePagadoDRSAT != "MXN")
                                                {
                                                    decimal montoPagoSAT = Convert.ToDecimal(Convert.ToString(row["MontoPagoSAT"]));
                                                    tcImportePagadoSAT = (montoPagoSAT / Tsat);
                                                }
                                                else
                                                {
                                                    tcImportePagadoSAT = 1M;
                                                }
                                            }
                                            TsatCalculo = Tsat * tcImportePagadoSAT;
                                            Difmontopago = Math.Abs(TmaestraCalculo - TsatCalculo);
                                            row["DiferenciaPago"] = Difmontopago;

                                            // Only a difference left after all three stages
                                            // becomes an error, with a template from the payment's
                                            // age against the fifth range: with 30 to 0 (no upper
                                            // limit), 45 days gives 5 and 10 days gives 2.
                                            if (Difmontopago > tolerancia)
                                            {
                                                Errores += "Importes pagados no coinciden| ";
                                                row["TipoError"] = row["TipoError"] + string.Format("{0},ImportePagadoSAT", "ImportePagado");
                                                Mensaje = "Complementos con diferencia";
                                                int diasDiferencia = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                                                if (diasDiferencia >= rangos[4][0] && (diasDiferencia <= rangos[4][1] || rangos[4][1] == 0))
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
                                                // Agreement at this stage clears the held currency
                                                // mismatch.
                                                MensajeMonedaPago = string.Empty;
                                                ErroresMonedaPago = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            MensajeMonedaPago = string.Empty;
                                            ErroresMonedaPago = string.Empty;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(row["ImportePagado"].ToString())) Errores += "No se cargo el importe pagado ";
                                if (String.IsNullOrEmpty(row["ImportePagadoSAT"].ToString())) Errores += "No se pudo recuperar el importe pagado ";
                            }
                            // A currency note still held is appended; with matching amount texts
                            // and only a currency difference, Errores gets the note while Mensaje
                            // stays empty, and the row ends up OK below.
                            Errores += MensajeMonedaPago;
                            row["TipoError"] = row["TipoError"] + ErroresMonedaPago;
                            // Invoice totals are compared after each is multiplied by its positive
                            // DR exchange rate (an empty SAT rate counts as 1), and only an ERP
                            // total above zero is checked.
                            if (row["ImporteFactura"].ToString().Trim() != row["ImporteFacturaSAT"].ToString().Trim())
                            {
                                if (!String.IsNullOrEmpty(row["ImporteFactura"].ToString()) && !String.IsNullOrEmpty(row["ImporteFacturaSAT"].ToString()))
                                {
                                    if (Convert.ToDecimal(row["ImporteFactura"].ToString()) > 0.00m)
                                    {
                                        decimal Tmaestra = Convert.ToDecimal(row["ImporteFactura"].ToString().Trim());
                                        decimal Tsat = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString().Trim());
                                        decimal tcImportePagado = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                        decimal tcImportePagadoSAT = String.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? 1.00m : Convert.ToDecimal(row["TipoCambioDRSAT"].ToString().Trim());
                                        decimal TmaestraCalculo = tcImportePagado > 0.00m ? tcImportePagado * Tmaestra : Tmaestra;
                                        decimal TsatCalculo = tcImportePagadoSAT > 0.00m ? tcImportePagadoSAT * Tsat : Tsat;
                                        // The converted difference must exceed the tolerance and
                                        // the raw difference must exceed 10: 1000 against 1005 at
                                        // rate 1 differs by 5 and passes, 1000 against 1020 is
                                        // flagged.
                                        if (TmaestraCalculo != TsatCalculo && Math.Abs(TmaestraCalculo - TsatCalculo) > tolerancia && Math.Abs(Tmaestra - Tsat) > 10)
                                        {
                                            Mensaje = "Complementos con diferencia";
                                            Errores += "Importes de Facturas no coinciden| ";
                                            row["TipoError"] = row["TipoError"] + string.Format("{0},ImporteFacturaSAT", "ImporteFactura");
                                        }
                                    }
                                }
                            }
                            if (row["MetodoPagoSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["MetodoPagoSAT"].ToString()))
                            {
                                // A blank ERP method defaults to PPD before the comparison; the
                                // check is skipped when SAT reports no method.
                                string MetodoPago = "PPD";
                                if (row["MetodoPago"] != DBNull.Value && !String.IsNullOrWhiteSpace(row["MetodoPago"].ToString()))
                                    MetodoPago = Convert.ToString(row["MetodoPago"]).Trim();
                                if (MetodoPago != Convert.ToString(row["MetodoPagoSAT"]).Trim())
                                {
                                    Mensaje = "Complementos con diferencia";
                                    Errores += "Métodos de pago no coinciden| ";
                                    row["TipoError"] = row["TipoError"] + string.Format("{0},MetodoPagoSAT", "MetodoPago");
                                }
                            }
                            // Case and surrounding spaces are ignored when comparing invoice
                            // UUIDs.
                            if (!row["UUIDFactura"].ToString().Trim().ToUpper().Equals(row["UUIDFacturaSAT"].ToString().Trim().ToUpper()))
                            {
                                Mensaje = "Complementos con diferencia";
                                Errores += "UUID de facturas no coinciden| ";
                                row["TipoError"] = row["TipoError"] + string.Format("{0},UUIDFacturaSAT", "UUIDFactura");
                            }
                        }
                        else
                        {
                            // A row with no SAT invoice UUID is aged from FechaPago against the
                            // sixth range: template 6 inside it, template 3 outside.
                            Mensaje = "Complementos con diferencia";
                            Errores += "UUID Factura no se encuentra relacionado|";
                            int diasDiferencia = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                            if (diasDiferencia >= rangos[5][0] && (diasDiferencia <= rangos[5][1] || rangos[5][1] == 0))
                            {
                                marcarPlantilla(row, 6);
                            }
                            else
                            {
                                marcarPlantilla(row, 3);
                            }
                        }
                        // An empty Mensaje means no check set one, so the row is OK with template
                        // 0; Errores keeps informational text such as a missing-amount or currency
                        // note, otherwise it becomes OK.
                        if (string.IsNullOrWhiteSpace(Mensaje))
                        {
                            Mensaje = "OK";
                            Errores = string.IsNullOrWhiteSpace(Errores) ? Mensaje : Errores;
                            marcarPlantilla(row, 0);
                            if (Convert.ToBoolean(row["SustitucionPago"]))
                            {
                                Errores += " El pago fue sustituido|";
                                Mensaje = Errores;
                            }
                        }
                        else
                        {
                            // Rows with differences whose invoice predates the configured start
                            // date show as OK but not mandatory, and template 0 keeps
                            // DatosCorrectos true; other rows get a template from the payment's
                            // age against the fifth range.
                            DateTime datefactura = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                            if (mostrarInfoNoObligatorias && fechaEntradaVigor != DateTime.MinValue && datefactura < fechaEntradaVigor)
                            {
                                row["Obligatorio"] = false;
                                Mensaje = "OK";
                                Errores = "Complemento no Obligatorio para esta fecha.";
                                marcarPlantilla(row, 0);
                            }
                            else
                            {
                                int diasDiferencia = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                                if (diasDiferencia >= rangos[4][0] && (diasDiferencia <= rangos[4][1] || rangos[4][1] == 0))
                                {
                                    marcarPlantilla(row, 5);
                                }
                                else
                                {
                                    marcarPlantilla(row, 2);
                                }
                            }
                        }
                        // A cancelled SAT payment overrides everything decided above, replacing
                        // both texts and adding template 4, which clears ExisteSAT and
                        // DatosCorrectos.
                        if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                        {
                            Mensaje = "Pago Cancelado";
                            Errores = Mensaje;
                            marcarPlantilla(row, 4);
                        }
                        // A cancelled invoice replaces the message but only appends to the errors,
                        // so earlier error text stays visible.
                        if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"]))
                        {
                            Mensaje = "Factura Cancelada";
                            Errores += " Factura Cancelada|";
                        }

                        // A SAT payment UUID with no ERP invoice UUID appends a pending note and
                        // template 2. Because marcarPlantilla resets the flags on each call, this
                        // sets ExisteSAT back to true even after template 4 cleared it, while
                        // DatosCorrectos stays false.
                        if (row["UUIDPagoSAT"] != DBNull.Value && !String.IsNullOrEmpty(row["UUIDPagoSAT"].ToString()))
                        {
                            if (row["UUIDFactura"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDFactura"].ToString()))
                            {
                                Errores += "UUID de Pago/Factura Pendiente|";
                                marcarPlantilla(row, 2);
                            }
                        }
                    }
                    else
                    {
                        // Rows not found in SAT: the invoice date must parse here, since no
                        // fallback is applied on this path.
                        DateTime datefactura = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                        // The complement counts as required when no start date is configured or
                        // the invoice is on or after it; age from the invoice date against the
                        // fourth range then picks template 4 inside it or 1 outside.
                        if (fechaEntradaVigor == DateTime.MinValue || datefactura >= fechaEntradaVigor)
                        {
                            Mensaje = "No se encontro Complemento de Pago";
                            Errores = Mensaje;
                            int diasDiferencia = (DateTime.Today - datefactura).Days;
                            if (diasDiferencia >= rangos[3][0] && (diasDiferencia <= rangos[3][1] || rangos[3][1] == 0))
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
                            // Older invoices are not mandatory: template 999 clears ExisteSAT and
                            // DatosCorrectos without adding a template number or notification.
                            row["Obligatorio"] = false;
                            Errores = "Complemento no Obligatorio para esta fecha.";
                            Mensaje = Errores;
                            marcarPlantilla(row, 999);
                        }
                        if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                        {
                            Mensaje = "Pago Cancelado";
                            Errores += "| Pago Cancelado";
                            row["ExisteSAT"] = 0;
                        }
                        if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"])) Errores += "| Factura Cancelada";
                    }
                    // This key ties header and detail rows together: two invoices of P10 with SAT
                    // UUID U1 both get P10U1 and end up under one header, while with no SAT UUID
                    // the key is just P10.
                    row["DocumentopagoUUIDMAESTRA"] = string.Format("{0}{1}", row["NoDocumentoPago"].ToString(), row["UUIDPagoSAT"].ToString());
                    //Si esta Conciliado manualmente, sobreponemos mensajes y quitamos el error.
                    if (!Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        // DatosCorrectos stays false on the row; GetPagos applies the same
                        // override when it builds the header for this payment.
                        Mensaje = "OK - Conciliado Manualmente por diferencias";
                        Errores = "OK";
                        row["TipoError"] = "";
                    }
                    else if (Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        // When the row validates by itself, a FORZADO manual record for this
                        // payment number and SAT UUID is deleted and reinserted with Id 0 and
                        // Accion ELIMINADO AUTOMATICO; a new DAL object is created for each such
                        // row.
                        CLS_ConciliacionManualREP_DAL DAL = new CLS_ConciliacionManualREP_DAL();
                        CLS_ConciliacionManualREP_Info info = DAL.GetEntityObjectByNoDocumentoPago(Convert.ToString(row["NoDocumentoPago"]), Convert.ToString(row["UUIDPagoSAT"]), "FORZADO");
                        if (info != null && info.Id > 0)
                        {
                            DAL.Delete(info.Id);
                            info.Id = 0;
                            info.Accion = "ELIMINADO AUTOMATICO";
                            DAL.Insert(info);
                        }
                    }
                    // Texts are stored once per row after all branches, so the latest assignment
                    // wins.
                    row["Mensajes"] = Mensaje;
                    row["Errores"] = Errores;
                    contador++;
                }
                
                return GetTableWithDetails(datos);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("ValidarResultados: {0}", e.Message));
            }
        }
        /// <summary>
        /// Obtenemos el dataset con los detalles separados de los pagos
        /// </summary>
        /// <param name="dt"></param>
        private DataSet GetTableWithDetails(DataTable dt)
        {
            // Splits the validated table into header-level and invoice-level columns. The detail
            // copy is taken before any removal so it starts with full data; then the copy loses
            // header-only columns and dt loses invoice-only ones, and GetPagos groups what remains
            // into one row per payment.
            try
            {
                DataSet temp = new DataSet();
                DataTable tempDetails = dt.Copy();
                // Columns that belong to the invoice level; a column neither listed here nor among
                // the shared names below is treated as header-only.
                List<string> listColumnToDetail = new List<string> { "SerieFactura", "FolioFactura", "UUIDFactura", "MonedaDR", "TipoCambioDR", "Parcialidad", "Departamento", "ReferenciaERP", "FechaRegistro", "FechaFacturacion", "ImporteFactura", "ImportePagado", "SaldoFactura", "UUIDFacturaSAT", "MonedaDRSAT", "TipoCambioDRSAT", "ImportePagadoSAT", "ImporteFacturaSAT", "DiferenciaFactura", "DiferenciaPago", "Mensajes", "Errores", "TipoError", "MetodoPago", "MetodoPagoSAT", "EstatusFacturaSAT", "EstatusFacturaERPEnSAT", "SustitucionFactura" };
                // Columns are copied into an array first because removing them while enumerating
                // the live collection would invalidate the enumerator.
                DataColumn[] arrayColumns = new DataColumn[dt.Columns.Count];
                dt.Columns.CopyTo(arrayColumns, 0);
                foreach (DataColumn column in arrayColumns)
                {
                    if (!listColumnToDetail.Contains(column.ColumnName))
                    {
                        // Shared columns stay in the detail copy too: keys, the grouping key and
                        // per-invoice flags that GetPagos also aggregates. Example: RFC is removed
                        // from the detail copy and kept in dt, while NoDocumentoPago stays in
                        // both.
                        if (column.ColumnName != "IdPagoERP" && column.ColumnName != "NUM_DOC" && column.ColumnName != "Obligatorio" && column.ColumnName != "NoDocumentoPago" && column.ColumnName != "Comentarios" && column.ColumnName != "ExisteSAT" && column.ColumnName != "DatosCorrectos" && column.ColumnName != "ExisteEmpresa" && column.ColumnName != "EstatusPagoSAT" && column.ColumnName != "EstatusPagoERPEnSAT" && column.ColumnName != "CambioEstatus" && column.ColumnName != "SustitucionPago" && column.ColumnName != "DocumentopagoUUIDMAESTRA" && column.ColumnName != "FacturaConciliadoManual")
                            tempDetails.Columns.Remove(column.ColumnName);
                    }
                    else
                    {
                        // Mensajes, Errores and TipoError stay in dt because GetPagos joins their
                        // distinct values per payment; other invoice columns such as
                        // ImporteFactura are removed from it.
                        if (column.ColumnName != "Mensajes" && column.ColumnName != "Errores" && column.ColumnName != "TipoError")
                            dt.Columns.Remove(column.ColumnName);
                    }
                }
                // GetPagos gets dt after the removals, so the header table holds one row per
                // payment key.
                temp.Tables.Add(GetPagos(dt));

                temp.Tables.Add(tempDetails);
                // Encabezado is the name SaveResults looks up when iterating headers.
                temp.Tables[0].TableName = "Encabezado";
                temp.Tables[1].TableName = "Detalles";
                return temp;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("GetTableWithDetails: {0}", e.Message));
            }
        }
        /// <summary>
        /// Obtenermos la tabla de pagos, para luego separar sus detalles, en "GetTableWithDetails"
        /// </summary>
        /// <param name="dt"></param>
        private DataTable GetPagos(DataTable dt)
        {
            // Collapses invoice rows into one header row per DocumentoPagoUUIDMAESTRA. Descriptive
            // fields come from the first row of each group; with bool, Max means any row true and
            // Min means every row true. Example: invoices with DatosCorrectos true and false give
            // false, and Mensajes OK and Complementos con diferencia become OK|Complementos con
            // diferencia.
            DataTable dtPagos;
            try
            {
                var index = 1;
                // The key is spelled with a different case from the DocumentopagoUUIDMAESTRA
                // column; DataTable column lookup falls back to a case-insensitive match, which
                // lets these reads resolve.
                var grouping = dt.AsEnumerable().GroupBy(o => new { DocumentoPagoUUIDMAESTRA = o.Field<string>("DocumentoPagoUUIDMAESTRA") }).Select(o =>
                {
                    var RFCEmpresa = o.First().Field<String>("RFCEmpresa");
                    var OrigenComprobante = o.First().Field<String>("OrigenComprobante");
                    var TipoComprobante = o.First().Field<String>("TipoComprobante");
                    var NoDocumentoPago = o.First().Field<String>("NoDocumentoPago");
                    var FolioPago = o.First().Field<String>("FolioPago");
                    var SeriePago = o.First().Field<String>("SeriePago");
                    var UUIDPago = o.First().Field<String>("UUIDPago");
                    var Clave = o.First().Field<String>("Clave");
                    var RFC = o.First().Field<String>("RFC");
                    var RazonSocial = o.First().Field<String>("RazonSocial");
                    var FormaPago = o.First().Field<String>("FormaPago");
                    var Moneda = o.First().Field<String>("Moneda");
                    // Field<T> needs the exact stored type and no DBNull for value types, so
                    // FechaPago, TipoCambio, MontoPago and MontoPagoSAT must be non-null DateTime
                    // and Double values.
                    var FechaPago = Convert.ToDateTime(o.First().Field<DateTime>("FechaPago").ToString());
                    var FechaTimbradoSAT = o.First()["FechaTimbradoSAT"].ToString();
                    var FechaFacturacionSAT = o.First()["FechaFacturacionSAT"].ToString();
                    double TipoCambio = Convert.ToDouble(o.First().Field<Double>("TipoCambio"));
                    double MontoPago = Convert.ToDouble(o.First().Field<Double>("MontoPago"));
                    bool ExisteEmpresa = Convert.ToBoolean(o.First()["ExisteEmpresa"]);
                    var UUIDPagoSAT = o.First()["UUIDPagoSAT"].ToString();
                    var FechaPagoSAT = o.First()["FechaPagoSAT"].ToString();
                    var RFCEmisorSAT = o.First().Field<String>("RFCEmisorSAT");
                    var NombreEmisorSAT = o.First().Field<String>("NombreEmisorSAT");
                    var RFCReceptorSAT = o.First().Field<String>("RFCReceptorSAT");
                    var MonedaSAT = o.First().Field<String>("MonedaSAT");
                    double TipoCambioSAT = Convert.ToDouble(o.First()["TipoCambioSAT"]);
                    double MontoPagoSAT = o.First().Field<Double>("MontoPagoSAT");
                    var CorreoProveedor = o.First().Field<String>("CorreoProveedor");
                    // A payment counts as manually reconciled when any invoice carries the manual
                    // flag and at least one invoice is not correct; it then gets the OK texts and
                    // DatosCorrectos true instead of the joined values.
                    var FacturaConciliadoManual = o.Max(i => i.Field<bool>("FacturaConciliadoManual"));
                    bool conciliadoManualmente = !o.Min(i => i.Field<bool>("DatosCorrectos")) && FacturaConciliadoManual;
                    var Mensajes = conciliadoManualmente ? "OK - Conciliado Manualmente por diferencias" : String.Join("|", o.Select(i => i.Field<string>("Mensajes")).Distinct());
                    var Errores = conciliadoManualmente ? "OK" : String.Join("|", o.Select(i => i.Field<string>("Errores")).Distinct());
                    var DatosCorrectos = conciliadoManualmente ? true : o.Min(i => i.Field<bool>("DatosCorrectos"));
                    // index advances only when the query is enumerated, which happens once inside
                    // ConvertToDataTable, so header NUM_DOC values run 1, 2, 3 in group order.
                    int position = index++;
                    var ExisteSAT = o.Max(i => i.Field<bool>("ExisteSAT"));
                    var Plantillas = o.First().Field<String>("Plantillas");
                    var Notificar = o.First().Field<bool>("Notificar");
                    // Obligatorio is true only when every invoice of the payment was mandatory.
                    var Obligatorio = o.Min(i => i.Field<bool>("Obligatorio"));
                    var EstatusPagoSAT = o.Max(i => i.Field<bool>("EstatusPagoSAT"));
                    var EstatusPagoERPEnSAT = o.Max(i => i.Field<bool>("EstatusPagoERPEnSAT"));
                    var SustitucionPago = o.Max(i => i.Field<bool>("SustitucionPago"));
                    var DocumentoPagoUUIDMAESTRA = o.First().Field<String>("DocumentoPagoUUIDMAESTRA");
                    return new
                    {
                        RFCEmpresa,
                        OrigenComprobante,
                        TipoComprobante,
                        NoDocumentoPago,
                        FolioPago,
                        SeriePago,
                        UUIDPago,
                        Clave,
                        RFC,
                        RazonSocial,
                        FormaPago,
                        Moneda,
                        FechaPago,
                        FechaTimbradoSAT,
                        FechaFacturacionSAT,
                        TipoCambio,
                        MontoPago,
                        ExisteEmpresa,
                        UUIDPagoSAT,
                        FechaPagoSAT,
                        RFCEmisorSAT,
                        NombreEmisorSAT,
                        RFCReceptorSAT,
                        MonedaSAT,
                        TipoCambioSAT,
                        MontoPagoSAT,
                        CorreoProveedor,
                        Mensajes,
                        Errores,
                        DatosCorrectos,
                        FacturaConciliadoManual,
                        NUM_DOC = position,
                        ExisteSAT,
                        Plantillas,
                        Notificar,
                        Obligatorio,
                        EstatusPagoSAT,
                        EstatusPagoERPEnSAT,
                        SustitucionPago,
                        DocumentoPagoUUIDMAESTRA
                    };
                });
                // The anonymous type's property order becomes the header table's column order.
                dtPagos = ConvertToDataTable(grouping);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("GetPagos: {0}", e.Message));
            }
            return dtPagos;
        }
        /// <summary>
        /// Builds a DataTable from any sequence by reflection: one column per public property,
        /// typed by the property type, and one row per element with values read in the same
        /// property order. An empty sequence still yields all the columns.
        /// </summary>
        private DataTable ConvertToDataTable<TSource>(IEnumerable<TSource> source)
        {
            var props = typeof(TSource).GetProperties();
            var dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            source.ToList().ForEach(
                    i => dt.Rows.Add(props.Select(p => p.GetValue(i, null)).ToArray())
                );
            return dt;
        }

        /// <summary>
        /// Runs any named procedure on ConnectionString with a 3600-second timeout; an empty name
        /// returns null without a query.
        /// </summary>
        public DataTable GetDatatableStoreProcedure(string Procedure, Hashtable Parameters)
        {
            try
            {
                if (!string.IsNullOrEmpty(Procedure))
                    return SqlHelper.GetTableFromStoredProcedure(Procedure, Parameters, ConnectionString, 3600);
                return null;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("GetDatatableStoreProcedure: {0}", e.Message));
            }
        }

        /// <summary>
        /// Metodo que obtiene los días de rango para las plantillas
        /// </summary>
        private int[][] CargarRangos()
        {
            // Reloads Config from the first configuration row and turns each template entry into a
            // {DiasMinimo, DiasMaximo} pair, in list order. Callers read positions 3, 4 and 5 and
            // treat a maximum of 0 as no upper bound. Any failure, including an absent
            // configuration, becomes a generic message without the caught error's details.
            try
            {
                Config = new CLS_ConfigERP_DAL().GetEntityObjectTopOne();
                int[][] rangos = new int[Config.Plantillas.Count][];
                for (int i = 0; i < Config.Plantillas.Count; i++)
                {
                    rangos[i] = new int[] { Config.Plantillas[i].DiasMinimo, Config.Plantillas[i].DiasMaximo };
                }
                return rangos;
            }
            catch (Exception)
            {
                throw new Exception("Fallo al cargar las configuraciones");
            }
        }
        /// <summary>
        /// Marcar plantillas y notificaciones
        /// </summary>
        /// <param name="row"></param>
        /// <param name="numero"></param>
        private void marcarPlantilla(DataRow row, int numero)
        {
            // Records a template number on the row and sets its notification and status flags.
            // Each call first resets Notificar to false, ExisteSAT to true and DatosCorrectos to
            // 1, so the last call decides the flags, while Plantillas keeps accumulating.
            try
            {
                row["Notificar"] = false;
                row["ExisteSAT"] = true;
                row["DatosCorrectos"] = 1;
                // A comma is added before appending when templates already exist, and the TrimEnd
                // below removes trailing commas. Example: existing 2 plus template 4 becomes 2,4,
                // and is trimmed to 2,4; template 0 adds nothing and the trim returns 2.
                if (!string.IsNullOrEmpty(row["Plantillas"].ToString())) row["Plantillas"] = row["Plantillas"] + ",";
                switch (numero)
                {
                    // Templates 1 and 4 also mark the row as absent from SAT, while 2, 3, 5 and 6
                    // keep ExisteSAT true; all six request notification and clear DatosCorrectos.
                    case 1:
                        row["Plantillas"] = row["Plantillas"] + "1,";
                        row["Notificar"] = true;
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                    case 2:
                        row["Plantillas"] = row["Plantillas"] + "2,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    case 3:
                        row["Plantillas"] = row["Plantillas"] + "3,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    case 4:
                        row["Plantillas"] = row["Plantillas"] + "4,";
                        row["Notificar"] = true;
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                    case 5:
                        row["Plantillas"] = row["Plantillas"] + "5,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    case 6:
                        row["Plantillas"] = row["Plantillas"] + "6,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    // 999 clears both flags without a template number or notification; 0 and any
                    // other unlisted number keep the reset values, which is how an OK row is
                    // marked.
                    case 999:
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                }
                if (!string.IsNullOrEmpty(row["Plantillas"].ToString())) row["Plantillas"] = row["Plantillas"].ToString().TrimEnd(',');
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("marcarPlantilla: {0}", e.Message));
            }
        }
        /// <summary>
        /// Obtiene las Pagos
        /// </summary>
        public DataTable getPago(string NoDocumentoPago, String UUIDPago)
        {
            // Reads the stored header messages for one payment number and SAT payment UUID,
            // limited to NUM_DOC above 0. A blank number returns null; a null UUID renders as ''
            // and matches only rows whose SAT UUID is an empty string.
            try
            {
                if (string.IsNullOrWhiteSpace(NoDocumentoPago)) return null;
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("SELECT {0}, {1}, {2}, {3} ", "NoDocumentoPago", "UUIDPagoSAT", "Mensajes", "ErroresPago"));
                sbQuery.AppendLine(string.Format("FROM {0} ENC", HeaderTableName));
                sbQuery.AppendLine(string.Format("WHERE {0} > 0 AND {1} = '{2}' AND {3} = '{4}' ", "NUM_DOC", "NoDocumentoPago", EscapeSql(NoDocumentoPago), "UUIDPagoSAT", EscapeSql(UUIDPago)));

                return SqlHelper.ExecuteDatatable(sbQuery.ToString(), ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("getPago: {0}", e.Message));
            }
        }
        public DataTable getFacturasPago(string NoDocumentoPago, String UUIDPago)
        {
            // Lists the invoices of one stored payment still marked DatosCorrectos = 0, with their
            // messages and error columns, joining header and detail on NUM_DOC; a blank payment
            // number returns null.
            try
            {
                if (string.IsNullOrWhiteSpace(NoDocumentoPago)) return null;
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("SELECT ENC.{0}, DET.{1}, DET.{2}, DET.{3}, DET.{4}", "NoDocumentoPago", "UUIDFactura", "Mensajes", "Errores", "TipoError"));
                sbQuery.AppendLine(string.Format("FROM {0} ENC", HeaderTableName));
                sbQuery.AppendLine(string.Format("INNER JOIN {0} DET ON ENC.NUM_DOC = DET.NUM_DOC", DetailTableName));
                sbQuery.AppendLine(string.Format("WHERE ENC.{0} > 0 AND DET.{1} > 0 AND ENC.{2} = '{3}' AND ENC.{4} = '{5}' AND DET.{6} = 0 ", "NUM_DOC", "NUM_DOC", "NoDocumentoPago", EscapeSql(NoDocumentoPago), "UUIDPagoSAT", EscapeSql(UUIDPago), "DatosCorrectos"));
                return SqlHelper.ExecuteDatatable(sbQuery.ToString(), ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("getPago: {0}", e.Message));
            }
        }
        public int ActualizarMensajesREPConciliado(string NoDocumentoPago, String UUIDPago, String Mensaje, String Errores, string EstatusSAT, string EstatusDatosCorrectos)
        {
            // Overwrites the header messages and status of one stored payment and sets
            // PagoConciliadoManual to 1. EstatusSAT and EstatusDatosCorrectos are placed in the
            // SQL without quotes, so callers pass text such as 1 or 0. Returns 1 whenever the
            // statement runs, even if no row matched.
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("UPDATE {0} SET ", HeaderTableName));
                sbQuery.AppendLine(string.Format("{0} = '{1}', ", "Mensajes", EscapeSql(Mensaje)));
                sbQuery.AppendLine(string.Format("{0} = '{1}', ", "ErroresPago", EscapeSql(Errores)));
                sbQuery.AppendLine(string.Format("{0} = {1}, ", "ExisteSAT", EstatusSAT));
                sbQuery.AppendLine(string.Format("{0} = {1}, ", "DatosCorrectos", EstatusDatosCorrectos));
                sbQuery.AppendLine(string.Format("{0} = 1 ", "PagoConciliadoManual"));
                sbQuery.AppendLine(string.Format("WHERE {0} > 0 AND {1} = '{2}' AND {3} = '{4}' ", "NUM_DOC", "NoDocumentoPago", EscapeSql(NoDocumentoPago), "UUIDPagoSAT", EscapeSql(UUIDPago)));
                SqlHelper.ExecuteScalar(sbQuery.ToString(), ConnectionString);
                return 1;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("ActualizarMensajesPagoConciliado: {0}", e.Message));
            }
        }
        public int ActualizarMensajesFacturaREPConciliado(string NoDocumentoPago, String UUIDPago, String UUIDFactura, String Mensaje, String Errores, string EstatusSAT, string EstatusDatosCorrectos)
        {
            // Marks one invoice of a stored payment as manually reconciled: new texts, TipoError
            // set to NULL, flags from the caller's unquoted values and FacturaConciliadoManual =
            // 1. The UPDATE targets the DET alias of the join, so only detail rows change;
            // FacturaConciliadoManual is also the column both validation methods read from the
            // procedure's rows.
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("UPDATE DET SET"));
                sbQuery.AppendLine(string.Format("{0} = '{1}', ", "Mensajes", EscapeSql(Mensaje)));
                sbQuery.AppendLine(string.Format("{0} = '{1}', ", "Errores", EscapeSql(Errores)));
                sbQuery.AppendLine(string.Format("{0} = NULL, ", "TipoError"));
                sbQuery.AppendLine(string.Format("{0} = {1}, ", "DatosCorrectos", EstatusDatosCorrectos));
                sbQuery.AppendLine(string.Format("{0} = {1}, ", "ExisteSAT", EstatusSAT));
                sbQuery.AppendLine(string.Format("{0} = 1 ", "FacturaConciliadoManual"));
                sbQuery.AppendLine(string.Format("FROM {0} ENC", HeaderTableName));
                sbQuery.AppendLine(string.Format("INNER JOIN {0} DET ON DET.{1} = ENC.{2}", DetailTableName, "NUM_DOC", "NUM_DOC"));
                sbQuery.AppendLine(string.Format("WHERE ENC.{0} > 0 AND DET.{1} > 0 AND ENC.{2} = '{3}' AND DET.{5} = '{6}' AND ENC.{7} = '{8}' ", "NUM_DOC", "NUM_DOC", "NoDocumentoPago", EscapeSql(NoDocumentoPago), "DatosCorrectos", "UUIDFactura", EscapeSql(UUIDFactura), "UUIDPagoSAT", EscapeSql(UUIDPago)));
                SqlHelper.ExecuteScalar(sbQuery.ToString(), ConnectionString);
                return 1;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("ActualizarMensajesPagoConciliado: {0}", e.Message));
            }
        }
        #region SaveResults
        /// <summary>
        /// Reemplazo SaveResult
        /// </summary>
        /// <param name="result"></param>
        private void SaveResults(DataSet result)
        {
            // Writes the split tables to the book in batches of up to 1000 payments. Control
            // columns are added, headers and details are linked by their key, each header receives
            // the next folio as NUM_DOC and its invoices copy it, and each full batch or the final
            // payment triggers a bulk insert, headers first, after which the folio is read again.
            try
            {
                AddColumnsControl(result.Tables[0]);
                AddColumnsControl(result.Tables[1]);
                // The default constructor adds a unique constraint on the header key and a foreign
                // key on the details, so each payment key must appear once among headers and every
                // detail key needs a header; GetPagos' grouping satisfies the first.
                DataRelation row = new DataRelation("Facturas", result.Tables[0].Columns["DocumentopagoUUIDMAESTRA"], result.Tables[1].Columns["DocumentopagoUUIDMAESTRA"]);
                result.Relations.Add(row);
                CLS_gMaestraSAT_DAL sat = new CLS_gMaestraSAT_DAL();
                // Folio is the first NUM_DOC of the batch; headers are numbered Folio, Folio+1 and
                // so on through count.
                int Folio = sat.GetFolioOnly(BookName);
                CLS_gMaestraSAT_BAL bal = new CLS_gMaestraSAT_BAL();
                // Empty tables shaped like the book's header (1) and detail (2) tables; rows are
                // imported into them and InsertBulk maps their columns.
                DataTable MaestraTable = bal.GetTableSchema(BookName, "1");
                DataTable MaestraTableDet = bal.GetTableSchema(BookName, "2");
                CLS_Book book = new CLS_Book();
                // The book's Id goes into CVE_BLOQ of every row.
                CLS_BookInfo bookinfo = book.GetBook(BookName);
                int count = 0;
                int max = 1000;
                int i = 0;
                foreach (DataRow pago in result.Tables["Encabezado"].Rows)
                {
                    // The counter i is 0-based, so the first payment shows as 0 of N.
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = String.Format("Importando Pagos: {0} de {1}", i, result.Tables["Encabezado"].Rows.Count) });
                    // count is always below max when a row arrives, since the flush below resets
                    // it as soon as it reaches max.
                    if (count < max)
                    {
                        // The Vacio placeholder from validation becomes an empty payment number
                        // again before import.
                        if (Convert.ToString(pago["NoDocumentoPago"]) == "Vacio") pago["NoDocumentoPago"] = string.Empty;
                        pago["CVE_BLOQ"] = bookinfo.Id;
                        pago["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        pago["USUARIO"] = gUsuario.Iniciales;
                        pago["NUMDOCPADRE"] = 0;
                        pago["BLQPADRE"] = 0;
                        pago["CONT_ENC"] = 1;
                        // Example: with Folio 500 the first three headers of a batch get 500, 501
                        // and 502, and their invoices receive the same numbers below.
                        pago["NUM_DOC"] = Folio + count;
                        MaestraTable.ImportRow(pago);
                        int idetalle = 0;
                        // GetChildRows follows the relation built above, so each invoice listed
                        // belongs to this payment key.
                        foreach (DataRow factura in pago.GetChildRows(row))
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = String.Format("Importando Pago: {0} de {1}", i, result.Tables["Encabezado"].Rows.Count), MssgDet = String.Format("Importando Facturas: {0}", idetalle += 1) });
                            factura["CVE_BLOQ"] = bookinfo.Id;
                            factura["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            factura["USUARIO"] = gUsuario.Iniciales;
                            factura["NUMDOCPADRE"] = 0;
                            factura["BLQPADRE"] = 0;
                            factura["CONT_ENC"] = 1;
                            factura["NUM_DOC"] = pago["NUM_DOC"];
                            MaestraTableDet.ImportRow(factura);
                            System.Threading.Thread.Sleep(1);
                        }
                        System.Threading.Thread.Sleep(1);
                        count++;
                    }
                    // Flushes when the batch is full or on the last payment: with 2500 payments,
                    // after payments 1000, 2000 and 2500.
                    if (count == max || result.Tables["Encabezado"].Rows.Count == (i + 1))
                    {
                        // GetFolio is called with the number of rows in this batch, and the next
                        // folio is read back so the following batch continues from the returned
                        // value.
                        Folio = count;
                        sat.GetFolio(BookName, Folio);
                        Folio = sat.GetFolioOnly(BookName);
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = String.Format("Guardando Pagos") });
                        // Headers are written before details; InsertBulk clears each table through
                        // the ref parameter, so the next batch starts empty.
                        InsertBulk(ref MaestraTable, MaestraTable, HeaderTableName);
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = String.Format("Guardando Facturas") });
                        InsertBulk(ref MaestraTableDet, MaestraTableDet, DetailTableName);
                        count = 0;
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("SaveResults: {0}", e.Message));
            }
        }
        /// <summary>
        /// Método para agregar columnas de control
        /// </summary>
        /// <param name="dt"></param>
        private void AddColumnsControl(DataTable dt)
        {
            // Adds the book's control columns so imported rows carry them; Columns.Add throws if a
            // name already exists, so each table passes through here only once.
            dt.Columns.Add("CVE_ENC", typeof(int));
            dt.Columns.Add("CVE_BLOQ", typeof(int));
            dt.Columns.Add("FHA_ALTA", typeof(DateTime));
            dt.Columns.Add("FHA_CAMBIO", typeof(DateTime));
            dt.Columns.Add("USUARIO", typeof(string));
            dt.Columns.Add("ULTIMOUSR", typeof(string));
            dt.Columns.Add("ACTUALIZADO", typeof(bool));
            dt.Columns.Add("NUMDOCPADRE", typeof(int));
            dt.Columns.Add("BLQPADRE", typeof(int));
            dt.Columns.Add("CONT_ENC", typeof(int));
        }

        /// <summary>
        /// Metodo que inserta los registros bajo demanda con la clase:SqlBulkCopy
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="schema">Datatable con las columnas que se van a insertar.</param>
        /// <param name="BookName">Book donde se va a importar.</param>
        private String InsertBulk(ref DataTable dt, DataTable schema, String BookName)
        {
            // Bulk-copies dt into a table inside its own connection and transaction. Every schema
            // column is mapped by name; one absent from dt is added so the mapping has a source,
            // and its values stay DBNull. The rows form one batch, committed on success and rolled
            // back on failure, and dt is cleared afterwards.
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction))
                        {
                            // The BookName parameter receives a table name, HeaderTableName or
                            // DetailTableName, and hides the class constant inside this method.
                            bulkCopy.DestinationTableName = BookName;
                            // BatchSize equals the row count so all rows go in one batch; with
                            // zero rows it is 0, which SqlBulkCopy also treats as a single batch.
                            bulkCopy.BatchSize = dt.Rows.Count;
                            bulkCopy.BulkCopyTimeout = 9999;
                            foreach (DataColumn column in schema.Columns)
                            {
                                bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                                if (!dt.Columns.Contains(column.ColumnName))
                                    dt.Columns.Add(column.ColumnName, column.DataType);
                            }
                            try
                            {
                                bulkCopy.WriteToServer(dt);
                                transaction.Commit();
                            }
                            catch (Exception e)
                            {
                                transaction.Rollback();
                                throw new Exception(string.Format("InsertBulk: {0}", e.Message));
                            }
                            bulkCopy.Close();
                        }
                    }
                    connection.Close();
                }

                // Clear removes the rows but keeps the columns, including any added above.
                dt.Clear();
                return string.Empty;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("InsertBulk: {0}", e.Message));
            }
        }
        /// <summary>
        /// Metodo que obtiene la información del proveedor por RFC
        /// </summary>
        /// <param name="RFC"></param>
        public DataTable GetStatusProveedorByRFC(string RFC, decimal tolerancia)
        {
            try
            {
                // Summarises one counterparty RFC: total MontoPago of its stored headers, total
                // ImportePagado of invoices under headers with ExisteSAT = 0, and that share as a
                // percentage rounded to two decimals. Example: total 1000 and pending 50 give
                // 5.00; with tolerancia 10 the result is CORRECTO, with tolerancia 5 it is
                // PENDIENTE because the test is strictly below.
                if (!String.IsNullOrEmpty(HeaderTableName))
                {
                    StringBuilder sbQuery = new StringBuilder();
                    sbQuery.AppendLine("SELECT RFC, SUM(MontoPago) AS TOTAL_MONTOPAGO ");
                    sbQuery.AppendLine("INTO #MONTOSPAGOS ");
                    sbQuery.AppendLine(string.Format("FROM {0} ", HeaderTableName));
                    sbQuery.AppendLine(string.Format("WHERE RFC = '{0}' GROUP BY RFC; ", EscapeSql(RFC)));
                    sbQuery.AppendLine("SELECT PAGO.RFC, SUM(FACTURA.ImportePagado) AS TOTAL_IMPORTEPAGADO ");
                    sbQuery.AppendLine("INTO #MONTOSDOCTOS ");
                    sbQuery.AppendLine(string.Format("FROM {0} PAGO ", HeaderTableName));
                    sbQuery.AppendLine(string.Format("INNER JOIN {0} FACTURA ON PAGO.NUM_DOC = FACTURA.NUM_DOC ", DetailTableName));
                    sbQuery.AppendLine("WHERE PAGO.ExisteSAT = 0 ");
                    sbQuery.AppendLine(string.Format(" AND PAGO.RFC = '{0}' ", EscapeSql(RFC)));
                    sbQuery.AppendLine("GROUP BY PAGO.RFC; ");
                    sbQuery.AppendLine("SELECT ");
                    sbQuery.AppendLine("#MONTOSPAGOS.RFC,");
                    sbQuery.AppendLine("#MONTOSPAGOS.TOTAL_MONTOPAGO AS MONTOTOTAL, ");
                    sbQuery.AppendLine("#MONTOSDOCTOS.TOTAL_IMPORTEPAGADO AS MONTOPENDIENTE, ");
                    sbQuery.AppendLine("ROUND(CAST((#MONTOSDOCTOS.TOTAL_IMPORTEPAGADO / #MONTOSPAGOS.TOTAL_MONTOPAGO) *  100 AS FLOAT), 2) AS [% PENDIENTE], ");
                    sbQuery.AppendLine("CASE ");
                    sbQuery.AppendLine(string.Format("WHEN ROUND(CAST((#MONTOSDOCTOS.TOTAL_IMPORTEPAGADO / #MONTOSPAGOS.TOTAL_MONTOPAGO) *  100 AS FLOAT), 2) < {0} THEN 'CORRECTO' ", tolerancia));
                    sbQuery.AppendLine("ELSE 'PENDIENTE' ");
                    sbQuery.AppendLine("END AS PORCENTAJE ");
                    sbQuery.AppendLine("FROM #MONTOSPAGOS ");
                    // The inner join drops the RFC from the result when no invoice sits under a
                    // header with ExisteSAT = 0, so an RFC with nothing pending returns no row.
                    sbQuery.AppendLine("INNER JOIN #MONTOSDOCTOS ON #MONTOSDOCTOS.RFC = #MONTOSPAGOS.RFC;");
                    sbQuery.AppendLine("DROP TABLE #MONTOSDOCTOS;");
                    sbQuery.AppendLine("DROP TABLE #MONTOSPAGOS;");
                    return SqlHelper.ExecuteDatatable(sbQuery.ToString(), ConnectionString);
                }
                else
                {
                    // Without a header table name an exception is raised instead of running the
                    // query; the catch below rethrows it with the message only.
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("{0}", e.Message));
            }
        }
        #endregion
    }
}
