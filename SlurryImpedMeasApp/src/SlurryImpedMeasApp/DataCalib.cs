namespace SlurryImpedMeasApp
{
    /// <summary>
    /// キャリブレーション設定(実施履歴)
    /// </summary>
    public class DataCalib : DataCommon<DataCalib>
    {
        /// [Notify] DataCalibItem メンバはNotify対象外

        /// <summary>
        /// LCRメータ オープン補正
        /// </summary>
        public DataCalibItem LcrOpen { get; set; } = new DataCalibItem();

        /// <summary>
        /// LCRメータ ショート補正
        /// </summary>
        public DataCalibItem LcrShort { get; set; } = new DataCalibItem();

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.LcrOpen.Initialize();
            this.LcrShort.Initialize();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataCalib src)
        {
            this.LcrOpen.Copy(src.LcrOpen);
            this.LcrShort.Copy(src.LcrShort);
        }
    }
}
