using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    /// <summary>Check-mark row selection over a grid view (the group screens' name for it).</summary>
    public class GridCheckMarksSelection : GridCheckBoxRowSelector
    {
        public GridCheckMarksSelection(GridView view) : base(view) { }
    }
}
