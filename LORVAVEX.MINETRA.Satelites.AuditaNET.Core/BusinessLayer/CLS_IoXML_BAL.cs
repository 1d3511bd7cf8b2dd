/*
 * Turns a stamped CFDI invoice in its 3.2 or 3.3 form into the records the rest of the program
 * stores: a master record, a detailed header with concept lines, tax lists, payment entries and
 * foreign-trade data. IsValid runs first on the XML text, passes it through RemoveAddendaNode and
 * RemoveComplementosNode, reads the result into ActualDataSet and loads the company info.
 * GetXMLInfo or GetXMLInfo3_3 then takes the stamp date, UUID and invoice date from that data set
 * and everything else from the typed Comprobante, replacing the static lists of taxes, payments
 * and foreign-trade entries. The Set*Locales methods append local taxes to those same lists, so
 * they run after the matching GetXMLInfo call, and the Get* methods hand the lists out. Because
 * the lists are static, every instance shares them and they describe only the last invoice parsed.
 * The two static CreategComprobanteObject methods build their own data set and do not use the
 * instance fields.
 */
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using VeldeTix.EntityObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.Complementos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using System.IO;
using System.Xml;
using LORVAVEX.PROCNASA;
using cfdv3_2 = LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_2;
using cfdv3_3 = LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Builds on CLS_IoXMLBAL; the methods here rely on the ConnectionString, IsWebImporting,
    /// GetMonthName, GetComprobanteOrigen and RemoveComplementosNode members being available on the
    /// instance. Per-instance state is the current data set plus cached configuration, groupings
    /// and company info; everything parsed out of an invoice goes into static members.
    /// </summary>
    public class CLS_IoXML_BAL : CLS_IoXMLBAL
    {
        /// <summary>
        /// Filled by IsValid through DataSet.ReadXml. GetXMLInfo and GetXMLInfo3_3 read the first
        /// TimbreFiscalDigital row's FechaTimbrado and UUID and the first Comprobante row's fecha
        /// from it, so IsValid has to run on the same invoice before either of them, or they read
        /// another invoice's values or fail on the null reference.
        /// </summary>
        public DataSet ActualDataSet = null;
        /// <summary>
        /// Last foreign-trade complement parsed. Each cce11:ComercioExterior element replaces it,
        /// while ComercioExteriorList keeps every one; being static, it is shared by all instances.
        /// </summary>
        public static CLS_ComercioExteriorSATInfo ComercioExterior;
        /// <summary>
        /// Log entry used only by SetTrasladosLocales33, which replaces it with a new object for
        /// every local tax row it logs. The GetXMLInfo methods take a parameter of the same name
        /// that hides this field inside them.
        /// </summary>
        private CLS_BitacoraInfo BitacoraInfo = new CLS_BitacoraInfo();
        /// <summary>
        /// Writes the SetTrasladosLocales33 log entries. It is built with the book connection
        /// string from the global configuration, not with the instance's ConnectionString, so it
        /// may write to a different database than the other queries here.
        /// </summary>
        private CLS_Bitacora_BAL bitacoraBAL = new CLS_Bitacora_BAL() { ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.CONN_STRING_BOOK };

        /// <summary>
        /// Transferred taxes of the last parsed invoice. GetXMLInfo and GetXMLInfo3_3 replace it
        /// with a new list and SetTrasladosLocales32/33 append to it, so the local-tax methods must
        /// follow the parse; called first, they add to a null list or to the previous invoice's
        /// list.
        /// </summary>
        public static List<CLS_ImpuestosTrasladosInfo> ImpuestosTrasladados { get; set; }

        /// <summary>
        /// Withheld taxes of the last parsed invoice, replaced by the GetXMLInfo methods and then
        /// extended by SetRetencionesLocales33, in that order.
        /// </summary>
        public static List<CLS_ImpuestosRetencionesInfo> ImpuestosRetenidos { get; set; }

        /// <summary>
        /// Payment complement entries. GetXMLInfo resets it to an empty list, and GetXMLInfo3_3
        /// resets it and adds one entry per Pago element found.
        /// </summary>
        public static List<CLS_PagoSATInfo> Pagos { get; set; }

        /// <summary>
        /// Related documents. GetXMLInfo3_3 recreates it for every Pago, so after parsing it holds
        /// the documents of the last Pago only, while each Pago.Documentos keeps its own set.
        /// </summary>
        public static List<CLS_DoctoRelacionadoSATInfo> DoctosRelacionados { get; set; }

        /// <summary>
        /// Tax blocks of payments, recreated for every Pago in the same way as DoctosRelacionados,
        /// so only the last Pago's blocks remain here.
        /// </summary>
        public static List<CLS_ImpuestosSATInfo> ImpuestosPago { get; set; }

        public static List<CLS_RetencionSATInfo> RetencionesPago { get; set; }

        public static List<CLS_TrasladoSATInfo> TrasladosPago { get; set; }

        public static List<CLS_gCFDIRelacionado_SATInfo> gCFDIRelacionados { get; set; }

        public static List<CLS_MercanciaSATInfo> ComercioExteriorMercancia { get; set; }

        /// <summary>
        /// Every foreign-trade complement of the last parsed invoice, one entry per
        /// cce11:ComercioExterior element, in document order; each GetXMLInfo call starts it empty.
        /// </summary>
        public static List<CLS_ComercioExteriorSATInfo> ComercioExteriorList { get; set; }
        /// <summary>
        /// Cached general configuration. When set, the GetXMLInfo methods use it instead of
        /// querying CLS_GeneralConfig_BAL for every invoice; its TipoFecha decides which date gives
        /// Año and Mes.
        /// </summary>
        public CLS_GeneralConfig_Info GralConfig { get; set; }
        /// <summary>
        /// Cached groupings. When set, the 'Sin clasificar' grouping for an invoice is found in
        /// memory; when null, it is fetched through CLS_AgrupacionesSAT_BAL once per invoice.
        /// </summary>
        public List<LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo> AgrupacionesList { get; set; }
        /// <summary>
        /// Company info loaded by IsValid, only after a document passes its Emisor/Receptor check.
        /// </summary>
        public CLS_CompaniaInfo FacturakInfo { get; set; }
        public List<CLS_CompConInfo> CompanyList { get; set; }

        /// <summary>
        /// Parses a 3.2 invoice file: the Comprobante is loaded from the path with LoadFromFile and
        /// handed to the main overload together with a new master record. The inner call fills the
        /// fields of the log object passed in; the ref parameter itself is never reassigned here.
        /// ActualDataSet must already hold the same invoice.
        /// </summary>
        public CLS_gMaestraInfo GetXMLInfo(string FilePath, ref CLS_BitacoraInfo BitacoraInfo)
        {
            return GetXMLInfo(new CLS_gMaestraInfo(),
                cfdv3_2.Comprobante.LoadFromFile(FilePath), BitacoraInfo);
        }

        /// <summary>
        /// Fills gMaestraInfo from a 3.2 Comprobante and rebuilds the static tax, payment and
        /// foreign-trade lists for it. On failure the message goes into BitacoraInfo and a new
        /// Exception with the same text is thrown; the finally block completes the log entry's
        /// file, origin, user and event fields on every exit, successful or not.
        /// </summary>
        public CLS_gMaestraInfo GetXMLInfo(CLS_gMaestraInfo gMaestraInfo, cfdv3_2.Comprobante comprobante, CLS_BitacoraInfo BitacoraInfo)
        {
            // A null log object is replaced by a local one so the catch and finally blocks can
            // always write to it; in that case the caller never sees the entry.
            if (BitacoraInfo == null) BitacoraInfo = new CLS_BitacoraInfo();
            // The configuration BAL is always built but queried only when no GralConfig is cached.
            CLS_GeneralConfig_BAL generalConfigBAL = new CLS_GeneralConfig_BAL() { ConnectionString = ConnectionString };
            CLS_GeneralConfig_Info generalConfigInfo = this.GralConfig != null ? this.GralConfig : generalConfigBAL.GetGeneralConfigInfo();
            // Stays at DateTime's default until the configuration decides which invoice date to
            // use below.
            DateTime FechaComprobante = new DateTime();
            try
            {
                // A null Comprobante is reported through the same catch and finally path as any
                // other failure, so it still produces a log entry.
                if (comprobante == null) throw new Exception("No se recibió el objeto comprobante.");
                // A missing serie is stored as an empty string so the master record never holds
                // null for it.
                comprobante.serie = comprobante.serie == null ? "" : comprobante.serie;
                gMaestraInfo.VersionCFDI = comprobante.version;
                // The enum value's name is lowered, and that lower-case text is what the grouping
                // lookup below compares against.
                gMaestraInfo.TipoComprobante = comprobante.tipoDeComprobante.ToString().ToLower();
                gMaestraInfo.Serie = comprobante.serie;
                gMaestraInfo.Folio = comprobante.folio;
                // %K formats the kind suffix of the parsed value; the % makes K a custom specifier
                // instead of a standard one. DateTime.Parse gives Local kind when the text has a Z
                // or an offset and Unspecified when it has none, so the suffix is empty only for
                // text without a zone. Zoned text is converted to UTC through DateTimeOffset, so
                // 10:00-06:00 becomes 16:00; text without a zone is stored as written.
                if (!string.IsNullOrEmpty(DateTime.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                    gMaestraInfo.FechaTimbrado = DateTimeOffset.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                else gMaestraInfo.FechaTimbrado = DateTime.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                // The same zone test applied to the invoice's own fecha, read from the first
                // Comprobante row rather than from the typed object.
                if (!string.IsNullOrEmpty(DateTime.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                    gMaestraInfo.FechaFacturacion = DateTimeOffset.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                else gMaestraInfo.FechaFacturacion = DateTime.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                // Emitter and receiver RFCs are copied as given; the typed Emisor and Receptor
                // objects are dereferenced directly.
                gMaestraInfo.RFCEmisor = comprobante.Emisor.rfc;
                gMaestraInfo.RFCReceptor = comprobante.Receptor.rfc;
                gMaestraInfo.Subtotal = Convert.ToDouble(comprobante.subTotal);
                gMaestraInfo.Total = Convert.ToDouble(comprobante.total);
                gMaestraInfo.Descuento = Convert.ToDouble(comprobante.descuento);
                // The UUID also names the log file in the finally block, so anything that fails
                // before this line logs a name built from whatever uuid the record already held.
                gMaestraInfo.uuid = this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                // Iva starts at 0 and adds every transferred tax typed IVA; other taxes are
                // skipped. Two IVA entries of 16.00 and 8.00 give 24.00, and an invoice with no
                // transfers keeps 0.
                gMaestraInfo.Iva = 0;
                if (comprobante.Impuestos.Traslados.Count > 0)
                {
                    foreach (cfdv3_2.ComprobanteImpuestosTraslado traslado in comprobante.Impuestos.Traslados)
                    {
                        if (traslado.impuesto == cfdv3_2.ComprobanteImpuestosTrasladoImpuesto.IVA)
                            gMaestraInfo.Iva += Convert.ToDouble(traslado.importe);
                    }
                }
                // The stamp date is used when TipoFecha is 'Fecha de Timbrado' or null or empty;
                // any other text selects the invoice date. Año and Mes below both come from this
                // one choice, so a stamp late on the last day of a month and an invoice dated
                // earlier can land in different months.
                FechaComprobante = string.Equals(generalConfigInfo.TipoFecha, "Fecha de Timbrado") ?
                    Convert.ToDateTime(gMaestraInfo.FechaTimbrado) :
                    (string.IsNullOrEmpty(generalConfigInfo.TipoFecha) ? Convert.ToDateTime(gMaestraInfo.FechaTimbrado) : gMaestraInfo.FechaFacturacion);
                gMaestraInfo.RazonSocialEmisor = comprobante.Emisor.nombre;
                gMaestraInfo.RazonSocialReceptor = comprobante.Receptor.nombre;
                gMaestraInfo.Año = FechaComprobante.Year;
                // GetMonthName turns the chosen date into the stored month value.
                gMaestraInfo.Mes = GetMonthName(FechaComprobante);
                // Missing text fields are stored as empty strings, not null, here and for the
                // payment and place fields below.
                gMaestraInfo.Moneda = !string.IsNullOrEmpty(comprobante.Moneda) ? comprobante.Moneda : "";
                // The exchange rate defaults to 1. The text NaN is treated as 1, and text that
                // does not parse as a double in the current culture leaves the 1 in place, so 17.5
                // is stored as 17.5 and abc as 1.
                gMaestraInfo.TipoDeCambio = 1;
                if (!string.IsNullOrEmpty(comprobante.TipoCambio))
                {
                    if (comprobante.TipoCambio == "NaN") comprobante.TipoCambio = "1";
                    double TC = 1;
                    if (double.TryParse(comprobante.TipoCambio, out TC))
                        gMaestraInfo.TipoDeCambio = Convert.ToDouble(comprobante.TipoCambio);
                }
                gMaestraInfo.FormaDePago = !string.IsNullOrEmpty(comprobante.formaDePago) ? comprobante.formaDePago : "";
                gMaestraInfo.MetodoDePago = !string.IsNullOrEmpty(comprobante.metodoDePago) ? comprobante.metodoDePago : "";
                gMaestraInfo.LugarExpedicion = !string.IsNullOrEmpty(comprobante.LugarExpedicion) ? comprobante.LugarExpedicion : "";
                // GetComprobanteOrigen classifies the invoice; origin and lower-cased type
                // together pick the default grouping below.
                gMaestraInfo.Origen = GetComprobanteOrigen(comprobante);
                if (AgrupacionesList != null)
                {
                    // Only a grouping named exactly 'Sin clasificar' with the same origin and type
                    // matches. With a cached list, no match leaves AgrupacionId at whatever the
                    // record already held.
                    var Agrupacion = AgrupacionesList.Find(x => x.Origen == gMaestraInfo.Origen && x.TipoComprobante == gMaestraInfo.TipoComprobante && x.Nombre == "Sin clasificar");
                    if (Agrupacion != null) gMaestraInfo.AgrupacionId = Agrupacion.Id;
                }
                else
                {
                    // Without a cached list the grouping is fetched per invoice, and its Id is
                    // read straight from the returned object.
                    CLS_AgrupacionesSAT_BAL agrupacionesBAL = new CLS_AgrupacionesSAT_BAL();
                    gMaestraInfo.AgrupacionId = agrupacionesBAL.GetAgrupacionSinClasificar(gMaestraInfo.Origen, gMaestraInfo.TipoComprobante).Id;
                }
                // Set once every header field is filled; the steps below only build the static
                // lists and the complement data.
                gMaestraInfo.IsValid = true;
                // New static lists for this invoice, so entries left by the previous invoice are
                // dropped; the local-tax methods add to these same lists afterwards.
                ImpuestosTrasladados = new List<CLS_ImpuestosTrasladosInfo>();
                ImpuestosRetenidos = new List<CLS_ImpuestosRetencionesInfo>();
                // One entry per transferred tax. Rate and amount go through their text form into
                // float, so they are parsed with the current culture; Id and IdComprobante are
                // left at 0 here.
                for (int t = 0; t < comprobante.Impuestos.Traslados.Count; t++)
                {
                    string impuesto = comprobante.Impuestos.Traslados[t].impuesto.ToString();
                    float tasa = float.Parse(comprobante.Impuestos.Traslados[t].tasa.ToString());
                    float importe = float.Parse(comprobante.Impuestos.Traslados[t].importe.ToString());

                    CLS_ImpuestosTrasladosInfo Impuesto = new CLS_ImpuestosTrasladosInfo();
                    Impuesto.Id = 0;
                    Impuesto.IdComprobante = 0;
                    Impuesto.impuesto = impuesto;
                    Impuesto.tasa = tasa;
                    Impuesto.importe = importe;
                    ImpuestosTrasladados.Add(Impuesto);
                }
                // Withholdings carry only a tax name and an amount; no rate is read for them.
                for (int t = 0; t < comprobante.Impuestos.Retenciones.Count; t++)
                {
                    string impuesto = comprobante.Impuestos.Retenciones[t].impuesto.ToString();
                    float importe = float.Parse(comprobante.Impuestos.Retenciones[t].importe.ToString());

                    CLS_ImpuestosRetencionesInfo Impuesto = new CLS_ImpuestosRetencionesInfo();
                    Impuesto.Id = 0;
                    Impuesto.IdComprobante = 0;
                    Impuesto.impuesto = impuesto;
                    Impuesto.importe = importe;
                    ImpuestosRetenidos.Add(Impuesto);
                }


                // The 3.2 path never reads payment complements, so after it GetPagos returns an
                // empty list, not the previous invoice's payments.
                Pagos = new List<CLS_PagoSATInfo>();
                ComercioExteriorList = new List<CLS_ComercioExteriorSATInfo>();

                // Complement elements arrive as raw XmlElement nodes; only elements named exactly
                // cce11:ComercioExterior, prefix included, are parsed on this path.
                if (comprobante.Complemento.Any != null)
                {
                    if (comprobante.Complemento.Any.Count > 0)
                    {
                        foreach (XmlElement node in comprobante.Complemento.Any)
                        {
                            //Complemento Comercio Exterior
                            if (node.Name == "cce11:ComercioExterior")
                            {
                                ComercioExteriorMercancia = new List<CLS_MercanciaSATInfo>();
                                // Each foreign-trade element gets a fresh object; ComercioExterior
                                // is static, so once the loop ends it holds the last element
                                // parsed.
                                ComercioExterior = new CLS_ComercioExteriorSATInfo();
                                //Comprobante
                                foreach (XmlAttribute attr in node.Attributes)
                                {
                                    // Attribute names are lowered before matching, so
                                    // certificadoOrigen and CertificadoOrigen reach the same case;
                                    // unknown attributes are ignored. Convert.ToInt32 and
                                    // Convert.ToDecimal use the current culture and throw on bad
                                    // text, which ends in the outer catch and aborts the whole
                                    // parse.
                                    switch (attr.Name.ToLower())
                                    {
                                        case "certificadoorigen":
                                            ComercioExterior.CertificadoOrigen = Convert.ToInt32(attr.Value);
                                            break;
                                        case "clavedepedimento":
                                            ComercioExterior.ClaveDePedimento = attr.Value;
                                            break;
                                        case "incoterm":
                                            ComercioExterior.Incoterm = attr.Value;
                                            break;
                                        case "motivotraslado":
                                            ComercioExterior.MotivoTraslado = attr.Value;
                                            break;
                                        case "numcertificadoorigen":
                                            ComercioExterior.NumCertificadoOrigen = attr.Value;
                                            break;
                                        case "numeroexportadorconfiable":
                                            ComercioExterior.NumeroExportadorConfiable = attr.Value;
                                            break;
                                        case "subdivision":
                                            ComercioExterior.Subdivision = Convert.ToInt32(attr.Value);
                                            break;
                                        case "tipocambiousd":
                                            ComercioExterior.TipoCambioUSD = Convert.ToDecimal(attr.Value);
                                            break;
                                        case "tipooperacion":
                                            ComercioExterior.TipoOperacion = attr.Value;
                                            break;
                                        case "totalusd":
                                            ComercioExterior.TotalUSD = Convert.ToDecimal(attr.Value);
                                            break;
                                        case "version":
                                            ComercioExterior.Version = attr.Value;
                                            break;
                                        case "observaciones":
                                            ComercioExterior.Observaciones = attr.Value;
                                            break;
                                    }
                                }

                                //Emisor
                                foreach (XmlNode nodeComCEEmisor in node.GetElementsByTagName("cce11:Emisor"))
                                {
                                    // The tag search covers every descendant of the foreign-trade
                                    // element, not just its direct children, and matches the
                                    // prefixed name exactly.
                                    CLS_EmisorSATInfo Emisor = new CLS_EmisorSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEEmisor.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Emisor.Curp = attr.Value;
                                                break;
                                        }
                                    }
                                    // Only a direct child named cce11:Domicilio supplies address
                                    // fields; other children of the Emisor element are ignored.
                                    foreach (XmlNode nodeComCEEmisorDomi in nodeComCEEmisor.ChildNodes)
                                    {
                                        if (nodeComCEEmisorDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEEmisorDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Emisor.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Emisor.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Emisor.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Emisor.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Emisor.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Emisor.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Emisor.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Emisor.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Emisor.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Emisor.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                // The Emisor is attached from inside this attribute
                                                // loop, so it reaches ComercioExterior only when a
                                                // Domicilio with at least one attribute exists; an
                                                // Emisor carrying a curp alone is not stored.
                                                if (Emisor != null)
                                                {
                                                    ComercioExterior.Emisor = (CLS_Emisor)Emisor;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Propietario
                                foreach (XmlNode nodeComCEPropietario in node.GetElementsByTagName("cce11:Propietario"))
                                {
                                    CLS_PropietarioSATInfo Propietario = new CLS_PropietarioSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEPropietario.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "numregidtrib":
                                                Propietario.NumRegIdTrib = attr.Value;
                                                break;
                                            case "residenciafiscal":
                                                Propietario.ResidenciaFiscal = attr.Value;
                                                break;
                                        }
                                    }
                                }

                                //Receptor
                                foreach (XmlNode nodeComCEReceptor in node.GetElementsByTagName("cce11:Receptor"))
                                {
                                    // Receptor is read like Emisor, with numregidtrib as well, and
                                    // is likewise attached only while a Domicilio attribute is
                                    // being read.
                                    CLS_ReceptorSATInfo Receptor = new CLS_ReceptorSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEReceptor.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Receptor.Curp = attr.Value;
                                                break;
                                            case "numregidtrib":
                                                Receptor.NumRegIdTrib = attr.Value;
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEReceptorDomi in nodeComCEReceptor.ChildNodes)
                                    {
                                        if (nodeComCEReceptorDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEReceptorDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Receptor.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Receptor.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Receptor.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Receptor.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Receptor.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Receptor.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Receptor.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Receptor.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Receptor.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Receptor.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                if (Receptor != null)
                                                {
                                                    ComercioExterior.Receptor = (CLS_Receptor)Receptor;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Destinatario
                                foreach (XmlNode nodeComCEDestinatario in node.GetElementsByTagName("cce11:Destinatario"))
                                {
                                    // Destinatario adds rfc and nombre to the pattern. When
                                    // several cce11:Destinatario elements exist, each one replaces
                                    // the previous on ComercioExterior, so the last one remains.
                                    CLS_DestinatarioSATInfo Destinatario = new CLS_DestinatarioSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEDestinatario.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Destinatario.Curp = attr.Value;
                                                break;
                                            case "numregidtrib":
                                                Destinatario.NumRegIdTrib = attr.Value;
                                                break;
                                            case "rfc":
                                                Destinatario.Rfc = attr.Value;
                                                break;
                                            case "nombre":
                                                Destinatario.Nombre = attr.Value;
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEDestinatarioDomi in nodeComCEDestinatario.ChildNodes)
                                    {
                                        if (nodeComCEDestinatarioDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEDestinatarioDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Destinatario.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Destinatario.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Destinatario.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Destinatario.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Destinatario.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Destinatario.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Destinatario.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Destinatario.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Destinatario.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Destinatario.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                if (Destinatario != null)
                                                {
                                                    ComercioExterior.Destinatario = (CLS_Destinatario)Destinatario;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Mercancias
                                foreach (XmlNode nodeComCEMercancia in node.GetElementsByTagName("cce11:Mercancia"))
                                {
                                    // Each cce11:Mercancia becomes one goods entry; its quantity
                                    // and values are parsed as decimal in the current culture and
                                    // throw on bad text.
                                    CLS_MercanciaSATInfo Mercancia = new CLS_MercanciaSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEMercancia.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "noidentificacion":
                                                Mercancia.NoIdentificacion = attr.Value;
                                                break;
                                            case "fraccionarancelaria":
                                                Mercancia.FraccionArancelaria = attr.Value;
                                                break;
                                            case "cantidadaduana":
                                                Mercancia.CantidadAduana = Convert.ToDecimal(attr.Value);
                                                break;
                                            case "unidadaduana":
                                                Mercancia.UnidadAduana = attr.Value;
                                                break;
                                            case "valorunitarioaduana":
                                                Mercancia.ValorUnitarioAduana = Convert.ToDecimal(attr.Value);
                                                break;
                                            case "valordolares":
                                                Mercancia.ValorDolares = Convert.ToDecimal(attr.Value);
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEMercanciaDescEsp in nodeComCEMercancia.ChildNodes)
                                    {
                                        // Every direct child named cce11:DescripcionesEspecificas
                                        // adds one description to the goods item; other children
                                        // are skipped.
                                        if (nodeComCEMercanciaDescEsp.Name == "cce11:DescripcionesEspecificas")
                                        {
                                            CLS_DescipcionEspecificaSATInfo DescripcionEspecifica = new CLS_DescipcionEspecificaSATInfo();
                                            foreach (XmlAttribute attr in nodeComCEMercanciaDescEsp.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "marca":
                                                        DescripcionEspecifica.Marca = attr.Value;
                                                        break;
                                                    case "modelo":
                                                        DescripcionEspecifica.Modelo = attr.Value;
                                                        break;
                                                    case "submodelo":
                                                        DescripcionEspecifica.SubModelo = attr.Value;
                                                        break;
                                                    case "numeroserie":
                                                        DescripcionEspecifica.NumeroSerie = attr.Value;
                                                        break;
                                                }
                                            }
                                            Mercancia.DescripcionesEspecificas.Add((CLS_DescripcionEspecifica)DescripcionEspecifica);
                                        }
                                    }
                                    // The goods item is added after all its descriptions, so
                                    // Mercancias lists items in document order with their
                                    // descriptions complete.
                                    ComercioExterior.Mercancias.Add((CLS_Mercancia)Mercancia);
                                }
                                if (ComercioExterior != null)
                                {
                                    ComercioExteriorList.Add(ComercioExterior);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and both dates are recorded here, but the finally block runs
                // afterwards and replaces the dates with today at midnight, so only Message keeps
                // its value from this block.
                BitacoraInfo.Message = ex.Message;
                BitacoraInfo.FechaDeEvento = DateTime.Now;
                BitacoraInfo.FechaImportacion = DateTime.Now;
                // The caller receives a new Exception carrying only the original message text.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs on success and on failure. File names are the UUID plus .xml; when the
                // failure came before the UUID was read, the name uses whatever uuid the record
                // held, so a null gives just .xml.
                BitacoraInfo.FileName = string.Format("{0}.xml", gMaestraInfo.uuid);
                BitacoraInfo.FechaImportacion = DateTime.Now.Date;
                // Missing XML text and origin are replaced by fixed placeholder texts so the log
                // entry is never left with empty values there.
                BitacoraInfo.XML = string.IsNullOrEmpty(gMaestraInfo.XML) ? "No se reconoce como archivo válido" : gMaestraInfo.XML;
                BitacoraInfo.FullFileName = string.Format("{0}.xml", gMaestraInfo.uuid);
                BitacoraInfo.Origen = string.IsNullOrEmpty(gMaestraInfo.Origen) ? "Desconocido" : gMaestraInfo.Origen;
                BitacoraInfo.FechaDeEvento = DateTime.Now.Date;
                // IsWebImporting decides user and event: web imports log an unknown user and a web
                // event, other imports take the global user's login.
                BitacoraInfo.Usuario = this.IsWebImporting ? "Desconocido" : PROCNASA.GLOBAL.gUsuario.Login;
                BitacoraInfo.Evento = this.IsWebImporting ? "Importación Web" : "Importación";
            }
            return gMaestraInfo;
        }

        public string getTipoComprobante(string tipo)
        {
            string tipoReal = "";

            switch (tipo.ToUpper())
            {
                case "P":
                    tipoReal = "pago";
                    break;
                case "I":
                    tipoReal = "ingreso";
                    break;
                case "E":
                    tipoReal = "egreso";
                    break;
                case "T":
                    tipoReal = "traslado";
                    break;
                case "N":
                    tipoReal = "egreso";
                    break;
                default:
                    tipoReal = tipo.ToLower();
                    break;
            }

            return tipoReal;
        }

        /// <summary>
        /// 3.3 counterpart of GetXMLInfo with the same catch and finally behavior. Besides the
        /// header it maps tax codes to names, fills the discount from the concepts when the header
        /// has none, parses payment complements into Pagos and foreign-trade complements into
        /// ComercioExteriorList. ActualDataSet must hold the same invoice, since the dates and UUID
        /// come from it.
        /// </summary>
        public CLS_gMaestraInfo GetXMLInfo3_3(CLS_gMaestraInfo gMaestraInfo, cfdv3_3.Comprobante comprobante, CLS_BitacoraInfo BitacoraInfo)
        {
            // As in GetXMLInfo, a null log object is replaced locally so the catch and finally
            // blocks can write to it.
            if (BitacoraInfo == null) BitacoraInfo = new CLS_BitacoraInfo();
            CLS_GeneralConfig_BAL generalConfigBAL = new CLS_GeneralConfig_BAL() { ConnectionString = this.ConnectionString };
            // The cached GralConfig avoids a configuration query for every imported invoice.
            CLS_GeneralConfig_Info generalConfigInfo = this.GralConfig != null ? this.GralConfig : generalConfigBAL.GetGeneralConfigInfo();
            DateTime FechaComprobante = new DateTime();
            try
            {
                // A null Comprobante goes through the catch and finally path like any other
                // failure.
                if (comprobante == null) throw new Exception("No se recibió el objeto comprobante.");
                comprobante.Serie = comprobante.Serie == null ? "" : comprobante.Serie;
                gMaestraInfo.VersionCFDI = comprobante.Version;
                gMaestraInfo.TipoComprobante = getTipoComprobante(comprobante.TipoDeComprobante.ToString());
                gMaestraInfo.Serie = comprobante.Serie;
                gMaestraInfo.Folio = comprobante.Folio;
                // Same zone test as in GetXMLInfo: zoned text becomes UTC through DateTimeOffset,
                // text without a zone is kept as written.
                if (!string.IsNullOrEmpty(DateTime.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                    gMaestraInfo.FechaTimbrado = DateTimeOffset.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                else gMaestraInfo.FechaTimbrado = DateTime.Parse(this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                if (!string.IsNullOrEmpty(DateTime.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                    gMaestraInfo.FechaFacturacion = DateTimeOffset.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                else gMaestraInfo.FechaFacturacion = DateTime.Parse(this.ActualDataSet.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                gMaestraInfo.RFCEmisor = comprobante.Emisor.Rfc;
                gMaestraInfo.RFCReceptor = comprobante.Receptor.Rfc;
                gMaestraInfo.Subtotal = Convert.ToDouble(comprobante.SubTotal);
                gMaestraInfo.Total = Convert.ToDouble(comprobante.Total);
                gMaestraInfo.Descuento = Convert.ToDouble(comprobante.Descuento);
                // The UUID comes from the first TimbreFiscalDigital row and later names the log
                // file.
                gMaestraInfo.uuid = this.ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                gMaestraInfo.Iva = 0;
                // Only transferred taxes with code 002, which the loops below name IVA, add to
                // Iva; ISR and IEPS transfers are left out.
                if (comprobante.Impuestos.Traslados.Count > 0)
                {
                    foreach (LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3.ComprobanteImpuestosTraslado traslado in comprobante.Impuestos.Traslados)
                    {
                        if (traslado.Impuesto.ToString() == "002")
                            gMaestraInfo.Iva += Convert.ToDouble(traslado.Importe);
                    }
                }
                // Same date choice as GetXMLInfo: the stamp date unless TipoFecha holds some other
                // non-empty text.
                FechaComprobante = string.Equals(generalConfigInfo.TipoFecha, "Fecha de Timbrado") ?
                    Convert.ToDateTime(gMaestraInfo.FechaTimbrado) :
                    (string.IsNullOrEmpty(generalConfigInfo.TipoFecha) ? Convert.ToDateTime(gMaestraInfo.FechaTimbrado) : gMaestraInfo.FechaFacturacion);
                gMaestraInfo.RazonSocialEmisor = comprobante.Emisor.Nombre;
                gMaestraInfo.RazonSocialReceptor = comprobante.Receptor.Nombre;
                gMaestraInfo.Año = FechaComprobante.Year;
                gMaestraInfo.Mes = GetMonthName(FechaComprobante);
                // Missing currency, payment form, payment method and place are stored as empty
                // strings.
                gMaestraInfo.Moneda = !string.IsNullOrEmpty(comprobante.Moneda) ? comprobante.Moneda : "";
                // The rate stays 1 unless the text form of TipoCambio is non-empty and parses as a
                // double in the current culture; then that value replaces it.
                gMaestraInfo.TipoDeCambio = 1;
                if (!string.IsNullOrEmpty(comprobante.TipoCambio.ToString()))
                {
                    double TC = 1;
                    if (double.TryParse(comprobante.TipoCambio.ToString(), out TC))
                        gMaestraInfo.TipoDeCambio = Convert.ToDouble(comprobante.TipoCambio);
                }
                gMaestraInfo.FormaDePago = !string.IsNullOrEmpty(comprobante.FormaPago) ? comprobante.FormaPago : "";
                gMaestraInfo.MetodoDePago = !string.IsNullOrEmpty(comprobante.MetodoPago) ? comprobante.MetodoPago : "";
                gMaestraInfo.LugarExpedicion = !string.IsNullOrEmpty(comprobante.LugarExpedicion) ? comprobante.LugarExpedicion : "";
                // GetComprobanteOrigen3_3 classifies the invoice; with the type it picks the 'Sin
                // clasificar' grouping.
                gMaestraInfo.Origen = GetComprobanteOrigen3_3(comprobante);
                if (AgrupacionesList != null)
                {
                    // With a cached list, no matching grouping leaves AgrupacionId at whatever the
                    // record already held.
                    var Agrupacion = AgrupacionesList.Find(x => x.Origen == gMaestraInfo.Origen && x.TipoComprobante == gMaestraInfo.TipoComprobante && x.Nombre == "Sin clasificar");
                    if (Agrupacion != null) gMaestraInfo.AgrupacionId = Agrupacion.Id;
                }
                else
                {
                    LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_AgrupacionesSAT_BAL agrupacionesBAL = new CLS_AgrupacionesSAT_BAL();
                    LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo AgruacionesInfo = new LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo();
                    // The grouping is fetched per invoice when no list is cached; a null result
                    // leaves AgrupacionId as it was.
                    AgruacionesInfo = agrupacionesBAL.GetAgrupacionSinClasificar(gMaestraInfo.Origen, gMaestraInfo.TipoComprobante);
                    if (AgruacionesInfo != null)
                    {
                        gMaestraInfo.AgrupacionId = AgruacionesInfo.Id;
                    }
                }
                gMaestraInfo.IsValid = true;
                // New static lists for this invoice; Id and IdComprobante stay 0 in every entry
                // built here.
                ImpuestosTrasladados = new List<CLS_ImpuestosTrasladosInfo>();
                ImpuestosRetenidos = new List<CLS_ImpuestosRetencionesInfo>();
                for (int t = 0; t < comprobante.Impuestos.Traslados.Count; t++)
                {
                    // Codes 001, 002 and 003 become ISR, IVA and IEPS; any other code leaves the
                    // tax name empty.
                    string impuesto = "";
                    switch (comprobante.Impuestos.Traslados[t].Impuesto.ToString())
                    {
                        case "001":
                            impuesto = "ISR";
                            break;
                        case "002":
                            impuesto = "IVA";
                            break;
                        case "003":
                            impuesto = "IEPS";
                            break;
                    }
                    string TipoFactor = comprobante.Impuestos.Traslados[t].TipoFactor.ToString();
                    // An Exento factor carries no rate, so tasa is 0 without parsing, and the
                    // comparison ignores case. Otherwise TasaOCuota's text is parsed as float in
                    // the current culture, so 0.160000 becomes 0.16.
                    float tasa = TipoFactor.ToUpper() == "EXENTO" ? 0 : float.Parse(comprobante.Impuestos.Traslados[t].TasaOCuota.ToString());
                    float importe = float.Parse(comprobante.Impuestos.Traslados[t].Importe.ToString());

                    CLS_ImpuestosTrasladosInfo Impuesto = new CLS_ImpuestosTrasladosInfo();
                    Impuesto.Id = 0;
                    Impuesto.IdComprobante = 0;
                    Impuesto.impuesto = impuesto;
                    Impuesto.tasa = tasa;
                    Impuesto.importe = importe;
                    // tipoFactor keeps the factor text, which tells an exempt entry apart from one
                    // with a real zero rate.
                    Impuesto.tipoFactor = TipoFactor;
                    ImpuestosTrasladados.Add(Impuesto);
                }
                // Withholdings use the same code mapping and carry neither rate nor factor.
                for (int t = 0; t < comprobante.Impuestos.Retenciones.Count; t++)
                {
                    string impuesto = "";
                    switch (comprobante.Impuestos.Retenciones[t].Impuesto.ToString())
                    {
                        case "001":
                            impuesto = "ISR";
                            break;
                        case "002":
                            impuesto = "IVA";
                            break;
                        case "003":
                            impuesto = "IEPS";
                            break;
                    }
                    float importe = float.Parse(comprobante.Impuestos.Retenciones[t].Importe.ToString());

                    CLS_ImpuestosRetencionesInfo Impuesto = new CLS_ImpuestosRetencionesInfo();
                    Impuesto.Id = 0;
                    Impuesto.IdComprobante = 0;
                    Impuesto.impuesto = impuesto;
                    Impuesto.importe = importe;
                    ImpuestosRetenidos.Add(Impuesto);
                }
                // When the header discount is 0, the per-concept discounts are summed instead; two
                // concepts with 5 and 2.5 give 7.5. Any non-zero header discount is kept as is.
                if (gMaestraInfo.Descuento == 0)
                {
                    for (int i = 0; i < comprobante.Conceptos.Count; i++)
                        gMaestraInfo.Descuento += Convert.ToDouble(comprobante.Conceptos[i].Descuento);
                }
                //Empieza pagos
                Pagos = new List<CLS_PagoSATInfo>();
                // Payment complements are searched for in every complement element whose prefix is
                // not excluded below.
                if (comprobante.Complemento.Any != null)
                {
                    if (comprobante.Complemento.Any.Count > 0)
                    {
                        // Prefixes never searched for Pago elements; the comparison is
                        // case-sensitive and uses the prefix without its colon.
                        string[] NodesComprobanteToChange = { "tfd", "registrofiscal" };
                        string nodePrefix = "";
                        foreach (XmlElement node in comprobante.Complemento.Any)
                        {
                            // The element's own prefix is reused for its descendants, so prefix p
                            // gives the tag p:Pago; an element without a prefix searches for plain
                            // Pago.
                            nodePrefix = node.Prefix;
                            if (!NodesComprobanteToChange.Contains(nodePrefix))
                            {
                                if (nodePrefix != "") nodePrefix += ":"; else nodePrefix = "";
                                XmlNodeList nodePago = node.GetElementsByTagName(nodePrefix + "Pago");
                                // When the prefixed search finds nothing, an unprefixed Pago is
                                // tried, which picks up payment elements written without a prefix.
                                if (nodePago.Count == 0)
                                {
                                    nodePago = node.GetElementsByTagName("Pago");
                                }
                                foreach (XmlNode nodeComproPago in nodePago)
                                {
                                    // Every attribute is stored as text, matched ignoring case;
                                    // dates, amounts and rates are not parsed here.
                                    CLS_PagoSATInfo Pago = new CLS_PagoSATInfo();
                                    foreach (XmlAttribute attr in nodeComproPago.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "fechapago":
                                                Pago.FechaPago = attr.Value;
                                                break;
                                            case "formadepagop":
                                                Pago.FormaDePagoP = attr.Value;
                                                break;
                                            case "monedap":
                                                Pago.MonedaP = attr.Value;
                                                break;
                                            case "tipocambiop":
                                                Pago.TipoCambioP = attr.Value;
                                                break;
                                            case "monto":
                                                Pago.Monto = attr.Value;
                                                break;
                                            case "numoperacion":
                                                Pago.NumOperacion = attr.Value;
                                                break;
                                            case "rfcemisorctaord":
                                                Pago.RfcEmisorCtaOrd = attr.Value;
                                                break;
                                            case "nombancoordext":
                                                Pago.NomBancoOrdExt = attr.Value;
                                                break;
                                            case "ctaordenante":
                                                Pago.CtaOrdenante = attr.Value;
                                                break;
                                            case "rfcemisorctaben":
                                                Pago.RfcEmisorCtaBen = attr.Value;
                                                break;
                                            case "ctabeneficiario":
                                                Pago.CtaBeneficiario = attr.Value;
                                                break;
                                            case "tipocadpago":
                                                Pago.TipoCadPago = attr.Value;
                                                break;
                                            case "certpago":
                                                Pago.CertPago = attr.Value;
                                                break;
                                            case "cadpago":
                                                Pago.CadPago = attr.Value;
                                                break;
                                            case "sellopago":
                                                Pago.SelloPago = attr.Value;
                                                break;
                                        }
                                    }
                                    // Documents and tax blocks go both onto the Pago and into the
                                    // static lists; the static lists start over for each Pago.
                                    Pago.Documentos = new List<CLS_DoctoRelacionado>();
                                    DoctosRelacionados = new List<CLS_DoctoRelacionadoSATInfo>();
                                    foreach (XmlNode nodeComproDoctoRelacionado in nodeComproPago.ChildNodes)
                                    {
                                        // A DoctoRelacionado is accepted with the element's prefix
                                        // or with none, and only direct children of the Pago are
                                        // checked.
                                        if (nodeComproDoctoRelacionado.Name == nodePrefix + "DoctoRelacionado" || nodeComproDoctoRelacionado.Name == "DoctoRelacionado")
                                        {
                                            CLS_DoctoRelacionadoSATInfo Docto = new CLS_DoctoRelacionadoSATInfo();
                                            foreach (XmlAttribute attr in nodeComproDoctoRelacionado.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "iddocumento":
                                                        // IdDocumento is trimmed of surrounding whitespace;
                                                        // the other attributes are kept exactly as written.
                                                        Docto.IdDocumento = Convert.ToString(attr.Value).Trim();
                                                        break;
                                                    case "serie":
                                                        Docto.Serie = attr.Value;
                                                        break;
                                                    case "folio":
                                                        Docto.Folio = attr.Value;
                                                        break;
                                                    case "monedadr":
                                                        Docto.MonedaDR = attr.Value;
                                                        break;
                                                    case "tipocambiodr":
                                                        Docto.TipoCambioDR = attr.Value;
                                                        break;
                                                    case "metododepagodr":
                                                        Docto.MetodoDePagoDR = attr.Value;
                                                        break;
                                                    case "numparcialidad":
                                                        Docto.NumParcialidad = attr.Value;
                                                        break;
                                                    case "impsaldoant":
                                                        Docto.ImpSaldoAnt = attr.Value;
                                                        break;
                                                    case "imppagado":
                                                        Docto.ImpPagado = attr.Value;
                                                        break;
                                                    case "impsaldoinsoluto":
                                                        Docto.ImpSaldoInsoluto = attr.Value;
                                                        break;

                                                }
                                            }
                                            // The same object is placed on the Pago and in
                                            // DoctosRelacionados, so a later change to one shows
                                            // in the other.
                                            Pago.Documentos.Add((CLS_DoctoRelacionado)Docto);
                                            DoctosRelacionados.Add(Docto);
                                        }
                                    }
                                    Pago.Impuestos = new List<CLS_Impuestos>();
                                    ImpuestosPago = new List<CLS_ImpuestosSATInfo>();
                                    foreach (XmlNode nodeComproImpuestos in nodeComproPago.ChildNodes)
                                    {
                                        // Unlike DoctoRelacionado, an Impuestos child is matched
                                        // only with the prefix.
                                        if (nodeComproImpuestos.Name == nodePrefix + "Impuestos")
                                        {
                                            CLS_ImpuestosSATInfo Impuestos = new CLS_ImpuestosSATInfo();
                                            foreach (XmlAttribute attr in nodeComproImpuestos.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "totalimpuestosretenidos":
                                                        Impuestos.TotalImpuestosRetenidos = attr.Value;
                                                        break;
                                                    case "totalimpuestostrasladados":
                                                        Impuestos.TotalImpuestosTrasladados = attr.Value;
                                                        break;
                                                }
                                            }
                                            // The Retenciones and Traslados lists are created only
                                            // when the Impuestos element has children, so a block
                                            // without children leaves both null. Both searches
                                            // reach every descendant, so Retencion elements inside
                                            // a Retenciones wrapper are found.
                                            if (nodeComproImpuestos.HasChildNodes)
                                            {
                                                Impuestos.Retenciones = new List<CLS_Retencion>();
                                                foreach (XmlNode nodeComproRetencion in ((XmlElement)nodeComproImpuestos).GetElementsByTagName(nodePrefix + "Retencion"))
                                                {
                                                    if (nodeComproRetencion.Name == nodePrefix + "Retencion")
                                                    {
                                                        CLS_RetencionSATInfo Retencion = new CLS_RetencionSATInfo();
                                                        foreach (XmlAttribute attr in nodeComproRetencion.Attributes)
                                                        {
                                                            switch (attr.Name.ToLower())
                                                            {
                                                                case "impuesto":
                                                                    // The tax code becomes its name; an unknown code
                                                                    // leaves Impuesto unset.
                                                                    switch (attr.Value.ToString())
                                                                    {
                                                                        case "001": Retencion.Impuesto = "ISR"; break;
                                                                        case "002": Retencion.Impuesto = "IVA"; break;
                                                                        case "003": Retencion.Impuesto = "IEPS"; break;
                                                                    }
                                                                    break;
                                                                case "importe":
                                                                    Retencion.Importe = attr.Value;
                                                                    break;
                                                            }
                                                        }
                                                        Impuestos.Retenciones.Add((CLS_Retencion)Retencion);
                                                    }
                                                }
                                            }
                                            if (nodeComproImpuestos.HasChildNodes)
                                            {
                                                Impuestos.Traslados = new List<CLS_Traslado>();
                                                foreach (XmlNode nodeComproTraslado in ((XmlElement)nodeComproImpuestos).GetElementsByTagName(nodePrefix + "Traslado"))
                                                {
                                                    if (nodeComproTraslado.Name == nodePrefix + "Traslado")
                                                    {
                                                        CLS_TrasladoSATInfo Traslado = new CLS_TrasladoSATInfo();
                                                        foreach (XmlAttribute attr in nodeComproTraslado.Attributes)
                                                        {
                                                            switch (attr.Name.ToLower())
                                                            {
                                                                // Transfers use the same code-to-name mapping and
                                                                // also keep TipoFactor and TasaOCuota as text.
                                                                case "impuesto":
                                                                    switch (attr.Value.ToString())
                                                                    {
                                                                        case "001": Traslado.Impuesto = "ISR"; break;
                                                                        case "002": Traslado.Impuesto = "IVA"; break;
                                                                        case "003": Traslado.Impuesto = "IEPS"; break;
                                                                    }
                                                                    break;
                                                                case "importe":
                                                                    Traslado.Importe = attr.Value;
                                                                    break;
                                                                case "tipofactor":
                                                                    Traslado.TipoFactor = attr.Value;
                                                                    break;
                                                                case "tasaocuota":
                                                                    Traslado.TasaOCuota = attr.Value;
                                                                    break;
                                                            }
                                                        }
                                                        Impuestos.Traslados.Add((CLS_Traslado)Traslado);
                                                    }
                                                }
                                            }
                                            // The tax block goes onto the Pago and into
                                            // ImpuestosPago as the same object.
                                            Pago.Impuestos.Add((CLS_Impuestos)Impuestos);
                                            ImpuestosPago.Add(Impuestos);
                                        }
                                    }
                                    // The Pago is added only after all its documents and tax
                                    // blocks are attached.
                                    Pagos.Add(Pago);
                                }
                            }
                        }
                    }
                }

                // The foreign-trade parsing repeats the 3.2 logic over the same complement
                // elements: a fresh list per invoice, one entry per cce11:ComercioExterior
                // element, and the last one kept in ComercioExterior.
                ComercioExteriorList = new List<CLS_ComercioExteriorSATInfo>();
                if (comprobante.Complemento.Any != null)
                {
                    if (comprobante.Complemento.Any.Count > 0)
                    {
                        foreach (XmlElement node in comprobante.Complemento.Any)
                        {
                            //Complemento Comercio Exterior
                            if (node.Name == "cce11:ComercioExterior")
                            {
                                ComercioExteriorMercancia = new List<CLS_MercanciaSATInfo>();
                                // Each foreign-trade element gets a fresh static object, added to
                                // the list after its parties and goods are read.
                                ComercioExterior = new CLS_ComercioExteriorSATInfo();
                                //Comprobante
                                foreach (XmlAttribute attr in node.Attributes)
                                {
                                    // Attribute names are lowered before matching; integer and
                                    // decimal attributes are parsed in the current culture, and
                                    // bad text throws into the outer catch, aborting the parse.
                                    switch (attr.Name.ToLower())
                                    {
                                        case "certificadoorigen":
                                            ComercioExterior.CertificadoOrigen = Convert.ToInt32(attr.Value);
                                            break;
                                        case "clavedepedimento":
                                            ComercioExterior.ClaveDePedimento = attr.Value;
                                            break;
                                        case "incoterm":
                                            ComercioExterior.Incoterm = attr.Value;
                                            break;
                                        case "motivotraslado":
                                            ComercioExterior.MotivoTraslado = attr.Value;
                                            break;
                                        case "numcertificadoorigen":
                                            ComercioExterior.NumCertificadoOrigen = attr.Value;
                                            break;
                                        case "numeroexportadorconfiable":
                                            ComercioExterior.NumeroExportadorConfiable = attr.Value;
                                            break;
                                        case "subdivision":
                                            ComercioExterior.Subdivision = Convert.ToInt32(attr.Value);
                                            break;
                                        case "tipocambiousd":
                                            ComercioExterior.TipoCambioUSD = Convert.ToDecimal(attr.Value);
                                            break;
                                        case "tipooperacion":
                                            ComercioExterior.TipoOperacion = attr.Value;
                                            break;
                                        case "totalusd":
                                            ComercioExterior.TotalUSD = Convert.ToDecimal(attr.Value);
                                            break;
                                        case "version":
                                            ComercioExterior.Version = attr.Value;
                                            break;
                                        case "observaciones":
                                            ComercioExterior.Observaciones = attr.Value;
                                            break;
                                    }
                                }

                                //Emisor
                                foreach (XmlNode nodeComCEEmisor in node.GetElementsByTagName("cce11:Emisor"))
                                {
                                    // cce11:Emisor is searched among all descendants; the Emisor
                                    // is attached only once a cce11:Domicilio attribute is read.
                                    CLS_EmisorSATInfo Emisor = new CLS_EmisorSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEEmisor.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Emisor.Curp = attr.Value;
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEEmisorDomi in nodeComCEEmisor.ChildNodes)
                                    {
                                        if (nodeComCEEmisorDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEEmisorDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Emisor.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Emisor.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Emisor.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Emisor.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Emisor.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Emisor.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Emisor.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Emisor.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Emisor.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Emisor.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                if (Emisor != null)
                                                {
                                                    ComercioExterior.Emisor = (CLS_Emisor)Emisor;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Propietario
                                foreach (XmlNode nodeComCEPropietario in node.GetElementsByTagName("cce11:Propietario"))
                                {
                                    CLS_PropietarioSATInfo Propietario = new CLS_PropietarioSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEPropietario.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "numregidtrib":
                                                Propietario.NumRegIdTrib = attr.Value;
                                                break;
                                            case "residenciafiscal":
                                                Propietario.ResidenciaFiscal = attr.Value;
                                                break;
                                        }
                                    }
                                }

                                //Receptor
                                foreach (XmlNode nodeComCEReceptor in node.GetElementsByTagName("cce11:Receptor"))
                                {
                                    // Receptor is read like Emisor, with numregidtrib as well, and
                                    // is attached from the Domicilio attribute loop.
                                    CLS_ReceptorSATInfo Receptor = new CLS_ReceptorSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEReceptor.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Receptor.Curp = attr.Value;
                                                break;
                                            case "numregidtrib":
                                                Receptor.NumRegIdTrib = attr.Value;
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEReceptorDomi in nodeComCEReceptor.ChildNodes)
                                    {
                                        if (nodeComCEReceptorDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEReceptorDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Receptor.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Receptor.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Receptor.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Receptor.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Receptor.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Receptor.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Receptor.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Receptor.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Receptor.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Receptor.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                if (Receptor != null)
                                                {
                                                    ComercioExterior.Receptor = (CLS_Receptor)Receptor;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Destinatario
                                foreach (XmlNode nodeComCEDestinatario in node.GetElementsByTagName("cce11:Destinatario"))
                                {
                                    // Destinatario adds rfc and nombre; a later cce11:Destinatario
                                    // replaces an earlier one on ComercioExterior.
                                    CLS_DestinatarioSATInfo Destinatario = new CLS_DestinatarioSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEDestinatario.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "curp":
                                                Destinatario.Curp = attr.Value;
                                                break;
                                            case "numregidtrib":
                                                Destinatario.NumRegIdTrib = attr.Value;
                                                break;
                                            case "rfc":
                                                Destinatario.Rfc = attr.Value;
                                                break;
                                            case "nombre":
                                                Destinatario.Nombre = attr.Value;
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEDestinatarioDomi in nodeComCEDestinatario.ChildNodes)
                                    {
                                        if (nodeComCEDestinatarioDomi.Name == "cce11:Domicilio")
                                        {
                                            foreach (XmlAttribute attr in nodeComCEDestinatarioDomi.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "calle":
                                                        Destinatario.Domicilio.Calle = attr.Value;
                                                        break;
                                                    case "numeroexterior":
                                                        Destinatario.Domicilio.NumeroExterior = attr.Value;
                                                        break;
                                                    case "numerointerior":
                                                        Destinatario.Domicilio.NumeroInterior = attr.Value;
                                                        break;
                                                    case "colonia":
                                                        Destinatario.Domicilio.Colonia = attr.Value;
                                                        break;
                                                    case "localidad":
                                                        Destinatario.Domicilio.Localidad = attr.Value;
                                                        break;
                                                    case "referencia":
                                                        Destinatario.Domicilio.Referencia = attr.Value;
                                                        break;
                                                    case "municipio":
                                                        Destinatario.Domicilio.Municipio = attr.Value;
                                                        break;
                                                    case "estado":
                                                        Destinatario.Domicilio.Estado = attr.Value;
                                                        break;
                                                    case "pais":
                                                        Destinatario.Domicilio.Pais = attr.Value;
                                                        break;
                                                    case "codigopostal":
                                                        Destinatario.Domicilio.CodigoPostal = attr.Value;
                                                        break;
                                                }
                                                if (Destinatario != null)
                                                {
                                                    ComercioExterior.Destinatario = (CLS_Destinatario)Destinatario;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Mercancias
                                foreach (XmlNode nodeComCEMercancia in node.GetElementsByTagName("cce11:Mercancia"))
                                {
                                    // Goods items, each with its specific descriptions, are
                                    // appended to ComercioExterior.Mercancias in document order.
                                    CLS_MercanciaSATInfo Mercancia = new CLS_MercanciaSATInfo();
                                    foreach (XmlAttribute attr in nodeComCEMercancia.Attributes)
                                    {
                                        switch (attr.Name.ToLower())
                                        {
                                            case "noidentificacion":
                                                Mercancia.NoIdentificacion = attr.Value;
                                                break;
                                            case "fraccionarancelaria":
                                                Mercancia.FraccionArancelaria = attr.Value;
                                                break;
                                            case "cantidadaduana":
                                                Mercancia.CantidadAduana = Convert.ToDecimal(attr.Value);
                                                break;
                                            case "unidadaduana":
                                                Mercancia.UnidadAduana = attr.Value;
                                                break;
                                            case "valorunitarioaduana":
                                                Mercancia.ValorUnitarioAduana = Convert.ToDecimal(attr.Value);
                                                break;
                                            case "valordolares":
                                                Mercancia.ValorDolares = Convert.ToDecimal(attr.Value);
                                                break;
                                        }
                                    }
                                    foreach (XmlNode nodeComCEMercanciaDescEsp in nodeComCEMercancia.ChildNodes)
                                    {
                                        if (nodeComCEMercanciaDescEsp.Name == "cce11:DescripcionesEspecificas")
                                        {
                                            CLS_DescipcionEspecificaSATInfo DescripcionEspecifica = new CLS_DescipcionEspecificaSATInfo();
                                            foreach (XmlAttribute attr in nodeComCEMercanciaDescEsp.Attributes)
                                            {
                                                switch (attr.Name.ToLower())
                                                {
                                                    case "marca":
                                                        DescripcionEspecifica.Marca = attr.Value;
                                                        break;
                                                    case "modelo":
                                                        DescripcionEspecifica.Modelo = attr.Value;
                                                        break;
                                                    case "submodelo":
                                                        DescripcionEspecifica.SubModelo = attr.Value;
                                                        break;
                                                    case "numeroserie":
                                                        DescripcionEspecifica.NumeroSerie = attr.Value;
                                                        break;
                                                }
                                            }
                                            Mercancia.DescripcionesEspecificas.Add((CLS_DescripcionEspecifica)DescripcionEspecifica);
                                        }
                                    }
                                    ComercioExterior.Mercancias.Add((CLS_Mercancia)Mercancia);
                                }
                                if (ComercioExterior != null)
                                {
                                    ComercioExteriorList.Add(ComercioExterior);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Same pattern as GetXMLInfo: the message is kept, the dates are replaced by the
                // finally block, and the caller gets a new Exception with the same text.
                BitacoraInfo.Message = ex.Message;
                BitacoraInfo.FechaDeEvento = DateTime.Now;
                BitacoraInfo.FechaImportacion = DateTime.Now;
                throw new Exception(ex.Message);
            }
            finally
            {
                // Filled on every exit: the UUID names the files, and placeholder texts stand in
                // for missing XML or origin.
                BitacoraInfo.FileName = string.Format("{0}.xml", gMaestraInfo.uuid);
                BitacoraInfo.FechaImportacion = DateTime.Now.Date;
                BitacoraInfo.XML = string.IsNullOrEmpty(gMaestraInfo.XML) ? "No se reconoce como archivo válido" : gMaestraInfo.XML;
                BitacoraInfo.FullFileName = string.Format("{0}.xml", gMaestraInfo.uuid);
                BitacoraInfo.Origen = string.IsNullOrEmpty(gMaestraInfo.Origen) ? "Desconocido" : gMaestraInfo.Origen;
                BitacoraInfo.FechaDeEvento = DateTime.Now.Date;
                // Web imports log an unknown user; other imports take the global user's login.
                BitacoraInfo.Usuario = this.IsWebImporting ? "Desconocido" : PROCNASA.GLOBAL.gUsuario.Login;
                BitacoraInfo.Evento = this.IsWebImporting ? "Importación Web" : "Importación";
            }
            return gMaestraInfo;
        }

        /// <summary>
        /// Adds local withholdings found under implocal:ImpuestosLocales complements to
        /// ImpuestosRetenidos. It must run after GetXMLInfo3_3, which creates that list for the
        /// invoice. Any error is rethrown with a label and the full exception text.
        /// </summary>
        public void SetRetencionesLocales33(cfdv3_3.Comprobante Comprobante)
        {
            try
            {
                foreach (XmlElement node in Comprobante.Complemento.Any)
                {
                    // Only the prefixed name implocal:ImpuestosLocales is recognized; other
                    // complement elements are skipped.
                    if (node.Name == "implocal:ImpuestosLocales")
                    {
                        // Every "implocal:RetencionesLocales" element is read. ReadXml
                        // builds a table from each one whose rows are the withholding entries.
                        for (int i = 0; i < node.GetElementsByTagName("implocal:RetencionesLocales").Count; i++)
                        {
                            // Each element's OuterXml is read on its own, so Tables[0] comes from
                            // that single element, and its attributes become the ImpLocRetenido
                            // and Importe columns read below.
                            XmlNode xmlNode = node.GetElementsByTagName("implocal:RetencionesLocales").Item(i);
                            XmlTextReader reader = new
                                  XmlTextReader(xmlNode.OuterXml, XmlNodeType.Element, null);
                            DataSet dsImpuestos = new DataSet();
                            dsImpuestos.ReadXml(reader);
                            DataTable Retenidos = dsImpuestos.Tables[0];
                            foreach (DataRow RetenidosImp in Retenidos.Rows)
                            {
                                // ISN is matched exactly and stored as ISN; any other name is
                                // stored upper-cased, so isn also ends up as ISN. Importe is
                                // converted with Convert.ToSingle in the current culture.
                                switch (RetenidosImp["ImpLocRetenido"].ToString())
                                {
                                    case "ISN":
                                        var ISN = new CLS_ImpuestosRetencionesInfo();
                                        ISN.Id = 0;
                                        ISN.IdComprobante = 0;
                                        ISN.impuesto = "ISN";
                                        ISN.importe = Convert.ToSingle(RetenidosImp["Importe"]);
                                        ImpuestosRetenidos.Add(ISN);
                                        break;
                                    default:
                                        var newImpLoc = new CLS_ImpuestosRetencionesInfo();
                                        newImpLoc.Id = 0;
                                        newImpLoc.IdComprobante = 0;
                                        newImpLoc.impuesto = RetenidosImp["ImpLocRetenido"].ToString().ToUpper();
                                        newImpLoc.importe = Convert.ToSingle(RetenidosImp["Importe"]);
                                        ImpuestosRetenidos.Add(newImpLoc);
                                        break;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The label and ex.ToString() form the new message, so the inner exception's type
                // and stack trace survive as text.
                throw new Exception(string.Format("GetRetencionesLocales33: {0}", ex));
            }
        }

        /// <summary>
        /// Adds local transferred taxes to ImpuestosTrasladados, logging each tax name through
        /// bitacoraBAL before mapping it. It must follow GetXMLInfo3_3, which creates the list for
        /// the invoice.
        /// </summary>
        public void SetTrasladosLocales33(cfdv3_3.Comprobante Comprobante)
        {
            try
            {
                foreach (XmlElement node in Comprobante.Complemento.Any)
                {
                    if (node.Name == "implocal:ImpuestosLocales")
                    {
                        if (node.GetElementsByTagName("implocal:TrasladosLocales").Count > 0)
                        {
                            // As in the 3.2 and withholding versions, every
                            // "implocal:TrasladosLocales" element is read, one data set each.
                            for (int i = 0; i < node.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                            {
                                XmlNode xmlNode = node.GetElementsByTagName("implocal:TrasladosLocales").Item(i);
                                XmlTextReader reader = new
                                      XmlTextReader(xmlNode.OuterXml, XmlNodeType.Element, null);
                                DataSet dsImpuestos = new DataSet();
                                dsImpuestos.ReadXml(reader);
                                // Rows come from the attributes of the single element read,
                                // ImpLocTrasladado and Importe among them.
                                DataTable Trasladados = dsImpuestos.Tables[0];
                                foreach (DataRow trasladadosImp in Trasladados.Rows)
                                {
                                    // Each row is logged as a new entry with the upper-cased tax
                                    // name, the current time and the global user's login. The save
                                    // happens before mapping, so a failing save stops that row
                                    // from being added.
                                    BitacoraInfo = new CLS_BitacoraInfo();
                                    BitacoraInfo.Message = trasladadosImp["ImpLocTrasladado"].ToString().ToUpper();
                                    BitacoraInfo.FechaImportacion = DateTime.Now;
                                    BitacoraInfo.FechaDeEvento = DateTime.Now;
                                    BitacoraInfo.Usuario = PROCNASA.GLOBAL.gUsuario.Login;
                                    bitacoraBAL.Save(BitacoraInfo);
                                    // Names are compared upper-cased: DERSAN and Derecho de
                                    // saneamiento both become DERSAN, and any other name is stored
                                    // upper-cased. Every local transfer gets rate 0.
                                    switch (trasladadosImp["ImpLocTrasladado"].ToString().ToUpper())
                                    {
                                        case "DERSAN":
                                            var DERSAN = new CLS_ImpuestosTrasladosInfo();
                                            DERSAN.Id = 0;
                                            DERSAN.IdComprobante = 0;
                                            DERSAN.impuesto = "DERSAN";
                                            DERSAN.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                            DERSAN.tasa = 0;
                                            ImpuestosTrasladados.Add(DERSAN);
                                            break;
                                        case "DERECHO DE SANEAMIENTO":
                                            var DERSANEAMIENTO = new CLS_ImpuestosTrasladosInfo();
                                            DERSANEAMIENTO.Id = 0;
                                            DERSANEAMIENTO.IdComprobante = 0;
                                            DERSANEAMIENTO.impuesto = "DERSAN";
                                            DERSANEAMIENTO.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                            DERSANEAMIENTO.tasa = 0;
                                            ImpuestosTrasladados.Add(DERSANEAMIENTO);
                                            break;
                                        default:
                                            var newImpLoc = new CLS_ImpuestosTrasladosInfo();
                                            newImpLoc.Id = 0;
                                            newImpLoc.IdComprobante = 0;
                                            newImpLoc.impuesto = trasladadosImp["ImpLocTrasladado"].ToString().ToUpper();
                                            newImpLoc.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                            newImpLoc.tasa = 0;
                                            ImpuestosTrasladados.Add(newImpLoc);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wrapped with this method's label and the full exception text.
                throw new Exception(string.Format("SetTrasladosLocales33: {0}", ex));
            }
        }

        /// <summary>
        /// 3.2 version of SetTrasladosLocales33. It reads every
        /// "implocal:TrasladosLocales" element, does not log each name, and leaves the rate at the
        /// row's default.
        /// </summary>
        public void SetTrasladosLocales32(cfdv3_2.Comprobante Comprobante)
        {
            try
            {
                foreach (XmlElement node in Comprobante.Complemento.Any)
                {
                    if (node.Name == "implocal:ImpuestosLocales")
                    {
                        for (int i = 0; i < node.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                        {
                            XmlNode xmlNode = node.GetElementsByTagName("implocal:TrasladosLocales").Item(i);
                            XmlTextReader reader = new
                                  XmlTextReader(xmlNode.OuterXml, XmlNodeType.Element, null);
                            DataSet dsImpuestos = new DataSet();
                            dsImpuestos.ReadXml(reader);
                            DataTable Trasladados = dsImpuestos.Tables[0];
                            foreach (DataRow trasladadosImp in Trasladados.Rows)
                            {
                                // Same name mapping as the 3.3 version: both DERSAN and DERECHO DE
                                // SANEAMIENTO, in any case, are stored as DERSAN.
                                switch (trasladadosImp["ImpLocTrasladado"].ToString().ToUpper())
                                {
                                    case "DERSAN":
                                        var DERSAN = new CLS_ImpuestosTrasladosInfo();
                                        DERSAN.Id = 0;
                                        DERSAN.IdComprobante = 0;
                                        DERSAN.impuesto = "DERSAN";
                                        DERSAN.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                        ImpuestosTrasladados.Add(DERSAN);
                                        break;
                                    case "DERECHO DE SANEAMIENTO":
                                        var DERSANEAMIENTO = new CLS_ImpuestosTrasladosInfo();
                                        DERSANEAMIENTO.Id = 0;
                                        DERSANEAMIENTO.IdComprobante = 0;
                                        DERSANEAMIENTO.impuesto = "DERSAN";
                                        DERSANEAMIENTO.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                        ImpuestosTrasladados.Add(DERSANEAMIENTO);
                                        break;
                                    default:
                                        var newImpLoc = new CLS_ImpuestosTrasladosInfo();
                                        newImpLoc.Id = 0;
                                        newImpLoc.IdComprobante = 0;
                                        newImpLoc.impuesto = trasladadosImp["ImpLocTrasladado"].ToString().ToUpper();
                                        newImpLoc.importe = Convert.ToSingle(trasladadosImp["Importe"]);
                                        ImpuestosTrasladados.Add(newImpLoc);
                                        break;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors come back prefixed with this method's label and the full exception text.
                throw new Exception(string.Format("SetTrasladosLocales32: {0}", ex));
            }
        }

        /// <summary>
        /// Checks XML text and loads it into ActualDataSet for the GetXMLInfo methods. RutaArchivo
        /// returns false at once; Texto takes FullFileName as the XML itself; any other TipoString
        /// leaves the text null, skips parsing and returns true. Parse errors and documents with
        /// neither an Emisor nor a Receptor table are rethrown as a new Exception with the message.
        /// </summary>
        public bool IsValid(string FullFileName, string TipoString)
        {
            try
            {
                CLS_ComprobanteInfo ComprobanteInfo = new CLS_ComprobanteInfo();
                switch (TipoString)
                {
                    case "RutaArchivo":
                        return false;
                    case "Texto":
                        // The two sequences shown are replaced with ü and Ü before anything else
                        // reads the text.
                        ComprobanteInfo.CFDXML = FullFileName.Replace("Ã¼", "ü").Replace("Ãœ", "Ü");
                        break;
                }
                // Empty or whitespace text skips parsing and returns true without touching
                // ActualDataSet or FacturakInfo.
                if (ComprobanteInfo.CFDXML != null && ComprobanteInfo.CFDXML.Trim() != "")
                {
                    var AddendaBAL = new CLS_AddendaBAL();
                    AddendaBAL.RemoveAddendaNode(ComprobanteInfo);
                    // RemoveComplementosNode takes the info by ref, so it can replace the object
                    // whose CFDXML is read next.
                    RemoveComplementosNode(ref ComprobanteInfo);
                    StringReader theReader = new StringReader(ComprobanteInfo.CFDXML);
                    this.ActualDataSet = new DataSet();
                    // ReadXml infers one table per element name, such as Emisor, Receptor,
                    // Comprobante and TimbreFiscalDigital, which the GetXMLInfo methods read later
                    // by name.
                    this.ActualDataSet.ReadXml(theReader);

                    // Rejected only when both tables are missing; a document with either an Emisor
                    // or a Receptor table passes.
                    if (!this.ActualDataSet.Tables.Contains("Emisor") && !this.ActualDataSet.Tables.Contains("Receptor"))
                    {
                        throw new Exception("Este documento no es valido.");
                    }

                    CLS_CompaniaBAL companyBAL = new CLS_CompaniaBAL();
                    companyBAL.ConnectionString = this.ConnectionString;
                    // Company info is loaded only for documents that pass the check, using the
                    // instance's connection string.
                    this.FacturakInfo = companyBAL.GetCompaniaInfo();
                }
            } catch (Exception ex)
            {
                // Every failure, including the rejection above, reaches the caller as a new
                // Exception carrying only the message.
                throw new Exception(ex.Message);
            }
            return true;
        }




        /// <summary>
        /// Builds a CLS_gComprobanteInfo header and its concept lines from a 3.3 invoice: header
        /// fields come from the typed Comprobante, stamp data and per-concept taxes from a private
        /// data set read from the XML text. It does not read or change instance fields. Errors are
        /// rethrown as the same exception object.
        /// </summary>
        public static CLS_gComprobanteInfo CreategComprobanteObject3_3(CLS_gComprobanteInfo gComprobanteInfo, LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3.Comprobante Comprobante, string FullFileName, string TipoString)
        {
            try
            {
                CLS_ComprobanteInfo ComprobanteInfo = new CLS_ComprobanteInfo();
                // Texto means FullFileName holds the XML; for RutaArchivo or any other value
                // CFDXML stays null.
                switch (TipoString)
                {
                    case "RutaArchivo":
                        break;
                    case "Texto":
                        // The two sequences shown are replaced with ü and Ü before the text is
                        // parsed, as in IsValid.
                        ComprobanteInfo.CFDXML = FullFileName.Replace("Ã¼", "ü").Replace("Ãœ", "Ü");
                        break;
                }
                CLS_AddendaBAL AddendaBAL = new CLS_AddendaBAL();
                AddendaBAL.RemoveAddendaNode(ComprobanteInfo);
                // A separate base-class instance is created because this method is static and has
                // no instance of its own to call RemoveComplementosNode on.
                CLS_IoXMLBAL XMLBAL = new CLS_IoXMLBAL();
                XMLBAL.RemoveComplementosNode(ref ComprobanteInfo);
                StringReader theReader = new StringReader(ComprobanteInfo.CFDXML);

                if (gComprobanteInfo == null) gComprobanteInfo = new CLS_gComprobanteInfo();

                DataSet ActualDataSet = new DataSet();
                // If the plain read throws, it is retried once on a fresh reader with
                // CLS_IoXMLBAL.Tables_CollectionChanging attached and the static CLS_IoXMLBAL.cont
                // reset to 0. An error in the retry goes to the outer catch.
                try
                {
                    ActualDataSet = new DataSet();
                    ActualDataSet.ReadXml(theReader);
                }
                catch (Exception)
                {
                    CLS_IoXMLBAL.cont = 0;
                    theReader = new StringReader(ComprobanteInfo.CFDXML);
                    ActualDataSet = new DataSet();
                    ActualDataSet.Tables.CollectionChanging +=
                        new System.ComponentModel.CollectionChangeEventHandler(CLS_IoXMLBAL.Tables_CollectionChanging);
                    ActualDataSet.ReadXml(theReader);
                }
                Comprobante.Serie = ComprobanteInfo != null ? (Comprobante.Serie) : string.Empty;
                if (gComprobanteInfo == null) gComprobanteInfo = new CLS_gComprobanteInfo();
                gComprobanteInfo.CondicionesDePago = Comprobante.CondicionesDePago;
                gComprobanteInfo.Descuento = Convert.ToDouble(Comprobante.Descuento);
                gComprobanteInfo.EmisorRazonSocial = Comprobante.Emisor.Nombre;
                gComprobanteInfo.EmisorRFC = Comprobante.Emisor.Rfc;
                gComprobanteInfo.InvoiceDate = Comprobante.Fecha;
                // Stamp date, certificate number, seals and UUID all come from the first
                // TimbreFiscalDigital row; FechaTimbrado goes through Convert.ToDateTime without
                // the zone test used in GetXMLInfo3_3.
                gComprobanteInfo.FechaTimbrado = gComprobanteInfo.FechaTimbrado = Convert.ToDateTime(ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                gComprobanteInfo.Folio = Comprobante.Folio;
                gComprobanteInfo.FormaDePago = Comprobante.FormaPago;
                gComprobanteInfo.IdgMaestra = 0;
                // Iva takes the amount of the first transferred tax only; an invoice without
                // transfers leaves Iva at its default.
                if (Comprobante.Impuestos.Traslados.Count > 0)
                    gComprobanteInfo.Iva = Convert.ToDouble(Comprobante.Impuestos.Traslados[0].Importe);
                gComprobanteInfo.NoCertificadoSAT = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["noCertificadoSAT"].ToString();
                gComprobanteInfo.Confirmacion = Comprobante.Confirmacion;
                gComprobanteInfo.CfdiRelacionadoTipoRelacion = Comprobante.CfdiRelacionados.TipoRelacion;
                // Related UUIDs are joined with commas, each stripped of CRLF sequences; two UUIDs
                // A and B give A,B. With none, CfdiRelacionadoUUID is left unset.
                var cantRelacionados = Comprobante.CfdiRelacionados.CfdiRelacionado.Count;
                if (cantRelacionados > 0)
                {
                    string relacionados = "";
                    for (int i = 0; i <= cantRelacionados - 1; i++)
                        relacionados += Comprobante.CfdiRelacionados.CfdiRelacionado[i].UUID.Replace("\r\n", string.Empty) + (i < cantRelacionados - 1 ? "," : "");
                    gComprobanteInfo.CfdiRelacionadoUUID = relacionados;
                }
                gComprobanteInfo.ReceptorRazonSocial = Comprobante.Receptor.Nombre;
                gComprobanteInfo.ReceptorRFC = Comprobante.Receptor.Rfc;
                gComprobanteInfo.ReceptorResidenciafiscal = Comprobante.Receptor.ResidenciaFiscal;
                gComprobanteInfo.ReceptorNumregidtrib = Comprobante.Receptor.NumRegIdTrib;
                gComprobanteInfo.ReceptorUsoCFDI = Comprobante.Receptor.UsoCFDI;
                gComprobanteInfo.SelloCFD = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                gComprobanteInfo.SelloSAT = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                gComprobanteInfo.Serie = Comprobante.Serie;
                gComprobanteInfo.Subtotal = Convert.ToDouble(Comprobante.SubTotal);
                gComprobanteInfo.Total = Convert.ToDouble(Comprobante.Total);
                gComprobanteInfo.UUID = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                // Concept lines are built only when the data set has a Concepto table; without
                // one, Detalle is left as it was.
                if (ActualDataSet.Tables.Contains("Concepto"))
                {
                    List<CLS_gComprobanteDetalleInfo> Detalle = new List<CLS_gComprobanteDetalleInfo>();
                    foreach (DataRow dr in ActualDataSet.Tables["Concepto"].Rows)
                    {
                        CLS_gComprobanteDetalleInfo d = new CLS_gComprobanteDetalleInfo();
                        // Each column is read only when present, so a missing attribute leaves
                        // that field at its default instead of throwing.
                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("noIdentificacion"))
                            d.NoIdentificacion = dr["noIdentificacion"].ToString();

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("cantidad"))
                            d.Cantidad = Convert.ToDouble(dr["cantidad"].ToString());

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("descripcion"))
                            d.Descripcion = dr["descripcion"].ToString();

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("importe"))
                            d.Importe = Convert.ToDouble(dr["importe"].ToString());

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("unidad"))
                            d.Unidad = dr["unidad"].ToString();

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("valorUnitario"))
                            d.valorUnitario = Convert.ToDouble(dr["valorUnitario"].ToString());

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("ClaveProdServ"))
                            d.ClaveProdServ = dr["ClaveProdServ"].ToString();

                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("ClaveUnidad"))
                            d.ClaveUnidad = dr["ClaveUnidad"].ToString();

                        // A DBNull value turns into empty text through ToString, which is taken as
                        // 0 here and in the tax fields below.
                        if (ActualDataSet.Tables["Concepto"].Columns.Contains("Descuento"))
                            d.DescuentoC = dr["Descuento"].ToString() == "" ? 0 :
                                Convert.ToDecimal(dr["Descuento"].ToString());

                        // ReadXml links nested elements through generated columns named after the
                        // parent table plus _Id: a concept's Impuestos rows carry its Concepto_Id,
                        // their Traslados and Retenciones rows carry Impuestos_Id, and each
                        // Traslado or Retencion row carries its wrapper's Id. The Select calls
                        // walk that chain from the concept down to each tax row.
                        if (ActualDataSet != null && ActualDataSet.Tables.Contains("Impuestos") && ActualDataSet.Tables["Impuestos"].Rows.Count > 0)
                        {
                            DataTable Impuestos = ActualDataSet.Tables["Impuestos"];
                            List<CLS_ImpuestoProducto_Info> lstImpuestos = new List<CLS_ImpuestoProducto_Info>();
                            // Without a Concepto_Id column no Impuestos row can be tied to a
                            // concept, so the line gets no taxes.
                            if (Impuestos.Columns.Contains("Concepto_Id"))
                            {
                                // For a concept whose Concepto_Id is 1, the filter reads
                                // Concepto_Id=1 and returns only that concept's tax blocks.
                                DataRow[] ImpuestosDataRows = Impuestos.Select(String.Format("Concepto_Id={0}", dr["Concepto_Id"].ToString()));
                                if (ImpuestosDataRows != null && (ImpuestosDataRows.Length > 0))
                                {
                                    foreach (DataRow ImpuestosRow in ImpuestosDataRows)
                                    {
                                        if (ActualDataSet != null && ActualDataSet.Tables.Contains("Traslados") && ActualDataSet.Tables["Traslados"].Rows.Count > 0)
                                        {
                                            DataTable Traslados = ActualDataSet.Tables["Traslados"];
                                            // Each tax block's Impuestos_Id selects its Traslados
                                            // wrapper rows, and each wrapper's Traslados_Id then
                                            // selects the individual Traslado rows.
                                            DataRow[] TrasladosDataRows = Traslados.Select(String.Format("Impuestos_Id={0}", ImpuestosRow["Impuestos_Id"].ToString()));
                                            if (TrasladosDataRows != null && (TrasladosDataRows.Length > 0))
                                            {
                                                foreach (DataRow TrasladosRow in TrasladosDataRows)
                                                {
                                                    DataTable Traslado = ActualDataSet.Tables["Traslado"];
                                                    DataRow[] TrasladoDataRows = Traslado.Select(String.Format("Traslados_Id={0}", TrasladosRow["Traslados_Id"].ToString()));
                                                    if (TrasladoDataRows != null && (TrasladoDataRows.Length > 0))
                                                    {
                                                        foreach (DataRow TrasladoRow in TrasladoDataRows)
                                                        {
                                                            // Each matching Traslado overwrites the flat Tras_
                                                            // fields, so with several transferred taxes they
                                                            // describe the last one, while lstImpuestos keeps an
                                                            // entry for every one.
                                                            if (TrasladoRow["Base"] != null)
                                                                d.Tras_Base = TrasladoRow["Base"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(TrasladoRow["Base"].ToString());
                                                            if (TrasladoRow["Impuesto"] != null)
                                                                d.Tras_Impuesto = TrasladoRow["Impuesto"].ToString();
                                                            if (TrasladoRow["TipoFactor"] != null)
                                                                d.Tras_TipoFactor = TrasladoRow["TipoFactor"].ToString();
                                                            if (ActualDataSet.Tables["Traslado"].Columns.Contains("TasaoCuota") && TrasladoRow["TasaOCuota"] != null)
                                                                d.Tras_TasaoCuota = TrasladoRow["TasaOCuota"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(TrasladoRow["TasaOCuota"].ToString());
                                                            if (ActualDataSet.Tables["Traslado"].Columns.Contains("Importe") && TrasladoRow["Importe"] != null)
                                                            {
                                                                d.Tras_Importe = TrasladoRow["Importe"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(TrasladoRow["Importe"].ToString());
                                                                if (TrasladoRow["Impuesto"] != null)
                                                                {
                                                                    // The tax code or name picks the bucket: 002 or IVA
                                                                    // fills Tras_Iva, 003 or IEPS fills Tras_IEPS, and
                                                                    // other taxes fill neither.
                                                                    switch (TrasladoRow["Impuesto"].ToString())
                                                                    {
                                                                        case "002":
                                                                        case "IVA":
                                                                            d.Tras_Iva = TrasladoRow["Importe"] == DBNull.Value ? 0 :
                                                                                Convert.ToDecimal(TrasladoRow["Importe"]);
                                                                            break;
                                                                        case "003":
                                                                        case "IEPS":
                                                                            d.Tras_IEPS = TrasladoRow["Importe"] == DBNull.Value ? 0 :
                                                                                Convert.ToDecimal(TrasladoRow["Importe"]);
                                                                            break;
                                                                    }
                                                                }
                                                            }
                                                            // One CLS_ImpuestoProducto_Info per transferred tax,
                                                            // with DBNull mapped to 0 or empty text and Tipo set
                                                            // to Traslado.
                                                            CLS_ImpuestoProducto_Info lstImp = new CLS_ImpuestoProducto_Info();
                                                            if (TrasladoRow["Base"] != null)
                                                                lstImp.Base = TrasladoRow["Base"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(TrasladoRow["Base"].ToString());
                                                            if (ActualDataSet.Tables["Traslado"].Columns.Contains("Importe") && TrasladoRow["Importe"] != null)
                                                                lstImp.Importe = TrasladoRow["Importe"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(TrasladoRow["Importe"].ToString());
                                                            if (TrasladoRow["Impuesto"] != null)
                                                                lstImp.Impuesto = TrasladoRow["Impuesto"] == DBNull.Value ? string.Empty :
                                                                    TrasladoRow["Impuesto"].ToString();
                                                            if (ActualDataSet.Tables["Traslado"].Columns.Contains("TasaOCuota") && TrasladoRow["TasaOCuota"] != null)
                                                                lstImp.TasaOCuota = TrasladoRow["TasaOCuota"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(TrasladoRow["TasaOCuota"].ToString());
                                                            lstImp.Tipo = "Traslado";
                                                            if (TrasladoRow["TipoFactor"] != null)
                                                                lstImp.TipoFactor = TrasladoRow["TipoFactor"] == DBNull.Value ? string.Empty :
                                                                    TrasladoRow["TipoFactor"].ToString();
                                                            lstImpuestos.Add(lstImp);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Withholdings are found the same way, through the
                                        // Retenciones wrapper rows of the same tax block.
                                        if (ActualDataSet != null && ActualDataSet.Tables.Contains("Retenciones") && ActualDataSet.Tables["Retenciones"].Rows.Count > 0)
                                        {
                                            DataTable Retenciones = ActualDataSet.Tables["Retenciones"];
                                            DataRow[] RetencionesDataRows = Retenciones.Select(String.Format("Impuestos_Id={0}", ImpuestosRow["Impuestos_Id"].ToString()));
                                            if (RetencionesDataRows != null && (RetencionesDataRows.Length > 0))
                                            {
                                                foreach (DataRow RetencionesRow in RetencionesDataRows)
                                                {
                                                    DataTable Retencion = ActualDataSet.Tables["Retencion"];
                                                    DataRow[] RetencionDataRows = Retencion.Select(String.Format("Retenciones_Id={0}", RetencionesRow["Retenciones_Id"].ToString()));
                                                    if (RetencionDataRows != null && (RetencionDataRows.Length > 0))
                                                    {
                                                        foreach (DataRow RetencionRow in RetencionDataRows)
                                                        {
                                                            // The Ret_ fields follow the transfer pattern and
                                                            // hold the last matching withholding, while
                                                            // lstImpuestos gains one entry per row.
                                                            if (RetencionRow["Base"] != null)
                                                                d.Ret_Base = RetencionRow["Base"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(RetencionRow["Base"].ToString());
                                                            if (RetencionRow["Impuesto"] != null)
                                                                d.Ret_Impuesto = RetencionRow["Impuesto"].ToString();
                                                            if (RetencionRow["TipoFactor"] != null)
                                                                d.Ret_TipoFactor = RetencionRow["TipoFactor"].ToString();
                                                            if (ActualDataSet.Tables["Retencion"].Columns.Contains("TasaoCuota") && RetencionRow["TasaoCuota"] != null)
                                                                d.Ret_TasaoCuota = RetencionRow["TasaoCuota"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(RetencionRow["TasaoCuota"].ToString());
                                                            if (ActualDataSet.Tables["Retencion"].Columns.Contains("Importe") && RetencionRow["Importe"] != null)
                                                                d.Ret_Importe = RetencionRow["Importe"].ToString() == "" ? 0 :
                                                                    Convert.ToDecimal(RetencionRow["Importe"].ToString());
                                                            CLS_ImpuestoProducto_Info lstImp = new CLS_ImpuestoProducto_Info();
                                                            if (RetencionRow["Base"] != null)
                                                                lstImp.Base = RetencionRow["Base"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(RetencionRow["Base"].ToString());
                                                            if (ActualDataSet.Tables["Retencion"].Columns.Contains("Importe") && RetencionRow["Importe"] != null)
                                                                lstImp.Importe = RetencionRow["Importe"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(RetencionRow["Importe"].ToString());
                                                            if (RetencionRow["Impuesto"] != null)
                                                                lstImp.Impuesto = RetencionRow["Impuesto"] == DBNull.Value ? string.Empty :
                                                                    RetencionRow["Impuesto"].ToString();
                                                            if (ActualDataSet.Tables["Retencion"].Columns.Contains("TasaOCuota") && RetencionRow["TasaOCuota"] != null)
                                                                lstImp.TasaOCuota = RetencionRow["TasaOCuota"] == DBNull.Value ? Convert.ToDecimal(0) :
                                                                    Convert.ToDecimal(RetencionRow["TasaOCuota"].ToString());
                                                            // Tipo tells withholding entries apart from transfer
                                                            // entries in the shared per-concept list.
                                                            lstImp.Tipo = "Retencion";
                                                            if (RetencionRow["TipoFactor"] != null)
                                                                lstImp.TipoFactor = RetencionRow["TipoFactor"] == DBNull.Value ? string.Empty :
                                                                    RetencionRow["TipoFactor"].ToString();
                                                            lstImpuestos.Add(lstImp);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The same list is assigned after each tax block, so
                                        // d.Impuesto ends up holding every tax of the concept.
                                        d.Impuesto = lstImpuestos;
                                    }
                                }
                            }
                        }
                        // Every concept row yields one line, whether or not it has taxes.
                        Detalle.Add(d);
                    }
                    gComprobanteInfo.Detalle = Detalle;
                }

                return gComprobanteInfo;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 3.2 form of CreategComprobanteObject3_3. It takes the XML text without the character
        /// replacement, reads it once with no retry, copies emitter and receiver address fields,
        /// and builds concept lines from the lower-case 3.2 attribute names without per-concept
        /// taxes. Errors are rethrown as the same exception object.
        /// </summary>
        public static CLS_gComprobanteInfo CreategComprobanteObject(CLS_gComprobanteInfo gComprobanteInfo, LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_2.Comprobante Comprobante, string FullFileName, string TipoString)
        {
            try
            {
                CLS_ComprobanteInfo ComprobanteInfo = new CLS_ComprobanteInfo();
                switch (TipoString)
                {
                    case "RutaArchivo":
                        break;
                    case "Texto":
                        // Texto means FullFileName holds the XML; any other TipoString leaves
                        // CFDXML null.
                        ComprobanteInfo.CFDXML = FullFileName;
                        break;
                }
                CLS_AddendaBAL AddendaBAL = new CLS_AddendaBAL();
                AddendaBAL.RemoveAddendaNode(ComprobanteInfo);
                CLS_IoXMLBAL XMLBAL = new CLS_IoXMLBAL();
                XMLBAL.RemoveComplementosNode(ref ComprobanteInfo);
                StringReader theReader = new StringReader(ComprobanteInfo.CFDXML);
                if (gComprobanteInfo == null) gComprobanteInfo = new CLS_gComprobanteInfo();
                DataSet ActualDataSet = new DataSet();
                // A single read with no CollectionChanging retry; a read error goes straight to
                // the outer catch.
                ActualDataSet.ReadXml(theReader);
                Comprobante.serie = ComprobanteInfo != null ? (Comprobante.serie) : string.Empty;
                if (gComprobanteInfo == null) gComprobanteInfo = new CLS_gComprobanteInfo();
                gComprobanteInfo.CondicionesDePago = Comprobante.condicionesDePago;
                gComprobanteInfo.Descuento = Convert.ToDouble(Comprobante.descuento);
                // DomicilioFiscal is dereferenced directly, so an invoice that omits it throws.
                // The receiver's Domicilio is optional; without it its fields stay null.
                gComprobanteInfo.EmisorCalle = Comprobante.Emisor.DomicilioFiscal.calle;
                gComprobanteInfo.EmisorCodigoPostal = Comprobante.Emisor.DomicilioFiscal.codigoPostal;
                gComprobanteInfo.EmisorColonia = Comprobante.Emisor.DomicilioFiscal.colonia;
                gComprobanteInfo.EmisorEstado = Comprobante.Emisor.DomicilioFiscal.estado;
                gComprobanteInfo.EmisorMunicipio = Comprobante.Emisor.DomicilioFiscal.municipio;
                gComprobanteInfo.EmisorNoExterior = Comprobante.Emisor.DomicilioFiscal.noExterior;
                gComprobanteInfo.EmisorPais = Comprobante.Emisor.DomicilioFiscal.pais;
                gComprobanteInfo.EmisorRazonSocial = Comprobante.Emisor.nombre;
                gComprobanteInfo.EmisorRFC = Comprobante.Emisor.rfc;
                gComprobanteInfo.InvoiceDate = Comprobante.fecha;
                // Stamp date, certificate number, seals and UUID come from the first
                // TimbreFiscalDigital row, as in the 3.3 version.
                gComprobanteInfo.FechaTimbrado = Convert.ToDateTime(ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                gComprobanteInfo.Folio = Comprobante.folio;
                gComprobanteInfo.FormaDePago = Comprobante.formaDePago;
                gComprobanteInfo.IdgMaestra = 0;
                // Iva takes the first transferred tax's amount only; with no transfers it keeps
                // its default.
                if (Comprobante.Impuestos.Traslados.Count > 0)
                    gComprobanteInfo.Iva = Convert.ToDouble(Comprobante.Impuestos.Traslados[0].importe);
                gComprobanteInfo.NoCertificadoSAT = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["noCertificadoSAT"].ToString();
                gComprobanteInfo.ReceptorCalle = Comprobante.Receptor.Domicilio?.calle;
                gComprobanteInfo.ReceptorCodigoPostal = Comprobante.Receptor.Domicilio?.codigoPostal;
                gComprobanteInfo.ReceptorColonia = Comprobante.Receptor.Domicilio?.colonia;
                gComprobanteInfo.ReceptorEstado = Comprobante.Receptor.Domicilio?.estado;
                gComprobanteInfo.ReceptorMunicipio = Comprobante.Receptor.Domicilio?.municipio;
                gComprobanteInfo.ReceptorNoExterior = Comprobante.Receptor.Domicilio?.noExterior;
                gComprobanteInfo.ReceptorPais = Comprobante.Receptor.Domicilio?.pais;
                gComprobanteInfo.ReceptorRazonSocial = Comprobante.Receptor.nombre;
                gComprobanteInfo.ReceptorRFC = Comprobante.Receptor.rfc;
                gComprobanteInfo.SelloCFD = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                gComprobanteInfo.SelloSAT = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                gComprobanteInfo.Serie = Comprobante.serie;
                gComprobanteInfo.Subtotal = Convert.ToDouble(Comprobante.subTotal);
                gComprobanteInfo.Total = Convert.ToDouble(Comprobante.total);
                gComprobanteInfo.UUID = ActualDataSet.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                // One detail line per Concepto row; each lower-case column is read only when
                // present.
                List<CLS_gComprobanteDetalleInfo> Detalle = new List<CLS_gComprobanteDetalleInfo>();
                foreach (DataRow dr in ActualDataSet.Tables["Concepto"].Rows)
                {
                    CLS_gComprobanteDetalleInfo d = new CLS_gComprobanteDetalleInfo();
                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("noIdentificacion"))
                        d.NoIdentificacion = dr["noIdentificacion"].ToString();

                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("cantidad"))
                        d.Cantidad = Convert.ToDouble(dr["cantidad"].ToString());

                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("descripcion"))
                        d.Descripcion = dr["descripcion"].ToString();

                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("importe"))
                        d.Importe = Convert.ToDouble(dr["importe"].ToString());

                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("unidad"))
                        d.Unidad = dr["unidad"].ToString();

                    if (ActualDataSet.Tables["Concepto"].Columns.Contains("valorUnitario"))
                        d.valorUnitario = Convert.ToDouble(dr["valorUnitario"].ToString());

                    Detalle.Add(d);
                }
                gComprobanteInfo.Detalle = Detalle;
                return gComprobanteInfo;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the static list as the last parse and the local-tax methods left it; it is the
        /// same list object, so changes made by the caller show in later calls on any instance.
        /// </summary>
        public List<CLS_ImpuestosTrasladosInfo> GetImpuestosTrasladados()
        {
            return ImpuestosTrasladados;
        }

        /// <summary>
        /// The withholdings of the last parse plus any local withholdings added by
        /// SetRetencionesLocales33.
        /// </summary>
        public List<CLS_ImpuestosRetencionesInfo> GetImpuestosRetenidos()
        {
            return ImpuestosRetenidos;
        }

        /// <summary>
        /// Filled only by GetXMLInfo3_3; after a 3.2 parse it is an empty list.
        /// </summary>
        public List<CLS_PagoSATInfo> GetPagos()
        {
            return Pagos;
        }

        /// <summary>
        /// Holds the related documents of the last Pago parsed, not of every Pago.
        /// </summary>
        public List<CLS_DoctoRelacionadoSATInfo> GetDoctosRelacionados()
        {
            return DoctosRelacionados;
        }

        /// <summary>
        /// Holds the tax blocks of the last Pago parsed.
        /// </summary>
        public List<CLS_ImpuestosSATInfo> GetImpuestosPago()
        {
            return ImpuestosPago;
        }

        public List<CLS_RetencionSATInfo> GetRetencionesPago()
        {
            return RetencionesPago;
        }

        public List<CLS_TrasladoSATInfo> GetTrasladosPago()
        {
            return TrasladosPago;
        }

        public List<CLS_gCFDIRelacionado_SATInfo> GetCFDIRelacionados()
        {
            return gCFDIRelacionados;
        }

        /// <summary>
        /// Every foreign-trade complement of the last invoice, in document order; empty when the
        /// invoice has none.
        /// </summary>
        public List<CLS_ComercioExteriorSATInfo> GetComercioExteriorList()
        {
            return ComercioExteriorList;
        }
    }
}
