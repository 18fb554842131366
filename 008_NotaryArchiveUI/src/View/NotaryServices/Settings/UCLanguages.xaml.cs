/*
 * Loads the user's languages from a JSON file into the shared cache, copies them into the
 * LanguagesVM bound to the languages grid, and lets the user choose one language at a time through
 * styled buttons. Init must fetch both button styles before the buttons load, because btn_Loaded
 * and btnLang_OnClick apply them; prevButton remembers the highlighted button so each click can
 * reset it. When the view model raises DoneUpdate, a message box is shown and the settings control
 * returns to the notary details page; Cancel returns there without a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;
using NotaryArchiveUI.Extensions;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCLanguages.xaml
    /// </summary>
    public partial class UCLanguages : UserControl
    {
        private readonly ILogs _log;
        private readonly IBL _bl;
        /// <summary>
        /// Unselected and selected button styles, read from resources in Init.
        /// </summary>
        Style LangButtonStyle;
        Style LangButtonClickedStyle;
        /// <summary>
        /// Button currently shown as selected, so a click can restore its style to the unselected
        /// one.
        /// </summary>
        Button prevButton;
        IUserLanguages _userLanguages;
        /// <summary>
        /// Both shared instances are fetched in field initializers, which run before the
        /// constructor body, so they already exist when the DoneUpdate handler is attached.
        /// </summary>
        UCSettings ucSettings = Helper.GetUserControl<UCSettings>();
        ViewModel.LanguagesVM languagesVM = Helper.GetUserControl<ViewModel.LanguagesVM>();
        public UCLanguages(ILogs log, IBL bl, IUserLanguages userLanguages)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _userLanguages = userLanguages;
                // Only the languages grid is bound to the view model, not the whole control.
                gridLanguages.DataContext = languagesVM;
                Init();
                languagesVM.DoneUpdate += () =>
                {
                    CustomMessageBox.Show("עדכון שפות", "השפות עודכנו בהצלחה");
                    ucSettings.btnNotaryDetails_OnClick(null, null);
                };
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCLanguages ctor: " + ex.ToString());
            }
        }
        public void Init()
        {
            try
            {
                // FindResource throws if a key is missing; the catch logs it and the styles stay
                // null.
                LangButtonStyle = this.FindResource("LangButton") as Style;
                LangButtonClickedStyle = this.FindResource("LangButtonClicked") as Style;
                GetDataFromCache();
                // Selects the first language by default; an empty list throws on index 0, and the
                // catch logs that.
                if (languagesVM.LanguagesP != null)
                {
                    languagesVM.CurrentLanguageP = languagesVM.LanguagesP[0];
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCLanguages Init: " + ex.ToString());
            }
            

        }
        private void GetDataFromCache()
        {
            try
            {
                // The file must be deserialized into the cache first, because the next line copies
                // from the cache.
                _userLanguages.DeserializeFileFromJsonToCache();
                languagesVM.LanguagesP = Common.Models.Cache.UserLanguages.LanguagesInputs.ToObservableCollection();
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCLanguages GetDataFromCache: " + ex.ToString());
            }
        }
        private Button getButtonFromLang(Common.Models.Language language)
        {
            // Returns null when the item has no generated container or the container is not a
            // Button.
            return icLanguagesBtns.ItemContainerGenerator.ContainerFromItem(language) as Button;
        }
        private Common.Models.Language getLangFromButton(Button btn)
        {
            foreach (var item in icLanguagesBtns.Items)
            {
                if (item is Common.Models.Language)
                {
                    // Matches the language whose LangName equals the button text, treating missing
                    // content as an empty string; the first match is returned.
                    if ((item as Common.Models.Language).LangName == (btn.Content?.ToString() ?? ""))
                    {
                        return (Common.Models.Language)item;
                    }
                }
            }
            return null;
        }
        private void btn_Loaded(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The button tagged "en" starts as the selected one and becomes prevButton.
            if (btn.Tag.ToString() == "en")
            {
                btn.Style = LangButtonClickedStyle;
                prevButton = btn;
            }
            else
            {
                btn.Style = LangButtonStyle;
            }
        }
        private void btnLang_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var s = sender as Button;
                s.Style = LangButtonClickedStyle;
                // prevButton is null on the first click if no "en" button was loaded.
                if (prevButton != null)
                {
                    prevButton.Style = LangButtonStyle;
                }
                prevButton = s;
                // Yields null when no LangName matches the button text, and that null is still set
                // as the current language.
                var language = getLangFromButton(s);
                languagesVM.CurrentLanguageP = language;
                languagesVM.UpdateCurrentLanguageInLanguages();
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCLanguages btnLang_OnClick: " + ex.ToString());
            }
        }
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ucSettings.btnNotaryDetails_OnClick(null, null);
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCLanguages btnCancel: " + ex.ToString());
            }
        }
    }
}
