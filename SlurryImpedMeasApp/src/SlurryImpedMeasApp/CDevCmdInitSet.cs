/*
 * Checks that one device is connected, initializes it and writes a measurement condition to it,
 * then reports the outcome. Init must run first: it stores the DataMeasCondition and the command
 * info. Execute then runs the device steps under a lock on the device object, sets the success
 * flag in the output data and passes that output to the info's post-processing callback. Ordinary
 * failures set an error code through SetErr. An exception during the device steps is logged and
 * rethrown, so in that case neither the flag nor the callback runs.
 */
using System;
using DS.LogSpace;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// デバイス初期化・設定コマンドクラス。
    /// デバイスの初期化と測定条件の設定をまとめて行う。
    /// </summary>
    internal class CDevCmdInitSet : CDevCmdBase {
    #region "定数"

    #endregion "定数"

    #region "メンバ"

    /// <summary>測定条件データ。</summary>
    private DataMeasCondition m_condition;

    #endregion "メンバ"

    #region "プロパティ"

    #endregion "プロパティ"

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="logger">ロガー。</param>
    /// <param name="dev">デバイス。</param>
    /// <param name="name">コマンド名。</param>
    public CDevCmdInitSet(ILocalLog logger, IDevBase dev, string name) : base(logger, dev) {
      m_commandName = name;
    }
    #region "公開メソッド"

    /// <summary>
    /// コマンド初期化。
    /// </summary>
    /// <param name="inData">入力データ。</param>
    /// <param name="info">コマンド情報。</param>
    /// <returns>true:正常、false:異常。</returns>
    public override bool Init(object inData = null, CDevCommandInfo info = null) {
      // `as` gives null both for null input and for an object of another type, so either case ends
      // in ArgumentNullException.
      DataMeasCondition condition = inData as DataMeasCondition;
      if (condition == null) {
        throw new ArgumentNullException("Argument inData is NULL.");
      }

      m_condition = condition;

      // info may still be null here; Execute then fails with ERR_INTERNAL without touching the
      // device.
      m_commandInfo = info;
      return true;
    }

    /// <summary>
    /// コマンド実行。
    /// </summary>
    /// <returns>true:正常、false:異常。</returns>
    public override bool Execute() {
      // コマンド情報チェック
      if (m_commandInfo == null) {
        m_outData.IsSuccess = false;
        SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
        return false;
      }

      // 初期化および設定書込み
      if (InitAndSet()) {
        m_outData.IsSuccess = true;
      } else {
        m_outData.IsSuccess = false;

        m_wlog.LogErr("Failed device set command. (" + m_dev.Name + ")");
      }

      // 後処理を行う。
      m_commandInfo.PostProc?.Invoke(m_outData);

      return m_outData.IsSuccess;
    }

    #endregion

    #region "非公開関数"

    /// <summary>
    /// 装置初期化および設定書込み。
    /// </summary>
    /// <returns>true:正常、false:異常。</returns>
    private bool InitAndSet() {
      //コマンド初期化で引数チェックしているので、ここでは実施しない
      try {
        // Locking on the device instance keeps the connection check, Init and SetParam together
        // against any other code that locks the same object.
        lock (m_dev) {
            //接続確認。
            if (m_dev.IsConnect == false) {
              SetErr(E_DEV_CMD_ERR.ERR_NOT_CONN);
              return false;
            }

            //デバイス初期化。
            if (m_dev.Init() == false) {
              SetErr(E_DEV_CMD_ERR.ERR_DEVICE_INIT);
              return false;
            }

            //デバイス設定。
            if (m_dev.SetParam(m_condition, null) == false) {
              SetErr(E_DEV_CMD_ERR.ERR_DEVICE_SET);
              return false;
            }

            return true;
        }
      } catch (Exception ex) {
        SetErr(E_DEV_CMD_ERR.ERR_INTERNAL);
        m_wlog.LogErr(ex);
        // The error code and log entry are set before the rethrow, so they stay in place even
        // though Execute is left by the exception.
        throw;
      }
  }

        #endregion "非公開関数"
    }
}
