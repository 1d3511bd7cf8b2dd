/*
 * Reads CFDI records of the book gMaestra and returns them as DataTables or
 * CLS_gMaestraEspecialInfo lists. Most public reads build a WHERE fragment over alias M and go
 * through Table, which adds the optional Origen filter and passes the text to CLS_BookSql.Select
 * with the book's header table in {0}. List then maps the rows through GetEntityObjects, using a
 * FieldNames instance whose members name the columns, and Scalar serves the single-value reads.
 * The tax reads join the month's records to gMaestraSAT by UUID and then to both tax books.
 * GetDTbyMesAñoCalculado fills #gMaestraCalculado on the caller's connection, and the other
 * Calculado reads need that same open connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataLayer;
using FieldNames = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gMaestraEspecialInfo.FieldNames;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Reads of the book gMaestra for CLS_gMaestraEspecialBAL: by id, UUID, dates, month and year,
    /// with their taxes (books Aud_ImpuestosTraslados and Aud_ImpuestosRetenciones) and credit notes.
    /// Origen is a comma list, quoted or not ("Clientes,Proveedores").
    /// </summary>
    public class CLS_gMaestraEspecialDAL
    {
        const string BookName = "gMaestra";
        /// <summary>
        /// F is the default column map used wherever a caller passes no FieldNames.
        /// </summary>
        static readonly FieldNames F = new FieldNames();
        public string ConnectionString { get; set; }

        /// <summary>
        /// An empty ConnectionString becomes null, so CLS_BookSql falls back to its configured book
        /// connection.
        /// </summary>
        string Conn { get { return string.IsNullOrEmpty(ConnectionString) ? null : ConnectionString; } }
        /// <summary>
        /// Trims spaces and single quotes and drops empty items, so "'Clientes', Proveedores,,"
        /// gives Clientes and Proveedores. Null or blank gives none, which means no filter.
        /// </summary>
        static string[] Origenes(string Origen) { return (Origen ?? "").Split(',').Select(o => o.Trim().Trim('\'')).Where(o => o != "").ToArray(); }

        /// <summary>Rows of gMaestra matching a condition on the table alias M; Origen adds "M.Origen IN (...)".</summary>
        DataTable Table(FieldNames f, string where, string Origen, string conn, params object[] nv)
        {
            var o = Origenes(Origen);
            // Each origin gets its own parameter; two origins add " AND M.Origen IN (@O0, @O1)",
            // with the column name taken from f.Origen.
            string cond = where + (o.Length > 0 ? string.Format(" AND M.{0} IN ({1})", f.Origen, string.Join(", ", o.Select((x, i) => "@O" + i))) : "");
            // The origin pairs are appended after the caller's name/value pairs so both reach
            // CLS_BookSql as one flat list.
            var prms = nv.Concat(o.SelectMany((x, i) => new object[] { "O" + i, x })).ToArray();
            // NUM_DOC > 0 leaves out rows whose NUM_DOC is zero or negative, and results come in
            // NUM_DOC order.
            return CLS_BookSql.Select(BookName, "SELECT M.* FROM {0} M WHERE M.NUM_DOC > 0 AND " + cond + " ORDER BY M.NUM_DOC", conn ?? Conn, prms);
        }

        List<CLS_gMaestraEspecialInfo> List(DataTable dt, FieldNames f, bool IncludeXML = true)
        {
            var l = dt.Rows.Cast<DataRow>().Select(r => GetEntityObjects(r, f)).ToList();
            // With IncludeXML false the XML is cleared after mapping; the column is still read
            // from the database.
            if (!IncludeXML) l.ForEach(i => i.XML = null);
            return l;
        }

        public CLS_gMaestraEspecialInfo GetEntityObjects(DataRow Row) { return GetEntityObjects(Row, F); }

        /// <summary>Each property is read from the column its FieldNames member names.</summary>
        public CLS_gMaestraEspecialInfo GetEntityObjects(DataRow Row, FieldNames FieldName)
        {
            var info = new CLS_gMaestraEspecialInfo();
            foreach (var p in typeof(CLS_gMaestraEspecialInfo).GetProperties().Where(x => x.CanWrite))
            {
                // The FieldNames member with the property's name gives the column. A property with
                // no such member, a non-string member value, a missing column or a NULL cell keeps
                // its default.
                var fp = FieldName.GetType().GetProperty(p.Name);
                string col = fp == null ? null : fp.GetValue(FieldName, null) as string;
                if (col == null || !Row.Table.Columns.Contains(col) || Row[col] == DBNull.Value) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Only primitive, string, decimal and DateTime values are converted here; enum and
                // other properties are not set.
                if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)) p.SetValue(info, Convert.ChangeType(Row[col], t), null);
            }
            return info;
        }

        /// <summary>
        /// Returns the first row's first column as text, or an empty string when no row matches. A
        /// NULL cell also gives an empty string through Convert.ToString.
        /// </summary>
        string Scalar(string col, string where, params object[] nv)
        {
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 M." + col + " FROM {0} M WHERE " + where, Conn, nv);
            return dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0][0]) : string.Empty;
        }

        public string GetXML(int gMaestraID) { return Scalar(F.XML, "M.NUM_DOC = @ID", "ID", gMaestraID); }
        public string GetXML(string UUID) { return Scalar(F.XML, "M." + F.uuid + " = @UUID", "UUID", UUID); }
        public string GetGenericXML(string gMaestraUUID) { return GetXML(gMaestraUUID); }
        public string GetAcuseCancelado(int gMaestraID) { return Scalar(F.AcuseCancelado, "M.NUM_DOC = @ID", "ID", gMaestraID); }
        public string GetAcuseCancelado(string UUID) { return Scalar(F.AcuseCancelado, "M." + F.uuid + " = @UUID", "UUID", UUID); }

        /// <summary>NUM_DOC of the CFDI with that UUID, 0 when there is none.</summary>
        public int GetComprobanteId(string UUID)
        {
            string id = Scalar("NUM_DOC", "M." + F.uuid + " = @UUID", "UUID", UUID);
            // The empty string Scalar returns for no match becomes 0.
            return id == "" ? 0 : Convert.ToInt32(id);
        }

        public DataTable GetDtMaestraById(int Id) { return Table(F, "M.NUM_DOC = @ID", null, null, "ID", Id); }
        public CLS_gMaestraEspecialInfo GetEntityObjects(int Id) { return List(Table(F, "M.NUM_DOC = @ID", null, null, "ID", Id), F).FirstOrDefault(); }
        /// <summary>
        /// "1 = 1" fills the required condition slot, so every record with a positive NUM_DOC is
        /// returned.
        /// </summary>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjects() { return List(Table(F, "1 = 1", null, null), F); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjects(string Origen) { return GetEntityObjects(Origen, F); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjects(string Origen, FieldNames FieldName) { return List(Table(FieldName, "1 = 1", Origen, null), FieldName); }

        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID) { return GetEntityObjectsByUUID(UUID, F); }
        /// <summary>
        /// conn overrides this instance's ConnectionString for this call only.
        /// </summary>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID, string conn) { return List(Table(F, "M." + F.uuid + " = @UUID", null, conn, "UUID", UUID), F).FirstOrDefault(); }
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID, FieldNames FieldName) { return List(Table(FieldName, "M." + FieldName.uuid + " = @UUID", null, null, "UUID", UUID), FieldName).FirstOrDefault(); }

        /// <summary>Reads inside the caller's open transaction.</summary>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID, CLS_SqlCommandWithTransaction Transaction)
        {
            // Runs on the caller's connection and transaction, so it sees rows that transaction
            // has written but not yet committed. Unlike Table, it applies no NUM_DOC > 0 filter.
            var cmd = new SqlCommand(string.Format("SELECT * FROM {0} WHERE {1} = @UUID", CLS_BookSql.Table(BookName, Conn), F.uuid), Transaction.Connection, Transaction.Transaction);
            // A null UUID is sent as an empty string.
            cmd.Parameters.AddWithValue("@UUID", UUID ?? "");
            var dt = new DataTable();
            using (var da = new SqlDataAdapter(cmd)) da.Fill(dt);
            // Only the first matching row is mapped, using the default F columns; no match gives
            // null.
            return dt.Rows.Count > 0 ? GetEntityObjects(dt.Rows[0]) : null;
        }

        string Rango(FieldNames f) { return "M." + f.FechaTimbrado + " >= @INI AND M." + f.FechaTimbrado + " < @FIN"; }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsByFechas(DateTime FechaInicial, DateTime FechaFinal) { return GetEntityObjectsByFechas(FechaInicial, FechaFinal, F); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsByFechas(DateTime FechaInicial, DateTime FechaFinal, FieldNames FieldName)
        {
            return GetEntityObjectsbyFechas2(FechaInicial, FechaFinal, FieldName, null);
        }
        /// <summary>CFDI stamped from FechaInicial to FechaFinal, both days included.</summary>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyFechas2(DateTime FechaInicial, DateTime FechaFinal, FieldNames FieldName, string Origen)
        {
            // Dates are cut to midnight and the end is moved one day on. A range from the 1st at
            // 14:00 to the 31st at 09:00 becomes >= the 1st at 00:00 and < the midnight after the
            // 31st, so late stamps on the last day are included.
            return List(Table(FieldName, Rango(FieldName), Origen, null, "INI", FechaInicial.Date, "FIN", FechaFinal.Date.AddDays(1)), FieldName);
        }

        string MesAnio(FieldNames f) { return "M." + f.Mes + " = @MES AND M." + f.Año + " = @ANIO"; }
        /// <summary>
        /// Mes is bound as text exactly as given, so it must match the stored format; the
        /// credit-note reads pass it as two digits. extra is appended after the month and year
        /// test.
        /// </summary>
        DataTable MesAnio(string Mes, int Anio, FieldNames f, string Origen, string extra = "")
        {
            return Table(f, MesAnio(f) + extra, Origen, null, "MES", Mes, "ANIO", Anio);
        }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, string Origen) { return GetEntityObjectsbyMesAño(Mes, Anio, IncludeXML, F, Origen); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, FieldNames FieldName, string Origen) { return List(MesAnio(Mes, Anio, FieldName, Origen), FieldName, IncludeXML); }
        public List<CLS_gMaestraEspecialInfo> GetCancelledEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, FieldNames FieldName, string Origen)
        {
            // Cancelado = 1 keeps only cancelled records; a NULL Cancelado never matches.
            return List(MesAnio(Mes, Anio, FieldName, Origen, " AND M." + FieldName.Cancelado + " = 1"), FieldName, IncludeXML);
        }
        public DataTable GetEntityObjectsbyMesAñoDt(string Mes, int Anio) { return GetEntityObjectsbyMesAñoDt(Mes, Anio, F); }
        public DataTable GetEntityObjectsbyMesAñoDt(string Mes, int Anio, FieldNames FieldName) { return MesAnio(Mes, Anio, FieldName, null); }
        public DataTable GetDTbyMesAño(string Mes, int Anio, bool IncludeXML)
        {
            var dt = MesAnio(Mes, Anio, F, null);
            // Here the XML column is removed from the table itself rather than cleared, so the
            // returned table lacks it.
            if (!IncludeXML && dt.Columns.Contains(F.XML)) dt.Columns.Remove(F.XML);
            return dt;
        }
        public DataTable GetDTbyMesAño(string Mes, int Anio, bool IncludeCancelled, FieldNames FieldName, string Origen)
        {
            // When cancelled records are excluded, ISNULL treats a NULL Cancelado as not
            // cancelled.
            return MesAnio(Mes, Anio, FieldName, Origen, IncludeCancelled ? "" : " AND ISNULL(M." + FieldName.Cancelado + ", 0) = 0");
        }

        public DataTable GetDTbyAño(int Anio) { return GetDTbyAño(Anio, F); }
        public DataTable GetDTbyAño(int Anio, FieldNames FieldName) { return Table(FieldName, "M." + FieldName.Año + " = @ANIO", null, null, "ANIO", Anio); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyAño(int Anio) { return GetEntityObjectsbyAño(Anio, F); }
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyAño(int Anio, FieldNames FieldName) { return List(GetDTbyAño(Anio, FieldName), FieldName); }

        /// <summary>Valid, not cancelled CFDI for which no accounting entry has been made yet.</summary>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsNoContablilizadas()
        {
            // ISNULL makes a NULL PolizaGenerada or Cancelado count as 0, meaning not posted and
            // not cancelled.
            return List(Table(F, "ISNULL(M." + F.PolizaGenerada + ", 0) = 0 AND ISNULL(M." + F.Cancelado + ", 0) = 0", null, null), F);
        }

        /// <summary>
        /// The month's taxes, one row per tax of each CFDI; Sum groups them by tax; the 3.3 forms keep only CFDI of version 3.3 and later.
        /// The import keys the taxes by the NUM_DOC of the CFDI in gMaestraSAT, so a record reaches them through the SAT CFDI of its UUID.
        /// </summary>
        DataTable Impuestos(string Mes, int Anio, string Origen, bool facturas, bool sum, bool v33)
        {
            // The three physical table names are looked up on every call. gMaestra's own header
            // table is filled into {0} later by CLS_BookSql.Select.
            string tras = CLS_BookSql.Table("Aud_ImpuestosTraslados", Conn), ret = CLS_BookSql.Table("Aud_ImpuestosRetenciones", Conn), sat = CLS_BookSql.Table("gMaestraSAT", Conn);
            // Transferred and withheld taxes are stacked into one derived table. Withholdings
            // carry no rate, so their Tasa is NULL.
            string imp = "SELECT IdComprobante, 'Traslado' AS Tipo, impuesto AS Impuesto, tasa AS Tasa, importe AS Importe FROM " + tras +
                " UNION ALL SELECT IdComprobante, 'Retencion', impuesto, NULL, importe FROM " + ret;
            var o = Origenes(Origen);
            // The version test compares text, so '3.3' and '4.0' pass and '3.2' fails. The origin
            // filter uses the same @O parameters as Table.
            string where = MesAnio(F) + (v33 ? " AND M." + F.Version + " >= '3.3'" : "") +
                (o.Length > 0 ? string.Format(" AND M.{0} IN ({1})", F.Origen, string.Join(", ", o.Select((x, i) => "@O" + i))) : "");
            // With facturas, each tax row also carries the CFDI's identity and amounts. The list
            // ends with a comma so the tax columns can follow it.
            string cols = facturas ? "M.NUM_DOC, M." + F.uuid + ", M." + F.Serie + ", M." + F.Folio + ", M." + F.RFCEmisor + ", M." + F.RFCReceptor + ", M." + F.Subtotal + ", M." + F.Total + ", " : "";
            // Sum groups by tax type and tax, and also by CFDI when facturas is set, leaving Tasa
            // out. Two transferred lines of one tax worth 160 and 40 give one Traslado row of 200.
            // The inner joins drop records with no SAT match or no taxes.
            string sql = sum
                ? "SELECT " + (facturas ? "M.NUM_DOC, M." + F.uuid + ", " : "") + "I.Tipo, I.Impuesto, SUM(I.Importe) AS Importe FROM {0} M INNER JOIN " + sat + " S ON S.UUIDSAT = M." + F.uuid + " INNER JOIN (" + imp + ") I ON I.IdComprobante = S.NUM_DOC WHERE " + where +
                  " GROUP BY " + (facturas ? "M.NUM_DOC, M." + F.uuid + ", " : "") + "I.Tipo, I.Impuesto"
                : "SELECT " + cols + "I.Tipo, I.Impuesto, I.Tasa, I.Importe FROM {0} M INNER JOIN " + sat + " S ON S.UUIDSAT = M." + F.uuid + " INNER JOIN (" + imp + ") I ON I.IdComprobante = S.NUM_DOC WHERE " + where + " ORDER BY M.NUM_DOC";
            // The parameters are always MES and ANIO plus one @O per origin, matching the names
            // used in where.
            return CLS_BookSql.Select(BookName, sql, Conn, new object[] { "MES", Mes, "ANIO", Anio }.Concat(o.SelectMany((x, i) => new object[] { "O" + i, x })).ToArray());
        }
        /// <summary>
        /// The eight forms below are the combinations of the flags facturas, sum and v33.
        /// </summary>
        public DataTable GetImpuestosbyMesAño(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, false, false, false); }
        public DataTable GetImpuestosbyMesAño3_3(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, false, false, true); }
        public DataTable GetImpuestosbyMesAñoSum(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, false, true, false); }
        public DataTable GetImpuestosbyMesAñoSum3_3(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, false, true, true); }
        public DataTable GetFacturasAndImpuestosbyMesAño(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, true, false, false); }
        public DataTable GetFacturasAndImpuestosbyMesAño3_3(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, true, false, true); }
        public DataTable GetFacturasAndImpuestosbyMesAñoSum(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, true, true, false); }
        public DataTable GetFacturasAndImpuestosbyMesAñoSum3_3(string Mes, int Anio, string Origen) { return Impuestos(Mes, Anio, Origen, true, true, true); }

        /// <summary>Puts the month's CFDI in the connection's work table #gMaestraCalculado; true when there is any.</summary>
        public bool GetDTbyMesAñoCalculado(string Mes, int Anio, bool IncludeCancelled, string Origen, FieldNames FieldName, ref SqlConnection Connection)
        {
            var o = Origenes(Origen);
            // The temp table is dropped first so repeated calls on one connection replace it. As a
            // # table it exists only in this connection's session, which is why Connection comes
            // from the caller.
            var cmd = new SqlCommand(string.Format("IF OBJECT_ID('tempdb..#gMaestraCalculado') IS NOT NULL DROP TABLE #gMaestraCalculado; " +
                "SELECT M.* INTO #gMaestraCalculado FROM {0} M WHERE M.NUM_DOC > 0 AND {1}{2}{3}; SELECT COUNT(*) FROM #gMaestraCalculado;",
                CLS_BookSql.Table(BookName, Conn), MesAnio(FieldName), IncludeCancelled ? "" : " AND ISNULL(M." + FieldName.Cancelado + ", 0) = 0",
                o.Length > 0 ? string.Format(" AND M.{0} IN ({1})", FieldName.Origen, string.Join(", ", o.Select((x, i) => "@O" + i))) : ""), Connection);
            // A null Mes is sent as an empty string.
            cmd.Parameters.AddWithValue("@MES", Mes ?? "");
            cmd.Parameters.AddWithValue("@ANIO", Anio);
            for (int i = 0; i < o.Length; i++) cmd.Parameters.AddWithValue("@O" + i, o[i]);
            // The connection is opened only if needed and left open, so #gMaestraCalculado
            // survives for the following Calculado calls.
            if (Connection.State != ConnectionState.Open) Connection.Open();
            // ExecuteScalar returns the batch's final COUNT(*), so true means at least one row was
            // copied.
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>Sum of Subtotal, Iva and Total of #gMaestraCalculado, as a one-row table.</summary>
        public object GetDtTotalesCalculado(ref SqlConnection Connection)
        {
            var dt = new DataTable("Totales");
            // Needs the same connection that GetDTbyMesAñoCalculado filled, and uses column names
            // from F. With no rows, SUM yields a single row of NULLs.
            using (var da = new SqlDataAdapter(string.Format("SELECT SUM({0}) AS Subtotal, SUM({1}) AS Iva, SUM({2}) AS Total FROM #gMaestraCalculado", F.Subtotal, F.Iva, F.Total), Connection)) da.Fill(dt);
            return dt;
        }

        /// <summary>Credit notes (voucher type E) of the year and month whose XML names one of the UUIDs, separated by commas.</summary>
        public DataTable GetNCDtByUUIDs(int Anio, int Mes, string UUIDs, FieldNames FieldsMaestra, Guardata.Core.EntityObjects.CLS_gComprobanteInfo.FieldNames FieldsComprobante)
        {
            // The list is split like Origen. An empty list returns an empty table without
            // querying.
            var u = (UUIDs ?? "").Split(',').Select(x => x.Trim().Trim('\'')).Where(x => x != "").ToArray();
            if (u.Length == 0) return new DataTable();
            // Each UUID is matched as a substring of the XML through its own parameter. Two UUIDs
            // give "M.XML LIKE @U0 OR M.XML LIKE @U1" with values "%uuid%".
            string likes = string.Join(" OR ", u.Select((x, i) => "M." + FieldsMaestra.XML + " LIKE @U" + i));
            // The parentheses keep the ORs inside the year, month and type test. Mes is formatted
            // as two digits, so 3 becomes "03".
            return Table(FieldsMaestra, NC(FieldsMaestra) + " AND (" + likes + ")", null, null,
                new object[] { "ANIO", Anio, "MES", Mes.ToString("00") }.Concat(u.SelectMany((x, i) => new object[] { "U" + i, "%" + x + "%" })).ToArray());
        }

        /// <summary>
        /// A credit note is any record whose TipoComprobante starts with E, in either case.
        /// </summary>
        static string NC(FieldNames f) { return "M." + f.Año + " = @ANIO AND M." + f.Mes + " = @MES AND UPPER(LEFT(M." + f.TipoComprobante + ", 1)) = 'E'"; }

        /// <summary>Credit notes of the year and month related to a CFDI of the connection's table TableName (its UUID column).</summary>
        public DataTable GetNCDtByUUIDs2(int Anio, int Mes, string TableName, FieldNames FieldsMaestra, Guardata.Core.EntityObjects.CLS_gComprobanteInfo.FieldNames FieldsComprobante, ref SqlConnection Connection)
        {
            // Joins each credit note to the rows of TableName whose UUID occurs in its XML,
            // reading that UUID column through FieldsMaestra.uuid. DISTINCT lists a note once even
            // when it names several of those UUIDs.
            var cmd = new SqlCommand(string.Format("SELECT DISTINCT M.* FROM {0} M INNER JOIN {1} T ON M.{2} LIKE '%' + T.{3} + '%' WHERE M.NUM_DOC > 0 AND {4}",
                CLS_BookSql.Table(BookName, Conn), TableName, FieldsMaestra.XML, FieldsMaestra.uuid, NC(FieldsMaestra)), Connection);
            cmd.Parameters.AddWithValue("@ANIO", Anio);
            cmd.Parameters.AddWithValue("@MES", Mes.ToString("00"));
            var dt = new DataTable();
            using (var da = new SqlDataAdapter(cmd)) da.Fill(dt);
            return dt;
        }

        public DataTable GetNCDtByUUIDsCalculado(int Anio, int Mes, VeldeTix.EntityObjects.CLS_gMaestraInfo.FieldNames FieldsMaestra, Guardata.Core.EntityObjects.CLS_gComprobanteInfo.FieldNames FieldsComprobante, ref SqlConnection Connection)
        {
            // Passes the temp table built by GetDTbyMesAñoCalculado, with F as the column map, so
            // it needs that same open connection.
            return GetNCDtByUUIDs2(Anio, Mes, "#gMaestraCalculado", F, FieldsComprobante, ref Connection);
        }
    }
}
