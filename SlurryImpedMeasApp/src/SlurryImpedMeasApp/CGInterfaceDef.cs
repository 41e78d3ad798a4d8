/*
 * Small contracts used across screens: a page name, a close hook, XML read and write with bool
 * results plus Initialize, and index-based lookups returning value tuples for chart series and
 * OxyPlot scatter points.
 */
namespace SlurryImpedMeasApp
{
    internal interface IBasePage
    {
        string PageName { get; }
    }

    public interface IChartStorage
    {
        (double, double, double) GetMeasData(int index);
        (double, double, double) GetFittingData(int index);
        (double, double, double) GetRelaxPeakData(int index);
    }

    internal interface ICloseable
    {
        void Close();
    }

    public interface ID2ScatterPlotStorage
    {
        (string, double, double) GetAnalysisData(OxyPlot.Series.ScatterSeries series, int index);
    }

    public interface IDataCommon
    {
        void Initialize();
        bool ReadXml(string path);
        bool WriteXml(string path);
    }
}
