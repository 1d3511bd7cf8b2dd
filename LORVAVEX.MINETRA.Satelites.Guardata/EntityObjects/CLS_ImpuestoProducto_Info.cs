/*
 * Plain data row for one tax line, without FieldNames; Base, Importe and TasaOCuota are decimals
 * here, while CLS_Traslado and CLS_Retencion keep the same kinds of values as strings.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A tax of one concept.</summary>
    public class CLS_ImpuestoProducto_Info
    {
        public int Id { get; set; }
        public int IdDetalle { get; set; }
        public decimal Base { get; set; }
        public decimal Importe { get; set; }
        public decimal TasaOCuota { get; set; }
        public string Impuesto { get; set; }
        public string Tipo { get; set; }
        public string TipoFactor { get; set; }
    }
}
