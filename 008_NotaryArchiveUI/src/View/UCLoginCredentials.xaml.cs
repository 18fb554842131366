/*
 * Runs a two-step notary login. The first OK click only reveals the credentials panel, and the
 * second checks the entered ID and password. It then loads the certificate from the smart card on
 * a worker thread and checks its password and notary title. For a licensed notary it also confirms
 * with the remote service that the notary is active, and warns about a missing signature image or
 * seal. After a successful check it saves the PIN and signature image in Cache, opens the main
 * window, and loads languages, prices and templates. _passMode and _isValid carry state between
 * clicks, worker tasks and pricesTemplatesDownload, and the reveal checkbox keeps the two password
 * inputs in sync.
 */
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using System.Windows.Forms;
using FileHandler;
using NotaryArchiveUI.ViewModel;
using Autofac;
using NotaryArchiveUI.Handlers;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// Interaction logic for UCLoginCredentials.xaml
    /// </summary>
    public partial class UCLoginCredentials
    {

        /// <summary>
        /// Certificate read from the smart card for the entered ID. It is replaced on every
        /// validation attempt, including failed ones.
        /// </summary>
        private X509Certificate2 _xcer;
        private readonly IBL _bl;
        private readonly ISmartCard _smartCardHandler;
        private readonly IFileHandler _fileHandler;
        private readonly ILogs _log;
        private readonly IUserLanguages _userLanguages;
        /// <summary>
        /// Assigned only in the constructor; the remote activity check and the language, price and
        /// template downloads all go through it.
        /// </summary>
        private INotaryServiceAPIConnector _notaryServiceAPIConnector;
        /// <summary>
        /// Login stage. 0 means the credentials panel is hidden and the next OK click reveals it;
        /// after that click it becomes 1 and later clicks run validation. Cancel sets it back to 0.
        /// </summary>
        private int _passMode;
        /// <summary>
        /// ID and password are copied here on the UI thread before the worker task runs, because
        /// WPF controls can't be read from another thread.
        /// </summary>
        private string _userId;
        private string _password;
        /// <summary>
        /// Result of the certificate check, written by the first worker task and read on the UI
        /// thread after the await. pricesTemplatesDownload can later set it to false, which ends
        /// the login with an error box.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// The credentials panel starts collapsed so that the first OK click can reveal it.
        /// </summary>
        public UCLoginCredentials(ILogs log, IBL bl, ISmartCard smartCard, IFileHandler fileHandler, 
            INotaryServiceAPIConnector notaryServiceAPIConnector, IUserLanguages userLanguages)
        {
            InitializeComponent();
            _fileHandler = fileHandler;
            _log = log;
            _bl = bl;
            _smartCardHandler = smartCard;
            _notaryServiceAPIConnector = notaryServiceAPIConnector;
            _userLanguages = userLanguages;
            _passMode = 0;
            _log.Debug("Inside Login Credentials Control");
            pnlCredentials.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides this frame inside UCLogin, shows the menu again and resets _passMode, so the next
        /// OK click starts at the prompt stage. The typed text is left in the fields.
        /// </summary>
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            _log.Debug("User cancelled login");
            UCLogin login = Helper.GetUserControl<UCLogin>();
            login.frameCredentials.Visibility = Visibility.Collapsed;
            errorText.Visibility = Visibility.Collapsed;
            login.spMenu.Visibility = Visibility.Visible;
            _passMode = 0;
        }

        /// <summary>
        /// Async void event handler. Any exception from the steps below, including ones rethrown
        /// after an await, lands in the outer catch.
        /// </summary>
        private async void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            string remoteApiErrorMessage = string.Empty;
            try
            {
                // First click: show the username and password fields and move to the validation
                // stage.
                if (_passMode == 0)
                {
                    // is caller mode - get user name and password
                    txtLoginSubText.Text = "יש להזין פרטי התחברות";
                    pnlCredentials.Visibility = Visibility.Visible;
                    tbUserName.Focus();
                    _passMode++;
                }
                else
                {
                    // call with user credentilas and get certificate and validate password
                    errorText.Visibility = Visibility.Collapsed;
                    // Settings are read first because both the personal ID comparison and the
                    // later license number checks need them.
                    UserSettings settings = _bl.Settings.ReadUserSettingsDB();

                    // validations
                    if (string.IsNullOrWhiteSpace(tbUserName.Text))
                    {
                        tbErrorText.Text = "יש להזין מספר תעודת זהות חוקי";
                        errorText.Visibility = Visibility.Visible;
                        tbUserName.Focus();
                        return;
                    }
                    // Fails only when both inputs are blank, because in reveal mode the password
                    // is typed into passwordTxtBox instead of pbPassword.
                    if ((string.IsNullOrWhiteSpace(pbPassword.Password)) &&
                        (string.IsNullOrWhiteSpace(passwordTxtBox.Text) ))
                    {
                        tbErrorText.Text = "יש להזין את הסיסמה";
                        errorText.Visibility = Visibility.Visible;
                        pbPassword.Focus();
                        return;
                    }

                    // ValidateIsraeliId reports an invalid ID by throwing, so any exception here
                    // becomes the invalid-ID message.
                    var validatorHandler = new ValidatorHandler();
                    try
                    {
                        validatorHandler.ValidateIsraeliId(tbUserName.Text);
                    }
                    catch
                    {
                        tbErrorText.Text = "יש להזין מספר תעודת זהות חוקי";
                        errorText.Visibility = Visibility.Visible;
                        return;
                    }
                    
                    // When the settings hold a personal ID, the entered ID must match it after
                    // trimming and lowercasing. A blank stored ID skips this check.
                    if((!string.IsNullOrWhiteSpace(settings.PersonalId)) && 
                       (settings.PersonalId.Trim().ToLower() != tbUserName.Text.Trim().ToLower()))
                    {
                        tbErrorText.Text = "מספר הת\"ז המסופקת אינה תואמת לת\"ז בהגדרות";
                        errorText.Visibility = Visibility.Visible;
                        return;
                    }

                    if (_passMode > 0)
                    {
                        SystemSettingsVM systemSettingsVM;
                        // In reveal mode the visible text is copied into pbPassword so that
                        // pbPassword.Password holds the password in both modes; later steps read
                        // it from there.
                        if (revealModeCheckBox.IsChecked == true)
                        {
                            pbPassword.Password = passwordTxtBox.Text;
                        }
                        pbStatus.Visibility = Visibility.Visible;
                        _userId = tbUserName.Text;
                        _password = pbPassword.Password;
                        string certErrorText = string.Empty;
                        string certErrorHebText = string.Empty;

                        // For UI responsiveness make it run on thread
                        await Task.Run(() =>
                        {
                            try
                            {
                                // Get certificate from token using given password
                                _xcer = _smartCardHandler.LoadCertificate(_userId, true);
                                _isValid = _smartCardHandler.IsValidCertificatePassword(_xcer, _password);

                                // Extra validation - check is certificate title is notary
                                if (_isValid)
                                {
                                    // The title check runs only after the password is accepted, so
                                    // each failure gets its own message.
                                    _isValid = _smartCardHandler.IsContainNotaryTitleInCertificate(_xcer);
                                    if (!_isValid)
                                    {
                                        certErrorText = "Certificate doesn't contain notary title in the correct format";
                                        certErrorHebText = "התעודה אינה מכילה כותרת נוטריון בפורמט הנכון";
                                    }
                                }
                                else
                                {
                                    certErrorText = "Invalid certificate password";
                                    certErrorHebText = "אחד או יותר מהנתונים שגויים. יש לנסות שנית";
                                }

                                if (!_isValid)
                                {
                                    _log.Error(certErrorText);
                                }
                            }
                            catch (Exception exc)
                            {
                                _isValid = false;
                                certErrorText = "Cerificate error: " + exc.Message;
                                certErrorHebText = "שגיאת תעודה";
                                _log.Error(certErrorText);
                            }
                        });
                        pbStatus.Visibility = Visibility.Collapsed;
                        if (!_isValid)
                        {
                            tbErrorText.Text = certErrorHebText;
                            errorText.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            //at this stage the password and certificate is valid.
                            errorText.Visibility = Visibility.Collapsed;
                            
                            // Remote checks run only when a license number is configured; without
                            // one, login goes straight to the reminder and the main window.
                            if (!string.IsNullOrWhiteSpace(settings.LicenseNumber))
                            {
                                // If the notary is not active, a non-empty error message means the
                                // service could not be reached, and an empty one means the notary
                                // is not on the approved list. In both cases the method returns
                                // before Cache is filled or the main window opens.
                                if (!_notaryServiceAPIConnector.IsNotaryActive(out remoteApiErrorMessage)
                            )
                                {
                                    if (!string.IsNullOrEmpty(remoteApiErrorMessage))
                                    {
                                        CustomMessageBox.Show("שגיאה", "יש בעיה תקשורת עם שרות מרוחק", true);
                                    }
                                    else
                                    {
                                        CustomMessageBox.Show("שגיאה", "הנוטריון לא נמצא ברשימת הנוטריונים המאושרים של משרד המשפטים", true);
                                    }
                                    return;
                                }
                                // A missing signature image and a missing seal each raise their
                                // own warning, with a longer text when the other item is present.
                                // These are warnings only and login continues.
                                if (settings.SignatureImageBytes == null)
                                {
                                    if (Cache.CurrentProfile.Seal != null)
                                    {
                                        CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ החתימה עבור הפרופיל שלך\nנא לפנות לfenrofen בבקשה", true);
                                    }
                                    else
                                    {
                                        CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ החתימה עבור הפרופיל שלך", true);

                                    }
                                }
                                if (Cache.CurrentProfile.Seal == null)
                                {
                                    if (settings.SignatureImageBytes != null)
                                    {
                                        CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ חותם עבור הפרופיל שלך\nנא לפנות לfenrofen בבקשה", true);
                                    }
                                    else
                                    {
                                        CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ חותם עבור הפרופיל שלך", true);
                                    }
                                }
                            }

                            // The backup reminder runs before the main window opens and may set
                            // the main window message itself.
                            ShowBackupAndNotActiveReminderIfNeeded();

                            // The PIN is kept in Cache so that code elsewhere can read it after
                            // the login control closes.
                            Cache.CertificatePin = pbPassword.Password;
                            Cache.SettingsSignatureImage = new FileData()
                            {
                                Bytes = settings.SignatureImageBytes,
                                Extension = settings.SignatureImageExtention
                            };
                            // Open MainWindow
                            MainWindow mainWindow = Helper.GetUserControl<MainWindow>();
                            mainWindow.frameFullWindow.Visibility = Visibility.Hidden;
                            mainWindow.gridMainWindow.Visibility = Visibility.Visible;
                            mainWindow.CloseLoginFrameAndShowMainWindow();

                            if (!string.IsNullOrWhiteSpace(settings.LicenseNumber))
                            {
                                // A language download error only shows a warning. What follows
                                // depends on whether Cache.AllLanguages ends up null.
                                Cache.AllLanguages = _notaryServiceAPIConnector.GetLanguages(out remoteApiErrorMessage);

                                if (!string.IsNullOrEmpty(remoteApiErrorMessage))
                                {
                                    CustomMessageBox.Show("בעיה שרות מרוחק", "בעיה הורדת שפות\nנא לפנות לfenrofen בבקשה", true);
                                }
                            }
                            // When Cache.AllLanguages is null, the language, price and template
                            // step is skipped entirely.
                            if (Cache.AllLanguages != null)
                            {
                                var langVM = Helper.GetUserControl<LanguagesVM>();
                                // The fetch indicator is shown around the language file read and
                                // hidden again afterwards.
                                langVM.Visibility_FetchNotaryDataFromWebP = Visibility.Visible;

                                _userLanguages.ReadFromLanguageFile();

                                langVM.Visibility_FetchNotaryDataFromWebP = Visibility.Collapsed;
                                langVM.LanguagesP = Cache.UserLanguages.LanguagesInputs.ToObservableCollection();
                                // Selects the first user language. An empty list throws here, and
                                // the outer catch handles it.
                                langVM.CurrentLanguageP = langVM.LanguagesP[0];

                                string captionErrorHebText = string.Empty;
                                string mainErrorHebText = string.Empty; 
                                
                                // For UI responsiveness
                                await Task.Run (() =>
                                {
                                    if (!string.IsNullOrWhiteSpace(settings.LicenseNumber))
                                    {
                                        pricesTemplatesDownload(settings, ref remoteApiErrorMessage, ref captionErrorHebText, ref mainErrorHebText);
                                    }
                                    else
                                    {
                                        if (!_fileHandler.Exists(Cache.UserLanguagesPath))
                                        {
                                            _userLanguages.SerializeFileFromCacheToJson();
                                        }
                                    }
                                });
                                // _isValid was true before this task, so a false value here comes
                                // from pricesTemplatesDownload. The main window is already open at
                                // this point, so only the error box is shown and the settings
                                // message step is skipped.
                                if (!_isValid)
                                {
                                    CustomMessageBox.Show(captionErrorHebText, mainErrorHebText, true);
                                    return;
                                }
                            }

                            systemSettingsVM = Helper.GetUserControl<SystemSettingsVM>();
                            // The configuration warning is set only when no other main window
                            // message exists and this is not the first run.
                            if (string.IsNullOrEmpty(systemSettingsVM.MainWindowMessageP) && (systemSettingsVM.IsNotFirstRun))
                            {
                                if (!systemSettingsVM.IsUserActive || (Cache.CurrentProfile.Seal == null))
                                {
                                    systemSettingsVM.MainWindowMessageP = "המערכת אינה מוגדרת או הוגדרה באופן חלקי לפעולות של נוטריון";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any unexpected failure is logged, reported with a generic message, and the
                // progress bar is hidden again.
                _log.Error("Error in btnOk_OnClick", exc);
                CustomMessageBox.Show("בעיה כניסה לנוטריון", "נא לפנות לfenrofen בבקשה", true);
                pbStatus.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs on the worker thread and reports back through its ref arguments and _isValid.
        /// Templates are fetched only if the prices download returned no error. Every exception is
        /// logged, but only TaskCanceledException sets the error texts and marks the login invalid;
        /// other exceptions leave _isValid unchanged.
        /// </summary>
        private void pricesTemplatesDownload(UserSettings settings, ref string remoteApiErrorMessage, ref string captionErrorHebText, ref string mainErrorHebText)
        {
            try
            {
                Cache.AllPrices = _notaryServiceAPIConnector.GetPrices(out remoteApiErrorMessage);
                if (!string.IsNullOrEmpty(remoteApiErrorMessage))
                {
                    captionErrorHebText = "בעיה הורדת מחירון";
                    mainErrorHebText = "בעיה שרות מרוחק\nנא לפנות לfenrofen בבקשה";
                    _isValid = false;
                }

                // Templates download
                if (_isValid)
                {
                    _notaryServiceAPIConnector.ReadAndUpdateTemplates(out remoteApiErrorMessage);
                    if (!string.IsNullOrEmpty(remoteApiErrorMessage))
                    {
                        captionErrorHebText = "בעיה הורדת תבניות";
                        mainErrorHebText = "בעיה שרות מרוחק\nנא לפנות לfenrofen בבקשה";
                        _isValid = false;
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error("Failed to Update data from remote service", exc);
                if (exc is TaskCanceledException)
                {
                    captionErrorHebText = "בעיה בקשה HTTP";
                    mainErrorHebText = "שרות מרוחק לא עונה בזמן הסביר";
                    _isValid = false;
                }
            }
        }

        /// <summary>
        /// shows backup reminder if needed
        /// </summary>
        private void ShowBackupAndNotActiveReminderIfNeeded()
        {
            // BackupWarningInDaysP is parsed with int.Parse, so a non-numeric value throws and is
            // reported through the catch below. An unparseable last backup date produces no
            // reminder.
            SystemSettingsVM systemSettingsVM = Helper.GetUserControl<SystemSettingsVM>();
            try
            {
                int backupWarningInDays = int.Parse(systemSettingsVM.BackupWarningInDaysP);
                if (DateTime.TryParse(systemSettingsVM.LastBackupDateP, out DateTime lastBackupDate))
                {
                    // Whole days only, because TimeSpan.Days truncates. For example, a last backup
                    // 10 days and 5 hours ago gives 10.
                    int numberOfDaysFromLastBackup = (DateTime.Now - lastBackupDate).Days;
                    // A gap of more than 1000 days is treated as no backup ever made, so no
                    // reminder is shown.
                    if (numberOfDaysFromLastBackup > 1000)
                    {
                        // no backup was ever done
                        return;
                    }
                    // not active notaries don't have the right to make backups
                    if ((numberOfDaysFromLastBackup >= backupWarningInDays) 
                        && (systemSettingsVM.BackupTypeSelected == BackUpType.Manually) 
                        && systemSettingsVM.IsUserActive
                        && (Cache.CurrentProfile.Seal != null))
                    {
                        string message = $"חלפו {numberOfDaysFromLastBackup} ימים מאז בוצע הגיבוי האחרון. מומלץ לבצע גיבוי.";
                        CustomMessageBox.Show("גיבוי", message, true);
                        systemSettingsVM.MainWindowMessageP = "לא בוצע גיבוי לנתונים השמורים.\nעל מנת לעשות זאת יש ללחוץ על הגדרות -> גיבוי פרטי נוטריון";
                    }

                }
            }
            catch (Exception exc)
            {
                _log.Error("Something went wrong in ShowBackupReminderIfNeeded: " + exc);
                CustomMessageBox.Show("גיבוי", "אנא עיין ביומן משהו קרה תוך כדי גיבוי", true);
                return;
            }
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault treats an indeterminate checkbox as unchecked. The text is copied
            // in both directions so that the input being shown always holds the current password
            // before it takes focus.
            if (revealModeCheckBox.IsChecked.GetValueOrDefault())
            {
                passwordTxtBox.Text = pbPassword.Password;
                pbPassword.Visibility = Visibility.Hidden;
                passwordTxtBox.Visibility = Visibility.Visible;
                passwordTxtBox.Focus();
            }
            else
            {
                pbPassword.Password = passwordTxtBox.Text;
                pbPassword.Visibility = Visibility.Visible;
                passwordTxtBox.Visibility = Visibility.Hidden;
                pbPassword.Focus();
            }
        }
    }
}
