/*
 * Declares the mutable shape of user settings. It holds personal and license details, scanner,
 * hash and backup choices, file-system paths, signature image data and first-run state.
 */
using Common.Enums;

namespace Common.Interfaces
{
    public interface IUserSettings
    {
        string FirstName { get; set; }

        string LastName { get; set; }

        string PersonalId { get; set; }

        string Address { get; set; }

        string LicenseNumber { get; set; }

        ScanDriverType ScannerType { get; set; }

        SigningHashFunctionType SigningHashFunctionType { get; set; }

        BackUpType BackUpType { get; set; }

        string RootFilePath { get; set; }

        string LogsPath { get; set; }

        string CTDPath { get; set; }

        string CTDLawPath { get; set; }

        string BackupPath { get; set; }

        /// <summary>
        /// This is typed as a string, as are LastBackupDate and PdfFormFieldMinFontSize, so any
        /// numeric or date use needs parsing.
        /// </summary>
        string BackupWarningInDays { get; set; }

        string SignatureImageExtention { get; set; }

        /// <summary>
        /// These are raw image bytes, paired with the extension held in SignatureImageExtention.
        /// </summary>
        byte[] SignatureImageBytes { get; set; }

        string LastBackupDate { get; set; }

        bool NotFirstRun { get; set; }

        string PdfFormFieldMinFontSize { get; set; }
    }
}
