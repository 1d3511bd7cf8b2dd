// Stand-in for SQL Server: rewrites the T-SQL forms that the project sends into PostgreSQL, and the catalog it needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;

class Translator
{
    readonly Session m_s; readonly Scope m_sc; readonly IDictionary<string, string> m_names;
    public List<object> Pars = new List<object>(); public List<string> NewNames; public string TempCreated; string m_pre = "", m_post = "", m_table, m_tkey;
    public Translator(Session s, Scope sc, IDictionary<string, string> names) { m_s = s; m_sc = sc; m_names = names; }

    static Tok R(string s) => new Tok(K.R, s);
    static Tok P(string s) => new Tok(K.P, s);
    static int Close(List<Tok> l, int open) { int d = 0; for (int i = open; i < l.Count; i++) { if (l[i].U == "(") d++; else if (l[i].U == ")" && --d == 0) return i; } return l.Count - 1; }
    static List<Tok> Range(List<Tok> l, int a, int b) => l.Skip(a).Take(b - a).ToList();
    Tok Bind(object v) { Pars.Add(v); return R("$" + Pars.Count); }

    public static NpgsqlParameter Param(object v)
    {
        switch (v)
        {
            case null: return new NpgsqlParameter { Value = DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown };
            case string s: return new NpgsqlParameter { Value = s, NpgsqlDbType = NpgsqlDbType.Unknown };
            case byte b: return new NpgsqlParameter { Value = (short)b };
            case DateTimeOffset o: return new NpgsqlParameter { Value = o.ToUniversalTime() };
            case DateTime d: return new NpgsqlParameter { Value = DateTime.SpecifyKind(d, DateTimeKind.Unspecified), NpgsqlDbType = NpgsqlDbType.Timestamp };
            default: return new NpgsqlParameter { Value = v };
        }
    }

    public static string MapType(List<Tok> l, ref int j, bool ddl)
    {
        string u = l[j].T.ToUpperInvariant(), arg = null; j++;
        if (u == "DOUBLE" && j < l.Count && l[j].U == "PRECISION") j++;
        if (j < l.Count && l[j].U == "(") { int c = Close(l, j); arg = string.Join("", Range(l, j + 1, c).Select(x => x.T)).ToUpperInvariant(); j = c + 1; }
        switch (u)
        {
            case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR": case "NTEXT": case "TEXT": case "SYSNAME": case "XML": case "SQL_VARIANT":
                // In DDL every character type becomes citext, so the declared length is dropped. A
                // value longer than that length is stored whole, where SQL Server rejects it with
                // a truncation error. Xml and sql_variant columns become plain text.
                return ddl ? "citext" : arg != null && arg != "MAX" && !u.EndsWith("TEXT") ? "varchar(" + arg + ")" : "text";
            case "DATETIME": case "SMALLDATETIME": case "DATETIME2": return ddl ? "timestamp(3)" : "timestamp";
            case "DATETIMEOFFSET": return "timestamptz";
            case "BIT": return "boolean";
            case "TINYINT": return "smallint";
            case "MONEY": return "numeric(19,4)";
            case "SMALLMONEY": return "numeric(10,4)";
            case "FLOAT": case "DOUBLE": return "double precision";
            case "UNIQUEIDENTIFIER": return "uuid";
            // Rowversion and timestamp columns become plain bytea. SQL Server fills such a column
            // itself and changes it on every insert and update; here it holds only what is written
            // to it.
            case "VARBINARY": case "BINARY": case "IMAGE": case "ROWVERSION": case "TIMESTAMP": return "bytea";
            case "DECIMAL": case "NUMERIC": return arg != null ? "numeric(" + arg + ")" : "numeric(18,0)";
            case "INT": return "integer";
            default: return u.ToLowerInvariant() + (arg != null ? "(" + arg + ")" : "");
        }
    }

    public string Translate(List<Tok> a)
    {
        var l = Clean(a);
        string u0 = l[0].U, u1 = l.Count > 1 ? l[1].U : null; bool noFrom = u0 == "DELETE" && u1 != "FROM" && !l.Any(x => x.U == "FROM");
        if (u0 == "CREATE" && u1 == "TABLE") l = CreateTable(l);
        else if (u0 == "ALTER" && u1 == "TABLE") l = AlterTable(l);
        else if (u0 == "CREATE" && l.FindIndex(x => x.U == "INDEX") is int ix && ix > 0 && ix < 4) l = CreateIndex(l, ix);
        else if (u0 == "ALTER" && u1 == "VIEW") l.InsertRange(0, new[] { R("CREATE OR REPLACE") }); 
        else if ((u0 == "DELETE" || u0 == "UPDATE") && l.Any(x => x.U == "FROM")) l = JoinDml(l);
        if (u0 == "ALTER" && u1 == "VIEW") l.RemoveRange(1, 1);
        if (u0 == "UPDATE") StripSetAliases(l);
        if (noFrom) l.Insert(1, R("FROM"));
        if (u0 == "TRUNCATE") l.Add(R("RESTART IDENTITY"));
        if (u0 == "SELECT")
        {
            int into = l.FindIndex(x => x.U == "INTO");
            if (into > 0 && into + 1 < l.Count && l[into + 1].T.StartsWith("#")) { l.Insert(into + 1, R("TEMP")); TempCreated = l[into + 2].T.ToLowerInvariant(); }
        }
        l = Exprs(l);
        l = Top(l);
        return m_pre + Emit(l) + m_post;
    }

