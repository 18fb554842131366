/*
 * Cryptography contract for passphrase-based string encryption and decryption, X509 certificate
 * signing and signature checks, SHA-256 hashing, and creating hashes or verifying a hash list
 * against a license strength value.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Torrelia.License.Interfaces
{
    internal interface ICrypto
    {
        string Encrypt(string plainText, string passPhrase);

        string Decrypt(string cipherText, string passPhrase);

        bool SignFile(string filePath, X509Certificate2 cert);

        bool ValidateSignature(byte[] file, X509Certificate2 cert);

        string ComputeSha256Hash(string rawData);

        string CreateHash();

        bool UseWmicCmd();

        bool VerifyHash(IList<string> hash, int licenseStrength);

        bool VerifySignedData(string text, byte[] signature, X509Certificate2 certificate);
    }
}
