using System;
using OxyPlot;
using System.Linq;

namespace GALRALIX.Helper {
    /// <summary>
    /// マウスドラッグ時の拡大ステップを一定にするクラス
    /// </summary>
    public class ZoomSameStepManipulator : MouseManipulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomSameStepManipulator" /> class.
        /// </summary>
        /// <param name="plotView">The plot control.</param>
        public ZoomSameStepManipulator(IPlotView plotView)
            : base(plotView)
        {
           
        }

        /// <summary>
        /// Gets or sets a value indicating whether fine control is required.
        /// </summary>
        /// <value> A value indicating whether fine control is required to the linear axes. </value>
        public bool FineControl { get; set; }

        /// <summary>
        /// 拡大縮小のステップ値
        /// </summary>
        public double Step { get; set; }

        /// <summary>
        /// Zooms the mouse position in axes where no pan action is specified.
        /// </summary>
        /// <param name="e">The <see cref="OxyMouseEventArgs" /> instance containing the event data.</param>
        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);

            // This check uses the axes chosen by base.Started, before they are replaced below.
            if ((XAxis == null || !XAxis.IsZoomEnabled) && (YAxis == null || !YAxis.IsZoomEnabled))
            {
                return;
            }

            var axes = PlotView.ActualModel != null ? PlotView.ActualModel.Axes : null;
            if (axes != null && 2 <= axes.Count) {
                // The model's first axis is taken as Y and the second as X, so the model must add
                // its axes in that order.
                YAxis = axes[0];
                XAxis = axes[1];
            }
            var pt = this.InverseTransform(e.Position.X, e.Position.Y);

            // 拡大縮小のステップを一定値に
            var partial = Step;

            // ホールドした方が詳細に拡大縮小できる仕様を残す
            if (FineControl) partial *= 3;

            if (partial > 0)
            {
                // Step 0.1 gives a factor of 1.1. With FineControl the step is tripled, giving
                // 1.3.
                partial = 1 + partial;
            }
            else
            {
                // Step -0.1 gives 1/1.1 ≈ 0.909, the inverse of +0.1, so equal steps in and out
                // restore the range. Step 0 gives 1, which means no zoom.
                partial = 1 / (1 - partial);
            }

            if (XAxis != null)
            {
                XAxis.ZoomAt(partial, pt.X);
            }

            if (YAxis != null)
            {
                YAxis.ZoomAt(partial, pt.Y);
            }

            // false redraws without updating the series data.
            PlotView.InvalidatePlot(false);
            e.Handled = true;
        }
    }
}