    static readonly HashSet<string> s_hints = new HashSet<string>("NOLOCK ROWLOCK UPDLOCK READPAST HOLDLOCK TABLOCK TABLOCKX READUNCOMMITTED XLOCK PAGLOCK INDEX NOWAIT".Split(' '));
    List<Tok> Clean(List<Tok> a)
    {
        var l = new List<Tok>();
        for (int i = 0; i < a.Count; i++)
        {
            var t = a[i];
            if ((t.K == K.W || t.K == K.Q) && t.T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < a.Count && a[i + 1].T == ".")
            { if (l.Count > 1 && l[l.Count - 1].T == "." && l[l.Count - 2].K != K.P) l.RemoveRange(l.Count - 2, 2); i++; continue; }
            if ((t.K == K.W || t.K == K.Q) && i + 2 < a.Count && a[i + 1].T == "." && a[i + 2].T == ".") { i += 2; continue; }
            if (t.K == K.P && t.T == "." && i + 1 < a.Count && a[i + 1].T == "." && l.Count == 0) { i++; continue; }
            // COLLATE and the collation name after it are dropped. The comparison then uses the
            // column's own type instead of the named collation, as SQL Server would.
            if (t.U == "COLLATE") { i++; continue; }
            // A trailing OPTION (...) clause is dropped whole, so its query hints have no effect
            // here.
            if (t.U == "OPTION" && i + 1 < a.Count && a[i + 1].U == "(") { i = Close(a, i + 1); continue; }
            // Table hints are removed, so their locking effects do not happen here, unlike SQL
            // Server. For example, UPDLOCK no longer holds update locks and READPAST no longer
            // skips locked rows.
            if ((t.U == "WITH" && i + 2 < a.Count && a[i + 1].U == "(" && s_hints.Contains(a[i + 2].U ?? "")) || (t.U == "(" && i + 1 < a.Count && s_hints.Contains(a[i + 1].U ?? "") && l.Count > 0 && l[l.Count - 1].K != K.P && l[l.Count - 1].K != K.W || t.U == "(" && i + 1 < a.Count && a[i + 1].U == "NOLOCK"))
            { i = Close(a, t.U == "WITH" ? i + 1 : i); continue; }
            if (t.K == K.W && (t.U == "SYSOBJECTS")) { l.Add(R("tds_sysobjects")); continue; }
            if (t.K == K.W && t.U == "SYS" && i + 2 < a.Count && a[i + 1].T == ".") { l.Add(R(a[i + 2].U == "TABLES" ? "tds_systables" : a[i + 2].U == "COLUMNS" ? "tds_syscolumns" : a[i + 2].U == "INDEXES" ? "tds_sysindexes" : "tds_sysobjects")); i += 2; continue; }
            if (t.K == K.W && t.U == "INFORMATION_SCHEMA") { l.Add(R("tds_info")); continue; }
            l.Add(t);
        }
        return l;
    }

