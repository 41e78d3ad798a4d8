using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 2Dデータ(点)クラス
    /// </summary>
    public class DataPoint2D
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
        /// 付与情報
        /// </summary>
        public string Information { get; set; }
    }

    /// <summary>
    /// 2Dデータ(系列)クラス
    /// </summary>
    public class DataSeries2D : DataScatterSeries
    {
        /// <summary>
        /// データ(点)
        /// </summary>
        public List<DataPoint2D> Points { get; set; } = new List<DataPoint2D>();
    }

    /// <summary>
    /// 2Dデータクラス
    /// </summary>
    public class Data2D
    {
        /// <summary>
        /// 系列
        /// </summary>
        public List<DataSeries2D> Series { get; set; } = new List<DataSeries2D>();
    }
}
