/*
 * XmlSerializer maps one CompNalOtr element, a document reference identified by CFD_CBB_NumFol
 * instead of a UUID, with RFC and total as raw-text attributes. The nested constants give column
 * names, with ID read from NUM_DOC.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "CompNalOtr", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class CompNalOtr
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string CFD_CBB_NumFol = "CFD_CBB_NumFol";
            public const string RFC = "RFC";
            public const string MontoTotal = "MontoTotal";
        } 
        [XmlAttribute(AttributeName = "CFD_CBB_NumFol")]
        public string CFD_CBB_NumFol { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        [XmlAttribute(AttributeName = "MontoTotal")]
        public string MontoTotal { get; set; }
    }
}
