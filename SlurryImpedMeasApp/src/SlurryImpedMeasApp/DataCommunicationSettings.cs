namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [通信設定画面] 設定データ
    /// </summary>
    public class DataCommunicationSettings : DataCommon<DataCommunicationSettings>
    {
        /// <summary>
        /// LCRメータの通信設定
        /// </summary>
        public DataCommunicationSettingsCommon Lcr { get; set; } = new DataCommunicationSettingsCommon();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            Lcr.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataCommunicationSettings src)
        {
            Lcr.Copy(src.Lcr);
        }
    }

    /// <summary>
    /// 機器ごとの通信設定 (通信方式、LAN設定)
    /// </summary>
    public class DataCommunicationSettingsCommon : DataCommon<DataCommunicationSettingsCommon>
    {
        public E_COMMUNICATION_TYPE CommunicationType
        {
            get { return m_communicationType; }
            set { SetProperty(ref m_communicationType, value); }
        }
        private E_COMMUNICATION_TYPE m_communicationType;

        /// <summary>
        /// Kept and copied whatever the connection type is, so the LAN address survives switching
        /// between USB and LAN.
        /// </summary>
        public DataCommunicationSettingsCommonLan Lan { get; set; } = new DataCommunicationSettingsCommonLan();

        /// <summary>
        /// 初期化 (USB)
        /// </summary>
        public override void Initialize()
        {
            // USB is the default type; Lan is still initialized so its address is ready if LAN is
            // chosen later.
            CommunicationType = E_COMMUNICATION_TYPE.USB;
            Lan.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataCommunicationSettingsCommon src)
        {
            CommunicationType = src.CommunicationType;
            Lan.Copy(src.Lan);
        }
    }

    /// <summary>
    /// LAN通信設定 (IPアドレス、ポート番号)
    /// </summary>
    public class DataCommunicationSettingsCommonLan : DataCommon<DataCommunicationSettingsCommonLan>
    {
        /// <summary>
        /// 既定のIPアドレス (このPC)
        /// </summary>
        public const string DEFAULT_IP_ADDRESS = "127.0.0.1";

        /// <summary>
        /// 既定のポート番号 (SCPI raw socket)
        /// </summary>
        public const int DEFAULT_PORT_NO = 5025;

        public string IpAddress
        {
            get { return m_ipAddress; }
            set { SetProperty(ref m_ipAddress, value); }
        }
        private string m_ipAddress;

        /// <summary>
        /// Nullable so an empty input field can bind as null; Copy passes null on unchanged, and no
        /// range check is made here, so a value such as 0 or 70000 is stored as given.
        /// </summary>
        public int? PortNo
        {
            get { return m_portNo; }
            set { SetProperty(ref m_portNo, value); }
        }
        private int? m_portNo;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            IpAddress = DEFAULT_IP_ADDRESS;
            PortNo = DEFAULT_PORT_NO;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataCommunicationSettingsCommonLan src)
        {
            IpAddress = src.IpAddress;
            PortNo = src.PortNo;
        }
    }
}
