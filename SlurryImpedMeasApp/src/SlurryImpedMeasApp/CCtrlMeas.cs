/*
 * Coordinates measurement for the app. It keeps one device object per E_DEVTYP_NO and hands those
 * devices, with their LAN settings, to the connection task. It also builds per-device set,
 * measure, init-and-set and request commands, each carrying a post-process callback. StartMeasMode
 * wires the caller's ICtrlMeasFunction handlers into the measurement task, stores the condition,
 * resets the output record and starts the task. When the task runs its request step, InitMeasCsv
 * prepares a fresh CSV writer and keeps the LCR request settings. Records added through
 * RegistMeasData are later written by WriteMeasCsv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定制御
    /// </summary>
    class CCtrlMeas
    {
        /// <summary>
        /// Logger given at construction; it is passed on to every command this class creates.
        /// </summary>
        private ILocalLog m_log;
        /// <summary>
        /// Class-scoped log wrapper used for this class's own error messages.
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// デバイス-接続処理
        /// </summary>
        private CTaskConnect m_connTask;
        /// <summary>
        /// 測定処理
        /// </summary>
        private CTaskMeas m_measTask;

        /// <summary>
        /// 測定条件
        /// </summary>
        private DataMeasRefSetup m_settings;

        /// <summary>
        /// Condition of the current run, stored by StartMeasMode and required by SetMeasCsvHeader
        /// and WriteMeasCsv; null until the first start.
        /// </summary>
        private DataMeasCondition m_condition;

        /// <summary>
        /// CSVファイル名
        /// </summary>
        public string CsvFileName { get; set; } = "";

        /// <summary>
        /// 出力データ
        /// </summary>
        private DataCtrlMeas m_outData = new DataCtrlMeas();

        /// <summary>
        /// Holds at most one device per device number, and RegisterDevice replaces an earlier
        /// entry. Lookups below return null or false, or do nothing, for a number not in this
        /// table.
        /// </summary>
        private Dictionary<E_DEVTYP_NO, IDevBase> m_devTbl = new Dictionary<E_DEVTYP_NO, IDevBase>();

        /// <summary>
        /// コマンドタスク辞書
        /// </summary>
        private Dictionary<E_DEVTYP_NO, CTaskCmd> m_measTaskTbl = new Dictionary<E_DEVTYP_NO, CTaskCmd>();

        /// <summary>
        /// 測定出力データ
        /// </summary>
        private List<DataCtrlMeas> m_measDataList = new List<DataCtrlMeas>();

        /// <summary>
        /// LCR/RM要求値
        /// </summary>
        private DataReqLcrSettings m_reqSettings;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger"></param>
        public CCtrlMeas(ILocalLog logger)
        {
            var clsnm = this.GetType().Name;
            m_log = logger;
            try
            {
                m_wlog = new CLocalLogWrapper(clsnm, new E_LOG_ID[] { });

                // The connection task, measurement task and reference setup come from App rather
                // than being created here. Any failure is logged with the given logger and
                // rethrown.
                m_connTask = App.DevConnManager;
                m_measTask = App.DevMeasTask;
                m_settings = App.MeasRefSetupData;
            }
            catch (Exception ex)
            {
                logger.Err(clsnm, ex);
                throw;
            }
        }

        /// <summary>
        /// デバイスの登録
        /// </summary>
        /// <param name="dev"></param>
        public void RegisterDevice(IDevBase dev)
        {
            // Remove comes before Add because Dictionary.Add throws on a duplicate key, so the
            // last registration for a device number wins.
            if (m_devTbl.ContainsKey(dev.DevNo))
            {
                m_devTbl.Remove(dev.DevNo);
            }
            m_devTbl.Add(dev.DevNo, dev);
        }

        /// <summary>
        /// デバイスの取得
        /// </summary>
        /// <param name="devNo"></param>
        /// <returns></returns>
        public IDevBase GetDevice(E_DEVTYP_NO devNo)
        {
            // Returns null rather than throwing for an unregistered number; GetConnectLcrDevInfo
            // tests for that.
            if (m_devTbl.TryGetValue(devNo, out IDevBase dev))
            {
                return dev;
            }
            return null;
        }

        #region "デバイス管理"

        /// <summary>
        /// エラー表示管理
        /// </summary>
        /// <param name="actDispErr"></param>
        public void SetMonConnectErrMsgDelegate(Action<List<(E_DEVTYP_NO, E_ERR_CONN_CODE)>> actDispErr)
        {
            // Assignment replaces any earlier error-display callback instead of adding to it.
            if (m_connTask != null)
            {
                m_connTask.DispErrMsg = actDispErr;
            }
        }

        /// <summary>
        /// 監視対象への接続管理
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="actConn"></param>
        /// <param name="lan"></param>
        public void AddMonConnect(E_DEVTYP_NO devNo, Action<CConnScreenInfo> actConn, E_COMMUNICATION_TYPE commType, DataCommunicationSettingsCommonLan lan, DataDevInfo prevConn = null)
        {
            // Unregistered device numbers are ignored silently. lan.PortNo must hold a value
            // because .Value is read unconditionally. Address, port and type are set on the device
            // before it goes to the connection task with the screen callback and previous
            // connection info.
            if (m_devTbl.ContainsKey(devNo))
            {
                m_devTbl[devNo].SetLAN(lan.IpAddress, lan.PortNo.Value);
                m_devTbl[devNo].SelectCommunicationType(commType);
                m_connTask.Add(m_devTbl[devNo], actConn, prevConn);
            }
        }

        /// <summary>
        /// 監視対象への接続解除管理
        /// </summary>
        /// <param name="devNo"></param>
        public void DelMonConnect(E_DEVTYP_NO devNo)
        {
            // Ignored for an unregistered device number.
            if (m_devTbl.ContainsKey(devNo))
            {
                m_connTask.Delete(m_devTbl[devNo]);
            }
        }
        /// <summary>
        /// 登録された接続情報と一致するかどうか
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="commType"></param>
        /// <param name="lan"></param>
        /// <returns></returns>
        public bool CheckSameConnectInfo(E_DEVTYP_NO devNo, E_COMMUNICATION_TYPE commType, DataCommunicationSettingsCommonLan lan)
        {
            // An unregistered device or a different communication type never matches.
            if (m_devTbl.ContainsKey(devNo) == false)
            {
                return false;
            }
            if (m_devTbl[devNo].ConnectType != commType)
            {
                return false;
            }

            // Only LAN connections compare address and port; any other type matches on the type
            // alone.
            if (m_devTbl[devNo].ConnectType == E_COMMUNICATION_TYPE.LAN)
            {
                var conn = m_devTbl[devNo].GetLAN();
                if (conn == null)
                {
                    return false;
                }
                // The requested address string is parsed first; if it does not parse, the stored
                // address is compared with null and the check fails. Example: the same address
                // with stored port 5000 and requested port 5001 returns false.
                if (conn.IpAddress.Equals(System.Net.IPAddress.TryParse(lan.IpAddress, out var ip) ? ip : null) == false
                    || conn.Port != lan.PortNo.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 接続中断(完了)
        /// </summary>
        public void SetReConnect()
        {
            // CheckConnecting counts this mode as connecting; in this class only SetReConnect
            // selects CONNECT.
            m_connTask.SetConnOpeMode(CTaskConnect.E_TASKCONN_MODE.CONNECT);
        }

        /// <summary>
        /// 接続処理中の可否
        /// </summary>
        /// <returns></returns>
        public bool CheckConnecting()
        {
            // True for IDLE or CONNECT, false for any other mode, such as the DISCONN set by
            // SetConnectMode(true).
            if (m_connTask.GetConnOpeMode() == CTaskConnect.E_TASKCONN_MODE.IDLE
                || m_connTask.GetConnOpeMode() == CTaskConnect.E_TASKCONN_MODE.CONNECT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 監視対象への接続制御
        /// </summary>
        /// <param name="isOnOff"></param>
        public void SetConnectMode(bool isOnOff)
        {
            // Note the mapping: true selects DISCONN and false selects IDLE.
            if (isOnOff)
            {
                m_connTask.SetConnOpeMode(CTaskConnect.E_TASKCONN_MODE.DISCONN);
            }
            else
            {
                m_connTask.SetConnOpeMode(CTaskConnect.E_TASKCONN_MODE.IDLE);
            }
        }

        /// <summary>
        /// LCRのタイプの確認
        /// </summary>
        /// <param name="errCd"></param>
        /// <param name="isChange"></param>
        /// <param name="postProc"></param>
        /// <returns></returns>
        public (DataLcrType type, CConnScreenInfo info) AskLcrType(
            out E_DEV_CMD_ERR errCd,
            bool isChange,
            Action<IDataDevOutput> postProc = null)
        {
            // errCd starts as NO_ERR and is overwritten on each failure path; every failure
            // returns (null, null).
            errCd = E_DEV_CMD_ERR.NO_ERR;
            if (m_devTbl.ContainsKey(E_DEVTYP_NO.DNO_LCR_MET) == false)
            {
                errCd = E_DEV_CMD_ERR.ERR_INTERNAL;
                m_wlog.LogErr("Internal Error. Not resist LCR meter.");
                return (null, null);
            }

            // Unlike the Create* methods below, which only build commands for a caller to run,
            // this command is built, initialised and executed right here.
            var cmd = new CDevCmdGetLcrType(m_log, m_devTbl[E_DEVTYP_NO.DNO_LCR_MET], "Ask LCR Type");
            cmd.Init(
                isChange,
                new CDevCommandInfo()
                {
                    PostProc = postProc,
                });
            // A false Execute takes its error category from the last error the command recorded.
            if (cmd.Execute() == false)
            {
                errCd = cmd.GetLastErr().ErrMajor;
                m_wlog.LogErr($"Failed get LCR type. ({cmd.GetLastErr()})");
                return (null, null);
            }

            // Even after a true Execute, the output must be the command's DataCmd type and report
            // IsSuccess, or the call counts as failed.
            if (!(cmd.Output() is CDevCmdGetLcrType.DataCmd output) || output.IsSuccess == false)
            {
                errCd = cmd.GetLastErr().ErrMajor;
                m_wlog.LogErr($"Failed get LCR type output. ({cmd.GetLastErr()})");
                return (null, null);
            }
            return (output.LcrType, output.ConnInfo);
        }

        /// <summary>
        /// 現在の測定状態の通知
        /// </summary>
        /// <param name="isMeasuring"></param>
        public void NotifyCurrentMeasuring(bool isMeasuring)
        {
            // Tells the connection task whether a measurement run is active: true from
            // StartMeasMode, false from StopMeasMode or a pause.
            if (m_connTask != null)
            {
                m_connTask.CurrentMeasuring = isMeasuring;
            }
        }
        #endregion "デバイス管理"

        #region "測定処理"
        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            try
            {
                // Passes this controller to the measurement task; errors are logged and rethrown
                // to the caller.
                m_measTask.InitMeas(this);
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// LCRデバイス登録情報の返却
        /// </summary>
        /// <returns></returns>
        public DataDevInfo GetConnectLcrDevInfo()
        {
            try
            {
                {
                    // Returns null when no LCR device is registered, when it is not connected, or
                    // on any exception.
                    var dev = GetDevice(E_DEVTYP_NO.DNO_LCR_MET);
                    if (dev == default)
                    {
                        m_wlog.LogErr("Not set LCR device controller.");
                        return null;
                    }

                    // The device object is also locked by CDevCmdBase.CanExecute and CDevCmdCalib
                    // around device access, so IsConnect and DevInfo are read together under that
                    // lock.
                    lock (dev)
                    {
                        if (!dev.IsConnect)
                        {
                            return null;
                        }
                        // Returns a new DataDevInfo built from the device's DevInfo rather than
                        // the device's own instance.
                        return new DataDevInfo(dev.DevInfo);
                    }

                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return null;
            }
        }

        /// <summary>
        /// 測定開始
        /// </summary>
        /// <param name="functions"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public bool StartMeasMode(ICtrlMeasFunction functions, DataMeasCondition condition)
        {
            try
            {

                // Stored first so CSV preparation and writing can use it; it stays set even if the
                // start fails below.
                m_condition = condition;

                //#################################################################
                //--- Register task delegate.

                //--- clear
                m_measTask.PostInit = null;
                // All five hooks are cleared before subscribing, because += would otherwise stack
                // the new handlers on those from an earlier run and invoke each step twice.
                m_measTask.WaitStartDisp = null;
                m_measTask.PostRequestProc = null;
                m_measTask.PostProc = null;
                // PostRequestProc gets two handlers below. A multicast delegate runs them in
                // subscription order, so Post_Request runs before InitMeasCsv prepares the CSV
                // writer.
                m_measTask.PostMeasFinish = null;

                //--- regist
                //--  initialization
                m_measTask.PostInit += functions.Post_Start;
                //--  start trigger
                m_measTask.WaitStartDisp += functions.WaitingTrigger;
                //--  initial command
                m_measTask.PostRequestProc += functions.Post_Request;
                //--  proc
                m_measTask.PostProc += functions.Post_Meas;
                //--  final command
                m_measTask.PostMeasFinish += functions.Post_Finish;
                //--  init csv (exec after request)
                m_measTask.PostRequestProc += InitMeasCsv;
                //#################################################################

                //--- set conditions into monitor controller.
                if (!m_measTask.SetMeas(condition))
                {
                    // On failure the handlers and condition stay registered, but measuring is
                    // neither flagged nor started.
                    m_wlog.LogErr("Failed set measure task.");
                    return false;
                }

                //#################################################################
                //--- initialize for monitor start
                InitMeasOutput();

                // The output record is reset and the connection task told a run is active before
                // the task starts, so the first results land in a cleared record.
                NotifyCurrentMeasuring(true);

                m_measTask.StartMeas();

                return true;

            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false rather than propagated.
                m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// 測定停止
        /// </summary>
        public void StopMeasMode()
        {
            // Stops the task before clearing the measuring flag; PauseMeasMode updates the flag
            // first instead.
            m_measTask.StopMeas();
            NotifyCurrentMeasuring(false);
        }

        /// <summary>
        /// 測定一時停止/再開
        /// </summary>
        /// <param name="isPause"></param>
        /// <returns></returns>
        public void PauseMeasMode(bool isPause)
        {
            // Pausing (true) reports not measuring, and resuming (false) reports measuring again.
            NotifyCurrentMeasuring(!isPause);
            m_measTask.PauseMeas(isPause);
        }

        /// <summary>
        /// 反射測定モード遷移時の確認
        /// </summary>
        /// <returns></returns>
        public bool IsReflectMeasMode()
        {
            return m_measTask.CheckReflectStateTransition();
        }

        /// <summary>
        /// 出力データの初期化
        /// </summary>
        public void InitMeasOutput()
        {
            // Clears m_outData, the record each measure command from CreateMeasCmd receives as its
            // Result, and stamps the start of the run.
            m_outData.Clear();
            m_outData.StartTime = DateTime.Now;
        }
        #endregion "測定処理"

        #region "デバイスコマンド定義"

        /// <summary>
        /// パラメータ設定コマンド処理
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="condition">set mode when instance is default</param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        public IDevCmd CreateSetParamCmd(E_DEVTYP_NO devNo, DataMeasCondition condition, Action<IDataDevOutput> actMeas)
        {
            // Returns null for an unregistered device; the command is only built and initialised
            // here, not executed.
            if (m_devTbl.ContainsKey(devNo) == false)
            {
                return null;
            }
            var dev = m_devTbl[devNo];
            return CreateSetParamCmd(dev, condition, actMeas);
        }

        /// <summary>
        /// パラメータ設定コマンド処理
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="condition"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        private IDevCmd CreateSetParamCmd(IDevBase dev, DataMeasCondition condition, Action<IDataDevOutput> actMeas)
        {
            // The command is named "SetParam " plus the device name, and actMeas becomes its
            // post-process callback.
            var cmd = new CDevCmdSet(m_log, dev, "SetParam " + dev.Name);
            cmd.Init(
                condition,
                new CDevCommandInfo()
                {
                    PostProc = actMeas,
                });
            return cmd;
        }

        /// <summary>
        /// 測定コマンド処理
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        public IDevCmd CreateMeasCmd(E_DEVTYP_NO devNo, Action<IDataDevOutput> actMeas)
        {
            // Null for an unregistered device.
            if (m_devTbl.ContainsKey(devNo) == false)
            {
                return null;
            }
            var dev = m_devTbl[devNo];
            return CreateMeasCmd(dev, actMeas);
        }

        /// <summary>
        /// 測定コマンド処理
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        private IDevCmd CreateMeasCmd(IDevBase dev, Action<IDataDevOutput> actMeas)
        {
            // Each measure command gets m_outData as its result record and an adapter chosen for
            // this device by CDevAdapterCreator.
            var cmd = new CDevCmdMeas(m_log, dev, "Measure " + dev.Name);
            cmd.Init(
                new CDevCmdMeas.CDevMeasCommandParam()
                {
                    Result = m_outData,
                    Adapter = CDevAdapterCreator.Create(dev),
                },
                new CDevCommandInfo()
                {
                    PostProc = actMeas,
                });
            return cmd;
        }

        /// <summary>
        /// 初期化+設定処理
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        public IDevCmd CreateInitSetCmd(E_DEVTYP_NO devNo, Action<IDataDevOutput> actMeas, DataMeasCondition condition)
        {
            // Unlike the set-parameter builder, this one rejects a null condition and returns
            // null.
            if (m_devTbl.ContainsKey(devNo) == false
                || condition == null)
            {
                return null;
            }
            var dev = m_devTbl[devNo];
            var cmd = new CDevCmdInitSet(m_log, dev, "Init & Set " + dev.Name);
            cmd.Init(
                condition,
                new CDevCommandInfo()
                {
                    PostProc = actMeas,
                });
            return cmd;
        }

        /// <summary>
        /// 問合せ処理
        /// </summary>
        /// <param name="devNo"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        public IDevCmd CreateReqCmd(E_DEVTYP_NO devNo, Action<IDataDevOutput> actMeas)
        {
            if (m_devTbl.ContainsKey(devNo) == false)
            {
                return null;
            }
            var dev = m_devTbl[devNo];
            return CreateReqCmd(dev, actMeas);
        }

        /// <summary>
        /// 問合せ処理
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="actMeas"></param>
        /// <returns></returns>
        private IDevCmd CreateReqCmd(IDevBase dev, Action<IDataDevOutput> actMeas)
        {
            // Initialised with no input data; only the post-process callback is supplied.
            var cmd = new CDevCmdReq(m_log, dev, "Request " + dev.Name);
            cmd.Init(
                null,
                new CDevCommandInfo()
                {
                    PostProc = actMeas,
                });
            return cmd;
        }
        #endregion "デバイスコマンド定義"

        #region "csvファイル出力"
        /// <summary>
        /// CSV 出力情報の初期化
        /// </summary>
        private void ClearMeasCsv()
        {
            // Drops the collected records, the writer and the stored request settings so nothing
            // from a previous run is written.
            m_measDataList.Clear();
            if (m_csv != default)
            {
                m_csv = default;
            }
            m_reqSettings = null;
        }

        /// <summary>
        /// CSV 出力情報の準備
        /// </summary>
        private void InitMeasCsv(IDataDevReq reqInfo)
        {
            try
            {
                // Runs as a PostRequestProc handler after Post_Request. The writer is created
                // before reqInfo is checked, so with null or unusable settings m_csv exists but
                // m_reqSettings stays null, and WriteMeasCsv refuses to write.
                ClearMeasCsv();
                m_csv = new CMeasCsv(m_log);

                if (reqInfo == null)
                {
                    m_wlog.LogErr("Failed save csv for not get LCR/RM settings.");
                    return;
                }
                if (SetMeasCsvHeader(reqInfo) == false)
                {
                    m_wlog.LogErr("Failed set csv header.");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so they do not leave this measurement-task
                // callback.
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// CSV ヘッダー条件の設定
        /// </summary>
        /// <param name="reqInfo"></param>
        /// <returns></returns>
        private bool SetMeasCsvHeader(IDataDevReq reqInfo)
        {
            try
            {
                // Needs the condition stored by StartMeasMode and a registered LCR device with
                // device info; otherwise no settings are kept.
                if (m_condition == default)
                {
                    m_wlog.LogErr("Failed save csv for internal value is null.");
                    return false;
                }

                DataDevInfo devinf = null;
                if (m_devTbl.ContainsKey(E_DEVTYP_NO.DNO_LCR_MET))
                {
                    devinf = m_devTbl[E_DEVTYP_NO.DNO_LCR_MET].DevInfo;
                }
                if (devinf == null)
                {
                    m_wlog.LogErr("Failed save csv for not found device info.");
                    return false;
                }
                // as yields null when reqInfo is another request type. True is still returned, and
                // WriteMeasCsv later rejects the null settings.
                m_reqSettings = reqInfo as DataReqLcrSettings;
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// CSV 出力データ登録
        /// </summary>
        /// <param name="measData"></param>
        public void RegistMeasData(DataCtrlMeas measData)
        {
            // Stores a new DataCtrlMeas constructed from measData, not the caller's instance.
            m_measDataList.Add(new DataCtrlMeas(measData));
        }

        /// <summary>
        /// CSV 出力があるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasMeasCsvData()
        {
            // True once at least one record has been added since the last ClearMeasCsv.
            if (0 < m_measDataList.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 測定結果データ i/o インスタンス
        /// </summary>
        CMeasCsv m_csv;

        /// <summary>
        /// CSV 出力
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool WriteMeasCsv(string fileName)
        {
            try
            {
                // Checks run in order (writer, file name, stored settings/condition/list, then
                // registered LCR device), and the first failure logs and returns false.
                if (m_csv == null)
                {
                    m_wlog.LogErr("Failed save measurement csv for internal csv writer is null.");
                    return false;
                }

                // Only the empty string is rejected here; a null name goes on to Save.
                if (fileName == "")
                {
                    m_wlog.LogErr("Failed save measurement csv because not set file name.");
                    return false;
                }
                if (m_reqSettings == null
                    || m_condition == null
                    || m_measDataList == null)
                {
                    m_wlog.LogErr("Failed save measurement csv because not set internal datas.");
                    return false;
                }
                DataDevInfo devinfo = null;
                if (m_devTbl.ContainsKey(E_DEVTYP_NO.DNO_LCR_MET))
                {
                    devinfo = m_devTbl[E_DEVTYP_NO.DNO_LCR_MET].DevInfo;
                }
                else
                {
                    m_wlog.LogErr("Failed save measurement csv because not manage LCR meter.");
                    return false;
                }

                //--- create list
                var lstMeas = m_measDataList.Select(item => item.LcrData).ToList();

                //--- save csv
                var errcs = m_csv.Save(
                        devinfo,
                        m_reqSettings,  // ReqLcrSettings
                        m_condition,
                        lstMeas,
                        App.AppSettingsData.Csv.WithHeader,
                        fileName
                );
                // Each stored record contributes its LcrData in registration order, and the header
                // flag comes from App settings. An empty record list is not rejected here;
                // HasMeasCsvData lets callers check first. Only SUCCESS counts as written.
                if (errcs != CMeasCsv.E_ERR_CD.SUCCESS)
                {
                    m_wlog.LogErr($"Failed save measurement csv.(cd:{errcs})");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
        }
        #endregion "csvファイル出力"

    }
}