    List<Tok> ColDef(List<Tok> d, bool add)
    {
        var o = new List<Tok>();
        if (new[] { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX" }.Contains(d[0].U))
        {
            if (add) o.Add(R("ADD"));
            for (int i = 0; i < d.Count; i++)
            {
                if (d[i].U == "CLUSTERED" || d[i].U == "NONCLUSTERED" || d[i].U == "ASC" || d[i].U == "DESC") continue;
                if (d[i].U == "WITH" && i + 1 < d.Count && d[i + 1].U == "(") { i = Close(d, i + 1); continue; }
                if (d[i].U == "ON") break;
                o.Add(d[i]);
            }
            return o;
        }
        if (add) o.Add(R("ADD COLUMN"));
        (NewNames ??= new List<string>()).Add(d[0].T);
        if (m_tkey != null) NewNames.Add(m_tkey + "|" + d[0].T);
        o.Add(d[0]); int j = 1;
        var ty = MapType(d, ref j, true); o.Add(R(ty));
        for (; j < d.Count; j++)
        {
            var u = d[j].U;
            if (u == "IDENTITY")
            {
                string s = "1", inc = "1";
                if (j + 1 < d.Count && d[j + 1].U == "(") { int c = Close(d, j + 1); var ar = Session.Split(Range(d, j + 2, c)); s = string.Join("", ar[0].Select(x => x.T)); if (ar.Count > 1) inc = string.Join("", ar[1].Select(x => x.T)); j = c; }
                if (ty == "integer" || ty == "bigint" || ty == "smallint") o.Add(R("GENERATED BY DEFAULT AS IDENTITY (START WITH " + s + " INCREMENT BY " + inc + ")"));
                else
                {   // numeric(9,0) IDENTITY: a sequence owned by the column
                    var seq = "\"" + (m_table.Trim('"') + "_" + d[0].T + "_seq").ToLowerInvariant() + "\"";
                    m_pre += "CREATE " + (m_table.StartsWith("\"#") ? "TEMP " : "") + "SEQUENCE IF NOT EXISTS " + seq + " START " + s + " INCREMENT " + inc + "; ";
                    m_post += "; ALTER SEQUENCE " + seq + " OWNED BY " + m_table + "." + Emit(new List<Tok> { d[0] });
                    o.Add(R("DEFAULT nextval('" + seq + "')"));
                }
            }
            else if (u != "CLUSTERED" && u != "NONCLUSTERED" && u != "ROWGUIDCOL" && u != "SPARSE") o.Add(d[j]);
        }
        return o;
    }

    List<Tok> CreateTable(List<Tok> l)
    {
        int open = l.FindIndex(x => x.U == "("), close = Close(l, open);
        var o = new List<Tok> { l[0] }; m_table = Emit(Range(l, 2, open));
        if (l[2].T.StartsWith("#")) { o.Add(R("TEMP")); TempCreated = l[2].T.ToLowerInvariant(); } else { (NewNames ??= new List<string>()).Add(l[open - 1].T); m_tkey = l[open - 1].T.ToLowerInvariant(); }
        o.AddRange(Range(l, 1, open)); o.Add(P("("));
        var defs = Session.Split(Range(l, open + 1, close));
        for (int i = 0; i < defs.Count; i++) { if (defs[i].Count == 0) continue; if (o[o.Count - 1].U != "(") o.Add(P(",")); o.AddRange(ColDef(defs[i], false)); }
        o.Add(P(")"));
        return o;
    }

    /// <summary>Index names are kept per table, as SQL Server does.</summary>
    static List<Tok> CreateIndex(List<Tok> l, int ix)
    {
        var o = new List<Tok>(); int on = l.FindIndex(x => x.U == "ON"), open = l.FindIndex(on, x => x.U == "(");
        for (int i = 0; i < l.Count; i++)
        {
            var u = l[i].U;
            if (u == "CLUSTERED" || u == "NONCLUSTERED") continue;
            if (i == ix + 1) { o.Add(new Tok(K.Q, l[on + 1].T + "_" + l[i].T)); continue; }
            if (i > open && u == "WITH" && i + 1 < l.Count && l[i + 1].U == "(") { i = Close(l, i + 1); continue; }
            if (i > open && u == "ON") break;
            o.Add(l[i]);
        }
        return o;
    }

    List<Tok> AlterTable(List<Tok> l)
    {
        int k = l.FindIndex(2, x => x.U == "ADD" || x.U == "ALTER");
        if (k < 0) return l;
        var o = Range(l, 0, k); m_table = Emit(Range(l, 2, k));
        if (l[k].U == "ADD")
        {
            var defs = Session.Split(Range(l, k + 1, l.Count));
            for (int i = 0; i < defs.Count; i++) { if (i > 0) o.Add(P(",")); o.AddRange(ColDef(defs[i], true)); }
            return o;
        }
        var col = l[k + 2]; int j = k + 3; var ty = MapType(l, ref j, true);
        o.AddRange(new[] { R("ALTER COLUMN"), col, R("TYPE " + ty + " USING"), col, R("::" + ty) });
        if (j + 1 < l.Count && l[j].U == "NOT") o.AddRange(new[] { P(","), R("ALTER COLUMN"), col, R("SET NOT NULL") });
        else if (j < l.Count && l[j].U == "NULL") o.AddRange(new[] { P(","), R("ALTER COLUMN"), col, R("DROP NOT NULL") });
        return o;
    }

    static void StripSetAliases(List<Tok> l)
    {
        int set = l.FindIndex(x => x.U == "SET"); if (set < 0) return;
        for (int i = set + 1; i + 3 < l.Count; i++)
        {
            if ((l[i - 1].U == "SET" || l[i - 1].U == ",") && l[i + 1].T == "." && l[i + 3].T == "=") l.RemoveRange(i, 2);
            if (l[i].U == "FROM" || l[i].U == "WHERE") break;
        }
    }

    /// <summary>DELETE x FROM a x JOIN b ON c WHERE w / UPDATE x SET .. FROM a x JOIN b ON c: PostgreSQL's USING / FROM forms.</summary>
    static List<Tok> JoinDml(List<Tok> l)
    {
        bool del = l[0].U == "DELETE"; int i = 1;
        if (del && l[i].U == "FROM") i++;
        var target = l[i]; int from = -1, where = l.Count, d = 0;
        for (int k = i + 1; k < l.Count; k++)
        {
            if (l[k].U == "(") d++; else if (l[k].U == ")") d--;
            else if (d == 0 && l[k].U == "FROM" && from < 0) from = k;
            else if (d == 0 && l[k].U == "WHERE" && from > 0) { where = k; break; }
        }
        if (from < 0) return l;
        // the FROM items: [table alias] then (JOIN table alias ON cond)*
        var items = new List<List<Tok>>(); var conds = new List<List<Tok>>(); var cur = new List<Tok>(); List<Tok> cond = null; d = 0;
        for (int k = from + 1; k < where; k++)
        {
            var u = l[k].U;
            if (u == "(") d++; else if (u == ")") d--;
            if (d == 0 && (u == "JOIN" || u == ",")) { items.Add(cur); if (cond != null) conds.Add(cond); cur = new List<Tok>(); cond = null; continue; }
            if (d == 0 && (u == "INNER" || u == "LEFT" || u == "RIGHT" || u == "OUTER" || u == "CROSS") ) continue;
            if (d == 0 && u == "ON" && cond == null) { cond = new List<Tok>(); continue; }
            (cond ?? cur).Add(l[k]);
        }
        items.Add(cur); if (cond != null) conds.Add(cond);
        int ti = items.FindIndex(it => it.Count > 0 && (string.Equals(it[it.Count - 1].T, target.T, StringComparison.OrdinalIgnoreCase) || string.Equals(it[0].T, target.T, StringComparison.OrdinalIgnoreCase)));
        if (ti < 0) ti = 0;
        var o = new List<Tok> { l[0] };
        if (del) o.Add(R("FROM")); 
        o.AddRange(items[ti]);
        if (!del) o.AddRange(Range(l, i + 1, from));
        var others = items.Where((x, k) => k != ti).ToList();
        if (others.Count > 0) { o.Add(R(del ? "USING" : "FROM")); for (int k = 0; k < others.Count; k++) { if (k > 0) o.Add(P(",")); o.AddRange(others[k]); } }
        var w = conds.Select(c => c).ToList(); if (where < l.Count) w.Add(Range(l, where + 1, l.Count));
        for (int k = 0; k < w.Count; k++) { o.Add(R(k == 0 ? "WHERE" : "AND")); o.Add(P("(")); o.AddRange(w[k]); o.Add(P(")")); }
        return o;
    }

    static readonly Dictionary<string, string> s_styles = new Dictionary<string, string>
    {
        ["108"] = "HH24:MI:SS", ["126"] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", ["127"] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", ["112"] = "YYYYMMDD",
        ["103"] = "DD/MM/YYYY", ["101"] = "MM/DD/YYYY", ["120"] = "YYYY-MM-DD HH24:MI:SS", ["121"] = "YYYY-MM-DD HH24:MI:SS.MS",
        ["23"] = "YYYY-MM-DD", ["105"] = "DD-MM-YYYY", ["104"] = "DD.MM.YYYY", ["102"] = "YYYY.MM.DD", ["111"] = "YYYY/MM/DD", ["114"] = "HH24:MI:SS:MS",
    };

    List<Tok> Exprs(List<Tok> l)
    {
        for (int i = 0; i < l.Count; i++)
        {
            var t = l[i]; if (t.K != K.W) continue;
            bool call = i + 1 < l.Count && l[i + 1].U == "(";
            switch (t.U)
            {
                case "ISNULL": case "COALESCE":
                    if (call)
                    {   // a number literal as the fallback takes the type of the first argument (bit columns are boolean here)
                        l[i] = R("COALESCE"); int c = Close(l, i + 1), d = 0;
                        for (int k = i + 2; k < c; k++) { if (l[k].U == "(") d++; else if (l[k].U == ")") d--; else if (d == 0 && l[k].U == "," && l[k + 1].K == K.N && k + 2 == c) l[k + 1] = new Tok(K.S, l[k + 1].T); }
                    }
                    break;
                case "DATALENGTH": if (call) l[i] = R("octet_length"); break;
                // XACT_STATE() gives only 1 or 0, from the session's transaction count. SQL Server
                // also gives -1 for a transaction that can no longer commit.
                case "XACT_STATE": if (call) { l.RemoveRange(i, 3); l.Insert(i, R(m_s.TranCount > 0 ? "1" : "0")); } break;
                // SCOPE_IDENTITY() becomes tds_identity(), that is PostgreSQL's lastval(). That is
                // the last value drawn from any sequence in the session, including one drawn by a
                // trigger or another scope. SQL Server limits the value to identity inserts in the
                // current scope.
                case "SCOPE_IDENTITY": if (call) { l.RemoveRange(i, Close(l, i + 1) - i + 1); l.Insert(i, R("tds_identity()")); } break;
                case "ERROR_MESSAGE": case "ERROR_NUMBER": case "ERROR_LINE": case "ERROR_SEVERITY": case "ERROR_STATE": case "ERROR_PROCEDURE":
                    if (call)
                    {
                        l.RemoveRange(i, Close(l, i + 1) - i + 1);
                        // Apart from ERROR_MESSAGE, these functions give fixed values whenever an
                        // error is set. ERROR_NUMBER is 50000, ERROR_SEVERITY is 16,
                        // ERROR_PROCEDURE is NULL, and ERROR_LINE and ERROR_STATE are 1. SQL
                        // Server reports the real values of the caught error.
                        l.Insert(i, t.U == "ERROR_MESSAGE" ? (m_sc.ErrMsg == null ? R("NULL::text") : Bind(m_sc.ErrMsg)) : R(m_sc.ErrMsg == null ? "NULL::int" : t.U == "ERROR_NUMBER" ? "50000" : t.U == "ERROR_SEVERITY" ? "16" : t.U == "ERROR_PROCEDURE" ? "NULL::text" : "1"));
                    }
                    break;
                case "COUNT": if (call) { int c = Close(l, i + 1); l[i] = R("count"); l.Insert(c + 1, R("::int")); l.Insert(c + 1, P(")")); l.Insert(i, P("(")); i++; } break;
                case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME":
                    if (call && l[i + 2].K == K.W)
                    {   // a day number (0, DATEDIFF(..)) where a date goes counts days from 1900-01-01
                        l[i + 2] = new Tok(K.S, l[i + 2].T.ToLowerInvariant()); int c = Close(l, i + 1);
                        var ar = Session.Split(Range(l, i + 2, c)); var o = new List<Tok> { l[i], P("(") };
                        for (int k = 0; k < ar.Count; k++)
                        {
                            if (k > 0) o.Add(P(","));
                            bool day = k >= (t.U == "DATEADD" ? 2 : t.U == "DATEDIFF" ? 1 : 9) && (ar[k].Count == 1 && ar[k][0].K == K.N || ar[k][0].U == "DATEDIFF");
                            if (day) { o.Add(R("timestamp '1900-01-01' + interval '1 day' *")); o.Add(P("(")); }
                            o.AddRange(ar[k]); if (day) o.Add(P(")"));
                        }
                        o.Add(P(")")); l.RemoveRange(i, c - i + 1); l.InsertRange(i, o);
                    }
                    break;
                case "IIF":
                    if (call)
                    {
                        int c = Close(l, i + 1); var ar = Session.Split(Range(l, i + 2, c)); var o = new List<Tok> { R("CASE WHEN") };
                        o.AddRange(ar[0]); o.Add(R("THEN")); o.AddRange(ar[1]); o.Add(R("ELSE")); o.AddRange(ar[2]); o.Add(R("END"));
                        l.RemoveRange(i, c - i + 1); l.InsertRange(i, o);
                    }
                    break;
                case "CAST": case "TRY_CAST":
                    if (call)
                    {
                        int c = Close(l, i + 1), d = 0, asAt = -1;
                        for (int k = i + 2; k < c; k++) { if (l[k].U == "(") d++; else if (l[k].U == ")") d--; else if (d == 0 && l[k].U == "AS") asAt = k; }
                        if (asAt > 0) { int j = asAt + 1; var ty = MapType(l, ref j, false); l.RemoveRange(asAt + 1, c - asAt - 1); l.Insert(asAt + 1, R(ty)); }
                        // TRY_CAST becomes a plain CAST, so a value that cannot convert raises an
                        // error instead of giving NULL as SQL Server does.
                        l[i] = R("CAST");
                    }
                    break;
                case "CONVERT": case "TRY_CONVERT":
                    if (call)
                    {
                        // TRY_CONVERT likewise becomes a plain CAST or to_char/to_timestamp, so a
                        // failing conversion raises an error instead of giving NULL. A style
                        // number missing from s_styles is ignored, where SQL Server would format
                        // by it.
                        int c = Close(l, i + 1); var ar = Session.Split(Range(l, i + 2, c)); int j = 0; var ty = MapType(ar[0], ref j, false);
                        var o = new List<Tok>(); string style = ar.Count > 2 ? ar[2][0].T : null;
                        if (style != null && s_styles.TryGetValue(style, out var fmt) && (ty == "text" || ty.StartsWith("varchar")))
                        { o.Add(R("CAST")); o.Add(P("(")); o.Add(R("to_char")); o.Add(P("(")); o.AddRange(ar[1]); o.Add(R(", '" + fmt.Replace("'", "''") + "'")); o.Add(P(")")); o.Add(R("AS " + ty)); o.Add(P(")")); }
                        else if (style != null && s_styles.TryGetValue(style, out fmt) && ty.StartsWith("timestamp"))
                        { o.Add(R("to_timestamp")); o.Add(P("(")); o.AddRange(ar[1]); o.Add(R(", '" + fmt + "'")); o.Add(P(")")); o.Add(R("::timestamp")); }
                        else { o.Add(R("CAST")); o.Add(P("(")); o.AddRange(ar[1]); o.Add(R("AS " + ty)); o.Add(P(")")); }
                        l.RemoveRange(i, c - i + 1); l.InsertRange(i, o);
                    }
                    break;
            }
        }
        return l;
    }

    static List<Tok> Top(List<Tok> l)
    {
        var o = new List<Tok>(); var pend = new List<(int d, List<Tok> n)>(); int d = 0;
        void Flush(int depth) { for (int k = pend.Count - 1; k >= 0; k--) if (pend[k].d == depth) { o.Add(R("LIMIT")); o.Add(P("(")); o.AddRange(pend[k].n); o.Add(P(")")); pend.RemoveAt(k); } }
        for (int i = 0; i < l.Count; i++)
        {
            var t = l[i];
            if (t.U == "(") d++;
            else if (t.U == ")") { Flush(d); d--; }
            else if (t.U == "TOP" && o.Count > 0 && (o[o.Count - 1].U == "SELECT" || o[o.Count - 1].U == "DISTINCT" || o[o.Count - 1].U == "ALL"))
            {
                List<Tok> n;
                if (l[i + 1].U == "(") { int c = Close(l, i + 1); n = Range(l, i + 2, c); i = c; } else { n = new List<Tok> { l[i + 1] }; i++; }
                // For TOP n PERCENT the whole TOP clause is dropped and no LIMIT is added, so
                // every row comes back. SQL Server returns only that percentage of the rows.
                if (i + 1 < l.Count && l[i + 1].U == "PERCENT") { i++; continue; }
                pend.Add((d, n)); continue;
            }
            o.Add(t);
        }
        Flush(0);
        return o;
    }

    string Emit(List<Tok> l)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < l.Count; i++)
        {
            var t = l[i]; if (sb.Length > 0) sb.Append(' ');
            switch (t.K)
            {
                case K.W: sb.Append(t.T[0] == '#' ? "\"" + t.T.ToLowerInvariant() + "\"" : t.T.ToLowerInvariant()); break;
                case K.Q: sb.Append('"').Append(t.T.ToLowerInvariant().Replace("\"", "\"\"")).Append('"'); break;
                case K.S: sb.Append('\'').Append(t.T.Replace("'", "''")).Append('\''); break;
                case K.N: sb.Append(t.T.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "'\\x" + t.T.Substring(2) + "'::bytea" : t.T); break;
                case K.V:
                    {
                        if (m_sc.TableVars.Contains(t.T.ToLowerInvariant())) { sb.Append("\"#" + t.T.ToLowerInvariant() + "\""); break; }
                        var v = m_sc.Vars.TryGetValue(t.T, out var x) ? x : throw new SqlErr("Must declare the scalar variable \"" + t.T + "\".");
                        sb.Append(Bind(v).T);
                        if (v == null && m_sc.Types.TryGetValue(t.T, out var ty)) sb.Append("::" + ty);
                        else if ((v == null || v is string) && i + 1 < l.Count && l[i + 1].U == "IS") sb.Append("::text");
                        break;
                    }
                case K.X:
                    // @@ERROR gives only 0 or 50000, not the number of the last error as in SQL
                    // Server. @@VERSION and @@SERVERNAME are fixed strings, and any other @@ name
                    // throws.
                    sb.Append(t.T switch
                    {
                        "@@IDENTITY" => "tds_identity()",
                        "@@ROWCOUNT" => m_s.RowCount.ToString(),
                        "@@TRANCOUNT" => m_s.TranCount.ToString(),
                        "@@ERROR" => m_sc.ErrMsg == null ? "0" : "50000",
                        "@@FETCH_STATUS" => m_s.FetchStatus.ToString(),
                        "@@SPID" => "pg_backend_pid()",
                        "@@VERSION" => "'Microsoft SQL Server stand-in on PostgreSQL'",
                        "@@SERVERNAME" => "'SQLSTANDIN'",
                        _ => throw new SqlErr("Unsupported " + t.T)
                    });
                    break;
                default: sb.Append(t.T); break;
            }
        }
        return sb.ToString();
    }
}

