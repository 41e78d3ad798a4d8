/*
 * Holds one COM device's port settings, device type number, data-device info and its status within
 * COM device management. The constructor creates a new ComInfo and a new DataDevInfo, so both
 * start non-null, and DevNo starts as DNO_NON. Copy assigns all four members from another
 * instance, and ToString lists them as name=value pairs.
 */
using static SlurryImpedMeasApp.CComManager;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// COM機器に関する情報
    /// </summary>
    internal class CComDevInfo
    {
        /// <summary>
        /// COMポートの設定
        /// </summary>
        public CComInfo ComInfo { get; set; }

        /// <summary>
        /// デバイスの番号
        /// </summary>
        public E_DEVTYP_NO DevNo { get; set; } = E_DEVTYP_NO.DNO_NON;

        /// <summary>
        /// データ入れ
        /// </summary>
        public DataDevInfo DataDevInfo { get; set; }

        /// <summary>
        /// この機器がCOM機器管理の中で、どのような扱いになっているか
        /// </summary>
        public E_COM_STATUS Status { get; set; }

        public CComDevInfo()
        {
            this.ComInfo = new CComInfo();
            this.DataDevInfo = new DataDevInfo();
        }

        /// <summary>
        /// Each property is assigned straight from src, so a null src throws NullReferenceException
        /// before any member changes.
        /// </summary>
        public void Copy(CComDevInfo src)
        {
            this.ComInfo = src.ComInfo;
            this.DevNo = src.DevNo;
            this.DataDevInfo = src.DataDevInfo;
            this.Status = src.Status;
        }

        public override string ToString()
        {
            return string.Format("{0}={1}, ", nameof(ComInfo), ComInfo)
                + string.Format("{0}={1}, ", nameof(DevNo), DevNo)
                + string.Format("{0}={1}, ", nameof(DataDevInfo), DataDevInfo)
                + string.Format("{0}={1}", nameof(Status), Status)
                ;
        }
    }
}
