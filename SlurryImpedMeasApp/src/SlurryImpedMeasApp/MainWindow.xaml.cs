/*
 * Hosts a WPF main window that shows three pages (measurement, analysis and viewer) one at a time
 * in a frame, switched by toggle buttons in a side menu. The constructor builds a view model for
 * each page from that page's settings XML, wraps each view model in its page object and opens the
 * measurement page first. Closing takes two passes: the first cancels the close and stops the main
 * view model's tasks on a worker thread, which then calls Close again on the UI thread; the second
 * releases the pages, exits their view models and saves their settings. The rest handles the
 * custom title-bar buttons, sizes the frame from the window size, places and clamps the window
 * across screens, and runs menu commands such as language, dialogs and saving or loading
 * measurement-condition files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Microsoft.Win32;

using GALRALIX.Helper;
using DS.LogSpace;

using static SlurryImpedMeasApp.CGFunc;

namespace SlurryImpedMeasApp
{
    public partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// Module name used to tag every log entry; the constructor replaces it with the runtime
        /// type name before anything is logged.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";
        /// <summary>
        /// Resource-dictionary key looked up through GetResourceDictionaryString to get the
        /// localized title of the save dialog.
        /// </summary>
        private const string RESDICKEY_SAVE_MEAS_SETS_DLG_TITLE = "MainWindow.Dailog.SaveMeasCondition.Title";
        /// <summary>
        /// Resource-dictionary key for the title of the load dialog, resolved the same way as the
        /// save key.
        /// </summary>
        private const string RESDICKEY_LOAD_MEAS_SETS_DLG_TITLE = "MainWindow.Dailog.LoadMeasCondition.Title";

        /// <summary>
        /// Raw application log; it is also handed to each page view model, so they write to the
        /// same log.
        /// </summary>
        private ILocalLog m_log = null;
        private CLocalLogWrapper m_wlog = null;
        /// <summary>
        /// Source of message text for ShowErrorMessage, looked up by message id.
        /// </summary>
        private CAppMessage m_msg = null;

        /// <summary>
        /// Main view model, taken from the window's DataContext; it owns language selection, the
        /// exit check, task shutdown and the menu-disable flags.
        /// </summary>
        private CMainViewModel m_vm = null;
        /// <summary>
        /// Measurement page view model; MainWindow listens to its PropertyChanged event to lock the
        /// menus while a measurement runs.
        /// </summary>
        private CPageMeasViewModel m_vmPageMeas = null;
        private CPageAnalysisViewModel m_vmPageAnalysis = null;
        private CPageViewerViewModel m_vmPageView = null;
        
        /// <summary>
        /// Last folder used by the save or load dialog for measurement settings, shared by both
        /// handlers so either one reopens where the other left off.
        /// </summary>
        private string m_settingSaveFolder = CGDefine.AppBinDirectory;

        /// <summary>
        /// Page most recently chosen through SwitchPage.
        /// </summary>
        private E_PAGE m_currentPage = E_PAGE.E_MEAS;
        /// <summary>
        /// Maps each side-menu toggle button to its page, so SwitchPage can tell which page a click
        /// means.
        /// </summary>
        private Dictionary<ToggleButton, E_PAGE> m_pageTbl = null;
        /// <summary>
        /// Page objects keyed by page id, built in SetupPages; ChangePage, SetWindowMargin and the
        /// final close pass all read it.
        /// </summary>
        private Dictionary<E_PAGE, IBasePage> m_pageNameTbl = null;

        /// <summary>
        /// Last state that was not Minimized, so saved bounds never record a minimized window.
        /// </summary>
        private WindowState m_stateBeforeMinimized;

        /// <summary>
        /// Set once the background shutdown has finished; the next Closing call then runs the final
        /// cleanup instead of cancelling.
        /// </summary>
        private bool m_isTaskExit = false;
        /// <summary>
        /// Set when the background shutdown starts, so further close requests are ignored until it
        /// ends.
        /// </summary>
        private bool m_isTaskExiting = false;


        /// <summary>
        /// Builds the window, ties it to its view models and pages, and shows the measurement page;
        /// any failure is logged and rethrown, so the window is never created half-built.
        /// </summary>
        public MainWindow()
        {
            LOG_MOD_NAME = GetType().Name;
            // Assigned before the try block so the catch handler can log failures that occur even
            // inside InitializeComponent.
            m_log = App.LogManager.App;

            try
            {
                // Must run first; the named controls used below (toggle buttons, frameMain,
                // IconImage) only exist after it.
                InitializeComponent();

                // Wrapper LocalLog
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });

                // Get AppMessage
                m_msg = App.AppMessage;

                // [ViewModel] Main
                m_vm = (CMainViewModel)this.DataContext;

                // Set application icon
                IconImage.Source = DS.Tools.CTools.GetApplicationIcon();

                // Create target of toggle button for switching page
                m_pageTbl = new Dictionary<ToggleButton, E_PAGE>()
                {
                    { toggleMeas, E_PAGE.E_MEAS },
                    { toggleAnalysis, E_PAGE.E_ANALYSIS },
                    { toggleView, E_PAGE.E_VIEW },
                };
                // Matches the initial page value E_MEAS, so the checked button agrees with the
                // page shown at start.
                toggleMeas.IsChecked = true;

                // Translate [CPage] -> [IBasePage]
                SetupPages();

                // Start this app with [Meas Page]
                frameMain.Navigate(m_pageNameTbl[E_PAGE.E_MEAS]);
            }
            catch (Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// Goes back to the measurement page and sets the three toggle states directly, without the
        /// loop used by SwitchPage.
        /// </summary>
        public void ClearPage()
        {
            ChangePage(E_PAGE.E_MEAS);

            toggleMeas.IsChecked = true;
            toggleAnalysis.IsChecked = false;
            toggleView.IsChecked = false;
        }

        // ViewModelの設定
        private void SetupPages()
        {
            // Creates the view model for each page, loads its settings and builds the page
            // objects. If a settings load fails, the page only logs a warning and still uses that
            // view model.
            try
            {
                // Measure Page
                {
                    // For measure page
                    string settingFilePath = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_MEAS);
                    // The measurement and analysis view models come from GetInstance, while the
                    // viewer view model is created with new below.
                    CPageMeasViewModel vm = CPageMeasViewModel.GetInstance(m_log, settingFilePath);
                    // Load returns false on failure, which here is logged as a warning rather than
                    // stopping startup.
                    if (!vm.Load())
                    {
                        m_wlog.LogWrn("Load measure page settings failed.");
                    }
                    m_vmPageMeas = vm;
                    // Lets the window mirror IsMeasuring into the main view model's menu-disable
                    // flags.
                    m_vmPageMeas.PropertyChanged += new PropertyChangedEventHandler(ObservePropertyChangedPageMeas);
                    m_vmPageMeas.DeviceStatInfo.PropertyChanged += new PropertyChangedEventHandler(ObservePropertyChangedDeviceStatInfo);
                }

                // Analysis Page
                {
                    // For analysis page
                    string settingFilePath = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_ANA);
                    CPageAnalysisViewModel vm = CPageAnalysisViewModel.GetInstance(m_log, settingFilePath);
                    if (!vm.Load())
                    {
                        m_wlog.LogWrn("Load analysis page settings failed.");
                    }
                    m_vmPageAnalysis = vm;
                }

                // Viewer Page
                {
                    // For viewer page
                    string settingFilePath = CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_VIEW);
                    // Built the same way as the other two, but with a direct constructor.
                    CPageViewerViewModel vm = new CPageViewerViewModel(m_log , settingFilePath);
                    if (!vm.Load())
                    {
                        m_wlog.LogWrn("Load viewer page settings failed.");
                    }
                    m_vmPageView = vm;
                }

                // Translate spot of [CPage] -> [IBasePage]
                m_pageNameTbl = new Dictionary<E_PAGE, IBasePage>()
                {
                    { E_PAGE.E_MEAS, new PageMeas(m_vmPageMeas) },
                    { E_PAGE.E_ANALYSIS, new PageAnalysis(m_vmPageAnalysis) },
                    { E_PAGE.E_VIEW, new PageViewer(m_vmPageView) },
                };
            }
            catch (Exception ex)
            {
                // Logged here and rethrown to the constructor, which logs it again and aborts
                // window creation.
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// Saves the settings of every page view model created so far; null entries are skipped,
        /// and the first exception stops the rest and is rethrown.
        /// </summary>
        public void SavePages()
        {
            try
            {
                m_vmPageMeas?.Save();
                m_vmPageAnalysis?.Save();
                m_vmPageView?.Save();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }


        // ウィンドウの状態を変更
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximized shows the restore button and uses a single border; Normal hides the
            // restore button and goes back to the borderless style; Minimized only logs.
            if (WindowState.Maximized == this.WindowState)
            {
                buttonNormalize.Visibility = Visibility.Visible;
                buttonMaximize.Visibility = Visibility.Collapsed;

                // Change to normal border 
                // Restore       hide taskbar -> show taskbar
                // Maximize mode hide taskbar -> hide taskbar
                WindowStyle = WindowStyle.SingleBorderWindow;

                m_wlog.LogOpe("Window Maximize");
            }
            else if (WindowState.Minimized == this.WindowState)
            {
                m_wlog.LogOpe("Window Minimize");
            }
            else
            {
                buttonNormalize.Visibility = Visibility.Collapsed;
                buttonMaximize.Visibility = Visibility.Visible;

                // Change to no frame mode
                WindowStyle = WindowStyle.None;
            }

            // 最大化状態の場合には，マージンを設定しない
            if (WindowState.Maximized == this.WindowState)
            {
                // A maximized window gets a 7-unit margin on the main grid and the pages, and any
                // other state gets none; see SetWindowMargin for how the pages take it.
                SetWindowMargin(new Thickness(7));
            }
            else
            {
                SetWindowMargin(new Thickness(0));
            }

            // 最小化状態の場合は現在のWindowStateを覚える
            if (this.WindowState != WindowState.Minimized)
            {
                // Remembers Normal or Maximized so SaveWindowBounds can store the state the user
                // will see again after restoring from the taskbar.
                m_stateBeforeMinimized = this.WindowState;
            }
        }

        // ウィンドウの初期表示
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Placement, language and style are set at Loaded rather than in the constructor, so
            // the window and its DataContext are fully built first.
            m_wlog.LogOpe("Loaded [Window].");

            InitializeWindowBounds();

            SetDefaultLanguage();

            // public method UpdateDefaultStyle()
            this.UpdateDefaultStyle();
        }

        /// <summary>
        /// Runs on a thread-pool thread from Window_Closing. It stops the main view model's tasks,
        /// marks shutdown as done, then posts Close to the UI dispatcher, because WPF windows can
        /// only be closed on their own thread.
        /// </summary>
        private void EndTasksAndCloseWindow()
        {
            m_vm.ExitTasks();
            m_isTaskExit = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Close()));
        }

        // ウィンドウを閉じる時
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing fires at least twice: first to start shutdown, then again from
                // EndTasksAndCloseWindow to finish it.
                m_wlog.LogOpe("Closing [Window].");

                //  first time             : タスク停止/Closeドロップ
                //   :
                //   :
                //  under end task process : タスク停止/Closeドロップ
                //   :
                //   :
                //  final time             : 自身にキャンセル受付/破棄
                if (m_isTaskExit == false)
                {
                    // A close requested while the tasks are still being stopped is dropped.
                    if (m_isTaskExiting)
                    {
                        // A second close click while tasks are still stopping just cancels, so
                        // ExitTasks is not started twice.
                        e.Cancel = true;
                        return;
                    }

                    // 終了確認
                    if (m_vm.CheckExit() == false)
                    {
                        // If the user declines the exit check, the window stays open and no
                        // shutdown flag is set.
                        e.Cancel = true;
                        m_wlog.LogOpe("Cancel Close.");
                        return;
                    }

                    // まだ終了処理はやっていない場合は、２つの終了処理を非同期で行う
                    e.Cancel = true;
                    // The close is cancelled and ExitTasks runs on a worker thread, which keeps
                    // the UI thread free to process the Close that EndTasksAndCloseWindow posts
                    // back.
                    m_isTaskExiting = true;
                    Task.Run(() => EndTasksAndCloseWindow());
                    return;
                }

                // これ以下からは最後の終了処理

                // 各ページからリソースを開放
                if (m_pageNameTbl != null)
                {
                    (m_pageNameTbl[E_PAGE.E_MEAS] as PageMeas)?.ReleasePage();
                    (m_pageNameTbl[E_PAGE.E_ANALYSIS] as PageAnalysis)?.ReleasePage();
                    (m_pageNameTbl[E_PAGE.E_VIEW] as PageViewer)?.ReleasePage();
                }

                // 各ページのファイル同期を停止
                m_vmPageMeas?.Exit();
                // Runs after the pages are released and before SavePages, so the view models stop
                // their file sync before their settings are written.
                m_vmPageAnalysis?.Exit();
                m_vmPageView?.Exit();

                // 終了時に設定ファイルを保存
                SavePages();
            }
            catch (Exception ex)
            {
                // Not rethrown and e.Cancel is left false, so on the final pass the window still
                // closes even if cleanup fails.
                m_wlog.LogErr(ex);
            }
        }

        // 最小化ボタン
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("TitleBar [Minimize] Click.");

            // Each title-bar button only sets WindowState; the layout work is then done in
            // Window_StateChanged.
            WindowState = System.Windows.WindowState.Minimized;
        }

        // 最大化ボタン
        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("TitleBar [Maximize] Click.");

            WindowState = System.Windows.WindowState.Maximized;
        }

        // 最大化状態から通常状態に戻す
        private void ButtonNormalize_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("TitleBar [Normalize] Click.");

            WindowState = System.Windows.WindowState.Normal;
        }

        // [toggleMeas / toggleAnalysis / toggleView] 画面のいずれかが選択された時の処理
        private void ToggleMenu_Click(object sender, RoutedEventArgs e)
        {
            // Relies on each toggle button in the menu being one of the keys in the page table.
            SwitchPage((ToggleButton)sender);
        }

        // 画面切り替え
        private void SwitchPage(ToggleButton clickTarget)
        {
            try
            {
                // Checks the clicked button and unchecks the others, so a click on an
                // already-checked button leaves it checked. A sender not in the table unchecks all
                // three and navigates nowhere.
                foreach (var pageButton in m_pageTbl)
                {
                    if (clickTarget == pageButton.Key)
                    {
                        pageButton.Key.IsChecked = true;

                        m_currentPage = pageButton.Value;

                        // Called once per click, for the single entry that matches.
                        ChangePage(pageButton.Value);
                    }
                    else
                    {
                        pageButton.Key.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        private void ChangePage(E_PAGE page)
        {
            // Throws KeyNotFoundException if SetupPages has not filled the table for this page.
            m_wlog.LogOpe("Change Page " + m_pageNameTbl[page].PageName + ".");

            // Every page object is both an IBasePage and a WPF Page, so the same table entry is
            // used for its name and for navigation.
            Page objPage = (Page)m_pageNameTbl[page];
            frameMain.Navigate(objPage);
        }


        // 画面変更による、フレームの幅・高さ更新
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each dimension is updated only when it changed, and the fixed chrome size is
            // subtracted from the new window size to get the frame size.
            double fix = 0;

            // This event could hold not changed.

            if (e.WidthChanged == true)
            {
                fix = GetFixFrameWidthSize();
                // Example: a 180-unit side menu and 1-unit left and right borders give fix = 182,
                // so a width of 1000 sets the frame to 818; a window narrower than the chrome is
                // clamped to 0.
                frameMain.Width = Math.Max(0, e.NewSize.Width - fix);
                // Keeps the scroll viewer the same size as the frame so it scrolls the page inside
                // the visible area.
                scrollViewerMain.Width = frameMain.Width;
            }

            if (e.HeightChanged == true)
            {
                fix = GetFixFrameHeightSize();
                frameMain.Height = Math.Max(0, e.NewSize.Height - fix);
                scrollViewerMain.Height = frameMain.Height;
            }
        }

        // 画面の縦サイズ変更時に設定する正しいフレームのサイズを取得する
        private double GetFixFrameHeightSize()
        {
            // タイトルバー + メニューバー + ウィンドウ上下の境界線
            double borderH = 0;
            // Example: a 30-unit menu bar, a 30-unit minimize button and 1-unit top and bottom
            // borders give 62 units taken from the window height.
            borderH += MenuBarBorder.ActualHeight;  // buttonMinimize.Height <= MenuBarBorder.ActualHeight
            // The title-bar height is taken from the minimize button's declared Height, not from
            // the title bar itself.
            borderH += buttonMinimize.Height;
            borderH += this.BorderThickness.Top;
            borderH += this.BorderThickness.Bottom;

            // Don't consider scroll bar height...

            return borderH;
        }

        // 画面の横サイズ変更時に設定する正しいフレームのサイズを取得する
        private double GetFixFrameWidthSize()
        {
            // サイドメニューのメニュー幅 + ウィンドウ左右の境界線
            double borderW = 0;
            // GridLength.Value is the numeric part of the column width, so this sum matches the
            // pixel width only while the column is set to a fixed width.
            borderW += gridColumnSideMenu.Width.Value;  // Default width is 180px
            borderW += this.BorderThickness.Left;
            borderW += this.BorderThickness.Right;

            // WPF binding VerticalScrollBarVisibility and horizontal ones.
            // so don't consider scroll bar width...

            return borderW;
        }

        // Show [AppSettingsWindow]
        private void AppSettingsMenu_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Click [AppSettings].");

            // App settings, communication, license and version dialogs are modal and owned by the
            // application main window; the editor and debug windows further down are modeless and
            // owned by this window.
            var window = new AppSettingsWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            window.ShowDialog();

            // The update of decimal separator is wait until close app.
            // So forcibly enforce application restart.
            ReflectChangeDecimalSeparator();
        }

        // デバイス接続
        private void CommunicationSettingsMenu_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Click [CommunicationSettings].");

            var window = new CommunicationSettingsWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            window.ShowDialog();

            // Called whatever the dialog returned, so the measurement page rechecks its connection
            // after every visit to communication settings.
            m_vmPageMeas.SwitchCtrlConnect();
        }

        // ライセンス
        private void LicenseMenu_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Click [License].");

            var window = new LicenseSettingsWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            window.ShowDialog();
        }

        // バージョン情報
        private void VersionMenu_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Click [Version].");

            var window = new VersionWindow()
            {
                Owner = Application.Current.MainWindow,
            };
            window.ShowDialog();
        }

        // 初期言語の設定
        private void SetDefaultLanguage()
        {
            // Called from Window_Loaded; without a DataContext there is no stored language to
            // apply, so the menu stays unchecked.
            if (DataContext == null)
            {
                m_wlog.LogErr("Not set DataContext.");
                return;
            }

            if (m_vm == null)
            {
                m_vm = (CMainViewModel)DataContext;
            }

            // NONE is treated like English, so a missing setting shows English checked; any other
            // value leaves both items unchecked.
            CLangSwitcher.E_LANG lang = m_vm.MainData.Language;

            switch (lang)
            {
                case CLangSwitcher.E_LANG.NONE :
                case CLangSwitcher.E_LANG.ENG :
                    menuItemLangEng.IsChecked = true;
                    m_vm.SelectLang(CLangSwitcher.E_LANG.ENG);
                    break;

                case CLangSwitcher.E_LANG.JPN :
                    menuItemLangJpn.IsChecked = true;
                    m_vm.SelectLang(CLangSwitcher.E_LANG.JPN);
                    break;
            }
        }

        // 言語の切り替え (Settings > Language)
        private void MenuItemLang_Click(object sender, RoutedEventArgs e)
        {
            // Any sender other than the Japanese item counts as English.
            CLangSwitcher.E_LANG lang = (sender == menuItemLangJpn) ? CLangSwitcher.E_LANG.JPN : CLangSwitcher.E_LANG.ENG;
            m_wlog.LogOpe("Click [Language " + lang + "].");

            // Only one language item stays checked.
            menuItemLangEng.IsChecked = (lang == CLangSwitcher.E_LANG.ENG);
            menuItemLangJpn.IsChecked = (lang == CLangSwitcher.E_LANG.JPN);
            // Runs even when the chosen language is already active.
            m_vm.SelectLang(lang);
        }

        // 計測設定を保存
        private void MenuItemSaveMeas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog starts in the shared last-used folder and suggests a fixed file name.
                SaveFileDialog dlg = new SaveFileDialog
                {
                    FileName = "MeasSettings.xml",
                    InitialDirectory = m_settingSaveFolder,
                    Filter = "xml file (*.xml)|*.xml",
                    Title = GetResourceDictionaryString(RESDICKEY_SAVE_MEAS_SETS_DLG_TITLE),
                    DefaultExt = ".xml",
                    RestoreDirectory = true, // ダイアログを表示したディレクトリを記憶する
                    OverwritePrompt = true, // 既存のファイル名を指定した場合に上書き確認を表示する
                    CheckPathExists = true, // 存在しないパスが指定された場合に警告を表示する
                };
                if (dlg.ShowDialog() == true)
                {
                    // The folder is remembered as soon as a path is picked, even if the write
                    // below fails.
                    m_settingSaveFolder = Path.GetDirectoryName(dlg.FileName);
                    DataMeasCondition measCondition = new DataMeasCondition();
                    // A freshly constructed DataMeasCondition is what gets written; WriteXml
                    // returns false on failure, which gets a specific message, while exceptions
                    // get the generic internal-error message.
                    if (measCondition.WriteXml(dlg.FileName) == false)
                    {
                        ShowErrorMessage(CGMsgId.ERR_MEAS_CONDITIONS_SAVE);
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        // 計測設定を開く
        private void MenuItemLoadMeas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog()
                {
                    FileName = "MeasSettings.xml",
                    InitialDirectory = m_settingSaveFolder,
                    Filter = "xml file (*.xml)|*.xml",
                    Title = GetResourceDictionaryString(RESDICKEY_LOAD_MEAS_SETS_DLG_TITLE),
                    DefaultExt = ".xml",
                    RestoreDirectory = true, // ダイアログを表示したディレクトリを記憶する
                    CheckPathExists = true, // 存在しないパスが指定された場合に警告を表示する
                };
                if (dlg.ShowDialog() == true)
                {
                    // As with save, the folder is remembered before the read is tried.
                    m_settingSaveFolder = Path.GetDirectoryName(dlg.FileName);
                    DataMeasCondition measCondition = new DataMeasCondition();
                    // On a read failure nothing further happens; on success the loaded conditions
                    // are sent to the device and then stored as the app's settings file, in that
                    // order.
                    if (measCondition.ReadXml(dlg.FileName) == false)
                    {
                        ShowErrorMessage(CGMsgId.ERR_MEAS_CONDITIONS_LOAD);
                    }
                    else
                    {
                        (bool ret, E_DEV_CMD_ERR err) = m_vmPageMeas.SetDevParam();
                        // ERR_NOT_CONN is left silent, so loading conditions with no device
                        // attached still counts as success and the settings file is still written.
                        if ((ret == false) && (err != E_DEV_CMD_ERR.ERR_NOT_CONN))
                        {
                            CMessageBox.ShowErrorMessage(CGMsgId.ERR_UPDATE_SETUP, m_wlog);
                        }

                        // A failure to write the local settings file is only logged, with no
                        // message to the user, after the device has already been updated.
                        if (measCondition.MeasSetups.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING)) == false)
                        {
                            m_wlog.LogErr("Failed save measure settings file. (" + CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING) + ")");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }


        /// <summary>
        /// Copies IsMeasuring into the main view model's flags, so the main menu and the analysis
        /// page are disabled while a measurement runs and enabled again when it stops.
        /// </summary>
        private void ObservePropertyChangedPageMeas(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // nameof gives "IsMeasuring", so only that property's change notifications act
                // here.
                if (e.PropertyName == nameof(m_vmPageMeas.IsMeasuring))
                {
                    m_vm.IsDisableMainMenu = m_vmPageMeas.IsMeasuring;
                    m_vm.IsDisableAnalysis = m_vmPageMeas.IsMeasuring;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                // Rethrown into the view model's PropertyChanged raise after logging.
                throw;
            }
        }


        private void ObservePropertyChangedDeviceStatInfo(object sender, PropertyChangedEventArgs e)
        {
        }


        // 小数点設定の通貨(小数点)が変更されたら、再起動することを促す
        private void ReflectChangeDecimalSeparator()
        {
            // IsChangeApp reports whether the decimal separator changed; if not, nothing else
            // happens.
            if (CDecimalSeparator.IsChangeApp() == false)
            {
                return;
            }

            CMessageBox.ShowInfoMessage(CGMsgId.MSG_CHANGE_DECIMAL_SEPARATOR);

            // The info message is modal, so the restart happens only after the user dismisses it.
            App.RestartApplication();
        }

        /// <summary>
        /// Looks up the text for a message id, or uses "unknown error." when none is found, and
        /// adds explain on a new line if given; e.g. code X with explain "path" shows X's text
        /// followed by a line with "path".
        /// </summary>
        private void ShowErrorMessage(string code, string explain = "")
        {
            String strMsg = m_msg.GetMessage(code);
            if (String.IsNullOrEmpty(strMsg))
            {
                strMsg = "unknown error.";
            }
            if (!String.IsNullOrEmpty(explain))
            {
                strMsg += Environment.NewLine + explain;
            }

            // 掘りぬいていないため、こちらを呼ぶ
            CMessageBox.ShowErrorMessageLowLevel(strMsg);
        }


        private void ResourceDictionaryEditorMenu_Click(object sender, RoutedEventArgs e)
        {
            // このアプリ用のリソースディクショナリファイルを編集するウィンドウを開く
            // 本体プロセスの言語の再現性が若干下がる。

            var window = new ResourceDictionaryEditorWindow
            {
                Owner = this,
            };

            // Modeless and owned by this window, so it stays above the main window and closes with
            // it, while both remain usable.
            window.Show();
        }

        private void LcrTypeSetMenu_Click(object sender, RoutedEventArgs e)
        {
            var window = new LcrTypeWindow
            {
                Owner = this,
            };

            window.Show();
        }

        private void DispLicenseCheckerMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the license debug window through ShowLicenseDebugWindow.
            ShowLicenseDebugWindow();
        }

        private void ShowLicenseDebugWindow()
        {
            var window = new SlurryImpedMeasApp.DebugTools.LicenseDebugWindow
            {
                Owner = this,
            };

            // Modeless, owned by this window like the other tool windows.
            window.Show();
        }


        // Change use or unuse dummy device
        private void UseDummyDeviceMenu_Click(object sender, RoutedEventArgs e)
        {
            // Page settings are saved before the device mode changes, so the current settings are
            // on disk before the switch.
            SavePages();
            m_vm.ChangeDummyDevice();
        }


        // set margin to grid and all inner page
        // margin depend on window.WindowState
        private void SetWindowMargin(Thickness margin)
        {
            // The grid gets the margin as given; each page gets the sums of the opposite sides as
            // right and bottom margins, e.g. 7 on every side gives a page margin of (0, 0, 14,
            // 14).
            gridMain.Margin = margin;

            // SetupPages must have filled the page table before any state change reaches here;
            // null pages are skipped.
            foreach (Page page in m_pageNameTbl.Values)
            {
                if (page != null)
                {
                    page.Margin = new Thickness(0, 0, margin.Left + margin.Right, margin.Top + margin.Bottom);
                }
            }
        }

        // Initialize Window Bounds (see base application window object)
        private void InitializeWindowBounds()
        {
            // Window size (Store Value)
            double width = CGDefine.DEFAULT_WINDOW_WIDTH;
            // Uses the default size instead of a stored one and centres the window on the primary
            // screen's working area.
            double height = CGDefine.DEFAULT_WINDOW_HEIGHT;
            double left = 0.0;
            double top = 0.0;

            // 画面中央に表示する
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

            // Example: a default width of 1280 in a working area starting at X = 0 with width 1920
            // gives left = (1920 - 1280) / 2 = 320. If the default does not fit, that axis stays
            // at 0.
            if (width < workingArea.Width)
            {
                left = workingArea.X + (workingArea.Width - width) / 2.0;
            }
            if (height < workingArea.Height)
            {
                top = workingArea.Y + (workingArea.Height - height) / 2.0;
            }

            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;
        }

        // Recover Window Bounds from AppIni
        private void RecoverWindowBounds(CAppIni appIni)
        {
            // Applies the stored state, size and position, falling back to defaults for non-finite
            // values, and then shifts the window so it fits on the screen it overlaps most.
            WindowState = appIni.WindowState;

            // Check window size
            double width = appIni.WindowWidth;
            double height = appIni.WindowHeight;
            double left = appIni.WindowLeft;
            double top = appIni.WindowTop;
            // A single NaN or infinite value resets all four values, so a mix of stored and
            // default values is never used.
            if (double.IsNaN(width) || double.IsNaN(height) || double.IsNaN(left) || double.IsNaN(top) ||
                double.IsInfinity(width) || double.IsInfinity(height) || double.IsInfinity(left) || double.IsInfinity(top))
            {
                width = CGDefine.DEFAULT_WINDOW_WIDTH;
                height = CGDefine.DEFAULT_WINDOW_HEIGHT;
                left = top = 0;
            }

            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;

            // adjust offset
            var screen = this.CalcWindowOffset(this, out int offsetX, out int offsetY);
            // A window larger than the chosen working area cannot be moved to fit, so it is shrunk
            // to the default size and the offset is computed again; that second call's returned
            // screen is ignored.
            if (screen.WorkingArea.Width < this.Width || screen.WorkingArea.Height < this.Height)
            {
                this.Width = CGDefine.DEFAULT_WINDOW_WIDTH;
                this.Height = CGDefine.DEFAULT_WINDOW_HEIGHT;
                this.CalcWindowOffset(this, out offsetX, out offsetY);
            }
            // Example: a working area from 0 to 1920 and a 400-wide window at left 1800 give
            // offsetX = -280, so Left becomes 1520.
            Left += offsetX;
            Top += offsetY;
        }

        // Save Window Bounds to AppIni
        private void SaveWindowBounds(CAppIni appIni)
        {
            // Stores the pre-minimize state when minimized, so the window does not reopen
            // minimized.
            appIni.WindowState = (WindowState.Minimized == this.WindowState) ? m_stateBeforeMinimized : WindowState;

            // RestoreBounds is the normal-state rectangle, so a maximized window saves the size it
            // will return to, not the full-screen size.
            var rectRestore = RestoreBounds;
            appIni.WindowWidth = rectRestore.Width;
            appIni.WindowHeight = rectRestore.Height;
            appIni.WindowLeft = rectRestore.Left;
            appIni.WindowTop = rectRestore.Top;
        }

        /// <summary>
        /// Calculate the offset so that the window does not protrude from the display.
        /// </summary>
        /// <param name="window">target window</param>
        /// <param name="offsetX">position offset value from left edge (minus)</param>
        /// <param name="offsetY">position offset value from top edge (minus)</param>
        /// <returns>Screen target of calculation</returns>
        private System.Windows.Forms.Screen CalcWindowOffset(Window window, out int offsetX, out int offsetY)
        {
            // targeting screen
            var screen = this.GetOptimalScreen(window);

            // ウィンドウ表示可能範囲 (左上余白位置、幅、高さ)
            var marginsWindowWorkingArea = screen.WorkingArea;

            // ウィンドウ位置 (左上位置、幅、高さ)
            var rectWindow = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);

            // ウィンドウ移動可能範囲 (左上基準位置、幅、高さ)
            var rectWindowWorkingArea = new System.Drawing.Rectangle(0, 0,
                marginsWindowWorkingArea.Width - rectWindow.Width,
                marginsWindowWorkingArea.Height - rectWindow.Height);

            // ウィンドウ移動可能範囲を元にした、ウィンドウ位置 (ウィンドウ移動可能範囲全体での左上基準位置)
            int windowLeft = rectWindow.Left - marginsWindowWorkingArea.Left;
            // Converts the window position to coordinates relative to the working area's top-left
            // corner.
            int windowTop = rectWindow.Top - marginsWindowWorkingArea.Top;

            // 左方向にウィンドウをずらす量
            int offsetLeft =
                (windowLeft < rectWindowWorkingArea.Left) ? windowLeft :                            // ウィンドウ左側が見切れている場合
                (rectWindowWorkingArea.Right < windowLeft) ? windowLeft - rectWindowWorkingArea.Right : // ウィンドウ右側が見切れている場合
                0;                                                                                  // 見切れていない場合
            // 上方向にウィンドウをずらす量
            int offsetTop =
                (windowTop < rectWindowWorkingArea.Top) ? windowTop :                                   // ウィンドウ上側が見切れている場合
                (rectWindowWorkingArea.Bottom < windowTop) ? windowTop - rectWindowWorkingArea.Bottom : // ウィンドウ下側が見切れている場合
                0;                                                                                      // 見切れていない場合

            // Negated so callers can add the offsets straight to Left and Top.
            offsetX = -offsetLeft;
            offsetY = -offsetTop;

            return screen;
        }

        /// <summary>
        /// 画面位置補正テスト
        /// </summary>
        /// <param name="window">対象のウィンドウ</param>
        private void CalcWindowOffsetTest(Window window)
        {
            // Computes the offset for this window and writes to the console whether each corner of
            // the passed window lies in the chosen working area, marked ○ or × in a small box
            // drawing. The window parameter is used only for the corner check.
            var screen = this.CalcWindowOffset(this, out int x, out int y);

            // ウィンドウ表示可能範囲 (左上余白位置、幅、高さ)
            var marginsWindowWorkingArea = screen.WorkingArea;

            // ウィンドウ位置 (左上位置、幅、高さ)
            var rectWindow = new System.Drawing.Rectangle(
                (int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);

            // マークロード

            bool isJointLeftTop = marginsWindowWorkingArea.Contains(rectWindow.Left, rectWindow.Top);
            bool isJointRightTop = marginsWindowWorkingArea.Contains(rectWindow.Right, rectWindow.Top);
            bool isJointLeftBottom = marginsWindowWorkingArea.Contains(rectWindow.Left, rectWindow.Bottom);
            bool isJointRightBottom = marginsWindowWorkingArea.Contains(rectWindow.Right, rectWindow.Bottom);

            string markLeftTop = isJointLeftTop ? "○" : "×";
            string markRightTop = isJointRightTop ? "○" : "×";
            string markLeftBottom = isJointLeftBottom ? "○" : "×";
            string markRightBottom = isJointRightBottom ? "○" : "×";

            Console.WriteLine("");
            Console.WriteLine("Screen DeviceName : " + screen.DeviceName);
            Console.WriteLine(string.Format("Offset : ({0: 0000;-0000}, {1: 0000;-0000})", x, y));
            Console.WriteLine($"{markLeftTop}──────────{markRightTop}");
            Console.WriteLine($"├──────────┤");
            Console.WriteLine($"│                    │");
            Console.WriteLine($"│                    │");
            Console.WriteLine($"{markLeftBottom}──────────{markRightBottom}");
        }

        // WindowからOptimalなスクリーンを取得する
        private System.Windows.Forms.Screen GetOptimalScreen(Window window)
        {
            // The two overloads only truncate the window's bounds to integers and pass them on to
            // the Rectangle version.
            return GetOptimalScreen((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
        }
        // x, y, width, heightからOptimalなスクリーンを取得する
        private System.Windows.Forms.Screen GetOptimalScreen(int windowLeft, int windowTop, int windowWidth, int windowHeight)
        {
            return GetOptimalScreen(new System.Drawing.Rectangle(windowLeft, windowTop, windowWidth, windowHeight));
        }
        // Rectangleからを含むScreenから最も大きいエリアを占めているスクリーンを取得する
        private System.Windows.Forms.Screen GetOptimalScreen(System.Drawing.Rectangle windowBounds)
        {
            // Starts with the primary screen, so a window outside every working area keeps the
            // primary screen.
            var currentScreen = System.Windows.Forms.Screen.PrimaryScreen;
            long maxArea = 0;
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var screenWindowArea = System.Drawing.Rectangle.Intersect(screen.WorkingArea, windowBounds);
                // Computed as long so the product of two large int sides does not overflow. An
                // empty intersection gives 0, and a strictly larger area is needed to switch, so
                // on a tie the first screen listed wins.
                var area = (long)screenWindowArea.Width * screenWindowArea.Height;
                if (maxArea < area)
                {
                    maxArea = area;
                    currentScreen = screen;
                }
            }
            return currentScreen;
        }

        /// <summary>
        /// Page ids used as keys in both page tables; E_MEAS is the start page and the page
        /// ClearPage returns to.
        /// </summary>
        private enum E_PAGE
        {
            E_MEAS = 0,
            E_ANALYSIS = 1,
            E_VIEW = 2,
        }
    }
}
