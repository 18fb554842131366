/*
 * Pairs a license status with a deactivation key held in encrypted form.
 */
using Torrelia.License.Enums;

namespace Torrelia.License.Models.License
{
    public class LicenseDeactivation
    {
        public LicenseStatus Status { get; set; }
        public string EncryptedDeactivationKey { get; set; }
    }
}
