using System.Xml.XPath;
using System.Xml.Xsl;

using LORVAVEX.MINETRA.Satelites.Cryptography.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.CFD.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.CFD.Core.BusinessLayer.Minetra;
using LORVAVEX.MINETRA.Satelites.CFD.Core.Data;
using LORVAVEX.MINETRA.Satelites.CFD.Core.Data.Generics;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Each flag selects one step of a synchronisation run; a new instance has every flag false, so
    /// no step runs until one is set.
    /// </summary>
    public class Step
    {
        #region Attributes
        public bool Load { get; set; }
        public bool Delete { get; set; }
        public bool Conciliation { get; set; }
        public bool ConciliationPartialities { get; set; }
        public bool NotIssued { get; set; }
        #endregion 
    }
}
