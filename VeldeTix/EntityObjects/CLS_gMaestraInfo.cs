/*
 * Holds one document record as plain mutable state and pairs its properties with name strings.
 * Each private field is read and written only through a matching public property that does no
 * validation, conversion or recomputation, so the object holds exactly what its setters were
 * given. Nested DataBaseFieldName keeps those names as compile-time constants. FieldNames hands
 * the same strings out through virtual getters, so a subclass can return other names without
 * touching the constants. OrigenDatos checks an origin string against its three constant values
 * regardless of case, and three enums list fixed choices whose numeric values follow declaration
 * order.
 */
using System;

namespace VeldeTix.EntityObjects
{
    /// <summary>
    /// Encapsula todas las propiedades de una venta
    /// </summary>

    public class CLS_gMaestraInfo
    {

        #region Propiedades Generales
        /// <summary>
        /// Backing store for ID, which is 0 until assigned. DataBaseFieldName.Id pairs it with
        /// Num_Doc, one of the few general names that does not end in SAT.
        /// </summary>
        private int m_ID;
        /// <summary>
        /// Every DateTime field here starts at DateTime.MinValue, because struct fields are
        /// zero-initialized. A date that was never set can only be recognized by comparing it
        /// against that value, since no field is nullable.
        /// </summary>
        private DateTime m_FechaPago;
        private DateTime m_FechaFacturacion;
        /// <summary>
        /// PeriodicidadPago and TipoNomina are free text. Nothing in this class limits them to a
        /// set of allowed values, so any string, including null, is kept as given.
        /// </summary>
        private string m_PeriodicidadPago;
        private string m_TipoNomina;
        /// <summary>
        /// This bool and the others below start false, so a fresh instance reads as not valid, not
        /// cancelled, not accounted for and without addenda until each flag is set.
        /// </summary>
        private bool m_IsValid;
        /// <summary>
        /// Cancelado is independent of m_CanceladoContabilizado, m_AcuseCancelado and
        /// m_FechaCancelacion. Setting it to true leaves FechaCancelacion at DateTime.MinValue and
        /// AcuseCancelado at null until those are assigned too.
        /// </summary>
        private bool m_Cancelado;
        private string m_AcuseCancelado;
        /// <summary>
        /// Moneda is plain text and is not tied to m_TipoDeCambio or m_SeConvirtioMXN. Changing it
        /// converts no amount.
        /// </summary>
        private string m_Moneda;
        private string m_informacion;
        /// <summary>
        /// Año is an int while Mes is a string, so a month comparison is a text comparison unless
        /// the caller converts Mes first.
        /// </summary>
        private int m_Año;
        private string m_Mes;
        private int m_AgrupacionId;
        private string m_TipoComprobante;
        private DateTime m_FechaTimbrado;
        /// <summary>
        /// Any string, including null, is stored here. OrigenDatos.Exist can test a value, but no
        /// setter in this class calls it.
        /// </summary>
        private string m_Origen;

        /// <summary>
        /// Kept as text with no format check. DataBaseFieldName maps it to UUIDSAT, which is a
        /// different name from the bare UUID used for UUID_ECCombustible.
        /// </summary>
        private string m_uuid;
        private string m_Serie;
        private string m_Folio;
        private string m_RFCEmisor;
        private string m_RFCReceptor;
        private string m_RazonSocialEmisor;
        private string m_RazonSocialReceptor;
        /// <summary>
        /// Subtotal, Descuento, Iva and Total are separate doubles with no link between them.
        /// Setting Subtotal to 100 and Iva to 16 leaves Total at 0 until it is assigned, because
        /// nothing here adds them up or subtracts the discount.
        /// </summary>
        private double m_Subtotal;
        private double m_Descuento;
        private double m_Iva;
        private double m_Total;
        /// <summary>
        /// Holds the full XML text as one string. Nothing in this class parses it or keeps it in
        /// step with the separate uuid, Serie, Folio or amount fields.
        /// </summary>
        private string m_XML;

        /// <summary>
        /// IdPDF is 0 until set. It is an int, and no lookup happens here.
        /// </summary>
        private int m_IdPDF;
        /// <summary>
        /// Stays 0 unless assigned. No property in this class multiplies by it, so the MXM and MXN
        /// amounts below are stored values, not values derived from it.
        /// </summary>
        private double m_TipoDeCambio;
        private string m_ClaveNomina;
        private bool m_CanceladoContabilizado;
        /// <summary>
        /// Percentage and amount are stored independently. With ISHPorcentaje 3 and Subtotal 1000,
        /// ISHImporte still reads 0 until it is set, because no 30 is computed here.
        /// </summary>
        private double m_ISHPorcentaje;
        private double m_ISHImporte;
        /// <summary>
        /// FechaIniSAT and FechaUltSAT are strings, unlike the DateTime fields above. They carry
        /// whatever date text was assigned, and nothing parses it.
        /// </summary>
        private string m_EstatusSAT;
        private string m_FechaIniSAT;
        private string m_FechaUltSAT;
        private bool m_Addenda;
        /// <summary>
        /// MontoPago is the only decimal amount among double amounts. Combining it with Total or
        /// Subtotal needs an explicit cast, since C# has no implicit conversion between decimal and
        /// double.
        /// </summary>
        private decimal m_MontoPago;
        private DateTime m_FechaCancelacion;
        private DateTime m_FechaCambioEstatus;

        // Propiedades Laterales...
        private bool m_SeConvirtioMXN;
        #endregion

        #region Propiedades SAT - Complemento Comercio Exterior 4.0

