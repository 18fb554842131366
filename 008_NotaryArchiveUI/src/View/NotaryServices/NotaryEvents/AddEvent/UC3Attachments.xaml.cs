/*
 * Collects attachment PDFs for a new notary event, from a scanner or a PDF file picker, into the
 * AddEventVM view model bound to gridAttachments. It also lets the user remove an attachment or
 * open it for a digital signature. The list box index addresses two parallel collections,
 * AttachmentsFileNamesP and AttachmentsP, which have to stay the same length and order. Signing
 * reuses the UCAddEvent frame to show UCViewTemplate over this page. Scan and upload errors are
 * logged, not rethrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using Microsoft.Win32;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel;
using Common.Enums;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC3Attachments.xaml
    /// </summary>
    public partial class UC3Attachments : UserControl
    {
        private ILogs _log;
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();
        private IBL _bl;
        private readonly IScannerFactory _scannerFactory;

        public UC3Attachments(ILogs log, IBL bl, IScannerFactory scannerFactory)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _scannerFactory = scannerFactory;
                this.gridAttachments.DataContext = addEventVM;
            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong in add event - attachments page: {ex}");
            }
        }

        /// <summary>
        /// A null byte array from the scanner counts as a failed scan and shows an error box.
        /// Otherwise the bytes are added with the flag set to true, while the appendices page
        /// passes false to the same method.
        /// </summary>
        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                byte[] fileBytes = _scannerFactory.GetScanner().Scan();
                if (fileBytes != null)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(fileBytes, true);
                }
                else
                {
                    CustomMessageBox.Show("שגיאה", "סריקה נכשלה");
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in add event - attachments scanning: {exception}");
            }
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlgOpenFile = new OpenFileDialog();
                dlgOpenFile.Filter = "Pdf Files|*.pdf";
                // ShowDialog returns a nullable bool, so only an explicit true adds the chosen
                // file. A cancelled dialog does nothing.
                if (dlgOpenFile.ShowDialog() == true)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(Guid.Empty, dlgOpenFile.FileName, true);
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in add event - attachments uploading: {exception}");
                CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message);
            }
        }

        private void btnRemove_OnClick(object sender, RoutedEventArgs e)
        {
            if (lbAttachments.SelectedIndex < 0)
            {
                CustomMessageBox.Show("הודעה", "יש לבחור רשומה");
                return;
            }

            // The index is copied first, so both RemoveAt calls use the same position even if
            // removing from the first collection changes the list box selection. Removing from
            // only one collection would misalign names and files.
            var selectedIndex = lbAttachments.SelectedIndex;
            addEventVM.AttachmentsFileNamesP.RemoveAt(lbAttachments.SelectedIndex);
            addEventVM.AttachmentsP.RemoveAt(selectedIndex);
        }

        private void lbAttachments_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both buttons are shown for any selection and hidden again when the index is -1.
            // Hidden keeps their layout space.
            btnRemove.Visibility   = btnSignDigitally.Visibility = Visibility.Visible;

            if (lbAttachments.SelectedIndex == -1)
            {
                btnRemove.Visibility = btnSignDigitally.Visibility = Visibility.Hidden;
            }
        }

        private void btnSignDigitally_OnClick(object sender, RoutedEventArgs e)
        {
            if (lbAttachments.SelectedIndex < 0)
            {
                CustomMessageBox.Show("הודעה", "יש לבחור רשומה");
                return;
            }

            var ucAddEvent = Helper.GetUserControl<UCAddEvent>();
            // The host's OK and Return buttons are collapsed while the signature viewer is
            // showing.
            ucAddEvent.btnOk.Visibility = ucAddEvent.btnReturn.Visibility = Visibility.Collapsed;

            // A fresh FileData copies the selected attachment's path, bytes and extension, and is
            // wrapped below in a temporary Template named after the attachment's Title.
            var attachmentFileData = new FileData
                                     {
                                         Path      = addEventVM.AttachmentsP[lbAttachments.SelectedIndex].FileData.Path, 
                                         Bytes     = addEventVM.AttachmentsP[lbAttachments.SelectedIndex].FileData.Bytes,
                                         Extension = addEventVM.AttachmentsP[lbAttachments.SelectedIndex].FileData.Extension
                                     };

            string attachmentFileHash = Convert.ToBase64String(attachmentFileData.Bytes);

            // The index is stored on the view model before the viewer opens, recording which
            // attachment is being signed.
            addEventVM.SelectedCustomerAttachmentIndex = lbAttachments.SelectedIndex;
            var ucViemTemplate = Helper.GetUserControl<UCViewTemplate>();
            var tempTemplate = new Template
                               {
                                   Name   = addEventVM.AttachmentsP[lbAttachments.SelectedIndex].Title, 
                                   FileData = attachmentFileData
                               };
            ucViemTemplate.LoadPdf(tempTemplate, TemplateViewMode.CustomerDocumentSignature, false, SearchTemplateSource.Manually);
            ucAddEvent.frameCalc.Navigate(ucViemTemplate);
            ucAddEvent.frameCalc.Visibility = Visibility.Visible;
            ucViemTemplate.framePdfViewer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Scrolls by the raw wheel delta. At offset 300, a wheel-up delta of 120 gives 180, and a
        /// delta of -120 gives 420. Marking the event handled stops it from routing further.
        /// </summary>
        private void svAttachments_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
