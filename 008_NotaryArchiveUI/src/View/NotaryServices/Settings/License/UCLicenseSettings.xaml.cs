/*
 * Shows the license's expiration date and active status, and lets the user either start a license
 * request through LicensePolicy in a frame or paste or load a key and activate it. loadLicense
 * reads license info into _licenseInfo and sets Cache.IsLicenseValid. switchUIAccordingToLicense
 * then colours the date and status, and throughout, a return value of true means invalid.
 * HandleUIAccordingToLicense wraps this and also refreshes MainWindow and UCSettings; it is called
 * here after activation and from UCGenerateLicense. The constructor loads the license once so the
 * fields are filled before first display.
 */
using Common.Enums;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Frame = System.Windows.Controls.Frame;
using System.Configuration;

namespace NotaryArchiveUI.View.NotaryServices.Settings.License
{
    public partial class UCLicenseSettings
    {
        private readonly ILicense _lic;
        private readonly ILogs _log;
        private readonly IFileSystem _fileSystem;
        private readonly IUserSettingsConnector _userSettingsConnector;
        /// <summary>
        /// Last license read by loadLicense; it is reused without re-reading when loadLicense is
        /// called with reload false.
        /// </summary>
        private ArchiveAndSigningLicense _licenseInfo;

        public UCLicenseSettings(ILicense licenseHandler,
            ILogs log, IFileSystem fileSystem, IUserSettingsConnector userSettingsConnector)
        {
            InitializeComponent();
            _lic = licenseHandler;
            _log = log;
            _fileSystem = fileSystem;
            _userSettingsConnector = userSettingsConnector;
            loadLicense(true);
        }

        /// <summary>
        /// Returns true when the license is invalid. With reload true it re-reads license info; a
        /// failed read forces the cache to false and still updates the UI from whatever
        /// _licenseInfo then holds.
        /// </summary>
        private bool loadLicense(bool reload)
        {
            if (reload)
            {
                if (!_lic.GetLicenseInformation(out _licenseInfo))
                {
                    _log.Error("License expired or problem with license properties");
                    Cache.IsLicenseValid = false;
                    switchUIAccordingToLicense();
                    return true;
                }
            }

            // Validity comes only from AllowNotaryActions; the date check below only colours the
            // text.
            Cache.IsLicenseValid = _licenseInfo.AllowNotaryActions;
            return switchUIAccordingToLicense();
        }

        private bool switchUIAccordingToLicense()
        {
            tbDate.Text = _licenseInfo.ExpirationDate.ToString("dd-MM-yyyy");
            // The date is red when unset (MinValue) or on or after expiry day, and green
            // otherwise; e.g. expiring today shows red with a last-day suffix, while expiring
            // tomorrow shows green.
            if (_licenseInfo.ExpirationDate == DateTime.MinValue || DateTime.Now.Date >= _licenseInfo.ExpirationDate.Date)
            {
                tbDate.Foreground = Brushes.Red;
                if (_licenseInfo.ExpirationDate.Date == DateTime.Now.Date)
                    tbDate.Text = _licenseInfo.ExpirationDate.ToString("dd-MM-yyyy") + " (יום אחרון)";
            }
            else
            {
                tbDate.Foreground = Brushes.Green;
            }

            // The return value mirrors the cache: false for valid and true for invalid, matching
            // loadLicense.
            if (Cache.IsLicenseValid)
            {
                tbStatus.Text = "פעיל";
                tbStatus.Foreground = Brushes.Green;
                return false;
            }
            else
            {
                tbStatus.Text = "לא פעיל";
                tbStatus.Foreground = Brushes.Red;
                return true;
            }
        }

