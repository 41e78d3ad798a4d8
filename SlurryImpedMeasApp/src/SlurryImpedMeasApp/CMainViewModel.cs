/*
 * View model of the main window. MainData is taken from App.MainSettingData. SelectLang and
 * ChangeDummyDevice change it and write it to the MAIN settings XML through SaveMainData. The two
 * IsDisable flags raise change notifications for binding. CheckExit and ExitTasks serve shutdown:
 * the first asks for confirmation, the second stops device and measurement tasks without letting
 * errors escape.
 */
using System;
using System.Windows;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [ViewModel] メインウィンドウ
    /// </summary>
    public class CMainViewModel : CNotificationObject
    {
        private readonly CLocalLogWrapper m_wlog;

        /// <summary>
        /// メイン画面の設定 (App.MainSettingData)
        /// </summary>
        public DataMainSettings MainData { get; }

        /// <summary>
        /// メインメニューを無効にするか (測定中)
        /// </summary>
        public bool IsDisableMainMenu
        {
            get { return m_isDisableMainMenu; }
            // SetProperty raises the change notification, so bound menus enable or disable as the
            // flag changes.
            set { SetProperty(ref m_isDisableMainMenu, value); }
        }
        private bool m_isDisableMainMenu;

        /// <summary>
        /// 解析画面への切り替えを無効にするか (測定中)
        /// </summary>
        public bool IsDisableAnalysis
        {
            get { return m_isDisableAnalysis; }
            set { SetProperty(ref m_isDisableAnalysis, value); }
        }
        private bool m_isDisableAnalysis;

        public CMainViewModel()
        {
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
            MainData = App.MainSettingData;
        }

        /// <summary>
        /// 表示言語を切り替えて、メイン画面の設定に保存する
        /// </summary>
        /// <param name="lang">言語</param>
        public void SelectLang(CLangSwitcher.E_LANG lang)
        {
            CLangSwitcher.Switch(lang);
            // Logs CurrentLang and not the argument, so a NONE request is logged as ENG.
            m_wlog.LogOpe("Select language " + CLangSwitcher.CurrentLang + ".");

            // Saves only on a real change, so choosing the current language again writes nothing.
            if (MainData.Language != CLangSwitcher.CurrentLang)
            {
                MainData.Language = CLangSwitcher.CurrentLang;
                SaveMainData();
            }
        }

        /// <summary>
        /// 終了確認 (MSG001-003)。再起動中は確認しない。
        /// </summary>
        /// <returns>true:終了する</returns>
        public bool CheckExit()
        {
            // No prompt during a restart, so RestartApplication can close the window without
            // asking the user.
            if (App.IsRestarting)
            {
                return true;
            }
            return CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_STAT_CHECK_EXIT) == MessageBoxResult.OK;
        }

        /// <summary>
        /// 機器接続・測定タスクを停止する
        /// </summary>
        public void ExitTasks()
        {
            try
            {
                App.StopTasks();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so shutdown continues after a failed stop.
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// ダミーデバイスの使用／不使用を切り替える
        /// 機器は起動時に作られるので、確認(MSG001-001)のうえ再起動する。
        /// </summary>
        public void ChangeDummyDevice()
        {
            if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_STAT_CHECK_REBOOT) != MessageBoxResult.OK)
            {
                return;
            }

            // The toggle is saved before the restart, so the new process reads the new setting at
            // startup.
            MainData.UseDummyDevice = !MainData.UseDummyDevice;
            m_wlog.LogOpe("Use dummy device " + MainData.UseDummyDevice + ".");
            SaveMainData();

            App.RestartApplication();
        }

        private void SaveMainData()
        {
            string path = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.MAIN);
            // A failed save is only logged; callers go on as if it succeeded.
            if (!MainData.WriteXml(path))
            {
                m_wlog.LogErr("Failed save main settings file. (" + path + ")");
            }
        }
    }
}
