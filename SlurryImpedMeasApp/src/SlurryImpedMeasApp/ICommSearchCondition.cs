namespace SlurryImpedMeasApp
{
    /// <summary>【通信ライブラリ】通信ポート検索条件の共通定義</summary>
    public interface ICommSearchCondition
    {
    }
}
