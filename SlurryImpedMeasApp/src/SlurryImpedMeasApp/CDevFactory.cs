/*
 * Creates device objects by device type number. The constructor copies whether communication dumps
 * are enabled from App.AppIni. CreateDevice builds the LCR meter, a dummy or a real one depending
 * on App.MainSettingData.UseDummyDevice and with a CCommLog only when dumps are enabled, then
 * applies the LCR communication type and LAN address from App.CommunicationSettingsData. Any other
 * type number, or any exception while building, gives null.
 */
using System;
using System.Net.NetworkInformation;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// デバイスのファクトリークラス
    /// 動的にデバイスオブジェクトを生成する
    /// </summary>
    class CDevFactory
    {
        /// <summary>
        /// ログ出力
        /// </summary>
        private ILocalLog m_log;

        /// <summary>
        /// アプリケーション初期化ファイル
        /// </summary>
        private CAppIni m_appIni;

        /// <summary>
        /// ログの出力者
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        /// <summary>
        /// 通信ログ出力有無
        /// </summary>
        public bool EnableCommLog { get; set; } = true;

        /// <summary>
        /// ローカルのラッパー
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        /// <param name="logger"></param>
        /// <exception cref="System.ArgumentNullException">logger is NULL.</exception>
        public CDevFactory(ILocalLog logger)
        {
            if (logger == null)
            {
                throw new System.ArgumentNullException("Argument logger is null.");
            }
            LOG_MOD_NAME = GetType().Name;
            m_log = logger;
            m_appIni = App.AppIni;

            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);
                // EnableCommLog mirrors the ini flag at construction; setting the property
                // afterwards affects only devices created later.
                if (m_appIni.EnableCommLog)
                {
                    EnableCommLog = true;
                }
                else
                {
                    EnableCommLog = false;
                }
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
            }
        }

        /// <summary>
        /// 指定されたデバイスを生成する
        /// </summary>
        /// <param name="devNo"></param>
        /// <returns></returns>
        public IDevBase CreateDevice(E_DEVTYP_NO devNo)
        {
            IDevBase dev = null;

            try
            {
                // Only DNO_LCR_MET is supported; every other number returns null, so callers must
                // check the result.
                switch (devNo)
                {
                    case E_DEVTYP_NO.DNO_LCR_MET:
                        dev = CreateLcrMeter();
                        var comm = App.CommunicationSettingsData.Lcr;
                        SetCommunication(dev, comm.CommunicationType, comm.Lan);
                        break;
                    default:
                        dev = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure while building is logged and turned into a null result instead of
                // being thrown.
                m_wlog.LogErr(ex);
                dev = null;
            }
            return dev;
        }

        /// <summary>
        /// 通信設定の読み込み
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="commType"></param>
        /// <param name="lan"></param>
        private void SetCommunication(IDevBase dev, E_COMMUNICATION_TYPE commType, DataCommunicationSettingsCommonLan lan)
        {
            dev.SelectCommunicationType(commType);
            // The LAN address and port are stored whichever type was selected; if SetLAN rejects
            // them, the device keeps its previous TCP settings.
            dev.SetLAN(lan.IpAddress, (int)lan.PortNo);
        }

        /// <summary>
        /// LCRメータのデバイスを生成する
        /// </summary>
        /// <returns></returns>
        private CInductanceMeterBase CreateLcrMeter()
        {
            // The name from the device-number table names both the device and its dump log.
            string name = CGDefine.DevNoToNameTbl[E_DEVTYP_NO.DNO_LCR_MET];
            CCommLog commLog = new CCommLog(m_log.LogDirPath, name);
            if (!EnableCommLog)
            {
                // The CCommLog is built first and dropped when dumps are off, so the device then
                // gets null and skips every dump write.
                commLog = null;
            }
            if (App.MainSettingData.UseDummyDevice)
            {
                // The dummy is returned as CInductanceMeterBase, so CInductanceMeterDM derives
                // from it; it gets the same name and dump log as the real meter.
                return new CInductanceMeterDM(m_log, name, commLog);
            }
            return new CInductanceMeterBase(m_log, name, commLog);
        }
    }
}
