/*
 * Declares per-instance state for this partial DAL class.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using VeldeTix.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer {
    public partial class CLS_gMaestraSAT_DAL:CLS_gMaestraDAL {

        /// <summary>
        /// Each DAL instance creates its own configuration business object and field-name set when
        /// constructed.
        /// </summary>
        CLS_GeneralConfig_BAL generalConfigBAL = new CLS_GeneralConfig_BAL();
        CLS_gMaestraSATFieldNames fieldname = new CLS_gMaestraSATFieldNames();

    }
}
