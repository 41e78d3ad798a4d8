namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV 測定記録:LCRメータの測定値
    /// </summary>
    public class DataMeasCsvDataLcr
    {
        /// <summary>
        /// 周波数[Hz]
        /// </summary>
        public DataMeasCsvValue Freq { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// 測定ステータス(E_MEAS_VAL_ERR_LCR)
        /// </summary>
        public int AcStatus { get; set; }

        /// <summary>
        /// Rs
        /// </summary>
        public DataMeasCsvValue Rs { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// X
        /// </summary>
        public DataMeasCsvValue X { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// Z
        /// </summary>
        public DataMeasCsvValue Z { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// 位相
        /// </summary>
        public DataMeasCsvValue PH { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// 電圧モニタ
        /// </summary>
        public DataMeasCsvValue Vmoni { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// 電流モニタ
        /// </summary>
        public DataMeasCsvValue Imoni { get; set; } = new DataMeasCsvValue();

        /// <summary>
        /// CVリミッタエラー(DataLcrMoni.E_CVLIMITER_ERR)
        /// </summary>
        public int CVLimiterError { get; set; }
    }
}
