/*
 * Client contract for the LMS DMZ service. Three asynchronous calls return an IResponse, while
 * GetOnlineLicense and ResetOnlineLicense return strings. GetOnlineLicense takes the license by
 * ref so it can replace the caller's UsageInformation.
 */
using System.Threading.Tasks;

using Torrelia.License.Enums;

using Torrelia.License.Models.LMS_DMZ;
using Torrelia.License.SDK.Enums;

namespace Torrelia.License.Interfaces
{
    internal interface IHTTPClient
    {
        Task<IResponse> SendRequest(string request, string productID);

        Task<IResponse> StoreLicense(string hash, LicenseStatus licenseStatus);

        Task<IResponse> GetLicense(string hash);

        string GetOnlineLicense(string productId, string licenseId, string customerEmail,
            string userMachineDataHashes, ref UsageInformation license, System.DateTime timeNow, DmzGetCallType forActivation);

        string ResetOnlineLicense(string productId, string licenseId, string userMachineDataHashes);

        string LmsDMZUrl { get; }
    }
}
