/*
 * Groups configuration text: seventeen list entries, two catalog URLs, three filesystem paths and
 * one email address. Every member is a plain string, and unlike its sibling entity classes there
 * are no column-name constants.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69
{
    public class CLS_ConfigListasNegrasInfo
    {
        public string Listado69 { get; set; }
        public string Listado69B { get; set; }
        public string Cancelados { get; set; }
        public string CondonadosMultas { get; set; }
        public string CondonadosConcursoMercantil { get; set; }
        public string CondonadosRecargos { get; set; }
        public string CondonadosDecreto { get; set; }
        public string RetornoInversiones { get; set; }
        public string Exigibles { get; set; }
        public string Firmes { get; set; }
        public string NoLocalizados { get; set; }
        public string Sentencias { get; set; }
        public string Eliminados { get; set; }
        public string Definitivos { get; set; }
        public string Desvirtuados { get; set; }
        public string Presuntos { get; set; }
        public string SentenciasFavorables { get; set; }
        public string URLCatalogo69 { get; set; }
        public string URLCatalogo69B { get; set; }
        /// <summary>
        /// The three paths are plain strings, so separator and trailing-slash handling is left to
        /// the code that combines them.
        /// </summary>
        public string HistorialPath { get; set; }
        public string DescargasPath { get; set; }
        public string TemporalPath { get; set; }
        public string EmailArticulo69 { get; set; }
    }
}
