/*
 * Holds the sweep values a measurement actually uses, as plain numbers. Initialize takes the start
 * and stop frequencies from the application INI defaults at run time, and the point count,
 * interval and repetition count from DataMeasSetupSweepSettings constants. Copy takes all five
 * values from another instance.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定に使う条件:スイープ(DataMeasSetupSweepSettings の値)
    /// </summary>
    public class DataMeasRefSetupSweepSettings : DataCommon<DataMeasRefSetupSweepSettings>
    {
        /// <summary>
        /// 開始周波数[Hz]
        /// </summary>
        public double StartFrequency { get; set; }

        /// <summary>
        /// 終了周波数[Hz]
        /// </summary>
        public double StopFrequency { get; set; }

        /// <summary>
        /// 測定点数
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 測定間隔[s]
        /// </summary>
        public int MeasInterval { get; set; }

        /// <summary>
        /// 繰り返し回数
        /// </summary>
        public int ReapetionCount { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // The frequency defaults come from App.AppIni when Initialize runs, not from
            // constants, so they follow whatever that object holds at that moment.
            this.StartFrequency = App.AppIni.MeasSettingDefault_Sweep_StartFrequency;
            this.StopFrequency = App.AppIni.MeasSettingDefault_Sweep_StopFrequency;
            this.Num = DataMeasSetupSweepSettings.DEFAULT_NUM;
            this.MeasInterval = DataMeasSetupSweepSettings.DEFAULT_MEAS_INTERVAL;
            this.ReapetionCount = DataMeasSetupSweepSettings.DEFAULT_REAPETION_COUNT;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasRefSetupSweepSettings src)
        {
            // Plain value copies: changing either instance afterwards leaves the other as it was.
            this.StartFrequency = src.StartFrequency;
            this.StopFrequency = src.StopFrequency;
            this.Num = src.Num;
            this.MeasInterval = src.MeasInterval;
            this.ReapetionCount = src.ReapetionCount;
        }
    }
}
