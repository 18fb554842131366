/*
 * Turns license properties into LicensePropertyDB rows for storage, typing each value as bool, int
 * or the raw string. The two methods classify values the same way, because no text parses as both
 * a bool and an int. They differ only in the default ResetsEvery text ("Never" against "Never
 * reset") and in the name of the timestamp argument. Integer values start with Usage 0, and all
 * others get int.MinValue.
 */
using Torrelia.License.DAL;
using Torrelia.License.Models.License;
using System;
using System.Collections.Generic;

namespace Torrelia.License.Handlers
{
    internal class LicenseParser
    {
        public static IEnumerable<LicensePropertyDB> ParseToDatabase(IEnumerable<LicenseProperty> properties, DateTime licCreationDateTime)
        {
            var licenseProperties = new List<LicensePropertyDB>();
            foreach (var p in properties)
            {
                // bool.TryParse accepts only "true" or "false" in any case, so "1" falls through
                // to the int branch. "True" is stored as true with Usage int.MinValue, and "5" is
                // stored as 5 with Usage 0. A null value string fails both tests and is stored as
                // null.
                if (bool.TryParse(p.Value.Value, out var b))
                {
                    // The ?? fallback replaces only null, so an empty ResetsEvery is stored as
                    // empty.
                    licenseProperties.Add(new LicensePropertyDB
                    {
                        Key = p.Key,
                        Value = b,
                        Usage = int.MinValue,
                        ResetsEvery = p.Value.ResetsEvery ?? "Never",
                        LastResetDateTime = licCreationDateTime
                    });
                    continue;
                }

                if (int.TryParse(p.Value.Value, out var i))
                {
                    licenseProperties.Add(new LicensePropertyDB
                    {
                        Key = p.Key,
                        Value = i,
                        Usage = 0,
                        ResetsEvery = p.Value.ResetsEvery ?? "Never",
                        LastResetDateTime = licCreationDateTime
                    });
                    continue;
                }

                // Anything else, for example "abc", is stored as the original string.
                licenseProperties.Add(new LicensePropertyDB
                {
                    Key = p.Key,
                    Value = p.Value.Value,
                    Usage = int.MinValue,
                    ResetsEvery = p.Value.ResetsEvery ?? "Never",
                    LastResetDateTime = licCreationDateTime
                });
            }

            return licenseProperties;
        }

        /// <summary>
        /// Tests int before bool, which gives the same classification as ParseToDatabase. Only the
        /// "Never reset" default differs in the stored rows.
        /// </summary>
        public static IEnumerable<LicensePropertyDB> ParseToDatabase2(IEnumerable<LicenseProperty> properties, DateTime lastResetDateTime)
        {
            var licenseProperties = new List<LicensePropertyDB>();
            foreach (var p in properties)
            {
                if (int.TryParse(p.Value.Value, out var i))
                {
                    licenseProperties.Add(new LicensePropertyDB
                    {
                        Key = p.Key,
                        Value = i,
                        Usage = 0,
                        ResetsEvery = p.Value.ResetsEvery ?? "Never reset",
                        LastResetDateTime = lastResetDateTime
                    });
                    continue;
                }

                if (bool.TryParse(p.Value.Value, out var b))
                {
                    licenseProperties.Add(new LicensePropertyDB
                    {
                        Key = p.Key,
                        Value = b,
                        Usage = int.MinValue,
                        ResetsEvery = p.Value.ResetsEvery ?? "Never reset",
                        LastResetDateTime = lastResetDateTime
                    });
                    continue;
                }

                licenseProperties.Add(new LicensePropertyDB
                {
                    Key = p.Key,
                    Value = p.Value.Value,
                    Usage = int.MinValue,
                    ResetsEvery = p.Value.ResetsEvery ?? "Never reset",
                    LastResetDateTime = lastResetDateTime
                });
            }

            return licenseProperties;
        }
    }
}
