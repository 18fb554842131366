/*
 * Declares string encryption and decryption, each keyed by a pass phrase the caller supplies.
 */
namespace Common.Interfaces
{
    public interface IEncryptor
    {
        string Encrypt(string plainText, string passPhrase);

        string Decrypt(string cipherText, string passPhrase);
    }
}
