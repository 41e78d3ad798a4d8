/*
 * Int value whose default range is all of int, so the clamp never changes a value.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 拡張int値(値・最小値・最大値・刻み・表示書式)
    /// </summary>
    public class DataExpansionInt : DataExpansionValue<int, DataExpansionInt>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            Initialize(0, int.MinValue, int.MaxValue, 0, "");
        }
    }
}
