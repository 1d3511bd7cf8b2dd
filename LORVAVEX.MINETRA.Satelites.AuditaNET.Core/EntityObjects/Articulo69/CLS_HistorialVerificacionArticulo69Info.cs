/*
 * Summarizes one verification run. It holds when the run happened, how many items were checked and
 * found, counts and amounts split by suppliers and by clients, overall totals, and an article
 * label, message and action. Values map to columns through the nested constants, with Id read from
 * NUM_DOC.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Articulo69
{
    public class CLS_HistorialVerificacionArticulo69Info
    {
        public class FielNames
        {
            public const string Id = "NUM_DOC";
            public const string FechaVerificacion = "FechaVerificacion";
            /// <summary>
            /// The constant text TotalVericacion matches the property name exactly, so both must
            /// change together if the column is renamed.
            /// </summary>
            public const string TotalVericacion = "TotalVericacion";
            public const string CantidadEncontrados = "CantidadEncontrados";
            public const string CantidadRFCProveedores = "CantidadRFCProveedores";
            public const string TotalComprobantesProveedores = "TotalComprobantesProveedores";
            public const string MontoTotalProveedores = "MontoTotalProveedores";
            public const string CantidadRFCClientes = "CantidadRFCClientes";
            public const string TotalComprobantesClientes = "TotalComprobantesClientes";
            public const string MontoTotalClientes = "MontoTotalClientes";
            public const string TotalComprobantes = "TotalComprobantes";
            public const string MontoTotalFacturas = "MontoTotalFacturas";
            public const string Articulo = "Articulo";
            public const string Message = "Message";
            public const string Accion = "Accion";
        }
        public int Id { get; set; }
        public DateTime FechaVerificacion { get; set; }
        public int TotalVericacion { get; set; }
        public int CantidadEncontrados { get; set; }
        public int CantidadRFCProveedores { get; set; }
        public int TotalComprobantesProveedores { get; set; }
        /// <summary>
        /// Counts are int while amounts are double, so summed amounts carry binary floating-point
        /// rounding. For example, 0.1 + 0.2 yields 0.30000000000000004 rather than 0.3.
        /// </summary>
        public double MontoTotalProveedores { get; set; }
        public int CantidadRFCClientes { get; set; }
        public int TotalComprobantesClientes { get; set; }
        public double MontoTotalClientes { get; set; }
        public int TotalComprobantes { get; set; }
        public double MontoTotalFacturas { get; set; }
        public string Articulo { get; set; }
        public string Message { get; set; }
        public string Accion { get; set; }
    }
}
