/*
 * Times code sections with a list of stopwatches addressed by index. Start and Stop measure one
 * interval each and can append it to a text file per name. ReStart and Pause add intervals
 * together and count them, and Dump writes totals and averages as CSV rows. Every public method
 * other than the constructors carries a Conditional attribute, so callers built without
 * USE_MEAS_TIME or USE_MEAS_TIME_TOTAL drop the calls together with their arguments. The stopwatch
 * list and the run-count list always grow and clear together, so an index refers to the same entry
 * in both.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GALRALIX.Helper
{
    /// <summary>
    /// 計量時間測定クラス
    /// </summary>
    internal class CMeasTime
    {
        private List<Stopwatch> m_swTimeList = new List<Stopwatch>();
        private List<int> m_restartCnt = new List<int>();
        private string m_targetName = "";

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CMeasTime() { }

        /// <summary>
        /// 初期化とリストの数を設定して生成するコンストラクタ
        /// </summary>
        /// <param name="targetName">計量時間保存の決め文字を設定：保存ファイル名の一部になる</param>
        /// <param name="count">生成する個数</param>
        public CMeasTime(string targetName, int count = 0)
        {
            m_targetName = targetName;
            for (int i = 0; i < count; i++)
            {
                m_swTimeList.Add(new Stopwatch());
                m_restartCnt.Add(0);
            }
        }

        /// <summary>
        /// 計測開始 : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME が定義されているときだけ計量する]
        /// </summary>
        /// <param name="idx">計測再開ウォッチ番号</param>
        [Conditional("USE_MEAS_TIME")]
        public void Start(int idx)
        {
            // Indices past the end are filled in: with 2 stopwatches and idx 4, entries 2, 3 and 4
            // are added.
            if(m_swTimeList.Count <= idx)
            {
                // 足りない分を追加する
                for(int i = m_swTimeList.Count; i<= idx; i++)
                {
                    m_swTimeList.Add(new Stopwatch());
                    m_restartCnt.Add(0);
                }
            }
            // Restart resets the elapsed time, so each Start measures a fresh interval; the run
            // count is not touched.
            m_swTimeList[idx].Restart();
        }

        /// <summary>
        /// 計測終了 : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME が定義されているときだけ計量する]
        /// </summary>
        /// <param name="idx">計測再開ウォッチ番号</param>
        /// <param name="name">保存ファイルの項目文字列名</param>
        /// <param name="dump">途中経過を保存 または 終了時にファイルに保存</param>
        [Conditional("USE_MEAS_TIME")]
        public void Stop(int idx, string name = "", bool dump = false)
        {
            // Stop adds no entries, so idx must already have been created by the constructor,
            // Start or ReStart.
            m_swTimeList[idx].Stop();
            if(string.IsNullOrEmpty(name))
            {
                name = idx.ToString();
            }

            // 途中経過を保存：ファイル名に ウォッチ番号がつく
            if(dump)
            {
                // The file is appended to, and its path is relative to the current directory, with
                // one file per target and name.
                using (StreamWriter sw = new StreamWriter(
                    String.Format(".\\time_{0}_{1}.txt", m_targetName, name),
                    true,
                    Encoding.UTF8))
                {
                    sw.WriteLine(string.Format("{0}: {1}", name, m_swTimeList[idx].ElapsedMilliseconds));
                }
            }
        }

        /// <summary>
        /// 再計測開始 : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME_TOTAL が定義されているときだけ計量する]
        /// </summary>
        /// <param name="idx">計測再開ウォッチ番号</param>
        [Conditional("USE_MEAS_TIME_TOTAL")]
        public void ReStart(int idx)
        {
            if (m_swTimeList.Count <= idx)
            {
                // 足りない分を追加する
                for (int i = m_swTimeList.Count; i <= idx; i++)
                {
                    m_swTimeList.Add(new Stopwatch());
                    m_restartCnt.Add(0);
                }
            }
            // Start, unlike Restart, keeps the elapsed time, so repeated ReStart and Pause pairs
            // add up. The count records how many intervals were added.
            m_swTimeList[idx].Start();
            m_restartCnt[idx]++;
        }

        /// <summary>
        /// 計測ポーズ : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME_TOTAL が定義されているときだけ計量する]
        /// </summary>
        /// <param name="idx">計測再開ウォッチ番号</param>
        [Conditional("USE_MEAS_TIME_TOTAL")]
        public void Pause(int idx)
        {
            m_swTimeList[idx].Stop();
        }

        /// <summary>
        /// 平均の計量時間を保存(ローカルの相対フォルダ) : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME_TOTAL が定義されているときだけ計量する]
        /// </summary>
        /// <param name="dumpFileName">保存するファイル名</param>
        [Conditional("USE_MEAS_TIME_TOTAL")]
        public void Dump(string dumpFileName)
        {
            // The header is written only when the file is new, so later dumps append rows under
            // the first header.
            if (!File.Exists(dumpFileName))
            {
                using (StreamWriter sw = new StreamWriter(
                    dumpFileName,
                    true,
                    Encoding.UTF8))
                {
                    sw.WriteLine("index,count,time[ticks],average[ticks],time[ms],average[ms]");
                }
            }

            using (StreamWriter wrt = new StreamWriter(
                    dumpFileName,
                    true,
                    Encoding.UTF8))
            {
                for(int i= 0; i<m_swTimeList.Count; i++)
                {
                    double avg = 0.0;

                    // The division is done in double: 1000 ticks over 3 runs gives 333.33...
                    if(0 < m_restartCnt[i])
                        avg = (double)m_swTimeList[i].ElapsedTicks / m_restartCnt[i];

                    // Ticks are converted through Stopwatch.Frequency: 30000 ticks at a frequency
                    // of 10000000 per second give 3 ms, and over 3 runs an average of 1 ms.
                    double timeMs = (double)m_swTimeList[i].ElapsedTicks / Stopwatch.Frequency * 1000;

                    double avgMs = (0 < m_restartCnt[i]) ? timeMs / m_restartCnt[i] : 0.0;
                    wrt.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}",
                        i, m_restartCnt[i], m_swTimeList[i].ElapsedTicks, avg, timeMs, avgMs));
                }


            }
        }

        /// <summary>
        /// 計量時間をクリアする : デフォ無効
        /// [manual-buildbatにUSE_MEAS_TIME_TOTAL が定義されているときだけ計量する]
        /// </summary>
        [Conditional("USE_MEAS_TIME_TOTAL")]
        public void Clear()
        {
            // After clearing, Start or ReStart creates the stopwatches again as needed.
            m_swTimeList.Clear();
            m_restartCnt.Clear();
        }
    }
}
