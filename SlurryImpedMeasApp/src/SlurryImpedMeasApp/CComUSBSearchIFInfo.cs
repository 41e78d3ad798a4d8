/*
 * Holds a search mode, serial settings and target device; by default the settings are new and all
 * devices are targeted.
 */
namespace SlurryImpedMeasApp
{
    // 検索対象種別
    internal class CComUSBSearchIFInfo
    {
        public E_USBIF_SEARCH_MODE SearchMode { get; set; }
        public CSerialSettings SerialSettings { get; set; } = new CSerialSettings();
        public E_USBIF_TARGET_DEVICE TargetDevice { get; set; } = E_USBIF_TARGET_DEVICE.ALL;
    }
}
