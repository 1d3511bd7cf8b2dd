/*
 * Copies tax, third-party and related-document data from parsed CFDI 4.0 receipts into tables of
 * the shared DataSet `data`, and copies client, supplier, employee and product data from CFDI 3.2
 * and 3.3 receipts into tables of `dataAditionals`. Every loader builds a row with `NewRow`, fills
 * it from the receipt object and appends it through the row's own `Table.Rows.Add`. The 4.0
 * loaders number new rows from the table's current row count and link each one to its master
 * record through the caller's `idMaestra` or a detail GUID string. The 3.2 and 3.3 loaders are
 * gated by the `origen` string, so one receipt only feeds the tables that match its source. Any
 * exception is caught and rethrown as a plain `Exception` carrying only the original message.
 */
using CFDLib;
using CFDLib.Entities.Complementos.Nomina12;
using Cfd32 = CFDlibSerializer.Entities.Cfd32;
using Cfd33 = CFDlibSerializer.Entities.Cfd33;
using Cfd40 = CFDlibSerializer.Entities.Cfd40;
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    #region Class :: CLS LoaderDataSet
    public partial class CLS_LoaderDataSet
    {
        #region cfdi 4.0
        /// <summary>
        /// Adds one `ImpuestosTraslados` row for each transferred tax at receipt level in a 4.0
        /// receipt, tied to the master record through `idMaestra`. A receipt with no `Impuestos`
        /// block adds nothing.
        /// </summary>
        private void Load_ImpuestosTraslados_40(Cfd40.Comprobante Comprobante40, int idMaestra)
        {
            try
            {
                int idSeleccion = data.Tables["gMaestra"].Rows.Count;

                if (Comprobante40.Impuestos != null)
                {
                    // If `Impuestos` exists but `Traslados` is null, this foreach throws. The
                    // catch below turns that into a plain `Exception` with the same message.
                    foreach (Cfd40.ComprobanteImpuestosTraslado impuesto in Comprobante40.Impuestos.Traslados)
                    {
                        // Row count is read again on every pass, so each new row gets the next
                        // number. With 3 rows already in the table, the new row gets `CVE_ENC` and
                        // `NUM_DOC` equal to 4. This holds only while rows are appended and never
                        // removed.
                        int cveEnc = data.Tables["ImpuestosTraslados"].Rows.Count;
                        DataRow drImpuestosTraslados = data.Tables["ImpuestosTraslados"].NewRow();
                        drImpuestosTraslados["CVE_ENC"] = cveEnc + 1;
                        drImpuestosTraslados["CVE_BLOQ"] = DBNull.Value;
                        drImpuestosTraslados["NUM_DOC"] = cveEnc + 1;
                        drImpuestosTraslados["FHA_ALTA"] = DateTime.Now;
                        drImpuestosTraslados["FHA_CAMBIO"] = DBNull.Value;
                        // The audit columns are filled the same way by every 4.0 loader: the
                        // creation time is now, the user is the global login, and the change
                        // fields start empty.
                        drImpuestosTraslados["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                        drImpuestosTraslados["ULTIMOUSR"] = DBNull.Value;
                        drImpuestosTraslados["ACTUALIZADO"] = DBNull.Value;
                        drImpuestosTraslados["NUMDOCPADRE"] = 0;
                        drImpuestosTraslados["BLQPADRE"] = 0;
                        drImpuestosTraslados["CONT_ENC"] = 1;
                        // Maps the tax code to a readable name after trimming, so " 002" gives
                        // "IVA". Any other code hits the empty default and leaves the `impuesto`
                        // column at the value a new row gets from the table.
                        switch (impuesto.Impuesto.Trim())
                        {
                            case "001":
                                drImpuestosTraslados["impuesto"] = "ISR";
                                break;
                            case "002":
                                drImpuestosTraslados["impuesto"] = "IVA";
                                break;
                            case "003":
                                drImpuestosTraslados["impuesto"] = "IEPS";
                                break;
                            default:
                                break;
                        }
                        // Rate, amount and base are copied as they come from the parsed receipt.
                        // No rounding or conversion happens here.
                        drImpuestosTraslados["tipoFactor"] = impuesto.TipoFactor;
                        drImpuestosTraslados["IdComprobante"] = idMaestra;
                        drImpuestosTraslados["tasa"] = impuesto.TasaOCuota;
                        drImpuestosTraslados["importe"] = impuesto.Importe;
                        drImpuestosTraslados["Base"] = impuesto.Base;
                        // `NewRow` only creates a detached row. It is not part of the table until
                        // this `Add`, and the next pass's row count depends on it.
                        drImpuestosTraslados.Table.Rows.Add(drImpuestosTraslados);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message survives the rethrow, so callers see the original text but not
                // the original exception type or stack.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one `ImpuestosRetenciones` row per withheld tax at receipt level in a 4.0 receipt.
        /// It numbers and audits rows the same way as the transferred-tax loader and uses the same
        /// code-to-name mapping. It stores only the tax name and the amount, since withholdings
        /// here carry no base, factor or rate.
        /// </summary>
        private void Load_ImpuestosRetenciones_40(Cfd40.Comprobante Comprobante40, int idMaestra)
        {
            try
            {
                int idSeleccion = data.Tables["gMaestra"].Rows.Count;

                if (Comprobante40.Impuestos != null)
                {
                    // A null `Retenciones` list under a non-null `Impuestos` throws here and
                    // surfaces through the catch.
                    foreach (Cfd40.ComprobanteImpuestosRetencion impuesto in Comprobante40.Impuestos.Retenciones)
                    {
                        int cveEnc = data.Tables["ImpuestosRetenciones"].Rows.Count;
                        DataRow drImpuestosRetenciones = data.Tables["ImpuestosRetenciones"].NewRow();
                        drImpuestosRetenciones["CVE_ENC"] = cveEnc + 1;
                        drImpuestosRetenciones["CVE_BLOQ"] = DBNull.Value;
                        drImpuestosRetenciones["NUM_DOC"] = cveEnc + 1;
                        drImpuestosRetenciones["FHA_ALTA"] = DateTime.Now;
                        drImpuestosRetenciones["FHA_CAMBIO"] = DBNull.Value;
                        drImpuestosRetenciones["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                        drImpuestosRetenciones["ULTIMOUSR"] = DBNull.Value;
                        drImpuestosRetenciones["ACTUALIZADO"] = DBNull.Value;
                        drImpuestosRetenciones["NUMDOCPADRE"] = 0;
                        drImpuestosRetenciones["BLQPADRE"] = 0;
                        drImpuestosRetenciones["CONT_ENC"] = 1;
                        switch (impuesto.Impuesto.Trim())
                        {
                            case "001":
                                drImpuestosRetenciones["impuesto"] = "ISR";
                                break;
                            case "002":
                                drImpuestosRetenciones["impuesto"] = "IVA";
                                break;
                            case "003":
                                drImpuestosRetenciones["impuesto"] = "IEPS";
                                break;
                            default:
                                break;
                        }
                        // Links the row to its master record by the caller's id. No UUID is stored
                        // in this table.
                        drImpuestosRetenciones["IdComprobante"] = idMaestra;
                        drImpuestosRetenciones["importe"] = impuesto.Importe;
                        drImpuestosRetenciones.Table.Rows.Add(drImpuestosRetenciones);

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Writes the taxes of one concept (line item) into the single `ImpuestoProducto` table.
        /// Transfers and withholdings share the table and are told apart by the `Tipo` column. Each
        /// row is tied to its concept through `ClaveGUIDDET` rather than a numeric detail id. The
        /// caller must pass a concept whose `Impuestos` is not null, because both checks below
        /// dereference it directly.
        /// </summary>
        private void Load_ImpuestoProducto_40(Cfd40.ComprobanteConcepto Concepto, string ClaveGUIDDET)
        {
            try
            {
                // The null and count check lets a concept with only withholdings or only transfers
                // skip the other block without error.
                if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                {
                    foreach (Cfd40.ComprobanteConceptoImpuestosTraslado impuesto in Concepto.Impuestos.Traslados)
                    {
                        // Transfers and withholdings draw their numbers from the same table count.
                        // For a concept with two transfers and one withholding added to an empty
                        // table, the rows get 1, 2 and 3.
                        int cveEnc = data.Tables["ImpuestoProducto"].Rows.Count;
                        DataRow drImpuestoProducto = data.Tables["ImpuestoProducto"].NewRow();
                        drImpuestoProducto["CVE_ENC"] = cveEnc + 1;
                        drImpuestoProducto["CVE_BLOQ"] = DBNull.Value;
                        drImpuestoProducto["NUM_DOC"] = cveEnc + 1;
                        drImpuestoProducto["FHA_ALTA"] = DateTime.Now;
                        drImpuestoProducto["FHA_CAMBIO"] = DBNull.Value;
                        drImpuestoProducto["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                        drImpuestoProducto["ULTIMOUSR"] = DBNull.Value;
                        drImpuestoProducto["ACTUALIZADO"] = DBNull.Value;
                        drImpuestoProducto["NUMDOCPADRE"] = 0;
                        drImpuestoProducto["BLQPADRE"] = 0;
                        drImpuestoProducto["CONT_ENC"] = 1;
                        // `IdDetalle` is always 0 here. The link to the concept is carried by
                        // `ClaveGuidDet` instead.
                        drImpuestoProducto["IdDetalle"] = 0;
                        drImpuestoProducto["Tipo"] = "Traslado";
                        // Unlike the receipt-level loaders, the raw tax code is stored without
                        // mapping it to a name.
                        drImpuestoProducto["Impuesto"] = impuesto.Impuesto;
                        drImpuestoProducto["TipoFactor"] = impuesto.TipoFactor;
                        drImpuestoProducto["Base"] = impuesto.Base;
                        drImpuestoProducto["Importe"] = impuesto.Importe;
                        drImpuestoProducto["TasaOCuota"] = impuesto.TasaOCuota;
                        drImpuestoProducto["ClaveGuidDet"] = ClaveGUIDDET;
                        drImpuestoProducto.Table.Rows.Add(drImpuestoProducto);
                    }
                }
                // Withholding rows fill the same columns as transfer rows, including base, factor
                // and rate, and differ only in `Tipo`.
                if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                {
                    foreach (Cfd40.ComprobanteConceptoImpuestosRetencion impuesto in Concepto.Impuestos.Retenciones)
                    {
                        int cveEnc = data.Tables["ImpuestoProducto"].Rows.Count;
                        DataRow drImpuestoProducto = data.Tables["ImpuestoProducto"].NewRow();
                        drImpuestoProducto["CVE_ENC"] = cveEnc + 1;
                        drImpuestoProducto["CVE_BLOQ"] = DBNull.Value;
                        drImpuestoProducto["NUM_DOC"] = cveEnc + 1;
                        drImpuestoProducto["FHA_ALTA"] = DateTime.Now;
                        drImpuestoProducto["FHA_CAMBIO"] = DBNull.Value;
                        drImpuestoProducto["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                        drImpuestoProducto["ULTIMOUSR"] = DBNull.Value;
                        drImpuestoProducto["ACTUALIZADO"] = DBNull.Value;
                        drImpuestoProducto["NUMDOCPADRE"] = 0;
                        drImpuestoProducto["BLQPADRE"] = 0;
                        drImpuestoProducto["CONT_ENC"] = 1;
                        drImpuestoProducto["IdDetalle"] = 0;
                        drImpuestoProducto["Tipo"] = "Retencion";
                        drImpuestoProducto["Impuesto"] = impuesto.Impuesto;
                        drImpuestoProducto["TipoFactor"] = impuesto.TipoFactor;
                        drImpuestoProducto["Base"] = impuesto.Base;
                        drImpuestoProducto["Importe"] = impuesto.Importe;
                        drImpuestoProducto["TasaOCuota"] = impuesto.TasaOCuota;
                        drImpuestoProducto["ClaveGuidDet"] = ClaveGUIDDET;
                        drImpuestoProducto.Table.Rows.Add(drImpuestoProducto);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one `ACuentaTerceros` row for each concept of a 4.0 receipt that names a third
        /// party on whose behalf it was billed. Concepts without that node are skipped. So a
        /// receipt with three concepts, one of them third-party, adds a single row.
        /// </summary>
        private void Load_ACuentaTerceros_40(Cfd40.Comprobante Comprobante40, int IdMaestra)
        {
            try
            {

                // A null `Conceptos` collection would throw here and surface through the catch.
                foreach (Cfd40.ComprobanteConcepto temp in Comprobante40.Conceptos)
                {

                    if (temp.ACuentaTerceros != null)
                    {
                        int cveEnc = data.Tables["ACuentaTerceros"].Rows.Count;
                        DataRow drACuentaTerceros = data.Tables["ACuentaTerceros"].NewRow();
                        drACuentaTerceros["CVE_ENC"] = cveEnc + 1;
                        drACuentaTerceros["CVE_BLOQ"] = DBNull.Value;
                        drACuentaTerceros["NUM_DOC"] = cveEnc + 1;
                        drACuentaTerceros["FHA_ALTA"] = DateTime.Now;
                        drACuentaTerceros["FHA_CAMBIO"] = DBNull.Value;
                        drACuentaTerceros["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                        drACuentaTerceros["ULTIMOUSR"] = DBNull.Value;
                        drACuentaTerceros["ACTUALIZADO"] = DBNull.Value;
                        drACuentaTerceros["NUMDOCPADRE"] = 0;
                        drACuentaTerceros["BLQPADRE"] = 0;
                        drACuentaTerceros["CONT_ENC"] = 1;
                        // The master link column here is named `gMaestraID`, while the tax tables
                        // use `IdComprobante`.
                        drACuentaTerceros["gMaestraID"] = IdMaestra;
                        drACuentaTerceros["NombreACuentaTerceros"] = temp.ACuentaTerceros.NombreACuentaTerceros;
                        drACuentaTerceros["RfcACuentaTerceros"] = temp.ACuentaTerceros.RfcACuentaTerceros;
                        drACuentaTerceros["RegimenFiscalACuentaTerceros"] = temp.ACuentaTerceros.RegimenFiscalACuentaTerceros;
                        drACuentaTerceros["DomicilioFiscalACuentaTerceros"] = temp.ACuentaTerceros.DomicilioFiscalACuentaTerceros;
                        drACuentaTerceros.Table.Rows.Add(drACuentaTerceros);

                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Records the related-document groups of a 4.0 receipt in two levels. It adds one
        /// `TipoRelacionCFDI` row per group and, under it, one `UUIDRelacionadoCFDI` row per
        /// related UUID. Both levels carry the master UUID and id so they can be joined back to
        /// `gMaestra`. The master row must already be in `gMaestra` before this is called.
        /// </summary>
        private void Load_CFDIRelacionados_40(Cfd40.Comprobante Comprobante40, int IdMaestra)
        {
            try
            {
                // `IdMaestra` is treated as a 1-based position in `gMaestra`: with `IdMaestra`
                // equal to 5, the UUID is read from `Rows[4]`. A master row not yet added, or an
                // id beyond the table, throws an index error.
                string UUIDOperacion = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();

                // A receipt with a null `CfdiRelacionados` collection throws here. Null entries
                // inside the collection are skipped by the check below.
                foreach (Cfd40.ComprobanteCfdiRelacionados temp in Comprobante40.CfdiRelacionados)
                {
                    if (temp != null)
                    {
                        if (temp.TipoRelacion != null)
                        {
                            // `Tipo` is fixed before the row is added, so it is both this group's
                            // key and, once added, its row position plus one. The child rows
                            // depend on that for `IdTipo` and for the lookup of the relation type.
                            int Tipo = data.Tables["TipoRelacionCFDI"].Rows.Count + 1;
                            DataRow drTipoRelacionCFDI = data.Tables["TipoRelacionCFDI"].NewRow();
                            drTipoRelacionCFDI["CVE_ENC"] = Tipo;
                            drTipoRelacionCFDI["CVE_BLOQ"] = DBNull.Value;
                            drTipoRelacionCFDI["NUM_DOC"] = Tipo;
                            drTipoRelacionCFDI["FHA_ALTA"] = DateTime.Now;
                            drTipoRelacionCFDI["FHA_CAMBIO"] = DBNull.Value;
                            drTipoRelacionCFDI["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                            drTipoRelacionCFDI["ULTIMOUSR"] = DBNull.Value;
                            drTipoRelacionCFDI["ACTUALIZADO"] = DBNull.Value;
                            drTipoRelacionCFDI["NUMDOCPADRE"] = 0;
                            drTipoRelacionCFDI["BLQPADRE"] = 0;
                            drTipoRelacionCFDI["CONT_ENC"] = 1;
                            // Turns the enum value into text and drops the `Item` prefix that enum
                            // member names carry, so a member named `Item04` is stored as "04".
                            drTipoRelacionCFDI["Tipo"] = temp.TipoRelacion.ToString().Replace("Item", string.Empty);
                            drTipoRelacionCFDI["UUIDMaestra"] = UUIDOperacion;
                            drTipoRelacionCFDI["IdOperacion"] = IdMaestra;
                            drTipoRelacionCFDI.Table.Rows.Add(drTipoRelacionCFDI);

                            // Runs only after the group row is in the table, so the lookup by
                            // `Tipo - 1` below finds it.
                            foreach (Cfd40.ComprobanteCfdiRelacionadosCfdiRelacionado temp2 in temp.CfdiRelacionado)
                            {
                                if (temp2 != null)
                                {
                                    int TipoDet = data.Tables["UUIDRelacionadoCFDI"].Rows.Count + 1;
                                    DataRow drUUIDRelacionadoCFDI = data.Tables["UUIDRelacionadoCFDI"].NewRow();
                                    drUUIDRelacionadoCFDI["CVE_ENC"] = TipoDet;
                                    drUUIDRelacionadoCFDI["CVE_BLOQ"] = DBNull.Value;
                                    drUUIDRelacionadoCFDI["NUM_DOC"] = TipoDet;
                                    drUUIDRelacionadoCFDI["FHA_ALTA"] = DateTime.Now;
                                    drUUIDRelacionadoCFDI["FHA_CAMBIO"] = DBNull.Value;
                                    drUUIDRelacionadoCFDI["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                    drUUIDRelacionadoCFDI["ULTIMOUSR"] = DBNull.Value;
                                    drUUIDRelacionadoCFDI["ACTUALIZADO"] = DBNull.Value;
                                    drUUIDRelacionadoCFDI["NUMDOCPADRE"] = 0;
                                    drUUIDRelacionadoCFDI["BLQPADRE"] = 0;
                                    drUUIDRelacionadoCFDI["CONT_ENC"] = 1;
                                    // Links each related UUID to its group by the group's
                                    // `CVE_ENC`.
                                    drUUIDRelacionadoCFDI["IdTipo"] = Tipo;
                                    // Reads the relation type back from the group row just added
                                    // instead of recomputing it. This relies on `TipoRelacionCFDI`
                                    // rows never being removed, so that row index equals key minus
                                    // one.
                                    drUUIDRelacionadoCFDI["TipoRelacion"] = data.Tables["TipoRelacionCFDI"].Rows[Tipo - 1]["Tipo"].ToString();
                                    drUUIDRelacionadoCFDI["UUIDMaestra"] = UUIDOperacion;
                                    drUUIDRelacionadoCFDI["IdOperacion"] = IdMaestra;
                                    drUUIDRelacionadoCFDI["UUIDRelacionado"] = temp2.UUID;
                                    drUUIDRelacionadoCFDI.Table.Rows.Add(drUUIDRelacionadoCFDI);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        #endregion

        #region sCfdi 3.2

        /// <summary>
        /// Adds an `eClient` row built from the receiver of a 3.2 receipt, only when the receipt
        /// comes from the client source. Other sources leave `dataAditionals` untouched.
        /// </summary>
        private void Load_eClient_32(Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    DataRow drEClient = dataAditionals.Tables["eClient"].NewRow();
                    drEClient["RFC"] = Comprobante32.Receptor.rfc;
                    drEClient["RazonSocial"] = Comprobante32.Receptor.nombre;
                    // The receipt has one name field, so the same value fills both the legal and
                    // the trade name.
                    drEClient["NombreComercial"] = Comprobante32.Receptor.nombre;
                    // The null-conditional operator keeps a receipt with no receiver address from
                    // failing. The address columns then get null instead of throwing at the member
                    // access.
                    drEClient["Calle"] = Comprobante32.Receptor.Domicilio?.calle;
                    drEClient["CodigoPostal"] = Comprobante32.Receptor.Domicilio?.codigoPostal;
                    drEClient["Colonia"] = Comprobante32.Receptor.Domicilio?.colonia;
                    drEClient["Estado"] = Comprobante32.Receptor.Domicilio?.estado;
                    drEClient["Localidad"] = Comprobante32.Receptor.Domicilio?.localidad;
                    drEClient["Municipio"] = Comprobante32.Receptor.Domicilio?.municipio;
                    drEClient["NoExterior"] = Comprobante32.Receptor.Domicilio?.noExterior;
                    drEClient["NoInterior"] = Comprobante32.Receptor.Domicilio?.noInterior;
                    drEClient["Pais"] = Comprobante32.Receptor.Domicilio?.pais;
                    drEClient["Referencia"] = Comprobante32.Receptor.Domicilio?.referencia;
                    drEClient.Table.Rows.Add(drEClient);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds an `eSupplier` row from the issuer of a 3.2 receipt, only for the supplier source.
        /// It follows the client loader but reads the issuer's fiscal address instead of the
        /// receiver's address.
        /// </summary>
        private void Load_eSupplier_32(Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    DataRow drEClient = dataAditionals.Tables["eSupplier"].NewRow();
                    // The row variable keeps the client loader's name, but the row belongs to
                    // `eSupplier`.
                    drEClient["RFC"] = Comprobante32.Emisor.rfc;
                    drEClient["RazonSocial"] = Comprobante32.Emisor.nombre;
                    drEClient["NombreComercial"] = Comprobante32.Emisor.nombre;
                    drEClient["Calle"] = Comprobante32.Emisor.DomicilioFiscal?.calle;
                    drEClient["CodigoPostal"] = Comprobante32.Emisor.DomicilioFiscal?.codigoPostal;
                    drEClient["Colonia"] = Comprobante32.Emisor.DomicilioFiscal?.colonia;
                    drEClient["Estado"] = Comprobante32.Emisor.DomicilioFiscal?.estado;
                    drEClient["Localidad"] = Comprobante32.Emisor.DomicilioFiscal?.localidad;
                    drEClient["Municipio"] = Comprobante32.Emisor.DomicilioFiscal?.municipio;
                    drEClient["NoExterior"] = Comprobante32.Emisor.DomicilioFiscal?.noExterior;
                    drEClient["NoInterior"] = Comprobante32.Emisor.DomicilioFiscal?.noInterior;
                    drEClient["Pais"] = Comprobante32.Emisor.DomicilioFiscal?.pais;
                    drEClient["Referencia"] = Comprobante32.Emisor.DomicilioFiscal?.referencia;
                    drEClient.Table.Rows.Add(drEClient);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds an `eEmployee` row for a 3.2 payroll receipt, combining the receipt's receiver and
        /// issuer with the payroll complement's receiver data. `Ds` is passed on to
        /// `CreateNomina12Object`, which supplies the complement.
        /// </summary>
        private void Load_eEmployee_32(DataSet Ds, Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // When no complement object comes back, the method adds no row at all, so an
                    // employee with a missing payroll complement never reaches `eEmployee`.
                    NominaEntity Nomina12 = CreateNomina12Object(Ds, Comprobante32);
                    if (Nomina12 != null)
                    {
                        DataRow drEEmployee = dataAditionals.Tables["eEmployee"].NewRow();
                        drEEmployee["RFC"] = Comprobante32.Receptor.rfc;
                        drEEmployee["Nombre"] = Comprobante32.Receptor.nombre;
                        // This version checks the complement's receiver before reading it. Without
                        // one, the employee row keeps its payroll columns unset but is still
                        // added.
                        if (Nomina12.Receptor != null)
                        {
                            drEEmployee["NumEmpleado"] = Nomina12.Receptor.NumEmpleado;
                            drEEmployee["Curp"] = Nomina12.Receptor.Curp;
                            drEEmployee["Departamento"] = Nomina12.Receptor.Departamento;
                            drEEmployee["Puesto"] = Nomina12.Receptor.Puesto;
                            drEEmployee["Antiguedad"] = Nomina12.Receptor.Antigüedad;
                            drEEmployee["NumSeguridadSocial"] = Nomina12.Receptor.NumSeguridadSocial;
                            drEEmployee["RiesgoPuesto"] = Nomina12.Receptor.RiesgoPuesto;
                            drEEmployee["TipoRegimen"] = Nomina12.Receptor.TipoRegimen;
                            drEEmployee["TipoJornada"] = Nomina12.Receptor.TipoJornada;
                            drEEmployee["TipoContrato"] = Nomina12.Receptor.TipoContrato;
                            drEEmployee["Sindicalizado"] = Nomina12.Receptor.Sindicalizado;
                            // The start date goes through `ValidDate` instead of being copied
                            // directly, unlike the other receiver fields.
                            drEEmployee["FechaInicioRelLaboral"] = ValidDate(Nomina12.Receptor.FechaInicioRelLaboral);
                            drEEmployee["PeriodicidadPago"] = Nomina12.Receptor.PeriodicidadPago;
                            drEEmployee["SalarioBaseCotApor"] = Nomina12.Receptor.SalarioBaseCotApor;
                            drEEmployee["SalarioDiarioIntegrado"] = Nomina12.Receptor.SalarioDiarioIntegrado;
                            drEEmployee["CuentaBancaria"] = Nomina12.Receptor.CuentaBancaria;
                            drEEmployee["Banco"] = Nomina12.Receptor.Banco;
                            drEEmployee["ClaveEntFed"] = Nomina12.Receptor.ClaveEntFed;
                        }
                        // The issuer is stored as the employer's RFC and name on the employee row.
                        drEEmployee["RFCEmpresa"] = Comprobante32.Emisor.rfc;
                        drEEmployee["RazonSocial"] = Comprobante32.Emisor.nombre;
                        drEEmployee["MetodoDePago"] = Comprobante32.metodoDePago;
                        // Every new employee row starts with `EstatusMigracionEspirit` set to 0.
                        drEEmployee["EstatusMigracionEspirit"] = 0;
                        drEEmployee.Table.Rows.Add(drEEmployee);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one `eProduct` row per concept of a 3.2 receipt from the client source. Nothing
        /// here removes duplicates, so the same product on two receipts gives two rows.
        /// </summary>
        private void Load_eProduct_32(Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    foreach (Cfd32.ComprobanteConcepto Concepto in Comprobante32.Conceptos)
                    {
                        DataRow drEProduct = dataAditionals.Tables["eProduct"].NewRow();
                        // Uses the trimmed identifier as the key when present. A null, empty or
                        // blank identifier falls back to the fixed label. "  A12 " becomes "A12",
                        // and "   " becomes the label.
                        drEProduct["Clave"] = !string.IsNullOrWhiteSpace(Concepto.noIdentificacion) ? Concepto.noIdentificacion.Trim() : "Sin Clasificar";
                        drEProduct["Descripcion"] = Concepto.descripcion;
                        drEProduct["Medida"] = Concepto.unidad;
                        drEProduct["ValorUnitario"] = Concepto.valorUnitario;
                        drEProduct.Table.Rows.Add(drEProduct);

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one `eProductSupplier` row per concept of a 3.2 receipt from the supplier source.
        /// Key and description are built as in `eProduct`, plus the issuing supplier's RFC and
        /// name.
        /// </summary>
        private void Load_eProductSupplier_32(Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    foreach (Cfd32.ComprobanteConcepto Concepto in Comprobante32.Conceptos)
                    {
                        DataRow drEProduct = dataAditionals.Tables["eProductSupplier"].NewRow();
                        drEProduct["Clave"] = !string.IsNullOrWhiteSpace(Concepto.noIdentificacion) ? Concepto.noIdentificacion.Trim() : "Sin Clasificar";
                        drEProduct["Descripcion"] = Concepto.descripcion;
                        drEProduct["Medida"] = Concepto.unidad;
                        drEProduct["ValorUnitario"] = Concepto.valorUnitario;
                        // Storing the supplier with each product lets rows with the same `Clave`
                        // from different suppliers be told apart.
                        drEProduct["RFCProveedor"] = Comprobante32.Emisor.rfc;
                        drEProduct["RazonSocialProveedor"] = Comprobante32.Emisor.nombre;
                        drEProduct.Table.Rows.Add(drEProduct);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Turns the payroll complement of a 3.2 receipt into `eProductTrabajador` rows, one per
        /// perception, overtime entry, deduction and disability. `CodigoProducto` tells them apart:
        /// "P", "H", "D" or "I". Every row uses the unit "Servicio" and a unit value of 0, so these
        /// rows list concept types rather than amounts.
        /// </summary>
        private void Load_eEmployeeConcept_32(DataSet Ds, Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // The complement is built again here, separately from `Load_eEmployee_32`, so
                    // a caller running both loaders builds it twice.
                    NominaEntity Nomina12 = CreateNomina12Object(Ds, Comprobante32);
                    if (Nomina12 != null)
                    {
                        // Each level is checked for null before use, so a complement that has no
                        // perceptions, or has an empty list, adds no "P" rows.
                        if (Nomina12.Percepciones != null && Nomina12.Percepciones.Percepciones != null && Nomina12.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (PercepcionEntity Percepcion in Nomina12.Percepciones.Percepciones)
                            {
                                DataRow drEProductTR = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                drEProductTR["Clave"] = Percepcion.Clave;
                                drEProductTR["Descripcion"] = Percepcion.Concepto;
                                drEProductTR["Medida"] = "Servicio";
                                drEProductTR["CodigoProducto"] = "P";
                                drEProductTR["ValorUnitario"] = 0;
                                drEProductTR.Table.Rows.Add(drEProductTR);
                                // Overtime rows are added right after the perception they belong
                                // to. One perception with two overtime entries gives the order P,
                                // H, H.
                                if (Percepcion.HorasExtra != null && Percepcion.HorasExtra.Count > 0)
                                {
                                    foreach (HorasExtraEntity HoraE in Percepcion.HorasExtra)
                                    {
                                        drEProductTR = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                        // Overtime has no separate key or description, so the
                                        // hours type fills both.
                                        drEProductTR["Clave"] = HoraE.TipoHoras;
                                        drEProductTR["Descripcion"] = HoraE.TipoHoras;
                                        drEProductTR["Medida"] = "Servicio";
                                        drEProductTR["CodigoProducto"] = "H";
                                        drEProductTR["ValorUnitario"] = 0;
                                        drEProductTR.Table.Rows.Add(drEProductTR);
                                    }
                                }
                            }
                        }
                        // Deductions are added after all perceptions and their overtime rows, each
                        // as a "D" row built from its own key and concept.
                        if (Nomina12.Deducciones != null && Nomina12.Deducciones.Deducciones != null && Nomina12.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (DeduccionEntity Deduccion in Nomina12.Deducciones.Deducciones)
                            {
                                DataRow drEProductTR = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                drEProductTR["Clave"] = Deduccion.Clave;
                                drEProductTR["Descripcion"] = Deduccion.Concepto;
                                drEProductTR["Medida"] = "Servicio";
                                drEProductTR["CodigoProducto"] = "D";
                                drEProductTR["ValorUnitario"] = 0;
                                drEProductTR.Table.Rows.Add(drEProductTR);
                            }
                        }
                        // Disabilities come last. Like overtime, they use their type as both key
                        // and description.
                        if (Nomina12.Incapacidades != null && Nomina12.Incapacidades.Count > 0)
                        {
                            foreach (IncapacidadEntity Incapacidad in Nomina12.Incapacidades)
                            {
                                DataRow drEProductTR = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                drEProductTR["Clave"] = Incapacidad.TipoIncapacidad;
                                drEProductTR["Descripcion"] = Incapacidad.TipoIncapacidad;
                                drEProductTR["Medida"] = "Servicio";
                                drEProductTR["CodigoProducto"] = "I";
                                drEProductTR["ValorUnitario"] = 0;
                                drEProductTR.Table.Rows.Add(drEProductTR);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region qCfdi 3.3

        /// <summary>
        /// Adds an `eClient` row from the receiver of a 3.3 receipt, for the client source only.
        /// There is no address in this version. Instead it stores the receiver's CFDI use, foreign
        /// tax id and tax residence.
        /// </summary>
        private void Load_eClient_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    DataRow drEClient = dataAditionals.Tables["eClient"].NewRow();
                    drEClient["RFC"] = Comprobante33.Receptor.Rfc;
                    drEClient["RazonSocial"] = Comprobante33.Receptor.Nombre;
                    drEClient["NombreComercial"] = Comprobante33.Receptor.Nombre;
                    // These three columns are filled only by the 3.3 loader. Rows from 3.2
                    // receipts leave them at the table's default.
                    drEClient["UsoCFDI"] = Comprobante33.Receptor.UsoCFDI;
                    drEClient["NumRegIdTrib"] = Comprobante33.Receptor.NumRegIdTrib;
                    drEClient["ResidenciaFiscal"] = Comprobante33.Receptor.ResidenciaFiscal;
                    drEClient.Table.Rows.Add(drEClient);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Adds an `eSupplier` row from the issuer of a 3.3 receipt, for the supplier source, with
        /// the issuer's tax regime in place of an address.
        /// </summary>
        private void Load_eSupplier_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    DataRow drEClient = dataAditionals.Tables["eSupplier"].NewRow();
                    drEClient["RFC"] = Comprobante33.Emisor.Rfc;
                    drEClient["RazonSocial"] = Comprobante33.Emisor.Nombre;
                    drEClient["NombreComercial"] = Comprobante33.Emisor.Nombre;
                    // The issuer's `RegimenFiscal` is written to the column named
                    // `RegimenFiscalReceptor`.
                    drEClient["RegimenFiscalReceptor"] = Comprobante33.Emisor.RegimenFiscal;
                    drEClient.Table.Rows.Add(drEClient);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Adds an `eEmployee` row for a 3.3 payroll receipt. The complement comes from
        /// `CreateNomina12Object3_3`, and its columns match the 3.2 loader.
        /// </summary>
        private void Load_eEmployee_33(DataSet Ds, Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // As in 3.2, a null complement means no employee row is added.
                    NominaEntity Nomina12 = CreateNomina12Object3_3(Ds, Comprobante33);
                    if (Nomina12 != null)
                    {
                        DataRow drEEmployee = dataAditionals.Tables["eEmployee"].NewRow();
                        drEEmployee["RFC"] = Comprobante33.Receptor.Rfc;
                        drEEmployee["Nombre"] = Comprobante33.Receptor.Nombre;
                        // Unlike the 3.2 loader, the complement's receiver is not checked for
                        // null. A complement without one throws here, and the catch rethrows it as
                        // a plain `Exception`.
                        drEEmployee["NumEmpleado"] = Nomina12.Receptor.NumEmpleado;
                        drEEmployee["Curp"] = Nomina12.Receptor.Curp;
                        drEEmployee["Departamento"] = Nomina12.Receptor.Departamento;
                        drEEmployee["Puesto"] = Nomina12.Receptor.Puesto;
                        drEEmployee["Antiguedad"] = Nomina12.Receptor.Antigüedad;
                        drEEmployee["NumSeguridadSocial"] = Nomina12.Receptor.NumSeguridadSocial;
                        drEEmployee["RiesgoPuesto"] = Nomina12.Receptor.RiesgoPuesto;
                        drEEmployee["TipoRegimen"] = Nomina12.Receptor.TipoRegimen;
                        drEEmployee["TipoJornada"] = Nomina12.Receptor.TipoJornada;
                        drEEmployee["TipoContrato"] = Nomina12.Receptor.TipoContrato;
                        drEEmployee["Sindicalizado"] = Nomina12.Receptor.Sindicalizado;
                        drEEmployee["FechaInicioRelLaboral"] = ValidDate(Nomina12.Receptor.FechaInicioRelLaboral);
                        drEEmployee["PeriodicidadPago"] = Nomina12.Receptor.PeriodicidadPago;
                        drEEmployee["SalarioBaseCotApor"] = Nomina12.Receptor.SalarioBaseCotApor;
                        drEEmployee["SalarioDiarioIntegrado"] = Nomina12.Receptor.SalarioDiarioIntegrado;
                        drEEmployee["CuentaBancaria"] = Nomina12.Receptor.CuentaBancaria;
                        drEEmployee["Banco"] = Nomina12.Receptor.Banco;
                        drEEmployee["ClaveEntFed"] = Nomina12.Receptor.ClaveEntFed;
                        drEEmployee["RFCEmpresa"] = Comprobante33.Emisor.Rfc;
                        drEEmployee["RazonSocial"] = Comprobante33.Emisor.Nombre;
                        // In 3.3 the payment method comes from `MetodoPago` and goes into the same
                        // `MetodoDePago` column used for 3.2 rows.
                        drEEmployee["MetodoDePago"] = Comprobante33.MetodoPago;
                        drEEmployee["EstatusMigracionEspirit"] = 0;
                        drEEmployee.Table.Rows.Add(drEEmployee);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Adds one `eProduct` row per concept of a 3.3 receipt from the client source. It uses the
        /// same trimmed-identifier-or-label key as the 3.2 version.
        /// </summary>
        private void Load_eProduct_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    foreach (Cfd33.ComprobanteConcepto Concepto in Comprobante33.Conceptos)
                    {
                        DataRow drEProduct = dataAditionals.Tables["eProduct"].NewRow();
                        // An identifier " X1 " is stored as "X1". A missing or blank identifier
                        // gets the fixed fallback label.
                        drEProduct["Clave"] = !string.IsNullOrWhiteSpace(Concepto.NoIdentificacion) ? Concepto.NoIdentificacion.Trim() : "Sin Clasificar";
                        drEProduct["Descripcion"] = Concepto.Descripcion;
                        drEProduct["Medida"] = Concepto.Unidad;
                        drEProduct["ValorUnitario"] = Concepto.ValorUnitario;
                        drEProduct.Table.Rows.Add(drEProduct);

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Adds one `eProductSupplier` row per concept of a 3.3 receipt from the supplier source,
        /// with the issuer's RFC and name on each row.
        /// </summary>
        private void Load_eProductSupplier_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    foreach (Cfd33.ComprobanteConcepto Concepto in Comprobante33.Conceptos)
                    {
                        DataRow drEProduct = dataAditionals.Tables["eProductSupplier"].NewRow();
                        drEProduct["Clave"] = !string.IsNullOrWhiteSpace(Concepto.NoIdentificacion) ? Concepto.NoIdentificacion.Trim() : "Sin Clasificar";
                        drEProduct["Descripcion"] = Concepto.Descripcion;
                        drEProduct["Medida"] = Concepto.Unidad;
                        drEProduct["ValorUnitario"] = Concepto.ValorUnitario;
                        // A receipt whose `Conceptos` collection is null throws at the foreach
                        // above, before any row is built.
                        drEProduct["RFCProveedor"] = Comprobante33.Emisor.Rfc;
                        drEProduct["RazonSocialProveedor"] = Comprobante33.Emisor.Nombre;
                        drEProduct.Table.Rows.Add(drEProduct);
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
    #endregion
}
