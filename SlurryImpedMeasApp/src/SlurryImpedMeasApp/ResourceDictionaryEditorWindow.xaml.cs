using System.Windows;
using System.Windows.Controls;

using WpfCustomControl;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// ResourceDictionaryEditorWindow.xaml 
    /// (2022.5.15, 2022.7.2)
    /// </summary>
    public partial class ResourceDictionaryEditorWindow : Window, ICloseable
    {
        /// <summary>
        /// ローカルログ用クラスのインスタンス
        /// (2022.7.2)
        /// </summary>
        private CLocalLogWrapper    m_wlog;


        /// <summary>
        /// Implements ICloseable so a view model can close this window without referencing the
        /// Window type: the title bar's close button and the Reset button are commands of the view
        /// model, the other title bar buttons are handled here.
        /// </summary>
        public ResourceDictionaryEditorWindow()
        {
            // Must run before the DataContext is set so the named elements and bindings exist
            // first.
            this.InitializeComponent();

            // DataContexとの紐づけ
            this.DataContext = new CResourceDictionaryEditorViewModel();

            // ローカルログ用クラスのインスタンスを生成
            m_wlog = new CLocalLogWrapper(this.GetType().Name, new E_LOG_ID[] { E_LOG_ID.APP });
        }

        /// <summary>
        /// ウインドウロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // m_wlog is created in the constructor, so it is never null when Loaded fires.
            m_wlog.LogOpe("Loaded [Window].");
        }

        /// <summary>
        /// ウインドウアンロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe("Unloaded [Window].");
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Maximized;
        }

        private void ButtonNormalize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }
    }
}
