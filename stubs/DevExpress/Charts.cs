// Stand-in for DevExpress WinForms (DevExpress.XtraCharts): a chart control holding its legend and series.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraCharts
{
    public class ChartElementNamed { public string Name { get; set; } }
    public class Legend : ChartElementNamed { }
    public class Series : ChartElementNamed { }

    /// <summary>
    /// Only Legend and Series are kept here; DevExpress charts also hold diagrams, titles and
    /// appearance settings.
    /// </summary>
    public class ChartControl : Control, ISupportInitialize
    {
        public ChartControl() { BackColor = Color.White; }
        public Legend Legend { get; } = new Legend();
        public List<Series> Series { get; } = new List<Series>();
        public Series[] SeriesSerializable { get => Series.ToArray(); set { Series.Clear(); if (value != null) Series.AddRange(value); Invalidate(); } }
        public void BeginInit() { }
        public void EndInit() => Invalidate();
    }
}
