using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 校正画面 (DataContext は CCalibViewModel)
    /// </summary>
    public partial class CalibWindow : Window, ICloseable
    {
        public CalibWindow()
        {
            InitializeComponent();
        }
    }
}
