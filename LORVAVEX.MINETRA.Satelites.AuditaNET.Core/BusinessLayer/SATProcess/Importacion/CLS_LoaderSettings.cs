
/*
 * Carries loader flags, the request identifiers, RFCCompany, TipoFecha and the import type. Its
 * constructor sets nothing, so flags start false, strings null and SolicitudId 0, unlike the
 * defaults CLS_ImportSettings assigns.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public class CLS_LoaderSettings
    {
        #region PROPIEDADES

        public bool Clients { get; set; }
        public bool Suppliers { get; set; }
        public bool Employees { get; set; }

        public bool Products { get; set; }
        public bool ProductSuppliers { get; set; }
        public bool ProductEmployees { get; set; }
        public bool KeepFiles { get; set; }

        public bool Overwrite { get; set; }

        public string FolderErrorsDefault { get; set; }

        public string IdSolicitud { get; set; }
        public int SolicitudId { get; set; }

        public string RFCCompany { get; set; }

        public string TipoFecha { get; set; }

        public CLS_LoaderDataSet.ImportType ImportType { get; set; }
        #endregion

        public CLS_LoaderSettings()
        {

        }
    }
}
