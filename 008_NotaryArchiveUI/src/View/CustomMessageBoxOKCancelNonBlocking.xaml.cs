/*
 * A modal OK/Cancel dialog whose newest instance is published through a static field, so
 * AsyncMessageBox can fill it in and show it. Each button stores its choice in the static Result
 * before closing. Show forwards to AsyncMessageBox with a static IAsyncResult shared by all
 * instances and a callback that collects the result.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace NotaryArchiveUI.View
{
    public partial class CustomMessageBoxOKCancelNonBlocking : Window
    {
        /// <summary>
        /// Holds the most recently constructed window. AsyncMessageBox configures and shows this
        /// one, whichever instance Show was called on.
        /// </summary>
        public static CustomMessageBoxOKCancelNonBlocking CustomMessageBoxOKCancelNonBlockingWindow;

        /// <summary>
        /// Shared by all instances. Each new window starts it at Cancel, which closing from the
        /// title bar leaves in place.
        /// </summary>
        private static MessageBoxResult _result;
        public static MessageBoxResult Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public CustomMessageBoxOKCancelNonBlocking()
        {
            InitializeComponent();
            CustomMessageBoxOKCancelNonBlockingWindow = this;
            Result = MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Because this is shared, a Show call made while an earlier round is unfinished is
        /// ignored.
        /// </summary>
        private static IAsyncResult m_asyncResultOneAtATime;
        private static void processMessageBoxAsync(IAsyncResult result)
        {
         // Runs as the task's continuation. The returned value is discarded here.
         AsyncMessageBox.EndMessageBoxAsync(result);
        }

        public void Show(string title, string message, bool isError, string OkCaption = "אישור",
            string CancelCaption = "ביטול")
        {
            AsyncMessageBox.BeginMessageBoxAsync(title, message, isError, OkCaption, CancelCaption, ref m_asyncResultOneAtATime, new AsyncCallback(processMessageBoxAsync));                        
        }

        private void Button_OkClick(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so that it is in place when ShowDialog returns.
            Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Button_CancelClick(object sender, RoutedEventArgs e)
        {           
            Result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
