/*
 * Shared vocabulary for instrument control: enums for measurement mode, trigger sequence,
 * per-instrument reading status, signal output, speed, range and on/off, plus E_DEV_CMD_ERR and
 * the IDevCmd contract for a single device command. The four reading-status enums are separate
 * types, so a status from one instrument family cannot be assigned to another without a cast.
 * E_MEAS_VAL_ERR_LCR gives explicit values out of declaration order (HI_BATT is 20, MINUS_OVER is
 * -7), so any int conversion goes by these numbers, not by position. E_DEV_CMD_ERR numbers NO_ERR
 * to ERR_DEVICE_COMMAND 0 to 3, then groups codes as 21–22, 41–42, 61–64 and 1001–1002.
 */
namespace SlurryImpedMeasApp
{
    #region 通信制御
    /// <summary>モード情報（トリガ・測定・計算）</summary>
    public enum E_MEAS_MODE
    {
        /// <summary>
        /// Implicit values run 0, 1, 2, so an unset E_MEAS_MODE field reads as AC_SWEEP.
        /// </summary>
        AC_SWEEP
    ,   AC_CONT
    ,   DC
    }
   /// <summary>トリガ起動シーケンス</summary>
    public enum E_MEAS_TRIGGER
    {
        /// <summary>
        /// START_IMMEDIATELY is 0 and therefore the default value; FLUCTUATION_AMOUNT is 1 and
        /// FIXED_INTERVAL is 2.
        /// </summary>
        START_IMMEDIATELY
    ,   FLUCTUATION_AMOUNT
    ,   FIXED_INTERVAL
    }
    #endregion

    /// <summary>データ測定値解析状態結果統合型</summary>
    public enum E_MEAS_VAL_ERR_LCR
    {
        /// <summary>正常</summary>
                      NORMAL            =  0
        /// <summary>予備。エラー値全振りがあるため。</summary>
                   ,  SAMPLE_ERR        =  9
        /// <summary>電池切れ間近を知らせる【内部電子電池】</summary>
                   ,  HI_BATT           = 20
        /// <summary>過電流【LCRが推奨した測定電流値を超える値で測定した可能性】</summary>
                   ,  OVER_CURR         = 19
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_A_HL           = 17
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_A_L            = 16
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_A_H            = 15
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_B_HL           = 14
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_B_L            = 13
        /// <summary>電極未接続（※DC-ACアダプタ用）</summary>
                   ,  NC_B_H            = 12
        /// <summary>測定値下限オーバー</summary>
                   ,  MINUS_OVER        = -7
        /// <summary>測定値上限オーバー</summary>
                   ,  PLUS_OVER         = 7
        /// <summary>校正不足</summary>
                   ,  HI_Z_OUT          = 5
        /// <summary>印加電圧変動発生</summary>
                   ,  LEVEL_ERR         = 4
        /// <summary>表示値がセグメントオーバーなっている(999999, M9999, 9.9999M)</summary>
                   ,  DISP_OUT          = 3
        /// <summary>想定外の温度変化を検知した【※本機器ではサポートしていない】</summary>
                   ,  TC_ERR            = 18
        /// <summary>校正不足</summary>
                   ,  REF_VAL_OUT       = 2
        /// <summary>測定失敗</summary>
                   ,  NO_MEAS           = 1
        ,  OTHER_ERR        = -1
    }

    /// <summary>データ測定値解析状態結果統合型(RM3542:RS232C対応)</summary>
    public enum E_MEAS_VAL_ERR_RM
    {
        /// <summary>正常</summary>
                      NORMAL = 0
        /// <summary>未確定（測定対象物が高インピーダンス、FASTモードで測定値がフリッカ）、レンジオーバーなど<br/>（LCRメータから「------Ohm」を受信）</summary>
                   ,  OVER_RANGE = 1
        /// <summary>測定エラー</summary>
                   ,  MEAS_ERR = 2
        /// <summary>その他エラー</summary>
                   ,  OTHER_ERR = 3
    }

    /// <summary>データ測定値解析状態結果統合型(DM7555用)</summary>
    public enum E_MEAS_VAL_ERR_DM
    {
        /// <summary>正常</summary>
                      NORMAL = 0
        /// <summary>測定値が測定信号の25%以下だった</summary>
                   ,  AMP_ERR = 1
        /// <summary>測定値が＋12000カウント、または＋2000％を上回っていた</summary>
                   ,  PLUS_OVER = 2
        /// <summary>測定値が－12000カウント、または－2000％を下回っていた</summary>
                   ,  MINUS_OVER = 3
        /// <summary>正反射光レベルが低下した</summary>
                   ,  DISP_ERR = 4
        /// <summary>その他エラー</summary>
                   ,  OTHER_ERR = 5
    };

    /// <summary>データ測定値解析状態結果統合型(RM3548用)</summary>
    public enum E_MEAS_VAL_ERR_PM
    {
        /// <summary>正常</summary>
                      NORMAL = 0
        /// <summary>測定値が＋20000%を上回っていた</summary>
                   ,  PLUS_OVER = 1
        /// <summary>測定値が－1999%を上回っていた</summary>
                   ,  MINUS_OVER  = 2
        /// <summary>その他エラー</summary>
                   ,  OTHER_ERR  = 3
    };

