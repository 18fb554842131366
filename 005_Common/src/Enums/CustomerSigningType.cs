/*
 * Customer signing mode, with Regular as 0 and Digitally as 1.
 */
namespace Common.Enums
{
    public enum CustomerSigningType
    {
        Regular = 0,
        Digitally = 1
    }
}
