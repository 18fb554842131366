/*
 * Lets the user build a notary seal image from gender, language and name inputs, preview it and
 * save it to the cached current profile. The constructor previews the profile's existing seal
 * bytes, or else a default seal for an empty NotaryFetchModel. UpdateSeal_OnClick validates the
 * inputs, maps the checked radio buttons and check boxes into a NotaryFetchModel, fetches the base
 * seal and has the ISealManipulator draw the names onto it, then refreshes the preview.
 * btnOk_OnClick runs the same checks and regeneration, stores the result on Cache.CurrentProfile,
 * calls OnOk, hides the host's frame and reloads system settings.
 */
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Enums;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCSealUpdate.xaml
    /// </summary>
    public partial class UCSealUpdate : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Optional callback, invoked on OK after the seal is stored on the profile and before the
        /// host frame is hidden.
        /// </summary>
        public Action OnOk { get; set; }

        private UCAddNewProfile _ucAddNewProfile;
        /// <summary>
        /// Bytes of the seal now previewed; each regeneration replaces them, and OK saves them with
        /// a .png extension.
        /// </summary>
        private byte[] _selectedImage;
        private readonly ILogs _log;
        private ISealManipulator _sealManipulator;

        public UCSealUpdate(ISealManipulator sealManipulator, ILogs log)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _sealManipulator = sealManipulator;
                // Each link is checked in turn because the profile, its seal or the bytes may be
                // absent; only when all exist is the stored seal reused.
                if (Cache.CurrentProfile != null && Cache.CurrentProfile.Seal != null && Cache.CurrentProfile.Seal.Bytes != null)
                {
                    _selectedImage = Cache.CurrentProfile.Seal.Bytes;
                }
                else
                {

                    // Fallback preview: the base seal for an unfilled NotaryFetchModel, with no
                    // names drawn on it.
                    _selectedImage = Models.NotarySealSelector.GetNotarySeal(new NotaryFetchModel());
                }
                loadImage();
            }
            catch (Exception e)
            {
                _log.Error("Error in UCSealUpdate ctor", e);
            }
        }

        private void loadImage()
        {
            signatureImage.Source = UIExtensions.BytesToBitmapImage.ToBitmapImage(_selectedImage);
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the host's frame; _selectedImage and the profile's seal are left
            // unchanged.
            _ucAddNewProfile.frameSetSigPosition.Visibility = Visibility.Hidden;
        }
        private bool IsHebrewNameValid()
        {
            if (string.IsNullOrWhiteSpace(tbHebName.Text))
            {
                CustomMessageBox.Show("חסר מידע",
               "אנא מלא שם בעברית", true, null);
                return false;
            }
            // Accepts only the digits 1 to 9, spaces, apostrophes, hyphens and characters of the
            // Hebrew Unicode block; a hyphenated Hebrew name passes, while Latin letters or a 0
            // fail.
            if (!System.Text.RegularExpressions.Regex.IsMatch(tbHebName.Text, @"^[1-9 '\p{IsHebrew}-]+$"))
            {
                CustomMessageBox.Show("נתונים שגויים",
              "שם בעברית אינו חוקי", true, null);
                return false;
            }
            return true;
        }
        private bool IsAdditionalLangValid()
        {
            // Only presence is checked here; any characters are accepted for the
            // additional-language name.
            if (string.IsNullOrWhiteSpace(tbAdditionalName.Text))
            {
                CustomMessageBox.Show("חסר מידע",
               "אנא מלא שם בלועזית", true, null);
                return false;
            }

            return true;
        }

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // These checks repeat those in UpdateSeal_OnClick so that OK stops here, with its
                // message, before the profile is changed.
                if (!IsHebrewNameValid())
                {
                    return;
                }
                if (!IsAdditionalLangValid())
                {
                    return;
                }
                if (!IsThreeLanguagesSelected())
                {
                    return;
                }
                // Regenerates the seal from the current inputs, so the saved image matches them
                // even if the update button was never pressed; it runs the same checks again and
                // logs rather than throws on failure.
                UpdateSeal_OnClick(null,null);
                // A new FileData replaces the profile's seal with whatever is in _selectedImage at
                // this point.
                Cache.CurrentProfile.Seal = new FileData()
                {
                    Bytes = _selectedImage,
                    Extension = ".png"
                };

                if (OnOk != null)
                {
                    OnOk();
                }

                _ucAddNewProfile.frameSetSigPosition.Visibility = Visibility.Hidden;
                CustomMessageBox.Show("עדכון חותם",
                    "חותם עודכן בהצלחה", false, null);

                // Reloads system settings into the shared view model; its main-window message is
                // cleared only when the user is active and the profile now has a seal.
                SystemSettingsVM systemSettingsVM = Helper.GetUserControl<SystemSettingsVM>();

                systemSettingsVM.ReadSystemSettings();
                if (systemSettingsVM.IsUserActive && Cache.CurrentProfile.Seal != null)
                {
                    systemSettingsVM.MainWindowMessageP = "";
                }

            }
            catch (Exception ex)
            {
                _log.Error("Error in btnOk_OnClick", ex);
            }
        }


        private void tblkAllPages_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void UpdateSeal_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsHebrewNameValid())
                {
                    return;
                }
                if (!IsAdditionalLangValid())
                {
                    return;
                }
                if (!IsThreeLanguagesSelected())
                {
                    return;
                }
                NotaryFetchModel selector = new NotaryFetchModel();

                SetSelectedGender(selector);

                SetSelectedMandatoryLanguage(selector);

                SetSelectedAdditionalLanguages(selector);

                _selectedImage = Models.NotarySealSelector.GetNotarySeal(selector);                
                // The names are drawn onto the base seal; the Arabic name is passed without any
                // validation.
                _selectedImage = _sealManipulator.CreateNotarySealWithNames(_selectedImage, 
                    tbHebName.Text ?? "", tbArabName.Text ?? "", tbAdditionalName.Text ?? "");

                loadImage();
            }
            catch (Exception ex)
            {
                _log.Error("Error in UpdateSeal_OnClick", ex);
            }
        }

        /// <summary>
        /// Accepts exactly three seal languages: HebAndArab with a single secondary, or Heb or Arab
        /// with a pair of secondaries. For example, HebAndArab plus Eng passes, but Heb plus Eng
        /// alone fails and shows the rule message.
        /// </summary>
        private bool IsThreeLanguagesSelected()
        {
            NotarySealSecondaryLanguages secondaryLanguage = GetSelectedNotarySealSecondaryLanguages();
            NotarySealMandatoryLanguages mandatoryLanguage = GetSelectedManadatoryLanguage();

            if (mandatoryLanguage == NotarySealMandatoryLanguages.HebAndArab)
            {
                if (secondaryLanguage == NotarySealSecondaryLanguages.Fra ||
                    secondaryLanguage == NotarySealSecondaryLanguages.Eng ||
                    secondaryLanguage == NotarySealSecondaryLanguages.Ger)
                {
                    return true;
                }
            }
            else if (mandatoryLanguage == NotarySealMandatoryLanguages.Arab ||
                mandatoryLanguage == NotarySealMandatoryLanguages.Heb)
            {
                if (secondaryLanguage == NotarySealSecondaryLanguages.EngAndGer ||
                    secondaryLanguage == NotarySealSecondaryLanguages.EngAndFra ||
                    secondaryLanguage == NotarySealSecondaryLanguages.FraAndGer)
                {
                    return true;
                }
            }

            CustomMessageBox.Show("בחירת שפת חותם",
               "צריך לבחור שלוש שפות בדיוק לפי החוקיות המוצגת", true, null);
            return false;
        }

        private void SetSelectedAdditionalLanguages(NotaryFetchModel selector)
        {
            selector.NotarySealSecondaryLanguages = GetSelectedNotarySealSecondaryLanguages();
        }

        private void SetSelectedMandatoryLanguage(NotaryFetchModel selector)
        {
            selector.NotarySealMandatoryLanguages = GetSelectedManadatoryLanguage();
        }

        private NotarySealSecondaryLanguages GetSelectedNotarySealSecondaryLanguages()
        {
            var english = bcEng.IsChecked.GetValueOrDefault();
            var french = bcFra.IsChecked.GetValueOrDefault();
            var arabic = false;

            // Starts as None, which IsThreeLanguagesSelected never accepts, so leaving every
            // secondary box unchecked fails validation.
            NotarySealSecondaryLanguages languages = NotarySealSecondaryLanguages.None;

            // Eng and Fra both checked give EngAndFra; Eng alone gives Eng, and Fra alone gives
            // Fra.
            if (english)
            {
                languages = NotarySealSecondaryLanguages.Eng;
                if (french) languages = NotarySealSecondaryLanguages.EngAndFra;
                else if (arabic) languages = NotarySealSecondaryLanguages.EngAndGer;
            }
            else if (french)
            {
                languages = NotarySealSecondaryLanguages.Fra;
                if (arabic) languages = NotarySealSecondaryLanguages.FraAndGer;
            }
            else if (arabic)
            {
                languages = NotarySealSecondaryLanguages.Ger;
            }

            if (english && french && arabic)
            {
                languages = NotarySealSecondaryLanguages.None;
            }

            return languages;
        }

        private NotarySealMandatoryLanguages GetSelectedManadatoryLanguage()
        {
            // Heb is the default; only rbHebAndArabLanguage maps to HebAndArab, so any other
            // checked button yields Heb.
            NotarySealMandatoryLanguages language = NotarySealMandatoryLanguages.Heb;

            // Takes the first Viewbox under manfatoryLang whose child radio button is checked. If
            // none is checked, FirstOrDefault yields null and reading .Child throws, which the
            // calling handlers' catch blocks log.
            var checkedLanguages =  manfatoryLang.Children.OfType<Viewbox>().ToList().Where(x => (x.Child as RadioButton).IsChecked.HasValue && (x.Child as RadioButton).IsChecked.Value).FirstOrDefault().Child as RadioButton;


            if (checkedLanguages == rbHebAndArabLanguage)
            {
                language = NotarySealMandatoryLanguages.HebAndArab;
            }
            return language;
        }

        private void SetSelectedGender(NotaryFetchModel selector)
        {
            // Male is the default; only a checked rbNoteryFemale switches the gender to Female,
            // using the same Viewbox lookup as the mandatory language.
            selector.NotaryGender = NotaryGender.Male;
            var checkedGenderButton = rbGender.Children.OfType<Viewbox>().ToList().Where(x => (x.Child as RadioButton).IsChecked.HasValue && (x.Child as RadioButton).IsChecked.Value).FirstOrDefault().Child as RadioButton;
            if (checkedGenderButton == rbNoteryFemale)
            {
                selector.NotaryGender = NotaryGender.Female;
            }
        }

        /// <summary>
        /// Must be called before Cancel or OK is clicked, since both dereference this host to hide
        /// its frameSetSigPosition.
        /// </summary>
        public void SetUCAddNewProfile(UCAddNewProfile uCAddNewProfile)
        {
            _ucAddNewProfile = uCAddNewProfile;
        }
    }
}
