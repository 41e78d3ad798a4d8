/*
 * Holds the state of the analysis viewer page: the analysis file list view model, the group card
 * list, and six material selection values that each raise a change notification on every
 * assignment. Initialize replaces the view model and group list with new empty ones and resets
 * every selection to NO_SELECT. The AddAnalysis overloads append entries to the file list;
 * AddAnalysisCopy appends altered copies instead. All three catch any exception, log it and return
 * E_ERR_CD.EXECUTION_ERROR rather than throwing. CanAddAnalysis checks the planned count against
 * App.AppIni.Viewer_AnalysisFileMax; the Add methods do not check that limit themselves. Copy
 * copies the file list into the existing view model but shares the group list with the source.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [page]:解析データビュワー データ管理
    /// </summary>
    public class DataPageViewer : DataCommon<DataPageViewer>
    {
        //=== Private data ===
        private CAnalysisFileListTableViewModel m_analysisFileListTableViewModel = new CAnalysisFileListTableViewModel();

        /// <summary>
        /// Until Initialize runs, these selections hold their enum's default value.
        /// </summary>
        private E_METERIAL_NAME m_activeMaterialName;
        private E_CONDUCTIVE_NAME m_conductiveAdditivesName;
        private E_BINDER_NAME m_binderName;
        private E_SOLVENT_NAME m_solventName;
        private E_DISPERSANT_NAME m_dispersantName;
        private E_RLAXATION_NAME m_rlaxationProcessName;

        /// <summary>
        /// Copy can replace this with the source's collection object, after which both pages hold
        /// the same list.
        /// </summary>
        private ObservableCollection<CGroupCardViewModel> m_groupCardViewModels = new ObservableCollection<CGroupCardViewModel>();

        //=== Property ===

        /// [Notify] CAnalysisFileListTableViewModel のメンバはNotify対象外

        /// <summary>
        /// 解析ファイルリストデータ
        /// </summary>
        public CAnalysisFileListTableViewModel AnalysisFileListTableVM
        {
            get { return m_analysisFileListTableViewModel; }
            set 
            { 
                m_analysisFileListTableViewModel = value;
                // Raised on every assignment, with no check for an unchanged value.
                NotifyPropertyChanged("AnalysisFileListTableVM");
            }
        }
        // - Notifyあり

        /// [Notify] ObservableCollection<CAnalysisFileCardViewModel> のメンバはNotify対象外

        /// <summary>
        /// グループデータ
        /// </summary>
        public ObservableCollection<CGroupCardViewModel> GroupCardVMList
        {
            get { return m_groupCardViewModels; }
            set 
            { 
                m_groupCardViewModels = value;
                // Raised on every assignment, including when Copy assigns the source's list.
                NotifyPropertyChanged("GroupCardVMList");
            }
        }
        // - Notifyあり

        /// [Notify] E_METERIAL_NAME のメンバはNotify対象外

        /// <summary>
        /// 材料名
        /// </summary>
        public E_METERIAL_NAME ActiveMaterialName
        {
            get { return m_activeMaterialName; }
            set 
            {
                m_activeMaterialName = value;
                // Each of the six selection setters notifies on every assignment.
                NotifyPropertyChanged("ActiveMaterialName");
            }
        }
        // - Notifyあり

        /// [Notify] E_CONDUCTIVE_NAME のメンバはNotify対象外

        /// <summary>
        /// 導電助剤名
        /// </summary>
        public E_CONDUCTIVE_NAME ConductiveAdditivesName
        {
            get { return m_conductiveAdditivesName; }
            set 
            {
                m_conductiveAdditivesName = value;
                NotifyPropertyChanged("ConductiveAdditivesName");
            }
        }
        // - Notifyあり

        /// [Notify] E_BINDER_NAME のメンバはNotify対象外

        /// <summary>
        /// 結着剤
        /// </summary>
        public E_BINDER_NAME BinderName
        {
            get { return m_binderName; }
            set 
            {
                m_binderName = value;
                NotifyPropertyChanged("BinderName");
            }
        }
        // - Notifyあり

        /// [Notify] E_SOLVENT_NAME のメンバはNotify対象外

        /// <summary>
        /// 溶剤
        /// </summary>
        public E_SOLVENT_NAME SolventName
        {
            get { return m_solventName; }
            set 
            {
                m_solventName = value;
                NotifyPropertyChanged("SolventName");
            }
        }
        // - Notifyあり

        /// [Notify] E_DISPERSANT_NAME のメンバはNotify対象外

        /// <summary>
        /// 分散剤
        /// </summary>
        public E_DISPERSANT_NAME DispersantName
        {
            get { return m_dispersantName; }
            set 
            {
                m_dispersantName = value;
                NotifyPropertyChanged("DispersantName");
            }
        }
        // - Notifyあり

        /// [Notify] E_RLAXATION_NAME のメンバはNotify対象外

        /// <summary>
        /// リラクゼーション工程
        /// </summary>
        public E_RLAXATION_NAME RlaxationProcess
        {
            get { return m_rlaxationProcessName; }
            set 
            {
                m_rlaxationProcessName = value;
                NotifyPropertyChanged("RlaxationProcess");
            }
        }
        // - Notifyあり

        //=======================================================================
        // コンストラクタ
        //=======================================================================

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataPageViewer() : base()
        {
        }

        //=======================================================================
        // メソッド
        //=======================================================================
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // A new view model replaces the old one, so bindings must follow the
            // AnalysisFileListTableVM notification.
            this.AnalysisFileListTableVM = new CAnalysisFileListTableViewModel();
            this.GroupCardVMList = new ObservableCollection<CGroupCardViewModel>();

            // Every selection returns to NO_SELECT.
            this.ActiveMaterialName = E_METERIAL_NAME.NO_SELECT;
            this.ConductiveAdditivesName = E_CONDUCTIVE_NAME.NO_SELECT;
            this.BinderName = E_BINDER_NAME.NO_SELECT;
            this.SolventName = E_SOLVENT_NAME.NO_SELECT;
            this.DispersantName = E_DISPERSANT_NAME.NO_SELECT;
            this.RlaxationProcess = E_RLAXATION_NAME.NO_SELECT;
        }
        
        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataPageViewer src)
        {
            // The file entries are copied into this page's existing view model, so the view model
            // object and its bindings stay in place.
            this.AnalysisFileListTableVM.AnalysisFiles.Copy(src.AnalysisFileListTableVM.AnalysisFiles);
            // The analyzing flag is copied along with the files so the two pages agree on whether
            // analysis is running.
            this.AnalysisFileListTableVM.IsAnalyzing = src.AnalysisFileListTableVM.IsAnalyzing;
            // This assigns the source's collection itself rather than a copy, so adding or
            // removing a group on either page shows on both.
            this.GroupCardVMList = src.GroupCardVMList;

            this.ActiveMaterialName = src.ActiveMaterialName;
            this.ConductiveAdditivesName = src.ConductiveAdditivesName;
            this.BinderName = src.BinderName;
            this.SolventName = src.SolventName;
            this.DispersantName = src.DispersantName;
            this.RlaxationProcess = src.RlaxationProcess;
        }

        /// <summary>
        /// 解析ファイル追加(複数)
        /// </summary>
        /// <param name="anlsResults">情報</param>
        /// <param name="fileName">ファイル名(初期))</param>
        /// <returns></returns>
        public E_ERR_CD AddAnalysis(List<DataFileAnalysisProperty> anlsResults, string fileName = "")
        {
            try
            {
                // Items are added one at a time. If one fails, the items already added stay in the
                // list and the method returns EXECUTION_ERROR without removing them.
                foreach (DataFileAnalysisProperty anls in anlsResults)
                {
                    // No capacity check is made here; CanAddAnalysis performs that check
                    // separately.
                    AnalysisFileListTableVM.AddItem(anls);
                }

                return E_ERR_CD.SUCCESS;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.EXECUTION_ERROR;
            }
        }

        /// <summary>
        /// 解析ファイル追加(単体)
        /// </summary>
        /// <param name="anlsResult">情報</param>
        /// <param name="fileName">ファイル名(初期))</param>
        /// <returns></returns>
        public E_ERR_CD AddAnalysis(DataFileAnalysisProperty anlsResult, string fileName = "")
        {
            try
            {
                // Adds the given object itself, so later changes to it show in the list entry.
                AnalysisFileListTableVM.AddItem(anlsResult);
                
                return E_ERR_CD.SUCCESS;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.EXECUTION_ERROR;
            }
        }

        /// <summary>
        /// 解析ファイル追加(複数)(Copy用)
        /// 
        /// 解析結果からコピー(シミュレーションだけ違う)
        /// </summary>
        /// <param name="anlsResults">情報</param>
        /// <param name="fileName">ファイル名(初期))</param>
        /// <returns></returns>
        public E_ERR_CD AddAnalysisCopy(List<DataFileAnalysisProperty> anlsResults, string fileName = "")
        {
            try
            {
                foreach (DataFileAnalysisProperty anls in anlsResults)
                {
                    // Each entry is a new DataFileAnalysisProperty filled by Copy, so the list
                    // does not share the source object.
                    DataFileAnalysisProperty anlsCopy = new DataFileAnalysisProperty();
                    anlsCopy.Copy(anls);
                    // The copy starts unchecked, whatever the source's state.
                    anlsCopy.IsChecked = false;
                    // A fresh DataImpedance replaces the copied simulated result, so the copy
                    // carries no simulation outcome.
                    anlsCopy.Results.FinalSimulatedImpedance = new DataImpedance();

                    AnalysisFileListTableVM.AddItem(anlsCopy);
                }
                
                return E_ERR_CD.SUCCESS;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return E_ERR_CD.EXECUTION_ERROR;
            }
        }

        /// <summary>
        /// 解析ファイル追加可能か判定
        /// </summary>
        /// <param name="additionalCount">追加件数</param>
        /// <returns>true</returns>
        public bool CanAddAnalysis(int additionalCount)
        {
            // Fails only when the total would exceed the maximum. For example, with a maximum of
            // 10 and 8 files loaded, adding 2 gives 10 and is allowed, while adding 3 gives 11 and
            // returns false.
            if (App.AppIni.Viewer_AnalysisFileMax < AnalysisFileListTableVM.AnalysisFiles.Items.Count + additionalCount)
            {
                // 最大数超過しないか？
                return false;
            }

            return true;
        }

        //=== TypeDef ===

        /// <summary>
        /// 内部処理エラーステータス
        /// </summary>
        public enum E_ERR_CD
        {
            /// <summary>
            /// The Add methods return EXECUTION_ERROR when an exception is caught and SUCCESS
            /// otherwise.
            /// </summary>
            EXECUTION_ERROR = -1,     // 実行エラー
            SUCCESS = 0,              // 正常
            ANALYSUSFILE_MAX = 1,         // 解析ファイル最大数超過
            DATA_ERROR = 2,         // データエラー
        }
    }
}
