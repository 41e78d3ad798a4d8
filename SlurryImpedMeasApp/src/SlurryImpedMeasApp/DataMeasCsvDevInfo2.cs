namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV ヘッダ:機器情報
    /// </summary>
    public class DataMeasCsvDevInfo2
    {
        /// <summary>
        /// 型名
        /// </summary>
        public string Model { get; set; } = "";

        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNo { get; set; } = "";

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version { get; set; } = "";
    }
}
