/*
 * Defines the "PagosConciliados" book that stores ERP payments reconciled against SAT data, and
 * runs that reconciliation through a data-access object. It also registers and calls the
 * reconciliation, not-issued and RFC-status reports, and writes pipe-separated text files.
 * GetBookStructure and GetTemplateFields describe the stored layout: header fields in section 'E'
 * and invoice detail fields in section 'D'. ConciliarPagos deletes previous results, reconciles by
 * months, then reconciles partial payments, and can optionally export not-issued documents,
 * logging how far it got. The report readers expect the GetOrCreateReport methods to have
 * registered each report first, because they read the stored procedure from the saved report
 * definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Data;
using DevExpress.XtraEditors;
using LORVAVEX.PROCNASA.BackgroundTask;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;

using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Each public method wraps its work in try/catch and rethrows a new Exception whose message is
    /// prefixed with the method name. Nested calls therefore build chains such as "ConciliarPagos:
    /// DeleteALL: &lt;inner message&gt;". Only the message text survives; the original exception
    /// type and stack trace are not kept as an inner exception.
    /// </summary>
    public class CLS_PagoConciliado_BAL
    {
        /// <summary>
        /// Created in the constructor and never replaced. Every database call and both pass-through
        /// properties go through this one instance, so ConnectionString and CallBack set on this
        /// class apply to all later calls.
        /// </summary>
        private CLS_PagoConciliado_DAL PagoConciliadoDAL;
        /// <summary>
        /// Progress record for the most recent ConciliarPagos run. It is replaced at the start of
        /// each run, and its flags are set to true one by one as each stage finishes, so the
        /// finally block can log which stages completed.
        /// </summary>
        public Step _step;

        /// <summary>
        /// Version string placed on the template built by GetBookStructure.
        /// </summary>
        public const string TemplateVersion = "1.0.0.6";
        /// <summary>
        /// Book name used both as the book's Name and as the template Description.
        /// </summary>
        public const string BookName = "PagosConciliados";
        /// <summary>
        /// Report names used as lookup keys for CLS_ReportBAL.GetReport and as the Name saved by
        /// the matching GetOrCreateReport method, so each pair must stay identical.
        /// </summary>
        public const string ReporteConciliacion = "ReporteConciliacionPagosERP";
        public const string ReporteNoEmitidos = "ReportePagosERPNoEmitidos";
        public const string ReporteNoEmitidosComplementarios = "FACTURAS_NOEMITIDOS_COMPLEMENTARIOS";
        public const string ReporteEstatusRFC = "ReporteEstatusRFCPagosERP";
        /// <summary>
        /// string.Format patterns for export file names, with {0} taking the company RFC. Supplier
        /// origin "P" uses the plain names and any other origin uses the "_C" names. For an RFC of
        /// ABC, these give ABC.txt, ABC_C.txt, ABC_FacturasComplementarias.txt and
        /// ABC_FacturasComplementarias_C.txt.
        /// </summary>
        public const string ArchivoNoEmitido = "{0}.txt";
        public const string ArchivoNoEmitidoCliente = "{0}_C.txt";
        public const string ArchivoNoEmitidoComplementario = "{0}_FacturasComplementarias.txt";
        public const string ArchivoNoEmitidoComplementarioCliente = "{0}_FacturasComplementarias_C.txt";

        /// <summary>
        /// Reads and writes the connection string held by the data-access object. Set it before any
        /// method that reaches the database.
        /// </summary>
        public string ConnectionString
        {
            get { return PagoConciliadoDAL.ConnectionString; }
            set { PagoConciliadoDAL.ConnectionString = value; }
        }
        /// <summary>
        /// Progress callback held by the data-access object. CreateTXT and NoEmitidos call
        /// FireEvent on it directly, so it must be assigned before they run.
        /// </summary>
        public CLS_BackgroundCallBack CallBack
        {
            get { return PagoConciliadoDAL.CallBack; }
            set { PagoConciliadoDAL.CallBack = value; }
        }

        /// <summary>
        /// Only builds the data-access object; connection string and callback are left for the
        /// caller to set.
        /// </summary>
        public CLS_PagoConciliado_BAL()
        {
            PagoConciliadoDAL = new CLS_PagoConciliado_DAL();
        }

        /// <summary>
        /// Builds the book descriptor for this module from a fixed name, description and in-use
        /// status, plus a template whose fields come from GetTemplateFields. AssemblyName is passed
        /// through unchanged to CLS_BookStructure together with the literal "Book".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                // The description is stored as text on the book record.
                CLS_BookInfo BookInfo = new CLS_BookInfo();
                BookInfo.Name = BookName;
                BookInfo.Description = "Book para alamacenar resultados del reporte de complementos de pago";
                BookInfo.Status = CLS_BookInfo.eStatus.EnUso;

                // Template version and field list together define the book layout. Changing any
                // field below without raising TemplateVersion may leave stored books out of step
                // with this definition.
                CLS_Template Template = new CLS_Template();
                Template.Version = TemplateVersion;
                Template.Description = BookName;
                Template.Fields = GetTemplateFields();

                // Any failure while building the info, template or fields is rethrown with a
                // "GetBookStructure:" prefix.
                return new CLS_BookStructure(AssemblyName, BookInfo, "Book", Template);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns a new collection on every call, filled in a fixed order. Header fields
        /// (SectionType 'E') come first, with screen coordinates and tab indexes; detail fields
        /// (SectionType 'D') follow with no coordinates. All fields use Width 112 and have
        /// ActualizaChecka set to true.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            try
            {
                // A single variable is reused, but each block assigns a new CLS_Template_Fields
                // before setting properties, so every Add receives a distinct object.
                CLS_Template_Field_Collection tplFields = new CLS_Template_Field_Collection();
                CLS_Template_Fields tplField = null;

                // Header fields are mostly laid out in one column at X = 5, with Y increasing by
                // 21 and TabIndex by 4 per field. For example, NoDocumentoPago is at Y 0 / tab 0,
                // RFCEmpresa at Y 21 / tab 4, and Clave at Y 42 / tab 8.
                tplField = new CLS_Template_Fields();
                // char.Parse on a one-character string returns that character, giving the section
                // code 'E'.
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "NoDocumentoPago";
                tplField.Description = "NoDocumentopago";
                tplField.Coord_Y = 0;
                tplField.Coord_X = 5;
                tplField.TabIndex = 0;
                // Length is set only on TEXTO fields and on some NUMERO and SINO fields. FECHA
                // fields and most NUMERO fields leave it at the class default.
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "RFCEmpresa";
                tplField.Description = "RFCEmpresa";
                tplField.Coord_Y = 21;
                tplField.Coord_X = 5;
                tplField.TabIndex = 4;
                tplField.Length = 30;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Clave";
                tplField.Description = "Clave";
                tplField.Coord_Y = 42;
                tplField.Coord_X = 5;
                tplField.TabIndex = 8;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);
                
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "RFC";
                tplField.Description = "RFC";
                tplField.Coord_Y = 63;
                tplField.Coord_X = 5;
                tplField.TabIndex = 12;
                tplField.Length = 30;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "RazonSocial";
                tplField.Description = "RazonSocial";
                tplField.Coord_Y = 84;
                tplField.Coord_X = 5;
                tplField.TabIndex = 16;
                tplField.Length = 300;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // FechaPago is the only header field typed FECHA. The SAT date fields further down
                // (FechaPagoSAT, FechaFacturacionSAT, FechaTimbradoSAT) are typed TEXTO.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "FECHA";
                tplField.FieldName = "FechaPago";
                tplField.Description = "FechaPago";
                tplField.Coord_Y = 105;
                tplField.Coord_X = 5;
                tplField.TabIndex = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FormaPago";
                tplField.Description = "FormaPago";
                tplField.Coord_Y = 126;
                tplField.Coord_X = 5;
                tplField.TabIndex = 24;
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Moneda";
                tplField.Description = "Moneda";
                tplField.Coord_Y = 147;
                tplField.Coord_X = 5;
                tplField.TabIndex = 28;
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "TipoComprobante";
                tplField.Description = "TipoComprobante";
                tplField.Coord_Y = 168;
                tplField.Coord_X = 5;
                tplField.TabIndex = 32;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // OrigenComprobante reuses the Y coordinate and TabIndex of TipoComprobante, so
                // the column steps are not unique across all header fields.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "OrigenComprobante";
                tplField.Description = "OrigenComprobante";
                tplField.Coord_Y = 168;
                tplField.Coord_X = 5;
                tplField.TabIndex = 32;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // NUMERO fields hold numeric amounts and rates such as TipoCambio and MontoPago,
                // and no Length is set here.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "TipoCambio";
                tplField.Description = "TipoCambio";
                tplField.Coord_Y = 189;
                tplField.Coord_X = 5;
                tplField.TabIndex = 36;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "MontoPago";
                tplField.Description = "MontoPago";
                tplField.Coord_Y = 210;
                tplField.Coord_X = 5;
                tplField.TabIndex = 40;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "SeriePago";
                tplField.Description = "SeriePago";
                tplField.Coord_Y = 231;
                tplField.Coord_X = 5;
                tplField.TabIndex = 44;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FolioPago";
                tplField.Description = "FolioPago";
                tplField.Coord_Y = 252;
                tplField.Coord_X = 5;
                tplField.TabIndex = 48;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // Header fields whose names end in "SAT" sit next to the ERP-side fields, so each
                // header row can carry both the ERP value and the value found in SAT for the same
                // payment.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "UUIDPago";
                tplField.Description = "UUIDPago";
                tplField.Coord_Y = 273;
                tplField.Coord_X = 5;
                tplField.TabIndex = 52;
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "RFCReceptorSAT";
                tplField.Description = "RFCReceptorSAT";
                tplField.Coord_Y = 294;
                tplField.Coord_X = 5;
                tplField.TabIndex = 56;
                tplField.Length = 30;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "RFCEmisorSAT";
                tplField.Description = "RFCEmisorSAT";
                tplField.Coord_Y = 315;
                tplField.Coord_X = 5;
                tplField.TabIndex = 60;
                tplField.Length = 30;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "NombreEmisorSAT";
                tplField.Description = "NombreEmisorSAT";
                tplField.Coord_Y = 336;
                tplField.Coord_X = 5;
                tplField.TabIndex = 64;
                tplField.Length = 300;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "UUIDPagoSAT";
                tplField.Description = "UUIDPagoSAT";
                tplField.Coord_Y = 357;
                tplField.Coord_X = 5;
                tplField.TabIndex = 68;
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FechaPagoSAT";
                tplField.Description = "FechaPagoSAT";
                tplField.Coord_Y = 378;
                tplField.Coord_X = 5;
                tplField.TabIndex = 72;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FechaFacturacionSAT";
                tplField.Description = "FechaFacturacionSAT";
                tplField.Coord_Y = 399;
                tplField.Coord_X = 5;
                tplField.TabIndex = 76;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FechaTimbradoSAT";
                tplField.Description = "FechaTimbradoSAT";
                tplField.Coord_Y = 420;
                tplField.Coord_X = 5;
                tplField.TabIndex = 80;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "MonedaSAT";
                tplField.Description = "MonedaSAT";
                tplField.Coord_Y = 441;
                tplField.Coord_X = 5;
                tplField.TabIndex = 84;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);
                // TipoCambioSAT is added right after MonedaSAT without a blank separator and
                // shares its position (Y 441, tab 84).
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "TipoCambioSAT";
                tplField.Description = "Tipo de cambio SAT";
                tplField.Coord_Y = 441;
                tplField.Coord_X = 5;
                tplField.TabIndex = 84;
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "MontoPagoSAT";
                tplField.Description = "MontoPagoSAT";
                tplField.Coord_Y = 462;
                tplField.Coord_X = 5;
                tplField.TabIndex = 88;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // SINO fields are yes/no flags. ExisteSAT, DatosCorrectos and ExisteEmpresa appear
                // here in the header and again in the detail section, so the same field name is
                // valid in both sections.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "ExisteSAT";
                tplField.Description = "ExisteSAT";
                tplField.Coord_Y = 483;
                tplField.Coord_X = 5;
                tplField.TabIndex = 92;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "DatosCorrectos";
                tplField.Description = "DatosCorrectos";
                tplField.Coord_Y = 504;
                tplField.Coord_X = 5;
                tplField.TabIndex = 96;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "ExisteEmpresa";
                tplField.Description = "ExisteEmpresa";
                tplField.Coord_Y = 525;
                tplField.Coord_X = 5;
                tplField.TabIndex = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "Notificar";
                tplField.Description = "Notificar";
                tplField.Coord_Y = 546;
                tplField.Coord_X = 5;
                tplField.TabIndex = 104;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "CorreoProveedor";
                tplField.Description = "CorreoProveedor";
                tplField.Coord_Y = 567;
                tplField.Coord_X = 5;
                tplField.TabIndex = 108;
                tplField.Length = 1000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Plantillas";
                tplField.Description = "Plantillas";
                tplField.Coord_Y = 588;
                tplField.Coord_X = 5;
                tplField.TabIndex = 112;
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Mensajes";
                tplField.Description = "Mensajes";
                tplField.Coord_Y = 609;
                tplField.Coord_X = 5;
                tplField.TabIndex = 116;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // From Obligatorio through CambioEstatus, five consecutive SINO fields share Y 630
                // and TabIndex 120, each with Length 2000.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "Obligatorio";
                tplField.Description = "Obligatorio";
                tplField.Coord_Y = 630;
                tplField.Coord_X = 5;
                tplField.TabIndex = 120;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "EstatusPagoSAT";
                tplField.Description = "EstatusPagoSAT";
                tplField.Coord_Y = 630;
                tplField.Coord_X = 5;
                tplField.TabIndex = 120;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "EstatuspagoERPEnSAT";
                tplField.Description = "Estatus Pago ERP en SAT";
                tplField.Coord_Y = 630;
                tplField.Coord_X = 5;
                tplField.TabIndex = 120;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "SustitucionPago";
                tplField.Description = "SustitucionPago";
                tplField.Coord_Y = 630;
                tplField.Coord_X = 5;
                tplField.TabIndex = 120;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "CambioEstatus";
                tplField.Description = "Cambio de Estatus";
                tplField.Coord_Y = 630;
                tplField.Coord_X = 5;
                tplField.TabIndex = 120;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // The header error text is named ErroresPago, while the detail section uses the
                // name Errores.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "ErroresPago";
                tplField.Description = "Errores";
                tplField.Coord_Y = 651;
                tplField.Coord_X = 5;
                tplField.TabIndex = 124;
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // PagoConciliadoManual is the header flag paired with FacturaConciliadoManual in
                // the detail section. It has TabIndex 148, out of the step-of-4 pattern used
                // above.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("E");
                tplField.FieldType = "SINO";
                tplField.FieldName = "PagoConciliadoManual";
                tplField.Description = "Pago Conciliado Manual";
                tplField.Coord_Y = 651;
                tplField.Coord_X = 5;
                tplField.TabIndex = 148;
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // Detail section starts here. IdPagoERP is the only field of type CLAVE, and like
                // every 'D' field it has no coordinates or tab index.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "CLAVE";
                tplField.FieldName = "IdPagoERP";
                tplField.Description = "Id Pago ERP";
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // Detail rows describe each invoice linked to a payment: series, folio, UUID,
                // currency, exchange rate, method and installment, followed by the ERP amounts.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "SerieFactura";
                tplField.Description = "SerieFactura";
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "FolioFactura";
                tplField.Description = "FolioFactura";
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "UUIDFactura";
                tplField.Description = "UUIDFactura";
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "MonedaDR";
                tplField.Description = "MonedaDR";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "TipoCambioDR";
                tplField.Description = "TipoCambioDR";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "MetodoPago";
                tplField.Description = "MetodoPago";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Parcialidad";
                tplField.Description = "Parcialidad";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Departamento";
                tplField.Description = "Departamento";
                tplField.Length = 100;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "ReferenciaERP";
                tplField.Description = "ReferenciaERP";
                tplField.Length = 200;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);
                
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "FECHA";
                tplField.FieldName = "FechaRegistro";
                tplField.Description = "FechaRegistro";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "FECHA";
                tplField.FieldName = "FechaFacturacion";
                tplField.Description = "FechaFacturacion";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // ImporteFactura, ImportePagado and SaldoFactura are the ERP-side amounts. Their
                // SAT counterparts and the two Diferencia fields come later in this section.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "ImporteFactura";
                tplField.Description = "ImporteFactura";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "ImportePagado";
                tplField.Description = "ImportePagado";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "SaldoFactura";
                tplField.Description = "SaldoFactura";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Comentarios";
                tplField.Description = "Comentarios";
                tplField.Length = 1000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);


                // From here the detail fields hold the SAT-side values and the comparison results
                // for each invoice.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "UUIDFacturaSAT";
                tplField.Description = "UUIDFacturaSAT";
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "MetodoPagoSAT";
                tplField.Description = "MetodoPagoSAT";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "MonedaDRSAT";
                tplField.Description = "MonedaDRSAT";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // TipoCambioDRSAT is NUMERO but, unlike TipoCambioDR, has a Length of 20 set.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "TipoCambioDRSAT";
                tplField.Description = "Tipo de cambio DR SAT";
                tplField.Length = 20;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "ImportePagadoSAT";
                tplField.Description = "ImportePagadoSAT";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "ImporteFacturaSAT";
                tplField.Description = "ImporteFacturaSAT";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "DiferenciaFactura";
                tplField.Description = "DiferenciaFactura";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "NUMERO";
                tplField.FieldName = "DiferenciaPago";
                tplField.Description = "DiferenciaPago";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // Second ExisteSAT entry, this one in section 'D'. Fields are told apart by
                // section, not by name alone.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "ExisteSAT";
                tplField.Description = "ExisteSAT";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "DatosCorrectos";
                tplField.Description = "DatosCorrectos";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "ExisteEmpresa";
                tplField.Description = "ExisteEmpresa";
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Mensajes";
                tplField.Description = "Mensajes";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "Errores";
                tplField.Description = "Errores";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "Obligatorio";
                tplField.Description = "Obligatorio";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "EstatusFacturaSAT";
                tplField.Description = "Estatus de Factura SAT";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "EstatusFacturaERPEnSAT";
                tplField.Description = "Estatus de Factura ERP en el SAT";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "SustitucionFactura";
                tplField.Description = "Sustitucion de Factura";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);
                

                // TipoError is a TEXTO detail field of length 2000, separate from the Errores text
                // above.
                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "TEXTO";
                tplField.FieldName = "TipoError";
                tplField.Description = "Tipo de Error";
                tplField.Length = 2000;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                tplField = new CLS_Template_Fields();
                tplField.SectionType = char.Parse("D");
                tplField.FieldType = "SINO";
                tplField.FieldName = "FacturaConciliadoManual";
                tplField.Description = "Factura Conciliado Manual";
                tplField.Length = 50;
                tplField.Width = 112;
                tplField.ActualizaChecka = true;
                tplFields.Add(tplField);

                // The finished list has 36 header fields and 35 detail fields.
                return tplFields;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetTemplateFields: {0}", e.Message));
            }
        }

        /// <summary>
        /// Asks the data-access object to verify the stored procedure used for payment
        /// reconciliation against SAT. Any failure is reported with this method's name.
        /// </summary>
        public void VerifyStoredProcedureConciliacionPagosSAT()
        {
            try
            {
                PagoConciliadoDAL.VerifyStoredProcedureConciliacionPagosSAT();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", e.Message));
            }
        }

        /// <summary>
        /// Same pattern for the partial-payment reconciliation procedure. The error prefix reuses
        /// the text of the previous method.
        /// </summary>
        public void VerifyStoredProcedureConciliacionPagosParcialidadSAT()
        {
            try
            {
                PagoConciliadoDAL.VerifyStoredProcedureConciliacionPagosParcialidadSAT();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", e.Message));
            }
        }

        /// <summary>
        /// Despite the plural name, this delegates only to the check for the manual-reconciliation
        /// procedure.
        /// </summary>
        public void verifyDefaultStoredProcedures()
        {
            try
            {
                PagoConciliadoDAL.VerifyStoredProcedureConciliacionManual();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("verifyDefaultStoredProcedures: {0}", e.Message));
            }
        }

        /// <summary>
        /// Runs the whole reconciliation for one origin in a fixed order, and each stage depends on
        /// the one before it. First the stored results for Tipo are deleted, then payments are
        /// reconciled for the date range and RFC list, then partial payments are reconciled. Only
        /// if SavePaymentsNotIssued is true are the not-issued files exported. IsRFCorNDP is
        /// accepted but not passed to any stage.
        /// </summary>
        public void ConciliarPagos(string inicio, string final, string Tipo, string RFCs, string IsRFCorNDP = "0", bool SavePaymentsNotIssued = false)
        {
            try
            {
                // A new Step is created before any work, so the finally block always has a record
                // to log, even if the first stage fails.
                _step = new Step();
                // Earlier results are cleared before the new reconciliation writes its own, so
                // reconciling without this step would mix old and new rows for the same Tipo.
                DeleteALL(Tipo);
                _step.Delete = true;
                // inicio, final and RFCs are passed to the data layer unchanged. Splitting the
                // range into months happens there.
                PagoConciliadoDAL.ConciliarPagosByMonths(inicio, final, Tipo, RFCs);
                _step.Conciliation = true;
                // Partial-payment reconciliation runs with no arguments and works on whatever the
                // previous step left in place, so it must follow ConciliarPagosByMonths.
                ConciliarParcialidades();
                _step.ConciliationPartialities = true;
                // NoEmitidos swallows its own exceptions. When this branch runs, NotIssued is set
                // to true even if no files were written.
                if(SavePaymentsNotIssued)
                {
                    NoEmitidos(Tipo);
                    _step.NotIssued = true;
                }
            }
            catch (Exception e)
            {
                // Any stage failure stops the sequence. The flags set so far stay true and the
                // rest stay at the Step defaults.
                throw new Exception(string.Format("ConciliarPagos: {0}", e.Message));
            }
            finally
            {
                // Builds a one-line summary with a timestamp and the four stage flags. The "hh"
                // pattern gives a 12-hour clock with no AM/PM marker.
                string logs = string.Format("{0}: Eliminar[{1}], Conciliación[{2}], Conciliación Parcialidad[{3}], No Emitidos[{4}]",
                    DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"),
                    _step.Delete,
                    _step.Conciliation,
                    _step.ConciliationPartialities,
                    _step.NotIssued);
                // The log goes into a Logs folder relative to the current working directory. The
                // name has minute precision, so runs started in the same minute share one file
                // name. This runs in finally, so it is written after both success and failure.
                CLS_FileAccess.WriteTextFile(@"Logs//" + DateTime.Now.ToString("yyyyMMddhhmm") + ".txt", logs);
            }
        }

        /// <summary>
        /// Exports not-issued payments for origin Tipo to a text file in the configured
        /// ExitososPath, named after the company RFC. For one specific license serial, it also
        /// exports not-issued complementary invoices. Every exception in here is caught and
        /// discarded, so callers never see a failure from this method.
        /// </summary>
        public void NoEmitidos(string Tipo)
        {
            try
            {
                // Reads the ERP configuration to get ExitososPath, which is the folder all files
                // below are written to.
                var entityObject = new CLS_ConfigERP_BAL().GetEntityObjectTopOne();

                CLS_CompaniaBAL companiaBAL = new CLS_CompaniaBAL();
                CLS_CompaniaInfo companiaInfo = companiaBAL.GetCompaniaInfo();
                // Empty start and end dates make GetReportPagosERPNoEmitidos send empty date
                // parameters, so the report runs with no date range.
                DataTable dtPagosNoEmitidos = GetReportPagosERPNoEmitidos("", "", Tipo);
                // "P" selects the supplier file name and any other value selects the "_C" name.
                // For RFC ABC this gives ABC.txt or ABC_C.txt.
                if (Tipo == "P")
                    CreateTXT(dtPagosNoEmitidos, Path.Combine(entityObject.ExitososPath, string.Format(ArchivoNoEmitido, companiaInfo.Rfc)));
                else
                    CreateTXT(dtPagosNoEmitidos, Path.Combine(entityObject.ExitososPath, string.Format(ArchivoNoEmitidoCliente, companiaInfo.Rfc)));

                // The extra complementary-invoice export runs only when the configured license
                // serial equals this exact literal.
                if (CONFIG.LicenseSerial == "DEMO-CUST-SER0-0000")
                {
                    // Tells the UI through the callback that the complementary query is starting,
                    // before that query runs.
                    CallBack.FireEvent(
                        new CLS_BackgroundResponseInfo()
                        {
                            StepCustom = "PROGRAMMESSAGE",
                            MssgGral = "Obteniendo Facturas no emitidas complementarias"
                        });
                    // Uses the complementary report, which takes only an origin and no dates.
                    DataTable dtFacturasNoEmitidas = GetReportFacturasERPNoEmitidos(Tipo);
                    // Same origin rule as above, using the "_FacturasComplementarias" file names.
                    if (Tipo == "P")
                        CreateTXT(dtFacturasNoEmitidas, Path.Combine(entityObject.ExitososPath, string.Format(ArchivoNoEmitidoComplementario, companiaInfo.Rfc)));
                    else
                        CreateTXT(dtFacturasNoEmitidas, Path.Combine(entityObject.ExitososPath, string.Format(ArchivoNoEmitidoComplementarioCliente, companiaInfo.Rfc)));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delegates partial-payment reconciliation to the data layer. ConciliarPagos calls it
        /// after the monthly reconciliation.
        /// </summary>
        public void ConciliarParcialidades()
        {
            try
            {
                PagoConciliadoDAL.ConciliarParcialidades();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ConciliarParcialidades: {0}", e.Message));
            }
        }

        /// <summary>
        /// Removes the stored reconciliation results for one origin through the data layer.
        /// ConciliarPagos calls it first, before any new results are written.
        /// </summary>
        public void DeleteALL(string tipo)
        {
            try
            {
                PagoConciliadoDAL.DeleteALL(tipo);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("DeleteALL: {0}", e.Message));
            }
        }

        /// <summary>
        /// Passes the date range and origin to the data layer and returns its table of payments
        /// that were not reconciled, with no further filtering here.
        /// </summary>
        public DataTable VerificarPagosNoConciliados(string inicio, string final, string Tipo)
        {
            try
            {
                return PagoConciliadoDAL.VerificarPagosNoConciliados(inicio, final, Tipo);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("VerificarPagosNoConciliados: {0}", e.Message));
            }
        }

        /// <summary>
        /// Deletes results for the payment documents listed in one string. How that list is split
        /// is decided by the data layer.
        /// </summary>
        public void DeleteByNoDocumentoPago(string listaNoDoctoPago)
        {
            try
            {
                PagoConciliadoDAL.DeleteByNoDocumentoPago(listaNoDoctoPago);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("DeleteByNoDocumentoPago: {0}", e.Message));
            }
        }

        /// <summary>
        /// Deletes by date range and origin rather than by document list. The error prefix reuses
        /// the name of DeleteByNoDocumentoPago.
        /// </summary>
        public void DeleteNoDocumentoPago(string inicio, string final, string Tipo)
        {
            try
            {
                PagoConciliadoDAL.DeleteNoDocumentoPago(inicio, final, Tipo);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("DeleteByNoDocumentoPago: {0}", e.Message));
            }
        }

        /// <summary>
        /// Runs the reconciliation report twice, once with Tipo "PAGOS" and once with "FACTURAS",
        /// and links the two tables as a parent-child pair for master-detail display. Origin, RFC,
        /// filter type and the SAT-only flag are the same for both calls.
        /// </summary>
        public DataSet GetConciliacionPagos(string inicio, string final, string Origen, string RFC, string IsRFCorNDP, string isSoloSAT = "NO")
        {
            try
            {
                DataSet Data = new DataSet();
                // The tables are renamed by position right after each Add, so the first is always
                // "Pagos" and the second "Facturas". The relation below depends on these names.
                Data.Tables.Add(GetConciliacion(inicio, final, Origen, "PAGOS", RFC, IsRFCorNDP, isSoloSAT));
                Data.Tables[0].TableName = "Pagos";
                Data.Tables.Add(GetConciliacion(inicio, final, Origen, "FACTURAS", RFC, IsRFCorNDP, isSoloSAT));
                Data.Tables[1].TableName = "Facturas";

                // Links Pagos to Facturas on NUM_DOC. The final false means no unique or
                // foreign-key constraints are created, so repeated NUM_DOC values among payments
                // and invoices with no matching payment are both accepted. If either table has no
                // NUM_DOC column, building the relation fails and the whole call throws.
                DataRelation relation = new DataRelation("Facturas", Data.Tables["Pagos"].Columns["NUM_DOC"], Data.Tables["Facturas"].Columns["NUM_DOC"], false);
                Data.Relations.Add(relation);
                
                return Data;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetConciliacionPagos: {0}", e.Message));
            }
        }

        /// <summary>
        /// Runs the not-issued payments report through the stored procedure saved in its report
        /// definition. GetOrCreateReportPagosERPNoEmitidos must have registered that report first;
        /// otherwise reportInfo.StoredProcedure cannot be read and the call throws.
        /// </summary>
        public DataTable GetReportPagosERPNoEmitidos(string FechaInicio, string FechaFin, string Origen)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteNoEmitidos);

                Hashtable parametros = new Hashtable();
                // Dates are used only when both are non-empty. If either one is missing, both
                // parameters are sent as empty strings.
                if (!string.IsNullOrEmpty(FechaInicio) && !string.IsNullOrEmpty(FechaFin))
                {
                    // Convert.ToDateTime parses using the current culture, so the accepted text
                    // format depends on the machine settings.
                    DateTime ini = Convert.ToDateTime(FechaInicio);
                    DateTime fin = Convert.ToDateTime(FechaFin);
                    // The range is widened to whole days, from one second after midnight on the
                    // start day to 23:59:59 on the end day. A start and end on the same day D
                    // gives "D 00:00:01" to "D 23:59:59"; a row stamped exactly at midnight on the
                    // start day falls outside this range.
                    parametros.Add("@FHAINI", ini.ToString("yyyy-MM-dd 00:00:01"));
                    parametros.Add("@FHAFIN", fin.ToString("yyyy-MM-dd 23:59:59"));
                }
                else
                {
                    parametros.Add("@FHAINI", "");
                    parametros.Add("@FHAFIN", "");
                }
                // Origin is passed as given. Elsewhere in this class "P" selects the supplier
                // variant.
                parametros.Add("@ORIGEN", Origen);

                return PagoConciliadoDAL.GetDatatableStoreProcedure(reportInfo.StoredProcedure, parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetReportPagosERPNoEmitidos: {0}", e.Message));
            }
        }

        /// <summary>
        /// Runs the complementary not-issued invoice report for one origin, with no date
        /// parameters. Its report must already be registered by
        /// GetOrCreateReportFacturasERPNoEmitidosComplementarios.
        /// </summary>
        public DataTable GetReportFacturasERPNoEmitidos(string Origen)
        {
            try
            {
                var reportBAL = new CLS_ReportBAL();
                var reportInfo = reportBAL.GetReport(ReporteNoEmitidosComplementarios);
                Hashtable parametros = new Hashtable();
                parametros.Add("@ORIGEN", Origen);
                return PagoConciliadoDAL.GetDatatableStoreProcedure(reportInfo.StoredProcedure, parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetReportPagosERPNoEmitidos: {0}", e.Message));
            }
        }

        /// <summary>
        /// Shared query behind GetConciliacionPagos. It reads the reconciliation report's stored
        /// procedure and passes dates, origin, Tipo ("PAGOS" or "FACTURAS"), RFC, filter type and
        /// the SAT-only flag.
        /// </summary>
        private DataTable GetConciliacion(string FechaInicio, string FechaFin, string Origen, string Tipo, string RFC, string IsRFCorNDP, string isSoloSAT)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteConciliacion);

                // Same date handling as GetReportPagosERPNoEmitidos: whole-day bounds if both
                // dates are given, and empty strings if either is missing.
                Hashtable parametros = new Hashtable();
                if (!string.IsNullOrEmpty(FechaInicio) && !string.IsNullOrEmpty(FechaFin))
                {
                    DateTime ini = Convert.ToDateTime(FechaInicio);
                    DateTime fin = Convert.ToDateTime(FechaFin);
                    parametros.Add("@FHAINI", ini.ToString("yyyy-MM-dd 00:00:01"));
                    parametros.Add("@FHAFIN", fin.ToString("yyyy-MM-dd 23:59:59"));
                }
                else
                {
                    parametros.Add("@FHAINI", "");
                    parametros.Add("@FHAFIN", "");
                }
                parametros.Add("@ORIGEN", Origen);
                // @TIPO chooses whether the procedure returns payment rows or invoice rows, which
                // is what lets one report feed both tables of the DataSet.
                parametros.Add("@TIPO", Tipo);
                parametros.Add("@RFC", RFC);
                parametros.Add("@IsRFCorNDP", IsRFCorNDP);
                parametros.Add("@IsSOLOSAT", isSoloSAT);

                return PagoConciliadoDAL.GetDatatableStoreProcedure(reportInfo.StoredProcedure, parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetConciliacion: {0}", e.Message));
            }
        }

        /// <summary>
        /// Loads pending items for manual reconciliation as a header table and a detail table, then
        /// links them for master-detail display. The key used to link them depends on whether the
        /// search starts from ERP data or from SAT data.
        /// </summary>
        public DataSet conciliacionManual_GetPendientes(string TBusqueda, string Origen, string RFC,
                                                        string NoDoctoUUID, string FechaPagoInicio,
                                                        string FechaPagoFin)
        {
            try
            {
                DataSet Data = new DataSet();
                // Both calls send identical filters and differ only in the first argument,
                // "ENCABEZADO" or "DETALLE".
                Data.Tables.Add(conciliacionManual_DTPendientes("ENCABEZADO", TBusqueda, Origen, RFC, NoDoctoUUID, FechaPagoInicio, FechaPagoFin));
                Data.Tables[0].TableName = "Encabezado";
                Data.Tables.Add(conciliacionManual_DTPendientes("DETALLE", TBusqueda, Origen, RFC, NoDoctoUUID, FechaPagoInicio, FechaPagoFin));
                Data.Tables[1].TableName = "Detalle";

                DataRelation relation;

                // For an ERP search, header and detail are linked by NUM_DOC. For any other
                // TBusqueda value they are linked by UUIDSAT as related documents. The relation
                // has no constraints, and it is added even when a table is empty, so both tables
                // must still contain the key column.
                if (TBusqueda == "ERP")
                    relation = new DataRelation("Facturas", Data.Tables["Encabezado"].Columns["NUM_DOC"], Data.Tables["Detalle"].Columns["NUM_DOC"], false);
                else
                    relation = new DataRelation("Documentos Relacionados", Data.Tables["Encabezado"].Columns["UUIDSAT"], Data.Tables["Detalle"].Columns["UUIDSAT"], false);

                Data.Relations.Add(relation);

                return Data;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_GetPendientes: {0}", e.Message));
            }
        }

        /// <summary>
        /// Calls the pending-items procedure by a fixed name. Unlike GetConciliacion, both payment
        /// dates are required.
        /// </summary>
        private DataTable conciliacionManual_DTPendientes(string Tipo, string TBusqueda, string Origen, string RFC,
                                                       string NoDoctoUUID, string FechaPagoInicio,
                                                       string FechaPagoFin)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteConciliacion);

                // Convert.ToDateTime throws on an empty string, so an empty start or end date
                // makes this call fail and the error is wrapped with this method's name.
                DateTime fechaPagoIni = Convert.ToDateTime(FechaPagoInicio);
                DateTime fechaPagoFin = Convert.ToDateTime(FechaPagoFin);

                Hashtable parametros = new Hashtable();
                parametros.Add("@TIPO", Tipo);
                parametros.Add("@TIPOBUSQUEDA", TBusqueda);
                parametros.Add("@ORIGEN", Origen);
                parametros.Add("@RFC", RFC);
                parametros.Add("@NODOCTOUUID", NoDoctoUUID);
                // Dates are widened to whole days in the same way as in the report queries, from
                // 00:00:01 on the start day to 23:59:59 on the end day.
                parametros.Add("@FHAPAGOINI", fechaPagoIni.ToString("yyyy-MM-dd 00:00:01"));
                parametros.Add("@FHAPAGOFIN", fechaPagoFin.ToString("yyyy-MM-dd 23:59:59"));

                // The procedure name is written here rather than taken from the saved report, so
                // the call does not depend on the report's stored procedure.
                return PagoConciliadoDAL.GetDatatableStoreProcedure("usp_CONCILIACIONMANUAL_GETPENDIENTES", parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_DTPendientes: {0}", e.Message));
            }
        }

        /// <summary>
        /// Fetches suggested matches for one document as header and detail tables, using day and
        /// amount tolerances. Unlike GetPendientes, the two tables are linked only when both have
        /// rows.
        /// </summary>
        public DataSet conciliacionManual_GetSugerencias(string TBusqueda, string NUM_DOC, string ToleranciaDias, string ToleranciaImporte)
        {
            try
            {
                DataSet Data = new DataSet();
                Data.Tables.Add(conciliacionManual_DTSugerencias("ENCABEZADO", TBusqueda, NUM_DOC, ToleranciaDias, ToleranciaImporte));
                Data.Tables[0].TableName = "Encabezado";
                Data.Tables.Add(conciliacionManual_DTSugerencias("DETALLE", TBusqueda, NUM_DOC, ToleranciaDias, ToleranciaImporte));
                Data.Tables[1].TableName = "Detalle";

                // If either table is empty, no relation is added and the DataSet is returned as
                // two unlinked tables, so callers must handle a DataSet with no relations.
                if (Data.Tables[0].Rows.Count > 0 && Data.Tables[1].Rows.Count > 0)
                {
                    DataRelation relation;
                    // The key choice is the reverse of GetPendientes. An ERP search links
                    // suggestions by UUIDSAT, because the suggestions are SAT documents; any other
                    // search links by NUM_DOC.
                    if (TBusqueda == "ERP")
                        relation = new DataRelation("Documentos Relacionados", Data.Tables["Encabezado"].Columns["UUIDSAT"], Data.Tables["Detalle"].Columns["UUIDSAT"], false);
                    else
                        relation = new DataRelation("Facturas", Data.Tables["Encabezado"].Columns["NUM_DOC"], Data.Tables["Detalle"].Columns["NUM_DOC"], false);
                    Data.Relations.Add(relation);
                }

                return Data;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_GetSugerencias: {0}", e.Message));
            }
        }

        /// <summary>
        /// Sends the document number and the two tolerances to the suggestions procedure by its
        /// fixed name.
        /// </summary>
        private DataTable conciliacionManual_DTSugerencias(string Tipo, string TBusqueda, string NUM_DOC, string ToleranciaDias, string ToleranciaImporte)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteConciliacion);

                Hashtable parametros = new Hashtable();
                parametros.Add("@TIPO", Tipo);
                parametros.Add("@TIPOBUSQUEDA", TBusqueda);
                parametros.Add("@NUM_DOC", NUM_DOC);
                // The day tolerance is parsed with the current culture's default number rules, so
                // a value like "3" becomes 3. Text with a currency symbol or letters throws here.
                parametros.Add("@TOLERANCIA_DIAS", decimal.Parse(ToleranciaDias));
                // NumberStyles.Currency also accepts the culture's currency symbol and thousands
                // separators. Under a culture that uses "$" and "," as separator, "$1,500.50"
                // parses to 1500.50.
                parametros.Add("@TOLERANCIA_IMPORTE", decimal.Parse(ToleranciaImporte, NumberStyles.Currency));

                return PagoConciliadoDAL.GetDatatableStoreProcedure("usp_CONCILIACIONMANUAL_GETSUGERENCIAS", parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_DTSugerencias: {0}", e.Message));
            }
        }

        /// <summary>
        /// Performs a manual reconciliation between one ERP payment document and one SAT UUID with
        /// a description, and returns the procedure's output as a single table named "Resultados".
        /// </summary>
        public DataSet conciliacionManual_MakeConciliacion(string Layout_NoDoctoPago, string GMaestra_UUID, string Descripcion)
        {
            try
            {
                DataSet Data = new DataSet();
                Data.Tables.Add(conciliacionManual_DTMakeConciliacion(Layout_NoDoctoPago, GMaestra_UUID, Descripcion));
                Data.Tables[0].TableName = "Resultados";

                return Data;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_MakeConciliacion: {0}", e.Message));
            }
        }
        /// <summary>
        /// Sends the document number, SAT UUID and description to the make-reconciliation procedure
        /// by its fixed name, and returns the procedure's result table as is.
        /// </summary>
        private DataTable conciliacionManual_DTMakeConciliacion(string Layout_NoDoctoPago, string GMaestra_UUID, string Descripcion)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteConciliacion);

                Hashtable parametros = new Hashtable();
                parametros.Add("@NoDoctoPago", Layout_NoDoctoPago);
                parametros.Add("@UUIDSAT", GMaestra_UUID);
                parametros.Add("@DESCRIPCION", Descripcion);

                return PagoConciliadoDAL.GetDatatableStoreProcedure("usp_CONCILIACIONMANUAL_MAKECONCILIACION", parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("conciliacionManual_DTMakeConciliacion: {0}", e.Message));
            }
        }

        /// <summary>
        /// Writes each row of dtPagos as one line, with its values joined by "|", to FilePath,
        /// replacing any earlier file. An empty or null table leaves no file behind; if the first
        /// delete worked, the old file is gone and no new one is created. Progress is reported
        /// through CallBack before writing and once per row.
        /// </summary>
        public void CreateTXT(DataTable dtPagos, string FilePath)
        {
            try
            {
                try
                {
                    // The old file is removed first so that an empty result does not leave a stale
                    // export. Failures to delete are ignored here.
                    if (File.Exists(FilePath))
                        File.Delete(FilePath);
                }
                catch
                {
                }

                // Keeps writing until the file can be seen on disk. Normally a single pass creates
                // it and the loop ends after the first iteration.
                while (!File.Exists(FilePath))
                {
                    // With no rows there is nothing to write, so the loop exits before creating a
                    // file.
                    if (dtPagos == null || dtPagos.Rows.Count <= 0)
                        break;
                    try
                    {
                        if (File.Exists(FilePath))
                            File.Delete(FilePath);
                    }
                    catch
                    {
                    }
                    CallBack.FireEvent(
                        new CLS_BackgroundResponseInfo()
                        {
                            StepCustom = "PROGRAMMESSAGE",
                            MssgGral = "Generando Archivo TXT"
                        });
                    // StreamWriter creates or overwrites the file and writes UTF-8 text. Disposing
                    // it at the end of the using block flushes and closes the file before the
                    // existence check below.
                    using (StreamWriter outputFile = new StreamWriter(FilePath))
                    {
                        int i = 1;
                        foreach (DataRow row in dtPagos.Rows)
                        {
                            CallBack.FireEvent(
                                new CLS_BackgroundResponseInfo()
                                {
                                    StepCustom = "SHOWSPLASH",
                                    MssgGral = "Por favor espere...",
                                    MssgDet = string.Format("Guardando registros {0} de {1}", i, dtPagos.Rows.Count)
                                });
                            // string.Join calls ToString on each value, so DBNull and null become
                            // empty fields. Dates and decimals are formatted with the current
                            // culture. A row of 7, DBNull and "X" becomes "7||X".
                            string Content = string.Join("|", row.ItemArray);
                            outputFile.WriteLine(Content);
                            i++;
                        }
                    }
                    // If the file still cannot be seen, the loop waits two seconds and then runs
                    // again, deleting and rewriting the file.
                    if (!File.Exists(FilePath))
                        System.Threading.Thread.Sleep(2000);
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("CreateTXT: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the data layer's payment row for a document number and payment UUID, with no
        /// filtering here.
        /// </summary>
        public DataTable getPago(string NoDocumentoPago, string UUIDPago)
        {
            try
            {
                return PagoConciliadoDAL.getPago(NoDocumentoPago, UUIDPago);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("getPago: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the invoices linked to the same document number and UUID. The error prefix
        /// reuses "getPago".
        /// </summary>
        public DataTable getFacturasPago(string NoDocumentoPago, string UUIDPago)
        {
            try
            {
                return PagoConciliadoDAL.getFacturasPago(NoDocumentoPago, UUIDPago);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("getPago: {0}", e.Message));
            }
        }

        /// <summary>
        /// Writes messages, errors and the SAT and data-correct status flags on a reconciled
        /// payment, and returns the integer the data layer reports.
        /// </summary>
        public int ActualizarMensajesREPConciliado(string NoDocumentoPago, string UUIDPago, string Mensaje,
                                                   string Errores,
                                                   string EstatusSAT, string EstatusDatosCorrectos)
        {
            try
            {
                return PagoConciliadoDAL.ActualizarMensajesREPConciliado(NoDocumentoPago, UUIDPago, Mensaje, Errores, EstatusSAT,
                    EstatusDatosCorrectos);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ActualizarPagoConciliado: {0}", e.Message));
            }
        }

        /// <summary>
        /// Does the same for one invoice of a payment, identified by its UUID within the payment.
        /// The error prefix names ActualizarPagoConciliado in both update methods.
        /// </summary>
        public int ActualizarMensajesFacturaREPConciliado(string NoDocumentoPago, string UUIDPago, string UUIDFactura, string Mensaje,
                                                  string Errores,
                                                  string EstatusSAT, string EstatusDatosCorrectos)
        {
            try
            {
                return PagoConciliadoDAL.ActualizarMensajesFacturaREPConciliado(NoDocumentoPago, UUIDPago, UUIDFactura, Mensaje, Errores, EstatusSAT,
                    EstatusDatosCorrectos);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ActualizarPagoConciliado: {0}", e.Message));
            }
        }

        /// <summary>
        /// Registers the reconciliation report, or refreshes it, and returns the result of saving
        /// it. An existing report whose ActualizarPorChk is false is left untouched and its Id is
        /// returned. Otherwise its name, description, SQL script and the full list of seven prompts
        /// are rewritten and saved.
        /// </summary>
        public int GetOrCreateReportPagosERPConciliados()
        {
            try
            {
                //Se valida si existe
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteConciliacion);
                // A missing report or a non-positive Id is treated as not registered. The new
                // definition gets ActualizarPorChk set to true, so later calls keep refreshing it
                // until that flag is turned off.
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                    reportInfo.ActualizarPorChk = true;
                }
                else
                {
                    // This early return is what keeps a saved report's definition from being
                    // overwritten by the built-in script.
                    if (!reportInfo.ActualizarPorChk)
                        return reportInfo.Id;
                }

                reportInfo.Name = ReporteConciliacion;
                reportInfo.Description = "Reporte de conciliacion de pagos ERP vs SAT";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.PorTodaLaEmpresa;
                // The SQL text comes from the embedded resources, so a changed script reaches an
                // existing report only while its ActualizarPorChk flag is true.
                reportInfo.SQLStatement = Resources.scr_PAGOSERP_CONCILIACION.ToString();
                
                List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();

                // The prompt names must match the parameter names that GetConciliacion sends
                // (@FHAINI, @FHAFIN, @ORIGEN, @TIPO, @RFC, @IsSOLOSAT). The filter-type prompt is
                // registered as @ISRFCorNDP, while GetConciliacion sends @IsRFCorNDP.
                var question = new CLS_ReportQuestionInfo();
                //Fecha Inicio
                question.FilterName = "@FHAINI";
                question.FilterPrompt = "Fecha Inicio";
                question.FieldType = "FECHA";
                question.CompareOperator = ">=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Fecha Fin
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@FHAFIN";
                question.FilterPrompt = "Fecha Fin";
                question.FieldType = "FECHA";
                question.CompareOperator = "<=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Origen
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "Origen";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.DefaultValue = "P";
                question.Obligatorio = true;
                Questions.Add(question);
                //Tipo
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@TIPO";
                question.FilterPrompt = "Tipo(PAGOS/FACTURAS)";
                question.FieldType = "TEXTO";
                question.DefaultValue = "PAGOS";
                question.CompareOperator = "=";
                question.Obligatorio = true;
                Questions.Add(question);
                //RFC
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@RFC";
                question.FilterPrompt = "RFC";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Tipo de filtro
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ISRFCorNDP";
                question.FilterPrompt = "TipoFiltro(RFC/DocumentoPago)";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Solo SAT
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@IsSOLOSAT";
                question.FilterPrompt = "SoloSAT";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.Obligatorio = false;
                Questions.Add(question);

                // Save receives the whole question list, so prompts are replaced as a set rather
                // than merged one by one.
                return reportBAL.Save(reportInfo, Questions);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetOrCreateReportPagosERPConciliados : {0}", e.Message));
            }
        }

        /// <summary>
        /// Same get-or-refresh rule for the not-issued payments report. It has three prompts, both
        /// dates optional and origin required with default "P", which match what
        /// GetReportPagosERPNoEmitidos sends.
        /// </summary>
        public int GetOrCreateReportPagosERPNoEmitidos()
        {
            try
            {
                //Se valida si existe
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteNoEmitidos);
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                    reportInfo.ActualizarPorChk = true;
                }
                else
                {
                    if (!reportInfo.ActualizarPorChk)
                        return reportInfo.Id;
                }

                reportInfo.Name = ReporteNoEmitidos;
                reportInfo.Description = "Reporte de pagos ERP no emitidos";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.PorTodaLaEmpresa;
                reportInfo.SQLStatement = Resources.scr_PAGOSERP_NOEMITIDOS.ToString();

                List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
                CLS_ReportQuestionInfo question;
                //Fecha Inicio
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@FHAINI";
                question.FilterPrompt = "Fecha Inicio";
                question.FieldType = "FECHA";
                question.CompareOperator = ">=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Fecha Fin
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@FHAFIN";
                question.FilterPrompt = "Fecha Fin";
                question.FieldType = "FECHA";
                question.CompareOperator = "<=";
                question.Obligatorio = false;
                Questions.Add(question);
                //Origen
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "Origen";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.DefaultValue = "P";
                question.Obligatorio = true;
                Questions.Add(question);

                return reportBAL.Save(reportInfo, Questions);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetOrCreateReportPagosERPNoEmitidos: {0}", e.Message));
            }
        }

        /// <summary>
        /// Same rule for the complementary not-issued invoice report. Its only prompt is the
        /// required origin with default "P", which matches GetReportFacturasERPNoEmitidos.
        /// </summary>
        public int GetOrCreateReportFacturasERPNoEmitidosComplementarios()
        {
            try
            {
                //Se valida si existe
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteNoEmitidosComplementarios);
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                    reportInfo.ActualizarPorChk = true;
                }
                else
                {
                    if (!reportInfo.ActualizarPorChk)
                        return reportInfo.Id;
                }

                reportInfo.Name = ReporteNoEmitidosComplementarios;
                reportInfo.Description = "Reporte de Facturas no emitidas";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.PorTodaLaEmpresa;
                reportInfo.SQLStatement = Resources.scr_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS.ToString();

                List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
                // The first CLS_ReportQuestionInfo created here is replaced right away, so only
                // the origin prompt is added.
                CLS_ReportQuestionInfo question = new CLS_ReportQuestionInfo();
                //Origen
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "Origen";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.DefaultValue = "P";
                question.Obligatorio = true;
                Questions.Add(question);

                return reportBAL.Save(reportInfo, Questions);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetOrCreateReportFacturasERPNoEmitidosComplementarios: {0}", e.Message));
            }
        }

        /// <summary>
        /// Same rule for the RFC status report. It has a required RFC and read-only origin and type
        /// prompts that default to "P" and "ESTATUS".
        /// </summary>
        public int GetOrCreateReportPagosERPEstatusRFC()
        {
            try
            {
                //Se valida si existe
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteEstatusRFC);
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                    reportInfo.ActualizarPorChk = true;
                }
                else
                {
                    if (!reportInfo.ActualizarPorChk)
                        return reportInfo.Id;
                }

                reportInfo.Name = ReporteEstatusRFC;
                reportInfo.Description = "Reporte de Estatus de RFC de Pagos ERP";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.PorTodaLaEmpresa;
                reportInfo.SQLStatement = Resources.scr_PAGOSERP_ESTATUSRFC.ToString();


                List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();

                //RFC
                CLS_ReportQuestionInfo question = new CLS_ReportQuestionInfo();
                question.FilterName = "@RFC";
                question.FilterPrompt = "RFC";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.Obligatorio = true;
                Questions.Add(question);

                //Origen
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "Origen";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                // SoloLectura is set on the origin and type prompts, while RFC stays editable.
                question.SoloLectura = true;
                question.DefaultValue = "P";
                question.Obligatorio = true;
                Questions.Add(question);
                //Tipo
                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@TIPO";
                question.FilterPrompt = "Tipo";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.SoloLectura = true;
                question.DefaultValue = "ESTATUS";
                question.Obligatorio = true;
                Questions.Add(question);

                return reportBAL.Save(reportInfo, Questions);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetOrCreateReportPagosERPEstatusRFC: {0}", e.Message));
            }
        }

        public DataTable GetEstatusPagos(string RFC, string  Tipo)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteEstatusRFC);

                Hashtable parametros = new Hashtable();
                parametros.Add("@ORIGEN", Tipo);
                parametros.Add("@RFC", RFC);
                parametros.Add("@TIPO", "ESTATUS");
                return PagoConciliadoDAL.GetDatatableStoreProcedure(reportInfo.StoredProcedure, parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetPagosByRFC: {0}", e.Message));
            }
        }

        public DataTable GetDetallesEstatusDePago(string RFC, string Tipo)
        {
            try
            {
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(ReporteEstatusRFC);

                Hashtable parametros = new Hashtable();
                parametros.Add("@ORIGEN", Tipo);
                parametros.Add("@RFC", RFC);
                parametros.Add("@TIPO", "DETALLES");
                return PagoConciliadoDAL.GetDatatableStoreProcedure(reportInfo.StoredProcedure, parametros);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetPagosByRFC: {0}", e.Message));
            }
        }
    }

}
