// Stand-in for the licence-file verifier library (BrilavelLicenseFile), written from the program's callers.
using System;

namespace BrilavelLicenseFile
{
    /// <summary>Content of a licence file.</summary>
    public class License
    {
        internal License()
        {
        }

        public string User { get; } = "";
        public string Target { get; } = "";
        public string LicenseVersion { get; } = "";
        public DateTime IssuedTime_Utc { get; }
        public DateTime ExpirationPeriod_Utc { get; }
        public DateTime IssuedTime => IssuedTime_Utc.ToLocalTime();
        public DateTime ExpirationPeriod => ExpirationPeriod_Utc.ToLocalTime();
        public bool IsExpired => ExpirationPeriod_Utc < DateTime.UtcNow;
    }
}
