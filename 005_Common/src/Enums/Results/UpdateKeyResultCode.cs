/*
 * Outcomes of a key update; Success is first, so it is the default value 0.
 */
namespace Common.Enums.Results
{
    public enum UpdateKeyResultCode
    {
        Success,
        NotAllowed,
        InvalidInput,
        NotAllowedUnlimitedKey,
        NotExists,
    }
}
