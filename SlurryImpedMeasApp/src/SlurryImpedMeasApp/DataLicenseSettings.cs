/*
 * Keeps the license choice (USB key or license file) together with the details of an authenticated
 * license file. DataLicenseSettings owns one DataLicenseInfo and resets or copies it in place
 * through that object's own Initialize and Copy, so these methods never swap the LicenseInfo
 * object itself.
 */
using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [ライセンス登録] 設定データ
    /// </summary>
    public class DataLicenseSettings : DataCommon<DataLicenseSettings>
    {
        /// <summary>
        /// ライセンスの種類 (USBキー／ライセンスファイル)
        /// </summary>
        public E_LICENSE_TYPE LicenseType
        {
            get { return m_licenseType; }
            set { SetProperty(ref m_licenseType, value); }
        }
        private E_LICENSE_TYPE m_licenseType;

        /// <summary>
        /// 認証したライセンスファイルの情報
        /// </summary>
        public DataLicenseInfo LicenseInfo { get; set; } = new DataLicenseInfo();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            LicenseType = E_LICENSE_TYPE.USB_DONGLE;
            // Reset in place rather than replaced, so code holding this LicenseInfo object sees
            // the cleared values.
            LicenseInfo.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataLicenseSettings src)
        {
            LicenseType = src.LicenseType;
            // Copied field by field into the existing LicenseInfo, so Copy never makes the two
            // settings objects share one info object.
            LicenseInfo.Copy(src.LicenseInfo);
        }
    }

    /// <summary>
    /// ライセンスファイルの情報
    /// </summary>
    public class DataLicenseInfo : DataCommon<DataLicenseInfo>
    {
        public string UserName
        {
            get { return m_userName; }
            set { SetProperty(ref m_userName, value); }
        }
        private string m_userName;

        public DateTime IssuedTime
        {
            get { return m_issuedTime; }
            set { SetProperty(ref m_issuedTime, value); }
        }
        private DateTime m_issuedTime;

        public DateTime IssuedTimeUtc
        {
            get { return m_issuedTimeUtc; }
            set { SetProperty(ref m_issuedTimeUtc, value); }
        }
        private DateTime m_issuedTimeUtc;

        public DateTime ExpirationPeriod
        {
            get { return m_expirationPeriod; }
            set { SetProperty(ref m_expirationPeriod, value); }
        }
        private DateTime m_expirationPeriod;

        public DateTime ExpirationPeriodUtc
        {
            get { return m_expirationPeriodUtc; }
            set { SetProperty(ref m_expirationPeriodUtc, value); }
        }
        private DateTime m_expirationPeriodUtc;

        public string LicenseVersion
        {
            get { return m_licenseVersion; }
            set { SetProperty(ref m_licenseVersion, value); }
        }
        private string m_licenseVersion;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            UserName = "";
            // Each date, local and UTC alike, is reset to DateTime.MinValue on its own. Nothing
            // here derives a UTC field from its local field, so whoever fills this object must set
            // both.
            IssuedTime = DateTime.MinValue;
            IssuedTimeUtc = DateTime.MinValue;
            ExpirationPeriod = DateTime.MinValue;
            ExpirationPeriodUtc = DateTime.MinValue;
            LicenseVersion = "";
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataLicenseInfo src)
        {
            // All six fields are copied as they are. A local time and its UTC partner are carried
            // separately, so a pair that disagrees in src still disagrees here.
            UserName = src.UserName;
            IssuedTime = src.IssuedTime;
            IssuedTimeUtc = src.IssuedTimeUtc;
            ExpirationPeriod = src.ExpirationPeriod;
            ExpirationPeriodUtc = src.ExpirationPeriodUtc;
            LicenseVersion = src.LicenseVersion;
        }
    }
}
