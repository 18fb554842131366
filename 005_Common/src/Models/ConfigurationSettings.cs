/*
 * Plain settable license settings: the license file path, LicenseDMZPath and the product id.
 */
using Common.Interfaces;

namespace Common.Models
{
    public class ConfigurationSettings : IConfigurationSettings
    {
        public string LicenseFilePath { get; set; }

        public string LicenseDMZPath { get; set; }

        public string LicenseProductId { get; set; }
    }
}
