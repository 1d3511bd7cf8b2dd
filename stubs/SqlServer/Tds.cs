// Stand-in for SQL Server: a TDS 7.4 listener (as far as System.Data.SqlClient needs) that hands the work to PostgreSQL.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
    static void Main(string[] a)
    {
        int port = a.Length > 0 ? int.Parse(a[0]) : int.TryParse(Environment.GetEnvironmentVariable("SQLSERVER_PORT"), out var p) ? p : 1433;
        Session.PgBase = Environment.GetEnvironmentVariable("SQLSERVER_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres";
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true) { var c = l.AcceptTcpClient(); new Thread(() => new Tds(c).Run()) { IsBackground = true }.Start(); }
    }
}

/// <summary>TDS type of a column or parameter: Type is the TDS type byte.</summary>
class TI { public byte Type, Flags; public int Len; public byte Prec, Scale; public string Name; }

class SqlErr : Exception { public SqlErr(string m) : base(m) { } }

class Tds
{
    readonly TcpClient m_client; readonly NetworkStream m_s; int m_packet = 4096; byte m_pid;
    readonly MemoryStream m_buf = new MemoryStream(); BinaryWriter W;
    public Session Ses; public bool InRpc;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public Tds(TcpClient c) { m_client = c; c.NoDelay = true; m_s = c.GetStream(); W = new BinaryWriter(m_buf, Encoding.Unicode); }

    byte[] ReadN(int n) { var b = new byte[n]; int o = 0; while (o < n) { int r = m_s.Read(b, o, n - o); if (r <= 0) return null; o += r; } return b; }

    public void Run()
    {
        try
        {
            while (true)
            {
                var ms = new MemoryStream(); byte type = 0, status = 0; bool first = true;
                while (true)
                {
                    var h = ReadN(8); if (h == null) return;
                    if (first) { type = h[0]; status = h[1]; first = false; }
                    var d = ReadN((h[2] << 8 | h[3]) - 8); if (d == null) return; ms.Write(d);
                    if ((h[1] & 1) != 0) break;
                }
                var data = ms.ToArray();
                if ((status & 0x18) != 0 && Ses != null) Ses.Reset();
                try { Handle(type, data); }
                catch (Exception e) when (!(e is IOException))
                {
                    Console.WriteLine(e is SqlErr || e is Npgsql.PostgresException ? "error: " + e.Message : e.ToString());
                    Error(e is Npgsql.PostgresException pe ? pe.MessageText : e.Message); Done(0x02, 0, 0);
                }
                Flush();
            }
        }
        catch (IOException) { }
        finally { Ses?.Dispose(); m_client.Close(); }
    }

    void Handle(byte type, byte[] d)
    {
        switch (type)
        {
            case 18: PreLogin(); break;
            case 16: Login(d); break;
            case 1: { int h = BitConverter.ToInt32(d, 0); InRpc = false; Ses.Batch(Encoding.Unicode.GetString(d, h, d.Length - h)); Done(0, 0, 0); break; }
            case 3: Rpc(d); break;
            case 14: Tm(d); break;
            case 7: Bulk(d); break;
            case 6: Done(0x20, 0, 0); break;
            default: throw new SqlErr("Unsupported TDS message " + type);
        }
    }

