using System.Xml.Serialization;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// One measurement CSV in the Analysis page's file list.
    /// </summary>
    public class DataFileMeasProperty : DataCommon<DataFileMeasProperty>
    {
        //チェックボックス
        private bool? m_isChecked = false;
        /// <summary>
        /// Checked files are the ones the analysis run takes. Not serialized, like the analysis list.
        /// </summary>
        [XmlIgnore]
        public bool? IsChecked
        {
            get { return m_isChecked; }
            set
            {
                if (m_isChecked != value)
                {
                    m_isChecked = value;
                    NotifyPropertyChanged(nameof(IsChecked));
                }
            }
        }

        //ファイルパス
        private string m_path = "";
        public string Path
        {
            get { return m_path; }
            set
            {
                m_path = value;
                NotifyPropertyChanged(nameof(Path));
                NotifyPropertyChanged(nameof(Text));
            }
        }

        //ファイル名
        public string Text
        {
            get { return System.IO.Path.GetFileName(m_path ?? ""); }
        }

        //データ初期化
        public override void Initialize()
        {
            IsChecked = false;
            Path = string.Empty;
        }

        //データコピー
        public override void Copy(DataFileMeasProperty src)
        {
            IsChecked = src.IsChecked;
            Path = src.Path;
        }
    }
}
