/*
 * Holds one classification of receipts with its parent, name, description, print form, origin and
 * receipt type, and in FieldNames the column that stores each property.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A classification of receipts (book Agrupaciones).</summary>
    public class CLS_AgrupacionesInfo
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public bool IsDefault { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string PrintFormaName { get; set; }
        public string Origen { get; set; }
        public string TipoComprobante { get; set; }
        /// <summary>
        /// Each property maps to a column of the same name except Id, which maps to NUM_DOC; all
        /// names are virtual so a subclass can remap them.
        /// </summary>
        public class FieldNames
        {
            /// <summary>
            /// The book's record number serves as the key of the classification.
            /// </summary>
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Nombre { get { return "Nombre"; } }
            public virtual string Descripcion { get { return "Descripcion"; } }
            public virtual string PrintFormaName { get { return "PrintFormaName"; } }
            public virtual string ParentId { get { return "ParentId"; } }
            public virtual string Origen { get { return "Origen"; } }
            public virtual string TipoComprobante { get { return "TipoComprobante"; } }
            public virtual string IsDefault { get { return "IsDefault"; } }
        }
    }
}
