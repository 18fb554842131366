/*
 * Converts LMS license JSON into UsageInformation or deactivation-key objects, serializes objects,
 * and parses a resets-every string into a TimeSpan.
 */
using System;
using Torrelia.License.Models.LMS_DMZ;

namespace Torrelia.License.Interfaces
{
    internal interface ILmsLicenseHandler
    {
        UsageInformation DeserializeLicenseData(string json);

        Torrelia.License.Models.DeactivationKeyInfo DeserializeDeactivationKey(string json);

        string Serialize(object obj);

        TimeSpan String2Time(string resetsEvery);
    }
}
