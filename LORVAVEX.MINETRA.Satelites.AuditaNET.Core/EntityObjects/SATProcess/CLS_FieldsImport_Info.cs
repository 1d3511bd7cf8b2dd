/*
 * Describes a field mapping for imports. A header names a product with its source and destination
 * books, and holds a list of detail rows that each pair a source field with a destination field, a
 * type and a parameter. The header has an Id read from NUM_DOC, but detail rows have none, so they
 * belong to a header only through its Detalle list.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess
{
    /// <summary>
    /// DebuggerDisplay changes only how the debugger shows an instance, here as product and books,
    /// and has no effect at run time.
    /// </summary>
    [DebuggerDisplay("{Producto} - {BookOrigen} - {BookDestino}")]
    public class CLS_FieldsImport_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Producto = "Producto";
            public const string BookOrigen = "BookOrigen";
            public const string BookDestino = "BookDestino";
            public const string BookDestinoInterno = "BookDestinoInterno";
        }

        public int Id { get; set; }
        public string Producto { get; set; }
        public string BookOrigen { get; set; }
        public string BookDestino { get; set; }
        public string BookDestinoInterno { get; set; }
        public List<CLS_FieldsImportDetail_Info> Detalle { get; set; }
    }

    [DebuggerDisplay("{CampoOrigen} - {CampoDestino} - {TipoCampo}")]
    public class CLS_FieldsImportDetail_Info
    {
        public class FieldNames
        {
            public const string CampoOrigen = "CampoOrigen";
            public const string CampoDestino = "CampoDestino";
            public const string TipoCampo = "TipoCampo";
            public const string Parametro = "Parametro";
        }

        public string CampoOrigen { get; set; }
        public string CampoDestino { get; set; }
        public string TipoCampo { get; set; }
        public string Parametro { get; set; }
    }
}
