/*
 * Drives the Viewer page. It loads and saves the shared page data to the setting file and reads
 * material combinations from a CSV to fill the filter combo boxes. It also turns checked analysis
 * rows into colour-coded group cards. Each group owns one series in each of four charts:
 * AttachGroupCard creates and registers them, SetGroupPoints fills them for the selected
 * relaxation process, and UpdateCharts redraws all four. A change of RlaxationProcess on the page
 * data recomputes every shown group, a card rename renames its series, and RemoveGroupCard undoes
 * what AttachGroupCard set up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DS.LogSpace;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// View model of the Viewer page: the page data (App.PageViewerSetting, which the Analysis
    /// page's export also adds to), the material-combination filter, the group cards and the four
    /// charts of the groups (2D scatter, and the mean and deviation of DCR, Rratio and Uniformity
    /// per group).
    /// </summary>
    public class CPageViewerViewModel : CNotificationObject
    {
        #region 定数
        /// <summary>
        /// DCR values span decades of ohms, so its axis uses SI prefixes.
        /// </summary>
        public const bool IS_USE_SI_PREFIXS_DCR = true;

        /// <summary>
        /// Material-combination definitions, in the Spec folder beside the executable.
        /// </summary>
        private const string MATERIAL_COMBINATION_FILE_NAME = "MaterialCombination.csv";

        /// <summary>
        /// Group colours (8-digit ARGB), given in turn to new groups.
        /// </summary>
        private static readonly string[] GROUP_COLOR_LIST = new string[]
        {
            "#FFBF007F", "#FF0080FF", "#FF9F9F00", "#FF7E7E7E", "#FFA0D396",
            "#FF988360", "#FFF26C61", "#FFFEC615", "#FF79CCC2", "#FF73675C",
        };
        #endregion

        #region メンバ
        /// <summary>
        /// Set in the constructor to the runtime type name and used as the module name in every log
        /// entry.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";
        private readonly ILocalLog m_log;
        /// <summary>
        /// Logger for this page under the APP log id; m_log is used only when construction fails.
        /// </summary>
        private readonly CLocalLogWrapper m_wlog;
        private readonly string m_settingFilePath;

        /// <summary>
        /// Null until SetGroupCardPanel is called; cards attached before that get their chart
        /// series but no card view, because the panel calls go through ?. and skip it.
        /// </summary>
        private WrapPanel m_groupCardPanel = null;
        /// <summary>
        /// Replaced as a whole by a successful SetMaterialCombination; a failed read keeps the
        /// previous list, which starts empty.
        /// </summary>
        private List<DataMaterialIndicatorCombination> m_defineMaterialCombiList = new List<DataMaterialIndicatorCombination>();

        private List<KeyValuePair<E_METERIAL_NAME, string>> m_activeMaterialItems = new List<KeyValuePair<E_METERIAL_NAME, string>>();
        private List<KeyValuePair<E_CONDUCTIVE_NAME, string>> m_conductiveAdditivesItems = new List<KeyValuePair<E_CONDUCTIVE_NAME, string>>();
        private List<KeyValuePair<E_BINDER_NAME, string>> m_binderItems = new List<KeyValuePair<E_BINDER_NAME, string>>();
        private List<KeyValuePair<E_SOLVENT_NAME, string>> m_solventItems = new List<KeyValuePair<E_SOLVENT_NAME, string>>();
        private List<KeyValuePair<E_DISPERSANT_NAME, string>> m_dispersantItems = new List<KeyValuePair<E_DISPERSANT_NAME, string>>();
        /// <summary>
        /// Starts with every relaxation process in CGDefine.RlaxationProcessTable disabled.
        /// </summary>
        private Dictionary<E_RLAXATION_NAME, bool> m_isEnableRlaxationProcess = CGDefine.RlaxationProcessTable.Keys.ToDictionary(key => key, key => false);
        #endregion

        #region プロパティ
        /// <summary>
        /// ビュアーページのデータ
        /// </summary>
        public DataPageViewer ViewerData
        {
            // No backing field: reads and writes go straight to App.PageViewerSetting, so Load,
            // Save and the group list all act on that one shared object.
            get { return App.PageViewerSetting; }
        }

        /// <summary>
        /// Rratio on X and Uniformity on Y, one point per result of each group rather than per
        /// group.
        /// </summary>
        public CD2ScatterPlotViewModel D2ScatterPlotVM { get; }

        /// <summary>
        /// One error-bar point per group: the mean DCR of the group's results with its deviation.
        /// </summary>
        public CEBarScatterPlotViewModel DCREBarPlotVM { get; }

        /// <summary>
        /// Rratio and Uniformity values depend on the selected relaxation process and are read
        /// through GetRelaxationValue.
        /// </summary>
        public CEBarScatterPlotViewModel RratioEBarPlotVM { get; }

        public CEBarScatterPlotViewModel UniformityEBarPlotVM { get; }

        /// <summary>
        /// 材料の組み合わせ定義 (SetMaterialCombination)
        /// </summary>
        internal List<DataMaterialIndicatorCombination> DefineMaterialCombiList
        {
            get { return m_defineMaterialCombiList; }
        }

        /// <summary>
        /// Combo items (value and display text); each list starts with NO_SELECT.
        /// </summary>
        public List<KeyValuePair<E_METERIAL_NAME, string>> ActiveMaterialItems
        {
            get { return m_activeMaterialItems; }
            private set { SetProperty(ref m_activeMaterialItems, value); }
        }

        public List<KeyValuePair<E_CONDUCTIVE_NAME, string>> ConductiveAdditivesItems
        {
            get { return m_conductiveAdditivesItems; }
            private set { SetProperty(ref m_conductiveAdditivesItems, value); }
        }

        public List<KeyValuePair<E_BINDER_NAME, string>> BinderItems
        {
            get { return m_binderItems; }
            private set { SetProperty(ref m_binderItems, value); }
        }

        public List<KeyValuePair<E_SOLVENT_NAME, string>> SolventItems
        {
            get { return m_solventItems; }
            private set { SetProperty(ref m_solventItems, value); }
        }

        public List<KeyValuePair<E_DISPERSANT_NAME, string>> DispersantItems
        {
            get { return m_dispersantItems; }
            private set { SetProperty(ref m_dispersantItems, value); }
        }

        /// <summary>
        /// Relaxation processes that the selected material combination defines.
        /// </summary>
        public Dictionary<E_RLAXATION_NAME, bool> IsEnableRlaxationProcess
        {
            // Has one entry for each key of RlaxationProcessTable; an entry is true only if that
            // process appears in the list last passed to UpdateRadioRelaxationProcess.
            get { return m_isEnableRlaxationProcess; }
            private set { SetProperty(ref m_isEnableRlaxationProcess, value); }
        }
        #endregion

        #region コンストラクタ
        public CPageViewerViewModel(ILocalLog log, string settingFilePath)
        {
            LOG_MOD_NAME = GetType().Name;
            m_log = log;
            // Any failure is logged through the passed log and rethrown, so a partly built view
            // model is never returned.
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                m_settingFilePath = settingFilePath;

                // Title, then X and Y axis names; the X = Rratio, Y = Uniformity order matches the
                // points built in SetGroupPoints.
                D2ScatterPlotVM = new CD2ScatterPlotViewModel("Rratio - Uniformity", "Rratio", "Uniformity");
                DCREBarPlotVM = new CEBarScatterPlotViewModel("DCR", false, IS_USE_SI_PREFIXS_DCR);
                RratioEBarPlotVM = new CEBarScatterPlotViewModel("Rratio");
                UniformityEBarPlotVM = new CEBarScatterPlotViewModel("Uniformity");

                // The selected relaxation process decides which process the Rratio, Uniformity and
                // 2D charts show.
                ViewerData.PropertyChanged += ViewerDataPropertyChanged;
            }
            catch (Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }
        #endregion

        #region 設定ファイル・終了
        /// <summary>
        /// Load and Save act on the shared page data, using the setting file path given to the
        /// constructor, and return the XML read or write success flag.
        /// </summary>
        public bool Load()
        {
            return ViewerData.ReadXml(m_settingFilePath);
        }

        public bool Save()
        {
            return ViewerData.WriteXml(m_settingFilePath);
        }

        /// <summary>
        /// Only logs the exit; it neither saves the page data nor detaches the handlers.
        /// </summary>
        public void Exit()
        {
            m_wlog.LogInf("Exit viewer page.");
        }
        #endregion

        #region ライセンス・件数
        /// <summary>
        /// On failure it logs the license error code and shows the license error message before
        /// returning false.
        /// </summary>
        public bool CheckLicense()
        {
            if (CGFunc.CheckLicense(out E_LICENSE_ERR errCd))
            {
                return true;
            }
            m_wlog.LogErr($"Failed activate license.({errCd})");
            CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_LICENSE_VIEW);
            return false;
        }

        /// <summary>
        /// The page data decides whether count more analysis results may be added to its list.
        /// </summary>
        public bool CheckAdditionalAnalysisFileNum(int count)
        {
            return ViewerData.CanAddAnalysis(count);
        }

        /// <summary>
        /// Removes the checked rows from the analysis result list (the groups keep their copies).
        /// </summary>
        public void DeleteSelectedAnalysis()
        {
            // GetSelectedAnalysis has already shown the no-selection message, so an empty
            // selection just returns.
            List<DataFileAnalysisProperty> items = GetSelectedAnalysis();
            if (items.Count == 0)
            {
                return;
            }
            ViewerData.AnalysisFileListTableVM.DeleteItems(items);
        }

        /// <summary>
        /// The checked rows of the analysis result list; none gives the no-selection message.
        /// </summary>
        private List<DataFileAnalysisProperty> GetSelectedAnalysis()
        {
            // Compares with true so only rows that are explicitly checked are counted.
            List<DataFileAnalysisProperty> items = ViewerData.AnalysisFileListTableVM.AnalysisFiles.Items.Where(item => item.IsChecked == true).ToList();
            if (items.Count == 0)
            {
                m_wlog.LogErr("Not selected analysis result.");
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_VIEWER_NO_SELECTED_DATA);
            }
            return items;
        }
        #endregion

        #region 材料の組み合わせ
        /// <summary>
        /// Reads the material combinations from Spec/MaterialCombination.csv: a header line, then
        /// one combination a line as enum names, "Material,Conductive,Binder,Solvent,Dispersant,Rlaxation".
        /// </summary>
        public bool SetMaterialCombination()
        {
            // The path is built from the executable's folder and the spec folder name, not from
            // the working directory.
            string path = Path.Combine(CGDefine.AppBinDirectory, CGDefine.SPEC_DIRECTORY_NAME, MATERIAL_COMBINATION_FILE_NAME);
            try
            {
                List<DataMaterialIndicatorCombination> list = new List<DataMaterialIndicatorCombination>();
                // Skip(1) drops the header line. A missing or unreadable file throws here and is
                // caught below, so the method returns false.
                foreach (string line in File.ReadAllLines(path).Skip(1))
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }
                    // Cells are trimmed, so spaces around commas are allowed, and cells after the
                    // sixth are ignored. A line with fewer than six cells throws
                    // IndexOutOfRangeException, and an unknown name throws from Enum.Parse; either
                    // failure discards the whole file.
                    string[] cells = line.Split(',').Select(cell => cell.Trim()).ToArray();
                    list.Add(new DataMaterialIndicatorCombination
                    {
                        Material = (E_METERIAL_NAME)Enum.Parse(typeof(E_METERIAL_NAME), cells[0]),
                        Cconductive = (E_CONDUCTIVE_NAME)Enum.Parse(typeof(E_CONDUCTIVE_NAME), cells[1]),
                        Binder = (E_BINDER_NAME)Enum.Parse(typeof(E_BINDER_NAME), cells[2]),
                        Solvent = (E_SOLVENT_NAME)Enum.Parse(typeof(E_SOLVENT_NAME), cells[3]),
                        Dispersant = (E_DISPERSANT_NAME)Enum.Parse(typeof(E_DISPERSANT_NAME), cells[4]),
                        Rlaxation = (E_RLAXATION_NAME)Enum.Parse(typeof(E_RLAXATION_NAME), cells[5]),
                    });
                }
                // Assigned only after every line has parsed, so a bad line never leaves a partly
                // filled list.
                m_defineMaterialCombiList = list;
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr($"Failed read material combination file.({path})");
                m_wlog.LogErr(ex);
                return false;
            }
        }

        public void UpdateComboActiveMaterial(bool isResetValue)
        {
            // Offers every material in the full definition list; the other combos are built only
            // from the list passed to them.
            ActiveMaterialItems = CreateComboItems(DefineMaterialCombiList.Select(item => item.Material), CGDefine.ActiveMaterialNameTable, E_METERIAL_NAME.NO_SELECT);
            if (isResetValue)
            {
                // The combo items are rebuilt either way; the reset only puts the page data's
                // selection back to NO_SELECT.
                ViewerData.ActiveMaterialName = E_METERIAL_NAME.NO_SELECT;
            }
        }

        internal void UpdateComboConductiveAdditives(List<DataMaterialIndicatorCombination> dataCombiList, bool isResetValue)
        {
            ConductiveAdditivesItems = CreateComboItems(dataCombiList.Select(item => item.Cconductive), CGDefine.ConductiveAdditivesNameTable, E_CONDUCTIVE_NAME.NO_SELECT);
            if (isResetValue)
            {
                ViewerData.ConductiveAdditivesName = E_CONDUCTIVE_NAME.NO_SELECT;
            }
        }

        internal void UpdateComboBinder(List<DataMaterialIndicatorCombination> dataCombiList, bool isResetValue)
        {
            BinderItems = CreateComboItems(dataCombiList.Select(item => item.Binder), CGDefine.BinderNameTable, E_BINDER_NAME.NO_SELECT);
            if (isResetValue)
            {
                ViewerData.BinderName = E_BINDER_NAME.NO_SELECT;
            }
        }

        internal void UpdateComboSolvent(List<DataMaterialIndicatorCombination> dataCombiList, bool isResetValue)
        {
            SolventItems = CreateComboItems(dataCombiList.Select(item => item.Solvent), CGDefine.SolventNameTable, E_SOLVENT_NAME.NO_SELECT);
            if (isResetValue)
            {
                ViewerData.SolventName = E_SOLVENT_NAME.NO_SELECT;
            }
        }

        internal void UpdateComboDispersant(List<DataMaterialIndicatorCombination> dataCombiList, bool isResetValue)
        {
            DispersantItems = CreateComboItems(dataCombiList.Select(item => item.Dispersant), CGDefine.DispersantNameTable, E_DISPERSANT_NAME.NO_SELECT);
            if (isResetValue)
            {
                ViewerData.DispersantName = E_DISPERSANT_NAME.NO_SELECT;
            }
        }

        /// <summary>
        /// Enables the relaxation-process buttons that the fully selected combination defines.
        /// </summary>
        internal void UpdateRadioRelaxationProcess(List<DataMaterialIndicatorCombination> dataCombiList, bool isResetValue)
        {
            // For each known process the value is true when any combination in dataCombiList uses
            // it, so an empty list disables every button. For example, a list holding only
            // THE_HIGHEST and OTHER_THAN rows enables just those two.
            IsEnableRlaxationProcess = CGDefine.RlaxationProcessTable.Keys.ToDictionary(key => key, key => dataCombiList.Any(item => item.Rlaxation == key));
            if (isResetValue)
            {
                ViewerData.RlaxationProcess = E_RLAXATION_NAME.NO_SELECT;
            }
        }

        private static List<KeyValuePair<T, string>> CreateComboItems<T>(IEnumerable<T> values, Dictionary<T, string> nameTable, T noSelect)
        {
            // NO_SELECT goes first, then Distinct keeps the first occurrence of each value in
            // order. Duplicates from several combinations therefore collapse, and NO_SELECT stays
            // at the top even if a row contains it. Example: values [A, B, A] give [NO_SELECT, A,
            // B]. A value missing from nameTable throws KeyNotFoundException.
            return new T[] { noSelect }.Concat(values).Distinct()
                                        .Select(value => new KeyValuePair<T, string>(value, nameTable[value]))
                                        .ToList();
        }
        #endregion

        #region グループ
        /// <summary>
        /// Cards attached before this call get no card view.
        /// </summary>
        public void SetGroupCardPanel(WrapPanel panel)
        {
            m_groupCardPanel = panel;
        }

        /// <summary>
        /// Shows the groups saved with the page data: a card and a series in each chart.
        /// </summary>
        public void RestoreGroupCards()
        {
            // Each saved card gets a new delete command and new series; the charts are redrawn
            // once, after all cards are attached.
            foreach (CGroupCardViewModel card in ViewerData.GroupCardVMList)
            {
                AttachGroupCard(card);
            }
            UpdateCharts();
        }

        /// <summary>
        /// Groups the checked rows of the analysis result list into a new card.
        /// </summary>
        public void AddGroupCard()
        {
            // Nothing is checked: no group is made, and GetSelectedAnalysis has already shown the
            // message.
            List<DataFileAnalysisProperty> selected = GetSelectedAnalysis();
            if (selected.Count == 0)
            {
                return;
            }
            // The group keeps copies, so removing rows from the list leaves the group as it is.
            AddGroupCore(selected.Select(CopyAnalysis).ToList());
        }

        /// <summary>
        /// Debug: adds an empty group, or a group of the result list's dummy rows.
        /// </summary>
        public void AddGroup(bool isEmpty)
        {
            // A fresh list view model serves only as a source of rows. When isEmpty is true the
            // group has no results, so its series get no points.
            CAnalysisFileListTableViewModel dummy = new CAnalysisFileListTableViewModel();
            if (!isEmpty)
            {
                dummy.AddDummyDatas();
            }
            AddGroupCore(dummy.AnalysisFiles.Items.ToList());
        }

        public void DeleteAllGroups()
        {
            // Iterates over a copy because RemoveGroupCard removes each card from GroupCardVMList,
            // which would break enumeration of the list itself.
            foreach (CGroupCardViewModel card in ViewerData.GroupCardVMList.ToList())
            {
                RemoveGroupCard(card);
            }
            UpdateCharts();
        }

        private void AddGroupCore(List<DataFileAnalysisProperty> results)
        {
            // Name and colour are chosen before the card joins the list, so they are compared only
            // against existing cards.
            CGroupCardViewModel card = new CGroupCardViewModel
            {
                GroupName = GetNewGroupName(),
                ColorCode = GetNewGroupColor(),
                AnalysisResults = results,
            };
            // The card goes into the page data first, so it is saved with the page;
            // AttachGroupCard then builds its series and view.
            ViewerData.GroupCardVMList.Add(card);
            AttachGroupCard(card);
            UpdateCharts();
            m_wlog.LogInf($"Add group.({card.GroupName}, count:{results.Count})");
        }

        private void DeleteGroupCard(CGroupCardViewModel card)
        {
            try
            {
                m_wlog.LogOpe($"Click [Delete Group].({card.GroupName})");
                // Cancel leaves the group untouched. Errors are logged and shown as an
                // internal-error message instead of escaping the command.
                if (CMessageBox.ShowOkCancelMessage(CGMsgId.MSG_VIEWER_CHECK_CLEAR_GROUP) != MessageBoxResult.OK)
                {
                    return;
                }
                RemoveGroupCard(card);
                UpdateCharts();
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }

        /// <summary>
        /// Gives the card its delete command, its series in the four charts and its card view.
        /// </summary>
        private void AttachGroupCard(CGroupCardViewModel card)
        {
            // The lambda captures this card, so each card's delete button removes only its own
            // group.
            card.DeleteCommand = new CDelegateCommand(_ => DeleteGroupCard(card));
            // Each chart gets its own series object, all named and coloured after the card.
            card.DcrSeries = new DataSeriesEBar { Name = card.GroupName, ColorCode = card.ColorCode };
            card.RratioSeries = new DataSeriesEBar { Name = card.GroupName, ColorCode = card.ColorCode };
            card.UniformitySeries = new DataSeriesEBar { Name = card.GroupName, ColorCode = card.ColorCode };
            card.D2Series = new DataSeries2D { Name = card.GroupName, ColorCode = card.ColorCode };

            // The series are added before their points are set: an error-bar point's X is the
            // index of its series (its category) in the chart.
            DCREBarPlotVM.Add(card.DcrSeries);
            RratioEBarPlotVM.Add(card.RratioSeries);
            UniformityEBarPlotVM.Add(card.UniformitySeries);
            D2ScatterPlotVM.Add(card.D2Series);
            SetGroupPoints(card);

            // Subscribed so that renaming the card renames its series; RemoveGroupCard
            // unsubscribes.
            card.PropertyChanged += GroupCardPropertyChanged;
            m_groupCardPanel?.Children.Add(new GroupCard { DataContext = card });
        }

        private void RemoveGroupCard(CGroupCardViewModel card)
        {
            // Unsubscribing first stops a removed card from still changing chart titles.
            card.PropertyChanged -= GroupCardPropertyChanged;
            DCREBarPlotVM.Delete(card.DcrSeries);
            RratioEBarPlotVM.Delete(card.RratioSeries);
            UniformityEBarPlotVM.Delete(card.UniformitySeries);
            D2ScatterPlotVM.Delete(card.D2Series);

            // The view is found by its DataContext, since the card keeps no reference to its view.
            GroupCard view = m_groupCardPanel?.Children.OfType<GroupCard>().FirstOrDefault(item => item.DataContext == card);
            if (view != null)
            {
                m_groupCardPanel.Children.Remove(view);
            }
            ViewerData.GroupCardVMList.Remove(card);
            m_wlog.LogInf($"Delete group.({card.GroupName})");
        }

        private void GroupCardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename matters here; other card property changes are ignored.
            if (e.PropertyName == nameof(CGroupCardViewModel.GroupName) && sender is CGroupCardViewModel card)
            {
                DCREBarPlotVM.UpdateTitle(card.DcrSeries, card.GroupName);
                RratioEBarPlotVM.UpdateTitle(card.RratioSeries, card.GroupName);
                UniformityEBarPlotVM.UpdateTitle(card.UniformitySeries, card.GroupName);
                D2ScatterPlotVM.UpdateTitle(card.D2Series, card.GroupName);
            }
        }

        private void ViewerDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other page-data properties, such as the material filter selections, do not trigger a
            // chart update.
            if (e.PropertyName == nameof(DataPageViewer.RlaxationProcess))
            {
                // Only cards already shown have series.
                foreach (CGroupCardViewModel card in ViewerData.GroupCardVMList.Where(item => item.DcrSeries != null))
                {
                    SetGroupPoints(card);
                }
                UpdateCharts();
            }
        }

        private string GetNewGroupName()
        {
            // Returns the lowest free number: with "Group 1" and "Group 3" present it returns
            // "Group 2". Names already in use, including renamed ones, count as taken.
            for (int no = 1; ; no++)
            {
                string name = $"Group {no}";
                if (!ViewerData.GroupCardVMList.Any(item => item.GroupName == name))
                {
                    return name;
                }
            }
        }

        private string GetNewGroupColor()
        {
            // Picks the first palette colour that no card uses. When all ten are in use it cycles
            // by card count: 12 cards give 12 % 10 = 2, the third colour.
            string color = GROUP_COLOR_LIST.FirstOrDefault(code => !ViewerData.GroupCardVMList.Any(item => item.ColorCode == code));
            return color ?? GROUP_COLOR_LIST[ViewerData.GroupCardVMList.Count % GROUP_COLOR_LIST.Length];
        }

        private static DataFileAnalysisProperty CopyAnalysis(DataFileAnalysisProperty src)
        {
            // Copy fills a new object from src, so the group's rows are separate objects from the
            // list's rows.
            DataFileAnalysisProperty copy = new DataFileAnalysisProperty();
            copy.Copy(src);
            return copy;
        }
        #endregion

        #region チャート
        /// <summary>
        /// Sets the group's points: per error-bar chart one point, the mean of the group's values
        /// with their deviation; in the 2D chart one point a result (Rratio, Uniformity).
        /// </summary>
        private void SetGroupPoints(CGroupCardViewModel card)
        {
            // Read once, so all of a card's charts use the same process.
            E_RLAXATION_NAME relax = ViewerData.RlaxationProcess;
            List<DataAnlsResult> results = card.AnalysisResults.Select(item => item.Results).ToList();

            SetEBarPoint(DCREBarPlotVM, card.DcrSeries, results.Select(item => item.DCR));
            // Rratio uses the per-process Rratios array, or SumRratio28 when OTHER_THAN is
            // selected; Uniformity does the same with Uniformity and Uniformity28.
            SetEBarPoint(RratioEBarPlotVM, card.RratioSeries, results.Select(item => GetRelaxationValue(item, item.Rratios, item.SumRratio28, relax)));
            SetEBarPoint(UniformityEBarPlotVM, card.UniformitySeries, results.Select(item => GetRelaxationValue(item, item.Uniformity, item.Uniformity28, relax)));

            // 2D points are not averaged: there is one per result, with the row's Text as its
            // Information.
            card.D2Series.Points = card.AnalysisResults.Select(item => new DataPoint2D
            {
                X = GetRelaxationValue(item.Results, item.Results.Rratios, item.Results.SumRratio28, relax),
                Y = GetRelaxationValue(item.Results, item.Results.Uniformity, item.Results.Uniformity28, relax),
                Information = item.Text,
            }).ToList();
        }

        /// <summary>
        /// Redraws all four charts from their series; callers invoke it once after a batch of group
        /// changes.
        /// </summary>
        private void UpdateCharts()
        {
            DCREBarPlotVM.UpdatePoints();
            RratioEBarPlotVM.UpdatePoints();
            UniformityEBarPlotVM.UpdatePoints();
            D2ScatterPlotVM.UpdatePoints();
        }

        private static void SetEBarPoint(CEBarScatterPlotViewModel chart, DataSeriesEBar series, IEnumerable<double> values)
        {
            (double mean, double deviation) = CalcMeanDeviation(values);
            // Cleared first, so a group with no finite values ends with no point instead of a
            // stale one.
            series.Points.Clear();
            // Example: DCR values 10 and 14 give mean 12 and deviation 2, so ErrorY is 4, a bar
            // from 10 to 14. X is the series' index, so with three groups the second one sits at X
            // = 1.
            if (!double.IsNaN(mean))
            {
                // ErrorY is the full bar height, mean - deviation to mean + deviation, as the
                // chart's range and its tracker converters read it.
                series.Points.Add(new DataPointEBar
                {
                    X = chart.PlotDatas.Series.IndexOf(series),
                    Y = mean,
                    ErrorX = 0,
                    ErrorY = deviation * 2,
                });
            }
        }

        /// <summary>
        /// Mean and (population) standard deviation of the finite values; NaN when there is none.
        /// </summary>
        private static (double mean, double deviation) CalcMeanDeviation(IEnumerable<double> values)
        {
            // NaN and infinite values are dropped, so one bad result does not make the whole group
            // NaN. Example: [1, NaN, 3] gives mean 2 and deviation 1.
            List<double> valid = values.Where(value => !double.IsNaN(value) && !double.IsInfinity(value)).ToList();
            if (valid.Count == 0)
            {
                return (double.NaN, double.NaN);
            }
            double mean = valid.Average();
            // Divides by the count, not count - 1, so a single value has deviation 0 rather than
            // NaN.
            double deviation = Math.Sqrt(valid.Sum(value => (value - mean) * (value - mean)) / valid.Count);
            return (mean, deviation);
        }

        /// <summary>
        /// The value of the selected relaxation process. The processes are in order from the
        /// highest frequency side (the 2-8 values cover all but the first); their number is that of
        /// the relaxation frequencies found. NaN when nothing is selected or there is no such
        /// process.
        /// </summary>
        private static double GetRelaxationValue(DataAnlsResult result, double[] values, double otherThanHighestValue, E_RLAXATION_NAME relax)
        {
            // Only found (non-NaN) peak frequencies count; this count decides where the lowest
            // processes are.
            int processCount = result.RelaxPeakFreq.Count(freq => !double.IsNaN(freq));
            int index;
            switch (relax)
            {
                case E_RLAXATION_NAME.THE_HIGHEST:
                    index = 0;
                    break;
                case E_RLAXATION_NAME.SECOND_HIGHEST:
                    index = 1;
                    break;
                case E_RLAXATION_NAME.THE_LOWEST:
                    // With three peaks found, THE_LOWEST is index 2 and SECOND_LOWEST index 1.
                    // With one peak, SECOND_LOWEST gives index -1, so the result is NaN.
                    index = processCount - 1;
                    break;
                case E_RLAXATION_NAME.SECOND_LOWEST:
                    index = processCount - 2;
                    break;
                case E_RLAXATION_NAME.OTHER_THAN:
                    // OTHER_THAN returns the summed value directly and does not depend on the
                    // process count.
                    return otherThanHighestValue;
                default:
                    return double.NaN;
            }
            // Also bounded by values.Length, so a short array gives NaN instead of throwing. For
            // example, SECOND_HIGHEST with only one process gives NaN.
            return (0 <= index && index < processCount && index < values.Length) ? values[index] : double.NaN;
        }
        #endregion
    }
}
