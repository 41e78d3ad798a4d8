/*
 * Checks the application license, either against a USB key or against a license file, and returns
 * an E_LICENSE_ERR code. GetInstance hands out one shared instance. Its constructor works out the
 * path of the registered license copy, a file named "license" in the settings folder. Check picks
 * the method from the license type in the settings it is given, or in the app-wide settings. The
 * USB path queries one fixed feature id. The file path activates the file text through
 * LicenseManager, checks expiry and the target product code, and on success copies the issue and
 * expiry details into the settings' LicenseInfo. Registering copies a verified file to the stored
 * path. A USB-type check deletes that copy afterwards.
 */
using System;
using BrilavelLicenseFile;
using CaltaLix;
using DS.LogSpace;

namespace SlurryImpedMeasApp {
    /// <summary>
    /// ライセンスマネージャクラス。
    /// ライセンスチェックを行います。
    /// </summary>
    internal class CLicenseManager {
        #region "定数"

        /// <summary>
        /// USBライセンス使用可否。
        /// 使用不可に設定された場合、ライセンスのfeature_id設定も見直し必要。
        /// </summary>
        private const bool USE_LICENSE = true;

        /// <summary>
        /// ライセンスのfeature_id（SA2634）。
        /// </summary>
        private const int SA2634_FEATURE_ID = 2007;

        /// <summary>
        /// 製品コード。
        /// </summary>
        private const string TARGET_APP_NAME = "SA2634";

        /// <summary>
        /// ライセンスファイル複製時のファイル名。
        /// ライセンス認証が成功した際に複製する。
        /// </summary>
        private const string LICENSE_COPY_FILE_NAME = "license";

        #endregion "定数"

        #region "メンバ"

        /// <summary>
        /// シングルトンインスタンス。
        /// </summary>
        private static CLicenseManager m_singleInstance;

        /// <summary>自身のクラス名。</summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// Usbキーアクセサ。
        /// </summary>
        private UsbKeyAccessor m_usbKeyAccessor { get; } = new UsbKeyAccessor();

        /// <summary>
        /// ライセンスマネージャ。
        /// </summary>
        public LicenseManager m_licenseFileManager { get; } = new LicenseManager();

        /// <summary>
        /// ロガーラッパー。
        /// ログIDは、APP。
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// ライセンス設定データ。
        /// </summary>
        private DataLicenseSettings m_licenseData = App.LicenseSettingsData;

        /// <summary>
        /// 認証対象ライセンスファイル名(または、文字列)。
        /// </summary>
        private string m_licenseFileName = "";

        #endregion "メンバ"

        #region "プロパティ"

        #endregion "プロパティ"

        /// <summary>
        /// インスタンス取得。
        /// </summary>
        /// <returns>インスタンス。</returns>
        public static CLicenseManager GetInstance() {
            // The instance is created on the first call and returned unchanged on every later
            // call.
            if (m_singleInstance == null) {
                m_singleInstance = new CLicenseManager();
            }
            return m_singleInstance;
        }

