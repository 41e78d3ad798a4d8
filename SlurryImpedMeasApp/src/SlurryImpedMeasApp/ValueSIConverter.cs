/*
 * Formats a bound double as SI-scaled text for one-way WPF bindings, and produces an empty string
 * for non-double or NaN values.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DS.Tools;

namespace SlurryImpedMeasApp
{
	[ValueConversion(typeof(double), typeof(string))]
	public class ValueSIConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var str = string.Empty;

			if (value is double) {
				var dvalue = (double)value;
				if (!double.IsNaN(dvalue)) {
					// convert unit
					string unit;

					var val = CTools.GetSILabel(dvalue, out unit);

					// convert string
					if (parameter is string) {
						// The parameter must read digits|suffix, giving the number of G-format
						// significant digits and the text appended after the unit; any other shape
						// yields an empty string.
						var ps = ((string)parameter).Split('|');
						int sd;
						if ((ps.Length == 2) && int.TryParse(ps[0], out sd)) {
							str = val.ToString(string.Format("G{0}", sd)) + unit + ps[1];
						}
					}
					else {
						// Without a parameter, four significant digits are used.
						str = val.ToString("G4") + unit;
					}
				}
			}
			return str;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
