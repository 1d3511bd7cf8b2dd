/*
 * Names the book of related CFDI UUIDs and its columns. A connection string given to the
 * constructor replaces the one from the global configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Book of the related UUIDs of CFDI.</summary>
    public class CLS_UUIDRelacionadoCFDI_DAL
    {
        private readonly CLS_UUIDRelacionadoCFDI_Info.FieldNames m_FieldName = new CLS_UUIDRelacionadoCFDI_Info.FieldNames();
        /// <summary>
        /// The property initializer runs before the constructor body, so an empty or omitted
        /// argument keeps the configured connection and a non-empty one replaces it.
        /// </summary>
        public CLS_UUIDRelacionadoCFDI_DAL(string ConnectionString = "") { if (!string.IsNullOrEmpty(ConnectionString)) this.ConnectionString = ConnectionString; }
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "UUIDRelacionadoCFDI"; } }
        public virtual CLS_UUIDRelacionadoCFDI_Info.FieldNames FieldName { get { return m_FieldName; } }
    }
}
