using System;
using System.Data;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.WinForms
{
    /// <summary>
    /// Shows the progress table of a running check; every change of the table is painted at once,
    /// since the check runs on the same thread.
    /// </summary>
    public class xFrmProgress : Form
    {
        readonly DataTable m_Table;
        readonly DataGridView m_Grid;

        public xFrmProgress(DataTable ProgressTable)
        {
            m_Table = ProgressTable;
            Text = "Progreso";
            Width = 640; Height = 400;
            StartPosition = FormStartPosition.CenterScreen;
            m_Grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, DataSource = ProgressTable };
            Controls.Add(m_Grid);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Subscribed after the grid's own binding, so the grid already holds the change.
            if (m_Table != null) m_Table.DefaultView.ListChanged += (s, a) => ShowChange();
        }

        void ShowChange()
        {
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke((MethodInvoker)ShowChange); return; }
            if (m_Grid.RowCount > 0) m_Grid.FirstDisplayedScrollingRowIndex = m_Grid.RowCount - 1;
            m_Grid.Refresh();
        }
    }
}
