/*
 * Holds AuditaNET's general settings as plain properties: import switches, scheduling values,
 * import folders, backup and download modes, export naming and tax display flags. Initializers
 * give the three interval values 1 and the four folders relative paths. Everything else starts at
 * its type default, so a new object has TypeBackupZip Local and descargaAutomatica Preguntar.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>AuditaNET's general settings (book gGeneralConfig, one row).</summary>
    public class CLS_GeneralConfig_Info
    {
        /// <summary>
        /// The values are set explicitly, so reordering the members does not change the numbers
        /// stored for them.
        /// </summary>
        public enum TipoRespaldo { Local = 0, Centralizada = 1, Ambas = 2 }
        public enum TipoDescarga { Preguntar = 0, Automatica = 1 }

        public int Id { get; set; }
        /// <summary>
        /// The first four switches use the spelling AutoImmport and the next two AutoImport;
        /// anything that binds these by name needs each spelling exactly.
        /// </summary>
        public bool AutoImmportClient { get; set; }
        public bool AutoImmportSupplier { get; set; }
        public bool AutoImmportProduct { get; set; }
        public bool AutoImmportTrabajador { get; set; }
        public bool AutoImportSupplierProduct { get; set; }
        public bool AutoImportTrabajadorProduct { get; set; }
        public bool VisualizarInmediatamente { get; set; }
        public bool ForceAnalysis { get; set; }
        public bool TryMonth { get; set; }
        public int IntervalDays { get; set; } = 1;
        public int PartDay1 { get; set; } = 1;
        public int PartDay2 { get; set; } = 1;
        /// <summary>"Fecha de Timbrado" or "Fecha de Facturación".</summary>
        public string TipoFecha { get; set; }
        public string DownloadZipPath { get; set; }
        public string ImportErrorPath { get; set; }
        /// <summary>
        /// The escaped backslash leaves a single backslash in the value, giving Importacion
        /// xml\FacturasEmitidas.
        /// </summary>
        public string FolderFacturasEmitidas { get; set; } = "Importacion xml\\FacturasEmitidas";
        public string FolderFacturasRecibidas { get; set; } = "Importacion xml\\FacturasRecibidas";
        public string FolderRetencionesEmitidas { get; set; } = "Importacion xml\\RetencionesEmitidas";
        public string FolderRetencionesRecibidas { get; set; } = "Importacion xml\\RetencionesRecibidas";
        public TipoRespaldo TypeBackupZip { get; set; }
        public TipoDescarga descargaAutomatica { get; set; }
        public bool EstadoDeCuentaCombustible { get; set; }
        public string IDProyEspirit { get; set; }
        public bool ImportarEspirit { get; set; }
        public string ExportNameFormat { get; set; }
        public string FormatOutputName { get; set; }
        public bool MostrarImpuestos { get; set; }
        public bool MostrarImpuestosDet { get; set; }
        public bool MostrarImpuestosSum { get; set; }
        public int TipoMigracion { get; set; }
    }
}
