/*
 * Holds the analysis page's state so that every property setter raises a change notification
 * through the DataCommon base, and flags about a running or pending analysis stay out of XML
 * serialization. Reset and duplication go through the nested objects' own Initialize and Copy, so
 * this object keeps its nested instances and only their contents change. CanAddMeasurementResults
 * turns a list of candidate paths into an added-file count and compares it, with the files already
 * held, against the configured maximum.
 */
using System;
using System.Xml.Serialization;

using PreprocEngine;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 解析ページのデータ
    /// </summary>
    public class DataPageAnalysis : DataCommon<DataPageAnalysis>
    {
        #region メンバー変数

        /// <summary>
        /// 解析中進捗率
        /// </summary>
        private int m_anlsProgress;

        /// <summary>
        /// 解析が実行中であるか
        /// </summary>
        private bool m_isAnalyzing;

        /// <summary>
        /// 再解析が必要な計測結果があるか
        /// </summary>
        private bool m_hasAnalysisRestData;
        #endregion

        #region プロパティ

        /// <summary>
        /// ２次元散布図の生成対象とする計測結果
        /// </summary>
        public DataFileMeas MeasFiles
        {
            get { return m_measFiles; }
            set
            {
                m_measFiles = value;
                // The notification names the property by a string literal, so renaming the
                // property means updating this literal too; the same holds for every setter below.
                this.NotifyPropertyChanged("MeasFiles");
            }
        }

        /// <summary>
        /// 解析の設定
        /// </summary>
        public DataAnlsSettings AnlsSettings
        {
            get { return m_anlsSettings; }
            set
            {
                m_anlsSettings = value;
                this.NotifyPropertyChanged("AnlsSettings");
            }
        }

        /// <summary>
        /// 解析中進捗率
        /// </summary>
        public int AnlsProgress
        {
            get { return m_anlsProgress; }
            set
            {
                m_anlsProgress = value;
                this.NotifyPropertyChanged("AnlsProgress");
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string AnlsErrMsg
        {
            get { return m_anlsErrMsg; }
            set
            {
                m_anlsErrMsg = value;
                this.NotifyPropertyChanged("AnlsErrMsg");
            }
        }

        /// <summary>
        /// 解析が実行中であるか
        /// </summary>
        [XmlIgnore]
        public bool IsAnalyzing
        {
            get { return m_isAnalyzing; }
            set
            {
                m_isAnalyzing = value;
                this.NotifyPropertyChanged("IsAnalyzing");
            }
        }

        /// <summary>
        /// 再解析が必要な計測結果があるか
        /// </summary>
        [XmlIgnore]
        public bool HasAnalysisRestData
        {
            get { return m_hasAnalysisRestData; }
            set
            {
                m_hasAnalysisRestData = value;
                this.NotifyPropertyChanged("HasAnalysisRestData");
            }
        }

        /// <summary>
        /// 解析に用いる計測結果ファイルリスト
        /// </summary>
        public CAnalysisFileListTableViewModel AnalysisFileListTableViewModel
        {
            get { return m_analysisFileListVm; }
            set
            {
                m_analysisFileListVm = value;
                this.NotifyPropertyChanged("AnalysisFileListTableViewModel");
            }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// The nested objects start as new instances, and Initialize, Copy and
        /// CanAddMeasurementResults dereference them without a null check.
        /// </summary>
        private DataFileMeas m_measFiles = new DataFileMeas();
        private DataAnlsSettings m_anlsSettings = new DataAnlsSettings();
        private string m_anlsErrMsg = "";
        private CAnalysisFileListTableViewModel m_analysisFileListVm = new CAnalysisFileListTableViewModel();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataPageAnalysis()
        {
        }
        #endregion

        #region データ操作

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Resets the nested objects in place and clears both flags; AnlsProgress and
            // AnlsErrMsg keep their current values.
            this.MeasFiles.Initialize();
            this.AnlsSettings.Initialize();
            this.IsAnalyzing = false;
            HasAnalysisRestData = false;
            this.AnalysisFileListTableViewModel.Initialize();
        }

        /// <summary>
        /// データを複製
        /// </summary>
        public override void Copy(DataPageAnalysis src)
        {
            // Copies through each nested object's own Copy instead of taking src's references; the
            // flags are assigned through their setters, so notifications fire, while progress and
            // error message are not taken from src.
            this.MeasFiles.Copy(src.MeasFiles);
            this.AnlsSettings.Copy(src.AnlsSettings);
            this.IsAnalyzing = src.IsAnalyzing;
            this.HasAnalysisRestData = src.HasAnalysisRestData;
            this.AnalysisFileListTableViewModel.Copy(src.AnalysisFileListTableViewModel);
        }

        /// <summary>
        /// 追加計測結果が受入可能か
        /// </summary>
        /// <param name="filePaths">追加したい計測結果ファイルパスのリスト</param>
        /// <returns></returns>
        public bool CanAddMeasurementResults(string[] filePaths)
        {
            try
            {
                int additionalCount = 0;
                // Each path adds whatever GetAdditionalFileCount reports for it; a null array
                // makes the foreach throw, which the catch turns into false.
                foreach ( string f in filePaths )
                {
                    additionalCount += this.MeasFiles.GetAdditionalFileCount(f);
                }
                // The per-path total is then judged by the count overload.
                return CanAddMeasurementResults(additionalCount);
            }
            catch ( Exception ex )
            {
                // Any failure while counting is logged and treated as a refusal.
                m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// 追加計測結果が受入可能か
        /// </summary>
        /// <param name="additionalCount">追加数</param>
        /// <returns></returns>
        public bool CanAddMeasurementResults(int additionalCount)
        {
            try
            {
                // Accepts only while the held count plus the additional count does not exceed the
                // maximum: with a maximum of 10 and 8 files held, adding 2 gives 10 and returns
                // true, adding 3 gives 11 and returns false.
                if 
                    (
                            (App.AppIni.Analysis_MeasFileMax <
                                this.MeasFiles.Items.Count + additionalCount)
                    )
                {
                    return false;
                }
                return true;
            }
            catch ( Exception ex )
            {
                // An exception here, such as one from reading the settings or the file list, is
                // logged and also reported as a refusal.
                m_wlog.LogErr(ex);
                return false;
            }
        }
        #endregion
    }
}
