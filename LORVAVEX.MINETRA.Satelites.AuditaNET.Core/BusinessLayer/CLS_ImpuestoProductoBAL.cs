namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>Taxes per product of the SAT CFDI (book Aud_ImpuestoProducto); its work is done by DataLayer.CLS_ImpuestoProductoDAL.</summary>
    public class CLS_ImpuestoProductoBAL { }
}
