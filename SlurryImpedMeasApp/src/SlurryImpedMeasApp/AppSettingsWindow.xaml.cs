using System;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [Settings > Application Settings] CSV delimiter, decimal separator and header of the
    /// measurement CSV, edited on a CAppSettingsViewModel. OK saves and closes, Cancel discards.
    /// A changed decimal separator is taken up by MainWindow after the dialog closes (restart).
    /// </summary>
    public partial class AppSettingsWindow : Window, ICloseable
    {
        public AppSettingsWindow()
        {
            InitializeComponent();

            comboDelimiters.ItemsSource = Enum.GetValues(typeof(E_CSV_DELIMITERS));
            comboDecimalSeparator.ItemsSource = Enum.GetValues(typeof(E_CSV_DECIMAL_SEPARATOR));
            comboWithHeader.ItemsSource = Enum.GetValues(typeof(E_WITH_MEAS_CSV_HEADER));

            DataContext = new CAppSettingsViewModel();
        }
    }
}
