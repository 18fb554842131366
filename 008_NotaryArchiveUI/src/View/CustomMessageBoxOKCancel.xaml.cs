/*
 * Shows a modal confirmation window with a coloured title, a body text and two buttons, each
 * running its own optional callback and then closing the window. Show creates the window, fills it
 * through the Action overload of SetMessage, and blocks in ShowDialog until either click handler
 * closes it. Callbacks are held in fields from SetMessage until a click reads them.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxOKCancel.xaml
    /// </summary>
    public partial class CustomMessageBoxOKCancel : Window
    {
        Action _okAction;
        Action _cancelAction;
        Task _okTask;


        public CustomMessageBoxOKCancel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// okCaption and cancelCaption relabel the two buttons; isError turns the title red instead
        /// of green.
        /// </summary>
        public static bool? Show(string title, string message, bool isError = false, Action okAction = null, Action cancelAction = null, string okCaption = "אישור", string cancelCaption = "ביטול")
        {
            CustomMessageBoxOKCancel messageBox = new CustomMessageBoxOKCancel();
            messageBox.SetMessage(title, message, isError, okAction, cancelAction, okCaption, cancelCaption);

            return messageBox.ShowDialog();
        }
        /// <summary>
        /// A null, empty or whitespace-only title or message is shown as an empty string rather
        /// than left as it was.
        /// </summary>
        private void SetMessage(string messageTitle, string message, bool isError, Action okAction, Action cancelAction, string OkCaption = "אישור", string CancelCaption = "ביטול")
        {
            _okAction = okAction;
            _cancelAction = cancelAction;

            title.Foreground = isError ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Green);
            title.Text = !string.IsNullOrWhiteSpace(messageTitle) ? messageTitle : "";

            btnApprove.Content = OkCaption;
            btnCancel.Content = CancelCaption;

            bodyText.Text = string.IsNullOrWhiteSpace(message) ? "" : message;
            this.BringIntoView();
        }
        /// <summary>
        /// Overload resolution picks this version only when a Task, not an Action, is passed for
        /// the OK argument.
        /// </summary>
        private void SetMessage(string messageTitle, string message, bool isError, Task okTask, Action cancelAction, string OkCaption = "אישור", string CancelCaption = "ביטול")
        {
            _okTask = okTask;
            _cancelAction = cancelAction;

            title.Foreground = isError ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Green);
            title.Text = !string.IsNullOrWhiteSpace(messageTitle) ? messageTitle : "";

            btnApprove.Content = OkCaption;
            btnCancel.Content = CancelCaption;

            bodyText.Text = string.IsNullOrWhiteSpace(message) ? "" : message;
            this.BringIntoView();
        }

        /// <summary>
        /// If the callback throws, Close is skipped and the window stays open.
        /// </summary>
        private void Button_OkClick(object sender, RoutedEventArgs e)
        {
            if (_okAction != null)
            {
                _okAction();
            }
            Close();
        }

        /// <summary>
        /// Closing the window from its title bar calls neither handler, so neither callback runs on
        /// that path.
        /// </summary>
        private void Button_CancelClick(object sender, RoutedEventArgs e)
        {
            if (_cancelAction != null)
            {
                _cancelAction();
            }
            Close();
        }
    }
}
