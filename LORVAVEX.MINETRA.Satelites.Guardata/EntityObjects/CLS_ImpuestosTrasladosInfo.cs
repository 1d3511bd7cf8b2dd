/*
 * Plain data row for a transferred tax at header level; tasa and importe are doubles, so a decimal
 * rate such as 0.16m copied in becomes the nearest binary value.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A transferred tax of the CFDI header.</summary>
    public class CLS_ImpuestosTrasladosInfo
    {
        public int Id { get; set; }
        public int IdComprobante { get; set; }
        public string impuesto { get; set; }
        public string tipoFactor { get; set; }
        public double tasa { get; set; }
        public double importe { get; set; }
    }
}
