/*
 * Records when one calibration was last run. DateTime.MinValue stands for never run; both the
 * field initializer and Initialize use it, so a new item and a reset item both read as not yet
 * calibrated.
 */
using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// キャリブレーション1種類の実施履歴
    /// </summary>
    public class DataCalibItem : DataCommon<DataCalibItem>
    {
        // [Notify] ExecDateTime

        /// <summary>
        /// 実施日時(未実施は DateTime.MinValue)
        /// </summary>
        public DateTime ExecDateTime
        {
            get
            {
                return m_execDateTime;
            }
            set
            {
                SetProperty(ref m_execDateTime, value);
            }
        }
        private DateTime m_execDateTime = DateTime.MinValue;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.ExecDateTime = DateTime.MinValue;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataCalibItem src)
        {
            // Copying through the property raises the change notification for ExecDateTime.
            this.ExecDateTime = src.ExecDateTime;
        }
    }
}
