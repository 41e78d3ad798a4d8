/*
 * Holds the application's fixed values in one static class. These cover settings file names that
 * CGFunc.GetSettingXmlFilePath joins to the settings folder, default values, tables that turn enum
 * members into display or CSV text, and signal-level ranges per LCR signal mode. Paths for data,
 * binaries and the title are here too. The static constructor fills the executable's directory and
 * name from the entry assembly before any member is used. The tables are mutable dictionaries, and
 * all but the readonly ones can also be reassigned, so a change made anywhere is seen
 * process-wide. The indexer throws KeyNotFoundException for a key with no entry.
 */
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;
using GALRALIX.Helper;
using DS.Tools;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 定数定義クラス
    /// </summary>
    public static class CGDefine
    {
        /// <summary>
        /// プロダクト ID
        /// </summary>
        public const string APP_MANAGEMENT_ID = "SA2634";
        /// <summary>
        /// アプリケーションの情報保存用INIファイル名
        /// </summary>
        public const string APPLICATION_INI_FILE_NAME = "SlurryImpedMeasApp.ini";
        /// <summary>
        /// 各種設定ファイル( InIファイル方式 )
        /// </summary>
        public const string SYSTEM_SETTING_DEFAULT_FILE_NAME = "SystemSetting.ini";
        /// <summary>
        /// 各種XML設定ファイル
        /// </summary>
        public const string SETTINGS_XML_MAIN   = "MainSettings.xml";          // メイン画面
        /// <summary>
        /// Each name is joined to the settings folder by GetSettingXmlFilePath; renaming one
        /// changes the path returned for that screen, so a file saved under the old name is no
        /// longer the one found.
        /// </summary>
        public const string SETTINGS_XML_MEAS   = "MeasSettings.xml";          // 測定タブ画面
        public const string SETTINGS_XML_ANA    = "AnalysisSettings.xml";      // 解析タブ画面
        public const string SETTINGS_XML_VIEWER = "ViewerSettings.xml";        // ビュアータブ画面
        public const string SETTINGS_XML_SETUP  = "SetupSettings.xml";         // 測定条件設定画面
        public const string SETTINGS_XML_CALIBRATION    = "CalibSettings.xml";           // キャリブレーション設定画面
        public const string SETTINGS_XML_APP_SETUP      = "AppSetupSettings.xml";        // アプリケーション設定画面
        public const string SETTINGS_XML_COMM_SETUP     = "CommSetupSettings.xml";       // 通信設定画面
        /// <summary>
        /// MANAGER, LICENSE and PRESETLIST files are located by GetSettingXmlFilePath, but none of
        /// them is reset by CGFunc.InitializeAllSettings.
        /// </summary>
        public const string SETTINGS_XML_MANAGER        = "ManagerSettings.xml";         // 制御データ設定画面
        public const string SETTINGS_XML_LICENSE        = "LicenseSettings.xml";        // ライセンス登録
        public const string SETTINGS_XML_PRESETLIST     = "PresetListSettings.xml";     // 測定条件プリセット登録
        /// <summary>
        /// SPECフォルダ名
        /// </summary>
        public const string SPEC_DIRECTORY_NAME = "Spec";
        /// <summary>
        /// ログ情報
        /// </summary>
        public const string LOG_FILE_TYPE_APP       = "APP";
        public const string LOG_FILE_TYPE_OPERATION = "OPERATION";

        public const string METER_TYPE_FILE_DIR = "MeterTypes";

        public const string LOG_CONF_FILE = "Log.ini";
        public const string LOG_SECT_APP = "APP";
        public const string LOG_SECT_ERROR = "ERROR";
        public const string LOG_SECT_DATA_ACQ = "DATA_ACQ";
        public const string LOG_SECT_ANALYSIS = "ANALYSIS";

        public const string UNIT_DISPLACER = "mm";
        public const string UNIT_PRESSURE_N = "kN";
        public const string UNIT_PRESSURE_PA = "MPa";

        /// <summary>
        /// フォントサイズの変更に使用する
        /// </summary>
        public const double APP_FONT_SCALE = 1.2;
        /// <summary>
        /// 通信のタイムアウト
        public const int    DEFAULT_SERIAL_COMM_TIMEOUT = 5000;
        /// <summary>
        /// 既定の設定ファイルを格納するフォルダ名
        /// </summary>
        public const string DEFAULT_SETTINGS_FOLDER = ".\\Settings";
        /// <summary>
        /// 通信ログを出力するかどうか
        /// </summary>
        public const bool   DEFAULT_ENABLE_COMM_LOG = false;
        // 表示設定：ディフォルトの出力桁数
        public const int DEFAULT_DEFAULT_DIGITS = 6;
        // ウィンドウ：ディフォルトのウィンドウSTATE
        public const WindowState DEFAULT_WINDOW_STATE = WindowState.Normal;
        // ウィンドウ：ディフォルトのウィンドウ幅
        public const double DEFAULT_WINDOW_WIDTH = 1200;
        // ウィンドウ：ディフォルトのウィンドウ高さ
        public const double DEFAULT_WINDOW_HEIGHT = 680;
        // ウィンドウ：ディフォルトのウィンドウ左座標
        public const double DEFAULT_WINDOW_LEFT = 0;
        // ウィンドウ：ディフォルトのウィンドウ上座標
        public const double DEFAULT_WINDOW_TOP = 0;
        // 既定のバージョン
        public const string DEFAULT_VERSION = "1.00.0.0";

        public static Dictionary<E_ON_OFF, string> OnOffEnum = new Dictionary<E_ON_OFF, string>
        {
            { E_ON_OFF.ON, "ON" },
            { E_ON_OFF.OFF, "OFF" },
        };

        public static Dictionary<E_LCR_SIGNAL_MODE, string> LcrSignalModeEnum = new Dictionary<E_LCR_SIGNAL_MODE, string>
        {
            { E_LCR_SIGNAL_MODE.V, "V" },
            { E_LCR_SIGNAL_MODE.CV, "CV" },
            { E_LCR_SIGNAL_MODE.CC, "CC" },
        };

        /// <summary>
        /// MEDIUM is written "MED" rather than its member name, so converting text back must search
        /// this table's values instead of parsing the enum name.
        /// </summary>
        public static Dictionary<E_LCR_SPEED, string> LcrSpeedEnum = new Dictionary<E_LCR_SPEED, string>
        {
            { E_LCR_SPEED.FAST, "FAST" },
            { E_LCR_SPEED.MEDIUM, "MED" },
            { E_LCR_SPEED.SLOW, "SLOW" },
            { E_LCR_SPEED.SLOW2, "SLOW2" },
        };

        /// <summary>
        /// Unlike LcrSpeedEnum, the slow settings here are SLOW1 and SLOW2, so the two speed tables
        /// are not interchangeable.
        /// </summary>
        public static Dictionary<E_RM_SPEED, string> RmSpeedEnum = new Dictionary<E_RM_SPEED, string>
        {
            { E_RM_SPEED.FAST, "FAST" },
            { E_RM_SPEED.MEDIUM, "MED" },
            { E_RM_SPEED.SLOW1, "SLOW1" },
            { E_RM_SPEED.SLOW2, "SLOW2" }
        };

        /// <summary>
        /// FontWeightEnum and FontWeightTable must keep the same keys; a weight added to one but
        /// not the other makes the indexer throw for it in the other.
        /// </summary>
        public static Dictionary<E_FONT_WEIGHT, string> FontWeightEnum = new Dictionary<E_FONT_WEIGHT, string>
        {
            { E_FONT_WEIGHT.Thin, "Thin" },
            { E_FONT_WEIGHT.ExtraLight, "ExtraLight" },
            { E_FONT_WEIGHT.UltraLight, "UltraLight" },
            { E_FONT_WEIGHT.Light, "Light" },
            { E_FONT_WEIGHT.Normal, "Normal" },
            { E_FONT_WEIGHT.Regular, "Regular" },
            { E_FONT_WEIGHT.Medium, "Medium" },
            { E_FONT_WEIGHT.DemiBold, "DemiBold" },
            { E_FONT_WEIGHT.SemiBold, "SemiBold" },
            { E_FONT_WEIGHT.Bold, "Bold" },
            { E_FONT_WEIGHT.ExtraBold, "ExtraBold" },
            { E_FONT_WEIGHT.UltraBold, "UltraBold" },
            { E_FONT_WEIGHT.Black, "Black" },
            { E_FONT_WEIGHT.Heavy, "Heavy" },
            { E_FONT_WEIGHT.ExtraBlack, "ExtraBlack" },
            { E_FONT_WEIGHT.UltraBlack, "UltraBlack" },

        };

        /// <summary>
        /// Several WPF weights are aliases with equal values, for example Normal and Regular or
        /// Black and Heavy, so going from a FontWeight back to a member cannot tell these pairs
        /// apart.
        /// </summary>
        public static Dictionary<E_FONT_WEIGHT, FontWeight> FontWeightTable = new Dictionary<E_FONT_WEIGHT, FontWeight>
        {
            { E_FONT_WEIGHT.Thin, System.Windows.FontWeights.Thin },
            { E_FONT_WEIGHT.ExtraLight, System.Windows.FontWeights.ExtraLight },
            { E_FONT_WEIGHT.UltraLight, System.Windows.FontWeights.UltraLight },
            { E_FONT_WEIGHT.Light, System.Windows.FontWeights.Light },
            { E_FONT_WEIGHT.Normal, System.Windows.FontWeights.Normal },
            { E_FONT_WEIGHT.Regular, System.Windows.FontWeights.Regular },
            { E_FONT_WEIGHT.Medium, System.Windows.FontWeights.Medium },
            { E_FONT_WEIGHT.DemiBold, System.Windows.FontWeights.DemiBold },
            { E_FONT_WEIGHT.SemiBold, System.Windows.FontWeights.SemiBold },
            { E_FONT_WEIGHT.Bold, System.Windows.FontWeights.Bold },
            { E_FONT_WEIGHT.ExtraBold, System.Windows.FontWeights.ExtraBold },
            { E_FONT_WEIGHT.UltraBold, System.Windows.FontWeights.UltraBold },
            { E_FONT_WEIGHT.Black, System.Windows.FontWeights.Black },
            { E_FONT_WEIGHT.Heavy, System.Windows.FontWeights.Heavy },
            { E_FONT_WEIGHT.ExtraBlack, System.Windows.FontWeights.ExtraBlack },
            { E_FONT_WEIGHT.UltraBlack, System.Windows.FontWeights.UltraBlack },
        };

        #region デバイス名称一覧

        /// <summary>
        /// Only the LCR name is used in DevNoToNameTbl; the other three names are plain constants
        /// here.
        /// </summary>
        public const string DEV_NAME_DISP_MET   = "Displacement Meter";
        public const string DEV_NAME_PRESS_MET  = "Pressure Meter";
        public const string DEV_NAME_LCR_MET    = "LCR Meter";
        public const string DEV_NAME_RES_MET    = "Resist Meter";

        #endregion

        #region デバイス番号と名称テーブル

        /// <summary>
        /// One entry only: looking up any other E_DEVTYP_NO value with the indexer throws, so
        /// callers need TryGetValue or ContainsKey for them.
        /// </summary>
        public static readonly Dictionary<E_DEVTYP_NO, string> DevNoToNameTbl = new Dictionary<E_DEVTYP_NO, string>()
        {
            { E_DEVTYP_NO.DNO_LCR_MET,   DEV_NAME_LCR_MET },
        };

        #endregion

        #region 表示用文言定義

        public static Dictionary<E_MEAS_MODE, string> MeasModeToCsvStrTbl = new Dictionary<E_MEAS_MODE, string>
        {
            { E_MEAS_MODE.AC_SWEEP, "SWEEP" },
            { E_MEAS_MODE.AC_CONT,  "CONT" },
            { E_MEAS_MODE.DC,       "DC" },
        };

        /// <summary>
        /// Lower-case text, with ONE_POINT written as "1point", so it cannot be produced from the
        /// member names by ToString.
        /// </summary>
        public static Dictionary<E_REDIT_COMMON_CALC_TYPE, string> CalcTypeToStrTbl = new Dictionary<E_REDIT_COMMON_CALC_TYPE, string>
        {
            { E_REDIT_COMMON_CALC_TYPE.FITTING, "fitting" },
            { E_REDIT_COMMON_CALC_TYPE.AVERAGE, "average" },
            { E_REDIT_COMMON_CALC_TYPE.ONE_POINT, "1point" },
        };

        /// <summary>
        /// Only these two results have text; looking up any other E_MEAS_FILE_LOAD_RES value with
        /// the indexer throws.
        /// </summary>
        public static Dictionary<E_MEAS_FILE_LOAD_RES, string> MeasFileLoadResTable = new Dictionary<E_MEAS_FILE_LOAD_RES, string>
        {
            { E_MEAS_FILE_LOAD_RES.SUCCESS, "Succeeded" },
            { E_MEAS_FILE_LOAD_RES.INCOMPATIBLE, "Incompatible" },
        };

        /// <summary>
        /// AUTO has text here but no entry in AnaRelaxationProcessNumIntTable below, so a number
        /// exists only for ONE to FOUR.
        /// </summary>
        public static Dictionary<E_ANA_RELAXATION_PROCESS_NUM, string> AnaRelaxationProcessNumTable = new Dictionary<E_ANA_RELAXATION_PROCESS_NUM, string>
        {
            { E_ANA_RELAXATION_PROCESS_NUM.ONE, "1" },
            { E_ANA_RELAXATION_PROCESS_NUM.TWO, "2" },
            { E_ANA_RELAXATION_PROCESS_NUM.THREE, "3" },
            { E_ANA_RELAXATION_PROCESS_NUM.FOUR, "4" },
            { E_ANA_RELAXATION_PROCESS_NUM.AUTO, "Auto" }
        };

        /// <summary>
        /// Looking up AUTO with the indexer throws KeyNotFoundException, so Auto must be settled
        /// before asking for a count; ONE gives 1 and FOUR gives 4.
        /// </summary>
        public static Dictionary<E_ANA_RELAXATION_PROCESS_NUM, int> AnaRelaxationProcessNumIntTable = new Dictionary<E_ANA_RELAXATION_PROCESS_NUM, int>
        {
            { E_ANA_RELAXATION_PROCESS_NUM.ONE, 1 },
            { E_ANA_RELAXATION_PROCESS_NUM.TWO, 2 },
            { E_ANA_RELAXATION_PROCESS_NUM.THREE, 3 },
            { E_ANA_RELAXATION_PROCESS_NUM.FOUR, 4 },
        };

        public static Dictionary<E_ANA_INIT_VALUE, string> AnaInitializeValueTable = new Dictionary<E_ANA_INIT_VALUE, string>
        {
            { E_ANA_INIT_VALUE.AUTO, "Auto" },
            { E_ANA_INIT_VALUE.MANUAL, "Manual" },
        };

        /// <summary>
        /// Fixed English text for each cutoff mode; AnaCutoffModeRDKeyTable maps the same three
        /// modes to resource keys instead.
        /// </summary>
        public static Dictionary<E_ANA_CUTOFF_MODE, string> AnaCutoffModeTable = new Dictionary<E_ANA_CUTOFF_MODE, string>
        {
            { E_ANA_CUTOFF_MODE.AUTO, "Auto" },
            { E_ANA_CUTOFF_MODE.MANUAL_HIGH_AUTO_LOW, "Manual of High, Auto of Low" },
            { E_ANA_CUTOFF_MODE.MANUAL_BOTH, "Manual" },
        };

        /// <summary>
        /// Keys into the application resources. CGFunc.GetResourceDictionaryString returns an empty
        /// string for a key that is missing, so these must match the resource names exactly.
        /// </summary>
        public static Dictionary<E_ANA_CUTOFF_MODE, string> AnaCutoffModeRDKeyTable = new Dictionary<E_ANA_CUTOFF_MODE, string>
        {
            { E_ANA_CUTOFF_MODE.AUTO, "AnalysisPage.listRangeOfFreq.Item0.Content" },
            { E_ANA_CUTOFF_MODE.MANUAL_HIGH_AUTO_LOW, "AnalysisPage.listRangeOfFreq.Item1.Content" },
            { E_ANA_CUTOFF_MODE.MANUAL_BOTH, "AnalysisPage.listRangeOfFreq.Item2.Content" },
        };

        /// <summary>
        /// OTHER maps to an empty string, so it shows as blank text instead of a name.
        /// </summary>
        public static Dictionary<E_HIGH_FREQ_EEC, string> AnaHighFreqEECValueTable = new Dictionary<E_HIGH_FREQ_EEC, string>
        {
            { E_HIGH_FREQ_EEC.NONE, "None" },
            { E_HIGH_FREQ_EEC.R_L, "R-L" },
            { E_HIGH_FREQ_EEC.OTHER, "" },
        };

        /// <summary>
        /// As in the high-frequency table, OTHER has empty text, and R_CPE is written "R//CPE".
        /// </summary>
        public static Dictionary<E_LOW_FREQ_EEC, string> AnaLowFreqEECValueTable = new Dictionary<E_LOW_FREQ_EEC, string>
        {
            { E_LOW_FREQ_EEC.CPE, "CPE" },
            { E_LOW_FREQ_EEC.R_CPE, "R//CPE" },
            { E_LOW_FREQ_EEC.OTHER, "" },
        };

        /// <summary>
        /// NO_SELECT carries prompt text here, whereas in the conductive, binder, solvent,
        /// dispersant and relaxation tables NO_SELECT maps to an empty string.
        /// </summary>
        public static Dictionary<E_METERIAL_NAME, string> ActiveMaterialNameTable = new Dictionary<E_METERIAL_NAME, string>
        {
            { E_METERIAL_NAME.NO_SELECT, "Select the material..." },
            { E_METERIAL_NAME.NMC, "Lithium Nickel Manganese Cobalt Oxide (NMC)" },
            { E_METERIAL_NAME.LFP, "Lithium Iron Phosphate (LFP)" },
            { E_METERIAL_NAME.NCA, "Lithium Nickel Cobalt Aluminum Oxide (NCA)" },
            { E_METERIAL_NAME.LCO, "Lithium Cobalt Oxide (LCO)" },
            { E_METERIAL_NAME.LMO, "Lithium Manganese Oxide (LMO)" },
            { E_METERIAL_NAME.LI_CFX_MNO2, "Lithium/Carbon Fluoride-Manganese Dioxide (Li/CFx-MnO2)" },
            { E_METERIAL_NAME.NONE, "None" },
            { E_METERIAL_NAME.GRAPHITE, "Graphite" },
            { E_METERIAL_NAME.SIO, "Silicon Oxide (SiO)" },
            { E_METERIAL_NAME.SI, "Silicon (Si)" },
            { E_METERIAL_NAME.LTO, "Lithium Titanate (LTO)" },
            { E_METERIAL_NAME.ACTIVATED_CARBON, "Activated Carbon" },
        };

        public static Dictionary<E_CONDUCTIVE_NAME, string> ConductiveAdditivesNameTable = new Dictionary<E_CONDUCTIVE_NAME, string>
        {
            { E_CONDUCTIVE_NAME.NO_SELECT, "" },
            { E_CONDUCTIVE_NAME.AB, "Acetylene Black (AB)" },
            { E_CONDUCTIVE_NAME.FB, "Furnace Black (FB)" },
            { E_CONDUCTIVE_NAME.GRAPHITE, "Graphite" },
            { E_CONDUCTIVE_NAME.CNT, "Carbon Nanotube (CNT)" },
        };

        public static Dictionary<E_BINDER_NAME, string> BinderNameTable = new Dictionary<E_BINDER_NAME, string>
        {
            { E_BINDER_NAME.NO_SELECT, "" },
            { E_BINDER_NAME.PVDF, "Polyvinylidene Difluoride (PVDF)" },
            { E_BINDER_NAME.SBR, "Styrene-Butadiene Rubber (SBR)" },
            { E_BINDER_NAME.NONE, "None" },
            { E_BINDER_NAME.PTFE, "Polytetrafluoroethylene (PTFE)" },
        };

        public static Dictionary<E_SOLVENT_NAME, string> SolventNameTable = new Dictionary<E_SOLVENT_NAME, string>
        {
            { E_SOLVENT_NAME.NO_SELECT, "" },
            { E_SOLVENT_NAME.NMP, "N-Methyl-2-Pyrrolidone (NMP)" },
            { E_SOLVENT_NAME.WATER, "Water" },
        };

        public static Dictionary<E_DISPERSANT_NAME, string> DispersantNameTable = new Dictionary<E_DISPERSANT_NAME, string>
        {
            { E_DISPERSANT_NAME.NO_SELECT, "" },
            { E_DISPERSANT_NAME.NONE, "None" },
            { E_DISPERSANT_NAME.PVP, "Polyvinylpyrrolidone (PVP)" },
            { E_DISPERSANT_NAME.MC, "Methyl Cellulose (MC)" },
            { E_DISPERSANT_NAME.CMC, "Carboxymethyl Cellulose Sodium Salt (CMC)" },
        };

        public static Dictionary<E_RLAXATION_NAME, string> RlaxationProcessTable = new Dictionary<E_RLAXATION_NAME, string>
        {
            { E_RLAXATION_NAME.NO_SELECT, "" },
            { E_RLAXATION_NAME.THE_HIGHEST, "The Highest Frequency Side" },
            { E_RLAXATION_NAME.SECOND_HIGHEST, "Second Highest Frequency Side" },
            { E_RLAXATION_NAME.OTHER_THAN, "Other Than The Highest Frequency Side" },
            { E_RLAXATION_NAME.THE_LOWEST, "The Lowest Frequency Side" },
            { E_RLAXATION_NAME.SECOND_LOWEST, "Second Lowest Frequency Side" },
        };

        #endregion

        #region Diapersion Setting 範囲設定値

        /// <summary>
        /// Level bounds per LCR signal mode: V and CV both span 1.0E-2 to 1.0, and CC spans 1.0E-5
        /// to 1.0E-2. V and CV are separate objects that happen to hold equal values.
        /// </summary>
        public static readonly CRangeValue<double> RANGE_LEVEL_V = new CRangeValue<double>( 1.0E-2, 1.0 );
        public static readonly CRangeValue<double> RANGE_LEVEL_CV = new CRangeValue<double>( 1.0E-2, 1.0 );
        /// <summary>
        /// These fields must stay above RangeLevelSignalTbl: static initializers run in text order,
        /// and moving the table first would store null for all three modes.
        /// </summary>
        public static readonly CRangeValue<double> RANGE_LEVEL_CC = new CRangeValue<double>( 1.0E-5, 1.0e-2 );

        /// <summary>
        /// 信号モードによる設定範囲テーブル
        /// </summary>
        public static readonly Dictionary<E_LCR_SIGNAL_MODE, CRangeValue<double>> RangeLevelSignalTbl = new Dictionary<E_LCR_SIGNAL_MODE, CRangeValue<double>>()
        {
            { E_LCR_SIGNAL_MODE.V,     RANGE_LEVEL_V  },
            { E_LCR_SIGNAL_MODE.CV,    RANGE_LEVEL_CV },
            { E_LCR_SIGNAL_MODE.CC,    RANGE_LEVEL_CC },
        };

        #endregion

        #region アプリケーションデータパス

        /// <summary>
        /// Built on every get from the machine-wide CommonApplicationData folder plus fixed
        /// subfolders and the product ID. Nothing here creates it, and GetSettingXmlFilePath falls
        /// back to CurAppDataPath when it is missing.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                                 System.Environment.SpecialFolder.CommonApplicationData),
                                 "BRILAVEL", CGDefine.APP_MANAGEMENT_ID, "Data");
            }
        }
        public static string CurAppDataPath
        {
            get
            {
                // Path.Combine keeps the ".\" segment, giving the executable folder followed by
                // \.\Files, which Windows resolves to a Files folder beside the application.
                return Path.Combine( CTools.GetAppPath(), @".\Files" );
            }
        }
        #endregion

        /// <summary>
        /// アプリケーションバイナリの絶対パス
        /// </summary>
        public readonly static string AppBinDirectory = "";

        /// <summary>
        /// アプリケーションバイナリ名
        /// </summary>
        public readonly static string AppBinName      = "";

        /// <summary>
        /// アプリケーションのアセンブリ名
        /// </summary>
        public static string AppAssemblyName { get; private set; } = "";

        /// <summary>
        /// Runs once, before the first use of any CGDefine member; static field initializers,
        /// including the empty defaults for AppBinDirectory and AppBinName, run before this body.
        /// </summary>
        static CGDefine()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly returns null when the process was not started from a managed
            // executable, e.g. under some test hosts. Both values then stay empty, and CCommLog's
            // default folder becomes the relative path CommLog.
            if (null != entryAssembly)
            {
                // Location is the full path of the executable file, so C:\App\Meas.exe gives
                // C:\App here and Meas for AppBinName.
                AppBinDirectory = System.IO.Path.GetDirectoryName(entryAssembly.Location);
                AppBinName      = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);
            }
        }

        /// <summary>
        /// アプリケーションのアセンブリ名を設定する
        /// </summary>
        /// <param name="strAssemblyName">アセンブラ名</param>
        public static void SetAssemblyName(string strAssemblyName)
        {
            // AppAssemblyName stays an empty string until this is called; its private setter
            // leaves this method as the only way to change it.
            AppAssemblyName = strAssemblyName;
        }

        #region アプリケーションのタイトル情報

        /// <summary>
        /// アプリケーションのタイトル(Excel出力などで使用するものでリソースに無い場合はフォールバックする)
        /// </summary>
        public static string AppTitle
        {
            get
            {
                // Application.Current must be set here; the resource entry wins when present, and
                // its ToString result is used whatever its type.
                if (Application.Current.Resources.Contains("Application.Title"))
                {
                    return Application.Current.Resources["Application.Title"].ToString();
                }
                else
                {
                    // Fallback from the assembly's product attribute when the resources have no
                    // title.
                    return CAssemblyPropertyInfo.AssemblyProduct;
                }
            }
        }

        #endregion
    }
}
