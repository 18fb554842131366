/*
 * Backs up and restores the application's data as a single zip archive. Export copies the live
 * SQLite database from the program directory and five data folders (signature images, licenses,
 * notary records, profile seal, templates) into a fresh temp directory, then zips that directory
 * to the requested path. Import extracts an archive into a temp directory, accepts the alternate
 * db file name by renaming it, overwrites the live database after saving a side copy, and copies
 * the remaining archive contents into the user's root file folder. Both paths clear SQLite
 * connection pools before touching the db file and delete their temp directory in a finally block.
 */
using Common.Enums.Results;
using Common.Extensions;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using FileHandler;
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;

namespace BackUp
{
    public class BackUpHandler : IBackUp
    {
        private IFileHandler _fileHandler;
        private INotaryRecordDataConnector _notaryBookDataConnector;
        private IUserSettingsConnector _userSettingsConnector;
        private ILogs _logs;
        private IFilesPathMapper _filesPathMapper;
        private IFileSystem _fileSystem;
        private readonly string ZipExtension = ".zip";
        private readonly ISettings _settings;

        public BackUpHandler(IFileHandler fileHandler,
                             INotaryRecordDataConnector notaryBookDataConnector,
                             IUserSettingsConnector userSettingsConnector,
                             ILogs logs,
                             IFilesPathMapper filesPathMapper,
                             IFileSystem fileSystem,
                             ISettings settings
                             )
        {
            _fileHandler = fileHandler;
            _notaryBookDataConnector = notaryBookDataConnector;
            _userSettingsConnector = userSettingsConnector;
            _logs = logs;
            _filesPathMapper = filesPathMapper;
            _fileSystem = fileSystem;
            _settings = settings;
        }

        /// <summary>
        /// Returns true only once the archive is written; any failure inside the try is logged and
        /// returns false, while invalid input throws before the try and reaches the caller.
        /// </summary>
        public async Task<bool> BackupExport(string filePath)
        {
            // The extension is lowercased before comparing with ".zip", so "Backup.ZIP" passes and
            // "Backup.rar" or an empty path throws.
            if (string.IsNullOrWhiteSpace(filePath) ||
                _fileHandler.GetFileExtension(filePath).ToLower() != ZipExtension)
            {
                _logs.Warn("Request to export failed the user send illegal/empty path");
                throw new InvalidOperationException(ResultCode.InvalidInputFoeExportData.GetNumericString());
            }

            // Starts empty so that the finally block skips deletion when a failure comes before
            // the temp directory is created.
            string tempDirectory = "";
            _logs.Debug("Request to Export all data To " + filePath);

            try
            {
                _userSettingsConnector.ReadUserSettingsInDBOrCache("BackupExport");
                string dbLiveFileFullPath = getLiveDbFileName();

                _logs.Debug("Create unique temp Directory to save temp data ");
                tempDirectory = CreateUniqueTempDirectory();

                // Pooled connections can keep the db file open; clearing them first lets the copy
                // read a file that no pooled connection is holding.
                SqliteConnection.ClearAllPools();
                _fileHandler.Copy(dbLiveFileFullPath, _fileHandler.Combine(tempDirectory, Cache.DbFileName));
                _logs.Debug("Copy all files to temp Directory [" + tempDirectory + "]");

                var signatureSourcePath = _settings.GetUserSignatureImagePath();
                // Each folder lands in the temp root under its source's last path segment, e.g. a
                // source ending in "Seal" becomes "<temp>/Seal", so the archive holds the db at
                // its root plus one folder per source.
                var signatureDestPath = _fileSystem.Path.Combine(tempDirectory, _fileSystem.Path.GetFileName(signatureSourcePath));
                _fileSystem.Directory.CreateDirectory(signatureDestPath);
                CopyAll(new DirectoryInfo(signatureSourcePath), new DirectoryInfo(signatureDestPath));

                var licenseSourcePath = _filesPathMapper.GetLicenseRootPath();
                var licenseDestPath = _fileSystem.Path.Combine(tempDirectory, _fileSystem.Path.GetFileName(licenseSourcePath));
                _fileSystem.Directory.CreateDirectory(licenseDestPath);
                CopyAll(new DirectoryInfo(licenseSourcePath), new DirectoryInfo(licenseDestPath));

                var noraryRecordSourcePath = _filesPathMapper.GetNotaryRecordRootPath();
                var noraryRecordDestPath = _fileSystem.Path.Combine(tempDirectory, _fileSystem.Path.GetFileName(noraryRecordSourcePath));
                _fileSystem.Directory.CreateDirectory(noraryRecordDestPath);
                CopyAll(new DirectoryInfo(noraryRecordSourcePath), new DirectoryInfo(noraryRecordDestPath));

                var sealSourcePath = _filesPathMapper.GetProfileSealDirectoryPath();
                var sealDestPath = _fileSystem.Path.Combine(tempDirectory, _fileSystem.Path.GetFileName(sealSourcePath));
                _fileSystem.Directory.CreateDirectory(sealDestPath);
                CopyAll(new DirectoryInfo(sealSourcePath), new DirectoryInfo(sealDestPath));

                var templatesSourcePath = _filesPathMapper.GetTemplatesRootPath();
                var templatesDestPath = _fileSystem.Path.Combine(tempDirectory, _fileSystem.Path.GetFileName(templatesSourcePath));
                _fileSystem.Directory.CreateDirectory(templatesDestPath);
                CopyAll(new DirectoryInfo(templatesSourcePath), new DirectoryInfo(templatesDestPath));

                // ZipFile.CreateFromDirectory throws when the destination file already exists, so
                // an older archive at the same path is removed first.
                if (_fileHandler.Exists(filePath))
                {
                    _fileHandler.DeleteFile(filePath);
                }
                ZipFile.CreateFromDirectory(tempDirectory, filePath);
                return true;
            }
            catch (Exception ex)
            {
                _logs.Error("Backup export error: " + ex.Message);
                return false;
            }
            finally
            {
                ClearTempFolder(tempDirectory);
            }
        }

