/*
 * Looks up one certificate row of the Certificados book by a caller-supplied condition and copies
 * its columns onto a CLS_CertificadoInfo by matching property names. It returns null when the book
 * has no table or no row matches.
 */
using System;
using System.Collections;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>The CSD certificates of the company (book Certificados, one column per CLS_CertificadoInfo member).</summary>
    public class CLS_CertificadoBAL
    {
        public const string m_BookName = "Certificados";
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;

        /// <summary>The active certificate valid on the date, null when there is none.</summary>
        public CLS_CertificadoInfo GetCertificadoActivo(DateTime Fecha) { return Get("Active = 1 AND ValidFrom <= @P AND ValidTo >= @P ORDER BY ValidTo DESC", Fecha); }

        public CLS_CertificadoInfo GetCertificado(int Id) { return Get("NUM_DOC = @P", Id); }

        private CLS_CertificadoInfo Get(string where, object value)
        {
            string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(m_BookName);
            if (string.IsNullOrEmpty(table)) return null;
            // The condition is appended after NUM_DOC > 0, so any ORDER BY in it ends the query.
            // In the active lookup, ValidTo DESC makes TOP 1 pick the certificate that expires
            // last, and the single @P value fills both date comparisons.
            DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT TOP 1 * FROM [{0}] WHERE NUM_DOC > 0 AND {1}", table, where), new Hashtable { { "@P", value } }, ConnectionString, 0);
            if (dt.Rows.Count == 0) return null;
            DataRow r = dt.Rows[0];
            var info = new CLS_CertificadoInfo { Id = Convert.ToInt32(r["NUM_DOC"]) };
            // A property other than Id is set only when a column of the same name exists; a
            // database null leaves it at its default.
            foreach (var p in typeof(CLS_CertificadoInfo).GetProperties())
                if (p.Name != "Id" && dt.Columns.Contains(p.Name) && r[p.Name] != DBNull.Value) p.SetValue(info, Convert.ChangeType(r[p.Name], p.PropertyType));
            return info;
        }
    }
}
