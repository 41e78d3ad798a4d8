using System.Windows.Controls;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーションのページの基底
    /// </summary>
    public class BasePage : Page, IBasePage
    {
        /// <summary>
        /// ページ名 (派生クラスの PageName プロパティ、なければクラス名)
        /// </summary>
        string IBasePage.PageName
        {
            get
            {
                return GetType().GetProperty(nameof(IBasePage.PageName))?.GetValue(this) as string ?? GetType().Name;
            }
        }
    }
}
