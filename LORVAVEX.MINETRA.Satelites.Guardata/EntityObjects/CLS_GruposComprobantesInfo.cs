/*
 * Plain data row of three int ids, with FieldNames supplying each property's stored name.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>Membership of a receipt in a named group.</summary>
    public class CLS_GruposComprobantesInfo
    {
        public int Id { get; set; }
        public int gMaestraID { get; set; }
        public int idGrupo { get; set; }
        /// <summary>
        /// The getters are virtual instance members, so a subclass can rename any stored field; Id
        /// maps to "NUM_DOC".
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string gMaestraID { get { return "gMaestraID"; } }
            public virtual string idGrupo { get { return "idGrupo"; } }
        }
    }
}
