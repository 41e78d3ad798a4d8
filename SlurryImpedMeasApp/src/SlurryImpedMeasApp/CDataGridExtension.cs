using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// DataGrid の拡張メソッド
    /// </summary>
    public static class CDataGridExtension
    {
        /// <summary>
        /// The element of type T (row, cell ...) under a point given relative to the grid, or null
        /// when the point hits none (the header, the empty area).
        /// </summary>
        public static T GetDataGridObject<T>(this DataGrid grid, Point point) where T : DependencyObject
        {
            HitTestResult hit = VisualTreeHelper.HitTest(grid, point);
            DependencyObject obj = hit?.VisualHit;
            while (obj != null && !(obj is T))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as T;
        }
    }
}
