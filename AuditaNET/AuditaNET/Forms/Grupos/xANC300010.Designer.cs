namespace AuditaNET.Forms.Grupos
{
    partial class xANC300010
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
            this.NombreTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.LabelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.ClientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Delete_12x12;
            this.CancelSimpleButton.Location = new System.Drawing.Point(246, 70);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.CancelSimpleButton.TabIndex = 3;
            this.CancelSimpleButton.Text = "Cancelar";
            this.CancelSimpleButton.Click += new System.EventHandler(this.CancelSimpleButton_Click);
            // 
            // AceptSimpleButton
            // 
            this.AceptSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Check;
            this.AceptSimpleButton.Location = new System.Drawing.Point(157, 70);
            this.AceptSimpleButton.Name = "AceptSimpleButton";
            this.AceptSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.AceptSimpleButton.TabIndex = 2;
            this.AceptSimpleButton.Text = "Aceptar";
            this.AceptSimpleButton.Click += new System.EventHandler(this.AceptSimpleButton_Click);
            // 
            // LabelControl1
            // 
            this.LabelControl1.Location = new System.Drawing.Point(40, 27);
            this.LabelControl1.Name = "LabelControl1";
            this.LabelControl1.TabIndex = 0;
            this.LabelControl1.Text = "Nombre:";
            // 
            // NombreTextEdit
            // 
            this.NombreTextEdit.Location = new System.Drawing.Point(126, 24);
            this.NombreTextEdit.MenuManager = this.RibbonControl;
            this.NombreTextEdit.Name = "NombreTextEdit";
            this.NombreTextEdit.Size = new System.Drawing.Size(300, 20);
            this.NombreTextEdit.TabIndex = 1;
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.CancelSimpleButton);
            this.ClientPanel.Controls.Add(this.AceptSimpleButton);
            this.ClientPanel.Controls.Add(this.NombreTextEdit);
            this.ClientPanel.Controls.Add(this.LabelControl1);
            // 
            // xANC300010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 200);
            this.Name = "xANC300010";
            this.Text = "Crear Grupo";
            this.Load += new System.EventHandler(this.xANC300010_Load);
            this.ClientPanel.ResumeLayout(false);
            this.ClientPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        internal DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
        internal DevExpress.XtraEditors.SimpleButton AceptSimpleButton;
        internal DevExpress.XtraEditors.TextEdit NombreTextEdit;
        internal DevExpress.XtraEditors.LabelControl LabelControl1;
    }
}
