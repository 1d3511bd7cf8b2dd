namespace ZalraTor.Forms
{
    partial class xIBM100010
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
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.CHKBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.EMIBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.RECBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ANABBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).BeginInit();
            this.SuspendLayout();
            // 
            // RibbonControl
            // 
            this.RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.CHKBarButtonItem,
            this.EMIBarButtonItem,
            this.RECBarButtonItem,
            this.ANABBarButtonItem});
            this.RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1});
            this.ribbonPage1.Text = "General";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.CHKBarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.EMIBarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.RECBarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.ANABBarButtonItem);
            this.ribbonPageGroup1.Text = "Opciones";
            // 
            // CHKBarButtonItem
            // 
            this.CHKBarButtonItem.Caption = "Verificación de tablas";
            this.CHKBarButtonItem.Tag = "CHK";
            this.CHKBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OptionBarButtonItem_ItemClick);
            // 
            // EMIBarButtonItem
            // 
            this.EMIBarButtonItem.Caption = "CFDI Emitidos";
            this.EMIBarButtonItem.Tag = "EMI";
            this.EMIBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OptionBarButtonItem_ItemClick);
            // 
            // RECBarButtonItem
            // 
            this.RECBarButtonItem.Caption = "CFDI Recibidos";
            this.RECBarButtonItem.Tag = "REC";
            this.RECBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OptionBarButtonItem_ItemClick);
            // 
            // ANABBarButtonItem
            // 
            this.ANABBarButtonItem.Caption = "Comprobantes importados";
            this.ANABBarButtonItem.Tag = "ANAB";
            this.ANABBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OptionBarButtonItem_ItemClick);
            // 
            // xIBM100010
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(780, 480);
            this.Name = "xIBM100010";
            this.Text = "xIBM100010";
            this.Load += new System.EventHandler(this.xIBM100010_Load);
            ((System.ComponentModel.ISupportInitialize)(this.RibbonControl)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem CHKBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem EMIBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem RECBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ANABBarButtonItem;
    }
}
