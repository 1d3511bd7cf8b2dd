using System.Data;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>Business access to the receipt groups.</summary>
    public class CLS_GruposComprobantesBAL
    {
        public CLS_GruposComprobantesDAL GruposDAL { get; set; } = new CLS_GruposComprobantesDAL();

        public virtual DataTable GetGruposInfoDt(string Mes, int Anio) { return GruposDAL.GetGruposInfoDt(Mes, Anio); }
        /// <summary>The groups of the satellite whose books this BAL reads.</summary>
        public virtual DataTable GetGruposInfoBySatellite(string Mes, int Anio, int Satelite) { return GruposDAL.GetGruposInfoDt(Mes, Anio); }
        public virtual int Delete(int gMaestraID, int idGrupo) { return GruposDAL.Delete(gMaestraID, idGrupo); }
    }
}
