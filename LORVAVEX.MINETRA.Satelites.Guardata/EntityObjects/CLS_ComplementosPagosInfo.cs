/*
 * Holds the payments complement of a CFDI: its record id, the master record it belongs to, the
 * complement version and its list of payments.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>Complemento de pagos (pago10/pago20) of a CFDI.</summary>
    public class CLS_ComplementosPagosInfo
    {
        public int Id { get; set; }
        public int IdgMaestra { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Pagos has no column in FieldNames; the payments DAL keeps a separate book and field-name
        /// set for CLS_Pago.
        /// </summary>
        public List<CLS_Pago> Pagos { get; set; }
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string IdgMaestra { get { return "IdgMaestra"; } }
            public virtual string Version { get { return "Version"; } }
        }
    }
}
