/*
 * Holds one row of a simpler RFC record than CLS_Articulo69BInfo, with a single message, a person
 * field and two dates in place of the separate text and date sets. Column names come from the
 * nested constants, with Id read from NUM_DOC. An enum lists the origins a record can come from.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69
{
    public class CLS_Articulo69Info
    {
        /// <summary>
        /// Members start at 1, so a default value of 0 matches no member. Origen below is a string,
        /// so its values are not bound to this enum by type.
        /// </summary>
        public enum TypeOrigen
        {
            AuditaNet = 1,
            Guardata = 2
        }
        public class FielNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string RazonSocial = "RazonSocial";
            public const string IsArticulo69 = "IsArticulo69";
            public const string Tipo = "Tipo";
            public const string Message = "Message";
            public const string Persona = "Persona";
            public const string FechaInicial = "FechaInicial";
            public const string FechaPublicacion = "FechaPublicacion";
            public const string FechaListaSAT = "FechaListaSAT";
            public const string FechaActualizacionLista = "FechaActualizacionLista";
            public const string FechaValidacionRFC = "FechaValidacionRFC";
            public const string EstatusInvestigacion = "EstatusInvestigacion";
            public const string Origen = "Origen";
        }
        public int Id { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
        public bool IsArticulo69 { get; set; }
        public string Tipo { get; set; }
        public string Message { get; set; }
        public string Persona { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaPublicacion { get; set; }
        public DateTime FechaListaSAT { get; set; }
        public DateTime FechaActualizacionLista { get; set; }
        public DateTime FechaValidacionRFC { get; set; }
        public string EstatusInvestigacion { get; set; }
        public string Origen { get; set; }
    }
}
