/*
 * Shows the measurement-CSV presets in a grid that is bound to the
 * App.PresetListSettingsData.Presets collection itself. Each button handler reads the grid's
 * selected preset and changes the shared list. SavePresets then writes the whole list to the
 * preset-list settings XML and refreshes the grid. With nothing selected, a click is only logged.
 * Exceptions are logged and reported as a general internal error.
 */
using System;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Lists the measurement-CSV presets of App.PresetListSettingsData: picks the default one
    /// (the one CMeasCsvLoadManager tries) and deletes presets. Each change is written at once.
    /// </summary>
    public partial class MeasCsvPresetListWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;

        public MeasCsvPresetListWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, new E_LOG_ID[] { E_LOG_ID.APP });
            // The grid shows the shared collection, so Remove and IsDefault changes made here are
            // what App holds.
            dataGridPresets.ItemsSource = App.PresetListSettingsData.Presets;
        }

        private void ButtonSetDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Set default preset].");
                if (!(dataGridPresets.SelectedItem is DataMeasCsvFormatSettings selected))
                {
                    return;
                }
                foreach (var item in App.PresetListSettingsData.Presets)
                {
                    // The selected preset gets IsDefault set and every other preset has it
                    // cleared, so at most one preset stays marked.
                    item.IsDefault = item == selected;
                }
                SavePresets();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Delete preset].");
                if (!(dataGridPresets.SelectedItem is DataMeasCsvFormatSettings selected))
                {
                    return;
                }
                if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_PRESET_CHECK_DELETE) != MessageBoxResult.OK)
                {
                    return;
                }
                // Removing the default preset leaves no preset marked default, because nothing
                // here picks a replacement.
                App.PresetListSettingsData.Presets.Remove(selected);
                m_wlog.LogInf("Delete measurement csv format preset.(" + selected.PresetName + ")");
                SavePresets();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        private void SavePresets()
        {
            App.PresetListSettingsData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.PRESETLIST));
            // Refresh re-reads the rows so that changed IsDefault flags and removed presets show
            // in the grid.
            dataGridPresets.Items.Refresh();
        }
    }
}
