/*
 * Double value whose NaN means unset and skips the clamp.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 拡張double値(値・最小値・最大値・刻み・表示書式)。NaNは未設定として制限しない
    /// </summary>
    public class DataExpansionDouble : DataExpansionValue<double, DataExpansionDouble>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            Initialize(0.0, double.MinValue, double.MaxValue, 0.0, "");
        }

        /// <summary>
        /// NaNは未設定
        /// </summary>
        protected override bool IsUnset(double value)
        {
            // Needed because double.CompareTo ranks NaN below every number, so the setter would
            // otherwise replace NaN with MinValue.
            return double.IsNaN(value);
        }
    }
}
