/*
 * Pair of text values: a value and how often it resets, both stored as strings.
 */
using Torrelia.License.Interfaces;

namespace Torrelia.License.Models.LMS_DMZ
{
    public class LicenseParameters
    {
        public string Value { get; set; }
        public string ResetsEvery { get; set; }
    }
}
