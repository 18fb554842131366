using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Models
{
    /// <summary>
    /// Keeps the per-language notary details (name, address) in a local JSON file that mirrors
    /// Cache.UserLanguages, and seeds that file from the central language list when needed.
    /// </summary>
    public class UserLanguagesHandler : IUserLanguages
    {
        private static object _locker = new object();
        private ILogs _log;
        private IBL _bl;
        private INotaryServiceAPIConnector _notaryServiceAPIConnector;

        private ILanguages _languages;

        public UserLanguagesHandler(ILogs log, IBL bl, INotaryServiceAPIConnector notaryServiceAPIConnector)
        {
            _log = log;
            _bl = bl;
            _notaryServiceAPIConnector = notaryServiceAPIConnector;
        }

        /// <summary>
        /// Returns true only if the file could be read and parsed. Seeding errors are logged but do
        /// not stop the read attempt.
        /// </summary>
        public bool ReadFromLanguageFile()
        {

            try
            {

                _log.Info($"Reading from language file");
                if (!File.Exists(Cache.UserLanguagesPath))
                {
                    _log.Info($"No languages file, creating one..");
                    // create file if not exsist with mendtory values from db and entered values.
                    createLangFileStructure();
                }
                else
                {
                    // if file is empty
                    var text = File.ReadAllText(Cache.UserLanguagesPath);

                    // Only an exact "[]" or zero-length text counts as empty. Whitespace or "null"
                    // goes straight to deserialization.
                    if (text == "[]" || text == "")
                    {
                        _log.Info($"Languages file exist but is empty.");
                        createLangFileStructure();
                    }
                }

                // deserializeFileFromJsonToCache
                return DeserializeFileFromJsonToCache();
            }
            catch (Exception ex)
            {
                _log.Error("Error in UserLanguagesHandle ReadFromLanguageFile(): " + ex);
                return false;
            }
        }


        /// <summary>
        /// Gets all languages for azure DB
        /// </summary>
        public Languages GetLanguages(out string errorMessage)
        {
            errorMessage = string.Empty;

            return _notaryServiceAPIConnector.GetLanguages(out errorMessage);
        }

        /// <summary>
        /// Cache.UserLanguages must already exist, otherwise the assignment throws and this returns
        /// false. A JSON null leaves LanguagesInputs null.
        /// </summary>
        public bool DeserializeFileFromJsonToCache()
        {
            try
            {
                _log.Info("Deserializing from Json to Cache");

                var text = File.ReadAllText(Cache.UserLanguagesPath);

                Cache.UserLanguages.LanguagesInputs = JsonConvert.DeserializeObject<List<Language>>(text);

                return true;

            }
            catch (Exception ex)
            {
                _log.Error("Error in UserLanguagesHandler DeserializeFileFromJsonToCache(): " + ex);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the whole file with the cached list. A null list is written as null.
        /// </summary>
        public bool SerializeFileFromCacheToJson()
        {
            try
            {
                _log.Info("Serializing from cache to json");

                File.WriteAllText(Cache.UserLanguagesPath, JsonConvert.SerializeObject(Cache.UserLanguages.LanguagesInputs));

                return true;

            }
            catch (Exception ex)
            {
                _log.Error("Error in UserLanguagesHandler SerializeFileFromCacheToJson: " + ex);
                return false;

            }
        }

        private void createLangFileStructure()
        {
            // attempt to get user languages from azure db
            // if no internet connection and file dont exist user get "No languages library" on login
            // after first successfull login only, another failed attempt will use the local file without error

            string errorMessage = string.Empty;

            try
            {
                // A failed call is only logged below. With no file yet, the later read then fails
                // and returns false.
                Cache.AllLanguages = _notaryServiceAPIConnector.GetLanguages(out errorMessage);

                // Convert to List Tuple (LangType, LangCode, LangName)
                // Cache.AllLanguages.LanguagesInputs - all languages in azure db (LangCode, LangName, LangType)
                var allLanguages = Cache.AllLanguages.LanguagesInputs
                    .Select(x => new ValueTuple<LanguageType, string, string>(x.LangType, x.Code, x.LangName))
                    .ToList();

                var LangList = new List<Language>();
                // Cache.UserLanguages is replaced here, so any values held in memory before
                // seeding are discarded.
                Cache.UserLanguages = new Languages();
                Cache.UserLanguages.LanguagesInputs = new List<Language>();

                // Fill List with No Adrress and No Name (user will fill it after download the file)
                foreach (var lang in allLanguages)
                {
                    LangList.Add(new Language()
                    {
                        Address = "",
                        LangName = lang.Item3,
                        Code = lang.Item2,
                        Name = "",
                        LangType = lang.Item1
                    });

                }

                Cache.UserLanguages.LanguagesInputs = LangList;

                // Its result is not checked, because a failed write is only logged inside that
                // method.
                SerializeFileFromCacheToJson();

            }
            catch (Exception ex)
            {
                _log.Error("Error in UserLanguagesHandler CreateFileStructure: " + ex);

            }


        }
    }
}
