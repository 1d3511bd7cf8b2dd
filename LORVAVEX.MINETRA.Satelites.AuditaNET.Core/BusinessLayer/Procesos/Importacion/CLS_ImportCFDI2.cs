using System;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Procesos.Importacion
{
    /// <summary>Batch import (ANRI) of the CFDI XML files of a folder, or of one file, into the SAT books.</summary>
    public class CLS_ImportCFDI2
    {
        /// <summary>Id of the run given by the scheduler.</summary>
        public string Id { get; private set; }

        public CLS_ImportCFDI2(string Id) { this.Id = Id; }

        /// <summary>Imports with the request's options (catalogs, overwrite, keep files); an import error is thrown with its text.</summary>
        public void Start(CLS_SolicitudInfo solicitud, string path)
        {
            string result = new CLS_ImportarCFDISATv2(GLOBAL.CONFIG.SystemConnectionString).StartImport(solicitud, path);
            if (!string.IsNullOrEmpty(result)) throw new Exception(result);
        }
    }
}
