/*
 * Builds directory paths under a root folder held in the static Cache.RootFilePath. The
 * constructor fills the root from user settings once, only while it is still empty. Each getter
 * first passes the root to the validator, then combines it with a fixed or configured subfolder
 * name. It creates that directory before returning the path, so callers always receive a folder
 * that exists. All path and directory work goes through IFileSystem, so the real disk can be
 * replaced.
 */
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using System.IO.Abstractions;

namespace BL
{
    public class FilesPathMapperHandler : IFilesPathMapper
    {
        private readonly IFileSystem _fileSystem;
        private readonly ISettings _settings;
        private readonly IValidator _validator;

        /// <summary>
        /// These two names are internal static, so other types in this assembly can use them. The
        /// remaining names are private instance fields.
        /// </summary>
        internal static readonly string ADDITIONAL_DOCS = "AdditinalDocs";
        internal static readonly string CUSTOMER_APPROVALS = "CustomerApprovals";
        private readonly string NOTARY_RECORDS = "NotaryRecords";
        private readonly string PROFILE_SEALS = "ProfileSeals";
        private readonly string TEMPLATES = "Templates";
        private readonly string LICENSE = "License";

        public FilesPathMapperHandler(IFileSystem fileSystem, ISettings settings, IValidator validator)
        {
            _fileSystem = fileSystem;
            _settings = settings;
            _validator = validator;
            // The root is read only while the cached value is empty. Later instances reuse it, and
            // a settings change made afterwards is not picked up here.
            if (string.IsNullOrEmpty(Cache.RootFilePath)) {
                UserSettings userSettings = _settings.ReadUserSettingsDB();
                // Missing settings and a missing root both leave an empty root, which the
                // validator sees on each later call.
                if (userSettings?.RootFilePath == null) {
                    Cache.RootFilePath = "";
                } else {
                    Cache.RootFilePath = userSettings.RootFilePath;
                }
                
            }
        }
        /// <summary>
        /// For example, the Base type maps to Root\NotaryRecords\&lt;recordId&gt;, while
        /// AdditionalDocuments adds \AdditinalDocs under that folder.
        /// </summary>
        public string GetNotaryDirecrotyPath(System.Guid recordId, FileMapperType fileMapperType = FileMapperType.Base)
        {
            // Validation runs before any path is built or any directory is created.
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            string returnDirPath="";
            // An enum value without a case leaves the path empty and passes it on to
            // CreateDirectory unchanged.
            switch (fileMapperType) {
                case FileMapperType.Base: {
                        returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath,NOTARY_RECORDS,recordId.ToString());
                        break;
                    }
                case FileMapperType.AdditionalDocuments: {
                        returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath,NOTARY_RECORDS,recordId.ToString(),ADDITIONAL_DOCS);
                        break;
                    }
                case FileMapperType.CustomerApprovals: {
                        returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath,NOTARY_RECORDS,recordId.ToString(),CUSTOMER_APPROVALS);
                        break;
                    }
                case FileMapperType.Templates: {
                        // Template folders sit beside NotaryRecords rather than under it, for
                        // example Root\Templates\<recordId>.
                        returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, TEMPLATES, recordId.ToString());
                        break;
                    }
                
            }
            // CreateDirectory also creates any missing parent folders and does nothing when the
            // folder already exists.
            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

        public string GetNotaryRecordRootPath() {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            // This returns the parent folder that holds every per-record folder built by
            // GetNotaryDirecrotyPath.
            string returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, NOTARY_RECORDS);

            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

        public string GetProfileSealDirectoryPath() {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            string returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, PROFILE_SEALS);

            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

        public string GetProfileSignatureDirectoryPath() {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            // The subfolder comes from settings instead of a constant. If settings return a rooted
            // path, Path.Combine drops the root and uses that path alone.
            string returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, _settings.GetUserSignatureImagePath());
            
            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

        public string GetTemplatesRootPath() {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            string returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, TEMPLATES);
            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

        public string GetLicenseRootPath() {
            _validator.ValidateDirectoryPath(Cache.RootFilePath);
            string returnDirPath = _fileSystem.Path.Combine(Cache.RootFilePath, LICENSE);
            _fileSystem.Directory.CreateDirectory(returnDirPath);
            return returnDirPath;
        }

    }
}
