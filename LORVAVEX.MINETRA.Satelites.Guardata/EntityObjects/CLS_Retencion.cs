/*
 * Holds one withheld tax of a payment as two strings, with FieldNames giving their stored names.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A withheld tax of a Pago.</summary>
    public class CLS_Retencion
    {
        public int Id { get; set; }
        public string Impuesto { get; set; }
        /// <summary>
        /// Importe is text, so a total over several lines needs each value parsed to decimal first.
        /// </summary>
        public string Importe { get; set; }
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Impuesto { get { return "Impuesto"; } }
            public virtual string Importe { get { return "Importe"; } }
        }
    }
}
