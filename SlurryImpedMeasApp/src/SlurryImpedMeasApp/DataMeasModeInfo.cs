/*
 * Holds the selected measurement mode, defaulting to AC_SWEEP, with changes going through
 * SetProperty.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定モード情報
    /// </summary>
    public class DataMeasModeInfo : DataCommon<DataMeasModeInfo>
    {
        // [Notify] MeasMode

        /// <summary>
        /// 測定モード
        /// </summary>
        public E_MEAS_MODE MeasMode
        {
            get
            {
                return m_measMode;
            }
            set
            {
                SetProperty(ref m_measMode, value);
            }
        }
        /// <summary>
        /// The field default equals what Initialize sets, so a new object and an initialized one
        /// both start in AC_SWEEP.
        /// </summary>
        private E_MEAS_MODE m_measMode = E_MEAS_MODE.AC_SWEEP;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.MeasMode = E_MEAS_MODE.AC_SWEEP;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasModeInfo src)
        {
            // The mode is the only value this object holds, so it is all that Copy carries over.
            this.MeasMode = src.MeasMode;
        }
    }
}
