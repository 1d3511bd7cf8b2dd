/*
 * Gives the inherited group-names data logic a fixed book name and its own field-name set.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer {
    public class CLS_GruposNombresSAT_DAL:CLS_GruposNombresDAL {
        public override string BookName {
            get {
                // Unlike the comprobantes variant, this name is a fixed literal and does not
                // follow base.BookName.
                return "gGruposNombreSAT";
            }
        }

        private CLS_GruposNombresSATFieldNames fields = new CLS_GruposNombresSATFieldNames();
        /// <summary>
        /// Exposes this instance's field-name object, created once with the DAL.
        /// </summary>
        public override CLS_GruposNombresInfo.FieldNames FieldName => fields;
    }
}
