/*
 * Turns an OxyPlot tracker hit on an error-bar point into one figure of that bar, chosen by the
 * binding parameter: the average, the deviation, or the lower or upper end. If the Y axis labels
 * use CTools.GetLabelFormat, the figure comes back as a string in that format. Otherwise it comes
 * back as a double. Other inputs pass through unchanged.
 */
using DS.Tools;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// EBar散布図のチャート要素（平均など）を切り替え可能にするためのコンバータ
    /// </summary>
    public class EBarChartItemToChartParameterConverter:IValueConverter
    {
        /// <summary>
        /// Only a TrackerHitResult is converted; the result type differs by case, so the binding
        /// target must accept both a string and a double.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is TrackerHitResult hitResult)
            {
                // 目盛のフォーマットが数値だった場合、値に対してフォーマットをかけた文字列で返す
                bool isLabelFormat = hitResult.YAxis.LabelFormatter == new Func<double, string>(DS.Tools.CTools.GetLabelFormat);

                if (hitResult.Item is ScatterErrorPoint point)
                {
                    double dispAvg = point.Y;
                    // ErrorY is the full bar height, so the shown deviation and min/max use half
                    // of it. Example: Y=10, ErrorY=4 gives deviation 2 and range 8..12.
                    double dispDev = point.ErrorY / 2;
                    double dispMin = point.Y - point.ErrorY / 2;
                    double dispMax = point.Y + point.ErrorY / 2;
                    // The parameter must be an E_CHART_PARAMETER value itself; a string naming the
                    // member does not match, so the tracker text is shown instead.
                    if (parameter is E_CHART_PARAMETER)
                    {
                        switch ((E_CHART_PARAMETER)parameter)
                        {
                            case E_CHART_PARAMETER.AVERAGE:
                                if(isLabelFormat)
                                {
                                    // The figure goes through the same formatter as the axis
                                    // labels, so the tooltip matches the axis ticks.
                                    return CTools.GetLabelFormat(dispAvg);
                                }
                                // Without that formatter, the raw double is returned, and the
                                // binding or view formats it.
                                return dispAvg;
                            case E_CHART_PARAMETER.DEVIATION:
                                if (isLabelFormat)
                                {
                                    return CTools.GetLabelFormat(dispDev);
                                }
                                return dispDev;
                            case E_CHART_PARAMETER.RANGE_MIN:
                                if (isLabelFormat)
                                {
                                    return CTools.GetLabelFormat(dispMin);
                                }
                                return dispMin;
                            case E_CHART_PARAMETER.RANGE_MAX:
                                if (isLabelFormat)
                                {
                                    return CTools.GetLabelFormat(dispMax);
                                }
                                return dispMax;
                        }
                    }
                }
                // A hit on anything other than an error point, or an unknown parameter, falls back
                // to the tracker's own text.
                return hitResult.Text;
            }
            // A value that is not a tracker hit, such as null before any hover, is passed on as it
            // is.
            return value;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way, so this works only with one-way bindings.
            throw new NotSupportedException();
        }
    }
}
