/*
 * Adapts delegates to the WPF ICommand interface, so a button or menu item can run an action and
 * ask whether it is enabled.
 */
using System;
using System.Windows.Input;

namespace GALRALIX.Helper
{
    /// <summary>
    /// ボタンやメニューのクリック時に発火する処理
    /// 複数のイベントを処理できる
    /// </summary>
    public class CDelegateCommand : ICommand
    {
        public Action<object> _execute;
        private Func<object, bool> _canExecute;

        public CDelegateCommand(Action<object> execute) : this(execute, null)
        { }

        public CDelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            if (_canExecute == null) return true;
            return _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The event is raised only here, so a bound control queries CanExecute again only after a
        /// caller invokes this method.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            if (_execute != null) _execute(parameter);
        }
    }
}
