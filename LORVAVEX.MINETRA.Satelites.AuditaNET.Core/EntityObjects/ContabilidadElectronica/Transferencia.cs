/*
 * XmlSerializer reads and writes one Transferencia element, a bank transfer made up of origin
 * bank, destination account and bank, date, beneficiary, RFC and amount, each a raw-text
 * attribute. The nested constants give column names, with ID read from NUM_DOC.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "Transferencia", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class Transferencia
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string BancoOriNal = "BancoOriNal";
            public const string CtaDest = "CtaDest";
            public const string BancoDestNal = "BancoDestNal";
            public const string Benef = "Benef";
            public const string RFC = "RFC";
            public const string Monto = "Monto";
        } 

        [XmlAttribute(AttributeName = "BancoOriNal")]
        public string BancoOriNal { get; set; }

        [XmlAttribute(AttributeName = "CtaDest")]
        public string CtaDest { get; set; }

        [XmlAttribute(AttributeName = "BancoDestNal")]
        public string BancoDestNal { get; set; }

        [XmlAttribute(AttributeName = "Fecha")]
        public string Fecha { get; set; }

        [XmlAttribute(AttributeName = "Benef")]
        public string Benef { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        /// <summary>
        /// Monto is text, so a value such as 1500.00 keeps its written form, trailing zeros
        /// included, until parsed.
        /// </summary>
        [XmlAttribute(AttributeName = "Monto")]
        public string Monto { get; set; }
    }
}
