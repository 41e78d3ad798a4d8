/*
 * Holds the main window's settings, whether a dummy device is used and the display language, with
 * each change going through SetProperty.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// [メイン画面] 設定データ
    /// </summary>
    public class DataMainSettings : DataCommon<DataMainSettings>
    {
        /// <summary>
        /// ダミーデバイスを使用するか
        /// </summary>
        public bool UseDummyDevice
        {
            get { return m_useDummyDevice; }
            set { SetProperty(ref m_useDummyDevice, value); }
        }
        private bool m_useDummyDevice;

        /// <summary>
        /// 表示言語
        /// </summary>
        public CLangSwitcher.E_LANG Language
        {
            get { return m_language; }
            set { SetProperty(ref m_language, value); }
        }
        private CLangSwitcher.E_LANG m_language;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // After Initialize the language is NONE rather than a concrete language, and the dummy
            // device is off.
            UseDummyDevice = false;
            Language = CLangSwitcher.E_LANG.NONE;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">コピー元</param>
        public override void Copy(DataMainSettings src)
        {
            // Both values are taken from src as they are, with no check on the language value.
            UseDummyDevice = src.UseDummyDevice;
            Language = src.Language;
        }
    }
}
