/*
 * Declares higher-level SigningProfile operations: read by prefix, a parameterless create, a full
 * update, and single or bulk delete.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface ISigningProfileData
    {
        SigningProfile ReadSigningProfileData(string prefix);

        void Create();

        void UpdateSigningProfileOverall(SigningProfile signingProfile);

        void Delete(SigningProfile signingProfile);

        void DeleteAllProfiles();
    }
}
