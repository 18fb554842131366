/*
 * Passed to GetOnlineLicense to mark it as the first or second activation call, or as validation.
 */
namespace Torrelia.License.SDK.Enums
{
    public enum DmzGetCallType
    {
        Activation_1,
        Activation_2,
        Validation
    }
}
