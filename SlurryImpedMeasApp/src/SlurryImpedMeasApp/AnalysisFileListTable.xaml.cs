using System.Windows;
using System.Windows.Controls;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Table of analysis results (DataContext: CAnalysisFileListTableViewModel), shared by the
    /// Analysis and Viewer pages. The row buttons raise ChartButtonClick and ExportButtonClick with
    /// the row's button as sender, so the page finds the row from it.
    /// </summary>
    public partial class AnalysisFileListTable : UserControl
    {
        public event RoutedEventHandler ExportButtonClick;
        public event RoutedEventHandler ChartButtonClick;

        /// <summary>
        /// Shows or hides the export button column (hidden at first).
        /// </summary>
        public bool IsVisibleExportButton
        {
            get { return columnExport.Visibility == Visibility.Visible; }
            set { columnExport.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shows or hides the chart button column (shown at first; only the Analysis page handles it).
        /// </summary>
        public bool IsVisibleChartButton
        {
            get { return columnChart.Visibility == Visibility.Visible; }
            set { columnChart.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public AnalysisFileListTable()
        {
            InitializeComponent();
        }

        private void HeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox && DataContext is CAnalysisFileListTableViewModel vm)
            {
                vm.AnalysisFiles.SetAllChecked(checkBox.IsChecked == true);
            }
        }

        private void ChartButton_Click(object sender, RoutedEventArgs e)
        {
            ChartButtonClick?.Invoke(sender, e);
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            ExportButtonClick?.Invoke(sender, e);
        }
    }
}
