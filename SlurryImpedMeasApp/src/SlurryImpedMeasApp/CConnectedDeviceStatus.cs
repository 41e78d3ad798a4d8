using GALRALIX.Helper;
using PreprocEngine;
using System.Windows;
using XV021Analysis;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// スラリー導電率測定装置 接続デバイスの情報クラス
    /// </summary>
    public class CDevieStatusInfo : CNotificationObject
    {
        /// <summary>LCRメータ接続情報</summary>
        private E_CONN_DEVICE m_statLCRM = E_CONN_DEVICE.DISCONNECTED;
        /// <summary>LCRメータ接続情報プロパティ</summary>
        public E_CONN_DEVICE StatLCR
        {
            get { return m_statLCRM; }
            set 
            { 
                this.SetProperty(ref m_statLCRM, value);
                // IsNotConnectedNeedMeasDevice is derived from StatLCR with no setter, so bindings
                // only refresh when this extra notification is raised here.
                this.NotifyPropertyChanged("IsNotConnectedNeedMeasDevice");
            }
        }

        /// <summary>測定するのに接続必須なデバイスが未接続か判別フラグ プロパティ</summary>
        public bool IsNotConnectedNeedMeasDevice
        {
            // True for every state other than CONNECTED.
            get { return this.StatLCR != E_CONN_DEVICE.CONNECTED; }
        }

        /// <summary>各デバイス接続状態から測定開始ボタンを許可する</summary>
        /// <param name="mode">測定モード</param>
        /// <returns>測定開始ボタンを押下できる場合は"True"、できない場合は"False"</returns>
        public bool EnableMeasStart(E_MEAS_MODE mode)
        {
            // The mode argument is not consulted; only the LCR meter being CONNECTED allows the
            // start button, so any other state disables it.
            if (this.m_statLCRM == E_CONN_DEVICE.CONNECTED)
            { 
                return true;    // LCRメータが接続されていること
            }
            return false;
        }

        /// <summary>
        /// 各デバイス接続状態をチェックする
        /// </summary>
        /// <returns>本アプリ運転に必須の LCRメータ、が接続できている場合は"True", できていない場合は"False"</returns>
        public bool CheckDispAllDeviceConnected()
        {
            return (this.StatLCR == E_CONN_DEVICE.CONNECTED);
        }
    }

    public class CErrMsg : CNotificationObject
    {
        /// <summary>エラーメッセージ格納用</summary>        
        string m_msg = "";

        /// <summary>エラーメッセージ格納用プロパティ</summary>
        public string Msg
        {
            get { return m_msg; }
            set { this.SetProperty(ref m_msg, value); }
        }

        /// <summary>ステータス m_status 値のプロパティ</summary>
        public E_STATUS Status
        {
            get { return m_status; }
            set { this.SetProperty(ref m_status, value); }
        }
        /// <summary>ステータスフラグ (EnumApp.cs参照)</summary>
        E_STATUS m_status = E_STATUS.SUCCESS;
    }

    /// <summary>
    /// 測定結果UI表示用クラス
    /// </summary>
    public class CMeasResultDisp : CNotificationObject
    {
        /// <summary>測定周波数UI表示用 (Hz) 表示用</summary>
        string m_freq = "--- Hz";
        /// <summary>測定周波数UI表示用プロパティ</summary>
        public string Freq
        {
            get { return m_freq; }
            set 
            {
                // The unit is appended on every set, so assigning the value read back from Freq
                // gives "50 Hz Hz"; pass only the bare number, e.g. "1000" becomes "1000 Hz".
                string buf = value + " Hz";
                this.SetProperty(ref m_freq, buf);
            }
        }

        /// <summary>測定結果 Rs 値UI表示用 (Ω) 表示用</summary>
        string m_rs = "--- Ω";
        /// <summary>測定結果 Rs 値UI表示用プロパティ</summary>
        public string Rs
        {
            get { return m_rs; }
            set
            {
                // As with Freq, the unit is appended on each set, so callers must assign the raw
                // number, not the displayed text.
                string buf = value + " Ω";
                this.SetProperty(ref m_rs, buf);
            }
        }

        /// <summary>測定結果 X 値UI表示用 (Ω) 表示用</summary>
        string m_x = "--- Ω";
        /// <summary>測定結果 X 値UI表示用プロパティ</summary>
        public string X
        {
            get { return m_x; }
            set 
            { 
                string buf = value + " Ω";
                this.SetProperty(ref m_x, buf);
            }
        }

        /// <summary>
        /// Created up front so bindings to ErrMsg.Msg never see null until a replacement object is
        /// assigned.
        /// </summary>
        CErrMsg m_errMsg = new CErrMsg();
        /// <summary>測定エラーメッセージ格納用プロパティ</summary>
        public CErrMsg ErrMsg
        {
            get { return m_errMsg; }
            set { this.SetProperty(ref m_errMsg, value); }
        }
    }
}
