/*
 * A key paired with its LicenseParameters, the same shape as one dictionary entry.
 */
namespace Torrelia.License.Models.License
{
    public class LicenseProperty
    {
        public string Key { get; set; }
        public LicenseParameters Value { get; set; }
    }
}
