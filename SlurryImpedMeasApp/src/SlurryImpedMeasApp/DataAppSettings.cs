/*
 * Holds the application settings, currently the measurement CSV format, as a small tree of
 * DataCommon objects whose Initialize and Copy pass down to the nested DataAppSettingsCsv. Because
 * Copy fills the existing Csv object rather than replacing it, views bound to Csv keep seeing the
 * current values.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [アプリケーション設定画面] 設定データ
    /// </summary>
    public class DataAppSettings : DataCommon<DataAppSettings>
    {
        /// <summary>
        /// 測定結果CSVの設定
        /// </summary>
        public DataAppSettingsCsv Csv { get; set; } = new DataAppSettingsCsv();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Csv already ran its own Initialize in its constructor; calling it again here lets a
            // reset of the parent restore the CSV defaults as well.
            Csv.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataAppSettings src)
        {
            Csv.Copy(src.Csv);
        }
    }

    /// <summary>
    /// 測定結果CSVの設定 (区切り文字、小数点、ヘッダ有無)
    /// </summary>
    public class DataAppSettingsCsv : DataCommon<DataAppSettingsCsv>
    {
        public E_CSV_DELIMITERS Delimiters
        {
            get { return m_delimiters; }
            set { SetProperty(ref m_delimiters, value); }
        }
        private E_CSV_DELIMITERS m_delimiters;

        public E_CSV_DECIMAL_SEPARATOR DecimalSeparator
        {
            get { return m_decimalSeparator; }
            set { SetProperty(ref m_decimalSeparator, value); }
        }
        private E_CSV_DECIMAL_SEPARATOR m_decimalSeparator;

        public E_WITH_MEAS_CSV_HEADER WithHeader
        {
            get { return m_withHeader; }
            set { SetProperty(ref m_withHeader, value); }
        }
        private E_WITH_MEAS_CSV_HEADER m_withHeader;

        /// <summary>
        /// 初期化 (カンマ区切り、小数点はピリオド、ヘッダあり)
        /// </summary>
        public override void Initialize()
        {
            Delimiters = E_CSV_DELIMITERS.COMMA;
            DecimalSeparator = E_CSV_DECIMAL_SEPARATOR.PERIOD;
            WithHeader = E_WITH_MEAS_CSV_HEADER.WITH_HEADER;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataAppSettingsCsv src)
        {
            // The three enums are value types, so after the copy the target shares nothing with
            // src.
            Delimiters = src.Delimiters;
            DecimalSeparator = src.DecimalSeparator;
            WithHeader = src.WithHeader;
        }
    }
}
