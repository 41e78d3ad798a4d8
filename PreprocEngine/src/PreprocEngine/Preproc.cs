using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XV021Analysis;

namespace PreprocEngine
{
    /// <summary>
    /// Pre-processing of an impedance spectrum before the equivalent-circuit fitting: the search for
    /// the separation frequency between the bulk arc and the low-frequency part, and the search for
    /// the extrema used as the fitting's initial values.
    /// </summary>
    /// <remarks>
    /// Both searches sort the points by frequency, smooth R and X with a 5-point cubic
    /// Savitzky-Golay filter and read the shape of the Nyquist curve X(R) from the fitted cubics:
    /// the slope dX/dR and the second derivative d2X/dR2. C = sign(X)·d2X/dR2 is negative where the
    /// curve bends like a capacitive arc and positive where it bends back between two parts. Every
    /// index in the outputs refers to the frequency-ascending order (Freqs).
    /// </remarks>
    public static class Preproc
    {
        private const int SG_SIDE_POINT_COUNT = 2;
        private const int MIN_POINT_COUNT = 2 * SG_SIDE_POINT_COUNT + 1;

        // Error codes; the caller treats 0 and 2 to 4 as success.
        private const int ERR_CD_SUCCESS = 0;       // found from the curvature
        private const int ERR_CD_INPUT = 1;         // null, F/R/X of different lengths, too few points, or smoothing failed
        private const int ERR_CD_POLE = 2;          // no bend back; separation at a pole of dX/dR
        private const int ERR_CD_NOT_FOUND = 3;     // nothing found; the whole spectrum is taken as bulk

        private const int EXTREMUM_TYPE_MAX = 1;
        private const int EXTREMUM_TYPE_MIN = -1;

        /// <summary>
        /// Finds the separation frequency between the bulk arc and the low-frequency part, between
        /// the bulk arc's top and the next arc top below it: the strongest bend back (largest
        /// positive C), else the highest-frequency pole of dX/dR (vertical tangent), else the
        /// lowest frequency. FilteredCIndex and Pole_dXdR hold the candidates in that range.
        /// </summary>
        public static void PreExecute(DataInput input, out DataPreprocOutput result, out DataPreprocInternal calcData)
        {
            result = new DataPreprocOutput();
            calcData = new DataPreprocInternal();
            if (!Prepare(input, calcData))
            {
                result.ErrorCode = ERR_CD_INPUT;
                return;
            }

            var c = calcData.C;
            var freqs = calcData.Freqs;
            // The boundary is looked for below the bulk arc's top (the highest-frequency arc top)
            // and above the next arc top, so that noise at the flat ends of the spectrum, where
            // dR nears zero and d2X/dR2 grows without bound, is not taken for it.
            var tops = ArcTopIndexes(calcData);
            int high = tops.Count > 0 ? tops.Max() : freqs.Length;
            int low = tops.Count > 1 ? tops.Where(i => i < high).Max() : -1;
            var poles = PoleIndexes(calcData.RSets.dSGPoints).Where(i => low < i && i < high).ToList();
            calcData.ArgmaxI = LocalExtremumIndexes(calcData.absC, true);
            calcData.FilteredCIndex = calcData.ArgmaxI.Where(i => c[i] > 0 && low < i && i < high).ToList();
            calcData.Pole_dXdR = poles.Select(i => freqs[i]).ToList();
            calcData.NChange = CountSignChanges(c);

            if (calcData.FilteredCIndex.Count > 0)
            {
                SetSeparation(result, freqs, calcData.FilteredCIndex.OrderByDescending(i => c[i]).First(), ERR_CD_SUCCESS, "Curvature");
            }
            else if (poles.Count > 0)
            {
                SetSeparation(result, freqs, poles.Max(), ERR_CD_POLE, "Pole");
            }
            else
            {
                SetSeparation(result, freqs, 0, ERR_CD_NOT_FOUND, "None");
            }
        }

