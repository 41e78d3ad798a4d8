// Stand-in for the licence-file verifier library (BrilavelLicenseFile), written from the program's callers.
// It stands for the licence authority and holds no key, so it verifies no signature and never
// answers Success: text it cannot read is InvalidFormat, any other text SignatureNotMatch.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrilavelLicenseFile
{
    /// <summary>
    /// Checks a licence text. The stand-in reads "Key=Value" lines (User, Target, IssuedTime,
    /// ExpirationPeriod, LicenseVersion, Signature; times in UTC) and then refuses the signature.
    /// </summary>
    public class LicenseManager
    {
        private static readonly string[] KEYS = { "User", "Target", "IssuedTime", "ExpirationPeriod", "LicenseVersion", "Signature" };

        /// <summary>The licence of the last text that passed; null, since the stand-in passes none.</summary>
        public License License { get; }

        public eActivateLicenseResult ActivateLicense(string text)
        {
            if (!CanRead(text))
            {
                return eActivateLicenseResult.InvalidFormat;
            }
            return eActivateLicenseResult.SignatureNotMatch;
        }

        private static bool CanRead(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = raw.IndexOf('=');
                if (eq <= 0)
                {
                    return false;
                }
                values[raw.Substring(0, eq).Trim()] = raw.Substring(eq + 1).Trim();
            }
            foreach (string key in KEYS)
            {
                if (!values.ContainsKey(key))
                {
                    return false;
                }
            }
            const DateTimeStyles utc = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            return DateTime.TryParse(values["IssuedTime"], CultureInfo.InvariantCulture, utc, out DateTime _)
                && DateTime.TryParse(values["ExpirationPeriod"], CultureInfo.InvariantCulture, utc, out DateTime _);
        }
    }
}
