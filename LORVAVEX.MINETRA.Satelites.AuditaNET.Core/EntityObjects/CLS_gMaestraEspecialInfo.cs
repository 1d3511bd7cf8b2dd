/*
 * Holds one master document record as plain get/set properties, mostly over private backing
 * stores, and pairs it with two name maps that tie each property to its column. DataBaseFieldName
 * gives the names as constants, and FieldNames gives them as virtual properties a subclass can
 * override. Both stop at Observaciones5, so Observaciones6 to 10, ExtraNumerico1 to 10 and
 * SeConvirtioMXN have no column name in either. OrigenDatos lists three accepted Origen texts and
 * checks a value against them, and three enums close the file. No member validates or converts
 * data; the class only stores what callers set.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>
    /// Unset members keep their type defaults: DateTime members read DateTime.MinValue, numbers 0,
    /// bools false and strings null. A caller cannot tell an unset date from one really set to
    /// MinValue.
    /// </summary>
    public class CLS_gMaestraEspecialInfo
    {
        private int m_ID;
        private DateTime m_FechaPago;
        private DateTime m_FechaFacturacion;
        private string m_PeriodicidadPago;
        private string m_TipoNomina;
        private bool m_IsValid;
        private bool m_Cancelado;
        private string m_AcuseCancelado;
        private string m_Moneda;
        private string m_informacion;
        private int m_Año;
        private string m_Mes;
        private int m_AgrupacionId;
        private string m_TipoComprobante;
        private DateTime m_FechaTimbrado;
        private string m_Origen;
        /// <summary>
        /// uuid is kept as a string with no format check.
        /// </summary>
        private string m_uuid;
        private string m_Serie;
        private string m_Folio;
        private string m_RFCEmisor;
        private string m_RFCReceptor;
        private string m_RazonSocialEmisor;
        private string m_RazonSocialReceptor;
        /// <summary>
        /// Amounts are double except MontoPago, which is decimal. Converting between the two can
        /// change low-order digits, so keep each member's type when reading or writing its column.
        /// </summary>
        private double m_Subtotal;
        private double m_Descuento;
        private double m_Iva;
        private double m_Total;
        /// <summary>
        /// XML holds the document text as a string and maps to the Xml column; IdPDF is a separate
        /// int.
        /// </summary>
        private string m_XML;
        private int m_IdPDF;
        /// <summary>
        /// TipoDeCambio is a double that reads 0 when unset. Nothing here ties it to Moneda or
        /// SeConvirtioMXN.
        /// </summary>
        private double m_TipoDeCambio;
        private string m_ClaveNomina;
        private bool m_CanceladoContabilizado;
        private double m_ISHPorcentaje;
        private double m_ISHImporte;
        /// <summary>
        /// FechaIniSAT and FechaUltSAT are strings rather than DateTime, so their format is
        /// whatever the caller stores.
        /// </summary>
        private string m_EstatusSAT;
        private string m_FechaIniSAT;
        private string m_FechaUltSAT;
        private bool m_Addenda;
        private decimal m_MontoPago;
        private DateTime m_FechaCancelacion;
        private DateTime m_FechaCambioEstatus;
        #region ENUMERACIONES
        #region ORIGEN DATOS
        /// <summary>
        /// The three constants hold the Origen texts Clientes, Proveedores and Recibos de Nómina,
        /// and Exist accepts exactly these in any letter case.
        /// </summary>
        public class OrigenDatos
        {
            public const string Facturak = "Clientes";
            public const string ValidaNET = "Proveedores";
            public const string ReciboNET = "Recibos de Nómina";
            /// <summary>
            /// Upper-cases the input with the current culture and matches it against upper-case
            /// copies of the three constants. For proveedores it returns true; for Proveedor it
            /// returns false. A null Origen throws NullReferenceException. The switch does not read
            /// the constants, so adding a constant needs a matching case here.
            /// </summary>
            public static bool Exist(string Origen)
            {
                switch (Origen.ToUpper())
                {
                    case "CLIENTES": return true;
                    case "RECIBOS DE NÓMINA": return true;
                    case "PROVEEDORES": return true;
                    default: return false;
                };
            }
        }
        #endregion

        #endregion

        #region PROPIEDADES
        /// <summary>
        /// Properties in this region are plain pass-throughs with no checks. Setters store null,
        /// empty and out-of-range values unchanged.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public DateTime FechaPago
        {
            get { return m_FechaPago; }
            set { m_FechaPago = value; }
        }
        public DateTime FechaFacturacion
        {
            get { return m_FechaFacturacion; }
            set { m_FechaFacturacion = value; }
        }
        public string PeriodicidadPago
        {
            get { return m_PeriodicidadPago; }
            set { m_PeriodicidadPago = value; }
        }
        public string TipoNomina
        {
            get { return m_TipoNomina; }
            set { m_TipoNomina = value; }
        }
        public bool IsValid
        {
            get { return m_IsValid; }
            set { m_IsValid = value; }
        }
        public bool Cancelado
        {
            get { return m_Cancelado; }
            set { m_Cancelado = value; }
        }
        public string AcuseCancelado
        {
            get { return m_AcuseCancelado; }
            set { m_AcuseCancelado = value; }
        }
        public string Moneda
        {
            get { return m_Moneda; }
            set { m_Moneda = value; }
        }
        public string Informacion
        {
            get { return m_informacion; }
            set { m_informacion = value; }
        }
        /// <summary>
        /// Año is an int, while Mes is a string holding whatever form the caller sets.
        /// </summary>
        public int Año
        {
            get { return m_Año; }
            set { m_Año = value; }
        }
        public string Mes
        {
            get { return m_Mes; }
            set { m_Mes = value; }
        }
        public int AgrupacionId
        {
            get { return m_AgrupacionId; }
            set { m_AgrupacionId = value; }
        }
        public string TipoComprobante
        {
            get { return m_TipoComprobante; }
            set { m_TipoComprobante = value; }
        }
        public DateTime FechaTimbrado
        {
            get { return m_FechaTimbrado; }
            set { m_FechaTimbrado = value; }
        }
        public string Origen
        {
            get { return m_Origen; }
            set { m_Origen = value; }
        }
        public string uuid
        {
            get { return m_uuid; }
            set { m_uuid = value; }
        }
        public string Serie
        {
            get { return m_Serie; }
            set { m_Serie = value; }
        }
        public string Folio
        {
            get { return m_Folio; }
            set { m_Folio = value; }
        }
        public string RFCEmisor
        {
            get { return m_RFCEmisor; }
            set { m_RFCEmisor = value; }
        }
        public string RFCReceptor
        {
            get { return m_RFCReceptor; }
            set { m_RFCReceptor = value; }
        }
        public string RazonSocialEmisor
        {
            get { return m_RazonSocialEmisor; }
            set { m_RazonSocialEmisor = value; }
        }
        public string RazonSocialReceptor
        {
            get { return m_RazonSocialReceptor; }
            set { m_RazonSocialReceptor = value; }
        }
        /// <summary>
        /// Nothing here ties Total to Subtotal, Descuento and Iva; each value is stored as set.
        /// </summary>
        public double Subtotal
        {
            get { return m_Subtotal; }
            set { m_Subtotal = value; }
        }
        public double Descuento
        {
            get { return m_Descuento; }
            set { m_Descuento = value; }
        }
        public double Iva
        {
            get { return m_Iva; }
            set { m_Iva = value; }
        }
        public double Total
        {
            get { return m_Total; }
            set { m_Total = value; }
        }
        public string XML
        {
            get { return m_XML; }
            set { m_XML = value; }
        }
        public int IdPDF
        {
            get { return m_IdPDF; }
            set { m_IdPDF = value; }
        }
        public double TipoDeCambio
        {
            get { return m_TipoDeCambio; }
            set { m_TipoDeCambio = value; }
        }
        public string ClaveNomina
        {
            get { return m_ClaveNomina; }
            set { m_ClaveNomina = value; }
        }
        /// <summary>
        /// PolizaGenerada and FechaGeneracionPoliza are auto-properties, unlike their neighbours,
        /// but they map to columns of the same names.
        /// </summary>
        public bool PolizaGenerada { get; set; }
        public DateTime FechaGeneracionPoliza { get; set; }
        public bool CanceladoContabilizado
        {
            get { return m_CanceladoContabilizado; }
            set { m_CanceladoContabilizado = value; }
        }
        public double ISHPorcentaje
        {
            get { return m_ISHPorcentaje; }
            set { m_ISHPorcentaje = value; }
        }
        public double ISHImporte
        {
            get { return m_ISHImporte; }
            set { m_ISHImporte = value; }
        }
        /// <summary>
        /// Sucursal is an int mapped to the Sucursal column.
        /// </summary>
        public int Sucursal { get; set; }
        /// <summary>
        /// The private m_ members from here to m_MetodoDePago are auto-properties, not fields. They
        /// serve as the backing store for the public properties that follow, and for callers they
        /// behave the same as fields.
        /// </summary>
        string m_VersionCFDI { get; set; }
        /// <summary>
        /// VersionCFDI and Version have separate stores but name the same Version column in
        /// FieldNames.
        /// </summary>
        public string VersionCFDI
        {
            get { return m_VersionCFDI; }
            set { m_VersionCFDI = value; }
        }
        string m_Version { get; set; }
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }
        string m_FormaDePago { get; set; }
        public string FormaDePago
        {
            get { return m_FormaDePago; }
            set { m_FormaDePago = value; }
        }
        string m_MetodoDePago { get; set; }
        public string MetodoDePago
        {
            get { return m_MetodoDePago; }
            set { m_MetodoDePago = value; }
        }
        public string EstatusSAT
        {
            get { return m_EstatusSAT; }
            set { m_EstatusSAT = value; }
        }
        public string FechaIniSAT
        {
            get { return m_FechaIniSAT; }
            set { m_FechaIniSAT = value; }
        }
        public string FechaUltSAT
        {
            get { return m_FechaUltSAT; }
            set { m_FechaUltSAT = value; }
        }
        public bool Addenda
        {
            get { return m_Addenda; }
            set { m_Addenda = value; }
        }
        public decimal MontoPago
        {
            get { return m_MontoPago; }
            set { m_MontoPago = value; }
        }
        /// <summary>
        /// Cancelado, AcuseCancelado, CanceladoContabilizado and FechaCancelacion are independent:
        /// setting one does not update the others.
        /// </summary>
        public DateTime FechaCancelacion
        {
            get { return m_FechaCancelacion; }
            set { m_FechaCancelacion = value; }
        }
        public DateTime FechaCambioEstatus
        {
            get { return m_FechaCambioEstatus; }
            set { m_FechaCambioEstatus = value; }
        }
        /// <summary>
        /// LugarExpedicion is an auto-property mapped to a column of the same name.
        /// </summary>
        public string LugarExpedicion { get; set; }
        /// <summary>
        /// SeConvirtioMXN has no entry in DataBaseFieldName or FieldNames.
        /// </summary>
        private bool m_SeConvirtioMXN;
        public bool SeConvirtioMXN
        {
            get { return m_SeConvirtioMXN; }
            set { m_SeConvirtioMXN = value; }
        }
        /// <summary>
        /// DeduccionImporteSAT is a double and is mapped in both name classes.
        /// </summary>
        public double DeduccionImporteSAT { get; set; }
        /// <summary>
        /// Observaciones1 to 5 have column names in both maps; 6 to 10 have none.
        /// </summary>
        public string Observaciones1 { get; set; }
        public string Observaciones2 { get; set; }
        public string Observaciones3 { get; set; }
        public string Observaciones4 { get; set; }
        public string Observaciones5 { get; set; }
        public string Observaciones6 { get; set; }
        public string Observaciones7 { get; set; }
        public string Observaciones8 { get; set; }
        public string Observaciones9 { get; set; }
        public string Observaciones10 { get; set; }
        /// <summary>
        /// The ExtraNumerico properties are typed as string; nothing here parses them, and neither
        /// name class lists them.
        /// </summary>
        public string ExtraNumerico1 { get; set; }
        public string ExtraNumerico2 { get; set; }
        public string ExtraNumerico3 { get; set; }
        public string ExtraNumerico4 { get; set; }
        public string ExtraNumerico5 { get; set; }
        public string ExtraNumerico6 { get; set; }
        public string ExtraNumerico7 { get; set; }
        public string ExtraNumerico8 { get; set; }
        public string ExtraNumerico9 { get; set; }
        public string ExtraNumerico10 { get; set; }
        #endregion

        #region ESTRUCTURAS BASE DE DATOS
        // * Nombre de los Campos en la BaseDatos
        public class DataBaseFieldName
        {
            /// <summary>
            /// Constant column names, usable where C# needs compile-time values such as switch
            /// labels and attribute arguments. Id is spelled Num_Doc, the same as FieldNames.ID.
            /// </summary>
            public const string Id = "Num_Doc";
            public const string IdPDF = "IdPDF";
            public const string AgrupacionId = "AgrupacionId";
            /// <summary>
            /// Keys that differ from their property names: Año is Anio, TipoDeCambio is TipoCambio,
            /// XML is Xml and FechaUltSAT is FechaActualizacionSAT.
            /// </summary>
            public const string Año = "Anio";
            public const string Mes = "Mes";
            public const string Cancelado = "Cancelado";
            public const string FechaTimbrado = "FechaTimbrado";
            public const string FechaFacturacion = "FechaFacturacion";
            public const string Origen = "Origen";
            public const string uuid = "UUID";
            public const string Serie = "Serie";
            public const string Folio = "Folio";
            public const string RFCEmisor = "RFCEmisor";
            public const string RFCReceptor = "RFCReceptor";
            public const string RazonSocialEmisor = "RazonSocialEmisor";
            public const string RazonSocialReceptor = "RazonSocialReceptor";
            public const string Subtotal = "Subtotal";
            public const string Iva = "Iva";
            public const string Total = "Total";
            public const string XML = "Xml";
            public const string TipoComprobante = "TipoComprobante";
            public const string Moneda = "Moneda";
            public const string TipoDeCambio = "TipoCambio";
            public const string Informacion = "Informacion";
            public const string IsValid = "IsValid";
            public const string ClaveNomina = "ClaveNomina";
            public const string TipoNomina = "TipoNomina";
            public const string PeriodicidadPago = "PeriodicidadPago";
            public const string FechaPago = "FechaPago";
            public const string PolizaGenerada = "PolizaGenerada";
            public const string FechaGeneracionPoliza = "FechaGeneracionPoliza";
            public const string CanceladoContabilizado = "CanceladoContabilizado";
            public const string AcuseCancelado = "AcuseCancelado";
            public const string Descuento = "Descuento";
            public const string ISHPorcentaje = "ISHPorcentaje";
            public const string ISHImporte = "ISHImporte";
            public const string Sucursal = "Sucursal";
            public const string Version = "Version";
            public const string FormaDePago = "FormaDePago";
            public const string MetodoDePago = "MetodoDePago";
            public const string EstatusSAT = "EstatusSAT";
            public const string FechaIniSAT = "FechaIniSAT";
            /// <summary>
            /// FechaUltSAT does not follow its property name; keep this value and
            /// FieldNames.FechaUltSAT equal.
            /// </summary>
            public const string FechaUltSAT = "FechaActualizacionSAT";
            public const string Addenda = "Addenda";
            public const string MontoPago = "MontoPago";
            public const string FechaCancelacion = "FechaCancelacion";
            public const string FechaCambioEstatus = "FechaCambioEstatus";
            public const string LugarExpedicion = "LugarExpedicion";
            public const string DeduccionImporteSAT = "DeduccionImporteSAT";
            public const string Observaciones1 = "Observaciones1";
            public const string Observaciones2 = "Observaciones2";
            public const string Observaciones3 = "Observaciones3";
            public const string Observaciones4 = "Observaciones4";
            public const string Observaciones5 = "Observaciones5";
        }
        // * Descripción de los Campos en la Tabla de la pantalla
        public class FieldNames
        {
            /// <summary>
            /// The same mapping as virtual read-only properties, so a derived class can rename a
            /// column and callers holding a FieldNames reference get the override. Values for
            /// shared entries must stay equal to DataBaseFieldName. The key is named ID here, where
            /// the constant class uses Id.
            /// </summary>
            public virtual string ID { get { return "Num_Doc"; } }
            public virtual string EstatusSAT { get { return "EstatusSAT"; } }
            public virtual string FechaIniSAT { get { return "FechaIniSAT"; } }
            /// <summary>
            /// Returns FechaActualizacionSAT, matching the constant.
            /// </summary>
            public virtual string FechaUltSAT { get { return "FechaActualizacionSAT"; } }
            private string m_EstatusSAT;
            private string m_FechaIniSAT;
            private string m_FechaUltSAT;


            public virtual string FechaPago { get { return "FechaPago"; } }
            public virtual string FechaFacturacion { get { return "FechaFacturacion"; } }
            private DateTime m_FechaPago;
            public virtual string PeriodicidadPago { get { return "PeriodicidadPago"; } }
            public virtual string TipoNomina { get { return "TipoNomina"; } }
            public virtual string IsValid { get { return "IsValid"; } }
            public virtual string Cancelado { get { return "Cancelado"; } }
            public virtual string AcuseCancelado { get { return "AcuseCancelado"; } }
            public virtual string Moneda { get { return "Moneda"; } }

            public virtual string Informacion { get { return "Informacion"; } }
            private string m_informacion;
            public virtual string Año { get { return "Anio"; } }
            public virtual string Mes { get { return "Mes"; } }
            public virtual string AgrupacionId { get { return "AgrupacionId"; } }
            public virtual string TipoComprobante { get { return "TipoComprobante"; } }
            public virtual string FechaTimbrado { get { return "FechaTimbrado"; } }
            public virtual string Origen { get { return "Origen"; } }
            public virtual string uuid { get { return "UUID"; } }
            public virtual string Serie { get { return "Serie"; } }
            public virtual string Folio { get { return "Folio"; } }
            public virtual string RFCEmisor { get { return "RFCEmisor"; } }
            public virtual string RFCReceptor { get { return "RFCReceptor"; } }
            public virtual string RazonSocialEmisor { get { return "RazonSocialEmisor"; } }

            public virtual string RazonSocialReceptor { get { return "RazonSocialReceptor"; } }
            private string m_RazonSocialReceptor;
            public virtual string Subtotal { get { return "Subtotal"; } }
            public virtual string Descuento { get { return "Descuento"; } }
            public virtual string Iva { get { return "Iva"; } }
            public virtual string Total { get { return "Total"; } }
            public virtual string XML { get { return "Xml"; } }
            public virtual string IdPDF { get { return "IdPDF"; } }
            public virtual string TipoDeCambio { get { return "TipoCambio"; } }
            private double m_TipoDeCambio;
            public virtual string ClaveNomina { get { return "ClaveNomina"; } }
            public virtual string PolizaGenerada { get { return "PolizaGenerada"; } }
            public virtual string FechaGeneracionPoliza { get { return "FechaGeneracionPoliza"; } }
            public virtual string CanceladoContabilizado { get { return "CanceladoContabilizado"; } }
            private bool m_CanceladoContabilizado;
            public virtual string ISHPorcentaje { get { return "ISHPorcentaje"; } }
            public virtual string ISHImporte { get { return "ISHImporte"; } }
            public virtual string Sucursal { get { return "Sucursal"; } }
            /// <summary>
            /// VersionCFDI and Version both return Version, so they identify one column.
            /// </summary>
            public virtual string VersionCFDI { get { return "Version"; } }
            public virtual string Version { get { return "Version"; } }
            public virtual string FormaDePago { get { return "FormaDePago"; } }
            public virtual string MetodoDePago { get { return "MetodoDePago"; } }
            public virtual string MontoPago { get { return "MontoPago"; } }
            public virtual string FechaCancelacion { get { return "FechaCancelacion"; } }
            public virtual string FechaCambioEstatus { get { return "FechaCambioEstatus"; } }
            public virtual string LugarExpedicion { get { return "LugarExpedicion"; } }
            private string m_LugarExpedicion;
            public virtual string DeduccionImporteSAT { get { return "DeduccionImporteSAT"; } }
            public virtual string Observaciones1 { get { return "Observaciones1"; } }
            private string m_Observaciones1;
            public virtual string Observaciones2 { get { return "Observaciones2"; } }
            private string m_Observaciones2;
            public virtual string Observaciones3 { get { return "Observaciones3"; } }
            private string m_Observaciones3;
            public virtual string Observaciones4 { get { return "Observaciones4"; } }
            private string m_Observaciones4;
            public virtual string Observaciones5 { get { return "Observaciones5"; } }
            private string m_Observaciones5;

        }

        #endregion

        #region FenreVik

        #region FUNCIONES
        /// <summary>
        /// Explicit values 0 to 2 keep each member's number fixed if members are reordered or
        /// added, and casting to int gives those numbers.
        /// </summary>
        public enum FuncionesFenreVik
        {
            UFN_GENERAR_REPORTE_PROVEEDOR = 0,
            UFN_GENERAR_REPORTE_ACREEDOR = 1,
            UFN_GENERAR_REPORTE = 2
        }
        #endregion

        #region TIPOS DE COMPROBANTES PROCESO ALTERNO
        /// <summary>
        /// Same explicit numbering, 0 to 2. A value of one enum converts to the other only by a
        /// cast through int, which pairs members by number.
        /// </summary>
        public enum TipoComprobanteFenreVik
        {
            PROVEEDOR = 0,
            ACREEDOR = 1,
            CLIENTE = 2
        }
        #endregion

        #region PAQUETES SOCKET
        /// <summary>
        /// No explicit values: FACTELECI_AUDITANET_CFDI is 0 and PRVD_AUDITANET_CFDI is 1, so
        /// inserting a member ahead of them shifts their numbers.
        /// </summary>
        public enum PaquetesFenreVik
        {
            FACTELECI_AUDITANET_CFDI,
            PRVD_AUDITANET_CFDI
        }
        #endregion

        #endregion
    }
}
