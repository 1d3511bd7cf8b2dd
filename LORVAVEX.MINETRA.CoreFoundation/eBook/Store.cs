/*
 * Maps objects of a type T to rows of one SQL Server table by reflection: an int identity key
 * column plus one nullable column for every writable property whose type has a SQL mapping. The
 * constructor picks those properties, resolves the connection string and creates the table when it
 * is missing. Save writes every mapped property as a parameter, FindBy turns the set values of a
 * filter object into an AND of equalities, and Select and Get read rows back through Read. DbValue
 * and Read mirror each other, so null strings, zero chars and DateTime.MinValue are stored as NULL
 * and come back as the type's default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer
{
    /// <summary>
    /// Keeps entity objects of type T in one table of the System (eBook) database: an Id identity
    /// column and one column per simple property. The table is created on first use.
    /// </summary>
    internal class CLS_Store<T> where T : new()
    {
        private readonly string m_Table;
        private readonly string m_ConnectionString;
        private readonly PropertyInfo[] m_Props;
        /// <summary>
        /// The key property must be an int, because Save casts its value to int.
        /// </summary>
        private readonly PropertyInfo m_Id;

        internal CLS_Store(string Table, string ConnectionString, string Key = "Id")
        {
            m_Table = Table;
            m_Id = typeof(T).GetProperty(Key);
            // Properties with no SQL mapping, and read-only ones, are neither stored nor read.
            m_Props = typeof(T).GetProperties().Where(p => p.CanWrite && p.Name != Key && SqlType(p.PropertyType) != null).ToArray();
            // A null or empty connection string falls back to the global system connection string.
            m_ConnectionString = string.IsNullOrEmpty(ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
            if (!SqlHelper.TableExists(m_Table, m_ConnectionString))
                SqlHelper.ExecuteNonQuery(string.Format("CREATE TABLE [{0}] ([{2}] INT IDENTITY(1,1) NOT NULL PRIMARY KEY{1})", m_Table,
                    string.Concat(m_Props.Select(p => string.Format(", [{0}] {1} NULL", p.Name, SqlType(p.PropertyType)))), Key), m_ConnectionString);
        }

        /// <summary>
        /// Nullable types map like their underlying type; double and decimal share DECIMAL(18,6);
        /// null means the property is skipped.
        /// </summary>
        private static string SqlType(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string)) return "NVARCHAR(MAX)";
            if (t == typeof(int) || t.IsEnum) return "INT";
            if (t == typeof(bool)) return "BIT";
            if (t == typeof(decimal) || t == typeof(double)) return "DECIMAL(18,6)";
            if (t == typeof(DateTime)) return "DATETIME";
            if (t == typeof(byte[])) return "VARBINARY(MAX)";
            if (t == typeof(char)) return "NCHAR(1)";
            return null;
        }

        /// <summary>
        /// Converts a property value to its parameter value: enums become their int value, and '\0'
        /// and DateTime.MinValue become NULL.
        /// </summary>
        private static object DbValue(PropertyInfo p, object o)
        {
            object v = p.GetValue(o);
            if (v == null) return DBNull.Value;
            if (v is Enum) return Convert.ToInt32(v);
            if (v is char) return (char)v == '\0' ? (object)DBNull.Value : v.ToString();
            if (v is DateTime && (DateTime)v == DateTime.MinValue) return DBNull.Value;
            return v;
        }

        /// <summary>Inserts (Id 0) or updates the object and returns its Id.</summary>
        internal int Save(T Item)
        {
            Hashtable p = new Hashtable();
            // Parameters @p0, @p1 and so on follow m_Props order, which is also the column order
            // in the INSERT and UPDATE text.
            for (int i = 0; i < m_Props.Length; i++) p.Add("@p" + i, DbValue(m_Props[i], Item));
            int id = (int)m_Id.GetValue(Item);
            // A positive Id updates; 0 or a negative Id inserts.
            if (id > 0)
            {
                p.Add("@Id", id);
                // Every mapped column is overwritten, so properties left null on Item clear the
                // stored values; the given Id is returned whether or not a row matched.
                SqlHelper.ExecuteDatatable(string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = @Id; SELECT @@ROWCOUNT", m_Table,
                    string.Join(", ", m_Props.Select((x, i) => string.Format("[{0}] = @p{1}", x.Name, i))), m_Id.Name), p, m_ConnectionString, 0);
                return id;
            }
            // SCOPE_IDENTITY returns the identity value this insert generated; for example, the
            // first row of a new table gets 1.
            id = Convert.ToInt32(SqlHelper.ExecuteDatatable(string.Format("INSERT INTO [{0}] ({1}) VALUES ({2}); SELECT CAST(SCOPE_IDENTITY() AS INT)", m_Table,
                string.Join(", ", m_Props.Select(x => "[" + x.Name + "]")), string.Join(", ", m_Props.Select((x, i) => "@p" + i))), p, m_ConnectionString, 0).Rows[0][0]);
            // Writing the Id back means a second Save of the same object updates instead of
            // inserting again.
            m_Id.SetValue(Item, id);
            return id;
        }

        internal void Delete(int Id)
        {
            SqlHelper.ExecuteDatatable(string.Format("DELETE FROM [{0}] WHERE [{1}] = @Id; SELECT @@ROWCOUNT", m_Table, m_Id.Name), new Hashtable { { "@Id", Id } }, m_ConnectionString, 0);
        }

        internal T Get(int Id)
        {
            // Returns the default of T when no row has that Id.
            return Select("[" + m_Id.Name + "] = @Id", new Hashtable { { "@Id", Id } }).FirstOrDefault();
        }

        /// <summary>The rows equal to the filter's set values (strings not null, numbers not 0).</summary>
        internal List<T> FindBy(T Filter)
        {
            Hashtable p = new Hashtable();
            List<string> where = new List<string>();
            foreach (PropertyInfo x in m_Props.Concat(new[] { m_Id }))
            {
                object v = x.GetValue(Filter);
                // Any non-null string is a filter, even an empty one; ints and decimals filter
                // only when non-zero; bools, enums, dates and byte arrays never filter.
                if ((v is string) || (v is int && (int)v != 0) || (v is decimal && (decimal)v != 0))
                {
                    where.Add(string.Format("[{0}] = @{0}", x.Name));
                    p.Add("@" + x.Name, v);
                }
            }
            // With no set values, the condition is "1 = 1" and every row is returned; a filter
            // with only Code "X" gives "[Code] = @Code".
            return Select(where.Count == 0 ? "1 = 1" : string.Join(" AND ", where), p);
        }

        internal List<T> Select(string Where, Hashtable Params)
        {
            // Where is inserted as raw SQL text; rows come back ordered by the key, and null
            // Params are replaced with an empty table of parameters.
            DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM [{0}] WHERE {1} ORDER BY [{2}]", m_Table, Where, m_Id.Name), Params ?? new Hashtable(), m_ConnectionString, 0);
            return dt.Rows.Cast<DataRow>().Select(r => Read(r)).ToList();
        }

        internal DataTable Table(string Columns)
        {
            // Columns is raw select-list text, so aliases such as "Descripcion AS Description"
            // pass straight through.
            return SqlHelper.ExecuteDatatable(string.Format("SELECT {1} FROM [{0}] ORDER BY [{2}]", m_Table, Columns, m_Id.Name), m_ConnectionString);
        }

        private T Read(DataRow r)
        {
            T o = new T();
            m_Id.SetValue(o, Convert.ToInt32(r[m_Id.Name]));
            foreach (PropertyInfo x in m_Props)
            {
                // Missing columns and NULL values leave the property at its default, such as
                // DateTime.MinValue or '\0'.
                if (!r.Table.Columns.Contains(x.Name) || r[x.Name] == DBNull.Value) continue;
                Type t = Nullable.GetUnderlyingType(x.PropertyType) ?? x.PropertyType;
                object v = r[x.Name];
                // Enums are rebuilt from the int value, chars take the first character, byte
                // arrays are kept as read, and other types are converted, such as a DECIMAL column
                // to double.
                x.SetValue(o, t.IsEnum ? Enum.ToObject(t, Convert.ToInt32(v)) : t == typeof(char) ? v.ToString().FirstOrDefault() : t == typeof(byte[]) ? v : Convert.ChangeType(v, t));
            }
            return o;
        }
    }
}
