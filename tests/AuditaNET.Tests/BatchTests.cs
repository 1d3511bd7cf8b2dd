/*
 * Drives the program's batch entry point with command-line-style strings and checks both the
 * response it returns and the rows it leaves in the database. Every test goes through Run, which
 * hands the string to CLS_Execute.ExecuteOption, and then inspects the results with Sql and Count.
 * The constructor calls Setup, so each test starts with the company row and a FIEL in place.
 * Folder and Import copy files from tests/data into a fresh temporary folder for ANRI. All tests
 * share one database and GLOBAL.CONFIG through the "Database" collection, so rows written by one
 * test stay visible to the later ones.
 */
using System;
using System.Collections;
using System.IO;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Service;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Classes;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>The batch path "[EXEC] user pass OPTION [args]": CLS_Execute.ExecuteOption as Program passes it.</summary>
    [Collection("Database")]
    public class BatchTests
    {
        /// <summary>
        /// Rfc is the company's RFC, used both by Setup and as the issuer in the checks. Uuid40 is
        /// the UUID of cfdi40.xml, and Uuid33 is the UUID of the 3.3 CFDI that the ANDA/ANDB test
        /// downloads.
        /// </summary>
        public const string Rfc = "EKU9003173C9", Uuid40 = "9B8A7C6D-5E4F-4A3B-8C2D-1F0E9D8C7B6A", Uuid33 = "5F2C1A3B-8D4E-4B6F-9A7C-1E2D3F4A5B6C";
        /// <summary>The CFDI of data/pagos, from a supplier to the company: payments (3.3 of invoices 1 and 2, 4.0 of 3, 4.0 of 4 that a test cancels) and a credit note relating 1 and 2.</summary>
        public const string Pago33 = "3C1D5E7F-2A4B-4C6D-8E0F-1A2B3C4D5E33", Pago40 = "4D2E6F80-3B5C-4D7E-9F10-2B3C4D5E6F40", Cancelado = "7A4B8C9D-5E6F-4A7B-8C9D-0E1F2A3B4C41",
            Nota = "5E3F7091-4C6D-4E8F-A021-3C4D5E6F7011", Factura1 = "6F408102-5D7E-4F90-B132-4D5E6F708101", Factura2 = "6F408102-5D7E-4F90-B132-4D5E6F708102",
            Factura3 = "6F408102-5D7E-4F90-B132-4D5E6F708103", Factura4 = "6F408102-5D7E-4F90-B132-4D5E6F708104";
        /// <summary>The 3.3 payment of data/pagoimpuestos, with a withheld ISR of 100 and a transferred IVA of 160.</summary>
        public const string PagoImpuestos = "3C1D5E7F-2A4B-4C6D-8E0F-1A2B3C4D5E39";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test runs Setup, including tests
        /// that import nothing.
        /// </summary>
        public BatchTests() { Setup(); }

        /// <summary>The company and its FIEL, as the README's first steps set them.</summary>
        public static void Setup()
        {
            // The insert runs only while Compania is empty, so repeated calls across tests leave a
            // single company row.
            Sql("IF NOT EXISTS (SELECT 1 FROM Compania) INSERT INTO Compania (NUM_DOC, Rfc, RazonSocial) VALUES (1, @R, 'ESCUELA KEMPER URGATE')", "@R", Rfc);
            string fiel = Path.Combine(DatabaseFixture.DataFolder, "fiel");
            // The certificate is loaded only to read its validity dates, which are stored with the
            // temporary FIEL.
            var cer = new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(fiel, Rfc + ".cer"));
            // A FIEL is saved only when GetPfx finds none, and the password file is trimmed so a
            // trailing newline does not become part of the key password.
            if (new CLS_FIEL_BAL().GetPfx() == null)
                new CLS_FielTemporal_BAL().Save(new CLS_FielTemporalInfo { RFC = Rfc, RutaCertificado = Path.Combine(fiel, Rfc + ".cer"), RutaKey = Path.Combine(fiel, Rfc + ".key"),
                    ClavePrivada = File.ReadAllText(Path.Combine(fiel, "password.txt")).Trim(), ValidoDe = cer.NotBefore, ValidoHasta = cer.NotAfter });
        }

        /// <summary>
        /// ExecuteOption returns object, so the result is cast to Response. Passing the test output
        /// folder makes the program read the Lorvavex.sys and Projects.sys that DatabaseFixture
        /// wrote there.
        /// </summary>
        public static CLS_ServerZeroClient.Response Run(string args) =>
            (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption(string.Empty, args, AppDomain.CurrentDomain.BaseDirectory);

        public static object Sql(string sql, params object[] nv)
        {
            var p = new Hashtable();
            for (int i = 0; i < nv.Length; i += 2) p[nv[i]] = nv[i + 1];
            var dt = SqlHelper.ExecuteDatatable(sql, p, GLOBAL.CONFIG.SystemConnectionString, -1);
            // Only the first cell is returned, and null comes back when the query yields no row,
            // which is how the lookups of missing ids end up null.
            return dt.Rows.Count > 0 && dt.Columns.Count > 0 ? dt.Rows[0][0] : null;
        }

        /// <summary>A new folder holding the named files of tests/data.</summary>
        public static string Folder(params string[] files)
        {
            // The folder name is "anri" plus 32 hex digits and is new on each call, so no two
            // imports see each other's files.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "anri" + Guid.NewGuid().ToString("N"))).FullName;
            // Only the file name is kept, so a subfolder path such as
            // pagoimpuestos/pagoimpuestos33.xml lands at the root. An already rooted path passes
            // through Path.Combine unchanged.
            foreach (string f in files) File.Copy(Path.Combine(DatabaseFixture.DataFolder, f), Path.Combine(dir, Path.GetFileName(f)));
            return dir;
        }

        /// <summary>Imports CFDI files of tests/data through ANRI, after the README's first steps (the company).</summary>
        public static void Import(params string[] files)
        {
            // Import is static and does not rely on the constructor having run, so it ensures the
            // company itself.
            Setup();
            // The folder alone uses the default mode, which the first test shows replaces CFDI
            // that are already stored.
            var r = Run("admin admin ANRI " + Folder(files));
            Assert.True(r.OK, r.Description);
        }

        /// <summary>Marks the CFDI cancelled as the SAT status update does.</summary>
        public static void Cancel(string uuid, DateTime fecha)
        {
            var t = new System.Data.DataTable();
            t.Columns.Add("UUID");
            t.Columns.Add("FechaCancelacion", typeof(DateTime));
            t.Rows.Add(uuid, fecha);
            Assert.True(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATProcess.CLS_SATProcess_DAL.SetStatusByUUID(t));
        }

        /// <summary>
        /// Only the values travel as parameters; the table name and the where text are concatenated
        /// into the SQL.
        /// </summary>
        public static int Count(string table, string where, params object[] nv) => Convert.ToInt32(Sql("SELECT COUNT(*) FROM " + table + " WHERE " + where, nv));

        [Fact]
        public void AnriImportsTheFolderIntoGMaestraSATAndItsBooksOnce()
        {
            // A single folder is reused for all five runs, so each run sees the same CFDI that the
            // previous run stored.
            string dir = Folder("cfdi40.xml");
            // last holds the previous run's gMaestraSAT id and is null before the first run.
            object last = null;
            // Without overwrite a CFDI already there is left as it is; by default, or with overwrite, it is put in again in place of the old one.
            // A quoted path is read from the raw line, with up to nine values after it (the scheduler adds its [ProjectId=n]) or fewer.
            foreach (var (args, replaced) in new[] { (dir + " 0 1 0 0 0 0 0 0", false), (dir + " 0 1", false), (dir, true), ("\"" + dir + "\" 1 1 0 0 0 0 0 0 x", true), ("\"" + dir + "\" 0 1", false) })
            {
                var r = Run("admin admin ANRI " + args);
                Assert.True(r.OK, r.Description);
                Assert.Equal("Importación realizada correctamente.", r.Description);
                // Exactly one row after every run shows that replacing removes the old row rather
                // than adding a second one. The month is stored as the Spanish name.
                Assert.Equal(1, Count("gMaestraSAT", "UUIDSAT = @U AND RFCEmisorSAT = @R AND TotalSAT = 2900 AND AnioSAT = 2023 AND MesSAT = 'Marzo' AND FechaTimbradoSAT = @F",
                    "@U", Uuid40, "@R", Rfc, "@F", new DateTime(2023, 3, 20, 9, 16, 5)));
                object id = Sql("SELECT NUM_DOC FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", Uuid40);
                // On the first run last is null, so last ?? id equals id and replaced must be
                // false. After that, each run is compared with the id of the run before it.
                Assert.Equal(replaced, !id.Equals(last ?? id));
                last = id;
                // This counts by UUID regardless of id, so it proves that no duplicate header
                // survives a replacement; the lines below tie the header, detail and tax rows to
                // the current id.
                Assert.Equal(1, Count("gComprobanteSATENC", "UUIDSAT = @U", "@U", Uuid40));
                Assert.Equal(1, Count("gComprobanteSATENC", "IdgMaestraSAT = @I AND ReceptorRFCSAT = 'XOJI740919U48'", "@I", id));
                Assert.Equal(1, Count("gComprobanteSATDET D INNER JOIN gComprobanteSATENC C ON C.NUM_DOC = D.NUM_DOC", "C.IdgMaestraSAT = @I AND D.Descripcion = 'Hospedaje web anual'", "@I", id));
                Assert.Equal(1, Count("Aud_ImpuestosTraslados", "IdComprobante = @I AND importe = 400", "@I", id));
            }
        }

        /// <summary>Imports the CFDI of data/pagos as ANRI does (again in place of the old ones); returns the gMaestraSAT ids of a UUID.</summary>
        public static Func<string, object> ImportPagos()
        {
            // GetFiles returns full paths, which Folder copies as they are.
            Import(Directory.GetFiles(Path.Combine(DatabaseFixture.DataFolder, "pagos")));
            // The lambda queries each time it is called, so it always yields the current id, or
            // null for a UUID that was never imported.
            return u => Sql("SELECT NUM_DOC FROM gMaestraSAT WHERE UUIDSAT = @U", "@U", u);
        }

        [Fact]
        public void AnriImportsThePaymentComplementsAndTheRelatedCfdi()
        {
            var id = ImportPagos();
            // Amounts are compared as text with two decimals. The 2320.00 payment is the sum of
            // the two related invoices at 1160.00 each.
            object pago = Sql("SELECT NUM_DOC FROM ComplementosPagosPagoSAT WHERE OperacionIdSAT = @I AND MontoSAT = '2320.00' AND MonedaPSAT = 'MXN'", "@I", id(Pago33));
            Assert.Equal(2, Count("ComplementosPagosDoctoRelacionadoSAT", "OperacionIdSAT = @P AND ImpPagadoSAT = '1160.00' AND NumParcialidadSAT = '1' AND IdDocumentoSAT IN (@A, @B)",
                "@P", pago, "@A", Factura1, "@B", Factura2));
            pago = Sql("SELECT NUM_DOC FROM ComplementosPagosPagoSAT WHERE OperacionIdSAT = @I AND MontoSAT = '1150.00'", "@I", id(Pago40));
            Assert.Equal(1, Count("ComplementosPagosDoctoRelacionadoSAT", "OperacionIdSAT = @P AND ImpPagadoSAT = '1150.00' AND IdDocumentoSAT = @A", "@P", pago, "@A", Factura3));
            // The credit note's relation type row is keyed by the note's own gMaestraSAT id and
            // its own UUID, and its related UUIDs point at the two invoices.
            object tipo = Sql("SELECT NUM_DOC FROM TipoRelacionCFDISAT WHERE IdOperacion = @I AND Tipo = '01' AND UUIDMaestra = @U", "@I", id(Nota), "@U", Nota);
            Assert.Equal(2, Count("UUIDRelacionadoCFDISAT", "IdTipo = @T AND IdOperacion = @I AND UUIDRelacionado IN (@A, @B)", "@T", tipo, "@I", id(Nota), "@A", Factura1, "@B", Factura2));
            // A 3.3 payment's withheld and transferred taxes are stored under its tax summary.
            Import("pagoimpuestos/pagoimpuestos33.xml");
            // The chain runs from the tax summary's OperacionIdSAT to the payment's NUM_DOC, and
            // from the payment's OperacionIdSAT to the gMaestraSAT id.
            object impuestos = Sql("SELECT I.NUM_DOC FROM ComplementosPagosImpuestosSAT I INNER JOIN ComplementosPagosPagoSAT P ON P.NUM_DOC = I.OperacionIdSAT " +
                "WHERE P.OperacionIdSAT = @I AND I.TotalImpuestosRetenidosSAT = '100.00' AND I.TotalImpuestosTrasladadosSAT = '160.00'", "@I", id(PagoImpuestos));
            // Retentions and transfers hang on the summary's NUM_DOC, not on the payment's.
            Assert.Equal(1, Count("ComplementosPagosRetencionSAT", "OperacionIdSAT = @O AND ImpuestoSAT = 'ISR' AND ImporteSAT = '100.00'", "@O", impuestos));
            Assert.Equal(1, Count("ComplementosPagosTrasladoSAT", "OperacionIdSAT = @O AND ImpuestoSAT = 'IVA' AND TipoFactorSAT = 'Tasa' AND TasaOCuotaSAT = '0.160000' AND ImporteSAT = '160.00'", "@O", impuestos));
        }

        [Fact]
        public void AnriWithTheClientFlagAddsTheReceiversOfTheIssuedCfdiToTheClientsOnce()
        {
            string dir = Folder("cfdi40.xml", "cfdi33.xml");
            // The second pass checks that importing again does not add the receiver as a client a
            // second time.
            for (int i = 0; i < 2; i++)
            {
                // The third value after the path is the client flag.
                var r = Run("admin admin ANRI " + dir + " 1 1 1 0 0 0 0 0");
                Assert.True(r.OK, r.Description);
                // NUM_DOC > 0 and a non-null USUARIO check that the row got an id and was stamped
                // with the running user.
                Assert.Equal(1, Count("eClient", "RFC = 'XOJI740919U48' AND RazonSocial = 'INGRID XODAR JIMENEZ' AND UsoCFDI = 'G03' AND NUM_DOC > 0 AND USUARIO IS NOT NULL"));
            }
        }

        [Fact]
        public void AnctCountsTheCFDIOfEachDayFromTheSATMetadata()
        {
            // The range covers the day before, the day of and the day after the stamping of
            // cfdi40.xml.
            var r = Run("admin admin ANCT 2023-03-19 2023-03-21 0 0");
            Assert.True(r.OK, r.Description);
            Assert.Equal(1, Count("SAT_CFDI_Diario", "Fecha = @F AND TipoComprobante = 0 AND Cantidad = 1", "@F", new DateTime(2023, 3, 20)));
            // Days without CFDI still get a row, with Cantidad 0.
            Assert.Equal(2, Count("SAT_CFDI_Diario", "Fecha IN (@A, @B) AND TipoComprobante = 0 AND Cantidad = 0", "@A", new DateTime(2023, 3, 19), "@B", new DateTime(2023, 3, 21)));
            Assert.Equal(1, Count("SATWSSolicitud", "TipoSolicitud = 'Metadata' AND FechaInicial = @F AND EstatusAuditaNET = 3", "@F", new DateTime(2023, 3, 19)));
        }

        [Fact]
        public void AndaDownloadsTheVerifiedPackagesOfARequestAndAndbImportsThem()
        {
            var s = SATTests.Request(new DateTime(2021, 6, 1), new DateTime(2021, 6, 30, 23, 59, 59), out _);
            var bal = new CLS_Solicitud_BAL();
            // ANDA takes the local Id, while SATWSDescarga is keyed by the SAT's IdSolicitud, and
            // the package id is that value plus "_01".
            var r = Run("admin admin ANDA " + s.Id);
            Assert.True(r.OK, r.Description);
            Assert.Equal(CLS_SolicitudInfo.Estatus.Descargado, bal.GetEntityObject(s.Id).EstatusAuditaNET);
            Assert.Equal(1, Count("SATWSDescarga", "IdSolicitud = @I AND IdPaquete = @P", "@I", s.IdSolicitud, "@P", s.IdSolicitud + "_01"));
            // ANDB as the request monitor starts it: "AuditaNET.exe user pass ANDB id [ProjectId=n] [EXEC]" beside itself.
            new CLS_MonitorSolicitudesCFDI_BAL().LaunchImport(new CLS_SolicitudInfo { Id = s.Id, ProjectId = 1 });
            // The password reaches it through its environment: no command line, which other users can read, holds it.
            foreach (string proc in Directory.GetDirectories("/proc"))
                try { Assert.DoesNotContain("admin\0admin\0ANDB", File.ReadAllText(Path.Combine(proc, "cmdline"))); } catch (IOException) { }
            // The loop polls at most 240 times, 500 ms apart, which is 120 seconds, and stops as
            // soon as the import completes. The next line fails if it never did.
            for (int i = 0; i < 240 && bal.GetEntityObject(s.Id).EstatusAuditaNET != CLS_SolicitudInfo.Estatus.ImportacionCompleta; i++) System.Threading.Thread.Sleep(500);
            Assert.Equal(CLS_SolicitudInfo.Estatus.ImportacionCompleta, bal.GetEntityObject(s.Id).EstatusAuditaNET);
            object id = Sql("SELECT NUM_DOC FROM gMaestraSAT WHERE UUIDSAT = @U AND TotalSAT = 1160 AND VersionSAT = '3.3' AND AnioSAT = 2021", "@U", Uuid33);
            Assert.Equal(1, Count("gComprobanteSATDET D INNER JOIN gComprobanteSATENC C ON C.NUM_DOC = D.NUM_DOC", "C.IdgMaestraSAT = @I AND D.Descripcion = 'Licencia de software'", "@I", id));
            // Its zip gone, ANDB fails at the extraction and says so; ANDA again downloads nothing and leaves that status.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Sql("SELECT RutaZip FROM SATWSDescarga WHERE IdSolicitud = @I", "@I", s.IdSolicitud).ToString()));
            // This time ANDB runs in process and is called directly with the local Id.
            Assert.False(Run("admin admin ANDB " + s.Id).OK);
            Assert.Equal(CLS_SolicitudInfo.Estatus.ExtraccionFallida, bal.GetEntityObject(s.Id).EstatusAuditaNET);
            Assert.True(Run("admin admin ANDA " + s.Id).OK);
            // A second ANDA run reports OK but does not move the status back to Descargado.
            Assert.Equal(CLS_SolicitudInfo.Estatus.ExtraccionFallida, bal.GetEntityObject(s.Id).EstatusAuditaNET);
        }

        [Theory]
        [InlineData("admin admin XYZ", "La opción especificada [XYZ] no existe")]
        [InlineData("admin admin CHK", "Proceso no implementado. (En desarrollo...)")]
        [InlineData("admin mala ANRI", "El usuario especificado no existe, favor de verificar los datos.")]
        [InlineData("admin admin", "No se ha especificado la opción a ejecutar")]
        [InlineData("admin admin ANCM 2023-03-01", "PerformEnvioSolicitud: No se recibieron los parámetros necesarios: ANCM [FechaInicial] [FechaFinal] [Emitidos/Recibidos] [Sobreescribir] [MantenerXML] [Días]")]
        [InlineData("admin admin ANCM 2023-03-01 2023-03-31 2 0 1 0", "PerformEnvioSolicitud: El parámetro correspondiente al tipo de comprobante no es correcto, debe ser 0 para emitidos y 1 para recibidos.")]
        [InlineData("admin admin ANDA 0", "PerformDescargaCFDI: No se recibió el Id de la solicitud.")]
        [InlineData("admin admin ANDB 999", "PerformImportacionCFDI: No se ha cargado la solicitud.")]
        [InlineData("admin admin ANDB 1 [ProjectId=2]", "No fue posible contectarse al proyecto especificado: 2")]
        [InlineData("admin admin ANRI /no/existe 0 1", "Importarción_Manual: StartImport: Could not find a part of the path")]
        public void AFailedOptionAnswersAFailedResponseWithItsReason(string args, string reason)
        {
            var r = Run(args);
            // Configure runs before the asserts, so the config is restored even when an assert
            // fails. The ProjectId=2 case otherwise leaves the unreachable project in place.
            DatabaseFixture.Configure(); // a project that fails to open stays in GLOBAL.CONFIG
            Assert.False(r.OK);
            // StartsWith is used because some reasons carry trailing detail, such as the missing
            // path in the ANRI case.
            Assert.StartsWith(reason, r.Description);
            // Each failed response carries this flag in its Data XML.
            Assert.Contains("<Campo2>False</Campo2>", r.Data);
        }

        [Theory]
        [InlineData(CLS_SolicitudInfo.Estatus.Aceptada, "Debe esperar a que la solicitud termine de procesarse, y se descarguen los paquetes.")]
        [InlineData(CLS_SolicitudInfo.Estatus.ImportacionCompleta, "Ya se ha solicitado previamente esta descarga [IdSolicitud = ID-{0}], no se pueden enviar nuevamente los mismos parámetros.")]
        public void AncmRefusesARequestAlreadyMadeWithTheSameParameters(CLS_SolicitudInfo.Estatus estatus, string message)
        {
            // The year is 2000 plus the enum's integer value, so each case works in its own year
            // and counts only its own request.
            int year = 2000 + (int)estatus;
            var bal = new CLS_Solicitud_BAL();
            // This stores an earlier request with the exact dates, RFCs and type that the ANCM
            // call below will ask for.
            int id = bal.Save(new CLS_SolicitudInfo { FechaSolicitud = DateTime.Now, FechaInicial = new DateTime(year, 3, 1), FechaFinal = new DateTime(year, 3, 31, 23, 59, 59),
                RFCSolicitante = Rfc, RFCEmisor = Rfc, TipoSolicitud = "CFDI", IdSolicitud = "ID-" + year, EstatusAuditaNET = estatus });
            // The trailing "0 0 1 0" mean issued, no overwrite, keep the XML and days 0, in the
            // order of ANCM's usage message.
            var r = Run(string.Format("admin admin ANCM {0}-03-01 {0}-03-31 0 0 1 0", year));
            // The refusal is reported as OK, with the reason in the description and the
            // IdSolicitud filled in from the year.
            Assert.True(r.OK, r.Description);
            Assert.Equal(string.Format(message, year), r.Description);
            // Still exactly one request for that start date, and its status unchanged, shows that
            // nothing was sent or modified.
            Assert.Equal(1, Count("SATWSSolicitud", "FechaInicial = @F", "@F", new DateTime(year, 3, 1)));
            Assert.Equal(estatus, bal.GetEntityObject(id).EstatusAuditaNET);
        }
    }
}
