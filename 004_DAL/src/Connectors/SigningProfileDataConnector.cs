using DAL.DAOs;
using DAL.Extensions;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System.Linq;

namespace DAL.Connectors
{
    /// <summary>
    /// Reads and writes signing profile rows. The seal image is kept on disk by the callers and is
    /// not stored here.
    /// </summary>
    public class SigningProfileDataConnector : ISigningProfileDataConnector
    {
        private readonly ILogs _log;
        private readonly INotaryDbContext _notoryDbContext;

        public SigningProfileDataConnector(ILogs log, INotaryDbContext notoryDbContext)
        {
            _log = log;
            _notoryDbContext = notoryDbContext;
        }

        /// <summary>
        /// Returns null when no row has the profile's Id.
        /// </summary>
        public SigningProfile ReadSigningProfile(SigningProfile signingProfile)
        {
            _log.Debug("Read signing profile: " + signingProfile.Id);
            return _notoryDbContext.SigningProfile.FirstOrDefault(x => x.Id == signingProfile.Id).ToSigningProfile();
        }

        /// <summary>
        /// One profile is in use: returns the first stored profile, or null when there is none.
        /// The prefix only tags the log line with the caller.
        /// </summary>
        public SigningProfile ReadSigningProfile(string prefix)
        {
            _log.Debug("Read signing profile: " + prefix);
            return _notoryDbContext.SigningProfile.FirstOrDefault().ToSigningProfile();
        }

        /// <summary>
        /// Writes the generated Id back into the profile, since callers name its seal folder by it.
        /// </summary>
        public void Create(SigningProfile signingProfile)
        {
            _log.Debug("Create signing profile: " + signingProfile.ProfileName);
            SigningProfileDAO signingProfileDAO = new SigningProfileDAO(signingProfile);

            _notoryDbContext.SigningProfile.Add(signingProfileDAO);
            _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();

            signingProfile.Id = signingProfileDAO.Id;
        }

        public void UpdateSigningProfileDB(SigningProfile signingProfile)
        {
            _log.Debug("Update signing profile: " + signingProfile.Id);
            _notoryDbContext.SigningProfile.Update(new SigningProfileDAO(signingProfile) { Id = signingProfile.Id });
            _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();
        }

        public void Delete(SigningProfile signingProfile)
        {
            _log.Debug("Delete signing profile: " + signingProfile.Id);
            SigningProfileDAO signingProfileDAO = _notoryDbContext.SigningProfile.FirstOrDefault(x => x.Id == signingProfile.Id);

            if (signingProfileDAO != null)
            {
                _notoryDbContext.SigningProfile.Remove(signingProfileDAO);
                _notoryDbContext.SaveChanges();
                _notoryDbContext.ChangeTracker.Clear();
            }
        }
    }
}
