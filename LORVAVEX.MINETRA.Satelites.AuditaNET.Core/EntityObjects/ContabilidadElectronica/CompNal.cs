/*
 * XmlSerializer maps one CompNal element, which ties a transaction to a document through a UUID,
 * an RFC and a total. The nested constants give matching column names, with ID read from NUM_DOC.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "CompNal", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class CompNal
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string UUID_CFDI = "UUID_CFDI";
            public const string RFC = "RFC";
            public const string MontoTotal = "MontoTotal";
        } 

        [XmlAttribute(AttributeName = "UUID_CFDI")]
        public string UUID_CFDI { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        /// <summary>
        /// MontoTotal is raw text, not a number, so it must be parsed before arithmetic.
        /// </summary>
        [XmlAttribute(AttributeName = "MontoTotal")]
        public string MontoTotal { get; set; }
    }
}
