/*
 * Exposes the licensing operations by checking input, logging, and passing the work to an
 * ILicenseRequestBuilder. The constructor creates that builder with the product ID, validation
 * interval, DMZ URL, storage path and shareable flag. Init and ApplyOfflineRequest build license
 * requests from user and machine information, for the online (DMZ) flow and the offline flow.
 * Activate, ActivateOnline and ActivateOffline install a license. The property, user-info,
 * expiration, reset and deactivation methods read or change the stored license through the same
 * builder. Several methods turn exceptions into a status or result object, but the thin
 * pass-through methods do not.
 */
using Torrelia.License.DAL;
using Torrelia.License.Enums;
using Torrelia.License.Handlers;
using Torrelia.License.Interfaces;
using Torrelia.License.Models;
using Torrelia.License.Models.License;
using Torrelia.License.SDK.Handlers;
using Torrelia.License.SDK.Models.License;
using Torrelia.License.SDK.Models.OnlineLicense;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HttpResponse = Torrelia.License.Models.LMS_DMZ.HttpResponse;

namespace Torrelia.License
{
    public class Manager : ILicenseManager
    {
        /// <summary>
        /// Created once in the constructor and used by every operation below, so whatever it stores
        /// is the state the public methods read and change.
        /// </summary>
        private readonly ILicenseRequestBuilder _licenseBuilder;
        /// <summary>
        /// Never null after construction, because a missing delegate is replaced by a no-op. The
        /// methods can therefore call both loggers without checks.
        /// </summary>
        private readonly Action<string> _logError;
        private readonly Action<string> _logDebug;
        private readonly string _dmzUrl;
        private string _productID;
        private readonly string _dbPath;
        /// <summary>
        /// Seven days in milliseconds: 7 × 24 × 60 × 60 × 1000 = 604,800,000. SetAndExecuteTimer
        /// uses it as its timer interval.
        /// </summary>
        private const int WEEK_MILLISECONDS = 604800000;
        #region Offline


        /// <summary>
        /// Init replaces this with a new object on each call and returns that same object, so it
        /// holds only the result of the latest Init on this instance.
        /// </summary>
        private SDK.Models.License.LicenseResponse license { get; set; }


        /// <summary>
        /// ApplyOfflineRequest replaces this with a new object on each call and returns it, so it
        /// holds only the latest offline request on this instance.
        /// </summary>
        private OfflineLmsRequest lmsRequestData { get; set; }



        public Manager(string productID, Action<string> logDebug = null, Action<string> logError = null, string dmzUrl = null, string storagePath = null)
        {
            _productID = productID;
            _dbPath = storagePath;
            // This constructor passes 0 as the validation interval and false for shareable. The
            // builder gets the caller's original log delegates, which may be null, not the no-op
            // replacements assigned below.
            _licenseBuilder = new LicenseBuilder(productID, 0, logDebug, logError, dmzUrl, storagePath, false);
            _logError = logError ?? ((text) => { });
            _logDebug = logDebug ?? ((text) => { });
            _dmzUrl = dmzUrl;
        }

        /// <summary>
        /// Same setup as the first constructor, except the caller chooses the shareable flag and
        /// the validation interval passed to the builder.
        /// </summary>
        public Manager(string productID, bool isShareable, int validateEvery, Action<string> logDebug = null, Action<string> logError = null, string dmzUrl = null, string storagePath = null)
        {
            _productID = productID;
            _dbPath = storagePath;
            _licenseBuilder = new LicenseBuilder(productID, validateEvery, logDebug, logError, dmzUrl, storagePath, isShareable);
            _logError = logError ?? ((text) => { });
            _logDebug = logDebug ?? ((text) => { });
            _dmzUrl = dmzUrl;
        }

