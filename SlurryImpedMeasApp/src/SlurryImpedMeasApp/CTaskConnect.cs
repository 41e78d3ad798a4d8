/*
 * Background task that watches registered devices, split between a USB manager and a LAN manager
 * by each device's connect type. Each cycle, if any devices are registered and the monitor
 * interval has elapsed, it acts on the mode set by SetConnOpeMode. INIT or CONNECT tries to
 * connect both managers and then drops to DISCONN, DISCONN runs disconnect checks, and IDLE does
 * nothing. After each pass it checks every device, and a CONNECT pass that finds a failure sends
 * both managers' errors to DispErrMsg once the lock is released. Mode, interval stopwatch and
 * measuring flag share m_lock, and post-processing releases both managers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TaskCtrl;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 接続スクリーン情報
    /// </summary>
    public class CConnScreenInfo
    {
        /// <summary>
        /// 接続中かどうか
        /// </summary>
        public bool IsConnect { get; set; }
        /// <summary>
        /// 機器情報
        /// </summary>
        public DataDevInfo DevInfo { get; set; }
    }

    /// <summary>
    /// 接続処理用タスククラス
    /// </summary>
    internal class CTaskConnect : CTaskThreadBase
    {
        /// <summary>
        /// 接続処理状態
        /// </summary>
        public enum E_TASKCONN_MODE
        {
            /// <summary>
            /// 接続初期化
            /// </summary>
            INIT,
            /// <summary>
            /// 切断接続
            /// </summary>
            DISCONN,
            /// <summary>
            /// 切断と接続チェック
            /// </summary>
            CONNECT,
            /// <summary>
            /// 切断も接続チェックもしない
            /// </summary>
            IDLE,
        }

        /// <summary>
        /// タスク実行周期[ms]
        /// </summary>
        private const int TASK_INVAL_MS = 100;
        /// <summary>
        /// 初期化時の通知インターバル[ms]
        /// </summary>
        private const int MON_INIT_INVAL_MS = 500;
        /// <summary>
        /// 接続エラー時の切断確認監視間隔[ms]
        /// </summary>
        private const int MON_DISCONN_INVAL_MS = 5000;

        /// <summary>
        /// ログ出力用モジュール名
        /// </summary>
        private string LOG_MOD_NAME;
        /// <summary>
        /// ログ出力用ログ出力ユーティリティ用出力ラッパークラス
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// USB接続管理オブジェクト
        /// </summary>
        private CConnUSB m_connUSB;

        /// <summary>
        /// LAN接続管理オブジェクト
        /// </summary>
        private CConnLAN m_connLAN;

        // 切断・接続処理インターバル
        private Stopwatch m_swMonInval = new Stopwatch();
        /// <summary>
        /// Starts at 500 ms so the first pass comes soon. UpdateMonInterval raises it to 5000 after
        /// the first full pass, and nothing in this class lowers it again.
        /// </summary>
        private long m_monInvalTimeMs = MON_INIT_INVAL_MS;

        // 接続ハンドラ
        private E_TASKCONN_MODE m_connMode = E_TASKCONN_MODE.DISCONN;

        // 現在測定しているかどうか
        private bool m_currentMeasuring = false;

        // インスタンスの排他を取る為のオブジェクト
        private object m_lock = new object();

        /// <summary>
        /// Indexes into m_swTimeList, which only InitStopWatchs fills with its two stopwatches.
        /// </summary>
        private const int SW_RUN_IDX = 0;
        private const int SW_CONN_IDX = 1;
        private List<Stopwatch> m_swTimeList = new List<Stopwatch>();


        /// <summary>
        /// エラー情報表示するためのコールバック関数を取得・設定する
        /// </summary>
        public Action<List<(E_DEVTYP_NO, E_ERR_CONN_CODE)>> DispErrMsg { get; set; }

        /// <summary>
        /// 現在測定中かどうか取得・設定する
        /// </summary>
        public bool CurrentMeasuring
        {
            get
            {
                lock (m_lock)
                {
                    return m_currentMeasuring;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_currentMeasuring = value;
                    if (m_connLAN != null)
                    {
                        // LAN接続（SP-1）の接続チェックは、測定中は無効にする
                        m_connLAN.EnableCheckConnect2 = !m_currentMeasuring;
                    }
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger"></param>
        public CTaskConnect(ILocalLog logger)
        {
            if (logger == null)
            {
                throw new System.ArgumentNullException("Argument logger is null.");
            }
            LOG_MOD_NAME = GetType().Name;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME,
                    new E_LOG_ID[2] { E_LOG_ID.APP, E_LOG_ID.DATA_ACQ });
                TaskIntervalTime = TASK_INVAL_MS;
                m_connUSB = new CConnUSB(logger);
                // Both managers log through the logger passed in by the caller.
                m_connLAN = new CConnLAN(logger);
            }
            catch (System.Exception ex)
            {
                logger.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// 接続処理状態設定
        /// </summary>
        /// <param name="mode"></param>
        public void SetConnOpeMode(E_TASKCONN_MODE mode)
        {
            try
            {
                lock (m_lock)
                {
                    // The stopwatch is touched only on a real change of mode, so setting the
                    // current mode again leaves the timing as it is.
                    if (m_connMode != mode)
                    {
                        m_connMode = mode;
                        switch (mode)
                        {
                            // Reset stops the stopwatch, and IsCheckMonInterval lets a stopped
                            // stopwatch pass at once. A request to connect is therefore handled on
                            // the next 100 ms cycle instead of after up to 5000 ms.
                            case E_TASKCONN_MODE.INIT:
                            case E_TASKCONN_MODE.CONNECT:
                            case E_TASKCONN_MODE.IDLE:
                                m_swMonInval.Reset();
                                break;
                            // DISCONN restarts the stopwatch, so the next disconnect check waits a
                            // full interval from now.
                            default:
                                // DISCONN
                                m_swMonInval.Restart();
                                break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// The lock is reentrant, so RunMonitor can call this while already holding m_lock.
        /// </summary>
        public E_TASKCONN_MODE GetConnOpeMode()
        {
            lock (m_lock)
            {
                return m_connMode;
            }
        }

        /// <summary>
        /// 機器情報追加
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="screen"></param>
        /// <param name="prevConn"></param>
        public void Add(IDevBase dev, Action<CConnScreenInfo> screen, DataDevInfo prevConn = null)
        {
            // A device is kept by at most one manager. Registering it under one type removes it
            // from the other, and any other type removes it from both.
            switch (dev.ConnectType)
            {
                case E_COMMUNICATION_TYPE.USB:
                    m_connUSB.Add(dev, screen, prevConn);
                    m_connLAN.Delete(dev);
                    break;
                case E_COMMUNICATION_TYPE.LAN:
                    m_connUSB.Delete(dev);
                    m_connLAN.Add(dev, screen, prevConn);
                    break;
                default:
                    m_connUSB.Delete(dev);
                    m_connLAN.Delete(dev);
                    break;
            }
        }

        /// <summary>
        /// 機器情報削除
        /// </summary>
        /// <param name="dev"></param>
        public void Delete(IDevBase dev)
        {
            m_connUSB.Delete(dev);
            m_connLAN.Delete(dev);
        }

        /// <summary>
        /// タスク処理（前処理）
        /// </summary>
        /// <returns></returns>
        protected override bool TaskPreProc()
        {
            return true;
        }

        /// <summary>
        /// タスク処理（本処理）
        /// </summary>
        /// <returns></returns>
        protected override bool TaskMainProc()
        {
            try
            {
                // Quick check made without the lock. RunMonitor checks again under the lock,
                // because Add and Delete do not take m_lock.
                if (GetDevCount() <= 0)
                {
                    return true;
                }

                RunMonitor();
            }
            catch (System.Exception ex)
            {
                m_wlog.LogErr(ex);
                // Exceptions are logged, and the cycle reports false to the base task instead of
                // throwing.
                return false;
            }
            return true;
        }

        private void RunMonitor()
        {
            E_TASKCONN_MODE curMode;
            bool resCheck = false;
            // The interval check, the connect or disconnect step and the full check form one
            // locked pass, so a SetConnOpeMode call from another thread waits until the pass ends.
            lock (m_lock)
            {
                if (GetDevCount() <= 0)
                {
                    return;
                }

                // 定期更新処理チェック
                if (!IsCheckMonInterval())
                {
                    return;
                }

                curMode = GetConnOpeMode();
                // IsCheckMonInterval has already passed and restarted the stopwatch, so IDLE still
                // uses up interval slots.
                if (curMode == E_TASKCONN_MODE.IDLE)
                {
                    return;
                }
                if (IsTryConnectMode(curMode))
                {
                    // 機器接続
                    MonitorConnect();
                    // After a connect attempt the mode becomes DISCONN, which restarts the
                    // stopwatch, so each request connects only once. Example: after INIT, the next
                    // cycle connects, the interval becomes 5000 ms, and disconnect checks follow
                    // every 5 s.
                    SetConnOpeMode(E_TASKCONN_MODE.DISCONN);
                }
                else
                {
                    MonitorDisconnect();
                }

                // False when either the USB check or the LAN check fails.
                resCheck = CheckAllDeviceConnect();

                // 更新タイムアウト時間の更新
                UpdateMonInterval();
            }

            // curMode was read at the start of the pass, so only CONNECT passes report errors, not
            // INIT. The callback runs after m_lock is released.
            if (curMode == E_TASKCONN_MODE.CONNECT)
            {
                // 全機器の接続にエラーが発生したか
                if (!resCheck)
                {
                    var errUsb = m_connUSB.GetErrors();
                    var errLan = m_connLAN.GetErrors();
                    // USB errors come first, then LAN errors, in one list.
                    var errAll = new List<(E_DEVTYP_NO, E_ERR_CONN_CODE errCode)>();
                    errAll.AddRange(errUsb);
                    errAll.AddRange(errLan);
                    DispErrMsg?.Invoke(errAll);
                }
            }
        }

        private bool IsCheckMonInterval()
        {
            // A stopped stopwatch means the first run ever or a reset by SetConnOpeMode, and the
            // pass is allowed at once.
            if (!m_swMonInval.IsRunning)
            {
                m_swMonInval.Start();
                return true;
            }

            var elapsedTime = m_swMonInval.Elapsed;
            // With 5000 ms, a cycle at 4,900 ms elapsed is skipped and the cycle at 5,000 ms or
            // later passes and restarts the timing.
            if (m_monInvalTimeMs <= elapsedTime.TotalMilliseconds)
            {
                m_swMonInval.Restart();
                return true;
            }
            return false;
        }

        private void UpdateMonInterval()
        {
            m_monInvalTimeMs = MON_DISCONN_INVAL_MS;
        }

        private void MonitorConnect()
        {
            // Each failure is logged on its own, and LAN is still tried when USB fails.
            if (!m_connUSB.UpdateConnect())
            {
                m_wlog.LogErr("Cannot connect USB.");
            }

            if (!m_connLAN.UpdateConnect())
            {
                m_wlog.LogErr("Cannot connect LAN.");
            }
        }

        private void MonitorDisconnect()
        {
            if (!m_connUSB.UpdateDisconnect())
            {
                m_wlog.LogErr("Cannot disconnect USB.");
            }

            if (!m_connLAN.UpdateDisconnect())
            {
                m_wlog.LogErr("Cannot disconnect LAN.");
            }
        }

        /// <summary>
        /// タスク処理（後処理）
        /// </summary>
        protected override bool TaskPostProc()
        {
            // Both managers are released when the task ends.
            ReleaseAndDisconnect();

            return true;
        }

        /// <summary>
        /// リソースを解放し、機器を切断する
        /// </summary>
        private void ReleaseAndDisconnect()
        {
            m_connUSB.Release();
            m_connLAN.Release();
        }

        /// <summary>
        /// 機器の数を取得する
        /// </summary>
        /// <returns></returns>
        private int GetDevCount()
        {
            int usbCount, lanCount;

            usbCount = m_connUSB.Count();
            lanCount = m_connLAN.Count();

            return usbCount + lanCount;
        }

        /// <summary>
        /// 全機器が接続されているかどうか確認
        /// </summary>
        private bool CheckAllDeviceConnect()
        {
            bool resUsbCheck, resLanCheck;

            // Both checks are evaluated before the &&, so the LAN check runs even when the USB
            // check fails.
            resUsbCheck = m_connUSB.CheckConnect();
            resLanCheck = m_connLAN.CheckConnect();

            return (resUsbCheck && resLanCheck);
        }

        /// <summary>
        /// Only INIT and CONNECT try to connect.
        /// </summary>
        private bool IsTryConnectMode(E_TASKCONN_MODE mode)
        {
            switch (mode)
            {
                case E_TASKCONN_MODE.INIT:
                case E_TASKCONN_MODE.CONNECT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// タスク名を取得する
        /// </summary>
        protected override string GetTaskName()
        {
            return LOG_MOD_NAME;
        }

        /// <summary>
        /// The Conditional attribute drops calls to these methods unless DEBUG_PRINT_EXEC_TIME is
        /// defined. StartSw and StopSw need InitStopWatchs to have filled the list first.
        /// </summary>
        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void InitStopWatchs()
        {
            m_swTimeList.Add(new Stopwatch());
            m_swTimeList.Add(new Stopwatch());
        }

        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void StartSw(int idx)
        {
            m_swTimeList[idx].Restart();
        }

        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void StopSw(int idx, string name)
        {
            m_swTimeList[idx].Stop();
        }
    }
}
