/*
 * First page of the add-printed-event wizard. It binds its field grid to the AddEventVM returned
 * by Helper.GetUserControl, the same call the host page uses. Init shows either the will fields or
 * the non-will fields according to IsWill and focuses the first box of the group it shows.
 */
using System.Windows;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryPrintedEvents.AddPrintedEvent
{
    public partial class UC1OpenPrintedEvent
    {
        ILogs _log;
        private IBL _bl;
        /// <summary>
        /// Field initializers run before the constructor body, so this instance is already set when
        /// the constructor assigns it as the grid's DataContext.
        /// </summary>
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();

        public UC1OpenPrintedEvent(ILogs log, IBL bl)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
            gridEventFields.DataContext = addEventVM;
        }

        public void Init()
        {
            // Reads IsWill, so Init must run after the view model is initialized; the host calls
            // Init only after _addEventVM.Init(true).
            if (addEventVM.IsWill)
            {
                gridNonWillFields.Visibility = System.Windows.Visibility.Collapsed;
                gridWillFields.Visibility = System.Windows.Visibility.Visible;
                tbWillNumber.Focus();
            }
            else
            {
                gridNonWillFields.Visibility = System.Windows.Visibility.Visible;
                gridWillFields.Visibility = System.Windows.Visibility.Collapsed;
                tbNotaryNumber.Focus();
            }
        }

        /// <summary>
        /// Same as the digital page 1: the calculator opens in this host's frameCalc, and its OK
        /// writes FeeP.
        /// </summary>
        private void btnCalc_OnClick(object sender, RoutedEventArgs e)
        {
            var ucAddPrintedEvent = Helper.GetUserControl<UCAddPrintedEvent>();
            UCCalc ucCalc = Helper.GetUserControl<UCCalc>();
            ucCalc.Init();
            ucAddPrintedEvent.frameCalc.Navigate(ucCalc);
            // The frame belongs to the host page, so the calculator appears over the whole wizard
            // rather than inside this page.
            ucAddPrintedEvent.frameCalc.Visibility = Visibility.Visible;
        }
    }
}
