using System;
using OxyPlot;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Rectangle zoom whose rectangle keeps a fixed height/width ratio (the plot area's), so a
    /// zoom keeps one data unit equally long on both axes. Axes[0] is Y and Axes[1] is X, as in
    /// ZoomSameStepManipulator.
    /// </summary>
    public class ZoomSameReactangleManipulator : MouseManipulator
    {
        /// <summary>
        /// Smaller rectangles than this [px] are taken for a click and do not zoom.
        /// </summary>
        private const double MIN_ZOOM_SIZE = 4.0;

        private readonly double m_ratio;
        private OxyRect m_zoomRectangle;
        private bool m_isZoomEnabled;

        /// <param name="plotView">The plot view.</param>
        /// <param name="ratio">Height / width of the zoom rectangle.</param>
        public ZoomSameReactangleManipulator(IPlotView plotView, double ratio)
            : base(plotView)
        {
            m_ratio = (double.IsNaN(ratio) || ratio <= 0.0) ? 1.0 : ratio;
        }

        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);

            var axes = PlotView.ActualModel != null ? PlotView.ActualModel.Axes : null;
            if (axes != null && 2 <= axes.Count)
            {
                YAxis = axes[0];
                XAxis = axes[1];
            }
            m_isZoomEnabled = XAxis != null && XAxis.IsZoomEnabled && YAxis != null && YAxis.IsZoomEnabled;
            if (m_isZoomEnabled)
            {
                m_zoomRectangle = new OxyRect(StartPosition.X, StartPosition.Y, 0, 0);
                PlotView.ShowZoomRectangle(m_zoomRectangle);
                PlotView.SetCursorType(CursorType.ZoomRectangle);
            }
            e.Handled = true;
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            if (!m_isZoomEnabled)
            {
                return;
            }

            // The rectangle grows with the larger of the two drags and keeps the ratio.
            double width = Math.Abs(e.Position.X - StartPosition.X);
            double height = Math.Abs(e.Position.Y - StartPosition.Y);
            if (height < width * m_ratio)
            {
                height = width * m_ratio;
            }
            else
            {
                width = height / m_ratio;
            }
            double left = e.Position.X < StartPosition.X ? StartPosition.X - width : StartPosition.X;
            double top = e.Position.Y < StartPosition.Y ? StartPosition.Y - height : StartPosition.Y;

            m_zoomRectangle = new OxyRect(left, top, width, height);
            PlotView.ShowZoomRectangle(m_zoomRectangle);
            e.Handled = true;
        }

        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            if (!m_isZoomEnabled)
            {
                return;
            }

            PlotView.SetCursorType(CursorType.Default);
            PlotView.HideZoomRectangle();

            if (MIN_ZOOM_SIZE <= m_zoomRectangle.Width && MIN_ZOOM_SIZE <= m_zoomRectangle.Height)
            {
                DataPoint p0 = InverseTransform(m_zoomRectangle.Left, m_zoomRectangle.Top);
                DataPoint p1 = InverseTransform(m_zoomRectangle.Right, m_zoomRectangle.Bottom);
                XAxis.Zoom(Math.Min(p0.X, p1.X), Math.Max(p0.X, p1.X));
                YAxis.Zoom(Math.Min(p0.Y, p1.Y), Math.Max(p0.Y, p1.Y));
                PlotView.InvalidatePlot(false);
            }
            e.Handled = true;
        }
    }
}
