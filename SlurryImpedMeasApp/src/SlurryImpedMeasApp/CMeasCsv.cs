/*
 * Turns a list of LCR measurement readings into a CSV file and reads such a file back into a
 * DataMeasCsv object. Saving runs Save, then CreateSavePath, which stores m_saveFilePath.
 * ConvertDataToCsv then builds the header and numbered records, ClearOrCreateEmptyFile empties the
 * file, and SaveHeader and SaveRecord add to it; every write after the truncation appends to
 * m_saveFilePath, so the steps must keep this order. Loading runs Load and LoadCore, which reads
 * every row into m_allRecords at once; LoadHeader and LoadRecord then take rows in sequence
 * through GetCsvLine and the shared cursor m_lineIdx. The rows WriteHeader writes and the
 * positions LoadHeader reads must stay in step, as must the column order of WriteRecordHeader,
 * WriteRecord and LoadRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALRALIX.Helper;
using DS.LogSpace;
using DS.Tools;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Save and Load keep their progress in instance fields (the save path, the row cursor, the log
    /// line counters), so overlapping calls on one instance would share and overwrite that state.
    /// </summary>
    internal class CMeasCsv
    {
        /// <summary>
        /// Result codes for the save and load methods, grouped by hundreds: 1xx for folders and
        /// files on save, 2xx for measurement data, 3xx for loading and 4xx for the CSV folder;
        /// ERR_OTHER catches exceptions on the save side.
        /// </summary>
        public enum E_ERR_CD : int
        {
            SUCCESS = 0,  //成功
            ERR_ARGUMENT_NULL = 1, //引数がNULL
            ERR_DATA_TYPE = 2, //変換されるデータ型が不正
            ERR_INIT_CH = 101, //初期設定が完了されていない
            ERR_NOT_EXIST_BASE_FOLDER = 102, //保存しようとしているフォルダが存在していない
            ERR_NOT_EXIST_SAVE_FOLDER = 103, //保存しようとしているフォルダが存在していない
            ERR_EXIST_SAVE_FOLDER = 104, //保存しようとしているフォルダが存在している
            ERR_SAVE_FILE = 105, //保存ファイルがOpenできない/存在しない
            ERR_MEAS_NOT_SET = 201, //測定データが取得できていない
            ERR_MEAS_PARSE = 202, //インピーダンス値の取得に失敗
            ERR_MEAS_PARSE_NO_RECORD = 206, //vmoni値の取得に失敗
            ERR_NOT_MEAS_RECORD = 207, //記録された内容がない
            ERR_GET_HEADER_INFO = 208, //ヘッダ情報の取得に失敗
            ERR_LOAD_HEADER = 301, //ファイルロード失敗(ヘッダ共通部)
            ERR_LOAD_DATA = 302, //ファイルロード失敗(ヘッダ対象LCR部)
            ERR_LOAD_FOOTER = 303, //ファイルロード失敗(フッタ対象LCR部)
            ERR_LOAD_FILE_NOT_EXIST = 304, //ファイルロード失敗(ファイルが存在しない)
            ERR_LOAD_EXCEPTION = 305, //ファイルロード失敗(読み込み時の例外)
            ERR_LOAD_INTERNAL = 310, //ファイルロード失敗(内部用処理)

            ERR_SAVECSV_NOT_FOLDER_EXIST = 401, //CSV保存フォルダが存在していない


            ERR_OTHER = 100001,//その他のエラー
        }

        /// <summary>
        /// Written as the first cell of a file with a header, prefixed with "#"; LoadHeader strips
        /// the "#" and spaces and rejects the file unless the rest equals this text exactly.
        /// </summary>
        private const string FILE_KEY = "SLURRY ANALYTICAL SOFTWARE MEAS. CSV";
        /// <summary>
        /// Column count of a record row, matching the ten names WriteRecordHeader writes;
        /// LoadRecord stops at the first row with fewer cells.
        /// </summary>
        private const int RECORD_FIELD_NUM = 10;

        private readonly DataMeasCsv m_inf = new DataMeasCsv();
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// Significant digits taken from the ini file in the constructor; FORMAT_SIGNIF_DIGITS_E is
        /// the exponent format built from it and used for the start and stop frequencies in the
        /// header.
        /// </summary>
        readonly int SIGNIFICANT_DIGITS_NUM;
        readonly string FORMAT_SIGNIF_DIGITS_E;

        private DataMeasSetup m_measSetup;
        private ILocalLog m_log;
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// アプリ設定データ（iniファイル）
        /// </summary>
        private CAppIni m_appIni;

        /// <summary>
        /// Set by CreateSavePath and read by every later write step of Save; it keeps the last path
        /// after Save returns, which is what MeasSavePath exposes.
        /// </summary>
        private string m_saveFilePath = "";

        private DateTime m_startTime = DateTime.MinValue;

        public string MeasSavePath { get { return m_saveFilePath; } }
        public bool IsHasSaveData { get; set; } = false;

        #region Load用
        private const int HEADER_LINE_NUM_SWEEP = 17;
        private const int HEADER_LINE_NUM_CONT = 17;
        private const int HEADER_LINE_NUM_DC = 14;

        /// <summary>
        /// Counter used only in log and exception messages; LoadRecord bumps it once per row, while
        /// each Parse call without isSameLine bumps it once per call.
        /// </summary>
        private int m_lineNo = 0;
        /// <summary>
        /// Text of the row read or parsed last, joined with ", ", kept so that error logs can show
        /// the offending row.
        /// </summary>
        private string m_lineStr = "";
        /// <summary>
        /// Every row of the file being loaded, filled once by LoadCore; header and record parsing
        /// work only on this array.
        /// </summary>
        private string[][] m_allRecords; //すべてのレコード
        /// <summary>
        /// Index of the next row GetCsvLine will return; Load resets it to 0 so an instance can
        /// load more than once.
        /// </summary>
        private int m_lineIdx; //現在読み込んだ行数
        #endregion

        public CMeasCsv(ILocalLog logger)
        {
            // m_log is used in the catch below rather than m_wlog, since the wrapper may not exist
            // yet when the failure happens.
            LOG_MOD_NAME = GetType().Name;
            m_log = logger;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);
                m_appIni = App.AppIni;
                m_measSetup = App.MeasSetupData;

                // These come from App.AppIni and fail if the app settings are not ready; the
                // exception is logged and rethrown, so construction fails instead of leaving the
                // format string empty.
                SIGNIFICANT_DIGITS_NUM = App.AppIni.ProcBase_DefaultDigits;
                FORMAT_SIGNIF_DIGITS_E = DS.Tools.CTools.CreateSignifDigitExponentFormat(SIGNIFICANT_DIGITS_NUM);
            }
            catch (Exception e)
            {
                m_log.Err(LOG_MOD_NAME, e);
                throw;
            }
        }

        #region 保存機能
        /// <summary>
        /// Builds "meas_" plus the timestamp in yyyyMMdd_HHmmss form plus ".csv"; a non-empty
        /// lcrName is inserted after "meas_" with its own underscore, e.g. "LCR1" gives
        /// "meas_LCR1_" followed by the timestamp. With no timestamp the current local time is
        /// used.
        /// </summary>
        public static string GetDefaultFileName(string lcrName, DateTime? timestamp = null)
        {
            string fileName = "";

            if (!timestamp.HasValue)
            {
                timestamp = DateTime.Now;
            }

            if (string.IsNullOrEmpty(lcrName))
            {
                fileName = string.Format("meas_{0}.csv", timestamp?.ToString("yyyyMMdd_HHmmss"));
            }
            else
            {
                fileName = string.Format("meas_{0}_{1}.csv", lcrName, timestamp?.ToString("yyyyMMdd_HHmmss"));
            }

            return fileName;
        }

        /// <summary>
        /// Returns true only when the record exists, its AcStatus is a defined E_MEAS_VAL_ERR_LCR
        /// value, and CDevStatMgr maps that value to E_STATUS.SUCCESS; every other case returns
        /// false.
        /// </summary>
        public static bool CheckRecordError(DataMeasCsvData record, E_MEAS_MODE mode)
        {
            if (record == null)
            {
                return false; //記録が見つかっていない
            }
            // The check comes before the cast because casting an int to an enum never fails by
            // itself; an undefined number would otherwise reach GetStatus.
            if (!Enum.IsDefined(typeof(E_MEAS_VAL_ERR_LCR), record.Data.AcStatus))
            {
                return false; //未定義のステータス
            }
            E_MEAS_VAL_ERR_LCR code = (E_MEAS_VAL_ERR_LCR)record.Data.AcStatus;
            E_STATUS level = CDevStatMgr.GetStatus(code);
            if (E_STATUS.SUCCESS != level)
            {
                return false; //正常でないステータス
            }

            return true;
        }

        /// <summary>
        /// 測定記録を保存データ（CSV)に変換
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="reqDevInfo"></param>
        /// <param name="saveInfo"></param>
        /// <param name="setupInfo"></param>
        /// <param name="measDatas">測定記録</param>
        /// <param name="errCd">エラーコード</param>
        /// <returns>変換したCSVデータ。失敗した場合はnull</returns>
        public DataMeasCsv ConvertDataToCsv(DataDevInfo devInfo, DataReqLcrSettings reqDevInfo, DataSaveIn saveInfo, DataMeasRefSetup setupInfo, List<DataMeasLCR> measDatas, out E_ERR_CD errCd)
        {
            // Records are numbered from 1. The header date is the first record's timestamp, or the
            // current time when the list is empty. A null reqDevInfo yields ERR_GET_HEADER_INFO; a
            // null list or any other exception ends in the catch and yields ERR_OTHER, and in both
            // cases the result is null.
            errCd = E_ERR_CD.SUCCESS;
            try
            {
                DataMeasCsv rtn = new DataMeasCsv();
                //ヘッダ
                DateTime date = DateTime.Now;
                if (0 < measDatas.Count)
                {
                    date = measDatas[0].TimeStamp;
                }
                rtn.Header = GetCsvHeader(date, devInfo, reqDevInfo, saveInfo, setupInfo);
                if (rtn.Header == null) //ヘッダ情報が取得できない
                {
                    m_wlog.LogErr("Failed get csv header info.", "ConvertDataToCsv");
                    errCd = E_ERR_CD.ERR_GET_HEADER_INFO;
                    return null;
                }

                //CSV内容
                rtn.Records = new List<DataMeasCsvData>();
                for (int i = 0; i < measDatas.Count; i++)
                {
                    DataMeasCsvData newRecord = GetCsvRecord(i + 1, measDatas[i]);
                    rtn.Records.Add(newRecord);
                }

                return rtn;
            }
            catch (Exception e)
            {
                // Keeps a code already set inside the try; at this point it is normally still
                // SUCCESS, so the result becomes ERR_OTHER.
                errCd = (errCd == E_ERR_CD.SUCCESS ? E_ERR_CD.ERR_OTHER : errCd);
                m_wlog.LogErr(e, "ConvertDataToCsv");
                return null;
            }
        }

        /// <summary>
        /// Combines the one-based index, the reading's timestamp and its converted values into one
        /// CSV record.
        /// </summary>
        private DataMeasCsvData GetCsvRecord(int index, DataMeasLCR measData)
        {
            DataMeasCsvData rtn = new DataMeasCsvData();
            rtn.Index = index;
            rtn.MeasTime = measData.TimeStamp;
            rtn.Data = ConvertRecordToCsvLcr(measData);
            return rtn;
        }

        /// <summary>
        /// Copies each value as a number together with its string form through Set, so the written
        /// file can reuse the instrument's text instead of reformatting the double.
        /// </summary>
        private DataMeasCsvDataLcr ConvertRecordToCsvLcr(DataMeasLCR measData)
        {
            DataMeasCsvDataLcr rtn = new DataMeasCsvDataLcr();
            rtn.Freq.Set(measData.Values.Frequency, measData.Values.FrequencyStr, "");
            rtn.AcStatus = measData.Values.Status;
            rtn.Rs.Set(measData.Values.Rs, measData.Values.RsStr, "");
            rtn.X.Set(measData.Values.X, measData.Values.XStr, "");
            rtn.Z.Set(measData.Values.Z, measData.Values.ZStr, "");
            rtn.PH.Set(measData.Values.Phase, measData.Values.PhaseStr, "");
            rtn.Vmoni.Set(measData.Moni.Vmoni, measData.Moni.VmoniStr, "");
            rtn.Imoni.Set(measData.Moni.Imoni, measData.Moni.ImoniStr, "");
            rtn.CVLimiterError = (int)measData.Moni.CVLimiterError;

            return rtn;
        }

        /// <summary>
        /// A null reqDevInfo is the only case that returns null here; ConvertDataToCsv turns that
        /// into ERR_GET_HEADER_INFO. Null devInfo, saveInfo or setupInfo throw inside the helpers
        /// instead.
        /// </summary>
        private DataMeasCsvHeader GetCsvHeader(DateTime creationDate, DataDevInfo devInfo, DataReqLcrSettings reqDevInfo, DataSaveIn saveInfo, DataMeasRefSetup setupInfo)
        {
            if (reqDevInfo == null)
            {
                return null;
            }
            DataMeasCsvHeader rtn = new DataMeasCsvHeader();

            rtn.CreateDate = creationDate;
            rtn.MeasDevice = GetCsvHeaderInfoLcr(devInfo, reqDevInfo);
            rtn.Sample = GetCsvHeaderSample(saveInfo);
            rtn.MeasConditions = GetCsvHeaderCondition(setupInfo);
            return rtn;
        }

        private DataMeasCsvDevLcr GetCsvHeaderInfoLcr(DataDevInfo devInfo, DataReqLcrSettings lcrInfo)
        {
            DataMeasCsvDevLcr rtn = new DataMeasCsvDevLcr();
            rtn.IDs = GetCsvDevInfo(devInfo);
            //--------------------------------------
            //測定シグナルモード
            rtn.SignalMode = lcrInfo.Lev;
            //測定シグナル値
            double levVal = 0;

            // Only the modes "V", "CV" and "CC" fill LevelValue and its unit; any other mode
            // leaves both as the new object holds them. A value that parses as a double is
            // rewritten in exponent form, e.g. "0.5" becomes "5.00000E-01", while a value that
            // does not parse is kept as the raw text.
            switch (lcrInfo.Lev)
            {
                case "V":
                    rtn.LevelValue = lcrInfo.LevVolt;
                    if (double.TryParse(lcrInfo.LevVolt, out levVal))
                    {
                        rtn.LevelValue = levVal.ToString("0.00000E+00");
                    }
                    rtn.LevelValueUnit = "V";
                    break;
                case "CV":
                    rtn.LevelValue = lcrInfo.LevCVolt;
                    if (double.TryParse(lcrInfo.LevCVolt, out levVal))
                    {
                        rtn.LevelValue = levVal.ToString("0.00000E+00");
                    }
                    rtn.LevelValueUnit = "V";
                    break; 
                case "CC":
                    rtn.LevelValue = lcrInfo.LevCCurr;
                    if (double.TryParse(lcrInfo.LevCCurr, out levVal))
                    {
                        rtn.LevelValue = levVal.ToString("0.00000E+00");
                    }
                    rtn.LevelValueUnit = "A";
                    break;
            }

            //レンジ設定
            if ("ON" == lcrInfo.RangAuto)
            {
                // When automatic ranging is off, the numeric range is turned into a display name
                // through the device's range table; if the option object is not a DataLcrType or
                // no entry's Value equals lcrInfo.Range, the name stays empty.
                rtn.RangeName = "AUTO";
            }
            else
            {
                rtn.RangeName = "";
                DataLcrType optObj = devInfo.OptionObject as DataLcrType;
                if (optObj != null)
                {
                    IEnumerable<DataLcrTypeRangeItem> targets = optObj.Ranges.Where(item => item.Value == lcrInfo.Range);
                    if (targets.Any())
                    {
                        rtn.RangeName = targets.First().Name;
                    }
                }
            }

            //測定スピード設定
            rtn.Speed = lcrInfo.Speed;
            //ケーブル長補正
            rtn.Cabel = lcrInfo.CorrCabl;
            // A parseable cable length is written with one decimal, e.g. "2" becomes "2.0"; text
            // that does not parse is kept as it came.
            double cablVal = 0;
            if (double.TryParse(lcrInfo.CorrCabl, out cablVal))
            {
                rtn.Cabel = cablVal.ToString("F1");
            }
            return rtn;
        }

        /// <summary>
        /// Copies only the sweep settings (start and stop frequency, division count, interval) into
        /// the header conditions.
        /// </summary>
        private DataMeasCsvConditions GetCsvHeaderCondition(DataMeasRefSetup setupInfo)
        {
            DataMeasCsvConditions rtn = new DataMeasCsvConditions();
            rtn.StartFrequency = setupInfo.SweepSettings.StartFrequency;
            rtn.StopFrequency = setupInfo.SweepSettings.StopFrequency;
            rtn.Num = setupInfo.SweepSettings.Num;
            rtn.MeasInterval = setupInfo.SweepSettings.MeasInterval;

            return rtn;
        }

        private DataMeasCsvSample GetCsvHeaderSample(DataSaveIn saveInfo)
        {
            DataMeasCsvSample rtn = new DataMeasCsvSample();
            rtn.Comment = saveInfo.Comment;
            return rtn;
        }

        /// <summary>
        /// Model is taken from DtlName; serial number and version are copied as they are.
        /// </summary>
        private DataMeasCsvDevInfo2 GetCsvDevInfo(DataDevInfo devInfo)
        {
            DataMeasCsvDevInfo2 rtn = new DataMeasCsvDevInfo2();
            rtn.Model = devInfo.DtlName;
            rtn.SerialNo = devInfo.SerialNo;
            rtn.Version = devInfo.Version;
            return rtn;
        }

        /// <summary>
        /// 保存データ（CSV)にファイルへの保存
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="reqDevInfo"></param>
        /// <param name="measCondition"></param>
        /// <param name="measDatas">測定記録</param>
        /// <param name="withHeader">ヘッダ出力有無</param>
        /// <param name="fileName">保存ファイルパス</param>
        /// <returns>エラーコード</returns>
        public E_ERR_CD Save(DataDevInfo devInfo, DataReqLcrSettings reqDevInfo, DataMeasCondition measCondition, List<DataMeasLCR> measDatas
            , E_WITH_MEAS_CSV_HEADER withHeader, string fileName = "")
        {
            //チェック
            if (devInfo == null)
            {
                // Invalid arguments throw to the caller before the try block, unlike the later
                // failures, which come back as error codes. A null reqDevInfo is not checked here;
                // it shows up as ERR_GET_HEADER_INFO from the conversion.
                throw new ArgumentNullException("Argument devInfo is null.");
            }
            if (measCondition == null)
            {
                throw new ArgumentNullException("Argument measCondition is null.");
            }
            if (measDatas == null || measDatas.Count <= 0)
            {
                throw new NullReferenceException("Argument measDatas is null or empty.");
            }
            E_ERR_CD rtn = E_ERR_CD.SUCCESS;

            try
            {
                //CSV保存パス作成
                rtn = CreateSavePath(fileName);
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    return rtn;
                }

                //CSV変換
                DataMeasCsv csv = ConvertDataToCsv(devInfo, reqDevInfo, measCondition.SaveInInfo, measCondition.MeasRefSettings, measDatas, out E_ERR_CD subErrCd);
                if (subErrCd != E_ERR_CD.SUCCESS || csv == null)
                {
                    subErrCd = (subErrCd == E_ERR_CD.SUCCESS ? E_ERR_CD.ERR_OTHER : subErrCd);
                    return subErrCd;
                }

                //ファイルを空にする or ファイル作成
                rtn = ClearOrCreateEmptyFile();
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    return rtn;
                }
                
                //ヘッダ情報保存（追記保存）
                rtn = SaveHeader(csv.Header, withHeader);
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    return rtn;
                }

                //測定記録保存（追記保存）
                rtn = SaveRecord(csv.Records);
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    return rtn;
                }
            }
            catch (Exception e)
            {
                // Exceptions rethrown by the write helpers or thrown by directory creation end
                // here as ERR_OTHER.
                m_wlog.LogErr(e, "Save");
                return E_ERR_CD.ERR_OTHER;
            }

            return rtn;
        }

        /// <summary>
        /// ファイルを空にする or ファイル作成
        /// </summary>
        /// <returns>エラーコード</returns>
        private E_ERR_CD ClearOrCreateEmptyFile()
        {
            try
            {
                // Writing an empty string creates the file if it is missing and empties it if
                // present; a missing folder or a locked file ends as ERR_SAVE_FILE.
                File.WriteAllText(m_saveFilePath, string.Empty);
                return E_ERR_CD.SUCCESS;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "ClearOrCreateEmptyFile");
                return E_ERR_CD.ERR_SAVE_FILE;
            }
        }

        /// <summary>
        /// 汎用データ保存
        /// </summary>
        /// <returns>エラーコード</returns>
        public E_ERR_CD SaveLines(string fileName, string[][] lines, int lineNum)
        {
            try
            {
                // Independent of m_saveFilePath: opens the given file in "w" mode and writes the
                // first lineNum rows. A lineNum larger than the array throws and is returned as
                // ERR_OTHER; a failed WriteLine returns ERR_SAVE_FILE after the rows before it
                // were written.
                using (CAppCsv csv = new CAppCsv(fileName, "w"))
                {
                    for (int i = 0; i < lineNum; i++)
                    {
                        if (!csv.WriteLine(lines[i]))
                        {
                            return E_ERR_CD.ERR_SAVE_FILE;
                        }
                    }
                }
                return E_ERR_CD.SUCCESS;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "SaveLines");
                return E_ERR_CD.ERR_OTHER;
            }
        }

        /// <summary>
        /// The optional block from WriteHeader always comes before the record header row, which is
        /// written in both modes; a false result from either gives ERR_SAVE_FILE, while their
        /// rethrown exceptions reach Save's catch.
        /// </summary>
        private E_ERR_CD SaveHeader(DataMeasCsvHeader header, E_WITH_MEAS_CSV_HEADER withHeader)
        {
            if (!WriteHeader(header, withHeader))
            {
                return E_ERR_CD.ERR_SAVE_FILE;
            }

            if (!WriteRecordHeader())
            {
                return E_ERR_CD.ERR_SAVE_FILE;
            }

            return E_ERR_CD.SUCCESS;
        }

        private E_ERR_CD SaveRecord(List<DataMeasCsvData> datas)
        {
            try
            {
                // One append handle covers all records; the first failed WriteLine stops the loop
                // with ERR_SAVE_FILE and leaves the rows already written in the file.
                using (CAppCsv csv = new CAppCsv(m_saveFilePath, "a"))
                {
                    foreach (DataMeasCsvData data in datas)
                    {
                        if (!WriteRecord(csv, data))
                        {
                            return E_ERR_CD.ERR_SAVE_FILE;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                m_wlog.LogErr(e, "SaveRecord");
                throw;
            }
            return E_ERR_CD.SUCCESS;
        }

        private E_ERR_CD CreateSavePath(string fileName)
        {
            // A bare file name has no folder part, so nothing is created; otherwise the whole
            // folder chain is created when missing. Failures throw and reach Save's catch, so
            // SUCCESS is the only returned code.
            string dirName = Path.GetDirectoryName(fileName);

            //フォルダが存在しなかったら作る
            if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            m_saveFilePath = fileName;
            return E_ERR_CD.SUCCESS;
        }

        private bool WriteHeader(DataMeasCsvHeader headerInfo, E_WITH_MEAS_CSV_HEADER withHeader)
        {
            try
            {
                List<string[]> lines = new List<string[]>();

                // Without a header nothing is written here; the file starts with the record header
                // row, as LoadHeader and CMeasCsvLoadManager read it.
                if (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER)
                {
                    //ファイルキー、機器情報
                    lines.Add(new string[] { Quote("#" + FILE_KEY) });
                    // The row order here, blank rows included, fixes the 21 positions LoadHeader
                    // reads back with GetCsvLine; adding, removing or moving a row requires the
                    // same change there.
                    lines.Add(new string[] { "" });
                    lines.AddRange(new List<string[]>()
                    {
                        new string[] { Quote("Model"), Quote(headerInfo.MeasDevice.IDs.Model) },
                        new string[] { Quote("Serial No."), Quote(headerInfo.MeasDevice.IDs.SerialNo) },
                        new string[] { Quote("Ver."), Quote(headerInfo.MeasDevice.IDs.Version) },
                    });
                    //測定日時
                    lines.Add(new string[] { "" });
                    // Minutes are the smallest unit kept, so a load gives back this time with
                    // seconds set to zero, e.g. 14:05:37 comes back as 14:05:00.
                    lines.Add(new string[] { Quote("Date Time"), Quote(headerInfo.CreateDate.ToString("yyyy-MM-dd HH:mm")) });
                    //測定条件
                    lines.Add(new string[] { "" });
                    // Frequencies use the significant-digit exponent format from the ini file; the
                    // interval uses one decimal, which LoadHeader truncates to an int, e.g. "2.5"
                    // loads as 2.
                    lines.AddRange(new List<string[]>()
                    {
                        new string[]{ Quote("Start Freq."), Quote(headerInfo.MeasConditions.StartFrequency.ToString(FORMAT_SIGNIF_DIGITS_E)), Quote("Hz") },
                        new string[]{ Quote("Stop Freq."), Quote(headerInfo.MeasConditions.StopFrequency.ToString(FORMAT_SIGNIF_DIGITS_E)), Quote("Hz") },
                        new string[]{ Quote("Div. Number"), Quote(headerInfo.MeasConditions.Num.ToString()) },
                        new string[]{ Quote("Meas. Interval"), Quote(headerInfo.MeasConditions.MeasInterval.ToString("F1")), Quote("s") },
                    });
                    //測定LCR設定
                    lines.Add(new string[] { "" });
                    // Four cells in this fixed order, which LoadHeader reads at indexes 1 to 3:
                    // mode, value text, unit.
                    lines.Add(new string[] { Quote("Level"), Quote(headerInfo.MeasDevice.SignalMode), Quote(headerInfo.MeasDevice.LevelValue), Quote(headerInfo.MeasDevice.LevelValueUnit) });
                    lines.Add(new string[] { "" });
                    lines.AddRange(new List<string[]>()
                    {
                        new string[]{ Quote("Speed"), Quote(headerInfo.MeasDevice.Speed) },
                        new string[]{ Quote("Range"), Quote(headerInfo.MeasDevice.RangeName) },
                        new string[]{ Quote("Cable Length"), Quote(headerInfo.MeasDevice.Cabel), Quote("m") },
                    });
                    //補足情報
                    lines.Add(new string[] { "" });
                    lines.Add(new string[] { Quote("Comment"), Quote(headerInfo.Sample.Comment) });
                    lines.Add(new string[] { "" });
                }

                // In the headerless case the list is empty and the file is only opened and closed.
                using (CAppCsv csv = new CAppCsv(m_saveFilePath, "a"))
                {
                    foreach (string[] line in lines)
                    {
                        if (!csv.WriteLine(line))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "WriteHeader");
                throw;
            }
        }

        /// <summary>
        /// CSVの測定記録の項目名行を作成。
        /// </summary>
        private bool WriteRecordHeader()
        {
            // Ten names, equal to RECORD_FIELD_NUM; their order defines the columns WriteRecord
            // writes and LoadRecord reads by index 0 to 9.
            string[] items = new string[] {  Quote("Frequency(Hz)"), Quote("AC Status") , Quote("Rs"), Quote("X"), Quote("Z"), Quote("PH")
                , Quote("AC Vmoni"), Quote("AC Imoni"), Quote("CVLimiterError") , Quote("TimeStamp") };
            try
            {
                using (CAppCsv csv = new CAppCsv(m_saveFilePath, "a"))
                {
                    if (!csv.WriteLine(items))
                    {
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "WriteRecordHeader");
                throw;
            }
            return true;
        }

        /// <summary>
        /// CSVの測定記録の行を作成、
        /// </summary>
        private bool WriteRecord(CAppCsv csv, DataMeasCsvData data)
        {
            if (csv == null)
            {
                m_wlog.LogErr("Not opened csv file.(" + m_saveFilePath + ")", "WriteRecord");
                return false;
            }
            string[] items = null;
            // Values go out as each field's Raw text and the status and limiter flag as integers;
            // the timestamp keeps only minutes, the same as in the header.
            items = new string[] { Quote(data.Data.Freq.Raw), Quote(data.Data.AcStatus.ToString()) , Quote(data.Data.Rs.Raw), Quote(data.Data.X.Raw), Quote(data.Data.Z.Raw), Quote(data.Data.PH.Raw)
                , Quote(data.Data.Vmoni.Raw), Quote(data.Data.Imoni.Raw), Quote(data.Data.CVLimiterError.ToString()), Quote(data.MeasTime.ToString("yyyy-MM-dd HH:mm")) };
            try
            {
                if (!csv.WriteLine(items))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "WriteRecord");
                throw;
            }
            return true;
        }
        #endregion

        #region ロード機能
        /// <summary>
        /// スイープ計測csvファイル読み込み処理
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="withHeader"></param>
        /// <param name="csvData"></param>
        /// <returns>エラーコード</returns>
        public E_ERR_CD Load(string filePath, E_WITH_MEAS_CSV_HEADER withHeader, out DataMeasCsv csvData)
        {
            // Load succeeds only when LoadCore does; on failure the log shows the code, the file
            // and the last counted line with its text. Exceptions not handled further down come
            // back as ERR_LOAD_INTERNAL.
            csvData = null;
            try
            {
                E_ERR_CD rtn = E_ERR_CD.SUCCESS;
                if (!File.Exists(filePath))
                {
                    m_wlog.LogErr("Not exist csv file. (" + filePath + ")", "Load");
                    return E_ERR_CD.ERR_LOAD_FILE_NOT_EXIST;
                }

                // Clears the cursor and log state left by an earlier load on this instance before
                // any row is read.
                m_lineNo = 0;
                m_lineIdx = 0;
                m_lineStr = "";
                using (CAppCsv csv = new CAppCsv(filePath, "r"))
                {
                    rtn = LoadCore(csv, withHeader, out csvData);
                }
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr($"Failed load csv. (err:{rtn}, file:{filePath}, line[{m_lineNo}]:{m_lineStr})", "Load");
                    return rtn;
                }

                return E_ERR_CD.SUCCESS;

            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "Load");
                return E_ERR_CD.ERR_LOAD_INTERNAL;
            }
        }
        private E_ERR_CD LoadCore(CAppCsv csv, E_WITH_MEAS_CSV_HEADER withHeader, out DataMeasCsv loadData)
        {
            loadData = null;

            //スイープ計測CSVを読む
            m_allRecords = csv.Read(); //各要素の前後の空白はTrimされる
            
            if (csv.LastException != null)
            {
                m_wlog.LogErr("Failed to load measurement csv. (" + csv.LastException.Message + ")", "LoadCore");
                return E_ERR_CD.ERR_LOAD_EXCEPTION;
            }
            // A quick lower bound for files with a header; LoadHeader applies the exact 21-row
            // requirement. Headerless files skip this check and rely on LoadRecord's check.
            if (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER && m_allRecords.Length < 5) //ヘッダ情報+データすいーぶ1行を読む想定から
            {
                m_wlog.LogErr($"Too few lines on header of measurement csv. (line num:{m_allRecords.Length})", "LoadCore");
                return E_ERR_CD.ERR_LOAD_HEADER;
            }

            //新データ作成開始
            loadData = new DataMeasCsv();

            //ヘッダ情報取得
            try
            {
                E_ERR_CD rtn;
                DataMeasCsvHeader headerPartCommon;
                rtn = LoadHeader(csv, withHeader, out headerPartCommon);
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr("Failed to load measurement csv header parts.", "LoadCore");
                    return rtn;
                }
                loadData.Header = headerPartCommon;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "LoadCore");
                return E_ERR_CD.ERR_LOAD_HEADER;
            }

            //測定記録
            try
            {
                List<DataMeasCsvData> recordsNew = new List<DataMeasCsvData>();
                E_ERR_CD rtn;
                rtn = LoadRecord(recordsNew);
                if (rtn != E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr("Failed to load measurement csv records.", "LoadCore");
                    return rtn;
                }
                loadData.Records = recordsNew;
            }
            catch (Exception e)
            { 
                // Exceptions other than parse errors are rethrown by LoadRecord and end here as
                // ERR_LOAD_DATA.
                m_wlog.LogErr(e, "LoadCore");
                return E_ERR_CD.ERR_LOAD_DATA;
            }

            return E_ERR_CD.SUCCESS;
        }

        private E_ERR_CD LoadHeader(CAppCsv csv, E_WITH_MEAS_CSV_HEADER withHeader, out DataMeasCsvHeader header)
        {
            header = null;
            try
            {
                // The file-key line plus the 20 header lines read below make 21 rows. A
                // headerless file starts with the record header row, so it is not checked here.
                if (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER && m_allRecords.Length < m_lineIdx + 21)
                {
                    m_wlog.LogErr($"Too few lines on header of measurement csv. (line num:{m_allRecords.Length})", "LoadHeader");
                    return E_ERR_CD.ERR_LOAD_HEADER;
                }
                // Only a file with the header starts with the "#" key line (see WriteHeader).
                string[] item = (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER) ? GetCsvLine() : null;
                //ヘッダあり
                string[] modelLine = null;
                string[] snLine = null;
                string[] versionLine = null;
                string[] datetimeLine = null;
                string[] startFreqLine = null;
                string[] stopFreqLine = null;
                string[] divNumLine = null;
                string[] measIntervalLine = null;
                string[] levelLine = null;
                string[] speedLine = null;
                string[] rangeLine = null;
                string[] cableLine = null;
                string[] commentLine = null;
                if (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER)
                {
                    GetCsvLine(); //空行
                    modelLine = GetCsvLine();
                    snLine = GetCsvLine();
                    versionLine = GetCsvLine();
                    GetCsvLine(); //空行
                    datetimeLine = GetCsvLine();
                    GetCsvLine(); //空行
                    // Positional reads: each variable takes whatever row sits at that offset, so a
                    // row added or dropped in the file shifts every later field and usually fails
                    // the parse below.
                    startFreqLine = GetCsvLine();
                    stopFreqLine = GetCsvLine();
                    divNumLine = GetCsvLine();
                    measIntervalLine = GetCsvLine();
                    GetCsvLine(); //空行
                    levelLine = GetCsvLine();
                    GetCsvLine(); //空行
                    speedLine = GetCsvLine();
                    rangeLine = GetCsvLine();
                    cableLine = GetCsvLine();
                    GetCsvLine(); //空行
                    commentLine = GetCsvLine();
                    GetCsvLine(); //空行
                }

                try
                {
                    DataMeasCsvHeader newHeader = new DataMeasCsvHeader();
                    if (withHeader == E_WITH_MEAS_CSV_HEADER.WITH_HEADER)
                    {
                        // Done before any other field, so a file with the wrong key is rejected
                        // with ERR_LOAD_HEADER before any value is parsed.
                        string key = ParseStr(item, 0);
                        key = key.Trim('#').Trim();
                        if (key != FILE_KEY)
                        {
                            m_wlog.LogErr("Not support file.(key: " + key + ")", "LoadHeader");
                            return E_ERR_CD.ERR_LOAD_HEADER;
                        }
                        newHeader.MeasDevice.IDs.Model = ParseStr(modelLine, 1);
                        newHeader.MeasDevice.IDs.SerialNo = ParseStr(snLine, 1);
                        newHeader.MeasDevice.IDs.Version = ParseStr(versionLine, 1);

                        newHeader.CreateDate = ParseDateTime(datetimeLine, 1);

                        newHeader.MeasConditions.StartFrequency = ParseDouble(startFreqLine, 1);
                        newHeader.MeasConditions.StopFrequency = ParseDouble(stopFreqLine, 1);
                        newHeader.MeasConditions.Num = ParseInteger(divNumLine, 1);
                        // The interval was written with one decimal and is truncated here by the
                        // int cast.
                        newHeader.MeasConditions.MeasInterval = (int)ParseDouble(measIntervalLine, 1);

                        newHeader.MeasDevice.SignalMode = ParseStr(levelLine, 1);
                        newHeader.MeasDevice.LevelValue = ParseStr(levelLine, 2);
                        newHeader.MeasDevice.LevelValueUnit = ParseStr(levelLine, 3);

                        newHeader.MeasDevice.Speed = ParseStr(speedLine, 1);
                        newHeader.MeasDevice.RangeName = ParseStr(rangeLine, 1);
                        newHeader.MeasDevice.Cabel = ParseStr(cableLine, 1);

                        newHeader.Sample.Comment = ParseStr(commentLine, 1);
                    }
                    else
                    {
                        // Without a header the fields get empty strings, zeros and
                        // DateTime.MinValue, and no row is consumed, so the cursor stays at 0 for
                        // LoadRecord.
                        newHeader.MeasDevice.IDs.Model = string.Empty;
                        newHeader.MeasDevice.IDs.SerialNo = string.Empty;
                        newHeader.MeasDevice.IDs.Version = string.Empty;

                        newHeader.CreateDate = DateTime.MinValue;

                        newHeader.MeasConditions.StartFrequency = 0;
                        newHeader.MeasConditions.StopFrequency = 0;
                        newHeader.MeasConditions.Num = 0;
                        newHeader.MeasConditions.MeasInterval = 0;

                        newHeader.MeasDevice.SignalMode = string.Empty;
                        newHeader.MeasDevice.LevelValue = string.Empty;
                        newHeader.MeasDevice.LevelValueUnit = string.Empty;

                        newHeader.MeasDevice.Speed = string.Empty;
                        newHeader.MeasDevice.RangeName = string.Empty;
                        newHeader.MeasDevice.Cabel = string.Empty;

                        newHeader.Sample.Comment = string.Empty;
                    }

                    header = newHeader;
                    return E_ERR_CD.SUCCESS;
                }
                catch (NullReferenceException e)
                {
                    // A null row, meaning the file ran out, shows up as a NullReferenceException
                    // from the Parse helpers; a row with too few cells shows up as
                    // IndexOutOfRangeException. Both, and parse failures, give ERR_LOAD_HEADER.
                    m_wlog.LogErr($"Not read record on common header. (line:{m_lineNo})", "LoadHeader");
                    m_wlog.LogErr(e, "LoadHeader"); 
                    return E_ERR_CD.ERR_LOAD_HEADER;
                }
                catch (IndexOutOfRangeException e)
                {
                    m_wlog.LogErr($"Too few columns in record on common header. (line[{m_lineNo}]:{m_lineStr})", "LoadHeader");
                    m_wlog.LogErr(e, "LoadHeader");
                    return E_ERR_CD.ERR_LOAD_HEADER;
                }
                catch (Exception e)
                {
                    m_wlog.LogErr(e, "LoadHeader");
                    return E_ERR_CD.ERR_LOAD_HEADER;
                }
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "LoadHeader");
                return E_ERR_CD.ERR_LOAD_HEADER;
            }
        }

        /// <summary>
        /// Returns the row at the cursor and advances it, or returns null past the end without
        /// moving. It does not touch m_lineNo; callers count lines themselves.
        /// </summary>
        private string[] GetCsvLine()
        {
            if (m_allRecords == null || m_allRecords.Length <= m_lineIdx)
            {
                return null;
            }

            //ログ用に捕捉
            m_lineStr = string.Join(", ", m_allRecords[m_lineIdx]);

            //返したいのはm_allRecords[m_lineIdx]
            return m_allRecords[m_lineIdx++];

        }

        private E_ERR_CD LoadRecord(List<DataMeasCsvData> records)
        {
            records.Clear();

            //ヘッダー行が後一行分あること
            if (m_allRecords.Length < (m_lineIdx + 2))
            {
                m_wlog.LogErr($"Too few lines on records of AC measurement csv. (line num:{m_allRecords.Length})", "LoadRecord");
                return E_ERR_CD.ERR_LOAD_DATA;
            }

            //ヘッダ行
            GetCsvLine();
            m_lineNo++;

            try
            {
                int index = 0;
                string[] item = GetCsvLine();
                m_lineNo++;
                //項目数が足りない行に達したら終了する
                while (item != null && RECORD_FIELD_NUM <= item.Length)
                {
                    //先頭が数値でなかったらやめる
                    if (!IsParseDouble(item, 0))
                    {
                        break;
                    }
                    DataMeasCsvData input = new DataMeasCsvData();
                    input.Index = ++index;
                    DataMeasCsvDataLcr inputData = input.Data;

                    // true for isSameLine keeps m_lineNo at one step per row here, since the loop
                    // counts the row itself.
                    inputData.Freq.Set(ParseDouble(item, 0, true), ParseStr(item, 0, true), "");
                    inputData.AcStatus = ParseInteger(item, 1, true);
                    inputData.Rs.Set(ParseDouble(item, 2, true), ParseStr(item, 2, true), "");
                    inputData.X.Set(ParseDouble(item, 3, true), ParseStr(item, 3, true), "");
                    inputData.Z.Set(ParseDouble(item, 4, true), ParseStr(item, 4, true), "");
                    inputData.PH.Set(ParseDouble(item, 5, true), ParseStr(item, 5, true), "");
                    inputData.Vmoni.Set(ParseDouble(item, 6, true), ParseStr(item, 6, true), "");
                    inputData.Imoni.Set(ParseDouble(item, 7, true), ParseStr(item, 7, true), "");
                    inputData.CVLimiterError = ParseInteger(item, 8, true);

                    input.MeasTime = ParseDateTime(item, 9, true);
                    records.Add(input);

                    item = GetCsvLine();
                    m_lineNo++;
                }

                return E_ERR_CD.SUCCESS;
            }
            catch (InvalidCastException e)
            {
                // A non-numeric status, value or limiter flag, or an unreadable time in an
                // accepted row throws InvalidCastException and gives ERR_LOAD_DATA; other
                // exceptions are rethrown and LoadCore maps them to ERR_LOAD_DATA too.
                m_wlog.LogErr($"Failed record parse item. ({e.Message}, line[{m_lineNo}]:{m_lineStr})", "LoadRecord");
                m_wlog.LogErr(e, "LoadRecord");
                return E_ERR_CD.ERR_LOAD_DATA;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e, "LoadRecord");
                throw;
            }
        }
        #endregion

        #region private関数群
        /// <summary>
        /// 文字列を”(ダブルクォート)で囲う
        /// </summary>
        /// <returns></returns>
        private string Quote(string str)
        {
            // Wraps text for writing; DelQuote is the matching step on load.
            return CGFunc.Quote(str);
        }

        /// <summary>
        /// 文字列を”(ダブルクォート)を削除する
        /// </summary>
        /// <returns></returns>
        private string DelQuote(string str)
        {
            // Removes every leading and trailing double quote, not just one pair; a null string
            // throws NullReferenceException.
            return str.Trim('"');
        }

        /// <summary>
        /// 配列の値がint値に変換できるか判定。
        /// </summary>
        private bool IsParseInteger(string[] items, int idx)
        {
            // Quotes are removed before parsing; an index past the end of the row throws instead
            // of returning false.
            int ptrVal;
            if (int.TryParse(DelQuote(items[idx]), out ptrVal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 配列の値がdouble値に変換できるか判定。
        /// </summary>
        private bool IsParseDouble(string[] items, int idx)
        {
            double ptrVal;
            // LoadRecord uses this on cell 0 to decide whether a row is still a data row; parsing
            // follows the current culture.
            if (double.TryParse(DelQuote(items[idx]), out ptrVal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 配列からstring値を取得。
        /// </summary>
        private string ParseStr(string[] items, int idx, bool isSameLine = false)
        {
            // isSameLine false means this cell is the only one read from its row, so the line
            // counter moves and the row text is saved for logs; true means the caller already
            // counted the row. A null row throws NullReferenceException at the index, which
            // LoadHeader reports as a missing row.
            if (!isSameLine)
            {
                m_lineNo++;
                //ログ用に保存しておく
                m_lineStr = "";
                if (items != null)
                {
                    m_lineStr = string.Join(", ", items);
                }
            }
            return DelQuote(items[idx]);
        }

        /// <summary>
        /// 配列からint値を取得。(キャストできなかったら、InvalidCastException例外を返す)
        /// </summary>
        private int ParseInteger(string[] items, int idx, bool isSameLine = false, int defVal = 0)
        {
            if (!isSameLine)
            {
                m_lineNo++;
                //ログ用に保存しておく
                m_lineStr = "";
                if (items != null)
                {
                    m_lineStr = string.Join(", ", items);
                }
            }
            int ptrVal;
            // Quotes are removed before parsing, e.g. "\"3\"" gives 3; the message gives the
            // column number from 1 (idx + 1).
            if (int.TryParse(DelQuote(items[idx]), out ptrVal))
            {
                return ptrVal;
            }
            throw new InvalidCastException($"Cannot convert to Integer type.({items[idx]}, line:{m_lineNo}, col:{idx+1})");
        }
        
        /// <summary>
        /// 配列からdouble値を取得。(キャストできなかったら、InvalidCastException例外を返す)
        /// </summary>
        private double ParseDouble(string[] items, int idx, bool isSameLine = false, double defVal = 0)
        {
            if (!isSameLine)
            {
                m_lineNo++;
                //ログ用に保存しておく
                m_lineStr = "";
                if (items != null)
                {
                    m_lineStr = string.Join(", ", items);
                }
            }
            double ptrVal;
            // Parses with the current culture, so exponent text such as "5.00000E-01" gives 0.5;
            // anything unparseable throws InvalidCastException with the one-based column.
            if (double.TryParse(DelQuote(items[idx]), out ptrVal))
            {
                return ptrVal;
            }
            throw new InvalidCastException($"Cannot convert to Double type.({items[idx]}, line:{m_lineNo}, col:{idx + 1})");
        }

        /// <summary>
        /// 配列からDateTime値を取得。(キャストできなかったら、InvalidCastException例外を返す)
        /// </summary>
        private DateTime ParseDateTime(string[] items, int idx, bool isSameLine = false, DateTime defVal = new DateTime())
        {
            if (!isSameLine)
            {
                m_lineNo++;
                //ログ用に保存しておく
                m_lineStr = "";
                if (items != null)
                {
                    m_lineStr = string.Join(", ", items);
                }
            }

            DateTime date = DateTime.MinValue;
            // Reads the yyyy-MM-dd HH:mm text that WriteHeader and WriteRecord produce; seconds
            // absent in the text come back as zero.
            if (DateTime.TryParse(DelQuote(items[idx]), out date))
            {
                return date;
            }
            throw new InvalidCastException($"Cannot convert to DateTime type.({items[idx]}, line:{m_lineNo}, col:{idx + 1})");
        }
        #endregion
    }
}
