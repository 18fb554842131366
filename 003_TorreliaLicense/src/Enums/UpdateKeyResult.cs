/*
 * Outcomes of updating or overriding a license property's usage value, returned per call.
 */
namespace Torrelia.License.Enums
{
    public enum UpdateKeyResult
    {
        Success,
        NotAllowed,
        InvalidInput,
        NotAllowedUnlimitedKey,
        NotExists,
        FailedToUpdate,
        LicenseNotValid
    }
}
