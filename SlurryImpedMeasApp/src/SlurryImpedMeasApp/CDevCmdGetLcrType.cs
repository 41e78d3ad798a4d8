using System;
using DS.Tools;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Get Lcr_Type command class
    /// </summary>
    class CDevCmdGetLcrType : CDevCmdBase
    {
        /// <summary>
        /// Execute command data storage class
        /// </summary>
        public class DataCmd : IDataDevOutput
        {
            /// <summary>
            /// Command execution result
            /// </summary>
            public bool IsSuccess { get; set; }

            /// <summary>
            /// Lcr_Type acquisition result
            /// </summary>
            public DataLcrType LcrType { get; set; }
            /// <summary>
            /// Device connection information screen display data
            /// </summary>
            public CConnScreenInfo ConnInfo { get; set; }
        }

        /// <summary>
        /// Execute command data storage instance
        /// </summary>
        private DataCmd m_cmdData = new DataCmd();
        /// <summary>
        /// Change Lcr_Type Save Flag
        /// </summary>
        private bool m_changeLcrType = true;

        /// <summary>
        /// Constructor
        /// </summary>
        ///<param name="logger">Log output instance</param>
        /// <param name="dev">Instance to be executed</param>
        /// <param name="name">Command name</param>
        public CDevCmdGetLcrType(DS.LogSpace.ILocalLog logger, IDevBase dev, string name) : base(logger, dev)
        {
            m_commandName = name;
        }

        /// <summary>
        /// Initialization process
        /// </summary>
        /// <param name="inData">Change Lcr_Type Save Flag</param>
        /// <param name="info">Command information</param>
        /// <returns>Initialization judgment result</returns>
        public override bool Init(object inData = null, CDevCommandInfo info = null)
        {
            bool ret = base.Init(inData, info);
            // inData is cast with no check, so a null or non-bool argument throws here instead of
            // falling back to the field's default of true.
            m_changeLcrType = (bool)inData;

            return ret;
        }

        /// <summary>
        /// Command execution
        /// </summary>
        /// <returns>Command execution result</returns>
        public override bool Execute()
        {
            try
            {
                //Initialize the execution command data storage instance
                m_cmdData.IsSuccess = false;
                // Clearing the previous result first ensures a failed run never hands the last
                // successful Lcr_Type or connection info to PostProc or Output.
                m_cmdData.LcrType = null;
                m_cmdData.ConnInfo = null;

                // Get Lcr_Type
                DataLcrType dataLcrType = Request();

                if (dataLcrType != null)
                {
                    m_cmdData.IsSuccess = true;
                    m_cmdData.LcrType = dataLcrType;
                    m_cmdData.ConnInfo = new CConnScreenInfo()
                    {
                        IsConnect = dataLcrType != null,
                        DevInfo = m_dev.DevInfo
                    };
                }
                //Output post-processing
                if (m_commandInfo != null)
                {
                    // PostProc is called on failure as well, with IsSuccess false and LcrType
                    // null, so handlers must check the flag.
                    m_commandInfo.PostProc?.Invoke(m_cmdData);
                }

                return m_cmdData.IsSuccess;
            }
            catch (Exception ex)
            {
                // The command error is recorded before rethrowing so that callers that catch the
                // exception can still read the failure reason.
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);

                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// Get Output Data
        /// </summary>
        /// <returns>Command execution result storage instance</returns>
        public override IDataDevOutput Output()
        {
            return m_cmdData;
        }

        /// <summary>
        /// Lcr_Type acquisition process
        /// </summary>
        /// <returns>Lcr_Type</returns>
        private DataLcrType Request()
        {
            try
            {
                //Only LCR meter processing
                if (m_dev.DevNo != E_DEVTYP_NO.DNO_LCR_MET)
                {
                    SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                    return null;
                }

                CInductanceMeterBase lcr = m_dev as CInductanceMeterBase;
                if (lcr == null)
                {
                    SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                    return null;
                }
                // The lock on the meter instance serialises this query with the measure and set
                // commands, which lock the same device object.
                lock (lcr)
                {
                    //communication confirmation
                    if (lcr.IsConnect == false)
                    {
                        //End without executing if not connected
                        SetErr(E_DEV_CMD_ERR.ERR_NOT_CONN);

                        return null;
                    }

                    //Get Lcr_Type
                    DataLcrType dataLcrType = lcr.GetConnectLcrTypeAndChange(m_changeLcrType);
                    if (dataLcrType == null)
                    {
                        //An error has occurred
                        CInductanceMeterBase.E_ERR_CODE lcrErr;
                        // LastErrCode is a raw number; a value outside E_ERR_CODE is reported as
                        // an internal error and not mapped.
                        if (!CTools.TryEnumCast<CInductanceMeterBase.E_ERR_CODE>(lcr.LastErrCode, out lcrErr))
                        {
                            SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                        }
                        else
                        {
                            SetErr(ConvInductanceMeterErrToCmdErr(lcrErr));
                        }

                        return null;
                    }

                    // ok
                    return dataLcrType;
                }
            }
            catch (Exception ex)
            {
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);

                m_wlog.LogErr(ex);
                // Both Request and Execute log the exception and rethrow, so one failure is
                // written to the log twice.
                throw;
            }
        }
    }
}