        /// <summary>
        /// Init online request (to DMZ)
        /// </summary>
        /// <param name="userInfo">User's information</param>
        /// <param name="updateDMZ">Send the request to DMZ</param>
        public async Task<SDK.Models.License.LicenseResponse> Init(UserInfo userInfo, bool updateDMZ = false)
        {
            // Created before the try block, so a result object is returned even when validation or
            // sending throws.
            license = new SDK.Models.License.LicenseResponse();
            try
            {
                // Invalid user info skips the builder and yields Unverified. SaveUserInfo uses a
                // different validator that accepts a missing id.
                if (InputValidators.ValidUserInfo(userInfo))
                {
                    _logDebug("Torrelia.License | Generate request for user info = " + JsonConvert.SerializeObject(userInfo));
                    _licenseBuilder.AddUserInformation(userInfo);
                    _licenseBuilder.AddMachineInformation();
                    // The hash is taken only after both user and machine information have been
                    // added to the builder. The user info is then saved whether or not the DMZ is
                    // contacted.
                    license.HashedLicenseRequest = _licenseBuilder.GetHashedRequest();
                    _licenseBuilder.SaveUserInfo(userInfo);

                    // When updateDMZ is false, the status keeps whatever value a new
                    // LicenseResponse starts with.
                    if (updateDMZ)
                    {
                        // The result is cast with as. If the sender returns something other than
                        // HttpResponse, the cast gives null, the status check below throws, and
                        // the catch reports DMZRequestFailed.
                        HttpResponse response = await _licenseBuilder.SendRequest(license.HashedLicenseRequest) as HttpResponse;

                        // Only 200 OK counts as success. Any other code, including other 2xx
                        // codes, becomes DMZRequestFailed.
                        if (response.HttpStatusCode == System.Net.HttpStatusCode.OK)
                        {
                            license.Status = LicenseStatus.Init;
                            _logDebug($"Torrelia.License | License status {license.Status}");
                        }
                        else
                        {
                            _logError($"Torrelia.License | Failed to update DMZ-  {response.HttpStatusCode}");
                            license.Status = LicenseStatus.DMZRequestFailed;
                        }
                    }
                }
                else
                {
                    _logError("Torrelia.License | UserInfo is invalid " + JsonConvert.SerializeObject(userInfo));
                    license.Status = LicenseStatus.Unverified;
                }
            }
            catch (Exception ex)
            {
                // Every exception here, from hashing, saving or sending, is reported as
                // DMZRequestFailed, not as InternalError.
                _logError($"Torrelia.License | {ex}");
                license.Status = LicenseStatus.DMZRequestFailed;
            }

            return license;
        }

        /// <summary>
        /// Stores user info without building or sending a request. It returns Valid on success,
        /// InputError when ValidUserInfo_NullableId rejects the input, and InternalError on any
        /// exception.
        /// </summary>
        public LicenseStatus SaveUserInfo(UserInfo userInfo)
        {
            try
            {
                if (InputValidators.ValidUserInfo_NullableId(userInfo))
                {
                    _licenseBuilder.SaveUserInfo(userInfo);
                    return LicenseStatus.Valid;
                }
                else
                {
                    _logError("Torrelia.License SaveUserInfo | UserInfo is invalid " + JsonConvert.SerializeObject(userInfo));
                    return LicenseStatus.InputError;
                }
            }
            catch (Exception ex)
            {
                _logError($"Torrelia.License SaveUserInfo | {ex}");
                return LicenseStatus.InternalError;
            }
        }

