/*
 * Describes one stored document tied to an RFC: its description, full and short file names, size,
 * type and observations. It also holds numeric ids linking it to a file, a document and a book,
 * plus a key string. Column names come from the nested constants, with Id read from NUM_DOC.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69.Digitalizador
{
    public class CLS_Digitalizador_Info
    {
        public class FielNames
        {
            public const string Id = "NUM_DOC";
            public const string Descripcion = "Descripcion";
            public const string FileFullName = "FileFullName";
            public const string FileSizeDoc = "FileSizeDoc";
            public const string FileDataId = "FileDataId";
            public const string RFC = "RFC";
            public const string TipoArticulo = "TipoArticulo";
            public const string Observaciones = "Observaciones";
            public const string DocId = "DocId";
            public const string BookId = "BookId";
            public const string FileName = "FileName";
            public const string FileType = "FileType";
            public const string Llave = "Llave";
        }
        public int Id { get; set; }
        public string Descripcion { get; set; }
        public string FileFullName { get; set; }
        /// <summary>
        /// The file size is kept as text, so sorting or summing sizes needs a parse first.
        /// </summary>
        public string FileSizeDoc { get; set; }
        public int FileDataId { get; set; }
        public string RFC { get; set; }
        public bool TipoArticulo { get; set; }
        public string Observaciones { get; set; }
        public int DocId { get; set; }
        public int BookId { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string Llave { get; set; }
    }
}
