/*
 * Tracks the USB devices that callers register, finds which COM port each one is on, connects and
 * initializes them, and notices when they drop off. Add, Delete and Release edit the device table
 * m_connTbl and the device-to-port table m_devCommTbl under m_lock. UpdateConnect is meant to be
 * polled: it rescans ports through CComManager, identifies the free ones in m_devComInfos, and
 * calls ConnectOne for each unconnected device whose type matches a port. UpdateDisconnect starts
 * one background probe per connected device; on a lost link the probe closes the device and frees
 * its port. A port entry moves from UNKNOWN to KNOW_DISCONNECT once identified and to CONNECT once
 * used, and every entry not in CONNECT is reset to UNKNOWN when a device is added or a scan
 * starts, so it gets identified again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DS.LogSpace;

namespace SlurryImpedMeasApp {
    /// <summary>
    /// <para>USBで接続する機器の管理</para>
    /// </summary>
    internal class CConnUSB : IConnDev
    {
        #region メンバ
        /// <summary>用途。</summary>
        private readonly string LOG_MOD_NAME;
        /// <summary>同じデバイスを同時に接続できるCOM数の上限</summary>
        private const int MAX_SAME_DEVICE_COM_NUM = 1;
        /// <summary>ローカルログ。</summary>
        private CLocalLogWrapper m_wlog;
        /// <summary>インダクタンスメータ</summary>
        private IDevBase m_deviceLcr;
        /// <summary>
        /// <para>コンポート管理クラス</para>
        /// </summary>
        private CComManager m_comMgr;
        /// <summary>機器の管理テーブル。</summary>
        private Dictionary<IDevBase, CConnectUpdateInfo> m_connTbl = new Dictionary<IDevBase, CConnectUpdateInfo>();
        /// <summary>機器の入っているコンポート</summary>
        private Dictionary<IDevBase, CComDevInfo> m_devCommTbl = new Dictionary<IDevBase, CComDevInfo>();
        /// <summary>
        /// Holds at most one pending disconnect probe per device. UpdateDisconnect drops finished
        /// tasks and starts a new one only when none is pending, so a slow link check never piles
        /// up probes.
        /// </summary>
        private Dictionary<IDevBase, Task<bool>> m_disconnTasks = new Dictionary<IDevBase, Task<bool>>();
        /// <summary>
        /// Holds every COM port seen by the latest scan, with its identified device type, its
        /// DataDevInfo and its status. SearchCom adds new ports and drops ports that vanished.
        /// </summary>
        private List<CComDevInfo> m_devComInfos = new List<CComDevInfo>();
        /// <summary>
        /// Holds a copy of the m_devComInfos list taken at the end of CheckComError. It holds the
        /// same entry objects, so only added or removed ports count as a change, not status
        /// changes.
        /// </summary>
        private List<CComDevInfo> m_devComInfoBks = new List<CComDevInfo>();
        /// <summary>COMエラーの強制チェックを行うかのフラグ</summary>
        private bool m_forceCheckComError = true;
        /// <summary>
        /// Guards the device and port tables in every public method and in the background
        /// disconnect check.
        /// </summary>
        private object m_lock = new object();
        #endregion

        #region インターフェース IConnDev の実装
        /// <summary>
        /// <para>コンストラクタ。</para>
        /// </summary>
        /// <param name="logger">ログ処理</param>
        public CConnUSB(ILocalLog logger)
        {
            // The logger is needed both here and in the catch below, which reports construction
            // failures before m_wlog exists.
            if (logger == null) {
                throw new ArgumentNullException("Argument logger is null.");
            }
            LOG_MOD_NAME = GetType().Name;
            try {
                // The wrapper writes to both the APP and the DATA_ACQ logs.
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP, E_LOG_ID.DATA_ACQ });
                var devFactory = new CDevFactory(logger);
                // This LCR meter instance is used only by Identify to probe ports. It is separate
                // from the devices that callers register with Add.
                m_deviceLcr = devFactory.CreateDevice(E_DEVTYP_NO.DNO_LCR_MET);
                m_comMgr = new CComManager(logger);
            } catch (Exception ex) {
                // Reports the failure through the caller's logger, because m_wlog may not be built
                // yet, and rethrows so no half-built instance is returned.
                logger.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }
        /// <summary>
        /// <para>COMを検索し、機器が接続きるか確認する。確認した結果の情報を返す。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <param name="screen">機器接続状態を通知</param>
        public void Add(IDevBase dev, Action<CConnScreenInfo> screen, DataDevInfo prevConn = null)
        {
            // On a duplicate Add the method returns here and the first Screen callback and
            // PrevConnect stay in place.
            if (m_connTbl.ContainsKey(dev)) {
                return;
            }
            lock( m_lock) {
                if (!m_connTbl.ContainsKey(dev)) {
                    m_connTbl.Add(dev, new CConnectUpdateInfo() {
                        Screen = screen,
                        ErrCode = E_ERR_CONN_CODE.NONE,
                        IsConnect = false,
                        PrevConnect = prevConn
                    });
                }
                // Gives the device a null port slot. SetConnectPort fills it in during a connect
                // attempt.
                AppendDevCommTbl(dev);
                // Sets every port not in use to UNKNOWN and forces the next CheckComError to run,
                // so the next UpdateConnect identifies ports again for the new device.
                ReIdentifyConnectNoUsePort();
            }
        }
        /// <summary>
        /// <para>削除</para>
        /// </summary>
        /// <param name="dev"></param>
        public void Delete(IDevBase dev)
        {
            if (!m_connTbl.ContainsKey(dev)) {
                return;
            }
            lock (m_lock) {
                if (m_connTbl.ContainsKey(dev)) {
                    var connInfo = m_connTbl[dev];
                    // Only a device marked connected is told to disconnect. A failed disconnect is
                    // logged, but the entry is still removed.
                    if (connInfo.IsConnect) {
                        if (!dev.Disconnect()) {
                            m_wlog.LogErr("Failed disconnect device " + dev.Name + ".");
                        }
                        connInfo.IsConnect = false;
                    }
                    m_wlog.LogInf("Delete device " + dev.Name + ".");
                    // The caller's screen receives a last disconnected state before the entry goes
                    // away.
                    connInfo.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                    connInfo.IsConnect = false;
                    connInfo.ErrCode = E_ERR_CONN_CODE.UNKNOWN;
                    m_connTbl.Remove(dev);
                }
                // Drops the device's port slot and leaves that port in KNOW_DISCONNECT, where a
                // later reset turns it into UNKNOWN and lets it be identified again.
                RemoveDevCommTbl(dev);
            }
        }
        /// <summary>
        /// <para>機器を開放する。</para>
        /// </summary>
        public void Release()
        {
            lock( m_lock) {
                // Unlike Delete, Release calls no Screen callbacks.
                foreach (var item in m_connTbl) {
                    var dev = item.Key;
                    if (item.Value.IsConnect) {
                        if (!dev.Disconnect()) {
                            m_wlog.LogErr("Failed disconnect device " + dev.Name + ".");
                        }
                    }
                    // Frees the device's port as Delete does, so it can be identified again.
                    RemoveDevCommTbl(dev);
                }
                // The task table keeps its entries.
                m_connTbl.Clear();
            }
        }
        /// <summary>
        /// <para>機器未接続の場合は再接続を試行する。</para>
        /// <para>機器が接続に成功したらコールバックを行う。</para>
        /// </summary>
        /// <returns>true(on), false(off)</returns>
        public bool UpdateConnect() {
            lock (m_lock) {
                // The reset runs first: CComManager is reset and every port not in CONNECT becomes
                // UNKNOWN, so each poll identifies every free port again.
                ResetComSearch();
                bool ret = true;
                bool isChange;
                // Gets the ports that are still UNKNOWN after the scan. After the reset above,
                // these are all the ports not in use. isChange is not read here.
                var unknownComInfos = SearchCom(out isChange);
                if (0 < unknownComInfos.Count) {
                    // Identify fills in DevNo and DataDevInfo for each port and moves it to
                    // KNOW_DISCONNECT. The list holds those same objects, so the DevNo filter
                    // below sees the new types.
                    Identify(unknownComInfos);
                    foreach (var kv in m_connTbl) {
                        var dev = kv.Key;
                        var connInfo = kv.Value;
                        if (!connInfo.IsConnect) {
                            // For example, if two ports are both identified as LCR meters,
                            // devTargetComs has two entries and ConnectCore refuses with
                            // FOUND_MULTIPLE_PORTS.
                            var devTargetComs = unknownComInfos.Where(com => com.DevNo == dev.DevNo).ToList();
                            if (0 < devTargetComs.Count) {
                                // ret becomes false if any attempted connection fails. A device
                                // with no matching port is skipped and does not change the result.
                                if (!ConnectOne(dev, connInfo, devTargetComs)) {
                                    ret = false;
                                }
                            }
                        }
                    }
                }
                // Runs on every poll, even when the scan found no unknown port.
                CheckComError();
                return ret;
            }
        }
        /// <summary>
        /// <para>機器を1台接続し、接続結果を通知する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <param name="info">接続情報</param>
        /// <param name="devComs">機器の候補となるコムポート</param>
        /// <returns>true(接続成功), false(接続失敗)</returns>
        private bool ConnectOne(IDevBase dev, CConnectUpdateInfo info, List<CComDevInfo> devComs)
        {
            bool ret = false;
            try {
                // The stored ErrCode is passed in so that a failure repeating the previous one is
                // not logged again.
                var errCode = ConnectCore(dev, info.ErrCode, info.PrevConnect, devComs);
                if (errCode == E_ERR_CONN_CODE.NONE) {
                    m_wlog.LogTrc("ConnectCoreDev device " + dev.Name + ". (" + GetDevOptStr(dev) + ")");
                    info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = true, DevInfo = dev.DevInfo });
                    info.IsConnect = true;
                    // Clearing PrevConnect means later reconnects no longer put the earlier port
                    // first.
                    info.PrevConnect = null;
                    ret = true;
                } else {
                    info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                    info.IsConnect = false;
                    ret = false;
                }
                // Storing the code lets the next attempt suppress repeated log lines, and
                // GetErrors reports it.
                info.ErrCode = errCode;
                return ret;
            } catch (Exception ex) {
                // Logs the exception and rethrows it to the caller of UpdateConnect. The lock
                // statement there releases m_lock as the exception passes.
                m_wlog.LogErr(ex);
                throw;
            }
        }
        /// <summary>
        /// <para>候補のコムポートで機器の接続と初期化を行う。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <param name="prevErr">過去のエラー</param>
        /// <param name="prevConn">最後に接続したコムポート</param>
        /// <param name="devComs">機器の候補となるコムポート</param>
        /// <returns>エラーコード</returns>
        private E_ERR_CONN_CODE ConnectCore(IDevBase dev, E_ERR_CONN_CODE prevErr, DataDevInfo prevConn, List<CComDevInfo> devComs)
        {
            // A device that is already open counts as success, and no port is tried.
            if (dev.IsConnect) {
                return E_ERR_CONN_CODE.NONE;
            }
            // MAX_SAME_DEVICE_COM_NUM is 1, so two or more candidate ports for one device type
            // refuse the connection instead of picking one.
            if (MAX_SAME_DEVICE_COM_NUM < devComs.Count) {
                m_wlog.LogErr("Multiple COMs found " + dev.Name + ".");
                return E_ERR_CONN_CODE.FOUND_MULTIPLE_PORTS;
            }
            // Puts the port used for the previous connection first, if it is among the candidates.
            var sortedComs = SortPriorityCom(prevConn, devComs);
            // ret stays UNKNOWN only if every candidate entry is null. Otherwise it holds the
            // error from the last port that failed.
            E_ERR_CONN_CODE ret = E_ERR_CONN_CODE.UNKNOWN;
            CComDevInfo connectedCom = null;
            foreach (var devCom in sortedComs) {
                if (devCom == null || devCom.ComInfo == null) {
                    m_wlog.LogErr("Not set target COM info.");
                } else {
                    m_wlog.LogTrc("Start connect " + devCom.ComInfo.Name + ".");
                    // Locking the device object keeps the background CheckDisconnect and
                    // Disconnect from running in the middle of the connect, init and set-param
                    // sequence.
                    lock (dev) {
                        // The port is given to the device and recorded in m_devCommTbl before
                        // Connect, so it stays recorded even when the attempt fails.
                        SetConnectPort(dev, devCom);
                        if (!dev.Connect()) {
                            ret = ReturnWithLogErr(E_ERR_CONN_CODE.CONNECT_FAILED, prevErr, "Not connect device " + dev.Name + ".");
                            continue;
                        }
                        if (!dev.Init()) {
                            ret = ReturnWithLogErr(E_ERR_CONN_CODE.INIT_FAILED, prevErr, "Failed init device " + dev.Name + ".");
                            // Connect succeeded, so the device is closed again before the next
                            // candidate to avoid leaving the port open.
                            dev.Disconnect();
                            continue;
                        }
                        // A default DataMeasCondition is applied as the last init step. A failure
                        // here also counts as INIT_FAILED.
                        if (!dev.SetParam(new DataMeasCondition(), null)) {
                            ret = ReturnWithLogErr(E_ERR_CONN_CODE.INIT_FAILED, prevErr, "Failed set param device " + dev.Name + ".");
                            dev.Disconnect();
                            continue;
                        }
                    }
                    connectedCom = devCom;
                    break;
                }
            }
            if (connectedCom == null) {
                m_wlog.LogErr("Failed connect " + dev.Name + ".");
                return ret;
            }
            m_wlog.LogDbg("Open device " + dev.Name);
            // Marking the port CONNECT keeps it out of the UNKNOWN resets in
            // ReIdentifyConnectNoUsePort and ChangeComStatusNotConnectToUnknown.
            connectedCom.Status = E_COM_STATUS.CONNECT;
            return E_ERR_CONN_CODE.NONE;
        }
        /// <summary>
        /// <para>機器に接続するコムポートを設定し、機器管理テーブルに記憶する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <param name="devCom">コムポート</param>
        private void SetConnectPort(IDevBase dev, CComDevInfo devCom)
        {
            // If either argument is null, nothing changes and the device keeps its earlier port.
            if (dev == null || devCom == null) {
                return;
            }
            dev.SetUSBPort(devCom.DataDevInfo);
            m_devCommTbl[dev] = devCom;
        }
        /// <summary>
        /// <para>機器の未接続チェックを行う。</para>
        /// <para>機器が切断された場合は、Windowsオブジェクトからも解放する。</para>
        /// </summary>
        /// <returns>true(on), false(off)</returns>
        public bool UpdateDisconnect()
        {
            // Only starts the probes and returns at once. The work runs on thread-pool tasks, so
            // the caller does not wait on slow device checks.
            lock (m_lock) {
                foreach (var pair in m_connTbl) {
                    var info = pair.Value;
                    var dev = pair.Key;
                    // Removing a finished task first lets a new probe for the same device start in
                    // this same call.
                    if (m_disconnTasks.ContainsKey(dev) && m_disconnTasks[dev].IsCompleted) {
                        m_disconnTasks.Remove(dev);
                    }
                    if (info.IsConnect) {
                        if (!m_disconnTasks.ContainsKey(dev)) {
                            // The task is created and started while m_lock is held. Its body later
                            // takes m_lock again in Disconnect, which it can do only after this
                            // method has released it.
                            m_disconnTasks.Add(dev, new Task<bool>(() =>
                            {
                                return UpdateDisconnect(dev, info);
                            }));
                            m_disconnTasks[dev].Start();
                        }
                    }
                }
            }
            // Always returns true. Disconnects are reported through the Screen callbacks.
            return true;
        }
        /// <summary>
        /// <para>機器の未接続チェックを行う。</para>
        /// <para>機器が切断された場合は、Windowsオブジェクトからも解放する。</para>
        /// <para>呼出元のタイムアウトを防止する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <param name="info">接続情報</param>
        /// <returns>true(on), false(off)</returns>
        private bool UpdateDisconnect(IDevBase dev, CConnectUpdateInfo info)
        {
            bool ret = false;
            // True when the device already reports itself closed or its link check fails.
            if (CheckDisconnect(dev)) {
                var devStr = GetDevOptStr(dev);
                Disconnect(dev);
                m_wlog.LogWrn("UpdateDisconnectOne device " + dev.Name + ". (" + devStr + ")");
                info.Screen?.Invoke(new CConnScreenInfo() { IsConnect = false });
                info.IsConnect = false;
                // Setting UNKNOWN, which differs from CONNECT_FAILED and INIT_FAILED, makes the
                // first failure of the next reconnect attempt get logged by ReturnWithLogErr.
                info.ErrCode = E_ERR_CONN_CODE.UNKNOWN;
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// <para>機器の未接続チェックを行う。</para>
        /// <para>機器が接続できない状態の場合は、Windowsオブジェクトからも解放する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        /// <returns>true(on), false(off)</returns>
        private bool CheckDisconnect(IDevBase dev)
        {
            lock (dev) {
                // A device that is already closed still counts as disconnected, so its table
                // entries get cleaned up.
                if (!dev.IsConnect) {
                    return true;
                }
                if (!dev.CheckConnect()) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Works in two steps: it closes the device under the device's own lock, then frees its
        /// port slot under m_lock.
        /// </summary>
        private void Disconnect(IDevBase dev)
        {
            lock (dev) {
                // A failed close is logged with the device's LastErrCode, and the port table is
                // updated anyway.
                if (!dev.Disconnect()) {
                    m_wlog.LogErr($"Failed disconnect device {dev.Name}. ({dev.LastErrCode})");
                }
            }
            // Runs outside the device lock because it only touches the port tables, which m_lock
            // guards.
            lock (m_lock) {
                DisconnectDevCommTbl(dev);
            }
        }
        /// <summary>
        /// <para>エラーを返す。</para>
        /// <para>同じエラーの場合はエラーのログを出力しない。</para>
        /// </summary>
        /// <param name="err">返すエラー</param>
        /// <param name="prevErr">過去のエラー</param>
        /// <param name="iLineNumber">ログ出力行番号</param>
        /// <param name="strMemberName">ログ出力メンバ名</param>
        /// <returns></returns>
        private E_ERR_CONN_CODE ReturnWithLogErr(E_ERR_CONN_CODE err, E_ERR_CONN_CODE prevErr, string message,
            [CallerLineNumber] int iLineNumber = -1, [CallerMemberName] string strMemberName = "")
        {
            // For example, if the previous attempt ended with CONNECT_FAILED and this one fails
            // the same way, nothing is logged. INIT_FAILED at that point would be logged. The
            // caller's line and member name are forwarded so the log points at the call site.
            if (err != prevErr) {
                m_wlog.LogErr(message, iLineNumber: iLineNumber, strMemberName: strMemberName);
            }
            return err;

        }
        /// <summary>
        /// 機器の接続に関する設定情報の文字列を生成する。
        /// </summary>
        /// <param name="dev">機器</param>
        /// <returns>機器情報</returns>
        private string GetDevOptStr(IDevBase dev)
        {
            string result = "";
            // With a detail name, it is appended after the connection settings. Without one, only
            // the settings are returned, with null turned into an empty string.
            if (string.IsNullOrEmpty(dev.DevInfo.DtlName)) {
                result = dev.ToStringConnectSettings() ?? "";
            } else {
                result = dev.ToStringConnectSettings() + ", detail name:" + dev.DevInfo.DtlName;
            }
            return result;
        }
        /// <summary>
        /// <para>登録数を返す。</para>
        /// </summary>
        /// <returns>登録数</returns>
        public int Count()
        {
            lock( m_lock) {
                return m_connTbl.Count();
            }
        }
        /// <summary>
        /// <para>すべての機器が接続できているかチェックする。</para>
        /// </summary>
        /// <returns>true(on), false(off)</returns>
        public bool CheckConnect()
        {
            // An empty device table counts as all connected and gives true.
            lock (m_lock) {
                // Reads the table flags only. The device links themselves are not checked.
                if (m_connTbl.Where(item => item.Value.IsConnect == false).Any()) {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// <para>現在発生しているエラーを返す。</para>
        /// </summary>
        /// <returns>機器とそのエラーに対応する情報</returns>
        public List<(E_DEVTYP_NO type, E_ERR_CONN_CODE code)> GetErrors()
        {
            List<(E_DEVTYP_NO, E_ERR_CONN_CODE)> ret = new List<(E_DEVTYP_NO, E_ERR_CONN_CODE)>();
            lock (m_lock) {
                // Copied into a list under the lock, so the result stays valid after the lock is
                // released. It has one entry per registered device, including devices whose code
                // is NONE.
                ret = m_connTbl.Select(item => (item.Key.DevNo, item.Value.ErrCode)).ToList();
            }
            return ret;
        }
        #endregion
        #region コムポートの管理
        /// <summary>
        /// <para>コムポートを検索し、機器が特定されていないポートを取得する。</para>
        /// </summary>
        /// <param name="isChange">ポート構成に変更があったか</param>
        /// <returns>不明な状態のコムポートのリスト</returns>
        private List<CComDevInfo> SearchCom(out bool isChange)
        {
            // isChange reports whether any port was added or removed by this scan.
            isChange = false;
            // The refreshed CComManager list is matched against m_devComInfos with IsSameEntry.
            m_comMgr.Search();
            List<CComManager.CComInfo> comList = m_comMgr.GetComInfo(CComManager.E_EASY_DEV_TYPE.EDT_NON);
            List<CComDevInfo> removeComInfos = new List<CComDevInfo>();
            List<CComDevInfo> retComInfos = new List<CComDevInfo>();
            // Vanished ports are collected first and removed afterwards, because a List cannot be
            // changed while it is being enumerated.
            foreach (var devCom in m_devComInfos) {
                if (!comList.Where(item => item.IsSameEntry(devCom.ComInfo)).Any()) {
                    // 見つからなくなったポートなのでデバイス情報から削除する。
                    removeComInfos.Add(devCom);
                    isChange = true;
                }
            }
            foreach (var comInfo in removeComInfos) {
                m_devComInfos.Remove(comInfo);
            }
            foreach (var comInfo in comList) {
                if (!ContainsComInfo(comInfo)) {
                    // A new port starts as an entry holding only its ComInfo. Identify fills in
                    // the rest later.
                    AppendComInfos(comInfo);
                    isChange = true;
                }
            }
            // 不明なポートがあるか調べる
            if (m_devComInfos.Where(item => item.Status == E_COM_STATUS.UNKNOWN).Any()) {
                // 切断中のポートを不明に戻す
                ChangeComStatusNotConnectToUnknown();
            }
            // This query is deferred and runs in Any and ToList below. When no port is unknown,
            // the empty list made above is returned.
            var unknownComInfos = m_devComInfos.Where(item => item.Status == E_COM_STATUS.UNKNOWN);
            if (unknownComInfos.Any()) {
                retComInfos = unknownComInfos.ToList();
            }
            return retComInfos;
        }
        /// <summary>
        /// <para>切断中のポートを不明に戻す。</para>
        /// </summary>
        private void ChangeComStatusNotConnectToUnknown()
        {
            // Changing Status while the query is enumerated is allowed, because only entry
            // properties change, not the list.
            var targetComInfos = m_devComInfos.Where(item => item.Status != E_COM_STATUS.CONNECT);
            foreach (var devCom in targetComInfos) {
                devCom.Status = E_COM_STATUS.UNKNOWN;
            }
        }
        /// <summary>
        /// <para>コムポートのエラーをチェックする。</para>
        /// </summary>
        private void CheckComError()
        {
            bool change = false;
            // ReIdentifyConnectNoUsePort sets this flag, and UpdateConnect calls it through
            // ResetComSearch on every poll, so a check from UpdateConnect is always forced.
            bool isForce = m_forceCheckComError;
            // Compares the port count first, then whether each old entry still exists. For
            // example, one port swapped for another keeps the count equal but fails the
            // IsSameEntry check.
            if (m_devComInfoBks.Count() != m_devComInfos.Count()) {
                change = true;
            } else {
                foreach (var devCom in m_devComInfoBks) {
                    if (!m_devComInfos.Where(item => item.ComInfo.IsSameEntry(devCom.ComInfo)).Any()) {
                        change = true;
                        break;
                    }
                }
            }
            // Without a change or a forced check, nothing is logged and the saved copy is not
            // refreshed.
            if (!change && !isForce) {
                // 関係のない変更はログを出力しない
                return;
            }
            // The error is logged only when an LCR meter is registered, no scanned port is
            // identified as one, and either the check is forced or the previous copy had an LCR
            // port.
            var lcrDevs = m_connTbl.Keys.Where(item => item.DevNo == E_DEVTYP_NO.DNO_LCR_MET);
            var lcrBkInfos = m_devComInfoBks.Where(item => item.DevNo == E_DEVTYP_NO.DNO_LCR_MET);
            var lcrInfos = m_devComInfos.Where(item => item.DevNo == E_DEVTYP_NO.DNO_LCR_MET);
            if (lcrDevs.Any()) {
                // 機器が存在していて、
                if (isForce || lcrBkInfos.Any()) {
                    // 最初のアクセスまたは機器のCom情報が存在している時で、
                    if (!lcrInfos.Any()) {
                        // 機器情報がない場合,エラー出力
                        m_wlog.LogErr("Not found connect device.(" + CGDefine.DevNoToNameTbl[E_DEVTYP_NO.DNO_LCR_MET] + ")");
                    }
                }
            }
            // The copy below takes the current entries, so the next call compares against this
            // scan.
            m_forceCheckComError = false;
            m_devComInfoBks.Clear();
            foreach (var devCom in m_devComInfos) {
                m_devComInfoBks.Add(devCom);
            }
        }
        /// <summary>
        /// <para>機器管理テーブルにすでに登録済みなら</para>
        /// </summary>
        /// <param name="comInfo"></param>
        /// <returns>true(登録済み), false(未登録)</returns>
        private bool ContainsComInfo(CComManager.CComInfo comInfo)
        {
            // Ports are matched with IsSameEntry, not by reference.
            if (m_devComInfos.Where(item => item.ComInfo.IsSameEntry(comInfo)).Any()) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// <para>機器管理情報に不明の情報を記憶する。</para>
        /// </summary>
        /// <param name="comInfo"></param>
        private void AppendComInfos(CComManager.CComInfo comInfo)
        {
            // DevNo and Status keep the CComDevInfo defaults until Identify sets them.
            CComDevInfo devInfo = new CComDevInfo();
            devInfo.ComInfo = comInfo;
            m_devComInfos.Add(devInfo);
        }
        /// <summary>
        /// <para>機器情報を特定する。</para>
        /// </summary>
        /// <param name="devComs">不明なコム情報</param>
        private void Identify(List<CComDevInfo> devComs)
        {
            foreach (var devCom in devComs) {
                // The per-port result is ignored. A port that fails to identify still moves to
                // KNOW_DISCONNECT, with DNO_NON.
                Identify(devCom);
            }
        }
        /// <summary>
        /// <para>機器情報を特定する。</para>
        /// </summary>
        /// <param name="devCom">機器情報</param>
        private bool Identify(CComDevInfo devCom)
        {
            var comInfo = devCom.ComInfo;
            var devInfo = new DataDevInfo();
            E_DEVTYP_NO devType = E_DEVTYP_NO.DNO_NON;
            var result = true;
            // Only ports that CComManager classes as LCR meters are probed. All other ports become
            // DNO_NON without any I/O.
            switch (comInfo.EasyDevType) {
                case CComManager.E_EASY_DEV_TYPE.EDT_LCR_MET:
                    devType = E_DEVTYP_NO.DNO_LCR_MET;
                    devInfo = m_deviceLcr.IdentifyPort(comInfo.Name);
                    // A failed probe makes the port an unknown device with empty info, so no
                    // registered device will match it.
                    if (devInfo == null) {
                        devType = E_DEVTYP_NO.DNO_NON;
                        devInfo = new DataDevInfo();
                        m_wlog.LogErr("Error identify port by " + m_deviceLcr.Name + ".(" + comInfo.Name + ")");
                        result = false;
                    }
                    break;
                default:
                    devType = E_DEVTYP_NO.DNO_NON;
                    devInfo = new DataDevInfo();
                    break;
            }
            // The port name is recorded even for unidentified ports.
            devInfo.Port = comInfo.Name;
            devCom.DataDevInfo = devInfo;
            devCom.DevNo = devType;
            // KNOW_DISCONNECT marks the port as identified and unused. Scans skip it until a reset
            // turns it back into UNKNOWN.
            devCom.Status = E_COM_STATUS.KNOW_DISCONNECT;
            return result;
        }
        /// <summary>
        /// <para>機器管理テーブルに登録する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        private void AppendDevCommTbl(IDevBase dev)
        {
            if (!m_devCommTbl.ContainsKey(dev)) {
                // A null slot means the device is registered but has no port yet.
                m_devCommTbl.Add(dev, null);
            }
        }
        /// <summary>
        /// <para>機器管理テーブルを接続中から切断中へ変更する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        private void DisconnectDevCommTbl(IDevBase dev)
        {
            // The key stays, with a null slot, so the device remains registered. RemoveDevCommTbl
            // removes the key instead.
            if (m_devCommTbl.ContainsKey(dev) && m_devCommTbl[dev] != null) {
                m_devCommTbl[dev].Status = E_COM_STATUS.KNOW_DISCONNECT;
                m_devCommTbl[dev] = null;
            }
        }
        /// <summary>
        /// <para>機器管理テーブルを削除する。</para>
        /// </summary>
        /// <param name="dev">機器</param>
        private void RemoveDevCommTbl(IDevBase dev)
        {
            // The port goes back to KNOW_DISCONNECT before the key is dropped, so a later reset
            // can offer it again.
            if (m_devCommTbl.ContainsKey(dev)) {
                if (m_devCommTbl[dev] != null) {
                    m_devCommTbl[dev].Status = E_COM_STATUS.KNOW_DISCONNECT;
                }
                m_devCommTbl.Remove(dev);
            }
        }
        /// <summary>
        /// <para>COM検索の内容をリセットする。</para>
        /// </summary>
        private void ResetComSearch()
        {
            // Also resets the port statuses and sets the forced-check flag.
            m_comMgr.Reset();
            ReIdentifyConnectNoUsePort();
        }
        /// <summary>
        /// <para>接続中以外のコムポートを不明に戻し、再度特定させる。</para>
        /// </summary>
        private void ReIdentifyConnectNoUsePort()
        {
            // ToList takes the matching entries first, so the statuses are changed outside the
            // query.
            foreach (var item in m_devComInfos.Where(item => item.Status != E_COM_STATUS.CONNECT).ToList()) {
                item.Status = E_COM_STATUS.UNKNOWN;
            }
            m_forceCheckComError = true;
        }
        /// <summary>
        /// <para>機器とコムポートの関係リストを優先度順にソートする。</para>
        /// </summary>
        /// <param name="prevConn">最後に接続したコムポート</param>
        /// <param name="devComs">機器とコムポートのリスト</param>
        /// <returns>ソートした機器とコムポートのリスト</returns>
        private List<CComDevInfo> SortPriorityCom(DataDevInfo prevConn, List<CComDevInfo> devComs)
        {
            List<CComDevInfo> comList = new List<CComDevInfo>();
            // Null or empty input gives an empty list, and ConnectCore then tries no port.
            if (devComs == null || devComs.Count <= 0) {
                return comList;
            }
            // For example, with ports A, B and C where B matches the previous connection, the
            // result is B, A, C. ConnectCore passes at most one port, so there only the null and
            // empty checks matter.
            var target = GetNearPrevConn(devComs, prevConn);
            if (target != null) {
                comList.Add(target);
            }
            foreach (var devCom in devComs) {
                // When target is null, Equals is false for every entry, so all ports are added in
                // their original order.
                if (!devCom.Equals(target)) {
                    comList.Add(devCom);
                }
            }
            return comList;
        }
        /// <summary>
        /// <para>機器とコムポートの関係リストの中から</para>
        /// <para>内部の接続機器詳細名と prevConn の接続機器詳細名が一致する機器を返す。</para>
        /// <para>複数ある場合は prevConn のコムポートと一致する機器を優先する。</para>
        /// </summary>
        /// <param name="comList">機器とコムポートの関係リスト</param>
        /// <param name="prevConn">検索単語</param>
        /// <returns>機器</returns>
        private CComDevInfo GetNearPrevConn(List<CComDevInfo> comList, DataDevInfo prevConn)
        {
            if (prevConn == null) {
                return null;
            }
            // Matches on the detail name first. For example, if two ports share the detail name,
            // the one whose port also matches prevConn wins, and otherwise the first one does.
            var sameNameComs = comList.Where(inf => inf.DataDevInfo.DtlName == prevConn.DtlName);
            if (!sameNameComs.Any()) {
                return null;
            }
            if (sameNameComs.Count() == 1) {
                return sameNameComs.First();
            }
            var samePortComs = sameNameComs.Where(inf => inf.DataDevInfo.Port == prevConn.Port);
            if (samePortComs.Any()) {
                return samePortComs.First();
            }
            return sameNameComs.First();
        }
        #endregion
    }
}
