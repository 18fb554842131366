/*
 * Runs the final signing step of adding an event. Stage1 merges the event's content and can load a
 * fresh PDF plus the profile's stamps and signatures into the template viewer. It then shows that
 * viewer inside UCAddEvent's frame so the signature can be placed. Stage2 checks the license and
 * asks for confirmation. stage2Action then signs, checks that the result carries a signature,
 * charges one document to the license, records the event in the notary book and opens the new
 * record there. Every path that stops without signing steps addEventVM.PageNum back by one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.ViewModel;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.Models;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC6Signing.xaml
    /// </summary>
    public partial class UC6Signing : UserControl
    {
        ILogs _log;
        IBL _bl;
        ILMS _lms;
        ISigningValidation _signingValidation;
        IValidator _validator;

        /// <summary>
        /// Both come from Helper.GetUserControl, so this template viewer is the one Stage1
        /// navigates UCAddEvent's frame to and the one SavePdfToVM prepares.
        /// </summary>
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();
        private UCViewTemplate ucViewTemplate = Helper.GetUserControl<UCViewTemplate>();

        /// <summary>
        /// Set by cancelAction when the confirmation box is cancelled; Stage2 clears it before
        /// showing the box and reads it after Show returns.
        /// </summary>
        bool _signCancelled;
        public UC6Signing(
            ILogs log,
            IBL bl,
            ILMS lms,
            ISigningValidation signingValidation,
            IValidator validator
            )
        {
            InitializeComponent();

            _log = log;
            _bl = bl;
            _lms = lms;
            _signingValidation = signingValidation;
            _validator = validator;

            this._signCancelled = false;

        }

        public void SavePdfToVM()
        {
            ucViewTemplate.PreparePdfBeforeSigning();
        }

        public void Stage1(bool initNewPdf)
        {
            // Merging runs on every call, but the PDF is reloaded only when initNewPdf is true;
            // with false the viewer keeps the PDF already loaded.
            addEventVM.ConcatenateAll();
            if (initNewPdf)
            {
                ucViewTemplate.LoadPdf(addEventVM.TemplateP, TemplateViewMode.SelectionFromAddEvent, false, addEventVM.TempSourceP);
            }

            UCAddEvent u = Helper.GetUserControl<UCAddEvent>();
            // Radio-button handling is switched off while the controls are set up and back on at
            // the end, so changes made in between are flagged as not to be processed.
            addEventVM.CanProcessClickOnRadioButtonEvent = false;

            u.btnOk.Content = "חתום";
            u.btnReturn.Visibility = Visibility.Visible;

            secondaryTitle.Text = "יש למקם את החתימה במידה שהיא אינה במקום הרצוי";

            if (initNewPdf)
            {
                // Stamps and signatures from the current profile load only along with a new PDF,
                // and the page-selection controls are then set from the same profile.
                ucViewTemplate.LoadStampsAndSignaturesByCurrentProfile();
                u.InitStampAndSigPageSelectionFromProfile();
            }

            u.spSumIncludesVAT.Visibility = Visibility.Visible;
            u.gridSigLocation.Visibility = Visibility.Visible;
            u.framePdf.Visibility = Visibility.Visible;
            ucViewTemplate.framePdfViewer.Visibility = Visibility.Visible;

            u.framePdf.Navigate(ucViewTemplate);
            addEventVM.CanProcessClickOnRadioButtonEvent = true;

        }

        private async void stage2Action()
        {
            UCAddEvent ucAddEvent = Helper.GetUserControl<UCAddEvent>();

            (SignatureLocationType, string) res = ucAddEvent.GetSignatureSelectedType();
            // GetSignatureSelectedType returns the location type and the page text entered by the
            // user; both go into the description passed to the signer.
            SignatureLocationDescription signatureLocationDesc = new SignatureLocationDescription
            {
                SignatureOnPagesLocation = res.Item1,
                SelectedPagesText = res.Item2
            };

            // Only a SelectedPages choice has page text to check. ValidatePagesFormat signals a
            // bad format by throwing, and the step then aborts with PageNum stepped back before
            // any signing.
            if (res.Item1 == SignatureLocationType.SelectedPages)
            {
                try
                {
                    _validator.ValidatePagesFormat(res.Item2);
                }
                catch (Exception e)
                {
                    addEventVM.PageNum -= 1;
                    CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "העמודים בבחירת העמודים אינה לפי הפורמט לדוגמא 1,2,5..",
                        true);
                    _log.Error($"Error in UC6Signing: {e}");
                    return;
                }
            }

            // The wait cursor set here is cleared again on each of the three branches below.
            Mouse.OverrideCursor = Cursors.Wait;
            addEventVM.IsSignSuccess = await ucViewTemplate.SignTemplateAsync(signatureLocationDesc);

            // VerifyPDF takes the signed confirmation file as a Base64 string. Only a signed file
            // is checked; a failed check stops here, so PageNum is decremented once.
            string base64Res = Convert.ToBase64String(addEventVM.NotaryConfirmationFileP.Bytes);
            if (addEventVM.IsSignSuccess && _signingValidation.VerifyPDF(base64Res).NumberOfSigntures == 0)
            {
                Mouse.OverrideCursor = null;
                // Change to default
                ucAddEvent.btnOk.Content = "חתום";
                addEventVM.PageNum -= 1;
                CustomMessageBox.Show("וידוא חתימה", "בעיה בוידוא חתימת המסמך", true);
                return;
            }

            if (addEventVM.IsSignSuccess)
            {
                ucAddEvent.btnSaveAsDraft.Visibility = Visibility.Collapsed;

                // A signed and verified document charges one document to the license count that
                // Stage2 checks.
                _lms.UpdateNumberOfDocuments(1);

                Mouse.OverrideCursor = null;

                addEventVM.AddToNotaryBook();

                // Invoked directly with null sender and event arguments, as if the OK button had
                // been clicked.
                ucAddEvent.btnOk_OnClick(null, null);
                
                frameTemplate.Visibility = Visibility.Collapsed;
                ucAddEvent.framePdf.Visibility = Visibility.Hidden;
                ucAddEvent.gridSigLocation.Visibility = Visibility.Hidden;
                ucAddEvent.spSumIncludesVAT.Visibility = Visibility.Hidden;
                addEventVM.CloseFrame();

                CustomMessageBox.Show("נחתם בהצלחה", "המסמך נחתם בהצלחה, באמצעות\nתעודה מאושרת של קומסיין",
                    false);

                // Clearing InProcess lets the block below open the notary book.
                addEventVM.InProcess = false;
                
            }
            else
            {
                Mouse.OverrideCursor = null;
                // Change to default
                ucAddEvent.btnOk.Content = "חתום";
                addEventVM.PageNum -= 1;
                CustomMessageBox.Show("חתימת מסמך", "בעיה בזמן חתימת המסמך", true);

            }


            if (!addEventVM.InProcess)
            {
                MainWindow window = Helper.GetUserControl<MainWindow>();
                // Navigation runs only when the main window contains an element named
                // btnNotaryBook.
                if (window.FindName("btnNotaryBook") as Button != null)
                {

                    // A fresh search model of the matching type is cached before the notary book
                    // is activated, so the book opens on either the will list or the general book.
                    if (addEventVM.IsWill)
                        Cache.WillSearchModel = new NotarySearchModel(NotaryDataType.Will);
                    else
                        Cache.NotarySearchModel = new NotarySearchModel(NotaryDataType.NotaryBook);

                    window.ActivateNotaryBookFromAddEvent();

                    UCNotaryBook uc = Helper.GetUserControl<UCNotaryBook>();
                    var dgWillNotebook = (DataGrid)uc.FindName("dgWillNotebook");
                    var dgNotaryBook = (DataGrid)uc.FindName("dgNotaryBook");
                    var frameEventView = (Frame)uc.FindName("frameEventView");

                    NotaryRecord lNotaryRecord;
                    // The first row of the matching grid is taken as the record to show, and it is
                    // opened in the record viewer inside the notary book's frame.
                    if (addEventVM.IsWill)
                        lNotaryRecord = dgWillNotebook.Items[0] as NotaryRecord;
                    else
                        lNotaryRecord = dgNotaryBook.Items[0] as NotaryRecord;



                    frameEventView.Visibility = Visibility.Visible;
                    UCNotaryRecordViewer ucViewer = Helper.GetUserControl<UCNotaryRecordViewer>();
                    ucViewer.Init(lNotaryRecord, true);
                    frameEventView.Navigate(ucViewer);
                }
            }
        }

        #region Signing
        private void cancelAction()
        {

            this._signCancelled = true;

        }

        public void Stage2()
        {
            // A license whose ExpirationDate is not after DateTime.MinValue is refused as expired
            // or invalid. Otherwise signing is blocked only when used documents equal the total:
            // 100 used of 100 stops here, while 99 of 100 continues.
            ArchiveAndSigningLicense alicense = _lms.LoadLicenseInfoWithProperties();

            if (alicense.ExpirationDate > DateTime.MinValue)
            {
                if (alicense.NumberOfDocumentsUsed == alicense.NumberOfDocumentsTotal)
                {
                    addEventVM.PageNum -= 1;
                    CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "מספר החתימות שהוקצה ללקוח/ה נוצל במלואו",
                        true);
                    return;
                }
            }
            else
            {
                addEventVM.PageNum -= 1;
                CustomMessageBox.Show("לא ניתן לבצע חיתום מסמכים", "רישיון פג תוקף או אינו חוקי", true);
                return;
            }
            // Reset before each confirmation so a cancel from an earlier attempt does not carry
            // over.
            this._signCancelled = false;

            CustomMessageBoxOKCancel.Show("חתום", "האם אתה בטוח?", false, null, cancelAction, "אישור", "ביטול");
            
            // If cancelAction ran while the box was shown, signing is skipped and PageNum is
            // stepped back. Otherwise stage2Action starts and is not awaited, since it returns
            // void.
            if (!_signCancelled)
            {
                stage2Action();
            }
            else
            {
                addEventVM.PageNum -= 1;
            }
        }

        #endregion
    }
}
