/*
 * Declares loading languages from a file, moving them between the cache and JSON, and returning
 * them with an out error message.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface IUserLanguages
    {
        bool ReadFromLanguageFile();

        bool SerializeFileFromCacheToJson();

        bool DeserializeFileFromJsonToCache();

        Languages GetLanguages(out string errorMessage);
    }
}
