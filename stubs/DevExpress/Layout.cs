// Stand-in for DevExpress WinForms (DevExpress.XtraLayout, XtraDataLayout): the controls keep the places the
// designer gave them; each layout item with a visible text gets a label at its left.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public bool TextVisible { get; set; } = true;
        public Size TextSize { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutItemCollection : Collection<BaseLayoutItem> { public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) Add(i); } }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutItemCollection Items { get; } = new LayoutItemCollection();
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        public LayoutControlGroup Root { get; set; } = new LayoutControlGroup();
        public void BeginInit() { }
        public void EndInit() { if (Root != null) AddLabels(Root); }

        void AddLabels(LayoutControlGroup group)
        {
            foreach (var item in group.Items)
            {
                if (item is LayoutControlGroup g) { AddLabels(g); continue; }
                var c = (item as LayoutControlItem)?.Control;
                // Only controls placed directly on this panel get a label, added as a child Label
                // control, whereas the DevExpress layout control paints item captions itself.
                if (c == null || c.Parent != this) continue;
                if (c is XtraGrid.GridControl || c is LayoutControl) c.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                if (!item.TextVisible || string.IsNullOrEmpty(item.Text)) continue;
                var l = new Label { Text = item.Text, AutoSize = true };
                l.Location = new Point(System.Math.Max(0, c.Left - (item.TextSize.Width > 0 ? item.TextSize.Width : l.PreferredWidth) - 6), c.Top + 3);
                Controls.Add(l);
            }
        }
    }
}

namespace DevExpress.XtraDataLayout
{
    public class DataLayoutControl : XtraLayout.LayoutControl { public object DataSource { get; set; } }
}
