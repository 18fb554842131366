/*
 * Reply model pairing a hash with its license status, filled by GetLicense.
 */
using Torrelia.License.Enums;
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Enums;

namespace Torrelia.License.SDK.Models.LMS_DMZ
{
    internal class LicenseStatusResponse : IResponse
    {
        public string Hash { get; set; }
        public LicenseStatus LicenseStatus { get;set; }
    }
}
