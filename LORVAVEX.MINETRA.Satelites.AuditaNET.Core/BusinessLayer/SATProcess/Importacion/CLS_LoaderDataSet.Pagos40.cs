/*
 * Copies the payments complement of a deserialized CFDI 4.0 comprobante into tables of the shared
 * data set held in data. It adds one row for each Totales, Pago, DoctoRelacionado and withholding
 * or transfer tax line it finds. Every complement element is walked unless its prefix is exactly
 * "tfd" or "registrofiscal"; Totales and Pago nodes are found by qualified tag name, and the
 * nested nodes are reached by iterating child nodes. Rows link to their parents through
 * OperacionId: totals use the master id passed in, related documents and payment-level taxes use
 * the payment's CVE_ENC, and document-level taxes use the related document's CVE_ENC. The first
 * Pago writes its date and amount onto the last gMaestra row, and each later Pago is registered
 * through InsertGenericDOC with a folio built from the UUID. Keys come from each table's current
 * row count, so rows must be added one at a time in the order shown.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Xml;

using static LORVAVEX.PROCNASA.GLOBAL;






namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        #region Atributos y Propiedades




  

        #endregion


        #region Metodos 

        /// <summary>
        /// Comprobante40 is the deserialized document. IdgMaestra is the OperacionId for totals and
        /// for the first payment, and minus one it is also the gMaestra row index whose UUID is
        /// read. IdComprobante is only passed on to InsertGenericDOC. Nothing is returned; the
        /// result is the rows appended to data's tables, and rows added before a failure stay in
        /// them.
        /// </summary>
        private void Load_ComplementosPagos40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdgMaestra, int IdComprobante)
        {
            // Wraps the whole load, so a missing table, an out-of-range row index or an
            // unconvertible value all end in the catch at the bottom.
            try
            {
                // Complemento itself is dereferenced without a check, so a comprobante with no
                // complement goes to the catch; only a null Any array is skipped without error.
                if (Comprobante40.Complemento.Any != null)
                {
                    // An empty Any array also means nothing is loaded and no rows are written.
                    if (Comprobante40.Complemento.Any.Length > 0)
                    {
                        // These prefixes are excluded by exact match, because Linq's Contains on
                        // an array compares whole strings.
                        string[] vComplemento = { "tfd", "registrofiscal" };
                        string nsprefix = "";
                        // Here Contains is string.Contains, a substring test: any prefix found
                        // inside "pago20", including an empty prefix, passes the filter below on
                        // this side.
                        string vStrngComp = "pago20";
                        // Each entry of Any is a raw XML complement element; every one that passes
                        // the prefix filter can add totals and payment rows.
                        foreach (XmlElement element in Comprobante40.Complemento.Any)
                        {
                            // Prefix is the namespace prefix as written in the XML, empty for an
                            // unprefixed element; every tag name compared below is built from it.
                            nsprefix = element.Prefix;
                            // Taken together, the two tests admit every element except those whose
                            // prefix is exactly "tfd" or "registrofiscal". For example, "pago20"
                            // passes on the first test, "pago10" passes on the second, and "tfd"
                            // fails both.
                            if (vStrngComp.Contains(nsprefix) || !(vComplemento.Contains(nsprefix)))
                            {
                                // A colon is appended so the prefix can be joined to local names.
                                // With prefix "pago20" the search below is for "pago20:Totales",
                                // while an unprefixed element searches for plain "Totales".
                                if (nsprefix != "")
                                {
                                    nsprefix = nsprefix + ":";
                                }
                                else
                                {
                                    nsprefix = "";
                                }

                                #region Totales


                                // GetElementsByTagName matches the qualified name among all
                                // descendants of the complement element, at any depth, but not the
                                // element itself. A Totales written with a different prefix from
                                // its complement is not found.
                                XmlNodeList Totales = element.GetElementsByTagName(nsprefix + "Totales");
                                if (Totales.Count == 0) Totales = element.GetElementsByTagName(nsprefix + "Totales");

                                // Working copy of the master id. It is passed by ref to
                                // InsertGenericDOC, so after a second or later Pago it holds
                                // whatever that call leaves in it, and each payment row stores the
                                // current value as OperacionId.
                                int OperacionIdComplementoPago = IdgMaestra;
                                // Also passed by ref to InsertGenericDOC; nothing else in this
                                // method reads it.
                                int TransaccionTipoId = IdComprobante;
                                // Counts the Pago nodes already handled in this element. Zero
                                // marks the first payment, which updates gMaestra; each later
                                // value becomes the folio suffix. It restarts at zero for every
                                // complement element.
                                int nomdoc = 0;
                      

                                // One totals row is added per Totales node found, and none when
                                // the complement has no Totales.
                                foreach (XmlNode nodeTotales in Totales)
                                {

                                    // The key comes from the row count before adding. With 3 rows
                                    // already in ComplementosPagosTotales, this row gets CVE_ENC
                                    // and NUM_DOC 4. The same count-plus-one pattern is used for
                                    // every table in this method.
                                    int vidRow = data.Tables["ComplementosPagosTotales"].Rows.Count;
                                    // NewRow creates a detached row with the table's columns. It
                                    // is not counted until Rows.Add below, so the count taken
                                    // above stays valid while the row is filled.
                                    DataRow newRowTotales = data.Tables["ComplementosPagosTotales"].NewRow();

                                    newRowTotales["CVE_ENC"] = vidRow + 1;
                                    // The audit columns follow the same pattern in every table
                                    // here: creation time and user are set, the change and update
                                    // fields are left null, and the parent and block fields are
                                    // zero.
                                    newRowTotales["CVE_BLOQ"] = System.DBNull.Value;
                                    newRowTotales["NUM_DOC"] = vidRow + 1;
                                    newRowTotales["FHA_ALTA"] = System.DateTime.Now;
                                    newRowTotales["FHA_CAMBIO"] = System.DBNull.Value;
                                    // gUsuario.Login is the user name stamped on every row this
                                    // method creates.
                                    newRowTotales["USUARIO"] = gUsuario.Login;
                                    newRowTotales["ULTIMOUSR"] = System.DBNull.Value;
                                    newRowTotales["ACTUALIZADO"] = System.DBNull.Value;
                                    newRowTotales["NUMDOCPADRE"] = 0;
                                    newRowTotales["BLQPADRE"] = 0;
                                    newRowTotales["CONT_ENC"] = 1;

                                    // Totals are tied directly to the master id passed in, not to
                                    // any payment row.
                                    newRowTotales["OperacionId"] = OperacionIdComplementoPago;






                                    // Attributes are matched on their lowercased full Name, so
                                    // letter case in the XML does not matter. An attribute that
                                    // carries its own namespace prefix matches none of the cases.
                                    // Unknown attributes are skipped, and absent ones leave their
                                    // column unset.
                                    foreach (XmlAttribute attribut in nodeTotales.Attributes)
                                    {
                                        switch (attribut.Name.ToLower())
                                        {
                                            case "totalretencionesiva":
                                                // Values are assigned as the XML text. When a column
                                                // is not a string column, the DataRow converts the
                                                // text, and text it cannot convert throws into the
                                                // catch.
                                                newRowTotales["TotalRetencionesIVA"] = attribut.Value;
                                                break;
                                            case "totalretencionesisr":
                                                newRowTotales["TotalRetencionesISR"] = attribut.Value;
                                                break;
                                            case "totalretencionesieps":
                                                newRowTotales["TotalRetencionesIEPS"] = attribut.Value;
                                                break;
                                            case "totaltrasladosbaseiva16":
                                                newRowTotales["TotalTrasladosBaseIVA16"] = attribut.Value;
                                                break;
                                            case "totaltrasladosimpuestoiva16":
                                                newRowTotales["TotalTrasladosImpuestoIVA16"] = attribut.Value;
                                                break;
                                            case "totaltrasladosbaseiva8":
                                                newRowTotales["TotalTrasladosBaseIVA8"] = attribut.Value;
                                                break;
                                            case "totaltrasladosimpuestoiva8":
                                                newRowTotales["TotalTrasladosImpuestoIVA8"] = attribut.Value;
                                                break;
                                            case "totaltrasladosbaseiva0":
                                                newRowTotales["TotalTrasladosBaseIVA0"] = attribut.Value;
                                                break;
                                            case "totaltrasladosimpuestoiva0":
                                                newRowTotales["TotalTrasladosImpuestoIVA0"] = attribut.Value;
                                                break;
                                            case "totaltrasladosbaseivaexento":
                                                newRowTotales["TotalTrasladosBaseIVAExento"] = attribut.Value;
                                                break;
                                            case "montototalpagos":
                                                newRowTotales["MontoTotalPagos"] = attribut.Value;
                                                break;                                           
                                         

                                            default:
                                                break;

                                        }
                                    }

                                    // Adding through newRowTotales.Table reaches
                                    // ComplementosPagosTotales, the table that created the row.
                                    // After this, the next totals row sees a count one higher.
                                    newRowTotales.Table.Rows.Add(newRowTotales);
                                }
                                #endregion

                                #region Pago


                                // Every Pago descendant with the current prefix is loaded, in
                                // document order.
                                XmlNodeList Pago = element.GetElementsByTagName(nsprefix + "Pago");
                                if (Pago.Count == 0) Pago = element.GetElementsByTagName(nsprefix + "Pago");


                                // IdgMaestra is treated as 1-based: an id of 5 reads row index 4
                                // of gMaestra. An id of 0 or one past the last row throws. The
                                // UUID is read once per element and reused in every folio.
                                string variableUUId = data.Tables["gMaestra"].Rows[IdgMaestra - 1]["UUID"].ToString();
                               

                                // For each payment, the row is filled, the master record is
                                // updated or a new document is inserted, the row is added, and
                                // then its DoctoRelacionado and ImpuestosP children are loaded
                                // using the payment key.
                                foreach (XmlNode nodePago in Pago)
                                {
                                    // The +1 is applied once here, so vidRowPago is both this
                                    // payment's CVE_ENC and the value its children store as
                                    // OperacionId. It has to be computed before the row is added.
                                    int vidRowPago = data.Tables["ComplementosPagosPago"].Rows.Count + 1;
                                    DataRow newRowPago = data.Tables["ComplementosPagosPago"].NewRow();
                                    newRowPago["CVE_ENC"] = vidRowPago;
                                    newRowPago["CVE_BLOQ"] = System.DBNull.Value;
                                    newRowPago["NUM_DOC"] = vidRowPago;
                                    newRowPago["FHA_ALTA"] = System.DateTime.Now;
                                    newRowPago["FHA_CAMBIO"] = System.DBNull.Value;
                                    newRowPago["USUARIO"] = gUsuario.Login;
                                    newRowPago["ULTIMOUSR"] = System.DBNull.Value;
                                    newRowPago["ACTUALIZADO"] = System.DBNull.Value;
                                    newRowPago["NUMDOCPADRE"] = 0;
                                    newRowPago["BLQPADRE"] = 0;
                                    newRowPago["CONT_ENC"] = 1;
                                    // Every payment row is marked version "2.0", the same version
                                    // string passed to InsertGenericDOC.
                                    newRowPago["Version"] = "2.0";



                                    // Uses the same lowercased-name matching as the totals.
                                    // FechaPago and Monto read here are what the following branch
                                    // copies or converts.
                                    foreach (XmlAttribute attribut in nodePago.Attributes)
                                    {
                                        switch (attribut.Name.ToLower())
                                        {
                                            case "fechapago":
                                                newRowPago["FechaPago"] = attribut.Value;
                                                break;
                                            case "formadepagop":
                                                newRowPago["FormaDePagoP"] = attribut.Value;
                                                break;
                                            case "monedap":
                                                newRowPago["MonedaP"] = attribut.Value;
                                                break;
                                            case "tipocambiop":
                                                newRowPago["TipoCambioP"] = attribut.Value;
                                                break;
                                            case "monto":
                                                newRowPago["Monto"] = attribut.Value;
                                                break;
                                            case "numoperacion":
                                                newRowPago["NumOperacion"] = attribut.Value;
                                                break;
                                            case "rfcemisorctaord":
                                                newRowPago["RfcEmisorCtaOrd"] = attribut.Value;
                                                break;
                                            case "nombancoordext":
                                                newRowPago["NomBancoOrdExt"] = attribut.Value;
                                                break;
                                            case "ctaordenante":
                                                newRowPago["CtaOrdenante"] = attribut.Value;
                                                break;
                                            case "rfcemisorctaben":
                                                newRowPago["RfcEmisorCtaBen"] = attribut.Value;
                                                break;
                                            case "ctabeneficiario":
                                                newRowPago["CtaBeneficiario"] = attribut.Value;
                                                break;
                                            case "tipocadpago":
                                                newRowPago["TipoCadPago"] = attribut.Value;
                                                break;
                                            case "certpago":
                                                newRowPago["CertPago"] = attribut.Value;
                                                break;
                                            case "cadpago":
                                                newRowPago["CadPago"] = attribut.Value;
                                                break;
                                            case "sellopago":
                                                newRowPago["SelloPago"] = attribut.Value;
                                                break;


                                            default:
                                                break;


                                        }
                                    }


                                    // The first payment of the element reuses the existing master
                                    // record; every later payment gets its own record through
                                    // InsertGenericDOC.
                                    if (nomdoc == 0)
                                    {

                                        // The target is the table's last row, found by Count - 1.
                                        // The values are copied exactly as they sit in the payment
                                        // row.
                                        data.Tables["gMaestra"].Rows[(data.Tables["gMaestra"].Rows.Count) - 1]["FechaPago"] = newRowPago["FechaPago"];
                                        data.Tables["gMaestra"].Rows[(data.Tables["gMaestra"].Rows.Count) - 1]["MontoPago"] = newRowPago["Monto"];

                                    }
                                    else
                                    {
                                        // If the column already holds a DateTime, Convert returns
                                        // it unchanged. Text is parsed with the current culture,
                                        // and a value that cannot be converted throws into the
                                        // catch.
                                        DateTime FechaPago = System.Convert.ToDateTime(newRowPago["FechaPago"]);
                                        // Monto is converted the same way, so text such as
                                        // "1500.50" is read using the current culture's decimal
                                        // separator.
                                        Decimal Monto = System.Convert.ToDecimal(newRowPago["Monto"]);
                                        // The folio is the UUID plus the payment's position. With
                                        // UUID "ABC", the second Pago gets "ABC-1" and the third
                                        // gets "ABC-2".
                                        string folio = string.Format("{0}-{1}", variableUUId, nomdoc);

                                        // OperacionIdComplementoPago and TransaccionTipoId go by
                                        // ref, so InsertGenericDOC can replace them. Apart from
                                        // the UUID, folio, date, amount and version, the arguments
                                        // are fixed literals.
                                        InsertGenericDOC(ref OperacionIdComplementoPago, ref TransaccionTipoId, variableUUId, folio, false, 0.0, 0.0, 0.0, "", "", true, FechaPago, Monto, "2.0", "", "");



                                    }

                                    // Assigned after the branch, so the first payment stores
                                    // IdgMaestra and later payments store the value
                                    // InsertGenericDOC left in the variable.
                                    newRowPago["OperacionId"] = OperacionIdComplementoPago;
                                    // From here on the payment row counts in
                                    // ComplementosPagosPago, and vidRowPago is its key.
                                    newRowPago.Table.Rows.Add(newRowPago);





                                    // Iterates only the direct children of the Pago.
                                    // DoctoRelacionado and ImpuestosP are both recognised in this
                                    // loop; any other child is ignored.
                                    foreach (XmlNode nodeDoctoRelacionado in nodePago)
                                    {
                                        // Compared by qualified name, so the child must carry the
                                        // same prefix as the complement element. An unprefixed
                                        // DoctoRelacionado inside a prefixed complement is not
                                        // loaded.
                                        if (nodeDoctoRelacionado.Name == nsprefix + "DoctoRelacionado")
                                        {
                                            // Same count-plus-one key as the payments. This value
                                            // is reused below as OperacionId for the document's
                                            // own tax rows.
                                            int vidRowDoctoRelacionado = (data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Count) + 1;
                                            DataRow newRowDoctoRelacionado = data.Tables["ComplementosPagosDoctoRelacionado"].NewRow();
                                            newRowDoctoRelacionado["CVE_ENC"] = vidRowDoctoRelacionado;
                                            newRowDoctoRelacionado["CVE_BLOQ"] = System.DBNull.Value;
                                            newRowDoctoRelacionado["NUM_DOC"] = vidRowDoctoRelacionado;
                                            newRowDoctoRelacionado["FHA_ALTA"] = System.DateTime.Now;
                                            newRowDoctoRelacionado["FHA_CAMBIO"] = System.DBNull.Value;
                                            newRowDoctoRelacionado["USUARIO"] = gUsuario.Login;
                                            newRowDoctoRelacionado["ULTIMOUSR"] = System.DBNull.Value;
                                            newRowDoctoRelacionado["ACTUALIZADO"] = System.DBNull.Value;
                                            newRowDoctoRelacionado["NUMDOCPADRE"] = 0;
                                            newRowDoctoRelacionado["BLQPADRE"] = 0;
                                            newRowDoctoRelacionado["CONT_ENC"] = 1;


                                            // Links the related document to its payment through
                                            // the payment's CVE_ENC (vidRowPago).
                                            newRowDoctoRelacionado["OperacionId"] = vidRowPago;

                                            // Lowercased-name matching again; only the listed
                                            // attributes reach the row.
                                            foreach (XmlAttribute attribut in nodeDoctoRelacionado.Attributes)
                                            {
                                                switch (attribut.Name.ToLower())
                                                {
                                                    case "iddocumento":
                                                        // Only the document id is trimmed, so spaces around
                                                        // it in the XML are not stored. Convert.ToString of
                                                        // a string returns the same text.
                                                        newRowDoctoRelacionado["IdDocumento"] = Convert.ToString(attribut.Value).Trim();
                                                        break;
                                                    case "serie":
                                                        newRowDoctoRelacionado["Serie"] = attribut.Value;
                                                        break;
                                                    case "folio":
                                                        newRowDoctoRelacionado["Folio"] = attribut.Value;
                                                        break;
                                                    case "monedadr":
                                                        newRowDoctoRelacionado["MonedaDR"] = attribut.Value;
                                                        break;
                                                    case "equivalenciadr":
                                                        // The EquivalenciaDR attribute is stored in the
                                                        // TipoCambioDR column; no other attribute writes
                                                        // that column.
                                                        newRowDoctoRelacionado["TipoCambioDR"] = attribut.Value;
                                                        break;
                                                    case "numparcialidad":
                                                        newRowDoctoRelacionado["NumParcialidad"] = attribut.Value;
                                                        break;
                                                    case "impsaldoant":
                                                        newRowDoctoRelacionado["ImpSaldoAnt"] = attribut.Value;
                                                        break;
                                                    case "imppagado":
                                                        newRowDoctoRelacionado["ImpPagado"] = attribut.Value;
                                                        break;
                                                    case "impsaldoinsoluto":
                                                        newRowDoctoRelacionado["ImpSaldoInsoluto"] = attribut.Value;
                                                        break;
                                                    case "objetoimpdr":
                                                        newRowDoctoRelacionado["ObjetoImpDR"] = attribut.Value;
                                                        break;

                                                    default:
                                                        break;
                                                }
                                            }

                                            // The document row is added before its taxes are read.
                                            // Those tax rows link to it through
                                            // vidRowDoctoRelacionado, which was fixed before this
                                            // add.
                                            newRowDoctoRelacionado.Table.Rows.Add(newRowDoctoRelacionado);

                                            // Looks among the document's direct children for an
                                            // ImpuestosDR group.
                                            foreach (XmlNode nodeImpuestos in nodeDoctoRelacionado)
                                            {
                                                // Matched by qualified name, so the prefix must
                                                // agree with the complement element's prefix.
                                                if (nodeImpuestos.Name == nsprefix + "ImpuestosDR")
                                                {
                                                    // An empty ImpuestosDR adds no rows.
                                                    if (nodeImpuestos.HasChildNodes)
                                                    {
                                                        foreach (XmlNode node in nodeImpuestos)
                                                        {
                                                            // Handles document-level withholdings. Each child of
                                                            // RetencionesDR becomes one row, and the child's
                                                            // name is not checked.
                                                            if (node.Name == nsprefix + "RetencionesDR")
                                                            {
                                                                if (node.HasChildNodes)
                                                                {
                                                                    foreach (XmlNode node1 in node)
                                                                    {


                                                                        // Document-level and payment-level withholdings
                                                                        // share this table, so they also share one sequence
                                                                        // of keys.
                                                                        int vidRowRetencion = data.Tables["ComplementosPagosRetencion"].Rows.Count;
                                                                        System.Data.DataRow newRowRetencion = data.Tables["ComplementosPagosRetencion"].NewRow();
                                                                        newRowRetencion["CVE_ENC"] = vidRowRetencion + 1;
                                                                        newRowRetencion["CVE_BLOQ"] = System.DBNull.Value;
                                                                        newRowRetencion["NUM_DOC"] = vidRowRetencion + 1;
                                                                        newRowRetencion["FHA_ALTA"] = System.DateTime.Now;
                                                                        newRowRetencion["FHA_CAMBIO"] = System.DBNull.Value;
                                                                        newRowRetencion["USUARIO"] = gUsuario.Login;
                                                                        newRowRetencion["ULTIMOUSR"] = System.DBNull.Value;
                                                                        newRowRetencion["ACTUALIZADO"] = System.DBNull.Value;
                                                                        newRowRetencion["NUMDOCPADRE"] = 0;
                                                                        newRowRetencion["BLQPADRE"] = 0;
                                                                        newRowRetencion["CONT_ENC"] = 1;
                                      

                                                                        // Document-level withholdings point to the related
                                                                        // document's key, not to the payment.
                                                                        newRowRetencion["OperacionId"] = vidRowDoctoRelacionado;
                                                                        // The "DR" marker shows which parent OperacionId
                                                                        // refers to. Payment-level rows in the same table
                                                                        // store a payment key there, so a reader has to use
                                                                        // both columns to find the parent.
                                                                        newRowRetencion["Retencion"] = "DR";




                                                                        // ImpuestoDR is stored exactly as written in the
                                                                        // XML, as its code. The payment-level rows further
                                                                        // down translate the code into a name instead.
                                                                        foreach (XmlAttribute attribut in node1.Attributes)
                                                                        {
                                                                            switch (attribut.Name.ToLower())
                                                                            {
                                                                                case "basedr":
                                                                                    newRowRetencion["Base"] = attribut.Value;
                                                                                    break;
                                                                                case "impuestodr":
                                                                                    newRowRetencion["Impuesto"] = attribut.Value;
                                                                                    break;
                                                                                case "tipofactordr":
                                                                                    newRowRetencion["TipoFactor"] = attribut.Value;
                                                                                    break;
                                                                                case "tasaocuotadr":
                                                                                    newRowRetencion["TasaOCuota"] = attribut.Value;
                                                                                    break;
                                                                                case "importedr":
                                                                                    newRowRetencion["Importe"] = attribut.Value;
                                                                                    break;
                                                                                default:
                                                                                    break;
                                                                            }
                                                                        }
                                                                        // Each withholding row is added before the next
                                                                        // child is read, so the next row's count-based key
                                                                        // is one higher.
                                                                        newRowRetencion.Table.Rows.Add(newRowRetencion);
                                                                    }

                                                                }
                                                            }
                                                            // Checked separately from the RetencionesDR test, so
                                                            // each group is handled according to its own name.
                                                            // Each child of TrasladosDR becomes one transfer
                                                            // row, again without a name check.
                                                            if (node.Name == nsprefix + "TrasladosDR")
                                                            {
                                                                if (node.HasChildNodes)
                                                                {
                                                                    foreach (XmlNode node1 in node)
                                                                    {
                                                                     
                                                                        // Key taken from ComplementosPagosTraslado's count;
                                                                        // document-level and payment-level transfers share
                                                                        // this sequence.
                                                                        int vidRowTraslado = data.Tables["ComplementosPagosTraslado"].Rows.Count;
                                                                        DataRow newRowTraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                                                        newRowTraslado["CVE_ENC"] = vidRowTraslado + 1;
                                                                        newRowTraslado["CVE_BLOQ"] = System.DBNull.Value;
                                                                        newRowTraslado["NUM_DOC"] = vidRowTraslado + 1;
                                                                        newRowTraslado["FHA_ALTA"] = System.DateTime.Now;
                                                                        newRowTraslado["FHA_CAMBIO"] = System.DBNull.Value;
                                                                        newRowTraslado["USUARIO"] = gUsuario.Login;
                                                                        newRowTraslado["ULTIMOUSR"] = System.DBNull.Value;
                                                                        newRowTraslado["ACTUALIZADO"] = System.DBNull.Value;
                                                                        newRowTraslado["NUMDOCPADRE"] = 0;
                                                                        newRowTraslado["BLQPADRE"] = 0;
                                                                        newRowTraslado["CONT_ENC"] = 1;
                                                       


                                                                        // Like the withholdings, document-level transfers
                                                                        // link to vidRowDoctoRelacionado and carry the "DR"
                                                                        // marker.
                                                                        newRowTraslado["OperacionId"] = vidRowDoctoRelacionado;
                                                                        newRowTraslado["Traslado"] = "DR";
                                                                        foreach (XmlAttribute attribut in node1.Attributes)
                                                                        {
                                                                            switch (attribut.Name.ToLower())
                                                                            {
                                                                                case "basedr":
                                                                                    newRowTraslado["Base"] = attribut.Value;
                                                                                    break;
                                                                                case "impuestodr":
                                                                                    newRowTraslado["Impuesto"] = attribut.Value;
                                                                                    break;
                                                                                case "tipofactordr":
                                                                                    newRowTraslado["TipoFactor"] = attribut.Value;
                                                                                    break;
                                                                                case "tasaocuotadr":
                                                                                    newRowTraslado["TasaOCuota"] = attribut.Value;
                                                                                    break;
                                                                                case "importedr":
                                                                                    newRowTraslado["Importe"] = attribut.Value;
                                                                                    break;
                                                                                default:
                                                                                    break;
                                                                            }
                                                                        }
                                                                        // Added as each child is read, so every transfer
                                                                        // gets its own key.
                                                                        newRowTraslado.Table.Rows.Add(newRowTraslado);
                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }

                                        }

                                        // ImpuestosP is tested on the same Pago child as
                                        // DoctoRelacionado; any node can match only one of the two
                                        // names. Its tax rows link to the payment, not to a
                                        // document.
                                        if (nodeDoctoRelacionado.Name == nsprefix + "ImpuestosP")
                                        {
                                            if (nodeDoctoRelacionado.HasChildNodes)
                                            {
                                                // Walks the RetencionesP and TrasladosP groups
                                                // inside ImpuestosP; any other child is ignored.
                                                foreach (XmlNode node in nodeDoctoRelacionado)
                                                {
                                                    // Retenciones de Pago
                                                    if (node.Name == nsprefix + "RetencionesP")
                                                    {
                                                        // An empty RetencionesP adds no rows.
                                                        if (node.HasChildNodes)
                                                        {
                                                            // Every child of RetencionesP becomes a row, with no
                                                            // name check.
                                                            foreach (XmlNode node1 in node)
                                                            {
                                                                // Shares the withholding table's key sequence with
                                                                // the DR rows above.
                                                                int vidRowRetencion = data.Tables["ComplementosPagosRetencion"].Rows.Count;
                                                                System.Data.DataRow newRowRetencion = data.Tables["ComplementosPagosRetencion"].NewRow();
                                                                newRowRetencion["CVE_ENC"] = vidRowRetencion + 1;
                                                                newRowRetencion["CVE_BLOQ"] = System.DBNull.Value;
                                                                newRowRetencion["NUM_DOC"] = vidRowRetencion + 1;
                                                                newRowRetencion["FHA_ALTA"] = System.DateTime.Now;
                                                                newRowRetencion["FHA_CAMBIO"] = System.DBNull.Value;
                                                                newRowRetencion["USUARIO"] = gUsuario.Login;
                                                                newRowRetencion["ULTIMOUSR"] = System.DBNull.Value;
                                                                newRowRetencion["ACTUALIZADO"] = System.DBNull.Value;
                                                                newRowRetencion["NUMDOCPADRE"] = 0;
                                                                newRowRetencion["BLQPADRE"] = 0;
                                                                newRowRetencion["CONT_ENC"] = 1;
                                                    
                                                                // Payment-level withholdings store the payment's
                                                                // key, vidRowPago, together with the marker "P".
                                                                newRowRetencion["OperacionId"] = vidRowPago;
                                                                newRowRetencion["Retencion"] = "P";
                                                                foreach (XmlAttribute attribut in node1.Attributes)
                                                                {
                                                                    switch (attribut.Name.ToLower())
                                                                    {
                                                                        case "impuestop":
                                                                            // ImpuestoP is translated from its code: "001" is
                                                                            // stored as ISR, "002" as IVA and "003" as IEPS. Any
                                                                            // other code leaves Impuesto unset. Only ImpuestoP
                                                                            // and ImporteP are read for these withholdings.
                                                                            switch (attribut.Value.ToString())
                                                                            {
                                                                                case "001":
                                                                                    newRowRetencion["Impuesto"] = "ISR";
                                                                                    break;
                                                                                case "002":
                                                                                    newRowRetencion["Impuesto"] = "IVA";
                                                                                    break;
                                                                                case "003":
                                                                                    newRowRetencion["Impuesto"] = "IEPS";
                                                                                    break;
                                                                                default:
                                                                                    break;

                                                                            }
                                                                            break;
                                                                        case "importep":
                                                                            newRowRetencion["Importe"] = attribut.Value;
                                                                            break;
                                                                        default:
                                                                            break;
                                                                    }

                                                                }
                                                                // Added before the next child is read, so keys keep
                                                                // increasing by one.
                                                                newRowRetencion.Table.Rows.Add(newRowRetencion);

                                                            }
                                                        }

                                                    }
                                                    // Traslados de Pago
                                                    if (node.Name == nsprefix + "TrasladosP")
                                                    {
                                                        // An empty TrasladosP adds no rows.
                                                        if (node.HasChildNodes)
                                                        {
                                                            foreach (XmlNode node1 in node)
                                                            {
                                                                // Unlike the other tax groups, only children named
                                                                // TrasladoP with the current prefix are loaded here.
                                                                if (node1.Name == nsprefix + "TrasladoP")
                                                                {
                                                                    int vidRowTraslado = data.Tables["ComplementosPagosTraslado"].Rows.Count;
                                                                    DataRow newRowTraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                                                    newRowTraslado["CVE_ENC"] = vidRowTraslado + 1;
                                                                    newRowTraslado["CVE_BLOQ"] = System.DBNull.Value;
                                                                    newRowTraslado["NUM_DOC"] = vidRowTraslado + 1;
                                                                    newRowTraslado["FHA_ALTA"] = System.DateTime.Now;
                                                                    newRowTraslado["FHA_CAMBIO"] = System.DBNull.Value;
                                                                    newRowTraslado["USUARIO"] = gUsuario.Login;
                                                                    newRowTraslado["ULTIMOUSR"] = System.DBNull.Value;
                                                                    newRowTraslado["ACTUALIZADO"] = System.DBNull.Value;
                                                                    newRowTraslado["NUMDOCPADRE"] = 0;
                                                                    newRowTraslado["BLQPADRE"] = 0;
                                                                    newRowTraslado["CONT_ENC"] = 1;
                                                             


                                                                    // Payment-level transfers link to the payment key
                                                                    // and carry the "P" marker, the same way as the
                                                                    // payment withholdings.
                                                                    newRowTraslado["OperacionId"] = vidRowPago;
                                                                    newRowTraslado["Traslado"] = "P";
                                                                    foreach (XmlAttribute attribut in node1.Attributes)
                                                                    {
                                                                        switch (attribut.Name.ToLower())
                                                                        {
                                                                            case "impuestop":
                                                                                // Uses the same code translation as the
                                                                                // withholdings. For transfers, the base, factor type
                                                                                // and rate are also stored.
                                                                                switch (attribut.Value)
                                                                                {
                                                                                    case "001":
                                                                                        newRowTraslado["Impuesto"] = "ISR";
                                                                                        break;
                                                                                    case "002":
                                                                                        newRowTraslado["Impuesto"] = "IVA";
                                                                                        break;
                                                                                    case "003":
                                                                                        newRowTraslado["Impuesto"] = "IEPS";
                                                                                        break;

                                                                                    default:
                                                                                        break;
                                                                                }
                                                                                break;
                                                                            case "importep":
                                                                                newRowTraslado["Importe"] = attribut.Value;
                                                                                break;
                                                                            case "tipofactorp":
                                                                                newRowTraslado["TipoFactor"] = attribut.Value;
                                                                                break;
                                                                            case "tasaocuotap":
                                                                                newRowTraslado["TasaOCuota"] = attribut.Value;
                                                                                break;
                                                                            case "basep":
                                                                                newRowTraslado["Base"] = attribut.Value;
                                                                                break;
                                                                            default:
                                                                                break;
                                                                        }

                                                                    }
                                                                    // Each transfer row is added as soon as it is
                                                                    // filled.
                                                                    newRowTraslado.Table.Rows.Add(newRowTraslado);
                                                                }
                                                            }

                                                        }

                                                    }
                                                }
                                            }
                                        }
                                  
                                    }

                                    // Incremented after all children of the payment are loaded, so
                                    // the next Pago sees a non-zero nomdoc and takes the
                                    // InsertGenericDOC branch.
                                    nomdoc++;
                                }



                                #endregion







                            }




                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as a plain Exception carrying only the original
                // message. Rows added before the failure are not removed.
                throw new Exception(ex.Message);
            }
        }




        #endregion
    }
}
