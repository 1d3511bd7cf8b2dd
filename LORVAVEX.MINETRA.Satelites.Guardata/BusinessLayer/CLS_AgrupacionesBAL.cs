/*
 * Read resolves the book's header table through CLS_MAESTRA and selects its rows with NUM_DOC
 * above zero, optionally only those with one Id. It maps each row to a CLS_AgrupacionesInfo
 * through the column names in FieldName. Both GetEntityObjects overloads go through Read, and the
 * Id overload filters the list again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the classifications of receipts (book Agrupaciones).</summary>
    public class CLS_AgrupacionesBAL
    {
        private readonly CLS_AgrupacionesInfo.FieldNames m_FieldName = new CLS_AgrupacionesInfo.FieldNames();
        /// <summary>
        /// Defaults to the global system connection, or null when CONFIG is null.
        /// </summary>
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "Agrupaciones"; } }
        public virtual CLS_AgrupacionesInfo.FieldNames FieldName { get { return m_FieldName; } }

        /// <summary>All classifications, null when the book is not installed.</summary>
        public virtual List<CLS_AgrupacionesInfo> GetEntityObjects() { return Read(null); }

        /// <summary>The classification with the id, null when there is none.</summary>
        public virtual CLS_AgrupacionesInfo GetEntityObjects(int Id) { return Read(Id)?.Find(x => x.Id == Id); }

        private List<CLS_AgrupacionesInfo> Read(int? Id)
        {
            string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
            // No table for the book gives null, which callers must tell apart from the empty list
            // returned when there are no rows.
            if (string.IsNullOrEmpty(table)) return null;
            var f = FieldName;
            var list = new List<CLS_AgrupacionesInfo>();
            // With header table T and Id 7 the query is SELECT * FROM [T] WHERE NUM_DOC > 0 AND
            // [<Id column>] = 7.
            string sql = string.Format("SELECT * FROM [{0}] WHERE NUM_DOC > 0", table) + (Id.HasValue ? string.Format(" AND [{0}] = {1}", f.Id, Id.Value) : "");
            // DBNull in ParentId gives 0 and in IsDefault gives false; text columns turn DBNull
            // into an empty string through Convert.ToString.
            foreach (DataRow r in SqlHelper.ExecuteDatatable(sql, ConnectionString).Rows)
                list.Add(new CLS_AgrupacionesInfo
                {
                    Id = Convert.ToInt32(r[f.Id]), Nombre = Convert.ToString(r[f.Nombre]), Descripcion = Convert.ToString(r[f.Descripcion]),
                    PrintFormaName = Convert.ToString(r[f.PrintFormaName]), ParentId = r[f.ParentId] == DBNull.Value ? 0 : Convert.ToInt32(r[f.ParentId]),
                    Origen = Convert.ToString(r[f.Origen]), TipoComprobante = Convert.ToString(r[f.TipoComprobante]),
                    IsDefault = r[f.IsDefault] != DBNull.Value && Convert.ToBoolean(r[f.IsDefault]),
                });
            return list;
        }
    }
}
