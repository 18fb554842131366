/*
 * Declares license operations: async key generation from user info, local and remote activation,
 * reading license info through an out parameter, property usage updates and a check that binds the
 * license to the machine.
 */
using Common.Enums;
using Common.Enums.Results;
using Common.Models;
using System.Threading.Tasks;

namespace Common.Interfaces
{
    public interface ILicense
    {
        Task<GenerateLicenseKeyResponse> Generate(LicenseUserInfo userInfo);
        /// <summary>
        /// Returns a bool and delivers the license through the out parameter, which C# requires to
        /// be assigned on every normal return.
        /// </summary>
        bool GetLicenseInformation(out ArchiveAndSigningLicense licInfo);
        ArchiveLicenseStatus Activate(string licenseActivationKey);
        bool ActivateLicenseRemotely(LicenseUserInfo userInfo, string licenseActivationKey);
        UpdateKeyResultCode UpdatePropertyUsage(string key, object input);
        bool ValidateLicenseBelongToCurrentMachine();
    }
}
