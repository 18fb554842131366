/*
 * The login entry screen. Its enter button loads the credentials control into an embedded frame,
 * shows the frame and hides the menu.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;

namespace NotaryArchiveUI.View
{
    public partial class UCLogin
    {
        private readonly ILogs _log;
        private readonly IBL _bl;

        public UCLogin(ILogs log,IBL bl)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;

            //Reset visibility
            spMenu.Visibility = Visibility.Visible;
        }

        private void btnMainEntry_OnClick(object sender, RoutedEventArgs e)
        {
            _log.Debug("User clicked on enter. Opening login credentials.");
            var uc = Helper.GetUserControl<UCLoginCredentials>();
            frameCredentials.Navigate(uc);
            frameCredentials.Visibility = Visibility.Visible;
            // Hidden keeps the menu's layout space, unlike Collapsed.
            spMenu.Visibility = Visibility.Hidden;
        }
    }
}
