/*
 * Holds the measurement conditions as plain numbers and enums in three parts (sweep, level and LCR
 * meter) for setting up the device and measuring. The Copy overload taking DataMeasSetup turns the
 * editable settings into these values. The other Copy and the copy constructor duplicate another
 * instance part by part. Compare tells whether two instances hold the same values.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定に使う条件(DataMeasSetup の値を数値・列挙で持つ。機器への設定と測定に使う)
    /// </summary>
    public class DataMeasRefSetup : DataCommon<DataMeasRefSetup>
    {
        /// <summary>
        /// スイープ
        /// </summary>
        public DataMeasRefSetupSweepSettings SweepSettings { get; set; } = new DataMeasRefSetupSweepSettings();

        /// <summary>
        /// 測定レベル
        /// </summary>
        public DataMeasRefSetupMeasLevel MeasLevel { get; set; } = new DataMeasRefSetupMeasLevel();

        /// <summary>
        /// LCRメータ設定
        /// </summary>
        public DataMeasRefSetupLcrSettings LcrSettings { get; set; } = new DataMeasRefSetupLcrSettings();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataMeasRefSetup()
            : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataMeasRefSetup(DataMeasRefSetup src)
            : base()
        {
            // The three parts already exist from their initializers, so Copy fills fresh objects
            // rather than sharing src's. A null src throws.
            this.Copy(src);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.SweepSettings.Initialize();
            this.MeasLevel.Initialize();
            this.LcrSettings.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasRefSetup src)
        {
            // Each part copies into itself, so the part objects keep their identity and only their
            // values change.
            this.SweepSettings.Copy(src.SweepSettings);
            this.MeasLevel.Copy(src.MeasLevel);
            this.LcrSettings.Copy(src.LcrSettings);
        }

        /// <summary>
        /// 測定条件設定の値を取り込む
        /// </summary>
        /// <param name="src">測定条件設定</param>
        public void Copy(DataMeasSetup src)
        {
            // Only the Value of each sweep setting is taken, so anything else those setting
            // objects hold is not carried over.
            this.SweepSettings.StartFrequency = src.SweepSettings.StartFrequency.Value;
            this.SweepSettings.StopFrequency = src.SweepSettings.StopFrequency.Value;
            this.SweepSettings.Num = src.SweepSettings.Num.Value;
            this.SweepSettings.MeasInterval = src.SweepSettings.MeasInterval.Value;
            this.SweepSettings.ReapetionCount = src.SweepSettings.ReapetionCount.Value;

            // The three mode values are copied as they are, while the voltage and current values
            // are read through Value.
            this.MeasLevel.MeasLevel = src.MeasLevel.MeasLevel;
            this.MeasLevel.AutoSignalMode = src.MeasLevel.AutoSignalMode;
            this.MeasLevel.ManualSignalMode = src.MeasLevel.ManualSignalMode;
            this.MeasLevel.AutoVoltage = src.MeasLevel.AutoVoltage.Value;
            this.MeasLevel.ManualVoltage = src.MeasLevel.ManualVoltage.Value;
            this.MeasLevel.ManualCurrentA = src.MeasLevel.ManualCurrentA.Value;

            // The Enable/Disable choice becomes ON/OFF: Enable gives ON, and Disable or any other
            // value gives OFF.
            this.LcrSettings.RangeAuto = (src.LcrSettings.RangeAuto == E_ENABLE_DISABLE.Enable) ? E_ON_OFF.ON : E_ON_OFF.OFF;
            this.LcrSettings.RangeValue = src.LcrSettings.RangeValue;
            this.LcrSettings.Speed = src.LcrSettings.Speed;
            this.LcrSettings.CableLength = src.LcrSettings.CableLength;
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="target">比較対象</param>
        /// <returns>true:すべて同じ値</returns>
        public bool Compare(DataMeasRefSetup target)
        {
            // A null target counts as different, so it never compares equal.
            if (target == null)
            {
                return false;
            }

            var sweep = target.SweepSettings;
            var level = target.MeasLevel;
            var lcr = target.LcrSettings;
            // All fifteen fields are compared with == and no tolerance. A field added to one of
            // the parts is not compared until it is listed here, so Compare and the Copy methods
            // must change together.
            return this.SweepSettings.StartFrequency == sweep.StartFrequency
                && this.SweepSettings.StopFrequency == sweep.StopFrequency
                && this.SweepSettings.Num == sweep.Num
                && this.SweepSettings.MeasInterval == sweep.MeasInterval
                && this.SweepSettings.ReapetionCount == sweep.ReapetionCount
                && this.MeasLevel.MeasLevel == level.MeasLevel
                && this.MeasLevel.AutoSignalMode == level.AutoSignalMode
                && this.MeasLevel.ManualSignalMode == level.ManualSignalMode
                && this.MeasLevel.AutoVoltage == level.AutoVoltage
                && this.MeasLevel.ManualVoltage == level.ManualVoltage
                && this.MeasLevel.ManualCurrentA == level.ManualCurrentA
                && this.LcrSettings.RangeAuto == lcr.RangeAuto
                && this.LcrSettings.RangeValue == lcr.RangeValue
                && this.LcrSettings.Speed == lcr.Speed
                && this.LcrSettings.CableLength == lcr.CableLength;
        }
    }
}
