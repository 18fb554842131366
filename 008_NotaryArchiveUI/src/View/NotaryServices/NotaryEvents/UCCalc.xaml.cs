/*
 * Fee calculator panel for a notary event. On load it fetches the price set for the view model's
 * event type, hands its fixed prices and rates to the calculator, and pre-fills the signer prices.
 * Apply reads the text boxes into CalcUserInputs and shows the price without VAT, the VAT amount
 * and the total. OK runs Apply, hides the calculator frame and copies the no-VAT total into the
 * view model's fee.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Interfaces;
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents
{
    /// <summary>
    /// Interaction logic for UCCalc.xaml
    /// </summary>
    public partial class UCCalc : UserControl
    {
        #region DI

        private ILogs _log;
        private IBL _bl;
        private ICalculator _calculator;

        #endregion

        private FixedPrices _fixedPrices;
        private CalcCommonFixedPrices _prices;
        /// <summary>
        /// Shared view model, resolved once when the control is built; its EventTypeP decides which
        /// prices Init loads, and its FeeP receives the result.
        /// </summary>
        private NotaryArchiveUI.ViewModel.AddEventVM addEventVM = Helper.GetUserControl<NotaryArchiveUI.ViewModel.AddEventVM>();

        public UCCalc(ILogs log, IBL bl, ICalculator calculator)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
            _calculator = calculator;
            // Init runs on every Loaded, so each time the control is shown again the totals are
            // cleared and the prices are reloaded for the current event type.
            Loaded += UCCalc_Loaded;
        }

        private void UCCalc_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        public void Init()
        {
            // clear UI
            tbTotalNoVAT.Text = "";
            tbTotalWithVAT.Text = "";
            tbVAT.Text = "";
            tbNumberOfWordsInTranslation.Text = "";
            tbOutsideServiceHours.Text = "";
            tbOutsideServiceMinutes.Text = "";
            tbNumberOfAdditionalConfirmations.Text = "";

            _prices = _calculator.GetPricesByEventType(addEventVM.EventTypeP);
            _fixedPrices = _prices.FixedPrices.FirstOrDefault();
            // The calculator keeps these rates as its own state, so CalculatePrice in Apply
            // depends on this call having been made first.
            _calculator.SetFixedPrices(_fixedPrices, _prices.VAT, _prices.OusideWorkFirstHour,
                _prices.OusideWorkEveryExtraHalfHour, _prices.RestHoursFactor);
            tbFirstSignerPrice.Text = _fixedPrices.FirstSignerPrice.ToString();
            tbEveryOtherSignerPrice.Text = _fixedPrices.EveryOtherSignerPrice.ToString();
            tbNumberOfSigners.Text = "1";
            tbNumberOfAdditionalConfirmations.Text = "";
            // VAT is held as a multiplier: 1.17 gives (1.17 - 1) * 100 = 17 in the label. This
            // label reads Cache.AllPrices rather than _prices.
            txtVAT.Text = $"מע''מ {(float)(((decimal)Cache.AllPrices.VAT - 1) * 100)}%";
        }

        #region UI events

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            UCAddEvent addEvent = Helper.GetUserControl<UCAddEvent>();
            addEvent.btnOk.Visibility = addEvent.btnReturn.Visibility = Visibility.Visible;
            addEvent.frameCalc.Visibility = Visibility.Collapsed;
            // The printed-event screen has its own calculator frame, which has to be hidden as
            // well.
            if (addEventVM.IsPrinted)
                Helper.GetUserControl<NotaryPrintedEvents.UCAddPrintedEvent>().frameCalc.Visibility = Visibility.Collapsed;
        }

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Recalculates first, so the fee copied below matches the current inputs even if Apply
            // was never pressed.
            btnApply_OnClick(this, null);
            UCAddEvent addEvent = Helper.GetUserControl<UCAddEvent>();
            addEvent.btnOk.Visibility = addEvent.btnReturn.Visibility = Visibility.Visible;
            addEvent.frameCalc.Visibility = Visibility.Collapsed;
            if (addEventVM.IsPrinted)
                Helper.GetUserControl<NotaryPrintedEvents.UCAddPrintedEvent>().frameCalc.Visibility = Visibility.Collapsed;
                                    // proposed fee
            addEventVM.FeeP = tbTotalNoVAT.Text;

        }

        private void svCalc_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer) sender;
            // Wheel up gives a positive Delta, so subtracting it scrolls up. Marking the event
            // handled keeps an enclosing scroller from scrolling too.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void btnApply_OnClick(object sender, RoutedEventArgs e)
        {
            CalcUserInputs calcUserInputs = new CalcUserInputs();
            // The values are passed as a plain list of strings, so only their position tells
            // FillInfo which field each one is.
            List<string> inputs = new List<string>()
            {
                tbFirstSignerPrice.Text, tbEveryOtherSignerPrice.Text, tbNumberOfSigners.Text,
                tbNumberOfAdditionalConfirmations.Text, tbNumberOfWordsInTranslation.Text, tbOutsideServiceHours.Text,
                tbOutsideServiceMinutes.Text
            };
            calcUserInputs.FillInfo(inputs, cbRestingHoursConf.IsChecked.GetValueOrDefault());
            var priceNoVAT = _calculator.CalculatePrice(calcUserInputs);
            tbTotalNoVAT.Text = priceNoVAT.ToString();
            // For example, with VAT 1.17 and a price of 100, the VAT box shows 17.00 and the total
            // with VAT is 117.
            tbVAT.Text = ((_prices.VAT - 1) * priceNoVAT).ToString("0.00");
            tbTotalWithVAT.Text = (priceNoVAT * _prices.VAT).ToString();
        }

        private void cbRestingHours_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {}

        #endregion
    }
}
