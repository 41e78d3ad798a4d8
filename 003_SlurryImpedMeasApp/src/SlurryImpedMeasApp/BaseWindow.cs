using System.Windows;
using System.Windows.Input;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// アプリケーションのウィンドウの基底
    /// (独自タイトルバーの閉じるボタン用コマンド、既定スタイルの適用)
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
        /// リソースにある Window の既定スタイルを適用する
        /// (派生クラスには Window の暗黙スタイルが適用されないため)
        /// </summary>
        public void UpdateDefaultStyle()
        {
            if (TryFindResource(typeof(Window)) is Style style)
            {
                Style = style;
            }
        }
    }
}
