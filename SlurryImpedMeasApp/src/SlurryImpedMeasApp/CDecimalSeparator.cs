/*
 * Applies the CSV decimal separator chosen in the app settings to the current thread's number
 * formatting, and records which separator was applied. IsChangeApp compares the setting against
 * that record, so SetApp must have run for the comparison to mean anything; before that,
 * CurrentSeparator holds the enum's default value.
 */
using DS.Tools;
using PreprocEngine;
using System.Globalization;
using System.Threading;
using XV021Analysis;

namespace SlurryImpedMeasApp
{
    class CDecimalSeparator
    {
        public static void SetApp()
        {
            // 画面で設定された文字列をセット
            E_CSV_DECIMAL_SEPARATOR separator = App.AppSettingsData.Csv.DecimalSeparator;

            // DecimalSeparator取得
            string strDSpr = GetSepStr(separator);

            // 現在のスレッドのCultureを一時的に変更
            System.Globalization.CultureInfo ciUser =
                (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
            ciUser.NumberFormat.CurrencyDecimalSeparator = strDSpr;
            ciUser.NumberFormat.NumberDecimalSeparator = strDSpr;
            // A clone is edited because the current culture object can be read-only. Only the
            // calling thread's culture changes; other threads keep theirs.
            Thread.CurrentThread.CurrentCulture = ciUser;
            CurrentSeparator = separator;
        }

        public static  E_CSV_DECIMAL_SEPARATOR CurrentSeparator { get; private set; }
        public static  string CurrentSeparatorStr => GetSepStr(CurrentSeparator);

        public static string GetSepStr(E_CSV_DECIMAL_SEPARATOR sep)
        {
            switch (sep)
            {
                case E_CSV_DECIMAL_SEPARATOR.COMMA:
                    return ",";
                case E_CSV_DECIMAL_SEPARATOR.PERIOD:
                // Any value other than COMMA, including an undefined enum value, maps to a period.
                default:
                    return ".";
            }
        }

        /// <summary>
        /// ComboBoxでセット済みの値と異なる場合にtrueを返す
        /// </summary>
        /// <returns></returns>
        public static bool IsChangeApp()
        {
            // Combo box設定の現在値
            E_CSV_DECIMAL_SEPARATOR sep = App.AppSettingsData.Csv.DecimalSeparator;
            // True means the setting was changed after the last SetApp call and has not yet been
            // applied.
            if (CDecimalSeparator.CurrentSeparator != sep)
            {
                return true;
            }
            // ComboBox値と同じならfalse
            return false;
        }
    }
}
