/*
 * Turns lists of CLS_FieldValues into parameterized INSERT and UPDATE statements on the physical
 * tables of a book. CLS_MAESTRA finds a book's header and detail tables through the catalogue
 * tables of CLS_BookCatalog, and only books whose status is 'A' count. InsertinBook takes the next
 * NUM_DOC from the book's FOL_ACT counter and writes the header row. Its detail rows are written
 * with that same NUM_DOC. Each value is converted by DbValue before it is bound as a @p parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using FT = LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType;

namespace LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer
{
    /// <summary>One column value of a book row.</summary>
    public class CLS_FieldValues
    {
        public string FieldName { get; set; }
        public object Value { get; set; }
        public FT Type { get; set; }
        public CLS_FieldValues() { }
        public CLS_FieldValues(string FieldName, object Value) : this(FieldName, Value, FT.Text) { }
        public CLS_FieldValues(string FieldName, object Value, FT Type)
        {
            this.FieldName = FieldName; this.Value = Value; this.Type = Type;
        }
        /// <summary>The value as the column takes it: dates and numbers parsed from their text.</summary>
        internal object DbValue()
        {
            // Null and DBNull both become DBNull, so an unset value writes NULL whatever its Type.
            if (Value == null || Value == DBNull.Value) return DBNull.Value;
            string s = Value as string;
            // Only text is parsed; a value that is already typed, such as an int with Type Number,
            // is bound as it is.
            if (s == null) return Value;
            switch (Type)
            {
                case FT.Date: case FT.DateTime:
                case FT.DATETIME: case FT.tyDate:
                case FT.typeFecha: case FT.cteDATE:
                    // Text that does not parse as a date is written as NULL rather than raising an
                    // error.
                    DateTime d; return DateTime.TryParse(s, out d) ? (object)d : DBNull.Value;
                case FT.Number: case FT.Numeric:
                case FT.Real: case FT.DECIMAL:
                case FT.Float: case FT.INT:
                case FT.tyNumber: case FT.typeNUMERIC:
                    // The current culture is tried first and the invariant culture second; text
                    // neither accepts becomes NULL.
                    decimal m; return decimal.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out m) || decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out m) ? (object)m : DBNull.Value;
                case FT.Logic: case FT.BOOL: case FT.cteBOOLEAN:
                    // Only "1" or "true" in any letter case gives true; any other text, including
                    // "yes" or "", gives false rather than NULL.
                    return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                default: return s;
            }
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public static class ModEnums
    {
        /// <summary>
        /// Several names share a meaning: DbValue treats the date names as one group, the number
        /// names as another and the logic names as a third, and every text name falls to its
        /// default case.
        /// </summary>
        public enum FieldType { Text, String, Char, WideString, UNICODE, typeTEXT, cteCHAR, Number, Numeric, Real, DECIMAL, Float, INT, tyNumber, typeNUMERIC, Date, DateTime, DATETIME, tyDate, typeFecha, cteDATE, Logic, BOOL, cteBOOLEAN }
    }

    /// <summary>Book catalogue access: physical table names of a book.</summary>
    public class CLS_MAESTRA
    {
        public enum eTESTRUCTURA { gMaestra, gMaestraSAT, gMaestraObservaciones, gComprobanteSATENC }

        private string m_ConnectionString;
        public string ConnectionString
        {
            // An empty or unset value falls back to the system connection, so a new CLS_MAESTRA
            // works without any setup.
            get { return string.IsNullOrEmpty(m_ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : m_ConnectionString; }
            set { m_ConnectionString = value; }
        }

        /// <summary>Header table of the book, or "" when the book is not registered.</summary>
        public string GetHeaderTableName(string BookName) { return GetTable(BookName, "TAB_ENC"); }
        /// <summary>Detail table of the book, or "" when the book is not registered.</summary>
        public string GetDetailTableName(string BookName) { return GetTable(BookName, "TAB_DET"); }

        /// <summary>Id of the book whose header table is TableName, 0 when there is none.</summary>
        public int GetBookIdbyTableName(string TableName)
        {
            if (!SqlHelper.TableExists(CLS_BookCatalog.TablesTable, ConnectionString)) return 0;
            // ISNULL(MAX(...), 0) always returns one row: 0 when no book uses the table, and the
            // highest CVE_BLOQ when several do.
            return Convert.ToInt32(SqlHelper.ExecuteDatatable("SELECT ISNULL(MAX(CVE_BLOQ), 0) FROM " + CLS_BookCatalog.TablesTable + " WHERE TAB_ENC = @Table",
                new Hashtable { { "@Table", TableName ?? string.Empty } }, ConnectionString, 0).Rows[0][0]);
        }

        private string GetTable(string BookName, string Column)
        {
            if (!SqlHelper.TableExists(CLS_BookCatalog.TablesTable, ConnectionString)) return string.Empty;
            // Column is the name of the catalogue column to read, TAB_ENC or TAB_DET; the book
            // name is bound as a parameter.
            DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT M.{0} FROM {1} M JOIN {2} B ON B.CVE_BLOQ = M.CVE_BLOQ WHERE B.DES_BLOQ = @Name AND B.ESTATUS = 'A'",
                Column, CLS_BookCatalog.TablesTable, CLS_BookCatalog.BooksTable), new Hashtable { { "@Name", BookName ?? string.Empty } }, ConnectionString, 0);
            // When more than one active book has that name, the first row returned is used.
            return dt.Rows.Count == 0 ? string.Empty : Convert.ToString(dt.Rows[0][0]);
        }
    }

    /// <summary>Row operations on books.</summary>
    public static class Functions
    {
        public static string GetHeaderTableName(string BookName)
        {
            // Uses the default connection, since CLS_MAESTRA falls back to the system one.
            return new CLS_MAESTRA().GetHeaderTableName(BookName);
        }

        /// <summary>Inserts a header row (and its detail rows) and returns the new NUM_DOC, 0 when the book is not registered.</summary>
        public static int InsertinBook(string BookName, List<CLS_FieldValues> Header, List<List<CLS_FieldValues>> Details, string ConnectionString)
        {
            CLS_MAESTRA m = new CLS_MAESTRA { ConnectionString = ConnectionString };
            string table = m.GetHeaderTableName(BookName);
            // An unregistered or inactive book makes the method return 0, and nothing is written.
            if (string.IsNullOrEmpty(table)) return 0;
            Hashtable p; string cols = Columns(Header, out p);
            p["@Book"] = BookName;
            string book = " WHERE DES_BLOQ = @Book AND ESTATUS = 'A'";
            // The current FOL_ACT is the new row's number, and the counter is then raised by one.
            // For example, FOL_ACT 7 gives NUM_DOC 7 and leaves 8 for the next insert.
            int id = Convert.ToInt32(SqlHelper.ExecuteDatatable("SELECT FOL_ACT FROM " + CLS_BookCatalog.BooksTable + book, p, m.ConnectionString, 0).Rows[0][0]);
            SqlHelper.ExecuteDatatable("UPDATE " + CLS_BookCatalog.BooksTable + " SET FOL_ACT = FOL_ACT + 1" + book + "; SELECT @@ROWCOUNT", p, m.ConnectionString, 0);
            p["@NUM_DOC"] = id;
            // For Header [Rfc, RazonSocial] the statement is INSERT INTO [t] (NUM_DOC, [Rfc],
            // [RazonSocial]) VALUES (@NUM_DOC, @p0, @p1); the columns and parameters pair by
            // position.
            SqlHelper.ExecuteDatatable(string.Format("INSERT INTO [{0}] (NUM_DOC{1}) VALUES (@NUM_DOC{2}); SELECT @@ROWCOUNT", table,
                string.Concat(Header.Select(f => ", [" + f.FieldName + "]")), Header.Count == 0 ? "" : ", " + cols), p, m.ConnectionString, 0);
            InsertDetails(m, BookName, id, Details);
            return id;
        }

        /// <summary>Updates the header row NUM_DOC = Id and replaces its detail rows when given; returns Id.</summary>
        public static int UpdateinBook(string BookName, List<CLS_FieldValues> Header, List<List<CLS_FieldValues>> Details, int Id, string ConnectionString)
        {
            CLS_MAESTRA m = new CLS_MAESTRA { ConnectionString = ConnectionString };
            string table = m.GetHeaderTableName(BookName);
            if (string.IsNullOrEmpty(table)) return 0;
            // Columns returns "@p0, @p1", so the split gives "@p0" and " @p1", and Trim below
            // drops the space. Header[i] then pairs with @pi.
            Hashtable p; string[] names = Columns(Header, out p).Split(',');
            p["@NUM_DOC"] = Id;
            string sets = string.Join(", ", Header.Select((f, i) => "[" + f.FieldName + "] = " + names[i].Trim()));
            SqlHelper.ExecuteDatatable(string.Format("UPDATE [{0}] SET {1} WHERE NUM_DOC = @NUM_DOC; SELECT @@ROWCOUNT;", table, sets), p, m.ConnectionString, 0);
            // Null Details leaves the detail rows as they are; an empty list deletes them all and
            // inserts none.
            if (Details != null)
            {
                string det = m.GetDetailTableName(BookName);
                if (!string.IsNullOrEmpty(det))
                    SqlHelper.ExecuteDatatable(string.Format("DELETE FROM [{0}] WHERE NUM_DOC = @NUM_DOC; SELECT @@ROWCOUNT;", det), new Hashtable { { "@NUM_DOC", Id } }, m.ConnectionString, 0);
                InsertDetails(m, BookName, Id, Details);
            }
            return Id;
        }

        private static string Columns(List<CLS_FieldValues> Values, out Hashtable Params)
        {
            Params = new Hashtable();
            List<string> names = new List<string>();
            for (int i = 0; i < Values.Count; i++)
            {
                names.Add("@p" + i);
                Params.Add("@p" + i, Values[i].DbValue());
            }
            return string.Join(", ", names);
        }

        private static void InsertDetails(CLS_MAESTRA m, string BookName, int Id, List<List<CLS_FieldValues>> Details)
        {
            // No detail rows or no detail table means no insert. The header is still written.
            if (Details == null || Details.Count == 0) return;
            string det = m.GetDetailTableName(BookName);
            if (string.IsNullOrEmpty(det)) return;
            foreach (List<CLS_FieldValues> row in Details)
            {
                Hashtable p; string vals = Columns(row, out p);
                p["@NUM_DOC"] = Id;
                // Each row is a separate INSERT under the same NUM_DOC, so different rows may
                // carry different column sets.
                SqlHelper.ExecuteDatatable(string.Format("INSERT INTO [{0}] (NUM_DOC{1}) VALUES (@NUM_DOC{2}); SELECT @@ROWCOUNT;", det,
                    string.Concat(row.Select(f => ", [" + f.FieldName + "]")), row.Count == 0 ? "" : ", " + vals), p, m.ConnectionString, 0);
            }
        }
    }
}
