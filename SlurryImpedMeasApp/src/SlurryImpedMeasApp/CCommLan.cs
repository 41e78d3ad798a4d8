/*
 * Talks to a device over TCP in text lines, implementing the same interfaces as CCommCtrlUSB and
 * reporting failures through LastErrCode in the same way. PortOpen stores the settings, and
 * TcpConnect replaces any existing client with a new TcpClient whose connect is bounded by
 * ConnectTimeoutMs. Send writes the text followed by CR LF. Receive reads one byte at a time,
 * drops CR, and returns the collected text when LF arrives or fails when its timeout passes.
 * SendAndReceive sends once, then repeats short line reads until it gets a non-empty line, an
 * error, a stop request from StopReceive or the overall timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// TCP/LANデバイスの通信コントロールクラス.
    /// </summary>
    class CCommLan : ICommControl, ICommControl<CTcpSettings>
    {
        // 通信ログ.
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// 最終エラー情報取得プロパティ.
        /// </summary>
        public E_ERR_COMM LastErrCode { get; private set; }

        // 接続情報.
        private CTcpSettings m_settings;

        // 通信ライブラリ.
        private TcpClient m_sock;
        /// <summary>
        /// Stream of m_sock. It is created in TcpConnect, disposed and set to null in
        /// TcpDisconnect, and used directly by Send and Receive.
        /// </summary>
        private NetworkStream m_stream;

        // 受信ストップ情報.
        private volatile bool m_isStopReceive = false;

        /// <summary>確立した接続先の情報.</summary>
        /// <remarks>
        /// 未接続の場合は接続先情報はNULL.
        /// </remarks>
        public CTcpSettings ConnPortInfo { get { return m_settings; } }

        /// <summary>受信ストップ時に送信するコマンド.</summary>
        private string m_stopSendCmd = "";

        // SendAndReceive時の単一受信(LFを検出するまで受信し続ける)タイムアウト時間(ms)
        private int INTERNAL_RECEIVE_TIMEOUT_MS = 2000;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CCommLan()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger">ロガー</param>
        public CCommLan(ILocalLog logger)
        {
            if (logger == null) throw new ArgumentNullException("logger is NULL.");

            string className = this.GetType().Name;
            try
            {
                // ローカルログ作成
                m_wlog = new CLocalLogWrapper(
                    className,
                    new E_LOG_ID[] { E_LOG_ID.APP });

                // No socket is created here; it exists only after PortOpen connects, so only
                // logging and the error code are prepared.
                ClearLastErrCode();
            }
            catch (Exception e)
            {
                // Logs through the passed logger because m_wlog may not exist yet, then rethrows.
                logger.Err(className, e);
                throw;
            }
        }

        /// <summary>
        /// TCP/IP通信ポートを開く.
        /// </summary>
        /// <param name="portInfo">接続先情報.</param>
        /// <returns>true:接続成功, false:接続失敗.</returns>
        public Boolean PortOpen(CTcpSettings portInfo)
        {
            try
            {
                // 通信条件のコピーと保持.
                // 再接続するため接続失敗時もコピーしておく.
                m_settings = new CTcpSettings(portInfo);

                ClearLastErrCode();
                ClearStop();

                // IsSet decides whether the address and port are usable; failing it counts as a
                // program error, not a connect failure.
                if (!portInfo.IsSet())
                {
                    m_wlog?.LogErr("Not set connect parameters.");
                    this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                    return false;
                }

                // TcpConnect reads its timeouts from m_settings, so the settings must be stored
                // before this call. It sets CONNECT_FAILED itself, so false passes through with
                // that code.
                if (TcpConnect(portInfo.IpAddress, portInfo.Port) == false)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                return false;
            }
        }

        /// <summary>
        /// TCP/IP通信ポートを閉じる
        /// </summary>
        /// <returns>true:切断成功, false:切断失敗.</returns>
        public Boolean PortClose()
        {
            return TcpDisconnect();
        }

        /// <summary>
        /// TCP/IP通信ポートが開いているかどうかを確認する.
        /// </summary>
        /// <returns>true:ポートが開いてる, false:ポートが開いていない.</returns>
        public bool IsPortOpen()
        {
            try
            {
                // Connected reflects only the last socket operation, so the socket is also polled
                // for up to 1000 microseconds. A socket that reports readable with zero bytes
                // available has been closed by the peer.
                if (m_sock != null && m_sock.Client != null && m_sock.Client.Connected)
                {
                    bool readable = m_sock.Client.Poll(1000, SelectMode.SelectRead);
                    bool noDataAvailable = (m_sock.Client.Available == 0);
                    if (readable && noDataAvailable)
                    {
                        // The connection has been closed
                        return false;
                    }
                    else
                    {
                        // Readable with data waiting, or not readable at all, both count as open.
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
            }
            // Reached when the client or its socket is missing or not connected, and after an
            // exception.
            return false;
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="data">制御コードに挟まれていないデータ</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        /// <remarks>
        /// 送信成功(送信バッファに出力されたか)したかどうかの戻り値を返す.
        /// </remarks>
        public Boolean Send(string data)
        {
            try
            {
                // 送信改行文字に CR+LFを追加.
                Byte[] buf = Encoding.Default.GetBytes(data + "\r\n");
                // The whole buffer goes out in one write; WriteTimeout, set in TcpConnect, bounds
                // a stalled write, which then surfaces as an IOException.
                m_stream.Write(buf, 0, buf.Length);
            }
            catch (IOException e)
            {
                m_wlog?.LogErr("Send failed. (Host disconnected. (" + e.Message + "))");
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }
            catch (ObjectDisposedException e)
            {
                m_wlog?.LogErr("Send failed. (NetworkStream closed or read error. (" + e.Message + "))");
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }

            // Send does not clear LastErrCode, so after a success a code from an earlier failure
            // remains; SendAndReceive clears it before calling.
            return true;
        }

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="data">受信データ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        public Boolean Receive(out string data)
        {
            bool timeout = false;
            // Reads one line within the configured receive timeout.
            bool isRet = Receive(out data, m_settings.ReceiveTimeoutMs, out timeout);
            // The inner overload sets no error code on timeout, so RECV_TIMEOUT is set here; its
            // other failures already carry RECV_FAILED.
            if (timeout)
            {
                m_wlog?.LogErr(string.Format("Receive timeou.({0}ms)", m_settings.ReceiveTimeoutMs));
                this.SetLastErrCode(E_ERR_COMM.RECV_TIMEOUT);
            }
            return isRet;
        }

        /// <summary>
        /// データ受信 ASCII 送信要求コマンド受信用に拡張.
        /// </summary>
        /// <param name="data">受信データ.</param>
        /// <param name="timeoutMs">受信タイムアウト時間(ms)</param>
        /// <param name="timeout">true:タイムアウト発生, false:エラーが発生のみ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        public Boolean Receive(out string data, int timeoutMs, out bool timeout)
        {
            // 受信終了キャラクタは\n.
            bool findEndChar = false;
            // Only the first byte is used. Reading one byte at a time means nothing after the LF
            // is taken from the stream, so it stays for the next read.
            Byte[] buf = new Byte[16];
            Stopwatch timer = new Stopwatch();
            string recvStr = "";

            data = "";
            timeout = false;
            try
            {
                // 通信ポート開いたかどうかの確認はこの関数を利用する側で行う。
                // 通信ポートを開いてなければ送受信不可
                timer.Start();
                // Each pass checks the connection, reads at most one byte, then checks the timer.
                // With no data, the up-to-1 ms poll inside IsPortOpen is all that paces the loop.
                do
                {
                    // Host側からの切断を確認
                    if (!IsPortOpen())
                    {
                        m_wlog?.LogErr("Receive failed. (Host not connected.)");
                        this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                        recvStr = "";
                        timeout = false;
                        // A disconnection returns false with timeout false, so SendAndReceive
                        // stops at once instead of retrying.
                        return false;
                    }

                    // データある場合
                    if (m_stream.DataAvailable)
                    {
                        // 1byte Read(Host側切断時、戻り値が0になる)
                        if (m_stream.Read(buf, 0, 1) == 0)
                        {
                            m_wlog?.LogErr("Host disconnect");
                            this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                            return false;
                        }
                        // Each byte becomes the char with the same code, so bytes above 127 turn
                        // into single Latin-1 characters and multi-byte text is not decoded.
                        char receivedChar = Convert.ToChar(buf[0]);
                        // The bytes O, K, CR, LF give "OK"; a line that is only CR LF gives an
                        // empty string and a true result.
                        switch (receivedChar)
                        {
                            case '\r':
                                // CRは無視する。
                                break;

                            case '\n':
                                findEndChar = true;
                                break;

                            default:
                                recvStr += receivedChar.ToString();
                                break;
                        }
                    }

                    // The timer is checked after every byte as well as while idle, so a line still
                    // arriving when timeoutMs passes is thrown away rather than returned in part.
                    if (timeoutMs < timer.ElapsedMilliseconds)
                    {
                        timer.Stop();
                        recvStr = "";
                        timeout = true;
                        return false;
                    }

                } while (!findEndChar);

                timer.Stop();

                data = recvStr;
                return true;
            }
            catch (IOException e)
            {
                m_wlog?.LogErr("Receive failed. (Host disconnected. (" + e.Message + "))");
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
            catch (ObjectDisposedException e)
            {
                m_wlog?.LogErr("Receive failed. (NetworkStream closed or read error. (" + e.Message + "))");
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
        }

        /// <summary>
        /// データ送信＆データ取得.
        /// </summary>
        /// <param name="sendData">送信データ.</param>
        /// <param name="receiveData">受信データ.</param>
        /// <param name="timeoutMs">受信タイムアウト時間(ms).</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        public Boolean SendAndReceive(string sendData, out string receiveData, Int64 timeoutMs = -1)
        {
            bool isRet = false;
            receiveData = "";

            ClearLastErrCode();
            // Drops stop requests made before this call, so only a StopReceive during the wait
            // below ends it.
            ClearStop();

            // -1 means use the configured receive timeout; this is the overall wait, while each
            // read below is limited to INTERNAL_RECEIVE_TIMEOUT_MS.
            timeoutMs = timeoutMs != -1 ? timeoutMs : m_settings.ReceiveTimeoutMs;

            try
            {
                // 命令送信
                if (!Send(sendData))
                {
                    // Send has already logged the failure and set SEND_FAILED.
                    return false;
                }
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(
                    String.Format("Failed send exception.(IP:{0}:{1}, {2})",
                        m_settings.IpAddress, m_settings.Port, e.Message));
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }

            try
            {

                string tempData = "";
                // Overall reply timer. Each Receive below may block for up to
                // INTERNAL_RECEIVE_TIMEOUT_MS, and the timer is checked only between reads, so the
                // call can overrun timeoutMs. With timeoutMs 500 and a silent device, the call
                // ends after the first read times out, a little over 2000 ms.
                Stopwatch respondPollstopwatch = new Stopwatch();
                respondPollstopwatch.Start();
                do
                {
                    bool timeout = false;
                    // ASCIIリクエスト命令部様 分割受信＆データ受信済み確認. 
                    if (Receive(out tempData, INTERNAL_RECEIVE_TIMEOUT_MS, out timeout))
                    {
                        // A bare CR LF gives an empty line, which does not count as a reply, and
                        // the loop reads the next line.
                        if (!string.IsNullOrEmpty(tempData))
                        {
                            receiveData += tempData;
                            isRet = true;
                            return isRet;
                        }
                    }
                    // Only a line timeout lets polling continue. A disconnection or read error
                    // sets LastErrCode with timeout false and ends the call.
                    if (LastErrCode != E_ERR_COMM.NONE
                        && !timeout)
                    {
                        m_wlog?.LogErr(
                            String.Format("Failed receive.(IP:{0}:{1}, {2})",
                                m_settings.IpAddress, m_settings.Port, LastErrCode));
                        isRet = false;
                        return isRet;
                    }

                    // StopReceive may set this volatile flag from another thread; it is read after
                    // each line read, so stopping can lag by up to one read timeout.
                    if (m_isStopReceive)
                    {
                        m_wlog?.LogWrn(
                            String.Format("Stop receive.(IP:{0}:{1})",
                                m_settings.IpAddress, m_settings.Port));

                        if (!string.IsNullOrEmpty(m_stopSendCmd))
                        {
                            m_wlog?.LogWrn(
                                String.Format("Send stop command.({0}, IP:{1}:{2})",
                                m_stopSendCmd, m_settings.IpAddress, m_settings.Port));
                            // The result of the stop-command send is not checked, and RECV_STOP
                            // overwrites LastErrCode right after.
                            Send(m_stopSendCmd);
                        }

                        LastErrCode = E_ERR_COMM.RECV_STOP;
                        // Clearing the flag means one StopReceive call ends at most one wait.
                        ClearStop();
                        isRet = false;
                        return isRet;
                    }

                } while (timeoutMs <= 0 || respondPollstopwatch.ElapsedMilliseconds <= timeoutMs);

                m_wlog?.LogErr(
                    String.Format("Failed receive timeout.(IP:{0}:{1}, timeout time:{2}[ms])",
                        m_settings.IpAddress, m_settings.Port, timeoutMs));
                // Reached only when the overall time ran out without a non-empty line.
                LastErrCode = E_ERR_COMM.RECV_TIMEOUT;
                isRet = false;
            }
            catch (Exception ex)
            {
                m_wlog?.LogErr(
                    String.Format("Failed send exception.(IP:{0}:{1}, {2})",
                        m_settings.IpAddress, m_settings.Port, ex.Message));
                m_wlog?.LogErr(ex);
                // An unexpected exception during polling is reported as RECV_FAILED and false
                // rather than thrown.
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
            return isRet;
        }

        /// <summary>
        /// 受信ストップ.
        /// </summary>
        /// <param name="isStop">true:受信を停止する.</param>
        /// <param name="stopSendCmd">受信停止後に指定の文字列を送信したい場合に設定する.</param>
        /// <remarks>
        /// 受信停止フラグは、SendAndReceive利用時のポーリング間隔中に判定してクリアする.
        /// その為、タイミングにもよるが、受信停止フラグをONにしていたが停止せずに
        /// 受信OKになるということもある.
        /// いずれにしてもクリアされるので、次のSendAndReceiveは止まることはない.
        /// </remarks>
        public void StopReceive(bool isStop = true, string stopSendCmd = "")
        {
            // The command is set before the volatile flag, so a loop that sees the flag also sees
            // the command.
            m_stopSendCmd = stopSendCmd;
            m_isStopReceive = isStop;
        }

        /// <summary>
        /// TCPで指定されたIPアドレスとポートに接続する.
        /// </summary>
        /// <param name="ip">IPアドレス</param>
        /// <param name="port">ポート番号</param>
        /// <returns>true:接続成功, false:接続失敗.</returns>
        private bool TcpConnect(IPAddress ip, UInt16 port)
        {

            // TCPの状態確認
            try
            {
                // A new client is created on every connect; a previous m_sock and its stream are
                // released first.
                TcpDisconnect();
                m_sock = new TcpClient();

                // Nagle off
                m_sock.NoDelay = true;

                //BeginConnect / EndConnect で接続処理が固まって接続できなかった時に解決できない。
                //そのため、　ConnectAsncに変更して　接続timeout(ConnectTimeout)を設けることにする。
                var connectTask = m_sock.ConnectAsync(ip, port);

                if (m_settings == null) throw new NullReferenceException("m_settings is null.");

                // Wait returns false when ConnectTimeoutMs passes first. That case is turned into
                // a SocketException so it shares the timeout log and CONNECT_FAILED, while a
                // connect that fails outright makes Wait throw AggregateException, handled below.
                bool isSuccess = connectTask.Wait(m_settings.ConnectTimeoutMs);      //接続タイムアウト時間待っても接続されなければタイムアウトを発生させる。
                if (!isSuccess)
                {
                    throw new SocketException();            //SocketExceptionへ飛ばす。
                }

                m_stream = m_sock.GetStream();

                // Both stream timeouts take SendTimeoutMs. Receive reads only when DataAvailable
                // is true, so its line timeout comes from its Stopwatch, not from ReadTimeout.
                m_stream.ReadTimeout = m_settings.SendTimeoutMs;
                m_stream.WriteTimeout = m_settings.SendTimeoutMs;

                return true;
            }
            catch (SocketException)
            {
                m_wlog?.LogErr("Connection timeout (Host not found)");
                this.SetLastErrCode(E_ERR_COMM.CONNECT_FAILED);
                return false;
            }

            catch (AggregateException e)
            {
                // The inner exception carries the actual socket error; its message is logged, or
                // an empty one if there is none.
                string errMes = "";
                if (e.InnerException != null)
                {
                    errMes = e.InnerException.Message;
                }
                m_wlog?.LogErr("Connection failed (" + errMes + ")");
                this.SetLastErrCode(E_ERR_COMM.CONNECT_FAILED);
                return false;
            }
            catch (Exception e)
            {
                // The exception detail goes to the debug log, and the error log gets a fixed
                // message.
                m_wlog?.LogDbg("Connection failed (" + e.Message + ")");
                m_wlog?.LogErr("Connection failed");
                this.SetLastErrCode(E_ERR_COMM.CONNECT_FAILED);
                return false;
            }
        }

        /// <summary>
        /// TCP/IPソケットとNetworkStreamを開放する
        /// </summary>
        /// <returns>true:正常切断, false:異常</returns>
        private Boolean TcpDisconnect()
        {
            // TCPの状態確認
            try
            {
                // The stream is released before the socket. Both fields are set to null, so a
                // repeated call does nothing more and IsPortOpen then reports closed.
                if (m_stream != null)
                {
                    m_stream.Dispose();
                    m_stream = null;
                }

                if (m_sock != null)
                {
                    // Close runs only for a connected client, while Dispose releases the client in
                    // either case.
                    if (m_sock.Connected)
                    {
                        // クライアントの切断処理
                        m_sock.Close();
                    }
                    m_sock.Dispose();
                    m_sock = null;
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                // A failure while releasing is PROG_ERR. Fields not yet set to null keep their old
                // objects, and the next TcpDisconnect releases them again.
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                return false;
            }
        }

        /// <summary>
        /// 受信ストップの情報をクリアする.
        /// </summary>
        private void ClearStop()
        {
            m_isStopReceive = false;
            m_stopSendCmd = "";
        }

        /// <summary>
        /// 最終エラーコードの情報をクリアする.
        /// </summary>
        private void ClearLastErrCode()
        {
            this.LastErrCode = E_ERR_COMM.NONE;
        }

        /// <summary>
        /// LastErrCodeに格納する.
        /// </summary>
        /// <param name="eErrCode">エラーコード.</param>
        private void SetLastErrCode(E_ERR_COMM eErrCode)
        {
            this.LastErrCode = eErrCode;
        }
    }
}
