/*
 * Smooths a series with a moving cubic least-squares fit and reports, for every sample, the four
 * coefficients of the cubic used there. Process is the entry point: it runs ProcessCore and turns
 * any exception into an E_ERR_CD value, so no exception escapes to the caller. ProcessCore slides
 * a window of 2·sidePointCount+1 samples across the data, fits each window through
 * CalculateCoefficients, and keeps the centre value of each fit. Samples too close to either end
 * for a full window are read off the first or last window's cubic, evaluated away from its centre.
 */
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearRegression;

namespace PreprocEngine
{
    /// <summary>
    /// サビツキー・ゴーレイ平滑化クラス
    /// </summary>
    internal static class CSGFilter3Order{

        /// <summary>
        /// エラーコード
        /// </summary>
        public enum E_ERR_CD{
            /// <summary>
            /// 成功
            /// </summary>
            SUCCESS = 0,
            /// <summary>
            /// ゼロ除算
            /// </summary>
            ERR_DIV_ZERO = 1,
            /// <summary>
            /// オーバーフロー
            /// </summary>
            ERR_OVERFLOW =2,
            /// <summary>
            /// その他
            /// </summary>
            ERR_OTHER =3
        }

        /// <summary>平滑化処理を行います。</summary>
        /// <param name="sidePointCount">平滑化ポイント数</param>
        /// <param name="srcPoints">処理対象</param>
        /// <param name="dstPoints">平滑化処理結果</param>
        /// <returns>エラーコード</returns>
        public static E_ERR_CD Process(int sidePointCount, double[] srcPoints, out double[] dstPoints, out double[] coeff0s, out double[] coeff1s, out double[] coeff2s, out double[] coeff3s)
        {
            // dstPoints is assigned only after ProcessCore returns, so it stays null on every
            // failure path.
            dstPoints = null;
            E_ERR_CD errCd = E_ERR_CD.ERR_OTHER; 
            coeff0s = null;
            coeff1s = null;
            coeff2s = null;
            coeff3s = null;

            try
            {
                // ProcessCore writes the coefficient arrays straight into these out parameters, so
                // after an exception they may already hold allocated, partly filled arrays rather
                // than null.
                dstPoints = ProcessCore(sidePointCount, srcPoints, out coeff0s, out coeff1s, out coeff2s, out coeff3s);
                errCd =  E_ERR_CD.SUCCESS;
            }
            catch (DivideByZeroException)
            {
                errCd = E_ERR_CD.ERR_DIV_ZERO;
            }
            catch (OverflowException)
            {
                errCd = E_ERR_CD.ERR_OVERFLOW;
            }
            catch (Exception)
            {
                // Also catches a null srcPoints and the index error raised when sidePointCount
                // exceeds the sample count, reporting both as ERR_OTHER.
                errCd = E_ERR_CD.ERR_OTHER;
            }
            return errCd;
        }

