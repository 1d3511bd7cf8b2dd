using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace AuditaNET.Controls
{
    /// <summary>
    /// Monthly summary by grouping (one row per grouping of the month). Selecting rows fills
    /// AgrupacionIdList from their AgrupacionId column and raises FocuserRowChanged.
    /// </summary>
    public class CTRL_GeneralAgrupacion : UserControl
    {
        public DataGridView pivot;
        public int m_anio;
        public string m_Mes;
        public bool IsCancelledVisible;
        public List<int> AgrupacionIdList = new List<int>();
        public event EventHandler FocuserRowChanged;
        bool m_Loading;

        public CTRL_GeneralAgrupacion()
        {
            pivot = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            // A click first clears the old selection: the screen is told of a selection only once it holds a row.
            pivot.SelectionChanged += (s, e) => { if (!m_Loading && pivot.SelectedRows.Count > 0) FocusedCellChanged(); };
            Controls.Add(pivot);
        }

        public void LoadPivotGridData(DataTable Data)
        {
            m_Loading = true;
            try { pivot.DataSource = Data; pivot.Enabled = true; }
            finally { m_Loading = false; }
        }

        /// <summary>Takes the groupings of the selected rows and tells the screen.</summary>
        public void FocusedCellChanged()
        {
            AgrupacionIdList = pivot.SelectedRows.Cast<DataGridViewRow>()
                .Select(r => (r.DataBoundItem as DataRowView)?.Row)
                .Where(r => r != null && r.Table.Columns.Contains("AgrupacionId") && r["AgrupacionId"] != DBNull.Value)
                .Select(r => Convert.ToInt32(r["AgrupacionId"])).Distinct().ToList();
            FocuserRowChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
