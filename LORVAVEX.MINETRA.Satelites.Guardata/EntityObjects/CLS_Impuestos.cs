/*
 * Groups a payment's tax totals, kept as strings, with its lists of withheld and transferred
 * lines.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>Taxes of a Pago.</summary>
    public class CLS_Impuestos
    {
        public int Id { get; set; }
        public string TotalImpuestosRetenidos { get; set; }
        public string TotalImpuestosTrasladados { get; set; }
        /// <summary>
        /// Retenciones and Traslados have no initializer and are null on a new instance; FieldNames
        /// lists only the three scalar properties.
        /// </summary>
        public List<CLS_Retencion> Retenciones { get; set; }
        public List<CLS_Traslado> Traslados { get; set; }
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string TotalImpuestosRetenidos { get { return "TotalImpuestosRetenidos"; } }
            public virtual string TotalImpuestosTrasladados { get { return "TotalImpuestosTrasladados"; } }
        }
    }
}
