/*
 * Holds one monthly rate entry: a year, a month, a rate and a price, keyed by an Id from NUM_DOC.
 * The amounts are decimal, so they keep exact base-ten values without binary rounding.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel
{
    public class CLS_CuotaAnualDiesel_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Anio = "Anio";
            public const string Mes = "Mes";
            public const string Cuota = "Cuota";
            public const string PrecioDiesel = "PrecioDiesel";
        }
        public int Id { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public decimal Cuota { get; set; }
        public decimal PrecioDiesel { get; set; }
    }
}
