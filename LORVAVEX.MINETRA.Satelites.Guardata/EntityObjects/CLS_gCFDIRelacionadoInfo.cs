/*
 * Plain data row pairing a receipt's UUID with one related UUID and the relation type as text,
 * plus the int link IdgMaestra; FieldNames gives their stored names.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A CFDI related to another (CfdiRelacionados).</summary>
    public class CLS_gCFDIRelacionadoInfo
    {
        public int Id { get; set; }
        public int IdgMaestra { get; set; }
        public string UUID { get; set; }
        public string TipoRelacion { get; set; }
        public string UUIDRelacionado { get; set; }
        /// <summary>
        /// Every name equals its property except Id, which is stored as "NUM_DOC", the same mapping
        /// as the other rows in this folder.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string IdgMaestra { get { return "IdgMaestra"; } }
            public virtual string UUID { get { return "UUID"; } }
            public virtual string TipoRelacion { get { return "TipoRelacion"; } }
            public virtual string UUIDRelacionado { get { return "UUIDRelacionado"; } }
        }
    }
}
