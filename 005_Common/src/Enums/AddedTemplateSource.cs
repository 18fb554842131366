/*
 * Two origins of an added template: remote or entered manually.
 */
namespace Common.Enums
{
    public enum AddedTemplateSource
    {
        Remote,
        Manually
    }
}
