/*
 * Holds one impedance spectrum as three parallel arrays for frequency, real part and imaginary
 * part, where index i of each array belongs to the same point, plus the sign-reversal flag and a
 * comment. Initialize and Copy both replace the arrays rather than write into them.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// インピーダンスデータ(周波数・実部・虚部の列)
    /// </summary>
    public class DataImpedance : DataCommon<DataImpedance>
    {
        /// <summary>
        /// 周波数[Hz]
        /// </summary>
        public double[] F { get; set; } = new double[0];

        /// <summary>
        /// 実部(Rs)
        /// </summary>
        public double[] R { get; set; } = new double[0];

        /// <summary>
        /// 虚部(X)
        /// </summary>
        public double[] X { get; set; } = new double[0];

        /// <summary>
        /// 虚部の符号を反転して読み込んだか
        /// </summary>
        public bool ReverseSignIm { get; set; }

        /// <summary>
        /// コメント
        /// </summary>
        public string Comment { get; set; } = "";

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.F = new double[0];
            this.R = new double[0];
            this.X = new double[0];
            this.ReverseSignIm = false;
            this.Comment = "";
        }

        /// <summary>
        /// コピー(配列は複製する)
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataImpedance src)
        {
            // Clone gives this object its own arrays, so a later element write on either side does
            // not show in the other. A null array in src throws here.
            this.F = (double[])src.F.Clone();
            this.R = (double[])src.R.Clone();
            this.X = (double[])src.X.Clone();
            this.ReverseSignIm = src.ReverseSignIm;
            this.Comment = src.Comment;
        }
    }
}
