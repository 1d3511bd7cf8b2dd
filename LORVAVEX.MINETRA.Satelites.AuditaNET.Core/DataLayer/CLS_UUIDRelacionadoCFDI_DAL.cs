/*
 * Binds the shared base DAL for related CFDI UUIDs to this module's "UUIDRelacionadoCFDISAT" book
 * and its local field-name map.
 */
using System.Data.SqlClient;

using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Clase que representa el acceso al libro UUIDRelacionadoCFDISAT
    /// </summary>
    internal class CLS_UUIDRelacionadoCFDI_DAL : Guardata.Core.DataLayer.CLS_UUIDRelacionadoCFDI_DAL
    {
        public override string BookName => "UUIDRelacionadoCFDISAT";

        private EntityObjects.CLS_UUIDRelacionadoCFDI_Info _FieldNames = new EntityObjects.CLS_UUIDRelacionadoCFDI_Info();
        public override Guardata.Core.EntityObjects.CLS_UUIDRelacionadoCFDI_Info.FieldNames FieldName => _FieldNames;

        /// <summary>
        /// The connection string defaults to empty and is passed unchanged to the base constructor,
        /// so what an empty value means is decided there.
        /// </summary>
        public CLS_UUIDRelacionadoCFDI_DAL(string ConnectionString = "") : base(ConnectionString)
        {
        }
    }
}
