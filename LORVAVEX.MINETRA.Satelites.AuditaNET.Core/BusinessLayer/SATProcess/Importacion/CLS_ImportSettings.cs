
/*
 * Holds the options for one import run, with two small enums for direction and method, and gives
 * every property a default in its constructor.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public class CLS_ImportSettings
    {
        /// <summary>
        /// Explicit values 0 and 1 fix the numeric form of each member.
        /// </summary>
        public enum DirectionType
        {
            Invoice = 0,
            Received = 1
        }

        public DirectionType DirectionImport { get; set; }

        public enum MethodImportType
        {
            WebService = 0,
            Scrapping = 1
        }

        public MethodImportType MethodImport { get; set; }

        public bool Clients { get; set; }
        public bool Suppliers { get; set; }
        public bool Employees { get; set; }

        public bool Products { get; set; }
        public bool ProductSuppliers { get; set; }
        public bool ProductEmployees { get; set; }
        public bool KeepFiles { get; set; }

        public bool Overwrite { get; set; }

        public string IdSolicitud { get; set; }
        public string FolderErrorsDefault { get; set; }

        /// <summary>
        /// Defaults: Invoice direction by WebService, all six entity flags on, KeepFiles and
        /// Overwrite off, and both strings empty rather than null.
        /// </summary>
        public CLS_ImportSettings()
        {
            this.DirectionImport = DirectionType.Invoice;
            this.MethodImport = MethodImportType.WebService;
            this.Clients = true;
            this.Suppliers = true;
            this.Employees = true;
            this.Products = true;
            this.ProductSuppliers = true;
            this.ProductEmployees = true;
            this.KeepFiles = false;
            this.Overwrite = false;
            this.IdSolicitud = string.Empty;
            FolderErrorsDefault = string.Empty;
        }

    }
}
