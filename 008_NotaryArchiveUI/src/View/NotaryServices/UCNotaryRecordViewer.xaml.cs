/*
 * Shows one notary record read-only, lets the user open its files in an embedded PDF viewer, and
 * handles cancelling a signed record. Init stores the record and calls AdjustUI, which fills the
 * header text and builds row lists for three grids: customer approvals, attachments and other
 * additional documents. Every file opener goes through showPDF, which swaps the main panel for a
 * frame hosting the shared PDF viewer and passes a close callback that decides which panel comes
 * back. Cancelling runs confirm dialog, cancellation panel, upload or scan into
 * _cancelNotaryDocument, and then the BL call. Closing hands control back to the notary book
 * control.
 */
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// Interaction logic for UCNotaryRecordViewer.xaml
    /// </summary>
    public partial class UCNotaryRecordViewer : UserControl
    {
        /// <summary>
        /// The record on display, set by Init; AdjustUI may fill in its FileData from disk.
        /// </summary>
        private NotaryRecord _notaryRecord { get; set; }
        private List<CustomerItemsViewModel> _customerItemsView;
        private List<AttachmentItemsViewModel> _attachmentItemsView;
        private List<AttachmentItemsViewModel> _additionalAttachmentItemsView;
        /// <summary>
        /// Passed back to the notary book control when the viewer closes.
        /// </summary>
        private bool _isFromAddEvent { get; set; }
        /// <summary>
        /// Default cancellation date, reset to now each time the cancellation panel opens.
        /// </summary>
        private DateTime CancelDate { get; set; } = DateTime.Now;
        private readonly IFileSystem _fileSystem;
        private readonly IBL _bl;
        private readonly IFilesPathMapper _filesPathMapper;
        private readonly ILogs _log;
        private readonly IScannerFactory _scannerFactory;
        /// <summary>
        /// PDF bytes of the pending cancellation proof, set by upload or scan, cleared by
        /// openCancelRecordView and required before the BL cancel call.
        /// </summary>
        private byte[] _cancelNotaryDocument = null;

        public UCNotaryRecordViewer(IFileSystem fileSystem, IBL bl, IFilesPathMapper filesPathMapper, ILogs log, IScannerFactory scannerFactory)
        {
            _fileSystem = fileSystem;
            _bl = bl;
            _filesPathMapper = filesPathMapper;
            _log = log;
            _scannerFactory = scannerFactory;
            InitializeComponent();
        }

        /// <summary>
        /// Must be called after construction and before the user interacts, since every handler
        /// reads _notaryRecord.
        /// </summary>
        public void Init(NotaryRecord notaryRecord, bool isFromAddEvent = false)
        {
            _notaryRecord = notaryRecord;

            // Decided from FileData as passed in; AdjustUI shows the link when it fills FileData
            // from the issued directory.
            hlinkNotaryRecord.Visibility = _notaryRecord.FileData == null ? Visibility.Collapsed : Visibility.Visible;

            _isFromAddEvent = isFromAddEvent;
            AdjustUI();
        }

        /// <summary>
        /// Rebuilds all displayed text and grid sources from _notaryRecord, so calling it again
        /// replaces the previous lists.
        /// </summary>
        void AdjustUI()
        {
            tbEventTitle.Text = _notaryRecord.EventType.GetDescription() ?? "";
            // The cancel button is offered only for a signed record, the one status the BL cancels;
            // Hidden keeps its layout space.
            btnCancelRecord.Visibility = _notaryRecord.Status == NotaryRecordStatus.Signed ? Visibility.Visible : Visibility.Hidden;

            if (_notaryRecord.RecordType == NotaryDataType.NotaryBook)
            {
                tbInfo.Text = $"מספר סידורי נוטריוני: {_notaryRecord.InternalNotoryNumber} \t\t שם מבקש שרות: {_notaryRecord.ClientName} \t\t שכר: {_notaryRecord.Fee} ש\"ח ";
            }
            else
            {
                tbInfo.Text = $"מספר סידורי נוטריוני: {_notaryRecord.InternalNotoryNumber} \t המספר הסידורי של הצוואה: {_notaryRecord.WillNumber} \t\t שם המצווה: {_notaryRecord.ClientName}";
            }

            // Blank or whitespace remarks are turned into an empty string and the notes block is
            // collapsed.
            string notes = string.IsNullOrWhiteSpace(_notaryRecord.Remark) ? "" : _notaryRecord.Remark;
            if (string.IsNullOrWhiteSpace(notes))
            {
                tbNotes.Visibility = Visibility.Collapsed;
            }
            tbNotes.Text = notes ?? "";

            // When the record came without a file, the first path returned for the record's base
            // directory is loaded into memory and attached to the record, so later opens reuse
            // those bytes.
            if (_notaryRecord.FileData == null)
            {
                var path = _filesPathMapper.GetNotaryDirecrotyPath(_notaryRecord.Id, FileMapperType.Base);
                var filesInDirectory = _fileSystem.Directory.GetFiles(path);
                if (filesInDirectory.Any())
                {
                    string filePath = filesInDirectory.First();
                    _notaryRecord.FileData = new FileData()
                    {
                        Path = filesInDirectory.First(),
                        Bytes = _fileSystem.File.ReadAllBytes(filePath),
                        Extension = _fileSystem.Path.GetExtension(filePath)
                    };
                    hlinkNotaryRecord.Visibility = Visibility.Visible;
                }
            }

            _customerItemsView = new List<CustomerItemsViewModel>();
            // Each customer gives at least one row: a customer with no approval files gets a
            // single name-only row, and one with files gets one row per file. Only the first of
            // these rows carries the name. For example, three files give three rows, and rows two
            // and three show just their titles.
            bool isFirst = true;
            foreach (var customerApproval in _notaryRecord.CustomerApproval)
            {
                var item = new CustomerItemsViewModel { CustomerName = customerApproval.PersonalId + " " + customerApproval.FirstName + " " + customerApproval.LastName };
                if (customerApproval.CustomerApprovalFiles == null || customerApproval.CustomerApprovalFiles.Count == 0)
                {
                    _customerItemsView.Add(item);
                }
                else
                {
                    // Reset per customer so the first file of every customer lands on that
                    // customer's name row.
                    isFirst = true;
                    foreach (var approve in customerApproval.CustomerApprovalFiles)
                    {
                        if (isFirst)
                        {
                            item.ApprovalTitle = approve.Title;
                            item.FileData = approve.FileData;
                            isFirst = false;
                            _customerItemsView.Add(item);
                        }
                        else
                        {
                            _customerItemsView.Add(new CustomerItemsViewModel { ApprovalTitle = approve.Title ?? "", FileData = approve.FileData });
                        }
                    }
                }
            }

            // Assigning ItemsSource and then calling the toggle clears it again and shrinks the
            // grid to its header, so every grid starts collapsed until its arrow is clicked.
            dgCustomers.ItemsSource = _customerItemsView;
            collapseExpendDataGridItems(dgCustomers, _customerItemsView);

            _attachmentItemsView = new List<AttachmentItemsViewModel>();
            _additionalAttachmentItemsView = new List<AttachmentItemsViewModel>();
            // Documents of type Attachments go to dgAdditionalDocs, and every other type goes to
            // dgAppendicesDocs.
            foreach (var doc in _notaryRecord.AdditinalNotoryDocuments)
            {
                if (doc.Type == AdditionalDocumentType.Attachments)
                {
                    _attachmentItemsView.Add(new AttachmentItemsViewModel { Title = doc.Title, FileData = doc.FileData });
                }
                else
                {
                    _additionalAttachmentItemsView.Add(new AttachmentItemsViewModel { Title = doc.Title, FileData = doc.FileData });
                }
            }

            dgAdditionalDocs.ItemsSource = _attachmentItemsView;
            collapseExpendDataGridItems(dgAdditionalDocs, _attachmentItemsView);
            dgAppendicesDocs.ItemsSource = _additionalAttachmentItemsView;
            collapseExpendDataGridItems(dgAppendicesDocs, _additionalAttachmentItemsView);
        }

        /// <summary>
        /// Also called directly with null arguments after a successful cancellation. It resets the
        /// cancellation panels before handing back.
        /// </summary>
        public void btnCloseEventShow(object sender, System.Windows.RoutedEventArgs e)
        {
            cancelNotaryRecord.Visibility = btnShowCancellationRecord.Visibility = Visibility.Hidden;
            mainData.Visibility = Visibility.Visible;
            closeNotaryViewer();
        }

        private void closeNotaryViewer()
        {
            // Closing is delegated to the notary book control, which receives whether this viewer
            // was opened from the add-event flow.
            var mainUC = Helper.GetUserControl<UCNotaryBook>();
            mainUC.CloseNotaryViewer(_isFromAddEvent);
        }

        /// <summary>
        /// פותח את הקובץ של האישור הנוטריוני
        /// </summary>
        private void showNotaryRecord(object sender, System.Windows.RoutedEventArgs e)
        {
            showPDF(_notaryRecord.FileData, closePDFView, _notaryRecord.Id.ToString());
        }

        /// <summary>
        /// The pending bytes are wrapped as an in-memory PDF with no path, and closing returns to
        /// the cancellation panel rather than the main data.
        /// </summary>
        private void showCancelRecord(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_cancelNotaryDocument != null)
                showPDF(new FileData { Bytes = _cancelNotaryDocument, Extension = ".pdf" }, closePDFViewForCancellation);
            else
            {
                CustomMessageBox.Show("מסמך לא נבחר", "אנא העלה\\סרוק מסך כדי לראות אותו", true);
            }
        }

        /// <summary>
        /// Reads from disk only when bytes are missing and the path exists. The bytes are stored on
        /// the same FileData object, so the file is read once per object.
        /// </summary>
        private void loadBytes(FileData fileData)
        {
            if (fileData.Bytes == null && !string.IsNullOrWhiteSpace(fileData.Path) && _fileSystem.File.Exists(fileData.Path))
            {
                fileData.Bytes = _fileSystem.File.ReadAllBytes(fileData.Path);
            }
        }

        /// <summary>
        /// Returns to the cancellation panel with the main data still hidden, matching the state
        /// the user came from.
        /// </summary>
        private void closePDFViewForCancellation()
        {
            mainData.Visibility = Visibility.Hidden;
            pdfFrame.Visibility = Visibility.Collapsed;
            btnClose.Visibility = Visibility.Visible;
            cancelNotaryRecord.Visibility = Visibility.Visible;
        }
        private void closePDFView()
        {
            mainData.Visibility = btnClose.Visibility = Visibility.Visible;
            pdfFrame.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The clicked element's DataContext is the grid row, so the row's own file and title are
        /// opened.
        /// </summary>
        private void cell_MouseLeftButtonDownLast(object sender, MouseButtonEventArgs e)
        {
            var customerItemdsViewModel = ((FrameworkElement)sender).DataContext as CustomerItemsViewModel;
            showPDF(customerItemdsViewModel.FileData, closePDFView, customerItemdsViewModel.ApprovalTitle);
        }

        private void cell_MouseLeftButtonDownLastAttchment(object sender, MouseButtonEventArgs e)
        {
            var attchmentItemsViewModel = ((FrameworkElement)sender).DataContext as AttachmentItemsViewModel;
            showPDF(attchmentItemsViewModel.FileData, closePDFView, attchmentItemsViewModel.Title);
        }

        /// <summary>
        /// Does nothing when fileData is null or still has no bytes after loadBytes, so rows
        /// without files ignore clicks. Otherwise it hides the main panel, the close button and the
        /// cancellation panel, and shows the frame. The given CloseAction is what restores them.
        /// </summary>
        private void showPDF(FileData fileData, Action CloseAction, string fileName = "")
        {
            if (fileData != null)
            {
                loadBytes(fileData);

                if (fileData.Bytes != null && fileData.Bytes.Length > 0)
                {
                    var pdfViwer = Helper.GetUserControl<PDFViewr.UCPDFDocumentViewer>();
                    pdfViwer.Init(CloseAction, fileData, fileName);
                    mainData.Visibility = btnClose.Visibility = cancelNotaryRecord.Visibility = Visibility.Collapsed;
                    pdfFrame.Visibility = Visibility.Visible;
                    pdfFrame.Navigate(pdfViwer);
                }
            }
        }

        /// <summary>
        /// Works as a toggle keyed on ItemsSource: a bound grid is unbound and shrunk to its column
        /// header height, and an unbound grid is rebound to items at 150 high.
        /// </summary>
        private void collapseExpendDataGridItems<T>(DataGrid dataGrid, List<T> items)
        {
            if (dataGrid.ItemsSource != null)
            {
                dataGrid.ItemsSource = null;
                dataGrid.Height = dataGrid.ColumnHeaderHeight;
            }
            else
            {
                dataGrid.ItemsSource = items;
                dataGrid.Height = 150;
            }
        }

        private void btnArrow_OnClick(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            var down = @"pack://application:,,,/Images/icon-toggle-down.png";
            var up = @"pack://application:,,,/Images/icon-toggle-up.png";
            // Flips the arrow image path kept in Tag. Any value other than the down icon becomes
            // the down icon.
            item.Tag = item.Tag.ToString() == down ? up : down;

            // The button name picks the grid: btnArrowCustomers toggles customers,
            // btnArrowAppendices toggles dgAdditionalDocs, and any other name toggles
            // dgAppendicesDocs.
            if (item.Name == "btnArrowCustomers")
            {
                 collapseExpendDataGridItems(dgCustomers, _customerItemsView);
            }
            else if (item.Name == "btnArrowAppendices")
            {
                 collapseExpendDataGridItems(dgAdditionalDocs, _attachmentItemsView);
            }
            else
            {
                 collapseExpendDataGridItems(dgAppendicesDocs, _additionalAttachmentItemsView);
            }
        }

        private void cell_MouseLeftButtonDownLastAdditionalAttachment(object sender, MouseButtonEventArgs e)
        {
            var attchmentItemsViewModel = ((FrameworkElement)sender).DataContext as AttachmentItemsViewModel;
            showPDF(attchmentItemsViewModel.FileData, closePDFView, attchmentItemsViewModel.Title);
        }
        
        private void btnCancelRecord_Click(object sender, RoutedEventArgs e)
        {
            var start = "\"";
            var end = "\"";
            var line1 = "האם לבטל את האישור הנוטריוני המשויך לאירוע זה?";
            var line2 = "ניתן לצפות בתוכן האישור לפני ביטולו על ידי              ";
            var line3 = $"לחיצה על הלינק {start}האישור הנוטריוני{end}                          ";

            // openCancelRecordView runs only if the user confirms in the dialog.
            CustomMessageBoxOKCancel.Show("ביטול אישור", $"{line1}\n{line2}\n{line3}", false, openCancelRecordView, null, "מעוניין לבטל","לא מעוניין");
        }

        private void openCancelRecordView()
        {
            CancelDate = DateTime.Now;
            // Clearing the document stops a proof chosen in an earlier cancellation attempt from
            // being submitted again.
            _cancelNotaryDocument = null;
            cancelNotaryRecord.Visibility = Visibility.Visible;
            mainData.Visibility = Visibility.Hidden;
            dpCanelletionDate.SelectedDate = CancelDate;
        }

        private void btnCancelRecordFinal_Click(object sender, RoutedEventArgs e)
        {
            // Both a date and a proof document must be present before the BL is called, and each
            // missing one stops the method with its own message.
            if (!dpCanelletionDate.SelectedDate.HasValue)
            {
                CustomMessageBox.Show("לא נבחר תאריך", "אנא בחר/י תאריך ביטול אישור נוטריוני", true);
                return;
            }

            if (_cancelNotaryDocument == null)
            {
                CustomMessageBox.Show("לא נבחר אישור", "יש להעלות או לסרוק אישור על ביטול מסמך נוטריוני", true);
                return;
            }

            // The invariant culture and literal slashes give a two-digit day and month and a
            // four-digit year whatever the machine culture, and this string is appended to the
            // attached document's title.
            var cancelDate = dpCanelletionDate.SelectedDate.Value.ToString("dd'/'MM'/'yyyy", CultureInfo.InvariantCulture);
            // The proof is sent as a single additional document with a .pdf extension alongside
            // the chosen date.
            _bl.NotaryBooks.CancelNotaryRecord(_notaryRecord, dpCanelletionDate.SelectedDate.Value,
                new List<AdditionalNotaryDocument>() { new AdditionalNotaryDocument() { FileData = new FileData() { Bytes = _cancelNotaryDocument, Extension = ".pdf" }, Title = "מסמך על ביטול אישור נוטריוני " + cancelDate } });

            CustomMessageBox.Show("האישור בוטל", "האישור הנוטריוני בוטל בהצלחה");

            btnShowCancellationRecord.Visibility = Visibility.Hidden;
            // Reuses the close handler so the panels reset and the notary book control closes the
            // viewer.
            btnCloseEventShow(null, null);
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                // Only .pdf files are offered. The whole file is read into memory as the pending
                // cancellation proof.
                dialog.Filter = "Files|*.pdf";
                if (dialog.ShowDialog() == true)
                {
                    _cancelNotaryDocument = _fileSystem.File.ReadAllBytes(dialog.FileName);
                    CustomMessageBox.Show("ביטול אירוע", "מסמך הביטול הועלה בהצלחה");
                    btnShowCancellationRecord.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Read failures are logged and their message is shown, and any earlier pending
                // document stays as it was.
                _log.Error("Something went wrong in add event when uploading a file: " + ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }

        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // ScanAction runs only after the user confirms the page is in the scanner.
                CustomMessageBoxOKCancel.Show("סריקה", "אנא הכנס דף לסורק", false, ScanAction, null, "אישור", "ביטול");
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong in add event identification - scanning a document", ex);
            }
        }

        /// <summary>
        /// Takes a scanner from the factory on every call. A null result shows an error, while an
        /// exception is only logged and shows nothing to the user.
        /// </summary>
        public void ScanAction()
        {
            try
            {
                var scanner = _scannerFactory.GetScanner();
                var scannedItem = scanner.Scan();

                if (scannedItem != null)
                {
                    _cancelNotaryDocument = scannedItem;
                    btnShowCancellationRecord.Visibility = Visibility.Visible;
                }
                else
                {
                    CustomMessageBox.Show("שגיאה", "סריקה נכשלה", true);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong in add event - identification scanning: {ex}");
            }
        }
    }

    /// <summary>
    /// One customer grid row; CustomerName is empty on rows for a customer's second and later
    /// approval files.
    /// </summary>
    public class CustomerItemsViewModel
    {
        public string CustomerName { get; set; }
        public string ApprovalTitle { get; set; }
        public FileData FileData { get; set; }

    }
    /// <summary>
    /// One row in either attachment grid, holding the document title and its file.
    /// </summary>
    public class AttachmentItemsViewModel
    {
        public string Title { get; set; }
        public FileData FileData { get; set; }
    }
}
