/*
 * Declares user settings persistence with create, read, update and delete. It also declares a
 * validity check and a lookup of the signature image path.
 */
using Common.Enums;
using Common.Models;

namespace Common.Interfaces
{
    public interface ISettings
    {
        void CreateOnceUserSettingsDB(IUserSettings settings);

        UserSettings ReadUserSettingsDB();

        /// <summary>
        /// saveSignatureToFile defaults to false, and the call returns a bool.
        /// </summary>
        bool UpdateUserSettingsDB(IUserSettings settings, bool saveSignatureToFile = false);

        void DeleteUserSettingsDB();

        bool IsValidSettings();

        string GetUserSignatureImagePath();
    }
}
