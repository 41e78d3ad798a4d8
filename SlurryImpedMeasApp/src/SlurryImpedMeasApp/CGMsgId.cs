/*
 * Message and error identifiers as string constants, each in the form MSG or ERR, a three-digit
 * category, a hyphen and a three-digit serial. The category follows the region: 000 common, 001
 * app state, 010 device connection, 011 and 012 measurement, 020 and 021 calibration, 040 viewer,
 * 041 R editing, 050 and 051 settings, 060 updates, 070 and 071 analysis, 080 presets and 090
 * license. Because these are const, their values are compiled into every caller, so changing one
 * needs those callers rebuilt; the message text itself is not held here.
 */
namespace SlurryImpedMeasApp
{
    public static class CGMsgId
    {
        #region 共通
        //共通エラー
        public const string ERR_COMMON_INTERNAL_ERR = "ERR000-001";            // 内部エラー

        /// <summary>
        /// Common category 000 separates license failures by the feature attempted: 002 for the USB
        /// license, 003 and 005 for analysis, 004 for page moves, 006 for viewer actions, 007 for
        /// activation and 008 for measurement conditions.
        /// </summary>
        public const string ERR_COMMON_USB_LICENSE_ERR = "ERR000-002";          // USBライセンスのエラー

        public const string ERR_COMMON_LICENSE_ANALYSIS = "ERR000-003";      // 解析ライセンスが無いのにも関わらず解析機能を実行した

        public const string ERR_COMMON_LICENSE_MOVE_PAGE = "ERR000-004";      // ライセンスが無いのにも関わらず画面遷移しようとした

        public const string ERR_COMMON_LICENSE_ANALYSIS_BUTTON = "ERR000-005";      // 解析ライセンスが無いのにも関わらず解析実行ボタンを押した

        public const string ERR_COMMON_LICENSE_VIEW = "ERR000-006";      // ビュアーライセンスが無いのにも関わらず計算値表作成・計算値表インポートのボタンを押した

        /// <summary>
        /// A different id from ERR_LICENSE_ACTIVATE (ERR090-001) at the end of the class, so code
        /// comparing against one of them will not match the other.
        /// </summary>
        public const string ERR_COMMON_LICENSE_ACTIVATE = "ERR000-007";          // ライセンス認証エラー

        public const string ERR_COMMON_LICENSE_MEAS = "ERR000-008";      // 測定ライセンスが無いのにも関わらず測定条件の作成・編集ボタンを押した
        #endregion

        #region 状態管理
        //状態管理系メッセージ
        public const string MSG_STAT_CHECK_REBOOT = "MSG001-001";   //アプリ再起動確認メッセージ
        /// <summary>
        /// State messages share category 001 with ERR_STAT_MULTISTART; the MSG or ERR prefix, not
        /// the number, tells a message from an error.
        /// </summary>
        public const string MSG_STAT_REBOOT = "MSG001-002";         //アプリ再起動実行メッセージ
        public const string MSG_STAT_CHECK_EXIT = "MSG001-003";     //アプリ終了確認メッセージ
        //状態管理系エラー
        public const string ERR_STAT_MULTISTART = "ERR001-001";     //多重起動エラー
        #endregion

        #region 機器接続
        //機器接続系エラー
        public const string ERR_CONN_MULTIPLE_LCR_METER = "ERR010-001";
        /// <summary>
        /// Not-connected has its own id per context: this one, ERR_MEAS_NOT_CONNECT (ERR011-005),
        /// ERR_CALIB_CONNECT (ERR020-004), ERR_SETUP_CONNECT (ERR050-001) and
        /// ERR_UPDATE_FAILED_CONNECT (ERR060-001).
        /// </summary>
        public const string ERR_CONN_NOT_CONNECT = "ERR010-002";
        #endregion

