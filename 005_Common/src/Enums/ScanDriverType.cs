/*
 * Scanner driver choice, with None as the default value 0.
 */
namespace Common.Enums
{
    public enum ScanDriverType
    {
        None,
        WIA,
        Twain
    }
}
