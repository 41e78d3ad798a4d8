/*
 * Wraps the Windows profile (INI) API so callers can read and write typed values by file path,
 * section and key. Strings, ints, booleans, doubles and enums all pass through
 * ReadString/WriteString or ReadInt/WriteInt, which make the path absolute and then call the ANSI
 * kernel32 functions. The typed Read methods catch their exceptions, log them and hand back the
 * caller's default. The Write methods report success as a bool. GetSections and GetEntries read
 * the file as plain text, line by line, to list section names and key names. All errors go through
 * one static log callback shared by the whole class, which SetCallbackLogOutput can replace.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GALRALIX.Helper {
/**
 *	@brief	CRwIni
 */
public class CRwIni {
    /// <summary>
    /// Invariant culture keeps the decimal separator a '.' both when WriteDouble formats and when
    /// ReadDouble parses, so a file written under one locale reads back the same under another;
    /// e.g. 0.25 is always stored as "0.250000" with the default F6 format.
    /// </summary>
    static readonly System.Globalization.CultureInfo DEF_CULTURE = System.Globalization.CultureInfo.InvariantCulture;
    #region Win32 API

    /// <summary>Windows API - Retrieves a string from the specified section in an initialization file.</summary>
    /// <param name="strCAppName"></param>
    /// <param name="strCKeyName"></param>
    /// <param name="strCDefault"></param>
    /// <param name="strBufValue"></param>
    /// <param name="unSize"></param>
    /// <param name="strCFilePath"></param>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Unicode)]
    public static extern UInt32 GetPrivateProfileStringW(
        string strCAppName,
        string strCKeyName,
        string strCDefault,
        System.Text.StringBuilder strBufValue,
        UInt32 unSize,
        string strCFilePath
        );
    /// <summary>
    /// With CharSet.Ansi and no EntryPoint the runtime binds this name to the ANSI export, and
    /// ReadString reads through this form, so text is converted using the system ANSI code page.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Ansi)]
    public static extern UInt32 GetPrivateProfileString(
        string strCAppName,
        string strCKeyName,
        string strCDefault,
        System.Text.StringBuilder strBufValue,
        UInt32 unSize,
        string strCFilePath
        );
    /// <summary>
    /// Same ANSI entry point but filling a raw byte buffer, which leaves decoding the bytes to the
    /// caller instead of the marshaler's ANSI-to-string conversion.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Ansi, EntryPoint="GetPrivateProfileStringA")]
    public static extern UInt32 GetPrivateProfileStringByByteArray(
        string strCAppName,
        string strCKeyName,
        string strCDefault,
        byte[] byBufValue,
        UInt32 unSize,
        string strCFilePath
        );

    /// <summary>Windows API - Retrieves an integer associated with a key in the specified section of an initialization file.</summary>
    /// <param name="strCAppName"></param>
    /// <param name="strCKeyName"></param>
    /// <param name="nDefault"></param>
    /// <param name="strCFilePath"></param>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Ansi)]
    public static extern UInt32 GetPrivateProfileInt(
        string strCAppName,
        string strCKeyName,
        Int32  nDefault,
        string strCFilePath
        );

    /// <summary>Windows API - Copies a string into the specified section of an initialization file.</summary>
    /// <param name="strCAppName"></param>
    /// <param name="strCKeyName"></param>
    /// <param name="strCString"></param>
    /// <param name="strCFilePath"></param>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Ansi)]
    public static extern UInt32 WritePrivateProfileString(
        string strCAppName,
        string strCKeyName,
        string strCString,
        string strCFilePath
        );

    /// <summary>Windows API - Retrieves an integer associated with a key in the specified section of an initialization file.</summary>
    /// <param name="strCAppName"></param>
    /// <param name="strCKeyName"></param>
    /// <param name="nDefault"></param>
    /// <param name="strCFilePath"></param>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Unicode)]
    public static extern UInt32 GetPrivateProfileIntW(
        string strCAppName,
        string strCKeyName,
        Int32  nDefault,
        string strCFilePath
        );

