/*
 * Plain settings classes for XmlSerializer: five string properties describing an external table
 * connection, and an empty field-binding type, both declared as anonymous XML types.
 */
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>Connection to an external table; the file keeps every value encrypted.</summary>
    [XmlType(AnonymousType = true)]
    public class CLS_ExternalTable_InfoServerConfig
    {
        public string Server { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DataBaseName { get; set; }
        public string TableName { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class CLS_ExternalTable_InfoBindingFieldsField { }
}
