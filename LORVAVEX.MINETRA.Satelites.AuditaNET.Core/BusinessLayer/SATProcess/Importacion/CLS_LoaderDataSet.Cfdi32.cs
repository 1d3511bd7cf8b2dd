/*
 * Copies one parsed CFDI comprobante from the Cfd32 entity model, together with its stamp data
 * read from a DataSet built from the same XML, into rows of the shared DataSet `data`, one table
 * per entity. Load_gMaestra_32 adds the summary row and returns its NUM_DOC, which the other
 * loaders take as IdMaestra and store as their link back to it. Load_gComprobanteEnc_32 reads the
 * Iva total from that gMaestra row, so it has to run after Load_gMaestra_32. Every row gets the
 * same audit columns (creation time, current user login, zeroed parent fields), and its NUM_DOC is
 * taken as its table's row count plus one. Each loader catches any exception and rethrows a new
 * plain Exception that carries only the original message.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using LORVAVEX.PROCNASA;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using CFDlibSerializer.Entities.Cfd32;
using System.Security.Cryptography;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Adds one ComercioExterior row for each cce11:ComercioExterior element among the
        /// complements, one ComercioExteriorMercancia row for each cce11:Mercancia inside it, and
        /// one MercanciaDescripcionEspecifica row for each cce11:DescripcionesEspecificas child of
        /// a mercancia. Each level stores the NUM_DOC of the level above in OperacionId, so the
        /// three tables form a chain that leads back to the gMaestra row given by IdMaestra.
        /// Elements are matched by their prefixed qualified name, so the prefix in the XML has to
        /// be exactly cce11.
        /// </summary>
        private void Load_ComplementosComercioExterior_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                // When Any is null or empty, the method returns without adding rows and without
                // throwing.
                if (Comprobante32.Complemento.Any != null)
                {
                    if (Comprobante32.Complemento.Any.Count > 0)
                    {
                        foreach (XmlElement item in Comprobante32.Complemento.Any)
                        {
                            // Name is the qualified name including the prefix. An element with the
                            // same local name under another prefix does not match and is skipped.
                            if (item.Name == "cce11:ComercioExterior")
                            {
                                // The number is taken before the row is added, and it is unique
                                // only while rows are appended and never removed. With 3 rows
                                // already in the table, this element gets NUM_DOC 4, and a second
                                // ComercioExterior element in the same complement gets 5.
                                int enc = data.Tables["ComercioExterior"].Rows.Count + 1;
                                DataRow ceenc = data.Tables["ComercioExterior"].NewRow();
                                // These are the audit columns that every loader in this class
                                // fills in the same way: a creation timestamp, the current login,
                                // DBNull for the change fields, and zero for the parent fields.
                                ceenc["CVE_BLOQ"] = System.DBNull.Value;
                                ceenc["NUM_DOC"] = enc;
                                ceenc["FHA_ALTA"] = DateTime.Now;
                                ceenc["FHA_CAMBIO"] = System.DBNull.Value;
                                ceenc["USUARIO"] = GLOBAL.gUsuario.Login;
                                ceenc["ULTIMOUSR"] = System.DBNull.Value;
                                ceenc["ACTUALIZADO"] = System.DBNull.Value;
                                ceenc["NUMDOCPADRE"] = 0;
                                ceenc["BLQPADRE"] = 0;
                                ceenc["CONT_ENC"] = 1;
                                // Links the header to the gMaestra row through that row's NUM_DOC.
                                // The mercancia rows below use this header's own number instead.
                                ceenc["OperacionId"] = IdMaestra;

                                // Attribute names are lowercased before the match, so their case
                                // does not matter. Attributes that match no case are ignored, and
                                // their columns keep whatever default the table defines.
                                foreach (XmlAttribute atCe in item.Attributes) {
                                    switch (atCe.Name.ToLower()) {
                                        case "certificadoorigen":
                                            // Convert.ToInt32 and Convert.ToDecimal parse using
                                            // the current culture. A malformed value throws
                                            // FormatException, which the catch at the end rewraps,
                                            // and the rows added so far for this comprobante stay
                                            // in the table.
                                            ceenc["CertificadoOrigen"] = Convert.ToInt32(atCe.Value);
                                            break;
                                        case "clavedepedimento":
                                            ceenc["ClaveDePedimento"] = atCe.Value;
                                            break;
                                        case "incoterm":
                                            // Incoterm is the only attribute whose value is
                                            // trimmed before it is stored. Every other attribute
                                            // is stored exactly as it appears in the XML.
                                            ceenc["Incoterm"] = atCe.Value.Trim();
                                            break;
                                        case "motivotraslado":
                                            ceenc["MotivoTraslado"] = atCe.Value;
                                            break;
                                        case "numcertificadoorigen":
                                            ceenc["NumCertificadoOrigen"] = atCe.Value;
                                            break;
                                        case "numeroexportadorconfiable":
                                            ceenc["NumeroExportadorConfiable"] = atCe.Value;
                                            break;
                                        case "subdivision":
                                            ceenc["Subdivision"] = Convert.ToInt32(atCe.Value);
                                            break;
                                        case "tipocambiousd":
                                            ceenc["TipoCambioUSD"] = Convert.ToDecimal(atCe.Value);
                                            break;
                                        case "tipooperacion":
                                            ceenc["TipoOperacion"] = atCe.Value;
                                            break;
                                        case "totalusd":
                                            ceenc["TotalUSD"] = Convert.ToDecimal(atCe.Value);
                                            break;
                                        case "version":
                                            ceenc["Version"] = atCe.Value;
                                            break;
                                        case "observaciones":
                                            ceenc["Observaciones"] = atCe.Value;
                                            break;

                                    }
                                }

                                // GetElementsByTagName searches all descendants of the complement
                                // element, not only its direct children. If more than one
                                // cce11:Emisor appears, each one writes into the same columns, so
                                // the last one in document order wins.
                                foreach (XmlNode emisor in item.GetElementsByTagName("cce11:Emisor"))
                                {
                                    foreach (XmlAttribute at in emisor.Attributes)
                                    {
                                        switch (at.Name.ToLower())
                                        {
                                            case "curp":
                                                ceenc["EmisorCurp"] = at.Value;
                                                break;
                                        }

                                    }
                                    // The address is looked for only among the direct children of
                                    // the Emisor element. A Domicilio nested deeper down is not
                                    // read.
                                    foreach (XmlNode domicilio in emisor.ChildNodes)
                                    {
                                        if (domicilio.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute at in domicilio.Attributes)
                                            {
                                                switch (at.Name.ToLower())
                                                {
                                                    case "calle":
                                                        ceenc["EmisorCalle"] = at.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        ceenc["EmisorNumeroExterior"] = at.Value;
                                                        break;
                                                    case "numerointerior":
                                                        ceenc["EmisorNumeroInterior"] = at.Value;
                                                        break;
                                                    case "colonia":
                                                        ceenc["EmisorColonia"] = at.Value;
                                                        break;
                                                    case "localidad":
                                                        ceenc["EmisorLocalidad"] = at.Value;
                                                        break;
                                                    case "referencia":
                                                        ceenc["EmisorReferencia"] = at.Value;
                                                        break;
                                                    case "municipio":
                                                        ceenc["EmisorMunicipio"] = at.Value;
                                                        break;
                                                    case "estado":
                                                        ceenc["EmisorEstado"] = at.Value;
                                                        break;
                                                    case "pais":
                                                        ceenc["EmisorPais"] = at.Value;
                                                        break;
                                                    case "codigopostal":
                                                        ceenc["EmisorCodigoPostal"] = at.Value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The loop variable is called emisor but holds Propietario nodes.
                                // Only the tax id and the tax residence are read, and when several
                                // owners appear the last one wins.
                                foreach (XmlNode emisor in item.GetElementsByTagName("cce11:Propietario"))
                                {
                                    foreach (XmlAttribute at in emisor.Attributes)
                                    {
                                        switch (at.Name.ToLower())
                                        {
                                            case "numregidtrib":
                                                ceenc["PropietarioNumRegIdTrib"] = at.Value;
                                                break;
                                            case "residenciafiscal":
                                                ceenc["PropietarioResidenciaFiscal"] = at.Value;
                                                break;
                                        }

                                    }
                                }

                                // The Receptor is read the same way as the Emisor: its attributes
                                // first, then a Domicilio among its direct children, with the last
                                // match winning on every column.
                                foreach (XmlNode receptor in item.GetElementsByTagName("cce11:Receptor"))
                                {
                                    foreach (XmlAttribute at in receptor.Attributes)
                                    {
                                        switch (at.Name.ToLower())
                                        {
                                            case "curp":
                                                ceenc["ReceptorCurp"] = at.Value;
                                                break;
                                            case "numregidtrib":
                                                ceenc["ReceptorNumRegIdTrib"] = at.Value;
                                                break;
                                        }

                                    }
                                    foreach (XmlNode domicilio in receptor.ChildNodes)
                                    {
                                        if (domicilio.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute at in domicilio.Attributes)
                                            {
                                                switch (at.Name.ToLower())
                                                {
                                                    case "calle":
                                                        ceenc["ReceptorCalle"] = at.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        ceenc["ReceptorNumeroExterior"] = at.Value;
                                                        break;
                                                    case "numerointerior":
                                                        ceenc["ReceptorNumeroInterior"] = at.Value;
                                                        break;
                                                    case "colonia":
                                                        ceenc["ReceptorColonia"] = at.Value;
                                                        break;
                                                    case "localidad":
                                                        ceenc["ReceptorLocalidad"] = at.Value;
                                                        break;
                                                    case "referencia":
                                                        ceenc["ReceptorReferencia"] = at.Value;
                                                        break;
                                                    case "municipio":
                                                        ceenc["ReceptorMunicipio"] = at.Value;
                                                        break;
                                                    case "estado":
                                                        ceenc["ReceptorEstado"] = at.Value;
                                                        break;
                                                    case "pais":
                                                        ceenc["ReceptorPais"] = at.Value;
                                                        break;
                                                    case "codigopostal":
                                                        ceenc["ReceptorCodigoPostal"] = at.Value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }


                                // Several Destinatario elements all write into the same single
                                // header row, so only the values of the last one in document order
                                // are kept.
                                foreach (XmlNode destinatario in item.GetElementsByTagName("cce11:Destinatario"))
                                {
                                    foreach (XmlAttribute at in destinatario.Attributes)
                                    {
                                        switch (at.Name.ToLower())
                                        {
                                            case "curp":
                                                ceenc["DestinatarioCurp"] = at.Value;
                                                break;
                                            case "numregidtrib":
                                                ceenc["DestinatarioNumRegIdTrib"] = at.Value;
                                                break;
                                            case "rfc":
                                                ceenc["DestinatarioRfc"] = at.Value;
                                                break;
                                            case "nombre":
                                                ceenc["DestinatarioNombre"] = at.Value;
                                                break;
                                        }

                                    }
                                    foreach (XmlNode domicilio in destinatario.ChildNodes)
                                    {
                                        if (domicilio.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute at in domicilio.Attributes)
                                            {
                                                switch (at.Name.ToLower())
                                                {
                                                    case "calle":
                                                        ceenc["DestinatarioCalle"] = at.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        ceenc["DestinatarioNumeroExterior"] = at.Value;
                                                        break;
                                                    case "numerointerior":
                                                        ceenc["DestinatarioNumeroInterior"] = at.Value;
                                                        break;
                                                    case "colonia":
                                                        ceenc["DestinatarioColonia"] = at.Value;
                                                        break;
                                                    case "localidad":
                                                        ceenc["DestinatarioLocalidad"] = at.Value;
                                                        break;
                                                    case "referencia":
                                                        ceenc["DestinatarioReferencia"] = at.Value;
                                                        break;
                                                    case "municipio":
                                                        ceenc["DestinatarioMunicipio"] = at.Value;
                                                        break;
                                                    case "estado":
                                                        ceenc["DestinatarioEstado"] = at.Value;
                                                        break;
                                                    case "pais":
                                                        ceenc["DestinatarioPais"] = at.Value;
                                                        break;
                                                    case "codigopostal":
                                                        ceenc["DestinatarioCodigoPostal"] = at.Value;
                                                        break;
                                                }

                                            }

                                        }
                                    }
                                }


                                // The header is added only after all of its party data is filled
                                // in. Its number, enc, was fixed before the add, so the mercancia
                                // rows can refer to it safely.
                                ceenc.Table.Rows.Add(ceenc);

                                // Each mercancia becomes one detail row. The search covers all
                                // descendants, so every cce11:Mercancia anywhere under this
                                // complement element is included.
                                foreach (XmlNode mercancia in item.GetElementsByTagName("cce11:Mercancia"))
                                {
                                    
                                    // This numbering has its own sequence in the mercancia table,
                                    // independent of the header numbers. With 10 existing rows,
                                    // the first mercancia here gets 11 and the next one gets 12.
                                    int ceDet = data.Tables["ComercioExteriorMercancia"].Rows.Count + 1;
                                    DataRow dcedet = data.Tables["ComercioExteriorMercancia"].NewRow();
                                    dcedet["CVE_BLOQ"] = System.DBNull.Value;
                                    dcedet["NUM_DOC"] = ceDet;
                                    dcedet["FHA_ALTA"] = DateTime.Now;
                                    dcedet["FHA_CAMBIO"] = System.DBNull.Value;
                                    dcedet["USUARIO"] = GLOBAL.gUsuario.Login;
                                    dcedet["ULTIMOUSR"] = System.DBNull.Value;
                                    dcedet["ACTUALIZADO"] = System.DBNull.Value;
                                    dcedet["NUMDOCPADRE"] = 0;
                                    dcedet["BLQPADRE"] = 0;
                                    dcedet["CONT_ENC"] = 1;
                                    // OperacionId holds the header's NUM_DOC (enc), not IdMaestra,
                                    // so the detail row links to its ComercioExterior row.
                                    dcedet["OperacionId"] = enc;
                                    foreach (XmlAttribute at in mercancia.Attributes)
                                    {
                                        switch (at.Name.ToLower())
                                        {
                                            case "noidentificacion":
                                                dcedet["NoIdentificacion"] = at.Value;
                                                break;
                                            case "fraccionarancelaria":
                                                dcedet["FraccionArancelaria"] = at.Value;
                                                break;
                                            case "cantidadaduana":
                                                // Quantity, unit value and dollar value are
                                                // converted to decimal. A value that is not numeric
                                                // under the current culture throws and stops the
                                                // whole load.
                                                dcedet["CantidadAduana"] = Convert.ToDecimal(at.Value);
                                                break;
                                            case "unidadaduana":
                                                dcedet["UnidadAduana"] = at.Value;
                                                break;
                                            case "valorunitarioaduana":
                                                dcedet["ValorUnitarioAduana"] = Convert.ToDecimal(at.Value);
                                                break;
                                            case "valordolares":                                                
                                                dcedet["ValorDolares"] = Convert.ToDecimal(at.Value);
                                                break;
                                        }
                                    }

                                    // Only the direct children of the mercancia are scanned, and
                                    // each DescripcionesEspecificas child becomes its own row, so
                                    // a mercancia can have zero or more descriptions.
                                    foreach (XmlNode descripcionesEspecificas in mercancia.ChildNodes){
                                        if (descripcionesEspecificas.Name == "cce11:DescripcionesEspecificas")
                                        {
                                            DataRow descripcionespecificasitem = data.Tables["MercanciaDescripcionEspecifica"].NewRow();
                                            // Counting after NewRow still gives the right number,
                                            // because NewRow creates a detached row that is not
                                            // yet part of Rows.Count.
                                            int descripcionesEspecificasitemid = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;
                                            descripcionespecificasitem["CVE_BLOQ"] = System.DBNull.Value;
                                            descripcionespecificasitem["NUM_DOC"] = descripcionesEspecificasitemid;
                                            descripcionespecificasitem["FHA_ALTA"] = DateTime.Now;
                                            descripcionespecificasitem["FHA_CAMBIO"] = System.DBNull.Value;
                                            descripcionespecificasitem["USUARIO"] = GLOBAL.gUsuario.Login;
                                            descripcionespecificasitem["ULTIMOUSR"] = System.DBNull.Value;
                                            descripcionespecificasitem["ACTUALIZADO"] = System.DBNull.Value;
                                            descripcionespecificasitem["NUMDOCPADRE"] = 0;
                                            descripcionespecificasitem["BLQPADRE"] = 0;
                                            descripcionespecificasitem["CONT_ENC"] = 1;
                                            // Links the description to its mercancia through
                                            // ceDet, the mercancia row's NUM_DOC.
                                            descripcionespecificasitem["OperacionId"] = ceDet;

                                            foreach (XmlAttribute at in descripcionesEspecificas.Attributes)
                                            {
                                                switch (at.Name.ToLower())
                                                {
                                                    case "marca":
                                                        descripcionespecificasitem["Marca"] = at.Value;
                                                        break;
                                                    case "modelo":
                                                        descripcionespecificasitem["Modelo"] = at.Value;
                                                        break;
                                                    case "submodelo":
                                                        descripcionespecificasitem["SubModelo"] = at.Value;
                                                        break;
                                                    case "numeroserie":
                                                        descripcionespecificasitem["NumeroSerie"] = at.Value;
                                                        break;
                                                }
                                            }
                                            
                                            // Description rows go into their table before their
                                            // mercancia row is added at the end of the loop. The
                                            // link still holds, because ceDet was computed before
                                            // either add.
                                            descripcionespecificasitem.Table.Rows.Add(descripcionespecificasitem);                                            
                                        }
                                    }

                                    // The mercancia row is added only after its descriptions, so
                                    // if a description fails, this mercancia is not added at all.
                                    dcedet.Table.Rows.Add(dcedet);
                                }




                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message text survives. The exception type and stack trace of the
                // original failure are not passed on to the caller.
                throw new Exception(ex.Message);
            }


        }

        /// <summary>
        /// Builds the single gMaestra summary row for the comprobante and returns its NUM_DOC,
        /// which the caller passes on to the other loaders as IdMaestra. The stamp date, invoice
        /// date and UUID are read from row 0 of the TimbreFiscalDigital and Comprobante tables of
        /// dataSetXml, so both tables need at least one row, otherwise the indexing throws and the
        /// catch rewraps it.
        /// </summary>
        private int Load_gMaestra_32(Comprobante Comprobante32, DataSet dataSetXml,String xmlcadena)
        {
            try
            {
                // The returned id is this count plus one. Load_gComprobanteEnc_32 later reads
                // Rows[IdMaestra - 1], which matches this row only while gMaestra rows are
                // numbered from 1 without gaps.
                int num_doc = data.Tables["gMaestra"].Rows.Count + 1;
                DataRow row = data.Tables["gMaestra"].NewRow();
                row["CVE_BLOQ"] = System.DBNull.Value;
                
                row["NUM_DOC"] = num_doc;
                row["FHA_ALTA"] = DateTime.Now;
                row["FHA_CAMBIO"] = System.DBNull.Value;
                row["USUARIO"] = GLOBAL.gUsuario.Login;
                row["ULTIMOUSR"] = System.DBNull.Value;
                row["ACTUALIZADO"] = System.DBNull.Value;
                row["NUMDOCPADRE"] = 0;
                row["BLQPADRE"] = 0;
                row["CONT_ENC"] = 1;
                row["Serie"] = Comprobante32.serie;
                row["Version"] = Comprobante32.version;
                // The enum name is lowercased before it is stored. The same lowercased string is
                // passed to GetAgrupacionId further down.
                row["TipoComprobante"] = Comprobante32.tipoDeComprobante.ToString().ToLower();
                row["Folio"] = Comprobante32.folio;
                
                // Stores the raw XML held on the instance in XmlContent, not the xmlcadena
                // argument.
                row["Xml"] = this.XmlContent;
                // The "%K" format gives an empty string for a DateTime of unspecified kind, which
                // is what DateTime.Parse returns for text with no zone. Text with an offset or Z
                // parses to a Local kind, so the result is not empty. In that case the value is
                // parsed again as a DateTimeOffset and stored in UTC, so 10:00 with an offset of
                // -05:00 is stored as 15:00. A value with no zone is stored exactly as written.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                    row["FechaTimbrado"] = DateTimeOffset.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString(), null).UtcDateTime;
                else
                    row["FechaTimbrado"] = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                // The invoice date follows the same rule as the stamp date: converted to UTC when
                // the text carries a zone, kept as written when it does not.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                    row["FechaFacturacion"] = DateTimeOffset.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString(), null).UtcDateTime;
                else
                    row["FechaFacturacion"] = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                row["RFCEmisor"] = Comprobante32.Emisor.rfc;
                row["RFCReceptor"] = Comprobante32.Receptor.rfc;
                // Subtotal, Total and Descuento are converted to double here. Descuento is written
                // again further down with the raw model value.
                row["Subtotal"] = Convert.ToDouble(Comprobante32.subTotal);
                row["Total"] = Convert.ToDouble(Comprobante32.total);
                row["Descuento"] = Convert.ToDouble(Comprobante32.descuento);
                // The UUID comes from the stamp table, not from the Comprobante model, because the
                // model is not used to read the stamp here.
                row["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                // Adds up the importe of every transferred tax whose impuesto enum name is "IVA".
                // For transfers of IVA 16, IEPS 5 and IVA 4, the stored Iva is 20. With no
                // transfers, the total stays 0.
                double imp = 0;
                if (Comprobante32.Impuestos.Traslados.Count > 0){
                    foreach (ComprobanteImpuestosTraslado item in Comprobante32.Impuestos.Traslados)
                        if (item.impuesto.ToString() == "IVA")
                            imp += Convert.ToDouble(item.importe);
                }
                row["Iva"] = imp;

                // The period date is the stamp date when TipoFecha is "Fecha de Timbrado" or an
                // empty string. Any other value selects the invoice date. Anio and Mes below are
                // both taken from this choice.
                DateTime DateComprobante = LoaderSettings.TipoFecha.Equals("Fecha de Timbrado") ? Convert.ToDateTime(row["FechaTimbrado"]) :
                    (string.IsNullOrEmpty(LoaderSettings.TipoFecha) ? Convert.ToDateTime(row["FechaTimbrado"]) : Convert.ToDateTime(row["FechaFacturacion"]));

                row["RazonSocialEmisor"] = Comprobante32.Emisor.nombre;
                row["RazonSocialReceptor"] = Comprobante32.Receptor.nombre;
                row["Anio"] = DateComprobante.Year;
                row["Mes"] = GetMonthName(DateComprobante);
                // Moneda, FormaDePago, MetodoDePago and LugarExpedicion store an empty string
                // rather than null when the model has no value.
                row["Moneda"] = !string.IsNullOrEmpty(Comprobante32.Moneda) ? Comprobante32.Moneda : "";
                // TipoCambio is written only when its text parses as a double. Otherwise the
                // column keeps the table's default.
                if ((object)Comprobante32.TipoCambio != null && !string.IsNullOrEmpty(Comprobante32.TipoCambio.ToString()))
                {
                    double tipoCambio;
                    if (double.TryParse(Comprobante32.TipoCambio.ToString(), out tipoCambio))
                        row["TipoCambio"] = Convert.ToDouble(Comprobante32.TipoCambio);
                }
                row["FormaDePago"] = !string.IsNullOrEmpty(Comprobante32.formaDePago) ? Comprobante32.formaDePago : "";
                row["MetodoDePago"] = !string.IsNullOrEmpty(Comprobante32.metodoDePago) ? Comprobante32.metodoDePago : "";
                row["LugarExpedicion"] = !string.IsNullOrEmpty(Comprobante32.LugarExpedicion) ? Comprobante32.LugarExpedicion : "";
                // Origen is computed from the model and the XML DataSet, then read back as a
                // string so it can be combined with the comprobante type into AgrupacionId.
                row["Origen"] = GetOrigen_32(Comprobante32,dataSetXml);

                string sOrigen = row["Origen"].ToString();
                string sTipoComprobante = row["TipoComprobante"].ToString();
                
                row["AgrupacionId"] = GetAgrupacionId(sOrigen, sTipoComprobante);
                row["IsValid"] = true;
                // Overwrites the double stored for Descuento above with the raw model value, and
                // the column's type decides the final form.
                row["Descuento"] = Comprobante32.descuento;
                // A new row always starts with status "0", not cancelled, and marked valid.
                row["Estatus"] = "0";
                row["Cancelado"] = 0;

                // The row is added last, so a failure at any step above leaves gMaestra unchanged
                // and its numbering intact.
                row.Table.Rows.Add(row);
                return num_doc;
            }
            catch (Exception ex)
            {
                // The original stack trace is lost here. The caller sees a plain Exception with
                // the same message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds the gComprobanteENC header row with the issuer and receiver data, linked to the
        /// gMaestra row by IdMaestra, and returns the header's own NUM_DOC. It reads the gMaestra
        /// row at index IdMaestra - 1, so Load_gMaestra_32 must have added that row first.
        /// </summary>
        private int Load_gComprobanteEnc_32(Comprobante Comprobante32, DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // The header has its own numbering, count plus one in gComprobanteENC, which is
                // independent of IdMaestra.
                int num_doc = data.Tables["gComprobanteENC"].Rows.Count + 1;
                DataRow row = data.Tables["gComprobanteENC"].NewRow();
                row["CVE_BLOQ"] = System.DBNull.Value;
                row["NUM_DOC"] = num_doc;
                row["FHA_ALTA"] = DateTime.Now;
                row["FHA_CAMBIO"] = System.DBNull.Value;
                row["USUARIO"] = GLOBAL.gUsuario.Login;
                row["ULTIMOUSR"] = System.DBNull.Value;
                row["ACTUALIZADO"] = System.DBNull.Value;
                row["NUMDOCPADRE"] = 0;
                row["BLQPADRE"] = 0;
                row["CONT_ENC"] = 1;
                row["CondicionesDePago"] = Comprobante32.condicionesDePago;
                row["Descuento"] = Comprobante32.descuento;
                // DomicilioFiscal is dereferenced directly, so a comprobante whose issuer has no
                // fiscal address throws NullReferenceException, which the catch rewraps.
                row["EmisorCalle"] = Comprobante32.Emisor.DomicilioFiscal.calle;
                row["EmisorCodigoPostal"] = Comprobante32.Emisor.DomicilioFiscal.codigoPostal;
                row["EmisorColonia"] = Comprobante32.Emisor.DomicilioFiscal.colonia;
                row["EmisorEstado"] = Comprobante32.Emisor.DomicilioFiscal.estado;
                row["EmisorMunicipio"] = Comprobante32.Emisor.DomicilioFiscal.municipio;
                row["EmisorNoExterior"] = Comprobante32.Emisor.DomicilioFiscal.noExterior;
                row["EmisorPais"] = Comprobante32.Emisor.DomicilioFiscal.pais;
                row["EmisorRazonSocial"] = Comprobante32.Emisor.nombre;
                row["EmisorRFC"] = Comprobante32.Emisor.rfc;
                row["FormaDePago"] = Comprobante32.formaDePago;
                row["NoCertificado"] = Comprobante32.noCertificado;
                // The receiver's Domicilio is optional; without it these columns stay empty.
                row["ReceptorCalle"] = Comprobante32.Receptor.Domicilio?.calle;
                row["ReceptorCodigoPostal"] = Comprobante32.Receptor.Domicilio?.codigoPostal;
                row["ReceptorColonia"] = Comprobante32.Receptor.Domicilio?.colonia;
                row["ReceptorEstado"] = Comprobante32.Receptor.Domicilio?.estado;
                row["ReceptorMunicipio"] = Comprobante32.Receptor.Domicilio?.municipio;
                row["ReceptorNoExterior"] = Comprobante32.Receptor.Domicilio?.noExterior;
                row["ReceptorPais"] = Comprobante32.Receptor.Domicilio?.pais;
                row["ReceptorRazonSocial"] = Comprobante32.Receptor.nombre;
                row["ReceptorRFC"] = Comprobante32.Receptor.rfc;
                row["Serie"] =  Comprobante32.serie;
                row["Folio"] =  Comprobante32.folio;
                // These columns are always set to DBNull here, because this entity model supplies
                // no value for them.
                row["Confirmacion"] = System.DBNull.Value;
                row["TipoRelacion"] = System.DBNull.Value;
                row["CfdiRelacionadoUUID"] = System.DBNull.Value;
                row["ReceptorResidenciafiscal"] = System.DBNull.Value;
                row["ReceptorNumRegIdTrib"] = System.DBNull.Value;
                row["ReceptorUsoCFDI"] = System.DBNull.Value;
                // FechaTimbrado is stored as the raw text from the stamp, with no UTC conversion,
                // unlike the parsed value in gMaestra.
                row["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                row["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                row["IdgMaestra"] = IdMaestra;
                // Copies the IVA total already computed in gMaestra instead of summing the taxes
                // again. The value goes through ToString and back to double.
                row["Iva"] = Convert.ToDouble(data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                row["Subtotal"] = Comprobante32.subTotal;
                row["Total"] = Comprobante32.total;
                row["Periodicidad"] = System.DBNull.Value;
                row["Meses"] = System.DBNull.Value;
                row["Anio"] = System.DBNull.Value;
                row["EmisorFacAtrAdquirente"] = System.DBNull.Value;
                row["Exportacion"] = System.DBNull.Value;
                row["DomicilioFiscalReceptor"] = System.DBNull.Value;
                row["RegimenFiscalReceptor"] = System.DBNull.Value;
                // SelloCFD and Sello are both read from the stamp table, and Sello takes the
                // SelloSAT column.
                row["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                row["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                row.Table.Rows.Add(row);
                return num_doc;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one gComprobanteDET row for each concepto, in model order, with no rows when the
        /// comprobante has no conceptos. Every row stores IdComprobante as its NUM_DOC, so NUM_DOC
        /// groups the lines of one comprobante rather than identifying a single line.
        /// </summary>
        private void Load_gComprobanteDet_32(Comprobante Comprobante32, int IdComprobante)
        {
            try
            {
                foreach (ComprobanteConcepto item in Comprobante32.Conceptos)
                {
                    // A fresh Guid is the only column that tells apart lines of the same
                    // comprobante. It is stored as text in ClaveGuidDet.
                    Guid newGuid = Guid.NewGuid();

                    DataRow row = data.Tables["gComprobanteDET"].NewRow();
                    row["CVE_BLOQ"] = System.DBNull.Value;
                    
                    
                    // Not a row count like the other loaders use: every line of this comprobante
                    // shares this value.
                    row["NUM_DOC"] = IdComprobante;
                    
                    row["FHA_ALTA"] = DateTime.Now;
                    row["FHA_CAMBIO"] = System.DBNull.Value;
                    row["ACTUALIZADO"] = System.DBNull.Value;
                    row["USUARIO"] = GLOBAL.gUsuario.Login;
                    row["CONT_ENC"] = 1;
                    row["Descripcion"] = item.descripcion;
                    row["noIdentificacion"] = item.noIdentificacion;
                    row["unidad"] = item.unidad;
                    // The product and unit keys and the per-line tax columns are always DBNull,
                    // because this model's concepto carries none of them.
                    row["ClaveProducto"] = System.DBNull.Value;
                    row["ClaveProdServ"] = System.DBNull.Value;
                    row["ClaveUnidad"] = System.DBNull.Value;
                    row["TrasladoImpuesto"] = System.DBNull.Value;
                    row["TrasladoTipoFactor"] = System.DBNull.Value;
                    row["RetencionImpuesto"] = System.DBNull.Value;
                    row["RetencionTipoFactor"] = System.DBNull.Value;
                    // Quantity, amount and unit value are copied as the model holds them, with no
                    // conversion.
                    row["Cantidad"] = item.cantidad;
                    row["Importe"] = item.importe;
                    row["valorUnitario"] = item.valorUnitario;
                    row["DescuentoConcepto"] = System.DBNull.Value;
                    row["TrasladoBase"] = System.DBNull.Value;
                    row["TrasladoTasaoCuota"] = System.DBNull.Value;
                    row["TrasladoImporte"] = System.DBNull.Value;
                    row["IvaTraslado"] = System.DBNull.Value;
                    row["IEPSTraslado"] = System.DBNull.Value;
                    row["RetencionBase"] = System.DBNull.Value;
                    row["RetencionTasaoCuota"] = System.DBNull.Value;
                    row["RetencionImporte"] = System.DBNull.Value;
                    row["ObjetoImp"] = System.DBNull.Value;
                    row["ClaveGuidDet"] = newGuid.ToString();

                    // Lines are added one by one, so if a later concepto fails, the earlier lines
                    // stay in the table.
                    row.Table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one ImpuestosTraslados row for each transferred tax, linked through IdComprobante
        /// to IdMaestra, which is the gMaestra number and not the header number.
        /// </summary>
        private void Load_ImpuestosTraslados_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                foreach (ComprobanteImpuestosTraslado item in Comprobante32.Impuestos.Traslados)
                {
                    // The count is read again on each pass, so consecutive taxes get consecutive
                    // numbers: with 5 existing rows, two taxes get 6 and 7.
                    int num_doc = data.Tables["ImpuestosTraslados"].Rows.Count;

                    DataRow row = data.Tables["ImpuestosTraslados"].NewRow();
                    // CVE_ENC and NUM_DOC get the same number.
                    row["CVE_ENC"] = num_doc + 1;
                    row["CVE_BLOQ"] = System.DBNull.Value;
                    row["NUM_DOC"] = num_doc + 1;
                    row["FHA_ALTA"] = DateTime.Now;
                    row["FHA_CAMBIO"] = System.DBNull.Value;
                    row["USUARIO"] = GLOBAL.gUsuario.Login;
                    row["ULTIMOUSR"] = System.DBNull.Value;
                    row["ACTUALIZADO"] = System.DBNull.Value;
                    row["NUMDOCPADRE"] = 0;
                    row["BLQPADRE"] = 0;
                    row["CONT_ENC"] = 1;
                    row["impuesto"] = item.impuesto;
                    // There is no factor type or base in this model, so both columns are set to
                    // DBNull.
                    row["tipoFactor"] = System.DBNull.Value;
                    row["IdComprobante"] = IdMaestra;
                    row["tasa"] = item.tasa;
                    row["importe"] = item.importe;
                    
                    row["Base"] = System.DBNull.Value;
                    row.Table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one ImpuestosRetenciones row for each withholding, numbered and linked the same way
        /// as the transfers, with only the tax and the amount taken from the model.
        /// </summary>
        private void Load_ImpuestosRetenciones_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                foreach (ComprobanteImpuestosRetencion item in Comprobante32.Impuestos.Retenciones)
                {
                    int num_doc = data.Tables["ImpuestosRetenciones"].Rows.Count;

                    DataRow row = data.Tables["ImpuestosRetenciones"].NewRow();
                    // As with transfers, CVE_ENC and NUM_DOC both take the count plus one.
                    row["CVE_ENC"] = num_doc + 1;
                    row["CVE_BLOQ"] = System.DBNull.Value;
                    row["NUM_DOC"] = num_doc + 1;
                    row["FHA_ALTA"] = DateTime.Now;
                    row["FHA_CAMBIO"] = System.DBNull.Value;
                    row["USUARIO"] = GLOBAL.gUsuario.Login;
                    row["ULTIMOUSR"] = System.DBNull.Value;
                    row["ACTUALIZADO"] = System.DBNull.Value;
                    row["NUMDOCPADRE"] = 0;
                    row["BLQPADRE"] = 0;
                    row["CONT_ENC"] = 1;
                    row["impuesto"] = item.impuesto;
                    row["IdComprobante"] = IdMaestra;
                    row["importe"] = item.importe;
                    row.Table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Loads the transferred taxes, then the withholdings, both linked to the same gMaestra
        /// row.
        /// </summary>
        private void LoadImpuestos32(Comprobante cfdi32, int IdMaestra)
        {
            try
            {
                // If the transfers fail, the withholdings are not loaded at all, while the
                // transfer rows already added stay in the table.
                Load_ImpuestosTraslados_32(cfdi32, IdMaestra);
                Load_ImpuestosRetenciones_32(cfdi32, IdMaestra);
            }
            catch (Exception ex)
            {
                // Adds the method name in front of the message, which the inner loaders have
                // already rewrapped once.
                throw new Exception("LoadImpuestos32: " + ex.Message);
            }
        }

        
    }
}
