namespace SlurryImpedMeasApp
{
    /// <summary>機器の設定値要求(RequestSettings)の出力Data共通定義</summary>
    public interface IDataDevReq : IDataDevOutput
    {
    }
}
