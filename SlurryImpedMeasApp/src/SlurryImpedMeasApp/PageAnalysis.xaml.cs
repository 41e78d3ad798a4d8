/*
 * Hosts the analysis page for impedance measurement CSV files: users add files by dialog or
 * drag-and-drop, tick them in a grid, tune analysis settings and export or chart each analysis
 * row. Every handler delegates the real work to the view model passed to the constructor, whose
 * AnalysisData holds the file list, the analysis settings and the result table. Loading runs
 * InitPage once per instance and then checks the license. Settings changes come back through
 * PropertyChanged and drive which initial-value input boxes are shown. File additions run on a
 * worker thread while LoadingMeasFile is true, and the flag is cleared again on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


using DS.LogSpace;
using DS.Tools;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static SlurryImpedMeasApp.DataPageViewer;
using WpfCustomControl;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Interaction logic for PageAnalysis.xaml
    /// </summary>
    public partial class PageAnalysis : BasePage,IBasePage
    {
        /// <summary>
        /// Fixed display name, the same for every instance.
        /// </summary>
        public String PageName => "Page Analysis";
        
        /// <summary>
        /// Application-wide logger, used only by the constructor's catch block because m_wlog may
        /// not exist yet when that block runs.
        /// </summary>
        private ILocalLog m_log = null;
        /// <summary>
        /// Logger tagged with this class name and the APP log; every handler writes its operation
        /// and error entries here.
        /// </summary>
        private CLocalLogWrapper m_wlog = null;
        /// <summary>
        /// Stays null after the parameterless constructor, which is why InitPage and the
        /// chart-range handlers check it for null before use.
        /// </summary>
        private CPageAnalysisViewModel m_vm = null;

        /// <summary>
        /// Set by InitPage so chart setup and the first settings sync run once, even if the page
        /// raises Loaded more than once.
        /// </summary>
        private bool m_isInitialized = false;

        //選択されている場合にチェックのオンオフを切り替えない列（順序無視される）
        private readonly int[] NOT_SWITCH_CHECKED_COLUMNS_MEAS_RESULT = { 0, 3 };

        /// <summary>
        /// Filled with the runtime type name in the constructor; a readonly field may still be
        /// assigned there.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// Threshold for the wait cursor: 9 selected CSV files keep the normal cursor, while 10 or
        /// more switch to Cursors.Wait.
        /// </summary>
        private const int WAIT_CURSOR_FILE_NUM = 10;
        
        /// <summary>
        /// Passed to CapturePopup.DispTimeMs in the constructor.
        /// </summary>
        private const int IMAGE_CAPTURE_POPUP_DISP_TIME_MS = 2000;
        
        public PageAnalysis()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Used with a real view model; it must be a CPageAnalysisViewModel, and anything else
        /// fails the cast below.
        /// </summary>
        public PageAnalysis(object vm)
        {
            // A null view model is rejected before any control is built.
            if (vm == null)
            {
                throw new ArgumentNullException("CPageAnalysisViewModel (PageAnalysis view model) is NULL.");
            }

            LOG_MOD_NAME = GetType().Name;
            m_log = App.LogManager.App;

            try
            {
                // Runs before the view model is stored, so named controls exist when later steps
                // touch them.
                InitializeComponent();

                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME,
                                              new E_LOG_ID[] {E_LOG_ID.APP,});
                // An object of another type throws InvalidCastException here; the catch below logs
                // it and rethrows it.
                m_vm = (CPageAnalysisViewModel)vm;
                DataContext = vm;
                CapturePopup.DispTimeMs = IMAGE_CAPTURE_POPUP_DISP_TIME_MS;

                // Subscribing here keeps the input-box visibility and the cutoff frequency in step
                // with later edits to the settings.
                m_vm.AnalysisData.AnlsSettings.PropertyChanged += AnlsSettingsPropertyObservePropertyChanged;

                //デバッグ用表示　設定有効化
                DebugSetting();
            }
            catch (Exception e)
            {
                m_log.Err(LOG_MOD_NAME, e);
                throw;
            }
        }
        /// <summary>
        /// Tells the view model to exit; the subscription made in the constructor is not removed
        /// here.
        /// </summary>
        public void ReleasePage()
        {
            m_vm.Exit();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Load [PageAnalysis]");
            // Runs before the license check, so the chart is already set up even when the license
            // check then clears the page.
            InitPage();
            
            E_LICENSE_ERR ret;
            // On failure the error code is logged, a message is shown and the top window clears
            // its page, so the user cannot keep working here.
            if (!CGFunc.CheckLicense(out ret))
            {
                m_wlog.LogErr($"Failed activate license.({ret})");
                CMessageBox.ShowErrorMessage("ERR000-004");
                App.TopWindow.ClearPage();
                return;
            }
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe($"Unload [PageAnalysis]");
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }
        /// <summary>
        /// Copies the header box state, which may be true, false or null, onto every measurement
        /// file item.
        /// </summary>
        private void DataGridMeasCsvHeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Meas csv list check box].");
                CheckBox checkBox = sender as CheckBox;
                foreach (var item in m_vm.AnalysisData.MeasFiles.Items)
                {
                    item.IsChecked = checkBox.IsChecked;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
        private void MeasListHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Meas csv list check box].");
                // Ignores senders that are not CheckBox controls.
                if (!(sender is CheckBox checkBox))
                {
                    return;
                }
                // Only an explicit true checks all items; false and also null (an indeterminate
                // three-state box) take the else branch.
                if (checkBox.IsChecked == true)
                {
                    m_vm.AnalysisData.MeasFiles.SetAllChecked(true);
                }
                else
                {
                    // Forcing false stops an indeterminate header from being shown while every
                    // item is unchecked.
                    checkBox.IsChecked = false;
                    m_vm.AnalysisData.MeasFiles.SetAllChecked(false);

                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
        private void MeasFileSelectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Select Files].");
                string title = CGFunc.GetResourceDictionaryString("AnalysisPage.Dialog.OpenMeasFiles.Title");
                string defDir = string.Empty;
                string filter = "Measurement Files (*.csv)|*.csv|All Files (*.*)|*.*";

                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Multiselect = true,
                    Title = title,
                    InitialDirectory = defDir,
                    Filter = filter
                };

                // Cancel or closing the dialog ends the handler without changes.
                if (dialog.ShowDialog() != true) { return; }
                // The All Files filter can still return other types, so only .csv paths are kept;
                // if none remain nothing happens.
                string[] csvFileNames = CTools.FilterFileExtension(dialog.FileNames, ".csv");
                if (csvFileNames.Length == 0) { return; }
                //ファイル数が多い場合待機カーソル表示
                if (WAIT_CURSOR_FILE_NUM <= csvFileNames.Length)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }

                //上限チェック
                if (!m_vm.AnalysisData.CanAddMeasurementResults(csvFileNames))
                {
                    m_wlog.LogErr("Error measurement result list has exceeded its limit.");
                    CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_ANA_REGIST_MEAS_CSV_MAX);
                    return;
                }
                
                //追加中はファイル選択不可にする
                m_vm.LoadingMeasFile = true;

                // Files are added on a worker thread; an exception stops the loop, so files after
                // the failing one are not added, and the error is logged and shown.
                Task.Run(() =>
                {
                    try
                    {
                        //計測ファイルを追加する
                        foreach (string filePath in csvFileNames)
                        {
                            m_vm.AnalysisData.MeasFiles.AddFile(filePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_wlog.LogErr(ex);
                        CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    }
                    finally
                    {
                        // The flag is reset through the dispatcher because this code runs on a
                        // pool thread, not the UI thread.
                        Application.Current.Dispatcher.Invoke(() => m_vm.LoadingMeasFile = false);
                    }
                });
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
            finally
            {
                // Runs once the worker has been queued or the handler returned early, not after
                // the files are added.
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Finds the grid row that contains the clicked delete button and removes the matching file
        /// by its row index.
        /// </summary>
        private void DeleteMeasCsvButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Delete Meas csv].");

                ImageButton button = sender as ImageButton;
                if (button == null)
                {
                    return;
                }
                DataGridRow row = WpfControlHelper.FindVisualParent<DataGridRow>(button);
                if (row == null)
                {
                    return;
                }
                // The path is read before the delete, because after it the same index refers to
                // another item or to none.
                string path = m_vm.AnalysisData.MeasFiles.Items[row.GetIndex()].Path;
                m_vm.AnalysisData.MeasFiles.DeleteFile(row.GetIndex());
                m_wlog.LogInf("Delete measurement csv.(" + path + ")");
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
        private void plotNyquist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the Nyquist plot resets all its axes.
            plotNyquist.ResetAllAxes();
        }
        private void MeasFileListRectangle_Drop(object sender, DragEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Drop measurement csv files.");

                // Drops that carry no file list are ignored.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    //complete path
                    string[] cFilePath = (string[])e.Data.GetData(DataFormats.FileDrop);
                    string[] csvFileNames = CTools.FilterFileExtension(cFilePath, ".csv");
                    if (csvFileNames.Length == 0) { return; }
                    //ファイル数が多い場合待機カーソル表示
                    if (WAIT_CURSOR_FILE_NUM <= csvFileNames.Length)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }

                    //上限チェック
                    if (!m_vm.AnalysisData.CanAddMeasurementResults(csvFileNames))
                    {
                        m_wlog.LogErr("Error measurement result list has exceeded its limit.");
                        CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_ANA_REGIST_MEAS_CSV_MAX);
                        return;
                    }
                    //追加中はファイル選択不可にする
                    m_vm.LoadingMeasFile = true;

                    // Same background add as the file dialog: logging and a message on failure,
                    // and the flag is reset on the UI thread.
                    Task.Run(() =>
                    {
                        try
                        {
                            foreach (string filePath in csvFileNames)
                            {
                                m_vm.AnalysisData.MeasFiles.AddFile(filePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_wlog.LogErr(ex);
                            CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                        }
                        finally
                        {
                            Application.Current.Dispatcher.Invoke(() => m_vm.LoadingMeasFile = false);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        private void MeasFileListRectangle_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Shows the copy cursor only for file drops and marks the event handled so the drop
            // target's default handling does not override the effect.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Lets a click anywhere in a measurement row toggle its check box, except in the excluded
        /// columns.
        /// </summary>
        private void DataGridMeasFileList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //解析中
                if (m_vm.AnalysisData.IsAnalyzing)
                {
                    return;
                }

                DataGrid grid = sender as DataGrid;
                Point pnt = e.GetPosition(grid);

                //行取得
                var row = grid.GetDataGridObject<DataGridRow>(pnt);
                if (row == null)
                {
                    return;
                }
                int index = row.GetIndex();
                //セル取得
                DataGridCell dgCell = grid.GetDataGridObject<DataGridCell>(pnt);
                if (dgCell == null)
                {
                    return;
                }
                // DisplayIndex is the column's on-screen position, so the exclusion list follows
                // the columns as they are currently ordered.
                int column = dgCell.Column.DisplayIndex;
                //チェックを入れない列（無視して Preview で入れたチェックボックスを戻したい）
                if (NOT_SWITCH_CHECKED_COLUMNS_MEAS_RESULT.Contains(column))
                {
                    return;
                }

                //チェックボックスのオンオフを逆にする
                if (row.Item is DataFileMeasProperty item)
                {
                    //null の場合は変更しない
                    item.IsChecked = item.IsChecked == null ? null : item.IsChecked == false;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Exports one analysis row to a CSV path chosen by the user and, on success, also adds
        /// that result to the viewer.
        /// </summary>
        private void AnaFileListTable_ExportButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Export Selected Items].");

                // No dialog is opened if the view model's license check fails.
                if (!m_vm.CheckLicense())
                {
                    return;
                }

                ImageButton button = sender as ImageButton;
                if (button == null)
                {
                    return;
                }
                // Walks up the visual tree from the button to its row, then takes the bound
                // analysis item.
                DataGridRow row = WpfControlHelper.FindVisualParent<DataGridRow>(button);
                if (row == null)
                {
                    return;
                }
                //エクスポート
                DataFileAnalysisProperty data = row.Item as DataFileAnalysisProperty;
                if (data == null)
                {
                    return;
                }

                #region SaveDialog

                // The dialog title comes from the message table and the file name is proposed by
                // the view model.
                string title = App.AppMessage.GetMessage(CGMsgId.MSG_ANA_PROMPT_ANACSV_FILE_NAME);
                var dlg = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "csv file (*.csv)|*.csv",
                    Title = title,
                    FileName = m_vm.ExportCsvDefaultName(data),
                    DefaultExt = ".csv",
                    RestoreDirectory = false,
                    OverwritePrompt = false,
                    CheckPathExists = true
                };
                #endregion SaveDialog

                if (dlg.ShowDialog() == true)
                {
                    string path = dlg.FileName;
                    
                    //CSV出力する
                    if (!m_vm.ExportCsv(data, path))
                    {
                        m_wlog.LogErr("Failed save analysis csv file.(" + path + ")");
                        CMessageBox.ShowErrorMessage(CGMsgId.ERR_ANA_FAILED_SAVE_ANA_CSV);
                    }
                    else
                    {
                        E_ERR_CD errCd = E_ERR_CD.SUCCESS;
                        // The viewer step has its own try, so a failure there is reported after
                        // the CSV has already been written.
                        try
                        {
                            // Asks for room for one entry, matching the single-item list passed to
                            // AddAnalysisCopy.
                            if (App.PageViewerSetting.CanAddAnalysis(1))
                            {
                                errCd = App.PageViewerSetting.AddAnalysisCopy(new List<DataFileAnalysisProperty>() { data }, path);
                                //エラーハンドリング
                                m_vm.HandlingErrorAddAnalysisResultToViewer(errCd);
                            }
                            else
                            {
                                m_wlog.LogErr("Error Analysis result list has exceeded its limit.");
                                CMessageBox.ShowErrorMessage(CGMsgId.ERR_VIEWER_ADD_LIMITED_LIST);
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
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Finds the row that holds the clicked chart button and asks the view model to show that
        /// row's analysis data; it has no try/catch, so exceptions escape the handler.
        /// </summary>
        private void AnaFileListTable_ChartButtonClick(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button == null)
            {
                return;
            }
            DataGridRow row = WpfControlHelper.FindVisualParent<DataGridRow>(button);
            if (row == null)
            {
                return;
            }
            DataFileAnalysisProperty data = row.Item as DataFileAnalysisProperty;
            if (data == null)
            {
                return;
            }
            //表示
            m_vm.DispChart(data);
        }

        /// <summary>
        /// Reacts only to the three settings that affect this page: the relaxation count or
        /// initial-value mode refresh the input boxes, and the cutoff mode recomputes the
        /// frequency.
        /// </summary>
        private void AnlsSettingsPropertyObservePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DataAnlsSettings.RelaxationNumMode):
                case nameof(DataAnlsSettings.InitValue):
                    {
                        //プロパティを監視
                        UpdateRelaxationNumMode(m_vm.AnalysisData.AnlsSettings.RelaxationNumMode, m_vm.AnalysisData.AnlsSettings.InitValue);
                        break;
                    }
                case nameof(DataAnlsSettings.CutoffMode):
                    {
                        //プロパティを監視
                        m_vm.ModifyFrequency();
                        break;
                    }
                default:
                    return;
            }
        }

        private void AnalysisPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // A resize pushes the new chart range into the view model as well.
                m_vm?.UpdateChartRange(isUpdateViewModel: true);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        private void plotNyquist_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                //viewmodelに更新（色々更新しすぎると UI が反応しない）
                m_vm?.UpdateChartRange(isUpdateViewModel: false);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }
        
        /// <summary>
        /// Shows the timed popup, then copies the Nyquist plot to the clipboard; errors are only
        /// logged.
        /// </summary>
        private void buttonAnaCaptureWaveforms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Capture Wave Forms button].");

                CapturePopup.Disp();
                CCaptureControl.SaveChartToClipBoard(plotNyquist);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        private void InitPage()
        {
            // Skipped when there is no view model or when setup has already run.
            if (m_vm != null && !m_isInitialized)
            {
                m_vm.InitChart();
                m_isInitialized = true;
                
                // Syncs the input boxes with the saved settings, because the PropertyChanged
                // handler only reacts to later changes.
                UpdateRelaxationNumMode(m_vm.AnalysisData.AnlsSettings.RelaxationNumMode, m_vm.AnalysisData.AnlsSettings.InitValue);
                //カットオフ周波数更新
                m_vm.ModifyFrequency();
                //手入力 OFF の場合は「初期値欄」を灰色表示にする。
                if (!App.AppIni.Analysis_EnableInitManual)
                {
                    comboBoxInitValueAnls.IsEnabled = false;
                    //初期値を自動にする
                    m_vm.AnalysisData.AnlsSettings.InitValue = E_ANA_INIT_VALUE.AUTO;
                }
            }
        }
        
        /// <summary>
        /// 緩和過程の数を更新（UI）
        /// </summary>
        /// <param name="mode"></param>
        private void UpdateRelaxationNumMode(E_ANA_RELAXATION_PROCESS_NUM mode, E_ANA_INIT_VALUE initValue)
        {
            //初期値が自動の場合
            if (initValue == E_ANA_INIT_VALUE.AUTO)
            {
                //すべての初期値入力欄を非表示にする
                CircuitDCRInputBox.Visibility = Visibility.Hidden;
                Circuit1InputBox.Visibility   = Visibility.Hidden;
                Circuit2InputBox.Visibility   = Visibility.Hidden;
                Circuit3InputBox.Visibility   = Visibility.Hidden;
                Circuit4InputBox.Visibility   = Visibility.Hidden;

                //すべての値を初期化する
                m_vm.AnalysisData.AnlsSettings.DCR.Value = double.NaN;
                m_vm.AnalysisData.AnlsSettings.Circuit1.Initialize();
                m_vm.AnalysisData.AnlsSettings.Circuit2.Initialize();
                m_vm.AnalysisData.AnlsSettings.Circuit3.Initialize();
                m_vm.AnalysisData.AnlsSettings.Circuit4.Initialize();
                return;
            }

            //自動以外の場合はDCR入力欄を表示し、緩和過程の数に応じて入力欄を切り替える
            CircuitDCRInputBox.Visibility = Visibility.Visible;
            switch (mode)
            {
                case E_ANA_RELAXATION_PROCESS_NUM.ONE:
                    Circuit1InputBox.Visibility = Visibility.Visible;
                    Circuit2InputBox.Visibility = Visibility.Hidden;
                    Circuit3InputBox.Visibility = Visibility.Hidden;
                    Circuit4InputBox.Visibility = Visibility.Hidden;
                    // Hidden circuits are re-initialized so values typed for a larger count are
                    // not left behind.
                    m_vm.AnalysisData.AnlsSettings.Circuit2.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit3.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit4.Initialize();
                    break;
                case E_ANA_RELAXATION_PROCESS_NUM.TWO:
                    Circuit1InputBox.Visibility = Visibility.Visible;
                    Circuit2InputBox.Visibility = Visibility.Visible;
                    Circuit3InputBox.Visibility = Visibility.Hidden;
                    Circuit4InputBox.Visibility = Visibility.Hidden;
                    m_vm.AnalysisData.AnlsSettings.Circuit3.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit4.Initialize();
                    break;
                case E_ANA_RELAXATION_PROCESS_NUM.THREE:
                    Circuit1InputBox.Visibility = Visibility.Visible;
                    Circuit2InputBox.Visibility = Visibility.Visible;
                    Circuit3InputBox.Visibility = Visibility.Visible;
                    Circuit4InputBox.Visibility = Visibility.Hidden;
                    m_vm.AnalysisData.AnlsSettings.Circuit4.Initialize();
                    break;
                case E_ANA_RELAXATION_PROCESS_NUM.FOUR:
                    Circuit1InputBox.Visibility = Visibility.Visible;
                    Circuit2InputBox.Visibility = Visibility.Visible;
                    Circuit3InputBox.Visibility = Visibility.Visible;
                    Circuit4InputBox.Visibility = Visibility.Visible;
                    break;
                // An automatic relaxation count cannot take manual values, so all boxes are
                // hidden, all circuits reset and the initial value forced back to AUTO.
                case E_ANA_RELAXATION_PROCESS_NUM.AUTO:
                    Circuit1InputBox.Visibility = Visibility.Hidden;
                    Circuit2InputBox.Visibility = Visibility.Hidden;
                    Circuit3InputBox.Visibility = Visibility.Hidden;
                    Circuit4InputBox.Visibility = Visibility.Hidden;
                    m_vm.AnalysisData.AnlsSettings.Circuit1.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit2.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit3.Initialize();
                    m_vm.AnalysisData.AnlsSettings.Circuit4.Initialize();
                    //初期値がAUTO以外の場合はAUTOに戻す
                    if (m_vm.AnalysisData.AnlsSettings.InitValue != E_ANA_INIT_VALUE.AUTO)
                    {
                        // If the setter raises PropertyChanged, the handler calls this method
                        // again with AUTO, which takes the first branch.
                        m_vm.AnalysisData.AnlsSettings.InitValue = E_ANA_INIT_VALUE.AUTO;
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Hides the debug grid and the registration-count text block.
        /// </summary>
        private void DebugSetting()
        {
            DebugGrid.Visibility = Visibility.Hidden;
            TextBlockMeasRegistCount.Visibility = Visibility.Hidden;
        }

        private void DispExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles whether the analysis table shows its export buttons.
            AnaFileListTable.IsVisibleExportButton = !AnaFileListTable.IsVisibleExportButton;
        }

        private void DisableRecordsButton_Click(object sender, RoutedEventArgs e)
        {
            // Every checked analysis row is marked disabled; the list is copied with ToList so
            // ForEach can run on it.
            m_vm.AnalysisData.AnalysisFileListTableViewModel.AnalysisFiles.Items
                .Where(item => item.IsChecked == true)
                .ToList()
                .ForEach(item => item.IsRowEnabled = false);
        }

        private void ClearDisableRecordsButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-enables only the rows that are currently disabled, leaving the other rows
            // unchanged.
            foreach (var analysisFile in m_vm.AnalysisData.AnalysisFileListTableViewModel.AnalysisFiles.Items)
            {
                if (analysisFile.IsRowEnabled is false)
                {
                    analysisFile.IsRowEnabled = true;
                }
            }
        }
        private void DispPresetButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the CSV format settings window modally; the page waits until it closes.
            var window = new MeasCsvFormatSettingsWindow();
            window.ShowDialog();
        }
        private void DispPreListButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the preset list window modally.
            var window = new MeasCsvPresetListWindow();
            window.ShowDialog();
        }
    }
}
