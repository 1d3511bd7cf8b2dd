using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public class CLS_GeneralConfig_BAL
    {
        public const string BookName = "gGeneralConfig";
        /// <summary>Empty means the book connection of the selected project.</summary>
        public string ConnectionString { get; set; }

        /// <summary>The settings row; with none saved yet, defaults with Id 0.</summary>
        public CLS_GeneralConfig_Info GetGeneralConfigInfo()
        {
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 * FROM {0} WHERE NUM_DOC > 0 ORDER BY NUM_DOC",
                string.IsNullOrEmpty(ConnectionString) ? null : ConnectionString);
            return dt.Rows.Count > 0 ? CLS_BookSql.FromRow<CLS_GeneralConfig_Info>(dt.Rows[0]) : new CLS_GeneralConfig_Info();
        }
    }
}
