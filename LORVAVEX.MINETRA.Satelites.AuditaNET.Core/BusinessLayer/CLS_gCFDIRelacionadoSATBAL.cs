using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Version of the related-CFDI book for identifiers from SAT, with its own book name and data
    /// layer.
    /// </summary>
    public class CLS_gCFDIRelacionadoSATBAL : CLS_gCFDIRelacionadoBAL
    {
        private CLS_gCFDIRelacionadoFieldsName fieldNames = new CLS_gCFDIRelacionadoFieldsName();

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public CLS_gCFDIRelacionadoSATBAL()
            : base()
        {
            // Replaces the base data layer with this project's instance.
            _gCFDIRelacionadoDAL = new CLS_gCFDIRelacionadoDAL();
        }

        /// <summary>
        /// Segundo Nombre del libro. Debe ser único.
        /// </summary>
        public override string BookName
        {
            // This name must stay unique among books because it identifies the book.
            get { return "gCFDIRelacionadoSAT"; }
        }

        /// <summary>
        /// Nombre de los campos dentro del libro, para efectos de acceso.
        /// </summary>
        public override CLS_gCFDIRelacionadoInfo.FieldNames FieldName
        {
            get
            {
                return this.fieldNames;
            }
        }

        /// <summary>
        /// Nombre del modulo.
        /// </summary>
        public override string Modulo
        {
            get { return LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramName; }
        }

        /// <summary>
        /// Procesa los UUID relacionados de los CFDI en el rango seleccionado
        /// </summary>
        /// <param name="FhaIni">Fecha de Inicio</param>
        /// <param name="FhaFin">Fecha de Final</param>
        /// <returns></returns>
        public int ProcesarUUIDRelacionados(DateTime FhaIni, DateTime FhaFin)
        {
            CLS_gCFDIRelacionadoSATDAL gRelSATDAL = new CLS_gCFDIRelacionadoSATDAL();
            return gRelSATDAL.ProcUUIDRelacionados(FhaIni, FhaFin);
        }
    }
}
