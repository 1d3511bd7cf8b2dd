/*
 * Reads and writes the diesel payment-method book through CLS_BookSql, passing BookName and SQL
 * text with {0} where the table name goes. Insert and Update send the entity's fields from
 * ToFields, and both lookups hand their result table to First, which maps the first row or gives
 * null.
 */
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel;
using F = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel.CLS_FormaDePagoDiesel_Info.FieldNames;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.CalculoDiesel
{
    /// <summary>Book FormaDePagoDiesel: the diesel payment methods (Clave, Descripcion).</summary>
    public class CLS_FormaDePagoDiesel_DAL
    {
        public const string BookName = "FormaDePagoDiesel";
        public string ConnectionString { get; set; }

        /// <summary>
        /// Insert always saves with Id 0 and writes the returned key into info.Id; Update leaves
        /// info.Id as it was.
        /// </summary>
        public int Insert(CLS_FormaDePagoDiesel_Info info) { return info.Id = CLS_BookSql.Save(BookName, 0, CLS_BookSql.ToFields(info), ConnectionString); }
        public int Update(CLS_FormaDePagoDiesel_Info info) { return CLS_BookSql.Save(BookName, info.Id, CLS_BookSql.ToFields(info), ConnectionString); }
        public void Delete(int Id) { CLS_BookSql.Execute(BookName, "DELETE FROM {0} WHERE " + F.Id + " = @ID", ConnectionString, "ID", Id); }
        public CLS_FormaDePagoDiesel_Info GetEntityObject(DataRow Row) { return CLS_BookSql.FromRow<CLS_FormaDePagoDiesel_Info>(Row); }

        public CLS_FormaDePagoDiesel_Info GetEntityObject(long Id)
        {
            return First(CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE " + F.Id + " = @ID", ConnectionString, "ID", Id));
        }

        public CLS_FormaDePagoDiesel_Info GetEntityObjectByClave(string clave)
        {
            return First(CLS_BookSql.Select(BookName, "SELECT TOP 1 * FROM {0} WHERE " + F.Clave + " = @CLAVE", ConnectionString, "CLAVE", clave));
        }

        /// <summary>
        /// An empty result gives null, so callers of both lookups must check for it.
        /// </summary>
        CLS_FormaDePagoDiesel_Info First(DataTable dt) { return dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null; }
    }
}
