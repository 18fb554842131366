/*
 * Declares fetching the Languages model for a given LanguageType.
 */
using Common.Enums;
using Common.Models;

namespace Common.Interfaces
{
    public interface ILanguages
    {
        Languages GetLanguage(LanguageType langType);
    }
}