        /// <summary>
        /// Returns false on any failure; if the live db was already overwritten, the catch block
        /// writes back the side copy taken before the overwrite.
        /// </summary>
        public bool BackupImport(string filePath)
        {
            string tempDirectory = "";
            string oldDbFilePath = "";
            string dbLiveFileFullPath = "";

            try
            {
                dbLiveFileFullPath = getLiveDbFileName();

                tempDirectory = CreateUniqueTempDirectory();
                ZipFile.ExtractToDirectory(filePath, tempDirectory);

                // GetFiles with a plain file name as the pattern matches only that exact name in
                // the top directory, so the db must sit at the archive root.
                if (Directory.GetFiles(tempDirectory, Cache.DbFileName).Length == 0)
                {
                    // Looks for whichever of the two names is not the current one, so archives
                    // made with the other db name still restore; the file is then renamed so later
                    // steps use one name.
                    var legecyDbFileName = Cache.DbFileName == "Notary.db" ? "Notory.db" : "Notary.db";
                    if (Directory.GetFiles(tempDirectory, legecyDbFileName).Length == 0)
                    {
                        _logs.Error("Restore backup data: No Notary db file was found in backup folder.");
                        throw new Exception("Restore backup data: No Notary db file was found in backup folder.");
                    }

                    var fullLeagcyDbNameFile = Path.Combine(tempDirectory, legecyDbFileName);
                    var newDbFileName = Path.Combine(tempDirectory, Cache.DbFileName);
                    File.Move(fullLeagcyDbNameFile, newDbFileName);
                    _logs.Info("Restore backup data: " + fullLeagcyDbNameFile + " successfully renamed to " + newDbFileName);
                }

                // Side copy of the current live db beside it, named like "Notary_3f2a9.db" from
                // the first five GUID characters; it is kept until the import finishes.
                oldDbFilePath = _fileHandler.Combine(_fileHandler.GetDirectoryName(dbLiveFileFullPath), "Notary_" + Guid.NewGuid().ToString().Substring(0, 5) + ".db");
                _fileHandler.Copy(dbLiveFileFullPath, oldDbFilePath);

                var newDbSourceFullPath = _fileHandler.Combine(tempDirectory, Cache.DbFileName);
                SqliteConnection.ClearAllPools();
                // The bytes are written over the live file at its fixed path, after the pools are
                // cleared so no pooled connection holds it.
                _fileHandler.WriteAllBytes(dbLiveFileFullPath, _fileHandler.ReadAllBytes(newDbSourceFullPath));

                // Removed from the temp directory so the following CopyAll does not also place the
                // db file in the user data folder.
                _fileHandler.DeleteFile(newDbSourceFullPath);

                var userSettings = _userSettingsConnector.ReadUserSettingsInDBOrCache("BackupImport");
                // Copy all other files (pictures, licenses, etc..) inside ZIP file to user data folder
                CopyAll(new System.IO.DirectoryInfo(tempDirectory), new System.IO.DirectoryInfo(userSettings.RootFilePath));

                // The side copy is dropped only after every step succeeded; on failure the catch
                // block still needs it.
                _fileHandler.DeleteFile(oldDbFilePath);

                return true;
            }
            catch (Exception ex)
            {
                _logs.Error("Backup import error", ex);

                // Restores only when a side copy exists and the live path was resolved; a failure
                // before the side copy is taken happens before the live db is written.
                if (_fileHandler.Exists(oldDbFilePath) && !string.IsNullOrEmpty(dbLiveFileFullPath))
                {
                    SqliteConnection.ClearAllPools();
                    _fileHandler.WriteAllBytes(dbLiveFileFullPath, _fileHandler.ReadAllBytes(oldDbFilePath));
                    _fileHandler.DeleteFile(oldDbFilePath);
                }

                return false;
            }
            finally
            {
                ClearTempFolder(tempDirectory);
            }
        }

