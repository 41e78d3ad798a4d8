/*
 * Holds the file-format presets as one observable collection. Initialize and Copy both put a new
 * collection in through the Presets setter instead of editing the old one, so views must follow
 * the property, not the old collection object.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定データファイルのフォーマット プリセット一覧(PresetListSettings.xml)
    /// </summary>
    public class DataMeasCsvPresetList : DataCommon<DataMeasCsvPresetList>
    {
        // [Notify] Presets

        /// <summary>
        /// プリセット
        /// </summary>
        public ObservableCollection<DataMeasCsvFormatSettings> Presets
        {
            get
            {
                return m_presets;
            }
            set
            {
                SetProperty(ref m_presets, value);
            }
        }
        private ObservableCollection<DataMeasCsvFormatSettings> m_presets = new ObservableCollection<DataMeasCsvFormatSettings>();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.Presets = new ObservableCollection<DataMeasCsvFormatSettings>();
        }

        /// <summary>
        /// コピー(各プリセットは複製する)
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasCsvPresetList src)
        {
            // Each preset is copied into a new DataMeasCsvFormatSettings in the same order, so
            // editing a preset here leaves src's presets unchanged.
            this.Presets = new ObservableCollection<DataMeasCsvFormatSettings>(src.Presets.Select(item =>
            {
                var preset = new DataMeasCsvFormatSettings();
                preset.Copy(item);
                return preset;
            }));
        }
    }
}
