namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 測定条件(測定条件設定・測定に使う条件・測定モード・保存条件)
    /// </summary>
    public class DataMeasCondition : DataCommon<DataMeasCondition>
    {
        /// [Notify] 各条件のメンバはNotify対象外

        /// <summary>
        /// 測定条件設定
        /// </summary>
        public DataMeasSetup MeasSetups { get; set; }

        /// <summary>
        /// 測定に使う条件
        /// </summary>
        public DataMeasRefSetup MeasRefSettings { get; set; }

        /// <summary>
        /// 測定モード情報
        /// </summary>
        public DataMeasModeInfo MeasModeInfo { get; set; }

        /// <summary>
        /// 保存条件
        /// </summary>
        public DataSaveIn SaveInInfo { get; set; }

        /// <summary>
        /// コンストラクタ(現在の測定条件)
        /// </summary>
        /// <remarks>
        /// The parts are the objects App holds, not copies: writing this object saves the current
        /// conditions, a conversion of App's settings (CDevCmdSet) reaches the values sent to the
        /// meter, and ReadXml, which copies the file into these parts, puts the loaded conditions
        /// back into App. Use the copy constructor for a snapshot.
        /// </remarks>
        public DataMeasCondition()
            : base()
        {
            this.MeasSetups = App.MeasSetupData;
            this.MeasRefSettings = App.MeasRefSetupData;
            this.MeasModeInfo = App.PageMeasSetting.ModeInfo;
            this.SaveInInfo = App.PageMeasSetting.SaveIn;
        }

        /// <summary>
        /// コンストラクタ(複製)
        /// </summary>
        /// <param name="src">コピー元</param>
        public DataMeasCondition(DataMeasCondition src)
            : base()
        {
            this.Copy(src);
        }

        /// <summary>
        /// 初期化(App の条件とは別の、既定値の条件)
        /// </summary>
        public override void Initialize()
        {
            this.MeasSetups = new DataMeasSetup();
            this.MeasRefSettings = new DataMeasRefSetup();
            this.MeasModeInfo = new DataMeasModeInfo();
            this.SaveInInfo = new DataSaveIn();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMeasCondition src)
        {
            this.MeasSetups.Copy(src.MeasSetups);
            this.MeasRefSettings.Copy(src.MeasRefSettings);
            this.MeasModeInfo.Copy(src.MeasModeInfo);
            this.SaveInInfo.Copy(src.SaveInInfo);
        }
    }
}
