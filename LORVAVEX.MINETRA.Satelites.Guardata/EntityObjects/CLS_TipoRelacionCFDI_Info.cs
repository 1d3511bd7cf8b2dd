/*
 * Plain data row for the relation type one receipt declares, with the int link IdOperacion and the
 * master UUID as text.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>Relation type (CfdiRelacionados/TipoRelacion) of a CFDI.</summary>
    public class CLS_TipoRelacionCFDI_Info
    {
        public int Id { get; set; }
        public int IdOperacion { get; set; }
        public string Tipo { get; set; }
        public string UUIDMaestra { get; set; }
        /// <summary>
        /// FieldNames names all four properties, Id as "NUM_DOC" and the rest as themselves; its
        /// order differs from the properties but has no effect on the values.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Tipo { get { return "Tipo"; } }
            public virtual string UUIDMaestra { get { return "UUIDMaestra"; } }
            public virtual string IdOperacion { get { return "IdOperacion"; } }
        }
    }
}
