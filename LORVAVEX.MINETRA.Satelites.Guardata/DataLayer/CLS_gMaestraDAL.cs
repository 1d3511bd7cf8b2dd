/*
 * Extends the gMaestra DAL with queries that find the book's physical table at call time through
 * Table() and run parameterised SQL on it. Each method resolves the table again, so the current
 * BookName and connection are always the ones used. Results come back as DataTables, as entity
 * objects built by the base GetEntityObjects, as single values or as row counts. Origins, month,
 * year, dates and ids travel as parameters; table and column names are formatted into the SQL
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using VeldeTix.DataLayer;
using VeldeTix.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>The gMaestra book DAL (VeldeTix's CLS_gMaestra_DAL) with the members the SAT book overrides.</summary>
    public class CLS_gMaestraDAL : CLS_gMaestra_DAL
    {
        /// <summary>
        /// Holds the table found by the last Table() call; each call overwrites it, and nothing
        /// reads it as a cache.
        /// </summary>
        protected string HeaderTableName { get; set; }

        /// <summary>
        /// Looks up the header table of BookName on the current connection, stores it in
        /// HeaderTableName and returns it; the result is null or empty when the book is not
        /// installed.
        /// </summary>
        private string Table()
        {
            HeaderTableName = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
            return HeaderTableName;
        }

        /// <summary>Writes the header fields of the record; returns the rows changed.</summary>
        public virtual int Update(CLS_gMaestraInfo gMaestraInfo, CLS_gMaestraInfo.FieldNames FieldName)
        {
            // The null test comes first, so a null record returns 0 without a table lookup; an
            // uninstalled book also returns 0.
            if (gMaestraInfo == null || string.IsNullOrEmpty(Table())) return 0;
            // Cancelado is written as the number 1 or 0, and AgrupacionId and Año as numbers in
            // text form; Serie, Folio, Origen and Mes go as characters.
            var fields = new List<CLS_FieldValues>
            {
                new CLS_FieldValues(FieldName.Serie, gMaestraInfo.Serie, ModEnums.FieldType.Char),
                new CLS_FieldValues(FieldName.Folio, gMaestraInfo.Folio, ModEnums.FieldType.Char),
                new CLS_FieldValues(FieldName.Origen, gMaestraInfo.Origen, ModEnums.FieldType.Char),
                new CLS_FieldValues(FieldName.AgrupacionId, gMaestraInfo.AgrupacionId.ToString(), ModEnums.FieldType.Number),
                new CLS_FieldValues(FieldName.Año, gMaestraInfo.Año.ToString(), ModEnums.FieldType.Number),
                new CLS_FieldValues(FieldName.Mes, gMaestraInfo.Mes, ModEnums.FieldType.Char),
                new CLS_FieldValues(FieldName.Cancelado, gMaestraInfo.Cancelado ? "1" : "0", ModEnums.FieldType.Number),
            };
            // The table found above only decides whether to go on; UpdateinBook receives the book
            // name and the record's ID.
            return Functions.UpdateinBook(BookName, fields, null, gMaestraInfo.ID, ConnectionString);
        }

        /// <summary>Records stamped between the two dates (yyyy-MM-dd) of the given origins (a list of quoted names).</summary>
        public virtual DataTable GetRangofechas(string FechaInicial, string FechaFinal, bool MostrarCancelados, string Origen)
        {
            var p = new Hashtable { { "@Ini", FechaInicial }, { "@Fin", FechaFinal } };
            // Quotes are removed and the list split on commas, so "'Clientes','Proveedores'"
            // becomes @O0 = Clientes and @O1 = Proveedores. An empty Origen falls back to all
            // three origins.
            string[] origenes = (string.IsNullOrEmpty(Origen) ? "Clientes,Proveedores,Recibos de Nómina" : Origen).Replace("'", "").Split(',');
            for (int i = 0; i < origenes.Length; i++) p["@O" + i] = origenes[i].Trim();
            // The end date is made exclusive by adding one day to it, so a record stamped at any
            // time on FechaFinal is still included. Without MostrarCancelados only rows whose
            // Cancelado is 0 or NULL are kept.
            string sql = string.Format("SELECT * FROM [{0}] WHERE NUM_DOC > 0 AND [{1}] >= @Ini AND [{1}] < DATEADD(day, 1, CAST(@Fin AS datetime)) AND [{2}] IN ({3}){4}",
                Table(), FieldName.FechaTimbrado, FieldName.Origen, string.Join(",", origenes.Select((o, i) => "@O" + i)),
                MostrarCancelados ? "" : string.Format(" AND ISNULL([{0}], 0) = 0", FieldName.Cancelado));
            return SqlHelper.ExecuteDatatable(sql, p, ConnectionString, 1800);
        }

        /// <summary>The header row of the record, an empty table when it does not exist.</summary>
        public DataTable GetDtMaestraById(int Id)
        {
            // Reads every column of the single record whose NUM_DOC equals the id.
            return SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM [{0}] WHERE NUM_DOC = @Id", Table()), new Hashtable { { "@Id", Id } }, ConnectionString, 0);
        }

        public CLS_gMaestraInfo GetEntityObjects(int Id)
        {
            DataTable dt = GetDtMaestraById(Id);
            // Returns null when the id has no row; otherwise the first row is mapped with this
            // DAL's own field names.
            return dt.Rows.Count == 0 ? null : GetEntityObjects(dt.Rows[0], FieldName);
        }

        /// <summary>The stored XML of the record (by id or by UUID), empty when there is none.</summary>
        public string GetXML(int Id) { return Scalar(string.Format("SELECT [{0}] FROM [{1}] WHERE NUM_DOC = @Key", FieldName.XML, Table()), Id); }
        /// <summary>
        /// Only rows with NUM_DOC above zero match the UUID; if several share it, Scalar keeps the
        /// first row returned.
        /// </summary>
        public string GetXML(string UUID) { return Scalar(string.Format("SELECT [{0}] FROM [{1}] WHERE NUM_DOC > 0 AND [{2}] = @Key", FieldName.XML, Table(), FieldName.uuid), UUID); }

        private string Scalar(string sql, object key)
        {
            DataTable dt = SqlHelper.ExecuteDatatable(sql, new Hashtable { { "@Key", key } }, ConnectionString, 0);
            // No row and a NULL cell both give an empty string, because Convert.ToString turns
            // DBNull into "".
            return dt.Rows.Count == 0 ? string.Empty : Convert.ToString(dt.Rows[0][0]);
        }

        /// <summary>Clears the "policy generated" mark of the records.</summary>
        public int DesmarcarPoliza(List<string> Ids)
        {
            // Only entries that parse as integers are kept, and they are joined directly into the
            // IN list, so "12", "x", "15" updates records 12 and 15. A list with no numbers
            // returns 0 without a query.
            var ids = Ids.Where(i => int.TryParse(i, out _)).ToList();
            if (ids.Count == 0) return 0;
            // Sets PolizaGenerada to 0 and clears FechaGeneracionPoliza on every listed record.
            return SqlHelper.ExecuteNonQuery(string.Format("UPDATE [{0}] SET [{1}] = 0, [{2}] = NULL WHERE NUM_DOC IN ({3})", Table(), FieldName.PolizaGenerada, FieldName.FechaGeneracionPoliza, string.Join(",", ids)), ConnectionString);
        }

        /// <summary>
        /// Taxes of the month's records as rows ID, IMP (tax name, withholdings prefixed "RET"), IMPORTE; by rate
        /// ("IVA 0.16") or, when Sum, one row per tax. Origen is a list of quoted origins.
        /// </summary>
        public DataTable GetFacturasAndImpuestos(string Mes, int Anio, string Origen, bool Sum)
        {
            var m = new CLS_MAESTRA { ConnectionString = ConnectionString };
            // The transfer and withholding tax books are found by name; a missing transfer book
            // makes the method return an empty table, and a missing withholding book only drops
            // the RET rows.
            string tras = m.GetHeaderTableName("Aud_ImpuestosTraslados"), ret = m.GetHeaderTableName("Aud_ImpuestosRetenciones");
            var p = new Hashtable { { "@Mes", Mes }, { "@Anio", Anio } };
            // Same origin handling as GetRangofechas: quotes removed, one parameter per origin,
            // all three origins when empty.
            string[] origenes = (string.IsNullOrEmpty(Origen) ? "Clientes,Proveedores,Recibos de Nómina" : Origen).Replace("'", "").Split(',');
            for (int i = 0; i < origenes.Length; i++) p["@O" + i] = origenes[i].Trim();
            // Turns the tax codes 001, 002 and 003 into ISR, IVA and IEPS; any other value is
            // shown trimmed as it is.
            string name = "CASE LTRIM(RTRIM(T.impuesto)) WHEN '001' THEN 'ISR' WHEN '002' THEN 'IVA' WHEN '003' THEN 'IEPS' ELSE LTRIM(RTRIM(T.impuesto)) END";
            string where = string.Format("M.NUM_DOC > 0 AND M.[{0}] = @Mes AND M.[{1}] = @Anio AND M.[{2}] IN ({3})", FieldName.Mes, FieldName.Año, FieldName.Origen, string.Join(",", origenes.Select((o, i) => "@O" + i)));
            // Without Sum the name is followed by the rate cast to decimal(18,6), so IVA at tasa
            // 0.16 becomes 'IVA 0.160000' and each rate gets its own row; with Sum all rates of a
            // tax share one row per record.
            string sql = string.Format("SELECT M.NUM_DOC AS ID, {0} AS IMP, SUM(T.importe) AS IMPORTE FROM [{1}] M JOIN [{2}] T ON T.IdComprobante = M.NUM_DOC WHERE {3} GROUP BY M.NUM_DOC, {0}",
                Sum ? name : name + " + ' ' + CAST(CAST(T.tasa AS decimal(18,6)) AS varchar(20))", Table(), tras, where);
            // Withholdings are grouped by tax name only, whatever Sum is, and prefixed 'RET ', so
            // 'RET IVA' stays apart from the transfer rows under UNION ALL.
            if (!string.IsNullOrEmpty(ret))
                sql += string.Format(" UNION ALL SELECT M.NUM_DOC, 'RET ' + {0}, SUM(T.importe) FROM [{1}] M JOIN [{2}] T ON T.IdComprobante = M.NUM_DOC WHERE {3} GROUP BY M.NUM_DOC, {0}", name, Table(), ret, where);
            return string.IsNullOrEmpty(tras) ? new DataTable() : SqlHelper.ExecuteDatatable(sql, p, ConnectionString, 999);
        }

        /// <summary>The record with the UUID read on the given connection, null when there is none.</summary>
        public CLS_gMaestraInfo GetEntityObjectsByUUID_Estatus(string UUID, CLS_gMaestraInfo.FieldNames FieldName, string conn)
        {
            // Uses the conn argument rather than ConnectionString for both the table lookup and
            // the query, and the FieldName argument rather than the DAL's own.
            string table = new CLS_MAESTRA { ConnectionString = conn }.GetHeaderTableName(BookName);
            if (string.IsNullOrEmpty(table)) return null;
            DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM [{0}] WHERE NUM_DOC > 0 AND [{1}] = @UUID", table, FieldName.uuid), new Hashtable { { "@UUID", UUID } }, conn, 0);
            // Returns null when no record with NUM_DOC above zero has the UUID; otherwise the
            // first row is mapped.
            return dt.Rows.Count == 0 ? null : GetEntityObjects(dt.Rows[0], FieldName);
        }
    }
}
