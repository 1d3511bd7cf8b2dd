/*
 * Holds one status entry: an Id read from the NUM_DOC column, a status code and its description,
 * with column names given by the nested constants.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69
{
    public class CLS_EstatusInvestigacionInfo
    {
        public class FielNames
        {
            public const string Id = "NUM_DOC";
            public const string Estatus = "Estatus";
            public const string Descripcion = "Descripcion";
        }
        public int Id { get; set; }
        public string Estatus { get; set; }
        public string Descripcion { get; set; }
    }
}
