// Stand-in for DevExpress WinForms (DevExpress.XtraSplashScreen): a small wait window with a caption and a
// description, shown on the calling thread.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : Component
    {
        Form m_Form; Label m_Caption, m_Description; readonly Form m_Parent;
        public SplashScreenManager() { }
        /// <summary>
        /// The splash form type and fade flags are ignored, so every window is the same built-in
        /// wait form; DevExpress instead shows an instance of the type it is given.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut) { m_Parent = parentForm; }
        public SplashScreenManager(IContainer container) { container?.Add(this); }

        /// <summary>The manager of the window opened by ShowForm.</summary>
        public static SplashScreenManager Default { get; private set; }
        public static void ShowForm(Type splashFormType) => ShowForm(null, splashFormType, false, false, false);
        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (Default != null && Default.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("Splash Form has already been opened.");
                return;
            }
            Default = new SplashScreenManager(parentForm, splashFormType, useFadeIn, useFadeOut);
            Default.ShowWaitForm();
        }
        public static void CloseForm() => CloseForm(false);
        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            if (Default == null || !Default.IsSplashFormVisible) { if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("Splash Form was not opened."); return; }
            Default.CloseWaitForm(); Default = null;
        }

        public bool IsSplashFormVisible => m_Form != null && m_Form.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible) return;
            m_Form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedSingle, ControlBox = false, ShowInTaskbar = false, TopMost = true,
                StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(300, 70), Text = ""
            };
            m_Caption = new Label { Text = "Por favor espere", Location = new Point(12, 10), AutoSize = true, Font = new Font(m_Form.Font, FontStyle.Bold) };
            m_Description = new Label { Text = "Cargando...", Location = new Point(12, 36), Size = new Size(276, 20) };
            m_Form.Controls.Add(m_Caption); m_Form.Controls.Add(m_Description);
            m_Form.Show();
            Refresh();
        }
        public void CloseWaitForm() { m_Form?.Close(); m_Form?.Dispose(); m_Form = null; }
        public void SetWaitFormCaption(string caption) { if (m_Caption != null) { m_Caption.Text = caption; Refresh(); } }
        public void SetWaitFormDescription(string description) { if (m_Description != null) { m_Description.Text = description; Refresh(); } }
        /// <summary>
        /// Because the window lives on the caller's thread, DoEvents pumps messages here so it can
        /// repaint between steps of the caller's work; DevExpress runs its splash forms on a thread
        /// of their own.
        /// </summary>
        void Refresh() { m_Form?.Refresh(); Application.DoEvents(); }
        protected override void Dispose(bool disposing) { if (disposing) CloseWaitForm(); base.Dispose(disposing); }
    }
}
