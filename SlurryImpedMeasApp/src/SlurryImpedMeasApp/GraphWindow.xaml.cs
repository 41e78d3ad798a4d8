/*
 * Hosts a scatter plot and three error-bar plots in a window with its own title-bar buttons.
 * Callers hand in the plot view models through SetData, and the window passes them to its own view
 * model, which the XAML binds to. The title-bar buttons only set WindowState. Window_StateChanged
 * then swaps the maximize and restore buttons, switches the border style and sets the margin of
 * the main grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// GraphWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GraphWindow : Window
    {
        #region メンバー定数
        private readonly string LOG_MOD_NAME = "";
        #endregion

        #region メンバー変数
        private CGraphWindowViewModel m_vm;

        private ILocalLog m_log;
        private CLocalLogWrapper m_wlog;

        private WindowState m_stateBeforeMinimized;
        #endregion

        #region メンバー定数
        private readonly Thickness FULL_SIZE_WINDOW_MARGIN = new Thickness(7);
        #endregion

        #region コンストラクタ
        public GraphWindow()
        {
            // The module name is the runtime type name, so a derived window would log under its
            // own name.
            LOG_MOD_NAME = this.GetType().Name;
            // This is taken before the try block so that the catch can still log a failure inside
            // it.
            m_log = App.LogManager.App;

            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP });
                m_vm = new CGraphWindowViewModel();

                // The DataContext is set before InitializeComponent so that XAML bindings find the
                // view model as soon as they are created.
                this.DataContext = m_vm;
                InitializeComponent();
                
                IconImage.Source = DS.Tools.CTools.GetApplicationIcon();
                // This runs after InitializeComponent, because gridMain exists only once the XAML
                // is loaded.
                SetWindowMargin(FULL_SIZE_WINDOW_MARGIN);
            }
            catch(Exception ex)
            {
                m_log.Err(LOG_MOD_NAME, ex);
                // A bare throw rethrows the exception with its stack trace intact, after it has
                // been logged.
                throw;
            }
        }
        #endregion

        #region メンバー関数
        public void SetData(CD2ScatterPlotViewModel d2Vm, CEBarScatterPlotViewModel dcrVm, CEBarScatterPlotViewModel rratioVm, CEBarScatterPlotViewModel unifVm)
        {
            // Which chart each view model feeds is decided by the view model's SetPlotData, not
            // here.
            m_vm.SetPlotData(d2Vm, dcrVm, rratioVm, unifVm);
        }        
        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            // 最小化に変更して中身を見えないようにする
            m_wlog.LogOpe($"TitleBar [Minimize] Click.");
            this.WindowState = WindowState.Minimized;
        }

        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            // 最大化
            m_wlog.LogOpe($"TitleBar [Maximize] Click.");
            this.WindowState = WindowState.Maximized;
        }

        private void ButtonNormalize_Click(object sender, RoutedEventArgs e)
        {
            // 標準サイズに戻す
            m_wlog.LogOpe($"TitleBar [Normalize] Click.");
            this.WindowState = WindowState.Normal;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            m_wlog.LogOpe($"TitleBar [Close] Click.");
            this.Close();
        }

        private void GridCharts_LayoutUpdated(object sender, EventArgs e)
        {
            // Fits the category labels of the error-bar charts to their drawn width.
            m_vm.DCREBarPlotVM?.ReflectPlotArea();
            // The null-conditional calls skip any error-bar chart whose view model has not been
            // assigned yet.
            m_vm.RratioEBarPlotVM?.ReflectPlotArea();
            m_vm.UniformityEBarPlotVM?.ReflectPlotArea();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // ウィンドウの状態変化
            if (WindowState.Maximized == this.WindowState)
            {
                //  最大化の場合
                buttonNormalize.Visibility = Visibility.Visible;
                buttonMaximize.Visibility = Visibility.Collapsed;
                // A maximized window gets a single border, while a normal window uses
                // WindowStyle.None and relies on the custom title bar.
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;

                m_wlog.LogOpe($"Window Maximize.");
            }
            else if (WindowState.Minimized == this.WindowState)
            {
                // 最小化の場合
                m_wlog.LogOpe($"Window Minimize.");
            }
            else
            {
                buttonNormalize.Visibility = Visibility.Collapsed;
                buttonMaximize.Visibility = Visibility.Visible;
                WindowStyle = System.Windows.WindowStyle.None;
            }

            // サイズによりマージンを変更
            if (WindowState.Maximized == this.WindowState)
            {
                // グレー枠のサイズが変更されてしまう問題対応。マージンを増やすことで対応
                SetWindowMargin(FULL_SIZE_WINDOW_MARGIN);
            }
            else
            {
                // Normal and minimized states both drop the margin to zero, so only the maximized
                // state keeps the 7-unit margin.
                SetWindowMargin(new Thickness(0));
            }

            // 最小化前の状態を保持
            if (WindowState.Minimized != this.WindowState)
            {
                // Only maximized or normal states are recorded, so the field keeps the state the
                // window had before it was minimized.
                m_stateBeforeMinimized = this.WindowState;
            }
        }

        private void SetWindowMargin(Thickness margin)
        {
            gridMain.Margin = margin;
        }
        #endregion
    }
}
