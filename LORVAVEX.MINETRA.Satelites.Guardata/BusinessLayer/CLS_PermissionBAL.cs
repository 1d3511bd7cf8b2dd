using System.Collections;
using System.Data;
using LORVAVEX.PROCNASA.Classes;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>
    /// Permissions of the logged user over a satellite, one flag per position, kept in dbo.UsuariosPermisos
    /// (Login, Satelite, Posicion, Permitido). A user with no rows for the satellite has every permission.
    /// </summary>
    public class CLS_PermissionBAL
    {
        /// <summary>AuditaNET: 0 clients, 1 suppliers, 2 payroll.</summary>
        public CLS_PERMISOS GetUserPermissionsOverAuditaNet() { return GetPermissions("AUDITANET", 3); }

        /// <summary>Guardata: 0 cancel, 1 validate against the SAT, 2 clients, 3 suppliers, 4 payroll.</summary>
        public CLS_PERMISOS GetUserPermissionsOverGuardata() { return GetPermissions("GUARDATA", 5); }

        private static CLS_PERMISOS GetPermissions(string satelite, int count)
        {
            var permisos = new CLS_PERMISOS();
            for (int i = 0; i < count; i++) permisos.Add(true);
            string conn = LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString;
            if (LORVAVEX.PROCNASA.GLOBAL.gUsuario == null || !SqlHelper.TableExists("UsuariosPermisos", conn)) return permisos;
            DataTable dt = SqlHelper.ExecuteDatatable("SELECT Posicion, Permitido FROM dbo.UsuariosPermisos WHERE Login = @Login AND Satelite = @Satelite",
                new Hashtable { { "@Login", LORVAVEX.PROCNASA.GLOBAL.gUsuario.Login }, { "@Satelite", satelite } }, conn, -1);
            foreach (DataRow r in dt.Rows)
            {
                int i = System.Convert.ToInt32(r["Posicion"]);
                if (i >= 0 && i < count) permisos[i] = System.Convert.ToBoolean(r["Permitido"]);
            }
            return permisos;
        }
    }
}
