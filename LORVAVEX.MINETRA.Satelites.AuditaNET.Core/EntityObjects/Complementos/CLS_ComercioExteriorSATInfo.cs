using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.Complementos;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior
{
    /// <summary>The foreign trade complement of a SAT CFDI; the data are those of the Guardata classes, stored in the SAT books.</summary>
    public class CLS_ComercioExteriorSATInfo : CLS_ComercioExterior { }
    public class CLS_EmisorSATInfo : CLS_Emisor { }
    public class CLS_ReceptorSATInfo : CLS_Receptor { }
    public class CLS_DestinatarioSATInfo : CLS_Destinatario { }
    public class CLS_PropietarioSATInfo : CLS_Propietario { }
    public class CLS_MercanciaSATInfo : CLS_Mercancia { }
    public class CLS_DescipcionEspecificaSATInfo : CLS_DescripcionEspecifica { }
}
