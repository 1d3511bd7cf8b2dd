// Stand-in for SQL Server: runs the T-SQL forms that the project sends on PostgreSQL (parsing, rewriting, procedures).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Npgsql;

enum K { W, Q, S, N, V, X, P, R }

class Tok
{
    public K K; public string T, U; public bool Sp; public int Pos;
    public Tok(K k, string t, bool sp = true) { K = k; T = t; Sp = sp; U = k == K.W ? t.ToUpperInvariant() : k == K.P ? t : null; }
    public bool Is(string u) => U == u;
    public override string ToString() => T;
}

class Node { public string Kind, Name; public List<Tok> A; public List<Node> Body, Else; }

class Scope
{
    public Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public List<string> Temps = new List<string>(), TableVars = new List<string>();
    public string ErrMsg; public int Flow; public object Ret;
}

static class Lex
{
    public static List<Tok> Tokens(string s)
    {
        var l = new List<Tok>(); int i = 0; bool sp = false;
        while (i < s.Length)
        {
            char c = s[i]; int st = i;
            if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
            if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; sp = true; continue; }
            if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int d = 0; do { if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*') { d++; i++; } else if (s[i] == '*' && i + 1 < s.Length && s[i + 1] == '/') { d--; i++; } i++; } while (i < s.Length && d > 0); sp = true; continue; }
            Tok t;
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var b = new StringBuilder(); i++;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { b.Append('\''); i += 2; continue; } i++; break; } b.Append(s[i++]); }
                t = new Tok(K.S, b.ToString());
            }
            else if (c == '[' || c == '"')
            {
                char e = c == '[' ? ']' : '"'; var b = new StringBuilder(); i++;
                while (i < s.Length) { if (s[i] == e) { if (i + 1 < s.Length && s[i + 1] == e) { b.Append(e); i += 2; continue; } i++; break; } b.Append(s[i++]); }
                t = new Tok(K.Q, b.ToString());
            }
            else if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
            {
                i++; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                var w = s.Substring(st, i - st);
                t = w.StartsWith("@@") ? new Tok(K.X, w.ToUpperInvariant()) : w[0] == '@' ? new Tok(K.V, w) : new Tok(K.W, w);
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                if (c == '0' && i + 1 < s.Length && (s[i + 1] == 'x' || s[i + 1] == 'X')) { i += 2; while (i < s.Length && Uri.IsHexDigit(s[i])) i++; }
                else { while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++; if (i < s.Length && (s[i] == 'e' || s[i] == 'E')) { i++; if (s[i] == '-' || s[i] == '+') i++; while (i < s.Length && char.IsDigit(s[i])) i++; } }
                t = new Tok(K.N, s.Substring(st, i - st));
            }
            else
            {
                var two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "::" || two == "||" || two == "+=" || two == "-=") i += 2; else i++;
                t = new Tok(K.P, s.Substring(st, i - st));
            }
            t.Sp = sp; t.Pos = st; sp = false; l.Add(t);
        }
        return l;
    }
}

class Parser
{
    static readonly HashSet<string> Starts = new HashSet<string>("SELECT INSERT UPDATE DELETE CREATE ALTER DROP DECLARE SET IF ELSE BEGIN END EXEC EXECUTE WHILE RETURN PRINT TRUNCATE COMMIT ROLLBACK WITH GO BREAK CONTINUE RAISERROR THROW USE OPEN CLOSE FETCH DEALLOCATE SAVE MERGE GRANT".Split(' '));
    readonly List<Tok> t; readonly string m_text; int i;
    public Parser(string text)
    {
        m_text = text; t = Lex.Tokens(text);
        // A batch may start with a procedure call without EXEC.
        if (t.Count > 0 && (t[0].K == K.W || t[0].K == K.Q) && !Starts.Contains(t[0].U ?? "") && t[0].U != "DENY" && t[0].U != "REVOKE") t.Insert(0, new Tok(K.W, "EXEC"));
    }
    string U(int k = 0) => i + k < t.Count ? t[i + k].U : null;

    public List<Node> All() { var l = new List<Node>(); while (i < t.Count) { var n = Stmt(); if (n != null) l.Add(n); } return l; }

    List<Node> Until(string end2)
    {
        var l = new List<Node>();
        while (i < t.Count && !(U() == "END" && (end2 == null || U(1) == end2))) { var n = Stmt(); if (n != null) l.Add(n); }
        i += end2 == null ? 1 : 2; return l;
    }

