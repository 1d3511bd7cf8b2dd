/*
 * Builds the SQL text for two payroll reports without running it: a worker list and a per-worker
 * payroll history. Each method creates its own CLS_MAESTRA, resolves the physical header tables of
 * the named books and formats them into a fixed query, and nothing is kept between calls. An
 * unresolved table name makes a method return an empty string. The second query leaves an @RFC
 * parameter that whoever executes it must supply.
 */
using System;
using VeldeTix.EntityObjects;
using System.Data.SqlClient;

using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    internal class CLS_Trabajadores_DAL
    {
        /// <summary>
        /// These are book names, not table names; they are mapped to physical header tables on
        /// every call through GetHeaderTableName.
        /// </summary>
        public const string BookName = "gRecibosSAT";
        public const string BookName2 = "eTrabajador";
        public const string BookName3 = "gComprobanteSATENC";
        /// <summary>
        /// Funcion que obtiene la cosulta para el reporte de nomina por trabajadores
        /// </summary>
        /// <returns></returns>
        public string GetConsultaReporteTrabajadores()
        {
            string gRecibosSATTbn = string.Empty;
            string eTrabajadorTbn = string.Empty;
            string sql = "";
            try
            {

                CLS_gMaestraInfo miINFO = new CLS_gMaestraInfo();
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDAL = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                gRecibosSATTbn = maestraDAL.GetHeaderTableName(BookName);
                eTrabajadorTbn = maestraDAL.GetHeaderTableName(BookName2);
                // If either lookup comes back null or empty, sql stays empty and the method
                // returns "" instead of throwing, so callers should check it before executing.
                if (!string.IsNullOrEmpty(gRecibosSATTbn) && !string.IsNullOrEmpty(eTrabajadorTbn))
                {
                    // Receipts drive this query. The left joins keep a receipt whose RFC has no
                    // worker row, which leaves NUM_DOC NULL. gMaestraSAT adds no columns but
                    // repeats a receipt once per matching row, and DISTINCT folds those copies
                    // back, so three gMaestraSAT rows for one RFC still give one line.
                    sql = sql = string.Format("Select Distinct T.NUM_DOC,R.NumEmpleadoSAT AS [No EMPLEADO],R.RFCSAT AS [RFC],R.RazonSocialSAT AS [NOMBRE],R.CURPSAT AS [CURP],R.NumSeguridadSocialSAT AS [NSS],R.TipoRegimenSAT AS [TIPO REGIMEN],R.RiesgoPuestoSAT AS [RIESGO PUESTO],R.DepartamentoSAT AS [DEPTO EMPLEADO],R.PuestoSAT AS [PUESTO],R.RegistroPatronalSAT AS [REGISTRO PATRONAL],R.TipoContratoSAT AS [TIPO CONTRATO],R.TipoJornadaSAT AS [TIPO JORNADA],R.PeriodicidadPagoSAT AS [PERIODICIDAD] From {0} R left outer join {1} T on R.RFCSAT = T.RFC LEFT OUTER JOIN gMaestraSAT gM ON R.RFCSAT = gM.RFCReceptorSAT Where R.Num_Doc > 0 Order By R.RazonSocialSAT ASC;", gRecibosSATTbn, eTrabajadorTbn);

                }
            }
            catch (Exception EX)
            {

                // Only the message is carried over, so callers receive a plain Exception without
                // the inner exception.
                throw new Exception(EX.Message);
            }
            return sql;
        }
        /// <summary>
        /// Funcion que obtiene la cosulta para el reporte de nomina por trabajador
        /// </summary>
        /// <returns></returns>
        public string GetConsultaReporteNominaXTrabajador()
        {
            string gRecibosSATTbn = string.Empty;
            string gComprobanteSATENCTbn = string.Empty;
            string sql = "";
            try
            {

                CLS_gMaestraInfo miINFO = new CLS_gMaestraInfo();
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDAL = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                gRecibosSATTbn = maestraDAL.GetHeaderTableName(BookName);
                gComprobanteSATENCTbn = maestraDAL.GetHeaderTableName(BookName3);
                if (!string.IsNullOrEmpty(gRecibosSATTbn) && !string.IsNullOrEmpty(gComprobanteSATENCTbn))
                {
                    // Here {0} is the voucher table and {1} the receipt table, the reverse of the
                    // order of the variables above. The batch fills the temp table #COMPROBANTES,
                    // joins it to the receipts on CLAVENOMINASAT filtered by @RFC, and then drops
                    // it, so all three statements must run as one command on one connection. GROUP
                    // BY over every selected column removes duplicate lines.
                    sql = sql = string.Format("SELECT C.NUM_DOC AS [IDCOMPROBANTE], M.NUM_DOC AS [IDMAESTRA],C.EmisorRazonSocialSAT AS [NOMBRE_EMPRESA], C.EmisorRFCSAT AS [RFC_EMPRESA],C.SerieSAT AS [SERIE],C.FOLIOSAT AS [FOLIO],C.FechaTimbradoSAT AS [FECHATIMBRADO],C.UUIDSAT AS [UUID], C.SATNoCertificadoSAT AS [CERTIFICADOSAT], C.SelloCFDSAT AS [SELLODIGITAL], C.SATSelloSAT AS [SELLOSAT], M.CLAVENOMINASAT AS [CLAVENOMINASAT], EmisorCalleSAT AS [CALLE_EXP], EmisorNoExteriorSAT AS [NOEXTERIOR_EXP], EmisorColoniaSAT AS [COLONIA_EXP], EmisorMunicipioSAT AS [MUNICIPIO_EXP], EmisorCodigoPostalSAT AS [CP_EXP], EmisorEstadoSAT AS [ESTADO_EXP], EmisorPaisSAT AS [PAIS_EXP], C.CANTIDADCONLETRASAT AS [TOTALENLETRAS], C.TotalSAT AS [TOTAL] INTO #COMPROBANTES FROM {0} C INNER JOIN gMaestraSAT M ON C.IDGMAESTRASAT=M.NUM_DOC  WHERE C.NUM_DOC > 0 SELECT C.IDMAESTRA AS [ID], R.NumEmpleadoSAT AS [No EMPLEADO], R.RazonSocialSAT AS [NOMBRE], R.ConceptoPagoSAT AS [CONCEPTO PAGO], R.FechaPagoSAT AS [FECHA PAGO] , C.TOTAL, C.CLAVENOMINASAT AS [CLAVE NOMINA], R.NumDiasPagadosSAT AS [No DIAS PAGADOS], R.FechaInicialPagoSAT AS [FECHA INICIAL PAGO], R.FechaFinalPagoSAT AS [FECHA FINAL PAGO] FROM #COMPROBANTES C INNER JOIN {1} R ON C.CLAVENOMINASAT=R.CLAVENOMINASAT WHERE R.NUM_DOC>0 AND R.RFCSAT IN (@RFC) GROUP BY C.IDMAESTRA, R.NumEmpleadoSAT,R.RazonSocialSAT, R.ConceptoPagoSAT, R.FechaPagoSAT, C.TOTAL, C.CLAVENOMINASAT, R.NumDiasPagadosSAT, R.FechaInicialPagoSAT, R.FechaFinalPagoSAT DROP TABLE #COMPROBANTES;", gComprobanteSATENCTbn, gRecibosSATTbn);
                }
            }
            catch (Exception EX)
            {

                throw new Exception(EX.Message);
            }
            return sql;
        }
    }
}
