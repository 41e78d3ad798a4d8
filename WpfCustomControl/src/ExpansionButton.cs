/*
 * Declares no members of its own; all behavior is inherited from Button.
 */
using System.Windows.Controls;

namespace WpfCustomControl
{
    public class ExpansionButton : Button
    {
    }
}
