/*
 * Turns an OxyPlot tracker hit on an error-bar point into the category label it sits on, for a WPF
 * binding. The point's X is truncated to an index into the hit's category X-axis labels. An empty
 * string is returned when the value, axis or item has another type, or when the index is past the
 * end.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// OxyPlot.Series.TrackerHitResult内のデータ情報からデータセット名称を取得するコンバータ
    /// </summary>
    public class EBarTrackerHitResultToGroupNameConverter:IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string dataGroupName = string.Empty;
            if(value is TrackerHitResult trackerResult)
            {
                if(trackerResult.XAxis is CategoryAxis xAxis)
                {
                    if(trackerResult.Item is ScatterErrorPoint selectPoint)
                    {
                        // Category points sit at whole-number X equal to their label index, so X 2
                        // reads Labels[2].
                        int groupPos = (int)selectPoint.X;
                        if(xAxis.Labels.Count > groupPos)
                        {
                            dataGroupName = xAxis.Labels[groupPos];
                        }
                    }
                }
               
            }

            return dataGroupName;
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
