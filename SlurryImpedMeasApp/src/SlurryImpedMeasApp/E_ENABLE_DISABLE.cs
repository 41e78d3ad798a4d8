namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 有効/無効
    /// </summary>
    public enum E_ENABLE_DISABLE
    {
        Enable
    ,   Disable
    }
}
