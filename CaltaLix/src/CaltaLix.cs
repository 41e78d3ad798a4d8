/*
 * Wraps a HASP USB license key behind bool-returning calls: logging in with the vendor code,
 * encrypting and decrypting buffers, reading the key's clock, and querying feature information as
 * XML that is parsed into feature state objects. The instance calls share one `hasp` session
 * field. Encrypt, Decrypt and TryGetRtc go through LoginCheck, which logs in again when there is
 * no session or the session has dropped. The two info queries are static and take the vendor code
 * directly, so they need no session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aladdin.HASP;
using System.Xml;

using System.IO;

namespace CaltaLix
{
    public enum eLicenseType
    {
        Expiration,
        Perpetual,
    }

    public class UsbKeyAccessor
    {
        const string vendorCode = @"VENDOR_CODE_PLACEHOLDER";

        /// <summary>
        /// Session handle: null until Login runs and reset to null by Logout. Each Login call
        /// builds a new Hasp object and overwrites this field, even when the login then fails.
        /// </summary>
        private Hasp hasp = null;
        /// <summary>
        /// Logs in to the default feature. On failure the field still holds the Hasp object, so
        /// LoginCheck sees it as not logged in and tries again on the next key operation.
        /// </summary>
        public bool Login()
        {
            HaspFeature feature = HaspFeature.Default;
            hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the field even when the logout status is not OK, so the next key operation starts
        /// with a fresh login.
        /// </summary>
        public bool Logout()
        {
            if (hasp == null)
                return false;

            HaspStatus status = hasp.Logout();
            hasp = null;

            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only a bool comes back, so the encrypted bytes are returned in the caller's array.
        /// </summary>
        public bool Encrypt(byte[] data)
        {
            if (!LoginCheck())
                return false;

            HaspStatus status = hasp.Encrypt(data);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        public bool Decrypt(byte[] data)
        {
            if (!LoginCheck())
                return false;
            HaspStatus status = hasp.Decrypt(data);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// `time` is filled from the key's real-time clock. Callers should not use it when this
        /// returns false.
        /// </summary>
        public bool TryGetRtc(ref DateTime time)
        {
            if (!LoginCheck())
                return false;
            HaspStatus status = hasp.GetRtc(ref time);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The empty haspscope covers every reachable key. The format asks, for each feature, for
        /// its id and state flags plus its license element, which GetFeatureState reads.
        /// </summary>
        public static bool TryGetInfo_FeatureInfo(ref string info)
        {
            string scope = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope/>";
            string format =
                @"<haspformat root=""hasp_info"">" +
                @"    <feature>" +
                @"       <attribute name=""id"" />" +
                @"       <attribute name=""locked"" />" +
                @"       <attribute name=""expired"" />" +
                @"       <attribute name=""disabled"" />" +
                @"       <attribute name=""usable"" />" +
                @"       <element name=""license"" />" +
                @"    </feature>" +
                @"</haspformat>";

            info = null;
            HaspStatus status = Hasp.GetInfo(scope, format, vendorCode, ref info);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists each key's id and type with the ids of the features on it. GetFeatureState does
        /// not use this query.
        /// </summary>
        public static bool TryGetInfo_AccessibleFeatures(ref string info)
        {
            string scope = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope/>";
            string format =
                @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspformat root=""hasp_info"">" +
                @"    <hasp>" +
                @"        <attribute name=""id"" />" +
                @"        <attribute name=""type"" />" +
                @"        <feature>" +
                @"            <attribute name=""id"" />" +
                @"        </feature>" +
                @"    </hasp>" +
                @"</haspformat>";
            info = null;
            HaspStatus status = Hasp.GetInfo(scope, format, vendorCode, ref info);
            if (status != HaspStatus.StatusOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lazy iterator: the key is queried only when the result is enumerated, and again on every
        /// new enumeration. If the query fails, nothing is yielded.
        /// </summary>
        public IEnumerable<UsbKeyFeatureState> GetFeatureState()
        {
            string xmlFeatureInfo = null;
            if (TryGetInfo_FeatureInfo(ref xmlFeatureInfo))
            {
                XmlElement rootNode = CreateXmlDocument(xmlFeatureInfo).DocumentElement;
                foreach (XmlNode node in rootNode.SelectNodes("feature"))
                {
                    UsbKeyFeatureState state = new UsbKeyFeatureState();
                    try
                    {
                        // The id, expired, disabled and usable attributes are required. A missing
                        // attribute or an unparsable value throws and lands in the catch, which
                        // drops only this feature.
                        state.ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
                        state.Expired = bool.Parse(node.Attributes.GetNamedItem("expired").Value);
                        state.Disabled = bool.Parse(node.Attributes.GetNamedItem("disabled").Value);
                        state.Usable = bool.Parse(node.Attributes.GetNamedItem("usable").Value);

                        // The license element is optional. Without it, LicenseType keeps its
                        // default (Expiration, the enum's first member) and ExpUtcDate keeps
                        // default(DateTime).
                        XmlNode licenseNode = node.ChildNodes?.Cast<XmlNode>()?.FirstOrDefault(e => e.Name == "license");
                        if (licenseNode != null)
                        {
                            var license_type_node = licenseNode.ChildNodes?.Cast<XmlNode>()?.FirstOrDefault(e => e.Name == "license_type");
                            var exp_date_node = licenseNode.ChildNodes?.Cast<XmlNode>()?.FirstOrDefault(e => e.Name == "exp_date");

                            if (license_type_node != null)
                            {
                                // Any text other than the two cases leaves LicenseType at its
                                // default, Expiration.
                                switch (license_type_node.FirstChild.Value)
                                {
                                    // normal (Expiration) license
                                    case "expiration":
                                        state.LicenseType = eLicenseType.Expiration;
                                        break;

                                    // lifetime (Perpetual) license
                                    case "perpetual":
                                        state.LicenseType = eLicenseType.Perpetual;
                                        break;
                                }
                            }
                            if (exp_date_node != null)
                            {
                                // exp_date is read as seconds since the Unix epoch and converted
                                // in SetExpDate.
                                state.SetExpDate(long.Parse(exp_date_node.FirstChild.Value));
                            }
                        }
                    }
                    catch
                    {
                        state = null; // Not returned for failure
                    }

                    if (state != null)
                        yield return state;
                }
            }
        }

        /// <summary>
        /// Runs a full query and parse on each call. Returns null when no parsed feature has the
        /// given ID.
        /// </summary>
        public UsbKeyFeatureState GetFeatureState(int FeatureNum)
        {
            return GetFeatureState().FirstOrDefault(e => e.ID == FeatureNum);
        }

        /// <summary>
        /// Returns null instead of throwing when the text is not well-formed XML.
        /// </summary>
        private static XmlDocument CreateXmlDocument(string text)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(new StringReader(text));
                return doc;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reuses a live session and logs in again only when the field is null or the key reports
        /// that it is not logged in.
        /// </summary>
        private bool LoginCheck()
        {
            if (hasp == null || !hasp.IsLoggedIn())
            {
                return Login();
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Holds one feature as parsed from the key's XML. The setters are internal, so only this
    /// assembly fills the state.
    /// </summary>
    public class UsbKeyFeatureState
    {
        public int ID { get; internal set; }

        public bool Expired { get; internal set; }

        public bool Disabled { get; internal set; }

        public bool Usable { get; internal set; }

        public eLicenseType LicenseType { get; internal set; }

        /// <summary>
        /// Converts the stored UTC value to the machine's local time zone on each read.
        /// </summary>
        public DateTime ExpDate => ExpUtcDate.ToLocalTime();
        public DateTime ExpUtcDate { get; private set; }

        internal void SetExpDate(long ExpTime)
        {
            // Counts seconds from 1970-01-01 UTC. For example, 86400 gives 1970-01-02 00:00 UTC.
            ExpUtcDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ExpTime);
        }

        public override string ToString()
        {
            return $@"ID:{ID}, LicenseType:{LicenseType}, Expired:{Expired}, ExpUtcDate:{ExpUtcDate}";
        }
    }
}
