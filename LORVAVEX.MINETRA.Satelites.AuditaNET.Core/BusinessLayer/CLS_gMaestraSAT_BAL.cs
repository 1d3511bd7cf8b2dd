using System.Data;
using System.Data.SqlClient;
using System.Xml.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>The gMaestra book kept for the CFDI downloaded from the SAT (book GMAESTRASAT).</summary>
    public class CLS_gMaestraSAT_BAL : Guardata.Core.BusinessLayer.CLS_gMaestraBAL
    {
        readonly CLS_gMaestraSAT_DAL m_gMaestraSATDAL = new CLS_gMaestraSAT_DAL();

        public CLS_gMaestraSAT_BAL() { gMaestraDAL = m_gMaestraSATDAL; }

        /// <summary>The Version (3.3, 4.0) or version (3.2) attribute of the CFDI's root, "" when it has none.</summary>
        public string GetVersionComprobante(string XML)
        {
            if (string.IsNullOrWhiteSpace(XML)) return string.Empty;
            var root = XDocument.Parse(XML.Trim().TrimStart('\uFEFF')).Root;
            return (string)root.Attribute("Version") ?? (string)root.Attribute("version") ?? string.Empty;
        }

        /// <summary>The SAT master record with that UUID, null when there is none; an empty conn uses the book connection.</summary>
        public VeldeTix.EntityObjects.CLS_gMaestraInfo GetEntityObjectByUUID(string UUID, string conn)
        {
            return m_gMaestraSATDAL.GetEntityObjectsByUUID_Estatus(UUID, string.IsNullOrEmpty(conn) ? m_gMaestraSATDAL.ConnectionString : conn);
        }

        /// <summary>Saves the cancellation flag and message (and the other header fields) of a SAT master record.</summary>
        public bool CancelOnSatellite(VeldeTix.EntityObjects.CLS_gMaestraInfo gMaestraInfo, VeldeTix.EntityObjects.CLS_gMaestraInfo.FieldNames FieldName)
        {
            return m_gMaestraSATDAL.Update(gMaestraInfo, FieldName) > 0;
        }

        public void CreateTableUUIDS_TMP(ref SqlTransaction transacConnection) { m_gMaestraSATDAL.CreateTableUUIDS_TMP(ref transacConnection); }
        public void ExecDeleteUUIDs(ref SqlTransaction transacConnection) { m_gMaestraSATDAL.ExecDeleteUUIDs(ref transacConnection); }
        public void DROPTableUUIDS_TMP(ref SqlTransaction transacConnection) { m_gMaestraSATDAL.DROPTableUUIDS_TMP(ref transacConnection); }

        /// <summary>The month by classification (AgrupacionId), through the SAT book's own procedure.</summary>
        public override DataTable GetResumenMensual(int Anio, int Mes, bool MostrarCancelados, string Origen) { return m_gMaestraSATDAL.GetResumenMensual(Anio, Mes, MostrarCancelados, Origen); }

        /// <summary>Empty table with the columns of a book: tipo "1" the header table, "2" the detail table.</summary>
        public DataTable GetTableSchema(string Book, string tipo) { return m_gMaestraSATDAL.GetTableSchema(Book, tipo); }
    }
}
