/*
 * Drives a two-step LCR meter calibration screen, first the open step and then the short step, and
 * binds its state to the view through change notifications. Exec and Cancel run on thread-pool
 * tasks. Exec builds device commands through the CCtrlCalib controller and polls each command
 * until it finishes. Cancel reaches the running command through the shared m_currentCmd field and
 * raises IsCanceling, which Exec checks after the run. Results are stamped into the shared
 * App.CalibData and written back to the settings XML after every run or clear.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
	internal class CCalibViewModel : CNotificationObject
	{
		/// <summary>
		/// Maps each step to the device that runs it; Exec indexes this table with CurrentSequence,
		/// so the current step must be one of these keys, which the Prev, Next and Skip methods
		/// keep true.
		/// </summary>
		private readonly Dictionary<E_CALIB_TYPE, E_DEVTYP_NO> CalibToDevNoTbl = new Dictionary<E_CALIB_TYPE, E_DEVTYP_NO>
		{
			{ E_CALIB_TYPE.LCR_OPEN, E_DEVTYP_NO.DNO_LCR_MET },
			{ E_CALIB_TYPE.LCR_SHORT, E_DEVTYP_NO.DNO_LCR_MET },
		};

		private const double ADJ0_THRESH_KN = 3.0E+00;

		private CLocalLogWrapper m_wlog = null;

		private CCtrlCalib m_ctrlCalib = null;

		/// <summary>
		/// Holds the command that ExecCalibration is running so that Cancel, called from another
		/// task, can stop it; it is null when no command is in progress.
		/// </summary>
		private CDevCmdCalib m_currentCmd = null;

		/// <summary>
		/// The screen starts on the open step, and PrevSequence falls back to it.
		/// </summary>
		private E_CALIB_TYPE m_currentSequence = E_CALIB_TYPE.LCR_OPEN;

		/// <summary>
		/// Becomes true when the short step is current.
		/// </summary>
		private bool m_isLastSequence = false;

		private bool m_canExecute = false;

		private bool m_isExecuting = false;

		/// <summary>
		/// Set by Cancel while Exec is still polling; Exec reads it after the run to override the
		/// result and then resets it.
		/// </summary>
		private bool m_isCanceling = false;

		private bool m_enableCancel = false;

		private bool m_isCompleted = false;

		private bool m_isError = false;

		private string m_popupMessage = string.Empty;

		private string m_statusMessage = string.Empty;

		/// <summary>
		/// Message ids chosen by ExecLcrShort or ExecLcrOpen and shown by Exec once the run ends.
		/// </summary>
		private string m_msgIdSuccess = string.Empty;

		private string m_msgIdError = string.Empty;

		public E_MEAS_MODE MeasMode { get; set; }

		/// <summary>
		/// Refers to the application-wide calibration data, so stamps written here are seen by
		/// every other user of App.CalibData.
		/// </summary>
		public DataCalib Data { get; } = App.CalibData;

		public string DataPath { get; } = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.CALIB);

		public E_CALIB_TYPE CurrentSequence {
			get {
				return m_currentSequence;
			}
			private set {
				m_currentSequence = value;
				base.NotifyPropertyChanged("CurrentSequence");
			}
		}

		public bool IsLastSequence {
			get {
				return m_isLastSequence;
			}
			private set {
				m_isLastSequence = value;
				base.NotifyPropertyChanged("IsLastSequence");
			}
		}

		public bool CanExecute {
			get {
				return m_canExecute;
			}
			set {
				m_canExecute = value;
				base.NotifyPropertyChanged("CanExecute");
			}
		}

		public bool IsExecuting {
			get {
				return m_isExecuting;
			}
			set {
				m_isExecuting = value;
				base.NotifyPropertyChanged("IsExecuting");
			}
		}

		public bool IsCanceling {
			get {
				return m_isCanceling;
			}
			set {
				m_isCanceling = value;
				base.NotifyPropertyChanged("IsCanceling");
			}
		}

		public bool EnableCancel {
			get {
				return m_enableCancel;
			}
			set {
				m_enableCancel = value;
				base.NotifyPropertyChanged("EnableCancel");
			}
		}

		public bool IsCompleted {
			get {
				return m_isCompleted;
			}
			set {
				m_isCompleted = value;
				base.NotifyPropertyChanged("IsCompleted");
			}
		}

		public bool IsError {
			get {
				return m_isError;
			}
			set {
				m_isError = value;
				base.NotifyPropertyChanged("IsError");
			}
		}

		public string StatusMessage {
			get {
				return m_statusMessage;
			}
			set {
				m_statusMessage = value;
				base.NotifyPropertyChanged("StatusMessage");
			}
		}

		private CDelegateCommand _saveAndCloseCommand = null;

		public CDelegateCommand SaveAndCloseCommand {
			get {
				// Each command is created on first access and reused afterwards; the parameter
				// passed to it is the window to close.
				return _saveAndCloseCommand ?? (_saveAndCloseCommand = new CDelegateCommand(delegate(object obj) {
					m_wlog.LogOpe("Click [SaveAndCloseCommand].");
					SaveAndCloseWindow((ICloseable)obj);
				}));
			}
		}

		private CDelegateCommand _closeCommand = null;

		public CDelegateCommand CloseCommand {
			get {
				return _closeCommand ?? (_closeCommand = new CDelegateCommand(delegate(object obj) {
					m_wlog.LogOpe("Click [CloseCommand].");
					CloseWindow((ICloseable)obj);
				}));
			}
		}

		private CDelegateCommand _clearCommand = null;

		public CDelegateCommand ClearCommand {
			get {
				// The data is reset only after the user confirms, and the reset and XML write run
				// off the UI thread.
				return _clearCommand ?? (_clearCommand = new CDelegateCommand(async delegate(object obj) {
					m_wlog.LogOpe("Click [ClearCommand].");
					if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_CALIB_ASK_RESET_DATE) != MessageBoxResult.OK) {
						return;
					}

					await Task.Run(Clear);
				}));
			}
		}

		private CDelegateCommand _execCommand = null;

		public CDelegateCommand ExecCommand {
			get {
				// Exec polls the device with Thread.Sleep, so it runs on a thread-pool task to
				// keep the window responsive.
				return _execCommand ?? (_execCommand = new CDelegateCommand(async delegate(object obj) {
					m_wlog.LogOpe("Click [ExecCommand].");
					await Task.Run(Exec);
				}));
			}
		}

		private CDelegateCommand _cancelCommand = null;

		public CDelegateCommand CancelCommand {
			get {
				// The command asks for confirmation before it cancels, and Cancel runs on its own
				// task because Exec's task is still busy polling.
				return _cancelCommand ?? (_cancelCommand = new CDelegateCommand(async delegate(object obj) {
					m_wlog.LogOpe("Click [CancelCommand].");
					if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_CALIB_ASK_CANCEL) != MessageBoxResult.OK) {
						return;
					}

					await Task.Run(Cancel);
				}));
			}
		}

		private CDelegateCommand _prevSequenceCommand = null;

		public CDelegateCommand PrevSequenceCommand {
			get {
				return _prevSequenceCommand ?? (_prevSequenceCommand = new CDelegateCommand(delegate(object obj) {
					m_wlog.LogOpe("Click [PrevSequenceCommand].");
					PrevSequence();
				}));
			}
		}

		private CDelegateCommand _nextSequenceCommand = null;

		public CDelegateCommand NextSequenceCommand {
			get {
				return _nextSequenceCommand ?? (_nextSequenceCommand = new CDelegateCommand(delegate(object obj) {
					m_wlog.LogOpe("Click [NextSequenceCommand].");
					NextSequence();
				}));
			}
		}

		private CDelegateCommand _skipSequenceCommand = null;

		public CDelegateCommand SkipSequenceCommand {
			get {
				return _skipSequenceCommand ?? (_skipSequenceCommand = new CDelegateCommand(delegate(object obj) {
					m_wlog.LogOpe("Click [SkipSequenceCommand].");
					SkipSequence();
				}));
			}
		}

		/// <summary>
		/// Execution is allowed from the start, while the cancel flags stay false until a run
		/// begins.
		/// </summary>
		public CCalibViewModel(CCtrlCalib ctrlCalib)
			: base()
		{
			m_wlog = new CLocalLogWrapper(GetType().Name, new E_LOG_ID[] { E_LOG_ID.APP });
			m_ctrlCalib = ctrlCalib;

			CanExecute = true;
		}

		/// <summary> 保存してからウィンドウを閉じる </summary>
		/// <param name="window"> 閉じるウィンドウ（なければ引数をnullに） </param>
		private void SaveAndCloseWindow(ICloseable window)
		{
			// The data is persisted before the window closes, so the saved timestamps outlive the
			// window.
			Data.WriteXml(DataPath);

			CloseWindow(window);
		}

		/// <summary> ウィンドウを閉じる </summary>
		/// <param name="window"> 閉じるウィンドウ（なければ引数をnullに） </param>
		private void CloseWindow(ICloseable window)
		{
			// A null window is ignored, so the command also works when no window is passed.
			if (window != null) {
				window.Close();
			}
		}

		/// <summary> データクリア処理 </summary>
		private void Clear()
		{
			if (Data == null) { return; }

			// Only the current step's stored result is reset; the other step's data is left as it
			// was.
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_INIT:
				ClearLcrInit();
				break;
			case E_CALIB_TYPE.LCR_SHORT:
				ClearLcrShort();
				break;
			case E_CALIB_TYPE.LCR_OPEN:
				ClearLcrOpen();
				break;
			}

			Data.WriteXml(DataPath);
		}

		private void ClearLcrInit()
		{
			Data?.LcrShort?.Initialize();
		}

		private void ClearLcrShort()
		{
			Data?.LcrShort?.Initialize();
		}

		private void ClearLcrOpen()
		{
			Data?.LcrOpen?.Initialize();
		}

		/// <summary> 計測実行処理 </summary>
		private void Exec()
		{
			// The user must confirm the fixture for the current step; cancelling here leaves the
			// status and flags untouched.
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_OPEN:
				if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_CALIB_SET_SA9001) != MessageBoxResult.OK) { return; }
				break;
			case E_CALIB_TYPE.LCR_SHORT:
				if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_CALIB_SET_SHORT_PLATE) != MessageBoxResult.OK) { return; }
				break;
			}

			if (Data == null) { return; }

			ClearStatus();
			IsExecuting = true;
			// The controller decides whether cancelling is allowed for the device that runs the
			// current step.
			EnableCancel = m_ctrlCalib.IsEnableCancel(CalibToDevNoTbl[CurrentSequence]);
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_SHORT:
				IsError = !ExecLcrShort();
				break;
			case E_CALIB_TYPE.LCR_OPEN:
				IsError = !ExecLcrOpen();
				break;
			}
			// The data is saved even on failure; IsCompleted is set either way, and IsError tells
			// the two outcomes apart.
			Data.WriteXml(DataPath);
			IsExecuting = false;
			IsCompleted = true;

			// ■ 他メッセージの消去
			CMessageBox.CloseActiveMessages();

			// A cancel overrides the result: the run counts as an error, a warning is shown
			// instead of the stored message, and the step does not advance.
			if (IsCanceling) {
				IsError = true;
				CMessageBox.ShowWarningMessage(CGMsgId.MSG_CALIB_CANCELED, null, false);
				IsCanceling = false;
				return;
			}

			// On success the step advances, for example from open to short, where NextSequence
			// also clears the status and resets IsCompleted; on short it stays put, so the
			// completed state remains visible.
			if (!IsError) {
				CMessageBox.ShowInfoMessage(m_msgIdSuccess);
				NextSequence();
			} else {
				CMessageBox.ShowErrorMessage(m_msgIdError);
			}
		}

		private bool ExecLcrShort()
		{
			if (Data == null) { return false; }

			E_DEVTYP_NO devNo = E_DEVTYP_NO.DNO_LCR_MET;
			// The short step runs one command, and only a success stamps LcrShort.ExecDateTime.
			var calibData = new CInductanceMeterBase.DataCalibraton() {
				CalibType = E_CALIB_TYPE.LCR_SHORT,
			};
			var cmdInfo = new CDevCommandInfo();
			var cmd = m_ctrlCalib.CreateCalibCmd(devNo, calibData, cmdInfo) as CDevCmdCalib;
			bool ret = ExecCalibration(cmd);

			if (ret) {
				Data.LcrShort.ExecDateTime = System.DateTime.Now;
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.MSG_CALIBSTAT_COMPLETED);
				m_msgIdSuccess = CGMsgId.MSG_CALIB_SUCCESS_SHORT;
			} else {
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.ERR_CALIBSTAT_FAIL);
				m_msgIdError = CGMsgId.ERR_CALIB_SHORT_FAILURE;
			}

			// After a cancel the status shows the canceled text, overwriting the completed or
			// failed text set above.
			if (IsCanceling) {
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.MSG_CALIBSTAT_CANCELED);
			}
			return ret;
		}

		private bool ExecLcrOpen()
		{
			if (Data == null) { return false; }

			E_DEVTYP_NO devNo = E_DEVTYP_NO.DNO_LCR_MET;
			// The open step first runs an init command on the meter, then the open command with
			// the same device number.
			var calibData = new CInductanceMeterBase.DataCalibraton() {
				CalibType = E_CALIB_TYPE.LCR_INIT,
			};
			var cmdInfo = new CDevCommandInfo();
			var cmd = m_ctrlCalib.CreateCalibCmd(devNo, calibData, cmdInfo) as CDevCmdCalib;
			bool ret = ExecCalibration(cmd);
			// A failed init stops the step before the open command runs and reports it with the
			// init failure message.
			if (!ret) {
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.ERR_CALIBSTAT_FAIL);
				m_msgIdError = CGMsgId.ERR_CALIB_INIT_FAILURE;
				return ret;
			}

			// A fresh command info and command are built for the second run instead of reusing the
			// first.
			calibData = new CInductanceMeterBase.DataCalibraton() {
				CalibType = E_CALIB_TYPE.LCR_OPEN,
			};
			cmdInfo = new CDevCommandInfo();
			cmd = m_ctrlCalib.CreateCalibCmd(devNo, calibData, cmdInfo) as CDevCmdCalib;
			ret = ExecCalibration(cmd);
			if (ret) {
				Data.LcrOpen.ExecDateTime = System.DateTime.Now;
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.MSG_CALIBSTAT_COMPLETED);
				m_msgIdSuccess = CGMsgId.MSG_CALIB_SUCCESS_OPEN;
			} else {
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.ERR_CALIBSTAT_FAIL);
				m_msgIdError = CGMsgId.ERR_CALIB_OPEN_FAILURE;
			}

			// After a cancel the status shows the canceled text, overwriting the completed or
			// failed text set above.
			if (IsCanceling) {
				StatusMessage = App.AppMessage.GetMessage(CGMsgId.MSG_CALIBSTAT_CANCELED);
			}
			return ret;
		}

		/// <summary> キャンセル処理 </summary>
		private void Cancel()
		{
			// The flag is raised before the command is cancelled, so Exec sees it even if the
			// command ends at once.
			IsCanceling = true;
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_INIT:
				CancelLcrInit();
				break;
			case E_CALIB_TYPE.LCR_SHORT:
				CancelLcrShort();
				break;
			case E_CALIB_TYPE.LCR_OPEN:
				CancelLcrOpen();
				break;
			default:
				break;
			}
		}

		private void CancelLcrInit()
		{
		}

		private void CancelLcrShort()
		{
			// With no command running there is nothing to stop, and only the flag set by Cancel
			// takes effect.
			if (m_currentCmd == null) { return; }
			m_currentCmd.Cancel();
		}

		private void CancelLcrOpen()
		{
			if (m_currentCmd == null) { return; }
			m_currentCmd.Cancel();
		}

		private void PrevSequence()
		{
			// Moves back to the open step from any step; the status is cleared only when the step
			// really changes.
			var prevSeq = CurrentSequence;
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_SHORT:
				CurrentSequence = E_CALIB_TYPE.LCR_OPEN;
				break;
			case E_CALIB_TYPE.LCR_OPEN:
			default:
				CurrentSequence = E_CALIB_TYPE.LCR_OPEN;
				break;
			}
			IsLastSequence = (E_CALIB_TYPE.LCR_SHORT == CurrentSequence);
			if (prevSeq != CurrentSequence) {
				ClearStatus();
			}
		}

		private void NextSequence()
		{
			var prevSeq = CurrentSequence;
			// Open moves to short, short stays on short, and any other value returns to open.
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_OPEN:
				CurrentSequence = E_CALIB_TYPE.LCR_SHORT;
				break;
			case E_CALIB_TYPE.LCR_SHORT:
				CurrentSequence = E_CALIB_TYPE.LCR_SHORT;
				break;
			default:
				CurrentSequence = E_CALIB_TYPE.LCR_OPEN;
				break;
			}
			IsLastSequence = (E_CALIB_TYPE.LCR_SHORT == CurrentSequence);
			if (prevSeq != CurrentSequence) {
				ClearStatus();
			}
		}

		/// <summary>
		/// Moves forward like NextSequence, but without running the current step.
		/// </summary>
		private void SkipSequence()
		{
			var prevSeq = CurrentSequence;
			switch (CurrentSequence) {
			case E_CALIB_TYPE.LCR_OPEN:
				CurrentSequence = E_CALIB_TYPE.LCR_SHORT;
				break;
			case E_CALIB_TYPE.LCR_SHORT:
				CurrentSequence = E_CALIB_TYPE.LCR_SHORT;
				break;
			default:
				CurrentSequence = E_CALIB_TYPE.LCR_OPEN;
				break;
			}
			IsLastSequence = (E_CALIB_TYPE.LCR_SHORT == CurrentSequence);
			if (prevSeq != CurrentSequence) {
				ClearStatus();
			}
		}

		/// <summary>
		/// Resets the result shown for a step, so the next step or run starts with no completed,
		/// error or status text.
		/// </summary>
		private void ClearStatus()
		{
			IsCompleted = false;
			IsError = false;
			StatusMessage = string.Empty;
		}

		/// <summary> 調整コマンド実行 </summary>
		/// <returns> 実行結果（true：成功、false：失敗） </returns>
		private bool ExecCalibration(CDevCmdCalib cmd)
		{
			bool ret = true;

			// A null command throws instead of returning false; this happens when CreateCalibCmd's
			// result is not a CDevCmdCalib.
			if (cmd == null) { throw new System.ArgumentNullException(nameof(cmd)); }
			// The command is published before it runs so that Cancel can reach it during polling.
			m_currentCmd = cmd;

			// 実行不可の場合は何もせずに抜ける
			if (ret) { ret = cmd.CanExecute(); }

			if (ret) { ret = cmd.Execute(); }

			if (ret) {
				DataCalibResult result = null;
				// The command's output is checked every 200 ms; a null or non-DataCalibResult
				// output means failure, and once IsRunning is false the result's IsSuccess becomes
				// the return value.
				while (true) {
					result = m_currentCmd.Output() as DataCalibResult;
					if (null == result) {
						ret = false;
						break;
					}
					if (false == result.IsRunning) {
						ret = result.IsSuccess;
						break;
					}
					Thread.Sleep(200);
				}
			}
			// The shared reference is cleared on every path that returns normally, so a later
			// Cancel finds no command.
			m_currentCmd = null;
			return ret;
		}
	}
}
