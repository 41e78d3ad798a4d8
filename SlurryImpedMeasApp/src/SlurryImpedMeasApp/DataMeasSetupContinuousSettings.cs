/*
 * Holds the fixed-frequency (continuous) settings as ranged values for editing: a frequency and a
 * measurement count. Initialize bounds the frequency by the sweep's default start and stop
 * frequencies, and the count by the constants here. Copy copies into the existing objects rather
 * than replacing them.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定:連続(固定周波数)
    /// </summary>
    public class DataMeasSetupContinuousSettings : DataCommon<DataMeasSetupContinuousSettings>
    {
        /// <summary>測定回数 既定値・範囲</summary>
        public const int DEFAULT_MEAS_COUNT = 1;
        public const int MEAS_COUNT_MIN = 1;
        public const int MEAS_COUNT_MAX = 9999;

        /// [Notify] DataExpansion* メンバはNotify対象外

        /// <summary>
        /// 周波数[Hz]
        /// </summary>
        public DataExpansionDouble Frequency { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 測定回数
        /// </summary>
        public DataExpansionInt MeasCount { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // The frequency is passed as value, lower bound, upper bound, step and format, the
            // same order MeasCount uses below, so it starts at the lower bound, the sweep's
            // default start frequency.
            double freqMin = App.AppIni.MeasSettingDefault_Sweep_StartFrequency;
            double freqMax = App.AppIni.MeasSettingDefault_Sweep_StopFrequency;
            this.Frequency.Initialize(freqMin, freqMin, freqMax, DataMeasSetupSweepSettings.FREQ_STEP, DataMeasSetupSweepSettings.FREQ_FORMAT);
            this.MeasCount.Initialize(DEFAULT_MEAS_COUNT, MEAS_COUNT_MIN, MEAS_COUNT_MAX, 1, "0");
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasSetupContinuousSettings src)
        {
            this.Frequency.Copy(src.Frequency);
            this.MeasCount.Copy(src.MeasCount);
        }
    }
}
