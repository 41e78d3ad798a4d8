/*
 * Picks the low and high frequency limits, and their indices, from an impedance dataset of
 * parallel F, R and X arrays. Calculate logs and rethrows any error from CalculateCore.
 * CalculateCore first sorts the data by frequency, then takes each limit by a rule chosen by the
 * cutoff mode. The high limit is either the highest frequency or the one nearest a user value. The
 * low limit is either the one nearest a user value or found from smoothed reactance around the
 * reference frequency fs.
 */
using System;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 周波数範囲を算出するクラス
    /// </summary>
    class CAnlsFreqRange
    {
        /// <summary>
        /// The trailing moving average sums 7 points, so indices 0 to 5 pass through unfiltered.
        /// </summary>
        const int WINDOW_SIZE_MOVING_FILTER = 7;  // 移動平均フィルタのウィンドウサイズ[フィルタ長]
        /// <summary>
        /// The median window of 5 spans two points on each side, so the first two and last two
        /// indices pass through unfiltered.
        /// </summary>
        const int WINDOW_SIZE_MEDIAN_FILTER = 5;  // 中央値フィルタのウィンドウサイズ[フィルタ長]

        CLocalLogWrapper m_wlog;
        readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CAnlsFreqRange()
        {
            // The log module name comes from the runtime type name, so a subclass would log under
            // its own name.
            LOG_MOD_NAME = GetType().Name;

            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);
            }
            catch (Exception)
            {
                // 呼出し元でException catchして異常終了に遷移
                throw;
            }
        }

        /// <summary>
        /// 周波数範囲算出
        /// </summary>
        /// <param name="inData">周波数データ</param>
        /// <param name="fs">自動モードで使用する基準周波数</param>
        /// <param name="method">自動/手動指定</param>
        /// <param name="indexLow">出力用インデックス以下</param>
        /// <param name="indexHigh">出力用インデックス以上</param>
        /// <param name="inputLowFreq">入力用低い周波数の値</param>
        /// <param name="inputHighFreq">入力用高い周波数の値</param>
        /// <param name="freqLow">計算された低い周波数の値</param>
        /// <param name="freqHigh">計算された高い周波数の値</param>
        public void Calculate(DataImpedance inData, double fs, E_ANA_CUTOFF_MODE method, double inputLowFreq, double inputHighFreq,
            out int indexLow, out int indexHigh, out double freqLow, out double freqHigh)
        {
            // CalculateCore assigns every out parameter before any call that can throw, so callers
            // see either all outputs or an exception.
            try
            {
                CalculateCore(inData, fs, method, inputLowFreq, inputHighFreq, out indexLow, out indexHigh, out freqLow, out freqHigh);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                //モデルレイヤからCustomApplicationExceptionをthrowすることは、すなわち、
                //アプリケーション停止することを意味する。よって、上位にスローする。
                throw;
            }
        }

        private void CalculateCore(DataImpedance inData, double fs, E_ANA_CUTOFF_MODE method, double inputLowFreq, double inputHighFreq,
            out int indexLow, out int indexHigh, out double freqLow, out double freqHigh)
        {
            freqHigh = 0.0;
            freqLow = 0.0;
            DataInternal calcData = new DataInternal();
            // All later lookups rely on this sorted copy. Returned indices refer to the sorted
            // order, not to the caller's original arrays.
            calcData.Inp = SortFreq(inData);

            indexHigh = 0;
            indexLow = 0;

            switch (method)
            {
                case E_ANA_CUTOFF_MODE.AUTO:
                    freqHigh = CalcHighFreqAuto(calcData.Inp, out indexHigh);
                    freqLow = CalcLowFreqAuto(calcData.Inp, fs, out indexLow);
                    break;

                case E_ANA_CUTOFF_MODE.MANUAL_HIGH_AUTO_LOW:
                    freqHigh = CalcHighFreqManual(calcData.Inp, inputHighFreq, out indexHigh);
                    freqLow = CalcLowFreqAuto(calcData.Inp, fs, out indexLow);
                    break;

                case E_ANA_CUTOFF_MODE.MANUAL_BOTH:
                    freqHigh = CalcHighFreqManual(calcData.Inp, inputHighFreq, out indexHigh);
                    freqLow = CalcLowFreqManual(calcData.Inp, inputLowFreq, out indexLow);
                    break;

                // For an unlisted mode, both frequencies and both indices stay at the 0 values set
                // above.
                default:
                    break;
            }
        }

        /// <summary>
        /// 高域 自動モード
        /// ソート済みデータの最も高い周波数を使用
        /// </summary>
        /// <param name="inData">データセット</param>
        /// <param name="iH">High-condition index</param>
        /// <returns>最も高い周波数</returns>
        private double CalcHighFreqAuto(DataImpedance inData, out int iH)
        {
            // On an empty frequency array, iH becomes -1 and Last throws
            // InvalidOperationException.
            iH = inData.F.Length - 1;
            return inData.F.Last();
        }

        /// <summary>
        /// 高域 マニュアルモード
        /// ユーザー入力の周波数に最も近い周波数を使用
        /// </summary>
        /// <param name="inData">データセット</param>
        /// <param name="inputHighFreq">ユーザ入力のhigh</param>
        /// <param name="iH">High condition index</param>
        /// <returns></returns> 
        private double CalcHighFreqManual(DataImpedance inData, double inputHighFreq, out int iH)
        {
            double diff = Double.MaxValue;
            int index = 0;
            for (int i = 0; i < inData.F.Length; i++)
            {
                var d = Math.Abs(inData.F[i] - inputHighFreq);
                // Using <= means that on a tie the later, higher-frequency point wins. For
                // example, with F = {10, 20} and input 15, index 1 (20) is chosen.
                if (d <= diff)
                {
                    diff = d;
                    index = i;
                }
            }
            var re = inData.F[index];
            iH = index;
            return re;
        }

        /// <summary>
        /// 低域 自動モード
        /// フィルタ処理したリアクタンスの絶対値がfs以上の範囲で最大となる点の値を2倍し、
        /// fs以下の範囲でその値に最も近い点の周波数をフィッティングの演算に使用
        /// </summary>
        /// <param name="inData">データセット</param>
        /// <param name="fs">基準周波数</param>
        /// <param name="iL">Low condition index</param>
        /// <returns></returns> 
        private double CalcLowFreqAuto(DataImpedance inData, double fs, out int iL)
        {
            try
            {
                // X must be at least as long as F, because F is indexed with X's indices in the
                // queries below.
                int dataLen = inData.X.Length;

                double[] filteredMoveX = new double[dataLen];
                double[] filteredMedianX = new double[dataLen];

                for (int i = 0; i < dataLen; i++)
                {
                    filteredMoveX[i] = FilterMovingAverage(i, inData.X, WINDOW_SIZE_MOVING_FILTER); // 移動平均フィルタ
                }

                // The median runs on the moving-average output, not on the raw X, so the two
                // filters are chained.
                for (int i = 0; i < dataLen; i++)
                {
                    filteredMedianX[i] = FilterMedian(i, filteredMoveX, WINDOW_SIZE_MEDIAN_FILTER); // 中央値フィルタ
                }

                // fs以上の範囲で、リアクタンスの最大値を取得する。
                //※Xは負値（逆起電力）があり得ることから、絶対値で最大値を求める。
                var maxOfX = Enumerable.Where(Enumerable.Select(filteredMedianX, (xs, index) => xs), (xs, index) => inData.F[index] >= fs)
                                .Select(xs => Math.Abs(xs)).Max();

                //リアクタンスが最大値となる点を取得する。
                var peak = Enumerable.Where(Enumerable.Select(filteredMedianX, (xs, index) => new { xs = Math.Abs(xs), index })
                    , item => inData.F[item.index] >= fs && Math.Abs(item.xs) == maxOfX).First();
                // maxOfX is the largest absolute filtered reactance among points with F >= fs. If
                // there is no such point, Max throws InvalidOperationException, which is logged
                // and rethrown below. peak is the first such point reaching that value, so offsetX
                // always equals maxOfX times 2. For example, a maximum of 30 gives a target of 60.
                var offsetX = Math.Abs(filteredMedianX[peak.index]) * 2; // ハーフパワーを想定し2倍する

                double diff = Double.MaxValue;
                int index = 0;
                var diffX = Enumerable.Select(filteredMedianX, (xs) => Math.Abs(xs));
                // fs以下の範囲で、オフセット値との差異が最も小さいリアクタンスの周波数をフィッティングする範囲のLOWの値として取得する
                for (int i = 0; i < dataLen; i++)
                {
                    // Only points at or below fs are candidates. If none exist, index stays 0 and
                    // the lowest frequency is returned.
                    if (inData.F[i] <= fs)
                    {
                        var d = Math.Abs(diffX.ToArray()[i] - offsetX);
                        // The strict < keeps the earliest (lowest-frequency) point on ties. With a
                        // target of 60, a point with |X| 58 beats one with 63.
                        if (d < diff)
                        {
                            diff = d;
                            index = i;
                        }
                    }
                }

                var re = inData.F[index];
                iL = index;
                return re;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 低域 マニュアルモード
        /// ユーザー入力の周波数に最も近い周波数を使用
        /// </summary>
        /// <param name="inData">データセット</param>
        /// <param name="inputLowFreq">ユーザ入力のlow</param>
        /// <param name="iL">Low condition index</param>
        /// <returns></returns> 
        private double CalcLowFreqManual(DataImpedance inData, double inputLowFreq, out int iL)
        {
            // Unlike the high-side search, this uses a strict <, so on a tie the earlier,
            // lower-frequency point is kept. An empty F array makes the F[index] read below throw.
            double diff = Double.MaxValue;
            int index = 0;
            for (int i = 0; i < inData.F.Length; i++)
            {
                var d = Math.Abs(inData.F[i] - inputLowFreq);
                if (d < diff)
                {
                    diff = d;
                    index = i;
                }
            }
            var re = inData.F[index];
            iL = index;
            return re;
        }

        /// <summary>
        /// 周波数をソートする
        /// </summary>
        /// <param name="inDatas">データセット</param>
        /// <returns>ソート済みデータセット</returns>
        /// <remarks>ソート後も各項目の波形データの順番を同一にしておく(接続関係)</remarks>
        internal static DataImpedance SortFreq(DataImpedance inDatas)
        {
            // Each frequency is paired with its original index so that R and X can be reordered
            // identically. OrderBy is a stable sort, so equal frequencies keep their input order.
            var ordered = Enumerable.Select(inDatas.F, (value, index) => new { value, index })
                    .OrderBy(item => item.value).ToArray();
            var sorted = new DataImpedance();
            sorted.F = ordered.Select(item => item.value).ToArray();
            // R and X are read through the original indices, which keeps every (F, R, X) triple
            // together after sorting.
            sorted.R = ordered.Select(item => inDatas.R[item.index]).ToArray();
            sorted.X = ordered.Select(item => inDatas.X[item.index]).ToArray();
            return sorted;
        }

        /// <summary>
        /// 移動平均フィルタ
        /// 念のためソート後のデータに対して実施する
        /// </summary>
        /// <param name="targetIndex">処理対象インデックス</param>
        /// <param name="srcVals">フィルタ対象の配列</param>
        /// <param name="windowSize">フィルタ長をwindow-sizeで指定する</param>
        /// <returns>平均値</returns>
        private double FilterMovingAverage(int targetIndex, double[] srcVals, int windowSize)
        {
            // Only indices with a full trailing window of windowSize points are averaged; earlier
            // ones are returned unchanged.
            if ( targetIndex < (windowSize - 1))
            {
                // ウィンドウサイズに満たないデータインデックスに関しては、そのままの値を返す
                return srcVals[targetIndex];
            }
            double avg = 0;
            // The loop walks backward from targetIndex over windowSize points. For window 7 at
            // index 6, it sums indices 6 down to 0 and divides by 7.
            for ( int i = targetIndex; (targetIndex - (windowSize - 1)) <= i; i-- )
            {
                avg = avg + srcVals[i];
            }

            return (avg / windowSize);
        }

        /// <summary>
        /// 中央値フィルタ
        /// 念のためソート後のデータに対して実施する
        /// </summary>
        /// <param name="targetIndex">処理対象インデックス</param>
        /// <param name="srcVals">フィルタ対象の配列</param>
        /// <param name="windowSize">フィルタ長をwindow-sizeで指定する</param>
        /// <returns>中央値</returns>
        private double FilterMedian(int targetIndex, double[] srcVals, int windowSize)
        {
            int rangeHalf = (windowSize / 2);
            // For windowSize 5, rangeHalf is 2 and rangeLastSame is 0, so the window is
            // targetIndex-2 to targetIndex+2.
            int rangeLastSame = (windowSize + 1) & 1;

            // Indices too close to either end for a full window are returned unchanged. With
            // length 10 and window 5, only indices 2 to 7 are filtered.
            if( (targetIndex < rangeHalf) || ( (srcVals.Length - (rangeHalf + rangeLastSame)) <= targetIndex))
            {
                // ウィンドウサイズに満たないデータインデックスに関しては、そのままの値を返す
                return srcVals[targetIndex];
            }

            double[] Vals = new double[windowSize];

            int idxBuff = 0;
            for (int i = targetIndex - rangeHalf; i <= (targetIndex + (rangeHalf + rangeLastSame)); i++)
            {
                Vals[idxBuff++] = srcVals[i];
            }

            // The window is copied into Vals before sorting, so the source array keeps its order
            // for the following indices.
            Array.Sort(Vals);
            // For 5 values, middleIndex is 2, the third smallest value, which is the median.
            int middleIndex = (Vals.Length - 1) / 2;
            return Vals[middleIndex];
        }

        /// <summary>
        /// Working container for one calculation. CalculateCore replaces its default Inp with the
        /// sorted dataset.
        /// </summary>
        private class DataInternal
        {
            /// <summary>
            /// 差分
            /// </summary>
            public double[] Xs { set; get; }
            /// <summary>
            /// 入力値
            /// </summary>
            public DataImpedance Inp { get; set; } = new DataImpedance();
        }
    }
}
