/*
 * Builds a measurement-level display string for a WPF multi-binding from five bound values: level,
 * signal mode, LCR mode, signal value and current. The AUTO level shows "Auto" with the
 * signal-mode label. Any other level shows the LCR-mode label with either the current in amps or
 * the signal value in volts. A wrong count or type of value yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using System.Windows.Media.Effects;

namespace SlurryImpedMeasApp
{
	/// <summary>
	/// 測定レベルとLcr設定に応じて測定レベル表示を変更する
	/// </summary>
	public class MeasLevelDipsConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{

			if(values.Length == 5)
			{
				if(values[0] is E_MEAS_LEVEL measLevel)
				{
					if(values[1] is E_LCR_SIGNAL_MODE signalMode)
					{
						if(values[2] is E_LCR_SIGNAL_MODE lcrMode)
						{
							if(values[3] is double sigVal)
							{
								if(values[4] is double current)
								{
									string signalUnit ="";
									switch (measLevel)
									{
										case E_MEAS_LEVEL.AUTO:	//	算出結果を表示
											// Only values[1] feeds the label here.
											return "Auto " + CGDefine.LcrSignalModeEnum[signalMode];

										default:        // 設定値を表示
											switch (lcrMode)
											{
												case E_LCR_SIGNAL_MODE.CV:
													signalUnit = "V";
													break;
												case E_LCR_SIGNAL_MODE.CC:
													// For example, a current of 0.01 gives "<label> 0.01
													// A".
													return string.Format("{0} {1} A", CGDefine.LcrSignalModeEnum[lcrMode], current);
												default:
													signalUnit = "V";
													break;
											}
											// CV and every mode other than CC show sigVal in
											// volts.
											return string.Format("{0} {1} {2}", CGDefine.LcrSignalModeEnum[lcrMode], sigVal, signalUnit);
									}
								}
							}							
						}
					}
				}
			}

			return "";

		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// The binding is one-way, so the text is never parsed back into the five inputs.
			throw new NotSupportedException();
		}
	}
}
