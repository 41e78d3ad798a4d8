namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件設定(画面で編集する値、SetupSettings.xml)
    /// </summary>
    public class DataMeasSetup : DataCommon<DataMeasSetup>
    {
        /// [Notify] 各設定のメンバはNotify対象外

        /// <summary>
        /// スイープ
        /// </summary>
        public DataMeasSetupSweepSettings SweepSettings { get; set; } = new DataMeasSetupSweepSettings();

        /// <summary>
        /// 連続
        /// </summary>
        public DataMeasSetupContinuousSettings ContinuousSettings { get; set; } = new DataMeasSetupContinuousSettings();

        /// <summary>
        /// 測定レベル
        /// </summary>
        public DataMeasSetupMeasLevel MeasLevel { get; set; } = new DataMeasSetupMeasLevel();

        /// <summary>
        /// LCRメータ設定
        /// </summary>
        public DataMeasSetupLcrSettings LcrSettings { get; set; } = new DataMeasSetupLcrSettings();

        /// <summary>
        /// この設定のLCRタイプ(CLcrTypeConverter で接続機種へ変換する元)
        /// </summary>
        public DataLcrType ThisLcrType { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.SweepSettings.Initialize();
            this.ContinuousSettings.Initialize();
            this.MeasLevel.Initialize();
            this.LcrSettings.Initialize();
            // The defaults above are those of the default Lcr type.
            this.ThisLcrType = App.LcrTypeDefault;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasSetup src)
        {
            this.SweepSettings.Copy(src.SweepSettings);
            this.ContinuousSettings.Copy(src.ContinuousSettings);
            this.MeasLevel.Copy(src.MeasLevel);
            this.LcrSettings.Copy(src.LcrSettings);
            this.ThisLcrType = src.ThisLcrType;
        }
    }
}
