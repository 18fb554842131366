/*
 * Names a license to activate, along with counter and permission names.
 */
namespace Torrelia.License.Models.License
{
    public class ActivateLicenseRequest
    {
        public string LicenseToActivate { get; set; }
        public string[] Counters { get; set; }
        public string[] Permissions { get; set; }
    }
}
