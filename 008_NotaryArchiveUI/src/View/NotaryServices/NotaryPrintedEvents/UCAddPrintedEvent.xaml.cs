/*
 * Hosts a two-step wizard for adding a printed event: step 0 is UC1OpenPrintedEvent and step 1 is
 * UC4AppendicesPrinted, each paired with the title image at the same list index. InitAddEvent
 * resets the shared AddEventVM and shows step 0. OK validates through IsInfoValidPrinted, then
 * either advances or saves. Back returns to step 0, and Cancel hides the events frame. Progress is
 * kept in AddEventVM.PageNum, which this code sets only to 1 or 4, while the frame index it
 * navigates to is 0 or 1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Common.Interfaces;
using NotaryArchiveUI.View.NotaryServices.NotaryPrintedEvents.AddPrintedEvent;
using NotaryArchiveUI.View.NotaryServices.PDF;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryPrintedEvents
{
    /// <summary>
    /// Interaction logic for UCAddPrintedEvent.xaml
    /// </summary>
    public partial class UCAddPrintedEvent
    {
        private ILogs _log;
        private List<BitmapImage> titleImages;
        private List<UserControl> eventStagePages;

        private readonly IPdfViewerData _pdfViewerData;
        private readonly UCPdfViewer _uCPdfViewer;
        private readonly IPdf _pdfHandler;

        private AddEventVM _addEventVM = Helper.GetUserControl<AddEventVM>();

        public UCAddPrintedEvent(ILogs log, UCPdfViewer uCPdfViewer, IPdfViewerData pdfViewerData, IPdf pdfHandler)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _uCPdfViewer = uCPdfViewer;
                _pdfViewerData = pdfViewerData;
                // Hands this viewer instance to the viewer-data object, so the viewer reached
                // through IPdfViewerData is the one injected here.
                pdfViewerData.PdfViewer = _uCPdfViewer;
                _pdfHandler = pdfHandler;
                var addEventVM = Helper.GetUserControl<AddEventVM>();
                gridAddEvent.DataContext = addEventVM;
                frameAddEvent.Navigate(Helper.GetUserControl<UC1OpenPrintedEvent>());
                // The order must match eventStagePages, because navigateToPageNum uses one index
                // for both lists.
                titleImages = new List<BitmapImage>
                {
                    new BitmapImage(new Uri("/Images/img-event-printed-1.png", UriKind.Relative)), new BitmapImage(new Uri("/Images/img-event-printed-4.png", UriKind.Relative))
                };
                if (eventStagePages == null)
                {
                    eventStagePages = new List<UserControl> { Helper.GetUserControl<UC1OpenPrintedEvent>(), Helper.GetUserControl<UC4AppendicesPrinted>() };
                }
            }
            catch (Exception e)
            {
                _log.Error("Something went wrong in add event constructor: " + e);
            }
        }
        /// <summary>
        /// Order matters here: the view-model flags are set and Init(true) runs before the first
        /// page's Init reads IsWill to choose its field group.
        /// </summary>
        public void InitAddEvent(string eventName)
        {
            _addEventVM.IsDraftP = false;
            _addEventVM.EventNameP = eventName;
            _addEventVM.Init(true);
            txtTitle.Text = "הוספת אירוע חיצוני";
            btnReturn.HorizontalAlignment = HorizontalAlignment.Stretch;
            btnOk.Content = "הבא";
            btnReturn.Visibility = Visibility.Collapsed;
            ((UC1OpenPrintedEvent)eventStagePages[0]).Init();
            frameDraftPopup.Visibility = Visibility.Collapsed;
            framePdf.Visibility = Visibility.Hidden;
            gridSigLocation.Visibility = Visibility.Hidden;
            spSumIncludesVAT.Visibility = Visibility.Hidden;
            navigateToPageNum(0);
        }

        public void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Leaving the first page makes Back available; InitAddEvent keeps it collapsed on
            // entry.
            if (_addEventVM.PageNum == 1)
            {
                btnReturn.Visibility = Visibility.Visible;
            }

            // The label is reset before validation, so if IsInfoValidPrinted throws, the button
            // still reads as "next".
            if (_addEventVM.PageNum < 4)
            {
                btnOk.Content = "הבא";
            }

            try
            {
                // Invalid input is reported by throwing, not by a return value; the exception
                // message reaches the user through ErrorTextP in the catch blocks below.
                _addEventVM.IsInfoValidPrinted();
                _addEventVM.ErrorTextP = "";
                // From the first page, PageNum jumps straight from 1 to 4 and the frame shows
                // index 1, the appendices page. The button then becomes the confirm label, so the
                // next press takes the save branch.
                if (_addEventVM.PageNum < 4)
                {
                    _addEventVM.PageNum = 4;
                    navigateToPageNum(1);
                    btnOk.Content = "אישור";
                }
                else
                {
                    // On the last page, saving is left to the appendices page itself.
                    var appendices = Helper.GetUserControl<UC4AppendicesPrinted>();
                    appendices!.SavePrintedEvent();
                }
            }
            catch (InvalidOperationException invalidEx)
            {
                _log.Error("Invalid input while pressing the next button in add printed event process: " + invalidEx);
                _addEventVM.ErrorTextP = invalidEx.Message;
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while pressing the next button in add printed event process: " + ex);
                _addEventVM.ErrorTextP = ex.Message;
            }
        }

        /// <summary>
        /// Always lands on the first page with PageNum 1, whatever page was showing.
        /// </summary>
        public void btnReturn_OnClick(object sender, RoutedEventArgs e)
        {
            var vm = _addEventVM;
            vm.ErrorTextP = "";
            btnOk.Content = "הבא";
            try
            {
                // Leaving the appendices page clears the confirmation file name and hides the PDF
                // frame, the signature-location grid and the VAT panel.
                if (vm.PageNum == 4)
                {
                    vm.NotaryConfirmationFileNameP = "";
                    framePdf.Visibility = Visibility.Hidden;
                    gridSigLocation.Visibility = Visibility.Hidden;
                    spSumIncludesVAT.Visibility = Visibility.Hidden;
                }

                vm.PageNum = 1;
                navigateToPageNum(0);
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while pressing the back button in add printed event process: " + ex);
            }
        }

        /// <summary>
        /// Applies the same page-4 cleanup as Back, then closes the wizard by clearing InProcess
        /// and collapsing the events frame.
        /// </summary>
        public void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            var vm = _addEventVM;
            vm.ErrorTextP = "";
            btnOk.Content = "הבא";
            try
            {
                if (vm.PageNum == 4)
                {
                    vm.NotaryConfirmationFileNameP = "";
                    framePdf.Visibility = Visibility.Hidden;
                    gridSigLocation.Visibility = Visibility.Hidden;
                    spSumIncludesVAT.Visibility = Visibility.Hidden;
                }

                _addEventVM.InProcess = false;
                var ucEvents = Helper.GetUserControl<UCEvents>();
                ucEvents.frameEvents.Visibility = Visibility.Collapsed;
                // Resetting to 1 without navigating leaves the frame as it is; InitAddEvent
                // navigates back to step 0 on the next start.
                vm.PageNum = 1;
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while pressing the cancel button in add printed event process: " + ex);
            }
        }

        /// <summary>
        /// An index outside 0–1 throws inside the try block; the error is logged and the current
        /// page stays shown.
        /// </summary>
        private void navigateToPageNum(int imageIndex)
        {
            try
            {
                imgTitleToggler.Source = titleImages[imageIndex];
                frameAddEvent.Navigate(eventStagePages[imageIndex]);
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while navigating in add printed event process: " + ex);
            }
        }
    }
}
