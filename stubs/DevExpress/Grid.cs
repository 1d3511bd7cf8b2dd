// Stand-in for DevExpress WinForms (DevExpress.XtraGrid and its views): a GridControl shows its DataSource
// through a GridView drawn by a DataGridView in virtual mode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(SummaryItemType type, string fieldName, string format) { SummaryType = type; FieldName = fieldName; DisplayFormat = format; }
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
    }
    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(SummaryItemType type, string fieldName, string format) : base(type, fieldName, format) { }
    }

    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false, MultiSelect = false
        };
        internal readonly TextBox FindBox = new TextBox { Dock = DockStyle.Top, Visible = false };
        internal readonly Label CaptionLabel = new Label { Dock = DockStyle.Top, Visible = false, TextAlign = ContentAlignment.MiddleCenter, Height = 24 };
        object m_DataSource; BaseView m_MainView;

        public GridControl() { Controls.Add(Grid); Controls.Add(FindBox); Controls.Add(CaptionLabel); }
        public object DataSource { get => m_DataSource; set { m_DataSource = value; (MainView as ColumnView)?.Bind(); } }
        public BaseView MainView { get { if (m_MainView == null) MainView = new GridView(); return m_MainView; } set { m_MainView = value; if (value != null && value.GridControl != this) value.GridControl = this; } }
        public object MenuManager { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public void BeginInit() { }
        public void EndInit() { (MainView as ColumnView)?.Bind(); }
        public void RefreshDataSource() => (MainView as ColumnView)?.Bind();
        /// <summary>
        /// Print preview and export both go through the view's text table, not the DevExpress
        /// printing system, so cell colors, fonts and column widths are not carried over.
        /// </summary>
        public void ShowPrintPreview() => (MainView as ColumnView)?.ShowPrintPreview();
        public void ExportToXlsx(string filePath) => (MainView as ColumnView)?.ExportToXlsx(filePath);
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn { public bool AllowEdit { get; set; } = true; public bool ReadOnly { get; set; } }

    public class GridColumn : Component
    {
        string m_Caption, m_FieldName = ""; int m_VisibleIndex = -1, m_Width = 75; bool m_Visible;
        public GridColumn() { }
        internal ColumnView m_View;
        void Changed() => m_View?.LayoutColumns();
        public ColumnView View => m_View;
        public string Name { get; set; }
        public string FieldName { get => m_FieldName; set { m_FieldName = value ?? ""; Changed(); } }
        public string Caption { get => m_Caption ?? m_FieldName; set { m_Caption = value; Changed(); } }
        public bool Visible { get => m_Visible; set { m_Visible = value; if (value && m_VisibleIndex < 0) m_VisibleIndex = int.MaxValue; if (!value) m_VisibleIndex = -1; Changed(); } }
        public int VisibleIndex { get => m_Visible ? m_VisibleIndex : -1; set { m_VisibleIndex = value; m_Visible = value >= 0; Changed(); } }
        public int Width { get => m_Width; set { m_Width = value; Changed(); } }
        internal void SetWidth(int w) => m_Width = w;
        public GridColumnSummaryItem SummaryItem { get; } = new GridColumnSummaryItem();
        public int AbsoluteIndex => m_View == null ? -1 : m_View.Columns.IndexOf(this);
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public override string ToString() => Caption;
    }

    public class GridColumnSummaryItemCollection : Collection<GridSummaryItem> { public void AddRange(GridSummaryItem[] items) { foreach (var i in items) Add(i); } }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly ColumnView m_View;
        internal GridColumnCollection(ColumnView view) { m_View = view; }
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) ?? this.FirstOrDefault(c => c.Name == fieldName);
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        protected override void InsertItem(int index, GridColumn item) { item.m_View = m_View; base.InsertItem(index, item); m_View.LayoutColumns(); }
        protected override void RemoveItem(int index) { this[index].m_View = null; base.RemoveItem(index); m_View.LayoutColumns(); }
        protected override void ClearItems() { foreach (var c in this) c.m_View = null; base.ClearItems(); m_View.LayoutColumns(); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) Add(i); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prev, int focused) { PrevFocusedRowHandle = prev; FocusedRowHandle = focused; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public class CustomColumnDataEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public object Row { get; internal set; }
        public bool IsGetData { get; internal set; }
        public bool IsSetData => !IsGetData;
        public object Value { get; set; }
    }
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
    }

    public class ColumnViewOptionsBehavior { public bool Editable { get; set; } = true; public bool ReadOnly { get; set; } public bool AutoPopulateColumns { get; set; } = true; public DefaultBoolean AllowAddRows { get; set; } public DefaultBoolean AllowDeleteRows { get; set; } }
    /// <summary>
    /// ShowFooter, ShowAutoFilterRow and ShowPreview are stored, but nothing here reads them;
    /// DevExpress shows a summary footer, a filter row and preview text. Column summaries are not
    /// computed either.
    /// </summary>
    public class ColumnViewOptionsView { public bool ShowFooter { get; set; } public bool ColumnAutoWidth { get; set; } = true; public bool ShowAutoFilterRow { get; set; } public bool ShowViewCaption { get; set; } public bool ShowPreview { get; set; } }

    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl m_Grid;
        public string Name { get; set; }
        string m_Caption;
        public string ViewCaption { get => m_Caption; set { m_Caption = value; if (m_Grid != null) m_Grid.CaptionLabel.Text = value; } }
        public GridControl GridControl { get => m_Grid; set { if (m_Grid == value) return; m_Grid = value; if (value != null) { value.MainView = this; Attach(value); } } }
        internal virtual void Attach(GridControl grid) { }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
        public event EventHandler Layout;
        internal void RaiseLayout() => Layout?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Rows of the data source in display order (after the find text and the sort); a row handle is the
    /// position in that order, a list source index the position in the data source.
    /// </summary>
    public abstract class ColumnView : BaseView
    {
        readonly List<int> m_Rows = new List<int>();
        IList m_List; PropertyDescriptorCollection m_Props; IBindingList m_Observed;
        int m_Focused = GridControl.InvalidRowHandle; bool m_Binding;
        protected ColumnView() { Columns = new GridColumnCollection(this); }
        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsView OptionsView { get; } = new ColumnViewOptionsView();
        public object DataSource => GridControl?.DataSource;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event EventHandler SelectionChanged;

        internal DataGridView Grid => GridControl?.Grid;

        internal override void Attach(GridControl grid)
        {
            var g = grid.Grid;
            bool on() => grid.MainView == this && GridControl == grid;
            g.CellValueNeeded += (s, e) => { if (on()) e.Value = CellValue(e.RowIndex, e.ColumnIndex); };
            g.CellValuePushed += (s, e) => { if (on()) SetRowCellValue(e.RowIndex, (GridColumn)g.Columns[e.ColumnIndex].Tag, e.Value); };
            g.CurrentCellDirtyStateChanged += (s, e) => { if (on() && g.CurrentCell is DataGridViewCheckBoxCell) g.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            g.CellFormatting += (s, e) => { if (on()) FormatCell(e); };
            g.CurrentCellChanged += (s, e) => { if (on() && !m_Binding) SetFocused(g.CurrentCell?.RowIndex ?? GridControl.InvalidRowHandle); };
            g.SelectionChanged += (s, e) => { if (on() && !m_Binding) SelectionChanged?.Invoke(this, EventArgs.Empty); };
            g.DataError += (s, e) => e.ThrowException = false;
            g.ColumnWidthChanged += (s, e) => { if (on() && !m_Binding && e.Column.Tag is GridColumn c) { c.SetWidth(e.Column.Width); RaiseLayout(); } };
            grid.FindBox.TextChanged += (s, e) => { if (on()) Bind(); };
            Bind();
        }

        /// <summary>Reads the data source again and rebuilds the rows.</summary>
        internal void Bind()
        {
            if (GridControl == null) return;
            object ds = GridControl.DataSource;
            if (ds is DataSet set) ds = set.Tables.Count > 0 ? set.Tables[0] : null;
            if (ds is DataTable t) ds = t.DefaultView;
            IList list = ds is IListSource src ? src.GetList() : ds as IList;
            if (m_Observed != null) m_Observed.ListChanged -= OnListChanged;
            m_Observed = list as IBindingList;
            if (m_Observed != null) m_Observed.ListChanged += OnListChanged;
            m_List = list;
            m_Props = list == null ? null : ListBindingHelper.GetListItemProperties(list);
            if (list != null && OptionsBehavior.AutoPopulateColumns && !Columns.Any(c => m_Props.Find(c.FieldName, true) != null)) PopulateColumns();
            BuildRows();
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged) Grid?.Invalidate(); else BuildRows();
        }

        public void PopulateColumns()
        {
            if (m_Props == null) return;
            int i = Columns.Count;
            foreach (PropertyDescriptor p in m_Props)
                if (Columns[p.Name] == null) Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.DisplayName, VisibleIndex = i++ });
        }

        void BuildRows()
        {
            m_Rows.Clear();
            if (m_List != null) for (int i = 0; i < m_List.Count; i++) m_Rows.Add(i);
            string find = GridControl.FindBox.Visible ? GridControl.FindBox.Text.Trim() : "";
            // The find text is matched case-insensitively as a substring of any visible column's
            // display text, and matches are not highlighted as in the DevExpress find panel.
            if (find.Length > 0)
                m_Rows.RemoveAll(r => !VisibleColumns.Any(c => DisplayText(r, c).IndexOf(find, StringComparison.OrdinalIgnoreCase) >= 0));
            // SortInfo takes effect only when rows are rebuilt (on Bind, a list change or new find
            // text); DevExpress re-sorts as soon as the sort changes.
            var sorts = SortInfo.Where(s => s.SortOrder != ColumnSortOrder.None).ToList();
            if (sorts.Count > 0)
            {
                var keyed = m_Rows.Select((r, n) => new { r, n }).ToList();
                keyed.Sort((a, b) =>
                {
                    foreach (var s in sorts)
                    {
                        int c = Comparer.Default.Compare(Norm(ListValue(a.r, s.Column)), Norm(ListValue(b.r, s.Column)));
                        if (c != 0) return s.SortOrder == ColumnSortOrder.Descending ? -c : c;
                    }
                    return a.n.CompareTo(b.n);
                });
                m_Rows.Clear(); m_Rows.AddRange(keyed.Select(k => k.r));
            }
            LayoutColumns();
        }
        static object Norm(object v) => v == DBNull.Value ? null : v;

        IEnumerable<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ThenBy(c => c.AbsoluteIndex);

        /// <summary>Rebuilds the grid's columns from Columns and shows the rows.</summary>
        internal void LayoutColumns()
        {
            var g = Grid;
            if (g == null) return;
            int prev = m_Focused;
            m_Binding = true;
            try
            {
                g.RowCount = 0;
                g.Columns.Clear();
                GridControl.CaptionLabel.Visible = OptionsView.ShowViewCaption;
                GridControl.CaptionLabel.Text = ViewCaption;
                if (this is GridView gv && gv.Appearance.ViewCaption.Font != null) GridControl.CaptionLabel.Font = gv.Appearance.ViewCaption.Font;
                g.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
                g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                foreach (var c in VisibleColumns)
                {
                    // Only check boxes and text boxes are used in cells. Other repository items
                    // set as ColumnEdit do not become in-cell editors as in DevExpress, so edits
                    // arrive as text.
                    DataGridViewColumn col = c.ColumnEdit is RepositoryItemCheckEdit ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    col.HeaderText = c.Caption; col.Width = c.Width; col.Tag = c; col.Name = c.Name ?? c.FieldName;
                    col.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    // Headers cannot be clicked to sort here, whereas a DevExpress GridView sorts
                    // on a header click unless this is turned off.
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    g.Columns.Add(col);
                }
                if (g.Columns.Count > 0) g.RowCount = m_Rows.Count;
            }
            finally { m_Binding = false; }
            m_Focused = GridControl.InvalidRowHandle;
            SetFocused(m_Rows.Count == 0 ? GridControl.InvalidRowHandle : Math.Max(0, Math.Min(prev, m_Rows.Count - 1)));
        }

        void SetFocused(int handle)
        {
            if (!IsValidRowHandle(handle)) handle = GridControl.InvalidRowHandle;
            int prev = m_Focused;
            m_Focused = handle;
            var g = Grid;
            if (g != null && handle >= 0 && g.Columns.Count > 0 && g.RowCount > handle && g.CurrentCell?.RowIndex != handle)
            {
                m_Binding = true;
                try { g.CurrentCell = g.Rows[handle].Cells[0]; } catch (InvalidOperationException) { } finally { m_Binding = false; }
            }
            if (prev != handle) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
        }

        object CellValue(int handle, int gridColumn)
        {
            var c = (GridColumn)Grid.Columns[gridColumn].Tag;
            object v = GetRowCellValue(handle, c);
            if (c.ColumnEdit is RepositoryItemCheckEdit) return v is bool ? v : (object)false;
            return DisplayText(m_Rows[handle], c);
        }

        string DisplayText(int listIndex, GridColumn c)
        {
            object v = ListValue(listIndex, c);
            var e = new CustomColumnDisplayTextEventArgs { Column = c, ListSourceRowIndex = listIndex, Value = v, DisplayText = c.ColumnEdit is RepositoryItemLookUpEdit lk && lk.DataSource != null ? lk.GetDisplayText(v) : c.DisplayFormat.GetDisplayText(v) };
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        internal virtual void FormatCell(DataGridViewCellFormattingEventArgs e) { }

        object ListValue(int listIndex, GridColumn c)
        {
            if (m_List == null || c == null || listIndex < 0 || listIndex >= m_List.Count) return null;
            var p = m_Props?.Find(c.FieldName, true);
            if (p != null && c.UnboundType == UnboundColumnType.Bound) return p.GetValue(m_List[listIndex]);
            var e = new CustomColumnDataEventArgs { Column = c, ListSourceRowIndex = listIndex, Row = m_List[listIndex], IsGetData = true };
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        public int RowCount => m_Rows.Count;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < m_Rows.Count;
        public int FocusedRowHandle { get => m_Focused; set => SetFocused(value); }
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? m_List[m_Rows[rowHandle]] : null;
        public object GetFocusedRow() => GetRow(m_Focused);
        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;
        public DataRow GetFocusedDataRow() => GetDataRow(m_Focused);
        public object GetRowCellValue(int rowHandle, GridColumn column) => IsValidRowHandle(rowHandle) ? ListValue(m_Rows[rowHandle], column) : null;
        public object GetRowCellValue(int rowHandle, string fieldName) => GetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName });
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(m_Focused, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(m_Focused, fieldName);

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (!IsValidRowHandle(rowHandle) || column == null) return;
            int li = m_Rows[rowHandle];
            var p = m_Props?.Find(column.FieldName, true);
            if (p != null && column.UnboundType == UnboundColumnType.Bound) p.SetValue(m_List[li], value ?? DBNull.Value);
            else CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs { Column = column, ListSourceRowIndex = li, Row = m_List[li], IsGetData = false, Value = value });
            Grid?.InvalidateRow(rowHandle);
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns[fieldName], value);

        public int[] GetSelectedRows()
        {
            var g = Grid;
            var rows = g == null ? new List<int>() : g.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToList();
            if (rows.Count == 0 && IsValidRowHandle(m_Focused)) rows.Add(m_Focused);
            rows.Sort();
            return rows.ToArray();
        }
        public void RefreshData() => Bind();
        public void BestFitColumns() => Grid?.AutoResizeColumns();

        public bool IsFindPanelVisible => GridControl != null && GridControl.FindBox.Visible;
        public void ShowFindPanel() { if (GridControl == null) return; GridControl.FindBox.Visible = true; GridControl.FindBox.Focus(); }
        public void HideFindPanel() { if (GridControl == null) return; GridControl.FindBox.Visible = false; GridControl.FindBox.Text = ""; Bind(); }

        /// <summary>Writes each column's name, field, visibility, place and width as XML.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            new System.Xml.Linq.XElement("Layout", Columns.Select(c => new System.Xml.Linq.XElement("Column",
                new System.Xml.Linq.XAttribute("Name", c.Name ?? ""), new System.Xml.Linq.XAttribute("FieldName", c.FieldName),
                new System.Xml.Linq.XAttribute("VisibleIndex", c.VisibleIndex), new System.Xml.Linq.XAttribute("Width", c.Width)))).Save(stream);
        }

        /// <summary>Reads a layout written by SaveLayoutToStream; columns it does not name keep their state.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            foreach (var e in System.Xml.Linq.XElement.Load(stream).Elements("Column"))
            {
                string name = (string)e.Attribute("Name"), field = (string)e.Attribute("FieldName");
                var c = Columns.FirstOrDefault(x => !string.IsNullOrEmpty(name) && x.Name == name) ?? Columns.FirstOrDefault(x => x.FieldName == field);
                if (c == null) continue;
                c.SetWidth((int?)e.Attribute("Width") ?? c.Width);
                c.VisibleIndex = (int?)e.Attribute("VisibleIndex") ?? c.VisibleIndex;
            }
        }

        /// <summary>The visible columns' captions and the rows' display texts.</summary>
        internal List<string[]> TextTable()
        {
            var cols = VisibleColumns.ToList();
            var t = new List<string[]> { cols.Select(c => c.Caption).ToArray() };
            for (int h = 0; h < m_Rows.Count; h++) t.Add(cols.Select(c => DisplayText(m_Rows[h], c)).ToArray());
            return t;
        }

        /// <summary>Writes a one-sheet workbook (SpreadsheetML in a zip) with inline string cells.</summary>
        public void ExportToXlsx(string filePath)
        {
            if (File.Exists(filePath)) File.Delete(filePath);
            using (var zip = ZipFile.Open(filePath, ZipArchiveMode.Create))
            {
                void Put(string name, string xml) { using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml); }
                const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                // Every cell, numbers and dates included, is written as an inline string, with the
                // caption row first and no styles or widths; DevExpress exports typed values with
                // the grid's formatting.
                Put("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Put("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Put("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Put("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                var sb = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
                foreach (var row in TextTable())
                {
                    sb.Append("<row>");
                    foreach (var v in row) sb.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(v ?? "")).Append("</t></is></c>");
                    sb.Append("</row>");
                }
                Put("xl/worksheets/sheet1.xml", sb.Append("</sheetData></worksheet>").ToString());
            }
        }

        /// <summary>Shows the rows as text pages in the standard print preview dialog.</summary>
        public void ShowPrintPreview()
        {
            var lines = TextTable().Select(r => string.Join("  |  ", r)).ToList();
            int next = 0;
            using (var doc = new PrintDocument())
            using (var font = new Font("Courier New", 8))
            using (var dlg = new PrintPreviewDialog { Document = doc, Width = 900, Height = 700 })
            {
                doc.BeginPrint += (s, e) => next = 0;
                doc.PrintPage += (s, e) =>
                {
                    float y = e.MarginBounds.Top, h = font.GetHeight(e.Graphics);
                    if (next == 0 && !string.IsNullOrEmpty(ViewCaption)) { e.Graphics.DrawString(ViewCaption, font, Brushes.Black, e.MarginBounds.Left, y); y += 2 * h; }
                    while (next < lines.Count && y + h <= e.MarginBounds.Bottom) { e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y); y += h; }
                    e.HasMorePages = next < lines.Count;
                };
                dlg.ShowDialog();
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);
    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
    }

    public class GridViewAppearances { public AppearanceObject ViewCaption { get; } = new AppearanceObject(); }

    public class GridView : ColumnView
    {
        public GridView() { }
        public GridView(GridControl grid) { GridControl = grid; }
        public event RowStyleEventHandler RowStyle;
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        /// <summary>
        /// Grouping is not done: GroupCount is only stored and the expand and collapse calls do
        /// nothing. DevExpress groups rows and gives group rows negative handles.
        /// </summary>
        public int GroupCount { get; set; }
        public void ExpandAllGroups() { }
        public void CollapseAllGroups() { }

        internal override void FormatCell(DataGridViewCellFormattingEventArgs e)
        {
            // RowStyle is raised for each cell being formatted, with a fresh appearance each time,
            // rather than once per row as in DevExpress. Only back color, fore color and font are
            // applied.
            if (RowStyle == null) return;
            var a = new AppearanceObject();
            RowStyle(this, new RowStyleEventArgs(e.RowIndex, a));
            if (!a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
            if (!a.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.ForeColor;
            if (a.Font != null) e.CellStyle.Font = a.Font;
        }
    }
}
