/*
 * Holds the sweep conditions edited on screen: start and stop frequency, point count, interval and
 * repetition count. Each is a DataExpansion value, initialised with a default, lower and upper
 * bounds, a step and a display format. Initialize takes the frequency defaults from App.AppIni and
 * the other values from the constants below. Copy hands each value to the matching member's own
 * Copy.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定:スイープ
    /// </summary>
    public class DataMeasSetupSweepSettings : DataCommon<DataMeasSetupSweepSettings>
    {
        /// <summary>周波数の刻み</summary>
        public const double FREQ_STEP = 0.1;
        /// <summary>周波数の表示書式</summary>
        public const string FREQ_FORMAT = "0.0000E+00";
        /// <summary>測定点数 既定値・範囲(対数補間は2点以上)</summary>
        public const int DEFAULT_NUM = 51;
        /// <summary>
        /// Points range from 2 to 1000, and the default of 51 lies inside that range.
        /// </summary>
        public const int NUM_MIN = 2;
        public const int NUM_MAX = 1000;
        /// <summary>測定間隔[s] 既定値・範囲</summary>
        public const int DEFAULT_MEAS_INTERVAL = 0;
        /// <summary>
        /// The interval runs from 0 to 3600 s, so at most one hour.
        /// </summary>
        public const int MEAS_INTERVAL_MIN = 0;
        public const int MEAS_INTERVAL_MAX = 3600;
        /// <summary>繰り返し回数 既定値・範囲</summary>
        public const int DEFAULT_REAPETION_COUNT = 1;
        /// <summary>
        /// Repetitions range from 1 to 9999.
        /// </summary>
        public const int REAPETION_COUNT_MIN = 1;
        public const int REAPETION_COUNT_MAX = 9999;

        /// [Notify] DataExpansion* メンバはNotify対象外

        /// <summary>
        /// 開始周波数[Hz]
        /// </summary>
        public DataExpansionDouble StartFrequency { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 終了周波数[Hz]
        /// </summary>
        public DataExpansionDouble StopFrequency { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 測定点数
        /// </summary>
        public DataExpansionInt Num { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 測定間隔[s]
        /// </summary>
        public DataExpansionInt MeasInterval { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 繰り返し回数
        /// </summary>
        public DataExpansionInt ReapetionCount { get; set; } = new DataExpansionInt();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // The default range is the span of the default Lcr type (DataLcrType.Initialize);
            // CLcrTypeConverter narrows it to the connected type.
            double freqMin = App.AppIni.MeasSettingDefault_Sweep_StartFrequency;
            // Both frequencies get the same span, from freqMin to freqMax. Start defaults to the
            // low end and stop to the high end. For example, ini values 1 and 1000000 give start 1
            // and stop 1000000, each bounded to that range.
            double freqMax = App.AppIni.MeasSettingDefault_Sweep_StopFrequency;
            this.StartFrequency.Initialize(freqMin, freqMin, freqMax, FREQ_STEP, FREQ_FORMAT);
            this.StopFrequency.Initialize(freqMax, freqMin, freqMax, FREQ_STEP, FREQ_FORMAT);
            // The integer settings step by 1 and use the format "0", with no decimals.
            this.Num.Initialize(DEFAULT_NUM, NUM_MIN, NUM_MAX, 1, "0");
            this.MeasInterval.Initialize(DEFAULT_MEAS_INTERVAL, MEAS_INTERVAL_MIN, MEAS_INTERVAL_MAX, 1, "0");
            this.ReapetionCount.Initialize(DEFAULT_REAPETION_COUNT, REAPETION_COUNT_MIN, REAPETION_COUNT_MAX, 1, "0");
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasSetupSweepSettings src)
        {
            // Each member copies into its existing object, so the instance never takes over
            // `src`'s DataExpansion objects. The order matches Initialize.
            this.StartFrequency.Copy(src.StartFrequency);
            this.StopFrequency.Copy(src.StopFrequency);
            this.Num.Copy(src.Num);
            this.MeasInterval.Copy(src.MeasInterval);
            this.ReapetionCount.Copy(src.ReapetionCount);
        }
    }
}