        /// <summary>
        /// cantidad is an int, so it cannot hold a fractional quantity such as 1.5, while
        /// valorUnitario and Importe are doubles.
        /// </summary>
        private int m_cantidad;
        private double m_valorUnitario;
        /// <summary>
        /// Importe is not derived from the two fields above. With cantidad 3 and valorUnitario 2.5
        /// it still reads 0 until assigned, and this class never produces 7.5.
        /// </summary>
        private double m_Importe;
        /// <summary>
        /// Each tax rate and its amount are stored separately. A rate of 0.16 on a base of 100 does
        /// not fill TrasladoImporte with 16, and no relation between rate, base and amount is
        /// checked.
        /// </summary>
        private double m_TrasladoTasaoCuota;
        private double m_TrasladoImporte;
        private double m_IvaTraslado;
        private double m_IEPSTraslado;
        /// <summary>
        /// The withholding base, rate and amount follow the same rule as the transfer fields: three
        /// independent doubles with no computation between them.
        /// </summary>
        private double m_RetencionBase;
        private double m_RetencionTasaoCuota;
        private double m_RetencionImporte;
        

        #region Propiedades SAT - Complemento Comercio Exterior 4.0

        /// <summary>
        /// These _Mon_Doc amounts are kept apart from m_Subtotal, m_Descuento, m_Iva and m_Total.
        /// Setting one group leaves the other unchanged.
        /// </summary>
        private double m_SubTotal_Mon_Doc;
        private double m_Descuento_Mon_Doc;
        private double m_Iva_Mon_Doc;
        private double m_Total_Mon_Doc;
        /// <summary>
        /// TotalMovimiento and TotalMovimientoMXM are two stored values. Neither is computed from
        /// the other through m_TipoDeCambio.
        /// </summary>
        private double m_TotalMovimiento;
        private double m_TotalMovimientoMXM;
        private double m_DeduccionImporteSAT;
        #endregion

        #region Propiedades Nueva estructura - Validacioón Expirimental
        /// <summary>
        /// This block is made of auto-properties with no m_ field behind them. Each string is null
        /// until assigned, and each has a same-named constant in DataBaseFieldName.
        /// </summary>
        public string numOrden { get; set; }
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
        /// Despite the name, every ExtraNumerico value is a string. Nothing here parses it, so a
        /// value like 12.5 stays text, and an empty or non-numeric string is accepted.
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
        /// <summary>
        /// Concept-level text values stored as given. Their names in DataBaseFieldName are the bare
        /// property names, without the SAT suffix.
        /// </summary>
        public string ClaveProdServ { get; set; }
        public string noIdentificacion { get; set; }
        public string Descripcion { get; set; }
        public string unidad { get; set; }
        public string ClaveUnidad { get; set; }
        #endregion

        #region

        // Campos para "Concepto de Pago - Estado de cuenta de combustible"
        private string m_UUID_ECCombustible {get;set;}
        /// <summary>
        /// The private member behind this property is itself an auto-property rather than a field.
        /// Reading and writing through this wrapper behaves the same as a plain field would.
        /// </summary>
        public string UUID_ECCombustible
        {
            get { return m_UUID_ECCombustible; }
            set { m_UUID_ECCombustible = value; }
        }

        /// <summary>
        /// Same pattern as m_UUID_ECCombustible: a private auto-property used only as the backing
        /// store for the public property that follows.
        /// </summary>
        private string m_TipoOperacion_ECCombustible { get; set; }
        public string TipoOperacion_ECCombustible
        {
            get { return m_TipoOperacion_ECCombustible; }
            set { m_TipoOperacion_ECCombustible = value; }
        }

        /// <summary>
        /// Stored as a string, so an account number keeps any leading zeros or separators exactly
        /// as given.
        /// </summary>
        private string m_NumeroDeCuenta_ECCombustible;
        public string NumeroDeCuenta_ECCombustible
        {
            get { return m_NumeroDeCuenta_ECCombustible; }
            set { m_NumeroDeCuenta_ECCombustible = value; }
        }

        /// <summary>
        /// SubTotal_ECCombustible and Total_ECCombustible are separate from Subtotal and Total.
        /// Their names in DataBaseFieldName are the bare SubTotal and Total, not SubtotalSAT and
        /// TotalSAT.
        /// </summary>
        private double m_SubTotal_ECCombustible;
        public double SubTotal_ECCombustible
        {
            get { return m_SubTotal_ECCombustible; }
            set { m_SubTotal_ECCombustible = value; }
        }

        private double m_Total_ECCombustible;
        public double Total_ECCombustible
        {
            get { return m_Total_ECCombustible; }
            set { m_Total_ECCombustible = value; }
        }

        /// <summary>
        /// Unlike the fields around it, TipoOperacion_Divisas has no counterpart in
        /// DataBaseFieldName or FieldNames.
        /// </summary>
        private string m_TipoOperacion_Divisas;
        public string TipoOperacion_Divisas
        {
            get { return m_TipoOperacion_Divisas; }
            set { m_TipoOperacion_Divisas = value; }
        }

        /// <summary>
        /// The ORIGINAL and MXM withholding values are separate stores. Setting RET_ISR_ORIGINAL
        /// does not fill RET_ISR_MXM, since no exchange rate is applied here.
        /// </summary>
        private double m_RET_ISR_ORIGINAL;
        public double RET_ISR_ORIGINAL
        {
            get { return m_RET_ISR_ORIGINAL; }
            set { m_RET_ISR_ORIGINAL = value; }
        }

        private double m_RET_IVA_MXM;
        public double RET_IVA_MXM
        {
            get { return m_RET_IVA_MXM; }
            set { m_RET_IVA_MXM = value; }
        }

