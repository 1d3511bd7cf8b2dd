/*
 * Runs the SAT mass-download flow through CLS_SATWSProcess and checks its results. Request sends a
 * CFDI request for a date range, checks the returned code, verifies the request, and saves both
 * records. The tests then read the verification counts and download the packages. xUnit builds a
 * new instance for each test, so the constructor runs BatchTests.Setup before every test.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using Xunit;
using Requester = global::AuditaNET.Requester;

namespace AuditaNET.Tests
{
    /// <summary>The SAT mass download (CLS_SATWSProcess): authentication with the FIEL of Aud_FielTemporal, request, verification, packages.</summary>
    [Collection("Database")]
    public class SATTests
    {
        public SATTests() { BatchTests.Setup(); }

        /// <summary>A request of the issued CFDI of the dates sent and verified as the monitor does it, kept in SATWSSolicitud / SATWSVerificacion.</summary>
        public static CLS_SolicitudInfo Request(DateTime from, DateTime to, out CLS_VerificacionInfo verification)
        {
            // Requester and issuer are both BatchTests.Rfc, so the request asks for the CFDI that
            // this RFC issued.
            var s = new CLS_SolicitudInfo { FechaSolicitud = DateTime.Now, FechaInicial = from, FechaFinal = to, RFCSolicitante = BatchTests.Rfc, RFCEmisor = BatchTests.Rfc, TipoSolicitud = "CFDI" };
            // An empty string means no error, and the ref argument receives CodEstatus and
            // IdSolicitud.
            Assert.Equal(string.Empty, CLS_SATWSProcess.SendRequestWSSAT(ref s, Requester.TipoDescargaMasivaTerceros.CFDI));
            Assert.Equal("5000", s.CodEstatus);
            // Verification runs before the saves, so the saved request holds anything
            // VerifyRequestWSSAT wrote back through ref.
            verification = CLS_SATWSProcess.VerifyRequestWSSAT(ref s);
            new CLS_Solicitud_BAL().Save(s);
            new CLS_Verificacion_BAL().Save(verification);
            return s;
        }

        [Fact]
        public void TheRequestOfADateRangeDownloadsOnlyTheCFDIOfThoseDates()
        {
            // The end time 23:59:59 takes in the whole of 31 December, and the range is expected
            // to hold exactly one CFDI.
            var s = Request(new DateTime(2023, 1, 1), new DateTime(2023, 12, 31, 23, 59, 59), out var v);
            Assert.Equal(CLS_SolicitudInfo.Estatus.Terminada, s.EstatusAuditaNET);
            Assert.Equal(1, v.NumeroCFDIs);
            // The "N" GUID format gives 32 hex digits with no hyphens, so each run downloads into
            // a new temp folder.
            string dir = Path.Combine(Path.GetTempPath(), "sat" + Guid.NewGuid().ToString("N")), error = string.Empty;
            var packages = CLS_SATWSProcess.DownloadFromSWSAT(ref s, dir, ref error);
            Assert.Equal(string.Empty, error);
            using (var zip = ZipFile.Read(Assert.Single(packages).RutaZip))
                Assert.Equal(BatchTests.Uuid40 + ".xml", Assert.Single(zip.Entries).FileName);
        }

        [Fact]
        public void TheSATRejectsARangeWithoutCFDIAndARequestOfAThirdParty()
        {
            // The returned request is discarded, and only the verification is checked: state "5",
            // code "5004" and zero CFDI for a 2010 range.
            Request(new DateTime(2010, 1, 1), new DateTime(2010, 1, 31), out var v);
            Assert.Equal(("5", "5004", 0), (v.EstadoSolicitud, v.CodigoEstadoSolicitud, v.NumeroCFDIs));
            var s = new CLS_SolicitudInfo { FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 12, 31), RFCSolicitante = BatchTests.Rfc, RFCEmisor = "XOJI740919U48" };
            // The send still reports no error string, so the rejection shows only as code "5001"
            // with an empty IdSolicitud.
            Assert.Equal(string.Empty, CLS_SATWSProcess.SendRequestWSSAT(ref s, Requester.TipoDescargaMasivaTerceros.CFDI));
            Assert.Equal(("5001", ""), (s.CodEstatus, s.IdSolicitud));
        }
    }
}
