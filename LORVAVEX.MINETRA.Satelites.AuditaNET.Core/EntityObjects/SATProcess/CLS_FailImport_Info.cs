/*
 * Records one failed import: the document UUID, when the import ran, the XML file path and
 * content, and the error message. Column names come from the nested constants, with Id read from
 * NUM_DOC.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATProcess
{
    public class CLS_FailImport_Info
    {
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Uuid = "UUID";
            public const string DateImport = "DateImport";
            public const string XmlPath = "XmlPath";
            public const string XmlContent = "XmlContent";
            public const string ErrorMessage = "ErrorMessage";
        }

        public int Id { get; set; }
        public string Uuid { get; set; }
        public DateTime DateImport { get; set; }
        public string XmlPath { get; set; }
        public string XmlContent { get; set; }
        public string ErrorMessage { get; set; }
    }
}
