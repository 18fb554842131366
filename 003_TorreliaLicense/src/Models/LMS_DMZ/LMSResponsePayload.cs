/*
 * Data classes for license-server responses and the usage state tracked locally.
 * LMSResponsePayload copies the server-response fields out of a UsageInformation and renders them
 * as a text summary. The other classes are plain holders for counter usage, storage location,
 * online-check thresholds and online-check history.
 */
using System;
using System.Collections.Generic;
using Torrelia.License.Models.License;

namespace Torrelia.License.Models.LMS_DMZ
{
    public class LMSResponsePayload
    {
        public bool ConnectedToTheNetwork { get; set; }
        public DateTime CreationTime { get; set; }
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

        public LMSResponsePayload()
        {
        }
        /// <summary>
        /// Copies references, so the LicenseProperty dictionary, the Hash and VerifiedAgainst
        /// arrays and WebLicenseDetails stay shared with the source object.
        /// </summary>
        public LMSResponsePayload(UsageInformation LMSResponse)
        {
            ConnectedToTheNetwork = LMSResponse.ConnectedToTheNetwork;
            CreationTime = LMSResponse.CreationTime;
            LicenseProperty = LMSResponse.LicenseProperty;
            ExpirationTime = LMSResponse.ExpirationTime;
            CustumerId = LMSResponse.CustumerId;
            LicenseId = LMSResponse.LicenseId;
            DeactivationKey = LMSResponse.DeactivationKey;
            Hash = LMSResponse.Hash;
            Type = LMSResponse.Type;
            IsTrial = LMSResponse.IsTrial;
            VerifiedAgainst = LMSResponse.VerifiedAgainst;
            LicenseStrength = LMSResponse.LicenseStrength;
            LicenseTypeName = LMSResponse.LicenseTypeName;
            WebLicenseDetails = LMSResponse.WebLicenseDetails;
        }

        /// <summary>
        /// Hash may be null and prints as empty. VerifiedAgainst must be non-null, because
        /// string.Join throws on a null array.
        /// </summary>
        public override string ToString()
        {
            var hash = Hash == null ? string.Empty : string.Join(",", Hash);
            var verifiedAgainst = string.Join(",", VerifiedAgainst);

            // Only the connected variant reads WebLicenseDetails, so that object must be set when
            // ConnectedToTheNetwork is true.
            if (ConnectedToTheNetwork)
            {
                // The escaped slashes print a literal "/" whatever the culture's date separator
                // is: month/day/year with 24-hour time. The verbatim string keeps its line breaks
                // and indentation in the output.
                return $@"CreationTime: {CreationTime.ToString("MM\\/dd\\/yyyy HH:mm")},
                    ConnectedToTheNetwork: {ConnectedToTheNetwork},
                    ExpirationTime: {ExpirationTime.ToString("MM\\/dd\\/yyyy HH:mm")},
                    CustumerId: {CustumerId},
                    LicenseId: {LicenseId},
                    DeactivationKey: {DeactivationKey},
                    Hash: {hash},
                    Type: {Type},
                    IsTrial: {IsTrial},
                    VerifiedAgainst: {verifiedAgainst},
                    LicenseStrength: {LicenseStrength},
                    LicenseTypeName: {LicenseTypeName},
                    WebLicenseDetails.DaysToCheckActiveLicense: {WebLicenseDetails.DaysToCheckActiveLicense},
                    WebLicenseDetails.DaysToCheckNonActiveLicense: {WebLicenseDetails.DaysToCheckNonActiveLicense},
                    WebLicenseDetails.MaxFailedAttempts: {WebLicenseDetails.MaxFailedAttempts}";
            }
            else
            {
                return $@"CreationTime: {CreationTime.ToString("MM\\/dd\\/yyyy HH:mm")},
                    ConnectedToTheNetwork: {ConnectedToTheNetwork},
                    ExpirationTime: {ExpirationTime.ToString("MM\\/dd\\/yyyy HH:mm")},
                    CustumerId: {CustumerId},
                    LicenseId: {LicenseId},
                    DeactivationKey: {DeactivationKey},
                    Hash: {hash},
                    Type: {Type},
                    IsTrial: {IsTrial},
                    VerifiedAgainst: {verifiedAgainst},
                    LicenseStrength: {LicenseStrength},
                    LicenseTypeName: {LicenseTypeName}";
            }
        }
    }

    /// <summary>
    /// Tracks one counter's current value, kept as text, with the start of its period and its reset
    /// interval.
    /// </summary>
    public class PropertyUses
    {
        public string CurrentValue { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan ResetEvery { get; set; } //The TimeSpan type represents a time interval.
    }

    /// <summary>
    /// Records where the license is stored and through which SaveType.
    /// </summary>
    public class FileDetails
    {
        public string FilePath { get; set; }
        public SaveType SaveType { get; set; }
    }

    /// <summary>
    /// Day intervals and a failure limit for online license checks.
    /// </summary>
    public class WebLicenseDetails
    {
        public int DaysToCheckActiveLicense { get; set; }
        public int DaysToCheckNonActiveLicense { get; set; }
        public int MaxFailedAttempts { get; set; }
    }

    public class WebLicenseUses
    {
        public DateTime LastActiveLicense { get; set; }
        public DateTime LastPing { get; set; }
        public int NumberOfAttempts { get; set; }

        public WebLicenseUses()
        {
        }

        /// <summary>
        /// Sets both timestamps to the same instant and resets the attempt count. The parameterless
        /// constructor leaves the dates at DateTime.MinValue.
        /// </summary>
        public WebLicenseUses(DateTime timeNow)
        {
            LastActiveLicense = timeNow;
            LastPing = timeNow;
            NumberOfAttempts = 0;
        }
    }
}
