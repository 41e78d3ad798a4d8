/*
 * Holds the three user-entered circuit analysis settings: relaxation frequency, Rratio and
 * uniformity. Each is a DataExpansionDouble that Initialize configures with a NaN default and a
 * fixed range. IsSet reports whether all three have moved off that NaN default, and Copy transfers
 * values between instances without replacing the wrapper objects.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 回路解析設定値
    /// </summary>
    public class DataAnlsSettingsCircuit : DataCommon<DataAnlsSettingsCircuit>
    {
        #region 定数
        /// <summary>
        /// 回路解析設定値.緩和周波数の初期値
        /// </summary>
        public const double DEFAULT_CIRCUIT_RELAXFREQ = double.NaN;
        /// <summary>
        /// 回路解析設定値.Rratioの初期値
        /// </summary>
        public const double DEFAULT_CIRCUIT_RRATIO = double.NaN;
        /// <summary>
        /// 回路解析設定値.Uniformityの初期値
        /// </summary>
        public const double DEFAULT_CIRCUIT_UNIFORMITY = double.NaN;

        /// <summary>
        /// 回路解析設定値.緩和周波数の下限値
        /// </summary>
        private const double CIRCUIT_RELAXFREQ_MIN = 0.001;
        /// <summary>
        /// 回路解析設定値.緩和周波数の上限値
        /// </summary>
        private const double CIRCUIT_RELAXFREQ_MAX = 300000000.0;
        /// <summary>
        /// 回路解析設定値.Rratioの下限値
        /// </summary>
        private const double CIRCUIT_RRATIO_MIN = 0.000001;
        /// <summary>
        /// 回路解析設定値.Rratioの上限値
        /// </summary>
        private const double CIRCUIT_RRATIO_MAX = 1.0;
        /// <summary>
        /// 回路解析設定値.Uniformityの下限値
        /// </summary>
        private const double CIRCUIT_UNIFORMITY_MIN = 0.000001;
        /// <summary>
        /// 回路解析設定値.Uniformityの上限値
        /// </summary>
        private const double CIRCUIT_UNIFORMITY_MAX = 1.0;
        #endregion
        #region Public Member
        /// <summary>
        /// 緩和周波数
        /// </summary>
        public DataExpansionDouble RelaxFreq { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// Rratio
        /// </summary>
        public DataExpansionDouble Rratio { get; set; } = new DataExpansionDouble();

        /// <summary>
        /// Uniformity
        /// </summary>
        public DataExpansionDouble Uniformity { get; set; } = new DataExpansionDouble();
        #endregion
        #region Public method
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Ranges passed here are 0.001 to 300000000 for relaxation frequency and 0.000001 to
            // 1.0 for Rratio and uniformity. Every default is NaN, so a freshly initialized
            // instance fails IsSet. In .NET custom format syntax, "0.00000E+00" is scientific
            // notation with five decimals, turning 1234.5 into 1.23450E+03.
            RelaxFreq.Initialize(DEFAULT_CIRCUIT_RELAXFREQ, CIRCUIT_RELAXFREQ_MIN, CIRCUIT_RELAXFREQ_MAX, 0.0, "0.00000E+00", false);
            Rratio.Initialize(DEFAULT_CIRCUIT_RRATIO, CIRCUIT_RRATIO_MIN, CIRCUIT_RRATIO_MAX, 0.0, "0.00000E+00", false);
            Uniformity.Initialize(DEFAULT_CIRCUIT_UNIFORMITY, CIRCUIT_UNIFORMITY_MIN, CIRCUIT_UNIFORMITY_MAX, 0.0, "0.00000E+00", false);
        }
        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataAnlsSettingsCircuit src)
        {
            // Copies into the existing objects rather than assigning new ones, so anything holding
            // RelaxFreq, Rratio or Uniformity keeps the same instance.
            RelaxFreq.Copy(src.RelaxFreq);
            Rratio.Copy(src.Rratio);
            Uniformity.Copy(src.Uniformity);
        }
        /// <summary>
        /// 設定値が全て入力されているかチェック
        /// </summary>
        /// <returns>true：入力されている</returns>
        public bool IsSet()
        {
            // IsNaN is required because NaN compares unequal to everything, itself included, so a
            // test such as Value == DEFAULT_CIRCUIT_RELAXFREQ would never be true. A single NaN
            // among the three is enough to return false.
            if (double.IsNaN(RelaxFreq.Value) || double.IsNaN(Rratio.Value) || double.IsNaN(Uniformity.Value))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
