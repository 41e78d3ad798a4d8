namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 材料名情報
    /// </summary>
    public class DataMaterialInfo : DataCommon<DataMaterialInfo>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMaterialInfo src)
        {
        }
    }
}
