/*
 * A text box built on NumericTextBox that accepts any text; on initialize and confirm it writes
 * Text back to its binding source and puts the caret at the end, while the count-up and count-down
 * steps do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WpfCustomControl
{
    public class NumericTextBoxForString : NumericTextBox
    {
        static NumericTextBoxForString()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBoxForString), new FrameworkPropertyMetadata(typeof(NumericTextBoxForString)));
        }

        private void UpdateText()
        {
            // When Text has no binding, the null-conditional skips the source update.
            BindingOperations.GetBindingExpression(this, TextBox.TextProperty)?.UpdateSource();
            CaretIndex = Text.Length;
        }

        protected override void Initialize()
        {
            UpdateText();
        }

        protected override bool CheckText(string strText)
        {
            // Every string passes, so no input is rejected.
            return true;
        }

        protected override void Confirm()
        {
            UpdateText();
        }

        protected override void CountUp()
        {
        }

        protected override void CountDown()
        {
        }
    }
}
