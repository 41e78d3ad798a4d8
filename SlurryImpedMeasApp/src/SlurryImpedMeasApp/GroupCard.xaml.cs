using System.Windows.Controls;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Card view of one group (DataContext: CGroupCardViewModel), placed by CPageViewerViewModel in
    /// the Viewer page's GroupCardWrapPanel.
    /// </summary>
    public partial class GroupCard : UserControl
    {
        public GroupCard()
        {
            InitializeComponent();
        }
    }
}
