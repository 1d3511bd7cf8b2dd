/*
 * Runs the accounting features end to end against the shared database. It covers a seeded
 * catalogue, loading a FIEL and building its PFX, the SAT trial balance and chart of accounts, the
 * Paper checks, the IVA refund report, and the reconciliation of ERP payments with the SAT payment
 * complements (automatic, manual and suggested) plus the bulk ERP import. The static helpers
 * `Company`, `Book`, `PagosImportados`, `ErpPayment` and `Reconciliation` write the state the
 * tests read back. The reconciliation tests call `Reconciliation` first, then import the SAT
 * payments, then enter ERP payments, and only then call `ConciliarPagos`, because each step reads
 * what the earlier one wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using System.Xml.Serialization;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ContabilidadElectronica;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper.Catalogos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>
    /// xUnit never runs test classes with the same collection name in parallel, so these tests
    /// don't interleave their database writes with other classes in "Database".
    /// </summary>
    [Collection("Database")]
    public class AccountingTests
    {
        /// <summary>
        /// Computed once, when the type is initialised, from the fixture's data folder; the three
        /// members below build on it.
        /// </summary>
        static readonly string Fiel = Path.Combine(DatabaseFixture.DataFolder, "fiel");
        /// <summary>
        /// Expression-bodied, so the path is rebuilt on every access; the certificate and the key
        /// share one base name inside the fiel folder.
        /// </summary>
        static string Cer => Path.Combine(Fiel, "EKU9003173C9.cer");
        static string Key => Path.Combine(Fiel, "EKU9003173C9.key");
        /// <summary>
        /// Read from disk on each access and trimmed, so a trailing newline in password.txt is not
        /// taken as part of the password.
        /// </summary>
        static string Password => File.ReadAllText(Path.Combine(Fiel, "password.txt")).Trim();

        // Job 21: the diesel payment methods are seeded once with the SAT codes and can be edited and removed.
        [Fact]
        public void DieselPaymentMethodsAreSeededOnceAndKeepTheirEdits()
        {
            // Works on the real catalogue book, so the counts below include whatever the seeding
            // leaves there.
            var bal = new CLS_FormaDePagoDiesel_BAL();
            // The first seeding call; the second one further down must leave this data as it is.
            bal.FillDefaultDatabase();
            // Looked up by the SAT code, not by Id, so the test does not depend on the order in
            // which rows were inserted.
            var cheque = bal.GetEntityObjectByClave("02");
            Assert.Equal("Cheque nominativo", cheque.Descripcion);
            cheque.Descripcion = "Cheque";
            // Saving an entity that already has an Id must return that same Id, so an edit updates
            // the row instead of inserting a copy.
            Assert.Equal(cheque.Id, bal.Save(cheque));
            // Seeding again must neither overwrite the edited description nor add duplicates; the
            // next two assertions check both.
            bal.FillDefaultDatabase();
            Assert.Equal("Cheque", bal.GetEntityObject(cheque.Id).Descripcion);
            // Reads the book directly with no filter, so all 21 header rows count; the total must
            // not grow after the second seeding.
            Assert.Equal(21, new CLS_BookDataset(CLS_FormaDePagoDiesel_BAL.BookName, null).HeaderTable.Rows.Count);
            // Code "01" is not part of the seeded set, so the lookup returns null rather than
            // throwing.
            Assert.Null(bal.GetEntityObjectByClave("01"));
            Assert.Equal("Por definir", bal.GetEntityObjectByClave("99").Descripcion);
            // A code outside the seeded set, used to check that a user-added entry can be saved
            // and deleted.
            var nuevo = new CLS_FormaDePagoDiesel_Info { Clave = "X1", Descripcion = "Prueba" };
            nuevo.Id = bal.Save(nuevo);
            bal.Delete(nuevo.Id);
            // Once the entry is deleted, looking up its Id returns null.
            Assert.Null(bal.GetEntityObject(nuevo.Id));
            // `Assert.Throws` needs exactly `Exception`, not a subclass, and the message must
            // match word for word.
            Assert.Equal("Save: No recibí el parámetro correcto para guardar los datos.", Assert.Throws<Exception>(() => bal.Save(null)).Message);
        }

        // Job 22: the FIEL's validity is read from its certificate, saved, read back and turned into the PFX that signs the SAT requests.
        [Fact]
        public void TemporaryFielIsSavedReadBackAndGivesItsPfx()
        {
            var bal = new CLS_FielTemporal_BAL();
            // Reads the validity dates out of the certificate; the other fields are filled in by
            // hand on the next lines.
            var info = bal.GetFIELInfoByTempFile(0, Cer, Key, Password);
            // Loads the same .cer independently, as the reference for the dates and the
            // thumbprint.
            var cert = new X509Certificate2(Cer);
            // Compared within one second rather than exactly.
            Assert.Equal(cert.NotBefore, info.ValidoDe, TimeSpan.FromSeconds(1));
            Assert.Equal(cert.NotAfter, info.ValidoHasta, TimeSpan.FromSeconds(1));
            // The paths, password and RFC are not taken from the files, so they are set before
            // saving.
            info.RutaCertificado = Cer; info.RutaKey = Key; info.ClavePrivada = Password; info.RFC = "EKU9003173C9";
            info.Id = bal.Save(info);
            // `GetFIELInfo` takes no arguments, so the test expects it to return the record that
            // was just saved.
            var saved = bal.GetFIELInfo();
            Assert.Equal(info.Id, saved.Id);
            // Both arrays are in the same order; the paths, the RFC and the password must come
            // back exactly as saved.
            Assert.Equal(new[] { Cer, Key, "EKU9003173C9", Password }, new[] { saved.RutaCertificado, saved.RutaKey, saved.RFC, saved.ClavePrivada });
            Assert.Equal(cert.NotAfter, saved.ValidoHasta, TimeSpan.FromSeconds(1));
            // `GetPfx` builds the PFX from the stored FIEL, and the `using` block disposes of what
            // it returns.
            using (var pfx = new CLS_FIEL_BAL().GetPfx())
            {
                // Opening the PFX bytes with the FIEL password shows that the PFX is protected
                // with that same password.
                var signer = new X509Certificate2(pfx.DataPfx, Password);
                Assert.True(signer.HasPrivateKey);
                // Equal thumbprints show that the PFX carries the FIEL's own certificate and not
                // some other one.
                Assert.Equal(cert.Thumbprint, signer.Thumbprint);
                Assert.Contains("EKU9003173C9", signer.Subject);
            }
        }

        /// <summary>
        /// Runs once for each `InlineData` row: a wrong password, then an empty one, each with its
        /// own expected message.
        /// </summary>
        [Theory]
        [InlineData("wrong", "Contraseña incorrecta")]
        [InlineData("", "Debe especificar contraseña del archivo")]
        public void FielWithAWrongOrMissingPasswordIsRefused(string password, string message)
        {
            // The exception type must be exactly `Exception`, and its message tells the
            // empty-password case apart from the wrong-password case.
            Assert.Equal(message, Assert.Throws<Exception>(() => new CLS_FielTemporal_BAL().ProcessCertificatePrivateFile(Cer, Key, password)).Message);
        }

        // The key is extracted beside the .key as PEM encrypted with the FIEL's password: unreadable without it, the certificate's key with it.
        [Fact]
        public void FielKeyIsExtractedEncryptedWithItsPassword()
        {
            // `ResultKeyFile` is a path; the test reads the PEM text written there.
            string pem = File.ReadAllText(new CLS_FielTemporal_BAL().ProcessCertificatePrivateFile(Cer, Key, Password).ResultKeyFile);
            // A BouncyCastle `PemReader` with no password finder throws `PasswordException` on an
            // encrypted PEM, which shows the key was not written in clear.
            Assert.Throws<Org.BouncyCastle.Security.PasswordException>(() => new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(pem)).ReadObject());
            // With `Clave` as the finder, the PEM decrypts to a key pair.
            var pair = (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair)new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(pem), new Clave()).ReadObject();
            // The pair's public key equals the certificate's public key, so the extracted private
            // key belongs to this certificate.
            Assert.Equal(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(File.ReadAllBytes(Cer)).GetPublicKey(), pair.Public);
        }
        /// <summary>
        /// Hands the FIEL password to BouncyCastle; it reads the static `Password` property each
        /// time it is asked.
        /// </summary>
        class Clave : Org.BouncyCastle.OpenSsl.IPasswordFinder { public char[] GetPassword() { return Password.ToCharArray(); } }

        // Job 20: the trial balance serialises to the SAT's BalanzaComprobacion 1.3 and is kept by year and month with its accounts.
        [Fact]
        public void TrialBalanceIsTheSatXmlAndIsKeptByMonth()
        {
            // Version is not set here; the assertion below shows the class supplies "1.3" on its
            // own.
            var balanza = new CLS_BalanzaComprobacion_v1_3.Balanza { RFC = "EKU9003173C9", Mes = "01", Anio = 2024, TipoEnvio = "N" };
            // The closing balance is the opening balance plus debits minus credits: 1000 + 500.25
            // − 200 = 1300.25.
            balanza.Ctas.Add(new CLS_BalanzaComprobacion_v1_3.BalanzaCtas { NumCta = "101.01", SaldoIni = 1000m, Debe = 500.25m, Haber = 200m, SaldoFin = 1300.25m });
            var sw = new StringWriter();
            // Serialises with the standard `XmlSerializer`, so the attribute names and the
            // namespace come from the class's XML attributes.
            new XmlSerializer(typeof(CLS_BalanzaComprobacion_v1_3.Balanza)).Serialize(sw, balanza);
            XNamespace bce = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/BalanzaComprobacion";
            var root = XElement.Parse(sw.ToString());
            Assert.Equal(bce + "Balanza", root.Name);
            // Namespace declarations are filtered out so that only data attributes are compared,
            // in their serialised order. `1000m` prints as "1000" because the literal has no
            // decimal places.
            Assert.Equal(new[] { "Version=1.3", "RFC=EKU9003173C9", "Mes=01", "Anio=2024", "TipoEnvio=N" },
                root.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => a.Name + "=" + a.Value));
            // Exactly one `Ctas` element in the SAT namespace, matching the single account added.
            var cta = Assert.Single(root.Elements(bce + "Ctas"));
            Assert.Equal(new[] { "NumCta=101.01", "SaldoIni=1000", "Debe=500.25", "Haber=200", "SaldoFin=1300.25" }, cta.Attributes().Select(a => a.Name + "=" + a.Value));

            var bal = new CLS_BalanzaComprobacion_BAL();
            balanza.XMLSAT = sw.ToString();
            int id = bal.Save(balanza);
            balanza.Ctas[0].Debe = 600m;
            // A second save of the same object returns the same Id, so year and month identify the
            // record and the change to Debe updates it.
            Assert.Equal(id, bal.Save(balanza));
            var data = new CLS_BookDataset(CLS_BalanzaComprobacion_BAL.BookName, "AnioSAT = 2024 AND MesSAT = '01'");
            // A single header row, holding the stored XML unchanged.
            Assert.Equal(balanza.XMLSAT, Assert.Single(data.HeaderTable.Rows.Cast<System.Data.DataRow>())["XMLSAT"]);
            // A single detail row with Debe 600, so saving again replaced the accounts instead of
            // appending them.
            Assert.Equal(600.0, Convert.ToDouble(Assert.Single(data.DetailTable.Rows.Cast<System.Data.DataRow>())["Debe"]));
            // Clearing the Id and changing the month makes the next save a new record, for
            // February.
            balanza.Id = 0;
            balanza.Mes = "02";
            int febrero = bal.Save(balanza);
            // Deletes by year and month, so only January goes, together with its accounts.
            bal.Delete(2024, "01");
            data = new CLS_BookDataset(CLS_BalanzaComprobacion_BAL.BookName, "AnioSAT = 2024");
            // Header and detail both keep only February, linked through `NUM_DOC`.
            Assert.Equal(febrero, Convert.ToInt32(Assert.Single(data.HeaderTable.Rows.Cast<System.Data.DataRow>())["NUM_DOC"]));
            Assert.Equal(febrero, Convert.ToInt32(Assert.Single(data.DetailTable.Rows.Cast<System.Data.DataRow>())["NUM_DOC"]));
            // Makes sure the saved report definition exists before its SQL is fetched.
            bal.GetOrCreateReportBalanzaComprobacion();
            // Runs the report's saved SQL directly, with the year and the month as parameters.
            var reporte = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(new CLS_ReportBAL().GetReport(CLS_BalanzaComprobacion_BAL.ReportBalanzaComprobacion).SQLStatement,
                new System.Collections.Hashtable { { "@ANIO", 2024 }, { "@MES", 2 } }, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 0);
            var cuenta = Assert.Single(reporte.Rows.Cast<System.Data.DataRow>());
            // The report shows February's account with the updated Debe of 600.
            Assert.Equal(new object[] { "101.01", 600.0 }, new[] { cuenta["NumCta"], Convert.ToDouble(cuenta["Debe"]) });
            // Removes February as well, so the test leaves no 2024 balances behind.
            bal.Delete(2024, "02");
        }

        [Fact]
        public void ChartOfAccountsIsTheSatXmlWithItsAccounts()
        {
            // Year and month are stored with the catalogue and used later to find and delete it.
            var catalogo = new CLS_CatalogoCuentas_v1_3_Info.Catalogo { RFC = "EKU9003173C9", Mes = "02", Anio = 2024 };
            catalogo.Ctas.Add(new CLS_CatalogoCuentas_v1_3_Info.CatalogoCtas { CodAgrup = "102.01", NumCta = "102.01.001", Desc = "Bancos nacionales", SubCtaDe = "102.01", Nivel = 2, Natur = "D" });
            var sw = new StringWriter();
            new XmlSerializer(typeof(CLS_CatalogoCuentas_v1_3_Info.Catalogo)).Serialize(sw, catalogo);
            XNamespace catalogocuentas = "http://www.sat.gob.mx/esquemas/ContabilidadE/1_3/CatalogoCuentas";
            var root = XElement.Parse(sw.ToString());
            Assert.Equal(catalogocuentas + "Catalogo", root.Name);
            // Compares local names in order, so the serialiser's attribute order is part of what
            // is checked.
            Assert.Equal(new[] { "CodAgrup", "NumCta", "Desc", "SubCtaDe", "Nivel", "Natur" }, Assert.Single(root.Elements(catalogocuentas + "Ctas")).Attributes().Select(a => a.Name.LocalName));

            var bal = new CLS_CatalogoCuenta_BAL();
            catalogo.XMLSAT = sw.ToString();
            // The return value is not used; the catalogue is found again by year and month.
            bal.Save(catalogo);
            var data = new CLS_BookDataset(CLS_CatalogoCuenta_BAL.BookName, "AnioSAT = 2024 AND MesSAT = '02'");
            // The account's description is stored on its detail row.
            Assert.Equal("Bancos nacionales", Assert.Single(data.DetailTable.Rows.Cast<System.Data.DataRow>())["Desc"]);
            bal.Delete(2024, "02");
            // After deleting February, no 2024 detail rows are left, so nothing else may store a
            // 2024 catalogue when this runs.
            Assert.Empty(new CLS_BookDataset(CLS_CatalogoCuenta_BAL.BookName, "AnioSAT = 2024").DetailTable.Rows);
        }

        // Job 23: ChkPaper installs the Paper books, procedures, reports, templates and error catalogue (added once); the suppliers are found
        // by RFC and number; the Paper report and the comparison flag the SAP payments against the imported CFDI.
        [Fact]
        public void PaperCheckRunsAndItsReportFlagsSapPaymentsAgainstTheSat()
        {
            // Called before the Paper install and before the CFDI imports that follow.
            BatchTests.Setup();
            // Creates the Paper books, procedures, reports and templates that the rest of the test
            // queries.
            new ChkPaper().ExecuteAssemblyBookStructure();
            new CLS_Errores_Paper_BAL().Default_Errores();
            // The error catalogue holds 8 entries after `Default_Errores`, which must not add them
            // a second time.
            Assert.Equal(8, new CLS_BookDataset("Errores_Paper", null).HeaderTable.Rows.Count);
            var bal = new CLS_PProveedores_BAL();
            // Empties the supplier book, so the Id lookups and the single row below depend only on
            // these two saves.
            bal.TruncateBook();
            int id = bal.Save(new CLS_PProveedores_Info { Vendor = "100", Name = "Proveedor Uno", TaxNumber1 = "EKU9003173C9", Email = "uno@proveedor.example" });
            bal.Save(new CLS_PProveedores_Info { Vendor = "200", Name = "Proveedor Dos", TaxNumber1 = "XAXX010101000" });
            // With an empty supplier number, the supplier is found by RFC alone.
            Assert.Equal(id, bal.ValidarProveedor("EKU9003173C9", "", ""));
            Assert.Equal(id, bal.ValidarProveedor("EKU9003173C9", "", "100"));
            // A supplier number that belongs to a different RFC gives 0, meaning no match.
            Assert.Equal(0, bal.ValidarProveedor("EKU9003173C9", "", "200"));
            // Only the supplier with an Email comes back, so `GetProveedoresE` leaves out the one
            // without it.
            Assert.Equal("100", Assert.Single(bal.GetProveedoresE().Rows.Cast<System.Data.DataRow>())["Vendor"]);

            // The two CFDI that the SAP rows below refer to through `BatchTests.Uuid40` and
            // `BatchTests.Uuid33`.
            BatchTests.Import("cfdi40.xml", "cfdi33.xml");
            // The SAP payments as entered in the book: one as the SAT has it but without its payment complement, one with another RFC and invoice amount.
            Book("MaestraSAP", "Vendor", "100", "RFC", Empresa, "CfdiNumRegistroSAP", "5100000001", "PaymentNumRegistroSAP", "1500000001", "UUIDFactura", BatchTests.Uuid40,
                "FechaFactura", new DateTime(2023, 3, 20), "FechaPago", new DateTime(2023, 4, 10), "ImporteFactura", 2900.0, "ImportePagado", 2900.0, "Moneda", "MXN", "MetodoPago", "PPD");
            Book("MaestraSAP", "Vendor", "200", "RFC", Proveedor, "CfdiNumRegistroSAP", "5100000002", "PaymentNumRegistroSAP", "1500000002", "UUIDFactura", BatchTests.Uuid33,
                "FechaFactura", new DateTime(2021, 6, 15), "FechaPago", new DateTime(2021, 7, 1), "ImporteFactura", 1000.0, "ImportePagado", 1160.0, "Moneda", "MXN", "MetodoPago", "PPD");

            string conn = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            // Runs the saved `ReportePaper` SQL. `tipo` selects all, correct or error rows, `rfc`
            // filters by supplier RFC and `desde` is the start date on FechaFactura; each row
            // becomes "Vendor:Errores".
            Func<string, string, string, string[]> reporte = (tipo, rfc, desde) => LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(new CLS_ReportBAL().GetReport("ReportePaper").SQLStatement,
                new System.Collections.Hashtable { { "@FHAINI", desde }, { "@FHAFIN", "" }, { "@CampoFecha", "FechaFactura" }, { "@RFCBusqueda", rfc }, { "@UUIDBusqueda", "" },
                    { "@NumRegistroBusqueda", "" }, { "@Tipo", tipo }, { "@Usuario", "admin" }, { "@TIPOUUID", "" }, { "@TIPOREGBUS", "" } }, conn, 0)
                .Rows.Cast<System.Data.DataRow>().Select(x => x["Vendor"] + ":" + x["Errores"]).ToArray();
            // The codes match the catalogue texts below: E01 no payment complement, E02 supplier
            // RFC differs, E05 invoice amount differs. Supplier 200 has all three.
            Assert.Equal(new[] { "100:E01", "200:E01,E02,E05" }, reporte("", "", ""));
            // Both SAP rows have at least one error, so "Correctos" is empty.
            Assert.Empty(reporte("Correctos", "", ""));
            // Only supplier 200's row carries the supplier RFC, so the RFC filter keeps only that
            // row.
            Assert.Equal(new[] { "200:E01,E02,E05" }, reporte("Errores", Proveedor, ""));
            // A start date of 2023-01-01 on FechaFactura leaves out the 2021 invoice of supplier
            // 200.
            Assert.Equal(new[] { "100:E01" }, reporte("", "", "2023-01-01"));

            // The comparison by error of the catalogue: the invoices were not issued to the company (E03); a supplier, or one error of a supplier, is left out.
            Func<string[]> comparativo = () => LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("EXEC SP_Aud_PaperComparativo02", new System.Collections.Hashtable(), conn, 0)
                .Rows.Cast<System.Data.DataRow>().Select(x => x["Vendor"] + ":" + x["CodigoError"] + ":" + x["DescripcionError"]).ToArray();
            // E03 shows up in this comparison even though the report's Errores column above does
            // not list it.
            Assert.Equal(new[] { "100:E01:Complemento de pago no emitido", "100:E03:RFC Receptor no coinciden", "200:E01:Complemento de pago no emitido",
                "200:E02:RFC Proveedor no coinciden", "200:E03:RFC Receptor no coinciden", "200:E05:Importes de factura no coinciden" }, comparativo());
            // Excludes supplier 200 entirely, whatever its errors.
            Book("ExcluirProveedoresAndErrores", "Vendor", "200", "TipoExclusion", CLS_ExcluirProveedoresAndErrores_Info.TipoExclusionPaper.ExcluirProveedor.ToString());
            // Excludes only E03 for supplier 100, so its E01 row is kept.
            Book("ExcluirProveedoresAndErrores", "Vendor", "100", "TipoExclusion", CLS_ExcluirProveedoresAndErrores_Info.TipoExclusionPaper.ExcluirError.ToString(), "CodigoError", "E03");
            Assert.Equal(new[] { "100:E01:Complemento de pago no emitido" }, comparativo());

            // Against the imported payment complements: amount paid and currency differ, a second payment of the complement's only
            // installment, a complement cancelled.
            PagosImportados();
            // The tuples are deconstructed in the loop; the two rows for `Factura3` differ only in
            // the amount paid and the currency.
            foreach (var (factura, fecha, importe, moneda) in new[] { (BatchTests.Factura3, new DateTime(2024, 3, 15), 1160.0, "USD"), (BatchTests.Factura3, new DateTime(2024, 3, 15), 1150.0, "MXN"),
                (BatchTests.Factura4, new DateTime(2024, 1, 20), 580.0, "MXN") })
                Book("MaestraSAP", "Vendor", "300", "RFC", Proveedor, "UUIDFactura", factura, "FechaFactura", fecha, "FechaPago", fecha, "ImportePagado", importe, "Moneda", moneda);
            // Compared as an ordered array, so the report's row order must stay stable.
            Assert.Equal(new[] { "300:E08", "300:E04,E06", "300:E07" }, reporte("", "", "2024-01-01"));
            // The cancelled complement re-issued for the same invoice and date: the valid one wins.
            Assert.Contains("300:E08:Complemento cancelado", comparativo());
            // Imports the re-issued complement; from then on the first row has no error code,
            // which shows as "300:" with an empty Errores.
            BatchTests.Import("pagos/reemitido/reemitido40.xml");
            Assert.Equal(new[] { "300:", "300:E04,E06", "300:E07" }, reporte("", "", "2024-01-01"));
            Assert.DoesNotContain("300:E08:Complemento cancelado", comparativo());
        }

        // Job 19: an ERP payment is matched to the SAT payment CFDI of its UUID and to the complement's related invoice.
        const string Empresa = "EKU9003173C9", Proveedor = "IIA040805DZ4";

        /// <summary>The project's company, entered once.</summary>
        static void Company()
        {
            // Inserts the company only when none exists, so helpers can call this repeatedly
            // without adding duplicates.
            if (new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL().GetCompaniaInfo() == null)
                Book("Compania", "Rfc", Empresa, "RazonSocial", "ESCUELA KEMPER URGATE");
        }

        /// <summary>
        /// Takes alternating field names and values and inserts one row into the named book,
        /// returning what `InsertinBook` returns.
        /// </summary>
        static int Book(string book, params object[] nv)
        {
            var f = new System.Collections.Generic.List<CLS_FieldValues>();
            // Steps through the pairs two at a time; an odd count makes `nv[i + 1]` read past the
            // end and throw.
            for (int i = 0; i < nv.Length; i += 2) f.Add(new CLS_FieldValues((string)nv[i], nv[i + 1]));
            return Functions.InsertinBook(book, f, null, null);
        }

        /// <summary>The CFDI of data/pagos imported by ANRI, the payment Cancelado then cancelled as the SAT status update marks it.</summary>
        static Func<string, object> PagosImportados()
        {
            // The returned function maps a CFDI UUID to the value the SQL below compares with
            // `OperacionIdSAT`.
            var id = BatchTests.ImportPagos();
            // Cancels `BatchTests.Cancelado` with that date, so that it counts as cancelled in the
            // reconciliation and the reports.
            BatchTests.Cancel(BatchTests.Cancelado, new DateTime(2024, 1, 25));
            return id;
        }

        /// <summary>
        /// One ERP payment from the company to the supplier against a 1160 invoice dated 5 January
        /// 2024, paid on day 15 of month `mes`; the amount paid is used as both MontoPago and
        /// ImportePagado.
        /// </summary>
        static void ErpPayment(string doc, string uuidPago, string uuidFactura, double pagado, string parcialidad = "1", int mes = 1, string monedaDR = "MXN", double tipoCambioDR = 1)
        {
            // Rows with the same `doc` form one payment with several invoices in the
            // reconciliation.
            new CLS_PagosERP_BAL().Save(new CLS_PagosERPInfo { RFCEmisor = Empresa, OrigenComprobante = "P", NoDocumentoPago = doc, UUIDPago = uuidPago, RFCProveedor = Proveedor,
                ClaveProveedor = "100", FechaPago = new DateTime(2024, mes, 15, 10, 0, 0), Moneda = "MXN", TipoCambio = 1, MontoPago = pagado, UUIDFactura = uuidFactura,
                FechaFacturacion = new DateTime(2024, 1, 5), MonedaDR = monedaDR, TipoCambioDR = tipoCambioDR, ImporteFactura = 1160, ImportePagado = pagado, Parcialidad = parcialidad, MetodoPago = "PPD" });
        }

        /// <summary>The IVA refund report: the IVA of each invoice paid in the period in the share its valid payment complement paid, in pesos, with the ERP payment.</summary>
        [Fact]
        public void IvaRefundReportGivesTheIvaOfTheShareOfEachInvoicePaidInThePeriod()
        {
            // The assertions expect these UUIDs back in the report, so they must be the ones
            // inside the iva XML files.
            string pago = "8B5C9DAE-6F70-4B8C-9DAE-1F2A3B4C5D42", factura = "6F408102-5D7E-4F90-B132-4D5E6F708105";
            string pagoUsd = "8B5C9DAE-6F70-4B8C-9DAE-1F2A3B4C5D43", facturaUsd = "6F408102-5D7E-4F90-B132-4D5E6F708106";
            BatchTests.Import("iva/factura40.xml", "iva/pago40.xml", "iva/dolares40.xml", "iva/pagodolares40.xml");
            // Paid in April, so that only the April run of the report picks it up.
            ErpPayment("PAG-IVA", pago, factura, 580, mes: 4);
            // The period always ends on day 28, so the same lambda works for every month, February
            // included.
            Func<int, System.Data.DataRow[]> reporte = mes => LibraryTests.Report(CLS_Reports_BAL.GetOrCreateReportedevoluciónIVASAT(), new System.Collections.Hashtable {
                { "@FHAINI", new DateTime(2024, mes, 1) }, { "@FHAFIN", new DateTime(2024, mes, 28) } }).Rows.Cast<System.Data.DataRow>().ToArray();
            var r = reporte(4);
            Assert.Equal(2, r.Length);
            // The IVA paid is in proportion to the share paid: 160 × 580 / 1160 = 80. For the
            // dollar row, 58 × 18 = 1044, 116 × 17 = 1972, 16 × 17 = 272, and 16 × 58 / 116 × 18 =
            // 144.
            Assert.Equal(new object[] { pago, factura, 580.0, 160.0, 80.0, "PAG-IVA" }, new[] { "UUIDPago", "UUIDFactura", "ImportePagado", "IvaFactura", "IvaPagado", "DocumentoERP" }.Select(c => r[0][c]));
            // 58 USD paid at the payment's 18 pesos, of an invoice of 116 USD with 16 of IVA at its 17 pesos.
            Assert.Equal(new object[] { pagoUsd, facturaUsd, 1044.0, 1972.0, 272.0, 144.0 }, new[] { "UUIDPago", "UUIDFactura", "ImportePagado", "TotalFactura", "IvaFactura", "IvaPagado" }.Select(c => r[1][c]));
            // Brings in the January payments, including the cancelled one, for the check below.
            PagosImportados();
            var enero = reporte(1).Select(x => x["UUIDPago"]).ToArray();
            Assert.Contains(BatchTests.Pago33, enero);
            // A cancelled payment complement gives no IVA refund row.
            Assert.DoesNotContain(BatchTests.Cancelado, enero);
        }

        /// <summary>
        /// Sets up everything the reconciliation needs, in order: the company, the default ERP
        /// configuration, then the reconciliation procedures. The result has a callback set.
        /// </summary>
        static CLS_PagoConciliado_BAL Reconciliation()
        {
            Company();
            new CLS_ConfigERP_BAL().FillDefaultDatabase();
            // `CallBack` is set before any call that reports progress through it.
            var bal = new CLS_PagoConciliado_BAL { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack() };
            bal.VerifyStoredProcedureConciliacionPagosSAT();
            bal.VerifyStoredProcedureConciliacionPagosParcialidadSAT();
            bal.verifyDefaultStoredProcedures();
            return bal;
        }

        [Fact]
        public void ErpPaymentsAreReconciledWithTheSatPaymentComplements()
        {
            var bal = Reconciliation();
            var id = PagosImportados();
            // A payment CFDI whose XML holds an apostrophe (its issuer's name).
            const string apostrofe = "3C1D5E7F-2A4B-4C6D-8E0F-1A2B3C4D5E16";
            BatchTests.Import("apostrofe/pago33.xml");
            // Reads the stored XML back to check that the apostrophe was kept when it was
            // imported.
            object xml = BatchTests.Sql("SELECT XmlSAT FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", apostrofe);
            Assert.Contains("D'ANGELO", (string)xml);
            // The payments update writes the complements of a payment CFDI again from its XML.
            object antes = BatchTests.Sql("SELECT NUM_DOC FROM ComplementosPagosPagoSAT WHERE OperacionIdSAT = @I", "@I", id(BatchTests.Pago33));
            // A one-column table of payment UUIDs, the input `actualizarComplementosPago` expects.
            var uuids = new System.Data.DataTable();
            uuids.Columns.Add("uuid");
            uuids.Rows.Add(BatchTests.Pago33);
            uuids.Rows.Add(apostrofe);
            new CLS_ComplementosPagosSATDAL { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack() }.actualizarComplementosPago(uuids);
            // It writes the stored XML again as it was (trimmed).
            Assert.Equal(((string)xml).Trim(), BatchTests.Sql("SELECT XmlSAT FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", apostrofe));
            // Two related documents of 1160 each under a rewritten payment of 2320 = 2 × 1160.
            // Amounts are compared as text with two decimals.
            Assert.Equal(2, BatchTests.Count("ComplementosPagosDoctoRelacionadoSAT D INNER JOIN ComplementosPagosPagoSAT P ON P.NUM_DOC = D.OperacionIdSAT",
                "P.OperacionIdSAT = @I AND P.NUM_DOC <> @A AND P.MontoSAT = '2320.00' AND D.ImpPagadoSAT = '1160.00'", "@I", id(BatchTests.Pago33), "@A", antes));
            // And the withheld and transferred taxes of a payment, under its new tax summary.
            BatchTests.Import("pagoimpuestos/pagoimpuestos33.xml");
            antes = BatchTests.Sql("SELECT NUM_DOC FROM ComplementosPagosPagoSAT WHERE OperacionIdSAT = @I", "@I", id(BatchTests.PagoImpuestos));
            // Only the first row changes; the apostrophe payment is still in the table and is
            // processed again.
            uuids.Rows[0][0] = BatchTests.PagoImpuestos;
            new CLS_ComplementosPagosSATDAL { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack() }.actualizarComplementosPago(uuids);
            string impuestos = "ComplementosPagosImpuestosSAT I INNER JOIN ComplementosPagosPagoSAT P ON P.NUM_DOC = I.OperacionIdSAT INNER JOIN ";
            // One ISR withholding of 100.00 under the rebuilt tax summary of the payment.
            Assert.Equal(1, BatchTests.Count(impuestos + "ComplementosPagosRetencionSAT R ON R.OperacionIdSAT = I.NUM_DOC",
                "P.OperacionIdSAT = @I AND P.NUM_DOC <> @A AND R.ImpuestoSAT = 'ISR' AND R.ImporteSAT = '100.00'", "@I", id(BatchTests.PagoImpuestos), "@A", antes));
            // One IVA transfer at 0.160000 with 160.00, the 16% of a 1000 base.
            Assert.Equal(1, BatchTests.Count(impuestos + "ComplementosPagosTrasladoSAT T ON T.OperacionIdSAT = I.NUM_DOC",
                "P.OperacionIdSAT = @I AND P.NUM_DOC <> @A AND T.ImpuestoSAT = 'IVA' AND T.TasaOCuotaSAT = '0.160000' AND T.ImporteSAT = '160.00'", "@I", id(BatchTests.PagoImpuestos), "@A", antes));
            // Two lines with the same document make up one payment of 2320 covering both invoices,
            // which matches the complement.
            ErpPayment("PAG-OK", BatchTests.Pago33, BatchTests.Factura1, 1160);
            ErpPayment("PAG-OK", BatchTests.Pago33, BatchTests.Factura2, 1160);
            // Pays 1000 of an invoice the complement shows paid with 1160, so the difference is
            // 160.
            ErpPayment("PAG-IMPORTE", BatchTests.Pago33, BatchTests.Factura1, 1000);
            // Same amount, but installment "2" against the complement's single installment.
            ErpPayment("PAG-PARCIALIDAD", BatchTests.Pago33, BatchTests.Factura2, 1160, "2");
            ErpPayment("PAG-CANCELADO", BatchTests.Cancelado, BatchTests.Factura4, 580);
            // Random UUIDs that no SAT document has.
            ErpPayment("PAG-SINSAT", Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), 500);

            // January, origin "P", and no RFC list.
            bal.ConciliarPagos("2024-01-01", "2024-01-31", "P", "");

            var data = new CLS_BookDataset("PagosConciliados", "OrigenComprobante = 'P'");
            // Finds the single header row for a document number; `factura` then needs a payment
            // with exactly one invoice.
            Func<string, System.Data.DataRow> pago = d => Assert.Single(data.HeaderTable.Select("NoDocumentoPago = '" + d + "'"));
            Func<string, System.Data.DataRow> factura = d => Assert.Single(data.DetailTable.Select("NUM_DOC = " + pago(d)["NUM_DOC"]));
            // Five headers from six ERP lines, because the two PAG-OK lines form one payment.
            Assert.Equal(5, data.HeaderTable.Rows.Count);
            Assert.Equal(new object[] { BatchTests.Pago33, true, true, "OK" }, new[] { pago("PAG-OK")["UUIDPagoSAT"], pago("PAG-OK")["ExisteSAT"], pago("PAG-OK")["DatosCorrectos"], pago("PAG-OK")["Mensajes"] });
            // Sorted by UUIDFacturaSAT, so the order of the expected pair is fixed.
            Assert.Equal(new[] { BatchTests.Factura1, BatchTests.Factura2 }, data.DetailTable.Select("NUM_DOC = " + pago("PAG-OK")["NUM_DOC"], "UUIDFacturaSAT").Select(r => r["UUIDFacturaSAT"]));
            Assert.False((bool)pago("PAG-IMPORTE")["DatosCorrectos"]);
            Assert.Contains("Importes pagados no coinciden", (string)factura("PAG-IMPORTE")["Errores"]);
            Assert.Equal(160.0, Convert.ToDouble(factura("PAG-IMPORTE")["DiferenciaPago"]));
            // Errors are joined with "| ", which leaves a trailing separator.
            Assert.Equal("Parcialidad no coincide| ", factura("PAG-PARCIALIDAD")["Errores"]);
            Assert.Equal(new object[] { false, "Complementos con diferencia" }, new[] { pago("PAG-PARCIALIDAD")["DatosCorrectos"], pago("PAG-PARCIALIDAD")["Mensajes"] });
            Assert.Equal("Pago Cancelado", pago("PAG-CANCELADO")["Mensajes"]);
            Assert.Equal(new object[] { false, "No se encontro Complemento de Pago" }, new[] { pago("PAG-SINSAT")["ExisteSAT"], pago("PAG-SINSAT")["Mensajes"] });

            // The RFC list is matched against the supplier: with the company RFC in it, no payment
            // is reconciled.
            bal.ConciliarPagos("2024-01-01", "2024-01-31", "P", "AAA010101AAA," + Empresa);
            Assert.Empty(new CLS_BookDataset("PagosConciliados", "OrigenComprobante = 'P'").HeaderTable.Rows);
            // With the supplier's RFC in the list, all five payments come back.
            bal.ConciliarPagos("2024-01-01", "2024-01-31", "P", "AAA010101AAA," + Proveedor);
            Assert.Equal(5, new CLS_BookDataset("PagosConciliados", "OrigenComprobante = 'P'").HeaderTable.Rows.Count);

            var erp = new CLS_PagosERP_BAL();
            // Makes sure the procedures that the two reports below run are there.
            erp.VerifyDefaultStored();
            erp.VerifyStoredProcedureResumidoAnualPagos();
            var reporte = erp.CargarReporte("2024-01-01", "2024-01-31", "P", "").Tables["ALL"];
            Func<string, object> msg = d => reporte.Select("NoDocumentoPago = '" + d + "'")[0]["msg"];
            // The cancelled payment reads "No se encontro complemento de pago" here, although the
            // reconciliation recorded "Pago Cancelado".
            Assert.Equal(new object[] { "OK", "Importes Pagado no coinciden| ", "No se encontro complemento de pago", "No se encontro complemento de pago" },
                new[] { msg("PAG-OK"), msg("PAG-IMPORTE"), msg("PAG-SINSAT"), msg("PAG-CANCELADO") });
            var enero = erp.CargarReporteAnualResumido(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, "2024", "P").Select("Mes = 1")[0];
            // Five ERP payments for 1160 + 1160 + 1000 + 1160 + 580 + 500 = 5560; one SAT payment
            // of 2320.
            Assert.Equal(new[] { 5.0, 5560, 1, 2320 }, new[] { "PagosERP", "ImporteERP", "PagosSAT", "ImporteSAT" }.Select(c => Convert.ToDouble(enero[c])));
            // 50 USD at 20 pesos paid of a peso invoice the SAT shows paid with 1160 pesos: the 160 pesos are the payment's difference, not the invoice's.
            ErpPayment("PAG-USD", BatchTests.Pago33, BatchTests.Factura1, 50, mes: 6, monedaDR: "USD", tipoCambioDR: 20);
            var usd = erp.CargarReporte("2024-06-01", "2024-06-30", "P", "").Tables["ALL"].Select("NoDocumentoPago = 'PAG-USD'")[0];
            // 50 USD × 20 = 1000 pesos against the 1160 shown paid gives Dif_Pago 160, while
            // Dif_Factura stays 0.
            Assert.Equal(new[] { 0.0, 160.0 }, new[] { "Dif_Factura", "Dif_Pago" }.Select(c => Convert.ToDouble(usd[c])));
        }

        // The reports of the reconciliation run from their saved definitions.
        [Fact]
        public void ReconciliationReportsRunTheirSavedDefinitions()
        {
            // Every payment here is in April, away from the months the other tests use.
            var bal = Reconciliation();
            PagosImportados();
            ErpPayment("PAG-R1", BatchTests.Pago33, BatchTests.Factura1, 1160, mes: 4);
            ErpPayment("PAG-R1", BatchTests.Pago33, BatchTests.Factura2, 1160, mes: 4);
            ErpPayment("PAG-R2", Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), 500, mes: 4);
            // The library's install call makes the procedure of the report's name before the report is saved.
            new CLS_PagosERP_BAL().VerifyStoredProcedureFacturasNoEmitidosComplementarios();
            bal.GetOrCreateReportPagosERPConciliados();
            bal.GetOrCreateReportPagosERPNoEmitidos();
            bal.GetOrCreateReportFacturasERPNoEmitidosComplementarios();
            bal.GetOrCreateReportPagosERPEstatusRFC();
            // The file of payments not issued is named after the company RFC and lives in the
            // configured ExitososPath.
            string archivo = Path.Combine(new CLS_ConfigERP_BAL().GetEntityObjectTopOne().ExitososPath, Empresa + ".txt");
            // `SavePaymentsNotIssued` writes the payments without a SAT complement to that file:
            // only PAG-R2, with the supplier RFC as its second field.
            bal.ConciliarPagos("2024-04-01", "2024-04-30", "P", "", SavePaymentsNotIssued: true);
            Assert.StartsWith("PAG-R2|" + Proveedor + "|", Assert.Single(File.ReadAllLines(archivo)));

            var data = bal.GetConciliacionPagos("2024-04-01", "2024-04-30", "P", "", "");
            var pago = data.Tables["Pagos"].Select("NoDocumentoPago = 'PAG-R1'")[0];
            // The dataset relates each payment to its invoices through "Facturas", in invoice
            // order.
            Assert.Equal(new[] { BatchTests.Factura1, BatchTests.Factura2 }, pago.GetChildRows("Facturas").Select(r => r["UUIDFactura"]));
            Assert.Equal(2, data.Tables["Pagos"].Rows.Count);
            Assert.Equal(new object[] { "PAG-R2" }, bal.GetReportFacturasERPNoEmitidos("P").Rows.Cast<System.Data.DataRow>().Select(r => r["NoDocumentoPago"]));
            var estatus = Assert.Single(bal.GetEstatusPagos(Proveedor, "P").Rows.Cast<System.Data.DataRow>());
            // Two payments for the supplier, one found in the SAT and one not issued.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { "Pagos", "EnSAT", "NoEmitidos" }.Select(c => Convert.ToInt32(estatus[c])));
            Assert.Equal(new object[] { "PAG-R1", "PAG-R2" }, bal.GetDetallesEstatusDePago(Proveedor, "P").Rows.Cast<System.Data.DataRow>().Select(r => r["NoDocumentoPago"]));
            // Saved again with other SQL and one more question, the report runs the new SQL.
            var store = new CLS_ReportBAL();
            // Loads the saved definition of the status report, to change it and save it again.
            var info = store.GetReport(CLS_PagoConciliado_BAL.ReporteEstatusRFC);
            // The new SQL only returns PAG-R2, and only when `@TIPO` is 'DETALLES' and `@UNA` is
            // null.
            info.SQLStatement = "SELECT NoDocumentoPago FROM PagosERP WHERE NUM_DOC > 0 AND NoDocumentoPago = 'PAG-R2' AND @TIPO = 'DETALLES' AND @UNA IS NULL";
            // Saves the existing questions plus `@UNA`, so the report has one more parameter than
            // before.
            store.Save(info, store.GetQuestions(info.Id).Concat(new[] { new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo { FilterName = "@UNA", FieldType = "TEXTO" } }).ToList());
            // Only PAG-R2 comes back, so the saved SQL is used and the new question is passed as
            // null.
            Assert.Equal(new object[] { "PAG-R2" }, bal.GetDetallesEstatusDePago(Proveedor, "P").Rows.Cast<System.Data.DataRow>().Select(r => r["NoDocumentoPago"]));
        }

        [Fact]
        public void ManualReconciliationAcceptsAPaymentWithDifferencesUntilItIsUndone()
        {
            var bal = Reconciliation();
            string uuidPago = BatchTests.Pago33;
            // Imports the payments without cancelling anything.
            BatchTests.ImportPagos();
            // A payment of two invoices, one of them with a difference.
            ErpPayment("PAG-MANUAL", uuidPago, BatchTests.Factura1, 1000, mes: 2);
            ErpPayment("PAG-MANUAL", uuidPago, BatchTests.Factura2, 1160, mes: 2);
            const string diferencia = "Complementos con diferencia|OK";
            // Runs the reconciliation again before reading the message, so the result must survive
            // a new run.
            Func<string> mensajes = () => { bal.ConciliarPagos("2024-02-01", "2024-02-29", "P", ""); return (string)bal.getPago("PAG-MANUAL", uuidPago).Rows[0]["Mensajes"]; };
            Assert.Equal(diferencia, mensajes());

            string error = null;
            var callBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack();
            // Keeps the last non-null error; `??` keeps an earlier error when a later callback has
            // none.
            callBack.GralCallBack += (o, e) => error = e.Response.MssgError ?? error;
            var manual = new CLS_ConciliacionManualREP_BAL();
            // FORZADO accepts the payment despite its differences.
            manual.AplicarConciliacionManual(callBack, new System.Collections.Generic.List<CLS_ConciliacionManualREP_Info> {
                new CLS_ConciliacionManualREP_Info { NoDocumentoPago = "PAG-MANUAL", UUID = uuidPago, Descripcion = "Diferencia aceptada", Accion = "FORZADO" } });
            Assert.Null(error);
            Assert.Equal("OK - Conciliado Manualmente por diferencias", bal.getPago("PAG-MANUAL", uuidPago).Rows[0]["Mensajes"]);
            Assert.Equal("OK - Conciliado Manualmente por diferencias", mensajes());
            // The manual record keeps the message the payment had before it was forced.
            Assert.Equal(diferencia, manual.GetEntityObjectByNoDocumentoPago("PAG-MANUAL", uuidPago, "FORZADO").MensajeAnterior);

            // A forced payment is no longer listed as pending.
            Assert.Empty(bal.conciliacionManual_GetPendientes("ERP", "P", "", "PAG-MANUAL", "2024-02-01", "2024-02-29").Tables[0].Rows);
            // ELIMINADO removes the manual reconciliation.
            manual.EliminarConciliacionManual(callBack, new System.Collections.Generic.List<CLS_ConciliacionManualREP_Info> {
                new CLS_ConciliacionManualREP_Info { NoDocumentoPago = "PAG-MANUAL", UUID = uuidPago, Descripcion = "Revisar", Accion = "ELIMINADO" } });
            Assert.Null(error);
            // Once undone, the payment goes back to its message of differences, both stored and
            // after a new run.
            Assert.Equal(diferencia, bal.getPago("PAG-MANUAL", uuidPago).Rows[0]["Mensajes"]);
            Assert.Equal(diferencia, mensajes());
        }

        [Fact]
        public void PendingPaymentsGetSuggestionsWithinToleranceAndAreMatchedByHand()
        {
            var bal = Reconciliation();
            string[] u = { BatchTests.Pago40, BatchTests.Factura3 };
            BatchTests.ImportPagos();
            // An empty payment UUID leaves the payment to be matched by its invoice and amount.
            ErpPayment("PAG-SINUUID", "", u[1], 1160, mes: 3);
            bal.ConciliarPagos("2024-03-01", "2024-03-31", "P", "");

            // Pending payments on the ERP side for this supplier and March.
            var pendientes = bal.conciliacionManual_GetPendientes("ERP", "P", Proveedor, "", "2024-03-01", "2024-03-31");
            var pago = Assert.Single(pendientes.Tables["Encabezado"].Rows.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { "PAG-SINUUID", u[1] }, new[] { pago["NoDocumentoPago"], Assert.Single(pago.GetChildRows("Facturas"))["UUIDFactura"] });
            // Suggestions from the SAT for the pending ERP payment, with its related document.
            var sugerencia = Assert.Single(bal.conciliacionManual_GetSugerencias("ERP", pago["NUM_DOC"].ToString(), "3", "10").Tables["Encabezado"].Rows.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { u[0], u[1] }, new[] { sugerencia["UUIDSAT"], Assert.Single(sugerencia.GetChildRows("Documentos Relacionados"))["IdDocumentoSAT"] });
            // Only the last argument changes from "10" to "9", and the suggestion disappears.
            Assert.Empty(bal.conciliacionManual_GetSugerencias("ERP", pago["NUM_DOC"].ToString(), "3", "9").Tables[0].Rows);

            var sat = Assert.Single(bal.conciliacionManual_GetPendientes("SAT", "P", Proveedor, "", "2024-03-01", "2024-03-31").Tables["Encabezado"].Rows.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { u[0], u[1] }, new[] { sat["UUIDSAT"], Assert.Single(sat.GetChildRows("Documentos Relacionados"))["IdDocumentoSAT"] });
            // From the SAT side, the pending complement gets the ERP payment as its suggestion.
            Assert.Equal("PAG-SINUUID", Assert.Single(bal.conciliacionManual_GetSugerencias("SAT", sat["NUM_DOC"].ToString(), "3", "10").Tables[0].Rows.Cast<System.Data.DataRow>())["NoDocumentoPago"]);

            // Matches the ERP payment to the SAT complement by hand.
            bal.conciliacionManual_MakeConciliacion("PAG-SINUUID", u[0], "Pago identificado");
            bal.ConciliarPagos("2024-03-01", "2024-03-31", "P", "");
            // The manual match holds through a new reconciliation run.
            Assert.Equal("OK - Conciliado Manualmente por diferencias", bal.getPago("PAG-SINUUID", u[0]).Rows[0]["Mensajes"]);
            // The complement is no longer pending.
            Assert.Empty(bal.conciliacionManual_GetPendientes("SAT", "P", Proveedor, "", "2024-03-01", "2024-03-31").Tables[0].Rows);
        }

        [Fact]
        public void ErpImportReplacesThePaymentsItBringsAndSkipsIncompleteLines()
        {
            var erp = new CLS_PagosERP_BAL { CallBack = new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack() };
            var cols = "Version,RFCEmisor,OrigenComprobante,TipoComprobante,NoDocumentoPago,SeriePago,FolioPago,UUIDPago,ClaveProveedor,RFCProveedor,RazonSocialProveedor,FechaPago,FormaPago,Moneda,TipoCambio,MontoPago,FechaRegistro,SerieFactura,FolioFactura,UUIDFactura,FechaFacturacion,MonedaDR,TipoCambioDR,Parcialidad,ImporteFactura,ImportePagado,SaldoFactura,Departamento,ReferenciaERP,MetodoPago,Comentarios,Observaciones".Split(',');
            // One text column for each field in layout order, plus a bool `HasError` column at the
            // end.
            Func<System.Data.DataTable> layout = () => { var t = new System.Data.DataTable(); foreach (var c in cols) t.Columns.Add(c); t.Columns.Add("HasError", typeof(bool)); return t; };
            // Fills the columns in order; ImportePagado is 50, and the last two values are
            // Observaciones and HasError.
            Action<System.Data.DataTable, string, string, bool, string> line = (t, doc, factura, error, obs) => t.Rows.Add("1.0", Empresa, "C", "P", doc, "A", "1", "abc-pago", "9", "XEXX010101000", "Cliente",
                "2023-06-10", "03", "MXN", "1", "100", "2023-06-10", "F", "1", factura, "2023-06-01", "MXN", "1", "1", "100", "50", "50", "", "", "PPD", "", obs, error);
            var lote = layout();
            line(lote, "IMP-1", "F-1", false, "");
            line(lote, "IMP-1", "F-2", false, "");
            // A line flagged `HasError`, which the import must skip.
            line(lote, "IMP-2", "F-3", true, "Valores incompletos");
            // Returns 2, the number of lines imported; the flagged line is not counted.
            Assert.Equal(2, erp.ImportBulkERP(lote, "C"));
            var data = new CLS_BookDataset("PagosERP", "OrigenComprobante = 'C'").HeaderTable;
            Assert.Equal(new[] { "F-1", "F-2" }, data.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["UUIDFactura"]).OrderBy(f => f));
            // The payment UUID is stored in upper case.
            Assert.Equal("ABC-PAGO", data.Rows[0]["UUIDPago"]);
            // ImportePagado keeps the amount paid, not MontoPago.
            Assert.Equal(50.0, Convert.ToDouble(data.Rows[0]["ImportePagado"]));

            lote = layout();
            line(lote, "IMP-1", "F-9", false, "");
            // Importing IMP-1 again replaces both of its earlier lines with this single one.
            erp.ImportBulkERP(lote, "C");
            Assert.Equal("F-9", Assert.Single(new CLS_BookDataset("PagosERP", "OrigenComprobante = 'C'").HeaderTable.Rows.Cast<System.Data.DataRow>())["UUIDFactura"]);
        }
    }
}
