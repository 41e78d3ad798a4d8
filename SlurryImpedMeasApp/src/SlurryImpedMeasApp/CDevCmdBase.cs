/*
 * Base for device commands. A command is bound to one device at construction, receives its input
 * and post-process callback through Init, runs through Execute and reports through Output. SetErr
 * appends each failure as a DataErr that pairs a command-level category with the device's own last
 * error code, and GetLastErr returns the newest one. In the base, Init only stores the callback
 * info, Execute returns true and SetOption does nothing, so subclasses override what they need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// デバイスコマンド基底クラス
    /// </summary>
    class CDevCmdBase :
        IDevCmd
    {
        /// <summary>
        /// コマンド実行情報
        /// </summary>
        protected CDevCommandInfo m_commandInfo;

        /// <summary>
        /// ローカルログ
        /// </summary>
        protected CLocalLogWrapper m_wlog;

        /// <summary>
        /// 対象接続先
        /// </summary>
        protected IDevBase m_dev;

        /// <summary>
        /// 対象デバイス番号
        /// </summary>
        public E_DEVTYP_NO DeviceNo { get; private set; }

        /// <summary>
        /// 測定出力データ
        ///  - inner class
        /// </summary>
        public class DataOutput
            : IDataDevOutput
        {
            /// <summary>
            /// 成功の可否
            /// </summary>
            public bool IsSuccess { get; set; }

            /// <summary>
            /// エラー情報リスト
            /// </summary>
            public List<DataErr> ErrList { get; set; } = new List<DataErr>();

            /// <summary>
            /// 測定データ
            /// </summary>
            public DataCtrlMeas MeasData { get; set; } = new DataCtrlMeas();

            /// <summary>
            /// デバイス番号
            /// </summary>
            public E_DEVTYP_NO DevNo { get; set; } = E_DEVTYP_NO.DNO_NON;

            /// <summary>
            /// 実行オプション
            /// </summary>
            public object Option { get; set; }

            /// <summary>
            /// エラーにより処理が停止したかどうか
            /// </summary>
            /// <returns></returns>
            public bool CheckStop()
            {
                // No stop when the command succeeded or recorded no errors.
                if( IsSuccess || ErrList.Count <= 0 )
                {
                    return false;
                }
                // Stops only when every recorded error has device code RECV_STOP (2). Any other
                // code means processing goes on.
                if( ErrList.Where( item => item.ErrDev != (int)CDevBase.E_ERR_CODE0.RECV_STOP ).Any() )
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// One output object per command; errors accumulate in it across calls until ClearErr.
        /// </summary>
        protected DataOutput m_outData = new DataOutput();
        /// <summary>
        /// Pairs the command-level category with the device's LastErrCode as captured when the
        /// error was recorded.
        /// </summary>
        public class DataErr
        {
            public E_DEV_CMD_ERR ErrMajor { get; set; }
            public int ErrDev { get; set; }
        }

        /// <summary>
        /// コマンド名
        /// </summary>
        protected string m_commandName = "unknown";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CDevCmdBase()
        {
            // Leaves the device and log wrapper unset, so CanExecute returns false.
            return;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CDevCmdBase(ILocalLog logger, IDevBase dev)
        {
            var clsnm = this.GetType().Name;
            try
            {
                // The logger only reports a construction failure; a null device fails at
                // dev.DevNo, which is logged and rethrown.
                m_wlog = new CLocalLogWrapper(clsnm, new E_LOG_ID[] { });

                m_dev = dev;
                DeviceNo = dev.DevNo;
            }
            catch (Exception ex)
            {
                logger.Err(clsnm, ex);
                throw;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="inData"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual bool Init(object inData = null, CDevCommandInfo info = null)
        {
            // inData is ignored in the base; only the callback info is kept.
            m_commandInfo = info;
            return true;
        }

        /// <summary>
        /// コマンド実施
        /// </summary>
        /// <returns></returns>
        public virtual bool Execute()
        {
            return true;
        }

        /// <summary>
        /// コマンド可否確認
        /// </summary>
        /// <returns></returns>
        public virtual bool CanExecute()
        {
            // False for a command with no device or a disconnected one. IsConnect is read under a
            // lock on the device, the same lock the calibration command holds while it talks to
            // the device.
            if (m_dev == null)
            {
                return false;
            }
            lock (m_dev)
            {
                if (m_dev.IsConnect == false)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// コマンド出力結果
        /// </summary>
        /// <returns></returns>
        public virtual IDataDevOutput Output()
        {
            return m_outData;
        }

        /// <summary>
        /// コマンド実行オプションの設定
        /// </summary>
        /// <param name="option"></param>
        public virtual void SetOption(object option)
        {
            return;
        }

        /// <summary>
        /// コマンド名の取得
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return m_commandName;
        }

        /// <summary>
        /// 最終実行時のエラー情報
        /// </summary>
        /// <returns></returns>
        public DataErr GetLastErr()
        {
            // Null when nothing has been recorded; otherwise the most recently added error.
            if (m_outData == null
                || m_outData.ErrList == null
                || m_outData.ErrList.Count <= 0)
            {
                return null;
            }
            return m_outData.ErrList.Last();
        }

        #region "protected"

        /// <summary>
        /// エラーの登録
        /// </summary>
        /// <param name="err"></param>
        protected void SetErr(E_DEV_CMD_ERR err)
        {
            // The device's LastErrCode is read at this moment, so SetErr belongs right after the
            // failing device call.
            m_outData.ErrList.Add(new DataErr()
            {
                ErrMajor = err,
                ErrDev = m_dev.LastErrCode
            });
            // In this class IsSuccess is only ever set false here; ClearErr empties the list but
            // leaves IsSuccess as it is.
            m_outData.IsSuccess = false;
        }

        /// <summary>
        /// エラーのクリア
        /// </summary>
        protected void ClearErr()
        {
            m_outData.ErrList.Clear();
        }

        /// <summary>
        /// IM-3572のエラーの変換
        /// </summary>
        /// <param name="devErrCd"></param>
        /// <returns></returns>
        protected E_DEV_CMD_ERR ConvInductanceMeterErrToCmdErr(CInductanceMeterBase.E_ERR_CODE devErrCd)
        {
            // Port and connection errors map to ERR_NOT_CONN, and send or receive failures and
            // timeouts map to ERR_COMMUNICATE. Every other code maps to ERR_DEVICE_COMMAND.
            switch (devErrCd)
            {
                //--- connect
                case CInductanceMeterBase.E_ERR_CODE.NOT_FOUND_PORT:
                case CInductanceMeterBase.E_ERR_CODE.NOT_SET_PORT:
                case CInductanceMeterBase.E_ERR_CODE.CONNECT_FAILED:
                case CInductanceMeterBase.E_ERR_CODE.CHECK_CONNECT_NG:
                case CInductanceMeterBase.E_ERR_CODE.NOT_OPEN_PORT:
                    return E_DEV_CMD_ERR.ERR_NOT_CONN;
                //--- communicate
                case CInductanceMeterBase.E_ERR_CODE.SEND_FAILED:
                case CInductanceMeterBase.E_ERR_CODE.SEND_TIMEOUT:
                case CInductanceMeterBase.E_ERR_CODE.RECV_FAILED:
                case CInductanceMeterBase.E_ERR_CODE.RECV_TIMEOUT:
                    return E_DEV_CMD_ERR.ERR_COMMUNICATE;
                default:
                    return E_DEV_CMD_ERR.ERR_DEVICE_COMMAND;
            }
        }
        #endregion "protected"
    }
}
