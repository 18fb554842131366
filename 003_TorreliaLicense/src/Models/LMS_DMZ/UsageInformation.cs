/*
 * Holds the locally stored license state. It has bookkeeping for usage counters, storage location,
 * deactivation and online checks, followed by the same server-response fields that
 * LMSResponsePayload copies.
 */
using System;
using System.Collections.Generic;
using Torrelia.License.Models.License;

namespace Torrelia.License.Models.LMS_DMZ
{
    public class UsageInformation
    {
        public UsageInformation()
        {
        }

        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// Kept as a string.
        /// </summary>
        public string Signature { get; set; }
        public FileDetails File { get; set; }
        /// <summary>
        /// Keyed by property name; each entry tracks that property's current value and reset
        /// period.
        /// </summary>
        public Dictionary<string, PropertyUses> LicensePropertyUses { get; set; }
        public bool IsDeactivated { get; set; }
        public WebLicenseUses WebLicenseUses { get; set; }


        // License response from the Server
        public bool ConnectedToTheNetwork { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Maps a key to that parameter's value and reset schedule.
        /// </summary>
        public Dictionary<string, LicenseParameters> LicenseProperty { get; set; }
        public DateTime ExpirationTime { get; set; }
        public string CustumerId { get; set; }
        public string LicenseId { get; set; }
        public string DeactivationKey { get; set; }
        public string[] Hash { get; set; }
        public int Type { get; set; }
        public bool IsTrial { get; set; }
        public bool[] VerifiedAgainst { get; set; }
        public int LicenseStrength { get; set; }
        public string LicenseTypeName { get; set; }
        public WebLicenseDetails WebLicenseDetails { get; set; }
    }
}
