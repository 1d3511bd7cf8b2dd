/*
 * Supplies metadata for the assembly and runs a structure check inside transactions.
 * ExecuteAssemblyBookStructure opens connections and transactions and places them on SqlHelper's
 * static CHKConnections property. It then runs the base pass, then VerifyDefaultReport, which
 * executes two SQL scripts from resources, and commits. Any failure rolls back and is rethrown
 * with only its message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using VeldeTix.EntityObjects;


namespace VeldeTix.BusinessLayer
{
    public class CHK_DrareZo : CLS_AssemblyStructure
    {
        #region Variables

        public const string m_AssemblyName = "ZalraTor";
        private const string m_AssemblyDescription = "";

        private readonly string m_DefaultAuditaNetExe = VeldeTix.Properties.Resources.ProgramName + ".exe";

        #endregion


        #region Constructors

        public CHK_DrareZo()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The name comes from the ProgramName resource, not from the m_AssemblyName constant.
        /// </summary>
        public override string GetAssemblyName()
        {
            return VeldeTix.Properties.Resources.ProgramName;
        }

        public override string GetAssemblyDescription()
        {
            return LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramDescription;
        }
        public override System.Drawing.Image GetAssemblyIcon()
        {
            return LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.auditanetICON;
        }

        public override string GetAssemblyUrl()
        {

            return "www.vendor.example";
        }

        /// <summary>
        /// Returns a new, empty list on each call.
        /// </summary>
        public override List<CLS_BookStructure> GetDefaultBookStruct()
        {

            List<CLS_BookStructure> _Estructuras;
            _Estructuras = new List<CLS_BookStructure>();

            return _Estructuras;
        }


        public override int ExecuteAssemblyBookStructure()
        {
            LORVAVEX.PROCNASA.Clases.CLS_CHKConnections m_CHKConnections = new LORVAVEX.PROCNASA.Clases.CLS_CHKConnections();
            int result = 0;

            try
            {
                // Inicia proceso con Transacciones
                m_CHKConnections.StartConnectionsAndTransactions();

                // True when at least one public property of the connection object is non-null. If
                // every property is null, All returns true and isValid becomes false.
                bool isValid = !m_CHKConnections.GetType().GetProperties().All(p => p.GetValue(m_CHKConnections) == null);

                if (isValid)
                {
                    // Set before the base pass and the scripts run, so SqlHelper holds these
                    // connections during both.
                    LORVAVEX.PROCNASA.DataAccess.SqlHelper.CHKConnections = m_CHKConnections;


                    DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(new System.Windows.Forms.Form(), typeof(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.WaitForm1), true, true, false);
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormDescription("Verificando estructuras...");

                    // Methods used to verify PROCNASA default structure
                    result = base.ExecuteAssemblyBookStructure();

                    // Verificación de estructuras
                    VerifyDefaultReport();

                    //Commit de transacciones.
                    m_CHKConnections.CloseWithCommit();
                    // The commit happens only after the base pass and both scripts succeed.
                    return result;
                }
            }
            catch (System.Exception ex)
            {
                // Rollback depends on the shared static property, not on the local object.
                if (LORVAVEX.PROCNASA.DataAccess.SqlHelper.CHKConnections != null)
                {
                    m_CHKConnections.CloseWithRollBack();
                }
                // Only the message survives, prefixed with the method name; the original exception
                // type and stack trace are lost.
                throw new System.Exception(string.Format("ExecuteAssemblyBookStructure: {0}", ex.Message));
            }

            // Reached only when isValid is false: returns 0 with no commit or rollback.
            return result;

        }

        private void VerifyDefaultReport()
        {

            try
            {
                string _query = "";


                // Each resource's text runs as one non-query against SystemConnectionString. The
                // second script runs only if the first succeeds.
                _query = VeldeTix.Properties.Resources.SP_REPORTEQUANOLIA_EMITIDOS;
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);


                _query = VeldeTix.Properties.Resources.SP_REPORTEQUANOLIA_RECIBIDOS;
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);


            }
            catch (Exception ex)
            {
                throw new Exception("verifyDefaultReport: " + ex.Message);
            }
        }

        private bool verifyIfStoredExists(string StoredName)
        {
            try
            {
                // Doubles single quotes so the name stays inside the SQL literal; a'b becomes
                // a''b.
                string _safeName = StoredName == null ? null : StoredName.Replace("'", "''");
                System.Text.StringBuilder _query = new System.Text.StringBuilder();
                _query.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + _safeName + "') BEGIN");
                _query.AppendLine("SELECT 1");
                _query.AppendLine("END");
                _query.AppendLine("ELSE BEGIN");
                _query.AppendLine("SELECT 0");
                _query.AppendLine("END");

                // The batch returns 1 or 0, which Convert.ToBoolean maps to true or false.
                return Convert.ToBoolean(LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(_query.ToString(), LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));
            }
            catch (Exception ex)
            {

                // Rethrown with only the message, dropping the original type and stack trace.
                throw new Exception(ex.Message);
            }
        }

        #endregion


    }

}