    /// <summary>Windows API - Copies a string into the specified section of an initialization file.</summary>
    /// <param name="strCAppName"></param>
    /// <param name="strCKeyName"></param>
    /// <param name="strCString"></param>
    /// <param name="strCFilePath"></param>
    [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Unicode)]
    public static extern UInt32 WritePrivateProfileStringW(
        string strCAppName,
        string strCKeyName,
        string strCString,
        string strCFilePath
        );

    #endregion
    /// <summary>
    /// Module name that LogError passes to the log callback on every error report.
    /// </summary>
    private const string    LOG_MOD_NAME = "CRwIni";
    #region Constructor
    /**
     *	@brief	Constructor
     */
    public CRwIni()
    {
    }
    #endregion

    #region Utility Method - Public Static

    /// <summary>iniファイル情報：文字列型情報読み取り</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="strDef">デフォルト時文字列</param>
    /// <returns>対象メンバー値(string型)</returns>
    public static string ReadString(string strFilePath, string strSec, string strKey, string strDef)
    {
        // The capacity of 1024 is passed to the API as the buffer size, so a longer value comes
        // back cut short by the API rather than failing.
        System.Text.StringBuilder tSb = new System.Text.StringBuilder(1024);
        string                    strRslt   = strDef;
        try {
            // The profile API searches the Windows directory when given a bare file name, so a
            // relative path is first made absolute against the process's current directory.
            string tPath=Path.GetFullPath(strFilePath);
            // When the section or key is absent, the API copies strDef into the buffer, so the
            // default arrives by the same route as a stored value and is trimmed the same way.
            GetPrivateProfileString(
                        strSec,
                        strKey,
                        strDef,
                        tSb,
                        (uint)tSb.Capacity,
                        tPath
                        );
            // データ返却
            strRslt = tSb.ToString().Trim();
        }
        catch( Exception ex )  {
            // Only exceptions, such as an invalid path rejected by GetFullPath, land here; strRslt
            // still holds the untrimmed strDef at that point.
            LogError(LOG_MOD_NAME, "ReadString", "Failed load GetPrivateProfileString() API function. <{0}>", ex.Message);
        }
        return strRslt;
    }

    /// <summary>iniファイル情報：文字列型情報書き込み</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="strValue">対象メンバー値(文字列型)</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool WriteString(string strFilePath, string strSec, string strKey, string strValue)
    {
        bool blRslt=false;
        try {
            // Made absolute for the same reason as in ReadString.
            string tPath=Path.GetFullPath(strFilePath);
            // A nonzero return means the API wrote the entry; under the Win32 contract, a null
            // strKey removes the whole section and a null strValue removes just that key.
            uint ret=WritePrivateProfileString(strSec,strKey,strValue,tPath);
            if (ret!=0) {
                blRslt=true;
            }
            else {
                // Reached only on a zero return; the error code, section, key and path are logged
                // and the method returns false.
                uint le=CKernel32.GetLastError();
                LogError(LOG_MOD_NAME, "WriteString", "Failed WritePrivateProfileString() API function. (LastError:{0}) [{1}] <{2}> ({3})", le, strSec, strKey, strFilePath);
            }
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "WriteString", "Failed WritePrivateProfileString() API function. <{0}>", ex.Message);
        }
        return blRslt;
    }

    /// <summary>iniファイル情報：INT型情報読み取り</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="nDefault">文字列型情報書き込み時対象メンバー値(INT型)</param>
    /// <returns>対象メンバー値(INT型)</returns>
    public static int ReadInt(string strFilePath, string strSec, string strKey, int nDefault)
    {
        // Starts as the default so that an exception still returns nDefault.
        int    nRslt = nDefault;
        try {
            string tPath = Path.GetFullPath(strFilePath);
            // The API returns nDefault when the key is missing, and the unsigned result is cast
            // back to int so that a negative default survives; e.g. nDefault -1 comes back as
            // 0xFFFFFFFF and casts back to -1 in the default unchecked context.
            nRslt = (int)GetPrivateProfileInt(strSec, strKey, nDefault, tPath);
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "ReadInt", "Failed load GetPrivateProfileInt() API function. <{0}>", ex.Message);
        }
        return nRslt;
    }


    /// <summary>iniファイル情報：INT型情報書き込み</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="nValue">対象メンバー値</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool WriteInt(string strFilePath, string strSec, string strKey, int nValue)
    {
        bool blRslt=false;
        try {
            string tPath = Path.GetFullPath(strFilePath);
            // The int is stored as decimal text, which GetPrivateProfileInt in ReadInt parses
            // back.
            UInt32 ret=WritePrivateProfileString(strSec,strKey,nValue.ToString(),tPath);
            if (ret!=0) {
                blRslt=true;
            }
            else {
                uint le=CKernel32.GetLastError();
                LogError(LOG_MOD_NAME, "WriteInt", "Failed load WritePrivateProfileString() API function. last error:<{0}>",le);
            }
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "WriteInt", "Failed load WritePrivateProfileString() API function. <{0}>", ex.Message);
        }
        return blRslt;
    }

    /// <summary>iniファイル情報：bool型情報読み取り</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="flagDefault">デフォルト時対象メンバー値</param>
    /// <returns>対象メンバー値(bool型)</returns>
    public static bool ReadBoolean(string strFilePath, string strSec, string strKey, bool flagDefault)
    {
        bool    flagRslt = flagDefault;
        int        nRslt = 0;
        // The default goes in as 0 or 1, so a missing key gives back flagDefault unchanged.
        nRslt = ReadInt(strFilePath, strSec, strKey,Convert.ToInt32(flagDefault));
        try {
            // Any nonzero integer maps to true; e.g. a stored 2 reads as true and a stored 0 as
            // false.
            flagRslt = Convert.ToBoolean(nRslt);
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "ReadBoolean", "Failed Convert. <{0}>", ex.Message);
        }
        return flagRslt;
    }

    /// <summary>iniファイル情報：bool型情報上書き</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="flagValue">対象メンバー値</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool WriteBoolean(string strFilePath, string strSec, string strKey, bool flagValue)
    {
        // Stored as 1 or 0 through WriteInt, the form that ReadBoolean reads back.
        return WriteInt(strFilePath, strSec, strKey,Convert.ToInt32(flagValue));
    }

    /// <summary>iniファイル情報：double型情報読み取り<br/></summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="dDefault">デフォルト時対象メンバー値(double型)</param>
    /// <returns>対象メンバー値(double型)</returns>
    public static double ReadDouble(string strFilePath, string strSec, string strKey, double dDefault)
    {
        double  dRslt = dDefault;
        string  tsRslt;
        // The default is turned into text first (2.5 becomes "2.500000"), so a missing key yields
        // a string that parses straight back to the default.
        tsRslt = ReadString(strFilePath, strSec, strKey, dDefault.ToString("F6", DEF_CULTURE));
        try {
            // Text that does not parse, e.g. "abc" or an empty value, throws here and leaves dRslt
            // at dDefault.
            dRslt = double.Parse(tsRslt,DEF_CULTURE);
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "ReadDouble", "Failed Convert. <{0}>", ex.Message);
        }
        return dRslt;
    }

    /// <summary>iniファイル情報：double型情報書き込み</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="dValue">対象メンバー値(double型)</param>
    /// <param name="format">書式</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool WriteDouble(string strFilePath, string strSec, string strKey, double dValue,string format="F6")
    {
        // format defaults to F6, six fixed decimals, so finer values are rounded on write; e.g.
        // 0.0000004 is stored as "0.000000".
        return WriteString(strFilePath, strSec, strKey,dValue.ToString(format,DEF_CULTURE));
    }
    #endregion

    #region Utility Method Public Static

    /// <summary>iniファイル情報：Enum型情報読み取り</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="tDefault">デフォルト時の対象メンバー値</param>
    /// <returns>対象メンバー値(Enum型)</returns>
    public static T ReadEnum<T>(string strFilePath, string strSec, string strKey, T tDefault)
        where T : Enum
    {
        T eRslt = tDefault;
        try {
            // The default enum is converted to int through dynamic to serve as the API default, so
            // a missing key comes back as the default's own number.
            int nRslt=ReadInt(strFilePath, strSec, strKey,(int)(dynamic)tDefault);
            // Numbers that are not defined in T keep the default; e.g. a stored 7 for an enum with
            // members 0 to 2 returns tDefault. Enum.IsDefined throws when T's underlying type is
            // not int, and the catch then also returns tDefault.
            if (Enum.IsDefined(typeof(T), nRslt)) {
                eRslt=(T)(dynamic)nRslt;
            }
        }
        catch( Exception ex ){
            LogError(LOG_MOD_NAME, "ReadEnum", "Failed load GetPrivateProfileInt() API function. <{0}>", ex.Message);
        }
        return eRslt;
    }

    /// <summary>iniファイル情報：Enum型情報書き込み</summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <param name="tValue">対象メンバー値</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool WriteEnum<T>(string strFilePath, string strSec, string strKey, T tValue)
        where T : Enum
    {
        // Stored as its underlying integer, which ReadEnum checks with Enum.IsDefined when reading
        // it back.
        int nValue=(int)(dynamic)tValue;
        return WriteInt(strFilePath, strSec, strKey,nValue);
    }

    /// <summary>セクション情報取得</summary>
    /// <param name="strFilePath"></param>
    /// <returns>セクション情報</returns>
    public static string[] GetSections(string strFilePath) {
        // Stays null, not an empty array, when the file has no section lines or cannot be opened.
        string[]	sRslt = null;
        List<string> lstSecs=new List<string>();
        try {
            // Read as plain text with StreamReader's default encoding detection, UTF-8 unless a
            // byte order mark says otherwise, rather than through the profile API.
            using (TextReader txR = new StreamReader(strFilePath)) {
            string tmpLine = "";
            while ((tmpLine = txR.ReadLine()) != null)
            {
                tmpLine.ToUpper();
                tmpLine = tmpLine.Trim();
                if ("" == tmpLine)       { continue; }
                if (';' == tmpLine[0])     { continue; }        // ';'ではじまる行はコメント
                tmpLine = tmpLine.Trim();                        // 前後の TAB / SPACE を削除
                if ("" == tmpLine)       { continue; }
                // 行先頭の文字列が'['か調べる
                if ('[' == tmpLine[0]) {
                    // Strips every leading '[' and trailing ']', so "[Meas]" gives "Meas"; names
                    // keep the case written in the file.
                    tmpLine = tmpLine.TrimStart(new char[] { '[' });
                    tmpLine = tmpLine.TrimEnd(new char[] { ']' });
                    lstSecs.Add(tmpLine);
                }
            }
            }
        }
        catch (Exception ex) {
            LogError(LOG_MOD_NAME, "GetSections", "catch error <{0}>", ex.Message);
        }
        if (0<lstSecs.Count) {
            sRslt =new string[lstSecs.Count];
            for (int i=0; i<lstSecs.Count; i++) {
                sRslt[i] = lstSecs[i];
            }
        }
        return sRslt;
    }

    /// <summary>エントリー情報取得</summary>
    /// <param name="strFilePath"></param>
    /// <param name="strSec"></param>
    /// <returns></returns>
    public static string[] GetEntries(string strFilePath,string strSec) {
        string[]		sRslt = null;
        string[]		sWk = null;
        List<string>	lstEntries=new List<string>();
        // Becomes true once the requested section header has been seen; before that, lines other
        // than headers are ignored.
        bool			fCheck=false;
        // Uppercased before the try block, so a null strSec throws NullReferenceException to the
        // caller instead of being logged.
        strSec= strSec.ToUpper();
        try {
            using (TextReader txR = new StreamReader(strFilePath)) {
            string tmpLine = "";
            while ((tmpLine = txR.ReadLine()) != null)
            {
                tmpLine.ToUpper();
                tmpLine = tmpLine.Trim();
                if ("" == tmpLine)       { continue; }
                if (';' == tmpLine[0])     { continue; }        // ';'ではじまる行はコメント
                tmpLine = tmpLine.Trim();                        // 前後の TAB / SPACE を削除
                if ("" == tmpLine)       { continue; }
                if (!fCheck) {
                    // 行先頭の文字列が'['か調べる
                    if ('[' == tmpLine[0]) {
                        tmpLine = tmpLine.TrimStart(new char[] { '[' });
                        tmpLine = tmpLine.TrimEnd(new char[] { ']' });
                        // Both sides are compared in upper case, so the section match ignores
                        // case; e.g. "meas" matches "[Meas]".
                        if (strSec==tmpLine.ToUpper()) {
                            fCheck=true;
                        }
                        // A header line is never itself an entry, whether or not it matched.
                        continue;
                    }
                }
                else {
                    // 行先頭の文字列が'['なら終了
                    if ('[' == tmpLine[0]) {
                        // The next header ends the search, so if a section appears twice only its
                        // first occurrence is listed.
                        break;
                    }
                    // エントリー情報取得
                    sWk=tmpLine.Split(new char[]{'='});
                    if (sWk.Length>0) {
                        // Keys ending in '_' are left out; e.g. section lines "Freq=100" and
                        // "Tmp_=1" give just "Freq".
                        if (!sWk[0].EndsWith("_")) {
                            lstEntries.Add(sWk[0]);
                        }
                    }
                }
            }
            }
        }
        catch (Exception ex) {
            LogError(LOG_MOD_NAME, "GetSections", "catch error <{0}>", ex.Message);
        }
        // Null, not an empty array, when the section is missing or has no listed keys.
        if (0<lstEntries.Count) {
            sRslt =new string[lstEntries.Count];
            for (int i=0; i<lstEntries.Count; i++) {
                sRslt[i] = lstEntries[i];
            }
        }
        return sRslt;
    }

    /// <summary>キー存在チェック<br/>
    /// 概要　　：iniファイルの情報確認インターフェースです。<br/>
    /// 　　　　　対象パス及び対象セクションキーの存在確認を行います。<br/>
    /// </summary>
    /// <param name="strFilePath">得対象iniファイルパス</param>
    /// <param name="strSec">対象セクション</param>
    /// <param name="strKey">対象キー</param>
    /// <returns>true : 成功、false : 失敗</returns>
    public static bool IsExistKey(string strFilePath, string strSec, string strKey)
    {
        // Two different defaults detect whether the key exists. A missing key returns each
        // default, so the two results differ ("0" against "1"). An existing key returns its stored
        // value both times, e.g. Gain=5 gives "5" and "5", so the results match.
        string  strDef0="0";
        string  strDef1="1";
        string  strRslt0;
        string  strRslt1;

        //文字列読み込み
        strRslt0=ReadString(strFilePath, strSec, strKey, strDef0);

        //文字列読み込み
        strRslt1=ReadString(strFilePath, strSec, strKey, strDef1);

        if(strRslt0==strRslt1) return true;
        else return false;

    }
    /**
     *	@brief	エラーログを出力する
     *	@param	strModName		: SYM名
     *	@param	strFuncName		: 関数名
     *	@param	strFormat		: ログ出力文字列のOutputString用フォーマット
     *	@param	objArgs			: ログ出力文字列のOutputString用Format
     *	@return	なし
     */
    private static void LogError(string strModName, string strFuncName, string strFormat, params object[] objArgs)
    {
        // With the callback set to null nothing is logged. Otherwise the formatted message is sent
        // with LOG_MOD_NAME, the file name literal and -1 in place of a line number.
        if (m_callbackLogOutput != null) {
            m_callbackLogOutput(LOG_MOD_NAME, string.Format(strFormat, objArgs),"CRwIni.cs",-1,strFuncName);
        }
    }
    //  ログ出力コールバック
    private static Action<string,string,string,int,string>	m_callbackLogOutput=(module,message,file,line,method)=>{
        // Default sink until SetCallbackLogOutput replaces it: one console line with a local
        // timestamp to the millisecond, the module, the method and the message; file and line are
        // not printed.
        Console.WriteLine("{0}, {1}, {2}, {3}",DateTime.Now.ToString("yyyy/MM/dd, HH:mm:ss.fff"),module,method,message);
    };
    //  コールバックメソッド設定
    public static void SetCallbackLogOutput(Action<string,string,string,int,string> action)
    {
        // The field is static, so this replaces the sink for every CRwIni method at once; passing
        // null turns logging off.
        m_callbackLogOutput =   action;
    }
    #endregion
}
}
