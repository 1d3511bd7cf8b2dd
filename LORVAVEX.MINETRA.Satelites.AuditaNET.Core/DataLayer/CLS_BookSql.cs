/*
 * Wraps ADO.NET access to the tables of one book, looking up the physical header and detail table
 * names through CLS_MAESTRA on each call. Select and Execute put the header table name into the
 * {0} slot of the caller's SQL and bind name/value pairs as @-parameters. Each call opens and
 * disposes its own SqlConnection, falling back to GLOBAL.CONFIG.CONN_STRING_BOOK when no
 * connection string is given. Save passes column dictionaries to Functions.InsertinBook or
 * UpdateinBook, and ToFields and FromRow map Info objects to and from those dictionaries and
 * DataRows by property name, with Id standing for NUM_DOC.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>Parameterized reads and writes on the tables of an eBook book.</summary>
    internal static class CLS_BookSql
    {
        /// <summary>
        /// A null conn is passed on to CLS_MAESTRA as its ConnectionString. A blank table name
        /// throws, so Select and Execute fail before any SQL runs when the book is unknown.
        /// </summary>
        public static string Table(string book, string conn = null)
        {
            string t = new CLS_MAESTRA { ConnectionString = conn }.GetHeaderTableName(book);
            if (string.IsNullOrWhiteSpace(t)) throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", book));
            return t;
        }

        /// <summary>
        /// Sets a 600-second timeout and names each parameter "@" + key. A null value becomes
        /// DBNull.Value so SQL receives NULL. The command is not opened here; the caller owns the
        /// connection.
        /// </summary>
        static SqlCommand Command(SqlConnection cn, string sql, IEnumerable<KeyValuePair<string, object>> prms)
        {
            var cmd = new SqlCommand(sql, cn) { CommandTimeout = 600 };
            foreach (var p in prms) cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
            return cmd;
        }

        static KeyValuePair<string, object>[] Pairs(object[] nv)
        {
            var l = new KeyValuePair<string, object>[nv.Length / 2];
            for (int i = 0; i < l.Length; i++) l[i] = new KeyValuePair<string, object>((string)nv[2 * i], nv[2 * i + 1]);
            return l;
        }

        /// <summary>Runs a query; {0} in sql stands for the book's header table. nv: name, value, name, value...</summary>
        public static DataTable Select(string book, string sql, string conn, params object[] nv)
        {
            // Because sql passes through string.Format, any literal brace in it must be written
            // doubled. Fill opens and closes the connection itself, so no explicit Open is needed.
            using (var cn = new SqlConnection(conn ?? GLOBAL.CONFIG.CONN_STRING_BOOK))
            using (var da = new SqlDataAdapter(Command(cn, string.Format(sql, Table(book, conn)), Pairs(nv))))
            {
                var dt = new DataTable(book);
                da.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Uses the same table substitution and binding as Select, but opens the connection
        /// explicitly because ExecuteNonQuery needs it open. Returns the affected row count.
        /// </summary>
        public static int Execute(string book, string sql, string conn, params object[] nv)
        {
            using (var cn = new SqlConnection(conn ?? GLOBAL.CONFIG.CONN_STRING_BOOK))
            {
                cn.Open();
                return Command(cn, string.Format(sql, Table(book, conn)), Pairs(nv)).ExecuteNonQuery();
            }
        }

        /// <summary>Inserts (id &lt;= 0) or updates the row NUM_DOC = id and returns its NUM_DOC.</summary>
        public static int Save(string book, int id, IDictionary<string, object> fields, string conn = null)
        {
            // Each dictionary entry becomes a CLS_FieldValues holding the column name and value,
            // in the dictionary's enumeration order.
            var l = fields.Select(f => new CLS_FieldValues(f.Key, f.Value)).ToList();
            // The string is resolved here because this path hands it to Functions instead of
            // falling back inside a SqlConnection call.
            conn = conn ?? GLOBAL.CONFIG.CONN_STRING_BOOK;
            return id > 0 ? Functions.UpdateinBook(book, l, null, id, conn) : Functions.InsertinBook(book, l, null, conn);
        }

        /// <summary>Simple public properties of an Info object as column values (enums as int); Id is NUM_DOC and is left out.</summary>
        public static Dictionary<string, object> ToFields(object info, params string[] skip)
        {
            var d = new Dictionary<string, object>();
            foreach (var p in info.GetType().GetProperties())
            {
                // Nullable properties are judged by their underlying type, so int? and DateTime?
                // are kept like int and DateTime.
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Skipped: Id, names in skip, properties without a getter, and any type other than
                // primitive, enum, string, decimal or DateTime, such as lists or nested objects.
                if (p.Name == "Id" || skip.Contains(p.Name) || !p.CanRead || !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime))) continue;
                object v = p.GetValue(info, null);
                // DateTime.MinValue, the default of an unset DateTime, is stored as null so an
                // unset date does not reach the column as a real value.
                if (v is DateTime && (DateTime)v == DateTime.MinValue) v = null;
                // Enums are written as their int value, so a member with value 2 gives 2. A null
                // enum stays null.
                d[p.Name] = t.IsEnum && v != null ? (object)Convert.ToInt32(v) : v;
            }
            return d;
        }

        /// <summary>Fills an Info object from the columns that carry its property names; NUM_DOC goes to Id.</summary>
        public static T FromRow<T>(DataRow r) where T : new()
        {
            var o = new T();
            foreach (var p in typeof(T).GetProperties())
            {
                // Id reads NUM_DOC; every other property reads the column of the same name.
                string col = p.Name == "Id" ? "NUM_DOC" : p.Name;
                // Properties without a setter, without a matching column or with a NULL cell keep
                // the default that new T() gave them.
                if (!p.CanWrite || !r.Table.Columns.Contains(col) || r[col] == DBNull.Value) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                object v = r[col];
                // Enums are rebuilt from the stored number; Convert.ToInt32 accepts any numeric
                // column type.
                if (t.IsEnum) v = Enum.ToObject(t, Convert.ToInt32(v));
                else if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)) v = Convert.ChangeType(v, t);
                else continue;
                p.SetValue(o, v, null);
            }
            return o;
        }

        /// <summary>
        /// Maps every row through FromRow in table order; an empty table gives an empty list.
        /// </summary>
        public static List<T> FromTable<T>(DataTable dt) where T : new()
        {
            return dt.Rows.Cast<DataRow>().Select(FromRow<T>).ToList();
        }
        /// <summary>Replaces the detail rows (NUM_DOC = id) of a book.</summary>
        public static void SaveDetail(string book, int id, IEnumerable<IDictionary<string, object>> rows, string conn = null)
        {
            string t = new CLS_MAESTRA { ConnectionString = conn }.GetDetailTableName(book);
            using (var cn = new SqlConnection(conn ?? GLOBAL.CONFIG.CONN_STRING_BOOK))
            {
                cn.Open();
                // The delete and the inserts share one transaction. If any insert throws, the
                // using disposes the transaction without Commit, so it rolls back and the old rows
                // remain.
                using (var tr = cn.BeginTransaction())
                {
                    // The id pair is reused as @ID for the delete and appended to each insert's
                    // parameters.
                    var id1 = new[] { new KeyValuePair<string, object>("ID", id) };
                    var del = Command(cn, "DELETE FROM " + t + " WHERE NUM_DOC = @ID", id1);
                    del.Transaction = tr;
                    del.ExecuteNonQuery();
                    foreach (var r in rows)
                    {
                        // Columns and parameter names come from each row's own keys, so rows may
                        // differ. For example, keys Cuenta and Importe give INSERT INTO t
                        // (NUM_DOC, [Cuenta], [Importe]) VALUES (@ID, @Cuenta, @Importe).
                        var ins = Command(cn, string.Format("INSERT INTO {0} (NUM_DOC, {1}) VALUES (@ID, {2})", t,
                            string.Join(", ", r.Keys.Select(k => "[" + k + "]")), string.Join(", ", r.Keys.Select(k => "@" + k))), r.Concat(id1));
                        ins.Transaction = tr;
                        ins.ExecuteNonQuery();
                    }
                    // Commit runs only after every row is inserted. An empty rows sequence still
                    // commits the delete, leaving no detail rows.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Returns all detail columns for header id; the adapter opens the connection for Fill.
        /// </summary>
        public static DataTable SelectDetail(string book, int id, string conn = null)
        {
            string t = new CLS_MAESTRA { ConnectionString = conn }.GetDetailTableName(book);
            using (var cn = new SqlConnection(conn ?? GLOBAL.CONFIG.CONN_STRING_BOOK))
            using (var da = new SqlDataAdapter(Command(cn, "SELECT * FROM " + t + " WHERE NUM_DOC = @ID", new[] { new KeyValuePair<string, object>("ID", id) })))
            {
                var dt = new DataTable(book);
                da.Fill(dt);
                return dt;
            }
        }
    }
}
