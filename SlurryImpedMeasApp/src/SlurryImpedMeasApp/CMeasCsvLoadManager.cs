/*
 * Reads a measurement CSV by trying up to three column layouts in a fixed order and records which
 * one worked. The constructor builds two app-specific layouts, one with a header block and one
 * without. Their delimiter and decimal separator come from the app settings, falling back to comma
 * and period. The third layout is the first preset flagged as default in the preset list, if there
 * is one. Load returns the first layout that CMeasCsvLoader reads with SUCCESS and sets FormatType
 * to match. FormatType is UNKNOWN when no layout works or an exception occurs. Each successful
 * load is logged with the layout's preset name.
 */
using System;
using System.Linq;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
  /// <summary>
  /// 測定csvファイル読み込みマネージャクラス。
  /// 原本（Excel出力csv）、解析アプリ出力csv自動判別読込。<br/>
  /// </summary>
  internal class CMeasCsvLoadManager
  {
    #region "定数"
    /// <summary>
    /// Both app layouts expect this text in the first header column.
    /// </summary>
    private const string FIRST_COLUMN_HEADER_ITEM = "Frequency(Hz)";
    #endregion

    #region "メンバ"
    /// <summary>自身のクラス名。</summary>
    private readonly string LOG_MOD_NAME = "";

    /// <summary>
    /// ロガーラッパー。
    /// ログ IDはAPP。
    /// </summary>
    private CLocalLogWrapper m_wlog;

    /// <summary>CSVローダー。</summary>
    private CMeasCsvLoader m_loader;

    /// <summary>アプリ設定データ。</summary>
    private DataAppSettings AppSettingsData { get; }
    #endregion

    public enum E_FORMAT_TYPE
    {
      UNKNOWN,    //!<不明
      APP_WITH_HEADER,  //!<解析アプリのフォーマットかつヘッダー有り
      APP_WITHOUT_HEADER,    //!<解析アプリのフォーマットかつヘッダー無し
      ORGINAL,    //!<原本のフォーマット
    }

    /// <summary>
    /// 使用フォーマットタイプ。
    /// </summary>
    public E_FORMAT_TYPE FormatType { get; private set; }

    /// <summary>
    /// 解析アプリケーションフォーマット(ヘッダー有り)。
    /// </summary>
    private readonly DataMeasCsvFormatSettings APP_SPECIFIC_FORMAT_WITH_HEADER;

    /// <summary>
    /// 解析アプリケーションフォーマット(ヘッダー無し)。
    /// </summary>
    private readonly DataMeasCsvFormatSettings APP_SPECIFIC_FORMAT_WITHOUT_HEADER;
    
    /// <summary>アプリケーションプリセットリスト設定データ。</summary>
    private DataMeasCsvPresetList PresetListSettingsData { get; }

    /// <summary>
    /// 原本フォーマット。
    /// </summary>
    private readonly DataMeasCsvFormatSettings ORIGINAL_FORMAT;

    /// <summary>
    /// デフォルトのCSVフォーマット指定を使い、コンストラクタ。
    /// </summary>
    public CMeasCsvLoadManager() 
    {
      try {
        LOG_MOD_NAME = GetType().Name;
        m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);

        AppSettingsData = App.AppSettingsData;
        // The two app layouts below share the column mapping: frequency 1, status 2, Re 3, Im 4.
        // They differ in data start row (23 versus 2) and in the comment cell (row 20, column 2
        // versus -1, -1).
        PresetListSettingsData = App.PresetListSettingsData;

        //解析アプリケーションフォーマットをここで直用意
        APP_SPECIFIC_FORMAT_WITH_HEADER = new DataMeasCsvFormatSettings() {
          PresetName = "App-specific format with header",
          RowStart = { Value = 23 },
          ColumnFrequency = { Value = 1 },
          ColumnRe = { Value = 3 },
          ColumnIm = { Value = 4 },
          DelimiterType = AppSettingsData?.Csv.Delimiters ?? E_CSV_DELIMITERS.COMMA,
          SeparatorType = AppSettingsData?.Csv.DecimalSeparator ?? E_CSV_DECIMAL_SEPARATOR.PERIOD,
          ColumnStatus = 2,
          FirstColumnHeaderItem = FIRST_COLUMN_HEADER_ITEM,
          CommentRow = 20,
          CommentColumn = 2,
        };

        //解析アプリケーションフォーマットをここで直用意(ヘッダー無し)
        //敢えて、ヘッダーを削り、列チェックが掛からないように設定。
        APP_SPECIFIC_FORMAT_WITHOUT_HEADER = new DataMeasCsvFormatSettings() {
          PresetName = "App-specific format without header",
          RowStart = { Value = 2 },
          ColumnFrequency = { Value = 1 },
          ColumnRe = { Value = 3 },
          ColumnIm = { Value = 4 },
          DelimiterType = AppSettingsData?.Csv.Delimiters ?? E_CSV_DELIMITERS.COMMA,
          SeparatorType = AppSettingsData?.Csv.DecimalSeparator ?? E_CSV_DECIMAL_SEPARATOR.PERIOD,
          ColumnStatus = 2,
          FirstColumnHeaderItem = FIRST_COLUMN_HEADER_ITEM,
          CommentRow = -1,
          CommentColumn = -1,
        };

        //原本フォーマットを保持
        if (PresetListSettingsData?.Presets != null && (PresetListSettingsData?.Presets.Count ?? 0) > 0) {
          //デフォルトプリセットを探す
          var defaultPresets = PresetListSettingsData.Presets.Where((item) => {
            return item.IsDefault;
          });
          // Only the first preset flagged as default is used. With none flagged, or an empty list,
          // this stays null and Load skips the original format.
          ORIGINAL_FORMAT = defaultPresets.Any() ? defaultPresets.First() : null;
        } else {
          ORIGINAL_FORMAT = null;
        }

        m_loader = new CMeasCsvLoader();
      }
      catch (Exception ex) {
        m_wlog.LogErr(ex);
        throw;
      }
    }

    /// <summary>
    /// privateだと呼び出し元で呼び出せないので、定義。
    /// 主にUTと管理者での呼出し用
    /// </summary>
    /// <param name="dataAppSettings">アプリケーション設定情報</param>
    internal CMeasCsvLoadManager(DataAppSettings dataAppSettings) : this()
    {
      // The parameterless constructor has already run. This constructor only overrides the
      // delimiter and separator of the two app layouts and leaves the preset layout unchanged.
      APP_SPECIFIC_FORMAT_WITH_HEADER.DelimiterType = dataAppSettings.Csv.Delimiters;
      APP_SPECIFIC_FORMAT_WITH_HEADER.SeparatorType = dataAppSettings.Csv.DecimalSeparator;

      APP_SPECIFIC_FORMAT_WITHOUT_HEADER.DelimiterType = dataAppSettings.Csv.Delimiters;
      APP_SPECIFIC_FORMAT_WITHOUT_HEADER.SeparatorType = dataAppSettings.Csv.DecimalSeparator;
    }

    /// <summary>
    /// 測定ファイル読み込み。
    /// インピーダンスデータに読込フォーマット情報も格納する。
    /// 基本的にUIスレッド上で実行すること
    /// </summary>
    /// <param name="fileName">測定ファイル名。</param>
    /// <param name="impedance">インピーダンスデータ(結果)</param>
    /// <returns>true:正常、false:異常</returns>
    public bool Load(string fileName, out DataImpedance impedance)
    {
      impedance = null;

      // The order is no-header, then with-header, then preset. A file that several layouts read
      // without error is reported as the first of them.
      try {
        //解析アプリフォーマットエラーなしで読めるか(ヘッダ無し)
        if (m_loader.Load(fileName, APP_SPECIFIC_FORMAT_WITHOUT_HEADER, out impedance) == CMeasCsvLoader.E_ERR_CD.SUCCESS) {
          FormatType = E_FORMAT_TYPE.APP_WITHOUT_HEADER;
          return true;
        }

        //解析アプリフォーマットエラーなしで読めるか(ヘッダ有り)
        if (m_loader.Load(fileName, APP_SPECIFIC_FORMAT_WITH_HEADER, out impedance) == CMeasCsvLoader.E_ERR_CD.SUCCESS) {
          FormatType = E_FORMAT_TYPE.APP_WITH_HEADER;
          return true;
        }

        //原本フォーマットエラーなしで読めるか
        if (ORIGINAL_FORMAT != null && m_loader.Load(fileName, ORIGINAL_FORMAT, out impedance) == CMeasCsvLoader.E_ERR_CD.SUCCESS) {
          FormatType = E_FORMAT_TYPE.ORGINAL;
          return true;
        }

        //いずれかのフォーマットで読み込めず
        FormatType = E_FORMAT_TYPE.UNKNOWN;
        return false;
      }
      catch (Exception ex) {
        m_wlog.LogErr(ex);
        // Setting UNKNOWN here keeps the finally block from logging a success.
        FormatType = E_FORMAT_TYPE.UNKNOWN;
        return false;
      }
      finally {
        // Every path sets FormatType before this block runs, so only a load that actually
        // succeeded is logged.
        if (FormatType != E_FORMAT_TYPE.UNKNOWN) {
          string preName = "Unknown format";
          switch (FormatType)
          {
            case E_FORMAT_TYPE.APP_WITH_HEADER:
              preName = APP_SPECIFIC_FORMAT_WITH_HEADER.PresetName;
              break;
            case E_FORMAT_TYPE.APP_WITHOUT_HEADER:
              preName = APP_SPECIFIC_FORMAT_WITHOUT_HEADER.PresetName;
              break;
            case E_FORMAT_TYPE.ORGINAL:
              // ORIGINAL_FORMAT is non-null here, because ORGINAL is only set after the null check
              // above passed.
              preName = ORIGINAL_FORMAT.PresetName;
              break;
            default:
              preName = "Unknown format";
              break;
          }
          m_wlog.LogInf($"Success load measurement csv by format \"{preName}\".({fileName})");
        }
      }
    }
  }
}
