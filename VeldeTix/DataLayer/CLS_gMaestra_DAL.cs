/*
 * Reads header rows for a given month, year and list of origins with composed SQL, and turns each
 * row into a CLS_gMaestraInfo. The two query methods resolve physical table names through
 * CLS_MAESTRA.GetHeaderTableName. They run two scalar checks on the system connection to decide
 * whether the current user's series and branch restrictions apply, build the SELECT column by
 * column from a FieldNames map, and run it with a 900-second timeout. GetEntityObjects maps each
 * DataRow to an entity, and GetEntityObjects3 copies one entity into a new one. Caller text
 * reaches the SQL only through EscapeSqlLiteral or FormatSqlLiteralList, which reparses and
 * re-quotes the origin list.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using VeldeTix.EntityObjects;
using static LORVAVEX.PROCNASA.GLOBAL;
using System.Text;

namespace VeldeTix.DataLayer
{
    /// <summary>
    /// Holds the connection string and a default field-name map. Each query call builds its own
    /// CLS_MAESTRA for name lookups, so the only per-call state kept on the instance is
    /// HeaderTableName, which GetEntityObjectsbyMesAño2 overwrites on every call.
    /// </summary>
    public class CLS_gMaestra_DAL
    {
        public const string m_BookName = "gMaestra";
        public const string m_BookNameOperacion = "gMaestraOperacion";
        public const string m_BookNameOperacionENC = "gOperacionENC";

        /// <summary>
        /// Empty until GetEntityObjectsbyMesAño2 stores in it the physical table resolved for
        /// BookName; later calls replace it.
        /// </summary>
        private string HeaderTableName = string.Empty;
        /// <summary>
        /// Filled by the constructor from CONFIG.SystemConnectionString when that is non-empty;
        /// otherwise it stays null until a caller sets ConnectionString.
        /// </summary>
        private string m_ConnectionString;

        /// <summary>
        /// Default map exposed through FieldName; the query and mapping methods take their own
        /// FieldNames argument and do not read this field.
        /// </summary>
        private CLS_gMaestraInfo.FieldNames m_fieldName = new CLS_gMaestraInfo.FieldNames();

      

        /// <summary>
        /// GetEntityObjectsbyMesAño2 resolves its header table from this name. It also compares the
        /// name to the literal "gMaestraSAT" to pick the fuel-statement book, so an override
        /// returning another name makes it look up "EstadoDeCuentaCombustibleSAT" instead.
        /// </summary>
        public virtual string BookName
        {
            get { return "gMaestraSAT"; }
        }

        /// <summary>
        /// Virtual so a derived class can supply a different book name; nothing in this class reads
        /// it.
        /// </summary>
        public virtual string BookNameOperacion
        {
            get { return "gMaestraOperacionSAT"; }
        }

        /// <summary>
        /// Virtual like the other book names; nothing in this class reads it.
        /// </summary>
        public virtual string BookNameOperacionENC
        {
            get { return "gOperacionENCSAT"; }
        }

        /// <summary>
        /// GetEntityObjectsbyMesAño2 uses this for the table-name lookups and the main query, and
        /// GetEntityObjectsbyMesAño uses it only for the main query. The two access-check scalars
        /// always go to CONFIG.SystemConnectionString instead.
        /// </summary>
        public string ConnectionString
        {
            get { return m_ConnectionString; }
            set { m_ConnectionString = value; }
        }

        /// <summary>
        /// Virtual, so a derived class can hand out a different column map while the field stays
        /// the same.
        /// </summary>
        public virtual CLS_gMaestraInfo.FieldNames FieldName
        {
            get { return m_fieldName; }
        }

        #region Constructors


      

        /// <summary>
        /// Takes the system connection when it is set; if it is null or empty, ConnectionString
        /// must be assigned before a query runs.
        /// </summary>
        public CLS_gMaestra_DAL()
        {
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                this.ConnectionString = CONFIG.SystemConnectionString;
            }
        }

        #endregion Constructors

       
        /// <summary>
        /// Returns header rows joined with Divisas whose month column equals Mes, whose year column
        /// equals Anio written as a quoted literal, and whose origin is in Origen, after the user
        /// access filter. An empty list comes back when the header table name cannot be resolved or
        /// the query yields no rows. Any failure is rethrown as a plain Exception carrying only the
        /// message.
        /// </summary>
        public List<CLS_gMaestraInfo> GetEntityObjectsbyMesAño2(string Mes, int Anio, bool IncludeXML, CLS_gMaestraInfo.FieldNames FieldName, string Origen = "'Clientes','Proveedores','Recibos de Nómina'")
        {
            try
            {
                // Unlike GetEntityObjectsbyMesAño, the lookup object uses this instance's
                // connection string rather than the system one.
                CLS_MAESTRA DAL = new CLS_MAESTRA
                {
                    ConnectionString = m_ConnectionString
                };
                // If the resolved name is null or empty, the whole query block is skipped and the
                // method falls through to the empty list.
                HeaderTableName = DAL.GetHeaderTableName(BookName);
                string HeaderTableNameENC = DAL.GetHeaderTableName("gComprobanteSATENC");
                string HeaderTableNameRecibos = DAL.GetHeaderTableName("gRecibosSAT");
                string HeaderTableCombustibles = string.Empty;
                string HeaderTableDivisas = DAL.GetHeaderTableName("Divisas");
                // The fuel-statement table name depends on which header book this instance serves.
                if (BookName== "gMaestraSAT")
                    HeaderTableCombustibles = DAL.GetHeaderTableName("EstadoDeCuentaCombustible");
                else
                    HeaderTableCombustibles = DAL.GetHeaderTableName("EstadoDeCuentaCombustibleSAT");
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Client and payroll rows form one branch of the access filter, and supplier
                    // rows form the other. Each branch gets its own optional restriction below,
                    // and the two are ORed together.
                    string strOrigen = string.Format("Maestra.{0} IN ('Clientes','Recibos de Nómina')", FieldName.Origen);
                    string strOrigen2 = string.Format("Maestra.{0} = 'Proveedores'", FieldName.Origen);

                    string strSucursal;
                    string strRetorno;

                    // The scalar returns 1 only when the 'aud_userserie' block is active ('A') in
                    // dbconf_bloq and the current user has at least one Aud_UserSerie row with
                    // num_doc > 0; otherwise it returns 0. Quotes in the user's initials are
                    // doubled so they stay inside the literal.
                    strRetorno = string.Format("if exists(select cve_bloq from dbconf_bloq where des_bloq = 'aud_userserie' and Estatus = 'A') and exists(select num_doc from Aud_UserSerie where AsignadoAUsuario = '{0}' and num_doc > 0) select 1; else select 0;", EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                    int xIntValue = Convert.ToInt32(SqlHelper.ExecuteScalar(strRetorno, CONFIG.SystemConnectionString));

                    // When the series restriction is on, client and payroll rows are limited to
                    // the series assigned to the user. Supplier rows are not affected by this
                    // restriction.
                    if (xIntValue > 0)
                        strOrigen += string.Format(" and Maestra.{0} in (select UserSerie.Serie from Aud_UserSerie UserSerie where UserSerie.AsignadoAusuario = '{1}' and UserSerie.num_doc > 0)", FieldName.Serie, EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));

                    // The branch check runs only when the Folio column name is not "FolioSAT"
                    // (compared ignoring case). When it applies, supplier rows are limited to the
                    // user's assigned branches.
                    if(string.Compare(FieldName.Folio, "FolioSAT", true) != 0)
                    {
                        strRetorno = string.Format("if exists(select cve_bloq from dbconf_bloq where des_bloq = 'aud_usersucursal' and Estatus = 'A') and exists(select num_doc from Aud_UserSucursal where AsignadoAUsuario = '{0}' and num_doc > 0) select 1; else select 0;", EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                        xIntValue = Convert.ToInt32(SqlHelper.ExecuteScalar(strRetorno, CONFIG.SystemConnectionString));
                        if (xIntValue > 0)
                            strOrigen2 += string.Format(" and Maestra.{0} in (select UserSucursal.Sucursal from Aud_UserSucursal UserSucursal where UserSucursal.AsignadoAusuario = '{1}' and UserSucursal.num_doc > 0)", FieldName.Sucursal, EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));

                    }

                    // With both restrictions off this yields " AND ((Maestra.<Origen> =
                    // 'Proveedores') or (Maestra.<Origen> IN ('Clientes','Recibos de Nómina')))".
                    // Because it is ANDed after the Origen IN list, a row must pass both
                    // conditions.
                    strSucursal = string.Format(" AND (({0}) or ({1}))", strOrigen2, strOrigen);
                    // Columns carry the MAESTRA alias because the FROM clause also joins Divisas.
                    sb.AppendLine(string.Format("SELECT MAESTRA.{0}, MAESTRA.{1}, MAESTRA.{2}, MAESTRA.{3}, MAESTRA.{4},",
                                                                FieldName.ID, FieldName.AgrupacionId, FieldName.Año, FieldName.Cancelado, FieldName.CanceladoContabilizado));
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1}, MAESTRA.{2}, MAESTRA.{3},",
                                                                FieldName.ClaveNomina, FieldName.FechaFacturacion, FieldName.FechaGeneracionPoliza, FieldName.FechaPago));
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1}, MAESTRA.{2}, MAESTRA.{3}, MAESTRA.{4},",
                                                                FieldName.FechaTimbrado, FieldName.Folio, FieldName.IdPDF, FieldName.Informacion, FieldName.IsValid));
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1}, MAESTRA.{2}, MAESTRA.{3}, MAESTRA.{4},",
                                                                FieldName.Iva, FieldName.Mes, FieldName.Moneda, FieldName.Origen, FieldName.PeriodicidadPago));
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1}, MAESTRA.{2}, MAESTRA.{3}, MAESTRA.{4},",
                                                                FieldName.PolizaGenerada, FieldName.RazonSocialEmisor, FieldName.RazonSocialReceptor, FieldName.RFCEmisor, FieldName.RFCReceptor));
                    // TipoComprobante is lowered and aliased back to its own name, so
                    // GetEntityObjects still finds it under the same column key.
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1}, LOWER(MAESTRA.{2}) AS {2}, MAESTRA.{3}, MAESTRA.{4},",
                                                                FieldName.Serie, FieldName.Subtotal, FieldName.TipoComprobante, FieldName.TipoDeCambio, FieldName.TipoNomina));
                    sb.AppendLine(string.Format("MAESTRA.{0}, MAESTRA.{1},",
                                                                FieldName.Total, FieldName.uuid));
                    sb.AppendLine(string.Format("MAESTRA.{0},",
                                                                FieldName.AcuseCancelado));
                    sb.AppendLine(string.Format("MAESTRA.{0},", FieldName.Descuento));
                    sb.AppendLine(string.Format("MAESTRA.{0},MAESTRA.{1},", FieldName.ISHPorcentaje, FieldName.ISHImporte));
                    sb.AppendLine(string.Format("MAESTRA.{0},", FieldName.VersionCFDI));
                    sb.AppendLine(string.Format("MAESTRA.{0},", FieldName.FormaDePago));
                    // MetodoDePago ends without a comma, and every later column starts with a
                    // leading comma. That lets IncludeXML add or omit a column without leaving a
                    // dangling comma before FROM.
                    sb.AppendLine(string.Format("MAESTRA.{0}", FieldName.MetodoDePago));

                    sb.AppendLine(string.Format(",MAESTRA.{0}", FieldName.MontoPago));
                    // XML is optional because GetEntityObjects checks that the column exists
                    // before reading it.
                    if (IncludeXML)
                        sb.AppendLine(string.Format(",MAESTRA.{0}", FieldName.XML));

                    // GetEntityObjects reads this column as "TipoOperacionDIV".
                    // DataColumnCollection name lookup ignores case when the name is unambiguous,
                    // so the uppercase alias still matches.
                    sb.AppendLine(",divisas.tipodeoperacion as TIPOOPERACIONDIV" );



                    // The placeholders are: {0} header table, {1} escaped Mes, {2} Anio, {3} month
                    // column, {4} year column, {5} origin column, {6} re-quoted origin list, {7}
                    // access filter, {10} Divisas table. The left outer join keeps header rows
                    // with no Divisas match, where TIPOOPERACIONDIV is null. Each matching Divisas
                    // row produces its own result row, so one header row can yield several
                    // entities.
                    sb.AppendLine(string.Format(@"FROM {0} Maestra
                        left outer join {10} Divisas on Maestra.num_doc = Divisas.idgmaestrasat
                        WHERE (MAESTRA.NUM_DOC > 0) AND ({4} = '{2}') AND ({3} = '{1}') AND ({5} IN ({6})){7}", HeaderTableName, EscapeSqlLiteral(Mes), Anio, FieldName.Mes, FieldName.Año, FieldName.Origen, FormatSqlLiteralList(Origen), strSucursal, HeaderTableCombustibles, FieldName.uuid , HeaderTableDivisas));
                    //Envía a consultar la maestra con los parámetros

                    DataTable dt = SqlHelper.ExecuteDatatable(sb.ToString(), m_ConnectionString, 900);

                    // Verifica si la tabla contiene datos, si los hay,  setea las propiedades del objeto
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // One entity per result row, in the order the database returns them.
                        List<CLS_gMaestraInfo> dataEntityObject = new List<CLS_gMaestraInfo>();
                        foreach (DataRow row in dt.Rows)
                            dataEntityObject.Add(GetEntityObjects(row, FieldName));
                        return dataEntityObject;
                    }
                }
            }
            catch (Exception ee)
            {
                // Only the message survives; callers receive a base Exception, whatever type was
                // thrown inside.
                throw new Exception(ee.Message);
            }

            // Reached when the header table name is empty or the query returns null or zero rows.
            return new List<CLS_gMaestraInfo>();
        }

        /// <summary>
        /// Applies the same month, year, origin and access filters as GetEntityObjectsbyMesAño2,
        /// but without the Divisas join or column aliases. Table names are always resolved for the
        /// fixed book "gMaestraSAT" on the system connection, whatever BookName returns, and the
        /// main query runs on this.ConnectionString. Returns an empty list when nothing is found,
        /// and wraps failures the same way.
        /// </summary>
        public List<CLS_gMaestraInfo> GetEntityObjectsbyMesAño(string Mes, int Anio, bool IncludeXML,
                                                CLS_gMaestraInfo.FieldNames FieldName,
                                                string Origen = "'Clientes','Proveedores','Recibos de Nómina'")
        {
            try
            {
                string regresa = string.Empty;
                string nombreLibro = "gMaestraSAT";
                // Name lookups here always go to the system connection, not to ConnectionString.
                CLS_MAESTRA ObjDataMaestra = new CLS_MAESTRA { ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString };
                regresa = ObjDataMaestra.GetHeaderTableName(nombreLibro);
                string HeaderTableNameENC = ObjDataMaestra.GetHeaderTableName("gComprobanteSATENC");
                string HeaderTableNameRecibos = ObjDataMaestra.GetHeaderTableName("gRecibosSAT");
                StringBuilder sb = new StringBuilder();

                // An unresolved table name skips the query, and an empty list is returned.
                if (!string.IsNullOrEmpty(regresa))
                {
                    string strOrigen = string.Format("Maestra.{0} IN ('Clientes','Recibos de Nómina')", FieldName.Origen);
                    string strOrigen2 = string.Format("Maestra.{0} = 'Proveedores'", FieldName.Origen);

                    string strSucursal;
                    string strRetorno;

                    // Same active-block and assignment check as in GetEntityObjectsbyMesAño2: 1
                    // turns the series restriction on, 0 leaves it off.
                    strRetorno = string.Format("if exists(select cve_bloq from dbconf_bloq where des_bloq = 'aud_userserie' and Estatus = 'A') and exists(select num_doc from Aud_UserSerie where AsignadoAUsuario = '{0}' and num_doc > 0) select 1; else select 0;", EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                    int xIntValue = Convert.ToInt32(SqlHelper.ExecuteScalar(strRetorno, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));

                    if (xIntValue > 0)
                        strOrigen += string.Format(" and Maestra.{0} in (select UserSerie.Serie from Aud_UserSerie UserSerie where UserSerie.AsignadoAusuario = '{1}' and UserSerie.num_doc > 0)", FieldName.Serie, EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));

                    // As in the other query, the branch restriction is skipped when the Folio
                    // column is named "FolioSAT", ignoring case.
                    if (string.Compare(FieldName.Folio, "FolioSAT", true) != 0)
                    {
                        strRetorno = string.Format("if exists(select cve_bloq from dbconf_bloq where des_bloq = 'aud_usersucursal' and Estatus = 'A') and exists(select num_doc from Aud_UserSucursal where AsignadoAUsuario = '{0}' and num_doc > 0) select 1; else select 0;", EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));
                        xIntValue = Convert.ToInt32(SqlHelper.ExecuteScalar(strRetorno, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));
                        if (xIntValue > 0)
                            strOrigen2 += string.Format(" and Maestra.{0} in (select UserSucursal.Sucursal from Aud_UserSucursal UserSucursal where UserSucursal.AsignadoAusuario = '{2}' and UserSucursal.num_doc > 0)", FieldName.Sucursal, FieldName.Serie, EscapeSqlLiteral(LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales));

                    }

                    strSucursal = string.Format(" AND (({0}) or ({1}))", strOrigen2, strOrigen);
                    // Columns are unqualified here because only the header table is in the FROM
                    // clause.
                    sb.AppendLine(string.Format("SELECT {0}, {1}, {2}, {3}, {4},",
                                                                FieldName.ID, FieldName.AgrupacionId, FieldName.Año, FieldName.Cancelado, FieldName.CanceladoContabilizado));
                    sb.AppendLine(string.Format("{0}, {1}, {2}, {3},",
                                                                FieldName.ClaveNomina, FieldName.FechaFacturacion, FieldName.FechaGeneracionPoliza, FieldName.FechaPago));
                    sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4},",
                                                                FieldName.FechaTimbrado, FieldName.Folio, FieldName.IdPDF, FieldName.Informacion, FieldName.IsValid));
                    sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4},",
                                                                FieldName.Iva, FieldName.Mes, FieldName.Moneda, FieldName.Origen, FieldName.PeriodicidadPago));
                    sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4},",
                                                                FieldName.PolizaGenerada, FieldName.RazonSocialEmisor, FieldName.RazonSocialReceptor, FieldName.RFCEmisor, FieldName.RFCReceptor));
                    // Lowered and aliased back to its own name, as in the joined query, so the
                    // mapper finds the same key.
                    sb.AppendLine(string.Format("{0}, {1}, LOWER({2}) AS {2}, {3}, {4},",
                                                                FieldName.Serie, FieldName.Subtotal, FieldName.TipoComprobante, FieldName.TipoDeCambio, FieldName.TipoNomina));
                    sb.AppendLine(string.Format("{0}, {1},",
                                                                FieldName.Total, FieldName.uuid));
                    sb.AppendLine(string.Format("{0},",
                                                                FieldName.AcuseCancelado));
                    sb.AppendLine(string.Format("{0},", FieldName.Descuento));
                    sb.AppendLine(string.Format("{0},{1},", FieldName.ISHPorcentaje, FieldName.ISHImporte));
                    sb.AppendLine(string.Format("{0},", FieldName.VersionCFDI));
                    sb.AppendLine(string.Format("{0},", FieldName.FormaDePago));
                    // The same leading-comma layout as the joined query, so the optional XML
                    // column can be left out cleanly.
                    sb.AppendLine(string.Format("{0}", FieldName.MetodoDePago));

                    sb.AppendLine(string.Format(",{0}", FieldName.MontoPago));
                    if (IncludeXML)
                        sb.AppendLine(string.Format(",{0}", FieldName.XML));

                    // Same placeholder layout as the joined query, with {0} being the looked-up
                    // table. No TIPOOPERACIONDIV column is selected, so entities from this method
                    // leave TipoOperacion_Divisas unset.
                    sb.AppendLine(string.Format("FROM {0} Maestra WHERE (NUM_DOC > 0) AND ({4} = '{2}') AND ({3} = '{1}') AND ({5} IN ({6})){7}", regresa, EscapeSqlLiteral(Mes), Anio, FieldName.Mes, FieldName.Año, FieldName.Origen, FormatSqlLiteralList(Origen), strSucursal));
                    //Envía a consultar la maestra con los parámetros
                    DataTable dt = SqlHelper.ExecuteDatatable(sb.ToString(), this.ConnectionString, 900);

                    // Verifica si la tabla contiene datos, si los hay,  setea las propiedades del objeto
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // One entity per row, in result order; GetEntityObjects turns a missing
                        // required column into an exception.
                        List<CLS_gMaestraInfo> dataEntityObject = new List<CLS_gMaestraInfo>();
                        foreach (DataRow row in dt.Rows)
                            dataEntityObject.Add(GetEntityObjects(row, FieldName));
                        return dataEntityObject;
                    }
                }
            }
            catch (Exception ee)
            {
                throw new Exception(ee.Message);
            }

            return new List<CLS_gMaestraInfo>();
        }

        /// <summary>
        /// Maps one result row to a new entity. Core columns are read by name straight away, so a
        /// row lacking one makes DataRow throw, and that error is rewrapped. Optional columns are
        /// first checked with Columns.Contains. A DBNull value leaves the property at the default
        /// set by the CLS_gMaestraInfo constructor, and conversions use Convert, so a value that
        /// cannot be converted also ends in the wrapped exception.
        /// </summary>
        public CLS_gMaestraInfo GetEntityObjects(DataRow Row, CLS_gMaestraInfo.FieldNames fieldName)
        {
            try
            {
                CLS_gMaestraInfo entityObject = new CLS_gMaestraInfo();
                CLS_gMaestraInfo item = entityObject;
                if (!IsDBNull(Row[fieldName.FechaTimbrado])) item.FechaTimbrado = Convert.ToDateTime(Row[fieldName.FechaTimbrado]);
                if (!IsDBNull(Row[fieldName.Folio])) item.Folio = Row[fieldName.Folio].ToString();
                if (!IsDBNull(Row[fieldName.ID])) item.ID = Convert.ToInt32(Row[fieldName.ID]);
                if (!IsDBNull(Row[fieldName.Iva])) item.Iva = Convert.ToDouble(Row[fieldName.Iva]);
                if (!IsDBNull(Row[fieldName.Origen])) item.Origen = Row[fieldName.Origen].ToString();
                if (!IsDBNull(Row[fieldName.RazonSocialEmisor])) item.RazonSocialEmisor = Row[fieldName.RazonSocialEmisor].ToString();
                if (!IsDBNull(Row[fieldName.RazonSocialReceptor])) item.RazonSocialReceptor = Row[fieldName.RazonSocialReceptor].ToString();
                if (!IsDBNull(Row[fieldName.RFCEmisor])) item.RFCEmisor = Row[fieldName.RFCEmisor].ToString();
                if (!IsDBNull(Row[fieldName.RFCReceptor])) item.RFCReceptor = Row[fieldName.RFCReceptor].ToString();
                if (!IsDBNull(Row[fieldName.Serie])) item.Serie = Row[fieldName.Serie].ToString();
                if (!IsDBNull(Row[fieldName.Subtotal])) item.Subtotal = Convert.ToDouble(Row[fieldName.Subtotal]);
                if (!IsDBNull(Row[fieldName.Total])) item.Total = Convert.ToDouble(Row[fieldName.Total]);
                if (!IsDBNull(Row[fieldName.uuid])) item.uuid = Row[fieldName.uuid].ToString();
                // XML is present only when the query was built with IncludeXML, so its existence
                // is checked before it is read.
                if (Row.Table.Columns.Contains(fieldName.XML))
                {
                    if (!IsDBNull(Row[fieldName.XML]))
                        item.XML = Row[fieldName.XML].ToString();
                }
                // IdPDF uses a direct cast, so the stored value must already be a boxed Int32. The
                // other integer fields go through Convert.ToInt32, which also accepts other
                // numeric types.
                if (!IsDBNull(Row[fieldName.IdPDF])) item.IdPDF = (int)Row[fieldName.IdPDF];
                if (!IsDBNull(Row[fieldName.TipoComprobante])) item.TipoComprobante = Row[fieldName.TipoComprobante].ToString();
                if (!IsDBNull(Row[fieldName.AgrupacionId])) item.AgrupacionId = Convert.ToInt32(Row[fieldName.AgrupacionId]);
                if (!IsDBNull(Row[fieldName.Año])) item.Año = Convert.ToInt32(Row[fieldName.Año]);
                if (!IsDBNull(Row[fieldName.Mes])) item.Mes = Row[fieldName.Mes].ToString();
                if (!IsDBNull(Row[fieldName.Cancelado])) item.Cancelado = Convert.ToBoolean(Row[fieldName.Cancelado]);
                if (!IsDBNull(Row[fieldName.Moneda])) item.Moneda = Row[fieldName.Moneda].ToString();
                if (!IsDBNull(Row[fieldName.TipoDeCambio])) item.TipoDeCambio = Convert.ToDouble(Row[fieldName.TipoDeCambio]);
                if (!IsDBNull(Row[fieldName.Informacion])) item.Informacion = Row[fieldName.Informacion].ToString();
                if (!IsDBNull(Row[fieldName.IsValid])) item.IsValid = Convert.ToBoolean(Row[fieldName.IsValid]);
                if (!IsDBNull(Row[fieldName.ClaveNomina])) item.ClaveNomina = Row[fieldName.ClaveNomina].ToString();
                if (!IsDBNull(Row[fieldName.TipoNomina])) item.TipoNomina = Row[fieldName.TipoNomina].ToString();
                if (!IsDBNull(Row[fieldName.PeriodicidadPago])) item.PeriodicidadPago = Row[fieldName.PeriodicidadPago].ToString();
                if (!IsDBNull(Row[fieldName.FechaPago])) item.FechaPago = Convert.ToDateTime(Row[fieldName.FechaPago]);
                if (!IsDBNull(Row[fieldName.PolizaGenerada])) item.PolizaGenerada = Convert.ToBoolean(Row[fieldName.PolizaGenerada]);
                if (!IsDBNull(Row[fieldName.FechaGeneracionPoliza])) item.FechaGeneracionPoliza = Convert.ToDateTime(Row[fieldName.FechaGeneracionPoliza]);
                if (!IsDBNull(Row[fieldName.FechaFacturacion])) item.FechaFacturacion = Convert.ToDateTime(Row[fieldName.FechaFacturacion]);
                if (!IsDBNull(Row[fieldName.CanceladoContabilizado])) item.CanceladoContabilizado = Convert.ToBoolean(Row[fieldName.CanceladoContabilizado]);
                if (!IsDBNull(Row[fieldName.ISHPorcentaje])) item.ISHPorcentaje = Convert.ToDouble(Row[fieldName.ISHPorcentaje]);
                if (!IsDBNull(Row[fieldName.ISHImporte])) item.ISHImporte = Convert.ToDouble(Row[fieldName.ISHImporte]);
                if (!IsDBNull(Row[fieldName.VersionCFDI])) item.VersionCFDI = Row[fieldName.VersionCFDI].ToString();
                if (!IsDBNull(Row[fieldName.FormaDePago])) item.FormaDePago = Row[fieldName.FormaDePago].ToString();
                if (!IsDBNull(Row[fieldName.MetodoDePago])) item.MetodoDePago = Row[fieldName.MetodoDePago].ToString();
                // MontoPago is converted to decimal, while the other amounts in this method are
                // converted to double.
                if (Row.Table.Columns.Contains(fieldName.MontoPago))
                    if (!IsDBNull(Row[fieldName.MontoPago])) item.MontoPago = Convert.ToDecimal(Row[fieldName.MontoPago]);
                // Neither query in this class selects EstatusSAT, FechaIniSAT or FechaUltSAT, so
                // they are filled only when a caller passes a row whose table has these columns.
                if (Row.Table.Columns.Contains(fieldName.EstatusSAT))
                    if (!IsDBNull(Row[fieldName.EstatusSAT])) item.EstatusSAT = Row[fieldName.EstatusSAT].ToString();
                if (Row.Table.Columns.Contains(fieldName.FechaIniSAT))
                    if (!IsDBNull(Row[fieldName.FechaIniSAT])) item.FechaIniSAT = Row[fieldName.FechaIniSAT].ToString();
                if (Row.Table.Columns.Contains(fieldName.FechaUltSAT))
                    if (!IsDBNull(Row[fieldName.FechaUltSAT])) item.FechaUltSAT = Row[fieldName.FechaUltSAT].ToString();
                // Addenda is looked up by a literal column name rather than through the field map.
                if (Row.Table.Columns.Contains("Addenda"))
                    if (!IsDBNull(Row["Addenda"])) item.Addenda = Convert.ToBoolean(Row["Addenda"]);

                // Cancellation and status-change dates are optional columns, read only when the
                // row's table has them.
                if (Row.Table.Columns.Contains(fieldName.FechaCancelacion))
                    if (!IsDBNull(Row[fieldName.FechaCancelacion])) item.FechaCancelacion = Convert.ToDateTime(Row[fieldName.FechaCancelacion]);


                if (Row.Table.Columns.Contains(fieldName.FechaCambioEstatus))
                    if (!IsDBNull(Row[fieldName.FechaCambioEstatus])) item.FechaCambioEstatus = Convert.ToDateTime(Row[fieldName.FechaCambioEstatus]);
                if (Row.Table.Columns.Contains(fieldName.LugarExpedicion))
                    if (!IsDBNull(Row[fieldName.LugarExpedicion])) item.LugarExpedicion = Row[fieldName.LugarExpedicion].ToString();
                // Both queries select Descuento, but it is still guarded so rows from other tables
                // without it map without error.
                if (Row.Table.Columns.Contains(fieldName.Descuento))
                    if (!IsDBNull(Row[fieldName.Descuento])) item.Descuento = Convert.ToDouble(Row[fieldName.Descuento]);
                if (Row.Table.Columns.Contains(fieldName.DeduccionImporteSAT))
                    if (!IsDBNull(Row[fieldName.DeduccionImporteSAT])) item.DeduccionImporteSAT = Convert.ToDouble(Row[fieldName.DeduccionImporteSAT]);



                // The five observation fields and numOrden are optional columns, copied as text
                // when present.
                if (Row.Table.Columns.Contains(fieldName.Observaciones1))
                    if (!IsDBNull(Row[fieldName.Observaciones1])) item.Observaciones1 = Row[fieldName.Observaciones1].ToString();
                if (Row.Table.Columns.Contains(fieldName.Observaciones2))
                    if (!IsDBNull(Row[fieldName.Observaciones2])) item.Observaciones2 = Row[fieldName.Observaciones2].ToString();
                if (Row.Table.Columns.Contains(fieldName.Observaciones3))
                    if (!IsDBNull(Row[fieldName.Observaciones3])) item.Observaciones3 = Row[fieldName.Observaciones3].ToString();
                if (Row.Table.Columns.Contains(fieldName.Observaciones4))
                    if (!IsDBNull(Row[fieldName.Observaciones4])) item.Observaciones4 = Row[fieldName.Observaciones4].ToString();
                if (Row.Table.Columns.Contains(fieldName.Observaciones5))
                    if (!IsDBNull(Row[fieldName.Observaciones5])) item.Observaciones5 = Row[fieldName.Observaciones5].ToString();

                if (Row.Table.Columns.Contains(fieldName.numOrden))
                    if (!IsDBNull(Row[fieldName.numOrden])) item.numOrden = Row[fieldName.numOrden].ToString();

                // The ECC fields use literal column names; neither query in this class selects
                // them.
                if (Row.Table.Columns.Contains("UUIDECC"))
                    if (!IsDBNull(Row["UUIDECC"])) item.UUID_ECCombustible = Row["UUIDECC"].ToString();

                if (Row.Table.Columns.Contains("TipoOperacionECC"))
                    if (!IsDBNull(Row["TipoOperacionECC"])) item.TipoOperacion_ECCombustible = Row["TipoOperacionECC"].ToString();

                if (Row.Table.Columns.Contains("NumeroDeCuentaECC"))
                    if (!IsDBNull(Row["NumeroDeCuentaECC"])) item.NumeroDeCuenta_ECCombustible = Row["NumeroDeCuentaECC"].ToString();

                if (Row.Table.Columns.Contains("SubTotalECC"))
                    if (!IsDBNull(Row["SubTotalECC"])) item.SubTotal_ECCombustible = Convert.ToDouble(Row["SubTotalECC"]);

                if (Row.Table.Columns.Contains("TotalECC"))
                    if (!IsDBNull(Row["TotalECC"])) item.Total_ECCombustible = Convert.ToDouble(Row["TotalECC"]);

                // Matches the TIPOOPERACIONDIV alias from GetEntityObjectsbyMesAño2 through
                // case-insensitive column lookup; rows from the unjoined query skip this.
                if (Row.Table.Columns.Contains("TipoOperacionDIV"))
                    if (!IsDBNull(Row["TipoOperacionDIV"])) item.TipoOperacion_Divisas = Row["TipoOperacionDIV"].ToString();
                return entityObject;
            }
            catch (Exception ee)
            {
                throw new Exception(ee.Message);
            }
        }


        /// <summary>
        /// Builds a new entity and copies each property of the given one into it, running most
        /// values through Convert or ToString. Each guard compares the property with DBNull.Value,
        /// so it passes unless the property itself holds that value; boxed value types never do. A
        /// null string property still passes, and its ToString call then throws, which is rewrapped
        /// like any other failure. A null argument fails the same way.
        /// </summary>
        public CLS_gMaestraInfo GetEntityObjects3(CLS_gMaestraInfo fieldName)
        {
            try
            {
                CLS_gMaestraInfo entityObject = new CLS_gMaestraInfo();
                CLS_gMaestraInfo item = entityObject;
                // FechaTimbrado is copied as is, while the later date fields go through
                // Convert.ToDateTime.
                if (!IsDBNull(fieldName.FechaTimbrado)) item.FechaTimbrado = fieldName.FechaTimbrado;
                if (!IsDBNull(fieldName.Folio)) item.Folio = fieldName.Folio.ToString();
                if (!IsDBNull(fieldName.ID)) item.ID = Convert.ToInt32(fieldName.ID);
                if (!IsDBNull(fieldName.Iva)) item.Iva = Convert.ToDouble(fieldName.Iva);
                if (!IsDBNull(fieldName.Origen)) item.Origen = fieldName.Origen.ToString();
                if (!IsDBNull(fieldName.RazonSocialEmisor)) item.RazonSocialEmisor = fieldName.RazonSocialEmisor.ToString();
                if (!IsDBNull(fieldName.RazonSocialReceptor)) item.RazonSocialReceptor = fieldName.RazonSocialReceptor.ToString();
                if (!IsDBNull(fieldName.RFCEmisor)) item.RFCEmisor = fieldName.RFCEmisor.ToString();
                if (!IsDBNull(fieldName.RFCReceptor)) item.RFCReceptor = fieldName.RFCReceptor.ToString();
                if (!IsDBNull(fieldName.Serie)) item.Serie = fieldName.Serie.ToString();
                if (!IsDBNull(fieldName.Subtotal)) item.Subtotal = Convert.ToDouble(fieldName.Subtotal);
                if (!IsDBNull(fieldName.Total)) item.Total = Convert.ToDouble(fieldName.Total);
                if (!IsDBNull(fieldName.uuid)) item.uuid = fieldName.uuid.ToString();
                if (!IsDBNull(fieldName.XML))
                {
                    if (!IsDBNull(fieldName.XML)) item.XML = fieldName.XML.ToString();
                }
                if (!IsDBNull(fieldName.IdPDF)) item.IdPDF = Convert.ToInt32(fieldName.IdPDF);
                if (!IsDBNull(fieldName.TipoComprobante)) item.TipoComprobante = fieldName.TipoComprobante.ToString();
                if (!IsDBNull(fieldName.AgrupacionId)) item.AgrupacionId = Convert.ToInt32(fieldName.AgrupacionId);
                if (!IsDBNull(fieldName.Año)) item.Año = Convert.ToInt32(fieldName.Año);
                if (!IsDBNull(fieldName.Mes)) item.Mes = fieldName.Mes.ToString();
                if (!IsDBNull(fieldName.Cancelado)) item.Cancelado = Convert.ToBoolean(fieldName.Cancelado);
                if (!IsDBNull(fieldName.Moneda)) item.Moneda = fieldName.Moneda.ToString();
                if (!IsDBNull(fieldName.TipoDeCambio)) item.TipoDeCambio = Convert.ToDouble(fieldName.TipoDeCambio);
                if (!IsDBNull(fieldName.Informacion)) item.Informacion = fieldName.Informacion.ToString();
                if (!IsDBNull(fieldName.IsValid)) item.IsValid = Convert.ToBoolean(fieldName.IsValid);
                if (!IsDBNull(fieldName.ClaveNomina)) item.ClaveNomina = fieldName.ClaveNomina.ToString();
                if (!IsDBNull(fieldName.TipoNomina)) item.TipoNomina = fieldName.TipoNomina.ToString();
                if (!IsDBNull(fieldName.PeriodicidadPago)) item.PeriodicidadPago = fieldName.PeriodicidadPago.ToString();
                if (!IsDBNull(fieldName.FechaPago)) item.FechaPago = Convert.ToDateTime(fieldName.FechaPago);
                if (!IsDBNull(fieldName.PolizaGenerada)) item.PolizaGenerada = Convert.ToBoolean(fieldName.PolizaGenerada);
                if (!IsDBNull(fieldName.FechaGeneracionPoliza)) item.FechaGeneracionPoliza = Convert.ToDateTime(fieldName.FechaGeneracionPoliza);
                if (!IsDBNull(fieldName.FechaFacturacion)) item.FechaFacturacion = Convert.ToDateTime(fieldName.FechaFacturacion);
                if (!IsDBNull(fieldName.CanceladoContabilizado)) item.CanceladoContabilizado = Convert.ToBoolean(fieldName.CanceladoContabilizado);
                if (!IsDBNull(fieldName.ISHPorcentaje)) item.ISHPorcentaje = Convert.ToDouble(fieldName.ISHPorcentaje);
                if (!IsDBNull(fieldName.ISHImporte)) item.ISHImporte = Convert.ToDouble(fieldName.ISHImporte);
                if (!IsDBNull(fieldName.VersionCFDI)) item.VersionCFDI = fieldName.VersionCFDI.ToString();
                if (!IsDBNull(fieldName.FormaDePago)) item.FormaDePago = fieldName.FormaDePago.ToString();
                if (!IsDBNull(fieldName.MetodoDePago)) item.MetodoDePago = fieldName.MetodoDePago.ToString();
                // MontoPago is converted to decimal here, as in GetEntityObjects.
                if (!IsDBNull(fieldName.MontoPago)) item.MontoPago = Convert.ToDecimal(fieldName.MontoPago);
                if (!IsDBNull(fieldName.EstatusSAT)) item.EstatusSAT = fieldName.EstatusSAT.ToString();
                if (!IsDBNull(fieldName.FechaIniSAT)) item.FechaIniSAT = fieldName.FechaIniSAT.ToString();
                if (!IsDBNull(fieldName.FechaUltSAT)) item.FechaUltSAT = fieldName.FechaUltSAT.ToString();
                if (!IsDBNull(fieldName.Addenda)) item.Addenda = Convert.ToBoolean(fieldName.Addenda);

                if (!IsDBNull(fieldName.FechaCancelacion))
                    item.FechaCancelacion = Convert.ToDateTime(fieldName.FechaCancelacion);

                if (!IsDBNull(fieldName.FechaCambioEstatus))
                    item.FechaCambioEstatus = Convert.ToDateTime(fieldName.FechaCambioEstatus);
                if (!IsDBNull(fieldName.LugarExpedicion))
                    item.LugarExpedicion = fieldName.LugarExpedicion.ToString();
                if (!IsDBNull(fieldName.Descuento))
                    item.Descuento = Convert.ToDouble(fieldName.Descuento);
                if (!IsDBNull(fieldName.DeduccionImporteSAT))
                    item.DeduccionImporteSAT = Convert.ToDouble(fieldName.DeduccionImporteSAT);
                if (!IsDBNull(fieldName.Observaciones1))
                    item.Observaciones1 = fieldName.Observaciones1.ToString();
                if (!IsDBNull(fieldName.Observaciones2))
                    item.Observaciones2 = fieldName.Observaciones2.ToString();
                if (!IsDBNull(fieldName.Observaciones3))
                    item.Observaciones3 = fieldName.Observaciones3.ToString();
                if (!IsDBNull(fieldName.Observaciones4))
                    item.Observaciones4 = fieldName.Observaciones4.ToString();
                if (!IsDBNull(fieldName.Observaciones5))
                    item.Observaciones5 = fieldName.Observaciones5.ToString();

                if (!IsDBNull(fieldName.numOrden))
                    item.numOrden = fieldName.numOrden.ToString();

                // The ECC values are assigned without any conversion, unlike the fields above.
                if (!IsDBNull(fieldName.UUID_ECCombustible))
                    item.UUID_ECCombustible = fieldName.UUID_ECCombustible;

                if (!IsDBNull(fieldName.TipoOperacion_ECCombustible))
                    item.TipoOperacion_ECCombustible = fieldName.TipoOperacion_ECCombustible;

                if (!IsDBNull(fieldName.NumeroDeCuenta_ECCombustible))
                    item.NumeroDeCuenta_ECCombustible = fieldName.NumeroDeCuenta_ECCombustible;

                if (!IsDBNull(fieldName.SubTotal_ECCombustible))
                    item.SubTotal_ECCombustible = fieldName.SubTotal_ECCombustible;

                if (!IsDBNull(fieldName.Total_ECCombustible))
                    item.Total_ECCombustible = fieldName.Total_ECCombustible;
                return entityObject;
            }
            catch (Exception ee)
            {
                throw new Exception(ee.Message);
            }
        }
        #region Métodos

        /// <summary>
        /// Compares by reference with the DBNull.Value singleton, so null and every other value
        /// return false. Both mapping methods rely on this check.
        /// </summary>
        public bool IsDBNull(object Expression)
        {
            if (Expression == DBNull.Value)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' SQL literal; for example
        /// ab'c becomes ab''c. Null stays null, and string.Format then writes it as empty text.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses a comma-separated list of single-quoted values, where '' stands for one quote
        /// inside a value, and rebuilds it with each value escaped again. For example, the default
        /// "'Clientes','Proveedores','Recibos de Nómina'" yields the same three values joined by
        /// commas without spaces. Null or blank input gives an empty string. Any other shape throws
        /// ArgumentException naming "Origen".
        /// </summary>
        private static string FormatSqlLiteralList(string list)
        {
            string text = list ?? string.Empty;
            List<string> values = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i >= text.Length) break;
                // Each value must open with a quote after optional whitespace; for example, a bare
                // Clientes fails here.
                if (text[i] != '\'') throw new ArgumentException("Lista de origen no válida.", "Origen");
                i++;
                StringBuilder value = new StringBuilder();
                bool closed = false;
                while (i < text.Length)
                {
                    // A quote followed by another quote is an embedded quote: one quote is kept
                    // and both are skipped. A lone quote closes the value.
                    if (text[i] == '\'')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '\'')
                        {
                            value.Append('\'');
                            i += 2;
                            continue;
                        }
                        i++;
                        closed = true;
                        break;
                    }
                    value.Append(text[i]);
                    i++;
                }
                // Input ending inside a value, such as "'abc", has no closing quote and is
                // rejected.
                if (!closed) throw new ArgumentException("Lista de origen no válida.", "Origen");
                // Quotes kept from '' pairs are doubled again here, so "'a''b'" comes back as
                // "'a''b'".
                values.Add("'" + EscapeSqlLiteral(value.ToString()) + "'");
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                // After a value only a comma or the end may follow, so "'a' 'b'" is rejected. A
                // trailing comma is accepted: for "'a'," the loop then finds the end and returns
                // "'a'".
                if (i < text.Length)
                {
                    if (text[i] != ',') throw new ArgumentException("Lista de origen no válida.", "Origen");
                    i++;
                }
            }
            // Commas join the rebuilt values with no spaces.
            return string.Join(",", values);
        }

        #endregion Métodos
    }
}
