/*
 * Switches the display language by swapping the application's language resource dictionary. Switch
 * finds the first merged dictionary whose Source starts with "Lang/" and replaces it in place, or
 * appends one if there is none, then records CurrentLang.
 */
using System;
using System.Linq;
using System.Windows;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 表示言語の切り替え
    /// アプリケーションリソースの言語リソースディクショナリ(Lang/*.xaml)を差し替える。
    /// </summary>
    public static class CLangSwitcher
    {
        /// <summary>
        /// 言語
        /// </summary>
        public enum E_LANG
        {
            NONE
        ,   ENG
        ,   JPN
        }

        /// <summary>
        /// 言語リソースディクショナリのフォルダ
        /// </summary>
        private const string LANG_DIR = "Lang/";

        /// <summary>
        /// 現在の言語
        /// </summary>
        public static E_LANG CurrentLang { get; private set; } = E_LANG.ENG;

        /// <summary>
        /// 言語を切り替える (NONE は英語)
        /// </summary>
        /// <param name="lang">言語</param>
        public static void Switch(E_LANG lang)
        {
            // NONE is treated as English, so CurrentLang is never NONE after a switch.
            if (lang == E_LANG.NONE)
            {
                lang = E_LANG.ENG;
            }

            var dictionaries = Application.Current.Resources.MergedDictionaries;
            var newDic = new ResourceDictionary
            {
                Source = new Uri(LANG_DIR + (lang == E_LANG.JPN ? "Japanese.xaml" : "English.xaml"), UriKind.Relative)
            };

            // The language dictionary is found by its folder prefix; only the first match is
            // replaced.
            var oldDic = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith(LANG_DIR));
            if (oldDic != null)
            {
                // Replacing at the same index keeps its place in the merge order, so lookup
                // precedence relative to the other dictionaries does not change.
                dictionaries[dictionaries.IndexOf(oldDic)] = newDic;
            }
            else
            {
                dictionaries.Add(newDic);
            }
            CurrentLang = lang;
        }
    }
}
