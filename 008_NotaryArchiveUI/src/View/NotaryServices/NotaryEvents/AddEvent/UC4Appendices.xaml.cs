/*
 * Manages the appendix PDFs of a new notary event the same way the attachments page manages
 * attachments. Files come from a PDF picker or the scanner and go to AddEventVM with the flag set
 * to false. Removal deletes the same index from AppendicesFileNamesP and AppendicesP so the two
 * collections stay aligned. The view model is the DataContext of gridAppendices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Interfaces;
using Microsoft.Win32;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC4Appendices.xaml
    /// </summary>
    public partial class UC4Appendices : UserControl
    {
        private ILogs _log;
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();
        private IBL _bl;
        private readonly IScannerFactory _scannerFactory;
        
        /// <summary>
        /// Holds the index captured by the last removal; it is only read inside btnRemove_OnClick.
        /// </summary>
        private int selectedIndex;
        
        public UC4Appendices(ILogs log, IBL bl, IScannerFactory scannerFactory)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _scannerFactory = scannerFactory;
                this.gridAppendices.DataContext = addEventVM;
            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong in add event - appendices page: {ex}");
            }
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlgOpenFile = new OpenFileDialog();
                dlgOpenFile.Filter = "Pdf Files|*.pdf";
                // Only an explicit true from ShowDialog adds the chosen file; failures are logged
                // and their message shown.
                if (dlgOpenFile.ShowDialog() == true)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(Guid.Empty, dlgOpenFile.FileName, false);
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in add event - appendices uploading: {exception}");
                CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message);
            }
        }

        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileBytes = _scannerFactory.GetScanner().Scan();
                // A null result from Scan is reported as a failed scan and nothing is added.
                if (fileBytes != null)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(fileBytes, false);
                }
                else
                {
                    CustomMessageBox.Show("שגיאה", "סריקה נכשלה");
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in add event - appendices scanning: {exception}");
            }
        }

        /// <summary>
        /// Moves the offset opposite to the wheel delta, so a delta of 120 at offset 200 gives 80.
        /// It marks the event handled so it stops routing.
        /// </summary>
        private void svAttachments_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void lbAppendices_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The remove button is shown for any selection and hidden, keeping its layout space,
            // when the index is -1.
            btnRemove.Visibility = Visibility.Visible;

            if (lbAppendices.SelectedIndex == -1)
            {
                btnRemove.Visibility      = Visibility.Hidden;
            }
        }

        private void btnRemove_OnClick(object sender, RoutedEventArgs e)
        {
            // The index is saved before the first RemoveAt so the second removal hits the same
            // position in AppendicesP.
            selectedIndex = lbAppendices.SelectedIndex;
            addEventVM.AppendicesFileNamesP.RemoveAt(lbAppendices.SelectedIndex);
            addEventVM.AppendicesP.RemoveAt(selectedIndex);
        }
    }
}
