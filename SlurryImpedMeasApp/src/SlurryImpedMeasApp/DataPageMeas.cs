using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [page]:測定 データ管理
    /// </summary>
    public class DataPageMeas : DataCommon<DataPageMeas>
    {
        /// [Notify] DataMeasModeInfo メンバはNotify対象外

        /// <summary>
        /// 測定モード情報
        /// </summary>
        public DataMeasModeInfo ModeInfo
        {
            get
            {
                return m_modeInfo;
            }
            set
            {
                SetProperty(ref m_modeInfo, value);
            }
        }
        /// <summary>
        /// 測定モード情報
        /// </summary>
        private DataMeasModeInfo m_modeInfo = new DataMeasModeInfo();
        // - Notifyなし

        /// [Notify] DataMaterialInfo メンバはNotify対象外

        /// <summary>
        /// 材料名情報
        /// </summary>
        public DataMaterialInfo MatInfo
        {
            get
            {
                return m_matInfo;
            }
            set
            {
                SetProperty(ref m_matInfo, value);
            }
        }
        /// <summary>
        /// 材料名情報
        /// </summary>
        private DataMaterialInfo m_matInfo = new DataMaterialInfo();
        // - Notifyなし

        /// [Notify] DataSaveIn メンバはNotify対象外

        /// <summary>
        /// 保存条件
        /// </summary>
        public DataSaveIn SaveIn
        {
            get
            {
                return m_saveIn;
            }
            set
            {
                SetProperty(ref m_saveIn, value);
            }
        }
        /// <summary>
        /// 保存条件
        /// </summary>
        private DataSaveIn m_saveIn = new DataSaveIn();
        // - Notifyなし

        /// [Notify] MonitorInfo メンバはNotify対象外

        /// <summary>
        /// モニタ情報
        /// </summary>
        public DataMonitor MonitorInfo
        {
            get
            {
                return m_monitorInfo;
            }
            set
            {
                SetProperty(ref m_monitorInfo, value);
            }
        }
        /// <summary>
        /// モニタ情報
        /// </summary>
        private DataMonitor m_monitorInfo = new DataMonitor();
        // - Notifyなし

        /// [Notify] DataDevInfo メンバはNotify対象外

        /// <summary>
        /// LCRメータの型情報
        /// </summary>
        public DataDevInfo DevInfoIM { get; set; } = new DataDevInfo();
        // - Notifyなし

        /// [Notify] DataDevInfo メンバはNotify対象外

        /// <summary>
        /// 低抵抗計の型情報
        /// </summary>
        public DataDevInfo DevInfoRM { get; set; } = new DataDevInfo();
        // - Notifyなし

        /// [Notify] DataDevInfo メンバはNotify対象外

        /// <summary>
        /// デシケータの型情報
        /// </summary>
        public DataDevInfo DevInfoDM { get; set; } = new DataDevInfo();
        // - Notifyなし

        /// [Notify] DataDevInfo メンバはNotify対象外

        /// <summary>
        /// プレスの型情報
        /// </summary>
        public DataDevInfo DevInfoPM { get; set; } = new DataDevInfo();
        // - Notifyなし

        /// [Notify] DataLcrType メンバはNotify対象外

        /// <summary>
        /// LCR接続タイプ
        /// </summary>
        public DataLcrType ConnectLcrType
        {
            get
            {
                return m_connectLcrType;
            }
            set
            {
                SetProperty(ref m_connectLcrType, value);
            }
        }
        /// <summary>
        /// LCR接続タイプ
        /// </summary>
        private DataLcrType m_connectLcrType = App.LcrTypeDefault;
        // - Notifyなし

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataPageMeas() : base()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            try
            {
                ModeInfo = new DataMeasModeInfo();
                MatInfo = new DataMaterialInfo();
                SaveIn = new DataSaveIn();
                MonitorInfo = new DataMonitor();

                DevInfoIM = new DataDevInfo();
                DevInfoRM = new DataDevInfo();
                DevInfoDM = new DataDevInfo();
                DevInfoPM = new DataDevInfo();
                ConnectLcrType = App.LcrTypeDefault;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataPageMeas src)
        {
            try
            {
                ModeInfo.Copy(src.ModeInfo);
                MatInfo.Copy(src.MatInfo);
                SaveIn.Copy(src.SaveIn);
                MonitorInfo.Copy(src.MonitorInfo);
                DevInfoIM.Copy(src.DevInfoIM);
                DevInfoRM.Copy(src.DevInfoRM);
                DevInfoDM.Copy(src.DevInfoDM);
                DevInfoPM.Copy(src.DevInfoPM);
                ConnectLcrType = src.ConnectLcrType;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }
    }
}