    Node Stmt()
    {
        string u = U();
        if (u == ";" || u == "GO") { i++; return null; }
        switch (u)
        {
            case "BEGIN":
                if (U(1) == "TRAN" || U(1) == "TRANSACTION") { i += 2; SkipName(); return new Node { Kind = "tran", Name = "BEGIN" }; }
                if (U(1) == "TRY") { i += 2; var b = Until("TRY"); i += 2; var c = Until("CATCH"); return new Node { Kind = "try", Body = b, Else = c }; }
                i++; return new Node { Kind = "block", Body = Until(null) };
            case "IF": case "WHILE":
                { i++; var n = new Node { Kind = u.ToLowerInvariant(), A = Collect(), Body = new List<Node>() }; var s = Stmt(); if (s != null) n.Body.Add(s); if (u == "IF" && U() == "ELSE") { i++; n.Else = new List<Node>(); s = Stmt(); if (s != null) n.Else.Add(s); } return n; }
            case "COMMIT": case "ROLLBACK": case "SAVE":
                i++; if (U() == "TRAN" || U() == "TRANSACTION" || U() == "WORK") i++; SkipName(); return new Node { Kind = "tran", Name = u };
            case "SET":
                if (i + 1 < t.Count && t[i + 1].K == K.V) { var v = t[i + 1].T; string op = t[i + 2].T; i += 3; return new Node { Kind = "set", Name = v, A = Compound(v, op, Collect()) }; }
                i++; return new Node { Kind = "setopt", A = Collect() };
            case "DECLARE": case "EXEC": case "EXECUTE": case "PRINT": case "RAISERROR": case "THROW": case "RETURN": case "USE": case "BREAK": case "CONTINUE":
                i++; return new Node { Kind = u == "EXECUTE" ? "exec" : u.ToLowerInvariant(), A = u == "BREAK" || u == "CONTINUE" || (u == "RETURN" && (i >= t.Count || Starts.Contains(U() ?? ""))) ? new List<Tok>() : Collect() };
            case "CREATE": case "ALTER":
                int k = U(1) == "OR" && U(2) == "ALTER" ? 3 : 1;
                if (U(k) == "PROCEDURE" || U(k) == "PROC" || U(k) == "FUNCTION" || U(k) == "TRIGGER")
                { var n = new Node { Kind = "proc", Name = m_text.Substring(t[i].Pos) }; i = t.Count; return n; }
                break;
        }
        return new Node { Kind = "sql", A = Collect() };
    }

    static List<Tok> Compound(string v, string op, List<Tok> e)
    {
        if (op == "=") return e;
        var l = new List<Tok> { new Tok(K.V, v), new Tok(K.P, op.Substring(0, 1)), new Tok(K.P, "(") }; l.AddRange(e); l.Add(new Tok(K.P, ")")); return l;
    }

    void SkipName() { if (i < t.Count && (t[i].K == K.V || t[i].K == K.Q || (t[i].K == K.W && !Starts.Contains(t[i].U)))) i++; }

    List<Tok> Collect()
    {
        var l = new List<Tok>(); int depth = 0, cs = 0; string first = U(); bool dml = false, set = false, cte = first == "WITH";
        while (i < t.Count)
        {
            var k = t[i]; var u = k.U;
            if (l.Count > 0 && depth == 0 && k.K == K.W && Starts.Contains(u))
            {
                string prev = l[l.Count - 1].U; bool cont;
                if (u == "END" || u == "ELSE") cont = cs > 0;
                else if (u == "SELECT") cont = prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "FOR" || ((first == "INSERT" || cte) && !dml);
                else if (u == "INSERT" || u == "UPDATE" || u == "DELETE" || u == "MERGE") cont = cte && !dml;
                else if (u == "EXEC" || u == "EXECUTE") cont = first == "INSERT" && !dml;
                else if (u == "SET") cont = first == "UPDATE" && !set;
                else if (u == "WITH") cont = true;
                else if (u == "IF") cont = prev == "TABLE" || prev == "VIEW" || prev == "PROCEDURE" || prev == "INDEX";
                else cont = false;
                if (!cont) break;
                if (u == "SET") set = true; else if (u != "END" && u != "ELSE" && u != "WITH") dml = true;
            }
            if (depth == 0 && u == "VALUES") dml = true;
            if (u == "CASE") cs++; else if (u == "END" && cs > 0) cs--;
            if (u == "(") depth++; else if (u == ")") depth--;
            if (u == ";" && depth == 0) { i++; break; }
            l.Add(k); i++;
        }
        return l;
    }
}

partial class Session : IDisposable
{
    public static string PgBase;
    static readonly Dictionary<string, ConcurrentDictionary<string, string>> s_names = new Dictionary<string, ConcurrentDictionary<string, string>>();
    readonly Tds m_tds; readonly NpgsqlConnection m_c; readonly string m_db; ConcurrentDictionary<string, string> m_names;
    NpgsqlTransaction m_tx; int m_trancount; long m_txid; bool m_nocount, m_fmtonly; long m_rowcount;
    string m_bulkTable; List<string> m_bulkCols; List<object[]> m_capture;
    class Cursor { public List<Tok> Q; public Scope Sc; public List<object[]> Rows; public int Pos; }
    readonly Dictionary<string, Cursor> m_cursors = new Dictionary<string, Cursor>(); int m_fetch = -1;
    public int FetchStatus => m_fetch;

