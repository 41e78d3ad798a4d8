/*
 * Holds what every device shares: identity and connection settings, the USB and LAN communication
 * controls, logging helpers and the abstract lifecycle each device implements. The constructor
 * creates both controls, and SelectCommunicationType then points m_commCtrl at one of them and
 * sets ConnectType. OpenInterface relies on that pairing to open with the serial or TCP settings,
 * so a type must be selected first. SetUSBPort, SetConnect and SetLAN fill m_serialSettings and
 * m_tcpSettings, which the opens and the connection strings later read. Error logging can suppress
 * repeats through a bounded list of messages already written, and communication dumps go to an
 * optional CCommLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    // 各デバイスっぽくない基本的な部分のみ載せる。
    abstract class CDevBase : IDevBase
    {
        public enum E_ERR_CODE0
        {
            UNKNOWN_ERR = -1,

            NONE = 0,
            PROG_ERR = 1,

            RECV_STOP = 2,
        }

        #region Fields & Properties
        /// <summary>
        /// Starts as DNO_NON until a subclass sets its device type.
        /// </summary>
        protected E_DEVTYP_NO _devNo = E_DEVTYP_NO.DNO_NON;
        public E_DEVTYP_NO DevNo
        {
            get { return _devNo; }
            protected set { _devNo = value; }
        }

        public string Name { get; protected set; }
        protected string LOG_MOD_NAME { get; set; }

        /// <summary>
        /// 接続時の情報（GPIBならアドレスなど）
        /// </summary>
        public DataDevInfo DevInfo { get; protected set; } = new DataDevInfo();

        /// <summary>
        /// USB接続
        /// </summary>
        protected ICommControl m_usbCtrl;
        /// <summary>
        /// LAN接続
        /// </summary>
        protected ICommControl m_lanCtrl;
        /// <summary>
        /// 通信コントロールI/F
        /// </summary>
        protected ICommControl m_commCtrl;

        /// <summary>
        /// 接続状況を示すフラグ
        /// </summary>
        public bool IsConnect { get; protected set; }

        /// <summary>
        /// 接続時の情報。
        /// StripLineに表記する文字列は、ConnectTypeを参照して決める。
        /// </summary>
        public E_COMMUNICATION_TYPE ConnectType { get; protected set; } = E_COMMUNICATION_TYPE.USB;
        #endregion

        /// <summary>
        /// Serial settings used by the USB open; PortName comes from SetUSBPort or SetConnect, and
        /// Timeout from SetConnect.
        /// </summary>
        protected CSerialSettings m_serialSettings = new CSerialSettings();
        /// <summary>
        /// TCP settings filled by SetLAN and read by the LAN open and both connection-string
        /// methods.
        /// </summary>
        protected CTcpSettings m_tcpSettings = new CTcpSettings();

        /// <summary>
        /// 設定フォームのデータ
        /// </summary>
        protected CAppIni m_appIni;

        /// <summary>
        /// デバイス接続候補から除外するポート。
        /// </summary>
        protected List<string> m_excludePorts = new List<string>();

        /// <summary>
        /// ログ出力関数
        /// </summary>
        protected ILocalLog m_log;
        protected CLocalLogWrapper m_wlog;

        /// <summary>
        /// 通信ログ出力関数
        /// </summary>
        private CCommLog m_commLog;

        /// <summary>
        /// 繰り返し出力ログの抑止
        /// </summary>
        private List<string> m_errMsgs = new List<string>();

        /// <summary>
        /// 直近のエラーコード
        /// </summary>
        public virtual int LastErrCode
        {
            get
            {
                return m_lastErrCode;
            }
            protected set
            {
                m_lastErrCode = value;
            }
        }

        protected int m_lastErrCode = 0;

        /// <summary>
        /// バックアップ log.errorの最大
        /// </summary>
        private const int BKUP_ERR_MSG_MAX = 64;

        /// <summary>
        /// 装置情報を識別する。
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public abstract DataDevInfo IdentifyPort(string port);

        /// <summary>
        /// データの更新を実行する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract bool Measure(object data);

        /// <summary>
        /// 装置を操作する
        /// </summary>
        /// <returns></returns>
        public abstract bool Connect();

        /// <summary>
        /// 装置を操作終了する
        /// </summary>
        /// <returns></returns>
        public abstract bool Disconnect();

        /// <summary>
        /// 通信状態を確認する
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckConnect();

        public abstract bool CheckConnect2();

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <returns></returns>
        public abstract bool Init();

        /// <summary>
        /// 測定条件を設定する
        /// </summary>
        /// <param name="measSettings"></param>
        /// <returns></returns>
        public abstract bool SetParam(DataMeasCondition measSettings, object option = null);

        /// <summary>
        /// 校正値を設定する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract bool Calibration(object data = null);

        protected CDevBase()
        {
        }

        /// <summary>
        /// ログ出力と通信コントロールを準備して生成する
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="name"></param>
        /// <param name="commLogger"></param>
        /// <exception cref="System.ArgumentNullException">logger is null.</exception>
        protected CDevBase(ILocalLog logger, string name, CCommLog commLogger = null)
        {
            // A logger is required; commLogger may be null, which turns every dump-writing helper
            // below into a no-op.
            if (logger == null)
            {
                throw new ArgumentNullException("argument(logger) is null");
            }
            m_log = logger;
            m_commLog = commLogger;
            m_appIni = App.AppIni;
            // Both controls are created up front; which one is used is decided later by
            // SelectCommunicationType.
            m_usbCtrl = new CCommCtrlUSB(logger);
            m_lanCtrl = new CCommLan(logger);
        }

        /// <summary>
        /// 通信方法を選択する
        /// </summary>
        /// <param name="commType"></param>
        /// <returns></returns>
        public virtual bool SelectCommunicationType(E_COMMUNICATION_TYPE commType)
        {
            // An unsupported type clears m_commCtrl but leaves ConnectType as it was, so
            // OpenInterface then fails on the null control.
            switch (commType)
            {
                case E_COMMUNICATION_TYPE.USB:
                    ConnectType = commType;
                    m_commCtrl = m_usbCtrl;
                    return true;
                case E_COMMUNICATION_TYPE.LAN:
                    ConnectType = commType;
                    m_commCtrl = m_lanCtrl;
                    return true;
                default:
                    m_commCtrl = null;
                    return false;
            }
        }

        /// <summary>
        /// 接続するデバイスを決議する
        /// </summary>
        /// <param name="portInfo"></param>
        public virtual bool SetUSBPort(DataDevInfo portInfo)
        {
            // portInfo must not be null; only its Port is copied into the serial settings, and the
            // timeout and other serial values stay as they were.
            DevInfo = portInfo; 
            m_serialSettings.PortName = portInfo.Port;
            return true;
        }

        /// <summary>
        /// TCP/IPを設定する処理
        /// </summary>
        /// <param name="ip_address"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual bool SetLAN(string ip_address, int port)
        {
            // Negative ports are refused before the address is parsed; on any false return the
            // stored TCP settings are unchanged.
            if (port < 0)
            {
                return false;
            }
            // IPAddress.TryParse accepts IPv4 and IPv6 text; anything else makes this return
            // false.
            if (IPAddress.TryParse(ip_address, out var ip))
            {
                m_tcpSettings.IpAddress = ip;
                m_tcpSettings.Port = (ushort)port;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 接続情報を取得。
        /// </summary>
        /// <returns></returns>
        public CTcpSettings GetLAN()
        {
            return m_tcpSettings;
        }

        /// <summary>
        /// 測定前の処理
        /// </summary>
        /// <returns></returns>
        public virtual bool PreMeasure()
        {
            return true;
        }

        /// <summary>
        /// 測定後の処理
        /// </summary>
        /// <returns></returns>
        public virtual bool PostMeasure()
        {
            return true;
        }

        /// <summary>
        /// PortOpen
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="timeoutMs"></param>
        public virtual void SetConnect(DataDevInfo devInfo, int timeoutMs = -1)
        {
            // The USB port is closed whenever it is open, whatever ConnectType is, and a failed
            // close is only logged; nothing is reopened here.
            if (m_usbCtrl != null && m_usbCtrl.IsPortOpen())
            {
                if (m_usbCtrl.PortClose() == false)
                {
                    m_wlog.LogWrn("Failed close device " + Name + ". (" + m_serialSettings.PortName + ")");
                }
            }

            // A null devInfo or an empty Port keeps the current port and DevInfo, so
            // SetConnect(null) only closes the port.
            if (devInfo != null && !string.IsNullOrEmpty(devInfo.Port))
            {
                m_serialSettings.PortName = devInfo.Port;
                DevInfo = devInfo;
            }

            // The default -1, or any other negative value, keeps the current timeout; 0 and above
            // replace it.
            if (0 <= timeoutMs)
            {
                m_serialSettings.Timeout = timeoutMs;
            }
        }

        /// <summary>
        /// 実行中のコマンドの受信を中止する。
        /// </summary>
        public virtual void StopExecuteCommand()
        {
            m_wlog.LogAct("StopExecuteCommand " + Name + ".");
            if (m_usbCtrl == null)
            {
                return;
            }
            // Only the USB control is told to stop receiving; m_lanCtrl is not touched.
            m_usbCtrl.StopReceive(true, "");
        }


        #region Connect実行前後に呼び出される汎用メソッド


        /// <summary>
        /// Connect実行前に呼び出されるメソッド。
        /// コネクションタイプによって、ポートを開く。
        /// </summary>
        /// <returns></returns>
        protected bool OpenInterface()
        {
            // SelectCommunicationType must have run; otherwise this logs and returns false without
            // throwing.
            if (m_commCtrl == null)
            {
                m_wlog?.LogErr("Not select communication type.");
                return false;
            }

            try
            {
                // The settings object follows ConnectType while the control is m_commCtrl; both
                // were set together by SelectCommunicationType.
                switch (ConnectType)
                {
                    case E_COMMUNICATION_TYPE.USB:
                        return PortOpen(m_serialSettings, m_commCtrl);
                    case E_COMMUNICATION_TYPE.LAN:
                        return PortOpen(m_tcpSettings, m_commCtrl);
                    default:
                        m_wlog?.LogErr($"Not support connect type.({ConnectType})");
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from an open are logged and rethrown, unlike the false returns above.
                m_wlog?.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// Connect実行後に呼び出されるメソッド。
        /// </summary>
        /// <returns></returns>
        protected bool CloseInterface()
        {
            // With no control selected there is nothing to close, so this counts as success.
            if (m_commCtrl == null)
            {
                return true;
            }
            return m_commCtrl.PortClose();
        }

        /// <summary>
        /// シリアル接続でのポートOpen
        /// </summary>
        protected bool PortOpen(CSerialSettings port, ICommControl commCtrl = null)
        {
            // With no control given, the USB control is used.
            if (commCtrl == null)
            {
                commCtrl = m_usbCtrl;
            }

            // A control that does not take CSerialSettings gives false rather than an exception.
            if (commCtrl is ICommControl<CSerialSettings> usbCtrl)
            {
                if (usbCtrl.PortOpen(port))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// TCP/IP通信でのポートOpen
        /// </summary>
        /// <param name="info"></param>
        /// <param name="commCtrl"></param>
        /// <returns></returns>
        protected bool PortOpen(CTcpSettings info, ICommControl commCtrl = null)
        {
            // With no control given, the LAN control is used; a control that does not take
            // CTcpSettings gives false.
            if (commCtrl == null)
            {
                commCtrl = m_lanCtrl;
            }

            if (commCtrl is ICommControl<CTcpSettings> lanCtrl)
            {
                if (lanCtrl.PortOpen(info))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 接続先の情報を取得する。
        /// </summary>
        /// <returns></returns>
        protected string GetDeviceConnectInfo()
        {
            // Gives the bare connection target: the port name, with null turned into an empty
            // string, or address:port for LAN.
            switch (ConnectType)
            {
                case E_COMMUNICATION_TYPE.USB:
                    return m_serialSettings.PortName??"";

                case E_COMMUNICATION_TYPE.LAN:
                    return $"{m_tcpSettings.IpAddress}:{m_tcpSettings.Port}";

                default:
                    return "";
            }
        }

        /// <summary>
        /// StripLineに表示する文字にするための　接続設定取得メソッド
        /// </summary>
        /// <returns></returns>
        public string ToStringConnectSettings()
        {
            // Prefixed text such as "port:COM3"; a null port name gives just "port:".
            switch (ConnectType)
            {
                case E_COMMUNICATION_TYPE.USB:
                    return "port:" + m_serialSettings.PortName;
                case E_COMMUNICATION_TYPE.LAN:
                    return $"ip:{m_tcpSettings.IpAddress}:{m_tcpSettings.Port}";
                default:
                    return "";
            }
        }
        #endregion

        #region 　通信ログ等出力メソッド

        protected void WriteSendDump(string strComm)
        {
            if (m_commLog != null)
            {
                m_commLog.WriteDump(CCommLog.E_COMM_DIR.SEND, strComm);
            }
        }
        protected void WriteSendDump(byte[] byComm)
        {
            if (m_commLog != null)
            {
                m_commLog.WriteDump(CCommLog.E_COMM_DIR.SEND, byComm);
            }
        }
        protected void WriteRecvDump(string strComm)
        {
            if (m_commLog != null)
            {
                m_commLog.WriteDump(CCommLog.E_COMM_DIR.RECV, strComm);
            }
        }
        protected void WriteRecvDump(byte[] byComm)
        {
            if (m_commLog != null)
            {
                m_commLog.WriteDump(CCommLog.E_COMM_DIR.RECV, byComm);
            }
        }

        protected void WriteDumpText(string strText)
        {
            if (m_commLog != null)
            {
                m_commLog.WriteText(strText);
            }
        }

        #endregion
        #region その他

        /// <summary>
        /// 装置情報(*IDN?結果)の各フィールドを装置情報（devInfo）に振り分ける
        /// </summary>
        /// <param name="idnRes">装置から送信された装置情報（*IDNのレスポンス）</param>
        /// <param name="devInfo">　装置情報格納先（引数読み込みは無し、全アイテム設定）</param>
        /// <returns></returns>
        protected bool SetIdnRes(string idnRes, DataDevInfo devInfo)
        {
            // ,区切りて各値を読む
            string[] fields = idnRes.Split(new char[] { ',' });
            // Split never returns null, so only the length check matters: at least four
            // comma-separated fields are needed, extra fields are ignored, and with fewer devInfo
            // is left untouched.
            if (fields == null || fields.Length < 4)
            {
                return false;
            }
            // Each field is trimmed; for example "MAKER, MODEL, 123, V1.00, X" gives Maker MAKER,
            // DtlName MODEL, SerialNo 123 and Version V1.00.
            devInfo.Maker = fields[0].Trim();
            devInfo.DtlName = fields[1].Trim();
            devInfo.SerialNo = fields[2].Trim();
            devInfo.Version = fields[3].Trim();
            return true;
        }

        /// <summary>
        /// バックアップ済みのエラーメッセージをクリアする。
        /// </summary>
        protected void ClearBkupOldLogErrMessage()
        {
            // After clearing, messages that were being suppressed are logged once more.
            m_errMsgs.Clear();
        }

        /// <summary>
        /// バックアップ済みLogMessageでなければ、ログ記録する。
        /// </summary>
        protected void LogErrOnlyNew(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = -1, [CallerMemberName] string strMemberName = "")
        {
            // Repeats are matched by exact message text; the caller information is passed on, so
            // the log shows the original call site instead of this helper.
            if (m_errMsgs.Contains(message) == false)
            {
                m_wlog?.LogErr(message, strFilePath, iLineNumber, strMemberName);
                BkupOldLogErrMessage(message);
            }
        }

        /// <summary>
        /// 例外メッセージがバックアップ済みでなければ、ログ記録する。
        /// </summary>
        /// <param name="ex"></param>
        protected void LogErrOnlyNew(Exception ex, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = -1, [CallerMemberName] string strMemberName = "")
        {
            // Repeats are judged by ex.Message only, so two exceptions of different types with the
            // same message are logged once.
            if (m_errMsgs.Contains(ex.Message) == false)
            {
                m_wlog?.LogErr(ex, strFilePath, iLineNumber, strMemberName);
                BkupOldLogErrMessage(ex.Message);
            }
        }

        /// <summary>
        /// エラーメッセージのみバックアップする。
        /// </summary>
        /// <param name="message"></param>
        private void BkupOldLogErrMessage(string message)
        {
            // The list stops growing at 64 entries; a message that arrives after that is never
            // stored, so the 65th distinct message is logged on every call.
            if (m_errMsgs.Count < BKUP_ERR_MSG_MAX)
            {
                m_errMsgs.Add(message);
            }
        }

        /// <summary>
        /// ダミーポートかどうかを判定する。
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        protected bool IsCheckDummyPort(string port)
        {
            // True for six-character names containing COM9: "COM900" and "COM915" match, while
            // "COM9" and "COM90" do not.
            return port.Contains("COM9") && port.Length == "COM900".Length;
        }

        /// <summary>
        /// デバッグ用にファイルに保存した測定値を利用する。
        /// </summary>
        /// <param name="result"></param>
        [Conditional("__USE_DEBUG_MEAS__")]
        protected void LoadDebugMeasValue(ref string result)
        {
            // Calls to this method are left out at compile time unless __USE_DEBUG_MEAS__ is
            // defined; the file is named after LOG_MOD_NAME and read from AppDataPath, or from
            // CurAppDataPath when that directory does not exist.
            string filePath = Path.Combine(CGDefine.AppDataPath, LOG_MOD_NAME + ".txt");

            if (Directory.Exists(CGDefine.AppDataPath) == false)
            {
                filePath = Path.Combine(CGDefine.CurAppDataPath, LOG_MOD_NAME + ".txt");
            }

            try
            {
                // A missing file or a read error leaves result as it was, while an empty file sets
                // it to null because ReadLine returns null at the end of the stream.
                if (!File.Exists(filePath))
                {
                    return;
                }

                using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8))
                {
                    // Only the first line is used.
                    result = sr.ReadLine();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }



}
