using System.Xml;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>The cfdi:Addenda node of a CFDI: free content outside the SAT schema.</summary>
    public class CLS_AddendaBAL
    {
        /// <summary>The Addenda element of the document, null when it has none.</summary>
        public XmlNode GetAddendaNode(string XmlContent)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(XmlContent);
            return Find(doc.DocumentElement, "Addenda");
        }

        /// <summary>Removes the Addenda element from CFDXML, so only schema content is read.</summary>
        public void RemoveAddendaNode(CLS_ComprobanteInfo Comprobante)
        {
            if (string.IsNullOrEmpty(Comprobante?.CFDXML)) return;
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Comprobante.CFDXML);
            XmlNode addenda = Find(doc.DocumentElement, "Addenda");
            if (addenda == null) return;
            addenda.ParentNode.RemoveChild(addenda);
            Comprobante.CFDXML = doc.OuterXml;
        }

        internal static XmlNode Find(XmlNode parent, string localName)
        {
            if (parent == null) return null;
            foreach (XmlNode n in parent.ChildNodes)
                if (n.NodeType == XmlNodeType.Element && n.LocalName == localName) return n;
            return null;
        }
    }
}
