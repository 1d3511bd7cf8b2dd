using System.Collections;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.PROCNASA.Classes
{
    /// <summary>A user of the program, kept in dbo.Usuarios of the system database (Sql/00_Usuarios.sql of the program).</summary>
    public class CLS_USUARIO
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Nombre { get; set; }
        public string Iniciales { get; set; }

        public static bool ExistUsuario_(string login, string password) =>
            SqlHelper.ExecuteDatatable("SELECT Id FROM dbo.Usuarios WHERE Login = @Login AND Password = @Password",
                new Hashtable { { "@Login", login }, { "@Password", password } }, GLOBAL.CONFIG.SystemConnectionString, -1).Rows.Count > 0;

        /// <summary>The user with that login, or null.</summary>
        public static CLS_USUARIO GetUsuaurioByLogin_(string login)
        {
            DataTable dt = SqlHelper.ExecuteDatatable("SELECT Id, Login, Password, Nombre, Iniciales FROM dbo.Usuarios WHERE Login = @Login",
                new Hashtable { { "@Login", login } }, GLOBAL.CONFIG.SystemConnectionString, -1);
            if (dt.Rows.Count == 0) return null;
            DataRow r = dt.Rows[0];
            return new CLS_USUARIO { Id = (int)r["Id"], Login = r["Login"].ToString(), Password = r["Password"].ToString(), Nombre = r["Nombre"].ToString(), Iniciales = r["Iniciales"].ToString() };
        }
    }

    /// <summary>The user's permissions over a satellite, one flag per position (the satellite's BAL fills them).</summary>
    public class CLS_PERMISOS : List<bool> { }
}
