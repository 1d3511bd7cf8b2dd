/*
 * Holds one code-and-description pair with an Id read from the NUM_DOC column. The nested
 * constants give each property's column name.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel
{
    public class CLS_FormaDePagoDiesel_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Clave = "Clave";
            public const string Descripcion = "Descripcion";
        }
        public int Id { get; set; }
        public string Clave { get; set; }
        public string Descripcion { get; set; }
    }
}
