/*
 * Application-wide enums grouped by area: analysis options, chart and screen display, slurry
 * material choices, device and measurement states, CSV and R-edit file options, and license and
 * logging. Most rely on implicit numbering from 0, so the first member is what an unset field
 * holds. E_USBIF_TARGET_DEVICE and E_LOG_ID are [Flags] enums with one bit per member, so their
 * members can be combined with bitwise OR.
 */
using System;

namespace SlurryImpedMeasApp
{
    #region 解析
    public enum E_ANALYSIS_STATUS
    {
        UNKNOWN
    ,   PROCESSING
    ,   COMPLETED
    }

    public enum E_ANA_CUTOFF_MODE
    {
        AUTO
    ,   MANUAL_HIGH_AUTO_LOW
    ,   MANUAL_BOTH
    }

    public enum E_ANA_INIT_VALUE
    {
        AUTO
    ,   MANUAL
    }

    /// <summary>
    /// ONE to FOUR equal their count (THREE is 3) and AUTO is 5; the default value 0 matches no
    /// member, so an uninitialised field of this type is not a valid choice.
    /// </summary>
    public enum E_ANA_RELAXATION_PROCESS_NUM
    {
        ONE = 1
    ,   TWO = 2
    ,   THREE = 3
    ,   FOUR = 4
    ,   AUTO = 5
    }

    public enum E_HIGH_FREQ_EEC
    {
        NONE
    ,   R_L
    ,   OTHER
    }

    public enum E_LOW_FREQ_EEC
    {
        CPE
    ,   R_CPE
    ,   OTHER
    }

    /// <summary>
    /// Same choices with different numbers: AUTO is 0 here and NUM_1 to NUM_4 are 1 to 4, whereas
    /// E_ANA_RELAXATION_PROCESS_NUM puts AUTO at 5. Converting between the two through int keeps
    /// counts 1 to 4, but AUTO lands on an undefined value in either direction.
    /// </summary>
    public enum E_RELAXATION_PROCESSES
    {
        AUTO
    ,   NUM_1
    ,   NUM_2
    ,   NUM_3
    ,   NUM_4
    }

    public enum E_RLAXATION_NAME
    {
        NO_SELECT
    ,   THE_HIGHEST
    ,   SECOND_HIGHEST
    ,   OTHER_THAN
    ,   THE_LOWEST
    ,   SECOND_LOWEST
    }
    #endregion

    #region 表示
    public enum E_AXIS_TYPE
    {
        E_AXIS_LINEAR
    ,   E_AXIS_LOG
    }

    public enum E_CHART_PARAMETER
    {
        AVERAGE
    ,   DEVIATION
    ,   RANGE_MIN
    ,   RANGE_MAX
    }

    public enum E_FONT_WEIGHT
    {
        Thin
    ,   ExtraLight
    ,   UltraLight
    ,   Light
    ,   Normal
    ,   Regular
    ,   Medium
    ,   DemiBold
    ,   SemiBold
    ,   Bold
    ,   ExtraBold
    ,   UltraBold
    ,   Black
    ,   Heavy
    ,   ExtraBlack
    ,   UltraBlack
    }

    public enum E_SCREEN_TYPE
    {
        MAIN
    ,   PAGE_MEAS
    ,   PAGE_ANA
    ,   PAGE_VIEW
    ,   SETTING
    ,   CALIB
    ,   REDIT0
    ,   REDIT1
    ,   APP_SETTING
    ,   COMM_SETTING
    ,   MANAGER
    ,   VERSION
    ,   LICENSE
    ,   PRESETLIST
    }
    #endregion

    #region 材料
    /// <summary>
    /// Every material enum in this region (binder, conductive agent, dispersant, active material,
    /// solvent) starts with NO_SELECT at 0, so an unset field means nothing chosen; where NONE
    /// exists it is a separate, explicit choice with a nonzero value.
    /// </summary>
    public enum E_BINDER_NAME
    {
        NO_SELECT
    ,   PVDF
    ,   SBR
    ,   NONE
    ,   PTFE
    }

    public enum E_CONDUCTIVE_NAME
    {
        NO_SELECT
    ,   AB
    ,   FB
    ,   GRAPHITE
    ,   CNT
    }