        /// <summary>
        /// Lists the extrema of -X (arc tops as "max", valleys between arcs as "min") whose bend
        /// agrees with C: an arc top must bend like an arc (C &lt; 0), a valley must bend back (C &gt; 0).
        /// </summary>
        public static void SearchInitialValue(DataInput input, out DataSearchinitOutput result, out DataSearchInitInternal calcData)
        {
            result = new DataSearchinitOutput() { List = new Extremum[0] };
            calcData = new DataSearchInitInternal();
            if (!Prepare(input, calcData))
            {
                result.ErrorCode = ERR_CD_INPUT;
                return;
            }

            var c = calcData.C;
            var freqs = calcData.Freqs;
            var minusX = calcData.XSets.SGPoints.Select(v => -v).ToArray();
            calcData.ArgmaxI = LocalExtremumIndexes(minusX, true);
            calcData.ArgminI = LocalExtremumIndexes(minusX, false);
            calcData.ArgI = calcData.ArgmaxI.Concat(calcData.ArgminI).OrderBy(i => i).ToList();
            foreach (var i in calcData.ArgI)
            {
                bool isMax = calcData.ArgmaxI.Contains(i);
                if (isMax ? c[i] < 0 : c[i] > 0)
                {
                    calcData.FilteredCIndex.Add((i, freqs[i], minusX[i], isMax ? "max" : "min"));
                }
            }
            calcData.Pole_dXdR = PoleIndexes(calcData.RSets.dSGPoints).Select(i => freqs[i]).ToList();
            calcData.NChange = CountSignChanges(c);

            result.List = calcData.FilteredCIndex.Select(item => new Extremum(
                item.Item1,
                item.Item3.ToString(CultureInfo.InvariantCulture),
                item.Item4 == "max" ? EXTREMUM_TYPE_MAX : EXTREMUM_TYPE_MIN,
                item.Item2.ToString(CultureInfo.InvariantCulture))).ToArray();
            result.ErrorCode = result.List.Length > 0 ? ERR_CD_SUCCESS : ERR_CD_NOT_FOUND;
        }

        /// <summary>
        /// Checks the input, sorts it by frequency, smooths R and X and fills dXdR, d2XdR2, C and absC.
        /// </summary>
        private static bool Prepare(DataInput input, DataInternalBase calcData)
        {
            if (input == null || input.F == null || input.R == null || input.X == null
                || input.F.Length != input.R.Length || input.F.Length != input.X.Length
                || input.F.Length < MIN_POINT_COUNT)
            {
                return false;
            }

            var order = Enumerable.Range(0, input.F.Length).OrderBy(i => input.F[i]).ToArray();
            calcData.Freqs = order.Select(i => input.F[i]).ToArray();
            if (!Smooth(order.Select(i => input.R[i]).ToArray(), calcData.RSets)
                || !Smooth(order.Select(i => input.X[i]).ToArray(), calcData.XSets))
            {
                return false;
            }

            int n = calcData.Freqs.Length;
            var r = calcData.RSets;
            var x = calcData.XSets;
            calcData.dXdR = new double[n];
            calcData.d2XdR2 = new double[n];
            calcData.C = new double[n];
            calcData.absC = new double[n];
            for (int i = 0; i < n; i++)
            {
                double dR = r.dSGPoints[i];
                double dX = x.dSGPoints[i];
                // Second derivative of the cubic at i from the derivative coefficients.
                double d2R = r.Coeff2[i, 1] + 2 * r.Coeff2[i, 2] * i;
                double d2X = x.Coeff2[i, 1] + 2 * x.Coeff2[i, 2] * i;
                calcData.dXdR[i] = dX / dR;
                calcData.d2XdR2[i] = (d2X * dR - dX * d2R) / (dR * dR * dR);
                double signX = x.SGPoints[i] > 0 ? 1 : (x.SGPoints[i] < 0 ? -1 : 0);
                calcData.C[i] = signX * calcData.d2XdR2[i];
                calcData.absC[i] = Math.Abs(calcData.C[i]);
            }
            return true;
        }

