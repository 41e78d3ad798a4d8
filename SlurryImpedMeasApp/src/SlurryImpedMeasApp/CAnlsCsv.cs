/*
 * Writes analysis results to a CSV file and reads them back into DataFileAnalysisProperty objects,
 * using one fixed 42-column layout given by HEADER_ITEMS. Save creates the target folder if needed
 * and writes the file-key row and header row only when the file does not yet exist. It then
 * appends one row per result through WriteRecord. Load reads the whole file into m_allRecords, and
 * LoadRecord walks it from the third row through GetCsvLine, parsing each column by position in
 * the same order WriteRecord wrote it. The reading state (next row index, data-row counter,
 * current row text and the NaN spelling in use) lives in instance fields and is reset at the start
 * of each load.
 */
using GALRALIX.Helper;
using DS.Tools;
using BrilavelLicenseFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 解析結果CSV
    /// </summary>
    internal class CAnlsCsv
    {
        // CSV KEY
        private const string FILE_KEY = "#SLURRY ANALYTICAL SOFTWARE ANALYSIS CSV";

        // ヘッダ行アイテム
        private static readonly string[] HEADER_ITEMS = new string[]
        {
            "FileName",                 // ワーク名
            "Timestamp",                // 保存日時
            "AnalysisStatus",           // 解析ステータス
            "RelaxationProcessNum",     // 緩和プロセス数
            "DCR",                      // 解析値:DC抵抗［Ω］
            "Goodness of fit",          // 解析値:QF
            "AnalysisDllVer",           // 解析DLLバージョン
            "ConfRelaxationProc",       // 解析設定(緩和プロセス数)
            "ConfInitialValue",         // 解析設定(初期値)
            "ConfDataCutoff",           // 解析設定(データカットオフ)
            "ConfCutoffFreqHigh",       // 解析設定(高領域カットオフ値)
            "ConfCutoffFreqLow",        // 解析設定(低領域カットオフ値)
            "RelaxFreq1",               // 解析値: 緩和周波数_P1
            "Rratio1",                  // 解析値: Rratio_P1
            "Uniformity1",              // 解析値: Uniformity_P1
            "RelaxFreq2",
            "Rratio2",
            "Uniformity2",
            "RelaxFreq3",
            "Rratio3",
            "Uniformity3",
            "RelaxFreq4",
            "Rratio4",
            "Uniformity4",
            "RelaxFreq5",
            "Rratio5",
            "Uniformity5",
            "RelaxFreq6",
            "Rratio6",
            "Uniformity6",
            "RelaxFreq7",
            "Rratio7",
            "Uniformity7",
            "RelaxFreq8",
            "Rratio8",
            "Uniformity8",
            "RelaxFreq2-8",
            "Rratio2-8",
            "Uniformity2-8",
            "HighFreqEEC",              // 解析値: 高周波領域EEC推奨(接続装置)回路素子
            "LowFreqEEC",               // 解析値: 低周波領域推奨ワーク回路素子
            "Comment",                  // コメント
        };

        // データ行項目数
        private readonly int DATA_COLUMN_NUM = HEADER_ITEMS.Length;

        /// <summary>
        /// Number of RelaxFreq/Rratio/Uniformity triples in HEADER_ITEMS; both WriteRecord and
        /// LoadRecord step through this many triples. The column total is 12 leading columns + 8×3
        /// + 3 totals + 2 EEC columns + Comment = 42, which is DATA_COLUMN_NUM, so changing this
        /// value also requires matching header entries.
        /// </summary>
        private const int DATA_PEAR_NUM = 8;

        // 有効な桁数
        private readonly int SIGNIFICANT_DIGITS_NUM;
        /// <summary>
        /// Numeric format built once in the constructor from SIGNIFICANT_DIGITS_NUM and applied to
        /// every double that WriteRecord writes.
        /// </summary>
        private readonly string FORMAT_SIGNIF_DIGITS_E;

        // 解析DLLバージョン規定値
        private const string DEFAULT_ANLS_DLL_VER = "V0.00.0";

        // ログ
        private DS.LogSpace.ILocalLog m_log = App.LogManager.App;
        /// <summary>
        /// Set to the runtime type name in the constructor and passed as the module name to both
        /// loggers.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";
        private CLocalLogWrapper m_wlog;

        // 保存ファイルパス
        private string m_saveFilePath = "";
        private int m_lineNo;               // 現在読込み中の行番号
        private DateTime m_time = DateTime.MinValue;
        /// <summary>
        /// The whole file as rows of fields, filled once by LoadCore and then consumed row by row
        /// through GetCsvLine.
        /// </summary>
        private string[][] m_allRecords;
        /// <summary>
        /// Index of the next row GetCsvLine returns; LoadRecord starts it at 2 so the file-key row
        /// and header row are not parsed as data.
        /// </summary>
        private int m_lineIdx;               // 現在行番号
        /// <summary>
        /// The current row joined with ", ", kept only so that failure logs can show the row being
        /// parsed.
        /// </summary>
        private string m_lineStr = "";      // 現在読込み中の行文字列
        /// <summary>
        /// NaN spelling passed to CTools.TryParseDoubleSupportUniqNaN. Load empties it, so
        /// ParseDouble adopts the first text in the file that parses to NaN and uses it for the
        /// remaining cells.
        /// </summary>
        private string m_nanStr = "NaN";

        /// <summary>
        /// Result codes of Save and Load: load-side codes start at 1, save-side codes at 101, and
        /// unexpected exceptions map to ERR_OTHER.
        /// </summary>
        public enum E_ERR_CD
        {
            SUCCESS = 0,

            ERR_ARGUMENT_NULL = 1,      // 引数null
            ERR_DATA_TYPE = 2,          // 文字列から値変換に失敗
            ERR_LOAD_FILE = 3,          // ファイル読込みエラー

            ERR_SAVE_FILE = 101,        // ファイル保存エラー
            ERR_NOT_FOLDER_EXIST = 102,  // フォルダが存在しない

            ERR_OTHER = 100001,
        }

        public CAnlsCsv()
        {
            // The module name is set before the try block because the catch uses it. If the log
            // wrapper or the number format cannot be created, the exception is logged through
            // m_log and rethrown, so construction fails instead of returning an instance without
            // them.
            LOG_MOD_NAME = GetType().Name;

            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);

                // 有効桁数
                SIGNIFICANT_DIGITS_NUM = App.AppIni?.ProcBase_DefaultDigits ?? 6;
                // Digits come from App.AppIni when it yields a value; otherwise 6 are used. The
                // format string is then fixed for the life of the instance.
                FORMAT_SIGNIF_DIGITS_E = CTools.CreateSignifDigitExponentFormat(SIGNIFICANT_DIGITS_NUM);
            }
            catch (Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// 解析結果CSVファイルのデフォルトファイル名取得
        /// </summary>
        /// <param name="measFileName">測定ファイルワーク名</param>
        /// <param name="timestamp">タイムスタンプ。NULLのときはDateTime.Now</param>
        /// <returns></returns>
        public static string GetDefaultFileName(string measFileName, DateTime? timestamp = null)
        {
            // Builds "result_<name>_<stamp>.csv", where name is the measurement file name without
            // its folder and extension and stamp is 14 digits in yyyyMMddHHmmss form. For example,
            // "data/sampleA.dat" gives "result_sampleA_" followed by the 14 digits and ".csv",
            // while a null or empty name drops the middle part, giving "result_<stamp>.csv".
            string fileName = "";

            // タイムスタンプセットがNULLのとき
            if (timestamp == null)
            {
                // From here on timestamp always has a value, so the ?. calls below never produce a
                // null stamp.
                timestamp = DateTime.Now;
            }

            // 測定ファイル名がNULL
            if (string.IsNullOrEmpty(measFileName))
            {
                fileName = string.Format("result_{0}.csv", timestamp?.ToString("yyyyMMddHHmmss"));
            }
            else
            {
                fileName = string.Format("result_{0}_{1}.csv", Path.GetFileNameWithoutExtension(measFileName), timestamp?.ToString("yyyyMMddHHmmss"));
            }

            return fileName;
        }

        /// <summary>
        /// CSV保存
        /// </summary>
        /// <param name="fileName">保存ファイル名</param>
        /// <param name="anlsResults">解析結果</param>
        /// <returns>処理結果</returns> 
        public E_ERR_CD Save(string fileName, List<DataFileAnalysisProperty> anlsResults)
        {
            // A null or empty list is rejected with an exception thrown to the caller rather than
            // with an error code, because this check sits outside the try block.
            if (anlsResults == null || anlsResults.Count <= 0)
            {
                throw new ArgumentNullException("Argument anlsResults is null.");
            }

            try
            {
                var err = E_ERR_CD.SUCCESS;

                // 保存ファイルパス設定、無ければディレクトリを作成
                SetAndCreateSavePath(fileName);

                // ヘッダー保存
                if (!File.Exists(m_saveFilePath))
                {
                    // The file key and header are written only for a new file; an existing file is
                    // appended to as it is, without checking that its header matches HEADER_ITEMS.
                    err = SaveHeader();
                    if (err != E_ERR_CD.SUCCESS)
                    {
                        m_wlog.LogErr("Failed save header of analysis csv.(" + fileName + ")");
                        return err;
                    }
                }

                // 保存ファイル最終行以降を保存
                err = SaveRecord(anlsResults);
                if (err != E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr("Failed save record of analysis csv.(" + fileName + ")");
                    return err;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from folder creation, header writing or SaveRecord (which rethrows)
                // all end here and are reported as ERR_OTHER.
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_OTHER;
            }

            return E_ERR_CD.SUCCESS;
        }

        /// <summary>
        /// ファイル保存フォルダ確保
        /// 保存するファイル名
        /// </summary>
        /// <param name="fileName">ファイルパス</param>
        private void SetAndCreateSavePath(string fileName)
        {
            // For a bare file name this returns an empty string, and no folder is created.
            string saveFolderPath = Path.GetDirectoryName(fileName);

            // ファイル保存フォルダが無かったら新規に作成する
            if (!string.IsNullOrEmpty(saveFolderPath) && !Directory.Exists(saveFolderPath))
            {
                Directory.CreateDirectory(saveFolderPath);
            }

            // The path is stored unchanged. SaveHeader and SaveRecord both open m_saveFilePath, so
            // this must run before either of them.
            m_saveFilePath = fileName;

            return;
        }

        /// <summary>
        /// ヘッダ出力
        /// </summary>  
        private E_ERR_CD SaveHeader()
        {
            // Opens the file in "w" mode and writes two rows: the quoted FILE_KEY, then the header
            // names as they are. A false from WriteLine stops at once with ERR_SAVE_FILE, and
            // exceptions are logged and returned as ERR_OTHER.
            try
            {
                // 出力用ラインリスト
                List<string[]> lines = new List<string[]>()
                {
                    new string[]{CGFunc.Quote(FILE_KEY)},
                    HEADER_ITEMS,
                };

                // 書き込み
                using (CAppCsv csv = new CAppCsv(m_saveFilePath, "w"))
                {
                    // 1行ずつ記録
                    foreach (string[] line in lines)
                    {
                        //ファイルに出力
                        if (csv.WriteLine(line) == false)
                        {
                            return E_ERR_CD.ERR_SAVE_FILE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_OTHER;
            }

            return E_ERR_CD.SUCCESS;
        }

        /// <summary>
        /// 解析結果を保存
        /// </summary>
        /// <param name="anlsResults">解析結果リスト</param>
        private E_ERR_CD SaveRecord(List<DataFileAnalysisProperty> anlsResults)
        {
            try
            {
                // Opens the file in "a" mode so the rows follow whatever the file already holds.
                // The first result that WriteRecord fails to write ends the loop with
                // ERR_SAVE_FILE, leaving the later results unwritten; exceptions are logged and
                // rethrown for Save to convert.
                using (CAppCsv csv = new CAppCsv(m_saveFilePath, "a"))
                {
                    // anlsResultsに存在するデータを1つずつ記録
                    foreach (var data in anlsResults)
                    {
                        if (WriteRecord(csv, data) == false)
                        {
                            return E_ERR_CD.ERR_SAVE_FILE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }

            return E_ERR_CD.SUCCESS;
        }

        /// <summary>
        /// 1行記録
        /// </summary>
        /// <param name="csv">csvアプリクラス</param>
        /// <param name="data">解析結果</param>
        private bool WriteRecord(CAppCsv csv, DataFileAnalysisProperty data)
        {
            // Builds one row in exactly the order of HEADER_ITEMS, 42 fields, because LoadRecord
            // finds each value by its position alone. A column added here must be added to the
            // header and read in LoadRecord at the same index.
            if (csv == null)
            {
                m_wlog.LogErr("Not opened csv file.(" + m_saveFilePath + ")");
                return false;
            }

            // 記録用リスト作成
            List<string> wItems = new List<string>()
            {
                CGFunc.Quote(data.Text),                                   // ワーク名
                CGFunc.Quote(data.DateStr + " " + data.TimeStrMs),         // 保存時刻
                CGFunc.Quote(data.StatusCode),                             // ステータス
            };

            // 計算値有効フラグが true のとき計算結果を出力
            wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.RelaxationNum.ToString()) : "");   // 緩和プロセス数
            // Like the process count above, DCR and goodness of fit are written only when
            // IsDispAnls is true; otherwise their columns are left empty. LoadRecord derives the
            // same flag from the status column and sets these fields to NaN without reading them.
            wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.DCR.ToString(FORMAT_SIGNIF_DIGITS_E)) : "");   // DCR
            wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.GoodnessOfFit.ToString(FORMAT_SIGNIF_DIGITS_E)) : "");   // GoodnessOfFit

            // 解析DLLバージョン
            if (!string.IsNullOrEmpty(data.Results.AnalysisDllVersion))
            {
                // The version is rewritten to a V-prefixed form with a two-digit middle part, for
                // example "1.2.3" becomes "V1.02.3", and an empty version leaves the column blank.
                // LoadRecord skips this column when reading.
                string ver = BuildAnalysisDllVersion(data.Results.AnalysisDllVersion);
                wItems.Add(CGFunc.Quote(ver));
            }
            else
            {
                wItems.Add("");
            }

            // The three setting modes are written as their display text from the CGDefine tables,
            // looked up by key. LoadRecord maps the text back to a key by searching the values and
            // takes the first match, so each text must be unique within its table for the round
            // trip to return the same key.
            wItems.Add(CGFunc.Quote(CGDefine.AnaRelaxationProcessNumTable[data.Settings.RelaxationNumMode]));  // 解析設定値(緩和プロセス数)
            wItems.Add(CGFunc.Quote(CGDefine.AnaInitializeValueTable[data.Settings.InitValue]));               // 解析設定値(初期値)
            wItems.Add(CGFunc.Quote(CGDefine.AnaCutoffModeTable[data.Settings.CutoffMode]));                   // 解析設定値(データカットオフ)

            // 解析設定値(高周波カットオフ値)
            if (!double.IsNaN(data.Settings.FreqHigh.Value))
            {
                // The cutoff values are written whatever IsDispAnls says, and a NaN value becomes
                // a quoted empty string. ParseDouble trims the quotes and reads that cell back as
                // NaN.
                wItems.Add(CGFunc.Quote(data.Settings.FreqHigh.Value.ToString(FORMAT_SIGNIF_DIGITS_E)));
            }
            else
            {
                wItems.Add(CGFunc.Quote(""));
            }

            // 解析設定値(低周波カットオフ値)
            if (!double.IsNaN(data.Settings.FreqLow.Value))
            {
                wItems.Add(CGFunc.Quote(data.Settings.FreqLow.Value.ToString(FORMAT_SIGNIF_DIGITS_E)));
            }
            else
            {
                wItems.Add(CGFunc.Quote(""));
            }

            // Exactly 8 triples are always written so the column count stays fixed. A value is
            // written only if its array reaches index i, the value is not NaN and IsDispAnls is
            // true. For example, with 3 relaxation peaks the columns for peaks 4 to 8 stay empty
            // and come back on load as NaN in arrays of length 8.
            for (int i = 0; i < DATA_PEAR_NUM; i++)
            {
                // 緩和周波数1～8
                if (data.Results.RelaxPeakFreq.Length > i && !double.IsNaN(data.Results.RelaxPeakFreq[i]))
                {
                    wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.RelaxPeakFreq[i].ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
                }
                else
                {
                    wItems.Add("");
                }

                // Rratio1～8
                if (data.Results.Rratios.Length > i && !double.IsNaN((data.Results.Rratios[i])))
                {
                    wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.Rratios[i].ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
                }
                else
                {
                    wItems.Add("");
                }

                // Uniformity1～8
                if (data.Results.Uniformity.Length > i && !double.IsNaN(data.Results.Uniformity[i]))
                {
                    wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.Uniformity[i].ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
                }
                else
                {
                    wItems.Add("");
                }
            }

            // 緩和周波数2～8 
            if (!double.IsNaN(data.Results.RelaxPeakFreq28))
            {
                // The 2-8 aggregate columns follow the same rule as the per-peak values: a NaN
                // value or IsDispAnls false gives an empty column.
                wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.RelaxPeakFreq28.ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
            }
            else
            {
                wItems.Add("");
            }

            // Rratio2～8
            if (!double.IsNaN(data.Results.SumRratio28))
            {
                wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.SumRratio28.ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
            }
            else
            {
                wItems.Add("");
            }

            // Uniformity2～8
            if (!double.IsNaN(data.Results.Uniformity28))
            {
                wItems.Add(data.IsDispAnls ? CGFunc.Quote(data.Results.Uniformity28.ToString(FORMAT_SIGNIF_DIGITS_E)) : "");
            }
            else
            {
                wItems.Add("");
            }

            // 高周波領域EEC推奨(接続装置)回路素子
            if (CGDefine.AnaHighFreqEECValueTable.TryGetValue(data.Results.HighFreqEEC, out var highFreqEEC) && !string.IsNullOrEmpty(highFreqEEC))
            {
                // An EEC key that is missing from the table, or that maps to empty text, gives an
                // empty column. On load, an empty cell is matched against the table values, so it
                // finds a key only if the table holds an entry with empty text; otherwise First
                // throws and the load fails with ERR_DATA_TYPE.
                wItems.Add(CGFunc.Quote(highFreqEEC));
            }
            else
            {
                wItems.Add("");
            }

            // 低周波領域推奨ワーク回路素子
            if (CGDefine.AnaLowFreqEECValueTable.TryGetValue(data.Results.LowFreqEEC, out var lowFreqEEC) && !string.IsNullOrEmpty(lowFreqEEC))
            {
                wItems.Add(CGFunc.Quote(lowFreqEEC));
            }
            else
            {
                wItems.Add("");
            }

            // 備考
            wItems.Add(string.IsNullOrEmpty(data.Comment) ? "" : CGFunc.Quote(data.Comment));   // コメントが空のときは空欄で記録する

            // 書き込みを行う
            // リストに記録したアイテムをヘッダーの順番通りにファイルに記録する
            try
            {
                // A false from WriteLine is passed up as false so that SaveRecord stops with
                // ERR_SAVE_FILE; exceptions are logged here and rethrown.
                if (csv.WriteLine(wItems.ToArray()) == false)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }

            return true;
        }

        /// <summary>
        /// CSV読込
        /// </summary>
        /// <param name="filePath">読込ファイルパス</param>
        /// <param name="anlsResults">解析結果リスト</param>
        /// <returns>処理結果</returns>
        public E_ERR_CD Load(string filePath, out List<DataFileAnalysisProperty> anlsResults)
        {
            // Emptying the NaN spelling makes ParseDouble adopt the first NaN text it meets in
            // this file.
            m_nanStr = string.Empty;

            // anlsResults stays null unless LoadCore succeeds, so callers receive null together
            // with every error code, including a missing file.
            anlsResults = null;

            try
            {
                var err = E_ERR_CD.SUCCESS;

                // 指定ファイルが存在しない場合
                if (!File.Exists(filePath))
                {
                    m_wlog.LogErr("Not exist csv file. (" + filePath + ")");
                    return E_ERR_CD.ERR_LOAD_FILE;
                }

                // m_lineNo and m_lineStr are reset here for the failure log below; m_lineIdx is
                // reset later by LoadRecord.
                m_lineNo = 0;
                m_lineStr = "";

                // CSV読込
                using (CAppCsv csv = new CAppCsv(filePath, "r"))
                {
                    err = LoadCore(csv, out var records);
                    anlsResults = records;

                }
                if (err != E_ERR_CD.SUCCESS)
                {
                    // The log names the last row handed out by GetCsvLine, which is the row that
                    // was being parsed when the failure occurred.
                    m_wlog.LogErr($"Failed load csv. (err:{err}, file:{filePath}, line[{m_lineNo}]:{m_lineStr})");
                    return err;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_OTHER;
            }

            return E_ERR_CD.SUCCESS;
        }

        /// <summary>
        /// データ読込
        /// </summary>
        /// <param name="csv">csv情報</param>
        /// <param name="coreResults">データリスト</param>
        /// <returns>処理結果</returns>
        private E_ERR_CD LoadCore(CAppCsv csv, out List<DataFileAnalysisProperty> coreResults)
        {
            // csv.Read() runs outside the try block, so a read failure propagates to Load and
            // becomes ERR_OTHER. Any exception that LoadRecord rethrows, such as an index past the
            // end of a short row or a text with no table match, is reported here as ERR_DATA_TYPE,
            // and coreResults stays null.
            coreResults = null;
            // 全読込
            m_allRecords = csv.Read();

            List<DataFileAnalysisProperty> datas = new List<DataFileAnalysisProperty>();

            try
            {
                // レコード読込
                var err = LoadRecord(out datas);
                if (err != E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr("Failed to load measurement csv records.");
                    return err;
                }

                coreResults = datas;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_DATA_TYPE;
            }

            return E_ERR_CD.SUCCESS;
        }

        /// <summary>
        /// 解析結果を解析ファイルから読込む
        /// </summary>
        /// <param name="properties">解析結果</param>
        private E_ERR_CD LoadRecord(out List<DataFileAnalysisProperty> properties)
        {
            // 初期化
            properties = new List<DataFileAnalysisProperty>();

            // 先頭2行(ファイルキー、ヘッダ)は取り込まない
            m_lineIdx = 2;

            try
            {
                // A file holding only the key and header rows returns null here; that skips both
                // the column check and the loop and yields an empty list with SUCCESS. Otherwise
                // the first data row must have DATA_COLUMN_NUM (42) fields, and a later row that
                // is too short fails with an index exception, which LoadCore reports as
                // ERR_DATA_TYPE.
                string[] fields = GetCsvLine();

                // ヘッダーとファイルのデータの項目数比較
                if (fields != null && fields.Count() != DATA_COLUMN_NUM)
                {
                    // 異なっていればエラー
                    m_wlog.LogErr("CSV file column number error.");
                    return E_ERR_CD.ERR_DATA_TYPE;
                }

                // データ行がある分、読込みとリストへの格納を繰り返し行う
                while (fields != null)
                {
                    int itemCount = 0;
                    var property = new DataFileAnalysisProperty();

                    // Name, timestamp and status are read for every row. The status alone then
                    // decides IsDispAnls through CCalcAnalysis, matching the flag that controlled
                    // what WriteRecord put in the result columns.
                    property.Text = ParseStr(fields, itemCount++);                           // ワーク名
                    property.Date = ParseDateTime(fields, itemCount++);                      // 保存時刻
                    property.StatusCode = ParseStr(fields, itemCount++);                     // 解析ステータス

                    // 有効となるステータスは有効フラグに true を代入する
                    if (CCalcAnalysis.IsDispAnalysisResultValues(property.StatusCode))
                    {
                        property.IsDispAnls = true;
                    }
                    else
                    {
                        property.IsDispAnls = false;
                    }

                    // Result values are parsed only when IsDispAnls is true and are otherwise set
                    // to NaN. itemCount is advanced in both cases so that every later column stays
                    // at its fixed index.
                    property.Results.RelaxationNum = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;      // 緩和プロセス数
                    property.Results.DCR = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;              // DCR
                    property.Results.GoodnessOfFit = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;    // GoodnessOfFit

                    itemCount++;   // 解析DLLバージョンは読込まないため、無視する

                    // リストから項目名を文字列比較している
                    property.Settings.RelaxationNumMode = CGDefine.AnaRelaxationProcessNumTable.First(kvp => kvp.Value == ParseStr(fields, itemCount)).Key;    // 解析設定(緩和プロセス数)
                    itemCount++;

                    // As with the relaxation-process setting, the cell text is mapped back to the
                    // first table key whose text equals it. A text with no entry makes First throw
                    // InvalidOperationException, which the generic catch below logs and rethrows
                    // and LoadCore reports as ERR_DATA_TYPE.
                    property.Settings.InitValue = CGDefine.AnaInitializeValueTable.First(kvp => kvp.Value == ParseStr(fields, itemCount)).Key;               // 解析設定(初期値)
                    itemCount++;

                    property.Settings.CutoffMode = CGDefine.AnaCutoffModeTable.First(kvp => kvp.Value == ParseStr(fields, itemCount)).Key;                   // 解析設定(データカットオフ)
                    itemCount++;

                    // The cutoff frequencies are parsed whatever the status, since WriteRecord
                    // writes them unconditionally; an empty or quoted-empty cell becomes NaN.
                    property.Settings.FreqHigh.Value = ParseDouble(fields, itemCount++);                    // 解析設定(高領域カットオフ値)
                    property.Settings.FreqLow.Value = ParseDouble(fields, itemCount++);                     // 解析設定(低領域カットオフ値)

                    // New arrays of length 8 replace those in Results, so loaded results always
                    // carry 8 entries per series, with NaN wherever the file had no value.
                    var relaxPeakFreqs = new double[DATA_PEAR_NUM];
                    var rratios = new double[DATA_PEAR_NUM];
                    var uniformities = new double[DATA_PEAR_NUM];
                    for (int i = 0; i < DATA_PEAR_NUM; i++)
                    {
                        relaxPeakFreqs[i] = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN;   // 緩和周波数1～8     
                        itemCount++;

                        rratios[i] = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN;      // Rratio1～8
                        itemCount++;

                        uniformities[i] = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN;  // Uniformity1～8
                        itemCount++;
                    }

                    property.Results.RelaxPeakFreq = relaxPeakFreqs;
                    property.Results.Rratios = rratios;
                    property.Results.Uniformity = uniformities;

                    // The 2-8 totals follow the same IsDispAnls rule as the per-peak values.
                    property.Results.RelaxPeakFreq28 = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;    // 緩和周波数2～8
                    property.Results.SumRratio28 = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;        // Rratio2～8   
                    property.Results.Uniformity28 = property.IsDispAnls ? ParseDouble(fields, itemCount) : double.NaN; itemCount++;       // Uniformity2～8    
                    // The EEC keys are recovered by matching text, as for the settings, so an
                    // empty cell needs a table entry with empty text.
                    property.Results.HighFreqEEC = CGDefine.AnaHighFreqEECValueTable.First(kvp => kvp.Value == ParseStr(fields, itemCount)).Key;    // 高周波領域EEC推奨(接続装置)回路素子
                    itemCount++;
                    property.Results.LowFreqEEC = CGDefine.AnaLowFreqEECValueTable.First(kvp => kvp.Value == ParseStr(fields, itemCount)).Key;       // 低周波領域推奨ワーク回路素子
                    itemCount++;

                    // Comment is the 42nd and last column; any fields after it in a longer row are
                    // not read.
                    property.Comment = ParseStr(fields, itemCount++);      // 備考

                    properties.Add(property);

                    // 次行読込
                    fields = GetCsvLine();
                }

                return E_ERR_CD.SUCCESS;
            }
            catch (InvalidCastException ex)
            {
                // Parse failures from ParseDouble or ParseDateTime land here and are logged with
                // the data-row counter and the row text before ERR_DATA_TYPE is returned. Rows
                // parsed so far stay in properties, but LoadCore does not pass them on.
                m_wlog.LogErr($"Failed record parse item. ({ex.Message}, line[{m_lineNo}]:{m_lineStr})");
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_DATA_TYPE;
            }
            catch (Exception ex)
            {
                // Any other exception is logged and rethrown, so LoadCore can report it as
                // ERR_DATA_TYPE.
                m_wlog.LogErr(ex);
                throw;
            }

        }

        /// <summary>
        /// CSV 1行読込
        /// </summary>
        /// <returns></returns>
        private string[] GetCsvLine()
        {
            // Returns null once m_allRecords is exhausted or was never filled, which ends
            // LoadRecord's loop. Each returned row advances m_lineIdx and m_lineNo together and
            // stores its text in m_lineStr for failure logs.
            if (m_allRecords == null || m_allRecords.Length <= m_lineIdx)
            {
                return null;
            }

            m_lineStr = string.Join(", ", m_allRecords[m_lineIdx]);
            m_lineNo++;

            return m_allRecords[m_lineIdx++];
        }

        /// <summary>
        /// 文字列をダブルクォーテーションで囲む
        /// </summary>
        /// <param name="str">文字列</param>
        /// <returns></returns>
        private string Quote(string str)
        {
            return "\"" + str + "\"";
        }

        /// <summary>
        /// ダブルクォーテーションを除去
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string DelQuote(string str)
        {
            // 前後の半角ダブルクォートを除去
            return str.Trim('"');
        }

        /// <summary>
        /// int変換実行
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <returns></returns>
        private bool IsParseInteger(string[] items, int idx)
        {
            int value;
            return int.TryParse(DelQuote(items[idx]), out value);
        }

        /// <summary>
        /// double変換実行
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <returns></returns>
        private bool IsParseDouble(string[] items, int idx)
        {
            double value;
            return double.TryParse(DelQuote(items[idx]), out value);
        }

        /// <summary>
        /// 文字列変換
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <returns></returns>
        private string ParseStr(string[] items, int idx)
        {
            // Returns the cell with surrounding double quotes trimmed. For example, "A1" in quotes
            // yields A1, and a cell holding only two quote characters yields the empty string; an
            // index beyond the row throws.
            if (items[idx] == "")
            {
                return "";
            }

            return DelQuote(items[idx]);
        }

        /// <summary>
        /// int変換
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <param name="defVal">既定値(未使用)</param>
        /// <returns></returns>
        private int ParseInteger(string[] items, int idx, int defVal = 0)
        {
            int value;
            if (int.TryParse(DelQuote(items[idx]), out value))
            {
                return value;
            }

            throw new InvalidCastException(
                string.Format("Cannot convert to Integer type.({0}, line:{1}, col:{2})", items[idx], m_lineNo, idx + 1));
        }

        /// <summary>
        /// double変換
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <param name="defVal">既定値(未使用)</param>
        /// <returns></returns>
        private double ParseDouble(string[] items, int idx, double defVal = 0)
        {
            try
            {
                // Quotes are trimmed first, so an empty cell and a quoted empty string both become
                // NaN, matching how WriteRecord writes missing values.
                string itemStr = DelQuote(items[idx]);
                if (string.IsNullOrEmpty(itemStr))
                {
                    // 空文字列はNaNに変換する
                    return double.NaN;
                }

                // Text is parsed using the current NaN spelling. While m_nanStr is still empty
                // after Load, the first cell that parses to NaN is stored as the spelling for the
                // rest of the file, and an info log is written when it differs from "NaN".
                if (CTools.TryParseDoubleSupportUniqNaN(itemStr, out double retValue, m_nanStr))
                {
                    // 特殊ユニークNaN文字列
                    if (string.IsNullOrEmpty(m_nanStr) && double.IsNaN(retValue))
                    {
                        m_nanStr = itemStr;
                        if (m_nanStr != "NaN")
                        {
                            m_wlog.LogInf("Loaded unique 'NaN' string.(double.NaN = " + m_nanStr + ")");
                        }
                    }

                    return retValue;
                }

                // Text that does not parse throws InvalidCastException with a 1-based column; for
                // example, index 4 (DCR) reports col 5. This exception passes through the first
                // catch unchanged, while other exceptions are logged before being rethrown.
                throw new InvalidCastException(
                    string.Format("Cannot convert to Double type.({0}, line:{1}, col:{2})", items[idx], m_lineNo, idx + 1));
            }
            catch (InvalidCastException)
            {
                throw;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }


        }

        /// <summary>
        /// DateTime変換
        /// </summary>
        /// <param name="items">読込文字列一行</param>
        /// <param name="idx">解析文字列配列idx</param>
        /// <param name="defVal">既定値(未使用)</param>
        /// <returns></returns>
        private DateTime ParseDateTime(string[] items, int idx, DateTime defVal = new DateTime())
        {
            DateTime value;
            // Parsed by DateTime.TryParse under current culture settings; failure throws
            // InvalidCastException, which LoadRecord turns into ERR_DATA_TYPE.
            if (DateTime.TryParse(DelQuote(items[idx]), out value))
            {
                return value;
            }

            throw new InvalidCastException(
                string.Format("Cannot convert to DateTime type.({0}, line:{1}, col:{2})", items[idx], m_lineNo, idx + 1));
        }

        /// <summary>
        /// 解析DLLバージョン作成
        /// "X.YY.Z"を"VX.YY.Z"に変換
        /// </summary>
        /// <param name="orgVersion">解析DLLバージョン</param>
        /// <returns>解析DLLバージョン</returns>
        private string BuildAnalysisDllVersion(string orgVersion)
        {
            // . で区切る
            string[] ver = orgVersion.Split('.');

            // 分割出来なかったとき、規定値を返す
            if (ver.Length == 0)
            {
                return (DEFAULT_ANLS_DLL_VER);
            }

            // Parts missing from the input keep these defaults. For example, "1" gives "V1.00.0",
            // "1.2" gives "V1.02.0" and "1.2.3" gives "V1.02.3".
            string X = "0";
            string YY = "00";
            string Z = "0";

            //  1桁～3桁の桁数ごとに判断
            switch (ver.Length)
            {
                case 1:
                    X = ver[0];
                    break;

                case 2:
                    X = ver[0];
                    // The middle part is padded to at least two digits, so "5" becomes "05", while
                    // a longer part such as "123" is kept whole.
                    YY = ver[1].PadLeft(2, '0');
                    break;

                default:
                case 3:
                    X = ver[0];
                    YY = ver[1].PadLeft(2, '0');
                    Z = ver[2];
                    break;
            }

            return "V" + X + "." + YY + "." + Z;
        }
    }
}
