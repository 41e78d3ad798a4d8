/*
 * Describes one LCR meter type: a range table that maps display names to the setting values the
 * device uses, a list of accepted cable lengths, frequency limits and a calibration-cancel flag.
 * DataLcrTypeRangeItem is one row of that table, and every assignment to it raises a change
 * notification. GetRangeValue and GetRangeName look a row up in either direction and fall back to
 * a caller-given default. ConvertRange chains the two lookups to translate a setting value from
 * another type's table into this type's table through the shared display name. ConvertCableLength
 * accepts a cable length only if it is listed. Copy copies the scalars, copies the frequency
 * limits into the existing objects, and rebuilds the collections around the source's item
 * references.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// LCRのレンジ間隔
    /// </summary>
    public class DataLcrTypeRangeItem : DataCommon<DataLcrTypeRangeItem>
    {

        // [Notify] Value

        /// <summary>
        /// 値
        /// </summary>
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
                // Raised on every assignment, even when the new value is the same as the old one.
                NotifyPropertyChanged("Value");
            }
        }
        private string m_value = "";

        // [Notify] Name

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                NotifyPropertyChanged("Name");
            }
        }
        private string m_name = "";

        //=======================================================================

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Resets both fields to empty strings, each raising its own notification.
            this.Value = "";
            this.Name = "";
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataLcrTypeRangeItem src)
        {
            // Copies the strings into this existing row, so bindings to this object stay attached.
            this.Value = src.Value;
            this.Name = src.Name;
        }
    }

        /// <summary>
        /// LCRのタイプ情報
        /// </summary>
        public class DataLcrType : DataCommon<DataLcrType>
    {

        // [Notify] FilePath

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
                NotifyPropertyChanged("FilePath");
            }
        }
        /// <summary>
        /// These initial strings stay in place until Initialize or Copy overwrites them; the copy
        /// constructor keeps them when given null.
        /// </summary>
        private string m_filePath = "file";

        // [Notify] Name

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                NotifyPropertyChanged("Name");
            }
        }
        private string m_name = "name";
        
        // [Notify] SearchKey

        /// <summary>
        /// 検索文字
        /// </summary>
        public string SearchKey
        {
            get
            {
                return m_searchKey;
            }
            set
            {
                m_searchKey = value;
                NotifyPropertyChanged("SearchKey");
            }
        }
        private string m_searchKey = "key";

        // [Notify] FreqMin

        /// <summary>
        /// 周波数 最小値
        /// </summary>
        public DataExpansionDouble FreqMin
        {
            get
            {
                return m_freqMin;
            }
            set
            {
                m_freqMin = value;
                NotifyPropertyChanged("FreqMin");
            }
        }
        /// <summary>
        /// Initialize and Copy write into this instance rather than replacing it, so FreqMin is
        /// raised only if a caller assigns a new object.
        /// </summary>
        private DataExpansionDouble m_freqMin = new DataExpansionDouble();

        // [Notify] FreqMax

        /// <summary>
        /// 周波数 最大値
        /// </summary>
        public DataExpansionDouble FreqMax
        {
            get
            {
                return m_freqMax;
            }
            set
            {
                m_freqMax = value;
                NotifyPropertyChanged("FreqMax");
            }
        }
        private DataExpansionDouble m_freqMax = new DataExpansionDouble();

        // [Notify] Ranges

        /// <summary>
        /// レンジ情報
        /// </summary>
        public ObservableCollection<DataLcrTypeRangeItem> Ranges
        {
            get
            {
                return m_ranges;
            }
            set
            {
                m_ranges = value;
                NotifyPropertyChanged("Ranges");
            }
        }
        /// <summary>
        /// Initialize and Copy replace the whole collection, so a consumer must follow the Ranges
        /// change notification rather than keep the old collection.
        /// </summary>
        private ObservableCollection<DataLcrTypeRangeItem> m_ranges = new ObservableCollection<DataLcrTypeRangeItem>();

        // [Notify] m_cables

        /// <summary>
        /// ケーブル
        /// </summary>
        public ObservableCollection<string> Cabels
        {
            get
            {
                return m_cables;
            }
            set
            {
                m_cables = value;
                NotifyPropertyChanged("Cabels");
            }
        }
        /// <summary>
        /// Exposed as Cabels; ConvertCableLength checks inputs against this list.
        /// </summary>
        private ObservableCollection<string> m_cables = new ObservableCollection<string>();

        // [Notify] m_isCancelCalib

        /// <summary>
        /// キャリブレーションがキャンセルされているか
        /// </summary>
        public bool IsCalibCancel
        {
            get
            {
                return m_isCancelCalib;
            }
            set
            {
                m_isCancelCalib = value;
                NotifyPropertyChanged("IsCalibCancel");
            }
        }
        private bool m_isCancelCalib;
        
        /// <summary>
        /// コンストラクタ
        /// settingsの共通部分
        /// </summary>
        public DataLcrType()
            : base()
        {
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataLcrType(DataLcrType src)
        {
            // With null the instance keeps its field initializer values instead of running Copy.
            if (src == null)
            {
                return;
            }

            this.Copy(src);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.FilePath = "";
            this.Name = "";
            this.SearchKey = "";
            // FreqMin and FreqMax are seeded from the start and stop frequencies in App.AppIni,
            // with the full double range and the same remaining arguments for both.
            this.FreqMin.Initialize(App.AppIni.MeasSettingDefault_Sweep_StartFrequency, double.MinValue, double.MaxValue, 0.1, "0.0000E+00");
            this.FreqMax.Initialize(App.AppIni.MeasSettingDefault_Sweep_StopFrequency, double.MinValue, double.MaxValue, 0.1, "0.0000E+00");
            this.Ranges = new ObservableCollection<DataLcrTypeRangeItem>();
            this.Cabels = new ObservableCollection<string>();
            // A freshly initialized type reports calibration as cancelled.
            this.IsCalibCancel = true;
        }

        /// <summary>
        /// テスト用
        /// </summary>
        private void SetTest()
        {
            // Fills a fixed example table. With these rows, GetRangeValue("1kΩ") returns "5" and
            // GetRangeName("5") returns "1kΩ".
            this.FilePath = "FILE";
            this.Name = "Name";
            this.SearchKey = "Key";
            this.FreqMin.Value = 4d;
            this.FreqMax.Value = 60000d;
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "100mΩ", Value = "1" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "1Ω", Value = "2" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "10Ω", Value = "3" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "300Ω", Value = "4" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "1kΩ", Value = "5" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "3kΩ", Value = "6" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "10kΩ", Value = "7" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "30kΩ", Value = "8" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "100kΩ", Value = "9" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "1MΩ", Value = "10" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "10MΩ", Value = "11" });
            this.Ranges.Add(new DataLcrTypeRangeItem() { Name = "100MΩ", Value = "12" });

            // Cable lengths are stored as strings, so ConvertCableLength compares text rather than
            // numbers.
            this.Cabels.Add("0");
            this.Cabels.Add("1");
            this.Cabels.Add("2");
            this.Cabels.Add("4");
            this.IsCalibCancel = true;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataLcrType src)
        {
            this.FilePath = src.FilePath;
            this.Name = src.Name;
            this.SearchKey = src.SearchKey;
            // FreqMin and FreqMax copy into this object's own instances, so they are not shared
            // with src.
            this.FreqMin.Copy(src.FreqMin);
            this.FreqMax.Copy(src.FreqMax);
            // The new collection holds the same DataLcrTypeRangeItem objects as src, so changing a
            // row's Name or Value later is seen by both types.
            this.Ranges = new ObservableCollection<DataLcrTypeRangeItem>(src.Ranges);
            this.Cabels = new ObservableCollection<string>(src.Cabels);
            this.IsCalibCancel = src.IsCalibCancel;
        }
        
        /// <summary>
        /// 変換ロジック レンジ値(差動・面積) -> LCRタイプによる設定値
        /// </summary>
        /// <param name="rangeName">レンジ値</param>
        /// <param name="defaultRangeValue">初期値</param>
        /// <param name="lcrTypeInfo">変換先情報</param>
        /// <returns>変換後の値</returns>
        public string GetRangeValue(string rangeName, string defaultRangeValue = "1", DataLcrType lcrTypeInfo = null)
        {
            // 指定なしの場合は自身の情報
            if (lcrTypeInfo == null)
            {
                // Without a lcrTypeInfo argument, the lookup uses this object's own table.
                lcrTypeInfo = this;
            }

            // レンジ定義が存在しない場合は現状値を返す
            if (lcrTypeInfo.Ranges == null || lcrTypeInfo.Ranges.Count <= 0)
            {
                // A null or empty table returns the default without any search.
                return defaultRangeValue;
            }

            string value = defaultRangeValue;
            // Compares names with the string == operator, which is an exact, case-sensitive
            // ordinal match, and the query runs when Any and First enumerate it.
            var item = from ri in lcrTypeInfo.Ranges
                       where ri.Name == rangeName
                       select ri;

            if (item.Any())
            {
                // With duplicate names the first row in collection order wins. With the example
                // table, "10Ω" gives "3"; an unlisted "2Ω" leaves the default "1".
                value = item.First().Value;
            }

            return value;
        }

        /// <summary>
        /// 変換ロジック LCRタイプによる設定値 -> レンジ値(差動・面積)
        /// </summary>
        /// <param name="rangeValue">設定値</param>
        /// <param name="defaultRangeName">初期値</param>
        /// <param name="lcrTypeInfo">変換元情報</param>
        /// <returns>変換後の値</returns>
        public string GetRangeName(string rangeValue, string defaultRangeName = "", DataLcrType lcrTypeInfo = null)
        {
            // 指定なしの場合は自身の情報
            if (lcrTypeInfo == null)
            {
                // Without a lcrTypeInfo argument, the lookup uses this object's own table.
                lcrTypeInfo = this;
            }

            // レンジ定義が存在しない場合は現状値を返す
            if (lcrTypeInfo.Ranges == null || lcrTypeInfo.Ranges.Count <= 0)
            {
                // A null or empty table returns defaultRangeName without searching.
                return defaultRangeName;
            }

            string value = defaultRangeName;
            // Matches Value exactly, with no trimming or case folding; callers that need trimming
            // do it themselves, as ConvertRange does.
            var item = from ri in lcrTypeInfo.Ranges
                       where ri.Value == rangeValue
                       select ri;

            if (item.Any())
            {
                // The first matching row supplies the name; no match leaves the default, which is
                // "" unless the caller passes another.
                value = item.First().Name;
            }

            return value;
        }
        
        /// <summary>
        /// 変換ロジック レンジ値(機器依存) -> LCRタイプによる設定値
        /// </summary>
        /// <param name="srcInfo">変換元</param>
        /// <param name="rangeValue">レンジ値</param>
        /// <param name="defaultRangeValue">初期値</param>
        /// <returns>変換後の値</returns>
        public string ConvertRange(DataLcrType srcInfo, string rangeValue, string defaultRangeValue = "1")
        {
            // rangeValue must not be null because Trim is called on it. The name is looked up in
            // srcInfo's table, or in this object's table when srcInfo is null.
            string rangeName = GetRangeName(rangeValue.Trim(), "", srcInfo);
            // The "" default passed above marks "not found". A row whose Name is itself empty is
            // treated the same way and yields defaultRangeValue.
            if (string.IsNullOrEmpty(rangeName))
            {
                return defaultRangeValue;
            }

            // The name is mapped through this object's own table. For example, if srcInfo maps "4"
            // to "300Ω" and this type maps "300Ω" to "7", the result is "7"; a name missing here
            // yields defaultRangeValue.
            return GetRangeValue(rangeName, defaultRangeValue);
        }

        /// <summary>
        /// 変換ロジック ケーブル長(機器依存) -> LCRタイプによる設定値
        /// </summary>
        /// <param name="cable">ケーブル長</param>
        /// <param name="defaultCable">初期値</param>
        /// <returns>変換後の値</returns>
        public string ConvertCableLength(string cable, string defaultCable = "1")
        {
            // With no listed cables, any input maps to the default.
            if (Cabels == null || this.Cabels.Count <= 0)
            {
                return defaultCable;
            }

            // cable must not be null because Trim is called on it. With the list "0","1","2","4",
            // the input " 2 " matches as "2", while "3" returns the default "1".
            if (!Cabels.Contains(cable.Trim()))
            {
                return defaultCable;
            }

            // Returns the trimmed text, not the original, so surrounding spaces never reach the
            // caller.
            return cable.Trim();
        }
    }
}
