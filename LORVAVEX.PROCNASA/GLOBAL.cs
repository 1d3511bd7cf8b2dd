using System;
using System.Text;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Classes;

namespace LORVAVEX.PROCNASA
{
    /// <summary>Settings and user of the running program.</summary>
    public static class GLOBAL
    {
        /// <summary>Settings of the program; an unread (empty) one until Read() or a project fills it.</summary>
        public static CLS_Config99 CONFIG { get; set; } = new CLS_Config99();
        public static CLS_ConfigCorp CONFIG_CORP { get; set; }
        public static CLS_USUARIO gUsuario { get; set; }
        public static string SateliteProductName { get; set; }
        public static string SateliteProductVersion { get; set; }
    }

    public static class Funciones
    {
        /// <summary>Doubles single quotes so the text can stand inside a T-SQL literal; null gives "".</summary>
        public static string sqlEscape(string value) => (value ?? string.Empty).Replace("'", "''");

        /// <summary>Cuts value to at most length characters, ending with suffix when it was cut.</summary>
        public static string StringLimit(string value, int length, string suffix)
        {
            if (value == null || value.Length <= length) return value;
            suffix = suffix ?? string.Empty;
            return length <= suffix.Length ? value.Substring(0, length) : value.Substring(0, length - suffix.Length) + suffix;
        }

        public static bool IsBase64String(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Trim().Length % 4 != 0) return false;
            try { Convert.FromBase64String(value.Trim()); return true; } catch (FormatException) { return false; }
        }

        public static string Decodifica_(string value) => Encoding.UTF8.GetString(Convert.FromBase64String(value.Trim()));
    }
}
