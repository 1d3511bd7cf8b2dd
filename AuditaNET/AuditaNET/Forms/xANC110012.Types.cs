using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using VeldeTix.EntityObjects;

namespace AuditaNET.Forms
{
    public partial class xANC110012
    {
        /// <summary>The satellite whose books the screen shows (the value names its grid layouts).</summary>
        public enum SatelliteType { AuditaNET, Guardata }

        /// <summary>An origin (Clientes, Proveedores, Recibos de Nómina) and whether it was already read for the month.</summary>
        public struct OrigenStruct
        {
            public string Nombre;
            public bool Consultado;
        }

        /// <summary>What differs between the satellites: names, options and the business classes of their books (the SAT ones derive from Guardata's).</summary>
        public class GeneralSettings
        {
            public string SatelliteName { get; set; }
            public string IdEspirit { get; set; }
            public string OutputNameFormat { get; set; }
            public bool ImportEspirit { get; set; }
            public string ReportNamegComprobante { get; set; }
            public string ReportNamegRecibos { get; set; }
            public bool ShowTaxes { get; set; }
            public bool ShowTaxesDetail { get; set; }
            public bool ShowTaxesSum { get; set; }
            public int TipoMigracion { get; set; }
            public CLS_gMaestraInfo.FieldNames FieldsMaestra { get; set; }
            public CLS_GruposComprobantesBAL GruposBAL { get; set; }
            public CLS_GruposNombresBAL GruposNombresBAL { get; set; }
            public CLS_gMaestraBAL m_gMaestraBAL { get; set; }
            public CLS_AgrupacionesBAL AgrupacionesBAL { get; set; }
            public CLS_gComprobanteBAL ComprobanteBAL { get; set; }
            public CLS_ReciboBAL ReciboBAL { get; set; }
        }
    }
}
