/*
 * Internal counterpart of ILicenseManager: it collects user and machine information, produces a
 * hashed request, and handles activation, deactivation, validation, expiration checks and property
 * usage updates. Most members match ILicenseManager by name and parameters.
 */
using Torrelia.License.Models;
using Torrelia.License.Models.License;

using Torrelia.License.Enums;

using System.Collections.Generic;
using System.Threading.Tasks;

using Torrelia.License.DAL;
using Torrelia.License.Models.LMS_DMZ;

namespace Torrelia.License.Interfaces
{
    internal interface ILicenseRequestBuilder
    {
        void AddUserInformation(UserInfo userInfo);

        void AddMachineInformation();

        string GetHashedRequest();

        /// <summary>
        /// Unlike ILicenseManager.Activate, this returns a Task, so callers must await it or block
        /// on it.
        /// </summary>
        Task<LicenseStatus> Activate(string license, bool storeInLMSDMZ = false);

        bool IsLicenseBelongToCurrentMachine();

        LicenseStatus Deactivate();

        LicenseExpiration ValidateExpirationTime();

        Task<IResponse> SendRequest(string hashRequest);

        IEnumerable<LicensePropertyDB> GetProperties(string key);

        UpdateKeyResult UpdateProperty(string key, object input);

        UpdateKeyResult OverrideProperty(string key, object input);

        /// <summary>
        /// Returns nothing, whereas ILicenseManager.SaveUserInfo reports a LicenseStatus.
        /// </summary>
        void SaveUserInfo(UserInfo userInfo);

        UserInfo GetUserInfo();

        LicenseDeactivation DeactivateWithKey();

        LicenseStatusAndValidity Validate(ValidateLicenseRequest checkLicenseRequest);

        string GetOfflineLicenseRequest(OfflineLicenseRequest licenseRequest);

        LicenseActivationResult ActivateOffline(ActivateLicenseRequest licenseToActivate);

        LicenseActivationResult ActivateOnline(ActivateLicenseRequest licenseToActivate);

        UpdateKeyResult UpdatePropertyShareable(string key, object input);

        UsageInformation GetCurrentLicense();

        LicenseStatus Reset();
    }
}
