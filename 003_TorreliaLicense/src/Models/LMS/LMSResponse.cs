/*
 * Property-only model of a license record. It holds creation and expiration times, customer and
 * license IDs, a hash list, license properties, strength, type and a separate Signature string.
 * DeactivationKey and WebLicenseDetails are typed object, so any value fits in them.
 */
using Torrelia.License.Models.License;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torrelia.License.Models.LMS
{
    internal class LMSResponse
    {
        
        public bool ConnectedToTheNetwork { get; set; }
        public DateTime CreationTime { get; set; }
        public string CustumerId { get; set; }
        public object DeactivationKey { get; set; }
        public DateTime ExpirationTime { get; set; }
        public IList<string> Hash { get; set; }
        public bool IsTrial { get; set; }
        public string LicenseId { get; set; }
        public IList<LicenseProperty> LicenseProperty { get; set; }
        public int LicenseStrength { get; set; }
        public string LicenseTypeName { get; set; }
        public int Type { get; set; }
        public IList<bool> VerifiedAgainst { get; set; }
        public object WebLicenseDetails { get; set; }

        public string Signature { get; set; }
    }
}
