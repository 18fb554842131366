/*
 * Lets the user pick a PDF, validate its signatures on a background task and see the result in an
 * embedded summary page. Uploading reads the whole file into _fileData and also puts its bytes in
 * Cache.PdfDocument. The Next handler requires a chosen file, calls IValidationPDF.ValidatePDF off
 * the UI thread and then loads result.Signatures into a UCVerifyPDFSummary shown in
 * frameValidationSummary. Init resets the selection, the OK button and the progress bar, and
 * removing the file just calls Init.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Microsoft.Win32;

namespace NotaryArchiveUI.View.NotaryServices.VerifyPDF
{
    /// <summary>
    /// Interaction logic for UCVerifyPDF.xaml
    /// </summary>
    public partial class UCVerifyPDF : UserControl
    {
        /// <summary>
        /// Stays null until a file is chosen, and btnNext_Click refuses to continue while it is
        /// null.
        /// </summary>
        private FileData _fileData;
        private readonly ILogs _log;
        private readonly IFileSystem _fileSystem;
        private readonly IValidationPDF _validationPDF;

        public UCVerifyPDF(IFileSystem fileSystem, ILogs logs, IValidationPDF validationPDF)
        {
            InitializeComponent();
            _log = logs;
            _fileSystem = fileSystem;
            _validationPDF = validationPDF;
        }

        /// <summary>
        /// Clears the local selection only. Cache.PdfDocument and frameValidationSummary keep their
        /// earlier content.
        /// </summary>
        public void Init()
        {
            _fileData = null;
            svFile.Visibility = Visibility.Collapsed;
            txtFileName.Text = "";
            btnOk.IsEnabled = true;
            pbStatus.Visibility = Visibility.Collapsed;
        }

        private void btnUploadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ofd = new OpenFileDialog { Filter = "Pdf Files|*.pdf" };
                // ShowDialog returns a nullable bool. Cancelling gives false, so nothing changes.
                if (ofd.ShowDialog() == true)
                {
                    _fileData = new FileData
                    {
                        Bytes = _fileSystem.File.ReadAllBytes(ofd.FileName),
                        Extension = _fileSystem.Path.GetExtension(ofd.FileName),
                        Path = ofd.FileName
                    };
                    // Puts the document bytes in the shared cache as well, so that the bytes can
                    // be read outside this control.
                    Common.Models.Cache.PdfDocument = _fileData.Bytes;
                    txtFileName.Text = _fileSystem.Path.GetFileName(ofd.FileName);
                    svFile.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                _log.Error("Error in btnUploadFile_Click", exception);
                // Read errors are logged and also shown to the user with the exception's message.
                CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message, isError: true);
            }
        }

        /// <summary>
        /// An async void handler, so exceptions cannot reach the caller. The outer try catches
        /// anything thrown after the await.
        /// </summary>
        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_fileData == null)
            {
                CustomMessageBox.Show("בדיקת מסמך", "צריך לבחור מסמך כדי להמשיך", isError: true);
                return;
            }
            try
            {
                // OK is disabled and the progress bar is shown during validation. The finally
                // block restores both on every path, including the early return on error.
                btnOk.IsEnabled = false;
                pbStatus.Visibility = Visibility.Visible;
                PDFValidationResult result = null;
                bool isError = false;
                // Runs the validation on the thread pool. The inner catch turns any exception into
                // isError, and the captured result and isError are read back after the await
                // resumes.
                await Task.Run(() =>
                {
                    try
                    {
                        result = _validationPDF.ValidatePDF(_fileData.Bytes, _fileSystem.Path.GetFileName(_fileData.Path));
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error in ValidatePDF api call", ex);
                        isError = true;
                    }
                });
                pbStatus.Visibility = Visibility.Collapsed;
                if (isError)
                {
                    CustomMessageBox.Show("בדיקת מסמך", "תקלה בעת בדיקת המסמך", isError: true);
                    return;
                }
                UCVerifyPDFSummary ucVerifyPdfSummary = Helper.GetUserControl<UCVerifyPDFSummary>();
                // Reached only when ValidatePDF returned without throwing. The signatures and the
                // file name, without its path, go to the summary page.
                ucVerifyPdfSummary.LoadSignaturesDetails(result.Signatures, _fileSystem.Path.GetFileName(_fileData.Path));
                frameValidationSummary.Visibility = Visibility.Visible;
                frameValidationSummary.Navigate(ucVerifyPdfSummary);
            }
            catch (Exception exception)
            {
                // Errors at this stage are logged only, and no message is shown.
                _log.Error("Failed to validate PDF", exception);
            }
            finally
            {
                btnOk.IsEnabled = true;
                pbStatus.Visibility = Visibility.Collapsed;
            }
        }

        private void btnRemoveFile_Click(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}
