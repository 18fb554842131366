/*
 * Manages signing profile records through a connector and keeps one seal image per profile in its
 * own folder, <seal directory>/<profile Id>. Saving a seal writes <Id><extension> there and
 * removes any other file. Reading a profile loads the first file found there into Seal. Create
 * works on the shared Cache.CurrentProfile and rethrows after logging. The other public methods
 * log failures and return null or nothing instead.
 */
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System;
using System.IO.Abstractions;
using System.IO;

namespace BL
{
    public class SigningProfileDataHandler : ISigningProfileData
    {
        private readonly Common.Interfaces.ILogs _log;
        private readonly ISigningProfileDataConnector _signingProfileDataConnector;
        private readonly IFilesPathMapper _filesPathMapper;
        private readonly IValidator _validator;
        private readonly IFileSystem _fileSystem;

        public SigningProfileDataHandler(ILogs logs, ISigningProfileDataConnector signingProfileDataConnector, IFilesPathMapper filesPathMapper,
            IValidator validator, IFileSystem fileSystem)
        {
            _log = logs;
            _signingProfileDataConnector = signingProfileDataConnector;
            _filesPathMapper = filesPathMapper;
            _validator = validator;
            _fileSystem = fileSystem;
        }


        /// <summary>
        /// The extension is validated before the null checks, using ?. so a missing seal reaches
        /// the explicit check below. The record is created before the image is saved, so a failed
        /// write leaves a record without a seal file.
        /// </summary>
        public void Create()
        {
            try
            {
                _validator.ValidateImageType(Cache.CurrentProfile.Seal?.Extension);

                if (Cache.CurrentProfile.Seal == null ||
                    Cache.CurrentProfile.Seal.Bytes == null ||
                    Cache.CurrentProfile.Seal.Bytes.Length == 0)
                {
                    throw new InvalidOperationException("Profile image do not supply");
                }


                _signingProfileDataConnector.Create(Cache.CurrentProfile);
                saveSealProfileImage(Cache.CurrentProfile);
            }
            catch (Exception e)
            {
                _log?.Error("Error in Create signing profile", e);
                throw;
            }
        }

        /// <summary>
        /// Returns null on any exception, and also when the connector finds no profile.
        /// </summary>
        private SigningProfile readSigningProfile(SigningProfile signingProfile)
        {
            try
            {
                var profile = _signingProfileDataConnector.ReadSigningProfile(signingProfile);
                if (profile != null)
                {
                    readSealFileData(profile);
                }

                return profile;
            }
            catch (Exception e)
            {
                _log?.Error("Error in Read signing profile", e);
                return null;
            }
        }

