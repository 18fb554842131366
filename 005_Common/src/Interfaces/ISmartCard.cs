/*
 * Declares loading a certificate by id and running checks on an X509Certificate2. The checks cover
 * password validity, a notary title, and whether an id, a full name or a license appears in the
 * certificate.
 */
using System.Security.Cryptography.X509Certificates;

namespace Common.Interfaces
{
    public interface ISmartCard
    {
        /// <summary>
        /// showNotaryOnly defaults to true when omitted.
        /// </summary>
        X509Certificate2 LoadCertificate(string id, bool showNotaryOnly = true);

        bool IsValidCertificatePassword(X509Certificate2 xcer, string text);

        bool IsContainNotaryTitleInCertificate(X509Certificate2 xcer);

        /// <summary>
        /// Each of the three existence checks also returns the matching value read from the
        /// certificate through an out string.
        /// </summary>
        bool IsIdExistInCertificate(X509Certificate2 certificate, string id, out string idFromCertificate);

        bool IsFullNameExistInCertificate(X509Certificate2 certificate, string firstName, string lastName, out string fullNameFromCertificate);

        bool IsNotaryLicenseIdExistInCertificate(X509Certificate2 certificate, string licenseP, out string licenseFromCertificate);
    }
}
