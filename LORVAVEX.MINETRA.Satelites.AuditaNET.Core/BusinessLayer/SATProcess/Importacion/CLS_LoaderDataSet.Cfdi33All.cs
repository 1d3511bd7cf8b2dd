/*
 * Loads one parsed CFDI 3.3 document into the shared data DataSet and undoes the load when a step
 * fails. Load_gMaestra_33All runs the table loaders in a fixed order and records a level number
 * after each one. If a step fails, RemoveRowTablesBulk reads that level, together with the master
 * id and header id from the first steps, to decide which tables to clear. RemoveRowTablesBulk
 * first reads the document's UUID from its master row, then clears tables level by level and
 * recurses into related payment and receipt master rows. The addenda, food-voucher and
 * fuel-statement loaders read the raw XML, append rows with counter-based keys, and link them to
 * the master row through its UUID.
 */
using CFDlibSerializer.Entities.Cfd33;
using LORVAVEX.PROCNASA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Runs the loaders for one CFDI 3.3 document. On any exception it rolls back with the
        /// level reached, then rethrows with the method name prefixed and the original exception as
        /// inner. The level is raised only after a step returns, so it counts finished steps. For
        /// example, a failure inside Load_gComprobanteEnc_33 leaves the level at 2, which clears
        /// relations but not headers. Ids from the first steps feed later ones, so the call order
        /// cannot be changed freely.
        /// </summary>
        private void Load_gMaestra_33All(DataSet dataSetXml, Comprobante cfdi33, string xmlcadena, string xmlPath)
        {
            // Declared outside the try so the catch block can pass the ids and the level reached
            // to the rollback. They stay 0 if the first loader throws, and level 0 makes the
            // rollback do nothing.
            int IdgMaestra = 0;
            int IdComprobante = 0;
            int LevelOfRemove = 0;
            try
            {
                IdgMaestra = 0;
                IdComprobante = 0;
                LevelOfRemove = 0;
                // The master id returned here keys most later tables. RemoveRowTablesBulk matches
                // it against gMaestra's NUM_DOC.
                IdgMaestra = Load_gMaestra_33(cfdi33, dataSetXml, xmlcadena);
                LevelOfRemove = 1;

                Load_CFDIRelacionados_33(cfdi33, IdgMaestra);
                LevelOfRemove = 2;

                // The header id is a separate key. The detail, payment and receipt loaders take
                // it, and the rollback matches it against NUM_DOC in gComprobanteENC and
                // gComprobanteDET.
                IdComprobante = Load_gComprobanteEnc_33(cfdi33, dataSetXml, IdgMaestra);
                LevelOfRemove = 3;

                Load_gComprobanteDet_33(cfdi33, IdComprobante);
                LevelOfRemove = 4;

                LoadImpuestos33(cfdi33, IdgMaestra);
                LevelOfRemove = 5;

                // These two loaders reread the file from xmlPath rather than using cfdi33, so they
                // find addenda and voucher nodes by their raw tag names.
                Load_Addenda_32_33_40(xmlPath, IdgMaestra);
                LevelOfRemove = 6;

                Load_ValesDeDespensa_32_33_40(xmlPath, IdgMaestra);
                LevelOfRemove = 7;

                Load_ComplementosComercioExterior_33(cfdi33, IdgMaestra);
                LevelOfRemove = 8;

                // Takes only the master id. The XML comes from the XmlContent member, which must
                // already hold this document's text.
                Load_EstadoDeCuentaCombustible_33_40(IdgMaestra);
                LevelOfRemove = 9;

                Load_ComplementosPagos_33(cfdi33, IdgMaestra, IdComprobante);
                LevelOfRemove = 10;

                Load_gRecibos_32_33_40(xmlPath, null, cfdi33, null, IdgMaestra, IdComprobante, dataSetXml);
                LevelOfRemove = 11;

                // The level jumps from 11 to 13 here. A later failure therefore also runs the
                // rollback's level 12 block, which removes ACuentaTerceros rows keyed by this
                // master id.
                LoadImpuestoLocales(cfdi33.Complemento.Any, IdgMaestra);
                LevelOfRemove = 13;

                // Origen is read from the last gMaestra row, which relies on that row belonging to
                // this document.
                string Origen = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();

                // Each entity loader is switched on or off by LoaderSettings and runs after all
                // document tables are filled. A failure in any of them still rolls back with level
                // 13, which also removes the document's dependent rows.
                if (LoaderSettings.Clients == true) Load_eClient_33(cfdi33, Origen);

                if (LoaderSettings.Suppliers == true)
                {
                    Load_eSupplier_33(cfdi33, Origen);
                }

                if (LoaderSettings.Employees == true)
                {
                    Load_eEmployee_33(dataSetXml, cfdi33, Origen);
                }

                if (LoaderSettings.Products == true)
                {
                    Load_eProduct_33(cfdi33, Origen);
                }

                if (LoaderSettings.ProductSuppliers == true)
                {
                    Load_eProductSupplier_33(cfdi33, Origen);
                }

                if (LoaderSettings.ProductEmployees == true)
                {
                    Load_eEmployeeConcept_33(dataSetXml, cfdi33, Origen);
                }
            }
            catch (Exception ex)
            {
                // With remove false, this document's gMaestra, gComprobanteENC and gComprobanteDET
                // rows are kept while rows in the other reached tables are removed. The recursive
                // calls inside pass true.
                RemoveRowTablesBulk(IdgMaestra, IdComprobante, LevelOfRemove, false);
                throw new Exception("Load_gMaestra_33All: " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Borra renglones marcados de DataTables y se supone que no importan los hijos;
        /// solo que deben estar marcados los registros hijo y el padre
        /// </summary>
        private void RemoveRowTablesBulk(int IdgMaestra, int IdComprobante = 0, int LevelOfRemove = 0, bool remove = false)
        {
            // Works top-down by level: each block runs once LevelOfRemove reaches the step that
            // filled its table, so level 5 clears relations and document taxes but not addenda.
            // The level 1, 3 and 4 blocks delete only when remove is true; the rest delete
            // regardless. Select returns an array, so removing its rows inside the loop does not
            // disturb the iteration.
            try
            {
                // UUID is set only by the level 1 block. The addenda, voucher, fuel, payment and
                // receipt blocks then use it; at level 0 it stays empty and no block runs.
                string UUID = string.Empty;
                if (LevelOfRemove >= 1)
                {
                    // Matches the master row by NUM_DOC with a numeric comparison. With remove
                    // false the row is only read for its UUID; if several rows match, the last
                    // one's UUID wins.
                    DataRow[] drgMaestra = data.Tables["gMaestra"].Select(string.Format("{0} = {1}", "NUM_DOC", IdgMaestra));
                    if (drgMaestra != null && drgMaestra.Length > 0)
                    {
                        foreach (DataRow dr in drgMaestra)
                        {
                            UUID = dr["UUID"].ToString();
                            if (remove)
                            {
                                data.Tables["gMaestra"].Rows.Remove(dr);
                            }
                        }
                    }
                }

                // Level 2 clears both related-CFDI tables, which hold the master id in
                // IdOperacion, whatever the remove flag says.
                if (LevelOfRemove >= 2)
                {
                    //Relaciones
                    DataRow[] drTipoRelacionCFDI = data.Tables["TipoRelacionCFDI"].Select(string.Format("{0} = {1}", "IdOperacion", IdgMaestra));
                    if (drTipoRelacionCFDI != null && drTipoRelacionCFDI.Length > 0)
                    {
                        foreach (DataRow dr in drTipoRelacionCFDI)
                        {
                            data.Tables["TipoRelacionCFDI"].Rows.Remove(dr);
                        }
                    }

                    DataRow[] drUUIDRelacionadoCFDI = data.Tables["UUIDRelacionadoCFDI"].Select(string.Format("{0} = {1}", "IdOperacion", IdgMaestra));
                    if (drUUIDRelacionadoCFDI != null && drUUIDRelacionadoCFDI.Length > 0)
                    {
                        foreach (DataRow dr in drUUIDRelacionadoCFDI)
                        {
                            data.Tables["UUIDRelacionadoCFDI"].Rows.Remove(dr);
                        }
                    }
                }

                // Header rows are matched by NUM_DOC equal to IdComprobante, not the master id. A
                // caller that leaves it at the default 0 removes only rows whose NUM_DOC is 0.
                if (LevelOfRemove >= 3 && remove)
                {
                    DataRow[] drgComprobanteEncCE = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "NUM_DOC", IdComprobante));
                    if (drgComprobanteEncCE != null && drgComprobanteEncCE.Length > 0)
                    {
                        foreach (DataRow dr in drgComprobanteEncCE)
                        {
                            data.Tables["gComprobanteENC"].Rows.Remove(dr);
                        }
                    }
                }

                if (LevelOfRemove >= 4 && remove)
                {
                    DataRow[] drgComprobanteDetDB = data.Tables["gComprobanteDET"].Select(string.Format("{0} = {1}", "NUM_DOC", IdComprobante));
                    if (drgComprobanteDetDB != null && drgComprobanteDetDB.Length > 0)
                    {
                        foreach (DataRow dr in drgComprobanteDetDB)
                        {
                            // ImpuestoProducto has no header key, so it is found per detail row
                            // through ClaveGuidDet, quoted as text in the filter. It is read
                            // before the detail row is removed below.
                            DataRow[] drImpuestosProducto = data.Tables["ImpuestoProducto"].Select(string.Format("{0} = '{1}'", "ClaveGuidDet", dr["ClaveGuidDet"]));
                            if (drImpuestosProducto != null && drImpuestosProducto.Length > 0)
                            {
                                foreach (DataRow di in drImpuestosProducto)
                                {
                                    data.Tables["ImpuestoProducto"].Rows.Remove(di);
                                }
                            }
                            data.Tables["gComprobanteDET"].Rows.Remove(dr);
                        }
                    }
                }

                // Document-level tax rows hold the master id in a column named IdComprobante, so
                // they are matched with IdgMaestra, not with the header id.
                if (LevelOfRemove >= 5)
                {
                    DataRow[] drImpuestosTraslados = data.Tables["ImpuestosTraslados"].Select(string.Format("{0} = {1}", "IdComprobante", IdgMaestra));
                    if (drImpuestosTraslados != null && drImpuestosTraslados.Length > 0)
                    {
                        foreach (DataRow dr in drImpuestosTraslados)
                        {
                            data.Tables["ImpuestosTraslados"].Rows.Remove(dr);
                        }
                    }

                    DataRow[] drImpuestosRetenciones = data.Tables["ImpuestosRetenciones"].Select(string.Format("{0} = {1}", "IdComprobante", IdgMaestra));
                    if (drImpuestosRetenciones != null && drImpuestosRetenciones.Length > 0)
                    {
                        foreach (DataRow dr in drImpuestosRetenciones)
                        {
                            data.Tables["ImpuestosRetenciones"].Rows.Remove(dr);
                        }
                    }
                }

                // Addenda, vouchers and fuel statements have no numeric link to the master. They
                // are found by the UUID copied from it at load time, quoted in the filter.
                if (LevelOfRemove >= 6)
                {
                    //Addenda 3.2; 3.3; 4.0
                    DataRow[] drAddendaNumOrden = data.Tables["AddendaNumOrden"].Select("UUID = '" + UUID + "'");
                    if (drAddendaNumOrden != null && drAddendaNumOrden.Length > 0)
                    {
                        foreach (DataRow dr in drAddendaNumOrden)
                        {
                            data.Tables["AddendaNumOrden"].Rows.Remove(dr);
                        }
                    }
                }

                // Voucher details are keyed by their header's NUM_DOC, so each header's details
                // are collected and removed before the header itself.
                if (LevelOfRemove >= 7)
                {
                    //Vales de despensa
                    DataRow[] drValesDeDespensaENC = data.Tables["ValesDeDespensaENC"].Select("UUID = '" + UUID + "'");
                    if (drValesDeDespensaENC != null && drValesDeDespensaENC.Length > 0)
                    {
                        foreach (DataRow dr in drValesDeDespensaENC)
                        {
                            DataRow[] drValesDeDespensaDET = data.Tables["ValesDeDespensaDET"].Select("NUM_DOC = " + dr["NUM_DOC"].ToString());
                            if (drValesDeDespensaDET != null && drValesDeDespensaDET.Length > 0)
                            {
                                foreach (DataRow drDET in drValesDeDespensaDET)
                                {
                                    data.Tables["ValesDeDespensaDET"].Rows.Remove(drDET);
                                }
                            }

                            data.Tables["ValesDeDespensaENC"].Rows.Remove(dr);
                        }
                    }
                }

                // Foreign-trade headers hold the master id in OperacionId, and their goods are
                // selected by OperacionId equal to the header's NUM_DOC. Specific descriptions are
                // matched by the header's NUM_DOC too, so the first goods row's pass removes them
                // all and later passes find none.
                if (LevelOfRemove >= 8)
                {
                    //COMERCIO EXTRANJERO
                    DataRow[] drComercioExterior = data.Tables["ComercioExterior"].Select(string.Format("{0} = {1}", "OperacionId", IdgMaestra));
                    if (drComercioExterior != null && drComercioExterior.Length > 0)
                    {
                        foreach (DataRow dr in drComercioExterior)
                        {
                            DataRow[] drComercioExteriorMercancia = data.Tables["ComercioExteriorMercancia"].Select("OperacionId = " + dr["NUM_DOC"].ToString());
                            if (drComercioExteriorMercancia != null && drComercioExteriorMercancia.Length > 0)
                            {
                                foreach (DataRow drMercancia in drComercioExteriorMercancia)
                                {
                                    DataRow[] drComercioExteriorMercanciaDescripcionEspecifica = data.Tables["MercanciaDescripcionEspecifica"].Select("OperacionId = " + dr["NUM_DOC"].ToString());
                                    if (drComercioExteriorMercanciaDescripcionEspecifica != null && drComercioExteriorMercanciaDescripcionEspecifica.Length > 0)
                                    {
                                        foreach (DataRow drMercanciaDescripcionEspecifica in drComercioExteriorMercanciaDescripcionEspecifica)
                                        {
                                            data.Tables["MercanciaDescripcionEspecifica"].Rows.Remove(drMercanciaDescripcionEspecifica);
                                        }
                                    }

                                    data.Tables["ComercioExteriorMercancia"].Rows.Remove(drMercancia);
                                }
                            }

                            data.Tables["ComercioExterior"].Rows.Remove(dr);
                        }
                    }
                }

                // Fuel statements are removed by UUID alone and have no child table.
                if (LevelOfRemove >= 9)
                {
                    //EstadoDeCuentaCombustible
                    DataRow[] drEstadoDeCuentaCombustible = data.Tables["EstadoDeCuentaCombustible"].Select("UUID = '" + UUID + "'");
                    if (drEstadoDeCuentaCombustible != null && drEstadoDeCuentaCombustible.Length > 0)
                    {
                        foreach (DataRow dr in drEstadoDeCuentaCombustible)
                        {
                            data.Tables["EstadoDeCuentaCombustible"].Rows.Remove(dr);
                        }
                    }
                }

                // Matches 10 and above, so it runs whenever the failure came after the payments
                // step.
                if (LevelOfRemove >= 10)
                {
                    // The LIKE filter, with wildcards on both sides, finds every master row whose
                    // UUID text contains this document's UUID. That includes this document's own
                    // master row while it is still in the table. For example, UUID abc matches a
                    // row holding abc and a row holding a longer text containing abc.
                    DataRow[] drgMaestraPagos = data.Tables["gMaestra"].Select("UUID like '%" + UUID + "%'");
                    List<int> listIdgMaestraPago = new List<int>();
                    foreach (DataRow dr in drgMaestraPagos)
                    {
                        listIdgMaestraPago.Add(Convert.ToInt32(dr["NUM_DOC"]));
                    }


                    //ComplementosPagosTotales
                    if (drgMaestraPagos != null && drgMaestraPagos.Length > 0)
                    {
                        foreach (int PagoIdgMaestra in listIdgMaestraPago)
                        {
                            // Payment totals and payment rows hold the related master id in
                            // OperacionId. Their children link to the parent row's NUM_DOC one
                            // level at a time: payment, then its related documents and tax groups,
                            // then each group's withholdings and transfers.
                            DataRow[] drComplementosPagosTotales = data.Tables["ComplementosPagosTotales"].Select(string.Format("{0} = {1}", "OperacionId", PagoIdgMaestra));
                            if (drComplementosPagosTotales != null && drComplementosPagosTotales.Length > 0)
                            {
                                foreach (DataRow dr in drComplementosPagosTotales)
                                {
                                    data.Tables["ComplementosPagosTotales"].Rows.Remove(dr);
                                }
                            }

                            // Read before the payment rows are removed and used only by the
                            // recursion below, which takes its first row. Here gComprobanteENC is
                            // matched by its IdgMaestra column, not by NUM_DOC.
                            DataRow[] drgComprobanteENCPago = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "IdgMaestra", PagoIdgMaestra));

                            //ComplementosPagosImpuestos > ComplementosPagosRetencion
                            //ComplementosPagosImpuestos > ComplementosPagosTraslado
                            DataRow[] drComplementosPagosPago = data.Tables["ComplementosPagosPago"].Select(string.Format("{0} = {1}", "OperacionId", PagoIdgMaestra));
                            if (drComplementosPagosPago != null && drComplementosPagosPago.Length > 0)
                            {
                                foreach (DataRow dr in drComplementosPagosPago)
                                {
                                    //ComplementosPagosDoctoRelacionado
                                    DataRow[] drComplementosPagosDoctoRelacionado = data.Tables["ComplementosPagosDoctoRelacionado"].Select("OperacionId = " + dr["NUM_DOC"].ToString());
                                    if (drComplementosPagosDoctoRelacionado != null && drComplementosPagosDoctoRelacionado.Length > 0)
                                    {
                                        foreach (DataRow drCPDR in drComplementosPagosDoctoRelacionado)
                                        {
                                            data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Remove(drCPDR);
                                        }
                                    }

                                    //ComplementosPagosImpuestos
                                    DataRow[] drComplementosPagosImpuestos = data.Tables["ComplementosPagosImpuestos"].Select("OperacionId = " + dr["NUM_DOC"].ToString());
                                    if (drComplementosPagosImpuestos != null && drComplementosPagosImpuestos.Length > 0)
                                    {
                                        foreach (DataRow drCPI in drComplementosPagosImpuestos)
                                        {
                                            // Withholdings and transfers hang off a tax group's
                                            // NUM_DOC, so they are removed before the group row at
                                            // the end of this loop.
                                            DataRow[] drComplementosPagosRetencion = data.Tables["ComplementosPagosRetencion"].Select("OperacionId = " + drCPI["NUM_DOC"].ToString());
                                            if (drComplementosPagosRetencion != null && drComplementosPagosRetencion.Length > 0)
                                            {
                                                foreach (DataRow drCPIR in drComplementosPagosRetencion)
                                                {
                                                    data.Tables["ComplementosPagosRetencion"].Rows.Remove(drCPIR);
                                                }
                                            }

                                            DataRow[] drComplementosPagosTraslado = data.Tables["ComplementosPagosTraslado"].Select("OperacionId = " + drCPI["NUM_DOC"].ToString());
                                            if (drComplementosPagosTraslado != null && drComplementosPagosTraslado.Length > 0)
                                            {
                                                foreach (DataRow drCPIT in drComplementosPagosTraslado)
                                                {
                                                    data.Tables["ComplementosPagosTraslado"].Rows.Remove(drCPIT);
                                                }
                                            }

                                            data.Tables["ComplementosPagosImpuestos"].Rows.Remove(drCPI);
                                        }
                                    }

                                    //ComplementosPagosPago
                                    data.Tables["ComplementosPagosPago"].Rows.Remove(dr);
                                }
                            }

                            // Recurses with level 9 and remove true, so the payment document's own
                            // master, header, detail and lower-level rows are deleted. A level
                            // below 10 keeps the recursion from entering this block again. From level
                            // 11 the receipts block below deletes them, after its gRecibos rows.
                            if (LevelOfRemove == 10)
                            RemoveRowTablesBulk(
                                PagoIdgMaestra,
                                Convert.ToInt32(drgComprobanteENCPago[0]["NUM_DOC"]),
                                LevelOfRemove >= 10 ? 9 : LevelOfRemove - 1,
                                true);
                        }
                    }
                }

                if (LevelOfRemove >= 11)
                {
                    // Uses the same contains-UUID match as the payment block. For each master row
                    // found, its header id is looked up so that gRecibos rows keyed by
                    // ComprobanteId can be removed before the recursive call clears the rest.
                    DataRow[] drgMaestraRecibo = data.Tables["gMaestra"].Select("UUID like '%" + UUID + "%'");
                    foreach (DataRow drgM in drgMaestraRecibo)
                    {
                        DataRow[] drComProbIDSearch = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "IdgMaestra", drgM["NUM_DOC"]));
                        // Stays 0 when the master row has no header. In that case gRecibos is
                        // filtered on ComprobanteId 0, and the recursion gets 0 as its header id.
                        int ComprobanteId = 0;
                        if (drComProbIDSearch != null && drComProbIDSearch.Length > 0)
                        {
                            ComprobanteId = Convert.ToInt32(drComProbIDSearch[0]["NUM_DOC"]);
                        }

                        DataRow[] drgRecibos = data.Tables["gRecibos"].Select(string.Format("{0} = {1}", "ComprobanteId", ComprobanteId));
                        if (drgRecibos != null && drgRecibos.Length > 0)
                        {
                            foreach (DataRow rec in drgRecibos)
                            {
                                data.Tables["gRecibos"].Rows.Remove(rec);
                            }
                        }

                        // Level 11 and above map to 9 here, so the recursion stops short of the
                        // payment and receipt blocks.
                        RemoveRowTablesBulk(
                                Convert.ToInt32(drgM["NUM_DOC"]),
                                ComprobanteId,
                                LevelOfRemove >= 11 ? 9 : LevelOfRemove - 1,
                                true);
                    }

                }

                if (LevelOfRemove >= 12)
                {
                    // Load_gMaestra_33All never sets level 12, so from there this block runs only
                    // at level 13. ACuentaTerceros is keyed by its gMaestraID column.
                    DataRow[] drCuentaTerceros = data.Tables["ACuentaTerceros"].Select(string.Format("{0} = {1}", "gMaestraID", IdgMaestra));
                    if (drCuentaTerceros != null && drCuentaTerceros.Length > 0)
                    {
                        foreach (DataRow dr in drCuentaTerceros)
                        {
                            data.Tables["ACuentaTerceros"].Rows.Remove(dr);
                        }
                    }
                }

                if (LevelOfRemove >= 13)
                {
                    // Local taxes, local withholdings and local transfers each hold the master id
                    // in IdgMaestra. They are cleared independently, in no parent-child order.
                    DataRow[] drImpuestosLocales = data.Tables["ImpuestosLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));
                    if (drImpuestosLocales != null && drImpuestosLocales.Length > 0)
                    {
                        foreach (DataRow dr in drImpuestosLocales)
                        {
                            data.Tables["ImpuestosLocales"].Rows.Remove(dr);
                        }
                    }

                    DataRow[] drImpuestosRetencionesLocales = data.Tables["ImpuestosRetencionesLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));
                    if (drImpuestosRetencionesLocales != null && drImpuestosRetencionesLocales.Length > 0)
                    {
                        foreach (DataRow dr in drImpuestosRetencionesLocales)
                        {
                            data.Tables["ImpuestosRetencionesLocales"].Rows.Remove(dr);
                        }
                    }

                    DataRow[] drImpuestosTrasladosLocales = data.Tables["ImpuestosTrasladosLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));
                    if (drImpuestosTrasladosLocales != null && drImpuestosTrasladosLocales.Length > 0)
                    {
                        foreach (DataRow dr in drImpuestosTrasladosLocales)
                        {
                            data.Tables["ImpuestosTrasladosLocales"].Rows.Remove(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a new Exception holding only the message plus a trailing space, with
                // no inner exception. When called from Load_gMaestra_33All's catch, this exception
                // propagates in place of that method's own wrapped one.
                throw new Exception(ex.Message + " ");
            }
        }

        /// <summary>
        /// Finds the first numOrden element with non-blank text and, if one exists, appends one
        /// AddendaNumOrden row linked to the master by UUID. A file that fails to load is ignored:
        /// the document stays empty and nothing is added.
        /// </summary>
        private void Load_Addenda_32_33_40(string XmlPath, int IdMaestra)
        {
            string NumOrden = string.Empty;
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the document from fetching external DTDs or entities while
            // it loads.
            doc.XmlResolver = null;

            try
            {
                doc.Load(XmlPath);
            }
            catch (Exception) { }

            if (doc != null && doc.DocumentElement != null)
            {
                // GetElementsByTagName compares against the qualified name, so only unprefixed
                // numOrden elements match, at any depth.
                XmlNodeList AddendasNumOrden = doc.GetElementsByTagName("numOrden");

                // Stops at the first element with non-whitespace text. If all are blank, NumOrden
                // keeps the last one's text and the check below adds no row.
                foreach (XmlNode n in AddendasNumOrden)
                {
                    NumOrden = n.InnerText;
                    if (!string.IsNullOrWhiteSpace(NumOrden))
                    {
                        break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(NumOrden))
                {
                    // Keys are the current row count plus one; for example, 3 existing rows give
                    // CVE_ENC and NUM_DOC of 4.
                    int i = data.Tables["AddendaNumOrden"].Rows.Count;
                    DataRow dr = data.Tables["AddendaNumOrden"].NewRow();
                    dr["CVE_ENC"] = (i + 1);
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = (i + 1);
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = GLOBAL.gUsuario.Login;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;
                    dr["numOrden"] = NumOrden;
                    // The master row is found by position, IdMaestra - 1, so master ids are
                    // treated as 1-based row indexes; IdMaestra 5 reads Rows[4].
                    dr["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                    dr.Table.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Adds one ValesDeDespensaENC row per valesdedespensa:ValesDeDespensa node, and one
        /// ValesDeDespensaDET row per concept in the first valesdedespensa:Conceptos element. Only
        /// those exact prefixed names match. A file that fails to load yields an empty document and
        /// no rows.
        /// </summary>
        private void Load_ValesDeDespensa_32_33_40(string xmlPath, int IdMaestra)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.Load(xmlPath);
            }
            catch (Exception) { }

            try
            {
                XmlNodeList Nodos = doc.GetElementsByTagName("valesdedespensa:ValesDeDespensa");

                foreach (XmlNode nodo in Nodos)
                {
                    int control_enc = 0;
                    // Header NUM_DOC is the row count plus one. CVE_ENC is not set on these header
                    // rows, unlike the detail rows.
                    control_enc = data.Tables["ValesDeDespensaENC"].Rows.Count + 1;

                    DataRow dr = data.Tables["ValesDeDespensaENC"].NewRow();
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = control_enc;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = GLOBAL.gUsuario.Login;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;

                    // Attribute names are lowercased before matching, so Total and total fill the
                    // same column. Unknown attributes are skipped, and their columns keep the new
                    // row's defaults.
                    foreach (XmlAttribute atributo in nodo.Attributes)
                    {
                        switch (atributo.Name.ToLower())
                        {
                            case "version":
                                dr["version"] = Convert.ToDouble(atributo.Value);
                                break;
                            case "tipooperacion":
                                dr["tipoOperacion"] = atributo.Value;
                                break;
                            case "registropatronal":
                                dr["registroPatronal"] = atributo.Value;
                                break;
                            case "numerodecuenta":
                                dr["numeroDeCuenta"] = atributo.Value;
                                break;
                            case "total":
                                dr["total"] = Convert.ToDouble(atributo.Value);
                                // UUID is copied only when a total attribute exists, read from the
                                // master row by position as in the addenda loader.
                                dr["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                                break;
                        }
                    }

                    dr.Table.Rows.Add(dr);
                }

                XmlNodeList Conceptos = doc.GetElementsByTagName("valesdedespensa:Conceptos");

                if (Conceptos != null && Conceptos.Count > 0)
                {
                    // Only the first Conceptos element is read, even when the file has several
                    // voucher nodes.
                    XmlNodeList Nodos_Concepto = ((XmlElement)Conceptos[0]).GetElementsByTagName("valesdedespensa:Concepto");

                    foreach (XmlNode node in Nodos_Concepto)
                    {
                        int control_det = 0;
                        control_det = data.Tables["ValesDeDespensaDET"].Rows.Count;
                        int control_cv_doc_enc = 0;
                        // Each detail takes NUM_DOC from the last ENC row in the table, so
                        // concepts attach to the most recently added voucher header. With no
                        // header row the index is -1, and the resulting exception is rethrown by
                        // the catch below.
                        control_cv_doc_enc = data.Tables["ValesDeDespensaENC"].Rows.Count;

                        DataRow dr_detail = data.Tables["ValesDeDespensaDET"].NewRow();
                        dr_detail["CVE_BLOQ"] = DBNull.Value;
                        dr_detail["CVE_ENC"] = (control_det + 1);
                        dr_detail["NUM_DOC"] = (data.Tables["ValesDeDespensaENC"].Rows[control_cv_doc_enc - 1]["NUM_DOC"]);
                        dr_detail["FHA_ALTA"] = DateTime.Now;
                        dr_detail["FHA_CAMBIO"] = DBNull.Value;
                        dr_detail["ACTUALIZADO"] = DBNull.Value;
                        dr_detail["USUARIO"] = GLOBAL.gUsuario.Login;
                        dr_detail["CONT_ENC"] = 1;

                        foreach (XmlAttribute atributodetalle in node.Attributes)
                        {
                            switch (atributodetalle.Name.ToLower())
                            {
                                case "identificador":
                                    dr_detail["identificador"] = atributodetalle.Value;
                                    break;
                                case "fecha":
                                    // The minimum DateTime, written in ISO form, is stored as
                                    // DBNull. Any other text goes through Convert.ToDateTime,
                                    // which uses the current culture.
                                    if (atributodetalle.Value != "0001-01-01T00:00:00")
                                    {
                                        dr_detail["fecha"] = Convert.ToDateTime(atributodetalle.Value);
                                    }
                                    else
                                    {
                                        dr_detail["fecha"] = DBNull.Value;
                                    }
                                    break;
                                case "rfc":
                                    dr_detail["rfc"] = atributodetalle.Value;
                                    break;
                                case "curp":
                                    dr_detail["curp"] = atributodetalle.Value;
                                    break;
                                case "nombre":
                                    dr_detail["nombre"] = atributodetalle.Value;
                                    break;
                                case "numseguridadsocial":
                                    dr_detail["numSeguridadSocial"] = atributodetalle.Value;
                                    break;
                                case "importe":
                                    dr_detail["importe"] = Convert.ToDouble(atributodetalle.Value);
                                    break;
                            }
                        }

                        dr_detail.Table.Rows.Add(dr_detail);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with a prefix spelled with a doubled underscore, which matters when
                // searching logs. The original exception is not passed as inner, so only its
                // message survives.
                throw new Exception("Load_ValesDeDespensa_32__33_40: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds one EstadoDeCuentaCombustible row per fuel-statement node found in the XmlContent
        /// string. Errors while loading or building rows are swallowed, so this step never fails
        /// the caller, and rows already added stay.
        /// </summary>
        private void Load_EstadoDeCuentaCombustible_33_40(int IdMaestra)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                // Parses the in-memory XmlContent rather than a path, so that member must hold the
                // current document's text when this runs.
                doc.LoadXml(XmlContent);
            }
            catch (Exception) { }

            try
            {
                XmlNodeList Nodos = null;

                // Nodes with the ecc12 prefix are taken first. The ecc11 nodes are read only when
                // there are no ecc12 nodes, so a document mixing both loads just the ecc12 ones.
                Nodos = doc.GetElementsByTagName("ecc12:EstadoDeCuentaCombustible");
                if (Nodos.Count == 0)
                {
                    Nodos = doc.GetElementsByTagName("ecc11:EstadoDeCuentaCombustible");
                }

                foreach (XmlNode nodo in Nodos)
                {
                    int control_enc = 0;
                    // Keys are the row count plus one, as in the addenda loader, and CVE_ENC and
                    // NUM_DOC get the same value.
                    control_enc = data.Tables["EstadoDeCuentaCombustible"].Rows.Count;

                    DataRow dr = data.Tables["EstadoDeCuentaCombustible"].NewRow();
                    dr["CVE_ENC"] = control_enc + 1;
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = (control_enc + 1);
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = GLOBAL.gUsuario.Login;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;

                    foreach (XmlAttribute atributo in nodo.Attributes)
                    {
                        switch (atributo.Name.ToLower())
                        {
                            case "tipooperacion":
                                dr["TipoOperacion"] = atributo.Value;
                                break;
                            case "numerodecuenta":
                                dr["NumeroDeCuenta"] = atributo.Value;
                                break;
                            case "subtotal":
                                dr["SubTotal"] = Convert.ToDouble(atributo.Value);
                                break;
                            case "total":
                                dr["Total"] = Convert.ToDouble(atributo.Value);
                                // The UUID link is written only when a total attribute is present,
                                // reading the master row at position IdMaestra - 1.
                                dr["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                                break;
                        }
                    }
                    // The row is added only after all its attributes are read. A conversion error
                    // therefore skips this node's row and ends the loop, and the catch below
                    // swallows it.
                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