        #region 測定
        //測定系メッセージ
        public const string MSG_MEAS_ASK_STOP = "MSG011-001";   //測定停止確認メッセージ
        public const string MSG_MEAS_PROMPT_FILE_NAME = "MSG011-002";   // ファイル名を入力するメッセージ
        public const string MSG_MEAS_STOP = "MSG011-003";       //測定停止メッセージ
        // 測定結果（正常終了）
        public const string MSG_MEAS_SUCCESS = "MSG011-004";                    // 測定成功
        public const string MSG_MEAS_CONNECTED = "MSG011-005";                  // 測定点数が少ないことを知らせるメッセージ
        //測定系エラー
        public const string ERR_MEAS_COMMENT = "ERR011-001";
        public const string ERR_MEAS_INIT_DEVICE = "ERR011-002";
        public const string ERR_MEAS_RANGE = "ERR011-003";
        public const string ERR_MEAS_FAILED_FILE = "ERR011-004";
        public const string ERR_MEAS_NOT_CONNECT = "ERR011-005";
        public const string ERR_MEAS_FAILED_GET_VALUE = "ERR011-006";
        public const string ERR_MEAS_COMM_FAILED = "ERR011-007";
        public const string ERR_MEAS_LCR_TYPE = "ERR011-008";
        public const string ERR_MEAS_GET_SETTING_FAILED = "ERR011-009";
        /// <summary>
        /// Serials jump from 009 to 011 here; no constant in this class uses ERR011-010.
        /// </summary>
        public const string ERR_MEAS_START = "ERR011-011";
        public const string ERR_MEAS_STOP = "ERR011-012";
        public const string ERR_MEAS_FAILED = "ERR011-013";
        public const string ERR_MEAS_CONDITIONS_SAVE = "ERR011-014";
        public const string ERR_MEAS_CONDITIONS_LOAD = "ERR011-015";

        /// <summary>
        /// Serial 999 sits apart from the 001–015 run as the measurement category's unknown case.
        /// </summary>
        public const string ERR_MEAS_UNKNOWN = "ERR011-999";
        #endregion

        #region 測定状態
        //測定状態系メッセージ
        public const string MSG_MEASSTAT_COMPLETE = "MSG012-001";           //測定完了ステータス
        /// <summary>
        /// Measurement status texts use their own category 012, apart from the measurement messages
        /// in 011.
        /// </summary>
        public const string MSG_MEASSTAT_ABORT = "MSG012-002";              //測定中断ステータス
        public const string MSG_MEASSTAT_MEASURING = "MSG012-003";          // 測定中
        #endregion

        #region 校正
        //校正系メッセージ
        public const string MSG_CALIB_SUCCESS_OPEN = "MSG020-001";      // ｵｰﾌﾟﾝ校正の成功を知らせるメッセージ
        public const string MSG_CALIB_SUCCESS_SHORT = "MSG020-002";     // ｼｮｰﾄ校正の成功を知らせるメッセージ
        public const string MSG_CALIB_SET_SHORT_PLATE = "MSG020-003";   // LCRのシャント台にネジ止めを要求するメッセージ
        public const string MSG_CALIB_ASK_RESET_DATE = "MSG020-004";    // 初期化しますか？
        public const string MSG_CALIB_ASK_CANCEL = "MSG020-005";       // 校正をキャンセルするか？
        public const string MSG_CALIB_SET_SA9001 = "MSG020-006";
        /// <summary>
        /// No constant here uses MSG020-007; serials go from 006 to 008.
        /// </summary>
        public const string MSG_CALIB_CANCELED = "MSG020-008";          // 校正がキャンセルされました。
        public const string MSG_CALIB_NO_CLOSING = "MSG020-009";        // 電極をディスクに乗せていない可能性がありますが開始しますか?

        //校正系エラー
        public const string ERR_CALIB_OPEN_FAILURE = "ERR020-001";      // ｵｰﾌﾟﾝ校正失敗
        public const string ERR_CALIB_SHORT_FAILURE = "ERR020-002";     // ｼｮｰﾄ校正失敗
        public const string ERR_CALIB_INIT_FAILURE = "ERR020-003";      // 初期化実行の失敗
        public const string ERR_CALIB_CONNECT = "ERR020-004";           // 未接続

        /// <summary>
        /// Instrument type checks have one id per context: this one, ERR_MEAS_LCR_TYPE (ERR011-008)
        /// and ERR_SETUP_LCR_TYPE (ERR050-005).
        /// </summary>
        public const string ERR_CALIB_LCR_TYPE = "ERR020-005";          // 未対応の機器名
        #endregion

        #region 校正状態
        //校正実行系メッセージ
        public const string MSG_CALIBSTAT_COMPLETED = "MSG021-001";     // 校正完了
        public const string MSG_CALIBSTAT_CANCELED = "MSG021-002";      // 校正中断完了

        //校正実行系エラー
        public const string ERR_CALIBSTAT_FAIL = "ERR021-001";          // 校正失敗
        #endregion

