/*
 * Runs the opening step of adding a notary event. It binds the field grid to the AddEventVM view
 * model and shows either the will fields or the non-will fields. The calculator button opens
 * UCCalc inside the UCAddEvent frame.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC1OpenEvent.xaml
    /// </summary>
    public partial class UC1OpenEvent : UserControl
    {
        private ILogs _log;
        private AddEventVM addEventVM                  = Helper.GetUserControl<AddEventVM>();
        private IBL _bl;

        public UC1OpenEvent(ILogs log, IBL bl)
        {
            InitializeComponent();
            _log = log;
            this._bl = bl;

            this.gridEventFields.DataContext = addEventVM;
        }

        /// <summary>
        /// Reads IsWill on every call, because the constructor does not pick a grid. It collapses
        /// the unused grid, so that grid takes no layout space, and focuses the first number box of
        /// the visible one.
        /// </summary>
        public void Init()
        {
            if (addEventVM.IsWill)
            {
                gridNonWillFields.Visibility = Visibility.Collapsed;
                gridWillFields.Visibility    = Visibility.Visible;
                tbWillNumber.Focus();
            }
            else
            {
                gridNonWillFields.Visibility = Visibility.Visible;
                gridWillFields.Visibility    = Visibility.Collapsed;
                tbNotaryNumber.Focus();
            }

        }

        /// <summary>
        /// UCCalc's Init runs before the control is navigated into frameCalc, and the frame is made
        /// visible afterwards.
        /// </summary>
        private void btnCalc_OnClick(object sender, RoutedEventArgs e)
        {
            var ucAddEvent = Helper.GetUserControl<UCAddEvent>(); 
            UCCalc ucCalc = Helper.GetUserControl<UCCalc>();
            ucCalc.Init();
            ucAddEvent.frameCalc.Navigate(ucCalc);
            ucAddEvent.frameCalc.Visibility = Visibility.Visible;
        }
    }
}
