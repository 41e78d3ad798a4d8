/*
 * Holds application settings read from the INI file at the path given to the constructor. Each
 * property starts from a built-in default, and Read passes the current value as the fallback of
 * each CRwIni call, so a missing key keeps the default, and calling Read again keeps the last
 * values of keys that are still missing. Only the window state and bounds have public setters; the
 * rest change only through Read.
 */
using System.Windows;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーションINIファイル(SlurryImpedMeasApp.ini)の設定値
    /// キーが無い場合は既定値になる。
    /// </summary>
    public class CAppIni
    {
        /// <summary>
        /// Section names of the INI file; the keys inside each section are named in Read.
        /// </summary>
        private const string SECT_GENERAL = "GENERAL";
        private const string SECT_PROC_BASE = "PROC_BASE";
        private const string SECT_ANALYSIS = "ANALYSIS";
        private const string SECT_VIEWER = "VIEWER";
        private const string SECT_MEAS_SETTING_DEFAULT = "MEAS_SETTING_DEFAULT";
        private const string SECT_DEV_LCR_MET = "DEV_LCR_MET";
        private const string SECT_DEBUG = "DEBUG";
        private const string SECT_WINDOW = "WINDOW";

        /// <summary>
        /// INIファイルのパス
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// 設定ファイルを格納するフォルダ名
        /// </summary>
        public string SettingsFolder { get; private set; } = CGDefine.DEFAULT_SETTINGS_FOLDER;

        /// <summary>
        /// 通信ログを出力するかどうか
        /// </summary>
        public bool EnableCommLog { get; private set; } = CGDefine.DEFAULT_ENABLE_COMM_LOG;

        /// <summary>
        /// 接続処理の通信ログを出力するかどうか
        /// </summary>
        public bool EnableCommLog_Connect { get; private set; } = CGDefine.DEFAULT_ENABLE_COMM_LOG;

        /// <summary>
        /// 測定のライセンスチェックを行うかどうか(常に行う)
        /// </summary>
        public bool EnableCheckLicenseMeasurement { get; } = true;

        /// <summary>
        /// CSV出力の有効桁数
        /// </summary>
        public int ProcBase_DefaultDigits { get; private set; } = CGDefine.DEFAULT_DEFAULT_DIGITS;

        /// <summary>
        /// 解析画面に登録できる測定ファイルの最大数
        /// </summary>
        public int Analysis_MeasFileMax { get; private set; } = 100;

        /// <summary>
        /// 解析の初期値を手入力できるかどうか
        /// </summary>
        public bool Analysis_EnableInitManual { get; private set; } = true;

        /// <summary>
        /// ビュアー画面に登録できる解析ファイルの最大数
        /// </summary>
        public int Viewer_AnalysisFileMax { get; private set; } = 100;

        /// <summary>
        /// ビュアー画面のグループの最大数
        /// </summary>
        public int Viewer_GroupMax { get; private set; } = 10;

        /// <summary>
        /// 測定条件の既定値：スイープ開始周波数[Hz]
        /// </summary>
        public double MeasSettingDefault_Sweep_StartFrequency { get; private set; } = 4.0;

        /// <summary>
        /// 測定条件の既定値：スイープ終了周波数[Hz]
        /// </summary>
        public double MeasSettingDefault_Sweep_StopFrequency { get; private set; } = 60000.0;

        /// <summary>
        /// LCRメータ：通信タイムアウト[ms]
        /// </summary>
        public int DevLcrMet_CommTimeoutMs { get; private set; } = CGDefine.DEFAULT_SERIAL_COMM_TIMEOUT;

        /// <summary>
        /// LCRメータ：測定タイムアウト[ms]
        /// </summary>
        public int DevLcrMet_MeasTimeoutMs { get; private set; } = 10000;

        /// <summary>
        /// 解析結果をダンプするかどうか(デバッグ用)
        /// </summary>
        public bool Debug_DumpAnalysisResult { get; private set; } = false;

        /// <summary>
        /// ウィンドウ状態・位置・サイズ
        /// </summary>
        public WindowState WindowState { get; set; } = CGDefine.DEFAULT_WINDOW_STATE;
        public double WindowWidth { get; set; } = CGDefine.DEFAULT_WINDOW_WIDTH;
        public double WindowHeight { get; set; } = CGDefine.DEFAULT_WINDOW_HEIGHT;
        public double WindowLeft { get; set; } = CGDefine.DEFAULT_WINDOW_LEFT;
        public double WindowTop { get; set; } = CGDefine.DEFAULT_WINDOW_TOP;

        /// <summary>
        /// コンストラクタ (INIファイルを読み込む)
        /// </summary>
        /// <param name="filePath">INIファイルのパス</param>
        public CAppIni(string filePath)
        {
            // FilePath must be set before Read, which takes every value from it.
            FilePath = filePath;
            Read();
        }

        /// <summary>
        /// INIファイルを読み込む
        /// </summary>
        public void Read()
        {
            string f = FilePath;

            SettingsFolder = CRwIni.ReadString(f, SECT_GENERAL, "SETTINGS_FOLDER", SettingsFolder);
            EnableCommLog = CRwIni.ReadBoolean(f, SECT_GENERAL, "ENABLE_COMM_LOG", EnableCommLog);
            // Shares the default constant of EnableCommLog but has its own key, so the two are
            // switched separately.
            EnableCommLog_Connect = CRwIni.ReadBoolean(f, SECT_GENERAL, "ENABLE_COMM_LOG_CONNECT", EnableCommLog_Connect);

            ProcBase_DefaultDigits = CRwIni.ReadInt(f, SECT_PROC_BASE, "DEFAULT_DIGITS", ProcBase_DefaultDigits);

            // Values are taken as read, with no range check here, so a zero or negative maximum
            // from the INI reaches the callers unchanged.
            Analysis_MeasFileMax = CRwIni.ReadInt(f, SECT_ANALYSIS, "MEAS_FILE_MAX", Analysis_MeasFileMax);
            Analysis_EnableInitManual = CRwIni.ReadBoolean(f, SECT_ANALYSIS, "ENABLE_INIT_MANUAL", Analysis_EnableInitManual);

            Viewer_AnalysisFileMax = CRwIni.ReadInt(f, SECT_VIEWER, "ANALYSIS_FILE_MAX", Viewer_AnalysisFileMax);
            Viewer_GroupMax = CRwIni.ReadInt(f, SECT_VIEWER, "GROUP_MAX", Viewer_GroupMax);

            // With no keys the sweep defaults are 4 Hz and 60000 Hz; nothing here checks that the
            // start is below the stop.
            MeasSettingDefault_Sweep_StartFrequency = CRwIni.ReadDouble(f, SECT_MEAS_SETTING_DEFAULT, "SWEEP_START_FREQUENCY", MeasSettingDefault_Sweep_StartFrequency);
            MeasSettingDefault_Sweep_StopFrequency = CRwIni.ReadDouble(f, SECT_MEAS_SETTING_DEFAULT, "SWEEP_STOP_FREQUENCY", MeasSettingDefault_Sweep_StopFrequency);

            // Both timeouts are in milliseconds; the communication timeout defaults to the serial
            // timeout constant of CGDefine, the measurement timeout to 10000 ms.
            DevLcrMet_CommTimeoutMs = CRwIni.ReadInt(f, SECT_DEV_LCR_MET, "COMM_TIMEOUT_MS", DevLcrMet_CommTimeoutMs);
            DevLcrMet_MeasTimeoutMs = CRwIni.ReadInt(f, SECT_DEV_LCR_MET, "MEAS_TIMEOUT_MS", DevLcrMet_MeasTimeoutMs);

            Debug_DumpAnalysisResult = CRwIni.ReadBoolean(f, SECT_DEBUG, "DUMP_ANALYSIS_RESULT", Debug_DumpAnalysisResult);

            WindowState = CRwIni.ReadEnum(f, SECT_WINDOW, "STATE", WindowState);
            // Window bounds from the INI are used as read; nothing here keeps them positive or on
            // a screen.
            WindowWidth = CRwIni.ReadDouble(f, SECT_WINDOW, "WIDTH", WindowWidth);
            WindowHeight = CRwIni.ReadDouble(f, SECT_WINDOW, "HEIGHT", WindowHeight);
            WindowLeft = CRwIni.ReadDouble(f, SECT_WINDOW, "LEFT", WindowLeft);
            WindowTop = CRwIni.ReadDouble(f, SECT_WINDOW, "TOP", WindowTop);
        }
    }
}
