/*
 * Writes a wave CSV file. It starts with a fixed header row of nine column names. It then writes
 * one row per index, combining measured F/R/X, fitted R/X matched by frequency, DC resistance on
 * the first row only, and the relax peak frequency, R ratio and uniformity for that index. Numbers
 * are formatted in exponent notation with the configured significant digits and quoted. Values
 * that are absent, out of range or NaN become empty fields. Save validates its inputs, creates the
 * folder, writes the header with CAppCsv in mode "w" and then the rows in mode "a". Problems are
 * reported as E_ERR_CD codes, and exceptions end as ERR_OTHER.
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
	/// 波形csv保存クラス。
	///   各種データの処理方法は指定フォーマットによる。
	///   ヘッダーは指定なしのため、固定になっています。
	/// </summary>
	internal class CWaveCsv {
        #region エラーコード
        /// <summary>
        /// エラーコード。
        /// ここではこのクラスで完結するものだけ記載する。
        /// </summary>
        public enum E_ERR_CD {
			/// <summary>正常。</summary>
			SUCCESS = 0,
			/// <summary>エラー、引数がnull。</summary>
			ERR_ARGUMENT_NULL = 1,
			/// <summary>エラー、引数の型異常。特にStringは空チェック必要</summary>
			ERR_DATA_TYPE = 2,


			/// <summary>エラー、csvファイルの作成失敗。</summary>
			ERR_SAVE_FILE = 101,
			/// <summary>エラー、ファイル保存先フォルダが存在しない。</summary>
			ERR_NOT_FOLDER_EXIST = 102,
			/// <summary>
			/// エラー、その他
			/// </summary>
			ERR_OTHER = 100001,
		}
        #endregion
        #region "定数"

        /// <summary>レコード項目数。</summary>
        private const int RECORD_FIELD_NUM = 9;

        /// <summary>波形CSVヘッダー項目。</summary>
        private readonly string[] HEADER_ITEMS = {
      "FreqHz",        //周波数[Hz]。
      "MeasRs",        //Rs[Ω]。
      "MeasX",         //X[Ω]。
      "FitRs",        //FittingRs[Ω]。
      "FitX",         //FittingX[Ω]。
      "DCR",           //直流抵抗[Ω]。
      "RelaxFreqHz",   //緩和周波数[Hz]。
      "Rratio",        //抵抗比(Rrate)。
      "Uniformity"    //不均一性(I)。
    };

        /// <summary>自身のクラス名。</summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// ロガーラッパー。
        /// ログIDは、APP。
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>有効桁数。</summary>
        private readonly int SIGNIFICANT_DIGITS_NUM;
        /// <summary>指定桁数有効数字での指数表記時のフォーマット</summary>
        private readonly string FORMAT_SIGNIF_DIGITS_E;

        #endregion

        #region "メンバ"

        /// <summary>
        /// ロガー。
        /// </summary>
        private ILocalLog m_log = App.LogManager.App;

        /// <summary>
        /// 保存ファイルパス。
        /// </summary>
        private string m_saveFilePath = "";

        /// <summary>
        /// 解析波形CSVの保存時刻。
        /// </summary>
        private DateTime m_time = DateTime.MinValue;

        #endregion

        public CWaveCsv()
    {
      try
      {
        LOG_MOD_NAME = GetType().Name;
        m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);

        //有効桁数
        SIGNIFICANT_DIGITS_NUM = App.AppIni.ProcBase_DefaultDigits;

        //指定有効桁数での演算指数フォーマットを生成
        FORMAT_SIGNIF_DIGITS_E = CTools.CreateSignifDigitExponentFormat(SIGNIFICANT_DIGITS_NUM);
      }
      catch (Exception ex)
      {
        // m_log is set by its field initializer before the constructor body runs, so it can log
        // even if creating m_wlog failed.
        m_log.Err(LOG_MOD_NAME, ex);
        throw;
      }
    }

        /// <summary>
        /// CSVデフォルトファイル名取得(拡張子付き)。
        /// </summary>
        /// <param name="measFileName">測定ファイル名。</param>
        /// <param name="timestamp">出力タイムスタンプ。</param>
        /// <returns>デフォルト名。</returns>
        /// <remarks>
        ///   <para>デフォルト名( [wave] _[measFileName=測定原データファイル名(無い場合はnull)] _[timestamp]) </para>
        ///   <para>例) wave_yyyyMMddHHmmss.csv</para>
        ///   <para>例) wave_aaaaaaaa_yyyyMMddHHmmss.csv</para>
        /// </remarks>
        public static string GetDefaultFileName( string measFileName, DateTime? timestamp = null) {
      string ret = "";

      // A null timestamp becomes the current time, written as yyyyMMddHHmmss.
      if (timestamp == null) timestamp = DateTime.Now;
      // With no measurement name the result is "wave_<timestamp>.csv". Otherwise the folder and
      // last extension are stripped first, so "C:\data\run1.csv" gives
      // "wave_run1_<timestamp>.csv".
      if (string.IsNullOrEmpty(measFileName)) { 
        ret = string.Format("wave_{0}.csv", timestamp?.ToString("yyyyMMddHHmmss"));
      }
      else {
        ret = string.Format("wave_{0}_{1}.csv", Path.GetFileNameWithoutExtension(measFileName), timestamp?.ToString("yyyyMMddHHmmss"));
      }

      return ret;
    }

        /// <summary>
        /// データ保存。
        /// 測定値、生成値、解析を格納した wave_xx.csv データを保存する。
        /// </summary>
        /// <param name="fileName">保存先ファイルパス。</param>
        /// <param name="measData">測定値データ。</param>
        /// <param name="anlsData">解析データ。</param>
        /// <returns>エラーコード。ERR_SAVE_FILE : 保存先ファイルに書き込めず保存できない</returns>
        public E_ERR_CD Save(string fileName, DataImpedance measData, DataFileAnalysisProperty anlsData) {
      // A length mismatch between F, R and X is also raised as ArgumentNullException, with the
      // same message as a null argument.
      if (measData == null || measData.F.Length != measData.R.Length || measData.F.Length != measData.X.Length) {
        throw new ArgumentNullException("Argument measData is null.");
      }
      if (anlsData == null) {
        throw new ArgumentNullException("Argument anlsData is null.");
      }

      try {
                var ret = E_ERR_CD.SUCCESS;

                // This is inside the try block, so a failure to create the folder is returned as
                // ERR_OTHER.
                SetAndCreateSavePath(fileName);

        //ヘッダー
        ret = SaveHeader();
        // The header has to be written first, because SaveRecord opens the same path in mode "a"
        // after SaveHeader used mode "w".
        if (ret != E_ERR_CD.SUCCESS) {
          m_wlog.LogErr($"Failed save header of analysis csv.({fileName})");
          return ret;
        }

        //データ行
        ret = SaveRecord(measData, anlsData);
        if (ret != E_ERR_CD.SUCCESS) {
          m_wlog.LogErr($"Failed save record of analysis csv.({fileName})");
          return ret;
        }
      }
      catch (Exception ex)
      {
        m_wlog.LogErr(ex);
        return E_ERR_CD.ERR_OTHER;
      }
  
      return E_ERR_CD.SUCCESS;
    }

        #region "非公開関数"

        /// <summary>
        /// 保存ファイルパス設定および必要であれは作成。
        /// </summary>
        /// <param name="fileName">保存先ファイルパス。</param>
        private void SetAndCreateSavePath(string fileName) {
      string savedir = Path.GetDirectoryName(fileName);
      if (!string.IsNullOrEmpty(savedir) && !Directory.Exists(savedir)) {
        Directory.CreateDirectory(savedir);
      }

      m_saveFilePath = fileName;
    }

        /// <summary>
        /// ヘッダー部保存。
        /// </summary>
        /// <returns>Errcode。</returns>
        private E_ERR_CD SaveHeader() {
      try
      {
        List<string[]> items = new List<string[]>() {
          HEADER_ITEMS
        };

        using (CAppCsv csv = new CAppCsv(m_saveFilePath, "w"))
        {
          foreach (var item in items)
          {
            if (!csv.WriteLine(item))
            {
              // A failed write returns ERR_SAVE_FILE; the using block still disposes the writer.
              return E_ERR_CD.ERR_SAVE_FILE;
            }
          }
        }

        return E_ERR_CD.SUCCESS;
      }
      catch (Exception ex)
      {
        m_wlog.LogErr(ex);
        return E_ERR_CD.ERR_OTHER;
      }
    }

        /// <summary>
        /// データ部保存。
        /// </summary>
        /// <param name="measData">測定値データ。</param>
        /// <param name="anlsData">解析データ。</param>
        /// <returns>Errcode。</returns>
        private E_ERR_CD SaveRecord(DataImpedance measData, DataFileAnalysisProperty anlsData) {
      try
      {
        // The row count is computed once, and WriteRecord leaves fields empty for any array
        // shorter than it.
        int recordCount = CalcRecordCount(measData, anlsData);
        using (CAppCsv csv = new CAppCsv(m_saveFilePath, "a"))
        {
          for (int i = 0; i < recordCount; i++)
          {
            if (!WriteRecord(csv, i, measData, anlsData))
            {
              return E_ERR_CD.ERR_SAVE_FILE;
            }
          }
        }
      }
      catch (Exception ex)
      {
        m_wlog.LogErr(ex);
        // The rethrow reaches Save, which logs it again and returns ERR_OTHER.
        throw;
      }

      return E_ERR_CD.SUCCESS;
    }

        /// <summary>
        /// レコード数計算。
        /// </summary>
        /// <param name="measData">測定値データ。</param>
        /// <param name="anlsData">解析データ。</param>
        /// <returns>レコード数。</returns>
        private int CalcRecordCount( DataImpedance measData, DataFileAnalysisProperty anlsData) {
      // The row count is the largest of the measured length, the fitted length, 1 and the longest
      // per-index result array. For example, 50 measured points, 40 fitted, 3 relax frequencies
      // and 2 R ratios give max(50, 40, 1, 3) = 50.
      int lenMeas = measData.F.Length;
      int lenRFit = 0;
      int lenRelax = 0;
      int lenRRatio = 0;

      if (anlsData.Results != null) {
        if (anlsData.Results.FinalSimulatedImpedance != null) {
          var ana = anlsData.Results.FinalSimulatedImpedance;
          if (ana != null && ana.F != null && ana.F.Length != 0) {
            lenRFit = ana.F.Length;
          }
          else {
            lenRFit = 0;
          }
        }


        // Whenever Results exists, at least one row is produced so the DC resistance has a place,
        // even if every array is empty. If Results is null and F is empty, only the header is
        // written.
        lenRelax = 1;
        if (anlsData.Results.RelaxPeakFreq != null) {
          // lenRRatio ends up holding the longest of the relax frequency, R ratio and uniformity
          // arrays.
          lenRRatio = anlsData.Results.RelaxPeakFreq.Length;
        }
        if (anlsData.Results.Rratios != null) {
          lenRRatio = Math.Max(lenRRatio, anlsData.Results.Rratios.Length);
        }
        if (anlsData.Results.Uniformity != null) {
          lenRRatio = Math.Max(lenRRatio, anlsData.Results.Uniformity.Length);
        }
      }

      return (new List<int>() {
        lenMeas,
        lenRFit,
        lenRelax,
        lenRRatio
      }).Max();
    }

        /// <summary>
        /// レコード書込。
        /// </summary>
        /// <param name="csv">対象csvインスタンス。</param>
        /// <param name="index">書込みインデックス。</param>
        /// <param name="measData">測定値データ。</param>
        /// <param name="anlsData">解析データ。</param>
        /// <returns>true:正常、false:失敗。</returns>
        private bool WriteRecord( CAppCsv csv, int index, DataImpedance measData, DataFileAnalysisProperty anlsData) {
      if (csv == null) {
        m_wlog.LogErr("Not opened csv file.(" + m_saveFilePath + ")");
        return false;
      }

      var record = new List<string>();

      // targetF stays NaN on rows beyond the measured data. Fitted values are only written against
      // a measured frequency, so rows added only because of the fitted length have empty fitted
      // fields.
      double targetF = double.NaN;

      // 測定F
      if (index < measData.F.Length) {
        record.Add(CGFunc.Quote($"{measData.F[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
        targetF = measData.F[index];
      }
      else {
        record.Add("");
      }

      // 測定R
      if (index < measData.R.Length) {
        record.Add(CGFunc.Quote($"{measData.R[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }

      // 測定X
      if (index < measData.X.Length) {
        record.Add(CGFunc.Quote($"{measData.X[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }

      // 解析Rs、模擬Fと測定Fが一致するものがあれば、そのインデックスの値を書き込む
      if ((anlsData.Results != null && anlsData.Results.FinalSimulatedImpedance != null) && !double.IsNaN(targetF)
        && anlsData.Results.FinalSimulatedImpedance.F != null && anlsData.Results.FinalSimulatedImpedance.R != null && anlsData.Results.FinalSimulatedImpedance.X != null) {
        //模擬インピーダンスのうち、Fが目標値と一致するもののインデックス
        var sameChecks =  anlsData.Results.FinalSimulatedImpedance.F.Select((val, idx) => new { val, idx })
          .Where(pair => pair.val == targetF).Select(pair => pair.idx);

        if (sameChecks.Any()) {
          int fitIndex = sameChecks.First();

          //Fは既に出力済みのため、Rs、Xを出力
          // 模擬R
          record.Add(CGFunc.Quote($"{anlsData.Results.FinalSimulatedImpedance.R[fitIndex].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
          // 模擬X
          record.Add(CGFunc.Quote($"{anlsData.Results.FinalSimulatedImpedance.X[fitIndex].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
        }
        else {
        //一致するものが見つからなかったので空欄
          record.Add("");
          record.Add("");
        }
      }
      else {
      //解析データが無い、もしくは目標F値が無い場合は空欄
        record.Add("");
        record.Add("");
      }

      // 直流抵抗。
      if (anlsData.Results != null && index == 0 && !double.IsNaN(anlsData.Results.DCR)) {
        record.Add(CGFunc.Quote($"{anlsData.Results.DCR.ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }


      // 緩和ピーク周波数
      if (anlsData.Results != null && anlsData.Results.RelaxPeakFreq != null && index < anlsData.Results.RelaxPeakFreq.Length && !double.IsNaN(anlsData.Results.RelaxPeakFreq[index])) {
        record.Add(CGFunc.Quote($"{anlsData.Results.RelaxPeakFreq[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }

      // Rs（最大Rs）/Rs（最小Rs）
      if (anlsData.Results != null && anlsData.Results.Rratios != null && index < anlsData.Results.Rratios.Length && !double.IsNaN(anlsData.Results.Rratios[index])) {
        record.Add(CGFunc.Quote($"{anlsData.Results.Rratios[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }

      // 不均一性
      if (anlsData.Results != null && anlsData.Results.Uniformity != null && index < anlsData.Results.Uniformity.Length && !double.IsNaN(anlsData.Results.Uniformity[index])) {
        record.Add(CGFunc.Quote($"{anlsData.Results.Uniformity[index].ToString(FORMAT_SIGNIF_DIGITS_E)}"));
      }
      else {
        record.Add("");
      }

      try
      {
                // Each branch above adds exactly one field, so every row has nine fields in header
                // order. A false result from WriteLine makes SaveRecord return ERR_SAVE_FILE.
                if (!csv.WriteLine(record.ToArray()))
                {
                    return false;
                }
      }
      catch (Exception ex)
      {
        m_wlog.LogErr(ex);
        // The rethrow passes through SaveRecord to Save, which returns ERR_OTHER.
        throw;
      }
  
      return true;
    }

        #endregion "非公開関数"
    }
}
