/*
 * Notary gender, with Male as 0 and Female as 1.
 */
namespace Common.Enums
{
    public enum NotaryGender
    {
        Male,
        Female
    }
}