        private double m_RET_ISR_MXM;
        public double RET_ISR_MXM
        {
            get { return m_RET_ISR_MXM; }
            set { m_RET_ISR_MXM = value; }
        }

        private double m_RET_IVA_ORIGINAL;
        public double RET_IVA_ORIGINAL
        {
            get { return m_RET_IVA_ORIGINAL; }
            set { m_RET_IVA_ORIGINAL = value; }
        }

        /// <summary>
        /// RET_IEPS_MXM has no ORIGINAL partner property, unlike the ISR and IVA pairs.
        /// </summary>
        private double m_RET_IEPS_MXM;
        public double RET_IEPS_MXM
        {
            get { return m_RET_IEPS_MXM; }
            set { m_RET_IEPS_MXM = value; }
        }


        // Estado de Cuenta Combustible
        private double m_Descuento_MXN;
        /// <summary>
        /// Kept apart from Descuento and Descuento_Mon_Doc. All three discount values can differ,
        /// and none is derived from another.
        /// </summary>
        public double Descuento_MXN
        {
            get { return m_Descuento_MXN; }
            set { m_Descuento_MXN = value; }
        }

        #endregion



        #endregion

        #region Propiedades Generales
        /// <summary>
        /// Plain pass-through property. Reading it before any assignment returns 0.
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

        /// <summary>
        /// Only stores the flag. Setting it runs no check over the other properties, so it means
        /// whatever the caller decided.
        /// </summary>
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
        /// The year is an int. A value of 0 means it was never assigned, because no default year is
        /// supplied.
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

        /// <summary>
        /// Lower-case name kept as written. DataBaseFieldName and FieldNames use the same
        /// lower-case uuid identifier for its name.
        /// </summary>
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
        /// <summary>
        /// Getter and setter pass the value straight through. Total is never recomputed from
        /// Subtotal, Descuento or Iva when those change.
        /// </summary>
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
        /// <summary>
        /// The rate is only stored. A value of 0 here does not stop anything from reading the MXM
        /// fields, which hold their own assigned values.
        /// </summary>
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
        /// PolizaGenerada and FechaGeneracionPoliza are independent auto-properties. Setting the
        /// flag to true does not stamp a date, which stays DateTime.MinValue until set.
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
        /// Sucursal is an int auto-property with no backing m_ field. It is 0 until set.
        /// </summary>
        public int Sucursal { get; set; }

        
            /// <summary>
            /// VersionCFDI and Version are two separate stores. FieldNames.VersionCFDI returns
            /// DataBaseFieldName.Version, VersionSAT, and FieldNames has no Version getter, so that
            /// name is reached through VersionCFDI.
            /// </summary>
            private string m_VersionCFDI { get; set; }
            public string VersionCFDI
            {
                get { return m_VersionCFDI; }
                set { m_VersionCFDI = value; }
            }

            /// <summary>
            /// Same private auto-property backing pattern as m_VersionCFDI. Its value is
            /// independent of VersionCFDI.
            /// </summary>
            private string m_Version{ get; set; }
            public string Version
            {
                get { return m_Version; }
                set { m_Version = value; }
            }

            /// <summary>
            /// FormaDePago and MetodoDePago are free text with no list of allowed codes enforced
            /// here.
            /// </summary>
            private string m_FormaDePago { get; set; }
            public string FormaDePago
            {
                get { return m_FormaDePago; }
                set { m_FormaDePago = value; }
            }

            private string m_MetodoDePago { get; set; }
            public string MetodoDePago
            {
                get { return m_MetodoDePago; }
                set { m_MetodoDePago = value; }
            }



            // Propiedades SAT - Complemento Comercio Exterior 4.0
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
            /// <summary>
            /// Stored bool. DataBaseFieldName has AddendaSAT for it, but FieldNames has no matching
            /// getter.
            /// </summary>
            public bool Addenda
            {
                get { return m_Addenda; }
                set { m_Addenda = value; }
            }
            /// <summary>
            /// Returned and stored as decimal with no rounding applied by this class.
            /// </summary>
            public decimal MontoPago
            {
                get { return m_MontoPago; }
                set { m_MontoPago = value; }
            }
            /// <summary>
            /// Stays DateTime.MinValue for a record that was never given a cancellation date, even
            /// when Cancelado is true.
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
            /// Auto-property with no backing m_ field. It is null until assigned and maps to
            /// LugarExpedicionSAT.
            /// </summary>
            public string LugarExpedicion
            {
                get;
                set;
            }
       
        /// <summary>
        /// Only a stored flag. Setting it to true converts no amount, changes neither Moneda nor
        /// TipoDeCambio, and has no name in DataBaseFieldName.
        /// </summary>
        public bool SeConvirtioMXN
        {
            get { return m_SeConvirtioMXN; }
            set { m_SeConvirtioMXN = value; }
        }
        #endregion

        #region Propiedades SAT - Complemento Comercio Exterior 4.0
        /// <summary>
        /// The property name is lower case, while the constant and the FieldNames getter for it are
        /// spelled Cantidad.
        /// </summary>
        public int cantidad
        {
            get { return m_cantidad; }
            set { m_cantidad = value; }
        }

        public double valorUnitario
        {
            get { return m_valorUnitario; }
            set { m_valorUnitario = value; }
        }

        /// <summary>
        /// Pass-through only. Importe does not follow cantidad or valorUnitario when either of them
        /// changes.
        /// </summary>
        public double Importe
        {
            get { return m_Importe; }
            set { m_Importe = value; }
        }
        public double TrasladoTasaoCuota
        {
            get { return m_TrasladoTasaoCuota; }
            set { m_TrasladoTasaoCuota = value; }
        }

