using System.Collections;
using System.Globalization;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using QRCoder;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>
    /// QR codes of the printed CFDI (book eFact_QRCode: Aplicacion, IdDocumento, Cadena, QRCode), written for a report
    /// to render and deleted after it; the text is the SAT verification address of Anexo 20.
    /// </summary>
    public class CLS_QRCodeBAL
    {
        public const string m_BookName = "eFact_QRCode";
        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;

        /// <summary>The text the QR of a CFDI holds, in the form its version prescribes.</summary>
        public static string GetCadenaQR(double Total, string Version, string SelloCFD, string RFCEmisor, string RFCReceptor, string UUID)
        {
            if (Version == "3.2" || Version == "3.0")
                return string.Format(CultureInfo.InvariantCulture, "?re={0}&rr={1}&tt={2:0000000000.000000}&id={3}", RFCEmisor, RFCReceptor, Total, UUID);
            string sello = SelloCFD ?? string.Empty;
            return string.Format(CultureInfo.InvariantCulture, "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx?id={0}&re={1}&rr={2}&tt={3}&fe={4}",
                UUID, RFCEmisor, RFCReceptor, Total.ToString("0.######", CultureInfo.InvariantCulture), sello.Length > 8 ? sello.Substring(sello.Length - 8) : sello);
        }

        /// <summary>Builds the QR image (PNG, PixelsPerModule pixels per module) of the document and stores it for the application.</summary>
        public void BuildAndInsertQRCode(int Aplicacion, int IdDocumento, double Total, double TipoDeCambio, string Version, string SelloCFD,
            string RFCEmisor, string RFCReceptor, string UUID, int PixelsPerModule)
        {
            string table = Table();
            if (string.IsNullOrEmpty(table)) return;
            string cadena = GetCadenaQR(Total, Version, SelloCFD, RFCEmisor, RFCReceptor, UUID);
            byte[] png;
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(cadena, QRCodeGenerator.ECCLevel.M))
                png = new PngByteQRCode(data).GetGraphic(System.Math.Max(1, PixelsPerModule));
            DeleteQRCode(Aplicacion, IdDocumento);
            SqlHelper.ExecuteDatatable(string.Format("INSERT INTO [{0}] (Aplicacion, IdDocumento, Cadena, QRCode) VALUES (@Aplicacion, @IdDocumento, @Cadena, @QRCode)", table),
                new Hashtable { { "@Aplicacion", Aplicacion }, { "@IdDocumento", IdDocumento }, { "@Cadena", cadena }, { "@QRCode", png } }, ConnectionString, -1);
        }

        public void DeleteQRCode(int Aplicacion, int IdDocumento) { DeleteQRCode(Aplicacion, IdDocumento.ToString()); }

        /// <summary>Deletes the codes of the documents in a comma list of ids ("12,15,20").</summary>
        public void DeleteQRCode(int Aplicacion, string IdDocumentos)
        {
            string table = Table();
            var ids = (IdDocumentos ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out _)).ToList();
            if (string.IsNullOrEmpty(table) || ids.Count == 0) return;
            SqlHelper.ExecuteNonQuery(string.Format("DELETE FROM [{0}] WHERE Aplicacion = {1} AND IdDocumento IN ({2})", table, Aplicacion, string.Join(",", ids)), ConnectionString);
        }

        private string Table() { return new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(m_BookName); }
    }
}
