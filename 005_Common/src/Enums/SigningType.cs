/*
 * Signing kind numbered 0 to 2, with Regular as 0.
 */
namespace Common.Enums
{
    public enum SigningType
    {
        Regular = 0,
        Notary = 1,
        NetHamishpat = 2
    }
}
