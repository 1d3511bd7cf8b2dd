/*
 * Carries the third-party data of a CFDI concept (RFC, name, tax regime and fiscal address) with
 * the record it belongs to, and in FieldNames the column that stores each property.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>CFDI 4.0 concept billed on behalf of a third party.</summary>
    public class CLS_ACuentaTercerosInfo
    {
        public int Id { get; set; }
        public int MaestraId { get; set; }
        public string RfcACuentaTerceros { get; set; }
        public string NombreACuentaTerceros { get; set; }
        public string RegimenFiscalACuentaTerceros { get; set; }
        public string DomicilioFiscalACuentaTerceros { get; set; }
        /// <summary>
        /// Every name is virtual, so a subclass can map the same properties to other columns.
        /// </summary>
        public class FieldNames
        {
            /// <summary>
            /// The key is stored in NUM_DOC, the book's record number, not in a column called Id.
            /// </summary>
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string MaestraId { get { return "MaestraId"; } }
            public virtual string RfcACuentaTerceros { get { return "RfcACuentaTerceros"; } }
            public virtual string NombreACuentaTerceros { get { return "NombreACuentaTerceros"; } }
            public virtual string RegimenFiscalACuentaTerceros { get { return "RegimenFiscalACuentaTerceros"; } }
            public virtual string DomicilioFiscalACuentaTerceros { get { return "DomicilioFiscalACuentaTerceros"; } }
        }
    }
}
