/*
 * Names the payments complement book and its five child books (pago, related document, taxes,
 * withholding and transfer), and gives out one field-name object for each book. Every FieldName
 * property returns the same instance for the life of the DAL. Every book name and field-name
 * property is virtual, so a subclass can point the DAL at other books or columns without changing
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Books of the payments complement.</summary>
    public class CLS_ComplementosPagosDAL
    {
        /// <summary>
        /// Built once per DAL and shared by every caller of FieldName, so overriding FieldName is
        /// the only way to change the column names used.
        /// </summary>
        private readonly CLS_ComplementosPagosInfo.FieldNames m_FieldName = new CLS_ComplementosPagosInfo.FieldNames();
        /// <summary>
        /// Taken from the global configuration when the DAL is created; the null-conditional leaves
        /// it null when no configuration is loaded, and the setter lets a caller point the DAL at
        /// another database.
        /// </summary>
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "ComplementosPagos"; } }
        public virtual CLS_ComplementosPagosInfo.FieldNames FieldName { get { return m_FieldName; } }
        /// <summary>
        /// Field names for the five child books, in the same order as BookName2 to BookName6 and
        /// FieldName2 to FieldName6: Pago, DoctoRelacionado, Impuestos, Retencion, Traslado.
        /// </summary>
        private readonly CLS_Pago.FieldNames m_FieldName2 = new CLS_Pago.FieldNames();
        private readonly CLS_DoctoRelacionado.FieldNames m_FieldName3 = new CLS_DoctoRelacionado.FieldNames();
        private readonly CLS_Impuestos.FieldNames m_FieldName4 = new CLS_Impuestos.FieldNames();
        private readonly CLS_Retencion.FieldNames m_FieldName5 = new CLS_Retencion.FieldNames();
        private readonly CLS_Traslado.FieldNames m_FieldName6 = new CLS_Traslado.FieldNames();
        /// <summary>
        /// Each child book name is the parent name "ComplementosPagos" plus the element name, and
        /// pairs with the FieldNameN of the same number.
        /// </summary>
        public virtual string BookName2 { get { return "ComplementosPagosPago"; } }
        public virtual string BookName3 { get { return "ComplementosPagosDoctoRelacionado"; } }
        public virtual string BookName4 { get { return "ComplementosPagosImpuestos"; } }
        public virtual string BookName5 { get { return "ComplementosPagosRetencion"; } }
        public virtual string BookName6 { get { return "ComplementosPagosTraslado"; } }
        public virtual CLS_Pago.FieldNames FieldName2 { get { return m_FieldName2; } }
        public virtual CLS_DoctoRelacionado.FieldNames FieldName3 { get { return m_FieldName3; } }
        public virtual CLS_Impuestos.FieldNames FieldName4 { get { return m_FieldName4; } }
        public virtual CLS_Retencion.FieldNames FieldName5 { get { return m_FieldName5; } }
        public virtual CLS_Traslado.FieldNames FieldName6 { get { return m_FieldName6; } }
    }
}
