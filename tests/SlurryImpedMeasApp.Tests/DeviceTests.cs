using DS.LogSpace;
using SlurryImpedMeasApp;
using Xunit;

public class DevCmdReqTests
{
    // An LCR meter that gives no settings back.
    private class SilentMeter : CInductanceMeterBase
    {
        public SilentMeter(ILocalLog log) : base(log, "LCR") { }
        public override IDataDevReq RequestSettings() => null;
    }

    // A settings request the meter does not answer fails with false and still reports to the caller.
    [Fact]
    public void UnansweredSettingsRequestGivesFalse()
    {
        App.AppIni ??= new CAppIni("absent.ini");
        var log = new CLocalLogQueue("test");
        var cmd = new CDevCmdReq(log, new SilentMeter(log), "request");
        IDataDevOutput reported = null;
        cmd.Init(null, new CDevCommandInfo { PostProc = o => reported = o });

        Assert.False(cmd.Execute());
        Assert.False(reported.IsSuccess);
    }
}
