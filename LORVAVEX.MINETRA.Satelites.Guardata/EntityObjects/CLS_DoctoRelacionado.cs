/*
 * Holds one related document of a payment: the paid document's id, series and folio, currency,
 * exchange rate, payment method, instalment number and the balances before, paid and after, with
 * FieldNames giving the column of each property.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A DoctoRelacionado of a Pago.</summary>
    public class CLS_DoctoRelacionado
    {
        public int Id { get; set; }
        /// <summary>
        /// OperacionId is a plain integer, so a document not yet tied to a payment holds 0.
        /// </summary>
        public int OperacionId { get; set; }
        public string IdDocumento { get; set; }
        public string Serie { get; set; }
        public string Folio { get; set; }
        public string MonedaDR { get; set; }
        /// <summary>
        /// The exchange rate, instalment number and all three amounts are held as strings, so
        /// callers must parse them before doing arithmetic.
        /// </summary>
        public string TipoCambioDR { get; set; }
        public string MetodoDePagoDR { get; set; }
        public string NumParcialidad { get; set; }
        public string ImpSaldoAnt { get; set; }
        public string ImpPagado { get; set; }
        public string ImpSaldoInsoluto { get; set; }
        /// <summary>
        /// Each property maps to a column of the same name except Id, which maps to NUM_DOC; all
        /// names are virtual so a subclass can remap them.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string OperacionId { get { return "OperacionId"; } }
            public virtual string IdDocumento { get { return "IdDocumento"; } }
            public virtual string Serie { get { return "Serie"; } }
            public virtual string Folio { get { return "Folio"; } }
            public virtual string MonedaDR { get { return "MonedaDR"; } }
            public virtual string TipoCambioDR { get { return "TipoCambioDR"; } }
            public virtual string MetodoDePagoDR { get { return "MetodoDePagoDR"; } }
            public virtual string NumParcialidad { get { return "NumParcialidad"; } }
            public virtual string ImpSaldoAnt { get { return "ImpSaldoAnt"; } }
            public virtual string ImpPagado { get { return "ImpPagado"; } }
            public virtual string ImpSaldoInsoluto { get { return "ImpSaldoInsoluto"; } }
        }
    }
}
