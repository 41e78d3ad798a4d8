using System;
using System.Threading;
using DS.LogSpace;
using SlurryImpedMeasApp;
using Xunit;

public class ConnLANTests
{
    // A LAN device that connects at once; the hooks run when the connection manager connects or checks it.
    private class FakeLanDev : IDevBase
    {
        public Action OnConnect = () => { }, OnCheck = () => { };
        public string Name => "dev";
        public E_DEVTYP_NO DevNo => E_DEVTYP_NO.DNO_LCR_MET;
        public DataDevInfo DevInfo { get; } = new DataDevInfo();
        public E_COMMUNICATION_TYPE ConnectType => E_COMMUNICATION_TYPE.LAN;
        public bool IsConnect { get; private set; }
        public int LastErrCode => 0;
        public DataDevInfo IdentifyPort(string port) => null;
        public bool SelectCommunicationType(E_COMMUNICATION_TYPE commType) => true;
        public bool SetUSBPort(DataDevInfo portInfo) => true;
        public bool SetLAN(string ip_address, int port) => true;
        public CTcpSettings GetLAN() => null;
        public void SetConnect(DataDevInfo devInfo, int timeoutMs = -1) { }
        public bool Connect() { OnConnect(); return IsConnect = true; }
        public bool Disconnect() { IsConnect = false; return true; }
        public bool CheckConnect() { OnCheck(); return true; }
        public bool CheckConnect2() => true;
        public bool Init() => true;
        public bool SetParam(DataMeasCondition measSettings, object option = null) => true;
        public bool PreMeasure() => true;
        public bool Measure(object data) => true;
        public bool PostMeasure() => true;
        public bool Calibration(object data = null) => true;
        public void StopExecuteCommand() { }
        public string ToStringConnectSettings() => "";
    }

    // A connection manager as the started program has it (default settings, measurement page made).
    private static CConnLAN NewConn()
    {
        App.AppIni ??= new CAppIni("absent.ini");
        App.PageMeasSetting ??= new DataPageMeas();
        return new CConnLAN(new CLocalLogQueue("test"));
    }

    // Another thread registers a device and is given up to 200 ms to finish.
    private static void AddFromOtherThread(CConnLAN conn)
    {
        var t = new Thread(() => conn.Add(new FakeLanDev(), null));
        t.Start();
        t.Join(200);
    }

    // Devices may be registered from another thread while the connect pass runs.
    [Fact]
    public void ConnectPassCopesWithADeviceAddedMeanwhile()
    {
        var conn = NewConn();
        var dev = new FakeLanDev();
        dev.OnConnect = () => AddFromOtherThread(conn);
        conn.Add(dev, null);

        Assert.True(conn.UpdateConnect());
        Assert.True(dev.IsConnect);
    }

    // Likewise while the disconnect pass checks the connected devices.
    [Fact]
    public void DisconnectPassCopesWithADeviceAddedMeanwhile()
    {
        var conn = NewConn();
        var dev = new FakeLanDev();
        conn.Add(dev, null);
        conn.UpdateConnect();
        dev.OnCheck = () => AddFromOtherThread(conn);

        Assert.True(conn.UpdateDisconnect());
        Assert.True(dev.IsConnect);
    }
}
