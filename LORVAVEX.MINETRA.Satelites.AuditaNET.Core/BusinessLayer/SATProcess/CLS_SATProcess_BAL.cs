/*
 * Checks stored CFDI rows for a year and month against their current status at the tax authority.
 * It also has helpers to create the process tables and to test whether an XML file can be read.
 * ValidarXMLSAT reads rows from the data layer and queries each UUID's status through the
 * comprobante layer. When the stored cancelled flag disagrees with that status, it updates the
 * matching master record. Progress goes to LoadingSplash, which must be assigned before
 * ValidarXMLSAT runs.
 */
using System;
using VeldeTix.EntityObjects;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer.DataAccess.SQL;
using System.Data;
using System.Xml;

using DevExpress.XtraSplashScreen;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    public class CLS_SATProcess_BAL
    {
        /// <summary>
        /// Wait form used for progress; ValidarXMLSAT uses it without a null check, so an unset
        /// value ends in the exception that method rethrows.
        /// </summary>
        public SplashScreenManager LoadingSplash { get; set; }
        /// <summary>
        /// Runs the table script from the project resources against the book connection string; any
        /// exception is swallowed, so the caller gets no sign that the script failed.
        /// </summary>
        public void CreateTablesSATProcess()
        {
            try
            {
                string comandSQL = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.script_SATProcessTABLES;
                SQLDisconectedSchema.ExecuteNonQuery(comandSQL, LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK);
            }
            catch { }
        }
        /// <summary>
        /// Returns true only when the file reads to non-empty text and the addenda node can be
        /// removed without an exception; empty text or any thrown error gives false.
        /// </summary>
        public static bool IsXMLValid(string FullFileName)
        {
            try
            {
                var docA = new LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_ComprobanteInfo();
                var io = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_IoXMLBAL();
                docA.CFDXML = io.ReadTextFile(FullFileName);
                if (!string.IsNullOrEmpty(docA.CFDXML)) { io.RemoveAddendaNode(docA); }
                else return false;
                return true;
            }
            catch { return false; }
        }

        public void ValidarXMLSAT(int anio, int mes)
        {
            try
            {
                // Shows the wait form only if it is not already up, so a form opened earlier by
                // the caller is reused.
                if (!LoadingSplash.IsSplashFormVisible)
                    LoadingSplash.ShowWaitForm();
                LoadingSplash.SetWaitFormCaption(string.Format("CFDI año: {0}", anio));
                if (mes > 0)
                {
                    LoadingSplash.SetWaitFormDescription(string.Format("Buscando mes: {0}", mes));
                }
                int countAux = 0;
                int countAux2 = 0;
                int count = 0;
                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess.CLS_SATProcess_DAL DAL = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess.CLS_SATProcess_DAL();
                DataTable DT = new DataTable();
                DT = DAL.getDataXML(anio, mes);

                Guardata.Core.BusinessLayer.CLS_ComprobanteBAL ComprobanteBAL = new Guardata.Core.BusinessLayer.CLS_ComprobanteBAL();
                foreach (DataRow row in DT.Rows)
                {
                    count = count + 1;
                    LoadingSplash.SetWaitFormCaption(string.Format("Validando {0} de {1}", count, DT.Rows.Count));
                    // A fresh entity, field-name set and BAL are made per row; the entity is then
                    // replaced by the lookup result for the row's UUID.
                    CLS_gMaestraInfo oGuardataInfoSAT = new CLS_gMaestraInfo();
                    CLS_gMaestraSATFieldNames eGuardataInfoSATFieldNamesSAT = new CLS_gMaestraSATFieldNames();
                    CLS_gMaestraSAT_BAL oGuardataSAT_BAL = new CLS_gMaestraSAT_BAL();

                    // Verificamos si este UUID ya se encontraba registrado para cambiar su estatus (o no encontramos en GuardataSAT
                    oGuardataInfoSAT = oGuardataSAT_BAL.GetEntityObjectByUUID(row["UUIDSAT"].ToString(), "");
                    bool estatus = true;

                    // 3.3 Localizar el nodo a partir del primer Hijo a eliminar: cfdi:Addenda
                    XmlDocument oXmlDocument = new XmlDocument();
                    DataSet xmlDS = new DataSet();
                    // A row whose XMLSAT is not well-formed XML throws here, and the catch below
                    // ends the whole run.
                    oXmlDocument.LoadXml(row["XMLSAT"].ToString());

                    XmlReader xmlR;
                    Guardata.Core.BusinessLayer.CLS_AddendaBAL AddendaBAL = new Guardata.Core.BusinessLayer.CLS_AddendaBAL();
                    XmlNode child = AddendaBAL.GetAddendaNode(oXmlDocument.InnerXml);
                    if (child != null)
                    {
                        XmlNode parent = child.ParentNode;
                        var ownerDoc = parent.OwnerDocument;
                        parent.RemoveChild(child);
                        System.IO.StringWriter stringWriter = new System.IO.StringWriter();
                        XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
                        ownerDoc.WriteTo(xmlTextWriter);
                        xmlR = new XmlNodeReader(parent);
                    }
                    else
                    {
                        xmlR = new XmlNodeReader(oXmlDocument);
                    }

                    // Issuer RFC, receiver RFC, total and UUID come from the row; TOTALSAT goes
                    // through its string form and is parsed with the current culture's number
                    // format.
                    string rtn = ComprobanteBAL.EstatusAnteSAT(
                        row["RFCEMISORSAT"].ToString(),
                        row["RFCRECEPTORSAT"].ToString(),
                        Convert.ToDouble(row["TOTALSAT"].ToString()),
                        row["UUIDSAT"].ToString());

                    // Any reply other than the two known states is only counted, and the record is
                    // left as it is.
                    if (rtn != "VIGENTE" && rtn != "CANCELADO")
                        countAux2 = countAux2 + 1;

                    if (rtn == "VIGENTE" || rtn == "CANCELADO")
                    {
                        // estatus is true only for VIGENTE, and an update follows only when
                        // Cancelado equals estatus. Example: CANCELADO gives estatus false; a
                        // record with Cancelado false matches, so Cancelado becomes true and
                        // Informacion becomes "Cancelado".
                        estatus = (rtn == "VIGENTE");
                        if (estatus == false)
                            countAux = countAux + 1;

                        // 4.1 Si el estatus es diferente => Actualizar GuardataSAT
                        if (oGuardataInfoSAT.Cancelado == estatus)
                        {
                            oGuardataInfoSAT.Cancelado = !estatus;
                            oGuardataInfoSAT.Informacion = estatus ? "Documento Válido" : "Cancelado";
                            // The description changes only when CancelOnSatellite returns true.
                            if (oGuardataSAT_BAL.CancelOnSatellite(oGuardataInfoSAT, eGuardataInfoSATFieldNamesSAT))
                            {
                                LoadingSplash.SetWaitFormDescription(string.Format("Cancelando UUID {0}", row["UUIDSAT"].ToString()));
                            }
                        }
                    }
                }
                if (LoadingSplash.IsSplashFormVisible)
                    LoadingSplash.CloseWaitForm();
            }
            catch (Exception ex)
            {
                // Every failure in the run is rethrown as a plain Exception whose message is the
                // method name followed by the original message.
                throw new Exception(string.Format("ValidarXMLSAT: {0}", ex.Message));
            }
        }

        

    }
}
