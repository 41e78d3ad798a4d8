/*
 * Builds calibration commands for the registered measuring devices and formats the open and short
 * calibration dates for display. RegisterDevice keeps one device per device type. CreateCalibCmd
 * looks up that device, wraps it in an initialized CDevCmdCalib, and returns null on any failure.
 * IsEnableCancel reads the LCR meter's options. The static string helpers read App.CalibData and
 * do not use the device table.
 */
using DS.LogSpace;
using System;
using System.Collections.Generic;

namespace SlurryImpedMeasApp {
    /// <summary>
    /// 校正制御クラス
    /// </summary>
    internal class CCtrlCalib {
        /// <summary>
        /// This logger is passed to each CDevCmdCalib that gets created.
        /// </summary>
        private ILocalLog m_log;
        /// <summary>ローカルログ。</summary>
        private CLocalLogWrapper m_wlog;
        /// <summary>機器とコマンド実行クラスの関連テーブル</summary>
        private Dictionary<E_DEVTYP_NO, IDevBase> m_devTbl = new Dictionary<E_DEVTYP_NO, IDevBase>();
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="logger"></param>
        public CCtrlCalib(ILocalLog logger) {
            // If building the log wrapper fails, the error goes to the caller's logger and is
            // rethrown.
            string LOG_MOD_NAME = GetType().Name;
            m_log = logger;
            try {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME);
            } catch (Exception ex) {
                logger.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }
        public void RegisterDevice(IDevBase dev) {
            // Replaces any earlier device of the same type, so the last registration wins.
            if (m_devTbl.ContainsKey(dev.DevNo)) {
                m_devTbl.Remove(dev.DevNo);
            }
            m_devTbl.Add(dev.DevNo, dev);
        }
        public IDevCmd CreateCalibCmdLcr(CInductanceMeterBase.DataCalibraton calibInfo, CDevCommandInfo commandInfo = null) {
            // Passes the LCR calibration data as the untyped input for CreateCalibCmd.
            return CreateCalibCmd(E_DEVTYP_NO.DNO_LCR_MET, calibInfo, commandInfo);
        }
        /// <summary>
        /// 機器の校正コマンド生成
        /// </summary>
        /// <param name="devNo">機器番号</param>
        /// <param name="inData">コマンド作成付加情報</param>
        /// <returns>null:作成失敗、他:任意のコマンドクラス</returns>
        public IDevCmd CreateCalibCmd(E_DEVTYP_NO devNo, object inData, CDevCommandInfo commandInfo) {
            try {
                // An unregistered device type gives null instead of an exception. Any exception
                // below is also logged and turned into null.
                if (!m_devTbl.ContainsKey(devNo)) {
                    return null;
                }
                var cmdCalib = new CDevCmdCalib(m_log, m_devTbl[devNo], "Calibration " + m_devTbl[devNo].Name);
                // If the command fails to initialize, it is not returned, and the caller gets
                // null.
                if (!cmdCalib.Init(inData, commandInfo)) {
                    m_wlog.LogErr("Failed init command.(" + cmdCalib.GetName() + ")");
                    return null;
                }
                return cmdCalib;
            } catch (Exception ex) {
                m_wlog.LogErr(ex);
                return null;
            }
        }
        /// <summary>
        /// 校正処理中断が実行可能な機器
        /// </summary>
        /// <param name="devNo">機器</param>
        /// <returns></returns>
        public bool IsEnableCancel(E_DEVTYP_NO devNo) {
            // An LCR meter can be cancelled by default unless its DataLcrType option says
            // otherwise. Every other device type cannot be cancelled.
            bool enableCancel = false;
            switch (devNo) {
            case E_DEVTYP_NO.DNO_LCR_MET:
                enableCancel = true;
                if (m_devTbl.ContainsKey(devNo)) {
                    // If OptionObject is not a DataLcrType, the cast gives null and the default of
                    // true stays.
                    var lcrType = m_devTbl[devNo].DevInfo.OptionObject as DataLcrType;
                    if (lcrType != null) {
                        enableCancel = lcrType.IsCalibCancel;
                    }
                }
                break;
            default:
                break;
            }
            return enableCancel;
        }
        /// <summary>
        /// 開放状態校正情報。
        /// <para>インピーダンス測定</para>
        /// <para>OPEN:yyyy/mm/dd の文字列を返す。</para>
        /// <para>undifend の場合は----/--/--</para>
        /// </summary>
        /// <returns></returns>
        public static string GetCalibOpenString() {
            DataCalib calibData = App.CalibData;
            // Uses the label from the resource dictionary, or "OPEN" if the resource lookup
            // returns null or an empty string.
            string ret = CGFunc.GetResourceDictionaryString("MeasPage.ritchTextMonitorInfo.CalibOpen.Content");
            ret = string.IsNullOrEmpty(ret) ? "OPEN" : ret;
            // The result is the label, a colon, a space, then the date.
            ret = ret + ": " + GetCalibDateStr(calibData.LcrOpen.ExecDateTime);
            return ret;
        }
        /// <summary>
        /// 短絡状態校正情報。
        /// <para>インピーダンス測定</para>
        /// <para>SHORT:yyyy/mm/dd の文字列を返す。</para>
        /// <para>undifend の場合は----/--/--</para>
        /// </summary>
        /// <returns></returns>
        public static string GetCalibShortString() {
            DataCalib  calibData = App.CalibData;
            string ret = CGFunc.GetResourceDictionaryString("MeasPage.ritchTextMonitorInfo.CalibShort.Content");
            ret = string.IsNullOrEmpty(ret) ? "SHORT" : ret;
            ret = ret + ": " + GetCalibDateStr(calibData.LcrShort.ExecDateTime);
            return ret;
        }
        private static string GetCalibDateStr(DateTime date) {
            // DateTime.MinValue means the calibration has never run, so a dashed date is shown
            // instead.
            if (DateTime.MinValue == date) {
                return "----/--/--";
            } else {
                // In a .NET custom format, "/" is replaced by the current culture's date
                // separator.
                return date.ToString("yyyy/MM/dd");
            }

        }
    }
}
