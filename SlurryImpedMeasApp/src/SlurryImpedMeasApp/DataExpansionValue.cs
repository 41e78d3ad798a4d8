using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 拡張値(値・最小値・最大値・刻み・表示書式)の共通部分
    /// </summary>
    public abstract class DataExpansionValue<T, TSelf> : DataCommon<TSelf>
        where T : struct, IComparable<T>, IFormattable
        where TSelf : DataExpansionValue<T, TSelf>
    {
        // The limits are declared before Value, so the XML reader sets them first and a loaded
        // Value is limited by its own saved range.

        // [Notify] MinValue

        /// <summary>
        /// 最小値
        /// </summary>
        public T MinValue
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
        private T m_minValue;

        // [Notify] MaxValue

        /// <summary>
        /// 最大値
        /// </summary>
        public T MaxValue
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
        private T m_maxValue;

        // [Notify] Step

        /// <summary>
        /// 刻み
        /// </summary>
        public T Step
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
        private T m_step;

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
        /// 値(未設定の値は制限しない)
        /// </summary>
        public T Value
        {
            get
            {
                return m_value;
            }
            set
            {
                if (IsLimit && !IsUnset(value))
                {
                    value = value.CompareTo(MinValue) < 0 ? MinValue : value.CompareTo(MaxValue) > 0 ? MaxValue : value;
                }
                SetProperty(ref m_value, value);
            }
        }
        private T m_value;

        /// <summary>
        /// 未設定の値か(制限しない)
        /// </summary>
        protected virtual bool IsUnset(T value)
        {
            return false;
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
        public void Initialize(T value, T min, T max, T step, string format, bool isLimit = true)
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
        public override void Copy(TSelf src)
        {
            Initialize(src.Value, src.MinValue, src.MaxValue, src.Step, src.Format, src.IsLimit);
        }

        /// <summary>
        /// 文字列化(表示書式)
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return Value.ToString(Format, null);
        }
    }
}
