using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Paper
{
    /// <summary>Upkeep of the Paper tables and of the SAT payment complements they are checked against.</summary>
    public class CLS_Paper_DAL
    {
        public string ConnectionString { get; set; }

        /// <summary>Creates, when missing, the index IX_{table} on those columns of the book's table.</summary>
        public void CreateIndex(string book, params string[] columns)
        {
            CLS_BookSql.Execute(book, "IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_{0}') CREATE INDEX [IX_{0}] ON [{0}] (" +
                string.Join(", ", columns.Select(c => "[" + c + "]")) + ")", ConnectionString);
        }

        /// <summary>Adds the "code|description" errors whose code the catalogue book does not have yet.</summary>
        public void AddErrores(string book, string[] errores)
        {
            foreach (string e in errores)
            {
                string[] p = e.Split('|');
                if (CLS_BookSql.Select(book, "SELECT 1 FROM {0} WHERE Codigo = @C", ConnectionString, "C", p[0]).Rows.Count == 0)
                    CLS_BookSql.Save(book, 0, new System.Collections.Generic.Dictionary<string, object> { { "Codigo", p[0] }, { "Descripcion", p[1] } }, ConnectionString);
            }
        }

        /// <summary>(Re)creates dbo.UTILfn_Split(@Lista, @Separador): one row (Posicion, Valor) per item of a delimited text.</summary>
        public void Alter_UTILfn_Split()
        {
            const string fn = @"FUNCTION dbo.UTILfn_Split (@Lista NVARCHAR(MAX), @Separador NVARCHAR(10))
RETURNS @Items TABLE (Posicion INT IDENTITY(1,1), Valor NVARCHAR(MAX))
AS
BEGIN
    DECLARE @Pos INT = CHARINDEX(@Separador, @Lista);
    WHILE @Pos > 0
    BEGIN
        INSERT INTO @Items (Valor) VALUES (LTRIM(RTRIM(LEFT(@Lista, @Pos - 1))));
        SET @Lista = SUBSTRING(@Lista, @Pos + LEN(@Separador), LEN(@Lista));
        SET @Pos = CHARINDEX(@Separador, @Lista);
    END
    IF LEN(@Lista) > 0 INSERT INTO @Items (Valor) VALUES (LTRIM(RTRIM(@Lista)));
    RETURN;
END";
            bool exists = Query("SELECT 1 FROM sysobjects WHERE name = 'UTILfn_Split'").Rows.Count > 0;
            Query((exists ? "ALTER " : "CREATE ") + fn);
        }

        /// <summary>Deletes the repeated related documents of the SAT payments (same payment, invoice and installment), keeping the first.</summary>
        public void FnCorregirDuplicidadDocRel() { CorregirDocumentosRelacionados(0, 0); }

        /// <summary>The same, only for the payments of one year and month (0, 0: all).</summary>
        public void CorregirDocumentosRelacionados(int yyyy, int mm)
        {
            string p = CLS_BookSql.Table("ComplementosPagosPagoSAT", ConnectionString);
            CLS_BookSql.Execute("ComplementosPagosDoctoRelacionadoSAT", "DELETE D FROM {0} D INNER JOIN " + p + " P ON P.NUM_DOC = D.OperacionIdSAT " +
                "WHERE (@Y = 0 OR (YEAR(P.FechaPagoSAT) = @Y AND MONTH(P.FechaPagoSAT) = @M)) AND EXISTS (SELECT 1 FROM {0} X WHERE X.OperacionIdSAT = D.OperacionIdSAT " +
                "AND X.IdDocumentoSAT = D.IdDocumentoSAT AND ISNULL(X.NumParcialidadSAT, '') = ISNULL(D.NumParcialidadSAT, '') AND X.NUM_DOC < D.NUM_DOC)", ConnectionString, "Y", yyyy, "M", mm);
        }

        DataTable Query(string sql)
        {
            using (var cn = new System.Data.SqlClient.SqlConnection(ConnectionString ?? PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK))
            using (var da = new System.Data.SqlClient.SqlDataAdapter(sql, cn)) { var dt = new DataTable(); da.Fill(dt); return dt; }
        }
    }

    /// <summary>The outbox of e-mails to suppliers (book OutBoxIPaper).</summary>
    public class CLS_OutBoxPaper_DAL
    {
        public const string BookName = "OutBoxIPaper";
        public string ConnectionString { get; set; }

        /// <summary>Gives the e-mails not sent yet the current body of their template.</summary>
        public void ActualizarBodyBandeja()
        {
            var templates = new CLS_EmailTemplate();
            foreach (DataRow r in CLS_BookSql.Select(BookName, "SELECT DISTINCT Plantilla FROM {0} WHERE ISNULL(Estatus, '') <> 'Enviado' AND ISNULL(Plantilla, '') <> ''", ConnectionString).Rows)
            {
                var t = templates.GetEmailTemplate(r[0].ToString());
                if (t != null)
                    CLS_BookSql.Execute(BookName, "UPDATE {0} SET Cuerpo = @B WHERE Plantilla = @P AND ISNULL(Estatus, '') <> 'Enviado'", ConnectionString, "B", t.Body, "P", r[0].ToString());
            }
        }
    }
}
