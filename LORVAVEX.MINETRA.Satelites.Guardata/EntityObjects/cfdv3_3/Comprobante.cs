/*
 * Maps a version 3.3 receipt onto typed classes with the same load path as the 3.2 classes:
 * LoadFromFile or Deserialize(string) opens an XmlReader and the private Deserialize runs a new
 * XmlSerializer over it. Several members start as empty objects or lists, namely CfdiRelacionados,
 * Impuestos and each concept's Impuestos with its tax lists, because the serializer creates each
 * object through its parameterless constructor and only fills what the XML contains. Emisor,
 * Receptor, Conceptos, InformacionAduanera and Complemento have no initializer and stay null when
 * absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3
{
    /// <summary>CFDI 3.3 (http://www.sat.gob.mx/cfd/3), the members the import reads.</summary>
    [XmlRoot(Namespace = Ns, IsNullable = false)]
    [XmlType(Namespace = Ns)]
    public class Comprobante
    {
        /// <summary>
        /// Same value as the 3.2 class, so a file of either version loads under either class; this
        /// one reads only capitalized attributes such as Version and Fecha, and a 3.2 file leaves
        /// them unset instead of failing.
        /// </summary>
        public const string Ns = "http://www.sat.gob.mx/cfd/3";
        /// <summary>Always present (empty when the CFDI relates none): the readers use it unchecked.</summary>
        public ComprobanteCfdiRelacionados CfdiRelacionados { get; set; } = new ComprobanteCfdiRelacionados();
        public ComprobanteEmisor Emisor { get; set; }
        public ComprobanteReceptor Receptor { get; set; }
        [XmlArrayItem("Concepto")] public List<ComprobanteConcepto> Conceptos { get; set; }
        /// <summary>
        /// Starts as an empty instance whose two lists already exist, so a receipt without header
        /// taxes yields zero totals and empty lists rather than null.
        /// </summary>
        public ComprobanteImpuestos Impuestos { get; set; } = new ComprobanteImpuestos();
        public ComprobanteComplemento Complemento { get; set; }
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Serie { get; set; }
        [XmlAttribute] public string Folio { get; set; }
        [XmlAttribute] public System.DateTime Fecha { get; set; }
        [XmlAttribute] public string Sello { get; set; }
        [XmlAttribute] public string FormaPago { get; set; }
        [XmlAttribute] public string NoCertificado { get; set; }
        [XmlAttribute] public string Certificado { get; set; }
        [XmlAttribute] public string CondicionesDePago { get; set; }
        [XmlAttribute] public decimal SubTotal { get; set; }
        [XmlAttribute] public decimal Descuento { get; set; }
        [XmlAttribute] public string Moneda { get; set; }
        /// <summary>
        /// TipoCambio is a decimal here, so text that is not a valid xs:decimal throws during
        /// deserialization, and an absent attribute reads 0.
        /// </summary>
        [XmlAttribute] public decimal TipoCambio { get; set; }
        [XmlAttribute] public decimal Total { get; set; }
        [XmlAttribute] public string TipoDeComprobante { get; set; }
        [XmlAttribute] public string MetodoPago { get; set; }
        [XmlAttribute] public string LugarExpedicion { get; set; }
        [XmlAttribute] public string Confirmacion { get; set; }

        public static Comprobante LoadFromFile(string fileName)
        {
            using (var reader = XmlReader.Create(fileName)) return Deserialize(reader);
        }

        public static Comprobante Deserialize(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml))) return Deserialize(reader);
        }

        /// <summary>
        /// A new serializer per call; reader errors and a wrong root element come out as
        /// InvalidOperationException.
        /// </summary>
        private static Comprobante Deserialize(XmlReader reader) { return (Comprobante)new XmlSerializer(typeof(Comprobante)).Deserialize(reader); }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteCfdiRelacionados
    {
        /// <summary>
        /// CfdiRelacionado elements repeat directly under CfdiRelacionados and each becomes an
        /// entry, so one TipoRelacion covers every UUID listed; three children give three entries
        /// sharing that relation type.
        /// </summary>
        [XmlElement("CfdiRelacionado")] public List<ComprobanteCfdiRelacionadosCfdiRelacionado> CfdiRelacionado { get; set; } = new List<ComprobanteCfdiRelacionadosCfdiRelacionado>();
        [XmlAttribute] public string TipoRelacion { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteCfdiRelacionadosCfdiRelacionado { [XmlAttribute] public string UUID { get; set; } }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteEmisor
    {
        [XmlAttribute] public string Rfc { get; set; }
        [XmlAttribute] public string Nombre { get; set; }
        [XmlAttribute] public string RegimenFiscal { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteReceptor
    {
        [XmlAttribute] public string Rfc { get; set; }
        [XmlAttribute] public string Nombre { get; set; }
        [XmlAttribute] public string ResidenciaFiscal { get; set; }
        [XmlAttribute] public string NumRegIdTrib { get; set; }
        [XmlAttribute] public string UsoCFDI { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteConcepto
    {
        /// <summary>
        /// Each concept's Impuestos exists even when the concept has no tax element, so its
        /// Traslados and Retenciones can be iterated without a null check.
        /// </summary>
        public ComprobanteConceptoImpuestos Impuestos { get; set; } = new ComprobanteConceptoImpuestos();
        /// <summary>
        /// InformacionAduanera repeats with no wrapper and has no initializer, so a concept without
        /// customs data leaves it null.
        /// </summary>
        [XmlElement("InformacionAduanera")] public List<ComprobanteConceptoInformacionAduanera> InformacionAduanera { get; set; }
        [XmlAttribute] public string ClaveProdServ { get; set; }
        [XmlAttribute] public string NoIdentificacion { get; set; }
        /// <summary>
        /// Cantidad, ValorUnitario, Importe and Descuento parse as decimals; Descuento reads 0 when
        /// the concept omits it.
        /// </summary>
        [XmlAttribute] public decimal Cantidad { get; set; }
        [XmlAttribute] public string ClaveUnidad { get; set; }
        [XmlAttribute] public string Unidad { get; set; }
        [XmlAttribute] public string Descripcion { get; set; }
        [XmlAttribute] public decimal ValorUnitario { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
        [XmlAttribute] public decimal Descuento { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteConceptoInformacionAduanera { [XmlAttribute] public string NumeroPedimento { get; set; } }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteConceptoImpuestos
    {
        /// <summary>
        /// Wrapped lists: a Traslados element with Traslado children fills the first and a
        /// Retenciones element with Retencion children the second; without the wrapper each stays
        /// empty.
        /// </summary>
        [XmlArrayItem("Traslado")] public List<ComprobanteConceptoImpuestosTraslado> Traslados { get; set; } = new List<ComprobanteConceptoImpuestosTraslado>();
        [XmlArrayItem("Retencion")] public List<ComprobanteConceptoImpuestosRetencion> Retenciones { get; set; } = new List<ComprobanteConceptoImpuestosRetencion>();
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteConceptoImpuestosTraslado
    {
        [XmlAttribute] public decimal Base { get; set; }
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    /// <summary>
    /// Inherits every attribute of the transfer line, Base and TipoFactor included, so both kinds
    /// of concept tax line read the same five attributes.
    /// </summary>
    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteConceptoImpuestosRetencion : ComprobanteConceptoImpuestosTraslado { }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteImpuestos
    {
        [XmlArrayItem("Retencion")] public List<ComprobanteImpuestosRetencion> Retenciones { get; set; } = new List<ComprobanteImpuestosRetencion>();
        [XmlArrayItem("Traslado")] public List<ComprobanteImpuestosTraslado> Traslados { get; set; } = new List<ComprobanteImpuestosTraslado>();
        /// <summary>
        /// Totals read 0 when the attribute is absent, so a missing total and a real zero look the
        /// same.
        /// </summary>
        [XmlAttribute] public decimal TotalImpuestosRetenidos { get; set; }
        [XmlAttribute] public decimal TotalImpuestosTrasladados { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteImpuestosRetencion
    {
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteImpuestosTraslado
    {
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        /// <summary>
        /// TasaOCuota is parsed as a decimal, so "0.160000" becomes 0.160000m, which compares equal
        /// to 0.16m although it keeps its six decimal places.
        /// </summary>
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    [XmlType(Namespace = Comprobante.Ns)]
    public class ComprobanteComplemento
    {
        /// <summary>
        /// Complement nodes of any kind are kept raw as XmlElement entries; with no Complemento
        /// element the property stays null, because it has no initializer.
        /// </summary>
        [XmlAnyElement] public List<XmlElement> Any { get; set; }
    }
}
