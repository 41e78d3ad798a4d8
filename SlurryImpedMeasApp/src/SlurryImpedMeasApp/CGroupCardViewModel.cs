using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Serialization;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Viewer page group card: a named, coloured group of analysis results. The cards are kept in
    /// DataPageViewer.GroupCardVMList and saved with it (ViewerSettings.xml); the chart series and
    /// the delete command are attached again by CPageViewerViewModel when the cards are restored.
    /// </summary>
    public class CGroupCardViewModel : CNotificationObject
    {
        private string m_groupName = "";

        /// <summary>
        /// グループ名 (the category label of the group in the charts)
        /// </summary>
        public string GroupName
        {
            get { return m_groupName; }
            set { SetProperty(ref m_groupName, value); }
        }

        /// <summary>
        /// 表示色 (8-digit ARGB hex, e.g. "#FFBF007F")
        /// </summary>
        public string ColorCode { get; set; } = "";

        /// <summary>
        /// グループに属する解析結果 (copies of the list rows at grouping time)
        /// </summary>
        public List<DataFileAnalysisProperty> AnalysisResults { get; set; } = new List<DataFileAnalysisProperty>();

        /// <summary>
        /// カード削除
        /// </summary>
        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }

        [XmlIgnore]
        public DataSeriesEBar DcrSeries { get; set; }

        [XmlIgnore]
        public DataSeriesEBar RratioSeries { get; set; }

        [XmlIgnore]
        public DataSeriesEBar UniformitySeries { get; set; }

        [XmlIgnore]
        public DataSeries2D D2Series { get; set; }
    }
}
