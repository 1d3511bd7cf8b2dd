/*
 * Plain data row for one related UUID that repeats the master UUID and the relation type as text
 * beside the int links IdTipo and IdOperacion, so each row can be read on its own.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A UUID a CFDI declares as related.</summary>
    public class CLS_UUIDRelacionadoCFDI_Info
    {
        public int Id { get; set; }
        public int IdTipo { get; set; }
        public int IdOperacion { get; set; }
        public string TipoRelacion { get; set; }
        public string UUIDMaestra { get; set; }
        public string UUIDRelacionado { get; set; }
        /// <summary>
        /// FieldNames covers all six properties; Id is stored as "NUM_DOC" and the rest under their
        /// own names.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string IdTipo { get { return "IdTipo"; } }
            public virtual string TipoRelacion { get { return "TipoRelacion"; } }
            public virtual string UUIDMaestra { get { return "UUIDMaestra"; } }
            public virtual string IdOperacion { get { return "IdOperacion"; } }
            public virtual string UUIDRelacionado { get { return "UUIDRelacionado"; } }
        }
    }
}
