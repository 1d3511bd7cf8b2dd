/*
 * XmlSerializer maps one OtrMetodoPago element: a method code, date, beneficiary, RFC and amount,
 * each a raw-text attribute. The nested constants give column names, with ID read from NUM_DOC.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "OtrMetodoPago", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class OtrMetodoPago
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string MetPagoPol = "MetPagoPol";
            public const string Fecha = "Fecha";
            public const string Benef = "Benef";
            public const string RFC = "RFC";
            public const string Monto = "Monto";
        } 

        /// <summary>
        /// MetPagoPol holds the method code as written in the XML, and nothing here checks it
        /// against a catalog.
        /// </summary>
        [XmlAttribute(AttributeName = "MetPagoPol")]
        public string MetPagoPol { get; set; }

        [XmlAttribute(AttributeName = "Fecha")]
        public string Fecha { get; set; }

        [XmlAttribute(AttributeName = "Benef")]
        public string Benef { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        [XmlAttribute(AttributeName = "Monto")]
        public string Monto { get; set; }
    }
}
