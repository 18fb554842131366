/*
 * Serial numbering scheme, with Regular as 0 and Yearly as 1.
 */
namespace Common.Enums
{
    public enum SerialNumberType
    {
        Regular,
        Yearly
    }
}
