using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV(ヘッダと測定記録)
    /// </summary>
    public class DataMeasCsv
    {
        /// <summary>
        /// ヘッダ
        /// </summary>
        public DataMeasCsvHeader Header { get; set; } = new DataMeasCsvHeader();

        /// <summary>
        /// 測定記録
        /// </summary>
        public List<DataMeasCsvData> Records { get; set; } = new List<DataMeasCsvData>();
    }
}
