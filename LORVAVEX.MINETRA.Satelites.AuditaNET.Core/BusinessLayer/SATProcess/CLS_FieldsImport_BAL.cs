/*
 * Reads the import mappings of a product from the FieldsImport book through CLS_BookSql. Each
 * header row names the origin and target books, and its detail rows give the column-by-column
 * mapping with type and parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess;
using F = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess.CLS_FieldsImport_Info.FieldNames;
using D = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess.CLS_FieldsImportDetail_Info.FieldNames;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    /// <summary>Book FieldsImport: for each product, which book a loaded table goes to and how its columns map.</summary>
    public class CLS_FieldsImport_BAL
    {
        public const string BookName = "FieldsImport";
        public string ConnectionString { get; set; }

        /// <summary>The product's book mappings in the order they were saved, each with its field mapping.</summary>
        public List<CLS_FieldsImport_Info> GetFieldsByProduct(string Producto)
        {
            // An empty ConnectionString is passed as null, the same as never setting it.
            string conn = string.IsNullOrEmpty(ConnectionString) ? null : ConnectionString;
            // The product is bound as parameter @P; ordering by Id returns the mappings in the
            // order they were saved.
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE " + F.Producto + " = @P ORDER BY " + F.Id, conn, "P", Producto);
            return dt.Rows.Cast<DataRow>().Select(r => new CLS_FieldsImport_Info
            {
                Id = Convert.ToInt32(r[F.Id]),
                Producto = Convert.ToString(r[F.Producto]),
                BookOrigen = Convert.ToString(r[F.BookOrigen]),
                BookDestino = Convert.ToString(r[F.BookDestino]),
                BookDestinoInterno = Convert.ToString(r[F.BookDestinoInterno]),
                Detalle = CLS_BookSql.SelectDetail(BookName, Convert.ToInt32(r[F.Id]), conn).Rows.Cast<DataRow>().Select(d => new CLS_FieldsImportDetail_Info
                {
                    CampoOrigen = Convert.ToString(d[D.CampoOrigen]),
                    CampoDestino = Convert.ToString(d[D.CampoDestino]),
                    TipoCampo = Convert.ToString(d[D.TipoCampo]),
                    Parametro = Convert.ToString(d[D.Parametro])
                }).ToList()
            }).ToList();
        }
    }
}