        /// <summary>
        /// Arc tops: local maxima of -X where the curve bends like an arc (C &lt; 0).
        /// </summary>
        private static List<int> ArcTopIndexes(DataInternalBase calcData)
        {
            var c = calcData.C;
            return LocalExtremumIndexes(calcData.XSets.SGPoints.Select(v => -v).ToArray(), true).Where(i => c[i] < 0).ToList();
        }

        /// <summary>
        /// Smooths src; Coeff1 holds each point's cubic (constant to cubic term, in the sample index),
        /// Coeff2 its derivative (constant to quadratic term), dSGPoints the derivative at the point.
        /// </summary>
        private static bool Smooth(double[] src, DataSGFilter sets)
        {
            double[] dst, c0, c1, c2, c3;
            if (CSGFilter3Order.Process(SG_SIDE_POINT_COUNT, src, out dst, out c0, out c1, out c2, out c3) != CSGFilter3Order.E_ERR_CD.SUCCESS)
            {
                return false;
            }

            int n = src.Length;
            sets.SrcPoints = src;
            sets.SGPoints = dst;
            sets.Coeff1 = new double[n, 4];
            sets.Coeff2 = new double[n, 3];
            sets.dSGPoints = new double[n];
            for (int i = 0; i < n; i++)
            {
                sets.Coeff1[i, 0] = c0[i];
                sets.Coeff1[i, 1] = c1[i];
                sets.Coeff1[i, 2] = c2[i];
                sets.Coeff1[i, 3] = c3[i];
                sets.Coeff2[i, 0] = c1[i];
                sets.Coeff2[i, 1] = 2 * c2[i];
                sets.Coeff2[i, 2] = 3 * c3[i];
                sets.dSGPoints[i] = c1[i] + i * (2 * c2[i] + i * 3 * c3[i]);
            }
            return true;
        }

        /// <summary>
        /// Interior indexes where values has a local maximum (or minimum); a plateau counts once, at its first point.
        /// </summary>
        private static List<int> LocalExtremumIndexes(double[] values, bool max)
        {
            var ret = new List<int>();
            for (int i = 1; i < values.Length - 1; i++)
            {
                if (max ? (values[i] > values[i - 1] && values[i] >= values[i + 1])
                        : (values[i] < values[i - 1] && values[i] <= values[i + 1]))
                {
                    ret.Add(i);
                }
            }
            return ret;
        }

        /// <summary>
        /// Poles of dX/dR: where dR changes sign, the index of the point nearer to zero.
        /// </summary>
        private static List<int> PoleIndexes(double[] dR)
        {
            var ret = new List<int>();
            for (int i = 0; i < dR.Length - 1; i++)
            {
                if ((dR[i] < 0) != (dR[i + 1] < 0))
                {
                    ret.Add(Math.Abs(dR[i]) <= Math.Abs(dR[i + 1]) ? i : i + 1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Number of sign changes along values; zeros and NaN are skipped.
        /// </summary>
        private static int CountSignChanges(double[] values)
        {
            int count = 0;
            int lastSign = 0;
            foreach (var v in values)
            {
                int sign = v > 0 ? 1 : (v < 0 ? -1 : 0);
                if (sign == 0)
                {
                    continue;
                }
                if (lastSign != 0 && sign != lastSign)
                {
                    count++;
                }
                lastSign = sign;
            }
            return count;
        }

        private static void SetSeparation(DataPreprocOutput result, double[] freqs, int index, int errorCode, string searchMode)
        {
            result.SearchMode = searchMode;
            result.ErrorCode = errorCode;
            result.SeparationFrequencyIndex = index;
            result.SeparationFrequency = freqs[index];
        }
    }
}
