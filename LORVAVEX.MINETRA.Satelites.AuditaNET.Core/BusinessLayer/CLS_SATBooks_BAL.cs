using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>Groups of the CFDI downloaded from the SAT: the Guardata groups over the SAT book.</summary>
    public class CLS_GruposComprobantesSAT_BAL : CLS_GruposComprobantesBAL
    {
        public CLS_GruposComprobantesSAT_BAL() { GruposDAL = new CLS_GruposComprobantesSAT_DAL(); }
    }

    /// <summary>Group names of the CFDI downloaded from the SAT (book gGruposNombreSAT).</summary>
    public class CLS_GruposNombresSAT_BAL : CLS_GruposNombresBAL
    {
        public CLS_GruposNombresSAT_BAL() { GruposNombresDAL = new CLS_GruposNombresSAT_DAL(); }
    }

    /// <summary>Comprobante data of the CFDI downloaded from the SAT (CLS_gComprobanteSAT_DAL).</summary>
    public class CLS_gComproanteSAT_BAL : CLS_gComprobanteBAL
    {
        public CLS_gComproanteSAT_BAL() { gComprobanteDAL = new CLS_gComprobanteSAT_DAL(); }
    }

    /// <summary>Payroll receipts of the CFDI downloaded from the SAT.</summary>
    public class CLS_ReciboSAT_BAL : CLS_ReciboBAL
    {
    }
}
