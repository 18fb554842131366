/*
 * Adapts one licence manager to the application's ILicense contract, translating its statuses into
 * archive results. The manager is fetched once from the wrapper in the constructor, and every
 * method shares that instance. Activate and UpdatePropertyUsage screen input before the manager
 * sees it. Generate and GetLicenseInformation wrap the manager's Init and expiry checks.
 * ActivateLicenseRemotely asks the remote activation API for a key and then feeds that key through
 * Activate, so remote success also depends on local activation.
 */
using Common.Enums;
using Common.Enums.Results;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using Torrelia.License.Enums;
using Torrelia.License.Interfaces;
using Torrelia.License.Models;
using Torrelia.License.SDK.Models.License;
using License;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace License
{
    public class LicenseHandler : ILicense
    {
        private readonly ILicenseManager _licenseManager;
        private readonly ILogs _log;
        /// <summary>
        /// Order matters: UpdatePropertyUsage checks entries by index, so positions 0 to 2 must
        /// hold the bool-valued keys and position 3 the int-valued one.
        /// </summary>
        List<string> allowedInputs;
        ILicenseActivationAPIWrapper _licenseActivationAPIWrapper;

        public LicenseHandler(Common.Interfaces.ILicenseWrapper licenseWrapper, ILogs log, ILicenseActivationAPIWrapper licenseActivationAPIWrapper)
        {
            // The manager is taken once here, so every call on this handler works against the same
            // manager for the handler's lifetime.
            _licenseManager = licenseWrapper.GetLicenseManager();
            _log = log;
            // Only these four keys may have their usage updated; any other key returns NotExists
            // before the manager is called.
            allowedInputs = new List<string> { "ALLOW_NOTARY_ACTIONS", "ALLOW_NOTARY_BOOK", "ALLOW_VALIDATION", "NUMBER_OF_DOCUMENTS" };
            this._licenseActivationAPIWrapper = licenseActivationAPIWrapper;
        }

        public ArchiveLicenseStatus Activate(string licenseActivationKey)
        {
            // Activated and LicenseActivatedBefore keep their meaning; expired and every other
            // manager status become Failed.
            var status = _licenseManager.Activate(licenseActivationKey, false);
            if (status == Torrelia.License.Enums.LicenseStatus.Activated)
                return ArchiveLicenseStatus.Activated;
            if (status == Torrelia.License.Enums.LicenseStatus.LicenseActivatedBefore)
                return ArchiveLicenseStatus.LicenseActivatedBefore;
            if (status == Torrelia.License.Enums.LicenseStatus.Expired)
                return ArchiveLicenseStatus.Failed;
            return ArchiveLicenseStatus.Failed;
        }

        public UpdateKeyResultCode UpdatePropertyUsage(string key, object input)
        {
            if (!allowedInputs.Contains(key))
                return UpdateKeyResultCode.NotExists;
            // The first three keys need a boxed bool, so passing the string "true" for
            // ALLOW_VALIDATION returns InvalidInput.
            if (key == allowedInputs[0] || key == allowedInputs[1] || key == allowedInputs[2])
                if (!(input is bool))
                    return UpdateKeyResultCode.InvalidInput;
            // NUMBER_OF_DOCUMENTS must be a boxed int exactly; a long or short value is rejected,
            // and the code returned is InvalidInput too.
            if (key == allowedInputs[3])
                if (!(input is int))
                    return UpdateKeyResultCode.InvalidInput;

            // The manager's outcome is not inspected, so Success is returned whenever this call
            // does not throw.
            _licenseManager.UpdatePropertyUsage(key, input);
            { return UpdateKeyResultCode.Success; }
        }

        public async Task<GenerateLicenseKeyResponse> Generate(LicenseUserInfo userInfo)
        {
            var request = new UserInfo
            {
                Company = userInfo.Company,
                Email = userInfo.Email,
                Id = userInfo.Id,
                Name = userInfo.Name,
                Phone = userInfo.Phone
            };

            // The serialized request carries the user's name, email, phone and id into the debug
            // log.
            _log.Debug($"Generate License for : {JsonConvert.SerializeObject(request)} ");

            var data = await _licenseManager.Init(request, false);

            _log.Debug($"Generate License | LicenseManager Init response = Status : {data.Status.GetDescription()} , HashedLicenseRequest : {data.HashedLicenseRequest} ");

            // Any status other than Init aborts with the numeric FailedInitLicenseRequest code as
            // the exception message, so callers get no partial response.
            if (data == null || data.Status != Torrelia.License.Enums.LicenseStatus.Init)
                throw new InvalidOperationException(ResultCode.FailedInitLicenseRequest.GetNumericString());

            return new GenerateLicenseKeyResponse()
            {
                LicenseStatus = ArchiveLicenseStatus.Activated,
                License = data?.HashedLicenseRequest
            };
        }

        public bool GetLicenseInformation(out ArchiveAndSigningLicense licInfo)
        {
            // Assigned first so the out value is defined on every false return: null properties
            // and DateTime.MinValue.
            licInfo = new ArchiveAndSigningLicense(null, DateTime.MinValue);
            var licenseExpiration = _licenseManager.ValidateExpirationTime();
            // Only an Activated expiry status continues; an expired or any other status returns
            // false without reading properties.
            if (licenseExpiration.Status != Torrelia.License.Enums.LicenseStatus.Activated)
                return false;
            try
            {
                var licenseProperties = _licenseManager.GetLicenseProperties("");
                licInfo = new ArchiveAndSigningLicense(licenseProperties, licenseExpiration.ExpirationDate);
                return true;
            }
            catch (Exception)
            {
                // Any failure while reading properties is reported as false, and licInfo keeps the
                // default set at the top.
                return false;
            }
        }

        public bool ValidateLicenseBelongToCurrentMachine()
        {
            return _licenseManager.IsLicenseBelongToCurrentMachine();
        }

        public bool ActivateLicenseRemotely(LicenseUserInfo userInfo, string licenseActivationKey)
        {
            // ProductId comes from app settings, the same key LicenseWrapperHandler passes to the
            // manager; a missing setting yields null here.
            LicenseActivationAPIRequst requestModel = new LicenseActivationAPIRequst()
            {
                 Email = userInfo.Email,
                  Name =  userInfo.Name,
                  Phone =  userInfo.Phone,
                  PrivateId =  userInfo.Id,
                  ProductId =  ConfigurationManager.AppSettings["ProductId"],
                  HashedLicenseRequest = licenseActivationKey
            };
            LicenseActivationAPIResponse apiResopnse = _licenseActivationAPIWrapper.TryToActivateLicenseFromRemote(requestModel);
            // Short-circuit order matters: local Activate runs only after the API reports success
            // with a non-blank key. Even then, a LicenseActivatedBefore result makes this return
            // false, because only Activated counts.
            bool succeed = 
                (apiResopnse.ActivationProcessSuccess && !string.IsNullOrWhiteSpace(apiResopnse.ActivationKey)) &&
                (this.Activate(apiResopnse.ActivationKey) == ArchiveLicenseStatus.Activated);
            return succeed;
        }
    }
}
