/*
 * Exposes the shared core product-tax entity under this namespace and adds no members.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
   public class CLS_ImpuestoProductoInfo : LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_ImpuestoProducto_Info
	{
	}
}