        #region ビュアー
        // ビュアー確認系メッセージ
        public const string MSG_VIEWER_CHECK_CLEAR_LIST_DATA = "MSG040-001";        // 一覧表全削除実行確認
        public const string MSG_VIEWER_CHECK_CLEAR_GROUP = "MSG040-002";            // グループ削除確認

        #region 計測値表作成系
        /// <summary>
        /// Viewer messages for building the value table use serials from 101, keeping them apart
        /// from the 001–002 list messages in the same MSG040 category; the viewer error ids below
        /// restart at ERR040-001.
        /// </summary>
        public const string MSG_VIEWER_CHECK_CLEAR_ALL_FILES = "MSG040-101";        // ファイル一覧解除の確認(メッセージ方針からビュアー番号を040に変更しました)
        public const string MSG_VIEWER_CHECK_ADD_EXPORT_FILE = "MSG040-102";        // 書き出しファイル追加確認(メッセージ方針からビュアー番号を040に変更しました)
        public const string MSG_VIEWER_FINISH_SAVE_EXPORT_FILE = "MSG040-103";      // 書き出し保存完了(メッセージ方針からビュアー番号を040に変更しました)
        // ビュアーエラー
        public const string ERR_VIEWER_FAILED_LOAD_FILE = "ERR040-001";             // ファイル読込失敗
        public const string ERR_VIEWER_ADD_LIMITED_LIST = "ERR040-002";             // 一覧表登録最大超過エラー
        public const string ERR_VIEWER_CREATED_LIMITED_GROUP = "ERR040-003";        // グループ登録最大超過エラー
        public const string ERR_VIEWER_NO_SELECTED_DATA = "ERR040-004";             // 選択行なしエラー

        #endregion
        #endregion

        /// <summary>
        /// R editing uses category 041, next to the viewer's 040, with one message and three
        /// errors.
        /// </summary>
        public const string MSG_REDIT_WROTE_R = "MSG041-001";       // 「Rを書き込みました」のメッセージ
        public const string ERR_REDIT_FILED_CALC = "ERR041-001";    // 「演算に失敗しました」のメッセージ
        public const string ERR_REDIT_FILED_WRITE = "ERR041-002";    // 「Rの書き込みに失敗しました」のメッセージ
        public const string ERR_REDIT_INTERNAL_ERR = "ERR041-003";  // 「不正な操作です」のメッセージ

        #region 設定
        // 設定系エラー
        public const string ERR_SETUP_CONNECT = "ERR050-001";               // 設定中に未接続が発生
        public const string ERR_START_FREQUENCY_HIGH = "ERR050-002";        // 開始周波数が高い
        public const string ERR_STOP_FREQUENCY_LOW = "ERR050-003";          // 終了周波数が低い
        public const string ERR_UPDATE_SETUP = "ERR050-004";                // アプリの設定内容の変更に失敗
        public const string ERR_SETUP_LCR_TYPE = "ERR050-005";              // 設定中にＬＣＲタイプの照合でNG確認

        /// <summary>
        /// Uses category 051, while the settings errors above use 050.
        /// </summary>
        public const string MSG_CHANGE_DECIMAL_SEPARATOR = "MSG051-001";    // 計測値ファイルの「小数第化法」「カンマ区切り」を変更したか
        #endregion

        #region バージョン確認
        // バージョン
        public const string MSG_UPDATE_CHECK = "MSG060-001";           // ダウンロードして実行するか
        public const string MSG_UPDATE_SAME_VERSION = "MSG060-002";    // バージョンが同じなので最新版
        public const string MSG_UPDATE_CANCEL = "MSG060-003";           // バージョンアップ取消し

        /// <summary>
        /// Update errors restart at 001 under ERR060, independent of the MSG060 serials.
        /// </summary>
        public const string ERR_UPDATE_FAILED_CONNECT = "ERR060-001"; // バージョンアップ処理中に未接続が発生
        public const string ERR_UPDATE_FAILED_DOWNLOAD = "ERR060-002"; // ダウンロード障害
        public const string ERR_UPDATE_FAILED_TIMEOUT = "ERR060-003"; // タイムアウト
        #endregion