    public Session(Tds tds, string db)
    {
        m_tds = tds; m_db = db.ToLowerInvariant();
        lock (s_names)
        {
            if (!s_names.TryGetValue(m_db, out m_names))
            {
                using (var c = new NpgsqlConnection(PgBase + ";Database=postgres;Pooling=false"))
                {
                    c.Open();
                    using var q = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname=$1", c) { Parameters = { new NpgsqlParameter { Value = m_db } } };
                    // A missing database is created here, unlike SQL Server, where a login that
                    // names a database that does not exist fails with "Cannot open database".
                    if (q.ExecuteScalar() == null) new NpgsqlCommand("CREATE DATABASE \"" + m_db.Replace("\"", "") + "\"", c).ExecuteNonQuery();
                }
                m_c = new NpgsqlConnection(Conn()); m_c.Open();
                new NpgsqlCommand(Setup, m_c).ExecuteNonQuery(); m_c.ReloadTypes();
                m_names = new ConcurrentDictionary<string, string>();
                using (var r = new NpgsqlCommand("SELECT lname, name FROM tds_names", m_c).ExecuteReader()) while (r.Read()) m_names[r.GetString(0)] = r.GetString(1);
                s_names[m_db] = m_names;
            }
        }
        if (m_c == null) { m_c = new NpgsqlConnection(Conn()); m_c.Open(); }
    }

    string Conn() => new NpgsqlConnectionStringBuilder(PgBase) { Database = m_db }.ConnectionString;

    public void Dispose() { try { m_c.Dispose(); } catch { } }

    public void Reset()
    {
        if (m_tx != null) { m_tx.Rollback(); m_tx = null; m_trancount = 0; }
        new NpgsqlCommand("DISCARD TEMP", m_c).ExecuteNonQuery(); m_nocount = false; m_fmtonly = false; m_cursors.Clear();
    }

