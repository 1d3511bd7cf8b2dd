/*
 * Records one status change for an RFC: the new status, comments, type, time of change and origin.
 * Rows are mapped through the nested column names, with Id read from NUM_DOC. The change time is a
 * non-nullable DateTime, so an unset value is DateTime.MinValue.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69
{
    public class CLS_HistorialEstatusInvestigacionArticulo69Info
    {
        public class FielNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string Estatus = "Estatus";
            public const string Comentarios = "Comentarios";
            public const string Tipo = "Tipo";
            public const string FechaModificacionEstatus = "FechaModificacionEstatus";
            public const string Origen = "Origen";
        }
        public int Id { get; set; }
        public string RFC { get; set; }
        public string Estatus { get; set; }
        public string Comentarios { get; set; }
        public string Tipo { get; set; }
        public DateTime FechaModificacionEstatus { get; set; }
        public string Origen { get; set; }
    }
}