partial class Session
{
    /// <summary>
    /// ISNUMERIC here accepts only plain signed decimal numerals. SQL Server also gives 1 for other
    /// forms, such as exponent notation or a lone currency sign. SERVERPROPERTY returns fixed
    /// strings for three property names and the server name for every other name.
    /// </summary>
    const string Setup = @"
CREATE EXTENSION IF NOT EXISTS citext;
UPDATE pg_cast SET castcontext='i' WHERE castsource='int4'::regtype AND casttarget='bool'::regtype AND castcontext<>'i';
DO $$ BEGIN CREATE CAST (numeric AS boolean) WITH INOUT AS ASSIGNMENT; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
CREATE TABLE IF NOT EXISTS tds_procs(name text PRIMARY KEY, def text, kind text);
CREATE TABLE IF NOT EXISTS tds_names(lname text PRIMARY KEY, name text);
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql AS 'SELECT localtimestamp(3)';
CREATE OR REPLACE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql AS 'SELECT localtimestamp';
CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql AS 'SELECT (now() AT TIME ZONE ''utc'')::timestamp(3)';
CREATE OR REPLACE FUNCTION len(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
CREATE OR REPLACE FUNCTION charindex(text, text, int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN strpos(substr($2, $3), $1) = 0 THEN 0 ELSE strpos(substr($2, $3), $1) + $3 - 1 END';
CREATE OR REPLACE FUNCTION replicate(text, int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat($1, $2)';
CREATE OR REPLACE FUNCTION space(int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat('' '', $1)';
CREATE OR REPLACE FUNCTION newid() RETURNS uuid LANGUAGE sql AS 'SELECT gen_random_uuid()';
CREATE OR REPLACE FUNCTION db_name() RETURNS text LANGUAGE sql AS 'SELECT current_database()';
CREATE OR REPLACE FUNCTION isnumeric(text) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT CASE WHEN $1 ~ '^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)\s*$' THEN 1 ELSE 0 END$$;
CREATE OR REPLACE FUNCTION year(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM $1)::int';
CREATE OR REPLACE FUNCTION month(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM $1)::int';
CREATE OR REPLACE FUNCTION day(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM $1)::int';
CREATE OR REPLACE FUNCTION tds_part(text) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE lower($1) WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter' WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'dy' THEN 'doy' WHEN 'dayofyear' THEN 'doy' WHEN 'y' THEN 'doy' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'dw' THEN 'dow' WHEN 'weekday' THEN 'dow' WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute' WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond' ELSE lower($1) END$$;
CREATE OR REPLACE FUNCTION dateadd(text, numeric, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT CASE tds_part($1) WHEN 'quarter' THEN $3 + ($2 * 3) * interval '1 month' WHEN 'doy' THEN $3 + $2 * interval '1 day' WHEN 'dow' THEN $3 + $2 * interval '1 day' WHEN 'millisecond' THEN $3 + $2 * interval '1 millisecond' ELSE $3 + $2 * ('1 ' || tds_part($1))::interval END$$;
CREATE OR REPLACE FUNCTION datepart(text, timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT CASE tds_part($1) WHEN 'dow' THEN extract(dow FROM $2)::int + 1 ELSE date_part(tds_part($1), $2)::int END$$;
CREATE OR REPLACE FUNCTION datediff(text, timestamp, timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT CASE tds_part($1)
  WHEN 'year' THEN extract(year FROM $3)::int - extract(year FROM $2)::int
  WHEN 'quarter' THEN (extract(year FROM $3)::int * 4 + extract(quarter FROM $3)::int) - (extract(year FROM $2)::int * 4 + extract(quarter FROM $2)::int)
  WHEN 'month' THEN (extract(year FROM $3)::int * 12 + extract(month FROM $3)::int) - (extract(year FROM $2)::int * 12 + extract(month FROM $2)::int)
  WHEN 'week' THEN (date_trunc('week', $3 + interval '1 day')::date - date_trunc('week', $2 + interval '1 day')::date) / 7
  WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)::int
  WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)::int
  WHEN 'second' THEN extract(epoch FROM date_trunc('second', $3) - date_trunc('second', $2))::int
  WHEN 'millisecond' THEN (extract(epoch FROM $3 - $2) * 1000)::int
  ELSE $3::date - $2::date END$$;
DROP FUNCTION IF EXISTS dateadd(text, numeric, int); DROP FUNCTION IF EXISTS datediff(text, int, timestamp);
CREATE OR REPLACE FUNCTION string_split(text, text) RETURNS TABLE(value text) LANGUAGE sql IMMUTABLE AS 'SELECT unnest(string_to_array($1, $2))';
CREATE OR REPLACE FUNCTION serverproperty(text) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE lower($1) WHEN 'productversion' THEN '13.0.5026.0' WHEN 'edition' THEN 'Standard Edition' WHEN 'productlevel' THEN 'SP2' ELSE 'SQLSTANDIN' END$$;
CREATE OR REPLACE FUNCTION replace(numeric, numeric, numeric) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT replace($1::text, $2::text, $3::text)::numeric';
CREATE OR REPLACE FUNCTION quotename(text, text DEFAULT '[') RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE $2 WHEN '''' THEN '''' || replace($1, '''', '''''') || '''' WHEN '""' THEN '""' || replace($1, '""', '""""') || '""' ELSE '[' || replace($1, ']', ']]') || ']' END$$;
CREATE OR REPLACE FUNCTION str(numeric, int DEFAULT 10, int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT lpad(round($1, $3)::text, $2)';
CREATE OR REPLACE FUNCTION round(double precision, int) RETURNS double precision LANGUAGE sql IMMUTABLE AS 'SELECT round($1::numeric, $2)::double precision';
CREATE OR REPLACE FUNCTION tds_reseed(t regclass) RETURNS void LANGUAGE plpgsql AS $$DECLARE a record; m numeric; BEGIN
  FOR a IN SELECT attname, pg_get_serial_sequence(t::text, attname) s FROM pg_attribute WHERE attrelid = t AND attnum > 0 AND NOT attisdropped LOOP
    IF a.s IS NOT NULL THEN
      EXECUTE format('SELECT max(%I) FROM %s', a.attname, t) INTO m;
      IF m IS NOT NULL AND m > coalesce(pg_sequence_last_value(a.s), 0) THEN PERFORM setval(a.s, m::bigint); END IF;
    END IF;
  END LOOP; END$$;
CREATE OR REPLACE FUNCTION tds_identity() RETURNS numeric LANGUAGE plpgsql AS 'BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END';
CREATE OR REPLACE FUNCTION tds_regclass(text) RETURNS regclass LANGUAGE sql STABLE AS $$SELECT to_regclass(quote_ident(lower(regexp_replace(regexp_replace($1, '^(.*\.)', ''), '[\[\]""]', '', 'g'))))$$;
CREATE OR REPLACE FUNCTION col_length(text, text) RETURNS int LANGUAGE sql STABLE AS $$SELECT CASE WHEN t.typname IN ('text', 'citext') THEN -1 ELSE a.attlen END::int FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid WHERE a.attrelid = tds_regclass($1) AND a.attname = lower($2) AND NOT a.attisdropped$$;
CREATE OR REPLACE FUNCTION ident_current(text) RETURNS numeric LANGUAGE sql AS $$SELECT pg_sequence_last_value(pg_get_serial_sequence(tds_regclass($1)::text, a.attname))::numeric FROM pg_attribute a WHERE a.attrelid = tds_regclass($1) AND a.attnum > 0 AND pg_get_serial_sequence(tds_regclass($1)::text, a.attname) IS NOT NULL LIMIT 1$$;
CREATE OR REPLACE FUNCTION object_id(text, text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $$SELECT COALESCE(tds_regclass($1)::oid::int, (SELECT hashtext(name) FROM tds_procs WHERE name = lower(regexp_replace(regexp_replace($1, '^(.*\.)', ''), '[\[\]""]', '', 'g'))))$$;
CREATE OR REPLACE FUNCTION tds_concat(text, text) RETURNS text LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 || $2';
CREATE OR REPLACE FUNCTION tds_adddays(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 + $2 * interval ''1 day''';
CREATE OR REPLACE FUNCTION tds_subdays(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 - $2 * interval ''1 day''';
DO $$BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = tds_concat);
  CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tds_adddays);
  CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tds_subdays);
EXCEPTION WHEN duplicate_function THEN NULL; END$$;
CREATE OR REPLACE VIEW tds_sysobjects AS
  SELECT COALESCE(n.name, c.relname)::citext AS name, c.oid::int AS id, (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::citext AS xtype, (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::citext AS type, c.oid::int AS object_id
  FROM pg_class c LEFT JOIN tds_names n ON n.lname = c.relname WHERE c.relkind IN ('r', 'v', 'p') AND c.relnamespace = 'public'::regnamespace
  UNION ALL SELECT name::citext, hashtext(name), kind::citext, kind::citext, hashtext(name) FROM tds_procs;
CREATE OR REPLACE VIEW tds_systables AS SELECT name, object_id FROM tds_sysobjects WHERE type = 'U';
-- An index is created as <table>_<name> (PostgreSQL's index names are global); sys.indexes gives back its own name.
CREATE OR REPLACE VIEW tds_sysindexes AS SELECT substr(indexname, length(tablename) + 2)::citext AS name, (quote_ident(tablename)::regclass)::oid::int AS object_id FROM pg_indexes WHERE schemaname = 'public';
CREATE SCHEMA IF NOT EXISTS tds_info;
CREATE OR REPLACE VIEW tds_info.tables AS
  SELECT current_database()::citext AS table_catalog, 'dbo'::citext AS table_schema, COALESCE(n.name, c.relname)::citext AS table_name, (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'BASE TABLE' END)::citext AS table_type
  FROM pg_class c LEFT JOIN tds_names n ON n.lname = c.relname WHERE c.relkind IN ('r', 'v', 'p') AND c.relnamespace = 'public'::regnamespace AND c.relname NOT LIKE 'tds\_%';
CREATE OR REPLACE VIEW tds_info.columns AS
  SELECT current_database()::citext AS table_catalog, 'dbo'::citext AS table_schema, COALESCE(tn.name, c.table_name)::citext AS table_name, COALESCE(substr(kn.name, strpos(kn.name, '|') + 1), cn.name, c.column_name)::citext AS column_name,
    c.ordinal_position::int AS ordinal_position, c.column_default::text AS column_default, c.is_nullable::citext AS is_nullable,
    (CASE c.data_type WHEN 'integer' THEN 'int' WHEN 'boolean' THEN 'bit' WHEN 'numeric' THEN 'decimal' WHEN 'double precision' THEN 'float' WHEN 'timestamp without time zone' THEN 'datetime'
      WHEN 'bytea' THEN 'varbinary' WHEN 'uuid' THEN 'uniqueidentifier' WHEN 'USER-DEFINED' THEN 'nvarchar' WHEN 'text' THEN 'nvarchar' WHEN 'character varying' THEN 'nvarchar' ELSE c.data_type END)::citext AS data_type,
    (CASE WHEN c.data_type IN ('USER-DEFINED', 'text') THEN -1 ELSE c.character_maximum_length END)::int AS character_maximum_length, c.numeric_precision::int AS numeric_precision, c.numeric_scale::int AS numeric_scale
  FROM information_schema.columns c LEFT JOIN tds_names tn ON tn.lname = c.table_name LEFT JOIN tds_names cn ON cn.lname = c.column_name
    LEFT JOIN tds_names kn ON kn.lname = c.table_name || '|' || c.column_name WHERE c.table_schema = 'public' AND c.table_name NOT LIKE 'tds\_%';
CREATE OR REPLACE VIEW tds_info.routines AS SELECT name::citext AS routine_name, (CASE kind WHEN 'P' THEN 'PROCEDURE' ELSE 'FUNCTION' END)::citext AS routine_type, 'dbo'::citext AS routine_schema FROM tds_procs;
CREATE OR REPLACE VIEW tds_syscolumns AS SELECT tds_regclass(table_name)::oid::int AS object_id, column_name AS name, ordinal_position AS column_id FROM tds_info.columns;
";
}
