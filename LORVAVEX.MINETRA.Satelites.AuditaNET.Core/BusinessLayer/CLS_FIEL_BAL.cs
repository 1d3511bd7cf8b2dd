using System.IO;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>The company's e.firma (FIEL) used to sign the requests to the SAT web services.</summary>
    public class CLS_FIEL_BAL
    {
        /// <summary>
        /// The PFX built from the .cer, .key and private key password of the latest FIEL saved
        /// (book Aud_FielTemporal); null when none is saved, its files are missing or the password is wrong.
        /// </summary>
        public CLS_FIEL_Info.PFX GetPfx()
        {
            var fiel = new CLS_FielTemporal_DAL().GetFIEL();
            if (fiel == null || !File.Exists(fiel.RutaCertificado) || !File.Exists(fiel.RutaKey)) return null;
            using (var info = new CLS_FIEL_Info { RFC = fiel.RFC, DataCer = File.ReadAllBytes(fiel.RutaCertificado), DataKey = File.ReadAllBytes(fiel.RutaKey), Password = fiel.ClavePrivada })
                return info.GetPfx();
        }
    }
}
