/*
 * Defines the books of the Paper module as declarative field lists. CLS_PaperBook turns each
 * subclass's Fields strings into a CLS_BookStructure whose template places the fields one under
 * another. Each subclass supplies only BookName, Description and Fields. A few subclasses add work
 * through CLS_Paper_DAL: indexes on their tables, or default catalogue rows. CLS_Paper_BAL also
 * builds the HTML bodies of the e-mails to suppliers. Exists asks CLS_MAESTRA for a book's header
 * table name and treats an empty answer as "not installed"; the log book uses it this way for its
 * report subsets.
 */
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Paper;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper
{
    /// <summary>Definition of a book of the Paper module (supplier payment complements): header fields "Name:TYPE[:length]".</summary>
    public abstract class CLS_PaperBook
    {
        /// <summary>
        /// Every Paper book's template is stamped with this same version, whatever the book.
        /// </summary>
        public const string TemplateVersion = "1.0.0.0";
        public abstract string BookName { get; }
        protected abstract string Description { get; }
        protected abstract string[] Fields { get; }

        /// <summary>
        /// Builds the book info with both folios starting at 1 and status Normal. The header table
        /// takes the book's name. LastUser is the logged-in user's login, or null when no user is
        /// set.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            var info = new CLS_BookInfo { Name = BookName, HeaderTableName = BookName, Description = Description, InitialFolio = 1, ActualFolio = 1,
                Status = CLS_BookInfo.eStatus.Normal, LastUser = PROCNASA.GLOBAL.gUsuario?.Login };
            var fields = new CLS_Template_Field_Collection();
            // Each spec is split on ':' into name, type and optional length, and the index i sets
            // the layout. "RFC:TEXTO:20" at i = 2 gives FieldName and Description "RFC", type
            // TEXTO, Length 20, Coord_Y = 20 + 20·2 = 60 and TabIndex 2. "Fecha:FECHA" gets Length
            // 0. A spec without a ':' makes p[1] throw. A non-numeric third part makes int.Parse
            // throw.
            fields.AddRange(Fields.Select((f, i) =>
            {
                string[] p = f.Split(':');
                return new CLS_Template_Fields { FieldName = p[0], Description = p[0], FieldType = p[1], Length = p.Length > 2 ? int.Parse(p[2]) : 0,
                    SectionType = 'E', Coord_X = 5, Coord_Y = 20 + 20 * i, Width = 250, TabIndex = i };
            }));
            // The template is described by the book name, while the structure itself carries the
            // longer Description.
            return new CLS_BookStructure(AssemblyName, info, Description, new CLS_Template { Description = BookName, Version = TemplateVersion, Fields = fields });
        }

        /// <summary>True when the book's table is installed.</summary>
        protected static bool Exists(string book) { return !string.IsNullOrEmpty(new CLS_MAESTRA().GetHeaderTableName(book)); }
    }

    /// <summary>Invoices and payments of the suppliers taken from SAP (book MaestraSAP), and the e-mail templates sent to the suppliers.</summary>
    public class CLS_Paper_BAL : CLS_PaperBook
    {
        /// <summary>
        /// Book of the imported supplier invoices and payments; the payment number and the invoice
        /// UUID are kept as text of up to 50 characters.
        /// </summary>
        public override string BookName => "MaestraSAP";
        protected override string Description => "Facturas y pagos a proveedores importados de SAP.";
        protected override string[] Fields => new[] { "Vendor:CLAVE:50", "RFC:TEXTO:20", "CfdiNumRegistroSAP:TEXTO:50", "PaymentNumRegistroSAP:TEXTO:50",
            "UUIDFactura:TEXTO:50", "SerieFolio:TEXTO:50", "FechaFactura:FECHA", "FechaPago:FECHA", "ImporteFactura:NUMERO", "ImportePagado:NUMERO",
            "Moneda:TEXTO:10", "MetodoPago:TEXTO:10" };

        /// <summary>
        /// The indexed columns are passed by name, so they must match the names in Fields above; a
        /// renamed field needs the same rename here.
        /// </summary>
        public void CreateMaestraSAPIndex() { new CLS_Paper_DAL().CreateIndex(BookName, "Vendor", "PaymentNumRegistroSAP", "UUIDFactura"); }

        /// <summary>
        /// Puts the text in its own paragraph between a fixed greeting and a closing. The company
        /// name is placed in bold under "Atentamente". Both values are inserted into the HTML as
        /// given.
        /// </summary>
        static string Body(string razonSocial, string text)
        {
            return string.Format("<p>Estimado proveedor:</p><p>{0}</p><p>Atentamente,<br/><strong>{1}</strong></p>", text, razonSocial);
        }
        /// <summary>
        /// Templates 01 to 06 escalate in order. 01 notifies the payment and asks for the
        /// payment-complement CFDI. 02 to 05 are successive reminders. 06 announces the suspension.
        /// All share Body, so only the middle paragraph differs.
        /// </summary>
        public string GetEmailBodyPapertemplate01(string RazonSocial) { return Body(RazonSocial, "Le informamos que hemos realizado el pago de las facturas que se detallan a continuación. Le pedimos emitir el CFDI con complemento de pago correspondiente."); }
        public string GetEmailBodyPapertemplate02(string RazonSocial) { return Body(RazonSocial, "A la fecha no hemos recibido el CFDI con complemento de pago de los pagos que se detallan a continuación. Le solicitamos emitirlo a la brevedad."); }
        public string GetEmailBodyPapertemplate03(string RazonSocial) { return Body(RazonSocial, "Segundo recordatorio: seguimos sin recibir el CFDI con complemento de pago de los pagos que se detallan a continuación."); }
        public string GetEmailBodyPapertemplate04(string RazonSocial) { return Body(RazonSocial, "Tercer recordatorio: es indispensable contar con el CFDI con complemento de pago de los pagos que se detallan a continuación."); }
        public string GetEmailBodyPapertemplate05(string RazonSocial) { return Body(RazonSocial, "Último recordatorio: de no recibir el CFDI con complemento de pago de los pagos que se detallan a continuación, se suspenderán los pagos pendientes."); }
        public string GetEmailBodyPapertemplate06(string RazonSocial) { return Body(RazonSocial, "Al no haber recibido los CFDI con complemento de pago solicitados, se suspenden los servicios y compras con su empresa hasta regularizar la situación."); }
    }

    /// <summary>
    /// Book of the CFDI received through the suppliers' B2B portal, keyed by vendor and UUID.
    /// </summary>
    public class CLS_PaperB2B_BAL : CLS_PaperBook
    {
        public override string BookName => "MaestraB2B";
        protected override string Description => "CFDI recibidos por el portal B2B de proveedores.";
        protected override string[] Fields => new[] { "Vendor:CLAVE:50", "RFC:TEXTO:20", "UUID:TEXTO:50", "FechaRecepcion:FECHA", "Importe:NUMERO", "Estatus:TEXTO:50" };
        /// <summary>
        /// Index over the same two columns the book is looked up by; like the one above, the names
        /// must match Fields.
        /// </summary>
        public void CreateMaestraB2BIndex() { new CLS_Paper_DAL().CreateIndex(BookName, "Vendor", "UUID"); }
    }

    /// <summary>
    /// Settings of Paper: start date, reminder interval in days, a SINO switch for sending mail and
    /// a copy address.
    /// </summary>
    public class CLS_ConfPaper_BAL : CLS_PaperBook
    {
        public override string BookName => "Config_Paper";
        protected override string Description => "Configuración de Paper.";
        protected override string[] Fields => new[] { "FechaInicio:FECHA", "DiasRecordatorio:NUMERO", "EnviarCorreos:SINO", "CorreoCopia:TEXTO:250" };
    }

    /// <summary>
    /// Supplier contacts. The log book's GetSubsetContactosPaper checks this book's name to decide
    /// whether the contacts report can run.
    /// </summary>
    public class CLS_PDirectorio_BAL : CLS_PaperBook
    {
        public override string BookName => "PContacto";
        protected override string Description => "Contactos de los proveedores.";
        protected override string[] Fields => new[] { "Vendor:CLAVE:50", "Nombre:TEXTO:150", "Email:TEXTO:250", "Telefono:TEXTO:50" };
    }

    /// <summary>
    /// Outgoing mails to suppliers, with the template used, the full body (up to 8000 characters)
    /// and the send status and date.
    /// </summary>
    public class CLS_OutBoxPaper_BAL : CLS_PaperBook
    {
        public override string BookName => "OutBoxIPaper";
        protected override string Description => "Bandeja de salida de correos a proveedores.";
        protected override string[] Fields => new[] { "Vendor:CLAVE:50", "Para:TEXTO:500", "Asunto:TEXTO:250", "Plantilla:TEXTO:50", "Cuerpo:TEXTO:8000",
            "Estatus:TEXTO:50", "FechaEnvio:FECHA" };
    }

    /// <summary>
    /// General event log of the module, separate from the log of manual SAP-record changes.
    /// </summary>
    public class CLS_BitacoraPaper_BAL : CLS_PaperBook
    {
        public override string BookName => "BitacoraPaper";
        protected override string Description => "Bitácora de Paper.";
        protected override string[] Fields => new[] { "Fecha:FECHA", "Usuario:TEXTO:50", "Evento:TEXTO:100", "Detalle:TEXTO:8000" };
    }

    /// <summary>Catalogue of the errors a supplier payment can have (book Errores_Paper).</summary>
    public class CLS_Errores_Paper_BAL : CLS_PaperBook
    {
        /// <summary>
        /// The code is the key, so each error code appears once in the catalogue.
        /// </summary>
        public override string BookName => "Errores_Paper";
        protected override string Description => "Catálogo de errores de Paper.";
        protected override string[] Fields => new[] { "Codigo:CLAVE:10", "Descripcion:TEXTO:250" };

        /// <summary>Adds the errors the payment reconciliation reports, those not in the catalogue yet.</summary>
        public void Default_Errores()
        {
            // Each entry is "code|description". The code fits Codigo (10 characters) and the text
            // fits Descripcion (250 characters).
            new CLS_Paper_DAL().AddErrores(BookName, new[] {
                "E01|Complemento de pago no emitido", "E02|RFC Proveedor no coinciden", "E03|RFC Receptor no coinciden", "E04|Importes pagados no coinciden",
                "E05|Importes de factura no coinciden", "E06|Monedas del Pago no coinciden", "E07|Parcialidad no coincide", "E08|Complemento cancelado" });
        }
    }

    /// <summary>
    /// Payments left out of the complement requests, keyed by payment number, with the reason, user
    /// and date.
    /// </summary>
    public class CLS_ExcluirComplementosPaper_BAL : CLS_PaperBook
    {
        public override string BookName => "ExcluirComplementosPaper";
        protected override string Description => "Pagos excluidos de la solicitud de complementos.";
        protected override string[] Fields => new[] { "PaymentNumRegistroSAP:CLAVE:50", "UUID:TEXTO:50", "Motivo:TEXTO:250", "Usuario:TEXTO:50", "Fecha:FECHA" };
    }

    /// <summary>
    /// Suppliers and error codes excluded from Paper. TipoExclusion records which kind each row is.
    /// </summary>
    public class CLS_ExcluirProveedoresAndErroresBAL : CLS_PaperBook
    {
        public override string BookName => "ExcluirProveedoresAndErrores";
        protected override string Description => "Proveedores y errores excluidos de Paper.";
        protected override string[] Fields => new[] { "Vendor:CLAVE:50", "RFC:TEXTO:20", "TipoExclusion:TEXTO:50", "CodigoError:TEXTO:10", "Usuario:TEXTO:50", "Fecha:FECHA" };
    }
}
