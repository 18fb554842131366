/*
 * Hands control back to the add-event screen when signing is cancelled, showing that screen's OK
 * and Return buttons again and collapsing its frameCalc frame.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UCSignDigitally.xaml
    /// </summary>
    public partial class UCSignDigitally : UserControl
    {
        public UCSignDigitally()
        {
            InitializeComponent();
        }

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
           
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
          var addEventScreen = Helper.GetUserControl<UCAddEvent>();
          // The chained assignment gives both buttons the same Visible value in one statement.
          addEventScreen.btnOk.Visibility = addEventScreen.btnReturn.Visibility = Visibility.Visible;
          addEventScreen.frameCalc.Visibility = Visibility.Collapsed;
        }
    }
}
