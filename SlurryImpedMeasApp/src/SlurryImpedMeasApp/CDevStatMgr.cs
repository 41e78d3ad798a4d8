using System;
using System.Collections.Generic;
using System.Linq;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Device status management class
    /// </summary>
    class CDevStatMgr
    {
        #region Table of status strings

        /// <summary>
        /// Displacer, string of measurement value error code
        /// </summary>
        private const string ERR_MSG_DM_AMP = "Displacer Amp Error";
        /// <summary>
        /// The displacer and pressure tables share the same "+OVER" and "-OVER" texts, which is why
        /// reverse lookups are done per device table.
        /// </summary>
        private const string ERR_MSG_DM_P_OVER = "+OVER";
        private const string ERR_MSG_DM_M_OVER = "-OVER";
        private const string ERR_MSG_DM_DISP = "Displacer Error";

        /// <summary>
        /// Pressure meter, string of measurement value error code
        /// </summary>
        private const string ERR_MSG_PM_P_OVER = "+OVER";
        private const string ERR_MSG_PM_M_OVER = "-OVER";
        private const string ERR_MSG_PM_PRESS = "Pressure Error";

        /// <summary>
        /// LCR meter, measurement value error code string
        /// </summary>
        private const string ERR_MSG_LCR_SAMPLING = "Err001: Sampling Error";
        private const string ERR_MSG_LCR_OVER_CUR = "Err002: Over Current Error";
        private const string ERR_MSG_LCR_CONTACT = "Err003: Contact Error";
        private const string ERR_MSG_LCR_UNDER_FLOW = "Err004: Under Flow";
        private const string ERR_MSG_LCR_OVER_FLOW = "Err005: Over Flow";
        /// <summary>
        /// This text also uses the "Err005" prefix, the same one as Over Flow.
        /// </summary>
        private const string ERR_MSG_LCR_HI_BATT = "Err005: HI BATT Error";

        /// <summary>
        /// High-resolution ohmmeter, measured value error code string
        /// </summary>
        private const string ERR_MSG_RM_OVER = "Err015: ±OverRange";
        private const string ERR_MSG_RM_MEAS = "Err011: RM Meas Error";

        /// <summary>
        /// Correspondence table between Displacer measurement value error code and character string
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_DM, string> m_measErrToStrDmTbl = new Dictionary<E_MEAS_VAL_ERR_DM, string>()
        {
            { E_MEAS_VAL_ERR_DM.AMP_ERR, ERR_MSG_DM_AMP },
            { E_MEAS_VAL_ERR_DM.PLUS_OVER, ERR_MSG_DM_P_OVER },
            { E_MEAS_VAL_ERR_DM.MINUS_OVER, ERR_MSG_DM_M_OVER },
            { E_MEAS_VAL_ERR_DM.DISP_ERR, ERR_MSG_DM_DISP },
            { E_MEAS_VAL_ERR_DM.OTHER_ERR, ERR_MSG_DM_DISP },
            { E_MEAS_VAL_ERR_DM.NORMAL, "" },
        };

        /// <summary>
        /// Correspondence table between pressure meter measurement value error code and character string
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_PM, string> m_measErrToStrPmTbl = new Dictionary<E_MEAS_VAL_ERR_PM, string>()
        {
            { E_MEAS_VAL_ERR_PM.PLUS_OVER, ERR_MSG_PM_P_OVER },
            { E_MEAS_VAL_ERR_PM.MINUS_OVER, ERR_MSG_PM_M_OVER },
            { E_MEAS_VAL_ERR_PM.OTHER_ERR, ERR_MSG_PM_PRESS },
            { E_MEAS_VAL_ERR_PM.NORMAL, "" },
        };

        /// <summary>
        /// Correspondence table between LCR meter measurement value error code and character string
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_LCR, string> m_measErrToStrLcrTbl = new Dictionary<E_MEAS_VAL_ERR_LCR, string>()
        {
            { E_MEAS_VAL_ERR_LCR.SAMPLE_ERR, ERR_MSG_LCR_SAMPLING },
            { E_MEAS_VAL_ERR_LCR.HI_BATT, ERR_MSG_LCR_HI_BATT },
            { E_MEAS_VAL_ERR_LCR.OVER_CURR, ERR_MSG_LCR_OVER_CUR },
            { E_MEAS_VAL_ERR_LCR.NC_A_HL, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.NC_A_L, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.NC_A_H, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.NC_B_HL, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.NC_B_L, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.NC_B_H, ERR_MSG_LCR_CONTACT },
            { E_MEAS_VAL_ERR_LCR.MINUS_OVER, ERR_MSG_LCR_UNDER_FLOW },
            { E_MEAS_VAL_ERR_LCR.PLUS_OVER, ERR_MSG_LCR_OVER_FLOW },
            { E_MEAS_VAL_ERR_LCR.HI_Z_OUT, "" },
            { E_MEAS_VAL_ERR_LCR.LEVEL_ERR, "" },
            { E_MEAS_VAL_ERR_LCR.DISP_OUT, "" },
            { E_MEAS_VAL_ERR_LCR.TC_ERR, "" },
            { E_MEAS_VAL_ERR_LCR.REF_VAL_OUT, "" },
            { E_MEAS_VAL_ERR_LCR.NO_MEAS, "" },
            { E_MEAS_VAL_ERR_LCR.OTHER_ERR, "" },
            { E_MEAS_VAL_ERR_LCR.NORMAL, "" },
        };

        /// <summary>
        /// Correspondence table between measured value error code and character string of high-resolution ohmmeter
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_RM, string> m_measErrToStrRmTbl = new Dictionary<E_MEAS_VAL_ERR_RM, string>()
        {
            { E_MEAS_VAL_ERR_RM.OVER_RANGE, ERR_MSG_RM_OVER },
            { E_MEAS_VAL_ERR_RM.MEAS_ERR, ERR_MSG_RM_MEAS },
            { E_MEAS_VAL_ERR_RM.OTHER_ERR, ERR_MSG_RM_MEAS },
            { E_MEAS_VAL_ERR_RM.NORMAL, "" },
        };

        #endregion

        #region Measured value error code status correspondence table

        /// <summary>
        /// Displacer Correspondence table between meter measurement value error code and status
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_DM, E_STATUS> m_measErrToStatDmTbl = new Dictionary<E_MEAS_VAL_ERR_DM, E_STATUS>()
        {
            { E_MEAS_VAL_ERR_DM.NORMAL, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_DM.AMP_ERR, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_DM.PLUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_DM.MINUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_DM.DISP_ERR, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_DM.OTHER_ERR, E_STATUS.WARNING }
        };

        /// <summary>
        /// Correspondence table between pressure meter measurement value error code and state
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_PM, E_STATUS> m_measErrToStatPmTbl = new Dictionary<E_MEAS_VAL_ERR_PM, E_STATUS>()
        {
            { E_MEAS_VAL_ERR_PM.NORMAL, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_PM.PLUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_PM.MINUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_PM.OTHER_ERR, E_STATUS.WARNING }
        };

        /// <summary>
        /// Correspondence table between LCR meter measurement value error code and state
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_LCR, E_STATUS> m_measErrToStatLcrTbl = new Dictionary<E_MEAS_VAL_ERR_LCR, E_STATUS>()
        {
            { E_MEAS_VAL_ERR_LCR.NORMAL, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.SAMPLE_ERR, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.HI_BATT, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.OVER_CURR, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_A_HL, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_A_L, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_A_H, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_B_HL, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_B_L, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.NC_B_H, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.MINUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_LCR.PLUS_OVER, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_LCR.HI_Z_OUT, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.LEVEL_ERR, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.DISP_OUT, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.TC_ERR, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.REF_VAL_OUT, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_LCR.NO_MEAS, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_LCR.OTHER_ERR, E_STATUS.ERROR }
        };

        /// <summary>
        /// Correspondence table between high resolution ohmmeter measurement value error code and status
        /// </summary>
        private static readonly Dictionary<E_MEAS_VAL_ERR_RM, E_STATUS> m_measErrToStatRmTbl = new Dictionary<E_MEAS_VAL_ERR_RM, E_STATUS>()
        {
            { E_MEAS_VAL_ERR_RM.NORMAL, E_STATUS.SUCCESS },
            { E_MEAS_VAL_ERR_RM.OVER_RANGE, E_STATUS.WARNING },
            { E_MEAS_VAL_ERR_RM.MEAS_ERR, E_STATUS.ERROR },
            { E_MEAS_VAL_ERR_RM.OTHER_ERR, E_STATUS.ERROR }
        };

        #endregion

        #region Object error control

        /// <summary>
        /// Correspondence table between strings and object errors
        /// </summary>
        private static readonly Dictionary<E_MEAS_ERR, string> m_measErrToMsgTbl = new Dictionary<E_MEAS_ERR, string>()
        {
            { E_MEAS_ERR.SUCCESS, CGMsgId.MSG_MEAS_SUCCESS },
            { E_MEAS_ERR.UNKNOWN, CGMsgId.ERR_MEAS_UNKNOWN },
            { E_MEAS_ERR.NOT_CONNECT, CGMsgId.ERR_MEAS_NOT_CONNECT },
            { E_MEAS_ERR.FAILED_COMMUNICATION, CGMsgId.ERR_MEAS_COMM_FAILED },
            { E_MEAS_ERR.FAILED_MEASURE, CGMsgId.ERR_MEAS_FAILED_GET_VALUE },
            { E_MEAS_ERR.FAILED_GET_SETTINGS, CGMsgId.ERR_MEAS_GET_SETTING_FAILED },
            { E_MEAS_ERR.FAILED_SAVE_CSV, CGMsgId.ERR_MEAS_FAILED_FILE },
            { E_MEAS_ERR.FAILED_INIT_SET, CGMsgId.ERR_MEAS_INIT_DEVICE },
            { E_MEAS_ERR.INTERNAL, CGMsgId.ERR_COMMON_INTERNAL_ERR },
        };
        #endregion

        #region Getter function

        /// <summary>
        /// Get measured value error message
        /// </summary>
        /// <param name="status">Displacer Measurement Value Error Code</param>
        /// <returns>Measured value error message</returns>
        public static string GetMeasStatMsg(E_MEAS_VAL_ERR_DM status)
        {
            string ret = "";
            // A missing key gives "", the same result as NORMAL, so callers cannot tell an unknown
            // code from a normal one.
            if(m_measErrToStrDmTbl.TryGetValue( status, out ret))
            {
                return ret;
            }
            return "";
        }

        /// <summary>
        /// Get measured value error message
        /// </summary>
        /// <param name="status">Pressure meter measurement value error code</param>
        /// <returns>Measured value error message</returns>
        public static string GetMeasStatMsg(E_MEAS_VAL_ERR_PM status)
        {
            string ret = "";
            if (m_measErrToStrPmTbl.TryGetValue(status, out ret))
            {
                return ret;
            }
            return "";
        }

        /// <summary>
        /// Get measured value error message
        /// </summary>
        /// <param name="status">LCR meter measurement value error code</param>
        /// <returns>Measured value error message</returns>
        public static string GetMeasStatMsg(E_MEAS_VAL_ERR_LCR status)
        {
            string ret = "";
            if (m_measErrToStrLcrTbl.TryGetValue(status, out ret))
            {
                return ret;
            }
            return "";
        }

        /// <summary>
        /// Get measured value error message
        /// </summary>
        /// <param name="status">High resolution ohmmeter measurement value error code</param>
        /// <returns>Measured value error message</returns>
        public static string GetMeasStatMsg(E_MEAS_VAL_ERR_RM status)
        {
            string ret = "";
            if (m_measErrToStrRmTbl.TryGetValue(status, out ret))
            {
                return ret;
            }
            return "";
        }

        /// <summary>
        /// Get Displacer measurement value error code from status message
        /// </summary>
        /// <param name="msg">status message</param>
        /// <returns>Displacer measurement value error code</returns>
        public static E_MEAS_VAL_ERR_DM GetStatMsgToMeasCodeDm(string msg)
        {
            //Search
            var findList = m_measErrToStrDmTbl.Where(item => item.Value == msg);

            //Get the first element of the search result
            if (findList.Any())
            {
                return findList.First().Key;
            }

            //Search fails, default normal solution
            return E_MEAS_VAL_ERR_DM.NORMAL;
        }

        /// <summary>
        /// Get pressure gauge measurement value error code from status message
        /// </summary>
        /// <param name="msg">status message</param>
        /// <returns>Pressure meter measurement value error code</returns>
        public static E_MEAS_VAL_ERR_PM GetStatMsgToMeasCodePm(string msg)
        {
            //Search
            var findList = m_measErrToStrPmTbl.Where(item => item.Value == msg);

            //Get the first element of the search result
            if (findList.Any())
            {
                return findList.First().Key;
            }

            //Search failed, default normal solution
            return E_MEAS_VAL_ERR_PM.NORMAL;
        }

        /// <summary>
        /// Get status display string
        /// </summary>
        /// <param name="valueStatus">Displacer Measurement Value Error Code</param>
        /// <returns>State</returns>
        public static E_STATUS GetStatus(E_MEAS_VAL_ERR_DM valueStatus)
        {
            E_STATUS ret;
            if (m_measErrToStatDmTbl.TryGetValue(valueStatus, out ret))
            {
                return ret;
            }
            // Any code that is not in the table is treated as an error, never as success.
            return E_STATUS.ERROR;
        }

        /// <summary>
        /// Get status display string
        /// </summary>
        /// <param name="valueStatus">Pressure meter measurement value error code</param>
        /// <returns>State</returns>
        public static E_STATUS GetStatus(E_MEAS_VAL_ERR_PM valueStatus)
        {
            E_STATUS ret;
            if (m_measErrToStatPmTbl.TryGetValue(valueStatus, out ret))
            {
                return ret;
            }
            return E_STATUS.ERROR;
        }

        /// <summary>
        /// Get status display string
        /// </summary>
        /// <param name="valueStatus">LCR meter measurement value error code</param>
        /// <returns>State</returns>
        public static E_STATUS GetStatus(E_MEAS_VAL_ERR_LCR valueStatus)
        {
            E_STATUS ret;
            if (m_measErrToStatLcrTbl.TryGetValue(valueStatus, out ret))
            {
                return ret;
            }
            return E_STATUS.ERROR;
        }

        /// <summary>
        /// Get status display string
        /// </summary>
        /// <param name="valueStatusLcr">LCR meter measurement value error code (int type)</param>
        /// <returns>State</returns>
        public static E_STATUS GetStatusLcr(int valueStatusLcr)
        {
            try
            {
                // Casting an int to an enum never throws, so an undefined value gets ERROR from
                // the table lookup instead of through the catch.
                return GetStatus((E_MEAS_VAL_ERR_LCR)valueStatusLcr);
            }
            catch (Exception )
            {
                return E_STATUS.ERROR;
            }
        }

        /// <summary>
        /// Get status display string
        /// </summary>
        /// <param name="valueStatus">Measurement value error code of high resolution ohmmeter</param>
        /// <returns>State</returns>
        public static E_STATUS GetStatus(E_MEAS_VAL_ERR_RM valueStatus)
        {
            E_STATUS ret;
            if (m_measErrToStatRmTbl.TryGetValue(valueStatus, out ret))
            {
                return ret;
            }
            return E_STATUS.ERROR;
        }

        /// <summary>
        /// Get the order of the measured value error code of Displacer
        /// </summary>
        /// <param name="valueStatus">Displacer Measurement Value Error Code</param>
        /// <returns>Sequence</returns>
        public static int GetMeasValOrder( E_MEAS_VAL_ERR_DM valueStatus )
        {
            // This relies on the enumeration order of Dictionary.Keys, which follows insertion
            // order as long as no entry is removed. A code that is not in the table returns -1.
            return m_measErrToStrDmTbl.Keys.ToList().FindIndex( item => item == valueStatus);
        }

        /// <summary>
        /// Get the order of the pressure gauge measurement value error code.
        /// </summary>
        /// <param name="valueStatus">Pressure meter measurement value error code</param>
        /// <returns>Sequence</returns>
        public static int GetMeasValOrder(E_MEAS_VAL_ERR_PM valueStatus)
        {
            return m_measErrToStrPmTbl.Keys.ToList().FindIndex(item => item == valueStatus);
        }

        /// <summary>
        /// Get the order of the LCR meter measurement value error code
        /// </summary>
        /// <param name="valueStatus">LCR meter measurement value error code</param>
        /// <returns>Sequence</returns>
        public static int GetMeasValOrder(E_MEAS_VAL_ERR_LCR valueStatus)
        {
            return m_measErrToStrLcrTbl.Keys.ToList().FindIndex(item => item == valueStatus);
        }

        /// <summary>
        /// Get the sequence of high resolution ohmmeter measurement value error code
        /// </summary>
        /// <param name="valueStatus">Measurement value error code of high resolution ohmmeter</param>
        /// <returns>Sequence</returns>
        public static int GetMeasValOrder(E_MEAS_VAL_ERR_RM valueStatus)
        {
            return m_measErrToStrRmTbl.Keys.ToList().FindIndex(item => item == valueStatus);
        }

        /// <summary>
        /// Compare the order of Displacer measurement error code
        /// </summary>
        /// <param name="stat1">First stat</param>
        /// <param name="stat2">Second stat</param>
        /// <returns>Result</returns>
        public static int CompareMeasValOrder(E_MEAS_VAL_ERR_DM stat1, E_MEAS_VAL_ERR_DM stat2)
        {
            // Get order
            int stat1Order = GetMeasValOrder(stat1);
            int stat2Order = GetMeasValOrder(stat2);

            // Prepare return value
            int ret = 0;

            // Compare
            if (stat1Order < stat2Order)
            {
                ret = -1;

            }else if(stat1Order > stat2Order)
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Compare order of pressure gauge measurement error codes
        /// </summary>
        /// <param name="stat1">First stat</param>
        /// <param name="stat2">Second stat</param>
        /// <returns>Result</returns>
        public static int CompareMeasValOrder(E_MEAS_VAL_ERR_PM stat1, E_MEAS_VAL_ERR_PM stat2)
        {
            // Get order
            int stat1Order = GetMeasValOrder(stat1);
            int stat2Order = GetMeasValOrder(stat2);

            // Prepare return value
            int ret = 0;

            // Compare
            if (stat1Order < stat2Order)
            {
                ret = -1;

            }
            else if (stat1Order > stat2Order)
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Compare LCR meter measurement error code
        /// </summary>
        /// <param name="stat1">First stat</param>
        /// <param name="stat2">Second stat</param>
        /// <returns>Result</returns>
        public static int CompareMeasValOrder(E_MEAS_VAL_ERR_LCR stat1, E_MEAS_VAL_ERR_LCR stat2)
        {
            // Get order
            int stat1Order = GetMeasValOrder(stat1);
            int stat2Order = GetMeasValOrder(stat2);

            // Prepare return value
            int ret = 0;

            // Compare
            if (stat1Order < stat2Order)
            {
                ret = -1;

            }
            else if (stat1Order > stat2Order)
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Compare order of high resolution ohmmeter measurement error code
        /// </summary>
        /// <param name="stat1">First stat</param>
        /// <param name="stat2">Second stat</param>
        /// <returns>Result</returns>
        public static int CompareMeasValOrder(E_MEAS_VAL_ERR_RM stat1, E_MEAS_VAL_ERR_RM stat2)
        {
            // Get order
            int stat1Order = GetMeasValOrder(stat1);
            int stat2Order = GetMeasValOrder(stat2);

            // Prepare return value
            int ret = 0;

            // Compare
            if (stat1Order < stat2Order)
            {
                ret = -1;

            }
            else if (stat1Order > stat2Order)
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Get the object error window message string
        /// </summary>
        /// <param name="errCode">Object error</param>
        /// <returns>Character string</returns>
        public static string GetErrDialogMessage(E_MEAS_ERR errCode)
        {
            // Codes with no entry in the table fall back to ERR011-999.
            string stCode = CGMsgId.ERR_MEAS_UNKNOWN;
            if (m_measErrToMsgTbl.ContainsKey(errCode))
            {
                stCode = m_measErrToMsgTbl[errCode];
            }

            string stMsg = App.AppMessage.GetMessage(stCode);
            // If the message resource has no text for the mapped code, the generic ERR011-999 text
            // is used instead.
            if (String.IsNullOrEmpty(stMsg))
            {
                stMsg = App.AppMessage.GetMessage(CGMsgId.ERR_MEAS_UNKNOWN);
            }

            return stMsg;
        }

        #endregion
    }
}
