/*
 * Describes the two XML documents of electronic accounting as types for XmlSerializer; each outer
 * class only groups a root type with the type of its account lines. On the root types the plain
 * properties become XML attributes, and each Ctas list becomes repeated Ctas elements placed
 * directly under the root, with no wrapping element. Id and XMLSAT are marked XmlIgnore, so they
 * are neither written nor read and are only ever set by code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    /// <summary>Trial balance XML of the SAT's electronic accounting, version 1.3.</summary>
    public class CLS_BalanzaComprobacion_v1_3
    {
        /// <summary>
        /// XmlSerializer applies this namespace to the root and, by default, to child elements too,
        /// so deserializing a document whose root is in another namespace throws instead of
        /// returning a partial object.
        /// </summary>
        [XmlRoot(ElementName = "Balanza", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/BalanzaComprobacion")]
        public class Balanza
        {
            [XmlIgnore] public int Id { get; set; }
            /// <summary>
            /// A new instance serializes as version 1.3; a read document without the attribute also
            /// keeps 1.3.
            /// </summary>
            [XmlAttribute] public string Version { get; set; } = "1.3";
            [XmlAttribute] public string RFC { get; set; }
            /// <summary>
            /// Mes is kept as text, so a month such as "01" keeps its leading zero, while Anio is
            /// parsed as an int and a non-numeric year makes deserialization throw.
            /// </summary>
            [XmlAttribute] public string Mes { get; set; }
            [XmlAttribute] public int Anio { get; set; }
            [XmlAttribute] public string TipoEnvio { get; set; }
            [XmlAttribute] public string Sello { get; set; }
            [XmlAttribute] public string noCertificado { get; set; }
            [XmlAttribute] public string Certificado { get; set; }
            [XmlIgnore] public string XMLSAT { get; set; }
            /// <summary>
            /// The list is created up front, so a document with no Ctas elements gives an empty
            /// list rather than null.
            /// </summary>
            [XmlElement("Ctas")] public List<BalanzaCtas> Ctas { get; set; } = new List<BalanzaCtas>();
        }

        public class BalanzaCtas
        {
            [XmlAttribute] public string NumCta { get; set; }
            /// <summary>
            /// Amounts are decimal and are read and written in XML's invariant format, with a dot
            /// as decimal separator whatever the machine's culture.
            /// </summary>
            [XmlAttribute] public decimal SaldoIni { get; set; }
            [XmlAttribute] public decimal Debe { get; set; }
            [XmlAttribute] public decimal Haber { get; set; }
            [XmlAttribute] public decimal SaldoFin { get; set; }
        }
    }

    /// <summary>Chart of accounts XML of the SAT's electronic accounting, version 1.3.</summary>
    public class CLS_CatalogoCuentas_v1_3_Info
    {
        [XmlRoot(ElementName = "Catalogo", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/CatalogoCuentas")]
        public class Catalogo
        {
            [XmlIgnore] public int Id { get; set; }
            [XmlAttribute] public string Version { get; set; } = "1.3";
            [XmlAttribute] public string RFC { get; set; }
            [XmlAttribute] public string Mes { get; set; }
            [XmlAttribute] public int Anio { get; set; }
            [XmlAttribute] public string Sello { get; set; }
            [XmlAttribute] public string noCertificado { get; set; }
            [XmlAttribute] public string Certificado { get; set; }
            [XmlIgnore] public string XMLSAT { get; set; }
            /// <summary>
            /// Created empty for the same reason as the trial balance list: no accounts gives an
            /// empty list, not null.
            /// </summary>
            [XmlElement("Ctas")] public List<CatalogoCtas> Ctas { get; set; } = new List<CatalogoCtas>();
        }

        public class CatalogoCtas
        {
            [XmlAttribute] public string CodAgrup { get; set; }
            [XmlAttribute] public string NumCta { get; set; }
            [XmlAttribute] public string Desc { get; set; }
            [XmlAttribute] public string SubCtaDe { get; set; }
            /// <summary>
            /// Nivel is an int, so a non-numeric level in the document makes deserialization throw.
            /// </summary>
            [XmlAttribute] public int Nivel { get; set; }
            [XmlAttribute] public string Natur { get; set; }
        }
    }
}
