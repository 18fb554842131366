/*
 * Secondary seal language choices, including pairs, with None last at 6.
 */
namespace Common.Enums
{
    public enum NotarySealSecondaryLanguages
    {
        Eng,
        Fra,
        Ger,
        EngAndFra,
        EngAndGer,
        FraAndGer,
        None
    }
}
