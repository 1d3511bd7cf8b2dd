/*
 * Holds a per-day record with a Dia date, a Bloqueado flag, a Mensaje text and a TotalDescargados
 * count, with FieldNames naming each column.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    public class CLS_BloqueoDescargas_Info
    {
        public int ID { get; set; }
        public DateTime Dia { get; set; }
        public bool Bloqueado { get; set; }
        public string Mensaje { get; set; }
        public int TotalDescargados { get; set; }

        public class FieldNames
        {
            /// <summary>
            /// ID reads the NUM_DOC column, not one named ID.
            /// </summary>
            public const string ID = "NUM_DOC";
            public const string Dia = "Dia";
            public const string Bloqueado = "Bloqueado";
            public const string Mensaje = "Mensaje";
            public const string TotalDescargados = "TotalDescargados";
        }
    }
}
