using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfCustomControl
{
    /// <summary>
    /// Text box base whose input rules come from the derived class. Typed or pasted text is kept
    /// only when CheckText accepts the text it would produce. Enter and leaving the box confirm
    /// the input; the Up and Down keys step the value.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            Loaded += NumericTextBox_Loaded;
            DataObject.AddPastingHandler(this, OnPasting);
        }

        private void NumericTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// The text after the input replaces the current selection.
        /// </summary>
        private string GetNextText(string input)
        {
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string input = e.DataObject.GetData(typeof(string)) as string;
            if (input == null || !CheckText(GetNextText(input)))
            {
                e.CancelCommand();
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!CheckText(GetNextText(e.Text)))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    Confirm();
                    break;
                case Key.Up:
                    CountUp();
                    e.Handled = true;
                    break;
                case Key.Down:
                    CountDown();
                    e.Handled = true;
                    break;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Confirm();
        }

        /// <summary>
        /// Runs when the box is loaded.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Whether the text the input would produce is allowed.
        /// </summary>
        protected virtual bool CheckText(string strText)
        {
            return true;
        }

        /// <summary>
        /// Runs on Enter and when the box loses keyboard focus.
        /// </summary>
        protected virtual void Confirm()
        {
        }

        protected virtual void CountUp()
        {
        }

        protected virtual void CountDown()
        {
        }
    }
}
