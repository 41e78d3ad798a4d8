/*
 * Reads and rewrites named values in the running application's resource dictionary, mainly to
 * scale the fonts listed in FONT_KEYS. Typed getters convert through the value's string form and
 * fall back to 0, 0.0 or Normal when parsing or typing fails, and setters only overwrite keys that
 * already exist. Add, Multiply and Reset variants compute from a second dictionary reloaded from
 * the source files of the application's merged dictionaries. Their result therefore rests on the
 * file values, not on the current, possibly already scaled, value. SetFontScale fills that default
 * dictionary before scaling.
 */
using System;

namespace SlurryImpedMeasApp
{
	public static class CResourceDictionaryHelper
	{
		public static readonly string[] FONT_KEYS = new string[] {
			"BasicDefaultFont",
			"BasicFontSS", //上付き/下付き
			"BasicFontS", //small
			"BasicFontSM",
			"BasicFontM", //round buttoneの丸
			"BasicFontML",
			"BasicFontL",
			"BasicFontLL",
			"BasicFontLLL",
			"BasicFontL4", //round buttonの丸
			"BasicFontMax",
			"InfoTextBlockFontSize"
		};
		/// <summary>
		/// The last factor passed to SetFontScale, or 1.0 after ResetFontScale.
		/// </summary>
		public static double FontScale { get; private set; } = 1.0;
		public static bool IsChangedFontScale { get; private set; } = false;

		private static System.Windows.ResourceDictionary m_applicationResources 
			= System.Windows.Application.Current.Resources;
		private static System.Windows.ResourceDictionary m_applicationResourcesDefault 
			= new System.Windows.ResourceDictionary();

		static CResourceDictionaryHelper()
		{
		}

		private static void LoadDefaultFontSize()
		{
			// Each merged dictionary is reloaded from its Source URI, which gives a fresh copy of
			// the values as written in the resource files, unaffected by later SetValue calls.
			foreach (var dict in m_applicationResources.MergedDictionaries) {
				var source = dict.Source.ToString();
				var resDic = new System.Windows.ResourceDictionary();
				resDic.Source = new Uri(source, UriKind.Relative);
				m_applicationResourcesDefault.MergedDictionaries.Add(resDic);
			}
		}

		private static object GetValue(System.Windows.ResourceDictionary resource, string key)
		{
			if (resource.Contains(key)) {
				return resource[key];
			}
			return null;
		}
		private static void SetValue(System.Windows.ResourceDictionary resource, string key, object value)
		{
			// Keys not already present stay absent and are not added.
			if (resource.Contains(key)) {
				resource[key] = value;
			}
		}

		public static object GetValueObject(string key, bool isDefault = false)
		{
			return GetValue((isDefault) ? m_applicationResourcesDefault : m_applicationResources, key);
		}
		public static void SetValueObject(string key, object value)
		{
			SetValue(m_applicationResources, key, value);
		}
		public static void ResetValueObject(string key)
		{
			SetValueObject(key, GetValueObject(key, true));
		}

		public static string GetValueString(string key, bool isDefault = false)
		{
			return GetValueObject(key, isDefault).ToString();
		}
		public static void SetValueString(string key, string value)
		{
			SetValueObject(key, value);
		}
		public static void ResetValueString(string key)
		{
			SetValueString(key, GetValueString(key, true));
		}

		public static int GetValueInt(string key, bool isDefault = false)
		{
			int value;

			if (int.TryParse(GetValueString(key, isDefault), out value)) {
				return value;
			}
			return 0;
		}
		public static void SetValueInt(string key, int value)
		{
			SetValueObject(key, value);
		}
		public static void ResetValueInt(string key)
		{
			SetValueInt(key, GetValueInt(key, true));
		}
		public static void AddValueInt(string key, int addend)
		{
			// The addend is applied to the default value, so repeated calls do not accumulate.
			SetValueInt(key, GetValueInt(key, true) + addend);
		}
		public static void MultiplyValueInt(string key, int multiplier)
		{
			SetValueInt(key, GetValueInt(key, true) * multiplier);
		}

		public static double GetValueDouble(string key, bool isDefault = false)
		{
			double value;

			if (double.TryParse(GetValueString(key, isDefault), out value)) {
				return value;
			}
			return 0.0;
		}
		public static void SetValueDouble(string key, double value)
		{
			SetValueObject(key, value);
		}
		public static void ResetValueDouble(string key)
		{
			SetValueDouble(key, GetValueDouble(key, true));
		}
		public static void AddValueDouble(string key, double addend)
		{
			SetValueDouble(key, GetValueDouble(key, true) + addend);
		}
		public static void MultiplyValueDouble(string key, double multiplier)
		{
			SetValueDouble(key, GetValueDouble(key, true) * multiplier);
		}

		public static double GetFontSize(string key, bool isDefault = false)
		{
			return GetValueDouble(key, isDefault);
		}
		public static void SetFontSize(string key, double value)
		{
			// Non-positive sizes are clamped to 0.01, so a default of 12 with addend -20 gives -8,
			// which is stored as 0.01.
			if (value <= 0.0) {
				value = 0.01;
			}
			SetValueDouble(key, value);
		}
		public static void ResetFontSize(string key)
		{
			SetFontSize(key, GetFontSize(key, true));
		}
		public static void AddFontSize(string key, double addend)
		{
			SetFontSize(key, GetFontSize(key, true) + addend);
		}
		public static void MultiplyFontSize(string key, double multiplier)
		{
			SetFontSize(key, GetFontSize(key, true) * multiplier);
		}

		public static System.Windows.FontWeight GetFontWeight(string key, bool isDefault = false)
		{
			var value = GetValueObject(key, isDefault);
			if (value is System.Windows.FontWeight) {
				return (System.Windows.FontWeight)value;
			}
			return System.Windows.FontWeights.Normal;
		}
		public static void SetFontWeight(string key, System.Windows.FontWeight value)
		{
			SetValueObject(key, value);
		}

		/// <summary>
		/// Because scaling starts from the defaults, SetFontScale(1.5) and then SetFontScale(2.0)
		/// on a 12-point default give 18 and then 24, not 36.
		/// </summary>
		public static void SetFontScale(double scale)
		{
			LoadDefaultFontSize();

			FontScale = scale;
			foreach (var key in FONT_KEYS) {
				MultiplyFontSize(key, scale);
			}
			// IsChangedFontScale stays true once either scale method has run, since nothing in
			// this class sets it back.
			IsChangedFontScale = true;
		}

		public static void ResetFontScale()
		{
			FontScale = 1.0;
			// Each listed font key is restored to its value in the default dictionary.
			foreach (var key in FONT_KEYS) {
				ResetFontSize(key);
			}
			IsChangedFontScale = true;
		}
	}
}
