/*
 * Keeps the list of CSV files queued for analysis and the three-state header checkbox that
 * summarises the rows' check marks. Files enter through AddFiles or AddFile, which take a single
 * path or a whole folder. Each new row is inserted at the top and gets an ID that is not already
 * in use. The list subscribes to each row's PropertyChanged, so checking or enabling a row
 * recalculates the header state. Bulk operations use m_updatingCheckBoxes or a single trailing
 * UpdateHeaderCheckbox call to avoid one recalculation per row.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Linq;
using System.IO;


namespace SlurryImpedMeasApp
{
    public class DataFileAnalysis : DataCommon<DataFileAnalysis>
    {
        //解析ファイルリスト
        private ObservableCollection<DataFileAnalysisProperty> m_items = new ObservableCollection<DataFileAnalysisProperty>();
        /// <summary>
        /// Assigning replaces the contents of the existing collection rather than the collection
        /// object, so any binding to m_items keeps working.
        /// </summary>
        public ObservableCollection<DataFileAnalysisProperty> Items
        {
            get
            {
                return m_items;
            }
            set
            {
                m_items.Clear();

                if (value != null)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        // Unsubscribing first means an item that is already hooked up still ends
                        // up with a single handler.
                        value[i].PropertyChanged -= FileAnalysisPropertyObservePropertyChanged;
                        value[i].PropertyChanged += FileAnalysisPropertyObservePropertyChanged;

                        m_items.Add(value[i]);
                    }
                }

                NotifyPropertyChanged(nameof(Items));
            }
        }

        //ヘッダのチェックボックス状態
        private bool? m_isHeaderCheckboxIndeterminate = false;
        /// <summary>
        /// Despite its name, this holds the whole header state: true when every enabled row is
        /// checked, null when only some are, false when none are.
        /// </summary>
        [XmlIgnore]
        public bool? IsHeaderCheckboxIndeterminate
        {
            get
            {
                return m_isHeaderCheckboxIndeterminate;
            }
            set
            {
                m_isHeaderCheckboxIndeterminate = value;
                NotifyPropertyChanged(nameof(IsHeaderCheckboxIndeterminate));
            }
        }

        //全件チェックボックス変更中フラグ
        private bool m_updatingCheckBoxes = false;



        //データ初期化
        public override void Initialize()
        {
            // Resetting each row fires its IsChecked and IsRowEnabled notifications, which may
            // recalculate the header before the list is cleared.
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Initialize();
            }
            Items.Clear();
            IsHeaderCheckboxIndeterminate = false;
        }

        //データコピー
        public override void Copy(DataFileAnalysis src)
        {
            // The Items setter adds the same row objects that src holds, so both lists share them
            // rather than holding copies.
            Items = src.Items;
            IsHeaderCheckboxIndeterminate = src.IsHeaderCheckboxIndeterminate;
        }

        //解析ファイルリスト追加
        public bool AddFiles(DataFileAnalysisProperty file)
        {
            //IDを設定
            file.PropertyChanged += FileAnalysisPropertyObservePropertyChanged;
            // The ID must be taken before the insert, because GetNextId reads Items[0] as the most
            // recently numbered row.
            file.Id = GetNextId();
            Items.Insert(0, file);

            //ヘッダのチェックボックス状態再計算
            UpdateHeaderCheckbox();

            return true;
        }

        //解析ファイルリスト追加
        //単体ファイル or フォルダ
        public bool AddFile(string filePath, bool existCheck = true, bool isUpdateHeaderCheckBox = true)
        {
            // A folder is searched recursively for *.csv files.
            if (Directory.Exists(filePath) == true)
            {
                string[] files = Directory.EnumerateFiles(filePath, "*.csv", SearchOption.AllDirectories).ToArray();

                foreach (var file in files)
                {
                    var p = new DataFileAnalysisProperty();
                    p.Path = file;
                    p.PropertyChanged += FileAnalysisPropertyObservePropertyChanged;
                    //IDをインクリメント
                    p.Id = GetNextId();
                    // Each file goes to index 0, so the last file enumerated ends up at the top of
                    // the list.
                    Items.Insert(0, p);
                }
            }
            else if (existCheck == false || File.Exists(filePath) == true)
            {
                // When existCheck is false, the path is added even if no file is there.
                var p = new DataFileAnalysisProperty();
                p.Path = filePath;
                p.PropertyChanged += FileAnalysisPropertyObservePropertyChanged;
                //IDをインクリメント
                p.Id = GetNextId();
                Items.Insert(0, p);

            }

            // AddFiles(List<string>) passes false here so that the header is recalculated once at
            // the end rather than once per path.
            if (isUpdateHeaderCheckBox == true)
            {
                //ヘッダのチェックボックス状態再計算
                UpdateHeaderCheckbox();
            }


            // The result is true even when the path was neither a folder nor an existing file and
            // nothing was added.
            return true;
        }

        public bool AddFiles(List<string> filePath, bool existCheck = true)
        {
            filePath.ForEach(item =>
            {
                //ファイル情報取得
                AddFile(item, existCheck, false);
                
            });

            //ヘッダのチェックボックス状態再計算
            UpdateHeaderCheckbox();

            return true;
        }

        //解析ファイルリスト指定行の単体削除
        public void DeleteFile(int index)
        {
            // An index equal to or beyond Count is ignored.
            if (index < Items.Count)
            {
                Items.RemoveAt(index);
                //ヘッダのチェックボックス状態再計算
                UpdateHeaderCheckbox();
            }
        }
        public void DeleteFile(DataFileAnalysisProperty item)
        {
            if (Items.Contains(item) == true)
            {
                Items.Remove(item);
                //ヘッダのチェックボックス状態再計算
                UpdateHeaderCheckbox();
            }
        }
        public void DeleteFiles(List<DataFileAnalysisProperty> items)
        {
            // Items not in the list are skipped, and the header is recalculated once after all
            // removals.
            items.ForEach(item =>
            {
                if (Items.Contains(item) == true)
                {
                    Items.Remove(item);
                }
            });

            //ヘッダのチェックボックス状態再計算
            UpdateHeaderCheckbox();
        }


        public void SetAllChecked(bool isChecked, bool onlyEnable = true)
        {
            // While this flag is set, the row handler skips UpdateHeaderCheckbox, and this method
            // does not call it afterwards either. The header keeps its old state until
            // UpdateHeaderCheckbox is called.
            m_updatingCheckBoxes = true;
            // With onlyEnable true, disabled rows keep their current check state.
            Items.Where(item => onlyEnable == false || item.IsRowEnabled == true).ToList().ForEach(item =>
            {
                item.IsChecked = isChecked;
            });
            m_updatingCheckBoxes = false;
        }

        //全体チェックの制御
        public void UpdateHeaderCheckbox()
        {
            // An empty list also falls through to the final else below, which again yields false.
            if (Items.Count == 0)
            {
                IsHeaderCheckboxIndeterminate = false;
            }

            //有効行のみ
            var enableItems = Items.Where(item => item.IsRowEnabled == true);
            var checkedItems = enableItems.Where(item => item.IsChecked == true);

            // Disabled rows are not counted. For example, with three enabled rows of which two are
            // checked, 2 ≠ 3 gives null; with all three checked the result is true.
            if (checkedItems.Any() == true)
            {
                // パターン1:有効行のリストが完全にTrueのリスト
                if (checkedItems.Count() == enableItems.Count())
                {
                    IsHeaderCheckboxIndeterminate = true;
                }
                // パターン2,3: Trueが混在
                else
                {
                    IsHeaderCheckboxIndeterminate = null;
                }
            }
            // パターン4:Trueを含まない
            else
            {
                IsHeaderCheckboxIndeterminate = false;
            }
        }

        //解析ファイルリスト 次に使用できるID取得
        //現在採番されているIDを使用する
        private uint GetNextId()
        {
            uint ret = 1u;

            if (Items.Count > 0)
            {
                // Items[0] is the newest row. For example, if it has ID 5 and IDs 6 and 7 are also
                // in use, the loop tries 6 and 7 and returns 8.
                ret = Items[0].Id + 1u;

                // uint.MaxValue + 1 wraps to 0 in unchecked arithmetic, and 0 is never handed out.
                if (ret == 0u)
                {
                    ret = 1u;
                }

                    //解析ファイルリストから指定ＩＤを含むファイル情報を抽出
                    //これがなくなるまでループ
                    while (Items.Where(item => item.Id == ret).Any())
                    {
                        // The same wrap rule applies while skipping IDs that are already taken.
                        ret++;
                        if (ret == 0u)
                        {
                            ret = 1u;
                        }
                    };
            }
            else
            {
                ret = 1u;
            }

            return ret;
        }

        private void FileAnalysisPropertyObservePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Other properties, such as Id or Path, do not affect the header state.
                case nameof(DataFileAnalysisProperty.IsChecked):
                case nameof(DataFileAnalysisProperty.IsRowEnabled):
                    if (m_updatingCheckBoxes == false)
                    {
                        UpdateHeaderCheckbox();
                    }

                    break;
            }
        }
    }
}
