/*
 * Shows error-bar data series as a category scatter chart with OxyPlot. Each added data series
 * becomes one ScatterErrorSeries, and its position in the model's series list is both its X
 * category slot and the index of its axis label. Add, Delete, UpdateTitle and UpdatePoints copy
 * points from the data series into the OxyPlot series. They then rebuild the category labels,
 * recompute the axis ranges from all points and redraw through the chart-parts helper. The label
 * angle (0°, 45° or 90°) is chosen by comparing measured label text against the plot width, and
 * ReflectPlotArea, called from the view, repeats that choice when the width or X span changes,
 * throttled by two stopwatches. m_data.Series and m_seriesTable are changed together, and the
 * chart buttons are enabled only while at least one series is shown.
 */
using GALRALIX.Helper;
using DS.Tools;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// EBar散布図用のViewModelクラス
    /// </summary>
    public class CEBarScatterPlotViewModel : CNotificationObject
    {
        //***************************************************************************
        //  定数定義
        //***************************************************************************
        /// <summary>
        /// チャートの初期描画エリアサイズ
        /// </summary>
        private static readonly OxyPlot.OxyThickness PLOT_AREA_MARGIN = new OxyThickness(Double.NaN, -(14 - 12), 4, Double.NaN);

        /// <summary>
        /// チャートの初期描画エリア（余白を含む）の余白
        /// </summary>
        private readonly OxyPlot.OxyThickness PLOT_AREA_PADDING = new OxyThickness(4, 6, 6, 4);

        /// <summary>
        /// タイトル部のフォントサイズ
        /// </summary>
        private const double TITLE_FONT_SIZE = 13;

        /// <summary>
        /// タイトル部のフォント太さ
        /// </summary>
        private const double TITLE_FONT_WEIGHT = 600;

        /// <summary>
        /// ERRORBAR先端線の長さ
        /// </summary>
        private const double ERROR_BAR_STOP_WIDTH = 5;

        /// <summary>
        /// PlotArea左側余白の初期値
        /// </summary>
        private const double PLOT_AREA_MARGIN_DEFAULT_LEFT = Double.NaN;

        /// <summary>
        /// 軸ラベルをデータ元（1）IDをただ示すために使用する軸ラベルの下側余白最低値
        /// </summary>
        private const double PLOT_AREA_MARGIN_BOTTOM_MIN = 58;

        /// <summary>
        /// チャートのX軸各データ点間が許可する最大値と実データの最大値との差の割合（1.0+10%＝1.1)
        /// </summary>
        private const double CHART_AREA_MARGIN_RATE = 20;

        /// <summary>
        /// チャートの値描画最少値値以上
        /// </summary>
        private const double CHART_MIN_POSITIVE = 1.00E-24;

        /// <summary>
        /// 1.0以下の値を十分に描画可能なY方向値の最大レンジ値（億）
        /// </summary>
        private const double XY_VALUE_RANGE_NG_BELOW_1 = 1.0E+10;

        /// <summary>
        /// 軸ラベルが一つのアイテムが横に並んで描画できるか計算する時の間隔サイズ
        /// </summary>
        private const double X_VAL_LABEL_ONE_ITEM_MARGIN = 4.0;
        /// <summary>
        /// X軸ラベルの角度（通常表示）
        /// </summary>
        private const double X_VAL_LABEL_ANGLE_NORMAL = 0;
        /// <summary>
        /// X軸ラベルの角度（横長表示時1）
        /// </summary>
        private const double X_VAL_LABEL_ANGLE_NARROW1 = 45;
        /// <summary>
        /// X軸ラベルの角度（横長表示時2）
        /// </summary>
        private const double X_VAL_LABEL_ANGLE_NARROW2 = 90;

        /// <summary>
        /// 横長表示時1のX軸左マージン調整幅
        /// </summary>
        private const double X_ANGLE_NARROW1_PADDING_RIGHT = 14.0;

        /// <summary>
        /// AutoUpdate移行のMain XAML表示対応 待機時間[ms]
        /// (XAML生成の完了前に、チャート描画が行われると、画素不整合が発生する事があるので対応する。)
        /// </summary>
        private const double REFLECT_PLOTAREA_WAIT_TIME_MS = 100;

        /// <summary>
        /// 起動からの連続描画にて、自動的に座標軸サイズ(プロットサイズ)を調整しなくなるまでの時間[ms]
        /// </summary>
        private const double REFLECT_PLOTAREA_UNLIMITED_TIME_MS = 1000;


        //***************************************************************************
        //  プロパティ
        //***************************************************************************
        /// <summary>
        /// チャートを設定・参照します。
        /// </summary>
        public OxyPlot.PlotModel PlotModelEBar
        {
            get { return m_plotModelEBar; }
            set
            {
                m_plotModelEBar = value;
                // Notification is raised on every assignment, even when the same model is assigned
                // again.
                NotifyPropertyChanged(nameof(PlotModelEBar));
            }
        }

        /// <summary>
        /// 操作キーを設定・参照します。
        /// </summary>
        public OxyPlot.PlotController PlotControllerEBar
        {
            get { return m_plotControllerEBar; }
            set
            {
                m_plotControllerEBar = value;
                NotifyPropertyChanged(nameof(PlotControllerEBar));
            }
        }

        /// <summary>
        /// EBar散布図データを参照します。
        /// </summary>
        public DataEBar PlotDatas
        {
            // Returns the held data object itself; Copy uses this to read the series of another
            // instance.
            get { return m_data; }
        }

        /// <summary>
        /// チャート内のボタン利用可不可を参照します。
        /// </summary>
        public bool IsEnableButtons
        {
            get { return m_isEnableButtons; }
            set
            {
                m_isEnableButtons = value;
                NotifyPropertyChanged(nameof(IsEnableButtons));
            }
        }

        /// <summary>
        /// 拡大ボタンの表示可不可を参照します。
        /// </summary>
        public bool IsDispExpansionButton
        {
            get { return m_isDispExpansionButton; }
            set
            {
                m_isDispExpansionButton = value;
                NotifyPropertyChanged(nameof(IsDispExpansionButton));
            }
        }

        //***************************************************************************
        //  内部参照
        //***************************************************************************
        /// <summary>
        /// ログのモジュール名
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// ログ
        /// </summary>
        CLocalLogWrapper m_wlog = null;

        /// <summary>
        /// チャート生成モジュール
        /// </summary>
        CChartPartsCreator m_chartCreator = null;


        /// <summary>
        /// X軸の制御
        /// </summary>
        private OxyPlot.Axes.CategoryAxis m_axisX = null;

        /// <summary>
        /// Y軸の制御
        /// </summary>
        private OxyPlot.Axes.LinearAxis m_axisY = null;

        /// <summary>
        /// X軸数値に指数（SIPrefixes）を含めるか否か
        /// </summary>
        private bool m_isUseSIPrefixsX = false;

        /// <summary>
        /// Y軸数値に指数（SIPrefixes）を含めるか否か
        /// </summary>
        private bool m_isUseSIPrefixsY = false;

        /// <summary>
        /// X軸ラベルの表示角度が45度以上になった時、余白調整を行うか否か
        /// </summary>
        private bool m_isAdjustRightPadding = false;

        /// <summary>
        /// 最後に反映を行ったチャートの描画エリア情報
        /// </summary>
        private OxyRect m_chartPlotArea;

        /// <summary>
        /// X軸のラベル表示の角度
        /// </summary>
        private double m_axisXAngle = 0;

        /// <summary>
        /// 現在のX軸の軸レンジ状態(最大値 - 最小値)
        /// </summary>
        private double m_dispXRange = 0;

        /// <summary>
        /// 現在のPlotWidth状態
        /// </summary>
        private double m_dispPlotWidth = 0;

        /// <summary>
        /// チャート内のボタン利用可否
        /// </summary>
        private bool m_isEnableButtons = false;

        //***************************************************************************
        //  内部変数
        //***************************************************************************
        /// <summary>
        /// チャートのモデルデータ
        /// </summary>
        private OxyPlot.PlotModel m_plotModelEBar = new OxyPlot.PlotModel();

        /// <summary>
        /// チャートの操作機能
        /// </summary>
        private PlotController m_plotControllerEBar = new PlotController();


        /// <summary>
        /// EBar散布図に表示するデータ
        /// </summary>
        private DataEBar m_data = new DataEBar();


        /// <summary>
        /// EBar散布図を構成する系列データ
        /// </summary>
        private Dictionary<DataSeriesEBar, ScatterErrorSeries> m_seriesTable = new Dictionary<DataSeriesEBar, ScatterErrorSeries>();

        /// <summary>
        /// チャート拡大表示ボタン表示可否
        /// </summary>
        private bool m_isDispExpansionButton = true;

        /// <summary>
        /// チャートのホームタイトル
        /// </summary>
        private string m_title = "";

        /// <summary>
        /// チャートのプロットエリアの余白
        /// </summary>
        private OxyThickness m_plotAreaMargin = PLOT_AREA_MARGIN;

        /// <summary>
        /// XAML状態監視 経過時間計測用制御
        /// </summary>
        private Stopwatch m_swLayoutUpdate = new Stopwatch();

        /// <summary>
        /// XAML状態監視 制限時間無し監視
        /// </summary>
        private Stopwatch m_swUnlimitedLayoutUpdate = new Stopwatch();

        //***************************************************************************
        //  コンストラクタ
        //***************************************************************************
        /// <summary>
        /// プライベートコンストラクタ。
        /// </summary>
        private CEBarScatterPlotViewModel()
        {
            // Uses the runtime type name, so a derived class logs under its own name.
            LOG_MOD_NAME = GetType().Name;
            m_wlog = new CLocalLogWrapper(LOG_MOD_NAME,
                    new E_LOG_ID[] { E_LOG_ID.APP });
            try
            {
                // Order matters: SetBase writes titles onto the axes that CreateChartBase adds,
                // and Initialize later uses m_chartCreator, which only exists after this call.
                CreateChartBase();
                SetBase("", "", "", false);
                // Starting this stopwatch opens the window right after construction in which
                // ReflectPlotArea runs its change check on every call without the 100 ms throttle.
                m_swUnlimitedLayoutUpdate.Start();
            }
            catch (Exception e)
            {
                // Construction failures are logged and rethrown, so no half-built view model is
                // returned.
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="title">名称</param>
        public CEBarScatterPlotViewModel(string title, bool isUseSIPrefixsX = false, bool isUseSIPrefixsY = false,
            bool isAdjustRightPadding = false, double plotAreaMarginLeft = Double.NaN) : this()
        {
            // Runs after the private constructor (this()), so the chart model, axes and creator
            // already exist when the title, flags and left margin are applied.
            Initialize(title, isUseSIPrefixsX, isUseSIPrefixsY, isAdjustRightPadding, plotAreaMarginLeft);
        }

        //***************************************************************************
        //  Method
        //***************************************************************************
        /// <summary>
        /// 指定のチャートからデータをコピーします。
        /// </summary>
        /// <param name="src">コピー元のEBar散布図ビューモデル</param>
        public void Copy(CEBarScatterPlotViewModel src)
        {
            // Add skips series that are already held, so copying the same source twice does not
            // create duplicate slots.
            foreach (var series in src.PlotDatas.Series)
            {
                Add(series);
            }
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="isUseSIPrefixsX">X軸数値に指数（SIPrefixes）を含めるか否か</param>
        /// <param name="isUseSIPrefixsY">Y軸数値に指数（SIPrefixes）を含めるか否か</param>
        /// <param name="isAdjustRightPadding">X軸ラベルの表示角度が45度以上になった時、余白調整を行うか否か</param>
        /// <param name="plotAreaMarginLeft">余白を微調整したい場合に指定</param>
        private void Initialize(string title, bool isUseSIPrefixsX = false, bool isUseSIPrefixsY = false, 
            bool isAdjustRightPadding = false, double plotAreaMarginLeft = Double.NaN)
        {
            // The title is kept in m_title for GetTitle and also set on the model, replacing the
            // empty title set by SetBase.
            m_title = PlotModelEBar.Title = title;
            m_isUseSIPrefixsX = isUseSIPrefixsX;
            m_isUseSIPrefixsY = isUseSIPrefixsY;

            m_isAdjustRightPadding = isAdjustRightPadding;
            // Because NaN never equals NaN, the default NaN left margin also takes this branch, so
            // the margin is rebuilt and re-applied even when unchanged.
            if (m_plotAreaMargin.Left != plotAreaMarginLeft)
            {
                // ラベル領域が必要なものは初期余白を変えて設定
                m_plotAreaMargin = new OxyThickness(plotAreaMarginLeft, m_plotAreaMargin.Top, m_plotAreaMargin.Right, m_plotAreaMargin.Bottom);
                // AdjustAxisXAngle re-applies m_plotAreaMargin whenever the angle returns to 0°,
                // so this left value is kept across angle changes.
                m_chartCreator.SetPlotMargins(m_plotAreaMargin);
            }

            // With no series yet, CalcChartRange gives a null X range and a 0..1 Y range, and
            // those are applied here.
            Fit();  // チャートの描画範囲を調整
            UpdateDisp(true);
        }

        /// <summary>
        /// 系列データを追加します。
        /// </summary>
        /// <param name="series">系列データ</param>
        public void Add(DataSeriesEBar series)
        {
            try
            {
                // A series already in the list is ignored, which also keeps m_seriesTable.Add from
                // getting a duplicate key.
                if (!m_data.Series.Contains(series))
                {
                    // The data list is extended before the plot series is built, because Fit
                    // inside AddPlotModelSeries computes ranges from m_data.Series.
                    m_data.Series.Add(series);
                    AddPlotModelSeries(series);
                    // Re-evaluated after each change so that the buttons turn on with the first
                    // series.
                    UpdateCaptureEnable();
                }
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// 系列データを削除します。
        /// </summary>
        /// <param name="series">系列データ</param>
        public void Delete(DataSeriesEBar series)
        {
            try
            {
                // Removing a series that is not held leaves the list unchanged, and
                // DeletePlotModelSeries then does nothing because it has no table entry; the
                // button state is still re-evaluated.
                m_data.Series.Remove(series);
                DeletePlotModelSeries(series);
                UpdateCaptureEnable();
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// 系列データのタイトルを変更します。
        /// </summary>
        /// <param name="series">系列データ</param>
        /// <param name="name">系列データのタイトル</param>
        public void UpdateTitle(DataSeriesEBar series, string name)
        {
            try
            {
                // The name is written to the data series first, because UpdateCategoryAxis takes
                // the label text from series.Name.
                series.Name = name;
                UpdatePlotModelSeriesName(series, name);
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// データをチャートに反映します。
        /// </summary>
        public void UpdatePoints()
        {
            try
            {
                // Exceptions from the refresh are logged and rethrown, as in the other public
                // mutators.
                UpdatePlotModel();
                UpdateCaptureEnable();
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// XAMLのレイアウトの更新準備中でないか確認し
        /// PlotModelのPlotAreaの情報を反映する
        /// Collection was modifiedの例外を防ぐ。
        /// </summary>
        public void ReflectPlotArea()
        {
            try
            {
                // For REFLECT_PLOTAREA_UNLIMITED_TIME_MS (1000 ms) after construction, every call
                // goes straight to the change check. For example, calls at 30 ms and 600 ms both
                // proceed, and the first call after 1000 ms stops this watch and still proceeds.
                if (m_swUnlimitedLayoutUpdate.IsRunning)
                {
                    if (m_swUnlimitedLayoutUpdate.ElapsedMilliseconds >= REFLECT_PLOTAREA_UNLIMITED_TIME_MS)
                    {
                        // 常時監視の時間制限の達した場合
                        // カウンタを停止して、連続描画中の範囲調整抑止を行わない様にする。
                        m_swUnlimitedLayoutUpdate.Stop();
                    }
                }
                else if (m_swLayoutUpdate.IsRunning
                    && m_swLayoutUpdate.ElapsedMilliseconds < REFLECT_PLOTAREA_WAIT_TIME_MS)
                {
                    // 準備中に移行してない場合にチャート描画能力超過による連続描画中無視設定が有効な場合
                    // 以下の処理を行わないこことして、PlotWidthの不整合によるExceptionを防ぐ
                    return;
                }
                // Reached either during the start-up window or once 100 ms have passed since the
                // last adjustment. Stopping the watch here means later calls are not throttled
                // until a detected change restarts it.
                m_swLayoutUpdate.Stop();

                // テキストに座標軸を表示制限を行うため、表示サイズで制限する。
                var chartPlotArea = PlotModelEBar.PlotArea;
                // 軸サイズは対象データ軸レンジ値の絶対値の差で参照する。
                var dispXRange = Math.Abs(m_axisX.ActualMaximum - m_axisX.ActualMinimum);
                // Work is done only when the model width or the X axis span differs from the last
                // reflected values. With both unchanged, the call just returns after stopping the
                // watch.
                if ((Math.Abs(m_dispPlotWidth - PlotModelEBar.Width) > 0)
                    || (m_dispXRange != dispXRange))
                {
                    m_dispPlotWidth = PlotModelEBar.Width;
                    // 該当処理により、m_chartPlotAreaがdouble.NaNになるので異常表示が出る可能性がある。
                    // 該当処理により、異常表示の可能性がある為、XAMLにてAutoUpdateさせるまでの間に
                    // 限りチャートの表示範囲値を変更する軸のラベル表示を行わない。
                    m_swLayoutUpdate.Restart();
                    // The Restart above opens a 100 ms window in which further calls return early.
                    // The angle is recalculated from the current plot-area width and span, and the
                    // chart is redrawn only if the angle changes.
                    AdjustAxisXAngle(chartPlotArea.Width, dispXRange, true);

                    m_chartPlotArea = new OxyRect(chartPlotArea.Left, chartPlotArea.Top,
                        chartPlotArea.Width, chartPlotArea.Height);
                    // Stored so the next call can compare against the span that was just handled.
                    m_dispXRange = dispXRange;
                }
            }
            catch (Exception ex)
            {
                // Unlike the public mutators, this method logs the error and swallows it, so
                // callers in the layout path never receive an exception from it.
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// チャートのタイトルを取得します。
        /// </summary>
        /// <returns>チャートのタイトル</returns>
        public string GetTitle()
        {
            return m_title;
        }

        //***************************************************************************
        //  プライベートメソッド
        //***************************************************************************
        /// <summary>
        /// チャートの基本部を作成します。
        /// </summary>
        private void CreateChartBase()
        {
            m_chartCreator = new CChartPartsCreator();
            // CreateModelBase is called before any axis is added, because the axes are added
            // through this same creator.
            m_chartCreator.CreateModelBase();

            // The Y axis is built by the creator with a "0.000" label format. The X axis is a
            // plain CategoryAxis made here, so its Labels list can be rebuilt directly by
            // UpdateCategoryAxis.
            m_axisY = m_chartCreator.CreateAxisLine(OxyPlot.Axes.AxisPosition.Left, "", false, "0.000", double.MinValue, 1.0, 4.0, false);
            m_axisX = new OxyPlot.Axes.CategoryAxis();
            m_axisX.Angle = 0;

            // The Y axis is added before X; SetBase relies on this order when it titles Axes[0] as
            // Y and Axes[1] as X.
            m_chartCreator.AddAxis(m_axisY);
            m_chartCreator.AddAxis(m_axisX);
            m_chartCreator.SetTitleFontSize(TITLE_FONT_SIZE, TITLE_FONT_WEIGHT);
            m_chartCreator.SetPadding(PLOT_AREA_PADDING);
            m_chartCreator.SetPlotMargins(m_plotAreaMargin);

            // The model and controller exposed to the view are the ones the creator built, and the
            // later padding, margin and display calls go through m_chartCreator.
            PlotModelEBar = m_chartCreator.TargetModel;
            PlotControllerEBar = m_chartCreator.CreateController(CChartPartsCreator.E_SW_ZOOM_TYPE.E_ZOOM_DEFALT);
        }

        /// <summary>
        /// チャートのタイトルや軸名称を変更します。
        /// </summary>
        /// <param name="title">チャートのタイトル</param>
        /// <param name="axisXName">X軸の名称</param>
        /// <param name="axisYName">Y軸の名称</param>
        /// <param name="isDispLegend">凡例の利用可否</param>
        private void SetBase(string title, string axisXName, string axisYName, bool isDispLegend)
        {
            try
            {
                // This also overwrites m_title; the constructor passes an empty title here, and
                // Initialize then sets the real one.
                m_title =PlotModelEBar.Title = title;

                // The guard skips axis naming if fewer than two axes exist, instead of indexing
                // past the end.
                if (2 <= PlotModelEBar.Axes.Count)
                {
                    PlotModelEBar.Axes[0].Title = axisYName;
                    PlotModelEBar.Axes[1].Title = axisXName;
                }
                PlotModelEBar.IsLegendVisible = isDispLegend;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// チャートに系列データを追加します。
        /// </summary>
        /// <param name="series">系列データ</param>
        private void AddPlotModelSeries(DataSeriesEBar series)
        {
            // One OxyPlot series is created per data series, with an error-bar cap length of
            // ERROR_BAR_STOP_WIDTH (5) and the series colour code.
            var oxySeri = m_chartCreator.CreateScatterErrorSeries(ERROR_BAR_STOP_WIDTH, series.Name, -1, series.ColorCode);
            // The map is filled before the series joins the model, so the UpdateCategoryAxis call
            // below already sees the new entry.
            m_seriesTable.Add(series, oxySeri);
            series.Points.ForEach(p =>
            {
                // Points are copied as they are, so each point's X is its horizontal position and
                // must match a label index for the tracker converter to find a name.
                oxySeri.Points.Add(new ScatterErrorPoint(p.X, p.Y, p.ErrorX, p.ErrorY));
            });
            // The series is appended to the model's series list, so it takes the last category
            // slot.
            PlotModelEBar.Series.Add(oxySeri);

            // The labels are rebuilt first so the angle check measures the new name. Fit then
            // recomputes the ranges, and the redraw passes true because points changed.
            UpdateCategoryAxis();   // カテゴリ軸の調整
            Fit();                  // X軸とY軸の調整
            UpdateDisp(true);       // 再描画
        }

        /// <summary>
        /// チャートから系列データを削除します。
        /// </summary>
        /// <param name="series">系列データ</param>
        private void DeletePlotModelSeries(DataSeriesEBar series)
        {
            // An unknown series is ignored, with no rebuild or redraw.
            if (m_seriesTable.ContainsKey(series))
            {
                var oxySeri = m_seriesTable[series];
                PlotModelEBar.Series.Remove(oxySeri);
                m_seriesTable.Remove(series);

                // Passing true rewrites the X of every remaining series to its new slot. For
                // example, with A, B and C at 0, 1 and 2, deleting B moves C's points from X 2 to
                // X 1, both in the OxyPlot series and in the data points themselves.
                UpdateCategoryAxis(true);  // カテゴリ軸の調整
                Fit();                  // X軸とY軸の調整
                UpdateDisp(true);       // 再描画
            }
        }

        /// <summary>
        /// チャートの系列データのタイトルを変更します。
        /// </summary>
        /// <param name="series">系列データ</param>
        /// <param name="name">系列データのタイトル</param>
        private void UpdatePlotModelSeriesName(DataSeriesEBar series, string name)
        {
            if (m_seriesTable.ContainsKey(series))
            {
                // Only the OxyPlot title is set here; the axis label comes from series.Name, which
                // UpdateTitle has already changed.
                m_seriesTable[series].Title = name;
                // A new name can change the widest label, so the labels are rebuilt and the angle
                // is checked again.
                UpdateCategoryAxis();       // カテゴリ軸の再調整
                // The redraw passes false because only text changed and no points did.
                UpdateDisp(false);          // 再描画
            }
        }

        /// <summary>
        /// チャートのデータを更新します。
        /// </summary>
        private void UpdatePlotModel()
        {
            foreach (var map in m_seriesTable)
            {
                var series = map.Key;
                var oxySeri = map.Value;
                // Points are replaced wholesale from the data series. X is taken as stored, so a
                // slot change needs UpdateCategoryAxis(true) instead.
                oxySeri.Points.Clear();
                series.Points.ForEach(p =>
                {
                    oxySeri.Points.Add(new ScatterErrorPoint(p.X, p.Y, p.ErrorX, p.ErrorY));
                });
                // The fit and redraw run once for each series, inside the loop, after that series'
                // points are refilled.
                Fit();              // X軸とY軸の調整
                UpdateDisp(true);   // 再描画
            }
        }

        /// <summary>
        /// カテゴリ軸の調整を行います。
        /// </summary>
        private void UpdateCategoryAxis(bool isUpdateData = false)
        {
            // カテゴリ軸のサイズに合わせてカテゴリ軸のカテゴリを調整
            m_axisX.Labels.Clear();
            // The list is pre-filled with one empty label per mapped series, so labels can be
            // written by slot index in any iteration order.
            m_axisX.Labels.AddRange(Enumerable.Repeat(String.Empty, m_seriesTable.Count));
            foreach (var series in m_seriesTable.Keys)
            {
                var oxySeri = m_seriesTable[series];
                // The series' position in the model list is its category slot; a series not found
                // in the model (index -1) gets no label.
                int index = PlotModelEBar.Series.IndexOf(oxySeri);
                if (0 <= index)
                {
                    m_axisX.Labels[index] = series.Name;
                    if (isUpdateData)
                    {
                        oxySeri.Points.Clear();
                        for(int i = 0; i < series.Points.Count; i++)
                        {
                            // The slot index is written back into the source point, which keeps
                            // later UpdatePoints copies at the same position.
                            series.Points[i].X = index;
                            oxySeri.Points.Add(new ScatterErrorPoint(series.Points[i].X, series.Points[i].Y,
                                                                     series.Points[i].ErrorX, series.Points[i].ErrorY));
                        }
                    }
                }
            }
            // 軸サイズは対象データ軸レンジ値の絶対値の差で参照する。
            var chartPlotArea = PlotModelEBar.PlotArea;
            // This uses the X span after the current fit (maximum minus minimum) together with the
            // plot-area width, and these drive the angle choice.
            var dispXRange = Math.Abs(m_axisX.ActualMaximum - m_axisX.ActualMinimum);
            AdjustAxisXAngle(chartPlotArea.Width, dispXRange);
        }

        /// <summary>
        /// チャートの描画範囲を調整します。
        /// </summary>
        private void Fit()
        {
            (CRangeValue<double> rangeX, CRangeValue<double> rangeY) = CalcChartRange(m_data.Series);

            // CalcChartRange may return a null X range (no valid X) or nulls for both ranges after
            // an error, and these are passed on as they are.
            m_chartCreator.FitPlotArea(rangeX, rangeY, false, m_isUseSIPrefixsX, m_isUseSIPrefixsY, PlotModelEBar);
        }

        /// <summary>
        /// チャートを再描画します。
        /// </summary>
        private void UpdateDisp(bool updateData)
        {
            // Callers pass true after points change and false when only text or layout changes.
            m_chartCreator.Disp(updateData);
        }

        /// <summary>
        /// チャートのボタン利用可否を更新します。
        /// </summary>
        private void UpdateCaptureEnable()
        {
            // The property is set only when the state actually flips, so PropertyChanged fires on
            // transitions and not on every update.
            if (0 < m_seriesTable.Count)
            {
                if (!IsEnableButtons)
                {
                    IsEnableButtons = true;
                }
            }
            else
            {
                if (IsEnableButtons)
                {
                    IsEnableButtons = false;
                }
            }
        }

        /// <summary>
        /// チャートの範囲値を算出します。
        /// </summary>
        /// <param name="seriesList">データ系列の一覧</param>
        private (CRangeValue<double>, CRangeValue<double>) CalcChartRange(List<DataSeriesEBar> seriesList)
        {
            try
            {
                // NaN means "no value found yet" for each bound.
                double axisXMin = Double.NaN;
                double axisYMin = Double.NaN;
                double axisXMax = Double.NaN;
                double axisYMax = Double.NaN;

                // データ点から最大値、最小値を求める
                foreach (var series in seriesList)
                {
                    var points = series.Points;
                    // Null or empty point lists add nothing to the bounds.
                    if (points != null && 0 < points.Count) // 無効データはグラフ描画対象外
                    {
                        var validX = points.Where(p => !Double.IsNaN(p.X) && !Double.IsInfinity(p.X));
                        // A Y value counts only if its X is also finite, so a point with a bad X
                        // never widens the Y range.
                        var validXIErrorY = points.Where(p => !Double.IsNaN(p.X) && !Double.IsInfinity(p.X)
                                                           && !Double.IsNaN(p.Y) && !Double.IsInfinity(p.Y));

                        double xMin = validX.Any() ? validX.Min(p => p.X) : double.NaN;
                        double xMax = validX.Any() ? validX.Max(p => p.X) : double.NaN;
                        // ErrorY is treated as the full bar length and split evenly, so Y 10 with
                        // ErrorY 4 spans 8..12. A NaN or infinite ErrorY counts as 0.
                        double yMin = validXIErrorY.Any() ? validXIErrorY.Min(p => p.Y - (Double.IsNaN(p.ErrorY) 
                            || Double.IsInfinity(p.ErrorY) ? 0 : p.ErrorY / 2)) : double.NaN;
                        double yMax = validXIErrorY.Any() ? validXIErrorY.Max(p => p.Y + (Double.IsNaN(p.ErrorY)
                            || Double.IsInfinity(p.ErrorY) ? 0 : p.ErrorY / 2)) : double.NaN;

                        // リスト全体での最大値、最小値を求める
                        if (Double.IsNaN(axisXMin) || (axisXMin > xMin))
                        {
                            // A NaN bound from a series with no valid values never replaces a
                            // found bound, because comparisons with NaN are false. The NaN check
                            // on the accumulator lets the first series set it.
                            axisXMin = xMin;
                        }
                        if (Double.IsNaN(axisYMin) || (axisYMin > yMin))
                        {
                            axisYMin = yMin;
                        }
                        if (Double.IsNaN(axisYMax) || axisYMax < yMax)
                        {
                            axisYMax = yMax;
                        }
                        if (Double.IsNaN(axisXMax) || axisXMax < xMax)
                        {
                            axisXMax = xMax;
                        }
                    }
                }

                CRangeValue<double> rngX = null;
                CRangeValue<double> rngY = null;

                if (!Double.IsNaN(axisXMin) && !Double.IsNaN(axisXMax))
                {
                    // One unit of padding is added on each side, so categories at X 0..2 give
                    // -1..3 and the outer points keep clear of the plot edges.
                    rngX = new CRangeValue<double>(axisXMin - 1, axisXMax + 1);
                }
                if (!double.IsNaN(axisYMin) && !Double.IsNaN(axisYMax))
                {
                    // The arguments are passed as maximum then minimum, matching the CalcRange
                    // signature.
                    rngY = CalcRange(axisYMax, axisYMin);
                }
                else
                {
                    // With no valid Y at all, the fixed 0..1 range is used so the axis still has a
                    // span.
                    rngY = new CRangeValue<double>(0, 1);
                }

                return (rngX, rngY);
            }
            catch(Exception e)
            { 
                m_wlog?.LogErr(e);
                // Errors are logged and both ranges are returned as null instead of being
                // rethrown.
                return (null, null);
            }
        }

        /// <summary>
        /// 絶対値の最大、最小値から表示する軸の最大、最小値を求める。
        /// </summary>
        /// <param name="totalMax">表示値の最大値</param>
        /// <param name="totalMin">表示値の最小値</param>
        /// <returns>調整された軸幅(最小最大）</returns>
        private CRangeValue<double> CalcRange(double totalMax, double totalMin)
        {
            // The result is centred on the midpoint of the data, so widening grows both ends
            // equally.
            double centerVal = (totalMax + totalMin) / 2;
            double rngDisp = totalMax - totalMin;
            // 最大の最小の値に差がない場合の対応
            if (Math.Abs(rngDisp) <= 0)
            {
                // Equal minimum and maximum would give a zero-width axis, so a span is
                // substituted. For example, all Y at 5 gives span 1, the 20% margin makes it 1.2,
                // and the result is 4.4..5.6.
                if (REFLECT_PLOTAREA_UNLIMITED_TIME_MS > totalMax)
                {
                    rngDisp = 1;
                }
                else
                {
                    rngDisp = totalMax / 10;
                }
            }
            // 1以下でシステムとして必要な表示値域が広い場合の対応
            if ((Math.Abs(rngDisp) <= 1) && (XY_VALUE_RANGE_NG_BELOW_1 <= Math.Abs(totalMax)))
            {
                // For example, a maximum of 2e10 with a span of 0.5 becomes a span of 2e7 before
                // the margin is added.
                rngDisp = Math.Abs(totalMax) / 1000;
            }

            // マージン率を反映
            rngDisp = rngDisp + ((rngDisp * CHART_AREA_MARGIN_RATE) / 100);
            // Here the margin CHART_AREA_MARGIN_RATE (20%) has been added. Data 8..12 gives centre
            // 10 and span 4, which becomes 4.8, giving an axis of 7.6..12.4.
            double rngDispHalf = rngDisp / 2;

            return new CRangeValue<double>(centerVal - rngDispHalf, centerVal + rngDispHalf);
        }

        /// <summary>
        /// X軸ラベル情報に応じて表示角度を調整する
        /// </summary>
        /// <remarks>
        /// OxyPlotには、ラベル表示の角度を設定出来る機能は存在しているが
        /// カテゴリ軸のラベル表示に関しては自動で見やすいアングルを算出する機能は存在しないので
        /// 以下のロジックで角度を調整する。
        /// 最大の項目名の幅（間隔を含む）×項目数が描画エリアの横幅に収まる場合は、ラベル表示角度を変えず
        /// 文字の高さ（間隔を含む）×項目数が描画エリアの横幅に収まる場合は、ラベル表示角度を45度
        /// 上記以外はラベル表示角度を90度
        /// </remarks>
        private void AdjustAxisXAngle(double areaWidth, double dispXRange, bool isUpdateChart = false)
        {
            //項目名最大幅の取得
            var maxItemWidth = GetAxisXMaxWidth();
            //角度を取得
            var angle = GetAxisXAngle(areaWidth, dispXRange, maxItemWidth);
            // Padding and margins are touched only when the angle changes, so repeated calls with
            // the same result do nothing.
            if (m_axisXAngle != angle)
            {
                if (m_axisX != null)
                {
                    // Angle is a property of the axis object itself, so the new angle takes effect
                    // at the next redraw.
                    m_axisX.Angle = angle;
                }
                m_axisXAngle = angle;

                if (angle == X_VAL_LABEL_ANGLE_NARROW1)
                {
                    //微調整を行い始めた場合は左右の余白が変わるように調整する
                    OxyThickness padding = PLOT_AREA_PADDING;
                    if (m_isAdjustRightPadding == true)
                    {
                        // At 45° the right padding can be widened to X_ANGLE_NARROW1_PADDING_RIGHT
                        // (14), but only if the constructor enabled it.
                        padding = new OxyThickness(PLOT_AREA_PADDING.Left, PLOT_AREA_PADDING.Top, X_ANGLE_NARROW1_PADDING_RIGHT, PLOT_AREA_PADDING.Bottom);
                    }
                    m_chartCreator.SetPadding(padding);
                }
                else if (angle == X_VAL_LABEL_ANGLE_NARROW2)
                {
                    // At 90° the padding is reset, but the plot margins are left as they were.
                    m_chartCreator.SetPadding(PLOT_AREA_PADDING);
                }
                else
                {
                    // Back at 0°, both the padding and the stored plot margins (including any
                    // custom left margin) are restored.
                    m_chartCreator.SetPadding(PLOT_AREA_PADDING);
                    m_chartCreator.SetPlotMargins(m_plotAreaMargin);
                }

                //軸項目調整に応じて、チャート描画も調整を必要に応じて行う
                if (isUpdateChart == true)
                {
                    // The redraw passes false because only the layout changed; ReflectPlotArea
                    // asks for it, while UpdateCategoryAxis leaves redrawing to its caller.
                    UpdateDisp(false);
                }
            }
        }

        /// <summary>
        /// X軸軸項目文字列の幅や個数情報から角度を取得する
        /// </summary>
        /// <param name="plotAreaW">描画エリア横幅</param>
        /// <param name="dispXRange">現在の項目数</param>
        /// <param name="itemMaxW">項目名が最大の幅</param>
        /// <returns>角度</returns>
        private double GetAxisXAngle(double plotAreaW, double dispXRange, double itemMaxW)
        {
            // With no labels there is nothing to fit, so the normal angle is used.
            if ((m_axisX == null) || (m_axisX.Labels == null) || (m_axisX.Labels.Count == 0))
            {
                return X_VAL_LABEL_ANGLE_NORMAL;
            }

            // The width needed is (widest label + 4) multiplied by the axis span. For example, a
            // 60-wide label and span 4 need 256, so a 300-wide plot keeps labels level.
            double axmaxWidthItemMargin = (itemMaxW + X_VAL_LABEL_ONE_ITEM_MARGIN) * dispXRange;
            if (plotAreaW > axmaxWidthItemMargin)
            {
                //項目が表示領域よりも狭い場合はラベルの角度を通常表示
                return X_VAL_LABEL_ANGLE_NORMAL;
            }

            // When labels do not fit level, one text line height plus 4 is tested per span unit.
            // For example, if the height were 16 with span 4, 80 fits 300 and 45° is chosen.
            double oneItemHeight = (GetTextHeight("W", PlotModelEBar.DefaultFont, PlotModelEBar.DefaultFontSize) + X_VAL_LABEL_ONE_ITEM_MARGIN) * dispXRange;
            if (plotAreaW > oneItemHeight)
            {
                return X_VAL_LABEL_ANGLE_NARROW1;
            }
            // Labels are set vertical when even stacked text heights exceed the plot width.
            return X_VAL_LABEL_ANGLE_NARROW2;
        }

        /// <summary>
        /// X軸軸項目列が持つ最大の横文字幅を取得する
        /// </summary>
        /// <returns>最大幅</returns>
        private double GetAxisXMaxWidth()
        {
            // Returns 0 when there are no labels; GetAxisXAngle checks the same condition before
            // using this width.
            if ((m_axisX == null) || (m_axisX.Labels == null) || (m_axisX.Labels.Count == 0))
            {
                return 0;
            }

            // Each label is measured in the model's default font and size, and the widest width is
            // returned.
            return  m_axisX.Labels.Select(item =>
                {
                    return GetTextWidth(item, PlotModelEBar.DefaultFont, PlotModelEBar.DefaultFontSize);
                }).Max();
        }

        /// <summary>
        /// 指定文字の横幅を取得する
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="fontFamily">フォントファミリ</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <returns>横幅</returns>
        private static double GetTextWidth(string text, string fontFamily, double fontSize)
        {

            // The text is measured with WPF FormattedText in the current culture, left to right,
            // at 1.0 pixels per DIP.
            var formattedText = new FormattedText(
                                text,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface(fontFamily),
                                fontSize,
                                Brushes.Black,
                                new NumberSubstitution(),
                                1.0);
            return formattedText.Width;
        }

        /// <summary>
        /// 指定文字の縦幅を取得する
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="fontFamily">フォントファミリ</param>
        /// <param name="fontSize">フォントサイズ</param>
        /// <returns>縦幅</returns>
        private static double GetTextHeight(string text, string fontFamily, double fontSize)
        {

            // The text is measured the same way as GetTextWidth, but this returns the line height
            // instead of the width.
            var formattedText = new FormattedText(
                                text,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface(fontFamily),
                                fontSize,
                                Brushes.Black,
                                new NumberSubstitution(),
                                1.0);
            return formattedText.Height;
        }
    }
}
