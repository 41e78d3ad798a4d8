using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DS.LogSpace;
using DS.Tools;
using GALRALIX.Helper;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PreprocEngine;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// View model of the Analysis page: the page data (App.PageAnalysisSetting), the analysis run
    /// over the checked measurement files, the Nyquist chart of one result and its export.
    /// </summary>
    public class CPageAnalysisViewModel : CNotificationObject
    {
        #region 定数
        /// <summary>
        /// Status of a file that failed before the engine gave one (load, check, preprocessing);
        /// its tooltip is the "other error" text.
        /// </summary>
        private const string STATUS_OTHER_ERROR = "EOTHER";

        /// <summary>
        /// Space added around the data on each side of the chart, as a part of the data span.
        /// </summary>
        private const double CHART_RANGE_MARGIN = 0.05;

        private const int SERIES_MEAS = 0;
        private const int SERIES_FITTING = 1;
        private const int SERIES_RELAX_PEAK = 2;
        #endregion

        #region メンバ
        private static CPageAnalysisViewModel s_instance = null;

        private readonly string LOG_MOD_NAME = "";
        private readonly ILocalLog m_log;
        private readonly CLocalLogWrapper m_wlog;
        private readonly string m_settingFilePath;

        private readonly CChartPartsCreator m_chart = new CChartPartsCreator();
        private PlotController m_plotController = null;
        /// <summary>
        /// Data range of the displayed result; null while nothing is displayed.
        /// </summary>
        private CRangeValue<double> m_rangeX = null;
        private CRangeValue<double> m_rangeY = null;
        /// <summary>
        /// Chart size at the last fit, so a layout pass refits only after a resize.
        /// </summary>
        private double m_fitWidth = 0.0;
        private double m_fitHeight = 0.0;

        private bool m_loadingMeasFile = false;
        private bool m_isEnableFreqHigh = false;
        private bool m_isEnableFreqLow = false;
        private bool m_isExit = false;
        private CDelegateCommand m_execAnalysisCommand = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// 解析ページのデータ
        /// </summary>
        public DataPageAnalysis AnalysisData
        {
            get { return App.PageAnalysisSetting; }
        }

        /// <summary>
        /// 計測ファイル追加中 (file selection is disabled meanwhile)
        /// </summary>
        public bool LoadingMeasFile
        {
            get { return m_loadingMeasFile; }
            set { SetProperty(ref m_loadingMeasFile, value); }
        }

        /// <summary>
        /// The cutoff frequency inputs are enabled only for the manual part of the cutoff mode.
        /// </summary>
        public bool IsEnableFreqHigh
        {
            get { return m_isEnableFreqHigh; }
            private set { SetProperty(ref m_isEnableFreqHigh, value); }
        }

        public bool IsEnableFreqLow
        {
            get { return m_isEnableFreqLow; }
            private set { SetProperty(ref m_isEnableFreqLow, value); }
        }

        /// <summary>
        /// ナイキスト線図
        /// </summary>
        public PlotModel PlotModelNyquist
        {
            get { return m_chart.TargetModel; }
        }

        public PlotController PlotControllerNyquist
        {
            get { return m_plotController; }
        }

        /// <summary>
        /// 解析実行
        /// </summary>
        public CDelegateCommand ExecAnalysisCommand
        {
            get
            {
                return m_execAnalysisCommand
                    ?? (m_execAnalysisCommand = new CDelegateCommand(obj => ExecAnalysis(), obj => !AnalysisData.IsAnalyzing));
            }
        }
        #endregion

        #region コンストラクタ
        public static CPageAnalysisViewModel GetInstance(ILocalLog log, string settingFilePath)
        {
            if (s_instance == null)
            {
                s_instance = new CPageAnalysisViewModel(log, settingFilePath);
            }
            return s_instance;
        }

        private CPageAnalysisViewModel(ILocalLog log, string settingFilePath)
        {
            LOG_MOD_NAME = GetType().Name;
            m_log = log;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                m_settingFilePath = settingFilePath;
            }
            catch (Exception ex)
            {
                m_log?.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }
        #endregion

        #region 設定の読込・保存・終了
        public bool Load()
        {
            return AnalysisData.ReadXml(m_settingFilePath);
        }

        public bool Save()
        {
            return AnalysisData.WriteXml(m_settingFilePath);
        }

        /// <summary>
        /// Stops a running analysis after the file in progress.
        /// </summary>
        public void Exit()
        {
            m_isExit = true;
        }
        #endregion

        #region ライセンス
        public bool CheckLicense()
        {
            if (CGFunc.CheckLicense(out E_LICENSE_ERR errCd))
            {
                return true;
            }
            m_wlog.LogErr($"Failed activate license.({errCd})");
            CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_LICENSE_ANALYSIS);
            return false;
        }
        #endregion

        #region 解析設定
        /// <summary>
        /// Follows the cutoff mode: the automatic part's frequency is cleared and its input
        /// disabled, since the run computes it per file.
        /// </summary>
        public void ModifyFrequency()
        {
            var settings = AnalysisData.AnlsSettings;
            IsEnableFreqHigh = settings.CutoffMode != E_ANA_CUTOFF_MODE.AUTO;
            IsEnableFreqLow = settings.CutoffMode == E_ANA_CUTOFF_MODE.MANUAL_BOTH;
            if (!IsEnableFreqHigh)
            {
                settings.FreqHigh.Value = double.NaN;
            }
            if (!IsEnableFreqLow)
            {
                settings.FreqLow.Value = double.NaN;
            }
        }

        /// <summary>
        /// Every manual value the run will use is entered: DCR and circuits 1 to N for manual
        /// initial values, and the frequency of each manual cutoff.
        /// </summary>
        private bool IsEnoughSettings(DataAnlsSettings settings)
        {
            if (settings.InitValue == E_ANA_INIT_VALUE.MANUAL
                && CGDefine.AnaRelaxationProcessNumIntTable.TryGetValue(settings.RelaxationNumMode, out int relaxationProcessNum))
            {
                var circuits = new DataAnlsSettingsCircuit[] { settings.Circuit1, settings.Circuit2, settings.Circuit3, settings.Circuit4 };
                if (double.IsNaN(settings.DCR.Value) || circuits.Take(relaxationProcessNum).Any(item => !item.IsSet()))
                {
                    return false;
                }
            }
            if (settings.CutoffMode != E_ANA_CUTOFF_MODE.AUTO && double.IsNaN(settings.FreqHigh.Value))
            {
                return false;
            }
            if (settings.CutoffMode == E_ANA_CUTOFF_MODE.MANUAL_BOTH && double.IsNaN(settings.FreqLow.Value))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 解析実行
        /// <summary>
        /// Analyses each checked measurement file with a copy of the settings and adds one row per
        /// file to the result table, newest on top.
        /// </summary>
        private async void ExecAnalysis()
        {
            try
            {
                m_wlog.LogOpe("Click [Analyze].");
                if (AnalysisData.IsAnalyzing || !CheckLicense())
                {
                    return;
                }

                List<DataFileMeasProperty> targets = AnalysisData.MeasFiles.Items.Where(item => item.IsChecked == true).ToList();
                if (targets.Count == 0)
                {
                    m_wlog.LogErr("Not selected measurement csv.");
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_ANA_NOT_SELECT_MEAS_CSV);
                    return;
                }
                if (!IsEnoughSettings(AnalysisData.AnlsSettings))
                {
                    m_wlog.LogErr("Not enough analysis settings.");
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_ANA_NOT_ENOUGH_ANA_SETTINGS);
                    return;
                }

                var settings = new DataAnlsSettings();
                settings.Copy(AnalysisData.AnlsSettings);

                SetAnalyzing(true);
                AnalysisData.AnlsProgress = 0;
                AnalysisData.AnlsErrMsg = "";
                var errFiles = new List<string>();

                for (int i = 0; i < targets.Count && !m_isExit; i++)
                {
                    string path = targets[i].Path;
                    var prop = new DataFileAnalysisProperty();
                    prop.Path = path;
                    prop.Date = DateTime.Now;
                    prop.Settings.Copy(settings);

                    bool isSuccess = false;
                    DataAnlsResult result = null;
                    string status = STATUS_OTHER_ERROR;
                    // The file is read here on the UI thread, the analysis on a worker.
                    if (LoadMeasFile(path, out DataImpedance impedance))
                    {
                        prop.Comment = impedance.Comment ?? "";
                        isSuccess = await Task.Run(() => AnalyzeFile(path, impedance, settings, out result, out status));
                    }
                    else
                    {
                        m_wlog.LogErr("Failed load measurement csv.(" + path + ")");
                    }

                    prop.StatusCode = status;
                    prop.IsDispAnls = CCalcAnalysis.IsDispAnalysisResultValues(status);
                    if (result != null)
                    {
                        prop.Results = result;
                    }
                    if (!isSuccess)
                    {
                        errFiles.Add(prop.Text + "(" + status + ")");
                    }
                    AnalysisData.AnalysisFileListTableViewModel.AddItem(prop);
                    AnalysisData.AnlsProgress = (i + 1) * 100 / targets.Count;
                }

                AnalysisData.AnlsErrMsg = string.Join(", ", errFiles);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
            finally
            {
                SetAnalyzing(false);
            }
        }

        /// <summary>
        /// One file through CCalcAnalysis: check, preprocessing and initial-value search when the
        /// settings need them, analysis band, fitting.
        /// </summary>
        /// <returns>false: the file is not analysed, or the engine reports an error status</returns>
        private bool AnalyzeFile(string path, DataImpedance measData, DataAnlsSettings settings, out DataAnlsResult result, out string status)
        {
            result = null;
            status = STATUS_OTHER_ERROR;

            var calc = new CCalcAnalysis();
            if (!calc.CheckImpedance(measData))
            {
                m_wlog.LogErr("Invalid impedance of measurement csv.(" + path + ")");
                return false;
            }
            // CAnlsFreqRange gives indices into the frequency-sorted data, so every step works on it.
            DataImpedance impedance = CAnlsFreqRange.SortFreq(measData);

            DataPreprocOutput preRes = null;
            DataSearchinitOutput searchRes = null;
            if (calc.IsNeedPreproc(settings))
            {
                if (!calc.ExecPreproc(path, impedance, out preRes) || !calc.ExecSearchInitialValue(path, impedance, out searchRes))
                {
                    m_wlog.LogErr("Failed preprocess of analysis.(" + path + ")");
                    return false;
                }
            }

            double fs = preRes?.SeparationFrequency ?? double.NaN;
            if (!calc.ExecCalcAnalysisFreqRange(path, impedance, fs, settings.CutoffMode, settings.FreqLow.Value, settings.FreqHigh.Value,
                out int indexLow, out int indexHigh, out double freqLow, out double freqHigh))
            {
                return false;
            }

            bool ret = calc.ExecAnalysis(path, impedance, settings, preRes, searchRes, indexLow, indexHigh, freqLow, freqHigh, out result, out status);
            if (!ret && string.IsNullOrEmpty(status))
            {
                status = STATUS_OTHER_ERROR;
            }
            return ret;
        }

        private void SetAnalyzing(bool isAnalyzing)
        {
            AnalysisData.IsAnalyzing = isAnalyzing;
            AnalysisData.AnalysisFileListTableViewModel.IsAnalyzing = isAnalyzing;
            m_execAnalysisCommand?.RaiseCanExecuteChanged();
        }

        private bool LoadMeasFile(string path, out DataImpedance impedance)
        {
            impedance = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return new CMeasCsvLoadManager().Load(path, out impedance);
        }
        #endregion

        #region 解析結果の出力
        public string ExportCsvDefaultName(DataFileAnalysisProperty data)
        {
            return CAnlsCsv.GetDefaultFileName(data.Text);
        }

        /// <summary>
        /// Appends the result to the analysis CSV, and writes the wave CSV (measured, fitted and
        /// analysis values) beside it.
        /// </summary>
        /// <returns>false: the analysis CSV was not written</returns>
        public bool ExportCsv(DataFileAnalysisProperty data, string path)
        {
            var anlsCsv = new CAnlsCsv();
            CAnlsCsv.E_ERR_CD err = anlsCsv.Save(path, new List<DataFileAnalysisProperty>() { data });
            if (err != CAnlsCsv.E_ERR_CD.SUCCESS)
            {
                m_wlog.LogErr($"Failed save analysis csv.({err})({path})");
                return false;
            }
            m_wlog.LogInf("Save analysis csv.(" + path + ")");

            string wavePath = Path.Combine(Path.GetDirectoryName(path), CWaveCsv.GetDefaultFileName(data.Text));
            CWaveCsv.E_ERR_CD waveErr = CWaveCsv.E_ERR_CD.ERR_OTHER;
            if (LoadMeasFile(data.Path, out DataImpedance measData))
            {
                waveErr = new CWaveCsv().Save(wavePath, measData, data);
            }
            if (waveErr != CWaveCsv.E_ERR_CD.SUCCESS)
            {
                m_wlog.LogErr($"Failed save wave csv.({waveErr})({wavePath})");
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_ANA_FAILED_SAVE_WAVE_CSV);
            }
            else
            {
                m_wlog.LogInf("Save wave csv.(" + wavePath + ")");
            }
            return true;
        }

        public void HandlingErrorAddAnalysisResultToViewer(DataPageViewer.E_ERR_CD errCd)
        {
            switch (errCd)
            {
                case DataPageViewer.E_ERR_CD.SUCCESS:
                    return;
                case DataPageViewer.E_ERR_CD.ANALYSUSFILE_MAX:
                    m_wlog.LogErr("Error Analysis result list has exceeded its limit.");
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_VIEWER_ADD_LIMITED_LIST);
                    return;
                default:
                    m_wlog.LogErr($"Failed add analysis result to viewer.({errCd})");
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    return;
            }
        }
        #endregion

        #region チャート
        /// <summary>
        /// Nyquist chart: Rs on the horizontal axis, X on the vertical one (inverted, so a
        /// capacitive arc rises), with the measured, fitted and relaxation-peak series.
        /// </summary>
        public void InitChart()
        {
            m_chart.CreateModelBase();
            // Axes[0] is Y and Axes[1] is X for FitPlotArea and the zoom manipulators.
            m_chart.AddAxis(m_chart.CreateAxisLine(AxisPosition.Left, "X [Ω]", isDispExtraGridLine: true, valueInverse: true));
            m_chart.AddAxis(m_chart.CreateAxisLine(AxisPosition.Bottom, "Rs [Ω]", isDispExtraGridLine: true));
            m_chart.AddSeries(m_chart.CreateSeriesScatter("Measured", SERIES_MEAS));
            m_chart.AddSeries(m_chart.CreateSeriesScatter("Fitting", SERIES_FITTING));
            m_chart.AddSeries(m_chart.CreateSeriesScatter("Relaxation peak", SERIES_RELAX_PEAK, isStroke: true, markerSize: 6.0));
            m_plotController = m_chart.CreateController(CChartPartsCreator.E_SW_ZOOM_TYPE.E_ZOOM_SAME_RATION);
            m_rangeX = null;
            m_rangeY = null;
            NotifyPropertyChanged(nameof(PlotModelNyquist));
            NotifyPropertyChanged(nameof(PlotControllerNyquist));
        }

        /// <summary>
        /// Shows one result: the measured impedance (read again from its file), the fitted
        /// impedance and the simulated impedance at each relaxation peak.
        /// </summary>
        public void DispChart(DataFileAnalysisProperty data)
        {
            try
            {
                m_wlog.LogOpe("Click [Chart].(" + data.Text + ")");
                var measPoints = new List<ScatterPoint>();
                if (LoadMeasFile(data.Path, out DataImpedance measData))
                {
                    measPoints = CreatePoints(measData);
                }
                else
                {
                    m_wlog.LogWrn("Failed load measurement csv for chart.(" + data.Path + ")");
                }
                List<ScatterPoint> fitPoints = CreatePoints(data.Results.FinalSimulatedImpedance);

                var peakPoints = new List<ScatterPoint>();
                double[] rs = data.Results.SimulatedRsAtRelaxFreq ?? new double[0];
                double[] x = data.Results.SimulatedXAtRelaxFreq ?? new double[0];
                double[] freq = data.Results.RelaxPeakFreq ?? new double[0];
                for (int i = 0; i < rs.Length && i < x.Length && i < freq.Length; i++)
                {
                    if (!double.IsNaN(freq[i]) && !double.IsNaN(rs[i]) && !double.IsNaN(x[i]))
                    {
                        peakPoints.Add(new ScatterPoint(rs[i], x[i]));
                    }
                }

                m_chart.RegistPlots(SERIES_MEAS, measPoints);
                m_chart.RegistPlots(SERIES_FITTING, fitPoints);
                m_chart.RegistPlots(SERIES_RELAX_PEAK, peakPoints);

                var all = measPoints.Concat(fitPoints).Concat(peakPoints).ToList();
                m_rangeX = GetRange(all.Select(item => item.X));
                m_rangeY = GetRange(all.Select(item => item.Y));

                foreach (var item in AnalysisData.AnalysisFileListTableViewModel.AnalysisFiles.Items)
                {
                    item.IsDispGraph = item == data;
                }

                if (m_rangeX == null || m_rangeY == null)
                {
                    m_chart.FitPlotArea(null, null, isUpdate: true);
                    return;
                }
                UpdateChartRange(isUpdateViewModel: true);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Fits the axes to the displayed data with equal scales on both axes. With
        /// isUpdateViewModel the fit is always redone and redrawn; otherwise (layout passes) only
        /// when the chart's size changed since the last fit, so a user zoom stays.
        /// </summary>
        public void UpdateChartRange(bool isUpdateViewModel)
        {
            PlotModel model = m_chart.TargetModel;
            if (model == null || m_rangeX == null || m_rangeY == null)
            {
                return;
            }
            bool isSizeChanged = model.Width != m_fitWidth || model.Height != m_fitHeight;
            if (!isUpdateViewModel && !isSizeChanged)
            {
                return;
            }
            m_fitWidth = model.Width;
            m_fitHeight = model.Height;
            m_chart.FitAspectRatio(m_rangeX, m_rangeY, isUpdate: true);
        }

        private static List<ScatterPoint> CreatePoints(DataImpedance impedance)
        {
            var points = new List<ScatterPoint>();
            if (impedance?.R == null || impedance.X == null)
            {
                return points;
            }
            for (int i = 0; i < impedance.R.Length && i < impedance.X.Length; i++)
            {
                if (!double.IsNaN(impedance.R[i]) && !double.IsNaN(impedance.X[i]))
                {
                    points.Add(new ScatterPoint(impedance.R[i], impedance.X[i]));
                }
            }
            return points;
        }

        private static CRangeValue<double> GetRange(IEnumerable<double> values)
        {
            var list = values.Where(item => !double.IsNaN(item) && !double.IsInfinity(item)).ToList();
            if (list.Count == 0)
            {
                return null;
            }
            double min = list.Min();
            double max = list.Max();
            double margin = (max - min) * CHART_RANGE_MARGIN;
            if (margin <= 0.0)
            {
                margin = Math.Abs(max) * CHART_RANGE_MARGIN;
            }
            if (margin <= 0.0)
            {
                margin = 1.0;
            }
            return new CRangeValue<double>(min - margin, max + margin);
        }
        #endregion
    }
}
