/*
 * Reads and deletes memberships of receipts in named groups. Each query first resolves the
 * physical table of each book it needs through CLS_MAESTRA, and returns null or 0 when one of them
 * is not found. The names-book and master-book names switch to their SAT variants whenever
 * BookName ends in "_SAT", so a subclass that overrides BookName moves all three books together.
 * Month and year travel as SQL parameters, while table and column names are formatted into the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    /// <summary>Book of receipt group memberships.</summary>
    public class CLS_GruposComprobantesDAL
    {
        private readonly CLS_GruposComprobantesInfo.FieldNames m_FieldName = new CLS_GruposComprobantesInfo.FieldNames();
        /// <summary>
        /// Defaults to the system connection from the global configuration and is passed on to
        /// CLS_MAESTRA, so table lookups and queries use the same database.
        /// </summary>
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        public virtual string BookName { get { return "gGruposComprobantes"; } }
        public virtual CLS_GruposComprobantesInfo.FieldNames FieldName { get { return m_FieldName; } }
        /// <summary>Books of the group names and of the receipts, beside this one ("_SAT" books for the SAT receipts).</summary>
        public virtual string NombresBookName { get { return BookName.EndsWith("_SAT") ? "gGruposNombreSAT" : "gGruposNombre"; } }
        /// <summary>
        /// Same "_SAT" test as NombresBookName, so the two always choose the same family of books.
        /// </summary>
        public virtual string MaestraBookName { get { return BookName.EndsWith("_SAT") ? "gMaestraSAT" : "gMaestra"; } }

        /// <summary>The receipts of the month (name) and year in each group, with the group name.</summary>
        public DataTable GetGruposInfoDt(string Mes, int Anio)
        {
            // The lookup object gets this DAL's connection, so the table names are found in the
            // same database the query will run on.
            var m = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString };
            string grupos = m.GetHeaderTableName(BookName), nombres = m.GetHeaderTableName(NombresBookName), maestra = m.GetHeaderTableName(MaestraBookName);
            // Any missing book returns null rather than an empty table, so callers must check for
            // null before reading rows.
            if (string.IsNullOrEmpty(grupos) || string.IsNullOrEmpty(nombres) || string.IsNullOrEmpty(maestra)) return null;
            var f = FieldName; var n = new CLS_GruposNombresInfo.FieldNames();
            // SAT name books keep the group name in a column literally called NombreSAT; the
            // others use the Nombre column of CLS_GruposNombresInfo.
            string nombre = BookName.EndsWith("_SAT") ? "NombreSAT" : n.Nombre; var g = new VeldeTix.EntityObjects.CLS_gMaestraInfo.FieldNames();
            // Only membership rows with NUM_DOC above zero are read. SerieFolio wraps both parts
            // in ISNULL so a missing part does not null the whole value: Serie 'A' with Folio NULL
            // gives 'A'. Receipts with no matching group name or master row drop out of the inner
            // joins.
            string sql = string.Format("SELECT N.[{0}] AS Nombre, G.NUM_DOC AS Num_Doc, G.[{1}] AS gMaestraID, G.[{2}] AS idGrupo, ISNULL(M.[{3}], '') + ISNULL(M.[{4}], '') AS SerieFolio, " +
                "M.[{5}] AS UUID, M.[{6}] AS RazonSocialEmisor, M.[{7}] AS RazonSocialReceptor, M.[{8}] AS Total, M.[{9}] AS Origen, M.[{10}] AS TipoComprobante " +
                "FROM [{11}] G JOIN [{12}] N ON N.NUM_DOC = G.[{2}] JOIN [{13}] M ON M.NUM_DOC = G.[{1}] WHERE G.NUM_DOC > 0 AND M.[{14}] = @Mes AND M.[{15}] = @Anio",
                nombre, f.gMaestraID, f.idGrupo, g.Serie, g.Folio, g.uuid, g.RazonSocialEmisor, g.RazonSocialReceptor, g.Total, g.Origen, g.TipoComprobante,
                grupos, nombres, maestra, g.Mes, g.Año);
            return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql, new System.Collections.Hashtable { { "@Mes", Mes }, { "@Anio", Anio } }, ConnectionString, 0);
        }

        /// <summary>Takes the receipt out of the group.</summary>
        public int Delete(int gMaestraID, int idGrupo)
        {
            // The table is looked up again here, so Delete works without GetGruposInfoDt having
            // run first.
            string grupos = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
            if (string.IsNullOrEmpty(grupos)) return 0;
            // The batch ends with SELECT @@ROWCOUNT, so the count of deleted rows comes back as
            // the single cell of the result and is read from Rows[0][0]. A pair that is not in the
            // group gives 0.
            return System.Convert.ToInt32(LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(string.Format("DELETE FROM [{0}] WHERE [{1}] = @M AND [{2}] = @G; SELECT @@ROWCOUNT", grupos, FieldName.gMaestraID, FieldName.idGrupo),
                new System.Collections.Hashtable { { "@M", gMaestraID }, { "@G", idGrupo } }, ConnectionString, 0).Rows[0][0]);
        }
    }
}
