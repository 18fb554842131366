/*
 * Lets the user set where the stamp image and the signature image go on a sample PDF, and on which
 * pages each one is applied, then saves both into the current signing profile. InitPdfViewer loads
 * a template into the shared Cache and fetches the shared PDF viewer control; it must run before
 * the other handlers, which all use that viewer. The stamp and signature titles switch the active
 * mode, and each switch first writes the outgoing mode's settings into _profile. On OK, the
 * profile is validated, completed, saved through the business layer and written back to
 * Cache.CurrentProfile.
 */
using System;
using System.Linq;
using System.Windows;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Models;
using NotaryArchiveUI.View.NotaryServices.PDF;
using NotaryArchiveUI.View.NotaryServices.Templates;
using Brushes = System.Windows.Media.Brushes;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    public partial class UCSetSigPosition
    {
        /// <summary>
        /// Receives errors from every handler; exceptions are logged and never rethrown.
        /// </summary>
        private readonly ILogs _log;
        private readonly IBL _bl;
        /// <summary>
        /// Owner control that hosts this one in its frameSetSigPosition frame; set through
        /// SetUCAddNewProfile and used by OK and Back to hide that frame.
        /// </summary>
        private UCAddNewProfile _ucAddNewProfile;
        /// <summary>
        /// Assigned only in InitPdfViewer; the viewer supplies the page images and the current size
        /// and position of both images.
        /// </summary>
        private UCPdfViewer _ucPdfViewer;
        /// <summary>
        /// Copy of Cache.CurrentProfile taken at construction; it is edited in place as the user
        /// switches modes and is written back to the cache on OK.
        /// </summary>
        private SigningProfile _profile;
        /// <summary>
        /// Templates list shown in frameTemplatesList when the user picks a different sample
        /// template.
        /// </summary>
        private UCTemplates _ucTemplates;
        private readonly IValidator _validator;
        /// <summary>
        /// Tracks which image, stamp or signature, is being edited; set on each title click.
        /// </summary>
        private ImageMode _mode;

        /// <summary>
        /// The profile is taken from the cache here, so a profile set in the cache later is not
        /// seen by this instance.
        /// </summary>
        public UCSetSigPosition(ILogs log, IBL bl, UCTemplates uCTemplates, IValidator validator)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _profile = Cache.CurrentProfile;
                _ucTemplates = uCTemplates;
                _validator = validator;
            }
            catch (Exception e)
            {
                _log.Error("Error in UCSetSigPosition ctor", e);
            }
        }

        /// <summary>
        /// Must be called before OK or Back is used, since both hide the owner's frame through this
        /// reference.
        /// </summary>
        public void SetUCAddNewProfile(UCAddNewProfile ucAddNewProfile)
        {
            _ucAddNewProfile = ucAddNewProfile;
        }

        /// <summary>
        /// The active mode's title border is white and the other is light gray. That color decides
        /// which mode gets a full update and which only gets its size and position refreshed,
        /// because the inactive mode's page choice was already saved when the user switched away
        /// from it.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Page text is validated only for the "selected pages" option; text typed under
                // other options is still copied into PageNumbers but is not checked.
                if (rbSigInPages.IsChecked.Value)
                {
                    _validator.ValidatePagesFormat(tbSigInPages.Text);
                }

                if (rbStampInPages.IsChecked.Value)
                {
                    _validator.ValidatePagesFormat(tbStampInPages.Text);
                }

                // Example: with the stamp active, its border is white, so sizeAndLocationOnly is
                // false and the stamp's page type and page text are read from the radios. The
                // signature border is light gray, so only its size and position are refreshed. A
                // stamp border with no background also gets the full update.
                var stampHasBackground = borderStamp.Background is object;
                updateProfileDetails(ImageMode.Stamp, stampHasBackground && borderStamp.Background != Brushes.White);
                updateProfileDetails(ImageMode.Signature, borderSignature.Background != Brushes.White);
                // Saves to storage before the cache is updated, so a failing save leaves
                // Cache.CurrentProfile unchanged.
                _bl.SigningProfile.UpdateSigningProfileOverall(_profile);
                Cache.CurrentProfile = _profile;
                _ucPdfViewer.CleanSignatureAndStampImages();
                CustomMessageBox.Show("עדכון קביעת מיקום חותם\\חתימה",
                    "עדכון קביעת מיקום חותם\\חתימה בוצע בהצלחה");
                _ucAddNewProfile.frameSetSigPosition.Visibility = Visibility.Hidden;
            }
            catch (InvalidOperationException ex)
            {
                CustomMessageBox.Show("עדכון קביעת מיקום חותם\\חתימה",
                    "אנא הזן עמודים חוקיים לפי הפורמט", true);

                _log.Error("UCSetSigPosition - Error in btnOk_Click", ex);
            }
            catch (Exception ex)
            {
                _log.Error("UCSetSigPosition - Error in btnOk_Click", ex);
            }
        }

        /// <summary>
        /// Hides the frame without saving, but edits already applied to _profile by earlier mode
        /// switches stay in this instance's copy.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _log.Debug("Set signature position - User clicked on Cancel");
                _ucAddNewProfile.frameSetSigPosition.Visibility = Visibility.Hidden;
                _ucPdfViewer.CleanSignatureAndStampImages();
            }
            catch (Exception ex)
            {
                _log.Error("Error in btnCancel_OnClick", ex);
            }
        }

        /// <summary>
        /// The sample template is looked up by a fixed name in both template sources. First()
        /// throws if none is found, and that error is caught and logged below, leaving the viewer
        /// unloaded.
        /// </summary>
        public void InitPdfViewer()
        {
            try
            {
                _ucPdfViewer = Helper.GetUserControl<UCPdfViewer>(); //because UCPdfViewer is singleton
                var templatesCollection = _bl.Templates.ReadTemplates("אימות חתימה - 2 חותמים", SearchTemplateSource.Both);
                var templateContainFileData = _bl.Templates.ReadTemplate(templatesCollection.First());
                // The viewer reads the document bytes and name from the cache, so both must be set
                // before LoadPdfImagesStampAndSig builds the pages.
                Cache.PdfDocument = templateContainFileData.FileData.Bytes;
                Cache.TemplateName = templateContainFileData.Name;

                // The signature image is read from the user settings database only when the cache
                // has no bytes yet, so later calls reuse the cached image.
                if (Cache.SettingsSignatureImage.Bytes == null)
                {
                    Cache.SettingsSignatureImage = new FileData { Bytes = _bl.Settings.ReadUserSettingsDB().SignatureImageBytes };
                }

                templateTitle.Text = "תבנית לדוגמא: " + Cache.TemplateName;
                LoadPdfImagesStampAndSig();
            }
            catch (Exception ex)
            {
                _log.Error("Error in InitPdfViewer", ex);
            }
        }

        /// <summary>
        /// Gives the templates control a reference back to this control, then shows it in selection
        /// mode inside frameTemplatesList.
        /// </summary>
        private void btnUseTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _ucTemplates.UCSetSigPosition = this;
                _ucTemplates.InitViewByMode(TemplateViewMode.TemplateSelectionView);
                frameTemplatesList.Visibility = Visibility.Visible;
                frameTemplatesList.Navigate(_ucTemplates);
            }
            catch (Exception ex)
            {
                _log.Error("Error in btnUseTemplate_Click", ex);
            }
        }

        /// <summary>
        /// Public so it can be rerun after the cached template changes. Pages are rebuilt first,
        /// then stamps and signatures are placed on them.
        /// </summary>
        public void LoadPdfImagesStampAndSig()
        {
            templateTitle.Text = "תבנית לדוגמא: " + Cache.TemplateName;

            try
            {
                _ucPdfViewer.BuildPdfDocumentImages();
                // Passes a caller tag to the profile read when the cache has no profile; the
                // result is not used here.
                if (Cache.CurrentProfile is null)
                {
                    _bl.SigningProfile.ReadSigningProfileData("LoadPdfImagesStampAndSig");
                }

                // Both loads use the same location description, taken from whichever mode's radio
                // buttons are currently visible.
                _ucPdfViewer.LoadStampsToDocument(GetSignatureSelectedType());
                _ucPdfViewer.LoadSignaturesToDocument(GetSignatureSelectedType());

                framePdfViewer.Visibility = Visibility.Visible;
                framePdfViewer.Navigate(_ucPdfViewer);
            }
            catch (Exception ex)
            {
                _log.Error("Error in LoadPdfImagesStampAndSig", ex);
            }
        }

        /// <summary>
        /// Mode is inferred from the visibility of the stamp "all pages" panel, which
        /// showStampPagination and hideStampPagination toggle. Within a mode, the first checked
        /// radio in the order below wins. Example: in signature mode with rbSigInPages checked and
        /// "1,3" typed, the result is SelectedPages with text "1,3".
        /// </summary>
        public SignatureLocationDescription GetSignatureSelectedType()
        {
            if (spStampInAllPages.Visibility == Visibility.Visible) //stamp mode
            {
                if (rbStampInAllPages.IsChecked != null && rbStampInAllPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.AllPages };
                }

                if (rbStampFirstPage.IsChecked != null && rbStampFirstPage.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstPage };
                }
                if (rbStampFirstLastPages.IsChecked != null && rbStampFirstLastPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages };
                }
                if (rbStampLastPage.IsChecked != null && rbStampLastPage.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.LastPage };
                }
                if (rbStampInPages.IsChecked != null && rbStampInPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SelectedPagesText = tbStampInPages.Text, SignatureOnPagesLocation = SignatureLocationType.SelectedPages };
                }
            }
            else
            {
                if (rbSigFirstPage.IsChecked != null && rbSigFirstPage.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstPage };
                }
                if (rbSigLastPage.IsChecked != null && rbSigLastPage.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.LastPage };
                }

                if (rbSigInPages.IsChecked != null && rbSigInPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SelectedPagesText = tbSigInPages.Text, SignatureOnPagesLocation = SignatureLocationType.SelectedPages };
                }

                if (rbSigInAllPages.IsChecked != null && rbSigInAllPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.AllPages };
                }

                if (rbSigFirstLastPages.IsChecked != null && rbSigFirstLastPages.IsChecked.Value)
                {
                    return new SignatureLocationDescription { SignatureOnPagesLocation = SignatureLocationType.FirstAndLastPages };
                }
            }
            // Reached when no radio in the current mode is checked; falls back to all pages with
            // empty page text.
            return new SignatureLocationDescription { SelectedPagesText = string.Empty, SignatureOnPagesLocation = SignatureLocationType.AllPages };
        }

        /// <summary>
        /// Switching to stamp mode: the signature's full settings are saved before the mode
        /// changes. The stamp's saved values are then loaded into the radios and into the size and
        /// position boxes shared by both modes.
        /// </summary>
        private void txtStampTitle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                borderSignature.Background = Brushes.LightGray;
                borderStamp.Background = Brushes.White;

                showStampPagination();
                hideSignaturePagination();
                // Must run before LoadProfileDetails, which overwrites the shared height, width,
                // left and top boxes with the stamp's values.
                updateProfileDetails(ImageMode.Signature);
                _mode = ImageMode.Stamp;
                LoadProfileDetails(_mode);
            }
            catch (Exception ex)
            {
                _log.Error("Error in txtStampTitle_Click", ex);
            }
        }

        /// <summary>
        /// Mirror of txtStampTitle_Click: the stamp's settings are saved, then the signature's
        /// values are loaded.
        /// </summary>
        private void txtSignatureTitle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                borderSignature.Background = Brushes.White;
                borderStamp.Background = Brushes.LightGray;

                showSignaturePagination();
                hideStampPagination();
                updateProfileDetails(ImageMode.Stamp);
                _mode = ImageMode.Signature;
                LoadProfileDetails(_mode);
            }
            catch (Exception ex)
            {
                _log.Error("Error in txtSignatureTitle_Click", ex);
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the layout space, so the stamp controls can take the
        /// same area without the form shifting.
        /// </summary>
        private void hideSignaturePagination()
        {
            spSigInPages.Visibility = Visibility.Hidden;
            spSigInAllPages.Visibility = Visibility.Hidden;
            spSigLastPage.Visibility = Visibility.Hidden;
            spSigFirstPage.Visibility = Visibility.Hidden;
            spSigFirstLastPages.Visibility = Visibility.Hidden;
            tbSigInPages.Visibility = Visibility.Hidden;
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

        /// <summary>
        /// Hiding spStampInAllPages here is what makes GetSignatureSelectedType treat the form as
        /// being in signature mode.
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
        /// With sizeAndLocationOnly false, the page type comes from the first checked radio of the
        /// given mode, defaulting to all pages when none is checked. The page text is copied
        /// whatever type is chosen. Size and position always come from the viewer's current image.
        /// </summary>
        private void updateProfileDetails(ImageMode imageMode, bool sizeAndLocationOnly = false)
        {
            if (imageMode == ImageMode.Stamp)
            {
                if (!sizeAndLocationOnly)
                {
                    if (rbStampInAllPages.IsChecked.Value)
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.AllPages;
                    }
                    else if (rbStampFirstPage.IsChecked.Value)
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.FirstPage;
                    }
                    else if (rbStampFirstLastPages.IsChecked.Value)
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.FirstAndLastPages;
                    }
                    else if (rbStampLastPage.IsChecked.Value)
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.LastPage;
                    }
                    else if (rbStampInPages.IsChecked.Value)
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.SelectedPages;
                    }
                    else
                    {
                        _profile.StampImage.PageSigningType = SignatureLocationType.AllPages;
                    }

                    // Stored even when the type is not SelectedPages, so text typed earlier is
                    // kept in the profile.
                    _profile.StampImage.PageNumbers = tbStampInPages.Text;
                }

                // The stamp's geometry is read from the viewer's "previewPicture" element and the
                // signature's from "sigImage".
                var sigImageLocation = _ucPdfViewer.GetAnySigTypeImageLocation("previewPicture");
                _profile.StampImage.Height = sigImageLocation.Height;
                _profile.StampImage.Width = sigImageLocation.Width;
                _profile.StampImage.Top = sigImageLocation.Top;
                _profile.StampImage.Left = sigImageLocation.Left;
            }
            else if (imageMode == ImageMode.Signature)
            {
                if (!sizeAndLocationOnly)
                {
                    if (rbSigInAllPages.IsChecked.Value)
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.AllPages;
                    }
                    else if (rbSigFirstPage.IsChecked.Value)
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.FirstPage;
                    }
                    else if (rbSigFirstLastPages.IsChecked.Value)
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.FirstAndLastPages;
                    }
                    else if (rbSigLastPage.IsChecked.Value)
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.LastPage;
                    }
                    else if (rbSigInPages.IsChecked.Value)
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.SelectedPages;
                    }
                    else
                    {
                        _profile.SignatureImage.PageSigningType = SignatureLocationType.AllPages;
                    }

                    _profile.SignatureImage.PageNumbers = tbSigInPages.Text;
                }


                var sigImageLocation = _ucPdfViewer.GetAnySigTypeImageLocation("sigImage");
                _profile.SignatureImage.Height = sigImageLocation.Height;
                _profile.SignatureImage.Width = sigImageLocation.Width;
                _profile.SignatureImage.Top = sigImageLocation.Top;
                _profile.SignatureImage.Left = sigImageLocation.Left;
            }
        }

        /// <summary>
        /// Each radio is set by comparing it with the stored type, so exactly one is checked when
        /// the type is one of the five options and none is checked otherwise. The height, width,
        /// left and top boxes are shared and show the mode loaded last.
        /// </summary>
        public void LoadProfileDetails(ImageMode imageMode)
        {
            if (imageMode == ImageMode.Stamp)
            {
                rbStampInAllPages.IsChecked = _profile.StampImage.PageSigningType == SignatureLocationType.AllPages;
                rbStampFirstPage.IsChecked = _profile.StampImage.PageSigningType == SignatureLocationType.FirstPage;
                rbStampFirstLastPages.IsChecked = _profile.StampImage.PageSigningType == SignatureLocationType.FirstAndLastPages;
                rbStampLastPage.IsChecked = _profile.StampImage.PageSigningType == SignatureLocationType.LastPage;
                rbStampInPages.IsChecked = _profile.StampImage.PageSigningType == SignatureLocationType.SelectedPages;
                // The page text is restored even when the type is not SelectedPages.
                tbStampInPages.Text = _profile.StampImage.PageNumbers;
                tbHeight.Text = _profile.StampImage.Height.ToString();
                tbWidth.Text = _profile.StampImage.Width.ToString();
                tbLeft.Text = _profile.StampImage.Left.ToString();
                tbTop.Text = _profile.StampImage.Top.ToString();
            }
            else if (imageMode == ImageMode.Signature)
            {
                rbSigInAllPages.IsChecked = _profile.SignatureImage.PageSigningType == SignatureLocationType.AllPages;
                rbSigLastPage.IsChecked = _profile.SignatureImage.PageSigningType == SignatureLocationType.LastPage;
                rbSigFirstPage.IsChecked = _profile.SignatureImage.PageSigningType == SignatureLocationType.FirstPage;
                rbSigFirstLastPages.IsChecked = _profile.SignatureImage.PageSigningType == SignatureLocationType.FirstAndLastPages;
                rbSigInPages.IsChecked = _profile.SignatureImage.PageSigningType == SignatureLocationType.SelectedPages;
                tbSigInPages.Text = _profile.SignatureImage.PageNumbers;
                tbHeight.Text = _profile.SignatureImage.Height.ToString();
                tbWidth.Text = _profile.SignatureImage.Width.ToString();
                tbLeft.Text = _profile.SignatureImage.Left.ToString();
                tbTop.Text = _profile.SignatureImage.Top.ToString();
            }
        }
    }
}
