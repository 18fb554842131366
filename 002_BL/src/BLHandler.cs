/*
 * Groups the business-logic services behind IBL. The constructor receives notary book data,
 * settings, signing profiles, a validator and templates, and exposes each one through a read-only
 * property for callers.
 */
using Common.Interfaces;
using Common.Models;

namespace BL {
    public class BLHandler : IBL {
        public INotaryBookData NotaryBooks { get; }   
        public ISettings Settings { get; }
        public ISigningProfileData SigningProfile { get; }  
        public ITemplate Templates { get; }  
        public IValidator Validator { get; }
        public ISigning Signing { get; }

        /// <summary>
        /// The parameter order differs from the property order, so callers must pass the validator
        /// before the template.
        /// </summary>
        public BLHandler(INotaryBookData notaryBooks, ISettings settings, ISigningProfileData signingProfiles, IValidator validator, ITemplate template)
        {
            NotaryBooks = notaryBooks;
            Settings = settings;
            SigningProfile = signingProfiles;
            Validator = validator;
            Templates = template;
        }

    }
}
