using DS.Tools;
using System;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Device setting command class
    /// </summary>
    class CDevCmdSet : CDevCmdBase
    {
        /// <summary>
        /// Measurement Settings
        /// </summary>
        private DataMeasCondition m_condition;

        /// <summary>
        /// Constructor
        /// </summary>
        ///<param name="logger">Log output instance</param>
        /// <param name="dev">Instance to be executed</param>
        /// <param name="name">Command name</param>
        public CDevCmdSet(DS.LogSpace.ILocalLog logger, IDevBase dev, string name) : base(logger, dev)
        {
            m_commandName = name;
        }

        /// <summary>
        /// Initialization process
        /// </summary>
        /// <param name="inData">device measurement Settings</param>
        /// <param name="info">Command information</param>
        /// <returns>Initialization judgment result</returns>
        public override bool Init(object inData = null, CDevCommandInfo info = null)
        {
            //Type conversion
            DataMeasCondition condition = inData as DataMeasCondition;

            if (condition == null)
            {
                //input error
                throw new ArgumentNullException("Argument inData is NULL.");
            }

            //Store command parameters
            m_condition = condition;
            m_commandInfo = info;

            return true;
        }

        /// <summary>
        /// Exec command
        /// </summary>
        /// <returns>Command execution judgment result</returns>
        public override bool Execute()
        {
            // Set requires command info from Init; without it the command fails before touching
            // the device.
            if (m_commandInfo == null)
            {
                m_outData.IsSuccess = false;
                SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);

                return false;
            }

            // Start setting device
            if (Set())
            {
                m_outData.IsSuccess = true;
            }
            else
            {
                m_outData.IsSuccess = false;
                m_wlog.LogErr("Failed device set command. (" + m_dev.Name + ")");
            }

            //Output post-processing
            if (m_commandInfo != null)
            {
                m_commandInfo.PostProc?.Invoke(m_outData);
            }

            return m_outData.IsSuccess;
        }

        /// <summary>
        /// Start setting device
        /// </summary>
        /// <returns>Setting judgment result</returns>
        private bool Set()
        {
            try
            {
                lock (m_dev)
                {
                    //Convert the setup from the LCR DATA format to the direct sending format
                    if (m_dev.IsConnect)
                    {
                        // The setup is converted to the connected meter's Lcr_Type before
                        // SetParam, so the settings sent match the model. This is skipped when
                        // disconnected, because DevInfo may not describe a meter then.
                        CLcrTypeConverter.ConvertSetup(
                            m_condition.MeasSetups.ThisLcrType,
                            m_dev.DevInfo.OptionObject as DataLcrType,
                            m_wlog);
                    }

                    // The connection is checked separately after the conversion, so a disconnected
                    // device reports ERR_NOT_CONN rather than a conversion error.
                    if (m_dev.IsConnect == false)
                    {
                        SetErr(E_DEV_CMD_ERR.ERR_NOT_CONN);
                        return false;
                    }

                    //Setting value setting
                    if (m_dev.SetParam(m_condition, null) == false)
                    {
                        SetErr(E_DEV_CMD_ERR.ERR_DEVICE_SET);
                        return false;
                    }

                    //success
                    return true;
                }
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
