/*
 * Holds one transferred tax of a payment as four strings, with FieldNames giving their stored
 * names.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A transferred tax of a Pago.</summary>
    public class CLS_Traslado
    {
        public int Id { get; set; }
        public string Impuesto { get; set; }
        public string TipoFactor { get; set; }
        /// <summary>
        /// TasaOCuota and Importe are text, so "0.160000" and "0.16" differ as strings though they
        /// are the same rate; parse them before comparing or summing.
        /// </summary>
        public string TasaOCuota { get; set; }
        public string Importe { get; set; }
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Impuesto { get { return "Impuesto"; } }
            public virtual string TipoFactor { get { return "TipoFactor"; } }
            public virtual string TasaOCuota { get { return "TasaOCuota"; } }
            public virtual string Importe { get { return "Importe"; } }
        }
    }
}