    /// <summary>LCRメータ測定信号出力設定</summary>
    public enum E_LCR_SIGNAL_MODE
    {
            /// <summary>
            /// V is 0, CV 1 and CC 2, so a zero-initialised setting means plain voltage output
            /// rather than either constant mode.
            /// </summary>
            V,      // 電圧出力
        /// <summary>定電圧出力</summary>
            CV, 
        /// <summary>定電流出力</summary>
            CC
    }

    /// <summary>LCRメータ測定速度定義</summary>
    public enum E_LCR_SPEED
    {
        /// <summary>速い</summary>
                FAST,
        /// <summary>普通</summary>
                MEDIUM,
        /// <summary>遅い</summary>
                SLOW,
        /// <summary>遅い2</summary>
                SLOW2
    }

    /// <summary>LCRメータ測定速度定義(RM3542:RS232C対応)</summary>
    public enum E_RM_SPEED
    {
        /// <summary>速い</summary>
                FAST,
        /// <summary>普通</summary>
                MEDIUM,
        /// <summary>遅い1</summary>
                SLOW1,
        /// <summary>遅い2</summary>
                SLOW2
    }

    /// <summary>LCRメータレンジ設定情報</summary>
    public enum E_RM_RANGE
    {
                /// <summary>
                /// The twelve members take implicit values 0 to 11, one below their suffix:
                /// RANGE_01 is 0 and RANGE_12 is 11, so (int)E_RM_RANGE.RANGE_05 gives 4. Inserting
                /// a member anywhere but the end shifts every later value.
                /// </summary>
                RANGE_01,
                RANGE_02,
                RANGE_03,
                RANGE_04,
                RANGE_05,
                RANGE_06,
                RANGE_07,
                RANGE_08,
                RANGE_09,
                RANGE_10,
                RANGE_11,
                RANGE_12
    }

    #region データ変換系情報
    /// <summary>機器情報 - 設定状態</summary>
    public enum E_ON_OFF
    {
        /// <summary>ON</summary>
        ON,
        /// <summary>OFF</summary>
        OFF
    }
    #endregion

    #region コマンドエラー情報(エラーをExecuteで取り扱う)
    /// <summary>コマンドエラー</summary>
    public enum E_DEV_CMD_ERR
    {
        /// <summary>正常終了</summary>
            NO_ERR
        /// <summary>未接続</summary>
        ,   ERR_NOT_CONN
        /// <summary>コマンド送信エラー</summary>
        ,   ERR_COMMUNICATE
        /// <summary>コマンド指令エラー</summary>
        ,   ERR_DEVICE_COMMAND
        /// <summary>初期化エラー</summary>
        ,   ERR_DEVICE_INIT = 21
        /// <summary>LCR機器設定エラー</summary>
        ,   ERR_DEVICE_SET = 22
        ,   ERR_DEVICE_MEAS = 41
        ,   ERR_DEVICE_PREMEAS = 42
        /// <summary>校正エラー</summary>
        ,   ERR_DEVICE_CALIB = 61
        ,   ERR_DEVICE_CANCEL_CALIB = 62
        ,   ERR_DEVICE_CHECK_CALIB = 63
        ,   ERR_DEVICE_CALIB_RESULT = 64

        /// <summary>内部エラー</summary>
        ,   ERR_INTERNAL = 1001
        /// <summary>未知のエラー</summary>
        ,   ERR_UNKNOWN = 1002
    }

    /// <summary>Devコマンド</summary>
    internal interface IDevCmd
    {
        /// <summary>
        /// Device this command targets, typed by E_DEVTYP_NO, whose only concrete member is
        /// DNO_LCR_MET (0); DNO_NON is -1 and DNO_DEV_MAX is the count.
        /// </summary>
        E_DEVTYP_NO DeviceNo { get; }
        /// <returns>新設定の情報（値読込のエラーを含む）</returns>
        bool Init(object inData = null, CDevCommandInfo info = null);
        /// <returns>コマンド送受信の正常処理・異常(エラー)処理の情報</returns>
        /// <remarks>コマンド送受信で発生したエラーは、CDevcmdBaseから取得する。</remarks>
        bool Execute();
        /// <returns>実行可能なら真</returns>
        bool CanExecute();

        /// <returns>コマンドの出力データ</returns>
        IDataDevOutput Output();

        /// <summary>
        /// Takes an untyped object, so the accepted option type is decided by each implementation,
        /// not by this interface, and a mismatched object is not caught at compile time.
        /// </summary>
        void SetOption(object option);

        /// <summary>
        /// Returns a plain string name for the command, separate from DeviceNo.
        /// </summary>
        string GetName();

        /// <summary>直近のエラー情報を返す</summary>
        CDevCmdBase.DataErr GetLastErr();
    }
#endregion
}
