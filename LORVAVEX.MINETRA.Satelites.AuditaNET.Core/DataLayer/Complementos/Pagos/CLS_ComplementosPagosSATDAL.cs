/*
 * Loads payment-complement data from stored XML documents into six related books: a header book,
 * plus Pago, DoctoRelacionado, Impuestos, Retencion and Traslado child books. It also keeps those
 * books' table columns and template field records in shape. actualizarComplementosPago walks a
 * DataTable of UUIDs and fetches each document's stored XML from the gMaestraSAT table. It parses
 * the XML by version, extracts payments with getPagos33 for version 3.3, and saves them through
 * CLS_gMaestraSAT_DAL.Save2CP, reporting progress and errors through the CallBack field.
 * GetXMLSinPagos returns tables with the uuid column that actualizarComplementosPago reads. The
 * AlterTipoFactorANDTasaOCuota and CheckFields methods resolve a template id, then add or retype
 * columns and insert template field records, using GetHeaderTableSchema to skip books whose table
 * cannot be resolved.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using VeldeTix.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LORVAVEX.PROCNASA.BackgroundTask;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos
{
    public class CLS_ComplementosPagosSATDAL : CLS_ComplementosPagosDAL
    {
        /// <summary>
        /// Receives every status event of actualizarComplementosPago: SHOWLOADING, then FINISHED,
        /// ERROR or CANCELLED, then HIDELOADING. That method calls it unconditionally on every
        /// path, so a caller must assign it before starting the load.
        /// </summary>
        public CLS_BackgroundCallBack CallBack = null;

        #region "Fields"
        /// <summary>
        /// One field-name object per book, exposed through the FieldName overrides below so the
        /// base DAL can resolve the column names of the six SAT books; each is created once per
        /// instance.
        /// </summary>
        private CLS_ComplementosPagosSATFieldsName fieldNames = new CLS_ComplementosPagosSATFieldsName();
        private CLS_PagoSATFieldsName fieldNames2 = new CLS_PagoSATFieldsName();
        private CLS_DoctoRelacionadoSATFieldsName fieldNames3 = new CLS_DoctoRelacionadoSATFieldsName();
        private CLS_ImpuestosSATFieldsName fieldNames4 = new CLS_ImpuestosSATFieldsName();
        private CLS_RetencionSATFieldsName fieldNames5 = new CLS_RetencionSATFieldsName();
        private CLS_TrasladoSATFieldsName fieldNames6 = new CLS_TrasladoSATFieldsName();

        /// <summary>
        /// These book names identify the six SAT payment-complement books.
        /// CLS_MAESTRA.GetHeaderTableName turns each name into the physical table used in the SQL
        /// below, and BookName2 to BookName6 also key the template lookups in dbCONF_BLOQ.
        /// </summary>
        public override string BookName { get { return "ComplementosPagosSAT"; } }
        public override string BookName2 { get { return "ComplementosPagosPagoSAT"; } }
        public override string BookName3 { get { return "ComplementosPagosDoctoRelacionadoSAT"; } }
        public override string BookName4 { get { return "ComplementosPagosImpuestosSAT"; } }
        public override string BookName5 { get { return "ComplementosPagosRetencionSAT"; } }
        public override string BookName6 { get { return "ComplementosPagosTrasladoSAT"; } }

        public override CLS_ComplementosPagosInfo.FieldNames FieldName { get { return fieldNames; } }
        public override CLS_Pago.FieldNames FieldName2 { get { return fieldNames2; } }
        public override CLS_DoctoRelacionado.FieldNames FieldName3 { get { return fieldNames3; } }
        public override CLS_Impuestos.FieldNames FieldName4 { get { return fieldNames4; } }
        public override CLS_Retencion.FieldNames FieldName5 { get { return fieldNames5; } }
        public override CLS_Traslado.FieldNames FieldName6 { get { return fieldNames6; } }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
        /// a'b becomes a''b. Null is returned as null, which string.Format renders as an empty
        /// literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Processes each row of dt by its uuid column: the stored XML is loaded, parsed and saved
        /// through Save2CP, one call per payment. A failure on one row is caught and recorded as
        /// "uuid: message", and the loop moves on. All collected messages are reported together in
        /// one ERROR event at the end.
        /// </summary>
        public void actualizarComplementosPago(DataTable dt)
        {
            // Used here only to resolve the physical table names of BookName2 to BookName6 for
            // each saved document.
            CLS_MAESTRA maestraDAL = new CLS_MAESTRA();

            try
            {
                // SHOWLOADING is paired with the HIDELOADING sent from the finally block, so the
                // caller's loading indicator is closed on every exit path, including exceptions.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING" });
                var bitacora = new CLS_BitacoraInfo();
                var generalConfigBal = new CLS_GeneralConfig_BAL();
                var generalConfigInfo = new CLS_GeneralConfig_Info();
                CLS_gMaestraInfo oGmaestraInfo = new CLS_gMaestraInfo();
                CLS_gMaestraSAT_BAL oGmaestraSAT_BAL = new CLS_gMaestraSAT_BAL();
                CLS_gMaestraSAT_DAL oGmaestraSAT_DAL = new CLS_gMaestraSAT_DAL();
                CLS_CompaniaBAL companiaBAL = new CLS_CompaniaBAL();
                // Company data, general configuration, default groupings and the company list are
                // loaded once before the loop. They are bundled into IOxml, the parser reused for
                // every row.
                CLS_CompaniaInfo compania = companiaBAL.GetCompaniaInfo();
                generalConfigInfo = generalConfigBal.GetGeneralConfigInfo();

                List<CLS_AgrupacionesInfo> AgrupacionesList = new CLS_AgrupacionesSAT_BAL().GetAgreupacionesDefault();
                List<CLS_CompConInfo> CompanyList = new Satelites.Guardata.Core.BusinessLayer.CLS_ComConBAL().GetEntityObjects();
                CLS_IoXML_BAL IOxml = new CLS_IoXML_BAL { FacturakInfo = compania, GralConfig = generalConfigInfo, AgrupacionesList = AgrupacionesList, CompanyList = CompanyList };


                List<string> listaUUIDs = new List<string>();
                string uuid = string.Empty;

                // Rows are processed only when the table has rows and a uuid column. A null or
                // empty table, or one without that column, falls straight through to the FINISHED
                // event.
                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("uuid"))
                {
                    // Rows are handled strictly in order; each runs inside its own try block, so
                    // an exception affects only the current row.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // pagoList and bitacora are reset for each row, so a version 3.2 document,
                        // or a row that fails early, never reuses payments or log data from the
                        // previous row.
                        List<CLS_PagoSATInfo> pagoList = new List<CLS_PagoSATInfo>();
                        bitacora = new CLS_BitacoraInfo();

                        string resultado = string.Empty;
                        try
                        {
                            DataRow dataRow = dt.Rows[i];
                            // uuid is set before anything else can fail, so the catch below can
                            // label the error with this row's UUID. After parsing, it is replaced
                            // by the UUID read from the XML itself.
                            uuid = dataRow["uuid"].ToString().Trim();

                            // Fetches the stored XML text of the document by its UUID from the
                            // gMaestraSAT table. A missing row or an empty value leaves xml empty,
                            // and the row is then skipped without error.
                            string queryGetXml = string.Format("SELECT {0} FROM {1} WHERE {2} = '{3}'", "XmlSAT", oGmaestraSAT_DAL.BookName, "UUIDSAT", EscapeSql(uuid));
                            object objGetXml = SqlHelper.ExecuteScalar(queryGetXml, ConnectionString);
                            string xml = "";
                            if (objGetXml != null) xml = objGetXml.ToString().Trim();

                            if (!string.IsNullOrEmpty(xml))
                            {
                                // Rows whose XML fails IsValid are skipped silently: they are
                                // neither saved nor listed among the errors.
                                if (IOxml.IsValid(xml, "Texto"))
                                {                        
                                    oGmaestraInfo = new CLS_gMaestraInfo();

                                    oGmaestraInfo.XML = xml;

                                    // A comprobante built from the bare XML info. It is then
                                    // passed to the version-specific CreategComprobanteObject call
                                    // below, which completes it from the parsed object.
                                    var gComprobanteSAT = CLS_IoXMLBAL.CreategComprobanteObject(null, oGmaestraInfo);

                                    var comprobante33 = new Comprobante();
                                    var comprobante32 = new Guardata.Core.EntityObjects.cfdv3_2.Comprobante();
                                    // Only the version string "3.3" gets payments extracted. Any
                                    // other version is parsed as 3.2 and leaves pagoList empty, so
                                    // such a document goes through the single Save2CP call below.
                                    var version = oGmaestraSAT_BAL.GetVersionComprobante(oGmaestraInfo.XML);

                                    if (version.Equals("3.3"))
                                    {
                                        comprobante33 = Comprobante.Deserialize(xml);
                                        oGmaestraInfo = IOxml.GetXMLInfo3_3(oGmaestraInfo, comprobante33, bitacora);
                                        IOxml.SetRetencionesLocales33(comprobante33);
                                        gComprobanteSAT = CLS_IoXML_BAL.CreategComprobanteObject3_3(gComprobanteSAT, comprobante33, xml, "Texto");

                                        uuid = oGmaestraInfo.uuid;
                                        // getPagos33 returns one CLS_PagoSATInfo per Pago element
                                        // found in the complement; an empty list sends the
                                        // document to the no-payment path.
                                        if (comprobante33 != null) pagoList = getPagos33(comprobante33);
                                    }
                                    else
                                    {
                                        // The 3.2 path builds the info object and the ISH tax data
                                        // but never fills pagoList.
                                        comprobante32 = Guardata.Core.EntityObjects.cfdv3_2.Comprobante.Deserialize(xml);
                                        oGmaestraInfo = IOxml.GetXMLInfo(oGmaestraInfo, comprobante32, bitacora);
                                        IOxml.SetImpuestoISH(ref oGmaestraInfo, comprobante32);
                                        gComprobanteSAT = CLS_IoXML_BAL.CreategComprobanteObject(gComprobanteSAT, comprobante32, xml, "Texto");

                                        uuid = oGmaestraInfo.uuid;
                                    }

                                    // Physical table names of the five child books, resolved for
                                    // each document and passed unchanged to every Save2CP call.
                                    var ComplementosPagosPagoSAT = maestraDAL.GetHeaderTableName(BookName2);
                                    var ComplementosPagosDoctoRelacionadoSAT = maestraDAL.GetHeaderTableName(BookName3);
                                    var ComplementosPagosImpuestosSAT = maestraDAL.GetHeaderTableName(BookName4);
                                    var ComplementosPagosRetencionSAT = maestraDAL.GetHeaderTableName(BookName5);
                                    var ComplementosPagosTrasladoSAT = maestraDAL.GetHeaderTableName(BookName6);

                                    // Num_doc is passed by reference to each Save2CP call for this
                                    // document, so a value set by one call is what the next call
                                    // receives.
                                    int Num_doc = 0;

                                    // With no payments, the document is saved once with an empty
                                    // list. The string returned on this path is not checked,
                                    // unlike in the loop below.
                                    if (pagoList.Count == 0)
                                    {
                                        var resultado2 = oGmaestraSAT_DAL.Save2CP(oGmaestraInfo, gComprobanteSAT, ComplementosPagosPagoSAT, ComplementosPagosDoctoRelacionadoSAT, ComplementosPagosImpuestosSAT, ComplementosPagosRetencionSAT, ComplementosPagosTrasladoSAT, ref Num_doc, pagoList);
                                    }
                                    else
                                    {
                                        // Counts the gMaestraSAT rows whose UUIDSAT starts with
                                        // this UUID, minus one, giving the offset for the suffixes
                                        // of extra payments. Example: a run that finds 1 row gets
                                        // i_temp 0, so payments 2 and 3 become UUID-1 and UUID-2.
                                        // A later run that finds 3 rows gets i_temp 2, and they
                                        // become UUID-3 and UUID-4.
                                        queryGetXml = string.Format("SELECT COUNT(*) - 1 FROM {0} WHERE {1} LIKE '{2}%'", "gMaestraSAT", "UUIDSAT", EscapeSql(uuid));
                                        object objGetXml2 = SqlHelper.ExecuteScalar(queryGetXml, ConnectionString);
                                        var i_temp = objGetXml2.ToString();
                                        // uuid_temp keeps the base UUID because oGmaestraInfo.uuid
                                        // is overwritten inside the loop; every suffix is built
                                        // from this saved value.
                                        var uuid_temp = oGmaestraInfo.uuid;
                                        for ( var ii = 0; ii < pagoList.Count; ii++)
                                        {
                                            // Each payment is saved in its own Save2CP call with a
                                            // one-item list. The first payment keeps the original
                                            // UUID.
                                            List<CLS_PagoSATInfo> pago = new List<CLS_PagoSATInfo>();
                                            pago.Add(pagoList[ii]);
                                            if (ii > 0)
                                            {
                                                // The suffixed UUID is set on both the info object
                                                // and the comprobante, so both carry the same
                                                // identifier in the saved row.
                                                oGmaestraInfo.uuid = uuid_temp + "-" + (ii + Convert.ToInt32(i_temp)).ToString();
                                                gComprobanteSAT.UUID = uuid_temp + "-" + (ii + Convert.ToInt32(i_temp)).ToString();
                                            }
                                            var resultado2 =  oGmaestraSAT_DAL.Save2CP(oGmaestraInfo, gComprobanteSAT, ComplementosPagosPagoSAT, ComplementosPagosDoctoRelacionadoSAT, ComplementosPagosImpuestosSAT, ComplementosPagosRetencionSAT, ComplementosPagosTrasladoSAT, ref Num_doc, pago);
                                            // A non-empty result from Save2CP is treated as an
                                            // error message and thrown. This skips the row's
                                            // remaining payments and records the row in
                                            // listaUUIDs.
                                            if (!string.IsNullOrEmpty(resultado2)) throw new Exception(resultado2);
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Per-row failures never reach the outer catch. The message is limited
                            // and SQL-escaped, then stored as a "uuid: message" entry, and
                            // processing continues with the next row.
                            resultado = Funciones.sqlEscape(Funciones.StringLimit(ex.Message, 400, "..."));
                            listaUUIDs.Add(string.Format("{0}: {1}", uuid, resultado));
                        }
                    }
                }

                // Any per-row failure turns the run into a single ERROR event whose detail joins
                // all entries with new lines. Only a run with no entries reports FINISHED.
                if (listaUUIDs.Count > 0) CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgDet = string.Format("ProcessData: {0}", string.Join(Environment.NewLine, listaUUIDs)) });
                else CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-row handler, such as while loading
                // configuration. If the background task has a cancellation pending, CANCELLED is
                // reported instead of ERROR.
                if (CallBack.CancellationPending) CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "CANCELLED" });
                else CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgDet = string.Format("ProcessData: {0}", ex.Message) });
            }
            finally
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDELOADING" });
            }
        }

        /// <summary>
        /// Obtiene los pagos de un objeto tipo Comprobante
        /// </summary>
        /// <param name="comprobante"></param>
        /// <returns></returns>
        private List<CLS_PagoSATInfo> getPagos33(Comprobante comprobante)
        {
            // Builds the payment list from the complement elements. Each non-tfd element is
            // searched for Pago nodes, and each Pago's attributes, DoctoRelacionado children and
            // Impuestos children are copied into objects. The list is recreated for every
            // complement element, so when several non-tfd elements exist, only the payments of the
            // last one are returned.
            List<CLS_PagoSATInfo> pagoList = new List<CLS_PagoSATInfo>();

            List<CLS_DoctoRelacionadoSATInfo> documentosRelacionados = new List<CLS_DoctoRelacionadoSATInfo>();
            List<CLS_ImpuestosSATInfo> impuestos = new List<CLS_ImpuestosSATInfo>();

            try
            {
                // A null comprobante is reported as an exception, not as an empty list.
                if (comprobante == null) throw new Exception("No se recibió el objeto comprobante.");

                // A complement with no content yields an empty payment list. This covers both a
                // null Any collection and an empty one.
                if (comprobante.Complemento.Any == null) return pagoList;
                if (comprobante.Complemento.Any.Count == 0) return pagoList;

                // Elements with the tfd prefix are skipped. For the rest, the element's prefix
                // plus a colon is put before every name searched. For example, a pago10 element is
                // searched for pago10:Pago, and an unprefixed one for plain Pago.
                string[] skipTags = { "tfd" };
                string tag = "";
                foreach (System.Xml.XmlElement xmlelement in comprobante.Complemento.Any)
                {
                    tag = xmlelement.Prefix;
                    if (skipTags.Contains(tag)) continue;
                    if (tag != "") tag += ":"; else tag = "";
                    pagoList = new List<CLS_PagoSATInfo>();

                    // GetElementsByTagName searches descendants only, so the complement element
                    // itself never matches here, even when it is named Pago.
                    System.Xml.XmlNodeList Nodes = xmlelement.GetElementsByTagName(tag + "Pago");

                    // Fallback for a complement element that is itself named pago10:Pago or
                    // Pago10:Pago with no matching descendants. The prefix switches to pagos10: or
                    // Pagos10: for this search and for every child name compared below.
                    if (Nodes.Count == 0 && (xmlelement.Name == "pago10:Pago" || xmlelement.Name == "Pago10:Pago"))
                    {
                        if (xmlelement.Name == "pago10:Pago")
                        {
                            tag = "pagos10:";
                            Nodes = xmlelement.GetElementsByTagName("pagos10:Pago");
                        }
                        else
                        {
                            tag = "Pagos10:";
                            Nodes = xmlelement.GetElementsByTagName("Pagos10:Pago");
                        }
                    }

                    // Each Pago node yields one CLS_PagoSATInfo. Attribute names are compared in
                    // lower case, so FechaPago and fechapago both match; unlisted attributes are
                    // ignored, and values are kept as strings.
                    foreach (System.Xml.XmlNode xNode in Nodes)
                    {
                        CLS_PagoSATInfo pago = new CLS_PagoSATInfo();

                        /*attributes */
                        foreach (System.Xml.XmlAttribute attrs in xNode.Attributes)
                        {							
                            switch (attrs.Name.ToLower())
                            {
                                case "fechapago":
                                    pago.FechaPago = attrs.Value;
                                    break;

                                case "formadepagop":
                                    pago.FormaDePagoP = attrs.Value;
                                    break;

                                case "monedap":
                                    pago.MonedaP = attrs.Value;
                                    break;

                                case "tipocambiop":
                                    pago.TipoCambioP = attrs.Value;
                                    break;

                                case "monto":
                                    pago.Monto = attrs.Value;
                                    break;

                                case "numoperacion":
                                    pago.NumOperacion = attrs.Value;
                                    break;

                                case "rfcemisorctaord":
                                    pago.RfcEmisorCtaOrd = attrs.Value;
                                    break;

                                case "nombancoordext":
                                    pago.NomBancoOrdExt = attrs.Value;
                                    break;

                                case "ctaordenante":
                                    pago.CtaOrdenante = attrs.Value;
                                    break;

                                case "rfcemisorctaben":
                                    pago.RfcEmisorCtaBen = attrs.Value;
                                    break;

                                case "ctabeneficiario":
                                    pago.CtaBeneficiario = attrs.Value;
                                    break;

                                case "tipocadpago":
                                    pago.TipoCadPago = attrs.Value;
                                    break;

                                case "certpago":
                                    pago.CertPago = attrs.Value;
                                    break;

                                case "cadpago":
                                    pago.CadPago = attrs.Value;
                                    break;

                                case "sellopago":
                                    pago.SelloPago = attrs.Value;
                                    break;
                            }
                        }

                        // Only direct children named with the current prefix plus DoctoRelacionado
                        // are read. Each becomes one document, added both to pago.Documentos and
                        // to the local documentosRelacionados list.
                        pago.Documentos = new List<CLS_DoctoRelacionado>();
                        documentosRelacionados = new List<CLS_DoctoRelacionadoSATInfo>();
                        foreach (System.Xml.XmlNode childXMLNode in xNode.ChildNodes)
                        {                            
                            if (childXMLNode.Name != tag + "DoctoRelacionado") continue;

                            CLS_DoctoRelacionadoSATInfo documento = new CLS_DoctoRelacionadoSATInfo();

                            foreach (System.Xml.XmlAttribute attrs in childXMLNode.Attributes)
                            {
                                switch (attrs.Name.ToLower())
                                {
                                    case "iddocumento":
                                        documento.IdDocumento = attrs.Value;
                                        break;

                                    case "serie":
                                        documento.Serie = attrs.Value;
                                        break;

                                    case "folio":
                                        documento.Folio = attrs.Value;
                                        break;

                                    case "monedadr":
                                        documento.MonedaDR = attrs.Value;
                                        break;

                                    case "tipocambiodr":
                                        documento.TipoCambioDR = attrs.Value;
                                        break;

                                    case "metododepagodr":
                                        documento.MetodoDePagoDR = attrs.Value;
                                        break;

                                    case "numparcialidad":
                                        documento.NumParcialidad = attrs.Value;
                                        break;

                                    case "impsaldoant":
                                        documento.ImpSaldoAnt = attrs.Value;
                                        break;

                                    case "imppagado":
                                        documento.ImpPagado = attrs.Value;
                                        break;

                                    case "impsaldoinsoluto":
                                        documento.ImpSaldoInsoluto = attrs.Value;
                                        break;
                                }
                            }
                            pago.Documentos.Add(documento);
                            documentosRelacionados.Add(documento);
                        }

                        // Direct Impuestos children are read the same way. Each yields one
                        // CLS_ImpuestosSATInfo holding its two totals and the Retencion and
                        // Traslado elements found below it.
                        pago.Impuestos = new List<CLS_Impuestos>();
                        impuestos = new List<CLS_ImpuestosSATInfo>();
                        foreach (System.Xml.XmlNode childXMLNode in xNode.ChildNodes)
                        {
                            if (childXMLNode.Name != tag + "Impuestos") continue;

                            CLS_ImpuestosSATInfo impuesto = new CLS_ImpuestosSATInfo();

                            foreach (System.Xml.XmlAttribute attrs in childXMLNode.Attributes)
                            {
                                switch (attrs.Name.ToLower())
                                {
                                    case "totalimpuestosretenidos":
                                        impuesto.TotalImpuestosRetenidos = attrs.Value;                                        
                                        break;

                                    case "totalimpuestostrasladados":
                                        impuesto.TotalImpuestosTrasladados = attrs.Value;
                                        break;
                                }
                            }

                            // Retencion and Traslado elements are read from anywhere under the
                            // Impuestos node (inside its Retenciones and Traslados). Both lists are
                            // created whenever the node has children.
                            if (childXMLNode.HasChildNodes)
                            {
                                impuesto.Retenciones = new List<CLS_Retencion>();
                                foreach (System.Xml.XmlNode childXMLNode2 in ((System.Xml.XmlElement)childXMLNode).GetElementsByTagName(tag + "Retencion"))
                                {
                                    if (childXMLNode2.Name != tag + "Retencion") continue;

                                    var retencion = new CLS_RetencionSATInfo();

                                    foreach (System.Xml.XmlAttribute attrs in childXMLNode2.Attributes)
                                    {
                                        switch (attrs.Name.ToLower())
                                        {
                                            case "impuesto":
                                                // Impuesto codes 001, 002 and 003 are stored as ISR,
                                                // IVA and IEPS. Any other code leaves Impuesto
                                                // unset, while Importe is still copied.
                                                switch (attrs.Value.ToString())
                                                {
                                                    case "001": retencion.Impuesto = "ISR"; break;
                                                    case "002": retencion.Impuesto = "IVA"; break;
                                                    case "003": retencion.Impuesto = "IEPS"; break;
                                                    default: break;
                                                }
                                                break;

                                            case "importe":                                                
                                                retencion.Importe = attrs.Value;
                                                break;

                                            default: break;
                                        }
                                    }
                                    // Every matched Retencion element is added, even one whose
                                    // attributes were all unrecognised.
                                    impuesto.Retenciones.Add( retencion );
                                }
                            }

                            if (childXMLNode.HasChildNodes)
                            {
                                impuesto.Traslados = new List<CLS_Traslado>();
                                // Traslado entries also keep TipoFactor and TasaOCuota, which the
                                // Retencion entries above do not read.
                                foreach (System.Xml.XmlNode childXMLNode2 in ((System.Xml.XmlElement)childXMLNode).GetElementsByTagName(tag + "Traslado"))
                                {
                                    if (childXMLNode2.Name != tag + "Traslado") continue;

                                    var traslado = new CLS_TrasladoSATInfo();

                                    foreach (System.Xml.XmlAttribute attrs in childXMLNode2.Attributes)
                                    {
                                        switch (attrs.Name.ToLower())
                                        {
                                            case "impuesto":
                                                switch (attrs.Value.ToString())
                                                {
                                                    case "001": traslado.Impuesto = "ISR"; break;
                                                    case "002": traslado.Impuesto = "IVA"; break;
                                                    case "003": traslado.Impuesto = "IEPS"; break;
                                                    default: break;
                                                }
                                                break;

                                            case "importe":
                                                traslado.Importe = attrs.Value;
                                                break;

                                            case "tipofactor":
                                                traslado.TipoFactor = attrs.Value;
                                                break;

                                            case "tasaocuota":
                                                traslado.TasaOCuota = attrs.Value;
                                                break;

                                            default: break;
                                        }
                                    }
                                    impuesto.Traslados.Add(traslado);
                                }
                            }
                            
                            // The Impuestos entry is added even when its node has no children; in
                            // that case its Retenciones and Traslados lists stay unassigned.
                            pago.Impuestos.Add(impuesto);
                            impuestos.Add(impuesto);
                        }


                        // Payments are appended in document order, which is the order
                        // actualizarComplementosPago uses to give the UUID suffixes.
                        pagoList.Add(pago);
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new exception carrying only the original message.
                // actualizarComplementosPago then records it under the current UUID.
                throw new Exception(ex.Message);
            }

            return pagoList;
        }

        /// <summary>
        /// Returns Num_doc and UUIDSAT, aliased UUID, for the GMAESTRASAT rows whose UUID matches
        /// exactly; an unknown UUID gives an empty table. This overload filters by UUID only and
        /// does not look at the payment tables.
        /// </summary>
        public DataTable GetXMLSinPagos(string UUIDSAT)
        {
            try
            {
                string query = string.Format(""
                    + "SELECT {1},{2} AS UUID "
                    + "FROM GMAESTRASAT "
                    + "WHERE UUIDSAT = '{0}' "
                    , EscapeSql(UUIDSAT)
                    , "Num_doc"
                    , "UUIDSAT"
                );

                return SqlHelper.ExecuteDatatable(query, ConnectionString);
            }
            catch(Exception ex)
            {
                throw new Exception(string.Format("GetXMLSinPagos: {0}", ex.Message));                
            }
        }

        /// <summary>
        /// Lists the Num_doc and uuid of stored documents with no row in the Pago child table: the
        /// LEFT JOIN keeps gMaestraSAT rows whose join finds nothing. A row must also have type
        /// pago, a positive Num_doc, the given year, the month name from GetMonth, the given
        /// origin, and non-null XML.
        /// </summary>
        public DataTable GetXMLSinPagos(int Year, int Month, string Origin)
        {
            try
            {
                // Used only to resolve the physical name of the Pago child table for the join.
                var maestraBAL = new CLS_MAESTRA { ConnectionString = ConnectionString };

                StringBuilder strB = new StringBuilder();
                // {3} is the gMaestraSAT table, {4} is the Pago child table, and {5} is its
                // OperacionIdSAT link to Num_doc. Month is turned into its Spanish name so it
                // matches the text stored in MesSAT.
                strB.Append(
                    string.Format(""
                    + "SELECT "
                    + "      GM.{0}, "
                    + "      GM.{1} AS uuid "
                    + "FROM "
                    + "      {3} GM "
                    + "      LEFT JOIN {4} COMPL ON (GM.{0} = COMPL.{5}) "
                    + "WHERE "
                    + "      GM.{6} = 'pago' "
                    + "      AND GM.{0} > 0 "
                    + "      AND GM.{7} = '{8}' "
                    + "      AND GM.{9} = '{10}' "
                    + "      AND GM.{11} = '{12}' "
                    + "      AND COMPL.{5} IS NULL "
                    + "      AND GM.{2} IS NOT NULL;"
                    , "Num_doc"
                    , "UUIDSAT"
                    , "XmlSAT"
                    , new CLS_gMaestraSAT_DAL().BookName
                    , maestraBAL.GetHeaderTableName(new CLS_ComplementosPagosSATDAL().BookName2)
                    , "OperacionIdSAT"
                    , "TipoComprobanteSAT"
                    , "AnioSAT", Year
                    , "MesSAT", GetMonth(Month)
                    , "OrigenSAT", EscapeSql(Origin))
                    );

                return SqlHelper.ExecuteDatatable(strB.ToString(), ConnectionString, 999);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetXMLSinPagos: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps 1 to 12 onto Spanish month names, e.g. 3 gives Marzo. Zero, 13 or any other value
        /// outside that range fails the array index, and the error is rethrown with a GetMonth:
        /// prefix.
        /// </summary>
        public string GetMonth(int Month)
        {
            try
            {
                string[] monthList = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };
                return monthList[Month-1];
            }
            catch(Exception ex)
            {
                throw new Exception(string.Format("GetMonth: {0}",ex.Message));
            }
        }

        /// <summary>
        /// For the Retencion book, finds the TEXTO fields named TasaOCuota and TipoFactor in
        /// section E of the book's template. It converts their float column to NVARCHAR(50) through
        /// AlterTable and removes their dbDOC_NUM03 rows through DeleteFieldTemplate. A book that
        /// GetBook cannot find makes it a no-op.
        /// </summary>
        public void AlterTipoFactorANDTasaOCuota()
        {
            try
            {
                string BookName = "ComplementosPagosRetencionSAT";
                CLS_Book oBook = new CLS_Book();
                // The book name is fixed locally, so this method always works on the Retencion
                // book, whatever the BookName overrides return.
                CLS_BookInfo oBookInfo = oBook.GetBook(BookName);

                if (oBookInfo != null)
                {
                    CoreFoundation.eBook.BusinessLayer.CLS_Template oTemplate = new CoreFoundation.eBook.BusinessLayer.CLS_Template(oBookInfo.TemplateId);

                    foreach (CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields oBookField in oTemplate.Fields)
                    {
                        // The non-short-circuit & evaluates all three comparisons. SectionType is
                        // compared through its string form against "E".
                        if (oBookField.SectionType.ToString() == "E"
                            & oBookField.FieldType == "TEXTO"
                            & oBookField.FieldName == "TasaOCuota") 
                        {
                            // Because AlterTable changes only float columns, repeating this on a
                            // column already converted leaves it unchanged.
                            AlterTable(BookName, "TasaOCuota", 50);
                            DeleteFieldTemplate(oTemplate.Id, "TasaOCuota");
                        }

                        if (oBookField.SectionType.ToString() == "E"
                            & oBookField.FieldType == "TEXTO"
                            & oBookField.FieldName == "TipoFactor")
                        {
                            AlterTable(BookName, "TipoFactor", 50);
                            DeleteFieldTemplate(oTemplate.Id, "TipoFactor");
                        }
                    }
                }                
            }
            catch(Exception ex)
            {
                throw new Exception("CLS_ComplementosPagosSATDAL.AlterTipoFactorANDTasaOCuota: " + ex.Message);
            }
        }

        /// <summary>
        /// Changes the column's type to NVARCHAR(FieldSize) only when INFORMATION_SCHEMA reports it
        /// as float, so a second run is a no-op. An unresolved header table skips the statement
        /// entirely. Example: AlterTable(book, "TipoFactor", 50) yields ALTER COLUMN [TipoFactor]
        /// NVARCHAR(50).
        /// </summary>
        public void AlterTable(string BookName, string FieldName, int FieldSize)
        {
            try
            {
                CLS_MAESTRA maestraDAL = new CLS_MAESTRA { ConnectionString = ConnectionString };
                var headerTableName = maestraDAL.GetHeaderTableName(BookName);

                if (!string.IsNullOrEmpty(headerTableName))
                {
                    StringBuilder strB = new StringBuilder();
                    strB.AppendLine("IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME='" + headerTableName + "') AND (COLUMN_NAME='" + EscapeSql(FieldName) + "') and (DATA_TYPE ='float')) BEGIN");
                    strB.AppendLine("	ALTER TABLE " + headerTableName);
                    // Closing brackets in the name are doubled because the column is written as a
                    // bracketed identifier; a null name is formatted as empty.
                    strB.AppendLine(string.Format("	ALTER COLUMN [{0}] NVARCHAR({1});", FieldName == null ? null : FieldName.Replace("]", "]]"), FieldSize));
                    strB.AppendLine("END");
                    strB.AppendLine("");

                    SqlHelper.ExecuteNonQuery(strB.ToString(), ConnectionString, 99);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_ComplementosPagosSATDAL.AlterTable: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the dbDOC_NUM03 rows for the given template id and column name. When no row
        /// matches, the DELETE simply affects nothing.
        /// </summary>
        public void DeleteFieldTemplate(int TemplateID, string FieldName)
        {
            try
            {
                StringBuilder strB = new StringBuilder();
                strB.AppendLine(string.Format("DELETE FROM dbDOC_NUM03 WHERE PLANTILLA ={0} AND NOM_COL ='{1}'", TemplateID, EscapeSql(FieldName)));

                SqlHelper.ExecuteNonQuery(strB.ToString(), ConnectionString, 99);
            }
            catch (Exception ex)
            {
                throw new Exception("CLS_ComplementosPagosSATDAL.DeleteFieldTemplate: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the active (estatus 'A') template id registered for the Pago book in dbCONF_BLOQ
        /// on the system connection, then runs the Version field check. A null result converts to
        /// 0, which the header check treats as no template.
        /// </summary>
        public void CheckFieldsPagosPagosSAT()
        {
            try
            {
                var _query = string.Format("select CVE_DOC from dbCONF_BLOQ where (des_bloq='{0}')and(estatus='A');", this.BookName2);
                var templateId = Convert.ToInt32(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));

                this.CheckFieldsHeaderPagosPagoSAT(this.BookName2, templateId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Ensures the Pago book has a Version text field. Its CLS_DOC_GRL01 record is looked up by
        /// name and template id. When none exists, a varchar(50) column is added to the Pago table
        /// and a new record is inserted, and Insert's result is returned. An existing record is
        /// only changed in memory, and 0 is returned; a missing schema or template id also returns
        /// 0.
        /// </summary>
        private int CheckFieldsHeaderPagosPagoSAT(string BookName, int TemplateId)
        {

            int resultado_operacion;
            string _query, _campo, _new_col, _col_update;
            DataTable _tableSchema;
            CLS_DOC_GRL01 _footer;
            CLS_DOC_GRL01[] _charSet;
            bool _hasChange = false;
            _tableSchema = this.GetHeaderTableSchema(BookName);
            _new_col = "";
            _query = "select CAST(SERVERPROPERTY('productversion') AS VARCHAR)";
            var _serverVersion = "9.02";
            CoreFoundation.eBook.BusinessLayer.CLS_Template oCLS_Template;
            try
            {
                _serverVersion = Convert.ToString(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999));
            }
            catch (Exception ex)
            {

            }
            oCLS_Template = new CoreFoundation.eBook.BusinessLayer.CLS_Template();

            if (_tableSchema != null && _tableSchema.Columns.Count > 0 && TemplateId > 0)
            {
                try
                {
                    #region "Version"

                    _campo = "Version";
                    _col_update = string.Format("[{0}] varchar(50)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    // The search uses only Nombre and Cve_Doc, so at most one record per field
                    // name and template is expected; only the first match is used.
                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    // The layout and flag values are fixed and match those used for every field
                    // these methods create. They are written before the Id test, so a newly
                    // inserted record carries them.
                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    // An Id_Dato01 of 0 is taken as the sign that no saved record exists, so the
                    // column is created and the record inserted only in that case.
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName2);
                            // The column goes into the Pago table resolved from BookName2, not
                            // from the BookName parameter, and the ALTER runs on the system
                            // connection string.
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                        }

                        resultado_operacion = _footer.Insert();
                        return resultado_operacion;
                    }

                    #endregion
                    return 0;
                }
                catch (Exception ex2)
                {
                    // The rethrown message includes the last SQL text held in _query. That is the
                    // server-version query unless an ALTER was already built.
                    throw new Exception("Error: Al intentar ejecutar el siguiente script: " + _query + " \n " + ex2.Message);
                }
            }
            else return 0;
        }

        /// <summary>
        /// The same template lookup as CheckFieldsPagosPagosSAT, for the Traslado book, followed by
        /// its header check.
        /// </summary>
        public void CheckFieldsPagosTrasladoSAT()
        {
            try
            {
                var _query = string.Format("select CVE_DOC from dbCONF_BLOQ where (des_bloq='{0}')and(estatus='A');", this.BookName6);
                var templateId = Convert.ToInt32(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));

                this.CheckFieldsHeaderPagosTrasladoSAT(this.BookName6, templateId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds a Traslado text field and rebuilds Base as a numeric field on the Traslado book.
        /// Unlike the Version check, this returns 1 whenever the schema and template id are
        /// present, whether or not anything changed.
        /// </summary>
        private int CheckFieldsHeaderPagosTrasladoSAT(string BookName, int TemplateId)
        {

            int resultado_operacion;
            string _query, _campo, _new_col, _col_update;
            DataTable _tableSchema;
            CLS_DOC_GRL01 _footer;
            CLS_DOC_GRL01[] _charSet;
            CLS_Doc_Num03 num_field;
            CLS_Doc_Num03[] _f_num;
            bool _hasChange = false;
            _tableSchema = this.GetHeaderTableSchema(BookName);
            _new_col = "";
            _query = "select CAST(SERVERPROPERTY('productversion') AS VARCHAR)";
            var _serverVersion = "9.02";
            CoreFoundation.eBook.BusinessLayer.CLS_Template oCLS_Template;
            try
            {
                _serverVersion = Convert.ToString(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999));
            }
            catch (Exception ex)
            {

            }
            oCLS_Template = new CoreFoundation.eBook.BusinessLayer.CLS_Template();

            if (_tableSchema != null && _tableSchema.Columns.Count > 0 && TemplateId > 0)
            {
                try
                {
                    #region "Traslado"

                    _campo = "Traslado";
                    _col_update = string.Format("[{0}] varchar(200)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName6);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                        }

                        resultado_operacion = _footer.Insert();
                    }
                    #endregion

                    #region "Base"

                    // Base is handled as numeric. Any CLS_DOC_GRL01 record named Base is deleted
                    // and its column dropped, then a CLS_Doc_Num03 record is ensured and a float
                    // column is added if missing.
                    _campo = "Base";
                    _col_update = string.Format("[{0}] float", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else
                    {
                        _charSet[0].Delete();

                        CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                        string hTable = _temporalMAESTRA.GetHeaderTableName(BookName6);

                        // COL_LENGTH returns NULL for a missing column, so the drop runs only when
                        // Base exists. This statement runs on the instance ConnectionString, not
                        // on the system one.
                        _query = "IF COL_LENGTH('" + hTable + "', '" + _campo + "') IS NOT NULL \n";
                        _query += "BEGIN \n";
                        _query += "alter table " + hTable + " drop column " + _campo + " \n";
                        _query += "END \n";

                        SqlHelper.ExecuteNonQuery(_query, this.ConnectionString, 9999);
                    }

                    num_field = new CLS_Doc_Num03();
                    num_field.Nombre = _campo;
                    num_field.Cve_Doc = TemplateId;
                    _f_num = CLS_Doc_Num03.SimpleHelp_FindBy(num_field);

                    // A fresh CLS_Doc_Num03 is used when no numeric record matches. The Id_Num
                    // test below decides whether it is inserted.
                    if (_f_num == null || _f_num.Length == 0) num_field = new CLS_Doc_Num03();
                    else num_field = _f_num[0];

                    num_field.C_Num = 0;
                    num_field.Coord_X = 5;
                    num_field.Coord_Y = 440;
                    num_field.Cve_Doc = TemplateId;
                    num_field.Dato_Num = _campo;
                    num_field.Documentacion = "";
                    num_field.Idx_Tab = 160;
                    num_field.Llave = "No";
                    num_field.Nombre = _campo;
                    num_field.Nom_Col = _campo;
                    num_field.O_Num = '1';
                    num_field.Oculto = "No";
                    num_field.Plantilla = TemplateId;
                    num_field.Rel_Def = '1';
                    num_field.Tipo_Sec = 'E';
                    num_field.Width = 112;

                    if (num_field.Id_Num == 0)
                    {
                        // The numeric record is inserted only when none was found; an existing one
                        // is only updated in memory.
                        resultado_operacion = num_field.Insert();
                    }

                    //ADD if not exists
                    CLS_MAESTRA _temporalMAESTRA2 = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                    string hTable2 = _temporalMAESTRA2.GetHeaderTableName(BookName6);

                    // Adds Base as float only when COL_LENGTH shows it missing. Running the check
                    // again, or right after the drop above, therefore still leaves exactly one
                    // float column.
                    _query = 
                    _query = "IF COL_LENGTH('" + hTable2 + "', '" + _campo + "') IS NULL \n";
                    _query += "BEGIN \n";
                    _query += "alter table " + hTable2 + " add " + _col_update + " \n";
                    _query += "END \n";
                    SqlHelper.ExecuteNonQuery(_query, this.ConnectionString, 9999);

                    #endregion
                    // Returns 1 whenever the schema and template id checks passed, whether or not
                    // any column or record was added.
                    return 1;
                }
                catch (Exception ex2)
                {
                    throw new Exception("Error: Al intentar ejecutar el siguiente script: " + _query + " \n " + ex2.Message);
                }
            }
            else return 0;
        }

        /// <summary>
        /// The same template lookup as the other checks, for the DoctoRelacionado book.
        /// </summary>
        public void CheckFieldsDoctoRelacionadoSAT()
        {
            try
            {
                var _query = string.Format("select CVE_DOC from dbCONF_BLOQ where (des_bloq='{0}')and(estatus='A');", this.BookName3);
                var templateId = Convert.ToInt32(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));

                this.CheckFieldsHeaderDoctoRelacionadoSAT(this.BookName3, templateId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds an ObjetoImpDR text field, with a varchar(200) column in the DoctoRelacionado
        /// table, when its template record is missing. Returns 1 whenever the schema and template
        /// id are present, and 0 otherwise.
        /// </summary>
        private int CheckFieldsHeaderDoctoRelacionadoSAT(string BookName, int TemplateId)
        {

            int resultado_operacion;
            string _query, _campo, _new_col, _col_update;
            DataTable _tableSchema;
            CLS_DOC_GRL01 _footer;
            CLS_DOC_GRL01[] _charSet;
            bool _hasChange = false;
            _tableSchema = this.GetHeaderTableSchema(BookName);
            _new_col = "";
            _query = "select CAST(SERVERPROPERTY('productversion') AS VARCHAR)";
            var _serverVersion = "9.02";
            CoreFoundation.eBook.BusinessLayer.CLS_Template oCLS_Template;
            try
            {
                _serverVersion = Convert.ToString(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999));
            }
            catch (Exception ex)
            {

            }
            oCLS_Template = new CoreFoundation.eBook.BusinessLayer.CLS_Template();

            if (_tableSchema != null && _tableSchema.Columns.Count > 0 && TemplateId > 0)
            {
                try
                {
                    #region "ObjetoImpDR"

                    _campo = "ObjetoImpDR";
                    _col_update = string.Format("[{0}] varchar(200)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            // The table comes from BookName3, so this check always targets the
                            // DoctoRelacionado table.
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName3);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                            
                        }
                        
                        resultado_operacion = _footer.Insert();
                    }

                    #endregion
                    return 1;
                }
                catch (Exception ex2)
                {
                    throw new Exception("Error: Al intentar ejecutar el siguiente script: " + _query + " \n " + ex2.Message);
                }
            }
            else return 0;
        }

        /// <summary>
        /// The same template lookup as the other checks, for the Retencion book.
        /// </summary>
        public void CheckFieldsPagosRetencionSAT()
        {
            try
            {
                var _query = string.Format("select CVE_DOC from dbCONF_BLOQ where (des_bloq='{0}')and(estatus='A');", this.BookName5);
                var templateId = Convert.ToInt32(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString));

                this.CheckFieldsHeaderPagosRetencionSAT(this.BookName5, templateId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Ensures the Retencion, TipoFactor and TasaOCuota text fields and a Base numeric field
        /// for the Retencion book. Each is added with its column only when its record is missing.
        /// TipoFactor and TasaOCuota are created as varchar(200), while
        /// AlterTipoFactorANDTasaOCuota converts float columns of those names to NVARCHAR(50).
        /// </summary>
        private int CheckFieldsHeaderPagosRetencionSAT(string BookName, int TemplateId)
        {

            int resultado_operacion;
            string _query, _campo, _new_col, _col_update;
            DataTable _tableSchema;
            CLS_DOC_GRL01 _footer;
            CLS_DOC_GRL01[] _charSet;
            CLS_Doc_Num03 _foot_num;
            CLS_Doc_Num03[] _f_num;
            bool _hasChange = false;
            _tableSchema = this.GetHeaderTableSchema(BookName);
            _new_col = "";
            _query = "select CAST(SERVERPROPERTY('productversion') AS VARCHAR)";
            var _serverVersion = "9.02";
            CoreFoundation.eBook.BusinessLayer.CLS_Template oCLS_Template;
            try
            {
                _serverVersion = Convert.ToString(SqlHelper.ExecuteScalar(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999));
            }
            catch (Exception ex)
            {

            }
            oCLS_Template = new CoreFoundation.eBook.BusinessLayer.CLS_Template();

            if (_tableSchema != null && _tableSchema.Columns.Count > 0 && TemplateId > 0)
            {
                try
                {
                    #region "Retencion"

                    // Each region below reuses _footer, _campo and _col_update, so a failure in a
                    // later region reports only that region's SQL.
                    _campo = "Retencion";
                    _col_update = string.Format("[{0}] varchar(200)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName5);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                        }

                        resultado_operacion = _footer.Insert();
                    }
                    #endregion

                    #region "TipoFactor"

                    _campo = "TipoFactor";
                    _col_update = string.Format("[{0}] varchar(200)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName5);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                        }
                        
                        resultado_operacion = _footer.Insert();                        
                    }
                    
                    #endregion

                    #region "TasaOCuota"
                    _campo = "TasaOCuota";
                    _col_update = string.Format("[{0}] varchar(200)", _campo);

                    _footer = new CLS_DOC_GRL01();
                    _footer.Nombre = _campo;
                    _footer.Cve_Doc = TemplateId;

                    _charSet = CLS_DOC_GRL01.SimpleHelp_FindBy(_footer);

                    if (_charSet == null || _charSet.Length == 0) _footer = new CLS_DOC_GRL01();
                    else _footer = _charSet[0];

                    _footer.C_Dato = 0;
                    _footer.Coord_X = 5;
                    _footer.Coord_Y = 440;
                    _footer.Cve_Doc = TemplateId;
                    _footer.Dato_Gen = _campo;
                    _footer.Documentacion = "";
                    _footer.F_Obs = '0';
                    _footer.Idx_Tab = 160;
                    _footer.Llave = "No";
                    _footer.Longitud = 200;
                    _footer.Nombre = _campo;
                    _footer.Nom_Col = _campo;
                    _footer.O_Dato = '1';
                    _footer.Oculto = "No";
                    _footer.Plantilla = TemplateId;
                    _footer.Rel_Def = '1';
                    _footer.Tipo_Sec = 'E';
                    _footer.Width = 112;
                    if (_footer.Id_Dato01 == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName5);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);                            
                        }
                        
                        resultado_operacion = _footer.Insert();
                    }
                    #endregion

                    #region "Base"

                    // Base is added here as a numeric record with a float column only when no
                    // numeric record exists. Unlike in the Traslado check, no text record is
                    // removed and no column is dropped first, and C_Num is not set.
                    _campo = "Base";
                    _col_update = string.Format("[{0}] float", _campo);

                    _foot_num = new CLS_Doc_Num03();
                    _foot_num.Nombre = _campo;
                    _foot_num.Cve_Doc = TemplateId;

                    _f_num = CLS_Doc_Num03.SimpleHelp_FindBy(_foot_num);

                    if (_f_num == null || _f_num.Length == 0) _foot_num = new CLS_Doc_Num03();
                    else _foot_num = _f_num[0];

                    _foot_num.Coord_X = 5;
                    _foot_num.Coord_Y = 440;
                    _foot_num.Cve_Doc = TemplateId;
                    _foot_num.Dato_Num = _campo;
                    _foot_num.Documentacion = "";
                    _foot_num.Idx_Tab = 160;
                    _foot_num.Llave = "No";
                    _foot_num.Nombre = _campo;
                    _foot_num.Nom_Col = _campo;
                    _foot_num.O_Num = '1';
                    _foot_num.Oculto = "No";
                    _foot_num.Plantilla = TemplateId;
                    _foot_num.Rel_Def = '1';
                    _foot_num.Tipo_Sec = 'E';
                    _foot_num.Width = 112;
                    if (_foot_num.Id_Num == 0)
                    {
                        if (!string.IsNullOrWhiteSpace(_col_update))
                        {
                            CLS_MAESTRA _temporalMAESTRA = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                            string hTable = _temporalMAESTRA.GetHeaderTableName(BookName5);
                            _query = string.Format("alter table {0} add {1}", hTable, _col_update);

                            SqlHelper.ExecuteNonQuery(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 9999);
                        }
                        
                        resultado_operacion = _foot_num.Insert();
                    }
                    #endregion
                    // Returns 1 once all four regions ran, even if every field already existed.
                    return 1;
                }
                catch (Exception ex2)
                {
                    throw new Exception("Error: Al intentar ejecutar el siguiente script: " + _query + " \n " + ex2.Message);
                }
            }
            else return 0;
        }

        /// <summary>
        /// Returns an empty DataTable carrying the header table's columns: the condition 1&gt;2 is
        /// never true, so no rows are read. A blank book name or an unresolved table name returns
        /// null, which the header checks treat as nothing to do.
        /// </summary>
        public DataTable GetHeaderTableSchema(string BookName)
        {
            try
            {
                if (BookName == null || BookName.Trim() == "") return null;

                string _headerTable;

                var _maestraDAL = new CLS_MAESTRA();

                _headerTable = _maestraDAL.GetHeaderTableName(BookName);

                if (_headerTable == null || _headerTable.Trim() == "") return null;

                var _query = string.Format("select * from {0} where (1>2)", _headerTable);
                // The schema is read on the system connection string, matching the ALTER
                // statements run by most of the checks.
                return SqlHelper.ExecuteDatatable(_query, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
