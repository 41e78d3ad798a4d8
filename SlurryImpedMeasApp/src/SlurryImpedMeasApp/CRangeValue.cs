namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 範囲(最小値・最大値)
    /// </summary>
    /// <typeparam name="T">値の型</typeparam>
    public class CRangeValue<T>
    {
        /// <summary>
        /// 最小値
        /// </summary>
        public T Min { get; set; }

        /// <summary>
        /// 最大値
        /// </summary>
        public T Max { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public CRangeValue(T min, T max)
        {
            Min = min;
            Max = max;
        }
    }
}
