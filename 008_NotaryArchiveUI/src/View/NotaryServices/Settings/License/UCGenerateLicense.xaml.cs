/*
 * Collects a user's ID, phone, name and email, validates them, and requests a license key from the
 * license handler on a background task. When the returned status is Activated, it tries remote
 * activation. On success, a message box is given setValidLicense as its callback, which refreshes
 * the license cache and then opens either notary details or the load-license grid on
 * UCLicenseSettings. If remote activation fails, the user is offered SaveAction, which writes the
 * key held in _license to a .txt file. _license is shared state: the generate click sets it, and
 * SaveAction reads it.
 */
using Autofac;
using Common.Enums;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Frame = System.Windows.Controls.Frame;

namespace NotaryArchiveUI.View.NotaryServices.Settings.License
{
    public partial class UCGenerateLicense
    {
        private readonly IValidator _validator;
        private readonly ILicense _licenseHandler;
        private readonly IFileSystem _fileSystem;
        private readonly ILogs _log;
        private readonly IUserSettingsConnector _userSettingsConnector;
        /// <summary>
        /// Key returned by Generate; it stays null until a generate call returns Activated, and
        /// SaveAction writes whatever it holds.
        /// </summary>
        private string _license;

        public UCGenerateLicense(IValidator validator,
            ILicense licenseHandler, IFileSystem fileSystem, ILogs log, IUserSettingsConnector userSettingsConnector)
        {
            InitializeComponent();
            _validator = validator;
            _licenseHandler = licenseHandler;
            _fileSystem = fileSystem;
            _log = log;
            _userSettingsConnector = userSettingsConnector;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ul = Helper.GetUserControl<LicensePolicy>();
                ul.webBrowserContentViewer.Visibility = Visibility.Visible;
                ul.frameGenerateLicense.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _log.Error($"Error in btnCancel_Click", ex);
            }
        }

        private async void btnGenerateLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides any earlier error first; every failure below, including validation, ends
                // in the catch, which shows tbError again.
                tbError.Visibility = Visibility.Collapsed;
                if (string.IsNullOrWhiteSpace(tbEmail.Text) || string.IsNullOrWhiteSpace(tbPhone.Text)
                    || string.IsNullOrWhiteSpace(tbName.Text) || string.IsNullOrWhiteSpace(tbId.Text))
                {
                    // Thrown only to reach the catch, so no field-specific message is given.
                    throw new Exception("Empty fields");
                }

                // The validators' return values are ignored, so a rejection stops the flow only by
                // throwing into the catch.
                _validator.ValidateIsraeliId(tbId.Text);
                _validator.ValidateIsDigitsOnly(tbPhone.Text);
                _validator.ValidateName(tbName.Text);
                _validator.ValidateEmail(tbEmail.Text);
                var userInfo = new LicenseUserInfo { Id = tbId.Text, Email = tbEmail.Text, Phone = tbPhone.Text, Name = tbName.Text };

                pbStatus.Visibility = Visibility.Visible;
                Task<GenerateLicenseKeyResponse> response = null;

                // Generate is called off the UI thread but returns a Task that is only stored
                // here, so reading Result below waits for that task to finish.
                await Task.Run(() =>
                {
                    response = _licenseHandler.Generate(userInfo);
                });

                pbStatus.Visibility = Visibility.Collapsed;

                // Any status other than Activated falls through to the failure message.
                if (response.Result.LicenseStatus == ArchiveLicenseStatus.Activated)
                {
                    _license = response.Result.License;
                    // Remote activation runs on the UI thread with the new key; if it fails, the
                    // user is offered a save-to-file dialog instead.
                    if (_licenseHandler.ActivateLicenseRemotely(userInfo, _license))
                    {
                        CustomMessageBox.Show("טעינת רישיון", "הרשיון הופעל בהצלחה", false, setValidLicense);
                        return;
                    }

                    CustomMessageBoxOKCancel.Show("שמירת קובץ בקשת רישיון", "לאחר הורדת הקובץ יש להעביר קובץ זה לחברת אלפאסופט\n לצורך הנפקת רישיון לתוכנה", false, SaveAction, null, "אישור", "ביטול");
                    return;
                    
                }

                CustomMessageBox.Show("בקשת רישיון", "הפעולה נכשלה", true);
            }
            catch (Exception ex)
            {
                tbError.Visibility = Visibility.Visible;
                _log.Error($"Error in btnGenerateLicense_Click", ex);
            }
        }

        private void setValidLicense()
        {
            // A false result marks the cache invalid, shows a message and leaves all views
            // unchanged.
            if (!_licenseHandler.GetLicenseInformation(out var licenseInfo))
            {
                _log.Error("License expired or problem with license properties");
                Cache.IsLicenseValid = false;
                CustomMessageBox.Show("טעינת רישיון", "רישיון פג תוקף", true);
                return;
            }

            // A readable license may still forbid notary actions, so the cache takes that flag
            // rather than plain true.
            Cache.IsLicenseValid = licenseInfo.AllowNotaryActions;

            // With no license number in user settings, the user is sent to notary details with
            // focus on the first-name box instead of the license view.
            if (string.IsNullOrEmpty(_userSettingsConnector.ReadUserSettingsInDBOrCache().LicenseNumber))
            {
                Helper.GetUserControl<UCSettings>().btnNotaryDetails_OnClick(null, null);
                Helper.GetUserControl<UCNotaryDetails>().firstNameTextBox.Focus();
                return;
            }

            var ul = Helper.GetUserControl<UCLicenseSettings>();
            // Reloads the license, refreshes the main window and settings buttons, then shows only
            // the load-license grid.
            ul.HandleUIAccordingToLicense(true);
            ul.frameLicensePolicy.Visibility = Visibility.Collapsed;
            ul.stButton.Visibility = Visibility.Hidden;
            ul.gridLoadLicense.Visibility = Visibility.Visible;
        }

        public void SaveAction()
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = "Text File | *.txt",
                    Title = "Save a text file",
                    FileName = "request.txt"
                };

                if (dialog.ShowDialog() == true)
                {
                    // Forces a .txt extension: e.g. request.dat becomes request.txt, and a name
                    // with no extension gets .txt appended.
                    string fullPath = _fileSystem.Path.GetExtension(dialog.FileName) == ".txt"
                        ? dialog.FileName
                        : _fileSystem.Path.ChangeExtension(dialog.FileName, ".txt");

                    _fileSystem.File.WriteAllText(fullPath, _license);
                    // After writing, UCLicenseSettings switches to its load-license grid with the
                    // request frame and buttons hidden.
                    var ul = Helper.GetUserControl<UCLicenseSettings>();
                    ul.frameLicensePolicy.Visibility = Visibility.Hidden;
                    ul.stButton.Visibility = Visibility.Collapsed;
                    ul.gridLoadLicense.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error in SaveAction", ex);
                // Errors here, including a failed write, are shown to the user with the exception
                // text.
                CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }
    }
}
