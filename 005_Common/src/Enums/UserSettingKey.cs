/*
 * Setting keys numbered 1 to 16, each named like a UserSettings property; UserSettingsDefaults
 * keys its default string values by them.
 */
namespace Common.Enums
{
    public enum UserSettingKey
    {
        FirstName = 1,
        LastName = 2,
        PersonalId = 3,
        LicenseNumber = 4,
        Address = 5,
        ScannerType = 6,
        BackUpType = 7,
        LogsPath = 8,
        RootFilePath = 9,
        SigningHashFunctionType = 10,
        CTDPath = 11,
        CTDLawPath = 12,
        BackupPath = 13,
        LastBackupDate = 14,
        BackupWarningInDays = 15,
        PdfFormFieldMinFontSize = 16
    }
}
