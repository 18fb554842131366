/*
 * Declares reporting a document count and loading an ArchiveAndSigningLicense with its properties.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface ILMS
    {
        void UpdateNumberOfDocuments(int num);

        ArchiveAndSigningLicense LoadLicenseInfoWithProperties();
    }
}
