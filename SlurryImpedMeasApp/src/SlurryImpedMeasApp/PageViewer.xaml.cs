/*
 * WPF page that gathers analysis-result CSV records into the view model's viewer data, drives a
 * chain of material selection combos, manages group cards, and opens an enlarged copy of the
 * charts. The constructor binds the view model and fills the material combos before the XAML is
 * built. The first Loaded event hands the group card panel to the view model and restores the
 * saved cards. Files from drag-and-drop or the file dialog go through one shared loader. Most
 * handlers log any exception and show the common internal-error message. Page_Loaded and
 * Page_Unloaded rethrow instead, and the chart handlers differ as noted on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DS.LogSpace;
using DS.Tools;
using PreprocEngine;

namespace SlurryImpedMeasApp
{
    public partial class PageViewer : Page, IBasePage
    {
        /// <summary>
        /// File count at which the wait cursor is shown: 10 or more CSV files shows it, 9 does not.
        /// </summary>
        private const int WAIT_CURSOR_FILE_NUM = 10;

        /// <summary>
        /// Application log used only in the constructor's catch, because m_wlog may not exist yet
        /// if its own creation throws.
        /// </summary>
        private ILocalLog m_log;
        /// <summary>
        /// Logger tagged with this page's module name, used by every method after construction.
        /// </summary>
        private CLocalLogWrapper m_wlog;

        private CPageViewerViewModel m_vm;

        /// <summary>
        /// False until the first Loaded event runs Init. Passed as isResetValue to the combo
        /// updates, so the updates made during construction pass false and later selection changes
        /// pass true.
        /// </summary>
        private bool m_isInitialized = false;

        public string PageName => "Page Viewer";

        /// <summary>
        /// Readonly, so it can only be set in the constructor, which sets it to the runtime type
        /// name.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// Takes the view model as object and casts it. A wrong type throws InvalidCastException,
        /// which is logged and rethrown. The material combination list is loaded and the combos
        /// filled before InitializeComponent, so those steps touch only the view model and no named
        /// controls.
        /// </summary>
        public PageViewer(object vm)
        {
            if (vm == null)
            {
                throw new ArgumentNullException("CPageViewerViewModel (PageViewer view model) is NULL.");
            }
            LOG_MOD_NAME = this.GetType().Name;
            // Taken before the try block so the catch can always log.
            m_log = App.LogManager.App;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                m_vm = (CPageViewerViewModel)vm;
                DataContext = vm;
                LoadMaterialCombi();
                InitMaterialComboItems();
                InitializeComponent();
                // Done after InitializeComponent because the named grid does not exist until then.
                GridGroupCardDisplaySpeedImprovementResearch.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// Loaded can fire again each time the page is shown, and this guard keeps the group cards
        /// from being restored more than once.
        /// </summary>
        private void Init()
        {
            if (!m_isInitialized)
            {
                InitGroupCard();

                m_isInitialized = true;
            }
        }

        private void InitGroupCard()
        {
            // The panel is set first so the restore has a place to put the cards.
            m_vm.SetGroupCardPanel(GroupCardWrapPanel);
            m_vm.RestoreGroupCards();
        }

        private void InitMaterialComboItems()
        {
            // Called from the constructor while m_isInitialized is still false, so the
            // active-material cascade gets false.
            m_vm.UpdateComboActiveMaterial(false);
            UpdateMaterialControlsByActiveMaterial(m_isInitialized);
        }

        private void LoadMaterialCombi()
        {
            // A failure is only logged, and construction continues with whatever combination list
            // the view model holds.
            if (!m_vm.SetMaterialCombination())
            {
                m_wlog.LogErr("SetMaterialCombination failed.");
                return;
            }
        }

        public void ReleasePage()
        {
        }

        private void MeasFileListRectangle_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Copy is offered only for file drops. Handled stops the default drag handling from
            // overriding this effect.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void MeasFileListRectangle_Drop(object sender, DragEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Drop measurement csv anlsFiles.");
                // The license is checked before anything is read. The finally block still clears
                // the cursor on this early return and on the later ones.
                if (!m_vm.CheckLicense())
                {
                    return;
                }

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = DS.Tools.CTools.FilterFileExtension(e.Data.GetData(DataFormats.FileDrop) as string[], ".csv");
                    if (files.Length == 0)
                    {
                        return;
                    }
                    // Set only here. It is cleared in finally, or earlier inside
                    // RegisterAnalysisResultFiles before it shows a message.
                    if (WAIT_CURSOR_FILE_NUM <= files.Length)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }

                    RegisterAnalysisResultFiles(files);
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void AnalysisFileSelectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Select Files].");
                if (!m_vm.CheckLicense())
                {
                    return;
                }

                string title = CGFunc.GetResourceDictionaryString("MeasViewer.Dialog.OpenAnalysisFiles.Title");
                // Empty means no initial folder is set on the dialog.
                string initialDirectory = string.Empty;
                string filter = "Analysis Files (*.csv)|*.csv|All Files (*.*)|*.*";

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Multiselect = true,
                    Title = title,
                    InitialDirectory = initialDirectory,
                    Filter = filter
                };

                // ShowDialog returns a nullable bool, so comparing against true treats both false
                // and null as cancel.
                if (dlg.ShowDialog() != true)
                {
                    return;
                }

                // Filtered again because the "All Files" filter lets files of any extension be
                // chosen.
                var files = DS.Tools.CTools.FilterFileExtension(dlg.FileNames, ".csv");
                if (files.Length == 0)
                {
                    return;
                }
                if (WAIT_CURSOR_FILE_NUM <= files.Length)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }

                RegisterAnalysisResultFiles(files);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// First link of the cascade: active material, conductive additives, binder, solvent,
        /// dispersant, relaxation process. Each selection change refreshes only the next control
        /// down the chain.
        /// </summary>
        private void ActiveMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateMaterialControlsByActiveMaterial(m_isInitialized);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Refreshes the binder choices for the current material and additive.
        /// </summary>
        private void ConductiveAdditives_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateMaterialControlsByConductiveAdditives(m_isInitialized);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Refreshes the solvent choices.
        /// </summary>
        private void Binder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateMaterialControlsByBinder(m_isInitialized);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Refreshes the dispersant choices.
        /// </summary>
        private void Solvent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateMaterialControlsBySolvent(m_isInitialized);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Refreshes the relaxation-process radio buttons.
        /// </summary>
        private void ComboBoxDispersant_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateMaterialControlsByDispersant(m_isInitialized);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        private void buttonGroupSelectedItems_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Limit the number of groups.
                if (App.AppIni.Viewer_GroupMax <= m_vm.ViewerData.GroupCardVMList.Count())
                {
                    m_wlog.LogErr("Error Group List has exceeded its limit.");
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_VIEWER_CREATED_LIMITED_GROUP);
                    return;
                }

                m_vm.AddGroupCard();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        // Toggle radio button.
        private void radioGroupRlaxationProcess_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A plain radio button can't be unchecked by clicking it. An already-checked
                // button is unchecked here, and Handled stops the click from checking it again.
                // The choice is then reset to NO_SELECT.
                if (sender is RadioButton rb)
                {
                    if (rb.IsChecked == true)
                    {
                        rb.IsChecked = false;
                        e.Handled = true;

                        m_vm.ViewerData.RlaxationProcess = E_RLAXATION_NAME.NO_SELECT;
                    }
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Load [PageViewer]");
                // Init runs before the license check, so group cards are restored even when the
                // check then fails.
                Init();

                if (!CGFunc.CheckLicense(out E_LICENSE_ERR err))
                {
                    m_wlog.LogErr($"Failed activate license.({err})");
                    CMessageBox.ShowErrorMessage("ERR000-004");
                    // The page is removed when the license can't be activated.
                    App.TopWindow.ClearPage();
                    return;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Unload [PageViewer]");
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        private void buttonAnaDeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [Delete Selected].");
                m_vm.DeleteSelectedAnalysis();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Runs on every layout pass and has no try block, so an exception here reaches the
        /// dispatcher.
        /// </summary>
        private void GridCharts_LayoutUpdated(object sender, EventArgs e)
        {
            // Fits the category labels of the error-bar charts to their drawn width.
            m_vm.DCREBarPlotVM.ReflectPlotArea();
            m_vm.RratioEBarPlotVM.ReflectPlotArea();
            m_vm.UniformityEBarPlotVM.ReflectPlotArea();
        }

        private void buttonGraphExpansion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GraphWindow window = new GraphWindow();
                // The dialog gets the page's own plot view models.
                window.SetData(m_vm.D2ScatterPlotVM, m_vm.DCREBarPlotVM, m_vm.RratioEBarPlotVM, m_vm.UniformityEBarPlotVM);

                window.Owner = Window.GetWindow(this);
                // Modal and owned by this page's window. Errors are only logged, with no message
                // box.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// Works in two passes. First every file is parsed and failed files are kept as warnings.
        /// Then the total record count is checked before any record is added, so exceeding the
        /// limit adds nothing. For example, 3 files where one fails and the others yield 4 and 2
        /// records check 6 records, then name the failed file. An AddAnalysis error stops the loop,
        /// and records added before it stay.
        /// </summary>
        private void RegisterAnalysisResultFiles(string[] anlsFiles)
        {
            CAnlsCsv anlsCsv = new CAnlsCsv();
            List<(CAnlsCsv.E_ERR_CD err, string fileName)> wrnFileList = new List<(CAnlsCsv.E_ERR_CD err, string fileName)>();
            List<(DataFileAnalysisProperty anlsProp, string fileName)> additionalRecords = new List<(DataFileAnalysisProperty anlsProp, string fileName)>();

            foreach (string fileName in anlsFiles)
            {
                // One file can yield several records, and each record keeps its source file name.
                CAnlsCsv.E_ERR_CD err = anlsCsv.Load(fileName, out List<DataFileAnalysisProperty> anlsPropList);
                if (err != CAnlsCsv.E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr($"Error Analysis result csv file load.(err:{err}, file:{fileName})");
                    wrnFileList.Add((err, fileName));
                    continue;
                }

                anlsPropList.ForEach(item => { additionalRecords.Add((item, fileName)); });
            }

            // Check record count.
            if (!m_vm.CheckAdditionalAnalysisFileNum(additionalRecords.Count))
            {
                // Cleared before the message because the caller's finally runs only after this
                // method returns.
                Mouse.OverrideCursor = null;
                m_wlog.LogErr("Error Analysis result list has exceeded its limit.");
                CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_VIEWER_ADD_LIMITED_LIST);
                return;
            }

            foreach ((DataFileAnalysisProperty anlsProp, string fileName) item in additionalRecords)
            {
                DataPageViewer.E_ERR_CD err = m_vm.ViewerData.AddAnalysis(item.anlsProp, item.fileName);
                if (err != DataPageViewer.E_ERR_CD.SUCCESS)
                {
                    Mouse.OverrideCursor = null;
                    m_wlog.LogErr($"Error register analysis result list.(err:{err})");
                    CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_COMMON_INTERNAL_ERR);
                    return;
                }
            }

            // If there are any warning files, display the warning file message.
            if (wrnFileList.Count > 0)
            {
                Mouse.OverrideCursor = null;

                // For two bad files this produces "a.csv,\nb.csv", one name per line.
                string details = string.Join(",\n", wrnFileList.Select(item => item.fileName).ToArray());
                CMessageBox.ShowErrorMessageAsync(CGMsgId.ERR_VIEWER_FAILED_LOAD_FILE, details);
            }
        }

        private void UpdateMaterialControlsByActiveMaterial(bool isResetValue)
        {
            // Each level filters the full combination list by every selection up to its own level
            // and passes the matching rows down. For example, material A with additive X keeps
            // only rows that have both.
            var dataCombiList = m_vm.DefineMaterialCombiList.Where(item => item.Material == m_vm.ViewerData.ActiveMaterialName).ToList();

            // Update "ConductiveAdditives"
            m_vm.UpdateComboConductiveAdditives(dataCombiList, isResetValue);
        }

        private void UpdateMaterialControlsByConductiveAdditives(bool isResetValue)
        {
            // Rows matching material and additive feed the binder choices.
            var dataCombiList = m_vm.DefineMaterialCombiList.Where(item => (item.Material == m_vm.ViewerData.ActiveMaterialName) &&
                                                                           (item.Cconductive == m_vm.ViewerData.ConductiveAdditivesName)).ToList();
            // Update "Binder"
            m_vm.UpdateComboBinder(dataCombiList, isResetValue);
        }

        private void UpdateMaterialControlsByBinder(bool isResetValue)
        {
            // Adds the binder match to feed the solvent choices.
            var dataCombiList = m_vm.DefineMaterialCombiList.Where(item => (item.Material == m_vm.ViewerData.ActiveMaterialName) &&
                                                                           (item.Cconductive == m_vm.ViewerData.ConductiveAdditivesName) &&
                                                                           (item.Binder == m_vm.ViewerData.BinderName)).ToList();
            // Update "Solvent"
            m_vm.UpdateComboSolvent(dataCombiList, isResetValue);
        }

        private void UpdateMaterialControlsBySolvent(bool isResetValue)
        {
            // Adds the solvent match to feed the dispersant choices.
            var dataCombiList = m_vm.DefineMaterialCombiList.Where(item => (item.Material == m_vm.ViewerData.ActiveMaterialName) &&
                                                                           (item.Cconductive == m_vm.ViewerData.ConductiveAdditivesName) &&
                                                                           (item.Binder == m_vm.ViewerData.BinderName) &&
                                                                           (item.Solvent == m_vm.ViewerData.SolventName)).ToList();
            // Update "Dispersant"
            m_vm.UpdateComboDispersant(dataCombiList, isResetValue);
        }

        private void UpdateMaterialControlsByDispersant(bool isResetValue)
        {
            // All five selections must match, and the result feeds the relaxation-process choices.
            var dataCombiList = m_vm.DefineMaterialCombiList.Where(item => (item.Material == m_vm.ViewerData.ActiveMaterialName) &&
                                                                           (item.Cconductive == m_vm.ViewerData.ConductiveAdditivesName) &&
                                                                           (item.Binder == m_vm.ViewerData.BinderName) &&
                                                                           (item.Solvent == m_vm.ViewerData.SolventName) &&
                                                                           (item.Dispersant == m_vm.ViewerData.DispersantName)).ToList();
            // Update "RlaxationProcess"
            m_vm.UpdateRadioRelaxationProcess(dataCombiList, isResetValue);
        }

        private void buttonAddEmptyGroup_Click(object sender, RoutedEventArgs e)
        {
            // Adds one group per unit of the entered count. A count of zero or less adds none.
            // This handler has no try block.
            int addNum = this.ccNumericTextBoxAddNum.Value;

            for (int i = 0; i < addNum; ++i)
            {
                m_vm.AddGroup(true);
            }
        }
        private void buttonAddDummyGroup_Click(object sender, RoutedEventArgs e)
        {
            // Same loop as above, but passes false to AddGroup.
            int addNum = this.ccNumericTextBoxAddNum.Value;

            for (int i = 0; i < addNum; ++i)
            {
                m_vm.AddGroup(false);
            }
        }

        private void buttonDeleteAllGroups_Click(object sender, RoutedEventArgs e)
        {
            // Runs with no confirmation and no try block.
            m_vm.DeleteAllGroups();
        }
    }
}
