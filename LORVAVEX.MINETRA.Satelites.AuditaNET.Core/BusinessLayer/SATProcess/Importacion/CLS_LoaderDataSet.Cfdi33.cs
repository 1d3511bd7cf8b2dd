/*
 * Turns one parsed CFDI 3.3 invoice (`Comprobante`) into rows of the shared `this.data` DataSet.
 * The rows go to a master table (`gMaestra`), a header table (`gComprobanteENC`), one detail row
 * per concept (`gComprobanteDET`), document-level and local taxes (`ImpuestosTraslados`,
 * `ImpuestosRetenciones`), and per-concept taxes (`ImpuestoProducto`). Each loader numbers its new
 * rows as the target table's row count plus one. The header reads the master row back by
 * `IdMaestra - 1` and the detail reads the header row back by `IdComprobante - 1`, so the master
 * must be loaded before the header and the header before the details. Per-concept tax rows find
 * their detail row through a shared GUID string, not a numeric key. Values from the stamp
 * (`TimbreFiscalDigital`) and the invoice date come from the raw XML DataSet; everything else
 * comes from the deserialized object.
 */
using System;
using System.Data;
using System.Xml;
using System.Linq;
using System.Xml.Serialization;

using LORVAVEX.PROCNASA;

using CFDlibSerializer.Entities.Cfd33;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
            #region Cfdi_v33


            /// <summary>
            /// Builds and appends the master row for one invoice and returns its number. That
            /// number is the row count plus one, and callers pass it as `IdMaestra` to the header
            /// and tax loaders. The stamp date and invoice date are read as strings from the XML
            /// DataSet, so that DataSet must already hold `TimbreFiscalDigital` and `Comprobante`
            /// tables with at least one row each.
            /// </summary>
            private int Load_gMaestra_33(Comprobante comprobante, DataSet dataSetXml, string xmlcadena)
            {
                try
                {
                    int num_doc;
                    // With 3 rows already present, this row gets 4 in both `CVE_ENC` and
                    // `NUM_DOC`. Other loaders read it back by index 3, so rows must not be
                    // removed from `gMaestra` between loads.
                    num_doc = this.data.Tables["gMaestra"].Rows.Count + 1;
                    DataRow new_gMaestra = this.data.Tables["gMaestra"].NewRow();
                    new_gMaestra["CVE_ENC"] = num_doc;
                    new_gMaestra["CVE_BLOQ"] = DBNull.Value;
                    new_gMaestra["NUM_DOC"] = num_doc;
                    new_gMaestra["FHA_ALTA"] = DateTime.Now;
                    new_gMaestra["FHA_CAMBIO"] = DBNull.Value;
                    // Every row written in this file records the login of the global current user,
                    // so that user must be set before any loader runs.
                    new_gMaestra["USUARIO"] = GLOBAL.gUsuario.Login;
                    new_gMaestra["ULTIMOUSR"] = DBNull.Value;
                    new_gMaestra["ACTUALIZADO"] = DBNull.Value;
                    new_gMaestra["NUMDOCPADRE"] = 0;
                    new_gMaestra["BLQPADRE"] = 0;
                    new_gMaestra["CONT_ENC"] = 1;

                    new_gMaestra["Serie"] = comprobante.Serie;
                    new_gMaestra["Version"] = comprobante.Version;
                    // The raw enum text of the invoice type goes through `GetTipoComprobante`, and
                    // the result is later passed to `GetAgrupacionId` for grouping.
                    new_gMaestra["TipoComprobante"] = GetTipoComprobante(comprobante.TipoDeComprobante.ToString());
                    new_gMaestra["Folio"] = comprobante.Folio;

                    // `ToString("%K")` yields "Z" or an offset such as "-06:00" when the parsed
                    // text carried zone information, and an empty string when it did not. For
                    // "2021-03-01T10:00:00-06:00", the value is re-parsed as a `DateTimeOffset`
                    // and stored as 16:00 UTC. For "2021-03-01T10:00:00", the else branch stores
                    // 10:00 unchanged.
                    if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                    {
                        new_gMaestra["FechaTimbrado"] = DateTimeOffset.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                    }
                    else
                    {
                        new_gMaestra["FechaTimbrado"] = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                    }


                    // The invoice issue date follows the same rule as the stamp date: text with a
                    // zone is converted to UTC, and text without a zone is stored as written.
                    if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                    {
                        new_gMaestra["FechaFacturacion"] = DateTimeOffset.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                    }
                    else
                    {
                        new_gMaestra["FechaFacturacion"] = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                    }


                    new_gMaestra["RFCEmisor"] = comprobante.Emisor.Rfc;
                    new_gMaestra["RFCReceptor"] = comprobante.Receptor.Rfc;
                    new_gMaestra["Subtotal"] = Convert.ToDouble(comprobante.SubTotal);
                    new_gMaestra["Total"] = Convert.ToDouble(comprobante.Total);

                    // This value is only provisional: further down, the column is overwritten with
                    // the sum of the concept-level discounts.
                    new_gMaestra["Descuento"] = Convert.ToDouble(comprobante.Descuento);

                    // The UUID is taken from the first stamp row of the XML DataSet rather than
                    // from the deserialized object.
                    new_gMaestra["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString(); 
                    new_gMaestra["Xml"] = XmlContent;

                    // Adds up only the document-level transferred taxes whose code is "002", the
                    // code the tax loaders below label "IVA". Two such entries of 16.00 and 8.00
                    // give 24.0, and an invoice without them stores 0.0.
                    double valorIva = 0.0;
                    if (comprobante.Impuestos.Traslados.Count > 0)
                    {
                        foreach (ComprobanteImpuestosTraslado impTraslado in comprobante.Impuestos.Traslados)
                            if (impTraslado.Impuesto.ToString() == "002")
                                valorIva += Convert.ToDouble(impTraslado.Importe);
                    }
                    new_gMaestra["Iva"] = valorIva;

                    // Chooses which date drives the year and month columns. `TipoFecha` equal to
                    // "Fecha de Timbrado" or empty selects the stamp date, and any other value
                    // selects the invoice date. Both dates are read back from the row, so they
                    // carry the UTC conversion done above.
                    DateTime fechaFiltro = LoaderSettings.TipoFecha.Equals("Fecha de Timbrado") ?
                       Convert.ToDateTime(new_gMaestra["FechaTimbrado"]) :
                          string.IsNullOrEmpty(LoaderSettings.TipoFecha) ?
                          Convert.ToDateTime(new_gMaestra["FechaTimbrado"]) :
                          Convert.ToDateTime(new_gMaestra["FechaFacturacion"]);


                    new_gMaestra["RazonSocialEmisor"] = comprobante.Emisor.Nombre;
                    new_gMaestra["RazonSocialReceptor"] = comprobante.Receptor.Nombre;
                    // `Anio` and `Mes` therefore depend on the loader setting. An invoice issued
                    // on 31 January and stamped on 1 February lands in different months depending
                    // on `TipoFecha`.
                    new_gMaestra["Anio"] = fechaFiltro.Year;
                    new_gMaestra["Mes"] = GetMonthName(fechaFiltro);

                    // Null or empty currency is stored as an empty string rather than `DBNull`.
                    // The payment and place fields below follow the same pattern.
                    new_gMaestra["Moneda"] = !string.IsNullOrEmpty(comprobante.Moneda) ? comprobante.Moneda : "";

                    // The exchange rate is written only when its text parses as a double.
                    // Otherwise the column keeps whatever the new row started with.
                    if (!string.IsNullOrEmpty(comprobante.TipoCambio.ToString()))
                    {
                        double val;
                        if (double.TryParse(comprobante.TipoCambio.ToString(), out val))
                        {
                            new_gMaestra["TipoCambio"] = Convert.ToDouble(comprobante.TipoCambio);
                        }
                    }

                    new_gMaestra["FormaDePago"] = !string.IsNullOrEmpty(comprobante.FormaPago) ? comprobante.FormaPago : "";
                    new_gMaestra["MetodoDePago"] = !string.IsNullOrEmpty(comprobante.MetodoPago) ? comprobante.MetodoPago : "";
                    new_gMaestra["LugarExpedicion"] = !string.IsNullOrEmpty(comprobante.LugarExpedicion) ? comprobante.LugarExpedicion : "";

                    // `Origen` is computed by `GetOrigen_33` from both the object and the XML
                    // DataSet. It is then read back as text to feed the grouping key.
                    new_gMaestra["Origen"] = GetOrigen_33(comprobante, dataSetXml);

                    #region Agrupación

                    string origen = new_gMaestra["Origen"].ToString();
                    string tipocom = new_gMaestra["TipoComprobante"].ToString();

                    // The grouping id depends only on the origin and invoice-type strings already
                    // stored in the row, so those two columns must be set first.
                    new_gMaestra["AgrupacionId"] = GetAgrupacionId(origen, tipocom);
                       
                    #endregion
                    // Each imported row starts marked valid, with status "0" and not cancelled,
                    // regardless of its content.
                    new_gMaestra["IsValid"] = true;
                    double descuento = 0.0;
                    // Sums each concept's discount, skipping zeros, and replaces the
                    // document-level discount assigned earlier. Concepts with discounts 10 and 0
                    // give 10.0. An invoice with no concepts stores 0.0.
                    for (int i = 0; i < comprobante.Conceptos.Count; i++)
                    {
                        descuento += comprobante.Conceptos[i].Descuento != 0 ? Convert.ToDouble(comprobante.Conceptos[i].Descuento) : 0.0;
                    }
                    new_gMaestra["Descuento"] = descuento;


                    new_gMaestra["Estatus"] = "0";
                    new_gMaestra["Cancelado"] = 0;



                    // The row is appended only after every column is set. Any exception before
                    // this point leaves `gMaestra` unchanged, so the next call reuses the same
                    // number.
                    this.data.Tables["gMaestra"].Rows.Add(new_gMaestra);



                    return num_doc;
                }
                catch (Exception e)
                {
                    // Re-throws a new plain exception that carries only the original message.
                    throw new Exception(e.Message);
                }
            }
            /// <summary>
            /// Appends the header row for the invoice and returns its number, the row count plus
            /// one. `IdMaestra` must be the value returned by `Load_gMaestra_33` for the same
            /// invoice, because the VAT total is copied from that master row.
            /// </summary>
            private int Load_gComprobanteEnc_33(Comprobante Comprobante, DataSet dataSetXml, int IdMaestra)
            {
                try
                {
                    int num_doc;
                    // Numbered independently of `gMaestra`. Master and header numbers line up only
                    // while both tables are filled one row per invoice in the same order.
                    num_doc = this.data.Tables["gComprobanteENC"].Rows.Count + 1;
                    DataRow gComprobanteEnc = this.data.Tables["gComprobanteENC"].NewRow();
                    gComprobanteEnc["CVE_ENC"] = num_doc;
                    gComprobanteEnc["CVE_BLOQ"] = DBNull.Value;
                    gComprobanteEnc["NUM_DOC"] = num_doc;
                    gComprobanteEnc["FHA_ALTA"] = DateTime.Now;
                    gComprobanteEnc["FHA_CAMBIO"] = DBNull.Value;
                    gComprobanteEnc["USUARIO"] = GLOBAL.gUsuario.Login;
                    gComprobanteEnc["ULTIMOUSR"] = DBNull.Value;
                    gComprobanteEnc["ACTUALIZADO"] = DBNull.Value;
                    gComprobanteEnc["NUMDOCPADRE"] = 0;
                    gComprobanteEnc["BLQPADRE"] = 0;
                    gComprobanteEnc["CONT_ENC"] = 1;

                    // Unlike the master row, optional text fields here are copied as they are,
                    // with no empty-string substitution.
                    gComprobanteEnc["CondicionesDePago"] = Comprobante.CondicionesDePago;
                    gComprobanteEnc["Descuento"] = Comprobante.Descuento;
                    // CFDI 3.3 issuer and receiver data are stored without address parts, so every
                    // address column is set to `DBNull`.
                    gComprobanteEnc["EmisorCalle"] = DBNull.Value;
                    gComprobanteEnc["EmisorCodigoPostal"] = DBNull.Value;
                    gComprobanteEnc["EmisorColonia"] = DBNull.Value;
                    gComprobanteEnc["EmisorEstado"] = DBNull.Value;
                    gComprobanteEnc["EmisorMunicipio"] = DBNull.Value;
                    gComprobanteEnc["EmisorNoExterior"] = DBNull.Value;
                    gComprobanteEnc["EmisorPais"] = DBNull.Value;
                    gComprobanteEnc["EmisorRazonSocial"] = Comprobante.Emisor.Nombre;
                    gComprobanteEnc["EmisorRFC"] = Comprobante.Emisor.Rfc;
                    gComprobanteEnc["FormaDePago"] = Comprobante.FormaPago;
                    gComprobanteEnc["NoCertificado"] = Comprobante.NoCertificado;
                    gComprobanteEnc["ReceptorCalle"] = DBNull.Value;
                    gComprobanteEnc["ReceptorCodigoPostal"] = DBNull.Value;
                    gComprobanteEnc["ReceptorColonia"] = DBNull.Value;
                    gComprobanteEnc["ReceptorEstado"] = DBNull.Value;
                    gComprobanteEnc["ReceptorMunicipio"] = DBNull.Value;
                    gComprobanteEnc["ReceptorNoExterior"] = DBNull.Value;
                    gComprobanteEnc["ReceptorPais"] = DBNull.Value;
                    gComprobanteEnc["ReceptorRazonSocial"] = Comprobante.Receptor.Nombre;
                    gComprobanteEnc["ReceptorRFC"] = Comprobante.Receptor.Rfc;
                    gComprobanteEnc["Serie"] = Comprobante.Serie;
                    gComprobanteEnc["Folio"] = Comprobante.Folio;
                    gComprobanteEnc["Confirmacion"] = Comprobante.Confirmacion;
                    // Reads `TipoRelacion` through `CfdiRelacionados` without a null check, so the
                    // deserialized object must provide that member.
                    gComprobanteEnc["TipoRelacion"] = Comprobante.CfdiRelacionados.TipoRelacion;

                    // Only the first related UUID is kept. When there are none, the column keeps
                    // the new row's initial value.
                    if (Comprobante.CfdiRelacionados.CfdiRelacionado != null && Comprobante.CfdiRelacionados.CfdiRelacionado.Count > 0)
                        gComprobanteEnc["CfdiRelacionadoUUID"] = Comprobante.CfdiRelacionados.CfdiRelacionado.ElementAt(0).UUID;

                    gComprobanteEnc["ReceptorResidenciafiscal"] = Comprobante.Receptor.ResidenciaFiscal;
                    gComprobanteEnc["ReceptorNumRegIdTrib"] = Comprobante.Receptor.NumRegIdTrib;
                    gComprobanteEnc["ReceptorUsoCFDI"] = Comprobante.Receptor.UsoCFDI;

                    // Unlike `gMaestra`, the stamp date is stored as the raw string from the XML,
                    // with no UTC conversion.
                    gComprobanteEnc["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                    gComprobanteEnc["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                    gComprobanteEnc["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                    // The `Sello` column receives the stamp's `SelloSAT`, while `SelloCFD` holds
                    // the issuer's seal.
                    gComprobanteEnc["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                    gComprobanteEnc["IdgMaestra"] = IdMaestra;
                    // Reads the VAT sum back from the master row at index `IdMaestra - 1`. For
                    // `IdMaestra` 4 this is the fourth row, the one `Load_gMaestra_33` just added.
                    gComprobanteEnc["Iva"] = Convert.ToDouble(this.data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                    // Subtotal and total are stored as the object's values here, whereas the
                    // master row converts them to double.
                    gComprobanteEnc["Subtotal"] = Comprobante.SubTotal;
                    gComprobanteEnc["Total"] = Comprobante.Total;

                    // These columns have no source in a 3.3 invoice, so they are explicitly set to
                    // `DBNull`.
                    gComprobanteEnc["Periodicidad"] = DBNull.Value;
                    gComprobanteEnc["Meses"] = DBNull.Value;
                    gComprobanteEnc["Anio"] = DBNull.Value;
                    gComprobanteEnc["EmisorFacAtrAdquirente"] = DBNull.Value;
                    gComprobanteEnc["Exportacion"] = DBNull.Value;
                    gComprobanteEnc["DomicilioFiscalReceptor"] = DBNull.Value;
                    gComprobanteEnc["RegimenFiscalReceptor"] = DBNull.Value;

                    this.data.Tables["gComprobanteENC"].Rows.Add(gComprobanteEnc);

                    // This number becomes `IdComprobante` for `Load_gComprobanteDet_33`.
                    return num_doc;
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }

            /// <summary>
            /// Appends one detail row per concept and, for each one, that concept's tax rows in
            /// `ImpuestoProducto`. `IdComprobante` must be the header number returned by
            /// `Load_gComprobanteEnc_33`, because each detail row copies `NUM_DOC` from header row
            /// `IdComprobante - 1`.
            /// </summary>
            private void Load_gComprobanteDet_33(Comprobante Comprobante, int IdComprobante)
            {
                try
                {
                    foreach (ComprobanteConcepto Concepto in Comprobante.Conceptos)
                    {

                        // A fresh GUID per concept is the only link between this detail row and
                        // the `ImpuestoProducto` rows written for the same concept.
                        System.Guid ClaveGUIDDET = Guid.NewGuid();

                        int Num_Doc;
                        Num_Doc = this.data.Tables["gComprobanteDET"].Rows.Count + 1;
                        DataRow gComprobanteDet = this.data.Tables["gComprobanteDET"].NewRow();


                        gComprobanteDet["CVE_BLOQ"] = DBNull.Value;
                        gComprobanteDet["NUM_DOC"] = IdComprobante;
                        gComprobanteDet["FHA_ALTA"] = DateTime.Now;
                        gComprobanteDet["FHA_CAMBIO"] = DBNull.Value;
                        gComprobanteDet["ACTUALIZADO"] = DBNull.Value;
                        gComprobanteDet["USUARIO"] = GLOBAL.gUsuario.Login;
                        gComprobanteDet["CONT_ENC"] = 1;

                        // Overwrites the `NUM_DOC` set above with the header row's own `NUM_DOC`.
                        // Under count-plus-one numbering this equals `IdComprobante`.
                        gComprobanteDet["NUM_DOC"] = Convert.ToInt32(this.data.Tables["gComprobanteENC"].Rows[IdComprobante - 1]["NUM_DOC"]);
                        gComprobanteDet["Descripcion"] = Concepto.Descripcion;
                        gComprobanteDet["noIdentificacion"] = Concepto.NoIdentificacion;
                        gComprobanteDet["unidad"] = Concepto.Unidad;
                        gComprobanteDet["ClaveProducto"] = DBNull.Value;
                        gComprobanteDet["ClaveProdServ"] = Concepto.ClaveProdServ;
                        gComprobanteDet["ClaveUnidad"] = Concepto.ClaveUnidad;
                        gComprobanteDet["ClaveGuidDet"] = ClaveGUIDDET.ToString();

                        // Only the first transferred tax of a concept fills the flat `Traslado*`
                        // columns. The complete list goes to `ImpuestoProducto` through
                        // `Load_ImpuestoProducto_33` below.
                        if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                        {
                            ComprobanteConceptoImpuestosTraslado concepttraslado = Concepto.Impuestos.Traslados.ElementAt(0);
                            gComprobanteDet["TrasladoImpuesto"] = concepttraslado.Impuesto;
                            gComprobanteDet["TrasladoTipoFactor"] = concepttraslado.TipoFactor;
                            gComprobanteDet["TrasladoBase"] = concepttraslado.Base;
                            gComprobanteDet["TrasladoTasaoCuota"] = concepttraslado.TasaOCuota;
                            gComprobanteDet["TrasladoImporte"] = concepttraslado.Importe;
                        }

                        // Likewise, only the first withholding fills the `Retencion*` columns. A
                        // concept without withholdings leaves them at the new row's initial
                        // values.
                        if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                        {
                            ComprobanteConceptoImpuestosRetencion retencionconcept = Concepto.Impuestos.Retenciones.ElementAt(0);
                            gComprobanteDet["RetencionImpuesto"] = retencionconcept.Impuesto;
                            gComprobanteDet["RetencionTipoFactor"] = retencionconcept.TipoFactor;
                            gComprobanteDet["RetencionBase"] = retencionconcept.Base;
                            gComprobanteDet["RetencionTasaoCuota"] = retencionconcept.TasaOCuota;
                            gComprobanteDet["RetencionImporte"] = retencionconcept.Importe;
                        }

                        gComprobanteDet["Cantidad"] = Concepto.Cantidad;
                        gComprobanteDet["Importe"] = Concepto.Importe;
                        gComprobanteDet["valorUnitario"] = Concepto.ValorUnitario;
                        gComprobanteDet["DescuentoConcepto"] = Concepto.Descuento;

                        // Sums every transferred tax of the concept with code "002". Entries "002"
                        // 16.00 and "003" 8.00 give 16.0 here and 8.0 for IEPS below.
                        double valorIva = 0.0;
                        foreach (ComprobanteConceptoImpuestosTraslado impTraslado in Concepto.Impuestos.Traslados)
                        {
                            if (impTraslado.Impuesto == "002")
                                valorIva += Convert.ToDouble(impTraslado.Importe);
                        }
                        gComprobanteDet["IvaTraslado"] = valorIva;



                        // Same pass as the VAT sum but for code "003". Both loops read `Traslados`
                        // directly, so the list must not be null at this point.
                        double valorIEPS = 0.0;
                        foreach (ComprobanteConceptoImpuestosTraslado impTraslado in Concepto.Impuestos.Traslados)
                        {
                            if (impTraslado.Impuesto == "003")
                                valorIEPS += Convert.ToDouble(impTraslado.Importe);
                        }
                        gComprobanteDet["IEPSTraslado"] = valorIEPS;

                        gComprobanteDet["ObjetoImp"] = DBNull.Value;

                        // Only the first customs entry's `NumeroPedimento` is kept.
                        if (Concepto.InformacionAduanera != null && Concepto.InformacionAduanera.Count > 0)
                        {
                            gComprobanteDet["NumeroPedimento"] = Concepto.InformacionAduanera[0].NumeroPedimento;
                        }
                        // The detail row is appended before its tax rows are written. The tax rows
                        // carry the GUID string rather than a row number, so this order does not
                        // affect the link.
                        this.data.Tables["gComprobanteDET"].Rows.Add(gComprobanteDet);

                        if (Concepto.Impuestos != null)
                        {
                            this.Load_ImpuestoProducto_33(Concepto, ClaveGUIDDET.ToString());
                        }

                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
            /// <summary>
            /// Loads the document-level transferred taxes and then the withholdings for master row
            /// `IdMaestra`, prefixing any failure message with the method name.
            /// </summary>
            private void LoadImpuestos33(Comprobante cfdi33, int IdMaestra)
            {
                try
                {
                    this.Load_ImpuestosTraslados_33(cfdi33, IdMaestra);
                    this.Load_ImpuestosRetenciones_33(cfdi33, IdMaestra);
                }
                catch (Exception e)
                {

                    // The inner loaders already re-throw with only the message, so the text here
                    // is "LoadImpuestos33: " followed by that message.
                    throw new Exception("LoadImpuestos33: " + e.Message);
                }
            }
            /// <summary>
            /// Adds one `ImpuestosTraslados` row for each document-level transferred tax, tagged
            /// with `idMaestra` in `IdComprobante`. An empty list adds nothing.
            /// </summary>
            private void Load_ImpuestosTraslados_33(Comprobante Comprobante, int idMaestra)
            {
                try
                {
                    foreach (ComprobanteImpuestosTraslado Traslado in Comprobante.Impuestos.Traslados)
                    {
                        // Numbering uses the current row count, so with 7 rows present the next
                        // gets 8. Local taxes from `LoadTrasladosLocales33` share this sequence.
                        int IdImpuesto = this.data.Tables["ImpuestosTraslados"].Rows.Count;
                        DataRow gImpuestosTraslados = this.data.Tables["ImpuestosTraslados"].NewRow();

                        gImpuestosTraslados["CVE_ENC"] = IdImpuesto + 1;
                        gImpuestosTraslados["CVE_BLOQ"] = DBNull.Value;
                        gImpuestosTraslados["NUM_DOC"] = IdImpuesto + 1;
                        gImpuestosTraslados["FHA_ALTA"] = DateTime.Now;
                        gImpuestosTraslados["FHA_CAMBIO"] = DBNull.Value;
                        gImpuestosTraslados["USUARIO"] = GLOBAL.gUsuario.Login;
                        gImpuestosTraslados["ULTIMOUSR"] = DBNull.Value;
                        gImpuestosTraslados["ACTUALIZADO"] = DBNull.Value;
                        gImpuestosTraslados["NUMDOCPADRE"] = 0;
                        gImpuestosTraslados["BLQPADRE"] = 0;
                        gImpuestosTraslados["CONT_ENC"] = 1;

                        // Translates the trimmed code to a label: "001" ISR, "002" IVA, "003"
                        // IEPS. Any other code leaves the `impuesto` column unset.
                        switch (Traslado.Impuesto.Trim())
                        {
                            case "001": gImpuestosTraslados["impuesto"] = "ISR"; break;
                            case "002": gImpuestosTraslados["impuesto"] = "IVA"; break;
                            case "003": gImpuestosTraslados["impuesto"] = "IEPS"; break;
                        }

                        gImpuestosTraslados["tipoFactor"] = Traslado.TipoFactor;
                        gImpuestosTraslados["IdComprobante"] = idMaestra;
                        gImpuestosTraslados["tasa"] = Traslado.TasaOCuota;
                        gImpuestosTraslados["importe"] = Traslado.Importe;
                        // The document-level list is loaded without a tax base, so `Base` is
                        // `DBNull` for these rows.
                        gImpuestosTraslados["Base"] = DBNull.Value;

                        this.data.Tables["ImpuestosTraslados"].Rows.Add(gImpuestosTraslados);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
            /// <summary>
            /// Adds one `ImpuestosRetenciones` row for each document-level withholding, with the
            /// same numbering and code-to-label mapping as the transfers. Only the label, amount
            /// and owning master id are stored, with no factor or rate.
            /// </summary>
            private void Load_ImpuestosRetenciones_33(Comprobante Comprobante, int IdMaestra)
            {
                try
                {
                    foreach (ComprobanteImpuestosRetencion Retencion in Comprobante.Impuestos.Retenciones)
                    {
                        int IdImpuesto = this.data.Tables["ImpuestosRetenciones"].Rows.Count;
                        DataRow gImpuestosRetenciones = this.data.Tables["ImpuestosRetenciones"].NewRow();

                        gImpuestosRetenciones["CVE_ENC"] = IdImpuesto + 1;
                        gImpuestosRetenciones["CVE_BLOQ"] = DBNull.Value;
                        gImpuestosRetenciones["NUM_DOC"] = IdImpuesto + 1;
                        gImpuestosRetenciones["FHA_ALTA"] = DateTime.Now;
                        gImpuestosRetenciones["FHA_CAMBIO"] = DBNull.Value;
                        gImpuestosRetenciones["USUARIO"] = GLOBAL.gUsuario.Login;
                        gImpuestosRetenciones["ULTIMOUSR"] = DBNull.Value;
                        gImpuestosRetenciones["ACTUALIZADO"] = DBNull.Value;
                        gImpuestosRetenciones["NUMDOCPADRE"] = 0;
                        gImpuestosRetenciones["BLQPADRE"] = 0;
                        gImpuestosRetenciones["CONT_ENC"] = 1;

                        // Codes outside "001" to "003" leave `impuesto` unset, as in the transfer
                        // loader.
                        switch (Retencion.Impuesto.Trim())
                        {
                            case "001": gImpuestosRetenciones["impuesto"] = "ISR"; break;
                            case "002": gImpuestosRetenciones["impuesto"] = "IVA"; break;
                            case "003": gImpuestosRetenciones["impuesto"] = "IEPS"; break;
                        }

                        gImpuestosRetenciones["IdComprobante"] = IdMaestra;
                        gImpuestosRetenciones["importe"] = Retencion.Importe;

                        this.data.Tables["ImpuestosRetenciones"].Rows.Add(gImpuestosRetenciones);
                    }
                }
                catch (Exception e)
                {

                    throw new Exception(e.Message);
                }
            }
            /// <summary>
            /// Adds local transferred taxes from the complement to `ImpuestosTraslados` under
            /// master row `IdMaestra`. Each qualifying row of each `TrasladosLocales` node becomes
            /// a tax row, numbered in the same sequence as the federal transfers.
            /// </summary>
            public void LoadTrasladosLocales33(Comprobante Comprobante, int IdMaestra)
            {
                try
                {
                    // Iterates the complement's untyped XML children, so `Complemento` and its
                    // `Any` list must be present.
                    foreach (XmlElement element in Comprobante.Complemento.Any)
                    {
                        // Matches on the qualified name, so an element using a prefix other than
                        // "implocal" is not recognised.
                        if (element.Name == "implocal:ImpuestosLocales")
                        {
                            if (element.GetElementsByTagName("implocal:TrasladosLocales").Count > 0)
                            {
                                // Every `TrasladosLocales` node inside the element is processed,
                                // not just the first. The node list is fetched again on each pass.
                                for (int i = 0; i < element.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                                {
                                    XmlNode node = element.GetElementsByTagName("implocal:TrasladosLocales").Item(i);

                                    // Reads the node's outer XML as a standalone fragment, so a
                                    // DataSet can infer a table from it.
                                    XmlTextReader lector = new XmlTextReader(node.OuterXml, XmlNodeType.Element, null);

                                    System.Data.DataSet ds = new DataSet();
                                    // `ReadXml` infers a table from the element, with columns from
                                    // its attributes. Table 0 is expected to expose
                                    // `ImpLocTrasladado` and `Importe` columns.
                                    ds.ReadXml(lector);
                                    System.Data.DataTable dt = ds.Tables[0];


                                    foreach (System.Data.DataRow row in dt.Rows)
                                    {
                                        int IdImpuesto = this.data.Tables["ImpuestosTraslados"].Rows.Count;
                                        DataRow gImpuestosTraslados = this.data.Tables["ImpuestosTraslados"].NewRow();
                                        Guardata.Core.EntityObjects.CLS_ImpuestosTrasladosInfo ImpuestoTrasladoInfo = new Guardata.Core.EntityObjects.CLS_ImpuestosTrasladosInfo();

                                        // The name is upper-cased before matching. "DerSan" and
                                        // "Derecho de Saneamiento" both become "DERSAN". Any other
                                        // name, for example "ish", is stored upper-cased as "ISH".
                                        switch (row["ImpLocTrasladado"].ToString().ToUpper())
                                        {
                                            case "DERSAN":
                                                ImpuestoTrasladoInfo.impuesto = "DERSAN";
                                                // The amount is converted to single precision, so
                                                // values with many significant digits can lose
                                                // precision. The rate is always stored as 0.
                                                ImpuestoTrasladoInfo.importe = Convert.ToSingle(row["Importe"]);
                                                ImpuestoTrasladoInfo.tasa = 0;
                                                break;
                                            case "DERECHO DE SANEAMIENTO":
                                                ImpuestoTrasladoInfo.impuesto = "DERSAN";
                                                ImpuestoTrasladoInfo.importe = Convert.ToSingle(row["Importe"]);
                                                ImpuestoTrasladoInfo.tasa = 0;
                                                break;
                                            default:
                                                ImpuestoTrasladoInfo.impuesto = row["ImpLocTrasladado"].ToString().ToUpper();
                                                ImpuestoTrasladoInfo.importe = Convert.ToSingle(row["Importe"]);
                                                ImpuestoTrasladoInfo.tasa = 0;
                                                break;
                                        }

                                        gImpuestosTraslados["CVE_ENC"] = IdImpuesto + 1;
                                        gImpuestosTraslados["CVE_BLOQ"] = DBNull.Value;
                                        gImpuestosTraslados["NUM_DOC"] = IdImpuesto + 1;
                                        gImpuestosTraslados["FHA_ALTA"] = DateTime.Now;
                                        gImpuestosTraslados["FHA_CAMBIO"] = DBNull.Value;
                                        gImpuestosTraslados["USUARIO"] = GLOBAL.gUsuario.Login;
                                        gImpuestosTraslados["ULTIMOUSR"] = DBNull.Value;
                                        gImpuestosTraslados["ACTUALIZADO"] = DBNull.Value;
                                        gImpuestosTraslados["NUMDOCPADRE"] = 0;
                                        gImpuestosTraslados["BLQPADRE"] = 0;
                                        gImpuestosTraslados["CONT_ENC"] = 1;
                                        gImpuestosTraslados["impuesto"] = ImpuestoTrasladoInfo.impuesto;
                                        // No branch sets `tipoFactor`, so the column receives
                                        // whatever the new info object holds by default.
                                        gImpuestosTraslados["tipoFactor"] = ImpuestoTrasladoInfo.tipoFactor;
                                        gImpuestosTraslados["IdComprobante"] = IdMaestra;
                                        gImpuestosTraslados["tasa"] = ImpuestoTrasladoInfo.tasa;
                                        gImpuestosTraslados["importe"] = ImpuestoTrasladoInfo.importe;
                                        gImpuestosTraslados["Base"] = DBNull.Value;
                                        this.data.Tables["ImpuestosTraslados"].Rows.Add(gImpuestosTraslados);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Unlike the other loaders, this one wraps the full exception text, stack
                    // trace included.
                    throw new Exception(string.Format("SetTrasladosLocales33: {0}", e));
                }
            }
            /// <summary>
            /// Adds local withholdings from the complement to `ImpuestosRetenciones` under master
            /// row `IdMaestra`. Each row of the first `RetencionesLocales` node becomes one
            /// withholding row.
            /// </summary>
            public void LoadRetencionesLocales33(Comprobante Comprobante, int IdMaestra)
            {
                try
                {
                    foreach (XmlElement element in Comprobante.Complemento.Any)
                    {
                        if (element.Name == "implocal:ImpuestosLocales")
                        {
                            if (element.GetElementsByTagName("implocal:RetencionesLocales").Count > 0)
                            {
                                // Only the first `RetencionesLocales` node of each
                                // `ImpuestosLocales` element is read, whereas the transfer loader
                                // walks all of them.
                                XmlNode node = element.GetElementsByTagName("implocal:RetencionesLocales").Item(0);
                                XmlTextReader lector = new XmlTextReader(node.OuterXml, XmlNodeType.Element, null);

                                System.Data.DataSet ds = new DataSet();
                                ds.ReadXml(lector);
                                System.Data.DataTable dt = ds.Tables[0];
                                // One info object is reused for every row. Each branch sets both
                                // `impuesto` and `importe`, so no value carries over from the
                                // previous row.
                                Guardata.Core.EntityObjects.CLS_ImpuestosRetencionesInfo ImpuestoRetencionInfo = new Guardata.Core.EntityObjects.CLS_ImpuestosRetencionesInfo();

                                foreach (System.Data.DataRow row in dt.Rows)
                                {
                                    int IdImpuesto = this.data.Tables["ImpuestosRetenciones"].Rows.Count;
                                    DataRow gImpuestosRetenciones = this.data.Tables["ImpuestosRetenciones"].NewRow();

                                    // The comparison is case-sensitive, but the default branch
                                    // upper-cases. "isn" and "ISN" therefore both end up stored as
                                    // "ISN".
                                    switch (row["ImpLocRetenido"].ToString())
                                    {
                                        case "ISN":
                                            ImpuestoRetencionInfo.impuesto = "ISN";
                                            ImpuestoRetencionInfo.importe = Convert.ToSingle(row["Importe"]);
                                            break;
                                        default:
                                            ImpuestoRetencionInfo.impuesto = row["ImpLocRetenido"].ToString().ToUpper();
                                            ImpuestoRetencionInfo.importe = Convert.ToSingle(row["Importe"]);
                                            break;
                                    }

                                    gImpuestosRetenciones["CVE_ENC"] = IdImpuesto + 1;
                                    gImpuestosRetenciones["CVE_BLOQ"] = DBNull.Value;
                                    gImpuestosRetenciones["NUM_DOC"] = IdImpuesto + 1;
                                    gImpuestosRetenciones["FHA_ALTA"] = DateTime.Now;
                                    gImpuestosRetenciones["FHA_CAMBIO"] = DBNull.Value;
                                    gImpuestosRetenciones["USUARIO"] = GLOBAL.gUsuario.Login;
                                    gImpuestosRetenciones["ULTIMOUSR"] = DBNull.Value;
                                    gImpuestosRetenciones["ACTUALIZADO"] = DBNull.Value;
                                    gImpuestosRetenciones["NUMDOCPADRE"] = 0;
                                    gImpuestosRetenciones["BLQPADRE"] = 0;
                                    gImpuestosRetenciones["CONT_ENC"] = 1;
                                    gImpuestosRetenciones["impuesto"] = ImpuestoRetencionInfo.impuesto;
                                    gImpuestosRetenciones["IdComprobante"] = IdMaestra;
                                    gImpuestosRetenciones["importe"] = ImpuestoRetencionInfo.importe;

                                    this.data.Tables["ImpuestosRetenciones"].Rows.Add(gImpuestosRetenciones);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Wraps the full exception text, including its stack trace, under this prefix.
                    throw new Exception(string.Format("GetRetencionesLocales33: {0}", e));
                }
            }
            /// <summary>
            /// Writes one `ImpuestoProducto` row per transferred tax and then one per withholding
            /// of a single concept. `Tipo` is set to "Traslado" or "Retencion", and every row
            /// carries the concept's detail GUID so it can be joined back to its `gComprobanteDET`
            /// row.
            /// </summary>
            private void Load_ImpuestoProducto_33(ComprobanteConcepto Concepto, string ClaveGUIDDET)
            {
                try
                {
                    if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                    {
                        foreach (ComprobanteConceptoImpuestosTraslado concepttraslado in Concepto.Impuestos.Traslados)
                        {
                            // Both loops number rows from the same table count. A table holding 5
                            // rows plus a concept with two transfers and one withholding gives 6,
                            // 7 and 8.
                            int IdComprobanteEnc = this.data.Tables["ImpuestoProducto"].Rows.Count;
                            DataRow gImpuestoConceptoTraslado = this.data.Tables["ImpuestoProducto"].NewRow();


                            gImpuestoConceptoTraslado["CVE_ENC"] = IdComprobanteEnc + 1;
                            gImpuestoConceptoTraslado["CVE_BLOQ"] = DBNull.Value;
                            gImpuestoConceptoTraslado["NUM_DOC"] = IdComprobanteEnc + 1;
                            gImpuestoConceptoTraslado["FHA_ALTA"] = DateTime.Now;
                            gImpuestoConceptoTraslado["FHA_CAMBIO"] = DBNull.Value;
                            gImpuestoConceptoTraslado["USUARIO"] = GLOBAL.gUsuario.Login;
                            gImpuestoConceptoTraslado["ULTIMOUSR"] = DBNull.Value;
                            gImpuestoConceptoTraslado["ACTUALIZADO"] = DBNull.Value;
                            gImpuestoConceptoTraslado["NUMDOCPADRE"] = 0;
                            gImpuestoConceptoTraslado["BLQPADRE"] = 0;
                            gImpuestoConceptoTraslado["CONT_ENC"] = 1;
                            // `IdDetalle` is always 0, so the GUID in `ClaveGuidDet` is the only
                            // working link to the detail row.
                            gImpuestoConceptoTraslado["IdDetalle"] = 0;
                            gImpuestoConceptoTraslado["Tipo"] = "Traslado";
                            gImpuestoConceptoTraslado["Impuesto"] = concepttraslado.Impuesto;
                            gImpuestoConceptoTraslado["TipoFactor"] = concepttraslado.TipoFactor;
                            gImpuestoConceptoTraslado["Base"] = concepttraslado.Base;
                            gImpuestoConceptoTraslado["Importe"] = concepttraslado.Importe;
                            gImpuestoConceptoTraslado["TasaOCuota"] = concepttraslado.TasaOCuota;
                            gImpuestoConceptoTraslado["ClaveGuidDet"] = ClaveGUIDDET;


                            this.data.Tables["ImpuestoProducto"].Rows.Add(gImpuestoConceptoTraslado);
                        }
                    }

                    if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                    {
                        foreach (ComprobanteConceptoImpuestosRetencion concepretencion in Concepto.Impuestos.Retenciones)
                        {
                            int IdComprobanteEnc = this.data.Tables["gComprobanteENC"].Rows.Count;
                            // Only this count drives the withholding row's numbering.
                            int IdImpuesto = this.data.Tables["ImpuestoProducto"].Rows.Count;
                            DataRow gImpuestoConceptoRetencion = this.data.Tables["ImpuestoProducto"].NewRow();


                            gImpuestoConceptoRetencion["CVE_ENC"] = IdImpuesto + 1;
                            gImpuestoConceptoRetencion["CVE_BLOQ"] = DBNull.Value;
                            gImpuestoConceptoRetencion["NUM_DOC"] = IdImpuesto + 1;
                            gImpuestoConceptoRetencion["FHA_ALTA"] = DateTime.Now;
                            gImpuestoConceptoRetencion["FHA_CAMBIO"] = DBNull.Value;
                            gImpuestoConceptoRetencion["USUARIO"] = GLOBAL.gUsuario.Login;
                            gImpuestoConceptoRetencion["ULTIMOUSR"] = DBNull.Value;
                            gImpuestoConceptoRetencion["ACTUALIZADO"] = DBNull.Value;
                            gImpuestoConceptoRetencion["NUMDOCPADRE"] = 0;
                            gImpuestoConceptoRetencion["BLQPADRE"] = 0;
                            gImpuestoConceptoRetencion["CONT_ENC"] = 1;
                            gImpuestoConceptoRetencion["IdDetalle"] = 0;
                            // `Tipo` tells transfers and withholdings apart, since both share the
                            // `Impuesto`, `Base`, `Importe` and `TasaOCuota` columns.
                            gImpuestoConceptoRetencion["Tipo"] = "Retencion";
                            gImpuestoConceptoRetencion["Impuesto"] = concepretencion.Impuesto;
                            gImpuestoConceptoRetencion["TipoFactor"] = concepretencion.TipoFactor;
                            gImpuestoConceptoRetencion["Base"] = concepretencion.Base;
                            gImpuestoConceptoRetencion["Importe"] = concepretencion.Importe;
                            gImpuestoConceptoRetencion["TasaOCuota"] = concepretencion.TasaOCuota;
                            gImpuestoConceptoRetencion["ClaveGuidDet"] = ClaveGUIDDET;


                            this.data.Tables["ImpuestoProducto"].Rows.Add(gImpuestoConceptoRetencion);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Re-throws with only the message. `Load_gComprobanteDet_33` wraps it again in
                    // the same way.
                    throw new Exception(e.Message);
                }
            }

        #endregion
    }
}
