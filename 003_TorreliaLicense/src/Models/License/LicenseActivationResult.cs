/*
 * Result of a license activation. The constructor defaults mean an unset result reads as
 * Unverified, with an empty counter list, zero permissions, a DateTime.MinValue expiry and no
 * network connection. LicenseCounterUsage reports one counter's limit, its use and its reset
 * schedule, with the interval kept as text.
 */
using System;
using System.Collections.Generic;
using Torrelia.License.Enums;

namespace Torrelia.License.Models.License
{
    public class LicenseActivationResult
    {
        public LicenseStatus Status { get; set; }
        public DateTime ExpirationDate { get; set; }
        public List<LicenseCounterUsage> Counters { get; set; }
        public int PermissionsCount { get; set; }
        public bool ConnectedToNetwork { get; set; }

        public LicenseActivationResult()
        {
            Status = LicenseStatus.Unverified;
            Counters = new List<LicenseCounterUsage>();
            PermissionsCount = 0;
            ExpirationDate = DateTime.MinValue;
            ConnectedToNetwork = false;
        }
    }

    public class LicenseCounterUsage
    {
        public string CounterName { get; set; }
        public int MaxCount { get; set; }
        public int UsedCount { get; set; }
        public string ResetsEvery { get; set; }
        public DateTime LastResetDateTime { get; set; }

        public LicenseCounterUsage()
        {
        }
    }
}
