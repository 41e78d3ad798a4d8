namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV ヘッダ:LCRメータの情報と設定(機器から読み出した値)
    /// </summary>
    public class DataMeasCsvDevLcr
    {
        /// <summary>
        /// 機器情報
        /// </summary>
        public DataMeasCsvDevInfo2 IDs { get; set; } = new DataMeasCsvDevInfo2();

        /// <summary>
        /// 信号モード(V, CV, CC)
        /// </summary>
        public string SignalMode { get; set; } = "";

        /// <summary>
        /// 信号レベル値
        /// </summary>
        public string LevelValue { get; set; } = "";

        /// <summary>
        /// 信号レベル値の単位
        /// </summary>
        public string LevelValueUnit { get; set; } = "";

        /// <summary>
        /// レンジ名
        /// </summary>
        public string RangeName { get; set; } = "";

        /// <summary>
        /// 測定スピード
        /// </summary>
        public string Speed { get; set; } = "";

        /// <summary>
        /// ケーブル長
        /// </summary>
        public string Cabel { get; set; } = "";
    }
}
