/*
 * Holds the LCR meter conditions used for a measurement: automatic ranging, the range value, the
 * speed and the cable length. Initialize gives them their defaults. Copy takes all four values
 * from another instance, so `src` must not be null.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定に使う条件:LCRメータ(DataMeasSetupLcrSettings の値)
    /// </summary>
    public class DataMeasRefSetupLcrSettings : DataCommon<DataMeasRefSetupLcrSettings>
    {
        /// <summary>
        /// レンジ自動
        /// </summary>
        public E_ON_OFF RangeAuto { get; set; }

        /// <summary>
        /// レンジ値(:RANG に送る値)
        /// </summary>
        public string RangeValue { get; set; } = "";

        /// <summary>
        /// 測定スピード
        /// </summary>
        public E_LCR_SPEED Speed { get; set; }

        /// <summary>
        /// ケーブル長[m]
        /// </summary>
        public string CableLength { get; set; } = "";

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Automatic ranging starts ON at medium speed. The range and cable defaults are shared
            // with DataMeasSetupLcrSettings, so both classes start out alike.
            this.RangeAuto = E_ON_OFF.ON;
            this.RangeValue = DataMeasSetupLcrSettings.DEFAULT_RANGE_VALUE;
            this.Speed = E_LCR_SPEED.MEDIUM;
            this.CableLength = DataMeasSetupLcrSettings.DEFAULT_CABLE_LENGTH;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasRefSetupLcrSettings src)
        {
            // Copies field by field in the same order as Initialize. The strings are assigned
            // directly.
            this.RangeAuto = src.RangeAuto;
            this.RangeValue = src.RangeValue;
            this.Speed = src.Speed;
            this.CableLength = src.CableLength;
        }
    }
}
