/*
 * How often a signature is placed: on the first, last or each page.
 */
namespace Common.Enums
{
    public enum SigningFrequency
    {
        FirstPage,
        LastPage,
        EachPage
    }
}
