/*
 * Pairs a license status with an expiry; the date is DateTime.MinValue until set.
 */
using System;
using Torrelia.License.Enums;

namespace Torrelia.License.Models.License
{
    public class LicenseExpiration
    {
        public LicenseStatus Status { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