    // ---- entry points ----
    public void Batch(string text, List<KeyValuePair<string, object>> pars = null)
    {
        var sc = new Scope();
        if (pars != null) foreach (var p in pars) sc.Vars[p.Key] = p.Value;
        // The text is split on GO lines here, unlike SQL Server, which knows GO only as a
        // client-tool batch separator and rejects it as a syntax error when it reaches the server.
        foreach (var part in System.Text.RegularExpressions.Regex.Split(text, @"^\s*GO\s*;?\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            if (part.Trim().Length > 0) { sc.Flow = 0; try { Run(new Parser(part).All(), sc); } finally { DropTableVars(sc); } }
    }

    void DropTableVars(Scope sc)
    {
        foreach (var tv in sc.TableVars) try { Exec1("DROP TABLE IF EXISTS \"#" + tv + "\""); } catch (PostgresException) { }
        sc.TableVars.Clear();
    }

    public void Tran(string what)
    {
        if (what == "BEGIN") { if (m_tx == null) { m_tx = m_c.BeginTransaction(); m_tds.TranEnv(what, ++m_txid); } m_trancount++; return; }
        // SAVE TRANSACTION is accepted but creates no savepoint, and a ROLLBACK that names a
        // savepoint (its name is skipped by the parser) undoes the whole transaction, unlike SQL
        // Server, which rolls back only to that savepoint.
        if (what == "SAVE") return;
        if (m_tx == null) throw new SqlErr("The " + what + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (what == "COMMIT" && --m_trancount > 0) return;
        if (what == "COMMIT") m_tx.Commit(); else m_tx.Rollback();
        m_tx = null; m_trancount = 0; m_tds.TranEnv(what, m_txid);
    }

    // ---- running nodes ----
    void Run(List<Node> nodes, Scope sc)
    {
        foreach (var n in nodes)
        {
            if (sc.Flow != 0) return;
            switch (n.Kind)
            {
                case "sql": Sql(n.A, sc); break;
                case "block": Run(n.Body, sc); break;
                case "if": if (Cond(n.A, sc)) Run(n.Body, sc); else if (n.Else != null) Run(n.Else, sc); break;
                case "while":
                    while (sc.Flow == 0 && Cond(n.A, sc)) { Run(n.Body, sc); if (sc.Flow == 2) { sc.Flow = 0; break; } if (sc.Flow == 3) sc.Flow = 0; }
                    break;
                case "try":
                    try { Run(n.Body, sc); }
                    catch (Exception e) when (e is SqlErr || e is PostgresException || e is InvalidCastException || e is OverflowException) { sc.ErrMsg = e is PostgresException pe ? pe.MessageText : e.Message; Run(n.Else, sc); }
                    break;
                case "tran": Tran(n.Name); break;
                case "declare": Declare(n.A, sc); break;
                case "set": { var ty = sc.Types.TryGetValue(n.Name, out var x) ? x : null; sc.Vars[n.Name] = Conv(Scalar(n.A, sc), ty); break; }
                case "setopt":
                    {
                        var w = n.A.Count > 0 ? n.A[0].U : ""; bool on = n.A.Count > 1 && n.A[n.A.Count - 1].U == "ON";
                        // Only NOCOUNT, FMTONLY and turning IDENTITY_INSERT off have an effect;
                        // other options such as XACT_ABORT are ignored, unlike SQL Server, where
                        // XACT_ABORT ON makes a run-time error roll back the whole transaction.
                        if (w == "NOCOUNT") m_nocount = on; else if (w == "FMTONLY") m_fmtonly = on;
                        else if (w == "IDENTITY_INSERT" && !on) Exec1("SELECT tds_reseed($1::regclass)", new Translator(this, sc, m_names).Translate(n.A.Skip(1).Take(n.A.Count - 2).ToList()));
                        break;
                    }
                case "exec": Exec(n.A, sc); break;
                case "return": sc.Ret = n.A.Count > 0 ? Scalar(n.A, sc) : null; sc.Flow = 1; break;
                case "break": sc.Flow = 2; break;
                case "continue": sc.Flow = 3; break;
                case "raiserror": case "throw":
                    { var a = Split(n.A.SkipWhile(x => x.U == "(").ToList()); throw new SqlErr(Convert.ToString(Scalar(a[n.Kind == "throw" && a.Count > 1 ? 1 : 0], sc))); }
                case "proc": CreateProc(n.Name); break;
            }
        }
    }

    bool Cond(List<Tok> c, Scope sc)
    {
        var l = new List<Tok> { R("CASE WHEN (") }; l.AddRange(c); l.Add(R(") THEN 1 ELSE 0 END"));
        return Convert.ToInt32(Scalar(l, sc)) == 1;
    }

    static Tok R(string s) => new Tok(K.R, s);

    object Scalar(List<Tok> e, Scope sc)
    {
        if (e.Count == 1 && e[0].K == K.S) return e[0].T;
        if (e.Count == 1 && e[0].K == K.V) return Var(e[0].T, sc);
        var l = new List<Tok> { new Tok(K.W, "SELECT") }; l.AddRange(e);
        var rows = Query(l, sc); return rows.Count > 0 ? rows[0][0] : null;
    }

    static object Var(string name, Scope sc) => sc.Vars.TryGetValue(name, out var v) ? v : throw new SqlErr("Must declare the scalar variable \"" + name + "\".");

    List<object[]> Query(List<Tok> toks, Scope sc)
    {
        var old = m_capture; m_capture = new List<object[]>();
        try { Sql(toks, sc); return m_capture; } finally { m_capture = old; }
    }

    void Declare(List<Tok> a, Scope sc)
    {
        if (a.Count > 1 && a[0].K != K.V && a.Any(x => x.U == "CURSOR"))
        { int f = a.FindIndex(x => x.U == "FOR"); m_cursors[a[0].T.ToLowerInvariant()] = new Cursor { Q = a.Skip(f + 1).ToList(), Sc = sc }; return; }
        int tb = a.FindIndex(x => x.U == "TABLE");
        if (a.Count > 1 && a[0].K == K.V && tb > 0 && tb <= 2)
        {
            var tn = "#" + a[0].T.ToLowerInvariant(); Exec1("DROP TABLE IF EXISTS \"" + tn + "\"");
            var ct = new List<Tok> { new Tok(K.W, "CREATE"), new Tok(K.W, "TABLE"), new Tok(K.W, tn) }; ct.AddRange(a.Skip(tb + 1));
            Sql(ct, sc); if (!sc.TableVars.Contains(a[0].T.ToLowerInvariant())) sc.TableVars.Add(a[0].T.ToLowerInvariant()); return;
        }
        foreach (var d in Split(a))
        {
            if (d.Count < 2 || d[0].K != K.V) continue;
            int j = 1; if (d[j].U == "AS") j++;
            var ty = Translator.MapType(d, ref j, false);
            sc.Types[d[0].T] = ty;
            sc.Vars[d[0].T] = j < d.Count && d[j].T == "=" ? Conv(Scalar(d.Skip(j + 1).ToList(), sc), ty) : null;
        }
    }

    /// <summary>Splits tokens at commas outside parentheses.</summary>
    public static List<List<Tok>> Split(List<Tok> a)
    {
        var r = new List<List<Tok>> { new List<Tok>() }; int d = 0;
        foreach (var t in a)
        {
            if (t.U == "(") d++; else if (t.U == ")") d--;
            if (t.U == "," && d == 0) r.Add(new List<Tok>()); else r[r.Count - 1].Add(t);
        }
        return r;
    }

    static object Conv(object v, string ty)
    {
        if (v == null || ty == null) return v;
        try
        {
            // Convert.ToInt32 rounds a fractional value to the nearest integer (2.7 gives 3),
            // unlike SQL Server, where converting a numeric value to int truncates it (2.7 gives
            // 2).
            if (ty == "integer") return Convert.ToInt32(v);
            if (ty == "bigint") return Convert.ToInt64(v);
            if (ty == "smallint") return Convert.ToInt16(v);
            if (ty == "boolean") return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v);
            if (ty.StartsWith("numeric")) return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
            if (ty == "double precision" || ty == "real") return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (ty.StartsWith("timestamp") || ty == "date") return v is string s2 ? DateTime.Parse(s2, CultureInfo.InvariantCulture) : Convert.ToDateTime(v);
            // A DateTime becomes text as "yyyy-MM-dd HH:mm:ss.fff", unlike SQL Server, whose
            // default conversion from datetime to varchar gives the "Mon dd yyyy hh:miAM" form.
            if (ty == "text" || ty.StartsWith("varchar") || ty == "citext") return v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss.fff") : Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        catch (FormatException) { throw new SqlErr("Conversion failed when converting the value '" + v + "' to data type " + ty + "."); }
        return v;
    }

    // ---- one statement ----
    void Sql(List<Tok> a, Scope sc)
    {
        if (a.Count == 0) return;
        string u0 = a[0].U, u1 = a.Count > 1 ? a[1].U : null;
        // These statements send only a completion with no row count and change nothing, unlike SQL
        // Server, where USE switches the database, PRINT sends a message and GRANT, DENY, REVOKE
        // and the login, user, role and schema statements take effect.
        if (u0 == "GRANT" || u0 == "DENY" || u0 == "REVOKE" || u0 == "USE" || u0 == "PRINT" || ((u0 == "CREATE" || u0 == "ALTER" || u0 == "DROP") && (u1 == "LOGIN" || u1 == "USER" || u1 == "ROLE" || u1 == "SCHEMA")) || (u0 == "ALTER" && u1 == "AUTHORIZATION"))
        { if (m_capture == null) m_tds.StmtDone(-1, false); return; }
        if (u0 == "INSERT" && u1 == "BULK") { BulkPrep(a); if (m_capture == null) m_tds.StmtDone(-1, false); return; }
        int av = a.FindIndex(x => x.K == K.V); 
        if (u0 == "SELECT" && av > 0 && av + 1 < a.Count && a[av + 1].T == "=" && a.Take(av).All(x => x.K != K.V) && (av == 1 || a[1].U == "TOP" || a[1].U == "DISTINCT")) { SelectAssign(a, sc, av); return; }
        if (u0 == "OPEN" || u0 == "FETCH" || u0 == "CLOSE" || u0 == "DEALLOCATE") { CursorOp(a, sc); return; }
        if (u0 == "UPDATE" && av > 0 && a[av - 1].U == "SET" && a[av + 1].T == "=" && a[av + 3].T == "=") { RunningUpdate(a, sc, av); return; }
        int ex = a.FindIndex(x => x.U == "EXEC" || x.U == "EXECUTE");
        if (u0 == "INSERT" && ex > 0) { InsertExec(a.Take(ex).ToList(), a.Skip(ex + 1).ToList(), sc); return; }
        if ((u0 == "DROP" && (u1 == "PROCEDURE" || u1 == "PROC" || u1 == "FUNCTION")))
        {
            // A procedure that is not there is dropped without error, unlike SQL Server, which
            // rejects DROP PROCEDURE for a missing object unless IF EXISTS is given.
            Exec1("DELETE FROM tds_procs WHERE name=$1", ProcName(a.Skip(2).Where(x => x.U != "IF" && x.U != "EXISTS").ToList())); if (m_capture == null) m_tds.StmtDone(-1, false); return;
        }
        var tr = new Translator(this, sc, m_names);
        string sql = tr.Translate(a);
        if (m_fmtonly && u0 == "SELECT") sql = a.Any(x => x.U == "TOP") ? "SELECT * FROM (" + sql + ") AS _f WHERE false" : sql + " LIMIT 0";
        if (tr.TempCreated != null && !sc.Temps.Contains(tr.TempCreated)) sc.Temps.Add(tr.TempCreated);
        Execute(sql, tr.Pars, a, tr.NewNames);
    }

    internal void Exec1(string sql, params object[] pars)
    {
        using var c = new NpgsqlCommand(sql, m_c); foreach (var p in pars) c.Parameters.Add(Translator.Param(p)); c.ExecuteNonQuery();
    }

    void Execute(string sql, List<object> pars, List<Tok> orig, List<string> newNames)
    {
        if (m_tx != null) m_tx.Save("tds_s");
        try
        {
            using (var cmd = new NpgsqlCommand(sql, m_c))
            {
                foreach (var p in pars) cmd.Parameters.Add(Translator.Param(p));
                using var r = cmd.ExecuteReader(m_fmtonly ? System.Data.CommandBehavior.KeyInfo : System.Data.CommandBehavior.Default);
                do
                {
                    if (r.FieldCount > 0)
                    {
                        var cols = new List<TI>(); bool dec = false;
                        for (int i = 0; i < r.FieldCount; i++) dec |= r.GetFieldType(i) == typeof(decimal);
                        var schema = r.GetColumnSchema();
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            var ti = Tds.TypeFor(r.GetFieldType(i), OutName(r.GetName(i), orig, TableName(schema[i].TableOID)), schema[i].NumericPrecision ?? 0, schema[i].NumericScale ?? 0);
                            if (schema != null && (schema[i].IsIdentity == true || schema[i].IsAutoIncrement == true)) ti.Flags = 0x10;
                            cols.Add(ti);
                        }
                        var rows = new List<object[]>();
                        while (r.Read()) { var row = new object[r.FieldCount]; for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i); rows.Add(row); }
                        m_rowcount = rows.Count;
                        if (m_capture != null) m_capture.AddRange(rows);
                        else { m_tds.Result(cols, rows); m_tds.StmtDone(rows.Count, true); }
                    }
                    else
                    {
                        m_rowcount = Math.Max(r.RecordsAffected, 0);
                        if (m_capture == null) m_tds.StmtDone(m_nocount ? -1 : r.RecordsAffected, false);
                    }
                } while (r.NextResult());
            }
            if (m_tx != null) m_tx.Release("tds_s");
        }
        catch (PostgresException e)
        {
            if (m_tx != null) m_tx.Rollback("tds_s");
            throw new SqlErr(e.MessageText);
        }
        if (newNames != null)
            foreach (var n in newNames)
            {
                m_names[n.ToLowerInvariant()] = n;
                Exec1("INSERT INTO tds_names VALUES ($1,$2) ON CONFLICT (lname) DO UPDATE SET name=EXCLUDED.name", n.ToLowerInvariant(), n);
            }
    }

    public long RowCount => m_rowcount;
    public int TranCount => m_trancount;

    static readonly HashSet<string> s_made = new HashSet<string>("?column? int4 int8 int2 numeric text varchar bool float8 count coalesce case max min sum avg tds_identity getdate timestamp".Split(' '));
    static readonly ConcurrentDictionary<uint, string> s_tables = new ConcurrentDictionary<uint, string>();
    string TableName(uint oid)
    {
        if (oid == 0) return null;
        return s_tables.GetOrAdd(oid, o =>
        {
            using var c = new NpgsqlConnection(Conn()); c.Open();
            return new NpgsqlCommand("SELECT relname::text FROM pg_class WHERE oid = $1", c) { Parameters = { new NpgsqlParameter { Value = o, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Oid } } }.ExecuteScalar() as string;
        });
    }

    string OutName(string pg, List<Tok> orig, string table = null)
    {
        for (int i = 0; i < orig.Count; i++)
            if ((orig[i].K == K.W || orig[i].K == K.Q) && string.Equals(orig[i].T, pg, StringComparison.OrdinalIgnoreCase) && (i + 1 == orig.Count || orig[i + 1].T != "(")) return orig[i].T;
        // Otherwise a column keeps the spelling its own table's CREATE TABLE gave it, as SQL Server does (SqlBulkCopy matches mappings by exact name).
        if (table != null && m_names.TryGetValue(table.ToLowerInvariant() + "|" + pg, out var tn)) return tn.Substring(tn.IndexOf('|') + 1);
        if (m_names.TryGetValue(pg, out var n)) return n;
        return s_made.Contains(pg) ? "" : pg;
    }

    void CursorOp(List<Tok> a, Scope sc)
    {
        // FETCH FIRST moves to the next row in the same way as FETCH NEXT, unlike SQL Server,
        // where FETCH FIRST needs a scroll cursor and returns that cursor's first row.
        int k = 1; if (a[k].U == "NEXT" || a[k].U == "FIRST") k++; if (a[k].U == "FROM") k++; if (a[k].U == "GLOBAL") k++;
        if (!m_cursors.TryGetValue(a[k].T.ToLowerInvariant(), out var c)) throw new SqlErr("A cursor with the name '" + a[k].T + "' does not exist.");
        switch (a[0].U)
        {
            case "OPEN": c.Rows = Query(c.Q, c.Sc); c.Pos = 0; break;
            case "CLOSE": c.Rows = null; break;
            case "DEALLOCATE": m_cursors.Remove(a[k].T.ToLowerInvariant()); break;
            default:
                if (c.Rows == null || c.Pos >= c.Rows.Count) { m_fetch = -1; break; }
                var row = c.Rows[c.Pos++]; m_fetch = 0;
                var into = a.Skip(k + 2).Where(x => x.K == K.V).ToList();
                for (int i = 0; i < into.Count && i < row.Length; i++) sc.Vars[into[i].T] = Conv(row[i], sc.Types.TryGetValue(into[i].T, out var ty) ? ty : null);
                break;
        }
    }

    /// <summary>UPDATE t SET @v = col = @v + n WHERE ...: numbers the rows one after another.</summary>
    void RunningUpdate(List<Tok> a, Scope sc, int av)
    {
        var col = a[av + 2]; int w = a.FindIndex(x => x.U == "WHERE"); if (w < 0) w = a.Count;
        var step = a.Skip(av + 4).Take(w - av - 4).Where(x => x.K != K.V && x.T != "+").ToList();
        var table = a.Skip(1).Take(av - 2).ToList();
        var q = new List<Tok>(a.Take(av)); q.Add(col); q.Add(new Tok(K.P, "=")); q.Add(new Tok(K.V, a[av].T)); q.Add(R("+ _n.rn *")); q.AddRange(step);
        q.Add(R("FROM (SELECT ctid AS c, row_number() OVER () AS rn FROM")); q.AddRange(table); if (w < a.Count) q.AddRange(a.Skip(w)); q.Add(R(") AS _n WHERE ctid = _n.c"));
        var before = Convert.ToDecimal(Var(a[av].T, sc) ?? 0m); var inc = Convert.ToDecimal(Scalar(step, sc) ?? 1);
        Sql(q, sc);
        sc.Vars[a[av].T] = Conv(before + inc * m_rowcount, sc.Types.TryGetValue(a[av].T, out var ty) ? ty : null);
    }

    void SelectAssign(List<Tok> a, Scope sc, int av)
    {
        var parts = Split(a.Skip(av).ToList()); var names = new List<string>(); var q = a.Take(av).ToList();
        // the last part holds FROM/WHERE after its expression
        for (int k = 0; k < parts.Count; k++)
        {
            var p = parts[k]; names.Add(p[0].T);
            if (k > 0) q.Add(new Tok(K.P, ","));
            q.AddRange(p.Skip(2).Select(x => x.U == "INTO" ? throw new SqlErr("SELECT @var = ... INTO is not supported") : x));
        }
        var rows = Query(q, sc);
        if (rows.Count > 0) for (int k = 0; k < names.Count; k++) sc.Vars[names[k]] = Conv(rows[rows.Count - 1][k], sc.Types.TryGetValue(names[k], out var ty) ? ty : null);
        m_rowcount = rows.Count;
    }

    void InsertExec(List<Tok> ins, List<Tok> exec, Scope sc)
    {
        var old = m_capture; m_capture = new List<object[]>(); List<object[]> rows;
        try { Exec(exec, sc); rows = m_capture; } finally { m_capture = old; }
        string head = new Translator(this, sc, m_names).Translate(ins) + " VALUES ";
        for (int r0 = 0; r0 < rows.Count; r0 += 1000)
        {
            var sb = new StringBuilder(head); var pars = new List<object>();
            foreach (var row in rows.Skip(r0).Take(1000))
            {
                sb.Append(pars.Count > 0 ? ",(" : "(");
                for (int c = 0; c < row.Length; c++) { pars.Add(row[c]); sb.Append(c > 0 ? ",$" : "$").Append(pars.Count); }
                sb.Append(')');
            }
            Execute(sb.ToString(), pars, ins, null);
        }
    }

    // ---- EXEC and procedures ----
    static string ProcName(List<Tok> a)
    {
        int dot = a.FindLastIndex(x => x.T == "."); var t = a[dot + 1];
        return t.T.ToLowerInvariant();
    }

    void Exec(List<Tok> a, Scope sc)
    {
        if (a.Count == 0) return;
        if (a[0].T == "(") { Batch(Convert.ToString(Scalar(a, sc))); return; }
        int j = 0; string retVar = null;
        if (a[0].K == K.V && a.Count > 1 && a[1].T == "=") { retVar = a[0].T; j = 2; }
        int k = j; while (k + 1 < a.Count && (a[k + 1].T == "." || a[k].T == ".")) k++;
        string name = ProcName(a.Skip(j).Take(k - j + 1).ToList());
        var args = new List<KeyValuePair<string, object>>();
        var rest = a.Skip(k + 1).ToList();
        if (rest.Count > 0)
            foreach (var p in Split(rest))
            {
                // OUTPUT and OUT are dropped, so only the argument's value goes in and nothing is
                // written back to the caller's variable, unlike SQL Server, which copies an OUTPUT
                // parameter's final value back when the procedure ends.
                var e = p.Where(x => x.U != "OUTPUT" && x.U != "OUT").ToList(); string pn = null;
                if (e.Count > 2 && e[0].K == K.V && e[1].T == "=") { pn = e[0].T; e = e.Skip(2).ToList(); }
                if (e.Count == 1 && e[0].U == "DEFAULT") continue;
                args.Add(new KeyValuePair<string, object>(pn, Scalar(e, sc)));
            }
        var ret = CallProc(name, args);
        // A procedure that ends without RETURN gives null here, unlike SQL Server, where EXEC @r =
        // proc sets @r to 0 in that case.
        if (retVar != null) sc.Vars[retVar] = ret;
    }

    public object CallProc(string name, List<KeyValuePair<string, object>> args)
    {
        name = ProcName(Lex.Tokens(name));
        if (name == "sp_executesql")
        {
            var rest = args.Skip(2).ToList();
            Batch(Convert.ToString(args[0].Value), rest); return 0;
        }
        if (name.StartsWith("sp_tablecollations"))
        {
            var tn = Convert.ToString(args[0].Value); tn = tn.Substring(tn.LastIndexOf('.') + 1).Trim('[', ']', '"').ToLowerInvariant();
            var sc0 = new Scope(); sc0.Vars["@t"] = "\"" + tn + "\"";
            // Every column's collation comes back as NULL, unlike SQL Server, whose
            // sp_tablecollations_100 reports the real collation of each character column.
            Sql(Lex.Tokens("SELECT a.attnum::int AS colid, a.attname::text AS name, NULL::bytea AS tds_collation_100, NULL::text AS collation_name FROM pg_attribute a WHERE a.attrelid = to_regclass(@t) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum"), sc0);
            return 0;
        }
        string def;
        using (var c = new NpgsqlCommand("SELECT def FROM tds_procs WHERE name=$1", m_c) { Parameters = { Translator.Param(name) } }) def = c.ExecuteScalar() as string;
        if (def == null) throw new SqlErr("Could not find stored procedure '" + name + "'.");
        var toks = Lex.Tokens(def); int i = 2; while (i + 1 < toks.Count && toks[i + 1].T == ".") i += 2; i++;
        int asAt = i; int d = 0;
        for (; asAt < toks.Count; asAt++) { if (toks[asAt].T == "(") d++; else if (toks[asAt].T == ")") d--; else if (d == 0 && toks[asAt].U == "AS") break; }
        var head = toks.Skip(i).Take(asAt - i).ToList(); if (head.Count > 0 && head[0].T == "(" && head[head.Count - 1].T == ")") head = head.Skip(1).Take(head.Count - 2).ToList();
        var sc = new Scope(); int pos = 0;
        if (head.Count > 0)
            foreach (var p in Split(head))
            {
                string pn = p[0].T; int j = 1; if (p[j].U == "AS") j++;
                var ty = Translator.MapType(p, ref j, false); sc.Types[pn] = ty;
                var given = args.FirstOrDefault(x => string.Equals(x.Key, pn, StringComparison.OrdinalIgnoreCase));
                object v;
                if (given.Key != null) v = given.Value;
                else if (pos < args.Count && args[pos].Key == null) v = args[pos].Value;
                else if (j < p.Count && p[j].T == "=") v = Scalar(p.Skip(j + 1).Where(x => x.U != "OUTPUT" && x.U != "OUT" && x.U != "READONLY").ToList(), sc);
                else throw new SqlErr("Procedure or function '" + name + "' expects parameter '" + pn + "', which was not supplied.");
                sc.Vars[pn] = Conv(v, ty); pos++;
            }
        var body = def.Substring(toks[asAt].Pos + 2);
        bool nc = m_nocount;
        try { Run(new Parser(body).All(), sc); }
        finally
        {
            m_nocount = nc;
            foreach (var tmp in sc.Temps) try { Exec1("DROP TABLE IF EXISTS \"" + tmp + "\""); } catch (PostgresException) { }
            DropTableVars(sc);
        }
        return sc.Ret;
    }

    void CreateProc(string def)
    {
        var toks = Lex.Tokens(def); int o = toks[1].U == "OR" ? 2 : 0;
        string kind = toks[1 + o].U == "FUNCTION" ? "FN" : toks[1 + o].U == "TRIGGER" ? "TR" : "P";
        int i = 2 + o; while (i + 1 < toks.Count && toks[i + 1].T == ".") i += 2;
        string name = toks[i].T.ToLowerInvariant();
        bool exists = new NpgsqlCommand("SELECT 1 FROM tds_procs WHERE name=$1", m_c) { Parameters = { Translator.Param(name) } }.ExecuteScalar() != null;
        if (toks[0].U == "CREATE" && o == 0 && exists) throw new SqlErr("There is already an object named '" + toks[i].T + "' in the database.");
        if (toks[0].U == "ALTER" && !exists) throw new SqlErr("Cannot alter '" + toks[i].T + "' because it does not exist.");
        Exec1("INSERT INTO tds_procs VALUES ($1,$2,$3) ON CONFLICT (name) DO UPDATE SET def=EXCLUDED.def, kind=EXCLUDED.kind", name, "CREATE" + def.Substring(toks[o].Pos - toks[0].Pos + toks[o].T.Length), kind);
        m_tds.StmtDone(-1, false);
    }

    // ---- SqlBulkCopy ----
    void BulkPrep(List<Tok> a)
    {
        int open = a.FindIndex(x => x.T == "("); m_bulkTable = new Translator(this, new Scope(), m_names).Translate(a.Skip(2).Take((open < 0 ? a.Count : open) - 2).ToList());
        m_bulkCols = new List<string>();
        if (open > 0)
        {
            int close = open, d = 0; for (; close < a.Count; close++) { if (a[close].T == "(") d++; else if (a[close].T == ")" && --d == 0) break; }
            foreach (var c in Split(a.Skip(open + 1).Take(close - open - 1).ToList())) m_bulkCols.Add("\"" + c[0].T.ToLowerInvariant() + "\"");
        }
    }

    public long BulkLoad(List<TI> cols, List<object[]> rows)
    {
        if (m_bulkTable == null) throw new SqlErr("Bulk load without INSERT BULK.");
        if (m_tx != null) m_tx.Save("tds_s");
        try
        {
            using (var w = m_c.BeginTextImport("COPY " + m_bulkTable + (m_bulkCols.Count > 0 ? " (" + string.Join(",", m_bulkCols) + ")" : "") + " FROM STDIN"))
                foreach (var r in rows) w.Write(string.Join("\t", r.Select(CopyText)) + "\n");
            Exec1("SELECT tds_reseed($1::regclass)", m_bulkTable);
            if (m_tx != null) m_tx.Release("tds_s");
        }
        catch (PostgresException e) { if (m_tx != null) m_tx.Rollback("tds_s"); throw new SqlErr(e.MessageText); }
        m_bulkTable = null; return rows.Count;
    }

    static string CopyText(object v)
    {
        switch (v)
        {
            case null: return "\\N";
            case bool b: return b ? "t" : "f";
            case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            case byte[] x: return "\\\\x" + Convert.ToHexString(x);
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return v.ToString().Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }
}
