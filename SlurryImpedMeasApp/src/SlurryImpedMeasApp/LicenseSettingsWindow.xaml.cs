using System;
using System.Windows;

using Microsoft.Win32;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [Help > License] Chooses the licence: USB key or licence file. Register checks the choice
    /// through CLicenseManager (a file is registered, i.e. copied to the settings folder); only a
    /// licence that passes the check is stored in App.LicenseSettingsData and its file. The
    /// information of the registered licence file is shown below.
    /// </summary>
    public partial class LicenseSettingsWindow : Window
    {
        private readonly CLocalLogWrapper m_wlog;

        public LicenseSettingsWindow()
        {
            InitializeComponent();
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);

            radioUsbKey.IsChecked = App.LicenseSettingsData.LicenseType == E_LICENSE_TYPE.USB_DONGLE;
            radioLicenseFile.IsChecked = App.LicenseSettingsData.LicenseType == E_LICENSE_TYPE.LICENSE_FILE;
            DataContext = App.LicenseSettingsData.LicenseInfo;
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog()
            {
                Filter = "All files (*.*)|*.*",
                CheckFileExists = true,
            };
            if (dlg.ShowDialog(this) == true)
            {
                textFilePath.Text = dlg.FileName;
            }
        }

        private void ButtonRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Register].");

                var settings = new DataLicenseSettings();
                settings.Copy(App.LicenseSettingsData);
                settings.LicenseType = (radioLicenseFile.IsChecked == true) ? E_LICENSE_TYPE.LICENSE_FILE : E_LICENSE_TYPE.USB_DONGLE;

                // Without a file name the licence file already registered is checked.
                string fileName = (settings.LicenseType == E_LICENSE_TYPE.LICENSE_FILE) ? textFilePath.Text.Trim() : "";
                E_LICENSE_ERR err = CLicenseManager.GetInstance().Check(settings, fileName, isRegister: !string.IsNullOrEmpty(fileName));
                m_wlog.LogInf("License check. (type:" + settings.LicenseType + ", result:" + err + ")");
                textResult.Text = "License check: " + err;

                if (err != E_LICENSE_ERR.SUCCESS)
                {
                    CMessageBox.ShowErrorMessage((settings.LicenseType == E_LICENSE_TYPE.USB_DONGLE)
                        ? CGMsgId.ERR_COMMON_USB_LICENSE_ERR : CGMsgId.ERR_LICENSE_ACTIVATE);
                    return;
                }

                App.LicenseSettingsData.Copy(settings);
                string path = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.LICENSE);
                if (!App.LicenseSettingsData.WriteXml(path))
                {
                    m_wlog.LogErr("Failed save license settings file. (" + path + ")");
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
    }
}
