/*
 * Holds one key-and-name pair with an Id read from the NUM_DOC column. The nested constants give
 * the column name for each property.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel
{
    public class CLS_ClavesDiesel_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Clave = "Clave";
            public const string Nombre = "Nombre";
        }
        public int Id { get; set; }
        public string Clave { get; set; }
        public string Nombre { get; set; }
    }
}
