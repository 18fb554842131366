/*
 * Sends license requests to a remote license service and turns the replies into response objects
 * or plain strings. The async methods build a URL from LmsDMZUrl, check it with
 * UrlHandler.IsValidUrl, and call PostAsync or GetAsync, which open a new
 * System.Net.Http.HttpClient for each call. The synchronous online-license methods post an empty
 * body with WebClient and strip the first and last character of the reply. Failures show up
 * differently: PostAsync throws on any status other than 200, while the WebClient methods return
 * the string "DMZConnectionError". Besides the base URL, the optional loggers are the only shared
 * state.
 */
using Torrelia.License.Enums;
using Torrelia.License.Interfaces;
using Torrelia.License.Models.LMS_DMZ;
using Torrelia.License.SDK.Enums;
using Torrelia.License.SDK.Handlers;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Torrelia.License.Handlers
{
    internal sealed class HttpClient : IHTTPClient
    {
        public string LmsDMZUrl { get; }
        private const string MEDIA_TYPE = "application/json";
        private readonly Action<string> _logDebug;
        private readonly Action<string> _logError;

        public HttpClient(string lmsDMZURL = "", Action<string> logD = null, Action<string> logE = null)
        {
            // A null or empty argument falls back to the built-in service address, so LmsDMZUrl is
            // never empty.
            LmsDMZUrl = string.IsNullOrEmpty(lmsDMZURL) ? "https://lms.vendor.example" : lmsDMZURL;
            _logDebug = logD;
            _logError = logE;
        }

        public async Task<IResponse> SendRequest(string request, string productID)
        {
            CreateRequestDTO lmsRequest = new CreateRequestDTO { EncryptDetails = request, ProductId = productID };
            var url = (LmsDMZUrl + "/requests");
            // IsValidUrl accepts relative as well as absolute forms, so this check only rejects
            // strings Uri cannot parse at all.
            if (!UrlHandler.IsValidUrl(url)) throw new InvalidOperationException("Invalid Url " + url);
            return await PostAsync(url, lmsRequest);
        }

        public async Task<IResponse> StoreLicense(string hash, LicenseStatus licenseStatus)
        {
            var licenseRequest = new LicenseDTO { customerHash = hash, licenseStatus = licenseStatus };
            var url = (LmsDMZUrl + "/licenses");
            if (!UrlHandler.IsValidUrl(url)) throw new InvalidOperationException("Invalid Url " + url);
            return await PostAsync(LmsDMZUrl, licenseRequest);
        }

        public async Task<IResponse> GetLicense(string hash)
        {
            var url = (LmsDMZUrl + "/licenses/" + hash);
            if (!UrlHandler.IsValidUrl(url)) throw new InvalidOperationException("Invalid Url " + url);
            // The reply body is deserialized into LicenseStatusResponse whatever the HTTP status,
            // and CheckLicenseStatusOpertaion casts the result back to that type.
            return await GetAsync(url, typeof(SDK.Models.LMS_DMZ.LicenseStatusResponse));
        }

        /// <summary>
        /// For validation calls this also updates the ping bookkeeping in the passed license's
        /// WebLicenseUses, which is why it takes the license by ref and takes the current time.
        /// </summary>
        public string GetOnlineLicense(string productId, string licenseId, string customerEmail, string userMachineDataHashes, 
            ref UsageInformation license, DateTime timeNow, DmzGetCallType forActivation)
        {
            var url = string.Empty;
            // Activation calls send the customer email and validation calls leave it out. Query
            // values are appended as given, with no escaping. Any other call type leaves url
            // empty.
            switch (forActivation)
            {
                case DmzGetCallType.Activation_1:
                case DmzGetCallType.Activation_2:
                    url = LmsDMZUrl + "/License/Get?ProductID=" + productId + "&LicenseID=" + licenseId + "&UserData=" + userMachineDataHashes + "&CustomerEmail=" + customerEmail;
                    break;

                case DmzGetCallType.Validation:
                    url = LmsDMZUrl + "/License/Get?ProductID=" + productId + "&LicenseID=" + licenseId + "&UserData=" + userMachineDataHashes;
                    break;
            }

            if (!UrlHandler.IsValidUrl(url))
            {
                this._logError?.Invoke( "DMZ URL is not valid: " + LmsDMZUrl);
                return "DMZConnectionError";
            }
            try
            {
                WebClient webClient = new WebClient();
                webClient.Headers.Add("content-type", MEDIA_TYPE);
                var response = System.Text.Encoding.ASCII.GetString(webClient.UploadData(url, "POST", System.Text.Encoding.Default.GetBytes("")));
                // Drops the first and last characters, so a reply of abc wrapped in quote marks
                // becomes abc. A reply shorter than two characters makes Substring throw, and the
                // catch below handles it.
                var litsInfo = response.Substring(1, response.Length - 2);

                // Only validation calls on a license that tracks web uses touch the counters.
                if (forActivation == DmzGetCallType.Validation && license?.WebLicenseUses != null)
                {
                    // The flag is set only when the stripped reply decodes as Base64. In that case
                    // the last-active and ping times move to timeNow and the attempt count goes
                    // back to zero. A reply that is not Base64 leaves all three untouched.
                    bool erorr = false;
                    try
                    {
                        Convert.FromBase64String(litsInfo);
                        erorr = true;
                    }
                    catch (Exception) { }

                    if (erorr)
                    {
                        license.WebLicenseUses.LastActiveLicense = timeNow;
                        license.WebLicenseUses.LastPing = timeNow;
                        license.WebLicenseUses.NumberOfAttempts = 0;
                    }
                }
                return litsInfo;
            }
            catch (Exception ex)
            {
                // A failed call still records the ping time and increments NumberOfAttempts.
                // Repeated failures therefore add up until a Base64 reply resets the count.
                if (forActivation == DmzGetCallType.Validation && license?.WebLicenseUses != null)
                {
                    license.WebLicenseUses.LastPing = timeNow;
                    license.WebLicenseUses.NumberOfAttempts++;
                }
                this._logError?.Invoke(string.Format("DMZ connection error: {0}", ex));
                return "DMZConnectionError";
            }
        }

        /// <summary>
        /// Uses the same query shape as a validation call but against /License/Reset. The URL is
        /// not checked here, and any exception becomes "DMZConnectionError" without being logged.
        /// </summary>
        public string ResetOnlineLicense(string productId, string licenseId, string userMachineDataHashes)
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.Headers.Add("content-type", MEDIA_TYPE);
                var response = System.Text.Encoding.ASCII.GetString(webClient.UploadData(LmsDMZUrl + "/License/Reset?ProductID=" + productId + "&LicenseID=" + licenseId + "&UserData=" + userMachineDataHashes, "POST", System.Text.Encoding.Default.GetBytes("")));
                var litsInfo = response.Substring(1, response.Length - 2);
                return litsInfo;
            }
            catch (Exception)
            {
                return "DMZConnectionError";
            }
        }

        /// <summary>
        /// Any status other than 200 OK, including other 2xx codes, throws with the URL, request
        /// body, status and reply text in the message. On success only the status code is returned
        /// and the body is not read.
        /// </summary>
        private async Task<IResponse> PostAsync(string requestUri, IRequest request, string jwt = "")
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                if (!string.IsNullOrWhiteSpace(jwt))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jwt);
                }

                var content = Newtonsoft.Json.JsonConvert.SerializeObject(request);

                StringContent stringContent = new StringContent(content, Encoding.UTF8, MEDIA_TYPE);
                var serverResponse = await client.PostAsync(requestUri, stringContent);
                if (serverResponse.StatusCode != HttpStatusCode.OK)
                {
                    var resposnsString = await serverResponse.Content.ReadAsStringAsync();
                    var errorMessage = $"POST - url = {requestUri}" +
                                    $" , request body = {Newtonsoft.Json.JsonConvert.SerializeObject(request)} " +
                                    $"{string.Format(", HTTP STATUS-CODE - {0} ,response = {1} ", serverResponse.StatusCode, resposnsString)}";
                    throw new InvalidOperationException(errorMessage);
                }

                HttpResponse successResponse = new HttpResponse { HttpStatusCode = serverResponse.StatusCode };
                return successResponse;
            }
        }

        /// <summary>
        /// There is no status check, so an error body is deserialized as if it were a normal reply.
        /// An empty body gives null, and a deserialized object that is not an IResponse fails at
        /// the cast.
        /// </summary>
        private async Task<IResponse> GetAsync(string requestUri, Type responseType, string jwt = "")
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                if (!string.IsNullOrWhiteSpace(jwt))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jwt);
                }
                var serverResponse = await client.GetAsync(requestUri);
                var resposnsString = await serverResponse.Content.ReadAsStringAsync();
                var deserializedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject(resposnsString, responseType);
                return (IResponse)deserializedResponse;
            }
        }
    }

}
