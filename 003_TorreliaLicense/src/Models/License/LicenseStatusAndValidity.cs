/*
 * Reports license status, dates, deactivation key, counter usage, permission count and the offline
 * retry state.
 */
using System;
using System.Collections.Generic;
using Torrelia.License.Enums;

namespace Torrelia.License.Models.License
{
    public class LicenseStatusAndValidity
    {
        public LicenseStatuses Status { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime DeactivationDate { get; set; }
        public string DeactivationKey { get; set; }
        public List<LicenseCounterUsage> Counters { get; set; }
        public int PermissionsCount { get; set; }
        public AttemptsLeftWithoutNetworkConnection NextAttemptToConnectOnlineInterval { get; set; }

        /// <summary>
        /// Gives every member a non-null default, so callers can read Counters and
        /// NextAttemptToConnectOnlineInterval without null checks. Status starts as Unknown and
        /// both dates at DateTime.MinValue.
        /// </summary>
        public LicenseStatusAndValidity()
        {
            ExpirationDate = DateTime.MinValue;
            DeactivationDate = DateTime.MinValue;
            Status = LicenseStatuses.Unknown;
            DeactivationKey = string.Empty;
            Counters = new List<LicenseCounterUsage>();
            PermissionsCount = 0;
            NextAttemptToConnectOnlineInterval = new AttemptsLeftWithoutNetworkConnection();
        }
    }
}
