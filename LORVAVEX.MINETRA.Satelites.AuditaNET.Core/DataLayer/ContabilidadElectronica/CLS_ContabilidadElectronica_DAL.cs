/*
 * Stores the SAT electronic-accounting trial balances and charts of accounts as header-and-detail
 * books. Update saves the header fields and takes back the key CLS_BookSql returns. Only then does
 * it pass one field dictionary per account to SaveDetail under that key, so the header has to be
 * saved before its detail. Insert zeroes the Id and reuses Update. Removal works by year and month
 * through the shared static helper, which empties each matching record's detail before deleting
 * the headers.
 */
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ContabilidadElectronica
{
    /// <summary>Book Aud_BalanzaComprobacion: one trial balance per year and month, its accounts in the detail.</summary>
    public class CLS_BalanzaComprobacion_DAL
    {
        public const string BookName = "Aud_BalanzaComprobacion";
        public string ConnectionString { get; set; }

        public int Insert(CLS_BalanzaComprobacion_v1_3.Balanza info) { info.Id = 0; return Update(info); }

        public int Update(CLS_BalanzaComprobacion_v1_3.Balanza b)
        {
            // Header columns are named by hand here: Anio and Mes land in AnioSAT and MesSAT, the
            // columns the shared Delete filters on.
            b.Id = CLS_BookSql.Save(BookName, b.Id, new Dictionary<string, object> { { "AnioSAT", b.Anio }, { "MesSAT", b.Mes }, { "TipoEnvio", b.TipoEnvio },
                { "RFC", b.RFC }, { "Version", b.Version }, { "noCertificado", b.noCertificado }, { "Certificado", b.Certificado }, { "Sello", b.Sello }, { "XMLSAT", b.XMLSAT } }, ConnectionString);
            // Ctas must not be null, since Select on null throws; the cast gives the sequence the
            // IDictionary element type that SaveDetail is called with.
            CLS_BookSql.SaveDetail(BookName, b.Id, b.Ctas.Select(c => (IDictionary<string, object>)new Dictionary<string, object> {
                { "NumCta", c.NumCta }, { "SaldoIni", c.SaldoIni }, { "Debe", c.Debe }, { "Haber", c.Haber }, { "SaldoFin", c.SaldoFin } }), ConnectionString);
            return b.Id;
        }

        public void Delete(int Anio, string Mes) { CLS_ContabilidadElectronica_DAL.Delete(BookName, Anio, Mes, ConnectionString); }
    }

    /// <summary>Book of the SAT chart of accounts: one catalogue per year and month, its accounts in the detail.</summary>
    public class CLS_CatalagoCuenta_DAL
    {
        public const string BookName = "Aud_CatalogoCuenta";
        public string ConnectionString { get; set; }

        public int Insert(CLS_CatalogoCuentas_v1_3_Info.Catalogo info) { info.Id = 0; return Update(info); }

        public int Update(CLS_CatalogoCuentas_v1_3_Info.Catalogo c)
        {
            c.Id = CLS_BookSql.Save(BookName, c.Id, new Dictionary<string, object> { { "AnioSAT", c.Anio }, { "MesSAT", c.Mes }, { "RFC", c.RFC },
                { "Version", c.Version }, { "noCertificado", c.noCertificado }, { "Certificado", c.Certificado }, { "Sello", c.Sello }, { "XMLSAT", c.XMLSAT } }, ConnectionString);
            // Same pattern as the balance detail, with the six catalogue account fields in place
            // of the balance figures.
            CLS_BookSql.SaveDetail(BookName, c.Id, c.Ctas.Select(a => (IDictionary<string, object>)new Dictionary<string, object> {
                { "CodAgrup", a.CodAgrup }, { "Desc", a.Desc }, { "Natur", a.Natur }, { "Nivel", a.Nivel }, { "NumCta", a.NumCta }, { "SubCtaDe", a.SubCtaDe } }), ConnectionString);
            return c.Id;
        }

        public void Delete(int Anio, string Mes) { CLS_ContabilidadElectronica_DAL.Delete(BookName, Anio, Mes, ConnectionString); }
    }

    static class CLS_ContabilidadElectronica_DAL
    {
        /// <summary>Removes the records of one year and month with their detail rows.</summary>
        public static void Delete(string book, int Anio, string Mes, string conn)
        {
            // Each NUM_DOC of that year and month first gets an empty detail set, so no detail
            // stays keyed to a header that the next statement removes.
            foreach (System.Data.DataRow r in CLS_BookSql.Select(book, "SELECT NUM_DOC FROM {0} WHERE AnioSAT = @A AND MesSAT = @M", conn, "A", Anio, "M", Mes).Rows)
                CLS_BookSql.SaveDetail(book, System.Convert.ToInt32(r[0]), new IDictionary<string, object>[0], conn);
            CLS_BookSql.Execute(book, "DELETE FROM {0} WHERE AnioSAT = @A AND MesSAT = @M", conn, "A", Anio, "M", Mes);
        }
    }
}
