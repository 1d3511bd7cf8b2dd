/*
 * Runs the public calls of the audit and VeldeTix libraries against a live database shared through
 * the "Database" collection. Each test inserts its own rows with raw SQL, or imports sample CFDI
 * through BatchTests, then calls a business-layer method, a stored procedure or a stored report
 * and checks the rows it returns. Row keys come from one static counter, m_Doc, so keys drawn from
 * it never repeat within a run. Reports go through Report, which first checks that the supplied
 * answers match the report's questions and then executes the report's stored SQL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using VeldeTix.BusinessLayer;
using VeldeTix.EntityObjects;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>The libraries' public calls: special master records, related CFDI, VeldeTix month queries, XML, reports.</summary>
    [Collection("Database")]
    public class LibraryTests
    {
        /// <summary>
        /// Every helper, stored procedure call and report in this class runs on this global
        /// connection string.
        /// </summary>
        static string Conn { get { return GLOBAL.CONFIG.SystemConnectionString; } }
        /// <summary>
        /// Runs any statement text and returns its result table. It is also used for INSERT, UPDATE
        /// and DELETE statements, whose result is ignored.
        /// </summary>
        static DataTable Sql(string q) { return SqlHelper.ExecuteDatatable(q, Conn); }
        /// <summary>
        /// Static counter shared by all tests in the class. Each helper pre-increments it, so the
        /// first key handed out is 900001. Tests in one xUnit collection do not run in parallel, so
        /// the increments do not race.
        /// </summary>
        static int m_Doc = 900000;

        /// <summary>A gMaestraSAT row of a month: origin, series, branch, cancelled; returns its NUM_DOC.</summary>
        static int MaestraSAT(string mes, string origen, string serie, int sucursal = 0, bool cancelado = false, string uuid = null, string fecha = "2021-01-15", double total = 116)
        {
            // The same new number becomes both NUM_DOC and FolioSAT, because '{0}' appears twice
            // in the VALUES list.
            int d = ++m_Doc;
            // The invariant culture makes the double total print with a period, so 116.5 is
            // written as "116.5" and never "116,5". The year is fixed at 2021, the type at 'I' and
            // the XML at a stub. fecha fills both the stamping and the invoicing date. A null uuid
            // is replaced with a fresh Guid.
            Sql(string.Format(System.Globalization.CultureInfo.InvariantCulture, "INSERT INTO gMaestraSAT (NUM_DOC, MesSAT, AnioSAT, OrigenSAT, SerieSAT, FolioSAT, SucursalSAT, CanceladoSAT, UUIDSAT, TipoComprobanteSAT, TotalSAT, XmlSAT, FechaTimbradoSAT, FechaFacturacionSAT) " +
                "VALUES ({0}, '{1}', 2021, '{2}', '{3}', '{0}', {4}, {5}, '{6}', 'I', {7}, '<x/>', '{8}', '{8}')", d, mes, origen, serie, sucursal, cancelado ? 1 : 0, uuid ?? Guid.NewGuid().ToString(), total, fecha));
            return d;
        }

        /// <summary>
        /// Inserts a company-side gMaestra row with a fixed year of 2021, a total of 116 and a
        /// stamp date of 2021-03-10. Its XML is a tiny element that carries the uuid, so GetXML can
        /// be checked for containing it.
        /// </summary>
        static int Maestra(string mes, string origen, bool cancelado = false, string uuid = null, string version = "3.3")
        {
            // The key comes from the same counter as MaestraSAT, so gMaestra and gMaestraSAT rows
            // never share a number within a run.
            int d = ++m_Doc;
            Sql(string.Format("INSERT INTO gMaestra (NUM_DOC, Mes, Anio, Origen, Cancelado, UUID, Version, Total, Xml, FechaTimbrado) VALUES ({0}, '{1}', 2021, '{2}', {3}, '{4}', '{5}', 116, '<x u=\"{4}\"/>', '2021-03-10')",
                d, mes, origen, cancelado ? 1 : 0, uuid ?? Guid.NewGuid().ToString(), version));
            return d;
        }

        /// <summary>
        /// Uuid33 is the UUID that the first test reads from cfdi33.xml. Kemper is the issuer RFC
        /// written in the fixtures and is swapped for the company RFC. Xodar is the receiver RFC
        /// that the first test checks.
        /// </summary>
        const string Uuid33 = "5F2C1A3B-8D4E-4B6F-9A7C-1E2D3F4A5B6C", Kemper = "EKU9003173C9", Xodar = "XOJI740919U48";

        /// <summary>RFC of the company of the database (Kemper, the issuer of the test CFDI, unless the database has another one).</summary>
        static string Rfc
        {
            get
            {
                // Inserts company 1 with Kemper only when no company with a positive key exists,
                // so an existing company is kept.
                Sql("IF NOT EXISTS (SELECT 1 FROM Compania WHERE NUM_DOC > 0) INSERT INTO Compania (NUM_DOC, Rfc, RazonSocial) VALUES (1, '" + Kemper + "', 'ESCUELA KEMPER URGATE')");
                // Returns the RFC of the lowest positive key. Both statements run again on every
                // read of the property.
                return Sql("SELECT Rfc FROM Compania WHERE NUM_DOC > 0 ORDER BY NUM_DOC").Rows[0][0].ToString();
            }
        }
        /// <summary>The test CFDI 3.3, issued by the company.</summary>
        static string Cfdi33 { get { return File.ReadAllText(Path.Combine(DatabaseFixture.DataFolder, "cfdi33.xml")).Replace(Kemper, Rfc); } }

        /// <summary>Reads a CFDI 3.3 text as CLS_ComplementosPagosSATDAL does: IsValid, GetXMLInfo3_3, CreategComprobanteObject3_3.</summary>
        static CLS_gMaestraInfo Read33(string xml, out CLS_gComprobanteInfo comprobante, string tipoFecha = "Fecha de Timbrado")
        {
            // TipoFecha decides which date of the CFDI sets the month, as the second test shows.
            // The grouping list is empty.
            var io = new CLS_IoXML_BAL { GralConfig = new CLS_GeneralConfig_Info { TipoFecha = tipoFecha }, AgrupacionesList = new List<CLS_AgrupacionesInfo>() };
            // The text must pass IsValid before deserialization. An invalid text fails here
            // instead of inside the readers.
            Assert.True(io.IsValid(xml, "Texto"));
            var c33 = LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3.Comprobante.Deserialize(xml);
            // Fills a new master record from the deserialized object. A fresh log object is
            // passed, so nothing is logged to earlier state.
            var m = io.GetXMLInfo3_3(new CLS_gMaestraInfo { XML = xml }, c33, new CLS_BitacoraInfo());
            // The voucher is built in two stages: a generic object made from the master record,
            // then completed with the 3.3 fields taken from the object model and the raw text.
            comprobante = CLS_IoXML_BAL.CreategComprobanteObject3_3(LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_IoXMLBAL.CreategComprobanteObject(null, m), c33, xml, "Texto");
            return m;
        }

        [Fact]
        public void Cfdi33IsReadIntoTheMasterRecordItsTaxesAndItsVoucher()
        {
            // The version is detected from the raw text alone, before any reading.
            Assert.Equal("3.3", new CLS_gMaestraSAT_BAL().GetVersionComprobante(Cfdi33));
            CLS_gComprobanteInfo c;
            var m = Read33(Cfdi33, out c);
            // The stamp time is 10:31:12 while the Fecha attribute is 10:30:00, so this DateTime
            // shows that the default TipoFecha reads the stamp date.
            Assert.Equal(new object[] { Uuid33, "Clientes", "ingreso", "Junio", 2021, "A", "1001", 1000d, 160d, 1160d, new DateTime(2021, 6, 15, 10, 31, 12) },
                new object[] { m.uuid, m.Origen, m.TipoComprobante, m.Mes, m.Año, m.Serie, m.Folio, m.Subtotal, m.Iva, m.Total, m.FechaTimbrado });
            // ImpuestosTrasladados is static and holds the taxes of the last CFDI read. The
            // assertion therefore depends on Read33 having just run.
            var iva = Assert.Single(CLS_IoXML_BAL.ImpuestosTrasladados);
            // tasa is rounded to two places, so a stored 0.160000 compares as 0.16.
            Assert.Equal("IVA:Tasa:0.16:160", iva.impuesto + ":" + iva.tipoFactor + ":" + Math.Round(iva.tasa, 2) + ":" + iva.importe);
            Assert.Empty(CLS_IoXML_BAL.ImpuestosRetenidos);
            // The related UUID stays null because the fixture has no CfdiRelacionados element.
            Assert.Equal(new object[] { Uuid33, Rfc, Xodar, "G03", 160d, null }, new object[] { c.UUID, c.EmisorRFC, c.ReceptorRFC, c.ReceptorUsoCFDI, c.Iva, c.CfdiRelacionadoUUID });
        }

        [Fact]
        public void Cfdi33OriginFollowsTheCompanyThePeriodTheConfiguredDateAndRelatedUuidsAreJoined()
        {
            CLS_gComprobanteInfo c;
            // Upper-case GUIDs match the case in which related UUIDs come back from the CFDI.
            string r1 = Guid.NewGuid().ToString().ToUpper(), r2 = Guid.NewGuid().ToString().ToUpper();
            // Swapping the RFCs makes the company the receiver and another RFC the issuer. Two
            // related UUIDs of type 04 are inserted just before the Emisor element.
            string rfc = Rfc, recibido = Cfdi33.Replace(rfc, "AAA010101AAA").Replace(Xodar, rfc)
                .Replace("<cfdi:Emisor", "<cfdi:CfdiRelacionados TipoRelacion=\"04\"><cfdi:CfdiRelacionado UUID=\"" + r1 + "\"/><cfdi:CfdiRelacionado UUID=\"" + r2 + "\"/></cfdi:CfdiRelacionados><cfdi:Emisor");
            Assert.Equal("Proveedores", Read33(recibido, out c).Origen);
            // The relation type and the UUIDs come back as one comma-joined string in document
            // order, for example "04|r1,r2".
            Assert.Equal("04|" + r1 + "," + r2, c.CfdiRelacionadoTipoRelacion + "|" + c.CfdiRelacionadoUUID);
            // The issue date moves to 31 May at 23:30 while the stamp date stays in June, so the
            // two TipoFecha settings must give different months.
            string finDeMayo = Cfdi33.Replace("Fecha=\"2021-06-15T10:30:00\"", "Fecha=\"2021-05-31T23:30:00\"");
            Assert.Equal("Junio", Read33(finDeMayo, out c).Mes);
            Assert.Equal("Mayo", Read33(finDeMayo, out c, "Fecha de Facturación").Mes);
            // When neither the issuer nor the receiver is the company RFC, reading throws an
            // exception rather than returning a record.
            var ajeno = Assert.Throws<Exception>(() => Read33(Cfdi33.Replace(rfc, "AAA010101AAA"), out c));
            Assert.Contains("ni para esta empresa", ajeno.Message);
            // Well-formed XML that is not a CFDI makes IsValid throw with this message, rather
            // than return false.
            Assert.Equal("Este documento no es valido.", Assert.Throws<Exception>(() => new CLS_IoXML_BAL().IsValid("<a><b/></a>", "Texto")).Message);
        }

        /// <summary>Runs a report of CLS_Reports_BAL as the report viewer does: its stored SQL with the answers to its questions.</summary>
        internal static DataTable Report(int id, Hashtable answers)
        {
            var bal = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();
            // Compares the sorted question filter names with the sorted answer keys. A missing or
            // extra parameter fails the test before the report runs.
            Assert.Equal(bal.GetQuestions(id).Select(q => q.FilterName).OrderBy(x => x), answers.Keys.Cast<string>().OrderBy(x => x));
            return SqlHelper.ExecuteDatatable(bal.GetReport(id).SQLStatement, answers, Conn, -1);
        }

        [Fact]
        public void DefaultProceduresInstallTwiceAndGiveTheTaxesAndTheQrCodeOfACfdi()
        {
            var rep = new CLS_Reports_BAL();
            // Calling the installer a second time must succeed on procedures that already exist.
            rep.VerifyDefaultProcedures();
            rep.VerifyDefaultProcedures();
            // One voucher with a transferred IVA of 16 and a withheld ISR of 10, so both kinds of
            // tax can be seen in one result.
            int d = Maestra("Julio", "Clientes");
            Sql(string.Format("INSERT INTO Aud_ImpuestosTraslados (NUM_DOC, IdComprobante, impuesto, tasa, importe) VALUES ({0}, {1}, 'IVA', 0.16, 16)", ++m_Doc, d));
            Sql(string.Format("INSERT INTO Aud_ImpuestosRetenciones (NUM_DOC, IdComprobante, impuesto, importe) VALUES ({0}, {1}, 'ISR', 10)", ++m_Doc, d));
            var t = SqlHelper.GetTableFromStoredProcedure("SP_AUD_GETIMPUESTOSXCOMPROBANTE", new Hashtable { { "@IDCOMPROBANTE", d } }, Conn);
            // The expected order puts transferred taxes before withheld ones, and sequence
            // equality enforces that order.
            Assert.Equal(new[] { "Traslado:IVA:16", "Retencion:ISR:10" }, t.Rows.Cast<DataRow>().Select(r => r["Tipo"] + ":" + r["Impuesto"] + ":" + r["Importe"]));
            var ret = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditanetRetenciones", new Hashtable { { "@IDCOMPROBANTE", d } }, Conn);
            // The withholdings procedure returns only the ISR row and leaves out the transferred
            // IVA.
            Assert.Equal("ISR", ret.Rows.Cast<DataRow>().Single()["Impuesto"]);
            // The print formats' QR code as the screens store it; the payroll and foreign trade procedures read their books' columns.
            new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL().BuildAndInsertQRCode(99, d, 116, 1, "3.3", "sello-12345678", Kemper, Xodar, Uuid33, 2);
            // Reads back the stored QR by application 99 and document d. Single fails if the
            // insert produced no row or more than one.
            var qr = SqlHelper.GetTableFromStoredProcedure("RPT_USP_GetQRCode", new Hashtable { { "@Aplicacion", 99 }, { "@IdDocumento", d } }, Conn).Rows.Cast<DataRow>().Single();
            // The stored string must equal what GetCadenaQR builds from the same amount, version,
            // seal, RFCs and UUID.
            Assert.Equal(LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL.GetCadenaQR(116, "3.3", "sello-12345678", Kemper, Xodar, Uuid33), qr["Cadena"]);
            // A plain voucher has no payroll or foreign-trade rows. These calls only show that the
            // procedures run and return empty tables.
            Assert.Empty(SqlHelper.GetTableFromStoredProcedure("RPT_USP_GetPercepcionesAuditaNET", new Hashtable { { "@UUID", Uuid33 } }, Conn).Rows);
            Assert.Empty(SqlHelper.GetTableFromStoredProcedure("usp_RPT_GET_COMERCIOEXTERIORSAT", new Hashtable { { "@IDMAESTRA", d } }, Conn).Rows);
        }

        [Fact]
        public void AuditReportComparesTheSatCfdiWithTheCompanysRecords()
        {
            string ok = Guid.NewGuid().ToString(), dif = Guid.NewGuid().ToString(), soloEmpresa = Guid.NewGuid().ToString();
            // ok matches the company record exactly. dif is the same except for a total of 50
            // against the company's 116.
            MaestraSAT("Agosto", "Clientes", "A", uuid: ok, fecha: "2021-08-02"); MaestraSAT("Agosto", "Clientes", "A", uuid: dif, fecha: "2021-08-03", total: 50);
            // The supplier row exists only on the SAT side. Its generated UUID is read back
            // because the helper does not return it.
            string soloSat = Sql("SELECT UUIDSAT FROM gMaestraSAT WHERE NUM_DOC = " + MaestraSAT("Agosto", "Proveedores", "P", fecha: "2021-08-04")).Rows[0][0].ToString();
            // A September row that month 8 must leave out.
            MaestraSAT("Septiembre", "Clientes", "A", fecha: "2021-09-01");
            // Company rows for three UUIDs. Their stamp date moves from the helper's March default
            // into August, so @PORFECHATIMBRADO = 1 selects them.
            foreach (string u in new[] { ok, dif, soloEmpresa }) Sql("UPDATE gMaestra SET FechaTimbrado = '2021-08-05' WHERE NUM_DOC = " + Maestra("Agosto", "Clientes", uuid: u));
            var rep = new CLS_Reports_BAL();
            int id = rep.GetOrCreateReporteAuditoria();
            // A second call must return the same report id rather than create a duplicate.
            Assert.Equal(id, rep.GetOrCreateReporteAuditoria());
            var t = Report(id, new Hashtable { { "@ANIO", 2021 }, { "@MES", 8 }, { "@PORFECHATIMBRADO", 1 }, { "@ORIGEN", "" } });
            // Keeps only this test's UUIDs, since other tests may leave August rows in the shared
            // database.
            var estatus = t.Rows.Cast<DataRow>().Where(r => new[] { ok, dif, soloSat, soloEmpresa }.Contains(r["UUID"])).ToDictionary(r => r["UUID"].ToString(), r => r["EstatusInterno"].ToString());
            Assert.Equal(new[] { "Correcto", "Total diferente", "Falta en la empresa", "Falta en el SAT" }, new[] { ok, dif, soloSat, soloEmpresa }.Select(u => estatus[u]));
            // With @ORIGEN "Proveedores" only the supplier row is left, so an empty origin stands
            // for all origins.
            Assert.Equal(new[] { soloSat }, Report(id, new Hashtable { { "@ANIO", 2021 }, { "@MES", 8 }, { "@PORFECHATIMBRADO", 1 }, { "@ORIGEN", "Proveedores" } }).Rows.Cast<DataRow>().Select(r => r["UUID"].ToString()));
        }

        [Fact]
        public void MonthlySummaryCountsByDayOriginAndCancelled()
        {
            // Two valid client rows and one cancelled one fall on 4 October. The 17:00 row still
            // counts on day 4.
            MaestraSAT("Octubre", "Clientes", "A", fecha: "2021-10-04"); MaestraSAT("Octubre", "Clientes", "A", fecha: "2021-10-04 17:00"); MaestraSAT("Octubre", "Clientes", "A", cancelado: true, fecha: "2021-10-04");
            MaestraSAT("Octubre", "Proveedores", "P", fecha: "2021-10-09");
            var rep = new CLS_Reports_BAL();
            // cancelados chooses whether cancelled rows count, and an empty origin takes all
            // origins.
            Func<int, string, string> resumen = (cancelados, origen) => string.Join(" ", Report(rep.GetOrCreateResumenMensual(), new Hashtable { { "@ANIO", 2021 }, { "@MES", 10 }, { "@CANCELADOS", cancelados }, { "@ORIGEN", origen }, { "@INICIALES", GLOBAL.gUsuario.Iniciales } })
                .Rows.Cast<DataRow>().Select(r => r["Dia"] + ":" + r["Origen"] + ":" + r["Cantidad"] + ":" + Convert.ToDouble(r["Total"])));
            // Cancelled rows are left out: day 4 has 2 × 116 = 232 and day 9 has one supplier row
            // of 116.
            Assert.Equal("4:Clientes:2:232 9:Proveedores:1:116", resumen(0, ""));
            // Cancelled rows are included: 3 × 116 = 348, and the origin filter drops the
            // supplier.
            Assert.Equal("4:Clientes:3:348", resumen(1, "Clientes"));
            var canc = Report(rep.GetOrCreateResumenMensualCancelados(), new Hashtable { { "@ANIO", 2021 }, { "@MES", 10 }, { "@ORIGEN", "" }, { "@INICIALES", GLOBAL.gUsuario.Iniciales } });
            // The cancelled-only report finds the single cancelled row on day 4.
            Assert.Equal("4:1", string.Join(" ", canc.Rows.Cast<DataRow>().Select(r => r["Dia"] + ":" + r["Cantidad"])));
            // The report saved again leaves the procedure of its name that the Sql scripts ship (the monthly screen's) as it is.
            var pantalla = SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenMensual", new Hashtable { { "@Anio", 2021 }, { "@Mes", 10 }, { "@Cancelados", 0 }, { "@Origen", "'Clientes'" } }, Conn);
            // The shipped procedure takes the origin as a quoted list literal and groups without a
            // day column: 2 valid rows, 2 × 116 = 232.
            Assert.Equal("Clientes:2:232", string.Join(" ", pantalla.Rows.Cast<DataRow>().Select(r => r["Origen"] + ":" + r["Cantidad"] + ":" + Convert.ToDouble(r["Total"]))));
        }

        /// <summary>The annual payment summaries add the imported payment complements by month of their payment date (in pesos where the payment gives no exchange rate).</summary>
        [Fact]
        public void AnnualPaymentSummariesAddTheImportedPaymentsByMonth()
        {
            // Imports the sample payment complements, then two more files, so the year 2024 has
            // payments in three months.
            BatchTests.ImportPagos();
            BatchTests.Import("iva/pago40.xml", "pagos/reemitido/reemitido40.xml");
            var rep = new CLS_Reports_BAL();
            // @FECHAPAGO = 1 groups by the payment date. monto names the amount column of the
            // report version being run.
            Func<int, string, string> resumen = (id, monto) => string.Join(" ", Report(id, new Hashtable { { "@ANIO", 2024 }, { "@ORIGEN", "Proveedores" }, { "@INICIALES", GLOBAL.gUsuario.Iniciales }, { "@FECHAPAGO", 1 } })
                .Rows.Cast<DataRow>().Select(r => r["Mes"] + ":" + r["Comprobantes"] + ":" + r["Pagos"] + ":" + Convert.ToDouble(r[monto])));
            Assert.Equal("1:3:3:3480 3:1:1:1150 4:1:1:580", resumen(rep.GetOrCreateResumenAnualPagos(), "Monto"));
            // On these files both versions give the same figures, one reading Monto and the other
            // MontoMXN.
            Assert.Equal("1:3:3:3480 3:1:1:1150 4:1:1:580", resumen(rep.GetOrCreateResumenAnualPagos2(), "MontoMXN"));
        }

        /// <summary>The period comparison of the suppliers lists the issuers of the received CFDI, named as the supplier catalogue has them; the customers' one the receivers.
        /// Totals of the valid CFDI, in pesos.</summary>
        [Fact]
        public void SupplierComparisonListsTheIssuersOfTheReceivedCfdi()
        {
            // Resets the batch state, then imports four files. OK must be true, or the comparisons
            // below would run on missing data.
            BatchTests.Setup();
            Assert.True(BatchTests.Run("admin admin ANRI " + BatchTests.Folder("cfdi40.xml", "pagos/nota40.xml", "iva/factura40.xml", "iva/dolares40.xml") + " 1 1 1 1 0 0 0 0").OK);
            var rep = new CLS_Reports_BAL();
            // The first period is the month starting at d and the second is the third month. For d
            // = 1 Feb 2024 that is 1–29 Feb and 1–30 Apr.
            Func<int, DateTime, string> comparativo = (id, d) => string.Join(" ", Report(id, new Hashtable { { "@pInit1", d }, { "@pFin1", d.AddMonths(1).AddDays(-1) }, { "@pInit2", d.AddMonths(2) },
                { "@pFin2", d.AddMonths(3).AddDays(-1) } }).Rows.Cast<DataRow>().Select(r => r["RFC"] + ":" + r["RazonSocial"] + ":" + Convert.ToDouble(r["TotalPeriodo1"]) + ":" + Convert.ToDouble(r["TotalPeriodo2"]) + ":" + Convert.ToDouble(r["Diferencia"])));
            // Diferencia is period 2 minus period 1: 1160 − 116 = 1044.
            Assert.Equal("IIA040805DZ4:INDISTRIA ILUMINADORA DE ALMACENES:116:1160:1044", comparativo(rep.getOrCreateReportComparativoSupplier(), new DateTime(2024, 2, 1)));
            Assert.Equal("XOJI740919U48:INGRID XODAR JIMENEZ:0:2900:2900", comparativo(rep.getOrCreateReportComparativoClient(), new DateTime(2023, 1, 1)));
            // The invoice of 116 USD at its 17 pesos; the supplier's April invoice, once cancelled, is left out.
            Assert.Equal("XOJI740919U48:INGRID XODAR JIMENEZ:0:1972:1972", comparativo(rep.getOrCreateReportComparativoClient(), new DateTime(2024, 2, 1)));
            // Cancels the supplier's April invoice on 10 April, inside the second period.
            BatchTests.Cancel("6F408102-5D7E-4F90-B132-4D5E6F708105", new DateTime(2024, 4, 10));
            // The cancelled invoice drops out of period 2, so the result is 0 − 116 = −116.
            Assert.Equal("IIA040805DZ4:INDISTRIA ILUMINADORA DE ALMACENES:116:0:-116", comparativo(rep.getOrCreateReportComparativoSupplier(), new DateTime(2024, 2, 1)));
        }

        [Fact]
        public void AnnualProductsReportSumsTheConceptLinesOfValidCfdiByMonth()
        {
            string vig = Guid.NewGuid().ToString(), can = Guid.NewGuid().ToString(), pro = Guid.NewGuid().ToString();
            // One valid and one cancelled client row, both in November 2019, while AnioSAT stays
            // at the helper's 2021.
            MaestraSAT("Noviembre", "Clientes", "A", uuid: vig, fecha: "2019-11-05"); MaestraSAT("Noviembre", "Clientes", "A", cancelado: true, uuid: can, fecha: "2019-11-06");
            MaestraSAT("Noviembre", "Proveedores", "P", uuid: pro, fecha: "2019-11-07");
            foreach (string u in new[] { vig, can, pro })
            {
                // Each UUID gets a header row with its own key, linked only by UUIDSAT, and the
                // same two concept lines.
                int c = ++m_Doc;
                // Each CFDI has 2 licences for 2000 and 1 support line for 500, so the sums below
                // are easy to trace.
                Sql(string.Format("INSERT INTO gComprobanteSATENC (NUM_DOC, UUIDSAT, FechaTimbradoSAT) VALUES ({0}, '{1}', '2019-11-05'); INSERT INTO gComprobanteSATDET (NUM_DOC, noIdentificacion, Descripcion, Cantidad, Importe) " +
                    "VALUES ({0}, 'SW-01', 'Licencia', 2, 2000), ({0}, 'SW-02', 'Soporte', 1, 500)", c, u));
            }
            var rep = new CLS_Reports_BAL();
            Func<string, string> productos = origen => string.Join(" ", Report(rep.getOrCreateReportProducts(), new Hashtable { { "@ANIO", 2019 }, { "@ORIGEN", origen } })
                .Rows.Cast<DataRow>().Select(r => r["Mes"] + ":" + r["Producto"] + ":" + Convert.ToDouble(r["Cantidad"]) + ":" + Convert.ToDouble(r["Importe"])));
            // The cancelled CFDI is left out: valid client plus supplier gives 2 + 2 = 4 for 4000
            // and 1 + 1 = 2 for 1000. Asking for 2019 while AnioSAT is 2021 shows that the year
            // comes from a date rather than AnioSAT.
            Assert.Equal("11:SW-01:4:4000 11:SW-02:2:1000", productos(""));
            // The supplier alone gives one CFDI's lines.
            Assert.Equal("11:SW-01:2:2000 11:SW-02:1:500", productos("Proveedores"));
        }

        [Fact]
        public void SalesParetoAndMonthlyTotalsOfTheValidCfdi()
        {
            // Each entry is receiver:subtotal:cancelled:date. The date itself can hold a colon, as
            // in "23:00".
            foreach (var v in new[] { "R1:700:0:2018-03-31 23:00", "R2:200:0:2018-03-01", "R3:100:0:2018-03-02", "R3:500:1:2018-03-02", "R4:900:0:2018-04-01" })
            {
                // Only the first three fields are taken from the split, because splitting "23:00"
                // would break the date apart.
                var f = v.Split(':');
                // The date is cut from "2018" onward, so the time part survives. The month name
                // stays "Marzo" even for the April row.
                int d = MaestraSAT("Marzo", "Clientes", "A", cancelado: f[2] == "1", fecha: v.Substring(v.IndexOf("2018")));
                // Year, subtotal and receiver are set afterwards because the helper has no
                // parameters for them.
                Sql("UPDATE gMaestraSAT SET AnioSAT = 2018, SubtotalSAT = " + f[1] + ", RFCReceptorSAT = '" + f[0] + "' WHERE NUM_DOC = " + d);
            }
            // A single supplier purchase of 300 in April, for the purchases column.
            Sql("UPDATE gMaestraSAT SET AnioSAT = 2018, SubtotalSAT = 300, RFCEmisorSAT = 'P1' WHERE NUM_DOC = " + MaestraSAT("Abril", "Proveedores", "P", fecha: "2018-04-20"));
            var rep = new CLS_Reports_BAL();
            var pareto = Report(rep.getOrCreateReportVentasCliente8020(), new Hashtable { { "@FechaInicial", new DateTime(2018, 3, 1) }, { "@FechaFinal", new DateTime(2018, 3, 31) } });
            // The range 1–31 March includes the 23:00 row of the 31st. R3's cancelled 500 and R4's
            // April row are left out, giving a total of 1000 and accumulations of 70, 90 and 100
            // percent. R1 and R2 are class A and R3 is class B.
            Assert.Equal("R1:70:A R2:90:A R3:100:B", string.Join(" ", pareto.Rows.Cast<DataRow>().Select(r => r["Clave"] + ":" + Math.Round(Convert.ToDouble(r["Acumulado"])) + ":" + r["Clase"])));
            var totales = Report(rep.getOrCreateReportIngresosVsEgresos(), new Hashtable { { "@ANIO", 2018 } });
            // Cancelled sales are left out: March is 700 + 200 + 100 = 1000. April has 900 in
            // sales and the 300 purchase.
            Assert.Equal("3:1000:0 4:900:300", string.Join(" ", totales.Rows.Cast<DataRow>().Select(r => r["Mes"] + ":" + Convert.ToDouble(r["Ventas"]) + ":" + Convert.ToDouble(r["Compras"]))));
        }

        [Fact]
        public void VeldeTixMonthQueryKeepsTheOriginsAndJoinsTheCurrencyOperation()
        {
            // Three January rows in the requested origins, one of them cancelled.
            int cli = MaestraSAT("Enero", "Clientes", "A"), pro = MaestraSAT("Enero", "Proveedores", "P"), can = MaestraSAT("Enero", "Clientes", "A", cancelado: true);
            // These rows are left out, by month and by origin.
            MaestraSAT("Febrero", "Clientes", "A"); MaestraSAT("Enero", "Recibos de Nómina", "N");
            // Links a currency operation to the supplier row through idgmaestrasat.
            Sql("INSERT INTO Divisas (NUM_DOC, idgmaestrasat, tipodeoperacion) VALUES (" + (++m_Doc) + ", " + pro + ", 'Compra')");
            // The origins go in as a quoted SQL list literal.
            var l = new CLS_gMaestra_BAL().GetEntityObjectsbyMesAño2("Enero", 2021, false, new CLS_gMaestraInfo.FieldNames(), "'Clientes','Proveedores'");
            // The cancelled row is returned along with the valid ones.
            Assert.Equal(new[] { cli, pro, can }, l.Select(x => x.ID).OrderBy(x => x));
            Assert.Equal("Compra", l.Single(x => x.ID == pro).TipoOperacion_Divisas);
            Assert.True(l.Single(x => x.ID == can).Cancelado);
            // The rows are inserted with type 'I' and read back in lower case.
            Assert.Equal("i", l[0].TipoComprobante);
            // This query does not load the XML column.
            Assert.Null(l[0].XML);
        }

        [Fact]
        public void VeldeTixSeriesRestrictionLimitsTheUsersClientsButNotSuppliers()
        {
            // Two client series, A and B, and two supplier branches, 1 and 2. The fourth argument
            // is the branch.
            int a = MaestraSAT("Marzo", "Clientes", "A"), b = MaestraSAT("Marzo", "Clientes", "B"), p1 = MaestraSAT("Marzo", "Proveedores", "X", 1), p2 = MaestraSAT("Marzo", "Proveedores", "X", 2);
            // Restricts the current user to series A and branch 1.
            Sql("INSERT INTO Aud_UserSerie (NUM_DOC, AsignadoAUsuario, Serie) VALUES (1, '" + GLOBAL.gUsuario.Iniciales + "', 'A')");
            Sql("INSERT INTO Aud_UserSucursal (NUM_DOC, AsignadoAUsuario, Sucursal) VALUES (1, '" + GLOBAL.gUsuario.Iniciales + "', 1)");
            // The finally block clears both tables and turns the block back on, so other tests see
            // no restriction.
            try
            {
                // Only the series-A client is kept, and no supplier is filtered.
                var ids = new CLS_gMaestra_BAL().GetEntityObjectsbyMesAño2("Marzo", 2021, false, new CLS_gMaestraInfo.FieldNames()).Select(x => x.ID).OrderBy(x => x);
                // With FolioSAT as the Folio column the branch filter is skipped (the DAL says so): both suppliers stay.
                Assert.Equal(new[] { a, p1, p2 }, ids);
                // Setting ESTATUS to 'B' on the Aud_UserSerie block switches the series
                // restriction off, so all four rows return.
                Sql("UPDATE dbCONF_BLOQ SET ESTATUS = 'B' WHERE DES_BLOQ = 'Aud_UserSerie'");
                Assert.Equal(4, new CLS_gMaestra_BAL().GetEntityObjectsbyMesAño2("Marzo", 2021, false, new CLS_gMaestraInfo.FieldNames()).Count);
            }
            finally { Sql("DELETE FROM Aud_UserSerie; DELETE FROM Aud_UserSucursal; UPDATE dbCONF_BLOQ SET ESTATUS = 'A' WHERE DES_BLOQ = 'Aud_UserSerie'"); }
        }

        [Fact]
        public void SpecialMasterReadsByMonthOriginAndUuid()
        {
            string u = Guid.NewGuid().ToString();
            // The supplier record is cancelled through the third argument.
            int cli = Maestra("Abril", "Clientes", uuid: u), pro = Maestra("Abril", "Proveedores", true);
            // A 3.2 payroll record in April and a client record in May.
            Maestra("Abril", "Recibos de Nómina", version: "3.2"); Maestra("Mayo", "Clientes");
            var bal = new CLS_gMaestraEspecialBAL();
            // With false, all three April records return whatever their origin, and May is left
            // out.
            Assert.Equal(3, bal.GetEntityObjectsbyMesAño("Abril", 2021, false).Count);
            var l = bal.GetEntityObjectsbyMesAño("Abril", 2021, true, "'Clientes','Proveedores'");
            // Only the listed origins come back, client first.
            Assert.Equal(new[] { cli, pro }, l.Select(x => x.ID));
            Assert.Equal(u, l[0].uuid);
            Assert.Contains(u, l[0].XML);
            // Only the cancelled supplier record is returned.
            Assert.Equal(new[] { pro }, bal.GetCancelledEntityObjectsbyMesAño("Abril", 2021, false, new CLS_gMaestraEspecialInfo.FieldNames()).Select(x => x.ID));
            Assert.Contains(u, bal.GetXML(u));
            // An unknown UUID gives an empty string, not null.
            Assert.Equal("", bal.GetXML(Guid.NewGuid().ToString()));
            // Moves the supplier's stamp to 10 March at 23:30.
            Sql("UPDATE gMaestra SET FechaTimbrado = '2021-03-10 23:30' WHERE NUM_DOC = " + pro);
            var f = new CLS_gMaestraEspecialInfo.FieldNames();
            // An end date of 10 March still includes the 23:30 stamp, so the range covers the
            // whole final day.
            Assert.Equal(new[] { pro }, bal.GetEntityObjectsByFechas2(new DateTime(2021, 3, 9), new DateTime(2021, 3, 10), f, "Proveedores").Select(x => x.ID));
            Assert.Empty(bal.GetEntityObjectsByFechas2(new DateTime(2021, 3, 11), new DateTime(2021, 3, 12), f, "Proveedores"));
        }

        /// <summary>Each company record gets the taxes of the SAT CFDI of its UUID, imported by ANRI; the 3.3 forms leave out the records of version 3.2.</summary>
        [Fact]
        public void SpecialMasterRecordsGetTheTaxesOfTheirOwnCfdiAndTheFilterOfVersion33AndLater()
        {
            // Imports the SAT-side CFDI of three versions, which hold the taxes.
            BatchTests.Import("cfdi32.xml", "cfdi33.xml", "cfdi40.xml");
            // Company records that reuse the imported UUIDs, one for each version, all in June
            // 2021.
            int v33 = Maestra("Junio", "Clientes", uuid: Uuid33), v32 = Maestra("Junio", "Clientes", uuid: "3C1D2E4F-6A7B-4C8D-9E0F-A1B2C3D4E5F6", version: "3.2"),
                v40 = Maestra("Junio", "Clientes", uuid: BatchTests.Uuid40, version: "4.0");
            var bal = new CLS_gMaestraEspecialBAL();
            // Sorted "key:type:tax:amount" strings, so the comparison does not depend on row
            // order.
            Func<DataTable, IEnumerable<string>> taxes = t => t.Rows.Cast<DataRow>().Select(x => x["NUM_DOC"] + ":" + x["Tipo"] + ":" + x["Impuesto"] + ":" + Convert.ToDouble(x["Importe"])).OrderBy(x => x);
            // Each record gets only the taxes of its own UUID's CFDI. The 3.2 record has both an
            // ISR withholding and an IVA.
            Assert.Equal(new[] { v33 + ":Traslado:IVA:160", v32 + ":Retencion:ISR:50", v32 + ":Traslado:IVA:80", v40 + ":Traslado:IVA:400" }, taxes(bal.GetFacturasAndImpuestosbyMesAño("Junio", 2021)));
            // The 3.3 query drops the 3.2 record and keeps 3.3 and 4.0.
            Assert.Equal(new[] { v33 + ":Traslado:IVA:160", v40 + ":Traslado:IVA:400" }, taxes(bal.GetFacturasAndImpuestosbyMesAño3_3("Junio", 2021)));
        }

        [Fact]
        public void UtilImportReadsTheImportedCfdiAgainIntoItsTaxesAndProducts()
        {
            BatchTests.Setup();
            // Imports cfdi33.xml through the batch so UtilImport has a stored CFDI to read again.
            Assert.True(BatchTests.Run("admin admin ANRI " + BatchTests.Folder("cfdi33.xml") + " 0 1").OK);
            var util = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_UtilImport
                { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack(), ImportTaxes = true, ImportProduct = true };
            var seen = new Dictionary<string, object>();
            // Keeps the last value of each step: the table if there is one, otherwise the message.
            // A later call with the same step overwrites it.
            util.CallBack.GralCallBack += (o, e) => seen[e.Response.StepCustom] = (object)e.Response.TableValue ?? e.Response.MssgGral;
            // GetData must run before ProcessCFDIs, which works on the CFDI it loaded for the
            // range and UUID.
            util.GetData(new DateTime(2021, 6, 1), new DateTime(2021, 6, 30), Uuid33);
            util.ProcessCFDIs();
            Assert.Equal("Proceso finalizado correctamente", seen["SHOWMSSG"]);
            // The grid holds one row per CFDI. Its Id is the voucher key that the tax rows use.
            var row = ((DataTable)seen["LOADGRID"]).Rows.Cast<DataRow>().Single();
            Assert.Equal("OK", row["Resultado"]);
            // Exactly one IVA row of 160 for that voucher.
            Assert.Equal(1, BatchTests.Count("Aud_ImpuestosTraslados", "IdComprobante = @I AND impuesto = 'IVA' AND importe = 160", "@I", row["Id"]));
            Assert.Equal(1, BatchTests.Count("eProduct", "Clave = 'sw-01' AND Descripcion = 'Licencia de software' AND ValorUnitario = 1000 AND NUM_DOC > 0"));
        }

        /// <summary>The CFDI of data/complementos: a 4.0 payroll receipt (Nómina 1.2), a 3.3 export invoice (cce11, two goods), a 4.0 payment (Pagos 2.0, two payments, with taxes and totals), a received 3.3 invoice at IVA 0% and 16%.</summary>
        internal const string Nomina = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C51", Cce = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C52", Pago20 = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C53", Recibida = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C54";

        /// <summary>The CFDI of data/recibos: a 3.2 payroll receipt (Nómina 1.1) without the receiver's address, a 4.0 retirement payment (Nómina 1.2) with two perceptions.</summary>
        internal const string Nomina32 = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C61", Jubilacion = "8A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C62";

        [Fact]
        public void AnriImportsThePayrollForeignTradeAndPagos20ComplementsTheReportsRead()
        {
            // Imports complement samples: payroll, foreign trade, payments and receipts.
            BatchTests.Import("complementos/nomina40.xml", "complementos/cce33.xml", "complementos/pago40.xml", "recibos/nomina32.xml", "recibos/jubilacion40.xml");
            var rep = new CLS_Reports_BAL();
            rep.VerifyDefaultProcedures();
            // col is a comma list of numeric columns, appended to each row's key and concept.
            Func<string, string, string, IEnumerable<string>> rows = (sp, uuid, col) => SqlHelper.GetTableFromStoredProcedure(sp, new Hashtable { { "@UUID", uuid } }, Conn).Rows.Cast<DataRow>()
                .Select(r => r["ClaveSAT"] + ":" + r["ConceptoSAT"] + ":" + string.Join(":", col.Split(',').Select(c => Convert.ToDouble(r[c])))).OrderBy(x => x);
            Assert.Equal(new[] { "001:Sueldo:9000:0", "010:Premio de puntualidad:0:1000" }, rows("RPT_USP_GetPercepcionesAuditaNET", Nomina, "ImporteGravadoSAT,ImporteExentoSAT"));
            Assert.Equal(new[] { "001:Seguridad social:500", "002:ISR:1000" }, rows("RPT_USP_GetDeduccionesAuditaNET", Nomina, "DeduccionImporteSAT"));
            var audit = Report(rep.GetOrCreateReporteAuditoriaNomina(), new Hashtable { { "@FINI", new DateTime(2025, 5, 1) }, { "@FFIN", new DateTime(2025, 5, 31) } }).Rows.Cast<DataRow>().Single();
            // The sums trace as 9000 + 1000 = 10000 perceptions and 500 + 1000 = 1500 deductions.
            Assert.Equal(new object[] { Nomina, 10000d, 1500d }, new[] { audit["UUID"], Convert.ToDouble(audit["Percepciones"]), Convert.ToDouble(audit["Deducciones"]) });
            // The foreign-trade procedure takes the master id that IdOf finds for the UUID.
            var goods = SqlHelper.GetTableFromStoredProcedure("usp_RPT_GET_COMERCIOEXTERIORSAT", new Hashtable { { "@IDMAESTRA", ProgramTests.IdOf(Cce) } }, Conn);
            Assert.Equal(new[] { "LAP-01:8471300100:2:200", "TEC-02:8471600300:1:100" }, goods.Rows.Cast<DataRow>()
                .Select(r => r["NoIdentificacionSAT"] + ":" + r["FraccionArancelariaSAT"] + ":" + Convert.ToDouble(r["CantidadAduanaSAT"]) + ":" + Convert.ToDouble(r["ValorDolaresSAT"])).OrderBy(x => x));
            int pago = ProgramTests.IdOf(Pago20);
            // The tax rows hang off the payment rows, which hang off the operation. Rate and
            // amount are compared as formatted text.
            Assert.Equal(1, BatchTests.Count("ComplementosPagosTrasladoSAT T INNER JOIN ComplementosPagosPagoSAT P ON P.NUM_DOC = T.OperacionIdSAT",
                "P.OperacionIdSAT = @I AND T.ImpuestoSAT = 'IVA' AND T.TipoFactorSAT = 'Tasa' AND T.TasaOCuotaSAT = '0.160000' AND T.ImporteSAT = '160.00'", "@I", pago));
            // The totals row holds the IVA 16 base, the IVA and the total paid.
            Assert.Equal(1, BatchTests.Count("ComplementosPagosTotalesSAT", "OperacionIdSAT = @I AND TotalTrasladosBaseIVA16SAT = 1000 AND TotalTrasladosImpuestoIVA16SAT = 160 AND MontoTotalPagosSAT = 1660", "@I", pago));
            // An 'O' row holds the other payment of the 4.0 receipt.
            Assert.Equal(1, BatchTests.Count("gRecibosSAT", "IdOperationSAT = @I AND TipoMovimientoSAT = 'O' AND TipoOtroPagoSAT = '002' AND OtroPagoClaveSAT = '002' AND OtroPagoConceptoSAT = 'Subsidio para el empleo' AND OtroPagoImporteSAT = 100",
                "@I", ProgramTests.IdOf(Nomina)));
            // A 3.2 receipt whose receiver has no address keeps its movements; a retirement paid with two perceptions gives one J row.
            Assert.Equal(1, BatchTests.Count("gRecibosSAT", "IdOperationSAT = @I AND TipoMovimientoSAT = 'P' AND ConceptoSAT = 'Sueldo' AND ImporteGravadoSAT = 5000", "@I", ProgramTests.IdOf(Nomina32)));
            // Exactly one 'J' row, although the retirement has two perceptions.
            Assert.Equal(1, BatchTests.Count("gRecibosSAT", "IdOperationSAT = @I AND TipoMovimientoSAT = 'J'", "@I", ProgramTests.IdOf(Jubilacion)));
        }

        [Fact]
        public void UtilImportReplacesTheTaxRowsOfACfdiWithItsOwnTwoRows()
        {
            // Imports the received 3.3 invoice whose taxes are at 16% and 0%.
            BatchTests.Import("complementos/recibida33.xml");
            var util = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_UtilImport { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack(), ImportTaxes = true };
            util.GetData(new DateTime(2025, 6, 1), new DateTime(2025, 6, 30), Recibida);
            util.ProcessCFDIs();
            int id = ProgramTests.IdOf(Recibida);
            // Exactly these two rows must remain after reprocessing: 16% for 160 and 0% for 0. An
            // extra row fails the sequence comparison.
            Assert.Equal(new[] { "IVA:0.16:160", "IVA:0:0" }, Sql("SELECT impuesto, tasa, importe FROM Aud_ImpuestosTraslados WHERE IdComprobante = " + id).Rows.Cast<DataRow>()
                .Select(r => r["impuesto"] + ":" + Math.Round(Convert.ToDouble(r["tasa"]), 2) + ":" + Convert.ToDouble(r["importe"])).OrderBy(x => x));
        }

        [Fact]
        public void RelatedUuidsAreSplitOncePerVoucherInTheDateRange()
        {
            string u = Guid.NewGuid().ToString(), r1 = Guid.NewGuid().ToString(), r2 = Guid.NewGuid().ToString(), fuera = Guid.NewGuid().ToString();
            // u is stamped 31 January at 18:00, inside the range, and fuera on 1 February, outside
            // it. Both carry the same two related UUIDs joined by a comma.
            Sql(string.Format("INSERT INTO gComprobanteSATENC (NUM_DOC, IdgMaestraSAT, UUIDSAT, TipoRelacionSAT, CfdiRelacionadoUUIDSAT, FechaTimbradoSAT) VALUES " +
                "({0}, 77, '{1}', '01', '{2},{3}', '2022-01-31 18:00'), ({4}, 78, '{5}', '04', '{2},{3}', '2022-02-01')", ++m_Doc, u, r1, r2, ++m_Doc, fuera));
            var bal = new CLS_gCFDIRelacionadoSATBAL();
            // Running twice must not add a second type row or duplicate the related UUIDs.
            bal.ProcesarUUIDRelacionados(new DateTime(2022, 1, 1), new DateTime(2022, 1, 31));
            bal.ProcesarUUIDRelacionados(new DateTime(2022, 1, 1), new DateTime(2022, 1, 31));
            var tipo = Sql("SELECT NUM_DOC, Tipo, IdOperacion FROM TipoRelacionCFDISAT WHERE UUIDMaestra = '" + u + "'");
            // One type row keeps relation 01 and takes IdOperacion 77 from IdgMaestraSAT.
            Assert.Equal("01:77", tipo.Rows.Cast<DataRow>().Select(x => x["Tipo"] + ":" + x["IdOperacion"]).Single());
            var rel = Sql("SELECT IdTipo, UUIDRelacionado FROM UUIDRelacionadoCFDISAT WHERE UUIDMaestra = '" + u + "' ORDER BY NUM_DOC");
            // The related UUIDs come out in the order of the comma list.
            Assert.Equal(new[] { r1, r2 }, rel.Rows.Cast<DataRow>().Select(x => x["UUIDRelacionado"].ToString()));
            // Every related row points to the single type row.
            Assert.All(rel.Rows.Cast<DataRow>(), x => Assert.Equal(tipo.Rows[0]["NUM_DOC"], x["IdTipo"]));
            // After processing, the header's comma field holds only the first UUID.
            Assert.Equal(r1, Sql("SELECT CfdiRelacionadoUUIDSAT FROM gComprobanteSATENC WHERE UUIDSAT = '" + u + "'").Rows[0][0]);
            // The header outside the range keeps its list and gets no related rows.
            Assert.Equal(r1 + "," + r2, Sql("SELECT CfdiRelacionadoUUIDSAT FROM gComprobanteSATENC WHERE UUIDSAT = '" + fuera + "'").Rows[0][0]);
            Assert.Equal(0, Sql("SELECT * FROM UUIDRelacionadoCFDISAT WHERE UUIDMaestra = '" + fuera + "'").Rows.Count);
        }
    }
}
