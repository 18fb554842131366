/*
 * Shows the notary's single signing profile: the handwritten signature from user settings and the
 * seal from the cached current profile, with an add button offered only when no profile exists.
 * The constructor reads the profile into Cache.CurrentProfile, and checkIfHasProfile then sets the
 * ProfilesVM flags and the button visibility; LoadSelectedProfile later fills the two images.
 * LoadUI switches between the settings layout and the selection-from-add-event layout, where OK
 * and Cancel close the profiles frame of UCViewTemplate. Hovering over the seal opens an enlarged
 * copy in a popup.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.UIExtensions;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel;
using Logs;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    public partial class UCProfiles : UserControl
    {
        private readonly ILogs _log;
        private readonly IBL _bl;
        
        ProfilesVM _profilesVM;

        public UCProfiles(ILogs log, IBL bl)
        {

            try
            {
                InitializeComponent();
                _bl = bl;
                _log = log;
                // Each instance of this control creates its own view model.
                _profilesVM = new ProfilesVM(_log, _bl);
                frameNewProfile.Visibility = Visibility.Collapsed;
                // The read result replaces the shared current profile before the check below runs
                // on it.
                Cache.CurrentProfile = _bl.SigningProfile.ReadSigningProfileData("UCProfiles ctr");
                checkIfHasProfile();
                gridProfiles.DataContext = _profilesVM;
              
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCProfiles ctor", ex);
            }
        }

        private void checkIfHasProfile()
        {
            // An empty profile name is treated as no profile, and the cached profile is replaced
            // with a blank SigningProfile.
            if (Cache.CurrentProfile.ProfileName == "")
            {
                Cache.CurrentProfile = new SigningProfile();

                _profilesVM.HasProfilesP = false;
                btnAddNewProfile.Visibility = Visibility.Visible;
                _log.Warn("CheckIfHasProfile: Profile does not exist");
            }
            else
            {
                // A missing seal only produces a warning; the profile still counts as existing.
                if (Cache.CurrentProfile.Seal == null)
                {
                    CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ חותם עבור הפרופיל שלך\nנא לפנות לפלוניסופט בבקשה", true);
                    _log.Warn("CheckIfHasProfile: No profile seal");
                }

                _profilesVM.ProfileNameP = Cache.CurrentProfile.ProfileName;

                _profilesVM.HasProfilesP = true;
                // Hidden keeps the button's layout space, unlike Collapsed.
                btnAddNewProfile.Visibility = Visibility.Hidden;
            }
        }

        //load selected profile from DB to UI
        public void LoadSelectedProfile()
        {
            try
            {
                //gets the signature image of the notary (not the seal)
                UserSettings userSettings = _bl.Settings.ReadUserSettingsDB();

                // The signature is cached and shown only when the settings hold image bytes;
                // otherwise the previous image stays.
                if (userSettings.SignatureImageBytes != null)
                {
                    Cache.SettingsSignatureImage = new FileData()
                    {
                        Bytes = userSettings.SignatureImageBytes,
                        Extension = userSettings.SignatureImageExtention
                    };

                    graficSig.Source = userSettings.SignatureImageBytes.ToBitmapImage();
                }

                //if the profile has a seal image to display, display it.
                //if the profile doesn't have a seal image, display an empty one ("placeholder-image.png")
                if (Cache.CurrentProfile != null && Cache.CurrentProfile.Seal != null && Cache.CurrentProfile.Seal.Bytes != null)
                {
                    // Requires the profile, the seal and the seal bytes to be present; any missing
                    // level leads to the placeholder branch below.
                    signatureImage.Source = Cache.CurrentProfile.Seal.Bytes.ToBitmapImage();
                }
                else
                {
                    // These checks only log which part is missing before the placeholder is shown.
                    if (Cache.CurrentProfile == null)
                    {
                        _log.Warn("LoadSelected: No profile");
                    }

                    if (Cache.CurrentProfile.Seal == null)
                    {
                        _log.Warn("LoadSelected: No profile seal");
                    }
                    else if (string.IsNullOrEmpty(Cache.CurrentProfile.Seal.Path))
                    {
                        _log.Warn("LoadSelected: No profile seal path");
                    }

                    if (Cache.CurrentProfile.Seal != null && Cache.CurrentProfile.Seal.Bytes == null)
                    {
                        _log.Warn("LoadSelected: No profile seal bytes");
                    }
                    // The placeholder is read from the Images folder next to the application's
                    // base directory; if that file is missing the read throws and the catch logs
                    // it.
                    signatureImage.Source = (File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "placeholder-image.png"))).ToBitmapImage();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error while loading a profile: " + ex.ToString());
            }
        }

        private void btnAddNewProfile_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _log.Debug("User clicked on Add new profile");
                // Only one profile is allowed, so adding is refused when one exists.
                if (_profilesVM.HasProfilesP)
                {
                    CustomMessageBox.Show("שגיאה", "המשתמש כבר הגדיר פרופיל בעבר", true);
                    return;
                }
                // The shared mode is set to Add before the add-profile control is shown.
                Cache.ProfileMode = RecordMode.Add;
                UCAddNewProfile ucAddNewProfile = Helper.GetUserControl<UCAddNewProfile>();
                frameNewProfile.Visibility = Visibility.Visible;
                frameNewProfile.Navigate(ucAddNewProfile);
                // Focus is moved to the name box after navigation, so the user can type the name
                // at once.
                ucAddNewProfile.tbProfileName.Focus();

            }
            catch (Exception ex)
            {
                _log.Error("Error while adding a new profile: " + ex.ToString());
                CustomMessageBox.Show("הוספת פרופיל", "שגיאה בעת הוספת פרופיל", true);
            }
        }

        internal void LoadUI(TemplateViewMode mode)
        {
            // In SelectionFromAddEvent mode the header buttons are collapsed, OK/Cancel are shown
            // and the border is removed; any other mode gives the reverse with a 1-pixel border.
            gridHeaderButtons.Visibility = mode == TemplateViewMode.SelectionFromAddEvent ? Visibility.Collapsed : Visibility.Visible;
            spOkCancelButtons.Visibility = mode == TemplateViewMode.SelectionFromAddEvent ? Visibility.Visible : Visibility.Collapsed;
            borderProfiles.BorderThickness = mode == TemplateViewMode.SelectionFromAddEvent ? new Thickness(0) : new Thickness(1);

        }

        //hide the popup when de mouse leaves the signature or the image in the popup
        private void mouseLeaveSignature(object sender, System.Windows.Input.MouseEventArgs e)
        {
            signatureImage.Cursor = System.Windows.Input.Cursors.Arrow;
            popup.IsOpen = false;
        }

        //display a popup on the hovered signature
        private void mouseEnterSignature(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The magnifier cursor is built from the application resource stream on each mouse
            // enter.
            System.Windows.Input.Cursor cur = new System.Windows.Input.Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/NotaryArchiveUI;component/Images/magnifier.cur")).Stream);
            signatureImage.Cursor = cur;

            if (imagePopup != null)
            {
                // The popup shows the same seal bytes as the main image.
                imagePopup.Source = Common.Models.Cache.CurrentProfile?.Seal?.Bytes.ToBitmapImage();
                popup.IsOpen = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.GetUserControl<UCViewTemplate>().frameProfiles.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCProfiles - btnCancel_Click process", ex);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ucViewTemplate = Helper.GetUserControl<UCViewTemplate>();
                // Stamps and signatures are reloaded for the current profile before the frame is
                // hidden.
                ucViewTemplate.LoadStampsAndSignaturesByCurrentProfile();
                ucViewTemplate.frameProfiles.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCProfiles - btnOk_Click process", ex);
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Scrolls by the raw wheel delta and marks the event handled so the default scroll
            // does not also run; one notch up, a Delta of 120, moves the offset from 300 to 180.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta));
            e.Handled = true;
        }
    }
}
