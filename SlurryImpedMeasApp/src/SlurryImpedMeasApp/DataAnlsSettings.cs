/*
 * Holds the analysis settings: three mode enums, the DCR initial value, four circuit initial-value
 * groups and the high and low cutoff frequencies. The DataCommon constructor calls Initialize
 * after the property initializers have created the nested objects, so a new instance starts with
 * every mode at AUTO and DCR and both cutoffs at NaN (unset). Copy hands each nested object to its
 * own Copy, so the target keeps its nested instances and only their contents change, which keeps
 * existing bindings to them valid.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 解析設定値 (relaxation count, initial values, data cutoff). The enums start at AUTO, a value
    /// every CGDefine.Ana*Table holds.
    /// </summary>
    public class DataAnlsSettings : DataCommon<DataAnlsSettings>
    {
        #region 定数
        /// <summary>
        /// DCRの下限値・上限値
        /// </summary>
        private const double DCR_MIN = 0.0;
        /// <summary>
        /// These bounds are stored as the MinValue and MaxValue of DCR, but because Initialize
        /// passes isLimit false the Value setter does not enforce them.
        /// </summary>
        private const double DCR_MAX = double.MaxValue;
        /// <summary>
        /// カットオフ周波数の下限値・上限値 (the same span as the circuits' relaxation frequency)
        /// </summary>
        private const double FREQ_MIN = 0.001;
        /// <summary>
        /// Stored as the MinValue and MaxValue of both cutoffs; like the DCR bounds they are not
        /// enforced, because isLimit is false.
        /// </summary>
        private const double FREQ_MAX = 300000000.0;
        /// <summary>
        /// Scientific format with five decimals, used by ToString: 1234.5 prints as 1.23450E+03,
        /// with the decimal mark of the current culture.
        /// </summary>
        private const string VALUE_FORMAT = "0.00000E+00";
        #endregion

        #region Private member
        private E_ANA_RELAXATION_PROCESS_NUM m_relaxationNumMode = E_ANA_RELAXATION_PROCESS_NUM.AUTO;
        private E_ANA_INIT_VALUE m_initValue = E_ANA_INIT_VALUE.AUTO;
        private E_ANA_CUTOFF_MODE m_cutoffMode = E_ANA_CUTOFF_MODE.AUTO;
        #endregion

        #region Public member
        /// <summary>
        /// 緩和過程の数
        /// </summary>
        public E_ANA_RELAXATION_PROCESS_NUM RelaxationNumMode
        {
            get { return m_relaxationNumMode; }
            // Raises PropertyChanged on every assignment, even when the value is the same as
            // before.
            set
            {
                m_relaxationNumMode = value;
                NotifyPropertyChanged(nameof(RelaxationNumMode));
            }
        }

        /// <summary>
        /// 初期値 (自動/手動)
        /// </summary>
        public E_ANA_INIT_VALUE InitValue
        {
            get { return m_initValue; }
            set
            {
                m_initValue = value;
                NotifyPropertyChanged(nameof(InitValue));
            }
        }

        /// <summary>
        /// データカットオフ
        /// </summary>
        public E_ANA_CUTOFF_MODE CutoffMode
        {
            get { return m_cutoffMode; }
            set
            {
                m_cutoffMode = value;
                NotifyPropertyChanged(nameof(CutoffMode));
            }
        }

        /// <summary>
        /// 初期値：DCR
        /// </summary>
        public DataExpansionDouble DCR { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// 初期値：回路1～4
        /// </summary>
        public DataAnlsSettingsCircuit Circuit1 { get; set; } = new DataAnlsSettingsCircuit();
        public DataAnlsSettingsCircuit Circuit2 { get; set; } = new DataAnlsSettingsCircuit();
        public DataAnlsSettingsCircuit Circuit3 { get; set; } = new DataAnlsSettingsCircuit();
        public DataAnlsSettingsCircuit Circuit4 { get; set; } = new DataAnlsSettingsCircuit();

        /// <summary>
        /// カットオフ周波数 (高域・低域)
        /// </summary>
        public DataExpansionDouble FreqHigh { get; set; } = new DataExpansionDouble();
        public DataExpansionDouble FreqLow { get; set; } = new DataExpansionDouble();
        #endregion

        #region Public method
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            RelaxationNumMode = E_ANA_RELAXATION_PROCESS_NUM.AUTO;
            InitValue = E_ANA_INIT_VALUE.AUTO;
            CutoffMode = E_ANA_CUTOFF_MODE.AUTO;
            // NaN marks the DCR initial value as unset; with isLimit false the setter stores NaN,
            // and any later value, without clamping.
            DCR.Initialize(double.NaN, DCR_MIN, DCR_MAX, 0.0, VALUE_FORMAT, false);
            Circuit1.Initialize();
            Circuit2.Initialize();
            Circuit3.Initialize();
            Circuit4.Initialize();
            // Both cutoffs start unset (NaN) and unlimited, so any number, even one outside
            // FREQ_MIN to FREQ_MAX, is kept as entered.
            FreqHigh.Initialize(double.NaN, FREQ_MIN, FREQ_MAX, 0.0, VALUE_FORMAT, false);
            FreqLow.Initialize(double.NaN, FREQ_MIN, FREQ_MAX, 0.0, VALUE_FORMAT, false);
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataAnlsSettings src)
        {
            // Assigning through the properties raises a change notification for each mode, so
            // bound views update after a copy.
            RelaxationNumMode = src.RelaxationNumMode;
            InitValue = src.InitValue;
            CutoffMode = src.CutoffMode;
            DCR.Copy(src.DCR);
            Circuit1.Copy(src.Circuit1);
            Circuit2.Copy(src.Circuit2);
            Circuit3.Copy(src.Circuit3);
            Circuit4.Copy(src.Circuit4);
            FreqHigh.Copy(src.FreqHigh);
            FreqLow.Copy(src.FreqLow);
        }
        #endregion
    }
}
