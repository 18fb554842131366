/*
 * Manages a machine-bound product license kept in a local database file named lms.db. The file
 * holds three tables: license properties (counters and permissions), license times, and the
 * encrypted license record. A request path gathers user info and machine-criteria hashes into
 * LicenseRequest, then serializes and encrypts them. Activation decrypts a license from the
 * license server, either offline or through two online calls, checks it against this machine and
 * writes the three tables. Validate decrypts the stored record and checks, in order, the
 * deactivation key, the embedded-certificate signature, the machine hashes, the expiry and, for
 * online licenses, a periodic server check; it then reports the requested counters and
 * permissions. Usage updates and deactivation rewrite or delete those same tables.
 */
namespace Torrelia.License
{
    using Torrelia.License.DAL;
    using Torrelia.License.Enums;
    using Torrelia.License.Handlers;
    using Torrelia.License.Helpers;
    using Torrelia.License.Interfaces;
    using Torrelia.License.Models;
    using Torrelia.License.Models.License;
    using Torrelia.License.Models.Times;
    using Torrelia.License.SDK.Properties;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;
    using System.Runtime.CompilerServices;
    using HttpResponse = Torrelia.License.Models.LMS_DMZ.HttpResponse;
    using LMS = Torrelia.License.Models.LMS;
    using Torrelia.License.SDK.Enums;

    /// <summary>
    /// Each instance is tied to one product ID and one database file, both fixed by the
    /// constructor. The instance carries state between calls: AddUserInformation and
    /// AddMachineInformation fill LicenseRequest, and GetHashedRequest reads it.
    /// </summary>
    internal class LicenseBuilder : ILicenseRequestBuilder
    {
        #region private const

        private readonly Action<string> _logError;
        /// <summary>
        /// Chooses between the shareable and plain connector calls only for the user-info table.
        /// The license tables get their access mode from each method separately.
        /// </summary>
        private readonly bool _isShareable;
        private readonly Action<string> _logDebug;
        private readonly string _productID;
        /// <summary>
        /// Sets how many counter usages pass between forced express validations in
        /// UpdatePropertyShareable. Zero or a negative value turns those validations off (see
        /// needsValidateLicense).
        /// </summary>
        private readonly int _validateEvery;
        /// <summary>
        /// Full path of the database file, directory plus LMS_DB_NAME. Several public methods check
        /// File.Exists on it before reading.
        /// </summary>
        private readonly string _dbPath;
        private readonly ICrypto _cryptoHandler;
        private readonly ISerializer _serializeHandler;
        private readonly IDBConnector _dbConnector;
        private readonly IHTTPClient _httpClient;

        /// <summary>
        /// Torrelia License Manager local database
        /// </summary>
        private const string LMS_DB_NAME = "lms.db";

        /// <summary>
        /// Handle LMS license parser
        /// </summary>
        private readonly ILmsLicenseHandler _lmsLicenseHandler;

        /// <summary>
        /// All instances share this certificate. The static constructor loads it once,
        /// verifyLicenseDataSignature uses it, and the process-exit handler releases it.
        /// </summary>
        static private X509Certificate2 _cert = null;
        /// <summary>
        /// Because this lock is static, it serializes UpdatePropertyShareable across every
        /// LicenseBuilder in the process. It does not coordinate with other processes that use the
        /// same file.
        /// </summary>
        static private readonly object locker = new object();

        /// <summary>
        /// Accumulates the user and machine parts of an outgoing license request. Its setter is
        /// private, so only AddUserInformation and AddMachineInformation fill it.
        /// </summary>
        public LicenseRequest LicenseRequest { get; private set; }

        /// <summary>
        /// Runs once per AppDomain, before the first use of the class. It hooks process exit and
        /// builds the signing certificate from the embedded resource bytes.
        /// </summary>
        static LicenseBuilder()
        {
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            const string password = "CERTIFICATE_PASSWORD";
            byte[] certBytes = Resources.cert;

            // The first attempt asks for the user key set. If that throws CryptographicException,
            // a second attempt uses the default storage flags. If that one throws too, the type
            // initializer fails and the class cannot be used.
            try
            {
                _cert = new X509Certificate2(certBytes,
                    password,
                    X509KeyStorageFlags.UserKeySet);
            }
            catch(System.Security.Cryptography.CryptographicException)
            {
                _cert = new X509Certificate2(certBytes,
                    password);
            }
        }

        /// <summary>
        /// Releases the shared certificate when the process exits. The null check covers a second
        /// invocation, after _cert has already been cleared.
        /// </summary>
        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if(_cert != null)
            {
                // Reset frees the certificate's resources. Any signature check after this point
                // would pass a null certificate to VerifySignedData.
                _cert.Reset();
                _cert = null;
            }
        }

        #endregion

        /// <param name="storagePath">
        /// <para>
        /// Directory of the local license database
        /// </para>
        /// <para>
        /// Example: "{d:/foldername/}"
        /// </para>
        /// <para>
        /// Default value is current directory
        /// </para>
        /// </param>
        public LicenseBuilder(string productID, int validateEvery, Action<string> logD, Action<string> logE, string lmsDMZUrl, string storagePath,
            bool isShareable)
        {
            // The HTTP client receives the server URL and both loggers. It handles every online
            // call made by this class: SendRequest, StoreLicense, GetOnlineLicense and
            // ResetOnlineLicense.
            _httpClient = new Handlers.HttpClient(lmsDMZUrl, logD, logE);

            LicenseRequest = new LicenseRequest();
            _cryptoHandler = new CryptoHandler(logD, logE);
            _serializeHandler = new JsonHandler();
            _lmsLicenseHandler = new LmsLicenseHandler();
            // A null or empty storagePath falls back to the working directory at construction
            // time. For example, storagePath "d:/data" becomes "d:/data/lms.db" after the next
            // line.
            _dbPath = !string.IsNullOrEmpty(storagePath) ? storagePath : Directory.GetCurrentDirectory();
            _dbPath = Path.Combine(_dbPath, LMS_DB_NAME);
            // The connector receives the full file path, not the directory, together with the
            // product ID and the shareable flag.
            _dbConnector = new LiteDbConnector(productID, _dbPath, logD, isShareable);
            _productID = productID;
            _validateEvery = validateEvery;
            _logError = logE;
            _isShareable = isShareable;
            _logDebug = logD;
        }

        #region Public methods

