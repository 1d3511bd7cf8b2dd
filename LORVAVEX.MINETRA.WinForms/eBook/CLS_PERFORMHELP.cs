/*
 * Builds a SELECT over the help's non-empty fields (up to three), adds the filter when one is
 * given, and reads the rows through the system connection. It shows them in a modal grid dialog.
 * When the user confirms with Aceptar or a double-click on a row, the requested column of the
 * current row is written to the control: EditValue for a DevExpress TextEdit, Text for any other
 * WinForms control. Closing the dialog another way leaves the control unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.WinForms.eBook
{
    /// <summary>
    /// Runs a help (CLS_TabEstInfo: a table and its fields): lists the rows in a dialog and writes
    /// the chosen row's field into the control.
    /// </summary>
    public class CLS_PERFORMHELP
    {
        readonly object m_Control;
        readonly CLS_TabEstInfo m_Help;
        readonly string m_Filter;
        readonly int m_ReturnField;

        public CLS_PERFORMHELP(object Control, CLS_TabEstInfo Help) : this(Control, Help, false, "", 0) { }

        /// <summary>Filter: a condition on the help table ("" for all rows); ReturnField: 0 for Field1, 1 for Field2...</summary>
        public CLS_PERFORMHELP(object Control, CLS_TabEstInfo Help, bool MultiSelect, string Filter, int ReturnField)
        {
            m_Control = Control; m_Help = Help; m_Filter = Filter; m_ReturnField = ReturnField;
        }

        public void PerformHelp()
        {
            // Fields with an empty name are dropped, so result column i matches fields[i]. For
            // example, with Field1 "CODE", Field2 "" and Field3 "NAME", Header3 becomes the
            // caption of column 1.
            var fields = new[] { new { F = m_Help.Field1, H = m_Help.Header1 }, new { F = m_Help.Field2, H = m_Help.Header2 }, new { F = m_Help.Field3, H = m_Help.Header3 } }.Where(x => !string.IsNullOrEmpty(x.F)).ToList();
            // The filter follows WHERE exactly as given, and a blank one adds nothing. For
            // example, fields CODE and NAME on table Clientes give "SELECT [CODE], [NAME] FROM
            // [Clientes]".
            string sql = string.Format("SELECT {0} FROM [{1}]{2}", string.Join(", ", fields.Select(x => $"[{x.F}]")), m_Help.TableName,
                string.IsNullOrWhiteSpace(m_Filter) ? "" : " WHERE " + m_Filter);
            var table = new DataTable();
            using (var da = new SqlDataAdapter(sql, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString)) da.Fill(table);
            for (int i = 0; i < fields.Count; i++) if (!string.IsNullOrEmpty(fields[i].H)) table.Columns[i].Caption = fields[i].H;

            using (var dlg = new Form { Text = m_Help.Description, Width = 480, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, DataSource = table };
                // The grid does not take headers from DataTable captions, so they are copied once
                // binding has made the columns.
                grid.DataBindingComplete += (s, e) => { foreach (DataGridViewColumn c in grid.Columns) c.HeaderText = table.Columns[c.DataPropertyName].Caption; };
                grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) dlg.DialogResult = DialogResult.OK; };
                var ok = new Button { Text = "Aceptar", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dlg.Controls.Add(grid); dlg.Controls.Add(ok); dlg.AcceptButton = ok;
                if (dlg.ShowDialog() != DialogResult.OK || grid.CurrentRow == null) return;
                // ReturnField is capped at the last selected column. For example, ReturnField 2
                // with only two fields reads column 1.
                object value = ((DataRowView)grid.CurrentRow.DataBoundItem)[Math.Min(m_ReturnField, fields.Count - 1)];
                if (m_Control is DevExpress.XtraEditors.TextEdit edit) edit.EditValue = value;
                else if (m_Control is Control c) c.Text = Convert.ToString(value);
            }
        }
    }
}
