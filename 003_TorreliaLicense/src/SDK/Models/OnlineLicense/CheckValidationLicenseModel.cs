/*
 * Settings read by CheckLicenseStatusOpertaion to build its HttpClient and LicenseBuilder:
 * database path, product id, service base URL and the shareable flag.
 */
using Torrelia.License.SDK.Enums;
using Torrelia.License.SDK.Interfaces;
using Newtonsoft.Json;

namespace Torrelia.License.SDK.Models.OnlineLicense
{
    internal class CheckValidationLicenseModel : ITimerModel
    {
        public string DbPath { get; internal set; }

        public string ProductID { get; internal set; }

        public string DMZBaseUrl { get; internal set; }

        public bool IsShareable { get; internal set; }
    }
}
