/*
 * Drives the measurement screen of the WPF app: each button handler logs the click, checks the
 * license where needed and hands the device work to CPageMeasViewModel, which is also the page's
 * DataContext. Long device checks run inside Task.Run, and the steps that open dialogs or change
 * bound flags are sent back to the UI thread with Dispatcher.Invoke. The page and the view model
 * share the flags EnableStartMeas, IsConnecting and IsAborting, which drive button state and the
 * waiting panels. The constructor sets DataContext before InitializeComponent, builds the chart
 * afterwards, and hooks the comment box last.
 */
using Microsoft.Win32;
using OxyPlot.Wpf;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfCustomControl;
using static SlurryImpedMeasApp.CDevieStatusInfo;
using static SlurryImpedMeasApp.CPageMeasViewModel;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// PageMeas.xaml の相互作用ロジック
    /// </summary>
    public partial class PageMeas : BasePage
    {
        /// <summary>
        /// デバイス接続待ちタイムアウト(ms)
        /// </summary>
        private const int WAIT_CONNECT_TIMEOUT_MS = 60000;

        /// <summary>
        /// PageName
        /// </summary>
        public string PageName
        {
            get
            {
                // A fixed label that is the same for every instance.
                return "Page Meas";
            }
        }

        /// <summary>
        /// 出力ログ用モジュール名称
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// ログインスタンス(プロセスログ用)
        /// </summary>
        private DS.LogSpace.ILocalLog m_log;


        /// <summary>
        /// A local log with rotation, created in the constructor for the APP log id; all handlers
        /// write their operation and error entries through it.
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// App.ini Class.
        /// </summary>
        private CAppIni m_appIni;

        /// <summary>
        /// VeiwModel Class.
        /// </summary>
        private CPageMeasViewModel m_viewModel;
        /// <summary>
        /// 測定結果ファイルパス(ファイル出力時に使用)
        /// </summary>
        private string m_measCsvPath = "";

        /// <summary>
        /// 作業指示番号変更時に変更前の作業指示番号を保持
        /// </summary>
        private string m_prevComment = "";

        /// <summary>
        /// CPageMeasクラスの新しいインスタンスを生成します。
        /// </summary>
        public PageMeas(CPageMeasViewModel vm)
        {
            // Rejects a missing view model first, so DataContext and every handler can assume
            // m_viewModel is set.
            if (vm == null)
            {
                throw new ArgumentNullException("CPageMeasViewModel (PageMeas view model) is NULL.");
            }

            // The readonly field is assigned here. GetType() returns the runtime type, so a
            // derived page would log under its own class name.
            LOG_MOD_NAME = GetType().Name;
            // Assigned before the try so the catch below can log a failure from any later step.
            m_log = App.LogManager.App;

            try
            {
                // ローカルログ(ローテーション付き)
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                // アプリケーション情報
                m_appIni = App.AppIni;
                // ViewModel
                m_viewModel = vm;
                // DataContext
                DataContext = vm;
                // 初期化処理
                InitializeComponent();
                // グラフ初期化
                m_viewModel.InitChart();
                // 作業指示番号
                m_prevComment = m_viewModel.InputData.SaveIn.Comment;
                // Subscribed only after InitializeComponent has created the box and m_prevComment
                // holds the saved comment, so the first change already has a valid value to roll
                // back to.
                textBoxComment.TextChanged += textBoxComment_TextChanged;
            }
            catch (Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                // The exception is rethrown after logging, so the caller gets no half-built page.
                throw;
            }
        }
        /// <summary>
        /// ページ終了
        /// </summary>
        public void ReleasePage()
        {
            // All shutdown work is delegated to the view model; the page itself holds nothing that
            // needs releasing.
            m_viewModel.Exit();
        }

        #region イベントハンドラ
        /// <summary>
        /// [Measure Start] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disables Start before any check, so a second click cannot begin a parallel start
                // while the background task runs; each failure path below sets it back to true.
                m_viewModel.EnableStartMeas = false;
                m_wlog.LogOpe("Click [Measure Start].");

                // ライセンスチェック
                if (!CheckLicensePageMeas())
                {
                    // The license error uses a literal message id; Start is re-enabled so the user
                    // can try again.
                    CMessageBox.ShowErrorMessage("ERR000-008");
                    m_viewModel.EnableStartMeas = true;
                    return;
                }

                // The LCR model check runs off the UI thread; only the file dialog and StartMeas
                // are sent back to the dispatcher.
                Task.Run(() =>
                {
                    try
                    {
                        // LCR 接続機種チェック（ON時）
                        if (!m_viewModel.CheckConnectLcrFreqRange(out bool isRetryConnectLcrFail))
                        {
                            // Start is re-enabled only when the check failed without a failed
                            // reconnect retry; when isRetryConnectLcrFail is true, EnableStartMeas
                            // is left unchanged here.
                            if (!isRetryConnectLcrFail)
                            {
                                // EnableStartMeas is a bound property, so it is set through the
                                // dispatcher rather than from the worker thread.
                                Application.Current.Dispatcher.Invoke(() => m_viewModel.EnableStartMeas = true);
                            }
                            return;
                        }

                        // 測定結果ファイルパスの取得
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 測定結果ファイルが選択されていない場合には測定開始させない
                            if (!SetMeasResultCsv(out m_measCsvPath))
                            {
                                // When the save dialog is cancelled, SetMeasResultCsv sets
                                // m_measCsvPath to "" and returns false, so measurement is not
                                // started and Start is usable again.
                                m_viewModel.EnableStartMeas = true;
                                return;
                            }
                            // ビューモデル 数値測定処理
                            m_viewModel.StartMeas();
                        });
                    }
                    catch (Exception ex)
                    {
                        m_wlog.LogErr(ex);
                        // This runs on the worker thread, so the low-level message variant is
                        // used, and only the flag reset goes through the dispatcher.
                        CMessageBox.ShowErrorMessageLowLevel(ex.Message);
                        Application.Current.Dispatcher.Invoke(() => m_viewModel.EnableStartMeas = true);
                    }
                });
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessageLowLevel(ex.Message);
            }
        }

        /// <summary>
        /// [Abort] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Abort works in two steps: pause while asking, then stop in the background.
                m_wlog.LogOpe("Click [Abort].");

                // The finally resumes measurement on every path. For example, the user presses
                // Cancel: PauseMeas(true), the dialog returns Cancel, the return runs, then
                // PauseMeas(false), and measurement continues with no stop. On OK it also resumes
                // before StopMeas runs.
                try
                {
                    // 測定の一時停止
                    m_viewModel.PauseMeas(true);

                    // 停止確認メッセージ
                    if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_MEAS_ASK_STOP) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                finally
                {
                    // 測定の再開
                    m_viewModel.PauseMeas(false);
                }

                // 測定中断中(ローディングパネル用)
                m_viewModel.IsAborting = true;

                // IsAborting is set first so the loading panel shows before the stop begins.
                // StopMeas runs off the UI thread, and this handler does not reset IsAborting.
                Task.Run(() =>
                {
                    // ビューモデル 測定停止処理
                    m_viewModel.StopMeas();
                });
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// [Setup] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSetup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same flow as Start: a license check on the UI thread, a device check in a task,
                // then the dialog on the dispatcher.
                m_wlog.LogOpe("Click [Setup].");

                // ライセンスチェック
                if (!CheckLicensePageMeas())
                {
                    CMessageBox.ShowErrorMessage("ERR000-008");
                    return;
                }

                // CheckConnectLcrTypeSetup may try to reconnect. A null status means the reconnect
                // failed and nothing more happens; otherwise the status bar is updated and the
                // setup dialog still opens.
                Task.Run(() =>
                {
                    try
                    {
                        // LCR 機種接続確認
                        if (!m_viewModel.CheckConnectLcrTypeSetup(out CConnScreenInfo devStatLCR))
                        {
                            // 再接続失敗時
                            if (devStatLCR == null) { return; }

                            // 再接続成功時はステータスバー表示の更新
                            m_viewModel.UpdateDevStatLCR(devStatLCR);
                        }

                        // The dialog must be created on the UI thread. The backup is a copy taken
                        // before the dialog, so edits made in the dialog can be found afterwards.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 基準値確認用
                            DataMeasRefSetup backup = new DataMeasRefSetup(App.MeasRefSetupData);

                            // LCR 型式
                            m_viewModel.GetLcrDevInfo(out DataLcrType lcrType);

                            // 設定画面
                            var window = new SettingWindow(lcrType);
                            // With the main window as Owner, ShowDialog stays modal above it. The
                            // LCR type is passed to the constructor and also set through the
                            // property.
                            window.Owner = Application.Current.MainWindow;
                            window.LcrType = lcrType;
                            window.ShowDialog();

                            // Because && short-circuits, SetDevParam runs only when the settings
                            // changed. Closing the dialog without edits makes Compare true, so
                            // nothing is written to the device.
                            if (!App.MeasRefSetupData.Compare(backup) && !m_viewModel.SetDevParam().isSuccess)
                            {
                                // デバイスへの設定処理失敗
                                CMessageBox.ShowErrorMessage(CGMsgId.ERR_UPDATE_SETUP, m_wlog);
                            }

                            // サンプルセットアップ 同軸ケーブル長変更時はキャリブレーションデータ削除
                            if (backup.LcrSettings.CableLength != App.MeasRefSetupData.LcrSettings.CableLength)
                            {
                                // A changed cable length clears the calibration history even when
                                // the device write above failed.
                                m_viewModel.ClearCalibHistory();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        m_wlog.LogErr(ex);
                        CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    }
                });
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
        /// <summary>
        /// [Init] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonInit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets the four setting groups of MeasSetupData to their defaults.
                m_wlog.LogOpe("Click [Init].");
                App.MeasSetupData.SweepSettings.Initialize();
                App.MeasSetupData.ContinuousSettings.Initialize();
                App.MeasSetupData.MeasLevel.Initialize();
                App.MeasSetupData.LcrSettings.Initialize();

                // ユーザの接続機種を変更
                if (App.LcrTypeDefault.Name != App.PageMeasSetting.ConnectLcrType.Name)
                {
                    // アプリケーションパラメータ（LCR機種）を変換しxmlファイルに保存
                    CLcrTypeConverter.ConvertSetup(App.LcrTypeDefault, App.PageMeasSetting.ConnectLcrType, m_wlog);
                }

                // 基準値設定 xmlファイルへ保存
                App.MeasSetupData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING));
                // After the XML is written, the reference copy is synced, so the Compare in Setup
                // later sees these defaults as unchanged.
                App.MeasRefSetupData.Copy(App.MeasSetupData);

                // デバイスへの設定処理
                if (!m_viewModel.SetDevParam().isSuccess)
                {
                    // デバイスへの設定処理失敗
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_UPDATE_SETUP, m_wlog);
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
        /// <summary>
        /// [Calibration] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCalibration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The calibration flow follows Setup: license, then a device check in a task, then
                // the window on the UI thread.
                m_wlog.LogOpe("Click [Calibration].");

                // ライセンスチェック
                if (!CheckLicensePageMeas())
                {
                    CMessageBox.ShowErrorMessage("ERR000-008");
                    return;
                }

                Task.Run(() =>
                {
                    try
                    {
                        // LCR 機種接続確認
                        if (!m_viewModel.CheckConnectLcrTypeCalib(out var devStatLCR))
                        {
                            // 再接続失敗時
                            if (devStatLCR == null) { return; }

                            // 再接続成功時はステータスバー表示の更新
                            m_viewModel.UpdateDevStatLCR(devStatLCR);
                        }

                        // The view model builds the calibration window; it is shown here on the
                        // dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // ViewModelで、CalibWindowを生成
                            var window = m_viewModel.GetCalibWindow();
                            // CalibWindow表示
                            window.Owner = Application.Current.MainWindow;
                            // ShowDialog blocks until the window closes. SetCalibHistory runs
                            // afterwards however the window was closed.
                            window.ShowDialog();

                            // 測定器関連設定（キャリブレーションfile保存）
                            m_viewModel.SetCalibHistory();
                        });
                    }
                    catch (Exception ex)
                    {
                        m_wlog.LogErr(ex);
                        CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    }
                });
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// [Connect Core Dev.] ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            // Logging and the license check sit outside the try, and IsConnecting is raised only
            // after the license passes.
            m_wlog.LogOpe("Click [ConnectCoreDev].");

            // ライセンスチェック
            if (!CheckLicensePageMeas())
            {
                CMessageBox.ShowErrorMessage("ERR000-008");
                return;
            }

            // 接続試行中メッセージON
            m_viewModel.IsConnecting = true;

            try
            {
                // 全デバイス接続済みの場合は通知のみ
                if (m_viewModel.DeviceStatInfo.CheckDispAllDeviceConnected())
                {
                    // When all devices already show as connected, the user is only told so; the
                    // flag is cleared and no reconnect starts.
                    CMessageBox.ShowInfoMessage(CGMsgId.MSG_MEAS_CONNECTED);
                    // 接続試行中メッセージOFF
                    m_viewModel.IsConnecting = false;
                    return;
                }

                // 接続状況監視(リトライ処理判定、接続状況更新)
                // 5秒間隔で接続状態を監視。異常時はリトライ設定にて自動リトライを行う。
                m_viewModel.ReConnect();

                // デバイス接続状況を取得(最大60秒間監視)
                DispConnecting();
            }
            catch (Exception ex)
            {
                // Any failure clears IsConnecting so the waiting message does not stay on screen.
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_UNKNOWN);

                // 接続試行中メッセージOFF
                m_viewModel.IsConnecting = false;
                return;
            }
        }

        /// <summary>
        /// 接続試行中メッセージを表示
        /// </summary>
        private void DispConnecting()
        {
            // 接続試行中メッセージON
            m_viewModel.IsConnecting = true;

            // タイムアウト計測用
            Stopwatch sw = new Stopwatch();
            // The stopwatch starts before the task, so the timeout counts from this call.
            sw.Start();

            // Polls CheckConnecting every 100 ms until it returns false or more than
            // WAIT_CONNECT_TIMEOUT_MS (60000 ms) has passed, which is about 600 polls at most.
            // IsConnecting is cleared on both exits.
            Task.Run(() =>
            {
                while (m_viewModel.CheckConnecting())
                {
                    // 0.1秒スリープ
                    Thread.Sleep(100);

                    // Waitタイムアウト時は終了する
                    if (WAIT_CONNECT_TIMEOUT_MS < sw.ElapsedMilliseconds)
                    {
                        // A timeout is only logged; the loop ends and the waiting message is
                        // cleared like a normal finish.
                        m_wlog.LogErr("Wait re-connect device timeout.");
                        break;
                    }
                }

                // 接続試行中メッセージOFF
                m_viewModel.IsConnecting = false;
            });
        }
        #endregion

        #region コントロールイベント
        /// <summary>
        /// 画面遷移完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Init starts the connection watch first, so DispConnecting has a status to poll.
            m_wlog.LogOpe("Load [PageMeas]");

            // 接続状況監視開始とデバイスステータスランプ点灯
            m_viewModel.Init();

            // 初期エラーチェック 接続未完了の場合は待機状態を表示
            DispConnecting();

            // InitResources has an empty body, so this call changes nothing.
            InitResources();
        }

        /// <summary>
        /// 画面遷移完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Unload [PageMeas]");
        }
        #endregion

        #region リソース
        /// <summary>
        /// リソースファイルの読み込み
        /// </summary>
        private void InitResources()
        {
        }
        #endregion

        #region  グラフ
        /// <summary>
        /// MouseDoubleClickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void plotViewMeas_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //測定中はリセットしない
            if (!m_viewModel.IsMeasuring)
            {
                // Double click restores zoom and pan only while no measurement runs.
                plotViewMeas.ResetAllAxes();
            }
        }

        /// <summary>
        /// 作業指示番号入力状態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // サンプルセットアップ特定文字入力チェック
            if (sender is NumericTextBoxForString textBox)
            {
                // 「"」入力時
                if (textBox.Text.Contains("\""))
                {
                    // Any text with a double quote is rejected and the last accepted text comes
                    // back. For example, with "AB" accepted, typing A"B shows the error and the
                    // box returns to AB. Setting Text raises TextChanged again; the restored text
                    // has no quote, so it takes the else branch.
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_MEAS_COMMENT);
                    // 入力直前の状態に戻す
                    textBox.Text = m_prevComment;
                }
                else
                {
                    // Remembers the last accepted text as the rollback value.
                    m_prevComment = textBox.Text;
                }
            }
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 測定結果保存ファイル設定
        /// </summary>
        /// <returns></returns>
        private bool SetMeasResultCsv(out string csvPath)
        {
            // The defaults make the method return false with an empty path on cancel and on any
            // exception.
            bool retFlag = false;
            csvPath = "";
            try
            {
                string dialogTitle = App.AppMessage.GetMessage(CGMsgId.MSG_MEAS_PROMPT_FILE_NAME);

                // Stand-By Data csv 保存ファイル指定
                SaveFileDialog dlg = new SaveFileDialog
                {
                    FileName = m_viewModel.GetDefaultMeasCsvName(),
                    Filter = "csv file (*.csv)|*.csv",
                    Title = dialogTitle,
                    DefaultExt = ".csv",                //  拡張子
                    RestoreDirectory = true,            //  ダイアログが閉じる前にカレントディレクトリを復元するかどうか
                    OverwritePrompt = true,             //  既存ファイル名指定時の警告ダイアログ表示の有無
                    CheckPathExists = true              //  存在しないパス指定時の警告表示
                };

                // ShowDialog returns a nullable bool, and only true counts; Cancel or closing the
                // dialog leaves the defaults.
                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                    // The chosen name goes to the view model before the caller gets it through
                    // csvPath.
                    m_viewModel.SetMeasCsvName(dlg.FileName);
                    csvPath = dlg.FileName;
                    retFlag = true;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                // An exception counts as not selected, so the caller does not start measuring.
                retFlag = false;
            }
            return retFlag;
        }

        /// <summary>
        /// ウィンドウサイズ変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeasPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The null-conditional skips the call when no view model is set.
            try
            {
                // グラフ(Plot view)のレンジを変更
                m_viewModel?.UpdateChartRange();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// PageMeas ライセンスチェック
        /// </summary>
        private bool CheckLicensePageMeas()
        {
            // When the ini setting turns license checking off, every caller passes.
            if (!m_appIni.EnableCheckLicenseMeasurement)
            {
                return true;
            }
            // ライセンスチェック
            if (!CGFunc.CheckLicense(out E_LICENSE_ERR errCode))
            {
                // The error code is only logged; callers show one fixed license message.
                m_wlog.LogErr($"Failed activate license.({errCode})");
                return false;
            }
            return true;
        }
        #endregion

    }
}
