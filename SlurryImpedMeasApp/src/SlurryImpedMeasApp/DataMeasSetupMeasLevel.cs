/*
 * Holds the measurement-level settings edited on screen: auto or manual level, a signal mode for
 * each, two voltages and a current. The voltages and current are ranged objects. Initialize takes
 * their bounds from CGDefine.RangeLevelSignalTbl: the V-mode range for both voltages and the
 * CC-mode range for the current, with the step and display format constants here. Copy copies into
 * the existing objects rather than replacing them.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定:測定レベル
    /// </summary>
    public class DataMeasSetupMeasLevel : DataCommon<DataMeasSetupMeasLevel>
    {
        /// <summary>電圧 既定値[V]</summary>
        public const double DEFAULT_VOLTAGE = 1.0;
        /// <summary>電流 既定値[A]</summary>
        public const double DEFAULT_CURRENT_A = 1.0E-3;
        /// <summary>電圧・電流の刻み・表示書式</summary>
        public const double VOLTAGE_STEP = 0.001;
        /// <summary>
        /// Three decimals match the 0.001 V step, so the default 1.0 V shows as "1.000".
        /// </summary>
        public const string VOLTAGE_FORMAT = "0.000";
        /// <summary>
        /// A step of 1.0E-5 A is 0.01 mA; with the exponent format the default 1.0E-3 A shows as
        /// "1.000E-03".
        /// </summary>
        public const double CURRENT_STEP = 1.0E-5;
        public const string CURRENT_FORMAT = "0.000E+00";

        // [Notify] MeasLevel

        /// <summary>
        /// 測定レベル(自動/手動)
        /// </summary>
        public E_MEAS_LEVEL MeasLevel
        {
            get
            {
                return m_measLevel;
            }
            set
            {
                SetProperty(ref m_measLevel, value);
            }
        }
        /// <summary>
        /// The defaults here equal those in Initialize, so a new instance starts in manual level
        /// with voltage mode.
        /// </summary>
        private E_MEAS_LEVEL m_measLevel = E_MEAS_LEVEL.MANUAL;

        // [Notify] AutoSignalMode

        /// <summary>
        /// 自動時の信号モード
        /// </summary>
        public E_LCR_SIGNAL_MODE AutoSignalMode
        {
            get
            {
                return m_autoSignalMode;
            }
            set
            {
                SetProperty(ref m_autoSignalMode, value);
            }
        }
        private E_LCR_SIGNAL_MODE m_autoSignalMode = E_LCR_SIGNAL_MODE.V;

        // [Notify] ManualSignalMode

        /// <summary>
        /// 手動時の信号モード
        /// </summary>
        public E_LCR_SIGNAL_MODE ManualSignalMode
        {
            get
            {
                return m_manualSignalMode;
            }
            set
            {
                SetProperty(ref m_manualSignalMode, value);
            }
        }
        private E_LCR_SIGNAL_MODE m_manualSignalMode = E_LCR_SIGNAL_MODE.V;

        /// [Notify] DataExpansionDouble メンバはNotify対象外

        /// <summary>
        /// 自動時の電圧[V]
        /// </summary>
        public DataExpansionDouble AutoVoltage { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 手動時の電圧[V](V, CV)
        /// </summary>
        public DataExpansionDouble ManualVoltage { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 手動時の電流[A](CC)
        /// </summary>
        public DataExpansionDouble ManualCurrentA { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // The ranges come from the signal-mode table in CGDefine.
            CRangeValue<double> rangeV = CGDefine.RangeLevelSignalTbl[E_LCR_SIGNAL_MODE.V];
            // Both ranges are looked up once and reused; the V-mode range serves both the auto and
            // the manual voltage.
            CRangeValue<double> rangeCC = CGDefine.RangeLevelSignalTbl[E_LCR_SIGNAL_MODE.CC];

            this.MeasLevel = E_MEAS_LEVEL.MANUAL;
            this.AutoSignalMode = E_LCR_SIGNAL_MODE.V;
            this.ManualSignalMode = E_LCR_SIGNAL_MODE.V;
            this.AutoVoltage.Initialize(DEFAULT_VOLTAGE, rangeV.Min, rangeV.Max, VOLTAGE_STEP, VOLTAGE_FORMAT);
            this.ManualVoltage.Initialize(DEFAULT_VOLTAGE, rangeV.Min, rangeV.Max, VOLTAGE_STEP, VOLTAGE_FORMAT);
            // Each ranged value gets default, lower bound, upper bound, step and format in that
            // order, e.g. the current starts at 1.0E-3 A within the CC-mode bounds.
            this.ManualCurrentA.Initialize(DEFAULT_CURRENT_A, rangeCC.Min, rangeCC.Max, CURRENT_STEP, CURRENT_FORMAT);
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasSetupMeasLevel src)
        {
            this.MeasLevel = src.MeasLevel;
            this.AutoSignalMode = src.AutoSignalMode;
            this.ManualSignalMode = src.ManualSignalMode;
            // Copying into the existing objects keeps any reference to this instance's
            // AutoVoltage, ManualVoltage and ManualCurrentA valid after the copy.
            this.AutoVoltage.Copy(src.AutoVoltage);
            this.ManualVoltage.Copy(src.ManualVoltage);
            this.ManualCurrentA.Copy(src.ManualCurrentA);
        }
    }
}
