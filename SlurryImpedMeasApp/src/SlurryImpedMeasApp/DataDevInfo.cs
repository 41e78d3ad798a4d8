using System.Xml.Serialization;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 接続機器情報(*IDN? の応答とポート)
    /// </summary>
    public class DataDevInfo : DataCommon<DataDevInfo>
    {
        /// <summary>
        /// 接続ポート(COM名)
        /// </summary>
        public string Port { get; set; } = "";

        /// <summary>
        /// メーカー名
        /// </summary>
        public string Maker { get; set; } = "";

        /// <summary>
        /// 型名
        /// </summary>
        public string DtlName { get; set; } = "";

        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNo { get; set; } = "";

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version { get; set; } = "";

        /// <summary>
        /// 付加情報(LCRメータでは接続した機種の DataLcrType)。
        /// Set at run time by the device on connect, so it is not saved with the page settings.
        /// </summary>
        [XmlIgnore]
        public object OptionObject { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataDevInfo()
            : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataDevInfo(DataDevInfo src)
            : base()
        {
            if (src == null)
            {
                return;
            }

            this.Copy(src);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.Port = "";
            this.Maker = "";
            this.DtlName = "";
            this.SerialNo = "";
            this.Version = "";
            this.OptionObject = null;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataDevInfo src)
        {
            this.Port = src.Port;
            this.Maker = src.Maker;
            this.DtlName = src.DtlName;
            this.SerialNo = src.SerialNo;
            this.Version = src.Version;
            this.OptionObject = src.OptionObject;
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return string.Format("{0}={1}, ", nameof(Port), Port) +
                   string.Format("{0}={1}, ", nameof(Maker), Maker) +
                   string.Format("{0}={1}, ", nameof(DtlName), DtlName) +
                   string.Format("{0}={1}, ", nameof(SerialNo), SerialNo) +
                   string.Format("{0}={1}", nameof(Version), Version);
        }
    }
}
