/*
 * Reads, creates, updates and deletes the user settings record through a connector that serves
 * both a database and a cache, and keeps it in step with one signature image file. The file is
 * userSignature.<ext> in the UserSignatureImage folder under Cache.RootFilePath. When settings are
 * read or updated, getFirstSignatureImageBundle finds that file, and its bytes and extension are
 * copied onto the settings object. Most public methods catch every exception and log it, returning
 * null, false or nothing. DeleteUserSettingsDB logs through _log directly, and
 * GetUserSignatureImagePath and IsValidSettings catch nothing.
 */
using Common.Models;
using System;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using System.IO.Abstractions;
using System.IO;

namespace BL
{
    public class SettingsHandler : ISettings
    {
        private readonly IUserSettingsConnector _userSettingsConnector;
        private readonly IValidator _validator;
        private readonly IFileSystem _fileSystem;
        private readonly Common.Interfaces.ILogs _log;

        private const string USER_SIGNATURE_IMAGE_FOLDER = "UserSignatureImage";
        private const string USER_SIGNATURE_FILE = "userSignature";
        private const string DEFAULT_USER_SIGNATURE_FILE_EXTENSION = ".png";

        public SettingsHandler(IUserSettingsConnector userSettingsConnector, IValidator validator, IFileSystem fileSystem, Common.Interfaces.ILogs log)
        {
            _userSettingsConnector = userSettingsConnector;
            _validator = validator;
            _fileSystem = fileSystem;
            _log = log;
        }

        /// <summary>
        /// Validates Cache.RootFilePath and creates the signature folder under it, so every caller
        /// gets a folder that exists; CreateDirectory does nothing if it is already there.
        /// </summary>
        public string GetUserSignatureImagePath()
        {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            var signatureImageFolder = _fileSystem.Path.Combine(Cache.RootFilePath, USER_SIGNATURE_IMAGE_FOLDER);
            _fileSystem.Directory.CreateDirectory(signatureImageFolder);

            return signatureImageFolder;
        }

        /// <summary>
        /// The signature file, when found, overrides any image bytes and extension on the loaded
        /// record; any exception, including a failed file read, yields null.
        /// </summary>
        public UserSettings ReadUserSettingsDB()
        {
            try
            {
                var settings = _userSettingsConnector.ReadUserSettingsInDBOrCache(nameof(ReadUserSettingsDB));
                if (settings != null)
                {
                    var firstSignatureImagePathData = getFirstSignatureImageBundle(settings);

                    if (!string.IsNullOrWhiteSpace(firstSignatureImagePathData.Item2))
                    {
                        settings.SignatureImageExtention = _fileSystem.Path.GetExtension(firstSignatureImagePathData.Item2);
                        settings.SignatureImageBytes = _fileSystem.File.ReadAllBytes(firstSignatureImagePathData.Item2);
                    }
                }

                return settings;
            }
            catch (Exception e)
            {
                _log?.Error("Error in Read user settings", e);
                return null;
            }
        }

        /// <summary>
        /// Validation runs before any write, so invalid settings throw inside the try and are only
        /// logged; the caller gets no signal that nothing was created.
        /// </summary>
        public void CreateOnceUserSettingsDB(IUserSettings settings)
        {
            try
            {
                inputValidation(settings);
                _fileSystem.Directory.CreateDirectory(settings.RootFilePath);

                _userSettingsConnector.CreateUserSettingsInDbAndCache(settings);
            }
            catch (Exception e)
            {
                _log?.Error("Error in Create user settings", e);
            }
        }

