/*
 * Names the related-CFDI book gCFDIRelacionado and its columns. Its connection is taken from the
 * global configuration and can be replaced through the setter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Book of related CFDI.</summary>
    public class CLS_gCFDIRelacionadoDAL
    {
        private readonly CLS_gCFDIRelacionadoInfo.FieldNames m_FieldName = new CLS_gCFDIRelacionadoInfo.FieldNames();
        /// <summary>
        /// Stays null when no global configuration is loaded at creation.
        /// </summary>
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "gCFDIRelacionado"; } }
        public virtual CLS_gCFDIRelacionadoInfo.FieldNames FieldName { get { return m_FieldName; } }
    }
}
