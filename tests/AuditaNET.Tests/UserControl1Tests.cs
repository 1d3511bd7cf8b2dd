/*
 * Builds a UserControl1 and checks that its only child is a ChartControl named "ChartControl1",
 * that its legend is named "Default Legend", and that it has no series.
 */
using DevExpress.XtraCharts;
using LORVAVEX.MINETRA.Satelites.AuditaNet.WinForms;
using Xunit;

namespace AuditaNET.Tests
{
    public class UserControl1Tests
    {
        [Fact]
        public void TheControlHoldsItsChartWithTheDefaultLegend()
        {
            using (var control = new UserControl1())
            {
                var chart = Assert.IsType<ChartControl>(Assert.Single(control.Controls));
                Assert.Equal("ChartControl1", chart.Name);
                Assert.Equal("Default Legend", ((ChartElementNamed)chart.Legend).Name);
                Assert.Empty(chart.Series);
            }
        }
    }
}
