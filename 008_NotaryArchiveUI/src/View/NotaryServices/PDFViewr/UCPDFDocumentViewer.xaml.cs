/*
 * Shows a stored file either in the PDF viewer frame or as an image, chosen by whether its
 * extension contains "pdf", and offers back, download and save-and-print actions. Init must run
 * first, since all three buttons use the back action, file data and file name it stores. Download
 * writes the raw bytes under the file's own extension. Save-and-print writes the original plus a
 * flattened copy beside it, then prints the flattened copy through the shared UCPdfViewer.
 */
using System;
using System.IO.Abstractions;
using System.Windows;
using System.Windows.Controls;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Microsoft.Win32;
using NotaryArchiveUI.UIExtensions;
using NotaryArchiveUI.View.NotaryServices.PDF;
using NotaryArchiveUI.ViewModel;
using Path = System.IO.Path;

namespace NotaryArchiveUI.View.NotaryServices.PDFViewr
{
    /// <summary>
    /// Interaction logic for UCPDFDocumentViewer.xaml
    /// </summary>
    public partial class UCPDFDocumentViewer
    {
        private Action _backAction; //Action from which control called - need for back button
        private string _fileName;
        private FileData _fileData;
        private readonly IFileSystem _fileSystem;
        private readonly ILogs _log;
        private readonly IPdf _pdfHandler;

        public UCPDFDocumentViewer(IFileSystem fileSystem, ILogs log, IPdf pdfHandler)
        {
            InitializeComponent();
            _fileSystem = fileSystem;
            _log = log;
            _pdfHandler = pdfHandler;
        }
        public void Init(Action returnAction, FileData fileData, string fileName)
        {
            _backAction = returnAction;
            _fileName = fileName;
            _fileData = fileData;
            // Both views are hidden first, so only the one chosen below is left visible.
            framePdfviewer.Visibility = Visibility.Collapsed;
            imageViewer.Visibility = Visibility.Collapsed;
            // Lower-cased substring test, so ".PDF" and ".pdf" both take the PDF branch.
            if (_fileData.Extension.ToLower().Contains("pdf"))
            {
                var viewer = Helper.GetUserControl<UCPdfViewer>();
                // The bytes are placed in Cache.PdfDocument rather than passed to the viewer; the
                // build and field-load calls that follow take no document argument.
                Cache.PdfDocument = fileData.Bytes;
                viewer.BuildPdfDocumentImages();
                viewer.LoadPdfFields(true, false, tempSource: SearchTemplateSource.Image);
                framePdfviewer.Visibility = Visibility.Visible;
                framePdfviewer.Navigate(viewer);
            }
            else
            {
                var img = fileData.Bytes.ToBitmapImage();
                imageViewer.Source = img;
                imageViewer.Visibility = Visibility.Visible;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if Init has not supplied an action.
            _backAction?.Invoke();
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new SaveFileDialog
                {
                    Filter = _fileData.Extension.ToLower().Contains("pdf") ? "Pdf Files|*.pdf" : "Image Files|*.jpeg;*.jpg",
                    Title = _fileData.Extension.ToLower().Contains("pdf") ? "Save PDF File" : "Save  Image File",
                    FileName = _fileName
                };
                if (dialog.ShowDialog() == true)
                {
                    // If the chosen extension, lower-cased, differs from the stored extension, the
                    // name is rebuilt in the same directory with the stored extension. For
                    // example, with ".pdf" stored, "C:\docs\scan.txt" becomes "C:\docs\scan.pdf",
                    // while "scan.PDF" lowers to ".pdf" and is kept.
                    dialog.FileName = _fileSystem.Path.GetExtension(dialog.FileName).ToLower() != _fileData.Extension
                        ? _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(dialog.FileName) ?? "",
                            _fileSystem.Path.GetFileNameWithoutExtension(dialog.FileName) + _fileData.Extension)
                        : dialog.FileName;
                    _fileSystem.File.WriteAllBytes(dialog.FileName ?? "", _fileData.Bytes);
                    CustomMessageBox.Show("הורדת מסמך", "ההורדה בוצעה בהצלחה");
                }
            }
            catch (Exception ex)
            {
                _log.Error($"{GetType().Name} - Error in btnDownload_Click", ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }

        private void btnSaveAndPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var saveDialog = new SaveFileDialog
                {
                    Filter = "Pdf Files|*.pdf",
                    Title = "Save an PDF File",
                };

                string flattenedFilePath;
                if (saveDialog.ShowDialog() == true)
                {
                    // Flattening runs on a loaded copy; Save returns new bytes, and
                    // _fileData.Bytes is written unchanged as the main file.
                    _pdfHandler.Load(_fileData.Bytes);
                    _pdfHandler.FlattenAllFields();
                    var newPdfFile = _pdfHandler.Save();
                    var extension = Path.GetExtension(saveDialog.FileName);
                    // Forces a .pdf name. For example, "C:\docs\deed.txt" gives
                    // "C:\docs\deed.pdf", and the flattened path becomes
                    // "C:\docs\deed_flattened.pdf".
                    var filePath = extension == ".pdf" ? saveDialog.FileName : Path.ChangeExtension(saveDialog.FileName, ".pdf");
                    extension = Path.GetExtension(filePath);
                    flattenedFilePath = Path.GetDirectoryName(filePath) + "\\" + 
                                              Path.GetFileNameWithoutExtension(filePath) + "_flattened" + extension;
                    // Removes any earlier flattened file before rewriting it; File.Delete does not
                    // throw when the file is absent.
                    System.IO.File.Delete(flattenedFilePath ?? "");
                    System.IO.File.WriteAllBytes(filePath, _fileData.Bytes);
                    System.IO.File.WriteAllBytes(flattenedFilePath, newPdfFile);
                }
                else
                {
                    // A cancelled dialog leaves the viewer untouched and prints nothing.
                    return;
                }

                // The shared viewer is shown and its signature and stamp images cleared before it
                // prints the flattened file just written.
                var viewer = Helper.GetUserControl<UCPdfViewer>();
                framePdfviewer.Visibility = Visibility.Visible;
                framePdfviewer.Navigate(viewer);
                viewer.CleanSignatureAndStampImages();
                viewer.PrintSignedDocument(flattenedFilePath);
            }
            catch (Exception ex)
            {
                _log.Error("Error in btnClosePopUp_Click", ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }
    }
}
