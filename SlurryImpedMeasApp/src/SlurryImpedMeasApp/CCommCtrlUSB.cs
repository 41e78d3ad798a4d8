/*
 * Wraps a serial-port communication object behind a send, receive and query interface, and reports
 * failures through LastErrCode instead of throwing. PortOpen stores the new settings and opens the
 * port. It reuses an already open port when Compare matches the previous settings, and closes it
 * first when they differ. Send and Receive delegate to the communication object and map its
 * exceptions to error codes. SendAndReceive sends one command, then polls Receive and joins chunks
 * until a line ending arrives, the timeout passes, or another thread requests a stop through
 * StopReceive. Send, Receive, SendAndReceive, PortOpen and PortClose clear LastErrCode on entry,
 * so it describes only their latest run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// USBデバイスの通信コントロールクラス.
    /// </summary>
    class CCommCtrlUSB : ICommControl, ICommControl<CSerialSettings>
    {
        // 通信ログ.
        private CLocalLogWrapper m_wlog;

        // 通信ライブラリ.
        private ICommLib<string, CSerialSettings, string> m_commLib;

        // シリアルポート情報.
        private CSerialSettings m_serialSettings;

        // 受信ストップ情報.
        private volatile bool m_isStopReceive = false;

        /// <summary>確立したシリアルポートの情報.</summary>
        /// <remarks>
        /// ポートが未接続の場合はシリアルポート情報はNULL.
        /// </remarks>
        public CSerialSettings ConnPortInfo { get { return m_serialSettings; } }

        /// <summary>シリアルポート検索時の除外ポート.</summary>
        protected List<string> m_excludePorts = new List<string>();

        /// <summary>シリアルポート検索時にエラーとなったメッセージ.</summary>
        private List<string> m_searchErrMsgs = new List<string>();

        /// <summary>
        /// 最終エラー情報取得プロパティ.
        /// </summary>
        public E_ERR_COMM LastErrCode { get; private set; }

        /// <summary>受信ストップ時に送信するコマンド.</summary>
        private string m_stopSendCmd = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CCommCtrlUSB()
        {
            // The catch only rethrows, so a failure in CCommSerialPort construction reaches the
            // caller unchanged; this constructor leaves the logger null, which the ?. calls below
            // tolerate.
            try
            {
                m_commLib = new CCommSerialPort();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger">ロガー</param>
        public CCommCtrlUSB(ILocalLog logger)
        {
            // The logger is used only to record a construction failure and to build the serial
            // object; this class writes its own entries through m_wlog.
            if (logger == null) throw new ArgumentNullException("logger is NULL.");

            string className = this.GetType().Name;
            try
            {
                // ローカルログ作成
                m_wlog = new CLocalLogWrapper(
                    className,
                    new E_LOG_ID[] { E_LOG_ID.APP });
                m_commLib = new CCommSerialPort(logger);

                // Puts LastErrCode at NONE before any operation has run.
                ClearLastErrCode();
            }
            catch (Exception e)
            {
                // Logs through the passed logger because m_wlog may not exist yet, then rethrows
                // so no half-built instance reaches the caller.
                logger.Err(className, e);
                throw;
            }
        }
        /// <summary>
        /// データ送信＆データ取得.
        /// </summary>
        /// <param name="commObj">通信ライブラリ.</param>
        /// <param name="sendCmd">送信データ.</param>
        /// <param name="receiveData">受信データ.</param>
        /// <param name="timeoutMs">受信タイムアウト時間(ms).</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        /// <remarks>
        /// <para>受信タイムアウト時間内でデータ受信ができなかった場合はfalseを返す.</para>
        /// </remarks>
        private bool SendAndReceiveCore(
            ICommLib<string, CSerialSettings, string> commObj,
            string sendCmd,
            out string receiveData,
            long timeoutMs)
        {
            bool isRet = false;
            receiveData = "";
            try
            {
                ClearLastErrCode();
                // Drops any stop request left over from before this call, so a StopReceive issued
                // between calls does not end this one; a stop requested during the loop below is
                // still honoured.
                ClearStop();

                // Send has already logged and set SEND_FAILED or PROG_ERR, so returning here keeps
                // that code for the caller.
                if (!Send(commObj, sendCmd))
                {
                    return false;
                }

                string tempData = "";
                // The stopwatch starts after the send, so the timeout measures only the wait for
                // the reply.
                Stopwatch receiveStopwatch = new Stopwatch();
                receiveStopwatch.Start();
                // A timeout of zero or less polls until a reply, an error or a stop. Otherwise the
                // loop ends once the elapsed time exceeds timeoutMs; with 500, polling goes on
                // until 501 ms have passed.
                do
                {
                    // Receive clears LastErrCode on every call, so the checks below see only the
                    // error of this one read.
                    if (Receive(commObj, out tempData))
                    {
                        if (!string.IsNullOrEmpty(tempData))
                        {
                            // A reply may arrive in pieces, so chunks are appended and the reply
                            // counts as complete only when the joined text ends with CR or LF;
                            // "OK" followed by "\r\n" gives "OK\r\n", which passes.
                            receiveData += tempData;
                            if (receiveData.EndsWith("\r") || receiveData.EndsWith("\n"))
                            {
                                // NUL, CR and LF are removed anywhere in the text, so "OK\r\n"
                                // becomes "OK". A bare line ending leaves an empty string, and
                                // polling continues with that empty string as the base for later
                                // chunks.
                                receiveData = receiveData.Replace("\0", "");
                                receiveData = receiveData.Replace("\r", "");
                                receiveData = receiveData.Replace("\n", "");
                                if (!string.IsNullOrEmpty(receiveData))
                                {
                                    isRet = true;
                                    return isRet;
                                }
                            }
                        }
                    }
                    // A single read timeout is not fatal and polling continues until the overall
                    // timeout; any other error ends the call and keeps its code.
                    if (LastErrCode != E_ERR_COMM.NONE
                        && LastErrCode != E_ERR_COMM.RECV_TIMEOUT)
                    {
                        m_wlog?.LogErr(
                            String.Format("Failed receive.(port:{0}, {1})", m_serialSettings.PortName, LastErrCode));
                        isRet = false;
                        return isRet;
                    }

                    // StopReceive may set this volatile flag from another thread; it is read once
                    // per pass, so a reply that completes first still returns success.
                    if (m_isStopReceive)
                    {
                        m_wlog?.LogWrn("Stop receive.(port:" + m_serialSettings.PortName + ")");

                        if (!string.IsNullOrEmpty(m_stopSendCmd))
                        {
                            m_wlog?.LogWrn("Send stop command.(" + m_stopSendCmd + ", port:" + m_serialSettings.PortName + ")");
                            // The result of the stop-command send is not checked, and RECV_STOP
                            // overwrites LastErrCode right after, so a failed send shows only in
                            // the log.
                            Send(m_stopSendCmd);
                        }

                        LastErrCode = E_ERR_COMM.RECV_STOP;
                        // Clearing the flag here means one StopReceive call ends at most one wait.
                        ClearStop();
                        isRet = false;
                        return isRet;
                    }

                } while (timeoutMs <= 0 || receiveStopwatch.ElapsedMilliseconds <= timeoutMs);

                m_wlog?.LogErr(
                    String.Format("Failed receive timeout.(port:{0}, timeout time:{1}[ms])",
                        m_serialSettings.PortName, timeoutMs));
                // Reached only when the loop ran out of time without a complete, non-empty reply.
                LastErrCode = E_ERR_COMM.RECV_TIMEOUT;
                isRet = false;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr("Failed send or receive exception.(port:" + m_serialSettings.PortName + ", " + e.Message + ")");
                m_wlog?.LogErr(e);
                // Unlike the public methods, this one rethrows after setting PROG_ERR;
                // SendAndReceive catches the exception and sets PROG_ERR again.
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                throw;
            }
            return isRet;
        }

        /// <summary>
        /// COMポートの接続.
        /// </summary>
        /// <param name="portInfo">接続するポート情報.</param>
        /// <returns>true:接続成功, false:接続失敗.</returns>
        public Boolean PortOpen(CSerialSettings portInfo)
        {
            // 今の接続情報を退避.
            CSerialSettings oldPortInfo = m_serialSettings;

            // 通信条件のコピーと保持.
            // 再接続するため接続失敗時もコピーしておく.
            m_serialSettings = new CSerialSettings(portInfo);

            try
            {
                ClearLastErrCode();
                ClearStop();
                // An open port whose old settings Compare as equal is kept as it is. Different
                // settings close it first, so Open applies the new ones.
                if (m_commLib.IsOpen())
                {
                    if (oldPortInfo.Compare(portInfo))
                    {
                        return true;
                    }
                    else
                    {
                        m_wlog?.LogTrc("Close port for reopen.(" + portInfo.PortName);
                        m_commLib.Close();
                    }
                }

                // A successful open also empties m_searchErrMsgs, the messages collected during
                // port searches.
                if (m_commLib.Open(m_serialSettings))
                {
                    m_searchErrMsgs.Clear();
                    return true;
                }
                else
                {
                    SetLastErrCode(E_ERR_COMM.CONNECT_FAILED);
                }
                // On a failed open, ConnPortInfo reads null, which marks the port as not
                // connected.
                m_serialSettings = null;
                return false;
            }
            catch (Exception e)
            {
                // Exceptions from Compare, Close or Open become PROG_ERR and a false result rather
                // than propagating.
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                m_serialSettings = null;
                return false;
            }
        }

        /// <summary>
        /// COMポートの切断
        /// </summary>
        /// <returns>true:切断成功, false:切断失敗.</returns>
        public Boolean PortClose()
        {
            try
            {
                ClearLastErrCode();
                // With no communication object the call does nothing; ConnPortInfo is cleared in
                // either case.
                m_commLib?.Close();

                m_serialSettings = null;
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
        /// ポートが接続されているかどうかを確認する.
        /// </summary>
        /// <returns>true:ポートが接続あり, false:ポートが未接続.</returns>
        public Boolean IsPortOpen()
        {
            // 通信オブジェクトが生成されている場合は、通信オブジェクト側に
            // 接続状態確認要求を出し、このコマンド実行結果によって
            // 接続の有無を判定して返信を行う。
            try
            {
                return m_commLib != null && m_commLib.IsOpen();
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(e);
                // IsPortOpen never clears LastErrCode, so PROG_ERR set here stays until the next
                // call that clears it.
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                return false;
            }
        }

        /// <summary>
        /// データ送信.
        /// </summary>
        /// <param name="data">送信データ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        /// <remarks>
        /// 送信成功(送信バッファに出力されたか)したかどうかの戻り値を返す.
        /// </remarks>
        public Boolean Send(string data)
        {
            return Send(m_commLib, data);
        }

        /// <summary>
        /// データ送信.
        /// </summary>
        /// <param name="commObj">通信ライブラリ.</param>
        /// <param name="data">送信データ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        /// <remarks>
        /// 送信成功(送信バッファに出力されたか)したかどうかの戻り値を返す.
        /// </remarks>
        public Boolean Send(ICommLib<string, CSerialSettings, string> commObj, string data)
        {
            try
            {
                ClearLastErrCode();

                // A missing object is reported as a program error rather than a send failure,
                // which separates a setup problem from a port problem.
                if (commObj == null)
                {
                    m_wlog?.LogErr("Query receive comm object is NULL.");
                    this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                    return false;
                }
                else if (!commObj.Send(data))
                {
                    m_wlog?.LogErr("Send failed. (" + data + ")");
                    this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                    return false;
                }
                return true;
            }
            catch (TimeoutException te) // シリアルポートの場合
            {
                m_wlog?.LogErr(
                    "Send command timeout. (" + data + ", " + te.Message + ")");
                // Only a TimeoutException gives SEND_TIMEOUT. The InvalidOperationException a
                // serial port raises when it is not open, and any other exception, both give
                // SEND_FAILED.
                this.SetLastErrCode(E_ERR_COMM.SEND_TIMEOUT);
                return false;
            }
            catch (InvalidOperationException ioe) // シリアルポートの場合
            {
                m_wlog?.LogErr(
                    "Send command port close. (" + data + ", " + ioe.Message + ")");
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(
                    "Exception send. (" + data + ", " + e.Message + ")");
                m_wlog?.LogErr(e);
                this.SetLastErrCode(E_ERR_COMM.SEND_FAILED);
                return false;
            }
        }

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="data">受信データ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        public Boolean Receive(out string data)
        {
            return Receive(m_commLib, out data);
        }

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="commObj">通信ライブラリ.</param>
        /// <param name="data">受信データ.</param>
        /// <returns>true:実行成功, false:実行失敗</returns>
        public Boolean Receive(ICommLib<string, CSerialSettings, string> commObj, out string data)
        {
            // Set before the try so the out parameter holds an empty string on every failure path.
            data = "";
            try
            {
                ClearLastErrCode();

                if (commObj == null)
                {
                    m_wlog?.LogErr("Query receive comm object is NULL.");
                    this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                    return false;
                }
                else if (commObj.Receive(out string tmp))
                {
                    // The text is copied out only on a true result, and it may be empty, which
                    // SendAndReceiveCore treats as nothing received yet.
                    data = tmp;
                    return true;
                }

                m_wlog?.LogErr("Query receive failed. (" + data + ")");
                // A plain false from the library is RECV_FAILED, which ends SendAndReceiveCore's
                // polling; only a TimeoutException gives RECV_TIMEOUT, which lets polling
                // continue.
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
            catch (TimeoutException te) // シリアルポートの場合
            {
                m_wlog?.LogErr(
                    "Query receive command timeout. (" + data + ", " + te.Message + ")");
                this.SetLastErrCode(E_ERR_COMM.RECV_TIMEOUT);
                return false;
            }
            catch (InvalidOperationException ioe) // シリアルポートの場合
            {
                m_wlog?.LogErr(
                    "Query receive command port close. (" + data + ", " + ioe.Message + ")");
                this.SetLastErrCode(E_ERR_COMM.RECV_FAILED);
                return false;
            }
            catch (Exception e)
            {
                m_wlog?.LogErr(
                    "Exception query receive. (" + data + ", " + e.Message + ")");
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
        /// <remarks>
        /// <para>受信タイムアウト時間内でデータ受信ができなかった場合はfalseを返す.</para>
        /// </remarks>
        public Boolean SendAndReceive(string sendData, out string receiveData, Int64 timeoutMs = -1)
        {
            receiveData = "";
            try
            {
                ClearLastErrCode();

                // Checked here so SendAndReceiveCore is always given a non-null object.
                if (m_commLib == null)
                {
                    this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                    return false;
                }

                // The default -1 takes the timeout from the stored port settings. Any other value,
                // including 0, is used as given, and 0 or below makes SendAndReceiveCore wait
                // without limit.
                timeoutMs = timeoutMs != -1 ? timeoutMs : m_serialSettings.Timeout;

                // receiveData is set only on success, so a failed exchange returns an empty string
                // even if partial text arrived.
                if (SendAndReceiveCore(m_commLib, sendData, out string tmpReceiveData, timeoutMs))
                {
                    receiveData = tmpReceiveData;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Catches the exception SendAndReceiveCore rethrows, so this public method returns
                // false with PROG_ERR instead of throwing.
                m_wlog?.LogErr(ex);
                this.SetLastErrCode(E_ERR_COMM.PROG_ERR);
                return false;
            }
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
            // Only sets flags; the polling loop in SendAndReceiveCore reads and clears them, so
            // this may be called from another thread while a call is in progress. The command is
            // set before the volatile flag, so a loop that sees the flag also sees the command.
            m_stopSendCmd = stopSendCmd;
            m_isStopReceive = isStop;
        }

        /// <summary>
        /// 受信ストップの情報をクリアする.
        /// </summary>
        private void ClearStop()
        {
            // The flag and the command are cleared together, so a stop command is sent only after
            // a new StopReceive.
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
