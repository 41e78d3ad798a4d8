/*
 * Lets a settings window edit a private copy of the application settings. SaveAndCloseCommand
 * copies the edits back to App.AppSettingsData and writes them to the XML file at DataPath before
 * closing, while CloseCommand closes without saving and discards the edits.
 */
namespace SlurryImpedMeasApp
{
	using GALRALIX.Helper;

	class CAppSettingsViewModel : CNotificationObject
	{
		public DataAppSettings Data { get; } = new DataAppSettings();

		public string DataPath { get; } = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.APP_SETTING);

		private CLocalLogWrapper m_wlog;

		public CAppSettingsViewModel()
		{
			m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
			Data.Copy(App.AppSettingsData);
		}

		private CDelegateCommand _saveAndCloseCommand;
		private CDelegateCommand _closeCommand;

		public CDelegateCommand SaveAndCloseCommand {
			get {
				// Each command is created on first access and reused afterward, and its parameter
				// is cast to ICloseable.
				return _saveAndCloseCommand
					?? (_saveAndCloseCommand = new CDelegateCommand(obj => {
						m_wlog.LogOpe("Click [SaveAndCloseCommand].");
						SaveAndCloseWindow((ICloseable)obj);
					}));
			}
		}
		public CDelegateCommand CloseCommand {
			get {
				return _closeCommand
					?? (_closeCommand = new CDelegateCommand(obj => {
						m_wlog.LogOpe("Click [CloseCommand].");
						CloseWindow((ICloseable)obj);
					}));
			}
		}

		private void SaveAndCloseWindow(ICloseable window)
		{
			App.AppSettingsData.Copy(Data);
			App.AppSettingsData.WriteXml(DataPath);

			CloseWindow(window);
		}

		private void CloseWindow(ICloseable window)
		{
			// A null window parameter leaves nothing to close.
			if (window != null) {
				window.Close();
			}
		}
	}

}
