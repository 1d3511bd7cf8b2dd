/*
 * Holds five independent boolean flags that default to false and can be set in any combination;
 * the class itself never reads or links them.
 */
using System.Xml.XPath;
using System.Xml.Xsl;


namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    public class Step
    {
        #region Attributes
        public bool Load { get; set; }
        public bool Delete { get; set; }
        public bool Conciliation { get; set; }
        /// <summary>
        /// Separate from Conciliation: nothing here requires Conciliation to be true when this is
        /// true.
        /// </summary>
        public bool ConciliationPartialities { get; set; }
        public bool NotIssued { get; set; }
        #endregion 
    }
}
