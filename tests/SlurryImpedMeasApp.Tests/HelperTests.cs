using System;
using System.Runtime.InteropServices;
using GALRALIX.Helper;
using Xunit;

public class Kernel32Tests
{
    // GetSystemInfo fills the processor count after the pointer-sized processor mask.
    [Fact]
    public void SystemInfoHasTheProcessorCountAtItsWindowsOffset()
    {
        Assert.Equal(8 + 3 * IntPtr.Size, (int)Marshal.OffsetOf<CKernel32.SYSTEM_INFO>("dwNumberOfProcessors"));
    }
}
