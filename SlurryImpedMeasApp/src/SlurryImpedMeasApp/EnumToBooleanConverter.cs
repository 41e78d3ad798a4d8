using System;
using System.Globalization;
using System.Windows.Data;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Binds a radio button's IsChecked to an enum property: checked when the value equals the
    /// ConverterParameter; checking it sets the property to the parameter.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking leaves the property to the button that is checked (or to the page, which
            // sets NO_SELECT when a checked button is clicked again).
            return (value is bool isChecked && isChecked) ? parameter : Binding.DoNothing;
        }
    }
}
