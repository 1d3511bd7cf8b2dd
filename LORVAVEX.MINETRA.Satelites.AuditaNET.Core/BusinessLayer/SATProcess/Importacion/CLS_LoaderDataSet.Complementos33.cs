/*
 * Copies the payment complement and the foreign-trade complement of a deserialized Comprobante
 * from its raw XmlElement list into rows of the shared DataSet field data. Each loader walks the
 * XML by element and attribute name and fills a parent row before its child rows. Each new row's
 * numeric id is the target table's row count plus one. Child rows hold that parent id in
 * OperacionId. The payment loader also writes the first payment's date and amount into the newest
 * gMaestra row. For each later payment it calls InsertGenericDOC, which can change the master and
 * voucher ids through ref. Every row is stamped with the current time and the login in
 * PROCNASA.GLOBAL.gUsuario.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Resources;
using CFDlibSerializer.Entities.Cfd32;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Cryptography;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Loads the payment complement of one voucher into the ComplementosPagos tables. IdMaestra
        /// must be the 1-based position of the voucher's row in gMaestra, because its UUID is read
        /// from row IdMaestra - 1. IdComprobante is only passed on, by ref, to InsertGenericDOC.
        /// The method returns nothing. Its effect is the rows added to data and the gMaestra
        /// columns it updates.
        /// </summary>
        private void Load_ComplementosPagos_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, Int32 IdMaestra, Int32 IdComprobante)
        {
            // Any exception raised while reading the XML or converting values is caught below and
            // rethrown.
            try
            {
                // A null Any list means the voucher has no complement elements, so nothing is
                // loaded.
                if (comprobante.Complemento.Any != null)
                {
                    if (comprobante.Complemento.Any.Count() > 0)
                    {

                        // These prefixes mark complement elements that are skipped, unless the
                        // check below lets them through first.
                        String[] arrNodesExcluye = { "tfd", "registrofiscal" };
                        String strPrefix = "";
                        // This is used only as a string to test prefixes against with Contains, so
                        // any prefix that is a substring of it passes, including the empty prefix.
                        String strVersion = "pago10";
                        // Each element in Any is one top-level complement node. Only the first
                        // node that is not skipped is processed, because of the break at the end
                        // of this loop.
                        foreach (System.Xml.XmlElement node in comprobante.Complemento.Any)
                        {
                            strPrefix = node.Prefix;
                            // Worked cases: prefix "tfd" is not inside "pago10" and is in the
                            // exclude list, so it is skipped. Prefix "pago10" is inside it and
                            // goes on. Prefix "" is always contained and goes on. Prefix "cce11"
                            // is neither contained nor excluded, so it also goes on.
                            if (!strVersion.Contains(strPrefix))
                            {
                                if (arrNodesExcluye.Contains(strPrefix))
                                    continue;
                            }
                            // The prefix gets its colon here so that every later name match
                            // compares against a full qualified name such as "pago10:Pago", or the
                            // bare local name when the element has no prefix.
                            if (strPrefix != "")
                                strPrefix += ":";
                            else
                                strPrefix = "";

                            // GetElementsByTagName matches the exact qualified name at any depth
                            // below node. So "pago10:Pago" finds each Pago however it is nested,
                            // and does not match a differently named element such as
                            // "pago10:Pagos".
                            XmlNodeList lstPagos = node.GetElementsByTagName(strPrefix + "Pago");
                            if (lstPagos.Count == 0)
                                lstPagos = node.GetElementsByTagName(strPrefix + "Pago");
                            // Counts the Pago elements handled so far. Zero selects the branch
                            // that writes into gMaestra, and later values build the suffix of the
                            // associated document key.
                            short intRegistroPago = 0;
                            // Working copies, because InsertGenericDOC takes them by ref and may
                            // change them. They live outside the Pago loop, so a value changed for
                            // one payment carries over to the next.
                            Int32 _IdMaestra = IdMaestra;
                            Int32 _IdComprobante = IdComprobante;
                            // Indexing by IdMaestra - 1 assumes gMaestra rows are in id order with
                            // no gaps. For example, IdMaestra 5 reads the UUID from the fifth row,
                            // index 4.
                            String _UUIDPago = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                            foreach (XmlNode xmlNode in lstPagos)
                            {
                                // The new payment id is the current row count plus one. With 3
                                // rows already in ComplementosPagosPago this row gets 4. The same
                                // id goes into the child rows' OperacionId below, which links them
                                // to this payment.
                                Int32 intId = (data.Tables["ComplementosPagosPago"].Rows.Count) + 1;


                                // NewRow only creates a row with the table's schema. The row joins
                                // the table at Rows.Add further down, so the count used for intId
                                // stays unchanged until then.
                                System.Data.DataRow rowPago = data.Tables["ComplementosPagosPago"].NewRow();
                                rowPago["CVE_ENC"] = intId;
                                rowPago["CVE_BLOQ"] = DBNull.Value;
                                rowPago["NUM_DOC"] = intId;
                                // The same creation timestamp, user login and fixed zero and one
                                // values are filled into every row type in this file.
                                rowPago["FHA_ALTA"] = System.DateTime.Now;
                                rowPago["FHA_CAMBIO"] = DBNull.Value;
                                rowPago["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                rowPago["ULTIMOUSR"] = DBNull.Value;
                                rowPago["ACTUALIZADO"] = DBNull.Value;
                                rowPago["NUMDOCPADRE"] = 0;
                                rowPago["BLQPADRE"] = 0;
                                rowPago["CONT_ENC"] = 1;
                                // The version is set to a fixed "1.0" and is not read from the
                                // XML.
                                rowPago["Version"] = "1.0";

                                // Attributes are matched case-insensitively by lower-casing the
                                // name. Attributes not listed in the switch are ignored, and
                                // columns for missing attributes keep their new-row value.
                                foreach (XmlAttribute xmlAttr in xmlNode.Attributes)
                                {
                                    // Values are stored as the raw attribute strings. Any
                                    // conversion is left to the column type of the DataTable when
                                    // the value is assigned.
                                    switch (xmlAttr.Name.ToLower())
                                    {
                                        case "fechapago":
                                            rowPago["FechaPago"] = xmlAttr.Value;
                                            break;
                                        case "formadepagop":
                                            rowPago["FormaDePagoP"] = xmlAttr.Value;
                                            break;
                                        case "monedap":
                                            rowPago["MonedaP"] = xmlAttr.Value;
                                            break;
                                        case "tipocambiop":
                                            rowPago["TipoCambioP"] = xmlAttr.Value;
                                            break;
                                        case "monto":
                                            rowPago["Monto"] = xmlAttr.Value;
                                            break;
                                        case "numoperacion":
                                            rowPago["NumOperacion"] = xmlAttr.Value;
                                            break;
                                        case "rfcemisorctaord":
                                            rowPago["RfcEmisorCtaOrd"] = xmlAttr.Value;
                                            break;
                                        case "nombancoordext":
                                            rowPago["NomBancoOrdExt"] = xmlAttr.Value;
                                            break;
                                        case "ctaordenante":
                                            rowPago["CtaOrdenante"] = xmlAttr.Value;
                                            break;
                                        case "rfcemisorctaben":
                                            rowPago["RfcEmisorCtaBen"] = xmlAttr.Value;
                                            break;
                                        case "ctabeneficiario":
                                            rowPago["CtaBeneficiario"] = xmlAttr.Value;
                                            break;
                                        case "tipocadpago":
                                            rowPago["TipoCadPago"] = xmlAttr.Value;
                                            break;
                                        case "certpago":
                                            rowPago["CertPago"] = xmlAttr.Value;
                                            break;
                                        case "cadpago":
                                            rowPago["CadPago"] = xmlAttr.Value;
                                            break;
                                        case "sellopago":
                                            rowPago["SelloPago"] = xmlAttr.Value;
                                            break;
                                    }
                                }


                                // The first payment of the complement updates the voucher's own
                                // master row. Each further payment gets a separate document
                                // through InsertGenericDOC.
                                if (intRegistroPago == 0)
                                {
                                    // This writes to the last gMaestra row, not to row IdMaestra -
                                    // 1. So it assumes the voucher's master row is the most
                                    // recently added one when this method runs.
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["FechaPago"] = rowPago["FechaPago"];
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["MontoPago"] = rowPago["Monto"];
                                }
                                else
                                {
                                    // Both conversions read back the values just copied from the
                                    // attributes. A missing or unconvertible FechaPago or Monto
                                    // makes Convert throw, and the catch at the bottom rethrows
                                    // it.
                                    DateTime FechaPago = Convert.ToDateTime(rowPago["FechaPago"]);
                                    decimal MontoPago = Convert.ToDecimal(rowPago["Monto"]);
                                    // The associated document key is the voucher UUID plus the
                                    // payment's position. With UUID value U, the second Pago
                                    // (counter 1) gives "U-1" and the third gives "U-2".
                                    string DocAsoc = string.Format("{0}-{1}", _UUIDPago, intRegistroPago);
                                    // Passing _IdMaestra and _IdComprobante by ref lets the call
                                    // replace them. The OperacionId assigned next takes whatever
                                    // _IdMaestra holds after the call.
                                    InsertGenericDOC(ref _IdMaestra, ref _IdComprobante,
                                                     _UUIDPago, DocAsoc, false,
                                                     0, 0, 0, "", "",
                                                     true,
                                                     FechaPago, MontoPago,
                                                     "1.0", "", "");
                                }

                                // For the first payment this is the IdMaestra argument. For later
                                // ones it is the value left by the most recent InsertGenericDOC
                                // call.
                                rowPago["OperacionId"] = _IdMaestra;

                                // The payment row is added before its children are built, so the
                                // child tables reference an id that already exists in
                                // ComplementosPagosPago.
                                rowPago.Table.Rows.Add(rowPago);

                                // Only direct children of this Pago are scanned, and only those
                                // named exactly prefix plus "DoctoRelacionado". A Pago with none
                                // simply adds no related-document rows.
                                foreach (XmlNode child in xmlNode.ChildNodes)
                                {
                                    if (child.Name != strPrefix + "DoctoRelacionado") continue;

                                    // Same count-plus-one scheme, on the related-document table.
                                    // Each row is added before the next is numbered, so two
                                    // related documents in one payment get consecutive ids.
                                    Int32 intIdDR = (data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Count) + 1;
                                    DataRow rowDR = data.Tables["ComplementosPagosDoctoRelacionado"].NewRow();
                                    rowDR["CVE_ENC"] = intIdDR;
                                    rowDR["CVE_BLOQ"] = DBNull.Value;
                                    rowDR["NUM_DOC"] = intIdDR;
                                    rowDR["FHA_ALTA"] = System.DateTime.Now;
                                    rowDR["FHA_CAMBIO"] = DBNull.Value;
                                    rowDR["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                    rowDR["ULTIMOUSR"] = DBNull.Value;
                                    rowDR["ACTUALIZADO"] = DBNull.Value;
                                    rowDR["NUMDOCPADRE"] = 0;
                                    rowDR["BLQPADRE"] = 0;
                                    rowDR["CONT_ENC"] = 1;
                                    // Links the related document to its payment through the id
                                    // computed for the Pago row above.
                                    rowDR["OperacionId"] = intId;

                                    // Each related-document row gets its own attribute pass,
                                    // matched case-insensitively like the payment attributes.
                                    foreach (XmlAttribute attrDR in child.Attributes)
                                    {
                                        switch (attrDR.Name.ToLower())
                                        {
                                            case "iddocumento":
                                                // IdDocumento is trimmed of surrounding whitespace.
                                                // The other related-document attributes are stored
                                                // exactly as read.
                                                rowDR["IdDocumento"] = Convert.ToString(attrDR.Value).Trim();
                                                break;
                                            case "serie":
                                                rowDR["Serie"] = attrDR.Value;
                                                break;
                                            case "folio":
                                                rowDR["Folio"] = attrDR.Value;
                                                break;
                                            case "monedadr":
                                                rowDR["MonedaDR"] = attrDR.Value;
                                                break;
                                            case "tipocambiodr":
                                                rowDR["TipoCambioDR"] = attrDR.Value;
                                                break;
                                            case "metododepagodr":
                                                rowDR["MetodoDePagoDR"] = attrDR.Value;
                                                break;
                                            case "numparcialidad":
                                                rowDR["NumParcialidad"] = attrDR.Value;
                                                break;
                                            case "impsaldoant":
                                                rowDR["ImpSaldoAnt"] = attrDR.Value;
                                                break;
                                            case "imppagado":
                                                rowDR["ImpPagado"] = attrDR.Value;
                                                break;
                                            case "impsaldoinsoluto":
                                                rowDR["ImpSaldoInsoluto"] = attrDR.Value;
                                                break;
                                        }
                                    }


                                    // Each DoctoRelacionado child produces one row, added at the
                                    // end of its own iteration.
                                    rowDR.Table.Rows.Add(rowDR);


                                }

                                // A second pass over the same direct children picks out the
                                // Impuestos nodes. So for each payment all related-document rows
                                // are added before any tax rows.
                                foreach (XmlNode child in xmlNode.ChildNodes)
                                {
                                    if (child.Name != strPrefix + "Impuestos") continue;

                                    // The tax-summary id is counted from the Impuestos table.
                                    // Retention and transfer rows below use it as their
                                    // OperacionId.
                                    Int32 intIdImpuestos = (data.Tables["ComplementosPagosImpuestos"].Rows.Count) + 1;

                                    DataRow rowImpuestos = data.Tables["ComplementosPagosImpuestos"].NewRow();
                                    rowImpuestos["CVE_ENC"] = intIdImpuestos;
                                    rowImpuestos["CVE_BLOQ"] = DBNull.Value;
                                    rowImpuestos["NUM_DOC"] = intIdImpuestos;
                                    rowImpuestos["FHA_ALTA"] = System.DateTime.Now;
                                    rowImpuestos["FHA_CAMBIO"] = DBNull.Value;
                                    rowImpuestos["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                    rowImpuestos["ULTIMOUSR"] = DBNull.Value;
                                    rowImpuestos["ACTUALIZADO"] = DBNull.Value;
                                    rowImpuestos["NUMDOCPADRE"] = 0;
                                    rowImpuestos["BLQPADRE"] = 0;
                                    rowImpuestos["CONT_ENC"] = 1;
                                    // The tax summary hangs off the payment id, just like the
                                    // related documents.
                                    rowImpuestos["OperacionId"] = intId;

                                    foreach (XmlAttribute attrImpuestos in child.Attributes)
                                    {
                                        // Only the two total attributes are read from the
                                        // Impuestos node. The individual taxes come from its
                                        // descendant elements.
                                        switch (attrImpuestos.Name.ToLower())
                                        {
                                            case "totalimpuestosretenidos":
                                                rowImpuestos["TotalImpuestosRetenidos"] = attrImpuestos.Value;
                                                break;
                                            case "totalimpuestostrasladados":
                                                rowImpuestos["TotalImpuestosTrasladados"] = attrImpuestos.Value;
                                                break;
                                        }
                                    }


                                    // The summary row is added before its Retencion and Traslado
                                    // rows, so their OperacionId refers to a row already in the
                                    // table.
                                    rowImpuestos.Table.Rows.Add(rowImpuestos);

                                    // An Impuestos node with no children yields only the summary
                                    // row.
                                    if (child.HasChildNodes)
                                    {
                                        // The search covers all descendants of this Impuestos
                                        // node, so Retencion elements inside an intermediate
                                        // container are found. Elements under other Impuestos
                                        // nodes or other payments are not.
                                        foreach (XmlNode childHijo in ((XmlElement)child).GetElementsByTagName(strPrefix + "Retencion"))                                        
                                        {
                                            if (childHijo.Name != strPrefix + "Retencion") continue;
                                            // Retention ids are the table count plus one, taken
                                            // fresh for each element. Two retentions added to a
                                            // table holding 6 rows get 7 and then 8.
                                            Int32 intCountRetencion = (data.Tables["ComplementosPagosRetencion"].Rows.Count);                                            
                                            DataRow rowRetenciones = data.Tables["ComplementosPagosRetencion"].NewRow();
                                            rowRetenciones["CVE_ENC"] = intCountRetencion + 1;
                                            rowRetenciones["CVE_BLOQ"] = DBNull.Value;
                                            rowRetenciones["NUM_DOC"] = intCountRetencion + 1;
                                            rowRetenciones["FHA_ALTA"] = System.DateTime.Now;
                                            rowRetenciones["FHA_CAMBIO"] = DBNull.Value;
                                            rowRetenciones["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                            rowRetenciones["ULTIMOUSR"] = DBNull.Value;
                                            rowRetenciones["ACTUALIZADO"] = DBNull.Value;
                                            rowRetenciones["NUMDOCPADRE"] = 0;
                                            rowRetenciones["BLQPADRE"] = 0;
                                            rowRetenciones["CONT_ENC"] = 1;
                                            // Links the retention to the Impuestos summary row,
                                            // not directly to the payment.
                                            rowRetenciones["OperacionId"] = intIdImpuestos;


                                            foreach (XmlAttribute attrRetenciones in childHijo.Attributes)
                                            {
                                                switch (attrRetenciones.Name.ToLower())
                                                {
                                                    case "impuesto":
                                                        // The tax code is stored as a short name rather than
                                                        // as the code.
                                                        switch(attrRetenciones.Value.ToString())
                                                        {
                                                            // Worked mapping: "001" is stored as "ISR", "002" as
                                                            // "IVA" and "003" as "IEPS".
                                                            case "001":
                                                                rowRetenciones["Impuesto"] = "ISR";
                                                                break;
                                                            case "002":
                                                                rowRetenciones["Impuesto"] = "IVA";
                                                                break;
                                                            case "003":
                                                                rowRetenciones["Impuesto"] = "IEPS";
                                                                break;
                                                            // Any other code leaves the Impuesto column at its
                                                            // new-row value instead of storing the raw code.
                                                            default:
                                                                break;
                                                        }
                                                        
                                                        break;
                                                    case "importe":
                                                        rowRetenciones["Importe"] = attrRetenciones.Value;
                                                        break;                                               
                                                }
                                            }

                                            // One retention row is added per Retencion element
                                            // found under this summary.
                                            rowRetenciones.Table.Rows.Add(rowRetenciones);
                                        }
                                    }
                                    if (child.HasChildNodes)
                                    {
                                        // Same descendant search as for retentions, now for
                                        // Traslado elements of the same Impuestos node.
                                        foreach (XmlNode childHijo in ((XmlElement)child).GetElementsByTagName(strPrefix + "Traslado"))
                                        {
                                            if (childHijo.Name != strPrefix + "Traslado") continue;
                                            // Transfer ids come from their own table's count,
                                            // independent of the retention numbering.
                                            Int32 intCountTraslado = (data.Tables["ComplementosPagosTraslado"].Rows.Count);
                                            DataRow rowTraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                            rowTraslado["CVE_ENC"] = intCountTraslado + 1;
                                            rowTraslado["CVE_BLOQ"] = DBNull.Value;
                                            rowTraslado["NUM_DOC"] = intCountTraslado + 1;
                                            rowTraslado["FHA_ALTA"] = System.DateTime.Now;
                                            rowTraslado["FHA_CAMBIO"] = DBNull.Value;
                                            rowTraslado["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                            rowTraslado["ULTIMOUSR"] = DBNull.Value;
                                            rowTraslado["ACTUALIZADO"] = DBNull.Value;
                                            rowTraslado["NUMDOCPADRE"] = 0;
                                            rowTraslado["BLQPADRE"] = 0;
                                            rowTraslado["CONT_ENC"] = 1;
                                            // Like retentions, transfers point to the Impuestos
                                            // summary row through intIdImpuestos.
                                            rowTraslado["OperacionId"] = intIdImpuestos;


                                            foreach (XmlAttribute attrTraslado in childHijo.Attributes)
                                            {
                                                switch (attrTraslado.Name.ToLower())
                                                {
                                                    case "impuesto":
                                                        // Same code-to-name mapping as for retentions.
                                                        // Unlisted codes leave Impuesto unset.
                                                        switch (attrTraslado.Value.ToString())
                                                        {
                                                            case "001":
                                                                rowTraslado["Impuesto"] = "ISR";
                                                                break;
                                                            case "002":
                                                                rowTraslado["Impuesto"] = "IVA";
                                                                break;
                                                            case "003":
                                                                rowTraslado["Impuesto"] = "IEPS";
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                       
                                                        break;
                                                    case "importe":
                                                        rowTraslado["Importe"] = attrTraslado.Value;
                                                        break;
                                                    // Transfers carry two extra attributes that the
                                                    // retention switch does not read.
                                                    case "tipofactor":
                                                        rowTraslado["TipoFactor"] = attrTraslado.Value;
                                                        break;
                                                    case "tasaocuota":
                                                        rowTraslado["TasaOCuota"] = attrTraslado.Value;
                                                        break;
                                                }
                                            }

                                            // Each Traslado element yields one row, added once all
                                            // its attributes are copied.
                                            rowTraslado.Table.Rows.Add(rowTraslado);
                                        }
                                    }
                                }

                                // Advancing the counter after the first payment sends every later
                                // Pago to the InsertGenericDOC branch and raises the suffix of its
                                // key by one.
                                intRegistroPago++;
                            }
                            // Ends the element loop after the first complement element that was
                            // not skipped, whether or not it held any Pago. Later elements in Any
                            // are not examined.
                            break;
                        }



                    }
                }
            }
            catch (Exception exec)
            {
                // The rethrow wraps only the message in a new base Exception, so callers get
                // neither the original exception type nor an inner exception.
                throw new Exception(exec.Message);
            }
        }
        /// <summary>
        /// Loads each foreign-trade complement element of a voucher into ComercioExterior, plus its
        /// goods rows and their specific-description rows. IdMaestra becomes the header row's
        /// OperacionId. Unlike the payment loader, this one does not stop at the first element:
        /// every matching element in Any gets its own header.
        /// </summary>
        private void Load_ComplementosComercioExterior_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, Int32 IdMaestra)
        {
            try
            {
                // A voucher without complement elements leaves the tables untouched.
                if (comprobante.Complemento.Any != null)
                {
                    if (comprobante.Complemento.Any.Count > 0)
                    {
                    #region COMPLEMENTO COMERCIO EXTERIOR
                        // All complement elements are visited. Those with any other name fall
                        // through the check below without effect.
                        foreach (System.Xml.XmlElement aNode in comprobante.Complemento.Any)
                        {
                            // The match is on the exact qualified name, so a foreign-trade element
                            // written with a different prefix is not recognized.
                            if (aNode.Name == "cce11:ComercioExterior")
                            {
                                // The header id is the ComercioExterior row count plus one. It
                                // becomes the OperacionId of every Mercancia row from this
                                // element.
                                Int32 intIdComercioExterior = (data.Tables["ComercioExterior"].Rows.Count) + 1;

                                #region ENCABEZADO COMERCIO EXTERIOR

                                // The header row gathers attributes from the element itself and
                                // from its Emisor, Propietario, Receptor and Destinatario
                                // descendants before it is added to the table.
                                System.Data.DataRow rowComercioExterior = data.Tables["ComercioExterior"].NewRow();
                                rowComercioExterior["CVE_BLOQ"] = DBNull.Value;
                                rowComercioExterior["NUM_DOC"] = intIdComercioExterior;
                                rowComercioExterior["FHA_ALTA"] = System.DateTime.Now;
                                rowComercioExterior["FHA_CAMBIO"] = DBNull.Value;
                                rowComercioExterior["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                rowComercioExterior["ULTIMOUSR"] = DBNull.Value;
                                rowComercioExterior["ACTUALIZADO"] = DBNull.Value;
                                rowComercioExterior["NUMDOCPADRE"] = 0;
                                rowComercioExterior["BLQPADRE"] = 0;
                                rowComercioExterior["CONT_ENC"] = 1;
                                // Links the header to the voucher's master id as passed in. No row
                                // lookup is done here.
                                rowComercioExterior["OperacionId"] = IdMaestra;


                                // Attribute names are compared in lower case. Unlisted attributes
                                // are ignored.
                                foreach (XmlAttribute atrrComercioExterior in aNode.Attributes)
                                {
                                    switch (atrrComercioExterior.Name.ToLower())
                                    {
                                        case "certificadoorigen":
                                            // Numeric attributes are converted on assignment. A
                                            // value that is not an integer string makes
                                            // Convert.ToInt32 throw, which ends the load through
                                            // the catch below.
                                            rowComercioExterior["CertificadoOrigen"] = Convert.ToInt32(atrrComercioExterior.Value);
                                            break;
                                        case "clavedepedimento":
                                            rowComercioExterior["ClaveDePedimento"] = atrrComercioExterior.Value;
                                            break;
                                        case "incoterm":
                                            // Incoterm is the only header attribute that is
                                            // trimmed.
                                            rowComercioExterior["Incoterm"] = atrrComercioExterior.Value.Trim();
                                            break;
                                        case "motivotraslado":
                                            rowComercioExterior["MotivoTraslado"] = atrrComercioExterior.Value;
                                            break;
                                        case "numcertificadoorigen":
                                            rowComercioExterior["NumCertificadoOrigen"] = atrrComercioExterior.Value;
                                            break;
                                        case "numeroexportadorconfiable":
                                            rowComercioExterior["NumeroExportadorConfiable"] = atrrComercioExterior.Value;
                                            break;
                                        case "subdivision":
                                            // Subdivision is converted to an integer the same way
                                            // as CertificadoOrigen.
                                            rowComercioExterior["Subdivision"] = Convert.ToInt32(atrrComercioExterior.Value);
                                            break;
                                        case "tipocambiousd":
                                            // Convert.ToDecimal on a string parses with the
                                            // current culture, so the decimal separator in the XML
                                            // must match it. Under a culture that uses a comma,
                                            // "17.5" is not read as seventeen and a half.
                                            rowComercioExterior["TipoCambioUSD"] = Convert.ToDecimal(atrrComercioExterior.Value);
                                            break;
                                        case "tipooperacion":
                                            rowComercioExterior["TipoOperacion"] = atrrComercioExterior.Value;
                                            break;
                                        case "totalusd":
                                            rowComercioExterior["TotalUSD"] = Convert.ToDecimal(atrrComercioExterior.Value);
                                            break;
                                        case "version":
                                            rowComercioExterior["Version"] = atrrComercioExterior.Value;
                                            break;
                                        case "observaciones":
                                            rowComercioExterior["Observaciones"] = atrrComercioExterior.Value;
                                            break;
                                    }
                                }


                                // GetElementsByTagName searches all descendants, and every match
                                // writes into the same header columns. If two Emisor elements
                                // exist, the later one's values overwrite the earlier one's.
                                foreach (XmlNode child in aNode.GetElementsByTagName("cce11:Emisor"))
                                {
                                    foreach (XmlAttribute atrrEmisor in child.Attributes)
                                    {
                                        switch (atrrEmisor.Name.ToLower())
                                        {
                                            case "curp":
                                                rowComercioExterior["EmisorCurp"] = atrrEmisor.Value;
                                                break;
                                        }
                                    }

                                    //Domicilio

                                    foreach (XmlNode childHijo in child.ChildNodes)
                                    {
                                        // Only direct children named exactly "cce11:Domicilio" are
                                        // read for the issuer address.
                                        if (childHijo.Name != "cce11:Domicilio") continue;
                                        foreach (XmlAttribute atrrDomicilioEmisor in childHijo.Attributes)
                                        {
                                            switch (atrrDomicilioEmisor.Name.ToLower())
                                            {
                                                case "calle":
                                                    rowComercioExterior["EmisorCalle"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "numeroexterior":
                                                    rowComercioExterior["EmisorNumeroExterior"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "numerointerior":
                                                    rowComercioExterior["EmisorNumeroInterior"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "colonia":
                                                    rowComercioExterior["EmisorColonia"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "localidad":
                                                    rowComercioExterior["EmisorLocalidad"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "referencia":
                                                    rowComercioExterior["EmisorReferencia"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "municipio":
                                                    rowComercioExterior["EmisorMunicipio"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "estado":
                                                    rowComercioExterior["EmisorEstado"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "pais":
                                                    rowComercioExterior["EmisorPais"] = atrrDomicilioEmisor.Value;
                                                    break;
                                                case "codigopostal":
                                                    rowComercioExterior["EmisorCodigoPostal"] = atrrDomicilioEmisor.Value;
                                                    break;
                                            }
                                        }
                                    }
                                }

                                // Owner data goes into the same header row. Several Propietario
                                // elements leave only the last one's values.
                                foreach (XmlNode child in aNode.GetElementsByTagName("cce11:Propietario"))
                                {
                                    foreach (XmlAttribute atrrPropietario in child.Attributes)
                                    {
                                        switch (atrrPropietario.Name.ToLower())
                                        {
                                            case "numregidtrib":
                                                rowComercioExterior["PropietarioNumRegIdTrib"] = atrrPropietario.Value;
                                                break;
                                            case "residenciafiscal":
                                                rowComercioExterior["PropietarioResidenciaFiscal"] = atrrPropietario.Value;
                                                break;
                                        }
                                    }
                                }

                                // Recipient attributes are copied to the header, and a later
                                // Receptor overwrites an earlier one.
                                foreach (XmlNode child in aNode.GetElementsByTagName("cce11:Receptor"))
                                {
                                    foreach (XmlAttribute atrrReceptor1 in child.Attributes)
                                    {
                                        switch (atrrReceptor1.Name.ToLower())
                                        {
                                            case "curp":
                                                rowComercioExterior["ReceptorCurp"] = atrrReceptor1.Value;
                                                break;
                                            case "numregidtrib":
                                                rowComercioExterior["ReceptorNumRegIdTrib"] = atrrReceptor1.Value;
                                                break;
                                        }
                                    }

                                    // The recipient address comes from the Receptor's own direct
                                    // Domicilio child, so it does not mix with the issuer's or
                                    // addressee's address.
                                    foreach (XmlNode child2 in child.ChildNodes)
                                    {
                                        if (child2.Name != "cce11:Domicilio") continue;
                                        foreach (XmlAttribute atrrDomicilioReceptor in child2.Attributes)
                                        {
                                            switch (atrrDomicilioReceptor.Name.ToLower())
                                            {
                                                case "calle":
                                                    rowComercioExterior["ReceptorCalle"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "numeroexterior":
                                                    rowComercioExterior["ReceptorNumeroExterior"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "numerointerior":
                                                    rowComercioExterior["ReceptorNumeroInterior"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "colonia":
                                                    rowComercioExterior["ReceptorColonia"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "localidad":
                                                    rowComercioExterior["ReceptorLocalidad"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "referencia":
                                                    rowComercioExterior["ReceptorReferencia"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "municipio":
                                                    rowComercioExterior["ReceptorMunicipio"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "estado":
                                                    rowComercioExterior["ReceptorEstado"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "pais":
                                                    rowComercioExterior["ReceptorPais"] = atrrDomicilioReceptor.Value;
                                                    break;
                                                case "codigopostal":
                                                    rowComercioExterior["ReceptorCodigoPostal"] = atrrDomicilioReceptor.Value;
                                                    break;
                                            }
                                        }
                                    }
                                }


                                // Addressee data is merged into the header. With several
                                // Destinatario elements, the last one's values win column by
                                // column. A column only set by an earlier element keeps that
                                // earlier value.
                                foreach (XmlNode child in aNode.GetElementsByTagName("cce11:Destinatario"))
                                {
                                    foreach (XmlAttribute atrrDestinatario in child.Attributes)
                                    {
                                        switch (atrrDestinatario.Name.ToLower())
                                        {
                                            case "curp":
                                                rowComercioExterior["DestinatarioCurp"] = atrrDestinatario.Value;
                                                break;
                                            case "numregidtrib":
                                                rowComercioExterior["DestinatarioNumRegIdTrib"] = atrrDestinatario.Value;
                                                break;
                                            // Destinatario is the only party here whose Rfc and
                                            // Nombre attributes are copied.
                                            case "rfc":
                                                rowComercioExterior["DestinatarioRfc"] = atrrDestinatario.Value;
                                                break;
                                            case "nombre":
                                                rowComercioExterior["DestinatarioNombre"] = atrrDestinatario.Value;
                                                break;
                                        }
                                    }

                                    foreach (XmlNode child2 in child.ChildNodes)
                                    {
                                        if (child2.Name != "cce11:Domicilio") continue;
                                        foreach (XmlAttribute atrrDomicilioDestinatario in child2.Attributes)
                                        {
                                            switch (atrrDomicilioDestinatario.Name.ToLower())
                                            {
                                                case "calle":
                                                    rowComercioExterior["DestinatarioCalle"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "numeroexterior":
                                                    rowComercioExterior["DestinatarioNumeroExterior"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "numerointerior":
                                                    rowComercioExterior["DestinatarioNumeroInterior"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "colonia":
                                                    rowComercioExterior["DestinatarioColonia"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "localidad":
                                                    rowComercioExterior["DestinatarioLocalidad"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "referencia":
                                                    rowComercioExterior["DestinatarioReferencia"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "municipio":
                                                    rowComercioExterior["DestinatarioMunicipio"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "estado":
                                                    rowComercioExterior["DestinatarioEstado"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "pais":
                                                    rowComercioExterior["DestinatarioPais"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                                case "codigopostal":
                                                    rowComercioExterior["DestinatarioCodigoPostal"] = atrrDomicilioDestinatario.Value;
                                                    break;
                                            }
                                        }
                                    }
                                }

                                // The header is added only after all party and address columns are
                                // filled, and before any goods row, which refers to it by
                                // intIdComercioExterior.
                                rowComercioExterior.Table.Rows.Add(rowComercioExterior);
                                #endregion
                                #region Mercancias
                                // Each Mercancia element found anywhere below this complement
                                // becomes one goods row.
                                foreach (XmlNode child in aNode.GetElementsByTagName("cce11:Mercancia"))
                                {
                                    // Computed before any of this item's rows are added. For
                                    // example, with 4 goods rows already present this item is 5,
                                    // and its description rows carry 5.
                                    Int32 intIdMercancia = (data.Tables["ComercioExteriorMercancia"].Rows.Count) + 1;

                                    System.Data.DataRow rowMercancia = data.Tables["ComercioExteriorMercancia"].NewRow();
                                    rowMercancia["CVE_BLOQ"] = DBNull.Value;
                                    rowMercancia["NUM_DOC"] = intIdMercancia;
                                    rowMercancia["FHA_ALTA"] = System.DateTime.Now;
                                    rowMercancia["FHA_CAMBIO"] = DBNull.Value;
                                    rowMercancia["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                    rowMercancia["ULTIMOUSR"] = DBNull.Value;
                                    rowMercancia["ACTUALIZADO"] = DBNull.Value;
                                    rowMercancia["NUMDOCPADRE"] = 0;
                                    rowMercancia["BLQPADRE"] = 0;
                                    rowMercancia["CONT_ENC"] = 1;
                                    // Links the goods row to the header created above for this
                                    // same complement element.
                                    rowMercancia["OperacionId"] = intIdComercioExterior;


                                    // Goods attributes are matched case-insensitively. Quantities
                                    // and values are converted to decimal here.
                                    foreach (XmlAttribute attrMercancia in child.Attributes)
                                    {
                                        switch (attrMercancia.Name.ToLower())
                                        {
                                            case "noidentificacion":
                                                rowMercancia["NoIdentificacion"] = attrMercancia.Value;
                                                break;
                                            case "fraccionarancelaria":
                                                rowMercancia["FraccionArancelaria"] = attrMercancia.Value;
                                                break;
                                            case "cantidadaduana":
                                                // Like the header's decimals, these parse with the
                                                // current culture and throw on text that is not a
                                                // number.
                                                rowMercancia["CantidadAduana"] = Convert.ToDecimal(attrMercancia.Value);
                                                break;
                                            case "unidadaduana":
                                                rowMercancia["UnidadAduana"] = attrMercancia.Value;
                                                break;
                                            case "valorunitarioaduana":
                                                rowMercancia["ValorUnitarioAduana"] = Convert.ToDecimal(attrMercancia.Value);
                                                break;
                                            case "valordolares":
                                                rowMercancia["ValorDolares"] = Convert.ToDecimal(attrMercancia.Value);
                                                break;
                                        }
                                    }


                                    // Only direct children named exactly
                                    // "cce11:DescripcionesEspecificas" give description rows, one
                                    // row per child.
                                    foreach (XmlNode child2 in child.ChildNodes)
                                    {
                                        if (child2.Name != "cce11:DescripcionesEspecificas") continue;
                                        // Creating the row before counting is harmless, because
                                        // NewRow does not add it to the table. The id read next is
                                        // still the count before this row is added.
                                        System.Data.DataRow rowDescripcion = data.Tables["MercanciaDescripcionEspecifica"].NewRow();

                                        // Description ids follow the
                                        // MercanciaDescripcionEspecifica table's count plus one.
                                        Int32 intIdDescripcion = (data.Tables["MercanciaDescripcionEspecifica"].Rows.Count) + 1;
                                        rowDescripcion["CVE_BLOQ"] = DBNull.Value;
                                        rowDescripcion["NUM_DOC"] = intIdDescripcion;
                                        rowDescripcion["FHA_ALTA"] = System.DateTime.Now;
                                        rowDescripcion["FHA_CAMBIO"] = DBNull.Value;
                                        rowDescripcion["USUARIO"] = PROCNASA.GLOBAL.gUsuario.Login;
                                        rowDescripcion["ULTIMOUSR"] = DBNull.Value;
                                        rowDescripcion["ACTUALIZADO"] = DBNull.Value;
                                        rowDescripcion["NUMDOCPADRE"] = 0;
                                        rowDescripcion["BLQPADRE"] = 0;
                                        rowDescripcion["CONT_ENC"] = 1;
                                        // The description points to the goods id computed for this
                                        // Mercancia, even though the goods row itself is added to
                                        // its table only after all its descriptions.
                                        rowDescripcion["OperacionId"] = intIdMercancia;

                                        foreach (XmlAttribute atrrMercanciaEspecifico in child2.Attributes)
                                        {
                                            switch (atrrMercanciaEspecifico.Name.ToLower())
                                            {
                                                case "marca":
                                                    rowDescripcion["Marca"] = atrrMercanciaEspecifico.Value;
                                                    break;
                                                case "modelo":
                                                    rowDescripcion["Modelo"] = atrrMercanciaEspecifico.Value;
                                                    break;
                                                case "submodelo":
                                                    rowDescripcion["SubModelo"] = atrrMercanciaEspecifico.Value;
                                                    break;
                                                case "numeroserie":
                                                    rowDescripcion["NumeroSerie"] = atrrMercanciaEspecifico.Value;
                                                    break;
                                            }
                                        }

                                        // Descriptions reach their table ahead of the parent goods
                                        // row. The link still holds because nothing else adds
                                        // goods rows while this item is processed.
                                        rowDescripcion.Table.Rows.Add(rowDescripcion);
                                    }

                                    // The goods row is added last for this item, so the next
                                    // Mercancia counts one more row and gets the next id.
                                    rowMercancia.Table.Rows.Add(rowMercancia);
                                }

                                #endregion
                            }
                        }
                    #endregion

                    }
                }
            }
            catch (Exception exec)
            {
                // As in the payment loader, the failure is rethrown as a plain Exception carrying
                // only the original message.
                throw new Exception(exec.Message);
            }
        }
    }
}
