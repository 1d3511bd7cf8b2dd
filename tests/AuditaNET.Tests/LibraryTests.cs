using System;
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
        static string Conn { get { return GLOBAL.CONFIG.SystemConnectionString; } }
        static DataTable Sql(string q) { return SqlHelper.ExecuteDatatable(q, Conn); }
        static int m_Doc = 1000;

        /// <summary>A gMaestraSAT row of a month: origin, series, branch, cancelled; returns its NUM_DOC.</summary>
        static int MaestraSAT(string mes, string origen, string serie, int sucursal = 0, bool cancelado = false, string uuid = null)
        {
            int d = ++m_Doc;
            Sql(string.Format("INSERT INTO gMaestraSAT (NUM_DOC, MesSAT, AnioSAT, OrigenSAT, SerieSAT, FolioSAT, SucursalSAT, CanceladoSAT, UUIDSAT, TipoComprobanteSAT, TotalSAT, XmlSAT) " +
                "VALUES ({0}, '{1}', 2021, '{2}', '{3}', '{0}', {4}, {5}, '{6}', 'I', 116, '<x/>')", d, mes, origen, serie, sucursal, cancelado ? 1 : 0, uuid ?? Guid.NewGuid().ToString()));
            return d;
        }

        static int Maestra(string mes, string origen, bool cancelado = false, string uuid = null, string version = "3.3")
        {
            int d = ++m_Doc;
            Sql(string.Format("INSERT INTO gMaestra (NUM_DOC, Mes, Anio, Origen, Cancelado, UUID, Version, Total, Xml, FechaTimbrado) VALUES ({0}, '{1}', 2021, '{2}', {3}, '{4}', '{5}', 116, '<x u=\"{4}\"/>', '2021-03-10')",
                d, mes, origen, cancelado ? 1 : 0, uuid ?? Guid.NewGuid().ToString(), version));
            return d;
        }

        const string Uuid33 = "5F2C1A3B-8D4E-4B6F-9A7C-1E2D3F4A5B6C", Kemper = "EKU9003173C9", Xodar = "XOJI740919U48";
        static string Cfdi33 { get { return File.ReadAllText(Path.Combine(DatabaseFixture.DataFolder, "cfdi33.xml")); } }

        /// <summary>The company of the database is the issuer of the test CFDI (Kemper).</summary>
        static void Company()
        {
            Sql("IF NOT EXISTS (SELECT 1 FROM Compania) INSERT INTO Compania (NUM_DOC, Rfc, RazonSocial) VALUES (1, '" + Kemper + "', 'ESCUELA KEMPER URGATE')");
        }

        /// <summary>Reads a CFDI 3.3 text as CLS_ComplementosPagosSATDAL does: IsValid, GetXMLInfo3_3, CreategComprobanteObject3_3.</summary>
        static CLS_QuanoliagMaestra_Info Read33(string xml, out CLS_gComprobanteInfo comprobante)
        {
            Company();
            var io = new CLS_IoXML_BAL { GralConfig = new CLS_GeneralConfig_Info { TipoFecha = "Fecha de Timbrado" }, AgrupacionesList = new List<CLS_AgrupacionesInfo>() };
            Assert.True(io.IsValid(xml, "Texto"));
            var c33 = LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.cfdv3_3.Comprobante.Deserialize(xml);
            var m = io.GetXMLInfo3_3(new CLS_QuanoliagMaestra_Info { XML = xml }, c33, new CLS_BitacoraInfo());
            comprobante = CLS_IoXML_BAL.CreategComprobanteObject3_3(LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_IoXMLBAL.CreategComprobanteObject(null, m), c33, xml, "Texto");
            return m;
        }

        [Fact]
        public void Cfdi33IsReadIntoTheMasterRecordItsTaxesAndItsVoucher()
        {
            Assert.Equal("3.3", new CLS_gMaestraSAT_BAL().GetVersionComprobante(Cfdi33));
            CLS_gComprobanteInfo c;
            var m = Read33(Cfdi33, out c);
            Assert.Equal(new object[] { Uuid33, "Clientes", "ingreso", "Junio", 2021, "A", "1001", 1000d, 160d, 1160d, new DateTime(2021, 6, 15, 10, 31, 12) },
                new object[] { m.uuid, m.Origen, m.TipoComprobante, m.Mes, m.Año, m.Serie, m.Folio, m.Subtotal, m.Iva, m.Total, m.FechaTimbrado });
            var iva = Assert.Single(CLS_IoXML_BAL.ImpuestosTrasladados);
            Assert.Equal("IVA:Tasa:0.16:160", iva.impuesto + ":" + iva.tipoFactor + ":" + Math.Round(iva.tasa, 2) + ":" + iva.importe);
            Assert.Empty(CLS_IoXML_BAL.ImpuestosRetenidos);
            Assert.Equal(new object[] { Uuid33, Kemper, Xodar, "G03", 160d, null }, new object[] { c.UUID, c.EmisorRFC, c.ReceptorRFC, c.ReceptorUsoCFDI, c.Iva, c.CfdiRelacionadoUUID });
        }

        [Fact]
        public void Cfdi33OriginFollowsTheCompanyAndRelatedUuidsAreJoined()
        {
            CLS_gComprobanteInfo c;
            string r1 = Guid.NewGuid().ToString().ToUpper(), r2 = Guid.NewGuid().ToString().ToUpper();
            string recibido = Cfdi33.Replace(Kemper, "AAA010101AAA").Replace(Xodar, Kemper)
                .Replace("<cfdi:Emisor", "<cfdi:CfdiRelacionados TipoRelacion=\"04\"><cfdi:CfdiRelacionado UUID=\"" + r1 + "\"/><cfdi:CfdiRelacionado UUID=\"" + r2 + "\"/></cfdi:CfdiRelacionados><cfdi:Emisor");
            Assert.Equal("Proveedores", Read33(recibido, out c).Origen);
            Assert.Equal("04|" + r1 + "," + r2, c.CfdiRelacionadoTipoRelacion + "|" + c.CfdiRelacionadoUUID);
            var ajeno = Assert.Throws<Exception>(() => Read33(Cfdi33.Replace(Kemper, "AAA010101AAA"), out c));
            Assert.Contains("ni para esta empresa", ajeno.Message);
            Assert.Equal("Este documento no es valido.", Assert.Throws<Exception>(() => new CLS_IoXML_BAL().IsValid("<a><b/></a>", "Texto")).Message);
        }

        [Fact]
        public void VeldeTixMonthQueryKeepsTheOriginsAndJoinsTheCurrencyOperation()
        {
            int cli = MaestraSAT("Enero", "Clientes", "A"), pro = MaestraSAT("Enero", "Proveedores", "P"), can = MaestraSAT("Enero", "Clientes", "A", cancelado: true);
            MaestraSAT("Febrero", "Clientes", "A"); MaestraSAT("Enero", "Recibos de Nómina", "N");
            Sql("INSERT INTO Divisas (NUM_DOC, idgmaestrasat, tipodeoperacion) VALUES (" + (++m_Doc) + ", " + pro + ", 'Compra')");
            var l = new CLS_QuanoliagMaestra_BAL().GetEntityObjectsbyMesAño2("Enero", 2021, false, new CLS_QuanoliagMaestra_Info.FieldNames(), "'Clientes','Proveedores'");
            Assert.Equal(new[] { cli, pro, can }, l.Select(x => x.ID).OrderBy(x => x));
            Assert.Equal("Compra", l.Single(x => x.ID == pro).TipoOperacion_Divisas);
            Assert.True(l.Single(x => x.ID == can).Cancelado);
            Assert.Equal("i", l[0].TipoComprobante);
            Assert.Null(l[0].XML);
        }

        [Fact]
        public void VeldeTixSeriesRestrictionLimitsTheUsersClientsButNotSuppliers()
        {
            int a = MaestraSAT("Marzo", "Clientes", "A"), b = MaestraSAT("Marzo", "Clientes", "B"), p1 = MaestraSAT("Marzo", "Proveedores", "X", 1), p2 = MaestraSAT("Marzo", "Proveedores", "X", 2);
            Sql("INSERT INTO Aud_UserSerie (NUM_DOC, AsignadoAUsuario, Serie) VALUES (1, '" + GLOBAL.gUsuario.Iniciales + "', 'A')");
            Sql("INSERT INTO Aud_UserSucursal (NUM_DOC, AsignadoAUsuario, Sucursal) VALUES (1, '" + GLOBAL.gUsuario.Iniciales + "', 1)");
            try
            {
                var ids = new CLS_QuanoliagMaestra_BAL().GetEntityObjectsbyMesAño2("Marzo", 2021, false, new CLS_QuanoliagMaestra_Info.FieldNames()).Select(x => x.ID).OrderBy(x => x);
                // With FolioSAT as the Folio column the branch filter is skipped (the DAL says so): both suppliers stay.
                Assert.Equal(new[] { a, p1, p2 }, ids);
                Sql("UPDATE dbCONF_BLOQ SET ESTATUS = 'B' WHERE DES_BLOQ = 'Aud_UserSerie'");
                Assert.Equal(4, new CLS_QuanoliagMaestra_BAL().GetEntityObjectsbyMesAño2("Marzo", 2021, false, new CLS_QuanoliagMaestra_Info.FieldNames()).Count);
            }
            finally { Sql("DELETE FROM Aud_UserSerie; DELETE FROM Aud_UserSucursal; UPDATE dbCONF_BLOQ SET ESTATUS = 'A' WHERE DES_BLOQ = 'Aud_UserSerie'"); }
        }

        [Fact]
        public void SpecialMasterReadsByMonthOriginAndUuid()
        {
            string u = Guid.NewGuid().ToString();
            int cli = Maestra("Abril", "Clientes", uuid: u), pro = Maestra("Abril", "Proveedores", true);
            Maestra("Abril", "Recibos de Nómina", version: "3.2"); Maestra("Mayo", "Clientes");
            var bal = new CLS_gMaestraEspecialBAL();
            Assert.Equal(3, bal.GetEntityObjectsbyMesAño("Abril", 2021, false).Count);
            var l = bal.GetEntityObjectsbyMesAño("Abril", 2021, true, "'Clientes','Proveedores'");
            Assert.Equal(new[] { cli, pro }, l.Select(x => x.ID));
            Assert.Equal(u, l[0].uuid);
            Assert.Contains(u, l[0].XML);
            Assert.Equal(new[] { pro }, bal.GetCancelledEntityObjectsbyMesAño("Abril", 2021, false, new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gMaestraEspecialInfo.FieldNames()).Select(x => x.ID));
            Assert.Contains(u, bal.GetXML(u));
            Assert.Equal("", bal.GetXML(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void SpecialMasterTaxesOfTheMonthAndVersion33Filter()
        {
            int v33 = Maestra("Junio", "Clientes"), v32 = Maestra("Junio", "Clientes", version: "3.2");
            Sql(string.Format("INSERT INTO Aud_ImpuestosTraslados (NUM_DOC, IdComprobante, impuesto, tasa, importe) VALUES ({0}, {1}, '002', 0.16, 16), ({2}, {3}, '002', 0.16, 32)", ++m_Doc, v33, ++m_Doc, v32));
            Sql(string.Format("INSERT INTO Aud_ImpuestosRetenciones (NUM_DOC, IdComprobante, impuesto, importe) VALUES ({0}, {1}, '001', 10)", ++m_Doc, v33));
            var bal = new CLS_gMaestraEspecialBAL();
            Assert.Equal(3, bal.GetImpuestosbyMesAño("Junio", 2021).Rows.Count);
            var t = bal.GetImpuestosbyMesAño3_3("Junio", 2021);
            Assert.Equal(new[] { "Traslado:16", "Retencion:10" }, t.Rows.Cast<DataRow>().Select(r => r["Tipo"] + ":" + Convert.ToDouble(r["Importe"])).OrderByDescending(x => x));
        }

        [Fact]
        public void RelatedUuidsAreSplitOncePerVoucherInTheDateRange()
        {
            string u = Guid.NewGuid().ToString(), r1 = Guid.NewGuid().ToString(), r2 = Guid.NewGuid().ToString(), fuera = Guid.NewGuid().ToString();
            Sql(string.Format("INSERT INTO gComprobanteSATENC (NUM_DOC, IdgMaestraSAT, UUIDSAT, TipoRelacionSAT, CfdiRelacionadoUUIDSAT, FechaTimbradoSAT) VALUES " +
                "({0}, 77, '{1}', '01', '{2},{3}', '2022-01-31 18:00'), ({4}, 78, '{5}', '04', '{2},{3}', '2022-02-01')", ++m_Doc, u, r1, r2, ++m_Doc, fuera));
            var bal = new CLS_gCFDIRelacionadoSATBAL();
            bal.ProcesarUUIDRelacionados(new DateTime(2022, 1, 1), new DateTime(2022, 1, 31));
            bal.ProcesarUUIDRelacionados(new DateTime(2022, 1, 1), new DateTime(2022, 1, 31));
            var tipo = Sql("SELECT NUM_DOC, Tipo, IdOperacion FROM TipoRelacionCFDISAT WHERE UUIDMaestra = '" + u + "'");
            Assert.Equal("01:77", tipo.Rows.Cast<DataRow>().Select(x => x["Tipo"] + ":" + x["IdOperacion"]).Single());
            var rel = Sql("SELECT IdTipo, UUIDRelacionado FROM UUIDRelacionadoCFDISAT WHERE UUIDMaestra = '" + u + "' ORDER BY NUM_DOC");
            Assert.Equal(new[] { r1, r2 }, rel.Rows.Cast<DataRow>().Select(x => x["UUIDRelacionado"].ToString()));
            Assert.All(rel.Rows.Cast<DataRow>(), x => Assert.Equal(tipo.Rows[0]["NUM_DOC"], x["IdTipo"]));
            Assert.Equal(r1, Sql("SELECT CfdiRelacionadoUUIDSAT FROM gComprobanteSATENC WHERE UUIDSAT = '" + u + "'").Rows[0][0]);
            Assert.Equal(r1 + "," + r2, Sql("SELECT CfdiRelacionadoUUIDSAT FROM gComprobanteSATENC WHERE UUIDSAT = '" + fuera + "'").Rows[0][0]);
            Assert.Equal(0, Sql("SELECT * FROM UUIDRelacionadoCFDISAT WHERE UUIDMaestra = '" + fuera + "'").Rows.Count);
        }
    }
}