        /// <summary>
        /// A missing profile gives an empty SigningProfile with ProfileName "" instead of null;
        /// null comes back only when an exception occurs.
        /// </summary>
        public SigningProfile ReadSigningProfileData(string prefix)
        {
            try
            {
                var profile = _signingProfileDataConnector.ReadSigningProfile(prefix);
                if (profile == null)
                {
                    return new SigningProfile() { ProfileName = "" };
                }
                else
                {
                    readSealFileData(profile);
                    return profile;
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error in Read signing profile", e);
                return null;
            }
        }

        /// <summary>
        /// InternalDelete removes the seal folder and then the record; any exception from it is
        /// logged with the profile Id and not rethrown.
        /// </summary>
        public void Delete(SigningProfile signingProfile)
        {
            try
            {
                try
                {
                    readSigningProfile(signingProfile);

                }
                catch(Exception)
                {
                    InternalDelete(signingProfile);
                }
                this.InternalDelete(signingProfile);
            }
            catch (Exception e)
            {
                _log?.Error($"Error in Delete signing profile {signingProfile.Id}", e);
            }
        }

        /// <summary>
        /// A profile with an empty Guid Id is ignored. The record is updated before the seal image,
        /// so a failed image write leaves the new record data with the old seal file.
        /// </summary>
        public void UpdateSigningProfileOverall(SigningProfile signingProfile)
        {
            try
            {
                if (signingProfile.Id == Guid.Empty)
                {
                    return;
                }

                _signingProfileDataConnector.UpdateSigningProfileDB(signingProfile);
                saveSealProfileImage(signingProfile);
            }
            catch (Exception e)
            {
                _log?.Error("Error in Update signing profile", e);
            }
        }



        public void DeleteAllProfiles()
        {
            try
            {
                // The loop stops only when the read returns null, so it depends on InternalDelete
                // removing each returned profile from the store.
                for (var profile = _signingProfileDataConnector.ReadSigningProfile(nameof(DeleteAllProfiles)); profile != null;
                     profile = _signingProfileDataConnector.ReadSigningProfile(nameof(DeleteAllProfiles)))
                {
                    InternalDelete(profile);
                }
            }
            catch (Exception e)
            {
                _log?.Error("Error in Delete all signing profiles", e);
            }
        }

        /// <summary>
        /// Runs only when the seal has non-empty bytes and a non-blank extension; otherwise the
        /// existing file and Seal.Path are left as they are.
        /// </summary>
        private void saveSealProfileImage(SigningProfile signingProfile)
        {
            if (signingProfile.Seal != null
                 && signingProfile.Seal.Bytes != null
                 && signingProfile.Seal.Bytes.Length != 0 &&
                 !string.IsNullOrWhiteSpace(signingProfile.Seal.Extension))
            {
                var sealPath = _filesPathMapper.GetProfileSealDirectoryPath();
                sealPath = _fileSystem.Path.Combine(
                    sealPath, signingProfile.Id.ToString(), $"{signingProfile.Id}{signingProfile.Seal.Extension}");
                _fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(sealPath));
                _fileSystem.File.WriteAllBytes(sealPath, signingProfile.Seal.Bytes);
                // The new file is written before others are removed, so a failed write keeps the
                // old seal. Replacing an Id.jpg seal with a .png one deletes Id.jpg and leaves
                // only Id.png.
                foreach (var oldFile in _fileSystem.Directory.GetFiles(_fileSystem.Path.GetDirectoryName(sealPath)))
                {
                    if (_fileSystem.Path.GetFileName(oldFile) != _fileSystem.Path.GetFileName(sealPath))
                    {
                        _fileSystem.File.Delete(oldFile);
                    }
                }
                // Seal.Path is set only after the write succeeds, so it points at the file just
                // written.
                signingProfile.Seal.Path = sealPath;
            }
        }



        /// <summary>
        /// A missing folder or an empty one leaves Seal unchanged and only logs a warning.
        /// Otherwise the first file is loaded, which is the only file once saveSealProfileImage has
        /// run.
        /// </summary>
        private void readSealFileData(SigningProfile signingProfile)
        {
            var sealPath = _filesPathMapper.GetProfileSealDirectoryPath();
            sealPath = _fileSystem.Path.Combine(sealPath, signingProfile.Id.ToString());

            if (!_fileSystem.Directory.Exists(sealPath))
            {
                _log.Warn("Seal folder [" + sealPath + "] not exist");
                return;
            }

            var files = _fileSystem.Directory.GetFiles(sealPath);

            if (files == null || files.Length == 0)
            {
                _log.Warn("No image file in [" + sealPath + "] seal folder");
                return;
            }

            signingProfile.Seal = new FileData
            {
                Path = files[0],
                Bytes = _fileSystem.File.ReadAllBytes(files[0]),
                Extension = _fileSystem.Path.GetExtension(files[0])
            };
        }



        private bool checkSignatureFileDataExists(SigningProfile signingProfile)
        {
            var signaturePath = _filesPathMapper.GetProfileSignatureDirectoryPath();
            signaturePath = _fileSystem.Path.Combine(signaturePath, signingProfile.Id.ToString());

            if (!_fileSystem.Directory.Exists(signaturePath))
            {
                _log.Warn("Signature folder [" + signaturePath + "] not exist");
                return false;
            }

            var files = _fileSystem.Directory.GetFiles(signaturePath);

            if (files == null || files.Length == 0)
            {
                _log.Warn("No image file in [" + signaturePath + "] signature folder");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The seal folder is removed recursively before the record; if that throws, the record
        /// remains.
        /// </summary>
        private void InternalDelete(SigningProfile signingProfile)
        {
            var profilePath = _filesPathMapper.GetProfileSealDirectoryPath();
            var guidFolderPath = _fileSystem.Path.Combine(profilePath, signingProfile.Id.ToString());

            if (_fileSystem.Directory.Exists(guidFolderPath))
            {
                _fileSystem.Directory.Delete(guidFolderPath, true);
            }

            _signingProfileDataConnector.Delete(signingProfile);
        }
    }
}
