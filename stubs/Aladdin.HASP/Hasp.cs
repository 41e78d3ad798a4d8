// Stand-in for the HASP licence-key runtime (a USB key, a device this machine does not have).
// It behaves as "no key attached": every call answers a not-OK status, so the licence check
// that CaltaLix runs through it stays in force. It never answers StatusOk.
using System;

namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7,
    }

    public class HaspFeature
    {
        public static HaspFeature Default { get; } = new HaspFeature();
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature) { }

        public HaspStatus Login(string vendorCode) => HaspStatus.HaspNotFound;

        public HaspStatus Logout() => HaspStatus.HaspNotFound;

        public HaspStatus Encrypt(byte[] data) => HaspStatus.HaspNotFound;

        public HaspStatus Decrypt(byte[] data) => HaspStatus.HaspNotFound;

        public HaspStatus GetRtc(ref DateTime time) => HaspStatus.HaspNotFound;

        public bool IsLoggedIn() => false;

        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info) => HaspStatus.HaspNotFound;
    }
}
