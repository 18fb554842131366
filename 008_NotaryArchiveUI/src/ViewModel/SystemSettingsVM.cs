/*
 * Edits stored user settings: the CTD file paths, the backup folder, the backup warning days and
 * the backup type. The constructor reads the settings through the business layer and pushes them
 * into the view model's properties. The path and days properties read and write straight through
 * to that settings object. UpdateSystemSettings validates the paths, fills in a default day count,
 * copies the backup type back, saves and shows a confirmation. Validation messages surface through
 * ErrorTextP.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Abstractions;
using System.Security.Policy;
using System.Windows;
using Common.Enums;
using Common.Interfaces;
using Common.Models;

namespace NotaryArchiveUI.ViewModel
{
    public class SystemSettingsVM : INotifyPropertyChanged
    {
        private readonly ILogs _log;
        private readonly IBL _bl;
        private readonly IFileSystem _fileSystem;
        private IUserSettings settings;
        private Handlers.ValidatorHandler validatorHandler;
        private string errorText;
        private string mainWindowMessage;

        private BackUpType _backupTypeSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public ViewModel.Commands.SystemSettingsUpdateCommand CommandP { get; set; }

        public SystemSettingsVM(ILogs log, IBL bl, IFileSystem fileSystem)
        {
            _log = log;
            _bl = bl;
            _fileSystem = fileSystem;
            // settings is null until ReadSystemSettings runs, so the pass-through properties would
            // throw if read earlier. Calling it in the constructor fills it before any binding
            // reads them.
            CommandP = new ViewModel.Commands.SystemSettingsUpdateCommand(this);
            validatorHandler = new Handlers.ValidatorHandler();
            ReadSystemSettings();
        }

        public void ReadSystemSettings()
        {
            // Replaces the settings object, so edits held in the previous object are dropped from
            // the view model unless they were already saved.
            settings = _bl.Settings.ReadUserSettingsDB();
            updateFromSettingsToVM();
        }

        
        private void updateFromSettingsToVM()
        {
            // Assigning through the P setters writes the same values back into settings and raises
            // PropertyChanged, which refreshes bound fields after a reload.
            CTDPathP = settings.CTDPath;
            CTDLawPathP = settings.CTDLawPath;
            BackupPathP = settings.BackupPath;
            BackupWarningInDaysP = settings.BackupWarningInDays;
            BackupTypeSelected = settings.BackUpType;
            IsNotFirstRun = settings.NotFirstRun;
            
            // True only when all five text fields are non-empty and signature bytes exist. For
            // example, an empty LastName gives false. The value is recomputed only on reading
            // settings and raises no notification.
            IsUserActive = !string.IsNullOrEmpty(settings.LicenseNumber) &&
                           !string.IsNullOrEmpty(settings.Address) &&
                           !string.IsNullOrEmpty(settings.PersonalId) &&
                           !string.IsNullOrEmpty(settings.LastName) &&
                           !string.IsNullOrEmpty(settings.FirstName) && 
                           settings.SignatureImageBytes != null;
        }

        private void updateFromVMToSettings()
        {
            // The path and days properties already write into settings as they are set. BackUpType
            // is the one value held separately, and it reaches settings only through this copy.
            settings.CTDPath = CTDPathP;
            settings.CTDLawPath = CTDLawPathP;
            settings.BackupPath = BackupPathP;
            settings.BackupWarningInDays = BackupWarningInDaysP;
            settings.BackUpType = BackupTypeSelected;
        }

        public bool IsUserActive { get;private set; }
        public bool IsNotFirstRun { get;private set; }


        public string CTDPathP
        {
            get { return settings.CTDPath; }
            set { 
                settings.CTDPath = value;
                OnPropertyChanged("CTDPathP");
            }
        }

        public string CTDLawPathP
        {
            get { return settings.CTDLawPath; }
            set
            {
                settings.CTDLawPath = value;
                OnPropertyChanged("CTDLawPathP");
            }
        }

        public string BackupPathP
        {
            get { return settings.BackupPath; }
            set
            {
                settings.BackupPath = value;
                OnPropertyChanged("BackupPathP");
            }
        }

        public string LastBackupDateP
        {
            // Not loaded in updateFromSettingsToVM, but it reads settings directly, so it still
            // reflects the loaded value.
            get { return settings.LastBackupDate; }
            set
            {
                settings.LastBackupDate = value;
                OnPropertyChanged("LastBackupDateP");
            }
        }

        public string BackupWarningInDaysP
        {
            get { return settings.BackupWarningInDays; }
            set
            {
                settings.BackupWarningInDays = value;
                OnPropertyChanged("BackupWarningInDaysP");
            }
        }


        public string ErrorTextP
        {
            get { return errorText; }
            set
            {
                errorText = value;
                OnPropertyChanged("ErrorTextP");
            }
        }

        public string MainWindowMessageP
        {
            get { return mainWindowMessage; }
            set
            {
                mainWindowMessage = value;
                OnPropertyChanged("MainWindowMessageP");
            }
        }


        public BackUpType BackupTypeSelected
        {
            get { return _backupTypeSelected; }
            set
            {
                // The equality check skips the notification when the same backup type is chosen
                // again.
                if (_backupTypeSelected != value)
                {
                    _backupTypeSelected = value;
                    OnPropertyChanged("BackupTypeSelected");
                }
            }
        }

        public void UpdateSystemSettings()
        {
            try
            {
                // Validate the CTD xe path, CTD Config path
                if (!string.IsNullOrWhiteSpace(CTDPathP) && !_fileSystem.File.Exists(CTDPathP))
                    throw new InvalidOperationException("נתיב לא חוקי או שהקובץ לא נמצא");
                
                if (!string.IsNullOrWhiteSpace(CTDLawPathP) && !_fileSystem.File.Exists(CTDLawPathP))
                    throw new InvalidOperationException("נתיב לא חוקי או שהקובץ לא נמצא");
                
                // Only InvalidOperationException is caught below, so an exception of another type
                // from this validator or from the save propagates to the caller.
                if (!string.IsNullOrWhiteSpace(BackupPathP))
                    validatorHandler.ValidateDirectoryPath(BackupPathP);

                // A blank or whitespace value becomes "14" through the setter, which also writes
                // it into settings and refreshes the bound field.
                if (string.IsNullOrWhiteSpace(BackupWarningInDaysP))
                    BackupWarningInDaysP = "14";

                updateFromVMToSettings();
                _bl.Settings.UpdateUserSettingsDB(settings, false);
                // The previous error is cleared only after the save call returns without throwing.
                ErrorTextP = "";
                View.CustomMessageBox.Show("עדכון הגדרות", "עודכן בהצלחה");

            }
            catch (InvalidOperationException e)
            {
                _log.Error("Error updating profile: " + e.Message);
                // By this point the settings object may already hold the edited paths and days,
                // because the setters write through, even though the save did not run.
                ErrorTextP = e.Message;
            }
            

        }
    }
}
