namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV 測定値(数値と、機器が返した文字列)
    /// </summary>
    public class DataMeasCsvValue
    {
        /// <summary>
        /// 数値
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// 機器が返した文字列(CSVにはこちらを書く)
        /// </summary>
        public string Raw { get; private set; } = "";

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit { get; private set; } = "";

        /// <summary>
        /// 値の設定
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="raw">文字列</param>
        /// <param name="unit">単位</param>
        public void Set(double value, string raw, string unit = "")
        {
            Value = value;
            Raw = raw;
            Unit = unit;
        }
    }
}
