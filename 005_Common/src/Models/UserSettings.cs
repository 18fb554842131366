/*
 * User settings values; most match a UserSettingKey name, while SignatureImageExtention,
 * SignatureImageBytes and NotFirstRun have no key.
 */
using Common.Enums;
using Common.Interfaces;

namespace Common.Models
{
    public class UserSettings : IUserSettings
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PersonalId { get; set; }
        public string Address { get; set; }
        public string LicenseNumber { get; set; }
        /// <summary>
        /// These settings are enums here, while UserSettingsDefaults gives them as strings; for
        /// example, BackUpType "1" stands for Auto.
        /// </summary>
        public ScanDriverType ScannerType { get; set; }
        public SigningHashFunctionType SigningHashFunctionType { get; set; }
        public BackUpType BackUpType { get; set; }
        public string RootFilePath { get; set; }
        public string LogsPath { get; set; }
        public string CTDPath { get; set; }
        public string CTDLawPath { get; set; }
        public string BackupPath { get; set; }
        /// <summary>
        /// Kept as strings like the default values, so BackupWarningInDays, LastBackupDate and
        /// PdfFormFieldMinFontSize need parsing before numeric or date use.
        /// </summary>
        public string BackupWarningInDays { get; set; }
        public string SignatureImageExtention { get; set; }
        public byte[] SignatureImageBytes { get; set; }
        public string LastBackupDate { get; set; }
        public bool NotFirstRun { get; set; }
        public string PdfFormFieldMinFontSize { get; set; }
    }
}
