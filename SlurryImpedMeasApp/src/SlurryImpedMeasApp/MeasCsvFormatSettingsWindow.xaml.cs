/*
 * Lets the user fill in one measurement-CSV format, bound straight to m_data, and saves it as a
 * new preset. Save rejects an empty or blank name, and a name already in the list, each with an
 * error and the window left open. Otherwise it sets the highest column read and, when this format
 * is default, clears the default flag of the others. It then adds m_data to the list, writes the
 * preset list file and closes.
 */
using System;
using System.Linq;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Enters one measurement-CSV format and registers it as a preset in
    /// App.PresetListSettingsData, which CMeasCsvLoadManager reads (the default preset).
    /// </summary>
    public partial class MeasCsvFormatSettingsWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;
        private readonly DataMeasCsvFormatSettings m_data = new DataMeasCsvFormatSettings();

        public MeasCsvFormatSettingsWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, new E_LOG_ID[] { E_LOG_ID.APP });
            // The combo boxes list every value of the delimiter and decimal-separator enums.
            comboBoxDelimiter.ItemsSource = Enum.GetValues(typeof(E_CSV_DELIMITERS));
            comboBoxSeparator.ItemsSource = Enum.GetValues(typeof(E_CSV_DECIMAL_SEPARATOR));
            DataContext = m_data;
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Save measurement csv format].");
                var presets = App.PresetListSettingsData.Presets;
                if (string.IsNullOrWhiteSpace(m_data.PresetName))
                {
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_PRESET_SOME_FIELDS_NOT_INPUT);
                    return;
                }
                // Names are compared with ==, an exact case-sensitive match, so "A" and "a" count
                // as different presets.
                if (presets.Any(item => item.PresetName == m_data.PresetName))
                {
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_PRESET_ALREADY_REGISTERED);
                    return;
                }

                // The loader needs the first data row to reach the last column it reads.
                m_data.MaxColumn = new int[] { m_data.ColumnFrequency.Value, m_data.ColumnRe.Value, m_data.ColumnIm.Value, m_data.ColumnStatus }.Max();
                // The loader takes the first default preset, so only one stays default.
                if (m_data.IsDefault)
                {
                    foreach (var item in presets)
                    {
                        item.IsDefault = false;
                    }
                }
                // The window's own m_data object is added, with MaxColumn already set; e.g.
                // frequency column 1, Re 2, Im 3 and status 5 give MaxColumn 5.
                presets.Add(m_data);
                App.PresetListSettingsData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.PRESETLIST));
                m_wlog.LogInf("Add measurement csv format preset.(" + m_data.PresetName + ")");
                Close();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
    }
}
