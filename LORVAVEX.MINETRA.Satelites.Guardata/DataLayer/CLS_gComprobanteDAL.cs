/*
 * Names the CFDI header book (gComprobanteENC) and detail book (gComprobanteDET) and holds one
 * shared field-name object for each. A virtual hook returns the script of a report procedure,
 * empty for these base books.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Books of CFDI headers and concepts.</summary>
    public class CLS_gComprobanteDAL
    {
        private readonly CLS_gComprobanteInfo.FieldNames m_FieldName = new CLS_gComprobanteInfo.FieldNames();
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual CLS_gComprobanteInfo.FieldNames FieldName { get { return m_FieldName; } }
        private readonly CLS_gComprobanteDetalleInfo.FieldNames m_DetalleFieldName = new CLS_gComprobanteDetalleInfo.FieldNames();
        /// <summary>
        /// Both book names are typed object although they return strings, so an override must keep
        /// the object type and callers must convert before using them as text.
        /// </summary>
        public virtual object BookDetailName { get { return "gComprobanteDET"; } }
        public virtual object BookName { get { return "gComprobanteENC"; } }
        public virtual CLS_gComprobanteDetalleInfo.FieldNames DetalleFieldName { get { return m_DetalleFieldName; } }
        /// <summary>Script of the report procedure; the base book needs none.</summary>
        public virtual string GetStoredProcedureScript() { return string.Empty; }
    }
}
