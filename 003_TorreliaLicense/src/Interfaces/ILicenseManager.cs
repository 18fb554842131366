using Torrelia.License.DAL;

using Torrelia.License.Enums;

using Torrelia.License.Models;
using Torrelia.License.Models.License;
using Torrelia.License.Models.LMS_DMZ;
using Torrelia.License.SDK.Models.License;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrelia.License.Interfaces
{
    /// <summary>
    /// To use soft feature control you can implement ILicenseManager. 
    /// The concept of this solution is to provide all the important informations in a License file, 
    /// and evaluate usage of software feature based on certain conditions.
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns></returns>
        LicenseStatus Activate(string license, bool storeLicenseInLMSDMZ = false);

        /// <summary>
        /// Deactivates the license.
        /// </summary>
        LicenseStatus Deactivate();

        /// <summary>
        /// Get license properties
        /// </summary>
        /// <param name="propertyKey">property key</param>
        /// <returns>property and its value</returns>
        IEnumerable<LicensePropertyDB> GetLicenseProperties(string propertyKey = "");

        /// <summary>
        /// Initializes the license check.
        /// </summary>
        /// <param name="userInfo">Provide user data like name, email, IDcode and choose capture automatic features</param>
        /// <param name="updateDMZ">If True DMZ license will be updated. Set to True in case of deactivation</param>
        /// <returns>LicenseResponse</returns>
        Task<LicenseResponse> Init(UserInfo userInfo, bool updateDMZ = false);

        /// <summary>
        /// Updates feature usage
        /// </summary>
        /// <param name="key">Key name</param>
        /// <param name="input">Increase/decrease with minus using value</param>
        /// <returns></returns>
        UpdateKeyResult UpdatePropertyUsage(string key, object input);

        /// <summary>
        /// Override feature usage
        /// </summary>
        /// <param name="key"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        UpdateKeyResult OverridePropertyUsage(string key, object input);

        /// <summary>
        /// License Machine Verifier
        /// </summary>
        /// <returns>Status</returns>
        bool IsLicenseBelongToCurrentMachine();

        /// <summary>
        /// Validate expiration time
        /// </summary>
        /// <returns>Status</returns>
        LicenseExpiration ValidateExpirationTime();


        /// <summary>
        /// Deactivate the license with key
        /// </summary>
        /// <returns>Status</returns>
        LicenseDeactivation DeactivateWithKey();

        /// <summary>
        /// Validate License Sign, and compare with given machine data (or current)
        /// </summary>
        /// <param name="checkLicenseRequest">Provide user data like name, email, IDcode, VM</param>
        /// <returns>Status</returns>
        LicenseStatusAndValidity Validate(ValidateLicenseRequest checkLicenseRequest);

        /// <summary>
        /// Apply verifications for license file on offline mode
        /// </summary>
        /// <param name="userInfo">Provide user data like name, email, IDcode, VM</param>
        /// <returns>OfflineLmsRequest: An OfflineLmsRequest data used for Online Activation</returns>
        OfflineLmsRequest ApplyOfflineRequest(UserInfo userInfo);

        /// <summary>
        /// Activate offline/local (License from offline file)
        /// </summary>
        /// <param name="license">OfflineLicenseFile json read from disk</param>
        /// <returns>Status</returns>
        LicenseActivationResult ActivateOffline(ActivateLicenseRequest license);

        /// <summary>
        /// Activate online (License from LMS_DMZ)
        /// </summary>
        /// <param name="license">ActivateLicenseRequest</param>
        /// <returns>Status</returns>
        LicenseActivationResult ActivateOnline(ActivateLicenseRequest license);


        #region Shareable properties

        /// <summary>
        /// Updates feature usage
        /// </summary>
        /// <param name="key">Key name</param>
        /// <param name="input">Increase/decrease with minus using value</param>
        /// <returns></returns>
        UpdateKeyResult UpdatePropertyUsageShareable(string key, object input);
        #endregion Shareable properties

        /// <summary>
        /// Returns the license data currently in use.
        /// </summary>
        UsageInformation GetCurrentLicense();

        /// <summary>
        /// Reset License usage if it is possible
        /// </summary>
        /// <returns>Status</returns>
        LicenseStatus Reset();



        /// <summary>
        /// Get User Info
        /// </summary>
        /// <returns></returns>
        UserInfo GetUserInfo();

        /// <summary>
        /// Save User Info
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns>  </returns>
        LicenseStatus SaveUserInfo(UserInfo userInfo);
    }
}
