/*
 * Forms the root of a SAT journal-entries XML document. It holds header attributes such as RFC,
 * month, year, request type and signature data, with the Poliza list beneath them. Deserializing
 * with XmlSerializer fills this object from the top down, through Poliza, Transaccion and the
 * payment and document classes. The nested constants give column names for the header, with ID
 * read from NUM_DOC.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica
{
    [XmlRoot(ElementName = "Polizas", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
    public class Polizas
    {
        public class FieldName
        {
            public const string ID = "NUM_DOC";
            public const string Version = "Version";
            public const string RFC = "RFC";
            public const string Mes = "Mes";
            public const string Anio = "Anio";
            public const string TipoSolicitud = "TipoSolicitud";
            public const string NumOrden = "NumOrden";
            public const string NumTramite = "NumTramite";
            public const string Sello = "Sello";
            public const string noCertificado = "noCertificado";
            public const string Certificado = "Certificado";
        }


        /// <summary>
        /// Poliza entries sit directly under the root with no wrapper element, and each repeated
        /// element becomes one list item.
        /// </summary>
        [XmlElement(ElementName = "Poliza", Namespace = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/PolizasPeriodo")]
        public List<Poliza> Poliza { get; set; }

        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }

        /// <summary>
        /// Attributes placed in the xmlns namespace are written as prefix declarations. PLZ and Xsi
        /// therefore carry the namespace URIs bound to those prefixes rather than data.
        /// </summary>
        [XmlAttribute(AttributeName = "PLZ", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string PLZ { get; set; }

        /// <summary>
        /// SchemaLocation is bound to the XML Schema instance namespace, so it reads and writes the
        /// xsi:schemaLocation attribute.
        /// </summary>
        [XmlAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string SchemaLocation { get; set; }

        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }

        [XmlAttribute(AttributeName = "RFC")]
        public string RFC { get; set; }

        [XmlAttribute(AttributeName = "Mes")]
        public string Mes { get; set; }

        [XmlAttribute(AttributeName = "Anio")]
        public string Anio { get; set; }

        [XmlAttribute(AttributeName = "TipoSolicitud")]
        public string TipoSolicitud { get; set; }

        [XmlAttribute(AttributeName = "NumOrden")]
        public string NumOrden { get; set; }

        [XmlAttribute(AttributeName = "NumTramite")]
        public string NumTramite { get; set; }

        [XmlAttribute(AttributeName = "Sello")]
        public string Sello { get; set; }

        [XmlAttribute(AttributeName = "noCertificado")]
        public string NoCertificado { get; set; }

        [XmlAttribute(AttributeName = "Certificado")]
        public string Certificado { get; set; }

        [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }
    }
}
