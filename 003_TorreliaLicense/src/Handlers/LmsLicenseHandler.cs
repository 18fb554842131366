/*
 * Converts license data between JSON and model objects with DataContractJsonSerializer, and turns
 * reset periods such as "3d" into TimeSpan values. DeserializeLicenseData also repairs the loaded
 * license. It supplies an empty property map when none was stored, builds per-property usage
 * tracking from the creation time and String2Time when none exists, and stamps UpdateTime with the
 * current UTC time when it was unset. Serialize writes UTF-8 JSON in the same serializer's format.
 */
using Torrelia.License.Models;
using Torrelia.License.Models.LMS_DMZ;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace Torrelia.License.Handlers
{
    /// <summary>
    /// Handles the flow between the license and DMZ serialized JSON
    /// </summary>
    public class LmsLicenseHandler : Interfaces.ILmsLicenseHandler
    {
        public UsageInformation DeserializeLicenseData(string json)
        {
            UsageInformation license = new UsageInformation();

            MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(json));
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(license.GetType());
            // If the JSON does not yield a UsageInformation, the as cast gives null and the next
            // line throws NullReferenceException.
            license = serializer.ReadObject(stream1) as UsageInformation;
            stream1.Close();
            if (license.LicenseProperty == null)
                license.LicenseProperty = new Dictionary<string, LicenseParameters>();

            // Existing usage entries are kept as loaded. Only a null or empty map is rebuilt, with
            // one entry per property.
            if (license.LicensePropertyUses == null || license.LicensePropertyUses.Count == 0)
            {
                license.LicensePropertyUses = new Dictionary<string, PropertyUses>();
                foreach (var property in license.LicenseProperty)
                {
                    license.LicensePropertyUses.Add(property.Key, new PropertyUses
                    {
                        StartTime = license.CreationTime,
                        ResetEvery = String2Time(property.Value.ResetsEvery)
                    });
                }
            }

            if (license.UpdateTime == DateTime.MinValue)
                license.UpdateTime = DateTime.UtcNow;

            return license;
        }

        public DeactivationKeyInfo DeserializeDeactivationKey(string json)
        {
            DeactivationKeyInfo info = new DeactivationKeyInfo();
            MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(json));
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(info.GetType());
            info = serializer.ReadObject(stream1) as DeactivationKeyInfo;
            stream1.Close();

            return info;
        }

        public string Serialize(object obj)
        {
            var stream1 = new MemoryStream();
            var serializer = new DataContractJsonSerializer(obj.GetType());
            serializer.WriteObject(stream1, obj);
            var byteArray = stream1.ToArray();
            stream1.Close();
            return Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
        }

        /// <summary>
        /// The last character is the unit and the rest is the count: "3d" is 3 days and "2w" is 14
        /// days. Months and years are measured from the current local time, so "1m" spans 28 to 31
        /// days depending on today's date. An unknown unit such as "10x", a non-numeric count such
        /// as "Never", null, or an empty string all end at TimeSpan.MaxValue.
        /// </summary>
        public TimeSpan String2Time(string resetsEvery)
        {
            try
            {
                int val = Int32.Parse(resetsEvery.Substring(0, resetsEvery.Length - 1));
                DateTime dt = DateTime.Now;
                if (resetsEvery.EndsWith("d"))
                {
                    return dt.AddDays(val).Subtract(dt);
                }
                if (resetsEvery.EndsWith("w"))
                {
                    return dt.AddDays(val * 7).Subtract(dt);
                }
                if (resetsEvery.EndsWith("m"))
                {
                    return dt.AddMonths(val).Subtract(dt);
                }
                if (resetsEvery.EndsWith("y"))
                {
                    return dt.AddYears(val).Subtract(dt);
                }
            }
            catch { }
            return TimeSpan.MaxValue;
        }
    }
}
