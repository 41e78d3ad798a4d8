using System.Windows;
using System.Windows.Input;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーションのウィンドウの基底
    /// (独自タイトルバーの閉じるボタン用コマンド。既定スタイルの再適用は FrameworkElement.UpdateDefaultStyle())
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
            // タイトルバーの閉じるボタン (SystemCommands.CloseWindowCommand)
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand,
                (sender, e) => SystemCommands.CloseWindow(this)));
        }
    }
}