        /// <summary>
        /// Verify License
        /// </summary>
        public LicenseStatusAndValidity Validate(ValidateLicenseRequest checkLicenseRequest)
        {
            // Status is a flag set, and every step adds to it with |=, so a result can read
            // Online|Valid or Offline|Expired. Each failing check returns at once, which keeps
            // later checks from running on a license already rejected.
            LicenseStatusAndValidity result = new LicenseStatusAndValidity();
            try
            {
                _logDebug("Torrelia.License Validate | Checking if " + _dbPath + " exist...");
                // A missing file is reported as a storage error, not as a missing license. That
                // keeps "no database" apart from "database without a license row".
                if(!File.Exists(_dbPath))
                {
                    _logError("Torrelia.License Validate | File not found");
                    result.Status |= LicenseStatuses.LicenseStorageError;
                    return result;
                }

                // The ?. guards against a null result set. FirstOrDefault then yields null for an
                // empty one, and both cases end as LicenseNotFound.
                var licenseDBData = _dbConnector.ReadShareable(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
                if(licenseDBData is null)
                {
                    _logError("Torrelia.License Validate | UserMachineLicense key not found in LicenseSettings table");
                    result.Status |= LicenseStatuses.LicenseNotFound;
                    return result;
                }

                // The stored value is the encrypted license text, keyed by the product ID. If
                // decryption or deserialization fails, the exception reaches the outer catch and
                // the result is InternalError.
                var decryptedLicenseDBData = _cryptoHandler.Decrypt(licenseDBData.Value.ToString(), _productID);
                var licenseData = _serializeHandler.Deserialize<LMS.LMSResponse>(decryptedLicenseDBData);

                // The Online or Offline flag is set before any other outcome, so every later
                // return carries it.
                result.Status |= licenseData.ConnectedToTheNetwork ? LicenseStatuses.Online
                                                                    : LicenseStatuses.Offline;

                // A stored deactivation key ends validation here with Deactivated plus the key and
                // its date. The signature, hash and expiry checks are skipped for a license that
                // was already deactivated.
                if(!String.IsNullOrEmpty((string)licenseData.DeactivationKey))
                {
                    return getDeactivationData(result, licenseData);
                }

                // Passing the decrypted text instead of an object makes verifyLicenseDataSignature
                // deserialize its own copy. The licenseData instance used below is therefore never
                // touched by the hash removal done during verification.
                if(!verifyLicenseDataSignature(decryptedLicenseDBData, null, out var licenseStatus))
                {
                    _logError("Torrelia.License Validate | Wrong signature");
                    result.Status |= LicenseStatuses.WrongSignature;
                    return result;
                }

                // The log shows LicenseStrength + 1 against the number of true entries in
                // VerifiedAgainst. For example, strength 2 with four true entries logs "verify 3
                // out 4".
                _logDebug($"Torrelia.License Validate | Machine validity will be verified by configuration:  verify {licenseData?.LicenseStrength + 1} out {licenseData?.VerifiedAgainst?.Where(x => x)?.Count()}");
                // Compares the license's stored machine hashes with this machine, using
                // LicenseStrength as the verification setting.
                if(!_cryptoHandler.VerifyHash(licenseData.Hash, licenseData.LicenseStrength))
                {
                    _logError("Torrelia.License Validate | Wrong machine data");
                    result.Status |= LicenseStatuses.WrongMachineData;
                    return result;
                }

                // getExpirationDate copies the expiration into the result and adds Expired once
                // today's date is past it. Only dates are compared, so the license stays valid
                // through its last day.
                if(!getExpirationDate(licenseData.ExpirationTime, ref result))
                {
                    return result;
                }

                // HasFlag with a combined argument is true only when both Express and AppUserZone
                // are set. In that case the online check and the property scan are both skipped.
                if(checkLicenseRequest.ValidationType.HasFlag(LicenseValidationType.Express |
                                                              LicenseValidationType.AppUserZone))
                {
                    result.Status |= LicenseStatuses.Valid;
                    return result;
                }

                // The server check runs only when the stored license was activated online and the
                // request includes every bit of AppUserZoneAndDmz. Offline licenses skip straight
                // to the property scan.
                if(result.Status.HasFlag(LicenseStatuses.Online) &&
                   checkLicenseRequest.ValidationType.HasFlag(LicenseValidationType.AppUserZoneAndDmz))
                {
                    // Parses the same decrypted text again, this time as UsageInformation. That
                    // model carries the ping timestamps and check intervals that the presence
                    // check needs.
                    var usageInformation = _lmsLicenseHandler.DeserializeLicenseData(decryptedLicenseDBData);

                    var now = TimeHandler.GetDateTime();
                    // One timestamp is taken here and passed to both calls, so the interval choice
                    // and the server check agree on "now".
                    getOnlineLicenseCheckInfo(usageInformation, now,
                                              out bool isActiveLicense, out double daysPassedFromLastCheck, out int daysToCheck);
                    // The Immediately flag forces a server call even when the check interval has
                    // not yet elapsed.
                    var onlineLicenseCheckStatus = licenseOnlinePresenceCheck(usageInformation, now,
                                                                        isActiveLicense, daysPassedFromLastCheck, daysToCheck,
                                                                        checkLicenseRequest.ValidationType.HasFlag(LicenseValidationType.Immediately));

                    // Maps the online result to Validate's flags. Deactivated writes a
                    // deactivation key into the stored license; the DMZ errors become
                    // DMZStorageError; DifferentLicenses passes through; anything else, such as
                    // WrongSignature or Expired, becomes InternalError.
                    if(onlineLicenseCheckStatus != LicenseStatus.Valid)
                    {
                        if(onlineLicenseCheckStatus == LicenseStatus.Deactivated)
                        {
                            // deactivateWithKey works from the row read at the start of Validate.
                            // The row it writes back therefore replaces the one that
                            // checkLicenseOnDmz saved in its finally block.
                            var deactivateResult = deactivateWithKey(licenseDBData);
                            if(deactivateResult.Status == LicenseStatus.Deactivated)
                            {
                                result.Status |= LicenseStatuses.Deactivated;
                                result.DeactivationKey = deactivateResult.EncryptedDeactivationKey;
                                return result;
                            }

                            // Reached when writing the deactivation key did not yield Deactivated,
                            // for example ClientDatabaseError or
                            // CustomerLicenseAlreadyDeactivated.
                            result.Status |= LicenseStatuses.LicenseStorageError;
                        }
                        else if(onlineLicenseCheckStatus == LicenseStatus.DMZGeneralError ||
                                onlineLicenseCheckStatus == LicenseStatus.DMZLicenseNotFound ||
                                onlineLicenseCheckStatus == LicenseStatus.DMZWrongMachineData ||
                                onlineLicenseCheckStatus == LicenseStatus.DMZConnectionError)
                        {
                            result.Status |= LicenseStatuses.DMZStorageError;
                        }
                        else if (onlineLicenseCheckStatus == LicenseStatus.DifferentLicenses)
                        {
                            result.Status |= LicenseStatuses.DifferentLicenses;
                        }
                        else
                        {
                            result.Status |= LicenseStatuses.InternalError;
                        }

                        return result;
                    }

                    // Computed only after a passing online check. It tells the caller how long it
                    // may stay offline and how many failed attempts remain.
                    result.NextAttemptToConnectOnlineInterval = getNextAttemptToConnectOnlineInterval(usageInformation, now);
                    // An Express request that went through the server check stops here. This is
                    // the path UpdatePropertyShareable uses, which is why it can pass null
                    // Counters and Permissions.
                    if(checkLicenseRequest.ValidationType.HasFlag(LicenseValidationType.Express))
                    {
                        result.Status |= LicenseStatuses.Valid;
                        return result;
                    }
                }

                // Only non-express requests reach the property scan. The scan resets due counters,
                // reports the counters the caller named and counts the permissions that are
                // granted.
                if(!checkLicenseRequest.ValidationType.HasFlag(LicenseValidationType.Express))
                {
                    _logDebug("Torrelia.License Validate | Getting license properties...");
                    var properties = _dbConnector.ReadShareable(Consts.LicenseProperties);
                    foreach(var property in properties)
                    {
                        // A due reset is written to the database first. The in-memory object is
                        // then updated to match, so the counter reported below shows usage 0 and
                        // the new reset time.
                        if(needsResetPropertyUsage(property))
                        {
                            _logDebug($"Torrelia.License Validate | Needs ResetProperty calling params: Key: {property.Key}, Value: {property.Value}, ResetsEvery: {property.ResetsEvery}, LastResetDateTime: {DateTime.UtcNow}.");
                            _dbConnector.UpdateShareable(Consts.LicenseProperties,
                                                        new LicensePropertyDB() { Key = property.Key, Usage = 0, Value = property.Value,
                                                            ResetsEvery = property.ResetsEvery, LastResetDateTime = DateTime.UtcNow });
                            property.LastResetDateTime = DateTime.UtcNow;
                            property.Usage = 0;
                        }

                        // Numeric properties are treated as counters and all others as
                        // permissions. Array.IndexOf uses exact, case-sensitive matching on
                        // Counters, and a null Counters array makes it throw, which the catch
                        // turns into InternalError.
                        if(TypeHelper.IsNumericType(property.Value))
                        {
                            var counterIndex = Array.IndexOf(checkLicenseRequest.Counters, property.Key);
                            if(counterIndex > -1)
                            {
                                _logDebug($"Torrelia.License Validate | Counter [{property.Key}] found:\r\n" +
                                $"                                MaxCount: {(int)property.Value},\r\n" +
                                $"                                UsedCount: {property.Usage},\r\n" +
                                $"                                ResetsEvery: {property.ResetsEvery},\r\n" +
                                $"                                LastResetDateTime: {property.LastResetDateTime}");

                                result.Counters.Add(new LicenseCounterUsage()
                                {
                                    CounterName = property.Key,
                                    MaxCount = (int)property.Value,
                                    UsedCount = property.Usage,
                                    ResetsEvery = property.ResetsEvery,
                                    LastResetDateTime = property.LastResetDateTime
                                });
                            }
                        }
                        else
                        {
                            // Permission names are matched case-insensitively. Only a true value
                            // is counted, and the break stops at the first matching name, so
                            // Permissions ["Export","export"] against property "EXPORT" = true
                            // gives PermissionsCount 1.
                            foreach(var permission in checkLicenseRequest.Permissions)
                            {
                                if(property.Key.ToLower() == permission.ToLower())
                                {
                                    if((bool)property.Value)
                                    {
                                        _logDebug($"Torrelia.License Validate | Permission [{property.Key}] found: {(bool)property.Value}");
                                        result.PermissionsCount++;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                // Reaching this line means every check that applied to this request passed.
                result.Status |= LicenseStatuses.Valid;
            }
            catch(Exception ex)
            {
                // Any exception keeps the flags already set, such as Online, and adds
                // InternalError.
                _logError($"Torrelia.License Validate | {ex}");
                result.Status |= LicenseStatuses.InternalError;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Verify Expired Date
        /// </summary>
        public LicenseExpiration ValidateExpirationTime()
        {
            // Reads only the plain (non-shareable) times table. A missing file or an empty table
            // gives Deactivated without deleting anything. An unparsable or default date gives
            // Unverified. A past expiration deletes the license tables through Deactivate.
            LicenseExpiration de = new LicenseExpiration();
            try
            {
                _logDebug("Torrelia.License | Checking if " + _dbPath + " exist...");
                if(File.Exists(_dbPath))
                {
                    var properties = _dbConnector.Read(Consts.LicenseTimes);
                    if(properties.Any())
                    {
                        _logDebug("Torrelia.License | Getting license times properties...");
                        // If no row has the ExpirationTime key, FirstOrDefault returns null and
                        // .Value throws. The catch then reports InternalError.
                        var expiTimeObj = properties.FirstOrDefault(x => x.Key == Consts.ExpirationTime).Value;

                        _logDebug($"Torrelia.License | Expiration Time = {expiTimeObj}");
                        if(TimeHandler.ConvertToDateTime(expiTimeObj, _logDebug, _logError, out var date) &&
                        date != default(DateTime))
                        {
                            de.ExpirationDate = date;
                        }
                        else
                        {
                            _logError($"Torrelia.License | Failed to parse {expiTimeObj}");
                            de.Status = LicenseStatus.Unverified;
                            return de;
                        }

                        // Compares dates only. With expiration day D, the license stays Activated
                        // through D, and on D+1 Deactivate() deletes the plain tables and its
                        // status becomes the result.
                        if(TimeHandler.GetDateTime().Date > de.ExpirationDate.Date)
                        {
                            de.Status = Deactivate();
                        }
                        else
                        {
                            de.Status = LicenseStatus.Activated;
                        }
                    }
                    else
                    {
                        _logError("Torrelia.License | db exist but failed to retrive times from db");
                        de.Status = LicenseStatus.Deactivated;
                    }
                }
                else
                {
                    _logError("Torrelia.License | File not found");
                    de.Status = LicenseStatus.Deactivated;
                }
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                de.Status = LicenseStatus.InternalError;
                return de;
            }

            return de;
        }

        /// <summary>
        /// Send a request to LMS
        /// </summary>
        /// <returns>
        /// <see cref="IResponse" />
        /// </returns>
        public async Task<IResponse> SendRequest(string hashRequest)
        {
            // Sends the request text to the license server together with this instance's product
            // ID and hands back the client's response unchanged.
            return await (_httpClient.SendRequest(hashRequest, _productID));
        }

        /// <summary>
        /// Get properties list
        /// </summary>
        public IEnumerable<LicensePropertyDB> GetProperties(string key)
        {
            // Returns null, not an empty sequence, when the database file is missing. Callers have
            // to tell the two apart.
            if(!File.Exists(_dbPath)) return null;
            var properties = _dbConnector.Read(Consts.LicenseProperties, key);
            foreach(var property in properties)
            {
                // Due resets are written with the plain connector. The returned objects are then
                // updated in memory, so callers see usage 0 and the new reset time without a
                // second read.
                if(needsResetPropertyUsage(property))
                {
                    var resetResult = resetProperty(property);
                    // resetProperty either returns Success or rethrows its own exception. This
                    // throw only fires if it ever returns something else.
                    if(resetResult != UpdateKeyResult.Success)
                        throw new Exception($"Torrelia.License | Failed to reset property '{property.Key}': {resetResult}");

                    property.LastResetDateTime = DateTime.UtcNow;
                    property.Usage = 0;
                }
            }

            return properties;
        }

        /// <summary>
        /// Update specific value of feature
        /// </summary>
        /// <exception cref="System.Exception">property</exception>
        public UpdateKeyResult UpdateProperty(string key, object input)
        {
            // This is the plain-table path and it takes no lock. An unknown key throws, whereas
            // UpdatePropertyShareable returns NotExists for the same case.
            var property = _dbConnector.Read(Consts.LicenseProperties, key).FirstOrDefault();
            if(property != null)
            {

                if(needsResetPropertyUsage(property))
                {
                    var resetResult = resetProperty(property);
                    if(resetResult != UpdateKeyResult.Success)
                        throw new Exception($"Torrelia.License | Failed to reset property '{key}': {resetResult}");
                }

                _logDebug($"Torrelia.License | Before UpdateProperty - Max Usage: {property.Value}, Current Usage: {property.Usage}");
                // updateProperty receives the object read above. Its Usage, Value and ResetsEvery
                // are what the new record is built from.
                var result = updateProperty(key, input, property);
                _logDebug($"Torrelia.License | After UpdateProperty: {result}");
                return result;
            }
            else
            {
                throw new Exception("Torrelia.License | Invalid key - " + key + " for table " + Consts.LicenseProperties);
            }
        }

        /// <summary>
        /// Update specific value of feature
        /// </summary>
        /// <exception cref="System.Exception">property</exception>
        public UpdateKeyResult UpdatePropertyShareable(string key, object input)
        {
            // The static lock serializes the read-check-write sequence for every instance in this
            // process. Two increments cannot read the same Usage and both write usage + 1.
            lock(locker)
            {
                var property = _dbConnector.ReadShareable(Consts.LicenseProperties, key).FirstOrDefault();
                if(property != null)
                {
                    // Every _validateEvery usages, an express server validation runs before the
                    // increment. Usage is taken as stored before this update: with validateEvery
                    // 10, usage 20 triggers a validation and usage 21 does not.
                    if(needsValidateLicense(property, _validateEvery))
                    {
                        LicenseStatusAndValidity validationResult = new LicenseStatusAndValidity();

                        validationResult = Validate(new ValidateLicenseRequest
                        {
                            ValidationType = LicenseValidationType.Express | LicenseValidationType.AppUserZoneAndDmz,
                            Counters = null,
                            Permissions = null
                        });

                        // Any validation result without the Valid flag blocks the increment,
                        // including Expired, WrongSignature and Deactivated.
                        if(!validationResult.Status.HasFlag(LicenseStatuses.Valid))
                        {
                            return UpdateKeyResult.LicenseNotValid;
                        }
                    }

                    if(needsResetPropertyUsage(property))
                    {
                        // Resets through the shareable connector. An exception from resetProperty
                        // is rethrown by it and escapes this method instead of becoming
                        // FailedToUpdate.
                        var resetResult = resetProperty(property, true);
                        if(resetResult != UpdateKeyResult.Success)
                        {
                            return UpdateKeyResult.FailedToUpdate;
                        }
                    }

                    _logDebug($"Torrelia.License (shareable) | Before UpdateProperty - Max Usage: {property.Value}, Current Usage: {property.Usage}");
                    var result = updateProperty(key, input, property, true);
                    _logDebug($"Torrelia.License (shareable) | After UpdateProperty: {result}");
                    return result;
                }

                _logError("Torrelia.License (shareable) | Invalid key - " + key + " for table " + Consts.LicenseProperties);
                // Unlike the plain UpdateProperty, an unknown key is logged and reported as
                // NotExists, not thrown.
                return UpdateKeyResult.NotExists;
            }
        }

        /// <summary>
        /// Override specific value of feature
        /// </summary>
        /// <exception cref="Exception">property</exception>
        public UpdateKeyResult OverrideProperty(string key, object input)
        {
            // Reads through the plain connector. A missing key throws, and overrideProperty then
            // writes without any reset or limit check.
            var property = _dbConnector.Read(Consts.LicenseProperties, key).FirstOrDefault();
            if(property != null)
            {
                return overrideProperty(key, input, property);
            }
            else
            {
                throw new Exception("Torrelia.License | Invalid key - " + key + " for table " + Consts.LicenseProperties);
            }
        }

        /// <summary>
        /// Save user info
        /// </summary>
        public void SaveUserInfo(UserInfo userInfo)
        {
            // Uses reflection to store every public instance property of the runtime type as one
            // row, with the property name as key and its value as value. A subclass of UserInfo
            // therefore adds its extra properties too.
            var output = new List<LicensePropertyDB>();
            PropertyInfo[] myPropertyInfo = userInfo.GetType().GetProperties();

            foreach(var aux in myPropertyInfo)
            {
                var res = aux.GetValue(userInfo, null);

                var result = new LicensePropertyDB
                {
                    Key = aux.Name,
                    Value = res
                };

                output.Add(result);
            }

            // _isShareable decides which bulk-create variant is used. GetUserInfo reads back with
            // the matching variant.
            if(!_isShareable)
            {
                _dbConnector.CreateBulk(Consts.UserInfo, output);
            }
            else
            {
                _dbConnector.CreateBulkShareable(Consts.UserInfo, output);
            }
        }

        /// <summary>
        /// Get user info
        /// </summary>
        public UserInfo GetUserInfo()
        {
            // Reads with the same shareable mode SaveUserInfo wrote with. An empty table gives
            // null.
            var properties = !_isShareable ? _dbConnector.Read(Consts.UserInfo) : _dbConnector.ReadShareable(Consts.UserInfo);
            if(properties.Any())
            {
                // Each field takes the first row whose lower-cased key contains the constant. This
                // is a substring match, so a key containing several constants can fill more than
                // one field; missing rows or null values leave a field null.
                var info = new UserInfo
                {
                    Id = properties.FirstOrDefault(x => x.Key.ToLower().Contains(Consts.Id))?.Value?.ToString(),
                    Company = properties.FirstOrDefault(x => x.Key.ToLower().Contains(Consts.Company))?.Value?.ToString(),
                    Email = properties.FirstOrDefault(x => x.Key.ToLower().Contains(Consts.Email))?.Value?.ToString(),
                    Name = properties.FirstOrDefault(x => x.Key.ToLower().Contains(Consts.Name))?.Value?.ToString(),
                    Phone = properties.FirstOrDefault(x => x.Key.ToLower().Contains(Consts.Phone))?.Value?.ToString(),
                };

                return info;
            }

            return null;
        }

        /// <summary>
        /// Check that the stored license was issued for the current machine
        /// </summary>
        /// <exception cref="Exception">UserMachineLicense key not found in LicenseSettings table</exception>
        public bool IsLicenseBelongToCurrentMachine()
        {
            // Reads through the plain connector and throws when no license row exists. Only the
            // machine hashes are checked here, not the signature or the expiry.
            var licenseDBData = _dbConnector.Read(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
            if(licenseDBData is null)
            {
                throw new Exception("IsLicenseBelongToCurrentMachine - Not found UserMachineLicense key in LicenseSettings table");
            }

            var licenseData = _serializeHandler.Deserialize<LMS.LMSResponse>(_cryptoHandler.Decrypt(licenseDBData.Value.ToString(), _productID));
            _logDebug($"Torrelia.License | IsLicenseBelongToCurrentMachine - License product Verified by configuration:  verify {licenseData?.LicenseStrength + 1} out {licenseData?.VerifiedAgainst?.Where(x => x)?.Count()}");

            return _cryptoHandler.VerifyHash(licenseData.Hash, licenseData.LicenseStrength);
        }

        #endregion

        #region Request

        /// <summary>
        /// Add user info to license request
        /// </summary>
        public void AddUserInformation(UserInfo userInfo)
        {
            // ProductId is filled here and nowhere else. GetHashedRequest sends whatever ProductId
            // holds, so this call has to come first.
            LicenseRequest.UserInfo = userInfo;
            LicenseRequest.ProductId = _productID;
        }

        /// <summary>
        /// Add machine info to license request
        /// <para>
        /// Call this method after AddUserInformation
        /// </para>
        /// </summary>
        public void AddMachineInformation()
        {
            // ReflectionHandler collects every IMachineCriteria model and passes _logError along.
            // The resulting list fixes both the order and the count of the machine hashes in the
            // request.
            LicenseRequest.MachineInfo = new MachineInfo
            {
                MachineCriteria = ReflectionHandler<IMachineCriteria>.GetModels(_logError)
            };

            _logDebug("Torrelia.License | AddMachineInformation - Machine info :");
            foreach(var aux in LicenseRequest.MachineInfo?.MachineCriteria)
            {
                _logDebug($"Torrelia.License | AddMachineInformation - {aux.GetType().Name}");
            }
        }

        /// <summary>
        /// NEW: Return Hashed Request
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Please init user info and machine info</exception>
        public string GetHashedRequest()
        {
            // Both parts are required. A missing one is logged and throws before any hashing or
            // encryption happens.
            if(LicenseRequest.UserInfo is null || LicenseRequest.MachineInfo is null)
            {
                _logError("Torrelia.License | init user info and machine info");
                throw new ArgumentNullException("Please init user info and machine info");
            }

            // CreationTime is stamped in UTC at build time. Hash holds one SHA-256 value per
            // machine criterion, in list order; each criterion value is read with the UseWmicCmd
            // setting.
            var lmsLicenseRequest = new LMS.LMSLicenseRequest
            {
                ProductId = LicenseRequest.ProductId,
                Company = LicenseRequest.UserInfo.Company,
                CreationTime = DateTime.UtcNow,
                Email = LicenseRequest.UserInfo.Email,
                Name = LicenseRequest.UserInfo.Name,
                Phone = LicenseRequest.UserInfo.Phone,
                Hash = LicenseRequest.MachineInfo.MachineCriteria.Select(x => _cryptoHandler.ComputeSha256Hash(x.Get(_cryptoHandler.UseWmicCmd()))).ToArray(),
                Id = LicenseRequest.UserInfo.Id
            };

            // The request is serialized by the JSON handler and then encrypted with the product
            // ID. Only the encrypted text is returned.
            var serializeLicenseRequest = _serializeHandler.Serialize(lmsLicenseRequest);
            _logDebug("Torrelia.License | GetHashedRequest - LMSLicenseRequest = " + JsonConvert.SerializeObject(serializeLicenseRequest));

            var result = _cryptoHandler.Encrypt(serializeLicenseRequest, LicenseRequest.ProductId);
            _logDebug("Torrelia.License | GetHashedRequest - hashResult = " + JsonConvert.SerializeObject(serializeLicenseRequest));

            return result;
        }

        /// <summary>
        /// Get Offline license request
        /// </summary>
        /// <exception cref="ArgumentNullException">GetEncryptedOfflineRequest: Please add user info and machine info</exception>
        public string GetOfflineLicenseRequest(OfflineLicenseRequest licenseRequest)
        {
            // Works like GetHashedRequest but takes everything from the argument, so it neither
            // needs nor changes the LicenseRequest state.
            if(licenseRequest.UserInfo is null || licenseRequest.MachineInfo is null)
            {
                _logError("Torrelia.License | GetEncryptedOfflineRequest");
                throw new ArgumentNullException("GetEncryptedOfflineRequest: Please add user info and machine info");
            }

            var lmsLicenseRequest = new LMS.LMSLicenseRequest
            {
                ProductId = licenseRequest.ProductId,
                Company = licenseRequest.UserInfo.Company,
                CreationTime = DateTime.UtcNow,
                Email = licenseRequest.UserInfo.Email,
                Name = licenseRequest.UserInfo.Name,
                Phone = licenseRequest.UserInfo.Phone,
                Hash = licenseRequest.MachineInfo.MachineCriteria.Select(x => _cryptoHandler.ComputeSha256Hash(x.Get(_cryptoHandler.UseWmicCmd()))).ToArray(),
                Id = licenseRequest.UserInfo.Id
            };

            var serializeLicenseRequest = _serializeHandler.Serialize(lmsLicenseRequest);
            _logDebug("Torrelia.License | GetEncryptedOfflineRequest - LMSLicenseRequest = " + JsonConvert.SerializeObject(serializeLicenseRequest));

            var result = _cryptoHandler.Encrypt(serializeLicenseRequest, licenseRequest.ProductId);
            _logDebug("Torrelia.License | GetEncryptedOfflineRequest - encrypted data = " + JsonConvert.SerializeObject(serializeLicenseRequest));

            return result;
        }

        /// <summary>
        ///Store license in database
        /// </summary>
        public async Task<LicenseStatus> Activate(string license, bool storeInLMSDMZ = false)
        {
            // This activation path writes through the plain connector and uses
            // LicenseParser.ParseToDatabase. The order is decrypt, repeat check, signature,
            // machine hash, write the three tables, then optionally register with the server.
            try
            {
                var decryptedLicense = _cryptoHandler.Decrypt(license, _productID);
                _logDebug("Torrelia.License | Activate - Decrypt data : " + decryptedLicense);
                var deserializedLicense = _serializeHandler.Deserialize<LMS.LMSResponse>(decryptedLicense);
                _logDebug($"Torrelia.License | Activate - License product Verified by configuration:  verify {deserializedLicense?.LicenseStrength + 1} out {deserializedLicense?.VerifiedAgainst?.Where(x => x)?.Count()}");
                LicensePropertyDB existingCustomerLicense;
                try
                {
                    existingCustomerLicense = _dbConnector.Read(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
                    if(existingCustomerLicense is not null)
                    {
                        // Only an exact string match with the stored encrypted license counts as a
                        // repeat. A different license text goes on to verification even when a
                        // license row already exists.
                        if(existingCustomerLicense.Value.ToString() == license)
                        {
                            return LicenseStatus.LicenseActivatedBefore;
                        }
                    }
                    existingCustomerLicense = null;
                }
                catch(Exception ex)
                {
                    _logError("Torrelia.License | Activation exception  - " + ex.Message);
                    return LicenseStatus.ClientDatabaseError;
                }

                // The decrypted text goes to verifyLicenseDataSignature, which returns NoSignature
                // or WrongSignature. That status is passed back to the caller unchanged.
                if(!verifyLicenseDataSignature(decryptedLicense, null, out var signatureStatus))
                {
                    _logError($"Torrelia.License | Activate - License signature verification failed: {signatureStatus}");
                    return signatureStatus;
                }

                // Tables are written only when the license hashes match this machine. A mismatch
                // returns Unverified without any write.
                if(_cryptoHandler.VerifyHash(deserializedLicense.Hash, deserializedLicense.LicenseStrength))
                {
                    // Properties are written with the license creation date, and both times are
                    // stored as dates. The raw encrypted license is stored last as the settings
                    // row.
                    _dbConnector.CreateBulk(Consts.LicenseProperties, LicenseParser.ParseToDatabase(deserializedLicense.LicenseProperty, deserializedLicense.CreationTime.Date));
                    _dbConnector.CreateBulk(Consts.LicenseTimes, new List<LicensePropertyDB>
                    {
                        new LicensePropertyDB { Key = Consts.CreationTime, Value = deserializedLicense.CreationTime.Date },
                        new LicensePropertyDB { Key = Consts.ExpirationTime, Value = deserializedLicense.ExpirationTime.Date }
                    });
                    _dbConnector.Create(Consts.LicenseSettings, new LicensePropertyDB { Key = Consts.UserMachineLicense, Value = license });

                    if(storeInLMSDMZ)
                    {
                        // Sends the comma-joined machine hashes with status Activated. By this
                        // point the local tables are already written, so a non-OK response returns
                        // InternalError with the local license in place.
                        var license_response = await _httpClient.StoreLicense(string.Join(",", deserializedLicense.Hash.ToArray<string>()), Enums.LicenseStatus.Activated);
                        var dmz_response = license_response as HttpResponse;

                        if(dmz_response.HttpStatusCode == HttpStatusCode.OK)
                        {
                            return LicenseStatus.Activated;
                        }
                        _logError($"Torrelia.License | Failed to store license in LMS-DMZ- HttpResult  - {dmz_response.HttpStatusCode}");
                        return LicenseStatus.InternalError;
                    }
                    else
                    {
                        return LicenseStatus.Activated;
                    }
                }
                return LicenseStatus.Unverified;
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                return LicenseStatus.InputError;
            }
        }

        /// <summary>
        /// Offline license activation
        /// </summary>
        /// <param name="licenseToActivate">
        ///     A license string generated by LMS (AES encrypted).<br/>
        ///     This license is then uploaded to the client machine via a secure secondary link.
        /// </param>
        public LicenseActivationResult ActivateOffline(ActivateLicenseRequest licenseToActivate)
        {
            LicenseActivationResult result = new LicenseActivationResult();
            // Offline results are flagged as not network-connected. activateLicense stores the
            // license text as given and does not change its connection data.
            result.ConnectedToNetwork = false;

            UserLicensePreActivateStatus userLicenseStatus = UserLicensePreActivateStatus.Valid;
            try
            {
                // If the pre-check throws, for example on a stored license that cannot be
                // decrypted, the result is ClientDatabaseError and nothing is written.
                userLicenseStatus = isCustomerLicenseIsActiveOrWasActiveBefore(licenseToActivate);
            }
            catch(Exception ex)
            {
                _logError("Torrelia.License | isCustomerLicenseActive exception  - " + ex.Message);
                result.Status = LicenseStatus.ClientDatabaseError;
                return result;
            }
            // Any stored license that is not deactivated, or a deactivated one with the same
            // license ID, blocks activation. Only NotFoundInStorage and Valid continue to
            // activateLicense.
            if((userLicenseStatus & (UserLicensePreActivateStatus.AlreadyActive |
                                     UserLicensePreActivateStatus.WasActiveBefore)) != 0)
            {
                result.Status = LicenseStatus.CustomerLicenseCurrentlyActiveOrWasActiveBefore;
                return result;
            }

            activateLicense(licenseToActivate, ref result);
            return result;
        }

        /// <summary>
        /// Activate license online.
        /// </summary>
        /// <param name="licenseToActivate">
        ///     License ID or encrypted license.<br/>
        ///     When empty, the stored customer email is used to find the license.
        /// </param>
        public LicenseActivationResult ActivateOnline(ActivateLicenseRequest licenseToActivate)
        {
            // Online activation takes two server calls. The first fetches the license without
            // machine data, and the second sends this machine's hashes to bind the license. The
            // bound result is stamped with new usage timestamps, re-encrypted and stored through
            // activateLicense.
            LicenseActivationResult result = new LicenseActivationResult();
            result.ConnectedToNetwork = true;
            string customerEmail = string.Empty;
            // An empty license argument means activation by email. The email comes from the stored
            // user info, so SaveUserInfo has to have run first.
            if(String.IsNullOrWhiteSpace(licenseToActivate.LicenseToActivate))
            {
                var userInfo = GetUserInfo();
                customerEmail = userInfo?.Email;
                if(String.IsNullOrWhiteSpace(customerEmail))
                {
                    _logError("Torrelia.License | ActivateOnline - Wrong input - Both licenseToActivate and customerEmail parameters has empty values");
                    result.Status = LicenseStatus.InputError;
                    return result;
                }
            }

            UserLicensePreActivateStatus userLicenseStatus = UserLicensePreActivateStatus.Valid;
            try
            {
                // The pre-check runs before any network call. A blocked activation returns without
                // contacting the server.
                userLicenseStatus = isCustomerLicenseIsActiveOrWasActiveBefore(licenseToActivate);
            }
            catch(Exception ex)
            {
                _logError("Torrelia.License | isCustomerLicenseActive exception  - " + ex.Message);
                result.Status = LicenseStatus.ClientDatabaseError;
                return result;
            }
            if((userLicenseStatus & (UserLicensePreActivateStatus.AlreadyActive |
                                     UserLicensePreActivateStatus.WasActiveBefore)) != 0)
            {
                result.Status = LicenseStatus.CustomerLicenseCurrentlyActiveOrWasActiveBefore;
                return result;
            }

            try
            {
                var now = TimeHandler.GetDateTime();
                Models.LMS_DMZ.UsageInformation licenseFileContent = null;

                _logDebug("Torrelia.License | ActivateOnline - 1 DMZ before http call: 'api/License/Get/': product ID: " + _productID + ", license ID: " +
                            licenseToActivate.LicenseToActivate);

                // First call (Activation_1): sends no machine hashes, only the license ID or the
                // email. getGetDMZLicenseResult turns the server's text markers into statuses.
                string license_online = _httpClient.GetOnlineLicense(_productID, licenseToActivate.LicenseToActivate, 
                                                                customerEmail, string.Empty, ref licenseFileContent, 
                                                                now, DmzGetCallType.Activation_1);

                var getDMZLicenseResult = getGetDMZLicenseResult(license_online);
                if(getDMZLicenseResult != LicenseStatus.Valid)
                {
                    result.Status = getDMZLicenseResult;
                    return result;
                }
                var licenseData = _cryptoHandler.Decrypt(license_online, _productID);
                _logDebug("Torrelia.License | ActivateOnline - Decrypted license : " + licenseData);
                var usageInfo = _lmsLicenseHandler.DeserializeLicenseData(licenseData);


                // On a machine with no stored license, the server's copy must not yet carry
                // machine hashes. If it does, activation stops with DMZHashShouldBeNull.
                if(userLicenseStatus.HasFlag(UserLicensePreActivateStatus.NotFoundInStorage) &&
                    (usageInfo.Hash is not null))
                {
                    // There is no license in the client machine.
                    // And we are given the DMZHash (for validation):
                    // the received hash <<<MUST>>> be blank!
                    result.Status = LicenseStatus.DMZHashShouldBeNull;
                    return result;
                }
                
                // This overwrites the caller's request object. After an email-only call, its
                // LicenseToActivate holds the license ID from the first response.
                if(String.IsNullOrWhiteSpace(licenseToActivate.LicenseToActivate))
                {
                    // If the client activates the license only with their email,
                    // the received data (license string) should be used
                    licenseToActivate.LicenseToActivate = usageInfo.LicenseId;
                }

                // Commas are removed so all machine hashes are sent as one concatenated string.
                // checkLicenseOnDmz builds the same format with string.Join("", Hash).
                String dmzHash = _cryptoHandler.CreateHash().Replace(",", "");
                _logDebug("Torrelia.License | ActivateOnline - 2 DMZ before http call: 'api/License/Get/': product ID: " + _productID + ", license ID: " 
                                + licenseToActivate.LicenseToActivate + ", machine data hashes: " + dmzHash);

                // Second call (Activation_2): sends the license ID and the machine hashes so the
                // server can bind the license to this machine. The response is checked the same
                // way as the first.
                license_online = _httpClient.GetOnlineLicense(_productID, licenseToActivate.LicenseToActivate, customerEmail, dmzHash, 
                                                            ref licenseFileContent, now, DmzGetCallType.Activation_2);
                getDMZLicenseResult = getGetDMZLicenseResult(license_online);
                if(getDMZLicenseResult != LicenseStatus.Valid)
                {
                    result.Status = getDMZLicenseResult;
                    return result;
                }
                
                licenseData = _cryptoHandler.Decrypt(license_online, _productID); // Add decrypt data
                _logDebug("Torrelia.License | ActivateOnline - Decrypted data : " + licenseData);
                usageInfo = _lmsLicenseHandler.DeserializeLicenseData(licenseData);

                // Write dates and attempts to ping on the license
                usageInfo.WebLicenseUses = new Models.LMS_DMZ.WebLicenseUses(now);
                string encryptJson = _cryptoHandler.Encrypt(_lmsLicenseHandler.Serialize(usageInfo), _productID);
                // The stored license becomes this re-encrypted copy with new usage timestamps, not
                // the server's original text. The request object is changed in place.
                licenseToActivate.LicenseToActivate = encryptJson;

                // activateLicense checks the signature, hashes, deactivation key and expiry of
                // this copy before writing. It sets result.Status itself.
                activateLicense(licenseToActivate, ref result);
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                result.Status = LicenseStatus.InputError;
                return result;
            }
            
            return result;
        }

        /// <summary>
        /// Reset license <b>with online access</b>.<br/>
        /// To use the reset functionality - Connectivity to the Internet is required.
        /// </summary>
        public LicenseStatus Reset()
        {
            // A stored license row is required. Online licenses must be reset on the server before
            // the local shareable tables are deleted; offline ones are deleted straight away.
            string licenseId = string.Empty;
            bool connectedToTheNetwork = false;
            try
            {
                var licenseDBData_DeactStatus = _dbConnector.ReadShareable(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
                if(licenseDBData_DeactStatus is null)
                {
                    return LicenseStatus.LicenseNotFound;
                }

                // A row that cannot be decrypted or parsed counts as a database error. The license
                // ID and connection flag are the only values used afterwards.
                var customerData_DeactStatus = _cryptoHandler.Decrypt(licenseDBData_DeactStatus.Value.ToString(), _productID);
                var license_DeactStatus = _serializeHandler.Deserialize<LMS.LMSResponse>(customerData_DeactStatus);
                licenseId = license_DeactStatus.LicenseId;
                connectedToTheNetwork = license_DeactStatus.ConnectedToTheNetwork;
            }
            catch(Exception ex)
            {
                _logError("Torrelia.License | Reset exception  - " + ex.Message);
                return LicenseStatus.ClientDatabaseError;
            }

            if(connectedToTheNetwork)
            {
                // Online Reset
                try
                {
                    var now = TimeHandler.GetDateTime();
                    String dmzHash = _cryptoHandler.CreateHash().Replace(",", "");

                    _logDebug("Torrelia.License | Reset - DMZ before http call: 'api/License/Reset/': product ID: " + _productID + ", license ID: " + licenseId
                                    + ", machine data hashes: " + dmzHash);
                    
                    // Sends the product ID, license ID and concatenated machine hashes. Any marker
                    // other than a payload returns that status and leaves the local tables in
                    // place.
                    string license_online = _httpClient.ResetOnlineLicense(_productID, licenseId, dmzHash);

                    var getDMZLicenseResult = getResetDMZLicenseResult(license_online);
                    if(getDMZLicenseResult != LicenseStatus.Valid)
                    {
                        return getDMZLicenseResult;
                    }
                }
                catch(Exception ex)
                {
                    _logError("Torrelia.License | Reset exception  - " + ex.Message);
                    return LicenseStatus.InputError;
                }
            }

            // Deletes through the shareable connector, while Deactivate below uses the plain one.
            return deactivate(true);
        }

        /// <summary>
        /// Deactivate license <b>without online access</b>
        /// </summary>
        public LicenseStatus Deactivate() => deactivate(false);

        /// <summary>
        /// Call this function to deactivate the license with offline option (also renewal for trial version)
        /// </summary>
        public LicenseDeactivation DeactivateWithKey() => deactivateWithKey();

        /// <summary>
        /// Gets the current license usage information.
        /// </summary>
        public Models.LMS_DMZ.UsageInformation GetCurrentLicense()
        {
            // Returns null when the file or the license row is missing. Decryption and parsing
            // errors are not caught here and reach the caller.
            _logDebug("Torrelia.License GetCurrentLicense | Checking if " + _dbPath + " exist...");
            if(!File.Exists(_dbPath))
            {
                _logError("Torrelia.License GetCurrentLicense | File not found");
                return null;
            }

            var licenseDBData = _dbConnector.ReadShareable(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
            // The type pattern is false for null, so it also catches the case where the row is
            // missing.
            if(!(licenseDBData is LicensePropertyDB))
            {
                _logError("Torrelia.License GetCurrentLicense | UserMachineLicense key not found in LicenseSettings table");
                return null;
            }
                
            var decryptedLicenseData = _cryptoHandler.Decrypt(licenseDBData.Value.ToString(), _productID);
            var licenseData = _lmsLicenseHandler.DeserializeLicenseData(decryptedLicenseData);

            return licenseData;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Stores the expiration in the result and then compares dates only. The method returns
        /// false, with Expired added, only once today's date is past the expiration date.
        /// </summary>
        private bool getExpirationDate(DateTime expiryDateFromLicString, ref LicenseStatusAndValidity licStatusAndValidity)
        {
            licStatusAndValidity.ExpirationDate = expiryDateFromLicString;

            var timeNow = TimeHandler.GetDateTime();
            if(timeNow.Date > licStatusAndValidity.ExpirationDate.Date)
            {
                licStatusAndValidity.Status |= LicenseStatuses.Expired;
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Decrypts the stored deactivation key only to read its date. The result gets the key
        /// exactly as stored, still encrypted, together with the Deactivated flag.
        /// </summary>
        private LicenseStatusAndValidity getDeactivationData(LicenseStatusAndValidity licStatusAndValidity, LMS.LMSResponse licDataModel)
        {
            var decKey = _cryptoHandler.Decrypt((string)licDataModel.DeactivationKey, _productID);
            var deactKeyInfo = _serializeHandler.Deserialize<DeactivationKeyInfo>(decKey);
            _logDebug("Torrelia.License Validate | Deactivation key found");
            _logDebug("Torrelia.License Validate | Deactivation date = " + deactKeyInfo.DeactivationDate.ToShortDateString());

            licStatusAndValidity.DeactivationDate = deactKeyInfo.DeactivationDate;
            licStatusAndValidity.DeactivationKey = (string)licDataModel.DeactivationKey;
            licStatusAndValidity.Status |= LicenseStatuses.Deactivated;

            return licStatusAndValidity;
        }


        
        /// <summary>
        /// Deletes properties, times and settings in that order. If an exception occurs partway,
        /// the earlier tables are already gone and InternalError is returned.
        /// </summary>
        private LicenseStatus deactivate(bool isShareable)
        {
            try
            {
                if(isShareable)
                {
                    _dbConnector.DeleteShareable(Consts.LicenseProperties);
                    _dbConnector.DeleteShareable(Consts.LicenseTimes);
                    _dbConnector.DeleteShareable(Consts.LicenseSettings);
                }
                else
                {
                    _dbConnector.Delete(Consts.LicenseProperties);
                    _dbConnector.Delete(Consts.LicenseTimes);
                    _dbConnector.Delete(Consts.LicenseSettings);
                }
                return LicenseStatus.Deactivated;
            }
            catch(Exception ex)
            {
                _logError("Torrelia.License | Failed to Deactivate - " + ex.Message + " ");
                return LicenseStatus.InternalError;
            }
        }

        /// <summary>
        /// Call this function to deactivate the license with offline option (also renewal for trial version).
        /// </summary>
        /// <param name="licenseSettingsInputData">
        ///     If this parameter is not empty, it should reflect 'UserMachineLicense', license setting from <see cref="Consts.LicenseSettings"/> table<br/>
        ///     This parameter used where there is already a database info about the license - Typically status validation.<br/>
        ///     Otherwise the license is read from the database.
        /// </param>
        private LicenseDeactivation deactivateWithKey(LicensePropertyDB licenseSettingsInputData = null, DateTime deactivationDate =default(DateTime))
        {
            // The result starts as Unverified with an empty key, and those values remain only if
            // no branch sets them. Any failure while reading, encrypting or writing becomes
            // ClientDatabaseError.
            LicenseDeactivation ld = new LicenseDeactivation();
            ld.Status = LicenseStatus.Unverified;
            ld.EncryptedDeactivationKey = string.Empty;
            try
            {
                // A row handed in by Validate avoids a second read. Otherwise the license row is
                // read through the shareable connector.
                var dataDB_DeactStatus = licenseSettingsInputData ?? _dbConnector.ReadShareable(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
                if(dataDB_DeactStatus is null)
                {
                    ld.Status = LicenseStatus.LicenseNotFound;
                }
                else
                {
                    var customerData_DeactStatus = _cryptoHandler.Decrypt(dataDB_DeactStatus.Value.ToString(), _productID);
                    var license_DeactStatus = _serializeHandler.Deserialize<LMS.LMSResponse>(customerData_DeactStatus);

                    // A license that already carries a key is left unchanged. Its existing key is
                    // returned with CustomerLicenseAlreadyDeactivated, so repeated calls return
                    // that same key.
                    if(!String.IsNullOrEmpty((string)license_DeactStatus.DeactivationKey))
                    {
                        _logError("Torrelia.License | DeactivateUnintrusive  - License is already deactivated");
                        ld.EncryptedDeactivationKey = (string)license_DeactStatus.DeactivationKey;
                        ld.Status = LicenseStatus.CustomerLicenseAlreadyDeactivated;
                        return ld;
                    }

                    // default(DateTime) equals DateTime.MinValue and fails the comparison, so
                    // every call shown here stamps DateTime.UtcNow. An explicit later date would
                    // be used as given.
                    var deactKeyInfo = new DeactivationKeyInfo
                    {
                        CustomerID = license_DeactStatus.CustumerId,
                        LicenseID = license_DeactStatus.LicenseId,
                        DeactivationDate = deactivationDate > DateTime.MinValue ? deactivationDate : DateTime.UtcNow
                    };

                    // The key info is encrypted on its own. It is embedded in the license, which
                    // is then serialized and encrypted again as a whole before being stored in
                    // place of the old row.
                    var jsonedDeactKeyInfo = _serializeHandler.Serialize(deactKeyInfo);
                    var encJsonedDeactKeyInfo = _cryptoHandler.Encrypt(jsonedDeactKeyInfo, _productID);
                    license_DeactStatus.DeactivationKey = encJsonedDeactKeyInfo;
                    license_DeactStatus.IsTrial = false;
                    customerData_DeactStatus = _serializeHandler.Serialize(license_DeactStatus);
                    var encJson_DeactStatus = _cryptoHandler.Encrypt(customerData_DeactStatus, _productID);

                    _dbConnector.UpdateShareable(Consts.LicenseSettings, new LicensePropertyDB() { Key = Consts.UserMachineLicense, Value = encJson_DeactStatus });

                    ld.Status = LicenseStatus.Deactivated;
                    ld.EncryptedDeactivationKey = encJsonedDeactKeyInfo;
                }
                return ld;
            }
            catch(Exception ex)
            {
                _logError("Torrelia.License | Deactivation exception  - " + ex.Message);
                ld.Status = LicenseStatus.ClientDatabaseError;
                return ld;
            }
        }


        /// <summary>
        /// Classifies the stored license against the license being activated. No row gives
        /// NotFoundInStorage. A stored license without a key gives AlreadyActive whatever its ID. A
        /// deactivated one gives WasActiveBefore for the same license ID and Valid for a different
        /// one.
        /// </summary>
        private UserLicensePreActivateStatus isCustomerLicenseIsActiveOrWasActiveBefore(ActivateLicenseRequest licenseToActivate)
        {
            var licenseDBData = _dbConnector.ReadShareable(Consts.LicenseSettings, Consts.UserMachineLicense)?.FirstOrDefault();
            if(licenseDBData is not null)
            {
                var decLicenseData = _cryptoHandler.Decrypt(licenseDBData.Value.ToString(), _productID);
                var license_DeactStatus = _serializeHandler.Deserialize<LMS.LMSResponse>(decLicenseData);

                string currentLicenseId;
                Guid guidOutput;
                // An empty value or a GUID is taken as a plain license ID. Anything else is
                // treated as an encrypted license and decrypted to read its ID.
                bool isEmptyOrGuid = string.IsNullOrWhiteSpace(licenseToActivate.LicenseToActivate) || Guid.TryParse(licenseToActivate.LicenseToActivate, out guidOutput);
                if(isEmptyOrGuid)
                {
                    currentLicenseId = licenseToActivate.LicenseToActivate;
                }
                else
                {
                    var decActivationData = _cryptoHandler.Decrypt(licenseToActivate.LicenseToActivate, _productID);
                    var activationData = _lmsLicenseHandler.DeserializeLicenseData(decActivationData);
                    currentLicenseId = activationData.LicenseId;
                }

                // With email-only activation the compared ID is empty. A deactivated stored
                // license with a real ID then yields Valid, not WasActiveBefore.
                if(!String.IsNullOrEmpty((string)license_DeactStatus.DeactivationKey))
                {
                    if(license_DeactStatus.LicenseId == currentLicenseId)
                    {
                        _logError("Torrelia.License | isCustomerLicenseActive - current license was active before");
                        return UserLicensePreActivateStatus.WasActiveBefore;
                    }
                    return UserLicensePreActivateStatus.Valid;
                }
                _logError("Torrelia.License | isCustomerLicenseActive - current license is active");
                return UserLicensePreActivateStatus.AlreadyActive;
            }

            return UserLicensePreActivateStatus.NotFoundInStorage;
        }

        /// <summary>
        /// Checks a license received for activation. The signature comes first; the machine hashes
        /// are checked only when present, since an unbound license has none; then the deactivation
        /// key; then expiry. Any exception becomes InputError.
        /// </summary>
        private LicenseStatus validateVerifyLmsLicenseData(Models.LMS_DMZ.UsageInformation licenseData)
        {
            try
            {
                if(!verifyLicenseDataSignature(string.Empty, licenseData, out var licenseStatus))
                {
                    return licenseStatus;
                }
                
                if(licenseData.Hash is not null &&
                   !_cryptoHandler.VerifyHash(licenseData.Hash, licenseData.LicenseStrength))
                {
                    return LicenseStatus.WrongMachineData;
                }

                if(!String.IsNullOrEmpty(licenseData.DeactivationKey as string))
                {
                    return LicenseStatus.Deactivated;
                }

                // Unlike getExpirationDate, this compares the full timestamp with UtcNow, so a
                // license expiring at midnight is already Expired later that same day.
                if(licenseData.ExpirationTime < DateTime.UtcNow)
                {
                    return LicenseStatus.Expired;
                }

                return LicenseStatus.Valid;
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                return LicenseStatus.InputError;
            }
        }

        /// <returns>
        /// <para>
        /// <c>true</c> - if the data block is signed and is valid
        /// </para>
        /// <para>
        /// <c>false</c> - otherwise
        /// </para>
        /// </returns>
        private bool verifyLicenseDataSignature(
            string appUserLicenseDataString, // string that containes: license info; hash; signature;
            Models.LMS_DMZ.UsageInformation lmsLicenseData, // license info; hash; signature;
            out LicenseStatus licenseStatus)
        {
            // A non-empty string is deserialized into a private copy; otherwise the given object
            // is checked and temporarily modified. An empty signature gives NoSignature before any
            // cryptography runs.
            var isAppUserLicenseDataString = !String.IsNullOrEmpty(appUserLicenseDataString);
            Models.LMS_DMZ.UsageInformation usageInformation = null;

            licenseStatus = LicenseStatus.Valid;

            if(isAppUserLicenseDataString)
            {
                usageInformation = _lmsLicenseHandler.DeserializeLicenseData(appUserLicenseDataString);
            }
            else
            {
                usageInformation = lmsLicenseData;
            }

            if(String.IsNullOrEmpty(usageInformation.Signature))
            {
                licenseStatus = LicenseStatus.NoSignature;
                return false;
            }
            
            string[] hashBackup = null;
            try
            {
                // For online licenses that carry hashes, the signed payload excludes them. They
                // are moved aside, removed from the object for serialization, and restored in the
                // finally block.
                if(usageInformation.ConnectedToTheNetwork &&
                   (usageInformation.Hash is not null))
                {
                    // When the machine is Online, the hashes serialized in the DMZLicPayload.xml are
                    // different than the Hashes serialized in the License.xml ( UsageInformation serailized in LMS-DMZ )
                    // These hashes are stored in local memory until the license sign is verified.
                    hashBackup = new string[usageInformation.Hash.Length];
                    Array.Copy(usageInformation.Hash, hashBackup, hashBackup.Length);
                    // Array.Clear nulls the elements of the original array instance. Any other
                    // reference to that array keeps the nulls, while the finally block gives the
                    // object a new copy.
                    Array.Clear(usageInformation.Hash, 0, usageInformation.Hash.Length);
                    usageInformation.Hash = null;
                }

                // The signature covers the LMSResponsePayload wrapper, serialized by the license
                // handler, not the raw stored text. Signature text that is not valid Base64 makes
                // Convert.FromBase64String throw, and the exception reaches the caller.
                string bodyToVerifySignature = _lmsLicenseHandler.Serialize(new Models.LMS_DMZ.LMSResponsePayload(usageInformation));

                if(!_cryptoHandler.VerifySignedData(bodyToVerifySignature, Convert.FromBase64String(usageInformation.Signature), _cert))
                {
                    licenseStatus = LicenseStatus.WrongSignature;
                    return false;
                }
            }
            finally
            {
                // Runs even when verification throws, so the object passed in always gets its
                // hashes back.
                if(hashBackup is not null)
                {
                    usageInformation.Hash = new string[hashBackup.Length];
                    Array.Copy(hashBackup, usageInformation.Hash, usageInformation.Hash.Length);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Compares the server's copy with the local one. It checks the signature, the hashes when
        /// present, and any deactivation key that matches this license and falls within its
        /// lifetime; it then returns DifferentLicenses when the expiration dates differ by more
        /// than two days.
        /// </summary>
        private LicenseStatus checkOnlineLicenseData(
            Models.LMS_DMZ.UsageInformation curLic,
            Models.LMS_DMZ.UsageInformation dmzLic)
        {
            // File is copied before any check. checkLicenseOnDmz persists curLic in its finally
            // block, so the server's File value is saved even when this method reports a failure.
            curLic.File = dmzLic.File;
            
            if(!verifyLicenseDataSignature(string.Empty, dmzLic, out var licenseStatus))
            {
                return licenseStatus;
            }

            if(dmzLic.Hash is not null &&
               !_cryptoHandler.VerifyHash(dmzLic.Hash, dmzLic.LicenseStrength))
            {
                return LicenseStatus.WrongMachineData;
            }

            if(!String.IsNullOrWhiteSpace(dmzLic.DeactivationKey) &&
               !dmzLic.IsDeactivated)
            {
                var decDeactivationKey = _cryptoHandler.Decrypt(dmzLic.DeactivationKey, _productID);
                var deactivationInfo = _lmsLicenseHandler.DeserializeDeactivationKey(decDeactivationKey);
                // Deactivation counts only when both the customer and license IDs match the local
                // license and the date lies strictly between its creation and expiration. A key
                // for another license is ignored.
                if(((deactivationInfo.CustomerID == curLic.CustumerId) && 
                    (deactivationInfo.LicenseID == curLic.LicenseId)) &&
                    (deactivationInfo.DeactivationDate > curLic.CreationTime) &&
                    (deactivationInfo.DeactivationDate < curLic.ExpirationTime))
                {
                    return LicenseStatus.Deactivated;
                }
            }
            
            // Tolerates a difference of up to two days. With local expiration day D, a server date
            // of D+2 passes and D+3 returns DifferentLicenses.
            if(Math.Abs((dmzLic.ExpirationTime.Date - curLic.ExpirationTime.Date).TotalDays) > 2)
            {
                return LicenseStatus.DifferentLicenses;
            }

            return LicenseStatus.Valid;
        }

        private LicenseStatus licenseOnlinePresenceCheck(
            Models.LMS_DMZ.UsageInformation customerLicense,
            DateTime timeNow,
            bool isActiveLicense,
            double daysPassedFromLastCheck,
            int daysToCheck,
            bool checkImmediately)
        {
            // The server is contacted only when forced or when the interval has elapsed. With
            // daysToCheck 7, 6.5 days since the last check returns Valid without a call, and 7.0
            // days triggers one.
            if(checkImmediately || (daysPassedFromLastCheck >= daysToCheck))
            {
                return checkLicenseOnDmz(customerLicense, timeNow, isActiveLicense);
            }
            return LicenseStatus.Valid;
        }

        private AttemptsLeftWithoutNetworkConnection getNextAttemptToConnectOnlineInterval(
            Models.LMS_DMZ.UsageInformation license,
            DateTime timeNow)
        {
            // leftAttempts is MaxFailedAttempts minus NumberOfAttempts, for example 5 - 2 = 3.
            var maxAttempts = license.WebLicenseDetails.MaxFailedAttempts;
            var leftAttempts = maxAttempts - license.WebLicenseUses.NumberOfAttempts;

            // LastPing equal to LastActiveLicense marks the state with no failed pings. In that
            // case the default, empty object is returned.
            if((license.WebLicenseUses.LastPing - license.WebLicenseUses.LastActiveLicense).TotalDays == 0)
            {
                // First ping
                return new AttemptsLeftWithoutNetworkConnection();
            }

            var daysToCheck = license.WebLicenseDetails.DaysToCheckNonActiveLicense;

            // Time left until the next required ping. Hours also folds in whole days, so with
            // daysToCheck 3 and 1 day 2 h 30 min since the last ping the remainder of 1 day 21 h
            // 30 min gives Hours 45, Minutes 30 and Seconds 0. An overdue ping gives negative
            // parts.
            var timeDiff = TimeSpan.FromDays(daysToCheck) - (timeNow - license.WebLicenseUses.LastPing);
            var days = timeDiff.Days;
            var hours = timeDiff.Hours + (days * 24);
            var minutes = timeDiff.Minutes;
            var seconds = timeDiff.Seconds;
            // A remainder below one second would otherwise show as all zeros. With 400 ms left,
            // Seconds is raised to 1 so the interval still reads as pending.
            if(hours == 0 && minutes == 0 && seconds == 0 && timeDiff.Milliseconds > 0)
            {
                seconds = 1;
            }

            return new AttemptsLeftWithoutNetworkConnection
            {
                MaxAttempts = maxAttempts,
                LeftAttempts = leftAttempts,
                Hours = hours,
                Minutes = minutes,
                Seconds = seconds
            };
        }

        private void getOnlineLicenseCheckInfo(
            Models.LMS_DMZ.UsageInformation customerLicense,
            DateTime timeNow,
            out bool isActiveLicense,
            out double daysPassedFromLastCheck,
            out int daysToCheck)
        {
            // LastPing equal to LastActiveLicense means the license is in its active state.
            // Elapsed time is then measured from LastActiveLicense against
            // DaysToCheckActiveLicense; otherwise it is measured from LastPing against
            // DaysToCheckNonActiveLicense. For example, an active interval of 30 with 10.2 days
            // elapsed gives 10.2 and 30.
            if((customerLicense.WebLicenseUses.LastPing - customerLicense.WebLicenseUses.LastActiveLicense).TotalDays == 0)
            {
                daysPassedFromLastCheck = (timeNow - customerLicense.WebLicenseUses.LastActiveLicense).TotalDays;
                daysToCheck = customerLicense.WebLicenseDetails.DaysToCheckActiveLicense;
                isActiveLicense = true;
            }
            else
            {
                daysPassedFromLastCheck = (timeNow - customerLicense.WebLicenseUses.LastPing).TotalDays;
                daysToCheck = customerLicense.WebLicenseDetails.DaysToCheckNonActiveLicense;
                isActiveLicense = false;
            }

            _logDebug($"Online check (details) - Days to check active license: {customerLicense.WebLicenseDetails.DaysToCheckActiveLicense}. Days to check non active license: {customerLicense.WebLicenseDetails.DaysToCheckNonActiveLicense}. " +
                                $"Max failed attempts to connected to the network: {customerLicense.WebLicenseDetails.MaxFailedAttempts}");
            _logDebug($"Online check (uses) - DateTime now is: {timeNow}. Last ping date: {customerLicense.WebLicenseUses.LastPing}. Days passed from last check: {daysPassedFromLastCheck}. Days between checks: {daysToCheck}");
        }

        /// <summary>
        /// Makes the Validation call and returns Valid or Deactivated for a received license or a
        /// connection error; an exception gives InternalError. The finally block always re-encrypts
        /// customerLicense and overwrites the stored license row, including any changes the HTTP
        /// client made through the ref parameter.
        /// </summary>
        private LicenseStatus checkLicenseOnDmz(Models.LMS_DMZ.UsageInformation customerLicense, DateTime timeNow, bool isActiveLicense)
        {
            LicenseStatus licStatus = LicenseStatus.Unverified;
            try
            {
                // The license is passed by ref, so the HTTP client may update it, for example its
                // usage data, before it is saved in the finally block.
                string license_online = _httpClient.GetOnlineLicense(_productID, customerLicense.LicenseId, string.Empty, 
                                                                    string.Join("", customerLicense.Hash), ref customerLicense, timeNow, 
                                                                    DmzGetCallType.Validation);
                licStatus = getGetDMZLicenseResult(license_online);
                if(licStatus == LicenseStatus.Valid)
                {
                    var licenseData = _cryptoHandler.Decrypt(license_online, _productID);
                    Models.LMS_DMZ.UsageInformation usageInformation = _lmsLicenseHandler.DeserializeLicenseData(licenseData);
                    
                    // A license text from the server is decrypted, parsed and compared with the
                    // local license through checkOnlineLicenseData.
                    licStatus = checkOnlineLicenseData(customerLicense, usageInformation);
                }
                else
                {
                    _logError($"Torrelia.License | Get online license negative result: {licStatus}, URL: {_httpClient.LmsDMZUrl}");

                    if(licStatus == LicenseStatus.DMZConnectionError)
                    {
                        int daysToCheck = customerLicense.WebLicenseDetails.DaysToCheckNonActiveLicense;
                        // While in the active state, a connection failure is tolerated whenever
                        // the non-active interval is positive. Failed attempts are not counted
                        // here.
                        if(isActiveLicense && (daysToCheck > 0))
                        {
                            licStatus = LicenseStatus.Valid;
                        }
                        else
                        {
                            // Otherwise the offline allowance is attempts times interval. With
                            // daysToCheck 2 and MaxFailedAttempts 5 the limit is 10 days: 4
                            // attempts give 8 days and stay Valid, 5 attempts give 10 and
                            // deactivate. An interval of 0 gives 0 ≥ 0 and deactivates.
                            var maxNotCheckedPeriod = daysToCheck * customerLicense.WebLicenseDetails.MaxFailedAttempts;
                            var daysWithoutOnlineCheck = daysToCheck * customerLicense.WebLicenseUses.NumberOfAttempts;
                            _logDebug($"Days without online check: {daysWithoutOnlineCheck}. Maximum days without online check: {maxNotCheckedPeriod}");

                            if(daysWithoutOnlineCheck >= maxNotCheckedPeriod)
                            {
                                licStatus = LicenseStatus.Deactivated;
                            }
                            else
                            {
                                licStatus = LicenseStatus.Valid;
                            }
                        }
                    }
                    else
                    {
                        // Every other server marker deactivates, including an empty reply, which
                        // getGetDMZLicenseResult reports as InternalError. So this method never
                        // returns the DMZ statuses.
                        licStatus = LicenseStatus.Deactivated;
                    }
                }
            }
            catch(Exception e)
            {
                _logError("Torrelia.License | licenseOnlinePresenceCheck: Unexpected error: " + e.Message);
                return LicenseStatus.InternalError;
            }
            finally
            {
                String encJson = _cryptoHandler.Encrypt(_lmsLicenseHandler.Serialize(customerLicense), _productID);
                _dbConnector.UpdateShareable(Consts.LicenseSettings, new LicensePropertyDB() { Key = Consts.UserMachineLicense, Value = encJson });
            }

            return licStatus;
        }

        /// <summary>
        /// Shared by both activation flows. It verifies the license, reports the requested counters
        /// and granted permissions from it, and writes the three tables through the shareable
        /// connector. Any exception becomes InputError, possibly after some tables are already
        /// written.
        /// </summary>
        private void activateLicense(ActivateLicenseRequest licenseToActivate, ref LicenseActivationResult result)
        {
            try
            {
                var decryptedLicense = _cryptoHandler.Decrypt(licenseToActivate.LicenseToActivate, _productID);
                _logDebug("Torrelia.License | Activate - Decrypted data : " + decryptedLicense);
                var deserializedLicense = _lmsLicenseHandler.DeserializeLicenseData(decryptedLicense);
                _logDebug($"Torrelia.License | Activate - License product Verified by configuration: verify {deserializedLicense?.LicenseStrength + 1} out {deserializedLicense?.VerifiedAgainst?.Where(x => x)?.Count()}");
                
                // Nothing is written unless the signature, hashes, deactivation key and expiry all
                // pass. The failing status is returned as it is.
                var verificationStatus = validateVerifyLmsLicenseData(deserializedLicense);
                if(verificationStatus != LicenseStatus.Valid)
                {
                    result.Status = verificationStatus;
                    return;
                }

                // The same decrypted text is parsed a second time, as LMSResponse, to read the
                // license properties and dates.
                var licenseProduct = _serializeHandler.Deserialize<LMS.LMSResponse>(decryptedLicense);

                result.ExpirationDate = licenseProduct.ExpirationTime.Date;
                
                var timeNow = DateTime.UtcNow;

                foreach(var license in licenseProduct.LicenseProperty)
                {
                    // Values that parse as Int32 are counters and are reported only when named in
                    // Counters; a null Counters array makes Array.IndexOf throw. Counters start
                    // with usage 0 and a reset time of now.
                    if(Int32.TryParse(license.Value.Value, out int resultInt))
                    {
                        var counterIndex = Array.IndexOf(licenseToActivate.Counters, license.Key);
                        if(counterIndex > -1)
                        {
                            result.Counters.Add(new LicenseCounterUsage()
                            {
                                CounterName = license.Key, 
                                MaxCount = resultInt,
                                UsedCount = 0,
                                ResetsEvery = license.Value.ResetsEvery,
                                LastResetDateTime = timeNow
                            });
                        }
                    }
                    else
                    {
                        foreach(var permission in licenseToActivate.Permissions)
                        {
                            if(license.Key.ToLower() == permission.ToLower())
                            {
                                // Boolean.TryParse ignores case, so "True" and "true" both count.
                                // A value that does not parse is matched but not counted.
                                if(Boolean.TryParse(license.Value.Value, out bool resultBool))
                                {
                                    if(resultBool)
                                    {
                                        result.PermissionsCount++;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                                
                // ParseToDatabase2 receives timeNow as the starting reset time, so periodic resets
                // are measured from the moment of activation.
                _dbConnector.CreateBulkShareable(Consts.LicenseProperties, LicenseParser.ParseToDatabase2(licenseProduct.LicenseProperty, timeNow));
                _dbConnector.CreateBulkShareable(Consts.LicenseTimes, new List<LicensePropertyDB>
                {
                    new LicensePropertyDB { Key = Consts.CreationTime, Value = licenseProduct.CreationTime.Date, Usage = 0, LastResetDateTime = timeNow },
                    new LicensePropertyDB { Key = Consts.ExpirationTime, Value = licenseProduct.ExpirationTime.Date, Usage = 0, LastResetDateTime = timeNow },
                });
                // Stores the license text exactly as passed in. In the online flow that is the
                // re-encrypted copy with new usage timestamps.
                _dbConnector.CreateShareable(Consts.LicenseSettings, new LicensePropertyDB { Key = Consts.UserMachineLicense, Value = licenseToActivate.LicenseToActivate, Usage = 0, LastResetDateTime = timeNow });
                
                result.Status = LicenseStatus.Activated;
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                result.Status = LicenseStatus.InputError;
                return;
            }
        }

        /// <summary>
        /// Never stands for "no period recognized" and leads to TimeSpan.MaxValue, meaning no
        /// reset.
        /// </summary>
        private enum ValidResetPeriod
        {
            Never = 0,
            Week,
            Month,
            Year,
        }

        /// <summary>
        /// Turns a reset period into a TimeSpan measured from the current UTC time. Unrecognized
        /// text or an out-of-range date gives TimeSpan.MaxValue, meaning never.
        /// </summary>
        private TimeSpan string2Time(String resetsEvery)
        {
            String str = resetsEvery.ToLower();
            ValidResetPeriod resetPeriod = ValidResetPeriod.Never;
            int tempTime = -1;

            // Needs leading digits, optional whitespace, then w, m or y; anything after that is
            // ignored. "2 Weeks" becomes "2 weeks" and matches 2 and w. "Monthly" has no leading
            // digits and does not match.
            Match m = Regex.Match(str, @"(^\d+)(\s+)?([wmy])");
            if(m.Success)
            {
                var numberStr = m.Groups[1].Value;
                var periodStr = m.Groups[3].Value;

                _logDebug("Torrelia.License | regex matches for [" + str + "], Period of time: " + periodStr + ", Number of periods: " + numberStr + ".");

                // This runs before the try block, so a digit run too large for Int32 throws
                // OverflowException to the caller.
                tempTime = Convert.ToInt32(numberStr);

                if(periodStr == "w")
                {
                    resetPeriod = ValidResetPeriod.Week;
                }
                else if(periodStr == "m")
                {
                    resetPeriod = ValidResetPeriod.Month;
                }
                else if(periodStr == "y")
                {
                    resetPeriod = ValidResetPeriod.Year;
                }
            }

            if(resetPeriod == ValidResetPeriod.Never)
            {
                // Special case
                _logDebug("Torrelia.License | failed to find valid TimeSpan value for [" + str + "].");

                return TimeSpan.MaxValue;
            }

            try
            {
                DateTime nowDT = DateTime.UtcNow;
                if(resetPeriod == ValidResetPeriod.Week)
                {
                    return nowDT.AddDays(tempTime * 7).Subtract(nowDT);
                }
                if(resetPeriod == ValidResetPeriod.Month)
                {
                    // Months and years are counted from now, so their length depends on the
                    // calendar. "1m" gives 28 to 31 days depending on the current month.
                    return nowDT.AddMonths(tempTime).Subtract(nowDT);
                }
                if(resetPeriod == ValidResetPeriod.Year)
                {
                    return nowDT.AddYears(tempTime).Subtract(nowDT);
                }
            }
            catch
            {
                // Out-of-range dates fall back to TimeSpan.MaxValue
            }

            return TimeSpan.MaxValue;
        }

        private bool needsResetPropertyUsage(LicensePropertyDB property)
        {
            _logDebug("Torrelia.License | Searching for property: " + property.Key + ", resets every: " + property.ResetsEvery + ".");
            // Verify that property.ResetsEvery is set
            if(property.ResetsEvery is null) return false;

            // A zero count such as "0w" yields a zero span, which makes every check report a reset
            // as due.
            var timeToAdd = string2Time(property.ResetsEvery);
            if(timeToAdd != TimeSpan.MaxValue)
            {
                var now = DateTime.UtcNow;
                // Due when now has reached the last reset plus the period. With "1w", a property
                // last reset at time T is due from T + 7 days.
                var newResetDT = property.LastResetDateTime + timeToAdd;
                if(now >= newResetDT)
                {
                    _logDebug($"Torrelia.License | Reset date overdue. Needs reset for property [{property.Key}] - Resets every: {property.ResetsEvery} (TimeSpan: {timeToAdd}), Last reset date: {property.LastResetDateTime},  Now: {now}, New reset date: {newResetDT}.");
                    return true;
                }
            }

            return false;
        }

        private bool needsValidateLicense(LicensePropertyDB property, int qtyToCheck)
        {
            _logDebug($"Torrelia.License | Searching for property: {property.Key}, Current usage is: {(int)property.Usage}, Validate every: {qtyToCheck}");

            // Validation is due only when usage is a positive multiple of the interval. With
            // interval 10, usages 10 and 20 qualify and 0, 9 and 21 do not; an interval of 0 or
            // less never triggers it.
            if((int)property.Usage <= 0 ||
                qtyToCheck <= 0 ||
                ((int)property.Usage % qtyToCheck) != 0 )
            {
                _logDebug("Torrelia.License | License needn't to be validated.");
                return false;
            }
            
            _logDebug("Torrelia.License | License need to be validated.");

            return true;
        }

        private UpdateKeyResult updateProperty(string key, object input, LicensePropertyDB property, bool isShareable=false)
        {
            try
            {
                // Dispatches on the input's runtime type. Only int, string and bool are accepted;
                // long or double give InvalidInput, and a null input throws, which is logged and
                // rethrown.
                switch(Type.GetTypeCode(input.GetType()))
                {
                    case TypeCode.Int32:

                        // A stored limit of zero or less marks an unlimited counter, which returns
                        // NotAllowedUnlimitedKey without tracking usage. Otherwise the input is
                        // added to usage.
                        if(int.Parse(property.Value.ToString()) > 0)
                        {
                            var usage = int.Parse(property.Usage.ToString());

                            usage += int.Parse(input.ToString());

                            // The new usage may equal the limit but not exceed it. With limit 100
                            // and usage 98, an input of 2 saves 100 and an input of 3 returns
                            // NotAllowed with nothing written. A negative input lowers usage.
                            if(!(usage > int.Parse(property.Value.ToString())))
                            {
                                if(isShareable)
                                {
                                    _dbConnector.UpdateShareable(Consts.LicenseProperties,
                                                                new LicensePropertyDB {
                                                                    Key = key, Usage = usage, Value = property.Value, 
                                                                    ResetsEvery = property.ResetsEvery,
                                                                    LastResetDateTime = property.LastResetDateTime });
                                }
                                else
                                {
                                    _dbConnector.Update(Consts.LicenseProperties, 
                                                        new LicensePropertyDB { Key = key, Usage = usage, Value = property.Value,
                                                            ResetsEvery = property.ResetsEvery, LastResetDateTime = property.LastResetDateTime });
                                }
                                return UpdateKeyResult.Success;
                            }

                            return UpdateKeyResult.NotAllowed;
                        }

                        return UpdateKeyResult.NotAllowedUnlimitedKey;

                    // Replaces the stored value and keeps usage. ResetsEvery and LastResetDateTime
                    // are not set on the new record.
                    case TypeCode.String:
                    case TypeCode.Boolean:
                        
                        if(isShareable)
                        {
                            _dbConnector.UpdateShareable(Consts.LicenseProperties, 
                                                        new LicensePropertyDB { Key = key, Usage = property.Usage, Value = input });
                        }
                        else
                        {
                            _dbConnector.Update(Consts.LicenseProperties,
                                                new LicensePropertyDB { Key = key, Usage = property.Usage, Value = input });
                        }
                        return UpdateKeyResult.Success;
                    default:
                        return UpdateKeyResult.InvalidInput;
                }
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                throw;
            }
        }

        private UpdateKeyResult overrideProperty(string key, object input, LicensePropertyDB property)
        {
            try
            {
                switch(Type.GetTypeCode(input.GetType()))
                {
                    // Sets usage directly to the input, without a limit check. The row is read
                    // again so the stored limit value is kept.
                    case TypeCode.Int32:

                        var oldProperty = _dbConnector.Read(Consts.LicenseProperties, property.Key).FirstOrDefault();
                        _dbConnector.Update(Consts.LicenseProperties,
                            new LicensePropertyDB
                            {
                                Key = oldProperty.Key, 
                                Usage = (int)input, 
                                Value = oldProperty.Value,
                                ResetsEvery = property.ResetsEvery, 
                                LastResetDateTime = property.LastResetDateTime
                            });
                        return UpdateKeyResult.Success;

                    // Replaces the value and keeps usage. Like updateProperty, the reset fields
                    // are left out of the new record.
                    case TypeCode.Boolean:
                    case TypeCode.String:
                        _dbConnector.Update(Consts.LicenseProperties,
                                            new LicensePropertyDB { Key = key, Usage = property.Usage, Value = input});
                        return UpdateKeyResult.Success;
                    default:
                        return UpdateKeyResult.InvalidInput;
                }
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | {ex}");
                throw;
            }
        }

        /// <summary>
        /// Reads the current row again so the stored value and period are kept. It then writes
        /// usage 0 and the current UTC time as the new reset point. It returns Success or rethrows;
        /// a row that no longer exists throws on access.
        /// </summary>
        private UpdateKeyResult resetProperty(LicensePropertyDB property, bool isShareable=false)
        {
            try
            {
                var propertyReseted = isShareable ? _dbConnector.ReadShareable(Consts.LicenseProperties, property.Key).FirstOrDefault()
                                                    : _dbConnector.Read(Consts.LicenseProperties, property.Key).FirstOrDefault();

                _logDebug($"Torrelia.License | ResetProperty calling params: Key: {propertyReseted.Key}, Value: {propertyReseted.Value}, ResetsEvery: {propertyReseted.ResetsEvery}, LastResetDateTime: {DateTime.UtcNow}.");

                if(isShareable)
                {
                    _dbConnector.UpdateShareable(Consts.LicenseProperties, 
                                                new LicensePropertyDB { Key = propertyReseted.Key, Usage = 0,
                                                    Value = propertyReseted.Value, ResetsEvery = propertyReseted.ResetsEvery,
                                                    LastResetDateTime = DateTime.UtcNow });
                }
                else
                {
                    _dbConnector.Update(Consts.LicenseProperties,
                                 new LicensePropertyDB {Key = propertyReseted.Key, Usage = 0,
                                     Value = propertyReseted.Value, ResetsEvery = propertyReseted.ResetsEvery,
                                     LastResetDateTime = DateTime.UtcNow });
                }
                return UpdateKeyResult.Success;
            }
            catch(Exception ex)
            {
                _logError($"Torrelia.License | ResetProperty exception - {ex}");
                throw;
            }
        }

        /// <summary>
        /// Turns the server's text markers into statuses. Any other non-empty text counts as a
        /// license payload (Valid), and the caller decrypts it.
        /// </summary>
        private LicenseStatus getGetDMZLicenseResult(string licenseOnline)
        {
            // An empty reply means neither a marker nor a license, so it is reported as
            // InternalError.
            if(String.IsNullOrEmpty(licenseOnline))
            {
                _logError("Torrelia.License | ActivateOnline - Online license string is empty");
                return LicenseStatus.InternalError;
            }
            
            if(licenseOnline == "NoLicense")
            {
                return LicenseStatus.DMZLicenseNotFound;
            }
            if(licenseOnline == "WrongMachineData")
            {
                return LicenseStatus.DMZWrongMachineData;
            }
            if (licenseOnline == "DMZGeneralError")
            {
                return LicenseStatus.DMZGeneralError;
            }
            if (licenseOnline == "DMZConnectionError")
            {
                return LicenseStatus.DMZConnectionError;
            }

            return LicenseStatus.Valid;
        }

        /// <summary>
        /// Same mapping as getGetDMZLicenseResult, plus the reset-only markers NoHashes and
        /// AlreadyDeactivated.
        /// </summary>
        private LicenseStatus  getResetDMZLicenseResult(string licenseOnline)
        {
            if (String.IsNullOrEmpty(licenseOnline))
            {
                _logError("Torrelia.License | ActivateOnline - Online license string is empty");
                return LicenseStatus.InternalError;
            }

            if (licenseOnline == "NoLicense")
            {
                return LicenseStatus.DMZLicenseNotFound;
            }
            if(licenseOnline == "NoHashes")
            {
                return LicenseStatus.DMZNoHashes;
            }
            if(licenseOnline == "AlreadyDeactivated")
            {
                return LicenseStatus.DMZLicenseAlreadyDeactivated;
            }
            if(licenseOnline == "WrongMachineData")
            {
                return LicenseStatus.DMZWrongMachineData;
            }
            if (licenseOnline == "DMZGeneralError")
            {
                return LicenseStatus.DMZGeneralError;
            }
            if (licenseOnline == "DMZConnectionError")
            {
                return LicenseStatus.DMZConnectionError;
            }

            return LicenseStatus.Valid;
        }
        #endregion
    }
}
