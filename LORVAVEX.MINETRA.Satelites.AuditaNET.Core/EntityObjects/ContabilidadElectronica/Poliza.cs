/*
 * Maps one Poliza element of the journal-entries XML: a unique id, a date and a concept as
 * attributes, and its Transaccion children as a list. Polizas contains these and each contains
 * Transaccion items, forming the nesting XmlSerializer reads and writes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "Poliza", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class Poliza
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string NumUnIdenPol = "NumUnIdenPol";
            public const string Fecha = "Fecha";
            public const string Concepto = "Concepto";
        }
        
        /// <summary>
        /// Because XmlElement is applied to a list, each Transaccion appears directly under Poliza
        /// with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "Transaccion", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<Transaccion> Transaccion { get; set; }

        [XmlAttribute(AttributeName = "NumUnIdenPol")]
        public string NumUnIdenPol { get; set; }

        [XmlAttribute(AttributeName = "Fecha")]
        public string Fecha { get; set; }

        [XmlAttribute(AttributeName = "Concepto")]
        public string Concepto { get; set; }
    }
}
