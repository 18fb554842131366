/*
 * One named license parameter, with its value and reset interval kept as text and the time of its
 * last reset.
 */
using System;

namespace Torrelia.License.Models.License
{
    public class LicenseParameters
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string ResetsEvery { get; set; }
        public DateTime LastResetDateTime { get; set; }
    }
}
