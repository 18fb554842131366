/*
 * Model pairing a license status with an encrypted request string.
 */
using Torrelia.License.Enums;
using Newtonsoft.Json;

namespace Torrelia.License.SDK.Models.License
{
    public class OfflineLmsRequest
    {
        public LicenseStatus Status { get; set; }

        public string EncryptedLmsRequest { get; set; }
    }
}
