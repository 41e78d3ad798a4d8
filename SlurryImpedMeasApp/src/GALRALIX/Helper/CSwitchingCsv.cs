using System;
using System.Globalization;
using SlurryImpedMeasApp;

namespace GALRALIX.Helper
{
    /// <summary>
    /// CAppCsv with the delimiter and decimal separator of the file given per file (measurement
    /// file format presets). Read turns the file's decimal separator in numeric fields into the one
    /// of the current culture, which the program parses numbers with.
    /// </summary>
    internal class CSwitchingCsv : CAppCsv
    {
        public CSwitchingCsv(string filePath, string mode, E_CSV_DELIMITERS delimiter, E_CSV_DECIMAL_SEPARATOR separator)
            : base(filePath, mode)
        {
            Delimiter = ToDelimiter(delimiter);
            DecimalSeparator = CDecimalSeparator.GetSepStr(separator);
        }

        /// <summary>
        /// Delimiter character of the setting.
        /// </summary>
        public static char ToDelimiter(E_CSV_DELIMITERS delimiter)
        {
            switch (delimiter)
            {
                case E_CSV_DELIMITERS.PERIOD:
                    return '.';
                case E_CSV_DELIMITERS.SEMICOLON:
                    return ';';
                case E_CSV_DELIMITERS.COMMA:
                default:
                    return ',';
            }
        }

        public override String[][] Read()
        {
            String[][] rows = base.Read();
            string current = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (rows == null || DecimalSeparator == current)
            {
                return rows;
            }

            var fileFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            fileFormat.NumberDecimalSeparator = DecimalSeparator;
            foreach (String[] row in rows)
            {
                for (int i = 0; i < row.Length; i++)
                {
                    // Only a field that is a number in the file's format is changed, so text
                    // stays as it is.
                    if (double.TryParse(row[i].Trim('"'), NumberStyles.Float, fileFormat, out _))
                    {
                        row[i] = row[i].Replace(DecimalSeparator, current);
                    }
                }
            }
            return rows;
        }
    }
}
