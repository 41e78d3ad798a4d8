/*
 * Renders a WPF element into a bitmap and places it on the clipboard as an image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SlurryImpedMeasApp
{
    class CCaptureControl
    {

        public static void SaveChartToClipBoard(FrameworkElement captureTarget)
        {

            // The layout transform is removed during capture so the bitmap uses the untransformed
            // size; the finally block restores it even if a clipboard call throws.
            var trans = captureTarget.LayoutTransform;
            captureTarget.LayoutTransform = null;
            captureTarget.UpdateLayout();
            Rect bounds = VisualTreeHelper.GetDescendantBounds(captureTarget);


            // Truncated actual size at 96 DPI, so one device-independent unit is one pixel; a
            // zero-sized element makes this constructor throw.
            RenderTargetBitmap rtb =
            new RenderTargetBitmap((int)captureTarget.ActualWidth, (int)captureTarget.ActualHeight, 96, 96,
              PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(captureTarget);
                dc.DrawRectangle(vb, null, bounds);
            }

            rtb.Render(dv);
            rtb.Freeze();
            try
            {
                Clipboard.Clear();
                Clipboard.SetImage(rtb);
            }
            finally
            {
                captureTarget.LayoutTransform = trans;
                captureTarget.UpdateLayout();
            }
        }


    }
}
