/*
 * Declares create, read, update and delete of user settings. The read takes an optional prefix,
 * and one update takes no settings argument.
 */
using Common.Models;

namespace Common.Interfaces.IDAL
{
    public interface IUserSettingsConnector
    {
        void UpdateUserSettingsInCacheAndInDb(IUserSettings userSettings);

        UserSettings ReadUserSettingsInDBOrCache(string prefix = "");

        void UpdateUserSettingsInDbAndInCache();

        void CreateUserSettingsInDbAndCache(IUserSettings settings);

        void DeleteUserSettingsInDB();
    }
}
