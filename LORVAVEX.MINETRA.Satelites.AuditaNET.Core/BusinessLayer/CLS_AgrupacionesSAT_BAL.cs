/*
 * Reads the default classifications of the SAT book, each tied to an origin and a voucher type,
 * and chooses the one to use for a given origin and voucher type. Column names come from a shared
 * field-name object, and every lookup reloads the default rows from the book.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>Classifications of the CFDI downloaded from the SAT (book AgrupacionesSAT).</summary>
    public class CLS_AgrupacionesSAT_BAL : LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL
    {
        /// <summary>
        /// Shared source of the book's column names for every query and row read here.
        /// </summary>
        static readonly CLS_AgrupacionesSATFieldNames F = new CLS_AgrupacionesSATFieldNames();
        public override string BookName { get { return "AgrupacionesSAT"; } }
        public override CLS_AgrupacionesInfo.FieldNames FieldName { get { return F; } }

        /// <summary>The default classifications (one per origin and voucher type).</summary>
        public List<CLS_AgrupacionesInfo> GetAgreupacionesDefault()
        {
            // Only rows flagged default are read, ordered by Id, so each later FirstOrDefault
            // picks the lowest Id; the {0} placeholder is left for CLS_BookSql.Select to fill.
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE " + F.IsDefault + " = 1 ORDER BY " + F.Id, null);
            // A NULL ParentId becomes 0, and Convert.ToString turns NULL text columns into empty
            // strings.
            return dt.Rows.Cast<DataRow>().Select(r => new CLS_AgrupacionesInfo
            {
                Id = Convert.ToInt32(r[F.Id]),
                ParentId = r[F.ParentId] == DBNull.Value ? 0 : Convert.ToInt32(r[F.ParentId]),
                IsDefault = true,
                Nombre = Convert.ToString(r[F.Nombre]),
                Descripcion = Convert.ToString(r[F.Descripcion]),
                PrintFormaName = Convert.ToString(r[F.PrintFormaName]),
                Origen = Convert.ToString(r[F.Origen]),
                TipoComprobante = Convert.ToString(r[F.TipoComprobante])
            }).ToList();
        }

        /// <summary>The default ("sin clasificar") classification of an origin and voucher type, or of the origin alone; null when none.</summary>
        public CLS_AgrupacionesInfo GetAgrupacionSinClasificar(string Origen, string TipoComprobante)
        {
            // The origin is matched without regard to case, and the defaults are queried again on
            // every call.
            var l = GetAgreupacionesDefault().Where(a => string.Equals(a.Origen, Origen, StringComparison.OrdinalIgnoreCase)).ToList();
            // An exact voucher-type match wins; otherwise the first default of the origin is
            // returned. For example, with defaults (A, I) and (A, E), asking for (a, X) returns
            // (A, I), and an origin with no defaults gives null.
            return l.FirstOrDefault(a => string.Equals(a.TipoComprobante, TipoComprobante, StringComparison.OrdinalIgnoreCase)) ?? l.FirstOrDefault();
        }
    }
}