        /// <summary>
        /// Export the lms request with user information
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns>The lms request</returns>
        public OfflineLmsRequest ApplyOfflineRequest(UserInfo userInfo)
        {
            lmsRequestData = new OfflineLmsRequest();

            try
            {
                if (InputValidators.ValidUserInfo(userInfo))
                {
                    _logDebug("Torrelia.License | Apply request for user info = " + JsonConvert.SerializeObject(userInfo));

                    // The request holds the product ID, the caller's user info and the machine
                    // criteria found by ReflectionHandler for IMachineCriteria. Unlike Init, this
                    // method does not save the user info.
                    var offlineLicenseRequest = new OfflineLicenseRequest()
                    {
                        ProductId = _productID,
                        UserInfo = userInfo,
                        MachineInfo = new MachineInfo()
                        {
                            MachineCriteria = ReflectionHandler<IMachineCriteria>.GetModels(_logError)
                        }
                    };

                    // The builder turns the request into the encrypted text returned to the
                    // caller. An Init status tells the caller that text is ready.
                    lmsRequestData.EncryptedLmsRequest = _licenseBuilder.GetOfflineLicenseRequest(offlineLicenseRequest);

                    lmsRequestData.Status = LicenseStatus.Init;
                }
                else
                {
                    _logError("Torrelia.License | Apply request - UserInfo is invalid " + JsonConvert.SerializeObject(userInfo));
                    lmsRequestData.Status = LicenseStatus.InputError;
                }
            }
            catch (Exception ex)
            {
                _logError($"Torrelia.License | Apply request - {ex}");
                lmsRequestData.Status = LicenseStatus.InternalError;
            }
            return lmsRequestData;
        }
            
        
        /// <summary>
        /// Bundles the storage path, DMZ URL and product ID for a CheckLicenseStatusOpertaion and
        /// hands it, with a one-week timer, to TimerFactoryHandler. The TimeSpan round trip gives
        /// back the same 604,800,000 ms.
        /// </summary>
        private void SetAndExecuteTimer()
        {
            var opertaion = new CheckLicenseStatusOpertaion();
            var operationData = new CheckValidationLicenseModel()
            {
                DbPath = this._dbPath,
                DMZBaseUrl = this._dmzUrl,
                ProductID = this._productID
            };
            TimerCheckLicenseValidation timerModle = new TimerCheckLicenseValidation(TimeSpan.FromMilliseconds(WEEK_MILLISECONDS).TotalMilliseconds, () => opertaion.Opertaion(operationData));
            TimerFactoryHandler.SetTimerOpertaionAndExecute(timerModle, opertaion, operationData, _logError);
        }

