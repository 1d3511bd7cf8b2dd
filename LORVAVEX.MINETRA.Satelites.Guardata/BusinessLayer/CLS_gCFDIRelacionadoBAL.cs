/*
 * Holds the related-CFDI book's data access object and field names, plus the book and module names
 * it is registered under.
 */
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the book of related CFDI.</summary>
    public class CLS_gCFDIRelacionadoBAL
    {
        protected CLS_gCFDIRelacionadoDAL _gCFDIRelacionadoDAL;
        private readonly CLS_gCFDIRelacionadoInfo.FieldNames m_FieldName = new CLS_gCFDIRelacionadoInfo.FieldNames();

        public CLS_gCFDIRelacionadoBAL() { _gCFDIRelacionadoDAL = new CLS_gCFDIRelacionadoDAL(); }

        /// <summary>
        /// BookName, FieldName and Modulo are virtual, so a derived class can point the same access
        /// at another book.
        /// </summary>
        public virtual string BookName { get { return "gCFDIRelacionado"; } }
        public virtual CLS_gCFDIRelacionadoInfo.FieldNames FieldName { get { return m_FieldName; } }
        /// <summary>Module name the book is registered under.</summary>
        public virtual string Modulo { get { return "Guardata"; } }
    }
}
