/*
 * Builds small OxyPlot charts through CChartPartsCreator and checks four behaviours: axis fitting,
 * error-series colouring, clearing, and refusing scatter points in an error-bar slot. The tests
 * read series back from TargetModel.Series in the order they were added. They also read axes by
 * position: 0 for Y and 1 for X.
 */
using System.Collections.Generic;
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
        // Creates the model that the axis and series calls below add to.
        chart.CreateModelBase();
        chart.AddAxis(chart.CreateAxisLine(AxisPosition.Left, "Y"));
        chart.AddAxis(chart.CreateAxisLine(AxisPosition.Bottom, "X"));
        var seri = chart.CreateSeriesScatter("s", 0);
        seri.Points.AddRange(new[] { new ScatterPoint(1, 1), new ScatterPoint(2, 2) });
        chart.AddSeries(seri);
        return chart;
    }

    // An error-bar series in slot 0, followed by the scatter series in slot 1.
    private static CChartPartsCreator ErrorAndScatterChart()
    {
        var chart = new CChartPartsCreator();
        chart.CreateModelBase();
        var err = chart.CreateScatterErrorSeries(5, "e");
        err.Points.Add(new ScatterErrorPoint(1, 1, 0.1, 0.1));
        chart.AddErrorSeries(err);
        var seri = chart.CreateSeriesScatter("s", 1);
        seri.Points.Add(new ScatterPoint(1, 1));
        chart.AddSeries(seri);
        return chart;
    }

    [Fact]
    public void FittingWithoutRangesAfterAFixedRangeAutoScalesTheAxesAgain()
    {
        var chart = ScatterChart();
        // A fixed 0 to 100 range is applied first. Null ranges must then drop those limits so the
        // axes scale to the data again.
        chart.FitPlotArea(new CRangeValue<double>(0, 100), new CRangeValue<double>(0, 100), false, false, false);
        chart.FitPlotArea(null, null, false, false, false);

        ((IPlotModel)chart.TargetModel).Update(true);

        // Actual maxima are computed only by the update above. The data reach 2, so a value
        // between 2 and 3 allows for auto-scale padding but excludes the old limit of 100.
        Assert.InRange(chart.TargetModel.Axes[1].ActualMaximum, 2, 3);
        Assert.InRange(chart.TargetModel.Axes[0].ActualMaximum, 2, 3);
    }

    [Fact]
    public void ErrorSeriesTakesThePaletteColourWhenNoColourTextIsGiven()
    {
        // With an empty colour text, both the marker fill and the error-bar colour must come from
        // the palette.
        var seri = new CChartPartsCreator().CreateScatterErrorSeries(5, "t", 1, "");

        Assert.Equal(OxyColor.Parse("#0080FF"), seri.MarkerFill);
        Assert.Equal(OxyColor.Parse("#0080FF"), seri.ErrorBarColor);
    }

    [Fact]
    public void ClearPlotsEmptiesErrorAndScatterSeries()
    {
        var chart = ErrorAndScatterChart();

        chart.ClearPlots();

        // Clearing empties the points of both series types but leaves the series themselves in
        // their slots.
        Assert.Empty(((ScatterErrorSeries)chart.TargetModel.Series[0]).Points);
        Assert.Empty(((ScatterSeries)chart.TargetModel.Series[1]).Points);
    }

    [Fact]
    public void AddingScatterPointsToAnErrorSeriesSlotIsRefused()
    {
        var chart = ErrorAndScatterChart();

        // Slot 0 holds the error series, so both the single-point call and the list call return
        // false, and the one existing error point stays.
        Assert.False(chart.AddPlot(0, new ScatterPoint(2, 2)));
        Assert.False(chart.RegistPlots(0, new List<ScatterPoint> { new ScatterPoint(2, 2) }));
        Assert.Single(((ScatterErrorSeries)chart.TargetModel.Series[0]).Points);
    }
}
