/*
 * Appendices step of adding a printed notary event. The user attaches PDFs by file dialog or
 * scanner, each added to the shared view model's additional documents, and removes them by list
 * box selection. SavePrintedEvent is the finishing call: it records the event in the printed book,
 * closes the frame and reports success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Interfaces;
using Microsoft.Win32;

namespace NotaryArchiveUI.View.NotaryServices.NotaryPrintedEvents.AddPrintedEvent
{
    public partial class UC4AppendicesPrinted : UserControl
    {
        #region DI

        private ILogs _log;
        private IBL _bl;
        private readonly IScannerFactory _scannerFactory;

        #endregion
        private NotaryArchiveUI.ViewModel.AddEventVM addEventVM = Helper.GetUserControl<NotaryArchiveUI.ViewModel.AddEventVM>();
        private int selectedIndex;

        public UC4AppendicesPrinted(ILogs log, IBL bl, IScannerFactory scannerFactory)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _scannerFactory = scannerFactory;
                // Bindings inside the grid resolve against the shared view model, the same object
                // the handlers below add to and remove from.
                gridAppendices.DataContext = addEventVM;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the control is still returned, possibly
                // without its dependencies assigned.
                _log.Error("Something went wrong in add event - appendices page: " + ex);
            }
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                // Only PDF files are offered in the dialog.
                fileDialog.Filter = "Pdf Files|*.pdf";
                if (fileDialog.ShowDialog() == true)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(Guid.Empty, fileDialog.FileName, false);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong in add event - appendices uploading: " + ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }

        private void printedDocWasSavedSuccessfully()
        {
            // Clears any override cursor first, then records the event and closes the frame. It
            // shows the success message and only then releases the InProcess flag.
            Mouse.OverrideCursor = null;
            addEventVM.AddToPrintedNotaryBook();
            addEventVM.CloseFrame();
            CustomMessageBox.Show("נשמר בהצלחה", "תעודה מודפסת נשמרה בהצלחה", false);
            addEventVM.InProcess = false;
        }

        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileBytes = _scannerFactory.GetScanner().Scan();
                // A null result from the scanner is treated as a failed scan and reported to the
                // user. Exceptions thrown while scanning are only logged, with no message shown.
                if (fileBytes != null)
                {
                    addEventVM.AddFileToAdditionalNotaryDocuments(fileBytes, false);
                }
                else
                {
                    CustomMessageBox.Show("שגיאה", "סריקה נכשלה", true);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong in add event - appendices scanning: " + ex);
            }
        }

        private void svAttachments_OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void lbAppendices_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnRemove.Visibility = System.Windows.Visibility.Visible;
            // Hidden rather than Collapsed keeps the button's layout space when nothing is
            // selected.
            if (lbAppendices.SelectedIndex == -1)
            {
                btnRemove.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void btnRemove_OnClick(object sender, RoutedEventArgs e)
        {
            // The file-name list and the appendix list are kept parallel by index. The index is
            // stored first so the second removal uses the same position even if the first removal
            // changes the list box selection.
            selectedIndex = lbAppendices.SelectedIndex;
            addEventVM.AppendicesFileNamesP.RemoveAt(lbAppendices.SelectedIndex);
            addEventVM.AppendicesP.RemoveAt(selectedIndex);
        }

        internal void SavePrintedEvent()
        {
            // Entry point for the save flow from outside the control; all of the completion work
            // is in printedDocWasSavedSuccessfully.
            printedDocWasSavedSuccessfully();
        }
    }
}