        /// <summary>平滑化処理を行います。</summary>
        /// <param name="sidePointCount">平滑化ポイント数</param>
        /// <param name="srcPoints">処理対象</param>
        /// <returns>平滑化処理結果</returns>
        private static double[] ProcessCore(int sidePointCount, double[] srcPoints, out double[] coeff0s, out double[] coeff1s, out double[] coeff2s, out double[] coeff3s)
        {
            // Uses sample indices 0..n-1 as x. Each window is fitted in the offset from its centre
            // (powers of large absolute indices make the fit ill-conditioned); the coefficients it
            // hands out are the same cubic in the absolute index.
            var x = Enumerable.Range(0, srcPoints.Length).Select(i => (double)i).ToArray();
            coeff0s = new double[srcPoints.Length];
            coeff1s = new double[srcPoints.Length];
            coeff2s = new double[srcPoints.Length];
            coeff3s = new double[srcPoints.Length];
            var dstPoints = new double[srcPoints.Length];
            // With fewer than 2·sidePointCount+1 samples no window is fitted, so these and the
            // first/last arrays stay zero and the edge loops write 0 to every output and
            // coefficient.
            var firstCoeff0 = 0.0;
            var firstCoeff1 = 0.0;
            var firstCoeff2 = 0.0;
            var firstCoeff3 = 0.0;
            var lastCoeff0 = 0.0;
            var lastCoeff1 = 0.0;
            var lastCoeff2 = 0.0;
            var lastCoeff3 = 0.0;
            // The first and last windows' cubics in the offset from their centres.
            var first = new double[4];
            var last = new double[4];
            // Centres run from sidePointCount to length − sidePointCount − 1 so each window lies
            // inside the array; with sidePointCount 2 and 10 samples the centres are 2..7, and
            // centre 2 covers indices 0..4.
            for (int i = sidePointCount; i < srcPoints.Length - sidePointCount; i++)
            {
                var start = i - sidePointCount;
                // count is 2·sidePointCount+1; a cubic has four coefficients, so the fit is
                // determined only when this is at least 4, i.e. sidePointCount of 2 or more.
                var count = 
                    i + sidePointCount - start + 1;

                var x2 = new double[count];
                var y2 = new double[count];
                Array.Copy(x,start,x2,0,count);
                Array.Copy(srcPoints,start,y2,0,count);
                // Turns the window's x values into offsets −sidePointCount..+sidePointCount, so
                // every window is fitted on the same small abscissae.
                for (int k = 0; k < count; k++) x2[k] -= x[i];

                CalculateCoefficients(x2, y2, out var b0, out var b1, out var b2, out var b3);

                // b0 + b1·t + b2·t² + b3·t³ with t = x - x[i], expanded in powers of x.
                coeff0s[i] = b0 - x[i] * (b1 - x[i] * (b2 - x[i] * b3));
                // Example: centre 5 with b = (1, 0, 0, 1), i.e. 1 + (x−5)³, gives coeff0 = −124,
                // coeff1 = 75, coeff2 = −15, coeff3 = 1.
                coeff1s[i] = b1 - x[i] * (2 * b2 - 3 * x[i] * b3);
                coeff2s[i] = b2 - 3 * x[i] * b3;
                coeff3s[i] = b3;
                // The centred cubic at the window centre is its constant term.
                dstPoints[i] = b0;

                // With exactly 2·sidePointCount+1 samples there is one centre and both branches
                // fire for it, so first and last hold the same fit.
                if (i==sidePointCount){
                    firstCoeff0 = coeff0s[i];
                    firstCoeff1 = coeff1s[i];
                    firstCoeff2 = coeff2s[i];
                    firstCoeff3 = coeff3s[i];
                    first = new[] { b0, b1, b2, b3 };
                }
                if (i==srcPoints.Length - sidePointCount - 1){
                    lastCoeff0 = coeff0s[i];
                    lastCoeff1 = coeff1s[i];
                    lastCoeff2 = coeff2s[i];
                    lastCoeff3 = coeff3s[i];
                    last = new[] { b0, b1, b2, b3 };
                }
            }
            for (int i = 0; i < sidePointCount; i++){
                // x[i] equals i, so t runs from −sidePointCount to −1; with sidePointCount 2,
                // indices 0 and 1 use offsets −2 and −1 of the first window, and their
                // coefficients repeat that window's, so evaluating them at x[i] gives the same
                // value.
                var t = x[i] - sidePointCount;
                var dstPoint = first[0] + t * (first[1] + t * (first[2] + t * first[3]));
                coeff0s[i] = firstCoeff0;
                coeff1s[i] = firstCoeff1;
                coeff2s[i] = firstCoeff2;
                coeff3s[i] = firstCoeff3;
                dstPoints[i] = dstPoint;
            }
            for (int i = srcPoints.Length - sidePointCount; i <  srcPoints.Length; i++){
                // Offsets run 1..sidePointCount past the last centre; with 10 samples and
                // sidePointCount 2, indices 8 and 9 use offsets 1 and 2 of the window centred on
                // 7.
                var t = x[i] - (srcPoints.Length - sidePointCount - 1);
                var dstPoint = last[0] + t * (last[1] + t * (last[2] + t * last[3]));
                coeff0s[i] = lastCoeff0;
                coeff1s[i] = lastCoeff1;
                coeff2s[i] = lastCoeff2;
                coeff3s[i] = lastCoeff3;
                dstPoints[i] = dstPoint;
            }

            return dstPoints;
        }
        
        /// <summary>
        /// 多重回帰分析により、係数を求める。
        /// </summary>
        static private void CalculateCoefficients(double[] x, double[] y, out double coeff0, out double coeff1, out double coeff2, out double coeff3)
        {
            // Builds an n×4 design matrix whose row i is (1, x, x², x³) for x[i]; the row for
            // offset −2 is (1, −2, 4, −8).
            Matrix<double> X = Matrix<double>.Build.Dense(x.Length,4,
                (i, j) => {
                    switch (j){
                        case 0:
                            return 1.0;
                        case 1:
                            return x[i];
                        case 2:
                            return Math.Pow(x[i], 2);
                        case 3:
                            return Math.Pow(x[i], 3);
                        default:
                            throw new InvalidOperationException();
                    }
                });

            Vector<double> Y = Vector<double>.Build.DenseOfArray(y);
            // Least-squares fit by QR decomposition; the result holds the coefficients in order
            // from constant to cubic.
            var result = MultipleRegression.QR(X, Y);
            coeff0 = result[0];
            coeff1 = result[1];
            coeff2 = result[2];
            coeff3 = result[3];
        }
    }
}
