using System;
using System.Collections.Generic;

namespace CFDLib.Entities
{
    /// <summary>Complemento Nómina 1.1 (nomina:Nomina, http://www.sat.gob.mx/nomina).</summary>
    public class NominaEntity
    {
        public string Version { get; set; }
        public string RegistroPatronal { get; set; }
        public string NumEmpleado { get; set; }
        public string Curp { get; set; }
        public int TipoRegimen { get; set; }
        public string NumSeguridadSocial { get; set; }
        /// <summary>
        /// Value types: a date never set stays DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FechaPago { get; set; }
        public DateTime FechaInicialPago { get; set; }
        public DateTime FechaFinalPago { get; set; }
        /// <summary>
        /// Decimal, so partial days such as 15.5 fit.
        /// </summary>
        public decimal NumDiasPagados { get; set; }
        public string Departamento { get; set; }
        public string Clabe { get; set; }
        public string Banco { get; set; }
        public DateTime FechaInicioRelLaboral { get; set; }
        public int Antiguedad { get; set; }
        public string Puesto { get; set; }
        public string TipoContrato { get; set; }
        public string TipoJornada { get; set; }
        public string PeriodicidadPago { get; set; }
        public decimal SalarioBaseCotApoor { get; set; }
        public string RiesgoPuesto { get; set; }
        public decimal SalarioDiarioIntegrado { get; set; }
        public PercepcionesEntity PercepcionesEntity { get; set; }
        public DeduccionesEntity DeduccionesEntity { get; set; }
        /// <summary>
        /// No initializers: both lists, like the two entity properties above, stay null until
        /// assigned.
        /// </summary>
        public List<IncapacidadEntity> IncapacidadEntity { get; set; }
        public List<HoraExtraEntity> HorasExtraEntity { get; set; }
    }

    public class PercepcionesEntity
    {
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        /// <summary>
        /// The totals sit beside the list and nothing here keeps them equal to its sums; two items
        /// of 100 gravado each should give TotalGravado 200.
        /// </summary>
        public List<PercepcionEntity> PersepcionEntity { get; set; }
    }

    public class PercepcionEntity
    {
        public string TipoPercepcion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteGravado { get; set; }
        public decimal ImporteExento { get; set; }
    }

    public class DeduccionesEntity
    {
        public decimal TotalGravado { get; set; }
        public decimal TotalExento { get; set; }
        /// <summary>
        /// Same rule as for percepciones: TotalGravado and TotalExento are not derived from this
        /// list.
        /// </summary>
        public List<DeduccionEntity> DeduccionEntity { get; set; }
    }

    public class DeduccionEntity
    {
        public string TipoDeduccion { get; set; }
        public string Clave { get; set; }
        public string Concepto { get; set; }
        public decimal ImporteGravado { get; set; }
        public decimal ImporteExento { get; set; }
    }

    public class IncapacidadEntity
    {
        public decimal DiasIncapacidad { get; set; }
        public int TipoIncapacidad { get; set; }
        public decimal Descuento { get; set; }
    }

    public class HoraExtraEntity
    {
        public int Dias { get; set; }
        public string TipoHoras { get; set; }
        public int HorasExtra { get; set; }
        public decimal ImportePagado { get; set; }
    }
}
