namespace SlurryImpedMeasApp
{
    /// <summary>機器の制御可能なコマンドの出力Data共通定義</summary>
    public interface IDataDevOutput
    {
        /// <summary>測定処理後、制御した機器の設定要求値が実際に設定した機器の設定状態と差異が無いか確認を行った結果(True:成功 False:失敗)</summary>
        bool IsSuccess { get; set; }
    }
}
