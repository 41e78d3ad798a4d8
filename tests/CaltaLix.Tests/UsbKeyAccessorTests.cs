/*
 * Checks that with no USB key attached, login and encryption return false and the feature-state
 * lookup returns null instead of throwing.
 */
using CaltaLix;
using Xunit;

public class UsbKeyAccessorTests
{
    [Fact]
    public void WithNoKeyAttachedEveryKeyedCallFails()
    {
        var accessor = new UsbKeyAccessor();

        Assert.False(accessor.Login());
        Assert.False(accessor.Encrypt(new byte[16]));
        Assert.Null(accessor.GetFeatureState(2007));
    }
}
