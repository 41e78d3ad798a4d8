using DS.Tools;
using System;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Device acquisition setting information command class
    /// </summary>
    class CDevCmdReq : CDevCmdBase
    {
        /// <summary>
        /// Get setting information from device
        /// </summary>
        private IDataDevReq m_reqDevInfo = new DataReqNull();

        /// <summary>
        /// Constructor
        /// </summary>
        ///<param name="logger">Log output instance</param>
        /// <param name="dev">Instance to be executed</param>
        /// <param name="name">Command name</param>
        public CDevCmdReq(DS.LogSpace.ILocalLog logger, IDevBase dev, string name) : base(logger, dev)
        {
            m_commandName = name;
        }

        /// <summary>
        /// Command execution
        /// </summary>
        /// <returns>Command execution result</returns>
        public override bool Execute()
        {
            try
            {
                //Setting information acquisition process
                bool isSuccess = RequestSettings();

                if (m_reqDevInfo != null)
                {
                    m_reqDevInfo.IsSuccess = isSuccess;
                }
                //Output post-processing
                if (m_commandInfo != null)
                {
                    // PostProc receives a new DataOutput holding only the flag; the settings
                    // themselves are read through Output().
                    m_commandInfo.PostProc?.Invoke(new DataOutput()
                    {
                        IsSuccess = isSuccess
                    });
                }

                return isSuccess;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// Get Output Data
        /// </summary>
        /// <returns>Device setting information storage instance</returns>
        public override IDataDevOutput Output()
        {
            return m_reqDevInfo;
        }

        /// <summary>
        /// Setting information acquisition process
        /// </summary>
        /// <returns>Execution judgment result</returns>
        private bool RequestSettings()
        {
            try
            {
                CInductanceMeterBase lcr;

                switch (m_dev.DevNo)
                {
                    case E_DEVTYP_NO.DNO_LCR_MET:
                        {
                            //Process only LCR meter
                            lcr = m_dev as CInductanceMeterBase;

                            break;
                        }

                    default:
                        {
                            //No additional operation required
                            return true;
                        }
                }

                if (lcr == null)
                {
                    SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                    return false;
                }

                lock (lcr)
                {
                    //Get data from device
                    m_reqDevInfo = lcr.RequestSettings();
                    if (m_reqDevInfo == null || !m_reqDevInfo.IsSuccess)
                    {
                        CInductanceMeterBase.E_ERR_CODE lcrErr;
                        // An unknown numeric error code is reported as an internal error; known
                        // codes are translated to command errors.
                        if (!CTools.TryEnumCast<CInductanceMeterBase.E_ERR_CODE>(lcr.LastErrCode, out lcrErr))
                        {
                            SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                        }
                        else
                        {
                            SetErr(ConvInductanceMeterErrToCmdErr(lcrErr));
                        }

                        return false;
                    }
                }

                //success
                return true;
            }
            catch (Exception ex)
            {
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
                m_wlog.LogErr(ex);
                throw;
            }
        }
    }
}
