// Stand-in for DevExpress WinForms (DevExpress.Utils, DevExpress.Data): the members this suite calls, on System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum HorzAlignment { Default, Near, Center, Far }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }
        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return FormatString.Contains("{") ? string.Format(FormatString, value) : f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class AppearanceOptions { public bool UseFont { get; set; } }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    /// <summary>Images of an ImageCollection; key names are kept even where no image was loaded.</summary>
    public class ImageCollectionImages : List<Image>
    {
        readonly Dictionary<int, string> m_Keys = new Dictionary<int, string>();
        public void SetKeyName(int index, string name) { m_Keys[index] = name; }
        public Image this[string key] { get { foreach (var k in m_Keys) if (k.Value == key && k.Key < Count) return this[k.Key]; return null; } }
    }

    public class ImageCollectionStreamer { }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }
        /// <summary>
        /// ImageStream is only stored, and the images it carries are never added to Images, unlike
        /// DevExpress, which loads the collection from it.
        /// </summary>
        public ImageCollectionStreamer ImageStream { get; set; }
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage { }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}
