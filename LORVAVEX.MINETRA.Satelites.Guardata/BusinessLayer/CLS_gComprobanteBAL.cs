/*
 * Loads a CFDI header from the gComprobante book by its master record id. It resolves the header
 * table through CLS_MAESTRA, uses the DAL's field names and converts each column tolerantly.
 */
using System;
using System.Collections;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the gComprobante books (CFDI headers and concepts).</summary>
    public class CLS_gComprobanteBAL
    {
        public CLS_gComprobanteDAL gComprobanteDAL { get; set; } = new CLS_gComprobanteDAL();

        /// <summary>The header of the master record IdgMaestra (concepts not loaded), null when there is none.</summary>
        public virtual CLS_gComprobanteInfo GetEntityObject(int IdgMaestra)
        {
            var f = gComprobanteDAL.FieldName;
            string table = new CLS_MAESTRA { ConnectionString = gComprobanteDAL.ConnectionString }.GetHeaderTableName(gComprobanteDAL.BookName.ToString());
            if (string.IsNullOrEmpty(table)) return null;
            // Rows with NUM_DOC of zero or below are excluded, and only the first row returned is
            // used.
            DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM [{0}] WHERE NUM_DOC > 0 AND [{1}] = @Id", table, f.IdgMaestra), new Hashtable { { "@Id", IdgMaestra } }, gComprobanteDAL.ConnectionString, 0);
            if (dt.Rows.Count == 0) return null;
            DataRow r = dt.Rows[0];
            // A column missing from the table gives null, while a database null gives an empty
            // string through Convert.ToString.
            Func<string, string> s = c => dt.Columns.Contains(c) ? Convert.ToString(r[c]) : null;
            // Amounts default to 0 both for a missing column and for a database null.
            Func<string, double> d = c => dt.Columns.Contains(c) && r[c] != DBNull.Value ? Convert.ToDouble(r[c]) : 0;
            var info = new CLS_gComprobanteInfo
            {
                Id = Convert.ToInt32(r["NUM_DOC"]), IdgMaestra = IdgMaestra, UUID = s(f.UUID), Serie = s(f.Serie), Folio = s(f.Folio),
                SelloCFD = s(f.SelloCFD), SelloSAT = s(f.SelloSAT), NoCertificadoSAT = s(f.NoCertificadoSAT), FormaDePago = s(f.FormaDePago),
                EmisorRFC = s(f.EmisorRFC), EmisorRazonSocial = s(f.EmisorRazonSocial), ReceptorRFC = s(f.ReceptorRFC), ReceptorRazonSocial = s(f.ReceptorRazonSocial),
                Subtotal = d(f.Subtotal), Descuento = d(f.Descuento), Iva = d(f.Iva), Total = d(f.Total),
            };
            DateTime fecha;
            // Empty or unparsable dates leave FechaTimbrado and InvoiceDate at their default
            // values instead of failing the load.
            if (DateTime.TryParse(s(f.FechaTimbrado), out fecha)) info.FechaTimbrado = fecha;
            if (DateTime.TryParse(s(f.InvoiceDate), out fecha)) info.InvoiceDate = fecha;
            return info;
        }

    }
}
