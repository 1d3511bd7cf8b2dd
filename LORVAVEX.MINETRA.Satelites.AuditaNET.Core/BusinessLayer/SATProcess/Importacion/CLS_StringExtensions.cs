namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public static class CLS_StringExtensions
    {
        /// <summary>The text cut to at most length characters, as the status columns of the import take it.</summary>
        public static string StringLimit(this string value, int length) { return LORVAVEX.PROCNASA.Funciones.StringLimit(value, length, string.Empty); }
    }
}
