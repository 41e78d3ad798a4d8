/*
 * Edits a working copy of App.MeasSetupData. The constructor copies the shared setup into Data,
 * then the LcrType setter puts the connected model's frequency limits onto the sweep frequencies.
 * After that InitializeComponent runs, and the window binds to itself once loaded. OK rejects a
 * stop frequency that is not above the start frequency. Otherwise it fills in the range name and
 * model, copies Data back into App.MeasSetupData, writes it to the setting XML and copies it into
 * App.MeasRefSetupData. Closing without OK leaves the shared setup as it was.
 */
using System;
using System.Collections;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定画面
    /// App.MeasSetupData の写しを接続機種の範囲で編集し、OK で設定ファイルに保存して基準設定にも写す
    /// </summary>
    public partial class SettingWindow : Window
    {
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// 編集中の測定条件
        /// </summary>
        public DataMeasSetup Data { get; } = new DataMeasSetup();

        /// <summary>
        /// 接続機種 (周波数範囲、レンジ、ケーブル長の選択肢)
        /// </summary>
        public DataLcrType LcrType
        {
            get { return m_lcrType; }
            set
            {
                // A null model falls back to App.LcrTypeDefault, so later reads of LcrType members
                // need no null check.
                m_lcrType = value ?? App.LcrTypeDefault;
                ApplyLcrTypeLimits();
            }
        }
        private DataLcrType m_lcrType;

        public IEnumerable LevelModes { get; } = Enum.GetValues(typeof(E_MEAS_LEVEL));
        public IEnumerable SignalModes { get; } = CGDefine.LcrSignalModeEnum.Keys;
        public IEnumerable RangeAutoModes { get; } = Enum.GetValues(typeof(E_ENABLE_DISABLE));
        public IEnumerable Speeds { get; } = CGDefine.LcrSpeedEnum.Keys;

        public SettingWindow(DataLcrType lcrType)
        {
            m_wlog = new CLocalLogWrapper(GetType().Name, E_LOG_ID.APP);
            // Data must hold the copied setup before LcrType is set, because the setter changes
            // Data's frequency objects.
            Data.Copy(App.MeasSetupData);
            LcrType = lcrType;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LcrType may be set after construction, so the bindings start here.
            DataContext = this;
        }

        /// <summary>
        /// 周波数は接続機種の範囲に収める
        /// </summary>
        private void ApplyLcrTypeLimits()
        {
            foreach (var freq in new[] { Data.SweepSettings.StartFrequency, Data.SweepSettings.StopFrequency })
            {
                freq.MinValue = LcrType.FreqMin.Value;
                freq.MaxValue = LcrType.FreqMax.Value;
                // Assigning Value to itself sends it through the setter again once the new limits
                // are in place, so whatever that setter does with MinValue and MaxValue applies to
                // the value already held.
                freq.Value = freq.Value;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_wlog.LogOpe("Click [OK].");
                // Equal start and stop frequencies are rejected too, and the dialog stays open for
                // correction.
                if (Data.SweepSettings.StopFrequency.Value <= Data.SweepSettings.StartFrequency.Value)
                {
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_START_FREQUENCY_HIGH);
                    return;
                }

                Data.LcrSettings.RangeName = LcrType.GetRangeName(Data.LcrSettings.RangeValue);
                Data.ThisLcrType = LcrType;
                App.MeasSetupData.Copy(Data);
                // A failed write only shows an error. The new setup is still kept in memory and
                // copied to the reference setup, and the dialog still closes with true.
                if (!App.MeasSetupData.WriteXml(CGFunc.GetSettingXmlFilePath(E_SCREEN_TYPE.SETTING)))
                {
                    CMessageBox.ShowErrorMessage(CGMsgId.ERR_UPDATE_SETUP, m_wlog);
                }
                App.MeasRefSetupData.Copy(App.MeasSetupData);

                // Setting DialogResult closes the modal window and makes ShowDialog return true.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                m_wlog.LogErr(ex);
                CMessageBox.ShowErrorMessage(CGMsgId.ERR_COMMON_INTERNAL_ERR);
            }
        }
    }
}
