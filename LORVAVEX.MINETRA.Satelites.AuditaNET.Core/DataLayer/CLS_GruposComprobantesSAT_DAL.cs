/*
 * Points the inherited comprobantes-group data logic at a separate book by overriding the book
 * name and the field-name set.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer {
    public class CLS_GruposComprobantesSAT_DAL:CLS_GruposComprobantesDAL {

        public override string BookName {
            get {
                // Derives the name from the base one, so a base book "X" becomes "X_SAT".
                return string.Format("{0}_SAT", base.BookName);
            }
        }
        private CLS_GruposComprobantesSATFieldNames m_field = new CLS_GruposComprobantesSATFieldNames();
        /// <summary>
        /// Hands out one field-name instance per DAL object, created with it.
        /// </summary>
        public override CLS_GruposComprobantesInfo.FieldNames FieldName => m_field;
    }
}
