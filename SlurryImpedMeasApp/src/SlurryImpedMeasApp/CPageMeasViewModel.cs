/*
 * Runs the measurement page against one LCR meter. The constructor creates the meter and shares it
 * between a measurement controller and a calibration controller. Init registers the meter once
 * with the connection monitor, whose callbacks keep the connection state and the start button in
 * step. Before setup, calibration or a start, the connected model is queried, and the meter is
 * reconnected once if it does not answer. StartMeas passes this object to CCtrlMeas as its
 * ICtrlMeasFunction target: Post_Meas registers each point for the CSV, Post_Finish writes the CSV
 * to the path set by SetMeasCsvName, and both hand display work to the dispatcher.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

using DS.LogSpace;
using GALRALIX.Helper;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [page]:測定 ビューモデル
    /// LCRメータの接続監視、条件設定、校正、スイープ測定、測定CSV出力を束ねる
    /// </summary>
    public class CPageMeasViewModel : CNotificationObject, ICtrlMeasFunction
    {
        /// <summary>
        /// 再接続待ちタイムアウト(ms)
        /// </summary>
        private const int WAIT_RECONNECT_TIMEOUT_MS = 60000;

        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        private static CPageMeasViewModel s_instance = null;

        /// <summary>
        /// Logs under this class's name to the application log.
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// 画面設定ファイルパス
        /// </summary>
        private string m_settingFilePath;

        /// <summary>
        /// Both controllers get the same LCR meter object in the constructor, so calibration and
        /// measurement talk to one device.
        /// </summary>
        private CCtrlMeas m_ctrlMeas;
        private CCtrlCalib m_ctrlCalib;

        /// <summary>
        /// LCRメータ
        /// </summary>
        private IDevBase m_devLcr;

        /// <summary>
        /// 接続監視を開始したか
        /// </summary>
        private bool m_isInit = false;

        /// <summary>
        /// 測定結果CSVファイルパス
        /// </summary>
        private string m_measCsvName = "";

        /// <summary>
        /// 測定済み点数 / 全点数(スイープ点数 x 繰り返し回数)
        /// </summary>
        private int m_measPointCount = 0;
        /// <summary>
        /// Starts at 1, and StartMeas never sets it below 1, so the progress division in Post_Meas
        /// never divides by zero.
        /// </summary>
        private int m_measPointTotal = 1;

        /// <summary>
        /// 測定中のスイープのグラフ系列
        /// </summary>
        private LineSeries m_sweepSeries = null;

        /// <summary>
        /// 画面入力データ(測定画面の設定)
        /// </summary>
        public DataPageMeas InputData
        {
            // Returns the application-wide page setting object rather than a copy, so Load, Save
            // and the bindings all act on the same instance.
            get { return App.PageMeasSetting; }
        }

        /// <summary>
        /// 接続デバイス状態
        /// </summary>
        public CDevieStatusInfo DeviceStatInfo { get; } = new CDevieStatusInfo();

        /// <summary>
        /// 測定値表示 (周波数, Rs, X)
        /// </summary>
        public CMeasResultDisp MeasResult { get; } = new CMeasResultDisp();

        /// <summary>
        /// 測定グラフ (横軸 Rs, 縦軸 -X)
        /// </summary>
        public PlotModel MeasPlotModel
        {
            get { return m_measPlotModel; }
            private set { SetProperty(ref m_measPlotModel, value); }
        }
        private PlotModel m_measPlotModel = null;

        /// <summary>
        /// 測定中
        /// </summary>
        public bool IsMeasuring
        {
            get { return m_isMeasuring; }
            private set { SetProperty(ref m_isMeasuring, value); }
        }
        private bool m_isMeasuring = false;

        /// <summary>
        /// 測定開始ボタン有効
        /// </summary>
        public bool EnableStartMeas
        {
            get { return m_enableStartMeas; }
            set { SetProperty(ref m_enableStartMeas, value); }
        }
        private bool m_enableStartMeas = false;

        /// <summary>
        /// 接続試行中
        /// </summary>
        public bool IsConnecting
        {
            get { return m_isConnecting; }
            set { SetProperty(ref m_isConnecting, value); }
        }
        private bool m_isConnecting = false;

        /// <summary>
        /// 測定中断中
        /// </summary>
        public bool IsAborting
        {
            get { return m_isAborting; }
            set { SetProperty(ref m_isAborting, value); }
        }
        private bool m_isAborting = false;

        /// <summary>
        /// 測定進捗(%)
        /// </summary>
        public double MeasProgress
        {
            get { return m_measProgress; }
            private set { SetProperty(ref m_measProgress, value); }
        }
        private double m_measProgress = 0.0;

        /// <summary>
        /// 測定進捗表示
        /// </summary>
        public string MeasProgressText
        {
            get { return m_measProgressText; }
            private set { SetProperty(ref m_measProgressText, value); }
        }
        private string m_measProgressText = "";

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <param name="log">ログ</param>
        /// <param name="settingFilePath">画面設定ファイルパス</param>
        public static CPageMeasViewModel GetInstance(ILocalLog log, string settingFilePath)
        {
            // Only the first call creates the instance; later calls return it and ignore their log
            // and path arguments.
            if (s_instance == null)
            {
                s_instance = new CPageMeasViewModel(log, settingFilePath);
            }
            return s_instance;
        }

        /// <summary>
        /// コンストラクタ
        /// LCRメータを生成して、測定制御と校正制御に登録する
        /// </summary>
        private CPageMeasViewModel(ILocalLog log, string settingFilePath)
        {
            // Keeps the path for Load and Save; nothing is read from it here.
            m_settingFilePath = settingFilePath;
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);

            m_ctrlMeas = new CCtrlMeas(log);
            m_ctrlCalib = new CCtrlCalib(log);

            // One meter object is created here and kept for the life of the view model; reconnects
            // reuse it rather than replacing it.
            m_devLcr = new CDevFactory(log).CreateDevice(E_DEVTYP_NO.DNO_LCR_MET);
            // The same device is registered with both controllers, so a connection made through
            // one is seen by the other.
            m_ctrlMeas.RegisterDevice(m_devLcr);
            m_ctrlCalib.RegisterDevice(m_devLcr);

            // Init on the measurement controller runs only after the device is registered with it.
            m_ctrlMeas.Init();
        }

        #region 設定ファイル
        /// <summary>
        /// 画面設定の読み込み
        /// </summary>
        public bool Load()
        {
            // The return value of ReadXml is kept for the caller, but the stored model below is
            // handed to the meter either way, whatever ConnectLcrType holds after the read.
            bool ret = InputData.ReadXml(m_settingFilePath);
            // 測定条件は前回接続した機種のもの。接続した機種が違うときだけ変換される。
            (m_devLcr as CInductanceMeterBase)?.SetFirstLcrType(InputData.ConnectLcrType);
            return ret;
        }

        /// <summary>
        /// 画面設定の保存
        /// </summary>
        public bool Save()
        {
            return InputData.WriteXml(m_settingFilePath);
        }

        /// <summary>
        /// 終了 (測定中なら停止し、接続監視から外す)
        /// </summary>
        public void Exit()
        {
            try
            {
                // A running measurement is stopped first, then the meter leaves connection
                // monitoring; any exception is only logged, so shutdown continues.
                if (IsMeasuring)
                {
                    m_ctrlMeas.StopMeasMode();
                }
                m_ctrlMeas.DelMonConnect(E_DEVTYP_NO.DNO_LCR_MET);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }
        #endregion

        #region 接続
        /// <summary>
        /// 接続監視の開始と校正履歴の表示
        /// </summary>
        public void Init()
        {
            // The calibration history text is refreshed on every call, because calibration may
            // have changed since the page was last shown.
            SetCalibHistoryDisp();

            // ページを表示するたびに呼ばれるため、監視の登録は最初の1回だけ
            if (m_isInit)
            {
                return;
            }
            // The error display is hooked up before monitoring starts, so a failure on the first
            // connection attempt is already reported.
            m_ctrlMeas.SetMonConnectErrMsgDelegate(DispConnectErr);
            RestartMonConnectLcr();
            m_isInit = true;
        }

        /// <summary>
        /// 再接続の開始
        /// </summary>
        public void ReConnect()
        {
            m_ctrlMeas.SetReConnect();
        }

        /// <summary>
        /// 接続処理中か
        /// </summary>
        public bool CheckConnecting()
        {
            return m_ctrlMeas.CheckConnecting();
        }

        /// <summary>
        /// 通信設定画面の後、設定が変わっていれば新しい設定で接続しなおす
        /// </summary>
        public void SwitchCtrlConnect()
        {
            var comm = App.CommunicationSettingsData.Lcr;
            // If the LCR communication type and LAN settings match the registered ones, the
            // running connection is kept untouched.
            if (m_ctrlMeas.CheckSameConnectInfo(E_DEVTYP_NO.DNO_LCR_MET, comm.CommunicationType, comm.Lan))
            {
                return;
            }
            m_wlog.LogInf("Switch LCR meter connection. (" + comm.CommunicationType + ")");
            RestartMonConnectLcr();
        }

        /// <summary>
        /// 接続状態の更新 (接続監視からの通知)
        /// </summary>
        public void UpdateDevStatLCR(CConnScreenInfo devStatLCR)
        {
            if (devStatLCR == null)
            {
                return;
            }
            // Device info and model are taken only from a connected notice that carries DevInfo; a
            // disconnect notice leaves the last known info and model in place.
            if (devStatLCR.IsConnect && devStatLCR.DevInfo != null)
            {
                InputData.DevInfoIM.Copy(devStatLCR.DevInfo);
                // The model travels in OptionObject; any other object type leaves ConnectLcrType
                // unchanged.
                if (devStatLCR.DevInfo.OptionObject is DataLcrType lcrType)
                {
                    InputData.ConnectLcrType = lcrType;
                }
            }
            DeviceStatInfo.StatLCR = devStatLCR.IsConnect ? E_CONN_DEVICE.CONNECTED : E_CONN_DEVICE.DISCONNECTED;
            // The start button needs both an idle measurement and a device state that allows the
            // current mode, so a reconnect notice during a run keeps it disabled.
            EnableStartMeas = !IsMeasuring && DeviceStatInfo.EnableMeasStart(InputData.ModeInfo.MeasMode);
        }

        /// <summary>
        /// LCRメータを接続監視に登録しなおして接続を始める (通信設定は App の通信設定)
        /// </summary>
        private void RestartMonConnectLcr()
        {
            var comm = App.CommunicationSettingsData.Lcr;
            // The old registration is removed before adding, so the monitor holds the LCR meter
            // with the current communication settings; SetReConnect then starts the connection
            // attempt.
            m_ctrlMeas.DelMonConnect(E_DEVTYP_NO.DNO_LCR_MET);
            m_ctrlMeas.AddMonConnect(E_DEVTYP_NO.DNO_LCR_MET, UpdateDevStatLCR, comm.CommunicationType, comm.Lan, InputData.DevInfoIM);
            m_ctrlMeas.SetReConnect();
        }

        /// <summary>
        /// 接続失敗の表示 (接続監視タスクから呼ばれるため、表示は待たない)
        /// </summary>
        private void DispConnectErr(System.Collections.Generic.List<(E_DEVTYP_NO, E_ERR_CONN_CODE)> errors)
        {
            string msgId = CGMsgId.ERR_CONN_NOT_CONNECT;
            // Multiple ports found for any device takes precedence over the generic not-connected
            // message, whatever other codes the list holds.
            if (errors != null && errors.Any(err => err.Item2 == E_ERR_CONN_CODE.FOUND_MULTIPLE_PORTS))
            {
                msgId = CGMsgId.ERR_CONN_MULTIPLE_LCR_METER;
            }
            // The asynchronous form is used because the monitor task calls this and must not block
            // on the dialog.
            CMessageBox.ShowErrorMessageAsync(msgId);
        }

        /// <summary>
        /// LCRメータを接続しなおして、終わるまで待つ
        /// </summary>
        /// <returns>接続できた場合はその接続情報、できなかった場合は null</returns>
        private CConnScreenInfo RetryConnectLcr()
        {
            m_wlog.LogInf("Retry connect LCR meter.");
            RestartMonConnectLcr();

            // Polls every 100 ms while the monitor is connecting, so the calling thread is blocked
            // for at most about 60 s, roughly 600 polls.
            Stopwatch sw = Stopwatch.StartNew();
            while (m_ctrlMeas.CheckConnecting() && sw.ElapsedMilliseconds < WAIT_RECONNECT_TIMEOUT_MS)
            {
                Thread.Sleep(100);
            }
            // Success is judged by the device itself, not by the polling loop, so a timeout with
            // the meter already connected still counts as connected.
            if (!m_devLcr.IsConnect)
            {
                return null;
            }
            // Built here so the caller can pass it on like a monitor notice, without waiting for
            // the monitor callback.
            return new CConnScreenInfo() { IsConnect = true, DevInfo = m_devLcr.DevInfo };
        }

        /// <summary>
        /// 接続中のLCRメータの機種を問い合わせる。応答がなければ1回だけ接続しなおして問い合わせる。
        /// (機種が変わっていれば、測定条件はその機種に変換される)
        /// </summary>
        /// <param name="reconnected">接続しなおした場合はその接続情報</param>
        /// <param name="isRetryConnectFail">接続しなおせなかった</param>
        /// <returns>機種、取得できなかった場合は null</returns>
        private DataLcrType AskConnectLcrType(out CConnScreenInfo reconnected, out bool isRetryConnectFail)
        {
            reconnected = null;
            isRetryConnectFail = false;

            // The first query goes to the current connection; only when it returns no model is the
            // meter reconnected and queried a second time.
            var (lcrType, _) = m_ctrlMeas.AskLcrType(out E_DEV_CMD_ERR errCd, true);
            if (lcrType == null)
            {
                m_wlog.LogWrn("Failed ask LCR type. (" + errCd + ")");
                // If the reconnect succeeds but the second query still fails, this method returns
                // null with reconnected set and isRetryConnectFail false.
                reconnected = RetryConnectLcr();
                if (reconnected == null)
                {
                    isRetryConnectFail = true;
                    return null;
                }
                (lcrType, _) = m_ctrlMeas.AskLcrType(out errCd, true);
            }
            // Only a model that was actually read is stored; a failed query leaves ConnectLcrType
            // as it was.
            if (lcrType != null)
            {
                InputData.ConnectLcrType = lcrType;
            }
            return lcrType;
        }

        /// <summary>
        /// 機種確認の共通処理
        /// </summary>
        /// <returns>true:確認済み / false:devStatLCR が null なら中止、それ以外は再接続した</returns>
        private bool CheckConnectLcrType(string errIdLcrType, out CConnScreenInfo devStatLCR)
        {
            // Outcomes: first query answered gives true with devStatLCR null; reconnected and
            // answered gives false with devStatLCR set; reconnect failed gives false with no
            // message here; reconnected but still unanswered gives false and shows errIdLcrType.
            var lcrType = AskConnectLcrType(out devStatLCR, out bool isRetryConnectFail);
            if (lcrType == null)
            {
                // 再接続の失敗は接続監視が表示する
                if (!isRetryConnectFail)
                {
                    CMessageBox.ShowErrorMessage(errIdLcrType, m_wlog);
                }
                devStatLCR = null;
                return false;
            }
            // A false return with devStatLCR set tells the caller the meter was reconnected, so it
            // should refresh the connection state before going on.
            return devStatLCR == null;
        }

        /// <summary>
        /// 測定条件設定の前の機種確認
        /// </summary>
        public bool CheckConnectLcrTypeSetup(out CConnScreenInfo devStatLCR)
        {
            return CheckConnectLcrType(CGMsgId.ERR_SETUP_LCR_TYPE, out devStatLCR);
        }

        /// <summary>
        /// 校正の前の機種確認
        /// </summary>
        public bool CheckConnectLcrTypeCalib(out CConnScreenInfo devStatLCR)
        {
            return CheckConnectLcrType(CGMsgId.ERR_CALIB_LCR_TYPE, out devStatLCR);
        }

        /// <summary>
        /// 測定開始の前の機種と周波数範囲の確認
        /// </summary>
        /// <param name="isRetryConnectLcrFail">再接続に失敗した(開始ボタンは接続の回復で有効になる)</param>
        public bool CheckConnectLcrFreqRange(out bool isRetryConnectLcrFail)
        {
            // The reconnect info is discarded here; only the model and the retry-failure flag
            // matter for a start.
            var lcrType = AskConnectLcrType(out _, out isRetryConnectLcrFail);
            if (lcrType == null)
            {
                if (!isRetryConnectLcrFail)
                {
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_LCR_TYPE, m_wlog);
                }
                return false;
            }

            var sweep = App.MeasRefSetupData.SweepSettings;
            // Min and Max make the check independent of sweep direction: a sweep from 1e6 down to
            // 0.1 is tested as 0.1 against FreqMin and 1e6 against FreqMax. Equal values pass, so
            // both bounds are inclusive.
            if (Math.Min(sweep.StartFrequency, sweep.StopFrequency) < lcrType.FreqMin.Value
                || lcrType.FreqMax.Value < Math.Max(sweep.StartFrequency, sweep.StopFrequency))
            {
                m_wlog.LogErr($"Frequency out of LCR range. ({sweep.StartFrequency} - {sweep.StopFrequency}, {lcrType.Name})");
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_RANGE, m_wlog);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 接続中のLCRメータの情報
        /// </summary>
        /// <param name="lcrType">機種 (未接続なら前回接続した機種)</param>
        /// <returns>機器情報、未接続なら null</returns>
        public DataDevInfo GetLcrDevInfo(out DataLcrType lcrType)
        {
            DataDevInfo devInfo = m_ctrlMeas.GetConnectLcrDevInfo();
            // Falls back from the connected device's model to the last stored model and then to
            // the application default, so lcrType is never taken from an unconnected device.
            lcrType = (devInfo?.OptionObject as DataLcrType) ?? InputData.ConnectLcrType ?? App.LcrTypeDefault;
            return devInfo;
        }
        #endregion

        #region 測定条件
        /// <summary>
        /// 現在の測定条件をLCRメータに送る
        /// </summary>
        public (bool isSuccess, E_DEV_CMD_ERR err) SetDevParam()
        {
            try
            {
                // A null result from CreateSetParamCmd is reported as an internal error, before
                // anything is sent to the meter.
                IDevCmd cmd = m_ctrlMeas.CreateSetParamCmd(E_DEVTYP_NO.DNO_LCR_MET, new DataMeasCondition(), null);
                if (cmd == null)
                {
                    return (false, E_DEV_CMD_ERR.ERR_INTERNAL);
                }
                if (!cmd.Execute())
                {
                    // When the command holds no last error, ERR_UNKNOWN is returned, so a failure
                    // never reports NO_ERR.
                    var err = cmd.GetLastErr()?.ErrMajor ?? E_DEV_CMD_ERR.ERR_UNKNOWN;
                    m_wlog.LogErr("Failed set LCR parameters. (" + err + ")");
                    return (false, err);
                }
                return (true, E_DEV_CMD_ERR.NO_ERR);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return (false, E_DEV_CMD_ERR.ERR_INTERNAL);
            }
        }
        #endregion

        #region 校正
        /// <summary>
        /// 校正画面
        /// </summary>
        public Window GetCalibWindow()
        {
            // The calibration view model wraps the shared calibration controller, so it works on
            // the same LCR meter as the measurement.
            return new CalibWindow() { DataContext = new CCalibViewModel(m_ctrlCalib) };
        }

        /// <summary>
        /// 校正結果の保存と履歴表示
        /// </summary>
        public void SetCalibHistory()
        {
            // The calibration data is written to its own settings file before the display is
            // refreshed, so the history shown matches what was saved.
            App.CalibData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.CALIB));
            SetCalibHistoryDisp();
        }

        /// <summary>
        /// 校正結果の消去 (ケーブル長を変えると以前の校正は使えない)
        /// </summary>
        public void ClearCalibHistory()
        {
            m_wlog.LogInf("Clear calibration history.");
            // Going through SetCalibHistory makes the cleared state persist to the file as well as
            // the display.
            App.CalibData.Initialize();
            SetCalibHistory();
        }

        private void SetCalibHistoryDisp()
        {
            InputData.MonitorInfo.CalibrationHistoryOpen = CCtrlCalib.GetCalibOpenString();
            InputData.MonitorInfo.CalibrationHistoryShort = CCtrlCalib.GetCalibShortString();
        }
        #endregion

        #region 測定
        /// <summary>
        /// 測定結果ファイルの既定名
        /// </summary>
        public string GetDefaultMeasCsvName()
        {
            // When no meter is connected, the detail name passed on is null.
            return CMeasCsv.GetDefaultFileName(m_ctrlMeas.GetConnectLcrDevInfo()?.DtlName, DateTime.Now);
        }

        /// <summary>
        /// 測定結果ファイルの設定
        /// </summary>
        public void SetMeasCsvName(string path)
        {
            // Post_Finish writes the CSV to this path, so it must be set before StartMeas.
            m_measCsvName = path;
        }

        /// <summary>
        /// 測定開始 (現在の測定条件と画面のコメントで)
        /// </summary>
        public void StartMeas()
        {
            try
            {
                var sweep = App.MeasRefSetupData.SweepSettings;
                // Total points is the sweep count times the repetition count, with each factor
                // held at least 1: 50 points with repetition 3 gives 150, repetition 0 gives 50,
                // and 0 points gives 1.
                m_measPointTotal = Math.Max(1, sweep.Num * Math.Max(1, sweep.ReapetionCount));
                m_measPointCount = 0;
                // The chart is cleared before starting, so the first point of the run opens a new
                // series.
                ClearMeasDisp();

                IsAborting = false;
                // Flags are set before StartMeasMode because the callbacks may arrive as soon as
                // it starts.
                IsMeasuring = true;
                EnableStartMeas = false;
                m_wlog.LogInf("Start measurement. (" + m_measCsvName + ")");

                // Returns on success; a false return or an exception falls through to reset the
                // flags and show the start error.
                if (m_ctrlMeas.StartMeasMode(this, new DataMeasCondition()))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
            IsMeasuring = false;
            // Recomputed from the device state instead of restored, in case the connection changed
            // during the failed start.
            EnableStartMeas = DeviceStatInfo.EnableMeasStart(InputData.ModeInfo.MeasMode);
            CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_START, m_wlog);
        }

        /// <summary>
        /// 測定の一時停止/再開
        /// </summary>
        public void PauseMeas(bool isPause)
        {
            if (!IsMeasuring)
            {
                return;
            }
            // A pause or resume request when nothing is measuring is ignored.
            m_ctrlMeas.PauseMeasMode(isPause);
        }

        /// <summary>
        /// 測定停止 (終了は Post_Finish で処理する)
        /// </summary>
        public void StopMeas()
        {
            if (!IsMeasuring)
            {
                // With no run active there is no Post_Finish to clear the aborting flag, so it is
                // cleared here.
                IsAborting = false;
                return;
            }
            m_wlog.LogInf("Stop measurement.");
            // Only requests the stop; flags and messages are reset when Post_Finish reports the
            // forced end.
            m_ctrlMeas.StopMeasMode();
        }

        void ICtrlMeasFunction.Post_Start(bool isSuccessInitDevice)
        {
            if (isSuccessInitDevice)
            {
                MeasProgressText = App.AppMessage.GetMessage(CGMsgId.MSG_MEASSTAT_MEASURING);
            }
            else
            {
                // A failed device init is only logged here; the page state is left for the finish
                // notice to reset.
                m_wlog.LogErr("Failed init LCR meter for measurement.");
            }
        }

        void ICtrlMeasFunction.WaitingTrigger(E_MEAS_TRIGGER trigger, DataMeasTrigProgMonitor data)
        {
            // 掃引測定は即時開始のため待ちはない
        }

        void ICtrlMeasFunction.Post_Request(IDataDevReq reqData)
        {
            // 測定CSVのヘッダー(LCRメータの設定値)は CCtrlMeas が受け取る
            if (reqData == null)
            {
                m_wlog.LogWrn("Not get LCR settings.");
            }
        }

        /// <summary>
        /// 1点の測定結果: CSV用に登録し、表示とグラフに反映する
        /// </summary>
        void ICtrlMeasFunction.Post_Meas(IDataDevOutput measOutput)
        {
            // Outputs of another type, or without measurement data, are skipped and do not count
            // toward progress.
            var measData = (measOutput as CDevCmdBase.DataOutput)?.MeasData;
            if (measData == null || !measData.IsSetMeasData())
            {
                // 値のない点
                return;
            }
            // Registered before the display work, so the CSV gets every valid point even if the UI
            // falls behind.
            m_ctrlMeas.RegistMeasData(measData);

            // 出力は次の点で上書きされるため、表示する値はここで取り出す
            var values = measData.LcrData.Values;
            string freqStr = values.FrequencyStr;
            string rsStr = values.RsStr;
            string xStr = values.XStr;
            // X is negated so that a capacitive arc, with negative X, is drawn above the Rs axis.
            var point = new DataPoint(values.Rs, -values.X);
            // A NumberOfTimes of 1 or less opens a new series in AddChartPoint, so each sweep is
            // drawn as its own line.
            bool isFirstOfSweep = (measData.NumberOfTimes <= 1);
            m_measPointCount++;
            // With 150 total points, the 75th point gives progress 50.0 and the text "75 / 150".
            double progress = 100.0 * m_measPointCount / m_measPointTotal;
            string progressText = m_measPointCount + " / " + m_measPointTotal;

            // BeginInvoke queues the update without waiting, so the measuring side is not held up
            // by drawing.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                MeasResult.Freq = freqStr;
                MeasResult.Rs = rsStr;
                MeasResult.X = xStr;
                // Clamped because more points can arrive than the count computed in StartMeas.
                MeasProgress = Math.Min(100.0, progress);
                MeasProgressText = progressText;
                AddChartPoint(point, isFirstOfSweep);
            }));
        }

        /// <summary>
        /// スイープ終了: 最後のスイープか中断なら、測定CSVを書いて測定を終える
        /// </summary>
        void ICtrlMeasFunction.Post_Finish(IDataDevOutput finishInfo)
        {
            // Anything that is neither a forced end nor the final sweep leaves the run going.
            var finish = finishInfo as DataMeasFinish;
            if (finish == null || (!finish.IsForceTerminate && !finish.IsAllFinish))
            {
                // 次のスイープへ
                return;
            }

            m_ctrlMeas.NotifyCurrentMeasuring(false);
            // The CSV is written only when points were registered; with none, isSaved stays false
            // but no file error is shown later.
            bool hasData = m_ctrlMeas.HasMeasCsvData();
            bool isSaved = hasData && m_ctrlMeas.WriteMeasCsv(m_measCsvName);
            m_wlog.LogInf($"Finish measurement. ({finish.ErrType}, {finish.ErrCode}, saved:{isSaved})");

            // 測定タスクを止めないよう、表示は画面スレッドで行う
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => FinishMeasDisp(finish, hasData, isSaved)));
        }

        private void FinishMeasDisp(DataMeasFinish finish, bool hasData, bool isSaved)
        {
            // All flags are reset on the UI thread together with the dialogs, so the bindings
            // change on the dispatcher.
            IsMeasuring = false;
            IsAborting = false;
            EnableStartMeas = DeviceStatInfo.EnableMeasStart(InputData.ModeInfo.MeasMode);
            MeasProgressText = App.AppMessage.GetMessage(finish.IsForceTerminate ? CGMsgId.MSG_MEASSTAT_ABORT : CGMsgId.MSG_MEASSTAT_COMPLETE);

            // The file error and the finish message below can both appear for the same run.
            if (hasData && !isSaved)
            {
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_FAILED_FILE, m_wlog);
            }
            switch (finish.ErrType)
            {
                case DataMeasFinish.E_ERR_TYPE.FAILED_MEAS:
                    // A failed measurement shows the device error text for the reported code, not
                    // a message id.
                    CMessageBox.ShowErrorMessageLowLevel(CDevStatMgr.GetErrDialogMessage(finish.ErrCode));
                    break;
                case DataMeasFinish.E_ERR_TYPE.USER_STOP:
                    CMessageBox.ShowInfoMessage(CGMsgId.MSG_MEAS_STOP);
                    break;
                default:
                    CMessageBox.ShowInfoMessage(CGMsgId.MSG_MEAS_SUCCESS);
                    break;
            }
        }

        /// <summary>
        /// 測定値表示、進捗、グラフの消去
        /// </summary>
        private void ClearMeasDisp()
        {
            // "---" marks that no value has been measured yet in this run.
            MeasResult.Freq = "---";
            MeasResult.Rs = "---";
            MeasResult.X = "---";
            MeasProgress = 0.0;
            MeasProgressText = "";
            if (MeasPlotModel != null)
            {
                // Series are changed under SyncRoot because the plot reads them while rendering.
                lock (MeasPlotModel.SyncRoot)
                {
                    MeasPlotModel.Series.Clear();
                    // Dropping the series reference makes the next point start a new series in the
                    // cleared model.
                    m_sweepSeries = null;
                }
                // Axis zoom from the last run is reset before the invalidate redraws the empty
                // chart.
                MeasPlotModel.ResetAllAxes();
                MeasPlotModel.InvalidatePlot(true);
            }
        }
        #endregion

        #region グラフ
        /// <summary>
        /// グラフの生成 (ナイキスト線図: 横軸 Rs、縦軸 -X、縦横同じ尺度)
        /// </summary>
        public void InitChart()
        {
            // PlotType.Cartesian keeps equal scales on both axes, so arcs keep their shape.
            var model = new PlotModel()
            {
                PlotType = PlotType.Cartesian,
            };
            // Added first, so Axes[0] is the Rs axis and Axes[1] the -X axis, the order
            // UpdateChartRange zooms them in.
            model.Axes.Add(new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                Title = "Rs",
                Unit = "Ω",
                MajorGridlineStyle = LineStyle.Solid,
            });
            model.Axes.Add(new LinearAxis()
            {
                Position = AxisPosition.Left,
                Title = "-X",
                Unit = "Ω",
                MajorGridlineStyle = LineStyle.Solid,
            });
            // The old series belonged to the replaced model, so the reference is cleared with it.
            m_sweepSeries = null;
            MeasPlotModel = model;
        }

        /// <summary>
        /// 測定点が原点とともに収まるように軸の範囲を合わせる
        /// (縦横の尺度は PlotType.Cartesian が揃える)
        /// </summary>
        public void UpdateChartRange()
        {
            var model = MeasPlotModel;
            if (model == null)
            {
                return;
            }
            lock (model.SyncRoot)
            {
                // Collects the points of every sweep, so the range covers the whole run, not just
                // the current sweep.
                var points = model.Series.OfType<LineSeries>().SelectMany(series => series.Points).ToList();
                if (points.Count > 0)
                {
                    // Each range is widened to include 0 so the origin stays in view: Rs from 10
                    // to 50 and -X from 2 to 20 give 0 to 50 and 0 to 20.
                    double xMin = Math.Min(0.0, points.Min(p => p.X));
                    double xMax = Math.Max(0.0, points.Max(p => p.X));
                    double yMin = Math.Min(0.0, points.Min(p => p.Y));
                    double yMax = Math.Max(0.0, points.Max(p => p.Y));
                    // With 0 forced into each range, a span is empty only when every point is 0 on
                    // that axis, and then neither axis is zoomed.
                    if (xMin < xMax && yMin < yMax)
                    {
                        model.Axes[0].Zoom(xMin, xMax);
                        model.Axes[1].Zoom(yMin, yMax);
                    }
                }
            }
            // False because only the axes changed; the series data was already updated by the
            // caller.
            model.InvalidatePlot(false);
        }

        /// <summary>
        /// 測定点の追加 (スイープごとに系列を分ける)
        /// </summary>
        private void AddChartPoint(DataPoint point, bool isFirstOfSweep)
        {
            var model = MeasPlotModel;
            if (model == null)
            {
                return;
            }
            lock (model.SyncRoot)
            {
                // A first point with no series yet also opens one, even if the sweep flag is
                // false.
                if (m_sweepSeries == null || isFirstOfSweep)
                {
                    m_sweepSeries = new LineSeries()
                    {
                        MarkerType = MarkerType.Circle,
                        MarkerSize = 3,
                    };
                    model.Series.Add(m_sweepSeries);
                }
                m_sweepSeries.Points.Add(point);
            }
            // The data is marked changed before the refit, so each new point both redraws and
            // rescales the chart.
            model.InvalidatePlot(true);
            UpdateChartRange();
        }
        #endregion
    }
}
