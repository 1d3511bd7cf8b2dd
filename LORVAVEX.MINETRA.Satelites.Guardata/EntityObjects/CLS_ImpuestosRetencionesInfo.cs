/*
 * Plain data row for a withheld tax at header level: an IdComprobante link, the tax as text and
 * importe as a double, with no FieldNames.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A withheld tax of the CFDI header.</summary>
    public class CLS_ImpuestosRetencionesInfo
    {
        public int Id { get; set; }
        public int IdComprobante { get; set; }
        public string impuesto { get; set; }
        public double importe { get; set; }
    }
}
