using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using VeldeTix.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Reading of CFDI XML files into the gMaestra and gComprobante entities.</summary>
    public class CLS_IoXMLBAL
    {
        /// <summary>Counter that keeps repeated third-party table names apart while a DataSet reads a CFDI.</summary>
        public static int cont;

        public string ConnectionString { get; set; } = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
        /// <summary>True when the files come from the web import, which has no logged user.</summary>
        public bool IsWebImporting { get; set; }

        /// <summary>DataSet.Tables.CollectionChanging handler: a repeated "terceros" table gets the running counter appended to its name.</summary>
        public static void Tables_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            DataTable table = e.Element as DataTable;
            if (e.Action == CollectionChangeAction.Add && table != null && table.Prefix == "terceros")
                table.TableName = table.TableName + (cont++).ToString();
        }

        public string ReadTextFile(string FileName) { return File.ReadAllText(FileName); }

        public XmlNode GetAddendaNode(string XmlContent) { return new CLS_AddendaBAL().GetAddendaNode(XmlContent); }

        public void RemoveAddendaNode(CLS_ComprobanteInfo Comprobante) { new CLS_AddendaBAL().RemoveAddendaNode(Comprobante); }

        /// <summary>Leaves only the TimbreFiscalDigital inside cfdi:Complemento, so the DataSet reading of the CFDI sees no complement tables.</summary>
        public void RemoveComplementosNode(ref CLS_ComprobanteInfo Comprobante)
        {
            if (string.IsNullOrEmpty(Comprobante?.CFDXML)) return;
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Comprobante.CFDXML);
            XmlNode complemento = CLS_AddendaBAL.Find(doc.DocumentElement, "Complemento");
            if (complemento == null) return;
            for (int i = complemento.ChildNodes.Count - 1; i >= 0; i--)
            {
                XmlNode n = complemento.ChildNodes[i];
                if (n.NodeType == XmlNodeType.Element && n.LocalName != "TimbreFiscalDigital") complemento.RemoveChild(n);
            }
            Comprobante.CFDXML = doc.OuterXml;
        }

        /// <summary>Spanish name of the month, as the Mes column of gMaestra holds it.</summary>
        public string GetMonthName(DateTime Fecha) { return Meses[Fecha.Month - 1]; }

        private static readonly string[] Meses = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

        /// <summary>Reads the lodging tax (ISH) of the implocal:ImpuestosLocales complement into the master record.</summary>
        public void SetImpuestoISH(ref CLS_gMaestraInfo gMaestraInfo, EntityObjects.cfdv3_2.Comprobante Comprobante)
        {
            if (Comprobante?.Complemento?.Any == null) return;
            foreach (XmlElement complemento in Comprobante.Complemento.Any)
            {
                if (complemento.LocalName != "ImpuestosLocales") continue;
                foreach (XmlNode n in complemento.ChildNodes)
                {
                    XmlElement traslado = n as XmlElement;
                    if (traslado == null || traslado.LocalName != "TrasladosLocales" || traslado.GetAttribute("ImpLocTrasladado").Trim().ToUpper() != "ISH") continue;
                    gMaestraInfo.ISHPorcentaje += Convert.ToDouble(traslado.GetAttribute("TasadeTraslado"), CultureInfo.InvariantCulture);
                    gMaestraInfo.ISHImporte += Convert.ToDouble(traslado.GetAttribute("Importe"), CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>"Clientes" when the company issued the CFDI, "Proveedores" when it received it, "Recibos de Nómina" for either with a payroll complement.</summary>
        protected string GetComprobanteOrigen(EntityObjects.cfdv3_2.Comprobante Comprobante)
        {
            return GetOrigen(Comprobante.Emisor?.rfc, Comprobante.Receptor?.rfc, Comprobante.Complemento?.Any);
        }

        protected string GetComprobanteOrigen3_3(EntityObjects.cfdv3_3.Comprobante Comprobante)
        {
            return GetOrigen(Comprobante.Emisor?.Rfc, Comprobante.Receptor?.Rfc, Comprobante.Complemento?.Any);
        }

        private string GetOrigen(string RFCEmisor, string RFCReceptor, IEnumerable<XmlElement> Complementos)
        {
            var compania = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL { ConnectionString = ConnectionString }.GetCompaniaInfo();
            string rfc = (compania?.Rfc ?? string.Empty).Trim();
            bool emitido = rfc.Length > 0 && rfc == (RFCEmisor ?? string.Empty).Trim(), recibido = rfc.Length > 0 && rfc == (RFCReceptor ?? string.Empty).Trim();
            if ((emitido || recibido) && Complementos != null && Complementos.Any(x => x.LocalName == "Nomina")) return "Recibos de Nómina";
            if (emitido) return "Clientes";
            if (recibido) return "Proveedores";
            throw new Exception("Este comprobante no fue emitido por, ni para esta empresa");
        }

        /// <summary>The gComprobante header of a master record: its identification from the record, the rest is read later from the XML.</summary>
        public static CLS_gComprobanteInfo CreategComprobanteObject(CLS_gComprobanteInfo gComprobanteInfo, CLS_gMaestraInfo gMaestraInfo)
        {
            CLS_gComprobanteInfo info = gComprobanteInfo ?? new CLS_gComprobanteInfo();
            info.IdgMaestra = gMaestraInfo.ID;
            info.UUID = gMaestraInfo.uuid;
            info.Serie = gMaestraInfo.Serie;
            info.Folio = gMaestraInfo.Folio;
            info.EmisorRFC = gMaestraInfo.RFCEmisor;
            info.EmisorRazonSocial = gMaestraInfo.RazonSocialEmisor;
            info.ReceptorRFC = gMaestraInfo.RFCReceptor;
            info.ReceptorRazonSocial = gMaestraInfo.RazonSocialReceptor;
            info.Subtotal = gMaestraInfo.Subtotal;
            info.Total = gMaestraInfo.Total;
            info.Iva = gMaestraInfo.Iva;
            info.Descuento = gMaestraInfo.Descuento;
            return info;
        }
    }
}
