/*
 * Keeps the user's settings as key/value rows in the UserSettings table and mirrors them in a
 * memory cache under one cache key. Writes go through UserSettingsToDaoList, which sets every
 * known key on the tracked or loaded rows and adds missing rows with defaults.
 * DaoListToUserSettings turns rows back into a settings object. Reads try the cache first, then
 * the database, and cache what they build. The cache may hold either a UserSettingDAO list or a
 * settings object, so the read path handles both. Rows come from the context's Local view when it
 * has entries, otherwise from a database query.
 */
using DAL.DAOs;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using static Common.Interfaces.IUserSettings;

namespace DAL.Connectors
{
    public class UserSettingsDataConnector : IUserSettingsConnector
    {
        private readonly ILogs _log;
        /// <summary>
        /// Rows read through this context stay tracked, so later calls reuse them via
        /// UserSettings.Local and see their in-memory changes.
        /// </summary>
        private readonly INotaryDbContext _notoryDbContext;
        /// <summary>
        /// Entries are stored as a single object under Cache.MemoryCacheUserSettingsKey and read
        /// back as the first element of the list GetFromCache returns.
        /// </summary>
        private ICaching _cache;
        /// <summary>
        /// Overwritten on each read and used only to log the names of the two calling methods.
        /// </summary>
        private StackTrace stackTrace;

        public UserSettingsDataConnector(ILogs log, INotaryDbContext notoryDbContext, ICaching cache)
        {
            _log = log;
            _notoryDbContext = notoryDbContext;
            _cache = cache;
        }
        #region Private methodes
        /// <summary>
        /// Sets one key on the in-memory row list and reports whether a new row was created. A
        /// null, empty or whitespace value is replaced by defaultValue, even on an existing row:
        /// value "  " with default "14" stores "14". An existing row is only changed in memory and
        /// the method returns false. A new row is added to both the list and the context and the
        /// method returns true, leaving the save to the caller. If several rows share the key, only
        /// the first is changed.
        /// </summary>
        private bool addOrUpdateUserSettingToDb(List<UserSettingDAO> settings, string value, UserSettingKey userSettingKey, string defaultValue = "")
        {
            var result = settings.FirstOrDefault(x => x.Key == userSettingKey);

            if (result != null)
            {
                result.Value = !String.IsNullOrWhiteSpace(value) ? value : defaultValue;

                return false;
            }

            // A new row takes the passed value, or the default when none is given.
            UserSettingDAO newSetting = new UserSettingDAO { Key = userSettingKey, Value = !String.IsNullOrWhiteSpace(value) ? value : defaultValue };

            settings.Add(newSetting); // add to memory Cache
            _notoryDbContext.UserSettings.Add(newSetting); //add to DB

            return true;
        }
        #endregion

        public List<UserSettingDAO> UserSettingsToDaoList(IUserSettings userSettings)
        {
            // Prefers rows the context already tracks, so repeated calls modify the same entity
            // instances instead of loading the table again.
            List<UserSettingDAO> settings = _notoryDbContext.UserSettings.Local.ToList().Any() ?
                _notoryDbContext.UserSettings.Local.ToList(): _notoryDbContext.UserSettings.ToList();
            
            // Every call in the initializer runs before Any is checked, so all keys are written.
            // SaveChanges here runs once, and only when at least one row was added. Edits to
            // existing rows stay pending until a later SaveChanges, such as the one in
            // UpdateUserSettingsInCacheAndInDb. The LastBackupDate default is today's UTC date as
            // day/month/year.
            if (new List<bool>
           {
                addOrUpdateUserSettingToDb(settings, userSettings.FirstName, UserSettingKey.FirstName),
                addOrUpdateUserSettingToDb(settings, userSettings.LastName, UserSettingKey.LastName),
                addOrUpdateUserSettingToDb(settings, userSettings.Address, UserSettingKey.Address),
                addOrUpdateUserSettingToDb(settings, userSettings.BackUpType.ToString(), UserSettingKey.BackUpType, ((int)BackUpType.Auto).ToString()),
                addOrUpdateUserSettingToDb(settings, userSettings.LicenseNumber, UserSettingKey.LicenseNumber),
                addOrUpdateUserSettingToDb(settings, userSettings.LogsPath, UserSettingKey.LogsPath),
                addOrUpdateUserSettingToDb(settings, userSettings.PersonalId, UserSettingKey.PersonalId),
                addOrUpdateUserSettingToDb(settings, userSettings.RootFilePath, UserSettingKey.RootFilePath),
                addOrUpdateUserSettingToDb(settings, userSettings.ScannerType.ToString(), UserSettingKey.ScannerType, ScanDriverType.Twain.ToString()),
                addOrUpdateUserSettingToDb(settings, userSettings.SigningHashFunctionType.ToString(), UserSettingKey.SigningHashFunctionType, SigningHashFunctionType.SHA256.ToString()),
                addOrUpdateUserSettingToDb(settings, userSettings.CTDPath, UserSettingKey.CTDPath),
                addOrUpdateUserSettingToDb(settings, userSettings.CTDLawPath, UserSettingKey.CTDLawPath),
                addOrUpdateUserSettingToDb(settings, userSettings.BackupPath, UserSettingKey.BackupPath, @"c:\torrelia\NotaryArchiveBackup"),
                addOrUpdateUserSettingToDb(settings, userSettings.LastBackupDate, UserSettingKey.LastBackupDate, DateTime.UtcNow.ToString("dd'/'MM'/'yyyy")),
                addOrUpdateUserSettingToDb(settings, userSettings.BackupWarningInDays, UserSettingKey.BackupWarningInDays, "14"),
                addOrUpdateUserSettingToDb(settings, userSettings.PdfFormFieldMinFontSize, UserSettingKey.PdfFormFieldMinFontSize, "7")
           }.Any(c => c == true))
            {
                _notoryDbContext.SaveChanges();
            }

            return settings;
        }

