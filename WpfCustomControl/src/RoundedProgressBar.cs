/*
 * Declares no members of its own; all behavior is inherited from ProgressBar.
 */
using System.Windows.Controls;

namespace WpfCustomControl
{
    public class RoundedProgressBar : ProgressBar
    {
    }
}
