using System.Net;
using SlurryImpedMeasApp;
using Xunit;

public class TcpSettingsTests
{
    [Fact]
    public void SettingsWithTheSameAddressTypedTwiceCompareEqual()
    {
        // Re-entering the saved LAN address must not count as a change of the connection settings.
        var saved = new CTcpSettings { IpAddress = IPAddress.Parse("192.168.0.10"), Port = 5025 };
        var entered = new CTcpSettings { IpAddress = IPAddress.Parse("192.168.0.10"), Port = 5025 };

        Assert.True(saved.Compare(entered));
    }
}
