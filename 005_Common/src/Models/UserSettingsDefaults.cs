/*
 * Default string values for user settings, keyed by UserSettingKey.
 */
using Common.Enums;
using System.Collections.Generic;

namespace Common.Models
{
    public static class UserSettingsDefaults
    {
        /// <summary>
        /// Covers every key except PdfFormFieldMinFontSize, so looking up that key with the indexer
        /// throws KeyNotFoundException. The static dictionary is shared, so changes made at run
        /// time reach every later reader. BackUpType "1" is the numeric value of BackUpType.Auto.
        /// </summary>
        public static Dictionary<UserSettingKey, string> DefaultSettings = new Dictionary<UserSettingKey, string>
        {
            { UserSettingKey.FirstName, "" },
            { UserSettingKey.LastName, "" },
            { UserSettingKey.PersonalId, "111111118" },
            { UserSettingKey.Address, "" },
            { UserSettingKey.LicenseNumber, "" },
            { UserSettingKey.ScannerType, "" },
            { UserSettingKey.SigningHashFunctionType, "" },
            { UserSettingKey.BackUpType, "1" },
            { UserSettingKey.RootFilePath, ""},
            { UserSettingKey.LogsPath, ""},
            { UserSettingKey.BackupPath, ""},
            { UserSettingKey.CTDPath, ""},
            { UserSettingKey.CTDLawPath, ""},
            { UserSettingKey.BackupWarningInDays, "14" },
            { UserSettingKey.LastBackupDate, "1/1/1900" },
        };
    }
}
