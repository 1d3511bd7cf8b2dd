/*
 * Plain data row for a group's int id, name and description, with FieldNames supplying their
 * stored names.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A named group of receipts.</summary>
    public class CLS_GruposNombresInfo
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Id is stored as "NUM_DOC"; the other two names equal their properties.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Nombre { get { return "Nombre"; } }
            public virtual string Descripcion { get { return "Descripcion"; } }
        }
    }
}
