namespace SlurryImpedMeasApp
{
	using GALRALIX.Helper;

	/// <summary>
	/// DataContext of ResourceDictionaryEditorWindow: Reset puts the font sizes of the application
	/// resources back to their defaults (CResourceDictionaryHelper); Close closes the ICloseable
	/// command parameter.
	/// </summary>
	class CResourceDictionaryEditorViewModel : CNotificationObject
	{
		private CLocalLogWrapper m_wlog;

		public CResourceDictionaryEditorViewModel()
		{
			m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
		}

		private CDelegateCommand _resetCommand;
		private CDelegateCommand _closeCommand;

		public CDelegateCommand ResetCommand {
			get {
				return _resetCommand
					?? (_resetCommand = new CDelegateCommand(obj => {
						m_wlog.LogOpe("Click [ResetCommand].");
						// The defaults are loaded by the first SetFontScale; before that nothing
						// has been scaled and there is nothing to reset.
						if (CResourceDictionaryHelper.IsChangedFontScale) {
							CResourceDictionaryHelper.ResetFontScale();
						}
					}));
			}
		}
		public CDelegateCommand CloseCommand {
			get {
				return _closeCommand
					?? (_closeCommand = new CDelegateCommand(obj => {
						m_wlog.LogOpe("Click [CloseCommand].");
						((ICloseable)obj)?.Close();
					}));
			}
		}
	}
}
