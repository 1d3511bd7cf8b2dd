using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using CFDLib.Entities.Complementos.Nomina12;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Payroll receipts: the Nómina 1.2 complement (nomina12:Nomina) read into the CFDLib entities.</summary>
    public class CLS_ReciboBAL
    {
        /// <summary>The first payroll complement among the CFDI complements (null when there is none).</summary>
        public NominaEntity CreateReceptorNominaObject(IEnumerable<XmlElement> Complementos)
        {
            return Nominas(Complementos).FirstOrDefault();
        }

        /// <summary>Every payroll complement of the CFDI; the DataSet of the XML is not needed, the entities are read from the XML nodes.</summary>
        public List<NominaEntity> CreateNomina12Object3_3_List(DataSet Ds, EntityObjects.cfdv3_3.Comprobante Comprobante)
        {
            return Nominas(Comprobante?.Complemento?.Any).ToList();
        }

        public List<NominaEntity> CreateNomina12Object3_3_List(DataSet Ds, EntityObjects.cfdv3_2.Comprobante Comprobante)
        {
            return Nominas(Comprobante?.Complemento?.Any).ToList();
        }

        private static IEnumerable<NominaEntity> Nominas(IEnumerable<XmlElement> Complementos)
        {
            if (Complementos == null) yield break;
            foreach (XmlElement e in Complementos)
                if (e.LocalName == "Nomina" && e.GetAttribute("Version") == "1.2") yield return (NominaEntity)Fill(new NominaEntity(), e);
        }

        /// <summary>Attributes go to the properties of the same name; child elements to a property of that name (an entity, or a list
        /// of which the element is an item or, without attributes, the wrapper) or to a list whose name starts with it.</summary>
        private static object Fill(object target, XmlElement e)
        {
            Type t = target.GetType();
            foreach (XmlAttribute a in e.Attributes)
            {
                PropertyInfo p = t.GetProperty(a.LocalName);
                if (p != null && p.CanWrite) p.SetValue(target, Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture));
            }
            foreach (XmlElement c in e.ChildNodes.OfType<XmlElement>())
            {
                PropertyInfo p = t.GetProperty(c.LocalName) ?? t.GetProperties().FirstOrDefault(x => x.Name.StartsWith(c.LocalName) && typeof(IList).IsAssignableFrom(x.PropertyType));
                if (p == null) continue;
                if (!typeof(IList).IsAssignableFrom(p.PropertyType)) { p.SetValue(target, Fill(Activator.CreateInstance(p.PropertyType), c)); continue; }
                IList list = (IList)p.GetValue(target) ?? (IList)Activator.CreateInstance(p.PropertyType);
                Type item = p.PropertyType.GetGenericArguments()[0];
                foreach (XmlElement i in c.Attributes.Count > 0 || p.Name != c.LocalName ? new[] { c } : c.ChildNodes.OfType<XmlElement>().ToArray())
                    list.Add(Fill(Activator.CreateInstance(item), i));
                p.SetValue(target, list);
            }
            return target;
        }
    }
}
