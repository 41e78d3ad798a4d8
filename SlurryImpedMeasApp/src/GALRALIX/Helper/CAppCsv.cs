/*
 * Wraps the base CSV reader and writer so that no read or write call throws. Each override clears
 * LastException, runs the base call, and on any exception stores it and returns null or false
 * instead. Callers check the return value first and then LastException for the cause. The
 * constructor is not wrapped, so a file that cannot be opened still throws there.
 */
using System;
using SlurryImpedMeasApp;

namespace GALRALIX.Helper
{
    internal class CAppCsv : CCsv
    {
        public CAppCsv(
            string filePath,
            string mode = "r"
        )
            : base(filePath, mode)
        {
            // The program's own files use the delimiter of the application settings, the one
            // CMeasCsvLoadManager reads them back with.
            Delimiter = CSwitchingCsv.ToDelimiter(App.AppSettingsData?.Csv.Delimiters ?? E_CSV_DELIMITERS.COMMA);
        }

        public String DecimalSeparator { get; set; } = ".";

        /// <summary>
        /// Returns null on failure but an empty array for a file with no rows.
        /// </summary>
        public override String[][] Read()
        {
            LastException = null;
            try
            {
                return base.Read();
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        /// <summary>
        /// Null here means either the end of the file or a failure; LastException stays null only
        /// in the first case.
        /// </summary>
        public override String[] ReadLine()
        {
            LastException = null;
            try
            {
                return base.ReadLine();
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        public override Boolean Write(String[][] allFields)
        {
            LastException = null;
            try
            {
                // A null array is turned into an ArgumentNullException stored in LastException, so
                // the call returns false.
                if (null == allFields)
                {
                    throw new ArgumentNullException("allFields");
                }
                return base.Write(allFields);
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        public override Boolean WriteLine(String[] lineFields)
        {
            LastException = null;
            try
            {
                if (null == lineFields)
                {
                    throw new ArgumentNullException("lineFields");
                }
                return base.WriteLine(lineFields);
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }
    }
}
