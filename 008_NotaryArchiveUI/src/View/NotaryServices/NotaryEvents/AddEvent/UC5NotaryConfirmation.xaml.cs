/*
 * Supplies the notary confirmation document of a new event in one of three ways: a PDF picked from
 * disk, a scanned page, or a template chosen in UCTemplates. Picked and scanned files both go to
 * AddEventVM.UpdateTemplate, the first as a file path and the second as bytes. Choosing a template
 * opens UCTemplates in the UCAddEvent frame, in a mode that is given the current event name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;
using Microsoft.Win32;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC5NotaryConfirmation.xaml
    /// </summary>
    public partial class UC5NotaryConfirmation : UserControl
    {
        private ILogs                _log;
        private AddEventVM           addEventVM = Helper.GetUserControl<AddEventVM>();
        private IScannerFactory      _scannerFactory;
        private IBL                  _bl;

        public UC5NotaryConfirmation(ILogs log, IBL bl, IScannerFactory scannerFactory)
        {
            InitializeComponent();
            _bl             = bl;
            _log            = log;
            _scannerFactory = scannerFactory;
            this.gridNotaryConfirmation.DataContext = addEventVM;
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlgOpenFile    = new OpenFileDialog();
                dlgOpenFile.Filter = "Pdf Files|*.pdf";
                // The path is handed over only when the dialog returns true. Failures are logged
                // and their message shown.
                if (dlgOpenFile.ShowDialog() == true)
                {
                    addEventVM.UpdateTemplate(dlgOpenFile.FileName);
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while uploading a notary confirmation file: {exception}");
                CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message);
            }
        }

        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Scanning waits until the user confirms in an OK/Cancel box, with ScanAction
                // passed as the OK callback.
                CustomMessageBoxOKCancel.Show("סריקה", "אנא הכנס דף לסורק", false, okAction: ScanAction);
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while scanning a notary confirmation document: {exception}");
            }
        }

        /// <summary>
        /// Runs as the OK callback of the scan prompt. A null result from the scanner is shown as a
        /// failed scan, and any bytes go to the byte overload of UpdateTemplate.
        /// </summary>
        public void ScanAction()
        {
            var res = _scannerFactory.GetScanner().Scan();
            if (res != null)
            {
                addEventVM.UpdateTemplate(res);
            }
            else
            {
                CustomMessageBox.Show("שגיאה", "סריקה נכשלה");
            }
        }

        private void btnFromTemplate_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var ucTemplates = Helper.GetUserControl<UCTemplates>();
                // The templates list is put into SelectionFromAddEvent mode with EventNameP before
                // it is shown in frameCalc.
                ucTemplates.InitViewByMode(TemplateViewMode.SelectionFromAddEvent, addEventVM.EventNameP);

                var ucAddEvent = Helper.GetUserControl<UCAddEvent>();
                ucAddEvent.frameCalc.Visibility = Visibility.Visible;
                ucAddEvent.frameCalc.Navigate(ucTemplates);
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in Notary confirmation: {exception}");
            }
        }
    }
}
