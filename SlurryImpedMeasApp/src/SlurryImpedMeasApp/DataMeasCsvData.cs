using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV 測定記録1行
    /// </summary>
    public class DataMeasCsvData
    {
        /// <summary>
        /// 記録番号(1から)
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 測定日時
        /// </summary>
        public DateTime MeasTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// LCRメータの測定値
        /// </summary>
        public DataMeasCsvDataLcr Data { get; set; } = new DataMeasCsvDataLcr();
    }
}
