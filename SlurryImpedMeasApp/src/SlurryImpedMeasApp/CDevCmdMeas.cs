using DS.Tools;
using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Device measurement command class
    /// </summary>
    class CDevCmdMeas : CDevCmdBase
    {
        /// <summary>
        /// Parameter class of device measurement command
        /// </summary>
        public class CDevMeasCommandParam
        {
            /// <summary>
            /// Measurement target setting value
            /// </summary>
            public DataCtrlMeas Result { get; set; } = new DataCtrlMeas();

            /// <summary>
            /// Adapter instance
            /// </summary>
            public IDevAdapter Adapter { get; set; } = new CNonAdapter();
        }

        /// <summary>
        /// Device measurement command parameters
        /// </summary>
        private CDevMeasCommandParam m_param;

        /// <summary>
        /// Number of executions
        /// </summary>
        private int m_execCount;

        /// <summary>
        /// Constructor
        /// </summary>
        ///<param name="logger">Log output instance</param>
        /// <param name="dev">Instance to be executed</param>
        /// <param name="name">Command name</param>
        public CDevCmdMeas(DS.LogSpace.ILocalLog logger, IDevBase dev, string name) : base(logger, dev)
        {
            m_commandName = name;
        }

        /// <summary>
        /// Initialization process
        /// </summary>
        /// <param name="inData">Device measurement command parameters (CDevMeasCommandParam)</param>
        /// <param name="info">Command information</param>
        /// <returns>Initialization judgment result</returns>
        public override bool Init(object inData = null, CDevCommandInfo info = null)
        {
            //Type conversion
            CDevMeasCommandParam inCommandParam = inData as CDevMeasCommandParam;

            if (inCommandParam == null)
            {
                //input error
                throw new ArgumentNullException("Argument inData is NULL.");
            }

            //Store command parameters
            m_param = inCommandParam;
            // The output refers to the same DataCtrlMeas instance the adapter fills, so results
            // show up in the output without being copied.
            m_outData.MeasData = m_param.Result;

            m_commandInfo = info;

            // Number of executions
            m_execCount = 0;

            return true;
        }

        /// <summary>
        /// Exec command
        /// </summary>
        /// <returns>Command execution judgment result</returns>
        public override bool Execute()
        {
            if (m_param == null)
            {
                m_outData.IsSuccess = false;
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                return false;
            }
            //Set the device number as the output data
            m_outData.DevNo = DeviceNo;

            // Start measurement
            bool isStop;
            if (Meas(out isStop))
            {
                m_outData.IsSuccess = true;
            }
            else
            {
                m_outData.IsSuccess = false;
                // A stop is logged as trace, not as an error, because it is an expected way for a
                // measurement to end.
                if (isStop)
                {
                    m_wlog.LogTrc("Stopped device measure command. (" + m_dev.Name + ")");
                }
                else
                {
                    m_wlog.LogErr("Failed device measure command. (" + m_dev.Name + ")");
                }
            }

            //Output post-processing
            if (m_commandInfo != null)
            {
                // PostProc runs for success, stop and failure alike; receivers tell them apart by
                // IsSuccess and the command error.
                m_commandInfo.PostProc?.Invoke(m_outData);
            }

            return m_outData.IsSuccess;
        }

        /// <summary>
        /// Command option setting
        /// </summary>
        /// <param name="option">command option</param>
        public override void SetOption(object option)
        {
            if (m_param == null)
            {
                return;
            }

            // The option must be a boxed double frequency; any other type throws an
            // InvalidCastException.
            var opFrq = (double)option;

            // The lock on the device keeps a frequency change from being applied halfway through a
            // running Measure call on the same device.
            lock (m_dev)
            {
                m_param.Result.LcrData.InValue.Frequency = opFrq;
                // IsSet marks the new frequency as pending so that the next measurement applies
                // it.
                m_param.Result.LcrData.InValue.IsSet = true;
            }
        }

        /// <summary>
        /// Get Output Data
        /// </summary>
        /// <returns>Command execution result storage instance</returns>
        public override IDataDevOutput Output()
        {
            return m_outData;
        }

        /// <summary>
        /// Device measurement processing
        /// </summary>
        /// <param name="isStop">STOP COMMAND flag</param>
        /// <returns>Execution judgment result</returns>
        private bool Meas(out bool isStop)
        {
            isStop = false;

            try
            {
                lock (m_dev)
                {
                    if (m_dev.IsConnect == false)
                    {
                        //Terminate without executing if there is no connection
                        SetErr(E_DEV_CMD_ERR.ERR_NOT_CONN);
                        return false;
                    }

                    //Pre-measurement process
                    if (m_execCount <= 0 && m_dev.PreMeasure() == false)
                    {
                        m_wlog.LogErr(string.Format("Failed pre-meas error. (dev:{0}, dtl:{1})", m_dev.Name, m_dev.LastErrCode));

                        //Pre device error
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_PREMEAS);
                        return false;
                    }

                    //Device measurement
                    if (m_param.Adapter.Measure(m_param.Result) == false)
                    {
                        //Check for stop error
                        if (m_dev.LastErrCode == (int)CDevBase.E_ERR_CODE0.RECV_STOP)
                        {
                            //Command stopped
                            m_wlog.LogWrn(string.Format("Stop receive measure. (dev:{0}, dtl:{1})",
                                m_dev.Name, m_dev.LastErrCode));
                            isStop = true;
                        }
                        else
                        {
                            m_wlog.LogErr(string.Format("Failed meas error. (dev:{0}, dtl:{1})",
                                m_dev.Name, m_dev.LastErrCode));
                        }

                        //No device outputs error
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_MEAS);
                        return false;
                    }

                    //Update number of executions
                    m_execCount++;

                    // ok
                    return true;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }

        }
    }
}
