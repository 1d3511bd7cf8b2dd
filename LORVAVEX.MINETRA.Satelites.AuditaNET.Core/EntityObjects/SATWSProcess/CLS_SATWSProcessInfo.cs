/*
 * Holds the records of a bulk-download exchange with the SAT: the request and its status, the
 * SAT's answer to a verification with its package ids, each downloaded package, and a daily count
 * per document type, followed by constant field names for two books. A request keeps the SAT's
 * text code and message beside its own status enum and description, while a verification keeps its
 * status as a plain int. Verification and download records carry the SAT request id as the string
 * IdSolicitud, whereas the daily count's IdSolicitud is an int.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess
{
    /// <summary>A bulk-download request to the SAT and its AuditaNET status (book SATWSSolicitud).</summary>
    public class CLS_SolicitudInfo
    {
        /// <summary>1 to 6 are the SAT's EstadoSolicitud values; the rest are AuditaNET's own steps.</summary>
        public enum Estatus
        {
            /// <summary>
            /// Nueva is 0, so a new request's EstatusAuditaNET is Nueva until set.
            /// </summary>
            Nueva = 0, Aceptada = 1, EnProceso = 2, Terminada = 3, Error = 4, Rechazada = 5, Vencida = 6,
            /// <summary>
            /// Every member has an explicit number, so reordering or inserting members does not
            /// change the value of the existing ones.
            /// </summary>
            Descargando = 7, Extrayendo = 8, Importando = 9, Descargada = 10, Descargado = 11, DescargaFallida = 12,
            ExtraccionFallida = 13, ImportacionFallida = 14, ImportacionCompleta = 15, Recuperando = 16, Recuperado = 17,
            RecuperacionFallida = 18, RecuperacionCompleta = 19, EsperaDescarga = 20, EsperaRecuperacion = 21, NoRespondida = 22
        }
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public DateTime FechaSolicitud { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public string RFCSolicitante { get; set; }
        public string RFCEmisor { get; set; }
        public string RFCReceptor { get; set; }
        public string TipoSolicitud { get; set; }
        public string IdSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        /// <summary>
        /// The description is a separate string; nothing here keeps it in step with the enum value.
        /// </summary>
        public Estatus EstatusAuditaNET { get; set; }
        public string DescEstatusAuditaNET { get; set; }
        /// <summary>Times the request has been verified with the SAT.</summary>
        public int NumVerificaciones { get; set; }
        public bool ImportClients { get; set; }
        public bool ImportSuppliers { get; set; }
        public bool ImportEmployes { get; set; }
        public bool ImportProducts { get; set; }
        public bool ImportSuplierProduct { get; set; }
        public bool ImportEmployesProduct { get; set; }
        public bool Overwrite { get; set; }
        public bool KeepFiles { get; set; }
        public bool VerReporte { get; set; }
    }

    /// <summary>Answer of the SAT to the verification of a request (book SATWSVerificacion).</summary>
    public class CLS_VerificacionInfo
    {
        public int Id { get; set; }
        public string IdSolicitud { get; set; }
        public string RFCSolicitante { get; set; }
        public string EstadoSolicitud { get; set; }
        public string CodigoEstadoSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        public int NumeroCFDIs { get; set; }
        /// <summary>Package ids joined with "|".</summary>
        public string IdsPaquete { get; set; }
        public List<CLS_PaqueteInfo> Paquetes { get; set; } = new List<CLS_PaqueteInfo>();
        /// <summary>
        /// A plain int rather than the request's enum; casting it to CLS_SolicitudInfo.Estatus
        /// gives the matching member, for example 3 gives Terminada.
        /// </summary>
        public int EstatusAuditaNET { get; set; }
    }

    public class CLS_PaqueteInfo
    {
        public string IdPaquete { get; set; }
    }

    /// <summary>A downloaded package (book SATWSDescarga).</summary>
    public class CLS_DescargaInfo
    {
        public int Id { get; set; }
        public string IdSolicitud { get; set; }
        public string IdPaquete { get; set; }
        public string RFCSolicitante { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        public string NombreZip { get; set; }
        public string RutaZip { get; set; }
    }

    /// <summary>Count of CFDI the SAT holds for one day and type (book SAT_CFDI_Diario).</summary>
    public class CLS_SatCfdiDiarioInfo
    {
        /// <summary>
        /// Emitidos and SinSolicitud are 0, so a new daily count is of issued documents with no
        /// request until set.
        /// </summary>
        public enum Tipo { Emitidos = 0, Recibidos = 1 }
        public enum TEstatus { SinSolicitud = 0, Solicitado = 1 }
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public Tipo TipoComprobante { get; set; }
        public int Cantidad { get; set; }
        public bool MasQuinientos { get; set; }
        public TEstatus Estatus { get; set; }
        public int IdSolicitud { get; set; }
        public bool Actualizado { get; set; }
    }

    /// <summary>Field names of the book SAT_CFDI_Diario.</summary>
    public static class SatCfdiDiario
    {
        /// <summary>
        /// Being const, these strings are copied into calling code at compile time, so code in
        /// other assemblies keeps the old names until it is rebuilt.
        /// </summary>
        public const string Fecha = "Fecha", TipoComprobante = "TipoComprobante", Cantidad = "Cantidad",
            MasQuinientos = "MasQuinientos", Estatus = "Estatus", IdSolicitud = "IdSolicitud";
    }

    /// <summary>Field names of the book SATWSVerificacion.</summary>
    public static class SATWSVerificacionBookFields
    {
        /// <summary>
        /// A const as well, so the same rebuild rule applies if this name changes.
        /// </summary>
        public const string IdSolicitud = "IdSolicitud";
    }
}
