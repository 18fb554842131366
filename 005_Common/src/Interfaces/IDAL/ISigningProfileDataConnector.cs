/*
 * Declares storage operations for SigningProfile, with two read overloads: one keyed by a profile
 * instance and one keyed by a string prefix.
 */
using Common.Models;

namespace Common.Interfaces.IDAL
{
    public interface ISigningProfileDataConnector
    {
        SigningProfile ReadSigningProfile(SigningProfile signingProfile);

        SigningProfile ReadSigningProfile(string prefix);

        void Create(SigningProfile signingProfile);

        void UpdateSigningProfileDB(SigningProfile signingProfile);

        void Delete(SigningProfile signingProfile);
    }
}
