using System.Windows.Controls;

namespace SlurryImpedMeasApp
{
    /// <summary>Ctrlﾒｲﾝ ReqData分割IF</summary>
    internal interface IDevMeasBase
    {
        /// <summary>機器設定要求値の確定</summary>
        IDataDevReq RequestSettings();
    }
}
