using System;
using System.IO;
using System.Reflection;

namespace GALRALIX.Helper
{
    /// <summary>
    /// AssemblyInfoから取得した情報の提供クラス
    /// </summary>
    public static class CAssemblyPropertyInfo
    {
        /// <summary>
        /// タイトルを取得する
        /// </summary>
        public static string AssemblyTitle
        {
            get
            {
                // Titleを取り出す
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // GetCustomAttributes with false does not look at inherited attributes, and only
                // the first match is used.
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }

                // 取れない、もしくはTitleに値がない場合はexeのファイル名を返す
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        /// <summary>
        /// バージョンを取得する
        /// </summary>
        public static string AssemblyVersion
        {
            get 
            {
                //バージョンを出力
                string[] version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
                if (2 <= version.Length)
                {
                    version[1] = version[1].PadLeft(2, '0');
                }
                return string.Join(".", version);
            }
        }

        /// <summary>
        /// 説明を取得する
        /// </summary>
        public static string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // Without the attribute an empty string is returned rather than null, so callers
                // can show the result directly.
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        /// <summary>
        /// 製品名を取得する
        /// </summary>
        public static string AssemblyProduct
        {
            get
            {
                // Same rule as the description: a missing attribute gives an empty string.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        /// <summary>
        /// 著作権を取得する
        /// </summary>
        public static string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        /// <summary>
        /// 会社情報を取得する
        /// </summary>
        public static string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
    }
}