        /// <summary>
        /// Maps rows to a settings object by key; with duplicate keys the first row wins. String
        /// settings with no row come back null. The three enum settings fall back to Auto, Twain
        /// and SHA256 when the row is missing or its value is null; any other value goes through
        /// ParseEnum.
        /// </summary>
        public UserSettings DaoListToUserSettings(List<UserSettingDAO> settings)
        {
            return new UserSettings
            {
                FirstName = settings.FirstOrDefault(x => x.Key == UserSettingKey.FirstName)?.Value,

                LastName = settings.FirstOrDefault(x => x.Key == UserSettingKey.LastName)?.Value,

                Address = settings.FirstOrDefault(x => x.Key == UserSettingKey.Address)?.Value,

                BackUpType = settings.FirstOrDefault(x => x.Key == UserSettingKey.BackUpType)?.Value == null
                    ? BackUpType.Auto :
                    settings.FirstOrDefault(x => x.Key == UserSettingKey.BackUpType).Value.ParseEnum<BackUpType>(),

                LicenseNumber = settings.FirstOrDefault(x => x.Key == UserSettingKey.LicenseNumber)?.Value,

                LogsPath = settings.FirstOrDefault(x => x.Key == UserSettingKey.LogsPath)?.Value,

                PersonalId = settings.FirstOrDefault(x => x.Key == UserSettingKey.PersonalId)?.Value,

                RootFilePath = settings.FirstOrDefault(x => x.Key == UserSettingKey.RootFilePath)?.Value,

                ScannerType = settings.FirstOrDefault(x => x.Key == UserSettingKey.ScannerType)?.Value == null
                    ? ScanDriverType.Twain :
                    settings.FirstOrDefault(x => x.Key == UserSettingKey.ScannerType).Value.ParseEnum<ScanDriverType>(),

                SigningHashFunctionType = settings.FirstOrDefault(x => x.Key == UserSettingKey.SigningHashFunctionType)?.Value == null
                    ? SigningHashFunctionType.SHA256 :
                    settings.FirstOrDefault(x => x.Key == UserSettingKey.SigningHashFunctionType).Value.ParseEnum<SigningHashFunctionType>(),

                CTDPath = settings.FirstOrDefault(x => x.Key == UserSettingKey.CTDPath)?.Value,

                CTDLawPath = settings.FirstOrDefault(x => x.Key == UserSettingKey.CTDLawPath)?.Value,

                BackupPath = settings.FirstOrDefault(x => x.Key == UserSettingKey.BackupPath)?.Value,

                LastBackupDate = settings.FirstOrDefault(x => x.Key == UserSettingKey.LastBackupDate)?.Value,

                BackupWarningInDays = settings.FirstOrDefault(x => x.Key == UserSettingKey.BackupWarningInDays)?.Value,

                PdfFormFieldMinFontSize = settings.FirstOrDefault(x => x.Key == UserSettingKey.PdfFormFieldMinFontSize)?.Value
            };
        }

        /// <summary>
        /// Returns the cached settings when the cache entry exists. Otherwise it loads the rows,
        /// returns null for an empty table, and caches the mapped object for
        /// Cache.MemoryCacheStoringDuration. The prefix only appears in debug log text. Any
        /// exception, including from the stack-frame logging or the cast of the cached entry, is
        /// logged and yields an empty UserSettings. Callers therefore see null for no rows and an
        /// empty object for a failure.
        /// </summary>
        public UserSettings ReadUserSettingsInDBOrCache(string prefix)
        {
            try
            {
                stackTrace = new StackTrace();
                _log.Info("UserSettings Read Caller: " + stackTrace.GetFrame(1).GetMethod().Name);
                _log.Info("UserSettings Read Caller of caller: " + stackTrace.GetFrame(2).GetMethod().Name);

                List<object> memoryCacheUserSettings = _cache.GetFromCache(Cache.MemoryCacheUserSettingsKey);

                UserSettings userSettings = new UserSettings();

                if (memoryCacheUserSettings != null)
                {
                    _log.Debug("Reading user settings from memory cache: " + prefix);

                    object cachedEntry = memoryCacheUserSettings[0];

                    // CreateUserSettingsInDbAndCache stores the list form; the read and update
                    // paths store the settings object.
                    if (cachedEntry is List<UserSettingDAO>)
                    {
                        List<UserSettingDAO> settingList = (List<UserSettingDAO>)cachedEntry;
                        userSettings = DaoListToUserSettings(settingList);
                    }
                    else
                    {
                        userSettings = (UserSettings)cachedEntry;
                    }

                }
                else // try to read from DB
                {
                    _log.Debug("Reading user settings from DB (memory cache is not set yet): " + prefix);

                    List<UserSettingDAO> settings = _notoryDbContext.UserSettings.Local.ToList().Any() ?
                        _notoryDbContext.UserSettings.Local.ToList() : _notoryDbContext.UserSettings.ToList();

                    if (!settings.Any())
                    {
                        return null; // no data found
                    }

                    userSettings = DaoListToUserSettings(settings);

                    _cache.UpdateCache(Cache.MemoryCacheUserSettingsKey, userSettings, Cache.MemoryCacheStoringDuration);
                }

                return userSettings;
            }
            catch (Exception e)
            {
                _log.Error("Error in UserSettingsDataConnector Read: " + e);
                return new UserSettings();
            }
        }

