/*
 * Declares no members of its own; all behavior is inherited from RadioButton.
 */
using System.Windows.Controls;

namespace WpfCustomControl
{
    public class RingRadioButton : RadioButton
    {
    }
}
