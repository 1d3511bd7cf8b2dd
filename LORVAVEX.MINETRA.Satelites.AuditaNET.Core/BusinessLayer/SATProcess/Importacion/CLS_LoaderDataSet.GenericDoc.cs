/*
 * Duplicates one imported document inside the shared DataSet `data` under new ids, so that one
 * source CFDI can produce further operations. InsertGenericDOC walks the related tables in a fixed
 * order. It first copies the master row (gMaestra) and the header (gComprobanteENC), then details,
 * taxes, addenda, vouchers, foreign-trade and fuel rows, and relinks each copy to its new parent.
 * CopyRow does the row copying: it selects rows by one field, clones them, optionally renumbers
 * them, and overwrites the given columns. The two ref counters are written back only after every
 * table has been copied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {

        /// <summary>
        /// Import settings carried as a value type: flags for which catalogs to import, whether to
        /// keep files and overwrite, the import mode, an error folder and a request id.
        /// </summary>
        public struct ConfigImport
        {
            public bool Clients { get; set; }
            public bool Suppliers { get; set; }
            public bool Employees { get; set; }
            public bool Products { get; set; }
            public bool ProductSuppliers { get; set; }
            public bool ProductEmployees { get; set; }
            public bool KeepFiles { get; set; }
            public bool Overwrite { get; set; }
            public ImportType TypeImport { get; set; }

            public string FolderErrorsDefault { get; set; }
            public string IdSolicitud { get; set; }
        }

        /// <summary>
        /// Describes one top-level child node of a CFDI XML: its position, its name and whether it
        /// must be present.
        /// </summary>
        public class CfdiNodes
        {
            /// <summary>
            /// Returns a new list on every call with seven nodes at positions 0 to 6; only Emisor,
            /// Receptor and Conceptos are marked required.
            /// </summary>
            public static List<CfdiNodes> Schema33()
            {
                return new List<CfdiNodes>()
                {
                    new CfdiNodes(0, "CfdiRelacionados", false),
                    new CfdiNodes(1, "Emisor", true),
                    new CfdiNodes(2, "Receptor", true),
                    new CfdiNodes(3, "Conceptos", true),
                    new CfdiNodes(4, "Impuestos", false),
                    new CfdiNodes(5, "Complemento", false),
                    new CfdiNodes(6, "Addenda", false)
                };
            }

            public CfdiNodes(int index, string nodeName, bool IsRequired)
            {
                this.IndexXml = index;
                this.NodeName = nodeName;
                this.IsRequired = IsRequired;
            }

            public int IndexXml { get; set; }
            public string NodeName { get; set; }
            public bool IsRequired { get; set; }
        }

        /// <summary>
        /// Two import modes, WebService and Scrapping.
        /// </summary>
        public enum ImportType
        {
            WebService,
            Scrapping
        }
        
        #region RELATED TO DATA SET - INDEPENDENTE METHODS FROM REFERENCE CFDI

        //Este metodo copia renglón por renglón el documento que tiene la referencia de cfdi (p. ej. cuando el archivo es de nómina) para crear las operaciones.
        public void InsertGenericDOC(ref int IdMaestra, ref int IdComprobante, string UUID, string UUIDGeneric, 
            bool Nomina, double subtotalNomina, double totalNomina, double descuentoNomina, string ClaveNomina, string TipoNomina, bool Pago, DateTime FechaPago, 
            decimal MontoPago, string VersionPago, string Periodicidad, string sFechaPago)
        {
            // Rows are added to `data` as each step runs, so a failure part way leaves the earlier
            // copies in the tables while the ref counters keep their old values.
            try
            {
                Dictionary<string, string> varlistaMaestra = new Dictionary<string, string>();
                Dictionary<string, string> varlistaComprobanteENC = new Dictionary<string, string>();
                Dictionary<string, string> varlistaComprobanteDET = new Dictionary<string, string>();
                Dictionary<string, string> varlistImpCommon = new Dictionary<string, string>();
                Dictionary<string, string> varlistaImpuestosTraslados = new Dictionary<string, string>();
                Dictionary<string, string> varlistaImpuestosRetenciones = new Dictionary<string, string>();
                Dictionary<string, string> varlistAddenda = new Dictionary<string, string>();
                Dictionary<string, string> varlistvales = new Dictionary<string, string>();
                Dictionary<string, string> varlistvalesDet = new Dictionary<string, string>();
                Dictionary<string, string> varlistComercioExterior = new Dictionary<string, string>();
                Dictionary<string, string> varlistComercioExteriorMercancia = new Dictionary<string, string>();
                Dictionary<string, string> varlistMercanciaDescEsp = new Dictionary<string, string>();
                Dictionary<string, string> varlistSpecificFile_EstadoCuentaComb = new Dictionary<string, string>();
                Dictionary<string, string> varlistComplementosPagos = new Dictionary<string, string>();

                // NUM_DOC and INUM_DOC become the new master and header ids, one above the ids
                // received; for example IdMaestra 5 gives NUM_DOC 6, and rows keyed by 5 are
                // copied as rows keyed by 6.
                int NUM_DOC = IdMaestra;
                int INUM_DOC = IdComprobante;
                NUM_DOC++;

                #region gMaestra

                // Payroll documents take their amounts, keys, periodicity and payment date from
                // the arguments instead of the copied master row, and Xml is emptied.
                if (Nomina)
                {
                    varlistaMaestra.Add("Subtotal", subtotalNomina.ToString());
                    varlistaMaestra.Add("Total", totalNomina.ToString());
                    varlistaMaestra.Add("Descuento", descuentoNomina.ToString());
                    varlistaMaestra.Add("ClaveNomina", ClaveNomina.ToString());
                    varlistaMaestra.Add("TipoNomina", TipoNomina.ToString());
                    varlistaMaestra.Add("PeriodicidadPago", Periodicidad.ToString());
                    varlistaMaestra.Add("FechaPago", sFechaPago.ToString());
                    varlistaMaestra.Add("Xml", "");
                }

                if (Pago)
                {
                    // Only version 2.0 payments have their ComplementosPagosTotales rows, found by
                    // OperacionId = IdMaestra, copied and pointed at the new master.
                    if (VersionPago == "2.0")
                    {
                        // The rows are numbered from 1, so the copies start after the last one.
                        int NUMDOC20 = data.Tables["ComplementosPagosTotales"].Rows.Count + 1;
                        varlistComplementosPagos.Add("OperacionId", NUM_DOC.ToString());
                        CopyRow("ComplementosPagosTotales", NUMDOC20, "NUM_DOC", varlistComplementosPagos, "OperacionId", IdMaestra.ToString(), "NUMERO");
                    }

                    varlistaMaestra.Add("FechaPago", FechaPago.ToString());
                    varlistaMaestra.Add("MontoPago", MontoPago.ToString());
                    varlistaMaestra.Add("Xml", "");
                }

                varlistaMaestra.Add("UUID", UUIDGeneric);
                varlistaMaestra.Add("NUM_DOC", NUM_DOC.ToString());
                // IdTable numbers each copy first, but the NUM_DOC entry in the dictionary is
                // applied afterwards, so every copied master row ends up with NUM_DOC equal to the
                // new id.
                CopyRow("gMaestra", IdMaestra, "NUM_DOC", varlistaMaestra, "NUM_DOC", IdMaestra.ToString(), "NUMERO");

                #endregion


                #region gComprobanteENC

                INUM_DOC++;
                if (Nomina)
                {
                    varlistaComprobanteENC.Add("Subtotal", subtotalNomina.ToString());
                    varlistaComprobanteENC.Add("Total", totalNomina.ToString());
                }
                varlistaComprobanteENC.Add("UUID", UUIDGeneric);
                varlistaComprobanteENC.Add("NUM_DOC", INUM_DOC.ToString());
                // IdgMaestra ties the new header to the master row created just above.
                varlistaComprobanteENC.Add("IdgMaestra", NUM_DOC.ToString());
                CopyRow("gComprobanteENC", IdComprobante, "NUM_DOC", varlistaComprobanteENC, "NUM_DOC", IdComprobante.ToString(), "NUMERO");

                #endregion


                // The detail rows of the original header are read before any detail is copied; the
                // returned array does not change as copies are added to the table.
                var arrayDataDET = data.Tables["gComprobanteDET"].Select(string.Format("{0}={1}", "NUM_DOC", IdComprobante));
                if (arrayDataDET != null && arrayDataDET.Length > 0)
                {
                    foreach (var arrDET in arrayDataDET)
                    {
                        // Each copied detail gets a fresh Guid, and the old Guid is kept to find
                        // that detail's tax rows in ImpuestoProducto.
                        Guid ClaveGuidDet = Guid.NewGuid();
                        string ClaveGuidDetOld = arrDET["ClaveGuidDet"].ToString();
                        #region gComprobanteDET

                        // The dictionaries in this loop are filled through the indexer, so each
                        // pass replaces the previous values instead of failing on a repeated key
                        // as Add would.
                        varlistaComprobanteDET["NUM_DOC"] = INUM_DOC.ToString();
                        varlistaComprobanteDET["ClaveGuidDet"] = ClaveGuidDet.ToString();
                        // IdTable 0 and an empty FieldId leave the copy's own numbering unchanged;
                        // only NUM_DOC and ClaveGuidDet are replaced.
                        CopyRow("gComprobanteDET", 0, "", varlistaComprobanteDET, "ClaveGuidDet", ClaveGuidDetOld, "TEXTO");

                        #endregion
                        // The tax numbering is recomputed for every detail, so it starts after
                        // every row added by the earlier passes.
                        int NUMDOC_IP = data.Tables["ImpuestoProducto"].Rows.Count + 1;
                        varlistImpCommon["ClaveGuidDet"] = ClaveGuidDet.ToString();
                        CopyRow("ImpuestoProducto", NUMDOC_IP, "NUM_DOC", varlistImpCommon, "ClaveGuidDet", ClaveGuidDetOld, "TEXTO");
                    }
                }




                #region ImpuestosTraslados

                // Transferred and withheld taxes are found by IdComprobante equal to the old
                // master id, not the header id, and are repointed to the new master.
                int NUMDOC2 = data.Tables["ImpuestosTraslados"].Rows.Count + 1;
                varlistaImpuestosTraslados.Add("IdComprobante", NUM_DOC.ToString());
                CopyRow("ImpuestosTraslados", NUMDOC2, "NUM_DOC", varlistaImpuestosTraslados, "IdComprobante", IdMaestra.ToString(), "NUMERO");

                #endregion

                #region ImpuestosRetenciones

                int NUMDOC3 = data.Tables["ImpuestosRetenciones"].Rows.Count + 1;
                varlistaImpuestosRetenciones.Add("IdComprobante", NUM_DOC.ToString());
                CopyRow("ImpuestosRetenciones", NUMDOC3, "NUM_DOC", varlistaImpuestosRetenciones, "IdComprobante", IdMaestra.ToString(), "NUMERO");

                #endregion


                #region AddendaNumOrden

                // Addenda and fuel statement rows are linked by UUID, so they are matched with the
                // old UUID as text and receive UUIDGeneric.
                int NUMDOC4 = data.Tables["AddendaNumOrden"].Rows.Count + 1;
                varlistAddenda.Add("UUID", UUIDGeneric);
                CopyRow("AddendaNumOrden", NUMDOC4, "NUM_DOC", varlistAddenda, "UUID", UUID, "TEXTO");

                #endregion


                #region ValesDeDespensaENC and ValesDeDespensaDET

                var arrayDataResult = data.Tables["ValesDeDespensaENC"].Select("UUID='" + UUID + "'");
                if (arrayDataResult != null && arrayDataResult.Length > 0)
                {
                    // New voucher numbers continue from the table's current row count; for example
                    // with 10 rows and matches numbered 3 and 7, the copies become 11 and 12, and
                    // the DET rows of 3 and 7 follow them. This lines up only if each old NUM_DOC
                    // matches a single ENC row.
                    var irowVales = data.Tables["ValesDeDespensaENC"].Rows.Count;
                    foreach (var dr in arrayDataResult)
                    {
                        irowVales++;
                        int NUMDOC = Convert.ToInt32(dr["NUM_DOC"]);
                        varlistvales["NUM_DOC"] = irowVales.ToString();
                        varlistvales["UUID"] = UUIDGeneric;
                        CopyRow("ValesDeDespensaENC", 0, "", varlistvales, "NUM_DOC", NUMDOC.ToString(), "NUMERO");
                        varlistvalesDet["NUM_DOC"] = irowVales.ToString();
                        CopyRow("ValesDeDespensaDET", 0, "", varlistvalesDet, "NUM_DOC", NUMDOC.ToString(), "NUMERO");
                    }
                }

                #endregion


                #region ComercioExterior

                // Foreign-trade rows hang off the master id. Each copy gets a number after the
                // table's current count, and its goods rows and their specific descriptions are
                // then copied under it.
                var arrayComercioExterior = data.Tables["ComercioExterior"].Select(string.Format("{0}={1}", "OperacionId", IdMaestra));
                if (arrayComercioExterior != null && arrayComercioExterior.Length > 0)
                {
                    var iComercioExterior = data.Tables["ComercioExterior"].Rows.Count;
                    foreach (var dr in arrayComercioExterior)
                    {
                        iComercioExterior++;
                        int NUMDOC = Convert.ToInt32(dr["NUM_DOC"]);

                        varlistComercioExterior["NUM_DOC"] = iComercioExterior.ToString();
                        varlistComercioExterior["OperacionId"] = NUM_DOC.ToString();
                        CopyRow("ComercioExterior", 0, "", varlistComercioExterior, "NUM_DOC", NUMDOC.ToString(), "NUMERO");

                        #region ComercioExteriorMercancia

                        // Goods rows point to their foreign-trade row through OperacionId, so they
                        // are looked up by the old foreign-trade number and given the new one in
                        // iComercioExterior.
                        var arrayMercancia = data.Tables["ComercioExteriorMercancia"].Select(string.Format("{0}={1}", "OperacionId", NUMDOC));
                        if (arrayMercancia != null && arrayMercancia.Length > 0)
                        {
                            var iMercancia = data.Tables["ComercioExteriorMercancia"].Rows.Count;
                            foreach (var drMercancia in arrayMercancia)
                            {
                                iMercancia++;
                                int NUMDOC_E = Convert.ToInt32(drMercancia["NUM_DOC"]);

                                varlistComercioExteriorMercancia["NUM_DOC"] = iMercancia.ToString();
                                varlistComercioExteriorMercancia["OperacionId"] = iComercioExterior.ToString();
                                CopyRow("ComercioExteriorMercancia", 0, "", varlistComercioExteriorMercancia, "NUM_DOC", NUMDOC_E.ToString(), "NUMERO");


                                #region MercanciaDescripcionEspecifica

                                // Specific descriptions point to goods rows; they are looked up by
                                // the old goods number, numbered after the table's current count
                                // and pointed at the new goods number.
                                int NUMDOC_ME = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;
                                varlistMercanciaDescEsp["OperacionId"] = iMercancia.ToString();
                                CopyRow("MercanciaDescripcionEspecifica", NUMDOC_ME, "NUM_DOC", varlistMercanciaDescEsp, "OperacionId", NUMDOC_E.ToString(), "NUMERO");

                                #endregion
                            }
                        }

                        #endregion
                    }

                }

                #endregion


                #region EstadoDeCuentaCombustible

                varlistSpecificFile_EstadoCuentaComb.Add("UUID", UUIDGeneric);
                int NUMDOC5 = data.Tables["EstadoDeCuentaCombustible"].Rows.Count + 1;
                CopyRow("EstadoDeCuentaCombustible", NUMDOC5, "NUM_DOC", varlistSpecificFile_EstadoCuentaComb, "UUID", UUID, "TEXTO");

                #endregion


                // Handing back the new ids lets the caller chain further copies or insertions
                // after them.
                IdMaestra = NUM_DOC;
                IdComprobante = INUM_DOC;

            }
            catch (Exception ex)
            {
                // Callers get a plain Exception whose message is the original one prefixed with
                // the method name.
                throw new Exception("InsertGenericDOC: " + ex.Message);
            }
        }

        /// <summary>
        /// Clones every row of Table where ConditionField equals ValueField, adding the clones to
        /// the same table. When IdTable is positive and FieldId is set, the copies get IdTable,
        /// IdTable+1 and so on in FieldId. Each Param entry is then written, so Param wins over
        /// that numbering. IdTable is passed by value, and callers recompute their next number from
        /// Rows.Count.
        /// </summary>
        private void CopyRow(string Table, int IdTable, string FieldId, Dictionary<string, string> Param, string ConditionField, string ValueField, string TypeField)
        {
            try
            {
                string sCondition = "";
                // TEXTO and FECHA values are quoted in the filter and NUMERO values are not; any
                // other type leaves the filter empty, and DataTable.Select with an empty filter
                // returns every row.
                if (TypeField.ToUpper() == "TEXTO" || TypeField.ToUpper() == "FECHA")
                {
                    sCondition = ConditionField + "='" + ValueField + "'";
                }
                else if (TypeField.ToUpper() == "NUMERO")
                {
                    sCondition = ConditionField + "=" + ValueField;
                }

                // Select returns a snapshot array, so the clones added below are not selected
                // again in the same call.
                var arrayDataResult = data.Tables[Table].Select(sCondition).ToArray();

                if (arrayDataResult != null && arrayDataResult.Length > 0)
                {
                    foreach (var dr in arrayDataResult)
                    {
                        DataRow newRow = data.Tables[Table].NewRow();
                        // ItemArray copies all column values from the source row before the key
                        // and the overrides are changed.
                        newRow.ItemArray = dr.ItemArray;

                        if (IdTable > 0 && !string.IsNullOrEmpty(FieldId))
                        {
                            newRow[FieldId] = IdTable++;
                        }

                        foreach (KeyValuePair<string, string> item in Param)
                        {
                            // Values are assigned as strings and the DataColumn converts them to
                            // its own type; a missing column or an unconvertible value throws, and
                            // the message is rethrown without its original type.
                            newRow[item.Key.ToString()] = item.Value.ToString();
                        }

                        data.Tables[Table].Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
