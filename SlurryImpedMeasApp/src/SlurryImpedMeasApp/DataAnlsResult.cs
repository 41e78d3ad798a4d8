/*
 * Holds the outputs of one impedance analysis: DC resistance, eight-entry arrays of relaxation
 * peak frequency, Rratio and uniformity, their summary values, simulated Rs and X at each
 * relaxation frequency, the simulated impedance over all frequencies, analysis DLL details and the
 * chosen high and low frequency equivalent circuits. Every public property calls
 * NotifyPropertyChanged with its own name when assigned. Initialize restores the same defaults the
 * field initializers give. Copy takes a value snapshot from another instance, and ToString
 * flattens everything into one name=value line. NaN is the unset value for the scalar and
 * per-relaxation results, while the two simulated arrays start as zeros.
 */
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// The field initializers and Initialize allocate all five per-relaxation arrays with
    /// ANA_DATA_MAX (8) entries, but the setters accept arrays of any length, and Copy and ToString
    /// then carry whatever length is stored.
    /// </summary>
    public class DataAnlsResult : DataCommon<DataAnlsResult>
    {
        #region 定数
        /// <summary>
        /// 解析結果数
        /// </summary>
        public const int ANA_DATA_MAX = 8;
        #endregion
        #region Private member
        /// <summary>
        /// 解析結果：DCR
        /// </summary>
        private double m_dcr = double.NaN;
        /// <summary>
        /// 解析結果：緩和周波数
        /// </summary>
        private double[] m_relaxPeakFreq = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
        /// <summary>
        /// 解析結果：Rratio
        /// </summary>
        private double[] m_rRatios = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
        /// <summary>
        /// 解析結果：Uniformity
        /// </summary>
        private double[] m_uniformity = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
        /// <summary>
        /// 解析結果：試験周波数28個中の緩和周波数
        /// </summary>
        private double m_relaxPeakFreq28 = double.NaN;
        /// <summary>
        /// 解析結果：試験周波数28個中のRratio値の和
        /// </summary>
        private double m_sumRratio28 = double.NaN;
        /// <summary>
        /// 解析結果：試験周波数28個中の平滑度
        /// </summary>
        private double m_uniformity28 = double.NaN;
        /// <summary>
        /// 解析結果：緩和周波数でのシミュレーション値(Rs)
        /// </summary>
        private double[] m_simulatedRsAtRelaxFreq = new double[ANA_DATA_MAX];
        /// <summary>
        /// 解析結果：緩和周波数でのシミュレーション値(X)
        /// </summary>
        private double[] m_simulatedXAtRelaxFreq = new double[ANA_DATA_MAX];
        /// <summary>
        /// 解析結果：全周波数でのシミュレーション値
        /// </summary>
        private DataImpedance m_finalSimulatedImpedance = new DataImpedance();
        /// <summary>
        /// 解析結果：解析DLLバージョン
        /// </summary>
        private string m_analysisDllVersion = "";
        /// <summary>
        /// 解析結果：解析DLL設定ファイルの上限周波数
        /// </summary>
        private string m_cutOffHighOfDll = "";
        /// <summary>
        /// 解析結果：解析DLL設定ファイルの下限周波数
        /// </summary>
        private string m_cutOffLowOfDll = "";
        /// <summary>
        /// 解析結果：高周波領域に最適と判定された等価回路
        /// </summary>
        private E_HIGH_FREQ_EEC m_highFreqEEC = E_HIGH_FREQ_EEC.OTHER;
        /// <summary>
        /// 解析結果：低周波領域に最適と判定された等価回路
        /// </summary>
        private E_LOW_FREQ_EEC m_lowFreqEEC = E_LOW_FREQ_EEC.OTHER;
        /// <summary>
        /// 解析結果：緩和数
        /// </summary>
        private double m_relaxationNum;
        /// <summary>
        /// 解析結果：適合度
        /// </summary>
        private double m_goodnessOfFit;
        #endregion
        #region Public member
        /// <summary>
        /// 解析結果：緩和数
        /// </summary>
        public double RelaxationNum
        {
            get
            {
                // Starts at 0 rather than NaN, both here and after Initialize.
                return m_relaxationNum;
            }
            set
            {
                m_relaxationNum = value;
                NotifyPropertyChanged("RelaxationNum");
            }
        }
        /// <summary>
        /// 解析結果：DCR
        /// </summary>
        public double DCR
        {
            get
            {
                // NaN until an analysis assigns it, so callers test it with double.IsNaN rather
                // than comparing against a number.
                return m_dcr;
            }
            set
            {
                m_dcr = value;
                NotifyPropertyChanged("DCR");
            }
        }
        /// <summary>
        /// 解析結果：適合度
        /// </summary>
        public double GoodnessOfFit
        {
            get
            {
                // Defaults to 0.0, not NaN, so an unset value reads the same as a real zero.
                return m_goodnessOfFit;
            }
            set
            {
                m_goodnessOfFit = value;
                NotifyPropertyChanged("GoodnessOfFit");
            }
        }
        /// <summary>
        /// 解析結果：緩和周波数
        /// </summary>
        public double[] RelaxPeakFreq
        {
            get
            {
                // Returns the stored array itself, so a caller writing into its elements changes
                // this result directly without any notification.
                return m_relaxPeakFreq;
            }
            set
            {
                // The array is kept by reference, not copied; the notification fires only when a
                // whole array is assigned, never when single elements change.
                m_relaxPeakFreq = value;
                NotifyPropertyChanged("RelaxPeakFreq");
            }
        }
        /// <summary>
        /// 解析結果：Rratio
        /// </summary>
        public double[] Rratios
        {
            get
            {
                return m_rRatios;
            }
            set
            {
                m_rRatios = value;
                NotifyPropertyChanged("Rratios");
            }
        }
        /// <summary>
        /// 解析結果：Uniformity
        /// </summary>
        public double[] Uniformity
        {
            get
            {
                // Like the other arrays, this is shared with whoever passed it in or read it
                // through the getter.
                return m_uniformity;
            }
            set
            {
                m_uniformity = value;
                NotifyPropertyChanged("Uniformity");
            }
        }
        /// <summary>
        /// 解析結果：試験周波数28個中の緩和周波数
        /// </summary>
        public double RelaxPeakFreq28
        {
            get
            {
                return m_relaxPeakFreq28;
            }
            set
            {
                // The three summary values are plain doubles and default to NaN, like DCR.
                m_relaxPeakFreq28 = value;
                NotifyPropertyChanged("RelaxPeakFreq28");
            }
        }
        /// <summary>
        /// 解析結果：試験周波数28個中のRratio値の和
        /// </summary>
        public double SumRratio28
        {
            get
            {
                return m_sumRratio28;
            }
            set
            {
                m_sumRratio28 = value;
                NotifyPropertyChanged("SumRratio28");
            }
        }
        /// <summary>
        /// 解析結果：試験周波数28個中の平滑度
        /// </summary>
        public double Uniformity28
        {
            get
            {
                return m_uniformity28;
            }
            set
            {
                m_uniformity28 = value;
                NotifyPropertyChanged("Uniformity28");
            }
        }
        /// <summary>
        /// 解析結果：緩和周波数でのシミュレーション値(Rs)
        /// </summary>
        public double[] SimulatedRsAtRelaxFreq
        {
            get
            {
                // Zero-filled by default, unlike the NaN-filled RelaxPeakFreq, Rratios and
                // Uniformity, so an unset entry cannot be told apart from a computed zero.
                return m_simulatedRsAtRelaxFreq;
            }
            set
            {
                m_simulatedRsAtRelaxFreq = value;
                NotifyPropertyChanged("SimulatedRsAtRelaxFreq");
            }
        }
        /// <summary>
        /// 解析結果：緩和周波数でのシミュレーション値(X)
        /// </summary>
        public double[] SimulatedXAtRelaxFreq
        {
            get
            {
                return m_simulatedXAtRelaxFreq;
            }
            set
            {
                m_simulatedXAtRelaxFreq = value;
                NotifyPropertyChanged("SimulatedXAtRelaxFreq");
            }
        }
        /// <summary>
        /// 解析結果：全周波数でのシミュレーション値
        /// </summary>
        public DataImpedance FinalSimulatedImpedance
        {
            get
            {
                return m_finalSimulatedImpedance;
            }
            set
            {
                // Replaces the whole object; Copy does not use this setter and writes into the
                // existing instance instead.
                m_finalSimulatedImpedance = value;
                NotifyPropertyChanged("FinalSimulatedImpedance");
            }
        }
        /// <summary>
        /// 解析結果：解析DLLバージョン
        /// </summary>
        public string AnalysisDllVersion
        {
            get
            {
                return m_analysisDllVersion;
            }
            set
            {
                // Defaults to the empty string, and Initialize resets it to the empty string as
                // well.
                m_analysisDllVersion = value;
                NotifyPropertyChanged("AnalysisDllVersion");
            }
        }
        /// <summary>
        /// 解析結果：解析DLL設定ファイルの上限周波数
        /// </summary>
        public string CutOffHighOfDll
        {
            get
            {
                return m_cutOffHighOfDll;
            }
            set
            {
                // Kept as text exactly as supplied; nothing here parses it or checks that it forms
                // a valid range with CutOffLowOfDll.
                m_cutOffHighOfDll = value;
                NotifyPropertyChanged("CutOffHighOfDll");
            }
        }
        /// <summary>
        /// 解析結果：解析DLL設定ファイルの下限周波数
        /// </summary>
        public string CutOffLowOfDll
        {
            get
            {
                return m_cutOffLowOfDll;
            }
            set
            {
                m_cutOffLowOfDll = value;
                NotifyPropertyChanged("CutOffLowOfDll");
            }
        }
        /// <summary>
        /// 解析結果：高周波領域に最適と判定された等価回路
        /// </summary>
        public E_HIGH_FREQ_EEC HighFreqEEC
        {
            get
            {
                return m_highFreqEEC;
            }
            set
            {
                // OTHER is both the field default and the value Initialize restores.
                m_highFreqEEC = value;
                NotifyPropertyChanged("HighFreqEEC");
            }
        }
        /// <summary>
        /// 解析結果：低周波領域に最適と判定された等価回路
        /// </summary>
        public E_LOW_FREQ_EEC LowFreqEEC
        {
            get
            {
                return m_lowFreqEEC;
            }
            set
            {
                m_lowFreqEEC = value;
                NotifyPropertyChanged("LowFreqEEC");
            }
        }
        #endregion
        #region Public method
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Every reset goes through a property setter, so all 17 properties raise a
            // notification. Fresh arrays are allocated rather than cleared in place, so an array a
            // caller obtained earlier from a getter keeps its old contents.
            RelaxationNum = 0;
            DCR = double.NaN;
            GoodnessOfFit = 0.0;
            RelaxPeakFreq = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
            Rratios = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
            Uniformity = Enumerable.Repeat(double.NaN, ANA_DATA_MAX).ToArray();
            RelaxPeakFreq28 = double.NaN;
            SumRratio28 = double.NaN;
            Uniformity28 = double.NaN;
            // These two go back to zero-filled arrays, matching their field initializers rather
            // than the NaN arrays above.
            SimulatedRsAtRelaxFreq = new double[ANA_DATA_MAX];
            SimulatedXAtRelaxFreq = new double[ANA_DATA_MAX];
            // A new DataImpedance replaces the old one, so a reference held to the previous
            // impedance object no longer reflects this result.
            FinalSimulatedImpedance = new DataImpedance();
            AnalysisDllVersion = "";
            CutOffHighOfDll = "";
            CutOffLowOfDll = "";
            HighFreqEEC = E_HIGH_FREQ_EEC.OTHER;
            LowFreqEEC = E_LOW_FREQ_EEC.OTHER;
        }
        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataAnlsResult src)
        {
            // src must not be null; every array in it must be non-null too, because each is
            // cloned.
            RelaxationNum = src.RelaxationNum;
            DCR = src.DCR;
            GoodnessOfFit = src.GoodnessOfFit;
            // Clone gives a new array with the same values, so later element changes on either
            // instance do not reach the other.
            RelaxPeakFreq = (double[])src.RelaxPeakFreq.Clone();
            Rratios = (double[])src.Rratios.Clone();
            Uniformity = (double[])src.Uniformity.Clone();
            RelaxPeakFreq28 = src.RelaxPeakFreq28;
            SumRratio28 = src.SumRratio28;
            Uniformity28 = src.Uniformity28;
            SimulatedRsAtRelaxFreq = (double[])src.SimulatedRsAtRelaxFreq.Clone();
            SimulatedXAtRelaxFreq = (double[])src.SimulatedXAtRelaxFreq.Clone();
            // Copies into this instance's existing DataImpedance instead of assigning, so the
            // FinalSimulatedImpedance setter and its notification are not triggered, and
            // references to this impedance object stay in use.
            FinalSimulatedImpedance.Copy(src.FinalSimulatedImpedance);
            // Strings and enum values are assigned directly because neither can be changed in
            // place.
            AnalysisDllVersion = src.AnalysisDllVersion;
            CutOffHighOfDll = src.CutOffHighOfDll;
            CutOffLowOfDll = src.CutOffLowOfDll;
            HighFreqEEC = src.HighFreqEEC;
            LowFreqEEC = src.LowFreqEEC;
        }
        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Array elements are joined with ", ", the same separator used between fields, so the
            // line cannot be split into fields on commas alone. For example, Rratios holding 0.5
            // and 0.25 appears as "Rratios=0.5, 0.25, " followed by its remaining entries. The
            // tripled braces emit literal braces around the impedance's own ToString text. Numbers
            // are formatted with the current culture.
            return
                $"{nameof(RelaxationNum)}={RelaxationNum}, " +
                $"{nameof(DCR)}={DCR}, " +
                $"{nameof(GoodnessOfFit)}={GoodnessOfFit}, " +
                $"{nameof(RelaxPeakFreq)}=" + string.Join(", ", RelaxPeakFreq) + ", " +
                $"{nameof(Rratios)}=" + string.Join(", ", Rratios) + ", " +
                $"{nameof(Uniformity)}=" + string.Join(", ", Uniformity) + ", " +
                $"{nameof(RelaxPeakFreq28)}={RelaxPeakFreq28}, " +
                $"{nameof(SumRratio28)}={SumRratio28}, " +
                $"{nameof(Uniformity28)}={Uniformity28}, " +
                $"{nameof(SimulatedRsAtRelaxFreq)}=" + string.Join(", ", SimulatedRsAtRelaxFreq) + ", " +
                $"{nameof(SimulatedXAtRelaxFreq)}=" + string.Join(", ", SimulatedXAtRelaxFreq) + ", " +
                $"{nameof(FinalSimulatedImpedance)}={{{FinalSimulatedImpedance}}}, " +
                $"{nameof(AnalysisDllVersion)}={AnalysisDllVersion}, " +
                $"{nameof(CutOffHighOfDll)}={CutOffHighOfDll}, " +
                $"{nameof(CutOffLowOfDll)}={CutOffLowOfDll}, " +
                $"{nameof(HighFreqEEC)}={HighFreqEEC}, " +
                $"{nameof(LowFreqEEC)}={LowFreqEEC}";
        }
        #endregion
    }
}
