/*
 * Base class of the application's windows with their own title bar: the system close command
 * closes this window, and a left press on the title bar drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーションのウィンドウの基底
    /// (独自タイトルバーの閉じるボタン用コマンドと移動。既定スタイルの再適用は FrameworkElement.UpdateDefaultStyle())
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
            // タイトルバーの閉じるボタン (SystemCommands.CloseWindowCommand)
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand,
                (sender, e) => SystemCommands.CloseWindow(this)));
        }

        /// <summary>
        /// 独自タイトルバーの左ボタン押下でウィンドウを移動 (ボタン上の押下はボタンが処理する)
        /// </summary>
        protected void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Called only from a left-button press, which DragMove requires.
            DragMove();
        }
    }
}
