// Stand-in for the licence-file verifier library (BrilavelLicenseFile), written from the program's callers.
namespace BrilavelLicenseFile
{
    /// <summary>Answer of <see cref="LicenseManager.ActivateLicense"/>.</summary>
    public enum eActivateLicenseResult
    {
        Success,
        SignatureNotMatch,
        InvalidFormat,
        Undefined,
    }
}
