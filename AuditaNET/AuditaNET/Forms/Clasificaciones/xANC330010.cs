/*
 * A dialog for choosing one report from dtReports and typing a name for its button. The caller
 * sets dtReports, and optionally ReportId, before showing it. On load, the lookup is bound to the
 * table's first two columns and the given report is preselected. Aceptar returns OK only once both
 * a report and a non-blank name are present.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LORVAVEX.MINETRA.WinForms;

namespace AuditaNET.Forms.Clasificaciones
{
    /// <summary>Picks a report of dtReports (column 0 the id, column 1 the name) and the name of its button; Aceptar returns OK.</summary>
    public partial class xANC330010 : eBookGeneralRibbonForm
    {
        public xANC330010()
        {
            InitializeComponent();
        }
        public DataTable dtReports { get; set; }
        /// <summary>The report shown selected when the dialog opens (editing an existing button).</summary>
        public int ReportId { get; set; }

        private void xANC330010_Load(object sender, EventArgs e)
        {
            this.FormNameBarStaticItem.Caption = this.Name;
            if (dtReports == null) return;
            this.ReportLookUpEdit.Properties.DisplayMember = dtReports.Columns[1].ColumnName;
            this.ReportLookUpEdit.Properties.ValueMember = dtReports.Columns[0].ColumnName;
            this.ReportLookUpEdit.Properties.DataSource = dtReports;
            // Converting ReportId to the key column's type lets EditValue match the stored keys by
            // type. A ReportId of zero or less leaves the lookup empty, so the user must pick a
            // report.
            if (ReportId > 0) this.ReportLookUpEdit.EditValue = Convert.ChangeType(ReportId, dtReports.Columns[0].DataType);
        }

        private void CancelSimpleButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void AceptSimpleButton_Click(object sender, EventArgs e)
        {
            if (this.ReportLookUpEdit.EditValue == null) { this.ReportLookUpEdit.Focus(); MessageBox.Show("Debe seleccionar un reporte.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); return; }
            if (this.ButtonNameTextEdit.Text.Trim().Length == 0) { this.ButtonNameTextEdit.Focus(); MessageBox.Show("Debe establecer el nombre del botón.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); return; }
            this.DialogResult = DialogResult.OK;
        }
    }
}
