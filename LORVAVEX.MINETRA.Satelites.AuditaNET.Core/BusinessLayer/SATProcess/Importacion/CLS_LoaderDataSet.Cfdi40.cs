/*
 * Copies one CFDI 4.0 invoice, as a typed Comprobante plus a DataSet parsed from the same XML,
 * into tables of the shared DataSet `data`. Load_gMaestra_40 adds the summary row and returns its
 * number. Load_gComprobanteEnc_40 adds the header row and reads Iva back from gMaestra by that
 * number. Load_gComprobanteDet_40 adds one detail row per concept and passes each concept's taxes
 * on through a per-row GUID, and CargarComplementosComercioExterior40 parses the cce11
 * foreign-trade complement into three linked tables. Each row's number is its table's row count
 * plus one, so the tables must only be appended to, and the master row must exist before the
 * header is loaded.
 */
using CFDlibSerializer.Entities.Cfd40;
using LORVAVEX.PROCNASA;
using System;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Scans the complement's raw XML elements and, for each one named exactly
        /// "cce11:ComercioExterior", adds one ComercioExterior row linked to IdMaestra. It then
        /// adds one ComercioExteriorMercancia row per cce11:Mercancia and one
        /// MercanciaDescripcionEspecifica row per DescripcionesEspecificas child of a Mercancia.
        /// Each child row stores its parent's row number in OperacionId. A null Complemento throws
        /// inside the try and is rethrown by the catch.
        /// </summary>
        private void CargarComplementosComercioExterior40(Comprobante Comprobante40, int IdMaestra)
        {
            try
            {
                // Any is read as an array of XmlElement; when it is null or empty no rows are
                // added and the method simply returns.
                if (Comprobante40.Complemento.Any != null)
                {
                    if (Comprobante40.Complemento.Any.Length > 0)
                    {
                        foreach (XmlElement element in Comprobante40.Complemento.Any)
                        {
                            // The comparison is exact and case-sensitive and includes the "cce11"
                            // prefix, so other complements in the same array are skipped, and so
                            // is this complement written with a different prefix.
                            if (element.Name == "cce11:ComercioExterior")
                            {
                                // The number is taken before the row is appended, so it becomes
                                // the row's 1-based position once Rows.Add runs further down.
                                // Example: with 3 rows already in ComercioExterior this is 4, and
                                // every Mercancia of this complement stores 4 as its OperacionId.
                                Int32 NumRowComercioExterior = data.Tables["ComercioExterior"].Rows.Count + 1;

                                DataRow drcomercioexterior = data.Tables["ComercioExterior"].NewRow();
                                // The block from CVE_BLOQ to CONT_ENC is repeated on every row
                                // built in this file: no block key, creation time now, the
                                // logged-in user as USUARIO, no change data, parent 0 and CONT_ENC
                                // 1.
                                drcomercioexterior["CVE_BLOQ"] = DBNull.Value;
                                drcomercioexterior["NUM_DOC"] = NumRowComercioExterior;
                                drcomercioexterior["FHA_ALTA"] = DateTime.Now;
                                drcomercioexterior["FHA_CAMBIO"] = DBNull.Value;
                                drcomercioexterior["USUARIO"] = GLOBAL.gUsuario.Login;
                                drcomercioexterior["ULTIMOUSR"] = DBNull.Value;
                                drcomercioexterior["ACTUALIZADO"] = DBNull.Value;
                                drcomercioexterior["NUMDOCPADRE"] = 0;
                                drcomercioexterior["BLQPADRE"] = 0;
                                drcomercioexterior["CONT_ENC"] = 1;

                                // Here OperacionId points to the gMaestra row numbered IdMaestra;
                                // in the child tables below the same column name points to a
                                // different parent.
                                drcomercioexterior["OperacionId"] = IdMaestra;


                                // Attribute names are lower-cased before matching, so any casing
                                // in the XML works, and attributes not listed are ignored.
                                // Convert.ToInt32 and Convert.ToDecimal use the current culture,
                                // and a value that does not parse throws FormatException. The
                                // complement row is then never appended, because Rows.Add only
                                // runs after all header sections.
                                foreach (XmlAttribute atbComercioExterior in element.Attributes)
                                {
                                    switch (atbComercioExterior.Name.ToLower())
                                    {
                                        case "certificadoorigen":
                                            drcomercioexterior["CertificadoOrigen"] = Convert.ToInt32(atbComercioExterior.Value);
                                            break;
                                        case "clavedepedimento":
                                            drcomercioexterior["ClaveDePedimento"] = atbComercioExterior.Value;
                                            break;
                                        case "incoterm":
                                            // Incoterm is the only attribute that is trimmed
                                            // before storing.
                                            drcomercioexterior["Incoterm"] = atbComercioExterior.Value.Trim();
                                            break;
                                        case "motivotraslado":
                                            drcomercioexterior["MotivoTraslado"] = atbComercioExterior.Value;
                                            break;
                                        case "numcertificadoorigen":
                                            drcomercioexterior["NumCertificadoOrigen"] = atbComercioExterior.Value;
                                            break;
                                        case "numeroexportadorconfiable":
                                            drcomercioexterior["NumeroExportadorConfiable"] = atbComercioExterior.Value;
                                            break;
                                        case "subdivision":
                                            drcomercioexterior["Subdivision"] = Convert.ToInt32(atbComercioExterior.Value);
                                            break;
                                        case "tipocambiousd":
                                            drcomercioexterior["TipoCambioUSD"] = Convert.ToDecimal(atbComercioExterior.Value);
                                            break;
                                        case "tipooperacion":
                                            drcomercioexterior["TipoOperacion"] = atbComercioExterior.Value;
                                            break;
                                        case "totalusd":
                                            drcomercioexterior["TotalUSD"] = Convert.ToDecimal(atbComercioExterior.Value);
                                            break;
                                        case "version":
                                            drcomercioexterior["Version"] = atbComercioExterior.Value;
                                            break;
                                        case "observaciones":
                                            drcomercioexterior["Observaciones"] = atbComercioExterior.Value;
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                //Emisor
                                foreach (XmlNode nodeEmisor in element.GetElementsByTagName("cce11:Emisor"))
                                {

                                    // GetElementsByTagName searches every descendant by qualified
                                    // name. If more than one Emisor is found, later ones overwrite
                                    // the same columns. Of the Emisor attributes, only curp is
                                    // kept.
                                    foreach (XmlAttribute atbEmisor in nodeEmisor.Attributes)
                                    {
                                        switch (atbEmisor.Name.ToLower())
                                        {
                                            case "curp":
                                                drcomercioexterior["EmisorCurp"] = atbEmisor.Value;
                                                break;
                                        }
                                    }

                                    // Unlike the Emisor search above, Domicilio is looked for only
                                    // among the Emisor's direct children. Its attributes fill the
                                    // Emisor* address columns, and any attribute that is absent
                                    // leaves its column at the table default.
                                    foreach (XmlNode nodeEmisorList in nodeEmisor.ChildNodes)
                                    {
                                        if (nodeEmisorList.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute atbDomicilioEmisor in nodeEmisorList.Attributes)
                                            {
                                                switch (atbDomicilioEmisor.Name.ToLower())
                                                {
                                                    case "calle":
                                                        drcomercioexterior["EmisorCalle"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        drcomercioexterior["EmisorNumeroExterior"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "numerointerior":
                                                        drcomercioexterior["EmisorNumeroInterior"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "colonia":
                                                        drcomercioexterior["EmisorColonia"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "localidad":
                                                        drcomercioexterior["EmisorLocalidad"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "referencia":
                                                        drcomercioexterior["EmisorReferencia"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "municipio":
                                                        drcomercioexterior["EmisorMunicipio"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "estado":
                                                        drcomercioexterior["EmisorEstado"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "pais":
                                                        drcomercioexterior["EmisorPais"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "codigopostal":
                                                        drcomercioexterior["EmisorCodigoPostal"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }

                                    }

                                }

                                //Propietario
                                foreach (XmlNode nodePropietario in element.GetElementsByTagName("cce11:Propietario"))
                                {
                                    // Only NumRegIdTrib and ResidenciaFiscal are taken. Every
                                    // Propietario found writes the same two columns, so with
                                    // several owners only the last one's values remain.
                                    foreach (XmlAttribute atbPropietario in nodePropietario.Attributes)
                                    {
                                        switch (atbPropietario.Name.ToLower())
                                        {
                                            case "numregidtrib":
                                                drcomercioexterior["PropietarioNumRegIdTrib"] = atbPropietario.Value;
                                                break;
                                            case "residenciafiscal":
                                                drcomercioexterior["PropietarioResidenciaFiscal"] = atbPropietario.Value;
                                                break;
                                        }
                                    }
                                }

                                //Receptor
                                foreach (XmlNode nodeEmisor in element.GetElementsByTagName("cce11:Receptor"))
                                {

                                    // The loop variables keep the Emisor names, but the values go
                                    // into Receptor columns; of the Receptor attributes, only curp
                                    // and numregidtrib are read.
                                    foreach (XmlAttribute atbEmisor in nodeEmisor.Attributes)
                                    {
                                        switch (atbEmisor.Name.ToLower())
                                        {
                                            case "curp":
                                                drcomercioexterior["ReceptorCurp"] = atbEmisor.Value;
                                                break;
                                            case "numregidtrib":
                                                drcomercioexterior["ReceptorNumRegIdTrib"] = atbEmisor.Value;
                                                break;
                                        }
                                    }

                                    // The Receptor address is read from direct Domicilio children
                                    // into the Receptor* columns, the same way as for the Emisor.
                                    foreach (XmlNode nodeEmisorList in nodeEmisor.ChildNodes)
                                    {
                                        if (nodeEmisorList.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute atbDomicilioEmisor in nodeEmisorList.Attributes)
                                            {
                                                switch (atbDomicilioEmisor.Name.ToLower())
                                                {
                                                    case "calle":
                                                        drcomercioexterior["ReceptorCalle"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        drcomercioexterior["ReceptorNumeroExterior"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "numerointerior":
                                                        drcomercioexterior["ReceptorNumeroInterior"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "colonia":
                                                        drcomercioexterior["ReceptorColonia"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "localidad":
                                                        drcomercioexterior["ReceptorLocalidad"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "referencia":
                                                        drcomercioexterior["ReceptorReferencia"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "municipio":
                                                        drcomercioexterior["ReceptorMunicipio"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "estado":
                                                        drcomercioexterior["ReceptorEstado"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "pais":
                                                        drcomercioexterior["ReceptorPais"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    case "codigopostal":
                                                        drcomercioexterior["ReceptorCodigoPostal"] = atbDomicilioEmisor.Value;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }

                                    }

                                }

                                //Destinatario
                                foreach (XmlNode nodeDestinatario in element.GetElementsByTagName("cce11:Destinatario"))
                                {

                                    // Destinatario contributes curp, numregidtrib, rfc and nombre.
                                    // As with the other sections, a second Destinatario overwrites
                                    // the first in the single complement row.
                                    foreach (XmlAttribute atbDestinatario in nodeDestinatario.Attributes)
                                    {
                                        switch (atbDestinatario.Name.ToLower())
                                        {
                                            case "curp":
                                                drcomercioexterior["DestinatarioCurp"] = atbDestinatario.Value;
                                                break;
                                            case "numregidtrib":
                                                drcomercioexterior["DestinatarioNumRegIdTrib"] = atbDestinatario.Value;
                                                break;
                                            case "rfc":
                                                drcomercioexterior["DestinatarioRfc"] = atbDestinatario.Value;
                                                break;
                                            case "nombre":
                                                drcomercioexterior["DestinatarioNombre"] = atbDestinatario.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    // Only direct Domicilio children of the Destinatario are read,
                                    // into the Destinatario* address columns.
                                    foreach (XmlNode nodeDestintarioList in nodeDestinatario.ChildNodes)
                                    {
                                        if (nodeDestintarioList.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute atbDomicilioDestinatario in nodeDestintarioList.Attributes)
                                            {
                                                switch (atbDomicilioDestinatario.Name.ToLower())
                                                {
                                                    case "calle":
                                                        drcomercioexterior["DestinatarioCalle"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        drcomercioexterior["DestinatarioNumeroExterior"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "numerointerior":
                                                        drcomercioexterior["DestinatarioNumeroInterior"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "colonia":
                                                        drcomercioexterior["DestinatarioColonia"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "localidad":
                                                        drcomercioexterior["DestinatarioLocalidad"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "referencia":
                                                        drcomercioexterior["DestinatarioReferencia"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "municipio":
                                                        drcomercioexterior["DestinatarioMunicipio"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "estado":
                                                        drcomercioexterior["DestinatarioEstado"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "pais":
                                                        drcomercioexterior["DestinatarioPais"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    case "codigopostal":
                                                        drcomercioexterior["DestinatarioCodigoPostal"] = atbDomicilioDestinatario.Value;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }

                                    }

                                }

                                // The complement row is appended after all its single-valued
                                // sections and before any Mercancia is read, so its position now
                                // equals the NumRowComercioExterior that the Mercancia rows
                                // reference.
                                drcomercioexterior.Table.Rows.Add(drcomercioexterior);

                                //Mercancias

                                foreach (XmlNode nodeMercancias in element.GetElementsByTagName("cce11:Mercancia"))
                                {
                                    // This number becomes the Mercancia's NUM_DOC and the
                                    // OperacionId of its description rows. The Mercancia row
                                    // itself is only appended after its descriptions. Between here
                                    // and that append only MercanciaDescripcionEspecifica grows,
                                    // so the number still matches its final position.
                                    Int32 NumRowMercanciasComercioExterior = data.Tables["ComercioExteriorMercancia"].Rows.Count + 1;

                                    DataRow drcomercioexteriorMercancia = data.Tables["ComercioExteriorMercancia"].NewRow();
                                    drcomercioexteriorMercancia["CVE_BLOQ"] = DBNull.Value;
                                    drcomercioexteriorMercancia["NUM_DOC"] = NumRowMercanciasComercioExterior;
                                    drcomercioexteriorMercancia["FHA_ALTA"] = DateTime.Now;
                                    drcomercioexteriorMercancia["FHA_CAMBIO"] = DBNull.Value;
                                    drcomercioexteriorMercancia["USUARIO"] = GLOBAL.gUsuario.Login;
                                    drcomercioexteriorMercancia["ULTIMOUSR"] = DBNull.Value;
                                    drcomercioexteriorMercancia["ACTUALIZADO"] = DBNull.Value;
                                    drcomercioexteriorMercancia["NUMDOCPADRE"] = 0;
                                    drcomercioexteriorMercancia["BLQPADRE"] = 0;
                                    drcomercioexteriorMercancia["CONT_ENC"] = 1;
                                    // Links the goods row to its ComercioExterior row by that
                                    // row's number, not to gMaestra.
                                    drcomercioexteriorMercancia["OperacionId"] = NumRowComercioExterior;

                                    // CantidadAduana, ValorUnitarioAduana and ValorDolares are
                                    // parsed as decimals, and a malformed value throws and is
                                    // rethrown by the catch. By then the complement row and any
                                    // earlier Mercancia rows are already in their tables.
                                    foreach (XmlAttribute atbMercancias in nodeMercancias.Attributes)
                                    {

                                        switch (atbMercancias.Name.ToLower())
                                        {
                                            case "noidentificacion":
                                                drcomercioexteriorMercancia["NoIdentificacion"] = atbMercancias.Value;
                                                break;
                                            case "fraccionarancelaria":
                                                drcomercioexteriorMercancia["FraccionArancelaria"] = atbMercancias.Value;
                                                break;
                                            case "cantidadaduana":
                                                drcomercioexteriorMercancia["CantidadAduana"] = Convert.ToDecimal(atbMercancias.Value);
                                                break;
                                            case "unidadaduana":
                                                drcomercioexteriorMercancia["UnidadAduana"] = atbMercancias.Value;
                                                break;
                                            case "valorunitarioaduana":
                                                drcomercioexteriorMercancia["ValorUnitarioAduana"] = Convert.ToDecimal(atbMercancias.Value);
                                                break;
                                            case "valordolares":
                                                drcomercioexteriorMercancia["ValorDolares"] = Convert.ToDecimal(atbMercancias.Value);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    // Each direct child named cce11:DescripcionesEspecificas
                                    // becomes its own row, and every other child is skipped.
                                    // Example: a Mercancia with two DescripcionesEspecificas
                                    // yields two rows that share the same OperacionId.
                                    foreach (XmlNode nodeMercanciasList in nodeMercancias.ChildNodes)
                                    {
                                        if (nodeMercanciasList.Name == "cce11:DescripcionesEspecificas")
                                        {
                                            // NewRow does not change Rows.Count, so reading the
                                            // count after creating the row still gives the next
                                            // free number.
                                            DataRow dr = data.Tables["MercanciaDescripcionEspecifica"].NewRow();
                                            Int32 NumRowDescEspMercanciasComercioExterior = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;

                                            dr["CVE_BLOQ"] = DBNull.Value;
                                            dr["NUM_DOC"] = NumRowDescEspMercanciasComercioExterior;
                                            dr["FHA_ALTA"] = DateTime.Now;
                                            dr["FHA_CAMBIO"] = DBNull.Value;
                                            dr["USUARIO"] = GLOBAL.gUsuario.Login;
                                            dr["ULTIMOUSR"] = DBNull.Value;
                                            dr["ACTUALIZADO"] = DBNull.Value;
                                            dr["NUMDOCPADRE"] = 0;
                                            dr["BLQPADRE"] = 0;
                                            dr["CONT_ENC"] = 1;

                                            // Points the description row at the Mercancia number
                                            // computed before this loop.
                                            dr["OperacionId"] = NumRowMercanciasComercioExterior;


                                            foreach (XmlAttribute atbMercancias in nodeMercanciasList.Attributes)
                                            {

                                                switch (atbMercancias.Name.ToLower())
                                                {
                                                    case "marca":
                                                        dr["Marca"] = atbMercancias.Value;
                                                        break;
                                                    case "modelo":
                                                        dr["Modelo"] = atbMercancias.Value;
                                                        break;
                                                    case "submodelo":
                                                        dr["SubModelo"] = atbMercancias.Value;
                                                        break;
                                                    case "numeroserie":
                                                        dr["NumeroSerie"] = atbMercancias.Value;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            // The row is appended at once, so the next description
                                            // of the same or a later Mercancia gets the next
                                            // number.
                                            dr.Table.Rows.Add(dr);
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }

                                    // The goods row is appended only after its descriptions, using
                                    // the number reserved when the row was created.
                                    drcomercioexteriorMercancia.Table.Rows.Add(drcomercioexteriorMercancia);

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // Any failure is rethrown as a plain Exception carrying only the message. The
                // original exception type, inner exception and stack trace are not passed on, and
                // rows appended before the failure stay in the tables.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the one gMaestra summary row for the invoice and returns its number, which is
        /// also its NUM_DOC and its 1-based position in gMaestra. dataSetXml must hold at least one
        /// row in both TimbreFiscalDigital and Comprobante, because row 0 of each is read without a
        /// check.
        /// </summary>
        private int Load_gMaestra_40(Comprobante Comprobante40, DataSet dataSetXml, string xmlcadena)
        {

            try
            {
                // Taken before the row is appended, so it equals the row's position.
                // Load_gComprobanteEnc_40 relies on this when it indexes gMaestra with IdMaestra -
                // 1.
                Int32 numrow = data.Tables["gMaestra"].Rows.Count + 1;
                DataRow dr = data.Tables["gMaestra"].NewRow();

                dr["CVE_BLOQ"] = DBNull.Value;
                dr["NUM_DOC"] = numrow;
                dr["FHA_ALTA"] = DateTime.Now;
                dr["FHA_CAMBIO"] = DBNull.Value;
                dr["USUARIO"] = GLOBAL.gUsuario.Login;
                dr["ULTIMOUSR"] = DBNull.Value;
                dr["ACTUALIZADO"] = DBNull.Value;
                dr["NUMDOCPADRE"] = 0;
                dr["BLQPADRE"] = 0;
                dr["CONT_ENC"] = 1;
                dr["Serie"] = Comprobante40.Serie;
                dr["Version"] = Comprobante40.Version;
                // The enum value of TipoDeComprobante is passed as text to GetTipoComprobante, and
                // the result is stored. It is read back at 501 to compute AgrupacionId.
                dr["TipoComprobante"] = GetTipoComprobante(Comprobante40.TipoDeComprobante.ToString());
                dr["Folio"] = Comprobante40.Folio;
                dr["Xml"] = XmlContent;

                // The "%K" format prints the parsed value's offset information; it is empty only
                // when the text had no zone. With a zone, the date is reparsed as a DateTimeOffset
                // and stored in UTC: "10:00:00-06:00" is stored as 16:00. Without a zone, the
                // parsed value is stored unchanged.
                if (!String.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                    dr["FechaTimbrado"] = DateTimeOffset.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                else
                    dr["FechaTimbrado"] = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());

                // The issue date "fecha" follows the same rule: text with an offset is converted
                // to UTC, and text without one is kept as written.
                if (!String.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                    dr["FechaFacturacion"] = DateTimeOffset.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                else
                    dr["FechaFacturacion"] = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());

                dr["RFCEmisor"] = Comprobante40.Emisor.Rfc;
                dr["RFCReceptor"] = Comprobante40.Receptor.Rfc;
                // Subtotal, Total and Descuento are stored as doubles. Descuento is overwritten
                // later with the sum of the concept discounts.
                dr["Subtotal"] = Convert.ToDouble(Comprobante40.SubTotal);
                dr["Total"] = Convert.ToDouble(Comprobante40.Total);
                dr["Descuento"] = Convert.ToDouble(Comprobante40.Descuento);
                // UUID is taken from the first TimbreFiscalDigital row of dataSetXml, not from the
                // typed object.
                dr["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                // IVA adds up the Importe of each header-level traslado whose Impuesto prints as
                // "002". Example: two such traslados of 16.00 and 8.00 give 24.0. When Impuestos
                // is null it stays 0.
                Double IVA = 0;

                if (Comprobante40.Impuestos != null)
                {
                    if (Comprobante40.Impuestos.Traslados.Count > 0)
                    {
                        foreach (ComprobanteImpuestosTraslado item in Comprobante40.Impuestos.Traslados)
                        {
                            if (item.Impuesto.ToString() == "002")
                                IVA += Convert.ToDouble(item.Importe);
                        }
                    }
                }

                dr["Iva"] = IVA;

                // Picks the date used for Anio and Mes. It uses FechaTimbrado when
                // LoaderSettings.TipoFecha is exactly "Fecha de Timbrado" or is null or empty, and
                // FechaFacturacion for any other setting.
                var fechaFiltro = "Fecha de Timbrado".Equals(LoaderSettings.TipoFecha) ? Convert.ToDateTime(dr["FechaTimbrado"]) : (string.IsNullOrEmpty(LoaderSettings.TipoFecha) ? Convert.ToDateTime(dr["FechaTimbrado"]) : Convert.ToDateTime(dr["FechaFacturacion"]));

                dr["RazonSocialEmisor"] = Comprobante40.Emisor.Nombre;
                dr["RazonSocialReceptor"] = Comprobante40.Receptor.Nombre;
                // Year and month name come from the date chosen above, so the same invoice can be
                // filed under a different month depending on the setting.
                dr["Anio"] = fechaFiltro.Year;
                dr["Mes"] = GetMonthName(fechaFiltro);
                // Moneda, FormaDePago, MetodoDePago and LugarExpedicion store an empty string, not
                // DBNull, when the source is null or empty.
                dr["Moneda"] = !String.IsNullOrEmpty(Comprobante40.Moneda) ? Comprobante40.Moneda : "";
                // TipoCambio is written only when its text is non-empty and parses as a double;
                // otherwise the column keeps its default.
                if (!String.IsNullOrEmpty(Comprobante40.TipoCambio.ToString()))
                {
                    double result;

                    if (double.TryParse(Comprobante40.TipoCambio.ToString(), out result))
                    {
                        dr["TipoCambio"] = Convert.ToDouble(Comprobante40.TipoCambio);
                    }
                }

                dr["FormaDePago"] = !String.IsNullOrEmpty(Comprobante40.FormaPago) ? Comprobante40.FormaPago : "";
                dr["MetodoDePago"] = !String.IsNullOrEmpty(Comprobante40.MetodoPago) ? Comprobante40.MetodoPago : "";
                dr["LugarExpedicion"] = !String.IsNullOrEmpty(Comprobante40.LugarExpedicion) ? Comprobante40.LugarExpedicion : "";

                // GetOrigen_40 works out the origin from the typed invoice and the parsed DataSet;
                // the value it returns is stored on the row.
                dr["Origen"] = GetOrigen_40(Comprobante40, dataSetXml);

                // Origen and TipoComprobante are read back from the row as strings to look up
                // AgrupacionId, so this must come after both columns are set.
                string Origen = dr["Origen"].ToString();
                string Tipo = dr["TipoComprobante"].ToString();

                dr["AgrupacionId"] = GetAgrupacionId(Origen, Tipo);
                // A new row starts valid, with Estatus "0" and Cancelado 0.
                dr["IsValid"] = true;

                // Sums the per-concept discounts. Example: concepts with Descuento 10 and 5.5 give
                // 15.5, and concepts with 0 add nothing.
                Double Descuento = 0;
                for (int i = 0; i < Comprobante40.Conceptos.Count; i++)
                {
                    Descuento += Comprobante40.Conceptos[i].Descuento != 0 ? Convert.ToDouble(Comprobante40.Conceptos[i].Descuento) : 0;
                }


                // Replaces the header Descuento written at 458 with the concept sum, so gMaestra
                // holds the sum while gComprobanteENC keeps the header value.
                dr["Descuento"] = Descuento;
                dr["Estatus"] = "0";
                dr["Cancelado"] = 0; //inicialmente cancelado false
                // The row is appended last, so an exception earlier in the method leaves gMaestra
                // unchanged.
                dr.Table.Rows.Add(dr);

                return numrow;
            }
            catch (Exception ex)
            {
                // Rethrows only the message, as in the other loaders, without the original type or
                // stack trace.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds the gComprobanteENC header row for the invoice and returns its number, which
        /// Load_gComprobanteDet_40 takes as IdComprobante. IdMaestra must be the number
        /// Load_gMaestra_40 returned, because the Iva is copied from gMaestra at position IdMaestra
        /// - 1.
        /// </summary>
        private int Load_gComprobanteEnc_40(Comprobante Comprobante40, DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // Numbered the same way as the other tables: the current row count plus one, taken
                // before the append.
                Int32 NumComprobante = data.Tables["gComprobanteENC"].Rows.Count + 1;

                DataRow Row_Comp = data.Tables["gComprobanteENC"].NewRow();

                Row_Comp["CVE_BLOQ"] = DBNull.Value;
                Row_Comp["NUM_DOC"] = NumComprobante;
                Row_Comp["FHA_ALTA"] = DateTime.Now;
                Row_Comp["FHA_CAMBIO"] = DBNull.Value;
                Row_Comp["USUARIO"] = GLOBAL.gUsuario.Login;
                Row_Comp["ULTIMOUSR"] = DBNull.Value;
                Row_Comp["ACTUALIZADO"] = DBNull.Value;
                Row_Comp["NUMDOCPADRE"] = 0;
                Row_Comp["BLQPADRE"] = 0;
                Row_Comp["CONT_ENC"] = 1;

                Row_Comp["CondicionesDePago"] = Comprobante40.CondicionesDePago;
                // Unlike gMaestra, the header keeps the invoice-level Descuento as given, not the
                // sum of concept discounts.
                Row_Comp["Descuento"] = Comprobante40.Descuento;

                // The emisor and receptor address columns are set to DBNull here; only name and
                // RFC are taken from Emisor and Receptor.
                Row_Comp["EmisorCalle"] = DBNull.Value;
                Row_Comp["EmisorCodigoPostal"] = DBNull.Value;
                Row_Comp["EmisorColonia"] = DBNull.Value;
                Row_Comp["EmisorEstado"] = DBNull.Value;
                Row_Comp["EmisorMunicipio"] = DBNull.Value;
                Row_Comp["EmisorNoExterior"] = DBNull.Value;
                Row_Comp["EmisorPais"] = DBNull.Value;
                Row_Comp["EmisorRazonSocial"] = Comprobante40.Emisor.Nombre;
                Row_Comp["EmisorRFC"] = Comprobante40.Emisor.Rfc;

                Row_Comp["FormaDePago"] = Comprobante40.FormaPago;
                Row_Comp["NoCertificado"] = Comprobante40.NoCertificado;

                Row_Comp["ReceptorCalle"] = DBNull.Value;
                Row_Comp["ReceptorCodigoPostal"] = DBNull.Value;
                Row_Comp["ReceptorColonia"] = DBNull.Value;
                Row_Comp["ReceptorEstado"] = DBNull.Value;
                Row_Comp["ReceptorMunicipio"] = DBNull.Value;
                Row_Comp["ReceptorNoExterior"] = DBNull.Value;
                Row_Comp["ReceptorPais"] = DBNull.Value;
                Row_Comp["ReceptorRazonSocial"] = Comprobante40.Receptor.Nombre;
                Row_Comp["ReceptorRFC"] = Comprobante40.Receptor.Rfc;
                Row_Comp["Serie"] = Comprobante40.Serie;
                Row_Comp["Folio"] = Comprobante40.Folio;
                Row_Comp["Confirmacion"] = Comprobante40.Confirmacion;

                // Only the first CfdiRelacionados group is recorded, with its relation type and
                // the UUID of its first related CFDI. An empty inner list throws, and the catch
                // rethrows the error.
                if (Comprobante40.CfdiRelacionados != null && Comprobante40.CfdiRelacionados.Count > 0)
                {
                    Row_Comp["TipoRelacion"] = Comprobante40.CfdiRelacionados.Count > 0 ? Comprobante40.CfdiRelacionados.ElementAt(0).TipoRelacion.ToString() : string.Empty;
                    Row_Comp["CfdiRelacionadoUUID"] = Comprobante40.CfdiRelacionados.ElementAt(0).CfdiRelacionado[0].UUID;
                }


                //new
                Row_Comp["ReceptorResidenciafiscal"] = Comprobante40.Receptor.ResidenciaFiscal;
                // Receptor data taken from the typed object: residence, foreign tax id and CFDI
                // use.
                Row_Comp["ReceptorNumRegIdTrib"] = Comprobante40.Receptor.NumRegIdTrib;
                Row_Comp["ReceptorUsoCFDI"] = Comprobante40.Receptor.UsoCFDI;

                // Unlike gMaestra, the stamp date is stored here as the raw text from dataSetXml,
                // with no UTC conversion.
                Row_Comp["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                Row_Comp["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                Row_Comp["IdgMaestra"] = IdMaestra;
                // Copies the IVA total already worked out for the master row, read by position.
                // This finds the right row only while gMaestra rows are appended in order and
                // never removed.
                Row_Comp["Iva"] = Convert.ToDouble(data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                Row_Comp["Subtotal"] = Comprobante40.SubTotal;
                Row_Comp["Total"] = Comprobante40.Total;
                // SelloCFD and SelloSAT come from the stamp row, and SelloSAT goes into the column
                // named Sello.
                Row_Comp["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                Row_Comp["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();

                // nuevos campos
                if (Comprobante40.InformacionGlobal != null)
                {
                    // Periodicidad, Meses and Anio are set only when InformacionGlobal is present;
                    // otherwise the columns keep their defaults.
                    Row_Comp["Periodicidad"] = Comprobante40.InformacionGlobal?.Periodicidad;
                    Row_Comp["Meses"] = Comprobante40.InformacionGlobal?.Meses;
                    Row_Comp["Anio"] = Comprobante40.InformacionGlobal?.Año;
                }

                // An absent FacAtrAdquirente is stored as an empty string, not DBNull.
                Row_Comp["EmisorFacAtrAdquirente"] = !string.IsNullOrEmpty(Comprobante40.Emisor.FacAtrAdquirente) ? Comprobante40.Emisor.FacAtrAdquirente : string.Empty;

                Row_Comp["Exportacion"] = Comprobante40.Exportacion;
                Row_Comp["DomicilioFiscalReceptor"] = Comprobante40.Receptor.DomicilioFiscalReceptor;
                // The enum's text has every "Item" removed before storing; for example, a member
                // named Item601 would be stored as "601".
                Row_Comp["RegimenFiscalReceptor"] = Comprobante40.Receptor.RegimenFiscalReceptor.ToString().Replace("Item", string.Empty);

                // Appended after all columns are set, and the returned number is the row's
                // position.
                Row_Comp.Table.Rows.Add(Row_Comp);
                return NumComprobante;
            }
            catch (Exception ex)
            {
                // Same rethrow as the other loaders: only the message is kept.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one gComprobanteDET row per concept, all sharing NUM_DOC = IdComprobante so they
        /// group under the header row. Each row gets its own idDet and a new GUID, which is passed
        /// to Load_ImpuestoProducto_40 for concepts that carry taxes.
        /// </summary>
        private void Load_gComprobanteDet_40(Comprobante Comprobante40, Int32 IdComprobante)
        {
            try
            {
                foreach (ComprobanteConcepto Concepto in Comprobante40.Conceptos)
                {
                    // This GUID is stored in ClaveGuidDet and passed to Load_ImpuestoProducto_40,
                    // so the tax rows can be matched back to this detail row.
                    Guid GUId_ComprobanteDet = Guid.NewGuid();

                    // idDet is the detail table's row count plus one, while NUM_DOC is the header
                    // number, so NUM_DOC repeats across the concepts of one invoice.
                    Int32 NumRow = data.Tables["gComprobanteDET"].Rows.Count + 1;

                    DataRow Row = data.Tables["gComprobanteDET"].NewRow();

                    Row["idDet"] = NumRow;
                    Row["CVE_BLOQ"] = DBNull.Value;
                    Row["NUM_DOC"] = IdComprobante;
                    Row["FHA_ALTA"] = DateTime.Now;
                    Row["FHA_CAMBIO"] = DBNull.Value;
                    Row["ACTUALIZADO"] = DBNull.Value;
                    Row["USUARIO"] = GLOBAL.gUsuario.Login;
                    Row["CONT_ENC"] = 1;

                    // ClaveProducto is always DBNull here; the product and unit codes go into
                    // ClaveProdServ and ClaveUnidad.
                    Row["Descripcion"] = Concepto.Descripcion;
                    Row["noIdentificacion"] = Concepto.NoIdentificacion;
                    Row["unidad"] = Concepto.Unidad;
                    Row["ClaveProducto"] = DBNull.Value;
                    Row["ClaveProdServ"] = Concepto.ClaveProdServ;
                    Row["ClaveUnidad"] = Concepto.ClaveUnidad;
                    Row["Cantidad"] = Concepto.Cantidad;
                    Row["Importe"] = Concepto.Importe;
                    Row["valorUnitario"] = Concepto.ValorUnitario;
                    Row["DescuentoConcepto"] = Concepto.Descuento;
                    Row["ClaveGuidDet"] = GUId_ComprobanteDet.ToString();

                    // The totals are reset for each concept, so IvaTraslado and IEPSTraslado hold
                    // that concept's amounts only.
                    Double TrasladoIVA = 0;
                    Double TrasladoIEPS = 0;

                    if (Concepto.Impuestos != null)
                    {
                        if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                        {
                            // Only the first traslado fills the Traslado* columns; any further
                            // traslados appear only in the IVA and IEPS sums below.
                            var objTraslados = Concepto.Impuestos.Traslados.ElementAt(0);
                            Row["TrasladoImpuesto"] = objTraslados.Impuesto;
                            Row["TrasladoTipoFactor"] = objTraslados.TipoFactor;
                            Row["TrasladoBase"] = objTraslados.Base;
                            Row["TrasladoTasaoCuota"] = objTraslados.TasaOCuota;
                            Row["TrasladoImporte"] = objTraslados.Importe;
                        }

                        if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                        {
                            // Likewise only the first retención fills the Retencion* columns.
                            var objRetenciones = Concepto.Impuestos.Retenciones.ElementAt(0);
                            Row["RetencionImpuesto"] = objRetenciones.Impuesto;
                            Row["RetencionTipoFactor"] = objRetenciones.TipoFactor;
                            Row["RetencionBase"] = objRetenciones.Base;
                            Row["RetencionTasaoCuota"] = objRetenciones.TasaOCuota;
                            Row["RetencionImporte"] = objRetenciones.Importe;
                        }

                        // Adds up the Importe of each traslado whose Impuesto prints as "002" into
                        // TrasladoIVA.
                        if (Concepto.Impuestos.Traslados != null)
                        {
                            foreach (var item in Concepto.Impuestos.Traslados)
                            {
                                if (item.Impuesto.ToString() == "002")
                                    TrasladoIVA += Convert.ToDouble(item.Importe);
                            }
                        }

                    }

                    Row["IvaTraslado"] = TrasladoIVA;

                    // Adds up traslados whose Impuesto prints as "003" into TrasladoIEPS. Example:
                    // traslados "002" of 16 and "003" of 8 give IvaTraslado 16 and IEPSTraslado 8,
                    // while the Traslado* columns show only the first entry.
                    if (Concepto.Impuestos != null && Concepto.Impuestos.Traslados != null)
                    {
                        foreach (var item in Concepto.Impuestos.Traslados)
                        {
                            if (item.Impuesto.ToString() == "003")
                                TrasladoIEPS += Convert.ToDouble(item.Importe);
                        }
                    }

                    Row["IEPSTraslado"] = TrasladoIEPS;


                    //New
                    Row["ObjetoImp"] = Concepto.ObjetoImp;

                    // Only the first customs entry's NumeroPedimento is kept.
                    if (Concepto.InformacionAduanera != null && Concepto.InformacionAduanera.Count > 0)
                    {
                        var objInformacionAduanera = Concepto.InformacionAduanera;
                        Row["NumeroPedimento"] = objInformacionAduanera[0].NumeroPedimento;
                    }

                    // The detail row is appended before its taxes are loaded, so it already exists
                    // when Load_ImpuestoProducto_40 runs.
                    Row.Table.Rows.Add(Row);

                    if (Concepto.Impuestos != null)
                    {
                        // Called only when the concept has an Impuestos node; concepts without
                        // taxes get no tax rows.
                        Load_ImpuestoProducto_40(Concepto, GUId_ComprobanteDet.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows only the message. Detail rows added for earlier concepts remain in the
                // table.
                throw new Exception(ex.Message);
            }

        }

    }
}