        #region 解析
        //解析系メッセージ
        public const string MSG_ANA_CHECK_REMOVE_SELECT_MEAS_CSV = "MSG070-002";    // 取込選択解除確認
        /// <summary>
        /// Analysis messages begin at serial 002; no MSG070-001 is defined in this class.
        /// </summary>
        public const string MSG_ANA_CHECK_STOP_ANALYSIS = "MSG070-003";             // 解析停止確認
        public const string MSG_ANA_SET_ALL_CONDITION = "MSG070-004";               // 全条件設定要求
        public const string MSG_ANA_CHECK_REMOVE_ANA_DATA = "MSG070-005";           // 解析済みデータ解除確認
        public const string MSG_ANA_COMPLETE_ANALYSIS = "MSG070-006";               // 解析終了
        public const string MSG_ANA_ABORTED_ANALYSIS = "MSG070-007";                // 解析強制終了（エラー発生による）
        public const string MSG_ANA_CHECK_INIT_ANA_SETTINGS = "MSG070-008";         // 解析設定初期化確認
        public const string MSG_ANA_PROMPT_ANACSV_FILE_NAME = "MSG070-009";         // 解析結果CSVファイル名入力要求
        public const string MSG_ANA_PROMPT_WAVECSV_FILE_NAME = "MSG070-010";        // 再現波形CSVファイル名入力要求
        //解析系エラー
        public const string ERR_ANA_FAILED_LOAD_MEAS_CSV = "ERR070-001";             // 測定CSV読込失敗
        /// <summary>
        /// Analysis has two separate count limits: 002 for the number of loaded measurement CSVs
        /// and 006 for the number of result CSV files written in advance.
        /// </summary>
        public const string ERR_ANA_REGIST_MEAS_CSV_MAX = "ERR070-002";             // 測定CSV読込登録最大超過
        public const string ERR_ANA_NOT_SELECT_MEAS_CSV = "ERR070-003";             // 測定CSV選択なし
        public const string ERR_ANA_ONLY_SELECT_OK_MEAS_CSV = "ERR070-004";         // 「OK」測定CSVのみ選択可能
        public const string ERR_ANA_NOT_FREQ_CONSIST = "ERR070-005";                // 取込測定CSV群の周波数不整合
        public const string ERR_ANA_REGIST_ANA_CSV_MAX = "ERR070-006";              // 解析結果CSV事前出力最大出力ファイル数超過
        public const string ERR_ANA_NOT_SELECT_OK_DATA = "ERR070-007";              // 「OK」データ選択なし
        public const string ERR_ANA_FAILED_SAVE_ANA_CSV = "ERR070-008";              // 解析結果CSVファイル保存失敗
        public const string ERR_ANA_NOT_SET_ANA_CSV_FILE_NAME = "ERR070-009";       // 解析結果CSVファイル名未入力
        public const string ERR_ANA_FAILED_SAVE_WAVE_CSV = "ERR070-010";             // 再現波形CSVファイル保存失敗
        public const string ERR_ANA_NOT_SET_WAVE_CSV_FILE_NAME = "ERR070-011";      // 再現波形CSVファイル名未入力
        public const string ERR_ANA_NOT_ENOUGH_ANA_SETTINGS = "ERR070-012";         // 解析設定不足
        /// <summary>
        /// The low and high frequency checks are adjacent ids 013 and 014, each matching the
        /// frequency side named in its constant.
        /// </summary>
        public const string ERR_ANA_NOT_SET_LOW_FREQ = "ERR070-013";                // 低周波側緩和時間数の5以上入力
        public const string ERR_ANA_NOT_SET_HIGH_FREQ = "ERR070-014";               // 高周波側緩和時間数の5以上入力

        //解析状態系メッセージ
        public const string MSG_ANASTAT_COMPLETED = "MSG071-001";       // 解析完了
        #endregion

        #region プリセット

        public const string MSG_PRESET_CHECK_DELETE = "MSG080-001";     // プリセット削除確認

        /// <summary>
        /// Preset errors restart at 001 in category 080, independent of the MSG080 serial.
        /// </summary>
        public const string ERR_PRESET_ALREADY_REGISTERED = "ERR080-001";   // 既に登録されています
        public const string ERR_PRESET_SOME_FIELDS_NOT_INPUT = "ERR080-002";   // 一部の項目が未入力になっています

        #endregion

        #region ライセンス
        // ライセンス系エラー
        public const string ERR_LICENSE_ACTIVATE = "ERR090-001";            // ライセンス認証

        #endregion

    }
}
