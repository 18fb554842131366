/*
 * Plain data holder for a deactivation: when it happened, and which license and customer it
 * concerns.
 */
using System;

namespace Torrelia.License.Models
{
    public class DeactivationKeyInfo
    {
        public DateTime DeactivationDate { get; set; }
        public string LicenseID { get; set; }
        public string CustomerID { get; set; }
    }
}
