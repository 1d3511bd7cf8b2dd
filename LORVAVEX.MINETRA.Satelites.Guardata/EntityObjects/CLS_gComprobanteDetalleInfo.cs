/*
 * Holds one concept line of a receipt: quantity and amounts, catalogue codes, one transferred and
 * one withheld tax flattened into the Tras_ and Ret_ fields, and a list of
 * CLS_ImpuestoProducto_Info tax lines in Impuesto.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>One concept of a CFDI (book gComprobante DET).</summary>
    public class CLS_gComprobanteDetalleInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// Cantidad, Importe and valorUnitario are doubles while the discount and tax fields are
        /// decimals; C# has no implicit conversion between the two, so mixed arithmetic needs a
        /// cast, e.g. (decimal)Cantidad * Tras_TasaoCuota.
        /// </summary>
        public double Cantidad { get; set; }
        public double Importe { get; set; }
        public double valorUnitario { get; set; }
        public decimal DescuentoC { get; set; }
        /// <summary>
        /// The Tras_ and Ret_ groups each hold the values of one tax line; further tax lines of the
        /// same concept fit only in the Impuesto list.
        /// </summary>
        public decimal Tras_Base { get; set; }
        public decimal Tras_TasaoCuota { get; set; }
        public decimal Tras_Importe { get; set; }
        public decimal Tras_Iva { get; set; }
        public decimal Tras_IEPS { get; set; }
        public decimal Ret_Base { get; set; }
        public decimal Ret_TasaoCuota { get; set; }
        public decimal Ret_Importe { get; set; }
        public string Clave { get; set; }
        public string NoIdentificacion { get; set; }
        public string Descripcion { get; set; }
        public string Unidad { get; set; }
        public string ClaveProdServ { get; set; }
        public string ClaveUnidad { get; set; }
        public string Tras_Impuesto { get; set; }
        public string Tras_TipoFactor { get; set; }
        public string Ret_Impuesto { get; set; }
        public string Ret_TipoFactor { get; set; }
        /// <summary>
        /// Impuesto has no initializer and stays null until a list is assigned.
        /// </summary>
        public List<CLS_ImpuestoProducto_Info> Impuesto { get; set; }
        /// <summary>
        /// FieldNames covers only part of the properties, spells ValorUnitario with a capital V
        /// unlike the property, and lists ObjetoImp, which no property here holds.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string Cantidad { get { return "Cantidad"; } }
            public virtual string Descripcion { get { return "Descripcion"; } }
            public virtual string Importe { get { return "Importe"; } }
            public virtual string NoIdentificacion { get { return "NoIdentificacion"; } }
            public virtual string Unidad { get { return "Unidad"; } }
            public virtual string ValorUnitario { get { return "ValorUnitario"; } }
            public virtual string ClaveProdServ { get { return "ClaveProdServ"; } }
            public virtual string ClaveUnidad { get { return "ClaveUnidad"; } }
            public virtual string ObjetoImp { get { return "ObjetoImp"; } }
        }
    }
}
