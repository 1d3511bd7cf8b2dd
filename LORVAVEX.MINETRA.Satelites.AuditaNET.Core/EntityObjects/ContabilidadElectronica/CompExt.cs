/*
 * XmlSerializer maps one CompExt element of the journal-entries XML, which carries a foreign
 * invoice number and a total as attributes kept as raw text.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "CompExt", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class CompExt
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

        /// <summary>
        /// Both values stay strings. A missing attribute leaves the property null, and a null
        /// property is left out when writing.
        /// </summary>
        [XmlAttribute(AttributeName = "NumFactExt")]
        public string NumFactExt { get; set; }

        [XmlAttribute(AttributeName = "MontoTotal")]
        public string MontoTotal { get; set; }
    }
}
