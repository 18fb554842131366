/*
 * Lets the user pick a backup folder, run a backup now, restore from a backup zip, and set how
 * many days pass before a backup warning appears. The control binds its grid to the shared
 * settings view model and keeps its own copy of the user settings read at construction; both are
 * updated together whenever the path or last-backup date changes. Both manual and automatic
 * backups build a time-stamped zip name, run the export on a worker thread, then store the date
 * and refresh the last-backup label. A restore is offered only after an automatic backup of the
 * current data succeeds.
 */
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.ViewModel;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCSystemSettings.xaml
    /// </summary>
    public partial class UCSystemSettings : UserControl
    {
        private ILogs _log;
        private IBL _bl;
        private IBackUp _backupObject;
        private IUserSettings _settings;
        private IFileSystem _fileSystem;
        private IValidator _validator;
        private SystemSettingsVM _systemSettingsVM;
        /// <summary>
        /// True while the path text box holds an edit the user has not yet confirmed or replaced
        /// through the path button; while set, Backup Now refuses to run.
        /// </summary>
        private bool _backupPathTextChanged;
        /// <summary>
        /// Set only by the cancel callback given to the path confirmation box, and read right after
        /// that box is shown.
        /// </summary>
        private bool _backupPathCancelled;
        /// <summary>
        /// Lets the text-changed handler skip the first data-transfer notification, so the initial
        /// binding of the stored path does not count as a user edit.
        /// </summary>
        private bool isFirstRun;

        public UCSystemSettings(ILogs log, IBL bl, IFileSystem fileSystem,
            SystemSettingsVM systemSettingsVM, IBackUp backupObject, IValidator validator)
        {
            try
            {
                isFirstRun = true;
                InitializeComponent();

                _log = log;
                _bl = bl;
                _backupObject = backupObject;
                // The settings object read here is the one later written back after each backup,
                // so path and date changes must be applied to it as well as to the view model.
                _settings = _bl.Settings.ReadUserSettingsDB();
                _fileSystem = fileSystem;
                _systemSettingsVM = systemSettingsVM;
                _validator = validator;
                // Fills the last-backup label from the stored date before any backup runs.
                fixBackupLastDate();
                gridSystemSettings.DataContext = _systemSettingsVM;
                // ucTimePicker shows the backup warning interval in days.
                if (int.TryParse(_systemSettingsVM.BackupWarningInDaysP, out var backupWarningInDays))
                {
                    ucTimePicker.NumValue = backupWarningInDays;
                }
                _backupPathTextChanged = false;

                if (Cache.AutoBackup)
                {
                    Cache.AutoBackupMessage = "מבצע גיבוי אוטומטי";
                    // The backup starts without being awaited, so the constructor returns while it
                    // is still running; AutoBackupProcess clears Cache.AutoBackup when it ends.
                    new Action(async () => { await AutoBackupProcess(); }).Invoke();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCSystemSettings ctor", ex);
            }
        }

        /// <summary>
        /// Raised on a binding data transfer for the path box; every transfer after the first marks
        /// the path as edited.
        /// </summary>
        private void backupPathTextChangedEventHandler(object sender, DataTransferEventArgs e)
        {
            if (!isFirstRun)
            {
                _backupPathTextChanged = true;
            }
            isFirstRun = false;
        }

        /// <summary>
        /// Click is raised before the button's command runs, so the picker's days reach the view
        /// model before UpdateSystemSettings saves it.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            _systemSettingsVM.BackupWarningInDaysP = ucTimePicker.NumValue.ToString();
        }

        private void cancelBackupPathAction()
        {
            _backupPathCancelled = true;
        }

        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            if (_backupPathTextChanged)
            {
                // Reset first so that only the cancel callback of this box can leave it true; the
                // flag then decides between reopening the folder dialog and keeping the typed
                // path.
                _backupPathCancelled = false;
                CustomMessageBoxOKCancel.Show("בחירת נתיב גיבוי", "נתיב לגיבוי השתנה.\nהאם אתם מעוניינים לשמור את הנתיב הזה?", false, null,
                    cancelBackupPathAction, "אישור", "ביטול");
                if (_backupPathCancelled)
                {
                    selectBackupPathFromDialog();
                }
                else
                {
                    TextBox tbPath = (TextBox)this.FindName("backupPathText");
                    // The typed path is trimmed before the existence check, so a path with
                    // surrounding spaces passes if the trimmed folder exists, and the trimmed form
                    // is what gets stored.
                    if (string.IsNullOrWhiteSpace(tbPath.Text) || !Directory.Exists(tbPath.Text.Trim()))
                    {
                        CustomMessageBox.Show("בחירת נתיב גיבוי", "נתיב לא קיים", true, null);
                        return;
                    }

                    // The chained assignment keeps the view model and the settings object on the
                    // same path, and clearing the flag re-enables Backup Now.
                    _systemSettingsVM.BackupPathP = _settings.BackupPath = tbPath.Text.Trim();
                    _backupPathTextChanged = false;
                }

            }
            else
            {
                selectBackupPathFromDialog();
            }
        }

        private void selectBackupPathFromDialog()
        {
            using (System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // If the dialog is cancelled nothing changes, and an unconfirmed edit stays
                // pending.
                if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _systemSettingsVM.BackupPathP = _settings.BackupPath = folderDlg.SelectedPath;
                    _backupPathTextChanged = false;
                }
            }
        }

        /// <summary>
        /// Refuses while a typed path is unconfirmed or when no path is stored; otherwise asks for
        /// confirmation and runs manualExport from the OK callback.
        /// </summary>
        private void btnBackupNow_Click(object sender, RoutedEventArgs e)
        {
            if (_backupPathTextChanged)
            {
                CustomMessageBox.Show("בחירת נתיב גיבוי", "נתיב לגיבוי השתנה. לחצ על 'שינוי' כדי לאשר או לבטל את השינויים.", true, null);
                return;
            }

            if (string.IsNullOrWhiteSpace(_settings.BackupPath))
            {
                CustomMessageBox.Show("בחירת נתיב גיבוי", "לא נבחר נתיב לגיבוי", true, null);
                return;
            }

            CustomMessageBoxOKCancel.Show("גיבוי נתונים", "הנתונים ישמרו כקובץ zip במיקום שנבחר.\nהאם להמשיך?", false,
                new Action(
                    manualExport), null, "אישור", "ביטול");
        }

        private async void manualExport()
        {
            try
            {
                pbStatus.Visibility = Visibility.Visible;
                string fileName = "";
                // Creates the folder if it is missing; an existing folder is left as is.
                Directory.CreateDirectory(_settings.BackupPath);

                // The name carries the time to the second with invariant digits, in the form
                // NotaryBackup_dd_MM_yyyy_HH_mm_ss.zip, so backups made in different seconds get
                // distinct files.
                fileName = _fileSystem.Path.Combine(_settings.BackupPath,
                    $"NotaryBackup_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture)}.zip");
                txtErrorText.Foreground = Brushes.Green;
                txtErrorText.Text = "נא להמתין, מתבצע גיבוי";

                // The export runs on a worker thread; the await resumes on the UI thread, so the
                // control updates that follow run on the thread that owns them.
                if (!await Task.Run(() => _backupObject.BackupExport(fileName)))
                {
                    _log.Error("Failed to backup data, please check you log file");
                    CustomMessageBox.Show("גיבוי", "תהליך הגיבוי נכשל\nיש לוודא שהמיקום הנבחר חוקי\nושיש מספיק שטח אחסון להכיל את המידע", true, null);
                    pbStatus.Visibility = Visibility.Hidden;
                    txtErrorText.Text = "";
                    return;
                }

                txtErrorText.Foreground = Brushes.Red;
                txtErrorText.Text = "";
                // The slashes are quoted so they stay literal slashes whatever date separator the
                // current culture uses.
                _settings.LastBackupDate = _systemSettingsVM.LastBackupDateP = DateTime.Now.ToString("dd'/'MM'/'yyyy");
                _bl.Settings.UpdateUserSettingsDB(_settings, false);
                fixBackupLastDate();
                pbStatus.Visibility = Visibility.Hidden;
                CustomMessageBox.Show("גיבוי", "תהליך הגיבוי בוצע בהצלחה\nמומלץ לשמור קובץ זה גם בהתקן חיצוני/בענן", false, null);
                _systemSettingsVM.MainWindowMessageP = "";
            }
            catch (Exception ex)
            {
                _log.Error("Failed to backup all data", ex);
                CustomMessageBox.Show("גיבוי", "תהליך הגיבוי נכשל\nיש לוודא שהמיקום הנבחר חוקי\nושיש מספיק שטח אחסון להכיל את המידע", true, null);
                pbStatus.Visibility = Visibility.Hidden;
                txtErrorText.Text = "";
            }
        }

        /// <summary>
        /// Returns true only when the export reports success and the new date is saved; a false
        /// export result, or any exception, such as from an empty backup path, gives false.
        /// </summary>
        public async Task<bool> AutoBackupProcess()
        {
            try
            {
                txtErrorText.Foreground = Brushes.Green;
                txtErrorText.Text = Cache.AutoBackupMessage;
                pbStatus.Visibility = Visibility.Visible;

                string fileName = "";
                Directory.CreateDirectory(_settings.BackupPath);
                fileName = _fileSystem.Path.Combine(_settings.BackupPath,
                    $"NotaryBackup_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture)}.zip");

                if (!await Task.Run(() => _backupObject.BackupExport(fileName)))
                {
                    _log.Error("Failed to backup all data, please check you log file");
                    CustomMessageBox.Show("גיבוי", "תהליך הגיבוי נכשל\nיש לוודא שהמיקום הנבחר חוקי\nושיש מספיק שטח אחסון להכיל את המידע", true, null);
                    return false;
                }

                // Unlike manualExport, this also records the date in Cache.LastBackupDate.
                _settings.LastBackupDate = _systemSettingsVM.LastBackupDateP = Cache.LastBackupDate = DateTime.Now.ToString("dd'/'MM'/'yyyy");
                _bl.Settings.UpdateUserSettingsDB(_settings, false);
                fixBackupLastDate();
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to backup all data", ex);
                return false;
            }
            finally
            {
                // Runs on every outcome, so the progress bar and status text are always reset and
                // Cache.AutoBackup is cleared even when the backup fails.
                pbStatus.Visibility = Visibility.Hidden;
                txtErrorText.Foreground = Brushes.Red;
                txtErrorText.Text = "";
                Cache.AutoBackup = false;
            }
        }

        private void fixBackupLastDate()
        {
            TextBlock txtLastBackup = (TextBlock)this.FindName("txtLastBackup");
            // An empty date or the value 1/1/1900 shows the no-backup text instead of a date.
            if (!string.IsNullOrWhiteSpace(_settings.LastBackupDate) && _settings.LastBackupDate != "1/1/1900")
            {
                txtLastBackup.Text = $"גיבוי אחרון בוצע בתאריך {_settings.LastBackupDate}";
            }
            else
            {
                txtLastBackup.Text = "לא בוצע גיבוי";
            }

        }

        private async void btnRecoverNow_Click(object sender, RoutedEventArgs e)
        {
            // Set before AutoBackupProcess, which shows this message in the status text while the
            // pre-restore backup runs.
            Common.Models.Cache.AutoBackupMessage = "נא להמתין, מתבצע גיבוי אוטומטי טרם השחזור";
            if (string.IsNullOrWhiteSpace(_systemSettingsVM.BackupPathP))
            {
                // With no backup folder chosen, the pre-restore backup goes to the settings' root
                // file path, which also becomes the stored backup path.
                _systemSettingsVM.BackupPathP = _settings.BackupPath = _settings.RootFilePath;
            }

            if (!await AutoBackupProcess())
            {
                CustomMessageBox.Show("שחזור מידע מגיבוי", "שחזור מידע מגיבוי נכשל, יש לבדוק שהקובץ הנבחר חוקי וכל ההרשאות קיימות", true, null);
            }
            else
            {

                // The restore is offered only after the current data was backed up, so a failed
                // backup blocks the restore.
                CustomMessageBoxOKCancel.Show("שחזור מידע מגיבוי", "פעולה זו תעדכן את המידע מקובץ הגיבוי.\n האם להמשיך את שחזור המידע?", false,
                new Action(
                    restoreBackupData), null, "אישור", "ביטול");
            }
        }

        private void restoreBackupData()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog fileImportDlg = new System.Windows.Forms.OpenFileDialog();
                fileImportDlg.DefaultExt = ".zip";
                fileImportDlg.Filter = "ZIP Folders (.ZIP)|*.zip"; // Filter files by extension

                // Show open file dialog box
                if (fileImportDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    pbStatus.Visibility = Visibility.Visible;

                    // The import runs synchronously on the UI thread, unlike the exports, which
                    // use Task.Run.
                    if (_backupObject.BackupImport(fileImportDlg.FileName))
                    {
                        // After a successful import the app offers to shut down, because the user
                        // is told a restart is needed.
                        CustomMessageBoxOKCancel.Show("שחזור מידע מגיבוי", "שחזור מידע מגיבוי בוצע בהצלחה\nיש לבצע אתחול מחדש לתוכנה\nהאם לסגור את התוכנה כעת?", false,
                             CloseAppAction, null, "אישור", "ביטול");
                    }
                    else
                    {
                        CustomMessageBox.Show("שחזור מידע מגיבוי", "שחזור מידע מגיבוי נכשל, יש לבדוק שהקובץ הנבחר חוקי וכל ההרשאות קיימות", true, null);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("Import data from backup failed :", ex);
                CustomMessageBox.Show("שחזור מידע מגיבוי", "שחזור מידע מגיבוי נכשל: " + ex.Message + ", יש לבדוק שהקובץ הנבחר חוקי וכל ההרשאות קיימות", true,
                    null);
            }
            finally
            {
                // Hides the progress bar whether the dialog was cancelled, the import failed or an
                // exception was thrown.
                pbStatus.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Passed as the OK callback of the restart prompt; a failure to shut down is logged and
        /// the app keeps running.
        /// </summary>
        public void CloseAppAction()
        {
            try
            {
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                _log.Error("Error in SaveAction", ex);
            }
        }
    }
}
