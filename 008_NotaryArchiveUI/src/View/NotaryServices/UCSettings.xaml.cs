/*
 * Hosts the settings area, where each header button underlines its own header and navigates one
 * shared frame to a settings page obtained from Helper.GetUserControl. On construction the notary
 * details page is shown if Cache.IsLicenseValid is true; otherwise the license page is shown. Six
 * of the buttons are enabled only while the license is valid, and the license button is left as it
 * is. One decoration collection is moved between the headers, so only the selected header in
 * _headers is underlined.
 */
using NotaryArchiveUI.View.NotaryServices.Settings;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// Interaction logic for UCSettings.xaml
    /// </summary>
    public partial class UCSettings : UserControl
    {
        TextDecoration _headerUnderline;
        TextDecorationCollection _headerDecorationCollection;
        /// <summary>
        /// These are the headers underlineHeader can change. A header missing from this list would
        /// keep its underline when another header is selected.
        /// </summary>
        List<TextBlock> _headers;
        public UCSettings(UCNotaryDetails ucNotaryDetails)
        {
            InitializeComponent();
            _headers = new List<TextBlock>() { headerTxtNotaryDetails, headerTxtLanguages,headerTxtProfiles, headerTxtScannerOptions, headerTxtOtherSettings, headerTxtSettings, headerTxtLicense };
            _headerUnderline = new TextDecoration();
            // The underline is drawn 4 pixels from its default position. The offset is measured in
            // device-independent units because of PenOffsetUnit.
            _headerUnderline.PenOffset = 4;
            _headerUnderline.PenOffsetUnit = TextDecorationUnit.Pixel;
            _headerDecorationCollection = new TextDecorationCollection();
            _headerDecorationCollection.Add(_headerUnderline);
            // Notary details is underlined as the default page. If the license is invalid, the
            // license click below moves the underline to the license header.
            headerTxtNotaryDetails.TextDecorations = _headerDecorationCollection;
            if (Cache.IsLicenseValid)
            {
                frameSettingsMainScreen.Navigate(ucNotaryDetails);
            }
            else
            {
                // Called with null sender and arguments, which the handler never reads.
                btnLicense_Click(null, null);
            }
            // Reads Cache.IsLicenseValid at call time, so the buttons match the license state as
            // of the latest call.
            HandleButtonsAccordingToLicense();
        }

        /// <summary>
        /// Gives the shared collection to the chosen header and clears decorations on every other
        /// header in _headers.
        /// </summary>
        private void underlineHeader(TextBlock tbToUnderline)
        {
            foreach (TextBlock header in _headers)
            {
                header.TextDecorations = header == tbToUnderline ? _headerDecorationCollection : null;
            }
        }

        public void btnNotaryDetails_OnClick(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtNotaryDetails);
            // Details, profiles and languages are refreshed through LoadData, LoadSelectedProfile
            // or Init before navigating. The other pages are shown exactly as GetUserControl
            // returns them.
            UCNotaryDetails ucNotaryDetails = Helper.GetUserControl<UCNotaryDetails>();
            ucNotaryDetails.LoadData();
            frameSettingsMainScreen.Navigate(ucNotaryDetails);
        }

        public void btnProfiles_OnClick(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtProfiles);
            UCProfiles ucProfiles = Helper.GetUserControl<UCProfiles>();
            ucProfiles.LoadSelectedProfile();
            frameSettingsMainScreen.Navigate(ucProfiles);
        }

        public void btnScannerOptions_OnClick(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtScannerOptions);
            frameSettingsMainScreen.Navigate(Helper.GetUserControl<UCScannerOptions>());
        }

        public void btnOtherSettings_OnClick(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtOtherSettings);
            frameSettingsMainScreen.Navigate(Helper.GetUserControl<UCOtherSettings>());
        }
        public void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtSettings);
            frameSettingsMainScreen.Navigate(Helper.GetUserControl<UCSystemSettings>());
        }
        public void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtLicense);
            frameSettingsMainScreen.Navigate(Helper.GetUserControl<Settings.License.UCLicenseSettings>());
        }

        /// <summary>
        /// Enables or disables six buttons together. btnLicense is not in this set, so the license
        /// page can always be reached this way.
        /// </summary>
        internal void HandleButtonsAccordingToLicense()
        {
            btnSettings.IsEnabled = Cache.IsLicenseValid;
            btnScannerOptions.IsEnabled = Cache.IsLicenseValid;
            btnProfiles.IsEnabled = Cache.IsLicenseValid;
            btnNotaryDetails.IsEnabled = Cache.IsLicenseValid;
            btnLanguages.IsEnabled = Cache.IsLicenseValid;
            btnOtherSettings.IsEnabled = Cache.IsLicenseValid;
        }

        private void btnLanguages_OnClick(object sender, RoutedEventArgs e)
        {
            underlineHeader(headerTxtLanguages);
            UCLanguages ucLanguages= Helper.GetUserControl<UCLanguages>();
            ucLanguages.Init();
            frameSettingsMainScreen.Navigate(ucLanguages);
        }
    }
}
