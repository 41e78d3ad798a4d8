/*
 * Holds the LCR meter range, speed and cable length chosen for a measurement. Every property
 * stores through SetProperty in the DataCommon base. The backing fields start with the same values
 * Initialize sets, so an instance is usable before Initialize is called. Copy also goes through
 * the properties, one by one.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定:LCRメータ(レンジ・スピード・ケーブル長)
    /// </summary>
    public class DataMeasSetupLcrSettings : DataCommon<DataMeasSetupLcrSettings>
    {
        /// <summary>レンジ値・ケーブル長 既定値(DataLcrType の変換の既定値と同じ)</summary>
        public const string DEFAULT_RANGE_VALUE = "1";
        public const string DEFAULT_CABLE_LENGTH = "1";

        // [Notify] RangeAuto

        /// <summary>
        /// レンジ自動
        /// </summary>
        public E_ENABLE_DISABLE RangeAuto
        {
            get
            {
                return m_rangeAuto;
            }
            set
            {
                // SetProperty receives the field by reference and assigns it inside the base
                // class; the other properties here follow the same pattern.
                SetProperty(ref m_rangeAuto, value);
            }
        }
        /// <summary>
        /// Starts enabled, matching Initialize, so a new instance is set to the automatic range
        /// until one is chosen.
        /// </summary>
        private E_ENABLE_DISABLE m_rangeAuto = E_ENABLE_DISABLE.Enable;

        // [Notify] RangeName

        /// <summary>
        /// レンジ名(DataLcrType.Ranges の Name)
        /// </summary>
        public string RangeName
        {
            get
            {
                return m_rangeName;
            }
            set
            {
                SetProperty(ref m_rangeName, value);
            }
        }
        /// <summary>
        /// An empty name with RangeValue "1": no named range is chosen by default, while RangeValue
        /// still holds a value.
        /// </summary>
        private string m_rangeName = "";

        // [Notify] RangeValue

        /// <summary>
        /// レンジ値(DataLcrType.Ranges の Value、:RANG に送る値)
        /// </summary>
        public string RangeValue
        {
            get
            {
                return m_rangeValue;
            }
            set
            {
                SetProperty(ref m_rangeValue, value);
            }
        }
        private string m_rangeValue = DEFAULT_RANGE_VALUE;

        // [Notify] Speed

        /// <summary>
        /// 測定スピード
        /// </summary>
        public E_LCR_SPEED Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                SetProperty(ref m_speed, value);
            }
        }
        private E_LCR_SPEED m_speed = E_LCR_SPEED.MEDIUM;

        // [Notify] CableLength

        /// <summary>
        /// ケーブル長[m](DataLcrType.Cabels の値)
        /// </summary>
        public string CableLength
        {
            get
            {
                return m_cableLength;
            }
            set
            {
                SetProperty(ref m_cableLength, value);
            }
        }
        private string m_cableLength = DEFAULT_CABLE_LENGTH;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Resets to the same values as the field initializers, so a reset instance and a newly
            // created one hold equal fields.
            this.RangeAuto = E_ENABLE_DISABLE.Enable;
            this.RangeName = "";
            this.RangeValue = DEFAULT_RANGE_VALUE;
            this.Speed = E_LCR_SPEED.MEDIUM;
            this.CableLength = DEFAULT_CABLE_LENGTH;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasSetupLcrSettings src)
        {
            // RangeName and RangeValue are both taken from the same src, so the name stays paired
            // with that range's value.
            this.RangeAuto = src.RangeAuto;
            this.RangeName = src.RangeName;
            this.RangeValue = src.RangeValue;
            this.Speed = src.Speed;
            this.CableLength = src.CableLength;
        }
    }
}
