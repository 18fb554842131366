/*
 * Shows a template PDF in a shared viewer and drives saving and signing it. LoadPdf stores the
 * mode that sets which buttons show, where the viewer is hosted and what Back does, puts the
 * template bytes in Cache and rebuilds the viewer. OK saves the field values, either through the
 * save-name control or into the stored template. Notary signing checks the notary first, then
 * signs on a background thread and stores the result in AddEventVM. The customer path goes pad,
 * then customer-signature screen, then DoCustomerSign, which replaces the selected attachment's
 * bytes.
 */
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using NotaryArchiveUI.Models;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents;
using NotaryArchiveUI.View.NotaryServices.PDF;
using NotaryArchiveUI.View.NotaryServices.Settings;
using NotaryArchiveUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NotaryArchiveUI.View.NotaryServices.Templates
{
    public partial class UCViewTemplate : System.Windows.Controls.UserControl
    {
        private readonly ISigning _signingHandler; 
         private UCSaveNewTemplateName _ucSaveNewTemplateName;
        private Template _template;
     
        /// <summary>
        /// Set only when the pad closes with an accepted, non-null signature and reset to null by
        /// LoadPdf; DoCustomerSign refuses to sign while it is null.
        /// </summary>
        private UCSignautePad _uCSignautePad;
        /// <summary>
        /// Set through SaveSearchTemplateSource; btnOk_Click branches on it, and any other value
        /// only opens the name frame.
        /// </summary>
        private SearchTemplateSource _currentSearchTemplateSource;
        /// <summary>
        /// Set by LoadPdf and read later by Back, profile loading and the profile chooser, so it
        /// always reflects the last loaded document.
        /// </summary>
        private TemplateViewMode _mode;
        private readonly INotaryServiceAPIConnector _notaryServiceAPIConnector;
        /// <summary>
        /// Written inside Task.Run on a worker thread and read only after the await returns.
        /// </summary>
        private bool _isSigningSucceeded;
        /// <summary>
        /// Called by Back outside the two add-event modes and by DoClose, which the save-name
        /// control receives.
        /// </summary>
        public Action<UCViewTemplate> SetBackEvent { get; set; }

        /// <summary>
        /// Fetched once when the control is created; only SignTemplateAsync reports through it,
        /// while other methods fetch AddEventVM again from Helper.
        /// </summary>
        private AddEventVM _addEventVM = Helper.GetUserControl<AddEventVM>();

     
        
        private readonly IBL _bl;
        private readonly UCPdfViewer _uCPdfViewer;
        private readonly IPdfViewerData _pdfViewerData;
        private readonly ILogs _log;
        
        /// <summary>
        /// Passed to LoadPdfFields on every fromCacheToPdf call, so a wizard refresh reuses the
        /// value from the last LoadPdf.
        /// </summary>
        private bool _loadEmptyFields;
        UCTemplates _ucTemplates;
        UCWizard _ucWizard;

        public UCViewTemplate(ILogs log, IBL bl, IPdfViewerData pdfViewerData, UCPdfViewer uCPdfViewer, UCTemplates ucTemplates, UCSaveNewTemplateName ucSaveNewTemplateName, ISigning signingHandler, INotaryServiceAPIConnector notaryServiceAPIConnector)
        {
            InitializeComponent();
            _bl = bl;
            _uCPdfViewer = uCPdfViewer;
            _pdfViewerData = pdfViewerData;
            // Binds the injected viewer into the shared viewer-data object; every later call goes
            // through _pdfViewerData.PdfViewer, so this must happen before LoadPdf.
            _pdfViewerData.PdfViewer = _uCPdfViewer;
            _log = log;
            _ucTemplates = ucTemplates;
            _ucSaveNewTemplateName = ucSaveNewTemplateName;
            _signingHandler = signingHandler;
            _notaryServiceAPIConnector = notaryServiceAPIConnector;
            _ucWizard = Helper.GetUserControl<UCWizard>();

        }

        /// <summary>
        /// With SelectionFromAddEvent the border drops to 0, Back and OK are hidden and the viewer
        /// goes into frameProfiles. With CustomerDocumentSignature the old images are cleaned, the
        /// viewer goes into framePdfViewer and only the pad button shows. Any other mode shows OK.
        /// Errors are logged and not rethrown.
        /// </summary>
        public void LoadPdf(Template template, TemplateViewMode mode, bool clearAllFields = false, SearchTemplateSource tempSource = SearchTemplateSource.Remote)
        {
            try
            {
                _loadEmptyFields = clearAllFields;
                _mode = mode;
                txtTemplateSubtitleForCustomerSignature.Visibility = Visibility.Collapsed;
                borderViewTemplate.BorderThickness = mode == TemplateViewMode.SelectionFromAddEvent ? new Thickness(0) : new Thickness(1);
                btnBack.Visibility = mode == TemplateViewMode.SelectionFromAddEvent ? Visibility.Collapsed: Visibility.Visible;
                // All signing buttons start hidden. LoadStampsAndSignaturesByCurrentProfile,
                // sigPadClose or the customer-signature branch below reveal them again.
                btnChooseProfile.Visibility = btnCreateSignatureOnPad.Visibility = btnSignCustomerSignature.Visibility = btnSign.Visibility = Visibility.Collapsed;
                // Drops a pad signature left from a previous document so DoCustomerSign cannot
                // reuse it.
                _uCSignautePad = null;
                // default(TemplateViewMode) is the enum's zero value, so a mode left unset also
                // cleans images and uses framePdfViewer.
                if (mode == TemplateViewMode.CustomerDocumentSignature || mode == default(TemplateViewMode))
                {
                    _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
                    framePdfViewer.Visibility = Visibility.Visible;
                    framePdfViewer.Navigate(_pdfViewerData.PdfViewer);
                }
                if (mode == TemplateViewMode.CustomerDocumentSignature)
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    btnCreateSignatureOnPad.Visibility = Visibility.Visible;
                    txtTemplateSubtitle.Visibility = Visibility.Collapsed;
                    txtTemplateSubtitleForCustomerSignature.Visibility = Visibility.Visible;
                    framePdfViewer.Visibility = Visibility.Visible;
                    framePdfViewer.Navigate(_pdfViewerData.PdfViewer); 
                }
                else if (mode == TemplateViewMode.SelectionFromAddEvent)
                {
                    btnOk.Visibility = btnBack.Visibility = Visibility.Collapsed;
                    txtTemplateSubtitle.Visibility = Visibility.Collapsed;
                  frameProfiles.Visibility = Visibility.Visible;
                    frameProfiles.Navigate(_pdfViewerData.PdfViewer);
                }
                else
                {
                    btnOk.Visibility = Visibility.Visible; 
                }
                _template = template;
                templateTitle.Text = string.Empty;
                // The bytes are put in the shared Cache before fromCacheToPdf runs;
                // btnWizard_Click writes the current field values there in the same way before the
                // wizard refreshes the view.
                Cache.PdfDocument = template.FileData.Bytes;
                fromCacheToPdf(mode, tempSource); 
            }
            catch (Exception ex)
            {
                _log.Error($"View Template failed to load pdf in mode:{_mode}", ex);
            }
        }

        /// <summary>
        /// Runs the viewer's build, clean and load steps in that order. It then hosts the viewer in
        /// frameProfiles, even in CustomerDocumentSignature mode, where LoadPdf had placed it in
        /// framePdfViewer.
        /// </summary>
        private void fromCacheToPdf(TemplateViewMode mode, SearchTemplateSource tempSource = SearchTemplateSource.Remote)
        {
            _pdfViewerData.PdfViewer.BuildPdfDocumentImages();
            _pdfViewerData.PdfViewer.CleanFieldsFromUI();

            // When called from the wizard, tempSource falls back to its Remote default instead of
            // the source LoadPdf received.
            _pdfViewerData.PdfViewer.LoadPdfFields(false, _loadEmptyFields, tempSource);
            frameProfiles.Visibility = Visibility.Visible;
            frameProfiles.Navigate(_pdfViewerData.PdfViewer);
        }

        /// <summary>
        /// Brings the add-event screen back by collapsing its frameCalc and showing its OK and
        /// Return buttons. CloseCustomerSignUC does the same with Hidden and also cleans images.
        /// </summary>
        private void closeFrameFromAddEvent()
        {
            UCAddEvent ucAddEvent = Helper.GetUserControl<UCAddEvent>();
            ucAddEvent.frameCalc.Visibility = Visibility.Collapsed;
            ucAddEvent.btnOk.Visibility = ucAddEvent.btnReturn.Visibility = Visibility.Visible;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In both add-event modes Back returns to the add-event screen instead of calling
                // the host callback.
                if (_mode == TemplateViewMode.SelectionFromAddEvent || _mode == TemplateViewMode.CustomerDocumentSignature)
                {
                    closeFrameFromAddEvent();
                }
                else
                {
                    SetBackEvent.Invoke(this);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCViewTemplate: " + ex.ToString());
            }
        }

        private void DoClose()
        {
            SetBackEvent.Invoke(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Lets the save-name control trigger the host's back navigation once it is done.
                _ucSaveNewTemplateName.DoClose = DoClose;
                frameTemplateName.Navigate(_ucSaveNewTemplateName);
                frameTemplateName.Visibility = Visibility.Visible;

                // The field values are read before branching. Remote copies them into a new
                // FileData with the template's extension and leaves _template unchanged. Manually
                // overwrites _template's bytes in place and persists them through _bl.
                byte[] filledTemplateBytes = _pdfViewerData.PdfViewer.SavePdfFields();
                if (_currentSearchTemplateSource == SearchTemplateSource.Remote)
                {
                    FileData filedata = new() { Bytes = filledTemplateBytes, Extension = _template.FileData.Extension };
                    _ucSaveNewTemplateName.Init(_template, filedata);
                }
                else if (_currentSearchTemplateSource == SearchTemplateSource.Manually)
                {
                    _template.FileData.Bytes = filledTemplateBytes;
                    _bl.Templates.UpdateTemplate(_template);
                    _ucTemplates.LoadTemplatesToTable("");
                    frameTemplateName.Visibility = Visibility.Collapsed;
                    CustomMessageBox.Show("התבניות שלי", "תבנית נשמרה בהצלחה");
                    // After a manual save, the view, edit and download elements on UCTemplates are
                    // hidden and its two list buttons are shown.
                    _ucTemplates.frameTemplateView.Visibility = _ucTemplates.btnEditTemplate.Visibility =
                            _ucTemplates.btnDownloadTemplate.Visibility = Visibility.Hidden;
                    _ucTemplates.btnTemplatesReadyForSigning.Visibility = _ucTemplates.btnMyTemplates.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                _log.Error("There was an error in UCViewTEmplate: " + ex);
            }
        }
        public void SaveSearchTemplateSource(SearchTemplateSource currentSearchTemplateSource)
        {
            _currentSearchTemplateSource = currentSearchTemplateSource;
        }

        private void btnChooseProfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UCProfiles uCProfiles = Helper.GetUserControl<UCProfiles>();
                uCProfiles.LoadUI(_mode);
                frameProfiles.Visibility = Visibility.Visible;
                frameProfiles.Navigate(uCProfiles);
            }
            catch (Exception ex)
            {
                _log.Error("btnSign_Click - Error in btnSign_Click", ex);
            }

        }

        /// <summary>
        /// Stores the current field values in AddEventVM under the template id without adding
        /// images or signing.
        /// </summary>
        public void PrepareTemplate()
        {
            var templateWithFieldsValue = _pdfViewerData.PdfViewer.SavePdfFields();
            var addEventVM = Helper.GetUserControl<AddEventVM>();
            addEventVM.SaveFromByteArrayToNotaryConfirmationFileP(templateWithFieldsValue, _template.Id);
        }

        /// <summary>
        /// Collects the same images as SignTemplateAsync but sends them to PdfFileDataBeforeSigning
        /// instead of signing, then stores the result under the template id. It sets
        /// _isSigningSucceeded and shows pbStatus, and resets neither.
        /// </summary>
        public byte[] PreparePdfBeforeSigning()
        {
            var templateWithFieldsValue = _pdfViewerData.PdfViewer.SavePdfFields();
            _isSigningSucceeded = true;

            pbStatus.Visibility = Visibility.Visible;
            var signatures = new List<SignatureImageField>();
            // Both "previewPicture" and "sigImage" fields are collected, with preview pictures
            // first in the list.
            var previewPictures = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("previewPicture");
            var signaturesImages = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("sigImage");
            signatures.AddRange(previewPictures);
            signatures.AddRange(signaturesImages);

            var filledTemplateBytes = _signingHandler.PdfFileDataBeforeSigning(templateWithFieldsValue, signatures);
            var addEventVM = Helper.GetUserControl<AddEventVM>();
            addEventVM.SaveFromByteArrayToNotaryConfirmationFileP(filledTemplateBytes, _template.Id);

            return filledTemplateBytes;
        }


        /// <summary>
        /// Returns false without signing if the notary check fails. From IsNotaryActive,
        /// ArgumentException, InvalidOperationException and any other exception each log and show
        /// their own message, and a false result shows the same message as the general case. Any
        /// later exception is logged and also gives false.
        /// </summary>
        public async Task<bool> SignTemplateAsync(SignatureLocationDescription signLocation =null)
        {
            try
            {
                var log = _log;
                var notaryServiceAPIConnector = _notaryServiceAPIConnector;
                string oldRegisterationNumber = string.Empty;

                try
                {
                    if (!notaryServiceAPIConnector.IsNotaryActive(out oldRegisterationNumber))
                    {
                        CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים", true);
                        return false;
                    }
                }
                catch (ArgumentException ex)
                {
                    CustomMessageBox.Show("שגיאה", "חסר מידע על רשיון הנוטריון במסך ההגדרות", true);
                    log.Error("Failed to verify notary in Notary service", ex);
                    return false;
                }
                catch (InvalidOperationException invOpEx)
                {
                    log.Error("Failed to verify notary in Notary service", invOpEx);
                    CustomMessageBox.Show("שגיאה",
                        $"מספר רישיון הנוטריון המופיע בתעודה לא תואם\n למספר הרישיון המוזן בהגדרות", true);
                    return false;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to verify notary in Notary service", ex);
                    CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים", true);
                    return false;
                }
              

                // Field values and the image list are read on the UI thread before Task.Run; only
                // signing and storing run in the background.
                var templateWithFieldsValue = _pdfViewerData.PdfViewer.SavePdfFields();
             

                _isSigningSucceeded = true;

                pbStatus.Visibility = Visibility.Visible;
                var signatures = new List<SignatureImageField>();
                var previewPictures = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("previewPicture");
                var signaturesImages = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("sigImage");
                signatures.AddRange(previewPictures);
                signatures.AddRange(signaturesImages);
              

                // Exceptions inside the task are caught and clear the flag, so the await does not
                // throw, and the progress bar and image cleanup below run in both outcomes.
                await Task.Run(() =>
                {
                    try
                    {
                        // Uses the certificate and PIN held in Cache and stores the signed bytes
                        // in AddEventVM under the template id.
                        var filledTemplateBytes = _signingHandler.SignNew(templateWithFieldsValue, Cache.Certificate, Cache.CertificatePin, signatures);
                        var addEventVM = Helper.GetUserControl<AddEventVM>();
                        addEventVM.SaveFromByteArrayToNotaryConfirmationFileP(filledTemplateBytes, _template.Id);
                    }
                    catch (Exception ex)
                    {
                        _isSigningSucceeded = false;
                        _log.Error("Error in btnOk_Click signing process", ex);
                    }
                });
              

                //! hide progressbar and clean the signature images from the document.
                pbStatus.Visibility = Visibility.Collapsed;
                _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
            
                _addEventVM.IsSignSuccess = _isSigningSucceeded;

                return _isSigningSucceeded;
            }
            catch (Exception ex)
            {
                this._log.Error($"Error in SignTemplate\nException: {ex}");
                return false;
            }
        }

        private async void btnSign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The bool result is dropped here; SignTemplateAsync already shows its own
                // messages for a failed notary check.
                await SignTemplateAsync();
            }
            catch (Exception ex)
            {
                _log.Error("btnSign_Click - Error in btnSign_Click", ex);
            }
        }

        /// <summary>
        /// Places signature images, then stamp images, using the page-signing type and page numbers
        /// of Cache.CurrentProfile. It then shows Sign, except in SelectionFromAddEvent, and hides
        /// the profile chooser.
        /// </summary>
        public void LoadStampsAndSignaturesByCurrentProfile()
        {
            _pdfViewerData.PdfViewer.LoadSignaturesToDocument(new SignatureLocationDescription()
            {
                SignatureOnPagesLocation = Cache.CurrentProfile.SignatureImage.PageSigningType,
                SelectedPagesText = Cache.CurrentProfile.SignatureImage.PageNumbers
            });

            _pdfViewerData.PdfViewer.LoadStampsToDocument(new SignatureLocationDescription()
            {
                SignatureOnPagesLocation = Cache.CurrentProfile.StampImage.PageSigningType,
                SelectedPagesText = Cache.CurrentProfile.StampImage.PageNumbers
            });
           
            if (_mode != TemplateViewMode.SelectionFromAddEvent)
            {
                btnSign.Visibility = Visibility.Visible;
            }
            btnChooseProfile.Visibility = Visibility.Collapsed;
        }

        private void btnCreateSignatureOnPad_Click(object sender, RoutedEventArgs e)
        {
            // The pad comes from Helper, and its DoOnClose callback is overwritten on each click.
            var uCSignautePad = Helper.GetUserControl<UCSignautePad>();
            uCSignautePad.DoOnClose = sigPadClose;
            frameProfiles.Visibility = Visibility.Visible;
            frameProfiles.Navigate(uCSignautePad);
        }

        private void sigPadClose(UCSignautePad uCSignautePad)
        {
            // A rejected or missing signature only closes the frame and leaves the pad button
            // visible.
            if (uCSignautePad.SignatureIsOk && uCSignautePad.ClientSignature != null)
            {
                _uCSignautePad = uCSignautePad;
                _pdfViewerData.PdfViewer.LoadCustomerSignatureImageToDocument(uCSignautePad.ClientSignature);
                btnSignCustomerSignature.Visibility = Visibility.Visible;
                btnCreateSignatureOnPad.Visibility = Visibility.Collapsed;
            }
            frameProfiles.Visibility = Visibility.Collapsed;
        }

        private void btnSignCustomerSignature_Click(object sender, RoutedEventArgs e)
        {
            UCCustomerSignatureInEvent uCCustomerSignatureInEvent = Helper.GetUserControl<UCCustomerSignatureInEvent>();
            // Closing runs CloseCustomerSignUC, and signing calls back into DoCustomerSign with
            // the chosen certificate and password.
            uCCustomerSignatureInEvent.DoOnClose = CloseCustomerSignUC;
            uCCustomerSignatureInEvent.DoCustomerSign = DoCustomerSign;
            frameProfiles.Visibility = Visibility.Visible;
            frameProfiles.Navigate(uCCustomerSignatureInEvent);
        }

        public void CloseCustomerSignUC()
        {
            frameProfiles.Visibility = Visibility.Collapsed;
            _pdfViewerData.PdfViewer.CleanSignatureAndStampImages();
            UCAddEvent ucAddEvent = Helper.GetUserControl<UCAddEvent>();
            ucAddEvent.frameCalc.Visibility = Visibility.Hidden;
            ucAddEvent.btnOk.Visibility = ucAddEvent.btnReturn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// called after pressing sign on customer signature.
        /// </summary>
        public async void DoCustomerSign(X509Certificate2 cred, string password)
        {
            // Signs with the customer's certificate and only the pad image. The profile's sigImage
            // field and its location are reused, with its image replaced.
            byte[] templateWithFieldsValue;
            List<(SignatureImageField, StampOrSigImageSizeLocationAndPaging)> signatures;
            frameProfiles.Visibility = Visibility.Collapsed;

            if (_uCSignautePad is not null)
            {
                templateWithFieldsValue = _pdfViewerData.PdfViewer.SavePdfFields();
                signatures = new() { };

                // The field and its location are read as a pair because Sign takes a list of
                // (field, location) tuples.
                var sigImageDetails = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfField("sigImage");
                var currentSigImageLocation = _pdfViewerData.PdfViewer.GetAnySigTypeImageLocation("sigImage");
                sigImageDetails.Image = _uCSignautePad.ClientSignature; //! override the image of the current profile.
                signatures.Add((sigImageDetails, currentSigImageLocation)); // add only the customer signature

                // Only a non-null result from Sign turns the flag true.
                _isSigningSucceeded = false; //! signature status
                await Task.Run(() =>
                {
                    try
                    {
                        var filledTemplateBytes = _signingHandler.Sign(templateWithFieldsValue, cred, password, signatures);
                        _isSigningSucceeded = filledTemplateBytes is not null;
                        var addEventVM = Helper.GetUserControl<AddEventVM>();
                        // The selected attachment index picks which entry in AttachmentsP gets the
                        // signed bytes. For example, index 2 replaces
                        // AttachmentsP[2].FileData.Bytes. A null result leaves the attachment
                        // unchanged.
                        int indx = addEventVM.SelectedCustomerAttachmentIndex;
                        if (_isSigningSucceeded)
                        {
                            addEventVM.AttachmentsP[indx].FileData.Bytes = filledTemplateBytes;
                        }
                    }
                    catch (Exception ex)
                    {
                        _isSigningSucceeded = false;
                        _log.Error("Error in btnOk_Click signing process", ex);
                    }
                });

                // The screen is closed before either message, so cleanup also happens on failure.
                CloseCustomerSignUC();
                if (!_isSigningSucceeded)
                {
                    CustomMessageBox.Show("חתימת מסמך", "בעיה בזמן חתימת המסמך", true);
                }
                else
                {
                    CustomMessageBox.Show("נחתם בהצלחה", "המסמך נחתם בהצלחה, באמצעות\nתעודת לקוח\nזכור להכניס את הטוקן/כרטיס הנוטריון בחזרה.");
                }
            }
            else
            {
                CustomMessageBox.Show("מסמך לא נחתם", "המסמך לא נחתם דיגיטלית בעזרת תעודת לקוח", true);
            }
        }

        private void btnWizard_Click(object sender, RoutedEventArgs e)
        {
            // Current field values go into Cache, and UpdatePdfView lets the wizard rebuild the
            // viewer from them with the current mode.
            Cache.PdfDocument = _pdfViewerData.PdfViewer.SavePdfFields();
            var ucWizard = Helper.GetUserControl<UCWizard>();
            ucWizard.UpdatePdfView = () => fromCacheToPdf(_mode);
            ucWizard.Init();
            var window = new Window()
            {
                Title = "אשף מילוי",
                Content = ucWizard,
                Background = Brushes.LightSkyBlue,
            };

            // ShowDialog blocks until the wizard window closes.
            window.ShowDialog();
            // The wizard is one shared instance: the closed window lets go of it, so it can open again.
            window.Content = null;
        }
    }
}
