/*
 * Reads a measurement CSV into an impedance record of frequency, real and imaginary arrays, using
 * a format settings object that gives 1-based row and column positions. Load checks that the file
 * exists and passes control to LoadFormat. LoadFormat reads the file or reuses the cached table,
 * checks the table size and an optional header cell, parses three double columns and an optional
 * integer status column, and drops rows by status. It then optionally negates the imaginary part
 * and picks up a comment cell. The cached table, its cache key of path, delimiter and separator,
 * and the learned NaN text are instance state that persists across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DS.Tools;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    internal class CMeasCsvLoader
    {
        /// <summary>
        /// Result codes returned by Load; ERR_OTHER (-1) stands for any exception caught inside
        /// LoadFormat.
        /// </summary>
        public enum E_ERR_CD
        {
            SUCCESS = 0,
            NOT_EXIST_FILE = 1,
            ERR_CSV = 2,
            ERR_FORMAT = 3,
            ERR_EMPTY_COLUMN = 4,
            ERR_NOT_MATCH_COLUMN = 5,
            ERR_OTHER = -1
        }

        private CLocalLogWrapper m_wlog;
        /// <summary>
        /// Readonly, but it is assigned once in the constructor to the runtime class name, which
        /// then serves as the log module name.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";
        private string   m_filePath = "";
        /// <summary>
        /// Together with m_filePath and m_separator this forms the cache key compared in
        /// IsNeedReload; m_filePath starts empty, so the first call with a real path always
        /// reloads.
        /// </summary>
        private E_CSV_DELIMITERS m_delimiter = E_CSV_DELIMITERS.COMMA;
        private E_CSV_DECIMAL_SEPARATOR m_separator;
        /// <summary>
        /// Jagged rows may differ in length, so every cell access below first checks the row's
        /// length.
        /// </summary>
        private string[][]  m_table;
        private string      m_nanStr = "NaN";



        public CMeasCsvLoader()
        {
            LOG_MOD_NAME = GetType().Name;

            // A logger that fails to build is reported through the application-wide log and
            // rethrown, so no instance exists without m_wlog.
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);
            }
            catch (Exception ex)
            {
                App.LogManager.App.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// 測定データファイルを読み込む
        /// </summary>
        /// <param name="fileName">測定データファイルパス</param>
        /// <param name="settings">測定データファイルのフォーマット設定</param>
        /// <param name="impedance">インピーダンスデータ</param>
        /// <returns>処理状態</returns>
        public E_ERR_CD Load(string fileName, DataMeasCsvFormatSettings settings, out DataImpedance impedance)
        {
            //※NaNの扱いは、デフォルトNaN(非ユニーク)なファイル情報に後から異なるNaNパターンを記録することでファイルが見つからず設定が引き継げないので記録しない

            m_nanStr = string.Empty;
            // With m_nanStr just cleared, the first NaN cell parsed in this load fixes the NaN
            // spelling for every column that follows; impedance starts null so each failure path
            // returns null.
            impedance = null;

            // A missing file returns before the cache is consulted, even if an earlier table for
            // this path is still held.
            if (!System.IO.File.Exists(fileName))
            {
                m_wlog.LogErr($"Not exist measurement csv file.({fileName})");
                return E_ERR_CD.NOT_EXIST_FILE;
            }

            // LoadFormat logs the specific cause; this warning adds the preset name.
            var retCd = LoadFormat(fileName, settings, out impedance);
            if (retCd != E_ERR_CD.SUCCESS)
            {
                m_wlog.LogWrn($"Failed load measurement csv file.(format:{settings.PresetName})({fileName})");
                return retCd;
            }

            return E_ERR_CD.SUCCESS;
        }


        /// <summary>
        /// 測定データファイルのフォーマットに従ってファイルを読み込む
        /// </summary>
        /// <param name="fileName">測定データファイルパス</param>
        /// <param name="settings">測定データファイルのフォーマット設定</param>
        /// <param name="impedance">インピーダンスデータ</param>
        /// <returns>処理状態</returns>
        private E_ERR_CD LoadFormat(string fileName, DataMeasCsvFormatSettings settings, out DataImpedance impedance)
        {
            impedance = null;

            try
            {
                var loaded = new DataImpedance();

                // A repeat call with the same path, delimiter and separator reuses m_table without
                // reading the file again, so changes made on disk in between are not seen. A read
                // that failed leaves no table, so the next call reads the file again.
                if (IsNeedReload(fileName, settings.DelimiterType, settings.SeparatorType) || m_table == null)
                {
                    m_filePath = fileName;
                    m_table = null;

                    // The reader is opened in "r" mode and disposed before any parsing starts, so
                    // only m_table is used afterwards.
                    using (var csv = new CSwitchingCsv(fileName, "r", settings.DelimiterType, settings.SeparatorType))
                    {
                        m_table = csv.Read();
                    }
                }

                if (m_table == null)
                {
                    m_wlog.LogErr($"Failed read measurement csv.({fileName})");
                    return E_ERR_CD.ERR_CSV;
                }
                // RowStart is 1-based: RowStart 5 needs at least 5 rows, so that index 4, the
                // first data row, exists.
                if (m_table.GetLength(0) < settings.RowStart.Value)
                {
                    m_wlog.LogWrn($"Too few rows of measurement csv.({fileName})");
                    return E_ERR_CD.ERR_FORMAT;
                }
                // Only the first data row's width is checked against MaxColumn; shorter rows
                // further down just end parsing in ParseColumn.
                if (m_table[settings.RowStart.Value - 1].Length < settings.MaxColumn)
                {
                    m_wlog.LogWrn($"Too few columns of measurement csv.({fileName})");
                    return E_ERR_CD.ERR_FORMAT;
                }

                // CSV以外のファイルフォーマットで先頭列を使った別セルへの読み取りが行われることが稀にあったため、異なるファイルの読み取りと判断できるようにした
                if (!IsCheckFirstColumnHeader(settings)) return E_ERR_CD.ERR_FORMAT;

                int rowStart = settings.RowStart.Value;
                // Settings are 1-based, so one is subtracted; ColumnFrequency 1 with RowStart 5
                // reads column 0 from row index 4 onward.
                loaded.F = ParseColumn(m_table, settings.ColumnFrequency.Value -1, rowStart -1);
                loaded.R = ParseColumn(m_table, settings.ColumnRe.Value -1, rowStart -1);
                loaded.X = ParseColumn(m_table, settings.ColumnIm.Value -1, rowStart -1);
                // Without a status column, zeros of the same length stand in, so the length checks
                // pass and every row is judged by status 0.
                int[] status = Enumerable.Repeat(0, loaded.F.Length).ToArray();
                if (settings.ColumnStatus > 0)
                {
                    status = ParseColumnInt(m_table, settings.ColumnStatus - 1, rowStart - 1);
                }

                // Each column stops at its first blank or unparsable cell, so columns can end at
                // different rows; the empty and length checks catch that.
                if (loaded.F.Length == 0 || loaded.R.Length == 0 || loaded.X.Length == 0 || status.Length == 0)
                {
                    m_wlog.LogWrn($"Failed to load measurement CSV because empty column.(format:{settings.PresetName})({fileName}, column num:[F]{loaded.F.Length},[R]{loaded.R.Length},[X]{loaded.X.Length},[stats]{status.Length})");
                    return E_ERR_CD.ERR_EMPTY_COLUMN;
                }
                if (loaded.F.Length != loaded.R.Length || loaded.F.Length != loaded.X.Length || loaded.F.Length != status.Length)
                {
                    m_wlog.LogWrn($"Failed to load measurement CSV because number of columns not match.(format:{settings.PresetName})({fileName}, column num:[F]{loaded.F.Length},[R]{loaded.R.Length},[X]{loaded.X.Length},[stats]{status.Length})");
                    return E_ERR_CD.ERR_NOT_MATCH_COLUMN;
                }

                //測定エラー値は除外する
                ExcludeMeasErrorValues(loaded, status);

                // Negation runs after the status filter; the flag is stored as well, so users of
                // the data can tell the sign was flipped.
                if (settings.ReverseSignIm)
                {
                    loaded.X = loaded.X.Select(item => -1.0 * item).ToArray();
                }
                loaded.ReverseSignIm = settings.ReverseSignIm;

                // The comment cell is optional; if it lies outside the table it is skipped without
                // error and Comment keeps its default.
                if (settings.CommentRow > 0 && settings.CommentColumn > 0
                    && m_table.GetLength(0) >= settings.CommentRow && m_table[settings.CommentRow - 1].Length >= settings.CommentColumn)
                {
                    loaded.Comment = DelQuote(m_table[settings.CommentRow - 1][settings.CommentColumn - 1]);
                }

                // The out value is assigned only here, so a partly parsed record never reaches the
                // caller.
                impedance = loaded;
                return E_ERR_CD.SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception, such as reading Value on a RowStart with no value, becomes
                // ERR_OTHER rather than escaping Load.
                m_wlog.LogErr(ex);
                return E_ERR_CD.ERR_OTHER;
            }
        }


        /// <summary>
        /// CSVファイルの指定位置が指定文字列(見出し指定行の1列目)かを確認する
        /// </summary>
        /// <param name="settings">測定データファイルのフォーマット設定</param>
        /// <returns>true:指定と一致, false:指定と不一致時</returns>
        private bool IsCheckFirstColumnHeader(DataMeasCsvFormatSettings settings)
        {
            //チェック行の指定がない場合は確認不要と判定する
            if (string.IsNullOrEmpty(settings.FirstColumnHeaderItem)) return true;

            // In 0-based terms this is the row just above the first data row: RowStart 5 puts data
            // at index 4 and the header at index 3.
            int rowHeader = settings.RowStart.Value -2;     //見出し行は指定した開始行-2の行とする
            int colHeader = 0;
            // RowStart 1 gives -1, so there is no header row and the check fails.
            if (rowHeader < 0 || m_table[rowHeader].Length <= colHeader)
            {
                m_wlog.LogWrn("Unable to get header item of first column.");
                return false;
            }

            // The comparison is exact and case-sensitive, made after surrounding quotes are
            // removed.
            if (DelQuote(m_table[rowHeader][colHeader]) != settings.FirstColumnHeaderItem)
            {
                m_wlog.LogWrn("Header items in first column do not match.");
                return false;
            }

            return true;
        }



        /// <summary>
        /// 前回と同じファイルかの判定
        /// </summary>
        /// <remarks>完全一致。上位が履歴を管理し次のファイルと判断した場合のみ当該メソッドを呼び出すこと。</remarks>
        /// <param name="fileName">読み込もうとするファイル名</param>
        /// <param name="delimiter">確認する区切り記号</param>
        /// <param name="separator">確認する小数点記号</param>
        /// <returns>true:再読込が必要, false:前回と同じ</returns>
        private bool IsNeedReload(string fileName, E_CSV_DELIMITERS delimiter, E_CSV_DECIMAL_SEPARATOR separator)
        {
            // This is both a test and an update: a differing key is stored at once, so the key
            // matches the table that LoadFormat reads next.
            if (m_filePath != fileName || m_delimiter != delimiter || m_separator != separator)
            {
                m_filePath = fileName;
                m_delimiter = delimiter;
                m_separator = separator;

                return true;
            }

            return false;
        }


        ///<summary>
        /// 測定ステータスによって、測定データを除外する
        /// </summary>
        /// <param name="loaded">測定データ</param>
        /// <param name="status">測定ステータス列値</param>
        private void ExcludeMeasErrorValues(DataImpedance loaded, int[] status)
        {
            // Mismatched lengths leave the data untouched; LoadFormat has already rejected that
            // case before calling.
            if (loaded == null || loaded.F == null || status == null) return;
            if (loaded.F.Length == 0 || loaded.F.Length != loaded.R.Length || loaded.F.Length != loaded.X.Length || loaded.F.Length != status.Length) return;

            var measStats = new E_STATUS[status.Length];
            for (int i=0; i<loaded.F.Length; i++)
            {
                E_MEAS_VAL_ERR_LCR stat = E_MEAS_VAL_ERR_LCR.NORMAL;
                try
                {
                    // A value that fails the enum cast falls back to NORMAL, and CDevStatMgr
                    // decides what that status means.
                    stat = status[i].EnumCast<E_MEAS_VAL_ERR_LCR>();
                }
                catch (Exception)
                {
                    stat = E_MEAS_VAL_ERR_LCR.NORMAL;
                }

                measStats[i] = CDevStatMgr.GetStatus(stat);
            }

            // All three arrays are filtered with the same index mask, so they stay aligned; the
            // status array itself is not kept.
            loaded.F = loaded.F.Where((value, index) => measStats[index] == E_STATUS.SUCCESS).ToArray();
            loaded.R = loaded.R.Where((value, index) => measStats[index] == E_STATUS.SUCCESS).ToArray();
            loaded.X = loaded.X.Where((value, index) => measStats[index] == E_STATUS.SUCCESS).ToArray();
        }

        /// <summary>
        /// 列を値に読み込む
        /// </summary>
        /// <param name="table">CSVDATA</param>
        /// <param name="colIndex">列インデックス</param>
        /// <param name="rowStartIndex">開始行インデックス</param>
        /// <returns>読み取った値</returns>
        /// <remarks>読み取り成功した文字列のみを数値に変換し結果を返す。途中の数値行で失敗した場合はそれまでの読み取り結果を返す</remarks>
        private double[] ParseColumn(string[][] table, int colIndex, int rowStartIndex)
        {
            var ret = new List<double>();

            // Reading stops at the first short, empty or unparsable row, so any values after such
            // a gap are ignored.
            for (int i = rowStartIndex; i < table.GetLength(0); i++)
            {
                if (table[i].Length <= colIndex) break;
                string strVal = table[i][colIndex];

                if (string.IsNullOrEmpty(strVal)) break;
                string delQuoteStr = DelQuote(strVal);

                double val;
                // While m_nanStr is empty, the parser is given no fixed NaN text; once a NaN is
                // seen, its cell text is stored below and passed in from then on.
                if (!delQuoteStr.TryParseDoubleSupportUniqNaN(out val, m_nanStr)) break;

                // The spelling is logged only when it differs from the standard "NaN".
                if (string.IsNullOrEmpty(m_nanStr) && double.IsNaN(val))
                {
                    m_nanStr = delQuoteStr;
                    if (m_nanStr != "NaN")
                    {
                        m_wlog.LogInf($"Loaded unique 'NaN' string.(double.NaN = {m_nanStr})");
                    }
                }

                ret.Add(val);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// 列を整数値に読み込む
        /// </summary>
        /// <param name="table">CSVDATA</param>
        /// <param name="colIndex">列インデックス</param>
        /// <param name="rowStartIndex">開始行インデックス</param>
        /// <returns>読み取った値</returns>
        /// <remarks>読み取り成功した文字列のみを数値に変換し結果を返す。途中の数値行で失敗した場合はそれまでの読み取り結果を返す</remarks>
        private int[] ParseColumnInt(string[][] table, int colIndex, int rowStartIndex)
        {
            var ret = new List<int>();

            for (int i = rowStartIndex; i < table.GetLength(0); i++)
            {
                if (table[i].Length <= colIndex) break;
                string strVal = table[i][colIndex];

                int val;
                // A value with a decimal point such as "1.0" fails int.TryParse and ends the
                // status column there.
                if (string.IsNullOrEmpty(strVal) || !int.TryParse(DelQuote(strVal), out val)) break;

                ret.Add(val);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// "を取る
        /// </summary>
        private string DelQuote(string str)
        {
            // Strips every leading and trailing double quote but keeps inner ones: "\"a\"b\""
            // becomes a"b.
            return str.Trim(new char[] { '"' });
        }
    }
}
