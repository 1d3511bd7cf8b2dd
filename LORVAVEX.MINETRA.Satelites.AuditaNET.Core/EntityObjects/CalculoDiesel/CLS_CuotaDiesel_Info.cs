/*
 * Holds one rate entry: its date, its amount, a publication date, an end-of-application date and a
 * reference string. Column names come from the nested constants, with Id read from NUM_DOC.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel
{
    public class CLS_CuotaDiesel_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Fecha = "Fecha";
            public const string Cuota = "Cuota";
            public const string FhaPublicacion = "FhaPublicacion";
            public const string FinAplicacion = "FinAplicacion";
            public const string ReferenciaDOF = "ReferenciaDOF";
        }
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Cuota { get; set; }
        public DateTime FhaPublicacion { get; set; }
        /// <summary>
        /// None of the dates is nullable, so any unset date defaults to DateTime.MinValue.
        /// </summary>
        public DateTime FinAplicacion { get; set; }
        public string ReferenciaDOF { get; set; }
    }
}
