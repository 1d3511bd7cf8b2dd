namespace AuditaNET.Forms.Clasificaciones
{
    partial class xANC330010
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.AceptSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.ReportLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
            this.LabelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.LabelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.ButtonNameTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.ClientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Delete_12x12;
            this.CancelSimpleButton.Location = new System.Drawing.Point(246, 100);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.CancelSimpleButton.TabIndex = 7;
            this.CancelSimpleButton.Text = "Cancelar";
            this.CancelSimpleButton.Click += new System.EventHandler(this.CancelSimpleButton_Click);
            // 
            // AceptSimpleButton
            // 
            this.AceptSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Check;
            this.AceptSimpleButton.Location = new System.Drawing.Point(157, 100);
            this.AceptSimpleButton.Name = "AceptSimpleButton";
            this.AceptSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.AceptSimpleButton.TabIndex = 6;
            this.AceptSimpleButton.Text = "Aceptar";
            this.AceptSimpleButton.Click += new System.EventHandler(this.AceptSimpleButton_Click);
            // 
            // LabelControl1
            // 
            this.LabelControl1.Location = new System.Drawing.Point(40, 27);
            this.LabelControl1.Name = "LabelControl1";
            this.LabelControl1.TabIndex = 0;
            this.LabelControl1.Text = "Reporte:";
            // 
            // ReportLookUpEdit
            // 
            this.ReportLookUpEdit.Location = new System.Drawing.Point(126, 24);
            this.ReportLookUpEdit.MenuManager = this.RibbonControl;
            this.ReportLookUpEdit.Name = "ReportLookUpEdit";
            this.ReportLookUpEdit.Size = new System.Drawing.Size(300, 20);
            this.ReportLookUpEdit.TabIndex = 1;
            // 
            // LabelControl2
            // 
            this.LabelControl2.Location = new System.Drawing.Point(40, 57);
            this.LabelControl2.Name = "LabelControl2";
            this.LabelControl2.TabIndex = 4;
            this.LabelControl2.Text = "Nombre:";
            // 
            // ButtonNameTextEdit
            // 
            this.ButtonNameTextEdit.Location = new System.Drawing.Point(126, 54);
            this.ButtonNameTextEdit.MenuManager = this.RibbonControl;
            this.ButtonNameTextEdit.Name = "ButtonNameTextEdit";
            this.ButtonNameTextEdit.Size = new System.Drawing.Size(300, 20);
            this.ButtonNameTextEdit.TabIndex = 5;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.CancelSimpleButton);
            this.ClientPanel.Controls.Add(this.AceptSimpleButton);
            this.ClientPanel.Controls.Add(this.ReportLookUpEdit);
            this.ClientPanel.Controls.Add(this.LabelControl1);
            this.ClientPanel.Controls.Add(this.LabelControl2);
            this.ClientPanel.Controls.Add(this.ButtonNameTextEdit);
            // 
            // xANC330010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 230);
            this.Name = "xANC330010";
            this.Text = "Reporte de la Agrupación";
            this.Load += new System.EventHandler(this.xANC330010_Load);
            this.ClientPanel.ResumeLayout(false);
            this.ClientPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        internal DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
        internal DevExpress.XtraEditors.SimpleButton AceptSimpleButton;
        internal DevExpress.XtraEditors.LookUpEdit ReportLookUpEdit;
        internal DevExpress.XtraEditors.LabelControl LabelControl1;
        internal DevExpress.XtraEditors.LabelControl LabelControl2;
        internal DevExpress.XtraEditors.TextEdit ButtonNameTextEdit;
    }
}
