namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static System.Drawing.Bitmap activar {
            get {
                object obj = ResourceManager.GetObject("activar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string aud_query_productosanual {
            get {
                return ResourceManager.GetString("aud_query_productosanual", resourceCulture);
            }
        }
        
        public static string Auditanet_ComprobanteConPagoLineal {
            get {
                return ResourceManager.GetString("Auditanet_ComprobanteConPagoLineal", resourceCulture);
            }
        }
        
        public static string AuditaNET_VentasTotales_021 {
            get {
                return ResourceManager.GetString("AuditaNET_VentasTotales_021", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap auditanetBackground {
            get {
                object obj = ResourceManager.GetObject("auditanetBackground", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap auditanetICON {
            get {
                object obj = ResourceManager.GetObject("auditanetICON", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static byte[] AuditanetRPT_00_01 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT_00_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT02 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT03 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT04 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT04", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT05 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT05", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT06 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT06", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT07 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT07", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT08 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT08", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT10 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT10", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_01 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_04 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_04", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_05 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_05", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_06 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_06", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_06Dalnolio {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_06Dalnolio", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_07 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_07", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] AuditanetRPT12_08 {
            get {
                object obj = ResourceManager.GetObject("AuditanetRPT12_08", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static System.Drawing.Bitmap Bitacora {
            get {
                object obj = ResourceManager.GetObject("Bitacora", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string BodyListasNegrasResumen {
            get {
                return ResourceManager.GetString("BodyListasNegrasResumen", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap browser {
            get {
                object obj = ResourceManager.GetObject("browser", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Cancelled {
            get {
                object obj = ResourceManager.GetObject("Cancelled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Chart {
            get {
                object obj = ResourceManager.GetObject("Chart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Cloud {
            get {
                object obj = ResourceManager.GetObject("Cloud", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Company_icon2 {
            get {
                object obj = ResourceManager.GetObject("Company_icon2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static byte[] Compras_producto_80_20 {
            get {
                object obj = ResourceManager.GetObject("Compras_producto_80_20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Producto_80_20_01 {
            get {
                object obj = ResourceManager.GetObject("Compras_Producto_80_20_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Producto_80_20_02 {
            get {
                object obj = ResourceManager.GetObject("Compras_Producto_80_20_02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Producto_80_20_03 {
            get {
                object obj = ResourceManager.GetObject("Compras_Producto_80_20_03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Producto_80_20_04 {
            get {
                object obj = ResourceManager.GetObject("Compras_Producto_80_20_04", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Proveedores_80_20 {
            get {
                object obj = ResourceManager.GetObject("Compras_Proveedores_80_20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Proveedores_80_20_01 {
            get {
                object obj = ResourceManager.GetObject("Compras_Proveedores_80_20_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Proveedores_80_20_02 {
            get {
                object obj = ResourceManager.GetObject("Compras_Proveedores_80_20_02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Proveedores_80_20_03 {
            get {
                object obj = ResourceManager.GetObject("Compras_Proveedores_80_20_03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Compras_Totales02 {
            get {
                object obj = ResourceManager.GetObject("Compras_Totales02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static System.Drawing.Bitmap Configuration_Wizard {
            get {
                object obj = ResourceManager.GetObject("Configuration_Wizard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap content_tree_icon {
            get {
                object obj = ResourceManager.GetObject("content_tree_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CuboProductos {
            get {
                return ResourceManager.GetString("CuboProductos", resourceCulture);
            }
        }
        
        public static string Dash_EmpresaVsSATAnual {
            get {
                return ResourceManager.GetString("Dash_EmpresaVsSATAnual", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Delete_37291 {
            get {
                object obj = ResourceManager.GetObject("Delete_37291", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap dineroelectronico_01 {
            get {
                object obj = ResourceManager.GetObject("dineroelectronico_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DownloadSmall {
            get {
                object obj = ResourceManager.GetObject("DownloadSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Drive_Cloud_icon {
            get {
                object obj = ResourceManager.GetObject("Drive_Cloud_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string eDash_CalculoDieselAnual {
            get {
                return ResourceManager.GetString("eDash_CalculoDieselAnual", resourceCulture);
            }
        }
        
        public static string Equivalencias {
            get {
                return ResourceManager.GetString("Equivalencias", resourceCulture);
            }
        }
        
        public static string EventRegisterName {
            get {
                return ResourceManager.GetString("EventRegisterName", resourceCulture);
            }
        }
        
        public static string EventSource {
            get {
                return ResourceManager.GetString("EventSource", resourceCulture);
            }
        }
        
        public static string fn_Articulo69_EstatusRFC {
            get {
                return ResourceManager.GetString("fn_Articulo69_EstatusRFC", resourceCulture);
            }
        }
        
        public static string Get_ReportePaper {
            get {
                return ResourceManager.GetString("Get_ReportePaper", resourceCulture);
            }
        }
        
        public static string Get_ReportePaper02 {
            get {
                return ResourceManager.GetString("Get_ReportePaper02", resourceCulture);
            }
        }
        
        public static string GetComprobante_Auditanet {
            get {
                return ResourceManager.GetString("GetComprobante_Auditanet", resourceCulture);
            }
        }
        
        public static string GetDeducciones_Auditanet {
            get {
                return ResourceManager.GetString("GetDeducciones_Auditanet", resourceCulture);
            }
        }
        
        public static string GetDeducciones_Guardata {
            get {
                return ResourceManager.GetString("GetDeducciones_Guardata", resourceCulture);
            }
        }
        
        public static string GetFacturasCliente {
            get {
                return ResourceManager.GetString("GetFacturasCliente", resourceCulture);
            }
        }
        
        public static string GetFacturasSupplier {
            get {
                return ResourceManager.GetString("GetFacturasSupplier", resourceCulture);
            }
        }
        
        public static string GetgMaestra_Auditanet {
            get {
                return ResourceManager.GetString("GetgMaestra_Auditanet", resourceCulture);
            }
        }
        
        public static string GetPercepciones_Auditanet {
            get {
                return ResourceManager.GetString("GetPercepciones_Auditanet", resourceCulture);
            }
        }
        
        public static string GetPercepciones_Guardata {
            get {
                return ResourceManager.GetString("GetPercepciones_Guardata", resourceCulture);
            }
        }
        
        public static string GetProductsClient {
            get {
                return ResourceManager.GetString("GetProductsClient", resourceCulture);
            }
        }
        
        public static string GetProductsSupplier {
            get {
                return ResourceManager.GetString("GetProductsSupplier", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Globe_Download_icon {
            get {
                object obj = ResourceManager.GetObject("Globe_Download_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Group {
            get {
                object obj = ResourceManager.GetObject("Group", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap HistoricalDownload {
            get {
                object obj = ResourceManager.GetObject("HistoricalDownload", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap if_application_get_35652 {
            get {
                object obj = ResourceManager.GetObject("if_application_get_35652", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ImportacionDescarga {
            get {
                object obj = ResourceManager.GetObject("ImportacionDescarga", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap mActionDeleteSelected {
            get {
                object obj = ResourceManager.GetObject("mActionDeleteSelected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string MonitorConfigFileName {
            get {
                return ResourceManager.GetString("MonitorConfigFileName", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap monitorSat {
            get {
                object obj = ResourceManager.GetObject("monitorSat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Multiempresa3 {
            get {
                object obj = ResourceManager.GetObject("Multiempresa3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Notificar {
            get {
                object obj = ResourceManager.GetObject("Notificar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OlapCube20150804171813 {
            get {
                return ResourceManager.GetString("OlapCube20150804171813", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Order {
            get {
                object obj = ResourceManager.GetObject("Order", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap pic_balance {
            get {
                object obj = ResourceManager.GetObject("pic_balance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ProcesarUUIDRelacionados {
            get {
                return ResourceManager.GetString("ProcesarUUIDRelacionados", resourceCulture);
            }
        }
        
        public static string ProgramDescription {
            get {
                return ResourceManager.GetString("ProgramDescription", resourceCulture);
            }
        }
        
        public static string ProgramName {
            get {
                return ResourceManager.GetString("ProgramName", resourceCulture);
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_10 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_10", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_3 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_4 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_4", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_5 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_5", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_6 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_6", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT_V12_8 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT_V12_8", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT02 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReciboAuditanetRPT06 {
            get {
                object obj = ResourceManager.GetObject("ReciboAuditanetRPT06", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReportComparativoClientes {
            get {
                object obj = ResourceManager.GetObject("ReportComparativoClientes", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] ReportComparativoSuppliers {
            get {
                object obj = ResourceManager.GetObject("ReportComparativoSuppliers", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string ReporteComparativo_Cliente_Proveedor {
            get {
                return ResourceManager.GetString("ReporteComparativo_Cliente_Proveedor", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Reports_icon {
            get {
                object obj = ResourceManager.GetObject("Reports_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string resume_products {
            get {
                return ResourceManager.GetString("resume_products", resourceCulture);
            }
        }
        
        public static byte[] ResumenIngresoVsEgreso01 {
            get {
                object obj = ResourceManager.GetObject("ResumenIngresoVsEgreso01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static System.Drawing.Bitmap RFCWarning {
            get {
                object obj = ResourceManager.GetObject("RFCWarning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string rpt_aud_DevolucionIVASAT {
            get {
                return ResourceManager.GetString("rpt_aud_DevolucionIVASAT", resourceCulture);
            }
        }
        
        public static byte[] rpt_aud_products01_0_2 {
            get {
                object obj = ResourceManager.GetObject("rpt_aud_products01_0_2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper01 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper02 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper03 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper04 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper04", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper05 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper05", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper06 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper06", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper07 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper07", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper08 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper08", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper09 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper09", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper10 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper10", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper11 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper11", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper12 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper12", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper13 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper13", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] RPT_Paper14 {
            get {
                object obj = ResourceManager.GetObject("RPT_Paper14", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string RPT_USP_GetDeduccionesAuditaNET {
            get {
                return ResourceManager.GetString("RPT_USP_GetDeduccionesAuditaNET", resourceCulture);
            }
        }
        
        public static string RPT_USP_GetPercepcionesAuditaNET {
            get {
                return ResourceManager.GetString("RPT_USP_GetPercepcionesAuditaNET", resourceCulture);
            }
        }
        
        public static string RPT_USP_GetReciboNomina {
            get {
                return ResourceManager.GetString("RPT_USP_GetReciboNomina", resourceCulture);
            }
        }
        
        public static string scr_AuditaNet_ResumenMensual {
            get {
                return ResourceManager.GetString("scr_AuditaNet_ResumenMensual", resourceCulture);
            }
        }
        
        public static string scr_AuditaNET_ResumenMensualCancelados {
            get {
                return ResourceManager.GetString("scr_AuditaNET_ResumenMensualCancelados", resourceCulture);
            }
        }
        
        public static string scr_Auditar {
            get {
                return ResourceManager.GetString("scr_Auditar", resourceCulture);
            }
        }
        
        public static string scr_Auditar_FenreVik {
            get {
                return ResourceManager.GetString("scr_Auditar_FenreVik", resourceCulture);
            }
        }
        
        public static string scr_Auditar2 {
            get {
                return ResourceManager.GetString("scr_Auditar2", resourceCulture);
            }
        }
        
        public static string scr_Auditar3 {
            get {
                return ResourceManager.GetString("scr_Auditar3", resourceCulture);
            }
        }
        
        public static string scr_Auditar4 {
            get {
                return ResourceManager.GetString("scr_Auditar4", resourceCulture);
            }
        }
        
        public static string scr_AuditarConImpuestos {
            get {
                return ResourceManager.GetString("scr_AuditarConImpuestos", resourceCulture);
            }
        }
        
        public static string scr_AuditarNomina {
            get {
                return ResourceManager.GetString("scr_AuditarNomina", resourceCulture);
            }
        }
        
        public static string scr_ComprobantesDetalladoSAT {
            get {
                return ResourceManager.GetString("scr_ComprobantesDetalladoSAT", resourceCulture);
            }
        }
        
        public static string scr_CorreccionDuplicadosDocRel {
            get {
                return ResourceManager.GetString("scr_CorreccionDuplicadosDocRel", resourceCulture);
            }
        }
        
        public static string scr_CorreccionPagosId {
            get {
                return ResourceManager.GetString("scr_CorreccionPagosId", resourceCulture);
            }
        }
        
        public static string scr_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS {
            get {
                return ResourceManager.GetString("scr_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS", resourceCulture);
            }
        }
        
        public static string scr_FacturasDuplicadas {
            get {
                return ResourceManager.GetString("scr_FacturasDuplicadas", resourceCulture);
            }
        }
        
        public static string scr_GetComprasProducto_100 {
            get {
                return ResourceManager.GetString("scr_GetComprasProducto_100", resourceCulture);
            }
        }
        
        public static string scr_GetComprasProveedor_100 {
            get {
                return ResourceManager.GetString("scr_GetComprasProveedor_100", resourceCulture);
            }
        }
        
        public static string scr_GetVentasCliente_100 {
            get {
                return ResourceManager.GetString("scr_GetVentasCliente_100", resourceCulture);
            }
        }
        
        public static string scr_GetVentasProducto_100 {
            get {
                return ResourceManager.GetString("scr_GetVentasProducto_100", resourceCulture);
            }
        }
        
        public static string scr_HistorialdeSolicitudesXUsuario {
            get {
                return ResourceManager.GetString("scr_HistorialdeSolicitudesXUsuario", resourceCulture);
            }
        }
        
        public static string scr_NominasImportadas {
            get {
                return ResourceManager.GetString("scr_NominasImportadas", resourceCulture);
            }
        }
        
        public static string scr_NominasImportadasSAT {
            get {
                return ResourceManager.GetString("scr_NominasImportadasSAT", resourceCulture);
            }
        }
        
        public static string scr_PAGOSERP_CONCILIACION {
            get {
                return ResourceManager.GetString("scr_PAGOSERP_CONCILIACION", resourceCulture);
            }
        }
        
        public static string scr_PAGOSERP_ESTATUSRFC {
            get {
                return ResourceManager.GetString("scr_PAGOSERP_ESTATUSRFC", resourceCulture);
            }
        }
        
        public static string scr_PAGOSERP_NOEMITIDOS {
            get {
                return ResourceManager.GetString("scr_PAGOSERP_NOEMITIDOS", resourceCulture);
            }
        }
        
        public static string scr_PermisosProyectos {
            get {
                return ResourceManager.GetString("scr_PermisosProyectos", resourceCulture);
            }
        }
        
        public static string scr_RecibosdeNmina {
            get {
                return ResourceManager.GetString("scr_RecibosdeNmina", resourceCulture);
            }
        }
        
        public static string scr_RecibosdeNominaDetallado {
            get {
                return ResourceManager.GetString("scr_RecibosdeNominaDetallado", resourceCulture);
            }
        }
        
        public static string scr_RecibosDuplicados {
            get {
                return ResourceManager.GetString("scr_RecibosDuplicados", resourceCulture);
            }
        }
        
        public static string scr_ReporteFacturasDetallado {
            get {
                return ResourceManager.GetString("scr_ReporteFacturasDetallado", resourceCulture);
            }
        }
        
        public static string scr_ReporteFacturasResumen {
            get {
                return ResourceManager.GetString("scr_ReporteFacturasResumen", resourceCulture);
            }
        }
        
        public static string scr_ReporteNomina3 {
            get {
                return ResourceManager.GetString("scr_ReporteNomina3", resourceCulture);
            }
        }
        
        public static string scr_ReportePagosDetallado {
            get {
                return ResourceManager.GetString("scr_ReportePagosDetallado", resourceCulture);
            }
        }
        
        public static string scr_ResumenAnual {
            get {
                return ResourceManager.GetString("scr_ResumenAnual", resourceCulture);
            }
        }
        
        public static string scr_ResumenAnualPagos {
            get {
                return ResourceManager.GetString("scr_ResumenAnualPagos", resourceCulture);
            }
        }
        
        public static string scr_ResumenAnualPagos2 {
            get {
                return ResourceManager.GetString("scr_ResumenAnualPagos2", resourceCulture);
            }
        }
        
        public static string script_CreateTablesLN {
            get {
                return ResourceManager.GetString("script_CreateTablesLN", resourceCulture);
            }
        }
        
        public static string script_gMaestraSAT_NUM_DOCs {
            get {
                return ResourceManager.GetString("script_gMaestraSAT_NUM_DOCs", resourceCulture);
            }
        }
        
        public static string script_SATProcessTABLES {
            get {
                return ResourceManager.GetString("script_SATProcessTABLES", resourceCulture);
            }
        }
        
        public static string SP_AUD_GETIMPUESTOSXCOMPROBANTE {
            get {
                return ResourceManager.GetString("SP_AUD_GETIMPUESTOSXCOMPROBANTE", resourceCulture);
            }
        }
        
        public static string sp_aud_productosanual {
            get {
                return ResourceManager.GetString("sp_aud_productosanual", resourceCulture);
            }
        }
        
        public static string sp_AuditaNet_ComplementosPagoSAT {
            get {
                return ResourceManager.GetString("sp_AuditaNet_ComplementosPagoSAT", resourceCulture);
            }
        }
        
        public static string sp_AuditaNet_ComprobantesSAT {
            get {
                return ResourceManager.GetString("sp_AuditaNet_ComprobantesSAT", resourceCulture);
            }
        }
        
        public static string SP_BulkInsertToTables {
            get {
                return ResourceManager.GetString("SP_BulkInsertToTables", resourceCulture);
            }
        }
        
        public static string SP_Ccompras_Por_Proveedor {
            get {
                return ResourceManager.GetString("SP_Ccompras_Por_Proveedor", resourceCulture);
            }
        }
        
        public static string sp_Compras_por_Producto {
            get {
                return ResourceManager.GetString("sp_Compras_por_Producto", resourceCulture);
            }
        }
        
        public static string SP_Compras_Totales {
            get {
                return ResourceManager.GetString("SP_Compras_Totales", resourceCulture);
            }
        }
        
        public static string SP_EMPRESAVSSATANUAL_TODOS {
            get {
                return ResourceManager.GetString("SP_EMPRESAVSSATANUAL_TODOS", resourceCulture);
            }
        }
        
        public static string SP_get_Company_Info {
            get {
                return ResourceManager.GetString("SP_get_Company_Info", resourceCulture);
            }
        }
        
        public static string SP_GetQRCode {
            get {
                return ResourceManager.GetString("SP_GetQRCode", resourceCulture);
            }
        }
        
        public static string sp_PAGOSERP_CONCILIAR {
            get {
                return ResourceManager.GetString("sp_PAGOSERP_CONCILIAR", resourceCulture);
            }
        }
        
        public static string SP_REPORT_EGRESOS_EVVETRA {
            get {
                return ResourceManager.GetString("SP_REPORT_EGRESOS_EVVETRA", resourceCulture);
            }
        }
        
        public static string SP_RPT_AuditaNET_Comprobantes {
            get {
                return ResourceManager.GetString("SP_RPT_AuditaNET_Comprobantes", resourceCulture);
            }
        }
        
        public static string SP_RPT_PAGOSAUDITANET {
            get {
                return ResourceManager.GetString("SP_RPT_PAGOSAUDITANET", resourceCulture);
            }
        }
        
        public static string SP_RPT_PAGOSRECIBIDOSEXCEL_AUDITANET {
            get {
                return ResourceManager.GetString("SP_RPT_PAGOSRECIBIDOSEXCEL_AUDITANET", resourceCulture);
            }
        }
        
        public static string SP_Ventas_Por_Cliente {
            get {
                return ResourceManager.GetString("SP_Ventas_Por_Cliente", resourceCulture);
            }
        }
        
        public static string sp_Ventas_por_Producto {
            get {
                return ResourceManager.GetString("sp_Ventas_por_Producto", resourceCulture);
            }
        }
        
        public static string src_ReporteAuditaNETProyectos {
            get {
                return ResourceManager.GetString("src_ReporteAuditaNETProyectos", resourceCulture);
            }
        }
        
        public static string src_ReporteCancelacionesProyectos {
            get {
                return ResourceManager.GetString("src_ReporteCancelacionesProyectos", resourceCulture);
            }
        }
        
        public static string src_ReporteGeneralProyectos {
            get {
                return ResourceManager.GetString("src_ReporteGeneralProyectos", resourceCulture);
            }
        }
        
        public static string src_ReporteGuardataProyectos {
            get {
                return ResourceManager.GetString("src_ReporteGuardataProyectos", resourceCulture);
            }
        }
        
        public static string src_ReportePagosClientesProyectos {
            get {
                return ResourceManager.GetString("src_ReportePagosClientesProyectos", resourceCulture);
            }
        }
        
        public static string src_ReportePagosProveedoresProyectos {
            get {
                return ResourceManager.GetString("src_ReportePagosProveedoresProyectos", resourceCulture);
            }
        }
        
        public static string src_ReportePolizasProyectos {
            get {
                return ResourceManager.GetString("src_ReportePolizasProyectos", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap stamp_up {
            get {
                object obj = ResourceManager.GetObject("stamp_up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Tablita {
            get {
                object obj = ResourceManager.GetObject("Tablita", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string UpdateOrInsertLN {
            get {
                return ResourceManager.GetString("UpdateOrInsertLN", resourceCulture);
            }
        }
        
        public static string usp_CONCILIACIONMANUAL_GETPENDIENTES {
            get {
                return ResourceManager.GetString("usp_CONCILIACIONMANUAL_GETPENDIENTES", resourceCulture);
            }
        }
        
        public static string usp_CONCILIACIONMANUAL_GETSUGERENCIAS {
            get {
                return ResourceManager.GetString("usp_CONCILIACIONMANUAL_GETSUGERENCIAS", resourceCulture);
            }
        }
        
        public static string usp_CONCILIACIONMANUAL_MAKECONCILIACION {
            get {
                return ResourceManager.GetString("usp_CONCILIACIONMANUAL_MAKECONCILIACION", resourceCulture);
            }
        }
        
        public static string usp_REPORTECALCULODIESEL {
            get {
                return ResourceManager.GetString("usp_REPORTECALCULODIESEL", resourceCulture);
            }
        }
        
        public static string usp_REPORTECALCULODIESELANUAL {
            get {
                return ResourceManager.GetString("usp_REPORTECALCULODIESELANUAL", resourceCulture);
            }
        }
        
        public static string usp_REPORTEPARCIALIDADESPAGOS {
            get {
                return ResourceManager.GetString("usp_REPORTEPARCIALIDADESPAGOS", resourceCulture);
            }
        }
        
        public static string usp_RPT_AUDITANET_RANGOFECHA {
            get {
                return ResourceManager.GetString("usp_RPT_AUDITANET_RANGOFECHA", resourceCulture);
            }
        }
        
        public static string usp_RPT_AuditanetRetenciones {
            get {
                return ResourceManager.GetString("usp_RPT_AuditanetRetenciones", resourceCulture);
            }
        }
        
        public static string usp_RPT_ERPPAGOSEJECUTIVO {
            get {
                return ResourceManager.GetString("usp_RPT_ERPPAGOSEJECUTIVO", resourceCulture);
            }
        }
        
        public static string usp_RPT_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS {
            get {
                return ResourceManager.GetString("usp_RPT_FACTURAS_NOEMITIDOS_COMPLEMENTARIOS", resourceCulture);
            }
        }
        
        public static string usp_RPT_GET_COMERCIOEXTERIORSAT {
            get {
                return ResourceManager.GetString("usp_RPT_GET_COMERCIOEXTERIORSAT", resourceCulture);
            }
        }
        
        public static string usp_RPT_GET_FACTURABYPAGOSSAT {
            get {
                return ResourceManager.GetString("usp_RPT_GET_FACTURABYPAGOSSAT", resourceCulture);
            }
        }
        
        public static string usp_RPT_GET_PAGOSSAT {
            get {
                return ResourceManager.GetString("usp_RPT_GET_PAGOSSAT", resourceCulture);
            }
        }
        
        public static string usp_RPT_PAGOS_AUDITANET {
            get {
                return ResourceManager.GetString("usp_RPT_PAGOS_AUDITANET", resourceCulture);
            }
        }
        
        public static string usp_RPT_PAGOS_ERP {
            get {
                return ResourceManager.GetString("usp_RPT_PAGOS_ERP", resourceCulture);
            }
        }
        
        public static string usp_RPT_PAGOSERP_AUDITANET {
            get {
                return ResourceManager.GetString("usp_RPT_PAGOSERP_AUDITANET", resourceCulture);
            }
        }
        
        public static string usp_RPT_PAGOSERP_NOEMITIDOS_AUDITANET {
            get {
                return ResourceManager.GetString("usp_RPT_PAGOSERP_NOEMITIDOS_AUDITANET", resourceCulture);
            }
        }
        
        public static string usp_RPT_REPORTE_BALANZADECOMPROBACIONSAT {
            get {
                return ResourceManager.GetString("usp_RPT_REPORTE_BALANZADECOMPROBACIONSAT", resourceCulture);
            }
        }
        
        public static string usp_RPT_REPORTE_CATALOGODECUENTASSAT {
            get {
                return ResourceManager.GetString("usp_RPT_REPORTE_CATALOGODECUENTASSAT", resourceCulture);
            }
        }
        
        public static string usp_RPT_REPORTERESUMIDOANUALPAGOS {
            get {
                return ResourceManager.GetString("usp_RPT_REPORTERESUMIDOANUALPAGOS", resourceCulture);
            }
        }
        
        public static string usp_TruncateTable {
            get {
                return ResourceManager.GetString("usp_TruncateTable", resourceCulture);
            }
        }
        
        public static byte[] Ventas_Cliente_80_20 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Cliente_80_20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Cliente_80_20_01 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Cliente_80_20_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Cliente_80_20_02 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Cliente_80_20_02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Cliente_80_20_03 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Cliente_80_20_03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_producto_80_20 {
            get {
                object obj = ResourceManager.GetObject("Ventas_producto_80_20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Producto_80_20_01 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Producto_80_20_01", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Producto_80_20_02 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Producto_80_20_02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Producto_80_20_03 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Producto_80_20_03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] Ventas_Totales03 {
            get {
                object obj = ResourceManager.GetObject("Ventas_Totales03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static System.Drawing.Bitmap XML_Data_2 {
            get {
                object obj = ResourceManager.GetObject("XML_Data_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
