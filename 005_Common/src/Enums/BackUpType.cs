/*
 * Backup mode, with 0 for manual and 1 for automatic.
 */
namespace Common.Enums
{
    public enum BackUpType
    {
        Manually = 0,
        Auto = 1
    }
}
