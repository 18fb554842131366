/*
 * Obtains a license activation key from a remote service in two posts. An encrypted payload sent
 * to the auth route returns a bearer token, and then the caller's request goes to the activate
 * route with that token. The result reports ActivationProcessSuccess as false when any step fails.
 */
using Common.Interfaces;
using Common.Models;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Common.Handlers
{
    /// <summary>
    /// This handler is a warper for license activation api
    /// </summary>
    public class LicenseActivationAPIWrapperHandler : ILicenseActivationAPIWrapper
    {
        private ILogs _logs;
        /// <summary>
        /// Read once from the LicenseActivationAPI app setting; the auth and activate routes are
        /// appended to it.
        /// </summary>
        private string _licenseActivationAPI;
        private IEncryptor _encryptor;
        /// <summary>
        /// Joins the three parts of the plaintext auth payload.
        /// </summary>
        const string Splitter = "@@##Splitter##@@";

        public LicenseActivationAPIWrapperHandler(ILogs logs, IEncryptor encryptor)
        {
            _logs = logs;
            _licenseActivationAPI = ConfigurationManager.AppSettings["LicenseActivationAPI"];
            _encryptor = encryptor;
        }

        public LicenseActivationAPIResponse TryToActivateLicenseFromRemote(LicenseActivationAPIRequst licenseActivationAPIRequst)
        {
            // Starts as a failure, so every early exit, logged or not, reports no activation.
            var licenseActivationAPIResponse = new LicenseActivationAPIResponse()
            {
                ActivationProcessSuccess = false,
            };

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // A fixed culture keeps the timestamp's text format independent of the
                    // machine's culture.
                    CultureInfo ci = new CultureInfo("es-ES");
                    // The Key1 and Key2 settings are each decrypted and joined with Splitter and
                    // the current UTC time; the result is then encrypted again with a different
                    // key argument.
                    var encryptAuthRequest = new EncryptedAuthRequestDTO()
                    {
                        EncryptedAuth = _encryptor.Encrypt(
                            _encryptor.Decrypt(ConfigurationManager.AppSettings["Key1"], "secret") +
                            Splitter +
                            _encryptor.Decrypt(ConfigurationManager.AppSettings["Key2"], "secret") +
                            Splitter +
                            DateTime.UtcNow.ToString(ci),
                            "Encrypted")
                    };
                    var content = new StringContent(JsonConvert.SerializeObject(encryptAuthRequest), Encoding.UTF8, "application/json");
                    var postAuthTask = httpClient.PostAsync($"{_licenseActivationAPI}/auth/encrypted", content);
                    // Result blocks until the response arrives; a network error surfaces as an
                    // exception that is caught below.
                    var postAuthResult = postAuthTask.Result;
                    // A rejected auth request returns a failure without writing a log entry.
                    if (postAuthResult.IsSuccessStatusCode)
                    {
                        var authToken = JsonConvert.DeserializeObject<AuthTokensResponse>(postAuthResult.Content.ReadAsStringAsync().Result);
                        if (authToken != null && !string.IsNullOrWhiteSpace(authToken.Token))
                        {
                            // The bearer token goes on the client's default headers so that the
                            // activation post carries it.
                            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken.Token);

                            content = new StringContent(JsonConvert.SerializeObject(licenseActivationAPIRequst), Encoding.UTF8, "application/json");
                            var postTask = httpClient.PostAsync($"{_licenseActivationAPI}/license/activate", content);
                            var result = postTask.Result;
                            if (result.IsSuccessStatusCode)
                            {
                                var activeLicenseResponse = JsonConvert.DeserializeObject<ActivateLicenseResponse>(result.Content.ReadAsStringAsync().Result);
                                licenseActivationAPIResponse.ActivationKey = activeLicenseResponse.License;
                                // Success needs a non-blank license; a null response body makes
                                // activeLicenseResponse null, and the exception path then returns
                                // a failure.
                                licenseActivationAPIResponse.ActivationProcessSuccess = !string.IsNullOrWhiteSpace(licenseActivationAPIResponse.ActivationKey);
                            }
                            else
                            {
                                _logs.Error($"Error in license automatic activation post request: {result.ReasonPhrase}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the method never throws to its caller.
                _logs.Error($"Fail to Auto active the license", ex);
            }

            return licenseActivationAPIResponse;
        }

    }

    /// <summary>
    /// JSON shapes of the activate reply, the encrypted auth request and the auth token reply.
    /// </summary>
    public class ActivateLicenseResponse
    {
        public string License { get; set; }
    }

    public class EncryptedAuthRequestDTO
    {
        public string EncryptedAuth { get; set; }
    }

    public class AuthTokensResponse
    {
        public string Token { get; set; }
    }

}
