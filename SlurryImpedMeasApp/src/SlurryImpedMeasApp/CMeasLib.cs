/*
 * Command messages and communication error codes for instrument control, plus three contracts:
 * ICommControl for sending and receiving strings on an open port, ICommControl<S> for opening with
 * port info of type S, and ICommLib for search, open, close and send/receive over generic types.
 */
using System.Collections.Generic;
using TaskCtrl;
using VariableSpace;

namespace SlurryImpedMeasApp
{
#region 列挙体

    /// <summary>測定実行可制御メッセージ</summary>
    public enum E_DEV_MSG
    {
        NON,
        CHKFIRST,
        SET,
        CHKSET,
        MEAS,
        MEASSTOP,
        ABORT,
        CALIB_HICD,
        CALIB_RM,
        CALIB_VM,
        CALIB_RVS,
        CALIB_END
    }

    /// <summary>通信エラー</summary>
    public enum E_ERR_COMM
    {
            /// <summary>
            /// NONE is 0, so the default value means no error; the remaining members name failure
            /// points from port search through send and receive.
            /// </summary>
            NONE
        ,   PROG_ERR
        ,   NOT_FOUND_PORT
        ,   CHKEC_DEVICE_FAILED
        ,   CONNECT_FAILED
        ,   SEND_FAILED
        ,   SEND_TIMEOUT
        ,   RECV_FAILED
        ,   RECV_TIMEOUT
        ,   RECV_STOP
        ,   NOT_OPEN_PORT
    }

#endregion
    
#region IF定義

    /// <summary>LCRメータ制御用</summary>
    internal interface ICommControl
    {
        /// <summary>最後に発生したエラー番号置き場</summary>
        E_ERR_COMM LastErrCode { get; }

        /// <summary>通信中ならbreakにしてポートクローズ</summary>
        bool PortClose();

        /// <returns>ポートオープンしたかどうか</returns>
        bool IsPortOpen();

        /// <param name="data">送信文字列</param>
        bool Send(string data);

        bool Receive(out string data);

        /// <param name="sendData">送信データ</param>
        /// <param name="receiveData">受信データ</param>
        /// <param name="timeoutMs">タイムアウト時間(ms)</param>
        /// <returns>正常:true エラー:false</returns>
        bool SendAndReceive(string sendData, out string receiveData, long timeoutMs = -1);

        void StopReceive(bool isStop, string stopSendCmd);
    }

    /// <summary>コントロール制御用</summary>
    internal interface ICommControl<S>
    {
        /// <summary>通信で使用するポート情報</summary>
        S ConnPortInfo { get; }

        /// <returns>true:接続成功 false:失敗</returns>
        bool PortOpen( S portInfo );
    }

    /// <summary>通信制御ライブラリ</summary>
    internal interface ICommLib<A, S, C>
    {
        /// <summary>
        /// Search returns a list of A items for a condition, Open takes connection info of type S,
        /// and Send and Receive exchange commands of type C, so one implementation fixes all three
        /// types.
        /// </summary>
        List<A> Search( ICommSearchCondition condition );
        bool Open( S connectInfo );
        void Close();
        bool IsOpen();
        bool Send( C command );
        bool Receive( out C result );
    }

#endregion
}
