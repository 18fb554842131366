/*
 * Names a validation type along with counter and permission names.
 */
using Torrelia.License.Enums;

namespace Torrelia.License.Models.License
{
    public class ValidateLicenseRequest
    {
        public LicenseValidationType ValidationType { get; set; }
        public string[] Counters { get; set; }
        public string[] Permissions { get; set; }
    }
}
