/*
 * Holds serial and dynamic connection settings as plain public fields, with a copy constructor, a
 * ToString for logs and a field-by-field Compare. CSerialSettings carries the full port setup; its
 * defaults are 9600 baud, 8 data bits, one stop bit, parity left at the enum's zero value, RTS
 * off, a 1000 ms timeout and a 64 KiB read buffer. CDynamicSerialSettings keeps only the port name
 * and timeout. It can be built from a full CSerialSettings and compared against one, so a change
 * in only those two values can be detected.
 */
using System.IO.Ports;
using DS.LogSpace;
using GALRALIX.Helper;

namespace SlurryImpedMeasApp
{
    /// <summary>
    ///シリアル接続の設定情報をもつクラス
    /// </summary>
    class CSerialSettings
    {
        #region メンバ変数宣言

        /// <summary>　ポート名 </summary>
        public string PortName;
        /// <summary>　ボーレート </summary>
        public int BaudRate = 9600;
        /// <summary>　データビット </summary>
        public int DataBits = 8;
        /// <summary>　パリティー </summary>
        public Parity ParitySet;
        /// <summary>　ストップビット </summary>
        public StopBits StopBitsSet = StopBits.One;
        /// <summary>　RTS有効 </summary>
        public bool RtsEnable;
        /// <summary>　タイムアウト（ms） </summary>
        public int Timeout = 1000;
        /// <summary>　読込バッファーサイズ </summary>
        public int ReadBufferSize = 1024 * 64;
        /// <summary>　取得した要求結果 </summary>
        public string QueryResult = "";

        #endregion 
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CSerialSettings() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">設定情報</param>
        public CSerialSettings(CSerialSettings src)
        {
            // Copies every field one by one; any new field must be added here, in ToString and in
            // Compare, or copies and comparisons will silently ignore it.
            PortName = src.PortName;
            BaudRate = src.BaudRate;
            DataBits = src.DataBits;
            ParitySet = src.ParitySet;
            StopBitsSet = src.StopBitsSet;
            RtsEnable = src.RtsEnable;
            Timeout = src.Timeout;
            ReadBufferSize = src.ReadBufferSize;
            QueryResult = src.QueryResult;
        }

        #endregion

        #region "＜メソッド＞"

        /// <summary>
        /// 文字列形式で出力する
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // Fields appear in declaration order; a null PortName is concatenated as an empty
            // string, e.g. "PortName=,BaudRate=9600,...".
            return	"PortName=" + PortName +
					",BaudRate=" + BaudRate.ToString() +
					",DataBits=" + DataBits.ToString() +
					",ParitySet=" + ParitySet.ToString() +
					",StopBitsSet=" + StopBitsSet.ToString() +
					",RtsEnable=" + RtsEnable.ToString() +
					",Timeout=" + Timeout.ToString() +
                    ",ReadBufferSize=" + ReadBufferSize.ToString() +
					",QueryReuslt=" + QueryResult;
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="target">比較対象</param>
        /// <returns>一致しない場合は、false</returns>
        public bool Compare(CSerialSettings target)
        {
            // All nine fields must match, including QueryResult. Strings are compared by ordinal
            // value, so "COM3" and "com3" do not match. The target must not be null.
            if ((PortName == target.PortName) &&
                (BaudRate == target.BaudRate) &&
                (DataBits == target.DataBits) &&
                (ParitySet == target.ParitySet) &&
                (StopBitsSet == target.StopBitsSet) &&
                (RtsEnable == target.RtsEnable) &&
                (Timeout == target.Timeout) &&
                (ReadBufferSize == target.ReadBufferSize) &&
                (QueryResult == target.QueryResult))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// シリアル通信の設定情報(動的な情報のみ)
    /// </summary>
    class CDynamicSerialSettings
    {
        /// <summary>　ポート名 </summary>
        public string PortName;
        /// <summary>　タイムアウト（ms） </summary>
        public int Timeout = 1000;

        #region "＜コンストラクタ＞"

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CDynamicSerialSettings() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">設定情報</param>
        public CDynamicSerialSettings(CDynamicSerialSettings src)
        {
            // Copies only the two dynamic fields.
            PortName = src.PortName;
            Timeout = src.Timeout;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">設定情報</param>
        public CDynamicSerialSettings(CSerialSettings src)
        {
            // Takes the port name and timeout from a full serial setup and drops the other fields.
            PortName = src.PortName;
            Timeout = src.Timeout;
        }

        #endregion

        #region "＜メソッド＞"

        /// <summary>
        /// 文字列形式で出力する
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            return "PortName=" + PortName +
                    ",Timeout=" + Timeout.ToString();
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="target">比較対象</param>
        /// <returns>一致しない場合は、false</returns>
        public bool Compare(CSerialSettings target)
        {
            // Only port name and timeout are compared, so a CSerialSettings that differs only in
            // baud rate or parity still matches.
            if ((PortName == target.PortName)
             && (Timeout == target.Timeout))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 
    }
}
