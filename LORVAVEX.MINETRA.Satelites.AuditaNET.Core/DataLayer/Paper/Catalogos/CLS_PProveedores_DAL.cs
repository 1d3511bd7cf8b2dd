/*
 * Gives access to the supplier book PProveedor through CLS_BookSql. Single records load by NUM_DOC
 * and map with FromRow, Insert and Update send the entity's ToFields, and the list methods return
 * raw DataTables for callers to bind or scan. A null number or RFC is searched as an empty string.
 */
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Paper.Catalogos
{
    /// <summary>Book PProveedor: the suppliers imported for Paper.</summary>
    public class CLS_PProveedores_DAL
    {
        const string BookName = "PProveedor";
        public string ConnectionString { get; set; }

        public CLS_PProveedores_Info GetEntityObject(DataRow row) { return CLS_BookSql.FromRow<CLS_PProveedores_Info>(row); }
        /// <summary>
        /// The row is mapped and saved as a new record, whatever Id it carried.
        /// </summary>
        public int Insert(DataRow Dr) { return Insert(GetEntityObject(Dr)); }
        public int Insert(CLS_PProveedores_Info info) { return info.Id = CLS_BookSql.Save(BookName, 0, CLS_BookSql.ToFields(info), ConnectionString); }
        public int Update(CLS_PProveedores_Info info) { return CLS_BookSql.Save(BookName, info.Id, CLS_BookSql.ToFields(info), ConnectionString); }
        /// <summary>
        /// Removes every supplier row with a plain DELETE, not TRUNCATE TABLE.
        /// </summary>
        public void TruncateBook() { CLS_BookSql.Execute(BookName, "DELETE FROM {0}", ConnectionString); }

        public CLS_PProveedores_Info GetEntityObject(int id)
        {
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC = @ID", ConnectionString, "ID", id);
            // An unknown id gives null.
            return dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
        }

        /// <summary>NUM_DOC of the supplier with that RFC (and number, when given), or 0.</summary>
        public int ValidarProveedor(string RFC, string NombreProveedor, string NumeroProveedor)
        {
            // A null RFC becomes '' and then matches only suppliers whose TaxNumber1 is empty,
            // while an empty number drops the Vendor test. With several matches, the lowest
            // NUM_DOC is returned.
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 NUM_DOC FROM {0} WHERE TaxNumber1 = @RFC AND (@NUM = '' OR Vendor = @NUM) ORDER BY NUM_DOC",
                ConnectionString, "RFC", RFC ?? "", "NUM", NumeroProveedor ?? "");
            return dt.Rows.Count > 0 ? System.Convert.ToInt32(dt.Rows[0][0]) : 0;
        }

        public DataTable ListaProveedores(string NumeroProveedor)
        {
            // Exact match on Vendor, with no ordering of the rows.
            return CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE Vendor = @NUM", ConnectionString, "NUM", NumeroProveedor ?? "");
        }

        /// <summary>Number, name and RFC of every supplier, for a help list.</summary>
        public DataTable AyudaProveedores()
        {
            return CLS_BookSql.Select(BookName, "SELECT Vendor, Name, TaxNumber1 FROM {0} ORDER BY Name", ConnectionString);
        }

        public DataTable GetProveedores() { return CLS_BookSql.Select(BookName, "SELECT * FROM {0} ORDER BY Vendor", ConnectionString); }

        /// <summary>The suppliers that have an e-mail address.</summary>
        public DataTable GetProveedoresE()
        {
            return CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE ISNULL(Email, '') <> '' ORDER BY Vendor", ConnectionString);
        }
    }
}
