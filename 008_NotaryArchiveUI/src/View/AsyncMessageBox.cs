/*
 * Fills the shared message-box window with the caller's title, text and button captions, shows it
 * modally, then passes the clicked result to a callback through a task. BeginMessageBoxAsync
 * starts a round only when the caller's stored IAsyncResult is null or completed, and writes the
 * new task back through the ref parameter. That stored task limits it to one box at a time. The
 * task reads the window's static Result after ShowDialog has returned, and EndMessageBoxAsync
 * unwraps that task's value.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NotaryArchiveUI.View
{
  public static class AsyncMessageBox
    {

        public static void BeginMessageBoxAsync(string title, string message, bool isError, string OkCaption, string CancelCaption, ref IAsyncResult asyncResult,
            AsyncCallback callBack)
        {
            // While an earlier task is still running, the call does nothing: no window is shown
            // and the callback is not invoked.
            if (asyncResult == null || asyncResult.IsCompleted)
            {
                ShowMessageBoxDelegate worker = ShowMessageBox;

                // The title is red for errors and green otherwise.
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.title.Foreground = isError ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.title.Text = !string.IsNullOrWhiteSpace(title) ? title : "";
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.btnApprove.Content = OkCaption;
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.btnCancel.Content = CancelCaption;
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.bodyText.Text = string.IsNullOrWhiteSpace(message) ? "" : message;

                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.BringIntoView();
                // ShowDialog returns only once the window closes, so the task started next reads
                // the button choice, or Cancel if the window was closed from the title bar.
                CustomMessageBoxOKCancelNonBlocking.CustomMessageBoxOKCancelNonBlockingWindow.ShowDialog();
                var task = Task.Run(() => worker());
                // The callback receives the finished task, which EndMessageBoxAsync casts back to
                // Task<MessageBoxResult>.
                task.ContinueWith(t => callBack(t));
                asyncResult = task;
            }
        }

        delegate MessageBoxResult ShowMessageBoxDelegate();

        static MessageBoxResult ShowMessageBox()
        {
            return CustomMessageBoxOKCancelNonBlocking.Result;
        }

        public static MessageBoxResult EndMessageBoxAsync(IAsyncResult result)
        {
            // The cast holds only for an IAsyncResult produced by BeginMessageBoxAsync.
            var asyncResult = (Task<MessageBoxResult>) result;
            
            MessageBoxResult returnResult = MessageBoxResult.None;

            // The result is read on the UI dispatcher thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                returnResult = asyncResult.Result;
            });

            // Dispatcher.Invoke waits for the delegate to run, so returnResult already holds the
            // task's value here.
            return returnResult;
        }
    }
}
