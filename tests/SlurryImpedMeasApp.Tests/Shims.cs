using System.Collections.ObjectModel;

// The tests set App's static members, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SlurryImpedMeasApp
{
    // The static members of the WPF Application class (App.xaml.cs) that the linked files read; tests set them.
    public partial class App
    {
        public static CAppIni AppIni { get; set; }
        public static CLogManager LogManager { get; set; }
        public static CAppMessage AppMessage { get; set; }
        public static DataMainSettings MainSettingData { get; set; }
        public static DataAppSettings AppSettingsData { get; set; }
        public static DataCommunicationSettings CommunicationSettingsData { get; set; }
        public static DataLicenseSettings LicenseSettingsData { get; set; }
        public static DataMeasSetup MeasSetupData { get; set; }
        public static DataMeasRefSetup MeasRefSetupData { get; set; }
        public static DataPageMeas PageMeasSetting { get; set; }
        public static DataLcrType LcrTypeDefault { get; set; }
        public static ObservableCollection<DataLcrType> LcrTypeInfos { get; set; } = new ObservableCollection<DataLcrType>();
        public static DataCalib CalibData { get; set; }
        public static DataPageAnalysis PageAnalysisSetting { get; set; }
        public static DataPageViewer PageViewerSetting { get; set; }
        public static MainWindow TopWindow { get; set; }
        public static void RestartApplication() { }
        public static void RestartApplicationAllDataClear() { }
    }

    // The main window, as far as CGFunc.InitMainPage uses it.
    public class MainWindow
    {
        public void ClearPage() { }
    }
}
