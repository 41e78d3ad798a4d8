/*
 * Runs a device calibration as a command. For the LCR meter, Init requires calibration data and
 * Execute starts calibration under the device lock, reporting it as running. Each later Output
 * call then polls the meter to update the running and success flags, and Cancel asks the meter to
 * abort. For other devices Execute's outcome is final and Output returns it unchanged. When
 * Execute returns normally, it hands the DataCalibResult to the post-process callback, even after
 * a failure.
 */
using System;
using System.Windows;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// デバイス校正コマンド
    /// </summary>
    class CDevCmdCalib :
        CDevCmdBase
    {
        /// <summary>
        /// 校正条件
        /// </summary>
        private CInductanceMeterBase.DataCalibraton m_calibData;

        /// <summary>
        /// 追加情報
        /// </summary>
        private DataCalibResult m_calibResult;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CDevCmdCalib(ILocalLog logger, IDevBase dev, string name)
            : base(logger, dev)
        {
            try
            {
                m_commandName = name;

                // Tagged with the device number; this same object goes to the post-process
                // callback and is returned by Output.
                m_calibResult = new DataCalibResult()
                {
                    DevNo = dev.DevNo,
                };
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="inData"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public override bool Init(object inData = default, CDevCommandInfo info = default)
        {
            try
            {
                //--- デバイス種別の判別
                if (DeviceNo == E_DEVTYP_NO.DNO_LCR_MET)
                {
                    // Only the LCR meter takes calibration data; for other devices inData is
                    // ignored and m_calibData stays null. If InitLcr throws, m_commandInfo is not
                    // set.
                    InitLcr(inData);
                }

                //--- 共通処理
                m_commandInfo = info;
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// LCR の初期化
        /// </summary>
        /// <param name="inData"></param>
        private void InitLcr(object inData)
        {
            // Any value that is not a DataCalibraton raises ArgumentNullException, not only null.
            if (inData is CInductanceMeterBase.DataCalibraton data)
            {
                m_calibData = data;
            }
            else
            {
                throw new ArgumentNullException("Argument inData is NULL.");
            }
        }

        /// <summary>
        /// コマンド実行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                // A false result has already recorded its error through SetErr.
                bool isExec = Calibration();

                //--- error logging
                if (isExec == false)
                {
                    m_wlog.LogErr("Failed device calibration command. (" + m_dev.Name + ")");
                }

                //--- second process
                CheckExecRes(isExec);

                //--- post-process
                if (m_commandInfo != null)
                {
                    // The callback receives the result after its flags are set, whether or not
                    // calibration started; if an exception escapes, it is not called.
                    m_commandInfo.PostProc?.Invoke(m_calibResult);
                }

                return isExec;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// デバイス校正
        /// </summary>
        /// <returns></returns>
        private bool Calibration()
        {
            try
            {
                // The connection check, the finished-state query and the calibration start all
                // happen under one lock on the device.
                lock (m_dev)
                {
                    if (m_dev.IsConnect == false)
                    {
                        SetErr(E_DEV_CMD_ERR.ERR_NOT_CONN);
                        return false;
                    }

                    //--- 「取込中」とは見なさない
                    if (DeviceNo == E_DEVTYP_NO.DNO_LCR_MET)
                    {
                        if (m_dev is CInductanceMeterBase lcr)
                        {
                            // Only the command-failure flag of this query is used here; its
                            // finished/not-finished return value is ignored.
                            lcr.IsCalibrationFinished(out bool isNG);
                            if (isNG)
                            {
                                m_wlog.LogErr($"Failed check calibration finished. (dev:{lcr.Name}, dtl:{lcr.LastErrCode})");
                                SetErr(E_DEV_CMD_ERR.ERR_DEVICE_CHECK_CALIB);
                                return false;
                            }
                        }
                    }

                    // Passes m_calibData, which is null for devices other than the LCR meter.
                    if (m_dev.Calibration(m_calibData) == false)
                    {
                        m_wlog.LogErr($"Failed calibration error. (dev:{m_dev.Name}, dtl:{m_dev.LastErrCode})");
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_CALIB);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                // The error is recorded before rethrowing, so GetLastErr reports ERR_INTERNAL to
                // code that catches the exception.
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                throw;
            }
        }

        /// <summary>
        /// 実行結果の確認
        /// </summary>
        /// <param name="isExec"></param>
        private void CheckExecRes(bool isExec)
        {
            // For the LCR meter a successful start is not yet a successful calibration: IsRunning
            // mirrors the start, and IsSuccess waits for Output to poll. Example: an LCR start
            // returning true gives running true and success false, while true from another device
            // gives running false and success true.
            if (DeviceNo == E_DEVTYP_NO.DNO_LCR_MET)
            {
                m_calibResult.IsSuccess = false;
                m_calibResult.IsRunning = isExec;
            }
            else
            {
                m_calibResult.IsSuccess = isExec;
                m_calibResult.IsRunning = false;
            }
        }

        /// <summary>
        /// コマンド出力(校正状態)の取得
        /// </summary>
        /// <returns></returns>
        public override IDataDevOutput Output()
        {
            try
            {
                if (DeviceNo == E_DEVTYP_NO.DNO_LCR_MET)
                {
                    // Each Output call queries the meter; a failed query or a wrong device type
                    // clears both flags.
                    if (CheckCalib() == false)
                    {
                        m_calibResult.IsRunning = false;
                        m_calibResult.IsSuccess = false;
                    }
                }
                return m_calibResult;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// LCR 校正状況の確認
        /// </summary>
        private bool CheckCalib()
        {
            try
            {
                // The device must be a CInductanceMeterBase to be polled.
                if (!(m_dev is CInductanceMeterBase lcr))
                {
                    m_wlog.LogErr("Inernal error not mismatch device LCR.");
                    SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                    return false;
                }

                lock (lcr)
                {
                    //--- check calibration finished
                    bool isFin = lcr.IsCalibrationFinished(out bool isCommandNg);
                    if (isCommandNg)
                    {
                        m_wlog.LogErr($"Failed check calibration finished. (dev:{lcr.Name}, dtl:{lcr.LastErrCode})");
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_CHECK_CALIB);
                        return false;
                    }
                    // Still calibrating: report running and not yet successful, and return true
                    // because the poll itself worked.
                    if (isFin == false)
                    {
                        m_calibResult.IsRunning = true;
                        m_calibResult.IsSuccess = false;
                        return true;
                    }

                    m_calibResult.IsRunning = false;

                    //--- check command ng
                    bool res = lcr.CheckCalibration(m_calibData, out int calibCmdNg);
                    // Once finished, CheckCalibration decides success. An NG result is logged as
                    // information when the meter reports a cancel and as an error otherwise, but
                    // both record ERR_DEVICE_CALIB_RESULT.
                    if (res == false)
                    {
                        if (lcr.IsCancelCalibration)
                        {
                            m_wlog.LogInf($"Canceled calibration. (dev:{lcr.Name}, dtl:{lcr.LastErrCode}, calib err:{calibCmdNg})");
                        }
                        else
                        {
                            m_wlog.LogErr($"Calibration result is NG. (dev:{lcr.Name}, dtl:{lcr.LastErrCode}, calib err:{calibCmdNg})");
                        }
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_CALIB_RESULT);
                    }
                    m_calibResult.IsSuccess = res;
                }
                // True whenever the poll completed, even when the calibration result is NG;
                // IsSuccess carries that outcome.
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 校正中断
        /// </summary>
        /// <returns></returns>
        public bool Cancel()
        {
            //--- 他デバイス固有処理
            if (DeviceNo != E_DEVTYP_NO.DNO_LCR_MET)
            {
                // Other devices have nothing to cancel and report success.
                return true;
            }
            return CancelCore();
        }

        /// <summary>
        /// 校正中断
        /// </summary>
        /// <returns></returns>
        private bool CancelCore()
        {
            try
            {
                if (!(m_dev is CInductanceMeterBase lcr))
                {
                    m_wlog.LogErr("Inernal error not mismatch device LCR.");
                    SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                    return false;
                }

                lock (lcr)
                {
                    // The same calibration data given to Init is passed to the cancel request.
                    if (lcr.CancelCalibration(m_calibData) == false)
                    {
                        m_wlog.LogErr($"Failed cancel calibration. (dev:{m_dev.Name}, dtl:{m_dev.LastErrCode})");
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_CANCEL_CALIB);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                throw;
            }
        }
    }
}
