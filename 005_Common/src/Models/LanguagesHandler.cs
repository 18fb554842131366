/*
 * Returns a copy of Cache.AllLanguages holding only the entries whose LangType matches, leaving
 * the cached list unchanged.
 */
using Common.Enums;
using Common.Interfaces;
using System.Linq;

namespace Common.Models
{
    public class LanguagesHandler : ILanguages
    {
        public Languages GetLanguage(LanguageType langType)
        {
            var result = new Languages(Cache.AllLanguages);
            result.LanguagesInputs = result.LanguagesInputs.Where(x => x.LangType == langType).ToList();

            return result;
        }
    }
}