        /// <summary>
        /// Returns false on any exception. A signature file already on disk wins: its bytes replace
        /// those on settings. Only when no file exists, bytes are supplied and saveSignatureToFile
        /// is true are the bytes written out. The update reaches the cache and database before this
        /// file handling runs.
        /// </summary>
        public bool UpdateUserSettingsDB(IUserSettings settings, bool saveSignatureToFile = false)
        {
            try
            {
                inputValidation(settings);
                _fileSystem.Directory.CreateDirectory(settings.RootFilePath); // Make sure first that the directory exists

                _userSettingsConnector.UpdateUserSettingsInCacheAndInDb(settings);

                var firstSignatureImagePathData = getFirstSignatureImageBundle(settings);
                var path = firstSignatureImagePathData.Item1;
                var signatureImagePath = firstSignatureImagePathData.Item2;

                if (!string.IsNullOrWhiteSpace(signatureImagePath))
                {
                    settings.SignatureImageExtention = _fileSystem.Path.GetExtension(signatureImagePath);
                    settings.SignatureImageBytes = _fileSystem.File.ReadAllBytes(signatureImagePath);
                }
                else if (settings.SignatureImageBytes != null && saveSignatureToFile)
                {
                    // The file keeps the supplied extension, or falls back to .png, which is then
                    // also stored on settings so later reads agree with the file name.
                    if (!string.IsNullOrEmpty(settings.SignatureImageExtention))
                    {
                        signatureImagePath = _fileSystem.Path.Combine(path, USER_SIGNATURE_FILE + settings.SignatureImageExtention);
                    }
                    else
                    {
                        signatureImagePath = _fileSystem.Path.Combine(path, USER_SIGNATURE_FILE + DEFAULT_USER_SIGNATURE_FILE_EXTENSION);
                        settings.SignatureImageExtention = DEFAULT_USER_SIGNATURE_FILE_EXTENSION;
                    }

                    _fileSystem.File.WriteAllBytes(signatureImagePath, settings.SignatureImageBytes);
                }

                return true;
            }
            catch (Exception e)
            {
                _log?.Error("Error in Update user settings", e);
                return false;
            }
        }

        /// <summary>
        /// Removes the whole signature folder, but only when a signature file is found in it, and
        /// then deletes the record. A failure before the record deletion leaves the record in
        /// place.
        /// </summary>
        public void DeleteUserSettingsDB()
        {
            try
            {
                var cachedSettings = _userSettingsConnector.ReadUserSettingsInDBOrCache(nameof(DeleteUserSettingsDB));
                if (cachedSettings != null)
                {
                    var firstSignatureImagePathData = getFirstSignatureImageBundle(cachedSettings);

                    if (!string.IsNullOrWhiteSpace(firstSignatureImagePathData.Item2))
                    {
                        _fileSystem.Directory.Delete(firstSignatureImagePathData.Item1, true);
                    }
                }
                _userSettingsConnector.DeleteUserSettingsInDB();
            }
            catch (Exception e)
            {
                _log.Error("Error in Delete user settings", e);
            }
        }

        /// <summary>
        /// Each check is delegated to the validator, and any exception it raises propagates to the
        /// caller's catch.
        /// </summary>
        private void inputValidation(IUserSettings settings)
        {
            _validator.ValidateDirectoryPath(settings.RootFilePath);
            _validator.ValidateName(settings.FirstName);
            _validator.ValidateName(settings.LastName);
            _validator.ValidateIsDigitsOnly(settings.LicenseNumber);
            _validator.ValidateIsraeliId(settings.PersonalId);
            _validator.ValidateImageType(settings.SignatureImageExtention);
        }

        private (string, string) getFirstSignatureImageBundle(IUserSettings settings)
        {
            // If the folder path from GetUserSignatureImagePath is absolute, Path.Combine returns
            // it unchanged, so the folder used is the one under Cache.RootFilePath.
            var path = _fileSystem.Path.Combine(settings.RootFilePath, GetUserSignatureImagePath());
            // The pattern matches userSignature with any extension, in this folder only.
            var files = _fileSystem.Directory.GetFiles(path, "userSignature.*", SearchOption.TopDirectoryOnly);
            var signatureImagePath = string.Empty;

            if (files.Length != 0)
            {
                signatureImagePath = files[0]; // Support one image only
            }
            else
            {
                _log.Warn("No files found in signature folder " + path);
            }

            // Item1 is the folder and Item2 the file path, empty when no file matched; callers
            // test Item2 before touching the file.
            return (path, signatureImagePath);
        }

        /// <summary>
        /// A null from ReadUserSettingsDB, which is also what a read error gives, counts as
        /// invalid; otherwise first and last name, personal id and license number must all be
        /// non-blank.
        /// </summary>
        public bool IsValidSettings()
        {
            var userSettings = ReadUserSettingsDB();
            return userSettings != null &&
                !string.IsNullOrWhiteSpace(userSettings.FirstName) && !string.IsNullOrWhiteSpace(userSettings.LastName) &&
                !string.IsNullOrWhiteSpace(userSettings.PersonalId) && !string.IsNullOrWhiteSpace(userSettings.LicenseNumber);
        }
    }
}