    void PreLogin()
    {
        byte[][] opts = { new byte[] { 13, 0, 0x13, 0xA2, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++) { W.Write((byte)i); W.Write((byte)(off >> 8)); W.Write((byte)off); W.Write((byte)0); W.Write((byte)opts[i].Length); off += opts[i].Length; }
        W.Write((byte)0xFF); foreach (var o in opts) W.Write(o);
    }

    void Login(byte[] d)
    {
        m_packet = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string Str(int at) { int o = BitConverter.ToUInt16(d, at), n = BitConverter.ToUInt16(d, at + 2); return Encoding.Unicode.GetString(d, o, n * 2); }
        // Only the packet size and this one string, which becomes the session's database, are read
        // from the login record. No user name or password is checked, so every login succeeds. SQL
        // Server verifies credentials and refuses a bad login with error 18456.
        string db = Str(68); if (db == "") db = "master";
        Ses = new Session(this, db);
        Env(1, BVar(db), BVar("master"));
        Env(7, Concat(new byte[] { 5 }, Collation), new byte[] { 0 });
        Env(2, BVar("us_english"), BVar(""));
        Env(4, BVar(m_packet.ToString()), BVar("4096"));
        var ack = new MemoryStream(); ack.WriteByte(1); ack.Write(new byte[] { 0x74, 0, 0, 4 }); ack.Write(BVar("Microsoft SQL Server")); ack.Write(new byte[] { 13, 0, 0x13, 0xA2 });
        W.Write((byte)0xAD); W.Write((ushort)ack.Length); W.Write(ack.ToArray());
        Done(0, 0, 0);
    }

    void Tm(byte[] d)
    {
        int p = BitConverter.ToInt32(d, 0); int req = BitConverter.ToUInt16(d, p);
        if (req == 5) Ses.Tran("BEGIN");
        else if (req == 7 || req == 8)
        {
            int n = d[p + 2]; int flags = p + 3 + n * 2 < d.Length ? d[p + 3 + n * 2] : 0;
            Ses.Tran(req == 7 ? "COMMIT" : "ROLLBACK");
            if ((flags & 1) != 0) Ses.Tran("BEGIN");
        }
        else if (req != 0 && req != 9) throw new SqlErr("Unsupported transaction request " + req);
        Done(0, 0, 0);
    }

    void Rpc(byte[] d)
    {
        int p = BitConverter.ToInt32(d, 0); string name; int nl = BitConverter.ToUInt16(d, p); p += 2;
        if (nl == 0xFFFF) { int id = BitConverter.ToUInt16(d, p); p += 2; name = id == 10 ? "sp_executesql" : "#" + id; }
        else { name = Encoding.Unicode.GetString(d, p, nl * 2); p += nl * 2; }
        p += 2;
        var pars = new List<KeyValuePair<string, object>>();
        while (p < d.Length && d[p] != 0x80 && d[p] != 0xFF && d[p] != 0xFE)
        {
            int l = d[p++]; string pn = Encoding.Unicode.GetString(d, p, l * 2); p += l * 2; p++;
            var ti = ReadType(d, ref p); pars.Add(new KeyValuePair<string, object>(pn, ReadValue(ti, d, ref p)));
        }
        InRpc = true;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            Ses.Batch((string)pars[0].Value, pars.Skip(2).ToList());
        else Ses.CallProc(name, pars);
        W.Write((byte)0x79); W.Write(0);
        Done(0, 0, 0, 0xFE);
    }

    void Bulk(byte[] d)
    {
        int p = 0; var cols = new List<TI>(); var rows = new List<object[]>();
        while (p < d.Length)
        {
            byte tok = d[p++];
            if (tok == 0x81)
            {
                int n = BitConverter.ToUInt16(d, p); p += 2;
                for (int i = 0; i < n; i++)
                {
                    p += 6; var ti = ReadType(d, ref p);
                    if (ti.Type == 0x23 || ti.Type == 0x63 || ti.Type == 0x22) { int parts = d[p++]; for (int k = 0; k < parts; k++) p += 2 + BitConverter.ToUInt16(d, p) * 2; }
                    int l = d[p++]; ti.Name = Encoding.Unicode.GetString(d, p, l * 2); p += l * 2; cols.Add(ti);
                }
            }
            else if (tok == 0xD1) { var r = new object[cols.Count]; for (int i = 0; i < r.Length; i++) r[i] = ReadValue(cols[i], d, ref p); rows.Add(r); }
            else break;
        }
        long c = Ses.BulkLoad(cols, rows);
        Done(0x10, 0, c);
    }

    // ---- reading TDS types and values (RPC parameters, bulk rows) ----
    static TI ReadType(byte[] d, ref int p)
    {
        var t = new TI { Type = d[p++] };
        switch (t.Type)
        {
            case 0x30: case 0x32: t.Len = 1; break;
            case 0x34: t.Len = 2; break;
            case 0x38: case 0x3B: case 0x7A: case 0x3A: t.Len = 4; break;
            case 0x7F: case 0x3E: case 0x3C: case 0x3D: t.Len = 8; break;
            case 0x1F: break;
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Len = d[p++]; break;
            case 0x6A: case 0x6C: t.Len = d[p++]; t.Prec = d[p++]; t.Scale = d[p++]; break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = d[p++]; break;
            case 0xA5: case 0xAD: t.Len = BitConverter.ToUInt16(d, p); p += 2; break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = BitConverter.ToUInt16(d, p); p += 7; break;
            case 0x23: case 0x63: t.Len = BitConverter.ToInt32(d, p); p += 9; break;
            case 0x22: case 0x62: t.Len = BitConverter.ToInt32(d, p); p += 4; break;
            case 0xF1: if (d[p++] != 0) { for (int k = 0; k < 2; k++) p += 1 + d[p] * 2; p += 2 + BitConverter.ToUInt16(d, p) * 2; } t.Len = 0xFFFF; break;
            default: throw new SqlErr("Unsupported TDS type 0x" + t.Type.ToString("X2"));
        }
        return t;
    }

    static byte[] Take(byte[] d, ref int p, int n) { var b = new byte[n]; Array.Copy(d, p, b, 0, n); p += n; return b; }
    static ulong ULe(byte[] b, int o, int n) { ulong v = 0; for (int i = n - 1; i >= 0; i--) v = v << 8 | b[o + i]; return v; }

    static object ReadValue(TI t, byte[] d, ref int p)
    {
        byte[] b; int n;
        switch (t.Type)
        {
            case 0x1F: return null;
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3C: case 0x7A: case 0x3D: case 0x3A:
                return Fixed(t.Type, Take(d, ref p, t.Len));
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                n = d[p++]; if (n == 0) return null; b = Take(d, ref p, n);
                switch (t.Type)
                {
                    case 0x26: return Fixed(n == 1 ? (byte)0x30 : n == 2 ? (byte)0x34 : n == 4 ? (byte)0x38 : (byte)0x7F, b);
                    case 0x68: return b[0] != 0;
                    case 0x6D: return Fixed(n == 4 ? (byte)0x3B : (byte)0x3E, b);
                    case 0x6E: return Fixed(n == 4 ? (byte)0x7A : (byte)0x3C, b);
                    case 0x6F: return Fixed(n == 4 ? (byte)0x3A : (byte)0x3D, b);
                    default: return new Guid(b);
                }
            case 0x6A: case 0x6C:
                n = d[p++]; if (n == 0) return null; b = Take(d, ref p, n);
                var ints = new int[4]; for (int i = 0; i < (n - 1) / 4; i++) ints[i] = BitConverter.ToInt32(b, 1 + i * 4);
                return new SqlDecimal(t.Prec, t.Scale, b[0] == 1, ints).Value;
            case 0x28: n = d[p++]; if (n == 0) return null; return new DateTime(1, 1, 1).AddDays(ULe(Take(d, ref p, 3), 0, 3));
            case 0x29: case 0x2A: case 0x2B:
                {
                    n = d[p++]; if (n == 0) return null; b = Take(d, ref p, n);
                    int tl = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
                    var time = TimeSpan.FromTicks((long)(ULe(b, 0, tl) * (ulong)Math.Pow(10, 7 - t.Scale)));
                    if (t.Type == 0x29) return time;
                    var dt = new DateTime(1, 1, 1).AddDays(ULe(b, tl, 3)) + time;
                    if (t.Type == 0x2A) return dt;
                    short off = BitConverter.ToInt16(b, tl + 3); return new DateTimeOffset(dt.AddMinutes(off).Ticks, TimeSpan.FromMinutes(off));
                }
            case 0x23: case 0x63: case 0x22: case 0x62:
                n = BitConverter.ToInt32(d, p); p += 4; if (n == -1) return null; b = Take(d, ref p, n);
                return t.Type == 0x63 ? Encoding.Unicode.GetString(b) : t.Type == 0x23 ? Encoding.Latin1.GetString(b) : b;
            default:
                if (t.Len == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(d, p); p += 8; if (total == ulong.MaxValue) return null;
                    var ms = new MemoryStream(); while (true) { n = BitConverter.ToInt32(d, p); p += 4; if (n == 0) break; ms.Write(d, p, n); p += n; }
                    b = ms.ToArray();
                }
                else { n = BitConverter.ToUInt16(d, p); p += 2; if (n == 0xFFFF) return null; b = Take(d, ref p, n); }
                return t.Type == 0xE7 || t.Type == 0xEF || t.Type == 0xF1 ? Encoding.Unicode.GetString(b) : t.Type == 0xA7 || t.Type == 0xAF ? Encoding.Latin1.GetString(b) : b;
        }
    }

    static object Fixed(byte type, byte[] b)
    {
        switch (type)
        {
            case 0x30: return b[0];
            case 0x32: return b[0] != 0;
            case 0x34: return BitConverter.ToInt16(b, 0);
            case 0x38: return BitConverter.ToInt32(b, 0);
            case 0x7F: return BitConverter.ToInt64(b, 0);
            case 0x3B: return BitConverter.ToSingle(b, 0);
            case 0x3E: return BitConverter.ToDouble(b, 0);
            case 0x7A: return BitConverter.ToInt32(b, 0) / 10000m;
            case 0x3C: return ((long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
            default: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * 100000L / 3.0));
        }
    }

    // ---- writing tokens ----
    static byte[] BVar(string s) => Concat(new[] { (byte)s.Length }, Encoding.Unicode.GetBytes(s));
    static byte[] Concat(params byte[][] a) => a.SelectMany(x => x).ToArray();
    void Env(byte type, byte[] nv, byte[] ov) { W.Write((byte)0xE3); W.Write((ushort)(1 + nv.Length + ov.Length)); W.Write(type); W.Write(nv); W.Write(ov); }

    public void TranEnv(string what, long id)
    {
        var desc = Concat(new byte[] { 8 }, BitConverter.GetBytes(id));
        if (what == "BEGIN") Env(8, desc, new byte[] { 0 }); else Env(what == "COMMIT" ? (byte)9 : (byte)10, new byte[] { 0 }, desc);
    }

    public void Done(ushort status, ushort cmd, long count, byte tok = 0xFD) { W.Write(tok); W.Write(status); W.Write(cmd); W.Write(count); }
    public void StmtDone(long count, bool select) => Done((ushort)(0x01 | (count >= 0 ? 0x10 : 0)), (ushort)(select ? 0xC1 : 0), Math.Max(count, 0), InRpc ? (byte)0xFF : (byte)0xFD);

    /// <summary>
    /// Every caller in this stub keeps the default number 50000, and the class is always 16, so
    /// each failure looks like a user-raised error. SQL Server sends the error's own number and
    /// severity. Errors that come from PostgreSQL carry PostgreSQL's message text.
    /// </summary>
    public void Error(string msg, int number = 50000)
    {
        var m = new MemoryStream(); var w = new BinaryWriter(m, Encoding.Unicode);
        w.Write(number); w.Write((byte)1); w.Write((byte)16); w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg));
        w.Write(BVar("SQLSTANDIN")); w.Write(BVar("")); w.Write(1);
        W.Write((byte)0xAA); W.Write((ushort)m.Length); W.Write(m.ToArray());
    }

    /// <summary>Sends one result set: column types are chosen from the values (all rows are at hand).</summary>
    public void Result(List<TI> cols, List<object[]> rows)
    {
        for (int c = 0; c < cols.Count; c++)
        {
            var t = cols[c];
            if (t.Type != 0x6A) continue;
            if (t.Prec == 0) { int sc = 0; foreach (var r in rows) if (r[c] is decimal m) sc = Math.Max(sc, (decimal.GetBits(m)[3] >> 16) & 0xFF); t.Prec = 38; t.Scale = (byte)Math.Min(sc, 18); }
        }
        W.Write((byte)0x81); W.Write((ushort)cols.Count);
        foreach (var t in cols)
        {
            W.Write(0); W.Write((ushort)(0x09 | t.Flags)); W.Write(t.Type);
            switch (t.Type)
            {
                case 0x6A: W.Write((byte)17); W.Write(t.Prec); W.Write(t.Scale); break;
                case 0xE7: W.Write((ushort)0xFFFF); W.Write(Collation); break;
                case 0xA5: W.Write((ushort)0xFFFF); break;
                default: W.Write((byte)t.Len); break;
            }
            W.Write(BVar(t.Name));
        }
        foreach (var r in rows)
        {
            W.Write((byte)0xD1);
            for (int c = 0; c < cols.Count; c++) Value(cols[c], r[c]);
        }
    }

    void Value(TI t, object v)
    {
        if (v == null || v is DBNull)
        {
            if (t.Type == 0xE7 || t.Type == 0xA5) W.Write(ulong.MaxValue); else W.Write((byte)0);
            return;
        }
        switch (t.Type)
        {
            case 0x26: W.Write((byte)t.Len); if (t.Len == 2) W.Write(Convert.ToInt16(v)); else if (t.Len == 4) W.Write(Convert.ToInt32(v)); else W.Write(Convert.ToInt64(v)); break;
            case 0x68: W.Write((byte)1); W.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
            case 0x6D: W.Write((byte)t.Len); if (t.Len == 4) W.Write(Convert.ToSingle(v)); else W.Write(Convert.ToDouble(v)); break;
            case 0x6A:
                {
                    var sd = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v)), t.Prec, t.Scale);
                    W.Write((byte)17); W.Write((byte)(sd.IsPositive ? 1 : 0)); foreach (var i in sd.Data) W.Write(i); break;
                }
            case 0x6F:
                {
                    var dt = (DateTime)v; var base0 = new DateTime(1900, 1, 1);
                    W.Write((byte)8); W.Write((int)(dt.Date - base0).TotalDays); W.Write((uint)Math.Round((dt - dt.Date).Ticks * 3 / 100000.0)); break;
                }
            case 0x24: W.Write((byte)16); W.Write(((Guid)v).ToByteArray()); break;
            default:
                {
                    // A DateTimeOffset is formatted as text with the offset appended. Other values
                    // go through invariant-culture text, so a client parsing them gets strings
                    // rather than typed values.
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes(v is DateTimeOffset o ? o.ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    W.Write((ulong)b.Length); if (b.Length > 0) { W.Write(b.Length); W.Write(b); }
                    W.Write(0); break;
                }
        }
    }

    public static TI TypeFor(Type t, string name, int prec, int scale)
    {
        var ti = new TI { Name = name };
        if (t == typeof(int)) { ti.Type = 0x26; ti.Len = 4; }
        else if (t == typeof(short) || t == typeof(byte)) { ti.Type = 0x26; ti.Len = 2; }
        else if (t == typeof(long)) { ti.Type = 0x26; ti.Len = 8; }
        else if (t == typeof(bool)) { ti.Type = 0x68; ti.Len = 1; }
        else if (t == typeof(double)) { ti.Type = 0x6D; ti.Len = 8; }
        else if (t == typeof(float)) { ti.Type = 0x6D; ti.Len = 4; }
        else if (t == typeof(decimal)) { ti.Type = 0x6A; ti.Prec = (byte)(prec > 0 && prec <= 38 ? prec : 0); ti.Scale = (byte)(ti.Prec > 0 ? Math.Max(scale, 0) : 0); }
        else if (t == typeof(DateTime)) { ti.Type = 0x6F; ti.Len = 8; }
        else if (t == typeof(Guid)) { ti.Type = 0x24; ti.Len = 16; }
        else if (t == typeof(byte[])) ti.Type = 0xA5;
        else ti.Type = 0xE7;
        return ti;
    }

    void Flush()
    {
        var all = m_buf.ToArray(); m_buf.SetLength(0); int max = m_packet - 8, o = 0; var outp = new MemoryStream();
        do
        {
            int n = Math.Min(max, all.Length - o); bool last = o + n >= all.Length;
            outp.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++m_pid, 0 }); outp.Write(all, o, n); o += n;
        } while (o < all.Length);
        outp.WriteTo(m_s);
    }
}
