/*
 * Declares one remote activation call that maps a LicenseActivationAPIRequst to a
 * LicenseActivationAPIResponse.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface ILicenseActivationAPIWrapper
    {
        LicenseActivationAPIResponse TryToActivateLicenseFromRemote(LicenseActivationAPIRequst licenseActivationAPIRequst);
    }
}
