/*
 * Hosts one DevExpress chart, created with no series, in a Windows Forms user control; the
 * constructor runs the designer setup, and disposal frees designer components first.
 */
using Microsoft.VisualBasic.CompilerServices;
using DevExpress.XtraCharts;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.Satelites.AuditaNet.WinForms
{
	[DesignerGenerated()]
	public class UserControl1 : UserControl
	{

		private System.ComponentModel.IContainer components;

		public UserControl1()
		{
			InitializeComponent();
		}

		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
					components.Dispose();
			}
			finally
			{
				// In finally so the base control's cleanup still runs if disposing the components
				// throws.
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			ChartControl1 = new ChartControl();
			((ISupportInitialize)ChartControl1).BeginInit();
			SuspendLayout();
			((ChartElementNamed)ChartControl1.Legend).Name = "Default Legend";
			ChartControl1.Location = new Point(58, 48);
			ChartControl1.Name = "ChartControl1";
			ChartControl1.SeriesSerializable = new Series[] {  };
			ChartControl1.Size = new Size(300, 200);
			ChartControl1.TabIndex = 0;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(ChartControl1);
			Name = "UserControl1";
			((ISupportInitialize)ChartControl1).EndInit();
			ResumeLayout(false);
		}
		/// <summary>
		/// The synchronized setter locks the instance while assigning.
		/// </summary>
		internal virtual ChartControl ChartControl1 { get; [MethodImpl(MethodImplOptions.Synchronized)]
set; }
	}
}
