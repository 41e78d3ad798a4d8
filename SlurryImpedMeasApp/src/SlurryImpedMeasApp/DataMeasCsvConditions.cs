namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV ヘッダ:測定条件
    /// </summary>
    public class DataMeasCsvConditions
    {
        /// <summary>
        /// 開始周波数[Hz]
        /// </summary>
        public double StartFrequency { get; set; }

        /// <summary>
        /// 終了周波数[Hz]
        /// </summary>
        public double StopFrequency { get; set; }

        /// <summary>
        /// 測定点数
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 測定間隔[s]
        /// </summary>
        public int MeasInterval { get; set; }
    }
}
