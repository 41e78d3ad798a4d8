/*
 * Builds the application-wide static state at startup in a fixed order: INI, logging, messages,
 * LCR types, settings read from XML files, the device reference setup, the CSV decimal separator,
 * then the connection and measurement tasks, and finally the main window. A failure to start
 * logging, or any exception, shows a low-level message box and ends with exit code 1. At exit the
 * tasks are stopped, settings files are deleted when requested, logging is ended and, for a
 * restart, the same executable is launched again. Restart requests only set static flags and queue
 * a close on the dispatcher, so the normal exit path runs first.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーション
    /// 起動時に設定・ログ・メッセージ・各設定データ・タスクを用意してメインウィンドウを表示し、
    /// 終了時にタスクを停止してログを終了する。
    /// </summary>
    public partial class App : Application
    {
        #region アプリケーション共通データ

        /// <summary>アプリケーションINI</summary>
        public static CAppIni AppIni { get; private set; }

        /// <summary>ログ管理</summary>
        public static CLogManager LogManager { get; private set; }

        /// <summary>メッセージ</summary>
        public static CAppMessage AppMessage { get; private set; }

        /// <summary>[MainSettings.xml] メイン画面設定</summary>
        public static DataMainSettings MainSettingData { get; private set; }

        /// <summary>[AppSetupSettings.xml] アプリケーション設定</summary>
        public static DataAppSettings AppSettingsData { get; private set; }

        /// <summary>[CommSetupSettings.xml] 通信設定</summary>
        public static DataCommunicationSettings CommunicationSettingsData { get; private set; }

        /// <summary>[LicenseSettings.xml] ライセンス設定</summary>
        public static DataLicenseSettings LicenseSettingsData { get; private set; }

        /// <summary>[CalibSettings.xml] キャリブレーション設定</summary>
        public static DataCalib CalibData { get; private set; }

        /// <summary>[SetupSettings.xml] 測定条件</summary>
        public static DataMeasSetup MeasSetupData { get; private set; }

        /// <summary>機器に設定した測定条件 (起動時は測定条件のコピー)</summary>
        public static DataMeasRefSetup MeasRefSetupData { get; private set; }

        /// <summary>[PresetListSettings.xml] 測定CSVのプリセット</summary>
        public static DataMeasCsvPresetList PresetListSettingsData { get; private set; }

        /// <summary>[MeasSettings.xml] 測定画面</summary>
        public static DataPageMeas PageMeasSetting { get; private set; }

        /// <summary>[AnalysisSettings.xml] 解析画面</summary>
        public static DataPageAnalysis PageAnalysisSetting { get; private set; }

        /// <summary>[ViewerSettings.xml] ビュアー画面</summary>
        public static DataPageViewer PageViewerSetting { get; private set; }

        /// <summary>既定のLCRタイプ</summary>
        public static DataLcrType LcrTypeDefault { get; private set; }

        /// <summary>LCRタイプ一覧 (MeterTypes フォルダの XML)</summary>
        public static ObservableCollection<DataLcrType> LcrTypeInfos { get; private set; } = new ObservableCollection<DataLcrType>();

        /// <summary>機器接続タスク</summary>
        internal static CTaskConnect DevConnManager { get; private set; }

        /// <summary>測定タスク</summary>
        internal static CTaskMeas DevMeasTask { get; private set; }

        /// <summary>メインウィンドウ</summary>
        public static MainWindow TopWindow { get; private set; }

        #endregion

        /// <summary>
        /// 再起動するか (終了処理の最後に新しいプロセスを起動する)
        /// </summary>
        public static bool IsRestarting { get; private set; }

        /// <summary>
        /// 再起動前に設定ファイルを削除するか
        /// </summary>
        private static bool m_isClearAllData;

        /// <summary>
        /// Module name passed to the log calls of OnStartup and OnExit; it is an instance field, so
        /// the static methods pass typeof(App).Name themselves.
        /// </summary>
        private readonly string LOG_MOD_NAME = typeof(App).Name;

        /// <summary>
        /// 既定のLCRタイプのファイル (Spec フォルダ)
        /// </summary>
        private const string LCR_TYPE_DEFAULT_FILE_NAME = "LcrTypeDefault.xml";

        #region 起動・終了

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Everything below sits in one try block: an exception at any step skips the remaining
            // steps, including showing the main window.
            try
            {
                // アプリケーションINI
                AppIni = new CAppIni(Path.Combine(CGDefine.AppBinDirectory, CGDefine.APPLICATION_INI_FILE_NAME));

                // ログ
                LogManager = new CLogManager();
                // Before logging and messages exist, errors can only go to the low-level message
                // box; the return keeps the remaining startup steps from running after Shutdown(1)
                // has been requested.
                if (!LogManager.Initialize(CGDefine.AppBinDirectory, CGDefine.LOG_CONF_FILE, out string strErr))
                {
                    CMessageBox.ShowErrorMessageLowLevel(strErr);
                    Shutdown(1);
                    return;
                }
                LogManager.App.Info(LOG_MOD_NAME, "Application start.");

                // メッセージ
                AppMessage = new CAppMessage(Path.Combine(CGDefine.AppBinDirectory, CAppMessage.MESSAGE_FILE_NAME));
                AppMessage.Load();

                // LCRタイプ (測定画面・測定条件の既定値が参照するため、設定データより先に読む)
                LoadLcrTypes();

                // 設定データ
                MainSettingData = LoadSettings<DataMainSettings>(E_SCREEN_TYPE.MAIN);
                // Each LoadSettings call, like the one above, yields a usable object: a missing
                // file and a failed read both fall back to Initialize, so startup goes on with
                // defaults.
                AppSettingsData = LoadSettings<DataAppSettings>(E_SCREEN_TYPE.APP_SETTING);
                CommunicationSettingsData = LoadSettings<DataCommunicationSettings>(E_SCREEN_TYPE.COMM_SETTING);
                LicenseSettingsData = LoadSettings<DataLicenseSettings>(E_SCREEN_TYPE.LICENSE);
                CalibData = LoadSettings<DataCalib>(E_SCREEN_TYPE.CALIB);
                MeasSetupData = LoadSettings<DataMeasSetup>(E_SCREEN_TYPE.SETTING);
                PresetListSettingsData = LoadSettings<DataMeasCsvPresetList>(E_SCREEN_TYPE.PRESETLIST);
                // 各画面の設定は、メインウィンドウが作る画面のViewModelが Load() で読み込む
                PageMeasSetting = new DataPageMeas();
                PageAnalysisSetting = new DataPageAnalysis();
                PageViewerSetting = new DataPageViewer();
                MeasRefSetupData = new DataMeasRefSetup();
                MeasRefSetupData.Copy(MeasSetupData);

                // CSVの小数点
                CDecimalSeparator.SetApp();

                // タスク
                DevConnManager = new CTaskConnect(LogManager.App);
                DevMeasTask = new CTaskMeas(LogManager.App);
                // Both tasks are created before either starts; StopTasks stops them in the reverse
                // order, measurement before connection.
                DevConnManager.TaskStart();
                DevMeasTask.TaskStart();

                // メインウィンドウ
                TopWindow = new MainWindow();
                MainWindow = TopWindow;
                TopWindow.Show();
            }
            catch (Exception ex)
            {
                // LogManager is null if the exception came before it was created, for example from
                // the CAppIni constructor, so the error is still shown in the low-level box.
                LogManager?.App.Err(LOG_MOD_NAME, ex);
                CMessageBox.ShowErrorMessageLowLevel(ex.Message);
                Shutdown(1);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Tasks are stopped first, while the logger they were given is still running;
                // Terminate comes only after them.
                StopTasks();

                // Set only by RestartApplicationAllDataClear; the files are deleted here, after
                // the tasks have stopped.
                if (m_isClearAllData)
                {
                    DeleteSettingsFiles();
                }

                LogManager?.App.Info(LOG_MOD_NAME, "Application exit." + (IsRestarting ? " (restart)" : ""));
                LogManager?.Terminate();

                // The current executable is launched with no arguments while this process is still
                // finishing OnExit, after logging has ended.
                if (IsRestarting)
                {
                    Process.Start(Process.GetCurrentProcess().MainModule.FileName);
                }
            }
            catch (Exception ex)
            {
                // Logging may already be terminated here, so an exit error only goes to the
                // console; an exception in any earlier step of the try block also skips the
                // restart.
                Console.WriteLine(LOG_MOD_NAME + ".OnExit: " + ex.Message);
            }

            base.OnExit(e);
        }

        /// <summary>
        /// 機器接続・測定タスクを停止する
        /// </summary>
        internal static void StopTasks()
        {
            DevMeasTask?.TaskStop();
            DevConnManager?.TaskStop();
        }

        #endregion

        #region 再起動

        /// <summary>
        /// アプリケーションを再起動する
        /// (メインウィンドウを通常どおり閉じ、終了処理の最後に新しいプロセスを起動する)
        /// </summary>
        public static void RestartApplication()
        {
            IsRestarting = true;

            // BeginInvoke queues the close on the UI dispatcher and returns at once, so
            // IsRestarting is already set when the close runs and the caller does not wait for it.
            Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // When the main window was never loaded, as after a failed startup,
                // Application.Shutdown is called directly, which ends in OnExit.
                if (TopWindow != null && TopWindow.IsLoaded)
                {
                    TopWindow.Close();
                }
                else
                {
                    Current.Shutdown();
                }
            }));
        }

        /// <summary>
        /// 設定ファイルを削除してアプリケーションを再起動する
        /// (削除は終了時の保存の後に行う)
        /// </summary>
        public static void RestartApplicationAllDataClear()
        {
            // The flag must be set before RestartApplication so that OnExit, which runs later,
            // sees it and deletes the files.
            m_isClearAllData = true;
            RestartApplication();
        }

        /// <summary>
        /// 設定フォルダの設定ファイル(XML)を削除する
        /// </summary>
        private static void DeleteSettingsFiles()
        {
            // Every screen type is tried; types with no settings path and files that do not exist
            // are skipped, and an exception from File.Delete ends the OnExit try block.
            foreach (E_SCREEN_TYPE screen in Enum.GetValues(typeof(E_SCREEN_TYPE)))
            {
                string path = CGFunc.GetSettingXmlFilePath(screen);
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        #endregion

        #region 読み込み

        /// <summary>
        /// 設定データをファイルから読み込む (ファイルがなければ既定値)
        /// </summary>
        private static T LoadSettings<T>(E_SCREEN_TYPE screen) where T : IDataCommon, new()
        {
            T data = new T();
            string path = CGFunc.GetSettingXmlFilePath(screen);
            if (!File.Exists(path))
            {
                data.Initialize();
            }
            else if (!data.ReadXml(path))
            {
                // LogManager.App is used without a null check, so LoadSettings may only run after
                // logging has been initialized, as OnStartup does.
                LogManager.App.Info(typeof(App).Name, "Failed read settings file, use default. (" + path + ")");
                data.Initialize();
            }
            return data;
        }

        /// <summary>
        /// LCRタイプを MeterTypes フォルダの XML ファイルから読み込む
        /// (既定のLCRタイプは Spec フォルダのファイル: どのタイプの SearchKey にも当たらない機器が使う)
        /// </summary>
        private static void LoadLcrTypes()
        {
            LcrTypeDefault = new DataLcrType();
            LcrTypeDefault.ReadXml(Path.Combine(CGDefine.AppBinDirectory, CGDefine.SPEC_DIRECTORY_NAME, LCR_TYPE_DEFAULT_FILE_NAME));

            string dir = Path.Combine(CGDefine.AppBinDirectory, CGDefine.METER_TYPE_FILE_DIR);
            // Without the folder the list stays empty and only the default type is available.
            if (!Directory.Exists(dir))
            {
                return;
            }
            // Only *.xml files directly in the folder are read; a file that fails to read is
            // logged and skipped, FilePath is recorded only for the types that are added, and the
            // list is appended to, not cleared.
            foreach (string file in Directory.GetFiles(dir, "*.xml"))
            {
                var lcrType = new DataLcrType();
                if (lcrType.ReadXml(file))
                {
                    lcrType.FilePath = file;
                    LcrTypeInfos.Add(lcrType);
                }
                else
                {
                    LogManager.App.Info(typeof(App).Name, "Failed read LCR type file. (" + file + ")");
                }
            }
        }

        #endregion
    }
}
