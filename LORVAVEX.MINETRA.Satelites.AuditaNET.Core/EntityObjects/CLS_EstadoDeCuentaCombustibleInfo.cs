/*
 * Holds a record with a UUID, TipoOperacion, NumeroDeCuenta and double SubTotal and Total amounts.
 * FieldNames names the column for each: Id reads NUM_DOC and the rest match their property names.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    public class CLS_EstadoDeCuentaCombustibleInfo
    {
        public int Id { get; set; }
        public string UUID { get; set; }
        public string TipoOperacion { get; set; }
        public string NumeroDeCuenta { get; set; }
        public double SubTotal { get; set; }
        public double Total { get; set; }

        #region FIELDS
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string UUID = "UUID";
            public const string TipoOperacion = "TipoOperacion";
            public const string NumeroDeCuenta = "NumeroDeCuenta";
            public const string SubTotal = "SubTotal";
            public const string Total = "Total";
        }
        #endregion

    }

}
