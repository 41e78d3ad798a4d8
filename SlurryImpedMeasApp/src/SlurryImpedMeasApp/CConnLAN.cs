/*
 * Keeps a table of registered devices reached over LAN; each entry holds the device's connection
 * flag, last connection error, a screen callback and previous-connection data. Callers Add devices
 * and then call UpdateConnect repeatedly to connect, initialise and parameterise the ones not yet
 * connected. They call UpdateDisconnect to find connected devices whose link has dropped and
 * disconnect them. CheckConnect, Count and GetErrors report on the table. m_lock serialises the
 * table-wide operations, and the per-device check and disconnect also lock the device object
 * itself.
 */
using DS.LogSpace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// LAN経由での機器の接続と切断を管理するクラス。
    /// </summary>
    class CConnLAN : IConnDev
    {

        #region "private field"

        /// <summary>
        /// Set to the runtime type name in the constructor and used as the module name for both the
        /// log wrapper and the constructor's error log.
        /// </summary>
        private string LOG_MOD_NAME;

        /// <summary>
        /// 現在管理している機器をキーに、関連する情報[接続状態、接続時使いエラー、デバイス表示更新コールバック]などのリストを、値として持つテーブル。
        /// </summary>
        private Dictionary<IDevBase, CConnectUpdateInfo> m_connTbl = new Dictionary<IDevBase, CConnectUpdateInfo>();

        /// <summary>
        /// When false, CheckDisconnect skips the CheckConnect2 probe, so only IsConnect and
        /// CheckConnect decide whether a device is lost.
        /// </summary>
        private bool m_enableCheckConnect2 = true;

        /// <summary>
        /// Guards m_connTbl; the table-wide operations take it before reading or changing the
        /// table.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// Created in the constructor for the APP and DATA_ACQ log ids; all logging after
        /// construction goes through it.
        /// </summary>
        private CLocalLogWrapper m_wlog;
        #endregion

        public bool EnableCheckConnect2
        {
            get => m_enableCheckConnect2;
            set { m_enableCheckConnect2 = value; }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="logger">ロギング先</param>
        /// <exception cref="ArgumentNullException">argument:logger is null.</exception>
        public CConnLAN(ILocalLog logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("Argument logger is null.");
            }

            LOG_MOD_NAME = this.GetType().Name;

            try
            {
                // If the wrapper cannot be created, m_wlog does not exist yet, so the error goes
                // to the caller's logger and is rethrown, and construction fails.
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME
                    , new E_LOG_ID[] {
                        E_LOG_ID.APP,
                        E_LOG_ID.DATA_ACQ
                    });
            }
            catch (Exception ex)
            {
                logger.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }


        #region "IConnDev impl"
        /// <summary>
        /// デバイスを接続更新対象として追加する。
        /// </summary>
        /// <param name="dev">接続更新対象デバイス</param>
        /// <param name="screen">接続状態をデバイス表示へ通知するためのコールバック</param>
        /// <param name="prevConn">前回接続時情報</param>
        public void Add(IDevBase dev, Action<CConnScreenInfo> screen, DataDevInfo prevConn = null)
        {
            // Unlocked check as a fast path; it is repeated inside the lock so two concurrent Adds
            // of one device still register it once. A duplicate Add is ignored, and the first
            // callback and prevConn are kept.
            if (m_connTbl.ContainsKey(dev))
            {
                return;
            }

            lock (m_lock)
            {
                if (!m_connTbl.ContainsKey(dev))
                {
                    // New entries start disconnected with error NONE, so the next UpdateConnect
                    // tries to connect them.
                    m_connTbl.Add(dev, new CConnectUpdateInfo() { Screen = screen, ErrCode = E_ERR_CONN_CODE.NONE, IsConnect = false, PrevConnect = prevConn });
                }
            }
        }

        /// <summary>
        /// 接続されているデバイスは、切断してから、削除する。
        /// </summary>
        /// <param name="dev">削除対象の機器</param>
        public void Delete(IDevBase dev)
        {
            if (!m_connTbl.ContainsKey(dev))
            {
                return;
            }
            lock (m_lock)
            {
                if (m_connTbl.ContainsKey(dev))
                {
                    CConnectUpdateInfo item = m_connTbl[dev];

                    if (item.IsConnect)
                    {
                        // A failed disconnect is only logged; the entry is still removed below.
                        if (!dev.Disconnect())
                        {
                            m_wlog.LogErr($"Failed disconnect device {dev.Name}.");
                        }

                        item.IsConnect = false;
                    }

                    m_wlog.LogInf($"Delete device {dev.Name}.");
                    // Tells the display the device is disconnected before the entry disappears, so
                    // the screen stops showing it as connected.
                    item.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                    item.IsConnect = false;
                    item.ErrCode = E_ERR_CONN_CODE.UNKNOWN;

                    m_connTbl.Remove(dev);
                }
            }
        }

        /// <summary>
        /// すべてのデバイスをを切断してから、すべてのデバイスを更新対象から削除する。
        /// </summary>
        public void Release()
        {
            lock (m_lock)
            {
                // Disconnect failures are only logged and the table is cleared anyway; unlike
                // Delete, no screen callbacks are raised.
                foreach (var item in m_connTbl)
                {
                    var dev = item.Key;
                    if (item.Value.IsConnect)
                    {
                        if (!dev.Disconnect())
                        {
                            m_wlog.LogErr($"Failed disconnect device {dev.Name}.");
                        }
                    }
                }
                m_connTbl.Clear();
            }
        }
        #endregion

        /// <summary>
        /// 今の接続状態では、更新対象デバイスすべてが通信可能かどうかを判定する。
        /// </summary>
        /// <returns>true:すべて接続中 / false: １つ以上が通信不能</returns>
        public bool CheckConnect()
        {
            lock (m_lock)
            {
                // True when no entry has IsConnect false, so an empty table also yields true.
                return m_connTbl.Where(item => !item.Value.IsConnect).Any() == false;
            }
        }

        /// <summary>
        /// 更新対象デバイスすべてについて、接続ができていなければ、接続する。
        /// </summary>
        /// <returns>true:成功 / false失敗</returns>
        public bool UpdateConnect()
        {
            // Entries already connected count as success, so the result is false only if a
            // connection attempt in this pass failed; an empty table returns true.
            bool allConnected = true;
            lock (m_lock)
            {
                foreach (var item in m_connTbl)
                {
                    var dev = item.Key;
                    var info = item.Value;
                    if (!info.IsConnect)
                    {
                        // An exception from ConnectOne leaves the loop, so devices after it are
                        // not tried in this pass.
                        if (!ConnectOne(dev, info))
                        {
                            allConnected = false;
                        }
                    }
                }
            }
            return allConnected;
        }

        /// <summary>
        /// 単一のデバイスへの接続を管理する
        /// </summary>
        /// <param name="dev">接続対象のデバイス</param>
        /// <returns>接続できた場合は、true</returns>
        private bool ConnectOne(IDevBase dev, CConnectUpdateInfo info)
        {
            bool isConnected = false; // 接続可能な状態かどうかを返り値で表す

            try
            {
                // The previous error code is passed in so that a failure repeating the same code
                // is not logged again on every cycle.
                E_ERR_CONN_CODE err = this.ConnectCore(dev, info.ErrCode);

                // 判定
                if (err == E_ERR_CONN_CODE.NONE)
                {
                    m_wlog.LogTrc($"ConnectCoreDev device {dev.Name}. ({GetDevOptStr(dev)})");
                    info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = true, DevInfo = dev.DevInfo });
                    info.IsConnect = true;
                    // Previous-connection data is dropped once a connection succeeds.
                    info.PrevConnect = null;

                    isConnected = true;
                }
                else
                {
                    info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                    info.IsConnect = false;

                    isConnected = false;
                }

                // Stored for the next attempt's comparison: two CONNECT_FAILED results in a row
                // log once, while a failure after NONE or UNKNOWN is logged again.
                info.ErrCode = err;

                return isConnected;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                // When ConnectCore throws, the exception is logged and rethrown, and the entry's
                // IsConnect and ErrCode stay as they were.
                throw;
            }
        }

        /// <summary>
        /// 単一のデバイスへの接続・初期化・パラメータ設定を行う。
        /// </summary>
        /// <param name="dev">接続対象のデバイス</param>
        /// <returns>接続できた場合は、NONE</returns>
        private E_ERR_CONN_CODE ConnectCore(IDevBase dev, E_ERR_CONN_CODE prevErr)
        {
            // Steps run in order Connect, Init, SetParam; a failure after a successful Connect
            // disconnects the device before returning, so it is not left half-initialised.
            if (!dev.Connect())
            {
                return ReturnWithLogErr(E_ERR_CONN_CODE.CONNECT_FAILED, prevErr, $"Not connect device {dev.Name}.");
            }

            if (!dev.Init())
            {
                E_ERR_CONN_CODE err = ReturnWithLogErr(E_ERR_CONN_CODE.INIT_FAILED, prevErr, $"Failed init device {dev.Name}.");
                dev.Disconnect();
                return err;
            }

            // Parameters are set from a newly constructed DataMeasCondition with null as the
            // second argument; a failure here reports the same INIT_FAILED code as a failed Init.
            if (!dev.SetParam(new DataMeasCondition(), null))
            {
                E_ERR_CONN_CODE err = ReturnWithLogErr(E_ERR_CONN_CODE.INIT_FAILED, prevErr, $"Failed set param device {dev.Name}.");
                dev.Disconnect();
                return err;
            }

            return E_ERR_CONN_CODE.NONE;
        }

        /// <summary>
        /// [接続中に通信断] が起こった機器を 切断 して、接続状態ではないと更新する。
        /// </summary>
        /// <returns>true:成功 / false失敗</returns>
        public bool UpdateDisconnect()
        {
            // Always returns true; whether anything was disconnected is seen only through the
            // entries and the screen callbacks.
            lock (m_lock)
            {
                foreach (var item in m_connTbl)
                {
                    var info = item.Value;
                    var dev = item.Key;

                    if (info.IsConnect)
                    {
                        // Only entries marked connected are checked; entries already disconnected
                        // are left for UpdateConnect.
                        this.UpdateDisconnectOne(dev, info);
                    }
                }
            }
            return true;
        }

        private bool UpdateDisconnectOne(IDevBase dev, CConnectUpdateInfo info)
        {
            bool ret = false;
            if (CheckDisconnect(dev))
            {
                // The option string is taken before Disconnect and logged afterwards.
                var strDevOpt = GetDevOptStr(dev);
                Disconnect(dev);
                m_wlog.LogWrn($"UpdateDisconnectOne device {dev.Name}. ({strDevOpt})");
                info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                info.IsConnect = false;
                // UNKNOWN differs from every code ConnectCore returns, so the first failed
                // reconnect after a drop is logged.
                info.ErrCode = E_ERR_CONN_CODE.UNKNOWN;
                ret = true;
            }

            return ret;
        }

        private bool CheckDisconnect(IDevBase dev)
        {
            // Locks the device object so this check and Disconnect do not run at the same time on
            // one device.
            lock (dev)
            {
                // Checks run from the local flag to the online check to the optional
                // CheckConnect2; the first that fails reports the device as lost.
                if (dev.IsConnect == false)
                {
                    return true; // 切断済み
                }

                if (!dev.CheckConnect())
                {
                    return true; // 測定器がオンラインでない
                }

                if (EnableCheckConnect2 && !dev.CheckConnect2())
                {
                    return true; // 通信が確立できない
                }

                return false;
            }
        }

        private void Disconnect(IDevBase dev)
        {
            lock (dev)
            {
                // A failed disconnect is logged with the device's LastErrCode and is not thrown.
                if (!dev.Disconnect())
                {
                    m_wlog.LogErr($"Failed disconnect device {dev.Name}. ({dev.LastErrCode})");
                }
            }
        }

        /// <summary>
        /// 現在、更新対象デバイスが登録されている数を取得する。
        /// </summary>
        /// <returns>デバイスの数</returns>
        public int Count()
        {
            lock (m_lock)
            {
                return m_connTbl.Count;
            }
        }

        /// <summary>
        /// 現在、更新対象デバイスごとの接続エラーを取得する。
        /// </summary>
        /// <returns>デバイス番号とエラーコードのリスト</returns>
        public List<(E_DEVTYP_NO type, E_ERR_CONN_CODE code)> GetErrors()
        {
            lock (m_lock)
            {
                // Returns a new list snapshot in dictionary enumeration order, pairing each
                // device's DevNo with its last error.
                return m_connTbl.Select(item => (item.Key.DevNo, item.Value.ErrCode)).ToList();
            }
        }

        #region 個別機能

        /// <summary>
        /// Line number and member name are filled in by the compiler at the call site, so the log
        /// shows the caller. The message is logged only when the code changed from prevErr.
        /// </summary>
        private E_ERR_CONN_CODE ReturnWithLogErr(E_ERR_CONN_CODE err, E_ERR_CONN_CODE prevErr, string message, [CallerLineNumber] int iLineNumber = -1, [CallerMemberName] string strMemberName = "")
        {
            if (err != prevErr)
            {
                m_wlog.LogErr(message, iLineNumber, strMemberName);
            }
            return err;
        }

        /// <summary>
        /// Log焼きに使う、デバイスの表示文字列 or IP address設定を取得する
        /// </summary>
        /// <param name="dev">対象のデバイス</param>
        /// <returns>ログ文字リスト</returns>
        private string GetDevOptStr(IDevBase dev)
        {
            // デバイスの表示名を付加して文字列を生成する。
            string strDevOption = "";
            // With no detail name, only the connection settings are used and null becomes "".
            // Otherwise the detail name is appended, and a null settings string concatenates as
            // empty.
            if (string.IsNullOrEmpty(dev.DevInfo.DtlName))
            {
                strDevOption = dev.ToStringConnectSettings() ?? "";
            }
            else
            {
                strDevOption = dev.ToStringConnectSettings() + ", detail name:" + dev.DevInfo.DtlName;
            }

            return strDevOption;
        }

        #endregion

    }
}
