/*
 * Drives an LCR meter over a communication port. It finds the meter on a port by its *IDN? reply,
 * connects, sends initialization and measurement-condition commands, triggers measurements and
 * parses the comma-separated replies into result objects, and runs open and short correction
 * calibration. Most operation methods clear LastErrCode, check IsConnect, and send commands
 * through the private Send/SendAndReceive wrappers, which map comm-layer failures through
 * m_convErrCdTbl into E_ERR_CODE. After each setting command the code polls *ESR? and only logs a
 * nonzero answer. The expected order is Connect, Init, SetParam, optionally PreMeasure, then
 * repeated Measure calls; calibration runs Calibration, polls IsCalibrationFinished, then calls
 * CheckCalibration. The detected meter model is kept in m_lcrType, and stored settings are
 * converted whenever the model is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DS.LogSpace;

using DS.Tools;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// State shared across calls: SetParam writes m_measCondition and m_curMeasLevel, which Measure
    /// and CheckCVLimiter read. m_eValErrBk carries the previous measurement status from one
    /// Measure call to the next. m_lastCalibType links Calibration to IsCalibrationFinished, and
    /// m_calibCancel links CancelCalibration to CheckCalibration.
    /// </summary>
    class CInductanceMeterBase : CDevBase, IDevMeasBase
    {
        #region 変数宣言

        /// <summary>
        /// デバッグ 接続確認エラー用 フォルダ指定
        /// </summary>
        protected const string DebugSwCheckConnErr = @".\XLCR";

        /// <summary>
        /// Response表示値
        /// </summary>
        private const string RES_SUCCESS = "IM";     // 正常応答

        /// <summary>
        /// CVリミッタエラー判定しきい値(%) 大きい時
        /// </summary>
        private const double CV_LIMITER_THRESH_RATE = 95.0;

        /// <summary>
        /// 取得した測定値のエラーの判定(優先順に設定)
        /// </summary>
        private readonly List<E_MEAS_VAL_ERR_LCR> m_valErrPrty;

        /// <summary>
        /// 通信タイムアウト[ms]
        /// </summary>
        private readonly int COMM_TIMEOUT_MS = 0;

        /// <summary>
        /// 測定通信タイムアウト[ms]
        /// 「測定アベレージ回数」「測定周波数」に依存
        /// </summary>
        private readonly int MEAS_COMM_TIMEOUT_MS = 0;

        /// <summary>
        /// JudgePort and SetIdn accept an *IDN? reply only if it contains this substring. The check
        /// uses string.Contains, so the key may appear anywhere in the reply, and the match is
        /// case-sensitive.
        /// </summary>
        private const string SEARCH_RES_KEY = "IM";     // *IDN?のデバイス検出文字列

        /// <summary>
        /// 測定条件
        /// </summary>
        private DataMeasCondition m_measCondition;

        /// <summary>
        /// 取得した測定値のエラーの判定(バックアップ)
        /// </summary>
        private E_MEAS_VAL_ERR_LCR m_eValErrBk;

        /// <summary>
        /// キャリブレーションのキャンセルフラグ
        /// </summary>
        private bool m_calibCancel;

        /// <summary>
        /// 現在の測定レベル
        /// </summary>
        private DataMeasRefSetupMeasLevel m_curMeasLevel;

        /// <summary>
        /// キャリブレーションをキャンセルしたか
        /// </summary>
        public bool IsCancelCalibration 
        { 
            get { return m_calibCancel; }
            // Only this class and its subclasses can set the flag. Calibration clears it at the
            // start of every run, and CancelCalibration sets it once the cancel command has been
            // sent; CheckCalibration reads it to choose between an info log and an error log.
            protected set { m_calibCancel = value; }
        
        }

        /// <summary>
        /// エラー番号を共通エラーに変換するテーブル
        /// </summary>
        private readonly Dictionary<E_ERR_COMM, E_ERR_CODE> m_convErrCdTbl = new Dictionary<E_ERR_COMM, E_ERR_CODE>()
        {
            {E_ERR_COMM.NONE,                   E_ERR_CODE.NONE},
            {E_ERR_COMM.PROG_ERR,               E_ERR_CODE.PROG_ERR},
            {E_ERR_COMM.NOT_FOUND_PORT,         E_ERR_CODE.NOT_FOUND_PORT},
            {E_ERR_COMM.CHKEC_DEVICE_FAILED,    E_ERR_CODE.CHKEC_DEVICE_FAILED},
            {E_ERR_COMM.CONNECT_FAILED,         E_ERR_CODE.CONNECT_FAILED},
            {E_ERR_COMM.SEND_FAILED,            E_ERR_CODE.SEND_FAILED},
            {E_ERR_COMM.SEND_TIMEOUT,           E_ERR_CODE.SEND_TIMEOUT},
            {E_ERR_COMM.RECV_FAILED,            E_ERR_CODE.RECV_FAILED},
            {E_ERR_COMM.RECV_TIMEOUT,           E_ERR_CODE.RECV_TIMEOUT},
            {E_ERR_COMM.NOT_OPEN_PORT,          E_ERR_CODE.NOT_OPEN_PORT},
            {E_ERR_COMM.RECV_STOP,              E_ERR_CODE.RECV_STOP},
        };

        /// <summary>
        /// Measure Value Error変換テーブル
        /// </summary>
        private readonly Dictionary<int, (E_MEAS_VAL_ERR_LCR eValErr, int eDevValErr)> m_measValErrTbl = new Dictionary<int, (E_MEAS_VAL_ERR_LCR, int)>()
        {
            {9,     (E_MEAS_VAL_ERR_LCR.SAMPLE_ERR,     0)},
            {20,    (E_MEAS_VAL_ERR_LCR.HI_BATT,        1)},
            {19,    (E_MEAS_VAL_ERR_LCR.OVER_CURR,      2)},
            {17,    (E_MEAS_VAL_ERR_LCR.NC_A_HL,        3)},
            {16,    (E_MEAS_VAL_ERR_LCR.NC_A_L,         4)},
            {15,    (E_MEAS_VAL_ERR_LCR.NC_A_H,         5)},
            {14,    (E_MEAS_VAL_ERR_LCR.NC_B_HL,        6)},
            {13,    (E_MEAS_VAL_ERR_LCR.NC_B_L,         7)},
            {12,    (E_MEAS_VAL_ERR_LCR.NC_B_H,         8)},
            {-7,    (E_MEAS_VAL_ERR_LCR.MINUS_OVER,     9)},
            {7,     (E_MEAS_VAL_ERR_LCR.PLUS_OVER,      10)},
            {5,     (E_MEAS_VAL_ERR_LCR.HI_Z_OUT,       11)},
            {4,     (E_MEAS_VAL_ERR_LCR.LEVEL_ERR,      12)},
            {3,     (E_MEAS_VAL_ERR_LCR.DISP_OUT,       13)},
            {18,    (E_MEAS_VAL_ERR_LCR.TC_ERR,         14)},
            {2,     (E_MEAS_VAL_ERR_LCR.REF_VAL_OUT,    15)},
            {0,     (E_MEAS_VAL_ERR_LCR.NORMAL,         16)},
            {1,     (E_MEAS_VAL_ERR_LCR.NO_MEAS,        17)},
        };

        /// <summary>
        /// LCRメーターのシリアル設定デフォルト値
        /// 設置環境で変更可能
        /// </summary>
        private CSerialSettings m_defSerialSettings = new CSerialSettings()
        {
            PortName = "",
            BaudRate = 9600,
            RtsEnable = true,
            Timeout = 1000,
            ReadBufferSize = 65536,
        };

        /// <summary>
        /// 測定時入力
        /// </summary>
        private DataLcrIn m_measInput = new DataLcrIn();

        /// <summary>
        /// LCRメーターの型
        /// </summary>
        protected DataLcrType m_lcrType = App.LcrTypeDefault;
        
        /// <summary>
        /// 最後に実施したキャリブレーションタイプ
        /// </summary>
        private E_CALIB_TYPE m_lastCalibType = E_CALIB_TYPE.LCR_OPEN;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="logger">ローカルログ[モジュール]</param>
        /// <param name="name">デバイス名</param>
        /// <param name="commLogger">通信ログ[デバイス]</param>
        public CInductanceMeterBase(ILocalLog logger, string name, CCommLog commLogger = null) : base(logger, name, commLogger)
        {
            // The base constructor has already received logger by this point. This check guards
            // this constructor's own later use of logger in its catch block.
            if (logger == null) { throw new ArgumentNullException("logger is NULL."); }
            // The runtime type name is used, so a subclass logs under its own class name rather
            // than this one.
            LOG_MOD_NAME = GetType().Name;
            try
            {
                // The two timeouts are readonly fields and can only be assigned here. If reading
                // the application settings throws, the catch logs the error and rethrows, so the
                // object is never constructed.
                COMM_TIMEOUT_MS = m_appIni.DevLcrMet_CommTimeoutMs;
                MEAS_COMM_TIMEOUT_MS = m_appIni.DevLcrMet_MeasTimeoutMs;
                // m_wlog is created here, and every later log call in the class goes through it.
                // If an exception occurs before this line, only the logger argument can record it.
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { 
                    E_LOG_ID.APP
                });

                // シリアル設定
                // 設置場所ごとに変更予定
                m_serialSettings = new CSerialSettings(m_defSerialSettings);
                // The one comm timeout is applied to the serial settings and to both TCP
                // directions, so whichever transport the base class uses gets the same limit.
                m_serialSettings.Timeout = COMM_TIMEOUT_MS;
                m_tcpSettings.ReceiveTimeoutMs = COMM_TIMEOUT_MS;
                m_tcpSettings.SendTimeoutMs = COMM_TIMEOUT_MS;
                // DevNo fixes this instance as the LCR meter device type for the base class.
                Name = name;
                DevNo = E_DEVTYP_NO.DNO_LCR_MET;

                // The object starts with LastErrCode at NONE, so the first Measure finally-check
                // does not see a stale code.
                ClearLastErrCode();

                // m_valErrPrty gets one entry per row of m_measValErrTbl, 18 in all. It takes only
                // the enum half of each tuple and drops the integer second field.
                m_valErrPrty = m_measValErrTbl.Values.Select(x => x.eValErr).ToList(); 
            }
            catch (Exception e)
            {
                // This logs through the constructor argument because m_wlog may not have been
                // assigned yet when the exception occurs.
                logger.Err(LOG_MOD_NAME, e);
                throw;
            }
        }

        /// <summary>
        /// Sets the model to start from before Connect. Connect then converts stored settings from
        /// this model to the detected one. A null argument is ignored, so m_lcrType keeps
        /// App.LcrTypeDefault or whatever was set earlier.
        /// </summary>
        public void SetFirstLcrType(DataLcrType lcrType)
        {
            if (lcrType != null)
            {
                m_lcrType = lcrType;
            }
        }
        #endregion

        #region CDevBase

        /// <summary>
        /// 指定したCOMポートのデバイスで自身のデバイスか
        /// </summary>
        /// ＜Index＞
        /// 仕様書20_(9)-2_装置間インタフェース仕様書_20210226.xlsx
        /// セル範囲[E44＝F173]
        /// <param name="port">COMポート名</param>
        /// <returns>デバイス情報</returns>
        public override DataDevInfo IdentifyPort(string port)
        {
            // The port name is written into the shared m_serialSettings and stays there after the
            // call, whether or not the device matched.
            m_serialSettings.PortName = port;
            string errNo;
            // JudgePort opens the port, queries it and always closes it again, so IdentifyPort
            // never leaves the probed port open.
            if (JudgePort(m_serialSettings, out errNo))
            {
                // 成功
                var retDevInfo = new DataDevInfo() { Port = port };
                // QueryResult holds the raw *IDN? reply that JudgePort captured. SetIdnRes fills
                // the new DataDevInfo from that reply text.
                SetIdnRes(m_serialSettings.QueryResult, retDevInfo);
                return retDevInfo;
            }
            // JudgePort sets errNo to an empty string and never changes it afterwards, so this log
            // line shows "---" for the error number.
            var errNoText = (string.IsNullOrEmpty(errNo)) ? "---" : errNo;
            m_wlog.LogWrn(string.Format("Retry find device. ({0}, err:{1})", Name, errNoText));

            // Null means the port did not answer as this device. No state beyond the serial port
            // name is changed.
            return null;
        }
        
        /// <summary>
        /// 指定したCOMポートのデバイスで自身のデバイスか
        /// </summary>
        /// ＜Index＞
        /// 仕様書20_(9)-2_装置間インタフェース仕様書_20210226.xlsx
        /// セル範囲[E44＝F173]
        /// <param name="port">COMポート</param>
        /// <param name="errNo">結果出力</param>
        /// <returns>装置か[true:装置一致,false:装置不一致]</returns>
        private bool JudgePort(CSerialSettings port, out string errNo)
        {
            try
            {
                // errNo and QueryResult are reset before anything else, so a failed probe cannot
                // leave behind the reply from a previously probed port.
                errNo = string.Empty;
                port.QueryResult = "";

                // ポートオープン
                if (!PortOpen(port, m_usbCtrl))
                {
                    // If the open fails, the method returns false at once. The finally block still
                    // runs but closes only if the port reports itself open.
                    return false;
                }

                var resSIDN = "";
                // A failed exchange and an empty reply both mean "not this device". This uses
                // m_usbCtrl directly rather than the class wrappers, so LastErrCode is not touched
                // and no dump is written unless the comm-log setting below is on.
                if (!m_usbCtrl.SendAndReceive("*IDN?", out resSIDN) || string.IsNullOrEmpty(resSIDN))
                {
                    return false;
                }
                // The probe is dumped only after a successful non-empty reply, and only when the
                // connect comm-log setting is enabled.
                if (m_appIni.EnableCommLog_Connect)
                {
                    WriteSendDump("*IDN?");
                    WriteRecvDump(resSIDN);
                }
                // The raw reply is stored before the key check, so a rejected device's answer
                // still reaches the log line below through QueryResult.
                port.QueryResult = resSIDN;
                // Example: any reply containing "IM" passes and returns true. A reply without it
                // is reported through LogErrOnlyNew and rejected.
                if (resSIDN.Contains(SEARCH_RES_KEY))
                {
                    // 判定はできている
                }
                else
                {
                    LogErrOnlyNew(string.Format("Found device response failed. ({0}, res:{1})", Name, port.QueryResult));
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions propagate unchanged. The try block exists for the finally below,
                // which closes the probe port.
                throw;
            }
            finally
            {
                // The port is closed after every probe, whether the device matched, did not match
                // or threw. A failure to close is only logged and does not change the result.
                if (m_usbCtrl.IsPortOpen() && !m_usbCtrl.PortClose())
                {
                    m_wlog.LogErr("Failed close port. (" + ((ICommControl<CSerialSettings>)m_usbCtrl).ConnPortInfo.PortName + ")");
                }
            }
        }

        /// <summary>
        /// Re-reads *IDN? from an already connected meter and resolves its model. With isChange
        /// true and a different model name, it replaces DevInfo and m_lcrType and converts stored
        /// settings. It returns null when not connected, when *IDN? fails, or on an exception; it
        /// never rethrows.
        /// </summary>
        public virtual DataLcrType GetConnectLcrTypeAndChange(bool isChange)
        {
            try
            {
                // This method does not clear LastErrCode, so a code left by an earlier call stays
                // unless one of the failure paths below overwrites it.
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not connect device " + Name + ".");
                    return null;
                }

                // devConnInfo is used only to build log text.
                var devConnInfo = GetDeviceConnectInfo();
                // A fresh DataDevInfo is filled so that DevInfo is replaced only when the model
                // actually changes; with isChange false or an unchanged model, DevInfo stays as it
                // is.
                var idnInfo = new DataDevInfo();
                if (!SetIdn(idnInfo))
                {
                    // *IDN?で正常に取得できない
                    m_wlog.LogErr("Failed response *IDN? " + Name + ". (" + devConnInfo + ")");
                    // CHECK_CONNECT_NG is stored. The PROG_ERR default would apply only if the
                    // first argument were UNKNOWN_ERR.
                    SetLastErrCode(E_ERR_CODE.CHECK_CONNECT_NG, E_ERR_CODE.PROG_ERR);
                    return null;
                }
                
                var readLcr = GetLcrTypeInfo(idnInfo);
                
                // With isChange false, the detected model is returned without changing any state.
                // Models are compared only by Name.
                if (isChange && m_lcrType != null && readLcr != null)
                {
                    if (m_lcrType.Name != readLcr.Name)
                    {
                        // DevInfo is swapped to the newly read identity before logging, so the log
                        // shows the new meter's detail name, serial number and version.
                        DevInfo = idnInfo;

                        // 設定ファイル変換
                        ConvertSetupByLcrType(m_lcrType, readLcr);

                        // 機種変更
                        m_wlog.LogInf("Change LCR meter from " + m_lcrType.Name + " to " + readLcr.Name
                            + ". ([" + devConnInfo + "]" + DevInfo.DtlName + "," + DevInfo.SerialNo + "," + DevInfo.Version + ")(typ:" + readLcr.Name + ")");
                        // The chained assignment stores the new model in both DevInfo.OptionObject
                        // and m_lcrType. It comes after the conversion, so ConvertSetupByLcrType
                        // still received the old model as its source.
                        DevInfo.OptionObject = m_lcrType = readLcr;
                    }
                }
                return readLcr;
            }
            catch (Exception e)
            {
                // 予期せぬエラーは別管理
                m_wlog.LogErr(e);
                // Unlike Connect, this method swallows the exception. The caller sees null with
                // LastErrCode PROG_ERR.
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                return null;
            }
        }

        /// <summary>
        /// 接続
        /// </summary>
        /// <returns>成否</returns>
        public override bool Connect()
        {
            try
            {
                // LastErrCode is cleared so a failure from an earlier attempt does not remain
                // after a successful connect.
                ClearLastErrCode();
                var devConnInfo = GetDeviceConnectInfo();
                m_wlog.LogAct("ConnectCoreDev " + Name + ". (" + devConnInfo + ")");

                // ポートを開く
                if (!OpenInterface())
                {
                    m_wlog.LogErr("Failed connect device " + Name + ". (" + devConnInfo + ")");
                    IsConnect = false;
                    // The comm layer's error is mapped through m_convErrCdTbl. A code missing from
                    // the table becomes UNKNOWN_ERR, and SetLastErrCode then stores CONNECT_FAILED
                    // instead.
                    var eErrCode = ConvertCommError(m_commCtrl.LastErrCode);
                    SetLastErrCode(eErrCode, E_ERR_CODE.CONNECT_FAILED);
                    return false;
                }

                // *IDN? goes through the SendAndReceive wrapper, which may set LastErrCode on a
                // comm failure. That code is then overwritten with CHECK_CONNECT_NG just below.
                if (!SetIdn(DevInfo))
                {
                    // *IDN?で正常に取得できない
                    m_wlog.LogErr("Failed response *IDN? " + Name + ". (" + devConnInfo + ")");
                    IsConnect = false;
                    SetLastErrCode(E_ERR_CODE.CHECK_CONNECT_NG, E_ERR_CODE.PROG_ERR);
                    // The interface is closed again when identification fails, so a port holding a
                    // non-matching device is not left open.
                    CloseInterface();
                    return false;
                }

                // IsConnect becomes true once identification succeeds. The model detection that
                // follows may still send :FREQ commands to test candidate models.
                IsConnect = true;
                ClearBkupOldLogErrMessage();

                // When several known models share the device's detail name, detection leaves the
                // meter's frequency at the accepted candidate's maximum; see GetLcrTypeInfo.
                var readLcr = GetLcrTypeInfo(DevInfo);
                // 設定ファイル変換
                ConvertSetupByLcrType(m_lcrType, readLcr);
                // Unlike GetConnectLcrTypeAndChange, this runs the conversion and replaces
                // m_lcrType on every successful connect, even when the model name is unchanged.
                DevInfo.OptionObject = m_lcrType = readLcr;

                m_wlog.LogInf("Connected to " + Name + ". ([" + devConnInfo + "]" + DevInfo.DtlName + "," + DevInfo.SerialNo + "," + DevInfo.Version + ")(typ:" + readLcr.Name + ")");
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                IsConnect = false;
                // The connection is marked down and the error recorded before rethrowing, so a
                // caller that catches the exception sees a consistent disconnected state.
                throw;
            }
        }

        /// <summary>
        /// 切断
        /// </summary>
        /// <returns>成否</returns>
        public override bool Disconnect()
        {
            try
            {
                // Disconnect starts with a clean LastErrCode, so only a close failure or an
                // exception leaves a code.
                ClearLastErrCode();
                m_wlog.LogAct("UpdateDisconnectOne " + Name + ".");

                // ポートを閉じる
                if (!CloseInterface())
                {
                    m_wlog.LogErr("Failed disconnect device " + Name + ". (" + GetDeviceConnectInfo() + ")");
                    // Close failures are mapped like connect failures. An unmapped comm code falls
                    // back to PROG_ERR.
                    var eErrCode = ConvertCommError(m_commCtrl.LastErrCode);
                    SetLastErrCode(eErrCode, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
            finally
            {
                // Whether the close succeeded, failed or threw, the meter is marked disconnected
                // and DevInfo is reset. The next Connect therefore identifies the device afresh.
                IsConnect = false;
                DevInfo.Initialize();
            }
        }

        /// <summary>
        /// デバイスと接続されているか
        /// </summary>
        /// <returns>成否</returns>
        public override bool CheckConnect()
        {
            try
            {
                // This only asks whether the comm port reports open and sends nothing. A meter
                // that has stopped answering is not detected here; CheckConnect2 sends *IDN? for
                // that.
                if (!m_commCtrl.IsPortOpen())
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                return false;
            }
        }

        /// <summary>
        /// Checks that the meter still answers by sending *IDN? and requiring any reply; the
        /// content is not compared with SEARCH_RES_KEY. A comm failure also sets LastErrCode
        /// through the SendAndReceive wrapper, while an exception is swallowed and reported as
        /// false with PROG_ERR.
        /// </summary>
        public override bool CheckConnect2()
        {
            try
            {
                // IDN?を送って応答が返るか
                var sendCmd = "*IDN?";
                string rxData;
                if (!SendAndReceive(sendCmd, out rxData))
                {
                    m_wlog.LogErr("Failed get cmd \"" + sendCmd + "\" to " + Name + ".");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                return false;
            }
        }

        /// <summary>
        /// 初期化
        /// LCRメータ初期化+LCRメータ初期設定
        /// </summary>
        /// <returns>成否</returns>
        public override bool Init()
        {
            try
            {
                m_wlog.LogAct("Init " + Name + ".");
                ClearLastErrCode();

                // Init needs the interface opened by Connect. Without it, no command is sent and
                // NOT_OPEN_PORT is recorded.
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                // 初期設定コマンド一覧
                foreach (var item in new List<(string cmd, string rcmd, string val)>{
                    ("",         ":PRES",                     ""),          // LCRメータ初期化
                    ("",         ":PAR1",                     "RS"),        // PAR1
                    ("",         ":PAR2",                     "X"),         // PAR2
                    ("",         ":PAR3",                     "Z"),         // PAR3
                    ("",         ":PAR4",                     "PHASE"),     // PAR4
                    (":TRIG?",   ":TRIG",                     "EXT"),       // トリガタイプ
                    (":AVER?",   ":AVER",                     "1"),         // アベレージング回数
                    (":SSO?",    ":SSO",                      "ON"),        // サンプリングスロー
                    (":SSO:WAIT?", ":SSO:WAIT",               "0.001"),     // サンプリングスロー待ち時間
                    (":CORR:LOAD?", ":CORR:LOAD",             "OFF"),       // ロード補正 
                    (":CORR:SCAL?", ":CORR:SCAL",             "OFF"),       // スケール補正
                    (":MEAS:VAL?", ":MEAS:VAL",               "18"),        // 計測値出力
                })
                {
                    // 必要な設定値なら設定値になっているかのチェック
                    if (!string.IsNullOrEmpty(item.cmd))
                    {
                        // Each tuple is (query, set command, value). Where a query exists, the
                        // current value is read first, and the set command is skipped if the reply
                        // equals the value; for example, :AVER? answering "1" skips ":AVER 1".
                        // Entries with an empty query, such as :PRES and the four PAR settings,
                        // are always sent.
                        string resVal;
                        if (SendAndReceive(item.cmd, out resVal))
                        {
                            // The comparison is an exact string match. A reply formatted
                            // differently, for example "1.0" instead of "1", causes the setting to
                            // be sent again; that is harmless but costs an extra exchange.
                            if (resVal == item.val)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // A failed query is only logged. Control falls through, so the set
                            // command is still sent.
                            m_wlog.LogErr("Failed get initialize command value \"" + item.cmd + "\" to " + Name + ".");
                        }
                    }
                    // 設定値の変更
                    var sendCmd = string.IsNullOrEmpty(item.val) ? item.rcmd : item.rcmd + " " + item.val;
                    // sendCmd is the set command alone when the value is empty, as in ":PRES", and
                    // otherwise the command, a space and the value, as in ":TRIG EXT". A send
                    // failure stops the rest of the list and returns false; Send has already set
                    // LastErrCode.
                    if (!Send(sendCmd))
                    {
                        m_wlog.LogErr("Failed send initialize cmd \"" + sendCmd + "\" to " + Name + ".");
                        return false;
                    }
                    // ESR?チェック
                    string resEsr;
                    // *ESR? is sent straight on m_commCtrl, bypassing the wrapper. Its failure
                    // therefore neither sets LastErrCode nor writes a send dump. A nonzero status
                    // is only logged, and initialization continues with the next item.
                    if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                    {
                        m_wlog.LogErr("Failed cmd \"" + sendCmd + "\". (ESR:" + resEsr + ")");
                    }
                }

                // True means every set command was sent. It does not mean every *ESR? check
                // returned "0".
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// 指定したパラメーターの設定
        /// </summary>
        /// <param name="measSettings">測定条件</param>
        /// <param name="option">オプション設定</param>
        /// <returns>成否</returns>
        public override bool SetParam(DataMeasCondition measSettings, object option = null)
        {
            try
            {
                m_wlog.LogAct("SetParam " + Name + ".");
                ClearLastErrCode();
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                // The condition is stored before any command is sent. Measure's "condition set"
                // check therefore passes even if a send below fails.
                m_measCondition = measSettings;

                // Commands are built in this order: one :FREQ, two :LEV commands, one or two :RANG
                // commands, :SPEE, then :CORR:CABL. They are sent in that order, each followed by
                // an *ESR? check that only logs.
                var cmdList = BuildSetParamCommand(measSettings);
                foreach (var cmd in cmdList)
                {
                    if (!Send(cmd))
                    {
                        m_wlog.LogErr("Failed send set param cmd \"" + cmd + "\" to " + Name + ".");
                        return false;
                    }
                    // ESRチェック
                    string resEsr;
                    if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                    {
                        m_wlog.LogErr("Failed cmd \"" + cmd + "\". (ESR:" + resEsr + ")");
                    }
                }
                // A new DataMeasRefSetupMeasLevel built from the condition's level is stored only
                // after every command has been sent. If a send fails, CheckCVLimiter keeps using
                // the previous level, or skips its check if no level was ever stored.
                m_curMeasLevel = new DataMeasRefSetupMeasLevel(measSettings.MeasRefSettings.MeasLevel);

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// コマンドリストの構築
        /// </summary>
        /// <param name="measSettings">測定条件</param>
        /// <returns>コマンドリスト</returns>
        private List<string> BuildSetParamCommand(DataMeasCondition measSettings)
        {
            var cmdList = new List<string>();
            string[] cmds = null;
            var cmd = string.Empty;

            // モード
            var measMode = measSettings.MeasModeInfo;
            // 測定設定
            var measRefSett = measSettings.MeasRefSettings;

            // Only the sweep's start frequency is sent, as one fixed :FREQ value.
            // GetCommandSetFreq also records that frequency in m_measInput.
            cmd = GetCommandSetFreq(measMode.MeasMode, measRefSett);    // スイープ項目：周波数[Hz]※周波数を指定する    
            cmdList.Add( cmd);

            // レベル
            cmds = GetCommandSetLev(measRefSett.MeasLevel);
            // GetCommandSetLev always returns two strings: the signal-mode command, then the value
            // command.
            cmdList.AddRange( cmds);

            // レンジ・スピード
            var lcrSettings = measRefSett.LcrSettings;
            // Auto range produces one command; a fixed range produces two.
            cmds = GetCommandSetRange(lcrSettings);
            cmdList.AddRange( cmds);
            // The speed setting is turned into command text through the CGDefine.LcrSpeedEnum
            // lookup, keyed by the Speed value.
            cmdList.Add(":SPEE " + CGDefine.LcrSpeedEnum[lcrSettings.Speed]);    // LCRメータ スピード

            // ケーブル長
            cmdList.Add(":CORR:CABL " + lcrSettings.CableLength);

            return cmdList;
        }

        /// <summary>
        /// Builds ":FREQ " followed by the start frequency, formatted by
        /// CTools.DoubleToStringPeriod. The same start frequency is kept in m_measInput.Frequency.
        /// </summary>
        private string GetCommandSetFreq(E_MEAS_MODE mode, DataMeasRefSetup settings)
        {
            // スイープ条件
            var sweepSettings = settings.SweepSettings;

            // 固定周波数
            string cmd = ":FREQ " + CTools.DoubleToStringPeriod(sweepSettings.StartFrequency, "");
            // 周波数の取得もできる
            m_measInput.Frequency = sweepSettings.StartFrequency;

            return cmd;
        }

        /// <summary>
        /// In AUTO, the auto signal mode and auto voltage are used. In manual, CC takes the manual
        /// current, and every other mode (V, CV or an unlisted one) takes the manual voltage.
        /// </summary>
        private string[] GetCommandSetLev(DataMeasRefSetupMeasLevel measLevel)
        {
            string[] ret = null;
            if (measLevel.MeasLevel == E_MEAS_LEVEL.AUTO)
            {
                ret = GetCommandSetLev(measLevel.AutoSignalMode, measLevel.AutoVoltage);
            }
            else
            {
                switch(measLevel.ManualSignalMode)
                {
                    case E_LCR_SIGNAL_MODE.CC:
                        ret = GetCommandSetLev(measLevel.ManualSignalMode, measLevel.ManualCurrentA);
                        break;

                    case E_LCR_SIGNAL_MODE.V:
                    case E_LCR_SIGNAL_MODE.CV:
                    default:
                        ret = GetCommandSetLev(measLevel.ManualSignalMode, measLevel.ManualVoltage);
                        break;

                }
            }
            return ret;
        }

        /// <summary>
        /// Returns a two-element array of mode command and value command. For example, CV with 0.5
        /// gives ":LEV CV" and then ":LEV:CVOLT " followed by 0.5 as formatted by
        /// DoubleToStringPeriod. For a mode other than V, CV or CC, both elements stay null.
        /// </summary>
        private string[] GetCommandSetLev(E_LCR_SIGNAL_MODE signalMode, double value)
        {
            // 出力レベルの指定
            string[] cmds = new string[2];
            switch (signalMode)
            {
                // 定電圧測定モード
                case E_LCR_SIGNAL_MODE.V:
                    cmds[0] = ":LEV V";
                    cmds[1] = ":LEV:VOLT " + CTools.DoubleToStringPeriod(value, "");
                    break;

                // CVリミット測定モード
                case E_LCR_SIGNAL_MODE.CV:
                    cmds[0] = ":LEV CV";
                    cmds[1] = ":LEV:CVOLT " + CTools.DoubleToStringPeriod(value, "");
                    break;

                // 定電流測定モード
                case E_LCR_SIGNAL_MODE.CC:
                    cmds[0] = ":LEV CC";
                    cmds[1] = ":LEV:CCURR " + CTools.DoubleToStringPeriod(value, "");
                    break;
            }
            return cmds;
        }

        /// <summary>
        /// Auto range yields only ":RANG:AUTO ON". Otherwise auto is switched off first and then
        /// ":RANG " plus RangeValue is sent, so the fixed range is applied after auto ranging has
        /// been disabled.
        /// </summary>
        private string[] GetCommandSetRange(DataMeasRefSetupLcrSettings lcr)
        {
            string[] cmds = null;
            // レンジ設定
            if (lcr.RangeAuto == E_ON_OFF.ON)
            {
                cmds = new string[] { ":RANG:AUTO ON" };
            }
            else
            {
                cmds = new string[] { ":RANG:AUTO OFF", ":RANG " + lcr.RangeValue };
            }
            return cmds;
        }

        /// <summary>
        /// 前測定
        /// </summary>
        /// <returns>成否</returns>
        public override bool PreMeasure()
        {
            try
            {
                m_wlog.LogAct("PreMeasure " + Name + ".");
                ClearLastErrCode();

                // Like Init and SetParam, PreMeasure refuses to run before Connect and records
                // NOT_OPEN_PORT.
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                // 測定前のコマンド発行
                var cmdList = new List<string>();
                // Puts the meter on an external trigger so that the *TRG sent by Measure starts
                // each reading. Init sends ":TRIG EXT" as well; this sends the command again
                // before measuring.
                cmdList.Add(":TRIG EXTERNAL");        // 外部トリガ

                foreach(var cmd in cmdList)
                {
                    if (!Send(cmd))
                    {
                        m_wlog.LogErr("Failed send pre-measure cmd \"" + cmd + "\" to " + Name + ".");
                        return false;
                    }
                    string resEsr;
                    if(m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr!="0")
                    {
                        m_wlog.LogErr("Failed cmd \"" + cmd + "\". (ESR:" + resEsr + ")");
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// 測定
        /// </summary>
        /// <param name="data">測定結果データ</param>
        /// <returns>成否</returns>
        public override bool Measure(object data)
        {
            try
            {
                ClearLastErrCode();
                // data must be a DataMeasLCR. Anything else is rejected with PROG_ERR before the
                // connection is checked.
                var set = data as DataMeasLCR;
                if (set == null)
                {
                    m_wlog.LogErr("Not set measure result argument. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                    return false;
                }
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                // Measure requires SetParam to have stored a condition at least once; otherwise it
                // refuses with PROG_ERR.
                if(m_measCondition == null)
                {
                    m_wlog.LogErr("Not set measure condition parameters. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                    return false;
                }
                // The output part of the result object is reset through ClearOut before this
                // exchange writes new values.
                set.ClearOut();
                var dataLcrIn = set.InValue;
                var dataLcrOutVal18 = set.Values;

                // When the input carries a frequency, it is sent with SetFreq's default isCheckESR
                // of false. Only a send failure aborts; a nonzero *ESR? is just logged.
                if (dataLcrIn.IsSet)
                {
                    if (!SetFreq(dataLcrIn.Frequency))
                    {
                        m_wlog.LogErr("Failed set frequency.");
                        return false;
                    }
                    // 確認のために取得データ格納
                    m_measInput.Frequency = dataLcrIn.Frequency;
                }

                // The inner finally runs on every return path below and decides from LastErrCode
                // whether to drop the connection.
                try
                {
                    double freq;
                    string freqStr;
                    // 周波数は入力値としても取得
                    if (!GetFreq(out freq, out freqStr))
                    {
                        m_wlog.LogErr("Failed get frequency.");
                        return false;
                    }
                    // The frequency stored in the output is the value read back from the meter,
                    // not the requested input.
                    dataLcrOutVal18.Frequency   = freq;
                    dataLcrOutVal18.FrequencyStr= freqStr;

                    // "*TRG;:MEAS?" triggers and reads the measurement in one exchange. It uses
                    // MEAS_COMM_TIMEOUT_MS from settings instead of the normal comm timeout. On
                    // failure the wrapper sets LastErrCode, and the finally block then closes the
                    // interface unless the code is RECV_STOP.
                    string resMeas;
                    // １回目は測定と取得を行う
                    if (!SendAndReceive("*TRG;:MEAS?", out resMeas, true, MEAS_COMM_TIMEOUT_MS))
                    {
                        return false;
                    }

                    E_MEAS_VAL_ERR_LCR eValErr;
                    // A parse failure sets MEAS_VALUE_ERR, which is not NONE, so the finally block
                    // closes the interface and marks the meter disconnected.
                    if (!ParseMeasureResult(resMeas, dataLcrOutVal18, out eValErr))
                    {
                        m_wlog.LogErr("Failed parse measure result." + "(" + resMeas + ")");
                        SetLastErrCode(E_ERR_CODE.MEAS_VALUE_ERR, E_ERR_CODE.PROG_ERR);
                        return false;
                    }
                    // The result status is the enum mapped from the device's status field. Device
                    // codes not in the table arrive as OTHER_ERR.
                    set.Status = eValErr;

                    //前回とステータスが変わった場合のエラーログと共に、エラーダイアログの制御を行う。
                    if (m_eValErrBk != eValErr && eValErr != E_MEAS_VAL_ERR_LCR.NORMAL)
                    {
                        // A log entry is written only when the status differs from the previous
                        // call and is not NORMAL, so a repeated error is logged once. For example,
                        // the sequence ERROR, ERROR, NORMAL, ERROR logs on the first and fourth
                        // calls. CDevStatMgr.GetStatus decides between a warning log, an error log
                        // and no log.
                        E_STATUS status = CDevStatMgr.GetStatus(eValErr);
                        switch (status)
                        {
                            case E_STATUS.WARNING:
                                m_wlog.LogWrn(string.Format("Get warning value.({0}, {1})", eValErr, dataLcrOutVal18.OrgAsciiResponse));
                                break;
                            case E_STATUS.ERROR:
                                m_wlog.LogErr(string.Format("Get error value.({0}, {1})", eValErr, dataLcrOutVal18.OrgAsciiResponse));
                                break;
                            default:
                                break;
                        }

                    }
                    // The backup is updated on every successful parse, including NORMAL readings.
                    // That reset is what lets an error after a normal reading be logged again.
                    m_eValErrBk = eValErr;

                    m_wlog.LogDbg("meas:" + resMeas);

                    var dataLcrMoni = set.Moni;
                    // モニター値
                    string resMoni;
                    // If the :MONI? exchange fails, monitor parsing is skipped and the method
                    // still returns true. Because the wrapper has set LastErrCode, the finally
                    // block then closes the interface and clears IsConnect.
                    if (SendAndReceive(":MONI?", out resMoni))
                    {
                        if (!ParseMoniResult(resMoni, dataLcrMoni))
                        {
                            m_wlog.LogErr("Failed parse moni result." + "(" + resMoni + ")");
                            SetLastErrCode(E_ERR_CODE.MON_VALUE_ERR, E_ERR_CODE.PROG_ERR);
                            return false;
                        }
                        // The CV limiter verdict is derived from the monitored voltage, compared
                        // against the level stored by SetParam.
                        dataLcrMoni.CVLimiterError = CheckCVLimiter(dataLcrMoni.Vmoni);
                        m_wlog.LogDbg("moni:" + resMoni);
                    }

                    // 計測時間
                    set.TimeStamp = DateTime.Now;
                    return true;
                }
                finally
                {
                    // RECV_STOP is treated as a deliberate stop and keeps the connection. Any
                    // other nonzero code closes the interface and clears IsConnect, so the next
                    // Measure fails with NOT_OPEN_PORT until Connect is called again.
                    if (LastErrCode == (int)E_ERR_CODE.RECV_STOP)
                    {
                        m_wlog.LogInf("Stop receive measure.");
                    }
                    else if (LastErrCode != (int)E_ERR_CODE.NONE)
                    {
                        m_wlog.LogErr("Failed receive measure result.");
                        CloseInterface();
                        IsConnect = false;
                    }
                }
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                // Parse exceptions are caught inside the parse methods, so what reaches here comes
                // from elsewhere. The interface is closed and the meter marked disconnected before
                // rethrowing.
                CloseInterface();
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                IsConnect = false;
                throw;
            }
        }

        /// <summary>
        /// 周波数設定
        /// </summary>
        /// <param name="freq">周波数</param>
        /// <param name="isCheckESR">ESRチェック要か</param>
        /// <returns>成否</returns>
        private bool SetFreq(double freq, bool isCheckESR = false)
        {
            try
            {
                // The command text matches what GetCommandSetFreq builds: ":FREQ " plus the value
                // formatted by DoubleToStringPeriod.
                var cmd = ":FREQ " + CTools.DoubleToStringPeriod(freq, "");

                if (!Send(cmd))
                {
                    m_wlog.LogErr("Failed send frequency update cmd \"" + cmd + "\" to " + Name + ".");
                    return false;
                }
                string resEsr;
                // With isCheckESR true, a nonzero *ESR? fails the call; GetLcrTypeInfo relies on
                // this to test whether a candidate model's maximum frequency is accepted. If the
                // *ESR? exchange itself fails, the call still counts as a success.
                if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                {
                    m_wlog.LogErr("Failed cmd \"" + cmd + "\". (ESR:" + resEsr + ")");
                    if(isCheckESR)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 周波数取得
        /// </summary>
        /// <param name="freq">取得値[解析値]</param>
        /// <param name="freqStr">取得値[表示値]</param>
        /// <returns>成否</returns>
        private bool GetFreq(out double freq, out string freqStr)
        {
            try
            {
                // The outputs are preset, so on any false return the caller sees 0.0 and an empty
                // string.
                freq = 0.0;
                freqStr = "";

                var sendCmd = ":FREQ?";
                string resCmd;
                if (!SendAndReceive(sendCmd, out resCmd))
                {
                    m_wlog.LogErr("Failed get frequency cmd \"" + sendCmd + "\" to " + Name + ".");
                    return false;
                }
                // The reply is normalised to a period decimal separator before parsing. freqStr
                // keeps this normalised text rather than the raw reply.
                var result = CTools.ConvertDecimalSeparator(resCmd, ".");
                if (!double.TryParse(result, out freq))
                {
                    m_wlog.LogErr("Error response of get requency cmd \"" + sendCmd + "\" to " + Name + ". (" + resCmd + ")");
                    return false;
                }
                freqStr = result;
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ESRチェック
        /// </summary>
        /// <param name="value">ESR値※ビットの説明有</param>
        /// <returns>成否</returns>
        private bool CheckEsr(out int value)
        {
            try
            {
                // value starts at 0 and stays 0 when the exchange fails or the reply is not an
                // integer.
                value = 0;

                string resEsr;
                // Returns true only for a reply of exactly "0". Any other reply returns false with
                // value holding the parsed integer, or 0 if it cannot be parsed. Because the
                // wrapper is used, a comm failure also sets LastErrCode.
                if (SendAndReceive("*ESR?", out resEsr))
                {
                    if(resEsr == "0")
                    {
                        value = 0;
                        return true;
                    }
                    int.TryParse(resEsr, out value);
                    return false;
                }

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Bit masks for the :ESR0? register read by IsCalibrationFinished. CheckFinishCalibration
        /// tests only CEM.
        /// </summary>
        enum E_ESR0
        {
            REF = 128,//Reference position, measurement over range. Bit 7.,
            COF = 64,//Contact error between cable open side and DUT . Bit 6.,
            LOF = 32,//Insufficient open correction impedance accuracy (lower limit). Bit 5.,
            MOF = 16,//Excessive open correction impedance accuracy (upper limit). Bit 4.,
            MUF = 8,// Isufficient correction window for correction due to missing open unknown impedance, etc. Bit 3.,
            IDX = 4,//Invald correction index. Bit 2.,
            EOM = 2,//Invalid measurement value(ex.DISP)appears in the measurement data.,
            CEM = 1,//Comparator function detected a OUT OF BINS error.
        }

        /// <summary>
        /// キャリブレーション実施
        /// </summary>
        /// <param name="data">キャリブレーションデータ</param>
        /// <returns>成否</returns>
        public override bool Calibration(object data)
        {
            try
            {
                ClearLastErrCode();
                m_wlog.LogAct("Calibration " + Name + ".");

                // The cancel flag is cleared before the argument checks, so a cancel from an
                // earlier run never affects this one.
                IsCancelCalibration = false;

                var set = data as DataCalibraton;
                if (set == null)
                {
                    m_wlog.LogErr("Not set calibration data of " + Name + ".");
                    SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                    return false;
                }
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                var cmdList = new List<string>();

                // The type is stored before the switch so IsCalibrationFinished knows later
                // whether there is anything to poll.
                m_lastCalibType = set.CalibType;
                switch (set.CalibType)
                {
                    case E_CALIB_TYPE.LCR_INIT:
                        m_wlog.LogInf("Execute calibration LCR initialize.");
                        // LCR_INIT re-runs the full Init sequence and returns its result directly.
                        // No correction command or *ESR? polling follows.
                        return Init();
                        
                    case E_CALIB_TYPE.LCR_OPEN:
                        // Each correction first switches the existing correction off, then starts
                        // an "ALL" correction. Completion is checked afterwards by polling
                        // IsCalibrationFinished, not here.
                        cmdList.Add(":CORR:OPEN OFF");
                        cmdList.Add(":CORR:OPEN ALL");
                        m_wlog.LogInf("Execute calibration LCR open.");
                        break;

                    case E_CALIB_TYPE.LCR_SHORT:
                        cmdList.Add(":CORR:SHORT OFF");
                        cmdList.Add(":CORR:SHORT ALL");
                        m_wlog.LogInf("Execute calibration LCR short.");
                        break;
                }

                // For a calibration type that matches none of the cases, cmdList stays empty and
                // true is returned without sending anything.
                foreach (var cmd in cmdList)
                {
                    if (!Send(cmd))
                    {
                        m_wlog.LogErr("Failed send calibration cmd \"" + cmd + "\" to " + Name + ".");
                        return false;
                    }
                    // ESRチェック
                    string resEsr;
                    if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                    {
                        m_wlog.LogErr("Failed cmd \"" + cmd + "\". (ESR:" + resEsr + ")");
                    }
                }

                // True means the commands were sent. It does not mean the correction has finished
                // or succeeded.
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// Returns true when finished. False with isErr false means not finished yet; false with
        /// isErr true means the check itself failed.
        /// </summary>
        public virtual bool IsCalibrationFinished(out bool isErr)
        {
            try
            {
                ClearLastErrCode();
                isErr = false;
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    isErr = true;
                    return false;
                }

                // Relies on m_lastCalibType from the latest Calibration call. Before any call it
                // defaults to LCR_OPEN, so polling would query :ESR0?.
                if (m_lastCalibType == E_CALIB_TYPE.LCR_INIT)
                {
                    // 初期化は即終了なのでコール不要
                    return true;
                }

                // 応答
                var sendCmd = ":ESR0?";
                string res;
                if (!SendAndReceive(sendCmd, out res))
                {
                    m_wlog.LogErr("Failed check calibration status cmd \"" + sendCmd + "\" to " + Name + ".");
                    isErr = true;
                    return false;
                }
                // Finished when the CEM bit (1) of :ESR0? is set. For example, reply "3" gives 3 &
                // 1 = 1, which is finished; reply "2" gives 0, which is not finished. An
                // unparsable reply counts as not finished, with isErr left false.
                return CheckFinishCalibration(res);
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// 校正動作が完了したか
        /// </summary>
        /// <param name="esr0Value">ESR_0</param>
        /// <returns>成否</returns>
        private bool CheckFinishCalibration(string esr0Value)
        {
            int iValue;
            if (!int.TryParse(esr0Value, out iValue))
            {
                return false;
            }
            if (0 < (iValue & (int)E_ESR0.CEM))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the cancel command for an open or short correction and sets IsCancelCalibration.
        /// Cancelling LCR_INIT is refused with false and no command is sent.
        /// </summary>
        public virtual bool CancelCalibration(object data)
        {
            try
            {
                ClearLastErrCode();
                m_wlog.LogAct("CancelCalibration " + Name + ".");

                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                var set = data as DataCalibraton;
                if (set == null)
                {
                    m_wlog.LogErr("Not set calibration data of " + Name + ".");
                    SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                // For a type that matches none of the cases, sendCmd stays empty and that empty
                // string is passed to Send.
                var sendCmd = string.Empty;
                switch (set.CalibType)
                {
                    case E_CALIB_TYPE.LCR_INIT:
                        m_wlog.LogWrn("Not support cancel of LCR initialize.");
                        return false;

                    case E_CALIB_TYPE.LCR_OPEN:
                        sendCmd = ":CORR:OPEN CANC";
                        break;

                    case E_CALIB_TYPE.LCR_SHORT:
                        sendCmd = ":CORR:SHORT CANC";
                        break;
                }
                // 送信のみ
                if (!Send(sendCmd))
                {
                    m_wlog.LogErr("Failed send cancel calibration cmd \"" + sendCmd + "\" to " + Name + ".");
                    return false;
                }
                // ESRチェック
                string resEsr;
                if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                {
                    m_wlog.LogErr("Failed cmd \"" + sendCmd + "\". (ESR:" + resEsr + ")");
                }

                // The flag is set even when *ESR? reports an error. CheckCalibration will then log
                // the correction failure flag as information rather than as an error.
                IsCancelCalibration = true;
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// キャリブレーション エラー有無
        /// </summary>
        /// <param name="data">キャリブレーションデータ</param>
        /// <param name="errCode">エラーコード</param>
        /// <returns>成否</returns>
        public virtual bool CheckCalibration(object data, out int errCode)
        {
            try
            {
                // errCode stays -1 whenever no device code was read: not connected, wrong data
                // type, LCR_INIT, comm failure or an unparsable reply.
                errCode = -1;
                ClearLastErrCode();
                m_wlog.LogAct("CheckCalibration " + Name + ".");

                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    return false;
                }

                var set = data as DataCalibraton;
                if (set == null)
                {
                    m_wlog.LogErr("Not set calibration data of " + Name + ".");
                    SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                    return false;
                }
                var cmd = string.Empty;
                switch (set.CalibType)
                {
                    case E_CALIB_TYPE.LCR_INIT:
                        // 初期化は確認なし
                        return true;

                    case E_CALIB_TYPE.LCR_OPEN:
                        cmd = ":CORR:OPEN:ERR?";
                        break;

                    case E_CALIB_TYPE.LCR_SHORT:
                        cmd = ":CORR:SHORT:ERR?";
                        break;
                }

                // 補正エラーの取得
                string resCmd;
                // The query depends on the type: ":CORR:OPEN:ERR?" or ":CORR:SHORT:ERR?". A comm
                // failure here also sets LastErrCode through the wrapper.
                if (!SendAndReceive(cmd, out resCmd))
                {
                    m_wlog.LogErr("Failed get requency cmd \"" + cmd + "\" to " + Name + ".");
                    return false;
                }
                int iResult;
                if (!int.TryParse(resCmd, out iResult))
                {
                    return false;
                }
                // The parsed code is returned to the caller even when it signals a failure, so the
                // caller can tell code 1 from code 2.
                errCode = iResult;

                //0: 正常終了
                //1: 補正データ不正
                //2: 補正データ取得失敗
                if (iResult == 1 || iResult == 2)
                {
                    // Codes 1 and 2 return false. Any other integer, including values outside 0 to
                    // 2 such as 3, returns true.
                    if (IsCancelCalibration)
                    {
                        // キャンセル時は補正データ取得失敗がmessageに上がる
                        m_wlog.LogInf(string.Format("Get correction failure flag of cancel calibration. ({0}, cd:{1})", set.CalibType, iResult));
                    }
                    else
                    {
                        m_wlog.LogErr(string.Format("Error correction failure flag of calibration. ({0}, cd:{1})", set.CalibType, iResult));
                    }
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// キャリブレーション設定等の取得
        /// </summary>
        /// <returns>取得値</returns>
        public virtual IDataDevReq RequestSettings()
        {
            try
            {
                ClearLastErrCode();
                m_wlog.LogAct("Request " + Name + ".");

                // A result object is returned on every non-exception path. IsSuccess tells the
                // caller whether all the queries succeeded.
                var reqSets = new DataReqLcrSettings();
                if (!IsConnect)
                {
                    m_wlog.LogErr("Not open port. (" + Name + ")");
                    SetLastErrCode(E_ERR_CODE.NOT_OPEN_PORT, E_ERR_CODE.PROG_ERR);
                    reqSets.IsSuccess = false;
                    return reqSets;
                }

                // 要求日時は呼び出し先で打刻

                if(!RequestSettingCore(reqSets))
                {
                    reqSets.IsSuccess = false;
                    return reqSets;
                }
                reqSets.IsSuccess = true;
                return reqSets;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                SetLastErrCode(E_ERR_CODE.PROG_ERR, E_ERR_CODE.PROG_ERR);
                throw;
            }
        }

        /// <summary>
        /// Queries the level mode first, then only the value query for that mode, so fields for the
        /// other modes stay unset. For example, ":LEV?" answering "CV" leads to ":LEV:CVOLT?". Any
        /// failed query stops the sequence and leaves the later fields unset.
        /// </summary>
        private bool RequestSettingCore(DataReqLcrSettings reqSets)
        {
            // 応答
            var sendCmd = ":LEV?";
            string res = "";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.Lev = res;
            // A mode reply other than "V", "CV" or "CC" skips the value query and goes straight on
            // to the range queries.
            switch (reqSets.Lev)
            {
                case "V":
                    sendCmd = ":LEV:VOLT?";
                    if (!SendAndReceive(sendCmd, out res))
                    {
                        m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                        return false;
                    }
                    // Only the level values are normalised to a period decimal separator. The
                    // range, speed and correction replies are stored raw.
                    reqSets.LevVolt = CTools.ConvertDecimalSeparator(res, ".");
                    break;
                case "CV":
                    sendCmd = ":LEV:CVOLT?";
                    if (!SendAndReceive(sendCmd, out res))
                    {
                        m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                        return false;
                    }
                    reqSets.LevCVolt = CTools.ConvertDecimalSeparator(res, ".");
                    break;
                case "CC":
                    sendCmd = ":LEV:CCURR?";
                    if (!SendAndReceive(sendCmd, out res))
                    {
                        m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                        return false;
                    }
                    reqSets.LevCCurr = CTools.ConvertDecimalSeparator(res, ".");
                    break;
            }

            // After the level, the remaining five queries run in a fixed order, each stored as raw
            // text in its own field of reqSets.
            sendCmd = ":RANG:AUTO?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.RangAuto = res;

            sendCmd = ":RANG?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.Range = res;

            sendCmd = ":SPEE?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.Speed = res;

            sendCmd = ":CORR:CABL?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.CorrCabl = res;

            sendCmd = ":CORR:OPEN?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.CorrOpen = res;

            sendCmd = ":CORR:SHOR?";
            if (!SendAndReceive(sendCmd, out res))
            {
                m_wlog.LogErr("Failed query " + sendCmd + " by " + Name + ".");
                return false;
            }
            reqSets.CorrShort = res;
            return true;
        }

        /// <summary>
        /// Changes only the CV limit voltage. It neither switches the level mode nor updates
        /// m_curMeasLevel, so CheckCVLimiter keeps comparing against the voltage from SetParam.
        /// LastErrCode is not cleared first, and exceptions are logged and reported as false
        /// instead of being rethrown.
        /// </summary>
        public virtual bool SetVoltCV(double volt)
        {
            try
            {
                var sendCmd = ":LEV:CVOLT " + CTools.DoubleToStringPeriod(volt, "");
                if (!Send(sendCmd))
                {
                    m_wlog.LogErr("Failed send set volt (CV) cmd \"" + sendCmd + "\" to " + Name + ".");
                    return false;
                }
                // ESRチェック
                string resEsr;
                if (m_commCtrl.SendAndReceive("*ESR?", out resEsr) && resEsr != "0")
                {
                    m_wlog.LogErr("Failed cmd \"" + sendCmd + "\". (ESR:" + resEsr + ")");
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                return false;
            }
        }

        /// <summary>
        /// デバイス情報からLcrTypeを取得する。
        /// </summary>
        /// <param name="devInfo">デバイス情報</param>
        /// <returns>LcrType</returns>
        protected DataLcrType GetLcrTypeInfo(DataDevInfo devInfo)
        {
            // Falls back to App.LcrTypeDefault when no known model's SearchKey equals the device's
            // detail name.
            DataLcrType retInfo = App.LcrTypeDefault;
            var foundInfos = App.LcrTypeInfos.Where(item => item.SearchKey == devInfo.DtlName);

            if(!foundInfos.Any())
            {
                return retInfo;
            }

            // A single match is used directly, without sending any command.
            if(foundInfos.Count()==1)
            {
                retInfo = foundInfos.First();
            }
            else
            {
                // 周波数が高い方から成功するか
                var candidates = foundInfos.OrderByDescending(item => item.FreqMax.Value).ToArray();
                // Several matches are tried from the highest FreqMax down. A candidate is accepted
                // if setting its FreqMax passes the *ESR? check. For example, with maxima of 5
                // MHz, 1 MHz and 200 kHz, if 5 MHz is rejected and 1 MHz accepted, the 1 MHz model
                // is returned and the meter stays at 1 MHz.
                for (int i = 0; i < candidates.Length; i++)
                {
                    var item = candidates[i];
                    // The last (lowest) candidate is taken without sending any :FREQ. It is
                    // therefore also the result when every other candidate was rejected.
                    if(candidates.Length-1 <= i)
                    {
                        retInfo = item;
                        break;
                    }

                    if(SetFreq( item.FreqMax.Value, true))
                    {
                        retInfo = item;
                        break;
                    }
                }
            }
            return retInfo;
        }

        /// <summary>
        /// Same acceptance rule as JudgePort, but over the already open m_commCtrl through the
        /// wrapper, so a comm failure also sets LastErrCode. On success, devInfo is filled from the
        /// raw reply.
        /// </summary>
        private bool SetIdn(DataDevInfo devInfo)
        {
            // IDN?を送って応答が返るか
            var sendCmd = "*IDN?";
            string resCmd;
            if (!SendAndReceive(sendCmd, out resCmd))
            {
                m_wlog.LogErr("Failed get cmd \"" + sendCmd + "\" to " + Name + ".");
                return false;
            }
            // When the connect comm log is enabled, WriteSendDump and WriteRecvDump are called
            // again here, on top of the calls made inside SendAndReceive.
            if (m_appIni.EnableCommLog_Connect)
            {
                WriteSendDump("*IDN?");
                WriteRecvDump(resCmd);
            }
            if (resCmd.Contains(SEARCH_RES_KEY))
            {
                // 判定はできている
            }
            else
            {
                LogErrOnlyNew(string.Format("Found device response failed. ({0}, res:{1})", Name, resCmd));
                return false;
            }

            // 情報保存
            SetIdnRes(resCmd, devInfo);

            return true;
        }

        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="isUpdateLastErr">最終エラー更新要か</param>
        /// <returns>成否</returns>
        private bool Send(string cmd, bool isUpdateLastErr = true)
        {
            try
            {
                // The send dump is written before sending, so it appears in the dump even when the
                // send fails.
                WriteSendDump(cmd);
                if (!m_commCtrl.Send(cmd))
                {
                    // With isUpdateLastErr false, a failure leaves LastErrCode untouched. Every
                    // Send call in this class uses the default true.
                    if (isUpdateLastErr)
                    {
                        // A comm code missing from the table becomes UNKNOWN_ERR and is then
                        // stored as PROG_ERR.
                        SetLastErrCode(ConvertCommError(m_commCtrl.LastErrCode), E_ERR_CODE.PROG_ERR);
                    }
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>
        /// 送受信
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="response">応答値</param>
        /// <param name="isUpdateLastErr">最終エラー更新要か</param>
        /// <param name="timeoutMs">タイムアウト</param>
        /// <returns>成否</returns>
        private bool SendAndReceive(string cmd, out string response, bool isUpdateLastErr = true, int timeoutMs = -1)
        {
            try
            {
                WriteSendDump(cmd);
                // timeoutMs defaults to -1 and is passed unchanged to m_commCtrl. Only Measure's
                // trigger call passes MEAS_COMM_TIMEOUT_MS.
                if (!m_commCtrl.SendAndReceive(cmd, out response, timeoutMs))
                {
                    if (isUpdateLastErr)
                    {
                        SetLastErrCode(ConvertCommError(m_commCtrl.LastErrCode), E_ERR_CODE.PROG_ERR);
                    }
                    return false;
                }
                // The receive dump is written only after a successful exchange.
                WriteRecvDump(response);
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }

        }

        /// <summary>
        /// libのエラー番号から共通エラーに変換する
        /// </summary>
        /// <param name="eCommErr">エラー情報</param>
        /// <returns>共通エラー情報</returns>
        private E_ERR_CODE ConvertCommError(E_ERR_COMM eCommErr)
        {
            // Known comm codes map one-to-one to E_ERR_CODE. Anything else becomes UNKNOWN_ERR,
            // which SetLastErrCode swaps for its default.
            if (m_convErrCdTbl.ContainsKey(eCommErr))
            {
                return m_convErrCdTbl[eCommErr];
            }
            return E_ERR_CODE.UNKNOWN_ERR;
        }

        /// <summary>
        /// 測定値の結果を解析する。
        /// </summary>
        /// <param name="result">受信データ</param>
        /// <param name="data">測定データ</param>
        /// <returns>成否</returns>
        private bool ParseMeasureResult(string result, DataLcrOutVal18 data, out E_MEAS_VAL_ERR_LCR eValErr)
        {
            // Preset to OTHER_ERR, so a parse failure returns false with this value.
            eValErr = E_MEAS_VAL_ERR_LCR.OTHER_ERR;
            string[] items = result.Split(',');
            try
            {
                // Field positions come from DataLcrOutVal18.E_ORDER. A reply with too few fields
                // or a non-integer status field throws, is caught below and returns false. Fields
                // assigned before the failing one keep their new values.
                string outp = "";
                //org
                data.OrgAsciiResponse = result;

                //STATUS
                data.Status = int.Parse(items[(int)DataLcrOutVal18.E_ORDER.IDX_STAT]);
                data.StatusStr = items[(int)DataLcrOutVal18.E_ORDER.IDX_STAT];
                // Each numeric field also keeps the text form that StringPeriodToDouble outputs
                // alongside the double.
                data.Z      = CTools.StringPeriodToDouble(items[(int)DataLcrOutVal18.E_ORDER.IDX_Z], out outp);
                data.ZStr   = outp;
                data.Phase  = CTools.StringPeriodToDouble(items[(int)DataLcrOutVal18.E_ORDER.IDX_PHASE], out outp);
                data.PhaseStr = outp;
                data.Rs     = CTools.StringPeriodToDouble(items[(int)DataLcrOutVal18.E_ORDER.IDX_RS], out outp);
                data.RsStr  = outp;
                data.X      = CTools.StringPeriodToDouble(items[(int)DataLcrOutVal18.E_ORDER.IDX_X], out outp);
                data.XStr   = outp;

                // The status integer selects the error kind from m_measValErrTbl; for example,
                // status 0 gives NORMAL and status 1 gives NO_MEAS. Codes not in the table give
                // OTHER_ERR, but parsing still reports success.
                if (m_measValErrTbl.ContainsKey(data.Status))
                {
                    eValErr = m_measValErrTbl[data.Status].eValErr;
                }
                else
                {
                    eValErr = E_MEAS_VAL_ERR_LCR.OTHER_ERR;
                }
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                return false;
            }
        }

        /// <summary>
        /// モニターの結果を解析する。
        /// </summary>
        /// <param name="result">受信データ</param>
        /// <param name="data">測定データ</param>
        /// <returns>成否</returns>
        private bool ParseMoniResult(string result, DataLcrMoni data)
        {
            try
            {
                var items = result.Split(',');
                // A reply needs at least two comma-separated fields. Fewer is logged and rejected
                // before anything is written to data.
                if (items.Length < 2)
                {
                    m_wlog.LogErr("Failed parse monitor. (" + result + ")");
                    return false;
                }

                // 応答内項目のインデックス
                int iVmoni = 0;
                int iImoni = 1;
                // With more than four fields, voltage and current are read from positions 1 and 2
                // instead of 0 and 1. For example, five fields give indices 1 and 2, while four
                // fields give indices 0 and 1.
                if (4 < items.Length)
                {
                    iVmoni++;
                    iImoni++;
                }

                string outp = "";
                data.OrgAsciiResponse = result;
                data.Vmoni      = CTools.StringPeriodToDouble(items[iVmoni], out outp);
                data.VmoniStr   = outp;
                data.Imoni      = CTools.StringPeriodToDouble(items[iImoni], out outp);
                data.ImoniStr   = outp;
                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                return false;
            }
        }

        #region CVリミッタチェック
        /// <summary>
        /// CVリミッタのチェック
        /// </summary>
        /// <param name="v">モニター値 電圧</param>
        /// <returns>成否</returns>
        private DataLcrMoni.E_CVLIMITER_ERR CheckCVLimiter(double v)
        {
            // The check uses the voltage and mode of the level set (AUTO or MANUAL), and is
            // skipped only for constant-current mode or before SetParam has stored a level.
            var isAuto = m_curMeasLevel != null && m_curMeasLevel.MeasLevel == E_MEAS_LEVEL.AUTO;
            if(m_curMeasLevel != null && (isAuto ? m_curMeasLevel.AutoSignalMode : m_curMeasLevel.ManualSignalMode) != E_LCR_SIGNAL_MODE.CC)
            {
                // 設定値閾値
                var threshV = (isAuto ? m_curMeasLevel.AutoVoltage : m_curMeasLevel.ManualVoltage) * CV_LIMITER_THRESH_RATE / 100.0;
                // Example: a 1.0 V level gives a threshold of 0.95 V. A monitored 0.94 V returns
                // ERROR, while 0.95 V returns SUCCESS because the comparison is strict.
                if (v < threshV)
                {
                    return DataLcrMoni.E_CVLIMITER_ERR.ERROR;
                }
            }
            return DataLcrMoni.E_CVLIMITER_ERR.SUCCESS;
        }
        #endregion

        /// <summary>
        /// 設定ファイルをLCRの型に合わせて変換する
        /// </summary>
        /// <param name="srcLcrType">元LCR型</param>
        /// <param name="dstLcrType">先LCR型</param>
        protected void ConvertSetupByLcrType(DataLcrType srcLcrType, DataLcrType dstLcrType)
        {
            // Null models are replaced by App.LcrTypeDefault before CLcrTypeConverter performs the
            // conversion and logs through m_wlog.
            srcLcrType = (srcLcrType == null) ? App.LcrTypeDefault : srcLcrType;
            dstLcrType = (dstLcrType == null) ? App.LcrTypeDefault : dstLcrType;

            CLcrTypeConverter.ConvertSetup(srcLcrType, dstLcrType, m_wlog);
        }

        /// <summary>
        /// 最後のエラー情報をクリアする
        /// </summary>
        private void ClearLastErrCode()
        {
            // Connect, Disconnect, Init, SetParam, PreMeasure, Measure and the calibration and
            // request methods call this first, so LastErrCode describes only the current
            // operation.
            LastErrCode = (int)E_ERR_CODE.NONE;
        }

        /// <summary>
        /// 最終エラーコードを設定する。
        /// </summary>
        /// <param name="eErrCode">エラーコード</param>
        /// <param name="eDefault">デフォルトのエラーコード</param>
        private void SetLastErrCode(E_ERR_CODE eErrCode, E_ERR_CODE eDefault = E_ERR_CODE.PROG_ERR)
        {
            // Only UNKNOWN_ERR is replaced by the default. For example, (UNKNOWN_ERR,
            // CONNECT_FAILED) stores 6, while (SEND_TIMEOUT, PROG_ERR) stores 9. The code is kept
            // as an int in LastErrCode.
            if(eErrCode == E_ERR_CODE.UNKNOWN_ERR && eDefault != E_ERR_CODE.UNKNOWN_ERR)
            {
                LastErrCode = (int)eDefault;
            }
            else
            {
                LastErrCode = (int)eErrCode;
            }
        }

        #endregion

        #region private定数

        /// <summary>
        /// デバイスエラー情報
        /// </summary>
        public enum E_ERR_CODE
        {
            /// <summary>
            /// UNKNOWN_ERR marks a comm error with no mapping and is replaced by a default in
            /// SetLastErrCode. Measure's finally compares LastErrCode against NONE and RECV_STOP.
            /// </summary>
            UNKNOWN_ERR             = -1,
            NONE                    = 0,
            PROG_ERR                = 1,
            RECV_STOP               = 2,
            NOT_FOUND_PORT          = 3,
            CHKEC_DEVICE_FAILED     = 4,
            NOT_SET_PORT            = 5,
            CONNECT_FAILED          = 6,
            CHECK_CONNECT_NG        = 7,
            SEND_FAILED             = 8,
            SEND_TIMEOUT            = 9,
            RECV_FAILED             = 10,
            RECV_TIMEOUT            = 11,
            NOT_OPEN_PORT           = 12,
            /// <summary>
            /// MEAS_VALUE_ERR and MON_VALUE_ERR are set by Measure when the measure reply or the
            /// monitor reply cannot be parsed.
            /// </summary>
            MEAS_VALUE_ERR          = 13,
            MON_VALUE_ERR           = 14,
        }

        /// <summary>
        /// 校正設定
        /// </summary>
        public class DataCalibraton
        {
            /// <summary>
            /// 校正タイプ
            /// </summary>
            public E_CALIB_TYPE CalibType { get; set; } = E_CALIB_TYPE.LCR_OPEN;
        }
        #endregion
    }
}
