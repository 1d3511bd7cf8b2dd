/*
 * Reads and writes the daily CFDI journal book, which holds one record per date and voucher type
 * with the count SAT reports, a more-than-500 flag, a status and a request id, and uses it to
 * compare SAT counts with the invoices already stored in gMaestrasat. Writes build a list of
 * CLS_FieldValues and hand it to Functions.InsertinBook or Functions.UpdateinBook. Reads build SQL
 * against the book's header table, whose name the constructor resolves once and
 * GetEntityObjectByRankMultiEmpresa replaces on the instance. The comparison first builds one
 * Diario per calendar day, fills SAT counts and flags from the journal and system counts from
 * grouped queries, and then turns each day into a DataSet row. Each row carries a suggested action
 * in Msj, and Status is 1 only when that action is "OK".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATWSProcess
{
    public class CLS_SatCfdiDiario_DAL
    {
        /// <summary>
        /// Book key passed to every Functions call and to GetHeaderTableName, so changing it points
        /// all reads and writes at another book.
        /// </summary>
        public const string BookName = "SAT_CFDI_Diario";

        #region Variables Globales
        /// <summary>
        /// Used by the insert and update calls and by the single-company reads; the system count
        /// queries in GetData use GLOBAL.CONFIG.SystemConnectionString directly rather than this
        /// property.
        /// </summary>
        public string ConnectionString { set; get; }
        /// <summary>
        /// Public and replaced by GetEntityObjectByRankMultiEmpresa, which points a new instance at
        /// the branch connection it receives.
        /// </summary>
        public CLS_MAESTRA MaestraDAL;
        /// <summary>
        /// Physical header table of the book, shared by every read method on this instance. When it
        /// is empty, each read throws "No encontré la tabla de encabezado". After
        /// GetEntityObjectByRankMultiEmpresa runs, later reads on the same object use the name that
        /// method resolved.
        /// </summary>
        string HeaderTableName;
        #endregion

        #region Constructores
        public CLS_SatCfdiDiario_DAL()
        {
            // Default connection comes from the global configuration; callers may overwrite it
            // through the public property after construction.
            ConnectionString = GLOBAL.CONFIG.SystemConnectionString;
            MaestraDAL = new CLS_MAESTRA();
            // Resolved once, on a freshly created CLS_MAESTRA whose ConnectionString is not
            // assigned here, and reused by every read until GetEntityObjectByRankMultiEmpresa
            // replaces it.
            HeaderTableName = MaestraDAL.GetHeaderTableName(BookName);
        }
        #endregion

        #region Metodos ordinarios

        /// <summary>
        /// Metodo para agregar el diario de cfdi
        /// </summary>
        public int Insert(CLS_SatCfdiDiarioInfo CFDIDiarioInfo)
        {
            // Every exception is rethrown with its message prefixed by "Insert: ", including the
            // null-argument exception raised inside the try, so callers see "Insert: No se recibio
            // parametro para agregar.".
            try
            {
                if (CFDIDiarioInfo != null)
                {
                    List<CLS_FieldValues> ListCampos = new List<CLS_FieldValues>();

                    // Each CLS_FieldValues pairs a book field with its value as text and a type
                    // tag. Fecha is written with DateTime.ToString(), which follows the current
                    // culture, and the enums are written as their integer values.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Fecha, CFDIDiarioInfo.Fecha.ToString(), ModEnums.FieldType.tyDate));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.TipoComprobante, ((int)CFDIDiarioInfo.TipoComprobante).ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Cantidad, CFDIDiarioInfo.Cantidad.ToString(), ModEnums.FieldType.tyNumber));
                    // The boolean becomes the text "1" for true and "0" for false, tagged as a
                    // number.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.MasQuinientos, (CFDIDiarioInfo.MasQuinientos ? 1 :0).ToString() , ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Estatus, ((int)CFDIDiarioInfo.Estatus).ToString(), ModEnums.FieldType.tyNumber));
                    // Insert writes all six fields; InsertBySolicitud below leaves out Cantidad
                    // and MasQuinientos.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.IdSolicitud, CFDIDiarioInfo.IdSolicitud.ToString(), ModEnums.FieldType.tyNumber));

                    // The result of Functions.InsertinBook is returned unchanged.
                    return Functions.InsertinBook(BookName, ListCampos, null, ConnectionString);
                }
                else
                    throw new Exception("No se recibio parametro para agregar.");
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Insert: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Metodo para actualizar el diario de cfdi
        /// </summary>
        public int Update(CLS_SatCfdiDiarioInfo CFDIDiarioInfo)
        {
            // Errors are rethrown with the prefix "Update: ".
            try
            {
                if (CFDIDiarioInfo != null)
                {
                    List<CLS_FieldValues> ListCampos = new List<CLS_FieldValues>();

                    // Only date, type, count and flag are sent. Estatus and IdSolicitud are not
                    // part of this list; UpdateBySolicitud sends only those two.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Fecha, CFDIDiarioInfo.Fecha.ToString(), ModEnums.FieldType.tyDate));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.TipoComprobante, ((int)CFDIDiarioInfo.TipoComprobante).ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Cantidad, CFDIDiarioInfo.Cantidad.ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.MasQuinientos, (CFDIDiarioInfo.MasQuinientos ? 1 : 0).ToString(), ModEnums.FieldType.tyNumber));

                    // The record is chosen by CFDIDiarioInfo.Id, which is the NUM_DOC value that
                    // GetEntityObject fills and GetIdCFDIDiario returns.
                    return Functions.UpdateinBook(BookName, ListCampos, null, CFDIDiarioInfo.Id, ConnectionString);
                }
                else
                    throw new Exception("No se recibio parametro para agregar.");
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Update: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Metodo para actualizar el estatus y la solicitud del diario de cfdi
        /// </summary>
        public int UpdateBySolicitud(CLS_SatCfdiDiarioInfo CFDIDiarioInfo)
        {
            // Errors are rethrown with the prefix "UpdateBySolicitud: ".
            try
            {
                if (CFDIDiarioInfo != null)
                {
                    List<CLS_FieldValues> ListCampos = new List<CLS_FieldValues>();

                    // Only status and request id are sent to the record identified by Id; date,
                    // type and count are not part of this update.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Estatus, ((int)CFDIDiarioInfo.Estatus).ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.IdSolicitud, CFDIDiarioInfo.IdSolicitud.ToString(), ModEnums.FieldType.tyNumber));

                    return Functions.UpdateinBook(BookName, ListCampos, null, CFDIDiarioInfo.Id, ConnectionString);
                }
                else
                    throw new Exception("No se recibio parametro para agregar.");
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("UpdateBySolicitud: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Metodo para agregar el diario de cfdi con su solicitud
        /// </summary>
        public int InsertBySolicitud(CLS_SatCfdiDiarioInfo CFDIDiarioInfo)
        {
            // Errors are rethrown with the prefix "InsertBySolicitud: ".
            try
            {
                if (CFDIDiarioInfo != null)
                {
                    List<CLS_FieldValues> ListCampos = new List<CLS_FieldValues>();

                    // No Cantidad is sent. GetEntityObjectByRank, GetEntityObjectByRankType and
                    // GetEntityObjectByRankMultiEmpresa require Cantidad to be not null, so they
                    // skip such a record while that column stays null. GetEntityObjectByRankStatus
                    // has no such filter and still returns it.
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Fecha, CFDIDiarioInfo.Fecha.ToString(), ModEnums.FieldType.tyDate));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.TipoComprobante, ((int)CFDIDiarioInfo.TipoComprobante).ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.Estatus, ((int)CFDIDiarioInfo.Estatus).ToString(), ModEnums.FieldType.tyNumber));
                    ListCampos.Add(new CLS_FieldValues(SatCfdiDiario.IdSolicitud, CFDIDiarioInfo.IdSolicitud.ToString(), ModEnums.FieldType.tyNumber));

                    return Functions.InsertinBook(BookName, ListCampos, null, ConnectionString);
                }
                else
                    throw new Exception("No se recibio parametro para agregar.");
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("InsertBySolicitud: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Metodo para obtener el Id del Cfdi Diario
        /// </summary>
        public int GetIdCFDIDiario(CLS_SatCfdiDiarioInfo DiarioInfo)
        {
            // Errors, including a null DiarioInfo reaching the property access, are rethrown with
            // the prefix "GetIdCFDIDiario: ".
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Matches the date as yyyy-MM-dd text, so any time part on DiarioInfo.Fecha is
                    // ignored. The type is compared by its integer value, and NUM_DOC>0 leaves out
                    // rows whose document number is zero or negative.
                    string strSql = string.Format("SELECT NUM_DOC FROM {0} WHERE {1}='{2}' AND {3}={4} AND NUM_DOC>0", HeaderTableName, SatCfdiDiario.Fecha, DiarioInfo.Fecha.ToString("yyyy-MM-dd"), SatCfdiDiario.TipoComprobante, (int)DiarioInfo.TipoComprobante);
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConnectionString);
                    // When several records match, the first row's NUM_DOC is returned; when none
                    // match, the result is 0 instead of an exception.
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                        return int.Parse(Tabla.Rows[0][0].ToString());
                    else
                        return 0;
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetIdCFDIDiario: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public CLS_SatCfdiDiarioInfo GetEntityObject(long Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Looks up a single record by NUM_DOC, with the Id formatted directly into the
                    // SQL text.
                    string strSql = string.Format("SELECT * FROM {0} WHERE NUM_DOC={1}", HeaderTableName, Id);
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConnectionString);
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                    {
                        // Row mapping is shared with the list reads through the DataRow overload.
                        // Its own errors arrive double-prefixed, for example "GetEntityObjects:
                        // GetEntityObjects: ...".
                        return GetEntityObject(Tabla.Rows[0]);
                    }
                    else
                    {
                        // A missing record is an error here, unlike GetIdCFDIDiario, which returns
                        // 0. The caller receives "GetEntityObjects: Datatable vacio".
                        throw new Exception("Datatable vacio");
                    }
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRankMultiEmpresa(DateTime InitialDate, DateTime FinalDate, string ConeccionSucursales)
        {
            try
            {
                // Replaces MaestraDAL and HeaderTableName on this instance with ones resolved
                // through ConeccionSucursales, and does not restore them. Later calls on the same
                // object therefore use this table name while still querying ConnectionString.
                MaestraDAL = new CLS_MAESTRA();
                MaestraDAL.ConnectionString = ConeccionSucursales;
                HeaderTableName = MaestraDAL.GetHeaderTableName(BookName);

                List<CLS_SatCfdiDiarioInfo> ListaDiarioCfdi = new List<CLS_SatCfdiDiarioInfo>();
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // BETWEEN includes both ends, so with yyyy-MM-dd bounds it selects the same
                    // days as the >= and <= form used by GetEntityObjectByRank. Rows with a null
                    // Cantidad or a NUM_DOC of zero or less are left out.
                    string strSql = string.Format("SELECT * FROM {0} WHERE {1} between '{2}' AND '{3}' AND NUM_DOC>0 AND {4} is not null", HeaderTableName, SatCfdiDiario.Fecha, InitialDate.ToString("yyyy-MM-dd"), FinalDate.ToString("yyyy-MM-dd"), SatCfdiDiario.Cantidad);
                    // Runs against the branch connection passed in, not against ConnectionString.
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConeccionSucursales);
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                    {
                        foreach (DataRow Row in Tabla.Rows)
                            ListaDiarioCfdi.Add(GetEntityObject(Row));
                    }
                    // No matching rows gives an empty list rather than null; only a missing header
                    // table throws.
                    return ListaDiarioCfdi;
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetEntityObjectByRankMultiEmpresa: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRank(DateTime InitialDate, DateTime FinalDate)
        {
            try
            {
                List<CLS_SatCfdiDiarioInfo> ListaDiarioCfdi = new List<CLS_SatCfdiDiarioInfo>();
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // The yyyy-MM-dd format drops the time part of both bounds. Passing day 1 and
                    // the last day of a month therefore covers the whole month, both ends
                    // included.
                    string strSql = string.Format("SELECT * FROM {0} WHERE {1}>='{2}' AND {1}<='{3}' AND NUM_DOC>0 AND {4} is not null", HeaderTableName, SatCfdiDiario.Fecha, InitialDate.ToString("yyyy-MM-dd"), FinalDate.ToString("yyyy-MM-dd"), SatCfdiDiario.Cantidad);
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConnectionString);
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                    {
                        foreach (DataRow Row in Tabla.Rows)
                            ListaDiarioCfdi.Add(GetEntityObject(Row));
                    }
                    return ListaDiarioCfdi;
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                // Errors are rethrown with the prefix "GetEntityObjectByRank: ".
                throw new Exception(string.Format("GetEntityObjectByRank: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRankStatus(DateTime InitialDate, DateTime FinalDate, int Tipo)
        {
            try
            {
                List<CLS_SatCfdiDiarioInfo> ListaDiarioCfdi = new List<CLS_SatCfdiDiarioInfo>();
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Keeps only records with Estatus above 0 and TipoComprobante equal to Tipo,
                    // the raw integer of CLS_SatCfdiDiarioInfo.Tipo. Unlike the other range reads,
                    // it does not require Cantidad to be not null.
                    string strSql = string.Format("SELECT * FROM {0} WHERE {1}>='{2}' AND {1}<='{3}' AND {4}>0 AND {5}={6} AND NUM_DOC>0", HeaderTableName, SatCfdiDiario.Fecha, InitialDate.ToString("yyyy-MM-dd"), FinalDate.ToString("yyyy-MM-dd"), SatCfdiDiario.Estatus, SatCfdiDiario.TipoComprobante, Tipo);
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConnectionString);
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                    {
                        foreach (DataRow Row in Tabla.Rows)
                            ListaDiarioCfdi.Add(GetEntityObject(Row));
                    }
                    return ListaDiarioCfdi;
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                // Errors carry the same "GetEntityObjectByRank: " prefix as the plain range read.
                throw new Exception(string.Format("GetEntityObjectByRank: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRankType(DateTime InitialDate, DateTime FinalDate, int Tipo)
        {
            try
            {
                List<CLS_SatCfdiDiarioInfo> ListaDiarioCfdi = new List<CLS_SatCfdiDiarioInfo>();
                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Same filter as GetEntityObjectByRank, plus equality on the voucher type's
                    // integer value.
                    string strSql = string.Format("SELECT * FROM {0} WHERE {1}>='{2}' AND {1}<='{3}' AND {4}={5} AND NUM_DOC>0 AND {6} is not null", HeaderTableName, SatCfdiDiario.Fecha, InitialDate.ToString("yyyy-MM-dd"), FinalDate.ToString("yyyy-MM-dd"), SatCfdiDiario.TipoComprobante, Tipo,SatCfdiDiario.Cantidad);
                    DataTable Tabla = SqlHelper.ExecuteDatatable(strSql, ConnectionString);
                    if ((Tabla != null) && (Tabla.Rows.Count > 0))
                    {
                        foreach (DataRow Row in Tabla.Rows)
                            ListaDiarioCfdi.Add(GetEntityObject(Row));
                    }
                    return ListaDiarioCfdi;
                }
                else
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            }
            catch (Exception exc)
            {
                // Errors carry the same "GetEntityObjectByRank: " prefix as the plain range read.
                throw new Exception(string.Format("GetEntityObjectByRank: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Metodo para obtener entityobject de diario de cfdi
        /// </summary>
        public CLS_SatCfdiDiarioInfo GetEntityObject(DataRow Row)
        {
            try
            {
                if (Row != null)
                {
                    CLS_SatCfdiDiarioInfo ExecutedCFDIInfo = new CLS_SatCfdiDiarioInfo();

                    // A database NULL arrives as DBNull, whose ToString() is empty. NUM_DOC, Fecha
                    // and TipoComprobante are parsed without an emptiness test, so an empty value
                    // there throws and stops the mapping. Cantidad, MasQuinientos, Estatus and
                    // IdSolicitud are skipped when empty and keep the entity's defaults.
                    if (Row["NUM_DOC"] != null)
                    {
                        ExecutedCFDIInfo.Id = int.Parse(Row["NUM_DOC"].ToString());
                    }
                    if (Row[SatCfdiDiario.Fecha] != null)
                    {
                        // The text of the stored value goes through DateTime.Parse, which reads it
                        // with the current culture.
                        ExecutedCFDIInfo.Fecha = DateTime.Parse(Row[SatCfdiDiario.Fecha].ToString());
                    }
                    if (Row[SatCfdiDiario.TipoComprobante] != null)
                    {
                        // The stored integer, read as text, is parsed into the enum by value; for
                        // example "1" gives the member whose value is 1.
                        ExecutedCFDIInfo.TipoComprobante = (CLS_SatCfdiDiarioInfo.Tipo)Enum.Parse(typeof(CLS_SatCfdiDiarioInfo.Tipo), Row[SatCfdiDiario.TipoComprobante].ToString());
                    }
                    if (!string.IsNullOrEmpty(Row[SatCfdiDiario.Cantidad].ToString()))
                    {
                        ExecutedCFDIInfo.Cantidad = int.Parse(Row[SatCfdiDiario.Cantidad].ToString());
                    }
                    if (!string.IsNullOrEmpty(Row[SatCfdiDiario.MasQuinientos].ToString()))
                    {
                        // Convert.ToBoolean on a string needs text such as "True" or "False",
                        // compared without regard to case.
                        ExecutedCFDIInfo.MasQuinientos = Convert.ToBoolean(Row[SatCfdiDiario.MasQuinientos].ToString());
                    }
                    if (Row[SatCfdiDiario.Estatus] != null)
                    {
                        if (!string.IsNullOrEmpty(Row[SatCfdiDiario.Estatus].ToString()))
                            ExecutedCFDIInfo.Estatus = (CLS_SatCfdiDiarioInfo.TEstatus)Enum.Parse(typeof(CLS_SatCfdiDiarioInfo.TEstatus), Row[SatCfdiDiario.Estatus].ToString());
                    }
                    if (Row[SatCfdiDiario.IdSolicitud] != null)
                    {
                        if (!string.IsNullOrEmpty(Row[SatCfdiDiario.IdSolicitud].ToString()))
                            ExecutedCFDIInfo.IdSolicitud = int.Parse(Row[SatCfdiDiario.IdSolicitud].ToString());
                    }
                    // Actualizado is true when FHA_CAMBIO holds any non-blank text. GetData merges
                    // it into the per-day Actualizado flag that the recommendation rules test.
                    if((Row["FHA_CAMBIO"] != null)&& (!string.IsNullOrEmpty(Row["FHA_CAMBIO"].ToString().Trim())))
                    {
                        ExecutedCFDIInfo.Actualizado = true;
                    }
                    else
                        ExecutedCFDIInfo.Actualizado = false;

                    return ExecutedCFDIInfo;
                }
                else
                    throw new Exception("No se recibio renglon para iniciar objeto");
            }
            catch (Exception exc)
            {
                // Errors are rethrown with the prefix "GetEntityObjects: ", the same prefix used
                // by the Id overload.
                throw new Exception(string.Format("GetEntityObjects: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Obtiene la relacion diaria de CFDI del SAT contra los del sistema con sus recomendaciones.
        /// </summary>
        public DataSet GetRelacionCFDI(int mes, int anio, CLS_BackgroundCallBack CallBack)
        {
            try
            {
                // CallBack must not be null, because GetData raises its progress events through it
                // before the SAT read and before the system counts.
                List<Diario> Datos = GetData(mes, anio, CallBack);


                // Turns the per-day list into the two-table DataSet with the "Detalles" relation.
                return generarRecomendaciones(Datos);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetRelacionCFDI: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Obtiene la relacion diaria de CFDI del SAT contra los del sistema con sus recomendaciones.
        /// </summary>
        public DataSet GetRelacionCFDI(int mes, int anio)
        {
            try
            {
                // This overload reports no progress; it uses the same per-day data and the same
                // rules as the callback version.
                List<Diario> Datos = GetData(mes, anio);


                return generarRecomendaciones(Datos);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetRelacionCFDI: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Obtiene la relacion diaria de CFDI del SAT contra los del sistema con sus recomendaciones.
        /// </summary>
        public DataSet GetRelacionCFDIMultiEmp(int mesinicial, int mesfinal, int anioinicio, int aniofin, CLS_BackgroundCallBack CallBack,string rfc, string ConeccionSucursales, string NameProject,bool aux=false)
        {
            try
            {
                // The multi-company path uses the given RFC and branch connection for both the SAT
                // journal and the system counts. Its result has a single table with an added
                // Proyecto column and no +500 detail table.
                List<Diario> Datos = GetDataMultiEmp(mesinicial, mesfinal, anioinicio, aniofin, CallBack,rfc, ConeccionSucursales,aux);

                return generarRecomendacionesMultiEmpresa(Datos, NameProject);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetRelacionCFDIMultiEmp: {0}", exc.Message));
            }
        }
        /// <summary>
        /// Obtiene la relacion diaria de CFDI del SAT contra los del sistema con sus recomendaciones.
        /// </summary>
        public DataSet GetRelacionCFDIWS(int mes, int anio, CLS_BackgroundCallBack CallBack)
        {
            try
            {
                List<Diario> Datos = GetData(mes, anio, CallBack);


                // Same per-day data as GetRelacionCFDI, judged with the alternate rules in
                // generarRecomendacionesWS.
                return generarRecomendacionesWS(Datos);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("GetRelacionCFDI: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Obtiene por dia la cantidad de CFDI en el SAT y en el sistema.
        /// </summary>
        public List<Diario> GetData(Int32 mes, Int32 anio,CLS_BackgroundCallBack CallBack)
        {
            try
            {

                List<Diario> Datos = new List<Diario>();
                DateTime _fecha;
                Int32 diasXmes;
                // A mes of 0 selects the whole year anio; any other mes must be 1 to 12 for the
                // DateTime constructor. For example, a 30-day month gives diasXmes 30, and a leap
                // year with mes 0 gives 366.
                if (mes != 0)
                {
                    _fecha = new DateTime(anio, mes, 1);
                    diasXmes = DateTime.DaysInMonth(anio, mes);
                }
                else
                {
                    diasXmes = 0;
                    _fecha = new DateTime(anio, 1, 1);
                    for (int i = 1; i <= 12; i++)
                    {
                        diasXmes += DateTime.DaysInMonth(anio, i);
                    }
                }

                // Builds one Diario per calendar day, in order, each with zero counts and Ninguno
                // flags. Later lookups match on Fecha; a date outside this list makes Find return
                // null and the assignment throw, which surfaces as "Consultar: ...".
                for (int j = 0; j < diasXmes; j++)
                {
                    Datos.Add(new Diario(_fecha));
                    _fecha = _fecha.AddDays(1);
                }

                // Progress step raised before the SAT journal is read.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "CFDI SAT",
                    MssgDet = "Consultando en base al cfdi diario."
                });

                CLS_SatCfdiDiario_BAL DiarioBAL = new CLS_SatCfdiDiario_BAL();
                List<CLS_SatCfdiDiarioInfo> ListCFDIDiario;
                // Uses the same range as the day list. Each journal date finds its Diario only if
                // the stored date carries no time part, because Find compares full DateTime
                // values.
                if (mes != 0)
                {
                    ListCFDIDiario = DiarioBAL.GetEntityObjectByRank(new DateTime(anio, mes, 1), new DateTime(anio, mes, DateTime.DaysInMonth(anio, mes)));
                }
                else
                {
                    ListCFDIDiario = DiarioBAL.GetEntityObjectByRank(new DateTime(anio, 1, 1), new DateTime(anio, 12, 31));
                }

                // Each journal record sets its day's SAT count for its type and merges flags as a
                // two-bit set: a flag already holding the other type becomes Ambos, otherwise it
                // takes the record's own type. For example, an Emitidos record sets
                // AnalisisExecutado to Emitidos, and a Recibidos record for the same day then
                // makes it Ambos, in either order.
                foreach (CLS_SatCfdiDiarioInfo item in ListCFDIDiario)
                {
                    // Any type other than Emitidos is treated as received.
                    if (item.TipoComprobante == CLS_SatCfdiDiarioInfo.Tipo.Emitidos)
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadEmitidosSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos==Diario.TiposComprobante.Recibidos? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        // AnalisisExecutado marks that the journal has a record for this type on
                        // this day, whatever its count. MasQuinientos and Actualizado go through
                        // the same merge only when the record's own flag is set.
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                    }
                    else
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadRecibidoSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                    }
                }

                //Companias                    
                CLS_CompaniaBAL CompaniaBAL = new CLS_CompaniaBAL();
                // A missing company record stops the comparison with an exception, because its RFC
                // is needed to split emitted invoices from received ones.
                CLS_CompaniaInfo CompaniaInfo = CompaniaBAL.GetCompaniaInfo();
                if (CompaniaInfo == null)
                    throw new Exception("Falta configurar los datos de la empresa");

                // Progress step raised before the system invoices are counted.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "CFDI en el sistema.",
                    MssgDet = "Consultando los CFDI ya en el sistema."
                });

                string sentencia;
                string sentencia2;
                if (mes != 0)
                {
                    // Counts system invoices per day where the company is the issuer, counting
                    // only rows with NUM_DOC>0 and a 36-character UUIDSAT. Convert(date, ...)
                    // drops the time so that each day groups into one row. The bounds are built as
                    // year-month-day text, with the month and last day not zero-padded.
                    sentencia = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCEmisorSAT)) = '{3}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc.Trim()));
                    // Received count: rows where the company is the receiver. When the license
                    // serial contains the fixed marker text, self-issued invoices count on both
                    // sides. Otherwise they are excluded here and counted only as emitted.
                    sentencia2 = GLOBAL.CONFIG.LicenseSerial.Contains("CLNT-DEMO-XXX0-0000") ?
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{3}'  group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc)) :
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{3}' and ltrim(rtrim(RFCEmisorSAT)) <> '{3}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc));
                }
                else
                {
                    // Yearly form of the same pair of counts, from January 1 to December 31 of
                    // anio; the RFC is trimmed in SQL here rather than in C#.
                    sentencia = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCEmisorSAT)) = ltrim(rtrim('{1}')) group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc));
                    sentencia2 = GLOBAL.CONFIG.LicenseSerial.Contains("CLNT-DEMO-XXX0-0000") ?
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{1}'  group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc.Trim())) :
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{1}' and ltrim(rtrim(RFCEmisorSAT)) <> '{1}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc.Trim()));
                }

                
                    // Both count queries use GLOBAL.CONFIG.SystemConnectionString, not the
                    // ConnectionString property.
                    DataTable tabla = SqlHelper.ExecuteDatatable(sentencia, GLOBAL.CONFIG.SystemConnectionString);

                    foreach (DataRow row in tabla.Rows)
                    {
                        _fecha = System.Convert.ToDateTime(row["Fecha"]);
                        Int32 cantidad = System.Convert.ToInt32(row["cantidad"]);
                        // Sets the system emitted count for the matching day; days with no
                        // invoices keep the 0 set by the Diario constructor.
                        Datos.Find(x => x.Fecha == _fecha).CantidadEmitidosBD = cantidad;
                    }

                    tabla = SqlHelper.ExecuteDatatable(sentencia2, GLOBAL.CONFIG.SystemConnectionString);

                    foreach (DataRow row in tabla.Rows)
                    {
                        _fecha = System.Convert.ToDateTime(row["Fecha"]);
                        Int32 cantidad = System.Convert.ToInt32(row["cantidad"]);
                        // Sets the system received count for each day the second query returns.
                        Datos.Find(x => x.Fecha == _fecha).CantidadRecibidosBD = cantidad;
                    }
                
                return Datos;
            }
            catch (Exception exc)
            {
                // Every failure in this method is rethrown with the prefix "Consultar: ".
                throw new Exception(string.Format("Consultar: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Obtiene por dia la cantidad de CFDI en el SAT y en el sistema.
        /// </summary>
        public List<Diario> GetData(Int32 mes, Int32 anio)
        {
            try
            {

                // Same steps and the same queries as the callback overload, in the same order, but
                // no progress events are raised.
                List<Diario> Datos = new List<Diario>();
                DateTime _fecha;
                Int32 diasXmes;
                if (mes != 0)
                {
                    _fecha = new DateTime(anio, mes, 1);
                    diasXmes = DateTime.DaysInMonth(anio, mes);
                }
                else
                {
                    diasXmes = 0;
                    _fecha = new DateTime(anio, 1, 1);
                    for (int i = 1; i <= 12; i++)
                    {
                        diasXmes += DateTime.DaysInMonth(anio, i);
                    }
                }



                for (int j = 0; j < diasXmes; j++)
                {
                    Datos.Add(new Diario(_fecha));
                    _fecha = _fecha.AddDays(1);
                }



                CLS_SatCfdiDiario_BAL DiarioBAL = new CLS_SatCfdiDiario_BAL();
                List<CLS_SatCfdiDiarioInfo> ListCFDIDiario;
                if (mes != 0)
                {
                    ListCFDIDiario = DiarioBAL.GetEntityObjectByRank(new DateTime(anio, mes, 1), new DateTime(anio, mes, DateTime.DaysInMonth(anio, mes)));
                }
                else
                {
                    ListCFDIDiario = DiarioBAL.GetEntityObjectByRank(new DateTime(anio, 1, 1), new DateTime(anio, 12, 31));
                }
                // Merges journal records into the day list with the same two-bit rule as the
                // callback overload.
                foreach (CLS_SatCfdiDiarioInfo item in ListCFDIDiario)
                {
                    if (item.TipoComprobante == CLS_SatCfdiDiarioInfo.Tipo.Emitidos)
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadEmitidosSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                    }
                    else
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadRecibidoSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                    }
                }


                //Companias                    
                CLS_CompaniaBAL CompaniaBAL = new CLS_CompaniaBAL();
                CLS_CompaniaInfo CompaniaInfo = CompaniaBAL.GetCompaniaInfo();
                // The company RFC is required for the emitted and received split, so a missing
                // company record throws.
                if (CompaniaInfo == null)
                    throw new Exception("Falta configurar los datos de la empresa");

                string sentencia;
                string sentencia2;
                if (mes != 0)
                {
                    sentencia = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCEmisorSAT)) = '{3}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc.Trim()));
                    sentencia2 = GLOBAL.CONFIG.LicenseSerial.Contains("CLNT-DEMO-XXX0-0000") ?
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{3}'  group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc)) :
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{0}-{1}-{2}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{3}' and ltrim(rtrim(RFCEmisorSAT)) <> '{3}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, mes, DateTime.DaysInMonth(anio, mes), EscaparTexto(CompaniaInfo.Rfc));
                }
                else
                {
                    sentencia = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCEmisorSAT)) = ltrim(rtrim('{1}')) group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc));
                    sentencia2 = GLOBAL.CONFIG.LicenseSerial.Contains("CLNT-DEMO-XXX0-0000") ?
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{1}'  group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc.Trim())) :
                      string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-01-01' and '{0}-12-31' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{1}' and ltrim(rtrim(RFCEmisorSAT)) <> '{1}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anio, EscaparTexto(CompaniaInfo.Rfc.Trim()));
                }


                // Both count queries run against the system connection from the global
                // configuration.
                DataTable tabla = SqlHelper.ExecuteDatatable(sentencia, GLOBAL.CONFIG.SystemConnectionString);
                Int32 cantidad;
                foreach (DataRow row in tabla.Rows)
                {
                    _fecha = System.Convert.ToDateTime(row["Fecha"]);
                    cantidad = System.Convert.ToInt32(row["cantidad"]);
                    Datos.Find(x => x.Fecha == _fecha).CantidadEmitidosBD = cantidad;
                }

                tabla = SqlHelper.ExecuteDatatable(sentencia2, GLOBAL.CONFIG.SystemConnectionString);

                foreach (DataRow row in tabla.Rows)
                {
                    _fecha = System.Convert.ToDateTime(row["Fecha"]);
                    cantidad = System.Convert.ToInt32(row["cantidad"]);
                    Datos.Find(x => x.Fecha == _fecha).CantidadRecibidosBD = cantidad;
                }

                return Datos;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Consultar: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Obtiene por dia la cantidad de CFDI en el SAT y en el sistema para un RFC.
        /// </summary>
        public List<Diario> GetDataMultiEmp(Int32 mesinicial, Int32 mesfinal, Int32 anioinicio, Int32 aniofin, CLS_BackgroundCallBack CallBack,string rfc, string ConeccionSucursales,bool aux=false)
        {
            try
            {

                // Unlike GetData, this method builds the day list over several years and can start
                // it before January of anioinicio.
                List<Diario> Datos = new List<Diario>();
                DateTime _fecha;
                int diasXmes = 0;
                // With aux the list starts on 1 October of the year before anioinicio, and the
                // days up to 1 January are added before the day count worked out below.
                // The day count starts at January of anioinicio whatever mesinicial is.
                if (aux)
                {
                    _fecha = new DateTime(anioinicio - 1, 10, 1);
                    diasXmes = (new DateTime(anioinicio, 1, 1) - _fecha).Days;
                }
                else
                    _fecha = new DateTime(anioinicio, 1, 1);

                // For example, when anioinicio equals aniofin and mesfinal is 3 in a non-leap
                // year, only the h == aniofin branch runs and it adds 31+28+31 = 90. With aux, the
                // 92 days from October to December come first, giving 182 entries starting on
                // October 1.
                for (int h = anioinicio; h <= aniofin; h++)
                {
                    // The last year adds only months 1 through mesfinal. The two other branches
                    // both add full years and produce the same total.
                    if (h == aniofin)
                    {
                        for (int i = 1; i <= mesfinal; i++)
                        {
                            diasXmes += DateTime.DaysInMonth(h, i);
                        }
                    }
                    else if (h == anioinicio)
                    {
                        for (int i = 1; i <= 12; i++)
                        {
                            diasXmes += DateTime.DaysInMonth(h, i);
                        }
                    }
                    else
                    {
                        for (int i = 1; i <= 12; i++)
                        {
                            diasXmes += DateTime.DaysInMonth(h, i);
                        }
                    }
                }

                // The journal read and the count queries below start at mesinicial. Days in the
                // list before that month therefore keep zero counts and Ninguno flags.
                for (int j = 0; j < diasXmes; j++)
                {
                    Datos.Add(new Diario(_fecha));
                    _fecha = _fecha.AddDays(1);
                }

                
                // The RFC is appended to the progress title so each company's step can be told
                // apart.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "CFDI SAT - "+rfc,
                    MssgDet = "Consultando en base al cfdi diario. "
                });

                CLS_SatCfdiDiario_BAL DiarioBAL = new CLS_SatCfdiDiario_BAL();
                List<CLS_SatCfdiDiarioInfo> ListCFDIDiario;
                // The branch connection serves both the journal read and the system count queries.
                string ConeccionAudita = ConeccionSucursales;
                
                    // The journal range runs from day 1 of mesinicial in anioinicio to the last
                    // day of mesfinal in aniofin. The call also re-resolves the journal header
                    // table through this connection.
                    ListCFDIDiario = DiarioBAL.GetEntityObjectByRankMultiEmpresa(new DateTime(anioinicio, mesinicial, 1), new DateTime(aniofin, mesfinal, DateTime.DaysInMonth(aniofin, mesfinal)), ConeccionAudita);
                

                // Same flag merge as in GetData: a type already marked by the other type becomes
                // Ambos.
                foreach (CLS_SatCfdiDiarioInfo item in ListCFDIDiario)
                {
                    if (item.TipoComprobante == CLS_SatCfdiDiarioInfo.Tipo.Emitidos)
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadEmitidosSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                        }
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Recibidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Emitidos);
                    }
                    else
                    {
                        Datos.Find(x => x.Fecha == item.Fecha).CantidadRecibidoSAT = item.Cantidad;
                        if (item.MasQuinientos)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos = (Datos.Find(x => x.Fecha == item.Fecha).MasQuinientos == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        if (item.Actualizado)
                        {
                            Datos.Find(x => x.Fecha == item.Fecha).Actualizado = (Datos.Find(x => x.Fecha == item.Fecha).Actualizado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                        }
                        Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado = (Datos.Find(x => x.Fecha == item.Fecha).AnalisisExecutado == Diario.TiposComprobante.Emitidos ? Diario.TiposComprobante.Ambos : Diario.TiposComprobante.Recibidos);
                    }
                }

                //Companias                    
                CLS_CompaniaBAL CompaniaBAL = new CLS_CompaniaBAL();
                // Only the presence of the company record is checked here; the RFC used in the
                // queries comes from the rfc argument.
                CLS_CompaniaInfo CompaniaInfo = CompaniaBAL.GetCompaniaInfo();
                if (CompaniaInfo == null)
                    throw new Exception("Falta configurar los datos de la empresa");

                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "SHOWSPLASH",
                    MssgGral = "CFDI en el sistema - " + rfc,
                    MssgDet = "Consultando los CFDI ya en el sistema. "
                });

                // Single quotes in the RFC are doubled before the value goes into the SQL
                // literals.
                string RFCBusqueda = EscaparTexto(rfc);
               
                    // One query covers the whole span from day 1 of mesinicial in anioinicio to
                    // the last day of mesfinal in aniofin.
                    string sentencia = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{2}-{3}-{4}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCEmisorSAT)) = '{5}' group by (Convert(date,FechaFacturacionSAT)) order by fecha", anioinicio, mesinicial, aniofin, mesfinal, DateTime.DaysInMonth(aniofin, mesfinal), RFCBusqueda);
                    // The received count always excludes self-issued invoices; it has no
                    // license-dependent form as GetData does.
                    string sentencia2 = string.Format(@"select Convert(date,FechaFacturacionSAT) as Fecha, count(num_doc) as cantidad from gMaestrasat where NUM_DOC>0 and (Convert(date,FechaFacturacionSAT)) between '{0}-{1}-01' and '{2}-{3}-{4}' and LEN(UUIDSAT) = 36 AND ltrim(rtrim(RFCReceptorSAT)) = '{5}' AND ltrim(rtrim(RFCEmisorSAT)) <> '{5}'  group by (Convert(date,FechaFacturacionSAT)) order by fecha", anioinicio, mesinicial, aniofin, mesfinal, DateTime.DaysInMonth(aniofin, mesfinal), RFCBusqueda);
                    // Counts are read from the branch connection, the same one used for the
                    // journal.
                    DataTable tabla = SqlHelper.ExecuteDatatable(sentencia, ConeccionSucursales);

                    foreach (DataRow row in tabla.Rows)
                    {
                        _fecha = System.Convert.ToDateTime(row["Fecha"]);
                        Int32 cantidad = System.Convert.ToInt32(row["cantidad"]);
                        Datos.Find(x => x.Fecha == _fecha).CantidadEmitidosBD = cantidad;
                    }

                    tabla = SqlHelper.ExecuteDatatable(sentencia2, ConeccionSucursales);

                    foreach (DataRow row in tabla.Rows)
                    {
                        _fecha = System.Convert.ToDateTime(row["Fecha"]);
                        Int32 cantidad = System.Convert.ToInt32(row["cantidad"]);
                        Datos.Find(x => x.Fecha == _fecha).CantidadRecibidosBD = cantidad;
                    }
                
                return Datos;
            }
            catch (Exception exc)
            {
                // Errors are rethrown with the prefix "GetDataMultiEmp: ".
                throw new Exception(string.Format("GetDataMultiEmp: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Turns each Diario into one row holding both totals, the month as two-digit text, the
        /// project name and a suggested action in Msj. The branches are tested in order: equal and
        /// fully analysed, analysis missing or system ahead without a flag, system ahead with a
        /// +500 flag, and SAT ahead. Status is 1 only when Msj is exactly "OK".
        /// </summary>
        private DataSet generarRecomendacionesMultiEmpresa(List<Diario> _Datos,string NameProject)
        {
            try
            {

                DataTable Dto = new DataTable();
                Dto.Columns.Add("Fecha", typeof(DateTime));
                Dto.Columns.Add("SAT", typeof(int));
                Dto.Columns.Add("BD", typeof(int));
                Dto.Columns.Add("Status", typeof(int));
                Dto.Columns.Add("Mes", typeof(string));
                Dto.Columns.Add("Proyecto", typeof(string));
                Dto.Columns.Add("Msj");


                foreach (var item in _Datos)
                {
                    DataRow Fila = Dto.NewRow();
                    // Totals add both sides; for example, SAT 120 emitted + 30 received = 150 and
                    // system 100 + 30 = 130.
                    int DatosSAT = item.CantidadEmitidosSAT + item.CantidadRecibidoSAT;
                    int DatosBD = item.CantidadEmitidosBD + item.CantidadRecibidosBD;
                    Fila["Fecha"] = item.Fecha;
                    Fila["SAT"] = DatosSAT;
                    Fila["BD"] = DatosBD;
                    Fila["Mes"] = item.Fecha.ToString("MM");
                    Fila["Proyecto"] = NameProject;
                    // "OK" needs equal totals and journal records for both types on that day.
                    // Equal totals with only one type analysed fall through to the next branch.
                    if ((DatosSAT == DatosBD) && (item.AnalisisExecutado == Diario.TiposComprobante.Ambos))
                    {
                        Fila["Msj"] = "OK";
                    }
                    else if ((item.AnalisisExecutado != Diario.TiposComprobante.Ambos) || ((DatosBD > DatosSAT) && (item.MasQuinientos == Diario.TiposComprobante.Ninguno)))
                    {
                        // Generic metadata analysis is suggested when the day has no journal
                        // record at all, or when both types have more invoices in the system than
                        // in SAT.
                        if ((item.AnalisisExecutado == Diario.TiposComprobante.Ninguno) || ((item.CantidadEmitidosSAT<item.CantidadEmitidosBD) && (item.CantidadRecibidoSAT < item.CantidadRecibidosBD)) )
                        {
                            Fila["Msj"] = "Analizar por Metadatos";
                        }
                        else
                        {
                            // Emitted-only analysis needs the emitted side ahead in the system and
                            // no change date recorded for emitted. Received-only analysis needs
                            // the journal to cover received alone. Any other combination leaves
                            // Msj unset.
                            if ((item.AnalisisExecutado == Diario.TiposComprobante.Emitidos || item.AnalisisExecutado == Diario.TiposComprobante.Ambos) && (item.Actualizado != Diario.TiposComprobante.Emitidos && item.Actualizado != Diario.TiposComprobante.Ambos) && (item.CantidadEmitidosSAT < item.CantidadEmitidosBD))
                            {
                                Fila["Msj"] = "Analizar por Metadatos [E]";
                            }
                            else if (item.AnalisisExecutado == Diario.TiposComprobante.Recibidos && (item.CantidadRecibidoSAT < item.CantidadRecibidosBD))
                            {
                                Fila["Msj"] = "Analizar por Metadatos [R]";
                            }
                        }
                    }
                    else if ((DatosBD > DatosSAT) && (item.MasQuinientos != Diario.TiposComprobante.Ninguno))
                    {
                        if (((item.CantidadEmitidosSAT != item.CantidadEmitidosBD) && (item.MasQuinientos != Diario.TiposComprobante.Recibidos)))
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                        else if ((item.MasQuinientos != Diario.TiposComprobante.Emitidos) && (item.CantidadRecibidoSAT != item.CantidadRecibidosBD))
                        {
                            Fila["Msj"] = "Metadatos[WS] [R]";
                        }
                    }
                    else if (DatosBD < DatosSAT)
                    {
                        // When both sides are short and the SAT total is under 2000, one combined
                        // message is used. Otherwise the first short side decides, emitted before
                        // received.
                        if ((item.CantidadEmitidosSAT > item.CantidadEmitidosBD) && (item.CantidadRecibidoSAT > item.CantidadRecibidosBD) && (item.CantidadEmitidosSAT + item.CantidadRecibidoSAT < 2000))
                        {
                            Fila["Msj"] = "Descarga <2000";
                        }
                        else if (item.CantidadEmitidosSAT > item.CantidadEmitidosBD)
                            Fila["Msj"] = (item.CantidadEmitidosSAT > 2000 ? "Descarga por WS [E]" : "Descarga <2000 [E]");
                        else if (item.CantidadRecibidoSAT > item.CantidadRecibidosBD)
                            Fila["Msj"] = (item.CantidadRecibidoSAT > 2000 ? "Descarga por WS [R]" : "Descarga <2000 [R]");

                        // Overrides the message when both totals are non-zero and the gap is under
                        // 2000. For example, SAT 150, system 144 and Actualizado Ninguno give a
                        // gap of 6, 6 % 3 == 0, so "Analizar por Metadatos"; a gap of 7 gives
                        // "Descarga UUID".
                        if ((DatosSAT != 0 && DatosBD != 0) && (DatosSAT - DatosBD) < 2000)
                            Fila["Msj"] = (((DatosSAT - DatosBD) % 3 != 0 || item.Actualizado != Diario.TiposComprobante.Ninguno) ? "Descarga UUID" : "Analizar por Metadatos");
                    }
                    // An unset Msj is DBNull, whose text is empty, so such a day gets Status 0.
                    Fila["Status"] = (Fila["Msj"].ToString() == "OK" ? 1 : 0);
                    Dto.Rows.Add(Fila);
                }

                DataSet Datos = new DataSet();
                Datos.Tables.Add(Dto);

                return Datos;
            }
            catch (Exception exc)
            {
                // The message is passed on without a method prefix.
                throw new Exception(string.Format("{0}", exc.Message));
            }
        }
        /// <summary>
        /// Applies the same decision order as the multi-company version, with "+500" wording in the
        /// download messages. It also fills a second table, Dt500, with per-day counts for both
        /// sides and the +500 flag, related to the first table by date.
        /// </summary>
        private DataSet generarRecomendaciones(List<Diario> _Datos)
        {
            try
            {

                DataTable Dto = new DataTable();
                Dto.Columns.Add("Fecha", typeof(DateTime));
                Dto.Columns.Add("SAT", typeof(int));
                Dto.Columns.Add("BD", typeof(int));
                Dto.Columns.Add("Status", typeof(int));
                Dto.Columns.Add("Mes", typeof(string));
                Dto.Columns.Add("Msj");

                // Detail table with one row per day, keyed by the same Fecha as Dto.
                DataTable Dt500 = new DataTable();
                Dt500.Columns.Add("Fecha", typeof(DateTime));
                Dt500.Columns.Add("EmitidoSAT", typeof(int));
                Dt500.Columns.Add("RecibidoSAT", typeof(int));
                Dt500.Columns.Add("EmitidosBD", typeof(int));
                Dt500.Columns.Add("RecibidosBD", typeof(int));
                Dt500.Columns.Add("Msj5");
                Dt500.Columns.Add("+500",typeof(short));

                foreach (var item in _Datos)
                {

                    DataRow Fila = Dto.NewRow();
                    DataRow Fila05 = Dt500.NewRow();
                    Fila05["Fecha"] = item.Fecha;
                    Fila05["EmitidoSAT"] = item.CantidadEmitidosSAT;
                    Fila05["RecibidoSAT"] = item.CantidadRecibidoSAT;
                    Fila05["EmitidosBD"] = item.CantidadEmitidosBD;
                    Fila05["RecibidosBD"] = item.CantidadRecibidosBD;
                    // Maps the two-bit MasQuinientos to a message: Ninguno gives an empty string,
                    // and Ambos gives the text naming both sides.
                    Fila05["Msj5"] = (item.MasQuinientos == Diario.TiposComprobante.Ninguno ? "" : item.MasQuinientos == Diario.TiposComprobante.Emitidos ? "Análisis de Emitidos supero más de 500 comprobantes en un segundo." :
                                                    item.MasQuinientos == Diario.TiposComprobante.Recibidos ? "Análisis de Recibidos supero más de 500 comprobantes en un segundo." : "Análisis de Emitidos y Recibidos superaron más de 500 comprobantes en un segundo.");
                    // Stores the flag's numeric value: 0 none, 1 emitted, 2 received, 3 both.
                    Fila05["+500"] = (short)item.MasQuinientos;
                    Dt500.Rows.Add(Fila05);

                    int DatosSAT = item.CantidadEmitidosSAT + item.CantidadRecibidoSAT;
                    int DatosBD = item.CantidadEmitidosBD + item.CantidadRecibidosBD;
                    Fila["Fecha"] = item.Fecha;
                    Fila["SAT"] = DatosSAT;
                    Fila["BD"] = DatosBD;
                    Fila["Mes"] = item.Fecha.ToString("MM");


                    // "OK" needs equal totals and journal records for both types; every other Msj
                    // gives Status 0.
                    if ((DatosSAT == DatosBD) && (item.AnalisisExecutado == Diario.TiposComprobante.Ambos))
                    {
                        Fila["Msj"] = "OK";
                    }
                    else if ((item.AnalisisExecutado != Diario.TiposComprobante.Ambos) || ((DatosBD > DatosSAT) && (item.MasQuinientos == Diario.TiposComprobante.Ninguno)))
                    {
                        if ((item.AnalisisExecutado == Diario.TiposComprobante.Ninguno) || ((item.CantidadEmitidosSAT<item.CantidadEmitidosBD) && (item.CantidadRecibidoSAT < item.CantidadRecibidosBD)) )
                        {
                            Fila["Msj"] = "Analizar por Metadatos";
                        }
                        else
                        {
                            if ((item.AnalisisExecutado == Diario.TiposComprobante.Emitidos || item.AnalisisExecutado == Diario.TiposComprobante.Ambos) && (item.Actualizado != Diario.TiposComprobante.Emitidos && item.Actualizado != Diario.TiposComprobante.Ambos) && (item.CantidadEmitidosSAT < item.CantidadEmitidosBD))
                            {
                                Fila["Msj"] = "Analizar por Metadatos [E]";
                            }
                            else if (item.AnalisisExecutado == Diario.TiposComprobante.Recibidos && (item.CantidadRecibidoSAT < item.CantidadRecibidosBD))
                            {
                                Fila["Msj"] = "Analizar por Metadatos [R]";
                            }
                        }
                    }
                    else if ((DatosBD > DatosSAT) && (item.MasQuinientos != Diario.TiposComprobante.Ninguno))
                    {
                        if (((item.CantidadEmitidosSAT != item.CantidadEmitidosBD) && (item.MasQuinientos != Diario.TiposComprobante.Recibidos)))
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                        else if ((item.MasQuinientos != Diario.TiposComprobante.Emitidos && (item.CantidadRecibidoSAT != item.CantidadRecibidosBD)))
                        {
                            Fila["Msj"] = "Metadatos[WS] [R]";
                        }
                    }
                    else if (DatosBD < DatosSAT)
                    {
                        // Both sides short and a SAT total under 2000 give the combined message;
                        // otherwise the first short side decides, using the 2000 limit.
                        if ((item.CantidadEmitidosSAT > item.CantidadEmitidosBD) && (item.CantidadRecibidoSAT > item.CantidadRecibidosBD) && (item.CantidadEmitidosSAT + item.CantidadRecibidoSAT < 2000))
                        {
                            Fila["Msj"] = "Descarga +500";
                        }
                        else if (item.CantidadEmitidosSAT > item.CantidadEmitidosBD)
                            Fila["Msj"] = (item.CantidadEmitidosSAT > 2000 ? "Descarga por WS [E]" : "Descarga +500 [E]");
                        else if (item.CantidadRecibidoSAT > item.CantidadRecibidosBD)
                            Fila["Msj"] = (item.CantidadRecibidoSAT > 2000 ? "Descarga por WS [R]" : "Descarga +500 [R]");

                        // Overrides the message when both totals are non-zero and the gap is under
                        // 2000. For example, SAT 150 against system 100 ends as "Descarga UUID".
                        if ((DatosSAT != 0 && DatosBD != 0) && (DatosSAT - DatosBD) < 2000)
                            Fila["Msj"] = (DatosBD > DatosSAT ? "Analizar por Metadatos" : "Descarga UUID");
                    }
                    Fila["Status"] = (Fila["Msj"].ToString() == "OK" ? 1 : 0);
                    Dto.Rows.Add(Fila);
                }

                DataSet Datos = new DataSet();
                Datos.Tables.Add(Dto);
                Datos.Tables.Add(Dt500);



                // The "Detalles" relation links each summary row to its detail row by Fecha.
                // Passing false creates no constraints, so the parent Fecha column is not forced
                // to be unique.
                System.Data.DataRelation relacionDetalles = new System.Data.DataRelation("Detalles",
                Dto.Columns["Fecha"], Dt500.Columns["Fecha"], false);

                Datos.Relations.Add(relacionDetalles);

                return Datos;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("{0}", exc.Message));
            }
        }

        /// <summary>
        /// Alternate rules for the web-service path. The detail table gets counts only, and the
        /// branches point to per-type metadata queries or UUID downloads instead of generic
        /// analysis.
        /// </summary>
        private DataSet generarRecomendacionesWS(List<Diario> _Datos)
        {
            try
            {

                DataTable Dto = new DataTable();
                Dto.Columns.Add("Fecha", typeof(DateTime));
                Dto.Columns.Add("SAT", typeof(int));
                Dto.Columns.Add("BD", typeof(int));
                Dto.Columns.Add("Status", typeof(int));
                Dto.Columns.Add("Mes", typeof(string));
                Dto.Columns.Add("Msj");

                DataTable Dt500 = new DataTable();
                Dt500.Columns.Add("Fecha", typeof(DateTime));
                Dt500.Columns.Add("EmitidoSAT", typeof(int));
                Dt500.Columns.Add("RecibidoSAT", typeof(int));
                Dt500.Columns.Add("EmitidosBD", typeof(int));
                Dt500.Columns.Add("RecibidosBD", typeof(int));
                Dt500.Columns.Add("Msj5");
                Dt500.Columns.Add("+500",typeof(short));

                foreach (var item in _Datos)
                {

                    DataRow Fila = Dto.NewRow();
                    DataRow Fila05 = Dt500.NewRow();
                    Fila05["Fecha"] = item.Fecha;
                    Fila05["EmitidoSAT"] = item.CantidadEmitidosSAT;
                    Fila05["RecibidoSAT"] = item.CantidadRecibidoSAT;
                    Fila05["EmitidosBD"] = item.CantidadEmitidosBD;
                    Fila05["RecibidosBD"] = item.CantidadRecibidosBD;
                    // Msj5 and +500 are not set here, so both stay DBNull in the detail table.
                    Dt500.Rows.Add(Fila05);

                    int DatosSAT = item.CantidadEmitidosSAT + item.CantidadRecibidoSAT;
                    int DatosBD = item.CantidadEmitidosBD + item.CantidadRecibidosBD;
                    Fila["Fecha"] = item.Fecha;
                    Fila["SAT"] = DatosSAT;
                    Fila["BD"] = DatosBD;
                    Fila["Mes"] = item.Fecha.ToString("MM");


                    // "OK" again needs equal totals and journal records for both types.
                    if ((DatosSAT == DatosBD) && (item.AnalisisExecutado == Diario.TiposComprobante.Ambos))
                    {
                        Fila["Msj"] = "OK";
                    }
                    else if ((item.AnalisisExecutado != Diario.TiposComprobante.Ambos) || DatosBD > DatosSAT && DatosBD != 0)
                    {
                        // With no journal record and no +500 flag, the emitted metadata query is
                        // suggested first.
                        if (item.AnalisisExecutado == Diario.TiposComprobante.Ninguno && item.MasQuinientos == Diario.TiposComprobante.Ninguno)
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                        else if (item.AnalisisExecutado == Diario.TiposComprobante.Emitidos && item.MasQuinientos == Diario.TiposComprobante.Emitidos && item.CantidadEmitidosSAT == 0)
                        {
                            Fila["Msj"] = "Metadatos[WS] [R]";
                        }
                        else if (item.AnalisisExecutado == Diario.TiposComprobante.Recibidos && item.MasQuinientos == Diario.TiposComprobante.Recibidos && item.CantidadRecibidoSAT == 0)
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                        else if (item.AnalisisExecutado == Diario.TiposComprobante.Emitidos && item.AnalisisExecutado != Diario.TiposComprobante.Ambos)
                        {
                            Fila["Msj"] = "Metadatos[WS] [R]";
                        }
                        else if (item.AnalisisExecutado == Diario.TiposComprobante.Recibidos && item.AnalisisExecutado != Diario.TiposComprobante.Ambos)
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                        else if (item.CantidadRecibidoSAT < item.CantidadRecibidosBD)
                        {
                            Fila["Msj"] = "Metadatos[WS] [R]";
                        }
                        else if (item.CantidadEmitidosSAT < item.CantidadEmitidosBD)
                        {
                            Fila["Msj"] = "Metadatos[WS] [E]";
                        }
                    }
                    else if (DatosBD < DatosSAT)
                    {
                        // Same size split as the other rule sets, with 2000 as the limit between a
                        // web-service download and a smaller one.
                        if ((item.CantidadEmitidosSAT > item.CantidadEmitidosBD) && (item.CantidadRecibidoSAT > item.CantidadRecibidosBD) && (item.CantidadRecibidoSAT + item.CantidadEmitidosSAT < 2000))
                        {
                            Fila["Msj"] = "Descarga +500";
                        }
                        else if (item.CantidadEmitidosSAT > item.CantidadEmitidosBD)
                        {
                            Fila["Msj"] = (item.CantidadEmitidosSAT > 2000 ? "Descarga por WS [E]" : "Descarga +500 [E]");
                        }
                        else if (item.CantidadRecibidoSAT > item.CantidadRecibidosBD)
                        {
                            Fila["Msj"] = (item.CantidadRecibidoSAT > 2000 ? "Descarga por WS [R]" : "Descarga +500 [R]");
                        }



                        // Per-side override when both totals are non-zero: a side short by less
                        // than 2000 gets a UUID download, emitted checked first. For example,
                        // emitted 500 in SAT against 480 in the system gives "Descarga UUID [E]"
                        // even when received is also short.
                        if (DatosSAT != 0 && DatosBD != 0)
                        {
                            if (item.CantidadEmitidosSAT > item.CantidadEmitidosBD && (item.CantidadEmitidosSAT - item.CantidadEmitidosBD) < 2000)
                            {
                                Fila["Msj"] = "Descarga UUID [E]";
                            }
                            else if ((item.CantidadRecibidoSAT > item.CantidadRecibidosBD) && (item.CantidadRecibidoSAT - item.CantidadRecibidosBD) < 2000)
                            {
                                Fila["Msj"] = "Descarga UUID [R]";
                            }
                        }
                    }
                    else
                    {
                        Fila["Msj"] = "OK";
                    }
                    // Status is 1 only when Msj is "OK".
                    Fila["Status"] = (Fila["Msj"].ToString() == "OK" ? 1 : 0);
                    Dto.Rows.Add(Fila);
                }

                DataSet Datos = new DataSet();
                Datos.Tables.Add(Dto);
                Datos.Tables.Add(Dt500);



                System.Data.DataRelation relacionDetalles = new System.Data.DataRelation("Detalles",
                Dto.Columns["Fecha"], Dt500.Columns["Fecha"], false);

                // Same "Detalles" relation by Fecha as in generarRecomendaciones, without
                // constraints.
                Datos.Relations.Add(relacionDetalles);

                return Datos;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("{0}", exc.Message));
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, A'B becomes A''B, and null stays null.
        /// </summary>
        private static string EscaparTexto(string Valor)
        {
            return Valor == null ? null : Valor.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Per-day aggregate that the GetData methods fill and the recommendation builders read.
        /// Its three TiposComprobante properties are two-bit sets combined as in GetData.
        /// </summary>
        public class Diario
        {
            /// <summary>
            /// Starts each day with zero counts and every flag at Ninguno, so a day with no data
            /// reads as not analysed.
            /// </summary>
            public Diario(DateTime Fecha)
            {
                this.Fecha = Fecha;
                CantidadEmitidosSAT = 0;
                CantidadRecibidoSAT = 0;
                CantidadEmitidosBD = 0;
                CantidadRecibidosBD = 0;
                this.AnalisisExecutado = Diario.TiposComprobante.Ninguno;
                this.Actualizado = Diario.TiposComprobante.Ninguno;
                this.MasQuinientos = Diario.TiposComprobante.Ninguno;
            }

            /// <summary>
            /// Lookup key for every Find in the GetData methods, compared with DateTime equality,
            /// time part included.
            /// </summary>
            public DateTime Fecha { get; set; }

            public int CantidadEmitidosSAT { get; set; }

            public int CantidadRecibidoSAT { get; set; }

            public int CantidadEmitidosBD { get; set; }

            public int CantidadRecibidosBD { get; set; }

            /// <summary>
            /// Types that have a journal record for this day, whatever its count.
            /// </summary>
            public TiposComprobante AnalisisExecutado { get; set; }

            /// <summary>
            /// Types whose journal record has a change date in FHA_CAMBIO.
            /// </summary>
            public TiposComprobante Actualizado { get; set; }
            //Solo si los Resultados son Ambos 1 Emitidos 2 Recibidos y Ambos 3
            public TiposComprobante MasQuinientos { get; set; }

            
            /// <summary>
            /// Emitidos and Recibidos are separate bits, so Ambos is 3. This lets the merge in
            /// GetData combine the two sides, and lets the +500 column store the value as a short.
            /// </summary>
            public enum TiposComprobante
            {
                Ninguno = 0,
                Emitidos = 1,
                Recibidos = 2,
                Ambos = Emitidos + Recibidos,
            }
        }
    }
}
