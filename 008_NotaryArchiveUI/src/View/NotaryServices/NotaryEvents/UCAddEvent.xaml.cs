/*
 * Runs a six-stage wizard for adding or updating a notary event. A PageNum counter on AddEventVM
 * picks which stage page and title image are shown. The Next, Back, Cancel, draft and
 * save-and-print handlers move that counter and switch buttons and panels on or off. Stage pages,
 * the view model and other controls all come from Helper.GetUserControl, and the stage 6 signing
 * page is driven through its Stage1, Stage2 and SavePdfToVM calls. Save-and-print writes an
 * unflattened and a flattened copy of the viewer's PDF, with stamp and signature image fields, and
 * prints the flattened one. The stamp and signature location controls take their defaults from the
 * cached profile and pass each choice to the PDF viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BL;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using Microsoft.Win32;
using NotaryArchiveUI.Models;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent;
using NotaryArchiveUI.View.NotaryServices.PDF;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents
{
    /// <summary>
    /// Interaction logic for UCAddEvent.xaml
    /// </summary>
    public partial class UCAddEvent : UserControl
    {
        #region Fields

        /// <summary>
        /// Assigned in the constructor; every handler's catch block writes to it.
        /// </summary>
        private ILogs _log;
        /// <summary>
        /// Shared wizard state: PageNum (1-based stage), the draft flag and name, and ErrorTextP
        /// for messages; every handler reads or moves PageNum on this instance.
        /// </summary>
        private AddEventVM _addEventVM = Helper.GetUserControl<AddEventVM>();
        /// <summary>
        /// One title image per stage, read at index PageNum - 1, so it must keep the same count and
        /// order as eventStagePages.
        /// </summary>
        private List<BitmapImage> titleImages;
        /// <summary>
        /// Stage pages in wizard order; index PageNum - 1 picks the page, so index 2
        /// (UC3Attachments) is stage 3.
        /// </summary>
        private List<UserControl> eventStagePages;
        /// <summary>
        /// The constructor points its PdfViewer at _uCPdfViewer; the radio handlers read TotalPages
        /// from it and place stamps and signatures through it.
        /// </summary>
        private readonly IPdfViewerData _pdfViewerData;
        private readonly UCPdfViewer _uCPdfViewer;
        /// <summary>
        /// Used only by save-and-print to build the PDF bytes with stamp and signature fields
        /// before signing.
        /// </summary>
        private readonly ISigning _signingHandler;
        private readonly IPdf _pdfHandler;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the injected services, binds the grid to the view model, opens stage 1 and builds
        /// the image and page lists. An exception is only logged, so later members may then find
        /// titleImages or eventStagePages null.
        /// </summary>
        public UCAddEvent(ILogs log, UCPdfViewer uCPdfViewer, IPdfViewerData pdfViewerData,ISigning signingHandler,IPdf pdfHandler)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _uCPdfViewer = uCPdfViewer;
                _pdfViewerData = pdfViewerData;
                // Handlers below reach the viewer only through _pdfViewerData.PdfViewer, and the
                // radio handlers return early while it is null.
                _pdfViewerData.PdfViewer = _uCPdfViewer;
                _signingHandler = signingHandler;
                _pdfHandler = pdfHandler;

                gridAddEvent.DataContext = Helper.GetUserControl<AddEventVM>();

                // Shows stage 1 at once, before InitAddEvent has set any view model state.
                frameAddEvent.Navigate(Helper.GetUserControl<UC1OpenEvent>());
                titleImages = new List<BitmapImage>
                {
                    new BitmapImage(new Uri("/Images/img-event-1.png", UriKind.Relative)),
                    new BitmapImage(new Uri("/Images/img-event-2.png", UriKind.Relative)),
                    new BitmapImage(new Uri("/Images/img-event-3.png", UriKind.Relative)),
                    new BitmapImage(new Uri("/Images/img-event-4.png", UriKind.Relative)),
                    new BitmapImage(new Uri("/Images/img-event-5.png", UriKind.Relative)),
                    new BitmapImage(new Uri("/Images/img-event-6.png", UriKind.Relative))
                };
                if (eventStagePages == null)
                {
                    eventStagePages = new List<UserControl>
                    {
                        Helper.GetUserControl<UC1OpenEvent>(), Helper.GetUserControl<UC2Identification>(),
                        Helper.GetUserControl<UC3Attachments>(), Helper.GetUserControl<UC4Appendices>(),
                        Helper.GetUserControl<UC5NotaryConfirmation>(), Helper.GetUserControl<UC6Signing>()
                    };
                }
            }
            catch (Exception e)
            {
                _log.Error($"Something went wrong in add event constructor: {e}");
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Resets the wizard for a new event (isDraft false) or for editing a draft. It pushes the
        /// flag and name into the view model, restores the title and button texts, re-initialises
        /// stages 1 and 2, and hides the draft popup, PDF frame and signing panels.
        /// </summary>
        public void InitAddEvent(bool isDraft,string eventName)
        {
            _addEventVM.IsDraftP = isDraft;
            _addEventVM.EventNameP = eventName;
            _addEventVM.Init(false);
            // Title text depends on the draft flag; the draft button's Tag below switches the same
            // way.
            txtTitle.Text = isDraft ? "עדכון אירוע" : "הוספת אירוע חדש";
            // Return is made visible with the others and then hidden below, so it starts hidden on
            // stage 1, while its alignment is still reset to Stretch.
            btnSaveAsDraft.Visibility = btnOk.Visibility = btnReturn.Visibility = Visibility.Visible;
            btnSaveAsDraft.Tag = isDraft ? "עדכון טיוטה" : "שמירה כטיוטה";
            btnReturn.HorizontalAlignment = HorizontalAlignment.Stretch;
            btnOk.Content = "הבא";
            btnSaveAsFileAndPrint.Visibility = Visibility.Collapsed;
            btnReturn.Visibility = Visibility.Hidden;
            ((UC1OpenEvent)eventStagePages[0]).Init();
            ((UC2Identification)eventStagePages[1]).Init();
            // Closes any draft-name popup left open by an earlier run.
            frameDraftPopup.Visibility = Visibility.Hidden;
            // The signing page's template frame starts hidden on every run.
            Helper.GetUserControl<UC6Signing>().frameTemplate.Visibility = Visibility.Hidden;
            framePdf.Visibility = Visibility.Collapsed;
            gridSigLocation.Visibility = Visibility.Collapsed;
            spSumIncludesVAT.Visibility = Visibility.Collapsed;
            // Shows the page for whatever PageNum the view model holds after Init; a value outside
            // 1..6 is caught and logged there.
            navigateToPageNum();
        }

        /// <summary>
        /// Moves forward one stage after validation, running stage-specific work first. The counter
        /// runs up to 8, but only values 1..6 have a page, so past stage 6 the signing page stays
        /// on screen while Stage2 and later steps run.
        /// </summary>
        public void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Resets btnOk's caption to the same text InitAddEvent gives it on every press below
            // stage 6.
            if (_addEventVM.PageNum < 6)
            {
                btnOk.Content = "הבא";
            }
            try
            {
                // Validation reports failure by throwing; the catch blocks put the message in
                // ErrorTextP, and PageNum stays unchanged because the increment below is skipped.
                _addEventVM.IsInfoValid();
                // Clears any message left by an earlier failed press once validation passes.
                _addEventVM.ErrorTextP = "";
                // This runs after validation, so the back button appears on stage 1 only when
                // the move forward goes ahead.
                if (_addEventVM.PageNum == 1)
                {
                    btnReturn.Visibility = Visibility.Visible;
                }
                // Stage work runs before the increment, so the case value is the stage being left.
                switch (_addEventVM.PageNum)
                {
                    case 1:
                        // For this confirmation type stage 2 is skipped: PageNum 1 becomes 2 here
                        // and 3 after the increment, so UC3Attachments (index 2) is shown.
                        if (_addEventVM.ConfirmationTypeP == "אישור נכונות תרגום")
                        {
                            _addEventVM.PageNum += 1;
                        }
                        break;
                    // Leaving stage 5 for 6 shows the save-and-print button and starts the signing
                    // page's first step.
                    case 5:
                        btnSaveAsFileAndPrint.Visibility = Visibility.Visible;
                        Helper.GetUserControl<UC6Signing>().Stage1(true);
                        break;
                    // Leaving stage 6: PageNum becomes 7 below without navigating, so the signing
                    // page stays visible while Stage2 runs.
                    case 6:
                        Helper.GetUserControl<UC6Signing>().Stage2();
                        break;
                }

                // Caps the counter at 8. Examples: 5→6 navigates; 6→7 and 7→8 do not; at 8 further
                // presses still validate but do not move.
                if (_addEventVM.PageNum < 8)
                {
                    _addEventVM.PageNum++;
                    if (_addEventVM.PageNum < 7)
                    {
                        navigateToPageNum();
                    }
                }
            }
            catch (InvalidOperationException exception)
            {
                _log.Error($"Invalid input while pressing the next button in add event process: {exception}");
                _addEventVM.ErrorTextP = exception.Message;
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while pressing the next button in add event process: {exception}");
                _addEventVM.ErrorTextP = exception.Message;
            }
        }

        /// <summary>
        /// Steps back one stage and undoes what leaving that stage set up. Navigation happens only
        /// when the new PageNum is below 6, so stepping back from 7 to 6 keeps the current view.
        /// </summary>
        public void btnReturn_OnClick(object sender, RoutedEventArgs e)
        {
            var vm = _addEventVM;
            vm.ErrorTextP = "";
            btnOk.Content = "הבא";
            try
            {
                switch (vm.PageNum)
                {
                    // Returning to stage 1, where back has nowhere to go, so the button is hidden.
                    case 2:
                        btnReturn.Visibility = Visibility.Hidden;
                        break;
                    // Mirrors the forward skip: for this confirmation type PageNum 3 drops to 2
                    // here and to 1 below, skipping stage 2.
                    case 3:
                        if (_addEventVM.ConfirmationTypeP == "אישור נכונות תרגום")
                        {
                            vm.PageNum -= 1;
                        }
                        break;
                    // Leaving the signing stage drops the confirmation file name and hides the PDF
                    // frame and signing panels.
                    case 6:
                        vm.NotaryConfirmationFileNameP = "";
                        framePdf.Visibility = Visibility.Collapsed;
                        gridSigLocation.Visibility = Visibility.Collapsed;
                        spSumIncludesVAT.Visibility = Visibility.Collapsed;
                        break;
                }

                vm.PageNum -= 1;
                // Below stage 6 the save-and-print button is not used, so it is collapsed before
                // navigating; e.g. 6→5 shows UC5NotaryConfirmation (index 4).
                if (vm.PageNum < 6)
                {
                    btnSaveAsFileAndPrint.Visibility = Visibility.Collapsed;
                    navigateToPageNum();
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while pressing the back button in add event process: {exception}");
            }
        }

        /// <summary>
        /// Abandons the wizard: clears the error and the signing panels, marks the view model as no
        /// longer in process, hides the events frame and sets PageNum back to 1. It does not
        /// navigate; the frame keeps its last page until InitAddEvent runs.
        /// </summary>
        public void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            var vm = _addEventVM;
            vm.ErrorTextP = "";
            btnOk.Content = "הבא";
            btnSaveAsFileAndPrint.Visibility = Visibility.Collapsed;
            try
            {
                if (vm.PageNum == 6)
                {
                    vm.NotaryConfirmationFileNameP = "";
                    framePdf.Visibility = Visibility.Collapsed;
                    gridSigLocation.Visibility = Visibility.Collapsed;
                    spSumIncludesVAT.Visibility = Visibility.Collapsed;
                }
                // InProcess is cleared before the host frame is hidden, so the view model is no
                // longer marked as in process once the wizard is gone.
                _addEventVM.InProcess = false;
                Helper.GetUserControl<UCEvents>().frameEvents.Visibility = Visibility.Hidden;
                vm.PageNum = 1;
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while pressing the cancel button in add event process: {exception}");
            }
        }

        /// <summary>
        /// Syncs the title image and the framed page with PageNum using index PageNum - 1 into both
        /// six-item lists; a PageNum outside 1..6 throws, and the error is only logged, leaving the
        /// old page shown.
        /// </summary>
        private void navigateToPageNum()
        {
            try
            {
                imgTitleToggler.Source = titleImages[_addEventVM.PageNum - 1]; 
                frameAddEvent.Navigate(eventStagePages[_addEventVM.PageNum - 1]);
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong while navigating in add event process: {exception}");
            }
        }

        /// <summary>
        /// Switches the bottom buttons between normal layout (Next shown with its default text,
        /// Return stretched) and a layout with Next hidden and Return aligned left.
        /// </summary>
        private void setView(bool isNormal)//(bottom buttons)
        {
            if (isNormal)
            {
                btnOk.Visibility = Visibility.Visible;
                btnReturn.HorizontalAlignment = HorizontalAlignment.Stretch;
                btnOk.Content = "הבא";
            }
            else
            {
                btnOk.Visibility = Visibility.Hidden;
                btnReturn.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Saves the current input as a draft after the same validation Next uses. On stage 6 it
        /// first leaves print-preview mode if active and copies the signed PDF into the view model.
        /// An existing draft is updated directly; a new one opens the name popup.
        /// </summary>
        private void btnSaveAsDraft_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _addEventVM.IsInfoValid();
                setView(true);
                if (_addEventVM.PageNum == 6)
                {
                    // This Tag text is the one set after a successful save-and-print; calling the
                    // handler while it is set runs its else branch, which restores the signing
                    // panels before the PDF is copied.
                    if (btnSaveAsFileAndPrint.Tag.ToString() == "חזרה")
                    {
                        btnSaveAsFileAndPrint_OnClick(sender, e);
                    }

                    // Copies the PDF from the signing page into the view model so the draft
                    // includes it.
                    Helper.GetUserControl<UC6Signing>().SavePdfToVM();
                }

                // Draft flag comes from InitAddEvent; only new events need a name.
                if (_addEventVM.IsDraftP)
                {
                    _addEventVM.AddAsDraft();
                }
                else
                {
                    // Clears the name box and gives it focus before showing the popup, so a name
                    // from an earlier draft is not reused.
                    UCAddDraftPopup draft = Helper.GetUserControl<UCAddDraftPopup>();
                    frameDraftPopup.Visibility = Visibility.Visible;
                    draft.tbDraftName.Text = "";
                    draft.tbDraftName.Focus();
                    frameDraftPopup.Navigate(draft);
                }
            }
            catch (InvalidOperationException exception)
            {
                _log.Error("invalid input : " + exception);
                _addEventVM.ErrorTextP = exception.Message;
            }
            catch (Exception exception)
            {
                // Errors other than invalid input are logged and shown through ErrorTextP.
                _log.Error("Failed saving event as draft: " + exception);
                _addEventVM.ErrorTextP = exception.Message;
            }
        }

        /// <summary>
        /// Toggles by its Tag between two states. In the first it asks for a target file, writes an
        /// unflattened PDF and a flattened copy, shows the print view of the flattened copy and
        /// switches the Tag. In the other it closes the print view, restores the signing panels and
        /// Tag, and reruns the signing page's Stage1(false).
        /// </summary>
        private void btnSaveAsFileAndPrint_OnClick(object sender, RoutedEventArgs e)
        {
            if (btnSaveAsFileAndPrint.Tag.ToString() == "שמירה והדפסה")
            {
                // These reads run before the try block below.
                var filledPdfBytes = _pdfViewerData.PdfViewer.SavePdfFields();
                List<SignatureImageField> stampsAndSigsFields = new List<SignatureImageField>();
                // Stamp fields come first in the combined list and signature fields after, each
                // built from the viewer's image fields under the given name.
                List<SignatureImageField> stampPdfFields = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("previewPicture");
                List<SignatureImageField> signaturePdfFields = _pdfViewerData.PdfViewer.BuildStampOrSigImagePdfFields("sigImage");
                stampsAndSigsFields.AddRange(stampPdfFields);
                stampsAndSigsFields.AddRange(signaturePdfFields);
              
                try
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "Pdf Files|*.pdf";
                    dlg.Title = "Save an PDF File";
                    string fileFlatNameWithExtension;
                    // If the dialog is cancelled the method returns, leaving the view and Tag
                    // unchanged.
                    if (dlg.ShowDialog() == true)
                    {
                        // Adds the stamp and signature image fields to the filled bytes; this
                        // result is written unflattened and also loaded for flattening.
                        var pdfBytesBeforeSigning = _signingHandler.PdfFileDataBeforeSigning(filledPdfBytes, stampsAndSigsFields);
                        _pdfHandler.Load(pdfBytesBeforeSigning);
                        // Flattening turns form fields into fixed page content in the copy saved
                        // from _pdfHandler.
                        _pdfHandler.FlattenAllFields();
                        var flattenedBytes = _pdfHandler.Save();

                        //save the flattened file and the original file
                        var fileNameWithExtension = dlg.FileName;
                        // The check is case-sensitive: "deed.PDF" fails it and becomes "deed.pdf",
                        // and a name with no extension gets ".pdf".
                        if (Path.GetExtension(fileNameWithExtension) != ".pdf")
                            fileNameWithExtension = Path.ChangeExtension(fileNameWithExtension, ".pdf");

                        // Builds the sibling path for the flattened copy, e.g. C:\Docs\deed.pdf
                        // gives C:\Docs\deed_flattened.pdf.
                        fileFlatNameWithExtension = Path.GetDirectoryName(fileNameWithExtension) + "\\" + Path.GetFileNameWithoutExtension(fileNameWithExtension) + "_flattened" + Path.GetExtension(fileNameWithExtension);
                        // File.Delete does not throw when the file is absent, so this clears only
                        // an existing copy.
                        File.Delete(fileFlatNameWithExtension);


                        // Writes the copy with stamp and signature fields still as fields; the
                        // next line writes the flattened one.
                        File.WriteAllBytes(fileNameWithExtension, pdfBytesBeforeSigning);
                        File.WriteAllBytes(fileFlatNameWithExtension, flattenedBytes);
                    }
                    else
                        return;
                    // Hides the signing panels and wizard buttons while the print view covers the
                    // stage.
                    gridSigLocation.Visibility = Visibility.Collapsed;
                    spSumIncludesVAT.Visibility = Visibility.Collapsed;
                    eventControlButtons.Visibility = Visibility.Collapsed;
                    var printCtl = Helper.GetUserControl<UCPdfViewer>();

                    framePdf.Visibility = Visibility.Visible;
                    framePdf.Navigate(printCtl);
                    // Prints the flattened copy just written, not the unflattened one.
                    printCtl.PrintSignedDocument(fileFlatNameWithExtension);
                    // From now on this button, and the draft button on stage 6, will run the else
                    // branch to return.
                    btnSaveAsFileAndPrint.Tag = "חזרה";
                }
                catch (Exception exception)
                {
                    // Errors after the dialog opens are logged and shown in a message box; Tag and
                    // panels keep their previous state.
                    _log.Error("Error in btnSaveAsFileAndPrint_OnClick", exception);
                    CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message, true, null);
                }
            }
            else
            {
                // Return from the print view: the panels and buttons hidden above are shown again
                // before the print view is cancelled.
                gridSigLocation.Visibility = Visibility.Visible;
                spSumIncludesVAT.Visibility = Visibility.Visible;
                eventControlButtons.Visibility = Visibility.Visible;
                Helper.GetUserControl<UCPdfViewer>().CancelPrintSignedDocument();

                btnSaveAsFileAndPrint.Tag = "שמירה והדפסה";
                // Restarts the signing page's first step with false, unlike the true passed when
                // entering stage 6.
                Helper.GetUserControl<UC6Signing>().Stage1(false);
            }
        }
        #region stamp&sign location

        /// <summary>
        /// Sets the stamp and signature location radios from the cached profile, one switch per
        /// image. A fixed-location type clears its page box; SelectedPages copies the profile's
        /// page numbers and disables the box. The Checked handlers below, which compare sender with
        /// these radios, act only when PdfViewer is set and CanProcessClickOnRadioButtonEvent is
        /// true.
        /// </summary>
        public void InitStampAndSigPageSelectionFromProfile()
        {
            switch (Cache.CurrentProfile.StampImage.PageSigningType)
            {
                case SignatureLocationType.AllPages:
                    rbStampInAllPages.IsChecked = true;
                    tbStampInPages.Text = "";
                    break;
                case SignatureLocationType.FirstAndLastPages:
                    rbStampFirstLastPages.IsChecked = true;
                    tbStampInPages.Text = "";
                    break;
                case SignatureLocationType.FirstPage:
                    rbStampFirstPage.IsChecked = true;
                    tbStampInPages.Text = "";
                    break;
                case SignatureLocationType.LastPage:
                    rbStampLastPage.IsChecked = true;
                    tbStampInPages.Text = "";
                    break;
                case SignatureLocationType.SelectedPages:
                    rbStampInPages.IsChecked = true;
                    tbStampInPages.Text = Cache.CurrentProfile.StampImage.PageNumbers;
                    // Disabled matches the state the page box is left in after a selection is
                    // confirmed by the PreviewMouseLeftButtonDown handler.
                    tbStampInPages.IsEnabled = false;
                    break;
            }

            switch (Cache.CurrentProfile.SignatureImage.PageSigningType)
            {
                case SignatureLocationType.AllPages:
                    rbSigInAllPages.IsChecked = true;
                    tbSigInPages.Text = "";
                    break;
                case SignatureLocationType.FirstAndLastPages:
                    rbSigFirstLastPages.IsChecked = true;
                    tbSigInPages.Text = "";
                    break;
                case SignatureLocationType.FirstPage:
                    rbSigFirstPage.IsChecked = true;
                    tbSigInPages.Text = "";
                    break;
                case SignatureLocationType.LastPage:
                    rbSigLastPage.IsChecked = true;
                    tbSigInPages.Text = "";
                    break;
                case SignatureLocationType.SelectedPages:
                    rbSigInPages.IsChecked = true;
                    tbSigInPages.Text = Cache.CurrentProfile.SignatureImage.PageNumbers;
                    tbSigInPages.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Reads only the stamp radios, in the order shown, and returns the first checked one; the
        /// page text is returned untrimmed, and only for SelectedPages. For example, rbStampInPages
        /// checked with "1,3" gives (SelectedPages, "1,3").
        /// </summary>
        public (SignatureLocationType type, string pages) GetSignatureSelectedType()
        {
            if (rbStampFirstPage.IsChecked == true)
                return (SignatureLocationType.FirstPage, "");
            if (rbStampLastPage.IsChecked == true)
                return (SignatureLocationType.LastPage, "");
            if (rbStampInPages.IsChecked == true)
                return (SignatureLocationType.SelectedPages, tbStampInPages.Text);
            if (rbStampInAllPages.IsChecked == true)
                return (SignatureLocationType.AllPages, "");
            if (rbStampFirstLastPages.IsChecked == true)
                return (SignatureLocationType.FirstAndLastPages, "");
            // With no stamp radio checked the result falls back to AllPages with empty page text.
            return (SignatureLocationType.AllPages, "");
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the layout space, so the panel does not shift when the
        /// other image's options are shown.
        /// </summary>
        private void hideStampPagination()
        {
            spStampInAllPages.Visibility = Visibility.Hidden;
            spStampInPages.Visibility = Visibility.Hidden;
            spStampLastPage.Visibility = Visibility.Hidden;
            spStampFirstPage.Visibility = Visibility.Hidden;
            spStampFirstLastPages.Visibility = Visibility.Hidden;
            tbStampInPages.Visibility = Visibility.Hidden;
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

        private void hideSignaturePagination()
        {
            spSigInPages.Visibility = Visibility.Hidden;
            spSigInAllPages.Visibility = Visibility.Hidden;
            spSigLastPage.Visibility = Visibility.Hidden;
            spSigFirstPage.Visibility = Visibility.Hidden;
            spSigFirstLastPages.Visibility = Visibility.Hidden;
            tbSigInPages.Visibility = Visibility.Hidden;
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
        /// Acts as a tab switch: shows the stamp options, hides the signature ones and marks the
        /// stamp box as active with a white background.
        /// </summary>
        private void txtStampTitle_Click(object sender, RoutedEventArgs e)
        {
            showStampPagination();
            hideSignaturePagination();
            borderSignature.Background = System.Windows.Media.Brushes.LightGray;
            borderStamp.Background = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// Reverse of the stamp tab: signature options shown, stamp options hidden, signature box
        /// white.
        /// </summary>
        private void txtSignatureTitle_Click(object sender, RoutedEventArgs e)
        {
            showSignaturePagination();
            hideStampPagination();
            borderSignature.Background = System.Windows.Media.Brushes.White;
            borderStamp.Background = System.Windows.Media.Brushes.LightGray;
        }

        /// <summary>
        /// Moves stamps to a fixed page pattern when one of the four fixed-location radios is
        /// checked. rbStampInPages matches no branch here; its placement is done in
        /// rbStampInPages_PreviewMouseLeftButtonDown.
        /// </summary>
        private void docStampRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (_pdfViewerData.PdfViewer == null || _addEventVM.CanProcessClickOnRadioButtonEvent == false)
                return;
            var radioButton = (RadioButton)sender;
            // Unlocks the page box that a confirmed page selection disabled, since a fixed pattern
            // is now chosen.
            tbStampInPages.IsEnabled = true;
            if (radioButton == rbStampInAllPages)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.AllPages
                }, true);
            else if (radioButton == rbStampFirstLastPages)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages
                }, true);
            else if (radioButton == rbStampFirstPage)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.FirstPage
                }, true);
            else if (radioButton == rbStampLastPage)
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.LastPage
                }, true);
        }

        /// <summary>
        /// Signature counterpart of docStampRadioButton_Checked, with the same guard and the same
        /// four fixed patterns; rbSigInPages is handled by its preview handler.
        /// </summary>
        private void docSignRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (_pdfViewerData.PdfViewer == null || _addEventVM.CanProcessClickOnRadioButtonEvent == false)
                return;

            var radioButton = (RadioButton)sender;
            tbSigInPages.IsEnabled = true;
            if (radioButton == rbSigInAllPages)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.AllPages
                }, true);
            else if (radioButton == rbSigFirstLastPages)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages
                }, true);
            else if (radioButton == rbSigFirstPage)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.FirstPage
                }, true);
            else if (radioButton == rbSigLastPage)
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.LastPage
                }, true);
        }

        /// <summary>
        /// Handles the click on the selected-pages radio itself so the page list can be checked
        /// first. An empty or invalid list shows a message, unchecks the radio and unlocks the box.
        /// A valid one places stamps on those pages, checks the radio and locks the box.
        /// </summary>
        private void rbStampInPages_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                // Marking the press handled stops the radio from checking itself; IsChecked is set
                // below only after validation.
                e.Handled = true;
                var rb = sender as RadioButton;
                List<int> pagesNumArr = new List<int>();
                // Only spaces are trimmed before ValidatePagesText checks the text against the
                // document's page count.
                if (string.IsNullOrWhiteSpace(tbStampInPages.Text) ||
                    !BL.Helpers.ValidatePagesText(tbStampInPages.Text.Trim(' '), _pdfViewerData.TotalPages, ref pagesNumArr))
                {
                    CustomMessageBox.Show("הודעה", "יש להזין את מספרי הדפים עליהם ברצונך להדביק את החותמת", false, null);
                    rb.IsChecked = false;
                    tbStampInPages.IsEnabled = true;
                    return;
                }
                _pdfViewerData.PdfViewer.SetStampsVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.SelectedPages,
                    SelectedPagesText = tbStampInPages.Text.Trim(' ')
                }, true);
                // The box is locked after IsChecked is set, so a Checked handler that re-enables
                // it on the same change does not leave it editable.
                rb.IsChecked = true;
                tbStampInPages.IsEnabled = false;
        }

        /// <summary>
        /// Signature counterpart of rbStampInPages_PreviewMouseLeftButtonDown: it validates
        /// tbSigInPages against the page count, then places signatures on the listed pages and
        /// locks the box, or shows a message and unchecks the radio.
        /// </summary>
        private void rbSigInPages_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                e.Handled = true;
                var rb = sender as RadioButton;
                List<int> pagesNumArr = new List<int>();
                if (string.IsNullOrWhiteSpace(tbSigInPages.Text) ||
                    !BL.Helpers.ValidatePagesText(tbSigInPages.Text.Trim(' '), _pdfViewerData.TotalPages, ref pagesNumArr))
                {
                    CustomMessageBox.Show("הודעה", "יש להזין את מספרי הדפים עליהם ברצונך להדביק את החותם", false, null);
                    rb.IsChecked = false;
                    tbSigInPages.IsEnabled = true;
                    return;
                }
                _pdfViewerData.PdfViewer.SetSignaturesVisibilityOnPages(new SignatureLocationDescription
                {
                    SignatureOnPagesLocation = SignatureLocationType.SelectedPages,
                    SelectedPagesText = tbSigInPages.Text.Trim(' ')
                }, true);
                rb.IsChecked = true;
                tbSigInPages.IsEnabled = false;
        }

        #endregion
        #endregion
    }
}
