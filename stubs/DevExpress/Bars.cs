// Stand-in for DevExpress WinForms (DevExpress.XtraBars, XtraBars.Ribbon): bar items and a ribbon drawn as a ToolStrip.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
        public Utils.Svg.SvgImage SvgImage { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public int LargeImageIndex { get; set; } = -1;
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItem : Component
    {
        string m_Caption; bool m_Enabled = true; BarItemVisibility m_Visibility;
        internal event EventHandler Changed;
        public event ItemClickEventHandler ItemClick;
        public string Caption { get => m_Caption; set { m_Caption = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Enabled { get => m_Enabled; set { m_Enabled = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public BarItemVisibility Visibility { get => m_Visibility; set { m_Visibility = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public void PerformClick() { if (m_Enabled) ItemClick?.Invoke(this, new ItemClickEventArgs(this, new BarItemLink(this))); }
    }

    public class BarButtonItem : BarItem { }
}

namespace DevExpress.XtraBars.Ribbon
{
    [Flags] public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public class ObservedCollection<T> : Collection<T>
    {
        internal Action Changed;
        public void AddRange(IEnumerable<T> items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class RibbonPageGroupItemLinkCollection : ObservedCollection<BarItemLink>
    {
        public BarItemLink Add(BarItem item) { var l = new BarItemLink(item); Add(l); return l; }
    }

    public class RibbonPageGroup : Component
    {
        public RibbonPageGroup() { ItemLinks.Changed = () => Page?.Ribbon?.Rebuild(); }
        public RibbonPageGroup(string text) : this() { Text = text; }
        internal RibbonPage Page;
        public string Text { get; set; }
        public string Name { get; set; }
        bool m_Visible = true;
        public bool Visible { get => m_Visible; set { m_Visible = value; Page?.Ribbon?.Rebuild(); } }
        public RibbonPageGroupItemLinkCollection ItemLinks { get; } = new RibbonPageGroupItemLinkCollection();
    }

    public class RibbonPage : Component
    {
        public RibbonPage() { Groups.Changed = () => { foreach (var g in Groups) g.Page = this; Ribbon?.Rebuild(); }; }
        public RibbonPage(string text) : this() { Text = text; }
        internal RibbonControl Ribbon;
        public string Text { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Unlike group Visible, setting this does not call Rebuild, so the change shows only at
        /// the next rebuild. The real ribbon hides or shows the page at once.
        /// </summary>
        public bool Visible { get; set; } = true;
        public ObservedCollection<RibbonPageGroup> Groups { get; } = new ObservedCollection<RibbonPageGroup>();
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
        public ObservedCollection<BarItemLink> ItemLinks { get; } = new ObservedCollection<BarItemLink>();
    }

    public class RibbonSearchEditItem : BarItem { public int EditWidth { get; set; } }

    /// <summary>The ribbon: every visible page's groups and items, shown as buttons on one strip.</summary>
    public class RibbonControl : ToolStrip, ISupportInitialize
    {
        int m_Init; readonly List<BarItem> m_Hooked = new List<BarItem>();
        public RibbonControl()
        {
            Dock = DockStyle.Top; GripStyle = ToolStripGripStyle.Hidden; ImageScalingSize = new Size(32, 32); LayoutStyle = ToolStripLayoutStyle.Flow;
            Pages.Changed = () => { foreach (var p in Pages) p.Ribbon = this; Rebuild(); };
        }
        public new ObservedCollection<BarItem> Items { get; } = new ObservedCollection<BarItem>();
        public ObservedCollection<RibbonPage> Pages { get; } = new ObservedCollection<RibbonPage>();
        /// <summary>
        /// This item is never placed on the strip. The real ribbon shows it as its expand and
        /// collapse button.
        /// </summary>
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public RibbonSearchEditItem SearchEditItem { get; } = new RibbonSearchEditItem();
        public BarItemImageOptions ApplicationButtonImageOptions { get; } = new BarItemImageOptions();
        /// <summary>
        /// Its links are never drawn because Rebuild reads only page groups. The real ribbon shows
        /// them in its quick access toolbar.
        /// </summary>
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public int MaxItemId { get; set; }
        public object LargeImages { get; set; }
        public void BeginInit() { m_Init++; }
        public void EndInit() { if (--m_Init <= 0) { m_Init = 0; Rebuild(); } }

        internal void Rebuild()
        {
            if (m_Init > 0) return;
            foreach (var i in m_Hooked) i.Changed -= OnItemChanged;
            m_Hooked.Clear();
            SuspendLayout();
            base.Items.Clear();
            foreach (var page in Pages)
            {
                if (!page.Visible) continue;
                // Pages become bold labels on the same strip rather than tabs, and only when there
                // is more than one page. The real ribbon shows one page at a time under its tab.
                if (Pages.Count > 1) base.Items.Add(new ToolStripLabel(page.Text) { Font = new Font(Font, FontStyle.Bold) });
                foreach (var group in page.Groups)
                {
                    if (!group.Visible) continue;
                    if (base.Items.Count > 0) base.Items.Add(new ToolStripSeparator());
                    foreach (var link in group.ItemLinks)
                    {
                        var item = link.Item;
                        if (!m_Hooked.Contains(item)) { item.Changed += OnItemChanged; m_Hooked.Add(item); }
                        if (item.Visibility == XtraBars.BarItemVisibility.Never || item.Visibility == XtraBars.BarItemVisibility.OnlyInCustomizing) continue;
                        bool large = (item.RibbonStyle & RibbonItemStyles.Large) != 0 || item.RibbonStyle == RibbonItemStyles.Default;
                        var o = item.ImageOptions; var li = LargeImages as ImageCollection;
                        Image img = large ? o.LargeImage ?? o.Image : o.Image ?? o.LargeImage;
                        if (img == null && li != null && o.LargeImageIndex >= 0 && o.LargeImageIndex < li.Images.Count) img = li.Images[o.LargeImageIndex];
                        var b = new ToolStripButton(item.Caption, img)
                        {
                            Enabled = item.Enabled,
                            TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText
                        };
                        b.Click += (s, e) => item.PerformClick();
                        base.Items.Add(b);
                    }
                }
            }
            ResumeLayout();
        }
        void OnItemChanged(object sender, EventArgs e) => Rebuild();
    }

    public class FormIconOptions
    {
        readonly Form m_Form;
        internal FormIconOptions(Form form) { m_Form = form; }
        public Icon Icon { get => m_Form.Icon; set { if (value != null) m_Form.Icon = value; } }
    }

    public class RibbonForm : Form
    {
        public RibbonForm() { IconOptions = new FormIconOptions(this); }
        public FormIconOptions IconOptions { get; }
        RibbonControl m_Ribbon;
        public RibbonControl Ribbon { get => m_Ribbon; set { m_Ribbon = value; if (value != null && !Controls.Contains(value)) Controls.Add(value); } }
    }
}
