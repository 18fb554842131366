/*
 * Drives a step-by-step notary signing wizard in a WPF user control. The user picks a signing
 * method, uploads or scans a PDF, reviews the signing profile, places the stamp and signature on
 * pages in a PDF viewer, and then signs, saves or prints. The current step is held in _signStep:
 * btnNext_Click moves it forward, btnBack_OnClick moves it back, and the show/hide helpers switch
 * which panels are visible. The document bytes, selected profile and signed result are kept in
 * fields and in the static Cache, which the viewer and signing calls also use. Before signing, the
 * code checks the license and the notary's active status, then signs on a background thread and
 * counts one document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using NotaryArchiveUI.Models;
using NotaryArchiveUI.UIExtensions;
using NotaryArchiveUI.View.NotaryServices.PDF;
using System.IO.Abstractions;
using Autofac;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// Interaction logic for UCDocumentSigning.xaml
    /// </summary>
    public partial class UCDocumentSigning : UserControl
    {
        /// <summary>
        /// Current wizard step. It picks the branch taken by btnNext_Click and btnBack_OnClick, and
        /// the save handlers set it.
        /// </summary>
        private SignStep _signStep;
        /// <summary>
        /// PDF bytes from an upload or a scan. Null means no document is loaded, and btnNext_Click
        /// will not leave the upload step while it is null.
        /// </summary>
        private FileData _fileData;
        private readonly IBL _bl;
        private readonly ILogs _log;
        private readonly IScannerFactory _scannerFactory;
        private readonly ISmartCard _smartCardHandler;
        private readonly ISigning _signingHandler;
        private readonly INotaryServiceAPIConnector _notaryServiceAPIConnector;
        private readonly ILMS _lms;
        /// <summary>
        /// Always holds exactly one profile, because loadProfilesData wraps a single read in a
        /// list. LBProfiles indexes into it.
        /// </summary>
        private IEnumerable<SigningProfile> _profiles;
        /// <summary>
        /// Re-read from the settings store in several handlers, so settings changed elsewhere take
        /// effect without rebuilding the control.
        /// </summary>
        private IUserSettings _settings;
        private SigningProfile _selectedProfile;
        /// <summary>
        /// Output of the last successful signing. Both save handlers write these bytes to disk.
        /// </summary>
        private byte[] _signedBytes;
        /// <summary>
        /// Set inside the background signing task and read after the await, because exceptions are
        /// caught inside the task and never reach the caller.
        /// </summary>
        private bool _isSigningFailed;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Injected viewer instance. It is installed into _pdfViewerData at construction and
        /// replaced with a fresh control when the profile step is passed.
        /// </summary>
        private UCPdfViewer _uCPdfViewer;
        private readonly IValidator _validator;
        private readonly IPdfViewerData _pdfViewerData;
        /// <summary>
        /// Inner exception message of an InvalidOperationException thrown by the signer. When it is
        /// not blank, it is shown to the user instead of the generic failure text.
        /// </summary>
        private string _inputErrorMessage;

        /// <summary>
        /// Stores the injected services and starts with the PDF frame collapsed. If settings are
        /// initialized, it clears placed images, loads the signature image and profile, and shows
        /// the method-choice screen.
        /// </summary>
        public UCDocumentSigning(ILogs log, IBL bl, ISmartCard smartCardHandler, IScannerFactory scannerFactory, ISigning signing, INotaryServiceAPIConnector notaryServiceAPIConnector, IFileSystem fileSystem, UCPdfViewer uCPdfViewer, IValidator validator, ILMS lms, IPdfViewerData pdfViewerData)
        {
            try
            {
                InitializeComponent();
                _bl = bl;
                _log = log;
                _scannerFactory = scannerFactory;
                _smartCardHandler = smartCardHandler;
                _signingHandler = signing;
                _notaryServiceAPIConnector = notaryServiceAPIConnector;
                framePdfviewer.Visibility = Visibility.Collapsed;
                _fileSystem = fileSystem;
                _uCPdfViewer = uCPdfViewer;
                _validator = validator;
                _lms = lms;
                _pdfViewerData = pdfViewerData;
                // The viewer must be placed in _pdfViewerData before CleanSignatureAndStampImages
                // below, which is called through _pdfViewerData.PdfViewer.
                _pdfViewerData.PdfViewer = _uCPdfViewer;
                try
                {
                    // When settings are not initialized this throws. The constructor then returns
                    // early without loading the signature image or profile and without showing the
                    // method-choice UI, so btnNotarySign_Click loads them later.
                    _bl.Validator.ValidateIsSettingsInit();
                }
                catch(Exception ex)
                {
                    _log.Debug("Error in ValidateIsSettingsInit: " + ex?.ToString());
                    return;
                }

                _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
                LoadUserSignatureImage();
                loadProfilesData();
                showChooseSignMethodUI();
            }
            catch (Exception ex)
            {
                _log.Error($"Error in UCDocumentSigning ctor", ex);
                return;
            }
        }

        /// <summary>
        /// Resets the control to its start screen by hiding every step panel and showing the method
        /// choice. The step is set to UploadFile because btnNotarySign_Click is the next expected
        /// action.
        /// </summary>
        public void Init()
        {
            _signStep = SignStep.UploadFile;
            hideUploadFileUI();
            hideChooseProfileUI();
            hideSignaturesLocationMethodUI();
            showChooseSignMethodUI();
            return;
        }

        /// <summary>
        /// Starts a new signing pass. It drops any earlier document and reloads the signature image
        /// and profile, so edits made in settings since the last pass are picked up.
        /// </summary>
        private void btnNotarySign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _signStep = SignStep.UploadFile;
                _fileData = null;
                hideChooseSignMethodUI();
                showUploadFileUI();
                LoadUserSignatureImage();
                loadProfilesData();
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnNotarySign_Click", ex);
                return;
            }
        }

        /// <summary>
        /// Reads the chosen PDF fully into memory and publishes it to Cache.PdfDocument, where the
        /// viewer can find it once the location step is reached. On an IO failure the error is
        /// logged and its message is shown.
        /// </summary>
        private void btnUploadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "Pdf Files|*.pdf";
                bool? result = dialog.ShowDialog();

                if (result == true)
                {
                    _fileData = new FileData
                    {
                        Bytes = File.ReadAllBytes(dialog.FileName),
                        Extension = Path.GetExtension(dialog.FileName)
                    };

                    Cache.PdfDocument = _fileData.Bytes;
                    txtFileName.Text = Path.GetFileName(dialog.FileName);
                    svFile.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnUploadFile_Click", ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Asks the user to insert a page. ScanAction is passed as the callback of the OK/Cancel
        /// box rather than called here.
        /// </summary>
        private void btnScanDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CustomMessageBoxOKCancel.Show("סריקה", "אנא הכנס דף לסורק", false, ScanAction);
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnScanDocument_Click", ex);
                return;
            }
        }
        /// <summary>
        /// Runs the scanner from the factory. A null result is treated as a failed scan. Scanned
        /// documents get no Extension, unlike uploads.
        /// </summary>
        public void ScanAction()
        {
            var scannedBytes = _scannerFactory.GetScanner().Scan();
            if (scannedBytes != null)
            {
                _fileData = new FileData
                {
                    Bytes = scannedBytes
                };

                Cache.PdfDocument = _fileData.Bytes;
                txtFileName.Text = "מסמך סרוק";
                svFile.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                CustomMessageBox.Show("שגיאה", "סריקה נכשלה");
            }

        }
        /// <summary>
        /// Forgets the loaded document and hides the file row, so btnNext_Click will refuse to
        /// continue until a new file is loaded.
        /// </summary>
        private void btnRemoveFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _fileData = null;
                txtFileName.Text = "";
                svFile.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnRemoveFile_Click", ex);
                return;
            }
        }

        /// <summary>
        /// Moves the wizard back one screen from the current step. No branch matches
        /// ChooseSignMethod or PrintDocAfterSign, so on those steps only the settings are re-read.
        /// </summary>
        private void btnBack_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _settings = _bl.Settings.ReadUserSettingsDB();

                if (_signStep == SignStep.UploadFile)
                {
                    hideUploadFileUI();
                    showChooseSignMethodUI();
                    return;
                }
                else
                    if (_signStep == SignStep.ChooseProfile)
                {
                    // The profile is reloaded so that page choices edited on the location screen
                    // are replaced by the stored profile values.
                    loadProfilesData();
                    _signStep = SignStep.UploadFile;
                    hideChooseProfileUI();
                    // Passing true keeps the file row visible, because _fileData was not cleared
                    // when the wizard moved forward.
                    showUploadFileUI(true);
                    return;
                }
                else
                    if (_signStep == SignStep.SignaturesLocation)
                {
                    loadProfilesData();
                    _signStep = SignStep.ChooseProfile;
                    hideSignaturesLocationMethodUI();
                    showChooseProfileUI();
                    // The recursive call runs with the step now ChooseProfile, so it falls into
                    // the branch above. One click from the location screen therefore lands on the
                    // upload screen, skipping the profile screen, just as btnNext_Click skips it
                    // going forward.
                    btnBack_OnClick(null, null);
                    return;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnBack_OnClick", ex);
                return;
            }
        }

        /// <summary>
        /// Advances the wizard. btnOk is disabled for the whole handler, including the awaited
        /// signing, and the finally block re-enables it whether the step succeeds, returns early or
        /// throws.
        /// </summary>
        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnOk.IsEnabled = false;

                if (_signStep == SignStep.UploadFile)
                {
                    if (_fileData is null)
                    {
                        CustomMessageBox.Show("שגיאה", "יש לסרוק או להעלות קובץ לצורך המשך תהליך");
                        return;
                    }

                    // The recursive call below re-enters with the step set to ChooseProfile. A
                    // single click on the upload screen therefore shows the profile panel only
                    // briefly and goes straight to the location screen; the inner call's finally
                    // also re-enables btnOk.
                    _signStep = SignStep.ChooseProfile;
                    hideUploadFileUI();
                    showChooseProfileUI();
                    loadSelectedProfileData();
                    btnNext_Click(null, null);
                    return;
                }
                else
                    if (_signStep == SignStep.ChooseProfile)
                {
                    // A fresh viewer control is fetched, so page images and placed marks from an
                    // earlier pass do not carry over into this document.
                    _pdfViewerData.PdfViewer = Helper.GetUserControl<UCPdfViewer>();
                    _signStep = SignStep.SignaturesLocation;
                    hideChooseProfileUI();
                    showSignaturesLocationMethodUI();
                    // Pushes the profile's page choices into the radio buttons and text boxes
                    // before the viewer places the marks.
                    loadSelectedProfileData();

                    //send to cache
                    Cache.CurrentProfile = _selectedProfile;
                    Cache.SettingsSignatureImage = new FileData { Bytes = _settings.SignatureImageBytes };
                    _pdfViewerData.PdfViewer.BuildPdfDocumentImages();
                    // Signatures and stamps are placed using the profile's page type and page
                    // text. For example, a stamp with SelectedPages and "1,5" starts on pages 1
                    // and 5.
                    _pdfViewerData.PdfViewer.LoadSignaturesToDocument(new SignatureLocationDescription() { SignatureOnPagesLocation = Cache.CurrentProfile.SignatureImage.PageSigningType, SelectedPagesText = Cache.CurrentProfile.SignatureImage.PageNumbers});
                    _pdfViewerData.PdfViewer.LoadStampsToDocument(new SignatureLocationDescription() { SignatureOnPagesLocation = Cache.CurrentProfile.StampImage.PageSigningType, SelectedPagesText = Cache.CurrentProfile.StampImage.PageNumbers });
                    // Clicking the signature title and then the stamp title leaves the stamp
                    // paging options visible and the stamp tab highlighted.
                    txtSignatureTitle_Click(null, null);
                    txtStampTitle_Click(null, null);

                    framePdfviewer.Visibility = Visibility.Visible;
                    framePdfviewer.Navigate(_pdfViewerData.PdfViewer);
                    return;
                }
                else
                    if (_signStep == SignStep.SignaturesLocation)
                {
                    // On failure the step stays at SignaturesLocation so the user can adjust and
                    // retry. On success the step is also unchanged, and the success popup's save
                    // buttons move the wizard on.
                    if(!await handleSigningNew())
                    {
                        return;
                    }
                }
                else
                        if (_signStep == SignStep.PrintDocAfterSign)
                {
                    // Reached after a save-and-print. The OK button, which was relabelled, returns
                    // the wizard to the method-choice screen and restores its label.
                    framePdfviewer.Visibility = Visibility.Collapsed;
                    btnOk.Content = "הבא";
                    _signStep = SignStep.ChooseSignMethod;
                    showChooseSignMethodUI();
                }

                return;
            }
            catch (InvalidOperationException invalidOperationEx)
            {
                // InvalidOperationException escaping a step is reported to the user as a
                // certificate check problem. Other exceptions are only logged.
                CustomMessageBox.Show("תעודה", "בעיה בביצע בדיקה על התעודה");
                _log.Error($"Error in btnNext_Click", invalidOperationEx);
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnNext_Click", ex);
                return;
            }
            finally
            {
                btnOk.IsEnabled = true;
            }
        }

        /// <summary>
        /// Maps the checked signature radio button to a page-location type and updates where the
        /// viewer shows signatures. The page text box is re-enabled so it can be edited again after
        /// being locked by the selected-pages handler. rbSigInPages has no branch here because its
        /// own preview handler applies it.
        /// </summary>
        private void docSignRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            tbSigInPages.IsEnabled = true;

            if (button == rbSigInAllPages)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.AllPages}, true);
            else
            if (button == rbSigFirstLastPages)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages }, true);
            else
            if (button == rbSigFirstPage)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.FirstPage }, true);
            else
            if (button == rbSigLastPage)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.LastPage}, true); 
        }
        /// <summary>
        /// Does the same for stamps: maps the checked stamp radio button to a location type, shows
        /// stamps on those pages, and unlocks the stamp page text box.
        /// </summary>
        private void docStampRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            tbStampInPages.IsEnabled = true;

            if (button == rbStampInAllPages)
              _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.AllPages }, true);
            else
            if (button == rbStampFirstLastPages)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages }, true);
            else
            if (button == rbStampFirstPage)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.FirstPage }, true);
            else
            if (button == rbStampLastPage)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription() { SignatureOnPagesLocation = SignatureLocationType.LastPage }, true);
        }

        /// <summary>
        /// Signs with one field per image, paired with the profile's paging. Before signing, it
        /// copies the radio choices back into _selectedProfile and validates any typed page lists.
        /// </summary>
        private async Task<bool> handleSigning()
        {
            // License limits apply only when the loaded license is an ArchiveAndSigningLicense.
            // For any other result, both the expiry and the quota checks are skipped.
            if(_lms.LoadLicenseInfoWithProperties() is ArchiveAndSigningLicense license)
            {
                // A license whose ExpirationDate is DateTime.MinValue is rejected as expired or
                // invalid.
                if(license.ExpirationDate > DateTime.MinValue)
                {
                    // The quota is exhausted only on exact equality. For example, with 100 total
                    // and 100 used, signing is blocked.
                    if(license.NumberOfDocumentsTotal == license.NumberOfDocumentsUsed)
                    {
                        CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "מספר החתימות שהוקצה ללקוח/ה נוצל במלואו");
                        return false; 
                    }  
                }
                else
                {
                    CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "רישיון פג תוקף או אינו חוקי");
                    return false;
                }
            }

            pbStatus.Visibility = System.Windows.Visibility.Visible;

            var errorMessage = string.Empty;

            try
            {
                // Asks the notary service whether the notary is active. Each exception type maps
                // to its own user message: ArgumentException for missing license details in
                // settings, and InvalidOperationException for a license-number mismatch with the
                // certificate.
                if (!_notaryServiceAPIConnector.IsNotaryActive(out errorMessage))
                {
                    CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים");
                    return false;
                }
            }
            catch (ArgumentException ex)
            {
                CustomMessageBox.Show("שגיאה", "חסר מידע על רשיון הנוטריון במסך ההגדרות");
                _log.Error("Failed to verify notary in Notary service", ex);
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }
            catch (InvalidOperationException io)
            {
                _log.Error("Failed to verify notary in Notary service", io);
                CustomMessageBox.Show("שגיאה", "מספר רישיון הנוטריון המופיע בתעודה לא תואם\n למספר הרישיון המוזן בהגדרות");
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to verify notary in Notary service", ex);
                CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים");
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }


            var signatures = new List<(SignatureImageField, StampOrSigImageSizeLocationAndPaging)> { };

            _pdfViewerData.PdfViewer.CanDrag = false;

            // Builds one PDF field from the viewer image named for the stamp and one for the
            // signature. Each is paired with the profile part that describes its pages.
            var stampSignature = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfField(stampOrSigImageName: "previewPicture");

            var userSignature = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfField(stampOrSigImageName: "sigImage");

            signatures.Add((stampSignature, _selectedProfile.StampImage));
            signatures.Add((userSignature, _selectedProfile.SignatureImage));

            // The first checked radio button wins. If none is checked, the stamp falls back to
            // AllPages.
            if(rbStampInAllPages.IsChecked.Value)
            _selectedProfile.StampImage.PageSigningType = SignatureLocationType.AllPages;
            else
            if (rbStampFirstPage.IsChecked.Value)
                _selectedProfile.StampImage.PageSigningType = SignatureLocationType.FirstPage;
            else
            if(rbStampLastPage.IsChecked.Value)
                _selectedProfile.StampImage.PageSigningType = SignatureLocationType.LastPage;
            else
            if (rbStampInPages.IsChecked.Value)
                _selectedProfile.StampImage.PageSigningType = SignatureLocationType.SelectedPages;
            else
            if (rbStampFirstLastPages.IsChecked.Value)
                _selectedProfile.StampImage.PageSigningType = SignatureLocationType.FirstAndLastPages;
            else
                _selectedProfile.StampImage.PageSigningType = Common.Enums.SignatureLocationType.AllPages;

            // The page text is stored even when the type is not SelectedPages; only the
            // SelectedPages case is validated below.
            _selectedProfile.StampImage.PageNumbers = tbStampInPages.Text;

            if (rbSigInAllPages.IsChecked.Value)
                _selectedProfile.SignatureImage.PageSigningType = SignatureLocationType.AllPages;
            else
            if (rbSigFirstPage.IsChecked.Value)
                _selectedProfile.SignatureImage.PageSigningType = SignatureLocationType.FirstPage;
            else
            if (rbSigLastPage.IsChecked.Value)
                _selectedProfile.SignatureImage.PageSigningType = SignatureLocationType.LastPage;
            else
            if (rbSigInPages.IsChecked.Value)
                _selectedProfile.SignatureImage.PageSigningType = SignatureLocationType.SelectedPages;
            else
            if (rbSigFirstLastPages.IsChecked.Value)
                _selectedProfile.SignatureImage.PageSigningType = SignatureLocationType.FirstAndLastPages;
            else
                _selectedProfile.SignatureImage.PageSigningType = Common.Enums.SignatureLocationType.AllPages;

            _selectedProfile.SignatureImage.PageNumbers = tbSigInPages.Text;

            // Any exception from ValidatePagesFormat is treated as a malformed page list, and the
            // user is shown an example such as 1,5,10.
            try
            {
                if (_selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.SelectedPages)
                {
                    _validator.ValidatePagesFormat(_selectedProfile.SignatureImage.PageNumbers);
                }

                if (_selectedProfile.StampImage.PageSigningType == SignatureLocationType.SelectedPages)
                {
                    _validator.ValidatePagesFormat(_selectedProfile.StampImage.PageNumbers);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.Show("חתימת מסמך", "יש להזין את העמודים המבוקשים שבהם יופיע החותם\\חתימה.\nלדוגמא: 1,5,10");
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }

            // Result fields are reset before the task so that values from an earlier run cannot be
            // mistaken for this run's outcome.
            _signedBytes = null;
            _isSigningFailed = false;
            _inputErrorMessage = null;
           // Signing runs off the UI thread using the certificate and PIN held in Cache. The await
           // resumes on the UI thread, so pbStatus and the message boxes afterwards are touched
           // from the right thread.
           await Task.Run(() =>
            {
                try
                {
                    _signedBytes = _signingHandler.Sign(_fileData.Bytes, Cache.Certificate, Cache.CertificatePin, signatures);
                }
                catch (Exception ex)
                {
                    if (ex is InvalidOperationException)
                        _inputErrorMessage = ex?.InnerException?.Message;

                    _isSigningFailed = true;
                    _log.Error($"Error in btnNext_Click signing process", ex);
                }
            });

            pbStatus.Visibility = System.Windows.Visibility.Collapsed;

            if (_isSigningFailed)
            {
                CustomMessageBox.Show("חתימת מסמך", string.IsNullOrWhiteSpace(_inputErrorMessage) ? "בעיה בזמן חתימת המסמך" : _inputErrorMessage);
                return false;
            }

            popUpSuccessMessage.Visibility = System.Windows.Visibility.Visible;
            // One successful signing counts as one document against the license quota.
            _lms.UpdateNumberOfDocuments(1);
            return true;
        }

        /// <summary>
        /// Signs using the fields built by the viewer for every placed stamp and signature. It runs
        /// the same license and notary checks as handleSigning, but page placement comes from the
        /// viewer fields rather than from the radio buttons or the profile, and no page text is
        /// validated.
        /// </summary>
        private async Task<bool> handleSigningNew()
        {
            if (_lms.LoadLicenseInfoWithProperties() is ArchiveAndSigningLicense license)
            {
                if (license.ExpirationDate > DateTime.MinValue)
                {
                    if (license.NumberOfDocumentsTotal == license.NumberOfDocumentsUsed)
                    {
                        CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "מספר החתימות שהוקצה ללקוח/ה נוצל במלואו");
                        return false;
                    }
                }
                else
                {
                    CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "רישיון פג תוקף או אינו חוקי");
                    return false;
                }
            }

            pbStatus.Visibility = System.Windows.Visibility.Visible;

            var errorMessage = string.Empty;

            try
            {
                if (!_notaryServiceAPIConnector.IsNotaryActive(out errorMessage))
                {
                    CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים");
                    return false;
                }
            }
            catch (ArgumentException ex)
            {
                CustomMessageBox.Show("שגיאה", "חסר מידע על רשיון הנוטריון במסך ההגדרות");
                _log.Error("Failed to verify notary in Notary service", ex);
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }
            catch (InvalidOperationException io)
            {
                _log.Error("Failed to verify notary in Notary service", io);
                CustomMessageBox.Show("שגיאה", "מספר רישיון הנוטריון המופיע בתעודה לא תואם\n למספר הרישיון המוזן בהגדרות");
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to verify notary in Notary service", ex);
                CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים");
                pbStatus.Visibility = System.Windows.Visibility.Collapsed;
                return false;
            }

            var signatures = new List<SignatureImageField>();

            _pdfViewerData.PdfViewer.CanDrag = false;

            // Each call returns a collection of fields for the named image. Stamp fields are added
            // before signature fields.
            var stampSignature = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields(stampOrSigImageName: "previewPicture");
            var userSignature = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields(stampOrSigImageName: "sigImage");
            signatures.AddRange(stampSignature);
            signatures.AddRange(userSignature);


            _signedBytes = null;
            _isSigningFailed = false;
            _inputErrorMessage = null;
            // Runs SignNew in the background. Failures are captured in the fields below instead of
            // being thrown across the await.
            await Task.Run(() =>
            {
                try
                {
                    _signedBytes = _signingHandler.SignNew(_fileData.Bytes, Cache.Certificate, Cache.CertificatePin, signatures);
                }
                catch (Exception ex)
                {
                    if (ex is InvalidOperationException)
                        _inputErrorMessage = ex?.InnerException?.Message;

                    _isSigningFailed = true;
                    _log.Error($"Error in btnNext_Click signing process", ex);
                }
            });

            pbStatus.Visibility = System.Windows.Visibility.Collapsed;

            if (_isSigningFailed)
            {
                CustomMessageBox.Show("חתימת מסמך", string.IsNullOrWhiteSpace(_inputErrorMessage) ? "בעיה בזמן חתימת המסמך" : _inputErrorMessage);
                return false;
            }

            popUpSuccessMessage.Visibility = System.Windows.Visibility.Visible;
            // Counts the signed document against the license quota only after a successful
            // signature.
            _lms.UpdateNumberOfDocuments(1);
            return true;
        }

        /// <summary>
        /// Reads the single stored signing profile, binds it to LBProfiles, makes it the selected
        /// profile and publishes it to Cache.CurrentProfile.
        /// </summary>
        private void loadProfilesData()
        {
            var profile = _bl.SigningProfile.ReadSigningProfileData("loadProfilesData");
            _profiles = new List<SigningProfile> { profile };
            LBProfiles.ItemsSource = _profiles;
            _selectedProfile = profile;
            Cache.CurrentProfile = _selectedProfile;
            LoadSelected();
        }

        /// <summary>
        /// Resolves the selection by index into _profiles. If the selection is cleared, the index
        /// is -1, ElementAt throws, and the exception is logged here.
        /// </summary>
        private void LBProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                _selectedProfile = _profiles.ElementAt((e.Source as System.Windows.Controls.ListBox).SelectedIndex);

                if (_selectedProfile != null)
                    LoadSelected();

                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in LBProfiles_SelectionChanged", ex);
                return;
            }
        }
        /// <summary>
        /// Shows the profile's seal image, leaving the image empty when any link in the chain is
        /// null, and forces both use-stamp and use-signature boxes on.
        /// </summary>
        private void LoadSelected()
        {
            plompaImage.Source = _selectedProfile?.Seal?.Bytes?.ToBitmapImage();

            cbUseStamp.IsChecked = true;
            cbUseSignature.IsChecked = true;
        }

        /// <summary>
        /// Copies the profile's stamp and signature page settings into the radio buttons and page
        /// text boxes. Each group compares one enum value, so at most one button per group is set
        /// true.
        /// </summary>
        private void loadSelectedProfileData()
        {

            rbStampInAllPages.IsChecked = _selectedProfile.StampImage.PageSigningType == SignatureLocationType.AllPages;
            rbStampLastPage.IsChecked = _selectedProfile.StampImage.PageSigningType == SignatureLocationType.LastPage;
            rbStampFirstPage.IsChecked = _selectedProfile.StampImage.PageSigningType == SignatureLocationType.FirstPage;
            rbStampFirstLastPages.IsChecked = _selectedProfile.StampImage.PageSigningType == SignatureLocationType.FirstAndLastPages;
            rbStampInPages.IsChecked = _selectedProfile.StampImage.PageSigningType == SignatureLocationType.SelectedPages;
            tbStampInPages.Text = _selectedProfile.StampImage.PageNumbers;

            // When the profile already uses selected pages, the text box is locked in the same way
            // a validated click on the selected-pages radio locks it.
            if ((bool)rbStampInPages.IsChecked)
                tbStampInPages.IsEnabled = false;

            rbSigInAllPages.IsChecked = _selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.AllPages;
            rbSigLastPage.IsChecked = _selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.LastPage;
            rbSigFirstPage.IsChecked = _selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.FirstPage;
            rbSigFirstLastPages.IsChecked = _selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.FirstAndLastPages;
            rbSigInPages.IsChecked = _selectedProfile.SignatureImage.PageSigningType == SignatureLocationType.SelectedPages;
            tbSigInPages.Text = _selectedProfile.SignatureImage.PageNumbers;

            if ((bool)rbSigInPages.IsChecked)
                tbSigInPages.IsEnabled = false;
        }

        /// <summary>
        /// Re-reads settings and shows the stored signature image. This _settings value is later
        /// used to fill Cache.SettingsSignatureImage.
        /// </summary>
        private void LoadUserSignatureImage()
        {
            _settings = _bl.Settings.ReadUserSettingsDB();

            signatureImage.Source = _settings.SignatureImageBytes.ToBitmapImage();
        }

        /// <summary>
        /// Writes _signedBytes to the chosen path and returns the wizard to the method-choice
        /// screen. If the dialog is cancelled, only the success popup closes, so the user stays on
        /// the location step with the signed bytes kept.
        /// </summary>
        private void btnSaveDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Pdf Files|*.pdf";
                dialog.Title = "Save an PDF File";
                bool? result = dialog.ShowDialog();

                if (result == true)
                {
                    // The extension comparison is case-sensitive. "contract" becomes
                    // "contract.pdf", "doc.PDF" becomes "doc.pdf", and "a.pdf" is kept as is.
                    var resultPath = Path.GetExtension(dialog.FileName) == ".pdf" ? dialog.FileName : Path.ChangeExtension(dialog.FileName, ".pdf");
                    File.WriteAllBytes(resultPath, _signedBytes);

                    popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                    hideSignaturesLocationMethodUI();
                    showChooseSignMethodUI();
                    _signStep = SignStep.ChooseSignMethod;
                    _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
                    popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnClosePopUp_Click", ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Saves like btnSaveDocument_Click, then prints from the saved file. The step moves to
        /// PrintDocAfterSign so the relabelled OK button takes the user back to the start.
        /// </summary>
        private void btnSavePrintDocument_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Pdf Files|*.pdf";
                dialog.Title = "Save an PDF File";
                bool? result = dialog.ShowDialog();

                if (result == true)
                {
                    var resultPath = Path.GetExtension(dialog.FileName) == ".pdf" ? dialog.FileName : Path.ChangeExtension(dialog.FileName, ".pdf");
                    File.WriteAllBytes(resultPath, _signedBytes);

                    popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                    _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
                    // printSignedDoc keeps the location panel visible for printing but hides the
                    // page-choice grid and Cancel.
                    hideSignaturesLocationMethodUI(printSignedDoc: true);
                    _signStep = SignStep.PrintDocAfterSign;
                    _pdfViewerData.PdfViewer.PrintSignedDocument(resultPath);
                    
                    return;
                }

                popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnClosePopUp_Click", ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Closes the success popup only. The step and _signedBytes stay as they are.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popUpSuccessMessage.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnClosePopUp_Click", ex);
                return;
            }
        }

        private void showChooseSignMethodUI()
        {
            txtInternal.Visibility = Visibility.Visible;
            textBlockLine1.Text = "יש לבחור בסוג החתימה המבוקשת למסמך";
            gridMainButtons.Visibility = Visibility.Visible;
            okBackButtons.Visibility = Visibility.Collapsed;
            return;
        }
        private void hideChooseSignMethodUI()
        {
            gridMainButtons.Visibility = Visibility.Collapsed;
            textBlockLine1.Text = "";
            textBlockLine2.Text = "";
            return;
        }

        /// <summary>
        /// isFileLoaded is true when returning from a later step, so the file row of a document
        /// that is still loaded stays visible.
        /// </summary>
        private void showUploadFileUI(bool isFileLoaded = false)
        {
            txtInternal.Visibility = Visibility.Visible;
            textBlockLine1.Text = "יש לסרוק או להעלות את המסמך המבוקש";
            textBlockLine2.Text = "";
            loadFilesStackPanel.Visibility = Visibility.Visible;
            okBackButtons.Visibility = Visibility.Visible;
            svFile.Visibility = isFileLoaded ? Visibility.Visible : Visibility.Collapsed;
            return;
        }
        private void hideUploadFileUI()
        {
            loadFilesStackPanel.Visibility = Visibility.Collapsed;
            return;
        }

        private void showChooseProfileUI()
        {
            txtInternal.Visibility = Visibility.Visible;
            textBlockLine1.Text = "פרטי הפרופיל:";
            textBlockLine2.Text = "";
            chooseProfileStackPanel.Visibility = Visibility.Visible;

            return;
        }
        /// <summary>
        /// Also hides txtInternal, which showSignaturesLocationMethodUI then shows again when
        /// moving forward.
        /// </summary>
        private void hideChooseProfileUI()
        {
            chooseProfileStackPanel.Visibility = Visibility.Collapsed;
            txtInternal.Visibility = Visibility.Collapsed;
            textBlockLine1.Text = "";
            textBlockLine2.Text = "";
            return;
        }

        /// <summary>
        /// Shows the location panel and page-choice grid and sets the OK button's label, restoring
        /// it after a print pass changed it.
        /// </summary>
        private void showSignaturesLocationMethodUI()
        {
            txtInternal.Visibility = Visibility.Visible;
            textBlockLine1.Text = "מיקום חותם הנוטריון וחתימה";
            textBlockLine2.Text = "יש לגרור ולקבוע מיקום על גבי המסמך";
            signaturesLocationStackPanel.Visibility = Visibility.Visible;
            gridStampSigLocation.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Visible;
            btnOk.Content = "הבא";

            return;
        }

        /// <summary>
        /// In print mode the location panel stays visible and only the page-choice grid and Cancel
        /// are hidden, with OK relabelled. Otherwise the whole panel is collapsed. In both cases
        /// the progress bar is hidden.
        /// </summary>
        private void hideSignaturesLocationMethodUI(bool printSignedDoc = false)
        {
            txtInternal.Visibility = Visibility.Collapsed;
            textBlockLine1.Text = "";
            textBlockLine2.Text = "";

            if (printSignedDoc)
            {
                gridStampSigLocation.Visibility = Visibility.Collapsed;
                btnCancel.Visibility = Visibility.Collapsed;
                btnOk.Content = "סגור";
            }
            else
            {
                signaturesLocationStackPanel.Visibility = Visibility.Collapsed;
            }
            pbStatus.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows an enlarged preview of the selected profile's seal in the popup while the pointer
        /// is over the stamp image.
        /// </summary>
        private void stampImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (imagePopup != null)
            {
                imagePopup.Source = _selectedProfile?.Seal?.Bytes?.ToBitmapImage();
                popup.IsOpen = true;
            }
        }

        private void stampImage_MouseLeave(object sender, MouseEventArgs e)
        {
            popup.IsOpen = false;
        }

        /// <summary>
        /// Launches the external program configured in settings. The path must be non-blank, must
        /// exist according to the injected file system, and must end in .exe in any letter case;
        /// otherwise the user is told the settings are incomplete.
        /// </summary>
        private void btnCTDNet_Click(object sender, RoutedEventArgs e)
        {
            _settings = _bl.Settings.ReadUserSettingsDB();

            if (string.IsNullOrWhiteSpace(_settings.CTDLawPath) || !_fileSystem.File.Exists(_settings.CTDLawPath) || _fileSystem.Path.GetExtension(_settings.CTDLawPath).ToLower() != ".exe")
            {
                CustomMessageBox.Show("הפעלת נט המשפט", "חסר מידע בהגדרות או שאפליקציה לא מותקנת במיקום שסופק");
                return;
            }
            try
            {
                Process.Start(_settings.CTDLawPath);
                CustomMessageBox.Show("הפעלת נט המשפט", "נשלחה בקשת הפעלה", false);
                return;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("הפעלת נט המשפט", "נכשל בהפעלת האפליקציה נא לבדוק שמידע שסופק בהגדרות נכון");
                _log.Error("Failed to run CTD Law", ex);
                return;
            }
        }

        /// <summary>
        /// Same launch check as btnCTDNet_Click, but uses the CTDPath setting. A start failure is
        /// logged and reported.
        /// </summary>
        private void btnCTD_Click(object sender, RoutedEventArgs e)
        {
            _settings = _bl.Settings.ReadUserSettingsDB();

            if (string.IsNullOrWhiteSpace(_settings.CTDPath) || !_fileSystem.File.Exists(_settings.CTDPath) || _fileSystem.Path.GetExtension(_settings.CTDPath).ToLower() != ".exe")
            {
                CustomMessageBox.Show("הפעלת תוכנת החתימה של קומסיין", "חסר מידע בהגדרות או שאפליקציה לא מותקנת במיקום שסופק");
                return;
            }

            try
            {
                Process.Start(_settings.CTDPath);
                CustomMessageBox.Show("הפעלת תוכנת החתימה של קומסיין", "נשלחה בקשת הפעלה", false);
                return;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("הפעלת תוכנת החתימה של קומסיין", "נכשל בהפעלת האפליקציה נא לבדוק שמידע שסופק בהגדרות נכון");
                _log.Error("Failed to run CTD Law", ex);
                return;
            }
        }

        /// <summary>
        /// Switches the paging panel to the signature tab by showing the signature options, hiding
        /// the stamp options and highlighting the signature border.
        /// </summary>
        private void txtSignatureTitle_Click(object sender, RoutedEventArgs e)
        {
            showSignaturePagination();
            hideStampPagination();

            borderSignature.Background = Brushes.White;
            borderStamp.Background = Brushes.LightGray;
        }

        private void txtStampTitle_Click(object sender, RoutedEventArgs e)
        {
            showStampPagination();
            hideSignaturePagination();

            borderSignature.Background = Brushes.LightGray;
            borderStamp.Background = Brushes.White;
        }
        private void hideSignaturePagination()
        {
            spSigInPages.Visibility = Visibility.Collapsed;
            spSigInAllPages.Visibility = Visibility.Collapsed;
            spSigLastPage.Visibility = Visibility.Collapsed;
            spSigFirstPage.Visibility = Visibility.Collapsed;
            spSigFirstLastPages.Visibility = Visibility.Collapsed;
            tbSigInPages.Visibility = Visibility.Collapsed;
        }
        private void showSignaturePagination()
        {
            spSigInAllPages.Visibility = Visibility.Visible;
            spSigInPages.Visibility = Visibility.Visible;
            spSigLastPage.Visibility = Visibility.Visible;
            spSigFirstPage.Visibility = Visibility.Visible;
            spSigFirstLastPages.Visibility = Visibility.Visible;
            tbSigInPages.Visibility = Visibility.Visible;
        }

        private void hideStampPagination()
        {
            spStampInAllPages.Visibility = Visibility.Collapsed;
            spStampInPages.Visibility = Visibility.Collapsed;
            spStampLastPage.Visibility = Visibility.Collapsed;
            spStampFirstPage.Visibility = Visibility.Collapsed;
            spStampFirstLastPages.Visibility = Visibility.Collapsed;
            tbStampInPages.Visibility = Visibility.Collapsed;
        }
        private void showStampPagination()
        {
            spStampInAllPages.Visibility = Visibility.Visible;
            spStampInPages.Visibility = Visibility.Visible;
            spStampLastPage.Visibility = Visibility.Visible;
            spStampFirstPage.Visibility = Visibility.Visible;
            spStampFirstLastPages.Visibility = Visibility.Visible;
            tbStampInPages.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reports the page placement for whichever tab is showing. Visibility of the stamp
        /// all-pages row decides whether the stamp or signature group is read. For example, with
        /// the stamp tab showing, rbStampInPages checked and text "1,5", it returns SelectedPages
        /// with "1,5". When no button in the group is checked, it returns AllPages.
        /// </summary>
        public SignatureLocationDescription GetSignatureSelectedType()
        {
            if(spStampInAllPages.Visibility == Visibility.Visible)
            {
                if (rbStampFirstPage.IsChecked.HasValue && rbStampFirstPage.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstPage };

                if (rbStampLastPage.IsChecked.HasValue && rbStampLastPage.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.LastPage }; ;

                if (rbStampInPages.IsChecked.HasValue && rbStampInPages.IsChecked.Value)
                    return new SignatureLocationDescription {  SelectedPagesText = tbStampInPages.Text, SignatureOnPagesLocation = SignatureLocationType.SelectedPages };

                if (rbStampInAllPages.IsChecked.HasValue && rbStampInAllPages.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.AllPages };

                if (rbStampFirstLastPages.IsChecked.HasValue && rbStampFirstLastPages.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages };
            }
            else
            {
                if (rbSigFirstPage.IsChecked.HasValue && rbSigFirstPage.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstPage };

                if (rbSigLastPage.IsChecked.HasValue && rbSigLastPage.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.LastPage }; ;

                if (rbSigInPages.IsChecked.HasValue && rbSigInPages.IsChecked.Value)
                    return new SignatureLocationDescription { SelectedPagesText = tbSigInPages.Text, SignatureOnPagesLocation = SignatureLocationType.SelectedPages };

                if (rbSigInAllPages.IsChecked.HasValue && rbSigInAllPages.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.AllPages };

                if (rbSigFirstLastPages.IsChecked.HasValue && rbSigFirstLastPages.IsChecked.Value)
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages };
            }

            return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.AllPages };
        }

        /// <summary>
        /// Scrolls the viewer by the raw wheel delta and marks the event handled so inner controls
        /// do not also scroll. A delta of 120 moves up 120 units.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Intercepts the click so the selected-pages radio is checked only after the page text
        /// validates against the document's page count. Leading and trailing spaces are trimmed
        /// before validation.
        /// </summary>
        private void rbSigInPages_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            var radio = sender as RadioButton;
            var pagesList = new List<int>();

            if (string.IsNullOrWhiteSpace(tbSigInPages.Text) || !(BL.Helpers.ValidatePagesText(tbSigInPages.Text.Trim(' '), _pdfViewerData.TotalPages, ref pagesList)))
            {
                CustomMessageBox.Show("הודעה", "יש להזין את מספרי הדפים עליהם ברצונך להדביק את החותם", false);
                // On invalid or empty text the radio stays unchecked and the text box stays
                // editable.
                radio.IsChecked = false;
                tbSigInPages.IsEnabled = true;
                return;
            }

            _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.SelectedPages, SelectedPagesText = tbSigInPages.Text.Trim(' ') }, true);
            radio.IsChecked = true;
            // The text box is locked after a valid choice. Checking any other signature radio
            // unlocks it through docSignRadioButton_Checked.
            tbSigInPages.IsEnabled = false;
        }

        /// <summary>
        /// Stamp counterpart of the selected-pages handler above. It validates the typed pages
        /// against the page count before showing stamps on them, checking the radio and locking the
        /// text box.
        /// </summary>
        private void rbStampInPages_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            var radio = sender as RadioButton;
            var pagesList = new List<int>();

            if (string.IsNullOrWhiteSpace(tbStampInPages.Text) || !(BL.Helpers.ValidatePagesText(tbStampInPages.Text.Trim(' '), _pdfViewerData.TotalPages, ref pagesList)))
            {
                CustomMessageBox.Show("הודעה", "יש להזין את מספרי הדפים עליהם ברצונך להדביק את החותמת", false);
                radio.IsChecked = false;
                tbStampInPages.IsEnabled = true;
                return;
            }

            _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.SelectedPages, SelectedPagesText = tbStampInPages.Text.Trim(' ') }, true);
            radio.IsChecked = true;
            tbStampInPages.IsEnabled = false;
        }
    }
}
