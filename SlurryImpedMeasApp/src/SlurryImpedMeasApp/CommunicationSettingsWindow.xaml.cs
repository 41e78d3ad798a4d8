using System;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [Settings > Communication Settings] How the LCR meter is reached: LAN (IP address, port)
    /// or USB. Edits a copy; OK copies it to App.CommunicationSettingsData and writes the
    /// communication settings file. MainWindow then switches the connection.
    /// </summary>
    public partial class CommunicationSettingsWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;

        private readonly DataCommunicationSettings m_data = new DataCommunicationSettings();

        public CommunicationSettingsWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);

            comboCommunicationType.ItemsSource = new[] { E_COMMUNICATION_TYPE.LAN, E_COMMUNICATION_TYPE.USB };

            m_data.Copy(App.CommunicationSettingsData);
            DataContext = m_data;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [OK].");
                // An empty Port field binds null: keep the stored port, as for text that is not a number
                m_data.Lcr.Lan.PortNo = m_data.Lcr.Lan.PortNo ?? App.CommunicationSettingsData.Lcr.Lan.PortNo;
                App.CommunicationSettingsData.Copy(m_data);
                string path = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.COMM_SETTING);
                if (!App.CommunicationSettingsData.WriteXml(path))
                {
                    m_wlog.LogErr("Failed save communication settings file. (" + path + ")");
                }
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
