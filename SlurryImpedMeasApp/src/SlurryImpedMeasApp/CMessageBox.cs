/*
 * Shows message boxes whose text is looked up by message ID through App.AppMessage, with the ID
 * itself shown when no text is found. Captions take the form "Kind [ID]". Every blocking box goes
 * through Show, which moves the call onto the UI thread with Invoke and picks an owner window. The
 * async variants queue Show with BeginInvoke and return at once. CloseActiveMessages lists the UI
 * thread's windows and posts WM_CLOSE to each one of dialog class.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// メッセージボックス表示
    /// 文言はメッセージID から App.AppMessage で取得する。どのスレッドから呼んでも UI スレッドで表示する。
    /// </summary>
    public static class CMessageBox
    {
        private const string CAPTION_ERROR = "Error";
        private const string CAPTION_WARNING = "Warning";
        private const string CAPTION_INFO = "Information";
        private const string CAPTION_CONFIRM = "Confirmation";

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        /// <param name="code">メッセージID</param>
        /// <param name="wlog">文言を出力するログ (null:出力しない)</param>
        public static MessageBoxResult ShowErrorMessage(string code, CLocalLogWrapper wlog = null)
        {
            string text = GetText(code);
            // Logged before the box opens, so the entry exists even while the user leaves the box
            // open.
            wlog?.LogErr("[" + code + "] " + text);
            return Show(text, Caption(CAPTION_ERROR, code), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// エラーメッセージ (メッセージIDを使わず文言を直接表示する)
        /// </summary>
        public static MessageBoxResult ShowErrorMessageLowLevel(string text)
        {
            // The caption has no ID here, because there is none.
            return Show(text, CAPTION_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// エラーメッセージ (表示を待たずに戻る)
        /// </summary>
        /// <param name="code">メッセージID</param>
        /// <param name="detail">詳細 (メッセージの下の行に表示)</param>
        public static void ShowErrorMessageAsync(string code, string detail = "")
        {
            string text = GetText(code);
            if (!string.IsNullOrEmpty(detail))
            {
                // The detail goes on a new line below the looked-up text.
                text += Environment.NewLine + detail;
            }
            ShowAsync(text, Caption(CAPTION_ERROR, code), MessageBoxImage.Error);
        }

        /// <summary>
        /// 警告メッセージ
        /// </summary>
        /// <param name="code">メッセージID</param>
        /// <param name="wlog">文言を出力するログ (null:出力しない)</param>
        /// <param name="isAsync">true:表示を待たずに戻る</param>
        public static MessageBoxResult ShowWarningMessage(string code, CLocalLogWrapper wlog = null, bool isAsync = false)
        {
            string text = GetText(code);
            wlog?.LogWrn("[" + code + "] " + text);
            if (isAsync)
            {
                ShowAsync(text, Caption(CAPTION_WARNING, code), MessageBoxImage.Warning);
                // None is returned because no answer is awaited.
                return MessageBoxResult.None;
            }
            return Show(text, Caption(CAPTION_WARNING, code), MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// 情報メッセージ
        /// </summary>
        public static MessageBoxResult ShowInfoMessage(string code)
        {
            return Show(GetText(code), Caption(CAPTION_INFO, code), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 確認メッセージ (OK / Cancel)
        /// </summary>
        public static MessageBoxResult ShowOkCancelMessage(string code)
        {
            return Show(GetText(code), Caption(CAPTION_CONFIRM, code), MessageBoxButton.OKCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// 表示中のメッセージボックスをすべて閉じる (OK/Cancel は Cancel になる)
        /// </summary>
        public static void CloseActiveMessages()
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return;
            }
            if (!dispatcher.CheckAccess())
            {
                // Moved to the UI thread because the enumeration below uses the current thread's
                // ID and must list the UI thread's windows.
                dispatcher.Invoke(new Action(CloseActiveMessages));
                return;
            }

            // メッセージボックスは UI スレッドが持つダイアログクラス(#32770)のウィンドウ
            EnumThreadWindows(GetCurrentThreadId(), (hWnd, lParam) =>
            {
                var className = new StringBuilder(16);
                // A 16-character buffer is enough to compare; a longer class name is cut short and
                // cannot equal the six-character dialog class name.
                GetClassName(hWnd, className, className.Capacity);
                if (className.ToString() == DIALOG_CLASS_NAME)
                {
                    // The match is by class only, so any standard dialog window on the UI thread
                    // gets WM_CLOSE. PostMessage returns at once, and each window closes when it
                    // handles the message.
                    PostMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
                // Returning true keeps the enumeration going, so every matching window is closed,
                // not just the first.
                return true;
            }, IntPtr.Zero);
        }

        #region private

        private static string GetText(string code)
        {
            string text = App.AppMessage?.GetMessage(code);
            // Falls back to the ID, e.g. a missing "MSG001-003" shows "MSG001-003" as the text,
            // also when AppMessage is null.
            return string.IsNullOrEmpty(text) ? code : text;
        }

        private static string Caption(string kind, string code)
        {
            return kind + " [" + code + "]";
        }

        /// <summary>
        /// UI スレッドで、アクティブなウィンドウ(なければメインウィンドウ)を親にして表示する
        /// </summary>
        private static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                // With no Application, the box is shown without an owner on the calling thread.
                return MessageBox.Show(text, caption, button, image);
            }
            if (!dispatcher.CheckAccess())
            {
                // Invoke blocks the calling worker thread until the user closes the box, then
                // returns the user's answer.
                return dispatcher.Invoke(() => Show(text, caption, button, image));
            }

            // The active window owns the box, or MainWindow if no window is active; a hidden owner
            // is not used.
            Window owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                ?? Application.Current.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                return MessageBox.Show(owner, text, caption, button, image);
            }
            return MessageBox.Show(text, caption, button, image);
        }

        private static void ShowAsync(string text, string caption, MessageBoxImage image)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                // Without a dispatcher the box is shown synchronously, so this path blocks.
                MessageBox.Show(text, caption, MessageBoxButton.OK, image);
                return;
            }
            // BeginInvoke queues the call and returns at once; the box's result is discarded.
            dispatcher.BeginInvoke(new Action(() => Show(text, caption, MessageBoxButton.OK, image)));
        }

        private const string DIALOG_CLASS_NAME = "#32770";
        private const uint WM_CLOSE = 0x0010;

        /// <summary>
        /// EnumThreadWindows calls the delegate only while it runs, so the lambda above need not
        /// outlive the call.
        /// </summary>
        private delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(uint dwThreadId, EnumThreadWndProc lpfn, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        #endregion
    }
}
