/*
 * Maps the third-party-account fields to their column names by overriding the base FieldNames, so
 * code holding a base reference gets these names. Id reads NUM_DOC and MaestraId reads
 * gMaestraSATID; the other four return their own property names.
 */
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    public class CLS_ACuentaTercerosFieldNames : CLS_ACuentaTercerosInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string MaestraId { get { return "gMaestraSATID"; } }
        public override string RfcACuentaTerceros { get { return "RfcACuentaTerceros"; } }
        public override string NombreACuentaTerceros { get { return "NombreACuentaTerceros"; } }
        public override string RegimenFiscalACuentaTerceros { get { return "RegimenFiscalACuentaTerceros"; } }
        public override string DomicilioFiscalACuentaTerceros { get { return "DomicilioFiscalACuentaTerceros"; } }

        /// <summary>
        /// Repeats the same names as constants for places that need compile-time values. Keep both
        /// lists equal when a column changes.
        /// </summary>
        public class DataBaseFieldNames
        {
            public const string Id = "NUM_DOC";
            public const string MaestraId = "gMaestraSATID";
            public const string RfcACuentaTerceros = "RfcACuentaTerceros";
            public const string NombreACuentaTerceros = "NombreACuentaTerceros";
            public const string RegimenFiscalACuentaTerceros = "RegimenFiscalACuentaTerceros";
            public const string DomicilioFiscalACuentaTerceros = "DomicilioFiscalACuentaTerceros";
        }
    }
}
