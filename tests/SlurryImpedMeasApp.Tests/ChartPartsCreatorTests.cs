using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using SlurryImpedMeasApp;
using Xunit;

public class ChartPartsCreatorTests
{
    // A chart with Y (Axes[0]) and X (Axes[1]) axes and one scatter series at (1,1), (2,2).
    private static CChartPartsCreator ScatterChart()
    {
        var chart = new CChartPartsCreator();
        chart.CreateModelBase();
        chart.AddAxis(chart.CreateAxisLine(AxisPosition.Left, "Y"));
        chart.AddAxis(chart.CreateAxisLine(AxisPosition.Bottom, "X"));
        var seri = chart.CreateSeriesScatter("s", 0);
        seri.Points.AddRange(new[] { new ScatterPoint(1, 1), new ScatterPoint(2, 2) });
        chart.AddSeris(seri);
        return chart;
    }

    [Fact]
    public void FittingWithoutRangesAfterAFixedRangeAutoScalesTheAxesAgain()
    {
        var chart = ScatterChart();
        chart.FitPlotArea(new CRangeValue<double>(0, 100), new CRangeValue<double>(0, 100), false, false, false);
        chart.FitPlotArea(null, null, false, false, false);

        ((IPlotModel)chart.TargetModel).Update(true);

        Assert.InRange(chart.TargetModel.Axes[1].ActualMaximum, 2, 3);
        Assert.InRange(chart.TargetModel.Axes[0].ActualMaximum, 2, 3);
    }
}
