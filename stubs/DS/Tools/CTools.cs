// Stand-in for the maker's common tool library (DS.Tools), written from the program's callers.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DS.Tools
{
    /// <summary>
    /// Small helpers for paths, numbers and enums.
    /// </summary>
    public static class CTools
    {
        private static readonly string[] CONTROL_NAMES =
        {
            "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS", "HT", "LF", "VT", "FF", "CR", "SO", "SI",
            "DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", "SUB", "ESC", "FS", "GS", "RS", "US",
        };

        private static readonly string[] SI_PREFIXES = { "y", "z", "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
        private const int SI_PREFIX_ONE = 8;

        /// <summary>
        /// Readable text of each byte: printable ASCII as itself, control codes as &lt;CR&gt; etc.,
        /// 0x7F as &lt;DEL&gt; and 0x80-0xFF as &lt;xHH&gt;.
        /// </summary>
        public static readonly string[] ASCII_CODE = Enumerable.Range(0, 256).Select(code =>
            code < 0x20 ? "<" + CONTROL_NAMES[code] + ">"
            : code < 0x7F ? ((char)code).ToString()
            : code == 0x7F ? "<DEL>"
            : "<x" + code.ToString("X2") + ">").ToArray();

        /// <summary>Folder of the running program.</summary>
        public static string GetAppPath()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            return assembly != null ? Path.GetDirectoryName(assembly.Location) : AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>Icon of the running program's file, or null when there is none.</summary>
        public static ImageSource GetApplicationIcon()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly == null || !File.Exists(assembly.Location))
            {
                return null;
            }
            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(assembly.Location))
            {
                if (icon == null)
                {
                    return null;
                }
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
        }

        /// <summary><paramref name="value"/> held between <paramref name="min"/> and <paramref name="max"/>.</summary>
        public static T GetRange<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (0 < value.CompareTo(max))
            {
                return max;
            }
            return value;
        }

        /// <summary>Exponent format with <paramref name="digits"/> significant digits: 6 gives "0.00000E+00".</summary>
        public static string CreateSignifDigitExponentFormat(int digits)
        {
            return digits <= 1 ? "0E+00" : "0." + new string('0', digits - 1) + "E+00";
        }

        /// <summary>
        /// Reads a number in the current culture. <paramref name="nanStr"/> is the text that stands for
        /// NaN; while it is empty, the NaN text of any culture is taken as NaN.
        /// </summary>
        public static bool TryParseDoubleSupportUniqNaN(this string text, out double value, string nanStr)
        {
            value = double.NaN;
            if (text == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(nanStr) && text == nanStr)
            {
                return true;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return true;
            }
            value = double.NaN;
            if (string.IsNullOrEmpty(nanStr))
            {
                return text == double.NaN.ToString(CultureInfo.InvariantCulture)
                    || CultureInfo.GetCultures(CultureTypes.AllCultures).Any(c => c.NumberFormat.NaNSymbol == text);
            }
            return false;
        }

        /// <summary>Whether <paramref name="text"/> can be a file name.</summary>
        public static bool IsValidFileNameChars(string text)
        {
            return !string.IsNullOrEmpty(text) && text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>Whether <paramref name="text"/> can be a path.</summary>
        public static bool IsValidPathChars(string text)
        {
            return !string.IsNullOrEmpty(text) && text.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>The enum member of <paramref name="value"/>, if the enum defines it.</summary>
        public static bool TryEnumCast<TEnum>(int value, out TEnum result) where TEnum : struct, Enum
        {
            object raw = Convert.ChangeType(value, Enum.GetUnderlyingType(typeof(TEnum)), CultureInfo.InvariantCulture);
            if (Enum.IsDefined(typeof(TEnum), raw))
            {
                result = (TEnum)Enum.ToObject(typeof(TEnum), raw);
                return true;
            }
            result = default(TEnum);
            return false;
        }

        /// <summary>The enum member of <paramref name="value"/>; InvalidCastException if the enum does not define it.</summary>
        public static TEnum EnumCast<TEnum>(this int value) where TEnum : struct, Enum
        {
            if (TryEnumCast(value, out TEnum result))
            {
                return result;
            }
            throw new InvalidCastException(value + " is not a value of " + typeof(TEnum).Name + ".");
        }

        /// <summary><paramref name="value"/> as text with a period decimal separator, as devices expect.</summary>
        public static string DoubleToStringPeriod(double value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// <paramref name="text"/> with its decimal separator <paramref name="separator"/> replaced by the
        /// current culture's.
        /// </summary>
        public static string ConvertDecimalSeparator(string text, string separator)
        {
            string current = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(separator) || separator == current)
            {
                return text;
            }
            return text.Replace(separator, current);
        }

        /// <summary>
        /// Reads a number written with a period (a device reply). <paramref name="text"/> is the same
        /// number in the current culture's separator.
        /// </summary>
        public static double StringPeriodToDouble(string value, out string text)
        {
            string trimmed = value.Trim();
            double result = double.Parse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture);
            text = ConvertDecimalSeparator(trimmed, ".");
            return result;
        }

        /// <summary>
        /// <paramref name="value"/> scaled to an SI prefix (1500 gives 1.5 and "k"); 0, NaN and
        /// infinities stay as they are with no prefix.
        /// </summary>
        public static double GetSILabel(double value, out string unit)
        {
            unit = "";
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            int step = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
            step = GetRange(step, -SI_PREFIX_ONE, SI_PREFIXES.Length - 1 - SI_PREFIX_ONE);
            unit = SI_PREFIXES[step + SI_PREFIX_ONE];
            return value / Math.Pow(10, step * 3);
        }

        /// <summary>Axis label of <paramref name="value"/> with an SI prefix, 4 significant digits.</summary>
        public static string GetLabelFormat(double value)
        {
            double scaled = GetSILabel(value, out string unit);
            return scaled.ToString("G4") + unit;
        }

        /// <summary>The files whose extension is <paramref name="extension"/> (case ignored).</summary>
        public static string[] FilterFileExtension(string[] files, string extension)
        {
            if (files == null)
            {
                return new string[0];
            }
            return files.Where(file => file != null && file.EndsWith(extension, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}