        private void btnLoadLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the key-entry buttons and grid without hiding the request frame.
                stButton.Visibility = Visibility.Visible;
                gridLoadLicense.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnLoadLicense_Click", ex);
            }
        }

        private void btnGenerateRequest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the load area, resets the shared LicensePolicy to its browser view and
                // shows it in the frame.
                stButton.Visibility = Visibility.Collapsed;
                gridLoadLicense.Visibility = Visibility.Collapsed;
                var up = Helper.GetUserControl<LicensePolicy>();
                up.frameGenerateLicense.Visibility = Visibility.Collapsed;
                up.webBrowserContentViewer.Visibility = Visibility.Visible;
                frameLicensePolicy.Visibility = Visibility.Visible;
                frameLicensePolicy.Navigate(up);
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnGenerateRequest_Click", ex);
            }
        }

        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbError.Visibility = Visibility.Collapsed;
                // The whole rich-text content is the key; its Text includes trailing line breaks,
                // which Trim removes before activation.
                var textRange = new TextRange(rtbLicenseRequestCode.Document.ContentStart, rtbLicenseRequestCode.Document.ContentEnd);

                if (string.IsNullOrWhiteSpace(textRange.Text))
                {
                    tbError.Visibility = Visibility.Visible;
                    return;
                }

                pbStatus.Visibility = Visibility.Visible;
                // Defaults to Failed, so an exception inside the background task, which is only
                // logged, is reported as a failed activation.
                var response = ArchiveLicenseStatus.Failed;
                var licenseActivationKey = string.Empty;

                await Task.Run(() =>
                {
                    try
                    {
                        // Ensures a License folder exists under the configured rootFilePath before
                        // activating.
                        _fileSystem.Directory.CreateDirectory(_fileSystem.Path.Combine(ConfigurationManager.AppSettings["rootFilePath"], "License"));
                        licenseActivationKey = textRange.Text.Trim();
                        response = _lic.Activate(licenseActivationKey);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error in licenseHandler.Activate", ex);
                    }
                });

                pbStatus.Visibility = Visibility.Collapsed;
                // Failed and LicenseActivatedBefore each show a message and still refresh the UI
                // from the current license.
                if (response == ArchiveLicenseStatus.Failed)
                {
                    CustomMessageBox.Show("טעינת רישיון", "הפעלת הרישיון נכשלה", true);
                    HandleUIAccordingToLicense(true);
                    return;
                }

                if (response == ArchiveLicenseStatus.LicenseActivatedBefore)
                {
                    CustomMessageBox.Show("טעינת רישיון", "רשיון זה הופעל בעבר, לא ניתן להפעיל רשיון שהופעל.", true);
                    HandleUIAccordingToLicense(true);
                    return;
                }

                // A false result means the reloaded license is valid, so the user is sent on to
                // fill in notary details.
                if (!HandleUIAccordingToLicense(true))
                {
                    CustomMessageBox.Show("טעינת רישיון", "הפעלת הרישיון בוצעה בהצלחה\nנא עבור ללשונית 'פרטי נוטריון' ומלא\\י את פרטייך",
                        false, null);
                    Helper.GetUserControl<UCSettings>().btnNotaryDetails_OnClick(null, null);
                    Helper.GetUserControl<UCNotaryDetails>().firstNameTextBox.Focus();
                    return;
                }

                // Reached when activation returned another status but the reloaded license is not
                // valid.
                CustomMessageBox.Show("טעינת רישיון", "רישיון אינו חוקי", true);
            }
            catch (Exception ex)
            {
                // Any unexpected error marks the license invalid in the cache.
                Cache.IsLicenseValid = false;
                _log.Error($"Error in SaveAction", ex);
                CustomMessageBox.Show("שגיאה התקנה רישיון", ".log נא להתייץ עם קובץ", true);
            }
        }

        /// <summary>
        /// false- license is valid, true-license is invalid
        /// </summary>
        public bool HandleUIAccordingToLicense(bool licReload)
        {
            // Reloads or reuses license info, then refreshes MainWindow and UCSettings so they
            // follow the new Cache.IsLicenseValid.
            var licStatus = loadLicense(licReload);
            Helper.GetUserControl<MainWindow>().VisualizeMainWindowByLicense();
            Helper.GetUserControl<UCSettings>().HandleButtonsAccordingToLicense();

            return licStatus;
        }

        private void btnDownloadFromFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads a .txt file's text into the key box, replacing any content, and reveals
                // stButton; activation still waits for the OK click.
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Text File | *.txt",
                    FileName = "license.txt"
                };

                if (dialog.ShowDialog() == true)
                {
                    string text = _fileSystem.File.ReadAllText(dialog.FileName);
                    rtbLicenseRequestCode.Document.Blocks.Clear();
                    rtbLicenseRequestCode.Document.Blocks.Add(new Paragraph(new Run(text)));
                    stButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnDownloadFromFile_Click", ex);
                CustomMessageBox.Show("שגיאה התקנה רישיון", ".log נא להתייץ עם קובץ", true);
            }
        }
    }
}
