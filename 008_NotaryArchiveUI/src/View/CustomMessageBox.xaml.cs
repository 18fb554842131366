/*
 * Shows a modal message window with a coloured title and a body text, and runs an optional
 * callback when its button is clicked. The static Show creates a new window, fills it through
 * SetMessage, then blocks in ShowDialog until Button_Click closes it.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Set by SetMessage and run by Button_Click before the window closes; when null, the
        /// button only closes the window.
        /// </summary>
        Action _okAction;
        public CustomMessageBox()
        {
            InitializeComponent();
        }

        public void SetMessage(string MessageTitle, string message, bool isError, Action OkAction = null)
        {
            _okAction = OkAction;

            // Red marks an error and green marks everything else.
            if (isError)
            {
                title.Foreground = new SolidColorBrush(Colors.Red);

            }
            else
            {
                title.Foreground = new SolidColorBrush(Colors.Green);
            }

            // A null, empty or whitespace-only title becomes empty text, so any earlier title is
            // cleared.
            if(!string.IsNullOrWhiteSpace(MessageTitle))
            {
                title.Text = MessageTitle;
            }
            else
            {
                title.Text = "";
            }

            if (!string.IsNullOrWhiteSpace(message ))
            {
                bodyText.Text = message;
            }
            else
            {
                bodyText.Text = "";
            }
            this.BringIntoView();
        }

        public static bool? Show(string title, string message, bool isError = false, Action OkAction = null)
        {
            CustomMessageBox messageBox = new CustomMessageBox();
            messageBox.SetMessage(title, message, isError, OkAction);            
            // Blocks the caller until the window is closed.
            return messageBox.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs while the dialog is still open; if it throws, Close is never
            // reached.
            if (_okAction != null)
            {
                _okAction();
            }
            Close();
        }
    }
}
