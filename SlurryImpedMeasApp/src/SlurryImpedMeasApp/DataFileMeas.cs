using System.IO;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// The Analysis page's list of measurement CSVs. Files are added from a worker thread, so the
    /// list raises its changes on the thread that created it.
    /// </summary>
    public class DataFileMeas : DataCommon<DataFileMeas>
    {
        //計測ファイルリスト
        private CDispatchObservableCollection<DataFileMeasProperty> m_items = new CDispatchObservableCollection<DataFileMeasProperty>();
        public CDispatchObservableCollection<DataFileMeasProperty> Items
        {
            get { return m_items; }
            set
            {
                // Copied into the existing collection, so a bound list stays attached.
                m_items.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        m_items.Add(item);
                    }
                }
                NotifyPropertyChanged(nameof(Items));
            }
        }

        //データ初期化
        public override void Initialize()
        {
            Items.Clear();
        }

        //データコピー
        public override void Copy(DataFileMeas src)
        {
            Items.Clear();
            foreach (var item in src.Items)
            {
                var p = new DataFileMeasProperty();
                p.Copy(item);
                Items.Add(p);
            }
        }

        /// <summary>
        /// How many entries adding this path would add: 1 for an existing file that is not in the
        /// list yet, otherwise 0.
        /// </summary>
        public int GetAdditionalFileCount(string path)
        {
            if (!File.Exists(path) || Items.Any(item => item.Path == path))
            {
                return 0;
            }
            return 1;
        }

        //計測ファイル追加
        public bool AddFile(string path)
        {
            if (GetAdditionalFileCount(path) == 0)
            {
                return false;
            }
            var p = new DataFileMeasProperty();
            p.Path = path;
            Items.Add(p);
            return true;
        }

        //計測ファイル指定行の削除
        public void DeleteFile(int index)
        {
            if (0 <= index && index < Items.Count)
            {
                Items.RemoveAt(index);
            }
        }

        //全件チェック
        public void SetAllChecked(bool isChecked)
        {
            foreach (var item in Items)
            {
                item.IsChecked = isChecked;
            }
        }
    }
}
