/*
 * Exposes the gMaestra book to the business layer, mostly by passing calls to CLS_gMaestraDAL,
 * whose connection string it shares. Two methods do their own work. One builds an output file name
 * from a record's columns. The other runs a monthly summary grouped by origin and receipt type,
 * with an optional in-memory filter on origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;
using VeldeTix.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the gMaestra book.</summary>
    public class CLS_gMaestraBAL
    {
        public CLS_gMaestraDAL gMaestraDAL { get; set; } = new CLS_gMaestraDAL();

        /// <summary>
        /// Setting the connection here sets it on the DAL, so the DAL-based methods and the summary
        /// query use the same database.
        /// </summary>
        public string ConnectionString { get { return gMaestraDAL.ConnectionString; } set { gMaestraDAL.ConnectionString = value; } }

        /// <summary>Saves the master record; returns the rows changed.</summary>
        public virtual int Save(CLS_gMaestraInfo gMaestraInfo, CLS_gComprobanteInfo gComprobanteInfo, List<CLS_gComprobanteDetalleInfo> Detalle)
        {
            return gMaestraDAL.Update(gMaestraInfo, gMaestraDAL.FieldName);
        }

        public virtual CLS_gMaestraInfo GetEntityObjects(int Id) { return gMaestraDAL.GetEntityObjects(Id); }
        public virtual string GetXML(int Id) { return gMaestraDAL.GetXML(Id); }
        public virtual string GetXML(string UUID) { return gMaestraDAL.GetXML(UUID); }
        /// <summary>The record with the UUID, its columns named by FieldName; null when there is none.</summary>
        public virtual CLS_gMaestraInfo GetEntityObjectsByUUID(string UUID, CLS_gMaestraInfo.FieldNames FieldName) { return gMaestraDAL.GetEntityObjectsByUUID_Estatus(UUID, FieldName, ConnectionString); }
        public virtual string GetGenericXML(string UUID) { return GetXML(UUID); }
        public virtual int DesmarcarPoliza(List<string> Ids) { return gMaestraDAL.DesmarcarPoliza(Ids); }

        /// <summary>
        /// The 3_3 variants call the same DAL query as the plain ones; the last argument asks for
        /// summed rows when true.
        /// </summary>
        public virtual DataTable GetFacturasAndImpuestosbyMesAño(string Mes, int Anio, string Origen) { return gMaestraDAL.GetFacturasAndImpuestos(Mes, Anio, Origen, false); }
        public virtual DataTable GetFacturasAndImpuestosbyMesAñoSum(string Mes, int Anio, string Origen) { return gMaestraDAL.GetFacturasAndImpuestos(Mes, Anio, Origen, true); }
        public virtual DataTable GetFacturasAndImpuestosbyMesAño3_3(string Mes, int Anio, string Origen) { return gMaestraDAL.GetFacturasAndImpuestos(Mes, Anio, Origen, false); }
        public virtual DataTable GetFacturasAndImpuestosbyMesAñoSum3_3(string Mes, int Anio, string Origen) { return gMaestraDAL.GetFacturasAndImpuestos(Mes, Anio, Origen, true); }

        /// <summary>
        /// File name of the record from a format of "[COLUMN]" tokens (upper case) replaced by the record's columns,
        /// dates as yyyyMMdd; the UUID when there is no format or it cannot be applied.
        /// </summary>
        public virtual string GetMaestraOutputFileName(CLS_gMaestraInfo gMaestraInfo, string OutputFormat)
        {
            if (string.IsNullOrEmpty(OutputFormat)) return gMaestraInfo.uuid;
            try
            {
                // Any failure here falls back to the UUID, including a record with no row, since
                // Rows[0] then throws.
                DataTable dt = gMaestraDAL.GetDtMaestraById(gMaestraInfo.ID);
                string output = OutputFormat;
                foreach (DataColumn column in dt.Columns)
                {
                    string value = dt.Rows[0][column].ToString();
                    DateTime fecha;
                    // Parsing uses the current culture, so which texts count as dates follows it.
                    if (DateTime.TryParse(value, out fecha)) value = fecha.ToString("yyyyMMdd");
                    // Tokens are matched upper-cased, so a column named Folio replaces [FOLIO] but
                    // not [Folio]. With Folio 123, "F-[FOLIO]" becomes "F-123", and values are
                    // trimmed.
                    output = output.Replace(string.Format("[{0}]", column.ColumnName).ToUpper(), value.Trim());
                }
                return output;
            }
            catch (Exception) { return gMaestraInfo.uuid; }
        }

        /// <summary>Totals of the month grouped by origin and receipt type.</summary>
        public virtual DataTable GetResumenMensual(int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            var f = gMaestraDAL.FieldName;
            string table = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = gMaestraDAL.ConnectionString }.GetHeaderTableName(gMaestraDAL.BookName);
            // Year and month come from FechaTimbrado. Rows whose Cancelado is non-zero are dropped
            // unless MostrarCancelados is true.
            string sql = string.Format("SELECT [{0}] AS Origen, [{1}] AS TipoComprobante, COUNT(*) AS Cantidad, SUM([{2}]) AS Subtotal, SUM([{3}]) AS Iva, SUM([{4}]) AS Total " +
                "FROM [{5}] WHERE NUM_DOC > 0 AND YEAR([{6}]) = @Anio AND MONTH([{6}]) = @Mes{7} GROUP BY [{0}], [{1}]",
                f.Origen, f.TipoComprobante, f.Subtotal, f.Iva, f.Total, table, f.FechaTimbrado, MostrarCancelados ? "" : string.Format(" AND ISNULL([{0}], 0) = 0", f.Cancelado));
            DataTable dt = SqlHelper.ExecuteDatatable(sql, new Hashtable { { "@Anio", Anio }, { "@Mes", Mes } }, gMaestraDAL.ConnectionString, 999);
            // An empty Origen returns every grouped row unfiltered.
            if (string.IsNullOrEmpty(Origen)) return dt;
            DataView v = dt.DefaultView;
            // A plain comma list is wrapped in quotes, so "Clientes,Proveedores" gives Origen IN
            // ('Clientes','Proveedores'). Text that already contains a quote is used as written.
            v.RowFilter = "Origen IN (" + (Origen.Contains("'") ? Origen : "'" + Origen.Replace(",", "','") + "'") + ")";
            return v.ToTable();
        }
    }
}