        #endregion
        #region Shared
        public bool IsLicenseBelongToCurrentMachine()
        {
            try
            {
                // Any exception from the builder's check is logged and turned into false, so
                // callers never see an exception from this method.
                return _licenseBuilder.IsLicenseBelongToCurrentMachine();
            }
            catch (Exception ex)
            {
                _logError("Torrelia.License | Failed to validate if license belong to current machine - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Activate the license - validate and save.
        /// </summary>
        /// <param name="license">License string</param>
        public LicenseStatus Activate(string license, bool storeLicenseInLMSDMZ = false)
        {
            try
            {
                // A null or empty license returns InputError without calling the builder.
                // Otherwise the async builder call is waited on through Result and its value is
                // cast to LicenseStatus. A fault inside that task surfaces as an
                // AggregateException, which the catch below turns into InternalError.
                var result = (!string.IsNullOrEmpty(license)) ? (LicenseStatus)_licenseBuilder.Activate(license, storeLicenseInLMSDMZ).Result : LicenseStatus.InputError;
                _logDebug($"Torrelia.License | Activation result - {result}");

                return result;
            }
            catch (Exception ex)
            {
                _logError("Torrelia.License | Failed to activate license - " + ex.Message);
                return LicenseStatus.InternalError;
            }
        }

        /// <summary>
        /// Deactivate current license.
        /// </summary>
        public LicenseStatus Deactivate()
        {
            // Unlike Activate, this method and the pass-through methods after it have no
            // try/catch, so exceptions from the builder reach the caller.
            _logDebug("Torrelia.License | Deactivate current license ");
            return _licenseBuilder.Deactivate();
        }

        /// <summary>
        /// Validate the expiration time of the license
        /// </summary>
        /// <returns>The result </returns>
        public LicenseExpiration ValidateExpirationTime()
        {
            _logDebug("Torrelia.License | Validate time");
            return _licenseBuilder.ValidateExpirationTime();
        }

        /// <summary>
        /// Update the key in database
        /// </summary>
        /// <param name="key">The key to find and update</param>
        /// <param name="input">The value of the key to update</param>
        /// <returns>The result of the update</returns>
        public UpdateKeyResult UpdatePropertyUsage(string key, object input)
        {
            _logDebug($"Torrelia.License | Update property usage key - {key} with value {input}");
            // Passes the key and value to the builder unchanged. The logged text uses the value's
            // ToString.
            return _licenseBuilder.UpdateProperty(key, input);
        }
         
        public UpdateKeyResult UpdatePropertyUsageShareable(string key, object input)
        {
            _logDebug($"Torrelia.License | UpdatePropertyUsageShareable key - {key} with value {input}.");
            // Same as UpdatePropertyUsage, but routed to the builder's shareable update.
            return _licenseBuilder.UpdatePropertyShareable(key, input);
        }
        /// <summary>
        /// Override the key in database
        /// </summary>
        /// <param name="key">The key to find and override</param>
        /// <param name="input">The value of the key to update</param>
        /// <returns>The result of the override</returns>
        public UpdateKeyResult OverridePropertyUsage(string key, object input)
        {
            _logDebug($"Torrelia.License | Override property usage key - {key} with value {input}");
            // Delegates to the builder's override rather than its update, returning the builder's
            // UpdateKeyResult as-is.
            return _licenseBuilder.OverrideProperty(key, input);
        }

        /// <summary>
        /// Get all or specific property from the license
        /// </summary>
        /// <param name="propertyKey">Property key to get all or empty string To get all properties</param>
        /// <returns>Key,Value and ResetEvery parameters</returns>
        public IEnumerable<LicensePropertyDB> GetLicenseProperties(string propertyKey = "")
        {
            _logDebug("Torrelia.License | Getting License properties");
            return _licenseBuilder.GetProperties(propertyKey);
        }

        /// <summary>
        /// Get the user infor
        /// </summary>
        /// <returns>User infor </returns>
        public UserInfo GetUserInfo()
        {
            _logDebug("Torrelia.License | Getting User Info");
            return _licenseBuilder.GetUserInfo();
        }

        public LicenseDeactivation DeactivateWithKey()
        {
            _logDebug("Torrelia.License | Deactivate current license (w/o removing license data) ");
            return _licenseBuilder.DeactivateWithKey();
        }

        #endregion
        
        #region Online

        /// <summary>
        /// Validate if license is still valid (and count it if needed)
        /// </summary>
        /// <param name="checkLicenseRequest">ValidateLicenseRequest object</param>
        /// <returns>Current license status</returns>
        public LicenseStatusAndValidity Validate(ValidateLicenseRequest checkLicenseRequest)
        {
            _logDebug($"Torrelia.License | License validation");
            return _licenseBuilder.Validate(checkLicenseRequest);
        }

        #endregion

        /// <summary>
        /// Activate license offline
        /// </summary>
        /// <param name="license">ActivateLicenseRequest object</param>
        /// <returns>LicenseActivationResult object</returns>
        public LicenseActivationResult ActivateOffline(ActivateLicenseRequest license)
        {
            try
            {
                // The builder's result is returned unchanged. Only its Status is logged.
                var result = _licenseBuilder.ActivateOffline(license);

                _logDebug($"Torrelia.License | Activation result - {result.Status}");

                return result;
            }
            catch (Exception ex)
            {
                _logError("Torrelia.License | Failed to activate license - " + ex.Message);

                // On any exception the caller still gets a result object: InternalError, an empty
                // Counters list and zero permissions. Counters is therefore never null on this
                // path.
                return new LicenseActivationResult()
                {
                    Status = LicenseStatus.InternalError,
                    Counters = new List<LicenseCounterUsage>(),
                    PermissionsCount = 0
                };
            }
        }
        /// <summary>
        /// Activate online (DMZ) license
        /// </summary>
        /// <param name="license">ActivateLicenseRequest object</param>
        /// <returns>LicenseActivationResult object</returns>
        public LicenseActivationResult ActivateOnline(ActivateLicenseRequest license)
        {
            try
            {
                // Same handling as ActivateOffline, including the same error result shape, but
                // routed to the builder's online activation.
                var result = _licenseBuilder.ActivateOnline(license);
                _logDebug($"Torrelia.License | Activation result - {result.Status}");

                return result;
            }
            catch (Exception ex)
            {
                _logError("Torrelia.License | Failed to activate license - " + ex.Message);

                return new LicenseActivationResult()
                {
                    Status = LicenseStatus.InternalError,
                    Counters = new List<LicenseCounterUsage>(),
                    PermissionsCount = 0
                };
            }
        }

        public LicenseStatus Reset()
        {
            _logDebug("Torrelia.License | License Reset");
            return _licenseBuilder.Reset();
            
        }

        public Models.LMS_DMZ.UsageInformation GetCurrentLicense()
        {
            // The only public method here that does not log before delegating.
            return _licenseBuilder.GetCurrentLicense();
        }
    }
}
