using System;
using System.Drawing;
using System.Windows.Forms;
using LORVAVEX.MINETRA.WinForms;
namespace AuditaNET.Forms
{
    partial class xANC150010
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xANC150010));
            this.CancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.AceptSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            this.MonthComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.LabelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.LabelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.AnioSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).BeginInit();
            this.ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.ExpandCollapseItem.Id = 0;
            this.RibbonControl.Size = new System.Drawing.Size(469, 49);
            this.RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // CancelSimpleButton
            // 
            this.CancelSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Delete_12x12;
            this.CancelSimpleButton.Location = new System.Drawing.Point(246, 139);
            this.CancelSimpleButton.Name = "CancelSimpleButton";
            this.CancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.CancelSimpleButton.TabIndex = 22;
            this.CancelSimpleButton.Text = "Cancelar";
            this.CancelSimpleButton.Click += new System.EventHandler(this.CancelSimpleButton_Click);
            // 
            // AceptSimpleButton
            // 
            this.AceptSimpleButton.Image = global::ZalraTor.Properties.Resources.Symbol_Check;
            this.AceptSimpleButton.Location = new System.Drawing.Point(157, 139);
            this.AceptSimpleButton.Name = "AceptSimpleButton";
            this.AceptSimpleButton.Size = new System.Drawing.Size(75, 23);
            this.AceptSimpleButton.TabIndex = 23;
            this.AceptSimpleButton.Text = "Aceptar";
            this.AceptSimpleButton.Click += new System.EventHandler(this.AceptSimpleButton_Click);
            // 
            // MonthComboBoxEdit
            // 
            this.MonthComboBoxEdit.Location = new System.Drawing.Point(126, 59);
            this.MonthComboBoxEdit.MenuManager = this.RibbonControl;
            this.MonthComboBoxEdit.Name = "MonthComboBoxEdit";
            this.MonthComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.MonthComboBoxEdit.Properties.Items.AddRange(new object[] {
            "Enero",
            "Febrero",
            "Marzo",
            "Abril",
            "Mayo",
            "Junio",
            "Julio",
            "Agosto",
            "Septiembre",
            "Octubre",
            "Noviembre",
            "Diciembre"});
            this.MonthComboBoxEdit.Size = new System.Drawing.Size(100, 20);
            this.MonthComboBoxEdit.TabIndex = 21;
            // 
            // LabelControl2
            // 
            this.LabelControl2.Location = new System.Drawing.Point(97, 62);
            this.LabelControl2.Name = "LabelControl2";
            this.LabelControl2.Size = new System.Drawing.Size(23, 13);
            this.LabelControl2.TabIndex = 20;
            this.LabelControl2.Text = "Mes:";
            // 
            // LabelControl1
            // 
            this.LabelControl1.Location = new System.Drawing.Point(240, 62);
            this.LabelControl1.Name = "LabelControl1";
            this.LabelControl1.Size = new System.Drawing.Size(23, 13);
            this.LabelControl1.TabIndex = 19;
            this.LabelControl1.Text = "Año:";
            // 
            // AnioSpinEdit
            // 
            this.AnioSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.AnioSpinEdit.Location = new System.Drawing.Point(272, 59);
            this.AnioSpinEdit.MenuManager = this.RibbonControl;
            this.AnioSpinEdit.Name = "AnioSpinEdit";
            this.AnioSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.AnioSpinEdit.Properties.DisplayFormat.FormatString = "F0";
            this.AnioSpinEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.AnioSpinEdit.Properties.IsFloatValue = false;
            this.AnioSpinEdit.Properties.Mask.EditMask = "F00";
            this.AnioSpinEdit.Size = new System.Drawing.Size(100, 20);
            this.AnioSpinEdit.TabIndex = 18;

            // 
            // GeneralSmallImageCollection
            // 
            this.GeneralSmallImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("GeneralSmallImageCollection.ImageStream")));
            this.GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            this.GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // ClientPanel
            // 
            this.ClientPanel.Controls.Add(this.CancelSimpleButton);
            this.ClientPanel.Controls.Add(this.AceptSimpleButton);
            this.ClientPanel.Controls.Add(this.MonthComboBoxEdit);
            this.ClientPanel.Controls.Add(this.LabelControl2);
            this.ClientPanel.Controls.Add(this.LabelControl1);
            this.ClientPanel.Controls.Add(this.AnioSpinEdit);
            this.ClientPanel.Location = new System.Drawing.Point(0, 49);
            this.ClientPanel.Size = new System.Drawing.Size(469, 220);
            // 
            // xANC150010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(469, 300);
            this.Name = "xANC150010";
            this.Text = "Seleccionar Mes y Año";
            this.Load += new System.EventHandler(this.xANC150010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ClientPanel)).EndInit();
            this.ClientPanel.ResumeLayout(false);
            this.ClientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GeneralSmallImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MonthComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AnioSpinEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal DevExpress.XtraEditors.SimpleButton CancelSimpleButton;
        internal DevExpress.XtraEditors.SimpleButton AceptSimpleButton;
        internal DevExpress.XtraEditors.ComboBoxEdit MonthComboBoxEdit;
        internal DevExpress.XtraEditors.LabelControl LabelControl2;
        internal DevExpress.XtraEditors.LabelControl LabelControl1;
        internal DevExpress.XtraEditors.SpinEdit AnioSpinEdit;
    }
}
