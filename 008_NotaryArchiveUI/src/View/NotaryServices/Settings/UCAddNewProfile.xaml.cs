/*
 * Creates a new signing profile in the settings area, working on the shared
 * Common.Models.Cache.CurrentProfile object. The constructor copies that profile into an
 * AddProfileVM bound to gridAddNewProfile and shows its seal image. Child controls for signature
 * position and seal update open in frameSetSigPosition and write their results back to the same
 * cached profile. A graphic signature image picked from disk is held in two fields until the
 * profile is saved. Saving first runs isValidInput, which needs a seal on the cached profile and a
 * picked signature, then asks for confirmation; profileConfirmed stores the profile, returns to
 * the profiles list and saves the signature into the user settings.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Windows;
using System.Windows.Controls;
using NotaryArchiveUI.UIExtensions;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCAddNewProfile.xaml
    /// </summary>
    public partial class UCAddNewProfile : UserControl
    {
		#region Properties

		/// <summary>
		/// Used only to read the signature image the user picks; the placeholder seal image is read
		/// through System.IO.File directly.
		/// </summary>
		private IFileSystem _fileSystem;

		private readonly Common.Interfaces.IBL _bl;
		private readonly Common.Interfaces.ILogs _log;

        /// <summary>
        /// Public and bound to gridAddNewProfile; loadProfileToVM overwrites its values from the
        /// cached profile each time it runs.
        /// </summary>
        public ViewModel.AddProfileVM addProfileVM;
        /// <summary>
        /// Stays null until a file is picked in updateProfileSignature, and isValidInput refuses to
        /// continue while it is null; a later pick replaces it and its extension together.
        /// </summary>
        private byte[] _sigFileDataBytes;
        private string _sigFileImageExtention;

		#endregion

		/// <summary>
		/// Any exception during setup is logged and not rethrown, so the caller still receives the
		/// control.
		/// </summary>
		public UCAddNewProfile(Common.Interfaces.ILogs log, Common.Interfaces.IBL bl, IFileSystem fileSystem)
		{
			try
			{
				this.InitializeComponent();
				this._log = log;
				_bl = bl;
				this._fileSystem = fileSystem;

				// The view model has to exist before it becomes the DataContext and before
				// loadProfileToVM writes into it.
				addProfileVM = new ViewModel.AddProfileVM(_log, _bl);

				gridAddNewProfile.DataContext = addProfileVM;

				// insert the current profile data to view model
				loadProfileToVM(Common.Models.Cache.CurrentProfile);
				titleTextBox.Text = "הוספת פרופיל חיתום";

			}
			catch (Exception ex)
			{
				_log?.Error("Error in UCAddNewProfile ctor", ex);
				return;
			}


		}
		/// <summary>
		/// Load profile
		/// </summary>
		private void loadProfileToVM(Common.Models.SigningProfile selectedProfile)
        {
            // Copies the profile name and the stamp's size, position and page numbers.
            // PageSigningType is stored once as an int and again as five flags, one per listed
            // location type; for example LastPage sets IsLastPageSelectedP to true and the other
            // four flags to false.
            addProfileVM.ProfileNameP = selectedProfile.ProfileName;
            addProfileVM.HeightP = selectedProfile.StampImage.Height;
            addProfileVM.WidthP = selectedProfile.StampImage.Width;
            addProfileVM.TopP = selectedProfile.StampImage.Top;
            addProfileVM.PagesNumbersP = selectedProfile.StampImage.PageNumbers;
                        
            addProfileVM.PageSigningTypeP = (int)selectedProfile.StampImage.PageSigningType;
            addProfileVM.LeftP = selectedProfile.StampImage.Left;
            // insert the page signing options
            addProfileVM.IsFirstPageSelectedP = selectedProfile.StampImage.PageSigningType == Common.Enums.SignatureLocationType.FirstPage;
            addProfileVM.IsSelectedPagesP = selectedProfile.StampImage.PageSigningType == Common.Enums.SignatureLocationType.SelectedPages;
            addProfileVM.IsLastPageSelectedP = selectedProfile.StampImage.PageSigningType == Common.Enums.SignatureLocationType.LastPage;
            addProfileVM.IsFirstAndLastPageSelectedP = selectedProfile.StampImage.PageSigningType == Common.Enums.SignatureLocationType.FirstAndLastPages;
            addProfileVM.IsAllPagesSelectedP =  selectedProfile.StampImage.PageSigningType == Common.Enums.SignatureLocationType.AllPages;

            _bl.Settings.ReadUserSettingsDB();

            // insert the current seal image
            if (selectedProfile.Seal != null && selectedProfile.Seal.Bytes != null)
            {
                // When the profile has no seal bytes, a placeholder is read from Images under the
                // application base directory; if that file cannot be read the exception leaves
                // this method, and the constructor and okInChildFrame log it.
                sealImage.Source = selectedProfile.Seal.Bytes.ToBitmapImage();

            }
            else
            {
                sealImage.Source = File.ReadAllBytes(Path.Combine(@AppDomain.CurrentDomain.BaseDirectory, "Images", "placeholder-image.png")).ToBitmapImage();
            }

        }
        /// <summary>
        /// Or back to UCProfiles
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
			try
			{
                this.txtError.Visibility = Visibility.Collapsed;


                // for case, if user started to create new profile and cancels creation
                Common.Models.Cache.CurrentProfile = new Common.Models.SigningProfile() { ProfileName = "" };

                // set the UCProfiles view to main
                Helper.GetUserControl<UCProfiles>().LoadUI(Templates.TemplateViewMode.CustomerDocumentSignature);

                // hide the new profile frame
                Helper.GetUserControl<UCProfiles>().frameNewProfile.Visibility = Visibility.Collapsed;
                Helper.GetUserControl<UCSettings>().btnProfiles_OnClick(null, null); 

            }
			catch (Exception ex)
			{
				_log?.Error("UCAddNewProfile - Error in btnCancel_OnClick", ex);
			}

        }
        /// <summary>
        /// set the default values for signature position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void btnSetSignPosition_OnClick(object sender, RoutedEventArgs e)
        {
			try
			{


                #region

                // Validation runs first; besides checking, isValidInput copies the picked
                // signature into Cache.SettingsSignatureImage before the position control is set
                // up.
                _log.Debug("User clicked on set signature position");
                if (!isValidInput())
                {
                    return;
                }

                // Method for passing the values of the profile - meaning the bottom part of the view
                UCSetSigPosition ucSetSigPosition = Helper.GetUserControl<UCSetSigPosition>();

                // pass this control and the profile details to the signature position control
                ucSetSigPosition.SetUCAddNewProfile(this);
                // The position control receives this control, then sets up its PDF viewer, then
                // loads the profile in Stamp mode, and only after that is it shown in the frame.
                ucSetSigPosition.InitPdfViewer();
                ucSetSigPosition.LoadProfileDetails(ImageMode.Stamp);

                // show the signature position view
                this.frameSetSigPosition.Visibility = Visibility.Visible;

                // navigate to the signature position view
                this.frameSetSigPosition.Navigate(ucSetSigPosition);
                #endregion

            }
			catch (Exception ex)
			{
				_log?.Error("UCAddNewProfile - Error in btnSetSignPosition_OnClick", ex);
			}

        }

        /// <summary>
        /// clicked ok in update seal then refresh values
        /// </summary>
        private void okInChildFrame()
        {
			try
			{
                // Called through UCSealUpdate.OnOk, so a newly chosen seal and any other changes
                // made on the cached profile show up in the view model and the seal image.
                loadProfileToVM(Common.Models.Cache.CurrentProfile);
            } catch (Exception ex)
			{
                _log.Error("Error loading data to components: " + ex);
			}
           
        }
        /// <summary>
        /// Update seal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateSeal_OnClick(object sender, RoutedEventArgs e)
        {
			try
			{
                txtError.Visibility = Visibility.Collapsed;
                _log.Debug("User clicked Update Seal");

                // The typed name is written to the cached profile before the seal control opens;
                // okInChildFrame reloads ProfileNameP from the cache and would otherwise replace
                // the typed name with the old one.
                Common.Models.Cache.CurrentProfile.ProfileName = addProfileVM.ProfileNameP;

                // open the window in a new frame
                UCSealUpdate ucSealUpdate = Helper.GetUserControl<UCSealUpdate>();
                ucSealUpdate.SetUCAddNewProfile(this);
                ucSealUpdate.OnOk = okInChildFrame;
                frameSetSigPosition.Visibility = Visibility.Visible;
                frameSetSigPosition.Navigate(ucSealUpdate);

            } catch(Exception ex)
			{
                this._log.Error("Error updating seal: " + ex);
			}

        }
        /// <summary>
        /// Update graphic signature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateSignature_OnClick(object sender, RoutedEventArgs e)
        {
            txtError.Visibility = Visibility.Collapsed;
            _log.Debug("User clicked Update Signature");
            // The picture notice must be confirmed first; the file dialog opens only through the
            // OK action.
            CustomMessageBoxOKCancel.Show("העלאת תמונה", "יש להשתמש בחתימה שהופקדה במועד הרישום." + "\n" + "על החתימה הגרפית להיות זהה לזו שנמסרה למשרד המשפטים," + "\n" + "ללא תוכן נוסף ועל רקע לבן.",
                    okAction: updateProfileSignature, cancelAction: null, okCaption: "אישור", cancelCaption: "ביטול");

        }
        /// <summary>
        /// Update graphic signature
        /// </summary>
        private void updateProfileSignature()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    Filter = "Image Files(*.jpg; *.jpeg; *.png; )|*.jpg; *.jpeg; *.png"

                };

                Common.Models.FileData loadedImage = null;
                // ShowDialog returns a nullable bool and only true counts; if the user cancels,
                // loadedImage stays null and the earlier signature fields are kept.
                if (dialog.ShowDialog() == true)
                {
                    loadedImage = new Common.Models.FileData() { Bytes = _fileSystem.File.ReadAllBytes(dialog.FileName), Extension = _fileSystem.Path.GetExtension(dialog.FileName) };
                    // The preview is built before the bytes are stored, so if ToBitmapImage
                    // throws, the fields keep their earlier values and the error is shown.
                    graphicSignatureImage.Source = loadedImage.Bytes.ToBitmapImage();
                }

                if (loadedImage != null)
                {
                    _sigFileDataBytes = loadedImage.Bytes;
                    _sigFileImageExtention = loadedImage.Extension;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error updating image: " + ex);
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, isError: true);
            }
        }
		/// <summary>
		/// checks if the data is entered, if it is, asks the user if he is sure
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnUpdateProfile_OnClick(object sender, RoutedEventArgs e)
        {
            if (!isValidInput())
            {
                return;
            }

            // Only the OK button runs profileConfirmed; cancel leaves everything as it was.
            CustomMessageBoxOKCancel.Show("הודעה", "האם את/ה מאשר/ת את יצירת הפרופיל?\n" +
								"לאחר האישור, הפרופיל לא יהיה ניתן לשינוי",
                    okAction: profileConfirmed, cancelAction: null, okCaption: "אישור", cancelCaption: "ביטול");

        }
        /// <summary>
        /// Validate input
        /// </summary>
        /// <returns>If user has input is valid</returns>
        private bool isValidInput()
        {
            // Checks stop at the first missing image: the seal on the cached profile is checked
            // first, then the picked signature.
            if(Common.Models.Cache.CurrentProfile.Seal == null || Common.Models.Cache.CurrentProfile.Seal.Bytes == null)
            {
                CustomMessageBox.Show("שגיאה", "חסרה תמונת חותם", isError: true); 
                return false;
            }
			
            if (_sigFileDataBytes == null)
            {
                CustomMessageBox.Show("שגיאה", "חסרה תמונת חתימה גראפית", isError: true); 
                return false;
            }
			try
			{
                // The settings object read here only receives the signature in memory;
                // UpdateUserSettingsDB is not called in this method, and saving to the database
                // happens in profileConfirmed.
                Common.Interfaces.IUserSettings dBUserSettings = _bl.Settings.ReadUserSettingsDB();

                dBUserSettings.SignatureImageBytes = _sigFileDataBytes;
                dBUserSettings.SignatureImageExtention = _sigFileImageExtention;

                Common.Models.Cache.SettingsSignatureImage = new Common.Models.FileData() { Bytes = _sigFileDataBytes, Extension = _sigFileImageExtention };

                return true;
            } catch(Exception ex)
            {
                 _log?.Error("UCAddNewProfile - Error checking if profile input is valid", ex);
                return false;
            }
        }
        /// <summary>
        /// saves the data if the user ok
        /// </summary>
        private void profileConfirmed()
        {
			ViewModel.ProfilesVM profilesVM = Helper.GetUserControl<ViewModel.ProfilesVM>();
			profilesVM.HasProfilesP = true;
            // The name is taken from the text box rather than the view model, and only an exact
            // empty string is rejected; a name made of spaces passes.
            Common.Models.Cache.CurrentProfile.ProfileName = this.tbProfileName.Text;
            if (Common.Models.Cache.CurrentProfile.ProfileName == "")
			{
                 CustomMessageBox.Show("שגיאה", "יש להזין שם לפרופיל", isError: true);
                  return;
            }
            // fill the data from the page into its view - so that eventually it would be saved in the model
            loadProfileToVM(Common.Models.Cache.CurrentProfile);
            addProfileVM.Add();

            // Refresh the profile in the userprofile window
            profilesVM.HasProfilesP = true;
            
            // Update the profile in DB
            _bl.SigningProfile.UpdateSigningProfileOverall(Common.Models.Cache.CurrentProfile);

            // Return to Start
            UCProfiles ucProfiles = Helper.GetUserControl<UCProfiles>();
            // The profiles list is reloaded and the new-profile frame hidden before the signature
            // is saved to the user settings.
            ucProfiles.LoadUI(Templates.TemplateViewMode.CustomerDocumentSignature);
            ucProfiles.frameNewProfile.Visibility = Visibility.Collapsed;
            Helper.GetUserControl<UCSettings>().btnProfiles_OnClick(null, null);

            
            // set the updated signature image for view and pdf
            Common.Interfaces.IUserSettings userSettings = _bl.Settings.ReadUserSettingsDB();
            userSettings.SignatureImageBytes = _sigFileDataBytes;
            userSettings.SignatureImageExtention = _sigFileImageExtention;
            // If saving the settings fails, an error is shown and the method returns; the profile
            // has already been written by UpdateSigningProfileOverall, and the success message and
            // main-window update are skipped.
            if (!_bl.Settings.UpdateUserSettingsDB(userSettings, true))
            {
                 CustomMessageBox.Show("הוספת פרופיל", "בעיה בשמירת קובץ החתימה", isError: true);
                    return;
            }

            Helper.GetUserControl<UCSettings>().btnProfiles_OnClick(null, null);

             CustomMessageBox.Show("הוספת פרופיל", "הוספת פרופיל בוצעה בהצלחה", isError: false);



			ViewModel.SystemSettingsVM vm = Helper.GetUserControl<ViewModel.SystemSettingsVM>();
			vm.ReadSystemSettings();
			// The main window message is cleared only when the user is active and the saved
			// profile has a seal.
			if (vm.IsUserActive && Common.Models.Cache.CurrentProfile.Seal !=null)
			{
				vm.MainWindowMessageP = "";
			}
		}
    }
}
