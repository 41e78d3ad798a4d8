/*
 * Shows a two-axis scatter chart built with OxyPlot. Each DataSeries2D kept in m_data is paired in
 * m_seriesTable with the ScatterSeries that draws it. Add and Delete keep the list, the table and
 * the plot model in step, and both end by calling UpdatePoints. UpdatePoints rebuilds every drawn
 * point list from its data series and refits both axes to the finite points, with a margin. Copy
 * adds another chart's series objects here, so the two charts share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRALIX.Helper;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 2D散布図用のViewModelクラス: one scatter series per DataSeries2D, on two linear axes.
    /// </summary>
    public class CD2ScatterPlotViewModel : CNotificationObject
    {
        /// <summary>
        /// Space added around the data on each side, as a part of the data span.
        /// </summary>
        private const double CHART_RANGE_MARGIN = 0.1;

        private readonly string LOG_MOD_NAME = "";
        private readonly CLocalLogWrapper m_wlog;
        private readonly CChartPartsCreator m_chartCreator = new CChartPartsCreator();
        private readonly Data2D m_data = new Data2D();
        /// <summary>
        /// Links each data series to its drawn OxyPlot series, so Delete and UpdateTitle can find
        /// the ScatterSeries to change.
        /// </summary>
        private readonly Dictionary<DataSeries2D, ScatterSeries> m_seriesTable = new Dictionary<DataSeries2D, ScatterSeries>();
        private PlotModel m_plotModel2D = null;
        private PlotController m_plotController2D = null;

        /// <summary>
        /// チャート
        /// </summary>
        public PlotModel PlotModel2D
        {
            get { return m_plotModel2D; }
            private set { SetProperty(ref m_plotModel2D, value); }
        }

        /// <summary>
        /// 操作キー
        /// </summary>
        public PlotController PlotController2D
        {
            get { return m_plotController2D; }
            private set { SetProperty(ref m_plotController2D, value); }
        }

        /// <summary>
        /// 2D散布図データ
        /// </summary>
        public Data2D PlotDatas
        {
            get { return m_data; }
        }

        public string AxisXName { get; }

        public string AxisYName { get; }

        /// <summary>
        /// The chart, its two axes and the zoom controller are built once here; later calls only
        /// add, remove or refill series.
        /// </summary>
        public CD2ScatterPlotViewModel(string title, string axisXName, string axisYName)
        {
            LOG_MOD_NAME = GetType().Name;
            m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
            AxisXName = axisXName;
            AxisYName = axisYName;

            // Axes[0] is Y and Axes[1] is X, the order CChartPartsCreator.FitPlotArea expects.
            m_chartCreator.CreateModelBase();
            m_chartCreator.AddAxis(m_chartCreator.CreateAxisLine(AxisPosition.Left, axisYName));
            m_chartCreator.AddAxis(m_chartCreator.CreateAxisLine(AxisPosition.Bottom, axisXName));
            m_chartCreator.SetTitle(title);
            PlotModel2D = m_chartCreator.TargetModel;
            PlotController2D = m_chartCreator.CreateController(CChartPartsCreator.E_SW_ZOOM_TYPE.E_ZOOM_DEFALT);
        }

        /// <summary>
        /// チャートのタイトル
        /// </summary>
        public string GetTitle()
        {
            return PlotModel2D.Title;
        }

        /// <summary>
        /// 指定のチャートから系列をコピーします (the series objects are shared).
        /// </summary>
        public void Copy(CD2ScatterPlotViewModel src)
        {
            // The DataSeries2D objects are shared, not duplicated, so a name set through
            // UpdateTitle here changes series.Name for the other chart too, but only this chart's
            // drawn title.
            foreach (DataSeries2D series in src.PlotDatas.Series)
            {
                Add(series);
            }
        }

        /// <summary>
        /// 系列データを追加します。
        /// </summary>
        public void Add(DataSeries2D series)
        {
            try
            {
                // Adding a series that is already present does nothing, so calling Copy twice from
                // the same source adds nothing new.
                if (m_data.Series.Contains(series))
                {
                    return;
                }
                // The OxyPlot series is created before either collection changes, so a throw here
                // leaves m_data and m_seriesTable unchanged.
                ScatterSeries oxySeries = m_chartCreator.CreateSeriesScatter(series.Name, -1, series.ColorCode);
                m_data.Series.Add(series);
                // Dictionary.Add throws on a duplicate key; the Contains check above prevents that
                // as long as m_data and the table hold the same series.
                m_seriesTable.Add(series, oxySeries);
                m_chartCreator.AddSeries(oxySeries);
                UpdatePoints();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 系列データを削除します。
        /// </summary>
        public void Delete(DataSeries2D series)
        {
            try
            {
                // Removing a series that is not present is a no-op, but the points and axes are
                // still refit below.
                m_data.Series.Remove(series);
                if (m_seriesTable.TryGetValue(series, out ScatterSeries oxySeries))
                {
                    PlotModel2D.Series.Remove(oxySeries);
                    m_seriesTable.Remove(series);
                }
                UpdatePoints();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 系列データのタイトルを変更します。
        /// </summary>
        public void UpdateTitle(DataSeries2D series, string name)
        {
            series.Name = name;
            if (m_seriesTable.TryGetValue(series, out ScatterSeries oxySeries))
            {
                oxySeries.Title = name;
                // Only a label changed, so the points and axis ranges are not recomputed.
                m_chartCreator.Disp(false);
            }
        }

        /// <summary>
        /// データをチャートに反映し、描画範囲をデータに合わせます。
        /// Points with a non-finite coordinate are not drawn.
        /// </summary>
        public void UpdatePoints()
        {
            try
            {
                // A full rebuild: every series is cleared and refilled on each call, so the cost
                // grows with the total point count of all series.
                foreach (KeyValuePair<DataSeries2D, ScatterSeries> map in m_seriesTable)
                {
                    map.Value.Points.Clear();
                    map.Value.Points.AddRange(map.Key.Points.Where(p => IsFinite(p.X) && IsFinite(p.Y))
                                                            .Select(p => new ScatterPoint(p.X, p.Y)));
                }

                // The axis ranges cover all series together, not each series apart.
                List<DataPoint2D> points = m_data.Series.SelectMany(s => s.Points).Where(p => IsFinite(p.X) && IsFinite(p.Y)).ToList();
                // When no finite point exists, both ranges are null and go to FitPlotArea that
                // way.
                CRangeValue<double> rangeX = points.Any() ? CalcRange(points.Min(p => p.X), points.Max(p => p.X)) : null;
                CRangeValue<double> rangeY = points.Any() ? CalcRange(points.Min(p => p.Y), points.Max(p => p.Y)) : null;
                m_chartCreator.FitPlotArea(rangeX, rangeY, false, false, false, PlotModel2D);
                m_chartCreator.Disp(true);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// Widens the data range by the margin on each side; a flat range gets a span of one tenth
        /// of its value (or 1 around zero).
        /// </summary>
        private static CRangeValue<double> CalcRange(double min, double max)
        {
            // Flat range example: min = max = 5 gives half = 0.25 and [4.75, 5.25], then a margin
            // of 0.05 gives [4.7, 5.3]. With min = max = 0 the result is [-0.6, 0.6]. A normal
            // range 0..10 becomes [-1, 11].
            if (max - min <= 0)
            {
                double half = ((Math.Abs(max) > 0) ? Math.Abs(max) / 10 : 1) / 2;
                min -= half;
                max += half;
            }
            double margin = (max - min) * CHART_RANGE_MARGIN;
            return new CRangeValue<double>(min - margin, max + margin);
        }

        private static bool IsFinite(double value)
        {
            // Drops NaN and both infinities; such points would wreck the min/max range.
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
