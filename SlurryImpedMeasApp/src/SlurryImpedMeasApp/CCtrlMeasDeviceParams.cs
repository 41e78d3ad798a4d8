using System;

namespace SlurryImpedMeasApp {
    /// <summary>
    /// コールバック情報：なにをするものか決める。
    /// </summary>
    class CCtrlMeasDelegates {
        /// <summary>
        /// <para>測定を実行する時の引数デリゲート：以下のようなメソッドになる</para>
        /// <para>bool funcMeas(DataCtrlMeas ctrlMeasInfo, IDevBase dev);</para>
        /// <para>測定できる項目は DataMeasCondition を参照。</para>
        /// </summary>
        public Func<DataCtrlMeas, IDevBase, bool> FuncMeas { get; set; }
        /// <summary>
        /// <para>画面へ測定情報を出力するデリゲート：以下のようなメソッドになる</para>
        /// <para>void action(DataCtrlMeas ctrlMeasInfo);</para>
        /// <para>出力できる項目は DataCtrlMeas を参照。</para>
        /// </summary>
        public Action<DataCtrlMeas> ActScreen { get; set; }
    }
    /// <summary>
    /// Callbacks fed with command output when parameters are set and when a measurement runs.
    /// </summary>
    class CCtrlMeasDeviceParams {
        public Action<CDevCmdBase.DataOutput> ActSetParam { get; set; }
        public Action<CDevCmdBase.DataOutput> ActMeas { get; set; }
    }
}
