// Stand-in for DevExpress WinForms (DevExpress.XtraEditors, .Repository, .Controls): editors built on the
// System.Windows.Forms controls; each keeps its EditValue and raises EditValueChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Glyph, Combo }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }
    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public class EditorButtonCollection : Collection<EditorButton> { public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); } }

    public class ComboBoxItemCollection : Collection<object>
    {
        internal Action Changed;
        public void AddRange(object[] items) { foreach (var i in items) Items.Add(i); Changed?.Invoke(); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class MaskProperties { public string EditMask { get; set; } }

    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public string NullText { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public void BeginInit() { }
        public void EndInit() { }
    }
    public class RepositoryItemCollection : Collection<RepositoryItem> { public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); } }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        /// <summary>
        /// The mask is only stored: DevExpress text editors restrict typed input to EditMask, while
        /// this stub accepts any text.
        /// </summary>
        public MaskProperties Mask { get; } = new MaskProperties();
    }
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        /// <summary>
        /// Only ComboBoxEdit reads TextEditStyle here. In DevExpress, a ButtonEdit set to
        /// HideTextEditor or DisableTextEditor also stops typing into its text.
        /// </summary>
        public TextEditStyles TextEditStyle { get; set; }
    }
    public class RepositoryItemComboBox : RepositoryItemButtonEdit { public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection(); }
    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit { public bool IsFloatValue { get; set; } = true; }
    public class RepositoryItemDateEdit : RepositoryItemButtonEdit { public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit(); }
    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        object m_DataSource; internal Action Changed;
        public object DataSource { get => m_DataSource; set { m_DataSource = value; Changed?.Invoke(); } }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }

        /// <summary>The DisplayMember of the DataSource row whose ValueMember equals value; NullText when none does.</summary>
        public string GetDisplayText(object value)
        {
            if (!(ListBindingHelper.GetList(DataSource) is System.Collections.IList list)) return Convert.ToString(value);
            var props = ListBindingHelper.GetListItemProperties(list);
            PropertyDescriptor vp = props.Find(ValueMember ?? "", true), dp = props.Find(DisplayMember ?? "", true);
            foreach (var item in list)
                if (vp != null && Convert.ToString(vp.GetValue(item)) == Convert.ToString(value)) return Convert.ToString(dp?.GetValue(item) ?? item);
            return NullText ?? "";
        }
    }
    public class RepositoryItemCheckEdit : RepositoryItem { }
    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }
    public class RepositoryItemProgressBar : RepositoryItem { }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A text box whose EditValue is the value last set or the text typed.</summary>
    public class TextEdit : TextBox
    {
        object m_Value; bool m_Setting;
        public TextEdit() { TextChanged += (s, e) => { if (m_Setting) return; m_Value = Text; EditValueChanged?.Invoke(this, EventArgs.Empty); }; }
        public event EventHandler EditValueChanged;
        public object EditValue
        {
            get => m_Value;
            set
            {
                m_Setting = true;
                try { m_Value = value; Text = value == null || value == DBNull.Value ? "" : Properties.DisplayFormat.GetDisplayText(value); }
                finally { m_Setting = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public RepositoryItemTextEdit Properties => PropertiesCore;
        protected virtual RepositoryItemTextEdit PropertiesCore { get; } = new RepositoryItemTextEdit();
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
    }

    /// <summary>A text box with a button at its right that raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        readonly RepositoryItemButtonEdit m_Props = new RepositoryItemButtonEdit();
        public ButtonEdit()
        {
            // One fixed ellipsis button is shown whatever Properties.Buttons holds, and a click
            // reports the first entry. DevExpress draws one button for each entry, each in its own
            // Kind.
            var b = new Button { Text = "...", Dock = DockStyle.Right, Width = 22, Cursor = Cursors.Default };
            b.Click += (s, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs(m_Props.Buttons.FirstOrDefault() ?? new EditorButton()));
            Controls.Add(b);
        }
        public event ButtonPressedEventHandler ButtonClick;
        public new RepositoryItemButtonEdit Properties => m_Props;
        protected override RepositoryItemTextEdit PropertiesCore => m_Props;
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties.Items.Changed = () => { Items.Clear(); Items.AddRange(Properties.Items.ToArray()); };
            SelectedIndexChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
            TextChanged += (s, e) => { if (SelectedIndex < 0) EditValueChanged?.Invoke(this, EventArgs.Empty); };
        }
        public event EventHandler EditValueChanged;
        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();
        public object EditValue
        {
            get => SelectedItem ?? (string.IsNullOrEmpty(Text) ? null : Text);
            set { int i = value == null ? -1 : Items.IndexOf(value); if (i >= 0) SelectedIndex = i; else { SelectedIndex = -1; Text = value?.ToString() ?? ""; } }
        }
        protected override void OnCreateControl()
        {
            if (Properties.TextEditStyle == TextEditStyles.DisableTextEditor && DropDownStyle != ComboBoxStyle.DropDownList) DropDownStyle = ComboBoxStyle.DropDownList;
            base.OnCreateControl();
        }
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
    }

    public class SpinEdit : NumericUpDown
    {
        /// <summary>
        /// Fixed limits of plus or minus 999999999 apply here, and NumericUpDown throws for an
        /// EditValue beyond them; a DevExpress SpinEdit sets no limit by default.
        /// </summary>
        public SpinEdit() { Minimum = -999999999; Maximum = 999999999; ValueChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty); }
        public event EventHandler EditValueChanged;
        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();
        public object EditValue { get => Value; set => Value = value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value); }
        protected override void OnCreateControl()
        {
            DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
            base.OnCreateControl();
        }
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
    }

    /// <summary>A date picker whose EditValue may be null (then it shows no text).</summary>
    public class DateEdit : DateTimePicker
    {
        bool m_Null = true;
        public DateEdit() { Format = DateTimePickerFormat.Custom; CustomFormat = " "; ValueChanged += (s, e) => { SetNull(false); EditValueChanged?.Invoke(this, EventArgs.Empty); }; }
        /// <summary>
        /// The date always shows as day/month/year here; a DevExpress DateEdit formats it by the
        /// current culture's short date pattern by default.
        /// </summary>
        void SetNull(bool isNull) { m_Null = isNull; CustomFormat = isNull ? " " : "dd/MM/yyyy"; }
        public event EventHandler EditValueChanged;
        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();
        public object EditValue
        {
            get => m_Null ? null : (object)Value;
            set { if (value == null || value == DBNull.Value) { SetNull(true); EditValueChanged?.Invoke(this, EventArgs.Empty); } else { DateTime = Convert.ToDateTime(value); } }
        }
        public DateTime DateTime { get => m_Null ? DateTime.MinValue : Value; set { bool same = !m_Null && Value == value; Value = value; SetNull(false); if (same) EditValueChanged?.Invoke(this, EventArgs.Empty); } }
        public override string Text { get => m_Null ? "" : Value.ToString("dd/MM/yyyy"); set => base.Text = value; }
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
    }

    public class LookUpEdit : ComboBox
    {
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            SelectedValueChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
            // Only assigning Properties.DataSource rebinds the list here. DisplayMember or
            // ValueMember changed afterwards are not applied, unlike DevExpress. The drop-down is
            // a plain list, not the lookup's popup with columns.
            Properties.Changed = () => { DataSource = null; DisplayMember = Properties.DisplayMember; ValueMember = Properties.ValueMember; DataSource = Properties.DataSource; };
        }
        public event EventHandler EditValueChanged;
        public RepositoryItemLookUpEdit Properties { get; } = new RepositoryItemLookUpEdit();
        public object EditValue { get => SelectedValue; set => SelectedValue = value; }
        public object MenuManager { get; set; }
        public object StyleController { get; set; }
    }

    public class SimpleButton : Button { public object StyleController { get; set; } }
    public class LabelControl : Label { public LabelControl() { AutoSize = true; } public object StyleController { get; set; } }
    public class PanelControl : Panel, ISupportInitialize { public void BeginInit() { } public void EndInit() { } }
    public class SplitContainerControl : SplitContainer { }

    public class ProgressBarControl : ProgressBar
    {
        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();
        public object EditValue { get => Value; set => Value = Math.Max(Minimum, Math.Min(Maximum, (int)Convert.ToDouble(value ?? 0))); }
    }
}
