using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV ヘッダ
    /// </summary>
    public class DataMeasCsvHeader
    {
        /// <summary>
        /// 測定日時
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 測定機器(LCRメータ)
        /// </summary>
        public DataMeasCsvDevLcr MeasDevice { get; set; } = new DataMeasCsvDevLcr();

        /// <summary>
        /// 試料
        /// </summary>
        public DataMeasCsvSample Sample { get; set; } = new DataMeasCsvSample();

        /// <summary>
        /// 測定条件
        /// </summary>
        public DataMeasCsvConditions MeasConditions { get; set; } = new DataMeasCsvConditions();
    }
}
