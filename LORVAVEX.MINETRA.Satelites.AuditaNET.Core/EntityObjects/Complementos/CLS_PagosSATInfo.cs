using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos
{
    /// <summary>The payments complement of a SAT CFDI; the data are those of the Guardata classes, stored in the SAT books.</summary>
    public class CLS_PagoSATInfo : CLS_Pago { }
    public class CLS_DoctoRelacionadoSATInfo : CLS_DoctoRelacionado { }
    public class CLS_ImpuestosSATInfo : CLS_Impuestos { }
    public class CLS_RetencionSATInfo : CLS_Retencion { }
    public class CLS_TrasladoSATInfo : CLS_Traslado { }
}
