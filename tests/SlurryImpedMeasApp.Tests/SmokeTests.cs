using SlurryImpedMeasApp;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void TcpSettingsWithoutAddressAreNotSet()
    {
        Assert.False(new CTcpSettings().IsSet());
    }
}
