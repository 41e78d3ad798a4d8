using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 拡張int値(値・最小値・最大値・刻み・表示書式)
    /// </summary>
    public class DataExpansionInt : DataCommon<DataExpansionInt>
    {
        // The limits are declared before Value, so the XML reader sets them first and a loaded
        // Value is limited by its own saved range.

        // [Notify] MinValue

        /// <summary>
        /// 最小値
        /// </summary>
        public int MinValue
        {
            get
            {
                return m_minValue;
            }
            set
            {
                SetProperty(ref m_minValue, value);
            }
        }
        private int m_minValue = int.MinValue;

        // [Notify] MaxValue

        /// <summary>
        /// 最大値
        /// </summary>
        public int MaxValue
        {
            get
            {
                return m_maxValue;
            }
            set
            {
                SetProperty(ref m_maxValue, value);
            }
        }
        private int m_maxValue = int.MaxValue;

        // [Notify] Step

        /// <summary>
        /// 刻み
        /// </summary>
        public int Step
        {
            get
            {
                return m_step;
            }
            set
            {
                SetProperty(ref m_step, value);
            }
        }
        private int m_step;

        // [Notify] Format

        /// <summary>
        /// 表示書式
        /// </summary>
        public string Format
        {
            get
            {
                return m_format;
            }
            set
            {
                SetProperty(ref m_format, value);
            }
        }
        private string m_format = "";

        // [Notify] IsLimit

        /// <summary>
        /// 値を最小値～最大値に制限するか
        /// </summary>
        public bool IsLimit
        {
            get
            {
                return m_isLimit;
            }
            set
            {
                SetProperty(ref m_isLimit, value);
            }
        }
        private bool m_isLimit = true;

        // [Notify] Value

        /// <summary>
        /// 値
        /// </summary>
        public int Value
        {
            get
            {
                return m_value;
            }
            set
            {
                if (IsLimit)
                {
                    value = Math.Min(Math.Max(value, MinValue), MaxValue);
                }
                SetProperty(ref m_value, value);
            }
        }
        private int m_value;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            Initialize(0, int.MinValue, int.MaxValue, 0, "");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <param name="step">刻み</param>
        /// <param name="format">表示書式</param>
        /// <param name="isLimit">値を最小値～最大値に制限するか</param>
        public void Initialize(int value, int min, int max, int step, string format, bool isLimit = true)
        {
            this.MinValue = min;
            this.MaxValue = max;
            this.Step = step;
            this.Format = format;
            this.IsLimit = isLimit;
            this.Value = value;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataExpansionInt src)
        {
            Initialize(src.Value, src.MinValue, src.MaxValue, src.Step, src.Format, src.IsLimit);
        }

        /// <summary>
        /// 文字列化(表示書式)
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return Value.ToString(Format);
        }
    }
}
