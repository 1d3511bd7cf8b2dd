using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the names of the receipt groups.</summary>
    public class CLS_GruposNombresBAL
    {
        public CLS_GruposNombresDAL GruposNombresDAL { get; set; } = new CLS_GruposNombresDAL();
    }
}
