/*
 * Holds the measurement-level values a measurement actually uses, as plain numbers rather than the
 * ranged editing objects of DataMeasSetupMeasLevel. Initialize sets the same defaults that
 * DataMeasSetupMeasLevel starts with, taken from its constants. Copy moves all six values from
 * another instance, so both a fresh instance and a copied one are complete.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定に使う条件:測定レベル(DataMeasSetupMeasLevel の値)
    /// </summary>
    public class DataMeasRefSetupMeasLevel : DataCommon<DataMeasRefSetupMeasLevel>
    {
        /// <summary>
        /// 測定レベル(自動/手動)
        /// </summary>
        public E_MEAS_LEVEL MeasLevel { get; set; }

        /// <summary>
        /// 自動時の信号モード
        /// </summary>
        public E_LCR_SIGNAL_MODE AutoSignalMode { get; set; }

        /// <summary>
        /// 手動時の信号モード
        /// </summary>
        public E_LCR_SIGNAL_MODE ManualSignalMode { get; set; }

        /// <summary>
        /// 自動時の電圧[V]
        /// </summary>
        public double AutoVoltage { get; set; }

        /// <summary>
        /// 手動時の電圧[V]
        /// </summary>
        public double ManualVoltage { get; set; }

        /// <summary>
        /// 手動時の電流[A]
        /// </summary>
        public double ManualCurrentA { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataMeasRefSetupMeasLevel()
            : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataMeasRefSetupMeasLevel(DataMeasRefSetupMeasLevel src)
            : base()
        {
            // Copy assigns all six properties, so the new object ends up with src's values
            // whatever the base constructor set; a null src throws here.
            this.Copy(src);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Starts in manual level with voltage mode for both auto and manual, e.g. 1.0 V and
            // 1.0E-3 A from the DataMeasSetupMeasLevel defaults.
            this.MeasLevel = E_MEAS_LEVEL.MANUAL;
            this.AutoSignalMode = E_LCR_SIGNAL_MODE.V;
            this.ManualSignalMode = E_LCR_SIGNAL_MODE.V;
            this.AutoVoltage = DataMeasSetupMeasLevel.DEFAULT_VOLTAGE;
            this.ManualVoltage = DataMeasSetupMeasLevel.DEFAULT_VOLTAGE;
            this.ManualCurrentA = DataMeasSetupMeasLevel.DEFAULT_CURRENT_A;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasRefSetupMeasLevel src)
        {
            // Every property is a value type, so the copy shares nothing with src.
            this.MeasLevel = src.MeasLevel;
            this.AutoSignalMode = src.AutoSignalMode;
            this.ManualSignalMode = src.ManualSignalMode;
            this.AutoVoltage = src.AutoVoltage;
            this.ManualVoltage = src.ManualVoltage;
            this.ManualCurrentA = src.ManualCurrentA;
        }
    }
}