        public double TrasladoImporte
        {
            get { return m_TrasladoImporte; }
            set { m_TrasladoImporte = value; }
        }

        public double IvaTraslado
        {
            get { return m_IvaTraslado; }
            set { m_IvaTraslado = value; }
        }

        public double IEPSTraslado
        {
            get { return m_IEPSTraslado; }
            set { m_IEPSTraslado = value; }
        }

        public double RetencionBase
        {
            get { return m_RetencionBase; }
            set { m_RetencionBase = value; }
        }

        public double RetencionTasaoCuota
        {
            get { return m_RetencionTasaoCuota; }
            set { m_RetencionTasaoCuota = value; }
        }

        public double RetencionImporte
        {
            get { return m_RetencionImporte; }
            set { m_RetencionImporte = value; }
        }

        #endregion

        #region Propiedades SAT - Complemento Comercio Exterior 4.0

        /// <summary>
        /// These amounts are separate from Subtotal, Descuento, Iva and Total, and their names in
        /// DataBaseFieldName are the bare property names.
        /// </summary>
        public double SubTotal_Mon_Doc
        {
            get { return m_SubTotal_Mon_Doc; }
            set { m_SubTotal_Mon_Doc = value; }
        }

        public double Descuento_Mon_Doc
        {
            get { return m_Descuento_Mon_Doc; }
            set { m_Descuento_Mon_Doc = value; }
        }

        public double Iva_Mon_Doc
        {
            get { return m_Iva_Mon_Doc; }
            set { m_Iva_Mon_Doc = value; }
        }

        public double Total_Mon_Doc
        {
            get { return m_Total_Mon_Doc; }
            set { m_Total_Mon_Doc = value; }
        }

        /// <summary>
        /// Pass-through. TotalMovimiento and TotalMovimientoMXM are not kept in step with each
        /// other.
        /// </summary>
        public double TotalMovimiento
        {
            get { return m_TotalMovimiento; }
            set { m_TotalMovimiento = value; }
        }

        public double TotalMovimientoMXM
        {
            get { return m_TotalMovimientoMXM; }
            set { m_TotalMovimientoMXM = value; }
        }

        /// <summary>
        /// The property and field are named DeduccionImporteSAT, and the constant adds a second
        /// suffix, giving DeduccionImporteSATSAT.
        /// </summary>
        public double DeduccionImporteSAT
        {
            get { return m_DeduccionImporteSAT; }
            set { m_DeduccionImporteSAT = value; }
        }
        #endregion
        #region Classes


        /// <summary>
        /// Groups the three accepted origin values as constants together with a static check
        /// against them. It holds no instance state.
        /// </summary>
        public class OrigenDatos
        {
            /// <summary>
            /// These are const, so their values are copied into any code that references them when
            /// that code is compiled. Changing one requires rebuilding that code too.
            /// </summary>
            public const string Facturak = "Clientes";
            public const string ValidaNET = "Proveedores";
            public const string ReciboNET = "Recibos de Nómina";

