/*
 * Device identity and connection contracts: device numbers, communication types and connection
 * error codes, plus IDevBase for one instrument and IConnDev for the set of devices being
 * connected. IDevBase covers choosing a link type (serial, USB or LAN), connecting, initialising,
 * setting parameters, measuring in pre, main and post steps, and calibrating; IConnDev adds and
 * removes devices and reports per-device errors.
 */
using System;
using System.Collections.Generic;
using VariableSpace;
using TaskCtrl;

namespace SlurryImpedMeasApp
{
#region 列挙体
    /// <summary>機器の機器番号</summary>
    public enum E_DEVTYP_NO
    {
        /// <summary>
        /// DNO_NON is -1 and DNO_LCR_MET is 0, so DNO_DEV_MAX is 1 and equals the count of real
        /// devices listed before it.
        /// </summary>
        DNO_NON = -1
    ,   DNO_LCR_MET  // = 0
    ,   DNO_DEV_MAX
    }

    /// <summary>通信方式</summary>
    public enum E_COMMUNICATION_TYPE
    {
        RS232C
    ,   USB
    ,   LAN
    }

    /// <summary>接続エラーコード</summary>
    public enum E_ERR_CONN_CODE
    {
        NONE
    ,   PROG_ERR
    ,   UNKNOWN
    ,   NOT_FOUND_PORT
    ,   CONNECT_FAILED
    ,   INIT_FAILED
    ,   FOUND_MULTIPLE_PORTS
    }
#endregion

#region IF定義
    /// <summary>機器制御の基本機能</summary>
    internal interface IDevBase
    {
        string Name { get; }
        E_DEVTYP_NO DevNo { get; }
        DataDevInfo DevInfo { get; }
        E_COMMUNICATION_TYPE ConnectType { get; }
        bool IsConnect { get; }
        int LastErrCode { get; }

        DataDevInfo IdentifyPort(string port);
        bool SelectCommunicationType(E_COMMUNICATION_TYPE commType);
        bool SetUSBPort(DataDevInfo portInfo);
        bool SetLAN(string ip_address, int port);
        CTcpSettings GetLAN();
        void SetConnect(DataDevInfo devInfo, int timeoutMs = -1);
        bool Connect();
        bool Disconnect();
        bool CheckConnect();
        bool CheckConnect2();
        bool Init();
        bool SetParam(DataMeasCondition measSettings, object option = null);
        bool PreMeasure();
        bool Measure(object data);
        bool PostMeasure();
        bool Calibration(object data = null);
        void StopExecuteCommand();
        string ToStringConnectSettings();
    }

    /// <summary>アダプタ機能-マネージメント系機能は無し</summary>
    internal interface IConnDev
    {
        void Add(IDevBase dev, Action<CConnScreenInfo> screen, DataDevInfo prevConn = null);
        void Delete(IDevBase dev);
        void Release();
        bool UpdateConnect();
        bool UpdateDisconnect();
        int Count();
        bool CheckConnect();

        /// <summary>
        /// Each entry pairs a device number with its connection error code, so several devices can
        /// report at once.
        /// </summary>
        List<(E_DEVTYP_NO type, E_ERR_CONN_CODE code)> GetErrors();
    }
#endregion
}
