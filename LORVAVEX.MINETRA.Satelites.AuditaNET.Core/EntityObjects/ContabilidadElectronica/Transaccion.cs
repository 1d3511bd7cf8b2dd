/*
 * Maps one Transaccion element. Its attributes hold an account number and description, a concept,
 * and debit and credit amounts, and six lists hold child elements for linked documents and
 * payments. Each list is filled from repeated children of one element name, so a transaction may
 * carry any mix of them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "Transaccion", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class Transaccion
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string NumCta = "NumCta";
            /// <summary>
            /// The constant FeDesCtacha holds the text DesCta, which matches the DesCta attribute
            /// and property.
            /// </summary>
            public const string FeDesCtacha = "DesCta";
            public const string Concepto = "Concepto";
            public const string Debe = "Debe";
            public const string Haber = "Haber";
        }

        /// <summary>
        /// Each child list uses XmlElement without a wrapper, so the children appear directly under
        /// Transaccion and may come in any number.
        /// </summary>
        [XmlElement(ElementName = "CompNal", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<CompNal> CompNal { get; set; }

        [XmlElement(ElementName = "CompNalOtr", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<CompNalOtr> CompNalOtr { get; set; }

        [XmlElement(ElementName = "CompExt", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<CompExt> CompExt { get; set; }

        [XmlElement(ElementName = "Cheque", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<Cheque> Cheque { get; set; }

        [XmlElement(ElementName = "Transferencia", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<Transferencia> Transferencia { get; set; }

        [XmlElement(ElementName = "OtrMetodoPago", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<OtrMetodoPago> OtrMetodoPago { get; set; }

        [XmlAttribute(AttributeName = "NumCta")]
        public string NumCta { get; set; }

        [XmlAttribute(AttributeName = "DesCta")]
        public string DesCta { get; set; }

        [XmlAttribute(AttributeName = "Concepto")]
        public string Concepto { get; set; }

        /// <summary>
        /// Debe and Haber stay as raw text, so totals or balance checks need them parsed first.
        /// </summary>
        [XmlAttribute(AttributeName = "Debe")]
        public string Debe { get; set; }

        [XmlAttribute(AttributeName = "Haber")]
        public string Haber { get; set; }
    }
}