            /// <summary>
            /// Returns true only when the argument equals one of the three constant values,
            /// ignoring case. It compares against the values, not the constant names, so passing
            /// Facturak returns false while passing Clientes returns true.
            /// </summary>
            public static bool Exist(string Origen)
            {
                // The argument must not be null: ToUpper is called on it directly, so null throws
                // NullReferenceException instead of returning false. Both sides are upper-cased
                // with the current culture, so the comparison stays consistent within one run.
                string origen = Origen.ToUpper();
                // Worked cases: clientes becomes CLIENTES and matches; recibos de nómina becomes
                // RECIBOS DE NÓMINA and matches ReciboNET; Recibos de Nomina without the accent
                // returns false; Clientes with a trailing space returns false, because nothing is
                // trimmed.
                if (origen == Facturak.ToUpper() || origen == ReciboNET.ToUpper() || origen == ValidaNET.ToUpper())
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Maps each property to a name string through same-named constants. Most general names are
        /// the property name plus SAT, while the concept, bank, combustible and withholding names
        /// are bare. Match these strings exactly, since none is derived by rule.
        /// </summary>
        public class DataBaseFieldName
        {
            /// <summary>
            /// ID maps to Num_Doc, not to an IdSAT-style name, so code that builds names by adding
            /// SAT to a property name would miss it.
            /// </summary>
            public const string Id = "Num_Doc";
            public const string IdPDF = "IdPDFSAT";
            public const string AgrupacionId = "AgrupacionIdSAT";
            public const string Año = "AnioSAT";
            public const string Mes = "MesSAT";
            public const string Cancelado = "CanceladoSAT";
            public const string FechaTimbrado = "FechaTimbradoSAT";
            public const string FechaFacturacion = "FechaFacturacionSAT";
            public const string Origen = "OrigenSAT";
            public const string uuid = "UUIDSAT";
            public const string Serie = "SerieSAT";
            public const string Folio = "FolioSAT";
            public const string RFCEmisor = "RFCEmisorSAT";
            public const string RFCReceptor = "RFCReceptorSAT";
            public const string RazonSocialEmisor = "RazonSocialEmisorSAT";
            public const string RazonSocialReceptor = "RazonSocialReceptorSAT";
            public const string Subtotal = "SubtotalSAT";
            public const string Iva = "IvaSAT";
            public const string Total = "TotalSAT";
            public const string XML = "XmlSAT";
            public const string TipoComprobante = "TipoComprobanteSAT";
            public const string Moneda = "MonedaSAT";
            public const string TipoDeCambio = "TipoCambioSAT";
            public const string Informacion = "InformacionSAT";
            public const string IsValid = "IsValidSAT";
            public const string ClaveNomina = "ClaveNominaSAT";
            public const string TipoNomina = "TipoNominaSAT";
            public const string PeriodicidadPago = "PeriodicidadPagoSAT";
            public const string FechaPago = "FechaPagoSAT";
            /// <summary>
            /// PolizaGenerada and FechaGeneracionPoliza have names here even though they are
            /// auto-properties without m_ fields.
            /// </summary>
            public const string PolizaGenerada = "PolizaGeneradaSAT";
            public const string FechaGeneracionPoliza = "FechaGeneracionPolizaSAT";
            public const string CanceladoContabilizado = "CanceladoContabilizadoSAT";
            public const string AcuseCancelado = "AcuseCanceladoSAT";
            public const string Descuento = "DescuentoSAT";
            
            public const string ISHPorcentaje = "ISHPorcentajeSAT";
            public const string ISHImporte = "ISHImporteSAT";
            
            public const string Sucursal = "SucursalSAT";
            /// <summary>
            /// The constant is named Version, but FieldNames exposes it as VersionCFDI.
            /// </summary>
            public const string Version = "VersionSAT";

            // Nuevos Campos
            public const string FormaDePago = "FormaDePagoSAT";
            public const string MetodoDePago = "MetodoDePagoSAT";
            /// <summary>
            /// The SAT suffix is appended even to names that already end in SAT, which gives
            /// EstatusSATSAT and FechaIniSATSAT.
            /// </summary>
            public const string EstatusSAT = "EstatusSATSAT";
            public const string FechaIniSAT = "FechaIniSATSAT";
            /// <summary>
            /// Breaks the property-plus-SAT pattern: FechaUltSAT maps to FechaActualizacionSATSAT,
            /// so the string cannot be guessed from the property name.
            /// </summary>
            public const string FechaUltSAT = "FechaActualizacionSATSAT";
            /// <summary>
            /// FieldNames has no Addenda getter, so this name can only be reached through this
            /// constant and cannot be overridden in a subclass.
            /// </summary>
            public const string Addenda = "AddendaSAT";
            public const string MontoPago = "MontoPagoSAT";
            public const string FechaCancelacion = "FechaCancelacionSAT";
            public const string FechaCambioEstatus = "FechaCambioEstatusSAT";
            public const string LugarExpedicion = "LugarExpedicionSAT";
            public const string DeduccionImporteSAT = "DeduccionImporteSATSAT";


            /// <summary>
            /// numOrden and the Observaciones names carry the SAT suffix, while the ExtraNumerico
            /// and concept names below do not.
            /// </summary>
            public const string numOrden = "numOrdenSAT";
            public const string Observaciones1 = "Observaciones1SAT";
            public const string Observaciones2 = "Observaciones2SAT";
            public const string Observaciones3 = "Observaciones3SAT";
            public const string Observaciones4 = "Observaciones4SAT";
            public const string Observaciones5 = "Observaciones5SAT";
            public const string Observaciones6 = "Observaciones6SAT";
            public const string Observaciones7 = "Observaciones7SAT";
            public const string Observaciones8 = "Observaciones8SAT";
            public const string Observaciones9 = "Observaciones9SAT";
            public const string Observaciones10 = "Observaciones10SAT";
            /// <summary>
            /// Bare names equal to the property names, with no SAT suffix.
            /// </summary>
            public const string ExtraNumerico1 = "ExtraNumerico1";
            public const string ExtraNumerico2 = "ExtraNumerico2";
            public const string ExtraNumerico3 = "ExtraNumerico3";
            public const string ExtraNumerico4 = "ExtraNumerico4";
            public const string ExtraNumerico5 = "ExtraNumerico5";
            public const string ExtraNumerico6 = "ExtraNumerico6";
            public const string ExtraNumerico7 = "ExtraNumerico7";
            public const string ExtraNumerico8 = "ExtraNumerico8";
            public const string ExtraNumerico9 = "ExtraNumerico9";
            public const string ExtraNumerico10 = "ExtraNumerico10";
            public const string ClaveProdServ = "ClaveProdServ";
            public const string noIdentificacion = "noIdentificacion";
            public const string Descripcion = "Descripcion";
            /// <summary>
            /// Capitalized here, while the property is lower-case cantidad. A name-based lookup has
            /// to go through this constant rather than the property name.
            /// </summary>
            public const string Cantidad         = "Cantidad";
            public const string valorUnitario    = "valorUnitario";
            public const string Importe          = "Importe";
            public const string TrasladoTasaoCuota  = "TrasladoTasaoCuota";
            public const string TrasladoImporte     = "TrasladoImporte";
            public const string IvaTraslado         = "IvaTraslado";
            public const string IEPSTraslado        = "IEPSTraslado";
            public const string RetencionBase       = "RetencionBase";
            public const string RetencionTasaoCuota = "RetencionTasaoCuota";
            public const string RetencionImporte    = "RetencionImporte";
            public const string unidad              = "unidad";
            public const string ClaveUnidad         = "ClaveUnidad";

            // Campo de la estructura para Banco
            public const string SubTotal_Mon_Doc = "SubTotal_Mon_Doc";
            /// <summary>
            /// Bank-structure names are the bare property names, so renaming a property without
            /// this constant breaks that pairing.
            /// </summary>
            public const string Iva_Mon_Doc = "Iva_Mon_Doc";
            public const string Total_Mon_Doc = "Total_Mon_Doc";
            public const string Descuento_Mon_Doc = "Descuento_Mon_Doc";
            public const string TotalMovimiento = "TotalMovimiento";
            public const string TotalMovimientoMXM = "TotalMovimientoMXM";


            // Campos de Estado de Cuenta de Combustible
            public const string UUID_ECCombustible = "UUID";
            /// <summary>
            /// Like UUID above, these are bare words. UUID differs from UUIDSAT, and SubTotal and
            /// Total differ from SubtotalSAT and TotalSAT, so general and combustible values keep
            /// distinct names.
            /// </summary>
            public const string TipoOperacion_ECCombustible = "TipoOperacion";
            public const string NumeroDeCuenta_ECCombustible = "NumeroDeCuenta";
            public const string SubTotal_ECCombustible = "SubTotal";
            public const string Total_ECCombustible = "Total";
                

            /// <summary>
            /// Withholding names equal the property names. There are five, including RET_IEPS_MXM,
            /// which has no ORIGINAL partner.
            /// </summary>
            public const string RET_ISR_ORIGINAL = "RET_ISR_ORIGINAL";
            public const string RET_IVA_ORIGINAL = "RET_IVA_ORIGINAL";
            public const string RET_ISR_MXM = "RET_ISR_MXM";
            public const string RET_IVA_MXM = "RET_IVA_MXM";
            public const string RET_IEPS_MXM = "RET_IEPS_MXM";

            /// <summary>
            /// Descuento_MXN differs from DescuentoSAT and Descuento_Mon_Doc, so each of the three
            /// discounts has its own name.
            /// </summary>
            public const string Descuento_MXN = "Descuento_MXN";
        }

        /// <summary>
        /// Underlying values are 0, 1 and 2 in declaration order, so inserting or reordering
        /// members changes the number each name stands for.
        /// </summary>
        public enum FuncionesFenreVik
        {
            UFN_GENERAR_REPORTE_PROVEEDOR,
            UFN_GENERAR_REPORTE_ACREEDOR,
            UFN_GENERAR_REPORTE
        }

        /// <summary>
        /// Holds no state. Each virtual getter returns the matching DataBaseFieldName constant, so
        /// a derived class can override one to return another name while the constants stay fixed.
        /// Unlike the static constants, these getters need an instance to be read.
        /// </summary>
        public class FieldNames
        {
            /// <summary>
            /// Returns Num_Doc. An override here changes the ID name only for callers that go
            /// through a FieldNames instance, not for those reading DataBaseFieldName.Id directly.
            /// </summary>
            public virtual string ID
            {
                get { return DataBaseFieldName.Id; }
            }

            public virtual string EstatusSAT
            {
                get { return DataBaseFieldName.EstatusSAT; }
            }

            public virtual string FechaIniSAT
            {
                get { return DataBaseFieldName.FechaIniSAT; }
            }

            /// <summary>
            /// Returns FechaActualizacionSATSAT, not FechaUltSATSAT.
            /// </summary>
            public virtual string FechaUltSAT
            {
                get { return DataBaseFieldName.FechaUltSAT; }
            }

            public virtual string FechaPago
            {
                get { return DataBaseFieldName.FechaPago; }
            }
            public virtual string FechaFacturacion
            {
                get { return DataBaseFieldName.FechaFacturacion; }
            }
            public virtual string PeriodicidadPago
            {
                get { return DataBaseFieldName.PeriodicidadPago; }
            }
            public virtual string TipoNomina
            {
                get { return DataBaseFieldName.TipoNomina; }
            }
            public virtual string IsValid
            {
                get { return DataBaseFieldName.IsValid; }
            }


            /// <summary>
            /// Each getter returns the constant at the moment it is read. The constants are
            /// compile-time values, so the base result never changes between calls.
            /// </summary>
            public virtual string Cancelado 
            {
                get { return DataBaseFieldName.Cancelado; }
            }
            public virtual string AcuseCancelado
            {
                get { return DataBaseFieldName.AcuseCancelado; }
            }
            public virtual string Moneda
            {
                get { return DataBaseFieldName.Moneda; }
            }
            public virtual string Informacion
            {
                get { return DataBaseFieldName.Informacion; }
            }
            public virtual string Año
            {
                get { return DataBaseFieldName.Año; }
            }
            public virtual string Mes
            {
                get { return DataBaseFieldName.Mes; }
            }
            public virtual string AgrupacionId
            {
                get { return DataBaseFieldName.AgrupacionId; }
            }
            public virtual string TipoComprobante
            {
                get { return DataBaseFieldName.TipoComprobante; }
            }
            public virtual string FechaTimbrado
            {
                get { return DataBaseFieldName.FechaTimbrado; }
            }
            public virtual string Origen
            {
                get { return DataBaseFieldName.Origen; }
            }
            public virtual string uuid
            {
                get { return DataBaseFieldName.uuid; }
            }
            public virtual string Serie
            {
                get { return DataBaseFieldName.Serie; }
            }
            public virtual string Folio
            {
                get { return DataBaseFieldName.Folio; }
            }
            public virtual string RFCEmisor
            {
                get { return DataBaseFieldName.RFCEmisor; }
            }
            public virtual string RFCReceptor
            {
                get { return DataBaseFieldName.RFCReceptor; }
            }
            public virtual string RazonSocialEmisor
            {
                get { return DataBaseFieldName.RazonSocialEmisor; }
            }
            public virtual string RazonSocialReceptor
            {
                get { return DataBaseFieldName.RazonSocialReceptor; }
            }
            public virtual string Subtotal
            {
                get { return DataBaseFieldName.Subtotal; }
            }
            public virtual string Descuento
            {
                get { return DataBaseFieldName.Descuento; }
            }
            public virtual string Iva
            {
                get { return DataBaseFieldName.Iva; }
            }
            public virtual string Total
            {
                get { return DataBaseFieldName.Total; }
            }
            public virtual string XML
            {
                get { return DataBaseFieldName.XML; }
            }
            public virtual string IdPDF
            {
                get { return DataBaseFieldName.IdPDF; }
            }
            public virtual string TipoDeCambio
            {
                get { return DataBaseFieldName.TipoDeCambio; }
            }
            public virtual string ClaveNomina
            {
                get { return DataBaseFieldName.ClaveNomina; }
            }
            public virtual string PolizaGenerada
            {
                get { return DataBaseFieldName.PolizaGenerada; }
            }
            public virtual string FechaGeneracionPoliza
            {
                get { return DataBaseFieldName.FechaGeneracionPoliza; }
            }
            public virtual string CanceladoContabilizado
            {
                get { return DataBaseFieldName.CanceladoContabilizado; }
            }

            public virtual string ISHPorcentaje
            {
                get { return DataBaseFieldName.ISHPorcentaje; }
            }

            public virtual string ISHImporte
            {
                get { return DataBaseFieldName.ISHImporte; }
            }

            public virtual string Sucursal
            {
                get { return DataBaseFieldName.Sucursal; }
            }
            
            /// <summary>
            /// Returns DataBaseFieldName.Version, VersionSAT. There is no FieldNames.Version, so
            /// the name for both version properties comes from here.
            /// </summary>
            public virtual string VersionCFDI
            {
                get { return DataBaseFieldName.Version; }
            }
            public virtual string FormaDePago
            {
                get { return DataBaseFieldName.FormaDePago; }
            }

            public virtual string MetodoDePago
            {
                get { return DataBaseFieldName.MetodoDePago; }
            }


            public virtual string MontoPago
            {
                get { return DataBaseFieldName.MontoPago; }
            }

            public virtual string FechaCancelacion
            {
                get { return DataBaseFieldName.FechaCancelacion; }
            }

            public virtual string FechaCambioEstatus
            {
                get { return DataBaseFieldName.FechaCambioEstatus; }
            }

            public virtual string LugarExpedicion
            {
                get { return DataBaseFieldName.LugarExpedicion; }
            }

            /// <summary>
            /// Returns DeduccionImporteSATSAT, the doubly suffixed name.
            /// </summary>
            public virtual string DeduccionImporteSAT
            {
                get { return DataBaseFieldName.DeduccionImporteSAT; }
            }

            #region Propiedades Nueva estructura - Validacion Experimental
            /// <summary>
            /// The getters in this region return the same-named constants one for one, so the
            /// suffix rules of DataBaseFieldName carry over unchanged.
            /// </summary>
            public virtual string numOrden
            {
                get { return DataBaseFieldName.numOrden; }
            }
            public virtual string Observaciones1
            {
                get { return DataBaseFieldName.Observaciones1; }
            }
            public virtual string Observaciones2
            {
                get { return DataBaseFieldName.Observaciones2; }
            }
            public virtual string Observaciones3
            {
                get { return DataBaseFieldName.Observaciones3; }
            }
            public virtual string Observaciones4
            {
                get { return DataBaseFieldName.Observaciones4; }
            }
            public virtual string Observaciones5
            {
                get { return DataBaseFieldName.Observaciones5; }
            }
            public virtual string Observaciones6
            {
                get { return DataBaseFieldName.Observaciones6; }
            }
            public virtual string Observaciones7
            {
                get { return DataBaseFieldName.Observaciones7; }
            }
            public virtual string Observaciones8
            {
                get { return DataBaseFieldName.Observaciones8; }
            }
            public virtual string Observaciones9
            {
                get { return DataBaseFieldName.Observaciones9; }
            }
            public virtual string Observaciones10
            {
                get { return DataBaseFieldName.Observaciones10; }
            }

            public virtual string ExtraNumerico1
            {
                get { return DataBaseFieldName.ExtraNumerico1; }
            }
            public virtual string ExtraNumerico2
            {
                get { return DataBaseFieldName.ExtraNumerico2; }
            }
            public virtual string ExtraNumerico3
            {
                get { return DataBaseFieldName.ExtraNumerico3; }
            }
            public virtual string ExtraNumerico4
            {
                get { return DataBaseFieldName.ExtraNumerico4; }
            }
            public virtual string ExtraNumerico5
            {
                get { return DataBaseFieldName.ExtraNumerico5; }
            }
            public virtual string ExtraNumerico6
            {
                get { return DataBaseFieldName.ExtraNumerico6; }
            }
            public virtual string ExtraNumerico7
            {
                get { return DataBaseFieldName.ExtraNumerico7; }
            }
            public virtual string ExtraNumerico8
            {
                get { return DataBaseFieldName.ExtraNumerico8; }
            }
            public virtual string ExtraNumerico9
            {
                get { return DataBaseFieldName.ExtraNumerico9; }
            }
            public virtual string ExtraNumerico10
            {
                get { return DataBaseFieldName.ExtraNumerico10; }
            }
            public virtual string ClaveProdServ
            {
                get { return DataBaseFieldName.ClaveProdServ; }
            }
            public virtual string noIdentificacion
            {
                get { return DataBaseFieldName.noIdentificacion; }
            }
            public virtual string Descripcion
            {
                get { return DataBaseFieldName.Descripcion; }
            }
            /// <summary>
            /// Capitalized Cantidad, matching the constant rather than the lower-case property
            /// cantidad.
            /// </summary>
            public virtual string Cantidad
            {
                get { return DataBaseFieldName.Cantidad; }
            }
            public virtual string valorUnitario
            {
                get { return DataBaseFieldName.valorUnitario; }
            }
            public virtual string Importe
            {
                get { return DataBaseFieldName.Importe; }
            }
                /// <summary>
                /// These getters are only indented further; they are members of FieldNames like the
                /// ones above and return their constants the same way.
                /// </summary>
                public virtual string TrasladoTasaoCuota
                {
                    get { return DataBaseFieldName.TrasladoTasaoCuota; }
                }
                public virtual string TrasladoImporte
                {
                    get { return DataBaseFieldName.TrasladoImporte; }
                }
                public virtual string IvaTraslado
                {
                    get { return DataBaseFieldName.IvaTraslado; }
                }
                public virtual string IEPSTraslado
                {
                    get { return DataBaseFieldName.IEPSTraslado; }
                }
                public virtual string RetencionBase
                {
                    get { return DataBaseFieldName.RetencionBase; }
                }
                public virtual string RetencionTasaoCuota
                {
                    get { return DataBaseFieldName.RetencionTasaoCuota; }
                }
                public virtual string RetencionImporte
                {
                    get { return DataBaseFieldName.RetencionImporte; }
                }
                public virtual string unidad
                {
                    get { return DataBaseFieldName.unidad; }
                }
                public virtual string ClaveUnidad
                {
                    get { return DataBaseFieldName.ClaveUnidad; }
                }
            #endregion

            #region Propiedades SAT - Complemento Comercio Exterior 4.0
            /// <summary>
            /// Returns the bare bank-structure names, such as SubTotal_Mon_Doc, with no SAT suffix.
            /// </summary>
            public virtual string SubTotal_Mon_Doc
            { 
                get { return DataBaseFieldName.SubTotal_Mon_Doc; } 
            }

            public virtual string Iva_Mon_Doc
            { 
                get { return DataBaseFieldName.Iva_Mon_Doc; } 
            }
            
            public virtual string Total_Mon_Doc
            { 
                get { return DataBaseFieldName.Total_Mon_Doc; } 
            }

            public virtual string Descuento_Mon_Doc 
            { 
                get { return DataBaseFieldName.Descuento_Mon_Doc; } 
            }

            public virtual string TotalMovimiento
            { 
                get { return DataBaseFieldName.TotalMovimiento; }
            }

            public virtual string TotalMovimientoMXM
            { 
                get { return DataBaseFieldName.TotalMovimientoMXM; }
            }
            #endregion

            #region Propiedades Campos "Concepto de Pago - Estado de cuenta de combustible"
            /// <summary>
            /// Returns the bare UUID, which differs from what the uuid getter returns, UUIDSAT.
            /// </summary>
            public virtual string UUID_ECCombustible
            {
                get { return DataBaseFieldName.UUID_ECCombustible; }
            }

            public virtual string TipoOperacion_ECCombustible
            {
                get { return DataBaseFieldName.TipoOperacion_ECCombustible; }
            }

            public virtual string NumeroDeCuenta_ECCombustible
            {
                get { return DataBaseFieldName.NumeroDeCuenta_ECCombustible; }
            }

            /// <summary>
            /// Returns SubTotal, a different string from the SubtotalSAT returned by the Subtotal
            /// getter, because the spelling and suffix differ.
            /// </summary>
            public virtual string SubTotal_ECCombustible
            {
                get { return DataBaseFieldName.SubTotal_ECCombustible; }
            }

            public virtual string Total_ECCombustible
            {
                get { return DataBaseFieldName.Total_ECCombustible; }
            }
            #endregion

            #region propiedades Tipo Operacion de Cambio

            /// <summary>
            /// Returns the constant equal to the property name. The five withholding getters follow
            /// this same rule.
            /// </summary>
            public virtual string RET_ISR_ORIGINAL
            {
                get { return DataBaseFieldName.RET_ISR_ORIGINAL; }
            }

            public virtual string RET_IVA_ORIGINAL
            {
                get { return DataBaseFieldName.RET_IVA_ORIGINAL; }
            }

            public virtual string RET_ISR_MXM
            {
                get { return DataBaseFieldName.RET_ISR_MXM; }
            }

            public virtual string RET_IVA_MXM
            {
                get { return DataBaseFieldName.RET_IVA_MXM; }
            }

            public virtual string RET_IEPS_MXM
            {
                get { return DataBaseFieldName.RET_IEPS_MXM; }
            }
                
            #endregion

            #region Propiedades Estado de Cuanta de Combustible
            /// <summary>
            /// Returns Descuento_MXN, separate from the DescuentoSAT and Descuento_Mon_Doc names.
            /// </summary>
            public virtual string Descuento_MXN
            {
                get { return DataBaseFieldName.Descuento_MXN; }
            }
            #endregion

        }


        /// <summary>
        /// Two members with values 0 and 1 in declaration order. Reordering them swaps their
        /// numbers.
        /// </summary>
        public enum PaquetesFenreVik
        {
            FACTELECI_AUDITANET_CFDI,
            PRVD_AUDITANET_CFDI
        }

        /// <summary>
        /// Values 0, 1 and 2 follow declaration order. This class does not convert between this
        /// enum and the TipoComprobante string property.
        /// </summary>
        public enum TipoComprobanteFenreVik       
        {
            PROVEEDOR,
            ACREEDOR,
            CLIENTE
        }
        #endregion
    }
}
