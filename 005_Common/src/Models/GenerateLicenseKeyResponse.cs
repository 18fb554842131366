/*
 * Pairs a license status with the generated license string.
 */
using Common.Enums;

namespace Common.Models
{
    public class GenerateLicenseKeyResponse
    {
        public ArchiveLicenseStatus LicenseStatus { get; set; }

        public string License { get; set; }
    }
}