        /// <summary>
        /// The live db is expected beside the program, where the db context opens it; a missing
        /// file throws so that both export and import stop before touching anything.
        /// </summary>
        private string getLiveDbFileName()
        {
            var dbLiveFileFullPath = _fileHandler.Combine(AppContext.BaseDirectory, Cache.DbFileName);
            if (!_fileHandler.Exists(dbLiveFileFullPath))
            {
                throw new Exception("DB file not in location: " + dbLiveFileFullPath);
            }

            return dbLiveFileFullPath;
        }

        /// <summary>
        /// Recurses through every subdirectory; same-named files in the target are overwritten, and
        /// target files missing from the source are left in place.
        /// </summary>
        private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (FileInfo fi in source.GetFiles())
            {
                Console.WriteLine(@"Copying {0}\{1}", target.FullName, fi.Name);
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing directory when it is already there, so
                // copying into a populated target does not fail.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        private void ClearTempFolder(string tempDirectory)
        {
            _logs.Debug("Clear and clean all temp data");
            // Skips cleanup when no temp directory was made, and deletes recursively so the
            // extracted or copied tree goes with it.
            if (!string.IsNullOrWhiteSpace(tempDirectory) && _fileHandler.DirectoryExists(tempDirectory))
            {
                _fileHandler.DeleteDirectory(tempDirectory, true);
            }
        }

        private string CreateUniqueTempDirectory()
        {
            // A new GUID names each directory, so separate runs never share a temp folder;
            // GetFullPath normalizes the combined path before it is created and returned.
            string uniqueTempDirectory = _fileHandler.GetFullPath(_fileHandler.Combine(_fileHandler.GetTempPath(), Guid.NewGuid().ToString()));
            if (!_fileHandler.DirectoryExists(uniqueTempDirectory))
            {
                _fileHandler.CreateDirectory(uniqueTempDirectory);
            }
            _logs.Debug("Created temp root directory " + uniqueTempDirectory);
            return uniqueTempDirectory;
        }
    }
}
