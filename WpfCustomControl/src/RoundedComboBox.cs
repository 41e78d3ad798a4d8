/*
 * Declares no members of its own; all behavior is inherited from ComboBox.
 */
using System.Windows.Controls;

namespace WpfCustomControl
{
    public class RoundedComboBox : ComboBox
    {
    }
}
