/*
 * Shared helpers built on the settings objects held by App. GetSettingXmlFilePath turns a screen
 * type into the full path of its XML settings file. The two initialize methods reset groups of
 * settings objects, write each one to the path from that method, then restart the application. The
 * remaining methods wrap resource lookup, CSV quoting, an offline license check and clearing the
 * main page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

using DS.Tools;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 共通機能クラス
    /// </summary>
    class CGFunc
    {
        #region 設定ファイルのパスを取得

        /// <summary>
        /// 対象画面の設定ファイルのパスを取得する
        /// </summary>
        /// <param name="eScreen"></param>
        /// <returns></returns>
        public static string GetSettingXmlFilePath( E_SCREEN_TYPE eScreen )
        {
            // アプリケーション全体共通
            CAppIni appini = App.AppIni;
            // Without App.AppIni there is no settings folder, so an empty string is returned, the
            // same as for an unmapped screen type.
            if ( appini == null ) {
                return string.Empty;
            }

            string strFileName = "";
            switch ( eScreen ) {
                case E_SCREEN_TYPE.PAGE_MEAS:     // 測定タブ画面
                    strFileName = CGDefine.SETTINGS_XML_MEAS;
                    break;
                case E_SCREEN_TYPE.PAGE_ANA:      // 解析タブ画面
                    strFileName = CGDefine.SETTINGS_XML_ANA;
                    break;
                case E_SCREEN_TYPE.PAGE_VIEW:     // ビュアータブ画面
                    strFileName = CGDefine.SETTINGS_XML_VIEWER;
                    break;
                case E_SCREEN_TYPE.SETTING:         // 測定条件設定画面
                    strFileName = CGDefine.SETTINGS_XML_SETUP;
                    break;
                case E_SCREEN_TYPE.CALIB:  // キャリブレーション設定画面
                    strFileName = CGDefine.SETTINGS_XML_CALIBRATION;
                    break;
                case E_SCREEN_TYPE.APP_SETTING:       // アプリケーション設定画面
                    strFileName = CGDefine.SETTINGS_XML_APP_SETUP;
                    break;
                case E_SCREEN_TYPE.COMM_SETTING:      // 通信設定画面
                    strFileName = CGDefine.SETTINGS_XML_COMM_SETUP;
                    break;
                case E_SCREEN_TYPE.MANAGER:           // 制御データ設定画面
                    strFileName = CGDefine.SETTINGS_XML_MANAGER;
                    break;
                case E_SCREEN_TYPE.MAIN:       // メイン画面
                    strFileName = CGDefine.SETTINGS_XML_MAIN;
                    break;
                case E_SCREEN_TYPE.LICENSE:     // ライセンス
                    strFileName = CGDefine.SETTINGS_XML_LICENSE;
                    break;
                case E_SCREEN_TYPE.PRESETLIST:       // 条件プリセット
                    strFileName = CGDefine.SETTINGS_XML_PRESETLIST;
                    break;
                default:
                    return string.Empty;
            }

            // TrimStart removes every leading '.' and '\' character, so the default ".\Settings"
            // becomes "Settings"; E_SCREEN_TYPE.SETTING then gives
            // AppDataPath\Settings\SetupSettings.xml.
            string strAppDataPath = Path.Combine(CGDefine.AppDataPath, appini.SettingsFolder.TrimStart(new char[] { '.', '\\' }));
            // Only the common data folder itself is tested. If it exists, the path is used even
            // when its settings subfolder does not; otherwise the same relative folder is placed
            // under CurAppDataPath.
            if ( !Directory.Exists( CGDefine.AppDataPath ) ) {
                strAppDataPath = Path.Combine( CGDefine.CurAppDataPath, appini.SettingsFolder.TrimStart( new char[] { '.', '\\' } ) );
            }

            return Path.Combine( strAppDataPath, strFileName );
        }
        #endregion

        #region リソース情報のテキストを取得

        public static string GetResourceDictionaryString(string keyName)
        {
            // The indexer gives null for a missing key and the as cast gives null for a non-string
            // resource; both end up as an empty string.
            string result = System.Windows.Application.Current.Resources[keyName] as string;

            return result == null ? "" : result;
        }

        #endregion

        /// <summary>
        /// Wraps in double quotes; quotes inside the string are doubled, which the csv reader turns
        /// back into one.
        /// </summary>
        public static string Quote( string str )
        {
            // A null string gives just two quote characters; a"b becomes "a""b" once the outer
            // quotes are added.
            return "\"" + str?.Replace("\"", "\"\"") + "\"";
        }

        #region 測定条件初期化

        /// <summary>
        /// 測定条件の初期化
        /// </summary>
        public static void InitializeMeasureConditions()
        {
            // Keys are the data objects themselves, so Add throws if two of these App members
            // return the same instance.
            Dictionary<IDataCommon, string> dicInitialize = new Dictionary<IDataCommon, string>();
            dicInitialize.Add( App.MeasSetupData, GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING) );
            // ModeInfo, MatInfo and SaveIn each write to the same measurement-page file path, one
            // after another.
            dicInitialize.Add( App.PageMeasSetting.ModeInfo, GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_MEAS) );
            dicInitialize.Add( App.PageMeasSetting.MatInfo, GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_MEAS) );
            dicInitialize.Add( App.PageMeasSetting.SaveIn, GetSettingXmlFilePath(E_SCREEN_TYPE.PAGE_MEAS) );

            // Every object is reset and written before the restart, so the new process reads the
            // defaults from disk.
            foreach ( KeyValuePair<IDataCommon, string> item in dicInitialize ) {
                // 初期化
                item.Key.Initialize();
                // XMLファイル更新
                item.Key.WriteXml( item.Value );
            }

            // Restart the application.
            App.RestartApplication();
        }

        /// <summary>
        /// 設定ファイルをすべて初期化する
        /// </summary>
        public static void InitializeAllSettings()
        {
            // Covers eight settings objects; the manager, license and preset list files that
            // GetSettingXmlFilePath can also locate are not reset here.
            Dictionary<IDataCommon, string> dicInitialize = new Dictionary<IDataCommon, string>();
            dicInitialize.Add( App.MeasSetupData,          GetSettingXmlFilePath( E_SCREEN_TYPE.SETTING          ) );  // 測定条件設定
            dicInitialize.Add( App.CalibData,              GetSettingXmlFilePath( E_SCREEN_TYPE.CALIB            ) );  // キャリブレーション設定
            dicInitialize.Add( App.AppSettingsData,        GetSettingXmlFilePath( E_SCREEN_TYPE.APP_SETTING      ) );  // アプリケーション設定
            dicInitialize.Add( App.CommunicationSettingsData, GetSettingXmlFilePath( E_SCREEN_TYPE.COMM_SETTING  ) );  // 通信設定
            dicInitialize.Add( App.MainSettingData,        GetSettingXmlFilePath( E_SCREEN_TYPE.MAIN             ) );  // メイン画面設定
            dicInitialize.Add( App.PageMeasSetting,        GetSettingXmlFilePath( E_SCREEN_TYPE.PAGE_MEAS        ) );  // 測定画面設定
            dicInitialize.Add( App.PageAnalysisSetting,    GetSettingXmlFilePath( E_SCREEN_TYPE.PAGE_ANA         ) );  // 解析画面設定
            dicInitialize.Add( App.PageViewerSetting,      GetSettingXmlFilePath( E_SCREEN_TYPE.PAGE_VIEW        ) );  // ビュアー画面設定

            foreach ( KeyValuePair<IDataCommon, string> item in dicInitialize ) {
                // 初期化
                item.Key.Initialize();
                // XMLファイル更新
                item.Key.WriteXml( item.Value );
            }

            // Restart the application.
            App.RestartApplicationAllDataClear();
        }

        #endregion

        #region ライセンスチェック

        /// <summary>
        /// ライセンスチェックを行う
        /// 通信は呼び出し側で行うことを前提としているので、CLicenseManager.Check()をNullで呼ぶ
        /// </summary>
        ///<param name="errCd">エラーコード</param>
        public static Boolean CheckLicense( out E_LICENSE_ERR errCd )
        {
            Boolean ret = false;
            CLicenseManager licenseMgr = CLicenseManager.GetInstance();
            errCd = licenseMgr.Check( null, "", false );  // ここで通信は行わない
            // errCd is always set from Check, and the method returns true only for
            // E_LICENSE_ERR.SUCCESS.
            if ( errCd != E_LICENSE_ERR.SUCCESS )
            {
                // エラーの場合
                ret = false;
            }
            else
            {
                // 正常の場合
                ret = true;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// 変数の初期化
        /// </summary>
        public static void InitMainPage()
        {
            // Delegates to the main window, so App.TopWindow must exist when this is called.
            App.TopWindow.ClearPage();
        }
    }
}
