/*
 * Holds the plain data of the ERP payment reconciliation: payment lines as read from the ERP, the
 * settings with their template ranges, the reconciled result of a payment, and manual
 * reconciliations. A payment line is flat and repeats the payment fields beside one set of invoice
 * fields. The reconciled payment instead keeps the payment fields once and moves the invoice
 * fields into its Facturas list, where each entry carries IdPagoERP. ERP line amounts are double,
 * while reconciled amounts are decimal, so copying one to the other needs an explicit conversion
 * in C#.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP
{
    /// <summary>A payment line loaded from the ERP (book PagosERP).</summary>
    public class CLS_PagosERPInfo
    {
        public int Id { get; set; }
        public string Version { get; set; }
        public string RFCEmisor { get; set; }
        public string OrigenComprobante { get; set; }
        public string TipoComprobante { get; set; }
        public string NoDocumentoPago { get; set; }
        public string SeriePago { get; set; }
        public string FolioPago { get; set; }
        public string UUIDPago { get; set; }
        public string ClaveProveedor { get; set; }
        public string RFCProveedor { get; set; }
        public string RazonSocialProveedor { get; set; }
        public DateTime? FechaPago { get; set; }
        public string FormaPago { get; set; }
        public string Moneda { get; set; }
        /// <summary>
        /// Amounts and exchange rates here are double and start at 0 when not set.
        /// </summary>
        public double TipoCambio { get; set; }
        public double MontoPago { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string SerieFactura { get; set; }
        public string FolioFactura { get; set; }
        public string UUIDFactura { get; set; }
        public DateTime? FechaFacturacion { get; set; }
        public string MonedaDR { get; set; }
        public double TipoCambioDR { get; set; }
        public string Parcialidad { get; set; }
        public double ImporteFactura { get; set; }
        public double ImportePagado { get; set; }
        public double SaldoFactura { get; set; }
        public string Departamento { get; set; }
        public string ReferenciaERP { get; set; }
        /// <summary>
        /// A plain flag with no logic here; nothing in this class derives it from the other fields.
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// These two start as empty strings, unlike the other text fields, which start null, so
        /// they can be appended to or written out without a null check.
        /// </summary>
        public string MetodoPago { get; set; } = string.Empty;
        public string Comentarios { get; set; } = string.Empty;
    }

    /// <summary>Settings of the ERP payment reconciliation (book ConfigERP) and its e-mail templates by days late.</summary>
    public class CLS_ConfigERPInfo
    {
        public int Id { get; set; }
        public string TxtPath { get; set; }
        public string ErroresPath { get; set; }
        public string ExitososPath { get; set; }
        /// <summary>
        /// Decimal, like the amounts of the reconciled types, so it compares with them directly but
        /// needs a conversion against the double amounts of an ERP line.
        /// </summary>
        public decimal DiferenciaCantidades { get; set; }
        public DateTime FechaEntradaVigor { get; set; }
        public decimal ToleranciaEntregaPendiente { get; set; }
        public DateTime FechaInicioValidacion { get; set; }
        /// <summary>
        /// This list is not created up front, unlike the lists of the other classes here, so it is
        /// null until assigned and must be checked before it is iterated.
        /// </summary>
        public List<CLS_ConfigPlantillaInfo> Plantillas { get; set; }
    }

    public class CLS_ConfigPlantillaInfo
    {
        public int IdPlantilla { get; set; }
        /// <summary>
        /// Both bounds are plain ints set from outside; nothing in this class relates one to the
        /// other or to the ranges of other templates.
        /// </summary>
        public int DiasMinimo { get; set; }
        public int DiasMaximo { get; set; }
    }

    /// <summary>A reconciled ERP payment against the SAT (book PagosConciliados) with its invoices.</summary>
    public class CLS_PagoConciliado_Info
    {
        public int Id { get; set; }
        public string NoDocumentopago { get; set; }
        public string RFCEmpresa { get; set; }
        public string Clave { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
        public DateTime? FechaPago { get; set; }
        public string FormaPago { get; set; }
        public string Moneda { get; set; }
        public string TipoComprobante { get; set; }
        public decimal TipoCambio { get; set; }
        public decimal MontoPago { get; set; }
        public string SeriePago { get; set; }
        public string FolioPago { get; set; }
        public string UUIDPago { get; set; }
        public string RFCReceptorSAT { get; set; }
        public string RFCEmisorSAT { get; set; }
        public string NombreEmisorSAT { get; set; }
        public string UUIDPagoSAT { get; set; }
        public DateTime? FechaPagoSAT { get; set; }
        public DateTime? FechaFacturacionSAT { get; set; }
        public DateTime? FechaTimbradoSAT { get; set; }
        /// <summary>
        /// Starts as an empty string, while the other SAT text fields start null.
        /// </summary>
        public string MonedaSAT { get; set; } = string.Empty;
        public decimal MontoPagoSAT { get; set; }
        /// <summary>
        /// The payment has its own copies of these flags, and each invoice has its own too; nothing
        /// here derives the payment's flags from those of its invoices.
        /// </summary>
        public bool ExisteSAT { get; set; }
        public bool DatosCorrectos { get; set; }
        public bool ExisteEmpresa { get; set; }
        public bool Notificar { get; set; }
        public string CorreoProveedor { get; set; }
        /// <summary>
        /// A single string, unlike the list of template ranges in the settings.
        /// </summary>
        public string Plantillas { get; set; }
        public string Mensajes { get; set; }
        /// <summary>
        /// Created empty, so a payment with no matched invoices has an empty list rather than null.
        /// </summary>
        public List<CLS_FacturaConcliada_Info> Facturas { get; set; } = new List<CLS_FacturaConcliada_Info>();

        public class CLS_FacturaConcliada_Info
        {
            public int IdPagoERP { get; set; }
            public string SerieFactura { get; set; }
            public string FolioFactura { get; set; }
            public string UUIDFactura { get; set; }
            public string MonedaDR { get; set; }
            public decimal TipoCambioDR { get; set; }
            public string MetodoPago { get; set; }
            public string Parcialidad { get; set; }
            public string Departamento { get; set; }
            public string ReferenciaERP { get; set; }
            public DateTime? FechaRegistro { get; set; }
            public DateTime? FechaFacturacion { get; set; }
            public decimal ImporteFactura { get; set; }
            public decimal ImportePagado { get; set; }
            public decimal SaldoFactura { get; set; }
            public string Comentarios { get; set; }
            public string UUIDFacturaSAT { get; set; }
            public string MetodoPagoSAT { get; set; }
            public string MonedaDRSAT { get; set; }
            public decimal ImportePagadoSAT { get; set; }
            public decimal ImporteFacturaSAT { get; set; }
            /// <summary>
            /// Both differences are stored values; nothing here computes them from the ERP and SAT
            /// amounts beside them.
            /// </summary>
            public decimal DiferenciaFactura { get; set; }
            public decimal DiferenciaPago { get; set; }
            public bool ExisteSAT { get; set; }
            public bool DatosCorrectos { get; set; }
            public bool ExisteEmpresa { get; set; }
            public string Mensajes { get; set; }
            public string Errores { get; set; }
        }
    }

    /// <summary>A manual reconciliation of a payment receipt (book ConciliacionManualREP) with its invoices.</summary>
    public class CLS_ConciliacionManualREP_Info
    {
        public int Id { get; set; }
        public string NoDocumentoPago { get; set; }
        public string UUID { get; set; }
        public string Descripcion { get; set; }
        public string ErrorAnterior { get; set; }
        public string MensajeAnterior { get; set; }
        public string Accion { get; set; }
        /// <summary>
        /// Created empty so a reconciliation with no invoices can be iterated safely.
        /// </summary>
        public List<CLS_ConciliacionManualFacturasREP_Info> Detalles { get; set; } = new List<CLS_ConciliacionManualFacturasREP_Info>();
    }

    /// <summary>
    /// Has no key of its own or of its parent, so it is tied to its reconciliation only by sitting
    /// in that reconciliation's Detalles list.
    /// </summary>
    public class CLS_ConciliacionManualFacturasREP_Info
    {
        public string FacturaUUID { get; set; }
        public string Errores { get; set; }
        public string Mensajes { get; set; }
    }
}
