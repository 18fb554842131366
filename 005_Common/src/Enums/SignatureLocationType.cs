/*
 * Uses the values 0, 1, 2, 4 and 8 but carries no Flags attribute.
 */
namespace Common.Enums
{
    public enum SignatureLocationType
    {
        AllPages = 0,
        FirstAndLastPages = 1,
        FirstPage = 2,
        LastPage = 4,
        SelectedPages = 8
    }
}
