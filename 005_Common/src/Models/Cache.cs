/*
 * Static, process-wide settings and state shared by the application: paths, service URLs, the
 * signing certificate and PIN, the current profile, search models, prices, languages, and backup
 * and template flags. All members are plain settable properties with no locking. Most start as
 * null, zero or false until assigned.
 */
using Common.Enums;
using System.Runtime.Caching;
using System.Security.Cryptography.X509Certificates;

namespace Common.Models
{
    public static class Cache
    {
        public static string RootFilePath { get; set; }

        public static string NotaryApprovalApiURL { get; set; }

        public static string ValidationApiURL { get; set; }

        public static string LogPath { get; set; }

        public static X509Certificate2 Certificate { get; set; }
        public static string CertificatePin { get; set; }

        public static SigningProfile CurrentProfile { get; set; }

        public static FileData SettingsSignatureImage { get; set; }

        public static RecordMode ProfileMode { get; set; }

        public static bool RotateScanPage { get; set; }

        public static int SealInternalNameCharsCountInARow { get; set; }

        public static bool ValidateCert { get; set; }

        public static byte[] PdfDocument { get; set; }

        public static NotarySearchModel NotarySearchModel { get; set; }
        public static NotarySearchModel WillSearchModel { get; set; }
        public static NotaryRecord SelectedNotaryRecord { get; set; }

        public static bool IsLicenseValid { get; set; }

        /// <summary>
        /// CalcHandler.GetPricesByEventType copies this before filtering, so it must be set before
        /// that call.
        /// </summary>
        public static CalcCommonFixedPrices AllPrices { get; set; }

        public static string GuidingVideos { get; set; }

        public static string ApostilleURL { get; set; }

        public static bool IsValidSettings { get; set; }

        /// <summary>
        /// LanguagesHandler.GetLanguage copies this and throws while it is null.
        /// </summary>
        public static Languages AllLanguages { get; set; }

        /// <summary>
        /// Starts as an empty holder, so reads before assignment see no languages rather than null.
        /// </summary>
        public static Languages UserLanguages { get; set; } = new Languages();

        public static string UserLanguagesPath { get; set; }

        public static string NotaryNumber { get; set; }
  
        public static string MemoryCacheUserSettingsKey { get; set; }
        public static int MemoryCacheStoringDuration { get; set; }
        public static MemoryCache Caching { get; set; }

        public static bool AutoBackup { get; set; } = false;
        public static string LastBackupDate { get; set; }

        public static int DPI { get; set; } = 96;

        public static string AutoBackupMessage { get; set; }

        public static bool AllTemplatesAreReady { get; set; }

        public static string TemplateName { get; set; }

        public static string AppVersion { get; set; }

        public static string DbFileName { get; set; }
    }
}
