/*
 * Mandatory seal language choices, with one member for the combined pair.
 */
namespace Common.Enums
{
    public enum NotarySealMandatoryLanguages
    {
        Heb,
        Arab,
        HebAndArab
    }
}
