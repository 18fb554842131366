/*
 * Collects a draft name for the event being added and saves the event as a draft through the
 * AddEventVM returned by Helper.GetUserControl. Either button hides this popup's frame in
 * UCAddEvent.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;
using NotaryArchiveUI.ViewModel;
using Serilog;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UCAddDraftPopup.xaml
    /// </summary>
    public partial class UCAddDraftPopup : UserControl
    {
        ILogs _log;
        IBL _bl;

        #region ViewModel and User Controllers
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();
        #endregion

        public UCAddDraftPopup(ILogs log, IBL bl)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
        }

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Only an empty string is rejected with the error text; otherwise the name is stored
            // on the view model before AddAsDraft runs.
            if (tbDraftName.Text == "")
            {
                errorText.Visibility = Visibility.Visible;
            }
            else
            {
                addEventVM.DraftNameP = tbDraftName.Text;
                errorText.Visibility = Visibility.Hidden;
                UCAddEvent u = Helper.GetUserControl<UCAddEvent>();
                u.frameDraftPopup.Visibility = Visibility.Collapsed;
                addEventVM.AddAsDraft();
            }
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the popup frame; nothing is stored or saved.
            UCAddEvent u = Helper.GetUserControl<UCAddEvent>();
            u.frameDraftPopup.Visibility = Visibility.Collapsed;
        }
    }
}
