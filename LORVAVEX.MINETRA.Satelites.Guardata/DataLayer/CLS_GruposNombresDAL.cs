/*
 * Names the group-name book gGruposNombre and its columns; the connection defaults to the global
 * configuration and can be replaced by setting it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Book of receipt group names.</summary>
    public class CLS_GruposNombresDAL
    {
        private readonly CLS_GruposNombresInfo.FieldNames m_FieldName = new CLS_GruposNombresInfo.FieldNames();
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        /// <summary>
        /// The same name is the one CLS_GruposComprobantesDAL picks for its names book when its own
        /// book is not a SAT book.
        /// </summary>
        public virtual string BookName { get { return "gGruposNombre"; } }
        public virtual CLS_GruposNombresInfo.FieldNames FieldName { get { return m_FieldName; } }
    }
}
