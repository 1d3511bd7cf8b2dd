/*
 * Reads every row with NUM_DOC above zero from the CompCon book into RFC and company-name pairs,
 * after resolving the header table name through CLS_MAESTRA.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Companies consolidated with the project's (book CompCon: RFC, RazonSocial).</summary>
    public class CLS_ComConBAL
    {
        public const string m_BookName = "CompCon";
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;

        /// <summary>All of them; empty when the book is not installed.</summary>
        public List<CLS_CompConInfo> GetEntityObjects()
        {
            var list = new List<CLS_CompConInfo>();
            string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(m_BookName);
            if (string.IsNullOrEmpty(table)) return list;
            foreach (DataRow r in SqlHelper.ExecuteDatatable(string.Format("SELECT NUM_DOC, RFC, RazonSocial FROM [{0}] WHERE NUM_DOC > 0", table), ConnectionString).Rows)
                list.Add(new CLS_CompConInfo { Id = Convert.ToInt32(r["NUM_DOC"]), RFC = Convert.ToString(r["RFC"]), RazonSocial = Convert.ToString(r["RazonSocial"]) });
            return list;
        }
    }
}
