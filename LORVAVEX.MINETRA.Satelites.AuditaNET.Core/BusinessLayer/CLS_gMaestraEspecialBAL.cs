namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    #region Using Directives
    using System;
    using VeldeTix.EntityObjects;
    using System.Data;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using LORVAVEX.PROCNASA.DataLayer;
    using LORVAVEX.PROCNASA.DataAccess;
    using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
    using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
    using static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gMaestraEspecialInfo;
    using System.Linq;
    using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
    using System.Data.SqlClient;
    #endregion

    /// <summary>
    /// Objeto de Negocios
    /// </summary>
    public class CLS_gMaestraEspecialBAL
    {
        #region Constantes

        public const string m_BookDescription = "";
        public const string m_Version = "4.4.6.4";
        public const string m_BookName = "gMaestra";

        CLS_gMaestraEspecialDAL m_gMaestraDAL;

        /// <summary>
        /// resporte genérico de pagos
        /// </summary>
        public const string GetGenericPaymentsReportName_GDTA = "Guardata_GetGenericPayments";
        public const string GetGenericPaymentsReportName_AUD = "AuditaNET_GetGenericPayments";

        // RECIBOS DUPLICADOS
        public const string GetGenericRecibosDuplicadosName_GDT = "Guardata_RecibosDuplicados";
        public const string GetGenericRecibosDuplicadosName_AUD = "AuditaNET_RecibosDuplicados";

        // NOMI EXCEL
        public const string GetGenericNomiExcelName_GDT = "Guardata_NomiExcel";
        public const string GetGenericNomiExcelName_AUD = "AuditaNET_NomiExcel";

        //COMPLEMENTOS PAGOS
        public const string GetGenericPagosProveedores_GDT = "Guardata_ComplementosPagosRecibidos";
        public const string GetGenericPagosProveedores_AUD = "AuditaNET_ComplementosPagosRecibidos";

        public const string GetGenericPagosClientes_GDT = "Guardata_ComplementosPagosEmitidos"; //Parameter: Date
        public const string GetGenericPagosClientes_AUD = "AuditaNET_ComplementosPagosEmitidos"; //Parameter: Date

        //COMPROBANTES PAGOS
        public const string GetGenericComprobantes_AUD = "AuditaNET_Comprobantes"; //Parameter: Date
        public const string GetGenericComprobantes_GDT = "Guardata_Comprobantes"; //Parameter: Date

        public const string ResumenMensualCanceladosReportName = "Guardata_ResumenMensualCancelados"; //Parameter: Fecha [MM-dd]

        //FacturasDetallado
        public const string GetGenericReporteFacturasDetallado_AUD = "AuditaNET_ReporteFacturasDetallado"; //Parameter: Date
        public const string GetGenericReporteFacturasDetallado_GDT = "Guardata_ReporteFacturasDetallado"; //Parameter: Date

        public const string GetFacturasDetallado_GDT = "Guardata_FacturasDetallado";
        public const string GetFacturasDetallado_AUD = "AuditaNET_FacturasDetallado";

        // eDashReporteFacturasDetalladov2
        public const string GetReporteFacturasResumen_GDT = "Guardata_FacturasResumen";
        public const string GetReporteFacturasResumen_AUD = "AuditaNET_FacturasResumen";

        //Reporte de Ventas por Cliente
        public const string GetReporteGetVentasCliente_100_GDT = "Guardata_GetVentasCliente_100";
        public const string GetReporteGetVentasCliente_100_AUD = "AuditaNET_GetVentasCliente_100";
        //Reporte de Compras por Proveedor
        public const string GetReporteGetComprasProveedor_100_GDT = "Guardata_GetComprasProveedor_100";
        public const string GetReporteGetComprasProveedor_100_AUD = "AuditaNET_GetComprasProveedor_100";
        //Reporte de Compras por Producto
        public const string GetReporteGetComprasProducto_100_GDT = "Guardata_GetComprasProducto_100";
        public const string GetReporteGetComprasProducto_100_AUD = "AuditaNET_GetComprasProducto_100";
        //Reporte de Ventas por Producto
        public const string GetReporteGetVentasProducto_100_GDT = "Guardata_GetVentasProducto_100";
        public const string GetReporteGetVentasProducto_100_AUD = "AuditaNET_GetVentasProducto_100";
        //Reporte de Duplicadas
        public const string GetReporteGetFacturasDuplicadas_GDT = "Guardata_GetFacturasDuplicadas";
        public const string GetReporteGetFacturasDuplicadas_AUD = "AuditaNET_GetFacturasDuplicadas";

        //Reporte Ventas
        public const string GetVentasAnualAuditaNET = "GetVentasAnual";
        public const string GetVentasAnualGuardata = "GetVentasAnual_Guardata";

        //Reporte Compras
        public const string GetComprasAnualAuditaNET = "GetComprasAnual";
        public const string GetComprasAnualGuardata = "GetComprasAnual_Guardata";

        //Reporte Clientes Prelación
        public const string GetClientes8020Guardata = "GetVentasCliente80-20_Guardata";
        public const string GetClientes8020AuditaNET = "GetVentasCliente80-20";

        //Reporte Proveedores Prelación
        public const string GetProveedores8020Guardata = "GetComprasProveedor80-20_Guardata";
        public const string GetProveedores8020AuditaNET = "GetComprasProveedor80-20";

        //Reporte Compras Productos Prelación
        public const string GetComprasProductos8020Guardata = "GetComprasProducto80-20_Guardata";
        public const string GetComprasProductos8020AuditaNET = "GetComprasProducto80-20";

        //Reporte Ingresos vs Egresos
        public const string GetIngresoVsEgresoAnualGuardata = "IngresoVsEgresoAnual_Guardata";
        public const string GetIngresoVsEgresoAnualAuditaNET = "IngresoVsEgresoAnual";

        //Reporte Ventas Productos Prelación
        public const string GetVentasProductos8020Guardata = "GetVentasProducto80-20_Guardata";
        public const string GetVentasProductos8020AuditaNET = "GetVentasProducto80-20";

        //Reporte Productos Anual
        public const string GetProductosAnual2Guardata = "GetProductosAnual2_Guardata";
        public const string GetProductosAnual2AuditaNET = "GetProductosAnual2";

        //Reporte Egresos Ingresos Anual Mensual
        public const string GetClientSupplierRepCubeGuardata = "GetResumenClientSuplier_Guardata";
        public const string GetClientSupplierRepCubeAuditaNET = "GetResumenClientSuplier";

        public const string GetClientSupplierCubeGuardata = "ResumenAnualClientSupplier_Guardata";
        public const string GetClientSupplierCubeAuditaNET = "ResumenAnualClientSupplier";

        /// <summary>
        /// Has no Guardata counterpart in this class.
        /// </summary>
        public const string EmpresaVsSATAnual = "eDash_EmpresaVsSATAnual";

        //COMPLEMENTOS PAGOS
        public const string GetGenericFacturasPagosProveedores_GDT = "Guardata_Facturas_ComplementosPagosRecibidos";
        public const string GetGenericFacturasPagosProveedores_AUD = "AuditaNET_Facturas_ComplementosPagosRecibidos";

        public const string GetGenericFacturasPagosClientes_GDT = "Guardata_Facturas_ComplementosPagosEmitidos";
        public const string GetGenericFacturasPagosClientes_AUD = "AuditaNET_Facturas_ComplementosPagosEmitidos";

        #endregion

        #region Properties

        /// <summary>
        /// Contact String para la conexión a la base de datos
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // Reads and writes the connection of the DAL built in the constructor, not of
                // whatever gMaestraDAL currently holds.
                return m_gMaestraDAL.ConnectionString;
            }
            set
            {
                m_gMaestraDAL.ConnectionString = value;
            }
        }

        /// <summary>
        /// DAL Layer
        /// </summary>
        public CLS_gMaestraEspecialDAL gMaestraDAL { get; set; }
        #endregion

        #region Constructor
        public CLS_gMaestraEspecialBAL()
        {
            // The field and the property start out as the same DAL instance. Methods that use
            // m_gMaestraDAL, including ConnectionString, keep this instance even if gMaestraDAL is
            // later replaced, while the others follow the new value.
            m_gMaestraDAL = new CLS_gMaestraEspecialDAL();
            gMaestraDAL = m_gMaestraDAL;
        }
        #endregion

        #region Methods

        #region Complementos
        /// <summary>
        /// Return the string xml document gMaestra with the given ID
        /// </summary>
        /// <param name="gMaestraID">gMaestra ID</param>
        /// <returns>string</returns>
        public string GetXML(int gMaestraID)
        {
            return gMaestraDAL.GetXML(gMaestraID);
        }

        /// <summary>
        /// Return the string xml document gMaestra with the given UUID
        /// </summary>
        /// <param name="gMaestraUUID">gMaestra UUID</param>
        /// <returns>string</returns>
        public string GetGenericXML(string gMaestraUUID)
        {
            return gMaestraDAL.GetGenericXML(gMaestraUUID);
        }

        /// <summary>
        /// Return the string xml document gMaestra with the given UUID
        /// </summary>
        /// <param name="UUID">gMaestra UUID</param>
        /// <returns>string</returns>
        public string GetXML(string UUID)
        {
            return gMaestraDAL.GetXML(UUID);
        }

        /// <summary>
        /// Return the cancellation acknowledgment of gMaestra with the given ID
        /// </summary>
        /// <param name="gMaestraID">gMaestra ID</param>
        /// <returns>string</returns>
        public string GetAcuseCancelado(int gMaestraID)
        {
            return gMaestraDAL.GetAcuseCancelado(gMaestraID);
        }

        /// <summary>
        /// Return the cancellation acknowledgment of gMaestra with the given UUID
        /// </summary>
        /// <param name="UUID">gMaestra UUID</param>
        /// <returns>string</returns>
        public string GetAcuseCancelado(string UUID)
        {
            return gMaestraDAL.GetAcuseCancelado(UUID);
        }
        #endregion

        #region Special Methods

        /// <summary>
        /// Get a CLS_gMaestraEspecialInfo object from a DataRow
        /// </summary>
        /// <param name="Row">DataRow</param>
        /// <returns>Object</returns>
        public CLS_gMaestraEspecialInfo GetEntityObjects(DataRow Row)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjects(Row);
            }
            catch (Exception e)
            {
                // The caller receives a plain Exception carrying only the message; the original
                // exception type, inner exception and stack trace are not kept. The same pattern
                // repeats in the other wrapped lookups below.
                throw new Exception(e.Message);
            }
        }

        public CLS_gMaestraEspecialInfo GetEntityObjects(DataRow Row, FieldNames FieldName)
        {
            try
            {
                return gMaestraDAL.GetEntityObjects(Row, FieldName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the Primary Key, returns this object if success
        /// </summary>
        /// <param name="Id">Primary Key</param>
        /// <returns>Object</returns>
        public virtual CLS_gMaestraEspecialInfo GetEntityObjects(int Id)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjects(Id);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Fill a List object with all the information from CLS_gMaestraEspecialInfo
        /// </summary>
        /// <param name="Origen">'Clientes', 'Proveedores'</param>
        /// <returns>Objects</returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjects(string Origen)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjects(Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        ///  Fill a List object with all the information from CLS_gMaestraEspecialInfo
        /// </summary>
        /// <param name="Origen">'Clientes', 'Proveedores'</param>
        /// <returns>Objects</returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjects(string Origen, FieldNames FieldName)
        {
            try
            {
                return gMaestraDAL.GetEntityObjects(Origen, FieldName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Retruns a list of information from CLS_gMaestraEspecialInfo table between dates
        /// </summary>
        /// <param name="FechaInicial">Fecha Inicial MM-dd</param>
        /// <param name="FechaFinal">Fecha Final MM-dd</param>
        /// <returns>Object</returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsByFechas(DateTime FechaInicial, DateTime FechaFinal)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsByFechas(FechaInicial, FechaFinal);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Retruns a list of information from CLS_gMaestraEspecialInfo table between dates
        /// </summary>
        /// <param name="FechaInicial">Fecha Inicial MM-dd</param>
        /// <param name="FechaFinal">Fecha Final MM-dd</param>
        /// <returns>Object</returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsByFechas2(DateTime FechaInicial, DateTime FechaFinal, FieldNames FieldName, string Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsbyFechas2(FechaInicial,FechaFinal,FieldName, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Retruns a list of information from CLS_gMaestraEspecialInfo table between dates
        /// </summary>
        /// <param name="FechaInicial">Fecha Inicial MM-dd</param>
        /// <param name="FechaFinal">Fecha Final MM-dd</param>
        /// <returns>Object</returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsByFechas(DateTime FechaInicial, DateTime FechaFinal, FieldNames FieldName)
        {
            try
            {
                return gMaestraDAL.GetEntityObjectsByFechas(FechaInicial, FechaFinal,FieldName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns a Objets List by Mes-Año
        /// </summary>
        /// <param name="Mes">Mes</param>
        /// <param name="Anio">Año</param>
        /// <returns></returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, string Origen = "'Clientes','Proveedores','Recibos de Nómina'")
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsbyMesAño(Mes, Anio, IncludeXML, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns a Objets List by Mes-Año
        /// </summary>
        /// <param name="Mes">Mes</param>
        /// <param name="Anio">Año</param>
        /// <returns></returns>
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, FieldNames FieldName, string Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetEntityObjectsbyMesAño(Mes, Anio, IncludeXML, FieldName,Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns a Objets List by Mes-Año
        /// </summary>
        /// <param name="Mes">Mes</param>
        /// <param name="Anio">Año</param>
        /// <returns></returns>
        public List<CLS_gMaestraEspecialInfo> GetCancelledEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML, FieldNames FieldName, string Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetCancelledEntityObjectsbyMesAño(Mes, Anio, IncludeXML, FieldName, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetImpuestosbyMesAño(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetImpuestosbyMesAño(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetImpuestosbyMesAño3_3(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetImpuestosbyMesAño3_3(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener facturas e impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetFacturasAndImpuestosbyMesAño(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetFacturasAndImpuestosbyMesAño(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Metodo para obtener facturas e impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetFacturasAndImpuestosbyMesAño3_3(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetFacturasAndImpuestosbyMesAño3_3(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }



        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetImpuestosbyMesAñoSum(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetImpuestosbyMesAñoSum(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAñoSum)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetImpuestosbyMesAñoSum3_3(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetImpuestosbyMesAñoSum3_3(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener facturas e impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetFacturasAndImpuestosbyMesAñoSum(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetFacturasAndImpuestosbyMesAñoSum(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener facturas e impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetFacturasAndImpuestosbyMesAñoSum3_3(string Mes, int Anio, String Origen = "Clientes,Proveedores,Recibos de Nómina")
        {
            try
            {
                return gMaestraDAL.GetFacturasAndImpuestosbyMesAñoSum3_3(Mes, Anio, Origen);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetDTbyMesAño(string Mes, int Anio, bool IncludeXML)
        {
            return gMaestraDAL.GetDTbyMesAño(Mes, Anio,IncludeXML);
        }

        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño)
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetDTbyMesAño(string Mes, int Anio, bool IncludeCancelled, FieldNames FieldName, string Origen = "'Clientes','Proveedores','Recibos de Nómina'")
        {
            return gMaestraDAL.GetDTbyMesAño(Mes, Anio, IncludeCancelled, FieldName, Origen);
        }

        /// <summary>
        /// Metodo para obtener los impuestos de los xml (GetDTbyMesAño) join de tablas eDash_Maestra y eDash_Maestra_calculado
        /// </summary>
        /// <param name="Mes"></param>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public bool GetDTbyMesAñoCalculado(string Mes, int Anio, bool IncludeCancelled, string Origen, FieldNames FieldName, ref SqlConnection Connection)
        {
            return gMaestraDAL.GetDTbyMesAñoCalculado(Mes, Anio, IncludeCancelled, Origen, FieldName, ref Connection);
        }

        /// <summary>
        /// Metodo para obtener las notas de crédito de un mismo año y un mismo mes
        /// </summary>
        /// <param name="Anio"></param>
        /// <param name="Mes"></param>
        /// <param name="UUIDs"></param>
        /// <param name="FieldsMaestra"></param>
        /// <param name="FieldsComprobante"></param>
        /// <returns></returns>
        public DataTable GetNCDtByUUIDs(int Anio, int Mes, string UUIDs, CLS_gMaestraEspecialInfo.FieldNames FieldsMaestra, CLS_gComprobanteInfo.FieldNames FieldsComprobante)
        {
            return gMaestraDAL.GetNCDtByUUIDs(Anio, Mes, UUIDs, FieldsMaestra, FieldsComprobante);
        }

        /// <summary>
        /// Metodo para obtener las notas de crédito de un mismo año y un mismo mes a través del nombre de una tabla temporal
        /// </summary>
        /// <param name="Anio"></param>
        /// <param name="Mes"></param>
        /// <param name="TableName"></param>
        /// <param name="FieldsMaestra"></param>
        /// <param name="FieldsComprobante"></param>
        /// <returns></returns>
        public DataTable GetNCDtByUUIDs2(int Anio, int Mes, string TableName, CLS_gMaestraEspecialInfo.FieldNames FieldsMaestra, CLS_gComprobanteInfo.FieldNames FieldsComprobante, ref SqlConnection Connection)
        {
            return gMaestraDAL.GetNCDtByUUIDs2(Anio, Mes, TableName, FieldsMaestra, FieldsComprobante, ref Connection);
        }

        /// <summary>
        /// Metodo para obtener las notas de crédito de un mismo año y un mismo mes, solo el uuid
        /// </summary>
        /// <param name="Anio"></param>
        /// <param name="Mes"></param>
        /// <param name="FieldsMaestra"></param>
        /// <param name="FieldsComprobante"></param>
        /// <returns></returns>
        public DataTable GetNCDtByUUIDsCalculado(int Anio, int Mes, CLS_gMaestraInfo.FieldNames FieldsMaestra, CLS_gComprobanteInfo.FieldNames FieldsComprobante,ref SqlConnection Connection)
        {
            return gMaestraDAL.GetNCDtByUUIDsCalculado(Anio, Mes, FieldsMaestra, FieldsComprobante,ref Connection);
        }



        /// <summary>
        /// Metodo para obtener los totales
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public Object GetDtTotalesCalculado(ref SqlConnection Connection)
        {
            return gMaestraDAL.GetDtTotalesCalculado(ref Connection);
        }




        /// <summary>
        /// Return the Maestra File Name
        /// </summary>
        /// <param name="gMaestraInfo"></param>
        /// <param name="OutputFormat"></param>
        /// <returns></returns>
        public string GetMaestraOutputFileName(CLS_gMaestraEspecialInfo gMaestraInfo, string OutputFormat)
        {
            // An empty or null format yields just the UUID. Otherwise every "[NAME]" token in the
            // format is replaced by that column's value from the record's row, e.g.
            // "[FECHA]_[UUID]" with a FECHA of 2021-03-05 gives "20210305_" followed by the UUID
            // value. Any exception in the process falls back to the bare UUID.
            if (String.IsNullOrEmpty(OutputFormat))
                return gMaestraInfo.uuid;
            else
            {
                String Output = gMaestraInfo.uuid;

                try
                {
                    DateTime FechaTimbrado;
                    // The lookup uses the record's ID, not its UUID, so the passed object must
                    // carry a valid ID.
                    var dt = gMaestraDAL.GetDtMaestraById(gMaestraInfo.ID);
                    Output = OutputFormat;
                    foreach (DataColumn Column in dt.Columns)
                    {
                        String FieldName = String.Format("[{0}]", Column.ColumnName);
                        // Only the first row is read; a record with no row throws here and ends in
                        // the UUID fallback.
                        var Value = dt.Rows[0][Column.ColumnName].ToString();
                        // Any column value that parses as a date under the current culture is
                        // rewritten as yyyyMMdd with no separators, so dates never put "/" into
                        // the file name.
                        if (DateTime.TryParse(Value, out FechaTimbrado))
                        {
                            Value = FechaTimbrado.ToString("yyyy/MM/dd");
                            Value = Value.Replace("/", "");
                        }
                        // The token is built from the upper-cased column name and the replacement
                        // is case-sensitive, so tokens in the format must be written in upper case
                        // to match; tokens naming no column stay in the output unchanged.
                        Output = Output.Replace(FieldName.ToString().Trim().ToUpper(),Value.ToString().Trim());
                    }
                    return Output;
                }
                catch (Exception)
                {
                    return gMaestraInfo.uuid ;
                }

            }
        }

        /// <summary>    
        /// Metodo para obtener la lista de objetos en un año
        /// </summary> 
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyAño(int Anio)
        {
            return gMaestraDAL.GetEntityObjectsbyAño(Anio);
        }

        /// <summary>    
        /// Metodo para obtener la lista de objetos en un año
        /// </summary> 
        public List<CLS_gMaestraEspecialInfo> GetEntityObjectsbyAño(int Anio, FieldNames FieldName)
        {
            return gMaestraDAL.GetEntityObjectsbyAño(Anio, FieldName);
        }
        /// <summary>
        /// Metodo para obtener DT en un año
        /// </summary>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetDTbyAño(int Anio)
        {
            return gMaestraDAL.GetDTbyAño(Anio);
        }
        /// <summary>
        /// Metodo para obtener DT en un año
        /// </summary>
        /// <param name="Anio"></param>
        /// <returns></returns>
        public DataTable GetDTbyAño(int Anio, FieldNames FieldName)
        {
            return gMaestraDAL.GetDTbyAño(Anio, FieldName);
        }

        /// <summary>
        /// Fill a List object with all the information from CLS_gMaestraEspecialInfo
        /// </summary>
        /// <returns>Objects</returns>
        public virtual List<CLS_gMaestraEspecialInfo> GetEntityObjects()
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjects();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }        

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the UUID, returns this object if success
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>Object</returns>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsByUUID(UUID);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the UUID, returns this object if success
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>Object</returns>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID, string conn)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsByUUID(UUID, conn);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the UUID, returns this object if success
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>Object</returns>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID ,CLS_SqlCommandWithTransaction Transaction)
        {
            // Not wrapped in try/catch, so failures reach the caller with their original type,
            // unlike the other UUID overloads.
            return m_gMaestraDAL.GetEntityObjectsByUUID(UUID, Transaction);
        }

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the UUID, returns this object if success
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>Object</returns>
        public CLS_gMaestraEspecialInfo GetEntityObjectsByUUID(string UUID, FieldNames FieldName)
        {
            try
            {
                return gMaestraDAL.GetEntityObjectsByUUID(UUID,FieldName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the comprobante ID for the given UUID
        /// </summary>
        /// <param name="UUID">UUID</param>
        /// <returns>int</returns>
        public int GetComprobanteId(string UUID)
        {
            try
            {
                return gMaestraDAL.GetComprobanteId(UUID);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Fill a List object with all the information from CLS_gMaestraEspecialInfo
        /// </summary>
        /// <returns>Objects</returns>
        public virtual List<CLS_gMaestraEspecialInfo> GetEntityObjectsNoContablilizadas()
        {
            return m_gMaestraDAL.GetEntityObjectsNoContablilizadas();
        }

        /// <summary>
        /// fill an CLS_gMaestraEspecialInfo using the Date, returns this object if success
        /// </summary>
        /// <param name="Mes">Mes</param>
        /// <param name="Anio">Año</param>
        /// <returns>Object</returns>
        public DataTable GetEntityObjectsbyMesAñoDt(string Mes, int Anio)
        {
            try
            {
                return m_gMaestraDAL.GetEntityObjectsbyMesAñoDt(Mes, Anio);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public DataTable GetEntityObjectsbyMesAñoDt(string Mes, int Anio, FieldNames FieldName)
        {
            try
            {
                return gMaestraDAL.GetEntityObjectsbyMesAñoDt(Mes, Anio, FieldName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public virtual Boolean ExistComprobante(string UUID)
        {
            try
            {
                // True only when the comprobante ID found for the UUID is greater than zero.
                return this.GetComprobanteId(UUID)>0;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        #endregion

        #endregion
    }
}