        public CLicenseManager() {
            try {
                LOG_MOD_NAME = GetType().Name;
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);

                // This path is computed once. Later Check calls use it as the default file to
                // verify and as the copy target when registering.
                m_licenseFileName = GetCopyLicenseName();
            } catch (Exception ex) {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// ライセンスチェックを実施。
        /// 引数なしはUSBキーによるチェック。
        /// </summary>
        /// <param name="settings">ライセンス設定値。</param>
        /// <param name="fileName">ライセンスファイル名。</param>
        /// <returns>エラーコード。</returns>
        /// <remarks>
        ///   <para>① ライセンスチェック。</para>
        /// </remarks>
        public E_LICENSE_ERR Check( DataLicenseSettings settings = null,  string fileName = "",  bool isRegister = false) {
            // m_licenseData is replaced on every call and kept afterwards, so the finally block
            // and any later reader see the settings of the latest check.
            try {
                //引数ライセンス。
                m_licenseData = (settings != null) ? settings : App.LicenseSettingsData;

                //①-1-1 ライセンス設定が「USBキー」の場合。
                if (m_licenseData.LicenseType == E_LICENSE_TYPE.USB_DONGLE) {
                    // The USB path ignores fileName and isRegister. The finally block still runs
                    // and removes any registered file copy.
                    return CheckUsb();
                }
                //①-1-2 ライセンス設定が「USBキー」以外(ファイル、None)の場合。
                else {
                    string filePath = m_licenseFileName;
                    // An explicit fileName overrides the stored copy. For example, Check(null, "")
                    // verifies the previously registered file in the settings folder.
                    if (!string.IsNullOrEmpty(fileName)) filePath = fileName;

                    //①-1-2-1 ライセンスファイルを見つけられなかった場合
                    if (!System.IO.File.Exists(filePath)) {
                        // A missing file returns OTHER_ERR without any log entry.
                        return E_LICENSE_ERR.OTHER_ERR;
                    }

                    //①-1-2-2 ライセンスファイルを認証する。
                    //  正常の場合、認証情報をライセンス設定データに格納する。
                    var ret = CheckFile(filePath);
                    if (ret == E_LICENSE_ERR.SUCCESS && m_licenseFileManager != null) {
                        // The details are written into the settings object that was checked, so
                        // the caller sees them. On failure, earlier values are left unchanged.
                        m_licenseData.LicenseInfo.UserName = m_licenseFileManager.License.User;
                        m_licenseData.LicenseInfo.IssuedTime = m_licenseFileManager.License.IssuedTime;
                        m_licenseData.LicenseInfo.IssuedTimeUtc = m_licenseFileManager.License.IssuedTime_Utc;
                        m_licenseData.LicenseInfo.ExpirationPeriod = m_licenseFileManager.License.ExpirationPeriod;
                        m_licenseData.LicenseInfo.ExpirationPeriodUtc = m_licenseFileManager.License.ExpirationPeriod_Utc;
                        m_licenseData.LicenseInfo.LicenseVersion = m_licenseFileManager.License.LicenseVersion;
                    }

                    //①-1-2-3 認証したライセンスファイルをコピーし、ライセンス保存用ライセンスファイル名で保存しておく
                    if (isRegister && ret == E_LICENSE_ERR.SUCCESS) {
                        // The copy only happens after successful verification, so a rejected file
                        // never replaces the registered one.
                        CopyLicenseFile(filePath, m_licenseFileName);
                    }

                    return ret;
                }
            } catch (Exception ex) {
                m_wlog.LogErr(ex);
                // Exceptions such as a read or copy failure become OTHER_ERR. The finally block
                // runs after this.
                return E_LICENSE_ERR.OTHER_ERR;
            } finally {
                //ライセンス設定が「USBキー」の場合、コピーしたライセンスファイルを削除。
                //失敗しても関数側でログは出している。
                if (m_licenseData != null && m_licenseData.LicenseType == E_LICENSE_TYPE.USB_DONGLE) {
                    // After a USB-type check the registered file is gone. A later file-type check
                    // without fileName then finds no file and returns OTHER_ERR.
                    RemoveCopyLicenseFile(m_licenseFileName);
                }
            }
        }

        /// <summary>
        /// USBキーライセンスチェック。
        /// </summary>
        /// <returns>エラーコード。</returns>
        private E_LICENSE_ERR CheckUsb() {
            //USBキーライセンス検索。
            var licenseState = m_usbKeyAccessor.GetFeatureState(SA2634_FEATURE_ID);

            //USBキーライセンス未検出。
            if (licenseState == null) {
                // A null state covers both a missing key and a key that lacks this feature id.
                m_wlog.LogErr("USB key is not inserted or the specified Feature ID is not written on USB key.");
                return E_LICENSE_ERR.USB_KEY_ERR;
            }
            // The checks run in this order and the first one that fails decides the result. For
            // example, a license that is both unusable and expired reports NOT_USABLE_ERR.
            if (licenseState.Usable == false) {
                m_wlog.LogErr("License is not available.");
                return E_LICENSE_ERR.NOT_USABLE_ERR;
            }
            if (licenseState.Disabled == true) {
                m_wlog.LogErr("License is disabled.");
                return E_LICENSE_ERR.DISABLED_ERR;
            }
            if (licenseState.Expired == true) {
                m_wlog.LogErr("License has expired.");
                return E_LICENSE_ERR.EXPIRED_ERR;
            }

            return E_LICENSE_ERR.SUCCESS;
        }

        /// <summary>
        /// ライセンスファイルチェック。
        /// </summary>
        /// <returns>エラーコード。</returns>
        private E_LICENSE_ERR CheckFile(string fileName) {
            // The whole file is read as text. Read errors propagate to Check, which turns them
            // into OTHER_ERR.
            var text = System.IO.File.ReadAllText(fileName);

            // Only a Success result goes on to content checks. Expiry is tested before the product
            // code, so an expired license for another product reports EXPIRED_ERR.
            var ret = m_licenseFileManager.ActivateLicense(text);

            var errCode = E_LICENSE_ERR.SUCCESS;

            switch (ret) {
                case eActivateLicenseResult.Success:
                    //ライセンス期限切れ判定。
                    if (m_licenseFileManager.License.IsExpired) {
                        m_wlog.LogErr("License has expired.");
                        errCode = E_LICENSE_ERR.EXPIRED_ERR;
                    }
                    //ライセンス対象製品名判定。
                    else if (m_licenseFileManager.License.Target != TARGET_APP_NAME) {
                        m_wlog.LogErr("Not a covered license.");
                        errCode = E_LICENSE_ERR.MISMATCH_CODE_ERR;
                    } else {
                        errCode = E_LICENSE_ERR.SUCCESS;
                    }
                    break;

                case eActivateLicenseResult.SignatureNotMatch:
                    m_wlog.LogErr($"Authentication failed.(res:{ret})");
                    errCode = E_LICENSE_ERR.SIGNATURE_ERR;
                    break;

                case eActivateLicenseResult.InvalidFormat:
                    m_wlog.LogErr($"The file format is invalid.(res:{ret})");
                    errCode = E_LICENSE_ERR.FORMAT_ERR;
                    break;

                case eActivateLicenseResult.Undefined:
                default:
                    m_wlog.LogErr($"Some other error occurred.(res:{ret})");
                    errCode = E_LICENSE_ERR.OTHER_ERR;
                    break;
            }

            if (errCode != E_LICENSE_ERR.SUCCESS) {
                //エラー時は認証対象ファイル内容を出す。
                m_wlog.LogDbg($"Licence file data ... ");
                // On any failure the full license text goes to the debug log.
                m_wlog.LogDbg(text);
            }

            return errCode;
        }

        /// <summary>
        /// 認証対象ライセンスファイル名取得。
        /// </summary>
        /// <returns>認証対象ライセンスファイル名。</returns>
        private string GetCopyLicenseName() {
            var iniData = App.AppIni;

            // TrimStart removes any leading '.' and '\' characters, so a relative setting such as
            // ".\Settings" becomes "Settings" and lands under the base path, giving
            // AppDataPath\Settings\license.
            var wpath = System.IO.Path.Combine(CGDefine.AppDataPath, iniData.SettingsFolder.TrimStart(new char[] { '.', '\\' }));
            // Only the base directory is tested. If it is missing, the current-app data path is
            // used instead, while the settings subfolder itself is not checked.
            if (!System.IO.Directory.Exists(CGDefine.AppDataPath)) {
                wpath = System.IO.Path.Combine(CGDefine.CurAppDataPath, iniData.SettingsFolder.TrimStart(new char[] { '.', '\\' }));
            }

            var copyFile = System.IO.Path.Combine(wpath, LICENSE_COPY_FILE_NAME);
            return copyFile;
        }

        /// <summary>
        /// ライセンスファイルコピー。
        /// </summary>
        /// <param name="srcFileName">コピー元ファイル名。</param>
        /// <param name="dstFileName">コピー先ファイル名。</param>
        private void CopyLicenseFile(string srcFileName, string dstFileName) {
            // ファイルコピー。
            if (srcFileName != dstFileName) {
                // The copy is skipped only when both path strings are identical, and an existing
                // destination is overwritten.
                System.IO.File.Copy(srcFileName, dstFileName, true);
                m_wlog.LogTrc("Copy license file.(" + srcFileName + " -> " + dstFileName + ")");
            }
        }

        /// <summary>
        /// ライセンスコピーファイル削除。
        /// </summary>
        /// <param name="fileName">削除対象ファイル名。</param>
        /// <returns>true:ファイル削除成功、false:ファイル削除失敗。</returns>
        private bool RemoveCopyLicenseFile(string fileName) {
            try {
                // ファイルがあれば削除。
                if (System.IO.File.Exists(fileName)) {
                    // A missing file counts as success. Delete errors are logged and return false,
                    // which Check does not examine.
                    System.IO.File.Delete(fileName);
                    m_wlog.LogTrc("Delete copy license file.(" + fileName + ")");
                }
                return true;
            } catch (Exception ex) {
                m_wlog.LogErr(ex);
                return false;
            }
        }
    }
}
