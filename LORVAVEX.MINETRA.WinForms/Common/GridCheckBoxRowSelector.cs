using System.Collections;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    /// <summary>
    /// Adds a check-box column to a grid view; a click on it checks or unchecks the row. Keeps the
    /// checked rows (the data source items) in the order they were checked.
    /// </summary>
    public class GridCheckBoxRowSelector
    {
        const string CheckFieldName = "CheckMarkSelection";
        readonly GridView m_View;
        readonly ArrayList m_Selection = new ArrayList();

        public GridCheckBoxRowSelector(GridView view)
        {
            m_View = view;
            GridColumn column = view.Columns.AddField(CheckFieldName);
            column.Caption = " ";
            column.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
            column.ColumnEdit = new RepositoryItemCheckEdit();
            column.OptionsColumn.AllowEdit = false;
            column.VisibleIndex = 0;
            column.Width = 30;
            view.CustomUnboundColumnData += View_CustomUnboundColumnData;
            // A view that makes its columns from the data still gets them though this column exists.
            bool populate = view.Columns.Count == 1 && view.OptionsBehavior.AutoPopulateColumns;
            view.FocusedRowChanged += (s, e) => { if (populate && view.Columns.Count == 1) { populate = false; view.PopulateColumns(); view.RefreshData(); } };
            DataGridView cells = view.GridControl?.Controls.OfType<DataGridView>().FirstOrDefault();
            if (cells != null)
                cells.CellClick += (s, e) =>
                {
                    if (e.RowIndex < 0 || e.ColumnIndex < 0 || cells.Columns[e.ColumnIndex].Name != CheckFieldName) return;
                    object row = view.GetRow(e.RowIndex);
                    if (!m_Selection.Contains(row)) m_Selection.Add(row); else m_Selection.Remove(row);
                    cells.InvalidateRow(e.RowIndex);
                };
        }

        public int SelectedCount => m_Selection.Count;

        public object GetSelectedRow(int index) => m_Selection[index];

        /// <summary>True when every row of the grid's data source is checked.</summary>
        public bool IsSelectedAll
        {
            get
            {
                IList rows = m_View.DataSource == null ? null : ListBindingHelper.GetList(m_View.DataSource) as IList;
                return rows != null && rows.Count > 0 && m_Selection.Count >= rows.Count;
            }
        }

        public void ClearSelection()
        {
            m_Selection.Clear();
            m_View.GridControl?.RefreshDataSource();
        }

        void View_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.Column.FieldName == CheckFieldName && e.IsGetData) e.Value = m_Selection.Contains(e.Row);
        }
    }
}
