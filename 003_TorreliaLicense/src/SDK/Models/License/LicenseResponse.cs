/*
 * Result model carrying a license status and a hashed request string.
 */
using Torrelia.License.Enums;

namespace Torrelia.License.SDK.Models.License
{
    public class LicenseResponse
    {
        public LicenseStatus Status { get; internal set; }
        public string HashedLicenseRequest { get; internal set; }
    }
}