        /// <summary>
        /// call this method only for initialization of UserSettings because i does not update existings values
        /// </summary>
        public void CreateUserSettingsInDbAndCache(IUserSettings settings)
        {
            // Builds one row for each public property of the runtime type whose name matches a
            // UserSettingKey name; other properties are skipped. Values are stored through
            // ToString, and a null property gives a null value. Rows are added without looking at
            // existing ones, so each call inserts a fresh row per matching key.
            _log.Debug("Create user settings");
            List<UserSettingDAO> settingsList = new List<UserSettingDAO>();

            foreach (PropertyInfo prop in settings.GetType().GetProperties())
            {
                if (Enum.TryParse(prop.Name, out UserSettingKey enumKey))
                {
                    UserSettingDAO userSetting = new UserSettingDAO()
                    {
                        Key = enumKey,
                        Value = prop.GetValue(settings)?.ToString()
                    };

                    settingsList.Add(userSetting);
                }
            }

            _notoryDbContext.UserSettings.AddRange(settingsList);
            _notoryDbContext.SaveChanges();

            // The cache now holds the DAO list itself, which ReadUserSettingsInDBOrCache maps
            // again on every read.
            _cache.UpdateCache(Cache.MemoryCacheUserSettingsKey, settingsList, Cache.MemoryCacheStoringDuration);
        }

        public void UpdateUserSettingsInCacheAndInDb(IUserSettings userSettings)
        {
            _log.Debug("Update User Settings in cache and DB");
            // Writes every key onto the tracked rows and saves any new ones. UpdateRange below
            // marks all returned rows as modified, so the following SaveChanges writes the edited
            // values of existing rows.
            var userSettingsListDAO = UserSettingsToDaoList(userSettings);
            // The caller's object is cached as is, before the database save, so the cache is set
            // even if SaveChanges throws.
            _cache.UpdateCache(Cache.MemoryCacheUserSettingsKey, userSettings, Cache.MemoryCacheStoringDuration);
            _notoryDbContext.UserSettings.UpdateRange(userSettingsListDAO);
            _notoryDbContext.SaveChanges();
        }

        public void UpdateUserSettingsInDbAndInCache()
        {
            _log.Debug("Update User Settings in DB and cache");
            List<UserSettingDAO> settings = _notoryDbContext.UserSettings.Local.ToList().Any() ?
                _notoryDbContext.UserSettings.Local.ToList() : _notoryDbContext.UserSettings.ToList();

            try
            {
                // Null values become empty strings in place, so every row is saved with a non-null
                // value.
                for (int i = 0; i < settings.Count(); i++)
                {
                    if (settings[i].Value == null)
                    {
                        settings[i].Value = "";
                    }
                }
                // With no rows nothing is saved and the cache is left as it was.
                if (settings.Count > 0)
                {
                    _notoryDbContext.UserSettings.UpdateRange(settings);
                    _notoryDbContext.SaveChanges();
                    // The cache is rebuilt from the saved rows rather than from any caller's
                    // object.
                    UserSettings userSettings = DaoListToUserSettings(settings);
                    _cache.UpdateCache(Cache.MemoryCacheUserSettingsKey, userSettings, Cache.MemoryCacheStoringDuration);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed; the caller gets no signal.
                _log.Error("Something went wrong in UpdateUserSettingsInDbAndInCache(): " + e);
            }
        }

        public void DeleteUserSettingsInDB()
        {
            _log.Debug("Delete User Settings in DB");
            
            try
            {
                // Removes every tracked row, or every row in the table when none are tracked. The
                // memory cache is not touched, so cached settings stay readable until replaced.
                List<UserSettingDAO> settings = _notoryDbContext.UserSettings.Local.ToList().Any() ?
                _notoryDbContext.UserSettings.Local.ToList() : _notoryDbContext.UserSettings.ToList();
                _notoryDbContext.UserSettings.RemoveRange(settings);
                _notoryDbContext.SaveChanges();
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed; callers cannot tell whether the rows were
                // removed.
                _log.Error("Something went wrong in DeleteUserSettingsInDB(): " + e);
            }
        }
    }
}
