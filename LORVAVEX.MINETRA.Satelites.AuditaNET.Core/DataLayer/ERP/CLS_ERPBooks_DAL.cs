/*
 * Keeps two header-and-detail books on the ERP side: the ERP settings with their e-mail templates,
 * and the manual reconciliations of payment receipts with the invoices each one covers. Writes
 * save the header through CLS_BookSql, store the returned NUM_DOC in the entity's Id and then pass
 * the detail rows to SaveDetail under that key. Reads map the header row with FromRow and load its
 * detail with SelectDetail. Queries that scan a book rather than fetch one key keep to NUM_DOC >
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    /// <summary>Book ConfigERP: the settings in the header, the e-mail templates (IdPlantilla, DMinimo, DMaximo) in the detail.</summary>
    public class CLS_ConfigERP_DAL
    {
        public const string BookName = "ConfigERP";
        public string ConnectionString { get; set; }

        public int Insert(CLS_ConfigERPInfo info) { info.Id = 0; return Update(info); }

        public int Update(CLS_ConfigERPInfo info)
        {
            info.Id = CLS_BookSql.Save(BookName, info.Id, CLS_BookSql.ToFields(info), ConnectionString);
            // A null Plantillas list is saved as no detail rows instead of failing in Select;
            // DiasMinimo and DiasMaximo go to the columns DMinimo and DMaximo.
            CLS_BookSql.SaveDetail(BookName, info.Id, (info.Plantillas ?? new List<CLS_ConfigPlantillaInfo>()).Select(p =>
                (IDictionary<string, object>)new Dictionary<string, object> { { "IdPlantilla", p.IdPlantilla }, { "DMinimo", p.DiasMinimo }, { "DMaximo", p.DiasMaximo } }), ConnectionString);
            return info.Id;
        }

        public CLS_ConfigERPInfo GetEntityObject(long Id)
        {
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC = @ID", ConnectionString, "ID", Id);
            return dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
        }

        /// <summary>The first settings row, or null when none is saved.</summary>
        public CLS_ConfigERPInfo GetEntityObjectTopOne()
        {
            // Rows with NUM_DOC 0 or less are never picked; among the rest, the lowest NUM_DOC is
            // returned.
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 * FROM {0} WHERE NUM_DOC > 0 ORDER BY NUM_DOC", ConnectionString);
            return dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
        }

        public CLS_ConfigERPInfo GetEntityObject(DataRow Row)
        {
            var info = CLS_BookSql.FromRow<CLS_ConfigERPInfo>(Row);
            var det = CLS_BookSql.SelectDetail(BookName, info.Id, ConnectionString);
            // No detail rows give Plantillas null, not an empty list. A DBNull day limit reads as
            // 0, while a DBNull IdPlantilla makes Convert.ToInt32 throw.
            info.Plantillas = det.Rows.Count == 0 ? null : det.Rows.Cast<DataRow>().Select(r => new CLS_ConfigPlantillaInfo
            {
                IdPlantilla = Convert.ToInt32(r["IdPlantilla"]),
                DiasMinimo = r["DMinimo"] == DBNull.Value ? 0 : Convert.ToInt32(r["DMinimo"]),
                DiasMaximo = r["DMaximo"] == DBNull.Value ? 0 : Convert.ToInt32(r["DMaximo"])
            }).ToList();
            return info;
        }
    }

    /// <summary>Book ConciliacionManualREP: manual reconciliations of payment receipts; the invoices (FacturaUUID, Error, Mensaje) in the detail.</summary>
    public class CLS_ConciliacionManualREP_DAL
    {
        public const string BookName = "ConciliacionManualREP";
        public string ConnectionString { get; set; }

        public int Insert(CLS_ConciliacionManualREP_Info info) { info.Id = 0; return Update(info); }

        public int Update(CLS_ConciliacionManualREP_Info info)
        {
            info.Id = CLS_BookSql.Save(BookName, info.Id, CLS_BookSql.ToFields(info), ConnectionString);
            // Errores and Mensajes go to the detail columns Error and Mensaje; a null Detalles
            // list is saved as no rows.
            CLS_BookSql.SaveDetail(BookName, info.Id, (info.Detalles ?? new List<CLS_ConciliacionManualFacturasREP_Info>()).Select(d =>
                (IDictionary<string, object>)new Dictionary<string, object> { { "FacturaUUID", d.FacturaUUID }, { "Error", d.Errores }, { "Mensaje", d.Mensajes } }), ConnectionString);
            return info.Id;
        }

        public int Delete(int Id)
        {
            // The detail is emptied before the header row is deleted; the result is what Execute
            // returns for that delete.
            CLS_BookSql.SaveDetail(BookName, Id, new IDictionary<string, object>[0], ConnectionString);
            return CLS_BookSql.Execute(BookName, "DELETE FROM {0} WHERE NUM_DOC = @ID", ConnectionString, "ID", Id);
        }

        public CLS_ConciliacionManualREP_Info GetEntityObject(int Id)
        {
            return First(CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC = @ID", ConnectionString, "ID", Id));
        }

        /// <summary>Latest reconciliation of a payment and UUID; with Accion, only one with that action.</summary>
        public CLS_ConciliacionManualREP_Info GetEntityObjectByNoDocumentoPago(string NoDocumentoPago, string UUIDPago, string Accion = "")
        {
            // A null UUIDPago becomes '' and meets ISNULL(UUID, ''), so it finds records saved
            // without a UUID. An empty or null Accion makes @ACC = '' true and drops the action
            // test, while Accion 'X' keeps only rows whose Accion is 'X'. Descending order returns
            // the highest NUM_DOC.
            return First(CLS_BookSql.Select(BookName, "SELECT TOP 1 * FROM {0} WHERE NUM_DOC > 0 AND NoDocumentoPago = @DOC AND ISNULL(UUID, '') = @UUID " +
                "AND (@ACC = '' OR Accion = @ACC) ORDER BY NUM_DOC DESC", ConnectionString, "DOC", NoDocumentoPago, "UUID", UUIDPago ?? "", "ACC", Accion ?? ""));
        }

        /// <summary>Every reconciliation of a payment and UUID (table 0) and their invoices (table 1).</summary>
        public DataSet getHistorialConciliacion(string NoDocumentoPago, string UUIDPagoSAT)
        {
            var ds = new DataSet();
            var enc = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC > 0 AND NoDocumentoPago = @DOC AND ISNULL(UUID, '') = @UUID ORDER BY NUM_DOC",
                ConnectionString, "DOC", NoDocumentoPago, "UUID", UUIDPagoSAT ?? "");
            // The detail of every header is merged into this one table; with no headers it stays
            // empty and has no columns.
            var det = new DataTable("Detalle");
            foreach (DataRow r in enc.Rows) det.Merge(CLS_BookSql.SelectDetail(BookName, Convert.ToInt32(r["NUM_DOC"]), ConnectionString));
            ds.Tables.Add(enc);
            ds.Tables.Add(det);
            return ds;
        }

        CLS_ConciliacionManualREP_Info First(DataTable dt)
        {
            // Unlike the settings book, an empty detail gives an empty Detalles list, never null,
            // and Convert.ToString turns a DBNull into an empty string.
            if (dt.Rows.Count == 0) return null;
            var info = CLS_BookSql.FromRow<CLS_ConciliacionManualREP_Info>(dt.Rows[0]);
            info.Detalles = CLS_BookSql.SelectDetail(BookName, info.Id, ConnectionString).Rows.Cast<DataRow>().Select(r => new CLS_ConciliacionManualFacturasREP_Info
            {
                FacturaUUID = Convert.ToString(r["FacturaUUID"]), Errores = Convert.ToString(r["Error"]), Mensajes = Convert.ToString(r["Mensaje"])
            }).ToList();
            return info;
        }
    }
}
