/*
 * Template search sources numbered implicitly 0 to 5, with Remote first.
 */
namespace Common.Enums
{
    public enum SearchTemplateSource
    {
        Remote,
        Manually,
        Both,
        None,
        GenerateByAnswers,
        Image
    }
}
