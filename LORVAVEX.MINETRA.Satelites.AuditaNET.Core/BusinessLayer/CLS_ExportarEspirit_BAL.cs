/*
 * Checks the connection to an Espirit database and whether it is empty, passing both checks to the
 * data layer.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>Checks of the Espirit database that the export goes to.</summary>
    public class CLS_ExportarEspirit_BAL
    {
        /// <summary>
        /// Both checks pass the connection string straight to this data-layer object.
        /// </summary>
        private readonly CLS_ExportarEspirit_DAL m_DAL = new CLS_ExportarEspirit_DAL();

        public bool VerificaConexionEspirit(string StringConexionEspirit) { return m_DAL.VerificaConexionEspirit(StringConexionEspirit); }
        public bool CompruebaBaseVaciaEspirit(string StringConexionEspirit) { return m_DAL.CompruebaBaseVaciaEspirit(StringConexionEspirit); }
    }
}
