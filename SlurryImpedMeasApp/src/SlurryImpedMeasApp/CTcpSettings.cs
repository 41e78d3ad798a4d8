/*
 * Holds TCP/IP connection settings: target address, port and connect, send and receive timeouts,
 * each defaulting to 5000 ms. It provides a copy constructor, a ToString for logs and a
 * field-by-field Compare. IsSet reports whether enough has been filled in to attempt a connection.
 */
using System;
using System.Linq;
using System.Net;

namespace SlurryImpedMeasApp
{
    /// <summary>
    ///TCP/IP接続の設定情報をもつクラス
    /// </summary>
    class CTcpSettings
    {
        #region　メンバ変数宣言

        /// <summary>　IPアドレス </summary>
        public IPAddress IpAddress = IPAddress.Any;
        /// <summary>　ポート番号 </summary>
        public UInt16 Port;
        /// <summary>　接続タイムアウト（ms） </summary>
        public int ConnectTimeoutMs = 5000;
        /// <summary>　送信タイムアウト（ms） </summary>
        public int SendTimeoutMs = 5000;
        /// <summary>　受信タイムアウト（ms） </summary>
        public int ReceiveTimeoutMs = 5000;

        #endregion

        #region "＜コンストラクタ＞"

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CTcpSettings() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">設定情報</param>
        public CTcpSettings(CTcpSettings src)
        {
            // The IPAddress reference is assigned, not rebuilt, so both objects point to the same
            // address instance.
            IpAddress = src.IpAddress;
            Port = src.Port;
            ConnectTimeoutMs = src.ConnectTimeoutMs;
            SendTimeoutMs = src.SendTimeoutMs;
            ReceiveTimeoutMs = src.ReceiveTimeoutMs;
        }

        #endregion

        #region "＜メソッド＞"

        /// <summary>
        /// 文字列形式で出力する
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // The null-conditional call turns a null address into an empty string instead of
            // throwing.
            return "IpAddress=" + IpAddress?.ToString() + 
                    ",Port=" + Port.ToString() +
                    ",ConnectTimeoutMs=" + ConnectTimeoutMs.ToString() +
                    ",SendTimeoutMs=" + SendTimeoutMs.ToString() +
                    ",ReceiveTimeoutMs=" + ReceiveTimeoutMs.ToString();
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="target">比較対象</param>
        /// <returns>一致しない場合は、false</returns>
        public bool Compare(CTcpSettings target)
        {
            // The static Equals accepts nulls on either side and uses IPAddress value equality, so
            // two separately parsed identical addresses match.
            if (Equals(IpAddress, target.IpAddress)
             && (Port == target.Port) 
             && (ConnectTimeoutMs == target.ConnectTimeoutMs)
             && (SendTimeoutMs == target.SendTimeoutMs)
             && (ReceiveTimeoutMs == target.ReceiveTimeoutMs))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 設定完了チェック
        /// </summary>
        /// <returns></returns>
        public bool IsSet()
        {
            // The default settings fail this check, because the address is IPAddress.Any and the
            // port is 0. Send and receive timeouts are not checked.
            return (IpAddress != null) && (IpAddress != IPAddress.Any) && 
                    (Port > 0) && 
                    (ConnectTimeoutMs > 0);
        }
        #endregion
    }
}
