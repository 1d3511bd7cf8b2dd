/*
 * Builds a fixed 320×70 bordered panel with a bold caption label above a description label and
 * adds it, hidden, to the owner's controls. Show centres the panel in the owner's client area,
 * raises it above sibling controls and repaints it immediately. SetDescription and Hide act on
 * that same panel, and the shown code never removes it from the owner.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace LORVAVEX.PROCNASA.Controls
{
    /// <summary>A "please wait" panel with a caption and a description, shown over the middle of its owner.</summary>
    public class CTRL_LoadingSplash
    {
        public enum eLoadingType { ePanel }

        readonly Control m_Owner;
        readonly Panel m_Panel = new Panel { Size = new Size(320, 70), BorderStyle = BorderStyle.FixedSingle, BackColor = SystemColors.Window, Visible = false };
        readonly Label m_Caption = new Label { Dock = DockStyle.Top, Height = 30, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        readonly Label m_Description = new Label { Dock = DockStyle.Fill };

        public CTRL_LoadingSplash(Control owner) : this(owner, eLoadingType.ePanel, HorzAlignment.Center) { }

        public CTRL_LoadingSplash(Control owner, eLoadingType type, HorzAlignment alignment)
        {
            m_Owner = owner;
            // Near maps to left and Far to right. Center, and any other value, gives centred text
            // on both labels.
            var align = alignment == HorzAlignment.Near ? ContentAlignment.MiddleLeft : alignment == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
            m_Caption.TextAlign = m_Description.TextAlign = align;
            // WinForms docks the last-added control first. Adding the description before the
            // caption lets the top-docked caption take its 30 pixels, and the Fill description
            // takes the rest.
            m_Panel.Controls.Add(m_Description);
            m_Panel.Controls.Add(m_Caption);
            owner.Controls.Add(m_Panel);
        }

        public void Show(string caption, string description)
        {
            m_Caption.Text = caption;
            m_Description.Text = description;
            // Centring uses the owner's size at this moment, so an 800×600 client puts the panel
            // at (240, 265). A later resize does not move it.
            m_Panel.Location = new Point((m_Owner.ClientSize.Width - m_Panel.Width) / 2, (m_Owner.ClientSize.Height - m_Panel.Height) / 2);
            m_Panel.Visible = true;
            m_Panel.BringToFront();
            // Refresh paints at once, so the text appears even when the UI thread goes straight on
            // to busy work after Show.
            m_Panel.Refresh();
        }

        public void SetDescription(string description) { m_Description.Text = description; m_Panel.Refresh(); }

        public void Hide() => m_Panel.Visible = false;
    }
}
