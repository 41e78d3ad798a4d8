/*
 * Carries a measurement condition and four callbacks, each taking a CDevCmdBase.DataOutput, for
 * the start, parameter setting, measurement and finish stages.
 */
using System;

namespace SlurryImpedMeasApp {
    class CCtrlMeasParams {
        public DataMeasCondition Condition { get; set; }
        public Action<CDevCmdBase.DataOutput> ActStarted { get; set; }
        public Action<CDevCmdBase.DataOutput> ActSetParams { get; set; }
        public Action<CDevCmdBase.DataOutput> ActMeass { get; set; }
        public Action<CDevCmdBase.DataOutput> ActFinish { get; set; }
    }
}
