/*
 * XmlSerializer maps one Cheque element of a SAT journal-entries XML to and from this object,
 * binding each property to an attribute of the same name. The nested constants list column names
 * for storing the same values, with ID read from NUM_DOC.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "Cheque", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class Cheque
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string Num = "Num";
            public const string BanEmisNal = "BanEmisNal";
            public const string CtaOri = "CtaOri";
            public const string Fecha = "Fecha";
            public const string Benef = "Benef";
            public const string RFC = "RFC";
            public const string Monto = "Monto";
        } 

        [XmlAttribute(AttributeName = "Num")]
        public string Num { get; set; }

        [XmlAttribute(AttributeName = "BanEmisNal")]
        public string BanEmisNal { get; set; }

        [XmlAttribute(AttributeName = "CtaOri")]
        public string CtaOri { get; set; }

        [XmlAttribute(AttributeName = "Fecha")]
        public string Fecha { get; set; }

        [XmlAttribute(AttributeName = "Benef")]
        public string Benef { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        /// <summary>
        /// Every attribute, including the amount and the date, is kept as raw text. Each value
        /// passes through exactly as written in the XML, so the caller must parse it before any
        /// numeric or date use.
        /// </summary>
        [XmlAttribute(AttributeName = "Monto")]
        public string Monto { get; set; }
    }
}
