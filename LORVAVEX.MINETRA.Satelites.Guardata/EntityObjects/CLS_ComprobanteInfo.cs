using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>The raw XML text of a CFDI being read.</summary>
    public class CLS_ComprobanteInfo
    {
        public string CFDXML { get; set; }
    }
}
