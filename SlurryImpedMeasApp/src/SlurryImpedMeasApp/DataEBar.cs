using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// EBarデータ(点)クラス
    /// </summary>
    public class DataPointEBar
    {
        /// <summary>
        /// X
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// エラーバー：X
        /// </summary>
        public double ErrorX { get; set; }

        /// <summary>
        /// エラーバー：Y
        /// </summary>
        public double ErrorY { get; set; }
    }

    /// <summary>
    /// EBarデータ(系列)クラス
    /// </summary>
    public class DataSeriesEBar : DataScatterSeries
    {
        /// <summary>
        /// データ(点)
        /// </summary>
        public List<DataPointEBar> Points { get; set; } = new List<DataPointEBar>();
    }

    /// <summary>
    /// EBarデータクラス
    /// </summary>
    public class DataEBar
    {
        /// <summary>
        /// 系列
        /// </summary>
        public List<DataSeriesEBar> Series { get; set; } = new List<DataSeriesEBar>();
    }
}
