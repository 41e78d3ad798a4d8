namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定CSV ヘッダ:試料
    /// </summary>
    public class DataMeasCsvSample
    {
        /// <summary>
        /// コメント
        /// </summary>
        public string Comment { get; set; } = "";
    }
}