    public enum E_DISPERSANT_NAME
    {
        NO_SELECT
    ,   NONE
    ,   PVP
    ,   MC
    ,   CMC
    }

    public enum E_METERIAL_NAME
    {
        NO_SELECT
    ,   NMC
    ,   LFP
    ,   NCA
    ,   LCO
    ,   LMO
    ,   LI_CFX_MNO2
    ,   NONE
    ,   GRAPHITE
    ,   SIO
    ,   SI
    ,   LTO
    ,   ACTIVATED_CARBON
    }

    public enum E_SOLVENT_NAME
    {
        NO_SELECT
    ,   NMP
    ,   WATER
    }
    #endregion

    #region 機器・測定
    public enum E_CALIB_TYPE
    {
        LCR_INIT
    ,   LCR_OPEN
    ,   LCR_SHORT
    }

    public enum E_COM_STATUS
    {
        UNKNOWN
    ,   KNOW_DISCONNECT
    ,   CONNECT
    }

    public enum E_CONN_DEVICE
    {
        SEARCH
    ,   CONNECTED
    ,   DISCONNECTED
    }

    public enum E_MEAS_ERR
    {
        SUCCESS
    ,   UNKNOWN
    ,   NOT_CONNECT
    ,   FAILED_COMMUNICATION
    ,   FAILED_MEASURE
    ,   FAILED_GET_SETTINGS
    ,   FAILED_SAVE_CSV
    ,   FAILED_INIT_SET
    ,   INTERNAL
    }

    public enum E_MEAS_FILE_LOAD_RES
    {
        SUCCESS
    ,   INCOMPATIBLE
    }

    public enum E_MEAS_FORMAT_TYPE
    {
        AUTO
    ,   PRESET
    }

    public enum E_MEAS_LEVEL
    {
        AUTO
    ,   MANUAL
    }

    public enum E_TASK_MEAS_STAT
    {
        IDLE
    ,   RUN
    }

    public enum E_UNIT_OF_WAIT
    {
        UNIT_N
    ,   UNIT_PA
    }

    internal enum E_USBIF_SEARCH_MODE
    {
        ALL_PORT
    ,   USB_ONLY
    }

    /// <summary>
    /// Powers of two, so combinations are sums: the first two members together give 3. ALL is its
    /// own bit 8, not the union of the other three (which would be 7), so a test for ALL checks
    /// that bit alone.
    /// </summary>
    [Flags]
    internal enum E_USBIF_TARGET_DEVICE
    {
        HIOKI = 1
    ,   WIN_STANDARD = 2
    ,   OTHER = 4
    ,   ALL = 8
    }
    #endregion

    #region ファイル
    public enum E_CSV_DECIMAL_SEPARATOR
    {
        PERIOD
    ,   COMMA
    }

    public enum E_CSV_DELIMITERS
    {
        PERIOD
    ,   COMMA
    ,   SEMICOLON
    }

    public enum E_WITH_MEAS_CSV_HEADER
    {
        WITH_HEADER
    ,   WITHOUT_HEADER
    }

    public enum E_REDIT_COMMON_CALC_TYPE
    {
        FITTING
    ,   AVERAGE
    ,   ONE_POINT
    }

    public enum E_REDIT_MODE
    {
        NON_EDIT
    ,   EDIT
    }
    #endregion

    #region ライセンス・共通
    public enum E_LICENSE_ERR
    {
        SUCCESS
    ,   USB_KEY_ERR
    ,   NOT_USABLE_ERR
    ,   DISABLED_ERR
    ,   SIGNATURE_ERR
    ,   FORMAT_ERR
    ,   EXPIRED_ERR
    ,   MISMATCH_CODE_ERR
    ,   OTHER_ERR
    }

    public enum E_LICENSE_TYPE
    {
        USB_DONGLE
    ,   LICENSE_FILE
    }

    /// <summary>
    /// Each log id is a separate bit; APP | ANALYSIS gives 5, and DEFAULT is bit 8 rather than 0.
    /// </summary>
    [Flags]
    public enum E_LOG_ID
    {
        APP = 1
    ,   DATA_ACQ = 2
    ,   ANALYSIS = 4
    ,   DEFAULT = 8
    }

    public enum E_STATUS
    {
        SUCCESS
    ,   WARNING
    ,   ERROR
    }
    #endregion
}
