/*
 * Adds the GMAESTRASAT book to the shared book data-access class. It exports cancelled SAT
 * receipts to an Oracle table, reads and updates rows of the SQL Server book, installs and runs
 * two report stored procedures, and deletes receipts together with their dependent rows. The
 * Oracle export opens its own connection, while the SQL Server methods use the inherited
 * ConnectionString, a connection string from the caller, or the caller's transaction.
 * UpdateCalendarioPago and GetEntityObjectsByUUIDFenreVik both overwrite the shared
 * HeaderTableName field before they use it. ExecDeleteUUIDs reads #UUIDEXISTENTES, so it must run
 * on the same transaction after CreateTableUUIDS_TMP has created and filled that table, and before
 * DROPTableUUIDS_TMP.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections;
using System.Data;
using System.Text;
using System.Collections.Generic;

using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;
using DevExpress.XtraSplashScreen;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : CLS_gMaestraDAL
	{
		#region Members

		/// <summary>
		/// Physical header table resolved from BookName. Each call to UpdateCalendarioPago or
		/// GetEntityObjectsByUUIDFenreVik reassigns it, so it holds whatever the last such call
		/// found.
		/// </summary>
		private string HeaderTableName = string.Empty;

		#endregion
		#region Overrides of Properties

		/// <summary>
		/// Book key used both to resolve the header table through CLS_MAESTRA and to address the
		/// row in Functions.UpdateinBook.
		/// </summary>
		public override string BookName
        {
            get	{ return "GMAESTRASAT";	}
        }

        /// <summary>
        /// Builds a fresh CLS_gMaestraSATFieldNames on each access, so field lookups such as
        /// FieldName.Observaciones1 resolve against the SAT-specific name set.
        /// </summary>
        public override CLS_gMaestraInfo.FieldNames FieldName
        {
            get	{ return new CLS_gMaestraSATFieldNames(); }
		}

        #endregion Overrides of Properties

		/// <summary>
		/// Runs ListaUUIDs as a query against Oracle and loads the result into a table named
		/// TablaCancelaciones. Each DT_Aud row whose UUIDSAT is not already in that result is
		/// appended, marked "Exportado" and inserted within one ReadCommitted transaction. The
		/// method returns DT_Aud carrying those marks, and exceptions are rethrown with only their
		/// message.
		/// </summary>
		public DataTable GetCanceladosOracle(string m_Servidor, string m_protocolo, string m_puerto, string m_Service_Name, string m_database, string m_usuario, string m_password, string ListaUUIDs, DataTable DT_Aud, SplashScreenManager SP, string TablaCancelaciones)
		{
			StringBuilder sql = new StringBuilder();
			DataTable OrigenDatos;
			string strUUIDsAud = string.Empty;

			// Builds an Oracle descriptor from its parts: protocol, host and port inside ADDRESS,
			// and the service name inside CONNECT_DATA, with a 60-second connection timeout.
			OracleConnection Conn = new OracleConnection(String.Format(@"Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=(SERVICE_NAME={3})));User Id = {4}; Password = {5}; Connection Timeout=60; ", m_protocolo, m_Servidor, m_puerto, m_Service_Name, m_usuario, m_password));

			try
			{
				DataSet DS_Conexion = new DataSet();
				DataSet DS_Final = new DataSet();

				Conn.Open();

                OracleCommand Comando = new OracleCommand();
				Comando.Connection = Conn;
				// ListaUUIDs holds the whole SELECT text. Its result must include FACT_UUID,
				// FACT_FCARGA, FACT_HCARGA and FACT_FCANC, because the new rows below set those
				// columns.
				Comando.CommandText = String.Format("{0}", ListaUUIDs);
				Comando.CommandType = CommandType.Text;
				OracleDataAdapter Datos = new OracleDataAdapter();
				Datos.SelectCommand = Comando;
				// DS_Final is new, so the table filled here is both Tables[0] and
				// Tables[TablaCancelaciones] in the code below.
				Datos.Fill(DS_Final, String.Format("{0}", TablaCancelaciones));
                // The command builder derives the INSERT from the schema of the select. The insert
                // command exists before the transaction, so the transaction is attached to it
                // separately afterwards.
                OracleCommandBuilder builder = new OracleCommandBuilder(Datos);
				Datos.InsertCommand = builder.GetInsertCommand();


			    // The transaction begins after Fill, so it covers only the inserts that
			    // Datos.Update issues later.
			    OracleTransaction tran1 = Conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
				Datos.InsertCommand.Transaction = tran1;


				OrigenDatos = DS_Final.Tables[0];

				// An empty result means no UUID has been exported yet, so every DT_Aud row is
				// sent.
				if (OrigenDatos.Rows.Count == 0)
				{
					//se recorre toda la tabla Final
					try
					{
						DataRow NuevaFila;
						int Registro = 0;
						foreach (DataRow row in DT_Aud.Rows)
						{
							Registro += 1;
							// This marks the caller's own row. The mark remains even if Update
							// later fails and rolls back.
							row["Exportado"] = "Exportado";
							SP.SetWaitFormDescription("Exportando " + Registro.ToString() + " de " + DT_Aud.Rows.Count.ToString());

							NuevaFila = DS_Final.Tables[TablaCancelaciones].NewRow();

							NuevaFila["FACT_UUID"] = row["UUIDSAT"].ToString();
							// Builds an eight-digit yyyyMMdd load date. For example, month 3 and
							// day 5 are padded to 03 and 05 after the four-digit year.
							NuevaFila["FACT_FCARGA"] = DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0');
							// Builds a six-digit HHmmss load time. For example, hour 9, minute 7
							// and second 4 become 090704.
							NuevaFila["FACT_HCARGA"] = DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0');
							// FechaNum comes from the CASE in GetStructureFenreVik: the
							// cancellation date as yyyyMMdd, or 00000000 when there is none.
							NuevaFila["FACT_FCANC"] = row["FechaNum"].ToString();
							
							DS_Final.Tables[TablaCancelaciones].Rows.Add(NuevaFila);
						}
					}
					catch (Exception ex)
					{
						tran1.Rollback();
						Conn.Close();
						throw new Exception(ex.Message);
					}
				}
				else
				{
					// Builds a quoted, comma-separated list of the UUIDs already in Oracle, for
					// example 'A','B', to feed the DataTable filter below.
					if(OrigenDatos.Rows.Count > 0)
					{
						foreach (DataRow row in OrigenDatos.Rows)
						{
							if(string.IsNullOrEmpty( strUUIDsAud))
							{
								strUUIDsAud = "'" + row["FACT_UUID"].ToString() + "'";
							}
							else
							{
								strUUIDsAud = strUUIDsAud + ",'" + row["FACT_UUID"].ToString() + "'";
							}
						}
					}

					// DataTable.Select keeps only the DT_Aud rows whose UUIDSAT is absent from the
					// list. Running the export again therefore sends only rows not yet in Oracle.
					DataRow[] filas = DT_Aud.Select(String.Format("UUIDSAT NOT IN ({0})", strUUIDsAud));

					DataRow NuevaFila;

					int Registro = 0;

					foreach (DataRow row in filas)
					{
						Registro += 1;
						row["Exportado"] = "Exportado";
						

						// The denominator is the full DT_Aud count, including rows the filter
						// skipped, so the counter can stop short of the total.
						SP.SetWaitFormDescription("Exportando " + Registro.ToString() + " de " + DT_Aud.Rows.Count.ToString());

						NuevaFila = DS_Final.Tables[TablaCancelaciones].NewRow();


						NuevaFila["FACT_UUID"] = row["UUIDSAT"].ToString();
						NuevaFila["FACT_FCARGA"] = DateTime.Today.Year.ToString() + DateTime.Today.Month.ToString().PadLeft(2, '0') + DateTime.Today.Day.ToString().PadLeft(2, '0');
						NuevaFila["FACT_HCARGA"] = DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0');
						NuevaFila["FACT_FCANC"] = row["FechaNum"].ToString();
						
						DS_Final.Tables[TablaCancelaciones].Rows.Add(NuevaFila);
					}

				}


				try
				{
					// Update sends an INSERT for each Added row within tran1. The commit runs only
					// if all of them succeed.
					Datos.Update(DS_Final, TablaCancelaciones);
					tran1.Commit();
				}
				catch (Exception ex)
				{
					// Rolling back discards any inserts already sent. The rethrown exception then
					// reaches the outer catch, which closes the connection and wraps the exception
					// again.
					tran1.Rollback();
					Conn.Close();
					throw new Exception(ex.Message);
				}

				// The connection is disposed on success, and the finally block still calls Close
				// on it.
				Conn.Dispose();
				return DT_Aud;
			}
			catch (Exception ex)
			{
				Conn.Close();
				throw new Exception(ex.Message);
			}
			finally
			{
				Conn.Close();
			}
		}

		/// <summary>
		/// Returns an empty DataTable whose schema matches the rows GetCanceladosOracle expects.
		/// That schema includes the derived FechaNum column and the blank Exportado and RFCEmpresa
		/// columns that callers fill in.
		/// </summary>
		public DataTable GetStructureFenreVik()
		{
			StringBuilder sqlQuery = new StringBuilder();
			DataTable tablePayments;
			string ListIns = string.Empty;
			string strUUIDsAud = string.Empty;
			CLS_GeneralConfig_Info _GeneralConfigInfo;
			CLS_GeneralConfig_BAL _GeneralConfig_BAL = new CLS_GeneralConfig_BAL();

			_GeneralConfigInfo = _GeneralConfig_BAL.GetGeneralConfigInfo();

			try
			{
				// ISNULL turns a missing VAT, subtotal or total into 0 instead of NULL.
				sqlQuery.AppendLine("SELECT UUIDSAT,TipoComprobanteSAT,OrigenSAT ,FolioSAT ,SerieSAT , RFCEmisorSAT  ,RazonSocialEmisorSAT, RFCReceptorSAT , RazonSocialReceptorSAT,ISNULL(IvaSAT,0) as IvaSAT ,ISNULL(SubtotalSAT,0) as SubtotalSAT,ISNULL(TotalSAT,0) as TotalSAT,FechaCancelacionSAT,");
				sqlQuery.AppendLine("case ");
				sqlQuery.AppendLine("when isnull(FechaCancelacionSAT,'')<>'' then ");
				// STR(MONTH, 2) right-aligns the month in two characters, and REPLACE turns the
				// leading space into 0. Month 3 becomes " 3" and then "03", giving yyyyMMdd. A
				// null or empty date takes the else branch.
				sqlQuery.AppendLine("CAST(YEAR (FechaCancelacionSAT) AS nvarchar(10)) + CAST(REPLACE(STR(MONTH (FechaCancelacionSAT), 2), SPACE(1), '0') AS nvarchar (5)) +CAST(REPLACE(STR(DAY (FechaCancelacionSAT), 2), SPACE(1), '0') AS nvarchar (5))");
				sqlQuery.AppendLine("	else " );
				sqlQuery.AppendLine("		'00000000'");
				sqlQuery.AppendLine("	end AS FechaNum,'' as Exportado,'' as RFCEmpresa");
				// 1>2 is never true, so the query returns the column set with no rows.
				sqlQuery.AppendLine(string.Format("FROM gMaestraSAT   WHERE 1>2"));
		


				tablePayments = SqlHelper.ExecuteDatatable(sqlQuery.ToString(), ConnectionString);

				return tablePayments;
			}
			catch (Exception oEx)
			{
				throw new Exception(oEx.Message);
			}
		}

        /// <summary>
        /// Changes only the Observaciones1 field of the book row identified by gMaestraInfo.ID,
        /// using the caller's connection string. It returns the result of Functions.UpdateinBook,
        /// or 0 when gMaestraInfo is null or no header table is found. Failures are rethrown with
        /// an UpdateMetadata prefix.
        /// </summary>
        public int UpdateCalendarioPago(CLS_gMaestraInfo gMaestraInfo, string Conn)
        {
            try
            {
                if (gMaestraInfo != null)
                {
                    List<CLS_FieldValues> fieldValues = new List<CLS_FieldValues>();
                    fieldValues.Add(new CLS_FieldValues(FieldName.Observaciones1, gMaestraInfo.Observaciones1, LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.WideString));

                    CLS_MAESTRA MAESTRA = new CLS_MAESTRA();
                    MAESTRA.ConnectionString = Conn;
                    // An empty or whitespace header name means the book is not set up on that
                    // connection, so no update is attempted.
                    HeaderTableName = MAESTRA.GetHeaderTableName(BookName);

                    if (!string.IsNullOrWhiteSpace(HeaderTableName))
                        return Functions.UpdateinBook(BookName, fieldValues, null, gMaestraInfo.ID, Conn);

                }

                return 0;
            }
            catch (Exception ex)
            { throw new Exception(String.Format("UpdateMetadata: {0}", ex.Message)); }
        }

        /// <summary>
        /// Looks up the book row by UUIDSAT on the given connection and maps it to an entity. It
        /// returns null when no header table resolves or no row matches.
        /// </summary>
        public CLS_gMaestraInfo GetEntityObjectsByUUIDFenreVik(string UUID, string conn)
        {
            try
            {
                CLS_gMaestraInfo _CLS_gMaestraInfo = new CLS_gMaestraInfo();

                CLS_MAESTRA MAESTRA = new CLS_MAESTRA();
                MAESTRA.ConnectionString = conn;
                HeaderTableName = MAESTRA.GetHeaderTableName(BookName);

                if (!string.IsNullOrEmpty(HeaderTableName))
                {
                    // Single quotes are doubled, so O'X becomes 'O''X' in the query. A null UUID
                    // becomes an empty string.
                    string query = string.Format("SELECT * FROM {0} WHERE UUIDSAT = '{1}'", HeaderTableName, (UUID ?? string.Empty).Replace("'", "''"));

                    DataTable dtData = SqlHelper.ExecuteDatatable(query, conn);

                    // Only the first matching row is mapped, even when several rows share the
                    // UUID.
                    if (dtData != null && dtData.Rows.Count > 0)
                        return GetEntityObjects(dtData.Rows[0], new CLS_gMaestraSATFieldNames());

                }
            }
            catch (Exception ex)
            { throw new Exception(ex.Message); }

            return null;
        }
       /// <summary>
       /// Installs the two report procedures from script resources. For each one, the script runs
       /// as CREATE when the procedure is missing and as ALTER when it exists, so repeated calls
       /// replace the definition instead of failing.
       /// </summary>
       public void VerifyStoredProcedureComprobantesSAT()
	   {
			string strQuery = Properties.Resources.sp_AuditaNet_ComprobantesSAT.ToString();

			if (verifyIfStoredExists("usp_RPT_AuditaNet_ComprobantesSAT"))
				strQuery = strQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

			SqlHelper.ExecuteNonQuery(strQuery, ConnectionString);

			strQuery = Properties.Resources.sp_AuditaNet_ComplementosPagoSAT.ToString();

			if (verifyIfStoredExists("usp_RPT_AuditaNet_ComplementosPagoSAT"))
				strQuery = strQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

			SqlHelper.ExecuteNonQuery(strQuery, ConnectionString);
		}
        /// <summary>
        /// Checks sysobjects for any object with the given name, of any type, and returns true when
        /// one is found.
        /// </summary>
        private bool verifyIfStoredExists(string StoredName)
        {
            try
            {
                StringBuilder stbQry = new StringBuilder();
                stbQry.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + StoredName + "') BEGIN");
                stbQry.AppendLine("SELECT 1");
                stbQry.AppendLine("END");
                stbQry.AppendLine("ELSE BEGIN");
                stbQry.AppendLine("SELECT 0");
                stbQry.AppendLine("END");

                // The batch returns 1 or 0, and Convert.ToBoolean maps 1 to true and 0 to false.
                return Convert.ToBoolean( SqlHelper.ExecuteScalar(stbQry.ToString(), ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Calls the same procedure twice with one parameter set, first as ENCABEZADO for headers
        /// and then as CONCEPTOS for line items. It returns both tables linked by UUIDSAT.
        /// tipoFecha is upper-cased, so a null value throws.
        /// </summary>
        public DataSet ObtenerComprobantesSAT(DateTime fechaInicio, DateTime fechafin, string Origen, string tipoFecha, string UUIDs, string RFCs)
        {
            try
            {
                Hashtable _SqlParams = new Hashtable();

                _SqlParams.Add("@FHINICIO", fechaInicio);
                _SqlParams.Add("@FHFIN", fechafin);
                _SqlParams.Add("@ORIGEN",Origen);
                _SqlParams.Add("@TIPOFECHA", tipoFecha.ToUpper());
                _SqlParams.Add("@TIPOCOMPROBANTE", "ENCABEZADO");
                _SqlParams.Add("@UUIDS", UUIDs);
                _SqlParams.Add("@RFCS", RFCs);

                DataTable encabezado = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ComprobantesSAT", _SqlParams, ConnectionString);
                DataSet ds = new DataSet();
                ds.Tables.Add(encabezado);

                // The indexer replaces the existing key's value, whereas a second Add with the
                // same key would throw.
                _SqlParams["@TIPOCOMPROBANTE"] = "CONCEPTOS";

                DataTable conceptos = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ComprobantesSAT",_SqlParams, ConnectionString);
                ds.Tables.Add(conceptos);

                // Adding this relation to the DataSet creates a unique constraint on the header
                // UUIDSAT and a foreign key on the concepts. Duplicate header UUIDs, or concepts
                // without a header, make Add throw.
                DataRelation RltConceptos = new DataRelation("Conceptos", encabezado.Columns["UUIDSAT"], conceptos.Columns["UUIDSAT"]);
                ds.Relations.Add(RltConceptos);

                return ds;
            }
            catch(Exception ex)
            {
                throw new Exception(String.Format( "ObtenerComprobantesSAT: {0}", ex.Message));
            }
        }


		/// <summary>
		/// Loads payment complements and, only when there is at least one payment, the related
		/// invoices, linking each payment's UUIDSAT to the invoices' "UUID COMPLEMENTO". With no
		/// payments, the DataSet holds one table and no relation, so callers must check
		/// Tables.Count.
		/// </summary>
		public DataSet ObtenerComplementosPagoSAT(DateTime fechaInicio, DateTime fechafin, string Origen, string tipoFecha,string UUIDs, string RFCs)
		{
			try
			{
				Hashtable _SqlParams = new Hashtable();

				// This procedure takes @FECHAINICIO, @FECHAFIN, @TIPO and @UUID, which differ from
				// the parameter names used for the receipts procedure.
				_SqlParams.Add("@FECHAINICIO", fechaInicio);
				_SqlParams.Add("@FECHAFIN", fechafin);
				_SqlParams.Add("@ORIGEN", Origen);
				_SqlParams.Add("@TIPOFECHA", tipoFecha.ToUpper());
				_SqlParams.Add("@TIPO", "PAGOS");
				_SqlParams.Add("@UUID", UUIDs);
				_SqlParams.Add("@RFCS", RFCs);

				DataTable pagos = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ComplementosPagoSAT", _SqlParams, ConnectionString);
				DataSet ds = new DataSet();
				ds.Tables.Add(pagos);

				if (pagos != null && pagos.Rows.Count > 0)
				{
					_SqlParams["@TIPO"] = "FACTURAS";

					DataTable impuestos = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ComplementosPagoSAT", _SqlParams, ConnectionString);
					ds.Tables.Add(impuestos);

					DataRelation RltImpuestos = new DataRelation("Impuestos", ds.Tables[0].Columns["UUIDSAT"], ds.Tables[1].Columns["UUID COMPLEMENTO"]);
					ds.Relations.Add(RltImpuestos);
				}

				return ds;
			}
			catch (Exception ex)
			{
				throw new Exception(String.Format("ObtenerComprobantesSAT: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Creates the local temp table #UUIDExistentes on the transaction's session. It persists
		/// there for later batches, such as ExecDeleteUUIDs, until it is dropped.
		/// </summary>
		public void CreateTableUUIDS_TMP(ref SqlTransaction transacConnection)
		{
			try
			{
				string strSQLDT8 = "CREATE TABLE #UUIDExistentes(NUM_DOC numeric (9, 0), UUID NVARCHAR(50))";
				SqlHelper.ExecuteDatatable(strSQLDT8, transacConnection);
			}
			catch(Exception ex)
			{
				throw new Exception("CLS_gMaestraSAT_DAL.CreateTableUUIDS_TMP: " + ex.Message);
			}
		}
		/// <summary>
		/// Must run on the same session that created the table, otherwise the DROP fails because
		/// the table does not exist there.
		/// </summary>
		public void DROPTableUUIDS_TMP(ref SqlTransaction transacConnection)
		{
			try
			{
				string strSQLDT8 = "DROP TABLE #UUIDExistentes";
				SqlHelper.ExecuteDatatable(strSQLDT8, transacConnection);
			}
			catch(Exception ex)
			{
				throw new Exception("CLS_gMaestraSAT_DAL.DROPTableUUIDS_TMP: " + ex.Message);
			}
		}
		/// <summary>
		/// Resolves the physical table for each related book, then sends one batch within the
		/// caller's transaction. The batch deletes master rows whose UUIDSAT starts with a UUID in
		/// #UUIDEXISTENTES, then cascades through dependent tables using ids gathered in scratch
		/// temp tables. A rollback by the caller undoes every delete.
		/// </summary>
		public void ExecDeleteUUIDs(ref SqlTransaction transacConnection)
		{
			try
			{
				CLS_MAESTRA MAESTRA = new CLS_MAESTRA();
				// Table-name lookups use the inherited ConnectionString, not the transaction's
				// connection.
				MAESTRA.ConnectionString = ConnectionString;

				string HeaderTableNameGMSAT = MAESTRA.GetHeaderTableName("gMaestraSAT");
				string HeaderTableNameGCompENC = MAESTRA.GetHeaderTableName("gComprobanteSATENC");
				string DetailTableNameGCompDet = MAESTRA.GetDetailTableName("gComprobanteSATENC");
				string HeaderTableNameACTerceros = MAESTRA.GetHeaderTableName("ACuentaTercerosSAT");
				string HeaderTableNameImpTraslados = MAESTRA.GetHeaderTableName("Aud_ImpuestosTraslados");
				string HeaderTableNameImpRetenc = MAESTRA.GetHeaderTableName("Aud_ImpuestosRetenciones");
				string HeaderTableNameCPagosPago = MAESTRA.GetHeaderTableName("ComplementosPagosPagoSAT");
				string HeaderTableNameCPagosDoc = MAESTRA.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
				string HeaderTableNameCPagosImp = MAESTRA.GetHeaderTableName("ComplementosPagosImpuestosSAT");
				string HeaderTableNameCPagosTra = MAESTRA.GetHeaderTableName("ComplementosPagosTrasladoSAT");
				string HeaderTableNameCPagosRet = MAESTRA.GetHeaderTableName("ComplementosPagosRetencionSAT");
				string HeaderTableNameCPagosTot = MAESTRA.GetHeaderTableName("ComplementosPagosTotalesSAT");
				string HeaderTableNameGComprobantesRecibos = MAESTRA.GetHeaderTableName("gRecibosSAT");
				string HeaderTableNameComercioExt = MAESTRA.GetHeaderTableName("ComercioExteriorSAT");
				string HeaderTableNameComercioExtM = MAESTRA.GetHeaderTableName("ComercioExteriorMercanciaSAT");
				string HeaderTableNameComercioExtMD = MAESTRA.GetHeaderTableName("MercanciaDescripcionEspecificaSAT");
				string HeaderTableNameImpuestoProd = MAESTRA.GetHeaderTableName("Aud_ImpuestoProducto");
                string strTableNameNumOrden = MAESTRA.GetHeaderTableName("AddendaNumOrdenSAT");
                string strTableNameCombustible = MAESTRA.GetHeaderTableName("EstadoDeCuentaCombustibleSAT");
                string strTableNameDespensa = MAESTRA.GetHeaderTableName("ValesDeDespensaSAT");
				string strDetailTableNameDespensa = MAESTRA.GetDetailTableName("ValesDeDespensaSAT");
				string strTipoRelacionCFDI = MAESTRA.GetHeaderTableName("TipoRelacionCFDISAT");
				string strUUIDRelacionado = MAESTRA.GetHeaderTableName("UUIDRelacionadoCFDISAT");


				StringBuilder strSQLDT8 = new StringBuilder();
				strSQLDT8.AppendLine("CREATE TABLE #UUIDSELIMINAR(NUM_DOC INT, UUID NVARCHAR(50))");
				strSQLDT8.AppendLine("CREATE TABLE #GCOMPENC (NUM_DOC INT , IDMAESTRASAT INT)");
				strSQLDT8.AppendLine("CREATE TABLE #GCOMPDET (NUM_DOC INT , IDDET INT)");
				strSQLDT8.AppendLine("CREATE TABLE #IDSPAGOS(NUM_DOC INT)");
				strSQLDT8.AppendLine("CREATE TABLE #IDCOMERCIO (NUM_DOC INT)");
				strSQLDT8.AppendLine("CREATE TABLE #IDCOMERCIOM (NUM_DOC INT)");
				strSQLDT8.AppendLine("CREATE TABLE #IDVALES(NUM_DOC INT)");
				strSQLDT8.AppendLine("CREATE TABLE #IDIMPUESTOS(NUM_DOC INT)");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--GMAESTRASAT");
				strSQLDT8.AppendLine("INSERT INTO #UUIDSELIMINAR");
				// The LIKE U.UUID + '%' clause matches by prefix, so an entry ABC matches every
				// UUIDSAT starting with ABC. COLLATE DATABASE_DEFAULT on both sides avoids a
				// collation conflict between tempdb and the book table.
				strSQLDT8.AppendLine("SELECT G.NUM_DOC, G.UUIDSAT FROM #UUIDEXISTENTES U INNER JOIN " + HeaderTableNameGMSAT + " G ON G.UUIDSAT COLLATE DATABASE_DEFAULT LIKE U.UUID +'%' COLLATE DATABASE_DEFAULT WHERE G.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				// The master ids are saved in #UUIDSELIMINAR first, so dependents can still be
				// found after the masters are deleted.
				strSQLDT8.AppendLine("DELETE G FROM " + HeaderTableNameGMSAT + " G INNER JOIN #UUIDSELIMINAR U ON G.NUM_DOC = U.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--GCOMPROBANTESATENC");
				strSQLDT8.AppendLine("INSERT INTO #GCOMPENC");
				// Receipt headers link to the master row through IDGMAESTRASAT.
				strSQLDT8.AppendLine("SELECT C.NUM_DOC, C.IDGMAESTRASAT FROM #UUIDSELIMINAR U INNER JOIN " + HeaderTableNameGCompENC + " C ON C.IDGMAESTRASAT = U.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE C FROM " + HeaderTableNameGCompENC + " C INNER JOIN #GCOMPENC GC ON GC.NUM_DOC = C.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--GCOMPROBANTESATDET");
				strSQLDT8.AppendLine("INSERT INTO #GCOMPDET");
				// #GCOMPENC still holds the header ids after the header delete, which is what lets
				// the details be found here.
				strSQLDT8.AppendLine("SELECT D.NUM_DOC, D.IDDET FROM #GCOMPENC GC INNER JOIN " + DetailTableNameGCompDet + " D ON GC.NUM_DOC = D.NUM_DOC");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE D FROM " + DetailTableNameGCompDet + " D INNER JOIN #GCOMPDET GC ON GC.NUM_DOC = D.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--AUD_IMPUESTOPRODUCTO");
				// Product taxes hang off detail rows through IDDETALLE, so this step needs
				// #GCOMPDET.
				strSQLDT8.AppendLine("DELETE P FROM " + HeaderTableNameImpuestoProd + " P INNER JOIN #GCOMPDET D ON D.IDDET = P.IDDETALLE WHERE P.NUM_DOC >0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--IMPUESTOSTRASLADOS");
				strSQLDT8.AppendLine("DELETE C FROM " + HeaderTableNameImpTraslados + " C INNER JOIN #UUIDSELIMINAR U ON C.IDCOMPROBANTE = U.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--IMPUESTOSRETENCIONES");
				strSQLDT8.AppendLine("DELETE C FROM " + HeaderTableNameImpRetenc + " C INNER JOIN #UUIDSELIMINAR U ON C.IDCOMPROBANTE = U.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSPAGOSAT");
				strSQLDT8.AppendLine("INSERT INTO #IDSPAGOS");
				// Payments link to the master by OPERACIONIDSAT. Their ids are kept for the
				// related-document and payment-tax deletes that follow.
				strSQLDT8.AppendLine("SELECT P.NUM_DOC FROM " + HeaderTableNameCPagosPago + " P INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = P.OPERACIONIDSAT WHERE P.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE P FROM " + HeaderTableNameCPagosPago + " P INNER JOIN #IDSPAGOS U ON U.NUM_DOC = P.NUM_DOC WHERE P.NUM_DOC >0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSDOCTORELACIONADOSAT");
				strSQLDT8.AppendLine("DELETE D FROM " + HeaderTableNameCPagosDoc + " D INNER JOIN #IDSPAGOS U ON U.NUM_DOC = D.OPERACIONIDSAT WHERE D.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSIMPUESTOSSAT");
				strSQLDT8.AppendLine("INSERT INTO #IDIMPUESTOS ");
				// Payment tax ids are saved before their rows are deleted, because the transfer
				// and withholding rows below are keyed to them.
				strSQLDT8.AppendLine("SELECT I.NUM_DOC FROM " + HeaderTableNameCPagosImp + " I INNER JOIN #IDSPAGOS P ON P.NUM_DOC = I.OPERACIONIDSAT WHERE I.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE I FROM " + HeaderTableNameCPagosImp + " I INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = I.NUM_DOC");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSTRASLADOSAT");
				strSQLDT8.AppendLine("DELETE T FROM " + HeaderTableNameCPagosTra + " T INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = T.OPERACIONIDSAT");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSRETENCIONSAT");
				strSQLDT8.AppendLine("DELETE R FROM " + HeaderTableNameCPagosRet + " R INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = R.OPERACIONIDSAT");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMPLEMENTOSPAGOSTOTALES");
				strSQLDT8.AppendLine("DELETE D FROM " + HeaderTableNameCPagosTot + " D INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = D.OperacionIdSAT WHERE D.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--GRECIBOSSAT");
				// Receipts link to the receipt header ids in #GCOMPENC, not to the master ids.
				strSQLDT8.AppendLine("DELETE R FROM " + HeaderTableNameGComprobantesRecibos + " R INNER JOIN #GCOMPENC C ON C.NUM_DOC = R.COMPROBANTEIDSAT WHERE R.NUM_DOC >0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMERCIOEXTERIORSAT");
				strSQLDT8.AppendLine("INSERT INTO #IDCOMERCIO ");
				// Foreign trade forms a three-level chain: from the master to the trade rows, to
				// the goods rows, and then to the goods descriptions. Each level's ids are saved
				// before deletion.
				strSQLDT8.AppendLine("SELECT C.NUM_DOC FROM " + HeaderTableNameComercioExt + " C INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = C.OPERACIONIDSAT WHERE C.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE C FROM " + HeaderTableNameComercioExt + " C INNER JOIN #IDCOMERCIO U ON U.NUM_DOC = C.NUM_DOC");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--COMERCIOEXTERIORMERCANCIASAT");
				strSQLDT8.AppendLine("INSERT INTO #IDCOMERCIOM");
				strSQLDT8.AppendLine("SELECT CM.NUM_DOC FROM " + HeaderTableNameComercioExtM + " CM INNER JOIN #IDCOMERCIO IC ON IC.NUM_DOC = CM.OPERACIONIDSAT ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("DELETE CM FROM " + HeaderTableNameComercioExtM + " CM INNER JOIN #IDCOMERCIOM IC ON IC.NUM_DOC = CM.NUM_DOC ");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--MERCANCIADESCRIPCIONESPECIFICASAT");
				strSQLDT8.AppendLine("DELETE MD FROM " + HeaderTableNameComercioExtMD + " MD INNER JOIN #IDCOMERCIOM IC ON IC.NUM_DOC = MD.OPERACIONIDSAT ");
				strSQLDT8.AppendLine("");
                strSQLDT8.AppendLine("--ADDENDANUMORDENSAT");
                // The addenda, fuel statement and voucher tables are matched by UUID text rather
                // than by master id.
                strSQLDT8.AppendLine("DELETE AN FROM " + strTableNameNumOrden + " AN INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = AN.UUIDSAT COLLATE DATABASE_DEFAULT");
                strSQLDT8.AppendLine("");
                strSQLDT8.AppendLine("--ESTADODECUENTACOMBUSTIBLESAT");
                strSQLDT8.AppendLine("DELETE AN FROM " + strTableNameCombustible + " AN INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = AN.UUID COLLATE DATABASE_DEFAULT");
                strSQLDT8.AppendLine("");
                strSQLDT8.AppendLine("--VALESDEDESPENSASAT");
                strSQLDT8.AppendLine("INSERT INTO #IDVALES");
                strSQLDT8.AppendLine("SELECT V.NUM_DOC FROM " + strTableNameDespensa + " V INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = V.UUIDSAT COLLATE DATABASE_DEFAULT WHERE V.NUM_DOC > 0");
                strSQLDT8.AppendLine("");
                strSQLDT8.AppendLine("DELETE V FROM " + strTableNameDespensa + " V INNER JOIN #IDVALES IV ON IV.NUM_DOC = V.NUM_DOC ");
                // Voucher details share NUM_DOC with their header, so they are found through the
                // saved #IDVALES ids even after the headers are deleted.
                strSQLDT8.AppendLine("DELETE DV FROM " + strDetailTableNameDespensa + " DV INNER JOIN #IDVALES IV ON IV.NUM_DOC = DV.NUM_DOC WHERE DV.NUM_DOC > 0");
                strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--ACUENTATERCEROSSAT");
				strSQLDT8.AppendLine("DELETE CT FROM " + HeaderTableNameACTerceros + " CT INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = CT.GMAESTRASATID");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--TipoRelacionCFDISAT");
				// Both the master id and the UUID must match for a relation row to be deleted.
				strSQLDT8.AppendLine("DELETE TRC FROM " + strTipoRelacionCFDI + " TRC INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = TRC.IdOperacion AND U.UUID COLLATE DATABASE_DEFAULT = TRC.UUIDMaestra COLLATE DATABASE_DEFAULT WHERE TRC.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				strSQLDT8.AppendLine("--UUIDRelacionadoCFDISAT");
				strSQLDT8.AppendLine("DELETE URC FROM " + strUUIDRelacionado + " URC INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = URC.IdOperacion AND U.UUID COLLATE DATABASE_DEFAULT = URC.UUIDMaestra COLLATE DATABASE_DEFAULT WHERE URC.NUM_DOC > 0");
				strSQLDT8.AppendLine("");
				// Only the scratch tables are dropped here. #UUIDExistentes remains for
				// DROPTableUUIDS_TMP.
				strSQLDT8.AppendLine("DROP TABLE #GCOMPENC");
				strSQLDT8.AppendLine("DROP TABLE #GCOMPDET");
				strSQLDT8.AppendLine("DROP TABLE #IDSPAGOS");
				strSQLDT8.AppendLine("DROP TABLE #IDIMPUESTOS");
				strSQLDT8.AppendLine("DROP TABLE #IDCOMERCIO");
				strSQLDT8.AppendLine("DROP TABLE #IDCOMERCIOM");
				strSQLDT8.AppendLine("DROP TABLE #IDVALES");
				strSQLDT8.AppendLine("DROP TABLE #UUIDSELIMINAR");

				string d = strSQLDT8.ToString();
				// The whole script runs as one batch, so the temp tables created at its start are
				// visible to every later statement.
				SqlHelper.ExecuteDatatable(strSQLDT8.ToString(), transacConnection);
			}
			catch (Exception ex)
			{
				throw new Exception("CLS_gMaestraSAT_DAL.ExecDeleteUUIDs: " + ex.Message);
			}
		}

		/// <summary>
		/// Predicts the next identity value of the table named by the BookName parameter, which
		/// shadows the property of the same name. IDENT_CURRENT returns NULL for a missing table or
		/// one without an identity column, and then the method returns 1. Otherwise, a current
		/// value of 41 gives 42. The value is only read and is not reserved.
		/// </summary>
		public int GetNextId(string BookName, ref SqlConnection connection, ref SqlTransaction transacConnection)
		{
			try
			{
				string query = "SELECT IDENT_CURRENT ('" + (BookName ?? string.Empty).Replace("'", "''") + "') AS Current_Identity;";

				object result = SqlHelper.ExecuteScalar(query, connection, transacConnection);

				if (result == null || result == DBNull.Value)
				{
					return 1;
				}

				return Convert.ToInt32(result) + 1;
			}
			catch (Exception ex)
			{
				throw new Exception(String.Format("GetNextId: {0}", ex.Message));
			}
		}
	}
}
