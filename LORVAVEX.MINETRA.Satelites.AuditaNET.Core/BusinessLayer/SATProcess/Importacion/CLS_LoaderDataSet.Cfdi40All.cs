/*
 * Copies parts of parsed CFDI invoices into tables of the shared `data` DataSet: related-document
 * UUIDs, local-tax complements, and a full CFDI 4.0 load built from the other loaders of this
 * partial class. Every row gets the same bookkeeping columns. `CVE_ENC` and `NUM_DOC` are set to a
 * sequence equal to the table's row count plus one, so keys are 1-based row positions. Child rows
 * point to their parent through those keys. `Load_gMaestra_40All` runs the loaders in a fixed
 * order because later steps take keys returned by earlier ones. On failure it calls
 * `RemoveRowTablesBulk` with the keys and the step reached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using CFDlibSerializer.Entities.Cfd33;
using static LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Adds one `TipoRelacionCFDI` row for the comprobante's relation type, then one
        /// `UUIDRelacionadoCFDI` row for each related UUID. Each child row is linked to that header
        /// by its key.
        /// </summary>
        private void Load_CFDIRelacionados_33(Comprobante Comprobante, int IdMaestra)
        {
            try
            {
                // `IdMaestra` is used as a 1-based position in `gMaestra`, so `IdMaestra` 5 reads
                // the UUID of row index 4.
                string uuid = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                // When there is no `CfdiRelacionados` node or no `TipoRelacion`, no row is added
                // to either table.
                if (Comprobante.CfdiRelacionados != null)
                    if (Comprobante.CfdiRelacionados.TipoRelacion != null)
                    {
                        // The key is the header's future position: with 3 rows already present it
                        // is 4, and the new row lands at index 3.
                        int seqgCfdiAddendaEncab = data.Tables["TipoRelacionCFDI"].Rows.Count + 1;
                        DataRow row = data.Tables["TipoRelacionCFDI"].NewRow();
                        row["CVE_ENC"] = seqgCfdiAddendaEncab;
                        row["CVE_BLOQ"] = DBNull.Value;
                        row["NUM_DOC"] = seqgCfdiAddendaEncab;
                        // The audit columns are stamped with the current local time and the
                        // logged-in user's login, the same way as in every other row this class
                        // writes.
                        row["FHA_ALTA"] = DateTime.Now;
                        row["FHA_CAMBIO"] = DBNull.Value;
                        row["USUARIO"] = gUsuario.Login;
                        row["ULTIMOUSR"] = DBNull.Value;
                        row["ACTUALIZADO"] = DBNull.Value;
                        row["NUMDOCPADRE"] = 0;
                        row["BLQPADRE"] = 0;
                        row["CONT_ENC"] = 1;
                        //Valores
                        row["Tipo"] = Comprobante.CfdiRelacionados.TipoRelacion;
                        row["UUIDMaestra"] = uuid;
                        row["IdOperacion"] = IdMaestra;
                        row.Table.Rows.Add(row);
                        // Null entries in the collection are skipped, and only their siblings
                        // produce rows.
                        foreach (ComprobanteCfdiRelacionadosCfdiRelacionado relacion in Comprobante.CfdiRelacionados.CfdiRelacionado)
                        {
                            if (relacion != null)
                            {
                                char[] delimitadores = { ',' };
                                // Spaces are stripped before splitting, so one `UUID` attribute
                                // may carry several comma-separated values.
                                string pweUUID = relacion.UUID.Replace(" ", string.Empty);
                                // `RemoveEmptyEntries` drops blanks: "A, B,,C" becomes "A,B,,C"
                                // and then the three values A, B and C, giving three child rows.
                                string[] UUIDs = pweUUID.Split(delimitadores, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string UUID in UUIDs)
                                {
                                    // Each child key is computed fresh from the current row count,
                                    // so keys stay consecutive across all UUIDs of all relations.
                                    int seqgUuidrelacionadoCfdiEncab = data.Tables["UUIDRelacionadoCFDI"].Rows.Count + 1;
                                    DataRow row2 = data.Tables["UUIDRelacionadoCFDI"].NewRow();
                                    row2["CVE_ENC"] = seqgUuidrelacionadoCfdiEncab;
                                    row2["CVE_BLOQ"] = DBNull.Value;
                                    row2["NUM_DOC"] = seqgUuidrelacionadoCfdiEncab;
                                    row2["FHA_ALTA"] = DateTime.Now;
                                    row2["FHA_CAMBIO"] = DBNull.Value;
                                    row2["USUARIO"] = gUsuario.Login;
                                    row2["ULTIMOUSR"] = DBNull.Value;
                                    row2["ACTUALIZADO"] = DBNull.Value;
                                    row2["NUMDOCPADRE"] = 0;
                                    row2["BLQPADRE"] = 0;
                                    row2["CONT_ENC"] = 1;
                                    //Valores
                                    row2["IdTipo"] = seqgCfdiAddendaEncab;
                                    row2["TipoRelacion"] = data.Tables["TipoRelacionCFDI"].Rows[seqgCfdiAddendaEncab - 1]["Tipo"].ToString();
                                    row2["UUIDMaestra"] = uuid;
                                    row2["IdOperacion"] = IdMaestra;
                                    row2["UUIDRelacionado"] = UUID;
                                    row2.Table.Rows.Add(row2);
                                }
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                // A plain `Exception` carrying only the original message is rethrown to the
                // caller.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Finds the first `implocal:ImpuestosLocales` element among the complement elements. It
        /// writes one header row to `ImpuestosLocales` and a detail row for each `TrasladosLocales`
        /// or `RetencionesLocales` child. Each detail row is linked to the header by
        /// `IdImpuestoLocal`.
        /// </summary>
        public void LoadImpuestoLocales(List<XmlElement> Body, int IdMaestra)
        {
            try
            {
                foreach (XmlElement element in Body)
                {
                    // Matching uses the qualified name, so the element must use exactly the
                    // `implocal` prefix.
                    if (element.Name == "implocal:ImpuestosLocales")
                    {
                        // The header key is computed before the attribute check, and the detail
                        // rows below use it whether or not a header row is added.
                        int seqgImpuestosLocales = data.Tables["ImpuestosLocales"].Rows.Count + 1;

                        // The header row is added only when the element has at least one
                        // attribute.
                        if (element.Attributes.Count > 0)
                        {
                            DataRow row = data.Tables["ImpuestosLocales"].NewRow();
                            //Encabezado
                            row["CVE_ENC"] = seqgImpuestosLocales;
                            row["CVE_BLOQ"] = DBNull.Value;
                            row["NUM_DOC"] = seqgImpuestosLocales;
                            row["FHA_ALTA"] = DateTime.Now;
                            row["FHA_CAMBIO"] = DBNull.Value;
                            row["USUARIO"] = gUsuario.Login;
                            row["ULTIMOUSR"] = DBNull.Value;
                            row["ACTUALIZADO"] = DBNull.Value;
                            row["NUMDOCPADRE"] = 0;
                            row["BLQPADRE"] = 0;
                            row["CONT_ENC"] = 1;
                            row["IdgMaestra"] = IdMaestra;

                            // Attribute names are lowercased before matching, so
                            // `TotalDeTraslados` and `totaldetraslados` both fill
                            // `TotaldeTraslados`. Attributes not listed are ignored, and values
                            // are stored as the raw strings.
                            foreach (XmlAttribute attribute in element.Attributes)
                            {
                                switch (attribute.Name.ToLower())
                                {
                                    case "version":
                                        row["Version"] = attribute.Value;
                                        break;
                                    case "totalderetenciones":
                                        row["TotaldeRetenciones"] = attribute.Value;
                                        break;
                                    case "totaldetraslados":
                                        row["TotaldeTraslados"] = attribute.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The row is added after all attributes are read, so columns whose
                            // attributes are missing keep the table's default value.
                            row.Table.Rows.Add(row);
                        }

                        // Child nodes are handled even when no header row was written.
                        if (element.HasChildNodes)
                        {
                            foreach (XmlNode node in element.ChildNodes)
                            {
                                // Only `implocal`-prefixed nodes are processed. Text and
                                // whitespace nodes have an empty prefix, so they are passed over.
                                if (node.Prefix.Equals("implocal"))
                                {
                                    //Traslados locales
                                    if (node.Name == "implocal:TrasladosLocales")
                                    {
                                        // Here the sequence is the plain row count and the `+1` is
                                        // applied at each use, giving the same 1-based key as the
                                        // header scheme.
                                        int seqgImpuestosTLocalesDet = data.Tables["ImpuestosTrasladosLocales"].Rows.Count;
                                        DataRow row = data.Tables["ImpuestosTrasladosLocales"].NewRow();
                                        row["CVE_ENC"] = seqgImpuestosTLocalesDet + 1;
                                        row["CVE_BLOQ"] = DBNull.Value;
                                        row["NUM_DOC"] = seqgImpuestosTLocalesDet + 1;
                                        row["FHA_ALTA"] = DateTime.Now;
                                        row["FHA_CAMBIO"] = DBNull.Value;
                                        row["USUARIO"] = gUsuario.Login;
                                        row["ULTIMOUSR"] = DBNull.Value;
                                        row["ACTUALIZADO"] = DBNull.Value;
                                        row["NUMDOCPADRE"] = 0;
                                        row["BLQPADRE"] = 0;
                                        row["CONT_ENC"] = 1;
                                        row["IdgMaestra"] = IdMaestra;
                                        // `IdImpuestoLocal` links this tax row to the
                                        // `ImpuestosLocales` header key computed above.
                                        row["IdImpuestoLocal"] = seqgImpuestosLocales;

                                        foreach (XmlAttribute attribute in node.Attributes)
                                        {
                                            switch (attribute.Name.ToLower())
                                            {
                                                case "imploctrasladado":
                                                    // The value is uppercased before comparison, so
                                                    // "Derecho de Saneamiento" and "dersan" both give
                                                    // `TextAlias` "DERSAN". Any other value is copied
                                                    // into `TextAlias` unchanged.
                                                    switch (attribute.Value.ToUpper())
                                                    {
                                                        case ("DERSAN"):
                                                        case ("DERECHO DE SANEAMIENTO"):
                                                            row["TextAlias"] = "DERSAN";
                                                            break;
                                                        default:
                                                            row["TextAlias"] = attribute.Value;
                                                            break;
                                                    }
                                                    // `ImpLocTrasladado` always keeps the original
                                                    // attribute text, whatever alias was chosen.
                                                    row["ImpLocTrasladado"] = attribute.Value;
                                                    break;

                                                case "tasadetraslado":
                                                    row["TasadeTraslado"] = attribute.Value;
                                                    break;

                                                case "importe":
                                                    row["Importe"] = attribute.Value;
                                                    break;

                                                default:
                                                    break;
                                            }
                                        }
                                        row.Table.Rows.Add(row);
                                    }

                                    //Retenciones locales
                                    if (node.Name == "implocal:RetencionesLocales")
                                    {
                                        // This is the same key scheme as for transferred taxes,
                                        // applied to `ImpuestosRetencionesLocales`.
                                        int seqgImpuestosRLocalesDet = data.Tables["ImpuestosRetencionesLocales"].Rows.Count;
                                        DataRow row = data.Tables["ImpuestosRetencionesLocales"].NewRow();
                                        row["CVE_ENC"] = seqgImpuestosRLocalesDet + 1;
                                        row["CVE_BLOQ"] = DBNull.Value;
                                        row["NUM_DOC"] = seqgImpuestosRLocalesDet + 1;
                                        row["FHA_ALTA"] = DateTime.Now;
                                        row["FHA_CAMBIO"] = DBNull.Value;
                                        row["USUARIO"] = gUsuario.Login;
                                        row["ULTIMOUSR"] = DBNull.Value;
                                        row["ACTUALIZADO"] = DBNull.Value;
                                        row["NUMDOCPADRE"] = 0;
                                        row["BLQPADRE"] = 0;
                                        row["CONT_ENC"] = 1;
                                        row["IdgMaestra"] = IdMaestra;
                                        row["IdImpuestoLocal"] = seqgImpuestosLocales;

                                        foreach (XmlAttribute attribute in node.Attributes)
                                        {
                                            switch (attribute.Name.ToLower())
                                            {
                                                case "implocretenido":
                                                    // A case-insensitive match on "ISN" sets `TextAlias`
                                                    // to the uppercase "ISN". For example, "isn" becomes
                                                    // "ISN", while other values are copied as is.
                                                    switch (attribute.Value.ToUpper())
                                                    {
                                                        case ("ISN"):
                                                            row["TextAlias"] = "ISN";
                                                            break;
                                                        default:
                                                            row["TextAlias"] = attribute.Value;
                                                            break;
                                                    }
                                                    // The raw attribute text is kept in `ImpLocRetenido`
                                                    // next to the normalized alias.
                                                    row["ImpLocRetenido"] = attribute.Value;
                                                    break;
                                                case "tasaderetencion":
                                                    row["TasadeRetencion"] = attribute.Value;
                                                    break;
                                                case "importe":
                                                    row["Importe"] = attribute.Value;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        row.Table.Rows.Add(row);
                                    }
                                }
                            }
                        }

                        // Processing ends after the first matching element, so any later
                        // `ImpuestosLocales` elements in the list are not loaded.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The whole exception text, not just its message, is embedded in the new message
                // after the method name.
                throw new Exception(string.Format("LoadImpuestoLocales: {0}", ex));
            }
        }

        /// <summary>
        /// Loads one CFDI 4.0 document into all related tables in sequence. `_stepC` records how
        /// many steps have finished so the catch block can pass it with the keys to
        /// `RemoveRowTablesBulk`.
        /// </summary>
        private void Load_gMaestra_40All(DataSet dataSetXml, CFDlibSerializer.Entities.Cfd40.Comprobante cfdi40, string xmlcadena, string xmlPath)
        {
            var IdMaestra = 0;
            var seqgComprobanteEnc = 0;
            int _stepC = 0;
            try
            {
                IdMaestra = 0;
                seqgComprobanteEnc = 0;
                _stepC = 0;

                // `Load_gMaestra_40` must run first because every later step takes the returned
                // `IdMaestra` as its foreign key. If it throws, `IdMaestra` and `_stepC` remain 0.
                IdMaestra = Load_gMaestra_40(cfdi40, dataSetXml, xmlcadena);
                _stepC = 1;
                Load_CFDIRelacionados_40(cfdi40, IdMaestra);
                _stepC = 2;
                // `seqgComprobanteEnc` is the header key that the detail, payment-complement and
                // receipt steps below depend on, so this call must precede them.
                seqgComprobanteEnc = Load_gComprobanteEnc_40(cfdi40, dataSetXml, IdMaestra);
                _stepC = 3;
                // Each step increments `_stepC` only after it returns, so a failure inside step N
                // leaves `_stepC` at N-1.
                Load_gComprobanteDet_40(cfdi40, seqgComprobanteEnc);
                _stepC = 4;
                LoadImpuestos40(cfdi40, IdMaestra);
                _stepC = 5;
                // The addenda and vales steps receive the file path rather than the deserialized
                // object.
                Load_Addenda_32_33_40(xmlPath, IdMaestra);
                _stepC = 6;
                Load_ValesDeDespensa_32_33_40(xmlPath, IdMaestra);
                _stepC = 7;
                CargarComplementosComercioExterior40(cfdi40, IdMaestra);
                _stepC = 8;
                Load_EstadoDeCuentaCombustible_33_40(IdMaestra);
                _stepC = 9;
                // Payment complements take both the master key and the comprobante header key.
                Load_ComplementosPagos40(cfdi40, IdMaestra, seqgComprobanteEnc);
                _stepC = 10;
                // This call passes the CFDI 4.0 object and two nulls in the preceding argument
                // positions.
                Load_gRecibos_32_33_40(xmlPath, null, null, cfdi40, IdMaestra, seqgComprobanteEnc, dataSetXml);
                _stepC = 11;
                Load_ACuentaTerceros_40(cfdi40, IdMaestra);
                _stepC = 12;
                // The complement's `Any` elements are passed as the list that
                // `LoadImpuestoLocales` scans for `implocal:ImpuestosLocales`.
                LoadImpuestoLocales(cfdi40.Complemento.Any.ToList(), IdMaestra);
                _stepC = 13;
                // `Origen` is read from the last row of `gMaestra` and passed to each catalogue
                // loader below.
                string origen = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();
                // Each catalogue load runs only when its `LoaderSettings` flag is set, and these
                // calls do not advance `_stepC`.
                if (LoaderSettings.Clients) Load_eClient_40(cfdi40, origen);
                if (LoaderSettings.Suppliers) Load_eSupplier_40(cfdi40, origen);
                if (LoaderSettings.Employees) Load_eEmployee_40(dataSetXml, cfdi40, origen);
                if (LoaderSettings.Products) Load_eProduct_40(cfdi40, origen);
                if (LoaderSettings.ProductSuppliers) Load_eProductSupplier_40(cfdi40, origen);
                if (LoaderSettings.ProductEmployees) Load_eEmployeeConcept_40(dataSetXml, cfdi40, origen);
            }
            catch (Exception ex)
            {
                // Called with the keys obtained so far, the step count reached and `false`, before
                // the exception is rethrown.
                RemoveRowTablesBulk(IdMaestra, seqgComprobanteEnc, _stepC, false);
                // Unlike the other wrappers in this file, the original exception is kept as the
                // inner exception.
                throw new Exception("Load_gMaestra_40All: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads transferred taxes and then withheld taxes for the master record `IdMaestra`.
        /// </summary>
        private void LoadImpuestos40(CFDlibSerializer.Entities.Cfd40.Comprobante cfdi40, int IdMaestra)
        {
            try
            {
                Load_ImpuestosTraslados_40(cfdi40, IdMaestra);
                Load_ImpuestosRetenciones_40(cfdi40, IdMaestra);
            }
            catch (Exception ex)
            {
                // Only the message is carried over, prefixed with the method name.
                throw new Exception("LoadImpuestos40: " + ex.Message);
            }
        }
    }
}
