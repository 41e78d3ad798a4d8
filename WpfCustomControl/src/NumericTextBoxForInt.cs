using System.Globalization;

namespace WpfCustomControl
{
    public class NumericTextBoxForInt : NumericTextBox
    {
        private int m_value;

        /// <summary>
        /// The confirmed value. Setting it rewrites the text.
        /// </summary>
        public int Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                Text = value.ToString(CultureInfo.CurrentCulture);
                CaretIndex = Text.Length;
            }
        }

        private static bool TryParse(string strText, out int value)
        {
            return int.TryParse(strText, NumberStyles.AllowLeadingSign, CultureInfo.CurrentCulture, out value);
        }

        protected override void Initialize()
        {
            Value = m_value;
        }

        /// <summary>
        /// An empty box and a lone sign are allowed while typing; anything else must be an int.
        /// </summary>
        protected override bool CheckText(string strText)
        {
            return strText.Length == 0
                || strText == CultureInfo.CurrentCulture.NumberFormat.NegativeSign
                || TryParse(strText, out _);
        }

        /// <summary>
        /// Text that is not an int falls back to the last confirmed value.
        /// </summary>
        protected override void Confirm()
        {
            Value = TryParse(Text, out int value) ? value : m_value;
        }

        protected override void CountUp()
        {
            Confirm();
            if (m_value < int.MaxValue)
            {
                Value = m_value + 1;
            }
        }

        protected override void CountDown()
        {
            Confirm();
            if (m_value > int.MinValue)
            {
                Value = m_value - 1;
            }
        }
    }
}
